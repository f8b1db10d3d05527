using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Belnedex.Seacd;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;
using ImportRoomCols = Belnedex.Seacd.Model.TextDataImportPreset.ImportRoomCols;

namespace Seacd.Tests.Seacd.Import
{
    /// <summary>
    /// The room text data import (ImportCommands.RoomTextDataImport) past its two dialogs, through
    /// their view models as the command joins them: the column dialog reads the CSV (Shift_JIS, CRLF,
    /// comma: the default preset), the user assigns each column an item and one header row, and OK
    /// makes the rooms; the update dialog matches them to the project's rooms (floor, number and
    /// name), marks the ones that differ or are new, and on OK, confirmed, writes them into the
    /// project: the matched room takes the file's values, the new one joins on a new floor.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class RoomTextDataImportTests
    {
        [Fact]
        public void CsvRooms_UpdateTheMatchingRoomAndAddTheNewOne()
        {
            var previousRoot = Root.Current;
            var previousProject = global::Belnedex.Seacd.Model.Project.Current;
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                Root.Current = new Root { GeneralMasterDirPath = dir };
                ShippedMasterData.Use();
                var standard = new DesignStandardViewModel(null, false) { IsStabroNumberR06 = true, IsSelectionMode3 = true };
                standard.OkCommand.Execute(null);
                var project = standard.Project;
                global::Belnedex.Seacd.Model.Project.Current = project;
                var floor = Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);
                var office = Room.CreateAcRoom(project);
                office.FloorUid = floor.Uid;
                office.Number = "101";
                office.Name = "事務室";
                office.Area = 30m;
                office.CeilingHeight = 2.6m;
                project.RoomContainer.Items.Add(office);
                // Matches the file's row in every column given: nothing to update.
                var hall = Room.CreateAcRoom(project);
                hall.Row = 1;
                hall.FloorUid = floor.Uid;
                hall.Number = "102";
                hall.Name = "ホール";
                hall.Area = 40m;
                hall.Ventilation.PeopleCount = 20m;
                project.RoomContainer.Items.Add(hall);

                string file = Path.Combine(dir, "諸元.csv");
                File.WriteAllText(file,
                    "階,室番号,室名,面積,人員,冷房室温\r\n"
                    + "1F,101,事務室,45.5,9,25\r\n"
                    + $"1F,102,ホール,40,20,{hall.IndoorCondition.Summer.DB?.ToString(CultureInfo.InvariantCulture)}\r\n"
                    + "2F,201,\"会議室\",20,6,\r\n", Encoding.GetEncoding("Shift_JIS"));

                var columns = new RoomTextDataImportViewModel(project, file, file);
                var items = new[] { ImportRoomCols.階, ImportRoomCols.室番号, ImportRoomCols.室名, ImportRoomCols.面積, ImportRoomCols.人員, ImportRoomCols.夏期乾球温度 };
                for (int i = 0; i < items.Length; i++)
                {
                    columns.CellEditEndedRoomCol(i, columns.RoomColList[(int)items[i]]);
                }
                columns.SelectedHeaderRowCount = "1";
                columns.OkCommand.Execute(null);
                Assert.Equal(new[] { "事務室", "ホール", "会議室" }, columns.ImportRoomInfoList.Select(i => i.Room.Name));

                var update = new RoomImportUpdateViewModel(project, columns.FileName, columns.ImportRoomInfoList, columns.SelectedRoomColList);
                string asked = null;
                update.Messenger.ShowMessage += (sender, e) => { asked = e.Message.MessageText; e.Result = MessageBoxResult.OK; };
                var rows = update.ImportEditGrid.RowItems;
                Assert.Equal(new[] { true, false, true }, rows.Select(r => r.IsUpdate));
                update.OkCommand.Execute(null);
                Assert.Equal("データを更新します。よろしいですか?", asked);

                Assert.Equal(3, project.RoomContainer.Items.Count);
                Assert.Equal(45.5m, office.Area);
                Assert.Equal(9m, office.Ventilation.PeopleCount);
                Assert.Equal(25m, office.IndoorCondition.Summer.DB);
                Assert.True(office.IndoorCondition.IsDirectInput);
                // Columns the file does not have stay as they were.
                Assert.Equal(2.6m, office.CeilingHeight);
                Assert.Equal(40m, hall.Area);

                var added = project.RoomContainer.Items[2];
                Assert.Equal("会議室", added.Name);
                Assert.Equal("201", added.Number);
                Assert.Equal(20m, added.Area);
                Assert.Equal(6m, added.Ventilation.PeopleCount);
                Assert.Equal(2, added.Row);
                Assert.Equal("2F", project.FloorContainer.Items.Single(f => f.Uid == added.FloorUid).Name);
            }
            finally
            {
                global::Belnedex.Seacd.Model.Project.Current = previousProject;
                Root.Current = previousRoot;
                Directory.Delete(dir, true);
            }
        }
    }
}
