using System;
using Belnedex.Seacd;
using Microsoft.Win32;
using Xunit;

namespace Seacd.Tests.Framework
{
    /// <summary>
    /// The licence check at start-up (Root.TryLicense): the licence client on this machine finds
    /// no licence, so after TryActivate the program is unlicensed and Root.OnStartUp stops.
    /// </summary>
    public class LicenceCheckTests : IDisposable
    {
        private readonly string company = "SeacdTest" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\" + company, false);
        }

        private LicenseManager Installed(string licenseType)
        {
            // What the installer records: the kind of licence and the product key.
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\" + company + @"\Seacd\2\License"))
            {
                key.SetValue("LicenseType", licenseType);
                key.SetValue("ProductKey", "SEACD-1234-5678-9012");
            }
            var manager = new LicenseManager("http://localhost/seacd/license/", LicenseManager.ContractTypes.サブスクリプション契約,
                company, "Seacd", "2", "InstallFolder", "SeacdTest", 1, 2, "SEACD", new Version(2, 0));
            manager.LoadData();
            return manager;
        }

        [Theory]
        [InlineData("USB")]
        [InlineData("LicenseID")]
        public void TryActivate_FindsNoLicenceAndLeavesTheProgramUnlicensed(string licenseType)
        {
            var manager = Installed(licenseType);
            Assert.True(manager.IsProductKey);

            manager.TryActivate(LicenseManager.ActivatePointTypes.起動時);

            Assert.False(manager.IsLicense);
            Assert.Equal(-1, manager.ContractRemainderDays);
            Assert.Equal("無効", manager.GetLicenseStatusText());
        }
    }
}
