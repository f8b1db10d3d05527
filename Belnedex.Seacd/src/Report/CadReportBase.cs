/*
 * Builds report pages from a list of drawing page infos that each subclass chooses, and takes the
 * title and paper size from a wrapped report. Subclasses only name the cached page list;
 * CreatePages turns it into pages.
 */
using Belnedex.DrawingObjects;
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.Collections.Generic;

namespace Belnedex.Seacd.Report
{
    public abstract class CadReportBase : IReport
    {
        private PageNumber pageNumber;
        private IReport reportBase;

        public abstract IList<DrawingPageInfo> CadLayoutPageInfos { get; }

        public CadReportBase(PageNumber pageNumber, IReport reportBase)
        {
            this.pageNumber = pageNumber;
            this.reportBase = reportBase;
        }

        public string Title => reportBase.Title;

        public ModelConstants.PaperSizeTypes PaperSizeType => reportBase.PaperSizeType;

        /// <summary>
        /// Gives one page per entry, in the order of CadLayoutPageInfos; an empty list gives an
        /// empty result.
        /// </summary>
        public virtual IList<SdoPage> CreatePages()
        {
            var pages = new List<SdoPage>();
            foreach (var pageInfo in CadLayoutPageInfos)
            {
                pages.Add(pageInfo.Page);
            }
            return pages;
        }
    }
}
