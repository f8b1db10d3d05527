/*
 * Preview window that pages through a list of SdoPage objects in a drawing view. Loaded shows the
 * first page, and the previous and next buttons step currentPage within the list's bounds. Each
 * page shown is zoomed to the whole sheet before the view is redrawn. The preview button rebuilds
 * the list from the selected report and reruns the Loaded logic to start again at the first page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Report;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// TestPageView.xaml の相互作用ロジック
    /// </summary>
    public partial class TestPageView : Window
    {
        /// <summary>
        /// -1 means no page has been shown; otherwise it is a valid index into printPage.
        /// </summary>
        private int currentPage = -1;
        private CadReportBase cadReportBase = null;
        private IList<SdoPage> printPage;
        public TestPageView(IList<SdoPage> printList, object selectReport)
        {
            InitializeComponent();

            // Only a CadReportBase is kept; with any other object, or null, the preview button
            // does nothing.
            if (this.cadReportBase == null &&
                selectReport != null &&
                selectReport is CadReportBase)
            {
                this.cadReportBase = (CadReportBase)selectReport;
            }

            this.drawingTestPageView.IsScrollBarVisible = true;
            this.drawingTestPageView.IsRectSelection = false;

            // A null list leaves printPage null, and then Loaded and both navigation buttons do
            // nothing.
            if (printList != null)
            {
                this.printPage = printList;
            }
        }

        private void BtnPrePage_Click(object sender, RoutedEventArgs e)
        {
            if (this.printPage != null)
            {
                // Already on the first page (index 0), the check fails and the click is ignored.
                if (currentPage - 1 >= 0)
                {
                    currentPage--;

                    drawingTestPageView.ActivePage = printPage[currentPage];
                    printPage[currentPage].ZoomAll();   // 表示範囲を用紙全体にズーム
                    drawingTestPageView.ActivePage = printPage[currentPage];

                    drawingTestPageView.UpdateView();
                }
            }
        }

        private void BtnNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (this.printPage != null)
            {
                // With 3 pages and currentPage at 2, the check fails, so the last page stays
                // shown.
                if (currentPage + 1 < this.printPage.Count())
                {
                    currentPage++;

                    drawingTestPageView.ActivePage = printPage[currentPage];
                    printPage[currentPage].ZoomAll();   // 表示範囲を用紙全体にズーム
                    drawingTestPageView.ActivePage = printPage[currentPage];

                    drawingTestPageView.UpdateView();
                }
            }
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.printPage != null)
            {
                // An empty list leaves currentPage at -1 and shows nothing.
                if (this.printPage.Count() > 0)
                {
                    this.currentPage = 0;
                    drawingTestPageView.ActivePage = printPage[currentPage];
                    printPage[currentPage].ZoomAll();   // 表示範囲を用紙全体にズーム
                    drawingTestPageView.ActivePage = printPage[currentPage];

                    drawingTestPageView.UpdateView();
                }
            }
        }

        private void BtnPreview_Click(object sender, RoutedEventArgs e)
        {
            if (this.cadReportBase != null)
            {
                // Clear empties the list object itself, which on the first preview is the list
                // that was passed to the constructor.
                this.printPage?.Clear();
                currentPage = -1;

                // If no pages come back, printPage keeps the emptied list (or null) and the
                // navigation buttons have nothing to step through.
                var pages = this.cadReportBase.CreatePages();
                if (pages != null)
                {
                    this.printPage = pages;

                    // Reuses the Loaded logic to reset to index 0 and show the first page of the
                    // new list.
                    this.this_Loaded(sender, e);
                }
            }
        }
    }
}
