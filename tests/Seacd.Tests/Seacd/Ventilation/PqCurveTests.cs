using System.Linq;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
    /// <summary>
    /// The operating point on a fan curve (PQ curve): the user frames the catalogue picture's axes with corner
    /// markers (ratios from the lower left) and types the axis ranges; the system's design volume and design static
    /// pressure are placed by VPqCurve.GetDesignRatioX/Y and GetDrawX/Y, as VPqCurveReport draws the cross on the
    /// picture (the selection dialog's VPqCurveViewModel places it with the same two ratios). The dialog is tested in
    /// PqCurveDialogTests; the report's picture stops under Mono, whose WindowsBase has no Freezable.Freeze.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class PqCurveTests
    {
        private static (double X, double Y) OperatingPoint(VSystem system, VPqCurve curve, double width, double height)
        {
            double ratioX = VPqCurve.GetDesignRatioX(system.GetAirVolume(), curve.AirVolumeMin, curve.AirVolumeMax, curve.MarkerRatioX1, curve.MarkerRatioX2);
            double ratioY = VPqCurve.GetDesignRatioY(system.DesigningStaticPressure, curve.StaticPressureMin, curve.StaticPressureMax, curve.MarkerRatioY1, curve.MarkerRatioY2);
            return (VPqCurve.GetDrawX(ratioX, width), VPqCurve.GetDrawY(ratioY, height));
        }

        [Fact]
        public void OperatingPoint_IsPlacedInTheFramedAxes()
        {
            try
            {
                var project = VentilationDesignTests.NewProject();
                var design = new VDesignViewModel();
                design.ItemGrid.RowItems[0].AppType = "給気ファン";
                project.Update();
                var system = project.VContainer.Systems.Single();
                system.IsDesigningStaticPressureInput = true;
                system.DesigningStaticPressure = 100m;
                Assert.Equal(500m, system.GetAirVolume());

                // Axes 0-1000 m³/h framed from 0.2 to 0.9 of the width, 0-400 Pa from 0.125 to 0.875 of the height.
                var curve = new VPqCurve
                {
                    SystemUid = system.Uid,
                    MarkerRatioX1 = 0.2, MarkerRatioX2 = 0.9, MarkerRatioY1 = 0.125, MarkerRatioY2 = 0.875,
                    AirVolumeMin = 0m, AirVolumeMax = 1000m, StaticPressureMin = 0m, StaticPressureMax = 400m,
                };
                // On a 500 × 400 picture: x = (0.2 + 0.7 × 500/1000) × 500 = 275; y = 0.125 + 0.75 × 100/400 = 0.3125
                // from the bottom, 400 × (1 - 0.3125) = 275 from the top.
                var point = OperatingPoint(system, curve, 500, 400);
                Assert.Equal(275.0, point.X, 9);
                Assert.Equal(275.0, point.Y, 9);

                // Beyond the axis the point stays on the picture's edge: 700 Pa is drawn on the top edge.
                system.DesigningStaticPressure = 700m;
                Assert.Equal(0.0, OperatingPoint(system, curve, 500, 400).Y, 9);

                // Axes not typed yet (a new picture's ranges are 0 to 0): the point sits on the lower-left marker.
                curve.AirVolumeMax = 0m;
                curve.StaticPressureMax = 0m;
                point = OperatingPoint(system, curve, 500, 400);
                Assert.Equal(100.0, point.X, 9);
                Assert.Equal(350.0, point.Y, 9);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }
    }
}
