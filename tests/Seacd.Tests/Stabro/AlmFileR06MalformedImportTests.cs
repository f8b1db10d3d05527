using System;
using System.Diagnostics;
using System.IO;
using Belnedex.CommonEntity;
using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Stabro.AcLoad7.Model;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Stabro
{
    /// <summary>
    /// The R6 load-calculation import (StaborAlFileImportR06.Import, as the import command calls it)
    /// given a file that is not an R6 load-calculation file: one of an older format version (it
    /// loads, and fails the DataID/version check) and one that is not a file of the format at all
    /// (its load throws, and the catch swallows it). Both end in the format warning; the import
    /// reports failure and the project's rooms are as they were. The file dialog opens on the folder
    /// of the last file access (Root.FileAccessDirPath), where the user opens the one file there;
    /// the message box stand-in writes the warning to the trace.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class AlmFileR06MalformedImportTests
    {

        [Fact]
        public void AFileOfAnotherVersionOrNoAlmFileAtAll_IsRefusedWithTheFormatWarning()
        {
            ShippedMasterData.Use();
            // The shipped master is readable, so only the file itself can make the import refuse it.
            Assert.True(File.Exists(ModelConstants.AlmConstantPathR06));

            // Each file alone in its folder, where the import's file dialog opens: the user opens it.
            string olderDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string garbageDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(olderDir);
            Directory.CreateDirectory(garbageDir);
            var olderVersion = new AlmDocument();
            olderVersion.Information.DataID = "Belnedex.Stabro.AcLoad7";
            olderVersion.Information.FormatVersion = new Version(2, 0, 0, 0);
            string olderPath = Path.Combine(olderDir, "older" + ModelConstants.AlmExtensionNameR06);
            olderVersion.SaveFileForApp(olderPath);
            string garbagePath = Path.Combine(garbageDir, "garbage" + ModelConstants.AlmExtensionNameR06);
            File.WriteAllText(garbagePath, "室名\t面積\n事務室\t50\n");

            var previous = global::Belnedex.Seacd.Model.Project.Current;
            var previousDir = Root.FileAccessDirPath;
            var project = new global::Belnedex.Seacd.Model.Project();
            global::Belnedex.Seacd.Model.Project.Current = project;
            var room = Room.CreateRoom(0);
            room.Name = "事務室";
            room.Area = 30m;
            project.RoomContainer.Items.Add(room);
            string rooms = project.RoomContainer.SerializeJson();
            var messages = new TraceMessages();
            Trace.Listeners.Add(messages);
            try
            {
                foreach (var path in new[] { olderPath, garbagePath })
                {
                    messages.Text = "";
                    Root.FileAccessDirPath = Path.GetDirectoryName(path);

                    Assert.False(StaborAlFileImportR06.Import(project, false));

                    Assert.StartsWith($"{Root.Title}: ファイル '{Path.GetFileName(path)}' は開けませんでした。", messages.Text);
                    Assert.EndsWith("STABRO負荷計算のファイル形式と異なります。\n", messages.Text);
                    Assert.Equal(rooms, project.RoomContainer.SerializeJson());
                }
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                Root.FileAccessDirPath = previousDir;
                global::Belnedex.Seacd.Model.Project.Current = previous;
                Directory.Delete(olderDir, true);
                Directory.Delete(garbageDir, true);
            }
        }
    }
}
