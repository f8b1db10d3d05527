// Stand-in for ExcelCreator6's cell/range object (Cell/Pos results: Value, Str, ColWidth, RowHeight, Attr), over NPOI.
using System;
using System.Globalization;
using NPOI.SS.UserModel;

namespace ExcelCreator6
{
    /// <summary>A cell or a block of cells on one sheet; Value and Str address its first cell.</summary>
    public class XlsxRange
    {
        internal XlsxRange(ISheet sheet, CellStyles styles, int column1, int row1, int column2, int row2)
        {
            this.Sheet = sheet;
            this.Styles = styles;
            this.Column1 = Math.Min(column1, column2);
            this.Row1 = Math.Min(row1, row2);
            this.Column2 = Math.Max(column1, column2);
            this.Row2 = Math.Max(row1, row2);
        }

        internal ISheet Sheet { get; }

        internal CellStyles Styles { get; }

        internal int Column1 { get; }

        internal int Row1 { get; }

        internal int Column2 { get; }

        internal int Row2 { get; }

        /// <summary>
        /// The first cell's value: a double, string or bool (a formula gives its last result),
        /// null when empty. Setting writes it to every cell of the block; null or "" empties them.
        /// </summary>
        public object Value
        {
            get
            {
                var cell = this.Sheet.GetRow(this.Row1)?.GetCell(this.Column1);
                return cell == null ? null : ReadValue(cell);
            }
            set
            {
                for (int r = this.Row1; r <= this.Row2; r++)
                {
                    for (int c = this.Column1; c <= this.Column2; c++)
                    {
                        WriteValue(this.GetOrCreateCell(r, c), value);
                    }
                }
            }
        }

        /// <summary>The first cell's value as text ("" when empty); numbers to 15 digits, invariant.</summary>
        public string Str
        {
            get
            {
                var value = this.Value;
                if (value == null)
                {
                    return string.Empty;
                }
                if (value is double d)
                {
                    return d.ToString("G15", CultureInfo.InvariantCulture);
                }
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>Width of the first column, in characters.</summary>
        public double ColWidth
        {
            get { return this.Sheet.GetColumnWidth(this.Column1) / 256.0; }
            set
            {
                for (int c = this.Column1; c <= this.Column2; c++)
                {
                    this.Sheet.SetColumnWidth(c, (int)Math.Round(value * 256));
                }
            }
        }

        /// <summary>Height of the first row, in points.</summary>
        public double RowHeight
        {
            get
            {
                var row = this.Sheet.GetRow(this.Row1);
                return row == null ? this.Sheet.DefaultRowHeightInPoints : row.HeightInPoints;
            }
            set
            {
                for (int r = this.Row1; r <= this.Row2; r++)
                {
                    (this.Sheet.GetRow(r) ?? this.Sheet.CreateRow(r)).HeightInPoints = (float)value;
                }
            }
        }

        /// <summary>Formats of the block: borders, alignment, merging, number format.</summary>
        public XlsxAttr Attr
        {
            get { return new XlsxAttr(this); }
        }

        /// <summary>Images anchored at the block's first cell.</summary>
        public XlsxDrawing Drawing
        {
            get { return new XlsxDrawing(this); }
        }

        internal ICell GetOrCreateCell(int row, int column)
        {
            var rowObj = this.Sheet.GetRow(row) ?? this.Sheet.CreateRow(row);
            return rowObj.GetCell(column) ?? rowObj.CreateCell(column);
        }

        private static object ReadValue(ICell cell)
        {
            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return null;
            }
        }

        private static void WriteValue(ICell cell, object value)
        {
            switch (value)
            {
                case null:
                    cell.SetBlank();
                    break;
                case string s when s.Length == 0:
                    cell.SetBlank();
                    break;
                case string s:
                    cell.SetCellValue(s);
                    break;
                case bool b:
                    cell.SetCellValue(b);
                    break;
                case DateTime dt:
                    cell.SetCellValue(dt);
                    break;
                case double _:
                case float _:
                case decimal _:
                case int _:
                case long _:
                case short _:
                case byte _:
                case uint _:
                case ulong _:
                case ushort _:
                case sbyte _:
                    cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                default:
                    cell.SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
            }
        }
    }
}
