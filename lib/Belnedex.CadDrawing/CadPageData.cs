using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Belnedex.DrawingObjects;

namespace Belnedex.CadDrawing
{
    /// <summary>
    /// A drawing to be saved as a CAD file: the shapes of pages (lines, polylines, rectangles,
    /// circles, arcs and texts; groups by their members; images are left out) on their layers
    /// and in their colours. It is written as DXF in the plain entity form (POLYLINE, TEXT ...,
    /// no object handles) that AutoCAD 2000 and later and the other DXF readers open. Page and
    /// DXF coordinates are alike (y up).
    /// </summary>
    public class CadPageData : IDisposable
    {
        public enum FileFormats
        {
            Dwg,
            Dxf,
        }

        public enum FileVersions
        {
            V2000,
        }

        private readonly List<string> layers = new List<string> { "0" };
        private readonly StringBuilder entities = new StringBuilder();

        /// <summary>The layouts of the drawing (the model space alone).</summary>
        public CadLayoutSelecter LayoutSelecter { get; } = new CadLayoutSelecter();

        /// <summary>Adds the shapes of the page.</summary>
        public void AddShapes(SdoPage page)
        {
            foreach (SdoShape shape in page.Shapes)
            {
                AddShape(shape);
            }
        }

        private void AddShape(SdoShape shape)
        {
            string layer = LayerName(shape.Layer);
            int color = AciColors.ToIndex(shape.LineColor);

            if (shape is SdoTextShape text)
            {
                if (string.IsNullOrEmpty(text.Text))
                {
                    return;
                }
                // The bottom left of the text is the insertion point, whatever its pin.
                SdoPoint bottomLeft = text.Pin;
                bottomLeft.Offset(text.GetPinOffset(SdoShapePinTypes.LeftBottom));
                Entity("TEXT", layer, text.TextColor.IsEmpty ? color : AciColors.ToIndex(text.TextColor));
                Point(10, bottomLeft.X, bottomLeft.Y);
                Pair(40, Number(text.TextFontHeight));
                Pair(1, text.Text.Replace("\r", "").Replace("\n", " "));
            }
            else if (shape is SdoCircleShape circle)
            {
                Entity("CIRCLE", layer, color);
                Point(10, circle.Center.X, circle.Center.Y);
                Pair(40, Number(circle.Radius));
            }
            else if (shape is SdoArcShape arc)
            {
                // Counter-clockwise from StartRadian to EndRadian, as in DXF.
                SdoPoint center = arc.EditHandles[0].Point;
                Entity("ARC", layer, color);
                Point(10, center.X, center.Y);
                Pair(40, Number(arc.Radius));
                Pair(50, Number(Degrees(arc.StartRadian)));
                Pair(51, Number(Degrees(arc.EndRadian)));
            }
            else if (shape is SdoLineShape || shape is SdoPolylineShape || shape is SdoRectangleShape)
            {
                SdoPointCollection points = shape.WorkDatas;
                if (points.Count == 2 && shape is SdoLineShape)
                {
                    Entity("LINE", layer, color);
                    Point(10, points[0].X, points[0].Y);
                    Point(11, points[1].X, points[1].Y);
                }
                else if (points.Count >= 2)
                {
                    Entity("POLYLINE", layer, color);
                    Pair(66, "1");
                    Point(10, 0, 0);
                    Pair(70, shape.Closed ? "1" : "0");
                    foreach (SdoPoint point in points)
                    {
                        Entity("VERTEX", layer, color);
                        Point(10, point.X, point.Y);
                    }
                    Pair(0, "SEQEND");
                    Pair(8, layer);
                }
            }
            // Groups are written through their members, which the page holds too; images are
            // not written.
        }

        private string LayerName(SdoLayer layer)
        {
            string name = string.IsNullOrWhiteSpace(layer?.Text) ? "0" : layer.Text.Trim();
            // Characters a DXF layer name cannot hold.
            foreach (char c in "<>/\\\":;?*|=`")
            {
                name = name.Replace(c, '_');
            }
            if (!layers.Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                layers.Add(name);
            }
            return name;
        }

        private void Entity(string type, string layer, int color)
        {
            Pair(0, type);
            Pair(8, layer);
            Pair(62, color.ToString(CultureInfo.InvariantCulture));
        }

