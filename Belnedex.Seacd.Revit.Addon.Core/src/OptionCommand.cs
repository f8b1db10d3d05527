/*
 * Shows the option window as a modal dialog bound to a new view model and returns Succeeded once
 * it closes. SeacdOpenCommand also creates an instance of this command and calls Execute directly
 * when its folder check fails.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Belnedex.Seacd.Revit.Addon.Core.View;
using Belnedex.Seacd.Revit.Addon.Core.ViewModel;
using Belnedex.Seacd.Revit.Plugin.Core;
using System.Reflection;
using System.Windows;

namespace Belnedex.Seacd.Revit.Addon.Core.Command
{
    /// <summary>
    /// オプションを表示するコマンド。
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class OptionCommand : IExternalCommand, IExternalCommandAvailability
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Both fields are replaced on every Execute call, so they hold only the most recent window
        /// and view model.
        /// </summary>
        private OptionViewModel vm;
        private OptionView view;

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return applicationData?.ActiveUIDocument != null;
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            logger.Info(BelnedexFw.Common.LogUtilities.GetStartLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));

            view = new OptionView();
            vm = new OptionViewModel();
            view.DataContext = vm;
            // ShowDialog blocks until the window closes, and its result is not read, so confirming
            // and cancelling both report Succeeded.
            view.ShowDialog();

            logger.Info(BelnedexFw.Common.LogUtilities.GetEndLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));
            return Result.Succeeded;
        }
    }
}
