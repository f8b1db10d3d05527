using System;
using System.IO;
using System.Linq;
using System.Windows;
using Belnedex.CommonEntity;
using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;
using R3 = Belnedex.Stabro.AcLoad6.Model;
using R6 = Belnedex.Stabro.AcLoad7.Model;

namespace Seacd.Tests.Seacd.Import
{
    /// <summary>
    /// The load-calculation file imports' second half (ImportCommands.StabroAlFileImportR03/R06 →
    /// StaborAlFileImportR03/R06.Import opens the file and gives it to its dialog's view model,
    /// StabroFileImportViewModel/StabroFileImportViewModelR06, which matches the file's rooms to the
    /// project's by floor, number and name and, on OK confirmed, writes the marked ones into the project).
    /// The file is one the export wrote from this project (GetAlmDocument, with the shipped template and master,
    /// as in the round trip tests); after it the project's office shrinks and
    /// its meeting room is removed: the import puts the office's area back and adds the meeting room again,
    /// as a new room on its floor.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class AlmFileImportTests : IDisposable
    {
        private readonly Root previousRoot = Root.Current;
        private readonly global::Belnedex.Seacd.Model.Project previous = global::Belnedex.Seacd.Model.Project.Current;
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly MasterData masterData;
        private global::Belnedex.Seacd.Model.Project project;
        private Room office;
        private Room meeting;

        public AlmFileImportTests()
        {
            Directory.CreateDirectory(dir);
            Root.Current = new Root { GeneralMasterDirPath = dir };
            masterData = ShippedMasterData.Use();
        }

        public void Dispose()
        {
            global::Belnedex.Seacd.Model.Project.Current = previous;
            Root.Current = previousRoot;
            Directory.Delete(dir, true);
        }

        /// <summary>A new project of the edition (the design standard dialog's OK), its office and meeting room.</summary>
        private void NewProject(bool r06)
        {
            var standard = new DesignStandardViewModel(null, false) { IsStabroNumberR06 = r06, IsStabroNumberR03 = !r06, IsSelectionMode3 = true };
            standard.OkCommand.Execute(null);
            project = standard.Project;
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
            office = addRoom(0, "201", "事務室", 50m);
            meeting = addRoom(1, "202", "会議室", 20m);
        }

        /// <summary>After the export: the office shrinks, the meeting room goes.</summary>
        private void ChangeProject()
        {
            office.Area = 45m;
            project.RoomContainer.Items.Remove(meeting);
        }

        /// <summary>OK on the import dialog, confirmed; then the project holds the file's rooms again.</summary>
        private void ImportAndCheck(ViewModelBase viewModel, System.Windows.Input.ICommand ok, bool[] marked)
        {
            string asked = null;
            viewModel.Messenger.ShowMessage += (sender, e) => { asked = e.Message.MessageText; e.Result = MessageBoxResult.OK; };
            Assert.Equal(new[] { true, true }, marked);
            ok.Execute(null);
            Assert.Equal("データを更新します。よろしいですか?", asked);

            Assert.Equal(new[] { ("201", "事務室", 50m), ("202", "会議室", 20m) },
                project.RoomContainer.Items.Select(r => (r.Number, r.Name, r.Area.Value)));
            var added = project.RoomContainer.Items[1];
            Assert.NotEqual(meeting.Uid, added.Uid);
            Assert.Equal(office.FloorUid, added.FloorUid);
            Assert.Equal(10m, added.Lighting.Power);
        }

        [Fact]
        public void AnR6File_ImportedIntoTheProject_UpdatesTheMatchedRoomAndAddsTheMissingOne()
        {
            string path = Path.Combine(dir, "負荷計算" + ModelConstants.AlmExtensionNameR06);
            NewProject(true);
            StabroAlFileExportR06.GetAlmDocument(project, masterData).SaveFileForApp(path);
            ChangeProject();

            var viewModel = new StabroFileImportViewModelR06(project, R6.AlmDocument.LoadFileForApp(path),
                EntityBase.DeserializeJsonFile<R6.AlmMaster>(ModelConstants.AlmConstantPathR06), path);
            ImportAndCheck(viewModel, viewModel.OkCommand, viewModel.ImportEditGrid.RowItems.Select(r => r.IsUpdate).ToArray());
            // The rooms' indoor condition, the project's first built-in one (ID 1 in the file), is found again
            // through the shipped master's row of that ID, by its name.
            var added = project.RoomContainer.Items[1];
            Assert.False(added.IndoorCondition.IsDirectInput);
            Assert.Equal("一般事務室", added.IndoorCondition.Name);
            Assert.Equal(office.IndoorCondition.Uid, added.IndoorCondition.Uid);
        }

        /// <summary>The office's design volume is typed (no design row links it to a system) and changed after the export.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AFile_ImportedIntoTheProject_PutsTheDesignVolumeBackOnARoomWithoutDesignRows(bool r06)
        {
            string path = Path.Combine(dir, "負荷計算" + (r06 ? ModelConstants.AlmExtensionNameR06 : ModelConstants.AlmExtensionNameR03));
            NewProject(r06);
            office.Ventilation.IsDesigningVolumeDirectInput = true;
            office.Ventilation.DesigningVentilationVolume = 500m;
            ViewModelBase viewModel;
            System.Windows.Input.ICommand ok;
            if (r06)
            {
                StabroAlFileExportR06.GetAlmDocument(project, masterData).SaveFileForApp(path);
                office.Ventilation.DesigningVentilationVolume = 600m;
                var r6 = new StabroFileImportViewModelR06(project, R6.AlmDocument.LoadFileForApp(path),
                    EntityBase.DeserializeJsonFile<R6.AlmMaster>(ModelConstants.AlmConstantPathR06), path);
                (viewModel, ok) = (r6, r6.OkCommand);
            }
            else
            {
                StabroAlFileExportR03.GetAlmDocument(project, masterData).SaveFileForApp(path);
                office.Ventilation.DesigningVentilationVolume = 600m;
                var r3 = new StabroFileImportViewModel(project, R3.AlmDocument.LoadFileForApp(path),
                    EntityBase.DeserializeJsonFile<R3.AlmMaster>(ModelConstants.AlmConstantPathR03), path);
                (viewModel, ok) = (r3, r3.OkCommand);
            }
            viewModel.Messenger.ShowMessage += (sender, e) => e.Result = MessageBoxResult.OK;
            ok.Execute(null);
            Assert.Equal(500m, office.Ventilation.DesigningVentilationVolume);
        }

        [Fact]
        public void AnR3File_ImportedIntoTheProject_UpdatesTheMatchedRoomAndAddsTheMissingOne()
        {
            string path = Path.Combine(dir, "負荷計算" + ModelConstants.AlmExtensionNameR03);
            NewProject(false);
            StabroAlFileExportR03.GetAlmDocument(project, masterData).SaveFileForApp(path);
            ChangeProject();

            var viewModel = new StabroFileImportViewModel(project, R3.AlmDocument.LoadFileForApp(path),
                EntityBase.DeserializeJsonFile<R3.AlmMaster>(ModelConstants.AlmConstantPathR03), path);
            ImportAndCheck(viewModel, viewModel.OkCommand, viewModel.ImportEditGrid.RowItems.Select(r => r.IsUpdate).ToArray());
        }
    }
}
