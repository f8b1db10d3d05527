using System;
using System.IO;
using System.Linq;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using NPOI.XSSF.UserModel;
using Seacd.Tests.Seacd.Logic;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
    /// <summary>
    /// The ventilation appliance table as its command writes it (ReportCommands.VAppTableExcel →
    /// GenerateSummaryReportBase → VAppTable over the project's default columns → OutputExcel): the unit
    /// chosen from the shipped sample catalogue for 倉庫's exhaust fan, saved where the save dialog puts it
    /// (Root's file folder) and read back with NPOI.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class VAppTableTests
    {
        /// <summary>
        /// Runs the command and reads the table back: its header row, and the one unit row below it
        /// (number, model, supply volume, exhaust volume, units on all floors).
        /// </summary>
        private static string[] WriteTable(string dir)
        {
            ReportCommands.VAppTableExcel.Execute(null);
            XSSFWorkbook book;
            using (var stream = File.OpenRead(Path.Combine(dir, "試験ビル 換気機器表.xlsx")))
            {
                book = new XSSFWorkbook(stream);
            }
            var sheet = book.GetSheetAt(0);
            Func<int, string[]> row = r => Enumerable.Range(0, 5).Select(c => sheet.GetRow(r)?.GetCell(c)?.ToString() ?? "").ToArray();
            var rows = Enumerable.Range(0, sheet.LastRowNum + 1).ToList();
            Assert.Equal("換気機器表", row(0)[0]);
            int header = rows.Single(r => row(r)[0] == "機器番号");
            Assert.Equal(new[] { "機器番号", "形式", "給気風量", "排気風量", "台数" }, row(header));
            return row(Assert.Single(rows.Where(r => r > header && row(r)[0].Length > 0)));
        }

        [Fact]
        public void VAppTableExcel_WritesTheSelectedUnit()
        {
            string dir = Path.Combine(Path.GetTempPath(), "seacd-vapptable-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string oldDir = Root.FileAccessDirPath;
            using (ShippedEqData.Use())
            {
                try
                {
                    var system = VApplianceSelectionTests.NewExhaustFan(90m);
                    var project = Belnedex.Seacd.Model.Project.Current;
                    project.BuildingInfo.Subject = "試験ビル";
                    VApplianceSelectionTests.Select(system, "EF-40", true, "EF-40", "EF-60");
                    Root.FileAccessDirPath = dir;

                    // By default the volumes written are the appliances' own: EF-40's 400 m³/h.
                    Assert.Equal(ModelConstants.AirVolumeOutput.機器仕様, project.BuildingInfo.AirVolumeOutput);
                    Assert.Equal(new[] { "FE-1-1", "EF-40", "", "400", "1" }, WriteTable(dir));
                    // Set to the design values: the system's 300 m³/h.
                    project.BuildingInfo.AirVolumeOutput = ModelConstants.AirVolumeOutput.設計風量_静圧;
                    Assert.Equal(new[] { "FE-1-1", "EF-40", "", "300", "1" }, WriteTable(dir));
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
}
