// Stand-in for C1.WPF.Excel.XLCell (ComponentOne): one cell of an NPOI sheet.
using System;
using System.Globalization;
using NPOI.SS.UserModel;

namespace C1.WPF.Excel
{
    /// <summary>
    /// Reads and writes one cell of an NPOI sheet by zero-based row and column. Value looks up the
    /// row and cell on each get and gives null when either is missing; it creates them only on set.
    /// CellValues reads a formula's cached result, date-formatted numbers as DateTime, strings and
    /// bools, and writes numbers as doubles and other objects as invariant text.
    /// </summary>
    public class XLCell
    {
        private readonly ISheet sheet;
        private readonly int row;
        private readonly int column;

        internal XLCell(ISheet sheet, int row, int column)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
        }

        /// <summary>
        /// The value: a double, string, bool or DateTime (a number shown as a date), the cached
        /// result of a formula, or null for an empty cell. Setting null empties the cell.
        /// </summary>
        public object Value
        {
            get
            {
                var cell = this.sheet.GetRow(this.row)?.GetCell(this.column);
                return cell == null ? null : CellValues.Read(cell);
            }
            set
            {
                var rowObj = this.sheet.GetRow(this.row) ?? this.sheet.CreateRow(this.row);
                var cell = rowObj.GetCell(this.column) ?? rowObj.CreateCell(this.column);
                CellValues.Write(cell, value);
            }
        }

        /// <summary>The value as text (invariant numbers), or "" for an empty cell.</summary>
        public string Text
        {
            get
            {
                var value = this.Value;
                return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }

    internal static class CellValues
    {
        public static object Read(ICell cell)
        {
            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        return cell.DateCellValue;
                    }
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return null;
            }
        }

        public static void Write(ICell cell, object value)
        {
            switch (value)
            {
                case null:
                    cell.SetBlank();
                    break;
                case string s:
                    cell.SetCellValue(s);
                    break;
                case bool b:
                    cell.SetCellValue(b);
                    break;
                case DateTime d:
                    cell.SetCellValue(d);
                    break;
                case IConvertible c when IsNumber(value):
                    cell.SetCellValue(c.ToDouble(CultureInfo.InvariantCulture));
                    break;
                default:
                    cell.SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
            }
        }

        private static bool IsNumber(object value)
        {
            return value is double || value is float || value is decimal || value is int || value is long
                || value is short || value is byte || value is uint || value is ulong || value is ushort || value is sbyte;
        }
    }
}
