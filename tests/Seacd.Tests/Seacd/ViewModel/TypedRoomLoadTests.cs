using System;
using System.IO;
using System.Text.RegularExpressions;
using Belnedex.CommonEntity;
using Belnedex.ExBook.EC;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using NPOI.XSSF.UserModel;
using Seacd.Tests.Seacd.Start;
using Xunit;
using Cols = Belnedex.Seacd.ViewModel.RoomElementViewModel.RoomElementGrid.RoomCols;

namespace Seacd.Tests.Seacd.ViewModel
{
    /// <summary>
    /// Rooms typed into the room grid (RoomElementViewModel: typing into an empty row makes the room
    /// through CreateRoomElement → Room.CreateRoom and fills it from the presets) in the simple
    /// heat-load mode (簡易選定モード_熱負荷), where Project.Update works out each room's LocalLoad:
    /// the room is enabled as made, so the load summary lists it, and the load result screen
    /// (LoadResultViewModel) reads the mode's load set (Room.GetLoadValue).
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class TypedRoomLoadTests
    {
        /// <summary>A new project in mode ② with one floor, and a room typed into the grid's first row: 事務室A, 40 ㎡, air-conditioned, 2.7 m to the ceiling, 8 people, 30 m³/h of outdoor air each, one winter air change.</summary>
        private static Room TypeRoom()
        {
            ShippedMasterData.Use();
            var project = new Belnedex.Seacd.Model.Project();
            Belnedex.Seacd.Model.Project.Current = project;
            project.BuildingInfo.Subject = "試験ビル";
            project.BuildingInfo.SelectionMode = ModelConstants.SelectionModes.簡易選定モード_熱負荷;
            ProjectFileLogic.conditionUpdating(project);
            project.FloorContainer.Items.Add(Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階));
            var grid = new RoomElementViewModel().RoomElementsGrid;
            grid.SetItemValue(0, (int)Cols.室情報_室名, "事務室A");
            grid.SetItemValue(0, (int)Cols.室情報_室面積, "40");
            grid.SetItemValue(0, (int)Cols.室情報_空調室, true);
            grid.SetItemValue(0, (int)Cols.室情報_天井高, "2.7");
            grid.SetItemValue(0, (int)Cols.人体負荷_人員, "8");
            grid.SetItemValue(0, (int)Cols.換気情報_人数, "8");
            grid.SetItemValue(0, (int)Cols.換気情報_単位換気量, "30");
            grid.SetItemValue(0, (int)Cols.すきま風負荷_冬期_換気回数, "1");
            project.Update();
            return Assert.Single(project.RoomContainer.Items);
        }

        [Fact]
        public void LoadSummaryExcel_ListsARoomTypedIntoTheGrid()
        {
            string dir = Path.Combine(Path.GetTempPath(), "seacd-typed-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string oldDir = Root.FileAccessDirPath;
            try
            {
                var load = TypeRoom().LocalLoad;
                Root.FileAccessDirPath = dir;
                ReportCommands.LoadSummaryExcel.Execute(null);

                var marks = new ExBook();
                marks.Open(Path.Combine(ReportCommands.reportTemplateDirPath, "室負荷集計表Template.xlsx"));
                XSSFWorkbook book;
                using (var stream = File.OpenRead(Path.Combine(dir, "試験ビル 室負荷集計表.xlsx")))
                {
                    book = new XSSFWorkbook(stream);
                }
                var row = book.GetSheetAt(0).GetRow(marks.Sheets[0].GetRow(2));
                Func<int, string> cell = col => row.GetCell(marks.Sheets[0].GetCol(2) + col)?.ToString();
                // Floor, name, area; the indoor sensible load at 9 o'clock and the heating total of mode ②.
                Assert.Equal(new[] { "1F", "事務室A", "40", load.IndoorCoolingSHTime.Value9.ToString(), load.TotalHeating.ToString() },
                    new[] { cell(0), cell(1), cell(2), cell(7), cell(46) });
            }
            finally
            {
                Root.FileAccessDirPath = oldDir;
                Belnedex.Seacd.Model.Project.Current = null;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ProjectJson_KeepsARoomsSavedFlag_AndARoomWithoutTheFlagIsEnabledAsMade()
        {
            var root = Root.Current;
            Root.Current = new Root();
            try
            {
                var room = Room.CreateRoom(0);
                room.IsEnabled = false;
                string json = room.SerializeJson();
                Assert.False(EntityBase.DeserializeJsonString<Room>(json).IsEnabled);
                string old = Regex.Replace(json, "\"C_IsEnabled\":\\{[^}]*\\},?", "");
                Assert.DoesNotContain("C_IsEnabled", old);
                Assert.True(EntityBase.DeserializeJsonString<Room>(old).IsEnabled);
            }
            finally
            {
                Root.Current = root;
            }
        }

        [Fact]
        public void LoadResultRows_ShowTheIndoorLoadAndTotalOfModeTwo()
        {
            try
            {
                var load = TypeRoom().LocalLoad;
                var vm = new LoadResultViewModel();
                vm.Update();
                var row = Assert.Single(vm.LoadGrid.RowItems);
                var expected = new[] { load.IndoorCoolingSHTime.Value14, load.IndoorCoolingLHTime.Value14, load.IndoorHeating, load.TotalCoolingTime.Value14, load.TotalHeating };
                Assert.DoesNotContain(null, expected);
                Assert.Equal(expected, new[] { row.IndoorCoolingSH14, row.IndoorCoolingLH14, row.IndoorHeating, row.TotalCooling14, row.TotalHeating });
                // Lighting and people give the same indoor sensible load at every hour: the peak is the first, 9 o'clock (column 3).
                Assert.Equal(3, vm.LoadGrid.GetIndoorMaxSHLoadTimeValueCol(0));
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }
    }
}
