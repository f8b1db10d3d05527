/*
 * Turns an exception and its chain of inner exceptions into text, shows it in a message box, and
 * appends a diagnostic report to a log file. All Show overloads build their text through
 * GetMessage. GetMessage, GetSource and GetTargetSite each walk ex, then ex.InnerException and so
 * on, joining one value per level with a separator. AppendLog with an assembly switches to the
 * invariant culture while it formats the report, restores the culture, and passes the text to the
 * string overload. The string overload creates the folder and appends UTF-8 text, and failures
 * inside both try blocks are swallowed.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows;

namespace Belnedex.Seacd.Logic
{
    public static class ExceptionLogic
    {
        /// <summary>
        /// 例外表示
        /// </summary>
        /// <param name="ex"></param>
        public static void Show(Exception ex)
        {
            // Uses Root.Title as the caption and the error icon, and lists each message in the
            // chain on its own line.
            MessageBox.Show(GetMessage(ex), Root.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        /// <summary>
        /// 例外表示
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="iconImage"></param>
        public static void Show(Exception ex, MessageBoxImage iconImage)
        {
            MessageBox.Show(GetMessage(ex), Root.Title, MessageBoxButton.OK, iconImage);
        }

        /// <summary>
        /// 例外表示
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="iconImage"></param>
        /// <param name="appendText"></param>
        public static void Show(Exception ex, MessageBoxImage iconImage, string appendText)
        {
            // appendText is joined directly after the last message with no separator, so a caller
            // that wants a line break must include it in appendText.
            MessageBox.Show(GetMessage(ex) + appendText, Root.Title, MessageBoxButton.OK, iconImage);
        }

        /// <summary>
        /// 例外表示
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="iconImage"></param>
        /// <param name="appendText"></param>
        /// <param name="title"></param>
        public static void Show(Exception ex, MessageBoxImage iconImage, string appendText, string title)
        {
            // Behaves like the overload above, except that the caller's title replaces Root.Title
            // as the caption.
            MessageBox.Show(GetMessage(ex) + appendText, title, MessageBoxButton.OK, iconImage);
        }

        /// <summary>
        /// 例外表示
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public static void Show(string message, Exception ex)
        {
            // The caller's message comes first, then a blank line, then the exception chain.
            MessageBox.Show(message + "\n\n" + GetMessage(ex), Root.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 例外のメッセージ取得
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static string GetMessage(Exception ex, string breakString = null)
        {
            // A null ex skips the loop and returns an empty string. The separator is added only
            // once returnValue is non-empty, so it falls between entries and never before the
            // first one. Example: an outer "A" wrapping an inner "B" gives "A/B" with breakString
            // "/", and "A\nB" with the default null.
            string returnValue = "";
            Exception tmp = ex;
            while (tmp != null)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += breakString == null ? "\n" : breakString;
                }
                returnValue += tmp.Message;
                tmp = tmp.InnerException;
            }

            return returnValue;
        }
        /// <summary>
        /// 例外のソース取得
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static string GetSource(Exception ex, string breakString = null)
        {
            // Uses the same walk as GetMessage but collects the Source of each level, so a null
            // Source adds nothing for that level.
            string returnValue = "";
            Exception tmp = ex;
            while (tmp != null)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += breakString == null ? "\n" : breakString;
                }
                returnValue += tmp.Source;
                tmp = tmp.InnerException;
            }
            return returnValue;
        }
        /// <summary>
        /// 例外のターゲットサイト(Exceptionを発生させた関数や場所）取得
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static string GetTargetSite(Exception ex, string breakString = null)
        {
            string returnValue = "";
            Exception tmp = ex;
            while (tmp != null)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += breakString == null ? "\n" : breakString;
                }

                // TargetSite may be null, and the null-conditional operator makes that level add
                // nothing instead of throwing.
                returnValue += tmp.TargetSite?.ToString();
                tmp = tmp.InnerException;
            }

            return returnValue;
        }
        /// <summary>
        /// ログ追加
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="assembly"></param>
        /// <param name="ex"></param>
        public static void AppendLog(string filePath, Assembly assembly, Exception ex)
        {
            // 未処理の例外のトレース操作で日付を変換する場合に日本語化していると和暦変換がないので例外処理が発生する
            System.Globalization.CultureInfo tempCi = CultureTools.SetCurrentCulture(System.Globalization.CultureInfo.InvariantCulture);

            // Fields are appended in order. If any step throws, for example on a null assembly or
            // ex or an unreadable drive, the catch keeps the text built so far, and that partial
            // text is still written below.
            string logText = "";
            try
            {
                // DriveInfo is built from the first character of filePath only, so the path is
                // expected to start with a drive letter such as C.
                System.IO.DriveInfo d = new System.IO.DriveInfo(filePath.Substring(0, 1));
                logText += "DateTime: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                logText += Environment.NewLine;
                logText += "AssemblyPath: " + assembly.Location;
                logText += Environment.NewLine;
                logText += "AssemblyVersion: " + assembly.GetName().Version.ToString();
                logText += Environment.NewLine;
                logText += "OS: " + Environment.OSVersion.ToString();
                logText += Environment.NewLine;
                // With the invariant culture set above, "#,##0" gives comma thousands separators,
                // for example 1234567 becomes "1,234,567".
                logText += "DriveTotalSize: " + d.TotalSize.ToString("#,##0") + " byte";
                logText += Environment.NewLine;
                logText += "DriveTotalFreeSpace: " + d.TotalFreeSpace.ToString("#,##0") + " byte";
                logText += Environment.NewLine;
                // Chain values are joined with "/" rather than newlines, so each field stays on
                // one labelled line.
                logText += "Exception Message: " + GetMessage(ex, "/");
                logText += Environment.NewLine;
                logText += "Exception Source: " + GetSource(ex, "/");
                logText += Environment.NewLine;
                logText += "Exception TargetSite: " + GetTargetSite(ex, "/");
                logText += Environment.NewLine;
                logText += "Exception StackTrace:";
                logText += Environment.NewLine;
                // Only the outermost exception's stack trace is written, and the two newlines
                // leave a blank line between log entries.
                logText += ex.StackTrace;
                logText += Environment.NewLine;
                logText += Environment.NewLine;
            }
            catch
            {

            }

            // カルチャを元へ戻す
            CultureTools.SetCurrentCulture(tempCi);

            // Runs after the culture is restored. If the first step failed, logText is empty and
            // an empty string is appended.
            AppendLog(filePath, logText);
        }
        /// <summary>
        /// ログ追加
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="text"></param>
        public static void AppendLog(string filePath, string text)
        {
            try
            {
                // The folder is created first so the append does not fail on a missing directory.
                // AppendAllText creates the file when it is absent and appends to it otherwise.
                FileTools.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
                System.IO.File.AppendAllText(filePath, text, System.Text.Encoding.UTF8);
            }
            catch
            {

            }
        }
    }
}
