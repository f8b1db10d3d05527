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

        /// <summary>The preview's page as its view shows it: a window client the size of the A1 sheet, one pixel a millimetre.</summary>
        private sealed class SheetClient : System.Windows.Forms.Control
        {
            public SheetClient(SdoPage page)
            {
                Size = new Size(841, 594);
                page.WindowClient = this;
                page.ZoomArea(new SdoRectRegion(0, 0, 841, 594));
            }

            public void Click(SdoPoint point)
            {
                var e = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, (int)point.X, 594 - (int)point.Y, 0);
                OnMouseDown(e);
                OnMouseUp(e);
            }
        }

        [Fact]
        public void CadPreview_MovesThePickedSystemToTheClickedFreeBlockAndResetPutsItBack()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                var vm = new AcDiagramOutputLayoutViewModel();
                vm.Update();
                SdoTextShape Name() => vm.ActivePageInfo.Page.Shapes.OfType<SdoTextShape>().Single(text => (text.Tag as LayoutShapeTag)?.SystemUid == ac.Sys.Uid);
                int[] Block() => project.AcContainer.LayoutBlockInfos.Where(info => info.SystemUid == ac.Sys.Uid)
                    .Select(info => new[] { info.PageIndex, info.BlockXIndex, info.BlockYIndex }).Single();
                // The A1 sheet's 4 × 4 blocks of 180 × 120 from (60.5, 80); the system in the top-left one.
                Assert.Equal(new[] { 1, 0, 3 }, Block());
                var name = Name().RectRegion.Center;

                using (var client = new SheetClient(vm.ActivePageInfo.Page))
                {
                    // Nothing picked; then the system by its name, its block shown; its own block is no place to go.
                    Assert.False(vm.MoveAcSystemLocationCanExecute());
                    client.Click(name);
                    var area = Assert.Single(vm.ActivePageInfo.Page.ViewFrontShapes.Cast<SdoShape>()).RectRegion;
                    Assert.Equal(new[] { 60.5, 440, 240.5, 560 }, new[] { area.X1, area.Y1, area.X2, area.Y2 });
                    Assert.False(vm.MoveAcSystemLocationCanExecute());

                    // A click on the free block third from the left, second from the bottom: Move takes the system there.
                    client.Click(new SdoPoint(60.5 + 180 * 2 + 90, 80 + 120 + 60));
                    Assert.True(vm.MoveAcSystemLocationCanExecute());
                    vm.MoveAcSystemLocationExecute();
                }
                Assert.Equal(new[] { 1, 2, 1 }, Block());
                Assert.True(Assert.Single(project.AcContainer.UserLayoutBlockInfos).IsMoving);
                Assert.Equal(new[] { name.X + 360, name.Y - 240 }, new[] { Name().RectRegion.Center.X, Name().RectRegion.Center.Y });
                Assert.Empty(vm.ActivePageInfo.Page.ViewFrontShapes.Cast<SdoShape>());
                Assert.False(vm.MoveAcSystemLocationCanExecute());

                Assert.True(vm.ResetAcSystemLocationCanExecute());
                vm.ResetAcSystemLocationExecute();
                Assert.Empty(project.AcContainer.UserLayoutBlockInfos);
                Assert.Equal(new[] { 1, 0, 3 }, Block());
                Assert.Equal(name, Name().RectRegion.Center);
            }
        }
    }
}
