/*
 * Reads one named sheet of a C1 workbook into a new collection. Row 0 gives the column names, and
 * each later row becomes a RowInfo that the caller's delegate turns into an item. Rows whose cells
 * are all empty are left out, and so are items the delegate returns as null. A missing sheet
 * raises InvalidDataException.
 */
using System.Collections.Generic;
using System.IO;
using C1.WPF.Excel;

namespace Belnedex.DoRecord
{
    public static partial class ExcelDBTools
    {
        /// <summary>
        /// シートを読み、2 行目からの各行を要素にした一覧を返す (すべて空の行は飛ばす)。
        /// </summary>
        /// <param name="book">ワークブック</param>
        /// <param name="filePath">ワークブックのファイル (エラーの表示用)</param>
        /// <param name="sheetName">シート名</param>
        /// <param name="createRowItem">1 行から要素を作る処理</param>
        /// <param name="args">createRowItem に渡す引数</param>
        public static TList LoadSheet<TList, TItem>(C1XLBook book, string filePath, string sheetName,
            CreateRowItemDelegate<TItem> createRowItem, object args = null)
            where TList : ICollection<TItem>, new()
        {
            XLSheet sheet = book.Sheets[sheetName];
            if (sheet == null)
            {
                throw new InvalidDataException("シートがありません: " + sheetName + " (" + filePath + ")");
            }

            // The sheet's column count is used for the header and for every data row, so each
            // RowInfo has one value per header column.
            int columnCount = sheet.Columns.Count;
            var fieldNames = new List<string>();
            for (int column = 0; column < columnCount; column++)
            {
                var name = sheet[0, column].Value;
                // Names are trimmed, and blank header cells stay as null entries so that name
                // positions keep matching value positions.
                fieldNames.Add(name == null ? null : name.ToString().Trim());
            }

            var list = new TList();
            for (int row = 1; row < sheet.Rows.Count; row++)
            {
                var values = new List<object>();
                bool isEmpty = true;
                for (int column = 0; column < columnCount; column++)
                {
                    object value = sheet[row, column].Value;
                    // An empty string is stored as null, so a row of empty strings is skipped like
                    // a row of blank cells.
                    if (value is string && ((string)value).Length == 0)
                    {
                        value = null;
                    }
                    isEmpty &= (value == null);
                    values.Add(value);
                }
                if (isEmpty)
                {
                    continue;
                }

                TItem item = createRowItem(new RowInfo(fieldNames, values), args);
                if (item != null)
                {
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
