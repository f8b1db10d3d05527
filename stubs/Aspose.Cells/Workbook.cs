// Stand-in for Aspose.Cells.Workbook, Worksheet, WorksheetCollection, PageSetup and SaveFormat: loads through NPOI; saving as PDF writes the sheets' cell texts.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    public class Workbook
    {
        private readonly IWorkbook workbook;

        /// <summary>Opens a workbook file (xlsx or xls).</summary>
        public Workbook(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                this.workbook = WorkbookFactory.Create(stream);
            }
            this.Worksheets = new WorksheetCollection(this.workbook);
        }

        public WorksheetCollection Worksheets { get; }

        /// <summary>Saves the workbook as PDF: pages for each visible sheet, listing its cell texts by row.</summary>
        public void Save(string fileName, SaveFormat format)
        {
            using (var stream = File.Create(fileName))
            {
                PdfTextWriter.Write(stream, this.Worksheets);
            }
        }
    }

    public enum SaveFormat
    {
        Pdf,
    }

    public class WorksheetCollection : IEnumerable
    {
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        internal WorksheetCollection(IWorkbook workbook)
        {
            for (int i = 0; i < workbook.NumberOfSheets; i++)
            {
                this.sheets.Add(new Worksheet(workbook.GetSheetAt(i)));
            }
        }

        public int Count
        {
            get { return this.sheets.Count; }
        }

        public Worksheet this[int index]
        {
            get { return this.sheets[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return this.sheets.GetEnumerator();
        }
    }

    public class Worksheet
    {
        internal Worksheet(ISheet sheet)
        {
            this.Sheet = sheet;
            this.PageSetup = new PageSetup(sheet.PrintSetup);
        }

        internal ISheet Sheet { get; }

        public string Name
        {
            get { return this.Sheet.SheetName; }
        }

        public PageSetup PageSetup { get; }
    }

    /// <summary>Paper of a sheet: its template's paper size and orientation, or a custom size.</summary>
    public class PageSetup
    {
        private readonly IPrintSetup printSetup;
        private bool custom;

        internal PageSetup(IPrintSetup printSetup)
        {
            this.printSetup = printSetup;
        }

        /// <summary>Custom, or the template's paper code.</summary>
        public PaperSizeType PaperSize
        {
            get { return this.custom ? PaperSizeType.Custom : (PaperSizeType)this.printSetup.PaperSize; }
            set
            {
                this.custom = value == PaperSizeType.Custom;
                if (!this.custom)
                {
                    this.printSetup.PaperSize = (short)value;
                }
            }
        }

        public PageOrientationType Orientation
        {
            get { return this.printSetup.Landscape ? PageOrientationType.Landscape : PageOrientationType.Portrait; }
            set { this.printSetup.Landscape = value == PageOrientationType.Landscape; }
        }

        /// <summary>Width and height of a custom paper, in inches.</summary>
        public void CustomPaperSize(double width, double height)
        {
            this.CustomWidth = width;
            this.CustomHeight = height;
        }

        internal double CustomWidth { get; private set; }

        internal double CustomHeight { get; private set; }

        /// <summary>Page width and height in points (1/72 inch), turned for landscape.</summary>
        internal void PageSizeInPoints(out double width, out double height)
        {
            if (this.custom && this.CustomWidth > 0 && this.CustomHeight > 0)
            {
                width = this.CustomWidth * 72;
                height = this.CustomHeight * 72;
                return;
            }
            // Millimetres of the ISO sizes by their spreadsheet paper code; A4 when unknown.
            double w = 210, h = 297;
            switch (this.printSetup.PaperSize)
            {
                case 8:
                    w = 297; h = 420;
                    break;
                case 11:
                    w = 148; h = 210;
                    break;
                case 12:
                    w = 257; h = 364;
                    break;
                case 13:
                    w = 182; h = 257;
                    break;
            }
            if (this.Orientation == PageOrientationType.Landscape)
            {
                double t = w;
                w = h;
                h = t;
            }
            width = w / 25.4 * 72;
            height = h / 25.4 * 72;
        }
    }

    /// <summary>Paper sizes; other values are the spreadsheet's paper codes.</summary>
    public enum PaperSizeType
    {
        Custom = -1,
    }

    public enum PageOrientationType
    {
        Portrait,
        Landscape,
    }
}
