/*
 * Edits the appliances under one hood on a deep copy of that hood, so the hood passed in is left
 * as it was. The view shows two grids. The first is a read-only summary grid with a single row for
 * the hood. The second is an editable equipment grid padded to ten rows. Each edit in the
 * equipment grid recalculates the affected rows with CalcSpecialVentilationFireRoomEquipment and
 * then redraws the summary grid. That redraw loads every equipment row into the copy and
 * recalculates its hood-level volume. OK rebuilds the copy's equipment list from the named rows
 * only and closes the view.
 */
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>火気使用室の換気設備で入力する機器情報のViewModelです。</summary>
    public class SpecialVentilationFireRoomEquipmentInfoViewModel : ViewModelBase
    {
        #region コンストラクタ
        /// <summary>コンストラクタです。</summary>
        public SpecialVentilationFireRoomEquipmentInfoViewModel(SpecialVentilationFireRoomHood hood, int hoodNumber)
        {
            // Recording is paused only while the copy is built, so cloning is not recorded.
            // ResumeRecord must follow so that later changes are recorded again.
            Project.PauseRecord();
            // Every grid and command below reads and writes this copy, not the hood that was
            // passed in.
            Hood = hood.DeepClone();
            Project.ResumeRecord();

            HoodNumber = hoodNumber;

            // Both grids keep a reference to this view model and build their rows from Hood and
            // HoodNumber on first access, so those two values are set before this point.
            EquipmentInfosGrid = new EquipmentInfoGrid(this);
            EquipmentsGrid = new EquipmentGrid(this);

            // OkCanExecute always returns true, so the OK button is never disabled.
            this.OkCommand = new DelegateCommand(this.OkCanExecute, this.OkExecute);
            this.CancelCommand = new DelegateCommand(() => true, this.CloseView);
        }
        #endregion

        #region プロパティ
        /// <summary>フードです。</summary>
        public SpecialVentilationFireRoomHood Hood { get; private set; }

        /// <summary>フード番号です。</summary>
        public int HoodNumber { get; private set; }

        /// <summary>機器情報グリッドです。</summary>
        public EquipmentInfoGrid EquipmentInfosGrid { get; private set; }

        /// <summary>機器グリッドです。</summary>
        public EquipmentGrid EquipmentsGrid { get; private set; }

        /// <summary>
        /// Built on first read of FuelTypeList and reused after that.
        /// </summary>
        private IList<NameValuePair<SpecialVentilationFireRoomEquipment.FuelTypes>> fuelTypeList;
        /// <summary>燃料種別リストです。</summary>
        public IList<NameValuePair<SpecialVentilationFireRoomEquipment.FuelTypes>> FuelTypeList
        {
            get
            {
                if (fuelTypeList == null)
                {
                    // Holds exactly two entries, gas and electric. The FuelType setter accepts
                    // only display names found in this list.
                    fuelTypeList = new List<NameValuePair<SpecialVentilationFireRoomEquipment.FuelTypes>>()
                    {
                        new NameValuePair<SpecialVentilationFireRoomEquipment.FuelTypes>(SpecialVentilationFireRoomEquipment.FuelTypes.ガス.DisplayName(), SpecialVentilationFireRoomEquipment.FuelTypes.ガス),
                        new NameValuePair<SpecialVentilationFireRoomEquipment.FuelTypes>(SpecialVentilationFireRoomEquipment.FuelTypes.電気.DisplayName(), SpecialVentilationFireRoomEquipment.FuelTypes.電気),
                    };

                }
                return fuelTypeList;
            }
        }
        #endregion

        #region ボタンコマンド
        /// <summary>OKボタンコマンドを取得します。</summary>
        public ICommand OkCommand { get; }

        /// <summary>キャンセルボタンコマンドを取得します。</summary>
        public ICommand CancelCommand { get; }

        private bool OkCanExecute()
        {
            return true;
        }

        private void OkExecute()
        {
            // A new list replaces whatever CalcVentilationVolumePerHood last put in Equipments,
            // which includes the blank padding rows.
            Hood.Equipments = new DoRecordList<SpecialVentilationFireRoomEquipment>();
            int rowNo = 1;
            foreach (var rowItem in this.EquipmentsGrid.RowItems)
            {
                // Blank rows are skipped. With named rows 1, 4 and 7 out of ten, the hood ends up
                // with three equipments in that order.
                if (string.IsNullOrEmpty(rowItem.Name))
                {
                    continue;
                }

                // The row's own equipment instance is stored, so the values the grid calculated
                // carry over without copying.
                this.Hood.Equipments.Add(rowItem.Equipment);
                rowNo++;
            }

            this.EnterCloseView();
        }
        #endregion

        #region 機器情報グリッド
        /// <summary>機器情報グリッドクラスです。</summary>
        public class EquipmentInfoGrid : AbstractGrid<EquipmentInfoRowItem>
        {
            #region フィールド
            /// <summary>列項目名プロパティを変更時の通知用プロパティ名</summary>
            public const string RedrawName = "EquipmentInfoGridRedraw";

            /// <summary>行の再描画用プロパティ名</summary>
            public const string RedrawRowName = "EquipmentInfoGridRedrawRow";

            /// <summary>セクションVM</summary>
            private readonly SpecialVentilationFireRoomEquipmentInfoViewModel vm;
            #endregion

            #region コンストラクタ
            /// <summary>コンストラクタです。</summary>
            public EquipmentInfoGrid(SpecialVentilationFireRoomEquipmentInfoViewModel vm)
            {
                this.vm = vm;
                CellView = new EquipmentInfoGridCellView();
            }
            #endregion

            #region プロパティ
            /// <summary>グリッド行アイテムのリストです。</summary>
            public override IList<EquipmentInfoRowItem> RowItems
            {
                get
                {
                    // The summary grid always has exactly one row, built from the hood copy and
                    // its number. Because the row reads the copy live, it does not need rebuilding
                    // after recalculation.
                    if (rowItemList == null)
                    {
                        var tempList = new List<EquipmentInfoRowItem>()
                        {
                            new EquipmentInfoRowItem(vm.Hood, vm.HoodNumber)
                        };
                        rowItemList = tempList;
                    }
                    return rowItemList;
                }
            }
            #endregion

            #region グリッド再描画処理
            /// <summary>グリッドの再描画を行います。</summary>
            public override void Redraw()
            {
                // The hood is recalculated before the notification, so the view reads the updated
                // volumes when it redraws.
                CalcVentilationVolumePerHood();

                vm.OnPropertyChanged(RedrawName);
            }

            /// <summary>グリッドの指定行の再描画を行います。</summary>
            public override void RedrawRow()
            {
                // Same order as Redraw. It recalculates first, then raises the row-level
                // notification.
                CalcVentilationVolumePerHood();

                vm.OnPropertyChanged(RedrawRowName);
            }
            #endregion

            #region 列項目設定
            /// <summary>列項目の表示に関するパラメータリストを初期化します。</summary>
            protected override void InitDic()
            {
                var dic = this.GridColInfo.Dictionary;
                var cls = typeof(EquipmentInfoRowItem);

                // Dictionary keys are the integer values of Cols. The format "#0" shows the hood
                // number as a plain integer.
                dic.Add(Convert.ToInt32(Cols.フード番号), new GridValueColInfo(nameof(EquipmentInfoRowItem.HoodNumber), cls, "#0"));
                dic.Add(Convert.ToInt32(Cols.フード名), new GridValueColInfo(nameof(EquipmentInfoRowItem.Name), cls));
                dic.Add(Convert.ToInt32(Cols.フード形状), new GridValueColInfo(nameof(EquipmentInfoRowItem.Shape), cls));
                // "###,###,##0" adds thousands separators and rounds to a whole number, for
                // example 12345.6 shows as "12,346".
                dic.Add(Convert.ToInt32(Cols.面風速による有効換気量), new GridValueColInfo(nameof(EquipmentInfoRowItem.VentilationVolumeBySurfaceVelocity), cls, "###,###,##0"));
                dic.Add(Convert.ToInt32(Cols.フードの有効換気量), new GridValueColInfo(nameof(EquipmentInfoRowItem.VentilationVolumeByBuildingStandard), cls, "###,###,##0"));
            }
            #endregion

            /// <summary>フードごとの有効換気量に関する計算をします。</summary>
            public void CalcVentilationVolumePerHood()
            {
                // RowItems always holds one row here, so FirstOrDefault never returns null in this
                // grid.
                var hood = this.RowItems.FirstOrDefault().Hood;
                // Every equipment row is loaded, blank ones included, replacing the previous
                // contents. The hood-level calculation then runs on the current state of all ten
                // rows.
                hood.Equipments.Clear();
                hood.Equipments.AddRange(vm.EquipmentsGrid.RowItems.Select(item => item.Equipment));
                // Recomputes the copy's hood-level volumes from the list just refreshed. The
                // summary row displays those values.
                SpecialVentilationFireRoomHood.CalcVentilationVolumeByBuildingStandard(hood);
            }

            /// <summary>グリッドの列挙型です。</summary>
            public enum Cols
            {
                /// <summary>
                /// The member order fixes the integer column keys, 0 through 4, used in InitDic.
                /// </summary>
                フード番号,
                フード名,
                フード形状,
                面風速による有効換気量,
                フードの有効換気量,
            }
        }

        /// <summary>機器情報グリッドの行項目です。</summary>
        public class EquipmentInfoRowItem
        {
            #region コンストラクタ
            /// <summary>コンストラクタです。</summary>
            public EquipmentInfoRowItem(SpecialVentilationFireRoomHood hood, int hoodNumber)
            {
                // Name, Shape and both volume properties read from this hood on every access, so
                // they reflect recalculations made on the shared copy.
                Hood = hood;
                HoodNumber = hoodNumber;
            }
            #endregion

            #region プロパティ
            /// <summary>フードです。</summary>
            public SpecialVentilationFireRoomHood Hood { get; private set; }

            /// <summary>フード番号です。</summary>
            public int HoodNumber { get; private set; }

            /// <summary>フード名です。</summary>
            public string Name => Hood.Name;

            /// <summary>形状です。</summary>
            public string Shape => SpecialVentilationFireRoomHood.GetHoodShapeDisplayName(Hood.Shape);

            /// <summary>面風速による有効換気量です。単位は[m3/h]です。</summary>
            public decimal? VentilationVolumeBySurfaceVelocity => Hood.VentilationVolumeBySurfaceVelocity;

            /// <summary>フードの有効換気量です。単位は[m3/h]です。</summary>
            public decimal? VentilationVolumeByBuildingStandard => Hood.VentilationVolumeByBuildingStandard;
            #endregion
        }

        /// <summary>機器情報グリッドのセルビューに関するクラスです。</summary>
        public class EquipmentInfoGridCellView : ICellView
        {
            /// <summary>コンストラクタです。</summary>
            public EquipmentInfoGridCellView() { }

            /// <summary>指定の行と列のセルの入力制限を判定します。</summary>
            /// <param name="row">行</param>
            /// <param name="col">列</param>
            /// <returns>ロックする場合はtrue。ロックを解除する場合はfalse。現在の設定状態を踏襲する（どちらでもない）場合はnull</returns>
            public bool? IsLocked(int row, int col)
            {
                // Every cell is locked, so the summary grid is display-only.
                return true;
            }

            /// <summary>指定の行列は値が表示されるか</summary>
            /// <param name="row">行</param>
            /// <param name="col">列</param>
            /// <returns>値が表示される場合true、表示されない場合false</returns>
            public bool IsValueVisible(int row, int col)
            {
                // Every cell's value is always shown.
                return true;
            }
        }
        #endregion

        #region 機器グリッド
        /// <summary>機器グリッドクラスです。</summary>
        public class EquipmentGrid : AbstractGrid<EquipmentRowItem>
        {
            #region フィールド
            /// <summary>列項目名プロパティを変更時の通知用プロパティ名</summary>
            public const string RedrawName = "EquipmentGridRedraw";

            /// <summary>行の再描画用プロパティ名</summary>
            public const string RedrawRowName = "EquipmentGridRedrawRow";

            /// <summary>セクションVM</summary>
            private readonly SpecialVentilationFireRoomEquipmentInfoViewModel vm;

            /// <summary>行の最大数</summary>
            public readonly int MaxRowCount = 10;
            #endregion

            #region コンストラクタ
            /// <summary>コンストラクタです。</summary>
            public EquipmentGrid(SpecialVentilationFireRoomEquipmentInfoViewModel vm)
            {
                this.vm = vm;
                CellView = new EquipmentGridCellView(this);
            }
            #endregion

            #region プロパティ
            /// <summary>グリッド行アイテムのリストです。</summary>
            public override IList<EquipmentRowItem> RowItems
            {
                get
                {
                    if (rowItemList == null)
                    {
                        var tempList = new List<EquipmentRowItem>();

                        // Each existing equipment gets a row that wraps the same instance. Blank
                        // rows then fill up to MaxRowCount. A hood with 3 equipments yields 3
                        // filled rows plus 7 blank ones, 10 in total.
                        foreach (var equipment in vm.Hood.Equipments)
                        {
                            tempList.Add(new EquipmentRowItem(vm, equipment));
                        }

                        // If the hood already has MaxRowCount or more equipments, this loop adds
                        // nothing.
                        for (int i = vm.Hood.Equipments.Count; i < MaxRowCount; i++)
                        {
                            tempList.Add(new EquipmentRowItem(vm));
                        }

                        rowItemList = tempList;
                    }
                    return rowItemList;
                }
            }
            #endregion

            #region グリッド再描画処理
            /// <summary>グリッドの再描画を行います。</summary>
            public override void Redraw()
            {
                // Every row is recalculated against the hood copy before the grid is notified.
                foreach (var rowItem in rowItemList)
                {
                    SpecialVentilationFireRoomEquipment.CalcSpecialVentilationFireRoomEquipment(vm.Hood, rowItem.Equipment);
                }

                vm.OnPropertyChanged(RedrawName);
                // Cascading to the summary grid refreshes the hood's equipment list and its
                // hood-level volume from the rows just recalculated.
                vm.EquipmentInfosGrid.Redraw();
            }

            /// <summary>グリッドの指定行の再描画を行います。</summary>
            public override void RedrawRow()
            {
                // Only the active row is recalculated. The summary grid refresh that follows still
                // reloads every row into the hood.
                var rowItem = this.GetRowItem(this.ActiveRow);
                SpecialVentilationFireRoomEquipment.CalcSpecialVentilationFireRoomEquipment(vm.Hood, rowItem.Equipment);

                vm.OnPropertyChanged(RedrawRowName);
                vm.EquipmentInfosGrid.RedrawRow();
            }
            #endregion

            #region 列項目設定
            /// <summary>列項目の表示に関するパラメータリストを初期化します。</summary>
            protected override void InitDic()
            {
                var dic = this.GridColInfo.Dictionary;
                var cls = typeof(EquipmentRowItem);

                // Keys are the integer values of EquipmentGrid.Cols, which
                // EquipmentGridCellView.IsLocked compares against its col argument.
                dic.Add(Convert.ToInt32(Cols.器具名), new GridValueColInfo(nameof(EquipmentRowItem.Name), cls));
                dic.Add(Convert.ToInt32(Cols.燃料種別), new GridValueColInfo(nameof(EquipmentRowItem.FuelType), cls));
                // "0.##" shows at most two decimals and drops trailing zeros, so 0.93 shows as
                // "0.93" and 1.50 as "1.5".
                dic.Add(Convert.ToInt32(Cols.理論排ガス量), new GridValueColInfo(nameof(EquipmentRowItem.TheoreticalFlueGasVolume), cls, "0.##"));
                // "#0.00" always shows two decimals, so 25 shows as "25.00".
                dic.Add(Convert.ToInt32(Cols.燃料消費量), new GridValueColInfo(nameof(EquipmentRowItem.FuelConsumption), cls, "#0.00"));
                dic.Add(Convert.ToInt32(Cols.燃料による有効換気量), new GridValueColInfo(nameof(EquipmentRowItem.NecessaryVentilationByFuel), cls, "###,###,##0"));
                dic.Add(Convert.ToInt32(Cols.器具の有効換気量), new GridValueColInfo(nameof(EquipmentRowItem.NecessaryVentilationByHoodEquipment), cls, "###,###,##0"));
            }
            #endregion

            /// <summary>グリッドの列挙型です。</summary>
            public enum Cols
            {
                /// <summary>
                /// The member order fixes the integer column keys 0 through 5. IsLocked depends on
                /// these values.
                /// </summary>
                器具名,
                燃料種別,
                理論排ガス量,
                燃料消費量,
                燃料による有効換気量,
                器具の有効換気量,
            }
        }

        /// <summary>機器グリッドの行項目です。</summary>
        public class EquipmentRowItem
        {
            /// <summary>ビューモデル</summary>
            private readonly SpecialVentilationFireRoomEquipmentInfoViewModel vm;

            /// <summary>コンストラクタです。</summary>
            /// <param name="vm">ビューモデル</param>
            /// <param name="equipment">換気設備機器</param>
            public EquipmentRowItem(SpecialVentilationFireRoomEquipmentInfoViewModel vm, SpecialVentilationFireRoomEquipment equipment = null)
            {
                this.vm = vm;
                // Blank rows get a fresh equipment object, so Equipment is never null and the
                // calculations can run on every row.
                this.Equipment = equipment ?? new SpecialVentilationFireRoomEquipment();
            }

            #region プロパティ
            /// <summary>機器です。</summary>
            public SpecialVentilationFireRoomEquipment Equipment { get; private set; }

            /// <summary>空行かどうかを取得します。</summary>
            public bool IsEmptyEquipment => string.IsNullOrWhiteSpace(Name);

            /// <summary>器具名です。</summary>
            public string Name
            {
                get { return Equipment.Name; }
                set
                {
                    // Assigning the same name does nothing, so the existing values are kept.
                    if (Equipment.Name != value)
                    {
                        // Clearing the name discards the whole equipment and puts a fresh instance
                        // in its place, which resets fuel type and all values. The old instance is
                        // no longer reachable from this row.
                        if (string.IsNullOrWhiteSpace(value))
                        {
                            Equipment = new SpecialVentilationFireRoomEquipment();
                            return;
                        }

                        // The first time a blank row gets a name, gas defaults are seeded before
                        // the name is stored. Typing a name into an empty row gives gas, 0.93 and
                        // 25.00.
                        if (string.IsNullOrWhiteSpace(Equipment.Name))
                        {
                            this.SetInitializeEquipment();
                        }

                        Equipment.Name = value;
                    }
                }
            }

            /// <summary>器具燃料の燃料種別です。</summary>
            [GridComboBoxCloseConfirm]
            public string FuelType
            {
                get { return Equipment.FuelType.DisplayName(); }
                set
                {
                    var list = vm.FuelTypeList;
                    // A value that matches no display name in the list is ignored, and the current
                    // fuel type stays.
                    if (list.Any(item => item.Name == value))
                    {
                        var selectedItem = list.FirstOrDefault(item => item.Name == value);
                        Equipment.FuelType = selectedItem.Value;
                        // Choosing gas always resets both values to 0.93 and 25.00, overwriting
                        // any edits. Choosing electric sets both to null, and IsLocked then locks
                        // those two columns.
                        switch (Equipment.FuelType)
                        {
                            case SpecialVentilationFireRoomEquipment.FuelTypes.ガス:
                                Equipment.TheoreticalFlueGasVolume = 0.93M;
                                Equipment.FuelConsumption = 25.00M;
                                break;
                            case SpecialVentilationFireRoomEquipment.FuelTypes.電気:
                                Equipment.TheoreticalFlueGasVolume = null;
                                Equipment.FuelConsumption = null;
                                break;
                        }
                    }
                }
            }

            /// <summary>器具の理論排ガス量です。単位は[m3/kW]です。</summary>
            public decimal? TheoreticalFlueGasVolume
            {
                get { return Equipment.TheoreticalFlueGasVolume; }
                set { Equipment.TheoreticalFlueGasVolume = value; }
            }

            /// <summary>器具の燃料消費量です。</summary>
            public decimal? FuelConsumption
            {
                get { return Equipment.FuelConsumption; }
                set { Equipment.FuelConsumption = value; }
            }

            /// <summary>燃料による有効換気量です。単位は[m3/h]です。</summary>
            public decimal? NecessaryVentilationByFuel => Equipment.NecessaryVentilationByFuel;

            /// <summary>器具の有効換気量です。単位は[m3/h]です。</summary>
            public decimal? NecessaryVentilationByHoodEquipment => Equipment.NecessaryVentilationByHoodEquipment;
            #endregion

            #region メソッド
            /// <summary>機器の初期値を設定します。</summary>
            private void SetInitializeEquipment()
            {
                // These are the same defaults the FuelType setter applies when gas is chosen.
                Equipment.FuelType = SpecialVentilationFireRoomEquipment.FuelTypes.ガス;
                Equipment.TheoreticalFlueGasVolume = 0.93M;
                Equipment.FuelConsumption = 25.00M;
            }
            #endregion
        }

        /// <summary>機器グリッドのセルビューに関するクラスです。</summary>
        public class EquipmentGridCellView : ICellView
        {
            private readonly SpecialVentilationFireRoomEquipmentInfoViewModel.EquipmentGrid hoodEquipmentGrid;

            /// <summary>コンストラクタです。</summary>
            /// <param name="hoodEquipmentGrid">機器グリッドVM</param>
            public EquipmentGridCellView(SpecialVentilationFireRoomEquipmentInfoViewModel.EquipmentGrid hoodEquipmentGrid)
            {
                this.hoodEquipmentGrid = hoodEquipmentGrid;
            }

            /// <summary>指定の行と列のセルの入力制限を判定します。</summary>
            /// <param name="row">行</param>
            /// <param name="col">列</param>
            /// <returns>ロックする場合はtrue。ロックを解除する場合はfalse。現在の設定状態を踏襲する（どちらでもない）場合はnull</returns>
            public bool? IsLocked(int row, int col)
            {
                // The checks run in order. An empty row locks everything but the name. Electric
                // locks the flue gas and consumption columns. The two calculated columns are
                // always locked. Anything else returns null and keeps the current lock state. For
                // example, a named gas row at column 3 returns null, and the same row at column 4
                // returns true.
                var rowItem = this.hoodEquipmentGrid.GetRowItem(row);
                if (rowItem != null)
                {
                    if (rowItem.IsEmptyEquipment && col != (int)EquipmentGrid.Cols.器具名)
                    {
                        return true;
                    }

                    if (rowItem.Equipment.FuelType == SpecialVentilationFireRoomEquipment.FuelTypes.電気)
                    {
                        if (col == (int)EquipmentGrid.Cols.理論排ガス量
                            || col == (int)EquipmentGrid.Cols.燃料消費量)
                        {
                            return true;
                        }
                    }

                    if (col == (int)EquipmentGrid.Cols.燃料による有効換気量
                        || col == (int)EquipmentGrid.Cols.器具の有効換気量)
                    {
                        return true;
                    }
                }

                // This is also reached when GetRowItem returns null for the row, so the cell keeps
                // its current setting.
                return null;
            }

            /// <summary>指定の行列は値が表示されるか</summary>
            /// <param name="row">行</param>
            /// <param name="col">列</param>
            /// <returns>値が表示される場合true、表示されない場合false</returns>
            public bool IsValueVisible(int row, int col)
            {
                // Every cell's value is always shown, including blank rows and the electric rows'
                // null columns.
                return true;
            }
        }
        #endregion
    }
}
