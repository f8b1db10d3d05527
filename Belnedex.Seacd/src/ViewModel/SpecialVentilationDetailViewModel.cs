/*
 * Drives the edit view for one room's special ventilation detail, and works on a deep clone of
 * room.Ventilation.SpecialVentilationDetail rather than the stored object. Four editable grids
 * cover the elevator machine room, the electrical room, its transformers and the fire room's
 * hoods. Their row items wrap model objects in that clone, and their setters write straight into
 * them, often resetting related fields as they go. A fifth one-row grid shows the room and the
 * resulting ventilation volume. Each grid's Redraw or RedrawRow recalculates its derived values,
 * refreshes the detail-level volume through SpecialVentilationDetail.SetVentilationVolume, and
 * then raises its own name through OnPropertyChanged; transformer edits also recalculate the
 * electrical room. On OK the hood and transformer lists in the clone are rebuilt from the
 * filled-in rows before the view closes.
 */
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 特殊換気量詳細画面のViewModel
    /// </summary>
    public class SpecialVentilationDetailViewModel : ViewModelBase
    {
        #region グリッド - 昇降機械室
        /// <summary>
        /// 昇降機械室グリッド
        /// </summary>
        public class ElevatorMachineRoomGrid : AbstractGrid<ElevatorMachineRoomRowItem>
        {
            #region 列
            /// <summary>
            /// 列
            /// </summary>
            public enum Cols
            {
                /// <summary>
                /// エレベーター機械室_許容最高温度
                /// </summary>
                エレベーター機械室_許容最高温度 = 0,
                /// <summary>
                /// エレベーター機械室_夏期設計外気温度
                /// </summary>
                エレベーター機械室_夏期設計外気温度 = 1,
                /// <summary>
                /// エレベーター機械室_冷房設備併設
                /// </summary>
                エレベーター機械室_冷房設備併設 = 2,
                /// <summary>
                /// エレベーター機械室_中間期外気温度
                /// </summary>
                エレベーター機械室_中間期外気温度 = 3,
                /// <summary>
                /// エレベーター機器_発熱量直接入力
                /// </summary>
                エレベーター機器_発熱量直接入力 = 4,
                /// <summary>
                /// エレベーター機器_発熱量
                /// </summary>
                エレベーター機器_発熱量 = 5,
                /// <summary>
                /// エレベーター機器_積載量
                /// </summary>
                エレベーター機器_積載量 = 6,
                /// <summary>
                /// エレベーター機器_定格速度
                /// </summary>
                エレベーター機器_定格速度 = 7,
                /// <summary>
                /// エレベーター機器_起動頻度係数
                /// </summary>
                エレベーター機器_起動頻度係数 = 8,
                /// <summary>
                /// エレベーター機器_台数
                /// </summary>
                エレベーター機器_台数 = 9
            }
            #endregion

            /// <summary>
            /// 変化した場合に最新化させます。
            /// </summary>
            public const string RedrawRowName = "ElevatorMachineRoomGridRedrawRow";

            /// <summary>
            /// 特殊換気量詳細画面のViewModel
            /// </summary>
            private readonly SpecialVentilationDetailViewModel vm;

            /// <summary>
            /// ElevatorMachineRoomGridのインスタンスを初期化します。
            /// </summary>
            /// <param name="vm"></param>
            public ElevatorMachineRoomGrid(SpecialVentilationDetailViewModel vm)
            {
                // The owning view model is kept so that RowItems can reach
                // SpecialVentilationDetail and Project, and so that RedrawRow can reach
                // SpecialVentilationDetailsGrid and raise notifications. This grid only ever holds
                // one row, built in RowItems, so every calculation in it works on that first row
                // item.
                this.vm = vm;

                // The cell view is given this grid so that IsLocked can read the row item's
                // direct-input flag. That flag decides whether the formula inputs or the calorific
                // value column may be edited.
                this.CellView = new ElevatorMachineRoomGridCellView(this);
            }

            #region プロパティ
            /// <summary>
            /// 行ビュー項目のコレクションを取得します。
            /// </summary>
            /// <returns></returns>
            public override IList<ElevatorMachineRoomRowItem> RowItems
            {
                get
                {
                    // The list is built on first read and cached in rowItemList. Later reads
                    // return the same single-element list, so the row item, and the model object
                    // it wraps, stay the same for the whole life of the grid.
                    if (this.rowItemList == null)
                    {
                        // When the detail has no elevator machine room yet, an empty one is
                        // created on the clone here, so the row item always has a model object to
                        // write into. As a result, merely reading RowItems gives the clone an
                        // ElevatorMachineRoom.
                        if (vm.SpecialVentilationDetail.ElevatorMachineRoom == null)
                        {
                            vm.SpecialVentilationDetail.ElevatorMachineRoom = new SpecialVentilationElevatorMachineRoom();
                        }
                        // The row item constructor also computes the mid-season outdoor
                        // temperature from the project. The first read therefore already fills
                        // that read-only column.
                        this.rowItemList = new List<ElevatorMachineRoomRowItem>()
                        {
                            new ElevatorMachineRoomRowItem(vm.Project, vm.SpecialVentilationDetail.ElevatorMachineRoom)
                        };
                    }

                    return this.rowItemList;
                }
            }
            #endregion

            #region メソッド
            /// <summary>
            /// グリッドを再描画します。
            /// </summary>
            public override void Redraw()
            {
                // With only one row, a full redraw is the same work as redrawing that row, so it
                // simply delegates.
                this.RedrawRow();
            }
            /// <summary>
            /// 選択行を再描画します。
            /// </summary>
            public override void RedrawRow()
            {
                // エレベーター発熱量計算
                this.CalcElevatorCalorificValue();
                // 有効換気量
                SpecialVentilationDetail.SetVentilationVolume(vm.SpecialVentilationDetailsGrid.GetSpecialVentilationDetail());

                // This is raised last, after both the heat gain and the detail-level volume are
                // updated, so a listener on RedrawRowName sees the new numbers. The name is used
                // as a notification key and is not a property of the view model.
                vm.OnPropertyChanged(ElevatorMachineRoomGrid.RedrawRowName);
            }
            /// <summary>
            /// 列情報の辞書を初期化します。
            /// </summary>
            protected override void InitDic()
            {
                // Each Cols value is mapped to a row item property by name, with an optional
                // display format. The int keys must match the Cols numbering, because the cell
                // view compares the incoming col against the same enum values.
                base.GridColInfo.Dictionary.Add((int)(Cols.エレベーター機械室_許容最高温度), new GridValueColInfo("MaxAllowableTemperature", typeof(ElevatorMachineRoomRowItem), "#0.0"));
                base.GridColInfo.Dictionary.Add((int)(Cols.エレベーター機械室_夏期設計外気温度), new GridValueColInfo("SummerDBMaxOfDay", typeof(ElevatorMachineRoomRowItem), "#0.0"));
                base.GridColInfo.Dictionary.Add((int)(Cols.エレベーター機械室_冷房設備併設), new GridValueColInfo("IsEquipedwithAC", typeof(ElevatorMachineRoomRowItem)));
                base.GridColInfo.Dictionary.Add((int)(Cols.エレベーター機械室_中間期外気温度), new GridValueColInfo("MidSeasonOutdoorTemperature", typeof(ElevatorMachineRoomRowItem), "#0.0"));
                base.GridColInfo.Dictionary.Add((int)(Cols.エレベーター機器_発熱量直接入力), new GridValueColInfo("IsElevatorCalorificValueInput", typeof(ElevatorMachineRoomRowItem)));
                // Two decimals with grouping, the same precision as the RoundUp(2) in
                // CalcElevatorCalorificValue. A computed 1.74 shows as 1.74, and a value past a
                // thousand gets a separator.
                base.GridColInfo.Dictionary.Add((int)(Cols.エレベーター機器_発熱量), new GridValueColInfo("ElevatorCalorificValue", typeof(ElevatorMachineRoomRowItem), "###,##0.00"));
                base.GridColInfo.Dictionary.Add((int)(Cols.エレベーター機器_積載量), new GridValueColInfo("ElevatorLoadingCapacity", typeof(ElevatorMachineRoomRowItem), "#,##0.0"));
                base.GridColInfo.Dictionary.Add((int)(Cols.エレベーター機器_定格速度), new GridValueColInfo("ElevatorRatedSpeed", typeof(ElevatorMachineRoomRowItem), "##0.0"));
                // Three decimals are enough to show the 0.025 default that is set when direct
                // input is switched off.
                base.GridColInfo.Dictionary.Add((int)(Cols.エレベーター機器_起動頻度係数), new GridValueColInfo("ElevatorStartupFrequencyFactor", typeof(ElevatorMachineRoomRowItem), "0.000"));
                base.GridColInfo.Dictionary.Add((int)(Cols.エレベーター機器_台数), new GridValueColInfo("ElevatorUnits", typeof(ElevatorMachineRoomRowItem), "#0"));
            }

            /// <summary>
            /// エレベーター機械室を取得
            /// </summary>
            /// <returns></returns>
            private SpecialVentilationElevatorMachineRoom GetElevatorMachineRoom()
            {
                // This depends on RowItems holding exactly one item. First() would throw on an
                // empty list, but RowItems never builds one.
                return this.RowItems.First().ElevatorMachineRoom;
            }
            /// <summary>
            /// エレベーター発熱量計算
            /// </summary>
            private void CalcElevatorCalorificValue()
            {
                // The heat gain is recomputed only when it is not typed in directly. The room's
                // ventilation volume is then recomputed in both cases, so a directly entered heat
                // value still feeds the ventilation calculation.
                var ElevatorMachineRoom = this.GetElevatorMachineRoom();
                // Example: loading 1000 kg, speed 60 m/min, factor 0.025 and 1 unit give 0.00116 ×
                // 1000 × 60 × 0.025 × 1 = 1.74 before RoundUp(2). A null loading, speed or factor
                // counts as 0, so a partly filled row makes the product 0 instead of leaving the
                // old value in place.
                if (!ElevatorMachineRoom.IsElevatorCalorificValueInput)
                {
                    // 0.00116 × 積載量[kg] × 定格速度[m/min] × 起動頻度係数 × 台数
                    ElevatorMachineRoom.ElevatorCalorificValue = (0.00116M * (ElevatorMachineRoom.ElevatorLoadingCapacity ?? 0) * (ElevatorMachineRoom.ElevatorRatedSpeed ?? 0) * (ElevatorMachineRoom.ElevatorStartupFrequencyFactor ?? 0) * ElevatorMachineRoom.ElevatorUnits).RoundUp(2) ?? 0;
                }

                // This runs after the heat gain is settled, so the ventilation volume always uses
                // the current heat value, whether it was calculated or typed in.
                SpecialVentilationElevatorMachineRoom.CalcVentilationVolume(ElevatorMachineRoom);
            }
            #endregion
        }
        #endregion

        #region グリッド - エレベーター機械室_行
        /// <summary>
        /// 昇降機械室グリッド行ビュー項目
        /// </summary>
        public class ElevatorMachineRoomRowItem
        {
            #region フィールド
            /// <summary>
            /// プロジェクト
            /// </summary>
            private readonly Project project = null;
            #endregion

            #region コンストラクタ
            /// <summary>
            /// ElevatorMachineRoomRowItemのインスタンスを初期化します。
            /// </summary>
            /// <param name="project"></param>
            /// <param name="elevatorMachineRoom"></param>
            public ElevatorMachineRoomRowItem(Project project, SpecialVentilationElevatorMachineRoom elevatorMachineRoom)
            {
                // The project is kept for two uses: the summer design temperature, which is read
                // from it on every get, and recomputing the mid-season temperature whenever the AC
                // flag changes.
                this.project = project;
                this.ElevatorMachineRoom = elevatorMachineRoom;

                // Called here so the mid-season temperature column has a value as soon as the row
                // exists, without waiting for the AC flag to be edited.
                SpecialVentilationElevatorMachineRoom.SetMidSeasonOutdoorTemperature(project, ElevatorMachineRoom);
            }
            #endregion

            #region プロパティ
            /// <summary>
            /// エレベーター機械室
            /// </summary>
            public SpecialVentilationElevatorMachineRoom ElevatorMachineRoom { get; private set; }
            /// <summary>
            /// 許容最高温度
            /// </summary>
            public decimal? MaxAllowableTemperature
            {
                get
                {
                    // This is a direct pass-through. The grid edits the model object itself, so
                    // there is no separate copy to sync on OK.
                    return this.ElevatorMachineRoom.MaxAllowableTemperature;
                }
                set
                {
                    this.ElevatorMachineRoom.MaxAllowableTemperature = value;
                }
            }
            /// <summary>
            /// 夏期設計外気温度
            /// </summary>
            public decimal? SummerDBMaxOfDay
            {
                get
                {
                    // This value is read-only and is not stored on the room. It always reflects
                    // the project's cooling daily maximum dry-bulb value, and the cell view locks
                    // its column.
                    return this.project.BuildingInfo.OutdoorCondition.CoolingDailyMax.DB;
                }
            }
            /// <summary>
            /// 冷房設備併設
            /// </summary>
            public bool IsEquipedwithAC
            {
                get
                {
                    return this.ElevatorMachineRoom.IsEquipedwithAC;
                }
                set
                {
                    // The flag is stored first because the mid-season outdoor temperature depends
                    // on it. Swapping these two lines would compute the temperature from the old
                    // flag.
                    this.ElevatorMachineRoom.IsEquipedwithAC = value;
                    SpecialVentilationElevatorMachineRoom.SetMidSeasonOutdoorTemperature(project, ElevatorMachineRoom);
                }
            }
            /// <summary>
            /// 中間期外気温度
            /// </summary>
            public decimal? MidSeasonOutdoorTemperature
            {
                get
                {
                    // There is no setter. The value comes only from
                    // SetMidSeasonOutdoorTemperature, and the cell view keeps the column locked.
                    return this.ElevatorMachineRoom.MidSeasonOutdoorTemperature;
                }
            }
            /// <summary>
            /// エレベーター機器_発熱量直接入力
            /// </summary>
            public bool IsElevatorCalorificValueInput
            {
                get
                {
                    return this.ElevatorMachineRoom.IsElevatorCalorificValueInput;
                }
                set
                {
                    // Switching direct input on resets the heat to 0.00 and clears the four
                    // formula inputs, which the cell view then locks. Switching it off restores a
                    // factor of 0.025 and 1 unit, but leaves loading capacity and speed null.
                    // Until those are entered, the next calculation therefore gives 0.
                    this.ElevatorMachineRoom.IsElevatorCalorificValueInput = value;
                    if (value)
                    {
                        this.ElevatorMachineRoom.ElevatorCalorificValue = 0.00M;
                        this.ElevatorMachineRoom.ElevatorLoadingCapacity = null;
                        this.ElevatorMachineRoom.ElevatorRatedSpeed = null;
                        this.ElevatorMachineRoom.ElevatorStartupFrequencyFactor = null;
                        this.ElevatorMachineRoom.ElevatorUnits = null;
                    }
                    else
                    {
                        // Only the factor and the unit count get defaults here. The old calorific
                        // value is left as it was until CalcElevatorCalorificValue overwrites it
                        // on the next redraw.
                        this.ElevatorMachineRoom.ElevatorStartupFrequencyFactor = 0.025M;
                        this.ElevatorMachineRoom.ElevatorUnits = 1;
                    }
                }
            }
            /// <summary>
            /// エレベーター機器_発熱量
            /// </summary>
            public decimal? ElevatorCalorificValue
            {
                get
                {
                    // This value is editable only while direct input is on. Otherwise the cell
                    // view locks it and each redraw replaces it with the formula result.
                    return this.ElevatorMachineRoom.ElevatorCalorificValue;
                }
                set
                {
                    this.ElevatorMachineRoom.ElevatorCalorificValue = value;
                }
            }
            /// <summary>
            /// エレベーター機器_積載量
            /// </summary>
            public decimal? ElevatorLoadingCapacity
            {
                get
                {
                    // A plain pass-through. The value is used by the formula only while direct
                    // input is off.
                    return this.ElevatorMachineRoom.ElevatorLoadingCapacity;
                }
                set
                {
                    this.ElevatorMachineRoom.ElevatorLoadingCapacity = value;
                }
            }
            /// <summary>
            /// エレベーター機器_定格速度
            /// </summary>
            public decimal? ElevatorRatedSpeed
            {
                get
                {
                    return this.ElevatorMachineRoom.ElevatorRatedSpeed;
                }
                set
                {
                    this.ElevatorMachineRoom.ElevatorRatedSpeed = value;
                }
            }
            /// <summary>
            /// エレベーター機器_起動頻度係数
            /// </summary>
            public decimal? ElevatorStartupFrequencyFactor
            {
                get
                {
                    return this.ElevatorMachineRoom.ElevatorStartupFrequencyFactor;
                }
                set
                {
                    this.ElevatorMachineRoom.ElevatorStartupFrequencyFactor = value;
                }
            }
            /// <summary>
            /// エレベーター機器_台数
            /// </summary>
            public decimal? ElevatorUnits
            {
                get
                {
                    // The model stores units as an int?, which is widened to decimal? for the
                    // grid. A null stays null, so an empty cell stays blank instead of showing 0.
                    if (!this.ElevatorMachineRoom.ElevatorUnits.HasValue) return null;
                    return this.ElevatorMachineRoom.ElevatorUnits;
                }
                set
                {
                    // Comparing null with > yields false, so null, 0 and negative entries all fall
                    // to the else branch and store 1. For example, entering 0 shows 1 after the
                    // edit. Positive values are passed through ToInt before they are stored.
                    if (value > 0)
                    {
                        this.ElevatorMachineRoom.ElevatorUnits = value.ToInt();
                    }
                    else
                    {
                        this.ElevatorMachineRoom.ElevatorUnits = 1;
                    }
                }
            }
            #endregion
        }
        #endregion

        #region グリッド - エレベーター機械室_セルビュー
        /// <summary>
        /// 昇降機械室グリッドのセルビュー
        /// </summary>
        public class ElevatorMachineRoomGridCellView : ICellView
        {
            // 昇降機械室グリッド
            private readonly ElevatorMachineRoomGrid elevatorMachineRoomGrid = null;

            /// <summary>
            /// ElevatorMachineRoomGridCellViewのインスタンスを初期化します。
            /// </summary>
            /// <param name="elevatorMachineRoomGrid"></param>
            public ElevatorMachineRoomGridCellView(ElevatorMachineRoomGrid elevatorMachineRoomGrid)
            {
                // The grid is kept so that IsLocked can fetch the row item for the requested row.
                this.elevatorMachineRoomGrid = elevatorMachineRoomGrid;
            }

            /// <summary>
            /// ロック状態を取得
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool? IsLocked(int row, int col)
            {
                // Locking depends on the direct-input flag. When it is on, the four formula inputs
                // are locked; when it is off, the calorific value is locked because the formula
                // fills it.
                var rowItem = this.elevatorMachineRoomGrid.GetRowItem(row);
                if (rowItem.IsElevatorCalorificValueInput)
                {
                    if (col == (int)ElevatorMachineRoomGrid.Cols.エレベーター機器_積載量
                        || col == (int)ElevatorMachineRoomGrid.Cols.エレベーター機器_定格速度
                        || col == (int)ElevatorMachineRoomGrid.Cols.エレベーター機器_起動頻度係数
                        || col == (int)ElevatorMachineRoomGrid.Cols.エレベーター機器_台数)
                    {
                        return true;
                    }
                }
                else if (col == (int)ElevatorMachineRoomGrid.Cols.エレベーター機器_発熱量)
                {
                    return true;
                }
                // The two temperatures that come from the project are locked whatever the
                // direct-input flag says.
                if (col == (int)ElevatorMachineRoomGrid.Cols.エレベーター機械室_夏期設計外気温度
                    || col == (int)ElevatorMachineRoomGrid.Cols.エレベーター機械室_中間期外気温度)
                {
                    return true;
                }
                // Cells no rule locks get null here, for example the maximum allowable temperature
                // and the AC flag, which reach this line in every case.
                return null;
            }
            /// <summary>
            /// 値の可視制御
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool IsValueVisible(int row, int col)
            {
                // Every cell shows its value; this grid hides nothing.
                return true;
            }
        }
        #endregion

        #region グリッド - 電気室
        /// <summary>
        /// 電気室グリッド
        /// </summary>
        public class ElectricalRoomGrid : AbstractGrid<ElectricalRoomRowItem>
        {
            #region 列
            /// <summary>
            /// 列
            /// </summary>
            public enum Cols
            {
                /// <summary>
                /// 電気室許容最高温度
                /// </summary>
                電気室許容最高温度 = 0,
                /// <summary>
                /// 夏期設計外気温度
                /// </summary>
                夏期設計外気温度 = 1,
                /// <summary>
                /// 冷房設備併設
                /// </summary>
                冷房設備併設 = 2,
                /// <summary>
                /// 中間期外気温度
                /// </summary>
                中間期外気温度 = 3,
                /// <summary>
                /// 変圧器の発熱量
                /// </summary>
                変圧器の発熱量 = 4
            }
            #endregion

            /// <summary>
            /// 変化した場合に最新化させます。
            /// </summary>
            public const string RedrawRowName = "ElectricalRoomGridRedrawRow";

            /// <summary>
            /// 特殊換気量詳細画面のViewModel
            /// </summary>
            private readonly SpecialVentilationDetailViewModel vm;

            /// <summary>
            /// ElectricalRoomGridのインスタンスを初期化します。
            /// </summary>
            /// <param name="vm"></param>
            public ElectricalRoomGrid(SpecialVentilationDetailViewModel vm)
            {
                // Unlike the elevator grid, this cell view gets no grid reference, because its
                // locks depend only on the column.
                this.vm = vm;

                this.CellView = new ElectricalRoomGridCellView();
            }

            #region プロパティ
            /// <summary>
            /// 行ビュー項目のコレクションを取得します。
            /// </summary>
            /// <returns></returns>
            public override IList<ElectricalRoomRowItem> RowItems
            {
                get
                {
                    if (this.rowItemList == null)
                    {
                        // ElectricalRoom is created on the clone when it is missing.
                        // TransformerGrid.RowItems and UpdateElectricalRoom read
                        // ElectricalRoom.Transformers without a null check of their own, so this
                        // grid's RowItems must have run before them.
                        if (vm.SpecialVentilationDetail.ElectricalRoom == null)
                        {
                            vm.SpecialVentilationDetail.ElectricalRoom = new SpecialVentilationElectricalRoom();
                        }

                        // A single row, cached for the grid's lifetime. Its constructor fills the
                        // mid-season outdoor temperature.
                        this.rowItemList = new List<ElectricalRoomRowItem>()
                        {
                            new ElectricalRoomRowItem(vm.Project,vm.SpecialVentilationDetail.ElectricalRoom)
                        };
                    }
                    return this.rowItemList;
                }
            }
            #endregion

            #region メソッド
            /// <summary>
            /// グリッドを再描画します。
            /// </summary>
            public override void Redraw()
            {
                // With a single row, a full redraw and a row redraw do the same work.
                this.RedrawRow();
            }
            /// <summary>
            /// 選択行を再描画します。
            /// </summary>
            public override void RedrawRow()
            {
                // 電気室の発熱量
                this.Calculation();

                // Calculation has already refreshed the room and the detail-level volume, so all
                // that is left is the notification.
                vm.OnPropertyChanged(ElectricalRoomGrid.RedrawRowName);
            }
            /// <summary>
            /// 列情報の辞書を初期化します。
            /// </summary>
            protected override void InitDic()
            {
                // Of these five columns, only the allowable temperature and the AC flag can be
                // edited. ElectricalRoomGridCellView locks the other three.
                base.GridColInfo.Dictionary.Add((int)(Cols.電気室許容最高温度), new GridValueColInfo("MaxAllowableTemperature", typeof(ElectricalRoomRowItem), "#0.0"));
                base.GridColInfo.Dictionary.Add((int)(Cols.夏期設計外気温度), new GridValueColInfo("SummerDBMaxOfDay", typeof(ElectricalRoomRowItem), "#0.0"));
                base.GridColInfo.Dictionary.Add((int)(Cols.冷房設備併設), new GridValueColInfo("IsEquipedwithAC", typeof(ElectricalRoomRowItem)));
                base.GridColInfo.Dictionary.Add((int)(Cols.中間期外気温度), new GridValueColInfo("MidSeasonOutdoorTemperature", typeof(ElectricalRoomRowItem), "#0.0"));
                // RoomCalorificValue is shown with one decimal, the same format as the transformer
                // and UPS values it totals.
                base.GridColInfo.Dictionary.Add((int)(Cols.変圧器の発熱量), new GridValueColInfo("RoomCalorificValue", typeof(ElectricalRoomRowItem), "###,##0.0"));
            }
            /// <summary>
            /// 電気室を取得
            /// </summary>
            /// <returns></returns>
            private SpecialVentilationElectricalRoom GetElectricalRoom()
            {
                // This depends on the single cached row, as in the elevator grid.
                return RowItems.First().ElectricalRoom;
            }
            /// <summary>
            /// 計算
            /// </summary>
            public void Calculation()
            {
                // This is public because TransformerGrid calls it after every transformer change.
                // The room's heat gain comes entirely from the transformer grid, so this must run
                // after the transformer values are updated.
                var ElectricalRoom = this.GetElectricalRoom();
                // Sums, over every transformer row, the transformer heat × units plus the UPS heat
                // × units, with null counted as 0. Example: a row with 2.5 × 2 units and a UPS of
                // 1.0 × 1 unit adds 5.0 + 1.0 = 6.0, and rows whose values are null add 0. The
                // grid rows are read, not ElectricalRoom.Transformers, so rows not yet saved on OK
                // count too.
                ElectricalRoom.RoomCalorificValue = vm.TransformersGrid.RowItems.Sum(item => ((item.TransformerCalorificValue ?? 0) * (item.TransformerUnits ?? 0)) + ((item.UPSCalorificValue ?? 0) * (item.UPSUnits ?? 0)));

                // The room's ventilation volume is computed from the new heat gain first, and then
                // the detail-level volume is set. Reversing the two calls would set the detail
                // from the old room volume.
                SpecialVentilationElectricalRoom.CalcVentilationVolume(ElectricalRoom);

                SpecialVentilationDetail.SetVentilationVolume(vm.SpecialVentilationDetailsGrid.GetSpecialVentilationDetail());
            }
            #endregion
        }
        #endregion

        #region グリッド - 電気室_行
        /// <summary>
        /// 電気室グリッド行ビュー項目
        /// </summary>
        public class ElectricalRoomRowItem
        {
            #region フィールド
            /// <summary>
            /// プロジェクト
            /// </summary>
            private readonly Project project = null;
            #endregion

            #region コンストラクタ
            /// <summary>
            /// ElectricalRoomRowItemのインスタンスを初期化します。
            /// </summary>
            /// <param name="project"></param>
            /// <param name="electricalRoomInfo"></param>
            public ElectricalRoomRowItem(Project project, SpecialVentilationElectricalRoom electricalRoomInfo)
            {
                // Same pattern as the elevator row. The project supplies the summer design
                // temperature and the basis of the mid-season temperature.
                this.project = project;
                this.ElectricalRoom = electricalRoomInfo;

                // Fills the mid-season temperature as soon as the row exists.
                SpecialVentilationElectricalRoom.SetMidSeasonOutdoorTemperature(project, ElectricalRoom);
            }
            #endregion

            #region プロパティ
            /// <summary>
            /// 電気室
            /// </summary>
            public SpecialVentilationElectricalRoom ElectricalRoom { get; private set; }
            /// <summary>
            /// 許容最高温度
            /// </summary>
            public decimal? MaxAllowableTemperature
            {
                get
                {
                    return this.ElectricalRoom.MaxAllowableTemperature;
                }
                set
                {
                    this.ElectricalRoom.MaxAllowableTemperature = value;
                }
            }
            /// <summary>
            /// 夏期設計外気温度
            /// </summary>
            public decimal? SummerDBMaxOfDay
            {
                get
                {
                    // Read live from the project on every get, and locked in the grid.
                    return this.project.BuildingInfo.OutdoorCondition.CoolingDailyMax.DB;
                }
            }
            /// <summary>
            /// 冷房設備併設
            /// </summary>
            public bool IsEquipedwithAC
            {
                get
                {
                    return this.ElectricalRoom.IsEquipedwithAC;
                }
                set
                {
                    // The flag is stored first so the mid-season temperature is recomputed from
                    // its new value.
                    this.ElectricalRoom.IsEquipedwithAC = value;
                    SpecialVentilationElectricalRoom.SetMidSeasonOutdoorTemperature(project, ElectricalRoom);
                }
            }
            /// <summary>
            /// 中間期外気温度
            /// </summary>
            public decimal? MidSeasonOutdoorTemperature
            {
                get
                {
                    return this.ElectricalRoom.MidSeasonOutdoorTemperature;
                }
            }
            /// <summary>
            /// 変圧器の発熱量
            /// </summary>
            public decimal? RoomCalorificValue
            {
                get
                {
                    // There is no setter. Only ElectricalRoomGrid.Calculation sets this value,
                    // from the transformer grid.
                    return this.ElectricalRoom.RoomCalorificValue;
                }
            }
            #endregion
        }
        #endregion

        #region グリッド - 電気室_セルビュー
        /// <summary>
        /// 電気室グリッドのセルビュー
        /// </summary>
        public class ElectricalRoomGridCellView : ICellView
        {
            /// <summary>
            /// ElectricalRoomGridCellViewのインスタンスを初期化します。
            /// </summary>
            public ElectricalRoomGridCellView()
            {
            }

            /// <summary>
            /// ロック状態を取得
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool? IsLocked(int row, int col)
            {
                // Locks depend only on the column, so every row behaves the same. The two
                // temperature columns and the computed heat gain are never editable.
                if (col == (int)ElectricalRoomGrid.Cols.夏期設計外気温度
                        || col == (int)ElectricalRoomGrid.Cols.中間期外気温度
                        || col == (int)ElectricalRoomGrid.Cols.変圧器の発熱量)
                {
                    return true;
                }
                return null;
            }
            /// <summary>
            /// 値の可視制御
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool IsValueVisible(int row, int col)
            {
                // Every value is visible.
                return true;
            }
        }
        #endregion

        #region グリッド - 変圧器
        /// <summary>
        /// 変圧器グリッド
        /// </summary>
        public class TransformerGrid : AbstractGrid<TransformerRowItem>
        {
            #region 定数
            /// <summary>
            /// 変化した場合に最新化させます。
            /// </summary>
            public const string RedrawName = "TransformerGridRedraw";
            /// <summary>
            /// 変化した場合に最新化させます。
            /// </summary>
            public const string RedrawRowName = "TransformerGridRedrawRow";
            #endregion

            #region 列
            /// <summary>
            /// 列
            /// </summary>
            public enum Cols
            {
                /// <summary>
                /// 変圧器_設置
                /// </summary>
                変圧器_設置 = 0,
                /// <summary>
                /// 変圧器_発熱量_直接入力
                /// </summary>
                変圧器_発熱量_直接入力 = 1,
                /// <summary>
                /// 変圧器_種類
                /// </summary>
                変圧器_種類 = 2,
                /// <summary>
                /// 変圧器_相
                /// </summary>
                変圧器_相 = 3,
                /// <summary>
                /// 変圧器_容量
                /// </summary>
                変圧器_容量 = 4,
                /// <summary>
                /// 変圧器_発熱量
                /// </summary>
                変圧器_発熱量 = 5,
                /// <summary>
                /// 変圧器_台数
                /// </summary>
                変圧器_台数 = 6,
                /// <summary>
                /// UPS_設置
                /// </summary>
                UPS_設置 = 7,
                /// <summary>
                /// UPS_発熱量
                /// </summary>
                UPS_発熱量 = 8,
                /// <summary>
                /// UPS_台数
                /// </summary>
                UPS_台数 = 9
            }
            #endregion

            #region フィールド
            /// <summary>
            /// 特殊換気量詳細画面のViewModel
            /// </summary>
            private readonly SpecialVentilationDetailViewModel vm;
            /// <summary>
            /// 変圧器グリッドの最大行数
            /// </summary>
            public readonly int MaxRowCount = 5;
            #endregion

            #region コンストラクタ
            /// <summary>
            /// TransformerGridのインスタンスを初期化します。
            /// </summary>
            /// <param name="vm"></param>
            public TransformerGrid(SpecialVentilationDetailViewModel vm)
            {
                // The view model is needed for three things: the stored transformer list, the
                // combo box lists that the row items match names against, and ElectricalRoomsGrid,
                // which every redraw recalculates.
                this.vm = vm;

                // The cell view gets this grid so its lock rules can read the installed,
                // direct-input, unit and UPS state of each row.
                this.CellView = new TransformerGridCellView(this);
            }
            #endregion

            #region プロパティ
            /// <summary>
            /// 行ビュー項目のコレクションを取得します。
            /// </summary>
            /// <returns></returns>
            public override IList<TransformerRowItem> RowItems
            {
                get
                {
                    if (this.rowItemList == null)
                    {
                        var rowItems = new List<TransformerRowItem>();
                        // ElectricalRoom is read here without a null check, so it must already
                        // exist; ElectricalRoomGrid.RowItems creates it when it is missing.
                        var transformers = vm.SpecialVentilationDetail.ElectricalRoom.Transformers;

                        // Each stored transformer becomes a row that is marked as installed and
                        // wraps the stored object itself, so edits change that object directly.
                        foreach (var transformer in transformers)
                        {
                            rowItems.Add(new TransformerRowItem(vm, transformer));
                        }

                        // Pads with blank, not-installed rows up to MaxRowCount (5). Example: 2
                        // stored transformers give 2 linked rows and 3 blank ones. With 5 or more
                        // stored, the loop adds nothing and every stored transformer is shown.
                        // Blank rows own fresh transformer objects that are in no list until
                        // UpdateElectricalRoom adds the installed ones on OK.
                        for (int i = transformers.Count; i < this.MaxRowCount; i++)
                        {
                            rowItems.Add(new TransformerRowItem(vm));
                        }

                        this.rowItemList = rowItems;
                    }

                    return this.rowItemList;
                }
            }
            #endregion

            #region メソッド
            /// <summary>
            /// グリッドを再描画します。
            /// </summary>
            public override void Redraw()
            {
                // Every row's table-based heat is refreshed first, and the electrical room is
                // recalculated once at the end rather than per row. This reads rowItemList
                // directly, so RowItems must have been read before a full redraw.
                foreach (var rowItem in this.rowItemList)
                {
                    this.SetTransformerCalorificValue(rowItem);
                }

                // Transformer heat feeds the electrical room total, so the room calculation runs
                // only after all rows are updated.
                vm.ElectricalRoomsGrid.Calculation();

                vm.OnPropertyChanged(TransformerGrid.RedrawName);
            }
            /// <summary>
            /// 選択行を再描画します。
            /// </summary>
            public override void RedrawRow()
            {
                // Only the active row's table lookup is refreshed, but Calculation still sums
                // every row.
                var rowItem = this.GetRowItem(this.ActiveRow);

                this.SetTransformerCalorificValue(rowItem);

                vm.ElectricalRoomsGrid.Calculation();

                vm.OnPropertyChanged(TransformerGrid.RedrawRowName);
            }
            /// <summary>
            /// 列情報の辞書を初期化します。
            /// </summary>
            protected override void InitDic()
            {
                // Capacity, type and phase are bound to string properties that map display names
                // back to enum values. The rest map straight to model fields.
                base.GridColInfo.Dictionary.Add((int)(Cols.変圧器_設置), new GridValueColInfo("IsTransformer", typeof(TransformerRowItem)));
                base.GridColInfo.Dictionary.Add((int)(Cols.変圧器_発熱量_直接入力), new GridValueColInfo("IsTransformerCalorificValueInput", typeof(TransformerRowItem)));
                base.GridColInfo.Dictionary.Add((int)(Cols.変圧器_容量), new GridValueColInfo("TransformerCapacity", typeof(TransformerRowItem)));
                base.GridColInfo.Dictionary.Add((int)(Cols.変圧器_種類), new GridValueColInfo("TransformerType", typeof(TransformerRowItem)));
                base.GridColInfo.Dictionary.Add((int)(Cols.変圧器_相), new GridValueColInfo("TransformerPhase", typeof(TransformerRowItem)));
                // Heat and UPS heat use one decimal; unit counts use whole numbers.
                base.GridColInfo.Dictionary.Add((int)(Cols.変圧器_発熱量), new GridValueColInfo("TransformerCalorificValue", typeof(TransformerRowItem), "#0.0"));
                base.GridColInfo.Dictionary.Add((int)(Cols.変圧器_台数), new GridValueColInfo("TransformerUnits", typeof(TransformerRowItem), "#0"));
                base.GridColInfo.Dictionary.Add((int)(Cols.UPS_設置), new GridValueColInfo("IsUPSInstallation", typeof(TransformerRowItem)));
                base.GridColInfo.Dictionary.Add((int)(Cols.UPS_発熱量), new GridValueColInfo("UPSCalorificValue", typeof(TransformerRowItem), "#0.0"));
                base.GridColInfo.Dictionary.Add((int)(Cols.UPS_台数), new GridValueColInfo("UPSUnits", typeof(TransformerRowItem), "#0"));
            }
            /// <summary>
            /// 変圧器発熱量の直接入力なし時に計算
            /// </summary>
            /// <param name="rowItem"></param>
            private void SetTransformerCalorificValue(TransformerRowItem rowItem)
            {
                var transformer = rowItem.Transformer;
                // With direct input on, the typed heat is kept. Otherwise the heat comes only from
                // the lookup table.
                if (!transformer.IsTransformerCalorificValueInput)
                {
                    // The key joins the enum member names of capacity, type and phase with
                    // underscores, for example Capacity100_油入_三相.
                    string key = $"{transformer.TransformerCapacity}_{transformer.TransformerType}_{transformer.TransformerPhase}";
                    // A combination the table lacks sets the heat to null rather than keeping a
                    // stale value. ElectricalRoomGrid.Calculation then counts that null as 0.
                    if (SpecialVentilationElectricalRoomTransformer.TransformerCalorificValues.TryGetValue(key, out decimal calorificValue))
                    {
                        //変圧器が存在する場合
                        transformer.TransformerCalorificValue = calorificValue;
                    }
                    else
                    {
                        //変圧器が存在しない場合
                        transformer.TransformerCalorificValue = null;
                    }
                }
            }
            #endregion
        }
        #endregion

        #region グリッド - 変圧器_行
        /// <summary>
        /// 変圧器グリッド行ビュー項目
        /// </summary>
        public class TransformerRowItem
        {
            #region フィールド
            /// <summary>
            /// 特殊換気量詳細画面のViewModel
            /// </summary>
            private readonly SpecialVentilationDetailViewModel vm;
            /// <summary>
            /// 変圧器の設置有無
            /// </summary>
            private bool isTransformer;
            #endregion

            #region コンストラクタ
            /// <summary>
            /// TransformerRowItemのインスタンスを初期化します。
            /// </summary>
            /// <param name="vm"></param>
            /// <param name="electricalRoomTransformer"></param>
            public TransformerRowItem(SpecialVentilationDetailViewModel vm, SpecialVentilationElectricalRoomTransformer electricalRoomTransformer = null)
            {
                this.vm = vm;

                // Padded rows get a fresh transformer and start not installed. Rows built from a
                // stored transformer count as installed.
                if (electricalRoomTransformer == null)
                {
                    this.Transformer = new SpecialVentilationElectricalRoomTransformer();
                }
                else
                {
                    this.Transformer = electricalRoomTransformer;
                    this.isTransformer = true;
                }
            }
            #endregion

            #region プロパティ
            /// <summary>
            /// 変圧器
            /// </summary>
            public SpecialVentilationElectricalRoomTransformer Transformer { get; private set; }

            /// <summary>
            /// 変圧器の設置有無
            /// </summary>
            public bool IsTransformer
            {
                get { return this.isTransformer; }
                set
                {
                    // Only a real change does anything. Switching off swaps in a fresh transformer
                    // and drops every value entered on that row. Switching on sets units to 1,
                    // which also unlocks the UPS columns in the cell view, since those stay locked
                    // while units are null or 0.
                    if (this.isTransformer != value)
                    {
                        if (!value)
                        {
                            // After this the row no longer references the old transformer object,
                            // so UpdateElectricalRoom will not keep it on OK.
                            this.Transformer = new SpecialVentilationElectricalRoomTransformer();
                        }
                        else if (!this.isTransformer)
                        {
                            // Units start at 1, so the row adds heat × 1 to the room total once
                            // its heat is known.
                            this.Transformer.TransformerUnits = 1;
                        }
                        this.isTransformer = value;
                    }
                }
            }
            /// <summary>
            /// 変圧器発熱量直接入力
            /// </summary>
            public bool IsTransformerCalorificValueInput
            {
                get
                {
                    return this.Transformer.IsTransformerCalorificValueInput;
                }
                set
                {
                    // Switching direct input on resets capacity, type and phase to their None
                    // values, sets heat to 0.0 with 1 unit, and lets the cell view lock those
                    // three columns. Switching it off changes nothing here; the next redraw looks
                    // the heat up from whatever capacity, type and phase are then set.
                    this.Transformer.IsTransformerCalorificValueInput = value;

                    if (value)
                    {
                        //変圧器容量: 「なし」
                        this.Transformer.TransformerCapacity = SpecialVentilationElectricalRoomTransformer.TransformerCapacities.CapacityNone;
                        //変圧器種類: -
                        this.Transformer.TransformerType = SpecialVentilationElectricalRoomTransformer.TransformerTypes.None;
                        //相: -
                        this.Transformer.TransformerPhase = SpecialVentilationElectricalRoomTransformer.TransformerPhases.None;
                        //発熱量kW: 0.0
                        this.Transformer.TransformerCalorificValue = 0.0M;
                        //台数:1
                        this.Transformer.TransformerUnits = 1;
                    }
                }
            }
            /// <summary>
            /// 変圧器種類
            /// </summary>
            [GridComboBoxCloseConfirm]
            public string TransformerType
            {
                get
                {
                    // The grid shows and edits the display name, and the setter maps it back to
                    // the enum.
                    return this.Transformer.TransformerType.DisplayName();
                }
                set
                {
                    // The display name is matched against TransformerTypeList. Unknown or cleared
                    // text falls back to None instead of failing, and phase and capacity follow
                    // the same pattern.
                    var item = vm.TransformerTypeList.FirstOrDefault(pair => pair.Name == value);
                    if (item == null)
                    {
                        this.Transformer.TransformerType = SpecialVentilationElectricalRoomTransformer.TransformerTypes.None;
                    }
                    else
                    {
                        this.Transformer.TransformerType = item.Value;
                    }
                }
            }
            /// <summary>
            /// 変圧器相
            /// </summary>
            [GridComboBoxCloseConfirm]
            public string TransformerPhase
            {
                get
                {
                    return this.Transformer.TransformerPhase.DisplayName();
                }
                set
                {
                    // Unmatched text falls back to None, as for type.
                    var item = vm.TransformerPhaseList.FirstOrDefault(pair => pair.Name == value);
                    if (item == null)
                    {
                        this.Transformer.TransformerPhase = SpecialVentilationElectricalRoomTransformer.TransformerPhases.None;
                    }
                    else
                    {
                        this.Transformer.TransformerPhase = item.Value;
                    }
                }
            }
            /// <summary>
            /// 変圧器容量
            /// </summary>
            [GridComboBoxCloseConfirm]
            public string TransformerCapacity
            {
                get
                {
                    return this.Transformer.TransformerCapacity.DisplayName();
                }
                set
                {
                    // Unmatched text becomes CapacityNone. With direct input off, the next lookup
                    // then uses a key built from CapacityNone.
                    var item = vm.TransformerCapacityList.FirstOrDefault(pair => pair.Name == value);
                    if (item == null)
                    {
                        this.Transformer.TransformerCapacity = SpecialVentilationElectricalRoomTransformer.TransformerCapacities.CapacityNone;
                    }
                    else
                    {
                        this.Transformer.TransformerCapacity = item.Value;
                    }
                }
            }
            /// <summary>
            /// 変圧器発熱量
            /// </summary>
            public decimal? TransformerCalorificValue
            {
                get
                {
                    // Written by SetTransformerCalorificValue on each redraw unless direct input
                    // is on; only then can it be edited.
                    return this.Transformer.TransformerCalorificValue;
                }
                set
                {
                    this.Transformer.TransformerCalorificValue = value;
                }
            }
            /// <summary>
            /// 変圧器台数
            /// </summary>
            public decimal? TransformerUnits
            {
                get
                {
                    // The int? units are widened to decimal? for the grid, and null stays blank.
                    if (!this.Transformer.TransformerUnits.HasValue) return null;
                    return this.Transformer.TransformerUnits;
                }
                set
                {
                    // Null, 0 or negative units become 1, because comparing null with > yields
                    // false. Positive values are passed through ToInt, so an installed transformer
                    // never ends up with 0 units from this setter.
                    if (value > 0)
                    {
                        this.Transformer.TransformerUnits = value.ToInt();
                    }
                    else
                    {
                        this.Transformer.TransformerUnits = 1;
                    }
                }
            }
            /// <summary>
            /// UPS設置
            /// </summary>
            public bool IsUPSInstallation
            {
                get
                {
                    return this.Transformer.IsUPSInstallation;
                }
                set
                {
                    this.Transformer.IsUPSInstallation = value;
                    // Switching the UPS on starts it at 0.0 heat and 1 unit. Switching it off
                    // clears both to null, which Calculation counts as 0 and the cell view locks.
                    if (value)
                    {
                        //設置 < 無: 発熱量 < 0.0 & 台数 < 1
                        this.Transformer.UPSCalorificValue = 0.0M;
                        this.Transformer.UPSUnits = 1;
                    }
                    else
                    {
                        //設置 < 有: 発熱量 < null & 台数 < null
                        this.Transformer.UPSCalorificValue = null;
                        this.Transformer.UPSUnits = null;
                    }
                }
            }
            /// <summary>
            /// UPS発熱量
            /// </summary>
            public decimal? UPSCalorificValue
            {
                get
                {
                    return this.Transformer.UPSCalorificValue;
                }
                set
                {
                    this.Transformer.UPSCalorificValue = value;
                }
            }
            /// <summary>
            /// UPS台数
            /// </summary>
            public decimal? UPSUnits
            {
                get
                {
                    // Same widening as the transformer units: null stays blank.
                    if (!this.Transformer.UPSUnits.HasValue) return null;
                    return this.Transformer.UPSUnits;
                }
                set
                {
                    // Same rule as TransformerUnits: null, 0 or negative store 1.
                    if (value > 0)
                    {
                        this.Transformer.UPSUnits = value.ToInt();
                    }
                    else
                    {
                        this.Transformer.UPSUnits = 1;
                    }
                }
            }
            #endregion
        }
        #endregion

        #region グリッド - 変圧器_セルビュー
        /// <summary>
        /// 変圧器グリッドのセルビュー
        /// </summary>
        public class TransformerGridCellView : ICellView
        {
            /// <summary>
            /// 変圧器グリッド
            /// </summary>
            private readonly TransformerGrid transformerGrid = null;

            /// <summary>
            /// TransformerGridCellViewのインスタンスを初期化します。
            /// </summary>
            /// <param name="transformerGrid"></param>
            public TransformerGridCellView(TransformerGrid transformerGrid)
            {
                // The grid is kept so IsLocked can read the row item for each row.
                this.transformerGrid = transformerGrid;
            }

            /// <summary>
            /// ロック状態を取得
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool? IsLocked(int row, int col)
            {
                // Rules are checked in order, and the first match locks the cell. Example: a row
                // that is not installed locks every column from 1 to 9 by the first rule alone,
                // using the numeric range of Cols, leaving only 設置 editable.
                var rowItem = this.transformerGrid.GetRowItem(row);
                //設置 < 有
                if (!rowItem.IsTransformer && col >= (int)TransformerGrid.Cols.変圧器_発熱量_直接入力 && col <= (int)TransformerGrid.Cols.UPS_台数)
                {
                    return true;
                }
                //発熱量直接入力 < 有
                if (rowItem.IsTransformerCalorificValueInput)
                {
                    // Direct input locks the three table-key columns. Without it, the heat column
                    // is locked instead, because the table lookup fills it.
                    if (col == (int)TransformerGrid.Cols.変圧器_容量
                        || col == (int)TransformerGrid.Cols.変圧器_種類
                        || col == (int)TransformerGrid.Cols.変圧器_相)
                    {
                        return true;
                    }
                }
                else if (col == (int)TransformerGrid.Cols.変圧器_発熱量)
                {
                    return true;
                }
                //変圧器台数 < null or 0, UPS設置 < 有
                if (!rowItem.IsTransformer || (rowItem.TransformerUnits ?? 0) == 0)
                {
                    // The UPS columns stay locked until the transformer is installed and has a
                    // non-null, non-zero unit count.
                    if (col == (int)TransformerGrid.Cols.UPS_設置
                        || col == (int)TransformerGrid.Cols.UPS_発熱量
                        || col == (int)TransformerGrid.Cols.UPS_台数)
                    {
                        return true;
                    }
                }
                //UPS設置 < 有
                if (!rowItem.IsUPSInstallation)
                {
                    // UPS heat and units also need the UPS flag itself to be on.
                    if (col == (int)TransformerGrid.Cols.UPS_発熱量
                        || col == (int)TransformerGrid.Cols.UPS_台数)
                    {
                        return true;
                    }
                }
                // The 設置 column on every row, and any other column that passes all the rules,
                // reaches this line.
                return null;
            }
            /// <summary>
            /// 値の可視制御
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool IsValueVisible(int row, int col)
            {
                // Every value is visible.
                return true;
            }
        }
        #endregion

        #region グリッド - 排気装置（特殊換気量）
        /// <summary>
        /// 排気装置（特殊換気量）グリッド
        /// </summary>
        public class HoodGrid : AbstractGrid<HoodRowItem>
        {
            #region 定数
            /// <summary>
            /// 変化した場合に最新化させます。
            /// </summary>
            public const string RedrawName = "HoodGridRedraw";
            /// <summary>
            /// 変化した場合に最新化させます。
            /// </summary>
            public const string RedrawRowName = "HoodGridRedrawRow";

            /// <summary>
            /// 排気装置グリッドの最大行数
            /// </summary>
            private readonly int MaxRowCount = 10;
            #endregion

            #region 列
            /// <summary>
            /// 列
            /// </summary>
            public enum Cols
            {
                /// <summary>
                /// 器具名
                /// </summary>
                器具名 = 0,
                /// <summary>
                /// 燃料種別
                /// </summary>
                燃料種別 = 1,
                /// <summary>
                /// 理論廃ガス量(HOOD)
                /// </summary>
                理論廃ガス量 = 2,
                /// <summary>
                /// 燃料消費量(HOOD)
                /// </summary>
                燃料消費量 = 3,
                /// <summary>
                /// 排気装置別定数(HOOD)
                /// </summary>
                排気装置別定数 = 4,
                /// <summary>
                /// 建築基準法による有効換気量
                /// </summary>
                建築基準法による有効換気量 = 5,
                /// <summary>
                /// フードサイズ幅[m]
                /// </summary>
                フードサイズ幅 = 6,
                /// <summary>
                /// フードサイズ奥行[m]
                /// </summary>
                フードサイズ奥行 = 7,
                /// <summary>
                /// フードの面積
                /// </summary>
                フードの面積 = 8,
                /// <summary>
                /// フード部の面風速
                /// </summary>
                フード部の面風速 = 9,
                /// <summary>
                /// フード面風速による有効換気量
                /// </summary>
                フード面風速による有効換気量 = 10,
                /// <summary>
                /// フード当たり有効換気量
                /// </summary>
                フード当たり有効換気量 = 11
            }
            #endregion

            #region フィールド
            /// <summary>
            /// 特殊換気量詳細画面のViewModel
            /// </summary>
            private readonly SpecialVentilationDetailViewModel vm = null;
            #endregion

            #region コンストラクタ
            /// <summary>
            /// HoodGridのインスタンスを初期化します。
            /// </summary>
            /// <param name="vm"></param>
            public HoodGrid(SpecialVentilationDetailViewModel vm)
            {
                // The view model gives access to the fire room in the clone, the combo box lists
                // and the detail grid that RedrawRow refreshes.
                this.vm = vm;

                // The cell view gets this grid for its row items and for FireRoomFuelType, which
                // IsValueVisible reads.
                this.CellView = new HoodGridCellView(this);
            }
            #endregion

            #region プロパティ
            /// <summary>
            /// 行ビュー項目のコレクションを取得します。
            /// </summary>
            /// <returns></returns>
            public override IList<HoodRowItem> RowItems
            {
                get
                {
                    if (this.rowItemList == null)
                    {
                        if (vm.SpecialVentilationDetail.FireRoom == null)
                        {
                            // FireRoom is created on the clone when it is missing, and
                            // UpdateFireRoomInfo and CalcTotalVentilationVolume rely on it. The
                            // constructor reads RowItems through CalcTotalVentilationVolume, so
                            // this already runs while the view model is being built.
                            vm.SpecialVentilationDetail.FireRoom = new SpecialVentilationFireRoom();
                        }
                        var hoods = vm.SpecialVentilationDetail.FireRoom.Hoods;

                        // Pads the stored hood list itself with empty hoods until it holds
                        // MaxRowCount (10), so every editable row wraps an object inside the
                        // clone. Example: 3 stored hoods get 7 empty ones appended.
                        // UpdateFireRoomInfo removes the padding on OK by keeping only data rows.
                        while (hoods.Count != this.MaxRowCount)
                        {
                            hoods.Add(new SpecialVentilationFireRoomHood());
                        }

                        var rowItems = new List<HoodRowItem>();
                        foreach (var hood in hoods)
                        {
                            rowItems.Add(new HoodRowItem(vm, hood));
                        }
                        // A total row is appended last. Its hood is a separate object that is not
                        // in the stored list, and CalcTotalVentilationVolume finds it with Last().
                        // With 10 hoods, RowItems holds 11 items.
                        rowItems.Add(new HoodRowItem(vm, new SpecialVentilationFireRoomHood(), true));

                        this.rowItemList = rowItems;
                    }

                    return this.rowItemList;
                }
            }
            /// <summary>
            /// 火気使用室情報_燃料種別
            /// </summary>
            public SpecialVentilationFireRoom.FireRoomFuelTypes FireRoomFuelType
            {
                get
                {
                    // Evaluated from the fire room by
                    // SpecialVentilationFireRoom.GetFireRoomFuelType on every read, so it follows
                    // fuel type edits without being stored.
                    return SpecialVentilationFireRoom.GetFireRoomFuelType(vm.SpecialVentilationDetail.FireRoom);
                }
            }
            #endregion

            /// <summary>
            /// セルタイプが変化するかを取得
            /// </summary>
            /// <param name="row">行位置</param>
            /// <param name="col">列位置</param>
            /// <returns>セルタイプが変化するか</returns>
            public bool GetCellTypeIsChanged(int row, int col)
            {
                var rowItem = GetRowItem(row);
                // True only for the total row's 燃料種別 and 排気装置別定数 cells; every other cell keeps its
                // column's type.
                return (col == (int)Cols.燃料種別 || col == (int)Cols.排気装置別定数) && rowItem.IsTotalRowItem;
            }
            #region メソッド
            /// <summary>
            /// グリッドを再描画します。
            /// </summary>
            public override void Redraw()
            {
                // Every row, including the total row, is recalculated before the totals.
                // CalcHoodGrid treats the total row like any other row, so
                // CalcTotalVentilationVolume must run after it for the sums to be what remains.
                foreach (var rowItem in RowItems)
                {
                    CalcHoodGrid(rowItem);
                }

                CalcTotalVentilationVolume();

                // This runs after the totals, because the totals set FireRoom.VentilationVolume.
                SpecialVentilationDetail.SetVentilationVolume(vm.SpecialVentilationDetailsGrid.GetSpecialVentilationDetail());

                vm.OnPropertyChanged(HoodGrid.RedrawName);
            }
            /// <summary>
            /// 選択行を再描画します。
            /// </summary>
            public override void RedrawRow()
            {
                // Only the active row is recalculated, but the totals always take in every data
                // row.
                this.CalcHoodGrid(this.GetRowItem(this.ActiveRow));

                this.CalcTotalVentilationVolume();

                SpecialVentilationDetail.SetVentilationVolume(vm.SpecialVentilationDetailsGrid.GetSpecialVentilationDetail());

                // Unlike Redraw, this also calls Update on the detail grid after each row edit.
                vm.SpecialVentilationDetailsGrid.Update();

                vm.OnPropertyChanged(HoodGrid.RedrawRowName);
            }
            /// <summary>
            /// 列情報の辞書を初期化します。
            /// </summary>
            protected override void InitDic()
            {
                // 器具名 is bound to Name, whose setter can also initialize or clear the whole hood.
                base.GridColInfo.Dictionary.Add((int)(Cols.器具名), new GridValueColInfo("Name", typeof(HoodRowItem)));
                base.GridColInfo.Dictionary.Add((int)(Cols.燃料種別), new GridValueColInfo("FuelType", typeof(HoodRowItem)));
                // The 0.## format drops trailing zeros, so the 0.93 default shows as 0.93 and 1.50
                // shows as 1.5.
                base.GridColInfo.Dictionary.Add((int)(Cols.理論廃ガス量), new GridValueColInfo("TheoreticalFlueGasVolume", typeof(HoodRowItem), "0.##"));
                base.GridColInfo.Dictionary.Add((int)(Cols.燃料消費量), new GridValueColInfo("FuelConsumption", typeof(HoodRowItem), "#0.00"));
                base.GridColInfo.Dictionary.Add((int)(Cols.排気装置別定数), new GridValueColInfo("ExhaustSystemConstant", typeof(HoodRowItem)));
                // Volumes are shown as whole numbers, matching the RoundUp(0) used in
                // CalcHoodGrid.
                base.GridColInfo.Dictionary.Add((int)(Cols.建築基準法による有効換気量), new GridValueColInfo("BuildingStandardVentilationVolume", typeof(HoodRowItem), "###,###,##0"));
                base.GridColInfo.Dictionary.Add((int)(Cols.フードサイズ幅), new GridValueColInfo("HoodWidth", typeof(HoodRowItem), "0.00"));
                base.GridColInfo.Dictionary.Add((int)(Cols.フードサイズ奥行), new GridValueColInfo("HoodDepth", typeof(HoodRowItem), "0.00"));
                // The area uses two decimals, the precision of the RoundUp(2) in
                // CalcHoodOpeningArea.
                base.GridColInfo.Dictionary.Add((int)(Cols.フードの面積), new GridValueColInfo("HoodOpeningArea", typeof(HoodRowItem), "#0.00"));
                base.GridColInfo.Dictionary.Add((int)(Cols.フード部の面風速), new GridValueColInfo("HoodSurfaceVelocity", typeof(HoodRowItem), "0.00"));
                base.GridColInfo.Dictionary.Add((int)(Cols.フード面風速による有効換気量), new GridValueColInfo("HoodSurfaceVelocityVentilationVolume", typeof(HoodRowItem), "###,###,##0"));
                base.GridColInfo.Dictionary.Add((int)(Cols.フード当たり有効換気量), new GridValueColInfo("HoodVentilationVolume", typeof(HoodRowItem), "###,###,##0"));
            }
            /// <summary>
            /// 器具の各項目計算
            /// </summary>
            /// <param name="rowItem">排気装置グリッド行ビュー項目</param>
            private void CalcHoodGrid(HoodRowItem rowItem)
            {
                var hood = rowItem.Hood;
                // Data rows get three values. The first is a building-standard volume, for gas
                // only. The second is a surface-velocity volume, 3600 × area × velocity with nulls
                // as 0; for example, 0.60 m² at 0.50 gives 3600 × 0.60 × 0.50 = 1080 before
                // RoundUp(0). The third is their MaxValue.
                if (rowItem.IsDataRowItem)
                {
                    //建築基準法による有効換気量
                    if (hood.FuelType == SpecialVentilationFireRoomHood.FuelTypes.ガス)
                    {
                        // Exhaust constant × theoretical flue gas × consumption, with nulls
                        // counted as 0. Example: the defaults 0.93 and 25.00 give 23.25, which is
                        // multiplied by the constant GetExhaustSystemConstant returns and then
                        // passed to RoundUp(0).
                        hood.BuildingStandardVentilationVolume = ((decimal)SpecialVentilationFireRoomHood.GetExhaustSystemConstant(hood.ExhaustSystemConstant) * (hood.TheoreticalFlueGasVolume ?? 0) * (hood.FuelConsumption ?? 0)).RoundUp(0);
                    }
                    else
                    {
                        // Electric hoods have no building-standard volume. Null keeps them out of
                        // that column's total rather than adding 0.
                        hood.BuildingStandardVentilationVolume = null;
                    }
                    //フード面風速による有効換気量
                    hood.HoodSurfaceVelocityVentilationVolume = (3600M * (hood.HoodOpeningArea ?? 0) * (hood.HoodSurfaceVelocity ?? 0)).RoundUp(0);
                    //フード当たり有効換気量
                    hood.HoodVentilationVolume = MathUtilities.MaxValue(hood.BuildingStandardVentilationVolume, hood.HoodSurfaceVelocityVentilationVolume);
                }
                else
                {
                    // Rows without a fuel type lose their two derived volumes, while
                    // BuildingStandardVentilationVolume is left as it is. The totals skip these
                    // rows anyway.
                    hood.HoodSurfaceVelocityVentilationVolume = null;
                    hood.HoodVentilationVolume = null;
                }
            }
            /// <summary>
            /// 計列の総和
            /// </summary>
            public void CalcTotalVentilationVolume()
            {
                // The total row is the last row item, so its hood receives the sums.
                var hood = this.RowItems.Last().Hood;
                // Each flag tells an empty column, which gets a null total, apart from a column
                // whose values happen to add up to 0.
                bool hasBuildingStandardVentilationVolume = false;
                bool hasHoodSurfaceVelocityVentilationVolume = false;
                bool hasHoodVentilationVolume = false;
                decimal? buildingStandardVentilationVolume = 0;
                decimal? hoodSurfaceVelocityVentilationVolume = 0;
                decimal? hoodVentilationVolume = 0;

                // Only data rows count, so blank rows and the total row are skipped. Example: two
                // gas rows with building-standard volumes 70 and null, and surface volumes 1080
                // and 540, give totals of 70 and 1620, and the first flag is set by one row alone.
                foreach (var rowItem in this.RowItems.Where(item => item.IsDataRowItem))
                {
                    if (rowItem.BuildingStandardVentilationVolume != null)
                    {
                        buildingStandardVentilationVolume += rowItem.BuildingStandardVentilationVolume;
                        hasBuildingStandardVentilationVolume = true;
                    }

                    if (rowItem.HoodSurfaceVelocityVentilationVolume != null)
                    {
                        hoodSurfaceVelocityVentilationVolume += rowItem.HoodSurfaceVelocityVentilationVolume;
                        hasHoodSurfaceVelocityVentilationVolume = true;
                    }

                    if (rowItem.HoodVentilationVolume != null)
                    {
                        hoodVentilationVolume += rowItem.HoodVentilationVolume;
                        hasHoodVentilationVolume = true;
                    }
                }

                hood.BuildingStandardVentilationVolume = hasBuildingStandardVentilationVolume ? buildingStandardVentilationVolume : null;
                hood.HoodSurfaceVelocityVentilationVolume = hasHoodSurfaceVelocityVentilationVolume ? hoodSurfaceVelocityVentilationVolume : null;

                // How the totals combine depends on the mix of fuel types across the hoods. With
                // the totals above, gas only takes MaxValue(70, 1620). Electric only takes 1620,
                // and mixed adds up each row's own HoodVentilationVolume instead.
                switch (FireRoomFuelType)
                {
                    //火気使用室フードなし
                    case SpecialVentilationFireRoom.FireRoomFuelTypes.火気使用室フードなし:
                        hood.HoodVentilationVolume = null;
                        break;
                    //ガスのみ:建築基準法に依る有効換気量＞(フード面速度)による有効換気量の場合は建築基準法に依る有効換気量とし、その逆は(フード面速度)による有効換気量とする。
                    case SpecialVentilationFireRoom.FireRoomFuelTypes.ガスのみ:
                        hood.HoodVentilationVolume = MathUtilities.MaxValue(hood.BuildingStandardVentilationVolume, hood.HoodSurfaceVelocityVentilationVolume);
                        break;
                    //電気のみ:(フード面速度)による有効換気量
                    case SpecialVentilationFireRoom.FireRoomFuelTypes.電気のみ:
                        hood.HoodVentilationVolume = hood.HoodSurfaceVelocityVentilationVolume;
                        break;
                    //ガス電気混在:上記アルゴリズムだけでは「ガス電気混在」の場合の解が得られないため、「ガス電気混在」のみ、フード指定がある分をそれぞれで演算し、最後に(フード当たり有効換気量)の生値を合算する。
                    case SpecialVentilationFireRoom.FireRoomFuelTypes.ガス電気混在:
                        hood.HoodVentilationVolume = hasHoodVentilationVolume ? hoodVentilationVolume : null;
                        break;
                }

                // The total row's result is copied onto the fire room in the clone; the callers
                // run SpecialVentilationDetail.SetVentilationVolume afterwards. If
                // FireRoomFuelType matches no case, the total row keeps its earlier
                // HoodVentilationVolume, and that is what gets copied.
                vm.SpecialVentilationDetail.FireRoom.VentilationVolume = hood.HoodVentilationVolume;
            }
            #endregion
        }
        #endregion

        #region グリッド - 排気装置（特殊換気量）_行
        /// <summary>
        /// 排気装置（特殊換気量）グリッド行ビュー項目
        /// </summary>
        public class HoodRowItem
        {
            #region フィールド
            /// <summary>
            /// 特殊換気量詳細画面のViewModel
            /// </summary>
            private readonly SpecialVentilationDetailViewModel vm = null;
            /// <summary>
            /// Marks the appended total row. It is fixed at construction and used for locking, the
            /// label and the cell type change.
            /// </summary>
            private readonly bool isTotalRowItem = false;
            #endregion

            #region コンストラクタ
            /// <summary>
            /// HoodRowItemのインスタンスを初期化します。
            /// </summary>
            /// <param name="vm"></param>
            /// <param name="hood"></param>
            /// <param name="isTotalRowItem"></param>
            public HoodRowItem(SpecialVentilationDetailViewModel vm, SpecialVentilationFireRoomHood hood, bool isTotalRowItem = false)
            {
                this.vm = vm;
                // The hood is the model object itself, either a stored one or the total row's own,
                // so every setter below changes it in place.
                this.Hood = hood;

                this.isTotalRowItem = isTotalRowItem;
            }
            #endregion

            #region プロパティ
            /// <summary>
            /// フード
            /// </summary>
            public SpecialVentilationFireRoomHood Hood { get; set; }

            /// <summary>
            /// A row counts as data once its fuel type has a display name that is not null, empty
            /// or white space. The totals, the per-row calculation, the locks and OK all use this
            /// test.
            /// </summary>
            public bool IsDataRowItem
            {
                get
                {
                    return !string.IsNullOrWhiteSpace(this.FuelType);
                }
            }

            public bool IsTotalRowItem
            {
                get
                {
                    return this.isTotalRowItem;
                }
            }
            public string Name
            {
                get
                {
                    // The total row shows a fixed label instead of its hood's name.
                    if (IsTotalRowItem) return "合計";
                    return this.Hood.Name;
                }
                set
                {
                    // An unchanged name returns at once, so committing the same text again does
                    // not reset defaults.
                    if (this.Hood.Name == value) return;

                    // Clearing the name resets the hood. FuelType goes back to None, the exhaust
                    // constant to None, and every number is cleared, including the calculated
                    // volumes.
                    if (string.IsNullOrEmpty(value))
                    {
                        if (this.Hood == null)
                        {
                            this.Hood = new SpecialVentilationFireRoomHood();
                            return;
                        }

                        this.Hood.Name = value;
                        this.Hood.FuelType = SpecialVentilationFireRoomHood.FuelTypes.None;
                        this.Hood.TheoreticalFlueGasVolume = null;
                        this.Hood.FuelConsumption = null;
                        this.Hood.ExhaustSystemConstant = SpecialVentilationFireRoomHood.ExhaustSystemConstants.None;
                        this.Hood.BuildingStandardVentilationVolume = null;
                        this.Hood.HoodWidth = null;
                        this.Hood.HoodDepth = null;
                        this.Hood.HoodOpeningArea = null;
                        this.Hood.HoodSurfaceVelocity = null;
                        this.Hood.HoodSurfaceVelocityVentilationVolume = null;
                        this.Hood.HoodVentilationVolume = null;
                    }
                    else
                    {
                        // The first name on an empty hood fills in gas defaults through
                        // SetInitializeFireRoomHood, so the row gets a fuel type at once. Renaming
                        // a hood that already has a name keeps all its values.
                        if (string.IsNullOrWhiteSpace(Hood.Name))
                        {
                            SetInitializeFireRoomHood();
                        }
                        this.Hood.Name = value;
                    }
                }
            }
            /// <summary>
            /// 燃料種別
            /// </summary>
            [GridComboBoxCloseConfirm]
            [GridUndeleteValue]
            public string FuelType
            {
                get
                {
                    // Shows the enum's display name. IsDataRowItem tests this same string.
                    return this.Hood.FuelType.DisplayName();
                }
                set
                {
                    var items = vm.FuelTypeList;
                    // Text that is not in FuelTypeList is ignored and leaves the fuel type
                    // unchanged, so the lookup on the next line always finds an item.
                    if (!items.Any(pair => pair.Name == value)) return;

                    var item = items.FirstOrDefault(pair => pair.Name == value);
                    this.Hood.FuelType = item.Value;

                    // Choosing gas resets the gas inputs to 0.93, 25.00 and the constant なし, even
                    // when they were already set. Choosing electric clears them: CalcHoodGrid does
                    // not use them for electric hoods, and the cell view locks them.
                    switch (this.Hood.FuelType)
                    {
                        case SpecialVentilationFireRoomHood.FuelTypes.ガス:
                            this.Hood.TheoreticalFlueGasVolume = 0.93M;
                            this.Hood.FuelConsumption = 25.00M;
                            this.Hood.ExhaustSystemConstant = SpecialVentilationFireRoomHood.ExhaustSystemConstants.なし;
                            break;
                        case SpecialVentilationFireRoomHood.FuelTypes.電気:
                            this.Hood.TheoreticalFlueGasVolume = null;
                            this.Hood.FuelConsumption = null;
                            this.Hood.ExhaustSystemConstant = SpecialVentilationFireRoomHood.ExhaustSystemConstants.None;
                            break;
                        default:
                            break;
                    }
                }
            }
            /// <summary>
            /// 理論廃ガス量
            /// </summary>
            public decimal? TheoreticalFlueGasVolume
            {
                get
                {
                    return this.Hood.TheoreticalFlueGasVolume;
                }
                set
                {
                    this.Hood.TheoreticalFlueGasVolume = value;
                }
            }
            /// <summary>
            /// 燃料消費量
            /// </summary>
            public decimal? FuelConsumption
            {
                get
                {
                    return this.Hood.FuelConsumption;
                }
                set
                {
                    this.Hood.FuelConsumption = value;
                }
            }
            /// <summary>
            /// 排気装置別定数
            /// </summary>
            [GridComboBoxCloseConfirm]
            public string ExhaustSystemConstant
            {
                get
                {
                    // The text comes from GetExhaustSystemConstantDisplayName, the same function
                    // that builds ExhaustSystemConstantList, so the setter's name match lines up
                    // with what the getter shows.
                    return SpecialVentilationFireRoomHood.GetExhaustSystemConstantDisplayName(this.Hood.ExhaustSystemConstant);
                }
                set
                {
                    // Unmatched text becomes None.
                    var item = vm.ExhaustSystemConstantList.FirstOrDefault(pair => pair.Name == value);
                    if (item == null)
                    {
                        this.Hood.ExhaustSystemConstant = SpecialVentilationFireRoomHood.ExhaustSystemConstants.None;
                    }
                    else
                    {
                        this.Hood.ExhaustSystemConstant = item.Value;
                    }
                }
            }
            /// <summary>
            /// 建築基準法による有効換気量
            /// </summary>
            public decimal? BuildingStandardVentilationVolume
            {
                get
                {
                    // Read-only. CalcHoodGrid sets it on data rows and CalcTotalVentilationVolume
                    // sets it on the total row.
                    return this.Hood.BuildingStandardVentilationVolume;
                }
            }
            /// <summary>
            /// フードサイズ幅
            /// </summary>
            public decimal? HoodWidth
            {
                get
                {
                    return this.Hood.HoodWidth;
                }
                set
                {
                    this.Hood.HoodWidth = value;
                    // Changing either size recomputes the area, which stays null until both sizes
                    // are present.
                    this.CalcHoodOpeningArea();
                }
            }
            /// <summary>
            /// フードサイズ奥行
            /// </summary>
            public decimal? HoodDepth
            {
                get
                {
                    return this.Hood.HoodDepth;
                }
                set
                {
                    this.Hood.HoodDepth = value;
                    // Same recomputation as for the width.
                    this.CalcHoodOpeningArea();
                }
            }
            /// <summary>
            /// フードの面積
            /// </summary>
            public decimal? HoodOpeningArea
            {
                get
                {
                    return this.Hood.HoodOpeningArea;
                }
                set
                {
                    // Typing the area directly clears width and depth, so the shown sizes never
                    // disagree with it. To go back to sizes, both must be entered again.
                    this.Hood.HoodOpeningArea = value;
                    this.Hood.HoodWidth = null;
                    this.Hood.HoodDepth = null;
                }
            }
            /// <summary>
            /// フード部の面風速
            /// </summary>
            public decimal? HoodSurfaceVelocity
            {
                get
                {
                    return this.Hood.HoodSurfaceVelocity;
                }
                set
                {
                    // A plain pass-through; the next redraw uses it in the surface-velocity
                    // volume.
                    this.Hood.HoodSurfaceVelocity = value;
                }
            }
            /// <summary>
            /// フード面風速による有効換気量
            /// </summary>
            public decimal? HoodSurfaceVelocityVentilationVolume
            {
                get
                {
                    // Read-only and derived; the cell view locks its column.
                    return this.Hood.HoodSurfaceVelocityVentilationVolume;
                }
            }
            /// <summary>
            /// フード当たり有効換気量
            /// </summary>
            public decimal? HoodVentilationVolume
            {
                get
                {
                    // On data rows this is the larger of the two per-hood volumes. Only the mixed
                    // fuel case sums it, and only then is the column shown.
                    return this.Hood.HoodVentilationVolume;
                }
            }
            #endregion

            #region メソッド
            /// <summary>
            /// フードの名前が入力された際に、初期値をいれます。
            /// </summary>
            private void SetInitializeFireRoomHood()
            {
                // Defaults for a newly named hood. They use gas with the same 0.93, 25.00 and なし
                // as choosing gas in FuelType, and zero sizes and velocity so the surface formula
                // gives 0 rather than null.
                this.Hood.FuelType = SpecialVentilationFireRoomHood.FuelTypes.ガス;
                this.Hood.TheoreticalFlueGasVolume = 0.93M;
                this.Hood.FuelConsumption = 25.00M;
                this.Hood.ExhaustSystemConstant = SpecialVentilationFireRoomHood.ExhaustSystemConstants.なし;
                this.Hood.HoodWidth = 0.0M;
                this.Hood.HoodDepth = 0.0M;
                this.Hood.HoodOpeningArea = 0.0M;
                this.Hood.HoodSurfaceVelocity = 0;
                this.Hood.HoodSurfaceVelocityVentilationVolume = 0;
                this.Hood.HoodVentilationVolume = 0;
            }
            /// <summary>
            /// フード開口面積計算
            /// </summary>
            private void CalcHoodOpeningArea()
            {
                // Example: width 1.20 and depth 0.50 give 0.60 before RoundUp(2). If either size
                // is null, the area is set to null, which erases any area typed in directly.
                decimal? hoodOpeningArea = null;
                if (HoodWidth.HasValue && HoodDepth.HasValue)
                {
                    hoodOpeningArea = (HoodWidth.Value * HoodDepth.Value).RoundUp(2);
                }
                this.Hood.HoodOpeningArea = hoodOpeningArea;
            }
            #endregion
        }
        #endregion

        #region グリッド - 排気装置（特殊換気量）_セルビュー
        /// <summary>
        /// 排気装置（特殊換気量）グリッドのセルビュー
        /// </summary>
        public class HoodGridCellView : ICellView
        {
            /// <summary>
            /// 排気装置（特殊換気量）グリッド
            /// </summary>
            private readonly HoodGrid hoodGrid = null;

            /// <summary>
            /// HoodGridCellViewのインスタンスを初期化します。
            /// </summary>
            /// <param name="hoodGrid"></param>
            public HoodGridCellView(HoodGrid hoodGrid)
            {
                // The grid is kept for its row items and for FireRoomFuelType.
                this.hoodGrid = hoodGrid;
            }

            /// <summary>
            /// ロック状態を取得
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool? IsLocked(int row, int col)
            {
                // The rules run in order. The total row is fully locked, and a non-data row allows
                // only 器具名. A non-gas hood locks columns 2 to 4 by range, and the three calculated
                // volume columns are always locked.
                var rowItem = hoodGrid.GetRowItem(row);
                if (rowItem.IsTotalRowItem)
                {
                    return true;
                }
                if (!rowItem.IsDataRowItem && col != (int)HoodGrid.Cols.器具名)
                {
                    return true;
                }
                if (rowItem.Hood.FuelType != SpecialVentilationFireRoomHood.FuelTypes.ガス)
                {
                    if (col >= (int)HoodGrid.Cols.理論廃ガス量 && col <= (int)HoodGrid.Cols.排気装置別定数)
                        return true;
                }
                if (col == (int)HoodGrid.Cols.建築基準法による有効換気量
                    || col == (int)HoodGrid.Cols.フード面風速による有効換気量
                    || col == (int)HoodGrid.Cols.フード当たり有効換気量)
                {
                    return true;
                }
                return null;
            }
            /// <summary>
            /// 値の可視制御
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool IsValueVisible(int row, int col)
            {
                // The per-hood volume column shows values only when the fire room mixes gas and
                // electric, the one case where the sum of that column is the result.
                if (col == (int)HoodGrid.Cols.フード当たり有効換気量 && hoodGrid.FireRoomFuelType != SpecialVentilationFireRoom.FireRoomFuelTypes.ガス電気混在)
                {
                    return false;
                }
                return true;
            }
        }
        #endregion

        #region グリッド - 特殊換気量詳細
        /// <summary>
        /// 特殊換気量詳細グリッド
        /// </summary>
        public class SpecialVentilationDetailGrid : AbstractGrid<SpecialVentilationDetailRowItem>
        {
            #region 列
            /// <summary>
            /// 列
            /// </summary>
            public enum SpecialVentilationDetailCols
            {
                /// <summary>
                /// 階
                /// </summary>
                階 = 0,
                /// <summary>
                /// 室番号
                /// </summary>
                室番号 = 1,
                /// <summary>
                /// 室名
                /// </summary>
                室名 = 2,
                /// <summary>
                /// 有効換気量
                /// </summary>
                有効換気量 = 3
            }
            #endregion

            /// <summary>
            /// 変化した場合に最新化させます。
            /// </summary>
            public const string RedrawRowName = "SpecialVentilationDetailGridRedrawRow";

            /// <summary>
            /// 特殊換気量詳細画面のViewModel
            /// </summary>
            private readonly SpecialVentilationDetailViewModel vm;

            /// <summary>
            /// SpecialVentilationDetailGridのインスタンスを初期化します。
            /// </summary>
            /// <param name="vm"></param>
            public SpecialVentilationDetailGrid(SpecialVentilationDetailViewModel vm)
            {
                // No cell view is set here, unlike the other grids.
                this.vm = vm;
            }

            #region プロパティ
            /// <summary>
            /// 行ビュー項目のコレクションを取得します。
            /// </summary>
            /// <returns></returns>
            public override IList<SpecialVentilationDetailRowItem> RowItems
            {
                get
                {
                    if (this.rowItemList == null)
                    {
                        // One row showing this room and the clone's detail, cached for the grid's
                        // lifetime.
                        this.rowItemList = new List<SpecialVentilationDetailRowItem>()
                        {
                            new SpecialVentilationDetailRowItem(this.vm)
                        };
                    }

                    return this.rowItemList;
                }
            }
            #endregion

            #region メソッド
            /// <summary>
            /// 選択行を再描画します。
            /// </summary>
            public override void RedrawRow()
            {
                // The type is derived from the selected tab and the volume is refreshed before the
                // notification is raised.
                this.SetSpecialVentilationDetail();

                vm.OnPropertyChanged(SpecialVentilationDetailGrid.RedrawRowName);
            }
            /// <summary>
            /// 列情報の辞書を初期化します。
            /// </summary>
            protected override void InitDic()
            {
                // All four columns are bound to read-only properties.
                base.GridColInfo.Dictionary.Add((int)(SpecialVentilationDetailCols.階), new GridValueColInfo("FloorName", typeof(SpecialVentilationDetailRowItem)));
                base.GridColInfo.Dictionary.Add((int)(SpecialVentilationDetailCols.室番号), new GridValueColInfo("RoomNumber", typeof(SpecialVentilationDetailRowItem)));
                base.GridColInfo.Dictionary.Add((int)(SpecialVentilationDetailCols.室名), new GridValueColInfo("Name", typeof(SpecialVentilationDetailRowItem)));
                base.GridColInfo.Dictionary.Add((int)(SpecialVentilationDetailCols.有効換気量), new GridValueColInfo("VentilationVolume", typeof(SpecialVentilationDetailRowItem), "###,###,##0"));
            }
            /// <summary>
            /// 特殊換気量詳細を取得
            /// </summary>
            /// <returns></returns>
            public SpecialVentilationDetail GetSpecialVentilationDetail()
            {
                // Returns the same object as vm.SpecialVentilationDetail, because the row item
                // copies that reference. The other grids call this to reach the detail.
                return this.RowItems.First().SpecialVentilationDetail;
            }
            /// <summary>
            /// 特殊換気量詳細をセットする
            /// </summary>
            public void SetSpecialVentilationDetail()
            {
                var specialVentilationDetail = this.GetSpecialVentilationDetail();

                // The tab index maps to the type: 0 is the fire room, 1 the electrical room and 2
                // the elevator machine room, and any other index gives None. The constructor maps
                // the other way, so a detail stored as None opens on tab 0 and becomes 火気使用室
                // straight away.
                switch (vm.SelectedTabIndex)
                {
                    case 0:
                        specialVentilationDetail.SpecialVentilationType = SpecialVentilationDetail.SpecialVentilationTypes.火気使用室;
                        break;
                    case 1:
                        specialVentilationDetail.SpecialVentilationType = SpecialVentilationDetail.SpecialVentilationTypes.電気室;
                        break;
                    case 2:
                        specialVentilationDetail.SpecialVentilationType = SpecialVentilationDetail.SpecialVentilationTypes.エレベーター機械室;
                        break;
                    default:
                        specialVentilationDetail.SpecialVentilationType = SpecialVentilationDetail.SpecialVentilationTypes.None;
                        break;
                }
                // Called after the type is assigned, so it runs with the new type in place.
                SpecialVentilationDetail.SetVentilationVolume(specialVentilationDetail);
            }
            #endregion
        }
        #endregion

        #region グリッド - 特殊換気量詳細_行
        /// <summary>
        /// 特殊換気量詳細グリッド行ビュー項目
        /// </summary>
        public class SpecialVentilationDetailRowItem
        {
            #region フィールド
            /// <summary>
            /// 特殊換気量詳細画面のViewModel
            /// </summary>
            private readonly SpecialVentilationDetailViewModel vm = null;
            #endregion

            #region コンストラクタ
            /// <summary>
            /// SpecialVentilationDetailRowItemのインスタンスを初期化します。
            /// </summary>
            /// <param name="vm"></param>
            public SpecialVentilationDetailRowItem(SpecialVentilationDetailViewModel vm)
            {
                this.vm = vm;
                // The room and the cloned detail are taken from the view model, so both must be
                // set before this grid's RowItems is first read.
                this.Room = vm.Room;
                this.SpecialVentilationDetail = vm.SpecialVentilationDetail;
            }
            #endregion

            #region プロパティ
            /// <summary>
            /// 室
            /// </summary>
            public Room Room { get; private set; }
            /// <summary>
            /// 特殊換気量詳細
            /// </summary>
            public SpecialVentilationDetail SpecialVentilationDetail { get; private set; }
            /// <summary>
            /// 階
            /// </summary>
            public string FloorName
            {
                get
                {
                    // A room without a floor shows an empty floor cell instead of throwing.
                    return Room.Floor?.Name;
                }
            }
            /// <summary>
            /// 室番号
            /// </summary>
            public string RoomNumber
            {
                get
                {
                    // Room number and name are read live from the room and are never edited here.
                    return Room.Number;
                }
            }
            /// <summary>
            /// 室名
            /// </summary>
            public string Name
            {
                get
                {
                    return Room.Name;
                }
            }
            /// <summary>
            /// 有効換気量
            /// </summary>
            public decimal? VentilationVolume
            {
                get
                {
                    // Shows whatever SpecialVentilationDetail.SetVentilationVolume last wrote to
                    // the clone.
                    return this.SpecialVentilationDetail.VentilationVolume;
                }
            }
            #endregion
        }
        #endregion

        #region コンストラクタ - SpecialVentilationDetailViewModel
        /// <summary>
        /// 変圧器_コンボボックスリスト
        /// </summary>
        private IList<NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>> transformerCapacityList = null;

        /// <summary>
        /// ElevatorMachineRoomsGridを取得します。
        /// </summary>
        public ElevatorMachineRoomGrid ElevatorMachineRoomsGrid { get; private set; }
        /// <summary>
        /// ElectricalRoomsGridを取得します。
        /// </summary>
        public ElectricalRoomGrid ElectricalRoomsGrid { get; private set; }
        /// <summary>
        /// 変圧器種類_コンボボックスリスト
        /// </summary>
        public IList<NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerTypes>> TransformerTypeList
        {
            get
            {
                if (this.transformerTypeList == null)
                {
                    // Built once, on first read. Each entry pairs an enum value's display name
                    // with the value, with None first, and TransformerType's setter matches grid
                    // text against Name.
                    this.transformerTypeList = new List<NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerTypes>>()
                    {
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerTypes>(SpecialVentilationElectricalRoomTransformer.TransformerTypes.None.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerTypes.None),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerTypes>(SpecialVentilationElectricalRoomTransformer.TransformerTypes.油入.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerTypes.油入),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerTypes>(SpecialVentilationElectricalRoomTransformer.TransformerTypes.モールド.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerTypes.モールド)
                    };
                }
                return this.transformerTypeList;
            }
        }
        /// <summary>
        /// 変圧器相_コンボボックスリスト
        /// </summary>
        public IList<NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerPhases>> TransformerPhaseList
        {
            get
            {
                // The same lazy build applies: None, 単相 and 三相, matched by TransformerPhase.
                if (this.transformerPhaseList == null)
                {
                    this.transformerPhaseList = new List<NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerPhases>>()
                    {
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerPhases>(SpecialVentilationElectricalRoomTransformer.TransformerPhases.None.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerPhases.None),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerPhases>(SpecialVentilationElectricalRoomTransformer.TransformerPhases.単相.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerPhases.単相),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerPhases>(SpecialVentilationElectricalRoomTransformer.TransformerPhases.三相.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerPhases.三相)
                    };
                }
                return this.transformerPhaseList;
            }
        }
        /// <summary>
        /// 変圧器容量_コンボボックスリスト
        /// </summary>
        public IList<NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>> TransformerCapacityList
        {
            get
            {
                if (this.transformerCapacityList == null)
                {
                    // Ten entries, CapacityNone first. Only combinations present in
                    // TransformerCalorificValues produce a heat value.
                    this.transformerCapacityList = new List<NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>>()
                    {
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>(SpecialVentilationElectricalRoomTransformer.TransformerCapacities.CapacityNone.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerCapacities.CapacityNone),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>(SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity20.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity20),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>(SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity30.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity30),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>(SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity50.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity50),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>(SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity75.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity75),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>(SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity100.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity100),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>(SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity150.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity150),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>(SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity200.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity200),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>(SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity300.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity300),
                        new NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerCapacities>(SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity500.DisplayName(), SpecialVentilationElectricalRoomTransformer.TransformerCapacities.Capacity500)
                    };
                }
                return this.transformerCapacityList;
            }
        }
        /// <summary>
        /// 更新
        /// </summary>
        private void UpdateElectricalRoom()
        {
            // The stored list is replaced by a new one holding only installed rows, in grid order.
            // Blank padding and rows switched off are dropped. Installed rows wrap the original
            // stored objects, so kept transformers carry their edits with them.
            this.SpecialVentilationDetail.ElectricalRoom.Transformers = new DoRecordList<SpecialVentilationElectricalRoomTransformer>();
            foreach (var rowItem in this.TransformersGrid.RowItems)
            {
                if (rowItem.IsTransformer)
                {
                    this.SpecialVentilationDetail.ElectricalRoom.Transformers.Add(rowItem.Transformer);
                }
            }
        }
        /// <summary>
        /// HoodGridを取得します。
        /// </summary>
        public HoodGrid HoodsGrid { get; private set; }
        /// <summary>
        /// 燃料種別_コンボボックスリスト
        /// </summary>
        public IList<NameValuePair<SpecialVentilationFireRoomHood.FuelTypes>> FuelTypeList
        {
            get
            {
                if (this.fuelTypeList == null)
                {
                    // Only gas and electric are offered, not None. A hood's fuel type therefore
                    // cannot be cleared through FuelType, only by clearing its name.
                    this.fuelTypeList = new List<NameValuePair<SpecialVentilationFireRoomHood.FuelTypes>>()
                    {
                        new NameValuePair<SpecialVentilationFireRoomHood.FuelTypes>(SpecialVentilationFireRoomHood.FuelTypes.ガス.DisplayName(), SpecialVentilationFireRoomHood.FuelTypes.ガス),
                        new NameValuePair<SpecialVentilationFireRoomHood.FuelTypes>(SpecialVentilationFireRoomHood.FuelTypes.電気.DisplayName(), SpecialVentilationFireRoomHood.FuelTypes.電気)
                    };
                }
                return this.fuelTypeList;
            }
        }
        /// <summary>
        /// 排気装置別定数_コンボボックスリスト
        /// </summary>
        public IList<NameValuePair<SpecialVentilationFireRoomHood.ExhaustSystemConstants>> ExhaustSystemConstantList
        {
            get
            {
                if (this.exhaustSystemConstantList == null)
                {
                    // Five entries, None first, named through GetExhaustSystemConstantDisplayName
                    // to match what the ExhaustSystemConstant getter shows.
                    this.exhaustSystemConstantList = new List<NameValuePair<SpecialVentilationFireRoomHood.ExhaustSystemConstants>>()
                    {
                        new NameValuePair<SpecialVentilationFireRoomHood.ExhaustSystemConstants>(SpecialVentilationFireRoomHood.GetExhaustSystemConstantDisplayName(SpecialVentilationFireRoomHood.ExhaustSystemConstants.None), SpecialVentilationFireRoomHood.ExhaustSystemConstants.None),
                        new NameValuePair<SpecialVentilationFireRoomHood.ExhaustSystemConstants>(SpecialVentilationFireRoomHood.GetExhaustSystemConstantDisplayName(SpecialVentilationFireRoomHood.ExhaustSystemConstants.なし), SpecialVentilationFireRoomHood.ExhaustSystemConstants.なし),
                        new NameValuePair<SpecialVentilationFireRoomHood.ExhaustSystemConstants>(SpecialVentilationFireRoomHood.GetExhaustSystemConstantDisplayName(SpecialVentilationFireRoomHood.ExhaustSystemConstants.Ⅰ型), SpecialVentilationFireRoomHood.ExhaustSystemConstants.Ⅰ型),
                        new NameValuePair<SpecialVentilationFireRoomHood.ExhaustSystemConstants>(SpecialVentilationFireRoomHood.GetExhaustSystemConstantDisplayName(SpecialVentilationFireRoomHood.ExhaustSystemConstants.Ⅱ型), SpecialVentilationFireRoomHood.ExhaustSystemConstants.Ⅱ型),
                        new NameValuePair<SpecialVentilationFireRoomHood.ExhaustSystemConstants>(SpecialVentilationFireRoomHood.GetExhaustSystemConstantDisplayName(SpecialVentilationFireRoomHood.ExhaustSystemConstants.煙突), SpecialVentilationFireRoomHood.ExhaustSystemConstants.煙突)
                    };
                }
                return this.exhaustSystemConstantList;
            }
        }
        /// <summary>
        /// 火気使用室情報の更新
        /// </summary>
        private void UpdateFireRoomInfo()
        {
            //特殊換気量
            this.SpecialVentilationDetail.FireRoom.Hoods = new DoRecordList<SpecialVentilationFireRoomHood>();
            // The hood list is rebuilt from data rows only, so the ten padded hoods shrink back to
            // the filled ones, in grid order.
            foreach (var rawItem in this.HoodsGrid.RowItems)
            {
                if (rawItem.IsDataRowItem)
                {
                    //火気使用室情報登録
                    this.SpecialVentilationDetail.FireRoom.Hoods.Add(rawItem.Hood);
                }
            }
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// 変圧器種類_コンボボックスリスト
        /// </summary>
        private IList<NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerTypes>> transformerTypeList = null;

        /// <summary>
        /// 変圧器相_コンボボックスリスト
        /// </summary>
        private IList<NameValuePair<SpecialVentilationElectricalRoomTransformer.TransformerPhases>> transformerPhaseList = null;

        /// <summary>
        /// 燃料種別_コンボボックスリスト
        /// </summary>
        private IList<NameValuePair<SpecialVentilationFireRoomHood.FuelTypes>> fuelTypeList = null;

        /// <summary>
        /// 排気装置別定数_コンボボックスリスト
        /// </summary>
        private IList<NameValuePair<SpecialVentilationFireRoomHood.ExhaustSystemConstants>> exhaustSystemConstantList = null;

        /// <summary>
        /// 選択中のタブ
        /// </summary>
        private int selectedTabIndex;

        /// <summary>
        /// 計画概要プロジェクトを取得します。
        /// </summary>
        public Project Project { get; private set; }
        /// <summary>
        /// 室を取得します。
        /// </summary>
        public Room Room { get; private set; }
        /// <summary>
        /// 選択中のタブを取得します。
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                return this.selectedTabIndex;
            }
            set
            {
                // The index is stored before Update runs, because SetSpecialVentilationDetail
                // reads SelectedTabIndex to choose the type. The constructor writes the field
                // directly, so Update does not run during construction.
                this.selectedTabIndex = value;
                this.Update();
            }
        }
        /// <summary>
        /// 特殊換気量詳細情報を取得します。
        /// </summary>
        public SpecialVentilationDetail SpecialVentilationDetail { get; private set; }
        /// <summary>
        /// 特殊換気量詳細を取得します。
        /// </summary>
        public SpecialVentilationDetailGrid SpecialVentilationDetailsGrid { get; private set; }
        /// <summary>
        /// TransformersGridを取得します。
        /// </summary>
        public TransformerGrid TransformersGrid { get; private set; }
        /// <summary>
        /// 決定を取得します。
        /// </summary>
        public ICommand OkCommand { get; }
        /// <summary>
        /// キャンセルを取得します。
        /// </summary>
        public ICommand CancelCommand { get; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// SpecialVentilationDetailViewModelのインスタンスを初期化します。
        /// </summary>
        /// <param name="project">計画概要プロジェクト</param>
        /// <param name="room">室</param>
        public SpecialVentilationDetailViewModel(Project project, Room room)
        {
            this.Project = project;
            this.Room = room;

            Project.PauseRecord();
            // The clone is made between PauseRecord and ResumeRecord on the project. Everything in
            // this view model edits the clone, and no code here assigns it back to room.
            this.SpecialVentilationDetail = room.Ventilation.SpecialVentilationDetail.DeepClone();
            Project.ResumeRecord();

            // The detail grid comes first, since the other grids reach the detail through
            // SpecialVentilationDetailsGrid.GetSpecialVentilationDetail when they calculate.
            this.SpecialVentilationDetailsGrid = new SpecialVentilationDetailGrid(this);
            this.HoodsGrid = new HoodGrid(this);
            // Computing the hood totals reads HoodsGrid.RowItems. That creates FireRoom if it is
            // missing, pads its hoods to ten and sets FireRoom.VentilationVolume before anything
            // is shown.
            this.HoodsGrid.CalcTotalVentilationVolume();
            this.ElectricalRoomsGrid = new ElectricalRoomGrid(this);
            this.TransformersGrid = new TransformerGrid(this);

            #region 特殊換気量情報詳細のプロジェクトに保存されている値で処理する
            // Like the other grids, this builds no rows yet; its RowItems runs on first read.
            this.ElevatorMachineRoomsGrid = new ElevatorMachineRoomGrid(this);



            // The starting tab is chosen from the stored type; None and 火気使用室 both open on tab 0.
            var specialVentilationTypes = this.SpecialVentilationDetail.SpecialVentilationType;
            switch (specialVentilationTypes)
            {
                case SpecialVentilationDetail.SpecialVentilationTypes.電気室:
                    this.selectedTabIndex = 1;
                    break;
                case SpecialVentilationDetail.SpecialVentilationTypes.エレベーター機械室:
                    this.selectedTabIndex = 2;
                    break;
                default:
                    this.selectedTabIndex = 0;
                    break;
            }
            #endregion
            #region 特殊換気量詳細の表示




            // Sets the type from the starting tab and refreshes the volume once. This does not go
            // through Update, so no notification is raised here.
            SpecialVentilationDetailsGrid.SetSpecialVentilationDetail();
            #endregion

            // OK can always run. Cancel closes through CloseView without the list rebuilding that
            // OK does.
            this.OkCommand = new DelegateCommand(this.OkCanExecute, this.OkExecute);
            this.CancelCommand = new DelegateCommand(() => true, this.CloseView);
        }
        #endregion

        #region メソッド
        /// <summary>
        /// ビューの内容を最新化する
        /// </summary>
        public override void Update()
        {
            // Refreshing the view means refreshing the one-row detail grid, which derives the type
            // again, recomputes the volume and notifies.
            this.SpecialVentilationDetailsGrid.RedrawRow();
        }
        #endregion

        #region コマンド
        /// <summary>
        /// OKコマンドチェック
        /// </summary>
        /// <returns></returns>
        private bool OkCanExecute()
        {
            // No validation blocks OK.
            return true;
        }
        /// <summary>
        /// OKコマンド実行時。
        /// </summary>
        private void OkExecute()
        {
            // Both lists are rebuilt from the grid rows before EnterCloseView, so when the view
            // closes the clone holds only filled hoods and installed transformers. The two calls
            // do not depend on each other's order.
            this.UpdateFireRoomInfo();
            this.UpdateElectricalRoom();
            this.EnterCloseView();
        }
        #endregion
    }
}
