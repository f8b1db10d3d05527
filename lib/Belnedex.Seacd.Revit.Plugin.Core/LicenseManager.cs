using Belnedex.LicenseObjects;
using Belnedex.NetworkLicense;
using Microsoft.Win32;
using System;

namespace Belnedex.Seacd.Revit.Plugin.Core
{
    /// <summary>
    /// The program's licence as the add-on sees it: the licence registered for the program on
    /// this machine, confirmed through the program's licence client.
    /// </summary>
    public class LicenseManager
    {
        /// <summary>How the licence is held.</summary>
        public enum LicenseTypes
        {
            None,       // 不明
            Online,     // ネット
            UsbKey,     // USB
            LicenseID,  // ライセンスID
        }

        /// <summary>The program's registry names (the licence is the program's).</summary>
        private const string RegProgramCompanyName = "Belnedex System Planning";
        private const string RegProgramName = "Seacd";
        private const string RegAppMajorAndMinorVersion = "2";
        private const string LicenseRegKeyName = "License";
        private const string InstallFolderRegValueName = "InstallFolder";
        private const string ProductKeyFirstName = "SCD";
        private const string LicenseRegKeyPath = @"SOFTWARE\" + RegProgramCompanyName + @"\" + RegProgramName + @"\" + RegAppMajorAndMinorVersion + @"\" + LicenseRegKeyName;

        /// <summary>The program's application number (general edition).</summary>
        private const int ProgramAppNumberOfUniversal = 241;

        /// <summary>How the licence is held; None until LoadData finds one.</summary>
        public LicenseTypes LicenseType { get; private set; }

        /// <summary>The registered product key; "" when none.</summary>
        public string ProductKey { get; private set; } = "";

        /// <summary>The user number the licence server gave for the key; 0 until it is confirmed.</summary>
        public int UserNumber { get; private set; }

        /// <summary>The days left in the contract; -1 until the licence server tells them.</summary>
        public int ContractRemainderDays { get; private set; } = -1;

        /// <summary>The program's application number (general edition).</summary>
        public int AppNumberOfUniversal => ProgramAppNumberOfUniversal;

        /// <summary>Whether the licence is confirmed.</summary>
        public bool IsLicense { get; private set; }

        /// <summary>Reads the licence registered for the program on this machine.</summary>
        public void LoadData()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LicenseRegKeyPath))
            {
                LicenseTypes licenseType;
                string typeText = key?.GetValue("LicenseType") as string;
                // The program writes "USB" for a USB key.
                if (typeText == "USB")
                {
                    typeText = nameof(LicenseTypes.UsbKey);
                }
                LicenseType = Enum.TryParse(typeText, out licenseType) ? licenseType : LicenseTypes.None;
                ProductKey = key?.GetValue("ProductKey") as string ?? "";
            }
        }

        /// <summary>
        /// Confirms the licence through the licence client, as the program does at start: an
        /// online key with the licence server, a USB key or licence ID on this machine. Nothing
        /// else makes IsLicense true.
        /// </summary>
        public void TryActivate()
        {
            IsLicense = false;
            switch (LicenseType)
            {
                case LicenseTypes.Online:
                    if (ProductManage.IsProductKeyValid(ProductKey))
                    {
                        var productManage = new ProductManage();
                        productManage.TryActivate(new ProductManageArgs(Application.SefrWebConfig?.LicenseServerDir ?? "", ProductKey, AppNumberOfUniversal, Application.ProgramVersion, "", "", "", ""), 1, 1);
                        IsLicense = productManage.IsActivate;
                        ContractRemainderDays = productManage.DaysLeftOfContract;
                        UserNumber = ProductManage.GetUserNumber(ProductKey);
                    }
                    break;
                case LicenseTypes.UsbKey:
                case LicenseTypes.LicenseID:
                    var mode = LicenseType == LicenseTypes.UsbKey ? LicenseModes.USB : LicenseModes.ProductId;
                    using (var license = new License(RegProgramCompanyName, RegProgramName, RegAppMajorAndMinorVersion, LicenseRegKeyName, InstallFolderRegValueName, AppNumberOfUniversal, ProductKeyFirstName, mode))
                    {
                        IsLicense = license.IsLicense();
                    }
                    break;
            }
        }
    }
}
