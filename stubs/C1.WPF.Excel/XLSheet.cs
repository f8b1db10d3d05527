// Stand-in for C1.WPF.Excel.XLSheet and its collections (ComponentOne), over an NPOI sheet.
using System;
using NPOI.SS.UserModel;

namespace C1.WPF.Excel
{
    public class XLSheetCollection
    {
        private readonly C1XLBook book;

        internal XLSheetCollection(C1XLBook book)
        {
            this.book = book;
        }

        public XLSheet this[int index]
        {
            get { return new XLSheet(this.book.Workbook.GetSheetAt(index)); }
        }

        /// <summary>The sheet of that name, or null.</summary>
        public XLSheet this[string name]
        {
            get
            {
                var sheet = this.book.Workbook.GetSheet(name);
                return sheet == null ? null : new XLSheet(sheet);
            }
        }

        public XLSheet Add(string name)
        {
            return new XLSheet(this.book.Workbook.CreateSheet(name));
        }
    }

    public class XLSheet
    {
        private readonly ISheet sheet;

        internal XLSheet(ISheet sheet)
        {
            this.sheet = sheet;
        }

        /// <summary>Rows down to the last one that holds a cell.</summary>
        public XLRowCollection Rows
        {
            get { return new XLRowCollection(this.sheet); }
        }

        /// <summary>Columns across to the last one that holds a cell in any row.</summary>
        public XLColumnCollection Columns
        {
            get { return new XLColumnCollection(this.sheet); }
        }

        public XLPrintSettings PrintSettings
        {
            get { return new XLPrintSettings(this.sheet); }
        }

        /// <summary>The cell at (row, column), zero-based; an empty one is made when a value is set.</summary>
        public XLCell this[int row, int column]
        {
            get { return new XLCell(this.sheet, row, column); }
        }
    }

    public class XLRowCollection
    {
        private readonly ISheet sheet;

        internal XLRowCollection(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public int Count
        {
            get { return this.sheet.PhysicalNumberOfRows == 0 ? 0 : this.sheet.LastRowNum + 1; }
        }
    }

    public class XLColumnCollection
    {
        private readonly ISheet sheet;

        internal XLColumnCollection(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public int Count
        {
            get
            {
                int count = 0;
                for (int i = this.sheet.FirstRowNum; i <= this.sheet.LastRowNum; i++)
                {
                    var row = this.sheet.GetRow(i);
                    if (row != null && row.LastCellNum > count)
                    {
                        count = row.LastCellNum;
                    }
                }
                return count;
            }
        }

        public XLColumn this[int index]
        {
            get { return new XLColumn(this.sheet, index); }
        }
    }

    public class XLColumn
    {
        // The sheet's width unit is 1/256 of a character; a character is 7 pixels wide in the
        // default font, with 5 pixels of padding, and a pixel is 15 twips.
        private const double PixelsPerChar = 7.0;
        private const double PaddingPixels = 5.0;
        private const double TwipsPerPixel = 15.0;

        private readonly ISheet sheet;
        private readonly int index;

        internal XLColumn(ISheet sheet, int index)
        {
            this.sheet = sheet;
            this.index = index;
        }

        /// <summary>Width in twips.</summary>
        public int Width
        {
            get
            {
                double chars = this.sheet.GetColumnWidth(this.index) / 256.0;
                return (int)Math.Round((chars * PixelsPerChar + PaddingPixels) * TwipsPerPixel);
            }
            set
            {
                double chars = Math.Max(0, (value / TwipsPerPixel - PaddingPixels) / PixelsPerChar);
                this.sheet.SetColumnWidth(this.index, (int)Math.Round(chars * 256));
            }
        }
    }

    /// <summary>Page margins of a sheet, in inches.</summary>
    public class XLPrintSettings
    {
        private readonly ISheet sheet;

        internal XLPrintSettings(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public double MarginLeft
        {
            get { return this.sheet.GetMargin(MarginType.LeftMargin); }
        }

        public double MarginRight
        {
            get { return this.sheet.GetMargin(MarginType.RightMargin); }
        }

        public double MarginTop
        {
            get { return this.sheet.GetMargin(MarginType.TopMargin); }
        }

        public double MarginBottom
        {
            get { return this.sheet.GetMargin(MarginType.BottomMargin); }
        }

        public double MarginHeader
        {
            get { return this.sheet.GetMargin(MarginType.HeaderMargin); }
        }

        public double MarginFooter
        {
            get { return this.sheet.GetMargin(MarginType.FooterMargin); }
        }
    }
}
