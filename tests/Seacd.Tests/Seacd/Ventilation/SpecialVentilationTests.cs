using System;
using System.IO;
using System.Linq;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
    /// <summary>
    /// The ventilation volume forms (ReportCommands.SpecialVentilationExcel, 換気量の算定): form 061 lists each
    /// unit with the rooms it serves, each room's air-change volume (area × ceiling height × changes), their total
    /// when the unit serves several rooms, and the unit's design volume; the fire-room and electrical/lift-room
    /// forms (062, 063, 065) are dropped when no room needs them.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class SpecialVentilationTests
    {
        [Fact]
        public void VentilationVolumeForms_ListEachUnitsRooms()
        {
            string dir = Path.Combine(Path.GetTempPath(), "seacd-special-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string oldDir = Root.FileAccessDirPath;
            try
            {
                var project = VentilationDesignTests.NewProject();
                project.BuildingInfo.Subject = "試験ビル";
                foreach (var room in project.RoomContainer.Items)
                {
                    room.Area = 20m;
                    room.CeilingHeight = 3m;
                    room.Ventilation.VentilationCount = 5m;
                }
                var vm = new VDesignViewModel();
                var rows = vm.ItemGrid.RowItems;
                rows[0].AppType = "給気ファン";
                rows[0].IsSameApp = true;
                rows[1].AppType = "給気ファン";
                rows[1].AppNumber = "FS-1-1";
                project.Update();
                Root.FileAccessDirPath = dir;
                ReportCommands.SpecialVentilationExcel.Execute(null);

                XSSFWorkbook book;
                using (var stream = File.OpenRead(Path.Combine(dir, "試験ビル 換気量の算定.xlsx")))
                {
                    book = new XSSFWorkbook(stream);
                }
                Assert.Equal(new[] { "様式061" }, Enumerable.Range(0, book.NumberOfSheets).Select(book.GetSheetName));
                var sheet = book.GetSheet("様式061");
                Func<int, string> row = r => string.Join("|", Enumerable.Range(0, 12).Select(c => sheet.GetRow(r)?.GetCell(c)?.ToString()));
                // The shared unit FS-1-1 (事務室 and 倉庫): 20 ㎡ × 3 m = 60 m³ × 5 changes = 300 each, 600 in all;
                // the unit's design volume is the rooms' 500 + 300.
                Assert.Equal(new[]
                {
                    "送風機 記号|送風機 系統|階|室名|換気種別|面積|容積|換気回数|換気率|換気風量|系統別風量|備考",
                    "FS-1-1|事務室 他|1F|事務室|1|20|60|5||300||",
                    "||1F|倉庫|1|20|60|5||300||",
                    "|||（計）||||||600|800|",
                }, Enumerable.Range(2, 4).Select(row));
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
