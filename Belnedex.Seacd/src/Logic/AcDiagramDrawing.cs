using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using Belnedex.DrawingObjects;
using Belnedex.EqDataModel;
using static Belnedex.EqDataModel.EqDataConstants;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Logic {
    /// <summary>
    /// Coordinates use the units the constants below are given in (mm by their notes); each floor
    /// sits at a Y that GetFloorHeight adds up from the floors listed before it, and everything on
    /// that floor is placed by adding fixed offsets to that Y.
    /// </summary>
    public static class AcDiagramDrawing {
        //床関連の設定(10mm単位で設定）

        /// <summary>
        /// 床の初期座標X座標
        /// </summary>
        public const double floorStartX = 0.0;
        /// <summary>
        /// 床の初期座標Y座標
        /// </summary>
        public const double floorStartY = 0.0;
        /// <summary>
        /// 床の高さ(mm)
        /// </summary>
        public const double floorHeight = 10.0;
        /// <summary>
        /// Vertical space of one row on a floor that holds zones or the outdoor unit;
        /// GetFloorHeight adds 40 per row. It holds the 24-high zone box and the number circle
        /// centred at +33 with radius 5, which reaches +38.
        /// </summary>
        public const double floorFullHeight = 40.0;
        /// <summary>
        /// 床表示の▽の高さ（mm)
        /// </summary>
        private const double floorMarkHeight = 4.0;

        /// <summary>
        /// Width of the floor mark; the mark is built at X 0 and then shifted by endX minus this
        /// width, so its right corner lands on the end of the floor line.
        /// </summary>
        private const double floorMarkWidth = 4.0;
        /// <summary>
        /// Text height of the floor name placed at the right end of the floor line.
        /// </summary>
        private const float floorFontHeight = 2.5f;
        //2015/07/08 図面レイアウト変更

        private const double floorFontStartY = 5.0;

        //2015/07/16 床名称を複数まとめて表示
        private const string floorFontOmit = "～";

        //ゾーン関連の設定

        /// <summary>ゾーンの高さ</summary> 
        public const double acZoneHeight = 24.0;
        /// <summary>
        /// ゾーンの初期幅（左右余白を含む）
        /// </summary>
        private const double acZoneWidth = 20.0;
        /// <summary>
        /// ゾーンの初期左余白
        /// </summary>
        private const double acZoneLeftMargin = 20.0;
        /// <summary>
        /// ゾーンの初期右余白
        /// </summary>
        private const double acZoneRightMargin = 20.0;

        //2015/07/08　天井線、ゾーン名描画対応

        /// <summary>
        /// ゾーン表示の文字高さ(mm)
        /// </summary>
        private const float acZoneFontHeight = 2.5f;

        //2015/07/08 図面レイアウト変更

        /// <summary>
        /// ゾーンの表示名称の配置
        /// </summary>
        private const double acZoneFontStartY = 2.5;
        /// <summary>
        /// ゾーンの表示（文字）領域height
        /// </summary>
        private const double acZoneFontAreaHeight = 5.0;
        /// <summary>
        /// 天井線の開始Y座標(mm)
        /// </summary>
        private const double ceilingStartY = 14.0;

        /// <summary>
        /// 室内機高さ(mm)
        /// </summary>
        private const double indoorUnitHeight = 8;
        /// <summary>
        /// In a 20-wide zone slot the unit starts at indoorUnitStartX 6, so it spans 6 to 14 and
        /// its centre 10 matches the X used for the number circle and the pipe drop (slot start
        /// plus acZoneWidth / 2).
        /// </summary>
        public const double indoorUnitWidth = 8;

        //2015/07/13 天井、床カセット描画対応

        /// <summary>
        /// 室内機表示開始地点X
        /// </summary>
        private const double indoorUnitStartX = 6;

        /// <summary>
        /// 天井カセット表示の開始Y
        /// </summary>
        private const double indoorUnitCeilingStartY = 15;

        /// <summary>
        /// 床置きカセット表示の開始Y
        /// </summary>
        private const double indoorUnitFloorStartY = 5;
        /// <summary>
        /// 室外機高さ(mm)
        /// </summary>
        private const double outdoorUnitHeight = 10;
        /// <summary>
        /// The outdoor unit is drawn from X 0, so it spans 0 to 10; its number circle and the start
        /// of its horizontal pipe both sit at X 5, its centre.
        /// </summary>
        public const double outdoorUnitWidth = 10;

        //2015/07/13 天井、床カセット描画対応

        private const double outdoorUnitStartY = 5;

        //機器関連の設定
        //2015/09/17 名称調整　円マーク→系統番号

        /// <summary>
        /// 系統番号の半径
        /// </summary>
        public const double applianceNumberRadius = 5;

        //2015/08/03 系統番号描画位置変更 

        /// <summary> 
        /// 室内系の系統番号描画開始地点のY座標
        /// </summary> 
        private const double applianceNumberIndoorStartY = 33;
        /// <summary> 
        /// 室外系の系統番号描画開始地点のY座標
        /// </summary> 
        private const double applianceNumberOutdoorStartY = 25;

        /// <summary>
        /// 系統番号の高さ
        /// </summary>
        private const double applianceNumberFontAreaHeight = 2;

        //2015/07/07 系統番号をテキスト複数行対応

        /// <summary>
        /// 系統番号の幅
        /// </summary>
        private const double applianceNumberFontAreaWidth = 9.4;

        /// <summary>
        /// 系統番号文字のオフセット値
        /// </summary>
        private const double applianceNumberFontAreaOffset = 2;

        /// <summary>
        /// Font height of both lines in the number circle; each line sits in a 9.4 by 2 box offset
        /// by 2 in Y from the dividing line and shrinks to fit.
        /// </summary>
        private const float applianceNumberFontHeight = 2;

        /// <summary>
        /// ユニット台数の文字(×)
        /// </summary>
        private const string unitCountFontMultiple = "×";

        /// <summary>
        /// ユニット台数表記 描画開始地点のX座標(室内標準)
        /// </summary>
        private const double unitCountFontIndoorStandardStartX = 17.5;
        /// <summary>
        /// ユニット台数表記 描画開始地点のY座標(室内)
        /// </summary>
        private const double unitCountFontIndoorStartY = 33;

        /// <summary>
        /// ユニット台数表記 描画開始地点のX座標(室外標準)
        /// </summary>
        private const double unitCountFontOutdoorStartX = 12.5;
        /// <summary>
        /// ユニット台数表記 描画開始地点のY座標(室外)
        /// </summary>
        private const double unitCountFontOutdoorStartY = 25;

        /// <summary>
        /// ユニット台数表記の文字高さ
        /// </summary>
        private const float unitCountFontHeight = 2.5f;

        /// <summary>
        /// ペアマルチ(多空調機)の設置場所の描画開始地点のY座標
        /// </summary>
        private const double vSystemInstallationTextStartY = 15;

        /// <summary>
        /// ペアマルチ(多空調機)の設置場所の高さ
        /// </summary>
        private const double vSystemInstallationTextFontAreaHeight = 2;

        /// <summary>
        /// ペアマルチ(多空調機)の設置場所の幅
        /// </summary>
        private const double vSystemInstallationTextFontAreaWidth = 18;

        /// <summary>
        /// Font height of the installation-location label, which shrinks to fit its 18 by 2 box.
        /// </summary>
        private const float vSystemInstallationTextFontHeight = 2;

        /// <summary>
        /// 配管(室外)横線描画終了地点のX座標
        /// </summary>
        private const double pipeLineOutdoorHEndX = 5;
        /// <summary>
        /// Added to the outdoor unit's base (floor height plus outdoorUnitStartY 5) to give the Y
        /// of the outdoor horizontal pipe: floor height + 7.5, inside the unit's span of +5 to +15.
        /// </summary>
        private const double pipeLineOutdoorHStartY = 2.5;
        /// <summary>
        /// X of the vertical pipe trunk: every horizontal floor pipe starts here and the outdoor
        /// horizontal pipe ends here, 5 to the right of the outdoor unit's edge at X 10.
        /// </summary>
        private const double pipeLineOutdoorVStartX = 15;
        /// <summary>
        /// 配管(室外)配管縦線 上方向オフセット値（Y座標)
        /// </summary>
        public const double pipeLineOutdoorVUpFloorY = 5;
        /// <summary>
        /// 配管(室外)配管縦線 下方向オフセット位置（Y座標)
        /// </summary>
        public const double pipeLineOutdoorVDownFloorY = 5;

        /// <summary>
        /// 配管(室内)床裏の配管横線のY座標オフセット値
        /// </summary>
        public const double pipeLineFloorHStartY = 2;
        private const double pipeLineIndoorVStartX = 10;
        /// <summary>
        /// 配管(室内 天井置き)配管縦線描画開始地点のY座標オフセット値
        /// </summary>
        private const double pipeLineIndoorCeilingVStartY = 19;
        /// <summary>
        /// Length of a ceiling unit's drop: it starts at +19 and, with the 2 added in the drawing
        /// code, ends at 19 + 5 + 2 = 26, which is acZoneHeight + 2 where the floor's horizontal
        /// pipe runs.
        /// </summary>
        private const double pipeLineIndoorCeilingVRectY = 5;
        /// <summary>
        /// 配管(室内 床置き)配管縦線描画開始地点のY座標オフセット値
        /// </summary>
        private const double pipeLineIndoorFloorVStartY = 9;
        /// <summary>
        /// Length of a floor unit's drop: 9 + 15 + 2 = 26, the same end Y as a ceiling unit's drop,
        /// so both reach the horizontal pipe.
        /// </summary>
        private const double pipeLineIndoorFloorVRectY = 15;

        //アクティブ位置の囲い
        public const float guideLineWidth = 3;
        public const double guideSearchApplianceRectWidth = 10;
        public const double guideSearchApplianceRectMargin = 1;

        /// <summary>
        /// 系統区切りの左円弧の半径
        /// </summary>
        private const double divArcLeftRadius = 5;
        /// <summary>
        /// 系統区切りの右円弧の半径
        /// </summary>
        private const double divArcRightRadius = 5;
        /// <summary>
        /// 系統区切りの右円弧のX方向オフセット
        /// </summary>
        private const double divArcRightOffsetX = 5.22;
        /// <summary>
        /// 系統区切りの右円弧のY方向オフセット
        /// </summary>
        private const double divArcRightOffsetY = 8.5;
        /// <summary>
        /// 系統区切りのX方向オフセット
        /// </summary>
        public const double divArcOffsetX = 2.5;
        /// <summary>
        /// 系統区切りのY方向オフセット
        /// </summary>
        public const double divArcTopOffsetY = 0.6;
        public const double divArcBottomOffsetY = 9.4;

        /// <summary>
        /// システム名称プレフィックス
        /// </summary>
        private const string systemNamePrefix = "※ ";
        /// <summary>
        /// 系統名称の上方向オフセット値（Y座標）
        /// </summary>
        public const double divSystemNameTopOffsetY = 7;
        /// <summary>
        /// 系統名称の下方向オフセット値（Y座標）
        /// </summary>
        public const double divSystemNameBottomOffsetY = 1.5;

        /// <summary>
        /// 系統名称の右オフセット値（X座標）
        /// </summary>
        public const double systemNameBottomOffsetX = 0;
        /// <summary>
        /// 系統名称の下方向オフセット値（Y座標）
        /// </summary>
        public const double systemNameBottomOffsetY = 5;
        /// <summary>
        /// Font height of the system name when AddSystemNameShape is called with isDiv.
        /// </summary>
        private const float divSystemFontHeight = 2;

        /// <summary>
        /// Font height of an ordinary system name, which is also tagged as a SystemName layout
        /// shape.
        /// </summary>
        private const float systemFontHeight = 2.5f;
        public const double divArcNameHeight = 5;
        /// <summary>
        /// 系統領域の表示枠線の太さ
        /// </summary>
        public const float systemAreaLineWidth = 3;

        /// <summary>
        /// ブロックのサイズ
        /// </summary>
        public const double blockHeight = 120;
        /// <summary>
        /// Width of one layout block; GetBlockWidth takes 10 off each side, so one block gives 160
        /// of width and GetBlockApplianceCount fits 6 slots of 20 in it after the 20 zone margins
        /// on both sides.
        /// </summary>
        public const double blockWidth = 180;

        /// <summary>
        /// ゾーンブロックの室外機スペース分の領域を考慮した系統表示高さ
        /// </summary>
        public const double blockInTopMarginOutdoor = 5;

        /// <summary>
        /// ゾーンブロックの室外機の領域を考慮しない系統表示高さ
        /// </summary>
        public const double blockInTopMarginNotOutdoor = 10;

        //2015/08/03 系統番号描画位置変更 
        /// <summary>
        /// ゾーンブロックの系統表示下側高さ
        /// </summary>
        public const double blockInBottomMargin = 5;
        /// <summary>
        /// ゾーンブロックの系統表示左側幅
        /// </summary>
        public const double blockInLeftMargin = 20 / 2;
        /// <summary>
        /// ゾーンブロックの系統表示右側幅
        /// </summary>
        public const double blockInRightMargin = 20 / 2;

        //ブロック1つに配置できる機器の台数
        private const int blockMaxApplianceCount = 999;

        //表示ブロックの設定は共通ロジックにて取得する 2015/07/14
        public const int xBlockCountA1 = 4;
        /// <summary>
        /// Grid sizes: A1 is 4 by 4 blocks and A2 is 3 by 3. The y counts serve as the default row
        /// count in the grid and block-height methods; the x counts set how many vertical grid
        /// lines are drawn.
        /// </summary>
        public const int yBlockCountA1 = 4;
        public const int xBlockCountA2 = 3;
        public const int yBlockCountA2 = 3;

        /// <summary>
        /// 補正用の値
        /// </summary>
        public const double correctY = 1.5;



        //外枠線の設定
        /// <summary>
        /// A1図面の横サイズ
        /// </summary>
        public const double paperXSizeA1 = 841;
        /// <summary>
        /// A1図面の縦サイズ
        /// </summary>
        public const double paperYSizeA1 = 594;
        /// <summary>
        /// A2図面の横サイズ
        /// </summary>
        public const double paperXSizeA2 = 594;
        /// <summary>
        /// A2図面の縦サイズ
        /// </summary>
        public const double paperYSizeA2 = 420;

        //2015/05/08　図面レイアウト変更・表示ブロックにあわせた調整

        public const double outerFrameTopMarginA1 = 34;
        /// <summary>
        /// With these margins the A1 frame spans X 60.5 to 780.5 and Y 80 to 560, 720 by 480,
        /// exactly 4 by 4 blocks of 180 by 120; the A2 margins below give 540 by 360, 3 by 3
        /// blocks.
        /// </summary>
        public const double outerFrameBottomMarginA1 = 80;
        public const double outerFrameLeftMarginA1 = 60.5;
        public const double outerFrameRightMarginA1 = 60.5;

        /// <summary>
        /// A2図面の上余白
        /// </summary>
        public const double outerFrameTopMarginA2 = 18;
        /// <summary>
        /// A2図面の下余白
        /// </summary>
        public const double outerFrameBottomMarginA2 = 42;
        /// <summary>
        /// A2図面の左余白
        /// </summary>
        public const double outerFrameLeftMarginA2 = 27;
        /// <summary>
        /// A2図面の右余白
        /// </summary>
        public const double outerFrameRightMarginA2 = 27;

        #region 描画メソッド

        /// <summary>
        /// Draws the selection diagram: an xBlockCount of 0 takes the non-block path in
        /// AddPageShapes.
        /// </summary>
        public static void DrawDiagram(SdoPage page, Project project) {
            DrawDiagram(0, page, project);
        }
        /// <summary>
        /// Rebuilds the page from scratch: layers are created, shapes cleared, every shape added
        /// again, and the paper size set to the bounding box of what was drawn before the page is
        /// drawn.
        /// </summary>
        public static void DrawDiagram(int xBlockCount, SdoPage page, Project project) {
            Layers layers = LayerManager.CreateLayers(page);

            // Clearing first means each call redraws the whole diagram rather than adding to the
            // previous one.
            page.Shapes.Clear();

            AddPageShapes(xBlockCount, page, project, layers);

            //描画のサイズ設定
            page.PaperScale = 1;
            // The paper size follows the drawn content; with scale 1 the division changes nothing
            // and the cast to int drops any fraction, so a drawing 100.6 wide gets width 100.
            var allRect = page.Shapes.GetAllRangeRect();
            page.PaperOriginalSize = new Size((int)(allRect.Width / page.PaperScale), (int)(allRect.Height / page.PaperScale));
            page.PaperKey = SdoPaperKeys.未設定;

            page.Draw();
        }

        /// <summary>
        /// Chooses the drawing path from xBlockCount and calls the steps in the order their shared
        /// state needs.
        /// </summary>
        private static void AddPageShapes(int xBlockCount, SdoPage page, Project project, Layers layers) {
            int omitFloorStartIndex = -1;
            // These caches must be filled before anything is drawn: GetFloorHeight,
            // GetNonZoneFloorCount, GetNonZoneFloorListIndex and GetAcZoneFloor read them for
            // every floor and zone below.
            project.ViewCache.AcNonZoneFloorLists = GetNonZoneFloorLists(project, out omitFloorStartIndex);
            project.ViewCache.AcZoneFloorList = GetAcZoneFloorList(project);

            // Zone boxes and pipes are drawn only when some zone appliance entry belongs to the
            // active system; the outdoor unit and the floors are drawn in any case.
            bool zoneExists = project.ApplianceContainer.ZoneApps.Any(item => item.SystemUid == project.AcContainer.ActiveSystem.Uid);
            // In the selection path the pipes come before the zones, since nothing there looks up
            // earlier shapes; only the outdoor unit must come first, for the pipe start values it
            // stores.
            if (xBlockCount == 0) {
                //非ブロック表示
                AddOutdoorUnitShape(xBlockCount, page, project, layers, true);
                if (zoneExists) {
                    AddPipeShape(page, project, layers);
                    AddZoneShape(page, project, layers);
                }

                AddFloorShape(xBlockCount, page, project, layers, omitFloorStartIndex, true);
                // AcOutdoorUnitImage is set by AddApplianceShape for the outdoor unit in the
                // selection diagram; SetOrderFront is given that image and the last shape added,
                // so its stacking order is set against the floor shapes drawn after it.
                if (project.ViewCache.AcOutdoorUnitImage != null) {
                    page.Shapes.SetOrderFront(project.ViewCache.AcOutdoorUnitImage, page.Shapes.Last());
                }
                return;
            }

            // blockApplianceCount must be set before UpdateRowIndexZoneApplianceInfoLists wraps
            // rows, and the layout list must exist before rows are assigned; the zone, pipe and
            // floor steps all read the row indexes afterwards.
            blockApplianceCount = GetBlockApplianceCount(xBlockCount);
            CreateZoneApplianceInfoLists(project);
            UpdateRowIndexZoneApplianceInfoLists(xBlockCount, project);
            AddOutdoorUnitShape(xBlockCount, page, project, layers, false);
            if (zoneExists) {
                // Zones go before pipes here because AddPipeIndoorVShapeLayout searches the page
                // for unit figures tagged Image to start each drop at the figure's edge.
                AddZoneShapeLayout(xBlockCount, page, project, layers);
                AddPipeShapeLayout(xBlockCount, page, project, layers);
            }
            AddFloorShape(xBlockCount, page, project, layers, omitFloorStartIndex, false);

        }

        /// <summary>
        /// 床を追加する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="layers"></param>
        /// <param name="omitFloorStartIndex">省略する床位置 -1なら省略外</param>
        private static void AddFloorShape(int xBlockCount, SdoPage page, Project project, Layers layers, int omitFloorStartIndex, bool isSelection) {

            // Counts positions in FloorContainer order so that floors from omitFloorStartIndex on
            // can be left out.
            int currFloorIndex = 0;
            foreach (Floor floor in project.FloorContainer.Items) {
                string omitFloorName = "";
                // A floor in a run of more than one empty floor is drawn once, at the run's first
                // floor, labelled first～last; the rest of the run draws nothing. Example: runs
                // [B1] and [2F, 3F, R] with omission from index 5 draw B1, then one line named
                // 2F～R at 2F, and nothing for 3F, R or the floor at index 5.
                if (GetNonZoneFloorCount(floor, project, out omitFloorName) > 1) {

                    //省略対象のときしかここに来ない
                    if (GetNonZoneFloorListIndex(floor, project) == 0) {
                        //2015/07/16　連続している床を〇～●と表示に変更

                        AddFloorShape(xBlockCount, floor, page, project, layers, omitFloorName, isSelection);
                    }
                } else if (omitFloorStartIndex == -1 || currFloorIndex < omitFloorStartIndex) {
                    // Single empty floors and floors with content are drawn unless they lie at or
                    // past the omission index; -1 means nothing is omitted.
                    AddFloorShape(xBlockCount, floor, page, project, layers, "", isSelection);
                }
                currFloorIndex++;
            }
        }

        /// <summary>
        /// 床を追加する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="layers"></param>
        /// <param name="omitFloorName">○～●　まとめて表示する床の名称。</param>
        private static void AddFloorShape(int xBlockCount, Floor floor, SdoPage page, Project project, Layers layers, string omitFloorName, bool isSelection) {

            // The line's Y is the summed height of all floors listed before this one.
            double height = GetFloorHeight(xBlockCount, floor, project);
            // All floor lines share one length: the widest floor's zone total, from zone widths in
            // the selection diagram or from the longest layout row otherwise.
            double totalWidth = xBlockCount == 0 ? GetMaxZoneWidthTotal(project) : GetMaxZoneWidthTotalLayout(project);
            bool isExistZone = IsZoneExists(floor, project); //ゾーンが存在しているかどうか
            // The outdoor unit's floor is handled like a floor with zones: solid line, mark and
            // raised name.
            bool isOutDoorUnit = project.AcContainer.ActiveSystem.OutdoorFloorUid == floor.Uid;

            //線を引く
            //2015/07/08　左下床図面レイアウト変更
            double endX = acZoneLeftMargin + totalWidth + acZoneRightMargin;
            //2015/07/10 レイヤはTitleを使う
            SdoLineShape shape = page.Shapes.AddLine(floorStartX, height, endX, height, layers.ZZ_TIT.Key);

            if (floor != null) {
                // Floors that hold neither active zones nor the outdoor unit get a dashed line.
                shape.LineStyle = (isExistZone || isOutDoorUnit) ? DashStyle.Solid : DashStyle.Dash;
            }

            // Only the layout diagram tags shapes with LayoutShapeTag; the selection diagram
            // leaves the floor line untagged.
            if (!isSelection) {
                shape.Tag = new LayoutShapeTag { LayoutShapeType = LayoutShapeTypes.FloorLine };
            }

            shape.Refresh();

            //ゾーンのあるなしで床描画の形を変える
            if (isExistZone || isOutDoorUnit) {
                //▽マークを描画する
                SdoPolylineShape polyShape;
                // Mark points before the shift are (0, h+4), (4, h+4) and (2, h), the third lying
                // on the floor line; with endX 100 the shift of 96 moves them to (96, h+4), (100,
                // h+4) and (98, h).
                SdoPointCollection point = new SdoPointCollection();
                SdoPoint[] lines = new[] {
                    new SdoPoint(floorStartX, height + floorMarkHeight),
                    new SdoPoint(floorStartX + floorMarkWidth, height + floorMarkHeight),
                    new SdoPoint(floorStartX + floorMarkHeight/2, height)
                };

                //床描画は座標 0,height からなのでそれに足して考える
                point.Add(ref lines[0]);
                point.Add(ref lines[1]);
                point.Add(ref lines[2]);

                //図面の一番右からMarkWidth分左に移動する
                point.Offset(endX - floorMarkWidth, 0);

                //2015/07/10 レイヤはTitleを使う
                polyShape = page.Shapes.AddPolyline(point, true, layers.ZZ_TIT.Key);

                // The mark is drawn as an outline only.
                polyShape.LineDraw = true;
                polyShape.FillDraw = false;
                polyShape.Refresh();
            }

            //テキスト追加
            string name;
            name = "";
            // Without a floor the name stays empty; a run label passed by the caller replaces the
            // floor's own name.
            if (floor != null) {
                if (omitFloorName != "") {
                    name = omitFloorName;
                } else {
                    name = floor.Name;
                }
            }

            //2015/07/08 床の名称とゾーンの表示を重ならないように調整

            double shapePointY = height;
            // Floors with zones or the outdoor unit lift the name 5 above their line; other floors
            // keep it on the line.
            if (isExistZone || isOutDoorUnit) {
                shapePointY += 5;
            }
            //2015/07/09　床を階名に変更
            //2015/07/10 レイヤはTitleを使う
            var textShape = page.Shapes.AddText(endX, shapePointY, name, layers.ZZ_TIT.Key);
            textShape.PinType = SdoShapePinTypes.右下;
            textShape.TextFontHeight = floorFontHeight;

            if (!isSelection) {
                textShape.Tag = new LayoutShapeTag { LayoutShapeType = LayoutShapeTypes.FloorName };
            }

            textShape.Refresh();
        }

        /// <summary>
        /// ゾーンの描画
        /// </summary> 
        private static void AddZoneShape(SdoPage page, Project project, Layers layers) {
            // Selection-diagram zones: each floor lays out its active zones left to right from X
            // 20, each zone as wide as its slot count times 20, and puts the n-th unit of a zone
            // in the slot starting at startX + 20 * n.
            const int drawCount = 1;
            foreach (Floor floor in project.FloorContainer.Items) {
                //各表示ゾーンは、表示ゾーン階で行毎に表示

                double startX = 0;
                double endX = acZoneLeftMargin; //startXからの位置
                // xBlockCount 0 makes every floor one row high here.
                double height = GetFloorHeight(0, floor, project);
                var zones = GetFloorZones(floor, project);
                foreach (AcZone acZone in zones) {
                    // A zone can span floors; its unit list is the same on each of them so slots
                    // line up, while IsZoneFloorApplianceShape decides on which floor a unit's
                    // figure and labels appear.
                    ZoneFloor floors = GetAcZoneFloor(project, acZone.Uid);
                    bool isTopFloor = floor.Uid == floors.TopFloor.Uid;

                    double width = GetZoneWidth(acZone, project);
                    startX = endX;
                    endX = startX + width;

                    //ゾーン表示
                    AddZoneAreaShape(page, project, layers, new SdoPoint(startX, height), width, floor, acZone, true); //各ゾーンごとに行に追加する

                    //系統番号分ループ
                    var appList = GetZoneApplianceInfoList(acZone, project);
                    int appCount = 0;
                    // appCount advances for every listed unit, shown here or not, so a unit shown
                    // on another floor still leaves its slot empty on this one.
                    foreach (ApplianceInfo appInfo in appList) {
                        bool isShapeExist = IsZoneFloorApplianceShape(appInfo, floor.Uid, floors);

                        // Units of any location type other than 天井内 sit at +5; 天井内 units sit at
                        // +15, so with height 8 they span 15 to 23 inside the 24-high zone box.
                        double appFloorY = appInfo.SelectionInfo.Group.AcIndoorLocationType != AcIndoorLocationTypes.天井内 ? indoorUnitFloorStartY : indoorUnitCeilingStartY;
                        //2015/1/2 描画タイミングを変更
                        if (isShapeExist) {
                            //2015/08/03 系統番号描画位置変更
                            var startPointNumber = height + applianceNumberIndoorStartY;
                            //室内機の系統番号を先に描画する
                            AddApplianceNumberShape(page, layers, new SdoPoint(startX + acZoneWidth * appCount + acZoneWidth / 2, startPointNumber), appInfo.Number1, appInfo.Number2);

                            // drawCount is 1, so the count label appears only for two or more
                            // units; it is "×", a line break and the count, centred 17.5 into the
                            // slot.
                            if (appInfo.Count > drawCount) {
                                AddUnitCountShape(page, layers, new SdoPoint(startX + acZoneWidth * appCount + unitCountFontIndoorStandardStartX, height + unitCountFontIndoorStartY), unitCountFontMultiple + Environment.NewLine + appInfo.Count);
                            }
                            // A unit without VSystemUid looks up Guid.Empty; the installation
                            // label is added only when a VSystem is found.
                            var vSystem = project.VContainer.Systems.TryItem(appInfo.VSystemUid ?? Guid.Empty);
                            if (vSystem != null) {
                                AddVSystemInstallationShape(page, layers, new SdoPoint(startX + acZoneWidth * appCount + acZoneWidth / 2, height + vSystemInstallationTextStartY), project, floor, vSystem);
                            }
                        }
                        //機器の描画
                        AddApplianceShape(page, project, layers, new SdoPoint(startX + acZoneWidth * appCount + indoorUnitStartX, height + appFloorY), floor, acZone, appInfo, true, true, isShapeExist);
                        appCount++;
                    }

                    //天井線
                    if (acZone.IsCeiling && isTopFloor) {
                        // The ceiling line is drawn only on the zone's top floor, at +14, across
                        // the zone's width.
                        AddCeilingShape(page, layers, new SdoPoint(startX, height + ceilingStartY), width);
                    }
                }
            }
        }

        /// <summary>
        /// Layout counterpart of AddZoneShape, driven by the row-indexed list in ViewCache: a zone
        /// that wraps gets one box per row it occupies, row 0 gets the largest Y, and each new row
        /// starts again at X 20.
        /// </summary>
        private static void AddZoneShapeLayout(int xBlockCount, SdoPage page, Project project, Layers layers) {
            const int drawCount = 1;
            double startX = 0;
            double endX = 0; //startXからの位置
            double height = 0;
            Guid currZoneUid = Guid.Empty;
            int currRowIndex = -1;
            foreach (AcLayoutZoneAppInfoContainer infoContainer in project.ViewCache.AcLayoutZoneAppInfosList) {
                //各表示ゾーン階で行毎に表示

                int rowCount = GetFloorRowCount(xBlockCount, infoContainer.Floor, project);
                double floorHeight = GetFloorHeight(xBlockCount, infoContainer.Floor, project);

                startX = 0;
                endX = acZoneLeftMargin; //startXからの位置
                currZoneUid = Guid.Empty;
                currRowIndex = -1;
                int appCount = 0;
                foreach (AcLayoutZoneAppInfo info in infoContainer.Items) {
                    Floor floor = project.FloorContainer.Items.TryItem(info.FloorUid);
                    ZoneFloor floors = GetAcZoneFloor(project, info.ZoneUid);
                    bool isTopFloor = floor.Uid == floors.TopFloor.Uid;
                    // A new box starts whenever the zone or the row changes between consecutive
                    // items; a zone's items are consecutive because the list is built zone by
                    // zone.
                    if (currZoneUid != info.ZoneUid || currRowIndex != info.RowIndex) {
                        //ゾーンまたは行が切り替わったときのみここを通る
                        AcZone acZone = project.AcContainer.Zones[info.ZoneUid];
                        // With 3 rows, row 0 is placed at floor height + 80, row 1 at + 40 and row
                        // 2 at the floor height itself.
                        height = floorHeight + floorFullHeight * (rowCount - 1 - info.RowIndex);

                        // Width is 20 per item of this zone in this row, so a zone split 4 + 2
                        // over two rows gets boxes 80 and 40 wide; a zone with only its
                        // placeholder item gets 20.
                        double width = GetZoneWidth(infoContainer.Items, info.RowIndex, acZone);

                        appCount = 0;
                        // A row change resets X to the left margin even when the zone stays the
                        // same; a zone change in the same row continues from the previous box's
                        // end.
                        if (currRowIndex != info.RowIndex) {
                            startX = acZoneLeftMargin;
                        } else if (currZoneUid != info.ZoneUid) {
                            startX = endX;
                        }
                        endX = startX + width;

                        //ゾーンの描画
                        AddZoneAreaShape(page, project, layers, new SdoPoint(startX, height), width, floor, acZone, false); //各ゾーンごとに行に追加する 
                        //天井付きゾーンの場合はここで天井を引いておく
                        if (acZone.IsCeiling && isTopFloor) {
                            AddCeilingShape(page, layers, new SdoPoint(startX, height + ceilingStartY), width);
                        }
                        currZoneUid = info.ZoneUid;
                        currRowIndex = info.RowIndex;
                    }
                    // Placeholder items of zones without units are not given an ApplianceInfoUid
                    // by CreateZoneApplianceInfoLists; they only reserve the box and do not
                    // advance appCount.
                    if (info.ApplianceInfoUid != Guid.Empty) {
                        var appInfo = GetApplianceInfo(info.ApplianceInfoUid, project);
                        // GetApplianceInfo returns null for units without SelectionInfo; such
                        // items draw nothing and do not advance appCount.
                        if (appInfo != null) {
                            bool isShapeExist = IsZoneFloorApplianceShape(appInfo, floor.Uid, floors);
                            //2015/08/03 系統グループ描画
                            double appFloorY = appInfo.SelectionInfo.Group.AcIndoorLocationType != AcIndoorLocationTypes.天井内 ? 5 : 15;
                            if (isShapeExist) {
                                //2015/08/03 系統番号描画位置変更
                                double startPointNumber = height + applianceNumberIndoorStartY;
                                //2015/1/2 描画タイミングを変更
                                //室内機の系統番号を先に描画する
                                AddApplianceNumberShape(page, layers, new SdoPoint(startX + acZoneWidth * appCount + acZoneWidth / 2, startPointNumber), appInfo.Number1, appInfo.Number2);

                                if (appInfo.Count > drawCount) {
                                    AddUnitCountShape(page, layers, new SdoPoint(startX + acZoneWidth * appCount + unitCountFontIndoorStandardStartX, height + unitCountFontIndoorStartY), unitCountFontMultiple + Environment.NewLine + appInfo.Count);
                                }
                                var vSystem = project.VContainer.Systems.TryItem(appInfo.VSystemUid ?? Guid.Empty);
                                if (vSystem != null) {
                                    AddVSystemInstallationShape(page, layers, new SdoPoint(startX + acZoneWidth * appCount + acZoneWidth / 2, height + vSystemInstallationTextStartY), project, project.FloorContainer.Items.TryItem(info.FloorUid), vSystem);
                                }
                            }
                            //機器の描画
                            AddApplianceShape(page, project, layers, new SdoPoint(startX + acZoneWidth * appCount + indoorUnitStartX, height + appFloorY), null, null, appInfo, true, false, isShapeExist, LayoutShapeTypes.IndoorUnit);
                            appCount++;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Draws the active system's outdoor unit at X 0 on its outdoor floor and records where the
        /// outdoor pipe starts; both diagram paths call it first.
        /// </summary>
        private static void AddOutdoorUnitShape(int xBlockCount, SdoPage page, Project project, Layers layers, bool isSelection) {
            const int drawCount = 1;
            // In the selection diagram the cached outdoor image is cleared first;
            // AddApplianceShape stores the new outdoor image in it.
            if (isSelection) {
                project.ViewCache.AcOutdoorUnitImage = null;
            }
            Guid selectionInfoUid = default(Guid);
            // Takes the first outdoor appliance uid whose info exists and has SelectionInfo; when
            // none does, selectionInfoUid stays Guid.Empty.
            foreach (Guid outdoorUnitUid in project.AcContainer.ActiveSystem.OutdoorApplianceInfoUids) {
                var appInfo = project.ApplianceContainer.AppInfos.TryItem(outdoorUnitUid);
                if (appInfo?.SelectionInfo != null) {
                    selectionInfoUid = outdoorUnitUid;
                    break;
                }
            }
            ApplianceInfo appInfoNumber = GetApplianceInfo(selectionInfoUid, project);
            // If floorNumber is null, GetFloorHeight sums every floor, placing the unit past all
            // of them.
            Floor floorNumber = project.FloorContainer.Items.TryItem(project.AcContainer.ActiveSystem.OutdoorFloorUid);
            var startXNumber = 5.0;
            var startYNumber = GetFloorHeight(xBlockCount, floorNumber, project);

            // Without a qualifying outdoor unit, the circle shows the system's own Number1 and
            // Number2, and AddApplianceShape falls back to the system's OutdoorSelectionInfo
            // figure.
            if (appInfoNumber == null) {
                AddApplianceNumberShape(page, layers, new SdoPoint(startXNumber, startYNumber + applianceNumberOutdoorStartY), project.AcContainer.ActiveSystem.Number1, project.AcContainer.ActiveSystem.Number2);
                //機器の描画
                AddApplianceShape(page, project, layers, new SdoPoint(0, startYNumber + outdoorUnitStartY), null, null, appInfoNumber, false, isSelection, true, LayoutShapeTypes.OutdoorUnit);
            } else {
                AddApplianceNumberShape(page, layers, new SdoPoint(startXNumber, startYNumber + applianceNumberOutdoorStartY), appInfoNumber.Number1, appInfoNumber.Number2);

                // Count label only for more than one unit, at X 12.5, just right of the 10-wide
                // figure.
                if (appInfoNumber.Count > drawCount) {
                    AddUnitCountShape(page, layers, new SdoPoint(unitCountFontOutdoorStartX, startYNumber + unitCountFontOutdoorStartY), unitCountFontMultiple + Environment.NewLine + appInfoNumber.Count);
                }

                //機器の描画
                AddApplianceShape(page, project, layers, new SdoPoint(0, startYNumber + outdoorUnitStartY), null, null, appInfoNumber, false, isSelection, true, LayoutShapeTypes.OutdoorUnit);
            }

            //2015/08/11 配管(室外)の描画開始位置を保持
            pipeLineOutdoorStartX = startXNumber;
            // The pipe start is X 5 and Y floor height + 5 + 2.5; a new Y list is started with
            // this value, horizontal floor pipes append their Y to it, and the trunk later spans
            // the list's minimum to maximum.
            pipeLineOutdoorStartY = startYNumber + outdoorUnitStartY + pipeLineOutdoorHStartY;
            project.ViewCache.AcPipeLineOutdoorHStartEndYList = new List<double>();
            project.ViewCache.AcPipeLineOutdoorHStartEndYList.Add(pipeLineOutdoorStartY);

        }

        /// <summary>
        /// 配管描画
        /// </summary>
        private static void AddPipeShape(SdoPage page, Project project, Layers layers) {
            // Selection-diagram pipes, drawn only when the active system has an AC unit or an
            // outdoor-air-treatment V unit. Per floor: drops from the units shown there, then the
            // horizontal line to the rightmost drop when the floor shows such a unit, then a reset
            // of that rightmost X.
            if (IndoorUnitExists(project, project.AcContainer.ActiveSystem)) {
                //floor
                foreach (Floor floor in project.FloorContainer.Items) {
                    //室内配管縦配管
                    AddPipeIndoorVShape(floor, page, project, layers);
                    if (FloorIndoorUnitExists(floor, project)) {
                        //室内配管横配管
                        AddPipeFloorShape(floor, page, project, layers);
                    }
                    // Reset per floor; without it the next floor's horizontal line would reach at
                    // least as far right as this one's.
                    pipeLineIndoorVRightX = 0;
                }

                // The trunk and outdoor horizontal line come last because they need every floor's
                // Y in the cached list.
                AddPipeOutdoorShape(page, project, layers, true);
            }
        }

        /// <summary>
        /// 配管(室内)配管縦線描画
        /// </summary>
        private static void AddPipeIndoorVShape(Floor floor, SdoPage page, Project project, Layers layers) {
            // Walks zones and slots with the same X arithmetic as AddZoneShape, so each drop lands
            // on its unit's centre.
            double startX = 0;
            double endX = acZoneLeftMargin; //startXからの位置
            double height = GetFloorHeight(0, floor, project);
            var zones = GetFloorZones(floor, project);
            foreach (AcZone acZone in zones) {
                ZoneFloor floors = GetAcZoneFloor(project, acZone.Uid);
                double width = GetZoneWidth(acZone, project);

                // This filter and order must match IndoorUnitExists and GetZoneApplianceInfoList
                // (indoor units first, then outdoor-air units). A unit that is counted in the width
                // but excluded or placed otherwise here shifts the later pipes off their units.
                var appList = ApplianceContainer.GetZoneApplianceInfos(project, acZone.Uid, true).Where(info => ((info.IsAcAppliance) || (info.IsVAppliance && info.SelectionInfo != null && ApplianceGroup.IsOutdoorAirTreatment(info.SelectionInfo.Group.EqCategoryCode)))).OrderBy(info => !info.IsAcAppliance).ToList();
                startX = endX;
                endX = startX + width;

                //系統番号分ループ
                for (int appCount = 0; appCount < appList.Count; appCount++) {
                    ApplianceInfo application = appList[appCount];
                    bool isShapeExist = IsZoneFloorApplianceShape(application, floor.Uid, floors);
                    if (isShapeExist) {
                        //マーカー描画位置変更
                        //機器の描画
                        double pointX = startX + acZoneWidth * appCount + acZoneWidth / 2;
                        // Keeps the largest drop X on this floor; AddPipeFloorShape ends the
                        // horizontal line there.
                        if (pipeLineIndoorVRightX < pointX) {
                            pipeLineIndoorVRightX = pointX;
                        }

                        double pointY1 = 0;
                        double pointY2 = 0;
                        // Ceiling units drop from +19, the middle of their 15 to 23 span, and
                        // floor units from +9, the middle of 5 to 13; both lines end at +26.
                        if (application.SelectionInfo.Group.AcIndoorLocationType == AcIndoorLocationTypes.天井内) {
                            pointY1 = pipeLineIndoorCeilingVStartY;
                            pointY2 = pipeLineIndoorCeilingVRectY;
                        } else {
                            pointY1 = pipeLineIndoorFloorVStartY;
                            pointY2 = pipeLineIndoorFloorVRectY;
                        }

                        SdoLineShape shape = page.Shapes.AddLine(pointX, height + pointY1, pointX, height + pointY1 + pointY2 + 2, layers.AP_R.Key);
                        shape.Refresh();
                    }
                }
            }
        }
        /// <summary>
        /// 配管(室内)床裏の配管横線描画
        /// </summary>
        private static void AddPipeFloorShape(Floor floor, SdoPage page, Project project, Layers layers) {
            // The horizontal pipe lies at floor height + 24 + 2, where the drops end, and runs
            // from the trunk at X 15 to the rightmost drop; its Y is appended to the list that
            // sets the trunk's extent.
            double height = GetFloorHeight(0, floor, project);
            //ゾーンの高さ＋ブロック上の隙間分
            double floorCurrY = height + acZoneHeight + 2;

            //床までのY+2で横線配管を引く
            SdoLineShape line2Shape = page.Shapes.AddLine(pipeLineOutdoorVStartX, floorCurrY, pipeLineIndoorVRightX, floorCurrY, layers.AP_R.Key);
            line2Shape.Refresh();

            //室外配管縦線の範囲を決めるためにY座標を保持する
            project.ViewCache.AcPipeLineOutdoorHStartEndYList.Add(floorCurrY);
        }
        /// <summary>
        /// 配管(室外)配管縦線描画
        /// </summary>
        private static void AddPipeOutdoorShape(SdoPage page, Project project, Layers layers, bool isSelection) {


            // The trunk at X 15 spans all recorded Ys. Example: an outdoor floor at height 80
            // gives 87.5, and floors at heights 0 and 40 with horizontal pipes give 26 and 66, so
            // the trunk runs from 26 to 87.5.
            SdoLineShape shape = page.Shapes.AddLine(pipeLineOutdoorVStartX, project.ViewCache.AcPipeLineOutdoorHStartEndYList.Min(),
                    pipeLineOutdoorVStartX, project.ViewCache.AcPipeLineOutdoorHStartEndYList.Max(), layers.AP_R.Key);
            if (!isSelection) {
                shape.Tag = new LayoutShapeTag { LayoutShapeType = LayoutShapeTypes.PipeLineOutdoorV };
            }
            shape.Refresh();

            //配管(室外)配管横線描画
            var currPointX = pipeLineOutdoorStartX;
            // In the layout diagram the outdoor horizontal line starts at the outdoor figure's
            // edge: the Image shape of the first non-added outdoor appliance is intersected with
            // the segment from X 5 to X 10 at the pipe's Y, and the largest intersection X becomes
            // the start.
            if (!isSelection) {
                // With no such appliance the uid compared is null, no shape matches, and the line
                // keeps its start at X 5.
                var outdoorApplianceInfo = project.AcContainer.ActiveSystem.OutdoorApplianceInfoList.FirstOrDefault(info => !info.IsAddedAppliance);
                var line2ShapeBase = page.Shapes.FirstOrDefault(i => {
                    return i.Tag != null && i.Tag is LayoutShapeTag && ((LayoutShapeTag)i.Tag).LayoutShapeType == LayoutShapeTypes.Image && ((LayoutShapeTag)i.Tag).ApplianceInfoUid == outdoorApplianceInfo?.Uid;
                });

                //線に1つでも交点を持つかどうか
                if (line2ShapeBase != null) {

                    SdoPoint startPoint = new SdoPoint(pipeLineOutdoorStartX, pipeLineOutdoorStartY);
                    SdoPoint endPoint = new SdoPoint(pipeLineOutdoorStartX + 5, pipeLineOutdoorStartY);
                    var points = DrawingTools.GetIntersectPoints(line2ShapeBase, startPoint, endPoint);

                    if (points.Any()) {
                        //外機の図形と配管が重なる部分をなくすため始点をずらす
                        currPointX = points.Max(item => item.X);
                    }
                }
            }
            // The line runs from the chosen start to the trunk at X 15.
            SdoLineShape line2Shape = page.Shapes.AddLine(currPointX, pipeLineOutdoorStartY, pipeLineOutdoorVStartX, pipeLineOutdoorStartY, layers.AP_R.Key);
            line2Shape.Refresh();
        }

        /// <summary>
        /// Layout-diagram pipes: each floor container that shows an indoor unit gets its drops and
        /// one horizontal line per row, all joining the trunk drawn last.
        /// </summary>
        private static void AddPipeShapeLayout(int xBlockCount, SdoPage page, Project project, Layers layers) {
            if (IndoorUnitExists(project, project.AcContainer.ActiveSystem)) {
                //floor
                foreach (AcLayoutZoneAppInfoContainer acLayoutZoneAppInfo in project.ViewCache.AcLayoutZoneAppInfosList) {
                    var floor = project.FloorContainer.Items[acLayoutZoneAppInfo.Floor.Uid];
                    if (FloorIndoorUnitExists(floor, project)) {
                        //室内配管縦配管
                        AddPipeIndoorVShapeLayout(xBlockCount, acLayoutZoneAppInfo.Items, floor, page, project, layers);
                    }
                    // Reset per floor so the next floor's rows measure their own rightmost drop.
                    pipeLineIndoorVRightX = 0;
                }
                AddPipeOutdoorShape(page, project, layers, false);
            }
        }
        /// <summary>
        /// 配管(室内)配管縦線描画
        /// </summary>
        private static void AddPipeIndoorVShapeLayout(int xBlockCount, IEnumerable<AcLayoutZoneAppInfo> layoutZoneAppInfoList, Floor floor, SdoPage page, Project project, Layers layers) {
            // Draws drops row by row and, each time the row changes, the horizontal line of the
            // row just finished, from the last drop's end Y and the rightmost drop X; the final
            // row's line is drawn after the loop.
            double startX = 0;
            double endX = acZoneLeftMargin; //startXからの位置
            double height = GetFloorHeight(xBlockCount, floor, project);
            // Holds the end Y of the latest drop; every drop in a row ends at row base + 26, so
            // the last value serves for that row's horizontal line.
            double pipeLineHStartY = 0;
            Guid currZoneUid = Guid.Empty;
            int currRowIndex = -1;
            int floorRowCount = GetFloorRowCount(xBlockCount, floor, project);
            int appCount = 0;
            foreach (AcLayoutZoneAppInfo layoutZoneAppInfo in layoutZoneAppInfoList) {
                // Zone and row changes are tracked exactly as in AddZoneShapeLayout so the X
                // positions match the drawn boxes.
                if (currZoneUid != layoutZoneAppInfo.ZoneUid || currRowIndex != layoutZoneAppInfo.RowIndex) {
                    AcZone zone = project.AcContainer.Zones[layoutZoneAppInfo.ZoneUid];

                    double width = GetZoneWidth(layoutZoneAppInfoList, layoutZoneAppInfo.RowIndex, zone);

                    appCount = 0;
                    if (currRowIndex != layoutZoneAppInfo.RowIndex) {
                        startX = acZoneLeftMargin;
                        // Only rows that produced a drop get a horizontal line;
                        // pipeLineIndoorVRightX stays 0 otherwise.
                        if (pipeLineIndoorVRightX > 0) {
                            AddPipeFloorShapeLayout(pipeLineHStartY, page, project, layers);
                            pipeLineIndoorVRightX = 0;
                        }
                    } else if (currZoneUid != layoutZoneAppInfo.ZoneUid) {
                        startX = endX;
                    }
                    endX = startX + width;

                    currZoneUid = layoutZoneAppInfo.ZoneUid;
                    currRowIndex = layoutZoneAppInfo.RowIndex;
                }
                if (layoutZoneAppInfo.ApplianceInfoUid != Guid.Empty) {
                    var appInfo = GetApplianceInfo(layoutZoneAppInfo.ApplianceInfoUid, project);
                    if (appInfo != null && appInfo.SelectionInfo != null) {
                        // Only AC indoor and outdoor-air-treatment units take part here; appCount
                        // advances only for them, whether or not they are shown on this floor.
                        if (ApplianceGroup.IsAcIndoorAppliance(appInfo.SelectionInfo.Group.EqCategoryCode) || ApplianceGroup.IsOutdoorAirTreatment(appInfo.SelectionInfo.Group.EqCategoryCode)) {
                            ZoneFloor floors = GetAcZoneFloor(project, layoutZoneAppInfo.ZoneUid);
                            bool isShapeExist = IsZoneFloorApplianceShape(appInfo, layoutZoneAppInfo.FloorUid, floors);
                            if (isShapeExist) {
                                double pipeLineY = 0;
                                double pipeLineHeight = 0;
                                if (appInfo.SelectionInfo.Group.AcIndoorLocationType == AcIndoorLocationTypes.天井内) {
                                    pipeLineY = pipeLineIndoorCeilingVStartY;
                                    pipeLineHeight = pipeLineIndoorCeilingVRectY;
                                } else {
                                    pipeLineY = pipeLineIndoorFloorVStartY;
                                    pipeLineHeight = pipeLineIndoorFloorVRectY;
                                }

                                //マーカー描画位置変更
                                //機器の描画
                                double posX = startX + acZoneWidth * appCount + acZoneWidth / 2;
                                if (pipeLineIndoorVRightX < posX) {
                                    pipeLineIndoorVRightX = posX;
                                }

                                // Same row offset as the zone boxes: with 2 rows, a ceiling unit
                                // in row 0 drops from floor height + 19 + 40, and its end Y is
                                // that plus 5 + 2.
                                double posY = height + pipeLineY + floorFullHeight * (floorRowCount - 1 - layoutZoneAppInfo.RowIndex);
                                pipeLineHStartY = posY + pipeLineHeight + 2;

                                //室内機から横線まで引いていた配管を室内機位置で停止
                                var application = page.Shapes.FirstOrDefault(item => item.Tag != null && item.Tag is LayoutShapeTag && ((LayoutShapeTag)item.Tag).LayoutShapeType == LayoutShapeTypes.Image && ((LayoutShapeTag)item.Tag).ApplianceInfoUid == layoutZoneAppInfo.ApplianceInfoUid);
                                // When the unit's figure is on the page, the drop's start moves to
                                // the largest Y where the segment meets the figure, so the line
                                // begins at the figure's edge instead of its middle.
                                if (application != null) {
                                    SdoPoint startPoint = new SdoPoint(posX, posY);
                                    SdoPoint endPoint = new SdoPoint(posX, pipeLineHStartY);

                                    var points = DrawingTools.GetIntersectPoints(application, startPoint, endPoint);
                                    if (points.Any()) {
                                        posY = points.Max(item => item.Y);
                                    }
                                }

                                SdoLineShape shape = page.Shapes.AddLine(posX, posY, posX, pipeLineHStartY, layers.AP_R.Key);
                                shape.Refresh();
                            }
                            // Advances the slot for every qualifying unit so later drops keep
                            // their unit positions.
                            appCount++;
                        }
                    }
                }
            }
            // The last row's horizontal line, which the row-change branch never reaches.
            if (pipeLineIndoorVRightX > 0) {
                AddPipeFloorShapeLayout(pipeLineHStartY, page, project, layers);
                pipeLineIndoorVRightX = 0;
            }
        }
        /// <summary>
        /// 配管(室内)床裏の配管横線描画(レイアウト)
        /// </summary>
        private static void AddPipeFloorShapeLayout(double pipeLineHStartY, SdoPage page, Project project, Layers layers) {
            //床までのY+2で横線配管を引く
            SdoLineShape line2Shape = page.Shapes.AddLine(pipeLineOutdoorVStartX, pipeLineHStartY, pipeLineIndoorVRightX, pipeLineHStartY, layers.AP_R.Key);
            line2Shape.Refresh();

            //室外配管縦線の範囲を決めるためにY座標を保持する
            project.ViewCache.AcPipeLineOutdoorHStartEndYList.Add(pipeLineHStartY);
        }

        /// <summary>
        /// ゾーン領域の追加。
        /// ペアマルチの階が２つにまたがれる仕様変更に伴い、表示範囲の算出方法を変更
        /// </summary>
        private static void AddZoneAreaShape(SdoPage page, Project project, Layers layers, SdoPoint startPoint, double width, Floor floor, AcZone acZone, bool isSelection) {
            //表に表示される四角の描画
            SdoRectangleShape rshape = page.Shapes.AddRectangle(startPoint.X, startPoint.Y, startPoint.X + width, startPoint.Y + acZoneHeight, -1);

            // The zone box is two rectangles: this filled, outline-less one with layer key -1 that
            // carries the tag, and the outline on Z_BLD added next.
            rshape.FillDraw = true;
            rshape.FillColor = DrawingTools.acZoneNotSelectedFillColor;
            rshape.LineDraw = false;

            // Selection tags set IsZone and IsShapeVisible true, so CanAcSelectShape accepts the
            // box.
            if (isSelection) {
                rshape.Tag = new AcShapeTag { Floor = floor, Zone = acZone, IsZone = true, IsShapeVisible = true };
            } else {
                rshape.Tag = new LayoutShapeTag { LayoutShapeType = LayoutShapeTypes.Zone };
            }
            rshape.Refresh();

            //2015/07/08 枠線
            SdoRectangleShape rshape2 = page.Shapes.AddRectangle(startPoint.X, startPoint.Y, startPoint.X + width, startPoint.Y + acZoneHeight,
                layers.Z_BLD.Key);
            rshape2.Refresh();

            ZoneFloor floors = GetAcZoneFloor(project, acZone.Uid);
            string acZoneName = acZone.Name ?? "";
            // A named zone is shown in parentheses on every floor except its bottom one, so the
            // plain name appears only on the bottom floor.
            if (!string.IsNullOrWhiteSpace(acZoneName) && floor.Uid != floors.BottomFloor.Uid) {
                acZoneName = "(" + acZoneName + ")";
            }
            //ゾーン名表示
            SdoTextShape textShape = page.Shapes.AddText(startPoint.X + width / 2, startPoint.Y + acZoneFontStartY, acZoneName, layers.ME_RM.Key);

            textShape.PinType = SdoShapePinTypes.中央;
            textShape.TextFontHeight = acZoneFontHeight;
            textShape.TextHAligin = SdoTextHAlignTypes.中央;
            textShape.TextVAligin = SdoTextVAlignTypes.中央;

            textShape.Refresh();

            //表示したテキストが領域を超えている場合は2行に分ける
            if (textShape.RectRegion.Width > width || textShape.RectRegion.Height > acZoneFontAreaHeight) {

                //2015/07/08　文章を2行に分けて横からはみ出ないように調整する
                int y = (int)Math.Ceiling(acZoneName.Length / 2m);
                // Splits at the rounded-up half: a 5-character name gives y = 3, so "ABC" and "DE"
                // on two lines; decimal division keeps the .5 for Ceiling.
                var c1 = acZoneName.Substring(0, y);
                var c2 = acZoneName.Substring(c1.Length);
                textShape.Text = c1 + Environment.NewLine + c2;

                textShape.Refresh();
            }

            //2015/07/08 無限に文字列が広がることを防ぐ
            //それでも領域を超える場合は領域内に縮小して表示する
            if (textShape.RectRegion.Width > width || textShape.RectRegion.Height > acZoneFontAreaHeight) {
                // If two lines are still wider than the zone or taller than 5, the box is fixed to
                // the zone's width and height 5 and the text shrinks to fit.
                textShape.Width = width;
                textShape.Height = acZoneFontAreaHeight;
                textShape.TextNonAutoSize = true;
                textShape.TextShrinkToFit = true;
                textShape.Refresh();
            }
        }

        /// <summary>
        /// 機器に付与する系統番号。
        /// </summary>
        private static void AddApplianceNumberShape(SdoPage page, Layers layers, SdoPoint startPoint, string name1, string name2) {
            //系統番号の円
            SdoCircleShape cshape = page.Shapes.AddCircle(startPoint.X, startPoint.Y, applianceNumberRadius, layers.MT_NO.Key);

            // The circle is centred on startPoint; a horizontal line through its centre divides
            // it, name1 is placed at +2 and name2 at -2 in Y.
            cshape.PinType = SdoShapePinTypes.中央;
            cshape.Refresh();

            //系統区切り記載線の作成。RectangleShapeでは1px誤差が発生したため、LineShapeで対応
            SdoLineShape lineShape = page.Shapes.AddLine(startPoint.X - applianceNumberRadius, startPoint.Y, startPoint.X + applianceNumberRadius, startPoint.Y,
                layers.MT_NO.Key);
            lineShape.Refresh();

            //2014/11/28 テキストを区切り線の上と下に記入できるように変更
            //2015/07/07 系統番号の複数行対応
            SdoTextShape textShape = page.Shapes.AddText(startPoint.X, startPoint.Y + applianceNumberFontAreaOffset, name1 == null ? "" : name1, layers.MT_NO.Key);

            // A null name becomes empty text; the box is fixed at 9.4 by 2 and the font shrinks to
            // fit, so long numbers stay within the circle's width of 10.
            textShape.PinType = SdoShapePinTypes.中央;
            textShape.Width = applianceNumberFontAreaWidth;
            textShape.Height = applianceNumberFontAreaHeight;
            textShape.TextFontHeight = applianceNumberFontHeight;
            textShape.TextNonAutoSize = true;
            textShape.TextShrinkToFit = true;
            textShape.TextHAligin = SdoTextHAlignTypes.中央;
            textShape.TextVAligin = SdoTextVAlignTypes.中央;
            textShape.Refresh();

            //2015/07/07 系統番号の複数行対応
            SdoTextShape textShape2 = page.Shapes.AddText(startPoint.X, startPoint.Y - applianceNumberFontAreaOffset, name2 == null ? "" : name2, layers.MT_NO.Key);

            textShape2.PinType = SdoShapePinTypes.中央;
            textShape2.Width = applianceNumberFontAreaWidth;
            textShape2.Height = applianceNumberFontAreaHeight;

            textShape2.TextFontHeight = applianceNumberFontHeight;
            textShape2.TextNonAutoSize = true;
            textShape2.TextShrinkToFit = true;
            textShape2.TextHAligin = SdoTextHAlignTypes.中央;
            textShape2.TextVAligin = SdoTextVAlignTypes.中央;
            textShape2.Refresh();
        }

        /// <summary>
        /// 機器の追加
        /// isIndoorUnitはtrue :室内機、false:室外機
        /// </summary>
        private static void AddApplianceShape(SdoPage page, Project project, Layers layers, SdoPoint startPoint, Floor floor, AcZone acZone, ApplianceInfo applianceInfo, bool isIndoorUnit, bool isSelection, bool isVisible, LayoutShapeTypes layoutShapeType = LayoutShapeTypes.Default) {
            // Indoor units are 8 by 8, outdoor units 10 by 10. The rectangle is always added; what
            // else is added depends on isSelection and isVisible.
            double width = isIndoorUnit ? indoorUnitWidth : outdoorUnitWidth;
            double height = isIndoorUnit ? indoorUnitHeight : outdoorUnitHeight;
            SdoRectangleShape rshape = page.Shapes.AddRectangle(startPoint.X, startPoint.Y, startPoint.X + width, startPoint.Y + height, -1);
            rshape.FillDraw = true;
            rshape.FillColor = DrawingTools.applianceNotSelectedFillColor;
            rshape.LineDraw = false;
            // Selection diagram: the rectangle carries the tag, and an image shape of the same
            // size is added over it.
            if (isSelection) {
                if (isIndoorUnit) {
                    // IsZone is false for indoor units, which tells their tags apart from zone
                    // boxes.
                    var tag = new AcShapeTag { Floor = floor, Zone = acZone, ApplianceInfo = applianceInfo, IsZone = !isIndoorUnit, IsShapeVisible = isVisible };
                    // Units whose group is a heat exchanger or outdoor-air treatment are flagged
                    // on the tag.
                    if (applianceInfo?.SelectionInfo != null && ApplianceGroup.IsHeatExchangerOrOutdoorAirTreatment(applianceInfo.SelectionInfo.Group.EqCategoryCode)) {
                        tag.IsHeatExchangerOrOutdoorAirTreatment = true;
                    }
                    rshape.Tag = tag;
                } else {
                    rshape.Tag = new AcOutdoorShapeTag { ApplianceInfo = applianceInfo };
                }
                var sz = new SdoSize(width, height);
                Bitmap bitm = null;
                // Hidden slots get no bitmap, and the image shape is still added with a null one.
                // Shown units use the unit's FigureImage, or for a null applianceInfo the system's
                // outdoor figure, falling back to the none-figure bitmap.
                if (isVisible) {
                    if (applianceInfo != null) {
                        bitm = applianceInfo.SelectionInfo?.FigureImage;
                    } else {
                        bitm = project.AcContainer.ActiveSystem?.OutdoorSelectionInfo?.FigureImage;
                    }

                    if (bitm == null) {
                        bitm = ApplianceFigureInfo.GetNoneFigureBitmap();
                    }
                }

                SdoImageShape imageShape = page.Shapes.AddImage(startPoint, sz, bitm, -1);

                imageShape.Refresh();

                // Only the outdoor image is cached, for AddPageShapes to reorder.
                if (!isIndoorUnit) {
                    project.ViewCache.AcOutdoorUnitImage = imageShape;
                }
            }
            //機器のレイアウト図面追加
            else if (isVisible) {

                // Layout diagram, shown units only: the rectangle gets the layout type passed in,
                // and a copy of the unit's group figure is placed over it.
                rshape.Tag = new LayoutShapeTag { LayoutShapeType = layoutShapeType };
                //2.機器
                var layoutShapeTag = new LayoutShapeTag { ApplianceInfoUid = applianceInfo != null ? applianceInfo.Uid : Guid.Empty, LayoutShapeType = LayoutShapeTypes.Image };
                SdoGroupShape groupShape = null;
                if (applianceInfo != null) {
                    groupShape = applianceInfo.SelectionInfo?.FigureGroupShapeAC;
                } else {
                    groupShape = project.AcContainer.ActiveSystem?.OutdoorSelectionInfo?.FigureGroupShapeAC;
                }
                if (groupShape == null) {
                    groupShape = ApplianceFigureInfo.GetNoneGroupShape();
                }
                //2015/09/17 図面線情報圧縮改修対応
                List<SdoLayer> addedLayers = null;
                // AddShapeCopy copies the figure onto the page with layer AS_CN; the TopMost of
                // its first copied shape is what gets scaled and tagged.
                SdoShapeList shapes = page.Shapes.AddShapeCopy(groupShape, layers.AS_CN, ref addedLayers, true);
                SdoShape shape = shapes[0].TopMost();
                //四角に図形を合わせる

                SdoRectRegion rectRegion = rshape.RectRegion;
                // Uniform scale that fits the figure inside the rectangle: a 16 by 8 figure in an
                // 8 by 8 rectangle gets min(0.5, 1) = 0.5 and becomes 8 by 4, then is centred on
                // the rectangle.
                double scale = Math.Min(rectRegion.Width / shape.Width, rectRegion.Height / shape.Height);
                shape.ChangeScale(rectRegion.ToPoint1(), scale, scale);
                shape.Pin = rectRegion.Center;
                shape.PinType = SdoShapePinTypes.中央;
                // This Image tag with the ApplianceInfoUid is what the pipe methods search for to
                // start lines at the figure's edge.
                shape.Tag = layoutShapeTag;
                shape.Refresh();
            }

            rshape.Refresh();
        }

        /// <summary>
        /// 天井線
        /// </summary>
        private static void AddCeilingShape(SdoPage page, Layers layers, SdoPoint startPoint, double width) {
            //天井線
            SdoLineShape line2Shape = page.Shapes.AddLine(startPoint.X, startPoint.Y,
                    startPoint.X + width, startPoint.Y, layers.Z_BLD.Key);

            line2Shape.Refresh();
        }

        /// <summary>
        /// 機器にユニット台数表記を付与する。
        /// </summary>
        private static void AddUnitCountShape(SdoPage page, Layers layers, SdoPoint startPoint, string text) {
            // The count text is centred on startPoint on the number layer.
            SdoTextShape textShape1 = page.Shapes.AddText(startPoint.X, startPoint.Y, text, layers.MT_NO.Key);

            textShape1.PinType = SdoShapePinTypes.中央;
            textShape1.TextFontHeight = unitCountFontHeight;

            textShape1.TextHAligin = SdoTextHAlignTypes.中央;
            textShape1.TextVAligin = SdoTextVAlignTypes.中央;
            textShape1.Refresh();
        }

        /// <summary>
        /// ペアマルチ(多空調機)に設置場所を表記する。
        /// </summary>
        private static void AddVSystemInstallationShape(SdoPage page, Layers layers, SdoPoint startPoint, Project project, Floor drawFloor, VSystem vSystem) {
            // The label comes from the installation room or, without one, the installation floor;
            // it is left out when the room is among the rooms linked to the system, when the room
            // or floor is not found, or when neither uid is set.
            if (project == null || vSystem == null) return;

            string installationRoomName = null;
            if (vSystem.InstallationRoomUid != null) {
                var roomUid = vSystem.InstallationRoomUid ?? Guid.Empty;
                var acRoomUids = project.VContainer.GetSystemLinkRoomUids(vSystem);
                if (!acRoomUids.Any(x => x == roomUid)) {
                    var room = project.RoomContainer.Items.TryItem(roomUid);
                    if (room != null) {
                        var floor = project.FloorContainer.Items.TryItem(room.FloorUid);
                        // The floor name is prefixed only when the room lies on another floor than
                        // the one being drawn, e.g. a room on 3F seen from 1F becomes "3F" plus a
                        // space and the room name.
                        if (floor != null && floor != drawFloor) {
                            installationRoomName = floor.Name + " " + room.Name;
                        } else {
                            installationRoomName = room.Name;
                        }
                    }
                }
            } else if (vSystem.InstallationFloorUid != null) {
                var floor = project.FloorContainer.Items.TryItem(vSystem.InstallationFloorUid ?? Guid.Empty);
                if (floor != null) installationRoomName = floor.Name;
            }
            if (installationRoomName == null) return;

            // Final text is "設置場所: " plus the name, in an 18 by 2 box that shrinks to fit.
            installationRoomName = "設置場所: " + installationRoomName;
            SdoTextShape textShape = page.Shapes.AddText(startPoint.X, startPoint.Y, installationRoomName, layers.MT_NO.Key);
            textShape.PinType = SdoShapePinTypes.中央;
            textShape.Width = vSystemInstallationTextFontAreaWidth;
            textShape.Height = vSystemInstallationTextFontAreaHeight;
            textShape.TextFontHeight = vSystemInstallationTextFontHeight;
            textShape.TextNonAutoSize = true;
            textShape.TextShrinkToFit = true;
            textShape.TextHAligin = SdoTextHAlignTypes.中央;
            textShape.TextVAligin = SdoTextVAlignTypes.中央;
            textShape.Refresh();
        }

        /// <summary>
        /// Draws the frame on ME_CHTL from the left and bottom margins to the paper size less the
        /// right and top margins.
        /// </summary>
        public static void AddOuterFrameShape(bool isA1, SdoPage page, Layers layers) {
            SdoRectangleShape shape;
            if (isA1) {
                shape = page.Shapes.AddRectangle(outerFrameLeftMarginA1, outerFrameBottomMarginA1,
                    paperXSizeA1 - outerFrameRightMarginA1,
                    paperYSizeA1 - outerFrameTopMarginA1, layers.ME_CHTL.Key);
            } else {
                shape = page.Shapes.AddRectangle(outerFrameLeftMarginA2, outerFrameBottomMarginA2,
                    paperXSizeA2 - outerFrameRightMarginA2,
                    paperYSizeA2 - outerFrameTopMarginA2, layers.ME_CHTL.Key);
            }

            shape.Refresh();
        }

        /// <summary>
        /// Adds a large rectangle around the block grid to ViewBackShapes with layer key -1. For A1
        /// it spans X -659.5 to 1500.5 and Y -400 to 1040: one grid width and height before the
        /// frame's corner and two after it.
        /// </summary>
        public static void AddTmpAreaFrameShape(bool isA1, SdoPage page) {

            //A1用の設置
            int xBlockCount = isA1 ? xBlockCountA1 : xBlockCountA2;
            int yBlockCount = isA1 ? yBlockCountA1 : yBlockCountA2;
            //最大値分 図面の外枠線を引いておく
            SdoRectangleShape shape;
            if (isA1) {
                shape = page.ViewBackShapes.AddRectangle(
                    outerFrameLeftMarginA1 - 1 * blockWidth * xBlockCount,
                    outerFrameBottomMarginA1 - 1 * blockHeight * yBlockCount,
                    outerFrameLeftMarginA1 + 1 * blockWidth * xBlockCount * 2,
                    outerFrameBottomMarginA1 + 1 * blockHeight * yBlockCount * 2, -1);
            } else {
                shape = page.ViewBackShapes.AddRectangle(
                    outerFrameLeftMarginA2 - 1 * blockWidth * xBlockCount,
                    outerFrameBottomMarginA2 - 1 * blockHeight * yBlockCount,
                    outerFrameLeftMarginA2 + 1 * blockWidth * xBlockCount * 2,
                    outerFrameBottomMarginA2 + 1 * blockHeight * yBlockCount * 2, -1);
            }

            shape.Refresh();
        }

        /// <summary>
        /// 図面内のブロック線の描画
        /// </summary>
        public static void AddInnerGridShape(bool isA1, SdoPage page, SdoLayer layer, IEnumerable<AcSystemLayoutBlockInfo> layoutBlockInfos) {

            // Vertical lines first, then horizontal; both leave out the parts covered by blocks
            // that span across them.
            AddVInnerGridShape(isA1, page, layer, layoutBlockInfos);
            AddHInnerGridShape(isA1, page, layer, layoutBlockInfos);
        }

        /// <summary>
        /// Draws the xBlockCount - 1 vertical lines between block columns, leaving out the rows
        /// where a block or a multi-block system spans over the line; free rows are gathered into
        /// runs and each run becomes one segment.
        /// </summary>
        private static void AddVInnerGridShape(bool isA1, SdoPage page, SdoLayer layer, IEnumerable<AcSystemLayoutBlockInfo> layoutBlockInfos) {
            int xBlockCount = isA1 ? xBlockCountA1 : xBlockCountA2;
            int yDefaultCount = isA1 ? yBlockCountA1 : yBlockCountA2;

            //drawのX座標起点
            double startPointX = isA1 ? outerFrameLeftMarginA1 : outerFrameLeftMarginA2;
            double startPointY = isA1 ? outerFrameBottomMarginA1 : outerFrameBottomMarginA2;

            List<DivSystemInfo> tgtSystemList = new List<DivSystemInfo>();
            // Systems with more than one block among those no taller than the default row count
            // become DivSystemInfo ranges: X from their smallest to largest BlockXIndex, Y from
            // the first block's BlockYIndex minus yDefaultCount - 1 up to that index, e.g. 0 to 3
            // for index 3 on A1.
            if (layoutBlockInfos.Any(item => item.BlockYCount <= yDefaultCount)) {
                var groups = layoutBlockInfos.Where(item => item.BlockYCount <= yDefaultCount).GroupBy(item => item.SystemUid);
                var beginSystemCount = groups.Max(item => item.Count());
                if (beginSystemCount > 1) {
                    foreach (var systems in groups.Where(item => item.Count() > 1)) {
                        DivSystemInfo divInfo = new DivSystemInfo();
                        divInfo.StartIndexX = systems.Min(item => item.BlockXIndex);
                        divInfo.EndIndexX = systems.Max(item => item.BlockXIndex);
                        divInfo.StartIndexY = systems.ElementAt(0).BlockYIndex - yDefaultCount + 1;
                        divInfo.EndIndexY = systems.ElementAt(0).BlockYIndex;
                        tgtSystemList.Add(divInfo);
                    }
                }
            }

            for (int lineIndex = 0; lineIndex < (xBlockCount - 1); lineIndex++) {
                // Line n sits at the frame's left edge + 180 * (n + 1), between columns n and n +
                // 1.
                double lineX = startPointX + blockWidth * (lineIndex + 1);
                List<GridLineInfo> lineInfoList = new List<GridLineInfo>();
                bool isPrevLineCreated = false;
                int lineItemCount = 0;
                int lineStartIndex = -1;
                // Only blocks that start at or left of this line's column and fit the default
                // height can cross it.
                var tgtSystems = layoutBlockInfos.Where(item => item.BlockXIndex <= lineIndex && item.BlockYCount <= yDefaultCount);
                for (int index = 0; index < yDefaultCount; index++) {
                    // A row is blocked if a recorded system's X range straddles the line, or a
                    // block starting at or before column lineIndex reaches column lineIndex + 1
                    // and covers this row (rows BlockYIndex - BlockYCount + 1 to BlockYIndex).
                    if (tgtSystemList.Any(item => item.StartIndexX <= lineIndex && lineIndex < item.EndIndexX
                        && item.StartIndexY <= index && index <= item.EndIndexY) || tgtSystems.Any(item => item.BlockXIndex + item.BlockXCount - 1 >= lineIndex + 1 && item.BlockYIndex - item.BlockYCount + 1 <= index && index <= item.BlockYIndex)) {
                        // Reaching a blocked row closes the current run of free rows, if one is
                        // open.
                        if (lineStartIndex > -1) {
                            GridLineInfo lineInfo = new GridLineInfo();
                            lineInfo.StartIndex = lineStartIndex;
                            lineInfo.BlockCount = lineItemCount;
                            lineInfoList.Add(lineInfo);
                            isPrevLineCreated = true;
                            lineItemCount = 0;
                            lineStartIndex = -1;
                        }
                        continue;
                    }
                    lineItemCount++;
                    if (lineStartIndex == -1) {
                        lineStartIndex = index;
                    }
                    isPrevLineCreated = false;
                }
                // A run still open after the last row is closed here.
                if ((!isPrevLineCreated) && lineStartIndex > -1) {
                    GridLineInfo lineInfo = new GridLineInfo();
                    lineInfo.StartIndex = lineStartIndex;
                    lineInfo.BlockCount = lineItemCount;
                    lineInfoList.Add(lineInfo);
                }
                // lineItemCount equals yDefaultCount only when no row was blocked, since a blocked
                // row resets it; then one full-height line is drawn.
                if (lineItemCount == yDefaultCount) {
                    //全row書ける場合
                    SdoLineShape shape = page.Shapes.AddLine(lineX, startPointY, lineX, startPointY + blockHeight * yDefaultCount, layer.Key);
                    shape.Refresh();
                    continue;
                }
                //一部欠けが出るので、分割して描画する。
                for (int lineInfoListIndex = 0; lineInfoListIndex < lineInfoList.Count; lineInfoListIndex++) {
                    SdoLineShape shape = page.Shapes.AddLine(lineX,
                        startPointY + blockHeight * lineInfoList[lineInfoListIndex].StartIndex,
                        lineX,
                        startPointY + blockHeight * (lineInfoList[lineInfoListIndex].StartIndex + lineInfoList[lineInfoListIndex].BlockCount),
                        layer.Key);
                    shape.Refresh();
                }
            }
        }

        /// <summary>
        /// Horizontal counterpart: yDefaultCount - 1 lines between block rows at the frame's bottom
        /// + 120 * (n + 1), each split into runs of free columns.
        /// </summary>
        private static void AddHInnerGridShape(bool isA1, SdoPage page, SdoLayer layer, IEnumerable<AcSystemLayoutBlockInfo> layoutBlockInfos) {
            int xBlockCount = isA1 ? xBlockCountA1 : xBlockCountA2;
            int yDefaultCount = isA1 ? yBlockCountA1 : yBlockCountA2;

            //drawのX座標起点
            double startPointX = isA1 ? outerFrameLeftMarginA1 : outerFrameLeftMarginA2;
            double startPointY = isA1 ? outerFrameBottomMarginA1 : outerFrameBottomMarginA2;

            List<DivSystemInfo> tgtSystemList = new List<DivSystemInfo>();
            if (layoutBlockInfos.Any(item => item.BlockYCount <= yDefaultCount)) {
                var groups = layoutBlockInfos.Where(item => item.BlockYCount <= yDefaultCount).GroupBy(item => item.SystemUid);
                var beginSystemCount = groups.Max(item => item.Count());
                if (beginSystemCount > 1) {
                    foreach (var systems in groups.Where(item => item.Count() > 1)) {
                        DivSystemInfo divInfo = new DivSystemInfo();
                        divInfo.StartIndexX = systems.Min(item => item.BlockXIndex);
                        divInfo.EndIndexX = systems.Max(item => item.BlockXIndex);
                        divInfo.StartIndexY = systems.ElementAt(0).BlockYIndex - yDefaultCount + 1;
                        divInfo.EndIndexY = systems.ElementAt(0).BlockYIndex;
                        tgtSystemList.Add(divInfo);
                    }
                }
            }

            for (int lineIndex = 0; lineIndex < (yDefaultCount - 1); lineIndex++) {
                double lineY = startPointY + blockHeight * (lineIndex + 1);
                List<GridLineInfo> lineInfoList = new List<GridLineInfo>();
                bool isPrevLineCreated = false;
                int lineItemCount = 0;
                int lineStartIndex = -1;

                // Only blocks whose lowest row is at or below line n can cross it; such a block
                // blocks a column when it covers that column and its top row BlockYIndex lies
                // above the line.
                var tgtSystems = layoutBlockInfos.Where(item => (item.BlockYIndex - item.BlockYCount + 1) <= lineIndex && item.BlockYCount <= yDefaultCount);
                for (int index = 0; index < xBlockCount; index++) {
                    // A recorded system blocks columns strictly between its StartIndexX and
                    // EndIndexX when the line lies from StartIndexY up to below EndIndexY.
                    if (tgtSystemList.Any(item => item.StartIndexX < index && index < item.EndIndexX
                        && item.StartIndexY <= lineIndex && lineIndex < item.EndIndexY) || tgtSystems.Any(item => item.BlockXIndex <= index && index <= item.BlockXIndex + item.BlockXCount - 1 && item.BlockYIndex >= lineIndex + 1)) {
                        if (lineStartIndex > -1) {
                            GridLineInfo lineInfo = new GridLineInfo();
                            lineInfo.StartIndex = lineStartIndex;
                            lineInfo.BlockCount = lineItemCount;
                            lineInfoList.Add(lineInfo);
                            isPrevLineCreated = true;
                            lineItemCount = 0;
                            lineStartIndex = -1;
                        }
                        continue;
                    }
                    lineItemCount++;
                    if (lineStartIndex == -1) {
                        lineStartIndex = index;
                    }
                    isPrevLineCreated = false;
                }
                if ((!isPrevLineCreated) && lineStartIndex > -1) {
                    GridLineInfo lineInfo = new GridLineInfo();
                    lineInfo.StartIndex = lineStartIndex;
                    lineInfo.BlockCount = lineItemCount;
                    lineInfoList.Add(lineInfo);
                }
                if (lineItemCount == xBlockCount) {
                    //全row書ける場合
                    SdoLineShape shape = page.Shapes.AddLine(startPointX, lineY, startPointX + blockWidth * xBlockCount, lineY, layer.Key);
                    shape.Refresh();
                    continue;
                }
                //一部欠けが出るので、分割して描画する。
                for (int lineInfoListIndex = 0; lineInfoListIndex < lineInfoList.Count; lineInfoListIndex++) {
                    SdoLineShape shape = page.Shapes.AddLine(startPointX + blockWidth * lineInfoList[lineInfoListIndex].StartIndex,
                        lineY,
                        startPointX + blockWidth * (lineInfoList[lineInfoListIndex].StartIndex + lineInfoList[lineInfoListIndex].BlockCount),
                        lineY,
                        layer.Key);
                    shape.Refresh();
                }
            }
        }

        /// <summary>
        /// 系統区切り記号描画
        /// </summary>
        public static void AddDivArc(SdoPage page, Layers layers, SdoPoint targetPoint) {
            //左半弧を描画
            SdoArcShape arcShapeRight = page.Shapes.AddArc(new SdoPoint(0, 0), divArcLeftRadius, divArcLeftStartRadian, divArcLeftEndRadian, layers.AP_R.Key);
            //右半弧を描画

            //2015/07/16 円が数字と被らないように移行
            SdoArcShape arcShapeLight = page.Shapes.AddArc(new SdoPoint(0, 0), divArcRightRadius, divArcRightStartRadian, divArcRightEndRadian, layers.AP_R.Key);

            // Both arcs are made at the origin with radius 5 over the angles held in the div-arc
            // fields; the second is shifted by (5.22, 8.5) before both are grouped.
            arcShapeLight.MoveOffset(divArcRightOffsetX, divArcRightOffsetY);

            arcShapeRight.Refresh();
            arcShapeLight.Refresh();

            SdoShapeList shapes = new SdoShapeList();
            shapes.Add(arcShapeRight);
            shapes.Add(arcShapeLight);

            //2つの半弧をグループ化する
            SdoGroupShape groupShape = page.Shapes.AddGroup(shapes, layers.AP_R.Key);

            // The group is pinned at its centre and moved by targetPoint on AP_R.
            groupShape.PinType = SdoShapePinTypes.中央;
            groupShape.MoveOffset(targetPoint);
            groupShape.Refresh();
        }

        /// <summary>
        /// 系統名称描画
        /// </summary>
        public static void AddSystemNameShape(SdoPage page, SdoLayer layer, SdoPoint targetPoint, AcSystem system, bool isDiv = false) {
            // With isDiv only the Number is shown; otherwise Number and Name joined by a space and
            // trimmed, so a null Name leaves just the Number and two nulls give an empty string.
            string systemName;
            if (isDiv) {
                systemName = system.Number;
            } else {
                systemName = system.Number + " " + system.Name;
                systemName = systemName.Trim();
            }

            // Empty text adds no shape; otherwise the text gets the "※ " prefix, is created at the
            // origin and then moved by targetPoint.
            if (!string.IsNullOrEmpty(systemName)) {

                //系統名称テキストデータ作成
                SdoTextShape textShape = page.Shapes.AddText(new SdoPoint(0, 0), systemNamePrefix + systemName, layer.Key);

                //系統区切りのテキストの座標はデフォルトのオブジェクト座標とする
                if (isDiv) {
                    // Divider names use the 中央 pin and font 2 and stay untagged; ordinary names
                    // use the 左下 pin, font 2.5 and a SystemName tag with the system's Uid.
                    textShape.PinType = SdoShapePinTypes.中央;
                    textShape.TextFontHeight = divSystemFontHeight;
                } else {
                    textShape.PinType = SdoShapePinTypes.左下;
                    textShape.TextFontHeight = systemFontHeight;
                    textShape.Tag = new LayoutShapeTag {
                        LayoutShapeType = LayoutShapeTypes.SystemName,
                        SystemUid = system.Uid
                    };
                }
                textShape.TextHAligin = SdoTextHAlignTypes.中央;
                textShape.TextVAligin = SdoTextVAlignTypes.中央;

                textShape.LineDraw = false;

                textShape.MoveOffset(targetPoint.X, targetPoint.Y, true);

                textShape.Refresh();
            }
        }

        /// <summary>
        /// サブウィンドウでのアクティブ時の描画。
        /// </summary>
        public static void AddGuideShape(SdoPage page, SdoRectRegion rectRegion) {

            //サブウィンドウでライン線位置表示
            var layer = page.Layers.ItemOfText("AS-CN");
            // Guide rectangle among the front view shapes, on the layer found by the text "AS-CN":
            // grey, dashed, line width 3.
            SdoRectangleShape shape = page.ViewFrontShapes.AddRectangle(
                rectRegion.X1, rectRegion.Y1,
                rectRegion.X2, rectRegion.Y2,
                layer.Key);
            shape.LineColor = Color.Gray;
            shape.LineStyle = DashStyle.Dash;
            shape.LineWidth = guideLineWidth;
            shape.Refresh();
        }

        /// <summary>
        /// サブウィンドウでの系統選択時の描画。
        /// </summary>
        public static void AddSystemAreaShape(SdoPage page, SdoRectRegion rectRegion, Guid systemUid) {
            // Filled highlight among the front view shapes with layer key -1, tagged SystemArea
            // with the given system uid so it can be found by system.
            SdoRectangleShape shape = page.ViewFrontShapes.AddRectangle(rectRegion.X1, rectRegion.Y1, rectRegion.X2, rectRegion.Y2, -1);

            shape.FillDraw = true;
            shape.FillColor = DrawingTools.systemSelectedFillColor;
            shape.Tag = new LayoutShapeTag { LayoutShapeType = LayoutShapeTypes.SystemArea, SystemUid = systemUid };
            shape.Refresh();
        }
        #endregion

        #region その他メソッド

        /// <summary>
        /// そのフロアの高さを出す（前フロアまでの積み重ねで決める）
        /// </summary>
        private static double GetFloorHeight(int xBlockCount, Floor floor, Project project) {
            // Sums the floors listed before floor: 40 per row for floors with active zones or the
            // outdoor unit, 10 for a floor first in its empty run or in no run, 0 for later floors
            // of a run. Example: B1 (empty), 1F (zones, 1 row), 2F and 3F (one run), then 4F gives
            // 10 + 40 + 10 + 0 = 60. A null floor sums every floor.
            double height = 0;
            int rowCount = 1;
            foreach (Floor showFloor in project.FloorContainer.Items) {
                if (floor != null && showFloor == floor) {
                    break;
                }

                // Row counts exceed 1 only in the layout diagram, where wrapped zones stack extra
                // rows on a floor.
                if ((IsZoneExists(showFloor, project)) || (project.AcContainer.ActiveSystem.OutdoorFloorUid == showFloor.Uid)) {
                    rowCount = GetFloorRowCount(xBlockCount, showFloor, project);
                    height += floorFullHeight * rowCount;
                } else if (GetNonZoneFloorListIndex(showFloor, project) == 0) {
                    //2015/07/16　床を上げる処理を追加
                    height += floorHeight;
                }
            }

            return height;
        }

        /// <summary>
        /// そのフロアにゾーンが存在するかどうか
        /// </summary>
        private static bool IsZoneExists(Floor floor, Project project) {
            return GetFloorZones(floor, project).Any();
        }

        /// <summary>
        /// 室内機が存在するかどうか
        /// </summary>
        private static bool IndoorUnitExists(Project project, AcSystem system) {

            // True when the system has an AC appliance, or a V appliance with SelectionInfo whose
            // group is outdoor-air treatment.
            var informations = ApplianceContainer.GetApplianceInfos(project, system, false);
            return informations.Any(info => (info.IsAcAppliance) || (info.IsVAppliance && info.SelectionInfo != null && ApplianceGroup.IsOutdoorAirTreatment(info.SelectionInfo.Group.EqCategoryCode)));
        }

        /// <summary>
        /// 室外機が存在するかどうか
        /// </summary>
        private static bool FloorOutdoorUnitExists(Floor floor, Project project) {
            // True only for a non-null floor that is the active system's outdoor floor.
            bool exists = false;
            if (floor != null) {
                if (project.AcContainer.ActiveSystem.OutdoorFloorUid == floor.Uid) {
                    exists = true;
                }
            }
            return exists;
        }

        /// <summary>
        /// フロアで接続する室内機器が存在するかどうか
        /// </summary>
        private static bool FloorIndoorUnitExists(Floor floor, Project project) {
            // Gathers the zone appliances of this floor's active zones that
            // IsZoneFloorApplianceShape places on this floor, then applies the same unit filter as
            // IndoorUnitExists; units of a multi-floor zone count only on the floor that shows
            // them.
            var informations = new List<ApplianceInfo>();
            var zones = GetFloorZones(floor, project);
            foreach (AcZone zone in zones) {
                ZoneFloor floors = GetAcZoneFloor(project, zone.Uid);
                var appliances = ApplianceContainer.GetZoneApplianceInfos(project, zone.Uid, true);
                foreach (ApplianceInfo appliance in appliances) {
                    bool isShapeExist = IsZoneFloorApplianceShape(appliance, floor.Uid, floors);
                    if (isShapeExist) {
                        informations.Add(appliance);
                    }
                }
            }
            return informations.Any(info => (info.IsAcAppliance) || (info.IsVAppliance && info.SelectionInfo != null && ApplianceGroup.IsOutdoorAirTreatment(info.SelectionInfo.Group.EqCategoryCode)));
        }

        /// <summary>階に引き当てたゾーンのゾーンリスト</summary>
        public static IEnumerable<AcZone> GetFloorZones(Floor floor, Project project, bool isAirCondition = false) {
            // Zones on the floor that belong to the active system; with isAirCondition, only those
            // linked through AcContainer.Rooms to a room with IsAirCondition set. The query is
            // lazy and runs again on each enumeration.
            var res = AcContainer.GetFloorZones(project, floor.Uid).Where(acZone => acZone.SystemUid == project.AcContainer.ActiveSystem.Uid);
            if (isAirCondition) {
                res = res.Where(item => project.AcContainer.Rooms.Any(arm => arm.ZoneUid == item.Uid && arm.Room.IsAirCondition));
            }
            return res;
        }

        /// <summary>すべての階毎の、ゾーン横幅合計のうち最大値</summary>
        private static double GetMaxZoneWidthTotal(Project project) {
            // Largest per-floor sum of zone widths: a floor with zones of 3 and 2 units (60 + 40)
            // and another with one zone of 4 (80) give 100.
            double maxZoneWidthTotal = 0;
            foreach (Floor floor in project.FloorContainer.Items) {
                double zoneWidthTotal = GetZoneWidthTotal(floor, project);
                if (maxZoneWidthTotal < zoneWidthTotal) {
                    maxZoneWidthTotal = zoneWidthTotal;
                }
            }
            return maxZoneWidthTotal;

        }

        private static double GetMaxZoneWidthTotalLayout(Project project) {
            double maxZoneWidthTotal = 0;
            // Layout counterpart: for each floor with items, the largest item count in any row
            // times 20; placeholder items count as one slot.
            foreach (var layoutZoneAppInfoContainer in project.ViewCache.AcLayoutZoneAppInfosList.Where(item => item.Items.Any())) {
                int count = layoutZoneAppInfoContainer.Items.GroupBy(item => item.RowIndex).Max(item => item.Count());
                double zoneWidthTotal = acZoneWidth * count;
                if (maxZoneWidthTotal < zoneWidthTotal) {
                    maxZoneWidthTotal = zoneWidthTotal;
                }
            }
            return maxZoneWidthTotal;
        }
        /// <summary>ゾーン横幅合計</summary>
        private static double GetZoneWidthTotal(Floor floor, Project project) {
            var zones = GetFloorZones(floor, project);
            double zoneWidthTotal = 0;
            foreach (AcZone zone in zones) {
                zoneWidthTotal += GetZoneWidth(zone, project);
            }
            return zoneWidthTotal;
        }

        private static double GetZoneWidth(IEnumerable<AcLayoutZoneAppInfo> layoutZoneAppInfoList, int rowIndex, AcZone acZone) {
            // Counts the zone's items in the given row, so each row segment of a wrapped zone gets
            // its own width.
            int appCount = layoutZoneAppInfoList.Count(item => item.RowIndex == rowIndex && item.ZoneUid == acZone.Uid);
            //配設機器が0件の場合、空間があるのでボックス1つ分の幅をとる
            if (appCount == 0) {
                appCount = 1;
            }
            return acZoneWidth * appCount;
        }

        /// <summary>ゾーン横幅(横幅で使用している機器数分)</summary>
        private static double GetZoneWidth(AcZone acZone, Project project) {
            //機器数を取得する
            int appCount = GetZoneApplianceInfoList(acZone, project).Count();
            //配設機器が0件の場合、空間があるのでボックス1つ分の幅をとる
            if (appCount == 0) {
                appCount = 1;
            }
            return acZoneWidth * appCount;
        }

        /// <summary> ゾーンの配設機器情報リストを取得する </summary>
        public static IEnumerable<ApplianceInfo> GetZoneApplianceInfoList(AcZone acZone, Project project) {
            // Order sets the slots: AC appliances first, then V appliances with SelectionInfo that
            // are outdoor-air treatment, then V appliances with heat-exchange function not already
            // in the list. A null zone gives an empty list.
            List<ApplianceInfo> applianceList = new List<ApplianceInfo>();
            if (acZone != null) {
                var applianceInfos = ApplianceContainer.GetZoneApplianceInfos(project, acZone.Uid, true);
                applianceList.AddRange(applianceInfos.Where(info => info.IsAcAppliance));   //室内機(除湿機含む)
                applianceList.AddRange(applianceInfos.Where(info => ((info.IsVAppliance && info.SelectionInfo != null && ApplianceGroup.IsOutdoorAirTreatment(info.SelectionInfo.Group.EqCategoryCode)))));

                //2015/11/06 熱交換換気も室内機描画対応
                foreach (var appinfo in applianceInfos.Where(info => ((info.IsVAppliance && info.SelectionInfo != null && ApplianceGroup.HasHeatExchangeFunction(info.SelectionInfo.Group.EqCategoryCode))))) {
                    if (!applianceList.Contains(appinfo)) applianceList.Add(appinfo);
                }
            }
            return applianceList;
        }
        /// <summary>
        /// Returns the info only when it exists and has SelectionInfo, so callers may use
        /// SelectionInfo.Group without their own check.
        /// </summary>
        private static ApplianceInfo GetApplianceInfo(Guid uid, Project project) {
            //選択情報のない機器は返さない
            var appInfo = project.ApplianceContainer.AppInfos.TryItem(uid);
            if (appInfo?.SelectionInfo == null) appInfo = null;
            return appInfo;
        }
        /// <summary>
        /// Decides on which floor of a zone a unit appears: ceiling-type units (per
        /// GetApplianceShapeLocationType) on the zone's top floor, 床 units on its bottom floor. A
        /// null appInfo, an empty floorUid or a null zoneFloor gives false.
        /// </summary>
        private static bool IsZoneFloorApplianceShape(ApplianceInfo appInfo, Guid floorUid, ZoneFloor zoneFloor) {
            if (appInfo == null || floorUid == Guid.Empty) return false;
            if (zoneFloor != null) {
                var locationType = GetApplianceShapeLocationType(appInfo?.SelectionInfo);
                if (locationType == AcIndoorLocationTypes.天井内) {
                    if (floorUid == zoneFloor.TopFloor.Uid) return true;
                } else if (locationType == AcIndoorLocationTypes.床) {
                    if (floorUid == zoneFloor.BottomFloor.Uid) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Maps the group's location type: 天井内 and 天吊_壁 become 天井内, 床 stays 床, and any other type
        /// or a null selection gives 天井内.
        /// </summary>
        public static AcIndoorLocationTypes GetApplianceShapeLocationType(ApplianceSelectionInfo selectionInfo) {
            var locationType = AcIndoorLocationTypes.天井内;
            if (selectionInfo != null) {
                if (selectionInfo.Group.AcIndoorLocationType == AcIndoorLocationTypes.天井内
                    || selectionInfo.Group.AcIndoorLocationType == AcIndoorLocationTypes.天吊_壁) {
                    locationType = AcIndoorLocationTypes.天井内;
                } else if (selectionInfo.Group.AcIndoorLocationType == AcIndoorLocationTypes.床) {
                    locationType = AcIndoorLocationTypes.床;
                }
            }
            return locationType;
        }
        /// <summary>
        /// Builds the zone-to-floors cache for the active system's zones only; GetAcZoneFloor reads
        /// it, so zones of other systems get no ZoneFloor.
        /// </summary>
        private static Dictionary<Guid, List<Floor>> GetAcZoneFloorList(Project project) {
            Dictionary<Guid, List<Floor>> results = new Dictionary<Guid, List<Floor>>();
            //選択中の系統に所属するゾーンのみ対象とする
            foreach (AcZone zone in project.AcContainer.Zones.Where(item => item.SystemUid == project.AcContainer.ActiveSystem.Uid)) {
                var list = AcContainer.GetAcZoneFloors(project, zone.Uid).ToList();
                results.Add(zone.Uid, list);
            }
            return results;
        }
        private static ZoneFloor GetAcZoneFloor(Project project, Guid zoneUid) {
            List<Floor> floors;
            // Top is the list's last entry and bottom its first; a zone missing from the cache
            // gives null.
            if (project.ViewCache.AcZoneFloorList.TryGetValue(zoneUid, out floors)) {
                return new ZoneFloor {
                    TopFloor = floors.Last(),
                    BottomFloor = floors.First()
                };
            } else {
                return null;
            }
        }

        /// <summary>
        /// 図面描画表示対象外の床を取得する
        /// </summary>
        /// <returns></returns>
        private static List<List<Floor>> GetNonZoneFloorLists(Project project, out int omitFloorStartIndex) {
            //屋上もしくは塔屋より上の床は省略対象とする
            Floor omitFloor = project.FloorContainer.Items.FirstOrDefault(item => item.FloorType == ModelConstants.FloorTypes.屋上);
            // Omission starts at the floor after the first 屋上 floor, or after the first 塔屋階 floor
            // when there is no 屋上; with neither, the index is -1.
            if (omitFloor == null) {
                omitFloor = project.FloorContainer.Items.FirstOrDefault(item => item.FloorType == ModelConstants.FloorTypes.塔屋階);
            }
            if (omitFloor == null) {
                omitFloorStartIndex = -1;
            } else {
                omitFloorStartIndex = project.FloorContainer.Items.IndexOf(omitFloor) + 1;
            }
            int floorCount = 0;
            bool outOfZoneExists = false;
            foreach (Floor floor in project.FloorContainer.Items) {
                // If any floor from the omission index on holds zones or the outdoor unit,
                // omission is cancelled with -1 and every floor is scanned. With an index of -1
                // every floor qualifies, so outOfZoneExists ends true if any floor holds
                // something.
                if (floorCount >= omitFloorStartIndex) {
                    if ((IsZoneExists(floor, project)) || (project.AcContainer.ActiveSystem.OutdoorFloorUid == floor.Uid)) {
                        outOfZoneExists = true;
                        omitFloorStartIndex = -1;
                        break;
                    }
                }
                floorCount++;
            }

            var results = new List<List<Floor>>();
            List<Floor> list = null;
            var isPrevZoneExists = true;
            floorCount = 0;
            //ゾーンと室外機の存在しない床を一覧化しておく
            foreach (Floor floor in project.FloorContainer.Items) {
                // Otherwise the scan stops at the omission index, so those floors join no run and
                // AddFloorShape skips them; with -1 and no floor holding anything it stops at once
                // and the result is empty.
                if (!outOfZoneExists && (floorCount >= omitFloorStartIndex)) {
                    break;
                }
                // Consecutive floors with neither active zones nor the outdoor unit are grouped; a
                // floor that holds something closes the open run.
                if ((!IsZoneExists(floor, project)) && (project.AcContainer.ActiveSystem.OutdoorFloorUid != floor.Uid)) {
                    //この床にゾーンが存在しない
                    if (isPrevZoneExists) {
                        list = new List<Floor>();
                        isPrevZoneExists = false;
                    }
                    list.Add(floor);
                } else {
                    if (list != null && list.Any()) {
                        results.Add(list);
                        isPrevZoneExists = true;
                    }
                }
                floorCount++;
            }
            // A run still open at the end is added here. Example: B1, 1F (zones), 2F, 3F, R (屋上),
            // PH give [[B1], [2F, 3F, R]] with omission index 5, so PH is not drawn.
            if (!isPrevZoneExists) {
                results.Add(list);
            }

            return results;
        }
        /// <summary>その床を含む、ゾーンのない連続した床の数</summary>
        private static int GetNonZoneFloorCount(Floor floor, Project project, out string floorName) {
            //床を省略して○～●と表示するケースに使用する
            int counter = 0;
            // Returns the size of the first run containing floor, or 0 if none, and for runs of 2
            // or more the label first～last; shorter runs leave the name empty.
            floorName = "";

            foreach (List<Floor> floorList in project.ViewCache.AcNonZoneFloorLists) {
                if (floorList.Contains(floor)) {
                    counter = floorList.Count;
                    if (counter <= 1) {
                        break;
                    } else {
                        floorName = floorList.First().Name + "～" + floorList.Last().Name;
                        break;
                    }
                }
            }
            return counter;
        }
        /// <summary>ゾーンのない連続した床の中での位置</summary>
        private static int GetNonZoneFloorListIndex(Floor floor, Project project) {
            // Position in the first run containing floor; floors in no run and a null floor give
            // 0, which GetFloorHeight and AddFloorShape treat like the first floor of a run.
            int idx = 0;
            if (floor != null) {
                foreach (List<Floor> floorList in project.ViewCache.AcNonZoneFloorLists) {
                    if (floorList.Contains(floor)) {
                        idx = floorList.IndexOf(floor);
                        break;
                    }
                }
            }
            return idx;
        }
        private static int GetBlockApplianceCount(int xBlockCount) {
            // Largest slot count whose width with both 20 zone margins fits the block width: one
            // block is 160 wide, 40 + 20 * 6 = 160 fits and 7 would need 180, so 6; two blocks,
            // 340 wide, give 15.
            double maxWidth = GetBlockWidth(xBlockCount);
            int result = 0;
            // The search stops at blockMaxApplianceCount, which then becomes the result when every
            // count fits.
            for (int count = 0; count <= blockMaxApplianceCount; count++) {
                double appWidth = acZoneLeftMargin + acZoneWidth * count + acZoneRightMargin;
                if (maxWidth < appWidth) {
                    result = count - 1;
                    break;
                }
                result = count;
            }
            return result;
        }

        public static double GetBlockWidth(int xBlockCount) {
            // Width of xBlockCount blocks less the 10 left and 10 right margins, e.g. 340 for two
            // blocks.
            return blockWidth * xBlockCount - blockInLeftMargin - blockInRightMargin;
        }

        /// <summary>現在の設定に置ける、レイアウト用プレート高さを割り出す</summary>
        public static double GetBlockHeight(bool isA1, bool isExistOutdoor, int yBlockCount) {
            // Layouts within the default row count lose the 10 top and 5 bottom margins once,
            // taller ones per block, and an outdoor unit cuts the top margin from 10 to 5. Example
            // A1 with 2 rows and an outdoor unit: 240 - 10 - 5 + 5 = 230; with 5 rows and none:
            // 600 - 50 - 25 = 525.
            int yDefaultCount = isA1 ? yBlockCountA1 : yBlockCountA2;
            int effectiveBlockCount = 1;
            if (yDefaultCount < yBlockCount) {
                effectiveBlockCount = yBlockCount;
            }
            double height = blockHeight * yBlockCount - blockInTopMarginNotOutdoor * effectiveBlockCount - blockInBottomMargin * effectiveBlockCount;

            if (isExistOutdoor) {
                height += blockInTopMarginNotOutdoor - blockInTopMarginOutdoor;
            }
            return height;
        }

        //フロア行数取得
        private static int GetFloorRowCount(int xBlockCount, Floor floor, Project project) {
            // 1 in the selection diagram or for a null floor; otherwise the highest RowIndex in
            // the floor's layout items plus one, or 1 when it has no items.
            int rowCount = 1;
            if (floor != null && xBlockCount != 0) {
                var layoutZoneAppInfoContainer = project.ViewCache.AcLayoutZoneAppInfosList.FirstOrDefault(item => item.Floor == floor);
                if (layoutZoneAppInfoContainer.Items.Any()) {
                    int lastRowIndex = layoutZoneAppInfoContainer.Items.Max(item => item.RowIndex) + 1;
                    rowCount = lastRowIndex;
                }
            }
            return rowCount;
        }

        private static void CreateZoneApplianceInfoLists(Project project) {
            // Rebuilds the layout list: one container per floor in FloorContainer order, holding
            // one item per zone unit in GetZoneApplianceInfoList order, or one placeholder without
            // ApplianceInfoUid for a zone with none; RowIndex is left for
            // UpdateRowIndexZoneApplianceInfoLists.
            project.ViewCache.AcLayoutZoneAppInfosList = new List<AcLayoutZoneAppInfoContainer>();
            foreach (var floor in project.FloorContainer.Items) {
                var layoutZoneAppInfoContainer = new AcLayoutZoneAppInfoContainer();
                var layoutZoneAppInfos = new List<AcLayoutZoneAppInfo>();
                var zones = GetFloorZones(floor, project);
                foreach (var zone in zones) {
                    var appList = GetZoneApplianceInfoList(zone, project);
                    if (appList.Any()) {
                        foreach (var application in appList) {
                            var layoutZoneAppInfo = new AcLayoutZoneAppInfo();
                            layoutZoneAppInfo.SystemUid = project.AcContainer.ActiveSystem.Uid;
                            layoutZoneAppInfo.FloorUid = floor.Uid;
                            layoutZoneAppInfo.ZoneUid = zone.Uid;
                            layoutZoneAppInfo.ApplianceInfoUid = application.Uid;
                            layoutZoneAppInfos.Add(layoutZoneAppInfo);
                        }
                    } else {
                        var layoutZoneAppInfo = new AcLayoutZoneAppInfo();
                        layoutZoneAppInfo.SystemUid = project.AcContainer.ActiveSystem.Uid;
                        layoutZoneAppInfo.FloorUid = floor.Uid;
                        layoutZoneAppInfo.ZoneUid = zone.Uid;
                        layoutZoneAppInfos.Add(layoutZoneAppInfo);
                    }
                }
                layoutZoneAppInfoContainer.Floor = floor;
                layoutZoneAppInfoContainer.Items = layoutZoneAppInfos;
                project.ViewCache.AcLayoutZoneAppInfosList.Add(layoutZoneAppInfoContainer);
            }
        }

        /// <summary>
        /// Wraps each floor's items into rows of at most blockApplianceCount. When an item
        /// overflows a row and continues the previous item's zone, that zone's part of the row
        /// moves with it to the new row, provided another zone comes earlier in the row; otherwise
        /// the row simply breaks at this item.
        /// </summary>
        private static void UpdateRowIndexZoneApplianceInfoLists(int xBlockCount, Project project) {

            // startIndexX is the 1-based position the current item would take in its row.
            int startIndexX = 1;
            int rowIndex = 0;
            foreach (var container in project.ViewCache.AcLayoutZoneAppInfosList) {
                startIndexX = 1;
                rowIndex = 0;
                int beginIndex = 0;
                for (int index = 0; index < container.Items.Count; index++) {
                    // Example with 6 per row, zone A with 4 items and B with 3: items 0 to 5 fill
                    // row 0; item 6 overflows and shares B with item 5, the last other-zone item
                    // is A's item 3, so items 4 to 6 get row 1 and the loop resumes at item 4
                    // counting from 1, giving rows AAAA and BBB.
                    if (blockApplianceCount < startIndexX) {
                        if (container.Items[index - 1].ZoneUid == container.Items[index].ZoneUid) {
                            var application = SearchDifferentZone(beginIndex, container.Items[index], container.Items);
                            if (application != null) {
                                int roopStartIndex = container.Items.LastIndexOf(application);
                                rowIndex++;
                                for (int targetIndex = roopStartIndex + 1; targetIndex <= index; targetIndex++) {
                                    container.Items[targetIndex].RowIndex = rowIndex;
                                }
                                startIndexX = 0;
                                beginIndex = index;
                                // Setting index back makes the loop revisit the moved items so
                                // their positions in the new row are counted.
                                index = roopStartIndex;
                            } else {
                                rowIndex++;
                                container.Items[index].RowIndex = rowIndex;
                                startIndexX = 0;
                                beginIndex = index;
                                // With startIndexX 0 and index stepped back, both increments make
                                // this item the first of the new row when revisited.
                                index--;
                            }
                        } else {
                            rowIndex++;
                            container.Items[index].RowIndex = rowIndex;
                            startIndexX = 0;
                            beginIndex = index;
                            index--;
                        }
                    } else {
                        container.Items[index].RowIndex = rowIndex;
                    }
                    startIndexX++;
                }
            }
        }

        /// <summary>
        /// Searches from startIndex up to and including the given item, located with IndexOf, for
        /// the last item of a different zone; null when all are of the same zone.
        /// </summary>
        private static AcLayoutZoneAppInfo SearchDifferentZone(int startIndex, AcLayoutZoneAppInfo layoutZoneAppInfo, List<AcLayoutZoneAppInfo> layoutZoneAppInfoList) {
            int prevCount = layoutZoneAppInfoList.IndexOf(layoutZoneAppInfo) + 1;
            var tgts = layoutZoneAppInfoList.Skip(startIndex).Take(prevCount - startIndex);
            var app = tgts.LastOrDefault(item => item.ZoneUid != layoutZoneAppInfo.ZoneUid);
            return app;
        }

        public static void DeleteZone(AcZone acZone, Project project) {
            // Removes the zone and what depends on it: its appliance entries, its AcContainer room
            // links and the zone itself.
            Guid zoneUid = acZone.Uid;
            ZoneAppliance zoneApp = project.ApplianceContainer.ZoneApps.TryItem(zoneUid);
            if (zoneApp != null) {
                // Walks backwards since each DeleteAppliance call removes an entry from Infos.
                for (int i = zoneApp.Infos.Count - 1; i >= 0; i--) {
                    ZoneApplianceInfo zoneApplianceInfo = zoneApp.Infos[i];
                    DeleteAppliance(zoneApp, zoneApplianceInfo, project);
                }
                // An emptied entry is removed; if entries remain, it is kept with SystemUid
                // cleared.
                if (!zoneApp.Infos.Any()) {
                    project.ApplianceContainer.ZoneApps.Remove(zoneApp);

                } else {
                    //2018/04/09 ゾーン-系統番号外部キーの削除対応
                    zoneApp.SystemUid = null;
                }
            }
            // ToList copies the matches first, so removing from Rooms does not disturb the
            // enumeration.
            foreach (var acRoom in project.AcContainer.Rooms.Where(item => item.ZoneUid == zoneUid).ToList()) {
                project.AcContainer.Rooms.Remove(acRoom);
            }
            project.AcContainer.Zones.Remove(zoneUid);
        }

        public static void DeleteAppliance(AcZone acZone, ApplianceInfo applianceInfo, Project project) {
            // Nothing happens when the zone has no appliance entry; when the appliance is not in
            // the zone, a null entry is passed on.
            if (project.ApplianceContainer.ZoneApps.Contains(acZone.Uid)) {
                var zoneApp = project.ApplianceContainer.ZoneApps[acZone.Uid];
                var zoneApplianceInfo = zoneApp.Infos.FirstOrDefault(item => item.ApplianceInfoUid == applianceInfo.Uid);
                DeleteAppliance(zoneApp, zoneApplianceInfo, project);
            }
        }

        /// <summary> 削除対象の部材を削除する </summary>
        private static void DeleteAppliance(ZoneAppliance zoneAppliance, ZoneApplianceInfo zoneApplianceInfo, Project project) {
            // The ApplianceInfo itself is removed only when no zone entry refers to it any more,
            // so a unit shared by zones stays until its last zone drops it.
            if (zoneAppliance.Infos.Remove(zoneApplianceInfo)) {
                //他のゾーンから参照されていなければApplianceInfoも削除する
                if (!project.ApplianceContainer.ZoneApps.Any(item => item.Infos.Any(info => info.ApplianceInfoUid == zoneApplianceInfo.ApplianceInfoUid))) {
                    project.ApplianceContainer.RemoveAppInfo(zoneApplianceInfo.ApplianceInfo.Uid);
                }
            }
            //パッケージ型で室内機がなくなった場合は室外機も削除する
            var system = project.AcContainer.ActiveSystem;
            // For a package-type active system, losing the last AC appliance also removes its
            // non-added outdoor appliances from AppInfos and OutdoorApplianceInfoUids; this check
            // runs whether or not the removal above found an entry.
            if (system.IsOutdoorAppliancePackageType.GetValueOrDefault()) {
                var outdoorApplianceInfos = ApplianceContainer.GetApplianceInfos(project, system, false);

                if (!outdoorApplianceInfos.Any(info => info.IsAcAppliance)) {
                    foreach (var app in system.OutdoorApplianceInfoList.Where(info => !info.IsAddedAppliance)) {
                        project.ApplianceContainer.AppInfos.Remove(app);
                        system.OutdoorApplianceInfoUids.Remove(app.Uid);
                    }
                }
            }
        }

        /// <summary>
        /// 図面ロジック、Selection処理
        /// </summary>
        public static bool CanAcSelectShape(SdoShape shape) {

            // Outdoor shapes are always selectable, indoor and zone shapes only when visible, so
            // empty slots of multi-floor zones cannot be picked; any other tag is refused.
            var outdoorShapeTag = shape.Tag as AcDiagramDrawing.AcOutdoorShapeTag;
            if (outdoorShapeTag != null) return true;

            var shapeTag = shape.Tag as AcDiagramDrawing.AcShapeTag;
            if (shapeTag != null && shapeTag.IsShapeVisible) return true;
            return false;
        }
        #endregion

        #region privateフィールド
        /// <summary>
        /// Outdoor pipe start, set by AddOutdoorUnitShape and read by AddPipeOutdoorShape within
        /// the same drawing.
        /// </summary>
        private static double pipeLineOutdoorStartX = 0;
        private static double pipeLineOutdoorStartY = 0;

        /// <summary>
        /// Rightmost drop X on the current floor or row; the pipe methods raise it per drop and
        /// reset it to 0 after each horizontal line.
        /// </summary>
        private static double pipeLineIndoorVRightX = 0;

        /// <summary>
        /// Arc angles converted to radians once: the first arc covers 58.6 to 135 degrees and the
        /// second 238.6 to 315, the same span turned by 180.
        /// </summary>
        private static readonly double divArcLeftStartRadian = SdoMath.Radians(58.6);
        private static readonly double divArcLeftEndRadian = SdoMath.Radians(135);
        private static readonly double divArcRightStartRadian = SdoMath.Radians(238.6);
        private static readonly double divArcRightEndRadian = SdoMath.Radians(315);


        /// <summary>
        /// 1つのブロックの設置可能台数
        /// </summary>
        private static int blockApplianceCount = 0;
        #endregion

        #region クラス

        /// <summary>
        /// Tag on selection-diagram zone boxes and indoor unit rectangles, carrying the floor, zone
        /// and appliance the shape stands for.
        /// </summary>
        public class AcShapeTag {
            public Floor Floor {
                get; set;
            }
            public AcZone Zone {
                get; set;
            }
            public ApplianceInfo ApplianceInfo {
                get; set;
            }
            /// <summary>
            /// True for zone boxes; AddApplianceShape sets it false for indoor units.
            /// </summary>
            public bool IsZone {
                get; set;
            } = true;
            /// <summary>
            /// False for a unit's slot on a floor where it is not shown; CanAcSelectShape refuses
            /// such shapes.
            /// </summary>
            public bool IsShapeVisible {
                get; set;
            } = true;

            /// <summary>
            /// Set by AddApplianceShape for units whose group is a heat exchanger or outdoor-air
            /// treatment.
            /// </summary>
            public bool IsHeatExchangerOrOutdoorAirTreatment {
                get; set;
            } = false;
        }

        /// <summary>
        /// Tag on the outdoor unit rectangle in the selection diagram; ApplianceInfo is null when
        /// the system had no outdoor unit with SelectionInfo.
        /// </summary>
        public class AcOutdoorShapeTag {
            public ApplianceInfo ApplianceInfo {
                get; set;
            }
        }

        //2015/08/03 系統のブロック表示対応

        /// <summary>
        /// レイアウト図面のシェイプの種類を判断するためのクラス
        /// </summary>
        public class LayoutShapeTag {
            /// <summary>
            /// Kind of layout shape; in this class only Image tags carry ApplianceInfoUid, and only
            /// SystemName and SystemArea tags carry SystemUid.
            /// </summary>
            public LayoutShapeTypes LayoutShapeType {
                get; set;
            }
            public Guid SystemUid {
                get; set;
            } = Guid.Empty;

            public Guid ApplianceInfoUid {
                get; set;
            } = Guid.Empty;
        }
        /// <summary>
        /// レイアウト描画対象のシェイプタイプ
        /// </summary>
        public enum LayoutShapeTypes : byte {
            //ベース
            Default = 0,

            // 室外機
            OutdoorUnit = 1,

            // 室内機
            IndoorUnit = 2,

            // 系統名称
            SystemName = 3,

            // 階分割線
            FloorLine = 4,

            // ゾーン
            Zone = 5,

            // 配管(室外)縦線
            PipeLineOutdoorV = 6,

            // 階名称
            FloorName = 7,

            // 機器図形
            Image = 8,

            // 系統選択エリア
            SystemArea = 9,
        }

        /// <summary>
        /// One run of consecutive free blocks along a grid line: first block index and number of
        /// blocks.
        /// </summary>
        private class GridLineInfo {
            public int StartIndex { get; set; } = -1;
            public int BlockCount { get; set; }
        }

        /// <summary>
        /// Block index range of a system spread over more than one block, used to keep grid lines
        /// out of it.
        /// </summary>
        private class DivSystemInfo {
            public int StartIndexX { get; set; } = -1;
            public int EndIndexX { get; set; } = -1;
            public int StartIndexY { get; set; } = -1;
            public int EndIndexY { get; set; } = -1;
        }

        //パネルに受け渡し用
        public class ZoneFloor {

            /// <summary>
            /// Highest and lowest floors of a zone as GetAcZoneFloor takes them from the cached
            /// list.
            /// </summary>
            public Floor TopFloor {
                get; set;
            }
            public Floor BottomFloor {
                get; set;
            }
        }
        #endregion
    }
}
