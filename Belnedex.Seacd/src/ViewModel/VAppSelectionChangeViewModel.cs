/*
 * Backs a dialog that lets the user pick a catalog appliance spec for one ventilation unit.
 * Catalogs flagged for this appliance type are narrowed step by step through maker, equipment type
 * and publication date, and these three setters all funnel into one selected catalog whose UID is
 * saved to AppConfig. Each catalog gets a tree of appliance groups, and the chosen tree node
 * drives a spec list that can be narrowed by design air volume and static pressure. The lookup
 * lists are cached and cleared together by Update. The static UpdateVAppInfo writes the chosen
 * spec into the project and records the choice per appliance type, and the constructor reads that
 * record back the next time the unit has no selection info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.EqDataModel;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System.Windows;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// ビューモデルです。
    /// </summary>
    public class VAppSelectionChangeViewModel : ViewModelBase
    {
        #region フィールド

        /// <summary>
        /// Every catalog of every maker in the master data, plus the placeholder catalog when the
        /// saved selection has none. RegisterTreeNode looks up full catalogs here by UID.
        /// </summary>
        private readonly IList<ApplianceMakerCatalog> allMakerCatalogs;
        /// <summary>
        /// Only the catalogs this dialog may offer, built by CreateVAppMakerCatalogs. Every
        /// dropdown, history check and tree lookup is restricted to this list.
        /// </summary>
        private readonly IList<ApplianceMakerCatalogEx> vAppMakerCatalogs;
        /// <summary>
        /// The single current selection. Maker, equipment type and publication date are all read
        /// from it.
        /// </summary>
        private ApplianceMakerCatalogEx selectedMakerCatalog;
        /// <summary>
        /// Cached maker dropdown source. Update sets it to null so that the next read rebuilds it.
        /// </summary>
        private IDictionary<Guid, string> applianceMakers;
        /// <summary>
        /// Cached equipment-type dropdown source for the selected maker. Update clears it.
        /// </summary>
        private IDictionary<string, string> eqTypeKeys;
        /// <summary>
        /// Cached publication-date list for the selected maker and equipment type. Update clears
        /// it.
        /// </summary>
        private IList<string> publicationDates;
        /// <summary>
        /// Lazily built view of sourceTreeNodes, keeping only keys that are in vAppMakerCatalogs.
        /// Update clears it.
        /// </summary>
        private IDictionary<Guid, IList<TreeNodeBase>> treeNodes;
        private TreeNodeBase selectedTreeNode;
        /// <summary>
        /// True from the constructor until the first time VApplianceSpecData.List builds rows for a
        /// tree node. That first build consumes the flag and may then show only the unit's current
        /// spec.
        /// </summary>
        private bool isInitialize;
        /// <summary>
        /// Generated per instance before AddNoMakerCatalog runs, so the placeholder catalog gets
        /// the same UID in both catalog lists.
        /// </summary>
        private Guid noMakerCatalogUid;
        /// <summary>
        /// Tree nodes built for each catalog UID, created once per catalog by RegisterTreeNode and
        /// never cleared, so switching back to a catalog reuses its nodes.
        /// </summary>
        private readonly IDictionary<Guid, IList<TreeNodeBase>> sourceTreeNodes = new Dictionary<Guid, IList<TreeNodeBase>>();
        /// <summary>
        /// Maps a maker UID to the catalog last selected for that maker. SelectedApplianceMakerUid
        /// uses it to return to that catalog.
        /// </summary>
        private readonly IDictionary<Guid, Guid> makerCatalogHistories = new Dictionary<Guid, Guid>();
        /// <summary>
        /// Enables the filter and unfilter commands. It is recomputed whenever SelectedTreeNode
        /// changes.
        /// </summary>
        private bool isFilter = true;

        #endregion

        #region コンストラクタ
        /// <summary>
        /// 実行する際のコンストラクタです。
        /// </summary>
        /// <param name="project"></param>
        /// <param name="vApplianceInfo"></param>
        public VAppSelectionChangeViewModel(Model.Project project, VApplianceInfo vApplianceInfo)
        {
            // The steps below must run in this order. The catalog lists have to exist before a
            // selection is chosen, and VAppSpecData has to exist before any setter that reaches
            // SelectedTreeNode, because that setter calls VAppSpecData.Update.
            this.Project = project;

            this.VAppInfo = vApplianceInfo;
            this.VAppGrid = new VApplianceGrid(this);

            // A HashSet removes any catalog reached through more than one maker.
            var makerCatalogs = new HashSet<ApplianceMakerCatalog>(MasterData.Current.EqData.MakerContainer.Items.SelectMany(maker => maker.Catalogs));
            // The UID has to be assigned before AddNoMakerCatalog reads it.
            // CreateVAppMakerCatalogs later adds a second placeholder with this same UID.
            this.noMakerCatalogUid = Guid.NewGuid();
            this.AddNoMakerCatalog(makerCatalogs);

            this.allMakerCatalogs = makerCatalogs.ToList();
            this.vAppMakerCatalogs = this.CreateVAppMakerCatalogs();
            // Chooses the starting catalog from the UID saved in AppConfig, falling back step by
            // step. It then builds that catalog's tree and records it in the maker history.
            this.selectedMakerCatalog = this.GetSelectedApplianceMakerCatalog();
            this.RegisterTreeNode(this.selectedMakerCatalog.Uid);
            this.RegisterMakerCatalog(this.selectedMakerCatalog.MakerUid, this.selectedMakerCatalog.Uid);

            // Set just before VAppSpecData is created so that the first List build for a tree node
            // applies the old-catalog check.
            this.isInitialize = true;
            this.VAppSpecData = new VApplianceSpecData(this);

            // With no saved selection on the unit, the last choice made for the same appliance
            // type during this process is restored, if UpdateVAppInfo recorded one.
            if (this.VAppInfo.SelectionInfo == null)
            {
                if (selectionCatalogInfos.TryGetValue(vApplianceInfo.VSystem.AppType, out var selectionCatalogInfo))
                {
                    // Maker, then type, then date: each setter searches only within what the
                    // previous setter selected, so this order matters. A value with no match
                    // leaves the current selection unchanged, because SelectedMakerCatalog ignores
                    // null.
                    this.SelectedApplianceMakerUid = selectionCatalogInfo.ApplianceMakerUid;
                    this.SelectedEqTypeKey = selectionCatalogInfo.EqTypeKey;
                    this.SelectedPublicationDate = selectionCatalogInfo.PublicationDate;

                    // Searches each root node depth-first for the leaf with the remembered group
                    // key, then selects it and expands its ancestors so that it is visible.
                    foreach (TreeNodeBase node in this.ApplianceTreeNodes)
                    {
                        this.SelectedTreeNode = this.GetTreeNode(node, selectionCatalogInfo.GroupKey);
                        if (this.SelectedTreeNode != null)
                        {
                            this.SelectedTreeNode.IsSelected = true;
                            this.SetIsExpanded(this.SelectedTreeNode);
                            break;
                        }
                    }
                    // VAppSpecData.List is rebuilt here for the node chosen above, so the
                    // remembered spec is matched by key among the current rows.
                    var specInfo = this.VAppSpecData.List.FirstOrDefault(item => item.ApplianceSpec.Key == selectionCatalogInfo.SpecKey);
                    if (specInfo != null)
                    {
                        this.SelectedSpecItem = specInfo.ApplianceSpec;
                    }
                }
            }
            else
            {
                // FirstOrDefault on a dictionary returns a default pair when nothing matches. The
                // default key is Guid.Empty, which the setter treats as a maker with no catalog
                // and ignores.
                var vSelectedApplianceMaker = this.ApplianceMakers.FirstOrDefault(item => item.Key == this.VAppInfo.SelectionInfo.MakerUid);
                this.SelectedApplianceMakerUid = vSelectedApplianceMaker.Key;

                var vSelectedEqType = this.EqTypeKeys.FirstOrDefault(item => item.Key == this.VAppInfo.SelectionInfo.CatalogEqTypeKey);
                this.SelectedEqTypeKey = vSelectedEqType.Key;

                // The tree node and spec are restored only when the saved issue date is one of the
                // dates offered for the current maker and type. Otherwise the dialog opens with no
                // node selected.
                if (this.PublicationDates.Contains(this.VAppInfo.SelectionInfo.CatalogIssuedDate))
                {
                    this.SelectedPublicationDate = this.VAppInfo.SelectionInfo.CatalogIssuedDate;

                    foreach (TreeNodeBase node in this.ApplianceTreeNodes)
                    {
                        this.SelectedTreeNode = this.GetTreeNode(node, this.VAppInfo.SelectionInfo.Group.Key);
                        if (this.SelectedTreeNode != null)
                        {
                            this.SelectedTreeNode.IsSelected = true;
                            this.SetIsExpanded(this.SelectedTreeNode);
                            break;
                        }
                    }

                    // Matches by key against the unit's existing spec, so the row already in use
                    // is preselected and OK is enabled at once.
                    var selectedSpecItem = this.VAppSpecData.List.FirstOrDefault(item => item.ApplianceSpec.Key == this.VAppInfo.ApplianceInfo.Spec.Key);
                    if (selectedSpecItem != null)
                    {
                        this.SelectedSpecItem = selectedSpecItem.ApplianceSpec;
                    }
                }
            }

            this.Filter1Command = new DelegateCommand(this.Filter1CanExecute, this.Filter1Execute);
            this.Filter2Command = new DelegateCommand(this.Filter2CanExecute, this.Filter2Execute);
            this.Filter3Command = new DelegateCommand(this.Filter3CanExecute, this.Filter3Execute);
            this.UnfilterCommand = new DelegateCommand(this.UnFilterCanExecute, this.UnFilterExecute);
            this.OkCommand = new DelegateCommand(this.OkCanExecute, this.OkExecute);
            // Cancel is always available.
            this.CancelCommand = new DelegateCommand(() => { return true; }, this.CloseView);
        }

        #endregion

        /// <summary>
        /// プロジェクトを取得します。
        /// </summary>
        public Project Project { get; private set; }

        /// <summary>
        /// 全熱換気扇情報を取得します。
        /// </summary>
        public VApplianceInfo VAppInfo { get; private set; }

        /// <summary>
        /// 全熱換気扇情報グリッドを取得します。
        /// </summary>
        public VApplianceGrid VAppGrid { get; private set; }

        /// <summary>
        /// 全熱換気扇仕様情報を取得します。
        /// </summary>
        public VApplianceSpecData VAppSpecData { get; private set; }

        /// <summary>
        /// ツリーノードコレクションを取得します。
        /// </summary>
        private IDictionary<Guid, IList<TreeNodeBase>> TreeNodes
        {
            // Built on first read after each Update. Only keys present in vAppMakerCatalogs are
            // copied, so a tree built earlier for a catalog outside that list is never returned.
            get
            {
                if (this.treeNodes == null)
                {
                    this.treeNodes = new Dictionary<Guid, IList<TreeNodeBase>>();
                    foreach (var dicItem in this.sourceTreeNodes)
                    {
                        if (this.vAppMakerCatalogs.Any(catalog => catalog.Uid == dicItem.Key))
                            this.treeNodes.Add(dicItem.Key, dicItem.Value);
                    }
                }

                return this.treeNodes;
            }
        }

        /// <summary>
        /// 選択されているカタログを取得または設定します。
        /// </summary>
        private ApplianceMakerCatalogEx SelectedMakerCatalog
        {
            get
            {
                return this.selectedMakerCatalog;
            }
            // A null value, which the dependent setters pass when their search finds nothing, is
            // ignored. Setting the same catalog again does nothing.
            set
            {
                var newValue = value;
                if (newValue == null)
                    return;
                if (this.selectedMakerCatalog != newValue)
                {
                    this.RegisterMakerCatalog(newValue.MakerUid, newValue.Uid);
                    this.selectedMakerCatalog = newValue;
                    // Saves the choice to the config file at once, so
                    // GetSelectedApplianceMakerCatalog opens on this catalog next time.
                    AppConfig.Current.SetValue("VMakerCatalogLastChoiceUid", this.selectedMakerCatalog.Uid.ToString());
                    AppConfig.Current.SaveFile();
                    // Clears every cached list so that the dropdowns and tree are rebuilt for the
                    // new catalog. OnBindReset then makes the view read them again.
                    this.Update();
                    this.OnBindReset();
                }
            }
        }

        /// <summary>
        /// メーカー名のリストを取得します。
        /// </summary>
        public IDictionary<Guid, string> ApplianceMakers
        {
            // Holds one entry per maker, keeping the title from that maker's first catalog in
            // vAppMakerCatalogs order.
            get
            {
                if (this.applianceMakers == null)
                {
                    var dic = new Dictionary<Guid, string>();
                    foreach (var catalog in this.vAppMakerCatalogs)
                    {
                        if (dic.ContainsKey(catalog.MakerUid) == false)
                        {
                            dic.Add(catalog.MakerUid, catalog.MakerTitle);
                        }
                    }
                    this.applianceMakers = dic;
                }
                return this.applianceMakers;
            }
        }

        /// <summary>
        /// 選択されたメーカーのIDを取得または設定します。
        /// </summary>
        public Guid? SelectedApplianceMakerUid
        {
            get
            {
                // Never null, because the selected catalog always has a maker UID.
                return this.SelectedMakerCatalog.MakerUid;
            }
            set
            {
                // A null value becomes Guid.Empty, which matches no catalog, so nothing changes.
                var newUid = value.GetValueOrDefault();
                if (newUid != this.SelectedMakerCatalog.MakerUid)
                {
                    // Defaults to the maker's first catalog but prefers the one last used with
                    // that maker. For example, if the user picked maker A's second catalog, then
                    // maker B, then A again, A's second catalog comes back.
                    var newCatalogs = this.vAppMakerCatalogs.FirstOrDefault(item => item.MakerUid == newUid);
                    if (newCatalogs != null)
                    {
                        var setCatalogUid = newCatalogs.Uid;
                        if (this.makerCatalogHistories.ContainsKey(newUid))
                        {
                            var tempCatalogUid = this.makerCatalogHistories[newUid];
                            if (this.vAppMakerCatalogs.Any(item => item.Uid == tempCatalogUid) == true)
                            {
                                setCatalogUid = tempCatalogUid;
                            }
                        }
                        this.SelectedMakerCatalog = this.vAppMakerCatalogs.FirstOrDefault(item => item.Uid == setCatalogUid);
                    }
                }
            }
        }

        /// <summary>
        /// 設備種別キーリストを取得します。
        /// </summary>
        public IDictionary<string, string> EqTypeKeys
        {
            get
            {
                if (this.eqTypeKeys == null)
                {
                    var dic = new Dictionary<string, string>();
                    // Limited to the selected maker's catalogs. Duplicate type keys keep the name
                    // from the first catalog that has them.
                    foreach (var catalog in this.vAppMakerCatalogs.Where(item => item.MakerUid == this.SelectedApplianceMakerUid))
                    {
                        if (dic.ContainsKey(catalog.EqTypeKey) == false)
                        {
                            dic.Add(catalog.EqTypeKey, catalog.Name);
                        }
                    }
                    this.eqTypeKeys = dic;
                }
                return this.eqTypeKeys;
            }
        }

        /// <summary>
        /// 設備種別キーを取得または設定します。
        /// </summary>
        public string SelectedEqTypeKey
        {
            get
            {
                return this.SelectedMakerCatalog.EqTypeKey;
            }
            // Keeps the current maker and takes the first catalog of that maker with the new type.
            // If none exists, the null result is ignored by SelectedMakerCatalog.
            set
            {
                var newCatalogGroupKey = value;
                if (newCatalogGroupKey != this.SelectedMakerCatalog.EqTypeKey)
                {
                    var oldCatalog = this.SelectedMakerCatalog;
                    var newCatalog = this.vAppMakerCatalogs.FirstOrDefault(item => item.MakerUid == oldCatalog.MakerUid && item.EqTypeKey == newCatalogGroupKey);
                    this.SelectedMakerCatalog = newCatalog;
                }
            }
        }

        /// <summary>
        /// 発行年月リストを取得します。
        /// </summary>
        public IList<string> PublicationDates
        {
            get
            {
                if (this.publicationDates == null)
                {
                    // Dates come from the catalogs matching both the selected maker and the
                    // selected type, in list order. Duplicates are not removed.
                    this.publicationDates = this.vAppMakerCatalogs.Where(item => item.MakerUid == this.SelectedApplianceMakerUid && item.EqTypeKey == this.SelectedEqTypeKey).Select(item => item.PublicationDate).ToList();
                }
                return this.publicationDates;
            }
        }

        /// <summary>
        /// 発行年月を取得または設定します。
        /// </summary>
        public string SelectedPublicationDate
        {
            get
            {
                return this.SelectedMakerCatalog.PublicationDate;
            }
            // Finds the catalog with the current maker, the current type and this date. If there
            // is no match, the selection stays as it is.
            set
            {
                var newPublicationDate = value;
                if (newPublicationDate != this.SelectedMakerCatalog.PublicationDate)
                {
                    this.SelectedMakerCatalog = this.vAppMakerCatalogs.FirstOrDefault(item => item.MakerUid == this.SelectedApplianceMakerUid && item.EqTypeKey == this.SelectedEqTypeKey && item.PublicationDate == newPublicationDate);
                }
            }
        }

        /// <summary>
        /// 選択されている機器ツリーノードのコレクションを取得します。
        /// </summary>
        public IList<TreeNodeBase> ApplianceTreeNodes
        {
            // Each read calls RegisterTreeNode, which also runs Update, so reading this property
            // clears the other cached lists. The result is a new list, so changing it does not
            // change the stored nodes.
            get
            {
                return this.GetApplianceTreeNodes(this.SelectedMakerCatalog.Uid);
            }
        }

        /// <summary>
        /// 選択されているツリーノードを取得または設定します。
        /// </summary>
        public TreeNodeBase SelectedTreeNode
        {
            get
            {
                return this.selectedTreeNode;
            }
            // Any change clears the spec list so that it is rebuilt for the new node.
            set
            {
                if (this.selectedTreeNode != value)
                {
                    this.selectedTreeNode = value;
                    this.VAppSpecData.Update();

                    if (this.selectedTreeNode != null)
                    {
                        // A leaf appliance node enables filtering when its catalog is the latest
                        // one, or when old appliances are shown. Any other node, or null, disables
                        // filtering.
                        if (this.selectedTreeNode is ApplianceInfoTreeNode treeNode && treeNode != null)
                        {
                            if (AppConfig.Current.GetValue("VOldApplianceVisible", false) == false)
                            {
                                // Searches the live master data for the node's catalog by type key
                                // and issue date. If there is no match, for example for the
                                // placeholder node, filtering is turned off.
                                var appliancesMaker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == this.SelectedApplianceMakerUid);
                                var selectedCatalog = appliancesMaker.Catalogs.FirstOrDefault(item => item.EqTypeKey == treeNode.SelectionInfo.CatalogEqTypeKey && item.IssuedDate == treeNode.SelectionInfo.CatalogIssuedDate);
                                if (selectedCatalog == null)
                                    this.isFilter = false;
                                else
                                    this.isFilter = selectedCatalog.IsLatest;
                            }
                            else
                            {
                                this.isFilter = true;
                            }

                            // Choosing a new appliance node always clears any active air volume or
                            // pressure filter.
                            this.VAppSpecData.SetUnFilter();
                        }
                        else
                        {
                            this.isFilter = false;
                        }
                    }
                    else
                    {
                        this.isFilter = false;
                    }

                    // Tells the view to read the spec list again, which rebuilds it through
                    // VApplianceSpecData.List.
                    this.OnPropertyChanged("VAppSpecData");
                }
            }
        }

        /// <summary>
        /// 選択されている仕様項目を取得または設定します。
        /// </summary>
        public ApplianceSpec SelectedSpecItem { get; set; }

        /// <summary>
        /// ツリーで選択した項目がリストボックスで選択した項目と一致するかどうかを取得します。
        /// </summary>
        public bool IsHitTreeCatalog
        {
            // Compares against the unit's saved selection only when SelectionInfoExists is false.
            // That happens only when SelectionInfo is not null, so dereferencing it here is
            // guarded.
            get
            {
                if (this.VAppInfo.SelectionInfoExists == false)
                {
                    // True when the current maker, type and date are those of the saved catalog.
                    // CreateApplianceTreeNodes then shows only the saved group.
                    if (this.SelectedApplianceMakerUid == this.VAppInfo.SelectionInfo.MakerUid && this.SelectedEqTypeKey == this.VAppInfo.SelectionInfo.CatalogEqTypeKey && this.SelectedPublicationDate == this.VAppInfo.SelectionInfo.CatalogIssuedDate)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #region プライベートメソッド

        /// <summary>
        /// メーカー紐づけ情報から全熱換気扇関連のメーカー機器カタログのリストを作成します。
        /// </summary>
        private IList<ApplianceMakerCatalogEx> CreateVAppMakerCatalogs()
        {
            // Catalogs that are latest and contain this appliance type are always added. With the
            // VOldApplianceVisible config flag, older ones are added as well. The HashSet prevents
            // a catalog from appearing twice.
            var catalogs = new HashSet<ApplianceMakerCatalog>();
            foreach (var maker in MasterData.Current.EqData.MakerContainer.Items)
            {
                foreach (var catalog in maker.Catalogs.Where(item => item.IsLatest && item.VApplianceExists == true))
                    catalogs.Add(catalog);

                if (AppConfig.Current.GetValue("VOldApplianceVisible", false) == true)
                {
                    foreach (var catalog in maker.Catalogs.Where(item => item.VApplianceExists == true))
                        catalogs.Add(catalog);
                }
                else
                {
                    // With old appliances hidden, the unit's own saved catalog is still added when
                    // it is out of date or absent. SelectionInfoExists is false only when
                    // SelectionInfo is not null.
                    if (this.VAppInfo.SelectionInfoExists == false && maker.Uid == this.VAppInfo.SelectionInfo.MakerUid)
                    {
                        var itmes = maker.Catalogs.Where(item => item.VApplianceExists == true && item.Uid == this.VAppInfo.SelectionInfo.Group.CatalogUid);
                        foreach (var item in itmes)
                        {
                            catalogs.Add(item);
                        }
                    }
                }
            }

            this.AddNoMakerCatalog(catalogs);

            // Catalogs with maker data are dropped in the free edition, leaving only catalogs
            // whose maker is not maker data. Each remaining catalog is wrapped for binding.
            return catalogs.Where(catalog => !catalog.Maker.IsMakerData || Root.EditionMode != EditionManager.EditionModes.Free).Select(catalog => new ApplianceMakerCatalogEx(catalog)).ToList();
        }

        /// <summary>
        /// 全熱換気扇情報に設定されているメーカーカタログが現行のメーカー機器カタログに存在しない場合に、"(存在しない)"のメーカーカタログを追加します。
        /// </summary>
        /// <param name="catalogs">メーカー機器カタログの一覧</param>
        private void AddNoMakerCatalog(HashSet<ApplianceMakerCatalog> catalogs)
        {
            // Adds a placeholder catalog only when the saved selection's type key, type name and
            // issue date all equal the "－" marker. The placeholder uses the saved maker and the
            // instance's fixed UID.
            var selectionInfo = this.VAppInfo.SelectionInfo;
            if (selectionInfo != null
                && selectionInfo.CatalogEqTypeKey == "－"
                && selectionInfo.CatalogEqTypeName == "－"
                && selectionInfo.CatalogIssuedDate == "－")
            {
                var noMakerCatalog = new ApplianceMakerCatalog
                {
                    Uid = this.noMakerCatalogUid,
                    Maker = selectionInfo.Maker,
                    EqTypeKey = selectionInfo.CatalogEqTypeKey,
                    EqTypeName = selectionInfo.CatalogEqTypeName,
                    IssuedDate = selectionInfo.CatalogIssuedDate,
                };
                catalogs.Add(noMakerCatalog);
            }
        }

        /// <summary>
        /// 機器ツリーノードのリストを取得します。
        /// </summary>
        /// <param name="catalogUid">メーカー機器カタログのＩＤ</param>
        /// <returns>機器ツリーノードのリスト</returns>
        private IList<TreeNodeBase> GetApplianceTreeNodes(Guid catalogUid)
        {
            // Builds the catalog's tree if it is missing, then reads it through TreeNodes. An
            // unknown UID yields an empty list.
            this.RegisterTreeNode(catalogUid);
            var treeNodes = new List<TreeNodeBase>();
            if (this.TreeNodes.ContainsKey(catalogUid) == true)
            {
                treeNodes = new List<TreeNodeBase>(this.TreeNodes[catalogUid]);
            }
            return treeNodes;
        }

        /// <summary>
        /// 機器ツリーノードのリストを作成します。
        /// </summary>
        /// <param name="catalog">メーカー機器カタログ</param>
        /// <returns>機器ツリーノードのリスト</returns>
        private IList<TreeNodeBase> CreateApplianceTreeNodes(ApplianceMakerCatalog catalog)
        {
            var items = new List<TreeNodeBase>();
            try
            {
                IEnumerable<ApplianceGroup> applianceGroups = null;
                // Since && binds before ||, this branch is taken for the "－" placeholder catalog
                // or any catalog without an entity. It yields one node named as absent from the
                // master, carrying the unit's saved selection.
                if (catalog.EqTypeKey == "－" && catalog.EqTypeName == "－" && catalog.IssuedDate == "－" || catalog.Entity == null)
                {
                    // With no saved selection, applianceGroups stays null, so Any() below throws.
                    // The empty catch then leaves items empty.
                    if (this.VAppInfo.SelectionInfo != null)
                    {
                        var imageSize = new ApplianceInfoTreeNode.ImageSize(32.0, 32.0);
                        var treeNode = new ApplianceInfoTreeNode("(マスターに存在しない)", imageSize);
                        treeNode.SelectionInfo = this.VAppInfo.SelectionInfo;
                        items.Add(treeNode);
                        return ApplianceInfoTreeNode.GetSimplifiedTreeNodeList(items);
                    }
                }
                else if (this.VAppInfo == null)
                {
                    applianceGroups = catalog.Entity.ApplianceGroups.Where(group => group != null && ApplianceGroup.IsVAppliance(group.EqCategoryCode) && group.CatalogUid == catalog.Uid);
                }
                else if (this.IsHitTreeCatalog)
                {
                    // When the dropdowns point at the saved catalog, the tree shows only the saved
                    // group.
                    applianceGroups = catalog.Entity.ApplianceGroups.Where(group => group != null && ApplianceGroup.IsVAppliance(group.EqCategoryCode) && group.Key == this.VAppInfo.SelectionInfo.Group.Key);
                }
                else
                {
                    // Otherwise the tree shows the catalog's groups of this appliance category
                    // that the unit's system accepts.
                    applianceGroups = catalog.Entity.ApplianceGroups.Where(group => group != null && ApplianceGroup.IsVAppliance(group.EqCategoryCode) && group.CatalogUid == catalog.Uid && this.VAppInfo.VSystem.IsTargetVCategory(group) == true);
                }

                if (applianceGroups.Any())
                {
                    var imageSize = new ApplianceInfoTreeNode.ImageSize(32.0, 32.0);
                    var filteredItems = ApplianceInfoTreeNode.CreateApplianceGroupNodeList(catalog, applianceGroups, 0, imageSize);
                    items.AddRange(filteredItems);
                }
            }
            catch
            {
            }
            // Any exception raised while building is discarded. What was collected, possibly
            // nothing, is still simplified and returned.
            return ApplianceInfoTreeNode.GetSimplifiedTreeNodeList(items);
        }

        /// <summary>
        /// 機器ツリーノードを登録します。
        /// </summary>
        /// <param name="catalogUid">メーカー機器カタログのＩＤ</param>
        private void RegisterTreeNode(Guid catalogUid)
        {
            // A tree is built only for offered catalogs, and only once per UID. The full catalog
            // comes from allMakerCatalogs because the wrapped one has no entity.
            if (this.vAppMakerCatalogs.Any(item => item.Uid == catalogUid) == true && this.sourceTreeNodes.ContainsKey(catalogUid) == false)
            {
                var catalog = this.allMakerCatalogs.FirstOrDefault(item => item.Uid == catalogUid);
                var treeNodes = this.CreateApplianceTreeNodes(catalog);
                this.sourceTreeNodes.Add(catalogUid, treeNodes);
            }
            // Runs even when nothing was built, so every call clears the cached dropdown lists and
            // the tree view.
            this.Update();
        }

        /// <summary>
        /// 選択されているメーカー機器カタログを取得します。
        /// </summary>
        /// <returns>選択されているメーカー機器カタログ</returns>
        private ApplianceMakerCatalogEx GetSelectedApplianceMakerCatalog()
        {
            var catalogUid = Guid.Empty;
            // A missing or unparsable saved value leaves catalogUid as Guid.Empty, which matches
            // no catalog.
            Guid.TryParse(AppConfig.Current.GetValue("VMakerCatalogLastChoiceUid", (string)null), out catalogUid);
            var catalog = this.allMakerCatalogs.FirstOrDefault(item => item.Uid == catalogUid);
            // Falls back in three steps: the exact saved catalog, then the same maker and type,
            // then the same maker. The catalog lookups use ?. because the saved catalog may be
            // absent.
            Func<ApplianceMakerCatalogEx, bool> predicate = (item => item.Uid == catalogUid);
            if (this.vAppMakerCatalogs.Any(predicate) == false)
            {
                predicate = (item => item.MakerUid == catalog?.Maker?.Uid && item.EqTypeKey == catalog?.EqTypeKey);
            }
            if (this.vAppMakerCatalogs.Any(predicate) == false)
            {
                predicate = (item => item.MakerUid == catalog?.Maker?.Uid);
            }
            // As a last resort the first offered catalog is used. The list must hold at least one
            // catalog, since the result is dereferenced next.
            var vApplianceMakerCatalog = this.vAppMakerCatalogs.FirstOrDefault(predicate) ?? this.vAppMakerCatalogs.FirstOrDefault();
            this.RegisterMakerCatalog(vApplianceMakerCatalog.MakerUid, vApplianceMakerCatalog.Uid);
            return vApplianceMakerCatalog;
        }

        /// <summary>
        /// メーカー機器カタログを登録します。
        /// </summary>
        /// <param name="makerUid">メーカーのＩＤ</param>
        /// <param name="catalogUid">メーカー機器カタログのＩＤ</param>
        private void RegisterMakerCatalog(Guid makerUid, Guid catalogUid)
        {
            // The indexer overwrites any earlier entry, so each maker keeps only its latest
            // catalog.
            this.makerCatalogHistories[makerUid] = catalogUid;
        }

        /// <summary>
        /// ツリーノードを取得します。
        /// </summary>
        /// <param name="treeNode">ツリーノード</param>
        /// <param name="groupKey">グループキー</param>
        /// <returns>ツリーノード</returns>
        private TreeNodeBase GetTreeNode(TreeNodeBase treeNode, string groupKey)
        {
            // Only leaves are compared by group key, and each leaf is treated as an
            // ApplianceInfoTreeNode. Branches are searched child by child and the first match is
            // returned.
            if (treeNode.HaveChildren == false && (treeNode as ApplianceInfoTreeNode).SelectionInfo.Group.Key == groupKey)
            {
                return treeNode;
            }

            foreach (var item in treeNode.Children)
            {
                var node = this.GetTreeNode(item, groupKey);
                if (node != null)
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// プロパティを展開されている状態に設定します。
        /// </summary>
        /// <param name="treeNode">設定対象となるツリーノード</param>
        private void SetIsExpanded(TreeNodeBase treeNode)
        {
            // Expands the node and then each ancestor up to the root, so a selected leaf is
            // visible in the tree.
            treeNode.IsExpanded = true;
            if (treeNode.Parent != null)
            {
                this.SetIsExpanded(treeNode.Parent);
            }
        }

        #endregion //プライベートメソッド

        /// <summary>
        /// プロパティを更新します。
        /// </summary>
        public override void Update()
        {
            // Clears only the lazily built lists. sourceTreeNodes, the selection and the maker
            // history are kept.
            this.treeNodes = null;
            this.applianceMakers = null;
            this.eqTypeKeys = null;
            this.publicationDates = null;
        }

        #region Command

        public ICommand Filter1Command { get; }
        public ICommand Filter2Command { get; }
        public ICommand Filter3Command { get; }
        public ICommand UnfilterCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Enabled only when the spec list currently has rows and the selected node allows
        /// filtering. RowCount reads the cached list, so it returns 0 right after
        /// VAppSpecData.Update until the list is read again.
        /// </summary>
        private bool Filter1CanExecute()
        {
            if (this.VAppSpecData.RowCount > 0 && this.isFilter == true)
                return true;
            return false;
        }
        /// <summary>
        /// Sets the flags first, then drops the cached rows. The property change makes the view
        /// rebuild them with the new filter.
        /// </summary>
        private void Filter1Execute()
        {
            this.VAppSpecData.SetFilter1();
            this.VAppSpecData.Update();
            this.OnPropertyChanged("VAppSpecData");
        }
        private bool Filter2CanExecute()
        {
            if (this.VAppSpecData.RowCount > 0 && this.isFilter == true)
                return true;
            return false;
        }
        private void Filter2Execute()
        {
            this.VAppSpecData.SetFilter2();
            this.VAppSpecData.Update();
            this.OnPropertyChanged("VAppSpecData");
        }
        private bool Filter3CanExecute()
        {
            if (this.VAppSpecData.RowCount > 0 && this.isFilter == true)
                return true;
            return false;
        }
        private void Filter3Execute()
        {
            this.VAppSpecData.SetFilter3();
            this.VAppSpecData.Update();
            this.OnPropertyChanged("VAppSpecData");
        }
        /// <summary>
        /// ConditionText is non-empty only while one of the three filters is active, so unfiltering
        /// is offered only when there is something to clear.
        /// </summary>
        private bool UnFilterCanExecute()
        {
            if (string.IsNullOrWhiteSpace(this.VAppSpecData.ConditionText) == false && isFilter == true)
                return true;
            return false;
        }
        private void UnFilterExecute()
        {
            this.VAppSpecData.SetUnFilter();
            this.VAppSpecData.Update();
            this.OnPropertyChanged("VAppSpecData");
        }

        /// <summary>
        /// OK needs a chosen spec row. Cancel does not.
        /// </summary>
        private bool OkCanExecute()
        {
            if (this.SelectedSpecItem == null)
                return false;
            return true;
        }

        private void OkExecute()
        {
            this.EnterCloseView();
        }

        #endregion

        #region 静的メソッド

        /// <summary>
        /// 選択した情報を</br>
        /// プロジェクトに登録された全熱換気扇情報を更新します。
        /// </summary>
        /// <param name="project">対象プロジェクト</param>
        /// <param name="vAppInfo">対象の全熱換気扇情報モデル</param>
        /// <param name="treeNode">対象ツリーノード</param>
        /// <param name="spec">選択したスペック情報</param>
        public static void UpdateVAppInfo(Project project, VApplianceInfo vAppInfo, TreeNodeBase treeNode, ApplianceSpec spec)
        {
            // A newly created appliance record always has a count of one.
            var machineCount = 1;
            {
                // Copies the chosen spec while project recording is paused. The copy, not the
                // catalog spec itself, is changed below and stored on the unit.
                Model.Project.PauseRecord();
                var oldSpec = spec.DeepClone<ApplianceSpec>();
                Model.Project.ResumeRecord();

                ApplianceInfoTreeNode applianceInfoNode = treeNode as ApplianceInfoTreeNode;
                var isUpdateSpec = true;

                if (vAppInfo.ApplianceInfo == null)
                {
                    vAppInfo.ApplianceInfo = new ApplianceInfo()
                    {
                        VSystemUid = vAppInfo.VSystem.Uid,
                        Count = machineCount,
                    };
                }
                else
                {
                    // The existing record is removed from the project first and added back after
                    // it is updated.
                    project.ApplianceContainer.RemoveAppInfo(vAppInfo.ApplianceInfo.Uid);
                    // For non-maker data with the same spec key, the unit keeps its current spec
                    // object and UpdateSpec is skipped, so values already on that spec stay as
                    // they are.
                    if (applianceInfoNode.SelectionInfo.IsMakerData == false && vAppInfo.ApplianceInfo.Spec.Key == oldSpec.Key)
                    {
                        oldSpec = vAppInfo.ApplianceInfo.Spec;
                        isUpdateSpec = false;
                    }
                }

                if (applianceInfoNode.SelectionInfo.IsMakerData == true)
                {
                    // A catalog spec from maker data turns off automatic selection for this
                    // appliance.
                    vAppInfo.ApplianceInfo.AutoSelectionTarget = ModelConstants.AutoSelectionTargets.None;
                }

                if (isUpdateSpec)
                {
                    // Runs only when a new spec object is being stored.
                    VSelectionV2GridViewModel.UpdateSpec(vAppInfo.VSystem.AppType, oldSpec);
                }

                if (applianceInfoNode.SelectionInfo != null && applianceInfoNode.SelectionInfo.IsMakerData == false)
                {
                    // Non-maker specs get the unit's design air volume. Specs with total heat
                    // exchange also get enthalpy exchange efficiencies from config, defaulting to
                    // 50 for both cooling and heating.
                    ApplianceContainer.SetAirVolume(oldSpec, vAppInfo.VSystem.AirSectionType, vAppInfo.DesigningAirVolume);
                    if (ApplianceGroup.HasTotalHeatExchangeFunction(applianceInfoNode.SelectionInfo.Group.EqCategoryCode))
                    {
                        var value1 = AppConfig.Current.GetValue("DefaultEnthalpyExchangeEfficiencyCooling", 50.0M);
                        oldSpec.SetValue(ApplianceSpecItemKeys.EnthalpyExchangeEfficiencyCooling, value1);
                        var value2 = AppConfig.Current.GetValue("DefaultEnthalpyExchangeEfficiencyHeating", 50.0M);
                        oldSpec.SetValue(ApplianceSpecItemKeys.EnthalpyExchangeEfficiencyHeating, value2);
                    }
                }

                vAppInfo.ApplianceInfo.Spec = oldSpec;

                // Reuses an equal selection record already in the project, or adds this one, so
                // that the appliance refers to one shared selection UID.
                var selectionInfo = project.ApplianceContainer.SelectionInfos.FirstOrDefault(item => item.Equals(applianceInfoNode.SelectionInfo));
                if (selectionInfo == null)
                {
                    project.ApplianceContainer.AddSelectionInfo(applianceInfoNode.SelectionInfo);
                    vAppInfo.ApplianceInfo.SelectionInfoUid = applianceInfoNode.SelectionInfo.Uid;
                }
                else
                {
                    vAppInfo.ApplianceInfo.SelectionInfoUid = selectionInfo.Uid;
                }

                project.ApplianceContainer.AddApplianceInfos(vAppInfo.ApplianceInfo);

                // Removing before adding replaces the previous record, because Add throws on a
                // duplicate key. The constructor reads this record for units of the same type that
                // have no selection info.
                selectionCatalogInfos.Remove(vAppInfo.VSystem.AppType);

                var selectionCatalogInfo = new SelectionCatalogInfo(applianceInfoNode.SelectionInfo.MakerUid, applianceInfoNode.SelectionInfo.CatalogEqTypeKey, applianceInfoNode.SelectionInfo.CatalogIssuedDate, applianceInfoNode.SelectionInfo.Group.Key, vAppInfo.ApplianceInfo.Spec.Key);

                selectionCatalogInfos.Add(vAppInfo.VSystem.AppType, selectionCatalogInfo);
            }
        }
        /// <summary>
        /// Shared by all instances and kept for the life of the process. Only UpdateVAppInfo writes
        /// to it.
        /// </summary>
        private static readonly IDictionary<VSystem.VAppTypes, SelectionCatalogInfo> selectionCatalogInfos = new Dictionary<VSystem.VAppTypes, SelectionCatalogInfo>();

        #endregion //静的メソッド

        /// <summary>
        /// 全熱換気扇情報グリッドモデルです。
        /// </summary>
        public class VApplianceGrid : AbstractGrid<VApplianceInfo>
        {
            /// <summary>
            /// The owning view model, from which the single grid row is read.
            /// </summary>
            private readonly VAppSelectionChangeViewModel vm;

            /// <summary>
            /// グリッド配置列クラスの新しいインスタンスを作成します。
            /// </summary>
            public VApplianceGrid(VAppSelectionChangeViewModel vm)
            {
                this.vm = vm;
                // セルビュー設定
                this.CellView = new VApplianceGridCellView();
            }

            /// <summary>
            /// 全熱換気扇情報グリッド配置列の列インデックスのenum化。
            /// 下の <see cref="VApplianceGridCellView"/> も同じ順である必要がある。
            /// </summary>
            public enum VAppChangeAppCols
            {
                /// <summary>
                /// These column positions must match the keys 0 to 4 in InitDic.
                /// </summary>
                機器番号,
                設計機種,
                設計風量,
                設計静圧,

                換気対象室,
            }

            /// <summary>
            /// 全熱換気扇情報グリッドの行データリストを取得します。
            /// </summary>
            public override IList<VApplianceInfo> RowItems
            {
                get
                {
                    // The grid has exactly one row, the unit being edited. It is built on first
                    // read.
                    if (this.rowItemList == null)
                    {
                        var items = new List<VApplianceInfo>() { this.vm.VAppInfo };
                        this.rowItemList = items;
                    }
                    return this.rowItemList;
                }
            }

            /// <summary>
            /// 列画像管理クラスの設定を行います。
            /// </summary>
            protected override void InitDic()
            {
                // 列の設定
                var dic = GridColInfo.Dictionary;
                // Keys 0 to 4 follow the enum order. Air volume and static pressure use thousands
                // separators and no decimals, so 12345.6 shows as 12,346.
                dic.Add(0, new GridValueColInfo(
                   nameof(VApplianceInfo.MachineNumber),
                   typeof(VApplianceInfo)));
                dic.Add(1, new GridValueColInfo(
                    nameof(VApplianceInfo.AppTypeName),
                    typeof(VApplianceInfo)));
                dic.Add(2, new GridValueColInfo(
                    nameof(VApplianceInfo.DesigningAirVolume),
                    typeof(VApplianceInfo), "###,###,##0"));
                dic.Add(3, new GridValueColInfo(
                    nameof(VApplianceInfo.DesigningStaticPressureResult),
                    typeof(VApplianceInfo), "###,##0"));
                dic.Add(4, new GridValueColInfo(
                    nameof(VApplianceInfo.VSystemLinkRoomName),
                    typeof(VApplianceInfo)));
            }
        }

        /// <summary>
        /// 全熱換気扇情報グリッドセルトビュークラスです。
        /// </summary>
        public class VApplianceGridCellView : ICellView
        {
            /// <summary>
            /// 全熱換気扇情報グリッドセルビュークラスの新しいインスタンスを作成します。
            /// </summary>
            public VApplianceGridCellView()
            {
            }

            /// <summary>
            /// 指定された行の列がロックされているか否か。
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                // Every cell is locked and visible, so the grid is read-only.
                return true;
            }

            /// <summary>
            /// セルの値を表示するか。
            /// </summary>
            /// <param name="row">行</param>
            /// <param name="col">列</param>
            /// <returns>セルの値を表示する場合は true、しない場合は false。</returns>
            public bool IsValueVisible(int row, int col)
            {
                return true;
            }
        }
        /// <summary>
        /// 全熱換気扇情報モデルです。
        /// </summary>
        public class VApplianceInfo
        {
            /// <summary>
            /// 全熱換気扇情報を初期化します。
            /// </summary>
            /// <param name="vSystem">全熱換気扇</param>
            /// <param name="vSystemLinkRoomName">換気対象室</param>
            /// <param name="applianceInfo">対象機器情報</param>
            /// <param name="selectionInfo">選択情報</param>
            public VApplianceInfo(Belnedex.Seacd.Model.VSystem vSystem, string vSystemLinkRoomName, Belnedex.Seacd.Model.ApplianceInfo applianceInfo, ApplianceSelectionInfo selectionInfo)
            {
                // The given applianceInfo is deep-copied, so changes made in the dialog do not
                // reach the project until UpdateVAppInfo stores them.
                this.VSystem = vSystem;
                this.VSystemLinkRoomName = vSystemLinkRoomName;

                // The selection info is kept only together with an appliance. Without one,
                // SelectionInfo stays null.
                if (applianceInfo != null)
                {
                    this.ApplianceInfo = applianceInfo.DeepClone<Belnedex.Seacd.Model.ApplianceInfo>();
                    this.SelectionInfo = selectionInfo;
                }
            }

            /// <summary>
            /// 全熱換気扇を取得します。
            /// </summary>
            public Belnedex.Seacd.Model.VSystem VSystem { get; }

            /// <summary>
            /// 機器情報を取得または設定します。
            /// </summary>
            public Belnedex.Seacd.Model.ApplianceInfo ApplianceInfo { get; set; }

            /// <summary>
            /// 選択情報を取得または設定します。
            /// </summary>
            public ApplianceSelectionInfo SelectionInfo { get; set; }

            /// <summary>
            /// 機器番号を取得します。
            /// </summary>
            public string MachineNumber { get { return this.VSystem.AppNumber; } }

            /// <summary>
            /// 設計機種を取得します。
            /// </summary>
            public string AppTypeName { get { return this.VSystem.AppType.DisplayName(); } }

            /// <summary>
            /// 設計風量を取得します。
            /// </summary>
            public decimal? DesigningAirVolume { get { return this.VSystem?.GetAirVolume(); } }

            /// <summary>
            /// 設計静圧を取得します。
            /// </summary>
            public decimal? DesigningStaticPressureResult { get { return this.VSystem.DesigningStaticPressure; } }

            /// <summary>
            /// 換気対象室を取得します。
            /// </summary>
            public string VSystemLinkRoomName { get; }

            /// <summary>
            /// 選択情報が存在するかを取得します。</br>
            /// </summary>
            public bool SelectionInfoExists
            {
                // Note the polarity: this returns true when SelectionInfo is null. It returns
                // false only when a selection exists but its catalog is missing, or is old while
                // old appliances are hidden. So a false result guarantees that SelectionInfo is
                // not null.
                get
                {
                    if (this.SelectionInfo == null)
                        return true;

                    if (this.SelectionInfo.MakerCatalog == null)
                        return false;

                    if (this.SelectionInfo.MakerCatalog.IsLatest == false && AppConfig.Current.GetValue("VOldApplianceVisible", false) == false)
                        return false;

                    return true;
                }
            }
        }

        /// <summary>
        /// メーカー、発行年月を入れたクラス
        /// </summary>
        public class ApplianceMakerCatalogEx : EntityUidBase
        {
            /// <summary>
            /// Takes its UID from the source catalog, so lookups between this list and
            /// allMakerCatalogs match by UID.
            /// </summary>
            public ApplianceMakerCatalogEx(ApplianceMakerCatalog catalog)
            {
                this.Uid = catalog.Uid;
                this.MakerUid = catalog.Maker.Uid;
                this.MakerTitle = catalog.Maker.Title;
                this.EqTypeKey = catalog.EqTypeKey;
                this.Name = catalog.EqTypeName;
                this.PublicationDate = catalog.IssuedDate;
            }

            /// <summary>
            /// メーカーのIDを取得します。
            /// </summary>
            public Guid MakerUid { get; }

            /// <summary>
            /// メーカー名を取得します。
            /// </summary>
            public string MakerTitle { get; }

            /// <summary>
            /// 設備種別キーを取得します。
            /// </summary>
            public string EqTypeKey { get; }

            /// <summary>
            /// 設備種別名を取得します。
            /// </summary>
            public string Name { get; }

            /// <summary>
            /// 発行年月を取得します。
            /// </summary>
            public string PublicationDate { get; }
        }

        /// <summary>
        /// 全熱換気扇仕様情報を管理するクラスです。
        /// </summary>
        public class VApplianceSpecData
        {
            /// <summary>
            /// The owning view model. The spec list reads its selection, project and appliance
            /// info.
            /// </summary>
            private readonly VAppSelectionChangeViewModel vm;
            /// <summary>
            /// Cached rows. null means they must be rebuilt on the next List read, and RowCount
            /// then reports 0.
            /// </summary>
            private IList<VApplianceSpecInfo> vApplianceSpecInfos;
            /// <summary>
            /// At most one of the four flags is true at a time, because each setter below assigns
            /// all four.
            /// </summary>
            private bool isFilter1;
            private bool isFilter2;
            private bool isFilter3;
            private bool isUnFilter;

            /// <summary>
            /// 全熱換気扇仕様情報を初期化します。
            /// </summary>
            public VApplianceSpecData(VAppSelectionChangeViewModel vm)
            {
                this.vm = vm;
            }

            /// <summary>
            /// 全熱換気扇仕様情報のリストを取得します。
            /// </summary>
            public IList<VApplianceSpecInfo> List
            {
                get
                {
                    // Rebuilt only after Update has set the cache to null. Without a selected
                    // appliance leaf the list stays empty.
                    if (this.vApplianceSpecInfos == null)
                    {
                        this.vApplianceSpecInfos = new List<VAppSelectionChangeViewModel.VApplianceSpecInfo>();
                        if (this.vm.SelectedTreeNode != null)
                        {
                            if (this.vm.SelectedTreeNode is ApplianceInfoTreeNode treeNode)
                            {
                                bool isFilter = false;
                                // On the first build only, with old appliances hidden, a node
                                // whose catalog is missing or not the latest skips the catalog
                                // specs. The unit's current spec is then shown alone.
                                if (this.vm.isInitialize)
                                {
                                    this.vm.isInitialize = false;
                                    if (AppConfig.Current.GetValue("VOldApplianceVisible", false) == false)
                                    {
                                        var appliancesMaker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == this.vm.SelectedApplianceMakerUid);
                                        var selectedCatalog = appliancesMaker.Catalogs.FirstOrDefault(item => item.EqTypeKey == treeNode.SelectionInfo.CatalogEqTypeKey && item.IssuedDate == treeNode.SelectionInfo.CatalogIssuedDate);
                                        if (selectedCatalog == null)
                                            isFilter = true;
                                        else
                                            isFilter = !selectedCatalog.IsLatest;
                                    }
                                }
                                if (!isFilter)
                                {
                                    // Specs come from the live master catalog that matches the
                                    // selected catalog. If it is not found, the code falls through
                                    // to the unit's current spec.
                                    ApplianceMaker maker = MasterData.Current.EqData.MakerContainer.Items.TryItem(this.vm.selectedMakerCatalog.MakerUid);
                                    var catalog = maker.Catalogs.TryItem(this.vm.selectedMakerCatalog.Uid);
                                    if (catalog != null)
                                    {
                                        var itemSource = ApplianceSelectionLogic.GetApplianceSpecs(catalog, treeNode.SelectionInfo.Group, this.vm.Project.BuildingInfo.PowerSupplyFrequency);
                                        // An empty catalog result returns an empty list rather
                                        // than the unit's spec.
                                        if (!itemSource.Any()) return this.vApplianceSpecInfos;
                                        var eqCategoryCode = treeNode.SelectionInfo.Group.EqCategoryCode;
                                        IOrderedEnumerable<ApplianceSpec> sources;
                                        // Supply types sort by supply air volume and then supply
                                        // pressure, and exhaust types by the exhaust values. Other
                                        // types sort by both air volumes and then both pressures.
                                        if (ApplianceGroup.IsVSupplyType(eqCategoryCode))
                                        {
                                            sources = itemSource
                                                .OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.SupplyAirVolume))
                                                .ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.SupplyResult));
                                        }
                                        else if (ApplianceGroup.IsVExhaustType(eqCategoryCode))
                                        {
                                            sources = itemSource
                                                .OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustAirVolume))
                                                .ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustResult));
                                        }
                                        else
                                        {
                                            sources = itemSource
                                                .OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.SupplyAirVolume))
                                                .ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustAirVolume))
                                                .ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.SupplyResult))
                                                .ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustResult));
                                        }

                                        var specs = sources.Select(item => new VApplianceSpecInfo(item, maker.IsMakerData));
                                        if (specs.Any())
                                        {
                                            // Thresholds come from the single grid row. Missing
                                            // design values count as 0.
                                            var vAppInfo = this.vm.VAppGrid.RowItems[0];
                                            var designAirVolume = vAppInfo.DesigningAirVolume.GetValueOrDefault();
                                            var designStaticPressureResult = vAppInfo.DesigningStaticPressureResult.GetValueOrDefault();

                                            // Supply-side checks apply to supply and combined
                                            // systems, and exhaust-side checks to exhaust and
                                            // combined systems. Null spec values count as 0. For
                                            // example, with a design volume of 300, a spec
                                            // supplying 250 is dropped under filters 1 and 2.
                                            if (this.vm.VAppInfo.VSystem.AirSectionType == ModelConstants.VSystemAirSectionTypes.給気 || this.vm.VAppInfo.VSystem.AirSectionType == ModelConstants.VSystemAirSectionTypes.給排気)
                                            {
                                                if (this.isFilter1 || this.isFilter2)
                                                    specs = specs.Where(item => item.SupplyAirVolume.GetValueOrDefault() >= designAirVolume);
                                                if (this.isFilter1 || this.isFilter3)
                                                    specs = specs.Where(item => item.SupplyStaticPressureResult.GetValueOrDefault() >= designStaticPressureResult);
                                            }
                                            if (this.vm.VAppInfo.VSystem.AirSectionType == ModelConstants.VSystemAirSectionTypes.排気 || this.vm.VAppInfo.VSystem.AirSectionType == ModelConstants.VSystemAirSectionTypes.給排気)
                                            {
                                                if (this.isFilter1 || this.isFilter2)
                                                    specs = specs.Where(item => item.ExhaustAirVolume.GetValueOrDefault() >= designAirVolume);
                                                if (this.isFilter1 || this.isFilter3)
                                                    specs = specs.Where(item => item.ExhaustStaticPressureResult.GetValueOrDefault() >= designStaticPressureResult);
                                            }
                                            // Filter rows are built at most once, and the unfilter
                                            // request is cleared here after it has been applied.
                                            if (this.isUnFilter)
                                                this.isUnFilter = false;

                                            this.vApplianceSpecInfos = specs.ToList();
                                            return this.vApplianceSpecInfos;
                                        }
                                    }
                                }

                                // Fallback row: the unit's existing spec, flagged with its saved
                                // selection's maker-data setting.
                                var vapplianceSpecInfo = new VApplianceSpecInfo(vm.VAppInfo.ApplianceInfo.Spec, vm.VAppInfo.SelectionInfo.IsMakerData);
                                this.vApplianceSpecInfos.Add(vapplianceSpecInfo);
                            }
                        }
                    }
                    return this.vApplianceSpecInfos;
                }
            }

            /// <summary>
            /// 絞込みの条件項目を取得します。
            /// </summary>
            public string ConditionText
            {
                // Checks in priority order. An empty string means no filter is active, which
                // disables the unfilter command.
                get
                {
                    if (this.isFilter1)
                        return "設計風量・静圧";
                    if (this.isFilter2)
                        return "設計風量";
                    if (this.isFilter3)
                        return "設計静圧";
                    return "";
                }
            }

            /// <summary>
            /// グリッドの行数を取得します。
            /// </summary>
            public int RowCount
            {
                get
                {
                    // Counts the cached list only and never builds it.
                    if (this.vApplianceSpecInfos != null)
                        return this.vApplianceSpecInfos.Count();
                    return 0;
                }
            }

            /// <summary>
            /// プロパティを更新します。
            /// </summary>
            public void Update()
            {
                // Only drops the cached rows. The filter flags are kept and applied at the next
                // build.
                this.vApplianceSpecInfos = null;
            }

            /// <summary>
            /// 設計風量と設計静圧で絞り込みます。
            /// </summary>
            public void SetFilter1()
            {
                this.isFilter1 = true;
                this.isFilter2 = false;
                this.isFilter3 = false;
                this.isUnFilter = false;
            }
            /// <summary>
            /// 設計風量で絞り込みます。
            /// </summary>
            public void SetFilter2()
            {
                this.isFilter1 = false;
                this.isFilter2 = true;
                this.isFilter3 = false;
                this.isUnFilter = false;
            }
            /// <summary>
            /// 設計静圧で絞り込みます。
            /// </summary>
            public void SetFilter3()
            {
                this.isFilter1 = false;
                this.isFilter2 = false;
                this.isFilter3 = true;
                this.isUnFilter = false;
            }
            /// <summary>
            /// 絞り込み解除を行います。
            /// </summary>
            public void SetUnFilter()
            {
                this.isFilter1 = false;
                this.isFilter2 = false;
                this.isFilter3 = false;
                this.isUnFilter = true;
            }
        }

        /// <summary>
        /// Wraps one catalog spec as a grid row. Each property reads a value from the spec by key.
        /// </summary>
        public class VApplianceSpecInfo
        {
            public VApplianceSpecInfo(Belnedex.EqDataModel.ApplianceSpec spec, bool isMakerData)
            {
                this.ApplianceSpec = spec;
                this.IsMakerData = isMakerData;
            }

            /// <summary>
            /// 機器仕様を取得します。
            /// </summary>
            public Belnedex.EqDataModel.ApplianceSpec ApplianceSpec { get; }

            /// <summary>
            /// 型番を取得します。
            /// </summary>
            public string ModelNumber
            {
                get
                {
                    return this.ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelNumber);
                }
            }

            /// <summary>
            /// 機種名を取得します。
            /// </summary>
            public string Model
            {
                get
                {
                    return this.ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelName);
                }
            }

            public string FunNumber
            {
                get
                {
                    return this.ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.FunNumber);
                }
            }
            public string Notch
            {
                get
                {
                    return this.ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.Notch);
                }
            }

            /// <summary>
            /// 給気風量を取得します。
            /// </summary>
            public decimal? SupplyAirVolume
            {
                get
                {
                    return this.ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.SupplyAirVolume);
                }
            }
            /// <summary>
            /// 排気風量を取得します。
            /// </summary>
            public decimal? ExhaustAirVolume
            {
                get
                {
                    return this.ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustAirVolume);
                }
            }

            /// <summary>
            /// 給気静圧を取得します。
            /// </summary>
            public decimal? SupplyStaticPressureResult
            {
                get
                {
                    return this.ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.SupplyResult);
                }
            }
            /// <summary>
            /// 排気静圧を取得します。
            /// </summary>
            public decimal? ExhaustStaticPressureResult
            {
                get
                {
                    return this.ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustResult);
                }
            }

            public string PowerSupplyFrequency
            {
                get
                {
                    return this.ApplianceSpec.PowerSupplyFrequencyKey;
                }
            }
            /// <summary>
            /// 相数を取得します
            /// </summary>
            public decimal? Phase
            {
                get
                {
                    return this.ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.Phase);
                }
            }
            /// <summary>
            /// V数を取得します
            /// </summary>
            public decimal? Voltage
            {
                get
                {
                    return this.ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.Voltage);
                }
            }

            /// <summary>
            /// 機器マスターから登録済みか
            /// </summary>
            public bool IsMakerData { get; }
            /// <summary>
            /// 製品情報
            /// </summary>
            public String ProductInfoUrl
            {
                // Never null: a missing link becomes an empty string.
                get { return this.ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ProductInfomation) ?? String.Empty; }
            }
            /// <summary>
            /// ProductInfoHyperLinkに表示させるテキスト
            /// </summary>
            public String HyperLinkText
            {
                get
                {
                    var result = this.ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ProductInfomationName);
                    // Shows "-" unless both a link name and a link are present.
                    if (string.IsNullOrEmpty(result) || string.IsNullOrEmpty(this.ProductInfoUrl))
                        result = "-";
                    return result;
                }
            }
            /// <summary>
            /// ProductInfoHyperLinkの表示状態
            /// </summary>
            public bool IsLinkVisible
            {
                get
                {
                    // A link is shown only for maker data that has both a name and a link, since a
                    // missing one makes the text "-".
                    if (this.IsMakerData == false) return false;
                    if (this.HyperLinkText == "-") return false;
                    return true;
                }
            }
        }

        /// <summary>
        /// The last choice for one appliance type: maker, type, date, group and spec key.
        /// UpdateVAppInfo stores it and the constructor replays it.
        /// </summary>
        public class SelectionCatalogInfo
        {
            public SelectionCatalogInfo(Guid applianceMakerUid
                , string eqTypeKey
                , string publicationDate
                , string groupKey
                , string specKey
                )
            {
                this.ApplianceMakerUid = applianceMakerUid;
                this.EqTypeKey = eqTypeKey;
                this.PublicationDate = publicationDate;
                this.GroupKey = groupKey;
                this.SpecKey = specKey;
            }

            /// <summary>
            /// メーカーのIDを取得します
            /// </summary>
            public Guid ApplianceMakerUid { get; private set; }

            public string EqTypeKey { get; private set; }
            public string PublicationDate { get; private set; }
            public string GroupKey { get; private set; }

            public string SpecKey { get; private set; }
        }
    }
}
