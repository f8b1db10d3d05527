using System.Diagnostics;
using System.IO;
using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Stabro
{
    /// <summary>
    /// The old-version import (OldVersionImportLogic.ImportExecute, as the import command calls it)
    /// given a file that is not an old-version project: one that is no project file at all (its load
    /// throws) and a project file of the current format (it loads, and fails the version check).
    /// Each ends in the format warning; the import reports failure and the open project stays
    /// current and as it was. The file dialog opens on the folder of the last file access
    /// (Root.FileAccessDirPath), where the user opens the one file there; the message box stand-in
    /// writes the warning to the trace.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class OldVersionMalformedImportTests
    {

        [Fact]
        public void NoProjectFileOrACurrentOne_IsRefusedWithTheFormatWarning()
        {
            var previousRoot = Root.Current;
            var previousProject = global::Belnedex.Seacd.Model.Project.Current;
            var previousDir = Root.FileAccessDirPath;
            Root.Current = new Root();
            ShippedMasterData.Use();
            string garbageDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string currentDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(garbageDir);
            Directory.CreateDirectory(currentDir);
            var messages = new TraceMessages();
            try
            {
                var project = new global::Belnedex.Seacd.Model.Project();
                global::Belnedex.Seacd.Model.Project.Current = project;
                project.Information.DataID = global::Belnedex.Seacd.Model.Project.DataID;
                project.Information.FormatVersion = global::Belnedex.Seacd.Model.Project.WriteVersion;
                var room = Room.CreateRoom(0);
                room.Name = "事務室";
                room.Area = 30m;
                project.RoomContainer.Items.Add(room);

                string garbagePath = Path.Combine(garbageDir, "旧案件.isscd");
                File.WriteAllText(garbagePath, "室名\t面積\n事務室\t30\n");
                // The open project, saved: a file of the current format, named as an old one.
                string currentPath = Path.Combine(currentDir, "案件.isscd");
                project.SaveFileEx(currentPath);
                string saved = project.SerializeJson();

                Trace.Listeners.Add(messages);
                foreach (var path in new[] { garbagePath, currentPath })
                {
                    messages.Text = "";
                    Root.FileAccessDirPath = Path.GetDirectoryName(path);

                    Assert.False(OldVersionImportLogic.ImportExecute());

                    Assert.StartsWith($"{Root.Title}: ファイル '{Path.GetFileName(path)}' は開けませんでした。", messages.Text);
                    Assert.EndsWith(ProjectFileLogic.InvalidFormatMessage + "\n", messages.Text);
                    Assert.Same(project, global::Belnedex.Seacd.Model.Project.Current);
                    Assert.Equal(saved, project.SerializeJson());
                }
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                Root.FileAccessDirPath = previousDir;
                Root.Current = previousRoot;
                global::Belnedex.Seacd.Model.Project.Current = previousProject;
                Directory.Delete(garbageDir, true);
                Directory.Delete(currentDir, true);
            }
        }
    }
}
