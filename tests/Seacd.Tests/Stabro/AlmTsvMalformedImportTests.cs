using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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

        /// <summary>
        /// The H30 TSV import (StaborAlTsvImportH30.Import) of a file whose room line ends in a tab and
        /// that holds zone and total lines: while an air-conditioned room of the project is missing
        /// from the file, the user cancels at the warning and nothing changes; without it the room's
        /// loads are imported.
        /// </summary>
        [Fact]
        public void AnH30TsvWithTotalLines_CancelledChangesNothingAndOtherwiseImportsTheRoom()
        {
            ShippedMasterData.Use();
            var previous = global::Belnedex.Seacd.Model.Project.Current;
            var project = new global::Belnedex.Seacd.Model.Project();
            global::Belnedex.Seacd.Model.Project.Current = project;
            var floor = Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階);
            project.FloorContainer.Items.Add(floor);
            var rooms = new[] { ("101", "事務室"), ("102", "会議室") }.Select((r, i) =>
            {
                var room = Room.CreateRoom(i);
                room.FloorUid = floor.Uid;
                room.Number = r.Item1;
                room.Name = r.Item2;
                room.IsAirCondition = true;
                room.LoadValue.IndoorCoolingSHTime.Value14 = 5000m;
                project.RoomContainer.Items.Add(room);
                return room;
            }).ToList();
            project.Properties.IsOutdoorAirLoadManualInput = true;

            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // Each line has the 31 columns, the loads not given being 0.
            Func<string, string> line = start => start + string.Concat(Enumerable.Repeat("\t0", 31 - start.Split('\t').Length)) + "\n";
            File.WriteAllText(Path.Combine(dir, "負荷計算.tsv"),
                "系統\t集計区分\t階\t区分／室番号\t名称\t室数\t面積[m2]\t容積[m3]\t人員[人]\t外気量[m3/h]"
                + "\t冷房室内顕熱9時\t冷房室内顕熱12時\t冷房室内顕熱14時\t冷房室内顕熱16時\t冷房室内潜熱9時\t冷房室内潜熱12時\t冷房室内潜熱14時\t冷房室内潜熱16時"
                + "\t冷房外気9時\t冷房外気12時\t冷房外気14時\t冷房外気16時\t冷房全熱9時\t冷房全熱12時\t冷房全熱14時\t冷房全熱16時"
                + "\t冷房全熱単位負荷(最大)[W/m2]\t暖房室内全熱\t暖房外気全熱\t暖房全熱合計\t暖房単位負荷[W/m2]\n"
                + line("\t\t1F\t101\t事務室\t1\t50\t135\t10\t300\t3000\t3500\t4000").Replace("\n", "\t\n")
                + line("\t\t1F\tゾーン\tゾーン1") + line("\t\t1F\t\t（合計）"), Encoding.GetEncoding("Shift_JIS"));

            var messages = new TraceMessages();
            Trace.Listeners.Add(messages);
            try
            {
                project.ViewCache.ImportDirectory = dir;
                StaborAlTsvImportH30.Import();
                Assert.Equal(5000m, rooms[0].LoadValue.IndoorCoolingSHTime.Value14);
                Assert.True(project.Properties.IsOutdoorAirLoadManualInput);

                rooms[1].IsAirCondition = false;
                messages.Text = "";
                StaborAlTsvImportH30.Import();
                Assert.EndsWith("インポートが完了しました。\n", messages.Text);
                Assert.Equal(4000m, rooms[0].LoadValue.IndoorCoolingSHTime.Value14);
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                global::Belnedex.Seacd.Model.Project.Current = previous;
                Directory.Delete(dir, true);
            }
        }
    }
}
