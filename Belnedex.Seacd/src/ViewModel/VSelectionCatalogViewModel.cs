/*
 * Backs a selection screen in which the user narrows a maker catalog by maker, equipment-type key
 * and issue date, then picks a leaf node from the equipment tree built for that catalog and the
 * current system's app type. Built trees, the flat list of leaf nodes and the per-maker remembered
 * catalog live in static fields, so every instance shares them. Per-instance lists derived from
 * them are built lazily, and Update discards them whenever the selection changes. The constructor
 * picks the starting catalog, builds its tree through RegisterTreeNode and selects the matching
 * leaf. When a saved selection is reopened and its catalog or leaf is no longer in the master
 * data, an extra catalog and an extra tree branch holding the saved selection are appended to what
 * is shown.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// Update, overridden near the end, is the only reset of the lazily built instance lists; the
    /// static caches are replaced only from Initialize.
    /// </summary>
    public class VSelectionCatalogViewModel : ViewModelBase
	{
        #region メーカーカタログリスト

        /// <summary>
        /// Every maker's catalogs flattened and passed through a HashSet, so a catalog reached
        /// through more than one maker is kept once by that type's equality.
        /// </summary>
        private IList<ApplianceMakerCatalog> allMakerCatalogList;

        /// <summary>メーカーカタログ＋再選定画面に追加されたカタログ</summary>
        private IList<ApplianceMakerCatalogEx> MakerCatalogList
        {
            get
            {
                // Builds a fresh list on every read from the shared result list, then appends the
                // extra catalog only when SetAddedMakaCatalog found the saved catalog missing;
                // changes made to the returned list are not kept.
                var list = new List<ApplianceMakerCatalogEx>(this.AppMakerCatalogList);

                if (this.canAddMakerCatalog)
                {
                    list.Add(this.addedMakerCatalog);
                }
                return list;
            }
        }

        #endregion

        #region ツリーノードディクショナリ定義

        /// <summary>機器カテゴリに属する機器の情報を、ツリー表示向けに整理したものを保持するディクショナリ</summary>
        private static IDictionary<Tuple<Guid, VSystem.VAppTypes>, IList<TreeNodeBase>> sourceTreeNodeDictionary =
            new Dictionary<Tuple<Guid, VSystem.VAppTypes>, IList<TreeNodeBase>>();

        /// <summary>sourceTreeNodesから選定機種一覧を抽出して、メーカー選択の結果により最終的に必要なデータだけに絞り込んだディクショナリ</summary>
        private IDictionary<Tuple<Guid, VSystem.VAppTypes>, IList<TreeNodeBase>> treeNodeDictionary;
        #endregion

        #region Zデータツリーノードディクショナリ定義

        /// <summary>機器カテゴリに属する機器の情報を、ツリー表示向けに整理したものを保持するディクションナリ</summary>
        private static IList<SelectionInfoTreeNode> sourceBottomTreeNodeList =
            new List<SelectionInfoTreeNode>();

        #endregion

        #region 選択メーカーカタログ定義

        /// <summary>
        /// Backing field of SelectedMakerCatalog; Initialize writes it directly, so the setter's
        /// history update, cache reset and notification are skipped during construction.
        /// </summary>
        private ApplianceMakerCatalogEx selectedMakerCatalog;

        /// <summary>
        /// One 32 by 32 size shared by every leaf node this class creates, the extra leaf included.
        /// </summary>
        private static ApplianceInfoTreeNode.ImageSize imageSize = new ApplianceInfoTreeNode.ImageSize(32.0d, 32.0d);

        /// <summary>メーカー別のカタログ選択履歴。メーカーを切り替えて戻ってきたときに、履歴のカタログを初期選択にする</summary>
        private static readonly IDictionary<Guid, Guid> makerCatalogHistory = new Dictionary<Guid, Guid>();

        #endregion

        #region 機種カタログ機器区分定義

        /// <summary>機器区分コードリスト</summary>
        private IDictionary<string, string> eqTypeKeyList;

        #endregion

        #region 機種カタログ発行日定義

        /// <summary>ギャラリーの機種カタログリスト</summary>
        private IList<string> issuedDateList;

        #endregion

        #region 選択ツリーノード定義

        /// <summary>
        /// Backing field of SelectedTreeNode; the setter never writes null, so a failed lookup
        /// keeps the previous node.
        /// </summary>
        private TreeNodeBase selectedTreeNode;

        #endregion

        #region 機種カタログ追加定義

        /// <summary>
        /// Set only by SetAddedMakaCatalog when a reopened selection's catalog uid is absent from
        /// AppMakerCatalogList; addedMakerCatalog is then built from the saved selection's own
        /// maker, type and date fields and appended by MakerCatalogList.
        /// </summary>
        private bool canAddMakerCatalog;
        private ApplianceMakerCatalogEx addedMakerCatalog;

        #endregion

        #region 機種ツリー追加定義

        /// <summary>
        /// True when the reopened selection has no visible matching leaf or no listed catalog;
        /// addedTreeNode is then one expanded group node whose only child is a selected leaf
        /// carrying the saved SelectionInfo, and ApplianceBottomTreeNodes and GetApplianceTreeNodes
        /// both read that first child.
        /// </summary>
        private bool canAddTreeNode;
        private TreeNodeBase addedTreeNode;

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="project">プロジェクト状態</param>
        /// <param name="vApplianceInfo">機器情報詳細情報</param>
        public VSelectionCatalogViewModel(Project project, VSelectionViewModel.VApplianceInfo vApplianceInfo)
        {
            // Both properties must be set before Initialize, which reads VAppInfo throughout.
            this.Project = project;
            this.VAppInfo = vApplianceInfo;

            this.Initialize();
        }

        #region 初期化

        /// <summary>初期化</summary>
        private void Initialize()
        {
            // Rebuilt per instance from the current master data; later lookups by uid use it to
            // reach the full catalog, such as its Entity in CreateApplianceTreeNodeList and its
            // Maker in GetSelectedApplianceMakerCatalog.
            this.allMakerCatalogList =
                new HashSet<ApplianceMakerCatalog>(
                    MasterData.Current.EqData.MakerContainer.Items.SelectMany(maker => maker.Catalogs)).ToList();

            // A new selection has no saved SelectionInfo; its start catalog comes from the last
            // choice stored in configuration, and any type key and date saved for this app type
            // are reapplied through the property setters, which may switch the selected catalog.
            if (this.VAppInfo.SelectionInfo == null)
            {
                this.selectedMakerCatalog = this.GetSelectedApplianceMakerCatalog();

                VSelectionViewModel.SelectionCatalogInfo selectionCatalogInfo;
                if (VSelectionViewModel.SelectionCatalogInfos.TryGetValue(this.VAppInfo.VSystem.AppType, out selectionCatalogInfo))
                {
                    this.SelectedCatalogEqTypeKey = selectionCatalogInfo.EqTypeKey;
                    this.SelectedCatalogIssuedDate = selectionCatalogInfo.IssuedDate;
                }
                else
                {
                    // With no saved catalog info for this app type, both static caches are
                    // replaced, so trees and leaves built by earlier instances are discarded and
                    // rebuilt on demand.
                    sourceTreeNodeDictionary = new Dictionary<Tuple<Guid, VSystem.VAppTypes>, IList<TreeNodeBase>>();
                    sourceBottomTreeNodeList = new List<SelectionInfoTreeNode>();
                }
            }
            else
            {
                // Must run before the lookup below: it decides whether the extra catalog is part
                // of MakerCatalogList, which GetSelectedApplianceMakerCatalog searches.
                this.SetAddedMakaCatalog();

                this.selectedMakerCatalog = this.GetSelectedApplianceMakerCatalog(this.VAppInfo.SelectionInfo);
            }

            // Null only when MakerCatalogList is empty; then no tree is built and no node is
            // selected.
            if (this.selectedMakerCatalog != null)
            {
                // Builds and caches the catalog's tree before SelectTreeNode, which searches the
                // cached trees and the leaf list that building fills.
                this.RegisterTreeNode(this.selectedMakerCatalog.Uid);
                this.RegisterMakerCatalog(this.selectedMakerCatalog.MakerUid, this.selectedMakerCatalog.Uid);

                this.SelectTreeNode();
            }
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// 現在のプロジェクト状態
        /// </summary>
        public Project Project { get; private set; }

        /// <summary>機器情報詳細情報</summary>
        public VSelectionViewModel.VApplianceInfo VAppInfo { get; private set; }

        /// <summary>新規選定か（機器情報詳細）</summary>
        public bool IsCreate
        {
            get { return this.VAppInfo.SelectionInfo == null; }
        }

        #region カタログリスト
        /// <summary>再選定画面に追加されたカタログを除く。
        /// 検索ボタンを押してカタログを追加すると、外部からの変更を検知して、カタログリストが更新されてしまうため、
        /// 再選定画面に追加されたカタログとメーカーカタログは別で管理し、メーカーカタログリストはそのまま表示に使用する。
        /// 加えて、追加されたカタログに触るとTwoWayコンポーネントが更新され、正しく表示できない部分をサポートする。
        /// "</summary>
        public IList<ApplianceMakerCatalogEx> AppMakerCatalogList
        {
            get
            {
                // Each call wraps the shared result list's items in new ApplianceMakerCatalogEx
                // objects, so lookups elsewhere go by uid and field values.
                if (!VSelectionResultListViewModel.AppMakerCatalogList.Any())
                {
                    return new List<ApplianceMakerCatalogEx>();
                }
                return VSelectionResultListViewModel.AppMakerCatalogList.Select(item => new ApplianceMakerCatalogEx(item)).ToList();
            }
        }
        #endregion

        #region ツリーノードディクショナリ

        /// <summary>機器カテゴリに属する機器の情報を、ツリー表示向けに整理したものを保持するディクショナリ</summary>
        private IDictionary<Tuple<Guid, VSystem.VAppTypes>, IList<TreeNodeBase>> TreeNodeDictionary
        {
            get
            {
                // Filled on the first read after construction or Update: keeps only cached trees
                // whose catalog uid is in MakerCatalogList, whatever the app type in the key; the
                // value lists are the same objects held by the static cache.
                if (this.treeNodeDictionary == null)
                {
                    this.treeNodeDictionary = new Dictionary<Tuple<Guid, VSystem.VAppTypes>, IList<TreeNodeBase>>();

                    foreach (var dicItem in sourceTreeNodeDictionary)
                    {
                        if (this.MakerCatalogList.Any(catalog => catalog.Uid == dicItem.Key.Item1))
                        {
                            this.treeNodeDictionary.Add(dicItem.Key, dicItem.Value);
                        }
                    }
                }
                return this.treeNodeDictionary;
            }
        }
        #endregion

        #region 選択メーカーカタログ

        /// <summary>ギャラリーで選択されているメーカーカタログ</summary>
        public ApplianceMakerCatalogEx SelectedMakerCatalog
        {
            get { return this.selectedMakerCatalog; }
            set
            {
                //値が変更された場合のみinvokeさせたい
                ApplianceMakerCatalogEx newCatalog = value;
                // Null is ignored and an unchanged value skips the work; on change the maker's
                // history is updated, the lazy lists are cleared so they rebuild for the new
                // catalog, and only ApplianceTreeNodes is announced.
                if (newCatalog != null && this.selectedMakerCatalog != newCatalog)
                {
                    this.RegisterMakerCatalog(newCatalog.MakerUid, newCatalog.Uid);

                    this.selectedMakerCatalog = newCatalog;
                    this.Update();
                    this.OnPropertyChanged(nameof(ApplianceTreeNodes));
                }
            }
        }

        /// <summary>ギャラリーで選択されているメーカーUID</summary>
        public Guid? SelectedApplianceMakerUid
        {
            get
            {
                return this.SelectedMakerCatalog?.MakerUid;
            }
            set
            {
                // A null maker becomes Guid.Empty, which matches no listed maker, so the final
                // lookup yields null and the SelectedMakerCatalog setter leaves the selection
                // unchanged.
                Guid newUid = value ?? Guid.Empty;
                if (this.selectedMakerCatalog == null || newUid != this.SelectedMakerCatalog.MakerUid)
                {
                    // Defaults to the maker's first catalog in list order, then prefers the
                    // catalog remembered for that maker if it is still listed. Example: maker M
                    // offers catalogs A then B and the history maps M to B, so B is selected; if B
                    // is no longer listed, A is.
                    Guid catalogUid = this.MakerCatalogList.FirstOrDefault(item => item.MakerUid == newUid)?.Uid ?? Guid.Empty;
                    if (makerCatalogHistory.ContainsKey(newUid))
                    {
                        Guid tempCatalogUid = makerCatalogHistory[newUid];
                        if (this.MakerCatalogList.Any(item => item.Uid == tempCatalogUid))
                        {
                            catalogUid = tempCatalogUid;
                        }
                    }

                    this.SelectedMakerCatalog =
                        this.MakerCatalogList.FirstOrDefault(item => item.Uid == catalogUid);
                }
            }
        }
        #endregion

        #region 機種カタログ機器区分

        /// <summary>機器区分コードリスト</summary>
        public IDictionary<string, string> CatalogEqTypeKeyList
        {
            get
            {
                if (this.eqTypeKeyList == null)
                {
                    // Maps each distinct non-null type key of the selected maker's catalogs to the
                    // name from its first catalog; later duplicates are skipped. With no maker
                    // selected the nullable comparison matches nothing and the map is empty.
                    var dicEqTypeKeyList = new Dictionary<string, string>();
                    foreach (var item in
                        this.MakerCatalogList.Where(item => item.MakerUid ==
                            this.SelectedApplianceMakerUid))
                    {
                        if (item.EqTypeKey != null && !dicEqTypeKeyList.ContainsKey(item.EqTypeKey))
                        {
                            dicEqTypeKeyList.Add(item.EqTypeKey, item.EqTypeName);
                        }
                    }
                    this.eqTypeKeyList = dicEqTypeKeyList;
                }
                return this.eqTypeKeyList;
            }
        }

        /// <summary>ギャラリーで選択されているカテゴリコード</summary>
        public string SelectedCatalogEqTypeKey
        {
            get { return this.SelectedMakerCatalog?.EqTypeKey; }
            set
            {
                string newCatalogGroupKey = value;
                // Keeps the current maker and takes its first catalog with the new key; if none
                // has it the lookup yields null and the selection stays. A catalog must already be
                // selected, as its fields are read directly.
                if (newCatalogGroupKey != this.SelectedMakerCatalog.EqTypeKey)
                {
                    Guid selectedMakerUid = this.SelectedMakerCatalog.MakerUid;

                    ApplianceMakerCatalogEx selectedMakerCatalog =
                        this.MakerCatalogList.FirstOrDefault(
                            item => item.MakerUid == selectedMakerUid && item.EqTypeKey == newCatalogGroupKey);

                    this.SelectedMakerCatalog = selectedMakerCatalog;
                }
            }
        }
        #endregion

        #region 機種カタログ発行日

        /// <summary>ギャラリーの機種カタログリスト</summary>
        public IList<string> CatalogIssuedDateList
        {
            get
            {
                if (this.issuedDateList == null)
                {
                    // Issue dates of the selected maker's catalogs with the selected type key, in
                    // list order, duplicates kept; rebuilt only after Update, which the
                    // SelectedMakerCatalog setter calls on every change.
                    this.issuedDateList =
                        this.MakerCatalogList.Where(item => item.MakerUid == this.SelectedApplianceMakerUid
                                && item.EqTypeKey == this.SelectedCatalogEqTypeKey).Select(item => item.IssuedDate).ToList();
                }
                return this.issuedDateList;
            }
        }

        /// <summary>ギャラリーで選択されている発行日</summary>
        public string SelectedCatalogIssuedDate
        {
            get { return this.SelectedMakerCatalog?.IssuedDate; }
            set
            {
                string newPublicationDate = value;
                // Matches maker, current type key and the new date together; a date with no such
                // catalog leaves the selection unchanged because the setter ignores null.
                if (newPublicationDate != this.SelectedMakerCatalog.IssuedDate)
                {
                    this.SelectedMakerCatalog =
                        this.MakerCatalogList.FirstOrDefault(
                            item => item.MakerUid == this.SelectedApplianceMakerUid &&
                            item.EqTypeKey == this.SelectedCatalogEqTypeKey &&
                            item.IssuedDate == newPublicationDate);
                }
            }
        }
        #endregion

        #region 機種ツリー

        /// <summary>機種ツリー </summary>
        public IList<TreeNodeBase> ApplianceTreeNodes
        {
            get
            {
                // When the selected maker has ViewOrder 10000 and the project's UserVUpdated flag
                // is set, that maker's cached trees for this app type are evicted and the flag
                // cleared, so GetApplianceTreeNodes below rebuilds them once from current master
                // data. Later checks of the flag, such as in SetAddedMakaCatalog, see it only if
                // they run before this getter.
                var maker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == SelectedApplianceMakerUid);

                if (maker != null && maker.ViewOrder == 10000 && Project.Current.ViewCache.UserVUpdated)
                {
                    foreach (var catalog in maker.Catalogs)
                    {
                        var key = Tuple.Create(catalog.Uid, this.VAppInfo.VSystem.AppType);
                        sourceTreeNodeDictionary.Remove(key);
                    }
                    Project.Current.ViewCache.UserVUpdated = false;
                }

                // No selected catalog gives an empty list rather than null.
                if (this.SelectedMakerCatalog == null)
                {
                    return new List<TreeNodeBase>();
                }
                return this.GetApplianceTreeNodes(this.SelectedMakerCatalog.Uid);
            }
        }
        #endregion

        #region Zデータツリー

        /// <summary>機種ツリー </summary>
        public IList<SelectionInfoTreeNode> ApplianceBottomTreeNodes
        {
            get
            {
                // Takes every visible leaf built so far for any catalog, plus the extra leaf when
                // one exists; GetSelectedTreeNode searches this list, so the extra leaf can be
                // chosen when no master leaf matches.
                var list = new List<SelectionInfoTreeNode>(
                    sourceBottomTreeNodeList.Where(node => node.IsVisible));
                if (this.canAddTreeNode)
                {
                    var node = this.addedTreeNode.Children.FirstOrDefault() as SelectionInfoTreeNode;
                    list.Add(node);
                }
                return list;
            }
        }
        #endregion

        #region 選択ツリーノード
        /// <summary>機器区分アイテムリスト。</summary>
        public TreeNodeBase SelectedTreeNode
        {
            get { return this.selectedTreeNode; }
            set
            {
                // Null and the current node are ignored; a change also announces the flag
                // property, which depends on the selected node.
                if (value != null && value != this.selectedTreeNode)
                {
                    this.selectedTreeNode = value;
                    this.OnPropertyChanged(nameof(SelectedTreeNode));
                    this.OnPropertyChanged(nameof(IsCatalogNoneAndApplianceInfoTreeNodeSelected));
                }
            }
        }

        /// <summary>再選定用カタログ無し＆再選定機種ノード選択中フラグ</summary>
        public bool IsCatalogNoneAndApplianceInfoTreeNodeSelected
        {
            get
            {
                // True only for a reopened selection whose maker, type key and date all equal the
                // current choice and whose selected node is an ApplianceInfoTreeNode, and then
                // only if the node has no catalog, or VOldApplianceVisible is off and no VRF
                // catalog with the node's key and date is the latest, or the selected catalog's
                // entity has no group with its uid and the node's group key. A missing maker or
                // catalog gives false.
                if (this.VAppInfo.SelectionInfo != null && this.SelectedApplianceMakerUid == this.VAppInfo.SelectionInfo.MakerUid &&
                    this.SelectedCatalogEqTypeKey == this.VAppInfo.SelectionInfo.CatalogEqTypeKey &&
                    this.SelectedCatalogIssuedDate == this.VAppInfo.SelectionInfo.CatalogIssuedDate)
                {
                    if (this.SelectedTreeNode != null)
                    {
                        TreeNodeBase baseNode = this.SelectedTreeNode;
                        if (baseNode is ApplianceInfoTreeNode node)
                        {
                            if (node.SelectionInfo.MakerCatalog == null)
                            {
                                return true;
                            }
                            var maker = MasterData.Current.EqData.MakerContainer.Items.TryItem(this.SelectedMakerCatalog.MakerUid);
                            if (maker != null)
                            {

                                if (!AppConfig.Current.GetValue("VOldApplianceVisible", true))
                                {
                                    var catalog = maker.Catalogs.FirstOrDefault(item => (item.EqTypeKey == node.SelectionInfo.CatalogEqTypeKey) &&
                                                                                        (item.IssuedDate == node.SelectionInfo.CatalogIssuedDate) &&
                                                                                        (item.VAcType == EqDataConstants.VAcTypes.VRF));
                                    if (catalog == null || !catalog.IsLatest)
                                    {
                                        return true;
                                    }
                                }
                                var makerCatalog = maker.Catalogs.TryItem(this.SelectedMakerCatalog.Uid);
                                if (makerCatalog != null)
                                {
                                    bool isMatchingGroup = makerCatalog.Entity.ApplianceGroups.Any(item =>
                                        item.CatalogUid == makerCatalog.Uid
                                        && item.Key == node.SelectionInfo.Group.Key);
                                    //選択メーカー、選択カタログ、及び再選定情報に係る機器区分のすべてが一致している場合のみ再選定用の表示となる
                                    if (!isMatchingGroup)
                                    {
                                        return true;
                                    }
                                }

                            }
                        }
                    }
                }
                return false;
            }
        }
        #endregion

        #endregion

        #region 追加

        private void SetAddedMakaCatalog()
        {
            Belnedex.Seacd.Model.ApplianceSelectionInfo selectionInfo;
            // Runs only for a reopened selection. A catalog missing from the shared list gets an
            // extra catalog and leaf; a listed catalog is built first so its leaves are in
            // sourceBottomTreeNodeList before the checks below.
            if (this.IsCreate == false)
            {
                selectionInfo = this.VAppInfo.SelectionInfo;
                if (this.AppMakerCatalogList.Any(item => item.Uid == selectionInfo?.Group.CatalogUid) == false)
                {
                    this.canAddMakerCatalog = true;
                    this.addedMakerCatalog = new ApplianceMakerCatalogEx(selectionInfo.Group.CatalogUid, selectionInfo.MakerUid,
                        selectionInfo.MakerTitle, selectionInfo.CatalogEqTypeKey, selectionInfo.CatalogEqTypeName, selectionInfo.CatalogIssuedDate);
                    this.canAddTreeNode = true;
                }
                else
                {
                    this.RegisterTreeNode(selectionInfo.Group.CatalogUid);
                    var makerData = MasterData.Current.EqData.MakerContainer.Items.TryItem(selectionInfo.MakerUid);

                    // For a maker with ViewOrder 10000 after a UserVUpdated change, the saved leaf
                    // is dropped from the shared leaf list when the catalog's entity no longer has
                    // the saved group key, so the check below treats the selection as absent from
                    // the master.
                    if (makerData?.ViewOrder == 10000 && Project.Current.ViewCache.UserVUpdated)
                    {
                        bool flg = false;
                        var catalog = makerData.Catalogs.TryItem(selectionInfo.Group.CatalogUid);
                        if (catalog != null)
                        {
                            var mEntity = makerData.Entities.TryItem(catalog.EntityUid);
                            if (mEntity != null)
                            {
                                var items = mEntity.ApplianceGroups.TryItem(selectionInfo.Group.Key);
                                if (items != null)
                                {
                                    flg = true;
                                }
                            }
                            if (!flg)
                            {
                                var selectedTreeNode = sourceBottomTreeNodeList.FirstOrDefault(item => EqualsSelectionInfo(item.SelectionInfo, selectionInfo));
                                if (selectedTreeNode != null)
                                {
                                    sourceBottomTreeNodeList.Remove(selectedTreeNode);
                                }
                            }
                        }

                    }


                    // A visible leaf equal to the saved selection by maker, group key, type key
                    // and date means the master still holds it; otherwise the extra leaf is added.
                    if (sourceBottomTreeNodeList.Any(node => node.IsVisible && EqualsSelectionInfo(node.SelectionInfo, selectionInfo)) == false)
                    {
                        this.canAddTreeNode = true;
                    }
                }

                if (this.canAddTreeNode)
                {
                    // The group node's label says the entry is not in the master; the leaf's name
                    // joins the saved group names with spaces, so names A, B and C give "A B C",
                    // and the leaf starts selected.
                    ApplianceGroupTreeNode addedNode = new ApplianceGroupTreeNode("(マスターに存在しない)")
                    { IsExpanded = true };
                    string nodeName = string.Join(" ", this.VAppInfo.SelectionInfo.Group.GroupNames);
                    var node = new SelectionInfoTreeNode(nodeName, imageSize)
                    {
                        IsSelected = true,
                        SelectionInfo = this.VAppInfo.SelectionInfo
                    };
                    addedNode.AddChild(node);
                    this.addedTreeNode = addedNode;
                }
            }
        }

        /// <summary>機器区分の同一判定</summary>
        /// <param name="selectionInfo1"></param>
        /// <param name="selectionInfo2"></param>
        /// <returns>同一の機器区分であればtrueを返す</returns>
        private bool EqualsSelectionInfo(ApplianceSelectionInfo selectionInfo1, ApplianceSelectionInfo selectionInfo2)
        {
            // Equal only when maker uid, group key, type key and issue date all match; a null
            // Group on both sides counts as equal keys. Catalog uid is not compared.
            if (selectionInfo1.MakerUid == selectionInfo2.MakerUid)
            {
                if (selectionInfo1.Group?.Key == selectionInfo2.Group?.Key &&
                    selectionInfo1.CatalogEqTypeKey == selectionInfo2.CatalogEqTypeKey)
                {
                    return selectionInfo1.CatalogIssuedDate == selectionInfo2.CatalogIssuedDate;
                }
            }

            return false;
        }
        #endregion

        /// <summary>指定カタログのツリーノードリストを取得</summary>
        #region 指定使用カテゴリリストのノードを取得

        private IList<TreeNodeBase> GetApplianceTreeNodes(Guid catalogUid)
        {
            // A wait cursor is shown while the tree may be built, and the previous cursor is
            // restored in finally even if building throws.
            var saveCursor = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            try
            {

                // Builds the tree if missing; it also calls Update, so the TreeNodeDictionary read
                // below is refiltered and includes the new entry.
                this.RegisterTreeNode(catalogUid);

                List<TreeNodeBase> treeNodeList = new List<TreeNodeBase>();

                var key = Tuple.Create(catalogUid, this.VAppInfo.VSystem.AppType);
                // The cached tree is used only for a listed master catalog; the extra catalog's
                // uid is not in AppMakerCatalogList, so it shows only the extra branch. The list
                // is copied, so adding that branch leaves the cached list unchanged.
                if (catalogUid != Guid.Empty && TreeNodeDictionary.ContainsKey(key) &&
                    TreeNodeDictionary[key] != null && this.AppMakerCatalogList.Any(catalog => catalog.Uid == catalogUid))
                {
                    treeNodeList = new List<TreeNodeBase>(TreeNodeDictionary[key]);
                }

                if (this.canAddTreeNode)
                {
                    var node = this.addedTreeNode.Children.FirstOrDefault() as SelectionInfoTreeNode;
                    // The extra branch is shown only under the catalog its saved group belongs to.
                    if (node.SelectionInfo.Group.CatalogUid == catalogUid)
                    {
                        treeNodeList.Add(this.addedTreeNode);
                    }
                }

                return treeNodeList;
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = saveCursor;
            }
        }

        #endregion

        #region 指定使用カテゴリカタログの機器インフォーメーションツリーノードリストを生成

        private static IList<TreeNodeBase> CreateApplianceTreeNodeList(VSystem vSystem, ApplianceMakerCatalog catalog)
        {
            IList<TreeNodeBase> list = null;
            // Returns null when the catalog or its entity is missing; RegisterTreeNode still
            // caches that null, and GetApplianceTreeNodes and SelectTreeNode check for it.
            if (catalog?.Entity != null)
            {
                var treeNodeList = new List<TreeNodeBase>();

                // Only groups of this catalog that the system treats as a target category are
                // used; the tree is built from group-name level 0 and passed through
                // GetSimplifiedTreeNodeList even when empty.
                var applianceGroupList = catalog.Entity.ApplianceGroups.Where(group =>
                    group != null && vSystem.IsTargetVCategory(group) && group.CatalogUid == catalog.Uid);

                if (applianceGroupList.Any())
                {
                    // ツリーのルートノードを生成
                    var nodeList
                        = CreateApplianceGroupNodeList(catalog, applianceGroupList, 0, imageSize);
                    treeNodeList.AddRange(nodeList);
                }
                list = ApplianceInfoTreeNode.GetSimplifiedTreeNodeList(treeNodeList);
            }
            return list;
        }

        #endregion

        #region 保持するリストを操作

        private ApplianceMakerCatalogEx GetSelectedApplianceMakerCatalog(ApplianceSelectionInfo selectionInfo = null)
        {
            // The catalog uid comes from the saved selection, or for a new selection from the
            // VMakerCatalogLastChoiceUid setting; an absent or unparsable value leaves Guid.Empty.
            Guid catalogUid = Guid.Empty;

            if (selectionInfo != null)
            {
                catalogUid = selectionInfo.Group.CatalogUid;
            }

            if (this.IsCreate && catalogUid == Guid.Empty)
            {
                Guid.TryParse(AppConfig.Current.GetValue("VMakerCatalogLastChoiceUid", default(string)), out catalogUid);
            }
            Func<ApplianceMakerCatalogEx, bool> selector = item => item.Uid == catalogUid;

            // Resolves the uid against the full master list to learn the catalog's maker and type
            // key for the fallbacks.
            var catalog = this.allMakerCatalogList.FirstOrDefault(item => item.Uid == catalogUid);

            // Falls back in order: exact uid, same maker and type key, same maker, then the first
            // listed catalog; null only when the list is empty. Example: a last choice no longer
            // listed whose maker M and key K still have a catalog yields the first M/K catalog. If
            // the uid is unknown to the master list, both fallback selectors compare against null
            // and match nothing.
            if (!this.MakerCatalogList.Any(selector))
            {
                selector =
                    item => item.MakerUid == catalog?.Maker?.Uid && item.EqTypeKey == catalog?.EqTypeKey;
            }

            if (!this.MakerCatalogList.Any(selector))
            {
                selector =
                    item => item.MakerUid == catalog?.Maker?.Uid;
            }

            return this.MakerCatalogList.FirstOrDefault(selector) ?? this.MakerCatalogList.FirstOrDefault();
        }

        #endregion

        #region ツリーノードを開いた状態にする

        /// <summary>ツリーの選択済みリストを残したまま、すべてのノードを閉じる</summary>
        private void CloseTreeNode(IEnumerable<TreeNodeBase> treeNodeList)
        {
            try
            {
                // Collapses every node that has children, recursively; IsSelected flags on leaves
                // are left as they are.
                foreach (var treeNode in treeNodeList.Where(node => node.HaveChildren))
                {
                    treeNode.IsExpanded = false;
                    this.CloseTreeNode(treeNode.Children);
                }
            }
            catch { }
        }
        #endregion

        #region 選択ツリーノードの取得

        private SelectionInfoTreeNode GetSelectedTreeNode(IList<SelectionInfoTreeNode> treeNodeList)
        {
            SelectionInfoTreeNode node = null;
            var selectionInfo = this.VAppInfo.SelectionInfo;
            // New selection: prefer the leaf whose group key was saved for this app type, else the
            // first leaf of the selected catalog. Reopened: the leaf equal to the saved selection.
            // Ancestors of the result are then expanded.
            if (this.IsCreate)
            {
                VSelectionViewModel.SelectionCatalogInfo selectionCatalogInfo;
                if (VSelectionViewModel.SelectionCatalogInfos.TryGetValue(this.VAppInfo.VSystem.AppType, out selectionCatalogInfo))
                {
                    node = treeNodeList.FirstOrDefault(item => item.SelectionInfo.Group.Key == selectionCatalogInfo.GroupKey);
                }
                if (node == null)
                {
                    node = treeNodeList.FirstOrDefault(item => item.SelectionInfo.Group.CatalogUid == this.SelectedMakerCatalog.Uid);
                }
            }
            else
            {
                node = treeNodeList.FirstOrDefault(item => EqualsSelectionInfo(item.SelectionInfo, selectionInfo));
            }
            ExpandParentTreeNode(node);
            return node;
        }
        #endregion

        #region ツリーノードを選択に追加

        /// <summary>選択した機器に対してツリーノードを開く</summary>
        private void SelectTreeNode()
        {
            // All cached trees of listed catalogs are collapsed first, so only the path to the
            // chosen leaf ends up expanded.
            foreach (var makerCatalog in this.MakerCatalogList)
            {
                var key = Tuple.Create(makerCatalog.Uid, this.VAppInfo.VSystem.AppType);
                if (this.TreeNodeDictionary.ContainsKey(key))
                {
                    this.CloseTreeNode(this.TreeNodeDictionary[key]);
                }
            }

            // The leaf is found in the flat visible list, then its counterpart in the catalog's
            // cached tree is marked selected; a null result leaves SelectedTreeNode unchanged.
            this.SelectedTreeNode = this.GetSelectedTreeNode(this.ApplianceBottomTreeNodes);

            if (this.SelectedTreeNode != null)
            {
                // Leaves without a MakerCatalog are not matched in any tree.
                if (this.SelectedTreeNode is SelectionInfoTreeNode node && node.SelectionInfo.MakerCatalog != null)
                {
                    var key = Tuple.Create(node.SelectionInfo.MakerCatalog.Uid, this.VAppInfo.VSystem.AppType);
                    if (this.TreeNodeDictionary.ContainsKey(key) && this.TreeNodeDictionary[key] != null)
                    {
                        foreach (var treeNode in this.TreeNodeDictionary[key])
                        {
                            this.UpdateTreeNode(this.SelectedTreeNode, treeNode);
                        }
                    }
                }
            }
        }

        /// <summary>バックアップしているリストから対象のノードを探す</summary>
        /// <param name="sourceTreeNode"></param>
        /// <param name="treeNode"></param>
        private void UpdateTreeNode(TreeNodeBase sourceTreeNode, TreeNodeBase treeNode)
        {
            // Recurses to leaves and casts each to SelectionInfoTreeNode, so leaves of the walked
            // tree are expected to be that type. A leaf is selected and its ancestors expanded
            // when its name, SelectionInfo and ancestor names match the source; every other leaf
            // is deselected.
            if (treeNode.HaveChildren == false)
            {
                if (sourceTreeNode is SelectionInfoTreeNode sourceNode)
                {
                    var node = (SelectionInfoTreeNode)treeNode;
                    if (treeNode.Name == sourceTreeNode.Name && sourceNode.SelectionInfo.Equals(node.SelectionInfo) &&
                        this.IsMatchName(sourceTreeNode, treeNode))
                    {
                        ExpandParentTreeNode(treeNode);

                        node.IsSelected = true;
                        return;
                    }
                    node.IsSelected = false;
                }
            }
            else
            {
                foreach (var node in treeNode.Children)
                {
                    this.UpdateTreeNode(sourceTreeNode, node);
                }
            }
        }

        /// <summary>親ノード名を比較</summary>
        /// <param name="sourceTreeNode"></param>
        /// <param name="treeNode"></param>
        /// <returns></returns>
        private bool IsMatchName(TreeNodeBase sourceTreeNode, TreeNodeBase treeNode)
        {
            // Walks both ancestor chains in step comparing names until either ends. Example:
            // A>B>leaf against A>B>leaf gives true, X>B>leaf against A>B>leaf gives false, and
            // B>leaf against A>B>leaf gives true because the shorter chain stops after B.
            if(sourceTreeNode.Parent != null && treeNode.Parent != null)
            {
                if (sourceTreeNode.Parent.Name == treeNode.Parent.Name)
                {
                    if(!IsMatchName(sourceTreeNode.Parent, treeNode.Parent)) return false;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 使用カテゴリリストのツリーノードリストを生成

        private static IList<TreeNodeBase> CreateApplianceGroupNodeList(
            ApplianceMakerCatalog catalog, IEnumerable<ApplianceGroup> applianceGroupList, int groupNameIndex,
            ApplianceInfoTreeNode.ImageSize imageSize)
        {
            IList<TreeNodeBase> list = null;

            // Returns null once the level passes the first group's name count; the first element
            // is read directly, so callers pass a non-empty sequence.
            if (groupNameIndex < applianceGroupList.FirstOrDefault().GroupNames.Length)
            {
                list = new List<TreeNodeBase>();

                // グループ
                var groupNameList = applianceGroupList.GroupBy(group => group.GroupNames[groupNameIndex]).Where(group =>
                    !string.IsNullOrWhiteSpace(group.Key));

                foreach (var group in groupNameList)
                {
                    var firstGroup = group.FirstOrDefault();

                    TreeNodeBase node = null;
                    string nextName = null;
                    if (groupNameIndex + 1 < firstGroup.GroupNames.Length)
                    {
                        nextName = firstGroup.GroupNames[groupNameIndex + 1];
                    }

                    // A name becomes a folder when several groups share it or the first group has
                    // a further non-blank name; a single group with nothing below becomes a
                    // selectable leaf.
                    if (group.Count() > 1 || !string.IsNullOrWhiteSpace(nextName))
                    {
                        node = new ApplianceGroupTreeNode(group.Key);
                        var childList = CreateApplianceGroupNodeList(catalog, group, groupNameIndex + 1, imageSize);
                        if (childList != null)
                        {
                            node.AddChildren(childList);
                        }
                    }
                    else
                    {
                        var selectionInfo = ApplianceSelectionInfo.CreateItem(catalog, firstGroup.Key);
                        var sourceNode = new SelectionInfoTreeNode(group.Key, imageSize)
                        {
                            SelectionInfo = selectionInfo
                        };
                        node = sourceNode;
                        // Each leaf is also appended to the static flat list that
                        // ApplianceBottomTreeNodes and the reopen checks search; each build
                        // appends fresh leaves and earlier ones stay.
                        sourceBottomTreeNodeList.Add(sourceNode);
                    }
                    // Level is one-based: root nodes get level 1.
                    node.Level = groupNameIndex + 1;
                    list.Add(node);
                }
            }

            return list;
        }
        #endregion

        #region ツリーノードをディクショナリへ取得
        /// <summary>指定のカタログに対するTreeNodeを登録する</summary>
        /// <param name="catalogUid">リスト登録したいツリーのカタログUid</param>
        private void RegisterTreeNode(Guid catalogUid)
        {
            var key = Tuple.Create(catalogUid, this.VAppInfo.VSystem.AppType);

            // Only listed master catalogs are built, and each (catalog uid, app type) key once;
            // the extra catalog is never built.
            if (this.AppMakerCatalogList.Any(item => item.Uid == catalogUid) && sourceTreeNodeDictionary.ContainsKey(key) == false)
            {

                var catalog = this.allMakerCatalogList.FirstOrDefault(item => item.Uid == catalogUid);
                var nodeList = CreateApplianceTreeNodeList(this.VAppInfo.VSystem, catalog);
                // The instance's lazily filtered dictionary may still hold a tree for this key
                // after the static entry was evicted; each leaf of that tree is then matched
                // against the new nodes through UpdateTreeNodeList before the new tree is cached.
                if (this.TreeNodeDictionary.ContainsKey(key))
                {
                    var treeNodeList = this.TreeNodeDictionary[key];
                    foreach (var treeNode in treeNodeList)
                    {
                        this.UpdateTreeNodeList(treeNode, nodeList);
                    }
                }
                sourceTreeNodeDictionary.Add(key, nodeList);
            }

            // Runs even when nothing was built, clearing the lazy lists so they reflect the
            // current cache and selection.
            this.Update();
        }

        /// <summary>バックアップしているリストから対象のノードを探す</summary>
        /// <param name="sourceTreeNode"></param>
        /// <param name="treeNodeList"></param>
        private void UpdateTreeNodeList(
            TreeNodeBase sourceTreeNode, IList<TreeNodeBase> treeNodeList)
        {
            // Descends the old tree to its leaves and, for each, runs UpdateTreeNode over every
            // root of the new list, setting IsSelected on the new leaves by matching them against
            // that old leaf.
            if (sourceTreeNode.HaveChildren == false)
            {
                foreach (var node in treeNodeList)
                {
                    this.UpdateTreeNode(sourceTreeNode, node);
                }
                return;
            }
            else
            {
                foreach (var node in sourceTreeNode.Children)
                {
                    this.UpdateTreeNodeList(node, treeNodeList);
                }
            }
        }
        #endregion

        #region 機種カタログを保存

        private void RegisterMakerCatalog(Guid makerUid, Guid catalogUid)
        {
            // Overwrites the maker's entry; the dictionary is static, so the remembered catalog
            // applies to later instances too.
            makerCatalogHistory[makerUid] = catalogUid;
        }
        #endregion

        #region 選択アイテムに対する親ノード展開

        private static void ExpandParentTreeNode(TreeNodeBase treeNode)
        {
            // Expands every ancestor up to the root, but not the node itself.
            if (treeNode != null)
            {
                if (treeNode.Parent != null)
                {
                    treeNode.Parent.IsExpanded = true;
                    ExpandParentTreeNode(treeNode.Parent);
                }
            }
        }
        #endregion

        /// <summary> 更新 </summary>
        public override void Update()
        {
            // Clears the three lazily built instance lists; their getters rebuild them from
            // MakerCatalogList and the current selection on the next read. No change notification
            // is raised here.
            this.treeNodeDictionary = null;
            this.eqTypeKeyList = null;
            this.issuedDateList = null;
        }

        #region ApplianceInfoTreeNodeクラス

        /// <summary>
        /// Leaf node of the equipment tree carrying the ApplianceSelectionInfo that choosing it
        /// produces.
        /// </summary>
        public class SelectionInfoTreeNode : ApplianceInfoTreeNode
        {
            /// <summary> コンストラクタ</summary>
            /// <param name="imageSize">オブジェクトのイメージサイズ</param>
            /// <param name="name">言のなまえ</param>
            public SelectionInfoTreeNode(string name, ApplianceInfoTreeNode.ImageSize imageSize) : base(name, imageSize)
            {
            }

            /// <summary>
            /// Hidden without a maker or catalog; non-maker data is always shown, and maker data is
            /// shown when its catalog is the latest or the VOldApplianceVisible setting, true by
            /// default, allows older ones.
            /// </summary>
            public bool IsVisible => this.SelectionInfo?.Maker != null && this.SelectionInfo?.MakerCatalog != null &&
                ((this.SelectionInfo.IsMakerData &&
                    (this.SelectionInfo.MakerCatalog.IsLatest || AppConfig.Current.GetValue("VOldApplianceVisible", true)))
                || this.SelectionInfo.IsMakerData == false);

            public override string ToString()
            {
                // Prefixes the maker title, or nothing when it is blank, to the base text.
                string makerTitle = !string.IsNullOrWhiteSpace(this.SelectionInfo?.MakerTitle) ? this.SelectionInfo.MakerTitle : "";
                return makerTitle + base.ToString();
            }
        }
        #endregion
    }
}
