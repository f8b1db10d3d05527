// Stand-in for Aspose.Cells' PDF rendering: a plain PDF that lists each visible sheet's cell texts, row by row, on pages of the sheet's paper size.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    internal static class PdfTextWriter
    {
        /// <summary>
        /// A fixed half-inch margin on every side: the sheet's own print margins, print area and
        /// page breaks are not read, whereas Aspose.Cells lays out its pages by them.
        /// </summary>
        private const double Margin = 36;
        private const double FontSize = 9;
        private const double Leading = 12;

        public static void Write(Stream stream, WorksheetCollection sheets)
        {
            // Pages: (width, height, lines)
            var pages = new List<Tuple<double, double, List<string>>>();
            var formatter = new DataFormatter(CultureInfo.InvariantCulture);
            foreach (Worksheet sheet in sheets)
            {
                // Hidden sheets are not printed.
                var book = sheet.Sheet.Workbook;
                int index = book.GetSheetIndex(sheet.Sheet);
                if (book.IsSheetHidden(index) || book.IsSheetVeryHidden(index))
                {
                    continue;
                }
                sheet.PageSetup.PageSizeInPoints(out double width, out double height);
                int linesPerPage = Math.Max(1, (int)((height - 2 * Margin) / Leading));
                var lines = new List<string> { sheet.Name };
                lines.AddRange(RowTexts(sheet.Sheet, formatter));
                for (int i = 0; i < lines.Count; i += linesPerPage)
                {
                    pages.Add(Tuple.Create(width, height, lines.GetRange(i, Math.Min(linesPerPage, lines.Count - i))));
                }
            }
            if (pages.Count == 0)
            {
                pages.Add(Tuple.Create(595.0, 842.0, new List<string>()));
            }

            // Objects: 1 catalog, 2 pages, 3 font, 4 CID font, then a page and its content per page.
            var objects = new List<byte[]>();
            var kids = new StringBuilder();
            for (int i = 0; i < pages.Count; i++)
            {
                kids.Append(5 + 2 * i).Append(" 0 R ");
            }
            objects.Add(Ascii("<< /Type /Catalog /Pages 2 0 R >>"));
            objects.Add(Ascii("<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>"));
            // The Japanese font is only named, with no font file, so the PDF viewer supplies its
            // own substitute; Aspose.Cells by default embeds the fonts it renders with.
            objects.Add(Ascii("<< /Type /Font /Subtype /Type0 /BaseFont /HeiseiKakuGo-W5 /Encoding /UniJIS-UCS2-H /DescendantFonts [4 0 R] >>"));
            objects.Add(Ascii("<< /Type /Font /Subtype /CIDFontType0 /BaseFont /HeiseiKakuGo-W5 /CIDSystemInfo << /Registry (Adobe) /Ordering (Japan1) /Supplement 2 >> /FontDescriptor << /Type /FontDescriptor /FontName /HeiseiKakuGo-W5 /Flags 4 /FontBBox [-92 -250 1010 922] /ItalicAngle 0 /Ascent 880 /Descent -120 /CapHeight 737 /StemV 80 >> /DW 1000 >>"));
            for (int i = 0; i < pages.Count; i++)
            {
                var page = pages[i];
                var content = new StringBuilder();
                content.Append("BT /F1 ").Append(Num(FontSize)).Append(" Tf ").Append(Num(Leading)).Append(" TL ");
                content.Append(Num(Margin)).Append(' ').Append(Num(page.Item2 - Margin - FontSize)).Append(" Td\n");
                foreach (string line in page.Item3)
                {
                    // Each row becomes one text line that is never wrapped, so a long row runs off
                    // the right edge of the page; Aspose.Cells instead prints columns that do not
                    // fit on further pages.
                    content.Append('<').Append(Ucs2Hex(line)).Append("> Tj T*\n");
                }
                content.Append("ET\n");
                byte[] body = Ascii(content.ToString());
                objects.Add(Ascii("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Num(page.Item1) + " " + Num(page.Item2) + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (6 + 2 * i) + " 0 R >>"));
                var stream2 = new List<byte>(Ascii("<< /Length " + body.Length + " >>\nstream\n"));
                stream2.AddRange(body);
                stream2.AddRange(Ascii("endstream"));
                objects.Add(stream2.ToArray());
            }

            var offsets = new List<long>();
            long position = 0;
            Action<byte[]> put = bytes =>
            {
                stream.Write(bytes, 0, bytes.Length);
                position += bytes.Length;
            };
            put(Ascii("%PDF-1.4\n"));
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(position);
                put(Ascii((i + 1) + " 0 obj\n"));
                put(objects[i]);
                put(Ascii("\nendobj\n"));
            }
            long xref = position;
            var table = new StringBuilder();
            table.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (long offset in offsets)
            {
                table.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            }
            table.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            put(Ascii(table.ToString()));
        }

        /// <summary>One line per row that has text: its cells' shown texts, separated by spaces.</summary>
        private static IEnumerable<string> RowTexts(ISheet sheet, DataFormatter formatter)
        {
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                var texts = new List<string>();
                foreach (ICell cell in row)
                {
                    string text = ShownText(cell, formatter);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        texts.Add(text.Replace('\n', ' ').Replace('\r', ' '));
                    }
                }
                if (texts.Count > 0)
                {
                    yield return string.Join("  ", texts);
                }
            }
        }

        private static string ShownText(ICell cell, DataFormatter formatter)
        {
            if (cell.CellType != CellType.Formula)
            {
                return formatter.FormatCellValue(cell);
            }
            // A formula shows its last computed result.
            switch (cell.CachedFormulaResultType)
            {
                case CellType.Numeric:
                    return formatter.FormatRawCellContents(cell.NumericCellValue, cell.CellStyle.DataFormat, cell.CellStyle.GetDataFormatString());
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue ? "TRUE" : "FALSE";
                default:
                    return string.Empty;
            }
        }

        private static string Ucs2Hex(string text)
        {
            var sb = new StringBuilder(text.Length * 4);
            foreach (char c in text)
            {
                // Characters outside the basic plane have no UCS-2 code: shown as a space.
                int code = char.IsSurrogate(c) ? 0x20 : c;
                sb.Append(code.ToString("X4", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        private static string Num(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }
    }
}
