using System.Diagnostics;
using Belnedex.Seacd;
using Belnedex.Seacd.Model;
using Xunit;

namespace Seacd.Tests.Seacd.Start
{
    /// <summary>
    /// The start behind the licence check (Root.OnStartUp, called by App.OnStartup): the licence client
    /// here always refuses, so no edition is found and the program tells the user and stops before the
    /// splash, the master data and the main window (App.OnStartup then shuts down with code 1).
    /// </summary>
    [Collection(global::Seacd.Tests.Seacd.Project.ProjectCollection.Name)]
    public class StartUpTests
    {
        [Fact]
        public void OnStartUp_StopsAtTheLicenceRefusal()
        {
            var master = MasterData.Current;
            var messages = new TraceMessages();
            Trace.Listeners.Add(messages);
            try
            {
                MasterData.Current = null;
                bool started = Root.OnStartUp(new Root.AppStartParam(Root.AppStartTypes.新規作成, null));

                Assert.False(started);
                Assert.Equal(EditionManager.EditionModes.None, Root.EditionMode);
                Assert.Equal(Root.Title + ": 起動できません。\n\nインストールが正しく完了していない可能性があります。\n", messages.Text);
                // Neither the master data nor a project was made.
                Assert.Null(MasterData.Current);
                Assert.False(Belnedex.Seacd.Model.Project.IsCurrent);
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                MasterData.Current = master;
            }
        }
    }
}
