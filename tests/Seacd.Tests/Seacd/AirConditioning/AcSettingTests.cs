using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Xunit;

namespace Seacd.Tests.Seacd.AirConditioning
{
    /// <summary>
    /// The air-conditioning setting dialogs of the ribbon (ViewCommands.AcUnitFactor, EqTypeBulkChange,
    /// AccessoryBulkSetting): their view models as the commands open them, edited as their grids edit
    /// them, and closed with OK or Cancel as the command bodies then go on, on the package system of
    /// AcProject (PO-140 with two PI-80 under the building-design criterion).
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class AcSettingTests
    {
        [Fact]
        public void UnitFactors_ReselectWithTheEditedFactorAndCancelPutsTheSelectionBack()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                // Offered under the maker correction factor criterion only.
                Assert.False(ViewCommands.AcUnitFactor.CanExecute(null));
                var record = project.DoRecordServer.BeginRecord("建物概要: 編集");
                project.BuildingInfo.AcUnitSelectionCriteria = ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準;
                BuildingInfoViewModel.SetIsApplianceSelection(project);
                project.Update();
                project.DoRecordServer.EndRecord(record);
                Assert.True(ViewCommands.AcUnitFactor.CanExecute(null));
                // The maker criterion sizes the outdoor unit by its required rated capacity: 4.97 / 3.31 kW, PO-56.
                Assert.Equal(new object[] { "PO-56", "PI-56", 1m }, new object[] { ac.Outdoor.Spec.Key, ac.Indoor.Spec.Key, ac.Indoor.Count });

                // Rows: the outdoor unit, then its zone's indoor unit (no total row for a package system).
                var vm = new AcUnitFactorViewModel(project);
                var rows = vm.AcUnitFactorGrid.RowItems;
                Assert.Equal(new[] { "室外機", "室内機" }, rows.Select(row => row.DataType.ToString()));
                var outdoor = rows[0];
                Assert.Equal(new decimal?[] { 1.05m, 4.97m, 3.31m }, new[] { outdoor.OutdoorAgeCoefficient, outdoor.RequiredRatedCapacityCooling, outdoor.RequiredRatedCapacityHeating });

                // The ageing factor typed in the grid: the grid recalculates, the need grows past PO-80's 8.0 kW.
                record = project.DoRecordServer.BeginRecord("メーカー補正値設定: 設定");
                outdoor.OutdoorAgeCoefficient = 2.0m;
                vm.AcUnitFactorGrid.Redraw();
                Assert.Equal(new decimal?[] { 9.45m, 6.3m }, new[] { outdoor.RequiredRatedCapacityCooling, outdoor.RequiredRatedCapacityHeating });
                Assert.Equal(new object[] { "PO-140", "PI-80", 2m }, new object[] { ac.Outdoor.Spec.Key, ac.Indoor.Spec.Key, ac.Indoor.Count });

                // Cancel: the record is rolled back and the project recalculated.
                project.DoRecordServer.CancelRecord(record, true);
                vm.ReCalcExecute();
                Assert.Equal(1.05m, ac.Sys.Correction.OutdoorAgeCoefficient);
                Assert.Equal(new object[] { "PO-56", "PI-56", 1m }, new object[] { ac.Outdoor.Spec.Key, ac.Indoor.Spec.Key, ac.Indoor.Count });

                // OK: kept, one undo step.
                vm = new AcUnitFactorViewModel(project);
                record = project.DoRecordServer.BeginRecord("メーカー補正値設定: 設定");
                vm.AcUnitFactorGrid.RowItems[0].OutdoorAgeCoefficient = 2.0m;
                vm.AcUnitFactorGrid.Redraw();
                bool ok = false;
                vm.EnterCloseViewHandler = () => ok = true;
                vm.OkCommand.Execute(null);
                Assert.True(ok);
                BuildingInfoViewModel.SetIsApplianceSelection(project);
                project.Update();
                project.DoRecordServer.EndRecord(record);
                Assert.Equal(new object[] { 2.0m, "PO-140" }, new object[] { ac.Sys.Correction.OutdoorAgeCoefficient, ac.Outdoor.Spec.Key });
                EditCommands.Undo.Execute(null);
                Assert.Equal(new object[] { 1.05m, "PO-56" }, new object[] { ac.Sys.Correction.OutdoorAgeCoefficient, ac.Outdoor.Spec.Key });
            }
        }

        [Fact]
        public void TypeBulkChange_AppliesTheChosenSeriesToTheSystemAfterTheUsersYes()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                Assert.True(ViewCommands.EqTypeBulkChange.CanExecute(null));
                var vm = new EqTypeBulkChangeViewModel(project, MasterData.Current.EqData);
                var grid = vm.EqTypeBulkChangeViewModelGrid;
                Assert.Equal(new[] { "AC-1", "  AC-1-1" }, grid.RowItems.Select(row => row.MachineNumber));
                var outdoorRow = grid.RowItems[0];
                Assert.False(vm.OkCommand.CanExecute(null));

                // The maker chosen in the outdoor row fills type, catalogue and series down the row,
                // then the indoor row's series (as the grid's cell-changed handler goes on).
                outdoorRow.NewMakerTitle = outdoorRow.ApplianceMakerComboBox.List[1].Name;
                Assert.Equal("変更なし", outdoorRow.ApplianceMakerComboBox.List[0].Name);
                Assert.Same(ac.Catalog.Maker, outdoorRow.ApplianceMakerComboBox.List[1].ApplianceMaker);
                Assert.Equal("PAC-OUT", outdoorRow.SeriesComboBox.SelectedItem.Value.Group.Key);
                grid.SetIndoorRowItem(0);
                grid.SetPackageOutdoorApplianceSpec(1);
                grid.SetIsApplianceSelection(0);
                var indoorRow = grid.RowItems[1];
                Assert.Equal("PAC-IN", indoorRow.SeriesComboBox.SelectedItem.Value.Group.Key);
                // The indoor row gives the outdoor row the model that matches its capacity: the same PO-140, so no reselection.
                Assert.Equal("PO-140", outdoorRow.NewApplianceSpec.Key);
                Assert.False(outdoorRow.IsApplianceSelection);
                Assert.True(vm.OkCommand.CanExecute(null));

                var answer = MessageBoxResult.No;
                string asked = null;
                vm.Messenger.ShowMessage += (sender, e) => { asked = e.Message.MessageText; e.Result = answer; };
                bool ok = false;
                vm.EnterCloseViewHandler = () => ok = true;
                var oldSpec = ac.Outdoor.Spec;
                vm.OkCommand.Execute(null);
                Assert.Equal("変更した内容で機器種類を一括変更します。", asked);
                Assert.False(ok);
                Assert.Same(oldSpec, ac.Outdoor.Spec);

                answer = MessageBoxResult.Yes;
                vm.OkCommand.Execute(null);
                Assert.True(ok);
                Assert.NotSame(oldSpec, ac.Outdoor.Spec);
                Assert.Equal(new object[] { "PO-140", "PI-80", 2m }, new object[] { ac.Outdoor.Spec.Key, ac.Indoor.Spec.Key, ac.Indoor.Count });
                EditCommands.Undo.Execute(null);
                Assert.Same(oldSpec, ac.Outdoor.Spec);
            }
        }

        [Fact]
        public void TypeBulkCopy_IsOfferedForSystemsOfTheSameSeriesAndIndoorUnits()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                // A second system for a store room, with its indoor unit: PO-45 with one PI-45 for 1.5 kW.
                ac.CreateSystem();
                ac.AddRoom(project.FloorContainer.Items[0], "倉庫", 10m);
                ac.WithRoomsAndIndoorUnit(project.RoomContainer.Items.Last());
                Assert.Equal(new[] { "PI-45", "PI-80", "PO-140", "PO-45" }, project.ApplianceContainer.AppInfos.Select(info => info.Spec.Key).OrderBy(key => key));

                var vm = new EqTypeBulkChangeViewModel(project, MasterData.Current.EqData);
                var grid = vm.EqTypeBulkChangeViewModelGrid;
                Assert.Equal(new[] { "AC-1", "  AC-1-1", "AC-2", "  AC-2-1" }, grid.RowItems.Select(row => row.MachineNumber));
                // Nothing chosen yet: nothing to copy.
                Assert.False(grid.CopyToOtherSystemCanExecute(0));

                var source = grid.RowItems[0];
                source.NewMakerTitle = source.ApplianceMakerComboBox.List[1].Name;
                grid.SetIndoorRowItem(0);
                // From the outdoor row or its indoor row: to the other system, whose series and indoor groups match.
                Assert.True(grid.CopyToOtherSystemCanExecute(0));
                Assert.True(grid.CopyToOtherSystemCanExecute(1));
                // The other system has chosen nothing: it is no source.
                Assert.False(grid.CopyToOtherSystemCanExecute(2));

                // The copy dialog's summary of what goes to how many systems.
                var copy = new EqTypeBulkCopyViewModel(source, new List<EqTypeBulkChangeViewModel.EqTypeBulkChangeItem> { grid.RowItems[1] }, 1);
                Assert.Equal("↓ (系統数: 1)", copy.CopyString);
                Assert.Equal(copy.CurrentString, copy.NewString);
                Assert.StartsWith("メーカー: " + source.ApplianceInfo.SelectionInfo.MakerTitle + "\n機器種類: パッケージエアコン\nカタログ年月: 2024年4月\n室外機: ", copy.NewString);
            }
        }

        [Fact]
        public void AccessoryBulkSetting_WritesEachRowsAccessoriesToItsUnitsInOneUndoStep()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                Assert.True(ViewCommands.AccessoryBulkSetting.CanExecute(null));
                // The outdoor unit has a vibration isolation of its own; the indoor unit one given by hand.
                ac.Indoor.Spec.SetValue(ApplianceSpecItemKeys.VIBR_RESISTANCE, "防振ゴム");

                var vm = AcProject.Create("AccessoryBulkSettingViewModel", project);
                var rows = ((IEnumerable)AcProject.Get(AcProject.Get(vm, "AcAccessoryBulkSettingGrid"), "RowItems")).Cast<object>().ToList();
                Assert.Equal(new[] { "室外機", "室内機" }, rows.Select(row => (string)AcProject.Get(row, "Classification")));
                var indoorRow = rows[1];
                Assert.Equal("防振ゴム", AcProject.Get(indoorRow, "VibrationIsolation"));

                AcProject.Set(indoorRow, "IsDrainUp", true);
                AcProject.Set(indoorRow, "Filter", "高性能フィルター");
                AcProject.Set(indoorRow, "VibrationIsolation", null);
                AcProject.Set(rows[0], "VibrationIsolation", "防振架台");
                bool ok = false;
                AcProject.Set(vm, "EnterCloseViewHandler", (System.Action)(() => ok = true));
                ((ICommand)AcProject.Get(vm, "OkCommand")).Execute(null);
                Assert.True(ok);

                Assert.Equal(true, ac.Indoor.Spec.GetBoolValue(ApplianceSpecItemKeys.DRAIN_UP));
                Assert.Equal("高性能フィルター", ac.Indoor.Spec.GetStringValue(ApplianceSpecItemKeys.ACCESSORIES_FILTER));
                Assert.Null(ac.Indoor.Spec.GetStringValue(ApplianceSpecItemKeys.VIBR_RESISTANCE));
                Assert.Equal("防振架台", ac.Outdoor.Spec.GetStringValue(ApplianceSpecItemKeys.VIBR_RESISTANCE));
                Assert.Null(ac.Outdoor.Spec.GetStringValue(ApplianceSpecItemKeys.ACCESSORIES_FILTER));

                EditCommands.Undo.Execute(null);
                Assert.Null(ac.Indoor.Spec.GetStringValue(ApplianceSpecItemKeys.ACCESSORIES_FILTER));
                Assert.Equal("防振ゴム", ac.Indoor.Spec.GetStringValue(ApplianceSpecItemKeys.VIBR_RESISTANCE));
            }
        }
    }
}
