/*
 * Checks three helpers that the imports and the project file rely on. The CSV reader must keep
 * quoted delimiters, doubled quotes and line breaks inside a field. The gzip pair must round-trip
 * bytes. The conversion helpers must give null for text they cannot read.
 */
using System.IO;
using System.Text;
using Belnedex.Seacd.Logic;
using Xunit;

namespace Seacd.Tests.Logic
{
    /// <summary>The text and byte formats that the imports and the project file rest on.</summary>
    public class FileFormatToolsTests
    {
        [Fact]
        public void CsvReader_ReadsQuotedFieldsWithDelimitersAndEscapedQuotes()
        {
            var path = Path.GetTempFileName();
            try
            {
                // The second row's quoted field holds a CRLF, so the content is two rows even
                // though it contains three line breaks.
                File.WriteAllText(path, "室名,\"a,b\",\"say \"\"hi\"\"\"\r\n1,\"line\r\nbreak\"\r\n", Encoding.UTF8);
                // A small buffer makes a quote and the row delimiter fall across reads.
                var csv = CsvReader.Load(path, Encoding.UTF8, ',', "\r\n", 3);

                Assert.Equal(2, csv.Rows.Count);
                Assert.Equal(new[] { "室名", "a,b", "say \"hi\"" }, csv.Rows[0]);
                Assert.Equal("line\r\nbreak", csv.GetValue(1, 1));
                // Column 5 lies past the row's two fields, and the reader gives an empty string
                // there instead of throwing.
                Assert.Equal("", csv.GetValue(1, 5));
                // This is the maximum over the rows: row 0 has 3 fields and row 1 has 2.
                Assert.Equal(3, csv.GetMaxColumnCount());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void GZipTools_DecompressReturnsWhatCompressTook()
        {
            var bytes = Encoding.UTF8.GetBytes(new string('x', 1000) + "換気");
            var packed = GZipTools.Compress(bytes);

            // The 1000 repeated characters compress well, so the packed form has to be shorter.
            Assert.True(packed.Length < bytes.Length);
            Assert.Equal(bytes, GZipTools.Decompress(packed));
        }

        [Fact]
        public void ConvertUtilities_ReadsNullAndTextValues()
        {
            Assert.Null(ConvertUtilities.ToNullableInt(null));
            // A value with a fraction is not read as an integer; it gives null rather than a
            // rounded value.
            Assert.Null(ConvertUtilities.ToNullableInt("1.5"));
            Assert.Equal(1234, ConvertUtilities.ToInt("1,234"));
            Assert.True(ConvertUtilities.ToBool("T"));
            // The nullable reader gives null for "0", where ToBool above gives true for "T".
            Assert.Null(ConvertUtilities.ToNullableBool("0"));
        }
    }
}
