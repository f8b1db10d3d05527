/*
 * Drives the appliance panes of the air-conditioning selection screen on a project that AcProject
 * builds with one package system. Each test disposes its project through a using block and builds
 * a fresh grid or list view model over it. It then acts as the view does: set the active and
 * selected rows, check the matching Can method, run the action and record it as one operation.
 * After the project or grid is updated, results are checked on the grid rows and on the project's
 * ApplianceContainer and AcContainer. The list view model is reached only by name, through
 * AcProject.Create, Get and Set. Sharing the project collection keeps these tests from running in
 * parallel with others that use it.
 */
using System.Collections.Generic;
using System.Linq;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using Xunit;
using DataTypes = Belnedex.Seacd.ViewModel.AcSelectionApplianceGridViewModel.AcSelectionAppliance.DataTypes;

namespace Seacd.Tests.Seacd.AirConditioning
{
    /// <summary>
    /// The appliance panes of the air-conditioning selection screen: the grid (EditCommands.AddZoneAppliance
    /// and DeleteZoneAppliance, bound by AcSelectionView to the grid view, which records
    /// AcSelectionApplianceGrid.AddZoneAppliance / RemoveZoneAppliance as one grid operation each; its cells, as SetItemValue) and the
    /// list of indoor unit groups that can be dragged onto a zone (AcSelectionApplianceListViewModel); the grid's
    /// search and replace, as AcSelectionView's search-and-replace dialog buttons call it.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class AcApplianceGridTests
    {
        [Fact]
        public void ZoneAppliance_IsAddedByHandOnTheSelectedRowAndOnlySuchOneIsDeleted()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                var grid = new AcSelectionApplianceGridViewModel().AcApplianceGrid;
                var types = grid.RowItems.Select(row => row.DataType).ToList();
                // The package system: its outdoor unit, the office zone's indoor unit, the meeting room's zone without one.
                Assert.Equal(new List<DataTypes> { DataTypes.室外機, DataTypes.室内機, DataTypes.ゾーン }, types);
                // Both ActiveRow and SelectedRows are set because adding reads the active row and
                // the Can checks read the selection.
                int indoor = types.IndexOf(DataTypes.室内機);
                grid.ActiveRow = indoor;
                grid.SelectedRows = new List<int> { indoor };
                Assert.True(grid.CanAddZoneAppliance());
                // The indoor unit came from selection, so it cannot be removed here, while adding
                // beside it is allowed.
                Assert.False(grid.CanRemoveZoneAppliance());

                var operation = new RecordGridOperation();
                operation.StartRecord("空調機器選定: 機器追加");
                // StopRecord takes the result of AddZoneAppliance, so the add becomes one undoable
                // grid operation.
                operation.StopRecord(grid.AddZoneAppliance());
                // Rows are rebuilt here so that the added appliance has a row when its index is
                // looked up below.
                grid.Update();
                var zoneApp = project.ApplianceContainer.ZoneApps[project.AcContainer.Rooms[ac.Office.Uid].ZoneUid];
                // The zone now holds the original indoor unit and the added one, which is second.
                Assert.Equal(2, zoneApp.Infos.Count);
                var added = zoneApp.Infos[1].ApplianceInfo;
                Assert.Equal(EqDataConstants.VAcTypes.VRF, added.AddedApplianceType);
                int addedRow = grid.RowItems.IndexOf(grid.RowItems.Single(row => row.ApplianceInfo == added));
                // After adding, the cursor moves to the new row's 機器番号 cell so its number can be
                // typed at once.
                Assert.Equal(new[] { addedRow, (int)AcSelectionApplianceGridViewModel.AcSelectionApplianceGrid.AcSelectionAppCols.機器番号 }, new[] { grid.ActiveRow, grid.ActiveColumn });
                Assert.Equal(DataTypes.手入力機器, grid.RowItems[addedRow].DataType);

                // Removal is refused when the selection mixes a hand-entered row with the selected
                // indoor unit.
                grid.SelectedRows = new List<int> { addedRow, indoor };
                Assert.False(grid.CanRemoveZoneAppliance());
                grid.SelectedRows = new List<int> { addedRow };
                Assert.True(grid.CanRemoveZoneAppliance());
                operation.StartRecord("空調機器選定: 機器削除");
                operation.StopRecord(grid.RemoveZoneAppliance());
                Assert.Single(zoneApp.Infos);
                Assert.DoesNotContain(added, project.ApplianceContainer.AppInfos);
                // Only the original outdoor and indoor specs remain; ordering by key makes the
                // check independent of list order.
                Assert.Equal(new[] { "PI-80", "PO-140" }, project.ApplianceContainer.AppInfos.Select(info => info.Spec.Key).OrderBy(key => key));
            }
        }
    
        [Fact]
        public void ApplianceList_OffersTheIndoorGroupsOfTheSystemsSeriesUntilThePackageHasItsIndoorUnit()
        {
            using (var ac = new AcProject())
            {
                ac.CreateSystem();
                // Reads ApplianceTreeNodes by name and copies it into a list, so each call sees
                // the current nodes.
                IList<object> Nodes(object list) => ((System.Collections.IEnumerable)AcProject.Get(list, "ApplianceTreeNodes")).Cast<object>().ToList();
                var vm = AcProject.Create("AcSelectionApplianceListViewModel");
                // The new system has no units yet, so exactly one node is offered: the PAC-IN
                // indoor group of its series.
                var node = (ApplianceInfoTreeNode)Assert.Single(Nodes(vm));
                Assert.Equal("PAC-IN", node.SelectionInfo.Group.Key);
                Assert.Equal(true, AcProject.Get(vm, "CanAddIndoorAppliance"));

                // A model number that no model has: nothing is found, the search area stays and the
                // number goes into the history; clearing shows the list again.
                AcProject.Set(vm, "ModelNumber", "ZZ-9");
                ((System.Windows.Input.ICommand)AcProject.Get(vm, "SearchModelNumberCommand")).Execute(null);
                Assert.Empty(Nodes(vm));
                Assert.Equal(new object[] { true, true }, new[] { AcProject.Get(vm, "IsNotFoundMachine"), AcProject.Get(vm, "IsVisibleSearchArea") });
                Assert.Equal(new[] { "ZZ-9" }, (IEnumerable<string>)AcProject.Get(vm, "ModelNumberSearchHistories"));
                ((System.Windows.Input.ICommand)AcProject.Get(vm, "ClearModelNumberCommand")).Execute(null);
                // Clearing the search restores the single PAC-IN node.
                Assert.Single(Nodes(vm));

                // A package system takes one indoor unit.
                ac.WithRoomsAndIndoorUnit();
                // A freshly built list view model reads the package state after its indoor unit is
                // added.
                Assert.Equal(false, AcProject.Get(AcProject.Create("AcSelectionApplianceListViewModel"), "CanAddIndoorAppliance"));
            }
        }
    
        [Fact]
        public void SelectionTarget_SetOnThePackageOutdoorRowGoesToItsIndoorUnitAndReselects()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                // The units changed by hand to PO-56 with one PI-56 (the appliance change dialog's OK).
                ac.ChangeOutdoorByHand(1);
                // The hand change leaves PO-56 with the indoor target set to 手動.
                Assert.Equal(new object[] { "PO-56", ModelConstants.AutoSelectionTargets.手動 }, new object[] { ac.Outdoor.Spec.Key, ac.Indoor.AutoSelectionTarget });

                var grid = new AcSelectionApplianceGridViewModel().AcApplianceGrid;
                const int col = (int)AcSelectionApplianceGridViewModel.AcSelectionApplianceGrid.AcSelectionAppCols.選定対象;
                int outdoorRow = grid.RowItems.IndexOf(grid.RowItems.Single(row => row.DataType == DataTypes.室外機));
                // A package offers by hand or by capacity with one unit; another target is not taken.
                Assert.Equal(new[] { ModelConstants.AutoSelectionTargets.手動, ModelConstants.AutoSelectionTargets.能力_1台固定 }, grid.RowItems[outdoorRow].AutoSelectionTargets);
                // 最小台数 is not one of the offered targets, so setting it changes nothing.
                grid.SetItemValue(outdoorRow, col, ModelConstants.AutoSelectionTargets.最小台数.DisplayName());
                Assert.Equal(ModelConstants.AutoSelectionTargets.手動, ac.Outdoor.AutoSelectionTarget);

                var operation = new RecordGridOperation();
                operation.StartRecord("空調機器選定: セル編集");
                // The set result goes to StopRecord only after project.Update, so the target
                // change and the reselection are recorded together.
                bool set = grid.SetItemValue(outdoorRow, col, ModelConstants.AutoSelectionTargets.能力_1台固定.DisplayName());
                project.Update();
                operation.StopRecord(set);
                Assert.Equal(new[] { ModelConstants.AutoSelectionTargets.能力_1台固定, ModelConstants.AutoSelectionTargets.能力_1台固定 },
                    new[] { ac.Outdoor.AutoSelectionTarget, ac.Indoor.AutoSelectionTarget });
                // Reselecting by capacity with one outdoor unit gives PO-140 with two PI-80 units,
                // a count held as a decimal.
                Assert.Equal(new object[] { "PO-140", "PI-80", 2m }, new object[] { ac.Outdoor.Spec.Key, ac.Indoor.Spec.Key, ac.Indoor.Count });
            }
        }

        [Fact]
        public void SearchAndReplace_ActOnTheNamesThe品名ColumnShows()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var vm = new AcSelectionApplianceGridViewModel();
                var grid = vm.AcApplianceGrid;
                string message = null;
                // Captures the text of the last message shown, so the not-found message can be
                // checked at the end.
                vm.Messenger.ShowMessage += (sender, e) => message = e.Message.MessageText;
                const int nameCol = (int)AcSelectionApplianceGridViewModel.AcSelectionApplianceGrid.AcSelectionAppCols.品名;
                int outdoorRow = grid.RowItems.IndexOf(grid.RowItems.Single(row => row.DataType == DataTypes.室外機));
                int indoorRow = grid.RowItems.IndexOf(grid.RowItems.Single(row => row.DataType == DataTypes.室内機));
                // Model is the 品名 text that search and replace act on.
                string outdoorName = grid.RowItems[outdoorRow].Model;
                Assert.Contains("室外機", outdoorName);

                // 次を検索 from the top-left cell moves to the outdoor unit's 品名 cell.
                grid.ActiveRow = 0;
                grid.ActiveColumn = 0;
                Assert.True(grid.SearchNext("室外機", false));
                Assert.Equal(new[] { outdoorRow, nameCol }, new[] { grid.ActiveRow, grid.ActiveColumn });

                // 置換 on the indoor unit's 品名 cell, then すべて置換 as the view runs it: the count, then the replace.
                grid.ActiveRow = indoorRow;
                // Replace acts on the active cell, and ActiveColumn is still the 品名 column left by
                // the search.
                Assert.True(grid.Replace("室内機", "屋内ユニット", false));
                Assert.EndsWith("屋内ユニット", ac.Indoor.Spec.GetStringValue(ApplianceSpecItemKeys.Name));
                // The count is taken before ReplaceAll, as the view does; only the outdoor unit's
                // name matches.
                int count = grid.GetReplacementCount("室外機", false);
                Assert.Equal(1, count);
                // The replace and the update run between BeginRecord and EndRecord, so they are
                // undone as one step.
                var record = ac.Project.DoRecordServer.BeginRecord("品名の検索と置換: 置換");
                grid.ReplaceAll("室外機", "屋外ユニット", false);
                ac.Project.Update();
                ac.Project.DoRecordServer.EndRecord(record);
                Assert.Equal(outdoorName.Replace("室外機", "屋外ユニット"), ac.Outdoor.Spec.GetStringValue(ApplianceSpecItemKeys.Name));
                // A new grid shows the renamed spec, so the 品名 column is read from the spec and
                // not from a stored copy.
                Assert.Equal(ac.Outdoor.Spec.GetStringValue(ApplianceSpecItemKeys.Name), new AcSelectionApplianceGridViewModel().AcApplianceGrid.RowItems[outdoorRow].Model);

                // No 室外機 is left, so the search fails and the not-found message is shown.
                Assert.False(grid.SearchNext("室外機", false));
                Assert.Equal("検索対象が見つかりません。", message);
            }
        }
    }
}
