/*
 * Exposes the Help-menu commands as static ICommand properties, each built from a can-execute test
 * and an execute method. The manual and guide commands build a path to a shortcut file under the
 * assembly's Document folder. The update, online-support and support-information commands draw on
 * the shared Root state (license manager, web config, assembly version and folders). Every command
 * that opens a document, URL or folder passes it to ProcessLogic.RunApplication. The update-check
 * pair also reads and writes the "StartingUpdateChecked" setting in AppConfig.Current.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Microsoft.Win32;

using SupportInfo;

using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;

namespace Belnedex.Seacd.Command
{
    /// <summary>
    /// Holds no instance state; every command depends only on Root, AppConfig and the file system
    /// at the moment it is queried or run.
    /// </summary>
    public static class SupportCommands
    {
        /// <summary>
        /// 「SeACD2 操作マニュアル」表示コマンド
        /// </summary>
        public static ICommand OperationManual { get; set; } = new DelegateCommand(CanOperationManual, OperationManualExecute);

        /// <summary>
        /// 操作マニュアル表示可否テスト
        /// </summary>
        /// <returns></returns>
        private static bool CanOperationManual()
        {
            // When the assembly directory is unknown, the path is an empty string, and File.Exists
            // returns false for it, so the command stays disabled instead of launching nothing.
            return File.Exists(GetOperationManualFilePath());
        }

        /// <summary>
        /// 「SeACD2 操作マニュアル」表示実行メソッド
        /// </summary>
        private static void OperationManualExecute()
        {
            // The path is rebuilt here rather than cached, so it matches the one the can-execute
            // test just checked.
            ProcessLogic.RunApplication(GetOperationManualFilePath());
        }

        /// <summary>
        /// 操作マニュアルファイルパス取得
        /// </summary>
        /// <returns></returns>
        private static string GetOperationManualFilePath()
        {
            // Starts empty so a missing assembly directory yields "", which the can-execute test
            // treats as "file not present".
            string operationManualPath = "";
            if (!string.IsNullOrEmpty(Root.AssemblyDirPath))
            {
                // The backslash inside the relative part is combined as-is, giving a path under
                // the assembly folder's Document subfolder.
                operationManualPath = Path.Combine(Root.AssemblyDirPath, "Document\\SeACD 2 操作マニュアル.url");
            }
            return operationManualPath;
        }

        /// <summary>
        /// 「SeACD2 ユーザーガイド」表示コマンド
        /// </summary>
        public static ICommand UserGuide { get; set; } = new DelegateCommand(CanUserGuide, UserGuideExecute);

        /// <summary>
        /// ユーザーガイド表示可否テスト
        /// </summary>
        /// <returns></returns>
        private static bool CanUserGuide()
        {
            // Disabled whenever the shortcut file is absent, using the same empty-path rule as the
            // operation manual.
            return File.Exists(GetUserGuideFilePath());
        }

        /// <summary>
        /// 「SeACD2 ユーザーガイド」表示実行メソッド
        /// </summary>
        private static void UserGuideExecute()
        {
            ProcessLogic.RunApplication(GetUserGuideFilePath());
        }

        /// <summary>
        /// ユーザーガイドファイルパス取得
        /// </summary>
        /// <returns></returns>
        private static string GetUserGuideFilePath()
        {
            // Same pattern as the operation manual path; only the file name differs.
            string operationManualPath = "";
            if (!string.IsNullOrEmpty(Root.AssemblyDirPath))
            {
                operationManualPath = Path.Combine(Root.AssemblyDirPath, "Document\\SeACD 2 ユーザーガイド.url");
            }
            return operationManualPath;
        }

        /// <summary>
        /// 「SeACD2 セットアップガイド」表示コマンド
        /// </summary>
        public static ICommand SetupGuide { get; set; } = new DelegateCommand(CanSetupGuide, SetupGuideExecute);

        /// <summary>
        /// セットアップガイド表示可否テスト
        /// </summary>
        /// <returns></returns>
        private static bool CanSetupGuide()
        {
            // Disabled whenever the setup guide shortcut is absent or the assembly directory is
            // unknown.
            return File.Exists(GetSetupGuideFilePath());
        }

        /// <summary>
        /// 「SeACD2 セットアップガイド」表示実行メソッド
        /// </summary>
        private static void SetupGuideExecute()
        {
            ProcessLogic.RunApplication(GetSetupGuideFilePath());
        }

        /// <summary>
        /// セットアップガイドファイルパス取得
        /// </summary>
        /// <returns></returns>
        private static string GetSetupGuideFilePath()
        {
            // Same empty-on-unknown-directory rule as the other guide paths.
            string operationManualPath = "";
            if (!string.IsNullOrEmpty(Root.AssemblyDirPath))
            {
                operationManualPath = Path.Combine(Root.AssemblyDirPath, "Document\\SeACD 2 セットアップガイド.url");
            }
            return operationManualPath;
        }

        /// <summary>
        /// 「SeACD2 起動時に最新版をチェックする」コマンド
        /// </summary>
        public static ICommand UpdateCheckStart { get; set; } = new DelegateCommand(CanUpdateCheckStart, UpdateCheckStartExecute);

        /// <summary>
        /// 起動時に最新版を表示できるかどうかテスト
        /// </summary>
        /// <returns></returns>
        private static bool CanUpdateCheckStart()
        {
            bool result = false;
            // Requires both the license conditions of CanUpdateCheck and the stored preference; a
            // missing "StartingUpdateChecked" entry counts as true, so the check runs by default.
            if (CanUpdateCheck() && AppConfig.Current.GetValue("StartingUpdateChecked", true) == true)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 起動時に最新版をチェックする実行メソッド
        /// </summary>
        private static void UpdateCheckStartExecute()
        {
            // Discards the result: when starting up, no "no updates" message is shown if nothing
            // newer exists.
            UpdateCheckDo();
        }

        /// <summary>
        /// 「SeACD2 最新版をチェックする」コマンド
        /// </summary>
        public static ICommand UpdateCheck { get; set; } = new DelegateCommand(CanUpdateCheck, UpdateCheckExecute);

        /// <summary>
        /// 最新版をチェックできるかどうかテスト
        /// </summary>
        /// <returns></returns>
        private static bool CanUpdateCheck()
        {
            bool result = false;
            // Only a licensed, non-trial user whose contract has not expired (zero or more days
            // remaining) may check for updates; a null license manager disables the command.
            if (Root.LicenseManager != null && !Root.LicenseManager.IsTrialUser && !Root.LicenseManager.IsNoLimitTrialUser
                && Root.LicenseManager.IsLicense && Root.LicenseManager.ContractRemainderDays >= 0)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 最新版をチェックする実行メソッド
        /// </summary>
        private static void UpdateCheckExecute()
        {
            bool result = UpdateCheckDo();
            if (!result)
            {
                // Also shown when UpdateCheckDo returned false because the license manager was
                // null or the checker reported no update information.
                MessageBox.Show("新しい更新プログラムはありません。", "最新版のチェック",
                MessageBoxButton.OK,
                MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// 最新版をチェックする処理メソッド
        /// </summary>
        /// <returns></returns>
        private static bool UpdateCheckDo()
        {
            // Returns true only when an update dialog was actually shown; false covers both "no
            // update" and "no license manager".
            bool result = false;
            if (Root.LicenseManager != null)
            {
                string productName = "";
                // Picks the product identifier from the license type and process bitness; for any
                // other license type the name stays empty and is passed as-is.
                switch (Root.LicenseManager.LicenseType)
                {
                    case LicenseManager.LicenseTypes.Online:
                        productName = Environment.Is64BitProcess ? "Seacd_Online_x64" : "Seacd_Online_x86";
                        break;
                    case LicenseManager.LicenseTypes.USB:
                        productName = Environment.Is64BitProcess ? "Seacd_USB_x64" : "Seacd_USB_x86";
                        break;
                }
                // Saves the current override cursor so the wait cursor can be undone afterwards,
                // even if one was already set.
                var cursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                Belnedex.UpdateCheck.UpdateCheck updateCheck = new Belnedex.UpdateCheck.UpdateCheck(productName, Root.WebConfig.UpdateInfoFileUrl, Root.AssemblyName.Version, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Belnedex System Planning\\Seacd\\2\\License\\");
                // The check runs synchronously on the calling thread while the wait cursor is
                // shown.
                bool updateCheckFlag = updateCheck.CheckStart(false);
                // Treats a failed check and a missing UpdateInfo alike by dropping the checker, so
                // the dialog below is skipped.
                if (updateCheckFlag == false || updateCheck.UpdateInfo == null)
                {
                    updateCheck = null;
                }
                // Restored before the dialog opens so the modal window does not inherit the wait
                // cursor.
                Mouse.OverrideCursor = cursor;
                if (updateCheck != null)
                {
                    // Seeds the dialog with the stored startup preference, defaulting to true, so
                    // the user can change it there.
                    updateCheck.StartingUpdateChecked = AppConfig.Current.GetValue("StartingUpdateChecked", true);
                    UpdateInfoView updateInfoView = new UpdateInfoView(updateCheck, Root.Title);
                    updateInfoView.Owner = MainView.Current;
                    updateInfoView.ShowDialog();
                    // Writes back whatever the dialog left in StartingUpdateChecked and saves at
                    // once, so CanUpdateCheckStart sees the new choice on the next start.
                    AppConfig.Current.SetValue("StartingUpdateChecked", updateCheck.StartingUpdateChecked);
                    AppConfig.Current.SaveFile();
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 「SeACD2 リリースノートを表示する」コマンド
        /// </summary>
        public static ICommand ShowReleaseNote { get; set; } = new DelegateCommand(CanShowReleaseNote, ShowReleaseNoteExecute);

        /// <summary>
        /// リリースノート表示テスト
        /// </summary>
        /// <returns></returns>
        private static bool CanShowReleaseNote()
        {
            return true;
        }

        /// <summary>
        /// リリースノート表示実行メソッド
        /// </summary>
        private static void ShowReleaseNoteExecute()
        {
            ProcessLogic.RunApplication(GetReleaseNoteLinkUrl());
        }

        /// <summary>
        /// リリースノートリンク先Urlアドレス取得メソッド
        /// </summary>
        /// <returns></returns>
        private static string GetReleaseNoteLinkUrl()
        {
            string url = "";
            // With no format configured, the URL stays empty and that empty string is what gets
            // launched.
            if (!string.IsNullOrEmpty(Root.WebConfig.UpdateHistoryUrlFormat))
            {
                Version ver = Root.AssemblyName.Version;
                // The format receives major, minor and build as placeholders 0, 1 and 2; for
                // version 2.3.5 those are 2, 3 and 5, and the revision is not used.
                url = string.Format(Root.WebConfig.UpdateHistoryUrlFormat, ver.Major, ver.Minor, ver.Build);
            }
            return url;
        }

        /// <summary>
        /// 「eqData リリースノートを表示する」コマンド
        /// </summary>
        public static ICommand ShowEqDataReleaseNote { get; set; } = new DelegateCommand(CanShowEqDataReleaseNote, ShowEqDataReleaseNoteExecute);

        /// <summary>
        /// eqData のリリースノート表示テスト
        /// </summary>
        /// <returns></returns>
        private static bool CanShowEqDataReleaseNote()
        {
            return true;
        }

        /// <summary>
        /// eqData のリリースノート表示を実行
        /// </summary>
        private static void ShowEqDataReleaseNoteExecute()
        {
            // Launches the configured URL directly, with no check for an empty value, since the
            // command is always enabled.
            ProcessLogic.RunApplication(Root.WebConfig.EqDataReleaseNoteUrl);
        }

        /// <summary>
        /// 「オンラインサポート」コマンド
        /// </summary>
        public static ICommand OnlineSupport { get; set; } = new DelegateCommand(CanOnlineSupport, OnlineSupportExecute);

        /// <summary>
        /// オンラインサポート出来るかテスト
        /// </summary>
        /// <returns></returns>
        private static bool CanOnlineSupport()
        {
            bool result = false;
            // Online support uses the same license conditions as the update check.
            if (CanUpdateCheck())
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// オンラインサポートを実行
        /// </summary>
        private static void OnlineSupportExecute()
        {
            if (Root.LicenseManager != null)
            {
                // Switches to the invariant culture so the date and number strings below are
                // formatted the same way on every locale; the returned value restores the previous
                // culture afterwards.
                var saveCulture = CultureTools.SetCurrentCulture(System.Globalization.CultureInfo.InvariantCulture);
                switch (Root.LicenseManager.LicenseType)
                {
                    case LicenseManager.LicenseTypes.Online:
                    {
                        // The product key is split on hyphens; each segment goes into its own
                        // query parameter, and a missing segment becomes an empty value instead of
                        // throwing.
                        string[] pk = Root.LicenseManager.ProductKey.Split('-');
                        string onlineSupportLink = "https://www.vendor.example/support/UserLogin.cgi";
                        onlineSupportLink += "?mode=online";
                        // Segments are not sent in order: for a key "A-B-C-D-E-F", XP9=A, XP2=B,
                        // XPD=C, XPG=D, XP1=E and XP8=F.
                        onlineSupportLink += "&XP1=" + (pk.Length >= 5 ? pk[4] : "");
                        onlineSupportLink += "&XP2=" + (pk.Length >= 2 ? pk[1] : "");
                        onlineSupportLink += "&XP3=XV9R";
                        onlineSupportLink += "&XP4=2";
                        onlineSupportLink += "&XP5=0";
                        onlineSupportLink += "&XP6=6VB7";
                        // Turns the remaining contract days into an expiry date: with 30 days left
                        // on the first of a month, this is that date plus 30 days, written as
                        // yyyyMMdd.
                        onlineSupportLink += "&XP7=" + DateTime.Now.AddDays(Root.LicenseManager.ContractRemainderDays).ToString("yyyyMMdd");
                        onlineSupportLink += "&XP8=" + (pk.Length >= 6 ? pk[5] : "");
                        onlineSupportLink += "&XP9=" + (pk.Length >= 1 ? pk[0] : "");
                        onlineSupportLink += "&XPA=1";
                        onlineSupportLink += "&XPB=4CQ5";
                        onlineSupportLink += "&XPC=0";
                        onlineSupportLink += "&XPD=" + (pk.Length >= 3 ? pk[2] : "");
                        onlineSupportLink += "&XPE=" + Root.LicenseManager.UserNumber.ToString();
                        onlineSupportLink += "&XPF=" + Root.LicenseManager.AppNumberOfUniversal.ToString();
                        onlineSupportLink += "&XPG=" + (pk.Length >= 4 ? pk[3] : "");
                        ProcessLogic.RunApplication(onlineSupportLink);
                    }
                        break;
                    case LicenseManager.LicenseTypes.USB:
                    {
                        // The USB case sends the whole product key unsplit along with the
                        // application number.
                        string[] pk = Root.LicenseManager.ProductKey.Split('-');
                        string onlineSupportLink = "https://www.vendor.example/support/UserLogin.cgi";
                        onlineSupportLink += "?mode=usb";
                        onlineSupportLink += "&app=" + Root.LicenseManager.AppNumberOfUniversal.ToString();
                        onlineSupportLink += "&pkey=" + Root.LicenseManager.ProductKey;
                        ProcessLogic.RunApplication(onlineSupportLink);
                    }
                        break;
                }
                // Runs after either branch, and also when the license type matches neither case
                // and nothing is launched.
                CultureTools.SetCurrentCulture(saveCulture);
            }
        }

        /// <summary>
        /// 「SeACD2 ホームページ」コマンド
        /// </summary>
        public static ICommand WeHomePage { get; set; } = new DelegateCommand(() => { return true; }, WeHomePageExecute);

        /// <summary>
        /// ホームページ実行メソッド
        /// </summary>
        private static void WeHomePageExecute()
        {
            // Always enabled; opens the fixed home page URL.
            ProcessLogic.RunApplication("https://vendor.example/");
        }

        /// <summary>
        /// 「テクニカルサポートサイト」コマンド
        /// </summary>
        public static ICommand TotalSupportSite { get; set; } = new DelegateCommand(() => { return true; }, TotalSupportSiteExecute);

        /// <summary>
        /// テクニカルサポートサイト実行メソッド
        /// </summary>
        private static void TotalSupportSiteExecute()
        {
            // Always enabled; opens the fixed technical support URL.
            ProcessLogic.RunApplication("https://support.vendor.example/");
        }

        /// <summary>
        /// 「アプリケーション情報のファイルの送信画面を表示する」コマンド
        /// </summary>
        public static ICommand SupportInfoSend { get; set; } = new DelegateCommand(() => { return true; }, SupportInfoSendExecute);

        /// <summary>
        /// アプリケーション情報取得送信実行メソッド
        /// </summary>
        private static void SupportInfoSendExecute()
        {
            // Passing null means no exception is attached and no exception log file is looked up.
            ShowSupportInfoSend(null);
        }

        /// <summary>
        /// アプリケーション情報取得送信実処理
        /// </summary>
        /// <param name="appEx"></param>
        public static void ShowSupportInfoSend(Exception appEx)
        {
            // Any failure while gathering information or starting the service, including a
            // registry value of an unexpected type, is caught and reported below.
            try
            {
                var app = Root.Current;
                // The process's main window handle is passed so the support service can relate to
                // the application window.
                IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
                string appName = Root.Title;
                string appEditionStr = Root.EditionMode.ToString();
                Version revitVersion = null;
                string logFilePath = null;
                // Log files are searched for only when an exception is supplied; otherwise
                // LogFilePath stays null.
                if (appEx != null)
                {
                    // Takes the "Exp*.log" file whose full path sorts last in descending order;
                    // when none exist, no log is attached.
                    var logFiles = Directory.GetFiles(Root.LogsDirPath, "Exp*.log", SearchOption.TopDirectoryOnly).OrderByDescending(item => item).ToList();
                    if (logFiles.Count > 0)
                        logFilePath = logFiles[0];
                }
                string logEncodingName = "UTF-8";
                var appInformation = new SupportInfo.AppInformation
                {
                    WindowHandle = hWnd,
                    Name = appName,
                    EditionName = appEditionStr,
                    Version = Root.AssemblyName.Version,
                    StartupMode = null,
                };
                // B-LOOP mode takes precedence over DataLink when both flags are set; with
                // neither, StartupMode stays null.
                if (app.StartParam.IsBloopMode)
                {
                    appInformation.StartupMode = "B-LOOP";
                }
                else if (app.StartParam.IsDataLinkMode)
                {
                    appInformation.StartupMode = "DataLink";
                }
                // Each license and proxy value is read from the same machine-wide registry key; a
                // missing key or value returns the null default.
                appInformation.ProductKey = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Belnedex System Planning\\Seacd\\2\\License\\", "ProductKey", null);
                appInformation.Location = Root.AssemblyDirPath;
                appInformation.UserName = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Belnedex System Planning\\Seacd\\2\\License\\", "UserName", null);
                appInformation.CompanyName = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Belnedex System Planning\\Seacd\\2\\License\\", "CompanyName", null);
                appInformation.InstallCode = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Belnedex System Planning\\Seacd\\2\\License\\", "InstallCode", null);
                // Proxy flags are stored as integers; a missing value becomes 0 and therefore
                // false, and any nonzero value counts as true.
                appInformation.IsProxyUse = ((int?)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Belnedex System Planning\\Seacd\\2\\License\\", "ProxyUse", null)).GetValueOrDefault() != 0;
                appInformation.IsProxyFromSystemProperty = ((int?)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Belnedex System Planning\\Seacd\\2\\License\\", "ProxyFromSystemProperty", null)).GetValueOrDefault() != 0;
                appInformation.ProxyAddress = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Belnedex System Planning\\Seacd\\2\\License\\", "ProxyAddress", null);
                appInformation.ProxyUserID = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Belnedex System Planning\\Seacd\\2\\License\\", "ProxyUserID", null);
                appInformation.ProxyUserPassWord = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Belnedex System Planning\\Seacd\\2\\License\\", "ProxyUserPassWord", null);
                // RevitVersion is always null on this path.
                appInformation.RevitVersion = revitVersion;
                appInformation.LogFilePath = logFilePath;
                appInformation.LogTextEncodingName = logEncodingName;
                // Attaches the exception, which is null when called from the menu command.
                appInformation.SetException(appEx);
                SupportInfo.Services.Start(appInformation);
            }
            catch (Exception ex)
            {
                // The warning includes the service's own message, the exception text and its stack
                // trace, so the failure can be reported.
                MessageBox.Show(
                Services.NotServiceStartMessage + "\n\n" + ex.Message + "\n\n" + ex.StackTrace,
                Services.ServiceTitle,
                MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// ログフォルダを開く(エクスプローラ）コマンド
        /// </summary>
        public static ICommand OpenLogFolder { get; set; } = new DelegateCommand(CanOpenLogFolderExecute, OpenLogFolderExecute);

        /// <summary>
        /// ログフォルダがあるかテスト
        /// </summary>
        /// <returns></returns>
        private static bool CanOpenLogFolderExecute()
        {
            // Enabled only while the log folder exists on disk.
            return Directory.Exists(Root.LogsDirPath);
        }

        /// <summary>
        /// ログフォルダを開く(エクスプローラ）実行メソッド
        /// </summary>
        private static void OpenLogFolderExecute()
        {
            // Hands the folder path to ProcessLogic.RunApplication, as the manual commands do with
            // their files.
            ProcessLogic.RunApplication(Root.LogsDirPath);
        }

        /// <summary>
        /// 復旧ファイルフォルダを開くコマンド
        /// </summary>
        public static ICommand OpenRecoveryFolder { get; set; } = new DelegateCommand(CanOpenRecoveryFolderExecute, OpenRecoveryFolderExecute);

        /// <summary>
        /// 復旧ファイルフォルダがあるかテスト
        /// </summary>
        /// <returns></returns>
        private static bool CanOpenRecoveryFolderExecute()
        {
            // Enabled only while the recovery folder exists on disk.
            return Directory.Exists(Root.RecoveryDirPath);
        }

        /// <summary>
        /// 復旧ファイルフォルダを開く実行メソッド
        /// </summary>
        private static void OpenRecoveryFolderExecute()
        {
            // Opens the recovery folder through the same launcher as the log folder.
            ProcessLogic.RunApplication(Root.RecoveryDirPath);
        }

    }
}
