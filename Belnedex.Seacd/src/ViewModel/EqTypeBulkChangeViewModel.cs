/*
 * Drives a dialog that changes maker, equipment type, catalog issue and series for many appliances
 * at once. It covers air-conditioning systems, shown as an outdoor row followed by its indoor
 * rows, and ventilation systems. The nested grid builds one row object per appliance from the
 * project containers and filters the rows by the system-type choice and the selected floor, both
 * held by the outer view model. In each row, choosing a maker rebuilds the type list, which
 * rebuilds the catalog list, which rebuilds the series list, which computes a proposed spec.
 * Appliance infos and systems are changed by ExecuteUpdate, which OK runs inside one
 * DoRecordServer record.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// Outer view model: owns the project and catalog data, the filter state and the OK/Cancel
    /// commands; the grid reads its filter properties each time it recomputes the visible rows.
    /// </summary>
    public class EqTypeBulkChangeViewModel : ViewModelBase
    {
        /// <summary>
        /// Filter state behind the three radio-style properties IsAllSystem, IsAcSystem and
        /// IsVSystem; すべて lets both air-conditioning and ventilation rows through.
        /// </summary>
        private enum EquipmentTypes
        {
            すべて,
            空調,
            換気,
        }

        private DisplayFloorInfo selectedDisplayFloorInfo;
        private EquipmentTypes equipmentTypes;
        /// <summary>
        /// Floor choices for the current filter; null until the first read of DisplayFloorInfos,
        /// and replaced by ResetDisplayFloorInfo whenever the system-type choice changes.
        /// </summary>
        private IEnumerable<DisplayFloorInfo> displayFloorInfosCash = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public EqTypeBulkChangeViewModel(Model.Project project, EqData eqData)
        {
            this.Project = project;
            this.EqData = eqData;
            // Must be set before DisplayFloorInfos is read on the next statement, because that
            // getter builds the floor list for the current system type.
            this.equipmentTypes = EquipmentTypes.すべて;
            // GetDisplayFloorInfos always puts the すべて entry first, so this selection is not null;
            // the grid's RowItems depends on that when it reads IsAffiliation.
            this.selectedDisplayFloorInfo = this.DisplayFloorInfos.FirstOrDefault();
            // Created after the floor selection because the grid's RowItems reads
            // SelectedDisplayFloorInfo; it must exist before any property setter below runs, since
            // those setters call its Redraw.
            this.EqTypeBulkChangeViewModelGrid = new EqTypeBulkChangeGrid(this);

            this.OkCommand = new DelegateCommand(OkCanExecute, OkExecute);
            this.CancelCommand = new DelegateCommand(
                canExecuteAction: () => true,
                ExecuteAction: () =>
                {
                    // Cancel closes the dialog without calling ExecuteUpdate, so no appliance info
                    // or system is written.
                    this.CloseView();
                });
        }

        public Project Project { get; private set; }

        public EqData EqData { get; private set; }

        public EqTypeBulkChangeGrid EqTypeBulkChangeViewModelGrid { get; private set; }

        public IEnumerable<DisplayFloorInfo> DisplayFloorInfos
        {
            get
            {
                // Builds the floor list on first read; later reads return the cached list until a
                // system-type setter rebuilds it.
                if (this.displayFloorInfosCash == null)
                {
                    this.ResetDisplayFloorInfo();
                }
                return this.displayFloorInfosCash;
            }
        }

        public DisplayFloorInfo SelectedDisplayFloorInfo
        {
            get
            {
                return this.selectedDisplayFloorInfo;
            }
            set
            {
                // Redraws only on a real change; the redraw rebinds the grid, and the floor filter
                // is applied to the full row list in RowItems.
                if (this.selectedDisplayFloorInfo != value)
                {
                    this.selectedDisplayFloorInfo = value;
                    this.EqTypeBulkChangeViewModelGrid.Redraw();
                }
            }
        }

        public bool IsAllSystem
        {
            get { return this.equipmentTypes == EquipmentTypes.すべて; }
            // A false value is ignored; setting true switches the choice, rebuilds the floor list
            // and then redraws, so the grid filters against a floor selection that belongs to the
            // new list.
            set { if (value) { this.equipmentTypes = EquipmentTypes.すべて; this.ResetDisplayFloorInfo(); this.EqTypeBulkChangeViewModelGrid.Redraw(); } }
        }

        public bool IsAcSystem
        {
            get { return this.equipmentTypes == EquipmentTypes.空調; }
            // Same order as IsAllSystem; choosing 空調 leaves out the ventilation floors and may add
            // the 所属なし entry.
            set { if (value) { this.equipmentTypes = EquipmentTypes.空調; this.ResetDisplayFloorInfo(); this.EqTypeBulkChangeViewModelGrid.Redraw(); } }
        }

        public bool IsVSystem
        {
            get { return this.equipmentTypes == EquipmentTypes.換気; }
            // Choosing 換気 keeps only the ventilation floors, and GetDisplayFloorInfos then adds no
            // 所属なし entry.
            set { if (value) { this.equipmentTypes = EquipmentTypes.換気; this.ResetDisplayFloorInfo(); this.EqTypeBulkChangeViewModelGrid.Redraw(); } }
        }

        public bool IsShowEqTypeBulkChangeAtStartup
        {
            // Persisted in AppConfig under this key; false when the key has never been set.
            get { return AppConfig.Current.GetValue("IsShowEqTypeBulkChangeAtStartup", false); }
            set { AppConfig.Current.SetValue("IsShowEqTypeBulkChangeAtStartup", value); }
        }

        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        private bool OkCanExecute()
        {
            // OK is enabled only after the grid has built its rows and at least one row has a real
            // maker chosen or a series selected; GetUpdateRowItems returns null before the first
            // build.
            var updateRowItems = this.EqTypeBulkChangeViewModelGrid.GetUpdateRowItems();

            return updateRowItems != null && updateRowItems.Any();
        }

        private void OkExecute()
        {
            var updateRowItems = this.EqTypeBulkChangeViewModelGrid.GetUpdateRowItems();
            // Blocks the update when any changed row has no series or has the 該当なし entry, whose
            // value is null; SeriesComboBox adds that entry when no group matches the chosen
            // catalog and power frequency.
            if (updateRowItems != null && updateRowItems.Any(item => item.SeriesComboBox.SelectedItem?.Value == null))
            {
                this.ShowMessage("変更後の機器が「該当なし」となっています。" + "\n" +
                                "メーカーや機器種類などを見直してください。",
                                "メーカー・機器種類の一括変更",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                return;
            }

            // Second step: nothing is applied unless the user answers Yes.
            var result = this.ShowMessage("変更した内容で機器種類を一括変更します。", "メーカー・機器種類の一括変更", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (result == MessageBoxResult.Yes)
            {
                // The previous override cursor is saved and restored in the finally block, so the
                // wait cursor is cleared even when the update throws.
                var currentCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    // The grid update and Project.Update, run between BeginRecord and EndRecord,
                    // are gathered under one record with this label.
                    var recorder = this.Project.DoRecordServer.BeginRecord("メーカー・機器種類の一括変更: 設定");

                    this.EqTypeBulkChangeViewModelGrid.ExecuteUpdate();

                    // Runs after all rows are written and before EndRecord, so whatever it changes
                    // falls inside the same record.
                    this.Project.Update();
                    this.Project.DoRecordServer.EndRecord(recorder);

                    // Resets the main view's binding after the model has been changed.
                    WorkViewLogic.ResetMainViewBind();

                    this.EnterCloseView();
                }
                finally
                {
                    Mouse.OverrideCursor = currentCursor;
                }
            }
        }

        /// <summary>
        /// Sends the message through Messenger and returns the button the user chose.
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        private void ResetDisplayFloorInfo()
        {
            // Rebuilds the floor list for the current system type; the new selection is computed
            // by SearchDisplayFloorInfo from the new list and the previous selection. No redraw
            // happens here; the callers redraw afterwards.
            this.displayFloorInfosCash = this.GetDisplayFloorInfos();
            this.selectedDisplayFloorInfo = DisplayFloorInfo.SearchDisplayFloorInfo(this.displayFloorInfosCash, this.selectedDisplayFloorInfo);
        }

        /// <summary>
        /// Collects floor uids in a set, so duplicates collapse, for the active system types; then
        /// turns them into display entries in FloorContainer order, headed by すべて and possibly
        /// ended by 所属なし.
        /// </summary>
        private IList<DisplayFloorInfo> GetDisplayFloorInfos()
        {
            var floorUids = new HashSet<Guid>();
            if (this.equipmentTypes != EquipmentTypes.換気)
            {
                // Air-conditioning part, skipped for 換気: only systems with an outdoor selection
                // are considered, the same set RowItems turns into rows.
                foreach (var acSystem in this.Project.AcContainer.Systems.Where(item => item.OutdoorSelectionInfo != null))
                {
                    var outdoorAppInfo = acSystem.OutdoorApplianceInfoList.FirstOrDefault(item => item.IsAcAddedAppliance == false);
                    // No non-added outdoor appliance: the system is placed by its outdoor floor,
                    // if it has one.
                    if (outdoorAppInfo == null)
                    {
                        if (acSystem.OutdoorFloor != null)
                        {
                            floorUids.Add(acSystem.OutdoorFloorUid);
                        }
                    }
                    else
                    {
                        // With an outdoor appliance, the system is placed on the floors of the
                        // rooms served by its zone appliances that have at least one non-added
                        // appliance info; rooms are matched by ZoneUid equal to the zone appliance
                        // uid.
                        bool hasRoom = false;
                        var zoneApps = this.Project.ApplianceContainer.ZoneApps.Where(item => item.SystemUid == acSystem.Uid);
                        foreach (var zoneApp in zoneApps)
                        {
                            if (zoneApp.Infos.Any(item => item.ApplianceInfo != null && item.IsAcAddedAppliance == false))
                            {
                                var acRoom = this.Project.AcContainer.Rooms.FirstOrDefault(item => item.ZoneUid == zoneApp.Uid);
                                if (acRoom != null)
                                {
                                    floorUids.Add(acRoom.Room.FloorUid);
                                    hasRoom = true;
                                }
                            }
                        }
                        // No room found: falls back to the outdoor floor uid. A uid that matches
                        // no floor in FloorContainer is discarded by the floor query below, so it
                        // adds no entry.
                        if (!hasRoom)
                        {
                            floorUids.Add(acSystem.OutdoorFloorUid);
                        }
                    }
                }
            }

            // UnionWith merges these uids into the same set, so a floor used by both
            // air-conditioning and ventilation systems appears once.
            if (this.equipmentTypes != EquipmentTypes.空調)
            {
                // 換気系統に紐づいている室の床
                floorUids.UnionWith(DisplayFloorInfo.GetVAppExistsSystemLinkRoomFloorUids(this.Project));
            }

            // The all-floors entry is always first; the two boolean arguments are (true, true)
            // here, (false, true) for a floor and (false, false) for 所属なし.
            var displayFloorInfos = new List<DisplayFloorInfo>()
            {
                new DisplayFloorInfo(DisplayFloorInfo.AllRoomGuid, "すべて", true, true)
            };
            // Entries follow FloorContainer order, not the order in which the uids were found.
            foreach (var floor in this.Project.FloorContainer.Items.Where(item => floorUids.Contains(item.Uid)))
            {
                displayFloorInfos.Add(new DisplayFloorInfo(floor.Uid, floor.Name, false, true));
            }

            // The 所属なし entry is offered only outside the 換気 choice, and only when some selected
            // air-conditioning system has no outdoor floor; RowItems shows the rows with an empty
            // floor list for it.
            if (this.equipmentTypes != EquipmentTypes.換気)
            {
                // 所属なし項目を追加する条件
                // ・空調系統
                // ・設計機種が選定済
                if (this.Project.AcContainer.Systems.Any(item => item.OutdoorSelectionInfo != null && item.OutdoorFloor == null))
                {
                    displayFloorInfos.Add(new DisplayFloorInfo(DisplayFloorInfo.NonRoomGuid, "所属なし", false, false));
                }
            }

            return displayFloorInfos;
        }


        /// <summary>
        /// Builds the series label shown for an indoor appliance by dropping group names shared
        /// with the outdoor selection at the start. Example: indoor A B C with outdoor A B gives
        /// "C"; indoor A B with outdoor A B leaves nothing, so the last indoor name "B" is shown;
        /// outdoor X gives "A B C". Names are joined with single spaces.
        /// </summary>
        public static string GetIndoorGroupName(ApplianceSelectionInfo indoorSelectionInfo, ApplianceSelectionInfo outdoorSelectionInfo)
        {
            // GetGroupNames receives the group names and catalog type name, each null-propagated
            // when the selection or its group is missing.
            var indoorGroupNames = AccessoryBulkSettingViewModel.GetGroupNames(indoorSelectionInfo?.Group?.GroupNames, indoorSelectionInfo?.CatalogEqTypeName);
            var outdoorGroupNames = AccessoryBulkSettingViewModel.GetGroupNames(outdoorSelectionInfo?.Group?.GroupNames, outdoorSelectionInfo?.CatalogEqTypeName);

            indoorGroupNames = GetIndoorGroupNames(indoorGroupNames, outdoorGroupNames);

            return string.Join(" ", indoorGroupNames);
        }

        /// <summary>
        /// Returns an empty array when there are no indoor names. Blank names are dropped on both
        /// sides before comparing.
        /// </summary>
        private static string[] GetIndoorGroupNames(string[] indoorGroupNames, string[] outdoorGroupNames)
        {
            var ret = new List<string>();
            if (indoorGroupNames != null && indoorGroupNames.Length > 0)
            {
                var indoorGroupList = indoorGroupNames.Where(item => !string.IsNullOrWhiteSpace(item));
                var outdoorGroupList = outdoorGroupNames.Where(item => !string.IsNullOrWhiteSpace(item));

                // 室外機のグループ名と前方一致する室内機のグループ名はセットを減らす
                var index = 0;
                var checkIndoorGroupList = indoorGroupList.ToList();
                // Compares position by position and stops at the first difference, so only a
                // common leading run is removed; a matching name further on is kept.
                foreach (var outdoorGroup in outdoorGroupList)
                {
                    if (index >= checkIndoorGroupList.Count || checkIndoorGroupList[index] != outdoorGroup)
                    {
                        break;
                    }
                    // Marks the matched name with null; the filter below removes it together with
                    // blanks.
                    checkIndoorGroupList[index] = null;
                    index++;
                }
                ret = checkIndoorGroupList.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();
                // The fallback keeps the label non-empty when the outdoor names cover every indoor
                // name.
                if (!ret.Any())
                {
                    // 最後のグループを表示する
                    ret.Add(indoorGroupList.LastOrDefault());
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Grid behind the dialog: keeps the full row list built once from the project, a filtered
        /// list for display, and the rows chosen for the copy-to-other-systems command.
        /// </summary>
        public class EqTypeBulkChangeGrid : AbstractGrid<EqTypeBulkChangeItem>
        {
            /// <summary>
            /// Column indexes 0 to 7 show the current values and stay locked; 8 to 11 hold the
            /// editable new values; 12 shows the new capacity and is locked. IsLocked and InitDic
            /// both depend on these numbers.
            /// </summary>
            public enum EqTypeBulkCols
            {
                機器番号 = 0,
                設計機種 = 1,
                台数 = 2,
                現在_メーカー = 3,
                現在_機器種類 = 4,
                現在_カタログ年月 = 5,
                現在_シリーズ = 6,
                現在_仕様能力 = 7,
                変更後_メーカー = 8,
                変更後_機器種類 = 9,
                変更後_カタログ年月 = 10,
                変更後_シリーズ = 11,
                変更後_仕様能力 = 12,
            }

            private readonly EqTypeBulkChangeViewModel vm;
            /// <summary>
            /// Rows visible under the current filters, replaced on every read of RowItems; row
            /// numbers passed in from the view index this list, while rowItemList from the base
            /// class holds every row.
            /// </summary>
            private IList<EqTypeBulkChangeItem> rowItemListCache = null;

            /// <summary>
            /// Source indoor rows for a copy; filled by CopyToOtherSystemCanExecute only when at
            /// least one target qualifies, and read by CopyToOtherSystemExecuted.
            /// </summary>
            private List<EqTypeBulkChangeItem> copyIndoorRowItemList;
            /// <summary>
            /// Target rows for a copy; reset and refilled on every CopyToOtherSystemCanExecute
            /// call, so that check must have run for the same row just before
            /// CopyToOtherSystemExecuted uses it.
            /// </summary>
            private List<EqTypeBulkChangeItem> pasteRowItemList;

            public EqTypeBulkChangeGrid(EqTypeBulkChangeViewModel vm) : base()
            {
                this.vm = vm;
                // The cell view asks this grid for each row to decide which cells are locked.
                this.CellView = new EqTypeBulkChangeGridCellView(this);
            }

            /// <summary>
            /// Builds all rows once, then on every read filters them by system type and floor into
            /// rowItemListCache. Air-conditioning rows come first, ventilation rows after.
            /// </summary>
            public override IList<EqTypeBulkChangeItem> RowItems
            {
                get
                {
                    if (this.rowItemList == null)
                    {
                        List<EqTypeBulkChangeItem> acSystemRowItemList = new List<EqTypeBulkChangeItem>();

                        // 空調
                        var acSystems = this.vm.Project.AcContainer.Systems.Where(item => item.OutdoorSelectionInfo != null).ToList();

                        // Systems are ordered by Number through TextTools.CompareNumberTo, with a
                        // missing number compared as an empty string.
                        acSystems.Sort((item1, item2) => TextTools.CompareNumberTo(item1.Number ?? "", item2.Number ?? ""));
                        foreach (var acSystem in acSystems)
                        {
                            var floorList = new List<Floor>();
                            // Outdoor floor only; used for systems without indoor rows or without
                            // an outdoor appliance.
                            if (acSystem.OutdoorFloor != null)
                            {
                                floorList.Add(acSystem.OutdoorFloor);
                            }
                            var outdoorAppInfo = acSystem.OutdoorApplianceInfoList.FirstOrDefault(item => !item.IsAcAddedAppliance);
                            if (outdoorAppInfo != null)
                            {
                                // Floors of every room joined to the system's zones, one per room,
                                // so the same floor can repeat. The outdoor row and all its indoor
                                // rows share this one list, so a floor filter shows or hides them
                                // together.
                                var floors = (from acZone in this.vm.Project.AcContainer.Zones.Where(item => item.SystemUid == acSystem.Uid)
                                              join acRoom in this.vm.Project.AcContainer.Rooms on acZone.Uid equals acRoom.ZoneUid
                                              select acRoom).Select(item => item.Room.Floor).ToList();
                                // Built before the indoor rows because each indoor row keeps a
                                // reference to it as OutdoorRowItem.
                                var outdoorRowItem = new EqTypeBulkChangeItem(this.vm.Project, this.vm.EqData, floors, outdoorAppInfo, acSystem);
                                var indoorRowItemList = new List<EqTypeBulkChangeItem>();

                                var zoneApps = this.vm.Project.ApplianceContainer.ZoneApps.Where(item => item.SystemUid == acSystem.Uid);
                                foreach (var zoneApp in zoneApps)
                                {
                                    // Each non-added zone appliance info with an appliance becomes
                                    // its own indoor row.
                                    var zoneAppInfos = zoneApp.Infos.Where(item => item.ApplianceInfo != null && !item.IsAcAddedAppliance);
                                    foreach (var zoneAppInfo in zoneAppInfos)
                                    {
                                        indoorRowItemList.Add(new EqTypeBulkChangeItem(this.vm.Project, this.vm.EqData, floors, zoneAppInfo.ApplianceInfo, acSystem, outdoorRowItem));
                                    }
                                }
                                // With indoor rows, the outdoor row built above is placed before
                                // them; without any, a fresh outdoor row placed by the outdoor
                                // floor only is added instead, and the one built above is dropped.
                                if (indoorRowItemList.Any())
                                {
                                    // Indoor rows are sorted by appliance number, a missing number
                                    // compared as an empty string.
                                    indoorRowItemList.Sort((item1, item2) => TextTools.CompareNumberTo(item1.ApplianceInfo?.Number ?? "", item2.ApplianceInfo?.Number ?? ""));

                                    // 空調系統
                                    acSystemRowItemList.Add(outdoorRowItem);
                                    // 室内機
                                    acSystemRowItemList.AddRange(indoorRowItemList);
                                }
                                else
                                {
                                    // 空調系統室外機行のみ
                                    acSystemRowItemList.Add(new EqTypeBulkChangeItem(this.vm.Project, this.vm.EqData, floorList, outdoorAppInfo, acSystem));
                                }
                            }
                            else
                            {
                                // No non-added outdoor appliance: a row with no appliance info,
                                // shown with the system number and fully locked by IsLocked.
                                acSystemRowItemList.Add(new EqTypeBulkChangeItem(this.vm.Project, this.vm.EqData, floorList, null, acSystem));
                            }
                        }

                        // 換気
                        var vSystemRowItemList = new List<EqTypeBulkChangeItem>();
                        // Only ventilation systems with a target room are listed, ordered by
                        // VSystem.CompareTo.
                        var vSystems = this.vm.Project.VContainer.Systems.Where(item => item.TargetRoomUid.HasValue).ToList();
                        vSystems.Sort(VSystem.CompareTo);
                        foreach (var vSystem in vSystems)
                        {
                            // The first appliance info tied to the system stands for it; a system
                            // without one gets no row.
                            var appInfo = this.vm.Project.ApplianceContainer.AppInfos.FirstOrDefault(item => item.VSystemUid == vSystem.Uid);
                            if (appInfo != null)
                            {
                                var floorList = new List<Floor>();
                                // The selected values are room uids; each linked room that exists
                                // contributes its floor.
                                foreach (var floorUid in this.vm.Project.VContainer.SystemLinkRooms.Where(item => item.SystemUid == vSystem.Uid).Select(item => item.RoomUid))
                                {
                                    var floor = this.vm.Project.RoomContainer.Items.TryItem(floorUid)?.Floor;
                                    if (floor != null)
                                    {
                                        floorList.Add(floor);
                                    }
                                }
                                vSystemRowItemList.Add(new EqTypeBulkChangeItem(this.vm.Project, this.vm.EqData, floorList, appInfo, vSystem));
                            }
                        }

                        // The full list is cached in rowItemList and never rebuilt by this getter,
                        // so the row objects and their pending choices persist across filter
                        // changes.
                        var rows = new List<EqTypeBulkChangeItem>();
                        rows.AddRange(acSystemRowItemList);
                        rows.AddRange(vSystemRowItemList);

                        this.rowItemList = rows;
                    }

                    // The filtered list is recomputed on each read; methods that take a row number
                    // use the result of the latest read.
                    this.rowItemListCache = this.rowItemList;
                    // The radio choice picks the kind: 空調 keeps outdoor and indoor rows, 換気 keeps
                    // ventilation rows, すべて keeps all.
                    if (this.vm.IsAcSystem)
                    {
                        // 空調
                        this.rowItemListCache = this.rowItemListCache.Where(item => item.SystemType != EqTypeBulkChangeItem.SystemTypes.換気系統).ToList();
                    }
                    else if (this.vm.IsVSystem)
                    {
                        // 換気
                        this.rowItemListCache = this.rowItemListCache.Where(item => item.SystemType == EqTypeBulkChangeItem.SystemTypes.換気系統).ToList();
                    }

                    // Floor filter: the 所属なし entry keeps rows with an empty floor list, a floor
                    // entry keeps rows whose list contains that floor, and すべて keeps all.
                    if (!this.vm.SelectedDisplayFloorInfo.IsAffiliation)
                    {
                        // 所属なし
                        this.rowItemListCache = this.rowItemListCache.Where(list => !list.FloorList.Any()).ToList();
                    }
                    else if (!this.vm.SelectedDisplayFloorInfo.IsAll)
                    {
                        // フロア指定
                        this.rowItemListCache = this.rowItemListCache.Where(list => list.FloorList.Any(item => item.Uid == this.vm.SelectedDisplayFloorInfo.FloorUid)).ToList();
                    }

                    return this.rowItemListCache;
                }
            }

            /// <summary>
            /// row must be a valid index into the filtered list; every filtered row is taken from
            /// rowItemList, so the check holds for any such index.
            /// </summary>
            public override bool RowItemExists(int row)
            {
                return this.rowItemList.Contains(this.rowItemListCache[row]);
            }

            /// <summary>
            /// Returns the row object at the filtered index, found again in the full list; null
            /// only when RowItemExists fails.
            /// </summary>
            public override EqTypeBulkChangeItem GetRowItem(int row)
            {
                EqTypeBulkChangeItem ret = null;
                if (this.RowItemExists(row))
                {
                    ret = this.rowItemList[this.rowItemList.IndexOf(this.rowItemListCache[row])];
                }
                return ret;
            }

            /// <summary>
            /// Reads the full list, so indoor rows hidden by the floor filter are included; callers
            /// map them back with IndexOf on the filtered list, which gives -1 for hidden rows.
            /// </summary>
            private IList<EqTypeBulkChangeItem> GetIndoorRowItemList(AcSystem acSystem)
            {
                return (from indoor in this.rowItemList
                        where indoor.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室内機 && indoor.AcSystem.Uid == acSystem.Uid
                        select indoor).ToList();
            }

            /// <summary>
            /// Item list for the maker combo box of the given row; it is null for rows whose maker
            /// combo box was never given catalog data, such as indoor rows.
            /// </summary>
            public IList<ApplianceMakerEx> GetApplianceMakerList(int row)
            {
                var selectedRowItem = this.GetRowItem(row);
                return selectedRowItem.ApplianceMakerComboBox.List;
            }

            /// <summary>
            /// Like the getters around it, reads the row's current combo box object, which the row
            /// replaces whenever a choice above it changes.
            /// </summary>
            public IList<NameValuePair<EqTypeBulkChangeViewModel.EqTypeInfo>> GetEqTypeNameList(int row)
            {
                var selectedRowItem = this.GetRowItem(row);
                return selectedRowItem.EqTypeNameComboBox.List;
            }

            public IList<NameValuePair<ApplianceMakerCatalog>> GetCatalogIssuedDataList(int row)
            {
                var selectedRowItem = this.GetRowItem(row);
                return selectedRowItem.CatalogIssuedDataComboBox.List;
            }

            public IList<NameValuePair<ApplianceSelectionInfo>> GetSeriesList(int row)
            {
                var selectedRowItem = this.GetRowItem(row);
                return selectedRowItem.SeriesComboBox.List;
            }

            /// <summary>
            /// Called after an outdoor row's choice changes: indoor series lists depend on the
            /// outdoor catalog and series, so each indoor row of that system is cleared when the
            /// outdoor maker is 変更なし, or rebuilt otherwise. Returns filtered indices to redraw,
            /// with -1 for indoor rows hidden by the floor filter; other rows return an empty list.
            /// </summary>
            public List<int> SetIndoorRowItem(int row, bool isPasting = false)
            {
                var ret = new List<int>();
                var selectedRowItem = this.GetRowItem(row);
                if (selectedRowItem != null && selectedRowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室外機)
                {
                    var indoorRowItemList = this.GetIndoorRowItemList(selectedRowItem.AcSystem);
                    foreach (var indoorRowItem in indoorRowItemList)
                    {
                        if (selectedRowItem.ApplianceMakerComboBox.SelectedItem.ApplianceMaker == null)
                        {
                            indoorRowItem.ResetSeriesComboBox();
                        }
                        else
                        {
                            // isPasting keeps the indoor row's previous series when a series of
                            // the same name is still offered.
                            indoorRowItem.SetSeriesComboBox(isPasting);
                            // Assigning the selected name back runs the NewSeries setter, which
                            // recomputes the indoor row's proposed spec.
                            indoorRowItem.NewSeries = indoorRowItem.SeriesComboBox.SelectedItem.Name;
                        }
                        ret.Add(this.rowItemListCache.IndexOf(indoorRowItem));
                    }
                }
                return ret;
            }

            /// <summary>
            /// For an indoor row of a package system, copies its proposed spec onto the outdoor row
            /// and returns that row's filtered index; -1 for other rows, non-package systems or an
            /// outdoor row hidden by the filter.
            /// </summary>
            public int SetPackageOutdoorApplianceSpec(int row)
            {
                int ret = -1;
                var selectedRowItem = this.GetRowItem(row);
                if (selectedRowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室内機)
                {
                    if (selectedRowItem.OutdoorRowItem.AcSystem.IsOutdoorAppliancePackageType.GetValueOrDefault())
                    {
                        ret = this.rowItemListCache.IndexOf(selectedRowItem.OutdoorRowItem);
                        if (ret > -1)
                        {
                            // A null indoor spec always overwrites; otherwise the outdoor spec is
                            // replaced only when it differs by Equals.
                            if (selectedRowItem.NewApplianceSpec == null || !selectedRowItem.NewApplianceSpec.Equals(this.rowItemListCache[ret].NewApplianceSpec))
                            {
                                this.rowItemListCache[ret].NewApplianceSpec = selectedRowItem.NewApplianceSpec;
                            }
                        }
                    }
                }
                return ret;
            }

            /// <summary>
            /// Decides for a whole air-conditioning system whether capacities must be reselected:
            /// if the outdoor row or any indoor row reports IsAcSpecChanged, every row of the
            /// system gets IsApplianceSelection true, else false. Returns the filtered indices of
            /// those rows; ventilation rows and missing rows give an empty list.
            /// </summary>
            public List<int> SetIsApplianceSelection(int row)
            {
                var ret = new List<int>();
                var selectedRowItem = this.GetRowItem(row);
                if (selectedRowItem == null)
                {
                    return ret;
                }
                if (selectedRowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.換気系統)
                {
                    return ret;
                }

                var indoorRowItemList = this.GetIndoorRowItemList(selectedRowItem.AcSystem);
                // For an indoor row the indoor list holds at least that row, so its first entry's
                // OutdoorRowItem is the system's outdoor row.
                var outdoorRowItem = selectedRowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室外機 ?
                    selectedRowItem :
                    indoorRowItemList.FirstOrDefault().OutdoorRowItem;

                var isApplianceSelection = false;
                if (outdoorRowItem.IsAcSpecChanged
                    || indoorRowItemList.Any(item => item.IsAcSpecChanged))
                {
                    isApplianceSelection = true;
                }

                // The flag changes NewSpecCapacity to 再選定 and makes UpdateAcAppliance set
                // auto-selection targets instead of writing the proposed spec.
                outdoorRowItem.IsApplianceSelection = isApplianceSelection;
                ret.Add(this.rowItemListCache.IndexOf(outdoorRowItem));

                foreach (var indoorRowItem in indoorRowItemList)
                {
                    indoorRowItem.IsApplianceSelection = isApplianceSelection;
                    ret.Add(this.rowItemListCache.IndexOf(indoorRowItem));
                }

                return ret;
            }

            /// <summary>
            /// Finds the systems a row's choice can be copied to and stores them for
            /// CopyToOtherSystemExecuted. Returns false when the row is missing or has no real
            /// series.
            /// </summary>
            public bool CopyToOtherSystemCanExecute(int row)
            {
                this.pasteRowItemList = new List<EqTypeBulkChangeItem>();
                this.copyIndoorRowItemList = new List<EqTypeBulkChangeItem>();

                var selectedRowItem = this.GetRowItem(row);
                if (selectedRowItem == null || selectedRowItem.SeriesComboBox.SelectedItem?.Value == null)
                {
                    return false;
                }

                if (selectedRowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室外機)
                {
                    if (selectedRowItem.ApplianceInfo == null)
                    {
                        return false;
                    }

                    // Outdoor source: targets are other outdoor rows with the same category code
                    // and the same current group key as the source.
                    var outdoorRowItemList = this.rowItemList.Where(item => item.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室外機
                                                                            && item.AcSystem.Uid != selectedRowItem.AcSystem.Uid
                                                                            && item.EqCategoryCode == selectedRowItem.EqCategoryCode
                                                                            && item.ApplianceInfo?.SelectionInfo.Group.Key == selectedRowItem.ApplianceInfo.SelectionInfo.Group.Key);

                    if (outdoorRowItemList.Any())
                    {
                        var indoorRowItemList = this.GetIndoorRowItemList(selectedRowItem.AcSystem);
                        if (indoorRowItemList.Any())
                        {
                            // Every source indoor row must have a real series, since each one is
                            // copied.
                            if (indoorRowItemList.Any(item => item.SeriesComboBox.SelectedItem?.Value == null))
                            {
                                return false;
                            }

                            foreach (var oItem in outdoorRowItemList)
                            {
                                // A target qualifies only when its indoor rows form the same
                                // groups by category code and current group key, with equal
                                // counts. Example: source {(C, K1) x2, (C, K2) x1} matches a
                                // target with those two groups and counts; a target with {(C, K1)
                                // x3} does not. Equal counts let CopyToOtherSystemExecuted pair
                                // rows by position.
                                var iRowItemListGroup = indoorRowItemList.GroupBy(item => new { item.EqCategoryCode, item.ApplianceInfo.SelectionInfo.Group.Key });
                                var pasteIndoorRowItemGroups = this.GetIndoorRowItemList(oItem.AcSystem).GroupBy(item => new { item.EqCategoryCode, item.ApplianceInfo.SelectionInfo.Group.Key });

                                if (iRowItemListGroup.Count() == pasteIndoorRowItemGroups.Count()
                                    && iRowItemListGroup.All(g1 => pasteIndoorRowItemGroups.Any(g2 => g2.Key.EqCategoryCode == g1.Key.EqCategoryCode
                                                                                                        && g2.Key.Key == g1.Key.Key
                                                                                                        && g2.Count() == g1.Count())))
                                {
                                    this.pasteRowItemList.Add(oItem);
                                }
                            }

                            if (this.pasteRowItemList.Any())
                            {
                                this.copyIndoorRowItemList.AddRange(indoorRowItemList);
                            }

                        }
                        else
                        {
                            // Source without indoor rows: only targets that have none either
                            // qualify.
                            foreach (var oItem in outdoorRowItemList)
                            {
                                var pasteIndoorRowItemGroups = this.GetIndoorRowItemList(oItem.AcSystem);
                                if (!pasteIndoorRowItemGroups.Any())
                                {
                                    this.pasteRowItemList.Add(oItem);
                                }
                            }
                        }
                        return this.pasteRowItemList.Any();
                    }
                    return false;
                }
                else if (selectedRowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室内機)
                {
                    // Indoor row: the check is made for its outdoor row. Outdoor and indoor rows
                    // share a floor list and pass the same system-type filter, so the outdoor row
                    // is visible whenever the indoor row is and its filtered index is valid.
                    if (this.rowItemList.Contains(selectedRowItem.OutdoorRowItem))
                    {
                        return this.CopyToOtherSystemCanExecute(this.rowItemListCache.IndexOf(selectedRowItem.OutdoorRowItem));
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // 換気系統
                    this.pasteRowItemList = (from item in this.rowItemList
                                             where item.SystemType == EqTypeBulkChangeItem.SystemTypes.換気系統
                                                    && item.VSystem.Uid != selectedRowItem.VSystem.Uid
                                                    && item.EqCategoryCode == selectedRowItem.EqCategoryCode && item.ApplianceInfo.SelectionInfo.Group.Key == selectedRowItem.ApplianceInfo.SelectionInfo.Group.Key
                                             select item).ToList();
                    // Ventilation source: targets are the other ventilation rows with the same
                    // category code and current group key; no indoor rows are involved.
                    return this.pasteRowItemList.Any();
                }
            }

            /// <summary>
            /// Copies the source row's four choices onto every target stored by the last
            /// CopyToOtherSystemCanExecute call; an indoor row hands over to its outdoor row.
            /// </summary>
            public void CopyToOtherSystemExecuted(int row)
            {
                var selectedRowItem = this.GetRowItem(row);
                if (selectedRowItem != null && selectedRowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室内機)
                {
                    this.CopyToOtherSystemExecuted(this.rowItemListCache.IndexOf(selectedRowItem.OutdoorRowItem));
                    return;
                }

                // The modal confirmation dialog, owned by the main window, gets the source row,
                // its indoor rows and the number of targets.
                var view = new EqTypeBulkCopyView();
                var dataContext = new EqTypeBulkCopyViewModel(selectedRowItem, this.copyIndoorRowItemList, this.pasteRowItemList.Count);

                view.DataContext = dataContext;
                view.Owner = MainView.Current;
                view.ShowDialog();

                if (view.DialogResult == true)
                {
                    var currentCursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = Cursors.Wait;

                    try
                    {
                        // The names are assigned in cascade order: each setter rebuilds the list
                        // below it and picks a default, which the next assignment then overrides
                        // with the source's choice. A name the target's list lacks is ignored and
                        // the default stays.
                        foreach (var pasteRowItem in this.pasteRowItemList)
                        {
                            pasteRowItem.NewMakerTitle = selectedRowItem.ApplianceMakerComboBox.SelectedItem.Name;
                            pasteRowItem.NewEqTypeName = selectedRowItem.EqTypeNameComboBox.SelectedItem.Name;
                            pasteRowItem.NewCatalogIssuedData = selectedRowItem.CatalogIssuedDataComboBox.SelectedItem.Name;
                            pasteRowItem.NewSeries = selectedRowItem.SeriesComboBox.SelectedItem.Name;

                            if (selectedRowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室外機
                                && this.copyIndoorRowItemList.Any())
                            {
                                // Indoor rows are copied group by group. Within a group, copied
                                // and target rows are both in rowItemList order, and the i-th
                                // source row's series name goes to the i-th target row; the group
                                // counts match because CopyToOtherSystemCanExecute required it.
                                var indoorRowItemGroups = this.copyIndoorRowItemList.GroupBy(item => new { item.EqCategoryCode, item.ApplianceInfo.SelectionInfo.Group.Key });
                                var selectedRowItemIndorGroup = this.rowItemList.Where(item => item.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室内機 && item.AcSystem.Uid == pasteRowItem.AcSystem.Uid);
                                foreach (var copyIndoorRowItemGroup in indoorRowItemGroups)
                                {
                                    var copyIndoorRowItems = this.copyIndoorRowItemList.Where(item => item.EqCategoryCode == copyIndoorRowItemGroup.Key.EqCategoryCode && item.ApplianceInfo.SelectionInfo.Group.Key == copyIndoorRowItemGroup.Key.Key).ToList();
                                    var pasteIndoorRowItems = selectedRowItemIndorGroup.Where(item => item.EqCategoryCode == copyIndoorRowItemGroup.Key.EqCategoryCode && item.ApplianceInfo.SelectionInfo.Group.Key == copyIndoorRowItemGroup.Key.Key).ToList();

                                    for (int i = 0; i < copyIndoorRowItems.Count(); i++)
                                    {
                                        // Rebuilt against the target outdoor row, whose maker,
                                        // catalog and series were just set above.
                                        pasteIndoorRowItems[i].SetSeriesComboBox();
                                        pasteIndoorRowItems[i].NewSeries = copyIndoorRowItems[i].SeriesComboBox.SelectedItem.Name;
                                    }
                                }
                            }
                        }

                        // Rebinds the grid so the pasted values and recomputed specs appear.
                        this.Redraw();
                    }
                    finally
                    {
                        Mouse.OverrideCursor = currentCursor;
                    }
                }
            }

            /// <summary>
            /// Rows count as changed when a real maker is chosen or any series entry is selected.
            /// Returns null before RowItems first runs; the result is a lazy query, evaluated again
            /// on each enumeration.
            /// </summary>
            public IEnumerable<EqTypeBulkChangeItem> GetUpdateRowItems()
            {
                if (this.rowItemList == null)
                {
                    return null;
                }

                return this.rowItemList.Where(item => item.ApplianceMakerComboBox.SelectedItem?.ApplianceMaker != null || item.SeriesComboBox.SelectedItem != null);
            }

            /// <summary>
            /// Indoor rows are skipped here because UpdateAcAppliance writes them while handling
            /// their outdoor row.
            /// </summary>
            public void ExecuteUpdate()
            {
                foreach (var rowItem in this.GetUpdateRowItems())
                {
                    if (rowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.換気系統)
                    {
                        this.UpdateVAppliance(rowItem);
                    }
                    else if (rowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室外機)
                    {
                        this.UpdateAcAppliance(rowItem);
                    }
                }
            }

            /// <summary>
            /// Writes a ventilation row's choice: passes the selected series through
            /// AddSelectionInfo and uses the returned selection info, then replaces the appliance
            /// spec and selection and turns off automatic selection.
            /// </summary>
            private void UpdateVAppliance(EqTypeBulkChangeItem rowItem)
            {
                var series = this.vm.Project.ApplianceContainer.AddSelectionInfo(rowItem.SeriesComboBox.SelectedItem.Value);

                Project.PauseRecord();
                // A copy of the proposed spec is stored, made while recording is paused, so the
                // row's own spec object is not put into the model.
                var spec = rowItem.NewApplianceSpec.DeepClone();
                Project.ResumeRecord();

                // Compared with the selection before it is replaced just below; only when the
                // series is unchanged does UpdateUserInputSpecItems get the old spec along with
                // the new one.
                if (series.Equals(rowItem.ApplianceInfo.SelectionInfo))
                {
                    ApplianceSelectionLogic.UpdateUserInputSpecItems(spec, rowItem.ApplianceInfo.Spec);
                }
                rowItem.ApplianceInfo.Spec = spec;
                rowItem.ApplianceInfo.SelectionInfo = series;

                rowItem.ApplianceInfo.AutoSelectionTarget = ModelConstants.AutoSelectionTargets.None;
            }

            /// <summary>
            /// Writes an air-conditioning system: the outdoor appliance first, then every zone
            /// appliance info that has a row. The outdoor spec must be final before the indoor
            /// loop, because package indoor specs are derived from it.
            /// </summary>
            private void UpdateAcAppliance(EqTypeBulkChangeItem outdoorRowItem)
            {
                // 室外機
                var isMultiType = outdoorRowItem.AcSystem.IsOutdoorApplianceMultiType.GetValueOrDefault();

                // The current non-added outdoor appliance infos are passed to
                // SaveOldApplianceInfoToPrevAppInfos with the system uid, with recording paused,
                // before anything is changed.
                var indoorGroup = outdoorRowItem.AcSystem.OutdoorApplianceInfoList.Where(info => !info.IsAddedAppliance).ToList();

                Project.Current.DoRecordServer.PauseRecord();
                Project.Current.ApplianceContainer.SaveOldApplianceInfoToPrevAppInfos(indoorGroup, outdoorRowItem.AcSystem.Uid);
                Project.Current.DoRecordServer.ResumeRecord();

                // The selection info returned by AddSelectionInfo for the chosen series is set on
                // the system and, below, on the outdoor appliance.
                var series = this.vm.Project.ApplianceContainer.AddSelectionInfo(outdoorRowItem.SeriesComboBox.SelectedItem.Value);
                outdoorRowItem.AcSystem.OutdoorSelectionInfo = series;

                // Reselection: the system and the outdoor appliance are marked for automatic
                // capacity selection with 能力_1台固定, and the current spec is left in place.
                if (outdoorRowItem.IsApplianceSelection)
                {
                    outdoorRowItem.AcSystem.IsApplianceSelection = true;
                    outdoorRowItem.ApplianceInfo.AutoSelectionTarget = ModelConstants.AutoSelectionTargets.能力_1台固定;
                    outdoorRowItem.ApplianceInfo.SelectionInfo = series;
                }
                else
                {
                    // Runs before the selection is replaced, so UpdateApplianceSpec compares
                    // against the old selection; SetAcAppliacneSpec then adjusts the copied spec
                    // for the new series.
                    this.UpdateApplianceSpec(outdoorRowItem.ApplianceInfo, outdoorRowItem.NewApplianceSpec, series);
                    // パッケージ自動選定で選定したスペックに上書き
                    ApplianceSelectionLogic.SetAcAppliacneSpec(outdoorRowItem.ApplianceInfo.Spec, series);
                    outdoorRowItem.ApplianceInfo.SelectionInfo = series;
                }

                // Indoor rows are matched below by appliance info uid; zone appliance infos
                // without a row, such as added appliances, keep their selection.
                var indoorRowItemList = this.GetIndoorRowItemList(outdoorRowItem.AcSystem);

                // 室内機
                var zoneApps = this.vm.Project.ApplianceContainer.ZoneApps.Where(item => item.SystemUid == outdoorRowItem.AcSystem.Uid);
                foreach (var zoneApp in zoneApps)
                {
                    var zoneAppInfoGroup = zoneApp.Infos.Select(item => item.ApplianceInfo).ToList();
                    Project.Current.DoRecordServer.PauseRecord();
                    // Each zone appliance's current infos are passed to
                    // SaveOldApplianceInfoToPrevAppInfos with the zone appliance uid, again with
                    // recording paused.
                    Project.Current.ApplianceContainer.SaveOldApplianceInfoToPrevAppInfos(zoneAppInfoGroup, zoneApp.Uid);
                    Project.Current.DoRecordServer.ResumeRecord();

                    foreach (var zoneAppInfo in zoneApp.Infos)
                    {
                        var rowItem = indoorRowItemList.FirstOrDefault(item => item.ApplianceInfo.Uid == zoneAppInfo.ApplianceInfoUid);
                        if (rowItem != null)
                        {
                            var indoorSeries = this.vm.Project.ApplianceContainer.AddSelectionInfo(rowItem.SeriesComboBox.SelectedItem.Value);
                            zoneAppInfo.SelectionInfo = indoorSeries;
                            if (rowItem.IsApplianceSelection)
                            {
                                zoneApp.IsAcApplianceSelection = true;
                                // The reselection target depends on the system: 能力_1台固定 for multi
                                // systems, 能力_パッケージ品番確定_設置場所別 otherwise.
                                rowItem.ApplianceInfo.AutoSelectionTarget = isMultiType ? ModelConstants.AutoSelectionTargets.能力_1台固定 : ModelConstants.AutoSelectionTargets.能力_パッケージ品番確定_設置場所別;
                                rowItem.ApplianceInfo.SelectionInfo = indoorSeries;
                            }
                            else
                            {
                                // マルチ室内機のスペック選定を作成する
                                // パッケージ室内機は室外機スペックで置き換えるため、室内機モデルスペックテーブルを参照する必要なし
                                if (isMultiType)
                                {
                                    // Multi indoor units take their own proposed spec, compared
                                    // against the old selection as for the outdoor unit.
                                    this.UpdateApplianceSpec(rowItem.ApplianceInfo, rowItem.NewApplianceSpec, indoorSeries);
                                }
                                else
                                {
                                    // Package indoor units: the spec comes from
                                    // GetPackageIndoorApplianceInfo using the new series, the
                                    // outdoor spec just written and the building's power
                                    // frequency, built while recording is paused.
                                    Project.PauseRecord();

                                    // パッケージ品番確定の室内機機器情報を作成
                                    var indoorApplianceInfo = ApplianceSelectionLogic.GetPackageIndoorApplianceInfo(indoorSeries, outdoorRowItem.ApplianceInfo.Spec, this.vm.Project.BuildingInfo.PowerSupplyFrequency);

                                    Project.ResumeRecord();

                                    var indoorSpec = indoorApplianceInfo?.Spec;
                                    // When no spec can be derived the indoor unit keeps its
                                    // current spec, but its selection is still replaced below.
                                    if (indoorSpec != null)
                                    {
                                        if (indoorSeries.Equals(rowItem.ApplianceInfo.SelectionInfo))
                                        {
                                            ApplianceSelectionLogic.UpdateUserInputSpecItems(indoorSpec, rowItem.ApplianceInfo.Spec);
                                        }

                                        rowItem.ApplianceInfo.Spec = indoorSpec;
                                    }
                                }
                                rowItem.ApplianceInfo.SelectionInfo = indoorSeries;
                                zoneAppInfo.PreSelectionInfo = indoorSeries;    // 選定情報による再選定防止のためPreSelectionにも同様の値を保持
                            }
                        }
                    }
                }
                // Called once after all outdoor and indoor changes of the system are written.
                outdoorRowItem.AcSystem.SaveSelectionInfo();
            }

            /// <summary>
            /// Stores a copy of the proposed spec on the appliance. Callers run it before assigning
            /// the new selection, so the Equals check sees the old one; an unchanged series passes
            /// the old spec to UpdateUserInputSpecItems.
            /// </summary>
            private void UpdateApplianceSpec(ApplianceInfo applianceInfo, ApplianceSpec newSpec, ApplianceSelectionInfo newSelectionInfo)
            {
                Project.PauseRecord();

                var outdoorSpec = newSpec.DeepClone();

                Project.ResumeRecord();

                if (newSelectionInfo.Equals(applianceInfo.SelectionInfo))
                {
                    ApplianceSelectionLogic.UpdateUserInputSpecItems(outdoorSpec, applianceInfo.Spec);
                }

                applianceInfo.Spec = outdoorSpec;
            }

            /// <summary>
            /// Maps each column index to a property of EqTypeBulkChangeItem by name; the strings
            /// must match the property names exactly. The count column uses the #0 format, so it
            /// shows as a whole number.
            /// </summary>
            protected override void InitDic()
            {
                var gridColInfo = this.GridColInfo.Dictionary;

                var rowItemType = typeof(EqTypeBulkChangeItem);

                gridColInfo.Add((int)EqTypeBulkCols.機器番号, new GridValueColInfo("MachineNumber", rowItemType));
                gridColInfo.Add((int)EqTypeBulkCols.設計機種, new GridValueColInfo("AppType", rowItemType));
                gridColInfo.Add((int)EqTypeBulkCols.台数, new GridValueColInfo("MachineCount", rowItemType, format: "#0"));
                gridColInfo.Add((int)EqTypeBulkCols.現在_メーカー, new GridValueColInfo("CurrentMakerTitle", rowItemType));
                gridColInfo.Add((int)EqTypeBulkCols.現在_機器種類, new GridValueColInfo("CurrentEqTypeName", rowItemType));
                gridColInfo.Add((int)EqTypeBulkCols.現在_カタログ年月, new GridValueColInfo("CurrentCatalogIssuedData", rowItemType));
                gridColInfo.Add((int)EqTypeBulkCols.現在_シリーズ, new GridValueColInfo("CurrentSeries", rowItemType));
                gridColInfo.Add((int)EqTypeBulkCols.現在_仕様能力, new GridValueColInfo("CurrentSpecCapacity", rowItemType));
                gridColInfo.Add((int)EqTypeBulkCols.変更後_メーカー, new GridValueColInfo("NewMakerTitle", rowItemType));
                gridColInfo.Add((int)EqTypeBulkCols.変更後_機器種類, new GridValueColInfo("NewEqTypeName", rowItemType));
                gridColInfo.Add((int)EqTypeBulkCols.変更後_カタログ年月, new GridValueColInfo("NewCatalogIssuedData", rowItemType));
                gridColInfo.Add((int)EqTypeBulkCols.変更後_シリーズ, new GridValueColInfo("NewSeries", rowItemType));
                gridColInfo.Add((int)EqTypeBulkCols.変更後_仕様能力, new GridValueColInfo("NewSpecCapacity", rowItemType));

            }

            public override void Redraw()
            {
                // Redraw resets the view model's binding; RedrawRow only raises a property change
                // named by UpdateGridRow.
                this.vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                this.vm.OnPropertyChanged(UpdateGridRow);
            }
        }

        /// <summary>
        /// One grid row: an outdoor unit, an indoor unit or a ventilation appliance, with its
        /// current values, the four chained combo boxes for the new choice and the proposed spec
        /// that the series choice produces.
        /// </summary>
        public class EqTypeBulkChangeItem
        {
            #region フィールド

            private readonly Project project;

            #endregion

            #region プロパティ

            /// <summary>
            /// Row kind; set by the constructors and used throughout the grid to decide behaviour
            /// and locking.
            /// </summary>
            public enum SystemTypes
            {
                空調系統_室外機 = 0,
                空調系統_室内機 = 1,
                換気系統 = 2,
            }

            /// <summary>ビューが参照する変更後の列(EqTypeBulkColsの値)</summary>
            public enum Columns
            {
                /// <summary>
                /// Aliases of EqTypeBulkCols values: 次パッケージ室外機 and 記号 are both 8, 品名_型式 is 9,
                /// カタログ記号 10 and 代表性能 11.
                /// </summary>
                次パッケージ室外機 = EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_メーカー,
                記号 = EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_メーカー,
                品名_型式 = EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_機器種類,
                カタログ記号 = EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_カタログ年月,
                代表性能 = EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_シリーズ,
            }

            /// <summary>
            /// Defaults are empty combo boxes; the Set and Reset methods replace the objects
            /// instead of changing them, so code must read the property again after a change.
            /// Indoor rows keep the empty maker, type and catalog boxes and take their catalog from
            /// the outdoor row.
            /// </summary>
            public ApplianceMakerComboBox ApplianceMakerComboBox { get; set; } = new ApplianceMakerComboBox();
            public IComboBox<NameValuePair<EqTypeInfo>> EqTypeNameComboBox { get; set; } = new EqTypeNameComboBox();
            public IComboBox<NameValuePair<ApplianceMakerCatalog>> CatalogIssuedDataComboBox { get; set; } = new CatalogIssuedDataComboBox();
            public IComboBox<NameValuePair<ApplianceSelectionInfo>> SeriesComboBox { get; set; } = new SeriesComboBox();

            /// <summary>
            /// Ventilation row for the given system.
            /// </summary>
            public EqTypeBulkChangeItem(Project project, EqData eqData, List<Floor> floorList, ApplianceInfo applianceInfo, VSystem vSystem)
            {
                this.project = project;

                this.SystemType = SystemTypes.換気系統;
                this.VSystem = vSystem;
                this.Initialize(eqData, floorList, applianceInfo);
            }

            /// <summary>
            /// Air-conditioning row: without outdoorRowItem it is the outdoor row, with it an
            /// indoor row tied to that outdoor row.
            /// </summary>
            public EqTypeBulkChangeItem(Project project, EqData eqData, List<Floor> floorList, ApplianceInfo applianceInfo, AcSystem acSystem, EqTypeBulkChangeItem outdoorRowItem = null)
            {
                this.project = project;

                this.SystemType = outdoorRowItem == null ? SystemTypes.空調系統_室外機 : SystemTypes.空調系統_室内機;
                this.AcSystem = acSystem;
                this.OutdoorRowItem = outdoorRowItem;
                this.Initialize(eqData, floorList, applianceInfo);
            }

            private void Initialize(EqData eqData, List<Floor> floorList, ApplianceInfo applianceInfo)
            {
                this.FloorList = floorList;
                this.ApplianceInfo = applianceInfo;

                // Category comes from the current selection's group; a row with no appliance info
                // or selection falls back to 換気システム. It must be set before the maker list, which
                // is filtered by it.
                this.EqCategoryCode = this.ApplianceInfo?.SelectionInfo?.Group?.EqCategoryCode ?? EqDataConstants.EqCategoryCodes.換気システム;

                // Indoor rows get no maker list because their choices follow the outdoor row.
                // Other rows start on the first maker entry, 変更なし when any maker exists, with
                // empty lower lists.
                if (this.SystemType != SystemTypes.空調系統_室内機)
                {
                    this.SetApplianceMakerComboBox(eqData);
                    this.ResetComboBox();
                }
            }

            public List<Floor> FloorList { get; private set; }

            public ApplianceInfo ApplianceInfo { get; private set; }

            public EqDataConstants.EqCategoryCodes EqCategoryCode { get; private set; }

            public SystemTypes SystemType { get; private set; }

            public AcSystem AcSystem { get; private set; }

            public VSystem VSystem { get; private set; }

            /// <summary>
            /// An outdoor row without an appliance shows the system number; indoor numbers get two
            /// leading spaces so they read as nested under the outdoor row.
            /// </summary>
            public string MachineNumber
            {
                get
                {
                    if (this.SystemType == SystemTypes.空調系統_室外機 && this.ApplianceInfo == null)
                    {
                        return this.AcSystem.Number;
                    }
                    else if (this.SystemType == SystemTypes.空調系統_室内機)
                    {
                        return "  " + this.ApplianceInfo.Number;
                    }
                    else
                    {
                        return this.ApplianceInfo.Number;
                    }
                }
            }

            public string AppType
            {
                get
                {
                    string ret = null;
                    switch (this.SystemType)
                    {
                        case SystemTypes.空調系統_室外機:
                            ret = "室外機";
                            break;
                        case SystemTypes.空調系統_室内機:
                            ret = "室内機";
                            break;
                        case SystemTypes.換気系統:
                            // Ventilation rows show the display name of the system's appliance
                            // type; null when the system is missing.
                            ret = this.VSystem?.AppType.DisplayName();
                            break;
                    }
                    return ret;
                }
            }

            public decimal? MachineCount
            {
                get
                {
                    return this.ApplianceInfo?.Count;
                }
            }

            /// <summary>
            /// Current-value columns: an outdoor row without an appliance reads the system's
            /// outdoor selection, indoor rows leave maker, type and catalog blank, and other rows
            /// read the appliance's selection.
            /// </summary>
            public string CurrentMakerTitle
            {
                get
                {
                    if (this.SystemType == SystemTypes.空調系統_室外機 && this.ApplianceInfo == null)
                    {
                        return this.AcSystem.OutdoorSelectionInfo.MakerTitle;
                    }
                    else if (this.SystemType == SystemTypes.空調系統_室内機)
                    {
                        return null;
                    }
                    else
                    {
                        return this.ApplianceInfo.SelectionInfo.MakerTitle;
                    }
                }
            }

            /// <summary>
            /// Set as a side effect of reading CurrentEqTypeName and read by SetEqTypeNameComboBox,
            /// so the type column must have been read before a maker is chosen for the current type
            /// to be preselected.
            /// </summary>
            private string CurrentEqTypeKey { get; set; }

            public string CurrentEqTypeName
            {
                get
                {
                    if (this.SystemType == SystemTypes.空調系統_室外機 && this.ApplianceInfo == null)
                    {
                        this.CurrentEqTypeKey = this.AcSystem.OutdoorSelectionInfo.CatalogEqTypeKey;
                        return this.AcSystem.OutdoorSelectionInfo.CatalogEqTypeName;
                    }
                    else if (this.SystemType == SystemTypes.空調系統_室内機)
                    {
                        this.CurrentEqTypeKey = null;
                        return null;
                    }
                    else
                    {
                        this.CurrentEqTypeKey = this.ApplianceInfo.SelectionInfo.CatalogEqTypeKey;
                        return this.ApplianceInfo.SelectionInfo.CatalogEqTypeName;
                    }
                }
            }

            public string CurrentCatalogIssuedData
            {
                get
                {
                    if (this.SystemType == SystemTypes.空調系統_室外機 && this.ApplianceInfo == null)
                    {
                        return this.AcSystem.OutdoorSelectionInfo.CatalogIssuedDate;
                    }
                    else if (this.SystemType == SystemTypes.空調系統_室内機)
                    {
                        return null;
                    }
                    else
                    {
                        return this.ApplianceInfo.SelectionInfo.CatalogIssuedDate;
                    }
                }
            }

            /// <summary>
            /// Group names joined with ／; indoor rows instead show the name relative to the outdoor
            /// row's current selection.
            /// </summary>
            public string CurrentSeries
            {
                get
                {
                    if (this.SystemType == SystemTypes.空調系統_室外機 && this.ApplianceInfo == null)
                    {
                        return AccessoryBulkSettingViewModel.GetCombineGroupName(this.AcSystem.OutdoorSelectionInfo.Group.GroupNames, this.AcSystem.OutdoorSelectionInfo.CatalogEqTypeName, "／");
                    }
                    else if (this.SystemType == SystemTypes.空調系統_室内機)
                    {
                        return EqTypeBulkChangeViewModel.GetIndoorGroupName(this.ApplianceInfo.SelectionInfo, this.OutdoorRowItem.ApplianceInfo.SelectionInfo);
                    }
                    else
                    {
                        return AccessoryBulkSettingViewModel.GetCombineGroupName(this.ApplianceInfo.SelectionInfo.Group.GroupNames, this.ApplianceInfo.SelectionInfo.CatalogEqTypeName, "／");
                    }
                }
            }

            /// <summary>
            /// Formatted by GetSpecCapacity; null when there is no appliance or spec.
            /// </summary>
            public string CurrentSpecCapacity
            {
                get
                {
                    return this.GetSpecCapacity(this.ApplianceInfo?.Spec);
                }
            }

            /// <summary>
            /// Setting a name selects the matching maker; unknown names are ignored. 変更なし clears
            /// the lower lists and the proposed spec; a real maker rebuilds the type list and
            /// assigns its selection through NewEqTypeName, which continues the chain to catalog,
            /// series and spec.
            /// </summary>
            [GridUndeleteValue]
            [GridComboBoxCloseConfirm]
            public string NewMakerTitle
            {
                get
                {
                    return this.ApplianceMakerComboBox.SelectedItem?.Name;
                }
                set
                {
                    var found = this.ApplianceMakerComboBox.List.FirstOrDefault(item => item.Name == value);
                    if (found != null)
                    {
                        this.ApplianceMakerComboBox.SelectedItem = found;
                        if (this.ApplianceMakerComboBox.SelectedItem.ApplianceMaker == null)
                        {
                            this.ResetComboBox();
                        }
                        else
                        {
                            this.SetEqTypeNameComboBox();
                            this.NewEqTypeName = this.EqTypeNameComboBox.SelectedItem.Name;
                        }
                    }
                }
            }

            /// <summary>
            /// Rebuilds the catalog list for the chosen type and passes its first entry on to
            /// NewCatalogIssuedData.
            /// </summary>
            [GridUndeleteValue]
            [GridComboBoxCloseConfirm]
            public string NewEqTypeName
            {
                get
                {
                    return this.EqTypeNameComboBox.SelectedItem?.Name;
                }
                set
                {
                    var found = this.EqTypeNameComboBox.List.FirstOrDefault(item => item.Name == value);
                    if (found != null)
                    {
                        this.EqTypeNameComboBox.SelectedItem = found;
                        this.SetCatalogIssuedDataComboBox();
                        this.NewCatalogIssuedData = this.CatalogIssuedDataComboBox.SelectedItem.Name;
                    }
                }
            }

            /// <summary>
            /// Rebuilds the series list for the chosen catalog and passes the selected series on to
            /// NewSeries.
            /// </summary>
            [GridUndeleteValue]
            [GridComboBoxCloseConfirm]
            public string NewCatalogIssuedData
            {
                get
                {
                    return this.CatalogIssuedDataComboBox.SelectedItem?.Name;
                }
                set
                {
                    var found = this.CatalogIssuedDataComboBox.List.FirstOrDefault(item => item.Name == value);
                    if (found != null)
                    {
                        this.CatalogIssuedDataComboBox.SelectedItem = found;
                        this.SetSeriesComboBox();
                        this.NewSeries = this.SeriesComboBox.SelectedItem.Name;
                    }
                }
            }

            /// <summary>
            /// Selecting a series recomputes NewApplianceSpec; a name not in the list changes
            /// nothing.
            /// </summary>
            [GridUndeleteValue]
            [GridComboBoxCloseConfirm]
            public string NewSeries
            {
                get
                {
                    return this.SeriesComboBox.SelectedItem?.Name;
                }
                set
                {
                    var found = this.SeriesComboBox.List.FirstOrDefault(item => item.Name == value);
                    if (found != null)
                    {
                        this.SeriesComboBox.SelectedItem = found;
                        this.SetNewApplianceSpec();
                    }
                }
            }

            /// <summary>
            /// Null without a proposed spec and for indoor rows of package systems, whose capacity
            /// lives on the outdoor row; air-conditioning rows marked for reselection show 再選定.
            /// </summary>
            public string NewSpecCapacity
            {
                get
                {
                    if (this.NewApplianceSpec == null)
                    {
                        return null;
                    }
                    else
                    {
                        if (this.SystemType == SystemTypes.空調系統_室外機 || this.SystemType == SystemTypes.空調系統_室内機)
                        {
                            if (this.AcSystem.IsOutdoorAppliancePackageType.GetValueOrDefault() && this.SystemType == SystemTypes.空調系統_室内機)
                            {
                                return null;
                            }

                            if (this.IsApplianceSelection)
                            {
                                return "再選定";
                            }
                        }

                        return this.GetSpecCapacity(this.NewApplianceSpec);
                    }
                }
            }

            /// <summary>
            /// Proposed spec for the chosen series; null when there is no series group. For package
            /// systems SetNewApplianceSpec also stores it on the outdoor row.
            /// </summary>
            public ApplianceSpec NewApplianceSpec { get; set; }

            /// <summary>
            /// Set only for indoor rows.
            /// </summary>
            public EqTypeBulkChangeItem OutdoorRowItem { get; set; }

            /// <summary>
            /// Set for all rows of a system together by the grid's SetIsApplianceSelection.
            /// </summary>
            public bool IsApplianceSelection { get; set; }

            /// <summary>
            /// True when the proposed capacities differ from the current ones. Example with a
            /// cooling-only group on either side: old 5.6/6.3 kW and new 5.6/7.1 kW give false,
            /// because heating is ignored; with neither side cooling-only or heating-only, the same
            /// values give true.
            /// </summary>
            public bool IsAcSpecChanged
            {
                get
                {
                    if (this.NewApplianceSpec == null)
                    {
                        return false;
                    }
                    if (this.SystemType == SystemTypes.換気系統)
                    {
                        return false;
                    }
                    if (this.SeriesComboBox.SelectedItem?.Value == null)
                    {
                        return false;
                    }

                    // 室内側のみ冷専／暖専系統への変更確認を同時に行う
                    EqDataConstants.AcCapacityTypes newAcCapacityType, oldAcCapacityType;
                    // Indoor rows use the outdoor row's capacity types, both proposed and current,
                    // so a change of the outdoor series to a cooling-only or heating-only group
                    // also affects them.
                    if (this.SystemType == SystemTypes.空調系統_室内機)
                    {
                        newAcCapacityType = this.OutdoorRowItem.SeriesComboBox.SelectedItem.Value.Group.AcCapacityType;
                        oldAcCapacityType = this.OutdoorRowItem.ApplianceInfo.SelectionInfo.Group.AcCapacityType;
                    }
                    else
                    {
                        newAcCapacityType = this.SeriesComboBox.SelectedItem.Value.Group.AcCapacityType;
                        oldAcCapacityType = this.ApplianceInfo.SelectionInfo.Group.AcCapacityType;
                    }

                    var newSpec = this.NewApplianceSpec;
                    var oldSpec = this.ApplianceInfo.Spec;
                    // Indoor rows of package systems compare the outdoor row's specs.
                    if (this.AcSystem.IsOutdoorAppliancePackageType.GetValueOrDefault()
                        && this.SystemType == SystemTypes.空調系統_室内機)
                    {
                        newSpec = this.OutdoorRowItem.NewApplianceSpec;
                        oldSpec = this.OutdoorRowItem.ApplianceInfo.Spec;
                    }

                    // A missing spec gives null capacities on that side.
                    var oldAcCapacity = new AcCapacity() { Cooling = oldSpec?.CoolingCapacity, Heating = oldSpec?.HeatingCapacity };
                    var newAcCapacity = new AcCapacity() { Cooling = newSpec?.CoolingCapacity, Heating = newSpec?.HeatingCapacity };

                    // When one side is cooling-only and the other heating-only, this first branch
                    // applies, so only cooling is compared.
                    if (oldAcCapacityType == EqDataConstants.AcCapacityTypes.冷房 || newAcCapacityType == EqDataConstants.AcCapacityTypes.冷房)
                    {
                        // 冷房系統は暖房能力を比較せず、冷房能力のみを比較する
                        newAcCapacity.Heating = null;
                        oldAcCapacity.Heating = null;
                    }
                    else if (oldAcCapacityType == EqDataConstants.AcCapacityTypes.暖房 || newAcCapacityType == EqDataConstants.AcCapacityTypes.暖房)
                    {
                        // 暖房系統は冷房能力を比較せず、暖房能力のみを比較する
                        newAcCapacity.Cooling = null;
                        oldAcCapacity.Cooling = null;
                    }
                    return oldAcCapacity.Cooling != newAcCapacity.Cooling
                            || oldAcCapacity.Heating != newAcCapacity.Heating;
                }
            }

            #endregion

            #region メソッド

            public void SetApplianceMakerComboBox(EqData eqData)
            {
                this.ApplianceMakerComboBox = new ApplianceMakerComboBox(eqData, this.EqCategoryCode);
            }

            /// <summary>
            /// Builds the type list for the chosen maker, then picks the entry with the current
            /// type key, treating GhpAC and GasAC as interchangeable; failing both, it takes the
            /// entry whose category matches. Every entry carries the row's category, so that last
            /// step takes the first entry when the list is not empty.
            /// </summary>
            public void SetEqTypeNameComboBox()
            {
                this.EqTypeNameComboBox = new EqTypeNameComboBox(this.ApplianceMakerComboBox.SelectedItem.ApplianceMaker, this.EqCategoryCode);

                // 現在の機器種類の集合と比較
                var selected = this.EqTypeNameComboBox.List.FirstOrDefault(item => item.Value.EqTypeKey == this.CurrentEqTypeKey);

                if (selected != null)
                {
                    this.EqTypeNameComboBox.SelectedItem = selected;
                }
                else if (this.CurrentEqTypeKey == "GhpAC" || this.CurrentEqTypeKey == "GasAC")
                {
                    selected = this.EqTypeNameComboBox.List.FirstOrDefault(item => item.Value.EqTypeKey == "GhpAC" || item.Value.EqTypeKey == "GasAC");
                    if (selected != null)
                    {
                        this.EqTypeNameComboBox.SelectedItem = selected;
                    }
                }
                if (selected == null)
                {
                    selected = this.EqTypeNameComboBox.List.FirstOrDefault(item => item.Value.EqCategoryCode == this.EqCategoryCode);
                }
                // Keeps the constructor's first entry when nothing was found.
                this.EqTypeNameComboBox.SelectedItem = selected ?? this.EqTypeNameComboBox.SelectedItem;
            }

            /// <summary>
            /// The new combo box starts on its first catalog entry.
            /// </summary>
            public void SetCatalogIssuedDataComboBox()
            {
                this.CatalogIssuedDataComboBox = new CatalogIssuedDataComboBox(this.ApplianceMakerComboBox.SelectedItem.ApplianceMaker, this.EqTypeNameComboBox.SelectedItem.Value.EqTypeKey, this.EqCategoryCode);
            }

            /// <summary>
            /// Rebuilds the series list for the row kind, then chooses the selection.
            /// </summary>
            public void SetSeriesComboBox(bool isPasting = false)
            {
                var oldSelectedItem = this.SeriesComboBox.SelectedItem;

                switch (this.SystemType)
                {
                    case SystemTypes.空調系統_室外機:
                        // Outdoor: built from the chosen type name and catalog.
                        this.SeriesComboBox = new SeriesComboBox(project.BuildingInfo.PowerSupplyFrequency,
                                                                    this.EqTypeNameComboBox.SelectedItem.Name,
                                                                    this.CatalogIssuedDataComboBox.SelectedItem.Value,
                                                                    this.EqCategoryCode);
                        break;
                    case SystemTypes.空調系統_室内機:
                        // Indoor: built only when the outdoor row has a real maker, from the
                        // outdoor row's catalog and series and this row's count cast to int?,
                        // which drops any fraction; otherwise the old combo box is kept.
                        if (this.OutdoorRowItem.ApplianceMakerComboBox.SelectedItem.ApplianceMaker != null)
                        {
                            this.SeriesComboBox = new SeriesComboBox(project.BuildingInfo.PowerSupplyFrequency,
                                                                        this.OutdoorRowItem.CatalogIssuedDataComboBox.SelectedItem.Value,
                                                                        this.EqCategoryCode,
                                                                        this.OutdoorRowItem.SeriesComboBox.SelectedItem.Value,
                                                                        (int?)this.MachineCount);
                        }
                        break;
                    case SystemTypes.換気系統:
                        // Ventilation: built from the chosen catalog and the system, which decides
                        // which groups it targets.
                        this.SeriesComboBox = new SeriesComboBox(project.BuildingInfo.PowerSupplyFrequency,
                                                                    this.CatalogIssuedDataComboBox.SelectedItem.Value,
                                                                    this.EqCategoryCode,
                                                                    this.VSystem);
                        break;
                }

                NameValuePair<ApplianceSelectionInfo> newItem = null;
                // When pasting, a series with the same name as before is kept; otherwise the first
                // entry with this row's category is chosen, and if none matches the constructor's
                // first entry stays. The 該当なし entry has no value, so the category step never picks
                // it.
                if (isPasting && oldSelectedItem != null)
                {
                    newItem = this.SeriesComboBox.List.FirstOrDefault(item => item.Name == oldSelectedItem.Name);
                }
                if (newItem == null)
                {
                    newItem = this.SeriesComboBox.List.FirstOrDefault(item => item.Value?.Group.EqCategoryCode == this.EqCategoryCode);
                }
                this.SeriesComboBox.SelectedItem = newItem ?? this.SeriesComboBox.SelectedItem;
            }

            private void ResetComboBox()
            {
                // The maker goes back to the first entry, 変更なし when the list has makers.
                this.ApplianceMakerComboBox.SelectedItem = this.ApplianceMakerComboBox.List.FirstOrDefault();
                this.EqTypeNameComboBox = new EqTypeNameComboBox();
                this.CatalogIssuedDataComboBox = new CatalogIssuedDataComboBox();
                this.ResetSeriesComboBox();
            }

            /// <summary>
            /// Also clears the proposed spec, since it belongs to the old series.
            /// </summary>
            internal void ResetSeriesComboBox()
            {
                this.SeriesComboBox = new SeriesComboBox();
                this.NewApplianceSpec = null;
            }

            /// <summary>
            /// Two lines joined by a newline. Ventilation shows air volume in m³/h and static
            /// pressure in Pa, read from exhaust-fan keys for 排気ファン systems and from blower keys
            /// otherwise; air-conditioning shows cooling and heating in kW. A missing value shows
            /// -, for example cooling 5.6 with no heating gives 冷房 5.6kW and 暖房 -.
            /// </summary>
            private string GetSpecCapacity(ApplianceSpec spec)
            {
                if (spec == null)
                {
                    return null;
                }

                var items = new string[2];
                if (this.SystemType == EqTypeBulkChangeItem.SystemTypes.換気系統)
                {
                    decimal? airVolume = null;
                    decimal? staticPressure = null;
                    if (this.VSystem.AppType == VSystem.VAppTypes.排気ファン)
                    {
                        airVolume = spec.GetDecimalNValue(ApplianceSpecItemKeys.排気ファン_排気風量);
                        staticPressure = spec.GetDecimalNValue(ApplianceSpecItemKeys.排気ファン_静圧);
                    }
                    else
                    {
                        airVolume = spec.GetDecimalNValue(ApplianceSpecItemKeys.換気送風機_風量);
                        staticPressure = spec.GetDecimalNValue(ApplianceSpecItemKeys.換気送風機_静圧);
                    }
                    items[0] = "風量 " + (airVolume.HasValue ? string.Format("{0}m³/h", airVolume) : "-");
                    items[1] = "静圧 " + (staticPressure.HasValue ? string.Format("{0}Pa", staticPressure) : "-");
                }
                else
                {
                    // Package indoor rows show nothing; their capacity is on the outdoor row.
                    if (this.AcSystem.IsOutdoorAppliancePackageType.GetValueOrDefault()
                        && this.SystemType == SystemTypes.空調系統_室内機)
                    {
                        return null;
                    }

                    var cooling = spec.GetDecimalNValue(ApplianceSpecItemKeys.冷房能力);
                    var heating = spec.GetDecimalNValue(ApplianceSpecItemKeys.暖房能力);
                    items[0] = "冷房 " + (cooling.HasValue ? string.Format("{0}kW", cooling) : "-");
                    items[1] = "暖房 " + (heating.HasValue ? string.Format("{0}kW", heating) : "-");
                }

                return string.Join(Environment.NewLine, items);
            }

            /// <summary>
            /// Recomputes NewApplianceSpec from the chosen catalog and series group. It is cleared
            /// first, so any path that sets nothing leaves it null, including the 該当なし entry.
            /// </summary>
            private void SetNewApplianceSpec()
            {
                this.NewApplianceSpec = null;
                var supplyFrequency = this.project.BuildingInfo.PowerSupplyFrequency;

                var oldApp = this.ApplianceInfo;
                var newMakerCatalog = this.CatalogIssuedDataComboBox.SelectedItem?.Value;
                var newGroup = this.SeriesComboBox.SelectedItem?.Value?.Group;
                if (newGroup == null)
                {
                    return;
                }
                if (this.SystemType == SystemTypes.換気系統)
                {
                    this.NewApplianceSpec = SelectionLogic.GetVApplianceSpec(oldApp, newMakerCatalog, newGroup, supplyFrequency, this.VSystem);
                }
                else
                {
                    // Multi systems: indoor rows use the outdoor row's catalog, because they have
                    // no catalog choice of their own.
                    if (this.AcSystem.IsOutdoorApplianceMultiType.Value)
                    {
                        if (this.SystemType == SystemTypes.空調系統_室内機)
                        {
                            newMakerCatalog = this.OutdoorRowItem.CatalogIssuedDataComboBox.SelectedItem?.Value;
                            this.NewApplianceSpec = SelectionLogic.GetAcApplianceSpec(oldApp, newMakerCatalog, newGroup, supplyFrequency);
                        }
                        else if (this.SystemType == SystemTypes.空調系統_室外機)
                        {
                            // Outdoor rows of multi systems use their own current appliance and
                            // catalog.
                            this.NewApplianceSpec = SelectionLogic.GetAcApplianceSpec(oldApp, newMakerCatalog, newGroup, supplyFrequency);
                        }
                    }
                    else if (this.AcSystem.IsOutdoorAppliancePackageType.Value
                             && this.ApplianceInfo.IsAcAppliance)
                    {
                        // パッケージの時は上位の室外機を参照する
                        oldApp = this.OutdoorRowItem.ApplianceInfo;
                        newMakerCatalog = this.OutdoorRowItem.CatalogIssuedDataComboBox.SelectedItem?.Value;
                        this.NewApplianceSpec = SelectionLogic.GetAcApplianceSpec(oldApp, newMakerCatalog, newGroup, supplyFrequency);
                        // The same spec object is stored on the outdoor row, so both rows carry
                        // the package capacity from one selection.
                        this.OutdoorRowItem.NewApplianceSpec = NewApplianceSpec;
                    }
                }
            }

            public virtual void Update()
            {
            }

            #endregion
        }

        /// <summary>
        /// Tells the grid which cells are locked; null leaves the decision to the grid.
        /// </summary>
        public class EqTypeBulkChangeGridCellView : ICellView
        {
            private readonly EqTypeBulkChangeGrid viewModelGrid;

            public EqTypeBulkChangeGridCellView(EqTypeBulkChangeGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            public bool? IsLocked(int row, int col)
            {
                var rowItem = this.viewModelGrid.GetRowItem(row);
                if (rowItem == null)
                {
                    return null;
                }

                // Columns 0 to 7, 機器番号 through 現在_仕様能力, and 変更後_仕様能力 are locked on every row.
                if ((col >= 0 && col <= 7) || col == (int)EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_仕様能力)
                {
                    return true;
                }
                else if (rowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室内機)
                {
                    // 室外機メーカー側で非活性
                    if (rowItem.OutdoorRowItem.ApplianceMakerComboBox.SelectedItem.ApplianceMaker == null)
                    {
                        // Indoor rows: with the outdoor maker at 変更なし all four new-value columns
                        // are locked; otherwise maker, type and catalog stay locked and only the
                        // series can be edited.
                        if (col >= (int)EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_メーカー && col <= (int)EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_シリーズ)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (col >= (int)EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_メーカー && col <= (int)EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_カタログ年月)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // メーカーなしの場合は室外機・換気系統をロックする
                    if (rowItem.SystemType == EqTypeBulkChangeItem.SystemTypes.空調系統_室外機 && rowItem.ApplianceInfo == null)
                    {
                        // An outdoor row without an appliance cannot be changed at all.
                        return true;
                    }
                    else if (rowItem.ApplianceMakerComboBox.SelectedItem.ApplianceMaker == null)
                    {
                        // Outdoor and ventilation rows at 変更なし keep type, catalog and series
                        // locked, so only the maker column is editable.
                        if (col >= (int)EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_機器種類 && col <= (int)EqTypeBulkChangeGrid.EqTypeBulkCols.変更後_シリーズ)
                        {
                            return true;
                        }
                    }
                }

                return null;
            }

            public bool IsValueVisible(int row, int col)
            {
                return true;
            }

        }
        /// <summary>
        /// Plain holder for a list and a selection.
        /// </summary>
        public class GenericComboBox<T> : IComboBox<T>
        {
            public IList<T> List { get; } = new List<T>();

            public T SelectedItem { get; set; }

            public void Update()
            {
            }
        }
        /// <summary>
        /// Maker choices for a row's category, built on first read of List.
        /// </summary>
        public class ApplianceMakerComboBox : IComboBox<ApplianceMakerEx>
        {
            private readonly EqData eqData;
            private readonly EqDataConstants.EqCategoryCodes eqCategoryCode;

            private IList<ApplianceMakerEx> comboBoxList = null;

            public ApplianceMakerComboBox()
            { }

            public ApplianceMakerComboBox(EqData eqData, EqDataConstants.EqCategoryCodes eqCategoryCode)
            {
                this.eqData = eqData;
                this.eqCategoryCode = eqCategoryCode;
            }

            public IList<ApplianceMakerEx> List
            {
                get
                {
                    if (this.comboBoxList == null)
                    {
                        List<ApplianceMakerEx> items = new List<ApplianceMakerEx>();

                        // The list stays null without catalog data or for an indoor category; the
                        // default constructor gives such a box, and indoor rows keep it.
                        if (this.eqData != null && !ApplianceGroup.IsAcIndoorAppliance(this.eqCategoryCode))
                        {
                            if (ApplianceGroup.IsAcAppliance(this.eqCategoryCode))
                            {
                                // Air-conditioning categories list makers having any latest
                                // catalog with air-conditioning appliances; other categories use
                                // ventilation appliances.
                                items = (from list in this.eqData.MakerContainer.Items
                                         where list.IsMakerData && list.Catalogs.Any(item => item.AcApplianceExists && item.IsLatest)
                                         select new ApplianceMakerEx(list)).ToList<ApplianceMakerEx>();
                            }
                            else
                            {
                                items = (from list in this.eqData.MakerContainer.Items
                                         where list.IsMakerData && list.Catalogs.Any(item => item.VApplianceExists && item.IsLatest)
                                         select new ApplianceMakerEx(list)).ToList<ApplianceMakerEx>();
                            }

                            // Sorted by ViewOrder, with 変更なし, whose maker is null, inserted first.
                            // With no makers the empty list is cached without that entry.
                            if (items.Any())
                            {
                                items = items.OrderBy(item => item.ApplianceMaker.ViewOrder).ToList();

                                var empty = new ApplianceMakerEx(null, "変更なし");
                                items.Insert(0, empty);
                            }

                            this.comboBoxList = items;
                        }
                    }

                    return this.comboBoxList;
                }
            }

            public ApplianceMakerEx SelectedItem { get; set; }

            public void Update()
            {
            }
        }
        public class ApplianceMakerEx
        {
            /// <summary>
            /// Name is the maker's title, or the given title when there is no maker.
            /// </summary>
            public ApplianceMakerEx(ApplianceMaker applianceMaker, string title = null)
            {
                this.ApplianceMaker = applianceMaker;
                this.Name = applianceMaker != null ? applianceMaker.Title : title;
            }

            public ApplianceMaker ApplianceMaker { get; private set; }

            public string Name { get; private set; }

            public override string ToString()
            {
                return this.Name;
            }
        }
        /// <summary>
        /// Equipment-type choices for one maker and category, built on first read of List and
        /// rebuilt after Update clears the cache.
        /// </summary>
        public class EqTypeNameComboBox : IComboBox<NameValuePair<EqTypeInfo>>
        {
            private readonly ApplianceMaker applianceMaker;
            private readonly EqDataConstants.EqCategoryCodes eqCategoryCode;

            private IList<NameValuePair<EqTypeInfo>> comboBoxList = null;

            public EqTypeNameComboBox()
            { }

            public EqTypeNameComboBox(ApplianceMaker applianceMaker, EqDataConstants.EqCategoryCodes eqCategoryCode)
            {
                this.applianceMaker = applianceMaker;
                this.eqCategoryCode = eqCategoryCode;
                // Reading List here builds it at once and selects the first entry.
                this.SelectedItem = this.List.FirstOrDefault();
            }

            public IList<NameValuePair<EqTypeInfo>> List
            {
                get
                {
                    if (this.comboBoxList == null)
                    {
                        this.comboBoxList = new List<NameValuePair<EqTypeInfo>>();

                        if (this.applianceMaker != null && !ApplianceGroup.IsAcIndoorAppliance(this.eqCategoryCode))
                        {
                            // Only the maker's latest catalogs are offered.
                            var latestCatalog = this.applianceMaker.GetLatestCatalogCollection();

                            IEnumerable<ApplianceMakerCatalog> filteredCatalog;
                            var groups = new List<ApplianceGroup>();

                            if (ApplianceGroup.IsAcAppliance(this.eqCategoryCode))
                            {
                                filteredCatalog = latestCatalog.Where(item => item.AcApplianceExists);
                                var entities = new UidCollection<ApplianceMakerEntity>();
                                // The entities of those catalogs are collected once each through
                                // the HashSet before their groups are gathered.
                                entities.AddRange(new HashSet<ApplianceMakerEntity>(filteredCatalog.Where(item => item.Entity != null).Select(item => item.Entity)));
                                var selectedGroups = entities.SelectMany(item => item.ApplianceGroups);
                                // Multi categories keep only multi groups and other
                                // air-conditioning categories only package groups; ventilation
                                // keeps ventilation groups.
                                if (ApplianceGroup.IsMultiType(this.eqCategoryCode))
                                {
                                    groups.AddRange(selectedGroups.Where(item => ApplianceGroup.IsMultiType(item.EqCategoryCode)));
                                }
                                else
                                {
                                    groups.AddRange(selectedGroups.Where(item => ApplianceGroup.IsPackageType(item.EqCategoryCode)));
                                }
                            }
                            else
                            {
                                filteredCatalog = latestCatalog.Where(item => item.VApplianceExists);
                                var entities = new UidCollection<ApplianceMakerEntity>();
                                entities.AddRange(new HashSet<ApplianceMakerEntity>(filteredCatalog.Where(item => item.Entity != null).Select(item => item.Entity)));
                                var selectedGroups = entities.SelectMany(item => item.ApplianceGroups);
                                groups.AddRange(selectedGroups.Where(item => ApplianceGroup.IsVAppliance(item.EqCategoryCode)));
                            }

                            // A catalog becomes an entry only if one of the gathered groups
                            // belongs to it; the entry shows the catalog's type name and carries
                            // its type key with the row's category.
                            foreach (var catalog in filteredCatalog)
                            {
                                if (groups.Any(item => item.CatalogUid == catalog.Uid))
                                {
                                    this.comboBoxList.Add(new NameValuePair<EqTypeInfo>(catalog.EqTypeName, new EqTypeInfo(catalog.EqTypeKey, this.eqCategoryCode)));
                                }
                            }
                        }
                    }

                    return this.comboBoxList;
                }
            }

            public NameValuePair<EqTypeInfo> SelectedItem { get; set; }

            public void Update()
            {
                this.comboBoxList = null;
            }

        }
        /// <summary>
        /// Catalog issue choices for one maker and type key.
        /// </summary>
        public class CatalogIssuedDataComboBox : IComboBox<NameValuePair<ApplianceMakerCatalog>>
        {
            private readonly ApplianceMaker applianceMaker;
            private readonly string eqTypeKey;
            private readonly EqDataConstants.EqCategoryCodes eqCategoryCode;

            private IList<NameValuePair<ApplianceMakerCatalog>> comboBoxList = null;

            public CatalogIssuedDataComboBox()
            { }

            public CatalogIssuedDataComboBox(ApplianceMaker applianceMaker, string eqTypeKey, EqDataConstants.EqCategoryCodes eqCategoryCode)
            {
                this.applianceMaker = applianceMaker;
                this.eqTypeKey = eqTypeKey;
                this.eqCategoryCode = eqCategoryCode;
                this.SelectedItem = this.List.FirstOrDefault();
            }

            public IList<NameValuePair<ApplianceMakerCatalog>> List
            {
                get
                {
                    if (this.comboBoxList == null)
                    {
                        this.comboBoxList = new List<NameValuePair<ApplianceMakerCatalog>>();

                        if (this.applianceMaker != null && !ApplianceGroup.IsAcIndoorAppliance(this.eqCategoryCode))
                        {
                            // Every catalog of the maker with the chosen type key, not only the
                            // latest.
                            var filteredCatalog = this.applianceMaker.Catalogs.Where(item => item.EqTypeKey == this.eqTypeKey);

                            if (ApplianceGroup.IsAcAppliance(this.eqCategoryCode))
                            {
                                // Older catalogs are hidden when ACOldApplianceVisible is false;
                                // the default true keeps them, so the filter is in effect
                                // AcApplianceExists and (setting or IsLatest).
                                var acOldApplianceVisible = AppConfig.Current.GetValue("ACOldApplianceVisible", true);
                                filteredCatalog = filteredCatalog.Where(item => item.AcApplianceExists && (acOldApplianceVisible || (!acOldApplianceVisible && item.IsLatest)));
                            }
                            else
                            {
                                // Same rule for ventilation, with VOldApplianceVisible.
                                var vOldApplianceVisible = AppConfig.Current.GetValue("VOldApplianceVisible", true);
                                filteredCatalog = filteredCatalog.Where(item => item.EqTypeKey == this.eqTypeKey
                                                                                && item.VApplianceExists
                                                                                && (vOldApplianceVisible || (!vOldApplianceVisible && item.IsLatest)));
                            }

                            foreach (var catalog in filteredCatalog)
                            {
                                // Shown by issue date, carrying the catalog.
                                this.comboBoxList.Add(new NameValuePair<ApplianceMakerCatalog>(catalog.IssuedDate, catalog));
                            }
                        }
                    }

                    return this.comboBoxList;
                }
            }

            public NameValuePair<ApplianceMakerCatalog> SelectedItem { get; set; }

            public void Update()
            {
                this.comboBoxList = null;
            }
        }
        /// <summary>
        /// Series choices for one catalog; the constructor used picks the rule: outdoor by type
        /// name, indoor by the outdoor selection and count, ventilation by the system.
        /// </summary>
        public class SeriesComboBox : IComboBox<NameValuePair<ApplianceSelectionInfo>>
        {
            private readonly ModelConstants.PowerSupplyFrequencys powerSupplyFrequency;
            private readonly string eqTypeName;
            private readonly ApplianceMakerCatalog catalog;
            private readonly EqDataConstants.EqCategoryCodes eqCategoryCode;
            private readonly ApplianceSelectionInfo outdoorApplianceSelection;
            private readonly int? machineCount;
            private readonly VSystem vSystem;

            private IList<NameValuePair<ApplianceSelectionInfo>> comboBoxList = null;

            public SeriesComboBox()
            { }

            public SeriesComboBox(ModelConstants.PowerSupplyFrequencys powerSupplyFrequency, string eqTypeName, ApplianceMakerCatalog catalog, EqDataConstants.EqCategoryCodes eqCategoryCode)
            {
                this.powerSupplyFrequency = powerSupplyFrequency;
                this.eqTypeName = eqTypeName;
                this.catalog = catalog;
                this.eqCategoryCode = eqCategoryCode;
                this.SelectedItem = this.List.FirstOrDefault();
            }

            public SeriesComboBox(ModelConstants.PowerSupplyFrequencys powerSupplyFrequency, ApplianceMakerCatalog catalog, EqDataConstants.EqCategoryCodes eqCategoryCode, ApplianceSelectionInfo outdoorApplianceInfo = null, int? machineCount = null)
            {
                this.powerSupplyFrequency = powerSupplyFrequency;
                this.catalog = catalog;
                this.eqCategoryCode = eqCategoryCode;
                this.outdoorApplianceSelection = outdoorApplianceInfo;
                this.machineCount = machineCount;
                this.SelectedItem = this.List.FirstOrDefault();
            }

            public SeriesComboBox(ModelConstants.PowerSupplyFrequencys powerSupplyFrequency, ApplianceMakerCatalog catalog, EqDataConstants.EqCategoryCodes eqCategoryCode, VSystem vSystem)
            {
                this.powerSupplyFrequency = powerSupplyFrequency;
                this.catalog = catalog;
                this.eqCategoryCode = eqCategoryCode;
                this.vSystem = vSystem;
                this.SelectedItem = this.List.FirstOrDefault();
            }

            public IList<NameValuePair<ApplianceSelectionInfo>> List
            {
                get
                {
                    if (this.comboBoxList == null)
                    {
                        this.comboBoxList = new List<NameValuePair<ApplianceSelectionInfo>>();

                        // Without a catalog, as with the default constructor, the list stays empty
                        // and nothing is selected.
                        if (this.catalog != null)
                        {
                            var entity = this.catalog.Entity;
                            var filteredGroup = entity.ApplianceGroups.Where(item => item.CatalogUid == this.catalog.Uid);  // カタログ年月に対応したメーカー機器グループ
                            List<ApplianceGroup> groups;
                            // Outdoor categories: multi groups for multi categories, package
                            // groups otherwise.
                            if (ApplianceGroup.IsAcOutdoorAppliance(this.eqCategoryCode))
                            {
                                if (ApplianceGroup.IsMultiType(this.eqCategoryCode))
                                {
                                    filteredGroup = filteredGroup.Where(item => ApplianceGroup.IsMultiType(item.EqCategoryCode));
                                }
                                else
                                {
                                    filteredGroup = filteredGroup.Where(item => ApplianceGroup.IsPackageType(item.EqCategoryCode));
                                }
                            }
                            else if (ApplianceGroup.IsAcIndoorAppliance(this.eqCategoryCode))
                            {
                                // Indoor with an outdoor selection: only indoor groups listed in
                                // the entity's combinations for the outdoor group key. Without an
                                // outdoor selection, no indoor filter applies.
                                if (this.outdoorApplianceSelection != null)
                                {
                                    var joinGroups = from x in filteredGroup.Where(item => ApplianceGroup.IsAcIndoorAppliance(item.EqCategoryCode))
                                                     join y in entity.AcGroupCombinations.Where(item => item.OutdoorGroupKey == this.outdoorApplianceSelection.Group.Key)
                                                     on x.Key equals y.IndoorGroupKey
                                                     select x;
                                    filteredGroup = joinGroups;

                                    // Package outdoor units also require a spec group whose set
                                    // combination count equals the indoor machine count; Distinct
                                    // removes a group matched through several specs.
                                    if (ApplianceGroup.IsPackageType(this.outdoorApplianceSelection.Group.EqCategoryCode))
                                    {
                                        var groupQuery = (
                                                            from x in filteredGroup
                                                            join y in (
                                                                        from specGroup in entity.ApplianceSpecGroups
                                                                        join setCombi in entity.AcSetCombinations on specGroup.SpecKey equals setCombi.SpecKey
                                                                        where setCombi.Count == this.machineCount
                                                                        select specGroup)
                                                            on x.Key equals y.GroupKey
                                                            select x
                                                         )
                                                         .Distinct();

                                        filteredGroup = groupQuery;
                                    }
                                }
                            }
                            else
                            {
                                // Ventilation: ventilation groups that the system accepts through
                                // IsTargetVCategory.
                                filteredGroup = filteredGroup.Where(item => ApplianceGroup.IsVAppliance(item.EqCategoryCode) && this.vSystem.IsTargetVCategory(item));
                            }

                            groups = new List<ApplianceGroup>();
                            if (filteredGroup.Any())
                            {
                                foreach (var applianceGroup in filteredGroup)
                                {
                                    // A group is offered only when at least one of its specs
                                    // supports the building's power supply frequency.
                                    var applianceSpec = from specGroup in entity.ApplianceSpecGroups
                                                        join spec in entity.ApplianceSpecs.Where(item => ApplianceContainer.ContainsPowerSupply(item, this.powerSupplyFrequency))
                                                        on specGroup.SpecKey equals spec.Key
                                                        where specGroup.GroupKey == applianceGroup.Key
                                                        select specGroup;

                                    if (applianceSpec.Any())
                                    {
                                        groups.Add(applianceGroup);
                                    }
                                }
                            }
                            // No group left: a single 該当なし entry with a null value, which
                            // OkExecute refuses and SetNewApplianceSpec turns into no spec.
                            if (!groups.Any())
                            {
                                this.comboBoxList.Add(new NameValuePair<ApplianceSelectionInfo>("該当なし", null));
                            }

                            foreach (var group in groups)
                            {
                                // Each entry's value is a selection info created for the catalog
                                // and group key.
                                var series = ApplianceSelectionInfo.CreateItem(this.catalog, group.Key);
                                string name;
                                if (ApplianceGroup.IsAcIndoorAppliance(this.eqCategoryCode))
                                {
                                    // Indoor names drop the leading group names shared with the
                                    // outdoor selection.
                                    name = EqTypeBulkChangeViewModel.GetIndoorGroupName(series, this.outdoorApplianceSelection);
                                }
                                else
                                {
                                    name = AccessoryBulkSettingViewModel.GetCombineGroupName(group.GroupNames, series.CatalogEqTypeName, "／");
                                }
                                this.comboBoxList.Add(new NameValuePair<ApplianceSelectionInfo>(name, series));
                            }
                        }
                    }

                    return this.comboBoxList;
                }
            }

            public NameValuePair<ApplianceSelectionInfo> SelectedItem { get; set; }

            public void Update()
            {
                this.comboBoxList = null;
            }
        }

        /// <summary>
        /// Chooses proposed specs for a new catalog and group from the current appliance's values.
        /// </summary>
        private static class SelectionLogic
        {
            /// <summary>
            /// 換気系統の機器一括変更で使用する機器スペックを自動選定する
            /// </summary>
            /// <remarks>風量等の選定条件は選定記号単位で同じため、入力されているスペックを引き継ぐ</remarks>
            internal static ApplianceSpec GetVApplianceSpec(ApplianceInfo oldApp, ApplianceMakerCatalog newMakerCatalog, ApplianceGroup newGroup, ModelConstants.PowerSupplyFrequencys supplyFrequency, VSystem vSystem)
            {
                // The selection filter takes the system's air section type and the current spec's
                // blower and exhaust-fan volume and pressure values.
                var vFilterInfo = new ApplianceContainer.VFilterInfo(vSystem.AirSectionType,
                                                                     oldApp.Spec.GetDecimalNValue(ApplianceSpecItemKeys.換気送風機_風量),
                                                                     oldApp.Spec.GetDecimalNValue(ApplianceSpecItemKeys.換気送風機_静圧),
                                                                     oldApp.Spec.GetDecimalNValue(ApplianceSpecItemKeys.排気ファン_排気風量),
                                                                     oldApp.Spec.GetDecimalNValue(ApplianceSpecItemKeys.排気ファン_静圧)
                );
                var newSpec = ApplianceContainer.GetVAppAutoSelection(vFilterInfo, newMakerCatalog, newGroup, supplyFrequency);

                // 仕様・選定情報が同じ場合は旧機器情報のスペックで置き換える
                newSpec = GetChengeSpec(oldApp, newMakerCatalog, newGroup, newSpec);

                return newSpec;
            }


            /// <summary>
            /// 空調系の機器一括変更で使用する機器スペックなどを自動選定する
            /// </summary>
            internal static ApplianceSpec GetAcApplianceSpec(ApplianceInfo oldApp, ApplianceMakerCatalog newMakerCatalog, ApplianceGroup newGroup, ModelConstants.PowerSupplyFrequencys supplyFrequency)
            {
                ApplianceSpec newSpec = null;
                // Candidate specs for the catalog, group and frequency; with none, the result is
                // null.
                var specs = ApplianceSelectionLogic.GetApplianceSpecs(newMakerCatalog, newGroup, supplyFrequency);

                if (specs.Any())
                {
                    // Ordered by cooling capacity, then heating capacity.
                    specs = specs.OrderBy(app => app.CoolingCapacity).ThenBy(app => app.HeatingCapacity).ToList();

                    // 変更前の空調系統の冷力の値をもとに能力優先選定する
                    if (oldApp.Spec.CoolingCapacity != null || oldApp.Spec.HeatingCapacity != null)
                    {
                        // A missing capacity is passed as 0 so the other one still drives
                        // GetOptimalAppliance; with neither, the first spec in that order is
                        // taken.
                        var acCapacity = new AcCapacity()
                        {
                            Cooling = oldApp.Spec.CoolingCapacity ?? 0,
                            Heating = oldApp.Spec.HeatingCapacity ?? 0,
                        };
                        newSpec = ApplianceSelectionLogic.GetOptimalAppliance(specs, acCapacity, 1);
                    }
                    else
                    {
                        newSpec = specs.FirstOrDefault();
                    }

                    newSpec = GetChengeSpec(oldApp, newMakerCatalog, newGroup, newSpec);
                }

                return newSpec;
            }

            /// <summary>
            /// 系統仕様・室内機機器情報の内の同じ仕様の場合は仕様を置き換える
            /// </summary>
            private static ApplianceSpec GetChengeSpec(ApplianceInfo oldApp, ApplianceMakerCatalog catalog, ApplianceGroup group, ApplianceSpec spec)
            {
                // パネルなどの系統は仕様なし
                if (spec != null)
                {
                    // The current spec object is returned instead of the new one only when catalog
                    // uid, group key and spec key all match and the compared values are equal:
                    // ventilation specs through IsVAppSpecEqual, air-conditioning specs by cooling
                    // and heating capacity.
                    if (oldApp?.SelectionInfo?.MakerCatalog != null
                        && oldApp?.SelectionInfo?.Group != null
                        && oldApp?.Spec != null
                        && oldApp.SelectionInfo?.MakerCatalog?.Uid == catalog.Uid
                        && oldApp.SelectionInfo?.Group?.Key == group.Key
                        && oldApp.Spec?.Key == spec.Key)
                    {
                        if (oldApp.IsVAppliance)
                        {
                            if (ApplianceContainer.IsVAppSpecEqual(oldApp.Spec, spec))
                            {
                                return oldApp.Spec;
                            }
                        }
                        else
                        {
                            if (oldApp.Spec.CoolingCapacity == spec.CoolingCapacity
                                && oldApp.Spec.HeatingCapacity == spec.HeatingCapacity)
                            {
                                return oldApp.Spec;
                            }
                        }
                    }
                }

                // In every other case the newly selected spec, possibly null, is returned.
                return spec;
            }
        }

        /// <summary>
        /// Value of an equipment-type entry: the catalog type key with the category of the row that
        /// built the list.
        /// </summary>
        public class EqTypeInfo
        {
            public EqTypeInfo(string eqTypeKey, EqDataConstants.EqCategoryCodes eqCategoryCode)
            {
                this.EqTypeKey = eqTypeKey;
                this.EqCategoryCode = eqCategoryCode;
            }
            public string EqTypeKey { get; private set; }

            public EqDataConstants.EqCategoryCodes EqCategoryCode { get; private set; }
        }

        /// <summary>
        /// Shared shape of the combo boxes: the items, the selection and Update, which clears the
        /// cached list in the type, catalog and series boxes.
        /// </summary>
        public interface IComboBox<T>
        {
            IList<T> List { get; }

            T SelectedItem { get; set; }

            void Update();
        }
    }
}
