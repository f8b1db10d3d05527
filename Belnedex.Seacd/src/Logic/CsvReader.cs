/*
 * Parses delimited text from a file into rows of string fields, handling double-quoted fields
 * where a doubled quote stands for one quote, and can write the rows back with quoting. Load reads
 * the file in fixed-size character chunks and scans them with a small state machine. A
 * StringBuilder holds the current field, a Columns list holds the current row, and a flag records
 * whether the scanner is inside quotes. Characters that could start a token split across chunks
 * are carried in remainString and put in front of the next chunk. GetValue, GetMaxColumnCount and
 * GetCsvText then read the filled Rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// CSVファイルを読み込むクラス
    /// </summary>
    public class CsvReader
    {
        /// <summary>
        /// 行のリストを取得
        /// </summary>
        public List<Columns> Rows { get; } = new List<Columns>();

        /// <summary>
        /// 取得した指定位置の値があればそれを返し、なければ空文字を返します
        /// </summary>
        public string GetValue(int rowIndex, int colIndex)
        {
            // Rows can differ in length, so an out-of-range row or column returns "" instead of
            // throwing.
            if (rowIndex < 0 || rowIndex >= Rows.Count)
            {
                return "";
            }
            var cols = Rows[rowIndex];
            if (colIndex < 0 || colIndex >= cols.Count)
            {
                return "";
            }
            return cols[colIndex];
        }

        /// <summary>
        /// 一行に含まれる列の最大値を取得します
        /// </summary>
        public int GetMaxColumnCount()
        {
            // Rows may have different column counts; this returns the widest, or 0 when there are
            // no rows.
            int result = 0;
            foreach (var rowCols in Rows)
            {
                if (rowCols.Count > result)
                {
                    result = rowCols.Count;
                }
            }
            return result;
        }

        /// <summary>
        ///読み込んだ内容からCSVの文字列を作成して戻します。
        ///文字列内に区切り文字などが含まれている場合は、文字列を"で囲みます
        ///文字列に"が含まれている場合は、""という文字列に置き換えます
        /// </summary>
        public string GetCsvText(char columnDelimiter, string rowDelimiter)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var line in Rows)
            {
                // ToCsvLine writes no delimiter itself. One is appended after every row, including
                // the last, so the text ends with rowDelimiter.
                sb.Append(line.ToCsvLine(columnDelimiter, rowDelimiter));
                sb.Append(rowDelimiter);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 指定したファイルをCSVファイルとして読み込みます
        /// </summary>
        /// <param name="filePath">CSVファイルのフルパス</param>
        /// <param name="encoding">ファイルのエンコード</param>
        /// <param name="columnDelimiter">項目同士の区切り文字(デフォルトはカンマ)</param>
        /// <param name="rowDelimiter">行同士の区切り文字(デフォルトは改行)</param>
        /// <param name="bufferSize">
        /// 読み込みのバッファサイズ。一度に読み込むメモリサイズ、サイズによって
        /// パフォーマンスが変わるが、ほとんど差が出ないと思われるので
        /// デフォルトは4096(一般的な値)とします
        /// </param>
        /// <returns>CSVの読み込み結果オブジェクト</returns>
        public static CsvReader Load(string filePath, Encoding encoding, char columnDelimiter, string rowDelimiter, int bufferSize = 4096)
        {
            CsvReader csv = new CsvReader();
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("filePath");
            }
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            if (string.IsNullOrEmpty(rowDelimiter))
            {
                throw new ArgumentException("rowDelimiter");
            }
            // The buffer must be able to hold a whole row delimiter, so that one chunk can contain
            // it.
            if (rowDelimiter.Length > bufferSize)
            {
                bufferSize = rowDelimiter.Length;
            }

            // Passing true lets a byte order mark in the file take precedence over the given
            // encoding.
            using (StreamReader sr = new StreamReader(filePath, encoding, true, bufferSize))
            {
                char[] chars = new char[bufferSize];
                string remainString = "";
                //１行に相当する格納バッファ
                var cols = new Columns();
                //１項目に相当する格納バッファ
                var sb = new StringBuilder();
                //""で囲まれた項目内かを記録するフラグ
                bool isIngoreDelimiter = false;

                //終了まで行う
                while (true)
                {
                    //バッファを最大数取得し、
                    // 分割された行の場合も考慮し、バッファされていない文字列を付け加えて検索する
                    int rCount = sr.Read(chars, 0, chars.Length);
                    // A file ending in rowDelimiter leaves both the field and the row empty here,
                    // so no blank row is added at the end.
                    if (rCount == 0)
                    {
                        //バッファの最後の項目として、溜めている文字列を登録する(空文字でも登録する)
                        if (sb.Length != 0 || cols.Count != 0)
                        {
                            cols.Add(sb.ToString());
                            sb.Clear();
                            //最後の行として、登録する(空行でも登録する)
                            csv.Rows.Add(cols);
                        }
                        break;
                    }
                    // Carried-over characters are scanned again at the front of this chunk. For
                    // example, with rowDelimiter "\r\n", a chunk ending in '\r' defers it until
                    // the '\n' arrives.
                    var bufString = remainString + new string(chars, 0, rCount);
                    remainString = "";
                    for (int cp = 0; cp < bufString.Length; cp++)
                    {
                        char c = bufString[cp];
                        if (c == '"')
                        {
                            // A quote as the last character of a chunk can't yet be told apart
                            // from the first half of an escaped pair, so it is deferred.
                            if ((cp + 1) >= bufString.Length)
                            {
                                remainString += c;
                            }
                            else if (isIngoreDelimiter && bufString[cp + 1] == '"')
                            {
                                sb.Append(c);
                                cp++;//エスケープした'"'の分を送る
                            }
                            else
                            {
                                // A single quote toggles quoted mode and is not stored; a doubled
                                // quote inside quotes is stored as one quote character.
                                isIngoreDelimiter = !isIngoreDelimiter;
                            }
                        }
                        else if (isIngoreDelimiter)
                        {
                            //無視中であれば無条件で文字列を格納
                            sb.Append(c);
                        }
                        else if (c == rowDelimiter[0])
                        {
                            //改行コードかをチェックする
                            if ((cp + rowDelimiter.Length - 1) >= bufString.Length)
                            {
                                //改行文字として不足しているので後ろに回す
                                remainString += bufString.Substring(cp);
                            }
                            else if (bufString.Substring(cp, rowDelimiter.Length) == rowDelimiter)
                            {
                                //改行文字なのでこれまでの文字列を項目として確定して次に行く
                                cols.Add(sb.ToString());
                                sb.Clear();
                                // Rows keeps a reference to this Columns object, so a new one must
                                // be created for the next row rather than clearing it.
                                csv.Rows.Add(cols);
                                cols = new Columns();
                                //改行文字列分で回す
                                cp += rowDelimiter.Length - 1;
                            }
                            else
                            {
                                //改行文字以外は通常の文字として扱う
                                sb.Append(c);
                            }
                        }
                        else if (c == columnDelimiter)
                        {
                            //区切り文字なのでこれまでの文字列を項目として確定して次に行く
                            cols.Add(sb.ToString());
                            // Inside quotes this branch is never reached. For example, a,"b,""c"""
                            // yields the two fields a and b,"c".
                            sb.Clear();
                        }
                        else
                        {
                            //その他の文字は普通に登録
                            sb.Append(c);
                        }

                    }

                }
            }
            return csv;
        }

        /// <summary>
        /// １行分の列情報
        /// </summary>
        public class Columns : List<string>
        {
            /// <summary>
            /// １行分の列情報より、csvの１行に相当するテキストを取得
            /// </summary>
            /// <param name="columnDelimiter">列の区切り文字</param>
            /// <param name="rowDelimiter">行の区切り文字</param>
            public string ToCsvLine(char columnDelimiter, string rowDelimiter)
            {
                var sb = new StringBuilder();
                bool isFirst = true;
                foreach (var s in this)
                {
                    if (!isFirst)
                    {
                        sb.Append(columnDelimiter);//２列目以降であれば事前に区切り文字を入れる
                    }
                    isFirst = false;

                    //文字列内に区切り記号などが含まれているか
                    bool isContainsDelimiter = false;
                    // A field is quoted when it contains the column delimiter, a quote, or a
                    // non-empty row delimiter. For example, say "hi" is written as "say ""hi""".
                    if (s.IndexOf(columnDelimiter) >= 0)
                    {
                        isContainsDelimiter = true;
                    }
                    else if (s.IndexOf('"') >= 0)
                    {
                        isContainsDelimiter = true;
                    }
                    else if (!string.IsNullOrEmpty(rowDelimiter) && s.IndexOf(rowDelimiter) >= 0)
                    {
                        isContainsDelimiter = true;
                    }
                    if (isContainsDelimiter)
                    {
                        sb.Append('"');//"で囲む
                    }
                    // Quotes are doubled in every field, but any field containing a quote is also
                    // wrapped, so the result parses back with Load.
                    sb.Append(s.Replace("\"", "\"\""));//"を２個並べて置き換える
                    if (isContainsDelimiter)
                    {
                        sb.Append('"');//"で囲む
                    }
                }
                return sb.ToString();
            }
        }
    }
}
