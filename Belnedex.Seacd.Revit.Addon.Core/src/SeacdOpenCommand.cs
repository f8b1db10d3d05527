/*
 * Runs the SEACD open action behind two gates. Availability requires an active document, a license
 * and ProjectFileLogic.CanSeacdOpen. Execute then checks the configured RUG folder. If that folder
 * is missing or does not end with the fixed subpath, the command warns, opens the option dialog
 * and returns Failed. Otherwise it delegates to Application.OnSeacdOpenExecute inside
 * ExceptionUtilities.Try and passes that call's message back to Revit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelnedexFw.Common;
using BelnedexFw.Revit.Model;
using BelnedexFw.WPF;
using Belnedex.Seacd.Revit.Addon.Core.ViewModel;
using Belnedex.Seacd.Revit.Plugin.Core;
using Belnedex.Seacd.Revit.Plugin.Core.Logic;
using System.IO;
using System.Reflection;
using System.Windows;
using Application = Belnedex.Seacd.Revit.Plugin.Core.Application;

namespace Belnedex.Seacd.Revit.Addon.Core.Command
{
    [Transaction(TransactionMode.Manual)]
    public class SeacdOpenCommand : IExternalCommand, IExternalCommandAvailability
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData?.ActiveUIDocument is null) return false;
            // The conditions are evaluated left to right and stop at the first false, so
            // CanSeacdOpen runs only when a document is active and the application is licensed.
            return Application.IsLicensed() && ProjectFileLogic.CanSeacdOpen(applicationData);
        }

        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements
        )
        {
            var result = Result.Failed;
            logger.Info(LogUtilities.GetStartLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));
            // RUGフォルダチェック
            string ruFolder = Application.SefrAppConfig.RugGenericFamilyDirectoryPath;
            int len = ruFolder.Length;
            string folder4 = "\\4_機械設備\\機械設備";
            // The suffix test compares the last folder4.Length characters with an exact string
            // match. The length guard keeps Substring from throwing on shorter paths. A path
            // ending in a backslash after the subpath fails the test.
            if (!Directory.Exists(ruFolder) || (len < folder4.Length || ruFolder.Substring(len - folder4.Length, folder4.Length) != folder4))
            {
                MessageBoxUtility.MessageBox(
                    StringUtilities.GetMessage(RevitMessage.RUGフォルダ_エラー),
                    Application.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);

                // オプション画面を開く
                string msg = "";
                OptionCommand opCommand = new OptionCommand();
                // The option command's message is discarded, and its Succeeded result does not
                // replace the Failed value returned below.
                opCommand.Execute(commandData, ref msg, elements);

                return result;
            }

            string msg2 = "";
            // result keeps its initial Failed value unless OnSeacdOpenExecute returns and the
            // assignment completes.
            ExceptionUtilities.Try(() =>
               result = Application.OnSeacdOpenExecute(commandData, ref msg2, elements)
            );
            // Copies the delegate's message to the ref parameter, which Revit can display when the
            // result is Failed.
            message = msg2;
            logger.Info(LogUtilities.GetEndLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));

            return result;
        }

    }
}
