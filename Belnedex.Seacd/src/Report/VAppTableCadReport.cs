/*
 * Gives the shared CAD report logic its page source: the current project's cached
 * VAppTableCadLayoutPageInfos list.
 */
using Belnedex.Seacd.Logic;
using System.Collections.Generic;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// Vアプライアンス一覧表の出力帳票を表します。
    /// </summary>
    public class VAppTableCadReport : CadReportBase
    {
        public VAppTableCadReport(ExBook.EC.PageNumber pageNumber, IReport reportBase) : base(pageNumber, reportBase)
        {
        }

        /// <summary>
        /// This is evaluated on every access, so each CreatePages call reads the cache afresh.
        /// </summary>
        public override IList<DrawingPageInfo> CadLayoutPageInfos => Model.Project.Current.ViewCache.VAppTableCadLayoutPageInfos;
    }
}
