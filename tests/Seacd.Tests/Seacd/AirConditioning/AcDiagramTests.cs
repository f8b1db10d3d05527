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
using AcOutdoorShapeTag = Belnedex.Seacd.Logic.AcDiagramDrawing.AcOutdoorShapeTag;
using AcShapeTag = Belnedex.Seacd.Logic.AcDiagramDrawing.AcShapeTag;

namespace Seacd.Tests.Seacd.AirConditioning
{
    /// <summary>
    /// The air-conditioning system diagram (AcDiagramDrawing) of a project with one package system, its two rooms
    /// and the indoor unit group on the office zone: drawn in the system drawing view (AcSelectionDrawingViewModel.DrawingView,
    /// with the appliance figures), then laid out on sheets by the CAD preview (AcDiagramOutputLayoutViewModel.Update)
    /// and written by the AC diagram CAD command (ReportCommands.AcDiagramCad) as DXF, the save dialog taking the name
    /// it offers in the file folder (DXF chosen last time), and read back by the program's DXF reader.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class AcDiagramTests
    {
        private static string[] TextsOf(SdoPage page)
        {
            return page.Shapes.Cast<SdoShape>().OfType<SdoTextShape>().Select(text => text.Layer.Text + ":" + text.Text).ToArray();
        }

        [Fact]
        public void AcDiagram_IsDrawnWithItsUnitsAndWrittenAsDxfWithTheSystemZonesAndUnitTexts()
        {
            var dir = Path.Combine(Path.GetTempPath(), "seacd-acdiagram-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string oldDir = Root.FileAccessDirPath;
            int oldFilter = Root.ReportOutputedCadExtensionFilterIndex;
            try
            {
                using (var ac = new AcProject().WithSystem())
                {
                    var project = ac.Project;
                    // The program's figure icons are resources named by pack: URIs, which System.Uri knows in a WPF
                    // program from its start; no Application is made here, so the scheme is registered as WPF does.
                    _ = System.IO.Packaging.PackUriHelper.UriSchemePack;

                    // The system drawing: a shape per zone and one per unit slot, each unit with its figure; the shipped
                    // catalogue has no figures, so each shows the missing-figure icon (64 × 64).
                    var view = new AcSelectionDrawingViewModel();
                    Assert.True(view.DrawingView());
                    var shapes = view.ActivePageInfo.Page.Shapes.Cast<SdoShape>().ToList();
                    var zoneRooms = shapes.Select(shape => shape.Tag).OfType<AcShapeTag>().Where(tag => tag.IsZone)
                        .Select(tag => project.AcContainer.Rooms.Single(room => room.ZoneUid == tag.Zone.Uid).Uid).ToList();
                    Assert.Equal(new[] { ac.Office.Uid, ac.Meeting.Uid }, zoneRooms.OrderBy(uid => uid == ac.Meeting.Uid));
                    Assert.Same(ac.Indoor, shapes.Select(shape => shape.Tag).OfType<AcShapeTag>().Single(tag => !tag.IsZone && tag.ApplianceInfo != null).ApplianceInfo);
                    Assert.Same(ac.Outdoor, shapes.Select(shape => shape.Tag).OfType<AcOutdoorShapeTag>().Single().ApplianceInfo);
                    var images = shapes.OfType<SdoImageShape>().ToList();
                    Assert.NotEmpty(images);
                    Assert.All(images, image => Assert.Equal(new System.Drawing.Size(64, 64), image.Image.Size));

                    // The CAD preview's sheets, written by the command.
                    Root.FileAccessDirPath = dir;
                    Root.ReportOutputedCadExtensionFilterIndex = 2;
                    new AcDiagramOutputLayoutViewModel().Update();
                    var sheet = Assert.Single(project.ViewCache.AcLayoutPageInfos).Page;
                    Assert.True(ReportCommands.AcDiagramCad.CanExecute(null));
                    ReportCommands.AcDiagramCad.Execute(null);

                    var file = Assert.Single(Directory.GetFiles(dir));
                    Assert.Equal(Path.GetFileName(project.CombineFilePath(" 空調系統図")) + ".dxf", Path.GetFileName(file));
                    var read = DxfConverter.CreateDxfShapePage(file, new SdoRoot());
                    // The outdoor unit (AC, system number 1), each zone's room, the office's indoor units (AC 1-1, two of
                    // them: "×" over the count), the floor, and "※ " with the system's number and name, on their layers.
                    Assert.Equal(2, ac.Indoor.Count);
                    Assert.Equal(new[]
                    {
                        "MT-NO:AC", "MT-NO:1", "ME-RM:事務室", "MT-NO:AC", "MT-NO:1-1", "MT-NO:× 2", "ME-RM:会議室", "ZZ-TIT:1F",
                        "ME-TIT:※ " + ac.Sys.Number + " " + ac.Sys.Name,
                    }, TextsOf(read));
                    // The sheet's texts, the count's two lines coming back as one.
                    Assert.Equal(TextsOf(sheet).Select(text => text.Replace(Environment.NewLine, " ")), TextsOf(read));
                }
            }
            finally
            {
                Root.FileAccessDirPath = oldDir;
                Root.ReportOutputedCadExtensionFilterIndex = oldFilter;
                Directory.Delete(dir, true);
            }
        }
    }
}
