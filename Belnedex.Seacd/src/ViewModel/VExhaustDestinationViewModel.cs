/*
 * Backs a dialog that chooses which rooms receive part of an exhaust duct's air volume, with the
 * remainder counted as going outdoors. The constructor picks the floor to show first, and each
 * floor change refreshes a grid whose rows are that floor's non-child rooms. Those rows come from
 * one list of ExhaustRoomInfo objects built over all rooms, so ticks and volumes are kept when the
 * user switches floors. Ticking a row prefills it with the volume still left outdoors, and the
 * cell view locks or hides cells based on the row's state. OK runs CheckExhaustDestinations and
 * writes the duct's ExhaustDestinations only when every check passes; Cancel closes the view
 * without writing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    public class VExhaustDestinationViewModel : ViewModelBase
    {
        /// <summary>
        /// All duct infos in the setting; used only to count the supply connections a room already
        /// has.
        /// </summary>
        private IList<DuctSettingViewModel.DuctInfo> ductInfos;
        private List<ExhaustRoomInfo> exhaustRooms;
        /// <summary>
        /// Raw combo value; it may name a floor that Floors does not list, so read it through
        /// SelectedFloorUid.
        /// </summary>
        private Guid selectedFloorUid;
        private IList<Floor> floors;

        public VExhaustDestinationViewModel(IList<DuctSettingViewModel.DuctInfo> ductInfos, DuctSettingViewModel.DuctInfo exhaustDuctInfo)
        {
            this.ductInfos = ductInfos;

            this.ExhaustDuctInfo = exhaustDuctInfo;
            this.ExhaustRoomEditGrid = new ExhaustRoomGrid(this);

            // With saved destinations, the first floor in Floors order that holds any destination
            // room is shown. If none of those floors is listed, selectedFloorUid stays empty and
            // the getter falls back to the first floor.
            if (this.ExhaustDuctInfo.ExhaustDestinations != null && this.ExhaustDuctInfo.ExhaustDestinations.Any())
            {
                var floorUids = new List<Guid>();
                // 二つ以上のフロアから接続されている場合、一番上の階をデフォルト表示する
                foreach (var dest in this.ExhaustDuctInfo.ExhaustDestinations)
                {
                    var vRoom = Project.Current.VContainer.Rooms[dest.RoomUid];
                    if (!floorUids.Contains(vRoom.Room.FloorUid))
                        floorUids.Add(vRoom.Room.FloorUid);
                }
                foreach (var floor in this.Floors)
                {
                    if (floorUids.Contains(floor.Uid))
                    {
                        // Setting the property, not the field, also refreshes the grid and rebinds
                        // the view.
                        this.SelectedFloorUid = floor.Uid;
                        break;
                    }
                }
            }
            else
            {
                // With no saved destinations, the duct's own room is shown and pre-selected;
                // GetInitRowIndex consumes DefaultVRoom once.
                this.DefaultVRoom = this.ExhaustDuctInfo.VRoom;
                this.SelectedFloorUid = DefaultVRoom.Room.FloorUid;
            }

            this.CancelCommand = new DelegateCommand(
                () => { return true; },
                () =>
                {
                    this.CloseView();
                });
            this.OkCommand = new DelegateCommand(
                () => { return true; },
                this.OkExecute);
        }

        public DuctSettingViewModel.DuctInfo ExhaustDuctInfo { get; set; }
        /// <summary>
        /// 対象階の一覧 (SelectedFloorUid のバインド変数)
        /// </summary>
        public IEnumerable<Floor> Floors
        {
            // Built once and cached. Rooftop floors and floors without rooms are left out, and the
            // order is reversed when the IsViewVDiagramFromUpperFloor setting is true (default
            // false).
            get
            {
                if (this.floors == null)
                {
                    var floorItems = Project.Current.FloorContainer.Items.ToList();
                    if (AppConfig.Current.GetValue<bool>("IsViewVDiagramFromUpperFloor", false))
                    {
                        floorItems.Reverse();
                    }
                    this.floors = new List<Floor>();
                    foreach (var floor in floorItems)
                    {
                        if (!floor.IsRoofTop && floor.Rooms.Any())
                        {
                            this.floors.Add(floor);
                        }
                    }
                }
                return this.floors;
            }
        }
        /// <summary>
        /// 画面中に表示している対象階
        /// </summary>
        public Guid? SelectedFloorUid   // Combobox.SelectdValue
        {
            // Falls back to the first listed floor when the stored uid is not listed, or to
            // Guid.Empty when no floor qualifies, so the combo never binds to a hidden floor.
            get
            {
                Guid floorUid = this.selectedFloorUid;
                if (!this.Floors.Any(floor => floor.Uid == floorUid))
                    floorUid = this.Floors.FirstOrDefault()?.Uid ?? Guid.Empty;
                return floorUid;
            }
            set
            {
                // A null from the combo is ignored, so the last valid floor stays selected.
                if (value.HasValue)
                {
                    this.selectedFloorUid = value.Value;
                    this.Update();
                    this.OnBindReset();
                }
            }
        }

        public override void Update()
        {
            // Clearing InitRowIndex lets the grid work out a fresh initial selection for the new
            // floor.
            this.ExhaustRoomEditGrid.InitRowIndex = null;
            this.ExhaustRoomEditGrid.Update();
        }
        public ExhaustRoomGrid ExhaustRoomEditGrid { get; set; }
        /// <summary>
        /// 対象の排気室一覧
        /// </summary>
        private IList<ExhaustRoomInfo> ExhaustRooms
        {
            // Covers every room in the container, not just the selected floor. Each entry is
            // seeded from the duct's saved destinations when it is first built.
            get
            {
                if (this.exhaustRooms == null)
                {
                    this.exhaustRooms = Project.Current.VContainer.Rooms.Select(item => new ExhaustRoomInfo(this, item, this.ExhaustDuctInfo.ExhaustDestinations)).ToList();
                }
                return this.exhaustRooms;
            }
        }

        /// <summary>
        /// Add排気ボタンなど 室から張っている場合用
        /// 初期化のタイミングで特定の室を選択する
        /// </summary>
        public VRoom DefaultVRoom { get; set; }

        /// <summary>
        /// ダクトの風量
        /// </summary>
        private decimal AirVolume
        {
            // Totals the volumes of the duct's room connections, counting a null volume as 0. For
            // example, 300, null and 150 give 450. The trailing ?? 0 handles the nullable Sum.
            get
            {
                var retVal = 0M;
                if (this.ExhaustDuctInfo?.DuctData.Duct?.RoomConnections != null)
                {
                    retVal = this.ExhaustDuctInfo.DuctData.Duct.RoomConnections.Sum(room => room.AirVolume ?? (decimal?)0) ?? 0;
                }
                return retVal;
            }
        }
        /// <summary>
        /// ダクトの風量（＃＃＃，＃＃＃）型（Ｂｏｘ表示用）
        /// </summary>
        public string AirVolumeString
        {
            get
            {
                // The custom format groups thousands and drops decimals, so 1234567 shows as
                // "1,234,567" and 0 shows as "0".
                return this.AirVolume.ToString("#,###,##0");
            }
        }

        /// <summary>
        /// 室への風量の合計
        /// </summary>
        private decimal AirVolumeToRoom
        {
            get
            {
                // Only ticked rooms count, across all floors, so ticks on floors not currently
                // shown still reduce the outdoor share.
                return this.ExhaustRooms.Where(room => room.IsExhaust).Sum(room => room.AirVolume ?? (decimal?)0) ?? 0;
            }
        }
        /// <summary>
        /// 室への風量の合計（＃＃＃，＃＃＃）型（Ｂｏｘ表示用）
        /// </summary>
        public string AirVolumeToRoomString
        {
            get
            {
                return this.AirVolumeToRoom.ToString("#,###,##0");
            }
        }

        /// <summary>
        /// 屋外風量
        /// </summary>
        private decimal AirVolumeToOutdoor
        {
            get
            {
                // Goes negative when the rooms are given more than the duct carries. For example,
                // 500 - 600 gives -100, which CheckExhaustDestinations rejects.
                return this.AirVolume - this.AirVolumeToRoom;
            }
        }
        /// <summary>
        /// 屋外風量（＃＃＃，＃＃＃）型（Ｂｏｘ表示用）
        /// </summary>
        public string AirVolumeToOutdoorString
        {
            get
            {
                return this.AirVolumeToOutdoor.ToString("#,###,##0");
            }
        }

        /// <summary>
        /// OKボタン
        /// </summary>
        public ICommand OkCommand { get; private set; }
        /// <summary>
        /// キャンセルボタン
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        #region コマンド システム

        /// <summary>
        /// OK ボタン押下時の処理。
        /// </summary>
        private void OkExecute()
        {
            // Validation failures show their own message and leave the dialog open.
            if (!this.CheckExhaustDestinations()) return;

            this.EnterCloseView();
        }

        #endregion // コマンド システム

        #region 共通メソッド

        /// <summary>
        ///  メッセージ表示
        /// </summary>
        private void ShowMessage(string message, string caption = "")
        {
            // Routed through the Messenger as an OK-only exclamation box, not shown directly.
            this.Messenger.Send(new MessengerMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation));
        }

        #endregion // 共通メソッド

        /// <summary>
        /// 排気先設定情報をチェックします
        /// </summary>
        private bool CheckExhaustDestinations()
        {
            // Checked first, so an over-assigned total is reported before any connection-count
            // problem.
            if (this.AirVolume < this.AirVolumeToRoom)
            {
                this.ShowMessage("室への合計排気量が換気機器の排気量を超えています。", "対象室内への排気設定");
                return false;
            }

            var exDests = new List<DuctSettingViewModel.ExhaustDestination>();
            var noDuctRooms = new List<string>();
            // Walks the full cached list, not only the visible rows, so destinations on every
            // floor are collected.
            foreach (var exhaustRoom in this.exhaustRooms)
            {
                if (!exhaustRoom.IsExhaust)
                {
                    continue;
                }

                var supplyDuctUid = Guid.Empty;
                // A room that already had a destination keeps its SupplyDuctUid. Only rooms
                // without one are treated as new connections.
                if (this.ExhaustDuctInfo != null && this.ExhaustDuctInfo.ExhaustDestinations.Any())
                {
                    var exDest = this.ExhaustDuctInfo.ExhaustDestinations.FirstOrDefault(sduct => (sduct.RoomUid == exhaustRoom.VRoom.Uid));
                    if (exDest != null)
                    {
                        supplyDuctUid = exDest.SupplyDuctUid;
                    }
                }
                // 新規追加室の場合は接続数をチェック
                if (supplyDuctUid == Guid.Empty)
                {
                    // The +1 counts the connection this dialog would add. For example, with 3
                    // supply ducts already connected the total becomes 4, and the room is refused
                    // when the limit is below 4.
                    var connectCount = DuctSettingViewModel.GetConnectedSupplyCount(exhaustRoom.VRoom, this.ductInfos, this.ExhaustDuctInfo) + 1;
                    if (connectCount > Belnedex.Seacd.Logic.VDiagramDrawing.MaxRoomHeightSize)
                    {
                        noDuctRooms.Add(exhaustRoom.VRoom.Name);
                        continue;
                    }
                }
                // Once any room is refused, later rooms are no longer collected, since the list is
                // thrown away on failure.
                if (!noDuctRooms.Any())
                {
                    exDests.Add(new DuctSettingViewModel.ExhaustDestination(exhaustRoom.VRoom.Uid)
                    {
                        SupplyDuctUid = supplyDuctUid,
                        AirVolume = exhaustRoom.AirVolume
                    });
                }
            }

            if (noDuctRooms.Any())
            {
                // All refused room names are joined into one message, so the user sees every
                // blocked room at once.
                this.ShowMessage(string.Format("{0}は、ダクトが最大まで接続されているため追加できません。"
                    , string.Join("、", noDuctRooms)), "対象室内への排気設定");
                return false;
            }
            // The whole list is replaced, so rooms that were unticked drop out of the
            // destinations.
            this.ExhaustDuctInfo.ExhaustDestinations = exDests;
            return true;
        }

        #region 排気室一覧表内の行

        public class ExhaustRoomGrid : AbstractGrid<ExhaustRoomInfo>
        {
            private readonly VExhaustDestinationViewModel vm;

            public ExhaustRoomGrid(VExhaustDestinationViewModel vm)
            {
                this.vm = vm;
                // The cell view shares both the owner view model and this grid, so it can read
                // rows and duct connections.
                this.CellView = new ExhaustRoomGridCellView(vm, this);
            }

            public override IList<ExhaustRoomInfo> RowItems
            {
                get
                {
                    // Rows are cached. They are the selected floor's rooms, taken from the owner's
                    // shared ExhaustRoomInfo objects, so edits land on the objects
                    // CheckExhaustDestinations reads.
                    if (this.rowItemList == null)
                    {
                        // Child rooms are never listed.
                        this.rowItemList = this.vm.ExhaustRooms
                            .Where(room => !room.VRoom.IsChild && (room.FloorUid == this.vm.SelectedFloorUid))
                            .ToList();
                    }
                    return this.rowItemList;
                }
            }

            public int? InitRowIndex { get; set; }

            /// <summary>
            /// The member order fixes the column indices 0 to 3 used by InitDic and the cell view.
            /// </summary>
            public enum ExhaustRoomCols
            {
                設定,
                室番号,
                室名,
                排気量,
            }

            public override void Redraw()
            {
                // Both redraws rebind the whole view model rather than a single row.
                this.vm.OnBindReset();
            }
            public override void RedrawRow()
            {
                this.vm.OnBindReset();
            }

            protected override void InitDic()
            {
                var dic = this.GridColInfo.Dictionary;
                var type = typeof(ExhaustRoomInfo);

                // Each column is keyed by its enum index and names an ExhaustRoomInfo property.
                // Only the volume column gets a display format.
                dic.Add((int)ExhaustRoomCols.設定, new GridValueColInfo(
                    "IsExhaust", type, null, null, null));
                dic.Add((int)ExhaustRoomCols.室番号, new GridValueColInfo(
                    "RoomNumber", type, null, null, null));
                dic.Add((int)ExhaustRoomCols.室名, new GridValueColInfo(
                    "RoomName", type, null, null, null));
                dic.Add((int)ExhaustRoomCols.排気量, new GridValueColInfo(
                    "AirVolume", type, "###,##0", null, null));
            }

            /// <summary>
            /// 選択行を取得する
            /// 選択のないときは-1
            /// </summary>
            public int GetInitRowIndex()
            {
                // -1 means no selection. Otherwise the default is row 0.
                if (this.RowItems == null)
                {
                    this.InitRowIndex = -1;
                    return this.InitRowIndex.Value;
                }
                this.InitRowIndex = 0;

                ExhaustRoomInfo item = null;
                if (this.vm.DefaultVRoom != null)
                {
                    // DefaultVRoom is cleared after first use, so later floor changes select the
                    // first ticked row instead. If the default room is not on this floor, the
                    // result stays 0.
                    item = this.RowItems.FirstOrDefault(x => x.VRoom == this.vm.DefaultVRoom);
                    this.vm.DefaultVRoom = null;
                }
                else
                {
                    // Example: with rows [A unticked, B ticked, C ticked], the result is 1.
                    item = this.RowItems.FirstOrDefault(item2 => item2.IsExhaust);
                }
                if (item != null)
                {
                    var itemIdx = this.RowItems.IndexOf(item);
                    if (itemIdx >= 0)
                    {
                        this.InitRowIndex = itemIdx;
                    }
                }

                return this.InitRowIndex.Value;
            }
        }

        #endregion 排気室一覧表内の行

        #region 排気室情報

        public class ExhaustRoomInfo
        {
            private readonly VExhaustDestinationViewModel vm;

            public ExhaustRoomInfo(VExhaustDestinationViewModel vm, VRoom vRoom, IEnumerable<DuctSettingViewModel.ExhaustDestination> exDests)
            {
                // isInit stops the IsExhaust setter from clearing and prefilling the saved volume
                // while the room is restored from an existing destination.
                this.isInit = true;
                this.vm = vm;

                this.VRoom = vRoom;

                // 既に排気先として使用する設定状態にする
                var exDest = exDests.FirstOrDefault(item => item.RoomUid == vRoom.Uid);
                if (exDest != null)
                {
                    this.IsExhaust = true;
                    this.AirVolume = exDest.AirVolume;
                }

                this.isInit = false;
            }
            private bool isInit;

            #region バインド変数以外
            public VRoom VRoom { get; }
            /// <summary>
            /// Used by the grid's floor filter.
            /// </summary>
            public Guid FloorUid
            {
                get { return this.VRoom.Room.FloorUid; }
            }
            #endregion バインド変数以外

            /// <summary>
            /// 排気室選択トグルボタンのバインド変数
            /// </summary>
            private bool isExhaust;
            public bool IsExhaust
            {
                get
                {
                    return this.isExhaust;
                }
                set
                {
                    // Re-setting the same value does nothing, so a saved volume is not
                    // overwritten.
                    if (this.isExhaust == value) return;

                    var setValue = false;
                    // Only a user tick from false to true clears and prefills the volume.
                    // Unticking keeps the old volume, which is then excluded from the totals and
                    // hidden in the grid.
                    if (!this.isInit && !this.isExhaust)
                    {
                        setValue = true;
                        this.AirVolume = null;
                    }
                    // The flag is set before computing the remainder, and this room's volume is
                    // already null, so it adds nothing to AirVolumeToRoom. For example, with a
                    // duct of 500 and 200 already given to other rooms, this room gets 300.
                    this.isExhaust = value;

                    if (setValue)
                    {
                        var airVolume = this.vm.AirVolumeToOutdoor;
                        // When nothing is left outdoors, the volume stays null for the user to
                        // enter.
                        if (airVolume > decimal.Zero)
                            this.AirVolume = airVolume;
                    }
                }
            }
            public string RoomNumber
            {
                get { return this.VRoom.Room.Number; }
            }
            public string RoomName
            {
                get { return this.VRoom.Name; }
            }

            /// <summary>
            /// 室への風量
            /// </summary>
            public decimal? AirVolume { get; set; }
        }

        #endregion // 排気室情報

        /// <summary>
        /// 排気室一覧のセルビュー
        /// </summary>
        public class ExhaustRoomGridCellView : ICellView
        {
            private readonly VExhaustDestinationViewModel vm;
            private readonly VExhaustDestinationViewModel.ExhaustRoomGrid viewModelGrid;

            public ExhaustRoomGridCellView(VExhaustDestinationViewModel vm, VExhaustDestinationViewModel.ExhaustRoomGrid viewModelGrid)
            {
                this.vm = vm;
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// グリッド ロック状態読み込み
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                // args[3] starts as false. When the plugin manager's CallCanExecute returns false,
                // that slot is returned and the rules below are skipped.
                bool? retValue = false;
                var args = new object[] { this, row, col, retValue };
                if (!BelnedexFw.Common.PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), args)) return (bool)args[3];

                var rowItem = this.viewModelGrid.GetRowItem(row);
                if (rowItem == null)
                {
                    // Rows past the data lock their tick and volume cells. Other columns fall
                    // through without reading rowItem.
                    if (col == (int)VExhaustDestinationViewModel.ExhaustRoomGrid.ExhaustRoomCols.設定
                        || col == (int)VExhaustDestinationViewModel.ExhaustRoomGrid.ExhaustRoomCols.排気量)
                    {
                        return true;
                    }
                }
                // ダクトの使用、未使用は変えられません
                if (col == (int)VExhaustDestinationViewModel.ExhaustRoomGrid.ExhaustRoomCols.設定
                    && this.vm.ExhaustDuctInfo.DuctData.Duct.RoomConnections.Any(room => room.Uid == rowItem.VRoom.Uid))
                {
                    return true;
                }

                if (col == (int)VExhaustDestinationViewModel.ExhaustRoomGrid.ExhaustRoomCols.排気量
                    && !rowItem.IsExhaust)
                {
                    return true;
                }
                // Null means none of these rules applied to the cell.
                return null;
            }

            /// <summary>
            /// 数値の表示
            /// </summary>
            public bool IsValueVisible(int row, int col)
            {
                var rowItem = this.viewModelGrid.GetRowItem(row);
                if (rowItem == null) return false;

                // Hides the volume of unticked rows, so a volume kept after unticking is not
                // shown.
                if (col == (int)VExhaustDestinationViewModel.ExhaustRoomGrid.ExhaustRoomCols.排気量
                    && !rowItem.IsExhaust)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
