using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using NPOI.XSSF.UserModel;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Import
{
    /// <summary>
    /// The summary import from the equipment-layout tool as its command runs it (ImportCommands.MelbimImport:
    /// the file dialog opens the one workbook in the last used folder; MelbimSummaryImport.ReadExcel reads the
    /// equipment sheets from A3, CheckRoomUid matches their rows to the project's rooms by the GUID the export
    /// wrote), stopped by the rules it rests on: a workbook without either equipment sheet; one whose rows name
    /// only rooms the project does not have; and one with a known and an unknown room, where the user is asked
    /// whether to take the known ones only and declines. Each time the project and its undo list stay as they were.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class MelbimImportTests
    {
        private static void WriteBook(string dir, string sheetName, params Guid[] roomUids)
        {
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet(sheetName);
            for (int i = 0; i < roomUids.Length; i++)
            {
                // A3 on: appliance number (A), room name (D), room GUID (E), supply or exhaust (M).
                var row = sheet.CreateRow(2 + i);
                row.CreateCell(0).SetCellValue("VL-100");
                row.CreateCell(3).SetCellValue("室" + i);
                row.CreateCell(4).SetCellValue(roomUids[i].ToString());
                row.CreateCell(12).SetCellValue("排気");
            }
            using (var stream = File.Create(Path.Combine(dir, "機器リスト.xlsm")))
            {
                book.Write(stream, false);
            }
        }

        [Fact]
        public void NoEquipmentSheetsOrUnknownRooms_StopTheImportAndLeaveTheProject()
        {
            var previousRoot = Root.Current;
            var previousDir = Root.FileAccessDirPath;
            var messages = new TraceMessages();
            var dirs = new[] { 0, 1, 2 }.Select(i => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).ToArray();
            try
            {
                Root.Current = new Root { GeneralMasterDirPath = dirs[0] };
                ShippedMasterData.Use();
                var project = new Belnedex.Seacd.Model.Project();
                Belnedex.Seacd.Model.Project.Current = project;
                var floor = Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);
                var room = Room.CreateRoom(0);
                room.FloorUid = floor.Uid;
                room.Name = "事務室";
                project.RoomContainer.Items.Add(room);
                string saved = project.SerializeJson();
                int undo = project.DoRecordServer.UndoRecorders.Count;

                foreach (var dir in dirs)
                {
                    Directory.CreateDirectory(dir);
                }
                WriteBook(dirs[0], "機器リスト");
                WriteBook(dirs[1], "換気-機器リスト詳細", Guid.NewGuid());
                WriteBook(dirs[2], "換気-機器リスト詳細", room.Uid, Guid.NewGuid());

                Trace.Listeners.Add(messages);
                Assert.True(ImportCommands.MelbimImport.CanExecute(null));
                var expected = new[]
                {
                    "インポート: インポートデータがありません。\nインポートを中止します。\n",
                    "インポート: インポートデータ側と受取側の室がすべて異なります。\nインポートを中止します。\n",
                    "インポート: 一致しない室が見つかりました。一致する室機器のみを反映しますか？\n\n◆インポートできない換気室\n",
                };
                for (int i = 0; i < dirs.Length; i++)
                {
                    messages.Text = "";
                    Root.FileAccessDirPath = dirs[i];
                    ImportCommands.MelbimImport.Execute(null);
                    Assert.StartsWith(expected[i], messages.Text);
                    Assert.Equal(saved, project.SerializeJson());
                    Assert.Equal(undo, project.DoRecordServer.UndoRecorders.Count);
                }
                // The rows asked about are the unknown room's only.
                Assert.Contains("室1", messages.Text);
                Assert.DoesNotContain("室0", messages.Text);
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                Belnedex.Seacd.Model.Project.Current = null;
                Root.Current = previousRoot;
                Root.FileAccessDirPath = previousDir;
                foreach (var dir in dirs)
                {
                    if (Directory.Exists(dir))
                    {
                        Directory.Delete(dir, true);
                    }
                }
            }
        }
    }
}
