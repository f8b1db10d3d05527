using System.Diagnostics;
using System.IO;
using System.Text;
using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Stabro
{
    /// <summary>
    /// The load-calculation R3 TSV import (StaborAlTsvImportR03.Import) given a file it cannot take:
    /// one whose header row lacks the first column (the header check by position refuses it with
    /// the format warning) and an empty one (taking its header row throws, and the import shows the
    /// exception). Either way nothing is imported: the rooms and the outdoor-air input setting stay
    /// as they were. The file dialog opens on the project's import
    /// folder, where the user opens the one TSV there; the message box stand-in writes each
    /// message to the trace as "caption: text".
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class AlmTsvMalformedImportTests
    {
        private const string Caption = "STABRO負荷計算TSVファイルのインポート";


        [Fact]
        public void AHeaderMissingItsFirstColumnOrAnEmptyFile_ImportsNothingAndSaysWhy()
        {
            ShippedMasterData.Use();
            var previous = global::Belnedex.Seacd.Model.Project.Current;
            var project = new global::Belnedex.Seacd.Model.Project();
            global::Belnedex.Seacd.Model.Project.Current = project;
            var floor = Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階);
            project.FloorContainer.Items.Add(floor);
            var room = Room.CreateRoom(0);
            room.FloorUid = floor.Uid;
            room.Name = "事務室";
            room.Number = "101";
            room.LoadValue.IndoorCoolingSHTime.Value14 = 5000m;
            project.RoomContainer.Items.Add(room);
            project.Properties.IsOutdoorAirLoadManualInput = true;
            string rooms = project.RoomContainer.SerializeJson();

            var sjis = Encoding.GetEncoding("Shift_JIS");
            string noFirstColumn = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string empty = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(noFirstColumn);
            Directory.CreateDirectory(empty);
            File.WriteAllText(Path.Combine(noFirstColumn, "負荷計算.tsv"),
                "集計区分\t階\t区分／室番号\t名称\t室数\t面積[m2]\t容積[m3]\t人員[人]\t外気量[m3/h]\t冷房室内顕熱9時\n"
                + "\t1F\t101\t事務室\t1\t50\t135\t10\t300\t4000\n", sjis);
            File.WriteAllText(Path.Combine(empty, "負荷計算.tsv"), "", sjis);

            var messages = new TraceMessages();
            Trace.Listeners.Add(messages);
            try
            {
                project.ViewCache.ImportDirectory = noFirstColumn;
                StaborAlTsvImportR03.Import();
                Assert.Equal(Caption + ": ファイル形式が異なるため、インポートできません。\n", messages.Text);
                Assert.Equal(rooms, project.RoomContainer.SerializeJson());

                messages.Text = "";
                project.ViewCache.ImportDirectory = empty;
                StaborAlTsvImportR03.Import();
                Assert.StartsWith(Root.Title + ": ", messages.Text);
                Assert.Equal(rooms, project.RoomContainer.SerializeJson());
                Assert.True(project.Properties.IsOutdoorAirLoadManualInput);
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                global::Belnedex.Seacd.Model.Project.Current = previous;
                Directory.Delete(noFirstColumn, true);
                Directory.Delete(empty, true);
            }
        }
    }
}
