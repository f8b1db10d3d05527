using System;
using System.IO;
using System.Linq;
using Belnedex.DrawingObjects;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Report;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using GrapeCity.Windows.SpreadGrid;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
    /// <summary>
    /// The ventilation jobs on a project made in this version (VentilationDesignTests.NewProject): the CAD preview's
    /// pages (CadOutputPreView.RefreshViewModel), the ventilation diagram tab's among them, drawn from the Ver1.0 lists
    /// that such a project holds empty, and the airflow CAD output written from them (ReportCommands.VAirflowCad, DXF
    /// chosen last time); and the 必要換気量集計表 window's panel, which lists the rooms as the ventilation
    /// calculation sheet (換気計算書) does.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class VentilationPreviewAndCountTests
    {
        [Fact]
        public void CadPreview_MakesItsPagesOnANewProjectAndTheAirflowIsWrittenFromThem()
        {
            var dir = Path.Combine(Path.GetTempPath(), "seacd-vpreview-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string oldDir = Root.FileAccessDirPath;
            int oldFilter = Root.ReportOutputedCadExtensionFilterIndex;
            try
            {
                var project = VentilationDesignTests.NewProject();
                // As the airflow auto-creation command does it.
                VAirflowContainer.CreateDefaultData(project);
                project.Update();

                // As the preview's refresh makes its tabs' pages: the diagram tab's, then the airflow tab's.
                var diagram = new VDiagramOutputLayoutViewModel();
                diagram.Update();
                new VAirflowOutputLayoutViewModel().Update();
                // The diagram draws what the Ver1.0 lists hold: nothing, so it has no sheet and no duct name to reset.
                Assert.Empty(project.ViewCache.VLayoutPageInfos);
                Assert.Equal("Page: 0 / 0", diagram.PageNumber);
                Assert.False(diagram.ResetDuctNameCanExecute());

                Root.FileAccessDirPath = dir;
                Root.ReportOutputedCadExtensionFilterIndex = 2;
                ReportCommands.VAirflowCad.Execute(null);
                var file = Assert.Single(Directory.GetFiles(dir));
                var texts = DxfConverter.CreateDxfShapePage(file, new SdoRoot()).Shapes.Cast<SdoShape>().OfType<SdoTextShape>().Select(text => text.Text);
                // Each room with its design volume.
                Assert.Equal(new[] { "1F  事務室", "500", "1F  倉庫", "300" }, texts);
            }
            finally
            {
                Root.FileAccessDirPath = oldDir;
                Root.ReportOutputedCadExtensionFilterIndex = oldFilter;
                Belnedex.Seacd.Model.Project.Current = null;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CountPanel_ListsEachRoomWithTheCalculationSheetsValues()
        {
            try
            {
                var project = VentilationDesignTests.NewProject();
                new VDesignViewModel().ItemGrid.RowItems[1].AppType = "排気ファン";
                // 倉庫 is not a living room: no sick-house judgement.
                project.RoomContainer.Items[1].IsNonLiving = true;
                project.Update();

                // As the window's panel fills its grid on load (its DataContext the window's view model).
                var vm = new VentilationCountViewModel();
                vm.Update();
                var grid = new GcSpreadGrid();
                VentilationCountView.ShowRows(grid, vm);

                // The calculation sheet as its command makes it: the same rooms, columns and values, read only.
                var sheet = ReportCommands.GenerateSummaryReportBase(project, new CommonReport(ModelConstants.ReportTypes.換気計算書, ModelConstants.PaperSizeTypes.A4));
                Func<Func<int, object>, string> row = value => string.Join("|", Enumerable.Range(0, grid.ColumnCount).Select(value));
                Assert.Equal(
                    sheet.TableRecordList.Select(record => row(col => record.TryGetValue(col, out object value) ? value : null)),
                    Enumerable.Range(0, grid.RowCount).Select(r => row(col => grid.Cells[r, col].Value)));
                Assert.Equal("1F|倉庫||||〇||||||||||||||||300|〇|－|－|－|FE-1-1|", row(col => grid.Cells[1, col].Value));
                Assert.Equal(28, grid.ColumnCount);
                Assert.StartsWith("階|室名|床面積|天井高|室容積|換気方式 第1種|", row(col => grid.ColumnHeader[0, col].Value));
                Assert.True(grid.Locked);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }
    }
}
