/*
 * Opens the user-guide PDF in the manual folder with the operating system's default application,
 * logging the start and end of the command. If building the path or starting the viewer throws, it
 * shows an installation-error dialog instead and returns Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Reflection;
using System.Windows;

namespace Belnedex.Seacd.Revit.Addon.Core.Command
{
    /// <summary>
    /// ご利用ガイドを表示するコマンド。
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class UserGuideCommand : IExternalCommand, IExternalCommandAvailability
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            logger.Info(BelnedexFw.Common.LogUtilities.GetStartLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));

            // The try covers both building the path and starting the viewer, so a missing guide
            // file, which makes Process.Start throw, ends up in the catch below.
            try
            {
                // This works the same way as the operation manual, but with the user-guide file
                // name template.
                string pdfPath = System.IO.Path.Combine(SefRApp.ManualFolderPath, BelnedexFw.Common.StringUtilities.GetMessage(BelnedexFw.Common.CommonParams.ファイル_forRevitユーザーガイド_ファイル名, Belnedex.Seacd.Revit.Plugin.Core.Application.Title));

                logger.DebugFormat("pdfPath:{0}", pdfPath);

                // マニュアルフォルダ内のご利用ガイドファイルをOSの既定のアプリケーションで開きます。
                System.Diagnostics.Process.Start(pdfPath);
            }
            catch (Exception ex)
            {
                BelnedexFw.Common.ExceptionUtilities.DebugException(ex);
                // The dialog names the program so the user knows which install to repair.
                TaskDialog.Show(
                    BelnedexFw.Common.StringUtilities.GetMessage(BelnedexFw.Common.CommonParams.マニュアル_インストールエラー_タイトル),
                    BelnedexFw.Common.StringUtilities.GetMessage(BelnedexFw.Common.CommonParams.マニュアル_インストールエラー_メッセージ, Belnedex.Seacd.Revit.Plugin.Core.Application.ProgramName)
                );
                // Returning here skips the end log, so a failed run leaves only a start entry.
                return Result.Failed;
            }

            logger.Info(BelnedexFw.Common.LogUtilities.GetEndLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));

            return Result.Succeeded;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // The only requirement is an open document; no licence check is made.
            return applicationData?.ActiveUIDocument != null;
        }
    }
}
