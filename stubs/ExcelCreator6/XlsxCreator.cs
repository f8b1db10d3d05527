// Stand-in for ExcelCreator6.XlsxCreator: one workbook at a time, with a current sheet, over NPOI.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

// The report book hands its open workbook over and takes it back without a file (Attach / Detach).
[assembly: InternalsVisibleTo("Belnedex.ExBook.EC")]

namespace ExcelCreator6
{
    /// <summary>
    /// Opens a workbook (from a template, to be saved under another name, or read only), selects a
    /// sheet by number and reaches its cells by A1 name or by column and row (zero-based).
    /// </summary>
    public class XlsxCreator
    {
        private XSSFWorkbook workbook;
        private string savePath;
        private int sheetNo;
        private CellStyles styles;

        /// <summary>Loads the template; CloseBook(true) writes the filled book to fileName.</summary>
        public void OpenBook(string fileName, string templateFileName)
        {
            this.Load(templateFileName);
            this.savePath = fileName;
        }

        /// <summary>Loads a workbook to read only: closing it never writes the file.</summary>
        public void ReadBook(string fileName)
        {
            this.Load(fileName);
            this.savePath = null;
        }

        /// <summary>Closes the book, first writing it to the OpenBook file when save is true.</summary>
        public void CloseBook(bool save)
        {
            if (this.workbook == null)
            {
                return;
            }
            try
            {
                if (save && this.savePath != null)
                {
                    // Formulas of the template are worked out again when the file is next opened.
                    this.workbook.SetForceFormulaRecalculation(true);
                    using (var stream = File.Create(this.savePath))
                    {
                        this.workbook.Write(stream, true);
                    }
                }
            }
            finally
            {
                this.workbook.Close();
                this.workbook = null;
                this.styles = null;
            }
        }

        /// <summary>
        /// Takes an open workbook, as OpenBook does a file; CloseBook then never writes a file. Detach
        /// gives the workbook back.
        /// </summary>
        internal void Attach(XSSFWorkbook book)
        {
            if (this.workbook != null)
            {
                throw new InvalidOperationException("A book is already open.");
            }
            this.workbook = book;
            this.savePath = null;
            this.sheetNo = 0;
            this.styles = null;
        }

        /// <summary>Gives the open workbook back, unwritten and still open; the creator then holds none.</summary>
        internal XSSFWorkbook Detach()
        {
            var book = (XSSFWorkbook)this.Book;
            this.workbook = null;
            this.styles = null;
            return book;
        }

        /// <summary>How Drawing positions are given (OBJECT: pixels from the anchor cell).</summary>
        public xlScaleMode ScaleMode { get; set; }

        public int SheetCount
        {
            get { return this.Book.NumberOfSheets; }
        }

        /// <summary>The current sheet, by index.</summary>
        public int SheetNo
        {
            get { return this.sheetNo; }
            set
            {
                if (value < 0 || value >= this.SheetCount)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "No sheet has this number.");
                }
                this.sheetNo = value;
            }
        }

        /// <summary>The index of the sheet of that name, or -1.</summary>
        public int SheetNo2(string sheetName)
        {
            return this.Book.GetSheetIndex(sheetName);
        }

        /// <summary>The current sheet's name.</summary>
        public string SheetName
        {
            get { return this.Book.GetSheetName(this.sheetNo); }
            set { this.Book.SetSheetName(this.sheetNo, value); }
        }

        /// <summary>The sheet shown (and selected) when the book is opened.</summary>
        public int ActiveSheet
        {
            get { return this.Book.ActiveSheetIndex; }
            set
            {
                for (int i = 0; i < this.SheetCount; i++)
                {
                    this.Book.GetSheetAt(i).IsSelected = i == value;
                }
                this.Book.SetActiveSheet(value);
            }
        }

        /// <summary>Deletes count sheets from sheetNo on; the current sheet stays in range.</summary>
        public void DelSheet(int sheetNo, int count)
        {
            for (int i = 0; i < count; i++)
            {
                this.Book.RemoveSheetAt(sheetNo);
            }
            if (this.sheetNo >= this.SheetCount)
            {
                this.sheetNo = Math.Max(0, this.SheetCount - 1);
            }
        }

        /// <summary>The cell of that A1 name on the current sheet.</summary>
        public XlsxRange Cell(string cellName)
        {
            return this.Cell(cellName, 0, 0);
        }

        /// <summary>The cell column columns and row rows away from the named cell.</summary>
        public XlsxRange Cell(string cellName, int column, int row)
        {
            var reference = new NPOI.SS.Util.CellReference(cellName);
            int c = reference.Col + column;
            int r = reference.Row + row;
            return new XlsxRange(this.CurrentSheet, this.Styles, c, r, c, r);
        }

        /// <summary>The cell at (column, row).</summary>
        public XlsxRange Pos(int column, int row)
        {
            return new XlsxRange(this.CurrentSheet, this.Styles, column, row, column, row);
        }

        /// <summary>The block from (column1, row1) to (column2, row2).</summary>
        public XlsxRange Pos(int column1, int row1, int column2, int row2)
        {
            return new XlsxRange(this.CurrentSheet, this.Styles, column1, row1, column2, row2);
        }

        internal ISheet CurrentSheet
        {
            get { return this.Book.GetSheetAt(this.sheetNo); }
        }

        private CellStyles Styles
        {
            get { return this.styles ?? (this.styles = new CellStyles(this.Book)); }
        }

        private IWorkbook Book
        {
            get
            {
                if (this.workbook == null)
                {
                    throw new InvalidOperationException("No book is open.");
                }
                return this.workbook;
            }
        }

        private void Load(string fileName)
        {
            if (this.workbook != null)
            {
                throw new InvalidOperationException("A book is already open.");
            }
            using (var stream = File.OpenRead(fileName))
            {
                this.workbook = new XSSFWorkbook(stream);
            }
            this.sheetNo = 0;
            this.styles = null;
        }
    }
}
