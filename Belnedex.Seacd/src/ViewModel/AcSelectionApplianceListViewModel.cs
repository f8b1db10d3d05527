/*
 * Backs the indoor-unit list for the air-conditioning system that is currently active, as a tree
 * built from the outdoor selection's maker catalog. ApplianceTreeNodes caches the tree and
 * rebuilds it without a filter only when IsPropertyChanged is set and the outdoor selection id has
 * changed. SearchModelNumberExecute rebuilds the tree filtered by model number and power
 * frequency, updates the search history and then raises the change notification.
 * CanAddIndoorAppliance keeps a "cannot add" verdict through hasAppListUpdated until Update clears
 * it. IsVisibleSearchArea and CatalogExists combine these states.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// エアコン選定画面のエアコン機器一覧ビューモデルです。
    /// </summary>
    internal class AcSelectionApplianceListViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for ModelNumber, which holds the search term after normalisation by
        /// ApplianceContainer.ToSearchModelNumber.
        /// </summary>
        private string modelNumber;

        /// <summary>
        /// The term used by the last search that ran; SearchModelNumberExecute compares against it
        /// so that repeating the same term does not rebuild the tree.
        /// </summary>
        private string beforeModelNumber;

        /// <summary>
        /// Cached tree returned by ApplianceTreeNodes, replaced whole on each rebuild and never
        /// modified in place.
        /// </summary>
        private IList<TreeNodeBase> applianceTreeNodes = new List<TreeNodeBase>();

        /// <summary>
        /// メーカー・系列の取得が出来たことを示します。
        /// </summary>
        private Guid preOutdoorSelectionInfoUid = new Guid();

        /// <summary>
        /// プロパティに変更が加えられた事を知らせるフラグです。
        /// </summary>
        public bool IsPropertyChanged { get; set; } = true;

        /// <summary>
        /// 型番検索履歴です。
        /// 保持件数は30件とし、先頭を最の新しい型番としています。
        /// </summary>
        public ObservableCollection<string> ModelNumberSearchHistories { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// 追加可能判定の結果
        /// </summary>
        private bool canAdd = false;

        /// <summary>
        /// 機器マスタの取得が行われていることを示します。
        /// </summary>
        private bool hasAppListUpdated = false;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public AcSelectionApplianceListViewModel()
        {
            // Both commands can always execute, and each just calls the matching public Execute
            // method.
            this.ClearModelNumberCommand = new DelegateCommand(
                () => { return true; },
                this.ClearModelNumberExecute);

            this.SearchModelNumberCommand = new DelegateCommand(
                () => { return true; },
                this.SearchModelNumberExecute);
        }

        /// <summary>
        /// 現在アクティブなシステムを取得します。
        /// </summary>
        private AcSystem ActiveSystem => Project.IsCurrent ? Project.Current.AcContainer.ActiveSystem : null;

        /// <summary>
        /// 系列別メーカー・系列マスタを取得します。
        /// </summary>
        private ApplianceMakerCatalog Catalog
        {
            get
            {
                // Returns no catalog when there is no active system, outdoor selection or maker
                // catalog.
                if (ActiveSystem?.OutdoorSelectionInfo?.MakerCatalog == null)
                {
                    return null;
                }

                // A catalog that is not the latest is hidden unless the ACOldApplianceVisible
                // setting is true, which is also the default when the setting is absent.
                if (!ActiveSystem.OutdoorSelectionInfo.MakerCatalog.IsLatest &&
                    !AppConfig.Current.GetValue("ACOldApplianceVisible", true))
                {
                    return null;
                }

                // For maker entries that are not maker data, the catalog is used only when the
                // maker's StabroNumber equals the building's.
                if (!ActiveSystem.OutdoorSelectionInfo.Maker.IsMakerData)
                {
                    if (ActiveSystem.OutdoorSelectionInfo.Maker.StabroNumber !=
                        (int)Project.Current.BuildingInfo.StabroNumber)
                    {
                        return null;
                    }
                }

                return ActiveSystem.OutdoorSelectionInfo.MakerCatalog;
            }
        }

        /// <summary>
        /// 型番を取得・設定します。
        /// </summary>
        public string ModelNumber
        {
            get
            {
                return this.modelNumber;
            }

            set
            {
                if (this.modelNumber != value)
                {
                    this.modelNumber = value;
                    this.OnPropertyChanged(nameof(this.ModelNumber));
                }
            }
        }

        /// <summary>
        /// ツリー表示に表示する各ツリーノードを取得します。
        /// </summary>
        public IList<TreeNodeBase> ApplianceTreeNodes
        {
            get
            {
                // The current cursor is saved and restored in finally, so the wait cursor is
                // removed even if the rebuild throws.
                var currentCursor = System.Windows.Input.Mouse.OverrideCursor;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                try
                {
                    // IsPropertyChanged is a one-shot dirty flag that is cleared before the
                    // rebuild, so later reads return the cached list until something outside sets
                    // it to true again.
                    if (this.IsPropertyChanged)
                    {
                        this.IsPropertyChanged = false;

                        // With no usable catalog the list is emptied and the id is reset to an
                        // empty Guid, so the next valid selection counts as changed and triggers a
                        // rebuild.
                        if (this.Catalog == null)
                        {
                            this.applianceTreeNodes = new List<TreeNodeBase>();
                            this.preOutdoorSelectionInfoUid = new Guid();
                            this.IsNotFoundMachine = false;
                        }
                        else
                        {
                            // メーカー・系列が取得されるまでツリー表示は処理しない。
                            if (ActiveSystem.OutdoorSelectionInfoUid != this.preOutdoorSelectionInfoUid)
                            {
                                // For example, if the outdoor selection id changes from A to B,
                                // the search term is cleared and the full unfiltered tree for B's
                                // group is built.
                                this.preOutdoorSelectionInfoUid = ActiveSystem.OutdoorSelectionInfoUid;

                                // The old term belongs to the previous outdoor selection. Clearing
                                // both values makes the next search compare against null.
                                this.ModelNumber = null;
                                this.beforeModelNumber = null;

                                var trees = CreateApplianceTreeNodes(Catalog, ActiveSystem.OutdoorSelectionInfo.Group);
                                this.applianceTreeNodes = trees;
                                this.IsNotFoundMachine = false;
                            }
                        }
                    }

                    return this.applianceTreeNodes;
                }
                finally
                {
                    System.Windows.Input.Mouse.OverrideCursor = currentCursor;
                }
            }
        }

        /// <summary>
        /// 検索領域の表示エリアの表示状態を取得します。
        /// </summary>
        public bool IsVisibleSearchArea
        {
            get
            {
                // The search area is hidden whenever there is no active system or no usable
                // catalog.
                if (ActiveSystem == null)
                {
                    return false;
                }

                if (Catalog == null)
                {
                    return false;
                }

                // When adding is allowed, the area stays visible after a search that found nothing
                // so the user can change the term, and otherwise shows only when the tree has
                // nodes.
                if (this.CanAddIndoorAppliance)
                {
                    if (this.IsNotFoundMachine)
                    {
                        return true;
                    }

                    // Reading ApplianceTreeNodes here can trigger a rebuild under the wait cursor
                    // if IsPropertyChanged is set.
                    if (this.ApplianceTreeNodes == null || !this.ApplianceTreeNodes.Any())
                    {
                        return false;
                    }
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 該当機種が見つからない場合 true を返します。
        /// </summary>
        public bool IsNotFoundMachine { get; set; } = false;

        /// <summary>
        /// 室内機を追加することが可能かどうかを取得します。
        /// </summary>
        public bool CanAddIndoorAppliance
        {
            get
            {
                // With no active system, adding is reported as allowed.
                if (ActiveSystem == null)
                {
                    return true;
                }

                // hasAppListUpdated latches a false result, so this check is skipped and the last
                // canAdd is returned until Update clears the latch. The branch with no outdoor
                // info sets false without latching, so that case is checked again on each read.
                if (!hasAppListUpdated)
                {
                    canAdd = true;

                    if (ActiveSystem.IsOutdoorApplianceMultiType == true)
                    {
                        // 室外機が発見できない場合：現在開いているエアコン系統が無い時
                        // ⇒この状況が発生しないとは思うけど、追加を無効にしています。
                        var outdoorInfo = ActiveSystem.OutdoorApplianceInfoList.FirstOrDefault(info => !info.IsAddedAppliance);
                        if (outdoorInfo != null)
                        {
                            // 室外機に対しての最大台数を、室外機外箱スペック「最大台数」より求める。
                            var maxIndoorUnitCount = outdoorInfo.Spec.GetIntValue(ApplianceSpecItemKeys.MaxCount);
                            // A maximum count below 1, such as a missing or zero spec value, is
                            // replaced with a cap of 99.
                            if (maxIndoorUnitCount < 1)
                            {
                                maxIndoorUnitCount = 99;
                            }

                            // 既に追加している室内機分を、台数に持つ。
                            var acApplianceCount = ApplianceContainer.GetApplianceInfos(Project.Current, ActiveSystem, false)
                                .Where(info => info.IsAcAppliance)
                                .Sum(info => info.Count);

                            // For example, with a maximum of 4 and existing indoor appliances
                            // counting 2 and 2, the sum of 4 reaches the cap and adding is
                            // blocked.
                            if (acApplianceCount >= maxIndoorUnitCount)
                            {
                                canAdd = false;
                                hasAppListUpdated = true;
                            }
                        }
                        else
                        {
                            canAdd = false;
                        }
                    }
                    else
                    {
                        // For package-type outdoor units, any indoor appliance already present
                        // blocks further additions.
                        if (ActiveSystem.IsOutdoorAppliancePackageType == true)
                        {
                            if (ApplianceContainer.AcIndoorApplianceExists(Project.Current, ActiveSystem))
                            {
                                canAdd = false;
                                hasAppListUpdated = true;
                            }
                        }
                    }
                }

                if (this.canAdd && this.IsNotFoundMachine)
                {
                    return true;
                }

                return canAdd;
            }
        }

        /// <summary>
        /// カタログファイルが存在するかどうかを取得します。
        /// </summary>
        public bool CatalogExists
        {
            get
            {
                // Returns false only when there is an active system, adding is allowed, the last
                // search did not come up empty and the tree has no nodes. Every other case returns
                // true.
                if (this.IsNotFoundMachine)
                {
                    return true;
                }

                if (ActiveSystem == null)
                {
                    return true;
                }

                if (!CanAddIndoorAppliance)
                {
                    return true;
                }

                if (this.ApplianceTreeNodes == null || !this.ApplianceTreeNodes.Any())
                {
                    return false;
                }
                return true;
            }
        }


        /// <summary>
        /// 型番をクリアします。
        /// </summary>
        public ICommand ClearModelNumberCommand { get; }

        /// <summary>
        /// 型番検索をクリアします。
        /// </summary>
        public void ClearModelNumberExecute()
        {
            // Clearing runs only when a term is set. The re-search that follows, with a null term,
            // restores the unfiltered list.
            if (this.modelNumber != null)
            {
                this.ModelNumber = null;

                this.SearchModelNumberExecute();
            }
        }

        /// <summary>
        /// 型番検索を実行します。
        /// </summary>
        public ICommand SearchModelNumberCommand { get; }

        /// <summary>
        /// 機種検索を実行します。
        /// </summary>
        public void SearchModelNumberExecute()
        {
            // 検索文字列一式を取得する。
            this.ModelNumber = ApplianceContainer.ToSearchModelNumber(this.ModelNumber);

            // 前回検索句と異なる時だけ再検索を行う。
            if (this.beforeModelNumber != this.ModelNumber)
            {
                // Records the normalised term so that an identical search next time is skipped.
                this.beforeModelNumber = this.ModelNumber;

                // Passing the building's power frequency limits matches to specs that support it,
                // as decided by ApplianceContainer.ContainsPowerSupply.
                this.applianceTreeNodes = CreateApplianceTreeNodes(
                    Catalog,
                    ActiveSystem.OutdoorSelectionInfo.Group,
                    this.ModelNumber,
                    Project.Current.BuildingInfo.PowerSupplyFrequency);
                // An empty result sets IsNotFoundMachine, which keeps the search area visible and
                // makes CatalogExists return true.
                this.IsNotFoundMachine = !this.applianceTreeNodes.Any();

                // 検索履歴編集
                if (!string.IsNullOrWhiteSpace(this.ModelNumber))
                {
                    // The term is kept in a local so it can be reinserted and assigned back to
                    // ModelNumber after being removed from the history.
                    var temporary = this.ModelNumber;

                    if (this.ModelNumberSearchHistories.Contains(this.ModelNumber))
                    {
                        // コレクションに型番が存在している場合
                        this.ModelNumberSearchHistories.Remove(this.ModelNumber);
                        // Moves an existing term to the front; for example, history [B, A, C]
                        // becomes [A, B, C] after searching A.
                        this.ModelNumberSearchHistories.Insert(0, temporary);

                        this.ModelNumber = temporary;
                    }
                    else
                    {
                        // コレクションに型番が存在しない場合
                        if (this.ModelNumberSearchHistories.Count >= 30)
                        {
                            // Once the history holds 30 entries, the last and oldest one is
                            // dropped before the new term is inserted at the front.
                            this.ModelNumberSearchHistories.Remove(this.ModelNumberSearchHistories.Last());
                        }

                        this.ModelNumberSearchHistories.Insert(0, this.ModelNumber);
                    }
                }
            }

            // Notification is raised even when the search was skipped. The getter then returns the
            // stored list unless IsPropertyChanged is set and the outdoor selection changed.
            this.OnPropertyChanged(nameof(this.ApplianceTreeNodes));
        }

        /// <summary>
        /// ツリー表示に表示する各ツリーノードを作成します。
        /// </summary>
        /// <param name="catalog">系列別メーカー･機器マスタ</param>
        /// <param name="group">室外機系列</param>
        /// <param name="modelNumber">(省略可能)型番検索</param>
        /// <param name="powerSupplyFrequency">(省略可能)電源周波数</param>
        /// <returns>ツリー表示に表示する各ツリーノード</returns>
        static IList<TreeNodeBase> CreateApplianceTreeNodes(ApplianceMakerCatalog catalog, ApplianceGroup group, string modelNumber = null, PowerSupplyFrequencys powerSupplyFrequency = PowerSupplyFrequencys.None)
        {
            // Stays empty when the catalog has no entity.
            IList<TreeNodeBase> treeNodes = new List<TreeNodeBase>();
            var entity = catalog.Entity;
            if (entity != null)
            {
                // 系列別メーカー・系列マスタから、室外機系列との組み合わせを抽出
                var modelsTreeNodes = new List<TreeNodeBase>();
                // Keeps only the combinations whose outdoor group key equals the given group's
                // key.
                var temp = entity.AcGroupCombinations.Where(item => item.OutdoorGroupKey == group.Key);

                // 室内機のKeyに対して重複なし及び、キーワードと同じ値の場合だけ抽出します。
                IEnumerable<string> indoorGroupKeys;

                // With a term, keeps specs whose model number contains it case-insensitively and
                // that match the frequency. These are joined to spec groups by spec key and then
                // to the combinations by indoor group key, giving the distinct indoor keys; for
                // example, the term "abc" matches "XABC-22".
                if (!string.IsNullOrWhiteSpace(modelNumber))
                {
                    indoorGroupKeys = temp.Join(
                        entity.ApplianceSpecGroups.Join(
                            entity.ApplianceSpecs.Where(item2 =>
                                item2.GetStringValue(ApplianceSpecItemKeys.ModelNumber) != null &&
                                item2.GetStringValue(ApplianceSpecItemKeys.ModelNumber).
                                    IndexOf(
                                        modelNumber,
                                        System.StringComparison.OrdinalIgnoreCase) >= 0 &&
                                ApplianceContainer.ContainsPowerSupply(item2, powerSupplyFrequency)),
                            specGroup => specGroup.SpecKey,
                            spec => spec.Key,
                            (specGroup, spec) => specGroup),
                        acGroupCom => acGroupCom.IndoorGroupKey,
                        specGroup => specGroup.GroupKey,
                        (acGroupCom, specGroup) => acGroupCom).
                        Select(item => item.IndoorGroupKey).
                        Distinct();
                }
                else
                {
                    // Without a term, every indoor group key combined with the outdoor group is
                    // used, with duplicates removed.
                    indoorGroupKeys = temp.Select(item => item.IndoorGroupKey).Distinct();
                }

                if (indoorGroupKeys.Any())
                {
                    // 室内機のKeyから機器抽出
                    var appGroups = new List<ApplianceGroup>();
                    foreach (var indoorGroupKey in indoorGroupKeys)
                    {
                        // Keys with no matching appliance group in the entity are skipped
                        // silently.
                        var tempAppGroup = entity.ApplianceGroups.FirstOrDefault(item =>
                        {
                            return item.Key == indoorGroupKey;
                        });
                        if (tempAppGroup != null)
                        {
                            appGroups.Add(tempAppGroup);
                        }
                    }

                    // 機器のリストからツリー作成
                    if (appGroups.Any())
                    {
                        // Each group node is created at depth 0 with a 32 by 32 image size.
                        var itemWideRowSize = new ApplianceInfoTreeNode.ImageSize(32, 32);
                        var appTreeNodes = ApplianceInfoTreeNode.CreateApplianceGroupNodeList(catalog, appGroups, 0, itemWideRowSize);
                        modelsTreeNodes.AddRange(appTreeNodes);
                    }
                }

                // ツリーノードをシンプルにして返す
                treeNodes = ApplianceInfoTreeNode.GetSimplifiedTreeNodeList(modelsTreeNodes);
            }

            return treeNodes;
        }

        /// <summary>
        /// 各種データを更新します。
        /// </summary>
        public override void Update()
        {
            // Clears the latch so that the next read of CanAddIndoorAppliance evaluates the limits
            // again.
            this.hasAppListUpdated = false;

            if (ActiveSystem != null)
            {
                if (ActiveSystem.OutdoorSelectionInfo?.Maker != null)
                {
                    // When the maker's ViewOrder is 10000, the remembered id is reset, so the next
                    // read of ApplianceTreeNodes with IsPropertyChanged set rebuilds the tree and
                    // clears the search term.
                    if (ActiveSystem.OutdoorSelectionInfo?.Maker.ViewOrder == 10000)
                    {
                        this.preOutdoorSelectionInfoUid = new Guid();
                    }
                }
            }
        }
    }
}
