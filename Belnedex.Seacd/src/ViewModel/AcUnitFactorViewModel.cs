/*
 * Builds and drives an editable grid of per-unit equipment selection factors for an
 * air-conditioning project. The view model holds the project and one nested grid. On first read,
 * the grid walks each AC system and creates row objects for outdoor units, indoor units,
 * outdoor-air units and indoor-unit totals. Each row reads from and writes to the shared model
 * objects it was given. Four boolean flags on the view model decide which column groups the
 * visibility helper reports as shown, and the cell-view helper decides, per row type, which cells
 * are locked or blank. Edits come back through Redraw or RedrawRow, which recompute the project
 * between PauseRecord and ResumeRecord and then call OnBindReset.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.ViewModel.AcUnitFactorViewModel.AcUnitFactorsGrid;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 個別の機器選定条件を決めるViewModel
    /// </summary>
    public class AcUnitFactorViewModel : ViewModelBase
    {
        #region field
        /// <summary>
        /// Column-group toggles read live by AcUnitFactorGridColumnVisibilty.IsVisible. Each starts
        /// true, so every group is visible when the view opens. This one covers the common
        /// coefficient columns 4 and 5.
        /// </summary>
        private bool isCommonCoefficient = true;

        /// <summary>
        /// Covers the indoor-unit condition columns 6 through 10.
        /// </summary>
        private bool isIndoorUnitCondition = true;

        /// <summary>
        /// Covers the outdoor-unit condition columns 11 through 18.
        /// </summary>
        private bool isOutdoorUnitCondition = true;

        /// <summary>
        /// Covers the selection result columns 19 through 37.
        /// </summary>
        private bool isEquipmentSelectionResult = true;
        #endregion //field

        /// <summary>
        /// The grid, its cell view and its column-visibility helper each keep a back-reference to
        /// this instance and later read Project and the four flags through it. Rows are built
        /// lazily, so nothing is read from the project during construction. OK is enabled only
        /// while the grid has rows.
        /// </summary>
        public AcUnitFactorViewModel(Project project)
        {
            Project = project;

            // grid
            AcUnitFactorGrid = new AcUnitFactorsGrid(this);

            // command
            OkCommand = new DelegateCommand(OkCanExecute, OkExecute);
            // Cancel can always execute and just calls CloseView. OK instead goes through
            // OkCanExecute and then EnterCloseView.
            CancelCommand = new DelegateCommand(() => true, () => CloseView());
        }

        /// <summary>
        /// ViewModel 用プロジェクト情報。
        /// </summary>
        public Project Project { get; private set; }

        /// <summary>
        /// Set once in the constructor and never replaced, so the nested helpers, and
        /// IsOutdoorUnitDistributedCapacityCheck going back through vm.AcUnitFactorGrid, all work
        /// on the same grid instance.
        /// </summary>
        public AcUnitFactorsGrid AcUnitFactorGrid { get; private set; }

        /// <summary>
        /// 係数のうち共通係数モードかどうか
        /// </summary>
        public bool IsCommonCoefficient
        {
            get { return isCommonCoefficient; }
            set
            {
                isCommonCoefficient = value;
                // Each toggle raises a notification under the UpdateGridColumn name, not its own
                // property name. It raises it even when the value is unchanged. The new value
                // takes effect the next time IsVisible is asked about a column.
                OnPropertyChanged(AbstractGridBase.UpdateGridColumn);
            }
        }

        /// <summary>
        /// 室内機条件を表示するかどうか
        /// </summary>
        public bool IsIndoorUnitCondition
        {
            get { return isIndoorUnitCondition; }
            set
            {
                isIndoorUnitCondition = value;
                // Same pattern as IsCommonCoefficient; the flag gates the indoor-unit condition
                // columns 6 through 10.
                OnPropertyChanged(AbstractGridBase.UpdateGridColumn);
            }
        }

        /// <summary>
        /// 室外機条件を表示するかどうか
        /// </summary>
        public bool IsOutdoorUnitCondition
        {
            get { return isOutdoorUnitCondition; }
            set
            {
                isOutdoorUnitCondition = value;
                // Same pattern; the flag gates the outdoor-unit condition columns 11 through 18.
                OnPropertyChanged(AbstractGridBase.UpdateGridColumn);
            }
        }

        /// <summary>
        /// 機器選定結果を表示するかどうか
        /// </summary>
        public bool IsEquipmentSelectionResult
        {
            get { return isEquipmentSelectionResult; }
            set
            {
                isEquipmentSelectionResult = value;
                // Same pattern; the flag gates the selection result columns 19 through 37,
                // including the distributed-capacity pairs checked by
                // IsOutdoorUnitDistributedCapacityCheck.
                OnPropertyChanged(AbstractGridBase.UpdateGridColumn);
            }
        }

        /// <summary>
        /// OKボタンコマンド
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// キャンセルボタンコマンド
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Recomputes the project after a grid edit. Both Redraw and RedrawRow call it and then
        /// call OnBindReset, so the grid rebinds to the recomputed values.
        /// </summary>
        public void ReCalcExecute()
        {
            // PauseRecord and ResumeRecord bracket the recalculation, so SetIsApplianceSelection
            // and Update always run inside one paired pause and resume.
            Project.PauseRecord();
            // Reading RowItems here builds the row cache if it has not been built yet. The getter
            // below always hands back a list, so the block runs once that build returns.
            if (AcUnitFactorGrid.RowItems != null)
            {
                // SetIsApplianceSelection is applied to the project before Update, so Update works
                // on the state it leaves behind.
                BuildingInfoViewModel.SetIsApplianceSelection(Project);
                Project.Update();
            }
            // Runs whether or not the update block ran, keeping the pause and resume paired.
            Project.ResumeRecord();
        }

        /// <summary>
        /// Ok ボタンが押下できるかどうか
        /// </summary>
        /// <returns></returns>
        private bool OkCanExecute()
        {
            // 行数が正常であるかどうか
            if (AcUnitFactorGrid.RowCount == 0)
            {
                // A RowCount of zero disables the OK button; any other count enables it.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Okボタン押下時の処理
        /// </summary>
        private void OkExecute()
        {
            // The row items' setters write straight into the shared model objects, so OK has no
            // copy-back step and only closes the view.
            EnterCloseView();
        }

        #region inner class
        /// <summary>
        /// グリッド用の行データ
        /// </summary>
        public class AcUnitFactorsGrid : AbstractGrid<AcUnitFactorRowItemBase>
        {
            /// <summary>
            /// Both helpers are created once per grid. The cell view reads rows back through this
            /// grid, and the visibility helper reads the four flags from the view model.
            /// </summary>
            public AcUnitFactorsGrid(AcUnitFactorViewModel vm)
            {
                this.vm = vm;
                CellView = new AcUnitFactorGridCellView(this);
                columnVisibility = new AcUnitFactorGridColumnVisibilty(vm);
            }

            /// <summary>
            /// Back-reference used to reach the project while building rows and to trigger
            /// recalculation on redraw.
            /// </summary>
            private readonly AcUnitFactorViewModel vm;
            /// <summary>
            /// Consulted by GetColumnsIsVisible and, through it, by MoveCursor.
            /// </summary>
            private readonly IColumnVisibility columnVisibility;

            /// <summary>
            /// 行データ
            /// </summary>
            public override IList<AcUnitFactorRowItemBase> RowItems
            {
                // Rows come out in a fixed order per AC system. For each outdoor appliance whose
                // IsAcAddedAppliance is false, the order is its outdoor row, then indoor rows for
                // the system's zones, then outdoor-air rows, then an indoor total row unless the
                // outdoor unit is a package type. Example: one system with one such outdoor unit,
                // two zones holding two and one qualifying appliances, one outdoor-air capacity
                // and a non-package type gives 1 + 2 + 1 + 1 + 1 = 6 rows.
                get
                {
                    // The list is built only while the cached field is null and is reused on later
                    // reads. The row structure therefore reflects the project at the first read,
                    // while cell values stay current because each row reads through to live model
                    // objects.
                    if (rowItemList == null)
                    {
                        var list = new List<AcUnitFactorRowItemBase>();
                        // Systems are walked in the order the container yields them, and the grid
                        // keeps that order.
                        foreach (var acSystem in vm.Project.AcContainer.Systems)
                        {
                            // ﾊﾟｯｹｰｼﾞﾋﾟｯﾁ単価確認対象室外機(単体の室外機)
                            foreach (var outdoorAppInfo in
                                acSystem.OutdoorApplianceInfoList.Where(item => item.IsAcAddedAppliance == false))
                            {
                                // 室外機
                                var outdoorAppInfoAcUnitRunningCondition = new AcUnitFactorOutdoorRowItem(vm.Project,
                                    AcUnitFactorRowItemBase.DataTypes.室外機, acSystem, outdoorAppInfo);
                                // The outdoor row is added before everything that belongs to it,
                                // which places the indoor, outdoor-air and total rows directly
                                // beneath it.
                                list.Add(outdoorAppInfoAcUnitRunningCondition);

                                // 空調系統に所属するアピアランス
                                foreach (var acZone in
                                    vm.Project.AcContainer.Zones.Where(item => item.SystemUid == acSystem.Uid))
                                {
                                    // 室
                                    var zoneApplianceInfoCollection = vm.Project.ApplianceContainer.ZoneApps.TryItem(acZone.Uid);
                                    if (zoneApplianceInfoCollection != null)
                                    {
                                        var applianceInfoList =
                                            zoneApplianceInfoCollection.Infos.Where(item => item.IsAcAddedAppliance == false);
                                        // A zone whose appliances are all added appliances is
                                        // skipped entirely, so it never uses up the first-row
                                        // flag.
                                        if (applianceInfoList.Any())
                                        {
                                            // ゾーンに関連づけられているアプライアンスの数だけ繰り返す
                                            var isFirstZoneApplianceInfo = true;
                                            // The first qualifying appliance of each zone is
                                            // created with the flag true and the rest with false.
                                            // IsValueVisible uses this to blank the floor and zone
                                            // name on later rows. Example: a zone with appliances
                                            // A, B and C yields flags true, false, false.
                                            foreach (var zoneApplianceInfo in applianceInfoList)
                                            {
                                                // 室内機
                                                var indoorAcUnitRunningCondition =
                                                     new AcUnitFactorIndoorRowItem(vm.Project, AcUnitFactorRowItemBase.DataTypes.室内機,
                                                    acSystem, acZone, zoneApplianceInfo, isFirstZoneApplianceInfo);
                                                // Each indoor row keeps the system's correction and
                                                // outdoor capacity as well as its own indoor
                                                // capacity, so edits to shared coefficients reach
                                                // the same objects as on the outdoor row.
                                                list.Add(indoorAcUnitRunningCondition);

                                                // 2行目以降は空調ゾーン.床名、空調ゾーン.名称は出力しない
                                                isFirstZoneApplianceInfo = false;
                                            }
                                        }
                                    }
                                }

                                // 外気処理機
                                if (acSystem.AcIndoorUnitCapacityTotal.OutdoorAirUnitCapacities != null)
                                {
                                    // One row per outdoor-air capacity in the system's indoor
                                    // total. The null check above means a system without that list
                                    // simply adds none.
                                    foreach (var outdoorAirUnitCapacity in acSystem.AcIndoorUnitCapacityTotal.OutdoorAirUnitCapacities)
                                    {
                                        var outdoorAirUnitRunningCondition =
                                                new AcUnitFactorOutdoorAirUnitRowItem(vm.Project, AcUnitFactorRowItemBase.DataTypes.外気処理機,
                                                outdoorAirUnitCapacity);
                                        list.Add(outdoorAirUnitRunningCondition);
                                    }
                                }

                                // 室内機合計(ﾊﾟｯｹｰｼﾞの場合は行追加しない)
                                if (!ApplianceGroup.IsPackageType(outdoorAppInfo.SelectionInfo.Group.EqCategoryCode))
                                {
                                    // Skipped when the outdoor appliance's group category code is
                                    // a package type. IsValueVisible hides the capacity-ratio cell
                                    // of package-type outdoor rows by the same test.
                                    var indoorUnitOperatingConditionTotal = new AcUnitFactorIndoorTotalRowItem(vm.Project, AcUnitFactorRowItemBase.DataTypes.室内機合計, acSystem.AcIndoorUnitCapacityTotal);
                                    list.Add(indoorUnitOperatingConditionTotal);
                                }
                            }
                        }

                        // The zone and outdoor-air loops sit inside the outdoor-appliance loop. A
                        // system with two qualifying outdoor appliances therefore lists its zones
                        // and outdoor-air units under each of them before the list is cached here.
                        rowItemList = list;
                    }

                    return rowItemList;
                }
            }

            /// <summary>
            /// Recomputes the whole project and then calls OnBindReset on the view model.
            /// </summary>
            public override void Redraw()
            {
                vm.ReCalcExecute();
                vm.OnBindReset();
            }

            /// <summary>
            /// Does exactly what Redraw does, so a row-level redraw also recomputes the whole
            /// project. Any change to how recalculation is triggered must be made in both methods.
            /// </summary>
            public override void RedrawRow()
            {
                vm.ReCalcExecute();
                vm.OnBindReset();
            }

            /// <summary>
            /// Registers one column descriptor per AcUnitFactorCols value, 38 in all from 0 to 37.
            /// Each pairs the column index with a property name on AcUnitFactorRowItemBase and, for
            /// numeric columns, a .NET custom format string.
            /// </summary>
            protected override void InitDic()
            {
                var colDic = GridColInfo.Dictionary;

                // Descriptors name properties on the base row type, while the rows are subclasses.
                // Because those properties are virtual, a read through the base property still
                // reaches each row type's override, and a row that does not override a result
                // column yields null there.
                var rowItemBaseType = typeof(AcUnitFactorRowItemBase);

                // The keys are the enum values cast to int. Adding a column means adding an enum
                // member and a matching entry here, and updating the range checks in the helper
                // classes.
                colDic.Add(((int)AcUnitFactorCols.機器番号), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.Number), rowItemBaseType));
                // "#0" shows whole numbers with at least one digit, so a count of 3 shows as 3 and
                // zero as 0.
                colDic.Add(((int)AcUnitFactorCols.台数), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.UnitCount), rowItemBaseType, "#0"));
                colDic.Add(((int)AcUnitFactorCols.空調ゾーン_階), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.FloorName), rowItemBaseType));
                colDic.Add(((int)AcUnitFactorCols.空調ゾーン_名称), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.Name), rowItemBaseType));
                // "0.00" keeps two decimals with a leading zero, so 0.9 shows as 0.90.
                colDic.Add(((int)AcUnitFactorCols.共通係数_経年係数), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.OutdoorAgeCoefficient), rowItemBaseType, "0.00"));
                colDic.Add(((int)AcUnitFactorCols.共通係数_能力補償係数), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.OutdoorCapacityCompensationsCoefficient), rowItemBaseType, "0.00"));
                colDic.Add(((int)AcUnitFactorCols.室内機条件_室内温度補正係数_冷房), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.IndoorTempFactorCooling), rowItemBaseType, "#0.00"));
                colDic.Add(((int)AcUnitFactorCols.室内機条件_室内温度補正係数_暖房), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.IndoorTempFactorHeating), rowItemBaseType, "#0.00"));
                colDic.Add(((int)AcUnitFactorCols.室内機条件_着霜暖房補正係数), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.IndoorDefrostFactor), rowItemBaseType, "0.00"));
                // Boolean columns get no format string.
                colDic.Add(((int)AcUnitFactorCols.室内機条件_顕熱能力選定_顕熱比較), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.IsSHFUse), rowItemBaseType));
                // "##0.0" keeps one decimal, so 0.8 shows as 0.8 and 1 as 1.0.
                colDic.Add(((int)AcUnitFactorCols.室内機条件_顕熱能力選定_顕熱比), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.SHF), rowItemBaseType, "##0.0"));
                colDic.Add(((int)AcUnitFactorCols.室外機条件_相当配管長), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.OutdoorPipeLength), rowItemBaseType, "##0.00"));
                colDic.Add(((int)AcUnitFactorCols.室外機条件_高低差_直接入力), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.IsOutdoorHeightDifferenceDirectInput), rowItemBaseType));
                colDic.Add(((int)AcUnitFactorCols.室外機条件_高低差), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.OutdoorHeightDifference), rowItemBaseType, "#0.00"));
                // "#0.000" gives the pipe-length factors three decimals, so 0.9 shows as 0.900.
                colDic.Add(((int)AcUnitFactorCols.室外機条件_配管長高低差補正係数_冷房), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.PipeFactorCooling), rowItemBaseType, "#0.000"));
                colDic.Add(((int)AcUnitFactorCols.室外機条件_配管長高低差補正係数_暖房), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.PipeFactorHeating), rowItemBaseType, "#0.000"));
                colDic.Add(((int)AcUnitFactorCols.室外機条件_屋外温度補正係数_冷房), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.OutdoorTempFactorCooling), rowItemBaseType, "#0.00"));
                colDic.Add(((int)AcUnitFactorCols.室外機条件_屋外温度補正係数_暖房), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.OutdoorTempFactorHeating), rowItemBaseType, "#0.00"));
                colDic.Add(((int)AcUnitFactorCols.室外機条件_着霜暖房補正係数), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.OutdoorDefrostFactor), rowItemBaseType, "0.00"));
                // "#,##0.00" adds group separators to the load and capacity figures. For example,
                // 12345.6 shows as 12,345.60 under a culture whose group separator is a comma.
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_最大負荷_冷房_顕熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.MaxLoadCoolingSH), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_最大負荷_冷房_全熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.MaxLoadCooling), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_最大負荷_暖房_全熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.MaxLoadHeating), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_必要定格能力_冷房_顕熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.RequiredRatedCapacityCoolingSH), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_必要定格能力_冷房_全熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.RequiredRatedCapacityCooling), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_必要定格能力_暖房_全熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.RequiredRatedCapacityHeating), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_定格能力_冷房_顕熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.RatedCapacityCoolingSH), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_定格能力_冷房_全熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.RatedCapacityCooling), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_定格能力_暖房_全熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.RatedCapacityHeating), rowItemBaseType, "#,##0.00"));
                // The capacity ratio uses one decimal with grouping, so 105 shows as 105.0.
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_定格能力_接続容量比), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.OutdoorApplianceCapacityRatio), rowItemBaseType, "#,##0.0"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_補正能力_冷房_顕熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.CorrectedCapacityCoolingSH), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_補正能力_冷房_全熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.CorrectedCapacityCooling), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_補正能力_暖房_全熱), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.CorrectedCapacityHeating), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_室外機の補正能力配分確認_冷房_顕熱_負荷), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.HeatLoadCoolingSH), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_室外機の補正能力配分確認_冷房_顕熱_機器), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.OutdoorUnitDistributedCapacityCoolingSH), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_室外機の補正能力配分確認_冷房_全熱_負荷), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.HeatLoadCooling), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_室外機の補正能力配分確認_冷房_全熱_機器), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.OutdoorUnitDistributedCapacityCooling), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_室外機の補正能力配分確認_暖房_全熱_負荷), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.HeatLoadHeating), rowItemBaseType, "#,##0.00"));
                colDic.Add(((int)AcUnitFactorCols.機器選定結果_室外機の補正能力配分確認_暖房_全熱_機器), new GridValueColInfo(nameof(AcUnitFactorRowItemBase.OutdoorUnitDistributedCapacityHeating), rowItemBaseType, "#,##0.00"));
            }

            /// <summary>
            /// 列の表示・非表示
            /// </summary>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool GetColumnsIsVisible(int col)
            {
                // Delegates to the helper built in the constructor, so visibility depends only on
                // the column index and the view model's four flags, never on the row.
                return columnVisibility.IsVisible(col);
            }

            #region SpreadJS
            /// <summary>
            /// 指定された行が室外機であるかどうか
            /// </summary>
            /// <param name="row"></param>
            /// <returns></returns>
            public bool IsOutdoorDataType(int row)
            {
                // Returns false rather than throwing when GetRowItem yields no row for the index.
                var rowItem = GetRowItem(row);
                return rowItem != null && rowItem.DataType == AcUnitFactorRowItemBase.DataTypes.室外機;
            }

            /// <summary>
            /// 指定したセルのCellTypeを変更する必要があるかどうか
            /// (ビルダーの方で「顕熱比較」(checkbox)、「高低差_直接入力(checbox」をセットすると
            /// 室外機以外でも表示されてしまうため、ここで制御する)
            /// (行が再作成された際に、CellType取得処理が複数回動いてしまい制御できないため、UI側処理)
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            public bool GetCellTypeIsChanged(int row, int col)
            {
                // A checkbox column is flagged for a cell-type change on rows where that checkbox
                // does not belong, so the UI side can replace it there.
                var rowItem = GetRowItem(row);

                // 「顕熱比較」
                if ((int)AcUnitFactorCols.室内機条件_顕熱能力選定_顕熱比較 == col && rowItem.DataType != AcUnitFactorRowItemBase.DataTypes.室内機)
                {
                    // Column 9 keeps its checkbox only on indoor-unit rows; outdoor, outdoor-air
                    // and total rows get true.
                    return true;
                }

                // 「高低差_直接入力」
                if ((int)AcUnitFactorCols.室外機条件_高低差_直接入力 == col && rowItem.DataType != AcUnitFactorRowItemBase.DataTypes.室外機)
                {
                    // Column 12 keeps its checkbox only on outdoor-unit rows; indoor, outdoor-air
                    // and total rows get true.
                    return true;
                }
                // Every other column, and the two checkbox columns on their own row types, need no
                // change.
                return false;
            }

            /// <summary>
            /// 室外機の補正能力配分確認が使用可能か
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool? IsOutdoorUnitDistributedCapacityCheck(int row, int col)
            {
                // Null means the cell has no distributed-capacity check. It stays null for a
                // missing row, for outdoor and total rows, and for any column not tested below.
                bool? result = null;

                // vm.AcUnitFactorGrid is this same grid instance, set once in the view model
                // constructor.
                var rowItem = vm.AcUnitFactorGrid.GetRowItem(row);
                if (rowItem != null)
                {
                    decimal? heatLoad;
                    decimal? outDc;
                    switch (rowItem.DataType)
                    {
                        case AcUnitFactorRowItemBase.DataTypes.室内機:
                            // The literals 33, 35 and 37 are the equipment-side columns of the
                            // three distributed-capacity pairs in AcUnitFactorCols: cooling
                            // sensible, cooling total and heating total. Renumbering the enum
                            // requires changing them too.
                            if (col == 33)
                            {
                                heatLoad = rowItem.HeatLoadCoolingSH;
                                outDc = rowItem.OutdoorUnitDistributedCapacityCoolingSH;
                                // A lifted <= on nullable decimals is false when either side is
                                // null, so a missing value gives false here. Example: a load of
                                // 10.5 against a capacity of 12 gives true, a load of 13 against
                                // 12 gives false, and a null capacity gives false.
                                result = heatLoad <= outDc && heatLoad != null && outDc != null;
                            }
                            else if (col == 35)
                            {
                                heatLoad = rowItem.HeatLoadCooling;
                                outDc = rowItem.OutdoorUnitDistributedCapacityCooling;
                                result = heatLoad <= outDc && heatLoad != null && outDc != null;
                            }
                            else if (col == 37)
                            {
                                heatLoad = rowItem.HeatLoadHeating;
                                outDc = rowItem.OutdoorUnitDistributedCapacityHeating;
                                result = heatLoad <= outDc && heatLoad != null && outDc != null;
                            }
                            break;
                        // Outdoor-air rows are checked only on columns 35 and 37. They do not
                        // override the sensible cooling load or capacity, so column 33 would have
                        // nothing to compare.
                        case AcUnitFactorRowItemBase.DataTypes.外気処理機:
                            if (col == 35)
                            {
                                heatLoad = rowItem.HeatLoadCooling;
                                outDc = rowItem.OutdoorUnitDistributedCapacityCooling;
                                result = heatLoad <= outDc && heatLoad != null && outDc != null;
                            }
                            else if (col == 37)
                            {
                                heatLoad = rowItem.HeatLoadHeating;
                                outDc = rowItem.OutdoorUnitDistributedCapacityHeating;
                                result = heatLoad <= outDc && heatLoad != null && outDc != null;
                            }
                            break;
                    }
                }

                return result;
            }

            /// <summary>
            /// GridViewerの ActiveColumnに入っている値が
            /// 次列に飛ばない見えない列を表していた場合
            /// ActiveColumn の値だけ直接変更する
            /// FocusColumnを直接変更しても
            /// 値を入力中の場合にはバインディングしている
            /// CellType の値がまだ残っている段階でバインディングしている値を
            /// BindGridに再セットする際に反映されないため
            /// ActiveColumnに値を入れた後 OnbindReset を実行し
            /// Grid の再描画を行っている
            /// </summary>
            public void MoveCursor()
            {
                // grid 中のactiveになっているcell
                var tempActiveColumn = ActiveColumn;

                // Cell が 見えている場合
                if (GetColumnsIsVisible(tempActiveColumn))
                {
                    // A visible active column is left untouched.
                    return;
                }
                // SPREAD側に渡すのにGrid側対応でTab入力したすぐ左隣りになった場合
                else
                {
                    // 見えてるCellを探す
                    for (var j = tempActiveColumn; j >= 0; j--)
                    {
                        // 見えてるcellを見つけたらスタックして抜ける
                        if (GetColumnsIsVisible(j))
                        {
                            // The scan runs leftward from the active column down to column 0 and
                            // stops at the first visible column. Columns 0 to 3 are always
                            // visible, so any non-negative start finds one. Example: with indoor
                            // conditions (6 to 10) hidden and common coefficients shown, an active
                            // column of 8 moves to 5; with common coefficients also hidden, it
                            // moves to 3.
                            tempActiveColumn = j;
                            break;
                        }
                    }
                }

                // Writing ActiveColumn is the method's only effect. For a negative start the loop
                // never runs and the original value is written back.
                ActiveColumn = tempActiveColumn;
            }
            #endregion SpreadJS

            /// <summary>
            /// Column indexes of the grid, consecutive from 0 and grouped: identity 0 to 3, common
            /// coefficients 4 to 5, indoor conditions 6 to 10, outdoor conditions 11 to 18,
            /// selection results 19 to 37. The range tests in IsLocked, IsValueVisible and
            /// IsVisible, and the literals 33, 35 and 37, all depend on this order.
            /// </summary>
            public enum AcUnitFactorCols
            {
                機器番号 = 0,
                台数 = 1,
                空調ゾーン_階 = 2,
                空調ゾーン_名称 = 3,
                共通係数_経年係数 = 4,
                共通係数_能力補償係数 = 5,
                室内機条件_室内温度補正係数_冷房 = 6,
                室内機条件_室内温度補正係数_暖房 = 7,
                室内機条件_着霜暖房補正係数 = 8,
                室内機条件_顕熱能力選定_顕熱比較 = 9,
                室内機条件_顕熱能力選定_顕熱比 = 10,
                室外機条件_相当配管長 = 11,
                室外機条件_高低差_直接入力 = 12,
                室外機条件_高低差 = 13,
                室外機条件_配管長高低差補正係数_冷房 = 14,
                室外機条件_配管長高低差補正係数_暖房 = 15,
                室外機条件_屋外温度補正係数_冷房 = 16,
                室外機条件_屋外温度補正係数_暖房 = 17,
                室外機条件_着霜暖房補正係数 = 18,
                機器選定結果_最大負荷_冷房_顕熱 = 19,
                機器選定結果_最大負荷_冷房_全熱 = 20,
                機器選定結果_最大負荷_暖房_全熱 = 21,
                機器選定結果_必要定格能力_冷房_顕熱 = 22,
                機器選定結果_必要定格能力_冷房_全熱 = 23,
                機器選定結果_必要定格能力_暖房_全熱 = 24,
                機器選定結果_定格能力_冷房_顕熱 = 25,
                機器選定結果_定格能力_冷房_全熱 = 26,
                機器選定結果_定格能力_暖房_全熱 = 27,
                機器選定結果_定格能力_接続容量比 = 28,
                機器選定結果_補正能力_冷房_顕熱 = 29,
                機器選定結果_補正能力_冷房_全熱 = 30,
                機器選定結果_補正能力_暖房_全熱 = 31,
                機器選定結果_室外機の補正能力配分確認_冷房_顕熱_負荷 = 32,
                機器選定結果_室外機の補正能力配分確認_冷房_顕熱_機器 = 33,
                機器選定結果_室外機の補正能力配分確認_冷房_全熱_負荷 = 34,
                機器選定結果_室外機の補正能力配分確認_冷房_全熱_機器 = 35,
                機器選定結果_室外機の補正能力配分確認_暖房_全熱_負荷 = 36,
                機器選定結果_室外機の補正能力配分確認_暖房_全熱_機器 = 37,
            }
        }

        /// <summary>
        /// 個別の機器選定条件の行のアイテムの基底クラス
        /// </summary>
        public class AcUnitFactorRowItemBase
        {
            /// <summary>
            /// Stores only the project and row kind. Subclasses fill in the model references they
            /// have. Any reference left unset stays null, so the matching getters return null and
            /// the matching setters do nothing.
            /// </summary>
            protected AcUnitFactorRowItemBase(Project project, DataTypes dataType)
            {
                Project = project;
                DataType = dataType;
            }

            /// <summary>
            /// Kept for members that need the project, such as the direct-input height setter and
            /// the indoor row's floor name.
            /// </summary>
            protected Project Project { get; }

            /// <summary>
            /// データ種類
            /// </summary>
            public DataTypes DataType { get; }

            /// <summary>
            /// 空調系統
            /// </summary>
            public AcSystem AcSystem { get; protected set; }

            /// <summary>
            /// 空調系統補正データ
            /// </summary>
            public AcSystemCorrection AcSystemCorrection { get; protected set; }

            /// <summary>
            /// 室外機容量データ
            /// </summary>
            public AcOutdoorUnitCapacity AcOutdoorUnitCapacity { get; protected set; }

            /// <summary>
            /// 室内機容量データ
            /// </summary>
            public AcIndoorUnitCapacity AcIndoorUnitCapacity { get; protected set; }

            /// <summary>
            /// 外気処理機容量データ
            /// </summary>
            public AcOutdoorAirUnitCapacity AcOutdoorAirUnitCapacity { get; protected set; }

            /// <summary>
            /// 室内機合計容量データ
            /// </summary>
            public AcIndoorUnitCapacityTotal AcIndoorUnitCapacityTotal { get; protected set; }

            /// <summary>
            /// アプライアンス
            /// </summary>
            public ApplianceInfo ApplianceInfo { get; protected set; }

            /// <summary>
            /// 機器番号
            /// </summary>
            public virtual string Number => ApplianceInfo?.Number;

            /// <summary>
            /// 台数
            /// </summary>
            public virtual int? UnitCount { get; }

            /// <summary>
            /// 空調ゾーン_階(フロア名称)
            /// </summary>
            public virtual string FloorName { get; }

            /// <summary>
            /// 名前
            /// </summary>
            public virtual string Name { get; }

            /// <summary>
            /// 経年係数
            /// </summary>
            public virtual decimal? OutdoorAgeCoefficient
            {
                // The correction object comes from acSystem.Correction and is shared by the
                // outdoor row and every indoor row of that system, so a value typed on one of
                // those rows shows on the others.
                get { return AcSystemCorrection?.OutdoorAgeCoefficient; }
                set
                {
                    // Outdoor-air and total rows have no correction object, so writes to them are
                    // dropped without error.
                    if (AcSystemCorrection != null)
                    {
                        AcSystemCorrection.OutdoorAgeCoefficient = value;
                    }
                }
            }

            /// <summary>
            /// 能力補償係数
            /// </summary>
            public virtual decimal? OutdoorCapacityCompensationsCoefficient
            {
                // Same shared correction object as the age coefficient, so the two
                // common-coefficient columns always move together across a system's rows.
                get { return AcSystemCorrection?.OutdoorCapacityCompensationsCoefficient; }
                set
                {
                    if (AcSystemCorrection != null)
                    {
                        AcSystemCorrection.OutdoorCapacityCompensationsCoefficient = value;
                    }
                }
            }

            /// <summary>
            /// 室内温度補正係数_冷房
            /// </summary>
            public virtual decimal? IndoorTempFactorCooling
            {
                // Indoor-condition values come from the indoor capacity object, which only indoor
                // rows set. Outdoor, outdoor-air and total rows read null here.
                get { return AcIndoorUnitCapacity?.IndoorTempFactorCooling; }
                set
                {
                    if (AcIndoorUnitCapacity != null)
                    {
                        AcIndoorUnitCapacity.IndoorTempFactorCooling = value;
                    }
                }
            }

            /// <summary>
            /// 室内温度補正係数_暖房
            /// </summary>
            public virtual decimal? IndoorTempFactorHeating
            {
                get { return AcIndoorUnitCapacity?.IndoorTempFactorHeating; }
                set
                {
                    if (AcIndoorUnitCapacity != null)
                    {
                        AcIndoorUnitCapacity.IndoorTempFactorHeating = value;
                    }
                }
            }

            /// <summary>
            /// 着霜暖房補正係数
            /// </summary>
            public virtual decimal? IndoorDefrostFactor
            {
                get { return AcIndoorUnitCapacity?.DefrostFactor; }
                set
                {
                    if (AcIndoorUnitCapacity != null)
                    {
                        AcIndoorUnitCapacity.DefrostFactor = value;
                    }
                }
            }

            /// <summary>
            /// 顕熱比較
            /// </summary>
            public virtual bool IsSHFUse
            {
                // Rows without an indoor capacity report false, so the checkbox binding always
                // gets a bool.
                get { return AcIndoorUnitCapacity?.IsSHFUse ?? false; }
                set
                {
                    if (AcIndoorUnitCapacity != null)
                    {
                        AcIndoorUnitCapacity.IsSHFUse = value;
                    }
                }
            }

            /// <summary>
            /// 顕熱比
            /// </summary>
            public virtual decimal? SHF
            {
                // The SHF value is edited here but locked in IsLocked while IsSHFUse is false.
                get { return AcIndoorUnitCapacity?.SHF; }
                set
                {
                    if (AcIndoorUnitCapacity != null)
                    {
                        AcIndoorUnitCapacity.SHF = value;
                    }
                }
            }

            /// <summary>
            /// 室外機_相当配管長
            /// </summary>
            public virtual decimal? OutdoorPipeLength
            {
                // The pipe length lives on the shared correction object, like the common
                // coefficients.
                get { return AcSystemCorrection?.OutdoorPipeLength; }
                set
                {
                    if (AcSystemCorrection != null)
                    {
                        AcSystemCorrection.OutdoorPipeLength = value;
                    }
                }
            }

            /// <summary>
            /// 室外機_高低差_直接入力
            /// </summary>
            public virtual bool IsOutdoorHeightDifferenceDirectInput
            {
                get { return AcSystemCorrection?.IsOutdoorHeightDifferenceDirectInput ?? false; }
                set
                {
                    if (AcSystemCorrection != null)
                    {
                        AcSystemCorrection.IsOutdoorHeightDifferenceDirectInput = value;
                        // This is the only setter here that recalculates right away. It calls
                        // Calculation on the correction with the project after the new flag is
                        // stored. IsLocked also reads this flag to lock or unlock column 13.
                        AcSystemCorrection.Calculation(Project);
                    }
                }
            }

            /// <summary>
            /// 室外機_高低差
            /// </summary>
            public virtual decimal? OutdoorHeightDifference
            {
                get { return AcSystemCorrection?.OutdoorHeightDifference; }
                set
                {
                    if (AcSystemCorrection != null)
                    {
                        // Stored without an immediate recalculation; the project-wide recompute
                        // happens later through Redraw or RedrawRow.
                        AcSystemCorrection.OutdoorHeightDifference = value;
                    }
                }
            }

            /// <summary>
            /// 配管長高低差補正係数_冷房
            /// </summary>
            public virtual decimal? PipeFactorCooling
            {
                // Outdoor-unit values come from acSystem.AcOutdoorUnitCapacity, which both outdoor
                // and indoor rows of the system hold, so these factors are shared by those rows.
                get { return AcOutdoorUnitCapacity?.PipeFactorCooling; }
                set
                {
                    if (AcOutdoorUnitCapacity != null)
                    {
                        AcOutdoorUnitCapacity.PipeFactorCooling = value;
                    }
                }
            }

            /// <summary>
            /// 配管長高低差補正係数_暖房
            /// </summary>
            public virtual decimal? PipeFactorHeating
            {
                get { return AcOutdoorUnitCapacity?.PipeFactorHeating; }
                set
                {
                    if (AcOutdoorUnitCapacity != null)
                    {
                        AcOutdoorUnitCapacity.PipeFactorHeating = value;
                    }
                }
            }

            /// <summary>
            /// 屋外温度補正係数_冷房
            /// </summary>
            public virtual decimal? OutdoorTempFactorCooling
            {
                get { return AcOutdoorUnitCapacity?.OutdoorTempFactorCooling; }
                set
                {
                    if (AcOutdoorUnitCapacity != null)
                    {
                        AcOutdoorUnitCapacity.OutdoorTempFactorCooling = value;
                    }
                }
            }

            /// <summary>
            /// 屋外温度補正係数_暖房
            /// </summary>
            public virtual decimal? OutdoorTempFactorHeating
            {
                get { return AcOutdoorUnitCapacity?.OutdoorTempFactorHeating; }
                set
                {
                    if (AcOutdoorUnitCapacity != null)
                    {
                        AcOutdoorUnitCapacity.OutdoorTempFactorHeating = value;
                    }
                }
            }

            /// <summary>
            /// 着霜暖房補正係数
            /// </summary>
            public virtual decimal? OutdoorDefrostFactor
            {
                // Reads the outdoor capacity's DefrostFactor. IndoorDefrostFactor reads the
                // same-named member of the indoor capacity, so columns 8 and 18 hold separate
                // values.
                get { return AcOutdoorUnitCapacity?.DefrostFactor; }
                set
                {
                    if (AcOutdoorUnitCapacity != null)
                    {
                        AcOutdoorUnitCapacity.DefrostFactor = value;
                    }
                }
            }

            /// <summary>
            /// 最大負荷_冷房_顕熱
            /// </summary>
            public virtual decimal? MaxLoadCoolingSH { get; }

            /// <summary>
            /// 最大負荷_冷房_全熱
            /// </summary>
            public virtual decimal? MaxLoadCooling { get; }

            /// <summary>
            /// 最大負荷_暖房(全熱)
            /// </summary>
            public virtual decimal? MaxLoadHeating { get; }

            /// <summary>
            /// 必要定格能力_冷房_顕熱
            /// </summary>
            public virtual decimal? RequiredRatedCapacityCoolingSH { get; }

            /// <summary>
            /// 必要定格能力_冷房_全熱
            /// </summary>
            public virtual decimal? RequiredRatedCapacityCooling { get; }

            /// <summary>
            /// 必要定格能力_暖房_全熱
            /// </summary>
            public virtual decimal? RequiredRatedCapacityHeating { get; }

            /// <summary>
            /// 定格能力_冷房_顕熱
            /// </summary>
            public virtual decimal? RatedCapacityCoolingSH { get; }

            /// <summary>
            /// 定格能力_冷房_全熱
            /// </summary>
            public virtual decimal? RatedCapacityCooling { get; }

            /// <summary>
            /// 定格能力_暖房_全熱
            /// </summary>
            public virtual decimal? RatedCapacityHeating { get; }

            /// <summary>
            /// 定格能力_接続容量比
            /// </summary>
            public virtual decimal? OutdoorApplianceCapacityRatio { get; }

            /// <summary>
            /// 補正能力_冷房_顕熱
            /// </summary>
            public virtual decimal? CorrectedCapacityCoolingSH { get; }

            /// <summary>
            /// 補正能力_冷房_全熱
            /// </summary>
            public virtual decimal? CorrectedCapacityCooling { get; }

            /// <summary>
            /// 補正能力_暖房_全熱
            /// </summary>
            public virtual decimal? CorrectedCapacityHeating { get; }

            /// <summary>
            /// 室外機の補正能力配分確認_冷房_顕熱_負荷
            /// </summary>
            public virtual decimal? HeatLoadCoolingSH { get; }

            /// <summary>
            /// 室外機の補正能力配分確認_冷房_顕熱_機器
            /// </summary>
            public virtual decimal? OutdoorUnitDistributedCapacityCoolingSH { get; }

            /// <summary>
            /// 室外機の補正能力配分確認_冷房_全熱_負荷
            /// </summary>
            public virtual decimal? HeatLoadCooling { get; }

            /// <summary>
            /// 室外機の補正能力配分確認_冷房_全熱_機器
            /// </summary>
            public virtual decimal? OutdoorUnitDistributedCapacityCooling { get; }

            /// <summary>
            /// 室外機の補正能力配分確認_暖房_全熱_負荷
            /// </summary>
            public virtual decimal? HeatLoadHeating { get; }

            /// <summary>
            /// 室外機の補正能力配分確認_暖房_全熱_機器
            /// </summary>
            public virtual decimal? OutdoorUnitDistributedCapacityHeating { get; }

            /// <summary>
            /// Row kinds. Every switch in the cell view and in the distributed-capacity check
            /// branches on these four values.
            /// </summary>
            public enum DataTypes
            {
                /// <summary>室外機</summary>
                室外機,

                /// <summary>室内機</summary>
                室内機,

                /// <summary>外気処理機</summary>
                外気処理機,

                /// <summary>室内機合計</summary>
                室内機合計,
            }
        }

        /// <summary>
        /// 個別の機器選定条件グリッドの行のアイテム(室外機).
        /// </summary>
        public class AcUnitFactorOutdoorRowItem : AcUnitFactorRowItemBase
        {
            /// <summary>
            /// Takes the correction, outdoor capacity and indoor total from the system, and the
            /// number from the appliance. It overrides only the identity columns, required, rated
            /// and corrected capacities and the capacity ratio, so its load and distribution
            /// columns read null.
            /// </summary>
            public AcUnitFactorOutdoorRowItem(Project project, DataTypes dataType, AcSystem acSystem, ApplianceInfo applianceInfo)
                : base(project, dataType)
            {
                AcSystem = acSystem;
                AcSystemCorrection = acSystem.Correction;
                AcOutdoorUnitCapacity = acSystem.AcOutdoorUnitCapacity;
                AcIndoorUnitCapacityTotal = acSystem.AcIndoorUnitCapacityTotal;
                ApplianceInfo = applianceInfo;
            }

            /// <inheritdoc />
            public override int? UnitCount
            {
                get
                {
                    // The unit count comes from the system-level outdoor capacity, not from the
                    // appliance.
                    return AcOutdoorUnitCapacity.UnitCount;
                }
            }

            /// <inheritdoc />
            public override string FloorName
            {
                // The floor name is that of the system's outdoor floor, or null when no floor is
                // set.
                get { return AcSystem.OutdoorFloor?.Name; }
            }

            /// <inheritdoc />
            public override string Name
            {
                // Outdoor rows show the system name in the zone-name column.
                get { return AcSystem.Name; }
            }

            /// <inheritdoc />
            public override decimal? RequiredRatedCapacityCooling
            {
                get { return AcOutdoorUnitCapacity?.RequiredRatedCapacityCooling; }
            }

            /// <inheritdoc />
            public override decimal? RequiredRatedCapacityHeating
            {
                get { return AcOutdoorUnitCapacity?.RequiredRatedCapacityHeating; }
            }

            /// <inheritdoc />
            public override decimal? RatedCapacityCooling
            {
                get { return AcOutdoorUnitCapacity?.RatedCapacityCooling; }
            }

            /// <inheritdoc />
            public override decimal? RatedCapacityHeating
            {
                get { return AcOutdoorUnitCapacity?.RatedCapacityHeating; }
            }

            /// <inheritdoc />
            public override decimal? OutdoorApplianceCapacityRatio
            {
                // Taken from the system itself. Only outdoor rows override it, so other row types
                // show nothing in column 28.
                get { return AcSystem?.OutdoorApplianceCapacityRatio; }
            }

            /// <inheritdoc />
            public override decimal? CorrectedCapacityCooling
            {
                get { return AcOutdoorUnitCapacity?.CorrectedCapacityCooling; }
            }

            /// <inheritdoc />
            public override decimal? CorrectedCapacityHeating
            {
                get { return AcOutdoorUnitCapacity?.CorrectedCapacityHeating; }
            }
        }

        /// <summary>
        /// 個別の機器選定条件グリッドの行のアイテム(室内機)
        /// </summary>
        public class AcUnitFactorIndoorRowItem : AcUnitFactorRowItemBase
        {
            /// <summary>
            /// Holds the system's correction and outdoor capacity alongside the zone and the
            /// appliance's own indoor capacity. Its Number override prefixes the appliance number
            /// with one space, so a number A1 shows as " A1" and a missing number as a lone space.
            /// </summary>
            public AcUnitFactorIndoorRowItem(Project project, DataTypes dataType, AcSystem acSystem, AcZone acZone, ZoneApplianceInfo zoneApplianceInfo, bool isFirstZoneApplianceInfo)
                : base(project, dataType)
            {
                AcSystem = acSystem;
                AcSystemCorrection = acSystem.Correction;
                AcOutdoorUnitCapacity = acSystem.AcOutdoorUnitCapacity;
                AcZone = acZone;
                AcIndoorUnitCapacity = zoneApplianceInfo.AcIndoorUnitCapacity;
                ApplianceInfo = zoneApplianceInfo.ApplianceInfo;
                // Read by IsValueVisible, which blanks the floor and zone-name cells when this is
                // false.
                IsFirstZoneApplianceInfo = isFirstZoneApplianceInfo;
            }

            /// <summary>
            /// 空調ゾーン
            /// </summary>
            public AcZone AcZone { get; protected set; }

            /// <summary>
            /// 最初の室内外機情報かどうか
            /// </summary>
            public bool IsFirstZoneApplianceInfo { get; }

            /// <inheritdoc />
            public override string Number => " " + base.Number;

            /// <inheritdoc />
            public override int? UnitCount
            {
                get
                {
                    // The unit count comes from this appliance's indoor capacity.
                    return AcIndoorUnitCapacity.UnitCount;
                }
            }

            /// <inheritdoc />
            public override string FloorName
            {
                get
                {
                    // A row without a zone has no floor name.
                    if (AcZone == null)
                    {
                        return null;
                    }
                    // The floor name is resolved through the project by
                    // AcZone.GetJoinZoneFloorName with the zone's UID, not read from the zone
                    // directly.
                    return AcZone.GetJoinZoneFloorName(Project, AcZone.Uid);
                }
            }

            /// <inheritdoc />
            public override string Name
            {
                // Shows the zone name, or null when the row has no zone.
                get { return AcZone?.Name; }
            }

            /// <inheritdoc />
            public override decimal? MaxLoadCoolingSH
            {
                // The max-load columns and the distributed-capacity load columns read the same
                // HeatLoad members. On indoor rows, column 19 therefore matches 32, 20 matches 34
                // and 21 matches 36.
                get { return AcIndoorUnitCapacity?.HeatLoadCoolingSH; }
            }

            /// <inheritdoc />
            public override decimal? MaxLoadCooling
            {
                get { return AcIndoorUnitCapacity?.HeatLoadCooling; }
            }

            /// <inheritdoc />
            public override decimal? MaxLoadHeating
            {
                get { return AcIndoorUnitCapacity?.HeatLoadHeating; }
            }

            /// <inheritdoc />
            public override decimal? RequiredRatedCapacityCoolingSH
            {
                get { return AcIndoorUnitCapacity?.RequiredRatedCapacityCoolingSH; }
            }

            /// <inheritdoc />
            public override decimal? RequiredRatedCapacityCooling
            {
                get { return AcIndoorUnitCapacity?.RequiredRatedCapacityCooling; }
            }

            /// <inheritdoc />
            public override decimal? RequiredRatedCapacityHeating
            {
                get { return AcIndoorUnitCapacity?.RequiredRatedCapacityHeating; }
            }

            /// <inheritdoc />
            public override decimal? RatedCapacityCoolingSH
            {
                get { return AcIndoorUnitCapacity?.RatedCapacityCoolingSH; }
            }

            /// <inheritdoc />
            public override decimal? RatedCapacityCooling
            {
                get { return AcIndoorUnitCapacity?.RatedCapacityCooling; }
            }

            /// <inheritdoc />
            public override decimal? RatedCapacityHeating
            {
                get { return AcIndoorUnitCapacity?.RatedCapacityHeating; }
            }

            /// <inheritdoc />
            public override decimal? CorrectedCapacityCoolingSH
            {
                get { return AcIndoorUnitCapacity?.CorrectedCapacityCoolingSH; }
            }

            /// <inheritdoc />
            public override decimal? CorrectedCapacityCooling
            {
                get { return AcIndoorUnitCapacity?.CorrectedCapacityCooling; }
            }

            /// <inheritdoc />
            public override decimal? CorrectedCapacityHeating
            {
                get { return AcIndoorUnitCapacity?.CorrectedCapacityHeating; }
            }

            /// <inheritdoc />
            public override decimal? HeatLoadCoolingSH
            {
                // These load values and the distributed capacities below are the pairs compared in
                // IsOutdoorUnitDistributedCapacityCheck for columns 33, 35 and 37.
                get { return AcIndoorUnitCapacity?.HeatLoadCoolingSH; }
            }

            /// <inheritdoc />
            public override decimal? OutdoorUnitDistributedCapacityCoolingSH
            {
                get { return AcIndoorUnitCapacity?.OutdoorUnitDistributedCapacityCoolingSH; }
            }

            /// <inheritdoc />
            public override decimal? HeatLoadCooling
            {
                get { return AcIndoorUnitCapacity?.HeatLoadCooling; }
            }

            /// <inheritdoc />
            public override decimal? OutdoorUnitDistributedCapacityCooling
            {
                get { return AcIndoorUnitCapacity?.OutdoorUnitDistributedCapacityCooling; }
            }

            /// <inheritdoc />
            public override decimal? HeatLoadHeating
            {
                get { return AcIndoorUnitCapacity?.HeatLoadHeating; }
            }

            /// <inheritdoc />
            public override decimal? OutdoorUnitDistributedCapacityHeating
            {
                get { return AcIndoorUnitCapacity?.OutdoorUnitDistributedCapacityHeating; }
            }

        }

        /// <summary>
        /// 個別の機器選定条件グリッドの行のアイテム(外気処理機)
        /// </summary>
        public class AcUnitFactorOutdoorAirUnitRowItem : AcUnitFactorRowItemBase
        {
            /// <summary>
            /// Holds only the outdoor-air capacity. Its Number override prefixes VSystemNumbers
            /// with a space. Correction, outdoor capacity and indoor capacity stay null, which
            /// matches IsLocked and IsValueVisible treating columns 4 to 18 as unusable on these
            /// rows.
            /// </summary>
            public AcUnitFactorOutdoorAirUnitRowItem(Project project, DataTypes dataType, AcOutdoorAirUnitCapacity acOutdoorAirUnitCapacity)
                : base(project, dataType)
            {
                AcOutdoorAirUnitCapacity = acOutdoorAirUnitCapacity;
            }

            /// <inheritdoc />
            public override string Number => " " + AcOutdoorAirUnitCapacity?.VSystemNumbers;

            /// <inheritdoc />
            public override int? UnitCount
            {
                get
                {
                    // Outdoor-air rows have no unit count.
                    return null;
                }
            }

            /// <inheritdoc />
            public override string FloorName
            {
                get
                {
                    // Floor and name come from the capacity's room. Each step tolerates null, so a
                    // missing room or floor yields null.
                    return AcOutdoorAirUnitCapacity?.Room?.Floor?.Name;
                }
            }

            /// <inheritdoc />
            public override string Name
            {
                get { return AcOutdoorAirUnitCapacity?.Room?.Name; }
            }

            /// <inheritdoc />
            public override decimal? MaxLoadCoolingSH
            {
                // Max-load and load columns share HeatLoad members here too; there is no
                // sensible-cooling distribution override, so column 32 stays null.
                get { return AcOutdoorAirUnitCapacity?.HeatLoadCoolingSH; }
            }

            /// <inheritdoc />
            public override decimal? MaxLoadCooling
            {
                get { return AcOutdoorAirUnitCapacity?.HeatLoadCooling; }
            }

            /// <inheritdoc />
            public override decimal? MaxLoadHeating
            {
                get { return AcOutdoorAirUnitCapacity?.HeatLoadHeating; }
            }

            /// <inheritdoc />
            public override decimal? RequiredRatedCapacityCoolingSH
            {
                get { return AcOutdoorAirUnitCapacity?.RequiredRatedCapacityCoolingSH; }
            }

            /// <inheritdoc />
            public override decimal? RequiredRatedCapacityCooling
            {
                get { return AcOutdoorAirUnitCapacity?.RequiredRatedCapacityCooling; }
            }

            /// <inheritdoc />
            public override decimal? RequiredRatedCapacityHeating
            {
                get { return AcOutdoorAirUnitCapacity?.RequiredRatedCapacityHeating; }
            }

            /// <inheritdoc />
            public override decimal? RatedCapacityCooling
            {
                get { return AcOutdoorAirUnitCapacity?.RatedCapacityCooling; }
            }

            /// <inheritdoc />
            public override decimal? RatedCapacityHeating
            {
                get { return AcOutdoorAirUnitCapacity?.RatedCapacityHeating; }
            }

            /// <inheritdoc />
            public override decimal? CorrectedCapacityCooling
            {
                get { return AcOutdoorAirUnitCapacity?.CorrectedCapacityCooling; }
            }

            /// <inheritdoc />
            public override decimal? CorrectedCapacityHeating
            {
                get { return AcOutdoorAirUnitCapacity?.CorrectedCapacityHeating; }
            }

            /// <inheritdoc />
            public override decimal? HeatLoadCooling
            {
                get { return AcOutdoorAirUnitCapacity?.HeatLoadCooling; }
            }

            /// <inheritdoc />
            public override decimal? OutdoorUnitDistributedCapacityCooling
            {
                get { return AcOutdoorAirUnitCapacity?.OutdoorUnitDistributedCapacityCooling; }
            }

            /// <inheritdoc />
            public override decimal? HeatLoadHeating
            {
                get { return AcOutdoorAirUnitCapacity?.HeatLoadHeating; }
            }

            /// <inheritdoc />
            public override decimal? OutdoorUnitDistributedCapacityHeating
            {
                get { return AcOutdoorAirUnitCapacity?.OutdoorUnitDistributedCapacityHeating; }
            }

        }

        /// <summary>
        /// 個別の機器選定条件グリッドの行のアイテム(室内機合計)
        /// </summary>
        public class AcUnitFactorIndoorTotalRowItem : AcUnitFactorRowItemBase
        {
            /// <summary>
            /// Holds only the system's indoor total. Number is the fixed text " 室内機合計". Only the
            /// four rated and corrected totals are overridden, so every other column reads null,
            /// and IsLocked locks the whole row.
            /// </summary>
            public AcUnitFactorIndoorTotalRowItem(Project project, DataTypes dataType, AcIndoorUnitCapacityTotal acIndoorUnitCapacityTotal)
                : base(project, dataType)
            {
                AcIndoorUnitCapacityTotal = acIndoorUnitCapacityTotal;
            }

            /// <inheritdoc />
            public override string Number => " 室内機合計";

            /// <inheritdoc />
            public override decimal? RatedCapacityCooling
            {
                // The rated columns show the RatedCapacityTotal members of the indoor total
                // object.
                get { return AcIndoorUnitCapacityTotal?.RatedCapacityTotalCooling; }
            }

            /// <inheritdoc />
            public override decimal? RatedCapacityHeating
            {
                get { return AcIndoorUnitCapacityTotal?.RatedCapacityTotalHeating; }
            }

            /// <inheritdoc />
            public override decimal? CorrectedCapacityCooling
            {
                // The corrected columns show the CorrectedCapacityTotal members of the same
                // object.
                get { return AcIndoorUnitCapacityTotal?.CorrectedCapacityTotalCooling; }
            }

            /// <inheritdoc />
            public override decimal? CorrectedCapacityHeating
            {
                get { return AcIndoorUnitCapacityTotal?.CorrectedCapacityTotalHeating; }
            }


        }

        /// <summary>
        /// 個別の機器選定条件の表示セル制御クラス
        /// </summary>
        public class AcUnitFactorGridCellView : ICellView
        {
            public AcUnitFactorGridCellView(AcUnitFactorsGrid viewModelGrid)
            {
                // Rows are read back through the grid, so lock and visibility decisions follow the
                // row type at each index.
                this.viewModelGrid = viewModelGrid;
            }

            private readonly AcUnitFactorsGrid viewModelGrid;

            /// <summary>
            /// IsLockedプロパティがnullでない場合に
            ///　そのコントロールの設定を上書きします。
            /// 勝手にtrue,false が書き込まれるため、色は個々で設定しています。
            /// (SpreadJSのv9.1.1から初回back追加時、値が上から下に流れなくなるバグ対応)
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool? IsLocked(int row, int col)
            {
                var rowItem = viewModelGrid.GetRowItem(row);
                if (rowItem == null)
                {
                    // A missing row leaves the control's own lock setting in place.
                    return null;
                }

                // Returns true to force a lock and null to leave the default. No branch returns
                // false, so this method never unlocks a cell.
                switch (rowItem.DataType)
                {
                    case AcUnitFactorRowItemBase.DataTypes.室外機:
                        {
                            // 室内機条件
                            if (((int)AcUnitFactorCols.室内機条件_室内温度補正係数_冷房 <= col)
                                && (col <= ((int)AcUnitFactorCols.室内機条件_顕熱能力選定_顕熱比)))
                            {
                                // Outdoor rows lock the indoor-condition columns 6 to 10.
                                return true;
                            }

                            // 室外機条件
                            // 室外機条件_高低差_直接入力
                            if (((int)AcUnitFactorCols.室外機条件_高低差 == col) && (rowItem.IsOutdoorHeightDifferenceDirectInput) == false)
                            {
                                // Column 13 stays locked on outdoor rows until the direct-input
                                // checkbox in column 12 is ticked. Ticking it also runs the
                                // correction calculation in the row's setter.
                                return true;
                            }

                            break;
                        }
                    case AcUnitFactorRowItemBase.DataTypes.室内機:
                        {
                            // 共通係数
                            if (((int)AcUnitFactorCols.共通係数_経年係数 <= col)
                                && (col <= ((int)AcUnitFactorCols.共通係数_能力補償係数)))
                            {
                                // Indoor rows lock the common coefficients 4 and 5, which sit on
                                // the system correction shared with the outdoor row.
                                return true;
                            }

                            // 室外機条件
                            if (((int)AcUnitFactorCols.室外機条件_相当配管長 <= col)
                                && (col <= ((int)AcUnitFactorCols.室外機条件_着霜暖房補正係数)))
                            {
                                // Indoor rows also lock the outdoor conditions, columns 11 to 18.
                                return true;
                            }

                            if (((int)AcUnitFactorCols.室内機条件_顕熱能力選定_顕熱比 == col)
                                && (rowItem.IsSHFUse == false))
                            {
                                // The SHF value in column 10 is locked while the comparison flag
                                // in column 9 is off. Example: with IsSHFUse false, IsLocked(row,
                                // 10) returns true; after it is ticked, it returns null.
                                return true;
                            }
                            break;
                        }
                    case AcUnitFactorRowItemBase.DataTypes.外気処理機:
                        {
                            // 共通係数
                            // 室内機条件
                            // 室外機条件
                            if (((int)AcUnitFactorCols.共通係数_経年係数 <= col)
                                && (col <= ((int)AcUnitFactorCols.室外機条件_着霜暖房補正係数)))
                            {
                                // Outdoor-air rows lock every coefficient and condition column
                                // from 4 to 18, leaving the identity and result columns at their
                                // default.
                                return true;
                            }
                            break;
                        }
                    // Total rows lock every column, whatever the index.
                    case AcUnitFactorRowItemBase.DataTypes.室内機合計:
                        {
                            // 使用しない列は選択不可
                            return true;
                        }
                }

                // Columns not matched above fall through to null.
                return null;
            }

            /// <summary>
            /// 値入力可能かどうか
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool IsValueVisible(int row, int col)
            {
                var rowItem = viewModelGrid.GetRowItem(row);
                if (rowItem == null)
                {
                    // A missing row hides the cell.
                    return false;
                }

                switch (rowItem.DataType)
                {
                    case AcUnitFactorRowItemBase.DataTypes.室外機:
                        {
                            if ((int)AcUnitFactorCols.室内機条件_顕熱能力選定_顕熱比較 == col)
                            {
                                // Outdoor rows hide the SHF comparison checkbox.
                                return false;
                            }

                            if ((int)AcUnitFactorCols.機器選定結果_定格能力_接続容量比 == col &&
                                ApplianceGroup.IsPackageType(rowItem.ApplianceInfo.SelectionInfo.Group.EqCategoryCode))
                            {
                                // Package-type outdoor units hide the capacity ratio. The row
                                // builder uses the same test to omit their indoor total row.
                                return false;
                            }
                            break;
                        }
                    case AcUnitFactorRowItemBase.DataTypes.室内機:
                        {
                            // 室外機条件 相当配管長〜着霜暖房補正係数
                            if ((int)AcUnitFactorCols.室外機条件_相当配管長 <= col
                                && col <= ((int)AcUnitFactorCols.室外機条件_着霜暖房補正係数))
                            {
                                // Indoor rows hide the outdoor conditions, columns 11 to 18.
                                return false;
                            }

                            // 空調ゾーン_階 床名, 空調ゾーン_名称
                            var appItem = rowItem as AcUnitFactorIndoorRowItem;
                            // For the second and later appliances of a zone, the floor and
                            // zone-name columns 2 and 3 are hidden, so each zone is named once.
                            // Example: with appliances A and B in one zone, A shows floor and
                            // name, and B shows neither.
                            if (appItem.IsFirstZoneApplianceInfo == false
                                && ((int)AcUnitFactorCols.空調ゾーン_階 <= col
                                    && col <= ((int)AcUnitFactorCols.空調ゾーン_名称)))
                            {
                                return false;
                            }
                            break;
                        }
                    case AcUnitFactorRowItemBase.DataTypes.外気処理機:
                        {
                            // 室内機条件 室内温度補正係数_冷房〜着霜暖房補正係数
                            // 室外機条件 相当配管長〜着霜暖房補正係数
                            if ((int)AcUnitFactorCols.共通係数_経年係数 <= col
                                && col <= ((int)AcUnitFactorCols.室外機条件_着霜暖房補正係数))
                            {
                                // Outdoor-air rows hide columns 4 to 18, the same span IsLocked
                                // locks for them.
                                return false;
                            }

                            break;
                        }
                    case AcUnitFactorRowItemBase.DataTypes.室内機合計:
                        {
                            // 室内機条件_顕熱能力選定_顕熱比較
                            // 室外機条件_高低差_直接入力
                            if ((int)AcUnitFactorCols.室内機条件_顕熱能力選定_顕熱比較 == col
                                || (int)AcUnitFactorCols.室外機条件_高低差_直接入力 == col)
                            {
                                // Total rows hide only the checkbox columns 9 and 12. Their other
                                // cells show, but they read null except for the four overridden
                                // totals.
                                return false;
                            }
                            break;
                        }
                }

                // Any cell not listed for its row type shows its value.
                return true;
            }
        }

        /// <summary>
        /// 個別の機器選定条件グリッドの列制御クラス
        /// </summary>
        public class AcUnitFactorGridColumnVisibilty : IColumnVisibility
        {
            public AcUnitFactorGridColumnVisibilty(AcUnitFactorViewModel vm)
            {
                // Flags are read live from the view model, so toggling one changes the answer
                // without rebuilding this helper.
                this.vm = vm;
            }

            private readonly AcUnitFactorViewModel vm;

            /// <summary>
            /// 列表示状態取得
            /// </summary>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool IsVisible(int col)
            {
                // 機器、空調ゾーンは常に表示
                if ((int)AcUnitFactorCols.機器番号 <= col && col <= ((int)AcUnitFactorCols.空調ゾーン_名称))
                {
                    // Identity columns 0 to 3 are always shown; MoveCursor relies on this to find
                    // a visible column.
                    return true;
                }

                // 共通係数
                if (vm.IsCommonCoefficient
                    && ((int)AcUnitFactorCols.共通係数_経年係数 <= col)
                    && (col <= ((int)AcUnitFactorCols.共通係数_能力補償係数)))
                {
                    // Columns 4 and 5 depend only on IsCommonCoefficient.
                    return true;
                }

                // 室内機条件
                if (vm.IsIndoorUnitCondition
                    && ((int)AcUnitFactorCols.室内機条件_室内温度補正係数_冷房 <= col)
                    && (col <= ((int)AcUnitFactorCols.室内機条件_顕熱能力選定_顕熱比)))
                {
                    // Columns 6 to 10 depend only on IsIndoorUnitCondition.
                    return true;
                }

                // 室外機条件
                if (vm.IsOutdoorUnitCondition
                    && ((int)AcUnitFactorCols.室外機条件_相当配管長 <= col)
                    && (col <= ((int)AcUnitFactorCols.室外機条件_着霜暖房補正係数)))
                {
                    // Columns 11 to 18 depend only on IsOutdoorUnitCondition.
                    return true;
                }

                // 機器選定結果
                if (vm.IsEquipmentSelectionResult
                    && ((int)AcUnitFactorCols.機器選定結果_最大負荷_冷房_顕熱 <= col)
                    && (col <= ((int)AcUnitFactorCols.機器選定結果_室外機の補正能力配分確認_暖房_全熱_機器)))
                {
                    // Columns 19 to 37 depend only on IsEquipmentSelectionResult.
                    return true;
                }

                // Negative indexes, anything past 37, and columns whose group is switched off
                // report hidden.
                return false;
            }
        }
        #endregion //inner class
    }
}
