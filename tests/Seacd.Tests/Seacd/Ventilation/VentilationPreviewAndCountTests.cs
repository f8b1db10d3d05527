using System;
using System.IO;
using System.Linq;
using Belnedex.DrawingObjects;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
    /// <summary>
    /// The ventilation jobs on a project made in this version (VentilationDesignTests.NewProject): the CAD preview's
    /// pages (CadOutputPreView.RefreshViewModel), the ventilation diagram tab's among them, drawn from the Ver1.0 lists
    /// that such a project holds empty, and the airflow CAD output written from them (ReportCommands.VAirflowCad, DXF
    /// chosen last time).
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
    }
}
