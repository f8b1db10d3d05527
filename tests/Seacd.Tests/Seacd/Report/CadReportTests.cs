using System;
using System.IO;
using System.Linq;
using Belnedex.CadDrawing;
using Belnedex.CadRuntime;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Report;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Report
{
    /// <summary>
    /// The CAD (DXF) output of the airflow drawing: the pages the CAD preview makes for each sheet
    /// (VAirflowOutputLayoutViewModel.Update), handed over by VAirflowCadReport as GenerateCadReportBase
    /// makes it, written the way OutputCad writes a page once the file dialog has given its path,
    /// and read back by the program's DXF reader.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class CadReportTests
    {
        private static string[] TextsOf(SdoPage page)
        {
            return page.Shapes.Cast<SdoShape>().OfType<SdoTextShape>().Select(text => text.Layer.Text + ":" + text.Text).ToArray();
        }

        private static string Points(SdoShape shape)
        {
            return string.Join(" ", shape.WorkDatas.Cast<SdoPoint>().Select(point => Math.Round(point.X, 3) + "," + Math.Round(point.Y, 3)));
        }

        [Fact]
        public void AirflowDrawing_IsWrittenAsDxfAndReadsBackWithItsTexts()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                // A project needs the settings and the condition and table masters.
                ShippedMasterData.Use();

                var project = new Belnedex.Seacd.Model.Project();
                Belnedex.Seacd.Model.Project.Current = project;
                project.ViewCache.ClearCache(project);
                var floor = Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);
                var room = new Room();
                room.Name = "会議室";
                room.FloorUid = floor.Uid;
                // Not air-conditioned: the heat load of Project.Update would need outdoor conditions.
                room.IsAirCondition = false;
                project.RoomContainer.Items.Add(room);
                // As the airflow auto-creation command does it.
                VAirflowContainer.CreateDefaultData(project);
                project.Update();

                // As the CAD preview makes the pages, and the airflow CAD command hands them over.
                new VAirflowOutputLayoutViewModel().Update();
                var report = new VAirflowCadReport(null, new CommonReport(ModelConstants.ReportTypes.エアフロー図, project.VAirflowContainer.PaperSizeType));
                var pages = report.CreatePages();
                Assert.Single(pages);
                var page = pages[0];

                // OutputCad's steps once its save dialog has given a .dxf path.
                var filePath = Path.Combine(dir, "airflow.dxf");
                using (var cadRuntimeServices = new CadRuntimeServices())
                using (var cadPageServices = new CadPageServices())
                using (var cadPageData = new CadPageData())
                {
                    cadPageData.AddShapes(page);
                    var r = page.Shapes.GetAllRangeRect();
                    cadPageData.LayoutSelecter.ModelLayout.SetView(r.Center, r.Width * 1.05, r.Height * 1.05);
                    cadPageData.SaveFile(filePath, CadPageData.FileFormats.Dxf, CadPageData.FileVersions.V2000, true);
                }

                var read = DxfConverter.CreateDxfShapePage(filePath, new SdoRoot());
                // The room's name (floor and room), on the text layer.
                Assert.Equal(new[] { "AIRFLOW-TEXT:1F  会議室" }, TextsOf(page));
                Assert.Equal(TextsOf(page), TextsOf(read));
                // The room box: its outline comes back as a closed polyline with the same corners,
                // and the line under the title band with the same ends, on the room layer.
                var drawn = page.Shapes.Cast<SdoShape>().Where(shape => !(shape is SdoTextShape) && !(shape is SdoGroupShape)).ToList();
                Assert.Equal(new[] { "AIRFLOW-ROOM:" + Points(drawn[0]), "AIRFLOW-ROOM:" + Points(drawn[1]) },
                    read.Shapes.Cast<SdoShape>().Where(shape => !(shape is SdoTextShape)).Select(shape => shape.Layer.Text + ":" + Points(shape)).ToArray());
                Assert.True(read.Shapes.Cast<SdoShape>().OfType<SdoPolylineShape>().Single().Closed);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
                MasterData.Current = null;
                AppConfig.Current = null;
                Directory.Delete(dir, true);
            }
        }
    }
}
