using System;
using System.IO;
using System.Linq;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
    /// <summary>
    /// The fan-curve (PQ) part of the ventilation selection dialog, as ViewCommands.ShowVSelectionDialogView makes its
    /// view model for the system and saves it on OK: a catalogue picture opened (the open dialog takes the one picture
    /// in the file folder), the axes framed and typed, saved into the project as a PNG, which the PQ report then offers.
    /// (The report itself and the reopened dialog decode the saved picture and freeze it, which Mono's WindowsBase does
    /// not implement: Freezable.Freeze throws there.)
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class PqCurveDialogTests
    {
        [Fact]
        public void PqCurve_PictureOpenedFramedAndSaved_IsOfferedToTheReport()
        {
            string dir = Path.Combine(Path.GetTempPath(), "seacd-pq-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string oldDir = Root.FileAccessDirPath;
            try
            {
                var project = VentilationDesignTests.NewProject();
                var design = new VDesignViewModel();
                design.ItemGrid.RowItems[0].AppType = "給気ファン";
                project.Update();
                var system = project.VContainer.Systems.Single();
                system.IsDesigningStaticPressureInput = true;
                system.DesigningStaticPressure = 100m;
                using (var picture = new System.Drawing.Bitmap(500, 400))
                {
                    picture.Save(Path.Combine(dir, "fan.png"), System.Drawing.Imaging.ImageFormat.Png);
                }
                Root.FileAccessDirPath = dir;

                var vm = new VPqCurveViewModel(system);
                Assert.True(vm.IsDefaultVPqCurve());
                Assert.False(vm.ClearVPqCurveCommand.CanExecute(null));
                Assert.False(ReportCommands.VPqCurvePdf.CanExecute(null));

                // A new picture frames the axes from 0.2 to 0.8 of each side, with 0 to 0 ranges.
                vm.OpenImageCommand.Execute(null);
                Assert.Equal(new[] { 500, 400 }, new[] { vm.Image.PixelWidth, vm.Image.PixelHeight });
                Assert.Same(vm.Image, vm.DrawImage);
                Assert.Equal(new double?[] { 0.2, 0.2, 0.8, 0.8 }, new[] { vm.MarkerRatioX1, vm.MarkerRatioY1, vm.MarkerRatioX2, vm.MarkerRatioY2 });
                Assert.True(vm.ClearVPqCurveCommand.CanExecute(null));

                // Axes 0-1000 m³/h and 0-400 Pa: 500 m³/h and 100 Pa sit at 0.2 + 0.6 × 0.5 = 0.5 and 0.2 + 0.6 × 0.25 = 0.35.
                var row = vm.VPqCurvesGrid.RowItems.Single();
                row.AirVolumeMin = 0m;
                row.AirVolumeMax = 1000m;
                row.StaticPressureMin = 0m;
                row.StaticPressureMax = 400m;
                Assert.Equal(500m, vm.DesignAirVolume);
                Assert.Equal(0.5, vm.DesignRatioX, 9);
                Assert.Equal(0.35, vm.DesignRatioY, 9);

                // OK: the curve goes into the project with the picture as a PNG of its size; the report is offered.
                vm.Save();
                var saved = project.VContainer.PqCurves.Single();
                Assert.Equal(system.Uid, saved.SystemUid);
                Assert.Equal(new decimal?[] { 0m, 1000m, 0m, 400m }, new[] { saved.AirVolumeMin, saved.AirVolumeMax, saved.StaticPressureMin, saved.StaticPressureMax });
                using (var png = System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(saved.ImageBase64))))
                {
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, png.RawFormat);
                    Assert.Equal(new[] { 500, 400 }, new[] { png.Width, png.Height });
                }
                Assert.True(ReportCommands.VPqCurvePdf.CanExecute(null));

                // Cleared and saved again: the stored curve is replaced by the cleared one, which the report leaves out.
                vm.ClearVPqCurveCommand.Execute(null);
                Assert.True(vm.IsDefaultVPqCurve());
                vm.Save();
                Assert.Null(project.VContainer.PqCurves.Single().ImageBase64);
                Assert.False(ReportCommands.VPqCurvePdf.CanExecute(null));
            }
            finally
            {
                Root.FileAccessDirPath = oldDir;
                Belnedex.Seacd.Model.Project.Current = null;
                Directory.Delete(dir, true);
            }
        }
    }
}
