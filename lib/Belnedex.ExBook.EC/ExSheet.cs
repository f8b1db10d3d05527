/*
 * Wraps one sheet of an ExBook together with its numbered marker positions. Values are written
 * through the book's shared XlsxCreator. Row copying, row deletion, page breaks and AddPage take
 * the NPOI sheet from the book, so each call moves the workbook to the side it needs. Sheet
 * operations find the sheet by its current position in the book's list, and the row operations
 * move the markers in step with the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelCreator6;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Belnedex.ExBook.EC
{
    /// <summary>
    /// 帳票のシート。テンプレートのマーカー（「#番号」のセル）で位置を引いて値を書きます。
    /// 行の挿入・削除やページの追加ではマーカーの位置も一緒に動きます。
    /// </summary>
    public class ExSheet
    {
        private readonly ExBook book;

        /// <summary>
        /// Owned by this sheet alone: clones get a deep copy, so shifting markers here moves no
        /// other sheet's markers.
        /// </summary>
        private readonly Dictionary<int, Marker> markers;

        internal ExSheet(ExBook book, Dictionary<int, Marker> markers)
        {
            this.book = book;
            this.markers = markers;
        }

        /// <summary>マーカーの位置（0 始まり）</summary>
        internal class Marker
        {
            public int Row { get; set; }

            public int Col { get; set; }
        }

        /// <summary>最後に知ったシート名（外からシートを消されたときの照合用）</summary>
        internal string CachedName { get; set; }

        /// <summary>AddPage で複写する、開いたときのシートの写しの名前</summary>
        internal string PristineSheetName { get; set; }

        /// <summary>開いたときの 1 ページの最終行（マーカー 99 の行、無ければシートの最終行）</summary>
        internal int TemplatePageLastRow { get; set; }

        /// <summary>開いたときのマーカーの位置（AddPage で新しいページに置く位置）</summary>
        internal Dictionary<int, Marker> TemplateMarkers { get; set; }

        internal const int PageLastRowKey = 99;

        /// <summary>このシートを含むシートの並び</summary>
        public ExSheetCollection OwnerCollection
        {
            get { return this.book.Sheets; }
        }

        /// <summary>シート名</summary>
        public string Text
        {
            get
            {
                this.CachedName = this.book.GetSheetName(this.Index);
                return this.CachedName;
            }
            set
            {
                this.book.SetSheetName(this.Index, value);
                this.CachedName = value;
            }
        }

        /// <summary>このシートを現在のシートにした ExcelCreator</summary>
        public XlsxCreator XlBook
        {
            get
            {
                int index = this.Index;
                var creator = this.book.XlBook;
                // The creator is shared by every sheet, so its current sheet is set on every
                // access; a creator kept from an earlier access may point at another sheet by now.
                creator.SheetNo = index;
                return creator;
            }
        }

        private int Index
        {
            get { return this.book.IndexOf(this); }
        }

        /// <summary>ブックを開いたときに表示するシートにします。</summary>
        public void Activate()
        {
            this.XlBook.ActiveSheet = this.Index;
        }

        /// <summary>マーカーの行</summary>
        public int GetRow(int key)
        {
            return this.GetMarker(key).Row;
        }

        /// <summary>マーカーの列</summary>
        public int GetCol(int key)
        {
            return this.GetMarker(key).Col;
        }

        /// <summary>マーカーのセルに値を書きます。</summary>
        public void SetValue(int key, object value)
        {
            this.SetValue(key, 0, 0, value);
        }

        /// <summary>マーカーのセルから row 行下・col 列右のセルに値を書きます（null は空にします）。</summary>
        public void SetValue(int key, int row, int col, object value)
        {
            var marker = this.GetMarker(key);
            // Pos takes the column first: with a marker at row 5, column 2, SetValue(key, 1, 3, v)
            // writes to row 6, column 5.
            this.XlBook.Pos(marker.Col + col, marker.Row + row).Value = value;
        }

        /// <summary>
        /// sourceRow から count 行を destRow に複写します。insert なら destRow 以下を下にずらして挿入します。
        /// </summary>
        public void CopyRow(int sourceRow, int count, int destRow, bool insert)
        {
            var sheet = this.Book.GetSheetAt(this.Index);
            if (insert)
            {
                ShiftDown(sheet, destRow, count);
                this.MoveMarkers(destRow, count);
                // After the insert has shifted rows, a source at or below destRow has moved down
                // by count; copying 2 rows from 10 to 4 reads them from row 12.
                if (sourceRow >= destRow)
                {
                    sourceRow += count;
                }
            }
            SheetRows.Copy(sheet, sourceRow, count, sheet, destRow);
        }

        /// <summary>row から count 行を削除し、下の行を上に詰めます。</summary>
        public void DeleteRow(int row, int count)
        {
            var sheet = this.Book.GetSheetAt(this.Index);
            SheetRows.Clear(sheet, row, count);
            // Rows are shifted up only when something lies below the deleted block, and their
            // heights are kept.
            if (row + count <= sheet.LastRowNum)
            {
                sheet.ShiftRows(row + count, sheet.LastRowNum, -count, true, false);
            }
            foreach (var marker in this.markers.Values)
            {
                // Markers below the block move up by count, and markers inside it move to its
                // first row: deleting 3 rows at 5 moves row 9 to 6 and row 6 to 5.
                if (marker.Row >= row + count)
                {
                    marker.Row -= count;
                }
                else if (marker.Row >= row)
                {
                    marker.Row = row;
                }
            }
        }

        /// <summary>セル (row, col) の上と左に改ページを入れます（0 の行・列には入れません）。</summary>
        public void SetPageBreak(int row, int col)
        {
            var sheet = this.Book.GetSheetAt(this.Index);
            if (row > 0)
            {
                // A row break sits after the given index, so row - 1 puts the break above row.
                sheet.SetRowBreak(row - 1);
            }
            if (col > 0)
            {
                sheet.SetColumnBreak(col - 1);
            }
        }

        /// <summary>
        /// テンプレートの 1 ページ（開いたときの先頭からマーカー 99 の行まで）を今のページ（マーカー 99 の行まで）の
        /// 下に複写し、マーカーをその新しいページの同じ位置に移します。
        /// </summary>
        public void AddPage()
        {
            var pristine = this.book.GetPristineSheet(this);
            if (pristine == null)
            {
                throw new InvalidOperationException("保存後のブックにはページを追加できません。");
            }
            // Rows 0 to TemplatePageLastRow form one page, so a marker 99 at row 29 makes a 30-row
            // page.
            int pageRows = this.TemplatePageLastRow + 1;
            var sheet = this.Book.GetSheetAt(this.Index);
            // The new page starts right under the current page-end marker, or under the last used
            // row when there is no marker 99. Rows there are overwritten, not pushed down.
            int pageTop = this.markers.TryGetValue(PageLastRowKey, out var last) ? last.Row + 1 : sheet.LastRowNum + 1;
            SheetRows.Copy(pristine, 0, pageRows, sheet, pageTop);
            foreach (var item in this.TemplateMarkers)
            {
                // Every template marker is placed afresh on the new page, including 99, so the
                // next call appends below this page: with 99 at row 29, new pages start at rows
                // 30, then 60. Markers absent from the template keep their positions.
                this.markers[item.Key] = new Marker { Row = item.Value.Row + pageTop, Col = item.Value.Col };
            }
        }

        internal ExSheet CloneFor(string name)
        {
            var copy = new ExSheet(this.book, CopyMarkers(this.markers));
            copy.CachedName = name;
            copy.PristineSheetName = this.PristineSheetName;
            copy.TemplatePageLastRow = this.TemplatePageLastRow;
            // The template markers are shared, not copied; AddPage only reads them.
            copy.TemplateMarkers = this.TemplateMarkers;
            return copy;
        }

        private NPOI.XSSF.UserModel.XSSFWorkbook Book
        {
            get { return this.book.Workbook; }
        }

        private Marker GetMarker(int key)
        {
            if (!this.markers.TryGetValue(key, out var marker))
            {
                throw new KeyNotFoundException(string.Format("シート「{0}」にマーカー #{1} がありません。", this.CachedName, key));
            }
            return marker;
        }

        internal static Dictionary<int, Marker> CopyMarkers(Dictionary<int, Marker> markers)
        {
            return markers.ToDictionary(item => item.Key, item => new Marker { Row = item.Value.Row, Col = item.Value.Col });
        }

        private void MoveMarkers(int fromRow, int count)
        {
            foreach (var marker in this.markers.Values.Where(item => item.Row >= fromRow))
            {
                marker.Row += count;
            }
        }

        private static void ShiftDown(ISheet sheet, int fromRow, int count)
        {
            // ShiftRows is skipped when fromRow is below the last used row, since there is nothing
            // to move.
            if (fromRow <= sheet.LastRowNum)
            {
                sheet.ShiftRows(fromRow, sheet.LastRowNum, count, true, false);
            }
        }
    }
}
