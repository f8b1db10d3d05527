using System.Collections.Generic;
using System.Linq;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Xunit;
using AcShapeTag = Belnedex.Seacd.Logic.AcDiagramDrawing.AcShapeTag;

namespace Seacd.Tests.Seacd.AirConditioning
{
    /// <summary>
    /// The zone commands of the air-conditioning system drawing (AcSelectionDrawingView binds them to
    /// AcSelectionDrawingViewModel): join, unjoin, ceiling shown / hidden, on the zones selected in the
    /// system's page. The zone rectangles are put on the page as AcDiagramDrawing tags them (drawing the
    /// whole diagram needs WPF imaging for the appliance figures, which the run-time stand-ins lack).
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
    }
}
