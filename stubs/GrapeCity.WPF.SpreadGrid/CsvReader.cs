// Stand-in for the text import of GrapeCity.Windows.SpreadGrid (SPREAD for WPF): splits delimited text (CSV, or tab-separated clipboard text) into lines and fields.
using System.Collections.Generic;
using System.Text;

namespace GrapeCity.Windows.SpreadGrid
{
    /// <summary>Settings of GcSpreadGrid.OpenCsv.</summary>
    public class CsvOpenSettings
    {
        public string ColumnDelimiter { get; set; } = ",";
        public int ColumnHeaderRowCount { get; set; } = 1;
        public Encoding Encoding { get; set; } = Encoding.UTF8;
        public bool IncludeColumnHeader { get; set; }
    }

    internal static class CsvReader
    {
        /// <summary>
        /// Splits text into lines of fields. A field in double quotes may hold the delimiter, line
        /// breaks and doubled quotes; a line break at the very end makes no extra line.
        /// </summary>
        public static List<List<string>> Read(string text, string delimiter)
        {
            var lines = new List<List<string>>();
            var line = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i += 2;
                        continue;
                    }
                    if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                    i++;
                }
                else if (c == '"' && field.Length == 0)
                {
                    quoted = true;
                    i++;
                }
                else if (string.CompareOrdinal(text, i, delimiter, 0, delimiter.Length) == 0)
                {
                    line.Add(field.ToString());
                    field.Clear();
                    i += delimiter.Length;
                }
                else if (c == '\r' || c == '\n')
                {
                    line.Add(field.ToString());
                    field.Clear();
                    lines.Add(line);
                    line = new List<string>();
                    i += (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ? 2 : 1;
                }
                else
                {
                    field.Append(c);
                    i++;
                }
            }
            if (field.Length > 0 || line.Count > 0)
            {
                line.Add(field.ToString());
                lines.Add(line);
            }
            return lines;
        }
    }
}
