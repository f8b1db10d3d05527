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
using AlmOfficeMachine = Belnedex.Stabro.AcLoad7.Model.Entity.OfficeMachinePowerConsumption;
using DesignDistrict = Belnedex.Stabro.AcLoad7.Model.Entity.DesignDistrict;
using OutdoorCondition = Belnedex.Stabro.AcLoad7.Model.Entity.OutdoorCondition;

namespace Seacd.Tests.Seacd.Import
{
    /// <summary>
    /// The R6 load-calculation file import's second half (ImportCommands.StabroAlFileImportR06 →
    /// StaborAlFileImportR06.Import opens the file and gives it to its dialog's view model,
    /// StabroFileImportViewModelR06, which matches the file's rooms to the project's by floor, number and
    /// name and, on OK confirmed, writes the marked ones into the project). The file is one the export wrote
    /// from this project (GetAlmDocument, template and master as in the R6 round trip test); after it the
    /// project's office shrinks and its meeting room is removed: the import puts the office's area back and
    /// adds the meeting room again, as a new room on its floor.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class AlmFileR06ImportTests
    {
        [Fact]
        public void AnR6File_ImportedIntoTheProject_UpdatesTheMatchedRoomAndAddsTheMissingOne()
        {
            var previousRoot = Root.Current;
            var previous = global::Belnedex.Seacd.Model.Project.Current;
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "負荷計算" + ModelConstants.AlmExtensionNameR06);
            try
            {
                Root.Current = new Root { GeneralMasterDirPath = dir };
                var masterData = ShippedMasterData.Use();
                Directory.CreateDirectory(Path.GetDirectoryName(ModelConstants.AlmDocumentPathR06));
                var template = new AlmDocument();
                template.Information.DataID = "Belnedex.Stabro.AcLoad7";
                template.Information.FormatVersion = new Version(3, 0, 0, 0);
                template.SaveFileForApp(ModelConstants.AlmDocumentPathR06);
                var master = new AlmMaster();
                master.DesignDistricts.Add(new DesignDistrict { ID = 1, OutdoorConditionID = (int)OutdoorConditionNumber.ユーザー登録データ });
                master.OutdoorConditions.Add(new OutdoorCondition { ID = (int)OutdoorConditionNumber.ユーザー登録データ });
                master.OfficeMachinePowerConsumptions.Add(new AlmOfficeMachine { ID = 3, Name = "一般事務室", PowerConsumption = 15m });
                File.WriteAllText(ModelConstants.AlmConstantPathR06, EntityBase.SerializeJson(master));

                var standard = new DesignStandardViewModel(null, false) { IsStabroNumberR06 = true, IsSelectionMode3 = true };
                standard.OkCommand.Execute(null);
                var project = standard.Project;
                global::Belnedex.Seacd.Model.Project.Current = project;
                project.BuildingInfo.Subject = "試験ビル";
                var floor = Floor.CreateFloor("2F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);
                Func<int, string, string, decimal, Room> addRoom = (row, number, name, area) =>
                {
                    var room = Room.CreateAcRoom(project);
                    room.Row = row;
                    room.FloorUid = floor.Uid;
                    room.Number = number;
                    room.Name = name;
                    room.Area = area;
                    room.Lighting.IsDirectInput = true;
                    room.Lighting.Power = 10m;
                    room.AirConditionCalcType = ModelConstants.AirConditionCalcTypes.冷暖房負荷;
                    project.RoomContainer.Items.Add(room);
                    return room;
                };
                var office = addRoom(0, "201", "事務室", 50m);
                var meeting = addRoom(1, "202", "会議室", 20m);
                StabroAlFileExportR06.GetAlmDocument(project, masterData).SaveFileForApp(path);

                office.Area = 45m;
                project.RoomContainer.Items.Remove(meeting);

                var document = AlmDocument.LoadFileForApp(path);
                var almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathR06);
                var viewModel = new StabroFileImportViewModelR06(project, document, almMaster, path);
                string asked = null;
                viewModel.Messenger.ShowMessage += (sender, e) => { asked = e.Message.MessageText; e.Result = MessageBoxResult.OK; };
                Assert.Equal(new[] { true, true }, viewModel.ImportEditGrid.RowItems.Select(r => r.IsUpdate));
                viewModel.OkCommand.Execute(null);
                Assert.Equal("データを更新します。よろしいですか?", asked);

                Assert.Equal(new[] { ("201", "事務室", 50m), ("202", "会議室", 20m) },
                    project.RoomContainer.Items.Select(r => (r.Number, r.Name, r.Area.Value)));
                var added = project.RoomContainer.Items[1];
                Assert.NotEqual(meeting.Uid, added.Uid);
                Assert.Equal(floor.Uid, added.FloorUid);
                Assert.Equal(10m, added.Lighting.Power);
            }
            finally
            {
                global::Belnedex.Seacd.Model.Project.Current = previous;
                Root.Current = previousRoot;
                Directory.Delete(dir, true);
            }
        }
    }
}
