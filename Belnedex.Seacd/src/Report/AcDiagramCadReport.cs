/*
 * Gives the shared CAD report logic its page source: the current project's cached air-conditioning
 * layout page list.
 */
using System.Collections.Generic;
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// 空調図の出力帳票を表します。
    /// </summary>
    public class AcDiagramCadReport : CadReportBase
    {
        public AcDiagramCadReport(PageNumber pageNumber, IReport reportBase)
            : base(pageNumber, reportBase)
        { }

        /// <summary>
        /// This is read again on every access, so CreatePages sees Project.Current and its cache as
        /// they are at that moment.
        /// </summary>
        public override IList<DrawingPageInfo> CadLayoutPageInfos => Project.Current.ViewCache.AcLayoutPageInfos;
    }
}
