/*
 * Holds only a report type and a paper size for callers that need an IReport, with Title taken
 * from the report type's display name.
 */
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// 必要なパラメーターだけを保持しているクラス
    /// </summary>
    public class CommonReport : IReport
    {
        public CommonReport(ReportTypes reportType, PaperSizeTypes paperSizeType)
        {
            this.ReportType = reportType;
            this.PaperSizeType = paperSizeType;
        }

        public ReportTypes ReportType { get; }
        public string Title => this.ReportType.DisplayName();
        public PaperSizeTypes PaperSizeType { get; }
    }
}
