using System;
using System.IO;
using System.Net;
using System.Xml;
using Microsoft.Win32;

namespace Belnedex.UpdateCheck
{
    /// <summary>
    /// Checks whether a newer version of a product exists. The update information file is an
    /// XML document read from the address given (the program's WebConfig, UpdateInfo section):
    /// <code>
    /// &lt;UpdateInfo&gt;
    ///   &lt;Product Name="Seacd_Online_x64"&gt;
    ///     &lt;LatestVersion&gt;2.3.4&lt;/LatestVersion&gt;
    ///     &lt;UpdateTextUrl&gt;...&lt;/UpdateTextUrl&gt;
    ///     &lt;UpdateFileUrl&gt;...&lt;/UpdateFileUrl&gt;
    ///   &lt;/Product&gt;
    /// &lt;/UpdateInfo&gt;
    /// </code>
    /// The proxy for the request is read from the licence registry key (ProxyUse,
    /// ProxyFromSystemProperty, ProxyAddress, ProxyUserID, ProxyUserPassWord).
    /// </summary>
    public class UpdateCheck
    {
        private readonly string productName;
        private readonly string updateInfoFileUrl;
        private readonly string licenseRegistryKey;

        public UpdateCheck(string productName, string updateInfoFileUrl, Version currentVersion, string licenseRegistryKey)
        {
            this.productName = productName;
            this.updateInfoFileUrl = updateInfoFileUrl;
            this.licenseRegistryKey = licenseRegistryKey;
            CurrentVersion = currentVersion;
        }

        /// <summary>The version running.</summary>
        public Version CurrentVersion { get; }

        /// <summary>The newer version found by CheckStart; null when there is none.</summary>
        public UpdateInfo UpdateInfo { get; private set; }

        /// <summary>Whether the check runs at each start (the program keeps the setting).</summary>
        public bool StartingUpdateChecked { get; set; }

        /// <summary>
        /// Reads the update information file. True when it was read: UpdateInfo then holds the
        /// product's entry if its version is newer than CurrentVersion, else null. False when the
        /// file could not be read or understood, unless throwOnError passes the error on.
        /// </summary>
        public bool CheckStart(bool throwOnError)
        {
            UpdateInfo = null;
            try
            {
                var document = new XmlDocument();
                document.LoadXml(Download());

                foreach (XmlElement product in document.DocumentElement.GetElementsByTagName("Product"))
                {
                    if (product.GetAttribute("Name") != productName)
                    {
                        continue;
                    }
                    var info = new UpdateInfo
                    {
                        LatestVersion = new Version(product["LatestVersion"].InnerText.Trim()),
                        UpdateTextUrl = product["UpdateTextUrl"]?.InnerText.Trim(),
                        UpdateFileUrl = product["UpdateFileUrl"]?.InnerText.Trim(),
                    };
                    if (info.LatestVersion > CurrentVersion)
                    {
                        UpdateInfo = info;
                    }
                    break;
                }
                return true;
            }
            catch (Exception) when (!throwOnError)
            {
                return false;
            }
        }

        private string Download()
        {
            WebRequest request = WebRequest.Create(updateInfoFileUrl);
            if (request is HttpWebRequest)
            {
                request.Proxy = GetProxy();
            }
            using (WebResponse response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        // The proxy set for the licence: none when ProxyUse is 0 or missing, the system's when
        // ProxyFromSystemProperty is set, else ProxyAddress with its user and password.
        private IWebProxy GetProxy()
        {
            if (GetRegistryInt("ProxyUse") == 0)
            {
                return null;
            }
            if (GetRegistryInt("ProxyFromSystemProperty") != 0)
            {
                return WebRequest.GetSystemWebProxy();
            }
            var proxy = new WebProxy(GetRegistryString("ProxyAddress"));
            string userId = GetRegistryString("ProxyUserID");
            if (!string.IsNullOrEmpty(userId))
            {
                proxy.Credentials = new NetworkCredential(userId, GetRegistryString("ProxyUserPassWord"));
            }
            return proxy;
        }

        private int GetRegistryInt(string valueName)
        {
            return Registry.GetValue(licenseRegistryKey, valueName, null) is int value ? value : 0;
        }

        private string GetRegistryString(string valueName)
        {
            return Registry.GetValue(licenseRegistryKey, valueName, null) as string;
        }
    }
}
