using System;
using System.IO;
using Belnedex.ExBook.EC;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using NPOI.XSSF.UserModel;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Report
{
    /// <summary>
    /// The Excel room-load summary as its command runs it (ReportCommands.LoadSummaryExcel →
    /// GenerateSummaryReportBase → LoadSummaryReport → OutputExcel): the shipped template filled through
    /// ExBook and saved where the save dialog puts it (the stand-in answers as a user who saves under
    /// the offered name, in Root's file folder), then read back with NPOI. The cells are found by the
    /// template's markers: #0 title, #2 first room row, #11 the outdoor design conditions. The tests start
    /// behind the licence check (no edition), so the command is run as the ribbon would once it is offered.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class ExcelReportTests
    {
        private static Room AddRoom(Belnedex.Seacd.Model.Project project, Floor floor, string name, decimal area, bool isAirCondition)
        {
            var room = Room.CreateRoom(project.RoomContainer.Items.Count);
            room.Name = name;
            room.FloorUid = floor.Uid;
            room.IsAirCondition = isAirCondition;
            room.Area = area;
            room.IndoorCondition.Summer.DB = 26m;
            room.IndoorCondition.Winter.DB = 22m;
            // Simple selection: the loads are unit loads per ㎡ typed by the user.
            room.LoadValue.SimpleUnitCooling = 150m;
            room.LoadValue.SimpleUnitHeating = 45.2m;
            project.RoomContainer.Items.Add(room);
            return room;
        }

        [Fact]
        public void LoadSummaryExcel_WritesTheAirConditionedRoomsAndTheOutdoorConditions()
        {
            string dir = Path.Combine(Path.GetTempPath(), "seacd-report-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string oldDir = Root.FileAccessDirPath;
            try
            {
                ShippedMasterData.Use();
                var project = new Belnedex.Seacd.Model.Project();
                Belnedex.Seacd.Model.Project.Current = project;
                project.BuildingInfo.Subject = "試験ビル";
                project.BuildingInfo.SelectionMode = ModelConstants.SelectionModes.簡易選定モード;
                ProjectFileLogic.conditionUpdating(project);
                var floor = Floor.CreateFloor("2F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);
                AddRoom(project, floor, "事務室", 20.5m, true);
                AddRoom(project, floor, "倉庫", 10m, false);
                AddRoom(project, floor, "会議室", 12m, true);
                project.Update();
                Root.FileAccessDirPath = dir;

                // Excel output is offered to the Personal and Professional editions only: not without a licence.
                Assert.False(ReportCommands.LoadSummaryExcel.CanExecute(null));
                ReportCommands.LoadSummaryExcel.Execute(null);

                var template = new ExBook();
                template.Open(Path.Combine(ReportCommands.reportTemplateDirPath, "室負荷集計表Template.xlsx"));
                var marks = template.Sheets[0];
                XSSFWorkbook book;
                using (var stream = File.OpenRead(Path.Combine(dir, "試験ビル 室負荷集計表.xlsx")))
                {
                    book = new XSSFWorkbook(stream);
                }
                var sheet = book.GetSheetAt(0);
                Func<int, int, int, string> cell = (key, row, col) => sheet.GetRow(marks.GetRow(key) + row)?.GetCell(marks.GetCol(key) + col)?.ToString();

                Assert.Equal("室負荷集計表", cell(0, 0, 0));
                // Floor, name, area, summer and winter dry bulb; the simple totals are unit load × area
                // rounded up: 150 × 20.5 = 3075 for each cooling hour (42-45), 45.2 × 20.5 = 926.6 → 927.
                Assert.Equal(new[] { "2F", "事務室", "20.5", "26", "22", "3075", "3075", "927" },
                    new[] { cell(2, 0, 0), cell(2, 0, 1), cell(2, 0, 2), cell(2, 0, 3), cell(2, 0, 5), cell(2, 0, 42), cell(2, 0, 45), cell(2, 0, 46) });
                // The room that is not air-conditioned is left out: 150 × 12 = 1800, 45.2 × 12 = 542.4 → 543.
                Assert.Equal(new[] { "会議室", "1800", "543" }, new[] { cell(2, 1, 1), cell(2, 1, 42), cell(2, 1, 46) });
                Assert.True(string.IsNullOrEmpty(cell(2, 2, 1)));
                // The outdoor dry bulb at 9 o'clock and for heating, from the project's outdoor condition.
                var outdoor = project.BuildingInfo.OutdoorCondition;
                Assert.Equal(new[] { (double)outdoor.Cooling9.DB, (double)outdoor.Heating.DB }, new[] { double.Parse(cell(11, 0, 0)), double.Parse(cell(11, 0, 4)) });
            }
            finally
            {
                Root.FileAccessDirPath = oldDir;
                Belnedex.Seacd.Model.Project.Current = null;
                Directory.Delete(dir, true);
            }
        }
    }
}
