/*
 * The facts build pages on an SdoRoot, add shapes through page.Shapes and then check drawing, hit
 * search, snapping, copying and sizing. Drawing is checked by reading pixel colours from the
 * page's screen bitmap or from a separate Graphics surface. Those pixel positions rely on the
 * mapping that CreatePage sets up: one pixel per world unit, with world Y turned upside down onto
 * screen rows. Shapes given a layer key of -1 still belong to a page layer, as the snapping fact
 * shows when it turns off point search on layer 0. Each root and page is disposed at the end of
 * its using block.
 */
using System.Collections.Generic;
using System.Drawing;
using Belnedex.DrawingObjects;
using Xunit;

namespace Seacd.Tests.DrawingObjects
{
    /// <summary>Drawing a page, finding its shapes and snapping moved shapes onto it.</summary>
    public class SdoPageTests
    {
        // A 200 x 100 pixel screen showing world (0,0)-(200,100) at one pixel per unit.
        private static SdoPage CreatePage(SdoRoot root)
        {
            var page = new SdoPage(root, new Size(200, 100));
            page.PaperOriginalSize = new Size(200, 100);
            page.ZoomArea(new SdoRectRegion(0, 0, 200, 100));
            return page;
        }

        private static bool IsColor(Color expected, Color actual)
        {
            // Only R, G and B are compared, so a pixel matches the named colour whatever its alpha
            // value.
            return expected.R == actual.R && expected.G == actual.G && expected.B == actual.B;
        }

        [Fact]
        public void Draw_PutsShapesOfEachLayerOnTheBitmap()
        {
            using (var root = new SdoRoot())
            using (var page = CreatePage(root))
            {
                var red = page.Layers.Add("RED");
                red.DrawColor = Color.Red;
                // No colour of its own: the line takes its layer's colour.
                var line = page.Shapes.AddLine(10, 80, 190, 80, red.Key);
                line.LineWidth = 3;
                var rect = page.Shapes.AddRectangle(20, 10, 60, 30, -1);
                rect.FillDraw = true;
                rect.FillColor = Color.Blue;
                rect.LineColor = Color.Lime;
                // An open polyline (an arrow head) is filled as if closed.
                var arrow = page.Shapes.AddPolyline(new SdoPointCollection(new[] { new SdoPoint(150, 10), new SdoPoint(190, 20), new SdoPoint(150, 30) }), false, -1);
                arrow.FillDraw = true;
                arrow.FillColor = Color.Green;

                page.Draw();
                var bmp = page.ScreenDevice.Bitmap;

                // World Y grows upwards: y 80 is pixel row 20, the rectangle's y 10..30 rows 70..90.
                Assert.True(IsColor(Color.Red, bmp.GetPixel(100, 20)));
                // Pixel (40, 80) is world (40, 20), inside the rectangle (20,10)-(60,30), so it
                // shows the fill colour.
                Assert.True(IsColor(Color.Blue, bmp.GetPixel(40, 80)));
                // Pixel (20, 80) is world (20, 20), on the rectangle's left edge, so it shows the
                // outline colour rather than the fill colour.
                Assert.True(IsColor(Color.Lime, bmp.GetPixel(20, 80)));
                // Pixel (160, 80) is world (160, 20). At x 160 the triangle
                // (150,10),(190,20),(150,30) covers y 12.5 to 27.5, so green here proves the open
                // polyline was filled.
                Assert.True(IsColor(Color.Green, bmp.GetPixel(160, 80)));
                Assert.True(IsColor(Color.White, bmp.GetPixel(100, 50)));
                // World (100, 20) lies between the rectangle, which ends at x 60, and the arrow,
                // which starts at x 150, so the background shows.
                Assert.True(IsColor(Color.White, bmp.GetPixel(100, 80)));

                // The same page drawn onto another surface (as for printing) draws the same shapes.
                using (var other = new Bitmap(400, 200))
                using (var g = Graphics.FromImage(other))
                {
                    g.Clear(Color.White);
                    // With Scale 2 and ViewWorldTop 100, world (x, y) lands on pixel (2x, 2(100 −
                    // y)): world (40, 20) becomes (80, 160) inside the rectangle, and world (100,
                    // 80) becomes (200, 40) on the line.
                    var device = new SdoDevice(g, other.Size, true) { Scale = 2, ViewWorldLeft = 0, ViewWorldTop = 100 };
                    page.Draw(device);
                    Assert.True(IsColor(Color.Blue, other.GetPixel(80, 160)));
                    Assert.True(IsColor(Color.Red, other.GetPixel(200, 40)));
                }
            }
        }