        private void Point(int code, double x, double y)
        {
            Pair(code, Number(x));
            Pair(code + 10, Number(y));
            Pair(code + 20, "0.0");
        }

        private void Pair(int code, string value)
        {
            entities.Append(code.ToString(CultureInfo.InvariantCulture)).Append("\r\n").Append(value).Append("\r\n");
        }

        private static string Number(double value)
        {
            return value.ToString("0.0###########", CultureInfo.InvariantCulture);
        }

        private static double Degrees(double radian)
        {
            double degrees = radian * 180 / Math.PI % 360;
            return degrees < 0 ? degrees + 360 : degrees;
        }

        /// <summary>
        /// Writes the file. DXF is written in Shift_JIS (code page 932, $DWGCODEPAGE ANSI_932), as
        /// AutoCAD 2000 reads Japanese text. DWG is not written: it throws NotSupportedException.
        /// </summary>
        public void SaveFile(string filePath, FileFormats format, FileVersions version, bool overwrite)
        {
            if (format != FileFormats.Dxf)
            {
                throw new NotSupportedException("DWG ファイルは出力できません。DXF ファイルとして出力してください。");
            }
            if (!overwrite && File.Exists(filePath))
            {
                throw new IOException("ファイルが既にあります: " + filePath);
            }

            var text = new StringBuilder();
            void Write(int code, string value) => text.Append(code.ToString(CultureInfo.InvariantCulture)).Append("\r\n").Append(value).Append("\r\n");

            Write(0, "SECTION");
            Write(2, "HEADER");
            Write(9, "$ACADVER");
            Write(1, "AC1009");
            Write(9, "$DWGCODEPAGE");
            Write(3, "ANSI_932");
            Write(0, "ENDSEC");

            Write(0, "SECTION");
            Write(2, "TABLES");
            CadLayout model = LayoutSelecter.ModelLayout;
            if (model.HasView)
            {
                Write(0, "TABLE");
                Write(2, "VPORT");
                Write(70, "1");
                Write(0, "VPORT");
                Write(2, "*ACTIVE");
                Write(70, "0");
                Write(10, "0.0");
                Write(20, "0.0");
                Write(11, "1.0");
                Write(21, "1.0");
                Write(12, Number(model.ViewCenter.X));
                Write(22, Number(model.ViewCenter.Y));
                Write(40, Number(model.ViewHeight));
                Write(41, Number(model.ViewHeight > 0 ? model.ViewWidth / model.ViewHeight : 1));
                Write(0, "ENDTAB");
            }
            Write(0, "TABLE");
            Write(2, "LTYPE");
            Write(70, "1");
            Write(0, "LTYPE");
            Write(2, "CONTINUOUS");
            Write(70, "0");
            Write(3, "Solid line");
            Write(72, "65");
            Write(73, "0");
            Write(40, "0.0");
            Write(0, "ENDTAB");
            Write(0, "TABLE");
            Write(2, "LAYER");
            Write(70, layers.Count.ToString(CultureInfo.InvariantCulture));
            foreach (string layer in layers)
            {
                Write(0, "LAYER");
                Write(2, layer);
                Write(70, "0");
                Write(62, "7");
                Write(6, "CONTINUOUS");
            }
            Write(0, "ENDTAB");
            Write(0, "ENDSEC");

            Write(0, "SECTION");
            Write(2, "ENTITIES");
            text.Append(entities);
            Write(0, "ENDSEC");
            Write(0, "EOF");

            File.WriteAllText(filePath, text.ToString(), Encoding.GetEncoding(932));
        }

        public void Dispose()
        {
            entities.Clear();
        }
    }

    /// <summary>The layouts of a CAD drawing.</summary>
    public class CadLayoutSelecter
    {
        public CadLayout ModelLayout { get; } = new CadLayout();
    }

    /// <summary>A layout of a CAD drawing: the view it opens with.</summary>
    public class CadLayout
    {
        internal bool HasView { get; private set; }
        internal SdoPoint ViewCenter { get; private set; }
        internal double ViewWidth { get; private set; }
        internal double ViewHeight { get; private set; }

        /// <summary>The view: its centre (page coordinates) and the width and height it shows.</summary>
        public void SetView(SdoPoint center, double width, double height)
        {
            HasView = true;
            ViewCenter = center;
            ViewWidth = width;
            ViewHeight = height;
        }
    }
}
