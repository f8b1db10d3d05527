/*
 * Shows the version information window modally with a fresh view model, wraps creation and display
 * in ExceptionUtilities.Try, and returns Succeeded after the window closes.
 */
using BelnedexFw.Common;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Belnedex.Seacd.Revit.Addon.Core.View;
using Belnedex.Seacd.Revit.Addon.Core.ViewModel;
using System.Reflection;

namespace Belnedex.Seacd.Revit.Addon.Core.Command
{
    /// <summary>
    /// バージョン情報を表示するコマンド。
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class VersionInfoCommand : IExternalCommand, IExternalCommandAvailability
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return applicationData?.ActiveUIDocument != null;
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            logger.Info(LogUtilities.GetStartLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));
            // The view and view model are local and created on each call, unlike OptionCommand,
            // which keeps them in fields.
            ExceptionUtilities.Try(() => {
                VersionInfoView view = new VersionInfoView();
                VersionInfoViewModel vm = new VersionInfoViewModel();
                view.DataContext = vm;
                // ShowDialog blocks until the window closes. Its result is ignored, so Succeeded
                // is returned however the dialog ends.
                view.ShowDialog();

            });
            logger.Info(LogUtilities.GetEndLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));
            return Result.Succeeded;
        }
    }
}