        [Fact]
        public void SearchShapeList_FindsTopLevelShapesFrontMostFirst()
        {
            using (var root = new SdoRoot())
            using (var page = CreatePage(root))
            {
                var back = page.Shapes.AddRectangle(0, 0, 100, 100, -1);
                var a = page.Shapes.AddLine(10, 10, 30, 10, -1);
                var b = page.Shapes.AddCircle(20, 10, 5, -1);
                // Grouping a and b makes the group the hit target for them, and the group stands
                // in front of back because it was added later.
                var group = page.Shapes.AddGroup(new SdoShapeList(new SdoShape[] { a, b }), -1);
                var far = page.Shapes.AddLine(150, 50, 190, 50, -1);

                // A click point on the line: the group stands for its children; the
                // rectangle behind is hit by its area.
                var hits = page.Shapes.SearchShapeList(new SdoRectRegion(25, 10, 25, 10));
                Assert.Equal(new SdoShape[] { group, back }, hits);

                // Inside the rectangle but away from the group's lines and circle.
                hits = page.Shapes.SearchShapeList(new SdoRectRegion(60, 60, 61, 61));
                Assert.Equal(new SdoShape[] { back }, hits);

                // The area (5,0)-(195,60) holds the group's box (x 10..30, y 5..15) and the far
                // line whole. back reaches x 0 and y 100, outside the area, so only shapes lying
                // wholly inside are returned.
                var area = new SdoRectRegion(5, 0, 195, 60);
                Assert.Equal(new SdoShape[] { group, far }, page.Shapes.GetRectInVisibleShapeList(ref area));

                // Moving the group moves its children; removing it removes them.
                group.Pin = new SdoPoint(120, 80);
                Assert.Equal(new SdoPoint(110, 80), a.WorkDatas[0]);
                page.Shapes.Remove(group);
                Assert.False(page.Shapes.Contains(a));
                // Only back and far remain, once the group and its children have been removed
                // together.
                Assert.Equal(2, page.Shapes.Count);
            }
        }

        [Fact]
        public void DrawMovingPasteShapes_SnapsALineEndOntoAConnectPoint()
        {
            using (var root = new SdoRoot())
            using (var page = CreatePage(root))
            using (var source = new SdoPage(root))
            {
                var target = page.Shapes.AddRectangle(60, 40, 80, 60, -1);
                // The connect point sits at the middle of the rectangle's left edge; it is the
                // rectangle's first function point, index 0.
                target.FunctionPoints.Add(new SdoFunctionPoint(SdoFunctionPointTypes.ConnectPoint, new SdoPoint(60, 50)));
                page.Draw();

                // The pasted line lives on a second page of the same root, so it is not one of the
                // target page's shapes.
                var pasted = source.Shapes;
                var line = pasted.AddLine(0, 0, 10, 0, -1);
                var dic = new Dictionary<SdoShape, SdoLineTipConnectionInfo[]>();
                var down = new SdoPoint(0, 0);
                // The line's end lands at (58, 49), two units from the connect point.
                var move = new SdoPoint(48, 49);

                // The moved shapes go to the action device given, the snap marks to the screen.
                using (var moving = new Bitmap(200, 100))
                using (var g = Graphics.FromImage(moving))
                using (var d = new SdoMouseActionDrawArgs(page, new SdoDevice(g, moving.Size, false) { ViewWorldTop = 100 }))
                {
                    g.Clear(Color.White);
                    // The offset is move minus down, (48, 49). It puts the line's end (10, 0) at
                    // (58, 49), about 2.24 units from (60, 50), and the snap pulls it there.
                    Assert.True(page.DrawMovingPasteShapes(d, pasted, down, ref move, dic));

                    // The line was drawn where it snapped, from (50, 50) to (60, 50).
                    var pixel = moving.GetPixel(55, 50);
                    // With ViewWorldTop 100 and one pixel per unit, world y 50 is pixel row 50. A
                    // dark row 50 above a white row 51 shows the snapped line was drawn on that
                    // row.
                    Assert.True(pixel.R < 100 && pixel.G < 100 && pixel.B < 100);
                    Assert.True(IsColor(Color.White, moving.GetPixel(55, 51)));
                }

                // The snap corrects the move so that the end lands on (60, 50), which gives an
                // offset of (50, 50).
                Assert.Equal(new SdoPoint(50, 50), move);
                var info = Assert.Single(dic[line]);
                Assert.Equal(target.Key, info.ShapeKey);
                // The connection entry names the rectangle by its key and the connect point by its
                // index in FunctionPoints.
                Assert.Equal(0, info.FunctionPointIndex);
                // The connect point is marked on the screen.
                Assert.True(IsColor(Color.Red, page.ScreenDevice.Bitmap.GetPixel(64, 50)));
                // The shapes themselves are not moved.
                Assert.Equal(new SdoPoint(10, 0), line.WorkDatas[1]);

                // Far from anything the move is taken as it is and nothing attaches.
                move = new SdoPoint(100, 5);
                using (var d = new SdoMouseActionDrawArgs(page, page.ScreenDevice))
                {
                    Assert.True(page.DrawMovingPasteShapes(d, pasted, down, ref move, dic));
                }
                Assert.Equal(new SdoPoint(100, 5), move);
                // dic still held the line's entry from the snap above, so the empty dictionary
                // shows the call clears entries when nothing attaches.
                Assert.Empty(dic);

                // A layer without point search offers nothing to snap to.
                page.Layers[0].PointSearch = false;
                move = new SdoPoint(48, 49);
                using (var d = new SdoMouseActionDrawArgs(page, page.ScreenDevice))
                {
                    page.DrawMovingPasteShapes(d, pasted, down, ref move, dic);
                }
                Assert.Equal(new SdoPoint(48, 49), move);
            }
        }

