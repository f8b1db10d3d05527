using System;
using System.IO;
using Belnedex.ExBook.EC;
using Xunit;

namespace Seacd.Tests.Seacd.Report
{
    /// <summary>
    /// The report templates shipped beside the program (Report\*.xlsx) carry the markers that
    /// SummaryReportBase.UpdateSheet writes into: #0 the title, #2 the first record row, #99 the last template row.
    /// </summary>
    public class ReportTemplateTests
    {
        [Fact]
        public void GarariListTemplate_HasTheTitleAndRecordMarkersAndTakesRecords()
        {
            string template = Path.Combine(Path.GetDirectoryName(typeof(ReportTemplateTests).Assembly.Location), "Report", "ガラリリストTemplate.xlsx");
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
