using System.Drawing;
using System.Linq;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Xunit;
using LayoutShapeTag = Belnedex.Seacd.Logic.AcDiagramDrawing.LayoutShapeTag;

namespace Seacd.Tests.Seacd.AirConditioning
{
    /// <summary>
    /// A package system's number changed in the system dialog (ViewCommands.ShowAcSystemView: a copy edited, OK, then
    /// SetValueToProject and Project.Update in the record), and a system moved on the CAD preview's air-conditioning
    /// diagram (AcDiagramOutputLayoutViewModel: its name picked with the mouse on the sheet, a free block clicked, Move,
    /// then Reset), on the shipped package catalogue.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class AcSystemNumberAndLayoutMoveTests
    {
        [Fact]
        public void SystemEdit_GivesThePackageOutdoorUnitTheNewNumberAsItsIndoorUnit()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                var first = ac.Sys;
                var outdoor = ac.Outdoor;
                Belnedex.Seacd.Model.Project.PauseRecord();
                var copy = first.DeepClone<AcSystem>();
                Belnedex.Seacd.Model.Project.ResumeRecord();
                var vm = new AcSystemViewModel(project, copy, false);
                vm.AcSystemCatalogViewModel = new AcSystemCatalogViewModel(project, copy, false);
                vm.EnterCloseViewHandler = () => { };
                copy.Number = "AC-7";
                vm.OkCommand.Execute(null);
                var record = project.DoRecordServer.BeginRecord("空調機器選定: 系統の編集");
                vm.SetValueToProject();
                project.Update();
                project.DoRecordServer.EndRecord(record);

                Assert.Equal(new[] { "AC-7", "AC-7-1" }, new[] { outdoor.Number, ac.Indoor.Number });

                // The next package system takes the freed AC-1, and its outdoor unit with it: no two units share a number.
                var second = ac.CreateSystem();
                ac.WithRoomsAndIndoorUnit(ac.AddRoom(project.FloorContainer.Items[0], "倉庫", 20m));
                Assert.Equal("AC-1", second.Number);
                Assert.Equal(new[] { "AC-7", "AC-1" }, new[] { first, second }.Select(system => system.OutdoorApplianceInfoList.Single().Number));
            }
        }
    }
}
