using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using Belnedex.CadDrawing;
using Belnedex.DrawingObjects;

namespace Belnedex.Utilities
{
    /// <summary>
    /// Puts the entities of a read DXF file on a drawing page: LINE, LWPOLYLINE, POLYLINE,
    /// CIRCLE, ARC, TEXT, MTEXT, and INSERT (the block's entities, moved, scaled and turned).
    /// Page and DXF coordinates are alike (y up).
    /// </summary>
    public class DirectDXFforPage
    {
        private SdoPage page;
        private SdoLayer targetLayer;
        private string layerPrefix;
        private int colorIndex;
        private DirectDXFStream dxf;
        private bool visibleOnly;
        private double offsetX;
        private double offsetY;
        private int count;

        /// <summary>
        /// Adds the file's entities to the page and returns how many shapes were added (0: none).
        /// </summary>
        /// <param name="layer">The layer for every shape; null: each DXF layer becomes (or is found as) a page layer.</param>
        /// <param name="layerPrefix">Put before the DXF layer names when page layers are made from them.</param>
        /// <param name="colorIndex">Colour index for every shape; -1: the entity's, else its layer's.</param>
        /// <param name="visibleOnly">Leaves out the entities of layers that are off.</param>
        /// <param name="offsetX">Added to every x, in drawing units.</param>
        /// <param name="offsetY">Added to every y, in drawing units.</param>
        public int Load(SdoPage page, SdoLayer layer, string layerPrefix, int colorIndex, DirectDXFStream dxf, bool visibleOnly, int offsetX, int offsetY)
        {
            this.page = page;
            this.targetLayer = layer;
            this.layerPrefix = layerPrefix ?? "";
            this.colorIndex = colorIndex;
            this.dxf = dxf;
            this.visibleOnly = visibleOnly;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.count = 0;

            AddEntities(dxf.Entities, Transform.Identity, 0);
            return count;
        }

        /// <summary>Block placement: scale, turn, then move (DXF coordinates).</summary>
        private struct Transform
        {
            public double ScaleX, ScaleY, Cos, Sin, MoveX, MoveY;

            public static Transform Identity => new Transform { ScaleX = 1, ScaleY = 1, Cos = 1, Sin = 0 };

            public void Apply(double x, double y, out double rx, out double ry)
            {
                x *= ScaleX;
                y *= ScaleY;
                rx = x * Cos - y * Sin + MoveX;
                ry = x * Sin + y * Cos + MoveY;
            }

            public double Angle => Math.Atan2(Sin, Cos);

            public double Scale => (Math.Abs(ScaleX) + Math.Abs(ScaleY)) / 2;

            /// <summary>This placement inside an outer one.</summary>
            public Transform Within(Transform outer)
            {
                var result = new Transform
                {
                    ScaleX = ScaleX * outer.ScaleX,
                    ScaleY = ScaleY * outer.ScaleY,
                    Cos = Cos * outer.Cos - Sin * outer.Sin,
                    Sin = Sin * outer.Cos + Cos * outer.Sin,
                };
                outer.Apply(MoveX, MoveY, out result.MoveX, out result.MoveY);
                return result;
            }
        }

        private void AddEntities(List<DirectDXFStream.Entity> entities, Transform transform, int depth)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                var entity = entities[i];
                string layerName = entity.GetText(8, "0").Trim();
                if (visibleOnly && dxf.Layers.TryGetValue(layerName, out int layerColor) && layerColor < 0)
                {
                    continue;
                }

