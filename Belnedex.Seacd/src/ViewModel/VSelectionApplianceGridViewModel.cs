/*
 * Drives the ventilation appliance selection grid. The outer view model runs menu commands:
 * changing a row's appliance, registering it as a user appliance, finding the row for a selected
 * room or appliance, and showing messages. The nested VSelectionApplianceGrid builds and caches
 * the row list and adds and removes hand-entered appliances. It also searches and replaces model
 * names and maps columns to VSelectionAppliance properties. Rows are built from
 * Model.Project.Current room by room, and every command works on the grid's ActiveRow,
 * ActiveColumn or SelectedRows, editing the current project directly. Update refreshes the columns
 * and then the grid, and the redraw overrides add a bind reset after the base redraw.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 換気機器選定GridのViewModelです。
    /// </summary>
    public partial class VSelectionApplianceGridViewModel : ViewModelBase
    {
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public VSelectionApplianceGridViewModel()
        {
            // The grid is created once and receives this view model, so it can show messages
            // through it.
            this.VApplianceGrid = new VSelectionApplianceGrid(this);
        }

        /// <summary>
        /// 換気機器選定Gridを取得します。
        /// </summary>
        public VSelectionApplianceGrid VApplianceGrid { get; private set; }


        /// <summary>
        /// [機器変更]メニューが使えるか取得します。
        /// </summary>
        /// <returns>[機器変更]ができる場合はTrue、できない場合はfalseを返します。</returns>
        public bool VAppChangeViewCanExecute()
        {
            // The command is enabled only when the active row carries both a RoomApplianceInfo and
            // its ApplianceInfo, that is, on selected-appliance and hand-entered rows.
            var rowItem = this.VApplianceGrid.GetRowItem(this.VApplianceGrid.ActiveRow);
            return rowItem.RoomApplianceInfo != null
                && rowItem.RoomApplianceInfo.ApplianceInfo != null;
        }

        /// <summary>
        /// [機器変更]メニューを実行します。
        /// </summary>
        public void VAppChangeViewExecute()
        {
            //選択肢行を取得する。
            var rowItem = this.VApplianceGrid.GetRowItem(this.VApplianceGrid.ActiveRow);
            // The room is looked up again in the project by the row's RoomUid. It is passed to the
            // change dialog together with the appliance info and selection info.
            var room = Model.Project.Current.VContainer.Rooms.TryItem(rowItem.RoomUid);
            var notSetItem = new VAppChangeViewModel.VApplianceInfo(room,
                rowItem.RoomApplianceInfo.ApplianceInfo,
                rowItem.RoomApplianceInfo.SelectionInfo);
            // The dialog item also receives the air section type of the row's ventilation system.
            notSetItem.AirSectionType = rowItem.RoomApplianceInfo.VSystem.AirSectionType;

            //更新履歴を積む。
            var recorder = Model.Project.Current.DoRecordServer.BeginRecord("換気選定: 機器変更");
            //換気機器名称の選択モーダルを表示する。
            if (Belnedex.Seacd.Command.ViewCommands.ShowVAppChangeDialogView(new VAppChangeViewModel.VApplianceInfo[] { notSetItem }))
            {
                //機器の入替で機器型式、入替を実行した場合
                Model.Project.Current.Update();
                // On acceptance the project is updated, the record named 換気選定: 機器変更 is closed and
                // the main view bindings are reset. On cancel the record is discarded through
                // CancelRecord.
                Model.Project.Current.DoRecordServer.EndRecord(recorder);

                // 表示を元に戻す
                WorkViewLogic.ResetMainViewBind();
            }
            else
            {
                //機器型式変更を実行しなかった場合
                Model.Project.Current.DoRecordServer.CancelRecord(recorder, false);
            }
        }


        /// <summary>
        /// [ユーザー機器登録メニュー]が使えるか取得します。
        /// </summary>
        /// <returns>[ユーザー機器登録メニュー]ができる場合はTrue、できない場合はfalseを返します。</returns>
        public bool AddUserVApplianceCanExecuted()
        {
            // 複数行が選択された場合はコマンド無効
            if (this.VApplianceGrid.SelectedRows.Count > 1)
            {
                // Registration works on the active row only, so selecting more than one row
                // disables it.
                return false;
            }

            var rowItem = this.VApplianceGrid.GetRowItem(this.VApplianceGrid.ActiveRow);
            // Rows added by hand (IsVAddedAppliance) cannot be registered. All other rows need an
            // ApplianceInfo.
            return rowItem.RoomApplianceInfo != null
                && rowItem.RoomApplianceInfo.ApplianceInfo != null
                && !rowItem.RoomApplianceInfo.IsVAddedAppliance;
        }

        /// <summary>
        /// [ユーザー機器登録メニュー]を実行します。
        /// </summary>
        public void AddUserVApplianceViewExecute()
        {
            var rowItem = VApplianceGrid.GetRowItem(VApplianceGrid.ActiveRow);
            var applianceInfo = rowItem.RoomApplianceInfo.ApplianceInfo;
            var selectionInfo = applianceInfo.SelectionInfo;
            // A blank category key and a blank category name are replaced with － on the selection
            // info itself. This change stays even if the duplicate check below stops the
            // registration or the user answers No.
            if (string.IsNullOrWhiteSpace(selectionInfo.CatalogEqTypeKey))
            {
                // 機器分類キーが空文字の場合は「－」をセット。
                selectionInfo.CatalogEqTypeKey = "－";
            }
            if (string.IsNullOrWhiteSpace(selectionInfo.CatalogEqTypeName))
            {
                // 機器分類名称は「－」をセット。
                selectionInfo.CatalogEqTypeName = "－";
            }

            // Duplicates are checked only against the maker entry whose ViewOrder is 10000. If no
            // such maker exists, the check is skipped and the confirmation follows.
            var makerData = Belnedex.Seacd.Model.MasterData.Current.ApplianceMakerContainer.Items.FirstOrDefault(item => item.ViewOrder == 10000);
            if (makerData != null)
            {
                // The entity searched is the first one that has a catalog with the same equipment
                // type name and an EntityUid equal to that entity's Uid.
                var entity = makerData.Entities.FirstOrDefault(ent => makerData.Catalogs.Any(cat => cat.EqTypeName == selectionInfo.CatalogEqTypeName && ent.Uid == cat.EntityUid));
                if (entity != null)
                {
                    // Candidate groups have a combined name (joined with a space and trimmed) that
                    // starts with the row's group name, and the same category code. A longer group
                    // name under the same prefix therefore also counts.
                    var applianceGroupList = entity.ApplianceGroups.Where(item => item.GetCombineGroupName(" ").Trim().StartsWith(selectionInfo.Group.GetCombineGroupName(" ").Trim()) && item.CategoryCode == selectionInfo.Group.CategoryCode);
                    foreach (var applianceGroup in applianceGroupList)
                    {
                        var appliceSpecGroupList = entity.ApplianceSpecGroups.Where(item => item.GroupKey == applianceGroup.Key);
                        foreach (var appliaceSpecGroup in appliceSpecGroupList)
                        {
                            var appliaceSpecList = entity.ApplianceSpecs.Where(item => item.Key == appliaceSpecGroup.SpecKey);
                            foreach (var appliaceSpec in appliaceSpecList)
                            {
                                // A spec counts as a duplicate when both its power supply
                                // frequency and its 共通_型番 equal the row's. The first match shows
                                // the message and ends the command.
                                if (appliaceSpec.PowerSupplyFrequency == applianceInfo.Spec.PowerSupplyFrequency)
                                {
                                    if (appliaceSpec.GetStringValue(EqDataModel.ApplianceSpecItemKeys.共通_型番) == applianceInfo.Spec.GetStringValue(EqDataModel.ApplianceSpecItemKeys.共通_型番))
                                    {
                                        this.ShowMessage("既に同じ名称の機器が登録されているため追加できません。", "換気機器選定");
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only a Yes answer opens the user appliance dialog with the row's ApplianceInfo.
            if (this.ShowMessage("選択した機器をユーザー機器として登録します。", "換気機器選定", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Asterisk) == System.Windows.MessageBoxResult.Yes)
            {
                // ユーザー機器登録
                Belnedex.Seacd.Command.MasterDataCommands.ShowUserVApplianceDialogView(applianceInfo);
            }
        }

        /// <summary>
        /// オブジェクトが表すアイテムの行番号を取得します。
        /// </summary>
        /// <returns>オブジェクトが表すアイテムの行番号を返します。</returns>
        public int GetRowIndex(object selectedObject)
        {
            // -1 is kept for objects that are neither a VRoom nor an ApplianceInfo.
            int index = -1;

            if (selectedObject is Belnedex.Seacd.Model.VRoom)
            {
                var room = selectedObject as Belnedex.Seacd.Model.VRoom;
                // Rows for a room are added together, so the first row with the room's Uid is the
                // room's top row.
                var roomItem = this.VApplianceGrid.RowItems.FirstOrDefault(item => item.RoomUid == room.Uid);
                index = this.VApplianceGrid.RowItems.IndexOf(roomItem);
            }
            else if (selectedObject is Belnedex.Seacd.Model.ApplianceInfo)
            {
                var appliance = selectedObject as Belnedex.Seacd.Model.ApplianceInfo;
                // An appliance maps to the first row whose RoomApplianceInfo points at it by Uid.
                // The null-conditional passes over room rows and duct rows.
                var applianceItem = this.VApplianceGrid.RowItems.FirstOrDefault(item => item.RoomApplianceInfo?.ApplianceInfoUid == appliance.Uid);
                index = this.VApplianceGrid.RowItems.IndexOf(applianceItem);
            }

            return index;
        }

        /// <summary>
        /// エラーメッセージを表示します(OKのみ)
        /// </summary>
        /// <param name="message">表示するメッセージ</param>
        /// <param name="caption">メッセージボックスのタイトル</param>
        public void ShowMessage(string message, string caption)
        {
            // Sends a message with a single OK button and an exclamation icon through the
            // Messenger. The grid uses it for its not-found notices.
            this.Messenger.Send(new MessengerMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation));
        }


        /// <summary>
        /// This overload is used for the registration confirmation, and the MessageBoxResult comes
        /// back from Messenger.Send.
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        /// <summary>
        /// ViewModelの情報を全て更新し、Bindし直します。
        /// </summary>
        public override void Update()
        {
            // Columns are refreshed before the grid's own Update runs.
            this.UpdateColumnDiplay();
            this.VApplianceGrid.Update();
        }

        /// <summary>
        /// 列の表示を更新します
        /// </summary>
        public void UpdateColumnDiplay()
        {
            // A column refresh is signalled by raising PropertyChanged with the
            // AbstractGridBase.UpdateGridColumn name.
            this.OnPropertyChanged(AbstractGridBase.UpdateGridColumn);
        }

        /// <summary>
        /// 換気機器選定Gridクラスです。
        /// </summary>
        public class VSelectionApplianceGrid : AbstractGrid<VSelectionAppliance>
        {
            private readonly VSelectionApplianceGridViewModel vm;
            /// <summary>
            /// Column visibility is asked of a VSelectionApplianceGridColumnVisibility, which
            /// leaves the decision to the plugin manager.
            /// </summary>
            private readonly IColumnVisibility columnVisivility;

            /// <summary>
            /// コンストラクタです。
            /// </summary>
            public VSelectionApplianceGrid(VSelectionApplianceGridViewModel vm)
            {
                this.vm = vm;
                // The cell view receives this grid so it can resolve rows for locking and
                // visibility.
                this.CellView = new VSelectionApplianceGridCellView(this);
                this.columnVisivility = new VSelectionApplianceGridColumnVisibility();
            }

            /// <summary>
            /// Gridに表示する行のリストを取得します。
            /// </summary>
            public override IList<VSelectionAppliance> RowItems
            {
                get
                {
                    // The row list is built on first read and cached in rowItemList. Later reads
                    // return the same list until that field is reset, so project edits appear only
                    // after the reset.
                    if (this.rowItemList == null)
                    {
                        this.rowItemList = this.CreateVApplianceGridRowItems();
                    }
                    return this.rowItemList;
                }
            }

            /// <summary>
            /// [特殊換気登録]メニューが使えるか取得します。
            /// </summary>
            /// <returns>[特殊換気登録]ができる場合はTrue、できない場合はfalseを返します。</returns>
            public bool CanAddRoomAppliance()
            {
                // 行が1行もなければムリ
                if (!this.RowItems.Any())
                {
                    // Adding needs at least one row from which to take the room.
                    return false;
                }
                return true;
            }

            /// <summary>
            /// [特殊換気登録]メニューを実行します。
            /// </summary>
            /// <returns>[特殊換気登録]に成功した場合はTrue、失敗した場合はfalseを返します。</returns>
            public bool AddRoomAppliance()
            {
                // The new appliance goes into the room of the active row.
                var rowItem = this.GetRowItem(this.ActiveRow);

                // 室機器が無ければ
                var roomApp = Model.Project.Current.ApplianceContainer.RoomApps.TryItem(rowItem.RoomUid);
                // A room with no RoomAppliance yet gets one whose Uid is the room's Uid;
                // RoomApps.TryItem uses that Uid to find it by room.
                if (roomApp == null)
                {
                    // 室機器を登録する。
                    roomApp = new Model.RoomAppliance();
                    roomApp.Uid = rowItem.RoomUid;
                    Model.Project.Current.ApplianceContainer.RoomApps.Add(roomApp);
                }

                // ApplianceInfoを登録する。
                var appInfo = new Model.ApplianceInfo();
                // The new ApplianceInfo starts with an empty spec and is marked as an added 換気機器
                // before it joins the project's AppInfos.
                appInfo.Spec = new EqDataModel.ApplianceSpec();
                appInfo.AddedApplianceType = Belnedex.EqDataModel.EqDataConstants.VAcTypes.換気機器;
                Model.Project.Current.ApplianceContainer.AppInfos.Add(appInfo);

                // RoomAppliaceInfoを登録する。
                var roomInfo = new Model.RoomApplianceInfo();
                // The RoomApplianceInfo is linked to the new ApplianceInfo only by Uid.
                roomInfo.ApplianceInfoUid = appInfo.Uid;
                roomApp.Infos.Add(roomInfo);

                // 同じ室の最後の行を取得する
                var lastRow = this.RowItems.LastOrDefault(item => item.RoomUid == rowItem.RoomUid);
                // 換気機器グループレコードが入力行の対象だったら
                var addRowIndex = this.RowItems.IndexOf(lastRow);
                // Example: a room's rows are at 4 and 5, and row 5 has an appliance, so the active
                // row becomes 6. If the room's last row is a bare room row at 4, with neither
                // appliance info nor duct, the active row stays 4. The index is taken from the row
                // list as it stood before the add.
                if (lastRow.RoomApplianceInfo != null || lastRow.Duct != null)
                {
                    addRowIndex = addRowIndex + 1;
                }
                // The active column is then set to 機器番号, so the number cell is the one to edit
                // next.
                this.ActiveRow = addRowIndex;

                //番号をセルを編集状態にする。
                this.ActiveColumn = (int)VSelectionAppCols.機器番号;
                return true;
            }


            /// <summary>
            /// [行削除]メニューが使えるか取得します。
            /// </summary>
            /// <returns>[行の削除]ができる場合はTrue、できない場合はfalseを返します。</returns>
            public bool CanRemoveRoomAppliance()
            {
                // 行が1行もなければムリ
                if (!this.RowItems.Any())
                {
                    return false;
                }

                // 選択行がユーザー登録された機器ではなかったらダメ
                foreach (var row in this.SelectedRows)
                {
                    var rowItem = this.GetRowItem(row);
                    // Every selected row must be a hand-added appliance; a single room, duct or
                    // selected-appliance row disables removal. With rows present but nothing
                    // selected, the answer is true.
                    if (rowItem.RoomApplianceInfo == null || !rowItem.RoomApplianceInfo.IsVAddedAppliance)
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// [行削除]メニューを実行します。
            /// </summary>
            /// <returns>[行削除]に成功した場合はTrue、失敗した場合はfalseを返します。</returns>
            public bool RemoveRoomAppliance()
            {
                bool result = true;
                foreach (var row in this.SelectedRows)
                {
                    var rowItem = this.GetRowItem(row);
                    // Each selected row is found in its room's RoomAppliance by matching
                    // ApplianceInfoUid. The ApplianceInfo itself is then removed from the project
                    // through RemoveAppInfo.
                    var roomApp = Model.Project.Current.ApplianceContainer.RoomApps.TryItem(rowItem.RoomUid);
                    if (roomApp != null)
                    {
                        // UIDがユーザー登録機器のものと一致するRoomApplianceInfoを取り出す。
                        var roomAppInfo = roomApp.Infos.FirstOrDefault(info => info.ApplianceInfoUid == rowItem.RoomApplianceInfo.ApplianceInfoUid);
                        if (roomAppInfo != null)
                        {
                            // RoomAppliance.Infosから削除する。
                            roomApp.Infos.Remove(roomAppInfo);

                            // ApplianceInfo.Infosから削除する。
                            var appInfoUid = roomAppInfo.ApplianceInfoUid;
                            Model.Project.Current.ApplianceContainer.RemoveAppInfo(appInfoUid);
                            roomAppInfo = null;
                        }

                        // RoomApp.Infosが空になったら。
                        if (!roomApp.Infos.Any())
                        {
                            // Once a room has no infos left, its RoomAppliance is dropped if the
                            // room is a child (special-ventilation) room or has no AcSystemUid. A
                            // room still tied to a system keeps its empty RoomAppliance.
                            var vRoom = Model.Project.Current.VContainer.Rooms.TryItem(roomApp.Uid);
                            if (vRoom != null && vRoom.IsChild)
                            {
                                // 特殊換気だったら室機器を削除する。
                                Model.Project.Current.ApplianceContainer.RoomApps.Remove(roomApp);
                            }
                            else if (!roomApp.AcSystemUid.HasValue)
                            {
                                // 機械換気系統に割り当てられていなかったら室機器を削除する。
                                Model.Project.Current.ApplianceContainer.RoomApps.Remove(roomApp);
                            }
                        }
                    }
                }
                return result;
            }

            public bool GetColumnsIsVisible(int col)
            {
                // The decision is delegated to the column visibility object created in the
                // constructor.
                return this.columnVisivility.IsVisible(col);
            }

            /// <summary>
            /// セルの種別を変更すべき行かどうかを判定します。
            /// </summary>
            /// <param name="row">行インデックス。</param>
            /// <param name="col">列インデックス。</param>
            /// <returns>セルの種別を変更すべき場合はtrue、しない場合はfalse。</returns>
            public bool GetCellTypeIsChanged(int row, int col)
            {
                // Returns true for the sick-house checkbox and count columns on non-first or
                // special-ventilation rows. It also returns true for the change-button and
                // direct-input columns on any row other than a selected appliance. These cases
                // match cells that the cell view locks.
                var rowItem = this.GetRowItem(row);

                // シックハウス:「非居室」チェックボックス
                if (col == (int)VSelectionAppCols.シックハウス_非居室 || col == (int)VSelectionAppCols.シックハウス_換気回数)
                {
                    // スペースもしくは、特殊換気の場合は変更する
                    if (!rowItem.IsRoomDisplayed || rowItem.IsSpecialVentilation)
                    {
                        return true;
                    }
                }
                // 機器変更
                if (col == (int)VSelectionAppCols.機器変更)
                {
                    if (rowItem.DataType != VSelectionAppliance.DataTypes.換気機器)
                    {
                        return true;
                    }
                }

                // 直接入力
                if (col == (int)VSelectionAppCols.直接入力)
                {
                    if (rowItem.DataType != VSelectionAppliance.DataTypes.換気機器)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// 室のトップの行を取得します。
            /// </summary>
            /// <param name="row">室に属する行。</param>
            /// <returns>室のトップの行</returns>
            public int GetLeadRoomRow(int row)
            {
                // The row itself is returned when no row matches its room.
                var lead = row;
                var rowItem = this.GetRowItem(row);

                // 室のトップの行を探す。
                var leadRow = this.RowItems.FirstOrDefault(item => item.RoomUid == rowItem.RoomUid);
                if (leadRow != null)
                {
                    // Rows for one room are added together, so the first row with the same RoomUid
                    // is the room's top row.
                    lead = this.RowItems.IndexOf(leadRow);
                }

                return lead;
            }

            /// <summary>
            /// 換気機器選定Gridの行リストを作成します。
            /// </summary>
            /// <returns>換気機器選定Gridに表示する行のリストを返します。</returns>
            public IList<VSelectionAppliance> CreateVApplianceGridRowItems()
            {
                // Rows follow the project's room order. Within a room, duct rows come level by
                // level, followed by hand-added appliances.
                var rowItems = new List<VSelectionAppliance>();
                // 表示する部屋を列挙する。
                foreach (var room in Model.Project.Current.VContainer.Rooms)
                {
                    // isFirstRow gives IsRoomDisplayed true to the first row of each room only,
                    // and it is cleared after every row added.
                    var isFirstRow = true;

                    // 換気機器または換気ダクトが存在する。
                    // 特殊換気で室内排気がある。
                    if (Model.RoomAppliance.VApplianceExists(Model.Project.Current, room.Uid)
                        || Model.VRoom.GetNaturalDuctCollection(Model.Project.Current, room).Any()
                        || Model.VRoom.GetFromExDuctCollection(Model.Project.Current, room).Any())
                    {
                        // A room gets duct and appliance rows if it has a ventilation appliance, a
                        // natural duct or an in-room exhaust duct. Otherwise it gets a single 室
                        // row.
                        var roomApp = Model.Project.Current.ApplianceContainer.RoomApps.TryItem(room.Uid);
                        var roomHeight = room.HeightSize;
                        // 室に登録されている換気ダクトを列挙する。
                        for (var start = 0; start < roomHeight; start++)
                        {
                            // Ducts are read for each level from 0 up to HeightSize - 1.
                            var vDucts = room.GetVDuctsForRoom(start);
                            foreach (var vDuct in vDucts)
                            {
                                // Natural ducts and in-room exhaust ducts give one row each, with
                                // no RoomApplianceInfo.
                                if (vDuct.IsNatural)
                                {
                                    var naturalItem = new VSelectionAppliance(VSelectionAppliance.DataTypes.自然換気, room, isFirstRow, vDuct, null);
                                    rowItems.Add(naturalItem);
                                    isFirstRow = false;
                                }
                                else if (vDuct.IsFromExhaust)
                                {
                                    var fromExhaustItem = new VSelectionAppliance(VSelectionAppliance.DataTypes.室内排気, room, isFirstRow, vDuct, null);
                                    rowItems.Add(fromExhaustItem);
                                    isFirstRow = false;
                                }
                                else
                                {
                                    // Every other duct gives one 換気機器 row for each room appliance
                                    // info returned by GetOrderedVRoomApplianceInfoList, in that
                                    // order.
                                    var roomApplianceInfoList = Model.RoomAppliance.GetOrderedVRoomApplianceInfoList(vDuct, roomApp);
                                    foreach (var roomApplianceInfo in roomApplianceInfoList)
                                    {
                                        // 換気機器がある場合
                                        var applianceItem = new VSelectionAppliance(VSelectionAppliance.DataTypes.換気機器, room, isFirstRow, vDuct, roomApplianceInfo);
                                        rowItems.Add(applianceItem);
                                        isFirstRow = false;
                                    }
                                }
                            }
                        }

                        // 追加された機器レコード。
                        if (roomApp != null)
                        {
                            // Hand-added infos become 手入力機器 rows with no duct, placed after all of
                            // the room's duct rows.
                            var vAddAppInfoList = roomApp.Infos.Where(info => info.IsVAddedAppliance);
                            foreach (var vAddAppInfo in vAddAppInfoList)
                            {
                                var addedItem = new VSelectionAppliance(VSelectionAppliance.DataTypes.手入力機器, room, isFirstRow, null, vAddAppInfo);
                                rowItems.Add(addedItem);
                                isFirstRow = false;
                            }
                        }
                    }
                    else
                    {
                        // 換気機器、渡りダクトが1つも無ければ室だけ一行を作る。
                        var roomItem = new VSelectionAppliance(VSelectionAppliance.DataTypes.室, room);
                        // The short constructor sets the first-row flag to true and gives no duct
                        // and no appliance info.
                        rowItems.Add(roomItem);
                    }
                }
                return rowItems;
            }
            /// <summary>
            /// Yields appliance infos in row order, taken from the rows that carry one; room rows
            /// and duct rows are skipped. The search helpers rely on this order to step from one
            /// appliance to the next.
            /// </summary>
            private IEnumerable<Model.ApplianceInfo> GetApplianceInfoList()
            {
                return this.RowItems.Where(item => (item.RoomApplianceInfo?.ApplianceInfo != null)).Select(item => item.RoomApplianceInfo.ApplianceInfo);
            }

            /// <summary>
            /// 選択中のセルの文字を替えます
            /// </summary>
            /// <param name="searchString">検索対象の文字列</param>
            /// <param name="replacementString">置換後の文字列</param>
            /// <param name="isPerfectMatch">完全一致検索の場合はTrue、部分一致検索の場合はfalse。</param>
            /// <returns>置換に成功した場合はTrue、置換に失敗(置き換え対象が見つからなかった場合)はfalseを返します</returns>
            public bool Replace(string searchString, string replacementString, bool isPerfectMatch)
            {
                bool result = false;

                //　選択中のセルを判断して置換を行う
                if (this.ActiveColumn == (int)VSelectionAppCols.型式)
                {
                    // Replace works only when the active cell is in the 型式 column. Any other
                    // column ends with the not-found message.
                    var appInfo = this.GetRowItem(this.ActiveRow).RoomApplianceInfo?.ApplianceInfo;
                    if (SearchAndReplaceViewModel.ReplaceModelName(appInfo, searchString, replacementString, isPerfectMatch))
                    {
                        // After a successful replacement in the active row, the cursor moves to
                        // the next appliance that still matches the search string.
                        this.MoveNextRow(searchString, isPerfectMatch);
                        result = true;
                    }
                }

                if (!result)
                {
                    // The message is also shown when the active column is not 型式.
                    this.vm.ShowMessage("一致するデータが見つかりません。", "置換");
                }
                return result;
            }

            /// <summary>
            /// 対象列のデータを置換します。
            /// </summary>
            /// <param name="searchString">検索対象の文字列</param>
            /// <param name="replacementString">置換後の文字列</param>
            /// <param name="isPerfectMatch">完全一致検索の場合はTrue、部分一致検索の場合はfalse。</param>
            /// <returns>置換に成功した場合はTrue、失敗した場合はfalseを返します。</returns>
            public bool ReplaceAll(string searchString, string replacementString, bool isPerfectMatch)
            {
                bool result = true;

                // 対象データのリストを作る
                var appInfoList = this.GetApplianceInfoList();

                // 置換を実行する
                foreach (var info in appInfoList)
                {
                    // Every appliance info in row order gets the replacement. The results per item
                    // are not collected, and the method returns true.
                    SearchAndReplaceViewModel.ReplaceModelName(info, searchString, replacementString, isPerfectMatch);
                }

                return result;
            }

            /// <summary>
            /// 対象列のデータで置換対象件数を取得する
            /// </summary>
            /// <param name="searchString">検索対象の文字列</param>
            /// <param name="isPerfectMatch">完全一致検索の場合はTrue、部分一致検索の場合はfalse。</param>
            /// <returns>置き換え件数を返します。</returns>
            public int GetReplacementCount(string searchString, bool isPerfectMatch)
            {
                var result = 0;
                var appInfoList = this.GetApplianceInfoList();
                // 対象データのリストを作る
                var list = appInfoList.Select(info => info.Spec.GetStringValue(EqDataModel.ApplianceSpecItemKeys.共通_型名));
                // The count is taken over the 共通_型名 value of each appliance row, and zero shows a
                // message.
                result = SearchAndReplaceViewModel.GetReplacementCount(list, searchString, isPerfectMatch);
                if (result == 0)
                {
                    this.vm.ShowMessage("置換対象が見つかりません。", "すべて置換");
                }
                return result;
            }

            /// <summary>
            /// 検索文字列のデータを探します。
            /// </summary>
            /// <param name="searchString">検索対象の文字列</param>
            /// <param name="isPerfectMatch">完全一致検索の場合はTrue、部分一致検索の場合はfalse。</param>
            /// <returns>検索に成功した場合はTrue、失敗した場合はfalseを返します。</returns>
            public bool SearchNext(string searchString, bool isPerfectMatch)
            {
                bool result = false;
                // 検索文字列が空だったら何もしない
                if (!string.IsNullOrEmpty(searchString))
                {
                    // 機器情報のリストを作る
                    var appInfoList = this.GetApplianceInfoList().ToList();

                    // 機器情報の数だけループする
                    var startApplianceInfo = this.GetFirstApplianceInfo();
                    // Null means no row in the grid has an ApplianceInfo. An empty search string
                    // never reaches this point and goes straight to the not-found message.
                    if (startApplianceInfo != null)
                    {
                        var appInfo = startApplianceInfo;
                        // The loop starts from the first appliance at or after the start row and
                        // checks each appliance in row order, wrapping past the end. It stops
                        // after one full lap, when it comes back to the start.
                        do
                        {
                            if (SearchAndReplaceViewModel.SearchModelName(appInfo, searchString, isPerfectMatch))
                            {
                                result = true;
                                // The first match becomes the active cell in the 型式 column.
                                this.ActiveRow = this.GetRowItemIndexFromApplianceInfo(appInfo);
                                this.ActiveColumn = (int)VSelectionAppCols.型式;
                                break;
                            }

                            appInfo = this.GetNextApplianceInfo(appInfo, appInfoList);
                        }
                        while (appInfo != startApplianceInfo);
                    }
                }
                if (!result)
                {
                    this.vm.ShowMessage("検索対象が見つかりません。", "検索");
                }
                return result;
            }

            /// <summary>
            /// Runs the same lap over appliance infos as SearchNext, but without a message. Replace
            /// uses it to move on after a replacement.
            /// </summary>
            private bool MoveNextRow(string searchString, bool isPerfectMatch)
            {
                bool result = false;

                // 機器情報のリストを作る
                var appInfoList = this.GetApplianceInfoList().ToList();

                // 機器情報の数だけループする

                var startApplianceInfo = this.GetFirstApplianceInfo();
                if (startApplianceInfo != null)
                {
                    var appInfo = startApplianceInfo;
                    do
                    {
                        if (SearchAndReplaceViewModel.SearchModelName(appInfo, searchString, isPerfectMatch))
                        {
                            result = true;
                            this.ActiveRow = this.GetRowItemIndexFromApplianceInfo(appInfo);
                            this.ActiveColumn = (int)VSelectionAppCols.型式;
                            break;
                        }

                        appInfo = this.GetNextApplianceInfo(appInfo, appInfoList);
                    }
                    while (appInfo != startApplianceInfo);
                }

                return result;
            }

            // アクティブセルの位置を調べて検索開始位置を決める
            private int GetStartRow()
            {
                // Example: with 10 rows, active row 9 and the active column at or right of 型式
                // (21), the search starts at row 0. With the active column left of 型式, it starts
                // at row 9 itself, so the current row is searched first.
                int startRow = this.ActiveRow;
                int enableColumn = (int)VSelectionAppCols.型式;
                if (this.ActiveColumn >= enableColumn)
                {
                    startRow = startRow + 1;
                    startRow = startRow % this.RowCount;
                }

                return startRow;
            }

            /// <summary>
            /// Scans rows forward from the start row, wrapping at RowCount, and returns the first
            /// ApplianceInfo found. A full lap with none found gives null.
            /// </summary>
            private Model.ApplianceInfo GetFirstApplianceInfo()
            {
                Model.ApplianceInfo app = null;
                // 行数
                var start = this.GetStartRow();
                // 検索のスタート位置を探す（機器情報があるセル）
                var searchIndex = start;
                while (true)
                {
                    var appExists = this.GetRowItem(searchIndex).RoomApplianceInfo?.ApplianceInfo;
                    if (appExists != null)
                    {
                        app = appExists;
                        break;
                    }

                    searchIndex = searchIndex + 1;
                    searchIndex = searchIndex % this.RowCount;

                    if (searchIndex == start)
                    {
                        break;
                    }
                }

                return app;
            }

            /// <summary>
            /// Example: with three infos and the current one at index 2, the next one is at index
            /// 0. An info not in the list gives IndexOf -1, so the first info is returned.
            /// </summary>
            private Model.ApplianceInfo GetNextApplianceInfo(Model.ApplianceInfo appInfo, IList<Model.ApplianceInfo> appInfoList)
            {
                Model.ApplianceInfo nextApp = null;
                var index = appInfoList.IndexOf(appInfo);
                index = index + 1;
                index = index % appInfoList.Count;
                nextApp = appInfoList[index];

                return nextApp;
            }

            /// <summary>
            /// Maps an ApplianceInfo back to the index of the first row whose RoomApplianceInfo
            /// points at it by Uid.
            /// </summary>
            private int GetRowItemIndexFromApplianceInfo(Model.ApplianceInfo appInfo)
            {
                int index = 0;
                var rowItem = this.RowItems.FirstOrDefault(item => item.RoomApplianceInfo?.ApplianceInfoUid == appInfo.Uid);
                index = this.RowItems.IndexOf(rowItem);

                return index;
            }


            /// <summary>
            /// Gridを再描画します。
            /// </summary>
            public override void Redraw()
            {
                // After the base redraw, OnBindReset is called on the view model. RedrawRow does
                // the same after the base row redraw.
                base.Redraw();
                vm.OnBindReset();
            }

            /// <summary>
            /// PGの行数処理
            /// </summary>
            public override void RedrawRow()
            {
                base.RedrawRow();
                vm.OnBindReset();
            }
            /// <summary>
            /// 換気機器選定Gridの列に定義を行います。列番号での定義を行います。
            /// </summary>
            protected override void InitDic()
            {
                // Each entry pairs a column number (a VSelectionAppCols value) with a
                // VSelectionAppliance property name and, for numbers, a format string. Renaming a
                // property needs the matching string here changed too. The enum order also sets
                // the ranges the cell view tests, so inserting a column shifts them.
                var colInfoDic = this.GridColInfo.Dictionary;
                //ここにからGetStringCell等で使う定義を足していく。→個別定義時点では、ただの属性をプロパティに対して足しこんでいるだけ。
                var dataType = typeof(VSelectionAppliance);
                colInfoDic.Add((int)VSelectionAppCols.室情報_階, new GridValueColInfo("FloorName", dataType));
                colInfoDic.Add((int)VSelectionAppCols.室情報_室番号, new GridValueColInfo("Number", dataType));
                colInfoDic.Add((int)VSelectionAppCols.室情報_室名, new GridValueColInfo("Name", dataType));
                // Format example: #,##0.00 shows 1234.5 as 1,234.50.
                colInfoDic.Add((int)VSelectionAppCols.室情報_室面積, new GridValueColInfo("Area", dataType, "#,##0.00"));
                colInfoDic.Add((int)VSelectionAppCols.室情報_室容積, new GridValueColInfo("Volume", dataType, "###,##0.0"));
                colInfoDic.Add((int)VSelectionAppCols.換気_必要換気量, new GridValueColInfo("NecessaryVentilationVolume", dataType, "##,###,###,##0"));
                colInfoDic.Add((int)VSelectionAppCols.換気_特殊換気_設置場所, new GridValueColInfo("Location", dataType));
                colInfoDic.Add((int)VSelectionAppCols.換気_特殊換気_必要換気量, new GridValueColInfo("SpecialVentilationVolume", dataType, "###,##0"));
                colInfoDic.Add((int)VSelectionAppCols.換気_設計換気量, new GridValueColInfo("DesigningVentilationVolume", dataType, "###,##0"));
                colInfoDic.Add((int)VSelectionAppCols.シックハウス_非居室, new GridValueColInfo("IsNonLiving", dataType));
                // #0.0 shows 5 as 5.0, matching the single decimal kept by the
                // SickHouseVentilationCount setter.
                colInfoDic.Add((int)VSelectionAppCols.シックハウス_換気回数, new GridValueColInfo("SickHouseVentilationCount", dataType, "#0.0"));
                colInfoDic.Add((int)VSelectionAppCols.シックハウス_換気量, new GridValueColInfo("SickHouseVentilationVolume", dataType, "##,###,###,##0"));
                colInfoDic.Add((int)VSelectionAppCols.シックハウス_判定, new GridValueColInfo("SickHouseJudge", dataType));
                colInfoDic.Add((int)VSelectionAppCols.設計風量_給気, new GridValueColInfo("DesigningSupplyAirVolume", dataType, "###,##0"));
                colInfoDic.Add((int)VSelectionAppCols.設計風量_排気, new GridValueColInfo("DesigningExhaustAirVolume", dataType, "###,##0"));
                colInfoDic.Add((int)VSelectionAppCols.設計機外静圧, new GridValueColInfo("DesigningStaticPressureResult", dataType, "###,##0"));
                colInfoDic.Add((int)VSelectionAppCols.設置場所, new GridValueColInfo("VApplianceLocation", dataType));
                colInfoDic.Add((int)VSelectionAppCols.機器番号, new GridValueColInfo("MachineNumber", dataType));
                colInfoDic.Add((int)VSelectionAppCols.区分, new GridValueColInfo("Classification", dataType));
                // The change-button column binds to Button, which is always null.
                colInfoDic.Add((int)VSelectionAppCols.機器変更, new GridValueColInfo("Button", dataType));
                colInfoDic.Add((int)VSelectionAppCols.直接入力, new GridValueColInfo("IsDirectInput", dataType));
                colInfoDic.Add((int)VSelectionAppCols.型式, new GridValueColInfo("Model", dataType));
                colInfoDic.Add((int)VSelectionAppCols.参考型番, new GridValueColInfo("ModelNumber", dataType));
                colInfoDic.Add((int)VSelectionAppCols.番手, new GridValueColInfo("FanNumber", dataType));
                colInfoDic.Add((int)VSelectionAppCols.台数, new GridValueColInfo("MachineCount", dataType, "#0"));
                // Air volumes show up to two decimals, so 120.5 displays as 120.5 and 120 as 120.
                colInfoDic.Add((int)VSelectionAppCols.風量_給気, new GridValueColInfo("SupplyAirVolume", dataType, "###,##0.##"));
                colInfoDic.Add((int)VSelectionAppCols.風量_排気, new GridValueColInfo("ExhaustAirVolume", dataType, "###,##0.##"));
                colInfoDic.Add((int)VSelectionAppCols.機外静圧, new GridValueColInfo("StaticPressureResult", dataType, "###,##0.###"));
                colInfoDic.Add((int)VSelectionAppCols.外気負荷処理能力_冷房, new GridValueColInfo("CoolingCapacity", dataType, "#,##0.00"));
                colInfoDic.Add((int)VSelectionAppCols.外気負荷処理能力_暖房, new GridValueColInfo("HeatingCapacity", dataType, "#,##0.00"));
                colInfoDic.Add((int)VSelectionAppCols.エンタルピ交換効率_冷房, new GridValueColInfo("CoolingEnthalpyExchangeEfficiency", dataType, "##0.0"));
                colInfoDic.Add((int)VSelectionAppCols.エンタルピ交換効率_暖房, new GridValueColInfo("HeatingEnthalpyExchangeEfficiency", dataType, "##0.0"));
                colInfoDic.Add((int)VSelectionAppCols.温度交換効率, new GridValueColInfo("TemperatureExchangeEfficiency", dataType, "##0.0"));
                colInfoDic.Add((int)VSelectionAppCols.電源_電動機出力, new GridValueColInfo("MotorOutput", dataType, "###,##0.000"));
                colInfoDic.Add((int)VSelectionAppCols.電源_消費電力, new GridValueColInfo("PowerConsumptionFan", dataType, "###,##0"));
                // Phase is shown with no decimals and no grouping.
                colInfoDic.Add((int)VSelectionAppCols.電源_相, new GridValueColInfo("Phase", dataType, "0"));
                colInfoDic.Add((int)VSelectionAppCols.電源_電圧, new GridValueColInfo("Voltage", dataType, "#,##0"));
                colInfoDic.Add((int)VSelectionAppCols.制御_高効率電動機, new GridValueColInfo("IsHighEfficiencyElectricMotor", dataType));
                colInfoDic.Add((int)VSelectionAppCols.制御_インバーター, new GridValueColInfo("IsInverter", dataType));
                colInfoDic.Add((int)VSelectionAppCols.制御_送風量制御_濃度, new GridValueColInfo("IsControlAirVolumeConcentration", dataType));
                colInfoDic.Add((int)VSelectionAppCols.制御_送風量制御_温度, new GridValueColInfo("IsControlAirVolumeTemperature", dataType));
                colInfoDic.Add((int)VSelectionAppCols.制御_24時間換気, new GridValueColInfo("IsVentilate24Hour", dataType));
                colInfoDic.Add((int)VSelectionAppCols.非常用電源, new GridValueColInfo("IsEmergencyPowerSupply", dataType));
                colInfoDic.Add((int)VSelectionAppCols.始動方式, new GridValueColInfo("StartingMethod", dataType));
                colInfoDic.Add((int)VSelectionAppCols.据付方式, new GridValueColInfo("InstallationMethod", dataType));
                colInfoDic.Add((int)VSelectionAppCols.付属品_防振種類, new GridValueColInfo("VibrationIsolation", dataType));
                colInfoDic.Add((int)VSelectionAppCols.付属品_フィルター種類, new GridValueColInfo("Filter", dataType));
                colInfoDic.Add((int)VSelectionAppCols.連動, new GridValueColInfo("Linkage", dataType));
                colInfoDic.Add((int)VSelectionAppCols.備考, new GridValueColInfo("Remark", dataType));
            }

            /// <summary>
            /// 換気機器選定の列をあらわします。
            /// </summary>
            public enum VSelectionAppCols
            {
                /// <summary>
                /// 換気室情報_階列です。
                /// </summary>
                室情報_階 = 0,

                /// <summary>
                /// 換気室情報_室番号列です。
                /// </summary>
                室情報_室番号 = 1,

                /// <summary>
                /// 換気室情報_室名列です。
                /// </summary>
                室情報_室名 = 2,

                /// <summary>
                /// 換気室情報_室面積列です。
                /// </summary>
                室情報_室面積 = 3,

                /// <summary>
                /// 換気室情報_室容積列です。
                /// </summary>
                室情報_室容積 = 4,

                /// <summary>
                /// 換気_必要換気量列です。
                /// </summary>
                換気_必要換気量 = 5,

                /// <summary>
                /// 換気_特殊換気_設置場所列です。
                /// </summary>
                換気_特殊換気_設置場所 = 6,

                /// <summary>
                /// 換気_特殊換気_必要換気量列です。
                /// </summary>
                換気_特殊換気_必要換気量 = 7,

                /// <summary>
                /// 換気_設計換気量列です。
                /// </summary>
                換気_設計換気量 = 8,

                /// <summary>
                /// シックハウス_非居室列です。
                /// </summary>
                シックハウス_非居室 = 9,

                /// <summary>
                /// シックハウス_換気回数列です。
                /// </summary>
                シックハウス_換気回数 = 10,

                /// <summary>
                /// シックハウス_換気量列です。
                /// </summary>
                シックハウス_換気量 = 11,

                /// <summary>
                /// シックハウス_判定列です。
                /// </summary>
                シックハウス_判定 = 12,

                /// <summary>
                /// 設計風量_給気列です。
                /// </summary>
                設計風量_給気 = 13,

                /// <summary>
                /// 設計風量_排気列です。
                /// </summary>
                設計風量_排気 = 14,

                /// <summary>
                /// 設計機外静圧列です。
                /// </summary>
                設計機外静圧 = 15,

                /// <summary>
                /// 設置場所列です。
                /// </summary>
                設置場所 = 16,

                /// <summary>
                /// 機器番号列です。
                /// </summary>
                機器番号 = 17,

                /// <summary>
                /// 区分列です。
                /// </summary>
                区分 = 18,

                /// <summary>
                /// 機器変更列です。
                /// </summary>
                機器変更 = 19,

                /// <summary>
                /// 直接入力列です。
                /// </summary>
                直接入力 = 20,

                /// <summary>
                /// 型式列です。
                /// </summary>
                型式 = 21,

                /// <summary>
                /// 参考型番列です。
                /// </summary>
                参考型番 = 22,

                /// <summary>
                /// 番手列です。
                /// </summary>
                番手 = 23,

                /// <summary>
                /// 台数列です。
                /// </summary>
                台数 = 24,

                /// <summary>
                /// 風量_給気列です。
                /// </summary>
                風量_給気 = 25,

                /// <summary>
                /// 風量_排気列です。
                /// </summary>
                風量_排気 = 26,

                /// <summary>
                /// 機外静圧列です。
                /// </summary>
                機外静圧 = 27,

                /// <summary>
                /// 外気負荷処理能力_冷房列です。
                /// </summary>
                外気負荷処理能力_冷房 = 28,

                /// <summary>
                /// 外気負荷処理能力_暖房列です。
                /// </summary>
                外気負荷処理能力_暖房 = 29,

                /// <summary>
                /// エンタルピ交換効率_冷房列です。
                /// </summary>
                エンタルピ交換効率_冷房 = 30,

                /// <summary>
                /// エンタルピ交換効率_暖房列です。
                /// </summary>
                エンタルピ交換効率_暖房 = 31,

                /// <summary>
                /// 温度交換効率列です。
                /// </summary>
                温度交換効率 = 32,

                /// <summary>
                /// 電源_電動機出力列です。
                /// </summary>
                電源_電動機出力 = 33,

                /// <summary>
                /// 電源_消費電力列です。
                /// </summary>
                電源_消費電力 = 34,

                /// <summary>
                /// 電源_相列です。
                /// </summary>
                電源_相 = 35,

                /// <summary>
                /// 電源_電圧列です。
                /// </summary>
                電源_電圧 = 36,

                /// <summary>
                /// 制御_高効率電動機列です。
                /// </summary>
                制御_高効率電動機 = 37,

                /// <summary>
                /// 制御_インバーター列です。
                /// </summary>
                制御_インバーター = 38,

                /// <summary>
                /// 制御_送風量制御_濃度列です。
                /// </summary>
                制御_送風量制御_濃度 = 39,

                /// <summary>
                /// 制御_送風量制御_温度列です。
                /// </summary>
                制御_送風量制御_温度 = 40,

                /// <summary>
                /// 制御_24時間換気列です。
                /// </summary>
                制御_24時間換気 = 41,

                /// <summary>
                /// 非常用電源列です。
                /// </summary>
                非常用電源 = 42,

                /// <summary>
                /// 始動方式列です。
                /// </summary>
                始動方式 = 43,

                /// <summary>
                /// 据付方式列です。
                /// </summary>
                据付方式 = 44,

                /// <summary>
                /// 付属品_防振種類列です。
                /// </summary>
                付属品_防振種類 = 45,

                /// <summary>
                /// 付属品_フィルター種類列です。
                /// </summary>
                付属品_フィルター種類 = 46,

                /// <summary>
                /// 連動列です。
                /// </summary>
                連動 = 47,

                /// <summary>
                /// 備考列です。
                /// </summary>
                備考 = 48,
            }
        }
    }
}
