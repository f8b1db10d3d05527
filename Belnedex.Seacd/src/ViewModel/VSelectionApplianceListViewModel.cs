/*
 * Builds the tree of ventilation appliances that can be dragged onto the drawing. Update walks
 * every maker in the master data and each of its latest catalogs, then keeps the groups with a
 * ventilation category that belong to that catalog. It builds nodes for those groups, simplifies
 * the combined list and raises PropertyChanged. Initialize only empties the tree, without
 * notifying.
 */
using System.Collections.Generic;
using System.Linq;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 換気選定画面の機器一覧（ドラッグして図面に置く換気機器のツリー）の ViewModel
    /// </summary>
    public class VSelectionApplianceListViewModel : ViewModelBase
    {
        /// <summary>
        /// 機器ツリー（メーカーの最新カタログの換気機器）
        /// </summary>
        public IList<TreeNodeBase> ApplianceTreeNodes { get; private set; } = new List<TreeNodeBase>();

        /// <summary>
        /// ツリーを空にします。
        /// </summary>
        public void Initialize()
        {
            ApplianceTreeNodes = new List<TreeNodeBase>();
        }

        /// <summary>
        /// 機器マスタからツリーを作り直します。
        /// </summary>
        public override void Update()
        {
            var nodes = new List<TreeNodeBase>();
            // Without master data or a maker container, the tree becomes the simplified form of an
            // empty list, and the change is still raised.
            var container = MasterData.Current?.ApplianceMakerContainer;
            if (container != null)
            {
                var imageSize = new ApplianceInfoTreeNode.ImageSize(32.0, 32.0);
                foreach (var maker in container.Items)
                {
                    // Null catalogs and catalogs without an Entity are skipped.
                    foreach (var catalog in maker.GetLatestCatalogCollection().Where(item => item?.Entity != null))
                    {
                        // The CatalogUid check keeps only this catalog's groups, since the filter
                        // otherwise runs over everything in the entity's ApplianceGroups.
                        var groups = catalog.Entity.ApplianceGroups.Where(group =>
                            group != null && ApplianceGroup.IsVAppliance(group.EqCategoryCode) && group.CatalogUid == catalog.Uid);
                        // Catalogs with no matching group add no nodes.
                        if (groups.Any())
                        {
                            nodes.AddRange(ApplianceInfoTreeNode.CreateApplianceGroupNodeList(catalog, groups, 0, imageSize));
                        }
                    }
                }
            }
            ApplianceTreeNodes = ApplianceInfoTreeNode.GetSimplifiedTreeNodeList(nodes);
            OnPropertyChanged(nameof(ApplianceTreeNodes));
        }
    }
}
