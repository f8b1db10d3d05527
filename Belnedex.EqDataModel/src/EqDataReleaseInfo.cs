/*
 * Reads a release list from a UTF-8 CSV file into records that add a file name to the inherited
 * version and date. The first line names the columns, so their order may vary, and each later line
 * is mapped through the column indexes found there. A missing file, an empty file and a list
 * without data rows all come back as null rather than as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Runtime.Serialization;
using System.IO;

namespace Belnedex.EqDataModel
{
    [DataContract]
    class EqDataReleaseInfo : EqDataInfo
    {
        [DataMember]
        public string FileName { get; set; }

        public static IEnumerable<EqDataReleaseInfo> LoadFile(string filePath)
        {
            string csvText = null;
            try
            {
                csvText = File.ReadAllText(filePath, Encoding.UTF8);
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(csvText))
            {
                return null;
            }

            List<EqDataReleaseInfo> infoList = new List<EqDataReleaseInfo>();

            int indexFV = -1;
            int indexUDT = -1;
            int indexFN = -1;

            // Lines are split only on CRLF, so a file with bare LF endings becomes one header line
            // and yields null. Blank lines are removed before indexing, so index 0 is the first
            // non-empty line.
            string[] csvLines = csvText.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int iline = 0; iline < csvLines.Length; iline++)
            {
                string[] values = csvLines[iline].Split(',');
                if (values.Length == 0)
                {
                    continue;
                }
                else if (iline == 0)
                {
                    // 1行目はヘッダ
                    for (int ival = 0; ival < values.Length; ival++)
                    {
                        // Header cells must equal the property names exactly, case-sensitively and
                        // without trimming. A column that is not found leaves its index at -1.
                        if (values[ival] == nameof(FormatVersion))
                        {
                            indexFV = ival;
                        }
                        else if (values[ival] == nameof(UpdateDateTime))
                        {
                            indexUDT = ival;
                        }
                        else if (values[ival] == nameof(FileName))
                        {
                            indexFN = ival;
                        }
                    }
                }
                else
                {
                    // Every data row becomes a record, even a short one. A field whose column is
                    // absent or lies beyond the row's cell count stays null and later parses to
                    // the fallback version or date. Cells are split on every comma, with no
                    // quoting.
                    EqDataReleaseInfo info = new EqDataReleaseInfo();
                    if (indexFV >= 0 && indexFV < values.Length)
                    {
                        info.FormatVersion = values[indexFV];
                    }
                    if (indexUDT >= 0 && indexUDT < values.Length)
                    {
                        info.UpdateDateTime = values[indexUDT];
                    }
                    if (indexFN >= 0 && indexFN < values.Length)
                    {
                        info.FileName = values[indexFN];
                    }
                    infoList.Add(info);
                }
            }

            if (infoList.Count == 0)
            {
                infoList = null;
            }

            return infoList;
        }
    }
}
