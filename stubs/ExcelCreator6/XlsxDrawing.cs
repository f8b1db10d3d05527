// Stand-in for ExcelCreator6's drawing layer of a cell (Pos(...).Drawing.AddImage) and xlScaleMode, over NPOI pictures.
using System;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace ExcelCreator6
{
    /// <summary>How drawing positions are given: OBJECT is in pixels from the top-left corner of the anchor cell.</summary>
    public enum xlScaleMode
    {
        OBJECT,
    }

    /// <summary>Places images on the sheet, anchored at the first cell of a range.</summary>
    public class XlsxDrawing
    {
        private const int EmuPerPixel = 9525;

        private readonly XlsxRange range;

        internal XlsxDrawing(XlsxRange range)
        {
            this.range = range;
        }

        /// <summary>
        /// Puts the image file (PNG or JPEG) in the box (left, top)-(right, bottom), in pixels from the
        /// anchor cell's top-left corner. A column is floor(width * 8 + 5) pixels wide, a row
        /// height * 96 / 72 pixels high.
        /// </summary>
        public void AddImage(string fileName, double left, double top, double right, double bottom)
        {
            PictureType type;
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".png":
                    type = PictureType.PNG;
                    break;
                case ".jpg":
                case ".jpeg":
                    type = PictureType.JPEG;
                    break;
                default:
                    throw new NotSupportedException("Only PNG and JPEG images can be placed: " + fileName);
            }
            var sheet = this.range.Sheet;
            int index = sheet.Workbook.AddPicture(File.ReadAllBytes(fileName), type);
            this.Column(left, out int col1, out int dx1);
            this.Row(top, out int row1, out int dy1);
            this.Column(right, out int col2, out int dx2);
            this.Row(bottom, out int row2, out int dy2);
            var anchor = new XSSFClientAnchor(dx1, dy1, dx2, dy2, col1, row1, col2, row2);
            sheet.CreateDrawingPatriarch().CreatePicture(anchor, index);
        }

        private void Column(double pixels, out int column, out int offset)
        {
            column = this.range.Column1;
            double width;
            while (pixels >= (width = Math.Floor(this.range.Sheet.GetColumnWidth(column) / 256.0 * 8 + 5)))
            {
                pixels -= width;
                column++;
            }
            offset = (int)Math.Round(Math.Max(0, pixels) * EmuPerPixel);
        }

        private void Row(double pixels, out int row, out int offset)
        {
            row = this.range.Row1;
            double height;
            while (pixels >= (height = (this.range.Sheet.GetRow(row)?.HeightInPoints ?? this.range.Sheet.DefaultRowHeightInPoints) * 96 / 72))
            {
                pixels -= height;
                row++;
            }
            offset = (int)Math.Round(Math.Max(0, pixels) * EmuPerPixel);
        }
    }
}
