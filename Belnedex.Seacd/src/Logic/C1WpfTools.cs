/*
 * Reads column headers and widths from the first row of a C1 Excel sheet into ColumnInfo objects,
 * converting each width from twips to pixels and stopping at the first blank header cell.
 */
using System.Collections.Generic;
using C1.WPF.Excel;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Logic
{
    public static class C1WpfTools
    {
        /// <summary>
        /// 列情報リストを取得する
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public static IList<ColumnInfo> LoadColumnInfos(XLSheet sheet)
        {
            var columnInfos = new List<ColumnInfo>();

            for (int columnIndex = 0; columnIndex < sheet.Columns.Count; columnIndex++)
            {
                // A blank or whitespace header ends the list, so any columns after a gap in row 0
                // are never read.
                if (string.IsNullOrWhiteSpace(sheet[0, columnIndex].Text))
                {
                    break;
                }
                int width = C1XLBook.TwipsToPixels(sheet.Columns[columnIndex].Width);
                var columnInfo = new ColumnInfo(sheet[0, columnIndex].Text, width);
                columnInfos.Add(columnInfo);
            }

            return columnInfos;
        }
    }
}
