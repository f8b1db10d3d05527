/*
 * Tests that rows of the summary import's ventilation sheet become ventilation systems keyed by
 * appliance number. Each test points a fresh Root at a temporary folder, loads the shipped
 * equipment data, builds a 50 Hz project with one floor and named rooms, and saves an xlsm
 * workbook holding the 換気-機器リスト詳細 sheet in that folder. It then points Root.FileAccessDirPath at
 * the folder and runs ImportCommands.MelbimImport, then checks the project's VContainer systems
 * and design rooms. Root.Current, Project.Current and FileAccessDirPath are shared statics, so
 * each test restores them in finally; the xUnit collection keeps these tests from running in
 * parallel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using NPOI.XSSF.UserModel;
using Seacd.Tests.Seacd.Logic;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Import
{
    /// <summary>
    /// The summary import's ventilation sheet as its command runs it (ImportCommands.MelbimImport): one exhaust row
    /// naming a project room, its appliance number, model and count, with no system of that number yet; VImport
    /// adds the ventilation system under the row's appliance number with the row's count, and links the room to it.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class MelbimVentilationImportTests
    {
        [Fact]
        public void VentilationRow_AddsItsSystemUnderTheAppliancesNumber()
        {
            // Saved so that finally can put the process-wide Root state back for later tests in
            // the collection.
            var previousRoot = Root.Current;
            var previousDir = Root.FileAccessDirPath;
            var messages = new TraceMessages();
            // A random name gives each run its own folder; finally checks that it exists, because
            // a failure before CreateDirectory leaves nothing to delete.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                Root.Current = new Root { GeneralMasterDirPath = dir };
                // The using declaration disposes the equipment data when the try block ends,
                // before finally runs.
                using var eqData = ShippedEqData.Use();
                var project = new Belnedex.Seacd.Model.Project();
                // The assertions read this same instance, so the import has to write into
                // Project.Current.
                Belnedex.Seacd.Model.Project.Current = project;
                // The building frequency is 50 Hz, the same value the row's frequency cell gives.
                project.BuildingInfo.PowerSupplyFrequency = ModelConstants.PowerSupplyFrequencys.Value50Hz;
                var floor = Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);
                var room = Room.CreateRoom(0);
                room.FloorUid = floor.Uid;
                room.Name = "便所";
                project.RoomContainer.Items.Add(room);

                Directory.CreateDirectory(dir);
                var book = new XSSFWorkbook();
                // A3: appliance number (A), room name (D), room GUID (E), model (F), count (G), frequency (H),
                // supply or exhaust (M).
                var row = book.CreateSheet("換気-機器リスト詳細").CreateRow(2);
                row.CreateCell(0).SetCellValue("EF-1");
                row.CreateCell(3).SetCellValue("便所");
                // The row names the room both by name and by its Uid as text; the design room
                // assertion checks the Uid.
                row.CreateCell(4).SetCellValue(room.Uid.ToString());
                row.CreateCell(5).SetCellValue("EF-10");
                // The count is written as text; the assertion expects 1m, so the import parses it
                // as a decimal.
                row.CreateCell(6).SetCellValue("1");
                row.CreateCell(7).SetCellValue("50");
                row.CreateCell(12).SetCellValue("排気");
                // The workbook goes into the folder that FileAccessDirPath is set to just before
                // the import.
                using (var stream = File.Create(Path.Combine(dir, "機器リスト.xlsm")))
                {
                    book.Write(stream, false);
                }

                // The listener is added only now, so it collects just the messages the import
                // writes; finally removes it.
                Trace.Listeners.Add(messages);
                Root.FileAccessDirPath = dir;
                // The command is run with no parameter.
                ImportCommands.MelbimImport.Execute(null);

                // Assert.Single fails unless the import adds exactly one system to the empty
                // container.
                var system = Assert.Single(project.VContainer.Systems);
                Assert.Equal("EF-1", system.AppNumber);
                Assert.Equal(1m, system.Count);
                // The room is linked by a design room entry that pairs its RoomUid with the new
                // system's Uid.
                Assert.Contains(project.VContainer.DesignRooms, d => d.RoomUid == room.Uid && d.VSystemUid == system.Uid);
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                // Cleared rather than restored, so no later test sees this project as current.
                Belnedex.Seacd.Model.Project.Current = null;
                Root.Current = previousRoot;
                Root.FileAccessDirPath = previousDir;
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void RoomsSharingAnApplianceNumber_ShareOneSystem()
        {
            var previousRoot = Root.Current;
            var previousDir = Root.FileAccessDirPath;
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                Root.Current = new Root { GeneralMasterDirPath = dir };
                using var eqData = ShippedEqData.Use();
                var project = new Belnedex.Seacd.Model.Project();
                Belnedex.Seacd.Model.Project.Current = project;
                project.BuildingInfo.PowerSupplyFrequency = ModelConstants.PowerSupplyFrequencys.Value50Hz;
                var floor = Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);
                // The index i becomes the CreateRoom argument; rooms[0] is 洗面所 and rooms[1] is 便所.
                var rooms = new[] { "洗面所", "便所" }.Select((name, i) =>
                {
                    var room = Room.CreateRoom(i);
                    room.FloorUid = floor.Uid;
                    room.Name = name;
                    project.RoomContainer.Items.Add(room);
                    return room;
                }).ToArray();

                Directory.CreateDirectory(dir);
                var book = new XSSFWorkbook();
                var sheet = book.CreateSheet("換気-機器リスト詳細");
                // EF-1 with its model in 便所 (the second room), and the same unit in 洗面所 with no model of its own.
                var row = sheet.CreateRow(2);
                row.CreateCell(0).SetCellValue("EF-1");
                row.CreateCell(3).SetCellValue("便所");
                row.CreateCell(4).SetCellValue(rooms[1].Uid.ToString());
                row.CreateCell(5).SetCellValue("EF-10");
                row.CreateCell(6).SetCellValue("1");
                row.CreateCell(7).SetCellValue("50");
                row.CreateCell(12).SetCellValue("排気");
                row = sheet.CreateRow(3);
                row.CreateCell(0).SetCellValue("EF-1");
                row.CreateCell(3).SetCellValue("洗面所");
                row.CreateCell(4).SetCellValue(rooms[0].Uid.ToString());
                // This row has no model, count or frequency cells, only the number, room name, Uid
                // and direction.
                row.CreateCell(12).SetCellValue("排気");
                using (var stream = File.Create(Path.Combine(dir, "機器リスト.xlsm")))
                {
                    book.Write(stream, false);
                }

                Root.FileAccessDirPath = dir;
                ImportCommands.MelbimImport.Execute(null);

                // Both rows carry EF-1, yet only one system may exist: the second row must reuse
                // the first row's system.
                var system = Assert.Single(project.VContainer.Systems);
                Assert.Equal("EF-1", system.AppNumber);
                // Every room, including the one whose row had no model, must be linked to that
                // single system.
                Assert.All(rooms, room => Assert.Contains(project.VContainer.DesignRooms, d => d.RoomUid == room.Uid && d.VSystemUid == system.Uid));
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
                Root.Current = previousRoot;
                Root.FileAccessDirPath = previousDir;
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
