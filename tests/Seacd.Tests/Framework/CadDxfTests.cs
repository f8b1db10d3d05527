/*
 * Exercises DXF in both directions. A page of Sdo shapes is written through CadPageData and read
 * back with DxfConverter.CreateDxfShapePage. A hand-written DXF text with a block insert, layer
 * colours and two kinds of text is read onto a page. Inputs that are not DXF, a missing file and a
 * DXF with no entities are each expected to give null. xUnit builds one instance per test, so
 * every test gets its own path, and Dispose deletes it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Belnedex.CadDrawing;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Logic;
using Xunit;

namespace Seacd.Tests.Framework
{
    /// <summary>
    /// The CAD outputs (a drawing page saved as DXF, as ReportCommands does) and the appliance
    /// figures (DXF files read onto a page through DxfConverter).
    /// </summary>
    public class CadDxfTests : IDisposable
    {
        /// <summary>
        /// A Guid in the name keeps runs apart. File.Delete in Dispose does not throw when a test
        /// never created the file.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "SeacdDxf_" + Guid.NewGuid().ToString("N") + ".dxf");

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void CadOutput_SavedAsDxfReadsBackAsTheSameDrawing()
        {
            var page = new SdoPage(new SdoRoot());
            var duct = page.Layers.Add("DUCT");
            // The line sits on layer DUCT and is red, so both the layer name and the colour must
            // survive the file.
            page.Shapes.AddLine(0, 0, 100, 50, duct.Key).LineColor = System.Drawing.Color.Red;
            page.Shapes.AddCircle(10, 20, 5);
            // The arc runs from 0 to π/2 radians. DXF stores arc angles in degrees, which is why
            // the read-back angles are compared to 6 decimals.
            page.Shapes.AddArc(new SdoPoint(30, 30), 10, 0, Math.PI / 2);
            page.Shapes.AddText(5, 60, "換気 V-1");

            using (var cad = new CadPageData())
            {
                cad.AddShapes(page);
                var r = page.Shapes.GetAllRangeRect();
                // The view is centred on the shapes' bounding rectangle and enlarged by 5%, so a
                // range 100 wide gives a view width of 105.
                cad.LayoutSelecter.ModelLayout.SetView(r.Center, r.Width * 1.05, r.Height * 1.05);
                cad.SaveFile(path, CadPageData.FileFormats.Dxf, CadPageData.FileVersions.V2000, true);
            }

            // The file is read only after the CadPageData is disposed.
            var back = DxfConverter.CreateDxfShapePage(path, new SdoRoot());

            // Exactly four shapes means that layers and the view add nothing to the page.
            Assert.Equal(4, back.Shapes.Count);
            var line = back.Shapes.OfType<SdoLineShape>().Single();
            Assert.Equal("DUCT", line.Layer.Text);
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), line.LineColor.ToArgb());
            // The points are flattened to X, Y pairs so the whole line can be compared in one
            // assertion.
            Assert.Equal(new[] { 0.0, 0.0, 100.0, 50.0 }, line.WorkDatas.SelectMany(p => new[] { p.X, p.Y }));
            Assert.Equal(5, back.Shapes.OfType<SdoCircleShape>().Single().Radius, 6);
            var arc = back.Shapes.OfType<SdoArcShape>().Single();
            Assert.Equal(0, arc.StartRadian, 6);
            Assert.Equal(Math.PI / 2, arc.EndRadian, 6);
            var text = back.Shapes.OfType<SdoTextShape>().Single();
            Assert.Equal("換気 V-1", text.Text);
            Assert.Equal(5, text.Pin.X, 6);
            Assert.Equal(60, text.Pin.Y, 6);
        }

        [Fact]
        public void CadOutput_DwgIsRefused()
        {
            using (var cad = new CadPageData())
            {
                Assert.Throws<NotSupportedException>(() => cad.SaveFile(path, CadPageData.FileFormats.Dwg, CadPageData.FileVersions.V2000, true));
            }
            // Refusing DWG must also leave no file at the path.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void ApplianceFigure_BlocksArePlacedAndLayerColoursApply()
        {
            // A figure as the catalogues ship it: a block of a closed outline and a circle,
            // inserted at (100, 0), turned by 90 degrees and doubled; entities coloured BYLAYER.
            string text = string.Join("\r\n", new[]
            {
                "0", "SECTION", "2", "TABLES",
                "0", "TABLE", "2", "LAYER", "70", "1",
                "0", "LAYER", "2", "OUTLINE", "70", "0", "62", "1", "6", "CONTINUOUS",
                "0", "ENDTAB", "0", "ENDSEC",
                "0", "SECTION", "2", "BLOCKS",
                "0", "BLOCK", "8", "0", "2", "FAN", "70", "0", "10", "0.0", "20", "0.0", "30", "0.0",
                "0", "LWPOLYLINE", "8", "OUTLINE", "62", "256", "90", "3", "70", "1",
                "10", "0.0", "20", "0.0", "10", "10.0", "20", "0.0", "10", "10.0", "20", "5.0",
                "0", "CIRCLE", "8", "OUTLINE", "62", "3", "10", "10.0", "20", "0.0", "40", "1.5",
                "0", "ENDBLK", "8", "0",
                "0", "ENDSEC",
                "0", "SECTION", "2", "ENTITIES",
                "0", "INSERT", "8", "0", "2", "FAN", "10", "100.0", "20", "0.0", "41", "2.0", "42", "2.0", "50", "90.0",
                "0", "MTEXT", "8", "0", "10", "0.0", "20", "-10.0", "40", "2.5", "1", "{\\fMS Gothic;送風機}\\PFAN-1",
                "0", "TEXT", "8", "0", "10", "0.0", "20", "0.0", "40", "2.0", "1", "φ150", "72", "1", "73", "2", "11", "50.0", "21", "-20.0",
                "0", "ENDSEC", "0", "EOF", "",
            });

            // The DXF text is encoded as UTF-8 into a stream, which tests the stream overload
            // beside the path overload.
            var page = DxfConverter.CreateDxfShapePage(new MemoryStream(Encoding.UTF8.GetBytes(text)), new SdoRoot());

            // Four shapes: the polyline and circle placed by the INSERT, plus the MTEXT and the
            // TEXT. The BLOCK definition itself adds nothing to the page.
            Assert.Equal(4, page.Shapes.Count);
            var outline = page.Shapes.OfType<SdoPolylineShape>().Single();
            Assert.True(outline.Closed);
            // Colour 256 is BYLAYER in DXF, so the outline takes layer OUTLINE's colour index 1,
            // which is red.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), outline.LineColor.ToArgb());
            // (10, 5) of the block: doubled (20, 10), turned (-10, 20), moved (90, 20).
            var corner = outline.WorkDatas[2];
            Assert.Equal(90, corner.X, 6);
            Assert.Equal(20, corner.Y, 6);
            var circle = page.Shapes.OfType<SdoCircleShape>().Single();
            // Trace: radius 1.5 doubles to 3. Centre (10, 0) doubles to (20, 0), turns to (0, 20)
            // and moves to (100, 20). Its own colour index 3 (green) wins over the layer's.
            Assert.Equal(3, circle.Radius, 6);
            Assert.Equal(100, circle.Center.X, 6);
            Assert.Equal(20, circle.Center.Y, 6);
            Assert.Equal(System.Drawing.Color.FromArgb(0, 255, 0).ToArgb(), circle.LineColor.ToArgb());
            // The {\f…;} font group is dropped and \P becomes a newline.
            Assert.Equal("送風機\nFAN-1", page.Shapes.OfType<SdoTextShape>().Single(t => t.Text.StartsWith("送風機")).Text);
            // A text aligned on its middle centre stands there.
            var size = page.Shapes.OfType<SdoTextShape>().Single(t => t.Text == "φ150");
            // Group codes 72 = 1 and 73 = 2 align the text on its second point (11, 21) = (50,
            // -20), not on the insertion point (0, 0).
            Assert.Equal(50, size.RectRegion.Center.X, 6);
            Assert.Equal(-20, size.RectRegion.Center.Y, 6);
        }

        [Fact]
        public void ApplianceFigure_AFileThatIsNoDxfGivesNoPage()
        {
            // Neither input is expected to throw; both simply give no page.
            Assert.Null(DxfConverter.CreateDxfShapePage(new MemoryStream(Encoding.UTF8.GetBytes("<svg/>")), new SdoRoot()));
            Assert.Null(DxfConverter.CreateDxfShapePage(path + ".missing", new SdoRoot()));
            // A DXF without entities gives no page either.
            Assert.Null(DxfConverter.CreateDxfShapePage(new MemoryStream(Encoding.UTF8.GetBytes("0\r\nSECTION\r\n2\r\nENTITIES\r\n0\r\nENDSEC\r\n0\r\nEOF\r\n")), new SdoRoot()));
        }
    }
}
