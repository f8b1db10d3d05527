/*
 * Splits one tall diagram page into a series of print sheets. CreateDraiwngPageInfoList calls
 * SplitShapesDiagram again and again. Each call cuts horizontal bands from the source page, moving
 * from the top down. It lays those bands side by side as columns (blocks) on a new sheet and
 * returns the Y where the next sheet should start. For each band, RemoveInvalidSdoShape takes out
 * the shapes that cross the band edges and keeps the crossing ducts. ShapeOverShapes then redraws
 * those ducts as clipped lines with name labels. PrintInformation supplies the margins, band
 * height, column width and column count for each paper size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// Its only mutable state lives on Project.Current.VContainer: the duct-name flag and the A1/A2
    /// name counters.
    /// </summary>
    public static class VDiagramLayoutDrawing
    {
        /// <summary>
        /// 図面の分割処理を行います。
        /// </summary>
        /// <param name="tmpPage">分割するページ情報。</param>
        /// <param name="root"></param>
        /// <returns>分割情報。</returns>
        public static IList<DrawingPageInfo> CreateDraiwngPageInfoList(SdoPage tmpPage, SdoRoot root)
        {
            int pageNumberLayout = 0;
            // This is reset for each layout run; ShapeOverDuctNames sets it to true whenever it
            // writes a duct name.
            Project.Current.VContainer.IsDuctNameWriteForLayout = false;

            //ページを分割して、それぞれを出力用の図面に書き出していく
            //图纸分割，并输出为用于打印的图片

            double maxHeight = tmpPage.PaperWorldSize.Height;
            // The source is used from its top (its paper height) downward; each pass receives the
            // Y that is still left to draw.
            double startHeight = maxHeight;
            var infoList = new List<DrawingPageInfo>();
            // A new sheet is created for as long as SplitShapesDiagram returns a value above 0; a
            // return of 0 ends the loop.
            while (startHeight > 0)
            {
                // Each DrawingPageInfo is added to the result before shapes are drawn on its page.
                var pageInfo = new DrawingPageInfo(root);
                infoList.Add(pageInfo);
                var tempPage = pageInfo.Page;
                tempPage.Shapes.Clear();
                tempPage.WindowScrollbarVisible = false;//スクロールバー非表示
                tempPage.PaperVisible = true;//用紙表示

                //ページに描いていく、次ページに描く分の高さを返す
                startHeight = SplitShapesDiagram(Project.Current, tempPage, tmpPage, startHeight);
                pageNumberLayout++;
            }
            return infoList;
        }

        #region ページに描く分の高さを返す
        /// <summary>
        /// 図面作成を行います。
        /// </summary>
        /// <param name="project"></param>
        /// <param name="page"></param>
        /// <param name="oldPage"></param>
        /// <param name="startHeight"></param>
        /// <returns></returns>
        private static double SplitShapesDiagram(Project project, SdoPage page, SdoPage oldPage, double startHeight)
        {
            // All margins, band sizes and the column count below come from the project's paper
            // size type.
            var printInfo = new PrintInformation(project.BuildingInfo.PaperSizeType);
            page.PaperKey = printInfo.PaperKey;
            page.PaperScale = printInfo.PaperScale;

            // PaperSize is built with the paper's Width as its Height, so this is the top edge in
            // that swapped orientation.
            double upperMargin = printInfo.PaperSize.Height; //用紙の上端
            double X0 = printInfo.RightLeftMargin;//枠線の左上のX座標のスタート
            // clipingRect.Y2 is the top of the current band and Y1 its bottom; both start at
            // startHeight.
            double distance = 0;//切り取った分のズレ

            // 切り取る線の横幅
            var clipingRect = new SdoRectRegion(0, startHeight, oldPage.PaperWorldSize.Width, startHeight);
            var layers = LayerManager.CreateLayers(page);
            // ブロック数分切り取りを行なう
            for (int ind = 1; ind <= printInfo.Block; ind++)
            {
                // 切り取る縦の位置の計算
                clipingRect.Y1 = (clipingRect.Y2 - printInfo.DrawingHeight + printInfo.DrawingUpperMargin + printInfo.DrawingLowerMargin);

                // 切り取る縦線の下限値
                if (clipingRect.Y1 <= 0)
                {
                    // 切り取る線の下げ方によっては1つも書かない場合あり
                    if (clipingRect.Y2 <= 0)
                    {
                        // Setting Y2 to 0 makes this method return 0, which ends the caller's
                        // loop.
                        clipingRect.Y2 = 0;
                        break;//既に元図面の最後まで書いたので、不要な空白のページを書かないように抜ける
                    }
                    // The last band is cut short at the source bottom instead of going below 0.
                    clipingRect.Y1 = 0;
                }

                // 座標原点をずらす分量
                distance = -clipingRect.Y2 + upperMargin - printInfo.UpperMargin - printInfo.DrawingUpperMargin;

                // 表題ビューポートを切り取った図形を作成するためのリストに追加
                var titles = oldPage.Shapes.Where(shape => clipingRect.InPointY(shape.RectRegion.Y1)
                                                           || clipingRect.InPointY(shape.RectRegion.Y2));
                var conitinueShapes = oldPage.Shapes.GetRectInVisibleShapeList(ref clipingRect);
                var useShapes = new SdoShapeList(titles.Union(conitinueShapes));
                if (useShapes.Count > 0)
                {
                    // 切り取る線の上下領域に関係なく図形の一部を含む場合、一部だけの図形で描画
                    var overShapes = RemoveInvalidSdoShape(useShapes, clipingRect, layers);

                    if (useShapes.Count > 0)
                    {
                        var pastePoint = new SdoPoint(X0, distance);
                        page.CopyShapes(useShapes, pastePoint, 1, false);
                        // 用紙の途中、拡大縮小されたことにより重なった図形を処理
                        ShapeOverShapes(project, page, overShapes, useShapes.GetRangeRect(), pastePoint, layers);

                        // The next band starts at the lowest Y of what was actually drawn. Shapes
                        // removed below that line are therefore picked up in the next band.
                        clipingRect.Y2 = useShapes.GetRangeRect().Y1; //次の線の位置を決める
                        // Each column is 180 units wide, whatever the paper size.
                        X0 += printInfo.vBlockWidth;//次に書き出す場所をずらす
                        //最終図面以外なら、枠の区切り線を引く
                        if (ind < printInfo.Block)
                        {
                            var borderLine = page.Shapes.AddLine(X0, printInfo.BottomMargin, X0, upperMargin - printInfo.UpperMargin, layers.ME_TXTN.Key);
                            borderLine.LineDraw = true;
                            borderLine.LineStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            borderLine.LineColor = System.Drawing.Color.Black;
                            borderLine.Refresh();
                        }
                    }
                    else
                    {
                        // With nothing to draw, the band is skipped by moving its top down to its
                        // bottom.
                        clipingRect.Y2 = clipingRect.Y1;
                    }
                }
                else
                {
                    clipingRect.Y2 = clipingRect.Y1;
                }
            }
            //枠線を引く
            var rect = page.Shapes.AddRectangle(printInfo.RightLeftMargin, printInfo.BottomMargin,
                printInfo.RightLeftMargin + printInfo.vBlockWidth * printInfo.Block,
                upperMargin - printInfo.UpperMargin, layers.ME_TXTN.Key);
            rect.LineDraw = true;
            rect.LineStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            rect.LineColor = System.Drawing.Color.Black;
            rect.Refresh();
            page.Draw();
            // A value above 0 makes the caller create another sheet starting from this Y.
            return clipingRect.Y2;
        }

        /// <summary>
        /// 用紙の途中、拡大縮小されたことにより図形と図形が重なった場合、その図形の処理を行う
        /// </summary>
        /// <param name="project"></param>
        /// <param name="page"></param>
        /// <param name="overShapes"></param>
        /// <param name="validRect"></param>
        /// <param name="movePoint"></param>
        /// <param name="layers"></param>
        private static void ShapeOverShapes(Project project, SdoPage page, HashSet<SdoShape> overShapes,
            SdoRectRegion validRect, SdoPoint movePoint, Layers layers)
        {
            //再計算を行う必要があるダクトを格納しておく
            var overDucts = new HashSet<SdoShape>();
            //移動する図形を抽出
            var dicts = page.Layers.ToList();
            foreach (var shape in overShapes)
            {
                var rect = shape.RectRegion;
                // A title is copied only if it crosses the band bottom. It is then pinned
                // bottom-left on that line and moved by the same offset as the copied shapes.
                if (shape.Layer.Key == layers.ZZ_TIT.Key)
                {
                    if (shape.RectRegion.InPointY(validRect.Y1) == true)
                    {
                        // タイトルの座標調整
                        var tmpShape = page.Shapes.AddShapeCopy(shape, shape.Layer, ref dicts, true).First();

                        tmpShape.Pin = new SdoPoint(tmpShape.Pin.X, validRect.Y1);
                        tmpShape.PinType = SdoShapePinTypes.BottomLeft;
                        tmpShape.MoveOffset(movePoint);
                        tmpShape.Refresh();
                    }
                }
                else
                {
                    // Other shapes are clipped vertically to validRect: both ends when the shape
                    // spans the whole band, or only the edge it crosses.
                    if (shape.RectRegion.InPointY(validRect.Y2)
                    && shape.RectRegion.InPointY(validRect.Y1))
                    {
                        rect.Y1 = validRect.Y1;
                        rect.Y2 = validRect.Y2;
                        ShapeOverDuct(page, rect, movePoint, shape);
                    }
                    else if (shape.RectRegion.InPointY(validRect.Y2))
                    {
                        rect.Y2 = validRect.Y2;
                        ShapeOverDuct(page, rect, movePoint, shape);
                    }
                    else if (shape.RectRegion.InPointY(validRect.Y1))
                    {
                        rect.Y1 = validRect.Y1;
                        ShapeOverDuct(page, rect, movePoint, shape);
                    }
                    // Every non-title shape is added here, even one that matches none of the three
                    // cases above.
                    overDucts.Add(shape);
                }
            }
            //_ADのダクトで領域内にある寸法についてダクト名称の計算をやり直す
            CalcShapeOverDuctNamesArea(project, page, overDucts, validRect, movePoint, layers.ME_TXTN.Key);
        }
        /// <summary>
        /// ダクトと重なった領域を切り取って再描画
        /// </summary>
        /// <param name="page"></param>
        /// <param name="shapeRect"></param>
        /// <param name="movePoint"></param>
        /// <param name="ductShape"></param>
        private static void ShapeOverDuct(SdoPage page, SdoRectRegion shapeRect, SdoPoint movePoint, SdoShape ductShape)
        {
            // The duct is redrawn as a line across the clipped rectangle from (X1,Y1) to (X2,Y2),
            // using the duct's own line settings.
            var newLine = page.Shapes.AddLine(shapeRect.X1, shapeRect.Y1, shapeRect.X2, shapeRect.Y2, ductShape.LayerKey);

            newLine.LineDraw = ductShape.LineDraw;
            newLine.LineColor = ductShape.LineColor;
            newLine.LineStyle = ductShape.LineStyle;
            newLine.MoveOffset(movePoint);
            newLine.Refresh();
        }

        /// <summary>
        /// ダクトと重なった寸法について名称の再計算
        /// </summary>
        /// <param name="project"></param>
        /// <param name="page"></param>
        /// <param name="ductShapes"></param>
        /// <param name="validRect"></param>
        /// <param name="movePoint"></param>
        /// <param name="layerKey"></param>
        private static void CalcShapeOverDuctNamesArea(Project project, SdoPage page, HashSet<SdoShape> ductShapes, SdoRectRegion validRect, SdoPoint movePoint, int layerKey)
        {
            // These hold the rectangle of the last label placed at each band edge, so that the
            // next label can be moved clear of it; they start empty.
            SdoRectRegion inUpperRegion=new SdoRectRegion();
            SdoRectRegion inLowerRegion=new SdoRectRegion();
            var textAlign = SdoShapePinTypes.BottomMiddle;

            // Ducts are handled from left to right by rounded-up left X, so each label is checked
            // only against its left neighbour at the same edge.
            foreach (var ductShape in ductShapes.OrderBy(shape => Math.Ceiling(shape.RectRegion.X1)))
            {
                var textPoint = new SdoPoint(ductShape.RectRegion.X1, 0);

                //ダクトシェイプ
                if (ductShape.Tag is VDuct)
                {
                    //問題なしとされた領域の下ラインと重なる場合
                    if (ductShape.RectRegion.InPointY(validRect.Y2) == true)
                    {
                        textPoint.Y = validRect.Y2;
                        textAlign = SdoShapePinTypes.BottomMiddle;
                        // The duct is looked up by Uid in the project container, so the name
                        // update affects the project's duct.
                        var duct = project.VContainer.Ducts[((VDuct)ductShape.Tag).Uid];
                        // This is the previous top-edge label's height. It is positive when Y2 >
                        // Y1, so a clashing label moves up; the lower edge uses Y1 − Y2 and moves
                        // down.
                        double moveY = inUpperRegion.Y2 - inUpperRegion.Y1;
                        inUpperRegion = ShapeOverDuctNames(project, page, inUpperRegion, textPoint, movePoint, textAlign, duct, layerKey, moveY);
                    }

                    //問題なしとされた領域の上ラインと重なる場合
                    if (ductShape.RectRegion.InPointY(validRect.Y1) == true)
                    {
                        textPoint.Y = validRect.Y1;
                        textAlign = SdoShapePinTypes.TopMiddle;
                        var duct = project.VContainer.Ducts[((VDuct)ductShape.Tag).Uid];
                        double moveY = inLowerRegion.Y1 - inLowerRegion.Y2;
                        inLowerRegion = ShapeOverDuctNames(project, page, inLowerRegion, textPoint, movePoint, textAlign,
                                              duct, layerKey, moveY);
                    }
                }
            }
        }

        /// <summary>
        /// ダクトと文字の位置情報オフセットと再計算
        /// </summary>
        /// <param name="project"></param>
        /// <param name="page"></param>
        /// <param name="preArea"></param>
        /// <param name="textPoint"></param>
        /// <param name="movePoint"></param>
        /// <param name="pinType"></param>
        /// <param name="duct"></param>
        /// <param name="layerKey"></param>
        /// <param name="moveY"></param>
        /// <returns></returns>
        private static SdoRectRegion ShapeOverDuctNames(Project project, SdoPage page, SdoRectRegion preArea, SdoPoint textPoint, SdoPoint movePoint,
            SdoShapePinTypes pinType, VDuct duct, int layerKey, double moveY)
        {
            var paperSizeType = Project.Current.BuildingInfo.PaperSizeType;
            int ductNameIndex = -1;
            string tempName = null;
            // Only A1 uses the A1 counter and name; every other paper type, A3 included, uses the
            // A2 ones.
            if (paperSizeType == ModelConstants.PaperSizeTypes.A1)
            {
                ductNameIndex = project.VContainer.NextDuctNameIndexA1;
                tempName = duct.NameA1;
            }
            else
            {
                ductNameIndex = project.VContainer.NextDuctNameIndexA2;
                tempName = duct.NameA2;
            }

            // The counter is read here but only advanced further down, when the duct had no name
            // for this paper size.
            var ductName = duct.GetDuctName(ductNameIndex, paperSizeType);

            var shape = page.Shapes.AddText(textPoint, ductName, layerKey);
            shape.PinType = pinType;
            shape.TextFontHeight = 2.5f;
            shape.MoveOffset(movePoint.X, movePoint.Y, true);//文字座標を移動先に合わせる
            shape.Refresh();

            // A label is moved only when its name is longer than one character and the middle of
            // its left edge falls inside the previous label's rectangle.
            if (ductName.Length > 1 && preArea.InPoint(new SdoPoint(shape.RectRegion.X1, shape.RectRegion.Center.Y)) == true)
            {
                //文字の矩形が問題領域内に入っている場合、移動させる
                shape.MoveOffset(0, moveY, true);
                shape.Refresh();
            }

            // The name is stored and the counter advanced only when the duct had no name before
            // this call. A duct labelled at both edges or on later sheets therefore uses one
            // index.
            if (tempName == null)
            {
                if (paperSizeType == ModelConstants.PaperSizeTypes.A1)
                {
                    duct.NameA1 = ductName;
                    project.VContainer.NextDuctNameIndexA1++;
                }
                else
                {
                    duct.NameA2 = ductName;
                    project.VContainer.NextDuctNameIndexA2++;
                }
            }
            project.VContainer.IsDuctNameWriteForLayout = true;
            // The returned rectangle becomes preArea for the next duct at the same edge.
            return shape.RectRegion;
        }

        /// <summary>
        /// 不要な図形を削除
        /// </summary>
        /// <param name="validShapes">コピーを行いたい図形コレクション(切抜き対象だった図形)</param>
        /// <param name="shapeAreaRect">切り抜いた領域</param>
        /// <param name="layers"></param>
        /// <returns>図面内に書かれる図形になった図形の１部</returns>
        private static HashSet<SdoShape> RemoveInvalidSdoShape(SdoShapeList validShapes, SdoRectRegion shapeAreaRect,
            Layers layers)
        {
            //余裕を見ておく
            double overY1 = shapeAreaRect.Y1 - 0.1;
            double overY2 = shapeAreaRect.Y2 + 0.1;
            var overShapes = new HashSet<SdoShape>(); //境界にかかったダクト図形

            double endPointY = overY1; //重なっている寸法名称とタイトルの最大高さ

            //始点のオーバー領域内に入っている
            var removeShapes = new HashSet<SdoShape>(validShapes.Where(shape => shape.RectRegion.InPointY(overY1) || shape.RectRegion.InPointY(overY2)));

            //寸法の分、オーバーが発生している図形を探す
            endPointY = RemoveOverShapes(validShapes, removeShapes, overShapes, endPointY, layers);
            //終点のオーバー領域
            if (shapeAreaRect.Y1.CompareTo(endPointY) != 0 && endPointY.CompareTo(overY1) > 0) //始点ではない&&余白外でない
            {
                removeShapes = new HashSet<SdoShape>(validShapes.Where(shape => shape.RectRegion.InPointY(endPointY) ||
                                                          shape.RectRegion.Y1.CompareTo(endPointY) < 0 ||
                                                          shape.RectRegion.Y2.CompareTo(endPointY) < 0));
                RemoveOverShapes(validShapes, removeShapes, overShapes, endPointY, layers);
            }
            return overShapes;
        }

        /// <summary>
        /// Removes every shape in removeShapes from validShapes. Crossing ducts are kept in
        /// overShapes, and the returned line is raised above any other crossing shape.
        /// </summary>
        private static double RemoveOverShapes(SdoShapeList validShapes, HashSet<SdoShape> removeShapes, HashSet<SdoShape> overShapes, double endPointY, Layers layers)
        {
            double movePointY = endPointY;
            foreach (var removeShape in removeShapes)
            {
                // Only shapes on the three AD duct layers, with non-zero height and a VDuct tag,
                // are kept for redrawing as clipped ducts.
                if ((removeShape.Layer.Key == layers.AD_CY.Key || removeShape.Layer.Key == layers.AD_MA.Key || removeShape.Layer.Key == layers.AD_PASS.Key) && removeShape.RectRegion.Height > 0)
                {
                    if (removeShape.Tag is VDuct)
                    {
                        overShapes.Add(removeShape);
                    }
                }
                else
                {
                    // A title crossing the line does not move it. Any other crossing shape with
                    // height raises the line to just below its top, and later shapes in the loop
                    // are tested against the raised line.
                    if (!(removeShape.Layer.Key == layers.ZZ_TIT.Key && removeShape.RectRegion.InPointY(movePointY)))
                    {
                        if (removeShape.RectRegion.InPointY(movePointY) && removeShape.RectRegion.Height > 0)
                        {
                            movePointY = removeShape.RectRegion.Y2 - 0.1;
                        }
                    }
                }
                // Every shape in the set is removed, whichever branch it took.
                validShapes.Remove(removeShape);
            }
            return movePointY;
        }
        #endregion

        #region PrintInformation
        /// <summary>
        /// 印刷に必要なシーと情報を管理するクラス。
        /// </summary>
        private class PrintInformation
        {
            //A1の上下の余白
            private static readonly double vUpperMarginA1 = 34;
            /// <summary>
            /// A1 margins are 34 at the top and 80 at the bottom; A2 margins are 18 and 42.
            /// </summary>
            private static readonly double vBottomMarginA1 = 80;

            //A2の上下の余白
            private static readonly double vUpperMarginA2 = 18;
            private static readonly double vBottomMarginA2 = 42;

            // 枠線の区切りのX座標の差
            public readonly double vBlockWidth = 180;

            // -----A1-----
            // 紙の左右の余白
            private readonly double vRightLeftMarginA1 = 60.5;

            // 紙の高さからのマージン(印刷可能領域として使わないエリア)
            private readonly double vDrawingHeightA1 = 594/*用紙の高さ*/ - vUpperMarginA1 - vBottomMarginA1;

            // ページの上下半分のマージン
            private readonly double vDrawingUpperMarginA1 = 10;
            private readonly double vDrawingBottomMarginA1 = 10;

            // A1用紙を何回切り替えるか
            private readonly int vBlockA1 = 4;

            // -----A2-----
            // 紙の左右の余白 
            private readonly double vRightLeftMarginA2 = 27;

            // 紙の高さからのマージン(印刷可能領域として使わないエリア)
            private readonly double vDrawingHeightA2 = 420/*用紙の高さ*/ - vUpperMarginA2 - vBottomMarginA2;

            // ページの上下半分のマージン
            private readonly double vDrawingUpperMarginA2 = 10;
            private readonly double vDrawingBottomMarginA2 = 10;

            // A2用紙を何回切り替えるか
            private readonly int vBlockA2 = 3;


            /// <summary>
            /// 左右の余白。
            /// </summary>
            public double RightLeftMargin { get; private set; }

            /// <summary>
            /// 上の余白。
            /// </summary>
            public double UpperMargin { get; private set; }

            /// <summary>
            /// 下の余白。
            /// </summary>
            public double BottomMargin { get; private set; }
            
            public double DrawingHeight { get; private set; }

            public double DrawingUpperMargin { get; private set; }

            public double DrawingLowerMargin { get; private set; }
            
            /// <summary>
            /// This is a double, although it is set from an int count.
            /// </summary>
            public double Block { get; private set; }

            public SdoPaperKeys PaperKey { get; private set; }

            public double PaperScale { get; private set; }

            public Size PaperSize { get; private set; }

            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="paperSizeType">用紙サイズ。</param>
            public PrintInformation(ModelConstants.PaperSizeTypes paperSizeType)
            {
                // A1 has its own settings. Every other type uses the A2 margins and 3 blocks.
                if (paperSizeType == ModelConstants.PaperSizeTypes.A1)
                {
                    RightLeftMargin = vRightLeftMarginA1;
                    UpperMargin = vUpperMarginA1;
                    BottomMargin = vBottomMarginA1;
                    DrawingHeight = vDrawingHeightA1;
                    DrawingUpperMargin = vDrawingUpperMarginA1;
                    DrawingLowerMargin = vDrawingBottomMarginA1;
                    Block = vBlockA1;

                    PaperKey = SdoPaperKeys.A1;
                    var paper = SdoConstants.Papers[SdoPaperKeys.A1];
                    // Width and height are swapped here, so PaperSize.Height is the paper's Width.
                    PaperSize = new Size(paper.Height, paper.Width);
                    PaperScale = 1;
                }
                else
                {
                    RightLeftMargin = vRightLeftMarginA2;
                    UpperMargin = vUpperMarginA2;
                    BottomMargin = vBottomMarginA2;
                    DrawingHeight = vDrawingHeightA2;
                    DrawingUpperMargin = vDrawingUpperMarginA2;
                    DrawingLowerMargin = vDrawingBottomMarginA2;
                    Block = vBlockA2;

                    if (paperSizeType == ModelConstants.PaperSizeTypes.A2)
                    {
                        PaperKey = SdoPaperKeys.A2;
                        var paper = SdoConstants.Papers[SdoPaperKeys.A2];
                        PaperSize = new Size(paper.Height, paper.Width);
                        PaperScale = 1;
                    }
                    else
                    {
                        // A type other than A1 or A2 gets the A3 key but keeps the A2 dimensions
                        // and margins. This is the only branch where PaperScale is not 1.
                        PaperKey = SdoPaperKeys.A3;
                        var paper = SdoConstants.Papers[SdoPaperKeys.A2];
                        PaperSize = new Size(paper.Height, paper.Width);
                        PaperScale = 1.4142857142857142857142857142857;
                    }
                }
            }
        }
        #endregion
    }
}
