// Stand-in for the support-information sender (SupportInfo.Services): there is no support server; the information is saved to a local text file.
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace SupportInfo
{
    /// <summary>
    /// Starts the sending of support information. The stand-in sends nothing: it writes the
    /// information (without the proxy password) to SupportInfo.txt in the temp folder and says
    /// where.
    /// </summary>
    public static class Services
    {
        public const string ServiceTitle = "サポート情報の送信";

        public const string NotServiceStartMessage = "サポート情報の送信を開始できませんでした。";

        public static void Start(AppInformation information)
        {
            var text = new StringBuilder();
            text.AppendLine("Name: " + information.Name);
            text.AppendLine("Edition: " + information.EditionName);
            text.AppendLine("Version: " + information.Version);
            text.AppendLine("StartupMode: " + information.StartupMode);
            text.AppendLine("RevitVersion: " + information.RevitVersion);
            text.AppendLine("Location: " + information.Location);
            text.AppendLine("UserName: " + information.UserName);
            text.AppendLine("CompanyName: " + information.CompanyName);
            text.AppendLine("ProductKey: " + information.ProductKey);
            text.AppendLine("InstallCode: " + information.InstallCode);
            text.AppendLine("ProxyUse: " + information.IsProxyUse + ", FromSystem: " + information.IsProxyFromSystemProperty + ", Address: " + information.ProxyAddress + ", User: " + information.ProxyUserID);
            text.AppendLine("LogFile: " + information.LogFilePath);
            if (information.Exception != null)
            {
                text.AppendLine("Exception:");
                text.AppendLine(information.Exception.ToString());
            }

            string path = Path.Combine(Path.GetTempPath(), "SupportInfo.txt");
            File.WriteAllText(path, text.ToString(), Encoding.UTF8);
            MessageBox.Show("サポート情報は送信されません。次のファイルに保存しました。\n" + path, ServiceTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
