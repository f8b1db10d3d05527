using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Xunit;

namespace Seacd.Tests.Seacd.AirConditioning
{
    /// <summary>
    /// The air-conditioning systems of the selection screen (AcSystemCreate / AcSystemEdit → the
    /// system dialog; the rooms dragged onto the system's drawing; the system list's delete and move
    /// commands) and the appliance change (AcApplianceChange → AcSelectionDrawingViewModel.
    /// AcAppChangeExecuted → the change dialog's AcAppChangeViewModel), on the shipped package
    /// catalogue: PO-45 4.5/5.0, PO-56 5.6/6.3, PO-80 8.0/9.0, PO-112 11.2/12.5 (60 Hz only),
    /// PO-140 14.0/16.0 kW, sets PO-56 = PI-56 × 1, PO-80 = PI-80 × 1, PO-140 = PI-80 × 2.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class AcSystemTests
    {
        [Fact]
        public void NewSystem_TakesTheDroppedRoomsAsZonesAndChoosesThePackageUnitForTheirLoad()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                var system = Assert.Single(project.AcContainer.Systems);
                Assert.Same(system, project.AcContainer.ActiveSystem);
                Assert.Equal("PAC-OUT", system.OutdoorSelectionInfo.Group.Key);
                // The package category's number and default pipe length.
                Assert.Equal("AC-1", system.Number);
                Assert.Equal(50m, system.Correction.OutdoorPipeLength);

                // One zone per dropped room, each with its zone appliance in the system.
                Assert.Equal(2, project.AcContainer.Zones.Count);
                foreach (var room in new[] { ac.Office, ac.Meeting })
                {
                    var acRoom = Assert.Single(project.AcContainer.Rooms, item => item.Uid == room.Uid);
                    var zone = project.AcContainer.Zones.Single(item => item.Uid == acRoom.ZoneUid);
                    Assert.Equal(system.Uid, zone.SystemUid);
                    Assert.Equal(system.Uid, project.ApplianceContainer.ZoneApps[zone.Uid].SystemUid);
                }
                // 30 ㎡ × 150 and × 100 W/㎡.
                var office = project.AcContainer.Zones.Single(zone => project.AcContainer.Rooms.Any(r => r.ZoneUid == zone.Uid && r.Uid == ac.Office.Uid));
                Assert.Equal(new decimal?[] { 4500m, 3000m }, new[] { office.LoadValue.MaxLoadCooling, office.LoadValue.MaxLoadHeating });

                // The system's need: the rooms' 7500 / 5000 W × ageing 1.05 × compensation 1.05, in kW
                // to 2 places (8.27 / 5.51), divided by the outdoor temperature × indoor temperature ×
                // pipe factors (cooling 1.06 × 0.92 × 0.954, heating 0.73 × 0.98 × 0.954), rounded up.
                var correction = system.Correction;
                Assert.Equal(new decimal?[] { 1.06m, 0.92m, 0.954m, 0.73m, 0.98m, 0.954m }, new[] { correction.OutdoorTempCooling, correction.IndoorTempCooling,
                    correction.OutdoorPipeCooling, correction.OutdoorTempHeating, correction.IndoorTempHeating, correction.OutdoorPipeHeating });
                var load = Assert.Single(project.AcContainer.SystemLoads);
                Assert.Equal(new decimal?[] { 8.89m, 8.08m }, new[] { load.NecessaryCoolingCapacity, load.NecessaryHeatingCapacity });

                // 8.89 kW is more than PO-80 gives, and PO-112 is a 60 Hz model: PO-140, with its set's two PI-80.
                Assert.Equal(new object[] { "PO-140", 1m, "AC-1" }, new object[] { ac.Outdoor.Spec.Key, ac.Outdoor.Count, ac.Outdoor.Number });
                Assert.Equal(new object[] { "PI-80", 2m, "AC-1-1" }, new object[] { ac.Indoor.Spec.Key, ac.Indoor.Count, ac.Indoor.Number });

                // A second system takes the next free number of the category.
                Assert.Equal("AC-2", ac.CreateSystem().Number);
                Assert.Equal(2, project.AcContainer.Systems.Count);
            }
        }

        [Fact]
        public void PipeFactor_AtTheLastRowsPipeLengthIsThatRowsRate()
        {
            using (var ac = new AcProject().WithSystem())
            {
                // The pipe table's last row: 85 % from 150 m at a height difference of -40 m.
                var correction = ac.Sys.Correction;
                correction.IsOutdoorHeightDifferenceDirectInput = true;
                correction.OutdoorHeightDifference = -40m;
                correction.OutdoorPipeLength = 150m;
                ac.Project.Update();
                Assert.Equal(new decimal?[] { 0.85m, 0.85m }, new[] { correction.OutdoorPipeCooling, correction.OutdoorPipeHeating });
            }
        }

        [Fact]
        public void SystemEdit_WritesTheDialogsValuesToTheSystemAndTheIndoorUnitFollowsTheNewNumber()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                // As ViewCommands.ShowAcSystemView edits a system: a copy in the dialog.
                Belnedex.Seacd.Model.Project.PauseRecord();
                var copy = ac.Sys.DeepClone<AcSystem>();
                Belnedex.Seacd.Model.Project.ResumeRecord();
                var vm = new AcSystemViewModel(project, copy, false);
                vm.AcSystemCatalogViewModel = new AcSystemCatalogViewModel(project, copy, false);
                Assert.False(vm.SetSystemNumberAndDefaultPineLength());
                string warned = null;
                vm.Messenger.ShowMessage += (sender, e) => warned = e.Message.MessageText;
                bool ok = false;
                vm.EnterCloseViewHandler = () => ok = true;

                copy.Number = "AC-9";
                copy.Name = "事務所系統";
                copy.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMin = 1.2m;
                copy.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMax = 0.8m;
                vm.OkCommand.Execute(null);
                Assert.Equal("接続容量比の最小が最大を超えています。変更してください。", warned);
                Assert.False(ok);

                copy.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMin = 0.5m;
                vm.OkCommand.Execute(null);
                Assert.True(ok);
                Assert.Equal("AC-1", ac.Sys.Number);
                var record = project.DoRecordServer.BeginRecord("空調機器選定: 系統の編集");
                vm.SetValueToProject();
                project.Update();
                project.DoRecordServer.EndRecord(record);

                Assert.Same(ac.Sys, Assert.Single(project.AcContainer.Systems));
                Assert.Equal(new object[] { "AC-9", "事務所系統", 0.5m, 0.8m }, new object[] { ac.Sys.Number, ac.Sys.Name,
                    ac.Sys.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMin, ac.Sys.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMax });
                Assert.Equal("PAC-OUT", ac.Sys.OutdoorSelectionInfo.Group.Key);
                // The zone's indoor unit takes the new system number in place of the old prefix.
                Assert.Equal("AC-9-1", ac.Indoor.Number);
            }
        }

        [Fact]
        public void RoomGrid_NewSystemForARoomPutsItInAZoneOfItsOwn()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                var store = ac.AddRoom(project.FloorContainer.Items[0], "倉庫", 10m);
                var vm = new RoomElementViewModel();
                int row = vm.RoomElementsGrid.RowItems.IndexOf(vm.RoomElementsGrid.RowItems.Single(item => item.Room == store));
                Assert.True(vm.RoomElementsGrid.CanClearAcIndoorAppliance(store.Uid));

                // As the command 新規系統に選定 runs it on the room's row.
                var record = project.DoRecordServer.BeginRecord("諸元入力: 空調系統の新規作成");
                vm.RoomElementsGrid.CreateAcSystem(row);
                project.Update();
                project.DoRecordServer.EndRecord(record);

                Assert.Equal(2, project.AcContainer.Systems.Count);
                var system = project.AcContainer.Systems[1];
                Assert.Null(system.OutdoorSelectionInfo);
                var zone = Assert.Single(project.AcContainer.Zones, item => item.SystemUid == system.Uid);
                Assert.Equal(zone.Uid, Assert.Single(project.AcContainer.Rooms, item => item.Uid == store.Uid).ZoneUid);
                Assert.Equal(system.Uid, project.ApplianceContainer.ZoneApps[zone.Uid].SystemUid);
                // The rooms already in the first system stay where they are.
                Assert.Equal(2, project.AcContainer.Zones.Count(item => item.SystemUid == ac.Sys.Uid));
            }
        }

        [Fact]
        public void SystemList_MovesASystemAndDeletesItWithItsZonesAndUnitsInOneUndoStep()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                var second = ac.CreateSystem();
                var list = AcProject.Create("AcSelectionSystemListViewModel");
                Invoke(list, "Update");

                // The new system is the selected one, and the last: it can move up, not down.
                Assert.Same(second, project.AcContainer.ActiveSystem);
                Assert.Equal(new object[] { true, false }, new[] { Invoke(list, "MoveFrontCanExecute"), Invoke(list, "MoveBackCanExecute") });
                Invoke(list, "MoveFrontExecuted");
                Assert.Equal(new[] { "AC-2", "AC-1" }, project.AcContainer.Systems.Select(item => item.Number));

                AcProject.Set(list, "SelectedSystem", ac.Sys);
                Assert.Equal(true, Invoke(list, "DeleteCanExecute"));
                Invoke(list, "DeleteExecuted");
                Assert.Same(second, Assert.Single(project.AcContainer.Systems));
                Assert.Same(second, project.AcContainer.ActiveSystem);
                Assert.Empty(project.AcContainer.Zones);
                Assert.Empty(project.AcContainer.Rooms);
                Assert.Empty(project.ApplianceContainer.ZoneApps);
                Assert.Empty(project.ApplianceContainer.AppInfos);

                EditCommands.Undo.Execute(null);
                Assert.Equal(new[] { "AC-2", "AC-1" }, project.AcContainer.Systems.Select(item => item.Number));
                Assert.Equal(2, project.AcContainer.Zones.Count);
                Assert.Equal(new[] { "PI-80", "PO-140" }, project.ApplianceContainer.AppInfos.Select(info => info.Spec.Key).OrderBy(key => key));
            }
        }

        [Fact]
        public void ApplianceChange_OfAPackageOutdoorUnitTakesTheSetsIndoorUnitAndKeepsBothByHand()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                // As AcAppChangeExecuted opens it for the selected outdoor unit of a package system:
                // the zone's indoor unit first, the outdoor unit, the outdoor model.
                var vm = AcProject.Create("AcAppChangeViewModel", ac.Indoor, ac.Outdoor, "PO-140");
                var items = ((System.Collections.IEnumerable)AcProject.Get(vm, "AcApplianceItems")).Cast<object>().ToList();
                Assert.Equal(new[] { "PO-45", "PO-56", "PO-80", "PO-140" }, items.Select(item => (string)AcProject.Get(item, "Key")));
                Assert.Equal("PO-140", AcProject.Get(AcProject.Get(vm, "SelectedItem"), "Key"));
                string closed = null;
                AcProject.Set(vm, "EnterCloseViewHandler", (System.Action)(() => closed = "OK"));
                AcProject.Set(vm, "CloseViewHandler", (System.Action)(() => closed = "Close"));
                var ok = (ICommand)AcProject.Get(vm, "OkCommand");

                // The same model: the dialog only closes.
                ok.Execute(null);
                Assert.Equal("Close", closed);
                Assert.Equal(ModelConstants.AutoSelectionTargets.能力_1台固定, ac.Outdoor.AutoSelectionTarget);

                // PO-56: its set's single PI-56, both kept by hand through the recalculation.
                var record = project.DoRecordServer.BeginRecord("空調機器選定: 機器変更");
                AcProject.Set(vm, "SelectedItem", items[1]);
                ok.Execute(null);
                Assert.Equal("OK", closed);
                project.Update();
                project.DoRecordServer.EndRecord(record);
                Assert.Equal(new object[] { "PO-56", ModelConstants.AutoSelectionTargets.手動 }, new object[] { ac.Outdoor.Spec.Key, ac.Outdoor.AutoSelectionTarget });
                Assert.Equal(new object[] { "PI-56", 1m, ModelConstants.AutoSelectionTargets.手動 }, new object[] { ac.Indoor.Spec.Key, ac.Indoor.Count, ac.Indoor.AutoSelectionTarget });

                EditCommands.Undo.Execute(null);
                Assert.Equal(new object[] { "PO-140", "PI-80", 2m }, new object[] { ac.Outdoor.Spec.Key, ac.Indoor.Spec.Key, ac.Indoor.Count });
            }
        }

        [Fact]
        public void FloorEdit_DoesNotCombineAwayTheFloorOfTheOutdoorUnit()
        {
            var root = Root.Current;
            Root.Current = new Root();
            try
            {
                using (var ac = new AcProject())
                {
                    var project = ac.Project;
                    var top = Floor.CreateFloor("2F", ModelConstants.FloorTypes.地上階);
                    project.FloorContainer.Items.Add(top);
                    project.Update();
                    // With no rooftop or penthouse floor the outdoor unit goes on the top floor.
                    Assert.Equal(top.Uid, ac.WithSystem().Sys.OutdoorFloorUid);

                    // 1F and 2F selected in the floor dialog (ViewCommands.FloorEdit), 基準階にする, Yes, OK.
                    var vm = new FloorEditViewModel(project);
                    string message = null;
                    vm.Messenger.ShowMessage += (sender, e) => { message = e.Message.MessageText; e.Result = System.Windows.MessageBoxResult.Yes; };
                    vm.FloorEditGrid.SelectedRows = new List<int> { 0, 1 };
                    vm.FloorEditGrid.SelectedColumns = new List<int> { (int)FloorEditViewModel.FloorGrid.FloorCols.階名 };
                    Assert.True(vm.CombineCommand.CanExecute(null));
                    vm.CombineCommand.Execute(null);
                    vm.OkCommand.Execute(null);
                    Assert.Equal("2F", ac.Sys.OutdoorFloor?.Name);
                    Assert.Equal("'2F' は室外機が設置されているため、基準階にできません。", message);
                }
            }
            finally
            {
                Root.Current = root;
            }
        }

        private static object Invoke(object target, string name) => target.GetType().GetMethod(name).Invoke(target, null);
    }
}
