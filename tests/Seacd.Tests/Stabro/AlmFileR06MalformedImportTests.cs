// Pending: rename to .cs once the run-time stand-in for System.Windows.Controls.Ribbon is copied next to the tests
// (the import names MainView.Current, and MainView's menu is a ribbon menu); it passes then (checked with h-p9's stubs/PresentationRibbon).
using System;
using System.Collections.Generic;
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
        private sealed class Messages : TraceListener
        {
            public readonly List<string> Lines = new List<string>();

            public override void Write(string message) => Lines.Add(message);

            public override void WriteLine(string message) => Lines.Add(message);
        }

        [Fact]
        public void AFileOfAnotherVersionOrNoAlmFileAtAll_IsRefusedWithTheFormatWarning()
        {
            ShippedMasterData.Use();
            // The master is readable, so only the file itself can make the import refuse it.
            Directory.CreateDirectory(Path.GetDirectoryName(ModelConstants.AlmConstantPathR06));
            File.WriteAllText(ModelConstants.AlmConstantPathR06, EntityBase.SerializeJson(new AlmMaster()));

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
            var messages = new Messages();
            Trace.Listeners.Add(messages);
            try
            {
                foreach (var path in new[] { olderPath, garbagePath })
                {
                    messages.Lines.Clear();
                    Root.FileAccessDirPath = Path.GetDirectoryName(path);

                    Assert.False(StaborAlFileImportR06.Import(project, false));

                    string message = Assert.Single(messages.Lines);
                    Assert.StartsWith($"{Root.Title}: ファイル '{Path.GetFileName(path)}' は開けませんでした。", message);
                    Assert.EndsWith("STABRO負荷計算のファイル形式と異なります。", message);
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
