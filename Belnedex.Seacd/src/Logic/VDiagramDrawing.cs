/*
 * Builds the vertical ventilation diagram on an Sdo page and provides the hit-test helpers and
 * cursor preview shapes that the editing view uses. Rooms are stacked as rows from the top down in
 * a central column, with 給気 duct lines in the band to its left and 排気 duct lines in the band to
 * its right. DrawDiagram and DrawPrintingDiagram both run AddPageShapes. It places every room,
 * records how many height units lie below each one, and turns each side's ducts into DuctInfo
 * records, resolving rows first and then the vertical slot in each branch column, before
 * SetupShapeDuctLine draws them. In View mode each selectable item also gets a filled rectangle
 * whose Tag holds a model object, a DuctInfoTag or a SystemInfoTag, and CanVSelectShape treats any
 * tagged shape as selectable. The public Get* and ViewFrontShapes* methods map a world point back
 * to a room, row, side or system column using the same constants, so the layout constants and
 * those lookups must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using Belnedex.DrawingObjects;
using BelnedexFw.Common;
using Belnedex.Seacd.Model;
using Microsoft.VisualBasic;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Logic
{
    //
    //  描画ロジック
    //
    public static class VDiagramDrawing
    {
        /// <summary>
        /// 線太さ
        /// </summary>
        private const float lineWidth = 0.3f;
        /// <summary>
        /// 文字高さ
        /// </summary>
        private const float fontHeight = 2.5f;
        /// <summary>
        /// 文字高さ(RoomFloorName)
        /// </summary>
        private const float fontHeightRoomFloor = 2.0f;
        /// <summary>
        /// 文字の高さ　※ワールド単位
        /// </summary>
        public const double fontHeightPoint = 12.0F;
        /// <summary>
        /// 左目盛開始X
        /// </summary>
        private const int groupStartX = 0;
        /// <summary>
        /// 居室幅
        /// </summary>
        private const int roomWidth = 30;
        /// <summary>
        /// 居室高さ
        /// </summary>
        public const int roomHeight = 16;
        /// <summary>
        /// 縦系統単位 矩形幅
        /// </summary>
        public const int vUnitSizeFS = 14;
        /// <summary>
        /// 縦系統単位 間隔
        /// </summary>
        public const int vUnitSpaceFS = 4;
        /// <summary>
        /// 縦系統単位 矩形幅
        /// </summary>
        public const int vUnitSize = 6;
        /// <summary>
        /// 縦系統単位 数
        /// </summary>
        public const int vUnitCount = 3;
        /// <summary>
        /// 縦系統単位 間隔
        /// </summary>
        public const int vUnitSpace = 8;
        /// <summary>
        /// 縦系統単位 縦線間隔
        /// </summary>
        private const int vUnitVLineSpace = 13;
        /// <summary>
        /// Fixed width of the duct comment text box in ShapeCommentForHorizontalDuct; the box does
        /// not auto-size, so a long comment shrinks to this width rather than spreading into the
        /// duct band.
        /// </summary>
        private const int vCommentMargin = 18;
        /// <summary>
        /// 余白
        /// </summary>
        private const int vMargin = 5;
        /// <summary>
        /// 給気縦系統開始X
        /// </summary>
        private const int ductInStartX = 5;
        /// <summary>
        /// 居室開始X
        /// </summary>
        private const int roomViewStartX = 75;
        /// <summary>
        /// 居室終了X
        /// </summary>
        private const int roomViewEndX = 105;
        /// <summary>
        /// 排気縦系統終了X
        /// </summary>
        private const int ductOutEndX = 175;
        /// <summary>
        /// 右目盛終了X
        /// </summary>
        private const int groupEndX = 180;
        /// <summary>
        /// 系統の見えない線
        /// </summary>
        private const int vDuctHiddenLine = 1;
        /// <summary>
        /// Shift, in connect-key units, that SetDuctInfoListForPassDuct applies to a pass duct's
        /// connection so its horizontal line runs beside the row center; with connectKeyDigit 100
        /// and roomHeight 16, 25 becomes 25 * 16 / 100 = 4 world units above or below the center.
        /// </summary>
        private const int weightPassDuct = 25;
        /// <summary>
        /// 接続キー値
        /// </summary>
        private const int connectKeyDigit = 100;
        private const int oneRoomIndex = 3;
        /// <summary>
        /// Number of fine-grid steps a pass duct's vertical end is moved, in the same direction as
        /// its shifted connection, so the vertical ends at the shifted horizontal and not at the
        /// row center.
        /// </summary>
        private const int passDuctInterval = 1;
        /// <summary>
        /// Text margin for corner-pinned labels such as floor names, group totals, per-line air
        /// volumes and the appliance count.
        /// </summary>
        private const double textMargin5 = 0.5;
        /// <summary>
        /// Wider text margin for duct comments and for the number and air-volume labels above and
        /// below appliance boxes.
        /// </summary>
        private const double textMargin75 = 0.75;
        /// <summary>
        /// 文字の高さ　ワールド単位
        /// </summary>
        private const float floorFontHeight = 8f;
        /// <summary>
        /// 吹出居室の矩形
        /// </summary>
        private static readonly SdoSize roomErrorIconSize = new SdoSize(3d, 3d);

        /// <summary>
        /// 吹出機器の矩形
        /// </summary>
        private static readonly SdoSize appErrorIconSize = new SdoSize(3d, 3d);

        /// <summary>
        /// 縦系統の最大居室高さ数
        /// </summary>
        public static readonly int MaxRoomHeightSize = 3;

        /// <summary>
        /// 縦系統単位 の初期表示　縦系統単位数
        /// </summary>
        private const int initZoomRoomCount = 8;

        /// <summary>
        /// 矢印サイズ
        /// </summary>
        private const double arrowSize = 1d;
        /// <summary>
        /// Half the thickness of the invisible hit rectangles around duct lines, and the inset of a
        /// room's error icon from the room's upper right corner.
        /// </summary>
        private const double selectLine = 1d;
        /// <summary>
        /// 特殊換気文言
        /// </summary>
        public static readonly string specialVentilationRoomName = "(特殊換気)" ;

        /// <summary>
        /// ページにＳＤＯIMAGESの描画を行います。
        /// </summary>
        /// <param name="page">SDOページ。</param>
        /// <param name="project">プロジェクト。</param>
        public static void DrawDiagram(SdoPage page, Project project)
        {
            // The returned layer set supplies the Key values that the Shape* helpers use to put
            // each kind of shape on its own layer.
            var layers = LayerManager.CreateLayers(page);

            // Layer 0 is excluded from point search and disabled for the view; DrawPrintingDiagram
            // leaves it as it is.
            page.Layers[0].PointSearch = false;
            page.Layers[0].Enabled = false;

            // Clearing first means a redraw starts from an empty page; DrawPrintingDiagram does
            // not clear and adds its shapes to whatever the page already holds.
            page.Shapes.Clear();

            AddPageShapes(page, project, layers);

            // With PaperScale fixed at 1 the paper size is the extent of all shapes in world
            // units, truncated to whole numbers; for example, extents of 190.6 by 336.2 give a
            // size of 190 by 336.
            page.PaperScale = 1d;
            SdoRectRegion rect = page.Shapes.GetAllRangeRect();
            page.PaperOriginalSize =
                 new System.Drawing.Size((int)(rect.Width / page.PaperScale),
                                        (int)(rect.Height / page.PaperScale));

            page.PaperKey = SdoPaperKeys.未設定;

        }

        /// <summary>
        /// 印刷作成用のページ
        /// </summary>
        /// <param name="page"></param>
        /// <param name="project"></param>
        public static void DrawPrintingDiagram(SdoPage page, Project project)
        {
            var layers = LayerManager.CreateLayers(page);

            // Runs the same layout pass as the view but in Print mode: no hit rectangles, error
            // icons or corner labels, and horizontal ducts are split into pieces around appliance
            // boxes.
            AddPageShapes(page, project, layers, OutputKbn.Print);

            page.PaperScale = 1d;
            SdoRectRegion rect = page.Shapes.GetAllRangeRect();
            page.PaperOriginalSize =
                 new System.Drawing.Size((int)(rect.Width / page.PaperScale),
                                        (int)(rect.Height / page.PaperScale));

            page.PaperKey = SdoPaperKeys.未設定;
        }

        /// <summary>
        /// 矩形図形を図面に追加します。
        /// </summary>
        /// <param name="page">SDOページ。</param>
        /// <param name="project">プロジェクト。</param>
        /// <param name="layers">レイヤ。</param>
        private static void AddPageShapes(SdoPage page, Project project,
            Layers layers, OutputKbn outputKbn = OutputKbn.View)
        {
            DoRecordUidList<VRoom> rooms = project.VContainer.Rooms;
            // When there are no rooms nothing is added at all, not even floor lines or ducts.
            if (!rooms.Any())
            {
                return;
            }

            // 対象フロア数
            string floorName = "";
            VGroup floorGroup = null;
            // The total height is counted in units. Rooms are laid out from Y = total * roomHeight
            // down to 0, so the first room is at the top; for example, rooms of heights 1, 2 and 1
            // give 4 units and a top edge at Y 64.
            int allHeightCount = rooms.Sum(vRoom => vRoom.HeightSize);
            double roomY = allHeightCount * roomHeight;
            // Top edge of the whole diagram, kept so the view can draw a floor line along it.
            double floorStartY = roomY;
            double floorHeight = 0;
            int floorHeightCount = 0;
            // For each VRoom, the number of height units below it once it is placed;
            // SetDuctInfoListForHorizonalLine turns this into row indexes. Each Uid can be added
            // only once, because Dictionary.Add throws on a repeated key.
            Dictionary<Guid?, int> writedDuctHeights = new Dictionary<Guid?, int>();

            SdoPoint roomLocation = new SdoPoint(roomViewStartX, roomY);
            // Maps each floor boundary Y to the group just above it. The keys become dashed lines,
            // and the values give the group totals written at that line. A null value marks a line
            // that gets no totals. Each boundary Y must be distinct, since Add throws on a
            // repeated key.
            Dictionary<double, VGroup> floors = new Dictionary<double, VGroup>();
            System.Drawing.Color brushColor = System.Drawing.Color.Black;

            // 居室の描画
            foreach (VRoom vRoom in rooms)
            {
                // Top edge of the current room; when the group changes, this is also the bottom
                // edge of the group being closed.
                roomY = roomLocation.Y;
                floorHeightCount = vRoom.HeightSize;
                // A new group starts whenever GroupUid differs from the current group, so rooms
                // are expected to arrive grouped together; a group that appears in two separate
                // runs gets two names and two boundaries.
                if (floorGroup == null || floorGroup.Uid != vRoom.GroupUid)
                {
                    // The previous group is closed only if it occupied some height. Its name is
                    // drawn resting on its bottom line, and that line is stored with the previous
                    // group so its totals are written there.
                    if (floorHeight > 0)
                    {
                        ShapeGroupName(page, layers.ZZ_TIT.Key,
                                roomY, floorHeight, floorName);

                        floorHeight = 0;

                        floors.Add(roomY, floorGroup);

                        if (floorGroup != null)
                        {
                            floorGroup = project.VContainer.Groups.TryItem(vRoom.GroupUid);
                        }
                    }
                    // The new group's name is only remembered here; it is drawn when the group
                    // closes or after the loop.
                    floorGroup = project.VContainer.Groups.TryItem(vRoom.GroupUid);
                    floorName = floorGroup.Name;
                }

                // 居室の縦幅が１つ以上ある場合
                if (floorHeightCount > 0)
                {
                    // The hit rectangle covers only this VRoom's own rows, while ShapeRoomRect may
                    // draw an outline that reaches over every VRoom sharing the same Room.
                    SdoRectRegion roomRect = GetRoomRectRegion(roomLocation, vRoom.HeightSize);
                    ShapeRoomRect(page, project, layers.Z_BLD.Key, roomLocation, vRoom, brushColor);

                    // 見えないようにさせるための半透明矩形
                    if (outputKbn == OutputKbn.View)
                    {
                        // The filled rectangle tagged with the VRoom is what room selection hits.
                        // A 3 by 3 error icon is then placed selectLine in from the rectangle's
                        // upper right corner (X2, Y2), so it sits inside the room.
                        ShapeSelectedRoomRect(page, roomRect, vRoom);

                        SdoPoint errorIconPoint = new SdoPoint(roomRect.X2 - roomErrorIconSize.Width - selectLine,
                            roomRect.Y2 - roomErrorIconSize.Height - selectLine);
                        ShapeErrorIcon(page, project, errorIconPoint, roomErrorIconSize, vRoom.Uid);
                    }

                    ShapeRoomName(page, project, layers.ME_RM.Key, roomLocation, vRoom, outputKbn);

                    // Moves the cursor down by this room's rows; for example, a room of height 2
                    // with its top at Y 64 leaves the cursor at 32 for the next room.
                    roomLocation.Y -= roomHeight * floorHeightCount;

                    // 全体の居室縦幅の更新
                    allHeightCount -= floorHeightCount;
                }

                // The group height grows by zero for zero-height rooms, so floorHeight > 0 at a
                // group change means the closing group drew at least one row.
                floorHeight += roomHeight * floorHeightCount;
                // 居室ごとの高さ位置を保存しておく。

                writedDuctHeights.Add(vRoom.Uid, allHeightCount);
            }
            // The last group always ends at Y 0, so its name is drawn resting on the bottom of the
            // diagram.
            ShapeGroupName(page, layers.ZZ_TIT.Key, 0,
                 floorHeight, floorName);

            // 床線描画
            if (outputKbn == OutputKbn.View)
            {
                // Only the view gets a line along the top edge; its null value tells
                // ShapeGroupAirVolume to skip totals there.
                floors.Add(
                   floorStartY,
                   null
                );
            }

            // Bottom boundary of the last group, which is Y 0 once every room has been placed.
            floors.Add(roomLocation.Y, floorGroup);

            ShapeGroupLines(page, layers.ZZ_TIT.Key, floors.Keys.ToList());
            // Each group's totals are written on its bottom boundary: the 給気 total sits against
            // the room column's left edge and the 排気 total against its right edge.
            ShapeGroupAirVolume(page, layers.MT_ETC.Key, floors);

            // 接続リスト作成
            HashSet<DuctInfo> supplyDucts, exhaustDucts;
            // Each side is built and drawn on its own. CreateDuctInfoList returns null when the
            // project has no duct of that side, and the null check skips drawing in that case.
            supplyDucts = CreateDuctInfoList(project.VContainer, ModelConstants.VDuctAirSectionTypes.給気, writedDuctHeights);
            if (supplyDucts != null && supplyDucts.Any())
            {
                SetupShapeDuctLine(page, project, layers, ModelConstants.VDuctAirSectionTypes.給気, supplyDucts, outputKbn);
                supplyDucts.Clear();
            }
            exhaustDucts = CreateDuctInfoList(project.VContainer, ModelConstants.VDuctAirSectionTypes.排気, writedDuctHeights);
            if (exhaustDucts != null && exhaustDucts.Any())
            {
                SetupShapeDuctLine(page, project, layers, ModelConstants.VDuctAirSectionTypes.排気, exhaustDucts, outputKbn);
                exhaustDucts.Clear();
            }

            writedDuctHeights.Clear();
            floors.Clear();
        }


        /// <summary>
        /// 全体ビューDiagramの矩形図形を図面に追加します。
        /// </summary>
        /// <param name="page">SDOページ。</param>
        /// <param name="project">プロジェクト。</param>
        public static void DrawAllZoomDiagram(SdoPage page, Project project)
        {
            var layers = LayerManager.CreateLayers(page);

            page.Shapes.Clear();

            AddPageAllZoomShapes(page, project, layers);

            page.PaperScale = 1d;
            SdoRectRegion rect = page.Shapes.GetAllRangeRect();
            page.PaperOriginalSize =
                 new System.Drawing.Size((int)(rect.Width / page.PaperScale),
                                        (int)(rect.Height / page.PaperScale));

            page.PaperKey = SdoPaperKeys.未設定;

            page.Draw();
        }

        /// <summary>
        /// 対象プロジェクトにある居室の矩形図形を全体ビュー図面に追加します。
        /// </summary>
        /// <param name="page">SDOページ。</param>
        /// <param name="project">プロジェクト。</param>
        /// <param name="layers">レイヤ。</param>
        private static void AddPageAllZoomShapes(SdoPage page, Project project, Layers layers)
        {
            DoRecordUidList<VRoom> rooms = project.VContainer.Rooms;
            if (!rooms.Any())
            {
                return;
            }

            // 対象フロア数
            string floorName = "";
            Guid? floorGroupUid = null;
            HashSet<double> floors = new HashSet<double>();
            // Same top-down layout as AddPageShapes, but the running height is kept in world units
            // from the start instead of in row counts.
            double allHeightCount = rooms.Sum(vRoom => vRoom.HeightSize) * roomHeight;
            double floorHeight = 0;
            int colorCount = -1;

            SdoPoint roomLocation = new SdoPoint(roomViewStartX, allHeightCount);
            // Overview outlines go on a ROOM_COLOR layer that is created on first use with
            // PointSearch and Enabled both off.
            var layer = CreateLayer(page, "ROOM_COLOR", false, false);
            // Groups cycle through these three colors in order, because colorCount % 3 wraps: the
            // fourth group is Blue again.
            System.Drawing.Color[] paleBrush = { System.Drawing.Color.Blue,
                                                 System.Drawing.Color.Green,
                                                  System.Drawing.Color.Orange
            };

            System.Drawing.Color brushColor = System.Drawing.Color.Blue;

            // 居室の描画
            foreach (VRoom vRoom in rooms)
            {
                allHeightCount = roomLocation.Y;

                if (floorGroupUid != vRoom.GroupUid)
                {
                    if (floorHeight > 0)
                    {
                        // The closing group's name is drawn before brushColor is updated below, so
                        // it keeps that group's color. It is centered in the band that runs from
                        // allHeightCount up by floorHeight.
                        AllViewShapeGroupName(page, allHeightCount, floorHeight, floorName, brushColor);

                        floorHeight = 0;
                    }

                    // Boundaries are stored in a HashSet, so a Y recorded twice, such as one left
                    // by a zero-height group, gives only one line.
                    floors.Add(allHeightCount);
                    VGroup floorGroup = project.VContainer.Groups.TryItem(vRoom.GroupUid);
                    colorCount++;
                    // For example, the first group gets colorCount 0 and Blue, the second Green,
                    // and the third Orange.
                    brushColor = paleBrush[colorCount % 3];

                    floorGroupUid = floorGroup.Uid;
                    floorName = floorGroup.Name;
                }

                // 居室の縦幅が１つ以上ある場合
                if (vRoom.HeightSize > 0)
                {
                    // Outlines use the group color instead of black. No room names, hit rectangles
                    // or ducts are drawn in this overview.
                    ShapeRoomRect(page, project, layer.Key, roomLocation, vRoom, brushColor);

                    roomLocation.Y -= roomHeight * vRoom.HeightSize;
                }

                floorHeight += roomHeight * vRoom.HeightSize;
            }

            AllViewShapeGroupName(page, 0, floorHeight, floorName, brushColor);
            floors.Add(roomLocation.Y);
            AllViewShapeGroupLines(page, floors);

            floors.Clear();
        }

        /// <summary>
        /// 図面に表示さられている文字のポイントを実際のDPIに変換し、リサイズします。
        /// </summary>
        /// <param name="page">SDOページ。</param>
        /// <param name="point">1pointごとの文字サイズ。</param>
        /// <param name="dpi">用紙のDPI値。</param>
        public static void ResizeTextHeightForPoint(SdoPage page, double point, int dpi)
        {
            // 文字(ポイント値)〜ミリ値に変換
            decimal pM = (decimal)DrawingTools.PointToMillimeter(point);
            // 1ドットあたりの文字を表示するための、ドット数に変換
            int doubleTs = (int)MathUtilities.RoundDown(pM * dpi / new decimal(25.4), 0);
            // Points are converted to millimetres and then to whole device dots, rounded down, and
            // the screen device turns that dot count into a world height; for example, 12 pt is
            // one sixth of an inch, which is about 50 dots at 300 dpi.
            float standardSize = (float)page.ScreenDevice.GetWorldHeight(doubleTs);


            // Each text shape that gets updated receives this single computed height, which
            // replaces per-label heights such as fontHeight and floorFontHeight.
            IEnumerable<SdoShape> shapes = page.Shapes.Where(shape => shape is SdoTextShape);
            foreach (SdoShape shape in shapes)
            {
                SdoTextShape textShape = (SdoTextShape)shape;
                if (textShape.TextFontHeight == standardSize)
                {
                    return;
                }
                textShape.TextFontHeight = standardSize;
                textShape.Refresh();
            }
        }

        /// <summary>
        /// 指定位置に指定のフロア名称を描画します。
        /// </summary>
        /// <param name="page"></param>
        /// <param name="layerKey"></param>
        /// <param name="groupLineY"></param>
        /// <param name="groupHeight"></param>
        /// <param name="groupName"></param>
        private static void ShapeGroupName(SdoPage page, int layerKey, double groupLineY, double groupHeight, string groupName)
        {
            // An empty name draws nothing. Otherwise the name goes in a fixed 23 by 16 box pinned
            // at its lower left corner at (5, groupLineY), so it sits in the left margin just
            // above the group's bottom line and shrinks to fit.
            if (!String.IsNullOrEmpty(groupName))
            {
                var nameShape = page.Shapes.AddText(groupStartX + vMargin, groupLineY, groupName, layerKey);
                SetPinTypesAndMargin(nameShape, SdoShapePinTypes.LeftBottom, textMargin5);
                nameShape.Width = 23;
                nameShape.Height = 16;
                nameShape.TextNonAutoSize = true;
                nameShape.TextShrinkToFit = true;
                nameShape.TextVAligin = SdoTextVAlignTypes.VABottom;
                nameShape.TextHAligin = SdoTextHAlignTypes.HALeft;
                nameShape.TextFontHeight = floorFontHeight;
                nameShape.Refresh();
            }
        }

        /// <summary>
        /// フロア区切り線を描画します。
        /// </summary>
        /// <param name="page"></param>
        /// <param name="layerKey"></param>
        /// <param name="groupLines"></param>
        private static void ShapeGroupLines(SdoPage page, int layerKey, List<double> groupLines)
        {
            foreach (double groupLine in groupLines)
            {
                // Each boundary is a dashed line across the full width, from the left scale at X 0
                // to the right scale at X 180.
                SdoLineShape shape = page.Shapes.AddLine(groupStartX, groupLine, groupEndX, groupLine, layerKey);
                shape.LineWidth = lineWidth;
                shape.LineStyle = DashStyle.Dash;
                shape.Refresh();
            }

        }

        /// <summary>
        ///　全体風量の表示に使用
        /// </summary>
        /// <param name="page"></param>
        /// <param name="layerKey"></param>
        /// <param name="groupDic"></param>
        private static void ShapeGroupAirVolume(SdoPage page, int layerKey, Dictionary<double, VGroup> groupDic)
        {
            foreach (KeyValuePair<double, VGroup> floor in groupDic)
            {
                // The null entry for the top edge is skipped, so only group bottoms carry totals.
                if (floor.Value == null)
                {
                    continue;
                }
                SdoShapePinTypes pin = SdoShapePinTypes.RightBottom;
                string airVolMsg = floor.Value.TotalSupplyAirVolume.ToString();
                // Pinned at its lower right corner at X 75, the 給気 total ends at the room column's
                // left edge and rests just above the boundary.
                var supplyText = page.Shapes.AddText(roomViewStartX, floor.Key,
                    airVolMsg, layerKey);
                SetPinTypesAndMargin(supplyText, pin, textMargin5);
                supplyText.TextFontHeight = fontHeight;
                supplyText.Refresh();

                pin = SdoShapePinTypes.LeftBottom;
                airVolMsg = floor.Value.TotalExhaustAirVolume.ToString();
                // Pinned at its lower left corner at X 105, the 排気 total starts at the room
                // column's right edge.
                var exhaustText = page.Shapes.AddText(roomViewEndX, floor.Key,
                    airVolMsg, layerKey);
                SetPinTypesAndMargin(exhaustText, pin, textMargin5);
                exhaustText.TextFontHeight = fontHeight;
                exhaustText.Refresh();
            }
        }


        /// <summary>
        /// 指定位置に指定のフロア名称を描画します。
        /// </summary>
        /// <param name="page">SDOページ。</param>
        /// <param name="groupLineY"></param>
        /// <param name="groupHeight"></param>
        /// <param name="groupName"></param>
        private static void AllViewShapeGroupName(SdoPage page, double groupLineY,
            double groupHeight, string groupName, System.Drawing.Color floorColor)
        {
            if (!String.IsNullOrEmpty(groupName))
            {
                // The name is pinned at the left middle of a box 75 wide and as tall as the group,
                // at the band's mid-height, so it is vertically centered in the group's band to
                // the left of the room column.
                var name = page.Shapes.AddText(0, groupLineY + groupHeight / 2,
                    groupName, -1);
                name.Width = 75;
                name.Height = groupHeight;
                name.TextNonAutoSize = true;
                name.TextShrinkToFit = true;
                name.PinType = SdoShapePinTypes.LeftMiddle;
                name.TextVAligin = SdoTextVAlignTypes.VACenter;
                name.TextHAligin = SdoTextHAlignTypes.HALeft;
                name.TextFontHeight = floorFontHeight;
                name.TextColor = floorColor;
                name.ZOrder(0);
                name.Refresh();
            }
        }

        /// <summary>
        /// フロア区切り線を描画します。
        /// </summary>
        /// <param name="page">SDOページ。</param>
        /// <param name="groupLines"></param>
        private static void AllViewShapeGroupLines(SdoPage page, HashSet<double> groupLines)
        {
            foreach (double groupLine in groupLines)
            {
                SdoLineShape shape = page.Shapes.AddLine(groupStartX, groupLine,
                    groupEndX, groupLine, -1);
                shape.LineWidth = lineWidth;
                shape.LineStyle = DashStyle.Dash;
                shape.Refresh();
            }
        }

        /// <summary>
        /// 指定位置に指定の居室名称を描画します。
        /// </summary>
        /// <param name="page">SDOページ。</param>
        /// <param name="project">プロジェクト。</param>
        /// <param name="roomLocation"></param>
        /// <param name="vRoom"></param>
        private static void ShapeRoomName(SdoPage page, Project project,
            int layerKey, SdoPoint roomLocation, VRoom vRoom, OutputKbn outputKbn)
        {
            string roomName = vRoom.Name;
            int heightSize = vRoom.HeightSize;
            // The designed volume is preferred. A missing or zero designed volume falls back to
            // the necessary volume, and if that is also missing the label shows 0.
            decimal roomAirVolume = vRoom.DesigningVentilationVolume.GetValueOrDefault();
            if (roomAirVolume == 0)
            {
                roomAirVolume = vRoom.NecessaryVentilationVolume.GetValueOrDefault();
            }
            string airVolMsg = roomAirVolume.ToString();
            if (airVolMsg != "")
            {
                // The volume goes on a second line under the room name, with m³/h appended.
                roomName += Environment.NewLine + airVolMsg + "m³/h";
            }

            // Center of the room's rows. X is 75 + 15 = 90, and Y is the top edge minus half the
            // height, using integer division; for example, a top edge of 64 and height 2 give Y
            // 48.
            double middle = roomLocation.X + roomWidth / 2;
            double center = roomLocation.Y - roomHeight * heightSize / 2;
            var roomNameShape = page.Shapes.AddText(middle, center, roomName, layerKey);
            roomNameShape.PinType = SdoShapePinTypes.CenterMiddle;
            roomNameShape.TextHAligin = SdoTextHAlignTypes.HACenter;
            roomNameShape.TextVAligin = SdoTextVAlignTypes.VACenter;
            roomNameShape.TextFontHeight = fontHeight;
            roomNameShape.Refresh();

            // The ventilation type and air-conditioning labels appear only in the view and only
            // for rooms with ChildCount zero or more, which are the rooms ShapeRoomRect gives a
            // full outline.
            if (outputKbn == OutputKbn.View && vRoom.ChildCount >= 0)
            {
                string ventilation = StringUtilities.DisplayName(vRoom.VentilationType);
                int offsetWeight = 1;
                // The heightSize and HeightSize terms cancel, so this Y is the top edge minus 1;
                // the ventilation label hangs from there at the left.
                var middleTopText = page.Shapes.AddText(roomLocation.X + offsetWeight,
                    roomLocation.Y - roomHeight * heightSize - offsetWeight + roomHeight * vRoom.HeightSize, ventilation, layerKey);
                middleTopText.PinType = SdoShapePinTypes.LeftTop;
                middleTopText.TextHAligin = SdoTextHAlignTypes.HALeft;
                middleTopText.TextVAligin = SdoTextVAlignTypes.VATop;
                middleTopText.TextFontHeight = fontHeightRoomFloor;
                middleTopText.Refresh();
                string acType = vRoom.Room.IsAirCondition ? "空調室" : "非空調室";
                offsetWeight = 1;
                // The air-conditioning label rests 1 unit above the room's bottom edge at the
                // left.
                var middleBottomText = page.Shapes.AddText(roomLocation.X + offsetWeight,
                    roomLocation.Y - roomHeight * heightSize + offsetWeight, acType, layerKey);
                middleBottomText.PinType = SdoShapePinTypes.LeftBottom;
                middleBottomText.TextHAligin = SdoTextHAlignTypes.HALeft;
                middleBottomText.TextVAligin = SdoTextVAlignTypes.VABottom;
                middleBottomText.TextFontHeight = fontHeightRoomFloor;
                middleBottomText.Refresh();
            }

            // The floor name goes in the bottom right corner for rooms with ChildCount zero or
            // less whose Room has a Floor; 30 here matches roomWidth. A room with ChildCount
            // exactly zero gets all three corner labels.
            if (vRoom.ChildCount <= 0 && vRoom.Room.Floor != null)
            {
                int vOffset = 1;
                var floorName = page.Shapes.AddText(roomLocation.X + 30 - vOffset,
                    roomLocation.Y - roomHeight * heightSize + vOffset, vRoom.Room.Floor.Name, layerKey);
                floorName.PinType = SdoShapePinTypes.RightBottom;
                floorName.TextHAligin = SdoTextHAlignTypes.HARight;
                floorName.TextVAligin = SdoTextVAlignTypes.VABottom;
                floorName.TextFontHeight = fontHeightRoomFloor;
                floorName.Refresh();
            }
        }

        /// <summary>
        /// 指定矩形の左下位置と高さを求めます。
        /// </summary>
        /// <param name="roomLocation">居室位置。</param>
        /// <param name="connectDuct"></param>
        /// <returns></returns>
        private static SdoRectRegion GetRoomRectRegion(SdoPoint roomLocation, int connectDuct)
        {
            // The room location is the top left corner, so the rectangle runs from Y - height up
            // to Y; for example, location (75, 64) with connectDuct 2 gives X 75 to 105 and Y 32
            // to 64.
            int width = roomWidth;
            int height = roomHeight * connectDuct;
            double sdoRoomX = roomLocation.X;
            double sdoRoomY = roomLocation.Y - height;

            SdoRectRegion roomRect =
                new SdoRectRegion(sdoRoomX, sdoRoomY, sdoRoomX + width, sdoRoomY + height);
            return roomRect;
        }


        /// <summary>
        /// 矩形図形を指定位置に描画します。
        /// </summary>
        /// <param name="page">SDOページ。</param>
        /// <param name="project"></param>
        /// <param name="layerKey"></param>
        /// <param name="roomLocation">矩形位置。</param>
        /// <param name="vRoom"></param>
        private static void ShapeRoomRect(SdoPage page, Project project,
            int layerKey, SdoPoint roomLocation, VRoom vRoom, System.Drawing.Color lineColor)
        {
            // Rooms with ChildCount zero or more get one outline. It starts at this VRoom's top
            // and reaches down by the summed HeightSize of every VRoom that shares this RoomUid,
            // so a Room split into several VRooms is outlined as one block.
            if (vRoom.ChildCount >= 0)
            {
                var parentRooms = project.VContainer.Rooms.Where(room => room.RoomUid == vRoom.RoomUid);
                var connectDuct = parentRooms.Sum(room => room.HeightSize);

                SdoRectRegion roomRect = GetRoomRectRegion(roomLocation, connectDuct);
                var rectangle = page.Shapes.AddRectangle(
                    roomRect.X1, roomRect.Y1, roomRect.X2, roomRect.Y2, layerKey);
                rectangle.LineWidth = lineWidth;
                rectangle.LineColor = lineColor;
                rectangle.Refresh();
            }
            else
            {
                // Rooms with negative ChildCount get no outline, only a broken line along their
                // top edge.
                SdoRectRegion roomRect = GetRoomRectRegion(roomLocation, vRoom.HeightSize);

                // 縦ラインを描画
                int vWidth = 2;
                double x = roomRect.X1 + vWidth;
                // Segments are 2 wide with gaps of 2, starting 2 in from the left. With roomWidth
                // 30 the loop runs for i = 1, 3, ..., 13, giving seven segments; for a room at X
                // 75 they run from 77–79 up to 101–103.
                for (int i = 1; i * vWidth < roomWidth; i += 2)
                {
                    SdoLineShape line = page.Shapes.AddLine(x, roomRect.Y2,
                        x + vWidth, roomRect.Y2, layerKey);
                    line.LineWidth = lineWidth;
                    line.LineColor = lineColor;
                    line.Refresh();
                    x += vWidth * 2;
                }
            }
        }

        /// <summary>
        /// 未選択の居室図形を表示する矩形を描画します。
        /// </summary>
        /// <param name="page"></param>
        /// <param name="roomRect"></param>
        /// <param name="vRoom"></param>
        private static void ShapeSelectedRoomRect(SdoPage page,
            SdoRectRegion roomRect, VRoom vRoom)
        {
            // Uses layer key -1 and no outline. The rectangle is only a filled area carrying the
            // VRoom in its Tag, which lets CanVSelectShape select it.
            var rectangle = page.Shapes.AddRectangle(
                roomRect.X1, roomRect.Y1, roomRect.X2, roomRect.Y2, -1);
            rectangle.FillDraw = true;
            rectangle.FillColor = DrawingTools.roomNotSelectedFillColor;
            rectangle.LineDraw = false;
            rectangle.Tag = vRoom;
            rectangle.Refresh();
        }

        /// <summary>
        /// エラーアイコンを描画します。
        /// </summary>
        /// <param name="page"></param>
        /// <param name="project"></param>
        /// <param name="startPoint"></param>
        /// <param name="size"></param>
        /// <param name="uid"></param>
        private static void ShapeErrorIcon(SdoPage page, Project project, 
            SdoPoint startPoint, SdoSize size,  Guid uid)
        {
            // エラーが存在するなら
            if (project.ErrorInfoContainer.GetVSelectionErrorInfos().Any(item => item.Uid == uid))
            {
                // Among this uid's errors, the highest level picks the bitmap. The first error
                // found at that level becomes the icon's Tag, so the icon is a selectable shape.
                var items = project.ErrorInfoContainer.GetVSelectionErrorInfos().Where(item => item.Uid == uid);
                ErrorInfo.Levels level = ErrorInfoContainer.GetMaxErrorLevel(items);

                ErrorInfo errorInfo = project.ErrorInfoContainer.GetVSelectionErrorInfos().FirstOrDefault(item => item.Uid == uid && item.Level == level);
                Bitmap image = ErrorInfo.GetDrawingBitmap(level);
                SdoImageShape imageShape = page.Shapes.AddImage(startPoint, size, image, -1);
                imageShape.Tag = errorInfo;

                imageShape.Refresh();
            }
        }

        /// <summary>
        /// 縦線の接続ポイント計算
        /// </summary>
        /// <param name="rootIndex"></param>
        /// <returns></returns>
        private static int CalcConnectKey(int rootIndex)
        {
            // Turns a row index into a connect key, for example row 4 into 400. The two spare
            // digits let pass ducts hold keys 25 above or below a row center.
            return rootIndex * VDiagramDrawing.connectKeyDigit;
        }

        /// <summary>
        /// Integer division by 100, so key 475 goes back to row 4. When given a key times
        /// roomHeight it returns a world Y instead: (400 * 16) / 100 = 64.
        /// </summary>
        private static int CalcConnectIndex(int rootIndex)
        {
            return rootIndex / VDiagramDrawing.connectKeyDigit;
        }

        /// <summary>
        /// 風系統の矩形図形情報を作成
        /// </summary>
        /// <param name="vContainer"></param>
        /// <param name="airSectionType"></param>
        /// <param name="roomIndexDic"></param>
        private static HashSet<DuctInfo> CreateDuctInfoList(VContainer vContainer,
            ModelConstants.VDuctAirSectionTypes airSectionType, Dictionary<Guid?, int> roomIndexDic)
        {
            // Returns null rather than an empty set when the side has no ducts. Otherwise rows are
            // resolved first, because each duct's vertical slot depends on its row span.
            if (vContainer.Ducts.Any(duct => duct.AirSectionType == airSectionType))
            {
                HashSet<DuctInfo> ductInfoList = SetDuctInfoListForHorizonalLine(vContainer, airSectionType, roomIndexDic);
                return SetDuctInfoListForVerticalLine(ductInfoList, airSectionType);
            }
            return null;
        }

        /// <summary>
        /// 横線形状の設定
        /// </summary>
        /// <param name="vContainer"></param>
        /// <param name="airSectionType"></param>
        /// <param name="roomIndexDic"></param>
        private static HashSet<DuctInfo> SetDuctInfoListForHorizonalLine(VContainer vContainer, 
            ModelConstants.VDuctAirSectionTypes airSectionType, Dictionary<Guid?, int> roomIndexDic)
        {
            HashSet<DuctInfo> ductInfoList = new HashSet<DuctInfo>();
            // This local hides the roomHeight constant. It holds the number of units below a room,
            // not a world height.
            int roomHeight = 0;
            Dictionary<int, Guid> writedRoomConnections = new Dictionary<int, Guid>();
            var ducts = vContainer.Ducts.Where(root => root.AirSectionType == airSectionType);

            foreach (var writeRootDuct in ducts)
            {
                writedRoomConnections.Clear();
                // These starting values let the first connection set both ends of the span.
                int beforeIndex = int.MaxValue;
                int afterIndex = int.MinValue;
                int indexValue = -1;
                DuctInfo ductInfo = new DuctInfo(writeRootDuct, writeRootDuct.IsPass, writeRootDuct.BranchIndex);
                foreach (var connect in writeRootDuct.RoomConnections)
                {
                    // Rows count from the bottom, while connect.Position counts from the room's
                    // top row. For example, a room of height 2 with 3 units below maps Position 0
                    // to row 4 and Position 1 to row 3. A room missing from roomIndexDic throws
                    // KeyNotFoundException.
                    roomHeight = roomIndexDic[connect.Uid];
                    int connectHeight = vContainer.Rooms[connect.Uid].HeightSize - 1;
                    indexValue = roomHeight + (connectHeight - connect.Position);

                    if (beforeIndex > indexValue)
                    {
                        beforeIndex = indexValue;
                    }
                    if (afterIndex < indexValue)
                    {
                        afterIndex = indexValue;
                    }
                    int connectKey = CalcConnectKey(indexValue);



                    DuctRoomInfo ductRoomInfo = new DuctRoomInfo(connect.Uid,
                        connectKey, connect.IsBase, connectHeight);
                    ductRoomInfo.ArrowKbn = GetArrowKbnForHorizontalDuctLine(
                        airSectionType, writeRootDuct.IsPass, connect);
                    ductInfo.RoomInfos.Add(ductRoomInfo);
                }
                // Non-pass spans are scaled to a finer grid of vUnitCount sub-rows per unit,
                // offset by vDuctHiddenLine, so rows 3 to 4 become 10 to 13. Pass ducts keep raw
                // rows here so SetDuctInfoListForPassDuct can still match keys to span ends before
                // it scales them itself.
                if (writeRootDuct.IsPass == false)
                {
                    ductInfo.BeforeIndex = beforeIndex * vUnitCount + vDuctHiddenLine;
                    ductInfo.AfterIndex = afterIndex * vUnitCount + vDuctHiddenLine;
                }
                else
                {
                    ductInfo.BeforeIndex = beforeIndex;
                    ductInfo.AfterIndex = afterIndex;
                    // A pass duct is checked only against ducts already in the list, so the side
                    // it shifts to depends on the enumeration order of vContainer.Ducts.
                    SetDuctInfoListForPassDuct(ductInfo, ductInfoList);
                }

                ductInfoList.Add(ductInfo);
            }
            return ductInfoList;
        }

        /// <summary>
        /// Moves each connection of a pass duct a quarter row up or down, so its horizontal does
        /// not lie on a line that is already listed. It also converts the span to the fine grid,
        /// moving an end by one step in the same direction as that end's connection.
        /// </summary>
        private static void SetDuctInfoListForPassDuct(DuctInfo ductInfo,
            HashSet<DuctInfo> ductInfoList)
        {
            int testHPosition = 0;
            // Converted to the fine grid in the same way as non-pass ducts; for example, raw rows
            // 2 to 5 start as 7 to 16.
            int beforeVIndexValue = (ductInfo.BeforeIndex * vUnitCount) + vDuctHiddenLine;
            int afterVIndexValue = (ductInfo.AfterIndex * vUnitCount) + vDuctHiddenLine;
            foreach (var roomInfo in ductInfo.RoomInfos)
            {
                int upPassKey = 0;
                int lowPassKey = 0;
                // The key is divided back to a row for comparison; BeforeIndex and AfterIndex
                // still hold raw rows at this point.
                bool isBefore = CalcConnectIndex(roomInfo.HPosition) == ductInfo.BeforeIndex;
                bool isAfter = CalcConnectIndex(roomInfo.HPosition) == ductInfo.AfterIndex;

                testHPosition = roomInfo.HPosition;
                // The top connection tries below its center first, and all other connections try
                // above; either one switches side if some listed connection already holds that
                // key. For example, a top key of 500 tries 475, and if 475 is taken it uses 525.
                if (isAfter)
                {
                    lowPassKey = testHPosition - weightPassDuct;
                    if (ductInfoList.SelectMany(room => room.RoomInfos).
                        Any(room => room.HPosition == lowPassKey))
                    {
                        lowPassKey = 0;
                        upPassKey = testHPosition + weightPassDuct;
                    }
                }
                else
                {
                    upPassKey = testHPosition + weightPassDuct;
                    if (ductInfoList.SelectMany(room => room.RoomInfos).
                        Any(room => room.HPosition == upPassKey))
                    {
                        upPassKey = 0;
                        lowPassKey = testHPosition - weightPassDuct;
                    }
                }
                int setPassValue = 0;

                // A lowPassKey of 0 means the upper side was chosen. An end that moved down pulls
                // its fine-grid end down by passDuctInterval, and one that moved up pushes it up.
                if (lowPassKey != 0)
                {
                    beforeVIndexValue = isBefore ? beforeVIndexValue - passDuctInterval : beforeVIndexValue;
                    afterVIndexValue = isAfter ? afterVIndexValue - passDuctInterval : afterVIndexValue;
                    setPassValue = lowPassKey;
                }
                else
                {
                    beforeVIndexValue = isBefore ? beforeVIndexValue + passDuctInterval : beforeVIndexValue;
                    afterVIndexValue = isAfter ? afterVIndexValue + passDuctInterval : afterVIndexValue;
                    setPassValue = upPassKey;
                }
                roomInfo.HPosition = setPassValue;
            }
            ductInfo.BeforeIndex = beforeVIndexValue >= 0 ? beforeVIndexValue : 0;
            ductInfo.AfterIndex = afterVIndexValue >= 0 ? afterVIndexValue : 0;
        }

        /// <summary>
        /// 縦線形状の設定
        /// </summary>
        /// <param name="ductInfoList"></param>
        /// <param name="airSectionType"></param>
        private static HashSet<DuctInfo> SetDuctInfoListForVerticalLine(HashSet<DuctInfo> ductInfoList,
            ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            HashSet<DuctInfo> setVerticalDuctList = new HashSet<DuctInfo>();
            // Branch columns are placed from unitCount 2 down to 0. A duct whose BranchIndex is
            // not 0, 1 or 2 is never placed and is left out of the returned set.
            for (int unitCount = vUnitCount - 1; unitCount >= 0; unitCount--)
            {
                // Within a column, non-pass ducts come first, then longer spans, then higher tops,
                // so the long ordinary lines claim slots before short lines and pass lines.
                var orderedVerticalList = ductInfoList.
                        Where(duct => duct.BranchIndex == unitCount).OrderBy(root => root.IsPass).
                        ThenByDescending(root => root.AfterIndex - root.BeforeIndex).
                        ThenByDescending(root => root.AfterIndex);

                // The slot count is the greatest number of spans that cross any single fine-grid
                // row in this column.
                int verticalLineCount = GetVerticalLineCount(orderedVerticalList);

                // Column 0 uses the wider vUnitVLineSpace band of 13; the other columns use
                // vUnitSpace, which is 8.
                int vUnitSizeFix = (unitCount == 0) ? vUnitVLineSpace : vUnitSpace;
                double[] verticalLineSpaceList = GetVerticalLineSpaceList(verticalLineCount, vUnitSizeFix);

                HashSet<DuctInfo> writedDuctInfos = new HashSet<DuctInfo>();
                foreach (var ductInfo in orderedVerticalList)
                {
                    // A duct with a zero-length span gets 0 and keeps slot 0. A duct that only
                    // crosses itself gets 1, and GetVerticalIndex gives it the middle slot.
                    int interlapLineCount = GetInterlapLineCount(orderedVerticalList, ductInfo);

                    int realIndex = 0;
                    if (interlapLineCount > 0)
                    {
                        realIndex = GetVerticalIndex(interlapLineCount,
                        verticalLineCount, ductInfo, writedDuctInfos, airSectionType);
                    }
                    double verticalPositionX = 0;
                    // 給気 columns count leftward from the room. For unitCount 2 the base X is 5 + 5
                    // + 13 + 6 = 29; for unitCount 0 it is 5 + 5 + 13 + 18 + 16 = 57. The slot
                    // spacing is added to the right of the base.
                    if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
                    {
                        int roomViewVerticalLineWidth = (vUnitSize * (vUnitCount - unitCount));
                        int orderIndexWidth = (vUnitSpace * (vUnitCount - unitCount - 1));
                        verticalPositionX = (ductInStartX + vMargin + vUnitVLineSpace + roomViewVerticalLineWidth + orderIndexWidth
                            + verticalLineSpaceList[realIndex]);
                    }
                    else if (airSectionType == ModelConstants.VDuctAirSectionTypes.排気)
                    {
                        // 排気 columns count rightward from the room's edge at 105, and the slot
                        // spacing is subtracted. For unitCount 0 the X is 105 + 5 + 13 minus the
                        // spacing, so slots count leftward from 123.
                        int roomViewVerticalLineWidth = (vUnitSize * unitCount);
                        int orderIndexWidth = unitCount > 1 ? ((vUnitSpace * (unitCount - 1)) + vUnitVLineSpace)
                            : ((unitCount == 1) ? vUnitVLineSpace : 0);
                        verticalPositionX = (roomViewEndX + vMargin + roomViewVerticalLineWidth + orderIndexWidth
                            + vUnitSizeFix - verticalLineSpaceList[realIndex]);
                    }
                    // Marks this duct as placed, so later overlapping ducts in the same column
                    // avoid its slot.
                    writedDuctInfos.Add(ductInfo);
                    ductInfo.VerticalX = verticalPositionX;
                    ductInfo.VIndex = realIndex;
                    setVerticalDuctList.Add(ductInfo);
                }
            }
            return setVerticalDuctList;
        }


        /// <summary>
        /// Finds the most spans with a non-zero length that cross any one fine-grid row in this
        /// column. For example, spans 1–7, 4–10 and 8–13 give 2, because at most two of them
        /// overlap at any row.
        /// </summary>
        private static int GetVerticalLineCount(IEnumerable<DuctInfo> ductInfos)
        {
            int maxLineCount = 0;
            foreach (var ductInfo in ductInfos)
            {
                var linqInterlap = ductInfos.Where(duct => duct.BeforeIndex < ductInfo.AfterIndex &&
                    ductInfo.BeforeIndex < duct.AfterIndex && duct.BeforeIndex != duct.AfterIndex).
                    OrderByDescending(duct => duct.AfterIndex);

                int lineCount = linqInterlap.Count();
                // 重なっている最大縦線本数
                if (maxLineCount < lineCount)
                {
                    // The number of ducts overlapping this one is an upper bound on the count at
                    // any of its rows. It is used to skip ducts that cannot raise the maximum
                    // before the exact per-row count is taken.
                    lineCount = 0;
                    for (int index = ductInfo.BeforeIndex; index <= ductInfo.AfterIndex; ++index)
                    {
                        int indexCount = linqInterlap.Count(count => count.BeforeIndex <= index &&
                            count.AfterIndex >= index);
                        //countが今の最大より大きいとテンポラリと交換
                        if (indexCount > lineCount)
                        {
                            lineCount = indexCount;
                        }
                    }

                    if (maxLineCount < lineCount)
                    {
                        maxLineCount = lineCount;
                    }
                }
            }
            return maxLineCount;
        }

        /// <summary>
        /// Splits the band into count + 1 equal steps and returns the position of each step. For
        /// example, count 3 in a band of 8 gives 2, 4, 6 and 8; a count below 2 uses half the band,
        /// so 1 in a band of 13 gives 6.5 and 13. The array has count + 1 entries, so any slot from
        /// 0 to count is in range.
        /// </summary>
        private static double[] GetVerticalLineSpaceList(int allVerticalLineMax, double vLineSpace)
        {
            //垂直距離を計算
            double verticalDistance;
            if (allVerticalLineMax < 2)
            {
                verticalDistance = vLineSpace / 2;
            }
            else
            {
                verticalDistance = (vLineSpace / (allVerticalLineMax + 1));
            }

            double[] verticalLineSpaceList = new double[allVerticalLineMax + 1];
            for (int index = 0; index <= allVerticalLineMax; ++index)
            {
                verticalLineSpaceList[index] = verticalDistance * (index + 1);
            }
            return verticalLineSpaceList;
        }

        /// <summary>
        /// Counts how many spans, this duct's own included, cross the busiest fine-grid row inside
        /// this duct's span. A zero-length span returns 0.
        /// </summary>
        private static int GetInterlapLineCount(IEnumerable<DuctInfo> ductInfos, DuctInfo ductInfo)
        {
            int lineCount = 0;
            if (ductInfo.BeforeIndex != ductInfo.AfterIndex)
            {
                var coaxialInterlapping = ductInfos.Where(coaxial => coaxial.BeforeIndex <
                       ductInfo.AfterIndex && ductInfo.BeforeIndex < coaxial.AfterIndex &&
                       coaxial.BeforeIndex != coaxial.AfterIndex);

                for (int vIndex = ductInfo.BeforeIndex; vIndex <= ductInfo.AfterIndex; ++vIndex)
                {
                    int vLineCount = coaxialInterlapping.Count(vLine => vLine.BeforeIndex <= vIndex &&
                           vLine.AfterIndex >= vIndex);
                    if (vLineCount > lineCount)
                    {
                        lineCount = vLineCount;
                    }
                }
            }
            return lineCount;
        }

        /// <summary>
        /// 系統の順位決定
        /// </summary>
        /// <param name="interlapLineCount">そのRoom上にある縦線本数</param>
        /// <param name="allVerticalLineMax"></param>
        /// <param name="ductInfo"></param>
        /// <param name="writedDuctInfos"></param>
        /// <returns></returns>
        private static int GetVerticalIndex(int interlapLineCount, int allVerticalLineMax,
            DuctInfo ductInfo, HashSet<DuctInfo> writedDuctInfos,
            ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            int retIndex = 0;

            // With fewer than two crossing lines the middle slot is used; for example, a maximum
            // of 3 gives slot 1 and a maximum of 4 gives slot 2.
            if (interlapLineCount < 2)
            {
                retIndex = (int)(allVerticalLineMax / 2.0);
            }
            else
            {
                // 仮想の縦線の中で値が被っているものを探す
                HashSet<int> workIndex = new HashSet<int>(writedDuctInfos.Where(
                    root => root.BeforeIndex < ductInfo.AfterIndex
                    && ductInfo.BeforeIndex < root.AfterIndex
                    && root.BeforeIndex != root.AfterIndex)
                    .OrderBy(duct => duct.VIndex)
                    .Select(duct => duct.VIndex));

                // Slots already taken by overlapping ducts placed earlier in this column; their
                // number is how many lines already sit beside this one.
                int sumIndex = workIndex.Count;

                // The first guess spreads lines evenly. For example, with a maximum of 4, 2
                // crossing lines and one already placed, the step is 2 and the guess is slot 2.
                int maxIndex = (int)((double)allVerticalLineMax/(double)interlapLineCount);

                retIndex = sumIndex * maxIndex;
                // A guess past the last slot falls back to the slot before it.
                if (retIndex > allVerticalLineMax)
                {
                    retIndex = allVerticalLineMax-1;
                }

                // 被ったときの座標再計算
                if (sumIndex > 0 && workIndex.Contains(retIndex))
                {
                    // Free slots are listed from the highest down, and each taken slot is removed
                    // as the loop below reaches it.
                    List<int> enableIndex = new List<int>();
                    for (int index = allVerticalLineMax; index >= 0; index--)
                    {
                        enableIndex.Add(index);
                    }
                    int before = 0;
                    int beforeTmp = 0;
                    int width = 0;
                    // Walks the taken slots looking for a wide gap, with width holding its size
                    // and beforeTmp the slot it follows. The gap from the last taken slot up to
                    // the maximum is checked after the loop.
                    foreach (var value in workIndex)
                    {
                        // テンポラリとwidthを比較し大きい方で置き換え
                        if ((width < value - before))
                        {
                            width = value - beforeTmp;
                            beforeTmp = before;
                        }
                        before = value;
                        enableIndex.Remove(value);
                    }

                    if (width < allVerticalLineMax - before)
                    {
                        width = allVerticalLineMax - beforeTmp;
                        beforeTmp = before;
                    }
                    width++;

                    // The new slot is placed inside that gap: halfway along when fewer than two
                    // lines are still to be placed, otherwise one share of the gap along.
                    int existInterlapIndex = 0;
                    int beforeInterlapLineCount = interlapLineCount - sumIndex;
                    if (beforeInterlapLineCount < 2)
                    {
                        existInterlapIndex = (width / 2) + beforeTmp;
                    }
                    else
                    {
                        existInterlapIndex = (width / beforeInterlapLineCount) + beforeTmp;
                    }

                    if (existInterlapIndex > allVerticalLineMax)
                    {
                        existInterlapIndex = allVerticalLineMax-1;
                    }

                    // If that slot is also taken, 給気 uses the highest free slot below the highest
                    // taken one, or the lowest free slot if none is lower. 排気 ends up with the
                    // highest free slot in either case. If no slot is free, Min or Max throws
                    // InvalidOperationException.
                    if (workIndex.Contains(existInterlapIndex))
                    {
                        int targetIndex = 0;
                        if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
                        {
                            targetIndex = enableIndex.Min();
                            foreach (var index in enableIndex)
                            {
                                if (index < workIndex.Max())
                                {
                                    targetIndex = index;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            targetIndex = enableIndex.Max();
                            foreach (var index in
                                enableIndex.OrderByDescending(value => value))
                            {
                                if (index > workIndex.Min())
                                {
                                    targetIndex = index;
                                    break;
                                }
                            }
                        }
                        retIndex = targetIndex;
                    }
                    else
                    {
                        retIndex = existInterlapIndex;
                    }
                }
            }
            return retIndex;
        }

        /// <summary>
        /// （系統の）
        /// </summary>
        /// <param name="page"></param>
        /// <param name="project"></param>
        /// <param name="layers"></param>
        /// <param name="airSectionType"></param>
        /// <param name="ductInfos"></param>
        /// <param name="outputKbn"></param>
        private static void SetupShapeDuctLine(SdoPage page, Project project, Layers layers,
            ModelConstants.VDuctAirSectionTypes airSectionType, HashSet<DuctInfo> ductInfos,
                OutputKbn outputKbn)
        {

            // Shape count before any duct shape is added; each vertical hit rectangle is later
            // moved to this z-order position.
            int zOrderViewShape = page.Shapes.Count();
            SortedSet<int> connectList = new SortedSet<int>();
            // The layer is chosen per duct in priority order: natural, then pass, then
            // from-exhaust, otherwise the side's default layer.
            int defaultLayerKey = airSectionType == ModelConstants.VDuctAirSectionTypes.給気 ? layers.AD_CY.Key : layers.AD_MA.Key;

            foreach (var ductInfo in ductInfos)
            {
                int ductLayerKey = defaultLayerKey;
                if (ductInfo.VDuct.IsNatural)
                {
                    ductLayerKey = layers.AD_NA.Key;
                }
                else if (ductInfo.IsPass)
                {
                    ductLayerKey = layers.AD_PASS.Key;
                }
                else if (ductInfo.VDuct.IsFromExhaust)
                {
                    ductLayerKey = layers.AD_FE.Key;
                }

                SetupShapeHorizonalDuctLine(page, project, layers, ductLayerKey, ductInfo, airSectionType, outputKbn);

                // 経由系統以外で基準室の高さ比較のために図形情報を保存しておく。
                if (!ductInfo.IsPass)
                {
                    // Only the key of each non-pass duct's base connection is kept; vertical lines
                    // of other ducts leave a gap at these rows.
                    DuctRoomInfo connectInfo = ductInfo.RoomInfos.
                        FirstOrDefault(info => info.IsBase);
                    if (connectInfo != null)
                    {
                        connectList.Add(connectInfo.HPosition);
                    }
                }
            }
            SortedSet<int> arrowPos = new SortedSet<int>();

            // 縦線を描画
            foreach (var verticalDuct in ductInfos)
            {
                // Gap rows for this vertical are every base row, plus every row of ducts in the
                // same column with an equal or lower slot, plus every row of ducts in higher
                // branch columns. ShapeVirticalDuct does not break the line at the duct's own
                // rows.
                arrowPos = new SortedSet<int>(connectList);
                var existHeightList = ductInfos.Where(duct =>
                {
                    return (duct.BranchIndex == verticalDuct.BranchIndex &&
                    duct.VIndex <= verticalDuct.VIndex)
                    || duct.BranchIndex > verticalDuct.BranchIndex || duct.RoomInfos.Count == 0;
                }).
                    SelectMany(arrow => arrow.RoomInfos);

                foreach (var existInfo in existHeightList)
                {
                    if (!arrowPos.Contains(existInfo.HPosition))
                    {
                        arrowPos.Add(existInfo.HPosition);
                    }
                }

                // A span of zero fine-grid rows has no vertical part, because its horizontal has
                // already been drawn. Unlike the horizontal, the vertical line never uses the
                // from-exhaust layer.
                if (verticalDuct.BeforeIndex != verticalDuct.AfterIndex)
                {
                    int ductLayerKey = defaultLayerKey;
                    if (verticalDuct.VDuct.IsNatural)
                    {
                        ductLayerKey = layers.AD_NA.Key;
                    }
                    else if (verticalDuct.IsPass)
                    {
                        ductLayerKey = layers.AD_PASS.Key;
                    }
                    // 縦線の描画
                    ShapeVirticalDuct(page, ductLayerKey, arrowPos,
                        verticalDuct, outputKbn, zOrderViewShape);
                }
            }
            connectList.Clear();
            arrowPos.Clear();
        }


        /// <summary>
        /// RoomによってVDuctを取得する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="roomUid"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static VDuct GetVDuctForRoom(Project project, Guid? roomUid, int position,
            ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            VDuct retVDuct = null;
            if (roomUid != null)
            {
                IEnumerable<VDuct> resultDucts = project.VContainer.Ducts
                        .Where(duct => duct.AirSectionType == airSectionType && !duct.IsPass
                        && duct.RoomConnections.Any(root => root.Uid == roomUid && root.Position == position));
                // Several non-pass ducts can meet at one room row. In that case the root duct
                // among them is returned, which is null if none of them is a root; no match at all
                // also gives null.
                if (resultDucts.Count() > 1)
                {
                    retVDuct = resultDucts.FirstOrDefault(duct => duct.IsRoot);
                }
                else if (resultDucts.Count() == 1)
                {
                    retVDuct = resultDucts.FirstOrDefault();
                }
            }
            return retVDuct;
        }

        /// <summary>
        /// 大元Roomの系統を取得する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="roomUid"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static VDuct GetVDuctForRootRoom(Project project, Guid? roomUid, int position,
            ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            VDuct retVDuct = GetVDuctForRoom(project, roomUid, position, airSectionType);
            // The duct found is kept only when this exact room row is its base connection; a duct
            // that reaches the row through a non-base connection gives null.
            if (retVDuct != null && !retVDuct.RoomConnections.Any(root => root.IsBase &&
              root.Uid == roomUid && root.Position == position))
            {
                retVDuct = null;
            }
            return retVDuct;
        }

        /// <summary>
        /// Pass ducts get an arrow only where the connection asks for one: at the end for 給気 and at
        /// the start for 排気. Ordinary 給気 lines get an end arrow, which sits at the room's left
        /// edge. Ordinary 排気 lines get an end arrow only on the base connection, at the outer edge.
        /// All other cases get none.
        /// </summary>
        private static ArrowKbn GetArrowKbnForHorizontalDuctLine(
            ModelConstants.VDuctAirSectionTypes airSectionType, bool isPass,
            VDuct.RoomConnection roomConnection)
        {
            ArrowKbn arrowKbn = ArrowKbn.None;
            if (isPass)
            {
                if (roomConnection.IsArrow)
                {
                    if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
                    {
                        arrowKbn = ArrowKbn.End;
                    }
                    else if (airSectionType == ModelConstants.VDuctAirSectionTypes.排気)
                    {
                        arrowKbn = ArrowKbn.Start;
                    }
                }
            }
            else if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
            {
                arrowKbn = ArrowKbn.End;
            }
            else if (airSectionType == ModelConstants.VDuctAirSectionTypes.排気 && roomConnection.IsBase)
            {
                arrowKbn = ArrowKbn.End;
            }

            return arrowKbn;
        }

        /// <summary>
        ///  横線計算
        /// </summary>
        /// <param name="airSectionType"></param>
        /// <param name="verticalDuctX"></param>
        /// <param name="isPass"></param>
        /// <param name="isRoot"></param>
        /// <returns></returns>
        private static double CalcHorizontalDuctLine(
            ModelConstants.VDuctAirSectionTypes airSectionType, double verticalDuctX,
            bool isPass, bool isRoot)
        {
            // Only a non-pass base connection runs out to the diagram edge, X 5 for 給気 and 175 for
            // 排気; every other connection stops at its duct's vertical X.
            double horiziontalDuctLineX;
            if (isPass)
            {
                horiziontalDuctLineX = verticalDuctX;
            }
            else if (isRoot)
            {
                if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
                {
                    horiziontalDuctLineX = ductInStartX;
                }
                else
                {
                    horiziontalDuctLineX = ductOutEndX;
                }
            }
            else
            {
                horiziontalDuctLineX = verticalDuctX;
            }
            return horiziontalDuctLineX;
        }

        private static SdoRectRegion GetHorizontalDuctRectangle(
            ModelConstants.VDuctAirSectionTypes airSectionType, double ductLineY,
            double verticalDuctX, double writeAirX, bool isPass, bool isRoot)
        {
            double horiziontalDuctLineX = CalcHorizontalDuctLine(airSectionType,
                verticalDuctX, isPass, isRoot);
            // A zero-height rectangle used as a line. X1 is the left end, so 給気 runs from the duct
            // side to the room's left edge and 排気 runs from the room's right edge outward.
            SdoRectRegion rect = new SdoRectRegion(0, 0, 0, 0);
            rect.Y1 = ductLineY;
            rect.Y2 = ductLineY;

            if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
            {
                rect.X1 = horiziontalDuctLineX;
                rect.X2 = writeAirX;
            }
            else
            {
                rect.X1 = writeAirX;
                rect.X2 = horiziontalDuctLineX;
            }
            return rect;
        }

        /// <summary>
        /// 横線形状の設定
        /// </summary>
        /// <param name="page"></param>
        /// <param name="project"></param>
        /// <param name="layers"></param>
        /// <param name="ductLayerKey"></param>
        /// <param name="ductInfo"></param>
        /// <param name="airSectionType"></param>
        ///  <param name="outputKbn"></param>
        private static void SetupShapeHorizonalDuctLine(SdoPage page,
                Project project, Layers layers, int ductLayerKey, DuctInfo ductInfo,
                ModelConstants.VDuctAirSectionTypes airSectionType, OutputKbn outputKbn)
        {
            double writeAirX = 0;
            SdoShapePinTypes writeAirPin = SdoShapePinTypes.CenterMiddle;
            double commnentX = 0;
            SdoTextHAlignTypes hAlignTypes = SdoTextHAlignTypes.HALeft;
            // Per side, this sets where the air-volume label and the line meet the room column,
            // the pin that keeps that label outside the room, and the outer X and alignment used
            // for comments.
            if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
            {
                writeAirX = roomViewStartX;
                writeAirPin = SdoShapePinTypes.RightBottom;
                commnentX = ductInStartX;
            }
            else if (airSectionType == ModelConstants.VDuctAirSectionTypes.排気)
            {
                writeAirX = roomViewEndX;
                writeAirPin = SdoShapePinTypes.LeftBottom;
                commnentX = ductOutEndX;
                hAlignTypes = SdoTextHAlignTypes.HARight;
            }


            foreach (var roomInfo in ductInfo.RoomInfos)
            {

                // Ducts in column 0 draw every connection; branch ducts skip their base
                // connection.
                if (ductInfo.BranchIndex == 0 || ductInfo.BranchIndex > 0 && !roomInfo.IsBase)
                {
                    // Row center in world units: key 400 gives 400 * 16 / 100 + 8 = 72, the middle
                    // of row 4. A pass key of 475, shifted down from 500, gives 76 + 8 = 84, which
                    // is four units below row 5's center at 88.
                    double ductLineY = CalcConnectIndex(roomInfo.HPosition * roomHeight) + 8;
                    if (roomInfo.IsBase)
                    {
                        SdoPoint commentPoint = new SdoPoint(commnentX, ductLineY);
                        ShapeCommentForHorizontalDuct(page, layers.MT_ETC.Key,
                            commentPoint, hAlignTypes, ductInfo.VDuct);
                    }
                    SdoPoint airSdoPoint = new SdoPoint(writeAirX, ductLineY);
                    ShapeAirVolumeForHorizonalLine(page, project, layers.MT_ETC.Key,
                        ductInfo, roomInfo.RoomUid, airSdoPoint, writeAirPin);

                    List<RoomApplianceInfo> roomAppInfos = null;
                    // Appliances are shown on the base row of non-pass ducts and on every drawn
                    // row of branch ducts. Only systems of this room whose duct on this side is
                    // this duct are included.
                    if ((roomInfo.IsBase && !ductInfo.IsPass) ||
                                ductInfo.BranchIndex > 0)
                    {
                        var application = project.ApplianceContainer.RoomApps.TryItem(roomInfo.RoomUid);
                        if (application != null)
                        {
                            if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
                            {
                                roomAppInfos = application.Infos.Where(info =>
                                    info.VSystemUid != null && info.VSystem.SupplyDuctUid == ductInfo.VDuct.Uid).ToList();
                            }
                            else if (airSectionType == ModelConstants.VDuctAirSectionTypes.排気)
                            {
                                roomAppInfos = application.Infos.Where(info =>
                                    info.VSystemUid != null && info.VSystem.ExhaustDuctUid == ductInfo.VDuct.Uid).ToList();
                            }
                        }
                    }

                    // 風線の描画
                    var rectHDuct = GetHorizontalDuctRectangle(
                        airSectionType, ductLineY, ductInfo.VerticalX,
                        writeAirX, ductInfo.IsPass, roomInfo.IsBase);


                    // 見えない範囲クリック用の矩形
                    if (outputKbn == OutputKbn.View)
                    {
                        // The hit rectangle's tag pairs the duct and the room, so a click maps to
                        // one horizontal line.
                        DuctInfoTag setNDuctTag = new DuctInfoTag(ductInfo.VDuct.Uid, roomInfo.RoomUid);
                        ShapeSelectedHorizontalDuct(page, rectHDuct, setNDuctTag, airSectionType);

                        //横線描画
                        ShapeHorizontalDuct(page, ductLayerKey,
                            rectHDuct, roomInfo.ArrowKbn, ductInfo.VDuct);

                        if (roomInfo.IsBase)
                        {
                            // The duct's error icon goes halfway between the line's right end and
                            // system column 2: for a 給気 base line that is (75 + 23) / 2 = 49, and
                            // for 排気 (175 + 151) / 2 = 163. It is then moved down by half the
                            // icon's height.
                            SdoPoint errorPoint = rectHDuct.ToPoint2();
                            double horiOffset = (errorPoint.X - CalcSystemPosition(airSectionType, 2)) / -2;
                            double vertiOffset = appErrorIconSize.Height / -2;
                            errorPoint.Offset(horiOffset, vertiOffset);
                            ShapeErrorIcon(page, project, errorPoint, appErrorIconSize, ductInfo.VDuct.Uid);
                        }

                        if (roomAppInfos != null)
                        {
                            foreach (var info in roomAppInfos)
                            {
                                // Each appliance gets a 6 by 6 box on the line at its system
                                // column, with its image, labels, hit rectangle and error icon
                                // drawn on top.
                                KeyValuePair<Guid, SdoRectRegion> rectKeyValue =
                                    GetSystemRectRegion(ductLineY, info, airSectionType);
                                // 複数
                                ShapeApplianceImg(page, rectKeyValue.Value, info);
                                ShapeApplianceText(page, project, info, rectKeyValue.Value, layers);
                                ShapeSelectedAppliance(page, project, rectKeyValue, airSectionType);
                                SdoPoint errorIconPoint = rectKeyValue.Value.ToPoint1();
                                ShapeErrorIcon(page, project, errorIconPoint, appErrorIconSize, rectKeyValue.Key);
                            }
                        }
                    }
                    else if (outputKbn == OutputKbn.Print)
                    {
                        // Print mode draws the line in pieces that stop at each appliance box,
                        // from left to right. The last piece, from the final box to the line's
                        // right end, carries the arrow. Without appliances the whole line is drawn
                        // as one piece.
                        SdoRectRegion horizontalDuctRectangle = rectHDuct;
                        if (roomAppInfos != null)
                        {
                            Dictionary<Guid, SdoRectRegion>
                            rectSystems = GetSystemRectRegion(ductLineY, roomAppInfos, airSectionType);

                            double nextDuctLineX = rectHDuct.X1;
                            horizontalDuctRectangle = new SdoRectRegion(nextDuctLineX,
                                rectHDuct.Y1, 0, rectHDuct.Y2);

                            foreach (KeyValuePair<Guid, SdoRectRegion> sys in
                                rectSystems.OrderBy(rect => rect.Value.X1))
                            {
                                horizontalDuctRectangle.X1 = nextDuctLineX;
                                horizontalDuctRectangle.X2 = sys.Value.X1;
                                ShapeHorizontalDuct(page, ductLayerKey, horizontalDuctRectangle,
                                    ArrowKbn.None, ductInfo.VDuct);
                                nextDuctLineX = sys.Value.X2;
                            }
                            horizontalDuctRectangle.X1 = nextDuctLineX;
                            horizontalDuctRectangle.X2 = rectHDuct.X2;

                            // 機器矩形等描画
                            ShapeApplianceGroupShape(page, project, layers, rectSystems, roomAppInfos);
                        }
                        ShapeHorizontalDuct(page, ductLayerKey, horizontalDuctRectangle,
                            roomInfo.ArrowKbn, ductInfo.VDuct);
                    }
                }
            }
        }

        /// <summary>
        /// 横線側風量の描画
        /// </summary>
        /// <param name="page"></param>
        /// <param name="project"></param>
        /// <param name="layerKey"></param>
        /// <param name="ductInfo"></param>
        /// <param name="roomUid"></param>
        /// <param name="airSdoPoint"></param>
        /// <param name="writeAirPin"></param>
        private static void ShapeAirVolumeForHorizonalLine(SdoPage page, Project project,
            int layerKey, DuctInfo ductInfo, Guid roomUid, SdoPoint airSdoPoint,
            SdoShapePinTypes writeAirPin)
        {
            string airVolMsg = "";
            VDuct.RoomConnection connection = ductInfo.VDuct.RoomConnections.TryItem(roomUid);

            // Base connections of branch ducts get no label; the caller already skips those rows.
            // A missing volume prints 0.
            if (!connection.IsBase || ductInfo.BranchIndex == 0)
            {
                airVolMsg = connection.AirVolume.GetValueOrDefault().ToString();
                var airVolumeText = page.Shapes.AddText(airSdoPoint, airVolMsg, layerKey);
                SetPinTypesAndMargin(airVolumeText, writeAirPin, textMargin5);
                airVolumeText.TextFontHeight = fontHeight;
                airVolumeText.Refresh();
            }
        }

        /// <summary>
        /// 横線コメントを作成する
        /// </summary>
        /// <param name="page"></param>
        /// <param name="layerKey"></param>
        /// <param name="point"></param>
        /// <param name="hAlignType"></param>
        /// <param name="vDuct"></param>
        private static void ShapeCommentForHorizontalDuct(SdoPage page, int layerKey,
            SdoPoint point, SdoTextHAlignTypes hAlignType, VDuct vDuct)
        {
            string comment = vDuct.Comment;
            // Ducts set for room exhaust or fed from exhaust show the destination comment instead
            // of the general one. An empty result draws nothing.
            if (vDuct.IsRoomExhaustSetting || vDuct.IsFromExhaust)
            {
                comment = vDuct.ExDestComment;
            }
            if (!String.IsNullOrEmpty(comment))
            {
                var commnentText = page.Shapes.AddText(point, comment, layerKey);
                SdoShapePinTypes pinType = (hAlignType == SdoTextHAlignTypes.HARight) ? SdoShapePinTypes.RightBottom
                            : SdoShapePinTypes.LeftBottom;
                SetPinTypesAndMargin(commnentText, pinType, textMargin75);
                // An 18 by 8 box that shrinks the text to fit, pinned at the outer corner so the
                // comment rests on the line inside the side band.
                commnentText.Width = vCommentMargin;
                commnentText.Height = 8;
                commnentText.TextNonAutoSize = true;
                commnentText.TextShrinkToFit = true;
                commnentText.TextVAligin = SdoTextVAlignTypes.VABottom;
                commnentText.TextHAligin = hAlignType;
                commnentText.TextFontHeight = fontHeight;
                commnentText.Refresh();
            }
        }

        /// <summary>
        /// Returns the left X of a system column. 給気 positions count leftward from the room, giving
        /// 51, 37 and 23 for positions 0, 1 and 2; 排気 positions count rightward, giving 123, 137
        /// and 151. Any other side gives 0. GetSystemPosition performs the reverse lookup.
        /// </summary>
        public static double CalcSystemPosition(ModelConstants.VDuctAirSectionTypes airSectionType, int position)
        {
            double systemRectX = 0;
            if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
            {
                systemRectX = ductInStartX + vMargin + vUnitVLineSpace
                    + vUnitSizeFS * ((vUnitCount - position - 1));
            }
            else if (airSectionType == ModelConstants.VDuctAirSectionTypes.排気)
            {
                systemRectX = roomViewEndX + vMargin + vUnitVLineSpace + vUnitSizeFS * position;
            }
            return systemRectX;
        }

        /// <summary>
        /// Returns the left X of a column's wider preview box, 4 less than the system box, so that
        /// the 14-wide preview is centered on the 6-wide box; for example, 給気 position 0 gives 47.
        /// </summary>
        public static double CalcSystemPositionForFrontShapes(ModelConstants.VDuctAirSectionTypes airSectionType, int position)
        {
            double horizontalLineX = CalcSystemPosition(airSectionType, position);
            return horizontalLineX - (vUnitSizeFS - vUnitSize) / 2;
        }

        /// <summary>
        /// Keyed by VSystemUid, so two appliance infos on the same system make Add throw
        /// ArgumentException.
        /// </summary>
        private static Dictionary<Guid, SdoRectRegion> GetSystemRectRegion(double rocationY,
            List<RoomApplianceInfo> roomAppInfos, ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            Dictionary<Guid, SdoRectRegion> systems = new Dictionary<Guid, SdoRectRegion>();
            foreach (var roomAppInfo in roomAppInfos)
            {
                KeyValuePair<Guid, SdoRectRegion> keyValue =
                    GetSystemRectRegion(rocationY, roomAppInfo, airSectionType);
                systems.Add(keyValue.Key, keyValue.Value);
            }
            return systems;
        }

        private static KeyValuePair<Guid, SdoRectRegion> GetSystemRectRegion(double rocationY,
            RoomApplianceInfo roomAppInfo, ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            // A 6 by 6 box centered on the line. vUnitSize / 2 is the integer 3, so a line at Y 72
            // gives a box from Y 69 to 75.
            double systemRectY = rocationY - vUnitSize / 2;
            int position = 0;
            VSystem system = roomAppInfo.VSystem;
            if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
            {
                position = system.SupplyPosition;
            }
            else if (airSectionType == ModelConstants.VDuctAirSectionTypes.排気)
            {
                position = system.ExhaustPosition;
            }
            double systemRectX = CalcSystemPosition(airSectionType, position);

            SdoRectRegion rect = new SdoRectRegion(systemRectX, systemRectY,
                systemRectX + vUnitSize, systemRectY + vUnitSize);

            // A missing VSystemUid becomes Guid.Empty as the key.
            Guid systemUid = roomAppInfo.VSystemUid.GetValueOrDefault();
            KeyValuePair<Guid, SdoRectRegion> keyValue = new KeyValuePair<Guid, SdoRectRegion>(systemUid, rect);
            return keyValue;
        }

        private static void ShapeApplianceGroupShape(SdoPage page, Project project,
            Layers layers, Dictionary<Guid, SdoRectRegion> rectSystems, List<RoomApplianceInfo> roomAppInfos)
        {
            foreach (var roomAppInfo in roomAppInfos)
            {
                // Uses the same VSystemUid key that GetSystemRectRegion built; Value throws
                // InvalidOperationException if the uid is null.
                SdoRectRegion systemRegion = rectSystems[roomAppInfo.VSystemUid.Value];

                // 機器図形
                if (roomAppInfo.SelectionInfo.FigureGroupShapeV != null)
                {
                    List<SdoLayer> newLayers = null;
                    // The figure is copied onto the AS_CN layer. Its top shape is then scaled
                    // uniformly by the smaller of the two ratios so it fits the 6 by 6 box, and
                    // centered on it; for example, a 12 by 6 figure gets scale 0.5.
                    SdoShapeList newShape = page.Shapes.AddShapeCopy(
                        roomAppInfo.SelectionInfo.FigureGroupShapeV, layers.AS_CN, ref newLayers, true);
                    var copyShape = newShape[0].TopMost();

                    var scaleSize = Math.Min(systemRegion.Width / copyShape.Width,
                        systemRegion.Height / copyShape.Height);
                    copyShape.ChangeScale(systemRegion.ToPoint1(), scaleSize, scaleSize);

                    copyShape.Pin  = systemRegion.Center;
                    copyShape.PinType = SdoShapePinTypes.CenterMiddle;
                    copyShape.Refresh();
                }

                // Num
                if (roomAppInfo.ApplianceInfoUid != Guid.Empty)
                {
                    // Labels are drawn only when an appliance info is linked.
                    ShapeApplianceText(page, project, roomAppInfo, systemRegion, layers);
                }
            }
        }

        /// <summary>
        /// 機器シンボル図を取得する
        /// </summary>
        /// <param name="page"></param>
        /// <param name="systemRegion"></param>
        /// <param name="roomAppInfo"></param>
        private static void ShapeApplianceImg(SdoPage page, SdoRectRegion systemRegion,
            RoomApplianceInfo roomAppInfo)
        {
            // 機器図形
            SdoSize imageSize = new SdoSize(vUnitSize, vUnitSize);
            // The bitmap is placed at the box's first corner at the box's 6 by 6 size, on layer
            // key -1.
            Bitmap image = roomAppInfo.SelectionInfo.FigureImage;
            SdoImageShape appImageShape =
                page.Shapes.AddImage(systemRegion.ToPoint1(), imageSize, image, -1);
            appImageShape.Refresh();
        }

        /// <summary>
        /// 機器で使うユニット情報を作成する
        /// </summary>
        /// <param name="page"></param>
        /// <param name="roomAppInfo"></param>
        /// <param name="rectSystem"></param>
        /// <param name="layers"></param>
        private static void ShapeApplianceText(SdoPage page, Project project,
            RoomApplianceInfo roomAppInfo, SdoRectRegion rectSystem, Layers layers)
        {
            int defaultMult = 1;

            // Nothing is drawn when the ApplianceInfo is not found.
            ApplianceInfo appInfo = project.ApplianceContainer.AppInfos.TryItem(roomAppInfo.ApplianceInfoUid);
            if (appInfo != null)
            {
                //  機器番号
                string appNum = appInfo.Number ?? ""; 
                // The number is centered above the box, the count goes to the right of the box's
                // middle, and the air volume is centered below the box.
                var appNumText = page.Shapes.AddText(
                    rectSystem.X1 + vUnitSize / 2, rectSystem.Y2,
                    appNum, layers.MT_NO.Key);
                SetPinTypesAndMargin(appNumText, SdoShapePinTypes.CenterBottom, textMargin75);
                appNumText.TextHAligin = SdoTextHAlignTypes.HACenter;
                appNumText.TextFontHeight = fontHeight;
                appNumText.Refresh();

                // 数量 ×
                if (appInfo.Count > defaultMult)
                {
                    // The count is shown only from 2 up, for example as ×2.
                    string mult = "×" + appInfo.Count.ToString();

                    var appCountText = page.Shapes.AddText(
                        rectSystem.X2, rectSystem.Center.Y,
                        mult, layers.MT_ETC.Key);
                    SetPinTypesAndMargin(appCountText, SdoShapePinTypes.LeftBottom, textMargin5);
                    appCountText.TextFontHeight = fontHeight;
                    appCountText.Refresh();
                }

                // 風量
                decimal? roomAirVolume = AppTableBase.GetAirVolume(
                                            Project.Current, roomAppInfo.ApplianceInfo.Spec, roomAppInfo.VSystem.AirSectionType);
                // A null volume gives an empty label, since a null nullable decimal formats as an
                // empty string.
                string AirVolumeInfo = roomAirVolume.ToString();
                var airVolumeText = page.Shapes.AddText(
                    rectSystem.X1 + vUnitSize / 2, rectSystem.Y1,
                    AirVolumeInfo, layers.MT_ETC.Key);
                SetPinTypesAndMargin(airVolumeText, SdoShapePinTypes.CenterTop, textMargin75);
                airVolumeText.TextHAligin = SdoTextHAlignTypes.HACenter;
                airVolumeText.TextFontHeight = fontHeight;
                airVolumeText.Refresh();
            }
        }


        private static void ShapeSelectedAppliance(SdoPage page, Project project,
            KeyValuePair<Guid, SdoRectRegion> rectKeyValue,
            ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            SdoRectRegion systemRegion = rectKeyValue.Value;
            // Fill and outline use the same not-selected color. The Tag pairs the VSystem with the
            // side, so a system drawn on both sides gets two separate tags.
            var rectangle = page.Shapes.AddRectangle(
                systemRegion.X1, systemRegion.Y1, systemRegion.X2, systemRegion.Y2, -1);

            rectangle.PinType = SdoShapePinTypes.CenterMiddle;
            rectangle.FillDraw = true;
            rectangle.FillColor = DrawingTools.applianceNotSelectedFillColor;
            rectangle.LineDraw = true;
            rectangle.LineColor = rectangle.FillColor;
            if (rectangle != null)
            {
                SystemInfoTag setSystemTag = new SystemInfoTag(
                    project.VContainer.Systems[rectKeyValue.Key],
                    airSectionType);
                rectangle.Tag = setSystemTag;
            }
            rectangle.Refresh();
        }

        /// <summary>
        /// 矢印の座標を取得する処理
        /// </summary>
        /// <param name="arrowKbn"></param>
        /// <param name="shapeLine"></param>
        /// <returns></returns>
        private static SdoPointCollection GetShapeArrowPoint(ArrowKbn arrowKbn,
            SdoLineShape shapeLine)
        {
            // Builds a three-point head from the line's region. Start puts the tip at the left end
            // (X1, Y1) and End at the right end (X2, Y1); the other two points are offset by
            // arrowSize in X, with the sign flipped between Start and End, and by arrowWidth up
            // and down. None returns an empty collection, which the arrow drawers skip.
            SdoPointCollection arrowOrginalSdoPoints = new SdoPointCollection();
            double arrowWidth = 0.5;
            SdoRectRegion lineRect = shapeLine.GetRegion().GetRectRegion();

            if (arrowKbn == ArrowKbn.Start)
            {
                SdoPoint arrowLineStart = new SdoPoint(lineRect.X1, lineRect.Y1);
                SdoPoint arrowPoint1 = arrowLineStart.ToSubtract(
                    new SdoPoint(arrowSize * -1, arrowWidth));
                SdoPoint arrowPoint2 = arrowLineStart.ToSubtract(
                    new SdoPoint(arrowSize * -1, arrowWidth * -1));


                arrowOrginalSdoPoints.Add(ref arrowPoint1);
                arrowOrginalSdoPoints.Add(ref arrowLineStart);
                arrowOrginalSdoPoints.Add(ref arrowPoint2);
            }
            else if (arrowKbn == ArrowKbn.End)
            {
                SdoPoint arrowLineStart = new SdoPoint(lineRect.X2, lineRect.Y1);
                SdoPoint arrowPoint1 = arrowLineStart.ToSubtract(
                    new SdoPoint(arrowSize, arrowWidth));
                SdoPoint arrowPoint2 = arrowLineStart.ToSubtract(
                    new SdoPoint(arrowSize, arrowWidth * -1));


                arrowOrginalSdoPoints.Add(ref arrowPoint1);
                arrowOrginalSdoPoints.Add(ref arrowLineStart);
                arrowOrginalSdoPoints.Add(ref arrowPoint2);
            }
            return arrowOrginalSdoPoints;
        }

        private static void ShapeArrowSymbol(SdoPage page, SdoPointCollection points,
            SdoLineShape shapeLine)
        {
            // Draws only a full three-point head, filled and on the line's layer in the line's
            // color.
            if (points.Count == 3)
            {
                SdoPolylineShape arrowShape = null;
                arrowShape = page.Shapes.AddPolyline(points, false, shapeLine.LayerKey);
                arrowShape.LineDraw = true;
                arrowShape.LineColor = shapeLine.LineColor;
                arrowShape.FillDraw = true;
                arrowShape.FillColor = shapeLine.LineColor;
                arrowShape.Refresh();
            }
        }

        private static void ViewFrontShapesRectangle(SdoPage page, SdoPoint stPoint, SdoPoint edPoint,
            object tagItem, bool isFillRectangle)
        {
            // Preview shapes go on ViewFrontShapes, not on the page's shape list. Fill mode gives
            // the solid highlight for the chosen column, and outline mode gives the gray dashed
            // box around free columns.
            SdoRectangleShape fillRectangle = page.ViewFrontShapes.
                    AddRectangle(stPoint, edPoint, -1);
            fillRectangle.Tag = tagItem;
            fillRectangle.PinType = SdoShapePinTypes.CenterMiddle;

            if (isFillRectangle)
            {
                fillRectangle.LineDraw = false;
                fillRectangle.FillDraw = true;
                fillRectangle.FillColor = DrawingTools.applianceSelectedFillColor;
                fillRectangle.LineWidth = 0;
            }
            else
            {
                fillRectangle.LineDraw = true;
                fillRectangle.LineColor = Color.Gray;
                fillRectangle.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                fillRectangle.LineWidth = lineWidth;
            }
            fillRectangle.LinePrintWidth.Items.Clear();
            fillRectangle.Refresh();
        }

        private static SdoLineShape ViewFrontShapesLine(SdoPage page, SdoPoint stPoint, SdoPoint edPoint,
            object tagItem)
        {
            // Draws a gray dashed preview line and returns it so callers can add an arrow head on
            // it.
            SdoLineShape shapeLine = page.ViewFrontShapes.AddLine(stPoint, edPoint, -1);
            shapeLine.Tag = tagItem;
            shapeLine.LineColor = Color.Gray;
            shapeLine.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            shapeLine.LineWidth = lineWidth;
            shapeLine.LinePrintWidth.Items.Clear();
            shapeLine.Refresh();
            return shapeLine;
        }

        private static void ViewFrontShapesArrowSymbol(SdoPage page, SdoPointCollection points,
            SdoLineShape shapeLine, object tagItem)
        {

            if (points.Count == 3)
            {
                // アロー表示
                SdoPolylineShape arrowShape = null;
                // Same head as ShapeArrowSymbol, but on the preview list and tagged like the line
                // it belongs to.
                arrowShape = page.ViewFrontShapes.AddPolyline(points, false, shapeLine.LayerKey);
                arrowShape.Tag = tagItem;
                arrowShape.LineDraw = true;
                arrowShape.LineColor = shapeLine.LineColor;
                arrowShape.FillDraw = true;
                arrowShape.FillColor = shapeLine.LineColor;
                arrowShape.Refresh();
            }
        }

        /// <summary>
        /// 指定位置に横線を描画します。
        /// </summary>
        /// <param name="page">SDOページ。</param>
        /// <param name="layerKey"></param>
        /// <param name="rectHDuct">横線の位置</param>
        /// <param name="arrowKbn">矢印種別</param>
        /// <param name="duct">メインダクト</param>
        private static void ShapeHorizontalDuct(SdoPage page, int layerKey, SdoRectRegion rectHDuct,
            ArrowKbn arrowKbn, VDuct duct = null)
        {
            // The line is tagged with the duct, or null when none is given, so with a duct it
            // becomes selectable through CanVSelectShape. The arrow head is added after Refresh
            // and is computed from the line's region.
            SdoLineShape shape = page.Shapes.AddLine(rectHDuct.X1, rectHDuct.Y1,
                rectHDuct.X2, rectHDuct.Y2, layerKey);
            // 細さを設定
            shape.LineWidth = lineWidth;

            // Tagを設定
            shape.Tag = duct; 
            shape.Refresh();

            // 矢印シンボルの表示
            SdoPointCollection points = GetShapeArrowPoint(arrowKbn, shape);
            ShapeArrowSymbol(page, points, shape);
        }

        private static void ShapeSelectedHorizontalDuct(SdoPage page,
            SdoRectRegion rectHDuct, DuctInfoTag setTagDuctTag,
            ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            // The hit area spans 1 above and 1 below the line and extends 0.1 past the outer end:
            // left for 給気, right for 排気.
            double stHDuctX = rectHDuct.X1;
            double edHDuctX = rectHDuct.X2;
            if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
            {
                stHDuctX = rectHDuct.X1 - 0.1;
            }
            else
            {
                edHDuctX = rectHDuct.X2 + 0.1;
            }

            var rectangle = page.Shapes.AddRectangle(
                stHDuctX, rectHDuct.Y1 - selectLine, edHDuctX, rectHDuct.Y2 + selectLine, -1);
            rectangle.FillDraw = true;
            rectangle.FillColor = DrawingTools.ductNotSelectedFillOpaqueColor;
            rectangle.LineDraw = true;
            rectangle.LineColor = rectangle.FillColor;
            rectangle.Tag = setTagDuctTag;
            rectangle.Refresh();
        }

        /// <summary>
        /// 指定位置に縦線を描画します。
        /// </summary>
        /// <param name="page">SDOページ。</param>
        /// <param name="layerKey"></param>
        /// <param name="connectList"></param>
        /// <param name="writedDuctInfo"></param>
        private static void ShapeVirticalDuct(SdoPage page, int layerKey, SortedSet<int> connectList,
            DuctInfo writedDuctInfo, OutputKbn outputKbn, int zOrderViewShape)
        {
            // The vertical runs from the lowest to the highest key among this duct's connections.
            int startHeight = writedDuctInfo.RoomInfos.Min(pass => pass.HPosition);
            int endHeight = writedDuctInfo.RoomInfos.Max(pass => pass.HPosition);
            double ductLineYS = 0;
            double ductLineYE = 0;

            //縦線の垂直位置計算
            ductLineYS = CalcConnectIndex(startHeight * roomHeight) +
                (roomHeight / 2);
            ductLineYE = 0;

            // Each hit rectangle starts 1 below the start of its line segment.
            double selectLineYS = ductLineYS - vDuctHiddenLine;

            // connectList is sorted, so keys are read from the bottom up, and a key above the top
            // end stops the loop. At every other duct's row inside the span the line ends 1 below
            // that row's center and restarts 1 above it. For example, a span from key 300 (Y 56)
            // to 700 (Y 120) that crosses key 500 (Y 88) gives segments 56–87 and 89–120.
            foreach (var connectIndex in connectList)
            {
                if (connectIndex > endHeight)
                {
                    break;
                }
                else if (!writedDuctInfo.RoomInfos.Any(info => info.HPosition == connectIndex) &&
                        startHeight <= connectIndex)
                {
                    ductLineYE = CalcConnectIndex(connectIndex * roomHeight) +
                        (roomHeight / 2) - vDuctHiddenLine;
                    var duct = page.Shapes.AddLine(
                        writedDuctInfo.VerticalX, ductLineYS,
                        writedDuctInfo.VerticalX, ductLineYE, layerKey);
                    // 細さを設定
                    duct.LineWidth = lineWidth;
                    // In the view the line itself stays untagged and a separate hit rectangle
                    // covers it; in print the line carries the duct.
                    if (outputKbn == OutputKbn.View)
                    {
                        ShapeSelectedVirticalDuct(page, writedDuctInfo.VerticalX,
                            selectLineYS, ductLineYE, writedDuctInfo.VDuct.Uid, zOrderViewShape);
                    }
                    else
                    {
                        duct.Tag = writedDuctInfo.VDuct;
                    }
                    duct.Refresh();
                    ductLineYS = ductLineYE + vDuctHiddenLine * 2;
                    selectLineYS = ductLineYS;
                }
            }
            // The last segment runs from the last gap to the top connection's center.
            ductLineYE = CalcConnectIndex(endHeight * roomHeight) +
                (roomHeight / 2);
            SdoRectRegion ductRegion = new SdoRectRegion(0, 0, 0, 0);
            ductRegion.X1 = writedDuctInfo.VerticalX;
            ductRegion.Y1 = ductLineYS;
            ductRegion.X2 = writedDuctInfo.VerticalX;
            ductRegion.Y2 = ductLineYE;
            var durctShape = page.Shapes.AddLine(ductRegion.X1, ductRegion.Y1, 
                ductRegion.X2, ductRegion.Y2, layerKey);
            // 細さを設定
            durctShape.LineWidth = lineWidth;
            if (outputKbn == OutputKbn.View)
            {
                // The last hit rectangle extends 1 past the top of the line.
                ShapeSelectedVirticalDuct(page, writedDuctInfo.VerticalX,
                    selectLineYS, ductLineYE + vDuctHiddenLine,
                    writedDuctInfo.VDuct.Uid, zOrderViewShape);
            }
            else
            {
                durctShape.Tag = writedDuctInfo.VDuct;
            }
            durctShape.Refresh();
        }

        /// <summary>
        /// 指定位置に縦線の見えない図形を描画します。
        /// </summary>
        /// <param name="page"></param>
        /// <param name="ductLineX"></param>
        /// <param name="stDuctLineY"></param>
        /// <param name="edDuctLineY"></param>
        /// <param name="ductUid"></param>
        /// <param name="zOrderViewShape"></param>
        private static void ShapeSelectedVirticalDuct(SdoPage page, double ductLineX, 
            double stDuctLineY, double edDuctLineY, Guid ductUid, int zOrderViewShape)
        {
            // The tag has an empty room uid and IsVerticalDuct set, so it never equals a
            // horizontal tag for the same duct.
            DuctInfoTag vDuctTag = new DuctInfoTag(ductUid, Guid.Empty);
            vDuctTag.IsVerticalDuct = true;

            var rectangle = page.Shapes.AddRectangle(
                ductLineX - selectLine, stDuctLineY, ductLineX + selectLine, 
                edDuctLineY, -1);
            rectangle.FillDraw = true;
            rectangle.FillColor = DrawingTools.ductNotSelectedFillOpaqueColor;
            rectangle.LineDraw = true;
            rectangle.LineColor = rectangle.FillColor;
            rectangle.Tag = vDuctTag;
            rectangle.ZOrder(zOrderViewShape);
            rectangle.Refresh();
        }

        /// <summary>
        /// 指定名のレイヤを取得し、無ければ作成します。
        /// </summary>
        /// <param name="page"></param>
        /// <param name="layerName"></param>
        /// <param name="isPointSearch"></param>
        /// <param name="isEnabled"></param>
        /// <returns></returns>
        public static SdoLayer CreateLayer(SdoPage page, string layerName, bool isPointSearch, bool isEnabled)
        {
            // An existing layer is returned unchanged, with its own PointSearch and Enabled
            // values; the flags apply only when the layer is created here.
            SdoLayer layer = page.Layers.ItemOfText(layerName);
            if (layer == null)
            {
                layer = page.Layers.Add(layerName);
                layer.PointSearch = isPointSearch;
                layer.Enabled = isEnabled;
            }
            return layer;
        }

        /// <summary>
        /// 対象プロジェクトにある居室の矩形図形を全体ビュー図面に表示する幅から上限・底限を割りだし、初期表示とします。
        /// </summary>
        /// <param name="page"></param>
        /// <param name="project"></param>
        public static void InitSetShowZoomArea(SdoPage page, Project project)
        {
            int allHeightCount = project.VContainer.Rooms.Sum(vRoom => vRoom.HeightSize);

            // Zooms to about the top eight rows, with 10 units of margin on each side in X, from
            // half a row below the eighth row to one row above the top. For example, 20 units give
            // Y 184 to 336. Math.Max(-1, ...) holds the bottom at -24 when there are fewer than
            // seven units.
            SdoRectRegion zoomArea = new SdoRectRegion(groupStartX - vMargin * 2, (Math.Max(-1, allHeightCount - initZoomRoomCount) * roomHeight 
                - roomHeight / 2), groupEndX + vMargin * 2, ((allHeightCount + 1) * roomHeight)); 
            page.ZoomArea(zoomArea);
        }

        /// <summary>
        /// 指定位置から系統の種類を取得
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public static ModelConstants.VDuctAirSectionTypes GetVDuctAirSectionTypesForLocation(SdoPoint location)
        {
            ModelConstants.VDuctAirSectionTypes retArirSectionType = ModelConstants.VDuctAirSectionTypes.None;

            // Only X is tested, against the 給気 band from 5 to 75 and the 排気 band from 105 to 175;
            // the room column and the outer margins give None.
            SdoRectRegion supplyArea = new SdoRectRegion(ductInStartX, 0,
                roomViewStartX, 0);
            SdoRectRegion exhaustArea = new SdoRectRegion(roomViewEndX, 0,
                ductOutEndX, 0);

            if (supplyArea.InPointX(location.X))
            {
                retArirSectionType = ModelConstants.VDuctAirSectionTypes.給気;
            }
            else if (exhaustArea.InPointX(location.X))
            {
                retArirSectionType = ModelConstants.VDuctAirSectionTypes.排気;
            }
            return retArirSectionType;
        }

        public static RoomInfoOnCursor GetRoomInformationOnCursor(Project project, double locationY)
        {
            VContainer vContainer = project.VContainer;

            // Repeats the top-down layout of AddPageShapes. This relies on Groups enumerating in
            // the same order in which their rooms are drawn.
            int allHeightCount = vContainer.Rooms.Sum(vRoom => vRoom.HeightSize) * roomHeight;
            double floorStartHeight = 0;
            double floorLineHeight = allHeightCount;
            Guid? groupUid = null;

            // Y位置とフロアを求める
            foreach (VGroup group in vContainer.Groups)
            {
                int floorCount = 0;
                var vRooms = vContainer.Rooms.Where(room => room.GroupUid == group.Uid);
                foreach (VRoom vRoom in vRooms)
                {
                    int heightCount = vContainer.Rooms[vRoom.Uid].HeightSize;
                    floorCount += heightCount;
                }
                floorStartHeight = floorLineHeight - floorCount * roomHeight;

                // Group bands include both ends, so a Y exactly on a boundary matches the upper
                // group, which is checked first.
                if (locationY >= floorStartHeight && floorLineHeight >= locationY)
                {
                    groupUid = group.Uid;
                    break;
                }
                else
                {
                    floorLineHeight = floorStartHeight;
                }
            }
            int hIndex = -1;
            double roomStartHeight = -1;
            Guid? roomUid = null;
            if (groupUid != null)
            {
                List<VRoom> rooms = new List<VRoom>(vContainer.
                    Rooms.Where(room => room.GroupUid == groupUid));

                foreach (VRoom room in rooms)
                {
                    roomStartHeight = floorLineHeight - room.HeightSize * roomHeight;
                    if (locationY >= roomStartHeight && floorLineHeight >= locationY)
                    {
                        // 16 here equals roomHeight. The unit index is counted from the room's
                        // bottom and then turned into a row counted from the top. For example, a
                        // room with its bottom at 32, height 2 and Y 55 gives itemIndex 1, hIndex
                        // 0 and a row bottom of 48.
                        int itemIndex = (int)((locationY - roomStartHeight) / 16);
                        hIndex = room.HeightSize - itemIndex - 1;
                        roomStartHeight = roomStartHeight + (itemIndex * roomHeight);
                        roomUid = room.Uid;
                        break;
                    }

                    // Moves down to the next room's top edge.
                    floorLineHeight = roomStartHeight;
                }

                rooms.Clear();
            }

            // When no group matches, the info has a null uid, hIndex -1 and a start of -1.
            RoomInfoOnCursor info = new RoomInfoOnCursor(roomUid, hIndex, roomStartHeight);
            return info;
        }

        /// <summary>
        /// RoomInfoから系統の種類を取得
        /// </summary>
        /// <param name="roomInfo"></param>
        /// <param name="airSectionType"></param>
        /// <returns></returns>
        public static DuctType GetDuctTypeForRoomInfo(Project project,
            RoomInfoOnCursor roomInfo, ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            DuctType ductType = DuctType.None;

            if (roomInfo.RoomUid != null)
            {
                VDuct vDuct = GetVDuctForRoom(project, roomInfo.RoomUid,
                        roomInfo.RoomIndex, airSectionType);
                if (vDuct != null)
                {
                    // Branch ducts give BranchDuct whatever the connection. Otherwise the base
                    // connection at that row gives RootDuct and any other connection gives
                    // NodeDuct. No room or no duct gives None.
                    if (vDuct.BranchIndex > 0)
                    {
                        ductType = DuctType.BranchDuct;
                    }
                    else
                    {
                        VDuct.RoomConnection connectRoom = vDuct.RoomConnections.
                             FirstOrDefault(room =>
                                 room.Uid == roomInfo.RoomUid &&
                                 room.Position == roomInfo.RoomIndex);
                        if (connectRoom != null)
                        {
                            if (connectRoom.IsBase)
                            {

                                ductType = DuctType.RootDuct;
                            }
                            else
                            {

                                ductType = DuctType.NodeDuct;
                            }
                        }
                    }
                }
            }
            return ductType;
        }

        public static int GetSystemPosition(SdoPoint worldLocation)
        {
            int position = -1;

            SdoRectRegion rect = new SdoRectRegion();
            // 給気 columns are tested first, then 排気, each 6 wide from CalcSystemPosition; for
            // example, X 40 lies in 給気 column 1 (37 to 43) and returns 1. The result does not say
            // which side matched, and -1 means no column.
            for (int index = 0; index < vUnitCount; ++index)
            {
                rect.X1 = CalcSystemPosition(ModelConstants.VDuctAirSectionTypes.給気, index);
                rect.X2 = rect.X1 + vUnitSize;
                if (rect.InPointX(worldLocation.X))
                {
                    position = index;
                    return position;
                }
            }

            for (int index = 0; index < vUnitCount; ++index)
            {
                rect.X1 = CalcSystemPosition(ModelConstants.VDuctAirSectionTypes.排気, index);
                rect.X2 = rect.X1 + vUnitSize;
                if (rect.InPointX(worldLocation.X))
                {
                    position = index;
                    return position;
                }
            }

            return position;
        }

        public static Guid GetDuctUidForRoomInfo(Project project,
            RoomInfoOnCursor cursorRoomInfo,
            ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            Guid ductUid = Guid.Empty;

            // A duct is returned only for rooms that have a RoomApps entry with Infos; otherwise
            // the result is Guid.Empty even when a duct exists.
            if (cursorRoomInfo.RoomUid != null)
            {
                RoomAppliance appValue =
                    project.ApplianceContainer.RoomApps.TryItem(cursorRoomInfo.RoomUid.Value);

                if (appValue != null && appValue.Infos != null)
                {
                    var vDuct = GetVDuctForRoom(project, cursorRoomInfo.RoomUid,
                        cursorRoomInfo.RoomIndex, airSectionType);
                    if (vDuct != null)
                    {
                        ductUid = vDuct.Uid;
                    }
                }
            }

            return ductUid;
        }

        public static SdoRectRegion ViewFrontShapesDuctFromLocation(SdoPage page, Project project,
            int fillPosition, RoomInfoOnCursor cursorRoomInfo,
            ModelConstants.VDuctAirSectionTypes airSectionType, bool isHEX)
        {
            double stLineX = 0;
            double edLineX = 0;
            // Default span: for 給気 from the left edge at X 5 to the preview box of column 2 at X
            // 19; for 排気 from the room's right edge at X 105 to column 0's preview box at X 119.
            if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
            {
                stLineX = ductInStartX;
                edLineX = CalcSystemPositionForFrontShapes(airSectionType, 2);
            }
            else if (airSectionType == ModelConstants.VDuctAirSectionTypes.排気)
            {
                stLineX = roomViewEndX;
                edLineX = CalcSystemPositionForFrontShapes(airSectionType, 0);
            }

            DuctType type = GetDuctTypeForRoomInfo(project, cursorRoomInfo, airSectionType);
            SdoRectRegion retRect = new SdoRectRegion();

            // Nothing is drawn when the cursor is in no room (start -1) or on a node connection,
            // and an empty rectangle is returned.
            if (cursorRoomInfo.RoomStartHeight >= 0 &&
                type != DuctType.NodeDuct)
            {

                ViewFrontShapesSystemConnectDuct(page, project, fillPosition, cursorRoomInfo,
                    stLineX, edLineX, airSectionType, isHEX);

                // The area returned is that of the filled highlight drawn for fillPosition;
                // without a highlight it is a band one row high across the default span.
                SdoShape ductRect = page.ViewFrontShapes.
                FirstOrDefault(shape => shape.ShapeType == SdoShapeTypes.Rectangle
                        && shape.FillDraw == true);
                if (ductRect != null)
                {
                    retRect = ductRect.RectRegion;
                }
                else
                {
                    retRect.X1 = stLineX;
                    retRect.X2 = edLineX;
                    retRect.Y1 = cursorRoomInfo.RoomStartHeight
                        + (cursorRoomInfo.RoomIndex * roomHeight);
                    retRect.Y2 = retRect.Y1 + roomHeight;
                }
            }
            return retRect;
        }

        private static Guid ViewFrontShapesSystemConnectDuct(SdoPage page,
            Project project, int fillPosition, RoomInfoOnCursor cursorRoomInfo,
            double stLineX, double edLineX,
            ModelConstants.VDuctAirSectionTypes airSectionType, bool isHEX)
        {
            // RoomUid must be set; Value throws InvalidOperationException otherwise.
            RoomAppliance roomApp =
             project.ApplianceContainer.RoomApps.TryItem(cursorRoomInfo.RoomUid.Value);

            List<int> connectDuctPositions = new List<int>();
            List<int> hexPositions = new List<int>();
            Guid ductUid = Guid.Empty;

            double firstFillEdLine = 0;
            VDuct writedVDuct = null;

            int maxUnitCount = vUnitCount;
            // With appliances in the room, the columns already used by this room's systems on that
            // duct are collected. Without them, a branch duct with a non-base connection at this
            // row is searched for instead.
            if (roomApp != null && roomApp.Infos != null)
            {
                ductUid = GetDuctUidForRoomInfo(project, cursorRoomInfo, airSectionType);
                if (ductUid != Guid.Empty)
                {
                    if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
                    {
                        connectDuctPositions = project.VContainer.Systems.Where(
                            system => system.SupplyDuctUid != null &&
                            system.SupplyDuctUid == ductUid &&
                            system.RoomUid == cursorRoomInfo.RoomUid).
                            Select(system => system.SupplyPosition).ToList();
                    }
                    else if (airSectionType == ModelConstants.VDuctAirSectionTypes.排気)
                    {
                        connectDuctPositions = project.VContainer.Systems.Where(
                            system => system.ExhaustDuctUid != null &&
                            system.ExhaustDuctUid == ductUid &&
                            system.RoomUid == cursorRoomInfo.RoomUid).
                            Select(system => system.ExhaustPosition).ToList();
                    }
                }
                writedVDuct = project.VContainer.Ducts.FirstOrDefault(
                    duct => duct.Uid == ductUid);
            }
            else
            {
                writedVDuct = project.VContainer.Ducts.FirstOrDefault(duct =>
                        duct.BranchIndex > 0 &&
                        duct.AirSectionType == airSectionType &&
                        duct.RoomConnections.Any(room => !room.IsBase &&
                        room.Uid == cursorRoomInfo.RoomUid &&
                        room.Position == cursorRoomInfo.RoomIndex));

                if (writedVDuct != null)
                {
                    ductUid = writedVDuct.Uid;
                }
            }

            // For a root duct in HEX mode, columns taken by HEX appliances on child branch ducts
            // are blocked as well.
            if (writedVDuct != null)
            {
                // A branch duct uses only as many columns as its BranchIndex. The preview starts
                // at the duct's own horizontal, found through its DuctInfoTag hit rectangle, and
                // on 排気 it stops at that line's far end.
                if (writedVDuct.BranchIndex > 0)
                {
                    maxUnitCount = writedVDuct.BranchIndex;

                    SdoShape rectDuct = page.Shapes.FirstOrDefault(shape =>
                       shape.Tag is DuctInfoTag && ((DuctInfoTag)shape.Tag).DuctUid == ductUid);
                    if (rectDuct != null)
                    {
                        if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
                        {
                            stLineX = Math.Min(rectDuct.RectRegion.X1, rectDuct.RectRegion.X2);
                            edLineX = VDiagramDrawing.CalcSystemPositionForFrontShapes(
                                airSectionType, maxUnitCount - 1);
                        }
                        firstFillEdLine = Math.Max(rectDuct.RectRegion.X1, rectDuct.RectRegion.X2);
                    }
                }
                else if (isHEX)
                {
                    // HEXの位置を配列に格納
                    hexPositions = VDiagramDrawing.
                        AddConnectPositionsForHEX(project, writedVDuct, maxUnitCount,
                        connectDuctPositions);
                }
            }

            // 給気 positions are mirrored into left-to-right loop order; with 3 columns, position 0,
            // the one nearest the room, becomes 2.
            if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
            {
                for (int index = 0; index < connectDuctPositions.Count; ++index)
                {
                    connectDuctPositions[index] = Math.Abs(maxUnitCount - connectDuctPositions[index] - 1);
                }
                for (int index = 0; index < hexPositions.Count; ++index)
                {
                    hexPositions[index] = Math.Abs(maxUnitCount - hexPositions[index] - 1);
                }
            }

            // Nothing is previewed when every column is taken.
            if (connectDuctPositions.Count + hexPositions.Count != maxUnitCount)
            {
                // The preview line runs through the middle of the row whose bottom is
                // RoomStartHeight; for example, 48 gives 56.
                double edLineY = cursorRoomInfo.RoomStartHeight +
                           (roomHeight / 2);
                double stRectY = edLineY - (roomHeight / 2);

                int startSystemIndex = -1;
                double lineX = 0;
                SdoPoint stPoint = new SdoPoint();
                SdoPoint edPoint = new SdoPoint();
                bool isRectFill = false;
                for (int unitCount = 0; unitCount < maxUnitCount; ++unitCount)
                {
                    int count = airSectionType ==
                        ModelConstants.VDuctAirSectionTypes.給気 ?
                        Math.Abs(maxUnitCount - unitCount - 1) : unitCount;

                    // isHEXConnect is true for a free column, meaning one that no system uses and
                    // no HEX blocks.
                    bool isHEXConnect = !connectDuctPositions.Contains(unitCount) &&
                                                !hexPositions.Contains(unitCount);
                    // A HEX-blocked column only moves the line's end on by one preview width.
                    if (hexPositions.Contains(unitCount))
                    {
                        edLineX += vUnitSizeFS;
                    }
                    else
                    {
                        // A line piece is drawn up to each used column and up to the first free
                        // column of a run, then restarts after that column's box.
                        if (!isRectFill || !isHEXConnect)
                        {
                            if (isHEXConnect)
                            {
                                edLineX = CalcSystemPositionForFrontShapes(airSectionType, count);
                            }
                            else
                            {
                                edLineX = CalcSystemPosition(airSectionType, count);
                            }

                            stPoint.X = stLineX;
                            stPoint.Y = edLineY;
                            edPoint.X = edLineX;
                            edPoint.Y = edLineY;

                            VDiagramDrawing.ViewFrontShapesLine(page, stPoint, edPoint, airSectionType);

                            if (isHEXConnect)
                            {
                                stLineX = CalcSystemPositionForFrontShapes(airSectionType, count) +
                                    VDiagramDrawing.vUnitSizeFS;
                            }
                            else
                            {
                                stLineX = CalcSystemPosition(airSectionType, count) + VDiagramDrawing.vUnitSize;
                            }
                        }

                        if (isHEXConnect)
                        {
                            startSystemIndex = startSystemIndex < 0 ? unitCount : startSystemIndex;
                            isRectFill = true;
                            stLineX = CalcSystemPositionForFrontShapes(airSectionType, count) +
                                    VDiagramDrawing.vUnitSizeFS;

                            // The column that matches fillPosition gets the solid highlight.
                            if (count == fillPosition)
                            {
                                lineX = CalcSystemPositionForFrontShapes(airSectionType, count);

                                stPoint.X = lineX;
                                stPoint.Y = stRectY;
                                edPoint.X = lineX + vUnitSizeFS;
                                edPoint.Y = stRectY + roomHeight;

                                VDiagramDrawing.ViewFrontShapesRectangle(page, stPoint, edPoint,
                                    airSectionType, true);
                            }

                            // Between consecutive free columns, a vertical divider is drawn across
                            // the row.
                            if (unitCount - startSystemIndex > 0)
                            {
                                lineX = CalcSystemPositionForFrontShapes(airSectionType, count);

                                stPoint.X = lineX;
                                stPoint.Y = cursorRoomInfo.RoomStartHeight;
                                edPoint.X = lineX;
                                edPoint.Y = cursorRoomInfo.RoomStartHeight + roomHeight;

                                VDiagramDrawing.ViewFrontShapesLine(page, stPoint, edPoint, airSectionType);
                            }
                        }
                    }

                    // A run of free columns ends at a used column or at the last column, and the
                    // dashed outline covers the whole run from its first column; for example, a 排気
                    // run of two starting at column 0 spans X 119 to 147.
                    if (isRectFill == true && !isHEXConnect || isHEXConnect &&
                        unitCount == maxUnitCount - 1)
                    {
                        int newLineHeight = unitCount < startSystemIndex ? unitCount : startSystemIndex;

                        int newCount = airSectionType == ModelConstants.VDuctAirSectionTypes.給気 ?
                            Math.Abs(maxUnitCount - newLineHeight - 1) : newLineHeight;

                        lineX = CalcSystemPositionForFrontShapes(airSectionType, newCount);

                        int index = isHEXConnect ? unitCount - startSystemIndex + 1
                            : unitCount - startSystemIndex;
                        stPoint.X = lineX;
                        stPoint.Y = stRectY;
                        edPoint.X = lineX + (vUnitSizeFS * index);
                        edPoint.Y = stRectY + roomHeight;

                        VDiagramDrawing.ViewFrontShapesRectangle(page, stPoint, edPoint,
                            airSectionType, false);

                        startSystemIndex = -1;
                        isRectFill = false;
                    }
                }

                // The final piece ends at the room's left edge for 給気. For 排気 it ends at the
                // branch duct's far end, or at the outer edge 175.
                if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
                {
                    edLineX = roomViewStartX;
                }
                else
                {
                    edLineX = firstFillEdLine > 0 ? firstFillEdLine : ductOutEndX;
                }

                stPoint.X = stLineX;
                stPoint.Y = edLineY;
                edPoint.X = edLineX;
                edPoint.Y = edLineY;

                SdoLineShape lineShape = VDiagramDrawing.
                    ViewFrontShapesLine(page, stPoint, edPoint, airSectionType);


                // Only full-width previews and 給気 branch previews get an arrow at the end of the
                // final piece.
                if (maxUnitCount == vUnitCount ||
                    (airSectionType == ModelConstants.VDuctAirSectionTypes.給気 && writedVDuct != null
                      && (maxUnitCount == writedVDuct.BranchIndex)))
                {
                    SdoPointCollection points =
                        GetShapeArrowPoint(ArrowKbn.End, lineShape);
                    ViewFrontShapesArrowSymbol(page, points, lineShape, airSectionType);
                }
            }
            return ductUid;
        }

        /// <summary>
        /// HEXが接続されている位置を取得する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="vDuct"></param>
        /// <param name="maxUnitCount"></param>
        /// <param name="existsPositions"></param>
        /// <returns></returns>
        public static List<int> AddConnectPositionsForHEX(Project project, VDuct vDuct,
            int maxUnitCount, List<int> existsPositions)
        {
            List<int> hexPositions = new List<int>();

            if (vDuct != null)
            {
                // 基準の接続を取得する
                var rootRoomConnection = vDuct.RoomConnections.
                    FirstOrDefault(room => room.IsBase);

                // その位置のNode系統を探す
                for (int position = maxUnitCount - 1; position > 0; --position)
                {
                    // Columns from maxUnitCount - 1 down to 1 are checked; column 0 is never
                    // included. A column is HEX-blocked when a non-pass child duct with that
                    // BranchIndex shares the base row and a room on its non-base connections has a
                    // HEX appliance on that child duct.
                    bool isValid = existsPositions.Any(value => value == position);
                    if (isValid)
                    {
                        continue;
                    }
                    var childDuct = project.VContainer.
                        Ducts.FirstOrDefault(duct =>
                        duct.AirSectionType == vDuct.AirSectionType
                        && !duct.IsPass && duct.BranchIndex == position &&
                        duct.RoomConnections.Any(room => room.IsBase &&
                            room.Uid == rootRoomConnection.Uid &&
                            room.Position == rootRoomConnection.Position));

                    if (childDuct != null)
                    {
                        var connects = childDuct.RoomConnections.
                            Where(room => !room.IsBase);

                        foreach (var conn in connects)
                        {
                            var app = project.ApplianceContainer.RoomApps.TryItem(conn.Uid);
                            if (app != null)
                            {
                                bool isHEX = app.Infos.Any(info =>
                                    info.VSystem != null &&
                                    (info.VSystem.SupplyDuctUid == childDuct.Uid ||
                                     info.VSystem.ExhaustDuctUid == childDuct.Uid) &&
                                    info.SelectionInfo != null &&
                                    info.SelectionInfo.Group.IsHEX);

                                if (isHEX)
                                {
                                    hexPositions.Add(position);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return hexPositions;
        }


        public static void ViewFrontShapesNodeDuct(SdoPage page, HashSet<double> arrowPoints,
            RoomInfoOnCursor cursorRoomInfo,
            ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            // arrowPoints must not be empty, because Min and Max throw InvalidOperationException
            // on an empty set. When the cursor row lies outside the points, the vertical is
            // stretched to that row's middle.
            double stNodeHeight = arrowPoints.Min();
            double edNodeHeight = arrowPoints.Max();
            if (stNodeHeight > cursorRoomInfo.RoomStartHeight)
            {
                stNodeHeight = cursorRoomInfo.RoomStartHeight + (roomHeight / 2);
            }
            else if (edNodeHeight < cursorRoomInfo.RoomStartHeight)
            {
                edNodeHeight = cursorRoomInfo.RoomStartHeight + (roomHeight / 2);
            }

            if (stNodeHeight != edNodeHeight)
            {
                double lineX = 0;
                double arrowX = 0;
                double stLineX = 0;
                ArrowKbn arrowKbn = ArrowKbn.None;
                // 給気 stubs run from 12 left of the room to its left edge at X 75 and have an arrow
                // into the room. 排気 stubs run from the right edge at X 105 to 117 without an
                // arrow. The vertical sits at the stubs' outer end.
                if (airSectionType == ModelConstants.VDuctAirSectionTypes.給気)
                {
                    lineX = roomViewStartX - vUnitSize * 2;
                    arrowX = roomViewStartX;
                    stLineX = lineX;
                    arrowKbn = ArrowKbn.End;
                }
                else if (airSectionType == ModelConstants.VDuctAirSectionTypes.排気)
                {
                    lineX = roomViewEndX;
                    arrowX = roomViewEndX + vUnitSize * 2;
                    stLineX = arrowX;
                    arrowKbn = ArrowKbn.None;
                }

                SdoPoint arrowPoint = new SdoPoint();
                SdoPoint lineEndPoint = new SdoPoint();

                foreach (double arrowY in arrowPoints)
                {
                    arrowPoint.X = lineX;
                    arrowPoint.Y = arrowY;
                    lineEndPoint.X = arrowX;
                    lineEndPoint.Y = arrowY;
                    // アローシンボル表示
                    var shapeLine = VDiagramDrawing.ViewFrontShapesLine(page,
                        arrowPoint, lineEndPoint, airSectionType);
                    SdoPointCollection points =
                        GetShapeArrowPoint(arrowKbn, shapeLine);
                    VDiagramDrawing.ViewFrontShapesArrowSymbol(page, points, shapeLine, airSectionType);
                }

                arrowPoint.X = stLineX;
                arrowPoint.Y = stNodeHeight;
                lineEndPoint.X = stLineX;
                lineEndPoint.Y = edNodeHeight;

                ViewFrontShapesLine(page, arrowPoint, lineEndPoint, airSectionType);
            }
        }

        /// <summary>
        /// 文字列の位置を指定文字サイズを与えられると適切にSetする
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="pinType"></param>
        /// <param name="textMargin"></param>
        private static void SetPinTypesAndMargin(SdoTextShape shape, SdoShapePinTypes pinType, double textMargin)
        {
            shape.PinType = pinType;
            // Margins are set only on the sides the pin touches, which moves the text away from
            // the anchor point; pins such as CenterMiddle get no margin.
            switch (pinType)
            {
                case SdoShapePinTypes.CenterBottom:
                    shape.TextMarginBottom = textMargin;
                    break;
                case SdoShapePinTypes.CenterTop:
                    shape.TextMarginTop = textMargin;
                    break;
                case SdoShapePinTypes.LeftBottom:
                    shape.TextMarginLeft = textMargin;
                    shape.TextMarginBottom = textMargin;
                    break;
                case SdoShapePinTypes.LeftMiddle:
                    shape.TextMarginLeft = textMargin;
                    break;
                case SdoShapePinTypes.LeftTop:
                    shape.TextMarginLeft = textMargin;
                    shape.TextMarginTop = textMargin;
                    break;
                case SdoShapePinTypes.RightBottom:
                    shape.TextMarginRight = textMargin;
                    shape.TextMarginBottom = textMargin;
                    break;
                case SdoShapePinTypes.RightMiddle:
                    shape.TextMarginRight = textMargin;
                    break;
                case SdoShapePinTypes.RightTop:
                    shape.TextMarginRight = textMargin;
                    shape.TextMarginTop = textMargin;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hexが基準まで接続している系統かどうかを確認する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="vDuct"></param>
        /// <returns></returns>
        public static bool IsConnectionHEXInRootDuct(Project project, VDuct vDuct)
        {
            bool ret = false;

            // Root ducts give false. For a branch duct, the base room's appliances are searched
            // for a HEX V appliance whose system sits on the root duct at a position at or beyond
            // this branch's BranchIndex.
            if (!vDuct.IsRoot)
            {
                VDuct rootDuct = VDuct.GetRootDuct(project, vDuct);
                RoomAppliance roomApp = project.ApplianceContainer.RoomApps.
                    TryItem(vDuct.BaseRoomConnection.Uid);
                ret = roomApp != null && roomApp.Infos.Any(info => info.IsVAppliance && info.SelectionInfo.Group.IsHEX &&
                    info.VSystem.DuctPositionList.Any(item => item.Duct?.Uid == rootDuct?.Uid &&
                        item.Position >= vDuct.BranchIndex));
            }
            return ret;
        }

        /// <summary>
        /// 図形選択可否。Tagを持つ図形を選択可能とします。
        /// </summary>
        /// <param name="shape"></param>
        /// <returns></returns>
        public static bool CanVSelectShape(SdoShape shape)
        {
            // Any tag makes a shape selectable, which covers rooms, duct hit areas, systems and
            // error icons; untagged labels and view lines are not selectable.
            if (shape.Tag != null)
            {
                return true;
            }
            return false;
        }

        #region 内部クラス
        /// <summary>
        /// 接続グループ情報
        /// </summary>
        private class DuctInfo
        {
            /// <summary>
            /// Span of the duct. Non-pass ducts use the fine grid (vUnitCount sub-rows per unit
            /// plus vDuctHiddenLine) after SetDuctInfoListForHorizonalLine; pass ducts use it only
            /// after SetDuctInfoListForPassDuct.
            /// </summary>
            public int BeforeIndex { get;  set; }

            public int AfterIndex { get;  set; }

            /// <summary>
            /// Connection records for this duct. DuctRoomInfo does not override equality, so the
            /// set keeps every record that is built.
            /// </summary>
            public HashSet<DuctRoomInfo> RoomInfos { get; }

            public VDuct VDuct { get; }

            public bool IsPass { get; }

            /// <summary>
            /// Slot within the branch column, -1 until SetDuctInfoListForVerticalLine places the
            /// duct.
            /// </summary>
            public int VIndex { get; set; } = -1;

            /// <summary>
            /// World X of the vertical line, -1 until the duct is placed.
            /// </summary>
            public double VerticalX { get; set; } = -1;

            /// <summary>
            /// Stored as a double although it is built from an int; the column loop compares it
            /// with whole unit counts.
            /// </summary>
            public double BranchIndex { get; set; } = -1;

            public DuctInfo(VDuct vDuct, bool isPass, int branchIndex)
            {
                RoomInfos = new HashSet<DuctRoomInfo>();
                VDuct = vDuct;
                IsPass = isPass;
                BranchIndex= branchIndex;
            }
        }

        private class DuctRoomInfo
        {
            public Guid RoomUid { get; }

            /// <summary>
            /// Connect key, row times 100, moved by 25 either way for pass ducts.
            /// </summary>
            public int HPosition { get; set; }

            public bool IsBase { get; set; }

            /// <summary>
            /// Holds the room's HeightSize minus 1.
            /// </summary>
            public int RoomHeight { get; set; }

            public ArrowKbn ArrowKbn { get; set; } = ArrowKbn.None;

            public DuctRoomInfo(Guid roomUid, int hPosition, bool isBase, int roomHeight)
            {
                RoomUid = roomUid;
                HPosition = hPosition;
                IsBase = isBase;
                RoomHeight = roomHeight;
            }
        }

        /// <summary>
        /// 系統に付与するTag情報
        /// </summary>
        public class DuctInfoTag
        {
            public Guid DuctUid { get; }

            public Guid RoomUid { get;  }

            public bool IsVerticalDuct { get; set; }

            public DuctInfoTag(Guid ductUid, Guid roomUid)
            {
                this.DuctUid = ductUid;
                this.RoomUid = roomUid;
                IsVerticalDuct = false;
            }

            /// <summary>
            /// Equality compares duct, room and orientation, so a tag built from the same uids
            /// matches the tag on a hit rectangle; GetHashCode combines the same three values.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool ret = false;
                if (obj != null && obj is DuctInfoTag)
                {
                    DuctInfoTag targetTag = (DuctInfoTag)obj;
                    if (targetTag.DuctUid == DuctUid &&
                        targetTag.RoomUid == RoomUid &&
                        targetTag.IsVerticalDuct == IsVerticalDuct)
                    {
                        ret = true;
                    }
                }
                return ret;
            }
            public override int GetHashCode()
            {
                return DuctUid.GetHashCode() ^ RoomUid.GetHashCode()
                    ^ IsVerticalDuct.GetHashCode();
            }
        }

        /// <summary>
        /// システムに付与するTag情報
        /// </summary>
        public class SystemInfoTag
        {
            public VSystem VSystem { get; }

            public ModelConstants.VDuctAirSectionTypes AirType { get; }

            /// <summary>
            /// システムの所属室
            /// </summary>
            public Guid OwnerRoomUid => VSystem.RoomUid;

            public SystemInfoTag(VSystem vSystem, ModelConstants.VDuctAirSectionTypes airType)
            {
                this.VSystem = vSystem;
                this.AirType = airType;
            }

            public override bool Equals(object obj)
            {
                bool ret = false;
                if (obj != null && obj is SystemInfoTag)
                {
                    SystemInfoTag targetTag = (SystemInfoTag)obj;
                    // VSystem is compared with ==, which is reference equality unless VSystem
                    // overloads that operator.
                    if (targetTag.AirType == AirType &&
                        targetTag.VSystem == VSystem)
                    {
                        ret = true;
                    }
                }
                return ret;
            }
            public override int GetHashCode()
            {
                return VSystem.GetHashCode() ^ AirType.GetHashCode();
            }
        }


        /// <summary>
        /// None is 4, not 0, so default(DuctType) matches none of these members.
        /// </summary>
        public enum DuctType
        {
            RootDuct = 1,
            NodeDuct = 2,
            BranchDuct = 3,
            None = 4
        }
        public struct RoomInfoOnCursor
        {
            //カーソール
            public Guid? RoomUid { get; }
            /// <summary>
            /// Row within the room counted from its top, -1 when no room was found.
            /// </summary>
            public int RoomIndex { get; }
            /// <summary>
            /// Bottom Y of the row under the cursor, -1 when no group matched.
            /// </summary>
            public double RoomStartHeight { get; }

            public RoomInfoOnCursor(Guid? uid, int roomIndex, double roomStartHeight)
            {
                this.RoomUid = uid;
                this.RoomIndex = roomIndex;
                this.RoomStartHeight = roomStartHeight;
            }
        }

        /// <summary>
        /// 出力タイプ。ビュー、印刷。
        /// </summary>
        private enum OutputKbn
        {
            /// <summary>
            /// Print is 0 and View is 1; AddPageShapes uses View when no kind is passed.
            /// </summary>
            Print,View
        }

        /// <summary>
        /// 矢印区分。
        /// </summary>
        private enum ArrowKbn
        {
            /// <summary>
            /// レベル：Start。
            /// </summary>
            Start,
            /// <summary>
            /// レベル：End
            /// </summary>
            End,
            /// <summary>
            /// レベル：None
            /// </summary>
            None,
        }
        #endregion
    }
}
