using System;
using System.IO;
using System.Linq;
using Belnedex.ExBook.EC;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
    /// <summary>
    /// The ventilation calculation sheet (ReportCommands.VentilationSummaryExcel, read back as ExcelReportTests reads
    /// a report): a room's required volume is the largest of its people volume (people from the density × area,
    /// rounded up, × volume a person), its air changes × room volume and its windowless-room volume (20 × area /
    /// area a person); Project.Update rounds it up to the building's unit for the design volume and judges it
    /// against the sick-house air changes; the room's ventilation units are listed by number.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class VentilationSummaryTests
    {
        [Fact]
        public void VentilationSummaryExcel_WritesEachRoomsVolumes()
        {
            string dir = Path.Combine(Path.GetTempPath(), "seacd-vsummary-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string oldDir = Root.FileAccessDirPath;
            try
            {
                var project = VentilationDesignTests.NewProject();
                project.BuildingInfo.Subject = "試験ビル";
                var room = VentilationDesignTests.AddRoom(project, project.FloorContainer.Items[0], "会議室", 0m);
                room.Ventilation.IsDesigningVolumeDirectInput = false;
                room.Area = 33m;
                room.CeilingHeight = 2.7m;
                room.Ventilation.PeopleDensity = 0.2m;
                room.Ventilation.PeopleAirVolume = 25m;
                room.Ventilation.VentilationCount = 2m;
                room.Ventilation.OccupancyAreaPerPerson = 10m;
                room.Ventilation.SickHouseVentilationCount = 0.5m;
                project.Update();
                var design = new VDesignViewModel();
                design.ItemGrid.RowItems[2].AppType = "排気ファン";
                // 倉庫 is not a living room: no sick-house judgement.
                project.RoomContainer.Items[1].IsNonLiving = true;
                project.Update();
                Root.FileAccessDirPath = dir;
                ReportCommands.VentilationSummaryExcel.Execute(null);

                var template = new ExBook();
                template.Open(Path.Combine(ReportCommands.reportTemplateDirPath, "換気計算書Template.xlsx"));
                var marks = template.Sheets[0];
                XSSFWorkbook book;
                using (var stream = File.OpenRead(Path.Combine(dir, "試験ビル 換気計算書.xlsx")))
                {
                    book = new XSSFWorkbook(stream);
                }
                var sheet = book.GetSheetAt(0);
                Func<int, string> row = i => string.Join("|", Enumerable.Range(0, 28).Select(col => sheet.GetRow(marks.GetRow(2) + i)?.GetCell(marks.GetCol(2) + col)?.ToString()));
                // 会議室: 33 ㎡ × 2.7 m = 89.1 m³, first method; 0.2 a ㎡ × 33 = 6.6 → 7 people × 25 = 175; 2 changes
                // × 89.1 = 178.2 → 179; 20 × 33 / 10 = 66; required 179, design rounded up to the unit of 100: 200;
                // sick-house 0.5 × 89.1 = 44.55 → 45, met by 200.
                Assert.Equal("1F|会議室|33|2.7|89.1|〇||||0.2|7|25|175|2|179|10|66||||179|200|－|0.5|45|〇|FE-1-1|", row(2));
                // Typed design volumes; 事務室 has no room volume to judge (not met), 倉庫 is not a living room.
                Assert.Equal("1F|事務室||||〇||||||||||||||||500|－|0.5||×||", row(0));
                Assert.Equal("1F|倉庫||||〇||||||||||||||||300|〇|－|－|－||", row(1));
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
