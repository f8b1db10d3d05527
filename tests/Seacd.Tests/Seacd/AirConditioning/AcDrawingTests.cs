using System.Collections.Generic;
using System.Linq;
using Belnedex.DrawingObjects;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Xunit;
using AcOutdoorShapeTag = Belnedex.Seacd.Logic.AcDiagramDrawing.AcOutdoorShapeTag;
using AcShapeTag = Belnedex.Seacd.Logic.AcDiagramDrawing.AcShapeTag;

namespace Seacd.Tests.Seacd.AirConditioning
{
    /// <summary>
    /// The commands of the air-conditioning system drawing (AcSelectionDrawingView binds them to
    /// AcSelectionDrawingViewModel): zone join and unjoin, ceiling shown / hidden, the indoor unit's
    /// place, move left / right, delete, on the zones and units selected in the system's page. Their shapes are put on the
    /// page as AcDiagramDrawing tags them, so that each case places just the shapes it needs
    /// (AcDiagramTests draws the whole diagram).
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class AcDrawingTests
    {
        private static SdoShape ZoneShape(AcSelectionDrawingViewModel vm, AcZone zone, Floor floor, double x)
        {
            var shape = vm.ActivePageInfo.Page.Shapes.AddRectangle(x, 0, x + 100, 50, -1);
            shape.Tag = new AcShapeTag { Floor = floor, Zone = zone, IsZone = true, IsShapeVisible = true };
            return shape;
        }

        [Fact]
        public void Zones_JoinIntoOneAndSplitAgainAndTheirCeilingIsShownOrHidden()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                var floor = project.FloorContainer.Items[0];
                AcZone ZoneOf(Room room) => project.AcContainer.Zones[project.AcContainer.Rooms[room.Uid].ZoneUid];
                var officeZone = ZoneOf(ac.Office);
                var meetingZone = ZoneOf(ac.Meeting);
                var vm = new AcSelectionDrawingViewModel();
                var office = ZoneShape(vm, officeZone, floor, 0);
                var meeting = ZoneShape(vm, meetingZone, floor, 100);
                // The page is drawn again after each command, and the view selects the zone again.
                void Select(params SdoShape[] shapes) => vm.ActivePageInfo.SelectedShapes = new HashSet<SdoShape>(shapes);

                // One zone cannot be joined, nor split while it holds one room.
                Select(office);
                Assert.False(vm.JoinZoneCanExecute());
                Assert.False(vm.UnjoinZoneCanExecute());

                // A zone with a room that is not air-conditioned is not joined.
                Select(office, meeting);
                ac.Meeting.IsAirCondition = false;
                Assert.False(vm.JoinZoneCanExecute());
                ac.Meeting.IsAirCondition = true;

                // Joined: the left zone takes the other's room and units, the other is gone; its load is both rooms'.
                Assert.True(vm.JoinZoneCanExecute());
                vm.JoinZoneExecuted();
                Assert.Same(officeZone, Assert.Single(project.AcContainer.Zones));
                Assert.Equal(new[] { officeZone.Uid, officeZone.Uid }, project.AcContainer.Rooms.Select(room => room.ZoneUid));
                Assert.Single(project.ApplianceContainer.ZoneApps[officeZone.Uid].Infos);
                Assert.Equal(new decimal?[] { 7500m, 5000m }, new[] { officeZone.LoadValue.MaxLoadCooling, officeZone.LoadValue.MaxLoadHeating });
                Select(office);

                // The ceiling: hidden only while shown, and back.
                Assert.Equal(new[] { true, false }, new[] { vm.HideCeilingCanExecute(), vm.ShowCeilingCanExecute() });
                vm.HideCeilingExecuted();
                Assert.False(officeZone.IsCeiling);
                Select(office);
                Assert.Equal(new[] { false, true }, new[] { vm.HideCeilingCanExecute(), vm.ShowCeilingCanExecute() });
                vm.ShowCeilingExecuted();
                Assert.True(officeZone.IsCeiling);
                Select(office);

                // Split: the first room keeps the zone, the other gets a new zone of the same system.
                Assert.True(vm.UnjoinZoneCanExecute());
                vm.UnjoinZoneExecuted();
                Assert.Equal(2, project.AcContainer.Zones.Count);
                Assert.Same(officeZone, ZoneOf(ac.Office));
                var newZone = ZoneOf(ac.Meeting);
                Assert.NotSame(officeZone, newZone);
                Assert.Equal(ac.Sys.Uid, newZone.SystemUid);
                Assert.Equal(ac.Sys.Uid, project.ApplianceContainer.ZoneApps[newZone.Uid].SystemUid);
                Assert.Equal(new decimal?[] { 4500m, 3000m }, new[] { officeZone.LoadValue.MaxLoadCooling, newZone.LoadValue.MaxLoadCooling });
            }
        }
    
        [Fact]
        public void Drawing_ChangesTheIndoorUnitsPlaceAndDeletesUnitsAndZones()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                var floor = project.FloorContainer.Items[0];
                var officeZone = project.AcContainer.Zones[project.AcContainer.Rooms[ac.Office.Uid].ZoneUid];
                var meetingZone = project.AcContainer.Zones[project.AcContainer.Rooms[ac.Meeting.Uid].ZoneUid];
                var vm = new AcSelectionDrawingViewModel();
                var shapes = vm.ActivePageInfo.Page.Shapes;
                var meeting = ZoneShape(vm, meetingZone, floor, 100);
                var indoor = shapes.AddRectangle(10, 10, 40, 30, -1);
                indoor.Tag = new AcShapeTag { Floor = floor, Zone = officeZone, ApplianceInfo = ac.Indoor, IsZone = false };
                var outdoor = shapes.AddRectangle(0, 100, 40, 130, -1);
                outdoor.Tag = new AcOutdoorShapeTag { ApplianceInfo = ac.Outdoor };
                void Select(params SdoShape[] selected) => vm.ActivePageInfo.SelectedShapes = new HashSet<SdoShape>(selected);

                // The outdoor unit is neither moved to another place nor deleted on the drawing.
                Select(outdoor);
                Assert.Equal(new[] { false, false }, new[] { vm.IndoorLocationTypeCanExecute(), vm.DeleteCanExecute() });

                // The cassette hangs from the ceiling; put on the wall.
                Select(indoor);
                Assert.True(vm.IndoorLocationTypeCanExecute());
                Assert.Equal(new[] { true, false }, new[] { vm.IsIndoorLocationTypeCeiling, vm.IsIndoorLocationTypeWall });
                vm.IndoorLocationTypeWallExecuted();
                Assert.Equal(EqDataConstants.AcIndoorLocationTypes.Wall, ac.Indoor.SelectionInfo.Group.AcIndoorLocationType);

                // The package's only indoor unit deleted: its outdoor unit goes with it.
                Select(indoor);
                Assert.True(vm.DeleteCanExecute());
                vm.DeleteExecuted();
                Assert.Empty(project.ApplianceContainer.ZoneApps[officeZone.Uid].Infos);
                Assert.Empty(project.ApplianceContainer.AppInfos);
                Assert.Empty(ac.Sys.OutdoorApplianceInfoUids);

                // A zone deleted: its room leaves the system.
                Select(meeting);
                vm.DeleteExecuted();
                Assert.Same(officeZone, Assert.Single(project.AcContainer.Zones));
                Assert.False(project.AcContainer.Rooms.Contains(ac.Meeting.Uid));
                Assert.False(project.ApplianceContainer.ZoneApps.Contains(meetingZone.Uid));

                EditCommands.Undo.Execute(null);
                Assert.Equal(2, project.AcContainer.Zones.Count);
                Assert.Equal(meetingZone.Uid, project.AcContainer.Rooms[ac.Meeting.Uid].ZoneUid);
            }
        }
    
        [Fact]
        public void Drawing_MovesAZoneAndAnIndoorUnitOneStepSideways()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                var floor = project.FloorContainer.Items[0];
                var officeZone = project.AcContainer.Zones[project.AcContainer.Rooms[ac.Office.Uid].ZoneUid];
                var meetingZone = project.AcContainer.Zones[project.AcContainer.Rooms[ac.Meeting.Uid].ZoneUid];
                var vm = new AcSelectionDrawingViewModel();
                var meeting = ZoneShape(vm, meetingZone, floor, 100);
                var indoor = vm.ActivePageInfo.Page.Shapes.AddRectangle(10, 10, 40, 30, -1);
                indoor.Tag = new AcShapeTag { Floor = floor, Zone = officeZone, ApplianceInfo = ac.Indoor, IsZone = false };
                void Select(params SdoShape[] selected) => vm.ActivePageInfo.SelectedShapes = new HashSet<SdoShape>(selected);
                AcZone[] Zones() => AcContainer.GetFloorZones(project, floor.Uid).ToArray();
                Assert.Equal(new[] { officeZone, meetingZone }, Zones());

                // The last zone of the floor moves left, not right.
                Select(meeting);
                Assert.Equal(new[] { true, false }, new[] { vm.MoveToLeftCanExecute(), vm.MoveToRightCanExecute() });
                vm.MoveToLeftExecuted();
                Assert.Equal(new[] { meetingZone, officeZone }, Zones());

                // The office's only indoor unit, now in the right-hand zone, moves left into the meeting room's zone.
                Select(indoor);
                Assert.Equal(new[] { true, false }, new[] { vm.MoveToLeftCanExecute(), vm.MoveToRightCanExecute() });
                vm.MoveToLeftExecuted();
                Assert.Empty(project.ApplianceContainer.ZoneApps[officeZone.Uid].Infos);
                Assert.Equal(ac.Indoor.Uid, Assert.Single(project.ApplianceContainer.ZoneApps[meetingZone.Uid].Infos).ApplianceInfoUid);
            }
        }
    }
}
