/*
 * Backs a dialog that chooses the appliance for one ventilation system. A one-row, fully locked
 * grid shows the system, and OK is enabled once a spec is selected in the result list or the PQ
 * curve differs from its default. UpdateVAppInfo applies a chosen catalog tree node and spec: when
 * either differs from the current one, it builds a new spec from a clone, replaces the project's
 * appliance entry and carries user inputs over from the old spec. It then records the choice for
 * the appliance type in the static SelectionCatalogInfos and saves the last catalog UID to the app
 * config. VApplianceInfo holds a deep clone of the project's appliance info.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.ViewModel
{
    public class VSelectionViewModel : ViewModelBase
    {
        public Project Project { get; private set; }

        public VApplianceInfo VAppInfo { get; private set; }

        public VApplianceGrid VAppGrid { get; private set; }

        public int SelectedTabIndex { get; set; }

        public VSelectionResultListViewModel VSelectionResultListViewModel { get; set; }

        public VPqCurveViewModel VPqCurveViewModel { get; set; }

        public System.Windows.Input.ICommand OkCommand { get; }

        public System.Windows.Input.ICommand CancelCommand { get; }

        public VSelectionViewModel(Project project, VApplianceInfo vApplianceInfo)
        {
            Project = project;
            VAppInfo = vApplianceInfo;
            VAppGrid = new VApplianceGrid(this);
            // The dialog opens on the tab the system last used.
            SelectedTabIndex = VAppInfo.VSystem.LatestSelectionViewIndex;
            OkCommand = new DelegateCommand(OkCanExecute, OkExecute);
            CancelCommand = new DelegateCommand(() => true, CloseView);
        }

        /// <summary>
        /// Both child view models are dereferenced here, so they must be assigned before the
        /// command state is queried.
        /// </summary>
        private bool OkCanExecute()
        {
            return VSelectionResultListViewModel.SelectedSpecItem != null || !VPqCurveViewModel.IsDefaultVPqCurve();
        }

        private void OkExecute()
        {
            EnterCloseView();
        }

        /// <summary>
        /// Static, so the dictionary is shared by every dialog in the process, with one entry per
        /// appliance type.
        /// </summary>
        public static readonly IDictionary<VSystem.VAppTypes, SelectionCatalogInfo> SelectionCatalogInfos =
            new Dictionary<VSystem.VAppTypes, SelectionCatalogInfo>();

        public static void UpdateVAppInfo(Project project, VApplianceInfo vAppInfo, TreeNodeBase treeNode,
            ApplianceSpec spec)
        {
            const int machineCount = 1;

            // A null node or spec leaves everything unchanged, including SelectionCatalogInfos and
            // the config.
            if (treeNode is null || spec is null)
            {
                return;
            }

            // Throws InvalidCastException if the node is not an ApplianceInfoTreeNode.
            var left = (ApplianceInfoTreeNode)treeNode;

            // When the catalog, group key and spec key all match, the spec is not rebuilt, but the
            // remembered choice and the config below are still written.
            if (vAppInfo.SelectionInfo is not null &&
                vAppInfo.SelectionInfo.Group.CatalogUid == left.SelectionInfo.Group.CatalogUid &&
                vAppInfo.SelectionInfo.Group.Key == left.SelectionInfo.Group.Key &&
                vAppInfo.ApplianceInfo.Spec.Key == spec.Key)
            {
            }
            else
            {
                // The clone is made with project recording paused, and the same is done for the
                // old spec below.
                Project.PauseRecord();
                var newSpec = spec.DeepClone<ApplianceSpec>();
                Project.ResumeRecord();

                if (vAppInfo.ApplianceInfo is null)
                {
                    vAppInfo.ApplianceInfo = new ApplianceInfo()
                    {
                        VSystemUid = vAppInfo.VSystem.Uid,
                        Count = machineCount
                    };
                }
                else
                {
                    // The entry is removed by Uid here and the same ApplianceInfo is added back at
                    // the end, so the container keeps one entry for it. The old spec is cloned
                    // before Spec is overwritten with the new one.
                    project.ApplianceContainer.RemoveAppInfo(vAppInfo.ApplianceInfo.Uid);

                    // 入力済みアイテム情報引継ぎ
                    Project.PauseRecord();
                    var oldSpec = vAppInfo.ApplianceInfo.Spec.DeepClone<ApplianceSpec>();
                    Project.ResumeRecord();
                    ApplianceSelectionLogic.UpdateUserInputSpecItems(newSpec, oldSpec);
                }

                // For maker data the auto-selection target is cleared; otherwise it is left as it
                // was.
                if (left.SelectionInfo.IsMakerData)
                {
                    vAppInfo.ApplianceInfo.AutoSelectionTarget = ModelConstants.AutoSelectionTargets.None;
                }

                VSelectionV2GridViewModel.UpdateSpec(vAppInfo.VSystem.AppType, newSpec);

                // Only non-maker data gets the designed air volume. Groups with total heat
                // exchange also get cooling and heating enthalpy efficiencies from the config,
                // which default to 50 when no value is set.
                if (left.SelectionInfo is not null &&
                    left.SelectionInfo.IsMakerData is false)
                {
                    ApplianceContainer.SetAirVolume(newSpec, vAppInfo.VSystem.AirSectionType, vAppInfo.DesigningAirVolume);

                    if (ApplianceGroup.HasTotalHeatExchangeFunction(left.SelectionInfo.Group.EqCategoryCode))
                    {
                        var efficiency = (decimal)AppConfig.Current
                            .GetValue("DefaultEnthalpyExchangeEfficiencyCooling", 50.0M);
                        newSpec.SetValue(ApplianceSpecItemKeys.EnthalpyExchangeEfficiencyCooling, efficiency);

                        var heatingEfficiency = (decimal)AppConfig.Current
                            .GetValue("DefaultEnthalpyExchangeEfficiencyHeating", 50.0M);
                        newSpec.SetValue(ApplianceSpecItemKeys.EnthalpyExchangeEfficiencyHeating, heatingEfficiency);
                    }
                }

                vAppInfo.ApplianceInfo.Spec = newSpec;

                // An equal selection info that is already in the container is reused, so that the
                // container does not get a duplicate.
                var selectionInfo = project.ApplianceContainer.SelectionInfos.FirstOrDefault(item =>
                    item.Equals(left.SelectionInfo));
                if (selectionInfo is null)
                {
                    project.ApplianceContainer.AddSelectionInfo(left.SelectionInfo);
                    vAppInfo.ApplianceInfo.SelectionInfoUid = left.SelectionInfo.Uid;
                }
                else
                {
                    // nullチェックされているのでnull安全演算子省略
                    vAppInfo.ApplianceInfo.SelectionInfoUid = selectionInfo.Uid;
                }

                project.ApplianceContainer.AddApplianceInfos(new[] { vAppInfo.ApplianceInfo });
            }

            // Remove and then Add replaces any earlier entry; Add on its own would throw when the
            // key already exists.
            SelectionCatalogInfos.Remove(vAppInfo.VSystem.AppType);
            var selection = new SelectionCatalogInfo(left.SelectionInfo.MakerUid,
                left.SelectionInfo.CatalogEqTypeKey, left.SelectionInfo.CatalogIssuedDate, left.SelectionInfo.Group.Key,
                vAppInfo.ApplianceInfo.Spec.Key);
            SelectionCatalogInfos.Add(vAppInfo.VSystem.AppType, selection);

            // The config file is saved on every call that passes the null check, even when nothing
            // changed.
            AppConfig.Current.SetValue("VMakerCatalogLastChoiceUid", left.SelectionInfo.Group.CatalogUid.ToString());
            AppConfig.Current.SaveFile();
        }

        public class VApplianceGrid : AbstractGrid<VApplianceInfo>
        {
            public enum VAppChangeAppCols
            {
                機器番号,
                設計機種,
                設計風量,
                設計静圧,
                換気対象室,
            }

            private readonly VSelectionViewModel vm;

            public VApplianceGrid(VSelectionViewModel vm)
            {
                this.vm = vm;
                CellView = new VApplianceGridCellView();
            }

            public override System.Collections.Generic.IList<VApplianceInfo> RowItems
            {
                get
                {
                    if (rowItemList is null)
                    {
                        // The grid always has exactly one row: the info being edited.
                        var list = new List<VApplianceInfo> { vm.VAppInfo };
                        rowItemList = list;
                    }

                    return rowItemList;
                }
            }

            protected override void InitDic()
            {
                var dic = GridColInfo.Dictionary;

                var type = typeof(VApplianceInfo);

                dic.Add((int)VAppChangeAppCols.機器番号, new GridValueColInfo("MachineNumber", type));
                dic.Add((int)VAppChangeAppCols.設計機種, new GridValueColInfo("AppTypeName", type));
                dic.Add((int)VAppChangeAppCols.設計風量, new GridValueColInfo("DesigningAirVolume", type, "###,###,##0"));
                dic.Add((int)VAppChangeAppCols.設計静圧, new GridValueColInfo("DesigningStaticPressureResult", type, "#,##0"));
                dic.Add((int)VAppChangeAppCols.換気対象室, new GridValueColInfo("VSystemLinkRoomName", type));
            }
        }

        /// <summary>
        /// Row data for the dialog grid. The constructor deep-clones the appliance info, so edits
        /// stay off the project's object until UpdateVAppInfo writes the clone into the container.
        /// When applianceInfo is null, SelectionInfo also stays null, even if a selection info was
        /// passed in.
        /// </summary>
        public class VApplianceInfo
        {
            public VApplianceInfo(VSystem vSystem, string vSystemLinkRoomName, ApplianceInfo applianceInfo, ApplianceSelectionInfo selectionInfo)
            {
                VSystem = vSystem;
                VSystemLinkRoomName = vSystemLinkRoomName;

                if (applianceInfo is not null)
                {
                    ApplianceInfo = applianceInfo.DeepClone<ApplianceInfo>();
                    SelectionInfo = selectionInfo;
                }
            }

            public VSystem VSystem { get; }

            public ApplianceInfo ApplianceInfo { get; set; }

            public ApplianceSelectionInfo SelectionInfo { get; set; }

            public string MachineNumber => VSystem.AppNumber;

            public string AppTypeName => VSystem.AppType.DisplayName();

            public decimal? DesigningAirVolume => VSystem?.GetAirVolume();

            public decimal? DesigningStaticPressureResult => VSystem.DesigningStaticPressure;

            public string VSystemLinkRoomName { get; }

            /// <summary>
            /// No selection counts as existing. A selection whose maker catalog is missing does
            /// not. A catalog that is not the latest counts only while VOldApplianceVisible is
            /// true, which is the default.
            /// </summary>
            public bool SelectionInfoExists
            {
                get
                {
                    if (SelectionInfo is null)
                    {
                        return true;
                    }

                    if (SelectionInfo.MakerCatalog is null)
                    {
                        return false;
                    }

                    // 最新以外は除く
                    if (!SelectionInfo.MakerCatalog.IsLatest &&
                        !AppConfig.Current.GetValue("VOldApplianceVisible", true))
                    {
                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Every cell is locked and visible, so the grid is read-only.
        /// </summary>
        public class VApplianceGridCellView : ICellView
        {
            public bool? IsLocked(int row, int col) => true;

            public bool IsValueVisible(int row, int col) => true;
        }

        /// <summary>
        /// The catalog choice remembered for an appliance type: maker, equipment type, issue date,
        /// group key and spec key.
        /// </summary>
        public class SelectionCatalogInfo
        {
            public Guid ApplianceMakerUid { get; private set; }

            public string EqTypeKey { get; private set; }

            public string IssuedDate { get; private set; }

            public string GroupKey { get; private set; }

            public string SpecKey { get; private set; }

            public SelectionCatalogInfo(Guid applianceMakerUid, string eqTypeKey, string issuedDate, string groupKey, string specKey)
            {
                ApplianceMakerUid = applianceMakerUid;
                EqTypeKey = eqTypeKey;
                IssuedDate = issuedDate;
                GroupKey = groupKey;
                SpecKey = specKey;
            }
        }
    }
}
