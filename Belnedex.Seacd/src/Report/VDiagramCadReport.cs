/*
 * A CAD report that hands its page number and report to the base class and takes its layout pages
 * from the current project's view cache.
 */
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.Collections.Generic;

namespace Belnedex.Seacd.Report
{
    public class VDiagramCadReport : CadReportBase
    {
        public VDiagramCadReport(PageNumber pageNumber, IReport reportBase) : base(pageNumber, reportBase)
        {
        }

        /// <summary>
        /// Read anew on each access, so it follows whichever project is current at that moment.
        /// </summary>
        public override IList<DrawingPageInfo> CadLayoutPageInfos => Belnedex.Seacd.Model.Project.Current.ViewCache.VLayoutPageInfos;
    }
}