        /// <summary>
        /// The subclass opens the protected OnMouseDown and OnMouseUp to the test, so clicks can be
        /// sent without a real window or input.
        /// </summary>
        private class TestClient : System.Windows.Forms.Control
        {
            public void Press(System.Windows.Forms.MouseButtons button, int x, int y, bool down)
            {
                var e = new System.Windows.Forms.MouseEventArgs(button, 1, x, y, 0);
                if (down)
                    OnMouseDown(e);
                else
                    OnMouseUp(e);
            }
        }

        [Fact]
        public void WindowClient_ClickSelectsAShapeOnAnEnabledLayerAndRaisesWorldLocations()
        {
            using (var root = new SdoRoot())
            using (var page = new SdoPage(root))
            using (var client = new TestClient { Size = new Size(200, 100) })
            {
                // The page is built with no size of its own. Pixel (30, 80) turning into world
                // (30, 20) below shows that the 200 × 100 client sets the screen mapping.
                page.WindowClient = client;
                page.ZoomArea(new SdoRectRegion(0, 0, 200, 100));
                var locked = page.Layers.Add("LOCKED");
                locked.Enabled = false;
                // The rectangle (20,10)-(60,30) contains the clicked world point (30, 20).
                var rect = page.Shapes.AddRectangle(20, 10, 60, 30, -1);
                // This rectangle contains world (120, 20), the point of the second click, but its
                // layer is disabled.
                page.Shapes.AddRectangle(100, 10, 140, 30, locked.Key);
                var ups = new List<SdoMouseEventArgs>();
                page.MouseUp += (sender, e) => ups.Add(e);

                client.Press(System.Windows.Forms.MouseButtons.Left, 30, 80, true);
                client.Press(System.Windows.Forms.MouseButtons.Left, 30, 80, false);

                Assert.Equal(new SdoShape[] { rect }, page.Selection);
                var up = Assert.Single(ups);
                Assert.Equal(System.Windows.Forms.MouseButtons.Left, up.Button);
                Assert.Equal(new SdoPoint(30, 20), up.WorldLocation);

                // A shape on a disabled layer is not picked.
                client.Press(System.Windows.Forms.MouseButtons.Left, 120, 80, true);
                client.Press(System.Windows.Forms.MouseButtons.Left, 120, 80, false);
                // The click on the locked shape selects nothing and also clears the rectangle that
                // was selected before.
                Assert.Empty(page.Selection);
            }
        }

        [Fact]
        public void TextShape_HangsOnItsPinByPinType()
        {
            using (var root = new SdoRoot())
            using (var page = CreatePage(root))
            {
                var text = page.Shapes.AddText(100, 50, "ABC", -1);
                text.TextFontHeight = 5;
                text.TextMarginRight = 1;
                // The size is measured from the font height and margins on Refresh, so Width is
                // read after it.
                text.Refresh();
                var width = text.Width;
                Assert.True(width > 1);

                // The pin stays put and the box moves round it.
                text.PinType = SdoShapePinTypes.RightBottom;
                // World Y grows upwards, so Y1 is the bottom of the box: with RightBottom the
                // box's right-bottom corner sits on the pin (100, 50).
                Assert.Equal(100, text.RectRegion.X2, 6);
                Assert.Equal(50, text.RectRegion.Y1, 6);
                text.PinType = SdoShapePinTypes.CenterMiddle;
                Assert.Equal(100, text.RectRegion.Center.X, 6);
                Assert.Equal(50, text.RectRegion.Center.Y, 6);

                // A fixed box ignores the text size.
                text.Width = 40;
                text.Height = 10;
                text.TextNonAutoSize = true;
                // The fixed 40 × 10 box is still centred on the pin by CenterMiddle: 100 ± 20 in x
                // and 50 ± 5 in y.
                Assert.Equal(new SdoRectRegion(80, 45, 120, 55), text.RectRegion);
            }
        }

