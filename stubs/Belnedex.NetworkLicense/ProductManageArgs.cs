// Stand-in for the online licence client's request arguments (Belnedex.NetworkLicense.ProductManageArgs).
using System;

namespace Belnedex.NetworkLicense
{
    /// <summary>
    /// What an activation request carries. The stand-in sends nothing, so the activation code
    /// stays the one given.
    /// </summary>
    public class ProductManageArgs
    {
        /// <summary>Proxy settings of the request.</summary>
        public class ProxyOptionAgrs
        {
            public bool ProxyUse { get; set; }
            public bool ProxyFromSystemProperty { get; set; }
            public string ProxyAddress { get; set; }
            public string ProxyUserID { get; set; }
            public string ProxyUserPassWord { get; set; }
        }

        public ProductManageArgs(string serverRootDir, string productKey, int appNumber, Version appVersion,
            string computerName, string userName, string installCode, string activateCode)
        {
            ActivateCode = activateCode;
        }

        public ProxyOptionAgrs ProxyOption { get; set; }

        public string ActivateCode { get; private set; }
    }
}
