/*
 * Builds and pages through print previews for three diagram kinds. Each subclass says where its
 * pages are cached in the current project's ViewCache and how they are drawn. Update rebuilds the
 * cached page list and returns to the first page, and the paging and zoom commands move or act on
 * a single index into that list. The air-conditioning view also hooks mouse events on every page
 * it creates: pressing and releasing picks a system by its label and records the release point as
 * a move target. The move command then writes that target into the project's user layout before
 * rebuilding the pages.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// CAD出力プレビューの図面（ページ送り・全体表示）の ViewModel の共通部分。ページは案件のビューキャッシュに作る。
    /// </summary>
    public abstract class CadOutputLayoutViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Zero-based index into PageInfos. Update resets it to 0, PrevPage never takes it below 0,
        /// and NextPage never takes it past Count - 1.
        /// </summary>
        private int activePageIndex;

        /// <summary>表示する図面のページ（案件のビューキャッシュの一覧）</summary>
        protected abstract IList<DrawingPageInfo> PageInfos { get; }

        /// <summary>ページを作り直します。</summary>
        protected abstract IEnumerable<DrawingPageInfo> CreatePages(Project project);

        /// <summary>図面を出力するコマンド（出力のない図面は null）</summary>
        public abstract ICommand OutputCommand { get; }

        /// <summary>ページ番号（「Page: 表示中 / 全ページ」、ページが無ければ 0 / 0）</summary>
        public string PageNumber =>
            string.Format("Page: {0} / {1}", Project.IsCurrent && PageInfos.Count > 0 ? activePageIndex + 1 : 0, Project.IsCurrent ? PageInfos.Count : 0);

        /// <summary>表示しているページ（ページが無ければ null）</summary>
        public DrawingPageInfo ActivePageInfo =>
            Project.IsCurrent && activePageIndex < PageInfos.Count ? PageInfos[activePageIndex] : null;

        /// <summary>
        /// 案件からページを作り直し、先頭のページを表示します。
        /// </summary>
        public override void Update()
        {
            // Nothing is rebuilt without an open project, because the subclasses' PageInfos read
            // Project.Current.
            if (!Project.IsCurrent)
            {
                return;
            }
            // ToList draws all new pages before the old ones are disposed, so an exception from
            // CreatePages leaves the cached pages as they were.
            var pages = CreatePages(Project.Current).ToList();
            // The old pages are disposed here because clearing the cache list drops them.
            foreach (var page in PageInfos)
            {
                page.Dispose();
            }
            PageInfos.Clear();
            foreach (var page in pages)
            {
                PageInfos.Add(page);
            }
            // Update only changes the data and starts over at the first page; callers refresh the
            // bindings themselves afterwards.
            activePageIndex = 0;
        }

        public bool ZoomAllCanExecute() => ActivePageInfo != null;

        /// <summary>
        /// Expects ZoomAllCanExecute to be true, because ActivePageInfo is null when there is no
        /// page.
        /// </summary>
        public void ZoomAllExecute()
        {
            ActivePageInfo.Page.ZoomAll();
            OnBindReset();
        }

        public bool PrevPageCanExecute() => Project.IsCurrent && activePageIndex > 0;

        /// <summary>
        /// Rechecks the CanExecute condition, so a call that arrives without it leaves the index
        /// unchanged.
        /// </summary>
        public void PrevPageExecute()
        {
            if (PrevPageCanExecute())
            {
                activePageIndex--;
                OnBindReset();
            }
        }

        /// <summary>
        /// With 3 pages the last valid index is 2, so moving forward is allowed only while the
        /// index is 0 or 1.
        /// </summary>
        public bool NextPageCanExecute() => Project.IsCurrent && activePageIndex < PageInfos.Count - 1;

        public void NextPageExecute()
        {
            if (NextPageCanExecute())
            {
                activePageIndex++;
                OnBindReset();
            }
        }
    }

    /// <summary>
    /// 空調系統図のCAD出力プレビュー。図面で系統名を選ぶとその系統を選び、「位置を移動」で
    /// 図面で最後にクリックしたブロックへその系統を動かす。
    /// </summary>
    public class AcDiagramOutputLayoutViewModel : CadOutputLayoutViewModelBase
    {
        /// <summary>移動する系統（図面で選んだ系統、選んでいなければ null）</summary>
        private System.Guid? selectedSystemUid;

        /// <summary>移動先：図面で最後にクリックしたシートの番号（1から、なければ 0）と位置</summary>
        private int targetPageIndex;
        /// <summary>
        /// World coordinates of the last left or right button release; GetMoveTarget turns them
        /// into block indexes.
        /// </summary>
        private SdoPoint targetLocation;

        /// <summary>図面でマウスを押した位置</summary>
        private SdoPoint mouseDownPoint;

        /// <summary>
        /// Reads Project.Current directly, so it must be reached only after Project.IsCurrent is
        /// checked, as the base class does.
        /// </summary>
        protected override IList<DrawingPageInfo> PageInfos => Project.Current.ViewCache.AcLayoutPageInfos;

        public override ICommand OutputCommand => ReportCommands.AcDiagramCad;

        protected override IEnumerable<DrawingPageInfo> CreatePages(Project project)
        {
            // Each drawn page gets handlers so that presses and releases on it reach this view
            // model.
            var pages = AcDiagramLayoutDrawing.DrawDiagram(project);
            foreach (var pageInfo in pages)
            {
                // The press point is kept so that the release handler can form the drag rectangle
                // from it.
                pageInfo.Page.MouseDown += (sender, e) => mouseDownPoint = e.WorldLocation;
                pageInfo.Page.MouseUp += SdoPageMouseUp;
            }
            return pages;
        }

        /// <summary>全体表示（ZoomAllExecute と同じ）</summary>
        public void ZoomAllExecuted()
        {
            ZoomAllExecute();
        }

        /// <summary>系統の選択をやめます（選択の表示と移動先も消す）。</summary>
        public void ClearSelectedSystemArea()
        {
            // Selection and target are reset even without a project, and with both reset
            // GetMoveTarget returns false.
            selectedSystemUid = null;
            targetPageIndex = 0;
            if (!Project.IsCurrent)
            {
                return;
            }
            foreach (var page in PageInfos.Select(info => info.Page))
            {
                // ToList copies the matching shapes first, because removing from ViewFrontShapes
                // while enumerating it would break the enumeration. Only SystemArea highlights are
                // removed, and the pages are not redrawn here.
                foreach (var shape in page.ViewFrontShapes.Where(item => item.Tag is AcDiagramDrawing.LayoutShapeTag tag && tag.LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.SystemArea).ToList())
                {
                    page.ViewFrontShapes.Remove(shape);
                }
            }
        }

        /// <summary>
        /// 図面のマウスを離したとき：クリックした位置を移動先とし、押してから離すまでに選んだ図形（系統名）に
        /// 系統があればその系統を選んで、その系統のブロックを表示します。
        /// </summary>
        private void SdoPageMouseUp(object sender, SdoMouseEventArgs e)
        {
            // Any other button neither selects a system nor sets a move target.
            if (e.Button != System.Windows.Forms.MouseButtons.Left && e.Button != System.Windows.Forms.MouseButtons.Right)
            {
                return;
            }
            var page = (SdoPage)sender;
            // Page numbers in the layout blocks are one-based, so the first page gives 1 and 0
            // stays free to mean no target.
            var pageInfo = PageInfos.First(info => info.Page == page);
            int pageIndex = PageInfos.IndexOf(pageInfo) + 1;
            pageInfo.SelectedShapes?.Clear();
            // The press-to-release rectangle picks shapes whose tag carries a non-empty system id.
            // The cast to Guid? makes FirstOrDefault return null rather than Guid.Empty when
            // nothing matches, and with several matches the first one wins.
            var systemUid = DrawingTools.CreateSelectedShapes(pageInfo, new SdoRectRegion(mouseDownPoint, e.WorldLocation), null,
                shape => shape.Tag is AcDiagramDrawing.LayoutShapeTag tag && tag.SystemUid != System.Guid.Empty)
                .Select(shape => (System.Guid?)((AcDiagramDrawing.LayoutShapeTag)shape.Tag).SystemUid).FirstOrDefault();
            if (systemUid != null)
            {
                // Clearing first removes any earlier highlight. It also nulls selectedSystemUid
                // and targetPageIndex, which is why both are set again after it.
                ClearSelectedSystemArea();
                selectedSystemUid = systemUid;
                var origin = GetFrameOrigin(out _, out int yDefaultCount);
                // 系統の入るブロック（シートより高い系統は、このシートに分けて置いたブロック）
                foreach (var block in Project.Current.AcContainer.LayoutBlockInfos.Where(item => item.SystemUid == systemUid && item.PageIndex == pageIndex && item.BlockYCount <= yDefaultCount))
                {
                    // A block covers rows BlockYIndex - BlockYCount + 1 through BlockYIndex. For
                    // example, BlockYIndex 2 with BlockYCount 2 spans from origin.Y + 1 block
                    // height to origin.Y + 3 block heights, and BlockXIndex 1 with BlockXCount 1
                    // spans from 1 to 2 block widths right of origin.X.
                    AcDiagramDrawing.AddSystemAreaShape(page, new SdoRectRegion(
                        origin.X + AcDiagramDrawing.blockWidth * block.BlockXIndex, origin.Y + AcDiagramDrawing.blockHeight * (block.BlockYIndex - block.BlockYCount + 1),
                        origin.X + AcDiagramDrawing.blockWidth * (block.BlockXIndex + block.BlockXCount), origin.Y + AcDiagramDrawing.blockHeight * (block.BlockYIndex + 1)), block.SystemUid);
                }
                // Redrawn so that the highlight shapes just added become visible.
                page.Draw();
            }
            // The target is recorded on every left or right release, whether or not a system was
            // hit, so picking a system and then clicking an empty block sets up a move.
            targetPageIndex = pageIndex;
            targetLocation = e.WorldLocation;
            // Makes WPF query the commands' CanExecute again, which enables or disables the move
            // command for the new target.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>シートの図面枠の左下（ブロックの原点）と、シートの横・縦のブロック数（A1：4×4、ほかは3×3）</summary>
        private static SdoPoint GetFrameOrigin(out int xMaxCount, out int yDefaultCount)
        {
            // Any paper size other than A1 uses the A2 counts and margins.
            bool isA1 = Project.Current.BuildingInfo.PaperSizeType == ModelConstants.PaperSizeTypes.A1;
            xMaxCount = isA1 ? AcDiagramDrawing.xBlockCountA1 : AcDiagramDrawing.xBlockCountA2;
            yDefaultCount = isA1 ? AcDiagramDrawing.yBlockCountA1 : AcDiagramDrawing.yBlockCountA2;
            return isA1 ? new SdoPoint(AcDiagramDrawing.outerFrameLeftMarginA1, AcDiagramDrawing.outerFrameBottomMarginA1)
                : new SdoPoint(AcDiagramDrawing.outerFrameLeftMarginA2, AcDiagramDrawing.outerFrameBottomMarginA2);
        }

        /// <summary>
        /// 選んだ系統の配置ブロック（シートより高い系統は系統全体のブロック）と、移動先のブロック（系統の左上）。
        /// 系統がシートに収まり、移動先のブロックに系統がないときだけ true。
        /// </summary>
        private bool GetMoveTarget(out AcSystemLayoutBlockInfo block, out int xIndex, out int yIndex)
        {
            var origin = GetFrameOrigin(out int xMaxCount, out int yDefaultCount);
            // Floor keeps clicks left of or below the frame origin negative, so they fail the
            // range checks instead of truncating to block 0. With a block width of 100, an offset
            // of -30 gives -1, not 0.
            xIndex = (int)System.Math.Floor((targetLocation.X - origin.X) / AcDiagramDrawing.blockWidth);
            yIndex = (int)System.Math.Floor((targetLocation.Y - origin.Y) / AcDiagramDrawing.blockHeight);
            // Of the selected system's entries, the one with the largest BlockYCount is taken to
            // place the system as a whole.
            block = Project.Current.AcContainer.LayoutBlockInfos.Where(item => item.SystemUid == selectedSystemUid).OrderByDescending(item => item.BlockYCount).FirstOrDefault();
            // Example with xMaxCount 3 and yDefaultCount 3. A block 2 wide fits at xIndex 0 or 1
            // but not at 2, since 2 + 2 > 3. A block 2 high needs yIndex 1 or 2, because its rows
            // run from yIndex - 1 to yIndex. A block 5 high is clamped to 3 rows and so needs
            // yIndex 2. The clicked block must also hold no system on the target page.
            return block != null && targetPageIndex > 0 && xIndex >= 0 && xIndex + block.BlockXCount <= xMaxCount
                && yIndex < yDefaultCount && yIndex - System.Math.Min(block.BlockYCount, yDefaultCount) + 1 >= 0
                && !AcDiagramLayoutDrawing.IsExistSystem(Project.Current, targetPageIndex, xIndex, yIndex);
        }

        /// <summary>選んだ系統の位置を動かせるか（系統を選び、空いたブロックをクリックしたとき）</summary>
        public bool MoveAcSystemLocationCanExecute() => ActivePageInfo != null && GetMoveTarget(out _, out _, out _);

        /// <summary>
        /// いまの配置を利用者の配置として残し、選んだ系統を移動中（IsMoving）として移動先のブロックに置きます。
        /// </summary>
        public void MoveAcSystemLocationExecute()
        {
            // The CanExecute checks run again here, and they also supply the block and indexes to
            // write.
            if (ActivePageInfo == null || !GetMoveTarget(out var block, out int xIndex, out int yIndex))
            {
                return;
            }
            var server = Project.Current.DoRecordServer;
            var recorder = server.BeginRecord("空調系統図: 系統の位置を移動");
            // Copies the current layout into UserLayoutBlockInfos first, so the entry looked up
            // next exists even before the user has moved anything.
            AcDiagramLayoutDrawing.SetAllUserLayoutBlockInfos(Project.Current);
            // Matching BlockYCount as well picks the same entry GetMoveTarget chose, the tallest
            // one of a split system.
            var userBlock = Project.Current.AcContainer.UserLayoutBlockInfos.First(item => item.SystemUid == block.SystemUid && item.BlockYCount == block.BlockYCount);
            userBlock.PageIndex = targetPageIndex;
            userBlock.BlockXIndex = xIndex;
            userBlock.BlockYIndex = yIndex;
            userBlock.IsMoving = true;
            server.EndRecord(recorder);
            // The selection and target are dropped so that moving stays disabled until the next
            // pick; Update then redraws every page from the changed layout.
            ClearSelectedSystemArea();
            Update();
            OnBindReset();
        }

        /// <summary>系統の位置を戻せるか（利用者が配置を変えているとき）</summary>
        public bool ResetAcSystemLocationCanExecute() => Project.IsCurrent && Project.Current.AcContainer.UserLayoutBlockInfos.Count > 0;

        /// <summary>利用者の配置を消して、既定の配置で作り直します。</summary>
        public void ResetAcSystemLocationExecute()
        {
            if (!ResetAcSystemLocationCanExecute())
            {
                return;
            }
            var server = Project.Current.DoRecordServer;
            var recorder = server.BeginRecord("空調系統図: 系統の位置をリセット");
            // Once the user layout is empty, the rebuild uses the default placement and
            // ResetAcSystemLocationCanExecute turns false.
            Project.Current.AcContainer.UserLayoutBlockInfos.Clear();
            server.EndRecord(recorder);
            ClearSelectedSystemArea();
            Update();
            OnBindReset();
        }
    }

    /// <summary>
    /// 換気系統図のCAD出力プレビュー（換気系統図を用紙の高さで分けたページ）
    /// </summary>
    public class VDiagramOutputLayoutViewModel : CadOutputLayoutViewModelBase
    {
        protected override IList<DrawingPageInfo> PageInfos => Project.Current.ViewCache.VLayoutPageInfos;

        /// <summary>換気系統図には出力のコマンドがない。</summary>
        public override ICommand OutputCommand => null;

        protected override IEnumerable<DrawingPageInfo> CreatePages(Project project)
        {
            var root = project.ViewCache.AcLayoutPageRoot;
            var diagramPage = new SdoPage(root);
            // The whole diagram is drawn on one temporary page under the cache's AcLayoutPageRoot
            // and split into preview pages; the temporary page is then disposed.
            VDiagramDrawing.DrawDiagram(diagramPage, project);
            var pages = VDiagramLayoutDrawing.CreateDraiwngPageInfoList(diagramPage, root);
            diagramPage.Dispose();
            return pages;
        }

        /// <summary>ダクト名を書き直せるか（図面があるとき）</summary>
        public bool ResetDuctNameCanExecute() => ActivePageInfo != null;

        /// <summary>ダクト名の位置を既定に戻して図面を作り直します。</summary>
        public void ResetDuctNameExecute()
        {
            // Update builds new pages from the project, replacing every page shown before.
            Update();
            OnBindReset();
        }
    }

    /// <summary>
    /// 換気エアフロー図のCAD出力プレビュー（シートごとに1ページ）
    /// </summary>
    public class VAirflowOutputLayoutViewModel : CadOutputLayoutViewModelBase
    {
        protected override IList<DrawingPageInfo> PageInfos => Project.Current.ViewCache.VAirflowLayoutPageInfos;

        public override ICommand OutputCommand => ReportCommands.VAirflowCad;

        protected override IEnumerable<DrawingPageInfo> CreatePages(Project project)
        {
            var root = project.ViewCache.AcLayoutPageRoot;
            var pages = new List<DrawingPageInfo>();
            // Each sheet is drawn on its own temporary page and split into one or more preview
            // pages, which are appended in sheet order. With no sheets the list stays empty and
            // the preview reads 0 / 0.
            foreach (var sheet in project.VAirflowContainer.Sheets)
            {
                var sheetPage = new SdoPage(root);
                VAirflowDrawing.DrawPrintingDiagram(sheetPage, project, sheet);
                pages.AddRange(VAirflowLayoutDrawing.CreateDraiwngPageInfoList(sheetPage, root));
                sheetPage.Dispose();
            }
            return pages;
        }
    }
}
