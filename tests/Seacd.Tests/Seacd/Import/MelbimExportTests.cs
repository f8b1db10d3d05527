using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using NPOI.XSSF.UserModel;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Import
{
    /// <summary>
    /// The summary export for the equipment-layout tool as its command runs it (ExportCommands.MelbimExport:
    /// MelbimSummaryExport gathers the building, room and system rows, OutputExcel fills a copy of the
    /// template and saves it under the name the save dialog offers, in the last used folder), read back
    /// with NPOI. The template is the shipped one (Export/MEL-BIMExportTemplate.xlsm beside the program), with
    /// the five sheets the export fills by name. Rows start at B5 (C2 for the building sheet), one column per item; a room number used twice
    /// is written the second time with "01" added.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class MelbimExportTests
    {
        private static Room AddRoom(Belnedex.Seacd.Model.Project project, Floor floor, string number, string name, decimal area, bool isAirCondition)
        {
            var room = Room.CreateRoom(project.RoomContainer.Items.Count);
            room.FloorUid = floor.Uid;
            room.Number = number;
            room.Name = name;
            room.Area = area;
            room.CeilingHeight = 2.5m;
            room.IsAirCondition = isAirCondition;
            room.IndoorCondition.Summer.DB = 26m;
            room.IndoorCondition.Summer.RH = 50m;
            room.IndoorCondition.Winter.DB = 22m;
            room.LoadValue.SimpleUnitCooling = 150m;
            room.LoadValue.SimpleUnitHeating = 45.2m;
            project.RoomContainer.Items.Add(room);
            return room;
        }

        /// <summary>A new project named 試験ビル in simple selection mode, with the shipped masters and its 1F, made current.</summary>
        private static (Belnedex.Seacd.Model.Project, Floor) NewProject(string dir)
        {
            Root.Current = new Root { GeneralMasterDirPath = dir };
            ShippedMasterData.Use();
            var project = new Belnedex.Seacd.Model.Project();
            Belnedex.Seacd.Model.Project.Current = project;
            project.BuildingInfo.Subject = "試験ビル";
            project.BuildingInfo.SelectionMode = ModelConstants.SelectionModes.簡易選定モード;
            ProjectFileLogic.conditionUpdating(project);
            var floor = Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階);
            project.FloorContainer.Items.Add(floor);
            return (project, floor);
        }

        [Fact]
        public void MelbimExport_WritesTheBuildingAndItsRoomsIntoTheTemplatesSheets()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            var previousRoot = Root.Current;
            var previousDir = Root.FileAccessDirPath;
            var messages = new TraceMessages();
            try
            {
                var (project, floor) = NewProject(dir);
                project.BuildingInfo.GroundFloorCount = 3;
                var office = AddRoom(project, floor, "101", "事務室", 20m, true);
                var store = AddRoom(project, floor, "101", "倉庫", 10m, false);
                project.Update();
                Root.FileAccessDirPath = dir;

                Trace.Listeners.Add(messages);
                Assert.True(ExportCommands.MelbimExport.CanExecute(null));
                ExportCommands.MelbimExport.Execute(null);
                Assert.Equal("エクスポート: 出力したファイルを開きますか?\n", messages.Text);

                XSSFWorkbook written;
                using (var stream = File.OpenRead(Path.Combine(dir, "試験ビル MEL-BIM入力データ.xlsm")))
                {
                    written = new XSSFWorkbook(stream);
                }
                Func<string, string, string> cell = (sheet, name) =>
                {
                    var reference = new NPOI.SS.Util.CellReference(name);
                    return written.GetSheet(sheet).GetRow(reference.Row)?.GetCell(reference.Col)?.ToString() ?? "";
                };

                // Building: name (blank: "未入力"), floors above ground, the region and its warmest hour's dry bulb,
                // the capacity ratio from the options' defaults (50 and 130: 90).
                var outdoor = project.BuildingInfo.OutdoorCondition;
                Assert.Equal("未入力", cell("建物情報", "C2"));
                Assert.Equal("3", cell("建物情報", "C7"));
                Assert.Equal(outdoor.Name, cell("建物情報", "C13"));
                Assert.Equal("90", cell("建物情報", "C26"));

                // Air conditioning: the air-conditioned room only, with its unit loads, indoor condition and GUID.
                Assert.Equal("SeACD", cell("空調-室情報", "T1"));
                Assert.Equal(new[] { "1F", "101", "事務室", "20", "150", "45.2", "26", "50", "22", office.Uid.ToString() },
                    new[] { cell("空調-室情報", "B5"), cell("空調-室情報", "C5"), cell("空調-室情報", "E5"), cell("空調-室情報", "F5"),
                            cell("空調-室情報", "G5"), cell("空調-室情報", "H5"), cell("空調-室情報", "M5"), cell("空調-室情報", "N5"),
                            cell("空調-室情報", "P5"), cell("空調-室情報", "T5") });
                Assert.Equal("", cell("空調-室情報", "E6"));

                // Ventilation: every room; the second room numbered 101 is written as 10101.
                Assert.Equal(new[] { "101", "事務室", "10101", "倉庫", "10", store.Uid.ToString() },
                    new[] { cell("換気-室情報", "C5"), cell("換気-室情報", "D5"), cell("換気-室情報", "C6"), cell("換気-室情報", "D6"),
                            cell("換気-室情報", "E6"), cell("換気-室情報", "T6") });
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                Belnedex.Seacd.Model.Project.Current = null;
                Root.Current = previousRoot;
                Root.FileAccessDirPath = previousDir;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void MelbimExport_WritesASystemWhoseOutdoorUnitIsNotChosenYet()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            var previousRoot = Root.Current;
            var previousDir = Root.FileAccessDirPath;
            try
            {
                var (project, floor) = NewProject(dir);
                // MasterData.Load reads the capacity correction tables with the other masters.
                AcCoefficientLogicR06.InitData();
                AcCoefficientLogicR03.InitData();
                var office = AddRoom(project, floor, "101", "事務室", 20m, true);
                // The system dialog's OK with the number typed and no outdoor unit picked yet; the office dropped on it.
                new AcSystemViewModel(project, new AcSystem(false) { Number = "AC-1" }, true).SetValueToProject();
                new AcSelectionDrawingViewModel().AddDroppedRoom(new List<object> { office });
                project.Update();
                Root.FileAccessDirPath = dir;

                ExportCommands.MelbimExport.Execute(null);

                using (var stream = File.OpenRead(Path.Combine(dir, "試験ビル MEL-BIM入力データ.xlsm")))
                {
                    // The system's row: its number, no outdoor unit type.
                    var row = new XSSFWorkbook(stream).GetSheet("空調-系統情報").GetRow(4);
                    Assert.Equal(new[] { "AC-1", "" }, new[] { row?.GetCell(1)?.ToString(), row?.GetCell(2)?.ToString() ?? "" });
                }
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
                Root.Current = previousRoot;
                Root.FileAccessDirPath = previousDir;
                Directory.Delete(dir, true);
            }
        }
    }
}
