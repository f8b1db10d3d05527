/*
 * Static file and folder helpers. They show a file dialog with one retry, build collision-free,
 * backup and temporary paths, GZip a file's bytes, and create folders or delete them quietly. The
 * methods share no state.
 */
using System;
using System.IO;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// ファイル・フォルダの共通処理
    /// </summary>
    public static class FileTools
    {
        /// <summary>
        /// ファイルダイアログを表示します。初期フォルダ・ファイル名が使えずに開けないときは、それらを外して開き直します。
        /// </summary>
        /// <param name="exception">開けなかったときの例外（開けたときは null）</param>
        /// <returns>ダイアログの結果（開けなかったときは null）</returns>
        public static bool? ShowDialog(Microsoft.Win32.FileDialog dialog, out Exception exception)
        {
            // exception is set on the first failure and cleared again when the retry succeeds, so
            // it is null whenever a result is returned.
            exception = null;
            try
            {
                return dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            try
            {
                // The retry shows the same dialog without the initial folder and file name. If
                // that also fails, null is returned with the second exception.
                dialog.InitialDirectory = null;
                dialog.FileName = null;
                bool? result = dialog.ShowDialog();
                exception = null;
                return result;
            }
            catch (Exception ex)
            {
                exception = ex;
                return null;
            }
        }

        /// <summary>ファイル名を取得します（null のときは null）。</summary>
        public static string GetFileName(string filePath)
        {
            return filePath == null ? null : Path.GetFileName(filePath);
        }

        /// <summary>ファイルの中身を GZip で圧縮したバイト列（ファイルが無い・読めないときは null）。</summary>
        public static byte[] GetFileGZipBytes(string filePath)
        {
            // A null path or a file that does not exist gives null.
            if (filePath == null || !File.Exists(filePath))
            {
                return null;
            }
            return GZipTools.Compress(File.ReadAllBytes(filePath));
        }

        /// <summary>
        /// 既にあるファイルと重ならないパスを返します（「名前 (2).拡張子」のように番号を付ける）。
        /// </summary>
        public static string GetNewFilePath(string filePath)
        {
            string newFilePath = filePath;
            // GetDirectoryName returns null for a root path, and the empty string keeps
            // Path.Combine from throwing.
            string dirPath = Path.GetDirectoryName(filePath) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);
            // Numbering starts at 2 and counts up to the first free name: with "a.txt" and "a
            // (2).txt" taken, it returns "a (3).txt". A path that does not exist comes back
            // unchanged.
            for (int number = 2; File.Exists(newFilePath); number++)
            {
                newFilePath = Path.Combine(dirPath, name + " (" + number + ")" + extension);
            }
            return newFilePath;
        }

        /// <summary>上書きする前のファイルを残すバックアップのパス（元のパスの末尾に .bak）</summary>
        public static string GetBackupFilePath(string filePath)
        {
            // A plain append, so "x.dat" becomes "x.dat.bak".
            return filePath + ".bak";
        }

        /// <summary>フォルダが無ければ作ります。</summary>
        public static void CreateDirectory(string dirPath)
        {
            if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
        }

        /// <summary>
        /// フォルダを削除します。削除できなければ何もしません。
        /// </summary>
        /// <param name="isRecursive">中のファイル・フォルダごと削除するか（false なら空のときだけ削除される）</param>
        public static void DeleteDirectory(string dirPath, bool isRecursive)
        {
            try
            {
                // Every failure is swallowed, including a folder that is not empty when
                // isRecursive is false.
                if (Directory.Exists(dirPath))
                {
                    Directory.Delete(dirPath, isRecursive);
                }
            }
            catch
            {
            }
        }

        /// <summary>一時フォルダの中に新しい空のフォルダを作り、そのパスを返します。</summary>
        public static string GetTempDirectryPath()
        {
            // The GUID in "N" form, 32 hex digits without hyphens, gives a practically unique
            // folder name.
            string dirPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dirPath);
            return dirPath;
        }

        /// <summary>
        /// 一時フォルダに新しいファイルのパスを作ります。
        /// </summary>
        /// <param name="extension">拡張子（"." から）</param>
        /// <param name="isCreate">空のファイルを作っておくか</param>
        public static string CreateTempFile(string extension, bool isCreate)
        {
            // extension is appended as given, so it must include the dot. Without isCreate, only
            // the path is built and no file exists yet.
            string filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            if (isCreate)
            {
                File.WriteAllBytes(filePath, new byte[0]);
            }
            return filePath;
        }
    }
}
