/*
 * Builds the drawing pages for the 換気機器表 report from the current project's VColumnContainer.
 * CreatePages lays the table out on temporary pages. Each one is copied onto a fresh
 * DrawingPageInfo page, one entry per page in the same order.
 */
using System.Collections.Generic;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 表の CAD 図面作成処理クラスです。
    /// </summary>
    internal class VAppTableCadLayout : AppTableCadLayoutBase
    {
        /// <summary>
        /// オブジェクトの新しいインスタンスを生成します。
        /// </summary>
        public VAppTableCadLayout(AppTableBase appTableBase)
            : base(appTableBase)
        {
        }

        public static IList<DrawingPageInfo> CreatePage(ModelConstants.PaperSizeTypes paperSizeType, SdoRoot root)
        {
            VAppTableCadLayout layout = new VAppTableCadLayout(
                new VAppTable(Project.Current.ApplianceTableCustom.VColumnContainer, ModelConstants.ReportTypes.換気機器表));

            List<DrawingPageInfo> list = new List<DrawingPageInfo>();
            IList<SdoPage> pages = layout.CreatePages(paperSizeType, root);
            foreach (SdoPage page in pages)
            {
                DrawingPageInfo info = new DrawingPageInfo(root);
                list.Add(info);

                SdoPage newPage = info.Page;
                newPage.WindowScrollbarVisible = false;
                newPage.PaperVisible = true;
                // Paper key and scale come from the layout, so each new page shows the same paper
                // the table was laid out on.
                newPage.PaperKey = layout.PaperInfo.PaperKey;
                newPage.PaperScale = layout.PaperInfo.PaperScale;

                List<SdoLayer> layers = null;
                info.Page.Shapes.AddShapesCopy(page.Shapes, null, ref layers);
            }
            layout = null;
            return list;
        }
    }
}
