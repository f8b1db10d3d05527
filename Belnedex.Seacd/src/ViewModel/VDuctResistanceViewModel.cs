/*
 * Drives the simple duct resistance dialog, which pairs a filtered grid of per-system resistance
 * rows with the single-row define grid. A floor selection and a ventilation-type radio choice
 * decide which VSystem UIDs ResistanceAbstractGrid lists; changing either ends in Update, which
 * drops the floor cache, updates both grids and rebinds. ResistanceRowItem wraps one
 * VDuctResistance and its VSystem, writes edits back into them and reruns that resistance's
 * calculation against the project's DuctResistanceDefine. VStaticPressureGridCellView and
 * VStaticPressureGridColumnVisibility lock, hide or show cells from the row's flags and the
 * define's entry counts, and SetDefaultCommand stores a copy of the define as the master default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using BelnedexFw.Common;


namespace Belnedex.Seacd.ViewModel
{
    /////////////////////////////////////////////////
    // 簡易ダクト抵抗画面
    /////////////////////////////////////////////////
    public partial class VDuctResistanceViewModel : ViewModelBase
    {
        /// <summary>
        /// 列ヘッダーの行。0 行目は項目のまとまり、1 行目は列ごとの名前（換気口・部材の抵抗名を入れる行）。
        /// </summary>
        public enum HeaderType
        {
            GroupHeader = 0,
            DataColNameHeader = 1,
        }

        /// <summary>
        /// Current floor filter: Initialize sets it, the setter triggers Update, and a rebuild of
        /// DisplayFloorInfos may replace it without one.
        /// </summary>
        private DisplayFloorInfo selectedDisplayFloorInfo;

        /// <summary>
        /// Radio-button state behind the IsVAppType* properties;
        /// ResistanceAbstractGrid.IsTargetSystem reads it through them.
        /// </summary>
        private VAppTypes vAppType;

        /// <summary>
        /// Cache for DisplayFloorInfos; Update nulls it so the next read rebuilds the list from the
        /// current project.
        /// </summary>
        private IEnumerable<DisplayFloorInfo> displayFloorInfosCash;

        /// <summary>
        /// 簡易ダクト抵抗画面用ビューモデルのコンストラクタ
        /// </summary>
        public VDuctResistanceViewModel()
        {
            // Runs before the grids exist; it reads DisplayFloorInfos, which builds the cache, and
            // picks the first floor entry, so SelectedDisplayFloorInfo is set before any grid row
            // is built from it.
            Initialize();

            // コマンドの作成
            this.SetDefaultCommand = new DelegateCommand(() => true, SetDefaultExecute);

            // 丸めの表示値
            this.RoundUnits = ModelConstants.VDuctResistanceRoundUnits;

            // リストビューモデルの作成
            this.ResistanceGrid = new ResistanceAbstractGrid(this);
            // Both grids keep this view model to read the filters and to request rebinds; their
            // rows are built lazily on the first RowItems read.
            this.ResistanceDefineGrid = new ResistanceDefineAbstractGrid(this);
        }

        /// <summary>
        /// 各種抵抗値を初期値として保存するボタン用
        /// </summary>
        public ICommand SetDefaultCommand { get; private set; }

        public IEnumerable<DisplayFloorInfo> DisplayFloorInfos
        {
            get
            {
                // On a rebuild, the current selection is matched against the new list through
                // SearchDisplayFloorInfo and the field is overwritten directly, without calling
                // Update, so merely reading this property may change SelectedDisplayFloorInfo.
                if (displayFloorInfosCash == null)
                {
                    var vSystemLinkRoomUids = DisplayFloorInfo.GetVSystemLinkRoomFloorUids(Project.Current);

                    displayFloorInfosCash = DisplayFloorInfo.GetDisplayFloorInfos(Project.Current, vSystemLinkRoomUids);

                    this.selectedDisplayFloorInfo = DisplayFloorInfo.SearchDisplayFloorInfo(displayFloorInfosCash, this.selectedDisplayFloorInfo);
                }

                return displayFloorInfosCash;
            }
        }

        public DisplayFloorInfo SelectedDisplayFloorInfo
        {
            get => this.selectedDisplayFloorInfo;
            set
            {
                // Reselecting the same entry returns early and avoids a full Update.
                if (this.selectedDisplayFloorInfo == value)
                {
                    return;
                }

                this.selectedDisplayFloorInfo = value;

                // Update refreshes both grids; whenever the row list is rebuilt, RowItems
                // recomputes the UIDs from the new floor unless IsFilterKeep is set.
                Update();
            }
        }
        #region 換気種別

        /// <summary>
        /// Each IsVAppType* property acts as one radio button: writing false is ignored, and
        /// writing true stores the type and calls SetFilter. Since all getters compare the same
        /// field, at most one of them returns true.
        /// </summary>
        public bool IsVAppTypeAll
        {
            get => this.vAppType == VAppTypes.すべて;
            set
            {
                if (value == false)
                {
                    return;
                }

                this.vAppType = VAppTypes.すべて;
                SetFilter();
            }
        }

        public bool IsVAppTypeFS
        {
            get => this.vAppType == VAppTypes.給気ファン;
            set
            {
                if (value == false)
                {
                    return;
                }

                this.vAppType = VAppTypes.給気ファン;
                SetFilter();
            }
        }

        public bool IsVAppTypeFE
        {
            get => this.vAppType == VAppTypes.排気ファン;
            set
            {
                if (value == false)
                {
                    return;
                }

                this.vAppType = VAppTypes.排気ファン;
                SetFilter();
            }
        }

        public bool IsVAppTypeFSE
        {
            get => this.vAppType == VAppTypes.給排同時ファン;
            set
            {
                if (value == false)
                {
                    return;
                }

                this.vAppType = VAppTypes.給排同時ファン;
                SetFilter();
            }
        }

        /// <summary>
        /// IsTargetSystem routes both 外気処理機 and 外気処理機RA systems to this choice.
        /// </summary>
        public bool IsVAppTypeOAU
        {
            get => this.vAppType == VAppTypes.外気処理機;
            set
            {
                if (value == false)
                {
                    return;
                }

                this.vAppType = VAppTypes.外気処理機;
                SetFilter();
            }
        }

        public bool IsVAppTypeHEX
        {
            get => this.vAppType == VAppTypes.全熱交換器;
            set
            {
                if (value == false)
                {
                    return;
                }

                this.vAppType = VAppTypes.全熱交換器;
                SetFilter();
            }
        }

        public bool IsVAppTypeSHEX
        {
            get => this.vAppType == VAppTypes.顕熱交換器;
            set
            {
                if (value == false)
                {
                    return;
                }

                this.vAppType = VAppTypes.顕熱交換器;
                SetFilter();
            }
        }

        #endregion

        #region 定数
        /// <summary>
        /// 換気種別
        /// </summary>
        private enum VAppTypes
        {
            すべて,
            未選定,
            給気ファン,
            排気ファン,
            給排同時ファン,
            外気処理機,
            全熱交換器,
            顕熱交換器
        }

        /// <summary>
        /// 丸めの表示値
        /// </summary>
        public decimal[] RoundUnits { get; }
        #endregion

        /// <summary>
        /// 簡易ダクト抵抗グリッド
        /// </summary>
        public ResistanceAbstractGrid ResistanceGrid { get; private set; }

        /// <summary>
        /// 簡易ダクト抵抗定義グリッド
        /// </summary>
        public ResistanceDefineAbstractGrid ResistanceDefineGrid { get; private set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // The DisplayFloorInfos read builds the cache first; when the project yields no floor
            // entries the selection stays null, and SetVSystemUids then produces an empty filter.
            this.selectedDisplayFloorInfo = this.DisplayFloorInfos.FirstOrDefault();
            this.vAppType = VAppTypes.すべて;
        }

        /// <summary>
        /// 換気種別のフィルタを反映する
        /// </summary>
        public void SetFilter()
        {
            // UIDs are recomputed before Update so the grid reflects the newly chosen type.
            this.ResistanceGrid.SetVSystemUids();
            Update();
        }

        /// <summary>
        /// 画面を更新する
        /// </summary>
        public override void Update()
        {
            // Clearing the cache makes the next DisplayFloorInfos read rebuild the floor list,
            // which may also reselect the floor.
            this.displayFloorInfosCash = null;
            this.ResistanceGrid.Update();
            this.ResistanceDefineGrid.Update();
            OnBindReset();
        }

        /// <summary>
        /// 各種抵抗値を新規案件の初期値として保存する
        /// </summary>
        private void SetDefaultExecute()
        {
            // Asks for confirmation first; any answer but OK leaves master data untouched.
            MessageBoxResult result = ShowMessage(
                "各種抵抗値を新規案件の初期値として保存します。",
                "各種抵抗値の既定保存",
                MessageBoxButton.OKCancel,
                MessageBoxImage.Asterisk);

            if (result != MessageBoxResult.OK)
            {
                return;
            }

            // PauseRecord and ResumeRecord bracket the master update, and the file write happens
            // only after recording has resumed.
            Project.PauseRecord();

            // The master receives the DeepClone result rather than the project's own define
            // object.
            VDuctResistanceDefine define = Project.Current.VContainer.DuctResistanceDefine.DeepClone<VDuctResistanceDefine>();

            string filePath = VDuctResistanceMaster.GetFilePath(Root.Current.GeneralMasterDirPath);
            VDuctResistanceMaster savedMaster = VDuctResistanceMaster.LoadData(filePath);

            // When LoadData returns a master that holds a define, its opening entries are passed
            // to AppendResistances together with the clone's list; otherwise the clone is stored
            // as it is.
            if (savedMaster != null && savedMaster.Define != null)
            {
                VDuctResistanceMaster.AppendResistances(define.OpeningResistances, savedMaster.Define.OpeningResistances);
            }

            // Creates the in-memory master on first use so Define can be assigned.
            if (MasterData.Current.VDuctResistanceMaster == null)
            {
                MasterData.Current.VDuctResistanceMaster = new VDuctResistanceMaster();
            }

            MasterData.Current.VDuctResistanceMaster.Define = define;

            Project.ResumeRecord();

            // A failed write is reported with the exception message; by then the in-memory master
            // already holds the new define.
            try
            {
                MasterData.Current.VDuctResistanceMaster.SaveData(filePath);
            }
            catch (Exception ex)
            {
                ShowMessage(
                    string.Format("各種抵抗値の保存ができませんでした。\n\n原因: {0}", ex.Message),
                    "各種抵抗値の既定保存",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Returns the button the user pressed, as relayed back by Messenger.Send.
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        /// <summary>
        /// OK-only warning for cases where the answer is not needed.
        /// </summary>
        private void ShowMessage(string message, string caption)
        {
            Messenger.Send(new MessengerMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation));
        }

        #region 簡易ダクト抵抗グリッド
        /// <summary>
        /// Grid of one ResistanceRowItem per filtered VSystem; rows are rebuilt from VSystemUids
        /// whenever rowItemList is null.
        /// </summary>
        public class ResistanceAbstractGrid : AbstractGrid<ResistanceRowItem>
        {
            private readonly VDuctResistanceViewModel vm;
            private readonly IColumnVisibility columnVisivility;

            /// <summary>
            /// Ordinals are the column indices: ダクト有無 is 4, 直管_長さ to 局部_抵抗 are 5 to 8, 換気口1_個数 to
            /// 換気口5_個数 are 9 to 13, 部材01_個数 to 部材10_個数 are 14 to 23, 丸め is 27 and 設計静圧 is 28. The
            /// range tests in the cell view, visibility and header code rely on this order.
            /// </summary>
            public enum ItemCols
            {
                機器番号,
                設計風量,
                換気対象室,
                設計静圧直接入力,
                ダクト有無,
                直管_長さ,
                直管_抵抗,
                局部_比率,
                局部_抵抗,
                換気口1_個数,
                換気口2_個数,
                換気口3_個数,
                換気口4_個数,
                換気口5_個数,
                部材01_個数,
                部材02_個数,
                部材03_個数,
                部材04_個数,
                部材05_個数,
                部材06_個数,
                部材07_個数,
                部材08_個数,
                部材09_個数,
                部材10_個数,
                その他抵抗,
                小計,
                補正後,
                丸め,
                設計静圧,
            }

            public ResistanceAbstractGrid(VDuctResistanceViewModel vm)
            {
                this.vm = vm;
                this.CellView = new VStaticPressureGridCellView(this);

                this.columnVisivility = new VStaticPressureGridColumnVisibility();
            }

            /// <summary>
            /// フィルタリングされている簡易ダクト換気レベルの系統UIDのHash
            /// </summary>
            public HashSet<Guid> VSystemUids { get; set; }

            /// <summary>
            /// One-shot flag: when set, the next row rebuild reuses the existing VSystemUids
            /// instead of recomputing them, and the flag clears itself.
            /// </summary>
            public bool IsFilterKeep { get; set; }

            public override IList<ResistanceRowItem> RowItems
            {
                get
                {
                    if (rowItemList == null)
                    {
                        rowItemList =new List<ResistanceRowItem>();

                        if (IsFilterKeep)
                        {
                            IsFilterKeep = false;
                        }
                        else
                        {
                            // Without the flag the filter is recomputed from the current floor and
                            // type selections on every rebuild.
                            SetVSystemUids();
                        }

                        // Being a HashSet, VSystemUids holds each system once, so a system reached
                        // from several design rooms yields one row. Each UID is paired with the
                        // first VDuctResistance whose VSystemUid matches.
                        foreach (Guid vSystemUid in this.VSystemUids)
                        {
                            //簡易静圧抵抗
                            VDuctResistance vDuctResistance = Project.Current.VContainer.DuctResistances.FirstOrDefault(item => item.VSystemUid == vSystemUid);

                            rowItemList.Add(new ResistanceRowItem(vDuctResistance));
                        }
                    }

                    return rowItemList;
                }
            }

            /// <summary>
            /// Maps SelectedRows to row items through GetRowItem, in the order SelectedRows
            /// enumerates them.
            /// </summary>
            public List<ResistanceRowItem> SelectedRowItemList
            {
                get
                {
                    List<ResistanceRowItem> rowItems = new List<ResistanceRowItem>();

                    foreach (int row in this.SelectedRows)
                    {
                        rowItems.Add(GetRowItem(row));
                    }

                    return rowItems;
                }
            }

            public void SetVSystemUids()
            {
                // Stays empty when no floor entry is selected, which leaves the grid without rows.
                HashSet<Guid> vSystemUids = new HashSet<Guid>();

                if (vm.SelectedDisplayFloorInfo != null)
                {
                    var VContainer = Project.Current.VContainer;

                    List<VSystem> vSystemList = new List<VSystem>();

                    // Rooms are narrowed to the selected floor only for a floor-specific
                    // affiliation entry; IsAll keeps every room.
                    List<Room> roms = Project.Current.RoomContainer.Items.ToList();
                    if (!vm.SelectedDisplayFloorInfo.IsAll && vm.SelectedDisplayFloorInfo.IsAffiliation)
                    {
                        roms = roms.Where(item => item.FloorUid.Equals(vm.SelectedDisplayFloorInfo.FloorUid)).ToList();
                    }


                    // Affiliation mode collects the systems referenced by each room's design
                    // rooms, taken in Index order; design rooms without a VSystemUid or with one
                    // that does not resolve are skipped.
                    if (vm.SelectedDisplayFloorInfo.IsAffiliation) // 「所属室」のフィルタの選択時
                    {
                        foreach (Room room in roms)
                        {
                            var vDesignRooms = VContainer.DesignRooms.Where(item => item.RoomUid == room.Uid).OrderBy(item => item.Index);
                            foreach (var vDs in vDesignRooms)
                            {
                                if (vDs.VSystemUid != null)
                                {
                                    var vSystem = VContainer.Systems.TryItem((Guid)vDs.VSystemUid);
                                    if (vSystem != null) { vSystemList.Add(vSystem); }
                                }
                            }
                        }
                    }

                    // Systems with no TargetRoomUid are added for IsAll or for a non-affiliation
                    // entry. Traced cases: IsAll with IsAffiliation gives systems from every room
                    // plus the untargeted ones; IsAffiliation alone gives only the selected
                    // floor's room systems; without IsAffiliation only untargeted systems are
                    // listed.
                    if (vm.SelectedDisplayFloorInfo.IsAll || !vm.SelectedDisplayFloorInfo.IsAffiliation) // 「全系統」の選択時
                    {
                        foreach (VSystem vSystem in Project.Current.VContainer.Systems.Where(item => item.TargetRoomUid == null))
                        {
                            vSystemList.Add(vSystem);
                        }
                    }

                    // The type filter runs last, over systems from both sources, and repeats
                    // collapse in the set.
                    foreach (VSystem vSystem in vSystemList)
                    {
                        if (this.IsTargetSystem(vSystem))
                        {
                            vSystemUids.Add(vSystem.Uid);
                        }
                    }
                }

                this.VSystemUids = vSystemUids;
            }

            private bool IsTargetSystem (VSystem vSystem)
            {
                // すべて accepts every system, including app types that the switch below does not
                // name.
                if (vm.IsVAppTypeAll)
                {
                    return true;
                }

                // Each system app type maps to its radio property; 外気処理機 and 外気処理機RA both follow
                // IsVAppTypeOAU, and any other app type is excluded unless すべて is chosen.
                switch (vSystem.AppType)
                {
                    case VSystem.VAppTypes.給気ファン:
                        return vm.IsVAppTypeFS;
                    case VSystem.VAppTypes.排気ファン:
                        return vm.IsVAppTypeFE;
                    case VSystem.VAppTypes.給排同時ファン:
                        return vm.IsVAppTypeFSE;
                    case VSystem.VAppTypes.外気処理機:
                    case VSystem.VAppTypes.外気処理機RA:
                        return vm.IsVAppTypeOAU;
                    case VSystem.VAppTypes.全熱交換器:
                        return vm.IsVAppTypeHEX;
                    case VSystem.VAppTypes.顕熱交換器:
                        return vm.IsVAppTypeSHEX;
                }

                return false;
            }

            public bool GetColumnsIsVisible(int col)
            {
                return this.columnVisivility.IsVisible(col);
            }

            public string GetColumnHeader(int row, int col)
            {
                // Same header rule as the define grid but keyed on the count columns: col 11
                // (換気口3_個数) gives opening index 2 and col 16 (部材03_個数) gives element index 2, so
                // each count sits under the Key of the matching define entry.
                if (row == (int)HeaderType.DataColNameHeader)
                {
                    if (col >= (int)ItemCols.換気口1_個数 && col <= (int)ItemCols.換気口5_個数) {

                        int index = col - (int)ItemCols.換気口1_個数;

                        return Project.Current.VContainer.DuctResistanceDefine.GetOpeningResistance(index)?.Key;
                    } 
                    else if (col >= (int)ItemCols.部材01_個数 && col <= (int)ItemCols.部材10_個数)
                    {

                        int index = col - (int)ItemCols.部材01_個数;

                        return Project.Current.VContainer.DuctResistanceDefine.GetElementResistance(index)?.Key;
                    }
                }

                return null;
            }

            /// <summary>
            /// True only for ダクト有無 and 丸め on rows in direct-input mode, the same rows whose cells
            /// IsLocked grays and IsValueVisible hides.
            /// </summary>
            public bool GetCellTypeIsChanged(int row, int col)
            {
                ResistanceRowItem item = GetRowItem(row);

                // ダクト有無・丸め
                if (col == (int)ItemCols.ダクト有無 || col == (int)ItemCols.丸め)
                {
                    if (item.IsDirectInput)
                        return true;
                }

                return false;
            }

            public SolidColorBrush GetBackMachineNumberground(int row)
            {
                // Reads rowItemList directly rather than through RowItems, so the list must
                // already be built and row must fall within it.
                return this.rowItemList[row].MachineNumberBackground;
            }

            /// <summary>
            /// セルの値を変更できるかどうかを取得します
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <param name="value"></param>
            /// <returns></returns>
            public override bool CanSetItemValue(int row, int col, object value)
            {
                // 行情報取得
                ResistanceRowItem resistanceRowItem = GetRowItem(row);

                // Only 機器番号 edits on rows whose system targets a resolved Room are validated; a
                // missing row or any other column is accepted.
                if (resistanceRowItem == null) return true;

                if (resistanceRowItem.Room?.Uid != null && col == (int)ItemCols.機器番号)
                {
                    // 同じ換気対象室に同じ機器番号がある場合
                    if (this.rowItemList.Where(item =>
                        (item.VSystem.Uid != resistanceRowItem.VSystem.Uid) &&// 自分は除く
                        item.VSystem.TargetRoomUid == resistanceRowItem.VSystem.TargetRoomUid &&
                        item.VSystem.AppType == resistanceRowItem.VSystem.AppType &&
                        item.VSystem.AppNumber == ConvertUtilities.ConvertToString(value)
                     ).Count() > 0)
                    {
                        // Example: two listed rows target the same room with 給気ファン systems and the
                        // other one has AppNumber FS-1; entering FS-1 here shows the error and
                        // rejects the value, while the same number on an 排気ファン system passes. Only
                        // rows in the current filtered list are compared.
                        ShowAppNumberError();
                        return false;
                    }
                }

                return true;
            }

            public override bool CanClearItemValue(int row, int col)
            {
                // 機器番号の場合
                if (col == (int)ItemCols.機器番号)
                {
                    // 機器番号 can never be cleared through the grid; every other column can.
                    return false;
                }

                return true;
            }

            public void ShowAppNumberError()
            {
                this.vm.ShowMessage(
                  "換気対象室に対して同じ機器番号が設定できません。",
                  "簡易ダクト抵抗");
            }

            public void MoveCursor()
            {
                // Same leftward search as the define grid: with two element entries, an active
                // column of 20 (部材07_個数) steps back to 15 (部材02_個数). Column 0 is always visible,
                // so a non-negative start always lands on a column.
                int col = this.ActiveColumn;
                if (this.GetColumnsIsVisible(col))
                {
                    return;
                }

                // アクティブなカラムを表示されているセルにシフトする
                for (int idxcol = col; idxcol >= 0; idxcol--)
                {
                    if (this.GetColumnsIsVisible(idxcol))
                    {
                        col = idxcol;
                        break;
                    }
                }

                this.ActiveColumn = col;
            }

            public override void Redraw()
            {
                base.Redraw();

                // 再描画してやらないと列が移動しない
                this.vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                // Unlike Redraw, this does not call the base implementation; it only raises a
                // property change named AbstractGridBase.UpdateGridRow on the view model.
                this.vm.OnPropertyChanged(AbstractGridBase.UpdateGridRow);
            }

            /// <summary>
            /// 列情報初期化
            /// </summary>
            protected override void InitDic()
            {
                //項目名から、自動でHeader値を取得する。
                IDictionary<int, GridValueColInfo> dic = this.GridColInfo.Dictionary;
                var resultDuctResistanceRowItemType = typeof(ResistanceRowItem);
                // Columns without a format string hold text or flags: 設計静圧直接入力 and ダクト有無 bind to
                // booleans, while the count columns use "#0" so counts show without decimals.
                dic.Add((int)ItemCols.機器番号, new GridValueColInfo(nameof(ResistanceRowItem.MachineNumber), resultDuctResistanceRowItemType));
                dic.Add((int)ItemCols.設計風量, new GridValueColInfo(nameof(ResistanceRowItem.DesigningAirVolume), resultDuctResistanceRowItemType, "###,###,##0"));
                dic.Add((int)ItemCols.換気対象室, new GridValueColInfo(nameof(ResistanceRowItem.VSystemLinkRoomName), resultDuctResistanceRowItemType));
                dic.Add((int)ItemCols.設計静圧直接入力, new GridValueColInfo(nameof(ResistanceRowItem.IsDirectInput), resultDuctResistanceRowItemType));//gridで使用
                dic.Add((int)ItemCols.ダクト有無, new GridValueColInfo(nameof(ResistanceRowItem.IsDuct), resultDuctResistanceRowItemType));
                dic.Add((int)ItemCols.直管_長さ, new GridValueColInfo(nameof(ResistanceRowItem.StraightLength), resultDuctResistanceRowItemType, "##0.0"));
                dic.Add((int)ItemCols.直管_抵抗, new GridValueColInfo(nameof(ResistanceRowItem.StraightResistance), resultDuctResistanceRowItemType, "#,##0.0"));
                dic.Add((int)ItemCols.局部_比率, new GridValueColInfo(nameof(ResistanceRowItem.LocalResistanceRate), resultDuctResistanceRowItemType, "##0.0"));
                dic.Add((int)ItemCols.局部_抵抗, new GridValueColInfo(nameof(ResistanceRowItem.LocalResistance), resultDuctResistanceRowItemType, "#,##0.0"));
                dic.Add((int)ItemCols.換気口1_個数, new GridValueColInfo(nameof(ResistanceRowItem.OpeningCount1), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.換気口2_個数, new GridValueColInfo(nameof(ResistanceRowItem.OpeningCount2), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.換気口3_個数, new GridValueColInfo(nameof(ResistanceRowItem.OpeningCount3), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.換気口4_個数, new GridValueColInfo(nameof(ResistanceRowItem.OpeningCount4), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.換気口5_個数, new GridValueColInfo(nameof(ResistanceRowItem.OpeningCount5), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.部材01_個数, new GridValueColInfo(nameof(ResistanceRowItem.ElementCount01), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.部材02_個数, new GridValueColInfo(nameof(ResistanceRowItem.ElementCount02), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.部材03_個数, new GridValueColInfo(nameof(ResistanceRowItem.ElementCount03), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.部材04_個数, new GridValueColInfo(nameof(ResistanceRowItem.ElementCount04), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.部材05_個数, new GridValueColInfo(nameof(ResistanceRowItem.ElementCount05), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.部材06_個数, new GridValueColInfo(nameof(ResistanceRowItem.ElementCount06), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.部材07_個数, new GridValueColInfo(nameof(ResistanceRowItem.ElementCount07), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.部材08_個数, new GridValueColInfo(nameof(ResistanceRowItem.ElementCount08), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.部材09_個数, new GridValueColInfo(nameof(ResistanceRowItem.ElementCount09), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.部材10_個数, new GridValueColInfo(nameof(ResistanceRowItem.ElementCount10), resultDuctResistanceRowItemType, "#0"));
                dic.Add((int)ItemCols.その他抵抗, new GridValueColInfo(nameof(ResistanceRowItem.OtherResistance), resultDuctResistanceRowItemType, "##0.0"));
                dic.Add((int)ItemCols.小計, new GridValueColInfo(nameof(ResistanceRowItem.SubTotal), resultDuctResistanceRowItemType, "#,##0.0"));
                dic.Add((int)ItemCols.補正後, new GridValueColInfo(nameof(ResistanceRowItem.Correction), resultDuctResistanceRowItemType, "#,##0.0"));
                dic.Add((int)ItemCols.丸め, new GridValueColInfo(nameof(ResistanceRowItem.Round), resultDuctResistanceRowItemType, "##0"));
                dic.Add((int)ItemCols.設計静圧, new GridValueColInfo(nameof(ResistanceRowItem.DesigningStaticPressureResult), resultDuctResistanceRowItemType, "#,##0"));
            }

            /// <summary>
            /// 選択行クリア
            /// </summary>
            /// <param name="row">行</param>
            public void ClearRowExecuted(int row)
            {
                ResistanceRowItem resistanceRowItem = GetRowItem(row);

                if (resistanceRowItem != null)
                {
                    // Direct input is switched off first: that setter loads the define's
                    // DefaultRound into Round, which the later Round = null clears again. Each
                    // setter that sees a change reruns the row's calculation, so clearing a full
                    // row recalculates several times.
                    resistanceRowItem.IsDirectInput = false;
                    resistanceRowItem.DesigningStaticPressureResult = null;
                    // Setting IsDuct to false leaves LocalResistanceRate as it was, so the rate is
                    // cleared explicitly below. Opening counts have no setters and 機器番号 is not
                    // touched, so both survive a clear.
                    resistanceRowItem.IsDuct = false;
                    resistanceRowItem.StraightLength = null;
                    resistanceRowItem.LocalResistanceRate = null;
                    resistanceRowItem.ElementCount01 = null;
                    resistanceRowItem.ElementCount02 = null;
                    resistanceRowItem.ElementCount03 = null;
                    resistanceRowItem.ElementCount04 = null;
                    resistanceRowItem.ElementCount05 = null;
                    resistanceRowItem.ElementCount06 = null;
                    resistanceRowItem.ElementCount07 = null;
                    resistanceRowItem.ElementCount08 = null;
                    resistanceRowItem.ElementCount09 = null;
                    resistanceRowItem.ElementCount10 = null;
                    resistanceRowItem.OtherResistance = null;
                    resistanceRowItem.Round = null;
                }
            }

            /// <summary>
            /// 選択行貼り付け
            /// </summary>
            /// <param name="row">行</param>
            public void PasteRow(int row, ResistanceRowItem copyResistanceRowItem)
            {
                ResistanceRowItem resistanceRowItem = GetRowItem(row);

                if (resistanceRowItem != null)
                {
                    resistanceRowItem.MachineNumber = copyResistanceRowItem.MachineNumber;
                    // The direct-input flag is copied before the result, so static pressure is
                    // taken from the source only when this row ends up in direct-input mode;
                    // otherwise the row keeps its own DesigningStaticPressure.
                    resistanceRowItem.IsDirectInput = copyResistanceRowItem.IsDirectInput;

                    if (resistanceRowItem.IsDirectInput)
                    {
                        resistanceRowItem.DesigningStaticPressureResult = copyResistanceRowItem.DesigningStaticPressureResult;
                    }

                    // IsDuct is pasted before LocalResistanceRate because switching it on loads
                    // DefaultLocalRate, which the copied rate then overwrites; likewise Round
                    // comes last, after IsDirectInput may have loaded DefaultRound.
                    resistanceRowItem.IsDuct = copyResistanceRowItem.IsDuct;
                    resistanceRowItem.StraightLength = copyResistanceRowItem.StraightLength;
                    resistanceRowItem.LocalResistanceRate = copyResistanceRowItem.LocalResistanceRate;
                    resistanceRowItem.ElementCount01 = copyResistanceRowItem.ElementCount01;
                    resistanceRowItem.ElementCount02 = copyResistanceRowItem.ElementCount02;
                    resistanceRowItem.ElementCount03 = copyResistanceRowItem.ElementCount03;
                    resistanceRowItem.ElementCount04 = copyResistanceRowItem.ElementCount04;
                    resistanceRowItem.ElementCount05 = copyResistanceRowItem.ElementCount05;
                    resistanceRowItem.ElementCount06 = copyResistanceRowItem.ElementCount06;
                    resistanceRowItem.ElementCount07 = copyResistanceRowItem.ElementCount07;
                    resistanceRowItem.ElementCount08 = copyResistanceRowItem.ElementCount08;
                    resistanceRowItem.ElementCount09 = copyResistanceRowItem.ElementCount09;
                    resistanceRowItem.ElementCount10 = copyResistanceRowItem.ElementCount10;
                    resistanceRowItem.OtherResistance = copyResistanceRowItem.OtherResistance;
                    resistanceRowItem.Round = copyResistanceRowItem.Round;
                }
            }
        }
        #endregion 簡易ダクト抵抗グリッド

        #region 静圧抵抗値グリッド列の表示非表示

        /// <summary>
        /// 静圧抵抗値グリッド列の表示非表示
        /// </summary>
        public class VStaticPressureGridColumnVisibility : IColumnVisibility
        {
            public VStaticPressureGridColumnVisibility()
            {
            }

            public bool IsVisible(int col)
            {
                // Count columns follow the define's entry counts exactly as in the define grid:
                // with four opening entries, 換気口1_個数 to 換気口4_個数 show and 換気口5_個数 hides.
                if (col >= (int)ResistanceAbstractGrid.ItemCols.換気口1_個数 && col <= (int)ResistanceAbstractGrid.ItemCols.換気口5_個数)
                {
                    int index = col - (int)ResistanceAbstractGrid.ItemCols.換気口1_個数;
                    return index < Project.Current.VContainer.DuctResistanceDefine.OpeningResistances.Count;
                }
                else if (col >= (int)ResistanceAbstractGrid.ItemCols.部材01_個数 && col <= (int)ResistanceAbstractGrid.ItemCols.部材10_個数)
                {
                    int index = col - (int)ResistanceAbstractGrid.ItemCols.部材01_個数;
                    return index < Project.Current.VContainer.DuctResistanceDefine.ElementResistances.Count;
                }

                return true;
            }
        }
        #endregion

        #region グリッドのセルの出力V 非活性判定
        /// <summary>
        /// Lock and value-visibility rules for result-grid cells, driven by the row's IsDirectInput
        /// and IsDuct flags.
        /// </summary>
        public class VStaticPressureGridCellView : ICellView
        {
            /// <summary>
            /// グリッドのビューモデル
            /// </summary>
            private readonly ResistanceAbstractGrid viewModelGrid;

            /// <summary>
            /// 簡易ダクト抵抗グリッドのセルビューのインスタンスを作成します
            /// </summary>
            /// <param name="viewModelGrid">簡易ダクト抵抗グリッドのビューモデル</param>
            public VStaticPressureGridCellView(ResistanceAbstractGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }


            public bool? IsLocked(int row, int col)
            {
                //プラグイン処理 
                var result = new bool?(false);
                // Plugin hook as in the define grid: a false return from CallCanExecute hands back
                // slot 3 of the args array, otherwise the rules below apply.
                object[] plugInArgs = new object[] { this, row, col, result };
                if (!PluginManager.Current.CallCanExecute(System.Reflection.MethodBase.GetCurrentMethod(), plugInArgs))
                {
                    return (bool?)plugInArgs[3];
                }

                ResistanceRowItem conditionItem = this.viewModelGrid.GetRowItem(row);
                if (conditionItem == null)
                {
                    return null;
                }


                // Direct input and the calculated inputs exclude each other: ON locks ダクト有無
                // through 丸め (4 to 27), OFF locks only 設計静圧 (28).
                if (conditionItem.IsDirectInput)
                {
                    // 設計静圧直接入力=ON
                    if (col >= (int)ResistanceAbstractGrid.ItemCols.ダクト有無 && col <= (int)ResistanceAbstractGrid.ItemCols.丸め)
                        // ダクト有無～丸め：グレー
                        return true;
                }
                else
                {
                    // 設計静圧直接入力=OFF
                    if (col == (int)ResistanceAbstractGrid.ItemCols.設計静圧)
                        // 設計静圧：グレー
                        return true;
                }

                // Without a duct, 直管_長さ to 局部_抵抗 (5 to 8) are locked as well. Example: with
                // IsDirectInput and IsDuct both off, col 6 is locked here; with IsDuct on, col 6
                // falls through to null.
                if (!conditionItem.IsDuct &&
                    col >= (int)ResistanceAbstractGrid.ItemCols.直管_長さ && col <= (int)ResistanceAbstractGrid.ItemCols.局部_抵抗)
                {
                    // ダクトレ無しの場合
                    // 直管_長さ~局部_抵抗の場合
                    return true;
                }

                // Opening counts are always locked in this grid, and ResistanceRowItem gives them
                // no setters.
                if (col >= (int)ResistanceAbstractGrid.ItemCols.換気口1_個数 && col <= (int)ResistanceAbstractGrid.ItemCols.換気口5_個数)
                {
                    // 換気口1~5
                    return true;
                }

                // null, not false, for any column none of the rules matched.
                return null;
            }

            public bool IsValueVisible(int row, int col)
            {
                ResistanceRowItem conditionItem = this.viewModelGrid.GetRowItem(row);
                if (conditionItem == null)
                {
                    return false;
                }


                // Hidden values match the locks for 4 to 27 in direct-input mode and 5 to 8
                // without a duct, so those locked input columns also show no value; a locked 設計静圧
                // and the locked opening counts still show theirs.
                if (conditionItem.IsDirectInput &&
                    (col >= (int)ResistanceAbstractGrid.ItemCols.ダクト有無 && col <= (int)ResistanceAbstractGrid.ItemCols.丸め))
                {
                    // 設計静圧直接入力=ON
                    // ダクト有無~丸め
                    return false;
                }

                if (!conditionItem.IsDuct &&
                    (col >= (int)ResistanceAbstractGrid.ItemCols.直管_長さ && col <= (int)ResistanceAbstractGrid.ItemCols.局部_抵抗))
                {
                    // ダクトレ無しの場合
                    // 直管_長さ~局部_抵抗の場合
                    return false;
                }


                return true;     // 値を表示
            }
        }
        #endregion

        #region クラス

        /// <summary>
        /// 簡易ダクト抵抗画面の項目が入ったクラス
        /// </summary>
        [DataContract()]
        public class ResistanceRowItem
        {
            /// <summary>
            /// Resolves the VSystem from the resistance's VSystemUid and, when that system has a
            /// TargetRoomUid, the target Room; Room stays null otherwise, which makes
            /// CanSetItemValue skip the machine-number check.
            /// </summary>
            public ResistanceRowItem(VDuctResistance vDuctResistance)
            {
                this.DuctResistance = vDuctResistance;
                this.VSystem = Project.Current.VContainer.Systems.TryItem(vDuctResistance.VSystemUid);

                if (this.VSystem != null)
                {
                    // 換気対象室
                    if (this.VSystem.TargetRoomUid != null)
                    {
                        this.Room = Project.Current.RoomContainer.Items.TryItem(this.VSystem.TargetRoomUid.Value);
                    }
                }
            }

            /// <summary>
            /// 部屋情報
            /// </summary>
            public Room Room { get; }

            /// <summary>
            /// 簡易ダクト抵抗 [ロード/セーブ対象]
            /// </summary>
            [DataMember]
            public VDuctResistance DuctResistance { get; set; }

            /// <summary>
            /// 換気系統 [ロード/セーブ対象]
            /// </summary>
            [DataMember]
            public VSystem VSystem { get; private set; }

            /// <summary>
            /// Built fresh on each read from the app type's title fill colour; FromRgb drops alpha,
            /// and with no VSystem the default Color has R, G and B of 0, giving black.
            /// </summary>
            public SolidColorBrush MachineNumberBackground
            {
                get
                {
                    System.Drawing.Color color = new System.Drawing.Color();

                    if (this.VSystem != null)
                    {
                        color = VSystem.GetTitleFillColor(this.VSystem.AppType);
                    }

                    return new SolidColorBrush(System.Windows.Media.Color.FromRgb(color.R, color.G, color.B));
                }
            }

            /// <summary>
            /// 機器番号
            /// </summary>
            [GridUndeleteValue]
            public string MachineNumber
            {
                // Reads null when no system resolved, while writes go straight to
                // VSystem.AppNumber.
                get => this.VSystem?.AppNumber;
                set
                {
                    this.VSystem.AppNumber = value;
                }
            }

            /// <summary>
            /// 設計風量
            /// </summary>
            public decimal? DesigningAirVolume
            {
                get
                {
                    // null when the system did not resolve.
                    return VSystem?.GetTotalAirVolume();
                }
            }

            /// <summary>
            /// 換気対象室
            /// </summary>
            public string VSystemLinkRoomName
            {
                get
                {
                    // Joins each linked room that resolves as floor name, number and name,
                    // separated by 、; two linked rooms give "<floor> <number> <name>、<floor>
                    // <number> <name>". Empty when there is no system or no resolvable room.
                    var ret = "";
                    if (this.VSystem != null)
                    {
                        var vSystemLinkRooms = Project.Current.VContainer.SystemLinkRooms.Where(item => item.SystemUid == this.VSystem.Uid);

                        foreach (VSystemLinkRoom vSystemLinkRoom in vSystemLinkRooms)
                        {
                            Room room = Project.Current.RoomContainer.Items.TryItem(vSystemLinkRoom.RoomUid);

                            if (room != null)
                            {
                                if (!string.IsNullOrEmpty(ret))
                                {
                                    ret += "、";
                                }
                                ret += $"{room.Floor.Name} {room.Number} {room.Name}";
                            }
                        }
                    }
                    return ret;
                }
            }

            /// <summary>
            /// 設計静圧直接入力
            /// </summary>
            public bool IsDirectInput
            {
                get => VSystem.IsDesigningStaticPressureInput;
                set
                {
                    // Unchanged values return before anything is written or recalculated.
                    if (VSystem.IsDesigningStaticPressureInput == value)
                    {
                        return;
                    }

                    VSystem.IsDesigningStaticPressureInput = value;

                    // Leaving direct-input mode resets Round to the define's DefaultRound through
                    // the Round setter, which normalises it and already recalculates if it
                    // changed; the call below then recalculates once more.
                    if (!value)
                    {
                        this.Round = Project.Current.VContainer.DuctResistanceDefine.DefaultRound;
                    }

                    this.ReCalcDuctResistance();
                }
            }

            /// <summary>
            /// ダクト有無
            /// </summary>
            public bool IsDuct
            {
                get => this.DuctResistance.IsDuct;
                // Unchanged values return early, so reapplying the same flag neither reloads the
                // default rate nor recalculates.
                set
                {
                    if (this.DuctResistance.IsDuct == value)
                    {
                        return;
                    }
                    this.DuctResistance.IsDuct = value;

                    // Turning the duct on seeds LocalResistanceRate from the define's
                    // DefaultLocalRate, overwriting the row's rate; turning it off keeps the rate.
                    if (value)
                    {
                        this.LocalResistanceRate = Project.Current.VContainer.DuctResistanceDefine.DefaultLocalRate;
                    }

                    this.ReCalcDuctResistance();
                }
            }

            /// <summary>
            /// 直管長さ
            /// </summary>
            public decimal? StraightLength
            {
                get => this.DuctResistance.StraightLength;
                set
                {
                    if (this.DuctResistance.StraightLength == value)
                    {
                        return;
                    }

                    this.DuctResistance.StraightLength = value;

                    this.ReCalcDuctResistance();
                }
            }

            /// <summary>
            /// 直管抵抗
            /// </summary>
            public decimal? StraightResistance
            {
                // No setter here; the value is read from the VDuctResistance after the input
                // setters have rerun ReCalcDuctResistance.
                get => this.DuctResistance.StraightResistance;
            }

            /// <summary>
            /// 局部比率
            /// </summary>
            public decimal? LocalResistanceRate
            {
                get => this.DuctResistance.LocalResistanceRate;
                set
                {
                    if (this.DuctResistance.LocalResistanceRate == value)
                    {
                        return;
                    }
                    this.DuctResistance.LocalResistanceRate = value;

                    this.ReCalcDuctResistance();
                }
            }

            /// <summary>
            /// 局部抵抗
            /// </summary>
            public decimal? LocalResistance
            {
                get => this.DuctResistance.LocalResistance;
            }

            /// <summary>
            /// 換気口1_個数
            /// </summary>
            public decimal? OpeningCount1
            {
                // Opening counts are read-only here and null when GetOpeningCount returns no
                // entry; their cells are always locked.
                get => this.DuctResistance.GetOpeningCount(0)?.Value;
            }
            /// <summary>
            /// 換気口2_個数
            /// </summary>
            public decimal? OpeningCount2
            {
                get => this.DuctResistance.GetOpeningCount(1)?.Value;
            }
            /// <summary>
            /// 換気口3_個数
            /// </summary>
            public decimal? OpeningCount3
            {
                get => this.DuctResistance.GetOpeningCount(2)?.Value;
            }
            /// <summary>
            /// 換気口4_個数
            /// </summary>
            public decimal? OpeningCount4
            {
                get => this.DuctResistance.GetOpeningCount(3)?.Value;
            }
            /// <summary>
            /// 換気口5_個数
            /// </summary>
            public decimal? OpeningCount5
            {
                get => this.DuctResistance.GetOpeningCount(4)?.Value;
            }

            /// <summary>
            /// 部材01_個数
            /// </summary>
            public decimal? ElementCount01
            {                
                // Element counts compare through the getter, so writing null to a slot that
                // already reads null changes nothing; a real change is stored with SetElementCount
                // and recalculated.
                get => this.DuctResistance.GetElementCount(0)?.Value;
                set
                {
                    if (ElementCount01 == value)
                    {
                        return;
                    }

                    this.DuctResistance.SetElementCount(0, value);

                    this.ReCalcDuctResistance();
                }
            }
            /// <summary>
            /// 部材02_個数
            /// </summary>
            public decimal? ElementCount02
            {
                get => this.DuctResistance.GetElementCount(1)?.Value;
                set
                {
                    if (ElementCount02 == value)
                    {
                        return;
                    }

                    this.DuctResistance.SetElementCount(1, value);

                    this.ReCalcDuctResistance();
                }
            }
            /// <summary>
            /// 部材03_個数
            /// </summary>
            public decimal? ElementCount03
            {
                get => this.DuctResistance.GetElementCount(2)?.Value;
                set
                {
                    if (ElementCount03 == value)
                    {
                        return;
                    }

                    this.DuctResistance.SetElementCount(2, value);

                    this.ReCalcDuctResistance();
                }
            }

            /// <summary>
            /// 部材04_個数
            /// </summary>
            public decimal? ElementCount04
            {
                get => this.DuctResistance.GetElementCount(3)?.Value;
                set
                {
                    if (ElementCount04 == value)
                    {
                        return;
                    }

                    this.DuctResistance.SetElementCount(3, value);

                    this.ReCalcDuctResistance();
                }
            }
            /// <summary>
            /// 部材05_個数
            /// </summary>
            public decimal? ElementCount05
            {
                get => this.DuctResistance.GetElementCount(4)?.Value;
                set
                {
                    if (ElementCount05 == value)
                    {
                        return;
                    }

                    this.DuctResistance.SetElementCount(4, value);

                    this.ReCalcDuctResistance();
                }
            }
            /// <summary>
            /// 部材06_個数
            /// </summary>
            public decimal? ElementCount06
            {
                get => this.DuctResistance.GetElementCount(5)?.Value;
                set
                {
                    if (ElementCount06 == value)
                    {
                        return;
                    }

                    this.DuctResistance.SetElementCount(5, value);

                    this.ReCalcDuctResistance();
                }
            }
            /// <summary>
            /// 部材07_個数
            /// </summary>
            public decimal? ElementCount07
            {
                get => this.DuctResistance.GetElementCount(6)?.Value;
                set
                {
                    if (ElementCount07 == value)
                    {
                        return;
                    }

                    this.DuctResistance.SetElementCount(6, value);

                    this.ReCalcDuctResistance();
                }
            }
            /// <summary>
            /// 部材08_個数
            /// </summary>
            public decimal? ElementCount08
            {
                get => this.DuctResistance.GetElementCount(7)?.Value;
                set
                {
                    if (ElementCount08 == value)
                    {
                        return;
                    }

                    this.DuctResistance.SetElementCount(7, value);

                    this.ReCalcDuctResistance();
                }
            }
            /// <summary>
            /// 部材09_個数
            /// </summary>
            public decimal? ElementCount09
            {
                get => this.DuctResistance.GetElementCount(8)?.Value;
                set
                {
                    if (ElementCount09 == value)
                    {
                        return;
                    }

                    this.DuctResistance.SetElementCount(8, value);

                    this.ReCalcDuctResistance();
                }
            }
            /// <summary>
            /// 部材10_個数
            /// </summary>
            public decimal? ElementCount10
            {
                get => this.DuctResistance.GetElementCount(9)?.Value;
                set
                {
                    if (ElementCount10 == value)
                    {
                        return;
                    }

                    this.DuctResistance.SetElementCount(9, value);

                    this.ReCalcDuctResistance();
                }
            }

            /// <summary>
            /// その他抵抗
            /// </summary>
            public decimal? OtherResistance
            {
                get => this.DuctResistance.OtherResistance;
                set
                {
                    if (this.DuctResistance.OtherResistance == value)
                    {
                        return;
                    }
                    this.DuctResistance.OtherResistance = value;
                    this.ReCalcDuctResistance();
                }
            }

            /// <summary>
            /// 小計
            /// </summary>
            public decimal? SubTotal
            {
                get => DuctResistance.SubTotal;
            }

            /// <summary>
            /// 補正後
            /// </summary>
            public decimal? Correction
            {
                get => DuctResistance.Correction;
            }

            /// <summary>
            /// 丸め
            /// </summary>
            [GridComboBoxCloseConfirm]
            public decimal? Round
            {
                get => DuctResistance.Round;
                set
                {
                    decimal? result = null;

                    if (value != null)
                    {
                        // Same normalisation as the define's DefaultRound: null stays null, 1500.4
                        // becomes 999 and -3.2 becomes 0, and only a changed normalised value is
                        // stored and recalculated.
                        result = MathUtilities.RoundDown(value.Value, 0);
                        result = Math.Min(result.Value, 999m);
                        result = Math.Max(result.Value, 0);
                    }

                    if (this.DuctResistance.Round == result)
                    {
                        return;
                    }

                    this.DuctResistance.Round = result;
                    this.ReCalcDuctResistance();
                }
            }

            /// <summary>
            /// 設計静圧(結果)
            /// </summary>
            public decimal? DesigningStaticPressureResult
            {
                // Direct write without an equality check or recalculation; ClearRowExecuted and
                // PasteRow set it alongside IsDirectInput.
                get => this.VSystem.DesigningStaticPressure;
                set => this.VSystem.DesigningStaticPressure = value;
            }

            /// <summary>
            /// 静圧抵抗値をもとに計算する
            /// </summary>
            private void ReCalcDuctResistance()
            {
                // Reads the project's current define on every call and recalculates only this
                // row's resistance, unlike the define grid's ReCalcAllStaticPressure, which redoes
                // every resistance.
                var define = Project.Current.VContainer.DuctResistanceDefine;
                DuctResistance.ReCalcDuctResistance(VSystem, define);
            }
        }

        #endregion 静圧抵抗行アイテム
    }
}
