/*
 * Opens the update-history web page for the running program version. The URL comes from a format
 * string in the web configuration, filled with the version's major, minor and build numbers. A
 * missing format, or any exception while formatting or starting the process, produces a warning
 * message box. Every path returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelnedexFw.Common;
using BelnedexFw.Revit.Model;
using Belnedex.Seacd.Revit.Plugin.Core;
using System;
using System.Reflection;
using System.Windows;
using BelnedexFw.WPF;
using Application = Belnedex.Seacd.Revit.Plugin.Core.Application;

namespace Belnedex.Seacd.Revit.Addon.Core.Command
{
    /// <summary>
    /// 更新履歴を表示するコマンド。
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class UpdateHistoryCommand : IExternalCommand, IExternalCommandAvailability
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return applicationData?.ActiveUIDocument != null;
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            logger.Info(BelnedexFw.Common.LogUtilities.GetStartLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));

            // The null-conditional access makes a missing web configuration behave the same as an
            // empty format string.
            var urlFormat = Application.SefrWebConfig?.UpdateHistoryUrlFormat;
            if (string.IsNullOrEmpty(urlFormat))
            {
                // 取得失敗
                MessageBoxUtility.MessageBox(StringUtilities.GetMessage(RevitMessage.Revitリボン_更新履歴_タイトル + "を開くことができません。" + Environment.NewLine + "アドレスを取得できませんでした。"), StringUtilities.GetMessage(RevitMessage.Revitリボン_更新履歴_タイトル), MessageBoxButton.OK, MessageBoxImage.Warning);
                // This early return skips the end log entry.
                return Result.Succeeded;
            }

            try
            {
                var version = Application.ProgramVersion;
                // Placeholders {0}, {1} and {2} receive Major, Minor and Build, so version 2.5.13
                // fills them with 2, 5 and 13. A higher placeholder index or malformed braces
                // throws FormatException, which the catch turns into the warning.
                urlFormat = string.Format(urlFormat, version.Major, version.Minor, version.Build);
                System.Diagnostics.Process.Start(urlFormat);
            }
            catch (Exception)
            {
                // urlFormat is overwritten only after formatting succeeds. The address shown is
                // therefore the filled URL when Process.Start failed and the raw format when
                // formatting failed.
                MessageBoxUtility.MessageBox(StringUtilities.GetMessage(RevitMessage.Revitリボン_更新履歴_タイトル + "を開くことができません。" + Environment.NewLine + "アドレス: " + urlFormat), StringUtilities.GetMessage(RevitMessage.Revitリボン_更新履歴_タイトル), MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            logger.Info(BelnedexFw.Common.LogUtilities.GetEndLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));
            return Result.Succeeded;
        }
    }
}
