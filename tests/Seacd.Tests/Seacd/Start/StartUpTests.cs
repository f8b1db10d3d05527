using System.Diagnostics;
using System.IO;
using Belnedex.Seacd;
using Belnedex.Seacd.Model;
using Xunit;

namespace Seacd.Tests.Seacd.Start
{
    /// <summary>
    /// The start behind the licence check, as App.Main runs it (App.OnStartup, Root.OnStartUp): the licence
    /// client here always refuses, so no edition is found; the program tells the user, stops before the splash,
    /// the master data and the main window, and shuts down with the start failure code. At the end it saves the
    /// user settings (removed again if the test made them).
    /// </summary>
    [Collection(global::Seacd.Tests.Seacd.Project.ProjectCollection.Name)]
    public class StartUpTests
    {
        [Fact]
        public void Start_StopsAtTheLicenceRefusal()
        {
            var root = Root.Current;
            var config = AppConfig.Current;
            var master = MasterData.Current;
            bool configExisted = File.Exists(Root.AppConfigFilePath);
            var messages = new TraceMessages();
            Trace.Listeners.Add(messages);
            try
            {
                MasterData.Current = null;
                var app = new App();
                app.InitializeComponent();
                int? exitCode = null;
                app.Exit += (sender, e) => exitCode = e.ApplicationExitCode;

                Assert.Equal((int)Root.FailedTerminateCode.OnStartUp, app.Run());

                Assert.Equal((int)Root.FailedTerminateCode.OnStartUp, exitCode);
                Assert.Equal(EditionManager.EditionModes.None, Root.EditionMode);
                Assert.Equal(Root.Title + ": 起動できません。\n\nインストールが正しく完了していない可能性があります。\n", messages.Text);
                Assert.Null(MasterData.Current);
                Assert.False(Belnedex.Seacd.Model.Project.IsCurrent);
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                if (!configExisted)
                {
                    File.Delete(Root.AppConfigFilePath);
                }
                Root.Current = root;
                AppConfig.Current = config;
                MasterData.Current = master;
            }
        }
    }
}