                switch (entity.Type)
                {
                    case "LINE":
                        Add(page.Shapes.AddLine(ToPage(transform, entity.GetDouble(10), entity.GetDouble(20)), ToPage(transform, entity.GetDouble(11), entity.GetDouble(21)), LayerKey(layerName)), entity, layerName);
                        break;

                    case "LWPOLYLINE":
                    {
                        var xs = entity.GetDoubles(10);
                        var ys = entity.GetDoubles(20);
                        var points = new SdoPointCollection();
                        for (int p = 0; p < Math.Min(xs.Count, ys.Count); p++)
                        {
                            points.Add(ToPage(transform, xs[p], ys[p]));
                        }
                        AddPolyline(points, (entity.GetInt(70) & 1) != 0, entity, layerName);
                        break;
                    }

                    case "POLYLINE":
                    {
                        var points = new SdoPointCollection();
                        while (i + 1 < entities.Count && entities[i + 1].Type == "VERTEX")
                        {
                            i++;
                            points.Add(ToPage(transform, entities[i].GetDouble(10), entities[i].GetDouble(20)));
                        }
                        if (i + 1 < entities.Count && entities[i + 1].Type == "SEQEND")
                        {
                            i++;
                        }
                        AddPolyline(points, (entity.GetInt(70) & 1) != 0, entity, layerName);
                        break;
                    }

                    case "CIRCLE":
                        Add(page.Shapes.AddCircle(ToPage(transform, entity.GetDouble(10), entity.GetDouble(20)), entity.GetDouble(40) * transform.Scale, LayerKey(layerName)), entity, layerName);
                        break;

                    case "ARC":
                    {
                        // Counter-clockwise from 50 to 51, turned with its block.
                        double turn = transform.Angle;
                        double start = entity.GetDouble(50) * Math.PI / 180 + turn;
                        double end = entity.GetDouble(51) * Math.PI / 180 + turn;
                        Add(page.Shapes.AddArc(ToPage(transform, entity.GetDouble(10), entity.GetDouble(20)), entity.GetDouble(40) * transform.Scale, start, end, LayerKey(layerName)), entity, layerName);
                        break;
                    }

                    case "TEXT":
                    case "MTEXT":
                    {
                        string text = entity.Type == "TEXT" ? entity.GetText(1, "") : MTextPlain(entity);
                        if (text.Length == 0)
                        {
                            break;
                        }
                        var shape = page.Shapes.AddText(ToPage(transform, entity.GetDouble(10), entity.GetDouble(20)), text, LayerKey(layerName));
                        double height = entity.GetDouble(40) * transform.Scale;
                        if (height > 0)
                        {
                            shape.TextFontHeight = (float)height;
                        }
                        int hAlign = entity.GetInt(72);
                        int vAlign = entity.GetInt(73);
                        if (entity.Type == "TEXT" && (hAlign != 0 || vAlign != 0) && entity.GetText(11) != null)
                        {
                            // An aligned text stands on its alignment point (11): 72 is left,
                            // centre, right (4 middle: centre), 73 baseline, bottom, middle, top.
                            int column = hAlign == 1 || hAlign == 4 ? 1 : hAlign == 2 ? 2 : 0;
                            int row = hAlign == 4 || vAlign == 2 ? 1 : vAlign == 3 ? 2 : 0;
                            shape.PinType = (SdoShapePinTypes)(row * 3 + column);
                            shape.Pin = ToPage(transform, entity.GetDouble(11), entity.GetDouble(21));
                        }
                        Add(shape, entity, layerName);
                        break;
                    }

                    case "INSERT":
                    {
                        if (depth < 16 && dxf.Blocks.TryGetValue(entity.GetText(2, "").Trim(), out var block))
                        {
                            double radian = entity.GetDouble(50) * Math.PI / 180;
                            double sx = entity.GetDouble(41, 1);
                            double sy = entity.GetDouble(42, 1);
                            var placement = new Transform { ScaleX = sx, ScaleY = sy, Cos = Math.Cos(radian), Sin = Math.Sin(radian) };
                            // The block's base point lands on the insertion point.
                            placement.Apply(-block.BaseX, -block.BaseY, out double bx, out double by);
                            placement.MoveX = entity.GetDouble(10) + bx;
                            placement.MoveY = entity.GetDouble(20) + by;
                            AddEntities(block.Entities, placement.Within(transform), depth + 1);
                        }
                        break;
                    }
                }
            }
        }

        private SdoPoint ToPage(Transform transform, double x, double y)
        {
            transform.Apply(x, y, out double rx, out double ry);
            return new SdoPoint(rx + offsetX, ry + offsetY);
        }

        private void AddPolyline(SdoPointCollection points, bool closed, DirectDXFStream.Entity entity, string layerName)
        {
            if (points.Count >= 2)
            {
                Add(page.Shapes.AddPolyline(points, closed, LayerKey(layerName)), entity, layerName);
            }
        }

        // The page layer of a DXF layer: the given one, else the page layer of that name (made when missing).
        private int LayerKey(string layerName)
        {
            if (targetLayer != null)
            {
                return targetLayer.Key;
            }
            string name = layerPrefix + layerName;
            return (page.Layers.ItemOfText(name) ?? page.Layers.Add(name)).Key;
        }

        // Gives the shape its colour and counts it.
        private void Add(SdoShape shape, DirectDXFStream.Entity entity, string layerName)
        {
            int index = colorIndex;
            if (index < 0)
            {
                index = entity.GetInt(62, 256);
                if (index == 0 || index == 256)
                {
                    // BYBLOCK / BYLAYER
                    index = dxf.Layers.TryGetValue(layerName, out int layerColor) ? layerColor : 7;
                }
            }
            Color color = AciColors.ToColor(index);
            shape.LineColor = color;
            if (shape is SdoTextShape text)
            {
                text.TextColor = color;
            }
            count++;
        }

        // MTEXT: its text (1 and 3 pieces) without the formatting codes; \P is a new line.
        private static string MTextPlain(DirectDXFStream.Entity entity)
        {
            var builder = new StringBuilder();
            foreach (var pair in entity.Pairs)
            {
                if (pair.Key == 3)
                {
                    builder.Append(pair.Value);
                }
            }
            builder.Append(entity.GetText(1, ""));
            string text = builder.ToString().Replace("\\P", "\n");
            text = Regex.Replace(text, @"\\[A-Za-z][^;\\{}]*;", "");
            return text.Replace("{", "").Replace("}", "");
        }
    }
}
