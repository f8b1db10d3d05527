using Microsoft.Win32;
using System;

namespace Belnedex.Seacd.Revit.Plugin.Core
{
    /// <summary>
    /// The program's licence as the add-on sees it: the licence registered for the program on
    /// this machine, confirmed by the licence server.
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

        /// <summary>The program's licence key (the same as the program's).</summary>
        private const string LicenseRegKeyPath = @"SOFTWARE\Belnedex System Planning\Seacd\2\License";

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
        /// Confirms the licence. Only the licence server confirms a key (through the licence
        /// client the program uses); the add-on has no such client, so nothing is confirmed and
        /// IsLicense stays false: a key alone never passes.
        /// </summary>
        public void TryActivate()
        {
            IsLicense = false;
        }
    }
}
