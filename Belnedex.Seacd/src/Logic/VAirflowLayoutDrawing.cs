/*
 * Builds a one-page print list for the outdoor reference drawing. It copies a prepared page's
 * paper settings and shapes onto a fresh DrawingPageInfo created from root.
 */
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Model;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// DrawingPageInfoクラスをさらにラップする「屋外参照図」用の印刷ページオブジェクトを生成する。
    /// </summary>
    /// <remarks>
    /// 変換したオブジェクトがDrawingObjects.PrintingManagerを利用できるようにするためのもの。
    /// </remarks>
    public static class VAirflowLayoutDrawing
    {
        /// <summary>
        /// DrawingPageInfoクラスをさらにラップする「屋外参照図」用の印刷ページオブジェクトを作成する。
        /// </summary>
        /// <remarks>
        /// 作成されたインスタンスはDrawingObjectsの印刷機能で使われる。
        /// </remarks>
        /// <param name="tmpPage">コピー元のページ</param>
        /// <param name="root">ページを作成するルート</param>
        /// <returns>印刷ページオブジェクトのリスト</returns>
        public static IList<DrawingPageInfo> CreateDraiwngPageInfoList(SdoPage tmpPage, SdoRoot root)
        {
            List<DrawingPageInfo> pageInfoList = new List<DrawingPageInfo>();
            DrawingPageInfo pageInfo = new DrawingPageInfo(root);
            pageInfoList.Add(pageInfo);

            // Only the paper settings come from tmpPage. Scrollbars are hidden and the paper is
            // shown regardless of tmpPage.
            pageInfo.Page.PaperScale = tmpPage.PaperScale;
            pageInfo.Page.PaperKey = tmpPage.PaperKey;
            pageInfo.Page.PaperOriginalSize = tmpPage.PaperOriginalSize;

            // Clearing first means the result holds only tmpPage's shapes, whatever the new page
            // started with.
            pageInfo.Page.Shapes.Clear();
            pageInfo.Page.WindowScrollbarVisible = false;
            pageInfo.Page.PaperVisible = true;

            if (tmpPage.Shapes.Any())
            {
                SdoShapeList pfsSdoShapeList = new SdoShapeList(tmpPage.Shapes);
                // Shapes are placed from origin (0, 0). When tmpPage has no shapes, the copy is
                // skipped and a blank paper page is drawn.
                pageInfo.Page.CopyShapes(pfsSdoShapeList,
                    basePt: new SdoPoint(0, 0), amt: 1, isClone: false);
            }

            pageInfo.Page.Draw();

            return pageInfoList;
        }
    }
}
