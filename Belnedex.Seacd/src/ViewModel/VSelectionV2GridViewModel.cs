/*
 * Drives a grid for choosing ventilation appliances, one row per ventilation system. The outer
 * view model holds the floor choice, an appliance-type filter, a no-selection-only flag and four
 * column-group flags. The nested VSelectionApplianceGrid turns these into a set of system Uids and
 * builds one VSelectionAppliance row per Uid. Each row reads and writes straight through to the
 * project's VSystem, ApplianceInfo and Spec, so grid edits change the project model directly.
 * VSelectionApplianceGridColumnVisibility and VSelectionApplianceGridCellView answer per-column
 * and per-cell questions from the view model flags and each row's appliance category. Changing the
 * floor or a filter recomputes the Uid set and calls Update, which drops the floor cache and
 * refreshes the grid and the bindings.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.ModelConstants;
using BelnedexFw.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// Holds the filter state that VApplianceGrid reads back through its vm reference. Every filter
    /// setter ends in SetFilter and every column flag setter ends in UpdateColumnDiplay, so the
    /// grid learns of a change only through those two calls and the property reads they cause.
    /// </summary>
    public class VSelectionV2GridViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing values for the IsVAppType* radio properties; one value is current at a time.
        /// While it is すべて, the default set by Initialize, every type-specific IsVAppType* getter
        /// returns false, which IsTargetSystem relies on.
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
            顕熱交換器,
        }

        private enum ShowedColumns
        {
            すべて,
            換気対象室_設置場所,
            設計値_機器仕様,
            外気処理能力_交換効率,
            制御_付属品_備考,
        }

        /// <summary>
        /// Initialize, the DisplayFloorInfos getter and GetVSelectionApplianceRow write this field
        /// directly, so those writes do not trigger Update; only the public setter refreshes the
        /// grid.
        /// </summary>
        private DisplayFloorInfo selectedDisplayFloorInfo;
        private VAppTypes vAppType;
        private bool isNoSelectionOnly;

        /// <summary>
        /// Each of these four flags gates one column group in
        /// VSelectionApplianceGridColumnVisibility.IsVisible; columns 0 to 2 are shown whatever the
        /// flags are.
        /// </summary>
        private bool isShowedVApplianceLocation = true;
        private bool isShowedSelectionApplianceSpec = true;
        private bool isShowedOAEfficiency = true;
        private bool isShowedOther = true;

        /// <summary>
        /// Lazily built floor list, cleared by Update so the next read of DisplayFloorInfos
        /// rebuilds it from the current project.
        /// </summary>
        private IEnumerable<DisplayFloorInfo> displayFloorInfosCash;

        public VSelectionV2GridViewModel()
        {
            // Initialize must run before the grid is created, because the grid constructor calls
            // SetVSystemUids, which reads SelectedDisplayFloorInfo and the type filter through vm;
            // with the order swapped the first row set would be built from unset state.
            this.Initialize();
            this.VApplianceGrid = new VSelectionApplianceGrid(this);
        }

        public IEnumerable<DisplayFloorInfo> DisplayFloorInfos
        {
            get
            {
                // The list is rebuilt only when the cache is null, so within one refresh cycle
                // repeated reads from bindings reuse the same objects.
                if (this.displayFloorInfosCash == null)
                {
                    var roomUids = DisplayFloorInfo.GetVSystemLinkRoomFloorUids(Project.Current);
                    this.displayFloorInfosCash = DisplayFloorInfo.GetDisplayFloorInfos(Project.Current, roomUids);

                    // The previous selection is looked up again in the freshly built list and the
                    // result replaces the field, so the selection stays an entry of the current
                    // list; the field is written directly so that no Update runs from inside this
                    // getter.
                    this.selectedDisplayFloorInfo = DisplayFloorInfo.SearchDisplayFloorInfo(this.displayFloorInfosCash, this.selectedDisplayFloorInfo);
                }

                return this.displayFloorInfosCash;
            }
        }

        public DisplayFloorInfo SelectedDisplayFloorInfo
        {
            get { return this.selectedDisplayFloorInfo; }
            set
            {
                // The comparison is by reference: assigning the same instance again does nothing,
                // while a different instance for the same floor still triggers a full Update.
                if (!object.ReferenceEquals(this.selectedDisplayFloorInfo, value))
                {
                    this.selectedDisplayFloorInfo = value;
                    this.Update();
                }
            }
        }

        public bool IsVAppTypeAll
        {
            get { return this.vAppType == VAppTypes.すべて; }
            // Assigning false is ignored; the radio group changes by setting another of these
            // properties to true. Each true assignment calls SetFilter, even if that type was
            // already current.
            set { if (value) { this.vAppType = VAppTypes.すべて; this.SetFilter(); } }
        }

        public bool IsVAppTypeFS
        {
            get { return this.vAppType == VAppTypes.給気ファン; }
            set { if (value) { this.vAppType = VAppTypes.給気ファン; this.SetFilter(); } }
        }

        public bool IsVAppTypeFE
        {
            get { return this.vAppType == VAppTypes.排気ファン; }
            set { if (value) { this.vAppType = VAppTypes.排気ファン; this.SetFilter(); } }
        }

        public bool IsVAppTypeFSE
        {
            get { return this.vAppType == VAppTypes.給排同時ファン; }
            set { if (value) { this.vAppType = VAppTypes.給排同時ファン; this.SetFilter(); } }
        }

        public bool IsVAppTypeOAU
        {
            get { return this.vAppType == VAppTypes.外気処理機; }
            set { if (value) { this.vAppType = VAppTypes.外気処理機; this.SetFilter(); } }
        }

        public bool IsVAppTypeHEX
        {
            get { return this.vAppType == VAppTypes.全熱交換器; }
            set { if (value) { this.vAppType = VAppTypes.全熱交換器; this.SetFilter(); } }
        }

        public bool IsVAppTypeSHEX
        {
            get { return this.vAppType == VAppTypes.顕熱交換器; }
            set { if (value) { this.vAppType = VAppTypes.顕熱交換器; this.SetFilter(); } }
        }

        public bool IsNoSelectionOnly
        {
            get { return this.isNoSelectionOnly; }
            set { this.isNoSelectionOnly = !this.isNoSelectionOnly; this.SetFilter(); }
        }

        public bool IsShowedVApplianceLocation
        {
            get { return this.isShowedVApplianceLocation; }
            // Column flag setters only raise the column refresh notification; they do not rebuild
            // rows or touch the filter.
            set { this.isShowedVApplianceLocation = value; this.UpdateColumnDiplay(); }
        }

        public bool IsShowedSelectionApplianceSpec
        {
            get { return this.isShowedSelectionApplianceSpec; }
            set { this.isShowedSelectionApplianceSpec = value; this.UpdateColumnDiplay(); }
        }

        public bool IsShowedOAEfficiency
        {
            get { return this.isShowedOAEfficiency; }
            set { this.isShowedOAEfficiency = value; this.UpdateColumnDiplay(); }
        }

        public bool IsShowedOther
        {
            get { return this.isShowedOther; }
            set { this.isShowedOther = !this.isShowedOther; this.UpdateColumnDiplay(); }
        }

        public VSelectionApplianceGrid VApplianceGrid { get; private set; }

        /// <summary>
        /// Fills the Classification spec item from the system's appliance type, but only when it is
        /// blank; an existing value is kept. For example, 給気ファン and 外気処理機 both get the display name
        /// of VSystemAirSectionTypes.給気, while 全熱交換器, 顕熱交換器 and 外気処理機RA get the literal "同時給排".
        /// Types not listed in the switch leave the item blank. The IsDirectInput setter calls this
        /// on a freshly cloned catalog spec.
        /// </summary>
        public static void UpdateSpec(Belnedex.Seacd.Model.VSystem.VAppTypes vAppType, ApplianceSpec applianceSpec)
        {
            var classification = applianceSpec.GetStringValue(ApplianceSpecItemKeys.Classification);

            if (string.IsNullOrWhiteSpace(classification))
            {
                switch (vAppType)
                {
                    case Model.VSystem.VAppTypes.給気ファン:
                    case Model.VSystem.VAppTypes.外気処理機:
                        applianceSpec.SetValue(ApplianceSpecItemKeys.Classification, VSystemAirSectionTypes.給気.DisplayName());
                        break;

                    case Model.VSystem.VAppTypes.排気ファン:
                        applianceSpec.SetValue(ApplianceSpecItemKeys.Classification, VSystemAirSectionTypes.排気.DisplayName());
                        break;

                    case Model.VSystem.VAppTypes.給排同時ファン:
                        applianceSpec.SetValue(ApplianceSpecItemKeys.Classification, VSystemAirSectionTypes.給排気.DisplayName());
                        break;

                    case Model.VSystem.VAppTypes.全熱交換器:
                    case Model.VSystem.VAppTypes.顕熱交換器:
                    case Model.VSystem.VAppTypes.外気処理機RA:
                        applianceSpec.SetValue(ApplianceSpecItemKeys.Classification, "同時給排");
                        break;
                }
            }
        }

        /// <summary>
        /// Full refresh: drops the floor cache, lets the grid update itself, then resets the
        /// bindings so the view reads DisplayFloorInfos and the rows again.
        /// </summary>
        public override void Update()
        {
            this.displayFloorInfosCash = null;
            VApplianceGrid.Update();
            this.OnBindReset();
        }

        public void Initialize()
        {
            // Reading DisplayFloorInfos here fills the cache, and the first entry becomes the
            // selection; it is null for an empty list, in which case SetVSystemUids produces no
            // rows. All fields are set directly, so no SetFilter or Update runs during
            // construction.
            this.selectedDisplayFloorInfo = this.DisplayFloorInfos.FirstOrDefault();
            this.vAppType = VAppTypes.すべて;
            this.isNoSelectionOnly = false;

            this.isShowedVApplianceLocation = true;
            this.isShowedSelectionApplianceSpec = true;
            this.isShowedOAEfficiency = true;
            this.isShowedOther = true;
        }

        /// <summary>
        /// Recomputes the Uid set from the current filter fields first, then runs Update so the
        /// rows are rebuilt from that set.
        /// </summary>
        public void SetFilter()
        {
            VApplianceGrid.SetVSystemUids();
            Update();
        }

        /// <summary>
        /// Opens the selection dialog for the active row. The row's system, linked room names,
        /// ApplianceInfo and resolved selection info are packed into a VApplianceInfo, and the main
        /// view bindings are reset afterwards whatever the dialog returns.
        /// </summary>
        public void VSelectionViewExecute()
        {
            var vSelectionAppliance = this.VApplianceGrid.GetRowItem(VApplianceGrid.ActiveRow);
            ApplianceSelectionInfo selectionInfo = null;
            // A row without an appliance passes a null selection info to the dialog.
            if (vSelectionAppliance.ApplianceInfo != null)
            {
                selectionInfo = Project.Current.ApplianceContainer.SelectionInfos.TryItem(vSelectionAppliance.ApplianceInfo.SelectionInfoUid);
            }
            VSelectionViewModel.VApplianceInfo vApplianceInfo = new VSelectionViewModel.VApplianceInfo(vSelectionAppliance.VSystem, vSelectionAppliance.VSystemLinkRoomName, vSelectionAppliance.ApplianceInfo, selectionInfo);

            // When the dialog returns true, the next row rebuild keeps the current Uid set instead
            // of re-filtering. With IsNoSelectionOnly on, IsTargetSystem would otherwise drop the
            // row that has just received an appliance.
            if (ViewCommands.ShowVSelectionDialogView(vApplianceInfo))
            {
                VApplianceGrid.IsFilterKeep = true;
            }

            WorkViewLogic.ResetMainViewBind();
        }

        /// <summary>
        /// Enabled only for a single selected row, or none, whose active row already has an
        /// ApplianceInfo; selecting two or more rows disables it at once.
        /// </summary>
        public bool AddUserVApplianceCanExecuted()
        {
            if (VApplianceGrid.SelectedRows.Count > 1)
            {
                return false;
            }
            var vSelectionAppliance = this.VApplianceGrid.GetRowItem(VApplianceGrid.ActiveRow);
            return vSelectionAppliance?.ApplianceInfo != null;
        }

        /// <summary>
        /// Offers to register the active row's selected appliance as a user appliance. Nothing
        /// happens when the row has no ApplianceInfo or that info has no SelectionInfo.
        /// </summary>
        public void AddUserVApplianceViewExecute()
        {
            var vSelectionAppliance = this.VApplianceGrid.GetRowItem(VApplianceGrid.ActiveRow);
            var applianceInfo = vSelectionAppliance.ApplianceInfo;
            if (applianceInfo?.SelectionInfo != null)
            {
                var selectionInfo = vSelectionAppliance.ApplianceInfo.SelectionInfo;

                // Blank catalog type key and name are replaced with "－" on the selection info
                // itself before the duplicate check and the dialog, so the change stays on the
                // project's selection info even if the user answers No.
                if (string.IsNullOrWhiteSpace(selectionInfo.CatalogEqTypeKey))
                {
                    selectionInfo.CatalogEqTypeKey = "－";
                }
                if (string.IsNullOrWhiteSpace(selectionInfo.CatalogEqTypeName))
                {
                    selectionInfo.CatalogEqTypeName= "－";
                }

                ApplianceMakerCatalog catalog = null;
                var maker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == selectionInfo.MakerUid);
                if (maker != null)
                {
                    catalog = maker.Catalogs.FirstOrDefault(item => item.Uid == selectionInfo.Group.CatalogUid);
                }

                // A true result lets registration proceed after a Yes/No confirmation; a false
                // result only shows the message that a same-named appliance is already registered.
                if (UserEqTools.CheckDuplication(MasterData.Current.EqData, applianceInfo))
                {
                    var result = ShowMessage("選択した機器をユーザー機器として登録します。", "換気機器選定", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Asterisk);
                    if (result == System.Windows.MessageBoxResult.Yes)
                    {
                        // The specs are gathered only after the user confirms, and they are passed
                        // with the ApplianceInfo to the user-appliance dialog.
                        var specs = UserEqTools.GetApplianceSpecs(MasterData.Current.EqData, applianceInfo);

                        MasterDataCommands.ShowUserVApplianceDialogView(applianceInfo, specs);
                    }
                }
                else
                {
                    ShowMessage("既に同じ名称の機器が登録されているため追加できません。", "換気機器選定", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Maps an error entry to a grid row index. The error's Source must be a VSystem, otherwise
        /// the cast throws InvalidCastException.
        /// </summary>
        public int GetVSelectionApplianceRow(ErrorInfo errorInfo)
        {
            var sheetUid = errorInfo.SheetUid;
            var vSystem = (VSystem)errorInfo.Source;

            var vSelectionAppliance = this.VApplianceGrid.RowItems.FirstOrDefault(item => item.VSystem.Uid == vSystem.Uid);
            // If the system is hidden by the current filters, the floor, the no-selection flag and
            // the type are reset to their widest values. The two fields are set directly and the
            // IsVAppTypeAll setter comes last, because its SetFilter call recomputes the Uid set
            // from all three, and the row is then searched for again.
            if (vSelectionAppliance == null)
            {
                this.selectedDisplayFloorInfo = this.DisplayFloorInfos.FirstOrDefault();
                this.isNoSelectionOnly = false;
                this.IsVAppTypeAll = true;

                vSelectionAppliance = this.VApplianceGrid.RowItems.FirstOrDefault(item => item.VSystem.Uid == vSystem.Uid);
            }

            // IndexOf returns -1 when the system is still not among the rows, for example when it
            // belongs to no floor entry and no filter can show it.
            return this.VApplianceGrid.RowItems.IndexOf(vSelectionAppliance);
        }

        /// <summary>
        /// Routes the message box through Messenger so the view shows it; the user's answer is
        /// returned to the caller.
        /// </summary>
        private System.Windows.MessageBoxResult ShowMessage(string message, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon)
        {
            return Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        /// <summary>
        /// OK-only variant with the exclamation icon, used for the validation messages from the
        /// grid; the result is discarded.
        /// </summary>
        private void ShowMessage(string message, string caption)
        {
            Messenger.Send(new MessengerMessage(message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation));
        }

        /// <summary>
        /// Raises PropertyChanged with the AbstractGridBase.UpdateGridColumn key; the grid then
        /// asks GetColumnsIsVisible again for each column.
        /// </summary>
        public void UpdateColumnDiplay()
        {
            OnPropertyChanged(AbstractGridBase.UpdateGridColumn);
        }

        /// <summary>
        /// Row source for the appliance grid. VSystemUids decides which systems appear, RowItems
        /// builds one VSelectionAppliance per Uid on demand, and the methods below handle clearing,
        /// pasting, validation and combo box lists for those rows.
        /// </summary>
        public class VSelectionApplianceGrid : AbstractGrid<VSelectionAppliance>
        {
            private readonly VSelectionV2GridViewModel vm;
            private readonly IColumnVisibility columnVisivility;
            /// <summary>
            /// Cache of the installation-location choices, shared by every row built from it;
            /// GetApplianceLocationList resets it.
            /// </summary>
            private IList<ApplianceLocation> applianceLocationList;

            public VSelectionApplianceGrid(VSelectionV2GridViewModel vm)
            {
                this.vm = vm;

                // Fills VSystemUids before anything reads RowItems, which enumerates that set.
                this.SetVSystemUids();

                this.CellView = new VSelectionApplianceGridCellView(this);
                this.columnVisivility = new VSelectionApplianceGridColumnVisibility(vm);
            }

            public HashSet<Guid> VSystemUids { get; set; }

            /// <summary>
            /// One-shot flag: RowItems consumes and clears it on the next rebuild, so it affects
            /// exactly one rebuild.
            /// </summary>
            public bool IsFilterKeep { get; set; }

            /// <summary>
            /// Builds the row list lazily when it is null. Unless IsFilterKeep is set, the Uid set
            /// is recomputed first, so a rebuild reflects project changes such as a system gaining
            /// an appliance.
            /// </summary>
            public override IList<VSelectionAppliance> RowItems
            {
                get
                {
                    if (this.rowItemList == null)
                    {
                        this.rowItemList = new List<VSelectionAppliance>();

                        // The kept set is the one computed before the dialog ran, so rows that no
                        // longer match the filter stay listed until the next ordinary rebuild.
                        if (this.IsFilterKeep)
                        {
                            this.IsFilterKeep = false;
                        }
                        else
                        {
                            this.SetVSystemUids();
                        }

                        foreach (var uid in VSystemUids)
                        {
                            // Every row gets the same location list instance; its
                            // VApplianceLocation setter resolves text against that list.
                            var vSelectionAppliance = new VSelectionAppliance(uid, this.ApplianceLocationList);

                            this.rowItemList.Add(vSelectionAppliance);
                        }
                    }

                    return this.rowItemList;
                }
            }

            /// <summary>
            /// Builds the location choices in a fixed order. An empty entry comes first, then for
            /// each floor an optional floor-level entry followed by one entry per room on that
            /// floor.
            /// </summary>
            private IList<ApplianceLocation> ApplianceLocationList
            {
                get
                {
                    if (this.applianceLocationList == null)
                    {
                        this.applianceLocationList = new List<ApplianceLocation>();

                        var floorList = Project.Current.FloorContainer.Items.ToList();
                        // With the IsViewVDiagramFromUpperFloor setting on, floors are listed in
                        // reverse container order; the default is false.
                        if (Belnedex.Seacd.Model.AppConfig.Current.GetValue("IsViewVDiagramFromUpperFloor", false))
                        {
                            floorList.Reverse();
                        }

                        // The entry with neither floor nor room is the blank choice; the
                        // VApplianceLocation setter clears both installation Uids when the text
                        // matches nothing, so that entry never sets a location.
                        this.applianceLocationList.Add(new ApplianceLocation(null, null));
                        foreach (var floor in floorList)
                        {
                            // Only 塔屋階 and 屋上 floors get an entry of their own; on other floors
                            // only the individual rooms can be chosen.
                            if (floor.FloorType == FloorTypes.塔屋階 || floor.FloorType == FloorTypes.屋上)
                            {
                                this.applianceLocationList.Add(new ApplianceLocation(floor, null));
                            }
                            foreach (var room in floor.Rooms)
                            {
                                this.applianceLocationList.Add(new ApplianceLocation(null, room));
                            }
                        }
                    }

                    return this.applianceLocationList;
                }
            }

            /// <summary>
            /// Returns a new list on each read, in the order of SelectedRows, by looking up each
            /// selected index through GetRowItem.
            /// </summary>
            public List<VSelectionAppliance> SelectedRowItemList
            {
                get
                {
                    var rowItemList = new List<VSelectionAppliance>();
                    foreach (var rowIndex in this.SelectedRows)
                    {
                        rowItemList.Add(this.GetRowItem(rowIndex));
                    }

                    return rowItemList;
                }
            }

            /// <summary>
            /// Recomputes the set of system Uids to show from the selected floor entry and the type
            /// filters, and replaces VSystemUids with it.
            /// </summary>
            public void SetVSystemUids()
            {
                var vSystemUids = new HashSet<Guid>();

                // With no floor entry selected, the set stays empty and the grid shows no rows.
                if (vm.SelectedDisplayFloorInfo != null)
                {
                    var vc = Project.Current.VContainer;
                    var vSystems = new List<VSystem>();

                    var roomList = Project.Current.RoomContainer.Items.ToList();
                    // A floor entry that is neither IsAll nor IsAffiliation-less narrows the rooms
                    // to that floor; with IsAll and IsAffiliation set, rooms on all floors are
                    // used.
                    if (!vm.SelectedDisplayFloorInfo.IsAll && vm.SelectedDisplayFloorInfo.IsAffiliation)
                    {
                        roomList = roomList.Where(item => item.FloorUid.Equals(vm.SelectedDisplayFloorInfo.FloorUid)).ToList();
                    }

                    if (vm.SelectedDisplayFloorInfo.IsAffiliation)
                    {
                        foreach (var room in roomList)
                        {
                            // For each room, its design rooms are taken in Index order and each
                            // one's linked system is added to the candidate list.
                            var designRooms = vc.DesignRooms.Where(item => item.RoomUid == room.Uid).OrderBy(item => item.Index);
                            foreach (var designRoom in designRooms)
                            {
                                // Design rooms with no system Uid, or with a Uid that no longer
                                // resolves in Systems, are skipped.
                                if (designRoom.VSystemUid != null)
                                {
                                    var system = vc.Systems.TryItem(designRoom.VSystemUid.Value);
                                    if (system != null)
                                    {
                                        vSystems.Add(system);
                                    }
                                }
                            }
                        }
                    }

                    // Systems with no target room are added for the IsAll entry and for an entry
                    // that is not IsAffiliation. For example, IsAffiliation true with IsAll false
                    // gives only that floor's room-linked systems; IsAffiliation false gives only
                    // the unassigned ones.
                    if (vm.SelectedDisplayFloorInfo.IsAll || !vm.SelectedDisplayFloorInfo.IsAffiliation)
                    {
                        foreach (var system in Project.Current.VContainer.Systems.Where(item => item.TargetRoomUid == null))
                        {
                            vSystems.Add(system);
                        }
                    }

                    // A system reached from several design rooms appears several times in
                    // vSystems; the HashSet keeps one Uid, so it gets one row.
                    foreach (var vSystem in vSystems)
                    {
                        if (this.IsTargetSystem(vSystem))
                        {
                            vSystemUids.Add(vSystem.Uid);
                        }
                    }
                }

                // The set is replaced, not cleared in place, so a row list built from the previous
                // set keeps its rows until it is rebuilt.
                this.VSystemUids = vSystemUids;
            }

            /// <summary>
            /// Decides whether one system passes the type filter and the no-selection-only filter.
            /// The appliance is looked up by system Uid; a system counts as unselected when no
            /// ApplianceInfo points to it.
            /// </summary>
            private bool IsTargetSystem(VSystem vSystem)
            {
                var app = Project.Current.ApplianceContainer.AppInfos.FirstOrDefault(item => item.VSystemUid == vSystem.Uid);

                // Under すべて, the result is true unless IsNoSelectionOnly is on and the system has
                // an appliance. That case falls through to the switch, where every type-specific
                // getter is false, so it returns false.
                if (vm.IsVAppTypeAll)
                {
                    if (!vm.IsNoSelectionOnly || app == null)
                    {
                        return true;
                    }
                }

                // Maps the system's appliance type to the matching radio getter. A type not
                // listed, or a system whose type differs from the selected filter, leaves
                // isAppType false.
                var isAppType = false;
                switch (vSystem.AppType)
                {
                    case Model.VSystem.VAppTypes.給気ファン:
                        isAppType = vm.IsVAppTypeFS;
                        break;

                    case Model.VSystem.VAppTypes.排気ファン:
                        isAppType = vm.IsVAppTypeFE;
                        break;

                    case Model.VSystem.VAppTypes.給排同時ファン:
                        isAppType = vm.IsVAppTypeFSE;
                        break;

                    // Both outdoor-air types are shown under the single 外気処理機 filter.
                    case Model.VSystem.VAppTypes.外気処理機:
                    case Model.VSystem.VAppTypes.外気処理機RA:
                        isAppType = vm.IsVAppTypeOAU;
                        break;

                    case Model.VSystem.VAppTypes.全熱交換器:
                        isAppType = vm.IsVAppTypeHEX;
                        break;

                    case Model.VSystem.VAppTypes.顕熱交換器:
                        isAppType = vm.IsVAppTypeSHEX;
                        break;
                }

                // Example: filter 排気ファン with IsNoSelectionOnly on. An exhaust-fan system without
                // an appliance passes, the same system with an appliance fails, and a supply-fan
                // system fails on type.
                return isAppType && (!vm.IsNoSelectionOnly || app == null);
            }

            /// <summary>
            /// True as soon as any selected row has an ApplianceInfo; rows without one, or missing
            /// rows, are skipped.
            /// </summary>
            public bool CanClearAppliance()
            {
                foreach (var rowIndex in this.SelectedRows)
                {
                    var vSelectionAppliance = this.GetRowItem(rowIndex);

                    if (vSelectionAppliance?.ApplianceInfo != null)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// For each selected row, removes its ApplianceInfo from the project and then any
            /// PqCurve for its system. The curve is removed even when the row had no appliance, and
            /// the method returns true in every case.
            /// </summary>
            public bool ClearAppliance()
            {
                foreach (var rowIndex in this.SelectedRows)
                {
                    var vSelectionAppliance = this.GetRowItem(rowIndex);

                    if (vSelectionAppliance?.ApplianceInfo != null)
                    {
                        Project.Current.ApplianceContainer.AppInfos.Remove(vSelectionAppliance.ApplianceInfo);
                    }
                    var vPqCurve = Project.Current.VContainer.PqCurves.FirstOrDefault(item => item.SystemUid == vSelectionAppliance.VSystem.Uid);
                    if (vPqCurve != null)
                    {
                        Project.Current.VContainer.PqCurves.Remove(vPqCurve);
                    }

                }

                return true;
            }

            /// <summary>
            /// Copies editable values from a copied row onto the row at the given index, field by
            /// field, through the row's property setters so each value lands in the target's own
            /// VSystem or Spec. A missing target row is ignored.
            /// </summary>
            public void PasteRow(int row, VSelectionAppliance copyVSelectionAppliance)
            {
                var pasteVSelectionAppliance = this.GetRowItem(row);

                if (pasteVSelectionAppliance != null)
                {
                    // Machine number and installation location belong to the VSystem, so they are
                    // copied even when the target has no appliance.
                    pasteVSelectionAppliance.MachineNumber = copyVSelectionAppliance.MachineNumber;
                    pasteVSelectionAppliance.VApplianceLocation = copyVSelectionAppliance.VApplianceLocation;
                    // Design static pressure is copied only when the target system takes it as
                    // input, matching the lock that IsLocked applies to that column.
                    if (pasteVSelectionAppliance.VSystem.IsDesigningStaticPressureInput)
                    {
                        pasteVSelectionAppliance.DesigningStaticPressureResult = copyVSelectionAppliance.DesigningStaticPressureResult;
                    }

                    // Appliance values are pasted only onto rows that already have an
                    // ApplianceInfo; the Spec-backed setters would ignore them otherwise.
                    if (pasteVSelectionAppliance.ApplianceInfo != null)
                    {
                        // The direct-input flag is written before it is read back. For maker data,
                        // writing false can replace the row's ApplianceInfo with a catalog-based
                        // one, and a target with non-maker selection reads as direct input
                        // whatever was copied.
                        pasteVSelectionAppliance.IsDirectInput = copyVSelectionAppliance.IsDirectInput;
                        if (pasteVSelectionAppliance.IsDirectInput)
                        {
                            pasteVSelectionAppliance.Classification = copyVSelectionAppliance.Classification;
                            pasteVSelectionAppliance.Model = copyVSelectionAppliance.Model;
                            pasteVSelectionAppliance.ModelNumber = copyVSelectionAppliance.ModelNumber;
                            pasteVSelectionAppliance.FanNumber = copyVSelectionAppliance.FanNumber;
                            pasteVSelectionAppliance.Notch = copyVSelectionAppliance.Notch;
                            pasteVSelectionAppliance.MachineCount = copyVSelectionAppliance.MachineCount;
                            // Supply-side and exhaust-side values are copied only for the sides
                            // that the target system has; a system with both gets both sets.
                            if (pasteVSelectionAppliance.VSystem.IsSupply)
                            {
                                pasteVSelectionAppliance.SupplyAirVolume = copyVSelectionAppliance.SupplyAirVolume;
                                pasteVSelectionAppliance.SupplyStaticPressureResult = copyVSelectionAppliance.SupplyStaticPressureResult;
                                pasteVSelectionAppliance.SupplyMotorOutput = copyVSelectionAppliance.SupplyMotorOutput;
                            }
                            if (pasteVSelectionAppliance.VSystem.IsExhaust)
                            {
                                pasteVSelectionAppliance.ExhaustAirVolume = copyVSelectionAppliance.ExhaustAirVolume;
                                pasteVSelectionAppliance.ExhaustStaticPressureResult = copyVSelectionAppliance.ExhaustStaticPressureResult;
                                pasteVSelectionAppliance.ExhaustMotorOutput = copyVSelectionAppliance.ExhaustMotorOutput;
                            }
                            pasteVSelectionAppliance.PowerConsumptionFan = copyVSelectionAppliance.PowerConsumptionFan;
                            pasteVSelectionAppliance.Phase = copyVSelectionAppliance.Phase;
                            pasteVSelectionAppliance.Voltage = copyVSelectionAppliance.Voltage;
                            // The capacity and efficiency pairs are copied only when the target's
                            // own equipment category supports them; the checks use the target's
                            // category, not the source's.
                            if (ApplianceGroup.IsOutdoorAirTreatment(pasteVSelectionAppliance.SelectionInfo.Group.EqCategoryCode))
                            {
                                pasteVSelectionAppliance.CoolingCapacity = copyVSelectionAppliance.CoolingCapacity;
                                pasteVSelectionAppliance.HeatingCapacity = copyVSelectionAppliance.HeatingCapacity;
                            }
                            if (ApplianceGroup.HasTotalHeatExchangeFunction(pasteVSelectionAppliance.SelectionInfo.Group.EqCategoryCode))
                            {
                                pasteVSelectionAppliance.CoolingEnthalpyExchangeEfficiency = copyVSelectionAppliance.CoolingEnthalpyExchangeEfficiency;
                                pasteVSelectionAppliance.HeatingEnthalpyExchangeEfficiency = copyVSelectionAppliance.HeatingEnthalpyExchangeEfficiency;
                            }
                            if (ApplianceGroup.HasHeatExchangeFunction(pasteVSelectionAppliance.SelectionInfo.Group.EqCategoryCode))
                            {
                                pasteVSelectionAppliance.CoolingTemperatureExchangeEfficiency = copyVSelectionAppliance.CoolingTemperatureExchangeEfficiency;
                                pasteVSelectionAppliance.HeatingTemperatureExchangeEfficiency = copyVSelectionAppliance.HeatingTemperatureExchangeEfficiency;
                            }
                        }

                        // Control, accessory and remark values are copied whenever the target has
                        // an appliance, whether or not it is in direct input.
                        pasteVSelectionAppliance.IsHighEfficiencyElectricMotor = copyVSelectionAppliance.IsHighEfficiencyElectricMotor;
                        pasteVSelectionAppliance.IsInverter = copyVSelectionAppliance.IsInverter;
                        pasteVSelectionAppliance.IsControlAirVolumeConcentration = copyVSelectionAppliance.IsControlAirVolumeConcentration;
                        pasteVSelectionAppliance.IsControlAirVolumeTemperature = copyVSelectionAppliance.IsControlAirVolumeTemperature;
                        pasteVSelectionAppliance.IsVentilate24Hour = copyVSelectionAppliance.IsVentilate24Hour;
                        pasteVSelectionAppliance.IsEmergencyPowerSupply = copyVSelectionAppliance.IsEmergencyPowerSupply;
                        pasteVSelectionAppliance.StartingMethod = copyVSelectionAppliance.StartingMethod;
                        pasteVSelectionAppliance.InstallationMethod = copyVSelectionAppliance.InstallationMethod;
                        pasteVSelectionAppliance.VibrationIsolation = copyVSelectionAppliance.VibrationIsolation;
                        pasteVSelectionAppliance.Filter = copyVSelectionAppliance.Filter;
                        pasteVSelectionAppliance.Linkage = copyVSelectionAppliance.Linkage;
                        pasteVSelectionAppliance.Remark = copyVSelectionAppliance.Remark;
                    }
                }
            }

            /// <summary>
            /// Makes the target system's appliance selection match the source's: the selection
            /// reference, auto-selection target, an independent copy of the spec and an independent
            /// copy of the source's PQ curve.
            /// </summary>
            public void PasteAppliance(VSelectionAppliance copyVSelectionAppliance, VSelectionAppliance pasteVSelectionAppliance)
            {
                var vPqCurves = Project.Current.VContainer.PqCurves;

                // The target's existing curve is removed first, so after the paste it has either
                // the source's curve copy or none.
                var pastePqCurve = vPqCurves.FirstOrDefault(item => item.SystemUid == pasteVSelectionAppliance.VSystem.Uid);
                if (pastePqCurve != null)
                {
                    vPqCurves.Remove(pastePqCurve);
                }

                var pasteApplianceInfo = pasteVSelectionAppliance.ApplianceInfo;

                // When the source has no appliance, the target's appliance is removed and the
                // row's ApplianceInfo is cleared, so the target ends up with no selection.
                if (copyVSelectionAppliance.ApplianceInfo == null)
                {
                    if (pasteApplianceInfo != null)
                    {
                        Project.Current.ApplianceContainer.RemoveAppInfo(pasteApplianceInfo.Uid);
                        pasteVSelectionAppliance.ApplianceInfo = null;
                    }
                    return;
                }

                // A target without an appliance gets a new ApplianceInfo numbered after its system
                // and registered in the container before the fields below are filled in.
                if (pasteApplianceInfo == null)
                {
                    pasteApplianceInfo = new ApplianceInfo()
                    {
                        Number = pasteVSelectionAppliance.VSystem.AppNumber,
                        VSystemUid = pasteVSelectionAppliance.VSystem.Uid,
                    };
                    Project.Current.ApplianceContainer.AddApplianceInfos(pasteApplianceInfo);
                }

                // The source's selection info is added only if no entry with its Uid exists; the
                // same object is shared, not cloned.
                if (!Project.Current.ApplianceContainer.SelectionInfos.Any(item => item.Uid == copyVSelectionAppliance.SelectionInfo.Uid))
                {
                    Project.Current.ApplianceContainer.AddSelectionInfo(copyVSelectionAppliance.SelectionInfo);
                }

                pasteApplianceInfo.SelectionInfoUid = copyVSelectionAppliance.ApplianceInfo.SelectionInfoUid;

                pasteApplianceInfo.AutoSelectionTarget = copyVSelectionAppliance.ApplianceInfo.AutoSelectionTarget;
                // Count is copied only when the target's info now reads as direct input, which is
                // checked after AutoSelectionTarget was copied above.
                if (pasteApplianceInfo.IsDirectInput)
                {
                    pasteApplianceInfo.Count = copyVSelectionAppliance.MachineCount;
                }

                // The deep clone runs between PauseRecord and ResumeRecord, and the clone is
                // assigned to the target after ResumeRecord, so the assignment itself lies outside
                // the paused span.
                Project.PauseRecord();
                var pasteApplianceSpec = copyVSelectionAppliance.ApplianceInfo.Spec.DeepClone();
                Project.ResumeRecord();
                pasteApplianceInfo.Spec = pasteApplianceSpec;

                // The copied curve gets a fresh Uid and is pointed at the target system before it
                // is added, so the source's curve is left unchanged.
                var copyPqCurve = vPqCurves.FirstOrDefault(item => item.SystemUid == copyVSelectionAppliance.VSystem.Uid);
                if (copyPqCurve != null)
                {
                    Project.PauseRecord();
                    var newPqCurve = copyPqCurve.DeepClone();
                    newPqCurve.Uid = Guid.NewGuid();
                    newPqCurve.SystemUid = pasteVSelectionAppliance.VSystem.Uid;
                    Project.ResumeRecord();

                    vPqCurves.Add(newPqCurve);
                }
            }

            public bool GetColumnsIsVisible(int col)
            {
                // Delegates to the column visibility object built from the view model, so the
                // answer follows the four IsShowed* flags at the moment of the call.
                return this.columnVisivility.IsVisible(col);
            }

            public bool GetCellTypeIsChanged(int row, int col)
            {
                var vSelectionAppliance = this.GetRowItem(row);

                if (col == (int)VSelectionAppCols.選定 && vSelectionAppliance.DataType != VSelectionAppliance.DataTypes.室 && vSelectionAppliance.DataType != VSelectionAppliance.DataTypes.換気機器)
                {
                    return true;
                }

                // 直接入力の場合は枠線を表示する必要があるため、CellTypeにされてしまうのではなく、TextIsValueVisibleに対応したCheckBoxになるようにする
                if (col == (int)VSelectionAppCols.直接入力 && vSelectionAppliance.DataType != VSelectionAppliance.DataTypes.換気機器)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Indexes rowItemList directly rather than through RowItems, so the row list must
            /// already be built and the row index must be in range.
            /// </summary>
            public SolidColorBrush GetBackMachineNumberground(int row)
            {
                return this.rowItemList[row].MachineNumberBackground;
            }

            public IList<ApplianceLocation> GetApplianceLocationList()
            {
                // Clearing the cache makes the rebuild pick up floors and rooms added since the
                // last read, and it also changes the floor order if the reverse setting changed.
                this.applianceLocationList = null;
                return this.ApplianceLocationList;
            }

            /// <summary>
            /// Returns the configured starting-method texts from the spec item collection, or an
            /// empty list if none are defined, with the row's current value placed first when it is
            /// not blank. The list is a copy, so inserting into it leaves the collection unchanged.
            /// </summary>
            public IList<string> GetStartingMethodList(int row)
            {
                var list = ApplianceSpecItemCollection.Current[ApplianceSpecItemKeys.StartingMethod].InputTextList?.ToList() ?? new List<string>();

                var rowItem = this.GetRowItem(row);
                if (rowItem != null)
                {
                    var startingMethodText = rowItem.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.StartingMethod);
                    if (!string.IsNullOrWhiteSpace(startingMethodText))
                    {
                        list.Insert(0, startingMethodText);
                    }
                }

                return list;
            }

            /// <summary>
            /// Builds combo box choices for a spec item: the configured texts, plus the value from
            /// the matching catalog spec inserted first when it is not blank and not already
            /// present.
            /// </summary>
            public IList<string> GetSpecItemList(ApplianceSpecItemKeys specItemKey, int row)
            {
                var itemList = ApplianceSpecItemCollection.Current[specItemKey].InputTextList?.ToList() ?? new List<string>();

                var rowItem = this.GetRowItem(row);
                if (rowItem != null)
                {
                    if (rowItem.ApplianceInfo?.SelectionInfo?.MakerCatalog?.Entity != null)
                    {
                        // VOldApplianceVisible defaults to true. When it is false, the catalog
                        // value is offered only if the row's maker catalog is the latest one.
                        var isLegacyEquipment = Model.AppConfig.Current.GetValue("VOldApplianceVisible", true);
                        if (isLegacyEquipment || !isLegacyEquipment && rowItem.ApplianceInfo.SelectionInfo.MakerCatalog.IsLatest)
                        {
                            // The catalog spec must have the same key as the row's spec and must
                            // support the building's power supply frequency; otherwise no extra
                            // choice is added.
                            var applianceSpec = rowItem.SelectionInfo.MakerCatalog.Entity.ApplianceSpecs.FirstOrDefault(item => item.Key == rowItem.ApplianceInfo.Spec.Key && ApplianceContainer.ContainsPowerSupply(item, Project.Current.BuildingInfo.PowerSupplyFrequency));
                            var inputText = applianceSpec?.GetStringValue(specItemKey);
                            if (!string.IsNullOrWhiteSpace(inputText) && !itemList.Contains(inputText))
                            {
                                itemList.Insert(0, inputText);
                            }
                        }
                    }
                }
                return itemList;
            }

            /// <summary>
            /// Validates an edit before it is written. Only the machine number column on rows
            /// linked to a room is checked; every other cell, and a missing row, is accepted.
            /// </summary>
            public override bool CanSetItemValue(int row, int col, object value)
            {
                var rowItem = this.GetRowItem(row);
                if (rowItem == null)
                {
                    return true;
                }

                var roomUid = rowItem.Room?.Uid;
                if (roomUid != null)
                {
                    if (col == (int)VSelectionAppCols.機器番号)
                    {
                        // Rejects the number when another row has a different system with the same
                        // target room, the same appliance type and the same number string. For
                        // example, two 排気ファン systems for one room cannot both be set to the same
                        // machine number, while a 給気ファン for that room may use it.
                        if (rowItemList.Count(item => item.VSystem.Uid != rowItem.VSystem.Uid && item.VSystem.TargetRoomUid == rowItem.VSystem.TargetRoomUid && item.VSystem.AppType == rowItem.VSystem.AppType && item.VSystem.AppNumber == ConvertUtilities.ConvertToString(value)) > 0)
                        {
                            vm.ShowMessage("室に対して同じ機器番号が設定できません。", "換気機器選定");
                            return false;
                        }
                    }
                }

                return true;
            }

            public override bool CanClearItemValue(int row, int col)
            {
                // Column 0, the machine number, cannot be cleared; every other column can.
                if(col == 0)
                {
                    return false;
                }
                return true;
            }

            public void ShowAppNumberError()
            {
                // Shows the duplicate machine number message for rooms targeted by ventilation;
                // the check that leads to it is done by the caller.
                vm.ShowMessage("換気対象室に対して同じ機器番号が設定できません。", "換気機器選定");
            }

            /// <summary>
            /// Moves the active column to the nearest visible column at or to its left when the
            /// current one has been hidden. Example: the active column is 25 with the OA efficiency
            /// group (23 to 28) hidden and the spec group shown; the scan checks 25, 24 and 23 and
            /// stops at 22. Columns 0 to 2 are always visible, so the scan stops by column 2 at the
            /// latest.
            /// </summary>
            public void MoveCursor()
            {
                var col = this.ActiveColumn;

                if (this.GetColumnsIsVisible(col))
                {
                    return;
                }

                for (int i = col; i >= 0; i--)
                {
                    if (this.GetColumnsIsVisible(i))
                    {
                        col = i;
                        break;
                    }
                }

                this.ActiveColumn = col;
            }

            public override void Redraw()
            {
                // After the base redraw, the view model's bindings are reset so bound controls
                // outside the grid read the new values too; RedrawRow does the same.
                base.Redraw();
                this.vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                base.RedrawRow();
                this.vm.OnBindReset();
            }

            /// <summary>
            /// Maps each column index to the row property it binds and, for numbers, a .NET custom
            /// format string. For example, "###,###,##0" shows 1234567 as 1,234,567, "###,##0.000"
            /// shows 0.75 as 0.750, and "##0.0" shows 65 as 65.0.
            /// </summary>
            protected override void InitDic()
            {
                var dic = this.GridColInfo.Dictionary;
                var setType = typeof(VSelectionAppliance);

                dic.Add((int)VSelectionAppCols.機器番号, new GridValueColInfo(nameof(VSelectionAppliance.MachineNumber), setType));

                dic.Add((int)VSelectionAppCols.設計風量, new GridValueColInfo(nameof(VSelectionAppliance.DesigningAirVolume), setType, "###,###,##0"));
                dic.Add((int)VSelectionAppCols.設計静圧, new GridValueColInfo(nameof(VSelectionAppliance.DesigningStaticPressureResult), setType, "#,##0"));
                dic.Add((int)VSelectionAppCols.換気対象室, new GridValueColInfo(nameof(VSelectionAppliance.VSystemLinkRoomName), setType));
                dic.Add((int)VSelectionAppCols.設置場所, new GridValueColInfo(nameof(VSelectionAppliance.VApplianceLocation), setType));

                dic.Add((int)VSelectionAppCols.選定, new GridValueColInfo(nameof(VSelectionAppliance.SelectionButton), setType));
                dic.Add((int)VSelectionAppCols.直接入力, new GridValueColInfo(nameof(VSelectionAppliance.IsDirectInput), setType));
                dic.Add((int)VSelectionAppCols.メーカー, new GridValueColInfo(nameof(VSelectionAppliance.MakerTitle), setType));
                dic.Add((int)VSelectionAppCols.区分, new GridValueColInfo(nameof(VSelectionAppliance.Classification), setType));
                dic.Add((int)VSelectionAppCols.品名, new GridValueColInfo(nameof(VSelectionAppliance.Model), setType));
                dic.Add((int)VSelectionAppCols.参考型番, new GridValueColInfo(nameof(VSelectionAppliance.ModelNumber), setType));
                dic.Add((int)VSelectionAppCols.番手, new GridValueColInfo(nameof(VSelectionAppliance.FanNumber), setType));
                dic.Add((int)VSelectionAppCols.ノッチ, new GridValueColInfo(nameof(VSelectionAppliance.Notch), setType));
                dic.Add((int)VSelectionAppCols.台数, new GridValueColInfo(nameof(VSelectionAppliance.MachineCount), setType, "#0"));
                dic.Add((int)VSelectionAppCols.風量_給気, new GridValueColInfo(nameof(VSelectionAppliance.SupplyAirVolume), setType, "###,###,##0.##"));
                dic.Add((int)VSelectionAppCols.風量_排気, new GridValueColInfo(nameof(VSelectionAppliance.ExhaustAirVolume), setType, "###,###,##0.##"));
                dic.Add((int)VSelectionAppCols.機外静圧_給気, new GridValueColInfo(nameof(VSelectionAppliance.SupplyStaticPressureResult), setType, "#,##0.###"));
                dic.Add((int)VSelectionAppCols.機外静圧_排気, new GridValueColInfo(nameof(VSelectionAppliance.ExhaustStaticPressureResult), setType, "#,##0.###"));
                dic.Add((int)VSelectionAppCols.電動機出力_給気, new GridValueColInfo(nameof(VSelectionAppliance.SupplyMotorOutput), setType, "###,##0.000"));
                dic.Add((int)VSelectionAppCols.電動機出力_排気, new GridValueColInfo(nameof(VSelectionAppliance.ExhaustMotorOutput), setType, "###,##0.000"));
                dic.Add((int)VSelectionAppCols.消費電力, new GridValueColInfo(nameof(VSelectionAppliance.PowerConsumptionFan), setType, "###,##0"));
                dic.Add((int)VSelectionAppCols.電源_相, new GridValueColInfo(nameof(VSelectionAppliance.Phase), setType, "0"));
                dic.Add((int)VSelectionAppCols.電源_電圧, new GridValueColInfo(nameof(VSelectionAppliance.Voltage), setType, "#,##0"));
                dic.Add((int)VSelectionAppCols.外気負荷処理能力_冷房, new GridValueColInfo(nameof(VSelectionAppliance.CoolingCapacity), setType, "#,##0.00"));
                dic.Add((int)VSelectionAppCols.外気負荷処理能力_暖房, new GridValueColInfo(nameof(VSelectionAppliance.HeatingCapacity), setType, "#,##0.00"));
                dic.Add((int)VSelectionAppCols.エンタルピー交換効率_冷房, new GridValueColInfo(nameof(VSelectionAppliance.CoolingEnthalpyExchangeEfficiency), setType, "##0.0"));
                dic.Add((int)VSelectionAppCols.エンタルピー交換効率_暖房, new GridValueColInfo(nameof(VSelectionAppliance.HeatingEnthalpyExchangeEfficiency), setType, "##0.0"));
                dic.Add((int)VSelectionAppCols.温度交換効率_冷房, new GridValueColInfo(nameof(VSelectionAppliance.CoolingTemperatureExchangeEfficiency), setType, "##0.0"));
                dic.Add((int)VSelectionAppCols.温度交換効率_暖房, new GridValueColInfo(nameof(VSelectionAppliance.HeatingTemperatureExchangeEfficiency), setType, "##0.0"));
                dic.Add((int)VSelectionAppCols.制御_高効率電動機, new GridValueColInfo(nameof(VSelectionAppliance.IsHighEfficiencyElectricMotor), setType));
                dic.Add((int)VSelectionAppCols.制御_インバーター, new GridValueColInfo(nameof(VSelectionAppliance.IsInverter), setType));
                dic.Add((int)VSelectionAppCols.制御_送風量制御_濃度, new GridValueColInfo(nameof(VSelectionAppliance.IsControlAirVolumeConcentration), setType));
                dic.Add((int)VSelectionAppCols.制御_送風量制御_温度, new GridValueColInfo(nameof(VSelectionAppliance.IsControlAirVolumeTemperature), setType));
                dic.Add((int)VSelectionAppCols.制御_24時間換気, new GridValueColInfo(nameof(VSelectionAppliance.IsVentilate24Hour), setType));
                dic.Add((int)VSelectionAppCols.非常用電源, new GridValueColInfo(nameof(VSelectionAppliance.IsEmergencyPowerSupply), setType));
                dic.Add((int)VSelectionAppCols.始動方式, new GridValueColInfo(nameof(VSelectionAppliance.StartingMethod), setType));
                dic.Add((int)VSelectionAppCols.据付方式, new GridValueColInfo(nameof(VSelectionAppliance.InstallationMethod), setType));
                dic.Add((int)VSelectionAppCols.付属品_防振種類, new GridValueColInfo(nameof(VSelectionAppliance.VibrationIsolation), setType));
                dic.Add((int)VSelectionAppCols.付属品_フィルター種類, new GridValueColInfo(nameof(VSelectionAppliance.Filter), setType));
                dic.Add((int)VSelectionAppCols.連動, new GridValueColInfo(nameof(VSelectionAppliance.Linkage), setType));
                dic.Add((int)VSelectionAppCols.備考, new GridValueColInfo(nameof(VSelectionAppliance.Remark), setType));
            }

            /// <summary>
            /// Column indices run from 0 for 機器番号 to 40 for 備考. IsVisible and IsLocked compare
            /// ranges of these values, so inserting or reordering members shifts those groups.
            /// </summary>
            public enum VSelectionAppCols
            {
                機器番号,

                設計風量,
                設計静圧,
                換気対象室,
                設置場所,

                選定,
                直接入力,
                メーカー,
                区分,
                品名,
                参考型番,
                番手,
                ノッチ,
                台数,
                風量_給気,
                風量_排気,
                機外静圧_給気,
                機外静圧_排気,
                電動機出力_給気,
                電動機出力_排気,
                消費電力,
                電源_相,
                電源_電圧,

                外気負荷処理能力_冷房,
                外気負荷処理能力_暖房,
                エンタルピー交換効率_冷房,
                エンタルピー交換効率_暖房,
                温度交換効率_冷房,
                温度交換効率_暖房,

                制御_高効率電動機,
                制御_インバーター,
                制御_送風量制御_濃度,
                制御_送風量制御_温度,
                制御_24時間換気,
                非常用電源,
                始動方式,
                据付方式,
                付属品_防振種類,
                付属品_フィルター種類,
                連動,
                備考,
            }
        }

        /// <summary>
        /// Answers column visibility from the four IsShowed* flags of the view model, by contiguous
        /// ranges of VSelectionAppCols.
        /// </summary>
        public class VSelectionApplianceGridColumnVisibility : IColumnVisibility
        {
            private readonly VSelectionV2GridViewModel vm;

            public VSelectionApplianceGridColumnVisibility(VSelectionV2GridViewModel vm)
            {
                this.vm = vm;
            }

            public bool IsVisible(int col)
            {
                // Columns 0 to 2 are shown regardless of the flags. The other ranges are 3 to 4
                // for location, 5 to 22 for the spec, 23 to 28 for OA efficiency and 29 to 40 for
                // the rest; any index outside 0 to 40 is hidden.
                if (col >= 0 && col <= (int)VSelectionApplianceGrid.VSelectionAppCols.設計静圧)
                {
                    return true;
                }

                if (vm.IsShowedVApplianceLocation && (int)VSelectionApplianceGrid.VSelectionAppCols.換気対象室 <= col && col <= (int)VSelectionApplianceGrid.VSelectionAppCols.設置場所)
                {
                    return true;
                }

                if (vm.IsShowedSelectionApplianceSpec && (int)VSelectionApplianceGrid.VSelectionAppCols.選定 <= col && col <= (int)VSelectionApplianceGrid.VSelectionAppCols.電源_電圧)
                {
                    return true;
                }

                if (vm.IsShowedOAEfficiency && (int)VSelectionApplianceGrid.VSelectionAppCols.外気負荷処理能力_冷房 <= col && col <= (int)VSelectionApplianceGrid.VSelectionAppCols.温度交換効率_暖房)
                {
                    return true;
                }

                if (vm.IsShowedOther && (int)VSelectionApplianceGrid.VSelectionAppCols.制御_高効率電動機 <= col && col <= (int)VSelectionApplianceGrid.VSelectionAppCols.備考)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Answers per-cell lock and value visibility for the grid, based on each row's data type,
        /// whether it is in direct input, and its equipment category.
        /// </summary>
        public class VSelectionApplianceGridCellView : ICellView
        {
            private readonly VSelectionApplianceGrid viewModelGrid;

            public VSelectionApplianceGridCellView(VSelectionApplianceGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// Returns true to lock a cell and null when no rule applies; false is returned only
            /// through the plugin path.
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                bool? defaultLock = false;
                // A plugin gets the first say. If CallCanExecute returns false, the method returns
                // whatever is in parameters[3] afterwards, which starts as false, and the rules
                // below are skipped.
                object[] parameters = new object[] { this, row, col, defaultLock };

                if (!PluginManager.Current.CallCanExecute(System.Reflection.MethodBase.GetCurrentMethod(), parameters))
                {
                    return (bool?)parameters[3];
                }

                var vSelectionAppliance = this.viewModelGrid.GetRowItem(row);
                if (vSelectionAppliance == null)
                {
                    // A missing row yields null, like a cell with no rule.
                    return null;
                }

                if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.設計静圧)
                {
                    // Design static pressure is editable only for systems that take it as input;
                    // otherwise it is locked for every row type.
                    if (vSelectionAppliance.VSystem.IsDesigningStaticPressureInput == false)
                    {
                        return true;
                    }
                }

                switch (vSelectionAppliance.DataType)
                {
                    case VSelectionAppliance.DataTypes.室:
                        // Rows without an appliance lock the direct-input checkbox and every
                        // column from 区分 through 備考 (8 to 40); the number, location and selection
                        // columns stay open.
                        if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.直接入力
                            || ((int)VSelectionApplianceGrid.VSelectionAppCols.区分 <= col && col <= (int)VSelectionApplianceGrid.VSelectionAppCols.備考))
                        {
                            return true;
                        }
                        break;

                    case VSelectionAppliance.DataTypes.換気機器:
                        // The machine count is locked on every appliance row, and for such rows no
                        // later rule is checked.
                        if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.台数)
                        {
                            return true;
                        }
                        else if (vSelectionAppliance.SelectionInfo.IsMakerData)
                        {
                            // For maker-catalog selections that are not in direct input, the
                            // catalog values from 区分 through 温度交換効率_暖房 (8 to 28) are locked. In
                            // direct input these columns pass on to the category rules below.
                            if (vSelectionAppliance.ApplianceInfo.IsDirectInput == false
                                && ((int)VSelectionApplianceGrid.VSelectionAppCols.区分 <= col && col <= (int)VSelectionApplianceGrid.VSelectionAppCols.温度交換効率_暖房))
                            {
                                return true;
                            }
                        }
                        else if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.直接入力)
                        {
                            return true;
                        }

                        // The first matching category decides which columns are locked as
                        // irrelevant. A supply fan locks the exhaust-side columns and 23 to 28, an
                        // exhaust fan the supply-side columns and 23 to 28, and a
                        // supply-and-exhaust fan only 23 to 28.
                        if (ApplianceGroup.IsSupplyFan(vSelectionAppliance.SelectionInfo.Group.EqCategoryCode))
                        {
                            switch (col)
                            {
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.風量_排気:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.機外静圧_排気:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.電動機出力_排気:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.外気負荷処理能力_冷房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.外気負荷処理能力_暖房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.エンタルピー交換効率_冷房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.エンタルピー交換効率_暖房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.温度交換効率_冷房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.温度交換効率_暖房:
                                    return true;
                            }
                        }
                        else if (ApplianceGroup.IsExhaustFan(vSelectionAppliance.SelectionInfo.Group.EqCategoryCode))
                        {
                            switch (col)
                            {
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.風量_給気:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.機外静圧_給気:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.電動機出力_給気:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.外気負荷処理能力_冷房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.外気負荷処理能力_暖房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.エンタルピー交換効率_冷房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.エンタルピー交換効率_暖房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.温度交換効率_冷房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.温度交換効率_暖房:
                                    return true;
                            }
                        }
                        else if (ApplianceGroup.IsSupplyAndExhaustFan(vSelectionAppliance.SelectionInfo.Group.EqCategoryCode))
                        {
                            if ((int)VSelectionApplianceGrid.VSelectionAppCols.外気負荷処理能力_冷房 <= col && col <= (int)VSelectionApplianceGrid.VSelectionAppCols.温度交換効率_暖房)
                            {
                                return true;
                            }
                        }
                        else if (ApplianceGroup.IsTotalHeatExchanger(vSelectionAppliance.SelectionInfo.Group.EqCategoryCode))
                        {
                            // A total heat exchanger locks only the two outdoor-air capacity
                            // columns; both efficiency pairs remain editable.
                            if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.外気負荷処理能力_冷房 || col == (int)VSelectionApplianceGrid.VSelectionAppCols.外気負荷処理能力_暖房)
                            {
                                return true;
                            }
                        }
                        else if (ApplianceGroup.IsSensibleHeatExchanger(vSelectionAppliance.SelectionInfo.Group.EqCategoryCode))
                        {
                            // A sensible heat exchanger locks 23 to 26, the capacities and
                            // enthalpy efficiencies, and leaves the temperature exchange
                            // efficiencies (27, 28) editable.
                            if ((int)VSelectionApplianceGrid.VSelectionAppCols.外気負荷処理能力_冷房 <= col && col <= (int)VSelectionApplianceGrid.VSelectionAppCols.エンタルピー交換効率_暖房)
                            {
                                return true;
                            }
                        }
                        else if (ApplianceGroup.IsOutdoorAirTreatmentWithReturnAir(vSelectionAppliance.SelectionInfo.Group.EqCategoryCode)
                            && ApplianceGroup.HasHeatExchangeFunction(vSelectionAppliance.SelectionInfo.Group.EqCategoryCode) == false)
                        {
                            // Outdoor-air treatment with return air and without heat exchange
                            // locks only the enthalpy exchange efficiencies.
                            if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.エンタルピー交換効率_冷房 || col == (int)VSelectionApplianceGrid.VSelectionAppCols.エンタルピー交換効率_暖房)
                            {
                                return true;
                            }
                        }
                        else if (ApplianceGroup.IsOutdoorAirTreatmentWithOtherAir(vSelectionAppliance.SelectionInfo.Group.EqCategoryCode))
                        {
                            // Outdoor-air treatment with other air locks the exhaust-side values
                            // and both efficiency pairs but leaves the capacities open.
                            switch (col)
                            {
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.風量_排気:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.機外静圧_排気:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.電動機出力_排気:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.エンタルピー交換効率_冷房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.エンタルピー交換効率_暖房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.温度交換効率_冷房:
                                case (int)VSelectionApplianceGrid.VSelectionAppCols.温度交換効率_暖房:
                                    return true;
                            }
                        }
                        break;
                }

                // Null for every cell that no rule covered, including cells of types not matched
                // above.
                return null;
            }

            /// <summary>
            /// Hides the direct-input checkbox value on rows without an appliance and shows every
            /// other cell of an existing row; a missing row shows nothing.
            /// </summary>
            public bool IsValueVisible(int row, int col)
            {
                var vSelectionAppliance = this.viewModelGrid.GetRowItem(row);
                if (vSelectionAppliance == null)
                {
                    return false;
                }

                if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.直接入力 && (vSelectionAppliance.DataType != VSelectionAppliance.DataTypes.換気機器))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// One grid row: a ventilation system plus its appliance, if any. Most properties map a
        /// grid column to the VSystem, the ApplianceInfo or a Spec item; the three DataMember
        /// properties carry the row's state when it is serialized.
        /// </summary>
        [DataContract]
        public class VSelectionAppliance
        {
            private readonly IList<ApplianceLocation> applianceLocationList;

            /// <summary>
            /// Resolves the system, its target room and its appliance from the current project at
            /// construction; later project changes are seen only for values read live through
            /// VSystem or ApplianceInfo.
            /// </summary>
            public VSelectionAppliance(Guid vSystemUid, IList<ApplianceLocation> applianceLocationList)
            {
                this.VSystem = Project.Current.VContainer.Systems.TryItem(vSystemUid);
                
                if (this.VSystem != null)
                {
                    if (this.VSystem.TargetRoomUid.HasValue)
                    {
                        this.Room = Project.Current.RoomContainer.Items.TryItem(this.VSystem.TargetRoomUid.Value);
                    }
                }

                // The first ApplianceInfo pointing at the system is used, and its selection info
                // is then looked up by Uid; that lookup can yield null when the Uid is unknown.
                var app = Project.Current.ApplianceContainer.AppInfos.FirstOrDefault(item => item.VSystemUid == vSystemUid);
                if (app != null)
                {
                    this.ApplianceInfo = app;
                    this.SelectionInfo = Project.Current.ApplianceContainer.SelectionInfos.FirstOrDefault(item => item.Uid == ApplianceInfo.SelectionInfoUid);
                }

                this.applianceLocationList = applianceLocationList;
            }
            /// <summary>
            /// Copy constructor for a detached row. The ApplianceInfo and its Spec are cloned
            /// separately, with recording paused, and the clone's Spec is then replaced by the
            /// separate clone. The VSystem and SelectionInfo stay shared, and Room is left null.
            /// </summary>
            public VSelectionAppliance(VSelectionAppliance vSelectionAppliance, IList<ApplianceLocation> applianceLocationList)
            {
                this.VSystem = vSelectionAppliance.VSystem;
                if (vSelectionAppliance.ApplianceInfo != null)
                {
                    Project.PauseRecord();
                    var ap = vSelectionAppliance.ApplianceInfo.DeepClone();
                    var spec = vSelectionAppliance.ApplianceInfo.Spec.DeepClone();
                    Project.ResumeRecord();

                    this.ApplianceInfo = ap;
                    this.ApplianceInfo.Spec = spec;
                    this.SelectionInfo = vSelectionAppliance.SelectionInfo;
                }
                this.applianceLocationList = applianceLocationList;
            }

            public enum DataTypes
            {
                室, 換気機器
            }

            /// <summary>
            /// Derived from ApplianceInfo alone: 換気機器 when the row has an appliance, 室 otherwise.
            /// Lock rules and the direct-input display depend on it.
            /// </summary>
            public DataTypes DataType
            {
                get
                {
                    if (this.ApplianceInfo != null)
                    {
                        return DataTypes.換気機器;
                    }
                    return DataTypes.室;
                }
            }

            /// <summary>
            /// Set only by the first constructor and only when the system has a target room;
            /// CanSetItemValue skips its duplicate check for rows where this is null.
            /// </summary>
            public Room Room { get; }

            [DataMember]
            public VSystem VSystem { get; private set; }

            [DataMember]
            public ApplianceInfo ApplianceInfo { get; set; }

            [DataMember]
            public ApplianceSelectionInfo SelectionInfo { get; private set; }

            /// <summary>
            /// Converts the system's title fill color for its appliance type into an opaque WPF
            /// brush; the alpha channel is dropped. Without a system the default color gives black,
            /// since its RGB components are zero.
            /// </summary>
            public SolidColorBrush MachineNumberBackground
            {
                get
                {
                    System.Drawing.Color mix;
                    mix = new System.Drawing.Color();
                    if (VSystem != null)
                    {
                        mix = VSystem.GetTitleFillColor(VSystem.AppType);
                    }

                    return new SolidColorBrush(System.Windows.Media.Color.FromRgb(mix.R, mix.G, mix.B));
                }
            }

            /// <summary>
            /// Reads and writes the system's AppNumber directly; CanSetItemValue checks duplicates
            /// before the grid calls this setter.
            /// </summary>
            [GridUndeleteValue]
            public string MachineNumber
            {
                get
                {
                    return this.VSystem?.AppNumber;
                }
                set
                {
                    this.VSystem.AppNumber = value;
                }
            }

            // 風量：m3/h
            public decimal? DesigningAirVolume
            {
                // Read-only total air volume computed by the system; null when the row has no
                // system.
                get
                {
                    if (this.VSystem == null)
                    {
                        return null;
                    }

                    return this.VSystem.GetTotalAirVolume();
                }
            }

            /// <summary>
            /// Stored on the VSystem, not in the appliance spec, so it survives changes of
            /// appliance; IsLocked allows editing only where the system takes the value as input.
            /// </summary>
            public decimal? DesigningStaticPressureResult
            {
                get
                {
                    return this.VSystem?.DesigningStaticPressure;
                }
                set
                {
                    this.VSystem.DesigningStaticPressure = value;
                }
            }

            /// <summary>
            /// Joins "floor number name" for each room linked to the system, separated by "、"; for
            /// example, two linked rooms give "F1 101 A、F1 102 B". Links to rooms that no longer
            /// exist are skipped, and a row without links gives an empty string.
            /// </summary>
            public string VSystemLinkRoomName
            {
                get
                {
                    var roomNumberList = "";

                    if (this.VSystem != null)
                    {
                        var systemLinkRoomList = Project.Current.VContainer.SystemLinkRooms.Where(item => item.SystemUid == this.VSystem.Uid);
                        foreach (var systemLinkRoom in systemLinkRoomList)
                        {
                            var room = Project.Current.RoomContainer.Items.TryItem(systemLinkRoom.RoomUid);
                            if (room != null)
                            {
                                if (!string.IsNullOrEmpty(roomNumberList))
                                {
                                    roomNumberList += "、";
                                }
                                roomNumberList += string.Join(" ", room.Floor.Name, room.Number, room.Name);
                            }
                        }
                    }

                    return roomNumberList;
                }
            }

            [GridComboBoxCloseConfirm]
            public virtual string VApplianceLocation
            {
                get
                {
                    // The location is stored as a floor Uid or a room Uid on the VSystem and shown
                    // through ApplianceLocation.ToString, the same text the setter matches
                    // against.
                    var floorUid = this.VSystem.InstallationFloorUid;
                    var roomUid = this.VSystem.InstallationRoomUid;
                    ApplianceLocation applianceLocation = null;
                    if (floorUid != null || roomUid != null)
                    {
                        // When both Uids are set, the floor wins; a Uid that no longer resolves
                        // makes the getter return null.
                        if (floorUid != null)
                        {
                            var floor = Project.Current.FloorContainer.Items.TryItem(floorUid.Value);
                            if (floor != null)
                            {
                                applianceLocation = new ApplianceLocation(floor, null);
                            }
                        }
                        else
                        {
                            var room = Project.Current.RoomContainer.Items.TryItem(roomUid.Value);
                            if (room != null)
                            {
                                applianceLocation = new ApplianceLocation(null, room);
                            }
                        }
                    }

                    if (applianceLocation == null)
                    {
                        return null;
                    }
                    return applianceLocation.ToString();
                }
                // Finds the location whose text equals the value in the shared list. Blank text,
                // or text matching no entry, clears both Uids; a match sets one Uid and clears the
                // other because the entry holds only a floor or only a room.
                set
                {
                    ApplianceLocation applianceLocation = null;
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        applianceLocation = applianceLocationList.FirstOrDefault(item => item.ToString() == value);
                    }

                    if(applianceLocation == null)
                    {
                        this.VSystem.InstallationFloorUid = null;
                        this.VSystem.InstallationRoomUid = null;
                    }
                    else
                    {
                        this.VSystem.InstallationFloorUid = applianceLocation.Floor?.Uid;
                        this.VSystem.InstallationRoomUid = applianceLocation.Room?.Uid;
                    }
                }
            }

            /// <summary>
            /// Has no value; it gives the 選定 column a property to bind in InitDic.
            /// </summary>
            public object SelectionButton
            {
                get { return null; }
            }

            /// <summary>
            /// Non-maker selections read as direct input regardless of the ApplianceInfo flag;
            /// otherwise the ApplianceInfo flag decides, and a row without an appliance reads
            /// false.
            /// </summary>
            public bool IsDirectInput
            {
                get
                {
                    var isDirectInput = (this.ApplianceInfo != null) && (this.ApplianceInfo.IsDirectInput);

                    if(this != null)
                    {
                        if (this.SelectionInfo != null)
                        {
                            if (SelectionInfo.IsMakerData == false)
                            {
                                return true;
                            }
                        }
                    }

                    return isDirectInput;
                }
                // Has an effect only for maker-catalog selections. It sets AutoSelectionTarget to
                // OnlyDirectInput or 0, and turning direct input off tries to replace the
                // appliance with a fresh copy of the matching catalog spec.
                set
                {
                    if (this != null)
                    {
                        if (this.SelectionInfo.IsMakerData)
                        {
                            this.ApplianceInfo.AutoSelectionTarget = value ? Belnedex.Seacd.Model.ModelConstants.AutoSelectionTargets.OnlyDirectInput : 0;

                            if(value == false)
                            {
                                // The catalog specs are filtered for the building's power
                                // frequency, and GetFanAppliance picks the one matching the
                                // current spec; without a match only AutoSelectionTarget changes.
                                var applianceSpecs = ApplianceSelectionLogic.GetApplianceSpecs(this.SelectionInfo.MakerCatalog, this.SelectionInfo.Group, Project.Current.BuildingInfo.PowerSupplyFrequency);
                                var targetApplianceSpec = ApplianceSelectionLogic.GetFanAppliance(applianceSpecs, this.ApplianceInfo.Spec);
                                if (targetApplianceSpec != null)
                                {
                                    Project.PauseRecord();
                                    var spec = targetApplianceSpec.DeepClone();
                                    Project.ResumeRecord();

                                    // The new info keeps the system, selection, number and count
                                    // of the old one but gets its own Uid and the cloned catalog
                                    // spec.
                                    var newApplianceSpec = new ApplianceInfo() { VSystemUid = this.VSystem.Uid, SelectionInfoUid = this.SelectionInfo.Uid, Number = this.ApplianceInfo.Number, Count = this.ApplianceInfo.Count, Spec = spec };

                                    // Blank classification is filled from the system type, then
                                    // ApplianceSelectionLogic.UpdateUserInputSpecItems receives
                                    // the new spec together with the old spec.
                                    VSelectionV2GridViewModel.UpdateSpec(this.VSystem.AppType, newApplianceSpec.Spec);
                                    ApplianceSelectionLogic.UpdateUserInputSpecItems(newApplianceSpec.Spec, this.ApplianceInfo.Spec);

                                    // The old Uid is captured before removal. The old info is
                                    // removed, the Uid list update receives the new info and the
                                    // old Uid, and the new info is then added and becomes the
                                    // row's appliance.
                                    var oldUids = new Guid[] { this.ApplianceInfo.Uid };

                                    Project.Current.ApplianceContainer.RemoveApplianceInfos(this.ApplianceInfo);
                                    ApplianceInfo.UpdateApplianceInfoUidList(new ApplianceInfo[] { newApplianceSpec }, oldUids);
                                    Project.Current.ApplianceContainer.AddApplianceInfos(newApplianceSpec);

                                    this.ApplianceInfo = newApplianceSpec;
                                }
                            }
                        }
                    }
                }
            }

            public string MakerTitle
            {
                get { return this.SelectionInfo?.MakerTitle; }
            }

            /// <summary>
            /// The Spec-backed properties below share one pattern: the getter returns null, or
            /// false for flags, when the row has no appliance or no spec, and the setter is skipped
            /// silently in that case.
            /// </summary>
            public string Classification
            {
                get
                {
                    string classification = null;
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        classification = this.ApplianceInfo.Spec.GetStringValue(ApplianceSpecItemKeys.Classification);
                    }

                    return classification;
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Classification, value);
                    }
                }
            }

            public string Model
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.Model);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Model, value);
                    }
                }
            }

            public string ModelNumber
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.ModelNumber);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.ModelNumber, value);
                    }
                }
            }

            public string FanNumber
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.FanNumber);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.FanNumber, value);
                    }
                }
            }

            public string Notch
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.Notch);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Notch, value);
                    }
                }
            }

            /// <summary>
            /// Bound to ApplianceInfo.Count rather than a spec item; rows without an appliance read
            /// null and ignore writes.
            /// </summary>
            public decimal? MachineCount
            {
                get { return this.ApplianceInfo?.Count; }
                set
                {
                    if (this.ApplianceInfo != null)
                    {
                        this.ApplianceInfo.Count = value;
                    }
                }
            }

            // 風量：m3 / h
            public decimal? SupplyAirVolume
            {
                // Numeric spec values are read with GetDecimalNValue, so an absent item comes back
                // as null and the grid cell shows empty.
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.SupplyAirVolume);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.SupplyAirVolume, value);
                    }
                }
            }

            // 風量：m3 / h
            public decimal? ExhaustAirVolume
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustAirVolume);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.ExhaustAirVolume, value);
                    }
                }
            }

            // 静圧：Pa
            public decimal? SupplyStaticPressureResult
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.SupplyStaticPressure);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.SupplyStaticPressure, value);
                    }
                }
            }

            // 静圧：Pa
            public decimal? ExhaustStaticPressureResult
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustStaticPressure);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.ExhaustStaticPressure, value);
                    }
                }
            }

            // 出力：kW
            public decimal? SupplyMotorOutput
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.SupplyMotorOutput);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.SupplyMotorOutput, value);
                    }
                }
            }

            // 出力：kW
            public decimal? ExhaustMotorOutput
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustMotorOutput);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.ExhaustMotorOutput, value);
                    }
                }
            }

            // 消費電力：W
            public decimal? PowerConsumptionFan
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.PowerConsumptionFan);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.PowerConsumptionFan, value);
                    }
                }
            }

            public decimal? Phase
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.Phase);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Phase, value);
                    }
                }
            }

            public decimal? Voltage
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.Voltage);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Voltage, value);
                    }
                }
            }

            // 外気負荷処理(冷房)能力：kW
            public decimal? CoolingCapacity
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.CoolingCapacity);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.CoolingCapacity, value);
                    }
                }
            }

            // 外気負荷処理(暖房)能力：kW
            public decimal? HeatingCapacity
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.HeatingCapacity);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.HeatingCapacity, value);
                    }
                }
            }

            // エンタルピー交換効率(冷房)：%
            public decimal? CoolingEnthalpyExchangeEfficiency
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.CoolingEnthalpyExchangeEfficiency);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.CoolingEnthalpyExchangeEfficiency, value);
                    }
                }
            }

            // エンタルピー交換効率(暖房)：%
            public decimal? HeatingEnthalpyExchangeEfficiency
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.HeatingEnthalpyExchangeEfficiency);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.HeatingEnthalpyExchangeEfficiency, value);
                    }
                }
            }

            // 温度交換効率(冷房)：%
            public decimal? CoolingTemperatureExchangeEfficiency
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.CoolingTemperatureExchangeEfficiency);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.CoolingTemperatureExchangeEfficiency, value);
                    }
                }
            }

            // 温度交換効率(暖房)：%
            public decimal? HeatingTemperatureExchangeEfficiency
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.HeatingTemperatureExchangeEfficiency);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.HeatingTemperatureExchangeEfficiency, value);
                    }
                }
            }

            public bool IsHighEfficiencyElectricMotor
            {
                get
                {
                    // Flag values read false both when the spec has the flag off and when there is
                    // no spec at all, so the grid cannot tell those cases apart.
                    return (this.ApplianceInfo?.Spec != null) && (this.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.IsHighEfficiencyElectricMotor));
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.IsHighEfficiencyElectricMotor, value);
                    }
                }
            }

            public bool IsInverter
            {
                get
                {
                    return (this.ApplianceInfo?.Spec != null) && (this.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.IsInverter));
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.IsInverter, value);
                    }
                }
            }

            public bool IsControlAirVolumeConcentration
            {
                get
                {
                    return (this.ApplianceInfo?.Spec != null) && (this.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.IsControlAirVolumeConcentration));
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.IsControlAirVolumeConcentration, value);
                    }
                }
            }

            public bool IsControlAirVolumeTemperature
            {
                get
                {
                    return (this.ApplianceInfo?.Spec != null) && (this.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.IsControlAirVolumeTemperature));
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.IsControlAirVolumeTemperature, value);
                    }
                }
            }

            public bool IsVentilate24Hour
            {
                get
                {
                    return (this.ApplianceInfo?.Spec != null) && (this.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.IsVentilate24Hour));
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.IsVentilate24Hour, value);
                    }
                }
            }

            public bool IsEmergencyPowerSupply
            {
                get
                {
                    return (this.ApplianceInfo?.Spec != null) && (this.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.IsEmergencyPowerSupply));
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.IsEmergencyPowerSupply, value);
                    }
                }
            }

            public string StartingMethod
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.StartingMethod);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        // Empty text is stored as null; other text is passed through
                        // StringTools.Substring(value, 0, 255) before storing. The installation
                        // method, vibration isolation and filter setters treat their values the
                        // same way.
                        var writeValue = !string.IsNullOrEmpty(value) ? StringTools.Substring(value, 0, 255) : null;
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.StartingMethod, writeValue);
                    }
                }
            }

            public string InstallationMethod
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.InstallationMethod);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        var writeValue = !string.IsNullOrEmpty(value) ? StringTools.Substring(value, 0, 255) : null;
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.InstallationMethod, writeValue);
                    }
                }
            }

            public string VibrationIsolation
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.VibrationIsolation);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        var writeValue = !string.IsNullOrEmpty(value) ? StringTools.Substring(value, 0, 255) : null;
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.VibrationIsolation, writeValue);
                    }
                }
            }

            public string Filter
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.Filter);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        var writeValue = !string.IsNullOrEmpty(value) ? StringTools.Substring(value, 0, 255) : null;
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Filter, writeValue);
                    }
                }
            }

            public string Linkage
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.Linkage);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        // Linkage and Remark are stored as given, without the null conversion or
                        // the 255 limit used by the four accessory and method texts above.
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Linkage, value);
                    }
                }
            }

            public string Remark
            {
                get
                {
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.Remark);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Remark, value);
                    }
                }
            }
        }
    }
}
