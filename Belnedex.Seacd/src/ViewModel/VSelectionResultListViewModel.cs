/*
 * Backs the result list of a ventilation appliance selection screen. It gathers the maker catalogs
 * that hold appliances for the current system and lets the user pick a maker. It then lists the
 * appliance specs of the tree node selected on the catalog tab (index 0) or the model-number tab
 * (index 1). Changes to the maker, the tab, the filter commands or the reset all funnel into
 * UpdateVAppSpecData, which empties the VApplianceSpecData cache, raises change notice so the list
 * is rebuilt lazily on its next read, and restores the tab's remembered spec only if it is still
 * listed. Each tab keeps its own remembered selection, routed by SelectedSpecItem's setter, and
 * filters compare spec values with the design values in VAppInfo.
 */
using Belnedex.CommonEntity;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Belnedex.EqDataModel.EqDataConstants;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.ViewModel
{
    public class VSelectionResultListViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so one list is shared by every instance and replaced wholesale whenever any
        /// instance's maker changes; it holds the catalogs of allAppMakerCatalogList that belong to
        /// the selected maker.
        /// </summary>
        public static IList<ApplianceMakerCatalog> AppMakerCatalogList = new List<ApplianceMakerCatalog>();

        /// <summary>
        /// Every displayable catalog, built once by CreateCatalogAndApplianceMakers; the maker
        /// filter in CreateAppMakerCatalogList reads from it, so it must be filled before the maker
        /// is set.
        /// </summary>
        private IList<ApplianceMakerCatalog> allAppMakerCatalogList;

        private Guid? selectedApplianceMakerUid;

        private int selectedTabIndex = 0;

        private ApplianceSpec selectedSpecItem;

        /// <summary>
        /// Remembered selection of the catalog tab; SelectedSpecItem writes it while tab 0 is
        /// active and UpdateVAppSpecData reads it back when tab 0 is shown.
        /// </summary>
        private ApplianceSpec catalogSelectedSpecItem;

        /// <summary>
        /// Remembered selection of the model-number tab, written while tab 1 is active and restored
        /// by UpdateVAppSpecData on tab 1.
        /// </summary>
        private ApplianceSpec modelNumberSelectedSpecItem;

        /// <summary>
        /// True while one of the three filters is applied; it enables UnfilterCommand and, through
        /// the List getter, disables the filter commands.
        /// </summary>
        private bool isFiltter = false;

        /// <summary>
        /// Cached answer for FilterCanExecute, recomputed only in the finally block of
        /// VApplianceSpecData.List, so it reflects the last read of the list.
        /// </summary>
        private bool filterCanExecute = false;
        public Project Project { get; private set; }

        public VSelectionViewModel.VApplianceInfo VAppInfo { get; private set; }

        /// <summary>
        /// メーカー
        /// </summary>
        public IDictionary<Guid, string> ApplianceMakers { get; set; }

        /// <summary>
        /// メーカー
        /// </summary>
        public Guid? SelectedApplianceMakerUid
        {
            get => selectedApplianceMakerUid;
            set
            {
                selectedApplianceMakerUid = value;

                // The static catalog list is refreshed first so anything reading
                // AppMakerCatalogList sees the new maker's catalogs.
                CreateAppMakerCatalogList();

                // VAppSpecData is still null while Initialize sets the first maker, so no list
                // refresh runs before the child view models and the data object exist.
                if (VAppSpecData != null)
                {
                    if (selectedTabIndex == 1)
                    {
                        // On the model-number tab the selected node may belong to the previous
                        // maker, so it is cleared; the rebuilt list for tab 1 is then empty until
                        // a node is chosen.
                        VSelectionModelNumberViewModel.SelectedTreeNode = null;
                    }

                    UpdateVAppSpecData();
                }

                OnPropertyChanged(nameof(SelectedApplianceMakerUid));
            }
        }

        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            set
            {
                if (selectedTabIndex != value)
                {
                    selectedTabIndex = value;
                    // The flag depends on the tab index, so bindings are told to re-read it.
                    OnPropertyChanged(nameof(IsCatalogNoneAndApplianceInfoTreeNodeSelected));

                    // The new index is already stored, so this copies the selection still held in
                    // SelectedSpecItem, made on the tab being left, into that tab's memory:
                    // entering tab 0 saves it as the model-number choice, entering tab 1 saves it
                    // as the catalog choice.
                    switch (selectedTabIndex)
                    {
                        case 0:
                            modelNumberSelectedSpecItem = SelectedSpecItem;
                            break;
                        case 1:
                            catalogSelectedSpecItem = SelectedSpecItem;
                            break;
                        default:
                            break;
                    }

                    // Switching tabs always clears an active filter and rebuilds the list for the
                    // new tab, which also restores that tab's remembered spec.
                    UnFilterExecute();
                }
            }
        }

        public VApplianceSpecData VAppSpecData { get; private set; }

        public ApplianceSpec SelectedSpecItem
        {
            get => selectedSpecItem;
            set
            {
                selectedSpecItem = value;

                // Routes the value into the memory of the active tab. The setter raises no change
                // notice, so callers such as UpdateVAppSpecData raise it themselves.
                switch (SelectedTabIndex)
                {
                    case 0:
                        catalogSelectedSpecItem = value;
                        break;
                    case 1:
                        modelNumberSelectedSpecItem = value;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// True only on the catalog tab while the catalog view model reports its flag; the List
        /// getter then skips the catalog lookup and falls back to the appliance's current spec.
        /// </summary>
        public bool IsCatalogNoneAndApplianceInfoTreeNodeSelected =>
            SelectedTabIndex == 0 && VSelectionCatalogViewModel.IsCatalogNoneAndApplianceInfoTreeNodeSelected;

        public VSelectionCatalogViewModel VSelectionCatalogViewModel { get; set; }

        public VSelectionModelNumberViewModel VSelectionModelNumberViewModel { get; set; }

        public ICommand Filter1Command { get; }

        public ICommand Filter2Command { get; }

        public ICommand Filter3Command { get; }

        public ICommand UnfilterCommand { get; }

        /// <summary>
        /// Initialize runs before the commands exist; the commands take their enabled state from
        /// the filterCanExecute and isFiltter fields.
        /// </summary>
        public VSelectionResultListViewModel(Project project, VSelectionViewModel.VApplianceInfo vApplianceInfo)
        {
            Project = project;
            VAppInfo = vApplianceInfo;

            Initialize();

            Filter1Command = new DelegateCommand(FilterCanExecute, Filter1Execute);
            Filter2Command = new DelegateCommand(FilterCanExecute, Filter2Execute);
            Filter3Command = new DelegateCommand(FilterCanExecute, Filter3Execute);
            UnfilterCommand = new DelegateCommand(UnFilterCanExecute, UnFilterExecute);
        }

        private void Initialize()
        {
            // Catalogs and makers must exist before the maker is set, because the maker setter
            // filters allAppMakerCatalogList.
            CreateCatalogAndApplianceMakers();

            // A new selection has no SelectionInfo, so its maker comes from the catalog chosen
            // last time, read from the app configuration.
            if (VAppInfo.SelectionInfo == null)
            {
                var catalogUid = Guid.Empty;

                ApplianceMakerCatalog catalog = null;

                // When the setting is missing or not a GUID, TryParse fails and catalogUid stays
                // Guid.Empty, so the lookup below is skipped.
                Guid.TryParse(AppConfig.Current.GetValue("VMakerCatalogLastChoiceUid", (string)null), out catalogUid);

                if (catalogUid != Guid.Empty)
                {
                    catalog = allAppMakerCatalogList.FirstOrDefault(item => item.Uid == catalogUid);
                }

                // A stored catalog that is no longer listed falls back to the first catalog; with
                // no catalogs at all, no maker is set.
                if (catalog == null)
                {
                    catalog = allAppMakerCatalogList.FirstOrDefault();
                }

                if (catalog?.Maker != null)
                {
                    SelectedApplianceMakerUid = catalog.Maker.Uid;
                }
            }
            else
            {
                // Editing keeps the maker recorded in the existing selection;
                // CreateCatalogAndApplianceMakers has already added that maker to ApplianceMakers.
                SelectedApplianceMakerUid = VAppInfo.SelectionInfo.MakerUid;
            }

            VSelectionCatalogViewModel = new VSelectionCatalogViewModel(Project, VAppInfo);
            VSelectionModelNumberViewModel = new VSelectionModelNumberViewModel(Project, VAppInfo);

            // Created last so the maker assignments above skip UpdateVAppSpecData; the list is
            // first built when something reads it.
            VAppSpecData = new(this);
        }

        /// <summary>
        /// Called after construction, since it reads VAppSpecData.List, which builds the list for
        /// the current tab and tree node. It picks a spec key and selects the matching spec only if
        /// that list holds it; no change notice is raised here.
        /// </summary>
        public void InitializeSpecItem()
        {
            string specKey = null;

            if (VAppInfo.SelectionInfo == null)
            {
                // 新規で選定

                if (VSelectionViewModel.SelectionCatalogInfos.TryGetValue(VAppInfo.VSystem.AppType, out var catalogInfo))
                {
                    // The remembered spec key for this appliance type is used only when the
                    // current list contains a spec with that key.
                    if (VAppSpecData.List.Any(item => item.ApplianceSpec.Key == catalogInfo.SpecKey))
                    {
                        // 既存のカタログ情報から初期選択機器型式規格を選択
                        specKey = catalogInfo.SpecKey;
                    }
                }

                // Without a usable key the first listed spec is chosen; an empty list leaves
                // specKey null and nothing is selected.
                if (specKey == null)
                {
                    // 標準仕様書から先頭の型式規格を初期選択
                    var spec = VAppSpecData.List.FirstOrDefault();
                    if (spec != null)
                    {
                        specKey = spec.ApplianceSpec.Key;
                    }
                }
            }
            else
            {
                // 選定編集ならば選定情報をもとに初期選択
                specKey = VAppInfo.ApplianceInfo.Spec.Key;
            }

            // An edit's key comes from the stored spec, but it is still selected only when the
            // rebuilt list holds a spec with the same key.
            if (!string.IsNullOrWhiteSpace(specKey))
            {
                var spec = VAppSpecData.List.FirstOrDefault(item => item.ApplianceSpec.Key == specKey);

                if (spec != null)
                {
                    SelectedSpecItem = spec.ApplianceSpec;
                }
            }
        }

        /// <summary>
        /// Builds allAppMakerCatalogList and ApplianceMakers from the master data. The HashSet
        /// drops duplicates, which arise because a latest catalog also passes the wider second
        /// filter.
        /// </summary>
        private void CreateCatalogAndApplianceMakers()
        {
            // 表示用カタログ
            var catalogs = new HashSet<ApplianceMakerCatalog>();

            // 最新の機器カタログ取得
            foreach (var maker in MasterData.Current.EqData.MakerContainer.Items)
            {
                foreach (var catalog in maker.Catalogs.Where(item => item.IsLatest && item.VApplianceExists))
                {
                    catalogs.Add(catalog);
                }

                // The setting defaults to true, so unless it is turned off every catalog with
                // appliances is added, old or latest.
                if (AppConfig.Current.GetValue("VOldApplianceVisible", true))
                {
                    // 過去の機器カタログ取得
                    foreach (var catalog in maker.Catalogs.Where(item => item.VApplianceExists))
                    {
                        catalogs.Add(catalog);
                    }
                }
            }

            // Keeps only catalogs whose own appliance groups include one in a category targeted by
            // the current system.
            allAppMakerCatalogList = catalogs
                .Where(item => item.Entity.ApplianceGroups.Any(
                    group => group.CatalogUid == item.Uid && VAppInfo.VSystem.IsTargetVCategory(group)))
                .ToList();

            // メーカー
            var makers = new Dictionary<Guid, string>();

            // GroupBy keeps one maker object per Uid, which Dictionary.Add needs because it throws
            // on a duplicate key; makers appear in the order of their first catalog.
            foreach (var maker in allAppMakerCatalogList.Select(item => item.Maker)
                .GroupBy(item => item.Uid)
                .Select(item => item.First())
                .Where(item => item.Catalogs.Any(catalog => catalog.VApplianceExists)))
            {
                makers.Add(maker.Uid, maker.Title);
            }

            // 最新と過去でメーカーリストが異なることがあるため
            if (VAppInfo.SelectionInfo != null)
            {
                var selectionInfo = VAppInfo.SelectionInfo;
                // The maker of an existing selection is added even if none of its catalogs passed
                // the filters, so an edit still shows its maker.
                if (!makers.ContainsKey(selectionInfo.MakerUid))
                {
                    makers.Add(selectionInfo.MakerUid, selectionInfo.MakerTitle);
                }
            }

            ApplianceMakers = makers;
        }

        /// <summary>
        ///   機器カタログリストの作成
        /// </summary>
        private void CreateAppMakerCatalogList()
        {
            // SelectedApplianceMakerUid is nullable; null is not equal to Guid.Empty and takes the
            // first branch, where no maker Uid matches, so both null and Guid.Empty end with an
            // empty list.
            if (SelectedApplianceMakerUid != Guid.Empty)
            {
                AppMakerCatalogList = allAppMakerCatalogList
                    .Where(item => item.Maker.Uid == SelectedApplianceMakerUid)
                    .ToList();
            }
            else
            {
                AppMakerCatalogList = new List<ApplianceMakerCatalog>();
            }
        }

        /// <summary>
        /// Notifies the tab-dependent flag, clears the active tab's remembered selection through
        /// the setter, then clears any filter and rebuilds the list.
        /// </summary>
        public void ResetSpecItem()
        {
            OnPropertyChanged(nameof(IsCatalogNoneAndApplianceInfoTreeNodeSelected));

            SelectedSpecItem = null;

            UnFilterExecute();
        }

        /// <summary>
        /// Returns the value last stored by the List getter: true only when that list had rows and
        /// no filter was active.
        /// </summary>
        private bool FilterCanExecute()
        {
            return filterCanExecute;
        }

        /// <summary>
        /// Each filter command marks the view as filtered, sets one filter flag in VAppSpecData and
        /// rebuilds; after the rebuild filterCanExecute is false, so the filter commands report
        /// false until Unfilter runs.
        /// </summary>
        private void Filter1Execute()
        {
            isFiltter = true;

            VAppSpecData.SetFilter1();
            UpdateVAppSpecData();
        }

        private void Filter2Execute()
        {
            isFiltter = true;

            VAppSpecData.SetFilter2();
            UpdateVAppSpecData();
        }

        private void Filter3Execute()
        {
            isFiltter = true;

            VAppSpecData.SetFilter3();
            UpdateVAppSpecData();
        }

        private bool UnFilterCanExecute()
        {
            return isFiltter;
        }

        public void UnFilterExecute()
        {
            // SetUnFilter runs only when a filter was active, but the list is rebuilt either way,
            // which tab switches and ResetSpecItem rely on.
            if (isFiltter)
            {
                isFiltter = false;

                VAppSpecData.SetUnFilter();
            }

            UpdateVAppSpecData();
        }

        public void UpdateVAppSpecData()
        {
            // The remembered spec is read before the rebuild, because assigning SelectedSpecItem
            // below writes back into the same per-tab field.
            var selectedSpecItem = selectedTabIndex == 0 ? catalogSelectedSpecItem : modelNumberSelectedSpecItem;
            // Update only empties the cache; the next read of List, by the view after the change
            // notice or by the check below, rebuilds it.
            VAppSpecData.Update();

            OnPropertyChanged(nameof(VAppSpecData));

            // The remembered spec is kept only if the rebuilt list still contains it; a filter
            // that drops it clears the active tab's selection.
            if (VAppSpecData.List.Select(item => item.ApplianceSpec).Contains(selectedSpecItem))
            {
                SelectedSpecItem = selectedSpecItem;
            }
            else
            {
                SelectedSpecItem = null;
            }

            // Raised here because the SelectedSpecItem setter does not notify.
            OnPropertyChanged(nameof(SelectedSpecItem));
        }

        /// <summary>
        /// Holds the rows of the result list for the owning view model, caching them until Update
        /// empties the cache, and keeps the filter state; after any Set method exactly one of the
        /// four flags is true.
        /// </summary>
        public class VApplianceSpecData
        {
            private readonly VSelectionResultListViewModel vm;

            private bool isFilter1;

            private bool isFilter2;

            private bool isFilter3;

            private bool isUnFilter;

            /// <summary>
            /// Cache read by List and RowCount; while it is empty, the next read of List rebuilds
            /// it.
            /// </summary>
            private IList<VApplianceSpecInfo> vApplianceSpecInfos = new List<VApplianceSpecInfo>();

            public VApplianceSpecData(VSelectionResultListViewModel vm)
            {
                this.vm = vm;
            }

            public IList<VApplianceSpecInfo> List
            {
                get
                {
                    try
                    {
                        // Only an empty cache is rebuilt, so a rebuild that yields no rows is
                        // repeated on every read.
                        if (!vApplianceSpecInfos.Any())
                        {
                            vApplianceSpecInfos = new List<VApplianceSpecInfo>();

                            switch (vm.SelectedTabIndex)
                            {
                                case 0:
                                    {
                                        // This local vm shadows the field and refers to the tab's
                                        // view model; this.vm is the owning list view model.
                                        var vm = this.vm.VSelectionCatalogViewModel;
                                        if (vm != null)
                                        {
                                            if (vm.SelectedTreeNode != null)
                                            {
                                                if (vm.SelectedTreeNode is ApplianceInfoTreeNode appTreeNode)
                                                {
                                                    IList<ApplianceSpec> specs = new List<ApplianceSpec>();
                                                    bool isMakerData = false;

                                                    // The catalog lookup is skipped when the
                                                    // catalog-none flag is set, which leaves specs empty
                                                    // and reaches the fallback below.
                                                    if (!this.vm.IsCatalogNoneAndApplianceInfoTreeNodeSelected)
                                                    {
                                                        var maker = MasterData.Current.EqData.MakerContainer.Items.TryItem(vm.SelectedMakerCatalog.MakerUid);
                                                        if (maker != null)
                                                        {
                                                            isMakerData = maker.IsMakerData;
                                                            var catalog = maker.Catalogs.TryItem(vm.SelectedMakerCatalog.Uid);
                                                            if (catalog != null)
                                                            {
                                                                specs = ApplianceSelectionLogic.GetApplianceSpecs(catalog, appTreeNode.SelectionInfo.Group, this.vm.Project.BuildingInfo.PowerSupplyFrequency);
                                                                // A catalog that is found but has no specs for this
                                                                // group and power frequency returns an empty list
                                                                // without the fallback.
                                                                if (!specs.Any())
                                                                {
                                                                    return vApplianceSpecInfos;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Reached when the lookup was skipped or the maker
                                                    // or catalog was not found: the list then shows only
                                                    // the appliance's current spec, marked with the
                                                    // stored selection's maker-data flag.
                                                    if (!specs.Any())
                                                    {
                                                        specs.Add(this.vm.VAppInfo.ApplianceInfo.Spec);
                                                        isMakerData = this.vm.VAppInfo.SelectionInfo.IsMakerData;
                                                    }

                                                    var list = GetFilteredApplianceSpecInfos(specs, appTreeNode.SelectionInfo.Group.EqCategoryCode, isMakerData);

                                                    vApplianceSpecInfos = list.ToList();
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case 1:
                                    {
                                        // The model-number tab takes maker and catalog from the
                                        // selected node's own selection info and has no fallback:
                                        // any missing piece leaves the list empty.
                                        var vm = this.vm.VSelectionModelNumberViewModel;
                                        if (vm != null)
                                        {
                                            if (vm.SelectedTreeNode != null)
                                            {
                                                if (vm.SelectedTreeNode is ApplianceInfoTreeNode appTreeNode)
                                                {
                                                    var maker = MasterData.Current.EqData.MakerContainer.Items.TryItem(appTreeNode.SelectionInfo.MakerUid);
                                                    if (maker != null)
                                                    {
                                                        var catalog = maker.Catalogs.TryItem(appTreeNode.SelectionInfo.MakerCatalog.Uid);
                                                        if (catalog != null)
                                                        {
                                                            var specs = ApplianceSelectionLogic.GetApplianceSpecs(catalog, appTreeNode.SelectionInfo.Group, this.vm.Project.BuildingInfo.PowerSupplyFrequency);
                                                            if (!specs.Any())
                                                            {
                                                                return vApplianceSpecInfos;
                                                            }
                                                            var list = GetFilteredApplianceSpecInfos(specs, appTreeNode.SelectionInfo.Group.EqCategoryCode, maker.IsMakerData);
                                                            vApplianceSpecInfos = list.ToList();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }

                        return vApplianceSpecInfos;
                    }
                    finally
                    {
                        // Runs on every exit, including the early returns, so the filter commands
                        // are enabled only when rows exist and no filter is applied.
                        this.vm.filterCanExecute = vApplianceSpecInfos.Count > 0 && !this.vm.isFiltter;
                    }
                }
            }

            /// <summary>
            /// Sorts specs by the values that matter for the equipment category, wraps them as rows
            /// and, if a filter flag is set, keeps only rows meeting the design values. The result
            /// is a deferred query that List materializes with ToList.
            /// </summary>
            private IEnumerable<VApplianceSpecInfo> GetFilteredApplianceSpecInfos(IList<ApplianceSpec> applianceSpecs, EqCategoryCodes eqCategoryCode, bool isMakerData)
            {
                IEnumerable<ApplianceSpec> sortedSpecs;

                // OrderBy on decimal? puts missing values before any number. Supply types order by
                // supply air volume then supply static pressure, exhaust types likewise on exhaust
                // values, and anything else by both air volumes, then both pressures.
                if (ApplianceGroup.IsVSupplyType(eqCategoryCode))
                {
                    // 給気機器
                    sortedSpecs = applianceSpecs
                        .OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.SupplyAirVolumeSea))
                        .ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.SupplyStaticPressureResultSea));
                }
                else if (ApplianceGroup.IsVExhaustType(eqCategoryCode))
                {
                    // 排気機器
                    sortedSpecs = applianceSpecs
                        .OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustAirVolumeSea))
                        .ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustStaticPressureResultSea));
                }
                else
                {
                    // 給排気機器
                    sortedSpecs = applianceSpecs
                        .OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.SupplyAirVolumeSea))
                        .ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustAirVolumeSea))
                        .ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.SupplyStaticPressureResultSea))
                        .ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustStaticPressureResultSea));
                }

                var vSpecs = sortedSpecs.Select(item => new VApplianceSpecInfo(item, isMakerData));

                if (vSpecs.Any())
                {
                    var info = vm.VAppInfo;
                    // Missing design values become 0, and missing spec values also count as 0
                    // below, so with no design value every row passes.
                    var designAirVolume = info.DesigningAirVolume.GetValueOrDefault();
                    var designStaticPressureResult = info.DesigningStaticPressureResult.GetValueOrDefault();

                    // Filter1 checks air volume and static pressure, Filter2 only air volume,
                    // Filter3 only static pressure; e.g. with design air volume 300, a spec with
                    // supply 250 is dropped by Filter1 or Filter2 but kept by Filter3.
                    if (vm.VAppInfo.VSystem.AirSectionType == VSystemAirSectionTypes.給気
                        || vm.VAppInfo.VSystem.AirSectionType == VSystemAirSectionTypes.給排気)
                    {
                        if (isFilter1 || isFilter2)
                        {
                            vSpecs = vSpecs.Where(item => item.SupplyAirVolume.GetValueOrDefault() >= designAirVolume);
                        }

                        if (isFilter1 || isFilter3)
                        {
                            vSpecs = vSpecs.Where(item => item.SupplyStaticPressureResult.GetValueOrDefault() >= designStaticPressureResult);
                        }
                    }

                    // For a combined supply and exhaust section both sides are compared with the
                    // same design values, so a row must meet them on both.
                    if (vm.VAppInfo.VSystem.AirSectionType == VSystemAirSectionTypes.排気
                        || vm.VAppInfo.VSystem.AirSectionType == VSystemAirSectionTypes.給排気)
                    {
                        if (isFilter1 || isFilter2)
                        {
                            vSpecs = vSpecs.Where(item => item.ExhaustAirVolume.GetValueOrDefault() >= designAirVolume);
                        }

                        if (isFilter1 || isFilter3)
                        {
                            vSpecs = vSpecs.Where(item => item.ExhaustStaticPressureResult.GetValueOrDefault() >= designStaticPressureResult);
                        }
                    }

                    // The unfilter flag is cleared after a rebuild that produced rows.
                    if (isUnFilter)
                    {
                        isUnFilter = false;
                    }
                }

                return vSpecs;
            }

            /// <summary>
            /// Label for the active filter, checked in the order Filter1, Filter2, Filter3; empty
            /// when none is set.
            /// </summary>
            public string ConditionText
            {
                get
                {
                    if (isFilter1)
                    {
                        return "設計風量・静圧";
                    }

                    if (isFilter2)
                    {
                        return "設計風量";
                    }

                    if (isFilter3)
                    {
                        return "設計静圧";
                    }

                    return "";
                }
            }

            /// <summary>
            /// Counts the cached rows without rebuilding, so it reflects the last read of List.
            /// </summary>
            public int RowCount => vApplianceSpecInfos is { } ? vApplianceSpecInfos.Count() : 0;

            /// <summary>
            /// Empties the cache so the next read of List rebuilds from the current tab, tree node
            /// and filter flags.
            /// </summary>
            public void Update()
            {
                vApplianceSpecInfos = new List<VApplianceSpecInfo>();
            }

            /// <summary>
            /// None of the Set methods rebuilds the list, so callers follow with
            /// UpdateVAppSpecData.
            /// </summary>
            public void SetFilter1()
            {
                isFilter1 = true;
                isFilter2 = false;
                isFilter3 = false;
                isUnFilter = false;
            }

            public void SetFilter2()
            {
                isFilter1 = false;
                isFilter2 = true;
                isFilter3 = false;
                isUnFilter = false;
            }

            public void SetFilter3()
            {
                isFilter1 = false;
                isFilter2 = false;
                isFilter3 = true;
                isUnFilter = false;
            }

            public void SetUnFilter()
            {
                isFilter1 = false;
                isFilter2 = false;
                isFilter3 = false;
                isUnFilter = true;
            }
        }

        /// <summary>
        /// Read-only row wrapper: each property reads its value from the underlying ApplianceSpec
        /// on every access.
        /// </summary>
        public class VApplianceSpecInfo
        {
            public VApplianceSpecInfo(ApplianceSpec spec, bool isMakerData)
            {
                ApplianceSpec = spec;
                IsMakerData = isMakerData;
            }

            public ApplianceSpec ApplianceSpec { get; }

            public string ModelNumber => ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelNumber);

            public string Model => ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.Model);

            public string FunNumber => ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.OptionValue1);

            public string Notch => ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.OptionValue2);

            public decimal? SupplyAirVolume => ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.SupplyAirVolumeSea);

            public decimal? ExhaustAirVolume => ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustAirVolumeSea);

            public decimal? SupplyStaticPressureResult => ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.SupplyStaticPressureResultSea);

            public decimal? ExhaustStaticPressureResult => ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustStaticPressureResultSea);

            public string PowerSupplyFrequency => ApplianceSpec.PowerSupplyFrequencyKey;

            public decimal? Phase => ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.Phase);

            public decimal? Voltage => ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.Voltage);

            public bool IsMakerData { get; }


            /// <summary>
            /// A missing URL becomes an empty string, which HyperLinkText treats as having no link.
            /// </summary>
            public string ProductInfoUrl => ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ProductInfoUrl) ?? string.Empty;

            public string HyperLinkText
            {
                get
                {
                    var hyperLinkText = ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ProductInfoText);

                    //初期値("-")
                    if (string.IsNullOrEmpty(hyperLinkText) || string.IsNullOrEmpty(ProductInfoUrl))
                    {
                        hyperLinkText = "-";
                    }

                    return hyperLinkText;
                }
            }

            /// <summary>
            /// A link shows only for maker data that has both a text and a URL, since HyperLinkText
            /// is "-" when either is missing.
            /// </summary>
            public bool IsLinkVisible
            {
                get
                {
                    //メーカー内容が "-"場合表示しない
                    if (!IsMakerData)
                    {
                        return false;
                    }
                    else if (HyperLinkText == "-")
                    {
                        return false;
                    }
                    return true;
                }
            }
        }

    }
}
