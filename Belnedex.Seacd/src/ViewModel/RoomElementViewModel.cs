/*
 * Drives the room input sheet. A view model owns one RoomElementGrid, whose rows wrap each Room of
 * the current project in a RoomElement, and each grid column number is mapped to one RoomElement
 * property by reflection. A cell edit first passes CanSetItemValue or CanClearItemValue, which may
 * prompt about ventilation systems, floors and indoor appliances. SetItemValue then creates a room
 * when an empty row gets input, and can remove a room whose checked columns are back to defaults.
 * RoomElement setters write into the Room and into the project's floor, AC system, zone and
 * appliance containers, so one edit can add a floor or create, move or tear down an AC zone. The
 * row list, the Row dictionary and the group list are caches that Update sets back to null, so
 * Update has to follow any change to rooms or their Rows before rows are looked up again.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// Owns one RoomElementGrid, the display mode it reads, and the drop-down lists that
    /// RoomElement setters check typed text against. The mode flags, the grid's column visibility
    /// and cursor movement all read showedColumnType, so changing the mode only needs
    /// UpdateColumnDiplay to repaint. IsVisibleRoomUsedColumn is static, so its value is shared by
    /// every instance of this view model rather than held per sheet.
    /// </summary>
    public class RoomElementViewModel : ViewModelBase
    {
        /// <summary>
        /// Cache behind RoomGroupList. RoomElement.RoomGroupName uses it both to show a room's
        /// group and to resolve a chosen label, so a stale cache makes rooms show and accept old
        /// group labels until it is cleared.
        /// </summary>
        private IList<NameValuePair<Guid?>> roomGroupList;
        /// <summary>
        /// Readonly and filled once in the constructor. It is exposed through LightingFormTypes,
        /// and RoomElement.LightingFormType accepts only the display names of the forms it holds,
        /// so adding a form to the sheet means adding it here.
        /// </summary>
        private readonly ModelConstants.LightingFormTypes[] lightingFormTypeListR03;
        /// <summary>
        /// The single active column mode. Each Is* property returns true only when this equals its
        /// own value, so exactly one of them reads true at a time, and
        /// RoomElementGridColumnVisibility decides every column from it.
        /// </summary>
        private ShowedColumnTypes showedColumnType;

        /// <summary>ビューが参照する列番号(RoomElementGrid.RoomColsの値)</summary>
        public static class ColumnIndex
        {
            /// <summary>
            /// Each constant is the RoomCols value cast to int, so these follow any renumbering of
            /// that enum. The grid methods that test literal column numbers such as 1, 9, 23, 39 or
            /// 40 would not follow, and must be kept in step by hand.
            /// </summary>
            public const int ColIsEnabled = (int)RoomElementGrid.RoomCols.室情報_使用状況;
            public const int ColFloor = (int)RoomElementGrid.RoomCols.室情報_階;
            public const int ColMultiAcSystem = (int)RoomElementGrid.RoomCols.室情報_諸元グループ;
            public const int ColVentilationType1 = (int)RoomElementGrid.RoomCols.換気情報_換気方式_1種;
            public const int ColVentilationType2 = (int)RoomElementGrid.RoomCols.換気情報_換気方式_2種;
            public const int ColVentilationType3 = (int)RoomElementGrid.RoomCols.換気情報_換気方式_3種;
            public const int ColVentilationTypeNone = (int)RoomElementGrid.RoomCols.換気情報_換気方式_方式なし;
            public const int ColSpecialVentilationDetail = (int)RoomElementGrid.RoomCols.換気情報_特殊換気_計算ボタン;
            public const int ColAcCalcType = (int)RoomElementGrid.RoomCols.空調情報_空調負荷区分;
            public const int ColAcSystemNo = (int)RoomElementGrid.RoomCols.空調情報_空調系統No;
            public const int ColIndoorConditionMaster = (int)RoomElementGrid.RoomCols.設計用屋内条件_参照室名;
            public const int ColRoomLightingMaster = (int)RoomElementGrid.RoomCols.照明負荷_参照室名;
            public const int ColLightingType = (int)RoomElementGrid.RoomCols.照明負荷_形式;
            public const int ColWorkPeoples = (int)RoomElementGrid.RoomCols.人体負荷_参照室名;
            public const int ColOtherInnerHeatMaster = (int)RoomElementGrid.RoomCols.内部発熱負荷_参照室名;
        }

        #region プロパティ

        /// <summary>すきま風負荷の列を表示するか。</summary>
        public bool IsDraftVisible
        {
            // Shows the draft-load columns only for projects whose StabroNumber is below 2021.
            get { return Project.IsCurrent && (int)Project.Current.BuildingInfo.StabroNumber < 2021; }
        }

        /// <summary>
        /// Set once in the constructor with this view model as its parent. The grid, its cell view,
        /// its column visibility and its row handlers all call back through that parent for the
        /// mode flags, the group list and messages.
        /// </summary>
        public RoomElementGrid RoomElementsGrid { get; private set; }

        #region プルダウン

        /// <summary>室相名称プルダウン</summary>
        public IList<NameValuePair<Guid?>> RoomGroupList
        {
            get
            {
                // Built once and cached. Update() sets it back to null so that group renames or
                // additions appear on the next read.
                if (roomGroupList == null)
                {
                    // Entry 0 is the "(なし)" choice with a null Uid, so choosing it clears the
                    // room's group.
                    var list = new List<NameValuePair<Guid?>> { new NameValuePair<Guid?>("(なし)", null) };
                    // Numbering starts at 1 because entry 0 is the none choice. Example: groups A
                    // and B become "[1] A" and "[2] B", each paired with its group's Uid as the
                    // value.
                    var index = 1;
                    foreach (var item in Project.Current.RoomGroupContainer.Items)
                    {
                        // The "[n] name" label is also the lookup key for RoomGroupName. Group
                        // order therefore decides each label, and reordering groups changes the
                        // name a room displays.
                        list.Add(new NameValuePair<Guid?>(string.Format("[{0}] {1}", index, item.Name), item.Uid));
                        index++;
                    }

                    roomGroupList = list;
                }

                return roomGroupList;
            }
        }

        /// <summary>空調負荷プルダウン</summary>
        public ModelConstants.AirConditionCalcTypes[] AirConditionCalcTypes { get; }

        /// <summary>照明形式プルダウン</summary>
        public ModelConstants.LightingFormTypes[] LightingFormTypes
        {
            get { return lightingFormTypeListR03; }
        }

        /// <summary>全てのVisibleプロパティ</summary>
        public static bool IsVisibleRoomUsedColumn { get; set; }

        #endregion

        /// <summary>すべての列</summary>
        public bool IsAll
        {
            get => showedColumnType == ShowedColumnTypes.すべての列;
            set
            {
                // Only true is acted on. These flags behave like a radio group, because the view
                // unchecks the others and those false sets must not reset the mode.
                if (value == true)
                {
                    showedColumnType = ShowedColumnTypes.すべての列;
                    // Raises the column-refresh signal after the mode field changes. The
                    // visibility helper reads the mode on each call, so no other state has to be
                    // updated for the new mode to take effect.
                    UpdateColumnDiplay();
                }
            }
        }

        /// <summary>室情報</summary>
        public bool IsRoom
        {
            get => showedColumnType == ShowedColumnTypes.室情報;
            set
            {
                if (value == true)
                {
                    showedColumnType = ShowedColumnTypes.室情報;
                    UpdateColumnDiplay();
                }
            }
        }

        /// <summary>換気情報</summary>
        public bool IsVentilation
        {
            get { return showedColumnType == ShowedColumnTypes.換気情報; }
            set
            {
                if (value == true)
                {
                    showedColumnType = ShowedColumnTypes.換気情報;
                    UpdateColumnDiplay();
                }
            }
        }

        /// <summary>空調情報</summary>
        public bool IsAirCondition
        {
            get { return showedColumnType == ShowedColumnTypes.空調情報; }
            set
            {
                if (value == true)
                {
                    showedColumnType = ShowedColumnTypes.空調情報;
                    UpdateColumnDiplay();
                }
            }
        }

        /// <summary>設計用屋内条件</summary>
        public bool IsIndoorConditon
        {
            get { return showedColumnType == ShowedColumnTypes.設計用屋内条件; }
            set
            {
                if (value == true)
                {
                    showedColumnType = ShowedColumnTypes.設計用屋内条件;
                    UpdateColumnDiplay();
                }
            }
        }

        /// <summary>照明負荷</summary>
        public bool IsLighting
        {
            get { return showedColumnType == ShowedColumnTypes.照明負荷; }
            set
            {
                if (value == true)
                {
                    showedColumnType = ShowedColumnTypes.照明負荷;
                    UpdateColumnDiplay();
                }
            }
        }

        /// <summary>人体負荷</summary>
        public bool IsHuman
        {
            get { return showedColumnType == ShowedColumnTypes.人体負荷; }
            set
            {
                if (value == true)
                {
                    showedColumnType = ShowedColumnTypes.人体負荷;
                    UpdateColumnDiplay();
                }
            }
        }

        /// <summary>その他の内部発熱負荷</summary>
        public bool IsOtherInnerHeat
        {
            get { return showedColumnType == ShowedColumnTypes.その他の内部発熱負荷; }
            set
            {
                if (value == true)
                {
                    showedColumnType = ShowedColumnTypes.その他の内部発熱負荷;
                    UpdateColumnDiplay();
                }
            }
        }

        /// <summary>すきま風負荷</summary>
        public bool IsDraft
        {
            get { return showedColumnType == ShowedColumnTypes.すきま風負荷; }
            set
            {
                if (value == true)
                {
                    showedColumnType = ShowedColumnTypes.すきま風負荷;
                    UpdateColumnDiplay();
                }
            }
        }

        /// <summary>特殊換気量詳細入力を表示するコマンド</summary>
        public ICommand SpecialVentilationDetailView { get; private set; }

        #endregion

        /// <summary>
        /// The grid is built before the mode is assigned, but the field's default is already 0,
        /// which is すべての列, so anything that reads the mode while the grid is being constructed sees
        /// all-columns mode.
        /// </summary>
        public RoomElementViewModel()
        {
            this.RoomElementsGrid = new RoomElementGrid(this);
            this.showedColumnType = ShowedColumnTypes.すべての列;

            this.AirConditionCalcTypes = new ModelConstants.AirConditionCalcTypes[]
            {
                ModelConstants.AirConditionCalcTypes.冷暖房負荷,
                ModelConstants.AirConditionCalcTypes.冷房負荷のみ,
                ModelConstants.AirConditionCalcTypes.暖房負荷のみ,
            };

            this.lightingFormTypeListR03 = new ModelConstants.LightingFormTypes[]
            {
                ModelConstants.LightingFormTypes.LED_下面開放形,
                ModelConstants.LightingFormTypes.LED_ルーバー有,
                ModelConstants.LightingFormTypes.蛍光灯_下面開放形,
                ModelConstants.LightingFormTypes.蛍光灯_ルーバー有,
                ModelConstants.LightingFormTypes.蛍光灯_アクリルカバー有,
            };

            // CanExecute always returns true, so the command is always enabled. The execute
            // handler checks the active row itself and does nothing for an empty row.
            this.SpecialVentilationDetailView = new DelegateCommand(
                () => { return true; },
                SpecialVentilationDetailViewExecute
            );
        }

        /// <summary>表示する文言を送信する。</summary>
        private void ShowMessage(string message, string caption)
        {
            // Always an OK-only warning. Callers show it and then return false themselves, so the
            // message box answer never decides whether an edit goes through.
            var msg = new MessengerMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            Messenger.Send(msg);
        }

        #region 実装

        public override void Update()
        {
            // Drops the cached group list before refreshing the grid, so that rows read current
            // group names.
            this.roomGroupList = null;

            // The grid's Update runs its base update, then drops the unsorted Row dictionary and
            // zeroes the per-operation new-floor count, so the next lookups are rebuilt from the
            // project.
            this.RoomElementsGrid.Update();
        }

        /// <summary>列の表示状態を更新する</summary>
        public void UpdateColumnDiplay()
        {
            // Sends AbstractGridBase.UpdateGridColumn as the changed property name rather than the
            // name of one of the Is* flags. Every mode setter funnels through here, so this is the
            // one place that tells the view the visible columns changed.
            this.OnPropertyChanged(AbstractGridBase.UpdateGridColumn);
        }

        /// <summary>
        /// Needs a current project; without one nothing happens and the floor list is left
        /// untouched.
        /// </summary>
        public void Load()
        {
            if (Project.IsCurrent)
            {
                // Floors are generated only for a project that has none. Existing floor lists are
                // never rebuilt here.
                if (Project.Current.FloorContainer.Items.Count <= 0)
                {
                    CreateFloors();
                }
            }
        }

        /// <summary>各階の作成</summary>
        private void CreateFloors()
        {
            // Works on the live container, so each Add lands in the project's floor list at once.
            // The order of the Add calls becomes the floor order, which sorting by floor and the
            // default floor of a room with no room above both rely on.
            var floorCollection = Project.Current.FloorContainer.Items;

            var name = string.Empty;
            // Basement floors are added deepest first. Example: 3 basements give B3F, B2F, B1F,
            // followed by 1F and upward.
            for (var i = Project.Current.BuildingInfo.UndergroundFloorCount ?? 0; i >= 1; i--)
            {
                name = "B" + i + "F";
                floorCollection.Add(Floor.CreateFloor(name, ModelConstants.FloorTypes.地下階));
            }
            // Example: 2 basements, 3 above-ground floors and 2 penthouses give B2F, B1F, 1F, 2F,
            // 3F, RF・PH1F, PH2F. With no penthouses the list ends with a plain RF instead of the
            // RF・PH1F entry.
            for (var i = 1; i <= Project.Current.BuildingInfo.GroundFloorCount; i++)
            {
                name = i + "F";
                floorCollection.Add(Floor.CreateFloor(name, ModelConstants.FloorTypes.地上階));
            }
            // With penthouses the roof is merged into the first one, as "RF・PH1F". Without
            // penthouses a separate "RF" roof floor is added. A project therefore has exactly one
            // of the two.
            if (Project.Current.BuildingInfo.PenthouseFloorCount > 0)
            {
                for (var i = 1; i <= Project.Current.BuildingInfo.PenthouseFloorCount; i++)
                {
                    if (i == 1)
                        name = "RF・PH" + i + "F";
                    else
                        name = "PH" + i + "F";
                    floorCollection.Add(Floor.CreateFloor(name, ModelConstants.FloorTypes.塔屋階));
                }
            }
            else
            {
                name = "RF";
                floorCollection.Add(Floor.CreateFloor(name, ModelConstants.FloorTypes.屋上));
            }
        }

        /// <summary>
        /// Handler of the SpecialVentilationDetailView command. It opens the detail view for the
        /// room on the grid's active row, so the row the user last activated decides which room is
        /// shown.
        /// </summary>
        public void SpecialVentilationDetailViewExecute()
        {
            // Does nothing when the active row has no room.
            var roomElement = RoomElementsGrid.GetRowItem(RoomElementsGrid.ActiveRow);
            if (roomElement != null)
            {
                // Passes the Room model, not its RoomElement wrapper, to the view command.
                ViewCommands.ShowSpecialVentilationDetailView(roomElement.Room);
            }
        }

        #endregion

        #region 内部クラス

        /// <summary>室要素</summary>
        public class RoomElementGrid : AbstractGrid<RoomElement>
        {
            #region メンバ変数

            /// <summary>親</summary>
            private readonly RoomElementViewModel vm;
            /// <summary>キーが行ID、値が <see cref="RoomElement"/> のディクショナリ。</summary>
            private IDictionary<int, RoomElement> roomElementRowDic;
            /// <summary>入力されたデータ数</summary>
            private int dataCount;
            /// <summary>列の表示状態を取得するUtilitie</summary>
            private readonly IColumnVisibility columnVisivility;

            /// <summary>空調系統リスト</summary>
            private IEnumerable<ColumnInfo> acSystemColumnInfoList;

            #endregion

            #region プロパティ

            #region グリッド本体

            /// <summary>行の要素一覧</summary>
            public override IList<RoomElement> RowItems
            {
                // While sorted, list order is the display order and row numbers are list
                // positions. While unsorted, the list is in container order, which is Row order as
                // long as rooms are placed through CreateRoomElement.
                get
                {
                    if (this.rowItemList == null)
                    {
                        // The row list is built once from the room container and cached in
                        // rowItemList until base.Update clears it. RoomElement wrappers are
                        // recreated on every rebuild.
                        var list = Project.Current.RoomContainer.Items.Select(room => new RoomElement(this.vm, room)).ToList();
                        // Sorting only reorders this view. Each room keeps its own Row, and in
                        // sorted mode RowCount and lookups use list positions instead.
                        if (this.IsSorted)
                        {
                            // The comparer flips its null ordering when descending, so nulls stay
                            // last in both directions.
                            var comparer = new ElementValueComparer();
                            if (this.ActiveSortOrderType == ModelConstants.SortOrderTypes.降順)
                            {
                                comparer.IsDescending = true;
                                list = list.OrderByDescending(x => this.GetRoomElementSortColumnValue(x), comparer).ToList();
                            }
                            else
                            {
                                // Ascending order keeps IsDescending false. Example: floor indexes
                                // 2, null and 0 sort as 0, 2, null.
                                list = list.OrderBy(x => this.GetRoomElementSortColumnValue(x), comparer).ToList();
                            }
                        }

                        this.rowItemList = list;
                    }

                    return this.rowItemList;
                }
            }

            /// <summary>ソートをしているか</summary>
            public bool IsSorted => this.ActiveSortOrderType != ModelConstants.SortOrderTypes.None;

            /// <summary>室入力の最大行数</summary>
            public int MaxRoomCount
            {
                get
                {
                    // ソート時は入力行数
                    if (IsSorted || Root.Current.StartParam.IsBloopMode)
                    {
                        // In this case the limit is the number of rows already in use, taken from
                        // RowCount, instead of the edition maximum from EditionManager.
                        return RowCount;
                    }

                    // 通常時は入力可能最大行数
                    return EditionManager.GetMaxRoomCount(Root.EditionMode);
                }
            }

            #endregion

            #region ソート

            /// <summary>現在指定されているソートタイプ</summary>
            public ModelConstants.SortOrderTypes ActiveSortOrderType { get; set; }

            /// <summary>ソートされている列</summary>
            public int ActiveSortedColumn { get; set; }

            /// <summary>ソートされている列</summary>
            public int SortColumnIndex { get; set; }

            #endregion

            // 諸元用のカスタマイズ
            public override int RowCount
            {
                get
                {
                    if (IsSorted)
                    {
                        // Sorted rows are packed, so the count is just the number of rooms.
                        // Example: rooms at Rows 0 and 5 give 2 rows when sorted and 6 when
                        // unsorted.
                        return this.RowItems.Count;
                    }

                    // Unsorted rows are sparse: the count is the highest Row plus one. Example:
                    // rooms at rows 0 and 5 give 6 rows.
                    if (RowItems.Count != 0)
                    {
                        return RowItems.Max(x => x.Row) + 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            /// <summary>メッセージを表示する場合true、表示しない場合falseになります。</summary>
            public bool IsShowMessage { get; set; }

            /// <summary>貼り付けの場合true、貼り付け以外の場合falseになります。</summary>
            public bool IsPasteCell { get; set; }

            /// <summary>空調系統情報シートに登録される室のリスト</summary>
            public List<Guid> PasteCellRoomUidList { get; set; }

            /// <summary>空調系統名No、空調系統名、室外機機器番号の列情報を取得します。</summary>
            public IEnumerable<ColumnInfo> AcSystemColumnInfoList
            {
                get
                {
                    if (this.acSystemColumnInfoList == null)
                    {
                        // Built once per grid and reused on later reads. The PropName values set
                        // below tie each of the three columns to a property of the items shown
                        // under them.
                        var list = new List<ColumnInfo>
                        {
                            new ColumnInfo("系統No", 100),
                            new ColumnInfo("系統名", 180),
                            new ColumnInfo("室外機機器番号", 150),
                        };

                        // Property names are set after construction because ColumnInfo takes only
                        // a header and width.
                        list[0].PropName = "SystemNo";
                        list[1].PropName = "Name";
                        list[2].PropName = "Number";
                        this.acSystemColumnInfoList = list;
                    }

                    return this.acSystemColumnInfoList;
                }
            }

            #endregion

            #region コンストラクタ

            public RoomElementGrid(RoomElementViewModel vm)
            {
                // The parent view model, used here for messages, the group list, the drop-down
                // lists and the mode flags.
                this.vm = vm;
                // dataCount counts new floor names within one operation. CanAddFloor adds to it
                // for each unknown name, and Update sets it back to 0.
                this.dataCount = 0;
                // Column visibility reads the vm's current mode flags on every call, so nothing
                // needs to refresh it when the mode changes.
                this.columnVisivility = new RoomElementGridColumnVisibility(vm);

                // CellViewのみ生成しておく(初期化で使用する為)
                this.CellView = new RoomElementGridCellView(this);

                // セル範囲コレクションによる操作の登録をする。
                this.Insert = new InsertRows(vm, this);
                // Insert and Delete are the grid's row-operation handlers. DeleteRows asks
                // CanClearRoom for confirmation before it removes anything.
                this.Delete = new DeleteRows(vm, this);

                // The grid starts unsorted, with no sorted column.
                this.ResetSortOrderType();
            }

            #endregion

            #region 実装

            /// <summary>ソート列の値を取得する。</summary>
            /// <param name="item">室要素</param>
            /// <returns>ソートに使用する値</returns>
            private object GetRoomElementSortColumnValue(RoomElement item)
            {
                // Stays null when the column has no value for this room, such as a room whose
                // floor is not found or a non-AC room in the AC and load columns. The comparer
                // then places it last in either direction.
                object value = null;

                // Floors sort by their position in the floor list rather than by name, so B1F
                // comes before 1F.
                if (this.SortColumnIndex == (int)RoomCols.室情報_階)
                {
                    // 階は並び順で比較する
                    var floor = Project.Current.FloorContainer.Items.TryItem(item.Room.FloorUid);
                    if (floor != null)
                    {
                        // Example: with floors B1F, 1F and 2F in that order, a room on 2F sorts
                        // with value 2 and a room on B1F with 0, so the order follows the floor
                        // list rather than the names.
                        value = Project.Current.FloorContainer.Items.IndexOf(floor);
                    }
                }
                else if (this.SortColumnIndex >= (int)RoomCols.空調情報_空調負荷区分 && this.SortColumnIndex <= (int)RoomCols.すきま風負荷_冬期_風量)
                {
                    // 空調室のみ値を持つ
                    if (item.IsAirCondition)
                    {
                        // Columns 39 to 79 depend on air conditioning. Non-AC rooms keep null, so
                        // values the sheet hides for them do not affect the order.
                        value = GridColInfo.GetPropertyInfo(this.SortColumnIndex).GetValue(item);
                    }
                }
                else
                {
                    // Any other column is read by reflection through the property InitDic
                    // registered for that column number.
                    value = GridColInfo.GetPropertyInfo(this.SortColumnIndex).GetValue(item);
                }

                return value;
            }

            #region IItemValue

            /// <summary>指定したセルに値を設定する。</summary>
            /// <param name="row">行</param>
            /// <param name="col">列</param>
            /// <param name="value">変更する値</param>
            public override bool SetItemValue(int row, int col, object value)
            {
                // Becomes true when a room is created or the base setter accepts the value, and is
                // the method's result, so the caller learns whether the edit was applied.
                var handled = false;

                {
                    // The array lets the plugin see this grid, the cell, the value and the current
                    // handled flag. Only args[4] is read back, and only when the plugin takes
                    // over.
                    object[] args = { this, row, col, value, handled };
                    // A plugin may take over this edit. In that case it sets args[4] to the
                    // handled flag that is returned.
                    if (!BelnedexFw.Common.PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), args))
                    {
                        return (bool)args[4]; // handled をそのまま return
                    }
                }

                // なんらかの値の変更がされた。
                var roomElement = this.GetRowItem(row);
                // Typing into an empty row creates a room. Blank input on an empty row creates
                // nothing.
                if (roomElement == null && !StringTools.IsNullOrEmpty(value))
                {
                    // Adds the Room to the project's container at a Row-ordered position. The
                    // grid's cached row list does not contain it yet at this point.
                    roomElement = this.CreateRoomElement(row);
                    // Sorting is dropped first, so that the grid goes back to Row-based addressing
                    // before the new room is looked up.
                    this.ResetSortOrderType();
                    // Refreshes caches so that RowItems includes the new room, which
                    // InitRoomElement relies on to find the previous row.
                    this.Update();
                    // Initialisation runs before base.SetItemValue, so the typed value is applied
                    // last and wins over the copied defaults.
                    this.InitRoomElement(roomElement, col, value);

                    // Set here as well, because the room has already been added to the project
                    // even if the base setter then rejects the value.
                    handled = true;
                }

                // Reached for existing rooms and for the one just created. A null here means an
                // empty row with blank input, which is left alone and returns false.
                if (roomElement != null)
                {
                    // SetItemValueを実施する。
                    if (base.SetItemValue(row, col, value))
                    {
                        handled = true;

                        // 室情報がクリアされた。
                        if (StringTools.IsNullOrEmpty(value) && !Root.Current.StartParam.IsBloopMode)
                        {
                            // すべて初期値なら室情報を削除する
                            if (this.DefaultValueEquals(roomElement, row)
                                && BelnedexFw.Common.PluginManager.Current.CallCanExecute("CanRoomElementGrid_SetItemValue_RoomDelete", new object[] { this, row, col, value }))
                            {
                                // Deleting the room also removes its linked devices through
                                // RoomContainer.DeleteRoomDevice.
                                this.RemoveRoom(roomElement);
                            }
                        }
                    }
                }

                // True if a room was created or the value was applied, even when the room was
                // removed again just above.
                return handled;
            }

            /// <summary>RoomElementを生成する。</summary>
            /// <param name="row">行</param>
            /// <returns></returns>
            private RoomElement CreateRoomElement(int row)
            {
                RoomElement re = null;

                var room = Room.CreateRoom(row);

                // Appends at the end unless a later-row room exists. Otherwise it inserts before
                // that room, which keeps the container ordered by Row. The -1 is only reachable
                // with no current project, where the insert below cannot work.
                var index = Project.IsCurrent ? this.RowItems.Count : -1;
                // This relies on RowItems being in Row order, which holds only while the grid is
                // unsorted.
                var nextItem = this.RowItems.FirstOrDefault(item => item.Row > row);
                if (nextItem != null)
                {
                    index = this.RowItems.IndexOf(nextItem);
                }

                // Example: rooms at Rows 0, 3 and 8, and a new room at row 5. The first later room
                // is Row 8 at index 2, so the room goes in at index 2 and the container stays in
                // Row order. The RowItems index fits the container because unsorted RowItems is
                // built from it in the same order.
                Project.Current.RoomContainer.Items.Insert(index, room);

                // RowItems is still the list cached before the insert, so this element is not in
                // it until Update runs.
                re = new RoomElement(this.vm, room);

                return re;
            }

            /// <summary>RoomElementを生成する。</summary>
            /// <param name="row">行</param>
            /// <returns></returns>
            private RoomElement CreateRoomElement(int row, Room copyRoom)
            {
                RoomElement re = null;

                // Uses the caller's Room as is. PasteRoomElement has already set its Uid, Row and
                // FloorUid before calling.
                var room = copyRoom;

                var index = Project.IsCurrent ? this.RowItems.Count : -1;
                // Same Row-ordered placement as the other overload: before the first later room,
                // or at the end.
                var nextItem = this.RowItems.FirstOrDefault(item => item.Row > row);
                if (nextItem != null)
                {
                    index = this.RowItems.IndexOf(nextItem);
                }

                Project.Current.RoomContainer.Items.Insert(index, room);

                re = new RoomElement(this.vm, room);

                return re;
            }

            /// <summary>RoomElementを初期化する</summary>
            /// <param name="roomElement">RoomElementを初期化する</param>
            private void InitRoomElement(RoomElement roomElement, int col, object value)
            {
                // Takes the nearest room above as a template. Columns 1, 6 and 7 are skipped when
                // the user is typing into them, so the typed value is not overwritten.
                var preRoom = this.RowItems.LastOrDefault(item => item.Row < roomElement.Row);
                // Example: a new room at row 5 with rooms at rows 2 and 4 takes row 4 as its
                // template, since LastOrDefault picks the highest Row below 5 in Row-ordered
                // RowItems.
                if (preRoom != null)
                {
                    if (col != 1)
                    {
                        roomElement.FloorName = preRoom.FloorName;
                    }
                    if (col != 6)
                    {
                        roomElement.FloorHeight = preRoom.FloorHeight;
                    }
                    if (col != 7)
                    {
                        roomElement.CeilingHeight = preRoom.CeilingHeight;
                    }
                    // Copies the calc type and the lighting, lighting form, human and inner-heat
                    // preset names from the template room, and sets the indoor condition from the
                    // building default.
                    roomElement.InitRoomElement(preRoom.Room);
                }
                else
                {
                    if (col != 1)
                    {
                        string roofFloor = null;
                        // With no room above, the first floor that is not a rooftop is used as the
                        // default.
                        var floor = Project.Current.FloorContainer.Items.FirstOrDefault(item => !item.IsRoofTop);    // 屋上以外の最初の階を取得
                        if (floor != null)
                        {
                            roofFloor = floor.Name;
                        }

                        // Null when every floor is a rooftop or the list is empty. The FloorName
                        // setter ignores blank names, so the room then has no floor.
                        roomElement.FloorName = roofFloor;
                    }
                    // With no template, the lighting, human and inner-heat presets come from the
                    // master lists instead of from a previous room.
                    roomElement.InitRoomElement(null);
                }

                // value is never null here, since SetItemValue creates a room only for non-empty
                // input. The typed floor name wins, because the template floor was skipped for
                // column 1.
                if (col == 1)
                {
                    // A typed floor name goes through the FloorName setter here, which may create
                    // a new floor.
                    roomElement.FloorName = value.ToString();
                }

                // The room number is generated unless column 2 is being typed. Rooms whose floor
                // name is blank are excluded from the uniqueness check.
                if (col != 2)
                {
                    if (!string.IsNullOrEmpty(roomElement.FloorName))
                    {
                        // RowItems already includes the new room, thanks to the Update in
                        // SetItemValue, so the numbers of every room with a floor, on any floor,
                        // are checked for clashes.
                        var roomList = RowItems.Where(item => !string.IsNullOrWhiteSpace(item.FloorName));

                        // Picks the first free number built from this room's floor name, as traced
                        // in SetRoomNumber.
                        roomElement.SetRoomNumber(roomList);
                    }
                }
            }

            /// <summary>デフォルト値と等しいか確認する。</summary>
            /// <param name="roomElement"></param>
            /// <returns>デフォルト値と等しい場合はtrue、等しくない場合はfalseを返す。</returns>
            private bool DefaultValueEquals(RoomElement roomElement, int row)
            {
                // Starts true and turns false at the first differing column, which also ends the
                // loop.
                var defalutFlg = true;
                // Checks columns 1 to 39 only. The AC system, indoor condition and load columns
                // never stop an emptied row from being deleted.
                for (int n = 1; n <= 39; n++)
                {
                    PropertyInfo prop = GridColInfo.GetPropertyInfo(n);

                    // 初期化可能な項目
                    if (!prop.CanWrite || GridColInfo.HasPropertyCustomAttribute<GridUndeleteValueAttribute>(n))
                    {
                        // Read-only columns and GridUndeleteValue columns cannot be emptied by a
                        // clear, so their values never keep a row alive.
                        continue;
                    }
                    // Locked cells are skipped as well. IsLocked returning null means the grid
                    // default and counts as unlocked here.
                    if (CellView.IsLocked(row, n) == true)
                    {
                        continue;
                    }
                    var value = prop.GetValue(roomElement);
                    var defaultValue = GridColInfo.GetDefalutValue(n);
                    // Compared with the column's registered default through
                    // GridValueTools.ValueEquals rather than with Equals on the boxed values.
                    if (!GridValueTools.ValueEquals(value, defaultValue))
                    {
                        defalutFlg = false;
                        break;
                    }
                }

                return defalutFlg;
            }

            /// <summary>Roomを削除する。</summary>
            /// <param name="roomElement"></param>
            private void RemoveRoom(RoomElement roomElement)
            {
                // A null element does nothing.
                if (roomElement != null)
                {
                    // 室に紐づく機器類をモデルから削除する。
                    RoomContainer.DeleteRoomDevice(Project.Current, roomElement.Room);

                    // Removes the model only. This method does not touch the grid's row list or
                    // Row dictionary, so the caller has to run Update before rows are looked up
                    // again.
                    Project.Current.RoomContainer.Items.Remove(roomElement.Room);
                }
            }

            /// <inheritdoc />
            public override bool RowItemExists(int row)
            {
                bool exists = false;

                // Without a current project every row reports empty.
                if (Project.IsCurrent)
                {
                    if (this.IsSorted)
                    {
                        // Sorted rows are positions in the list, so the base class's check
                        // applies.
                        exists = base.RowItemExists(row);
                    }
                    else
                    {
                        // Builds the Row-to-element lookup lazily. Update sets it back to null, so
                        // it must be rebuilt after any Row change.
                        if (this.roomElementRowDic == null)
                        {
                            // ToDictionary throws if two rooms share a Row, so Rows must stay
                            // unique.
                            this.roomElementRowDic = this.RowItems.ToDictionary(item => item.Row);
                        }

                        // Example: rooms at Rows 0 and 5 report rows 0 and 5 as filled and rows 1
                        // to 4 as empty.
                        exists = this.roomElementRowDic.ContainsKey(row);
                    }
                }

                return exists;
            }

            /// <inheritdoc />
            public override RoomElement GetRowItem(int row)
            {
                // Unsorted lookups go by stored Row, sorted lookups by list index. The same row
                // number can therefore refer to different rooms in the two modes.
                return this.IsSorted ? base.GetRowItem(row) : (this.RowItemExists(row) ? this.roomElementRowDic[row] : null);
            }

            #endregion

            #region ICheckSetItemValue

            /// <summary>指定した行数の値を設定できるか確認する。</summary>
            /// <param name="value"></param>
            /// <returns>設定できる場合はtrue、設定できない場合はfalseを返す。</returns>
            public override bool CanSetItemValue(int row, int col, object value)
            {
                // Checks run only when IsShowMessage is set, so they prompt once per operation.
                if (this.IsShowMessage)
                {
                    // Column 1 is checked even for empty rows, because typing a floor name into an
                    // empty row creates a room on that floor.
                    if (col == 1)
                    {
                        // 階名称
                        var floorName = value.ToString();

                        // A blank floor name is rejected. Editing column 1 can never remove a
                        // room's floor.
                        if (string.IsNullOrWhiteSpace(floorName) || !CanAddFloor(floorName))
                        {
                            return false;
                        }
                    }

                    var re = this.GetRowItem(row);
                    // Rows without a room pass the remaining checks, since no equipment can depend
                    // on them yet.
                    if (re == null)
                    {
                        return true;
                    }

                    var room = re.Room;
                    // SetItemValueの前に呼ばれるため。
                    if (room != null)
                    {
                        var myUid = room.Uid;

                        // Only columns 9, 10 to 13 and 40 carry equipment checks; any other column
                        // passes.
                        switch (col)
                        {
                            case 1:
                                break;
                            // Column 9 takes a group label such as "[2] name", looked up in
                            // RoomGroupList the same way the RoomGroupName setter looks it up.
                            case 9:
                                {
                                    // 室諸元グループを変更した場合
                                    var groupName = value.ToString();
                                    var tempRoomGroup = vm.RoomGroupList.FirstOrDefault(item => item.Name == groupName);
                                    if (tempRoomGroup != null)
                                    {
                                        // The none entry has a null Value, so choosing none passes
                                        // without a check.
                                        if (tempRoomGroup.Value != null)
                                        {
                                            // 室諸元グループ
                                            var roomGroup = Project.Current.RoomGroupContainer.Items.FirstOrDefault(item => item.Uid == tempRoomGroup.Value);
                                            if (roomGroup != null)
                                            {
                                                // Changing the group would apply its ventilation
                                                // type, so it is checked against the room's
                                                // ventilation design equipment first.
                                                if (Model.VContainer.IsRoomVentilationChangeable(Project.Current, myUid, roomGroup.Ventilation.VentilationType) == false)
                                                {
                                                    this.vm.ShowMessage(
                                                        "変更した換気方式に沿わない換気設計機種が設定されています。換気設計機種を見直してください。",
                                                        "諸元入力"
                                                    );
                                                    return false;
                                                }
                                            }
                                        }
                                    }

                                    break;
                                }
                            // Columns 10 to 13 are the ventilation type flags. The column alone
                            // decides which type is checked, whatever value is being sent.
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                                {
                                    if (CanChangeVentilationType(myUid, col) == false)
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Column 40 is the AC system number.
                            case 40:
                                {
                                    // 系統Noが変更される場合
                                    var acSystemNo = ConvertUtilities.ConvertToString(value);
                                    // The check applies only when an existing system is chosen. A
                                    // number for a new system skips it.
                                    if (re.AcSystemNo != acSystemNo)
                                    {
                                        var isExists = Project.Current.AcContainer.Systems.Any(item => item.SystemNo == acSystemNo);
                                        if (isExists)
                                        {
                                            // Moving a room that is the only one in its zone would
                                            // delete that zone's indoor appliances, so the user
                                            // confirms first.
                                            return this.CanClearAcIndoorAppliance(myUid);
                                        }
                                    }
                                    break;
                                }
                        }
                    }
                }

                return true;
            }

            /// <summary>指定した行数の値をクリアできるか確認する。</summary>
            /// <param name="row">行</param>
            /// <returns>クリアできる場合はtrue、クリアできない場合はfalseを返す。</returns>
            public override bool CanClearItemValue(int row, int col)
            {
                // As in CanSetItemValue, the checks run only while IsShowMessage is set.
                if (this.IsShowMessage)
                {
                    var re = this.GetRowItem(row);
                    if (re == null)
                    {
                        return true;
                    }

                    var myUid = re.Room.Uid;

                    switch (col)
                    {
                        case 1:
                            return CanClearFloor(row);
                        // Columns 0, 5 and 40 are IsEnabled, IsAirCondition and AcSystemNo.
                        // Clearing any of them goes through the same zone and indoor-appliance
                        // check.
                        case 0:
                        case 5:
                        case 40:
                            // During paste the room is only collected into PasteCellRoomUidList
                            // for a later combined check. The list must be created by the caller
                            // beforehand.
                            if (IsPasteCell)
                            {
                                this.PasteCellRoomUidList.Add(myUid);
                            }
                            else
                            {
                                // 空調を削除される場合
                                return this.CanClearAcIndoorAppliance(myUid);
                            }

                            break;
                    }
                }

                return true;
            }

            /// <summary>階を追加できるか確認する。</summary>
            /// <param name="value">追加する値</param>
            /// <returns>追加できる場合はtrue、追加できない場合はfalseを返す。</returns>
            private bool CanAddFloor(string value)
            {
                // Starts true. Each refusal below shows its own message before turning it false,
                // so the caller only has to return.
                var result = true;
                // Uses the same 20-character cut as the FloorName setter.
                var floorName = StringTools.Substring(value, 0, 20);
                // Rooftop floor names are reserved and cannot be typed as a room's floor.
                if (Project.Current.FloorContainer.Items.Any(item => item.IsRoofTop && item.Name == floorName))
                {
                    this.vm.ShowMessage(
                        string.Format("{0}は屋上として存在しているため、設定できません。", floorName),
                        "諸元入力");
                    result = false;
                }
                else if (!Project.Current.FloorContainer.Items.Any(item => item.Name == floorName))
                {
                    // Counts new floors added within one operation, so that a multi-row paste
                    // respects the per-type limit. Update resets the count. Example: with 2
                    // existing and a limit of 3, the second new name is refused.
                    this.dataCount++;
                    //最大をチェックする。
                    var floorType = Floor.GetFloorType(floorName);

                    // Number of existing floors with the same type as the new name, as decided by
                    // Floor.GetFloorType.
                    var count = Project.Current.FloorContainer.Items.Count(floor => floor.FloorType == floorType);
                    var limitCount = Floor.GetMaxFloorCount(floorType);

                    if (count + this.dataCount > limitCount)
                    {
                        this.vm.ShowMessage(
                            string.Format("これ以上追加できません。 ({0}上限: {1})", floorType.ToString(), limitCount),
                            "諸元入力");
                        result = false;
                    }
                }

                return result;
            }

            /// <summary>階をクリアできるか確認する。</summary>
            /// <param name="value">クリアする行数</param>
            /// <returns>クリアできる場合はtrue、クリアできない場合はfalseを返す。</returns>
            public bool CanClearFloor(int row)
            {
                var re = this.GetRowItem(row);
                // An empty row has no floor to protect, so clearing it passes.
                if (re == null)
                {
                    return true;
                }

                var roomUid = re.Room.Uid;

                // A floor cannot be cleared while ventilation design or AC appliance selection
                // uses the room. Clearing it would orphan that equipment.
                var vSystems = VContainer.GetVSystems(Project.Current, roomUid);
                if (vSystems.Any())
                {
                    this.vm.ShowMessage(
                        "換気機器設計で使用されているため、階をクリアできません。",
                        "諸元入力");
                    return false;
                }

                // A room is treated as an AC room when an AcRoom with the same Uid exists.
                var acRoom = Project.Current.AcContainer.Rooms.FirstOrDefault(item => item.Uid == roomUid);
                if (acRoom != null)
                {
                    // Tested per zone, so an appliance in the room's zone blocks the clear even
                    // when other rooms share that zone.
                    if (ApplianceContainer.AcApplianceExists(Project.Current, acRoom.ZoneUid))
                    {
                        this.vm.ShowMessage(
                            "空調機器選定で使用されているため、階をクリアできません。",
                            "諸元入力");
                        return false;
                    }
                }

                return true;
            }

            /// <summary>室内機及び空調ゾーンを削除できるか確認する。</summary>
            /// <param name="roomUid">よみこんだ室</param>
            /// <returns>削除できる場合はtrue、削除できない場合はfalseを返す。</returns>
            public bool CanClearAcIndoorAppliance(Guid roomUid)
            {
                // 関連するゾーンを取得
                var zoneUid = AcZone.GetZoneUid(Project.Current, roomUid);
                // ゾーンなしは空調ありなし列制御可能
                if (zoneUid == Guid.Empty)
                {
                    return true;
                }

                // 単独系統じゃなければ処理不要
                if (AcZone.IsOneAcRoom(Project.Current, zoneUid) == false)
                {
                    return true;
                }

                // 室内機がなければ処理不要
                if (ApplianceContainer.AcApplianceExists(Project.Current, zoneUid) == false)
                {
                    // Reached only when the room is the only room of its zone and the zone has
                    // indoor appliances, so taking the room out of AC would remove them too. The
                    // user decides, unless a prompt was already answered in this operation, in
                    // which case IsClearRoomIndoor returns true.
                    return true;
                }
                else
                {
                    // 室内機を削除するなら確認メッセージ
                    return this.IsClearRoomIndoor();
                }
            }

            /// <summary>ゾーンに該当する空調室を削除できるか確認する。</summary>
            /// <param name="acZoneUidList">空調ゾーンUIDリスト</param>
            /// <param name="acRoomUidList">空調室UIDリスト</param>
            /// <returns>削除できる場合はtrue、削除できない場合はfalseを返す。</returns>
            public bool CanClearRoom(HashSet<Guid> acZoneUidList, List<Guid> acRoomUidList)
            {
                // Per zone, counts how many of its AC rooms are in the deletion list. Example: a
                // zone with rooms A and B where only A is deleted gives 1 of 2, so no prompt;
                // deleting both gives 2 of 2 and asks if the zone has appliances.
                foreach (var zoneUid in acZoneUidList)
                {
                    var myAcRooms = Project.Current.AcContainer.Rooms.Where(item => item.ZoneUid == zoneUid);
                    var count = 0;
                    foreach (var room in myAcRooms)
                    {
                        if (acRoomUidList.Contains(room.Uid))
                        {
                            count++;
                        }
                    }

                    // そのゾーンを参照する空調室が全て削除対象で且つ、室内機が存在していれば削除確認を行う
                    if (myAcRooms.Count() == count)
                    {
                        if (ApplianceContainer.AcApplianceExists(Project.Current, zoneUid))
                        {
                            // Returns at the first zone that needs confirmation, so one answer
                            // covers every zone in the list.
                            return this.IsClearRoomIndoor();
                        }
                    }
                }

                return true;
            }

            /// <summary>ゾーンに該当する空調室を削除できるか確認する。</summary>
            /// <returns>削除できる場合はtrue、削除できない場合はfalseを返す。</returns>
            public bool CanClearRoom()
            {
                // 空調系統情報シートを削除出来るか判定する前処理＞＞＞
                var acZoneUidList = new HashSet<Guid>();
                var acRoomUidList = new List<Guid>();
                // Works on the grid's selected rows, not on a range passed in.
                foreach (var row in this.SelectedRows)
                {
                    var re = this.GetRowItem(row);
                    if (re != null && re.Room != null)
                    {
                        var myUid = re.Room.Uid;
                        // A cancel on the ventilation-system prompt for any selected room stops
                        // the whole delete.
                        if (!IsClearRoomVSystem(myUid))
                        {
                            return false;
                        }

                        // Rooms without a floor are left out of the AC check.
                        if (!string.IsNullOrWhiteSpace(re.FloorName))
                        {
                            if (re.IsAirCondition)
                            {
                                var acRoom = Project.Current.AcContainer.Rooms.TryItem(myUid);
                                if (acRoom != null)
                                {
                                    acZoneUidList.Add(acRoom.ZoneUid);
                                    acRoomUidList.Add(acRoom.Uid);
                                }
                            }
                        }
                    }
                }

                // The flag is set just before the AC check. IsClearRoomVSystem above reads
                // whatever value the caller left in it.
                this.IsShowMessage = true;
                var result = CanClearRoom(acZoneUidList, acRoomUidList);

                return result;
            }

            /// <summary>選択した範囲をクリアできるか確認する。</summary>
            /// <param name="cellRange">選択した範囲</param>
            /// <returns>クリアできる場合はtrue、クリアできない場合はfalseを返す。</returns>
            public bool CanCellClearExecute(CellRange cellRange)
            {
                // A range counts as touching column c when Column <= c < Column + ColumnCount.
                if (cellRange.Column <= 1 && cellRange.Column + cellRange.ColumnCount > 1)
                {
                    // Every row in the range must allow its floor to be cleared; the first refusal
                    // stops the whole clear.
                    for (int n = cellRange.Row; n < (cellRange.Row + cellRange.RowCount); n++)
                    {
                        var result = this.vm.RoomElementsGrid.CanClearFloor(n);
                        if (result == false)
                        {
                            return false;
                        }
                    }
                }

                // Columns 0, 5 and 40 affect AC membership, so clearing any of them runs the zone
                // confirmation.
                if ((cellRange.Column <= 0 && cellRange.Column + cellRange.ColumnCount > 0)
                    || (cellRange.Column <= 5 && cellRange.Column + cellRange.ColumnCount > 5)
                    || (cellRange.Column <= 40 && cellRange.Column + cellRange.ColumnCount > 40))
                {
                    // 空調系統情報シートを削除出来るか判定する前処理＞＞＞
                    var acZoneUidList = new HashSet<Guid>();
                    var acRoomUidList = new List<Guid>();
                    for (int n = cellRange.Row; n < (cellRange.Row + cellRange.RowCount); n++)
                    {
                        var re = this.vm.RoomElementsGrid.GetRowItem(n);
                        if (re != null)
                        {
                            // Unlike CanClearRoom(), every room with an AcRoom counts here,
                            // whatever its floor or AC flag.
                            var acRoom = Project.Current.AcContainer.Rooms.TryItem(re.Room.Uid);
                            if (acRoom != null)
                            {
                                acZoneUidList.Add(acRoom.ZoneUid);
                                acRoomUidList.Add(acRoom.Uid);
                            }
                        }
                    }

                    var result = this.vm.RoomElementsGrid.CanClearRoom(acZoneUidList, acRoomUidList);
                    if (result == false)
                    {
                        return false;
                    }
                    // ＜＜＜空調系統情報シートを削除出来るか判定する前処理
                }

                // Turns prompts on for the trial run below, so IsClearRoomVSystem can ask once.
                this.IsShowMessage = true;

                // シートで表示しているRoomを複製する。
                var record = Project.Current.DoRecordServer.BeginRecord(string.Empty);
                object myValue = null;
                // Everything inside runs under the record opened above. The finally block cancels
                // it on every exit, including the early false return, so the trial edits leave no
                // recorded document change.
                try
                {
                    for (int n = cellRange.Row; n < (cellRange.Row + cellRange.RowCount); n++)
                    {
                        var re = this.vm.RoomElementsGrid.GetRowItem(n);
                        if (re != null && re.Room != null)
                        {
                            // The trial edits go to a RoomElement over a DeepClone of the room
                            // rather than over re.Room itself.
                            var myRoom = new RoomElement(this.vm, re.Room.DeepClone<Room>());

                            //行の指定した列ごとに設定する。
                            for (int m = cellRange.Column; m < (cellRange.Column + cellRange.ColumnCount); m++)
                            {
                                // Only columns 1 to 39 are tried, the same range
                                // DefaultValueEquals checks.
                                if (m >= 1 && m <= 39)
                                {
                                    PropertyInfo prop = GridColInfo.GetPropertyInfo(m);

                                    // Read-only columns cannot be cleared, so they are skipped.
                                    if (!prop.CanWrite)
                                    {
                                        continue;
                                    }

                                    myValue = GridValueTools.CastValue(myValue, prop.PropertyType);
                                    // GridUndeleteValue columns keep their value when the cleared
                                    // value is null.
                                    if (myValue == null && GridColInfo.HasPropertyCustomAttribute<GridUndeleteValueAttribute>(m))
                                    {
                                        continue;
                                    }

                                    if (typeof(bool?) == prop.PropertyType)
                                    {
                                        prop.SetValue(myRoom, (bool?)myValue);
                                    }
                                    else
                                    {
                                        prop.SetValue(myRoom, myValue);
                                    }
                                }
                            }
                            // A row that would be left at defaults is deleted, so it needs the
                            // ventilation-system confirmation first.
                            if (DefaultValueEquals(myRoom, n) && !IsClearRoomVSystem(myRoom.Room.Uid))
                            {
                                // The user cancelled the ventilation-system prompt for a row that
                                // the clear would leave at defaults, so nothing is cleared.
                                return false;
                            }
                        }
                    }
                }
                finally
                {
                    // ドキュメントの操作を記録しない
                    Project.Current.DoRecordServer.CancelRecord(record, true);
                }

                return true;
            }

            #endregion

            #region ICellType

            /// <summary>セルの種類が変わるか取得する。</summary>
            /// <param name="row">行</param>
            /// <param name="col">列</param>
            /// <returns>セルの種類が変わる場合はtrue、変わらない場合はfalseを返す。</returns>
            public bool GetCellTypeIsChanged(int row, int col)
            {
                var r = this.GetRowItem(row);

                // Column 23 is the special ventilation button cell.
                if (col == 23)
                {
                    // Column 23 shows as a button only for rooms that use the detailed special
                    // ventilation input.
                    if (r == null || r.Room.Ventilation == null || !r.Room.Ventilation.IsSpecialVentilationDetail)
                    {
                        return true;
                    }
                }

                return false;
            }

            #endregion

            /// <summary>行インデックスを更新する。</summary>
            /// <param name="newRowIndex">新しい行インデックス</param>
            /// <param name="oldRowIndex">古い行インデックス</param>
            /// <returns></returns>
            public bool SetRowIndex(int newRowIndex, int oldRowIndex)
            {
                var result = false;

                // Moves a room by rewriting its stored Row. Row-keyed caches are not rebuilt here,
                // so the caller needs Update afterwards. Returns false when the old row is empty.
                var roomElement = this.GetRowItem(oldRowIndex);
                if (roomElement != null)
                {
                    roomElement.Row = newRowIndex;
                    result = true;
                }

                return result;
            }

            /// <summary>列の表示状態を表すプロパティ。</summary>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool GetColumnsIsVisible(int col)
            {
                // Asks the visibility helper, which reads the view model's current mode on every
                // call.
                return this.columnVisivility.IsVisible(col);
            }

            /// <summary>カーソルを移動する。</summary>
            public void MoveCursor()
            {
                var activeColumn = this.ActiveColumn;
                // A visible active column is left where it is.
                if (this.GetColumnsIsVisible(activeColumn))
                {
                    // 表示中
                    return;
                }

                // From column 0 the search moves right to the first visible column. From any other
                // column it moves left, ending at a fixed visible column from 1 to 5.
                if (activeColumn == 0)
                {
                    // フラグ
                    for (int col = activeColumn; col <= (int)RoomCols.すきま風負荷_冬期_風量; col++)
                    {
                        if (this.GetColumnsIsVisible(col))
                        {
                            activeColumn = col;
                            break;
                        }
                    }
                }
                else
                {
                    // それ以外の列
                    for (int col = activeColumn; col >= 0; col--)
                    {
                        if (this.GetColumnsIsVisible(col))
                        {
                            activeColumn = col;
                            break;
                        }
                    }
                }

                // Example: active column 45 in ventilation mode, where columns 10 to 38 are
                // visible, moves left to 38.
                this.ActiveColumn = activeColumn;
            }

            /// <summary>ActiveSortOrderType、ActiveSortedColumnを無効にする。</summary>
            public void ResetSortOrderType()
            {
                this.ActiveSortOrderType = ModelConstants.SortOrderTypes.None;
                // -1 marks no sorted column. SortColumnIndex is left as is, because it is only
                // read while IsSorted is true.
                this.ActiveSortedColumn = -1;
            }

            public override void Update()
            {
                base.Update();

                // The dictionary is kept while sorted, since sorted lookups do not use it.
                if (!this.IsSorted)
                {
                    this.roomElementRowDic = null;
                }

                // Ends the per-operation count of new floors used by CanAddFloor.
                this.dataCount = 0;
            }

            public override void Redraw()
            {
                base.Redraw();

                // After the base redraw, asks the view model to reset its bindings.
                this.vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                base.RedrawRow();

                // BindReset を行わない方法だと、セルが編集状態になっている場合に変更通知が行われないため行う。
                this.vm.OnPropertyChanged(AbstractGridBase.UpdateGridRow);
            }

            /// <summary>列情報を初期化する。</summary>
            protected override void InitDic()
            {
                // Keys 0 to 79 must match the RoomCols values. The column numbers hard-coded
                // elsewhere, such as 1, 9, 23, 39 and 40, rely on this mapping.
                var dic = GridColInfo.Dictionary;
                // Every column reads and writes the RoomElement property named here by reflection,
                // through GridColInfo.
                var type = typeof(RoomElement);

                // 室情報
                dic.Add(0, new GridValueColInfo("IsEnabled", type, null, null, null));
                dic.Add(1, new GridValueColInfo("FloorName", type, null, null, null));
                dic.Add(2, new GridValueColInfo("RoomNumber", type, null, null, null));
                dic.Add(3, new GridValueColInfo("Name", type, null, null, null));
                // The strings are display formats. Example: Area 1234.5 shows as 1,234.50, with
                // two decimals and thousands separators.
                dic.Add(4, new GridValueColInfo("Area", type, "#,##0.00", null, null));
                dic.Add(5, new GridValueColInfo("IsAirCondition", type, null, null, null));
                dic.Add(6, new GridValueColInfo("FloorHeight", type, "#0.000", null, null));
                dic.Add(7, new GridValueColInfo("CeilingHeight", type, "#0.000", null, null));
                dic.Add(8, new GridValueColInfo("Volume", type, "###,##0.00", null, null));
                dic.Add(9, new GridValueColInfo("RoomGroupName", type, null, null, null));

                // 換気情報
                dic.Add(10, new GridValueColInfo("VentilationType1", type, null, null, null));
                dic.Add(11, new GridValueColInfo("VentilationType2", type, null, null, null));
                dic.Add(12, new GridValueColInfo("VentilationType3", type, null, null, null));
                dic.Add(13, new GridValueColInfo("VentilationTypeNone", type, null, null, null));
                dic.Add(14, new GridValueColInfo("PeopleDensity", type, "0.00", null, null));
                dic.Add(15, new GridValueColInfo("PeopleCount", type, "##,##0", null, null));
                dic.Add(16, new GridValueColInfo("PeopleAirVolume", type, "#,##0", null, null));
                dic.Add(17, new GridValueColInfo("VentilationVolume1", type, "###,###,##0", null, null));
                dic.Add(18, new GridValueColInfo("VentilationCount", type, "#0.0", null, null));
                dic.Add(19, new GridValueColInfo("VentilationVolume2", type, "###,###,##0", null, null));
                dic.Add(20, new GridValueColInfo("OccupancyAreaPerPerson", type, "#0.00", null, null));
                dic.Add(21, new GridValueColInfo("EffectiveVentilationVolume", type, "###,##0.00", null, null));
                dic.Add(22, new GridValueColInfo("IsSpecialVentilationDetail", type, null, null, null));
                dic.Add(23, new GridValueColInfo("SpecialVentilationDetail", type, null, null, null));
                dic.Add(24, new GridValueColInfo("SpecialVentilationType", type, null, null, null));
                dic.Add(25, new GridValueColInfo("SpecialVentilationValue", type, "###,###,##0", null, null));
                dic.Add(26, new GridValueColInfo("SpecialVentilationLocation", type, null, null, null));
                dic.Add(27, new GridValueColInfo("IsNVVolumeDirectInput", type, null, null, null));
                dic.Add(28, new GridValueColInfo("NecessaryVentilationVolume", type, "###,###,##0", null, null));
                dic.Add(29, new GridValueColInfo("IsDesigningVolumeDirectInput", type, null, null, null));
                dic.Add(30, new GridValueColInfo("DesigningVentilationVolume", type, "###,###,##0", null, null));
                dic.Add(31, new GridValueColInfo("DesigningCoolingEnthalpyExchangeEfficiency", type, "##0.0", null, null));
                dic.Add(32, new GridValueColInfo("DesigningHeatingEnthalpyExchangeEfficiency", type, "##0.0", null, null));
                dic.Add(33, new GridValueColInfo("DesigningCoolingSensibleExchangeEfficiency", type, "##0.0", null, null));
                dic.Add(34, new GridValueColInfo("DesigningHeatingSensibleExchangeEfficiency", type, "##0.0", null, null));
                dic.Add(35, new GridValueColInfo("IsNonLiving", type, null, null, null));
                dic.Add(36, new GridValueColInfo("SickHouseVentilationCount", type, "#0.0", null, null));
                dic.Add(37, new GridValueColInfo("SickHouseVentilationVolume", type, "###,###,##0", null, null));
                dic.Add(38, new GridValueColInfo("SickHouseJudge", type, null, null, null));

                // 空調情報
                dic.Add(39, new GridValueColInfo("AirConditionCalcType", type, null, null, null));
                // Columns 40 to 42 read through the room's AcSystem, so every room on the same
                // system shows the same name and outdoor number.
                dic.Add(40, new GridValueColInfo("AcSystemNo", type, null, null, null));
                dic.Add(41, new GridValueColInfo("AcSystemName", type, null, null, null));
                dic.Add(42, new GridValueColInfo("OutdoorNumber", type, null, null, null));

                // 設計用屋内条件
                dic.Add(43, new GridValueColInfo("IndoorConditionName", type, null, null, null));
                dic.Add(44, new GridValueColInfo("SummerDB", type, "#0.0", null, null));
                dic.Add(45, new GridValueColInfo("SummerRH", type, "##0.0", null, null));
                dic.Add(46, new GridValueColInfo("SummerWB", type, "#0.0", null, null));
                dic.Add(47, new GridValueColInfo("SummerH", type, "##0.0", null, null));
                // The extra argument 0.0300m is given only for the absolute humidity columns.
                dic.Add(48, new GridValueColInfo("SummerX", type, "0.0000", null, 0.0300m));
                dic.Add(49, new GridValueColInfo("WinterDB", type, "#0.0", null, null));
                dic.Add(50, new GridValueColInfo("WinterRH", type, "##0.0", null, null));
                dic.Add(51, new GridValueColInfo("WinterWB", type, "#0.0", null, null));
                dic.Add(52, new GridValueColInfo("WinterH", type, "##0.0", null, null));
                dic.Add(53, new GridValueColInfo("WinterX", type, "0.0000", null, 0.0300m));

                // 照明負荷
                dic.Add(54, new GridValueColInfo("LightingName", type, null, null, null));
                dic.Add(55, new GridValueColInfo("PowerConsumptionPerUnit", type, "#,##0", null, null));
                dic.Add(56, new GridValueColInfo("LightingCount", type, "#,##0", null, null));
                dic.Add(57, new GridValueColInfo("LightingFormType", type, null, null, null));
                dic.Add(58, new GridValueColInfo("StandardIllumination", type, "#,##0", null, null));
                dic.Add(59, new GridValueColInfo("StandardPower", type, "#,##0.0", null, null));
                dic.Add(60, new GridValueColInfo("Illumination", type, "###,##0", null, null));
                dic.Add(61, new GridValueColInfo("AppRevise", type, "#0.00", null, null));
                dic.Add(62, new GridValueColInfo("Power", type, "##0.0", null, null));
                dic.Add(63, new GridValueColInfo("PowerTotal", type, "###,##0", null, null));

                // 人体負荷
                dic.Add(64, new GridValueColInfo("HumanName", type, null, null, null));
                dic.Add(65, new GridValueColInfo("Density", type, "0.00", null, null));
                dic.Add(66, new GridValueColInfo("HumanCount", type, "##,##0", null, null));
                dic.Add(67, new GridValueColInfo("RoomHumanValueSH", type, "##0", null, null));
                dic.Add(68, new GridValueColInfo("RoomHumanValueLH", type, "##0", null, null));

                // その他の内部発熱
                dic.Add(69, new GridValueColInfo("OtherInnerHeatName", type, null, null, null));
                dic.Add(70, new GridValueColInfo("AppPower", type, "##0", null, null));
                dic.Add(71, new GridValueColInfo("AppLoadRate", type, "0.00", null, null));
                dic.Add(72, new GridValueColInfo("LargeAppPower", type, "###,##0", null, null));
                dic.Add(73, new GridValueColInfo("LargeAppLoadRate", type, "0.00", null, null));
                dic.Add(74, new GridValueColInfo("RoomOtherInnerHeatValueSH", type, "###,##0", null, null));
                dic.Add(75, new GridValueColInfo("RoomOtherInnerHeatValueLH", type, "###,##0", null, null));

                // すきま風負荷
                dic.Add(76, new GridValueColInfo("VentilationCountCooling", type, "#0.0", null, null));
                dic.Add(77, new GridValueColInfo("WindVolumeCooling", type, "###,##0", null, null));
                dic.Add(78, new GridValueColInfo("VentilationCountHeating", type, "#0.0", null, null));
                dic.Add(79, new GridValueColInfo("WindVolumeHeating", type, "###,##0", null, null));
            }

            /// <summary>指定した行の室に新しい空調系統を設定する。</summary>
            /// <param name="row">行</param>
            public void CreateAcSystem(int row)
            {
                var roomElement = this.GetRowItem(row);
                // Example: with 3 systems the room gets "4", the count+1 number.
                if (roomElement != null)
                {
                    // Assigning count+1 goes through the AcSystemNo setter, which creates a new
                    // system and a zone for the room.
                    roomElement.AcSystemNo = (Project.Current.AcContainer.Systems.Count + 1).ToString();
                }
            }

            /// <summary>選択されている行の室要素を取得する。</summary>
            /// <returns>室要素のリスト</returns>
            public List<RoomElement> GetSelectedRoomElementList()
            {
                var list = new List<RoomElement>();
                foreach (var row in this.SelectedRows)
                {
                    // Empty selected rows add null entries, so the list stays aligned with
                    // SelectedRows.
                    list.Add(this.GetRowItem(row));
                }

                return list;
            }

            /// <summary>室要素を指定した行に貼り付ける。</summary>
            /// <param name="row">行</param>
            /// <param name="copyRoomElement">複写元の室要素</param>
            /// <param name="floorName">階名称</param>
            public void PasteRoomElement(int row, RoomElement copyRoomElement, string floorName)
            {
                // A null source clears the target row by deleting its room.
                if (copyRoomElement == null)
                {
                    // 複写元がなければ室を削除する
                    var roomElement = this.GetRowItem(row);
                    if (roomElement != null)
                    {
                        this.RemoveRoom(roomElement);
                        // Refreshes the caches so the emptied row reads as empty.
                        this.Update();
                    }
                    return;
                }

                // The pasted room is a deep clone, so source and target never share model objects.
                var room = copyRoomElement.Room.DeepClone<Room>();

                // Resolves the floor by name, and creates it with a type taken from the name when
                // it is missing, as the FloorName setter does for unknown names.
                var floor = Project.Current.FloorContainer.Items.FirstOrDefault(item => item.Name == floorName);
                if (floor == null)
                {
                    var floorType = Floor.GetFloorType(floorName);
                    floor = Floor.CreateFloor(floorName, floorType);
                    Project.Current.FloorContainer.Items.Add(floor);
                }
                // The pasted room takes the target floor instead of the source room's floor.
                room.FloorUid = floor.Uid;

                var target = this.GetRowItem(row);
                if (target == null)
                {
                    // A new room gets a fresh Uid. A replaced room keeps the target's Uid, so that
                    // links keyed by room Uid stay on the target.
                    room.Uid = Guid.NewGuid();
                    room.Row = row;
                    target = this.CreateRoomElement(row, room);
                }
                else
                {
                    // Replaces the model at the same container position, which keeps the container
                    // in Row order.
                    var index = Project.Current.RoomContainer.Items.IndexOf(target.Room);
                    room.Uid = target.Room.Uid;
                    room.Row = row;
                    Project.Current.RoomContainer.Items[index] = room;
                }

                // Refreshed before AC is reassigned, so that GetRowItem and the lookups below see
                // the pasted room.
                this.Update();

                // 空調系統の付替え
                if (copyRoomElement.IsAirCondition)
                {
                    // If the source's system still exists, the target joins it by number.
                    // Otherwise a non-blank system on the target is cleared.
                    var acSystem = Project.Current.AcContainer.Systems.FirstOrDefault(item => item.Uid == copyRoomElement.AcSystem.Uid);
                    if (acSystem == null)
                    {
                        // The source's system no longer exists. Only a target that holds a real
                        // system is cleared, since clearing an empty number does nothing.
                        if (!target.AcSystem.IsBlank)
                        {
                            target.AcSystemNo = null;
                        }
                    }
                    else
                    {
                        // Goes through the AcSystemNo setter, which creates or moves the target's
                        // AcRoom and zone.
                        target.AcSystemNo = acSystem.SystemNo;
                    }
                }
                else if (target.IsAirCondition)
                {
                    // The source has no AC, so the target's system number is cleared.
                    target.AcSystemNo = null;
                }
            }

            /// <summary>換気方式を変更できるか確認する。</summary>
            /// <param name="roomUid">室UID</param>
            /// <param name="col">列</param>
            /// <returns>変更できる場合はtrue、変更できない場合はfalseを返す。</returns>
            private bool CanChangeVentilationType(Guid roomUid, int col)
            {
                // Any column outside 10 to 13 leaves the type at None.
                var ventilationType = ModelConstants.VentilationTypes.None;
                switch (col)
                {
                    case 10:
                        ventilationType = ModelConstants.VentilationTypes.一種;
                        break;
                    case 11:
                        ventilationType = ModelConstants.VentilationTypes.二種;
                        break;
                    case 12:
                        ventilationType = ModelConstants.VentilationTypes.三種;
                        break;
                    case 13:
                        ventilationType = ModelConstants.VentilationTypes.自然換気;
                        break;
                }

                // Asks the ventilation container whether the room's design equipment allows the
                // new type.
                var result = VContainer.IsRoomVentilationChangeable(Project.Current, roomUid, ventilationType);
                if (!result)
                {
                    this.vm.ShowMessage(
                        "変更した換気方式に沿わない換気設計機種が設定されています。換気設計機種を見直してください。",
                        "諸元入力");
                }

                return result;
            }

            /// <summary>室に設置されている換気系統を削除できるか確認する。</summary>
            /// <param name="roomUid">室UID</param>
            /// <returns>削除できる場合はtrue、削除できない場合はfalseを返す。</returns>
            public bool IsClearRoomVSystem(Guid roomUid)
            {
                var result = true;

                // Without IsShowMessage the check passes silently. The first prompt in an
                // operation clears the flag, so later rooms in that operation pass without asking.
                if (this.IsShowMessage)
                {
                    var vSystems = VContainer.GetVSystems(Project.Current, roomUid);
                    if (vSystems.Any())
                    {
                        // The flag is cleared before asking, so one operation prompts only once.
                        // Later checks in the same operation proceed without asking again.
                        this.IsShowMessage = false;
                        var msg = new MessengerMessage("室に設置されている換気系統が削除されます。よろしいですか?", "諸元入力", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                        // Any answer other than OK returns false and stops the operation.
                        return this.vm.Messenger.Send(msg) == MessageBoxResult.OK;
                    }
                }

                return result;
            }

            /// <summary>室に設置されている室内機を削除できるか確認する。</summary>
            /// <returns>削除できる場合はtrue、削除できない場合はfalseを返す。</returns>
            public bool IsClearRoomIndoor()
            {
                if (this.IsShowMessage)
                {
                    this.IsShowMessage = false;
                    var msg = new MessengerMessage("室に設置されている室内機が削除されます。よろしいですか?", "諸元入力", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                    return this.vm.Messenger.Send(msg) == MessageBoxResult.OK;
                }

                // Returns true when prompts are off, which includes the case where a prompt was
                // already answered in this operation.
                return true;
            }

            #endregion

            private class ElementValueComparer : IComparer<object>
            {
                /// <summary>
                /// Set by RowItems before a descending sort; false by default.
                /// </summary>
                public bool IsDescending { get; set; }

                /// <summary>
                /// Nulls sort last in both directions. Strings use numeric-aware comparison, so "2"
                /// comes before "10". Other values use the default comparer.
                /// </summary>
                public int Compare(object x, object y)
                {
                    // null の比較
                    if (x == null && y == null)
                    {
                        return 0;
                    }

                    if (x == null)
                    {
                        if (!this.IsDescending)
                        {
                            // Ascending: null counts as greater, so it sorts after the non-null
                            // values.
                            return 1;
                        }

                        // Descending: OrderByDescending reverses the result, so returning -1 also
                        // puts null after the non-null values.
                        return -1;
                    }

                    if (y == null)
                    {
                        if (!this.IsDescending)
                        {
                            return -1;
                        }

                        return 1;
                    }

                    var xString = x as string;
                    if (xString != null)
                    {
                        var yString = y as string;
                        if (yString != null)
                        {
                            return TextTools.CompareNumberTo(xString, yString);
                        }
                    }

                    // Other pairs, including a string against a non-string, go to the default
                    // comparer, which relies on IComparable.
                    return Comparer<object>.Default.Compare(x, y);
                }
            }

            /// <summary>
            /// Values are the grid column numbers and match the keys InitDic registers. The two
            /// must stay in step.
            /// </summary>
            public enum RoomCols : int
            {
                室情報_使用状況 = 0,
                室情報_階 = 1,
                室情報_室番号 = 2,
                室情報_室名 = 3,
                室情報_室面積 = 4,
                室情報_空調室 = 5,
                室情報_階高 = 6,
                室情報_天井高 = 7,
                室情報_室容積 = 8,
                室情報_諸元グループ = 9,
                換気情報_換気方式_1種 = 10,
                換気情報_換気方式_2種 = 11,
                換気情報_換気方式_3種 = 12,
                換気情報_換気方式_方式なし = 13,
                換気情報_人員密度 = 14,
                換気情報_人数 = 15,
                換気情報_単位換気量 = 16,
                換気情報_換気量1 = 17,
                換気情報_換気回数 = 18,
                換気情報_換気量2 = 19,
                換気情報_一人当たりの占有面積 = 20,
                換気情報_有効換気量 = 21,
                換気情報_特殊換気_詳細入力 = 22,
                換気情報_特殊換気_計算ボタン = 23,
                換気情報_特殊換気_計算方法 = 24,
                換気情報_特殊換気_換気量 = 25,
                換気情報_特殊換気_備考 = 26,
                換気情報_必要換気量_直接入力 = 27,
                換気情報_必要換気量 = 28,
                換気情報_設計換気量_直接入力 = 29,
                換気情報_設計換気量 = 30,
                換気情報_設計エンタルピー交換効率_冷房 = 31,
                換気情報_設計エンタルピー交換効率_暖房 = 32,
                換気情報_設計顕熱交換効率_冷房 = 33,
                換気情報_設計顕熱交換効率_暖房 = 34,
                換気情報_シックハウス_非居室 = 35,
                換気情報_シックハウス_換気回数 = 36,
                換気情報_シックハウス_換気量 = 37,
                換気情報_シックハウス_判定 = 38,
                /// <summary>
                /// Columns 39 to 79 form the AC-dependent block. For rooms without air conditioning
                /// they are locked, hidden, and given a null sort value.
                /// </summary>
                空調情報_空調負荷区分 = 39,
                空調情報_空調系統No = 40,
                空調情報_空調系統名 = 41,
                空調情報_室外機機器番号 = 42,
                設計用屋内条件_参照室名 = 43,
                設計用屋内条件_夏期_乾球温度 = 44,
                設計用屋内条件_夏期_相対湿度 = 45,
                設計用屋内条件_夏期_湿球温度 = 46,
                設計用屋内条件_夏期_比エンタルピー = 47,
                設計用屋内条件_夏期_絶対湿度 = 48,
                設計用屋内条件_冬期_乾球温度 = 49,
                設計用屋内条件_冬期_相対湿度 = 50,
                設計用屋内条件_冬期_湿球温度 = 51,
                設計用屋内条件_冬期_比エンタルピー = 52,
                設計用屋内条件_冬期_絶対湿度 = 53,
                照明負荷_参照室名 = 54,
                照明負荷_単位消費電力 = 55,
                照明負荷_台数 = 56,
                照明負荷_形式 = 57,
                照明負荷_設計照度 = 58,
                照明負荷_消費電力 = 59,
                照明負荷_補正照度 = 60,
                照明負荷_補正 = 61,
                照明負荷_W_m2 = 62,
                照明負荷_W_室 = 63,
                人体負荷_参照室名 = 64,
                人体負荷_人員密度 = 65,
                人体負荷_人員 = 66,
                人体負荷_顕熱 = 67,
                人体負荷_潜熱 = 68,
                内部発熱負荷_参照室名 = 69,
                内部発熱負荷_消費電力 = 70,
                内部発熱負荷_負荷率 = 71,
                内部発熱負荷_大形_消費電力 = 72,
                内部発熱負荷_大形_負荷率 = 73,
                内部発熱負荷_その他_顕熱 = 74,
                内部発熱負荷_その他_潜熱 = 75,
                すきま風負荷_夏期_換気回数 = 76,
                すきま風負荷_夏期_風量 = 77,
                すきま風負荷_冬期_換気回数 = 78,
                すきま風負荷_冬期_風量 = 79,
            }
        }

        /// <summary>シートに表示されている列の表示・非表示を制御するユーティリティー</summary>
        public class RoomElementGridColumnVisibility : IColumnVisibility
        {
            /// <summary>親</summary>
            private readonly RoomElementViewModel vm;

            /// <summary>コンストラクタ</summary>
            public RoomElementGridColumnVisibility(RoomElementViewModel vm)
            {
                this.vm = vm;
            }

            /// <summary>
            /// The rules are tried in order and the first match decides; a column that no rule
            /// claims is hidden.
            /// </summary>
            public bool IsVisible(int col)
            {
                // フラグ
                if (col == 0 && RoomElementViewModel.IsVisibleRoomUsedColumn == false)
                {
                    // Column 0 is hidden whenever IsVisibleRoomUsedColumn is false. When it is
                    // true, the column still shows only in all-columns mode, since no mode rule
                    // below covers it.
                    return false;
                }

                // 固定表示列
                if (col >= 1 && col <= 5)
                {
                    // Columns 1 to 5 show in every mode, so MoveCursor always finds a visible
                    // column.
                    return true;
                }

                // すべて列
                if (this.vm.IsAll)
                {
                    // In all-columns mode the draft columns 76 to 79 also depend on
                    // IsDraftVisible. In draft mode the last rule shows them regardless.
                    if (col >= 76 && col <= 79 && !this.vm.IsDraftVisible)
                    {
                        return false;
                    }
                    return true;
                }

                // 室情報
                if (this.vm.IsRoom && (col >= 6 && col <= 9))
                {
                    // Example: in 室情報 mode columns 1 to 9 show and all others are hidden.
                    return true;
                }

                // 換気情報
                if (this.vm.IsVentilation && (col >= 10 && col <= 38))
                {
                    return true;
                }

                // 空調情報
                if (this.vm.IsAirCondition && (col >= 39 && col <= 42))
                {
                    return true;
                }

                // 設計用屋内条件
                if (this.vm.IsIndoorConditon && (col >= 43 && col <= 53))
                {
                    return true;
                }

                // 照明負荷
                if (this.vm.IsLighting && (col >= 54 && col <= 63))
                {
                    return true;
                }

                // 人体負荷
                if (this.vm.IsHuman && (col >= 64 && col <= 68))
                {
                    return true;
                }

                // その他の内部発熱
                if (this.vm.IsOtherInnerHeat && (col >= 69 && col <= 75))
                {
                    return true;
                }

                // すきま風負荷
                if (this.vm.IsDraft && (col >= 76 && col <= 79))
                {
                    return true;
                }

                // その他
                return false;
            }
        }

        /// <summary>ILockedのCellView</summary>
        public class RoomElementGridCellView : ICellView
        {
            /// <summary>親</summary>
            private readonly RoomElementGrid viewModelGrid;

            /// <summary>コンストラクタ</summary>
            public RoomElementGridCellView(RoomElementGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            public bool? IsLocked(int row, int col)
            {
                var locked = new bool?(false);

                {
                    object[] args = { this, row, col, locked };
                    // The plugin receives this cell view, the cell and the default lock. If it
                    // takes over, args[3] holds its answer.
                    if (!BelnedexFw.Common.PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), args))
                    {
                        // A plugin may decide the lock, in which case args[3] holds its result.
                        return new bool?((bool)args[3]); // locked をそのまま return
                    }
                }

                var re = this.viewModelGrid.GetRowItem(row);
                if (re == null)
                {
                    // IsEnabled
                    if (col >= (int)RoomElementGrid.RoomCols.換気情報_人員密度
                        && col <= (int)RoomElementGrid.RoomCols.すきま風負荷_冬期_風量)
                    {
                        // Empty rows lock columns 14 to 79, so a new room can only be started from
                        // columns 0 to 13.
                        return true;
                    }

                    // Null leaves the cell's lock state to the grid default.
                    return null;
                }

                // Read once and passed to the group comparisons, where it forces a lock.
                var isBloopMode = Root.Current.StartParam.IsBloopMode;
                if (col == (int)RoomElementGrid.RoomCols.室情報_階)
                {
                    // Floor, floor height and ceiling height lock only in IsBloopMode. Otherwise
                    // null leaves them to the grid default and skips every rule below.
                    return isBloopMode ? new bool?(true) : null;
                }

                if (col == (int)RoomElementGrid.RoomCols.室情報_階高)
                {
                    return isBloopMode ? new bool?(true) : null;
                }

                if (col == (int)RoomElementGrid.RoomCols.室情報_天井高)
                {
                    return isBloopMode ? new bool?(true) : null;
                }

                // Group locks come first. A column that the group does not lock falls through to
                // the mode-based rules below.
                if (re.RoomGroupUid != null)
                {
                    var roomGroup = Project.Current.RoomGroupContainer.Items.FirstOrDefault(item => item.Uid == re.RoomGroupUid);
                    if (roomGroup != null)
                    {
                        switch (col)
                        {
                            case (int)RoomElementGrid.RoomCols.換気情報_換気方式_1種:
                            case (int)RoomElementGrid.RoomCols.換気情報_換気方式_2種:
                            case (int)RoomElementGrid.RoomCols.換気情報_換気方式_3種:
                            case (int)RoomElementGrid.RoomCols.換気情報_換気方式_方式なし:
                                // A group's ventilation type locks the type columns while the room
                                // still matches it. In IsBloopMode they are always locked.
                                if (isBloopMode
                                    || (roomGroup.Ventilation.VentilationType != ModelConstants.VentilationTypes.None && roomGroup.Ventilation.VentilationType == re.Room.Ventilation.VentilationType))
                                {
                                    return new bool?(true);
                                }
                                break;
                            case (int)RoomElementGrid.RoomCols.換気情報_人員密度:
                            case (int)RoomElementGrid.RoomCols.換気情報_人数:
                                // Density and count lock together: either value matching the group
                                // locks both columns.
                                if (this.CompareRoomGroupToRoom(roomGroup.Ventilation.PeopleDensity, re.PeopleDensity, isBloopMode)
                                    || this.CompareRoomGroupToRoom(roomGroup.Ventilation.PeopleCount, re.PeopleCount, isBloopMode))
                                {
                                    return new bool?(true);
                                }
                                break;
                            case (int)RoomElementGrid.RoomCols.換気情報_単位換気量:
                                // Some comparisons omit isBloopMode, so those columns are not
                                // forced locked in IsBloopMode.
                                if (this.CompareRoomGroupToRoom(roomGroup.Ventilation.PeopleAirVolume, re.PeopleAirVolume))
                                {
                                    return new bool?(true);
                                }
                                break;
                            case (int)RoomElementGrid.RoomCols.換気情報_換気回数:
                                if (this.CompareRoomGroupToRoom(roomGroup.Ventilation.VentilationCount, re.VentilationCount, isBloopMode))
                                {
                                    return new bool?(true);
                                }
                                break;
                            case (int)RoomElementGrid.RoomCols.換気情報_一人当たりの占有面積:
                                if (this.CompareRoomGroupToRoom(roomGroup.Ventilation.OccupancyAreaPerPerson, re.OccupancyAreaPerPerson))
                                {
                                    return new bool?(true);
                                }
                                break;
                            case (int)RoomElementGrid.RoomCols.換気情報_シックハウス_換気回数:
                                if (this.CompareRoomGroupToRoom(roomGroup.Ventilation.SickHouseVentilationCount, re.SickHouseVentilationCount))
                                {
                                    return new bool?(true);
                                }
                                break;

                            // Indoor condition, lighting, human and inner-heat columns are checked
                            // here. Each section applies only while the room still uses the
                            // group's preset name.
                            default:
                                {
                                    // 設計用屋内条件
                                    if (!string.IsNullOrWhiteSpace(roomGroup.IndoorCondition.Name))
                                    {
                                        // Group indoor values lock only while the room still uses
                                        // the group's condition name, and both are direct input.
                                        if (roomGroup.IndoorCondition.Name == re.IndoorConditionName)
                                        {
                                            // The indoor condition name locks as soon as it
                                            // matches the group's name.
                                            if (col == (int)RoomElementGrid.RoomCols.設計用屋内条件_参照室名)
                                            {
                                                return new bool?(true);
                                            }
                                            else
                                            {
                                                if (roomGroup.IndoorCondition.IsDirectInput && re.Room.IndoorCondition.IsDirectInput)
                                                {
                                                    switch (col)
                                                    {
                                                        case (int)RoomElementGrid.RoomCols.設計用屋内条件_夏期_乾球温度:
                                                            if (this.CompareRoomGroupToRoom(roomGroup.IndoorCondition.Summer.DB, re.SummerDB, isBloopMode))
                                                            {
                                                                return new bool?(true);
                                                            }
                                                            break;
                                                        case (int)RoomElementGrid.RoomCols.設計用屋内条件_夏期_相対湿度:
                                                            if (this.CompareRoomGroupToRoom(roomGroup.IndoorCondition.Summer.RH, re.SummerRH, isBloopMode))
                                                            {
                                                                return new bool?(true);
                                                            }
                                                            break;
                                                        case (int)RoomElementGrid.RoomCols.設計用屋内条件_夏期_湿球温度:
                                                            if (this.CompareRoomGroupToRoom(roomGroup.IndoorCondition.Summer.WB, re.SummerWB))
                                                            {
                                                                return new bool?(true);
                                                            }
                                                            break;
                                                        case (int)RoomElementGrid.RoomCols.設計用屋内条件_夏期_比エンタルピー:
                                                            if (this.CompareRoomGroupToRoom(roomGroup.IndoorCondition.Summer.H, re.SummerH))
                                                            {
                                                                return new bool?(true);
                                                            }
                                                            break;
                                                        case (int)RoomElementGrid.RoomCols.設計用屋内条件_夏期_絶対湿度:
                                                            if (this.CompareRoomGroupToRoom(roomGroup.IndoorCondition.Summer.X, re.SummerX))
                                                            {
                                                                return new bool?(true);
                                                            }
                                                            break;
                                                        case (int)RoomElementGrid.RoomCols.設計用屋内条件_冬期_乾球温度:
                                                            if (this.CompareRoomGroupToRoom(roomGroup.IndoorCondition.Winter.DB, re.WinterDB, isBloopMode))
                                                            {
                                                                return new bool?(true);
                                                            }
                                                            break;
                                                        case (int)RoomElementGrid.RoomCols.設計用屋内条件_冬期_相対湿度:
                                                            if (this.CompareRoomGroupToRoom(roomGroup.IndoorCondition.Winter.RH, re.WinterRH, isBloopMode))
                                                            {
                                                                return new bool?(true);
                                                            }
                                                            break;
                                                        case (int)RoomElementGrid.RoomCols.設計用屋内条件_冬期_湿球温度:
                                                            if (this.CompareRoomGroupToRoom(roomGroup.IndoorCondition.Winter.WB, re.WinterWB))
                                                            {
                                                                return new bool?(true);
                                                            }
                                                            break;
                                                        case (int)RoomElementGrid.RoomCols.設計用屋内条件_冬期_比エンタルピー:
                                                            if (this.CompareRoomGroupToRoom(roomGroup.IndoorCondition.Winter.H, re.WinterH))
                                                            {
                                                                return new bool?(true);
                                                            }
                                                            break;
                                                        case (int)RoomElementGrid.RoomCols.設計用屋内条件_冬期_絶対湿度:
                                                            if (this.CompareRoomGroupToRoom(roomGroup.IndoorCondition.Winter.X, re.WinterX))
                                                            {
                                                                return new bool?(true);
                                                            }
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // 照明負荷
                                    if (!string.IsNullOrWhiteSpace(roomGroup.Lighting.Name))
                                    {
                                        if (roomGroup.Lighting.Name == re.LightingName)
                                        {
                                            if (col == (int)RoomElementGrid.RoomCols.照明負荷_参照室名)
                                            {
                                                return new bool?(true);
                                            }
                                            else if (roomGroup.Lighting.IsDirectInput && re.Room.Lighting.IsDirectInput)
                                            {
                                                // In direct input, W/m2 and W/room lock when the
                                                // room's W/m2 equals the group's.
                                                if ((int)RoomElementGrid.RoomCols.照明負荷_W_m2 <= col
                                                    && col <= (int)RoomElementGrid.RoomCols.照明負荷_W_室
                                                    && this.CompareRoomGroupToRoom(roomGroup.Lighting.Power, re.Power, isBloopMode))
                                                {
                                                    return new bool?(true);
                                                }
                                            }
                                            else if (roomGroup.Lighting.IsClacByPower && re.Room.Lighting.IsClacByPower)
                                            {
                                                switch (col)
                                                {
                                                    case (int)RoomElementGrid.RoomCols.照明負荷_単位消費電力:
                                                        if (this.CompareRoomGroupToRoom(roomGroup.Lighting.OnePower, re.PowerConsumptionPerUnit))
                                                        {
                                                            return new bool?(true);
                                                        }
                                                        break;

                                                    case (int)RoomElementGrid.RoomCols.照明負荷_台数:
                                                        if (this.CompareRoomGroupToRoom(roomGroup.Lighting.Count, re.LightingCount))
                                                        {
                                                            return new bool?(true);
                                                        }
                                                        break;
                                                }
                                            }

                                            // These checks run in any lighting mode once the room
                                            // uses the group's lighting name.
                                            switch (col)
                                            {
                                                case (int)RoomElementGrid.RoomCols.照明負荷_形式:
                                                    if (roomGroup.Lighting.LightingFormType != ModelConstants.LightingFormTypes.None && roomGroup.Lighting.LightingFormType == re.Room.Lighting.LightingFormType)
                                                    {
                                                        return new bool?(true);
                                                    }
                                                    break;
                                                case (int)RoomElementGrid.RoomCols.照明負荷_補正照度:
                                                    if (this.CompareRoomGroupToRoom(roomGroup.Lighting.Illumination, re.Illumination))
                                                    {
                                                        return new bool?(true);
                                                    }
                                                    break;
                                                case (int)RoomElementGrid.RoomCols.照明負荷_補正:
                                                    if (this.CompareRoomGroupToRoom(roomGroup.Lighting.AppRevise, re.AppRevise))
                                                    {
                                                        return new bool?(true);
                                                    }
                                                    break;
                                            }
                                        }
                                    }

                                    // 人体負荷
                                    if (!string.IsNullOrWhiteSpace(roomGroup.Human.Name))
                                    {
                                        if (roomGroup.Human.Name == re.HumanName)
                                        {
                                            if (col == (int)RoomElementGrid.RoomCols.人体負荷_参照室名)
                                            {
                                                return new bool?(true);
                                            }
                                            else if (roomGroup.Human.IsDirectInput && re.Room.Human.IsDirectInput)
                                            {
                                                switch (col)
                                                {
                                                    case (int)RoomElementGrid.RoomCols.人体負荷_顕熱:
                                                        if (this.CompareRoomGroupToRoom(roomGroup.Human.ValueSH, re.RoomHumanValueSH, isBloopMode))
                                                        {
                                                            return new bool?(true);
                                                        }
                                                        break;
                                                    case (int)RoomElementGrid.RoomCols.人体負荷_潜熱:
                                                        if (this.CompareRoomGroupToRoom(roomGroup.Human.ValueLH, re.RoomHumanValueLH, isBloopMode))
                                                        {
                                                            return new bool?(true);
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                    }

                                    // その他の内部発熱
                                    if (!string.IsNullOrWhiteSpace(roomGroup.OtherInnerHeat.Name))
                                    {
                                        if (roomGroup.OtherInnerHeat.Name == re.OtherInnerHeatName)
                                        {
                                            if (col == (int)RoomElementGrid.RoomCols.内部発熱負荷_参照室名)
                                            {
                                                return new bool?(true);
                                            }
                                            else
                                            {
                                                if (roomGroup.OtherInnerHeat.IsDirectInput && re.Room.OtherInnerHeat.IsDirectInput)
                                                {
                                                    if (col == (int)RoomElementGrid.RoomCols.内部発熱負荷_消費電力)
                                                    {
                                                        if (this.CompareRoomGroupToRoom(roomGroup.OtherInnerHeat.AppPower, re.AppPower, isBloopMode))
                                                        {
                                                            return new bool?(true);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    switch (col)
                                    {
                                        case (int)RoomElementGrid.RoomCols.内部発熱負荷_負荷率:
                                            if (this.CompareRoomGroupToRoom(roomGroup.OtherInnerHeat.AppLoadRate, re.AppLoadRate))
                                            {
                                                return new bool?(true);
                                            }
                                            break;
                                        case (int)RoomElementGrid.RoomCols.内部発熱負荷_大形_消費電力:
                                            if (this.CompareRoomGroupToRoom(roomGroup.OtherInnerHeat.LargeAppPower, re.LargeAppPower))
                                            {
                                                return new bool?(true);
                                            }
                                            break;
                                        case (int)RoomElementGrid.RoomCols.内部発熱負荷_大形_負荷率:
                                            if (this.CompareRoomGroupToRoom(roomGroup.OtherInnerHeat.LargeAppLoadRate, re.LargeAppLoadRate))
                                            {
                                                return new bool?(true);
                                            }
                                            break;
                                        case (int)RoomElementGrid.RoomCols.内部発熱負荷_その他_顕熱:
                                            if (this.CompareRoomGroupToRoom(roomGroup.OtherInnerHeat.ValueSH, re.RoomOtherInnerHeatValueSH))
                                            {
                                                return new bool?(true);
                                            }
                                            break;
                                        case (int)RoomElementGrid.RoomCols.内部発熱負荷_その他_潜熱:
                                            if (this.CompareRoomGroupToRoom(roomGroup.OtherInnerHeat.ValueLH, re.RoomOtherInnerHeatValueLH))
                                            {
                                                return new bool?(true);
                                            }
                                            break;
                                    }
                                    // Ends the default branch. Columns that the group did not lock
                                    // go on to the rules below.
                                    break;
                                }
                        }
                    }
                }

                // 空調情報
                if (re.IsAirCondition)
                {
                    // 空調系統名
                    if (col == (int)RoomElementGrid.RoomCols.空調情報_空調系統名)
                    {
                        // The system name is locked until the room holds a real system.
                        if (re.AcSystem == null || re.AcSystem.IsBlank)
                        {
                            return new bool?(true);
                        }
                    }

                    // 室外機機器番号
                    if (col == (int)RoomElementGrid.RoomCols.空調情報_室外機機器番号)
                    {
                        // The outdoor number is locked until an outdoor unit is selected.
                        if (re.AcSystem == null || re.AcSystem.OutdoorSelectionInfo == null)
                        {
                            return new bool?(true);
                        }
                    }
                }
                else
                {
                    // Rooms without air conditioning lock every column from the load type through
                    // the draft columns.
                    if ((col >= (int)RoomElementGrid.RoomCols.空調情報_空調負荷区分) && (col <= (int)RoomElementGrid.RoomCols.すきま風負荷_冬期_風量))
                    {
                        return new bool?(true);
                    }
                }

                // 換気情報　→　特殊換気量詳細計算書を使用する
                if (col == (int)RoomElementGrid.RoomCols.換気情報_特殊換気_計算ボタン)
                {
                    // The button is locked unless the room uses the detail input.
                    if (re.Room.Ventilation.IsSpecialVentilationDetail == false)
                    {
                        return new bool?(true);
                    }
                }

                // The calculation method is always locked; it only shows the detail input's type.
                if (col == (int)RoomElementGrid.RoomCols.換気情報_特殊換気_計算方法)
                {
                    return new bool?(true);
                }

                // The volume is locked while the detail input supplies it.
                if ((col == (int)RoomElementGrid.RoomCols.換気情報_特殊換気_換気量) && (re.Room.Ventilation.IsSpecialVentilationDetail == true))
                {
                    return new bool?(true);
                }

                // 換気量
                if (col == (int)RoomElementGrid.RoomCols.換気情報_必要換気量)
                {
                    // Locked unless directly entered. When directly entered, null also skips the
                    // rules below.
                    if (re.IsNVVolumeDirectInput == false)
                    {
                        return new bool?(true);
                    }
                    else
                    {
                        return null;
                    }
                }

                // 設計換気量
                if (col == (int)RoomElementGrid.RoomCols.換気情報_設計換気量)
                {
                    // Same rule as the necessary volume, applied to the design volume.
                    if (re.IsDesigningVolumeDirectInput == false)
                    {
                        return new bool?(true);
                    }
                    else
                    {
                        return null;
                    }
                }

                // 設計エンタルピー交換効率
                if (col == (int)RoomElementGrid.RoomCols.換気情報_設計エンタルピー交換効率_冷房
                    || col == (int)RoomElementGrid.RoomCols.換気情報_設計エンタルピー交換効率_暖房)
                {
                    // Enthalpy and sensible efficiencies are exclusive. Whichever pair has a value
                    // locks the other pair while that pair is empty.
                    if (StringTools.IsNullOrEmpty(re.DesigningCoolingEnthalpyExchangeEfficiency)
                        && StringTools.IsNullOrEmpty(re.DesigningHeatingEnthalpyExchangeEfficiency))
                    {
                        if (!StringTools.IsNullOrEmpty(re.DesigningCoolingSensibleExchangeEfficiency)
                            || !StringTools.IsNullOrEmpty(re.DesigningHeatingSensibleExchangeEfficiency))
                        {
                            return new bool?(true);
                        }
                    }

                    return null;
                }

                // 設計顕熱交換効率
                if (col == (int)RoomElementGrid.RoomCols.換気情報_設計顕熱交換効率_冷房
                    || col == (int)RoomElementGrid.RoomCols.換気情報_設計顕熱交換効率_暖房)
                {
                    if (StringTools.IsNullOrEmpty(re.DesigningCoolingSensibleExchangeEfficiency)
                        && StringTools.IsNullOrEmpty(re.DesigningHeatingSensibleExchangeEfficiency))
                    {
                        if (!StringTools.IsNullOrEmpty(re.DesigningCoolingEnthalpyExchangeEfficiency)
                            || !StringTools.IsNullOrEmpty(re.DesigningHeatingEnthalpyExchangeEfficiency))
                        {
                            return new bool?(true);
                        }
                    }

                    return null;
                }

                // シックハウス　換気回数
                if (col == (int)RoomElementGrid.RoomCols.換気情報_シックハウス_換気回数)
                {
                    // Non-living rooms lock the count, matching the getter that shows null for
                    // them.
                    if (re.IsNonLiving == true)
                    {
                        return new bool?(true);
                    }
                    return null;
                }

                if (col >= (int)RoomElementGrid.RoomCols.設計用屋内条件_夏期_乾球温度
                    && col <= (int)RoomElementGrid.RoomCols.設計用屋内条件_夏期_絶対湿度)
                {
                    // Summer indoor values are editable only for a direct-input condition; the
                    // winter block below follows the same rule.
                    if (!re.Room.IndoorCondition.IsDirectInput)
                    {
                        return new bool?(true);
                    }
                }

                if (col >= (int)RoomElementGrid.RoomCols.設計用屋内条件_冬期_乾球温度
                    && col <= (int)RoomElementGrid.RoomCols.設計用屋内条件_冬期_絶対湿度)
                {
                    if (!re.Room.IndoorCondition.IsDirectInput)
                    {
                        return new bool?(true);
                    }
                }

                // 照明負荷
                if (re.Room.Lighting.IsDirectInput)
                {
                    // Direct input locks everything from unit power through correction, leaving
                    // W/m2 and the total editable.
                    if (col >= (int)RoomElementGrid.RoomCols.照明負荷_単位消費電力
                        && col <= (int)RoomElementGrid.RoomCols.照明負荷_補正)
                    {
                        return new bool?(true);
                    }
                }
                else if (re.Room.Lighting.IsClacByPower)
                {
                    // Calc-by-power locks the columns from form through W/room, leaving unit power
                    // and count editable.
                    if (col >= (int)RoomElementGrid.RoomCols.照明負荷_形式
                        && col <= (int)RoomElementGrid.RoomCols.照明負荷_W_室)
                    {
                        return new bool?(true);
                    }
                }
                else
                {
                    //台数
                    if (col == (int)RoomElementGrid.RoomCols.照明負荷_単位消費電力
                        || col == (int)RoomElementGrid.RoomCols.照明負荷_台数
                        || col == (int)RoomElementGrid.RoomCols.照明負荷_W_m2
                        || col == (int)RoomElementGrid.RoomCols.照明負荷_W_室)
                    {
                        // The calculated mode locks unit power, count, W/m2 and W/room. Columns 57
                        // to 61 are not locked by this rule.
                        return new bool?(true);
                    }
                }

                if (col >= (int)RoomElementGrid.RoomCols.人体負荷_人員密度
                    && col <= (int)RoomElementGrid.RoomCols.人体負荷_潜熱)
                {
                    // Human density through latent heat lock unless the human preset is direct
                    // input.
                    if (!re.Room.Human.IsDirectInput)
                    {
                        return new bool?(true);
                    }
                }

                if (col == (int)RoomElementGrid.RoomCols.内部発熱負荷_消費電力)
                {
                    // Inner-heat power is editable only for a direct-input preset.
                    if (!re.Room.OtherInnerHeat.IsDirectInput)
                    {
                        return new bool?(true);
                    }
                }

                // No rule applies; null leaves the lock to the grid default.
                return null;
            }

            /// <summary>
            /// RoomGroupの値をRoomの値と比較する。
            /// </summary>
            /// <param name="roomGroupValue"></param>
            /// <param name="roomValue"></param>
            /// <param name="isBloopMode"></param>
            /// <returns></returns>
            private bool CompareRoomGroupToRoom(decimal? roomGroupValue, decimal? roomValue, bool isBloopMode = false)
            {
                // IsBloopMode short-circuits to true, so every call that passes it locks the
                // column.
                if (isBloopMode)
                {
                    return true;
                }

                // Null on either side never matches, so a null group value never locks the room's
                // cell.
                if (roomGroupValue != null && roomValue != null && roomGroupValue == roomValue)
                {
                    // Example: 0.2 against 0.2 locks; 0.2 against null, or null against null, does
                    // not.
                    return true;
                }

                return false;
            }

            public bool IsValueVisible(int row, int col)
            {
                var re = this.viewModelGrid.GetRowItem(row);
                // Empty rows show no values.
                if (re == null)
                {
                    return false;
                }

                // 空調
                if (col >= (int)RoomElementGrid.RoomCols.空調情報_空調負荷区分
                    && col <= (int)RoomElementGrid.RoomCols.すきま風負荷_冬期_風量)
                {
                    if (!re.IsAirCondition)
                    {
                        // Non-AC rooms hide columns 39 to 79.
                        return false;
                    }
                }

                if (col == (int)RoomElementGrid.RoomCols.照明負荷_単位消費電力
                    || col == (int)RoomElementGrid.RoomCols.照明負荷_台数)
                {
                    // Unit power and count are shown only in calc-by-power mode.
                    return re.Room.Lighting.IsClacByPower ? true : false;
                }

                if (col == (int)RoomElementGrid.RoomCols.照明負荷_形式
                    || col == (int)RoomElementGrid.RoomCols.照明負荷_補正)
                {
                    // Form and correction show only in the calculated mode, that is neither direct
                    // input nor calc-by-power.
                    return (re.Room.Lighting.IsDirectInput || re.Room.Lighting.IsClacByPower) ? false : true;
                }

                return true;
            }
        }

        /// <summary>室要素を挿入する</summary>
        public class InsertRows : IEditRows
        {
            /// <summary>親</summary>
            private readonly RoomElementViewModel vm;
            /// <summary>
            /// The grid whose rooms are shifted.
            /// </summary>
            private readonly RoomElementGrid viewModelGrid;

            /// <summary>コンストラクタ</summary>
            public InsertRows(RoomElementViewModel vm, RoomElementGrid viewModelGrid)
            {
                this.vm = vm;
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// 設定できるかどうかを返す。
            /// </summary>
            /// <returns>True:設定できる,False:設定できない</returns>
            public bool CanEditRows()
            {
                var result = true;

                // With no rooms, any insert is allowed.
                if (this.viewModelGrid.RowItems.Any())
                {
                    // While unsorted, the last element has the highest Row.
                    var lastRoom = this.viewModelGrid.RowItems.LastOrDefault();

                    int maxRoomCount = EditionManager.GetMaxRoomCount(Root.EditionMode);
                    // Rows are 0-based. Inserting n rows must keep the last room below
                    // maxRoomCount. Example: with a limit of 100 and the last room at 97,
                    // inserting 3 is refused.
                    if (lastRoom.Row + this.viewModelGrid.SelectedRows.Count > maxRoomCount - 1)
                    {
                        this.vm.ShowMessage("入力した行がシート外にはみ出してしまうため、行挿入できません。", "諸元入力");
                        result = false;
                    }
                }

                return result;
            }

            /// <summary>
            /// 確認メッセージを表示する。
            /// </summary>
            public MessageBoxResult WhetherEditRow(int row)
            {
                // No confirmation is asked for inserts.
                return MessageBoxResult.None;
            }

            /// <summary>
            /// 指定した行数分挿入する。
            /// </summary>
            /// <param name="startRow">開始行</param>
            /// <param name="RowCount">シフトする行数</param>
            /// <returns>True:設定できた,False:設定できなかった</returns>
            public bool EditRows(int startRow, int RowCount)
            {
                // Inserting is a downward shift of every room at or after startRow.
                return this.ShiftRows(startRow, RowCount);
            }

            public bool ShiftRows(int startRow, int shiftRowCount)
            {
                var result = false;

                var room = this.viewModelGrid.RowItems.LastOrDefault();
                if (room != null)
                {
                    var lastRow = room.Row;

                    // Shifts from the bottom up, so that moved rooms never land on rows not yet
                    // processed.
                    for (var n = lastRow; n >= startRow; n--)
                    {
                        // In unsorted mode the lookups use the Row dictionary built before the
                        // first Row change, so each n finds the room that was at n before
                        // shifting, and no room moves twice. Example: rooms at 3 and 4, with 2
                        // rows inserted at 3: 4 moves to 6, then 3 moves to 5.
                        var temp = this.viewModelGrid.GetRowItem(n);
                        if (temp != null)
                        {
                            temp.Row += shiftRowCount;
                        }
                    }

                    result = true;

                    // Drops the Row dictionary so that the next lookup rebuilds it with the new
                    // Rows.
                    this.viewModelGrid.Update();
                }

                return result;
            }
        }

        /// <summary>室要素を削除する</summary>
        public class DeleteRows : IEditRows
        {
            private readonly RoomElementGrid viewModelGrid;

            /// <summary>コンストラクタ</summary>
            public DeleteRows(RoomElementViewModel vm, RoomElementGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// 設定できるかどうかを返す。
            /// </summary>
            /// <returns>True:設定できる,False:設定できない</returns>
            public bool CanEditRows()
            {
                // Delegates to the selection-based check, which may prompt about ventilation
                // systems and indoor appliances.
                return this.viewModelGrid.CanClearRoom();
            }

            /// <summary>
            /// 確認メッセージを表示する。
            /// </summary>
            public MessageBoxResult WhetherEditRow(int row)
            {
                // No extra confirmation per row.
                return MessageBoxResult.None;
            }

            /// <summary>
            /// 指定した行数分削除する。
            /// </summary>
            /// <param name="startRow">開始行</param>
            /// <param name="RowCount">シフトする行数</param>
            /// <returns>True:設定できた,False:設定できなかった</returns>
            public bool EditRows(int startRow, int RowCount)
            {
                var delItems = new List<RoomElement>();
                for (var n = startRow; n < (startRow + RowCount); n++)
                {
                    // Lookups here use the caches from before the delete, so every row in the
                    // block is still found while rooms are being removed from the container.
                    var re = this.viewModelGrid.GetRowItem(n);
                    if (re != null)
                    {
                        // Kept so that the sorted branch below can read their Rows.
                        delItems.Add(re);

                        // 室と関連する機器を削除
                        RoomContainer.DeleteRoomDevice(Project.Current, re.Room);

                        // 室を削除
                        Project.Current.RoomContainer.Items.Remove(re.Room);
                    }
                }

                var result = false;

                // When sorted, the rooms after each deleted room move up by one.
                if (this.viewModelGrid.IsSorted)
                {
                    foreach (var sortRoomElement in delItems)
                    {
                        var itemList = this.viewModelGrid.RowItems.Where(item => item.Row > sortRoomElement.Row);
                        foreach (var item in itemList)
                        {
                            item.Row--;
                            result = true;
                        }
                    }
                }
                else
                {
                    // The rows below the deleted block move up by the block size. They are not
                    // rebuilt here, so the caller must refresh the grid.
                    result = this.ShiftRows(startRow + RowCount, -1 * RowCount);
                }

                return result;
            }

            /// <summary>
            /// Same bottom-up shift as InsertRows.ShiftRows, but without the Update. Example:
            /// deleting rows 2 and 3 calls this with start 4 and -2, so a room at 5 moves to 3.
            /// </summary>
            public bool ShiftRows(int startRow, int shiftRowCount)
            {
                var result = false;

                var room = this.viewModelGrid.RowItems.LastOrDefault();
                if (room != null)
                {
                    var lastRow = room.Row;

                    for (var n = lastRow; n >= startRow; n--)
                    {
                        var temp = this.viewModelGrid.GetRowItem(n);
                        if (temp != null)
                        {
                            temp.Row += shiftRowCount;
                        }
                    }

                    result = true;
                }

                return result;
            }
        }

        /// <summary>室要素</summary>
        [DataContract]
        public class RoomElement
        {
            #region メンバ変数

            /// <summary>親のVM</summary>
            private readonly RoomElementViewModel vm;
            /// <summary>空調機器を保持するために使用。</summary>
            private AcSystem acSystem;

            /// <summary>
            /// Matches each run of digits in a floor name; SetRoomNumber appends the sequence to
            /// these runs.
            /// </summary>
            private static readonly Regex numberRegex = new Regex(@"\d+");
            /// <summary>
            /// Removed from floor names, ignoring case, before the digits are read.
            /// </summary>
            private static readonly string[] removeStrings = new string[] { "F", "Ｆ", "階" };

            #endregion

            #region コンストラクタ

            /// <summary>コンストラクタ</summary>
            public RoomElement(RoomElementViewModel vm, Room room)
            {
                this.vm = vm;
                this.Room = room;

                // Looks up the system through the AcRoom whose Uid equals the room Uid. A room not
                // yet registered for air conditioning keeps a null system, and the AcSystem getter
                // then reports a blank one.
                var acRoom = Project.Current.AcContainer.Rooms.FirstOrDefault(item => item.Uid == this.Room.Uid);
                if (acRoom != null)
                {
                    // The system is resolved once, at construction. Later changes go through the
                    // AcSystem setter, and rebuilding the row list creates new elements that
                    // resolve it again.
                    this.AcSystem = AcRoom.GetAcSystem(Project.Current, acRoom);
                }
            }

            #endregion

            #region プロパティ

            /// <summary>室。</summary>
            [DataMember]
            public Room Room { get; private set; }

            /// <summary>
            /// Row is stored on the Room, so it survives the wrappers being rebuilt.
            /// </summary>
            public int Row
            {
                get
                {
                    if (this.Room == null)
                    {
                        // -1 when there is no room, which matches no grid row.
                        return -1;
                    }

                    return this.Room.Row;
                }

                // Writes the model directly, so Row-keyed caches stay stale until Update.
                set { this.Room.Row = value; }
            }

            #region 室情報

            // 1. 室情報
            // 室情報_使用状況=IsEnabled
            [GridDragFillTypeCopy, GridUndeleteValue]
            public string FloorName
            {
                // Reads the name through the Floor the room refers to. The setter stores only
                // FloorUid, so the displayed name always comes from the floor list.
                get { return this.Room?.Floor?.Name; }
                set
                {
                    // Blank input is ignored, so a room never loses its floor through this
                    // property. Clearing the floor column goes through CanClearFloor instead.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        // Floor names are cut to 20 characters before lookup. CanAddFloor cuts to
                        // the same length, so both always check the same name.
                        var floorName = StringTools.Substring(value, 0, 20);

                        // Exact name match after the cut.
                        var floor = Project.Current.FloorContainer.Items.FirstOrDefault(item => item.Name == floorName);
                        // An unknown name creates a new floor, with its type taken from the name.
                        // Typing a new floor name therefore adds to the project's floor list.
                        if (floor == null)
                        {
                            var floorType = Floor.GetFloorType(floorName);
                            floor = Floor.CreateFloor(floorName, floorType);

                            Project.Current.FloorContainer.Items.Add(floor);
                        }
                        // Only the floor's Uid is stored on the room.
                        this.Room.FloorUid = floor.Uid;
                    }
                }
            }
            public string RoomNumber
            {
                get { return this.Room?.Number; }
                set { this.Room.Number = value; }
            }
            public string Name
            {
                get { return this.Room?.Name; }
                set { this.Room.Name = value; }
            }
            public decimal? Area
            {
                get { return this.Room?.Area; }
                set { this.Room.Area = value; }
            }

            // 6. 室情報
            /// <summary>室の空調室</summary>
            public bool IsAirCondition
            {
                // False when there is no room.
                get { return this.Room != null && this.Room.IsAirCondition; }
                set
                {
                    // The flag is written first, and the check below reads it back.
                    this.Room.IsAirCondition = value;
                    // Turning air conditioning off also clears the system number. That runs the
                    // AcSystemNo teardown, which removes the room's AcRoom and possibly its zone
                    // and indoor appliances.
                    if (this.Room.IsAirCondition == false && !string.IsNullOrWhiteSpace(this.AcSystemNo))
                    {
                        this.AcSystemNo = null;
                    }
                }
            }
            public decimal? FloorHeight
            {
                get { return this.Room?.FloorHeight; }
                set { this.Room.FloorHeight = value; }
            }
            public decimal? CeilingHeight
            {
                get { return this.Room?.CeilingHeight; }
                set { this.Room.CeilingHeight = value; }
            }
            public decimal? Volume
            {
                get { return this.Room?.Volume; }
                set { this.Room.Volume = value; }
            }

            #endregion

            #region 取得

            /// <summary>使用状況</summary>
            public bool IsEnabled
            {
                get { return this.Room.IsEnabled; }
                set { this.Room.IsEnabled = value; }
            }

            #endregion

            #endregion

            #region 室諸元グループ

            /// <summary>室諸元グループのUid</summary>
            public Guid? RoomGroupUid
            {
                // Null means no group.
                get { return this.Room.GroupUid; }
                set { this.Room.GroupUid = value; }
            }

            /// <summary>室諸元グループ名称</summary>
            [GridComboBoxCloseConfirm, GridUndeleteValue]
            public string RoomGroupName
            {
                get
                {
                    // Maps the Uid back to its "[n] name" label. A Uid that no current group has
                    // shows nothing.
                    var roomGroup = this.vm.RoomGroupList.FirstOrDefault(item => item.Value == this.RoomGroupUid);
                    return roomGroup?.Name;
                }
                set
                {
                    // Only exact labels are accepted; the none label sets the Uid to null.
                    var roomGroup = vm.RoomGroupList.FirstOrDefault(item => item.Name == value);
                    if (roomGroup != null)
                    {
                        this.RoomGroupUid = roomGroup.Value;
                        // Copies the group's values into the room. For the none choice no group is
                        // found there, so the room keeps its values.
                        this.UpdateValuesFromRoomGroup();
                    }
                }
            }

            #endregion

            #region プロパティ

            // 1. 換気情報
            // 換気方式_1種
            [GridUndeleteValue]
            public bool VentilationType1
            {
                get
                {
                    var returnValue = false;

                    // A room without ventilation data reads false for every type flag.
                    if (this.Room.Ventilation != null)
                    {
                        if (this.Room.Ventilation.VentilationType == ModelConstants.VentilationTypes.一種)
                        {
                            returnValue = true;
                        }
                    }

                    return returnValue;
                }
                set
                {
                    // Only true is acted on. The four ventilation-type columns act as a radio
                    // group: setting one replaces the stored type, and a false value never clears
                    // it.
                    if (value == true)
                    {
                        this.Room.Ventilation.VentilationType = ModelConstants.VentilationTypes.一種;
                    }
                }
            }

            // 換気方式_2種
            [GridUndeleteValue]
            public bool VentilationType2
            {
                get
                {
                    var returnValue = false;

                    if (this.Room.Ventilation != null)
                    {
                        if (this.Room.Ventilation.VentilationType == ModelConstants.VentilationTypes.二種)
                        {
                            returnValue = true;
                        }
                    }

                    return returnValue;
                }
                set
                {
                    if (value == true)
                    {
                        this.Room.Ventilation.VentilationType = ModelConstants.VentilationTypes.二種;
                    }
                }
            }

            // 換気方式_3種
            [GridUndeleteValue]
            public bool VentilationType3
            {
                get
                {
                    var returnValue = false;

                    if (this.Room.Ventilation != null)
                    {
                        if (this.Room.Ventilation.VentilationType == ModelConstants.VentilationTypes.三種)
                        {
                            returnValue = true;
                        }
                    }

                    return returnValue;
                }
                set
                {
                    if (value == true)
                    {
                        this.Room.Ventilation.VentilationType = ModelConstants.VentilationTypes.三種;
                    }
                }
            }

            // 換気方式_方式なし
            [GridUndeleteValue]
            public bool VentilationTypeNone
            {
                get
                {
                    var returnValue = false;

                    if (this.Room.Ventilation != null)
                    {
                        if (this.Room.Ventilation.VentilationType == ModelConstants.VentilationTypes.自然換気)
                        {
                            returnValue = true;
                        }
                    }

                    return returnValue;
                }
                set
                {
                    if (value == true)
                    {
                        this.Room.Ventilation.VentilationType = ModelConstants.VentilationTypes.自然換気;
                    }
                }
            }

            // 人員密度
            public decimal? PeopleDensity
            {
                get { return this.Room?.Ventilation?.PeopleDensity; }
                set { this.Room.Ventilation.PeopleDensity = value; }
            }

            // 人数
            public decimal? PeopleCount
            {
                get { return this.Room.Ventilation?.PeopleCount; }
                set { this.Room.Ventilation.PeopleCount = value; }
            }

            // 単位換気量
            public decimal? PeopleAirVolume
            {
                get { return this.Room.Ventilation?.PeopleAirVolume; }
                set { this.Room.Ventilation.PeopleAirVolume = value; }
            }

            // 換気量1
            public decimal? VentilationVolume1
            {
                // No setter, so the grid cannot write this column, and DefaultValueEquals skips
                // it.
                get { return this.Room.Ventilation?.TotalPeopleVentilationVolume; }
            }

            // 換気回数
            public decimal? VentilationCount
            {
                get { return this.Room.Ventilation?.VentilationCount; }
                set { this.Room.Ventilation.VentilationCount = value; }
            }

            // 換気量2
            public decimal? VentilationVolume2
            {
                get { return this.Room.Ventilation?.TotalCountVentilationVolume; }
            }

            // 一人当たりの占有面積
            public decimal? OccupancyAreaPerPerson
            {
                get { return this.Room.Ventilation?.OccupancyAreaPerPerson; }
                set { this.Room.Ventilation.OccupancyAreaPerPerson = value; }
            }

            // 有効換気量
            public decimal? EffectiveVentilationVolume
            {
                // Computed by RoomVentilation from the whole room on each read.
                get { return RoomVentilation.GetEffectiveVentilationVolume(this.Room); }
            }

            ///<summary>手入力で詳細計算書を入力</summary>
            public bool IsSpecialVentilationDetail
            {
                get
                {
                    if (this.Room.Ventilation == null)
                    {
                        return false;
                    }
                    else
                    {
                        return this.Room.Ventilation.IsSpecialVentilationDetail;
                    }
                }
                set
                {
                    if (this.Room.Ventilation != null)
                    {
                        // Turning the flag on starts an empty detail and turning it off drops it,
                        // so switching off and on again loses the entered detail.
                        this.Room.Ventilation.IsSpecialVentilationDetail = value;
                        //入力内容をクリア
                        this.Room.Ventilation.SpecialVentilationDetail = (value == true) ? new SpecialVentilationDetail() : null;
                    }
                }
            }

            ///<summary>特殊換気詳細計算書入力に移動するコマンド</summary>
            public object SpecialVentilationDetail
            {
                // This column exists only as the button cell that opens the detail view, so it
                // never carries a value.
                get { return null; }
            }

            /// <summary>特殊換気の計算方法</summary>
            public string SpecialVentilationType
            {
                get
                {
                    string specialVentilationType = null;
                    if (this.Room.Ventilation != null)
                    {
                        if (this.Room.Ventilation.IsSpecialVentilationDetail == true)
                        {
                            // Null when the detail object is missing.
                            specialVentilationType = this.Room.Ventilation.SpecialVentilationDetail?.SpecialVentilationType.DisplayName();
                        }
                    }
                    return specialVentilationType;
                }
            }

            // 換気量
            public decimal? SpecialVentilationValue
            {
                get { return this.Room.Ventilation?.SpecialVentilationValue; }
                set { this.Room.Ventilation.SpecialVentilationValue = value; }
            }

            // 特殊換気量_備考
            public string SpecialVentilationLocation
            {
                get { return this.Room.Ventilation?.SpecialVentilationLocation; }
                set { this.Room.Ventilation.SpecialVentilationLocation = value; }
            }

            // 換気量_直接入力
            public bool IsNVVolumeDirectInput
            {
                get
                {
                    return this.Room.Ventilation != null
                        && this.Room.Ventilation.IsNVVolumeDirectInput;
                }
                set { this.Room.Ventilation.IsNVVolumeDirectInput = value; }
            }

            // 必要換気量
            public decimal? NecessaryVentilationVolume
            {
                get { return this.Room.Ventilation?.NecessaryVentilationVolume; }
                set { this.Room.Ventilation.NecessaryVentilationVolume = value; }
            }

            // 設計換気量_直接入力
            public bool IsDesigningVolumeDirectInput
            {
                get
                {
                    return this.Room.Ventilation != null
                        && this.Room.Ventilation.IsDesigningVolumeDirectInput;
                }
                set { this.Room.Ventilation.IsDesigningVolumeDirectInput = value; }
            }

            // 設計換気量
            public decimal? DesigningVentilationVolume
            {
                get { return this.Room.Ventilation?.DesigningVentilationVolume; }
                set { this.Room.Ventilation.DesigningVentilationVolume = value; }
            }

            public decimal? DesigningCoolingEnthalpyExchangeEfficiency
            {
                get { return this.Room.Ventilation?.DesigningCoolingEnthalpyExchangeEfficiency; }
                set { this.Room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency = value; }
            }

            public decimal? DesigningHeatingEnthalpyExchangeEfficiency
            {
                get { return this.Room.Ventilation?.DesigningHeatingEnthalpyExchangeEfficiency; }
                set { this.Room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency = value; }
            }

            public decimal? DesigningCoolingSensibleExchangeEfficiency
            {
                get { return this.Room.Ventilation?.DesigningCoolingSensibleExchangeEfficiency; }
                set { this.Room.Ventilation.DesigningCoolingSensibleExchangeEfficiency = value; }
            }

            public decimal? DesigningHeatingSensibleExchangeEfficiency
            {
                get { return this.Room.Ventilation?.DesigningHeatingSensibleExchangeEfficiency; }
                set { this.Room.Ventilation.DesigningHeatingSensibleExchangeEfficiency = value; }
            }

            // シックハウス非居室
            public bool IsNonLiving
            {
                get { return this.Room.IsNonLiving; }
                set { this.Room.IsNonLiving = value; }
            }

            // シックハウス換気回数
            [GridUndeleteValue, GridComboBoxCloseConfirm]
            public decimal? SickHouseVentilationCount
            {
                get
                {
                    // Non-living rooms show no sick-house ventilation count, even when the
                    // ventilation model still holds one.
                    if (this.IsNonLiving)
                    {
                        return null;
                    }

                    return this.Room.Ventilation?.SickHouseVentilationCount;
                }
                set
                {
                    // Rounds down to one decimal, then clamps to the range 0.0 to 99.9. Example:
                    // 12.37 becomes 12.3, and 150 becomes 99.9. A null value stays null through
                    // the arithmetic and is stored as null.
                    decimal? finalValue = MathUtilities.RoundDown(value, 1) + 0.0m;
                    if (value > new decimal(99.9))
                    {
                        finalValue = 99.9m;
                    }
                    else if (value < 0)
                    {
                        finalValue = 0.0m;
                    }

                    if (finalValue != null)
                    {
                        // Formatting as "#0.0" and parsing back normalises the scale, so 5 is
                        // stored as 5.0. The "+ 0.0m" above serves the same purpose.
                        finalValue = ConvertUtilities.ToNullableDecimal(finalValue.Value.ToString("#0.0"));
                    }

                    this.Room.Ventilation.SickHouseVentilationCount = finalValue;
                }
            }

            // シックハウス換気量
            public decimal? SickHouseVentilationVolume
            {
                get
                {
                    if (this.IsNonLiving)
                    {
                        return null;
                    }

                    return this.Room.Ventilation?.SickHouseVentilationVolume;
                }
            }

            // シックハウス判定
            public string SickHouseJudge
            {
                get
                {
                    string judge = null;

                    if (!this.IsNonLiving && this.Room.Ventilation != null)
                    {
                        judge = AppTableBase.GetBoolString(this.Room.Ventilation.IsSickHouseJudge, "×");
                    }

                    return judge;
                }
            }

            // 2. 空調情報
            #region 空調情報

            /// <summary>空調負荷区分</summary>
            [GridUndeleteValue]
            public string AirConditionCalcType
            {
                // Returns null only when Room is null. Otherwise an unset enum still shows its
                // display name.
                get { return this.Room?.AirConditionCalcType.DisplayName(); }
                set
                {
                    // Only display names in the vm's list of three calc types are accepted. Any
                    // other text is ignored, and the stored type is kept.
                    if (this.vm.AirConditionCalcTypes.Any(item => item.DisplayName() == value))
                    {
                        // Found by display name among the three allowed types.
                        var type = this.vm.AirConditionCalcTypes.FirstOrDefault(item => item.DisplayName() == value);
                        this.Room.AirConditionCalcType = type;
                    }
                }
            }

            /// <summary>空調の機器情報。</summary>
            [DataMember]
            public AcSystem AcSystem
            {
                // Never returns null. With no system assigned, a new blank AcSystem is built on
                // every read, so reference comparisons against it never match and changes made to
                // it are not kept.
                get { return this.acSystem ?? new AcSystem(true); }
                set { this.acSystem = value; }
            }

            /// <summary>空調系統No</summary>
            [GridComboBoxCloseConfirm]
            public string AcSystemNo
            {
                get { return this.AcSystem.SystemNo; }
                set
                {
                    // The guard passes when the value is non-blank or the current number is not
                    // blank, so clearing an already blank number does nothing. Clearing a set
                    // number still goes through, because the current number is not blank.
                    if (!string.IsNullOrWhiteSpace(value) || !string.IsNullOrWhiteSpace(this.AcSystemNo))
                    {
                        var acContainer = Project.Current.AcContainer;
                        var applianceContainer = Project.Current.ApplianceContainer;
                        var itemNo = 0;
                        // A blank value leaves itemNo at 0 and takes this branch as a clear. Any
                        // other value must parse as an integer; anything else falls to the else
                        // branch below, which resets the number to null.
                        if (string.IsNullOrWhiteSpace(value) || int.TryParse(value, out itemNo))
                        {
                            // 既存の系統数+1までの番号が入力された場合
                            if (acContainer.Systems.Count + 1 >= itemNo)
                            {
                                // Example with 3 systems: "2" selects the second system, "4"
                                // (count+1) creates a new one, and "5" fails the check above and
                                // changes nothing. A blank value leaves acSystem null, which takes
                                // the room out of AC.
                                AcSystem acSystem = null;
                                if (!string.IsNullOrWhiteSpace(value))
                                {
                                    // ElementAtOrDefault maps number n to the system at index n-1.
                                    // It returns null for the "count+1" case, and that null is
                                    // what triggers creation of a new system.
                                    acSystem = acContainer.Systems.ElementAtOrDefault(itemNo - 1);
                                    if (acSystem == null)
                                    {
                                        acSystem = this.GetNewAcSystem();
                                    }
                                }

                                // The comparison is by reference. The AcSystem getter returns a
                                // new blank AcSystem when none is held, so a room with no system
                                // always differs from a real system and from null, and enters this
                                // block.
                                if (!ReferenceEquals(this.AcSystem, acSystem))
                                {
                                    // A blank current system means the room has no AcRoom yet. A
                                    // new zone and AcRoom are created for the target system. The
                                    // value can only be non-blank here, because a blank value on a
                                    // blank system is stopped by the outer guard.
                                    if (this.AcSystem.IsBlank)
                                    {
                                        // CreateZone creates the zone and its ZoneAppliance
                                        // together. The new AcRoom then links this room to that
                                        // zone.
                                        Guid zoneUid = this.CreateZone(acSystem.Uid);
                                        var acRoom = new AcRoom { Uid = this.Room.Uid, ZoneUid = zoneUid };

                                        acContainer.Rooms.Add(acRoom);
                                    }
                                    else
                                    {
                                        var acRoom = acContainer.Rooms.TryItem(this.Room.Uid);
                                        if (acRoom != null)
                                        {
                                            var acZone = acContainer.Zones.TryItem(acRoom.ZoneUid);
                                            if (acZone != null)
                                            {
                                                // The ZoneAppliance shares its Uid with the zone, as
                                                // CreateZone sets up. That shared Uid is how the
                                                // zone's appliance record is found.
                                                var zoneApp = applianceContainer.ZoneApps.FirstOrDefault(item => item.Uid == acZone.Uid);

                                                // True when this room is the only AC room of its
                                                // zone.
                                                var isOneAcRoom = AcZone.IsOneAcRoom(Project.Current, acZone.Uid);

                                                // 単独系統の空調室を削除する場合、室内機情報を削除する
                                                if (isOneAcRoom == true)
                                                {
                                                    var indoorApps = ZoneAppliance.GetZoneApplianceInfoList(Project.Current, acRoom.ZoneUid);
                                                    // ToList takes a snapshot, because the loop removes
                                                    // items from the collection it would otherwise be
                                                    // enumerating.
                                                    foreach (var app in indoorApps.ToList())
                                                    {
                                                        // Removes each indoor appliance info from the zone's
                                                        // appliance record, and has the appliance container
                                                        // remove the info by its Uid.
                                                        zoneApp.Infos.Remove(app);

                                                        applianceContainer.RemoveAppInfo(app.ApplianceInfoUid);
                                                    }
                                                    // 室外機(パッケージA)【単独系統】機種個数0で系統機種パッケージリストで対象室内機情報参照が無ければ一括置き換えで付加した室外機を削除
                                                    if (this.AcSystem.IsOutdoorAppliancePackageType == true)
                                                    {
                                                        if (!ApplianceContainer.AcIndoorApplianceExists(Project.Current, this.AcSystem))
                                                        {
                                                            var outdoorAppInfos = ApplianceContainer.GetApplianceInfos(Project.Current, this.AcSystem, false);
                                                            if (!outdoorAppInfos.Any(item => item.IsAcAppliance))
                                                            {
                                                                var removelist = this.AcSystem.OutdoorApplianceInfoList.Where(item => !item.IsAddedAppliance);
                                                                foreach (var info in removelist)
                                                                {
                                                                    applianceContainer.AppInfos.Remove(info);
                                                                    this.AcSystem.OutdoorApplianceInfoUids.Remove(info.Uid);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // 空調系統Noクリア時は単独系統の室内機および空調ゾーンを削除する、単独系統でないなら空調室だけ削除する
                                                if (string.IsNullOrWhiteSpace(value))
                                                {
                                                    if (isOneAcRoom == true)
                                                    {
                                                        applianceContainer.ZoneApps.Remove(zoneApp);
                                                        acContainer.Zones.Remove(acZone.Uid);
                                                    }

                                                    // The room leaves AC; a zone shared with other rooms
                                                    // stays for them.
                                                    Project.Current.AcContainer.Rooms.Remove(acRoom);
                                                }
                                                else
                                                {
                                                    // 同じ空調ゾーンの空調室の場合、系統Noを付替える
                                                    if (isOneAcRoom == true)
                                                    {
                                                        // A sole room keeps its zone and appliances, which
                                                        // move to the new system.
                                                        acZone.SystemUid = acSystem.Uid;
                                                        zoneApp.SystemUid = acSystem.Uid;

                                                        // 付替した系統Uidを更新させるために、付替えた空調ゾーンを登録しなおす
                                                        acContainer.Zones.Remove(acZone);
                                                        acContainer.Zones.Add(acZone);
                                                    }
                                                    // 異なる空調ゾーンは、新規で作成し紐づける
                                                    else
                                                    {
                                                        // A shared zone stays with its other rooms, and this
                                                        // room gets a fresh zone in the new system.
                                                        var newZoneUid = CreateZone(acSystem.Uid);
                                                        acRoom.ZoneUid = newZoneUid;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Assigned last, because the code above reads the previous
                                    // system through this.AcSystem. A null value here makes the
                                    // getter return a blank AcSystem again.
                                    this.AcSystem = acSystem;
                                }
                            }
                        }
                        else
                        {
                            // 数値のみのチェックは常に行っており、ここで数値ではない場合は無条件でAcSystemNo=nullにしている。
                            // AcSystemNo に value が 数値 以外で上書きされた場合は、常にAcSystemNo=nullにしている。
                            AcSystemNo = null;
                        }
                    }
                }
            }

            /// <summary>空調系統名</summary>
            public string AcSystemName
            {
                get { return this.AcSystem?.Name; }
                set
                {
                    // In IsBloopMode a blank name is ignored. This keeps the system name from
                    // being wiped by clears or pastes.
                    if (Root.Current.StartParam.IsBloopMode && string.IsNullOrWhiteSpace(value))
                    {
                        return;
                    }

                    // The name is written into the shared AcSystem object, so every room on the
                    // same system shows the new name.
                    if (this.AcSystem.Name != value)
                    {
                        // Writes only when the name changes.
                        this.AcSystem.Name = value;
                    }
                }
            }

            /// <summary>室外機機器番号</summary>
            public string OutdoorNumber
            {
                get { return this.AcSystem?.Number; }
                set
                {
                    // Without an outdoor selection the number is forced to null. That matches the
                    // lock in IsLocked, which locks this column when OutdoorSelectionInfo is null.
                    var outdoorNumber = this.AcSystem.OutdoorSelectionInfo != null ? value : null;
                    if (this.AcSystem.Number != outdoorNumber)
                    {
                        this.AcSystem.Number = outdoorNumber;

                        // 選定結果の室外機情報も変更する。
                        foreach (var info in this.AcSystem.OutdoorApplianceInfoList)
                        {
                            // Keeps every selected outdoor unit's number in step with the system's
                            // number.
                            info.Number = outdoorNumber;
                        }
                    }
                }
            }

            #endregion

            // 3. 設計用屋内条件
            #region 室内条件

            // 室内条件名称
            [GridUndeleteValue, GridComboBoxCloseConfirm]
            public string IndoorConditionName
            {
                get { return this.Room?.IndoorCondition?.Name; }
                set
                {
                    // Only names in the building's indoor-condition master are accepted. An
                    // unknown name changes nothing.
                    var indoorCondition = Project.Current.BuildingInfo.IndoorConditionMasterContainer.Items.FirstOrDefault(item => item.Name == value);
                    if (indoorCondition != null)
                    {
                        this.Room.IndoorCondition.Name = value;
                        this.Room.IndoorCondition.Uid = indoorCondition.Uid;
                        // The direct-input flag follows the master entry.
                        this.Room.IndoorCondition.IsDirectInput = indoorCondition.IsDirectInput;
                        // Master conditions that are not direct input are copied into the room, so
                        // the room's values no longer follow later changes to the master.
                        // Direct-input masters leave the room's current numbers in place.
                        if (indoorCondition.IsDirectInput == false)
                        {
                            // The clone runs with recording paused so that the copy is not
                            // recorded as a document operation. Assignments to the room after
                            // ResumeRecord are recorded.
                            Project.PauseRecord();
                            var summer = indoorCondition.Summer.DeepClone();
                            var winter = indoorCondition.Winter.DeepClone();
                            Project.ResumeRecord();

                            this.Room.IndoorCondition.Summer = summer;
                            this.Room.IndoorCondition.Winter = winter;
                        }
                    }
                }
            }

            // 夏期_乾球温度
            public decimal? SummerDB
            {
                get { return this.Room.IndoorCondition?.Summer?.DB; }
                set
                {
                    this.Room.IndoorCondition.Summer.DB = value;
                    // Changing dry bulb or RH recomputes wet bulb, enthalpy and absolute humidity.
                    // Setting WB, H or X directly does not trigger this.
                    SetIndoorCondition(true);
                }
            }

            // 夏期_相対湿度
            public decimal? SummerRH
            {
                get { return this.Room.IndoorCondition?.Summer?.RH; }
                set
                {
                    this.Room.IndoorCondition.Summer.RH = value;
                    SetIndoorCondition(true);
                }
            }

            // 夏期_湿球温度
            public decimal? SummerWB
            {
                get { return this.Room.IndoorCondition?.Summer?.WB; }
                set { this.Room.IndoorCondition.Summer.WB = value; }
            }

            // 夏期_比エンタルピー
            public decimal? SummerH
            {
                get { return this.Room.IndoorCondition?.Summer?.H; }
                set { this.Room.IndoorCondition.Summer.H = value; }
            }

            // 夏期_絶対湿度
            public decimal? SummerX
            {
                get { return this.Room.IndoorCondition?.Summer?.X; }
                set { this.Room.IndoorCondition.Summer.X = value; }
            }

            // 冬期_乾球温度
            public decimal? WinterDB
            {
                get { return this.Room.IndoorCondition?.Winter?.DB; }
                set
                {
                    this.Room.IndoorCondition.Winter.DB = value;
                    SetIndoorCondition(false);
                }
            }

            // 冬期_相対湿度
            public decimal? WinterRH
            {
                get { return this.Room.IndoorCondition?.Winter?.RH; }
                set
                {
                    this.Room.IndoorCondition.Winter.RH = value;
                    SetIndoorCondition(false);
                }
            }

            // 冬期_湿球温度
            public decimal? WinterWB
            {
                get { return this.Room.IndoorCondition?.Winter?.WB; }
                set { this.Room.IndoorCondition.Winter.WB = value; }
            }

            // 冬期_比エンタルピー
            public decimal? WinterH
            {
                get { return this.Room.IndoorCondition?.Winter?.H; }
                set { this.Room.IndoorCondition.Winter.H = value; }
            }

            // 冬期_絶対湿度
            public decimal? WinterX
            {
                get { return this.Room.IndoorCondition?.Winter?.X; }
                set { this.Room.IndoorCondition.Winter.X = value; }
            }

            #endregion

            // 4. 照明負荷
            #region 照明負荷

            // 照明負荷名称
            [GridUndeleteValue, GridComboBoxCloseConfirm]
            public string LightingName
            {
                get { return this.Room?.Lighting?.Name; }
                set
                {
                    // Lighting presets come from the building's lighting master; unknown names
                    // change nothing.
                    var lighting = Project.Current.BuildingInfo.RoomLightingMasterContainer.Items.FirstOrDefault(item => item.Name == value);
                    if (lighting != null)
                    {
                        this.Room.Lighting.Name = value;
                        // Records whether the input mode changes. When the mode is unchanged, the
                        // calculated branch keeps the room's existing fixture form unless it is
                        // None.
                        var isChange = this.Room.Lighting.IsDirectInput != lighting.IsDirectInput || this.Room.Lighting.IsClacByPower != lighting.IsClacByPower;
                        // The mode flags follow the preset. The branch below then clears the
                        // fields that this mode does not use.
                        this.Room.Lighting.IsDirectInput = lighting.IsDirectInput;
                        this.Room.Lighting.IsClacByPower = lighting.IsClacByPower;

                        // 直接
                        if (lighting.IsDirectInput)
                        {
                            // Direct input keeps only W/m2 and W/room.
                            PowerConsumptionPerUnit = null;
                            LightingCount = null;
                            LightingFormType = ModelConstants.LightingFormTypes.None.DisplayName();
                            StandardIllumination = null;
                            StandardPower = null;
                            Illumination = null;
                            AppRevise = null;
                        }
                        else if (lighting.IsClacByPower)
                        {
                            // Calc-by-power keeps only unit power and count.
                            LightingFormType = ModelConstants.LightingFormTypes.None.DisplayName();
                            StandardIllumination = null;
                            StandardPower = null;
                            Illumination = null;
                            AppRevise = null;
                            Power = null;
                            PowerTotal = null;
                        }
                        else
                        {
                            // 計算
                            PowerConsumptionPerUnit = null;
                            LightingCount = null;
                            // Defaults the form to the open-bottom fluorescent type when the mode
                            // changes or no form is set. The standard power below is then looked
                            // up for that form.
                            if (isChange || this.Room.Lighting.LightingFormType == ModelConstants.LightingFormTypes.None)
                            {
                                LightingFormType = ModelConstants.LightingFormTypes.蛍光灯_下面開放形.DisplayName();
                            }
                            StandardIllumination = lighting.StandardIllumination;
                            // Reads the form from the room after the possible default above, so
                            // the power matches the form actually stored.
                            StandardPower = lighting.GetStandardPower(this.Room.Lighting.LightingFormType);
                            Illumination = lighting.StandardIllumination;
                            // The correction starts at 1.0.
                            AppRevise = 1.0m;
                        }
                    }
                }
            }

            // 照明器具の単位消費電力
            public decimal? PowerConsumptionPerUnit
            {
                get { return this.Room.Lighting?.OnePower; }
                set { this.Room.Lighting.OnePower = value; }
            }

            // 照明器具の台数
            public decimal? LightingCount
            {
                get { return this.Room.Lighting?.Count; }
                set { this.Room.Lighting.Count = value; }
            }

            // 照明器具の種別
            [GridUndeleteValue, GridComboBoxCloseConfirm]
            public string LightingFormType
            {
                get { return this.Room?.Lighting?.LightingFormType.DisplayName(); }
                set
                {
                    // Restricted to the five forms listed in the vm. None is not among them, so
                    // setting None's display name here is ignored.
                    if (this.vm.LightingFormTypes.Any(item => item.DisplayName() == value))
                    {
                        var type = this.vm.LightingFormTypes.FirstOrDefault(item2 => item2.DisplayName() == value);
                        this.Room.Lighting.LightingFormType = type;

                        // The standard power is refreshed from the room's lighting master for the
                        // new form. Without a matching master the old value is left unchanged.
                        var lightingMaster = RoomLightingMaster.GetLightingMaster(Project.Current, this.Room.Lighting);
                        if (lightingMaster != null)
                        {
                            // Standard power for the new form.
                            this.StandardPower = lightingMaster.GetStandardPower(type);
                        }
                    }
                }
            }

            // 標準照度
            public decimal? StandardIllumination
            {
                get { return this.Room.Lighting?.StandardIllumination; }
                set { this.Room.Lighting.StandardIllumination = value; }
            }

            // 標準消費電力
            public decimal? StandardPower
            {
                get { return this.Room.Lighting?.StandardPower; }
                set { this.Room.Lighting.StandardPower = value; }
            }

            // 照度
            public decimal? Illumination
            {
                get { return this.Room.Lighting?.Illumination; }
                set { this.Room.Lighting.Illumination = value; }
            }

            // 補正
            public decimal? AppRevise
            {
                get { return this.Room.Lighting?.AppRevise; }
                set { this.Room.Lighting.AppRevise = value; }
            }

            // 消費電力　W/sqr
            public decimal? Power
            {
                get { return this.Room.Lighting?.Power; }
                set { this.Room.Lighting.Power = value; }
            }

            // 消費電力 * 室面積
            public decimal? PowerTotal
            {
                get { return this.Room.Lighting?.PowerTotal; }
                set { this.Room.Lighting.PowerTotal = value; }
            }

            #endregion

            // 5. 人体負荷
            #region 人体負荷

            // 人体負荷名称
            [GridUndeleteValue, GridComboBoxCloseConfirm]
            public string HumanName
            {
                get { return this.Room?.Human?.Name; }
                set
                {
                    // Human presets come from the shared MasterData, not from the building info
                    // like the other presets.
                    var human = MasterData.Current.RoomHumanMasterContainer.Items.FirstOrDefault(item => item.Name == value);
                    if (human != null)
                    {
                        this.Room.Human.Name = value;
                        this.Room.Human.IsDirectInput = human.IsDirectInput;

                        // For a non-direct preset, sensible and latent heat are copied from it. A
                        // direct-input preset leaves the room's current numbers for the user to
                        // edit.
                        if (human.IsDirectInput == false)
                        {
                            // Written through the properties, so the values go straight into the
                            // room's human model.
                            this.RoomHumanValueSH = human.ValueSH;
                            this.RoomHumanValueLH = human.ValueLH;
                        }
                    }
                }
            }

            // 人員密度
            public decimal? Density
            {
                // Read-only; the grid cannot write it.
                get { return this.Room.Human?.Density; }
            }

            // 人員
            public decimal? HumanCount
            {
                get { return this.Room.Human?.Count; }
            }

            // 発熱量_顕熱
            public decimal? RoomHumanValueSH
            {
                get { return this.Room.Human?.ValueSH; }
                set { this.Room.Human.ValueSH = value; }
            }

            // 発熱量_潜熱
            public decimal? RoomHumanValueLH
            {
                get { return this.Room.Human?.ValueLH; }
                set { this.Room.Human.ValueLH = value; }
            }

            #endregion

            // 6. その他の内部発熱
            #region そのほかの内部発熱

            // 内部発熱負荷名称
            [GridUndeleteValue, GridComboBoxCloseConfirm]
            public string OtherInnerHeatName
            {
                get
                {
                    if (this == null)
                    {
                        return null;
                    }

                    return this.Room?.OtherInnerHeat.Name;
                }
                set
                {
                    // Inner-heat presets come from the building info; unknown names change
                    // nothing.
                    var otherInnerHeat = Project.Current.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.FirstOrDefault(item => item.Name == value);
                    if (otherInnerHeat != null)
                    {
                        this.Room.OtherInnerHeat.Name = value;

                        this.Room.OtherInnerHeat.IsDirectInput = otherInnerHeat.IsDirectInput;
                        if (otherInnerHeat.IsDirectInput == false)
                        {
                            // Only the standard power is copied from a non-direct preset. Load
                            // rates and the large-appliance values keep their current values.
                            this.AppPower = otherInnerHeat.StandardPower;
                        }
                    }
                }
            }

            // 消費電力
            public decimal? AppPower
            {
                get { return this.Room.OtherInnerHeat?.AppPower; }
                set { this.Room.OtherInnerHeat.AppPower = value; }
            }

            // 負荷率
            public decimal? AppLoadRate
            {
                get { return this.Room.OtherInnerHeat?.AppLoadRate; }
                set { this.Room.OtherInnerHeat.AppLoadRate = value; }
            }

            // 大形_消費電力
            public decimal? LargeAppPower
            {
                get { return this.Room.OtherInnerHeat?.LargeAppPower; }
                set { this.Room.OtherInnerHeat.LargeAppPower = value; }
            }

            // 大形_負荷率
            public decimal? LargeAppLoadRate
            {
                get { return this.Room.OtherInnerHeat?.LargeAppLoadRate; }
                set { this.Room.OtherInnerHeat.LargeAppLoadRate = value; }
            }

            // その他_顕熱
            public decimal? RoomOtherInnerHeatValueSH
            {
                get { return this.Room.OtherInnerHeat?.ValueSH; }
                set { this.Room.OtherInnerHeat.ValueSH = value; }
            }

            // その他_潜熱
            public decimal? RoomOtherInnerHeatValueLH
            {
                get { return this.Room.OtherInnerHeat?.ValueLH; }
                set { this.Room.OtherInnerHeat.ValueLH = value; }
            }

            #endregion

            // 7. すきま風負荷
            #region すきま風負荷

            /// <summary>冷房期換気回数</summary>
            public decimal? VentilationCountCooling
            {
                get { return this.Room.Draft?.VentilationCountCooling; }
                set { this.Room.Draft.VentilationCountCooling = value; }
            }

            /// <summary>冷房期風量</summary>
            public decimal? WindVolumeCooling
            {
                get { return this.Room.Draft?.WindVolumeCooling; }
                set { this.Room.Draft.WindVolumeCooling = value; }
            }

            /// <summary>暖房期換気回数</summary>
            public decimal? VentilationCountHeating
            {
                get { return this.Room.Draft?.VentilationCountHeating; }
                set { this.Room.Draft.VentilationCountHeating = value; }
            }

            /// <summary>暖房期風量</summary>
            public decimal? WindVolumeHeating
            {
                get { return this.Room.Draft?.WindVolumeHeating; }
                set { this.Room.Draft.WindVolumeHeating = value; }
            }

            #endregion

            #endregion

            #region 初期化

            public void InitRoomElement(Room preRoom)
            {
                if (preRoom != null)
                {
                    // The indoor condition always comes from the building default, not from the
                    // previous room.
                    this.InitIndoorCondition();

                    // Copies the names from the previous row so that a new row starts with the
                    // same presets. Each name setter fills in the values from its master, rather
                    // than copying numbers from the previous room.
                    this.AirConditionCalcType = preRoom.AirConditionCalcType.DisplayName();
                    this.LightingName = preRoom.Lighting.Name;
                    // Applied after LightingName, which may have defaulted the form. This restores
                    // the previous room's form and its standard power.
                    this.LightingFormType = preRoom.Lighting.LightingFormType.DisplayName();
                    this.HumanName = preRoom.Human.Name;
                    this.OtherInnerHeatName = preRoom.OtherInnerHeat.Name;
                }
                else
                {
                    this.InitIndoorCondition();

                    // With no previous row, the first calculated lighting preset is used. First()
                    // semantics via .Name means this throws if no such preset exists.
                    this.LightingName = Project.Current.BuildingInfo.RoomLightingMasterContainer.Items.FirstOrDefault(item => !item.IsDirectInput && !item.IsClacByPower).Name;
                    // Index 1 assumes at least two presets, with the direct-input preset at index
                    // 0.
                    this.HumanName = MasterData.Current.RoomHumanMasterContainer.Items[1].Name; //一番上は「直接入力」
                    this.OtherInnerHeatName = Project.Current.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items[1].Name; //一番上は「直接入力」
                }
            }

            private void InitIndoorCondition()
            {
                // The building's default condition. With none, the room's condition is left as is.
                var indoorCondition = Project.Current.BuildingInfo.IndoorCondition;

                if (indoorCondition != null)
                {
                    this.Room.IndoorCondition.Name = indoorCondition.Name;
                    this.Room.IndoorCondition.Uid = indoorCondition.Uid;
                    this.Room.IndoorCondition.IsDirectInput = indoorCondition.IsDirectInput;
                    if (indoorCondition.IsDirectInput == false)
                    {
                        // Same recording pause as IndoorConditionName uses for its copy.
                        Project.PauseRecord();
                        var summer = indoorCondition.Summer.DeepClone();
                        var winter = indoorCondition.Winter.DeepClone();
                        Project.ResumeRecord();

                        this.Room.IndoorCondition.Summer = summer;
                        this.Room.IndoorCondition.Winter = winter;

                    }
                }
            }

            /// <summary>室番号を入力する。</summary>
            /// <param name="roomList"></param>
            public void SetRoomNumber(IEnumerable<RoomElement> roomList)
            {
                string roomNumber = null;
                // FloorName must not be null here; InitRoomElement calls this only when a floor
                // name is set.
                var floorName = FloorName;
                foreach (var item in removeStrings)
                {
                    // Removes "F", full-width "Ｆ" and "階" in any case before numbers are pulled
                    // out. Example: "B2F" becomes "B2".
                    floorName = Regex.Replace(floorName, item, "", RegexOptions.IgnoreCase);
                }

                //階名から数字部分をすべて取得
                var matchStrings = new List<Match>();
                // Collects every digit run in the floor name. Their positions are used below to
                // append the sequence to each run.
                for (Match m = numberRegex.Match(floorName); m.Success; m = m.NextMatch())
                {
                    matchStrings.Add(m);
                }

                //階名から取得した数字部分に連番を付ける
                Func<string, int, string> func = null;
                if (matchStrings.Any())
                {
                    func = new Func<string, int, string>((name, num) =>
                    {
                        var resultString = name;

                        // Replaces from the rightmost match leftwards, so that inserting text does
                        // not shift the indexes of matches still to be handled. Example: "B2" with
                        // 3 becomes "B203".
                        var ms = matchStrings.OrderByDescending(str => str.Index);
                        foreach (var match in ms)
                        {
                            // Pads to two digits; 100 and above print in full. Example: "2" with
                            // 105 gives "2105".
                            var replaceStr = match.Value + num.ToString("00");
                            var tempString = resultString.Remove(match.Index, match.Length);
                            resultString = tempString.Insert(match.Index, replaceStr);
                        }

                        return resultString;
                    });
                }
                else
                {
                    // With no digits, the two-digit sequence goes at the end. Example: "RF"
                    // reduced to "R" gives "R01".
                    func = new Func<string, int, string>((name, num) =>
                    {
                        return floorName + num.ToString("00");
                    });
                }

                //室番号をチェックして抜けているところを見つける
                for (var n = 1; n < 999; n++)
                {
                    // Tries 1, 2 and so on, keeping the first number that no listed room uses.
                    // Example: floor "2F" with 201 and 202 taken gives 203. If every candidate is
                    // taken, the last one tried is assigned.
                    roomNumber = func.Invoke(floorName, n);
                    if (!roomList.Any(room => room.RoomNumber == roomNumber))
                    {
                        break;
                    }
                }

                this.RoomNumber = roomNumber;
            }

            /// <summary>空調ゾーンの作成</summary>
            private Guid CreateZone(Guid acSystemUid)
            {
                // 計算空調ゾーンから作成。
                var newAcZone = new AcZone { SystemUid = acSystemUid };

                // 空調ゾーン
                Project.Current.AcContainer.Zones.Add(newAcZone);

                // 室内機付属側
                var newZoneApp = new ZoneAppliance
                {
                    Uid = newAcZone.Uid,
                    SystemUid = acSystemUid
                };
                // Both records point at the same system, so moving the zone later means updating
                // both SystemUids.
                Project.Current.ApplianceContainer.ZoneApps.Add(newZoneApp);

                return newAcZone.Uid;
            }

            /// <summary>文字列に変換する。</summary>
            /// <returns></returns>
            public override string ToString()
            {
                return this.Room?.ToString();
            }

            /// <summary>新規登録AcSystemを取得する。</summary>
            private AcSystem GetNewAcSystem()
            {
                var acSystem = new AcSystem(false);
                var outCalcCond = acSystem.OutdoorCalcCondition;
                // Capacity ratio bounds come from app config. A missing or unparsable entry leaves
                // the bound null.
                var tempistr = AppConfig.Current.GetValue("DefaultOutdoorApplianceCapacityRatioMin", (string)null);
                outCalcCond.OutdoorApplianceCapacityRatioMin = ConvertUtilities.ToNullableDecimal(tempistr);
                tempistr = AppConfig.Current.GetValue("DefaultOutdoorApplianceCapacityRatioMax", (string)null);
                outCalcCond.OutdoorApplianceCapacityRatioMax = ConvertUtilities.ToNullableDecimal(tempistr);

                // The new system joins the container at the end, so its SystemNo corresponds to
                // the count+1 number the user typed.
                Project.Current.AcContainer.Systems.Add(acSystem);

                return acSystem;
            }

            #region 設計用屋内条件／IsDirectInput制御

            /// <summary>isSummer = true:夏 か isSummer = false:冬 測定する際に直接入力の場合と室条件表にある場合に変更する。</summary>
            /// <param name="isSummer"></param>
            private void SetIndoorCondition(bool isSummer)
            {
                if (isSummer)
                {
                    if (this.Room.IndoorCondition.IsDirectInput)
                    {
                        // A direct-input DB/RH pair that matches a calculated master entry takes
                        // that entry's WB, H and X, so the values agree with the table. Otherwise
                        // they are calculated.
                        var indoorConditionMaster = Project.Current.BuildingInfo.IndoorConditionMasterContainer.Items.FirstOrDefault(item =>
                            item.IsDirectInput == false
                            && item.Summer.DB == this.SummerDB
                            && item.Summer.RH == this.SummerRH);
                        if (indoorConditionMaster != null)
                        {
                            this.SummerWB = indoorConditionMaster.Summer.WB;
                            this.SummerH = indoorConditionMaster.Summer.H;
                            this.SummerX = indoorConditionMaster.Summer.X;
                        }
                        else
                        {
                            // No matching master entry: WB, H and X are computed from DB and RH.
                            this.Room.IndoorCondition.Summer.CalcAirTemperature();
                        }
                    }
                    else
                    {
                        // A non-direct condition always recomputes.
                        this.Room.IndoorCondition.Summer.CalcAirTemperature();
                    }
                }
                else
                {
                    if (this.Room.IndoorCondition.IsDirectInput)
                    {
                        var indoorConditionMaster = Project.Current.BuildingInfo.IndoorConditionMasterContainer.Items.FirstOrDefault(item =>
                            item.IsDirectInput == false
                            && item.Winter.DB == this.WinterDB
                            && item.Winter.RH == this.WinterRH);
                        if (indoorConditionMaster != null)
                        {
                            this.WinterWB = indoorConditionMaster.Winter.WB;
                            this.WinterH = indoorConditionMaster.Winter.H;
                            this.WinterX = indoorConditionMaster.Winter.X;
                        }
                        else
                        {
                            this.Room.IndoorCondition.Winter.CalcAirTemperature();
                        }
                    }
                    else
                    {
                        this.Room.IndoorCondition.Winter.CalcAirTemperature();
                    }
                }
            }

            #endregion

            /// <summary>室諸元グループから諸表を更新する。</summary>
            private void UpdateValuesFromRoomGroup()
            {
                var roomGroup = Project.Current.RoomGroupContainer.Items.FirstOrDefault(item => item.Uid == this.RoomGroupUid);
                if (roomGroup != null)
                {
                    #region 換気情報

                    // A group ventilation type of None leaves the room's type unchanged. The other
                    // fields use "?? current", so null group values never overwrite room values.
                    if (roomGroup.Ventilation.VentilationType != ModelConstants.VentilationTypes.None)
                    {
                        this.Room.Ventilation.VentilationType = roomGroup.Ventilation.VentilationType;
                    }

                    // Example: a null group density with a room density of 0.2 keeps 0.2.
                    this.PeopleDensity = roomGroup.Ventilation.PeopleDensity ?? this.PeopleDensity;
                    this.PeopleCount = roomGroup.Ventilation.PeopleCount ?? this.PeopleCount;
                    this.PeopleAirVolume = roomGroup.Ventilation.PeopleAirVolume ?? this.PeopleAirVolume;
                    this.VentilationCount = roomGroup.Ventilation.VentilationCount ?? this.VentilationCount;
                    this.OccupancyAreaPerPerson = roomGroup.Ventilation.OccupancyAreaPerPerson ?? this.OccupancyAreaPerPerson;
                    // Goes through the SickHouseVentilationCount setter, so the value is rounded
                    // down and clamped there.
                    this.SickHouseVentilationCount = roomGroup.Ventilation.SickHouseVentilationCount ?? this.SickHouseVentilationCount;
                    #endregion

                    #region 設計用屋内条件

                    if (!string.IsNullOrWhiteSpace(roomGroup.IndoorCondition.Name))
                    {
                        // The group's indoor condition is copied field by field, with null group
                        // values falling back to the room. The lock logic in IsLocked then treats
                        // matching values as group-controlled.
                        this.Room.IndoorCondition.Name = roomGroup.IndoorCondition.Name ?? this.Room.IndoorCondition.Name;
                        this.Room.IndoorCondition.Uid = roomGroup.IndoorCondition.Uid ?? this.Room.IndoorCondition.Uid;
                        // IsDirectInput comes from the group with no fallback to the room's value.
                        this.Room.IndoorCondition.IsDirectInput = roomGroup.IndoorCondition.IsDirectInput;

                        this.Room.IndoorCondition.Summer.DB = roomGroup.IndoorCondition.Summer.DB ?? this.Room.IndoorCondition.Summer.DB;
                        this.Room.IndoorCondition.Summer.RH = roomGroup.IndoorCondition.Summer.RH ?? this.Room.IndoorCondition.Summer.RH;
                        this.Room.IndoorCondition.Summer.WB = roomGroup.IndoorCondition.Summer.WB ?? this.Room.IndoorCondition.Summer.WB;
                        this.Room.IndoorCondition.Summer.H = roomGroup.IndoorCondition.Summer.H ?? this.Room.IndoorCondition.Summer.H;
                        this.Room.IndoorCondition.Summer.X = roomGroup.IndoorCondition.Summer.X ?? this.Room.IndoorCondition.Summer.X;

                        this.Room.IndoorCondition.Winter.DB = roomGroup.IndoorCondition.Winter.DB ?? this.Room.IndoorCondition.Winter.DB;
                        this.Room.IndoorCondition.Winter.RH = roomGroup.IndoorCondition.Winter.RH ?? this.Room.IndoorCondition.Winter.RH;
                        this.Room.IndoorCondition.Winter.WB = roomGroup.IndoorCondition.Winter.WB ?? this.Room.IndoorCondition.Winter.WB;
                        this.Room.IndoorCondition.Winter.H = roomGroup.IndoorCondition.Winter.H ?? this.Room.IndoorCondition.Winter.H;
                        this.Room.IndoorCondition.Winter.X = roomGroup.IndoorCondition.Winter.X ?? this.Room.IndoorCondition.Winter.X;
                    }
                    #endregion

                    #region 照明負荷
                    if (!string.IsNullOrWhiteSpace(roomGroup.Lighting.Name))
                    {
                        // The lighting name is set first. Its setter resets fields according to
                        // the mode, and only afterwards are the group's mode-specific values
                        // applied.
                        this.LightingName = roomGroup.Lighting.Name;
                        if (roomGroup.Lighting.IsDirectInput)
                        {
                            this.Power = roomGroup.Lighting.Power ?? this.Power;
                        }
                        else if (roomGroup.Lighting.IsClacByPower)
                        {
                            this.PowerConsumptionPerUnit = roomGroup.Lighting.OnePower ?? this.PowerConsumptionPerUnit;
                            this.LightingCount = roomGroup.Lighting.Count ?? this.LightingCount;
                        }
                        else
                        {
                            // The calculated mode takes the group's form first, then its
                            // illumination and correction.
                            this.LightingFormType = roomGroup.Lighting.LightingFormType.DisplayName();
                            this.Illumination = roomGroup.Lighting.Illumination ?? this.Illumination;
                            this.AppRevise = roomGroup.Lighting.AppRevise ?? this.AppRevise;
                        }
                    }
                    #endregion

                    #region 人体負荷
                    if (!string.IsNullOrWhiteSpace(roomGroup.Human.Name))
                    {
                        // Setting the name first copies the preset's heat values when the preset
                        // is not direct input.
                        this.HumanName = roomGroup.Human.Name;
                        if (roomGroup.Human.IsDirectInput)
                        {
                            this.RoomHumanValueSH = roomGroup.Human.ValueSH ?? this.RoomHumanValueSH;
                            this.RoomHumanValueLH = roomGroup.Human.ValueLH ?? this.RoomHumanValueLH;
                        }
                    }
                    #endregion

                    #region そのほかの内部発熱

                    if (!string.IsNullOrWhiteSpace(roomGroup.OtherInnerHeat.Name))
                    {
                        this.OtherInnerHeatName = roomGroup.OtherInnerHeat.Name;
                        if (roomGroup.OtherInnerHeat.IsDirectInput)
                        {
                            this.AppPower = roomGroup.OtherInnerHeat.AppPower ?? this.AppPower;
                        }
                    }
                    // Load rates, large-appliance values and other heat are applied even when the
                    // group has no inner-heat name. The IsLocked default branch locks these
                    // columns on their values alone, for the same reason.
                    this.AppLoadRate = roomGroup.OtherInnerHeat.AppLoadRate ?? this.AppLoadRate;
                    this.LargeAppPower = roomGroup.OtherInnerHeat.LargeAppPower ?? this.LargeAppPower;
                    this.LargeAppLoadRate = roomGroup.OtherInnerHeat.LargeAppLoadRate ?? this.LargeAppLoadRate;
                    this.RoomOtherInnerHeatValueSH = roomGroup.OtherInnerHeat.ValueSH ?? this.RoomOtherInnerHeatValueSH;
                    this.RoomOtherInnerHeatValueLH = roomGroup.OtherInnerHeat.ValueLH ?? this.RoomOtherInnerHeatValueLH;

                    #endregion
                }
            }

            #endregion
        }

        /// <summary>表示する列の種類</summary>
        private enum ShowedColumnTypes : int
        {
            /// <summary>
            /// The values match the Is* flags one to one; 0, all columns, is also the field
            /// default.
            /// </summary>
            すべての列 = 0,
            室情報 = 1,
            換気情報 = 2,
            空調情報 = 3,
            設計用屋内条件 = 4,
            照明負荷 = 5,
            人体負荷 = 6,
            その他の内部発熱負荷 = 7,
            すきま風負荷 = 8,
        }

        #endregion
    }
}