        [Fact]
        public void AddShapeCopy_PutsCopiesOnLayersOfTheSameName()
        {
            using (var root = new SdoRoot())
            using (var from = new SdoPage(root))
            using (var to = new SdoPage(root))
            {
                var fromLayer = from.Layers.Add("AP-R");
                fromLayer.DrawColor = Color.Magenta;
                var line = from.Shapes.AddLine(0, 0, 10, 0, fromLayer.Key);
                var rect = from.Shapes.AddRectangle(0, 0, 5, 5, -1);
                line.Tag = "duct";
                // The group takes both shapes the page holds, the line and the rectangle.
                var group = from.Shapes.AddGroup(new SdoShapeList(from.Shapes), -1);

                List<SdoLayer> added = null;
                // With no layer given, each copy goes on a layer of the same name on the target
                // page. A layer missing there is created, copying its colour, and reported through
                // added.
                var copies = to.Shapes.AddShapeCopy(group, null, ref added, true);

                Assert.Equal(3, copies.Count);
                // The copies come group first and children after, each child's top-most shape
                // being the copied group.
                Assert.Same(copies[0], copies[1].TopMost());
                var copiedLine = (SdoLineShape)copies.Find(s => s is SdoLineShape);
                Assert.Equal("duct", copiedLine.Tag);
                var toLayer = to.Layers.ItemOfText("AP-R");
                Assert.Same(toLayer, copiedLine.Layer);
                Assert.Equal(Color.Magenta, toLayer.DrawColor);
                Assert.Equal(new[] { toLayer }, added);

                // Moving the copy leaves the original where it was.
                copies[0].MoveOffset(5, 5);
                Assert.Equal(new SdoPoint(0, 0), line.WorkDatas[0]);
                // The copy moved by (5, 5) while the original line still starts at (0, 0), so the
                // copy does not share its points with the original.
                Assert.Equal(new SdoPoint(5, 5), copiedLine.WorkDatas[0]);

                // A layer of this page given explicitly takes every copy.
                var frame = to.Layers.Add("ZFRAM");
                // A layer passed in overrides the matching by name for the group and all its
                // children.
                copies = to.Shapes.AddShapeCopy(group, frame, ref added, true);
                Assert.All(copies, s => Assert.Same(frame, s.Layer));
            }
        }

        [Fact]
        public void PaperWorldSize_IsThePaperOrOriginalSizeTimesScale()
        {
            using (var root = new SdoRoot())
            using (var page = new SdoPage(root))
            {
                page.PaperKey = SdoPaperKeys.A3;
                page.PaperScale = 2;
                // A3 landscape is 420 × 297 mm, so at PaperScale 2 the world size is 840 × 594.
                Assert.Equal(840, page.PaperWorldSize.Width);
                Assert.Equal(594, page.PaperWorldSize.Height);

                page.PaperOrientation = SdoPaperOrientations.Portrait;
                // Portrait swaps the sides, so the width becomes 297 × 2.
                Assert.Equal(594, page.PaperWorldSize.Width);

                page.PaperKey = SdoPaperKeys.None;
                page.PaperOriginalSize = new Size(100, 30);
                // With no paper key, the size is PaperOriginalSize times the scale: 100 × 30
                // becomes 200 × 60.
                Assert.Equal(200, page.PaperWorldSize.Width);
                Assert.Equal(60, page.PaperWorldSize.Height);
            }
        }

        [Fact]
        public void SdoLine_IntersectsOnlyWithinBothSegments()
        {
            var line = new SdoLine(new SdoPoint(0, 0), new SdoPoint(10, 10));
            var p = new SdoPoint();

            Assert.True(line.IntersectLine(new SdoLine(new SdoPoint(0, 10), new SdoPoint(10, 0)), ref p));
            // The two diagonals of the square (0,0)-(10,10) cross at its centre (5, 5).
            Assert.Equal(new SdoPoint(5, 5), p);
            // This line would meet y = x at (15, 15), past the first segment's end at (10, 10), so
            // there is no intersection.
            Assert.False(line.IntersectLine(new SdoLine(new SdoPoint(0, 30), new SdoPoint(30, 0)), ref p));
            // This line runs parallel to the first, one unit above it, so there is no crossing
            // point.
            Assert.False(line.IntersectLine(new SdoLine(new SdoPoint(0, 1), new SdoPoint(10, 11)), ref p));

            var square = new SdoPointCollection(new[] { new SdoPoint(0, 0), new SdoPoint(1, 0), new SdoPoint(1, 1), new SdoPoint(0, 1) });
            Assert.Equal(3, square.ToLineList(false).Count);
            // Four points give three edges when open; closing the shape adds the edge from (0,1)
            // back to (0,0).
            Assert.Equal(4, square.ToLineList(true).Count);
        }
    }
}
