using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Import
{
    /// <summary>
    /// The old-version import (ImportCommands.OldVersionImport → OldVersionImportLogic.ImportExecute): the file
    /// dialog opens the one project file in the last used folder; a file of the 1.x format is read, brought to
    /// the current format (ConvertV1, the data conversions, the recalculation, ConvertV2) and becomes the open,
    /// unsaved project named after the file. A 1.x file whose design standard is the 平成30年版 one is refused
    /// with the message that asks for it to be converted first. The 1.x file is written as the version-up tests
    /// write one (the lists 1.x files keep and later versions no longer make).
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class OldVersionImportTests
    {
        private static string WriteOldFile(string dir, ModelConstants.StabroNumbers stabroNumber)
        {
            var old = new Belnedex.Seacd.Model.Project();
            old.Information.DataID = Belnedex.Seacd.Model.Project.DataID;
            old.Information.FormatVersion = Belnedex.Seacd.Model.Project.Version1_0_14_0;
            old.BuildingInfo.StabroNumber = stabroNumber;
            Belnedex.Seacd.Model.Project.Current = old;
            var floor = Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階);
            old.FloorContainer.Items.Add(floor);
            var room = Room.CreateRoom(0);
            room.FloorUid = floor.Uid;
            room.Number = "101";
            room.Name = "事務室";
            room.Area = 40m;
            room.IsAirCondition = true;
            old.RoomContainer.Items.Add(room);
            var roomApps = typeof(ApplianceContainer).GetProperty("RoomApps");
            roomApps.SetValue(old.ApplianceContainer, Activator.CreateInstance(roomApps.PropertyType));
            // 1.x project files end in .isscd, the files of this version in .isscd2.
            string path = Path.Combine(dir, "旧案件.isscd");
            old.SaveFile(path);
            Belnedex.Seacd.Model.Project.Current = null;
            return path;
        }

        [Fact]
        public void A1xFile_BecomesTheOpenProjectInTheCurrentFormat_ButNotOneOfTheH30Standard()
        {
            var previousRoot = Root.Current;
            var previousProject = Belnedex.Seacd.Model.Project.Current;
            var previousDir = Root.FileAccessDirPath;
            string r03Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string h30Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(r03Dir);
            Directory.CreateDirectory(h30Dir);
            var messages = new TraceMessages();
            try
            {
                Root.Current = new Root { GeneralMasterDirPath = r03Dir };
                ShippedMasterData.Use();
                WriteOldFile(r03Dir, ModelConstants.StabroNumbers.令和03年版);
                WriteOldFile(h30Dir, ModelConstants.StabroNumbers.平成30年版);
                Trace.Listeners.Add(messages);

                Root.FileAccessDirPath = h30Dir;
                Assert.False(OldVersionImportLogic.ImportExecute());
                Assert.Contains("「平成30年版」のデータはインポートできません。", messages.Text);
                Assert.Null(Belnedex.Seacd.Model.Project.Current);

                messages.Text = "";
                Root.FileAccessDirPath = r03Dir;
                Assert.True(OldVersionImportLogic.ImportExecute());
                Assert.StartsWith("旧バージョンファイルのインポート: インポートが完了しました。", messages.Text);
                var project = Belnedex.Seacd.Model.Project.Current;
                Assert.NotNull(project);
                Assert.Equal(Belnedex.Seacd.Model.Project.WriteVersion, project.Information.FormatVersion);
                Assert.Equal(ModelConstants.StabroNumbers.令和03年版, project.BuildingInfo.StabroNumber);
                Assert.Equal(Path.Combine(r03Dir, "旧案件"), project.FilePath);
                Assert.False(project.IsSaved);
                var room = project.RoomContainer.Items.Single();
                Assert.Equal(("101", "事務室", 40m), (room.Number, room.Name, room.Area.Value));
                Assert.Equal("1F", room.Floor.Name);
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                Belnedex.Seacd.Model.Project.Current = previousProject;
                Root.Current = previousRoot;
                Root.FileAccessDirPath = previousDir;
                Directory.Delete(r03Dir, true);
                Directory.Delete(h30Dir, true);
            }
        }
    }
}
