/*
 * Opens the operation manual file with the operating system's default application. The path joins
 * the manual folder with a file name taken from a message resource, which is given the application
 * title as an argument. If resolving or opening the file throws, the exception goes to the debug
 * helper, an installation-error dialog naming the program is shown, and the command returns
 * Failed.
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
    /// 操作マニュアルを表示するコマンド。
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class OperationManualCommand : IExternalCommand, IExternalCommandAvailability
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            logger.Info(BelnedexFw.Common.LogUtilities.GetStartLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));

            try
            {
                // The title is passed to the file-name resource, so the chosen manual depends on
                // Application.Title as well as the resource text.
                string pdfPath = System.IO.Path.Combine(SefRApp.ManualFolderPath, BelnedexFw.Common.StringUtilities.GetMessage(BelnedexFw.Common.CommonParams.ファイル_forRevit操作マニュアル_ファイル名, Belnedex.Seacd.Revit.Plugin.Core.Application.Title));

                logger.DebugFormat("pdfPath:{0}", pdfPath);

                // マニュアルフォルダ内のマニュアルファイルをOSの既定のアプリケーションで開きます。
                System.Diagnostics.Process.Start(pdfPath);
            }
            catch (Exception ex)
            {
                BelnedexFw.Common.ExceptionUtilities.DebugException(ex);
                TaskDialog.Show(
                    BelnedexFw.Common.StringUtilities.GetMessage(BelnedexFw.Common.CommonParams.マニュアル_インストールエラー_タイトル),
                    BelnedexFw.Common.StringUtilities.GetMessage(BelnedexFw.Common.CommonParams.マニュアル_インストールエラー_メッセージ, Belnedex.Seacd.Revit.Plugin.Core.Application.ProgramName)
                );
                // Unlike the online-support command, a failure here returns Failed, and the end
                // log entry is written only on success.
                return Result.Failed;
            }

            logger.Info(BelnedexFw.Common.LogUtilities.GetEndLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));

            return Result.Succeeded;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // Same rule as the sibling commands: false with no application or no active document.
            if (applicationData?.ActiveUIDocument is null) return false;
            return true;
        }
    }
}
