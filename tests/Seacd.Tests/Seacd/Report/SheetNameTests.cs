using Belnedex.Seacd.Report;
using Xunit;

namespace Seacd.Tests.Seacd.Report
{
    /// <summary>
    /// The sheet-name rules of the reports that make one sheet per appliance (VPqCurveReport.GetSheetName):
    /// characters Excel refuses, in either width, become "_"; a name already in the book is found
    /// whatever its width and case (as Excel compares them); a taken name gets the first free number.
    /// </summary>
    public class SheetNameTests
    {
        [Fact]
        public void SheetNames_AreCleanedAndComparedIgnoringWidthAndCase_AndNumberedFromTheFirstFree()
        {
            Assert.Equal("EF-1_2__A__B_", SummaryReportBase.InvalidCharsReplaceSheetName("EF-1/2：[A]＊B?"));
            Assert.Null(SummaryReportBase.InvalidCharsReplaceSheetName(null));

            var sheets = new[] { "ＥＦ１", "SF_1", "ｓｆ_２" };
            Assert.True(SummaryReportBase.SheetExists(sheets, "ef1"));
            Assert.False(SummaryReportBase.SheetExists(sheets, "ef2"));
            Assert.False(SummaryReportBase.SheetExists(sheets, ""));
            Assert.False(SummaryReportBase.SheetExists(new string[0], "EF1"));

            Assert.Equal("SF_3", SummaryReportBase.GetMissingNumber(sheets, "SF_"));
            Assert.Equal("EF_1", SummaryReportBase.GetMissingNumber(sheets, "EF_"));
            Assert.Null(SummaryReportBase.GetMissingNumber(sheets, "SF_", 1, 2));
        }
    }
}
