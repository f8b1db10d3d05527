/*
 * Builds the air-conditioning appliance table as CAD drawing pages. CreatePage makes a layout from
 * the current project's AC column settings and lets the base class lay out pages for the given
 * paper size. It then copies each laid-out page's shapes onto a new DrawingPageInfo page that uses
 * the layout's paper.
 */
using System.Collections.Generic;
using Belnedex.Seacd.Model;
using Belnedex.DrawingObjects;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 空調機器表を、CADレイアウト上に作成するロジック
    /// </summary>
    class AcAppTableCadLayout : AppTableCadLayoutBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appTableBase">空調機器に関する情報のインスタンスを設定する</param>
        public AcAppTableCadLayout(AppTableBase appTableBase)
            : base(appTableBase)
        {
        }

        /// <summary>
        /// 指定の用紙サイズの図面を指定分作る
        /// </summary>
        /// <param name="paperSizeType">用紙サイズを設定する</param>
        /// <param name="root">図面を作るSdoRootインスタンスを設定する</param>
        /// <returns>作成した図面を返す</returns>
        public static IList<DrawingPageInfo> CreatePage(ModelConstants.PaperSizeTypes paperSizeType, SdoRoot root)
        {
            // Requires Project.Current to be set; the table columns come from its
            // ApplianceTableCustom.AcColumnContainer.
            AcAppTableCadLayout appTableCadLayout = new AcAppTableCadLayout(new AcAppTable(Project.Current.ApplianceTableCustom.AcColumnContainer, ModelConstants.ReportTypes.空調機器表));
            List<DrawingPageInfo> drawingPageInfos = new List<DrawingPageInfo>();

            // One DrawingPageInfo is created per returned page, so an empty page list yields an
            // empty result.
            var pageList = appTableCadLayout.CreatePages(paperSizeType, root);
            foreach (var page in pageList)
            {
                DrawingPageInfo info = new DrawingPageInfo(root);
                drawingPageInfos.Add(info);
                var drawingPage = info.Page;

                drawingPage.WindowScrollbarVisible = false;
                drawingPage.PaperVisible = true;
                // Paper key and scale come from the layout's PaperInfo, so every output page
                // shares the same paper.
                drawingPage.PaperKey = appTableCadLayout.PaperInfo.PaperKey;
                drawingPage.PaperScale = appTableCadLayout.PaperInfo.PaperScale;

                List<SdoLayer> layers = null;
                info.Page.Shapes.AddShapesCopy(page.Shapes, null, ref layers);

            }
            appTableCadLayout = null;

            return drawingPageInfos;
        }
    }
}
