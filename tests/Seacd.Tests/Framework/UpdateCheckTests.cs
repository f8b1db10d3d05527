/*
 * Checks the update check against an update-information XML file written to a unique temporary
 * path, with entries for two products. Each test builds the checker from a product name, the
 * file's file URI, the running version and a registry key path. CheckStart(false) returns true
 * when the file was read, and UpdateInfo holds the product's entry only when its LatestVersion is
 * newer. An unreadable address makes CheckStart(false) return false and CheckStart(true) throw.
 * xUnit disposes each test's instance, so Dispose removes the file after every test.
 */
using System;
using System.IO;
using Xunit;

namespace Seacd.Tests.Framework
{
    /// <summary>
    /// The update check of the support menu: it reads the update information file whose address
    /// the program's WebConfig gives (here a file on this machine).
    /// </summary>
    public class UpdateCheckTests : IDisposable
    {
        /// <summary>
        /// The GUID gives each test instance its own file, so no two instances or runs share one.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "SeacdUpdateInfo_" + Guid.NewGuid().ToString("N") + ".xml");

        public void Dispose()
        {
            // File.Delete does not throw when the file is absent, so the failing-read test, which
            // never writes it, still disposes cleanly.
            File.Delete(path);
        }

        private Belnedex.UpdateCheck.UpdateCheck Check(string currentVersion)
        {
            // There are two products so the check has to pick by name: it must take the Online
            // entry's 2.3.1, not the USB entry's 2.4.0.
            File.WriteAllText(path,
                "<UpdateInfo>" +
                "<Product Name=\"Seacd_USB_x64\"><LatestVersion>2.4.0</LatestVersion><UpdateTextUrl>http://localhost/usb.txt</UpdateTextUrl><UpdateFileUrl>http://localhost/usb.zip</UpdateFileUrl></Product>" +
                "<Product Name=\"Seacd_Online_x64\"><LatestVersion>2.3.1</LatestVersion><UpdateTextUrl>http://localhost/online.txt</UpdateTextUrl><UpdateFileUrl>http://localhost/online.zip</UpdateFileUrl></Product>" +
                "</UpdateInfo>");
            return new Belnedex.UpdateCheck.UpdateCheck("Seacd_Online_x64", new Uri(path).AbsoluteUri, new Version(currentVersion), @"HKEY_CURRENT_USER\Software\SeacdTestNoSuchKey\");
        }

        [Fact]
        public void CheckStart_GivesTheProductsEntryWhenItIsNewer()
        {
            var updateCheck = Check("2.3.0.0");

            Assert.True(updateCheck.CheckStart(false));
            Assert.Equal(new Version(2, 3, 1), updateCheck.UpdateInfo.LatestVersion);
            Assert.Equal("http://localhost/online.zip", updateCheck.UpdateInfo.UpdateFileUrl);
        }

        [Fact]
        public void CheckStart_GivesNoUpdateWhenTheVersionIsCurrent()
        {
            // Equal versions are not newer, so UpdateInfo stays null even though the read
            // succeeded.
            var updateCheck = Check("2.3.1");

            Assert.True(updateCheck.CheckStart(false));
            Assert.Null(updateCheck.UpdateInfo);
        }

        [Fact]
        public void CheckStart_FailsWhenTheFileCannotBeRead()
        {
            var updateCheck = new Belnedex.UpdateCheck.UpdateCheck("Seacd_Online_x64", new Uri(path + ".missing").AbsoluteUri, new Version(1, 0), @"HKEY_CURRENT_USER\Software\SeacdTestNoSuchKey\");

            Assert.False(updateCheck.CheckStart(false));
            Assert.Null(updateCheck.UpdateInfo);
            // With true, the same read failure surfaces as an exception instead of a false result.
            Assert.ThrowsAny<Exception>(() => updateCheck.CheckStart(true));
        }
    }
}
