/*
 * Drives a dialog that picks an outdoor air-conditioning unit for a system by narrowing the choice
 * from maker to catalog group to issue date and then to a leaf in that catalog's unit tree. The
 * maker, group and date selectors all resolve to one selected catalog, and every change to it
 * clears the lazily built lists so they are rebuilt on the next read. Unit trees are built once
 * per catalog UID into a static cache shared by every instance, and each leaf is also appended to
 * a static flat list used for lookups. Leaves hold a static argument object whose vm points back
 * at the most recently initialized view model, so ResetTreeNode should be called when the dialog
 * is done with it. When editing a system whose current unit is not in the displayed catalogs, an
 * extra catalog entry and a stand-alone tree node are added so that unit can still be shown and
 * kept selected.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// The static fields (argument holder, cached trees per catalog, flat leaf list, image size,
    /// last catalog per maker) are shared across instances, while the per-instance caches
    /// treeNodeDictionary, eqTypeKeyList and issuedDateList are nulled by Update and rebuilt on
    /// demand.
    /// </summary>
    public class AcSystemCatalogViewModel : ViewModelBase
    {
        /// <summary>トレーシング・ノードを選択時のイベント引数を保持させるフィールド変数</summary>
        private static readonly TreeNodeArgs treeNodeArgs = new TreeNodeArgs();

        /// <summary>ソース・ツリー ノードの辞書</summary>
        private static readonly IDictionary<Guid, IList<TreeNodeBase>> sourceTreeNodeDictionary
            = new Dictionary<Guid, IList<TreeNodeBase>>();

        /// <summary>ソース・ボトム ツリー ノードのリスト</summary>
        private static readonly IList<SelectionInfoTreeNode> sourceBottomTreeNodeList = new List<SelectionInfoTreeNode>();

        /// <summary>ツリー・ノードのイメージサイズ</summary>
        private static ApplianceInfoTreeNode.ImageSize imageSize = new ApplianceInfoTreeNode.ImageSize(20.0, 20.0);

        /// <summary>メーカーごとの最後に選択したカタログ辞書</summary>
        private static readonly IDictionary<Guid, Guid> makerCatalogHistory = new Dictionary<Guid, Guid>();

        /// <summary>すべてのカタログ一覧</summary>
        private IList<ApplianceMakerCatalog> allMakerCatalogList;

        /// <summary>カタログツリーノードの辞書</summary>
        private IDictionary<Guid, IList<TreeNodeBase>> treeNodeDictionary;

        /// <summary>選択しているメーカーのカタログ情報</summary>
        private ApplianceMakerCatalogEx selectedMakerCatalog;

        /// <summary>カタロググループ名の辞書</summary>
        private IDictionary<string, string> eqTypeKeyList;

        /// <summary>発行年月のリスト</summary>
        private IList<string> issuedDateList;

        /// <summary>選択されたツリー・ノード</summary>
        private SelectionInfoTreeNode selectedTreeNode;

        /// <summary>追加するのメーカーカタログがあるか</summary>
        private bool canAddMakerCatalog;

        /// <summary>追加するメーカーカタログ</summary>
        private ApplianceMakerCatalogEx addedMakerCatalog;

        /// <summary>追加するツリー・ノードがあるか</summary>
        private bool canAddTreeNode;

        /// <summary>追加するツリー・ノード</summary>
        private TreeNodeBase addedTreeNode;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="system">系統</param>
        /// <param name="isCreate">系統作成の場合はtrue, それ以外の場合はfalse</param>
        public AcSystemCatalogViewModel(Project project, AcSystem system, bool isCreate)
        {
            Project = project;
            System = system;
            IsCreate = isCreate;
            // Initialize reads IsCreate and System, so these must be assigned before the call.
            Initialize();
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        private void Initialize()
        {
            // Every existing leaf reads this shared holder, so from here on their visibility and
            // checked state follow this instance.
            treeNodeArgs.vm = this;

            // 全メーカーの全カタログ
            var list = new HashSet<ApplianceMakerCatalog>(MasterData.Current.EqData.MakerContainer.Items
                .SelectMany(maker => maker.Catalogs));
            // The HashSet removes catalogs that appear more than once across makers before the
            // list is used for UID lookups.
            allMakerCatalogList = list.ToList();

            // In create mode the starting catalog comes from the stored configuration value, and
            // in edit mode it comes from the system's current outdoor selection.
            if (IsCreate)
            {
                // 選択メーカーのカタログ情報を設定する
                selectedMakerCatalog = GetSelectedApplianceMakerCatalog();

                if (AcSystemViewModel.SelectCatalogInfo != null)
                {
                    // These go through the property setters, which look for a catalog of the same
                    // maker with that group key and then that issue date, and move the selection
                    // to it only when one exists.
                    SelectedCatalogEqTypeKey = AcSystemViewModel.SelectCatalogInfo.EqTypeKey;
                    SelectedCatalogIssuedDate = AcSystemViewModel.SelectCatalogInfo.IssuedDate;
                }
            }
            else
            {
                if (System.OutdoorSelectionInfo != null)
                {
                    // This must run before the catalog lookup below, because it may add the
                    // system's catalog to MakerCatalogList, and that lookup searches only that
                    // list.
                    SetAddedMakaCatalog();
                    selectedMakerCatalog
                        = GetSelectedApplianceMakerCatalog(System.OutdoorSelectionInfo);
                }
            }

            // With no catalog to show, no tree is built, no history is recorded and no leaf is
            // checked.
            if (selectedMakerCatalog != null)
            {
                //系統の外機機器マスター情報をもとにツリーノードを先に展開する
                RegisterTreeNode(selectedMakerCatalog.Uid);

                // Recording the catalog for its maker lets a later switch back to this maker
                // restore the same catalog.
                RegisterMakerCatalog(selectedMakerCatalog.MakerUid, selectedMakerCatalog.Uid);

                //外機選択のツリーノードをチェックする
                CheckTreeNode();
            }
        }

        /// <summary>
        /// プロジェクト
        /// </summary>
        public Project Project { get; private set; }

        /// <summary>
        ///  系統
        /// </summary>
        public AcSystem System { get; private set; }

        /// <summary>
        /// 系統新規作成フラグ
        /// </summary>
        public bool IsCreate { get; private set; }

        /// <summary>
        /// 表示するメーカーカタログのリスト
        /// </summary>
        public IList<ApplianceMakerCatalogEx> OutdoorAppMakerCatalogList
        {
            get
            {
                // An empty list is returned when AcSystemViewModel has no catalogs; otherwise each
                // call wraps every catalog in a new ApplianceMakerCatalogEx.
                if (!AcSystemViewModel.OutdoorAppMakerCatalogList.Any())
                {
                    return new List<ApplianceMakerCatalogEx>();
                }

                return AcSystemViewModel.OutdoorAppMakerCatalogList.Select(item => new ApplianceMakerCatalogEx(item))
                    .ToList();
            }
        }

        /// <summary>
        /// 表示するメーカーカタログのリスト
        /// </summary>
        private IList<ApplianceMakerCatalogEx> MakerCatalogList
        {
            get
            {
                // The displayed catalogs plus, only in edit mode with an unlisted current unit,
                // the extra catalog built by SetAddedMakaCatalog.
                var list = new List<ApplianceMakerCatalogEx>(OutdoorAppMakerCatalogList);
                if (canAddMakerCatalog)
                {
                    list.Add(addedMakerCatalog);
                }

                return list;
            }
        }

        /// <summary>
        /// ツリー・ノードの辞書
        /// </summary>
        private IDictionary<Guid, IList<TreeNodeBase>> TreeNodeDictionary
        {
            get
            {
                // Built on first read after Update: it keeps only cached trees whose catalog UID
                // is in MakerCatalogList, so trees cached by other instances for catalogs not
                // shown here are left out.
                if (treeNodeDictionary == null)
                {
                    treeNodeDictionary = new Dictionary<Guid, IList<TreeNodeBase>>();
                    foreach (var dicItem in sourceTreeNodeDictionary)
                    {
                        // 表示するカタログの外機機器を登録する
                        if (MakerCatalogList.Any(catalog => catalog.Uid == dicItem.Key))
                        {
                            treeNodeDictionary.Add(dicItem.Key, dicItem.Value);
                        }
                    }
                }

                return treeNodeDictionary;
            }
        }

        /// <summary>
        /// 選択しているメーカーカタログ
        /// </summary>
        public ApplianceMakerCatalogEx SelectedMakerCatalog
        {
            get
            {
                return selectedMakerCatalog;
            }

            set
            {
                ApplianceMakerCatalogEx newCatalog = value;
                // Null is ignored, so a lookup that finds no catalog leaves the current selection
                // in place; an accepted change records the maker's last catalog, clears the cached
                // lists and signals a rebind.
                if ((newCatalog != null) && (selectedMakerCatalog != newCatalog))
                {
                    RegisterMakerCatalog(newCatalog.MakerUid, newCatalog.Uid);

                    selectedMakerCatalog = newCatalog;

                    Update();
                    OnBindReset();
                }
            }
        }

        /// <summary>
        /// 選択しているメーカー
        /// </summary>
        public Guid? SelectedApplianceMakerUid
        {
            get
            {
                return SelectedMakerCatalog?.MakerUid;
            }

            set
            {
                // A null value becomes Guid.Empty, which matches no catalog, so the selection
                // stays unchanged.
                Guid newUid = value.GetValueOrDefault();
                if ((selectedMakerCatalog == null) || (newUid != SelectedMakerCatalog.MakerUid))
                {
                    // 選択メーカー用のカタログを取得する
                    Guid catalogUid = MakerCatalogList.FirstOrDefault(item => item.MakerUid == newUid)?.Uid ?? Guid.Empty;
                    if (makerCatalogHistory.ContainsKey(newUid))
                    {
                        var tempCatalogUid = makerCatalogHistory[newUid];
                        if (MakerCatalogList.Any(item => item.Uid == tempCatalogUid))
                        {
                            catalogUid = tempCatalogUid;
                        }
                    }

                    // When the maker has no catalog, catalogUid stays empty, the lookup returns
                    // null and the setter ignores it.
                    SelectedMakerCatalog = MakerCatalogList.FirstOrDefault(item => item.Uid == catalogUid);
                }
            }
        }

        /// <summary>
        /// カタロググループ名の辞書
        /// </summary>
        public IDictionary<string, string> CatalogEqTypeKeyList
        {
            get
            {
                if (eqTypeKeyList == null)
                {
                    // Maps each group key of the selected maker to its display name; catalogs with
                    // a null key are skipped, and when a key repeats only the first catalog's name
                    // is kept.
                    var dic = new Dictionary<string, string>();
                    foreach (var catalog in MakerCatalogList.Where(item => item.MakerUid == SelectedApplianceMakerUid))
                    {
                        if (catalog.EqTypeKey != null && !dic.ContainsKey(catalog.EqTypeKey))
                        {
                            dic.Add(catalog.EqTypeKey, catalog.EqTypeName);
                        }
                    }

                    eqTypeKeyList = dic;
                }

                return eqTypeKeyList;
            }
        }

        /// <summary>
        /// 選択しているカタロググループ
        /// </summary>
        public string SelectedCatalogEqTypeKey
        {
            get
            {
                return SelectedMakerCatalog?.EqTypeKey;
            }
            set
            {
                string newCatalogGroupKey = value;
                if (newCatalogGroupKey != SelectedMakerCatalog.EqTypeKey)
                {
                    var selectedMakerUid = this.SelectedMakerCatalog.MakerUid;
                    var catalog = MakerCatalogList.FirstOrDefault(
                        item => (item.MakerUid == selectedMakerUid) && (item.EqTypeKey == newCatalogGroupKey));
                    this.SelectedMakerCatalog = catalog;
                }
            }
        }

        /// <summary>
        /// 発行年月のリスト
        /// </summary>
        public IList<string> CatalogIssuedDateList
        {
            get
            {
                if (issuedDateList == null)
                {
                    // Lists the issue dates of every catalog that matches both the selected maker
                    // and group key, in MakerCatalogList order.
                    issuedDateList
                        = MakerCatalogList
                        .Where(item => (item.MakerUid == SelectedApplianceMakerUid) && (item.EqTypeKey == SelectedCatalogEqTypeKey))
                        .Select(item => item.IssuedDate).ToList();
                }

                return issuedDateList;
            }
        }

        /// <summary>
        /// 選択している発行年月
        /// </summary>
        public string SelectedCatalogIssuedDate
        {
            get
            {
                return SelectedMakerCatalog?.IssuedDate;
            }
            set
            {
                string newPublicationDate = value;
                // If no catalog has that maker, group and date, FirstOrDefault gives null and the
                // selection does not change.
                if (newPublicationDate != SelectedMakerCatalog.IssuedDate)
                {
                    SelectedMakerCatalog = MakerCatalogList.FirstOrDefault(
                        item => (item.MakerUid == SelectedApplianceMakerUid)
                        && (item.EqTypeKey == SelectedCatalogEqTypeKey)
                        && (item.IssuedDate == newPublicationDate));
                }
            }
        }

        /// <summary>
        /// 選択しているカタログのツリーノードのリスト
        /// </summary>
        public IList<TreeNodeBase> ApplianceTreeNodes
        {
            get
            {
                // The 10000 comparison and UserAcUpdated together decide when this maker's cached
                // trees are dropped so they are rebuilt from the current master data; the flag is
                // cleared so this happens once per update.
                var selectedMaker = MasterData.Current.EqData.MakerContainer.Items
                    .FirstOrDefault(item => item.Uid == SelectedApplianceMakerUid);

                if (selectedMaker != null && selectedMaker.ViewOrder == 10000 && Project.Current.ViewCache.UserAcUpdated)
                {
                    foreach (var cat in selectedMaker.Catalogs)
                    {
                        sourceTreeNodeDictionary.Remove(cat.Uid);
                    }

                    Project.Current.ViewCache.UserAcUpdated = false;
                }

                if (SelectedMakerCatalog == null)
                {
                    return new List<TreeNodeBase>();
                }

                // The per-instance dictionary is not cleared by the removal above, so
                // RegisterTreeNode can still copy the checked state from the old trees into the
                // rebuilt ones.
                return this.GetApplianceTreeNodes(SelectedMakerCatalog.Uid);
            }
        }

        /// <summary>
        /// 選択しているカタログのボトムのツリーノードのリスト
        /// </summary>
        public IList<SelectionInfoTreeNode> ApplianceBottomTreeNodes
        {
            get
            {
                // Only visible leaves are returned, with the extra stand-alone leaf appended when
                // one was created for an unlisted current unit.
                var list = new List<SelectionInfoTreeNode>(sourceBottomTreeNodeList.Where(node => node.IsVisible));
                if (canAddTreeNode)
                {
                    var treeNode = addedTreeNode.Children.FirstOrDefault() as SelectionInfoTreeNode;
                    list.Add(treeNode);
                }

                return list;
            }
        }

        #region ツリーノード選択

        /// <summary>
        /// 選択したツリーのノード
        /// </summary>
        public SelectionInfoTreeNode SelectedTreeNode
        {
            get
            {
                return selectedTreeNode;
            }

            set
            {
                // Null assignments are ignored, so once a leaf is selected a binding cannot clear
                // it.
                if (value != null)
                {
                    selectedTreeNode = value;
                    OnPropertyChanged("SelectedTreeNode");
                }
            }
        }
        #endregion ツリーノード選択

        /// <summary>
        /// 対象外の外機選択の場合に追加のカタログ情報とツリーノードを設定する
        /// </summary>
        private void SetAddedMakaCatalog()
        {
            // Both branches below decide whether the system's current unit already has a visible
            // leaf; if not, a stand-alone group node with a fixed caption and one leaf is created
            // for it.
            if (IsCreate == false)
            {
                var selectionInfo = System.OutdoorSelectionInfo;

                // The current unit's catalog is not displayed, so an extra catalog is rebuilt from
                // the maker, group, issue date and name fields stored in the selection info.
                if (!OutdoorAppMakerCatalogList.Any(item => item.Uid == selectionInfo?.Group.CatalogUid))
                {
                    canAddMakerCatalog = true;
                    addedMakerCatalog = new ApplianceMakerCatalogEx(
                        selectionInfo.Group.CatalogUid,
                        selectionInfo.MakerUid,
                        selectionInfo.MakerTitle,
                        selectionInfo.CatalogEqTypeKey,
                        selectionInfo.CatalogEqTypeName,
                        selectionInfo.CatalogIssuedDate);

                    canAddTreeNode = true;
                }
                else
                {
                    // The catalog's tree is built first so that its leaves are in the shared flat
                    // list for the checks below.
                    RegisterTreeNode(selectionInfo.Group.CatalogUid);

                    var selectedMaker = MasterData.Current.EqData.MakerContainer.Items.TryItem(selectionInfo.MakerUid);
                    // After a user data update, the unit's group is looked up through maker,
                    // catalog, entity and group key; if any step fails, the old leaf for this
                    // selection is removed from the shared list so it is no longer offered.
                    if (selectedMaker != null && selectedMaker.ViewOrder == 10000 && Project.Current.ViewCache.UserAcUpdated)
                    {
                        bool isExist = false;
                        var catalog = selectedMaker.Catalogs.TryItem(selectionInfo.Group.CatalogUid);
                        if (catalog != null)
                        {
                            var entity = selectedMaker.Entities.TryItem(catalog.EntityUid);
                            if (entity != null)
                            {
                                var group = entity.ApplianceGroups.TryItem(selectionInfo.Group.Key);
                                if (group != null)
                                {
                                    isExist = true;
                                }
                            }

                            if (!isExist)
                            {
                                var notFoundNode = sourceBottomTreeNodeList.FirstOrDefault(item =>
                                    EqualsSelectionInfo(item.SelectionInfo, selectionInfo));
                                if (notFoundNode != null)
                                {
                                    sourceBottomTreeNodeList.Remove(notFoundNode);
                                }
                            }
                        }
                    }

                    // A stand-alone node is needed only if no visible leaf matches by maker, group
                    // key, group type key and issue date.
                    if (!sourceBottomTreeNodeList.Any(node => node.IsVisible && EqualsSelectionInfo(node.SelectionInfo, selectionInfo)))
                    {
                        canAddTreeNode = true;
                    }
                }

                if (canAddTreeNode)
                {
                    var groupNode = new ApplianceGroupTreeNode("(マスターに存在しない)")
                    {
                        IsExpanded = true,
                    };

                    //選択情報からグループ名を取得する。
                    string name = string.Join(" ", System.OutdoorSelectionInfo.Group.GroupNames);

                    var applianceNode = new SelectionInfoTreeNode(name, imageSize, treeNodeArgs)
                    {
                        SelectionInfo = System.OutdoorSelectionInfo,
                    };
                    groupNode.AddChild(applianceNode);

                    addedTreeNode = groupNode;
                }
            }
        }

        /// <summary>
        /// 同じ選択情報かどうか
        /// </summary>
        /// <param name="selectionInfo1">判断する選択情報 1</param>
        /// <param name="selectionInfo2">判断する選択情報 2</param>
        /// <returns>同じ場合はtrue, それ以外の場合はfalse</returns>
        private bool EqualsSelectionInfo(ApplianceSelectionInfo selectionInfo1, ApplianceSelectionInfo selectionInfo2)
        {
            // Catalog UID is not compared, so leaves from catalogs that share maker, group key,
            // group type key and issue date are treated as the same selection; a null Group
            // compares equal only to another null Group.
            if ((selectionInfo1.MakerUid == selectionInfo2.MakerUid)
                && (selectionInfo1.Group?.Key == selectionInfo2.Group?.Key)
                && (selectionInfo1.CatalogEqTypeKey == selectionInfo2.CatalogEqTypeKey)
                && (selectionInfo1.CatalogIssuedDate == selectionInfo2.CatalogIssuedDate))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 外機機器マスター情報を取得する
        /// </summary>
        /// <param name="catalogUid">対象のカタログUID</param>
        /// <returns>外機機器マスター情報</returns>
        private IList<TreeNodeBase> GetApplianceTreeNodes(Guid catalogUid)
        {
            // The wait cursor is shown while the tree may be built, and the finally block restores
            // the previous cursor even if building throws.
            var beforeCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // 指定したカタログの外機機器を登録する
                RegisterTreeNode(catalogUid);

                IList<TreeNodeBase> treeNodeList = new List<TreeNodeBase>();

                // 表示するメーカーカタログを選んでいる場合のみ設定する
                bool isContinue = catalogUid != Guid.Empty && TreeNodeDictionary.ContainsKey(catalogUid)
                    && TreeNodeDictionary[catalogUid] != null
                    && OutdoorAppMakerCatalogList.Any(catalog => catalog.Uid == catalogUid);

                if (isContinue)
                {
                    // The copied list is returned, so appending the stand-alone node does not
                    // change the cached tree.
                    treeNodeList = new List<TreeNodeBase>(TreeNodeDictionary[catalogUid]);
                }

                if (canAddTreeNode)
                {
                    var treeNode = addedTreeNode.Children.FirstOrDefault() as SelectionInfoTreeNode;
                    // The stand-alone node is shown only under the catalog its unit came from.
                    if (treeNode.SelectionInfo.Group.CatalogUid == catalogUid)
                    {
                        treeNodeList.Add(addedTreeNode);
                    }
                }

                return treeNodeList;
            }
            finally
            {
                Mouse.OverrideCursor = beforeCursor;
            }
        }

        /// <summary>
        /// 外機機器マスター情報のツリーノードリストを作成する
        /// </summary>
        /// <param name="catalog">メーカーカタログ</param>
        /// <returns>外機機器マスター情報のツリーノードリスト</returns>
        private static IList<TreeNodeBase> CreateApplianceTreeNodeList(ApplianceMakerCatalog catalog)
        {
            IList<TreeNodeBase> result = null;

            // Null is returned when the catalog has no entity; RegisterTreeNode still caches that
            // null, and GetApplianceTreeNodes then treats the catalog as having no tree.
            if (catalog.Entity != null)
            {
                var treeNodeList = new List<TreeNodeBase>();

                // 外機機器のグループを取得する
                var groups = catalog.Entity.ApplianceGroups.Where(group =>
                    group != null
                    && ApplianceGroup.IsAcOutdoorAppliance(group.EqCategoryCode)
                    && group.CatalogUid == catalog.Uid);

                // 存在しているグループは続行する
                if (groups.Any())
                {
                    // 指定したグループからツリーノードを作成する
                    IList<TreeNodeBase> groupNodes = CreateApplianceGroupNodeList(catalog, groups, 0, imageSize, treeNodeArgs);
                    treeNodeList.AddRange(groupNodes);
                }

                result = ApplianceInfoTreeNode.GetSimplifiedTreeNodeList(treeNodeList);
            }

            return result;
        }

        /// <summary>
        /// 選択メーカーのカタログ情報を取得する
        /// </summary>
        /// <returns>メーカーカタログの拡張コントロール</returns>
        private ApplianceMakerCatalogEx GetSelectedApplianceMakerCatalog(ApplianceSelectionInfo selectionInfo = null)
        {
            // If the stored configuration value is missing or not a GUID, TryParse leaves
            // catalogUid empty and the fallbacks below decide.
            var catalogUid = Guid.Empty;

            if (selectionInfo == null)
            {
                Guid.TryParse(
                    AppConfig.Current.GetValue("AcMakerCatalogLastCoiceUid", (string)null),
                    out catalogUid);
            }
            else
            {
                catalogUid = selectionInfo.Group.CatalogUid;
            }

            // The match is relaxed step by step: exact catalog UID, then same maker and group key,
            // then same maker, then the first listed catalog. Example: when the stored catalog has
            // been replaced by a newer issue of the same group, the second step picks that newer
            // issue.
            Func<ApplianceMakerCatalogEx, bool> func = item => item.Uid == catalogUid;
            // The full catalog list is used because the stored catalog may not be displayed, yet
            // its maker and group key are still needed for the fallbacks.
            var catalog = allMakerCatalogList.FirstOrDefault(item => item.Uid == catalogUid);

            if (!MakerCatalogList.Any(func))
            {
                func = item => item.MakerUid == catalog?.Maker?.Uid && item.EqTypeKey == catalog?.EqTypeKey;
            }

            if (!MakerCatalogList.Any(func))
            {
                func = item => item.MakerUid == catalog?.Maker?.Uid;
            }

            return MakerCatalogList.FirstOrDefault(func) ?? MakerCatalogList.FirstOrDefault();
        }

        /// <summary>
        /// ツリー・ノードを閉じる
        /// </summary>
        /// <param name="treeNodeList">ツリー・ノードのリスト</param>
        private void CloseTreeNode(IEnumerable<TreeNodeBase> treeNodeList)
        {
            try
            {
                // Collapses every node that has children, recursing down through the whole
                // subtree.
                foreach (TreeNodeBase node in treeNodeList.Where(node => node.HaveChildren))
                {
                    node.IsExpanded = false;
                    this.CloseTreeNode(node.Children);
                }
            }
            catch (Exception)
            {
            }
        }

        #region チェック対象のツリーノードを取得・更新する

        /// <summary>
        /// チェック対象のツリーノードを取得する
        /// </summary>
        /// <returns>チェック対象のツリーノード</returns>
        private SelectionInfoTreeNode GetSelectedTreeNode(
            IList<SelectionInfoTreeNode> treeNodeList)
        {
            SelectionInfoTreeNode result = null;
            var nowSelectionInfo = System.OutdoorSelectionInfo;

            // In create mode the leaf comes from the previous dialog's group key, or else is the
            // first leaf of the selected catalog.
            if (IsCreate)
            {
                if (AcSystemViewModel.SelectCatalogInfo != null)
                {
                    result = treeNodeList
                        .FirstOrDefault(node => node.SelectionInfo.Group.Key == AcSystemViewModel.SelectCatalogInfo.GroupKey);
                }

                if (result == null)
                {
                    result = treeNodeList
                        .FirstOrDefault(node => node.SelectionInfo.Group.CatalogUid == this.SelectedMakerCatalog.Uid);
                }

                if (result != null)
                {
                    // Choosing a leaf in create mode also assigns the system's number and default
                    // outdoor pipe length from the leaf's category code, so calling this has side
                    // effects.
                    var eqCategoryCode = result.SelectionInfo.Group.EqCategoryCode;
                    System.Number = AcSystem.GetMissingNumber(Project.Current, eqCategoryCode);
                    System.Correction.OutdoorPipeLength = AcSystemCorrection.GetDefaultPipeLength(eqCategoryCode);
                }
            }
            else
            {
                // In edit mode the leaf matching the system's current outdoor selection is used,
                // or null when none is visible.
                result = treeNodeList
                    .FirstOrDefault(node => EqualsSelectionInfo(node.SelectionInfo, nowSelectionInfo));
            }

            // Expanding ancestors makes the chosen leaf visible in the tree; a null result is
            // ignored.
            ExpandParentTreeNode(result);

            return result;
        }

        /// <summary>
        /// メーカーカタログのツリーノードを更新する
        /// </summary>
        private void CheckTreeNode()
        {
            // Every displayed tree is collapsed first so only the path to the chosen leaf ends up
            // open.
            foreach (var catalog in this.MakerCatalogList)
            {
                if (this.TreeNodeDictionary.ContainsKey(catalog.Uid))
                {
                    this.CloseTreeNode(this.TreeNodeDictionary[catalog.Uid]);
                }
            }

            // Because SelectedTreeNode is assigned here, the IsChecked test in UpdateTreeNode
            // below compares this leaf with itself and succeeds.
            this.SelectedTreeNode = this.GetSelectedTreeNode(ApplianceBottomTreeNodes);

            if (this.SelectedTreeNode?.SelectionInfo.MakerCatalog != null)
            {
                var uid = this.SelectedTreeNode.SelectionInfo.MakerCatalog.Uid;
                if ((this.TreeNodeDictionary.ContainsKey(uid))
                    && (this.TreeNodeDictionary[uid] != null))
                {
                    // The search starts only from the first root of the catalog's tree, so a
                    // matching leaf under another root is not checked here.
                    this.UpdateTreeNode(this.SelectedTreeNode, this.TreeNodeDictionary[uid][0]);
                }
            }
        }

        /// <summary>
        /// ツリーノードを更新する
        /// </summary>
        /// <param name="sourceTreeNode">検索対象のツリーノード</param>
        /// <param name="treeNode">ツリーノード</param>
        /// <returns>更新に成功した場合はtrue, それ以外の場合はfalse</returns>
        private bool UpdateTreeNode(TreeNodeBase sourceTreeNode, TreeNodeBase treeNode)
        {
            // A leaf matches when its name and all shared ancestor names equal those of the
            // checked source leaf; otherwise the search goes depth-first into children and stops
            // at the first match.
            if (!treeNode.HaveChildren && (treeNode.Name == sourceTreeNode.Name) && ((SelectionInfoTreeNode)sourceTreeNode).IsChecked)
            {
                if (this.IsMatchName(sourceTreeNode, treeNode))
                {
                    ExpandParentTreeNode(treeNode);

                    var selectionNode = (SelectionInfoTreeNode)treeNode;
                    selectionNode.IsChecked = true;
                    selectionNode.IsSelected = true;
                    return true;
                }
            }
            else
            {
                foreach (TreeNodeBase node in treeNode.Children)
                {
                    if (UpdateTreeNode(sourceTreeNode, node))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 名称が一致しているかチェックする
        /// </summary>
        /// <param name="sourceTreeNode">検索対象のツリーノード</param>
        /// <param name="treeNode">ツリーノード</param>
        /// <returns>一致している場合はtrue, それ以外の場合はfalse</returns>
        private bool IsMatchName(TreeNodeBase sourceTreeNode, TreeNodeBase treeNode)
        {
            // 親が存在している場合
            if ((sourceTreeNode.Parent != null) && (treeNode.Parent != null))
            {
                if (sourceTreeNode.Parent.Name == treeNode.Parent.Name)
                {
                    if (!this.IsMatchName(sourceTreeNode.Parent, treeNode.Parent))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 指定した外機機器群から、外機機器グループのツリーノードリストを作成する
        /// </summary>
        /// <param name="catalog">メーカーカタログ</param>
        /// <param name="applianceGroupList">外機機器群</param>
        /// <param name="groupNameIndex">グループ名インデックス</param>
        /// <param name="imageSize">ツリーノードのイメージビューサイズ</param>
        /// <param name="treeNodeArgs">トレーシング・ノードを選択時のイベント引数</param>
        /// <returns>外機機器グループリストのツリーノードリスト</returns>
        private static IList<TreeNodeBase> CreateApplianceGroupNodeList(ApplianceMakerCatalog catalog,
            IEnumerable<ApplianceGroup> applianceGroupList, int groupNameIndex, ApplianceInfoTreeNode.ImageSize imageSize,
            TreeNodeArgs treeNodeArgs)
        {
            IList<TreeNodeBase> result = null;

            // The depth limit is taken from the first group's name count, and the recursion ends
            // when the index reaches it, giving null.
            int groupNameCount = applianceGroupList.FirstOrDefault().GroupNames.Length;
            if (groupNameIndex < groupNameCount)
            {
                result = new List<TreeNodeBase>();

                // グループ名が同じグループ群をまとめて処理する
                var groupedApplianceGroups
                    = applianceGroupList.GroupBy(group => group.GroupNames[groupNameIndex])
                        .Where(group => !string.IsNullOrWhiteSpace(group.Key));
                foreach (var appliance in groupedApplianceGroups)
                {
                    var item = appliance.FirstOrDefault();
                    TreeNodeBase node = null;

                    string sNextGroupName = null;
                    if (groupNameIndex + 1 < item.GroupNames.Length)
                    {
                        sNextGroupName = item.GroupNames[groupNameIndex + 1];
                    }

                    // A bucket becomes a folder when it holds more than one group or its first
                    // group has a further non-blank name. Example: names [A,X,1], [A,X,2] and
                    // [A,Y,""] give folder A, with folder X holding leaves 1 and 2, and leaf Y.
                    if ((appliance.Count() > 1) || !string.IsNullOrWhiteSpace(sNextGroupName))
                    {
                        node = new ApplianceGroupTreeNode(appliance.Key);

                        IList<TreeNodeBase> applianceNodes
                            = CreateApplianceGroupNodeList(catalog, appliance, groupNameIndex + 1, imageSize, treeNodeArgs);
                        if (applianceNodes != null)
                        {
                            node.AddChildren(applianceNodes);
                        }
                    }
                    else
                    {
                        // グループ名に該当する機器系統選定情報を作る
                        ApplianceSelectionInfo selectionInfo
                            = ApplianceSelectionInfo.CreateItem(catalog, item.Key);

                        var treeNode = new SelectionInfoTreeNode(
                            appliance.Key, imageSize, treeNodeArgs)
                        {
                            SelectionInfo = selectionInfo,
                        };
                        node = treeNode;

                        // Each leaf is also kept in the shared flat list, which
                        // ApplianceBottomTreeNodes and the selection lookups read.
                        sourceBottomTreeNodeList.Add(treeNode);
                    }

                    // Level counts from 1 at the top level of the tree.
                    node.Level = groupNameIndex + 1;
                    result.Add(node);
                }
            }

            return result;
        }

        /// <summary>
        /// 外機機器グループリストのツリーノードを登録する
        /// </summary>
        /// <param name="catalogUid">カタログUID</param>
        private void RegisterTreeNode(Guid catalogUid)
        {
            // 表示するメーカーカタログを選んでいる場合のみ設定する
            if (OutdoorAppMakerCatalogList.Any(item => item.Uid == catalogUid))
            {
                if (!sourceTreeNodeDictionary.ContainsKey(catalogUid))
                {
                    ApplianceMakerCatalog catalog
                        = allMakerCatalogList.FirstOrDefault(item => item.Uid == catalogUid);
                    IList<TreeNodeBase> treeNodeList = CreateApplianceTreeNodeList(catalog);

                    // モデルのためにもともと展開されているノードを切り替えたノードに反映する
                    if (TreeNodeDictionary.ContainsKey(catalogUid))
                    {
                        foreach (TreeNodeBase node in TreeNodeDictionary[catalogUid])
                        {
                            UpdateTreeNodeList(node, treeNodeList);
                        }
                    }

                    sourceTreeNodeDictionary.Add(catalogUid, treeNodeList);
                }
            }

            // This always runs, even when nothing was built, so every cached list is rebuilt on
            // its next read.
            Update();
        }

        /// <summary>
        /// ツリー・ノードのリストを更新する
        /// </summary>
        /// <param name="sourceTreeNode">更新するツリー・ノード</param>
        /// <param name="treeNodeList">ツリー・ノードのリスト</param>
        private bool UpdateTreeNodeList(TreeNodeBase sourceTreeNode, IList<TreeNodeBase> treeNodeList)
        {
            // Recurses through the source tree to its leaves and tries each leaf against the new
            // roots; the first successful transfer ends the search.
            if (!sourceTreeNode.HaveChildren)
            {
                foreach (TreeNodeBase node in treeNodeList)
                {
                    if (this.UpdateTreeNode(sourceTreeNode, node))
                    {
                        return true;
                    }
                }
            }
            else
            {
                foreach (TreeNodeBase treeNode in sourceTreeNode.Children)
                {
                    if (this.UpdateTreeNodeList(treeNode, treeNodeList))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 最後に選択したメーカーカタログを登録する
        /// </summary>
        /// <param name="makerUid">メーカーUID</param>
        /// <param name="catalogUid">カタログUID</param>
        private void RegisterMakerCatalog(Guid makerUid, Guid catalogUid)
        {
            // Overwrites any earlier entry, so only the latest catalog per maker is kept, across
            // all instances.
            makerCatalogHistory[makerUid] = catalogUid;
        }
        #endregion チェック対象のツリーノードを取得・更新する

        /// <summary>
        /// ツリー・ノードでフィールド変数をリセットする
        /// </summary>
        public void ResetTreeNode()
        {
            // Clearing the shared vm releases this instance from every leaf built with the shared
            // args.
            treeNodeArgs.vm = null;
        }

        /// <summary>
        /// 親のツリー・ノードを展開する
        /// </summary>
        /// <param name="treeNode">対象のツリー・ノード</param>
        private static void ExpandParentTreeNode(TreeNodeBase treeNode)
        {
            // 親が存在している場合は設定する
            if ((treeNode != null) && (treeNode.Parent != null))
            {
                // Expands every ancestor up to the root.
                treeNode.Parent.IsExpanded = true;
                AcSystemCatalogViewModel.ExpandParentTreeNode(treeNode.Parent);
            }
        }

        /// <summary>
        /// 更新する
        /// </summary>
        public override void Update()
        {
            // Clears the three lazy caches; the next read of TreeNodeDictionary,
            // CatalogEqTypeKeyList or CatalogIssuedDateList rebuilds it from the current
            // selection.
            treeNodeDictionary = null;
            eqTypeKeyList = null;
            issuedDateList = null;
        }

        /// <summary>
        /// ツリー・ノード
        /// </summary>
        public class SelectionInfoTreeNode : ApplianceInfoTreeNode
        {
            /// <summary>
            /// トレーシング・ノードを選択時のイベント引数
            /// </summary>
            private readonly TreeNodeArgs args;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="name">名称</param>
            /// <param name="imageSize">コントロールサイズ</param>
            /// <param name="args">トレーシング・ノードを選択時のイベント引数</param>
            public SelectionInfoTreeNode(string name, ApplianceInfoTreeNode.ImageSize imageSize, TreeNodeArgs args) : base(name, imageSize)
            {
                // The args object is the shared static one, so the node reads whichever view model
                // it currently points to.
                this.args = args;
            }

            /// <summary>
            /// 表示する
            /// </summary>
            public bool IsVisible
            {
                get
                {
                    // Hidden without maker or catalog data; shown when the maker's StabroNumber
                    // equals the project's; otherwise shown only for maker data whose catalog is
                    // the latest or when the ACOldApplianceVisible setting, which defaults to
                    // true, allows older catalogs.
                    if ((SelectionInfo?.Maker == null) || (SelectionInfo.MakerCatalog == null))
                    {
                        return false;
                    }
                    else if (SelectionInfo.Maker.StabroNumber == (int)args.vm.Project.BuildingInfo.StabroNumber)
                    {
                        return true;
                    }
                    else if (SelectionInfo.IsMakerData)
                    {
                        // 最新の外機 or 過去の外機を表すフラグ
                        if (SelectionInfo.MakerCatalog.IsLatest || AppConfig.Current.GetValue("ACOldApplianceVisible", true))
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }

            /// <summary>
            /// チェックがされているか
            /// </summary>
            public bool IsChecked
            {
                get
                {
                    // Checked means the view model's selected leaf carries selection info equal to
                    // this node's.
                    if (args.vm.SelectedTreeNode?.SelectionInfo == null)
                    {
                        return false;
                    }

                    return args.vm.SelectedTreeNode.SelectionInfo.Equals(SelectionInfo);
                }

                set
                {
                    // For any unit other than the system's current one, only checking takes effect
                    // and is gated by the compatibility test; unchecking is ignored.
                    if (args.vm.IsCreate || (args.vm.System.OutdoorSelectionInfo == null)
                        || !args.vm.System.OutdoorSelectionInfo.Equals(SelectionInfo))
                    {
                        if (value)
                        {
                            // 異機種間接続できる制限
                            if (args.CanChangeOutdoorAppliance(this))
                            {
                                this.args.vm.SelectedTreeNode = this;
                                this.args.vm.OnBindReset();
                            }
                            else
                            {
                                // 異機種間接続できない場合はメッセージを表示する
                                this.args.vm.OnPropertyChanged("ShowOutdoorMessage");
                            }
                        }
                    }
                    else if (!args.vm.SelectedTreeNode.SelectionInfo.Equals(SelectionInfo))
                    {
                        // 外機を選択して変数を期待値に合わせる為
                        this.args.vm.SelectedTreeNode = this;
                        this.args.vm.OnBindReset();
                    }
                }
            }

            public override string ToString()
            {
                // A missing or blank maker title becomes an empty prefix.
                var maker = string.IsNullOrWhiteSpace(SelectionInfo?.MakerTitle) ? "" : SelectionInfo.MakerTitle;
                return maker + base.ToString();
            }
        }

        /// <summary>
        /// トレーシング・ノードを選択時のイベント引数
        /// </summary>
        public class TreeNodeArgs
        {
            /// <summary>
            /// Shared by every leaf; Initialize sets it and ResetTreeNode clears it.
            /// </summary>
            public AcSystemCatalogViewModel vm { get; set; }

            /// <summary>
            /// 選択された外機機器が異機種間の接続（直下に配管）できるかどうか
            /// </summary>
            /// <param name="selectTreeNode">選ばれた外機機器</param>
            /// <returns>接続できる場合は true, それ以外の場合は false</returns>
            public bool CanChangeOutdoorAppliance(SelectionInfoTreeNode selectTreeNode)
            {
                // Defaults to refusing; each allowed case below sets true.
                bool result = false;

                if (vm.System.OutdoorSelectionInfo == null)
                {
                    //切り替える前の外機の選択情報がなければ、何に変えても良い。
                    result = true;
                }
                else
                {
                    // Any change is allowed when the system has no AC appliances attached, since
                    // nothing depends on the outdoor unit.
                    var ejectionInfos = ApplianceContainer.GetApplianceInfos(vm.Project, vm.System, false).Where(info => info.IsAcAppliance);

                    if (!ejectionInfos.Any())
                    {
                        result = true;
                    }
                    else if (vm.System.IsOutdoorApplianceMultiType == true && ApplianceGroup.IsMultiType(selectTreeNode.SelectionInfo.Group.EqCategoryCode))
                    {
                        //切替対象の室外機
                        var outdoorSelectionInfo = vm.System.OutdoorSelectionInfo;

                        // Otherwise a change is allowed only within a multi-type system, to a
                        // multi-type unit, in the same maker, group key and issue date as the
                        // current outdoor unit.
                        if (outdoorSelectionInfo.MakerUid == vm.SelectedApplianceMakerUid &&
                            outdoorSelectionInfo.CatalogEqTypeKey == vm.SelectedCatalogEqTypeKey &&
                            outdoorSelectionInfo.CatalogIssuedDate == vm.SelectedCatalogIssuedDate)
                        {

                            var master = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == vm.SelectedApplianceMakerUid);
                            if (master != null)
                            {
                                // The outdoor-combination catalog of the same group key and issue
                                // date is the one that lists which indoor groups each outdoor
                                // group may connect to.
                                var catalogComb = master.Catalogs.FirstOrDefault(item => item.VAcType == EqDataConstants.VAcTypes.OUTDOOR_COMBINATION && item.EqTypeKey == vm.SelectedCatalogEqTypeKey && item.IssuedDate == vm.SelectedCatalogIssuedDate);

                                if (catalogComb != null && catalogComb.Entity != null)
                                {
                                    // Joins the combinations for the chosen outdoor group to spec
                                    // groups on the indoor group key, giving the spec keys that
                                    // may be connected.
                                    var groupKeyList = catalogComb.Entity.AcGroupCombinations.Where(item => item.OutdoorGroupKey == selectTreeNode.SelectionInfo.Group.Key)
                                        .Join(catalogComb.Entity.ApplianceSpecGroups,
                                            acGroupCombination => acGroupCombination.IndoorGroupKey,
                                            applianceSpecGroup => applianceSpecGroup.GroupKey,
                                            (acGroupCombination, applianceSpecGroup) => applianceSpecGroup.SpecKey);

                                    if (groupKeyList.Any())
                                    {
                                        bool groupKeyOk = true;

                                        // Every attached appliance's spec key must be in that
                                        // list. Example: allowed keys {S1, S2} with attached specs
                                        // S1 and S3 fail at S3; an empty list already refused
                                        // above.
                                        foreach (var info in ejectionInfos)
                                        {
                                            if (!groupKeyList.Contains(info.Spec.Key))
                                            {
                                                groupKeyOk = false;
                                                break;
                                            }
                                        }

                                        if (groupKeyOk == true)
                                        {
                                            result = true;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }

                return result;
            }
        }
    }
}
