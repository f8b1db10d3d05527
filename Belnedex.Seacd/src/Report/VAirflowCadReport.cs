/*
 * Supplies the CAD report base with the V airflow layout page infos kept in the current project's
 * view cache, and adds nothing else.
 */
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.Collections.Generic;

namespace Belnedex.Seacd.Report
{
    public class VAirflowCadReport : CadReportBase
    {
        public VAirflowCadReport(PageNumber pageNumber, IReport reportBase) : base(pageNumber, reportBase)
        {
        }

        public override IList<DrawingPageInfo> CadLayoutPageInfos => Project.Current.ViewCache.VAirflowLayoutPageInfos;
    }
}
