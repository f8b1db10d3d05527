/*
 * Decides whether and how to refresh the installed data set, choosing between a zip bundled with
 * the application and the newest release listed on a server. CurrentUpdate reads the current,
 * bundled and listed infos and keeps only those whose format version matches the supported one. If
 * the newest release beats both others, it offers to download and apply it. It then applies the
 * bundled copy if that still beats the current set. Both paths extract a zip into a fresh folder
 * under the data directory and swap that folder in for the current one. Failures surface as
 * warning boxes whose text GetMessage builds from the nested exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.IO;
using System.Net.Http;
using System.Net;
using System.Windows.Input;
using System.Drawing;

using DrawPoint = System.Drawing.Point;
using DrawRect = System.Drawing.Rectangle;
using DrawSize = System.Drawing.Size;

using WPoint = System.Windows.Point;
using WSize = System.Windows.Size;

namespace Belnedex.EqDataModel
{
    static class EqDataUpdater
    {
        /// <summary>
        /// DownloadFile treats 0 as the stream's default copy buffer, so this value only matters
        /// for release zips.
        /// </summary>
        private const int eqDataDownloadBufferSize = 4 * 1024 * 1024;    // 4MB

        /// <summary>
        /// Centers the dialog on the working area of the screen that contains the given
        /// device-pixel point. If the window has no presentation source yet, WpfTools returns the
        /// pixel values unchanged.
        /// </summary>
        public static bool ShowUpdateDialog(DrawPoint screenInLocation, EqDataInfo currenInfo, EqDataReleaseInfo releaseInfo, Uri releaseNoteUri)
        {
            EqDataUpdateView view = new EqDataUpdateView();
            EqDataUpdateViewModel viewmodel = new EqDataUpdateViewModel();

            viewmodel.CurrentInfo = currenInfo;
            viewmodel.ReleaseInfo = releaseInfo;
            viewmodel.ReleaseNoteUri = releaseNoteUri;
            view.DataContext = viewmodel;

            DrawRect screenInRect = System.Windows.Forms.Screen.GetWorkingArea(screenInLocation);
            WPoint screenPt = WpfTools.ToWpfPoint(view, screenInRect.Location);
            WSize screenSz = WpfTools.ToWpfSize(view, screenInRect.Size);

            view.WindowStartupLocation = WindowStartupLocation.Manual;
            // Example: a 1920x1040 area at 0,0 and a 600x400 window give Left 660 and Top 320.
            WPoint dispPt = new WPoint(screenPt.X + (screenSz.Width - view.Width) / 2.0, screenPt.Y + (screenSz.Height - view.Height) / 2.0);
            view.Left = dispPt.X;
            view.Top = dispPt.Y;

            // Clears any override cursor set by the caller while the modal dialog is open, so the
            // user gets a normal pointer, then restores it afterwards.
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;

            // ShowDialog returns false or null when the window closes without the button, and both
            // count as a refusal.
            bool isOk = view.ShowDialog().GetValueOrDefault();

            Mouse.OverrideCursor = cursor;

            return isOk;
        }

        /// <summary>
        /// 現在の機器データを更新する
        /// </summary>
        public static void CurrentUpdate(Version supportEqDataFormatVersion,
                                         string installEqDataDirPath, string eqDataDirPath, string currentDirPath, string downloadDirPath,
                                         Uri releaseUri, Uri releaseInfosFileUri, Uri releaseNoteUri, DrawPoint updateDialogShowScreenInPoint)
        {
            EqDataInfo defCurrentInfo = null;
            EqDataInfo defInstallInfo = null;

            // 現在の機器データ情報
            EqDataInfo currentInfo = EqData.GetCurrentInfo(currentDirPath);
            // A current set with a different format version is treated as absent, so any supported
            // candidate will beat it.
            defCurrentInfo = (currentInfo != null && (currentInfo.ToFormatVersion() == supportEqDataFormatVersion)) ? currentInfo : null;

            // アプリケーションフォルダに格納された機器データ情報
            EqDataInfo installInfo = null;
            string installZipPath = null;
            try
            {
                // Only the first zip that Directory.GetFiles returns is used. installZipPath is
                // set before defInstallInfo, so it is non-null whenever the bundled info is.
                string[] zipFiles = Directory.GetFiles(installEqDataDirPath, "*.zip");
                if (zipFiles.Any())
                {
                    installZipPath = zipFiles[0];
                    // If the entry is missing, ExtractString returns null and the JSON load
                    // throws. The catch below then warns, and the bundled copy is skipped.
                    string json = ZipTools.ExtractString(installZipPath, EqDataConstants.EqDataInfoFileName, Encoding.UTF8);

                    EqDataInfo info = EqDataInfo.LoadJsonString<EqDataInfo>(json);
                    defInstallInfo = (info != null && (info.ToFormatVersion() == supportEqDataFormatVersion)) ? info : null;
                }
            }
            catch (Exception ex)
            {
                string msg = GetMessage(new Exception("インストール版の機器データ情報が取得できませんでした。", ex));
                MessageBox.Show(msg, "機器データの更新", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // リリースデータの情報
            IEnumerable<EqDataReleaseInfo> releaseInfoList = DownloadReleaseInfos(releaseInfosFileUri, downloadDirPath);
            EqDataReleaseInfo defReleaseInfo = null;
            if (releaseInfoList != null)
            {
                // Version equality uses the parsed values. Since every remaining row has the same
                // version, > picks the latest parseable date, and a row whose date fails to parse
                // loses to any dated row.
                IEnumerable<EqDataReleaseInfo> releaseSupportInfoList = releaseInfoList.Where(x => x.ToFormatVersion() == supportEqDataFormatVersion);
                foreach (EqDataReleaseInfo info in releaseSupportInfoList)
                {
                    if (defReleaseInfo == null || ((EqDataInfo)info > defReleaseInfo))
                    {
                        defReleaseInfo = info;
                    }
                }
            }

            // The casts select the EqDataInfo operators. Because > is true against null, a
            // supported release qualifies when the bundled or current info is absent. A null
            // release never qualifies.
            if (((EqDataInfo)defReleaseInfo > defInstallInfo) && ((EqDataInfo)defReleaseInfo > defCurrentInfo))
            {
                // Deletes cached zips of every listed release that differs from the chosen one by
                // version or date, including rows of other formats. This keeps only the newest
                // download. Names rejected by GetDownloadFilePath are skipped.
                foreach (EqDataReleaseInfo info in releaseInfoList)
                {
                    if ((EqDataInfo)info != (EqDataInfo)defReleaseInfo)
                    {
                        try
                        {
                            string path = GetDownloadFilePath(downloadDirPath, info.FileName);
                            if (File.Exists(path))
                            {
                                File.Delete(path);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                

                // 最新リリース版をダウンロードして機器データ更新
                Exception downloadEx = UpdateByDownloadData(supportEqDataFormatVersion, 
                                                            eqDataDirPath, currentDirPath, downloadDirPath, releaseUri, releaseNoteUri, updateDialogShowScreenInPoint,
                                                            ref defCurrentInfo, ref defReleaseInfo);
                // defCurrentInfo is passed by ref, so the bundled check below compares against
                // whatever data the download path left in place.
                if (downloadEx != null)
                {
                    string msg = GetMessage(new Exception("ダウンロード版の機器データ更新ができませんでした。", downloadEx));
                    MessageBox.Show(msg, "機器データの更新", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            // This runs after the download path. After a successful download the refreshed current
            // info usually outranks the bundled copy. After a declined or failed download, the
            // bundled copy can still replace an older current set.
            if ((((EqDataInfo)defInstallInfo > defCurrentInfo)))
            {
                // 機器データを更新
                Exception installEx = UpdateByInstallData(eqDataDirPath, currentDirPath, installZipPath, ref defCurrentInfo, ref defInstallInfo);
                if (installEx != null)
                {
                    string msg = GetMessage(new Exception("インストール版の機器データ更新ができませんでした。", installEx));
                    MessageBox.Show(msg, "機器データの更新", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// On success the current info becomes the bundled info without re-reading the extracted
        /// info file. An extraction failure clears only the bundled info. A replacement failure
        /// clears both, because the current folder may already have been deleted.
        /// </summary>
        private static Exception UpdateByInstallData(string eqDataDirPath, string currentDirPath, string installZipPath,
                                                     ref EqDataInfo currentInfo, ref EqDataInfo installInfo)
        {
            Exception ex = null;

            string extractTempPath = null;
            try
            {
                extractTempPath = ExtractTempDir(installZipPath, eqDataDirPath);
            }
            catch (Exception exExtract)
            {
                installInfo = null;
                ex = new Exception("解凍失敗", exExtract);
            }

            if (ex == null)
            {
                try
                {
                    ReplaceCurentData(extractTempPath, currentDirPath);
                    currentInfo = installInfo;
                }
                catch (Exception exReplace)
                {
                    installInfo = null;
                    currentInfo = null;
                    ex = new Exception("置換失敗", exReplace);
                }
            }

            return ex;
        }

        /// <summary>
        /// Returns null on success or when the user declines, and otherwise an exception named
        /// after the first step that failed. releaseInfo is null on every return. currentInfo is
        /// set from the info file actually written into the current folder, not from the release
        /// list.
        /// </summary>
        private static Exception UpdateByDownloadData(Version supportEqDataFormatVersion,
                                                      string eqDataDirPath, string currentDirPath, string downloadDirPath,
                                                      Uri releaseUri, Uri releaseNoteUri, DrawPoint updateDialogShowScreenInPoint,
                                                      ref EqDataInfo currentInfo, ref EqDataReleaseInfo releaseInfo)
        {
            Exception ex = null;

            string downloadZipPath = null;
            try
            {
                // Throws for a name that resolves outside the download folder, and this method
                // reports that as a download failure.
                downloadZipPath = GetDownloadFilePath(downloadDirPath, releaseInfo.FileName);
            }
            catch (Exception exPath)
            {
                releaseInfo = null;
                return new Exception("ダウンロード失敗", exPath);
            }

            // A zip already in the cache skips both the dialog and the download, so a cached
            // release is applied without asking.
            if (!File.Exists(downloadZipPath))
            {
                // ダウンロードダイアログ

                if (ShowUpdateDialog(updateDialogShowScreenInPoint, currentInfo, releaseInfo, releaseNoteUri))
                {
                    // ダウンロード
                    try
                    {
                        // The relative name is resolved against releaseUri by standard URI rules.
                        // If releaseUri lacks a trailing slash, the name replaces its last segment
                        // instead of being appended.
                        Uri downloadUri = new Uri(releaseUri, new Uri(releaseInfo.FileName, UriKind.Relative));
                        bool isOk = DownloadFile(EqData.NetClient, downloadUri, downloadZipPath, eqDataDownloadBufferSize);
                        if (!isOk)
                        {
                            releaseInfo = null;
                        }
                    }
                    catch (Exception exDownload)
                    {
                        releaseInfo = null;
                        ex = new Exception("ダウンロード失敗", exDownload);
                    }
                }
                else
                {
                    releaseInfo = null;
                }
            }

            if (releaseInfo != null)
            {
                // 解凍して機器データを更新
                string extractTempPath = null;
                try
                {
                    extractTempPath = ExtractTempDir(downloadZipPath, eqDataDirPath);
                }
                catch (Exception exExtract)
                {
                    ex = new Exception("解凍失敗", exExtract);
                }

                if (ex == null)
                {
                    try
                    {
                        // Unlike the bundled path, currentInfo is not set here; it is re-read from
                        // disk below.
                        ReplaceCurentData(extractTempPath, currentDirPath);
                    }
                    catch (Exception exReplace)
                    {
                        currentInfo = null;
                        ex = new Exception("置換失敗", exReplace);
                    }
                }

                // The temp folder is removed whatever happened. After a successful move it no
                // longer exists at that path.
                try
                {
                    if (Directory.Exists(extractTempPath))
                    {
                        Directory.Delete(extractTempPath, true);
                    }
                }
                catch
                {
                }

                if (ex == null)
                {
                    try
                    {
                        // Reading the info file back confirms what was actually installed. A wrong
                        // format version counts as a failure.
                        EqDataInfo info = EqDataInfo.LoadJsonFile<EqDataInfo>(Path.Combine(currentDirPath, EqDataConstants.EqDataInfoFileName));

                        if (info != null && (info.ToFormatVersion() == supportEqDataFormatVersion))
                        {
                            currentInfo = info;
                        }
                        else
                        {
                            currentInfo = null;
                            ex = new Exception("リリース情報と" + EqDataConstants.EqDataInfoFileName + "が一致しない");
                        }
                    }
                    catch (Exception exJson)
                    {
                        currentInfo = null;
                        ex = new Exception("データ情報取得失敗", exJson);
                    }
                }

                // On any failure the zip is deleted, so the next run downloads it again instead of
                // reapplying a bad file through the cache check above.
                if (ex != null)
                {
                    try
                    {
                        if (File.Exists(downloadZipPath))
                        {
                            File.Delete(downloadZipPath);
                        }
                    }
                    catch
                    {
                    }
                }

                releaseInfo = null;
            }

            return ex;
        }

        /// <summary>
        /// リリース情報ファイルをダウンロードする
        /// </summary>
        private static IEnumerable<EqDataReleaseInfo> DownloadReleaseInfos(Uri releaseInfosFileUri, string releaseCacheDirPath)
        {
            IEnumerable<EqDataReleaseInfo> infos = null;
            string cache = Path.Combine(releaseCacheDirPath, EqDataConstants.EqDataReleaseInfosFileName);
            string download = Path.Combine(releaseCacheDirPath, (Guid.NewGuid().ToString() + ".csv"));

            // リリース情報ファイル
            try
            {
                DownloadFile(EqData.NetClient, releaseInfosFileUri, download);
            }
            catch
            {
            }

            if (File.Exists(download))
            {
                try
                {
                    infos = EqDataReleaseInfo.LoadFile(download);
                }
                catch
                {
                }

                if (infos != null)
                {
                    try
                    {
                        File.Copy(download, cache, true);
                    }
                    catch
                    {
                    }
                }

                try
                {
                    File.Delete(download);
                }
                catch
                {
                }
            }

            if (infos == null)
            {
                try
                {
                    if (File.Exists(cache))
                    {
                        infos = EqDataReleaseInfo.LoadFile(cache);
                    }
                }
                catch
                {
                }
            }

            return infos;
        }

        /// <summary>
        /// Combines the folder with a name taken from the release list and throws ArgumentException
        /// unless the resolved path stays inside the folder. Example: folder C:\dl and name
        /// ..\x.zip resolve to C:\x.zip, which lacks the prefix C:\dl\ and is rejected. An empty
        /// folder means the working directory. The combined path is returned, not the resolved one.
        /// </summary>
        private static string GetDownloadFilePath(string downloadDirPath, string fileName)
        {
            string path = Path.Combine(downloadDirPath, fileName);
            string baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(downloadDirPath) ? "." : downloadDirPath);
            // The trailing separator stops a sibling folder such as dl2 from passing the prefix
            // test for dl.
            if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFullPath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("ファイル名が不正です: " + fileName);
            }
            return path;
        }

        /// <summary>
        /// Returns a new GUID-named folder holding the whole archive. On failure the partial folder
        /// is removed before the exception propagates, so callers get either a complete folder or
        /// none.
        /// </summary>
        private static string ExtractTempDir(string sourceZipPath, string extractParentDirPath)
        {
            string extractDirPath = Path.Combine(extractParentDirPath, Guid.NewGuid().ToString());

            try
            {
                if (Directory.Exists(extractDirPath))
                {
                    Directory.Delete(extractDirPath, true);
                }
                Directory.CreateDirectory(extractDirPath);

                ZipTools.ExtractAllFiles(sourceZipPath, extractDirPath);
            }
            catch (Exception ex)
            {
                try
                {
                    if (Directory.Exists(extractDirPath))
                    {
                        Directory.Delete(extractDirPath, true);
                    }
                }
                catch
                {
                }

                throw ex;
            }

            return extractDirPath;
        }

        /// <summary>
        /// 機器データを更新する
        /// </summary>
        private static void ReplaceCurentData(string extractDirPath, string currentDirPath)
        {
            try
            {
                if (Directory.Exists(currentDirPath))
                {
                    Directory.Delete(currentDirPath, true);
                }

                Directory.Move(extractDirPath, currentDirPath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// ファイルをダウンロードする
        /// </summary>
        public static bool DownloadFile(HttpClient netClient, Uri downloadFileUri, string saveFilePath, int bufferSize = 0)
        {
            bool isSuccess = false;

            try
            {
                Task<HttpResponseMessage> task = netClient.GetAsync(downloadFileUri, HttpCompletionOption.ResponseHeadersRead);
                task.Wait();


                HttpResponseMessage response = task.Result;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    HttpContent content = response.Content;
                    Task<Stream> taskStream = content.ReadAsStreamAsync();
                    taskStream.Wait();

                    using (Stream dlStream = taskStream.Result)
                    {
                        // 保存先のディレクトリがなかったら作る
                        string downDirPath = Path.GetDirectoryName(saveFilePath);
                        if (!Directory.Exists(downDirPath))
                        {
                            Directory.CreateDirectory(downDirPath);
                        }

                        // ダウンロードしたデータをファイルに保存
                        using (FileStream outStream = new FileStream(saveFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            // 0 selects CopyTo's default buffer size.
                            if (bufferSize == 0)
                            {
                                dlStream.CopyTo(outStream);
                            }
                            else
                            {
                                dlStream.CopyTo(outStream, bufferSize);
                            }
                        }
                    }

                    isSuccess = true;
                }

                else
                {
                    throw new Exception("コード: " + ((int)response.StatusCode).ToString());
                }
            }
            catch (Exception ex)
            {
                try
                {
                    if (File.Exists(saveFilePath))
                    {
                        File.Delete(saveFilePath);
                    }
                }
                catch
                {
                }

                throw new Exception("アドレス: " + downloadFileUri.ToString(), ex);
            }

            return isSuccess;
        }

        /// <summary>
        /// Tries up to 100 random names under the system temp folder. A failed attempt is retried
        /// only if the attempted folder exists; any other failure is rethrown. An IOException
        /// follows if no attempt succeeds.
        /// </summary>
        public static string GetTempDirectryPath()
        {
            string tempDirPath = null;
            for (int i = 0; i < 100; i++)
            {
                string tempPath = null;
                try
                {
                    tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    Directory.CreateDirectory(tempPath);
                    tempDirPath = tempPath;
                }
                catch (Exception ex)
                {
                    if (Directory.Exists(tempPath))
                    {
                        // もう一度コールする
                        continue;
                    }
                    throw ex;
                }
                break;
            }

            if (tempDirPath == null)
            {
                throw new IOException("ユニークなディレクトリが作成できませんでした。");
            }

            return tempDirPath;
        }

        /// <summary>
        /// Joins the messages of the exception and all its inner exceptions, outermost first, with
        /// a blank line between them. Example: an exception with message A wrapping one with
        /// message B gives A, a blank line, then B. A null argument yields an empty string.
        /// </summary>
        public static string GetMessage(Exception ex)
        {
            string str = "";
            for (Exception exp = ex; exp != null; exp = exp.InnerException)
            {
                str += ((string.IsNullOrEmpty(str) ? "" : "\n\n") + exp.Message);
            }

            return str;
        }
    }
}
