/*
 * Keeps one workbook that is handed between NPOI's XSSFWorkbook, used for sheet and row structure,
 * and ExcelCreator's XlsxCreator, used for cell values; isCreatorHolding tells which side has it.
 * Open reads each sheet's marker cells into an ExSheet and appends a very hidden copy of every
 * sheet. AddPage copies pages from these copies and SaveAs removes them. The tracked ExSheet list
 * leaves out the copies at the end of the book and is rebuilt by name when the sheet count changes
 * behind its back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExcelCreator6;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Belnedex.ExBook.EC
{
    /// <summary>
    /// テンプレートから帳票を作るブック。
    /// <para>
    /// テンプレートの値が「#番号」のセルはマーカーで、開いたときに読み取って空にします。シートはマーカー番号で
    /// 行・列を引き（ExSheet.GetRow / GetCol）、その位置から値を書きます（ExSheet.SetValue）。マーカー 99 は
    /// 1 ページの最終行です（ExSheet.AddPage）。
    /// </para>
    /// <para>
    /// セルの値・書式は XlBook（ExcelCreator）で書き、行やシートの複写・削除・改ページはブックを直接扱います。
    /// 両者は開いたブックそのものを受け渡します（ファイルは介しません）。
    /// </para>
    /// </summary>
    public class ExBook
    {
        /// <summary>AddPage で複写するための、開いたときのシートの写し（非表示・保存時に除く）の名前の頭</summary>
        private const string PristineSheetPrefix = "~ExBook";

        private readonly XlsxCreator creator = new XlsxCreator();

        private readonly List<ExSheet> sheets = new List<ExSheet>();

        private XSSFWorkbook workbook;

        /// <summary>
        /// True while the workbook is attached to the creator. The workbook field is then null, so
        /// every member must go through the creator or take the book back first.
        /// </summary>
        private bool isCreatorHolding;

        /// <summary>ブックの最後にあるテンプレートの写しの数</summary>
        private int pristineCount;

        public ExBook()
        {
            this.Sheets = new ExSheetCollection(this);
        }

        /// <summary>シート（テンプレートの写しを除く）</summary>
        public ExSheetCollection Sheets { get; }

        /// <summary>ブックを ExcelCreator で扱います。</summary>
        public XlsxCreator XlBook
        {
            get
            {
                this.HandToCreator();
                return this.creator;
            }
        }

        /// <summary>
        /// ブックを開きます。ファイルはそのままで、読み込んだブックを編集します。
        /// </summary>
        public void Open(string filePath)
        {
            this.Close();
            this.workbook = Load(filePath);

            int count = this.workbook.NumberOfSheets;
            for (int i = 0; i < count; i++)
            {
                // ReadMarkers also blanks the marker cells, and it runs before the cloning below,
                // so the hidden copies hold no marker text either.
                var markers = ReadMarkers(this.workbook.GetSheetAt(i));
                var sheet = new ExSheet(this, markers);
                sheet.CachedName = this.workbook.GetSheetName(i);
                // The template markers are a separate copy, because the sheet's own markers move
                // when rows are inserted, deleted or pages added.
                sheet.TemplateMarkers = ExSheet.CopyMarkers(markers);
                sheet.TemplatePageLastRow = markers.TryGetValue(ExSheet.PageLastRowKey, out var last) ? last.Row : this.workbook.GetSheetAt(i).LastRowNum;
                sheet.PristineSheetName = PristineSheetPrefix + i;
                this.sheets.Add(sheet);
            }
            // Clones are appended in order, so with 3 sheets the copy of sheet 0 lands at index 3,
            // where it is named and hidden.
            for (int i = 0; i < count; i++)
            {
                this.workbook.CloneSheet(i);
                this.workbook.SetSheetName(count + i, PristineSheetPrefix + i);
                this.workbook.SetSheetHidden(count + i, SheetState.VeryHidden);
            }
            this.pristineCount = count;
        }

        /// <summary>
        /// 名前を付けて保存します（テンプレートの写しは除きます。以後 AddPage はできません）。
        /// </summary>
        public void SaveAs(string filePath)
        {
            var book = this.Workbook;
            // Removal runs backwards so that removing a sheet does not shift the indexes still to
            // be checked; any sheet whose name starts with the prefix is dropped.
            for (int i = book.NumberOfSheets - 1; i >= 0; i--)
            {
                if (book.GetSheetName(i).StartsWith(PristineSheetPrefix, StringComparison.Ordinal))
                {
                    book.RemoveSheetAt(i);
                }
            }
            foreach (var sheet in this.sheets)
            {
                // Without a pristine name, GetPristineSheet returns null, which makes AddPage
                // throw.
                sheet.PristineSheetName = null;
            }
            this.pristineCount = 0;
            // Makes the spreadsheet program recompute formulas when the file is opened, including
            // formulas in copied rows.
            book.SetForceFormulaRecalculation(true);
            using (var stream = File.Create(filePath))
            {
                book.Write(stream, true);
            }
        }

        /// <summary>ブックを閉じます（保存はしません）。</summary>
        public void Close()
        {
            // The book is detached first, so the object that gets closed is the one that may have
            // been edited through the creator.
            if (this.isCreatorHolding)
            {
                this.workbook = this.creator.Detach();
                this.isCreatorHolding = false;
            }
            if (this.workbook != null)
            {
                this.workbook.Close();
                this.workbook = null;
            }
            this.pristineCount = 0;
            this.sheets.Clear();
        }

        /// <summary>ブックを直接扱うために取り出します。</summary>
        internal XSSFWorkbook Workbook
        {
            get
            {
                // Reading this property moves the book back from the creator, and XlBook moves it
                // the other way, so alternating between them hands the same object over each time.
                if (this.isCreatorHolding)
                {
                    this.workbook = this.creator.Detach();
                    this.isCreatorHolding = false;
                }
                if (this.workbook == null)
                {
                    throw new InvalidOperationException("ブックが開かれていません。");
                }
                return this.workbook;
            }
        }

        /// <summary>シートの並び（外から XlBook でシートを消した後は名前で合わせ直します）</summary>
        internal IList<ExSheet> SheetList
        {
            get
            {
                // Subtracting pristineCount leaves out the hidden copies at the end of the book.
                int count = this.SheetCount - this.pristineCount;
                if (count != this.sheets.Count)
                {
                    // Only a change in count triggers the rebuild. Each current name takes the
                    // ExSheet with that cached name and keeps its markers; a name with no match
                    // gets a new ExSheet with no markers and no pristine copy.
                    var names = Enumerable.Range(0, count).Select(this.GetSheetName).ToList();
                    var rest = this.sheets.ToList();
                    this.sheets.Clear();
                    foreach (var name in names)
                    {
                        var sheet = rest.FirstOrDefault(item => item.CachedName == name) ?? new ExSheet(this, new Dictionary<int, ExSheet.Marker>()) { TemplateMarkers = new Dictionary<int, ExSheet.Marker>() };
                        rest.Remove(sheet);
                        sheet.CachedName = name;
                        this.sheets.Add(sheet);
                    }
                }
                return this.sheets;
            }
        }

        internal int IndexOf(ExSheet sheet)
        {
            int index = this.SheetList.IndexOf(sheet);
            if (index < 0)
            {
                throw new InvalidOperationException("シートはブックから削除されています。");
            }
            return index;
        }

        internal string GetSheetName(int index)
        {
            if (this.isCreatorHolding)
            {
                // Setting SheetNo switches the creator's current sheet, so reading a name this way
                // leaves another sheet current.
                this.creator.SheetNo = index;
                return this.creator.SheetName;
            }
            return this.Workbook.GetSheetName(index);
        }

        internal void SetSheetName(int index, string name)
        {
            if (this.isCreatorHolding)
            {
                this.creator.SheetNo = index;
                this.creator.SheetName = name;
            }
            else
            {
                this.Workbook.SetSheetName(index, name);
            }
        }

        /// <summary>
        /// シートを複写します。before が null なら最後に、そうでなければ before の前に置きます。
        /// </summary>
        internal ExSheet CopySheet(ExSheet source, string name, ExSheet before)
        {
            int sourceIndex = this.IndexOf(source);
            // Positions count only the visible sheets. The clone is first appended after the
            // hidden copies and then moved by SetSheetOrder: with 2 sheets and 2 copies, a copy
            // placed last goes from index 4 to index 2.
            int position = before == null ? this.SheetList.Count : this.IndexOf(before);
            var book = this.Workbook;
            book.CloneSheet(sourceIndex);
            book.SetSheetName(book.NumberOfSheets - 1, name);
            book.SetSheetOrder(name, position);

            // The new ExSheet takes the source's current markers and shares its pristine sheet, so
            // AddPage also works on the copy.
            var copy = source.CloneFor(name);
            this.sheets.Insert(position, copy);
            return copy;
        }

        internal void RemoveSheet(ExSheet sheet)
        {
            int index = this.IndexOf(sheet);
            if (this.isCreatorHolding)
            {
                this.creator.DelSheet(index, 1);
            }
            else
            {
                this.Workbook.RemoveSheetAt(index);
            }
            this.sheets.Remove(sheet);
        }

        internal ISheet GetPristineSheet(ExSheet sheet)
        {
            return sheet.PristineSheetName == null ? null : this.Workbook.GetSheet(sheet.PristineSheetName);
        }

        private int SheetCount
        {
            get { return this.isCreatorHolding ? this.creator.SheetCount : this.Workbook.NumberOfSheets; }
        }

        /// <summary>ブックを ExcelCreator に渡します。</summary>
        private void HandToCreator()
        {
            if (this.isCreatorHolding)
            {
                return;
            }
            this.creator.Attach(this.Workbook);
            this.workbook = null;
            this.isCreatorHolding = true;
        }

        private static XSSFWorkbook Load(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return new XSSFWorkbook(stream);
            }
        }

        /// <summary>「#番号」のセルを読み取って空にします（同じ番号は最初のものだけ）。</summary>
        private static Dictionary<int, ExSheet.Marker> ReadMarkers(ISheet sheet)
        {
            var markers = new Dictionary<int, ExSheet.Marker>();
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                foreach (var cell in row.Cells)
                {
                    if (cell.CellType != CellType.String)
                    {
                        continue;
                    }
                    var text = cell.StringCellValue;
                    // Only a '#' followed by digits that fit an int counts, so "#12" gives key 12
                    // while "#", "#1a" and "#99999999999" stay as text. The first such cell found
                    // row by row keeps the key, but every marker cell is blanked.
                    if (text.Length > 1 && text[0] == '#' && text.Skip(1).All(char.IsDigit) && int.TryParse(text.Substring(1), out int key))
                    {
                        if (!markers.ContainsKey(key))
                        {
                            markers.Add(key, new ExSheet.Marker { Row = cell.RowIndex, Col = cell.ColumnIndex });
                        }
                        cell.SetBlank();
                    }
                }
            }
            return markers;
        }
    }
}
