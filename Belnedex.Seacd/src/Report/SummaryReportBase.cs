/*
 * Fills an Excel template sheet with a title and a table of records, and offers helpers for naming
 * sheets. Subclasses fill tableRecordList with one dictionary per row, keyed by column index.
 * UpdateSheet then writes the title, adds rows by copying when there are more records than
 * template rows, and writes each value. The name helpers replace characters from
 * InvalidSheetNameChars, test whether a name is taken and find the first free prefix-plus-number
 * name. The last two compare names through EqualsIgnoreWidthCase, ignoring case and width. Title
 * and paper size come from the wrapped report.
 */
using Belnedex.EqDataModel;
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// サマリーレポートの基底クラスを表します。
    /// </summary>
    public abstract class SummaryReportBase : ReportSheetBase, IReport
    {
        /// <summary>
        /// Excelで使用できるシート名の最大長を表します。
        /// </summary>
        public readonly int ExcelSheetNameMaxLength = 31;

        /// <summary>
        /// Title and PaperSizeType are read from this report on each access.
        /// </summary>
        private IReport reportBase;

        public SummaryReportBase(PageNumber pageNumber, IReport reportBase, string templateFileName)
            : base(pageNumber)
        {
            this.reportBase = reportBase;
            // Starts empty, so UpdateSheet writes only the title until a subclass adds records.
            this.tableRecordList = new List<IDictionary<int, object>>();

            // The template name given by the subclass is resolved against the shared template
            // directory.
            TemplateFilePath = Path.Combine(ReportCommands.reportTemplateDirPath, templateFileName);
        }

        public string Title => reportBase.Title;

        public ModelConstants.PaperSizeTypes PaperSizeType => reportBase.PaperSizeType;

        public string TemplateFilePath { get; }

        protected IList<IDictionary<int, object>> tableRecordList;
        public IList<IDictionary<int, object>> TableRecordList => tableRecordList;

        /// <summary>
        /// エラーが存在するかどうかを取得または設定します。
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// エラーメッセージを取得または設定します。
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// タイトルを取得または設定します。
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Holds both half-width and full-width forms, plus straight and curly apostrophes;
        /// InvalidCharsReplaceSheetName replaces each of them.
        /// </summary>
        private static readonly char[] InvalidSheetNameChars = { ':', '\\', '/', '?', '*', '[', ']', '：', '￥', '／', '？', '＊', '［', '］', '＼', '\'', '’' };

        /// <summary>
        /// セルの列名を表します。
        /// </summary>
        public enum CellKeys
        {
            表タイトル = 0,
            ヘッダー先頭行 = 1,
            レコード先頭行 = 2,
            レコード最終行 = 3,
            フッター先頭行 = 4,
            最終行 = 99,
        }

        /// <summary>
        /// シートを更新します。
        /// </summary>
        /// <param name="sheet">対象のシート。</param>
        /// <returns>
        /// True:成功 False:失敗。
        /// </returns>
        public override bool UpdateSheet(ExSheet sheet)
        {
            // The leading 0 has the same value as CellKeys.表タイトル.
            sheet.SetValue(0, 0, 0, Title);

            // Row positions are looked up from the template's markers: key 2 is the first record
            // row and key 3 the last record row.
            var topRecordRow = sheet.GetRow(2);
            var bottomRow = sheet.GetRow(3);
            // Example: first record row 5 and last record row 9 give 5 template rows; 8 records then need
            // 3 more rows.
            var templateRows = bottomRow - topRecordRow + 1; //テンプレート行数
            // Rows are only added, never removed, so with fewer records than template rows the
            // extra template rows are left as they are.
            if (TableRecordList.Count > templateRows)
            {
                //　テンプレートで用意した行数を超えるデータを挿入する場合
                int insertCount = TableRecordList.Count - templateRows;
                // Each pass calls CopyRow with the same source and target, so the block grows from
                // the row just below the first record row. For example, topRecordRow 5 and
                // insertCount 3 give three copies of row 6 to row 7.
                InsertRow(sheet, topRecordRow + 1, insertCount);
            }

            // Record i goes to offset i from the first record row (key 2), and each dictionary key
            // gives the column number.
            for (int i = 0; i < TableRecordList.Count; i++)
            {
                var record = TableRecordList[i];
                foreach (var col in record)
                {
                    var colNum = col.Key;
                    if (record.ContainsKey(colNum))
                    {
                        var colData = col.Value;
                        sheet.SetValue(2, i, colNum, colData);
                    }
                }
            }
            // Returns true on every path; a failure would surface only as an exception from the
            // sheet calls.
            return true;
        }

        /// <summary>
        /// 指定された行−以下を挿入します。
        /// </summary>
        /// <param name="sheet">対象のシート。</param>
        /// <param name="insertRowIndex">挿入指定行。</param>
        /// <param name="insertCount">挿入行数。</param>
        public static void InsertRow(ExSheet sheet, int insertRowIndex, int insertCount)
        {
            for (int i = 0; i < insertCount; i++)
            {
                sheet.CopyRow(insertRowIndex, 1, insertRowIndex + 1, true);
            }
        }

        /// <summary>
        /// Excelで使用不可能な文字を置換します。
        /// </summary>
        /// <param name="name">対象文字列。</param>
        /// <param name="replaceValue">置換え文字（省略時は「_」）。</param>
        /// <returns>処理結果文字列。</returns>
        public static string InvalidCharsReplaceSheetName(string name, char replaceValue = '_')
        {
            // A null or empty name is returned unchanged.
            if (!string.IsNullOrEmpty(name))
            {
                foreach (char ch in InvalidSheetNameChars)
                {
                    // Each listed character is replaced in turn; for example, "A/B：C" becomes
                    // "A_B_C".
                    name = name.Replace(ch, replaceValue);
                }
            }
            return name;
        }

        /// <summary>
        /// 指定されたシート名が、シート名リストに存在するかどうかを判断します。
        /// Excelは大文字小文字を区別しない仕様に対応するため、
        /// ストリングテーブルによる比較を行います。
        /// </summary>
        /// <param name="sheetNameList">シート名リスト。</param>
        /// <param name="searchSheetName">指定されたシート名。</param>
        /// <returns>
        /// True:存在する False:存在しない。
        /// </returns>
        public static bool SheetExists(IEnumerable<string> sheetNameList, string searchSheetName)
        {
            // An empty list, or a null or empty search name, counts as not found.
            if (!sheetNameList.Any() || string.IsNullOrEmpty(searchSheetName))
            {
                return false;
            }

            foreach (var item in sheetNameList)
            {
                // Matching ignores case and width, so "ＳＨＥＥＴ１" matches "Sheet1".
                if (EqualsIgnoreWidthCase(item, searchSheetName))
                {
                    // 大文字小文字を区別せずに同じシート名が存在するためNG
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// シート名リストから、指定プレフィックス＋番号の見つからない最初のシート名を返します。
        /// </summary>
        /// <param name="numberList">検索シート名リスト。</param>
        /// <param name="prefix">プレフィックス。</param>
        /// <param name="startNumber">開始番号（省略時は 1）。</param>
        /// <param name="endNumber">終了番号（省略時は上限なし）。</param>
        /// <returns>欠損番号。</returns>
        public static string GetMissingNumber(IEnumerable<string> numberList, string prefix, int startNumber = 1, int endNumber = int.MaxValue - 1)
        {
            string result = null;
            // The set drops only exact duplicates, because its equality is ordinal; the Any scan
            // below still compares with case and width ignored.
            var nume = new HashSet<string>(numberList);  // 数え上げ
            // The default end of int.MaxValue - 1 lets the loop stop once i reaches int.MaxValue;
            // with int.MaxValue the test would always hold. Example: prefix "Sheet" and list
            // {"Sheet1", "ｓｈｅｅｔ2"} give "Sheet3". If every number up to endNumber is taken, null
            // is returned.
            for (int i = startNumber; i <= endNumber; i++)
            {
                var value = prefix + i;
                if (!nume.Any(item => EqualsIgnoreWidthCase(item, value)))
                {
                    result = value;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 指定された文字列が、大文字小文字 半角全角を無視して等しいかどうか判断します。
        /// </summary>
        /// <param name="s1">文字列1。</param>
        /// <param name="s2">文字列2。</param>
        /// <returns>
        /// True:等しい False:等しくない。
        /// </returns>
        public static bool EqualsIgnoreWidthCase(string s1, string s2)
        {
            // Null and empty are treated alike, so null and "" are equal, while an empty string
            // never equals a non-empty one.
            if (string.IsNullOrEmpty(s1) && string.IsNullOrEmpty(s2))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
            {
                var compareInfo = CultureTools.CultureInfoJaJp.CompareInfo;
                // With the ja-JP CompareInfo, "ａｂｃ" equals "ABC". Hiragana and katakana still
                // differ, since IgnoreKanaType is not set.
                return compareInfo.Compare(s1, s2, System.Globalization.CompareOptions.IgnoreCase | System.Globalization.CompareOptions.IgnoreWidth) == 0;
            }
            return false;
        }
    }
}
