/*
 * Opens files with their associated applications and brings the started program's window to the
 * front. RunApplication starts each path through Process.Start and keeps the first failure. It
 * then either activates a window, falling back to a running process found by name, or shows one
 * warning box for the whole batch. IsFileExtensionAssociation separately reports whether the
 * file's extension has a key under HKEY_CLASSES_ROOT.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 指定したファイルをOSに対応する関連づけされたアプリケーションで開くことができます。
    /// </summary>
    /// <remarks>
    /// 開くことができなかった場合にメッセージを出す。
    /// </remarks>
    public class ProcessLogic
    {
        #region DLL

        /// <summary>
        /// 指定されたウィンドウを前面に表示する。
        /// </summary>
        /// <param name="hWnd">ウィンドウハンドル</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// 指定されたウィンドウの表示状態を非同期に設定する。
        /// </summary>
        /// <param name="hWnd">ウィンドウハンドル</param>
        /// <param name="nCmdShow">表示状態</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// 指定されたウィンドウが最小化されているか調べる。
        /// </summary>
        /// <param name="hWnd">ウィンドウハンドル</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// 指定されたウィンドウを最小化から元に戻して前面に表示する。
        /// </summary>
        /// <param name="hWnd">ウィンドウハンドル</param>
        private static void WakeupWindow(IntPtr hWnd)
        {
            // A minimized window is restored before activation, so it becomes visible and not only
            // focused.
            if (IsIconic(hWnd))
            {
                ShowWindowAsync(hWnd, SW_RESTORE);
            }
            SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// Passed as nCmdShow to ShowWindowAsync to restore a minimized window.
        /// </summary>
        private const int SW_RESTORE = 9;

        #endregion

        /// <summary>
        /// 指定した拡張子で、OSが関連付けされたアプリケーションで開けるかどうか
        /// 戻り値：可能な場合はtrue
        /// </summary>
        public static bool IsFileExtensionAssociation(string filePath)
        {
            bool isFileExtAsso = false;
            try
            {
                string EXT = System.IO.Path.GetExtension(filePath);
                // The key is opened read-only just to test that it exists, and it is closed at
                // once. Any exception on the way yields false.
                Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(EXT, false);
                if (rkey != null)
                {
                    rkey.Close();
                    isFileExtAsso = true;
                }
            }
            catch
            {
            }
            return isFileExtAsso;
        }

        /// <summary>
        /// 引数で指定されたファイルに関連するアプリケーションを起動する。
        /// </summary>
        /// <param name="filePath"></param>
        public static void RunApplication(string filePath)
        {
            RunApplication(new[] { filePath }, null);
        }

        /// <summary>
        /// 引数で指定されたファイルに関連するアプリケーションを起動する。
        /// </summary>
        /// <param name="filePathList"></param>
        public static void RunApplication(IEnumerable<string> filePathList)
        {
            RunApplication(filePathList, null);
        }

        /// <summary>
        /// 引数で指定されたファイルに関連するアプリケーションを起動する。
        /// </summary>
        /// <param name="filePathList">開きたいファイルのパス</param>
        /// <param name="processName">起動したプロセスが取得できない場合に探すプロセス名</param>
        public static void RunApplication(IEnumerable<string> filePathList,
            string processName)
        {
            // An empty sequence does nothing and shows no message. The sequence is enumerated
            // several times (Any, foreach, Count, First), so a lazily computed one is re-run each
            // time.
            if (filePathList.Any())
            {
                Exception exception = null;
                Process process = null;
                foreach (string filePath in filePathList)
                {
                    try
                    {
                        // process is overwritten on every start, so after the loop it holds the
                        // last path's result. That result may be null even if an earlier start
                        // returned a process.
                        process = Process.Start(filePath);
                    }
                    catch (Exception ex)
                    {
                        if (exception == null)
                        {
                            // Only the first failure is kept for the message. Later failures are
                            // dropped, but the remaining paths are still started.
                            exception = ex;
                        }
                    }
                }
                // A window is activated only when every path started without an exception.
                if (exception == null)
                {
                    // When Process.Start returned null and a processName is given, the first
                    // running process with that name is activated instead.
                    if (process == null && processName != null && processName.Length != 0)
                    {
                        // 既存のプロセスが使われてProcess.Start()がnullを返した場合は、
                        // プロセス名から起動中のプロセスを取得する。
                        Process[] procs = Process.GetProcessesByName(processName);
                        if (procs.Length != 0)
                        {
                            process = procs[0];
                        }
                    }
                    if (process != null)
                    {
                        WakeupWindow(process.MainWindowHandle);
                    }
                }
                else
                {
                    // For a single path the message uses its file name, e.g. 'plan.pdf'
                    // を開くことができませんでした。. For several paths it uses a generic word. Either way, the
                    // first exception's message follows after a blank line.
                    string messageText = filePathList.Count() == 1 ?
                        $"'{Path.GetFileName(filePathList.First())}' " :
                        "ファイル";
                    messageText += "を開くことができませんでした。";
                    if (exception != null)
                    {
                        messageText += Environment.NewLine + Environment.NewLine;
                        messageText += exception.Message;
                    }
                    MessageBox.Show(messageText, Root.Title, MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                }
            }
        }
    }
}
