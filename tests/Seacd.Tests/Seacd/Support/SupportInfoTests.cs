using System;
using System.IO;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Support
{
    /// <summary>
    /// The support information (SupportCommands.SupportInfoSend, and ShowSupportInfoSend as Root calls it after an
    /// error the program cannot go on from): what the program says about itself is handed to the sender, whose
    /// stand-in saves it to SupportInfo.txt in the temp folder and says where.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class SupportInfoTests : IDisposable
    {
        private readonly string infoPath = Path.Combine(Path.GetTempPath(), "SupportInfo.txt");
        private readonly Root root = Root.Current;
        private readonly TraceMessages messages = new TraceMessages();

        public SupportInfoTests()
        {
            File.Delete(infoPath);
            Root.Current = new Root();
            System.Diagnostics.Trace.Listeners.Add(messages);
        }

        public void Dispose()
        {
            System.Diagnostics.Trace.Listeners.Remove(messages);
            Root.Current = root;
            File.Delete(infoPath);
        }

        [Fact]
        public void SupportInfoSend_SavesTheProgramsInformation()
        {
            // Started from the data-link partner (DMSLink): the start mode says so.
            Root.Current.StartParam = Root.ResolutionCommandLine(new[] { "/NewApp", "DMSLink" });

            SupportCommands.SupportInfoSend.Execute(null);

            string info = File.ReadAllText(infoPath);
            Assert.Contains("Name: " + Root.Title + Environment.NewLine, info);
            Assert.Contains("Version: " + Root.AssemblyName.Version + Environment.NewLine, info);
            Assert.Contains("StartupMode: B-LOOP" + Environment.NewLine, info);
            Assert.Contains("Location: " + Root.AssemblyDirPath + Environment.NewLine, info);
            // Asked for from the menu: no error and no log go with it.
            Assert.Contains("LogFile: " + Environment.NewLine, info);
            Assert.DoesNotContain("Exception:", info);
            Assert.Contains("サポート情報の送信: サポート情報は送信されません。次のファイルに保存しました。\n" + infoPath, messages.Text);
        }

        [Fact]
        public void AfterAnError_TheErrorAndTheNewestErrorLogGoWithIt()
        {
            bool logsDirExisted = Directory.Exists(Root.LogsDirPath);
            Directory.CreateDirectory(Root.LogsDirPath);
            // Error logs are named by day; the newest name is the one sent.
            string older = Path.Combine(Root.LogsDirPath, "Exp19990101.log");
            string newer = Path.Combine(Root.LogsDirPath, "Exp99991231.log");
            File.WriteAllText(older, "");
            File.WriteAllText(newer, "");
            try
            {
                SupportCommands.ShowSupportInfoSend(new InvalidOperationException("試験の例外"));

                string info = File.ReadAllText(infoPath);
                Assert.Contains("LogFile: " + newer + Environment.NewLine, info);
                Assert.Contains("Exception:" + Environment.NewLine + "System.InvalidOperationException: 試験の例外", info);
                // Started normally: no start mode.
                Assert.Contains("StartupMode: " + Environment.NewLine, info);
            }
            finally
            {
                File.Delete(older);
                File.Delete(newer);
                if (!logsDirExisted)
                {
                    Directory.Delete(Root.LogsDirPath, true);
                }
            }
        }
    }
}
