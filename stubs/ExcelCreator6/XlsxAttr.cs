// Stand-in for ExcelCreator6's cell attribute object (Attr: borders, alignment, Joint, Fit, Format) and its enums, over NPOI styles.
using System;
using System.Collections.Generic;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace ExcelCreator6
{
    /// <summary>
    /// Formats a block of cells by giving each cell a changed copy of its current style, shared
    /// through CellStyles. The cache key is the style's index plus a change string, such as side,
    /// border style and colour, so cells that start with the same style and get the same change
    /// share one new style instead of each making one. Border methods touch only the cells along
    /// one edge, while alignment, wrap and format touch the whole block, creating missing cells.
    /// Joint first removes every merged region that overlaps the block, then merges the block when
    /// it spans more than one cell. Any border style but Hair is drawn Thin, and both vertical
    /// values give centred.
    /// </summary>
    public class XlsxAttr
    {
        private readonly XlsxRange range;

        internal XlsxAttr(XlsxRange range)
        {
            this.range = range;
        }

        /// <summary>Draws a line along the top edge of the block.</summary>
        public void LineTop(xlBorderStyle style, xlColor color)
        {
            this.Apply(this.range.Column1, this.range.Row1, this.range.Column2, this.range.Row1, "T", style, color);
        }

        /// <summary>Draws a line along the bottom edge of the block.</summary>
        public void LineBottom(xlBorderStyle style, xlColor color)
        {
            this.Apply(this.range.Column1, this.range.Row2, this.range.Column2, this.range.Row2, "B", style, color);
        }

        /// <summary>Draws a line along the left edge of the block.</summary>
        public void LineLeft(xlBorderStyle style, xlColor color)
        {
            this.Apply(this.range.Column1, this.range.Row1, this.range.Column1, this.range.Row2, "L", style, color);
        }

        /// <summary>Draws a line along the right edge of the block.</summary>
        public void LineRight(xlBorderStyle style, xlColor color)
        {
            this.Apply(this.range.Column2, this.range.Row1, this.range.Column2, this.range.Row2, "R", style, color);
        }

        public xlPosHorz PosHorz
        {
            set { this.ApplyAll("H" + (int)value, s => s.Alignment = ToHorizontal(value)); }
        }

        public xlPosVert PosVert
        {
            set { this.ApplyAll("V" + (int)value, s => s.VerticalAlignment = ToVertical(value)); }
        }

        /// <summary>Wraps the text so that all of it shows.</summary>
        public bool Fit
        {
            set { this.ApplyAll("W" + value, s => s.WrapText = value); }
        }

        /// <summary>Number format, e.g. "0.0" or "@".</summary>
        public string Format
        {
            set
            {
                short format = this.range.Styles.Format(value);
                this.ApplyAll("F" + format, s => s.DataFormat = format);
            }
        }

        /// <summary>Merges the block into one cell (true) or splits merged cells inside it (false).</summary>
        public bool Joint
        {
            set
            {
                var sheet = this.range.Sheet;
                var block = new CellRangeAddress(this.range.Row1, this.range.Row2, this.range.Column1, this.range.Column2);
                for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
                {
                    if (sheet.GetMergedRegion(i).Intersects(block))
                    {
                        sheet.RemoveMergedRegion(i);
                    }
                }
                if (value && block.NumberOfCells > 1)
                {
                    sheet.AddMergedRegion(block);
                }
            }
        }

        private void Apply(int c1, int r1, int c2, int r2, string side, xlBorderStyle style, xlColor color)
        {
            var border = ToBorder(style);
            short colorIndex = (short)color;
            this.ApplyBlock(c1, r1, c2, r2, side + (int)style + "/" + colorIndex, s =>
            {
                switch (side)
                {
                    case "T":
                        s.BorderTop = border;
                        s.TopBorderColor = colorIndex;
                        break;
                    case "B":
                        s.BorderBottom = border;
                        s.BottomBorderColor = colorIndex;
                        break;
                    case "L":
                        s.BorderLeft = border;
                        s.LeftBorderColor = colorIndex;
                        break;
                    default:
                        s.BorderRight = border;
                        s.RightBorderColor = colorIndex;
                        break;
                }
            });
        }

        private void ApplyAll(string change, Action<ICellStyle> modify)
        {
            this.ApplyBlock(this.range.Column1, this.range.Row1, this.range.Column2, this.range.Row2, change, modify);
        }

        private void ApplyBlock(int c1, int r1, int c2, int r2, string change, Action<ICellStyle> modify)
        {
            for (int r = r1; r <= r2; r++)
            {
                for (int c = c1; c <= c2; c++)
                {
                    var cell = this.range.GetOrCreateCell(r, c);
                    cell.CellStyle = this.range.Styles.Changed(cell.CellStyle, change, modify);
                }
            }
        }

        private static BorderStyle ToBorder(xlBorderStyle style)
        {
            switch (style)
            {
                case xlBorderStyle.Hair:
                    return BorderStyle.Hair;
                default:
                    return BorderStyle.Thin;
            }
        }

        private static HorizontalAlignment ToHorizontal(xlPosHorz value)
        {
            switch (value)
            {
                case xlPosHorz.xlPosHorzCenter:
                    return HorizontalAlignment.Center;
                case xlPosHorz.xlPosHorzRight:
                    return HorizontalAlignment.Right;
                case xlPosHorz.xlPosHorzJCenter:
                    return HorizontalAlignment.CenterSelection;
                default:
                    return HorizontalAlignment.General;
            }
        }

        private static VerticalAlignment ToVertical(xlPosVert value)
        {
            // Both names that the callers use mean the middle of the cell.
            return VerticalAlignment.Center;
        }
    }

    /// <summary>
    /// The styles of one workbook: a cell's style changed in one way is looked up before a new
    /// one is made, so a report does not run out of styles.
    /// </summary>
    internal class CellStyles
    {
        private readonly IWorkbook workbook;
        private readonly Dictionary<string, ICellStyle> changed = new Dictionary<string, ICellStyle>();

        public CellStyles(IWorkbook workbook)
        {
            this.workbook = workbook;
        }

        public ICellStyle Changed(ICellStyle current, string change, Action<ICellStyle> modify)
        {
            string key = current.Index + "|" + change;
            if (!this.changed.TryGetValue(key, out var style))
            {
                style = this.workbook.CreateCellStyle();
                style.CloneStyleFrom(current);
                modify(style);
                this.changed[key] = style;
            }
            return style;
        }

        public short Format(string format)
        {
            return this.workbook.CreateDataFormat().GetFormat(format);
        }
    }

    public enum xlBorderStyle
    {
        xlBorderStyleContinuous = 1,
        xlThin = 2,
        Thin = 3,
        Hair = 4,
    }

    /// <summary>Colours by their palette index.</summary>
    public enum xlColor : short
    {
        Black = 8,
        xlColorBlack = 8,
    }

    public enum xlPosHorz
    {
        xlPosHorzGeneral = 0,
        xlPosHorzCenter = 2,
        xlPosHorzRight = 3,
        xlPosHorzJCenter = 4,
    }

    public enum xlPosVert
    {
        xlPosVertCenter = 1,
        xlPosVertMiddle = 2,
    }
}
