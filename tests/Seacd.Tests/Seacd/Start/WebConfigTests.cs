using System;
using System.IO;
using Belnedex.Seacd;
using Xunit;

namespace Seacd.Tests.Seacd.Start
{
    /// <summary>
    /// The web settings read at start (Root.WebConfig): the copy in use is made from the installed one,
    /// replaced by a newer installed one, and replaced by a newer update file named in the settings.
    /// </summary>
    public class WebConfigTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "seacd-webconfig-" + Guid.NewGuid().ToString("N"));

        public WebConfigTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string Write(string name, string version, string primaryUpdateFile = "")
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path,
                "<WebConfig><DataInformation><Version>" + version + "</Version></DataInformation>" +
                "<UpdateConfig><PrimaryUpdateFile>" + primaryUpdateFile + "</PrimaryUpdateFile><SecondaryUpdateFile /></UpdateConfig>" +
                "<UpdateInfo><UpdateInfoFileUrl>" + name + "</UpdateInfoFileUrl></UpdateInfo></WebConfig>");
            return path;
        }

        [Fact]
        public void LoadAndUpdateFile_CopiesTheInstalledSettingsAndKeepsTheNewerOne()
        {
            string setup = Write("setup.xml", "2024/04/01");
            string access = Path.Combine(dir, "Config", WebConfig.ConfigFileName);

            // No copy in use yet: the installed file is copied and read.
            var config = WebConfig.LoadAndUpdateFile(setup, access);
            Assert.True(File.Exists(access));
            Assert.Equal("2024/04/01", config.DataVersion);

            // An older copy in use is replaced by the newer installed one.
            Write(Path.Combine("Config", WebConfig.ConfigFileName), "2023/01/01");
            Assert.Equal("setup.xml", WebConfig.LoadAndUpdateFile(setup, access).UpdateInfoFileUrl);
            Assert.Contains("2024/04/01", File.ReadAllText(access));

            // A newer copy in use is kept.
            Write(Path.Combine("Config", WebConfig.ConfigFileName), "2025/01/01");
            config = WebConfig.LoadAndUpdateFile(setup, access);
            Assert.Equal("2025/01/01", config.DataVersion);
            Assert.Contains("2025/01/01", File.ReadAllText(access));
        }

        [Fact]
        public void LoadAndUpdateFile_TakesANewerUpdateFileAndIgnoresAnOlderOne()
        {
            string newer = Write("update-newer.xml", "2026/01/01");
            string older = Write("update-older.xml", "2020/01/01");
            string access = Path.Combine(dir, WebConfig.ConfigFileName);

            string setup = Write("setup.xml", "2024/04/01", new Uri(newer).AbsoluteUri);
            var config = WebConfig.LoadAndUpdateFile(setup, access);
            Assert.Equal("2026/01/01", config.DataVersion);
            Assert.Equal("update-newer.xml", config.UpdateInfoFileUrl);
            Assert.Contains("2026/01/01", File.ReadAllText(access));

            File.Delete(access);
            setup = Write("setup.xml", "2024/04/01", new Uri(older).AbsoluteUri);
            config = WebConfig.LoadAndUpdateFile(setup, access);
            Assert.Equal("2024/04/01", config.DataVersion);
            Assert.Equal("setup.xml", config.UpdateInfoFileUrl);
        }
    }
}
