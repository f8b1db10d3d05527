// Stand-in for C1.WPF.Excel.C1XLBook (ComponentOne): a workbook loaded into and saved from NPOI.
using System;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace C1.WPF.Excel
{
    /// <summary>
    /// A workbook; a new one has one empty sheet. Load reads the whole file at once, so the
    /// stream may be closed afterwards.
    /// </summary>
    public class C1XLBook : IDisposable
    {
        // Twips per pixel at 96 dpi (1440 twips per inch).
        private const double TwipsPerPixel = 15.0;

        private IWorkbook workbook;
        private XLSheetCollection sheets;

        public C1XLBook()
        {
            this.SetWorkbook(new XSSFWorkbook());
            this.workbook.CreateSheet("Sheet1");
        }

        internal IWorkbook Workbook
        {
            get { return this.workbook; }
        }

        public XLSheetCollection Sheets
        {
            get { return this.sheets; }
        }

        public static int TwipsToPixels(double twips)
        {
            return (int)Math.Round(twips / TwipsPerPixel);
        }

        public void Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                this.Load(stream);
            }
        }

        /// <summary>Loads a workbook of either format (xlsx or xls), found from the content.</summary>
        public void Load(Stream stream)
        {
            this.SetWorkbook(WorkbookFactory.Create(stream));
        }

        /// <summary>Loads a workbook; fillSheets is accepted for the callers' form, every sheet is read.</summary>
        public void Load(Stream stream, bool fillSheets)
        {
            this.Load(stream);
        }

        /// <summary>Loads a workbook that must be of the given format.</summary>
        public void Load(Stream stream, FileFormat format)
        {
            this.SetWorkbook(new XSSFWorkbook(stream));
        }

        /// <summary>Saves the book as an .xlsx file; a book loaded from an .xls file cannot be.</summary>
        public void Save(string fileName, FileFormat format)
        {
            if (!(this.workbook is XSSFWorkbook))
            {
                throw new NotSupportedException("Only a book in the OpenXml format can be saved.");
            }
            using (var stream = File.Create(fileName))
            {
                this.workbook.Write(stream, true);
            }
        }

        public void Dispose()
        {
            this.workbook?.Close();
        }

        private void SetWorkbook(IWorkbook book)
        {
            this.workbook?.Close();
            this.workbook = book;
            this.sheets = new XLSheetCollection(this);
        }
    }

    public enum FileFormat
    {
        /// <summary>The .xlsx format.</summary>
        OpenXml,
    }
}
