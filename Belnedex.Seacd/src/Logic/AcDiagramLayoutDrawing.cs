/*
 * Builds the air-conditioning system layout sheets. Each system in project.AcContainer.Systems is
 * first drawn on its own work page, which is not one of the sheets, and is measured in grid blocks
 * 180 wide and 120 high. It is then moved and copied onto sheets that hold 4×4 blocks on A1 paper
 * and 3×3 on any other paper type. Each placement is recorded in an AcSystemLayoutBlockInfo in
 * project.AcContainer.LayoutBlockInfos, and records in UserLayoutBlockInfos override the computed
 * positions. A system taller than one sheet is cut at floor lines into sheet-high slices, and each
 * slice gets its own record whose BlockYCount equals the sheet's row count. The sheets live in
 * project.ViewCache.AcDrawLayoutPageInfos and are addressed by the 1-based PageIndex minus one.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 系統系統図レイアウト図面構築クラス
    /// </summary>
    public static class AcDiagramLayoutDrawing
    {
        /// <summary>
        /// Upper bound for the row search in GetYBlockCount; a system taller than this many block
        /// heights gets a row count of 0.
        /// </summary>
        private const int yBlockMaxCount = 9999;

        /// <summary>
        /// 空調系統図レイアウト図作成
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static List<DrawingPageInfo> DrawDiagram(Project project)
        {
            // 描画キャッシュクリア
            project.ViewCache.AcDrawLayoutPageInfos = new List<DrawingPageInfo>();

            // 描画系統初期選択系統を取得
            var acSystem = project.AcContainer.ActiveSystem;

            // 系統毎の作業ページ描画
            DrawDiagramWork(project);

            // 初期ページ作成
            CreateInitNewPage(project);

            // 系統の位置補正
            ArrangeSystems(project);

            // シート内の枠の配置
            DrawInnerGrid(project);

            // 没使用のページを削除（ページが存在しても、系統が存在しない場合は削除）
            DeleteEmptyPage(project);

            // 描画系統初期選択系統を戻す
            project.AcContainer.ActiveSystem = acSystem;

            // The steps above must run in this order. ArrangeSystems indexes sheet 0, which
            // CreateInitNewPage made. DrawInnerGrid needs the final PageIndex values.
            // DeleteEmptyPage trims only after every system has a sheet. ActiveSystem is put back
            // because DrawDiagramWork leaves the last system active.
            return project.ViewCache.AcDrawLayoutPageInfos;
        }

        /// <summary>
        /// 空調系統図レイアウト図作成
        /// </summary>
        /// <returns></returns>
        private static void DrawDiagramWork(Project project)
        {
            // 初期A1値判定
            var isA1 = project.BuildingInfo.PaperSizeType == ModelConstants.PaperSizeTypes.A1 ? true : false;

            // 描画する系統相当階数(A1：4、A3：3)
            var yCount = isA1 ? 4 : 3;

            // 描画系統階層リストクリア
            project.AcContainer.LayoutBlockInfos.Clear();

            // 系統状態毎にシートを作成し、図面枠の範囲で系統幅、高さを算出し、ブロック情報チックに保存 
            foreach (var acSystem in project.AcContainer.Systems)
            {
                // 描画系統選択系統
                project.AcContainer.ActiveSystem = acSystem;

                // 描画ページ作成
                DrawingPageInfo pageInfo = new(project.ViewCache.AcLayoutPageRoot);

                // 系統系統描画
                AcDiagramDrawing.DrawDiagram(yCount, pageInfo.Page, project);

                // 系統レイアウトブロック情報作成
                AcSystemLayoutBlockInfo layoutBlockInfo = new();
                // The work page is not added to the sheet list; it only holds this system's
                // drawing until ArrangeSystems moves and copies the shapes onto a sheet.
                layoutBlockInfo.WorkPage = pageInfo.Page;
                // SystemUid is the key that ArrangeSystems, SetUserLayoutBlockInfos and the user
                // records use to match a block record back to its system.
                layoutBlockInfo.SystemUid = acSystem.Uid;

                // Both counts are measured on the finished work page, so they cover everything
                // AcDiagramDrawing.DrawDiagram added. PageIndex and the block indices are not set
                // here; ArrangeSystems fills them in.
                layoutBlockInfo.BlockXCount = GetXBlockCount(isA1, pageInfo.Page);
                // A row count above the sheet's row count (4 on A1, 3 otherwise) sends the system
                // down the slicing path in ArrangeSystems.
                layoutBlockInfo.BlockYCount = GetYBlockCount(isA1, pageInfo.Page, acSystem, project);

                // 系統毎のレイアウトブロック情報を取得するオブジェクトに保存             
                project.AcContainer.LayoutBlockInfos.Add(layoutBlockInfo);
            }
        }

        /// <summary>
        /// 系統相当横幅ブロック数を取得
        /// </summary>
        /// <returns></returns>
        private static int GetXBlockCount(bool isA1, SdoPage page)
        {

            // Stays 0 when the drawing is wider than the widest span tried below, and 0 is then
            // stored as BlockXCount.
            int xCount = 0;

            // Bounding rectangle of every shape on the work page.
            SdoRectRegion baseRect = page.Shapes.GetAllRangeRect();

            // Largest column span tried: 4 on A1 and 3 otherwise. The loop starts at a span of 1.
            int startIndex = isA1 ? 4 : 3;

            // 系統の相当横幅ブロック数を求める
            for (int i = 1; i <= startIndex; i++)
            {
                // ブロック横幅
                var xLength = AcDiagramDrawing.GetBlockWidth(i);
                // The smallest span that holds the drawing wins. For example, if GetBlockWidth(1)
                // is narrower than the drawing and GetBlockWidth(2) is not, the result is 2.
                if (baseRect.Width <= xLength)
                {
                    xCount = i;
                    break;
                }
            }

            return xCount;
        }

        /// <summary>
        /// 系統相当高ブロック数を取得
        /// </summary>
        /// <returns></returns>
        private static int GetYBlockCount(bool isA1, SdoPage page, AcSystem system, Project project)
        {
            // Stays 0 if no count up to yBlockMaxCount is tall enough.
            int yCount = 0;

            SdoRectRegion baseRect = page.Shapes.GetAllRangeRect();

            // Compares the system's outdoor floor with the last floor in FloorContainer; Last()
            // throws when the container has no floors. The flag is passed to GetBlockHeight with
            // each candidate count.
            var isOutdoorFloor = system.OutdoorFloorUid == project.FloorContainer.Items.Last().Uid ? true : false;

            // 系統の相当高ブロック数を求める

            for (int i = 1; i <= yBlockMaxCount; i++)
            {
                // ブロック高
                var yLength = AcDiagramDrawing.GetBlockHeight(isA1, isOutdoorFloor, i);
                // The first count whose block height holds the drawing wins, so the result is the
                // smallest number of rows. Unlike the width search it is not capped at the sheet's
                // row count, which is what lets ArrangeSystems detect tall systems.
                if (baseRect.Height <= yLength)
                {
                    yCount = i;
                    break;
                }
            }

            return yCount;
        }

        /// <summary>
        /// 系統の配置
        /// </summary>
        /// <param name="project"></param>
        private static void ArrangeSystems(Project project)
        {
            // シート仕様をモデルの仕様から取得
            var paperSizeType = project.BuildingInfo.PaperSizeType;

            // 初期A1値判定
            var isA1 = paperSizeType == ModelConstants.PaperSizeTypes.A1 ? true : false;

            // シート別の最大ブロック数を取得する(A1：4×4、A3：3×3)
            int xMaxCount = isA1 ? 4 : 3;
            // Rows per sheet. It is both the sheet height and the threshold above which a system
            // is sliced.
            int yDefaultCount = isA1 ? 4 : 3;

            // 現在のシートの残りブロック数
            int xCount = xMaxCount;
            // xCount holds the columns left in the current sheet row for the slicing path. yCount
            // is only ever set to yDefaultCount, so the cursor row derived from it is 0.
            int yCount = yDefaultCount;

            // 一つの系統の相当横幅ブロック数
            int xSystemCount = 0;

            // 一つの系統の相当高ブロック数
            int ySystemCount = 0;

            // 該当系統のシート番号
            int curPage = 1;

            // Placement cursor: the column counted from the left and the row counted from the top,
            // with 0 as the top row. BlockYIndex counts rows from the bottom, so the two convert
            // by yDefaultCount − index − 1; on A1, curYIndex 0 is BlockYIndex 3.
            int curXIndex = 0;
            int curYIndex = 0;

            // 初期詳細開始X値
            double basicX = 0;

            // Y値始点座標
            double yStartPoint = 0;

            // 図面枠の上端Y値
            double systemReSizeY = 0;

            // 図面枠の原点X値
            double xAddOutdoorFloor = 0;

            // 図面枠の原点Y値
            double yAddOutdoorFloor = 0;

            // 外部機器階層Uidを取得
            var outdoorFloorUid = project.FloorContainer.Items.Last().Uid;

            // ページの仕様により、系統描画範囲を制御
            if (isA1)
            {
                // A1 frame values: the top Y of the drawing area, then the X and Y origin of the
                // block grid. Block (x, y) starts at origin + (180x, 120y).
                systemReSizeY = 560;   // 図面枠の上端Y値
                xAddOutdoorFloor = 60.5;    // 図面枠の原点X値
                yAddOutdoorFloor = 80;    // 図面枠の原点Y値
            }
            else
            {
                // The same frame values for every paper type other than A1.
                systemReSizeY = 402;   // 図面枠の上端Y値
                xAddOutdoorFloor = 27;    // 図面枠の原点X値
                yAddOutdoorFloor = 42;    // 図面枠の原点Y値
            }

            // ユーザ配置ブロックのデータがあれば、設定する
            if (project.AcContainer.UserLayoutBlockInfos.Count != 0)
            {
                // 該当ユーザ配置ブロック情報を設定する
                SetUserLayoutBlockInfos(project);
            }

            // シート番号、詳細開始X値とY値を求める  
            DrawingPageInfo pageInfo = project.ViewCache.AcDrawLayoutPageInfos[0];

            // 系統毎に配置ブロックを求め、図面のシートに配置する
            foreach (var system in project.AcContainer.Systems)
            {
                // 系統種類呼出情報
                AcSystemLayoutBlockInfo acSystemLayoutBlockInfo = project.AcContainer.LayoutBlockInfos.FirstOrDefault(item => item.SystemUid == system.Uid);

                // 一つの系統の情報取得
                var page = acSystemLayoutBlockInfo.WorkPage;
                // Block spans come from the work-page measurement and drive the centering offsets
                // below. variationX = (180·span − maxX − minX) / 2 moves the drawing's midpoint to
                // the middle of the span. For example, span 1 with X from 10 to 150 gives (180 −
                // 160) / 2 = 10, so the drawing sits at 20..160 with its midpoint at 90.
                xSystemCount = acSystemLayoutBlockInfo.BlockXCount;
                // variationY centers the drawing the same way against 120 units per row.
                ySystemCount = acSystemLayoutBlockInfo.BlockYCount;

                // 外部の系統か判定用変き
                var isOutdoorBasedUpperLevel = system.OutdoorFloorUid == outdoorFloorUid ? 5 : 10;

                // 系統の位置調整
                // 系統のオブジェクト最小座標
                double minDrawingBaseX = page.Shapes.Min(item => item.RectRegion.X1);

                // 系統のオブジェクト最大座標
                double maxDrawingBaseX = page.Shapes.Max(item => item.RectRegion.X2);

                // 系統のオブジェクト最小座標
                double minDrawingBaseY = page.Shapes.Min(item => item.RectRegion.Y1);

                // 系統のオブジェクト最大座標
                double maxDrawingBaseY = page.Shapes.Max(item => item.RectRegion.Y2);

                // ブロック中央調整用のX初期値(X系統総数（3、または4のブロック総数）× 180 - 系統の最大相当横幅 - 系統の最大最小X差分）÷ 2)
                double variationX = (180 * xSystemCount - maxDrawingBaseX - minDrawingBaseX) / 2;

                // ブロック中央調整用のY初期値(Y系統総数（3、または4のブロック総数）× 120 - 系統の最大相当縦幅 - 系統の最大最小Y差分）) ÷ 2)
                double variationY = (120 * ySystemCount - maxDrawingBaseY - minDrawingBaseY) / 2;

                // 系統の相当高ブロック数が既定値（A1は4、A3は3）以下の系統の場合
                if (ySystemCount <= yDefaultCount)
                {
                    // 未使用ブロック情報取得
                    AcSystemLayoutBlockInfo freeBlockInfo = GetFreeBlockInfo(project, isA1, xSystemCount, ySystemCount);

                    // A free area of xSystemCount by ySystemCount blocks was found on an existing
                    // sheet; the returned record marks its top-left block.
                    if (freeBlockInfo != null)
                    {
                        curPage = freeBlockInfo.PageIndex;

                        // 該当ブロック情報のX座標取得
                        curXIndex = freeBlockInfo.BlockXIndex;

                        // 該当ブロック情報のY座標取得
                        // ブロック座標を取得する為の反転処理(1ページ目に配置された系統の転換はブロック反転が必要がないようにするのため)
                        curYIndex = yDefaultCount - freeBlockInfo.BlockYIndex - 1;
                    }
                    else
                    {
                        // 新規ページ作成
                        CreateInitNewPage(project);

                        // シート情報取得
                        pageInfo = project.ViewCache.AcDrawLayoutPageInfos[project.ViewCache.AcDrawLayoutPageInfos.Count - 1];

                        // シート情報取得
                        curPage = project.ViewCache.AcDrawLayoutPageInfos.Count;
                        // No existing sheet has room, so a sheet is appended and the system takes
                        // its top-left block.
                        curXIndex = 0;
                        curYIndex = 0;
                    }

                    // 配管描画用のレイヤ取得
                    SdoLayer baseLayer;

                    double xSystemLabel;

                    // 系統名称座標に使用するY値
                    double yLabelPoint;

                    // 系統名称座標に使用する座標点
                    SdoPoint labelPoint;

                    // 系統のオブジェクト移動
                    // 該当の系統が変更済みの場合
                    if (project.AcContainer.UserLayoutBlockInfos.Any(item => item.SystemUid == system.Uid))
                    {
                        // 該当の系統の配置ブロック情報オブジェクト
                        var acSystemLayoutBlock = project.AcContainer.UserLayoutBlockInfos.FirstOrDefault(item => item.SystemUid == system.Uid);

                        // 該当の系統が配置範囲の画面1ようかどうか
                        if (acSystemLayoutBlock.PageIndex == 0)
                        {
                            // 該当の系統の配置ブロック情報取得
                            acSystemLayoutBlockInfo.PageIndex = curPage;
                            // A user record with PageIndex 0 is treated as unplaced, so the
                            // computed position is stored instead.
                            acSystemLayoutBlockInfo.PaperSizeType = paperSizeType;
                            acSystemLayoutBlockInfo.BlockXIndex = curXIndex;
                            acSystemLayoutBlockInfo.BlockYIndex = yDefaultCount - curYIndex - 1;
                        }
                        else
                        {
                            // 該当の系統の配置ブロック情報取得
                            acSystemLayoutBlockInfo.PageIndex = acSystemLayoutBlock.PageIndex;
                            // The user's sheet and block indices override the free-area result,
                            // which is then discarded.
                            acSystemLayoutBlockInfo.PaperSizeType = paperSizeType;
                            acSystemLayoutBlockInfo.BlockXIndex = acSystemLayoutBlock.BlockXIndex;
                            acSystemLayoutBlockInfo.BlockYIndex = acSystemLayoutBlock.BlockYIndex;
                            // Converts the user's bottom-based BlockYIndex back to the top-based
                            // cursor row that the Y position below uses.
                            curYIndex = yDefaultCount - acSystemLayoutBlockInfo.BlockYIndex - 1;
                        }
                    }
                    else
                    {
                        // 該当の系統の配置ブロック情報取得
                        acSystemLayoutBlockInfo.PageIndex = curPage;
                        // With no user record for this system, the computed position is stored,
                        // converting the top-based cursor row to a bottom-based BlockYIndex.
                        acSystemLayoutBlockInfo.PaperSizeType = paperSizeType;
                        acSystemLayoutBlockInfo.BlockXIndex = curXIndex;
                        acSystemLayoutBlockInfo.BlockYIndex = yDefaultCount - curYIndex - 1;
                    }

                    // X値位置
                    basicX = xAddOutdoorFloor + 180 * acSystemLayoutBlockInfo.BlockXIndex + variationX;

                    // 一つの系統の相当高ブロック数が 1 以外の場合(系統名を相当高ブロック数と関係なく同じ場所に出力する為、系統のブロック数が 1 の場合も改変する)
                    if (ySystemCount > 1)
                    {
                        // 系統が1ページの場合
                        if (curYIndex == 0)
                        {
                            // 未使用ブロックの部分配管のTmax取得
                            var freeDrawingMaxY = page.Shapes.Max(item => item.RectRegion.Y2);

                            // Y値位置
                            yStartPoint = systemReSizeY - freeDrawingMaxY - variationY;
                        }
                        else
                        {
                            // curCount is the BlockYIndex of the lowest row the system covers. For
                            // example, on A1 with two rows and curYIndex 1, 4 − 2 − 1 = 1, so the
                            // drawing's bottom sits on row 1 and its top reaches row 2.
                            int curCount = yDefaultCount - ySystemCount - curYIndex;

                            // Y値位置
                            yStartPoint = yAddOutdoorFloor + 120 * curCount + variationY;
                        }
                    }
                    else
                    {
                        // Y値位置
                        yStartPoint = yAddOutdoorFloor + 120 * acSystemLayoutBlockInfo.BlockYIndex + variationY;
                    }

                    // For a multi-row system in the top row, yStartPoint puts the drawing's top
                    // edge at systemReSizeY − variationY. Otherwise the drawing's bottom goes to
                    // the base of its lowest row plus variationY. basicX = origin X +
                    // 180·BlockXIndex + variationX. MoveOffset shifts every work-page shape by
                    // this pair.
                    page.Shapes.MoveOffset(basicX, yStartPoint);

                    // 指定レイヤの取得
                    baseLayer = page.Layers.ItemOfText("ME-TIT");

                    // 配管名称座標用のX値取得
                    xSystemLabel = xAddOutdoorFloor + 180 * (acSystemLayoutBlockInfo.BlockXIndex + 1) + 180 * (acSystemLayoutBlockInfo.BlockXCount - 1) - 10;

                    // 配管名称座標用のY値取得
                    yLabelPoint = yAddOutdoorFloor + 120 * (acSystemLayoutBlockInfo.BlockYIndex + 1) - 5;

                    // 系統名称描画座標設定
                    labelPoint = new(xSystemLabel, yLabelPoint);

                    // The name goes on the ME-TIT layer, 10 left of the right edge of the column
                    // span and 5 below the top of the BlockYIndex row. For example, on A1 with
                    // BlockXIndex 1 and BlockXCount 2: 60.5 + 360 + 180 − 10 = 590.5.
                    AcDiagramDrawing.AddSystemNameShape(page, baseLayer, labelPoint, system);

                    // 配置先のシートが不足している場合、新規シートを作る
                    if (project.ViewCache.AcDrawLayoutPageInfos.Count < acSystemLayoutBlockInfo.PageIndex)
                    {
                        // A user record can point past the existing sheets, so blank sheets are
                        // appended until PageIndex − 1 is a valid index. For example, 1 sheet and
                        // PageIndex 3 appends 2.
                        for (int i = 0, max = acSystemLayoutBlockInfo.PageIndex - project.ViewCache.AcDrawLayoutPageInfos.Count; i < max; i++)
                        {
                            CreateInitNewPage(project);
                        }

                    }

                    // シート情報取得
                    pageInfo = project.ViewCache.AcDrawLayoutPageInfos[acSystemLayoutBlockInfo.PageIndex - 1];
                    // Kept for the next system, whose placement can fall back to curPage.
                    curPage = acSystemLayoutBlockInfo.PageIndex;

                    // 図面のシートにコピペ
                    List<SdoLayer> copiedLayers = null;
                    // Copies the moved work-page shapes, the name included, onto the target sheet;
                    // the work page itself stays referenced by the block record.
                    pageInfo.Page.Shapes.AddShapesCopy(page.Shapes, null, ref copiedLayers);
                }
                else
                {
                    // The tall system's own record is the one with BlockYCount above the row
                    // count. Slice records written by earlier runs have BlockYCount equal to it,
                    // and that is how the two kinds are told apart among records sharing one
                    // SystemUid.
                    AcSystemLayoutBlockInfo userBlockInfo = project.AcContainer.UserLayoutBlockInfos.FirstOrDefault(item => item.SystemUid == system.Uid && item.BlockYCount > yDefaultCount);

                    // 系統に空いているスペースの有無の確認
                    var freeBlockInfos = project.AcContainer.UserLayoutBlockInfos.Where(item => item.SystemUid == system.Uid && !(item.BlockYCount > yDefaultCount));
                    // freeBlockInfos is a deferred query over UserLayoutBlockInfos and is
                    // re-evaluated each time it is used below. When user records exist but none is
                    // this system's tall record, a position is taken from its first slice record.
                    if (project.AcContainer.UserLayoutBlockInfos.Count > 0 && userBlockInfo == null)
                    {
                        AcSystemLayoutBlockInfo freeBlockInfo = freeBlockInfos.First();
                        // Only the sheet and block indices are carried over; the counts are left
                        // at their defaults.
                        userBlockInfo = new()
                        {
                            PageIndex = freeBlockInfo.PageIndex,
                            BlockXIndex = freeBlockInfo.BlockXIndex,
                            BlockYIndex = freeBlockInfo.BlockYIndex,
                        };
                    }

                    // 未使用ブロックの確認
                    var freeBlockInfo2 = GetFreeBlockInfo(project, isA1, xSystemCount, yDefaultCount, ySystemCount);
                    // The search asks for a sheet-high area of xSystemCount columns, with the
                    // system's full row count, so the columns and sheets that follow the area must
                    // have room for the remaining slices.
                    if (freeBlockInfo2 != null)
                    {
                        // Takes the found area's column and its top-based row. xCount becomes the
                        // columns left on the sheet from that column; on A1, column 1 leaves 3.
                        curXIndex = freeBlockInfo2.BlockXIndex;                         // 該当ブロック情報のX座標保存
                        curYIndex = yDefaultCount - freeBlockInfo2.BlockYIndex - 1;    // 同上のY座標保存

                        // 現在のシートのブロック情報設定(シートの中央になるようにするため、原理的には、相当横幅ブロック数の残りのブロック数を求める」)
                        xCount = xMaxCount - curXIndex;
                        yCount = yDefaultCount;
                        curPage = freeBlockInfo2.PageIndex;
                        // pageInfo is the sheet that receives the first slice.
                        pageInfo = project.ViewCache.AcDrawLayoutPageInfos[freeBlockInfo2.PageIndex - 1];
                    }
                    else if (userBlockInfo == null || (userBlockInfo != null && userBlockInfo.PageIndex == 0))
                    {
                        // With no free area and no placed user record to fall back on, a new sheet
                        // is started at its top-left block.
                        CreateInitNewPage(project);

                        // シート情報取得
                        pageInfo = project.ViewCache.AcDrawLayoutPageInfos[project.ViewCache.AcDrawLayoutPageInfos.Count - 1];
                        curPage = project.ViewCache.AcDrawLayoutPageInfos.Count;
                        curXIndex = 0;
                        curYIndex = 0;
                        xCount = xMaxCount;
                        yCount = yDefaultCount;
                    }

                    // When isMoved is set, every slice goes side by side on the user's sheet
                    // starting at the user's column, instead of following the running cursor that
                    // wraps to new sheets.
                    bool isMoved = false;
                    if (userBlockInfo != null)
                    {
                        // Set when any of this system's user records is flagged IsMoving, or when
                        // all of its slice records lie on one sheet.
                        if (project.AcContainer.UserLayoutBlockInfos.Any(item => item.SystemUid == system.Uid && item.IsMoving))
                        {
                            isMoved = true;
                        }
                        else if (freeBlockInfos.GroupBy(item => item.PageIndex).Count() == 1)
                        {
                            isMoved = true;
                        }

                        // An unplaced user record (PageIndex 0) falls back to the computed
                        // position and cancels isMoved.
                        if (userBlockInfo.PageIndex == 0)
                        {
                            // 該当の系統の配置ブロック情報取得
                            acSystemLayoutBlockInfo.PageIndex = curPage;
                            acSystemLayoutBlockInfo.PaperSizeType = paperSizeType;
                            acSystemLayoutBlockInfo.BlockXIndex = curXIndex;
                            acSystemLayoutBlockInfo.BlockYIndex = yDefaultCount - curYIndex - 1;
                            isMoved = false;
                        }
                        else
                        {
                            // 該当の系統の配置ブロック情報取得
                            acSystemLayoutBlockInfo.PageIndex = userBlockInfo.PageIndex;
                            // A placed user record supplies the first slice's sheet and block.
                            // Missing sheets are appended the same way as in the short-system
                            // path.
                            acSystemLayoutBlockInfo.PaperSizeType = paperSizeType;
                            acSystemLayoutBlockInfo.BlockXIndex = userBlockInfo.BlockXIndex;
                            acSystemLayoutBlockInfo.BlockYIndex = userBlockInfo.BlockYIndex;

                            if (project.ViewCache.AcDrawLayoutPageInfos.Count < acSystemLayoutBlockInfo.PageIndex)
                            {
                                for (int i = 0, max = acSystemLayoutBlockInfo.PageIndex - project.ViewCache.AcDrawLayoutPageInfos.Count; i < max; i++)
                                {
                                    CreateInitNewPage(project);
                                }
                            }

                            // シート情報取得
                            pageInfo = project.ViewCache.AcDrawLayoutPageInfos[acSystemLayoutBlockInfo.PageIndex - 1];
                            curPage = acSystemLayoutBlockInfo.PageIndex;

                            // The cursor starts at the user's block. xCount is the whole row width
                            // when slices follow isMoved, and otherwise the columns left from the
                            // user's column.
                            curXIndex = userBlockInfo.BlockXIndex;
                            curYIndex = yDefaultCount - userBlockInfo.BlockYIndex - 1;

                            xCount = isMoved ? xMaxCount : xMaxCount - curXIndex;
                            yCount = yDefaultCount;
                        }
                    }
                    else if (freeBlockInfo2 != null)
                    {
                        // 該当の系統の配置ブロック情報取得
                        acSystemLayoutBlockInfo.PageIndex = freeBlockInfo2.PageIndex;
                        // With no user record but a free area, the tall record takes the free
                        // area's position.
                        acSystemLayoutBlockInfo.PaperSizeType = paperSizeType;
                        acSystemLayoutBlockInfo.BlockXIndex = freeBlockInfo2.BlockXIndex;
                        acSystemLayoutBlockInfo.BlockYIndex = freeBlockInfo2.BlockYIndex;
                    }
                    else
                    {
                        // 該当の系統の配置ブロック情報取得
                        acSystemLayoutBlockInfo.PageIndex = curPage;
                        // With neither, the tall record takes the top-left block of the new sheet
                        // chosen above.
                        acSystemLayoutBlockInfo.PaperSizeType = paperSizeType;
                        acSystemLayoutBlockInfo.BlockXIndex = curXIndex;
                        acSystemLayoutBlockInfo.BlockYIndex = yDefaultCount - curYIndex - 1;
                    }

                    // 分割するシート数
                    int drawingPage = ySystemCount / yDefaultCount;
                    // drawingPage is ySystemCount / yDefaultCount rounded down; 9 rows on A1 gives
                    // 2. addedDrawingPage counts the slices emitted so far and selects each
                    // slice's margins and sheet below.
                    int addedDrawingPage = 0;

                    // シート番号、詳細開始X値とY値の初期値を求める  
                    double paperWorldHeight = acSystemLayoutBlockInfo.WorkPage.PaperWorldSize.Height;
                    // Step by which a slice's lower bound is pushed down while the sheet still has
                    // room; see the widening loop.
                    double resizeBasicPoint = 40;

                    // Slice bounds are distances measured down from the top of the work page's
                    // paper (paperWorldHeight − Y). A shape belongs to a slice only when the
                    // distances of both its Y1 and Y2 fall in [startPosition, endPosition).
                    // prevEndPosition carries one slice's end over to the next slice's start.
                    double startPosition = 0;
                    double endPosition = 0;
                    double prevEndPosition = 0;
                    // Lower and upper Y of the outdoor vertical pipe that is redrawn inside a
                    // slice; both are worked out per slice.
                    double outdoorPLV1_Yex = 0;
                    double outdoorPLV2_Count = 0;
                    // Per-slice flags: isSetOutdoorPLV2 when a unit lies wholly above the slice,
                    // and isResetOutdoorPLV2 when one lies wholly below it.
                    var isSetOutdoorPLV2 = false;
                    var isResetOutdoorPLV2 = false;
                    // Shapes tagged FloorLine; slice cuts are snapped to them.
                    var zoneShapes = page.Shapes.Where(item => item.Tag != null && item.Tag is AcDiagramDrawing.LayoutShapeTag && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.FloorLine);
                    // Shapes tagged Zone, used for the cut only when no floor line lies in range.
                    IEnumerable<SdoShape> zoneShapesList = page.Shapes.Where(item => item.Tag != null && item.Tag is AcDiagramDrawing.LayoutShapeTag && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.Zone);
                    // The first shape tagged PipeLineOutdoorV, or null. When present, it is
                    // redrawn piece by piece in each slice.
                    SdoShape pipeLineOutdoorV_Max = page.Shapes.FirstOrDefault(item => item.Tag != null && item.Tag is AcDiagramDrawing.LayoutShapeTag && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.PipeLineOutdoorV);


                    // One pass per sheet-high slice. On A1 with 9 rows the loop runs replaceIndex
                    // 0, 4 and 8: two full slices, then a last slice with whatever remains. With 7
                    // rows it runs only 0 and 4.
                    for (int replaceIndex = 0; replaceIndex <= ySystemCount; replaceIndex += yDefaultCount)
                    {
                        IEnumerable<SdoShape> replaceShapes = null;

                        // On the last pass the slice runs from the previous cut to 1.5 past the
                        // lowest shape (paperWorldHeight − min Y1 + 1.5), so every remaining shape
                        // is taken.
                        if ((replaceIndex + yDefaultCount) > ySystemCount)
                        {
                            // 最小Y値取得
                            var minDrawingBaseY1 = page.Shapes.Min(item => item.RectRegion.Y1);


                            // 始点位置（前回の最大Y値）
                            startPosition = prevEndPosition;
                            // 終点位置（シート最大Y値）
                            endPosition = paperWorldHeight - minDrawingBaseY1 + 1.5;

                            replaceShapes = page.Shapes.Where(item => paperWorldHeight - item.RectRegion.Y1 >= startPosition && paperWorldHeight - item.RectRegion.Y2 >= startPosition &&
                                                                               paperWorldHeight - item.RectRegion.Y1 < endPosition && paperWorldHeight - item.RectRegion.Y2 < endPosition);
                            // Slicing ends when the remaining range holds no shape.
                            if (!replaceShapes.Any()) break;
                        }
                        else
                        {
                            // Bottom margin: 5 for slices after the first and for a first slice
                            // whose outdoor floor is the last floor, 10 otherwise. The usable
                            // slice height is 120·rows − (25 + margin); on A1 with margin 10 that
                            // is 480 − 35 = 445.
                            double buttomOffset = 10;
                            if (addedDrawingPage == 0)
                            {
                                if (system.OutdoorFloorUid == outdoorFloorUid)
                                {
                                    buttomOffset = 5;
                                }
                            }
                            else
                            {
                                buttomOffset = 5;
                            }

                            // ブロック毎の相当縦幅
                            double blockHeight = 120 * yDefaultCount - (5 + buttomOffset + 5 + 5 + 10);

                            // 検索始点
                            startPosition = prevEndPosition;
                            // 検索終点
                            endPosition = startPosition + blockHeight + 1.5;

                            // 範囲内の床ラインリスト作成
                            IEnumerable<SdoShape> moveShapes = zoneShapes.Where(item => paperWorldHeight - item.RectRegion.Y1 >= startPosition && paperWorldHeight - item.RectRegion.Y2 >= startPosition &&
                                                                               paperWorldHeight - item.RectRegion.Y1 < endPosition && paperWorldHeight - item.RectRegion.Y2 < endPosition);

                            // ブロックの縦幅超えた場所に配置する概要床ライン
                            double furthestFloorLineMaxY = 0;

                            // 以下はシートの上端からブロックの縦幅以下の距離にある概要床ラインを取得するための計算
                            if (moveShapes.Any())
                            {
                                // 床ラインリストの最小Y値
                                furthestFloorLineMaxY = moveShapes.Min(item => item.RectRegion.Y1);

                                // 換気室外機床ラインを見つけるための動的範囲設定
                                endPosition = paperWorldHeight - furthestFloorLineMaxY + 1.5;
                            }
                            else
                            {
                                // ゾーンリストの最小Y値
                                var nextMinY = zoneShapesList.Where(item => paperWorldHeight - item.RectRegion.Y1 >= startPosition && paperWorldHeight - item.RectRegion.Y2 >= startPosition &&
                                                                               paperWorldHeight - item.RectRegion.Y1 < endPosition && paperWorldHeight - item.RectRegion.Y2 < endPosition);
                                // In either branch, endPosition moves to 1.5 past the lowest floor
                                // line, or Zone shape, lying wholly in the first range. The cut
                                // therefore falls on a floor boundary instead of at a fixed
                                // height.
                                furthestFloorLineMaxY = nextMinY.Min(item => item.RectRegion.Y1);

                                // 換気室外機床ラインを見つけるための動的範囲設定
                                endPosition = paperWorldHeight - furthestFloorLineMaxY + 1.5;
                            }

                            // 検索終点次始点切り換え                           
                            startPosition = prevEndPosition;
                            // The cut just chosen becomes the next slice's start.
                            prevEndPosition = endPosition;

                            // 移動対象配管リスト作成
                            replaceShapes = page.Shapes.Where(item => paperWorldHeight - item.RectRegion.Y1 >= startPosition && paperWorldHeight - item.RectRegion.Y2 >= startPosition &&
                                                                               paperWorldHeight - item.RectRegion.Y1 < endPosition && paperWorldHeight - item.RectRegion.Y2 < endPosition);
                            // For the first slice of a system whose outdoor floor is not the last
                            // floor, a FloorName shape above the paper top has a negative distance
                            // and never passes the range test. It is added to the slice
                            // explicitly, and ForRemove keeps it for the widening loop.
                            List<SdoShape> ForRemove = null;
                            if (addedDrawingPage == 0 && system.OutdoorFloorUid != outdoorFloorUid)
                            {
                                SdoShape bascFloor = page.Shapes.FirstOrDefault(item => item.Tag != null && item.Tag is AcDiagramDrawing.LayoutShapeTag && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.FloorName && (paperWorldHeight - item.RectRegion.Y2) < 0);

                                if (bascFloor != null && !replaceShapes.Contains(bascFloor))
                                {
                                    ForRemove = new List<SdoShape>();
                                    ForRemove.Add(bascFloor);
                                    replaceShapes = replaceShapes.Concat(ForRemove);
                                }
                            }

                            // 最大Y値取得
                            var drawingBaseMaxY = replaceShapes.Max(item => item.RectRegion.Y2);
                            // 最小Y値取得
                            var drawingBaseMinY = replaceShapes.Min(item => item.RectRegion.Y1);

                            // シートの余白確認
                            double buttomDistance = 120 * yDefaultCount - (drawingBaseMaxY - drawingBaseMinY) - buttomOffset - 5;

                            // If the slice leaves at least 40 units free in the sheet height
                            // (120·rows minus its extent, margin and 5), its lower bound is pushed
                            // down in 40-unit steps so that more fits on this sheet.
                            if (buttomDistance >= resizeBasicPoint)
                            {
                                var tmpEndPosition = endPosition + resizeBasicPoint;
                                var curPrevEndPosition = tmpEndPosition;
                                IEnumerable<SdoShape> prevreplaceShapes = null;
                                // At most 12 steps on A1 (480 / 40) and 9 otherwise (360 / 40).
                                int iLoopMax = (int)((120 * yDefaultCount) / resizeBasicPoint);
                                for (int i = 0; i < iLoopMax; i++)
                                {
                                    var innerReplaceShapes = page.Shapes.Where(item => paperWorldHeight - item.RectRegion.Y1 >= startPosition && paperWorldHeight - item.RectRegion.Y2 >= startPosition &&
                                                                                       paperWorldHeight - item.RectRegion.Y1 < tmpEndPosition && paperWorldHeight - item.RectRegion.Y2 < tmpEndPosition);

                                    // The out-of-paper FloorName shape is re-added to every
                                    // candidate, as it was for the base slice.
                                    if (addedDrawingPage == 0 && system.OutdoorFloorUid != outdoorFloorUid)
                                    {
                                        if (ForRemove != null && ForRemove.Count != 0 && !innerReplaceShapes.Contains(ForRemove[0]))
                                        {
                                            innerReplaceShapes = innerReplaceShapes.Concat(ForRemove);
                                        }
                                    }
                                    // 最大Y値取得
                                    var innerDrawingBaseMaxY = innerReplaceShapes.Max(item => item.RectRegion.Y2);
                                    // 最小Y値取得
                                    var innerDrawingBaseMinY = innerReplaceShapes.Min(item => item.RectRegion.Y1);

                                    // シートの余白確認
                                    buttomDistance = 120 * yDefaultCount - (innerDrawingBaseMaxY - innerDrawingBaseMinY) - buttomOffset;

                                    if (addedDrawingPage > 0)
                                    {
                                        buttomDistance -= 12;   // 候補範囲が重なっている為12ほどを減らす
                                    }
                                    // A candidate is kept while it leaves at least 10 units free
                                    // and spans no more than one sheet height. The first candidate
                                    // that fails either test ends the loop, and the last kept
                                    // candidate replaces the slice, with prevEndPosition moved to
                                    // its bound.
                                    if (buttomDistance >= 10)
                                    {
                                        var isPage = tmpEndPosition - startPosition;
                                        if (isPage > 120 * yDefaultCount)
                                        {
                                            // If the very first candidate fails, the slice from
                                            // before the loop stays as it was.
                                            if (prevreplaceShapes == null) break;

                                            prevEndPosition = curPrevEndPosition;
                                            replaceShapes = prevreplaceShapes;
                                            break;
                                        }

                                        // ToList snapshots the candidate, because
                                        // innerReplaceShapes is a deferred query reading
                                        // tmpEndPosition, which grows just below.
                                        prevreplaceShapes = innerReplaceShapes.ToList();
                                        //検索範囲の拡張
                                        curPrevEndPosition = tmpEndPosition;
                                        tmpEndPosition += resizeBasicPoint;
                                    }
                                    else
                                    {
                                        if (prevreplaceShapes == null) break;

                                        prevEndPosition = curPrevEndPosition;
                                        replaceShapes = prevreplaceShapes;
                                        break;
                                    }
                                }
                            }
                        }

                        // Decides per slice whether the outdoor vertical pipe is redrawn inside
                        // it. It is a separate variable from isResetOutdoorPLV2 above, whose name
                        // differs only in case.
                        bool IsResetOutdoorPLV2 = false;
                        if (pipeLineOutdoorV_Max != null)
                        {
                            bool hasIndoorUnit = replaceShapes.Any(item => item.Tag != null && item.Tag is AcDiagramDrawing.LayoutShapeTag && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.IndoorUnit);
                            bool hasOutdoorUnit = replaceShapes.Any(item => item.Tag != null && item.Tag is AcDiagramDrawing.LayoutShapeTag && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.OutdoorUnit);
                            // Top of the slice in work-page Y.
                            var floorMaxY = replaceShapes.Max(item => item.RectRegion.Y2);

                            // True when any IndoorUnit or OutdoorUnit shape on the work page lies
                            // wholly above the slice's top.
                            bool isOutsideAndMax = page.Shapes.Any(item => item.Tag != null && item.Tag is AcDiagramDrawing.LayoutShapeTag && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.IndoorUnit && item.RectRegion.Y1 > floorMaxY && item.RectRegion.Y2 > floorMaxY) ||
                                               page.Shapes.Any(item => item.Tag != null && item.Tag is AcDiagramDrawing.LayoutShapeTag && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.OutdoorUnit && item.RectRegion.Y1 > floorMaxY && item.RectRegion.Y2 > floorMaxY);

                            if (isOutsideAndMax)
                            {
                                isSetOutdoorPLV2 = true;
                            }
                            else
                            {
                                isSetOutdoorPLV2 = false;
                            }

                            var floorMinY = replaceShapes.Min(item => item.RectRegion.Y1);

                            // The same test against shapes lying wholly below the slice's bottom.
                            bool isOutsideAndMin = page.Shapes.Any(item => item.Tag != null && item.Tag is AcDiagramDrawing.LayoutShapeTag && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.IndoorUnit && item.RectRegion.Y1 < floorMinY && item.RectRegion.Y2 < floorMinY) ||
                                                          page.Shapes.Any(item => item.Tag != null && item.Tag is AcDiagramDrawing.LayoutShapeTag && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.OutdoorUnit && item.RectRegion.Y1 < floorMinY && item.RectRegion.Y2 < floorMinY);

                            if (isOutsideAndMin)
                            {
                                // With a unit below, the redrawn pipe ends 5 below the slice
                                // bottom; otherwise it ends at the original pipe's Y1.
                                outdoorPLV1_Yex = floorMinY - 5;
                                isResetOutdoorPLV2 = true;
                            }
                            else
                            {
                                outdoorPLV1_Yex = pipeLineOutdoorV_Max.RectRegion.Y1;
                                isResetOutdoorPLV2 = false;
                            }

                            if ((addedDrawingPage > 0) && isSetOutdoorPLV2)
                            {
                                // On a later slice with a unit above, the pipe starts 5 above the
                                // slice top; otherwise it starts at the original pipe's Y2.
                                outdoorPLV2_Count = replaceShapes.Max(item => item.RectRegion.Y2) + 5;
                            }
                            else
                            {
                                outdoorPLV2_Count = pipeLineOutdoorV_Max.RectRegion.Y2;
                            }

                            // The four-part test reduces to two cases: the slice holds a unit, or
                            // units lie both above and below it. The last two parts are already
                            // covered by the first.
                            if ((hasIndoorUnit || hasOutdoorUnit) || (isSetOutdoorPLV2 && isResetOutdoorPLV2) ||
                                (isSetOutdoorPLV2 && (hasIndoorUnit || hasOutdoorUnit)) || ((hasIndoorUnit || hasOutdoorUnit) && isResetOutdoorPLV2))
                            {
                                IsResetOutdoorPLV2 = true;
                            }
                        }

                        var layoutBlockInfo2 = new AcSystemLayoutBlockInfo();
                        // Each slice gets a fresh page that is not added to the sheet list, so the
                        // slice can be moved apart from the full drawing.
                        layoutBlockInfo2.WorkPage = CreateNewPage(project).Page;

                        var page2 = layoutBlockInfo2.WorkPage;
                        // Layers are created before the copy so that layersWork.AP_R and ME_TIT
                        // are available for the redrawn pipe and the labels.
                        Layers layersWork = LayerManager.CreateLayers(page2);

                        List<SdoLayer> copiedLayers = null;
                        // Cleared before the copy so the page holds only this slice.
                        page2.Shapes.Clear();

                        // 図面のシートにコピペ
                        page2.Shapes.AddShapesCopy(replaceShapes, null, ref copiedLayers);

                        // 室外機縦配管が存在し、再描画が必要な場合
                        if (pipeLineOutdoorV_Max != null && IsResetOutdoorPLV2)
                        {
                            // Replacement pipe from outdoorPLV2_Count to outdoorPLV1_Yex at the
                            // original pipe's X, on the AP_R layer.
                            SdoLineShape pipeLineOutdoorV = page2.Shapes.AddLine(pipeLineOutdoorV_Max.RectRegion.X1, outdoorPLV2_Count,
                                                                                 pipeLineOutdoorV_Max.RectRegion.X2, outdoorPLV1_Yex,
                                                                                 layersWork.AP_R.Key);
                            pipeLineOutdoorV.Refresh();

                            SdoPoint label2 = new();

                            // 床都配管ラインラベリング設置
                            if (isResetOutdoorPLV2)
                            {
                                //最小Y値
                                var floorMinY = replaceShapes.Min(item => item.RectRegion.Y1);

                                // Below a slice that cuts the pipe, a division arc goes 2.5 left
                                // of the pipe at floorMinY − 9.4. The system name follows at the
                                // pipe's X, 1.5 higher at floorMinY − 7.9.
                                label2.X = pipeLineOutdoorV_Max.RectRegion.X1 - 2.5;
                                label2.Y = floorMinY - 9.4;

                                AcDiagramDrawing.AddDivArc(page2, layersWork, label2);

                                label2.X = pipeLineOutdoorV_Max.RectRegion.X1;
                                label2.Y += 1.5;

                                AcDiagramDrawing.AddSystemNameShape(page2, layersWork.ME_TIT, label2, system, true);
                            }


                            if ((addedDrawingPage > 0) && isSetOutdoorPLV2)
                            {
                                //最大Y値
                                var floorMaxY = replaceShapes.Max(item => item.RectRegion.Y2);

                                // On a continued slice with units above, the arc goes at floorMaxY
                                // + 0.6 and the name 7 higher, at floorMaxY + 7.6.
                                label2.X = pipeLineOutdoorV_Max.RectRegion.X1 - 2.5;
                                label2.Y = floorMaxY + 0.6;

                                AcDiagramDrawing.AddDivArc(page2, layersWork, label2);

                                label2.X = pipeLineOutdoorV_Max.RectRegion.X1;
                                label2.Y += 7;

                                AcDiagramDrawing.AddSystemNameShape(page2, layersWork.ME_TIT, label2, system, true);
                            }
                        }


                        // Sheet and bottom-based row for this slice's record, chosen next.
                        int page3 = -1;
                        int blockYIndex = -1;
                        if (isMoved && userBlockInfo != null)
                        {
                            // With isMoved, every slice stays on the user's sheet and row.
                            page3 = userBlockInfo.PageIndex;
                            blockYIndex = userBlockInfo.BlockYIndex;
                        }
                        else
                        {
                            if (userBlockInfo != null)
                            {
                                // When earlier slice records span more than one sheet, slice n
                                // goes to the sheet of the n-th such record and pageInfo switches
                                // to that sheet. ElementAt follows the order of
                                // UserLayoutBlockInfos.
                                if (freeBlockInfos.GroupBy(item => item.PageIndex).Count() > 1)
                                {
                                    page3 = freeBlockInfos.ElementAt(addedDrawingPage).PageIndex;
                                    pageInfo = project.ViewCache.AcDrawLayoutPageInfos[page3 - 1];
                                }
                                else
                                {
                                    page3 = curPage;
                                }
                            }
                            else
                            {
                                page3 = curPage;
                            }

                            // Row converted from the top-based cursor. After each slice the cursor
                            // row is reset to 0, the top row.
                            blockYIndex = yDefaultCount - curYIndex - 1;
                        }

                        layoutBlockInfo2.SystemUid = system.Uid;
                        layoutBlockInfo2.PageIndex = page3;
                        layoutBlockInfo2.PaperSizeType = paperSizeType;
                        layoutBlockInfo2.BlockXIndex = curXIndex;
                        layoutBlockInfo2.BlockYIndex = blockYIndex;
                        layoutBlockInfo2.BlockXCount = acSystemLayoutBlockInfo.BlockXCount;
                        // BlockYCount equal to the row count marks this as a slice record.
                        // IsExistSystem counts it as occupying blocks, while it skips the tall
                        // record. User copies of it are told apart from the tall record by the
                        // test at the start of this branch.
                        layoutBlockInfo2.BlockYCount = yDefaultCount;
                        // Added during the walk over Systems, so GetFreeBlockInfo sees these
                        // blocks as taken when it places later systems.
                        project.AcContainer.LayoutBlockInfos.Add(layoutBlockInfo2);

                        // X値位置
                        basicX = xAddOutdoorFloor + 180 * layoutBlockInfo2.BlockXIndex + variationX;

                        // 未使用ブロックの部分配管のTmax取得
                        var baseDrawingMaxY = page2.Shapes.Max(item => item.RectRegion.Y2);

                        // Y値位置
                        yStartPoint = systemReSizeY - baseDrawingMaxY - isOutdoorBasedUpperLevel;

                        // The slice top lands at systemReSizeY less 5 when the system's outdoor
                        // floor is the last floor, or less 10 otherwise. With isMoved it is
                        // lowered by 120 per row above the user's row; on A1 with BlockYIndex 2
                        // that is one row, 120.
                        if (isMoved && userBlockInfo != null)
                        {
                            yStartPoint -= (yDefaultCount - blockYIndex - 1) * 120;
                        }

                        // basicX uses the slice's own column plus the variationX computed for the
                        // whole system.
                        page2.Shapes.MoveOffset(basicX, yStartPoint);

                        // 系統名称を描画する場合
                        if (xCount - xSystemCount <= 0 || xCount - xSystemCount < xSystemCount || drawingPage <= addedDrawingPage + 1)
                        {
                            // The name is drawn when fewer than xSystemCount columns will remain
                            // after this slice, or when addedDrawingPage + 1 reaches drawingPage.
                            // For example, on A1 with 9 rows and one column, drawingPage is 2, so
                            // slices 2 and 3 qualify. Any name of this system already on the
                            // target sheet is removed first.
                            var labelSystemNameShape = pageInfo.Page.Shapes.FirstOrDefault(item => item.Tag != null && item.Tag is AcDiagramDrawing.LayoutShapeTag && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).LayoutShapeType == AcDiagramDrawing.LayoutShapeTypes.SystemName && ((AcDiagramDrawing.LayoutShapeTag)item.Tag).SystemUid == system.Uid);

                            if (labelSystemNameShape != null)
                            {
                                pageInfo.Page.Shapes.Remove(labelSystemNameShape);
                            }

                            // 配管名称座標用のX値取得
                            var xSystemLabel2 = xAddOutdoorFloor + 180 * (layoutBlockInfo2.BlockXIndex + 1) + 180 * (acSystemLayoutBlockInfo.BlockXCount - 1) - 10;

                            // 配管名称座標用のY値取得
                            var yLabelPoint2 = yAddOutdoorFloor + 120 * (acSystemLayoutBlockInfo.BlockYIndex + 1) - 5;

                            // 系統名称描画座標設定
                            var labelPoint2 = new SdoPoint(xSystemLabel2, yLabelPoint2);

                            // The label uses the slice's column but the tall record's BlockXCount
                            // and BlockYIndex.
                            AcDiagramDrawing.AddSystemNameShape(page2, layersWork.ME_TIT, labelPoint2, system);
                        }

                        // 図面のシートにコピペ
                        pageInfo.Page.Shapes.AddShapesCopy(page2.Shapes, null, ref copiedLayers);

                        // With isMoved, slices step right by xSystemCount on the same sheet.
                        // Otherwise the running count wraps to the next sheet, appending one if
                        // needed, when fewer than xSystemCount columns remain. For example, on A1
                        // with span 2 from column 0: after slice 1, xCount is 2 at column 2; after
                        // slice 2 it is 0, so the next slice starts at column 0 of the next sheet.
                        if (isMoved && userBlockInfo != null)
                        {
                            curXIndex += xSystemCount;
                            curYIndex = 0;
                        }
                        else
                        {
                            xCount -= xSystemCount;
                            if (xCount <= 0 || xCount < xSystemCount)
                            {
                                xCount = xMaxCount;

                                // 相当横幅ブロック数が現在のシートの相当横幅ブロック数より大きい場合、新たに、同じシートを作れない場合
                                if (project.ViewCache.AcDrawLayoutPageInfos.Count < curPage + 1)
                                {
                                    CreateInitNewPage(project);
                                }

                                // シート情報取得
                                pageInfo = project.ViewCache.AcDrawLayoutPageInfos[curPage];
                                // Index curPage is the next sheet because PageIndex is 1-based.
                                curPage = curPage + 1;
                            }

                            yCount = yDefaultCount;
                            // 次の配置ブロック座標
                            curXIndex = xMaxCount - xCount;
                            curYIndex = yDefaultCount - yCount;
                        }

                        addedDrawingPage++;
                    }
                }
            }
        }

        /// <summary>
        /// 初期ページ作成
        /// </summary>
        /// <param name="project"></param>
        private static void CreateInitNewPage(Project project)
        {

            // The new sheet's PageIndex is its position in the list after the add, so the frames
            // are drawn on a sheet that is already reachable by that index.
            DrawingPageInfo pageInfo = CreateNewPage(project);

            project.ViewCache.AcDrawLayoutPageInfos.Add(pageInfo);

            InitPage(pageInfo.Page, project);
        }

        /// <summary>
        /// 新規ページ作成
        /// </summary>
        /// <param name="project"></param>
        private static DrawingPageInfo CreateNewPage(Project project)
        {
            // Every page, sheet or work page alike, is created under AcLayoutPageRoot with the
            // paper key and scale of the project's paper type.
            DrawingPageInfo pageInfo = new(project.ViewCache.AcLayoutPageRoot);

            SdoPage page = pageInfo.Page;
            page.WindowScrollbarVisible = false;
            page.PaperVisible = true;

            // A2 and A3 get their own paper keys; A1 and any other value fall to ISO A1 at scale
            // 1. The grid sizes in this class treat only A1 as 4×4, so A2 sheets use the 3×3 grid.
            switch (project.BuildingInfo.PaperSizeType)
            {
                case ModelConstants.PaperSizeTypes.A2:
                    page.PaperScale = 1;
                    page.PaperKey = SdoPaperKeys.ISO_A2;
                    break;

                case ModelConstants.PaperSizeTypes.A3:
                    page.PaperScale = 1.4142857142857144;
                    page.PaperKey = SdoPaperKeys.ISO_A3;
                    break;

                default:
                    page.PaperScale = 1;
                    page.PaperKey = SdoPaperKeys.ISO_A1;
                    break;
            }

            return pageInfo;
        }

        /// <summary>
        /// ページ初期化
        /// </summary>
        /// <param name="page"></param>
        private static void InitPage(SdoPage page, Project project)
        {
            // Layers are created before the page is cleared and the frames are drawn.
            Layers work = LayerManager.CreateLayers(page);

            page.Shapes.Clear();

            var isA1 = project.BuildingInfo.PaperSizeType == ModelConstants.PaperSizeTypes.A1 ? true : false;

            //外枠描画
            AcDiagramDrawing.AddOuterFrameShape(isA1, page, work);

            //工事区域画面枠を描画
            AcDiagramDrawing.AddTmpAreaFrameShape(isA1, page);
        }

        /// <summary>
        /// 未使用ブロック情報取得
        /// </summary>
        /// <param name="project"></param>
        /// <param name="isA1"></param>
        /// <param name="xCount"></param>
        /// <param name="yCount"></param>
        private static AcSystemLayoutBlockInfo GetFreeBlockInfo(Project project, bool isA1, int xCount, int yCount, int yMaxCount = 0)
        {
            // A null result means no existing sheet has room; callers then append a sheet.
            AcSystemLayoutBlockInfo freeBlockInfo = null;

            // 利用可能なシートの有無検索用変数
            bool isFreeBlock = false;

            // シート別の最大ブロック数を取得する(A1：4×4、A3：3×3)
            int xMaxCount = isA1 ? 4 : 3;
            int yDefaultCount = isA1 ? 4 : 3;

            // Free 1×1 cells across the existing sheets, ordered by sheet, then by row from the
            // top, then by column from the left. The first match is therefore the top-most,
            // left-most area on the earliest sheet.
            List<AcSystemLayoutBlockInfo> freeBlockInfos = GetFreeBlockInfos(project, isA1);

            // Each free cell is tried as the top-left corner of an area xCount wide and yCount
            // tall, extending right and down (BlockYIndex decreasing).
            foreach (var tmpFreeBlockInfo in freeBlockInfos)
            {
                // 系統の空きがあるか判定
                for (int yIndex = tmpFreeBlockInfo.BlockYIndex; yIndex >= tmpFreeBlockInfo.BlockYIndex - yCount + 1; yIndex--)
                {
                    // Every cell of the area must be in the free list on the same sheet. Columns
                    // past the last and rows below 0 are never in the list, so areas crossing a
                    // sheet edge fail; on A1, a 2×2 area from (x 3, y 3) fails at x 4.
                    for (int xIndex = tmpFreeBlockInfo.BlockXIndex; xIndex < tmpFreeBlockInfo.BlockXIndex + xCount; xIndex++)
                    {
                        // 図面の指定のシートの指定した座標に系統が存在しているかの確認
                        isFreeBlock = freeBlockInfos.Any(item => item.PageIndex == tmpFreeBlockInfo.PageIndex && item.BlockXIndex == xIndex && item.BlockYIndex == yIndex);
                        if (!isFreeBlock)
                        {
                            break;
                        }
                    }
                    if (!isFreeBlock)
                    {
                        break;
                    }
                }

                // 配置が確保できた場合
                if (isFreeBlock)
                {
                    // Short systems, with yMaxCount left at 0, take the first fitting area.
                    if (yMaxCount <= yDefaultCount)
                    {
                        freeBlockInfo = tmpFreeBlockInfo;
                        return freeBlockInfo;
                    }
                    else
                    {
                        // A tall system takes sheet 1's top-left block at once when that block is
                        // free.
                        if (tmpFreeBlockInfo.PageIndex == 1 && tmpFreeBlockInfo.BlockXIndex == 0 && tmpFreeBlockInfo.BlockYIndex == yDefaultCount - 1)
                        {
                            freeBlockInfo = tmpFreeBlockInfo;
                            return freeBlockInfo;
                        }

                        // Number of column slots needed: sheet-high slices, rounded up, times the
                        // column span. For example, on A1 with 9 rows and span 1, 9 / 4 = 2
                        // remainder 1, so 3 slots.
                        var remainder = yMaxCount % yDefaultCount;
                        var calcYCount = yMaxCount / yDefaultCount;

                        if (remainder != 0)
                        {
                            calcYCount++;
                        }

                        calcYCount *= xCount;

                        var curPageIndex = tmpFreeBlockInfo.PageIndex;

                        bool isWork = false;
                        bool bPrevEmpty = false;

                        int curXIndex = -1;
                        // Walks the slots rightward from the candidate column. Once past the last
                        // column, each further step moves to column 0 of the following sheet. Only
                        // the top-row cell of each slot is checked.
                        for (int i = 0; i < calcYCount; i++)
                        {
                            if ((tmpFreeBlockInfo.BlockXIndex + i) > xMaxCount - 1)
                            {
                                curXIndex = 0;
                                curPageIndex++;
                            }
                            else
                            {
                                if (curXIndex == -1)
                                {
                                    curXIndex = tmpFreeBlockInfo.BlockXIndex + i;
                                }
                                else
                                {
                                    curXIndex++;
                                }
                            }

                            // A slot is usable when its top cell is free. An occupied or
                            // nonexistent cell ends the walk, but it is still accepted if the
                            // previous slot was free and the slot's sheet has no block records,
                            // such as a sheet beyond the current last one.
                            isWork = freeBlockInfos.Any(item => item.PageIndex == curPageIndex && item.BlockXIndex == curXIndex && item.BlockYIndex == yDefaultCount - 1);
                            if (!isWork)
                            {

                                var isExist = project.AcContainer.LayoutBlockInfos.Any(item => item.PageIndex == curPageIndex);

                                if (bPrevEmpty && !isExist)
                                {
                                    isWork = true;
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Records that this slot was free, for the empty-sheet test on the
                                // next step.
                                bPrevEmpty = isWork;
                            }
                        }

                        // Accepted when every slot was free, or when the walk ended on an accepted
                        // empty sheet.
                        if (isWork)
                        {
                            freeBlockInfo = tmpFreeBlockInfo;
                            return freeBlockInfo;
                        }
                    }
                }

            }

            // Reached only when no candidate fits, returning null.
            return freeBlockInfo;
        }

        /// <summary>
        /// 未使用ブロック情報取得
        /// </summary>
        /// <returns></returns>
        private static List<AcSystemLayoutBlockInfo> GetFreeBlockInfos(Project project, bool isA1)
        {

            // シート別の最大ブロック数を取得する(A1：4×4、A3：3×3)
            int xMaxCount = isA1 ? 4 : 3;
            int yDefaultCount = isA1 ? 4 : 3;

            List<AcSystemLayoutBlockInfo> acSystemLayoutBlockInfos = new();

            // シートをブロック単位で循環する
            for (int pageIndex = 1; pageIndex < project.ViewCache.AcDrawLayoutPageInfos.Count + 1; pageIndex++)
            {
                // Pages are 1-based, rows run from the top (yDefaultCount − 1) down to 0, and
                // columns run left to right. This order decides which free area GetFreeBlockInfo
                // prefers.
                for (int yIndex = yDefaultCount - 1; yIndex >= 0; yIndex--)
                {
                    for (int xIndex = 0; xIndex < xMaxCount; xIndex++)
                    {
                        bool isExistSystem = IsExistSystem(project, pageIndex, xIndex, yIndex);

                        //系統がなかった場合
                        if (!isExistSystem)
                        {
                            //未使用ブロック情報作成
                            AcSystemLayoutBlockInfo blockInfo = new();
                            // Each free cell becomes a 1×1 record; GetFreeBlockInfo reads only its
                            // PageIndex and indices.
                            blockInfo.PageIndex = pageIndex;
                            blockInfo.BlockXIndex = xIndex;
                            blockInfo.BlockYIndex = yIndex;
                            blockInfo.BlockXCount = 1;
                            blockInfo.BlockYCount = 1;

                            //未使用ブロック情報追加
                            acSystemLayoutBlockInfos.Add(blockInfo);
                        }
                    }
                }
            }

            return acSystemLayoutBlockInfos;
        }

        /// <summary>
        /// 図面の指定のシートの指定した座標に系統が存在しているかを返す
        /// </summary>
        /// <param name="pageIndex">シート番号</param>
        /// <param name="xIndex">横ブロック座標</param>
        /// <param name="yIndex">縦ブロック座標</param>
        /// <returns></returns>
        public static bool IsExistSystem(Project project, int pageIndex, int xIndex, int yIndex)
        {
            // 系統のあるとき⇒true、系統のないとき⇒false

            var isA1 = project.BuildingInfo.PaperSizeType == ModelConstants.PaperSizeTypes.A1 ? true : false;

            // A record covers columns BlockXIndex..BlockXIndex + BlockXCount − 1 and rows
            // BlockYIndex − BlockYCount + 1..BlockYIndex, so BlockYIndex is its top row. For
            // example, BlockYIndex 3 with BlockYCount 2 covers rows 2 and 3. Records taller than a
            // sheet are ignored, so a tall system occupies blocks only through its slice records.
            int yDefaultCount = isA1 ? 4 : 3;
            // 図面の指定のシートの指定した座標に系統が存在しているかの確認
            return project.AcContainer.LayoutBlockInfos.Any(item => item.PageIndex == pageIndex &&
                                                                    item.BlockXIndex <= xIndex && xIndex <= (item.BlockXIndex + item.BlockXCount - 1) &&
                                                                    item.BlockYCount <= yDefaultCount && (item.BlockYIndex - item.BlockYCount + 1) <= yIndex && yIndex <= item.BlockYIndex);
        }

        /// <summary>
        /// シート内の枠の配置
        /// </summary>
        /// <param name="project"></param>
        private static void DrawInnerGrid(Project project)
        {
            // 初期A1値判定
            var isA1 = project.BuildingInfo.PaperSizeType == ModelConstants.PaperSizeTypes.A1 ? true : false;

            //シート番号1から描画
            int pageIndex = 1;
            // pageIndex follows the list position, matching the 1-based PageIndex of the block
            // records.
            foreach (var pageInfo in project.ViewCache.AcDrawLayoutPageInfos)
            {
                // 系統種類呼出情報
                IEnumerable<AcSystemLayoutBlockInfo> drawingSystems = project.AcContainer.LayoutBlockInfos.Where(item => item.PageIndex == pageIndex);

                //一つも系統が配置されていないシートである場合
                if (project.ViewCache.AcDrawLayoutPageInfos.Count == pageIndex && !(drawingSystems.Any()))
                {
                    // Only a final sheet with no records is skipped; empty sheets in between are
                    // still passed to AddInnerGridShape.
                    break;
                }

                var page = pageInfo.Page;

                // ME-CHTL レイヤの取得
                var baseLayer = page.Layers.ItemOfText("ME-CHTL");

                // 取得したシート情報に該当のシートの枠を配置する
                AcDiagramDrawing.AddInnerGridShape(isA1, page, baseLayer, drawingSystems);

                // 図面更新
                page.Draw();
                pageIndex++;
            }
        }

        /// <summary>
        /// 没使用のページを削除（ページが存在しても、系統が存在しない場合は削除）
        /// </summary>
        /// <param name="project"></param>
        private static void DeleteEmptyPage(Project project)
        {
            //最大系統が配置されているシート番号
            int PageIndex = 0;

            if (project.AcContainer.Systems.Any())
            {
                // Highest sheet number holding any block record. With no systems it stays 0 and
                // every sheet is removed, including the first one DrawDiagram created.
                PageIndex = project.AcContainer.LayoutBlockInfos.Max(item => item.PageIndex);
            }

            // 表示empty(何が表示されていないの)ページを削除
            for (var i = project.ViewCache.AcDrawLayoutPageInfos.Count; i > PageIndex; i--)
            {
                // Removes from the end so that the earlier indices, and with them the PageIndex
                // mapping, stay valid.
                project.ViewCache.AcDrawLayoutPageInfos.RemoveAt(i - 1);
            }
        }

        #region ユーザレイアウトレイアウト設定

        /// <summary>
        /// 全レイアウトブロック情報をユーザ配置ブロック情報に設定する
        /// </summary>
        /// <param name="project"></param>
        public static void SetAllUserLayoutBlockInfos(Project project)
        {
            // Replaces all user records with clones of the current layout, tall records and slice
            // records alike.
            if (project.AcContainer.UserLayoutBlockInfos.Count != 0)
            {
                project.AcContainer.UserLayoutBlockInfos.Clear();
            }

            foreach (var layoutBlockInfo in project.AcContainer.LayoutBlockInfos)
            {
                //深いクローン作成トリガ無効化
                Project.PauseRecord();
                AcSystemLayoutBlockInfo AcSystemLayoutBlockInfo = layoutBlockInfo.DeepClone();
                //深いクローン作成トリガ有効化
                Project.ResumeRecord();
                // Records are appended in LayoutBlockInfos order, which is the order ElementAt
                // relies on when slices are spread across sheets.
                project.AcContainer.UserLayoutBlockInfos.Add(AcSystemLayoutBlockInfo);
            }
        }

        /// <summary>
        /// 該当ユーザ配置ブロック情報を設定する
        /// </summary>
        /// <param name="project"></param>
        private static void SetUserLayoutBlockInfos(Project project)
        {
            // レイアウトブロック情報分ループする
            foreach (var layoutBlockInfo in project.AcContainer.LayoutBlockInfos)
            {
                // Only systems with no user record get one, so existing user placements are kept.
                // The clone comes from a record that DrawDiagramWork left without a PageIndex, and
                // ArrangeSystems treats PageIndex 0 as unplaced.
                if (!project.AcContainer.UserLayoutBlockInfos.Any(item => item.SystemUid == layoutBlockInfo.SystemUid))
                {
                    //深いクローン作成トリガ無効化
                    Project.PauseRecord();
                    AcSystemLayoutBlockInfo AcSystemLayoutBlockInfo = layoutBlockInfo.DeepClone();
                    //深いクローン作成トリガ有効化
                    Project.ResumeRecord();
                    project.AcContainer.UserLayoutBlockInfos.Add(AcSystemLayoutBlockInfo);
                }
            }
        }

        #endregion
    }
}
