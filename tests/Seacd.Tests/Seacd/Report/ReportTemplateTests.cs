using System;
using System.IO;
using System.Linq;
using Belnedex.ExBook.EC;
using Xunit;

namespace Seacd.Tests.Seacd.Report
{
    /// <summary>
    /// The report templates shipped beside the program (Report\*.xlsx) carry the markers that the
    /// reports write into: for the tables of SummaryReportBase.UpdateSheet #0 the title, #2 the first
    /// record row, #99 the last template row; for the appliance list #1 the three header rows, #2-#3
    /// the data rows (AppListTableSummaryReport); for the appliance table of each paper size #1 header,
    /// #2-#3 detail rows, #4 footer, #99 page end (AppTableSummaryReport); for the air-conditioning selection #11-#39 (#11-#46 by
    /// maker) on one row (AcApparatusSelection*Report.AcApparatusCellKeys); for the special ventilation
    /// the four "様式06xBase" sheets that SpecialVentilationReport.UpdateSheet picks; for the PQ curve #11-#15 (VPqCurveReport.VPqCellKeys).
    /// </summary>
    public class ReportTemplateTests
    {
        private static string TemplatePath(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(ReportTemplateTests).Assembly.Location), "Report", name);
        }

        [Fact]
        public void TableTemplates_HaveTheTitleAndRecordMarkersAndTakeRecords()
        {
            foreach (var name in new[] { "換気計算書Template.xlsx", "機器集計表Template.xlsx", "室負荷集計表Template.xlsx" })
            {
                var table = new ExBook();
                table.Open(TemplatePath(name));
                Assert.True(table.Sheets[0].GetRow(0) < table.Sheets[0].GetRow(2));
                Assert.True(table.Sheets[0].GetRow(99) > table.Sheets[0].GetRow(2));
            }
            var list = new ExBook();
            list.Open(TemplatePath("機器一覧表Template.xlsx"));
            Assert.True(list.Sheets[0].GetRow(1) + 3 <= list.Sheets[0].GetRow(2) && list.Sheets[0].GetRow(2) < list.Sheets[0].GetRow(3));
            foreach (var name in new[] { "空調機器選定表Template.xlsx", "空調機器選定表MakerTemplate.xlsx" })
            {
                var selection = new ExBook();
                selection.Open(TemplatePath(name));
                Assert.Equal(selection.Sheets[0].GetRow(11), selection.Sheets[0].GetRow(39));
            }
            foreach (var paper in new[] { "A1", "A2", "A3", "A4" })
            {
                var table = new ExBook();
                table.Open(TemplatePath("機器表" + paper + "Template.xlsx"));
                var sheet = table.Sheets[0];
                Assert.True(sheet.GetRow(1) < sheet.GetRow(2) && sheet.GetRow(2) < sheet.GetRow(3) && sheet.GetRow(3) < sheet.GetRow(4) && sheet.GetRow(4) < sheet.GetRow(99));
            }
            var special = new ExBook();
            special.Open(TemplatePath("特殊換気Template.xlsx"));
            Assert.Equal(new[] { "様式061Base", "様式062Base", "様式063Base", "様式065Base" }, special.Sheets.Select(sheet => sheet.Text).ToArray());
            Assert.True(special.Sheets[0].GetRow(11) < special.Sheets[0].GetRow(99));
            Assert.True(special.Sheets[3].GetRow(121) < special.Sheets[3].GetRow(201));
            var pq = new ExBook();
            pq.Open(TemplatePath("PQ線図Template.xlsx"));
            for (int key = 11; key <= 15; key++)
            {
                Assert.True(pq.Sheets[0].GetRow(key) >= 0);
            }

            string template = TemplatePath("ガラリリストTemplate.xlsx");
            string output = Path.Combine(Path.GetTempPath(), "seacd-garari-" + Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                var book = new ExBook();
                book.Open(template);
                var sheet = book.Sheets[0];
                int firstRecordRow = sheet.GetRow(2);
                Assert.True(sheet.GetRow(0) < firstRecordRow);
                Assert.True(sheet.GetRow(99) - firstRecordRow + 1 >= 20);

                sheet.SetValue(0, 0, 0, "ガラリリスト");
                sheet.SetValue(2, 1, 2, "EA-1");
                book.SaveAs(output);

                var reopened = new ExBook();
                reopened.Open(output);
                Assert.Equal("EA-1", reopened.Sheets[0].XlBook.Pos(sheet.GetCol(2) + 2, firstRecordRow + 1).Str);
            }
            finally
            {
                File.Delete(output);
            }
        }
    }
}
