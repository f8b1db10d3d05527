/*
 * Copies and clears blocks of rows on NPOI sheets, carrying values, formula text, cell and row
 * styles, row heights and merged regions. Copy first clears the destination block with Clear, so
 * rows that are empty in the source end up absent in the destination rather than keeping their old
 * content.
 */
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Belnedex.ExBook.EC
{
    /// <summary>
    /// 行の複写と消去（値・数式・書式・行の高さ・結合セル）。
    /// </summary>
    internal static class SheetRows
    {
        /// <summary>
        /// source の sourceRow から count 行を dest の destRow に上書きで複写します（同じブックのシート同士）。
        /// </summary>
        internal static void Copy(ISheet source, int sourceRow, int count, ISheet dest, int destRow)
        {
            Clear(dest, destRow, count);
            for (int i = 0; i < count; i++)
            {
                var from = source.GetRow(sourceRow + i);
                if (from == null)
                {
                    continue;
                }
                var to = dest.GetRow(destRow + i) ?? dest.CreateRow(destRow + i);
                to.Height = from.Height;
                if (from.RowStyle != null)
                {
                    to.RowStyle = from.RowStyle;
                }
                foreach (var cell in from.Cells)
                {
                    CopyCell(cell, to.CreateCell(cell.ColumnIndex));
                }
            }
            // Only merged regions lying wholly inside the source block are copied, shifted by the
            // row offset. Copying 30 rows from 0 to 30 turns a region on rows 2 to 3 into one on
            // rows 32 to 33, while a region on rows 28 to 31 is not copied.
            for (int i = 0; i < source.NumMergedRegions; i++)
            {
                var region = source.GetMergedRegion(i);
                if (region.FirstRow >= sourceRow && region.LastRow < sourceRow + count)
                {
                    int offset = destRow - sourceRow;
                    dest.AddMergedRegion(new CellRangeAddress(region.FirstRow + offset, region.LastRow + offset, region.FirstColumn, region.LastColumn));
                }
            }
        }

        /// <summary>row から count 行の内容と、その中に収まる結合セルを消します。</summary>
        internal static void Clear(ISheet sheet, int row, int count)
        {
            // Regions are removed from the highest index down, because each removal shifts the
            // indexes after it; regions only partly inside the block are kept.
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                var region = sheet.GetMergedRegion(i);
                if (region.FirstRow >= row && region.LastRow < row + count)
                {
                    sheet.RemoveMergedRegion(i);
                }
            }
            for (int r = row; r < row + count; r++)
            {
                var existing = sheet.GetRow(r);
                if (existing != null)
                {
                    sheet.RemoveRow(existing);
                }
            }
        }

        private static void CopyCell(ICell from, ICell to)
        {
            // Styles are assigned as objects, not cloned, which needs source and target in the
            // same workbook.
            to.CellStyle = from.CellStyle;
            switch (from.CellType)
            {
                case CellType.Numeric:
                    to.SetCellValue(from.NumericCellValue);
                    break;
                case CellType.String:
                    to.SetCellValue(from.RichStringCellValue);
                    break;
                case CellType.Boolean:
                    to.SetCellValue(from.BooleanCellValue);
                    break;
                case CellType.Formula:
                    to.SetCellFormula(from.CellFormula);
                    break;
                case CellType.Error:
                    to.SetCellErrorValue(from.ErrorCellValue);
                    break;
                default:
                    to.SetBlank();
                    break;
            }
        }
    }
}
