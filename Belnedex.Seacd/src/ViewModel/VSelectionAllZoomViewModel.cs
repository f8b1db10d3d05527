/*
 * Draws the ventilation selection's overall, reduced view. The page is created lazily under the
 * project's VSelectionPageRoot, with scrollbars and paper hidden. DrawingView draws the diagram
 * only when there are rooms, and IsPageUpdated records whether it did, which gates ResizeText.
 */
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 換気選定の全体ビュー（縮小図）の ViewModel
    /// </summary>
    public class VSelectionAllZoomViewModel : ViewModelBase
    {
        private DrawingPageInfo pageInfo;

        /// <summary>
        /// 全体ビューのページ情報（案件の換気選定図面と同じ親に作ります）
        /// </summary>
        public DrawingPageInfo ActivePageInfo
        {
            get
            {
                // Created once, on the first read that happens while a project is current; until
                // then the property returns null.
                if (pageInfo == null && Project.IsCurrent)
                {
                    pageInfo = new DrawingPageInfo(Project.Current.ViewCache.VSelectionPageRoot);
                    pageInfo.Page.WindowScrollbarVisible = false;
                    pageInfo.Page.PaperVisible = false;
                }
                return pageInfo;
            }
        }

        /// <summary>
        /// 全体ビューを作図します。室がなければページは更新されません。
        /// </summary>
        public void DrawingView()
        {
            var info = ActivePageInfo;
            if (info == null)
            {
                return;
            }
            // Cleared before drawing, so with zero rooms the page counts as not updated and
            // ResizeText leaves it alone.
            info.IsPageUpdated = false;
            if (Project.Current.VContainer.Rooms.Count > 0)
            {
                VDiagramDrawing.DrawAllZoomDiagram(info.Page, Project.Current);
                info.IsPageUpdated = true;
                info.Page.Draw();
            }
        }

        /// <summary>
        /// 文字の大きさを画面の DPI に合わせます。
        /// </summary>
        /// <param name="dpi">画面の DPI</param>
        public void ResizeText(int dpi)
        {
            // Text is resized only after a successful draw and once the page has a screen device.
            if (ActivePageInfo != null && ActivePageInfo.IsPageUpdated && ActivePageInfo.Page.ScreenDevice != null)
            {
                VDiagramDrawing.ResizeTextHeightForPoint(ActivePageInfo.Page, VDiagramDrawing.fontHeightPoint, dpi);
            }
        }
    }
}
