/*
 * Opens the remote support login page with Process.Start, adding query parameters that depend on
 * the license the plugin's license manager reports. Execute starts from a fixed base address. For
 * an online license it appends parameters built from the dash-separated product key and
 * license-manager values. For a USB-key license it appends the universal application number and
 * the whole key. Any exception is passed to the debug helper and reported in a dialog.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Reflection;

namespace Belnedex.Seacd.Revit.Addon.Core.Command
{
    [Transaction(TransactionMode.Manual)]
    public class OnlineSupportCommand : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Logger named after the declaring class, resolved once when the type is initialised.
        /// </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // False when Revit passes no application or no document is active, so the command is
            // offered only with an open document.
            return applicationData?.ActiveUIDocument != null;
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            logger.Info(BelnedexFw.Common.LogUtilities.GetStartLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));
 
            //リモートサポートログイン画面（メニューページ）を開く
            try
            {
                string accessUrl = "https://www.vendor-support.example/support/UserLogin.cgi";
                logger.DebugFormat("Application.LicenseManager:{0} ", Belnedex.Seacd.Revit.Plugin.Core.Application.LicenseManager);
                // With no license manager, or a license type matched by neither case below, the
                // base URL is opened with no query string.
                if (Belnedex.Seacd.Revit.Plugin.Core.Application.LicenseManager != null)
                {
                    Belnedex.Seacd.Revit.Plugin.Core.LicenseManager.LicenseTypes licenseType = Belnedex.Seacd.Revit.Plugin.Core.Application.LicenseManager.LicenseType;
                    switch (licenseType)
                    {
                        case Belnedex.Seacd.Revit.Plugin.Core.LicenseManager.LicenseTypes.Online:
                            //プロダクトキーを分割して、パラメータを送る
                            string[] productKeys = Belnedex.Seacd.Revit.Plugin.Core.Application.LicenseManager.ProductKey.Split('-');
                            accessUrl += "?mode=online";
                            // Each key segment maps to a fixed parameter, and a missing segment
                            // becomes an empty value rather than throwing. For key A-B-C-D-E-F
                            // this gives XP9=A, XP2=B, XPD=C, XPG=D, XP1=E and XP8=F. For A-B-C,
                            // XP1, XP8 and XPG are left empty.
                            accessUrl += "&XP1=" + (productKeys.Length >= 5 ? productKeys[4] : "");
                            accessUrl += "&XP2=" + (productKeys.Length >= 2 ? productKeys[1] : "");
                            accessUrl += "&XP3=XV9R";
                            accessUrl += "&XP4=2";
                            accessUrl += "&XP5=0";
                            accessUrl += "&XP6=6VB7";
                            // The remaining contract days are added to the local current time and
                            // formatted as eight digits (year, month, day), so 30 remaining days
                            // yields the date 30 days from today.
                            accessUrl += "&XP7=" + DateTime.Now.AddDays(Belnedex.Seacd.Revit.Plugin.Core.Application.LicenseManager.ContractRemainderDays).ToString("yyyyMMdd");
                            accessUrl += "&XP8=" + (productKeys.Length >= 6 ? productKeys[5] : "");
                            accessUrl += "&XP9=" + (productKeys.Length >= 1 ? productKeys[0] : "");
                            accessUrl += "&XPA=" + "1"; // ライセンス体系は固定で"1"
                            accessUrl += "&XPB=4CQ5";
                            accessUrl += "&XPC=0";
                            accessUrl += "&XPD=" + (productKeys.Length >= 3 ? productKeys[2] : "");
                            accessUrl += "&XPE=" + Belnedex.Seacd.Revit.Plugin.Core.Application.LicenseManager.UserNumber.ToString();
                            accessUrl += "&XPF=" + Belnedex.Seacd.Revit.Plugin.Core.Application.LicenseManager.AppNumberOfUniversal.ToString();
                            accessUrl += "&XPG=" + (productKeys.Length >= 4 ? productKeys[3] : "");
                            break;
                        case Belnedex.Seacd.Revit.Plugin.Core.LicenseManager.LicenseTypes.UsbKey:
                            //ユニバーサル番号とプロダクトキーをパラメータで送る
                            accessUrl += "?mode=usb";
                            accessUrl += "&app=" + Belnedex.Seacd.Revit.Plugin.Core.Application.LicenseManager.AppNumberOfUniversal.ToString();
                            // The product key is appended whole, dashes included, unlike the
                            // online case, which splits it.
                            accessUrl += "&pkey=" + Belnedex.Seacd.Revit.Plugin.Core.Application.LicenseManager.ProductKey;
                            break;
                    }
                }
                System.Diagnostics.Process.Start(accessUrl);
            }
            catch (Exception ex)
            {
                BelnedexFw.Common.ExceptionUtilities.DebugException(ex);
                TaskDialog.Show(
                    BelnedexFw.Common.StringUtilities.GetMessage(BelnedexFw.Common.CommonParams.オンラインサポート_表示エラー_タイトル),
                    BelnedexFw.Common.StringUtilities.GetMessage(BelnedexFw.Common.CommonParams.オンラインサポート_表示エラー_メッセージ)
                );
                // A failure to build or open the URL is shown to the user, but the command still
                // returns Succeeded, so Revit reports no error of its own and the end log entry is
                // not written.
                return Result.Succeeded;
            }

            logger.Info(BelnedexFw.Common.LogUtilities.GetEndLog("ExternalCommandData:{0} - message:{1} - ElementSet:{2}", commandData, message, elements));

            return Result.Succeeded;
        }
    }
}
