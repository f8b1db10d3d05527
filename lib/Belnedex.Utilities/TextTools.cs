using System;
using System.Globalization;
using System.Text;

namespace Belnedex.Utilities
{
    /// <summary>
    /// Text helpers.
    /// </summary>
    public static class TextTools
    {
        /// <summary>
        /// Compares two texts with their runs of digits taken as numbers, so that "V-2" comes
        /// before "V-10". Other characters compare by their code; null comes first. Texts that are
        /// equal this way ("V-02" and "V-2") are ordered by their plain ordinal order.
        /// </summary>
        public static int CompareNumberTo(string x, string y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }

            int i = 0;
            int j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int endX = DigitRunEnd(x, i);
                    int endY = DigitRunEnd(y, j);
                    int result = CompareDigitRuns(x, i, endX, y, j, endY);
                    if (result != 0)
                    {
                        return result;
                    }
                    i = endX;
                    j = endY;
                }
                else
                {
                    int result = x[i].CompareTo(y[j]);
                    if (result != 0)
                    {
                        return result;
                    }
                    i++;
                    j++;
                }
            }

            if (i < x.Length || j < y.Length)
            {
                // The one with characters left is the longer: it comes after.
                return i < x.Length ? 1 : -1;
            }
            return string.CompareOrdinal(x, y);
        }

        private static int DigitRunEnd(string text, int start)
        {
            int end = start;
            while (end < text.Length && char.IsDigit(text[end]))
            {
                end++;
            }
            return end;
        }

        // Compares two runs of digits (half- or full-width) by their value, whatever their length.
        private static int CompareDigitRuns(string x, int startX, int endX, string y, int startY, int endY)
        {
            while (startX < endX - 1 && CharUnicodeInfo.GetDecimalDigitValue(x[startX]) == 0)
            {
                startX++;
            }
            while (startY < endY - 1 && CharUnicodeInfo.GetDecimalDigitValue(y[startY]) == 0)
            {
                startY++;
            }

            int lengthResult = (endX - startX).CompareTo(endY - startY);
            if (lengthResult != 0)
            {
                return lengthResult;
            }
            for (; startX < endX; startX++, startY++)
            {
                int result = CharUnicodeInfo.GetDecimalDigitValue(x[startX]).CompareTo(CharUnicodeInfo.GetDecimalDigitValue(y[startY]));
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        /// <summary>
        /// The text made usable as a Windows file name: each character a file name cannot hold
        /// (\ / : * ? " &lt; &gt; | and control characters) becomes "_".
        /// </summary>
        public static string GetValidateFileName(string fileName)
        {
            if (fileName == null)
            {
                return null;
            }

            var builder = new StringBuilder(fileName.Length);
            foreach (char c in fileName)
            {
                builder.Append(c < ' ' || "\\/:*?\"<>|".IndexOf(c) >= 0 ? '_' : c);
            }
            return builder.ToString();
        }
    }
}
