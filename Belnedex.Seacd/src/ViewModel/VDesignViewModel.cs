/*
 * Backs a ventilation-equipment design screen: an item grid pairs each displayed room's
 * design-room slots with the equipment system assigned to them, and a one-row totals grid sums the
 * supply and exhaust totals of those rows. The rows are filtered by a selected floor entry. That
 * selection and two caches (the displayed rooms and the floor entries built from them) live in the
 * outer view model and are shared by the nested grid, cell-view and row classes through their vm
 * field. Row setters write straight into Project.Current.VContainer model objects. Grid redraws
 * call Update, which clears both caches before asking both grids to update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using BelnedexFw.Common;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// The nested grids, cell views and row objects reach back into this instance for the floor
    /// selection, the cached room list, the equipment-type list and the warning message.
    /// </summary>
    public class VDesignViewModel : ViewModelBase
    {
        /// <summary> 全体合計時の合計グリッドのタイトル文字列 </summary>
        private const string TotalGridTitleAll = "建物合計風量:";
        /// <summary> 指定した階で合計時の合計グリッドのタイトル文字列 </summary>
        private const string TotalGridTitleFloor = "{0}合計風量:";
        /// <summary> 所属なしで合計時の合計グリッドのタイトル文字列 </summary>
        private const string TotalGridTitleNoAffiliation = "所属なし合計風量:";

        /// <summary> 表示階情報 </summary>
        private DisplayFloorInfo selectedDisplayFloorInfo;

        /// <summary> 表示対象の室一覧（キャッシュ） </summary>
        private IEnumerable<Room> displayRoomsCash;

        /// <summary> 表示階情報一覧（キャッシュ） </summary>
        private IEnumerable<DisplayFloorInfo> displayFloorInfosCash;

        /// <summary>
        /// Initialize reads DisplayFloorInfos, which fills both caches from Project.Current, so a
        /// current project must exist before this constructor runs. The floor selection is set
        /// before either grid exists.
        /// </summary>
        public VDesignViewModel()
        {
            Initialize();
            // Totals rows are built by reading vm.ItemGrid.RowItems, so ItemGrid must be assigned
            // before the totals grid is asked for its rows.
            ItemGrid = new VDesignGrid(this);
            TotalGrid = new VDesignTotalGrid(this);
        }

        /// <summary>
        /// 表示階情報
        /// </summary>
        public IEnumerable<DisplayFloorInfo> DisplayFloorInfos
        {
            get
            {
                // The cache is null on first access and after Update, and is rebuilt only then.
                // Floors come only from displayed rooms, so a floor whose rooms are all hidden
                // gets no entry, and the HashSet collapses rooms that share a floor.
                if (displayFloorInfosCash == null)
                {
                    //表示対象の室が所属する階の一覧から表示階情報を作成する
                    HashSet<Guid> floorUids = GetDisplayRooms().Select(item => item.Floor.Uid).ToHashSet();
                    displayFloorInfosCash = DisplayFloorInfo.GetDisplayFloorInfos(Project.Current, floorUids);

                    // Each rebuild passes the previous selection to SearchDisplayFloorInfo and
                    // stores its result, so reading this property can change the selection without
                    // going through the setter or Update.
                    selectedDisplayFloorInfo = DisplayFloorInfo.SearchDisplayFloorInfo(displayFloorInfosCash, selectedDisplayFloorInfo);
                }
                return displayFloorInfosCash;
            }
        }

        /// <summary>
        /// 表示階情報
        /// </summary>
        public DisplayFloorInfo SelectedDisplayFloorInfo
        {
            get { return selectedDisplayFloorInfo; }
            set
            {
                // Update runs only when a different value is assigned. It clears the caches and
                // refreshes both grids, so the rows are refiltered for the new floor.
                if (selectedDisplayFloorInfo != value)
                {
                    selectedDisplayFloorInfo = value;
                    Update();
                }
            }
        }

        /// <summary>
        /// 機器一覧グリッド
        /// </summary>
        public VDesignGrid ItemGrid { get; private set; }

        /// <summary>
        /// 合計一覧グリッド
        /// </summary>
        public VDesignTotalGrid TotalGrid { get; private set; }
        /// <summary>
        /// Checks run in order: IsAll first, then IsAffiliation, otherwise the no-affiliation
        /// title. For example, a floor entry whose FloorName is "2F" yields "2F合計風量:". A selection
        /// must exist, because its members are read directly.
        /// </summary>
        public string TotalGridTitle
        {
            get
            {
                if (SelectedDisplayFloorInfo.IsAll)
                {
                    return TotalGridTitleAll;
                }
                if (SelectedDisplayFloorInfo.IsAffiliation)
                {
                    return String.Format(TotalGridTitleFloor, SelectedDisplayFloorInfo.FloorName);
                }
                return TotalGridTitleNoAffiliation;
            }
        }
        /// <summary>
        /// Takes the first floor entry, or null when the list is empty. Reading DisplayFloorInfos
        /// here also builds the floor cache as a side effect.
        /// </summary>
        public void Initialize()
        {
            selectedDisplayFloorInfo = DisplayFloorInfos.FirstOrDefault();
        }

        /// <summary>
        /// 設計機種の一覧
        /// </summary>
        public IList<NameValuePair<VSystem.VAppTypes>> VAppTypeList { get; } = new List<NameValuePair<VSystem.VAppTypes>>()
        {
            new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.None.DisplayName(), VSystem.VAppTypes.None),
            new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.給気ファン.DisplayName(), VSystem.VAppTypes.給気ファン),
            new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.排気ファン.DisplayName(), VSystem.VAppTypes.排気ファン),
            new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.給排同時ファン.DisplayName(), VSystem.VAppTypes.給排同時ファン),
            new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.外気処理機.DisplayName(), VSystem.VAppTypes.外気処理機),
            new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.外気処理機RA.DisplayName(), VSystem.VAppTypes.外気処理機RA),
            new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.全熱交換器.DisplayName(), VSystem.VAppTypes.全熱交換器),
            new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.顕熱交換器.DisplayName(), VSystem.VAppTypes.顕熱交換器),
        };

        /// <summary>
        /// 表示対象の室一覧の取得（キャッシュ）
        /// </summary>
        /// <returns>表示対象の室一覧</returns>
        private IEnumerable<Room> GetDisplayRooms()
        {
            //初回のみ実行
            if (displayRoomsCash == null)
            {
                // Built only on the first call after construction or Update. Later calls return
                // the same list until Update nulls the field.
                var rooms = new List<Room>();
                foreach (Room room in Project.Current.RoomContainer.Items)
                {
                    // Deferred query over design rooms of this room that have a system assigned.
                    // It is only enumerated by Any() when the room is naturally ventilated,
                    // because the || short-circuits.
                    var items = Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == room.Uid && item.VSystemUid != null);

                    //自然換気以外か機器が割当っている室なら表示対象の室。
                    if ((room.Ventilation.VentilationType != ModelConstants.VentilationTypes.自然換気) || items.Any())
                    {
                        // A room is kept unless it is naturally ventilated and has no assigned
                        // system. For example, a 自然換気 room whose design rooms all have a null
                        // VSystemUid is hidden, along with its floor if no other room keeps that
                        // floor.
                        rooms.Add(room);
                    }
                }
                displayRoomsCash = rooms;
            }
            return displayRoomsCash;
        }

        /// <summary>
        /// メッセージに表示
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        private void ShowMessage(string message, string caption)
        {
            // Sends an OK-only warning box through the messenger. ShowAppNumberError is the caller
            // here.
            Messenger.Send(new MessengerMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning));
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void Update()
        {
            //キャッシュをクリア
            displayRoomsCash = null;
            // Both caches are cleared before the grids update, so any rebuild they trigger reads
            // the current project instead of stale room and floor lists.
            displayFloorInfosCash = null;

            // The item grid is updated first, because the totals rows are summed from the item
            // grid's rows.
            ItemGrid.Update();
            TotalGrid.Update();

            //TotalNameの値をDesignWindowの階コンボボックスで変更した際に反映されるようにBindを通して変更通知
            OnBindReset();
        }

        /// <summary>
        /// 【機器一覧グリッド】
        /// </summary>
        public class VDesignGrid : AbstractGrid<VDesign>
        {
            /// <summary>
            /// 通風セレクトCols列
            /// </summary>
            public enum VDesignCols
            {
                /// <summary>
                /// Each member's ordinal is a column index. InitDic binds properties by these
                /// values, and IsLocked locks the ranges 階..設計換気量 and 機器番号..設計排気合計風量 by comparing
                /// ordinals, so reordering members changes both the bindings and the locked
                /// columns.
                /// </summary>
                階,
                室番号,
                室名,
                空調区分,
                換気方式,
                設計換気量,
                設計機種,
                機器番号,
                台数,
                同一機器,
                設計給気風量直接入力,
                設計給気風量,
                設計給気合計風量,
                設計排気風量直接入力,
                設計排気風量,
                設計排気合計風量,
            }

            private readonly VDesignViewModel vm;
            /// <summary>
            /// Asked by GetColumnsIsVisible and MoveCursor. The implementation created below
            /// reports every column as visible.
            /// </summary>
            private readonly IColumnVisibility columnVisivility;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="vm">親のViewModel</param>
            public VDesignGrid(VDesignViewModel vm)
            {
                this.vm = vm;
                // The cell view gets both the grid, to fetch row objects, and the view model.
                CellView = new VDesignGridCellView(this, this.vm);
                columnVisivility = new VDesignGridColumnVisibility(vm);
            }

            /// <summary>
            /// 一覧に表示する項目要素
            /// </summary>
            public override IList<VDesign> RowItems
            {
                get
                {
                    // Rows are built lazily into the base class's rowItemList and reused until it
                    // is null again.
                    if (rowItemList == null)
                    {
                        rowItemList = new List<VDesign>();
                        // With no floor selected, the empty list is stored in rowItemList, so it
                        // is returned until the list is reset.
                        if (vm.SelectedDisplayFloorInfo == null)
                        {
                            return rowItemList;
                        }

                        VContainer vc = Project.Current.VContainer;

                        var displayRoomList = vm.GetDisplayRooms();
                        //指定した階に室が属していて所属する室だけを表示する場合
                        if (!vm.SelectedDisplayFloorInfo.IsAll && vm.SelectedDisplayFloorInfo.IsAffiliation)
                        {
                            // Narrows the rooms only for a specific affiliated floor. With IsAll,
                            // every displayed room is kept.
                            displayRoomList = displayRoomList.Where(item => item.FloorUid.Equals(vm.SelectedDisplayFloorInfo.FloorUid)).ToList();
                        }

                        //所属ありの場合
                        //室ごとの設計室を項目一覧に追加する
                        if (vm.SelectedDisplayFloorInfo.IsAffiliation)
                        {
                            // Rooms appear in the cached list's order, and each room's slots
                            // follow sorted by Index. A room with no design rooms contributes no
                            // rows.
                            foreach (var room in displayRoomList)
                            {
                                var designRooms = vc.DesignRooms.Where(item => item.RoomUid == room.Uid).OrderBy(item => item.Index);
                                foreach (var designRoom in designRooms)
                                {
                                    //機器が割り当てられていれば機器を取得する
                                    VSystem system = null;
                                    // Unassigned slots still get a row, with a null System.
                                    if (designRoom.VSystemUid != null)
                                    {
                                        system = vc.Systems.TryItem(designRoom.VSystemUid.GetValueOrDefault());
                                    }
                                    // Affiliated row: the VDesign constructor sets IsAffiliation
                                    // to true because a design room is given.
                                    VDesign viewModel = new(vm, room, designRoom, system);
                                    rowItemList.Add(viewModel);
                                }
                            }
                        }
                        //建物全体、もしくは所属なしの場合
                        //対象室のない機器を項目一覧に追加する
                        if (vm.SelectedDisplayFloorInfo.IsAll || !vm.SelectedDisplayFloorInfo.IsAffiliation)
                        {
                            // Systems with no target room get a row of their own. When IsAll and
                            // IsAffiliation are both true, these follow the room rows in the same
                            // list.
                            var systems = Project.Current.VContainer.Systems.Where(item => item.TargetRoomUid == null);
                            foreach (VSystem system in systems)
                            {

                                //機器だけ
                                VDesign viewModel = new(vm, null, null, system);
                                rowItemList.Add(viewModel);
                            }
                        }
                    }
                    return rowItemList;
                }
            }

            /// <summary>
            /// 選択中の行データの一覧
            /// </summary>
            public List<VDesign> SelectedRowItemList
            {
                get
                {
                    // Rebuilt on every read, in the order of the grid's SelectedRows, by mapping
                    // each index through GetRowItem.
                    List<VDesign> list = new();
                    foreach (int index in SelectedRows)
                    {
                        list.Add(GetRowItem(index));
                    }
                    return list;
                }
            }

            /// <summary>
            /// 行挿入
            /// </summary>
            /// <param name="row">行</param>
            /// <param name="rowCount">挿入数</param>
            public void InsertExecuted(int row, int rowCount)
            {
                // The row must be an affiliated row, because DesignRoom.Index is read directly.
                var viewModel = GetRowItem(row);
                if (viewModel.DesignRoom.Index == 0)
                {
                    //所属位置が先頭なら下にまわして挿入する
                    InsertBelowExecuted(row - 1, rowCount);
                    return;
                }
                // For a row whose slot Index is not 0, the call is forwarded unchanged. For a row
                // with Index 0, for example grid row 5, the call goes to InsertBelowExecuted(4,
                // rowCount) instead.
                InsertAboveExecuted(row, rowCount);
            }

            /// <summary>
            /// 行前挿入
            /// </summary>
            /// <param name="row">行</param>
            /// <param name="rowCount">挿入数</param>
            public void InsertAboveExecuted(int row, int rowCount)
            {
                // Each iteration adds at most one slot. Once a room has 10 design rooms, any
                // remaining iterations do nothing, with no message.
                for (int i = 0; i < rowCount; i++)
                {
                    VDesign viewModel = GetRowItem(row);

                    //最大で10個までであれば追加できる。

                    //室に所属しているのでルール上ににおさめる

                    if (Project.Current.VContainer.DesignRooms.Count(item => item.RoomUid == viewModel.Room.Uid) < 10)
                    {
                        // The new slot takes the clicked slot's Index. That slot and every later
                        // slot of the same room move up by one. Example: indexes 0,1,2 with an
                        // insert above Index 1 become 0,(new 1),2,3.
                        int viewModelIndex = viewModel.DesignRoom.Index;
                        var indexOverRowCntItems = Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == viewModel.Room.Uid && item.Index >= viewModelIndex);
                        foreach (var item in indexOverRowCntItems)
                        {
                            item.Index++;
                        }
                        // The new slot is created only after the shift, so no two slots of the
                        // room share an Index.
                        VDesignRoom.CreateDesignRoom(Project.Current, viewModel.Room.Uid, viewModelIndex);
                    }
                }

            }

            /// <summary>
            /// 行後挿入
            /// </summary>
            /// <param name="row">行</param>
            /// <param name="rowCount">挿入数</param>
            public void InsertBelowExecuted(int row, int rowCount)
            {
                // Same 10-slot limit per room as the insert-above path. When a room is full,
                // iterations are skipped silently.
                for (int i = 0; i < rowCount; i++)
                {
                    VDesign viewModel = GetRowItem(row);

                    //最大で10個までであれば追加できる
                    //室に所属しているのでルール上ににおさめる

                    if (Project.Current.VContainer.DesignRooms.Count(item => item.RoomUid == viewModel.Room.Uid) < 10)
                    {
                        // The insert position is the slot after the clicked one. Example: indexes
                        // 0,1,2 with an insert below Index 1 shift the old 2 to 3, and the new
                        // slot takes 2.
                        int viewModelIndex = viewModel.DesignRoom.Index + 1;
                        var indexOverRowCntItems = Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == viewModel.Room.Uid && item.Index >= viewModelIndex);
                        foreach (var item in indexOverRowCntItems)
                        {
                            item.Index++;
                        }
                        VDesignRoom.CreateDesignRoom(Project.Current, viewModel.Room.Uid, viewModelIndex);
                    }
                }
            }

            /// <summary>
            /// 行削除
            /// </summary>
            /// <param name="row">行</param>
            public void DeleteRowExecuted(int row)
            {
                // Affiliated rows remove only their design-room slot. The system it referenced is
                // not removed by this path. Unaffiliated rows remove their system through
                // VContainer.RemoveVSystem.
                VContainer vc = Project.Current.VContainer;
                var viewModel = GetRowItem(row);
                if (viewModel != null)
                {
                    //指定行のデータが室に所属するなら（機器が設定されている、していないかにかかわらず指定してあるから消す）
                    if (viewModel.IsAffiliation)
                    {
                        vc.DesignRooms.Remove(viewModel.DesignRoom);
                        // The remaining slots of the room are renumbered 0..n-1 in their old
                        // order, so IsFirstIndex and the insert shifts keep working. Example:
                        // removing Index 1 from 0,1,2 leaves 0,2, which becomes 0,1.
                        int newIndex = 0;
                        var roomSortIndex = vc.DesignRooms.Where(item => item.RoomUid == viewModel.Room.Uid).OrderBy(item => item.Index);
                        foreach(var item in roomSortIndex){
                            item.Index = newIndex;
                            newIndex++;
                        }
                    }
                    else
                    {
                        //機器も消す
                        VContainer.RemoveVSystem(Project.Current, viewModel.System);
                    }
                }
            }

            /// <summary>
            /// クリア
            /// </summary>
            /// <param name="row">行</param>
            public void ClearRowExecuted(int row)
            {
                VDesign viewModel = GetRowItem(row);
                if (viewModel != null)
                {
                    // Clearing only unassigns the system from the slot. The row and the system
                    // object both remain. The row must have a design room.
                    viewModel.DesignRoom.VSystemUid = null;
                }
            }

            /// <summary>
            /// 列の表示状態を取得
            /// </summary>
            /// <param name="col">列</param>
            /// <returns>非表示の場合はfalse、表示の場合はtrue</returns>
            public bool GetColumnsIsVisible(int col)
            {
                // Delegates to VDesignGridColumnVisibility, which returns true for every column.
                return columnVisivility.IsVisible(col);
            }

            /// <summary>
            /// 列に応じてカーソル位置を移動
            /// </summary>
            public void MoveCursor()
            {
                // If the active column is hidden, the cursor moves left to the nearest visible
                // column. If none is found, it stays where it was. With the current visibility,
                // the method returns at once.
                int col = ActiveColumn;
                if (GetColumnsIsVisible(col))
                {
                    return;
                }
                for (int index = col; index >= 0; index--)
                {
                    if (GetColumnsIsVisible(index))
                    {
                        col = index;
                        break;
                    }
                }
                ActiveColumn = col;
            }

            /// <summary>
            /// 値を設定できるかどうかを確認
            /// </summary>
            /// <param name="row">行</param>
            /// <param name="col">列</param>
            /// <param name="value">設定する値</param>
            /// <returns>行データが取得できない場合はTrue、row,colが機器番号列の場合は室に紐づいている場合は機器番号をチェック</returns>
            public override bool CanSetItemValue(int row, int col, object value)
            {
                //行データがない場合はチェックをスキップ
                var viewModel = GetRowItem(row);
                // Only one rule is checked: duplicate equipment numbers in the 機器番号 column of a
                // row that has both a design room and a system. Missing rows and rows with no room
                // pass every value.
                if (viewModel == null)
                {
                    return true;
                }

                //室がない場合はチェックしない
                var roomUid = viewModel.Room?.Uid;
                if (roomUid == null)
                {
                    return true;
                }

                //機器番号の列で設計室と機器がある場合
                if (col == (int)VDesignCols.機器番号 && viewModel.DesignRoom != null && viewModel.System != null)
                {
                    //同じ室の別の行に同じ機種・同じ機器番号の機器があれば重複
                    if (rowItemList.Count(item => item.DesignRoom != null && item.System != null && (item.DesignRoom.RoomUid == roomUid && item.DesignRoom.Index != viewModel.DesignRoom.Index && item.System.AppType == viewModel.System.AppType && item.System.AppNumber == ConvertUtilities.ConvertToString(value))) > 0)
                    {
                        // A value is rejected when another cached row of the same room, with a
                        // different slot Index, has the same AppType and an AppNumber equal to the
                        // value converted to a string. Example: slot 0 holds 排気ファン "EF-1", and
                        // setting slot 1's 排気ファン to "EF-1" shows this warning and returns false.
                        ShowAppNumberError();
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// 機器番号エラー
            /// </summary>
            public void ShowAppNumberError()
            {
                vm.ShowMessage("室に対して同じ機器番号が設定できません。", "換気機器設計");
            }

            /// <summary>
            /// 再描画
            /// </summary>
            public override void Redraw()
            {
                // Every redraw also runs vm.Update, which clears the room and floor caches and
                // updates both grids, so the totals follow any edit in this grid.
                base.Redraw();
                vm.Update();
            }

            /// <summary>
            /// 行再描画
            /// </summary>
            public override void RedrawRow()
            {
                // Row redraws go through the same full Update as Redraw.
                base.RedrawRow();
                vm.Update();
            }

            /// <summary>
            /// 初期化
            /// </summary>

            protected override void InitDic()
            {
                // hit is passed only for the 台数 column, as an extra argument to GridValueColInfo.
                int hit = 1;

                //行項目の名称、表示形式の情報を設定
                var d = GridColInfo.Dictionary;
                var t = typeof(VDesign);
                // Each column index is bound to the VDesign property named by nameof, so renaming
                // a property keeps the binding valid.
                d.Add((int)VDesignCols.階, new GridValueColInfo(nameof(VDesign.FloorName), t));
                d.Add((int)VDesignCols.室番号, new GridValueColInfo(nameof(VDesign.RoomNumber), t));
                d.Add((int)VDesignCols.室名, new GridValueColInfo(nameof(VDesign.Name), t));
                d.Add((int)VDesignCols.空調区分, new GridValueColInfo(nameof(VDesign.AirConditionClassification), t));
                d.Add((int)VDesignCols.換気方式, new GridValueColInfo(nameof(VDesign.VentilationType), t));
                // In .NET custom numeric format syntax, "###,###,##0" groups thousands and keeps
                // one digit for zero. For example, 12345 is written as 12,345, and 0 is written as
                // 0.
                d.Add((int)VDesignCols.設計換気量, new GridValueColInfo(nameof(VDesign.DesigningVentilationVolume), t, "###,###,##0"));
                d.Add((int)VDesignCols.設計機種, new GridValueColInfo(nameof(VDesign.AppType), t));
                d.Add((int)VDesignCols.機器番号, new GridValueColInfo(nameof(VDesign.AppNumber), t));
                d.Add((int)VDesignCols.台数, new GridValueColInfo(nameof(VDesign.Count), t, "#0", hit));
                d.Add((int)VDesignCols.同一機器, new GridValueColInfo(nameof(VDesign.IsSameApp), t));
                d.Add((int)VDesignCols.設計給気風量直接入力, new GridValueColInfo(nameof(VDesign.IsSupplyAirVolumeInput), t));
                d.Add((int)VDesignCols.設計給気風量, new GridValueColInfo(nameof(VDesign.SupplyAirVolume), t, "###,###,##0"));
                d.Add((int)VDesignCols.設計給気合計風量, new GridValueColInfo(nameof(VDesign.TotalSupplyAirVolume), t, "###,###,##0"));
                d.Add((int)VDesignCols.設計排気風量直接入力, new GridValueColInfo(nameof(VDesign.IsExhaustAirVolumeInput), t));
                d.Add((int)VDesignCols.設計排気風量, new GridValueColInfo(nameof(VDesign.ExhaustAirVolume), t, "###,###,##0"));
                d.Add((int)VDesignCols.設計排気合計風量, new GridValueColInfo(nameof(VDesign.TotalExhaustAirVolume), t, "###,###,##0"));
            }

            /// <summary>
            /// 設計機種リストを取得する
            /// </summary>
            /// <param name="row">row</param>
            /// <returns>室の換気方式が未設定の場合は、すべての換気方式を、室の換気方式が未設定以外の場合は、換気方式で使用できる設計機種のみを返却する</returns>
            public IList<NameValuePair<VSystem.VAppTypes>> GetVAppTypeList(int row)
            {
                // The default is the full type list. It is kept for rooms with other ventilation
                // types, for rows with no room, and for missing rows.
                List<NameValuePair<VSystem.VAppTypes>> appTypeList = new()
                {
                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.None.DisplayName(), VSystem.VAppTypes.None),
                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.給気ファン.DisplayName(), VSystem.VAppTypes.給気ファン),
                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.排気ファン.DisplayName(), VSystem.VAppTypes.排気ファン),
                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.給排同時ファン.DisplayName(), VSystem.VAppTypes.給排同時ファン),
                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.外気処理機.DisplayName(), VSystem.VAppTypes.外気処理機),
                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.外気処理機RA.DisplayName(), VSystem.VAppTypes.外気処理機RA),
                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.全熱交換器.DisplayName(), VSystem.VAppTypes.全熱交換器),
                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.顕熱交換器.DisplayName(), VSystem.VAppTypes.顕熱交換器),
                };

                var viewModel = GetRowItem(row);
                if (viewModel != null)
                {
                    // 二種 allows only supply fans and outdoor-air units. 三種 allows only exhaust
                    // fans. 自然換気 allows only None. Each list still includes None, so an assignment
                    // can be removed.
                    if (viewModel.Room?.Ventilation != null)
                    {
                        switch (viewModel.Room.Ventilation.VentilationType)
                        {
                            case ModelConstants.VentilationTypes.二種:
                                appTypeList = new List<NameValuePair<VSystem.VAppTypes>>()
                                {
                                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.None.DisplayName(), VSystem.VAppTypes.None),
                                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.給気ファン.DisplayName(), VSystem.VAppTypes.給気ファン),
                                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.外気処理機.DisplayName(), VSystem.VAppTypes.外気処理機),
                                };
                                break;
                            case ModelConstants.VentilationTypes.三種:
                                appTypeList = new List<NameValuePair<VSystem.VAppTypes>>()
                                {
                                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.None.DisplayName(), VSystem.VAppTypes.None),
                                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.排気ファン.DisplayName(), VSystem.VAppTypes.排気ファン),
                                };
                                break;
                            case ModelConstants.VentilationTypes.自然換気:
                                appTypeList = new List<NameValuePair<VSystem.VAppTypes>>()
                                {
                                    new NameValuePair<VSystem.VAppTypes>(VSystem.VAppTypes.None.DisplayName(), VSystem.VAppTypes.None),
                                };
                                break;
                            default:
                                break;
                        }
                    }
                    // The row's current type is looked up by display name and appended if the
                    // filtered list lacks it, so the combo can still show it. Example: a 三種 room
                    // whose row holds 給気ファン gets None, 排気ファン, 給気ファン.
                    var appType = vm.VAppTypeList.FirstOrDefault(item => item.Name == viewModel.AppType);
                    if (appType != null)
                    {
                        if (!appTypeList.Any(item => item.Value == appType.Value))
                        {
                            appTypeList.Add(appType);
                        }
                    }
                }
                return appTypeList;
            }
        }

        /// 【機器一覧グリッドの列表示】
        public class VDesignGridColumnVisibility : IColumnVisibility
        {
            private readonly VDesignViewModel vm;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="vm">設計用のViewModel</param>
            public VDesignGridColumnVisibility(VDesignViewModel vm)
            {
                this.vm = vm;
            }

            /// <summary>
            /// Every column is reported visible, so MoveCursor never changes the active column.
            /// </summary>
            public bool IsVisible(int col)
            {
                return true;
            }
        }

        /// 【機器一覧グリッドのビュー】
        public class VDesignGridCellView : ICellView
        {
            private readonly VDesignViewModel vm;
            private readonly VDesignGrid viewModelGrid;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="viewModelGrid">親のグリッド</param>
            /// <param name="vm">親のViewModel</param>
            public VDesignGridCellView(VDesignGrid viewModelGrid, VDesignViewModel vm)
            {
                this.vm = vm;
                this.viewModelGrid = viewModelGrid;
            }


            /// <summary>
            /// Returning true locks the cell. Apart from the plugin path, the method returns true
            /// or null, and null is also returned for a missing row.
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                bool? isLocked = false;
                object[] args = new object[] { this, row, col, isLocked };
                // The plugin hook gets the args array, and when it reports false its element 3 is
                // returned as the result. The local isLocked is boxed into that array, so a plugin
                // can only change the result through args[3].
                if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), args))
                {
                    return (bool)args[3];
                }

                var viewModel = viewModelGrid.GetRowItem(row);
                if (viewModel == null)
                {
                    //行の中のデータが取得できないのでスルー
                    return null;
                }
                // Despite its name, isTargetRoom is true when per-system values should be locked
                // on this row: when there is no system, or when a shared same-app system targets
                // another room. Example: a shared system targeting room A, shown on room B's row,
                // locks 台数 on B.
                bool isTargetRoom = false;
                if (viewModel.System == null)
                {
                    //機器が設定されていないので対象室ではない
                    isTargetRoom = true;
                }
                else if (viewModel.IsSameApp)
                {
                    // 同一機器の場合、対象室にチェック
                    isTargetRoom = viewModel.Room?.Uid != viewModel.System.TargetRoomUid;
                }
                //共通の編集不可項目
                if ((col >= (int)VDesignGrid.VDesignCols.階 && col <= (int)VDesignGrid.VDesignCols.設計換気量) || (col == (int)VDesignGrid.VDesignCols.設計給気合計風量 || col == (int)VDesignGrid.VDesignCols.設計排気合計風量))
                {
                    // Room-level columns and the two computed total columns are read-only for
                    // every row. This check runs before any System access.
                    return true;
                }

                //所属なしの場合は設計機種・同一機器を編集不可
                if(viewModel.IsAffiliation == false)
                {
                    // Unaffiliated rows come from the unattached-systems loop, so their type and
                    // shared flag cannot be changed here.
                    if (col == (int)VDesignGrid.VDesignCols.設計機種 || col == (int)VDesignGrid.VDesignCols.同一機器)
                    {
                        return true;
                    }

                }
                

                //機器情報が設定されていないか、給排区分が未設定の場合は機器番号以降を編集不可。
                if (viewModel.System == null || viewModel.System.AirSectionType == ModelConstants.VSystemAirSectionTypes.None)
                {
                    // Returning early here for rows with no system guarantees that the column
                    // checks below, which read viewModel.System, run only when System is non-null.
                    if (col >= (int)VDesignGrid.VDesignCols.機器番号 && col <= (int)VDesignGrid.VDesignCols.設計排気合計風量)
                    {
                        return true;
                    }
                }

                //台数・給気直接入力・給気風量・排気直接入力・排気風量の編集可否
                if (col == (int)VDesignGrid.VDesignCols.台数)
                {
                    // The count is editable only when isTargetRoom is false, so a shared system's
                    // count is edited on its target room's row only.
                    return isTargetRoom;
                }
                else if (col == (int)VDesignGrid.VDesignCols.設計給気風量直接入力)
                {
                    // Exhaust-only systems have no supply side, so the supply direct-input flag is
                    // locked.
                    if (isTargetRoom || viewModel.System.AirSectionType == ModelConstants.VSystemAirSectionTypes.排気)
                    {
                        return true;
                    }
                }
                else if (col == (int)VDesignGrid.VDesignCols.設計給気風量)
                {
                    // The supply volume also stays locked until direct input is switched on for
                    // the system.
                    if (isTargetRoom || viewModel.System.AirSectionType == ModelConstants.VSystemAirSectionTypes.排気 || !viewModel.System.IsSupplyAirVolumeInput)
                    {
                        return true;
                    }
                }
                else if (col == (int)VDesignGrid.VDesignCols.設計排気風量直接入力)
                {
                    // Supply-only systems have no exhaust side, so the exhaust direct-input flag
                    // is locked.
                    if (isTargetRoom || viewModel.System.AirSectionType == ModelConstants.VSystemAirSectionTypes.給気)
                    {
                        return true;
                    }
                }
                else if (col == (int)VDesignGrid.VDesignCols.設計排気風量)
                {
                    // The exhaust volume also stays locked until exhaust direct input is switched
                    // on.
                    if (isTargetRoom || viewModel.System.AirSectionType == ModelConstants.VSystemAirSectionTypes.給気 || !viewModel.System.IsExhaustAirVolumeInput)
                    {
                        return true;
                    }
                }
                // Any cell not matched above, such as 設計機種 on an affiliated row, gets null rather
                // than false.
                return null;

            }

            public bool IsValueVisible(int row, int col)
            {
                // Values are hidden only when the row cannot be fetched.
                var viewModel = viewModelGrid.GetRowItem(row);
                if (viewModel == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 【詳細一覧単機種の内容 】
        /// </summary>
        [DataContract]
        public class VDesign
        {
            /// <summary>
            /// Each row object wraps references to a room, a design-room slot and a system taken
            /// from the project. Its setters change those model objects directly.
            /// </summary>
            private readonly VDesignViewModel vm;
            private bool isAffiliation;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="vm">親のViewModel</param>
            /// <param name="room">室オブジェクト</param>
            /// <param name="designRoom">設計室オブジェクト</param>
            /// <param name="system">機器オブジェクト</param>
            public VDesign(VDesignViewModel vm, Room room, VDesignRoom designRoom, VSystem system)
            {
                // Both the constructor and the public IsAffiliation setter write this flag. Rows
                // built by RowItems have it true exactly when a design room was given.
                this.vm = vm;
                Room = room;
                DesignRoom = designRoom;
                System = system;
                //設計室があれば室に所属している
                IsAffiliation = designRoom != null;
            }

            /// <summary>
            /// 室の先頭行で所属しているならtrue。
            /// </summary>
            public bool IsFirstIndex
            {
                get
                {
                    // Room-level columns are filled only on a room's Index-0 affiliated row, so
                    // room data appears once at the top of each room's block of slots.
                    return DesignRoom?.Index == 0 && IsAffiliation;
                }
            }


            /// <summary>
            /// 機器の対象室か所属なしならTrue
            /// </summary>
            private bool IsTargetRoomOrNode
            {
                // True for unaffiliated rows, or when this row's room is the system's target room.
                // Rows built by RowItems with IsAffiliation false always have a system, so the
                // getters below can read System when this is true.
                get
                {
                    //機器の対象室がこの室の場合か所属なしの場合
                    return (System != null && System.TargetRoomUid == Room?.Uid) || !IsAffiliation;
                }
            }

            /// <summary>
            /// 室に所属しているか
            /// </summary>
            public bool IsAffiliation
            {
                get => isAffiliation;
                set => isAffiliation = value;
            }

            /// <summary>
            /// 室データ
            /// </summary>
            public Room Room { get; }

            /// <summary>
            /// 設計室データ
            /// </summary>
            public VDesignRoom DesignRoom { get; }

            /// <summary>
            /// 機器データ
            /// </summary>
            [DataMember]
            public VSystem System { get; set; }

            /// <summary>
            /// 階
            /// </summary>
            public string FloorName
            {
                get
                {
                    // Rows after the first slot of a room return null, leaving the floor cell
                    // blank.
                    if (IsFirstIndex == false)
                    {
                        return null;
                    }
                    return Room?.Floor?.Name;
                }
            }

            /// <summary>
            /// 室番号
            /// </summary>
            public string RoomNumber
            {
                get
                {
                    if (IsFirstIndex == false)
                    {
                        return null;
                    }
                    return Room?.Number;
                }
            }

            /// <summary>
            /// 室名
            /// </summary>
            public string Name
            {
                get
                {
                    if (IsFirstIndex == false)
                    {
                        return null;
                    }
                    return Room?.Name;
                }
            }

            /// <summary>
            /// 空調区分
            /// </summary>
            public string AirConditionClassification
            {
                get
                {
                    if (IsFirstIndex == false)
                    {
                        return null;
                    }
                    // Any value other than true, including a null room or a null flag, is shown as
                    // "非空調".
                    return Room?.IsAirCondition != true ? "非空調" : "空調";
                }
            }

            /// <summary>
            /// 換気方式
            /// </summary>
            public string VentilationType
            {
                get
                {
                    if (IsFirstIndex == false)
                    {
                        return null;
                    }
                    // Only the four listed ventilation types get a display name. Any other value,
                    // and a null Ventilation, give null. Room itself is read without a null check,
                    // since first-index rows always carry a room.
                    switch (Room.Ventilation?.VentilationType)
                    {
                        case ModelConstants.VentilationTypes.一種:
                        case ModelConstants.VentilationTypes.二種:
                        case ModelConstants.VentilationTypes.三種:
                        case ModelConstants.VentilationTypes.自然換気:
                            return Room.Ventilation.VentilationType.DisplayName();
                        default:
                            return null;
                    }
                }
            }

            /// <summary>
            /// 室設計換気量
            /// </summary>
            public decimal? DesigningVentilationVolume
            {
                get
                {
                    if (IsFirstIndex == false)
                    {
                        return null;
                    }
                    // Null for non-first rows and for a missing room or ventilation record.
                    return Room?.Ventilation?.DesigningVentilationVolume;
                }
            }

            /// <summary>
            /// 機器
            /// </summary>
            [GridComboBoxCloseConfirm]
            public string AppType
            {
                get
                {
                    // A row with no system shows None's display name, so the combo always has
                    // text.
                    return System?.AppType.DisplayName() ?? VSystem.VAppTypes.None.DisplayName();
                }
                set
                {
                    // Changes are ignored for unaffiliated rows, matching the 設計機種 lock in
                    // IsLocked.
                    if (IsAffiliation)
                    {
                        //入力された値をDisplayNameから値を逆算
                        VSystem.VAppTypes VAppType = VSystem.VAppTypes.None;
                        // The combo delivers a display name, so it is mapped back to the enum
                        // through the view model's list. An unknown name falls back to None.
                        var item = vm.VAppTypeList.FirstOrDefault(item => item.Name == value);
                        if (item != null)
                        {
                            VAppType = item.Value;
                        }
                        //変更できない場合は機種なしとする
                        if (VSystem.IsChangeAppType(Room, VAppType) == false)
                        {
                            // When VSystem.IsChangeAppType rejects the type for this room, the
                            // choice becomes None, so the slot is unassigned.
                            VAppType = VSystem.VAppTypes.None;
                        }


                        //機種所属なし。機器割り当て解除
                        if (VAppType == VSystem.VAppTypes.None)
                        {
                            // Choosing None only detaches the slot. The previous system object
                            // stays in the container.
                            DesignRoom.VSystemUid = null;
                            return;
                        }

                        //機器がないか、他の室と共有している同一機器の場合は新規作成
                        if (System == null || (IsSameApp && Project.Current.VContainer.DesignRooms.Count(item => item.VSystemUid == System.Uid) > 1))
                        {
                            // A new system is made when the slot has none, or when it shares a
                            // same-app system with more than one slot, so retyping one room does
                            // not change the shared system seen by the others.
                            System = VSystem.CreateVSystem(Project.Current, Room.Uid, VAppType);
                        }
                        else
                        {
                            //既存の値変更
                            System.AppType = VAppType;
                        }
                        //機種選択した機器の連番をチェックして機器番号に利用
                        System.AppNumber = VSystem.GetNewAppNumber(Project.Current, System.AppType, Room?.Floor.Name, System.AppNumber);
                        // The number is recomputed after the type is set, from the new type, the
                        // room's floor name and the current number. The slot is then pointed at
                        // the system, which may be new.
                        DesignRoom.VSystemUid = System.Uid;
                    }
                }
            }

            /// <summary>
            /// 機器番号
            /// </summary>
            public string AppNumber
            {
                get
                {
                    // Null when the row has no system.
                    return System?.AppNumber;
                }
                // System must be non-null here. IsLocked locks this column for rows with no system
                // or no air-section type. The earlier CanSetItemValue check rejects numbers
                // already used in the same room.
                set
                {
                    // 機器番号の値が現在値と異なる場合
                    if (System.AppNumber != value)
                    {
                        // 機器番号が未入力の場合
                        if (string.IsNullOrWhiteSpace(value))
                        {
                            // A blank number is stored and the slot is detached from the system,
                            // so the row stops showing equipment.
                            System.AppNumber = value;
                            if (DesignRoom != null)
                            {
                                //未入力時に解除
                                DesignRoom.VSystemUid = null;
                            }
                        }
                        else
                        {
                            // 所属行の場合
                            if (IsAffiliation)
                            {
                                VContainer vc = Project.Current.VContainer;
                                // The row's system is looked up again by Uid in the container. If
                                // it is not found, the new number is not applied.
                                VSystem system = vc.Systems.TryItem(System.Uid);
                                // Searches every system for a shared same-app system of the same
                                // type that already uses the new number.
                                if (system != null)
                                {
                                    //機器タイプ・機器番号が同じで同一機器の機器を探す
                                    VSystem hit = vc.Systems.FirstOrDefault(item => item.AppType == System.AppType && item.AppNumber == value && item.IsSameApp);
                                    // 機器番号が存在しない場合
                                    if (hit == null)
                                    {
                                        // 同一機器の場合
                                        if (system.IsSameApp)
                                        {
                                            //台数を引き継いだ新しい機器を作る
                                            System = VSystem.CreateVSystem(Project.Current, Room.Uid, system.AppType);
                                            // A same-app system given a new, unused number is
                                            // split off: a fresh system for this room copies only
                                            // the type (through CreateVSystem) and the count, and
                                            // the slot is re-pointed to it.
                                            System.Count = system.Count;
                                            DesignRoom.VSystemUid = System.Uid;

                                        }
                                        // Applies the number either to the fresh system or, for a
                                        // non-shared system, to the existing one.
                                        System.AppNumber = value;
                                    }
                                    // 機器番号が存在する場合
                                    else
                                    {
                                        // When a shared system already has this number, the slot
                                        // joins it instead of renumbering its own system.
                                        DesignRoom.VSystemUid = hit.Uid;
                                    }
                                }
                            }
                            // 所属がない場合
                            else
                            {
                                // Unaffiliated rows have no slot to re-point, so the number is
                                // written straight to the system.
                                System.AppNumber = value;
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// 台数
            /// </summary>
            public decimal? Count
            {
                get
                {
                    decimal? count = null;
                    // The count is shown only on the target room's row or an unaffiliated row, so
                    // a shared system's count appears once.
                    if (IsTargetRoomOrNode)
                    {
                        count = System.Count;
                    }
                    return count;
                }
                set
                {
                    value = value.ToDecimal();
                    // Non-positive input is clamped. Example: entering 0 or -3 stores 1.
                    if (value <= 0)
                    {
                        // 0以下の場合は1をセットする
                        value = 1;
                    }
                    // Writes to the system only when the count changes.
                    if (System.Count != value)
                    {
                        System.Count = value.Value;
                    }
                }
            }

            /// <summary>
            /// 同一機器
            /// </summary>
            public bool IsSameApp
            {
                get
                {
                    // False for rows without a system.
                    return System != null && System.IsSameApp;
                }
                set
                {
                    // Acts only on an actual change of an affiliated row. Unaffiliated rows ignore
                    // the edit, matching their IsLocked rule.
                    if (System.IsSameApp != value)
                    {
                        if (IsAffiliation)
                        {
                            VContainer vc = Project.Current.VContainer;

                            if (value)
                            {
                                // Every system with the same type and number as this row is a
                                // candidate for merging into one shared system.
                                IEnumerable<VSystem> viewModelsIfAppType = vc.Systems.Where(item => item.AppType == System.AppType && item.AppNumber == AppNumber);
                                if (viewModelsIfAppType.Count() > 1)
                                {
                                    // Slots that reference those systems, in
                                    // GetRoomSortDesignRooms order. The first slot's system
                                    // survives as the shared one.
                                    var designRoomList = VDesignRoom.GetRoomSortDesignRooms(Project.Current).Join(viewModelsIfAppType, designRoom => designRoom.VSystemUid, system => system.Uid, (designRoom, system) => designRoom).ToList();
                                    for (int i = 0; i < designRoomList.Count; i++)
                                    {
                                        if (i == 0)
                                        {
                                            VSystem system = vc.Systems.TryItem(designRoomList[0].VSystemUid.GetValueOrDefault());
                                            if (system != null)
                                            {
                                                // The surviving system is targeted at this row's
                                                // room, not at the room of the first slot. Example:
                                                // rooms A and B each have 排気ファン "EF-1"; turning the
                                                // flag on in B keeps A's system, targets it at B,
                                                // and re-points B's slot to it.
                                                system.TargetRoomUid = Room.Uid;
                                                system.IsSameApp = value;
                                            }
                                        }
                                        else
                                        {
                                            // Every later slot is re-pointed to the surviving
                                            // system. Their former systems are left in the
                                            // container.
                                            designRoomList[i].VSystemUid = designRoomList[0].VSystemUid;
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no other system to merge, this row's own system becomes
                                    // shared and is targeted at this room.
                                    System.TargetRoomUid = Room.Uid;
                                    System.IsSameApp = value;
                                }
                            }
                            else
                            {
                                // Turning the flag off finds every slot, in room-sort order, that
                                // references this system.
                                List<VDesignRoom> designRoomList = VDesignRoom.GetRoomSortDesignRooms(Project.Current).Where(item => item.VSystemUid == System.Uid).ToList();
                                if (designRoomList.Count > 1)
                                {
                                    VSystem sys = vc.Systems.TryItem(designRoomList[0].VSystemUid.GetValueOrDefault());
                                    if (sys != null)
                                    {
                                        for (int i = 0; i < designRoomList.Count; i++)
                                        {
                                            if (i == 0)
                                            {
                                                // The first slot keeps the original system, now no
                                                // longer shared.
                                                sys.IsSameApp = value;
                                            }
                                            else
                                            {
                                                // Each later slot gets a new system of the same type
                                                // with the same number. Only AppType and AppNumber
                                                // are copied, so three sharing rooms end with the
                                                // original system plus two new ones.
                                                VSystem newViewModel = VSystem.CreateVSystem(Project.Current, designRoomList[i].RoomUid, sys.AppType);
                                                newViewModel.AppNumber = sys.AppNumber;
                                                designRoomList[i].VSystemUid = newViewModel.Uid;
                                                continue;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A system used by only one slot just has its flag cleared.
                                    System.IsSameApp = value;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// 設計給気風量直接入力
            /// </summary>
            public bool IsSupplyAirVolumeInput
            {
                get
                {
                    // Rows that are not the target room's row show false, so a shared system's
                    // flag is shown once. The setter below does not repeat this check, and relies
                    // on IsLocked.
                    bool isSupplyAirVolumeInput = false;
                    if (IsTargetRoomOrNode)
                    {
                        isSupplyAirVolumeInput = System.IsSupplyAirVolumeInput;
                    }
                    return isSupplyAirVolumeInput;
                }
                set
                {
                    if (System.IsSupplyAirVolumeInput != value)
                    {
                        System.IsSupplyAirVolumeInput = value;
                    }
                }
            }

            /// <summary>
            /// 設計給気風量
            /// </summary>
            public decimal? SupplyAirVolume
            {
                get
                {
                    // Null on non-target rows, for the same single-display rule as Count.
                    decimal? supplyAirVolume = null;
                    if (IsTargetRoomOrNode)
                    {
                        supplyAirVolume = System.SupplyAirVolume;
                    }
                    return supplyAirVolume;
                }
                set
                {
                    // Writes straight to the system, and only when the value differs.
                    if (System.SupplyAirVolume != value)
                    {
                        System.SupplyAirVolume = value;
                    }
                }
            }

            /// <summary>
            /// 設計給気合計風量
            /// </summary>
            public decimal? TotalSupplyAirVolume
            {
                get
                {
                    // The system's total is exposed only where the supply volume itself is shown.
                    // The totals grid therefore adds a shared system's total once, through its
                    // target-room row.
                    if (IsTargetRoomOrNode && SupplyAirVolume != null)
                    {
                        return System.TotalSupplyAirVolume;
                    }
                    return null;
                }
            }

            /// <summary>
            /// 設計排気風量直接入力
            /// </summary>
            public bool IsExhaustAirVolumeInput
            {
                get
                {
                    // Same single-display rule as the supply flag. Non-target rows show false.
                    bool isExhaustAirVolumeInput = false;
                    if (IsTargetRoomOrNode)
                    {
                        isExhaustAirVolumeInput = System.IsExhaustAirVolumeInput;
                    }
                    return isExhaustAirVolumeInput;
                }
                set
                {
                    if (System.IsExhaustAirVolumeInput != value)
                    {
                        System.IsExhaustAirVolumeInput = value;
                    }
                }
            }

            /// <summary>
            /// 設計排気風量
            /// </summary>
            public decimal? ExhaustAirVolume
            {
                get
                {
                    decimal? exhaustAirVolume = null;
                    if (IsTargetRoomOrNode)
                    {
                        exhaustAirVolume = System.ExhaustAirVolume;
                    }
                    return exhaustAirVolume;
                }
                set
                {
                    if (System.ExhaustAirVolume != value)
                    {
                        System.ExhaustAirVolume = value;
                    }
                }
            }

            /// <summary>
            /// 設計排気合計風量
            /// </summary>
            public decimal? TotalExhaustAirVolume
            {
                get
                {
                    // Mirrors the supply total: null unless this row shows the system's exhaust
                    // volume.
                    if (IsTargetRoomOrNode && ExhaustAirVolume != null)
                    {
                        return System.TotalExhaustAirVolume;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 【合計一覧グリッド】
        /// </summary>
        public class VDesignTotalGrid : AbstractGrid<VDesignTotal>
        {
            /// <summary>
            /// 総風量データグリッドCols列
            /// </summary>
            public enum VDesignTotalCols
            {
                総給気量,
                総排気量,
                差分,
            }

            private readonly VDesignViewModel vm;
            private readonly IColumnVisibility columnVisivility;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="vm">設計用のViewModel</param>
            public VDesignTotalGrid(VDesignViewModel vm)
            {
                this.vm = vm;
                CellView = new VDesignTotalGridCellView(this);
                columnVisivility = new VDesignTotalGridColumnVisibility();
            }

            /// <summary>
            /// 一覧に表示する項目要素
            /// </summary>
            public override IList<VDesignTotal> RowItems
            {
                get
                {
                    // Built once per reset of rowItemList, and always holds exactly one totals
                    // row.
                    if (rowItemList == null)
                    {
                        rowItemList = new List<VDesignTotal>();
                        // Sums start at 0m, so an empty item grid still yields a row of zeros.
                        VDesignTotal viewModel = new()
                        {
                            SupplyAirVolume = 0m,
                            ExhaustAirVolume = 0m
                        };

                        if (vm.ItemGrid.RowCount > 0)
                        {
                            // Only the rows of the current floor filter are summed, and null
                            // totals are skipped. Example: supply totals 300, null and 200 with
                            // one exhaust total of 250 give 500 and 250.
                            var itemGridRows = vm.ItemGrid.RowItems;
                            foreach (var item in itemGridRows)
                            {
                                if(item.TotalSupplyAirVolume != null)
                                {
                                    viewModel.SupplyAirVolume += item.TotalSupplyAirVolume.Value;
                                }
                                if(item.TotalExhaustAirVolume != null)
                                {
                                    viewModel.ExhaustAirVolume += item.TotalExhaustAirVolume.Value;
                                }


                            }
                        }
                        // The single row is added whether or not any item rows were summed.
                        rowItemList.Add(viewModel);
                    }
                    return rowItemList;
                }
            }

            /// <summary>
            /// 列の表示状態を取得
            /// </summary>
            /// <param name="col">列</param>
            /// <returns>非表示の場合はfalse、表示の場合はtrue</returns>
            public bool GetColumnsIsVisible(int col)
            {
                // Delegates to VDesignTotalGridColumnVisibility, which reports every column as
                // visible.
                return columnVisivility.IsVisible(col);
            }

            /// <summary>
            /// 列に応じてカーソル位置を移動
            /// </summary>
            public void MoveCursor()
            {
                // Same leftward search as the item grid's MoveCursor. With every column visible,
                // it returns immediately.
                int col = ActiveColumn;
                if (GetColumnsIsVisible(col))
                {
                    return;
                }
                for (int index = col; index >= 0; index--)
                {
                    if (GetColumnsIsVisible(index))
                    {
                        col = index;
                        break;
                    }
                }
                ActiveColumn = col;
            }

            /// <summary>
            /// 再描画
            /// </summary>
            public override void Redraw()
            {
                base.Redraw();

                // Unlike the item grid, a totals redraw only resets the view model's bindings. The
                // caches are not cleared.
                vm.OnBindReset();
            }

            /// <summary>
            /// 行再描画
            /// </summary>
            public override void RedrawRow()
            {
                base.RedrawRow();

                vm.OnBindReset();
            }

            /// <summary>
            /// 初期化
            /// </summary>
            protected override void InitDic()
            {
                //行項目の名称、表示形式の情報を設定
                var d = GridColInfo.Dictionary;

                var t = typeof(VDesignTotal);
                // The wider pattern adds another thousands group for building-wide sums. For
                // example, 1234567 is written as 1,234,567.
                d.Add((int)VDesignTotalCols.総給気量, new GridValueColInfo(nameof(VDesignTotal.SupplyAirVolume), t, "###,###,###,##0"));
                d.Add((int)VDesignTotalCols.総排気量, new GridValueColInfo(nameof(VDesignTotal.ExhaustAirVolume), t, "###,###,###,##0"));
                d.Add((int)VDesignTotalCols.差分, new GridValueColInfo(nameof(VDesignTotal.Difference), t, "###,###,###,##0"));
            }
        }
        /// 【合計一覧グリッドの列表示】
        public class VDesignTotalGridColumnVisibility : IColumnVisibility
        {
            /// <summary>
            /// The totals columns are never hidden.
            /// </summary>
            public bool IsVisible(int col)
            {
                return true;
            }
        }

        /// 【合計一覧グリッドのビュー】
        public class VDesignTotalGridCellView : ICellView
        {
            private readonly VDesignTotalGrid viewModelGrid;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="viewModelGrid">親のグリッド</param>
            public VDesignTotalGridCellView(VDesignTotalGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            public bool? IsLocked(int row, int col)
            {
                //列に応じて編集状態を取得
                var viewModel = viewModelGrid.GetRowItem(row);
                if (viewModel == null)
                {
                    return null;
                }
                // Every existing totals cell is locked. The sums are read-only and change only
                // when the totals rows are rebuilt.
                return true;
            }

            /// <summary>
            /// Values are hidden only when the single totals row cannot be fetched.
            /// </summary>
            public bool IsValueVisible(int row, int col)
            {
                var viewModel = viewModelGrid.GetRowItem(row);
                if (viewModel == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 【総風量データの内容】
        /// </summary>
        [DataContract]
        public class VDesignTotal
        {
            private decimal supplyAirVolume;
            private decimal exhaustAirVolume;


            /// <summary>
            /// The parameterless constructor is used with an object initializer that sets both sums
            /// to 0m.
            /// </summary>
            public VDesignTotal()
            {
            }

            /// <summary>
            /// 設計給気総風量
            /// </summary>
            public decimal SupplyAirVolume
            {
                get
                {
                    return supplyAirVolume;
                }
                set
                {
                    supplyAirVolume = value;
                }
            }

            /// <summary>
            /// 設計排気総風量
            /// </summary>
            public decimal ExhaustAirVolume
            {
                get
                {
                    return exhaustAirVolume;
                }
                set
                {
                    exhaustAirVolume = value;
                }
            }

            /// <summary>
            /// 差分
            /// </summary>
            public decimal Difference
            {
                get
                {
                    // Positive when supply exceeds exhaust. Example: supply 500 and exhaust 650
                    // give -150.
                    return SupplyAirVolume - ExhaustAirVolume;
                }
            }
        }
    }
}
