using System;
using System.IO;
using System.Linq;
using System.Windows;
using Belnedex.CommonEntity;
using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Belnedex.Stabro.AcLoad7.Model;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Import
{
    /// <summary>
    /// The load-calculation file export's other answer, "update an existing file" (ExportCommands.AlmExport →
    /// StabroAlFileExportR06.UpdateExport: the file is opened and checked, then its dialog's view model,
    /// StabroFileExportViewModel, matches the project's air-conditioned rooms to the file's by floor, number
    /// and name, marks the changed and the new ones, and on OK saves the updated file under the name the save
    /// dialog offers). The file updated is one the new export wrote (GetAlmDocument, as the R6 round trip
    /// test); the template and master are the shipped ones, as there. After the export the project's office grows and
    /// a meeting room is added: the file's office takes the new area under its ID, the new room is appended
    /// with the next ID, and the file's other room stays.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class AlmFileR06UpdateExportTests
    {
        [Fact]
        public void AnExportedFile_UpdatedFromTheChangedProject_TakesTheChangedAndNewRooms()
        {
            var masterData = ShippedMasterData.Use();
            var previous = global::Belnedex.Seacd.Model.Project.Current;
            var previousDir = Root.FileAccessDirPath;
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "負荷計算" + ModelConstants.AlmExtensionNameR06);
            var project = new global::Belnedex.Seacd.Model.Project();
            global::Belnedex.Seacd.Model.Project.Current = project;
            try
            {
                project.BuildingInfo.StabroNumber = ModelConstants.StabroNumbers.令和06年版;
                var floor = Floor.CreateFloor("2F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);
                Func<int, string, string, decimal, Room> addRoom = (row, number, name, area) =>
                {
                    var room = Room.CreateRoom(row);
                    room.FloorUid = floor.Uid;
                    room.Number = number;
                    room.Name = name;
                    room.IsAirCondition = true;
                    room.Area = area;
                    room.Lighting.IsDirectInput = true;
                    room.AirConditionCalcType = ModelConstants.AirConditionCalcTypes.冷暖房負荷;
                    project.RoomContainer.Items.Add(room);
                    return room;
                };
                var office = addRoom(0, "201", "事務室", 50m);
                addRoom(1, "202", "応接室", 15m);
                StabroAlFileExportR06.GetAlmDocument(project, masterData).SaveFileForApp(path);

                office.Area = 55m;
                addRoom(2, "203", "会議室", 20m);

                var document = AlmDocument.LoadFileForApp(path);
                var almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathR06);
                var viewModel = new StabroFileExportViewModel(project, masterData, document, almMaster, path);
                string asked = null;
                viewModel.Messenger.ShowMessage += (sender, e) => { asked = e.Message.MessageText; e.Result = MessageBoxResult.OK; };
                Assert.Equal(new[] { true, false, true }, viewModel.ExportEditGrid.RowItems.Select(r => r.IsUpdate));
                Root.FileAccessDirPath = dir;
                viewModel.OkCommand.Execute(null);
                Assert.Null(asked);
                Assert.Equal(path, viewModel.OutputPath);

                var updated = AlmDocument.LoadFileForApp(path);
                Assert.Equal(new[] { (1, "事務室", 55m), (2, "応接室", 15m), (3, "会議室", 20m) },
                    updated.Rooms.Select(r => (r.ID, r.Name, r.Area.Value)));
                Assert.Equal("203", updated.Rooms[2].Number);
                Assert.Equal("2F", updated.Rooms[2].FloorName);
            }
            finally
            {
                global::Belnedex.Seacd.Model.Project.Current = previous;
                Root.FileAccessDirPath = previousDir;
                Directory.Delete(dir, true);
            }
        }
    }
}
