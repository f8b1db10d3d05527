// Stand-in for the support-information sender's application description (SupportInfo.AppInformation).
using System;

namespace SupportInfo
{
    /// <summary>
    /// What the program tells support about itself.
    /// </summary>
    public class AppInformation
    {
        public IntPtr WindowHandle { get; set; }
        public string Name { get; set; }
        public string EditionName { get; set; }
        public Version Version { get; set; }
        public string StartupMode { get; set; }
        public string ProductKey { get; set; }
        public string Location { get; set; }
        public string UserName { get; set; }
        public string CompanyName { get; set; }
        public string InstallCode { get; set; }
        public bool IsProxyUse { get; set; }
        public bool IsProxyFromSystemProperty { get; set; }
        public string ProxyAddress { get; set; }
        public string ProxyUserID { get; set; }
        public string ProxyUserPassWord { get; set; }
        public Version RevitVersion { get; set; }
        public string LogFilePath { get; set; }
        public string LogTextEncodingName { get; set; }

        /// <summary>The exception that led to the report; null when the user asked for it.</summary>
        public Exception Exception { get; private set; }

        public void SetException(Exception exception)
        {
            Exception = exception;
        }
    }
}
