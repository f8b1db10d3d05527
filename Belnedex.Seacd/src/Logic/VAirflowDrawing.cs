/*
 * Renders one airflow sheet of the model onto a drawing page, and converts points between the
 * model's coordinates and the page's drawing coordinates. UpdatePage clears the page's shapes and
 * draws page dividers, then calls AddNodes and AddLines, carrying the selection across the redraw
 * by model uid. DrawPrintingDiagram sizes the page to the whole sheet and calls the same two
 * methods without selection or junction output. Model points are scaled by 1.5 and Y is flipped
 * against a page height, and the ToVAirflowPoint methods undo this with rounding. Static paste
 * fields hold what the user is about to place, and their setters keep a line choice and a node
 * choice exclusive.
 */
using Belnedex.DoRecord;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace Belnedex.Seacd.Logic
{
    /// <summary>空調換気回路図作成用ライブラリ</summary>
    /// <remarks>
    /// 線属性：
    /// Tag = VAirflowShapeTag
    /// </remarks>
    public static class VAirflowDrawing
    {
        /// <summary>
        /// 室の系統分岐の節点の幅(mm)
        /// </summary>
        public const int NodeWidthOfRoomJunction = 12;
        /// <summary>
        /// 節点高さ(節点高さ共通)
        /// </summary>
        public const int NodeHeightOfJunction = 4;
        /// <summary>
        /// 室の系統の幅(mm)
        /// </summary>
        public const int NodeWidthOfRoom = 36;
        /// <summary>
        /// 室以外の幅(mm)
        /// </summary>
        public const int NodeWidthOfOther = 18;

        /// <summary>
        /// 1mmあたりの風量
        /// </summary>
        public const float MillimeterParAirflow = 1.5f;

        /// <summary>
        /// 節点テキストの高さ
        /// </summary>
        public const float NodeTextHeight = 4f;

        /// <summary>
        /// 矢印の幅
        /// </summary>
        public const float ArrowWidth = 2f;
        /// <summary>
        /// 矢印の高さ/2
        /// </summary>
        public const float ArrowHeightOfHalf = 1f;
        /// <summary>
        /// 接続線の幅
        /// </summary>
        public const float ConnectLineWidth = 0.2f;
        /// <summary>
        /// 接続線の角丸半径
        /// </summary>
        public const float ConnectLineVertexCornerRadius = 1f;

        /// <summary>
        /// テキストフォント名
        /// </summary>
        public const string TextFontName = "Meiryo UI";

        /// <summary>
        /// 系統分岐ローカルロケーションの幅
        /// </summary>
        public const int NodeWidthOfLocalLocation = 6;
        /// <summary>
        /// 系統分岐ローカルロケーションの高さ
        /// </summary>
        public const int NodeHeightOfLocalLocation = 2;
        /// <summary>
        /// 部屋節点の系統分岐ローカルロケーションのX座標
        /// </summary>
        public const int NodeXPositionOfRoomLocalLocationCount = 5;
        /// <summary>
        /// 室以外の節点の系統分岐ローカルロケーションのX座標
        /// </summary>
        public const int NodeXPositionOfOtherLocalLocationCount = 3;
        /// <summary>
        /// 系統分岐ローカルロケーションのY座標(系統分岐ローカルロケーション共通)
        /// </summary>
        public const int NodeYPositionOfLocalLocationCount = 3;

        /// <summary>
        /// 室節点の背景色
        /// </summary>
        public static readonly Color NodeFillColorBackground = Color.White;

        /// <summary>
        /// 系数計算風量文字色
        /// </summary>
        public static readonly Color AirVolumeAutoColor = Color.Black;

        /// <summary>
        /// Drawing-space position of one junction on a node, with the junction uid and gate type,
        /// fixed at construction. AddNodes appends one per junction only when the caller passes a
        /// list.
        /// </summary>
        public class JunctionLocation
        {
            public JunctionLocation(SdoPoint location, Guid junctionUid, VAirflowJunction.GateTypes gateType)
            {
                Location = location;
                JunctionUid = junctionUid;
                GateType = gateType;
            }

            public SdoPoint Location { get; }
            public Guid JunctionUid { get; }
            public VAirflowJunction.GateTypes GateType { get; }
        }

        /// <summary>
        /// Redraws a sheet for the screen: builds the layers plus a screen layer for fills, clears
        /// all shapes, draws page dividers, then adds nodes before lines. selectedShapeKeys is both
        /// input and output. The keys selected before the redraw are mapped to model uids, and
        /// afterwards the set holds the keys of the new shapes for the same model objects.
        /// junctionLocations must not be null; it is emptied and then refilled.
        /// </summary>
        public static void UpdatePage(SdoPage page, Project project, VAirflowSheet sheet, HashSet<int> selectedShapeKeys, List<JunctionLocation> junctionLocations)
        {
            var layers = LayerManager.CreateLayers(page);
            // AddNodes draws the colored fill rectangles only when this layer is set.
            layers.VAirflowScreen = LayerManager.CreateLayer(page, "AIRFLOW-SCREEN", false, false, Color.Empty);

            //全体レイヤーに対して、線属性クリック禁止にしておく。
            page.Layers[0].PointSearch = false;
            page.Layers[0].Enabled = false;

            // Shape keys do not survive Shapes.Clear, so the selection is captured as model uids
            // before clearing. Keys missing from the page, and shapes whose tag is not a
            // VAirflowShapeTag, are skipped. Several selected shapes of one model object collapse
            // into one uid.
            var vAirflowObjUids = new HashSet<Guid>();
            if (selectedShapeKeys != null)
            {
                foreach (var shapeKey in selectedShapeKeys)
                {
                    if (page.Shapes.Contains(shapeKey) == false) { continue; }

                    var shape = page.Shapes[shapeKey];
                    var tag = shape.Tag as VAirflowShapeTag;
                    if (tag == null) { continue; }
                    vAirflowObjUids.Add(tag.ModelObject.Uid);
                }
            }

            // Both collections are emptied, so nothing from the previous draw remains on the page.
            page.ViewBackShapes.Clear();
            page.Shapes.Clear();

            // Divider lines go at each multiple of the landscape paper height, one fewer than the
            // page count. With height H and three pages they sit at Y = H and Y = 2H; a page count
            // of one or less draws none.
            var pageCount = sheet.PageCount;
            var worldSize = page.PaperWorldSize;
            var pageHeight = GetPageSize(project.VAirflowContainer.PaperSizeType).Height;
            for (var p = 1; p < pageCount; p++)
            {
                var y = pageHeight * p;
                var pageDividerLine = page.ViewBackShapes.AddLine(0, y, worldSize.Width, y);
                pageDividerLine.LineColor = Color.DarkGray;
                pageDividerLine.LineStyle = DashStyle.Dash;
                pageDividerLine.Refresh();
            }

            // Cleared after the uid capture above and before AddNodes and AddLines, which add the
            // keys of the newly created shapes.
            if (selectedShapeKeys != null) { selectedShapeKeys.Clear(); }
            junctionLocations.Clear();

            // Nodes are added before lines, so the line shapes come after the node groups in the
            // page's shape list.
            AddNodes(page, project, sheet, layers, vAirflowObjUids, selectedShapeKeys, junctionLocations);
            AddLines(page, project, sheet, layers, vAirflowObjUids, selectedShapeKeys);
        }

        /// <summary>
        /// Draws the sheet for printing at scale 1, on a page whose original size is the combined
        /// size of all the sheet's pages. No selection or junction list is passed, so AddNodes and
        /// AddLines skip those steps. Text on the text layer is drawn black.
        /// </summary>
        public static void DrawPrintingDiagram(SdoPage page, Project project, VAirflowSheet sheet)
        {
            page.PaperScale = 1;
            page.PaperKey = 0;
            var size = project.VAirflowContainer.GetAllPageSize(sheet);
            page.PaperOriginalSize = size;

            var layers = LayerManager.CreateLayers(page);

            layers.VAirflowText.DrawColor = Color.Black;

            AddNodes(page, project, sheet, layers);
            AddLines(page, project, sheet, layers);
        }

        /// <summary>
        /// For each node on the sheet, draws a title band over a lower band. The fill and frame
        /// shapes are grouped into one tagged group on the node's body layer, and the method can
        /// also report junction positions and reselect the group. Text shapes are added to the page
        /// directly and are not part of the group. Y values are flipped against the combined height
        /// of all the sheet's pages.
        /// </summary>
        private static void AddNodes(SdoPage page, Project project, VAirflowSheet sheet, Layers layers,
            HashSet<Guid> vAirflowObjUids = null, HashSet<int> selectedShapeKeys = null, List<JunctionLocation> junctionLocations = null)
        {
            var vContainer = project.VAirflowContainer;
            var height = vContainer.GetAllPageSize(sheet).Height;

            foreach (var node in vContainer.Nodes.Where(item => item.SheetUid == sheet.Uid))
            {
                // Model offsets from the node origin, before the 1.5 scale: the junction zone is 0
                // to 12, the room volume zone ends at 24, and a room is 36 wide while other nodes
                // are 18. Vertically, the title band spans Y to Y+4 and the lower band Y+4 to Y+8.
                // With X = 10, the room's right edge is (10 + 36) * 1.5 = 69.
                var nodeSdoLeft = ToSdoPointX(node.Location.X);
                var nodeSdoRight = ToSdoPointX(node.Location.X + NodeWidthOfRoomJunction);
                var nodeSdoRoomLeft = ToSdoPointX(node.Location.X + 24);
                var nodeSdoRoomRight = ToSdoPointX(node.Location.X + NodeWidthOfRoom);
                var nodeSdoOtherLeft = ToSdoPointX(node.Location.X + 6);
                var nodeSdoOtherRight = ToSdoPointX(node.Location.X + NodeWidthOfOther);
                var nodeSdoTop = ToSdoPointY(height, node.Location.Y);
                var nodeSdoBottom = ToSdoPointY(height, node.Location.Y + NodeHeightOfJunction);
                // Despite its name this is Y+8, the bottom edge of the node, because each band is
                // NodeHeightOfJunction high.
                var nodeSdoMiddle = ToSdoPointY(height, node.Location.Y + NodeHeightOfJunction * 2);

                // Fetched up front, but only read when a junction list is requested.
                var junctions = vContainer.GetNodeJunctions(node);

                //印刷範囲の都合により、素のレイヤーのまま図形を作成する。
                //SdoLayerの更新処理が高負荷なので、図形作成処理から除去するため。
                var shapeList = new SdoShapeList();

                // Rooms go on the room layer. Other nodes go on the opening layer when IsGarari is
                // set, and on layers.VAirflowApp otherwise. The node's group is placed on this
                // same layer.
                SdoLayer bodyLayer = null;
                if (node.IsRoom)
                {
                    bodyLayer = layers.VAirflowRoom;
                    var room = node.GetRoom(project.RoomContainer);

                    // Bottom edge of the room node at Y+8, shared by the lower band fill and the
                    // outer frame.
                    var nodeSdoRoomSubTop1 = ToSdoPointY(height, node.Location.Y + 8);

                    SdoRectangleShape line1Screen = null;
                    if (layers.VAirflowScreen != null)
                    {
                        // Title band fill from Y to Y+4 across the full width of 36. It is colored
                        // by node type and by whether the room has air conditioning; a null room
                        // counts as not air conditioned.
                        line1Screen = page.Shapes.AddRectangle(nodeSdoLeft, nodeSdoBottom, nodeSdoRoomRight, nodeSdoTop, layers.VAirflowScreen.Key);
                        line1Screen.LineDraw = false;
                        line1Screen.FillDraw = true;
                        line1Screen.FillColor = GetNodeFillColor(node.NodeType, room?.IsAirCondition == true);
                        line1Screen.Refresh();
                        shapeList.Add(line1Screen);
                    }

                    SdoRectangleShape line2Screen = null;
                    if (layers.VAirflowScreen != null)
                    {
                        // Lower band fill in the plain background color, from Y+4 to Y+8.
                        line2Screen = page.Shapes.AddRectangle(nodeSdoLeft, nodeSdoRoomSubTop1, nodeSdoRoomRight, nodeSdoBottom, layers.VAirflowScreen.Key);
                        line2Screen.LineDraw = false;
                        line2Screen.FillDraw = true;
                        line2Screen.FillColor = NodeFillColorBackground;
                        line2Screen.Refresh();
                        shapeList.Add(line2Screen);
                    }

                    // Outline of the whole node plus a divider line between the two bands; no fill
                    // is set on these shapes.
                    var line1 = page.Shapes.AddRectangle(nodeSdoLeft, nodeSdoRoomSubTop1, nodeSdoRoomRight, nodeSdoTop, bodyLayer.Key);
                    shapeList.Add(line1);
                    var line2 = page.Shapes.AddLine(nodeSdoLeft, nodeSdoBottom, nodeSdoRoomRight, nodeSdoBottom, bodyLayer.Key);
                    shapeList.Add(line2);

                    if (string.IsNullOrEmpty(node.Name) == false)
                    {
                        // The name is fitted to the title band with auto-size off and
                        // shrink-to-fit on, so a long name shrinks instead of overflowing the
                        // band.
                        var nodeNameCenter = new SdoPoint((nodeSdoLeft + nodeSdoRoomRight) / 2, (nodeSdoTop + nodeSdoBottom) / 2);
                        var nodeNameText = node.Name;
                        var nodeNameTextShape = AddTextOfCenter(page, nodeNameCenter, layers.VAirflowText.Key, nodeNameText);
                        nodeNameTextShape.Width = nodeSdoRoomRight - nodeSdoLeft;
                        nodeNameTextShape.Height = nodeSdoTop - nodeSdoBottom;
                        nodeNameTextShape.TextHAligin = SdoTextHAlignTypes.Center;
                        nodeNameTextShape.TextVAligin = SdoTextVAlignTypes.Middle;
                        nodeNameTextShape.TextNonAutoSize = true;
                        nodeNameTextShape.TextShrinkToFit = true;
                        nodeNameTextShape.Refresh();
                    }

                    if (string.IsNullOrEmpty(node.AirVolumeDrawing) == false)
                    {
                        // The room's air volume sits in the lower band, centered between model
                        // X+12 and X+24, which leaves the junction zone on the left clear. Unlike
                        // the name, it is not shrunk to fit.
                        var nodeAirVolumeCenter = new SdoPoint((nodeSdoRight + nodeSdoRoomLeft) / 2, (nodeSdoBottom + nodeSdoRoomSubTop1) / 2);
                        var nodeAirVolumeText = node.AirVolumeDrawing;
                        var nodeAirVolumeTextShape = AddTextOfCenter(page, nodeAirVolumeCenter, layers.VAirflowText.Key, nodeAirVolumeText);
                        nodeAirVolumeTextShape.TextColor = GetAirVolumeColor(project, node);
                        nodeAirVolumeTextShape.Refresh();
                    }
                }
                else
                {
                    bodyLayer = node.IsGarari ? layers.VAirflowOpening : layers.VAirflowApp;

                    SdoRectangleShape line1Screen = null;
                    if (layers.VAirflowScreen != null)
                    {
                        // Same two-band layout as a room, but 18 wide and without a separate
                        // volume zone. The fill uses the not-air-conditioned flag, which only
                        // changes the key for rooms.
                        line1Screen = page.Shapes.AddRectangle(nodeSdoLeft, nodeSdoBottom, nodeSdoOtherRight, nodeSdoTop, layers.VAirflowScreen.Key);
                        line1Screen.LineDraw = false;
                        line1Screen.FillDraw = true;
                        line1Screen.FillColor = GetNodeFillColor(node.NodeType, false);
                        line1Screen.Refresh();
                        shapeList.Add(line1Screen);
                    }

                    SdoRectangleShape line2Screen = null;
                    if (layers.VAirflowScreen != null)
                    {
                        line2Screen = page.Shapes.AddRectangle(nodeSdoLeft, nodeSdoMiddle, nodeSdoOtherRight, nodeSdoBottom, layers.VAirflowScreen.Key);
                        line2Screen.LineDraw = false;
                        line2Screen.FillDraw = true;
                        line2Screen.FillColor = NodeFillColorBackground;
                        line2Screen.Refresh();
                        shapeList.Add(line2Screen);
                    }

                    var line1 = page.Shapes.AddRectangle(nodeSdoLeft, nodeSdoMiddle, nodeSdoOtherRight, nodeSdoTop, bodyLayer.Key);
                    shapeList.Add(line1);
                    var line2 = page.Shapes.AddLine(nodeSdoLeft, nodeSdoBottom, nodeSdoOtherRight, nodeSdoBottom, bodyLayer.Key);
                    shapeList.Add(line2);

                    if (string.IsNullOrEmpty(node.Name) == false)
                    {
                        var nodeNameCenter = new SdoPoint((nodeSdoLeft + nodeSdoOtherRight) / 2, (nodeSdoTop + nodeSdoBottom) / 2);
                        var nodeNameText = node.Name;
                        var nodeNameTextShape = AddTextOfCenter(page, nodeNameCenter, layers.VAirflowText.Key, nodeNameText);
                        nodeNameTextShape.Width = nodeSdoOtherRight - nodeSdoLeft;
                        nodeNameTextShape.Height = nodeSdoTop - nodeSdoBottom;
                        nodeNameTextShape.TextHAligin = SdoTextHAlignTypes.Center;
                        nodeNameTextShape.TextVAligin = SdoTextVAlignTypes.Middle;
                        nodeNameTextShape.TextNonAutoSize = true;
                        nodeNameTextShape.TextShrinkToFit = true;
                        nodeNameTextShape.Refresh();
                    }

                    if (string.IsNullOrEmpty(node.AirVolumeDrawing) == false)
                    {
                        // Here the air volume fills the whole lower band and is shrunk to fit,
                        // unlike in the room case.
                        var nodeAirVolumeCenter = new SdoPoint((nodeSdoLeft + nodeSdoOtherRight) / 2, (nodeSdoBottom + nodeSdoMiddle) / 2);
                        var nodeAirVolumeText = node.AirVolumeDrawing;
                        var nodeAirVolumeTextShape = AddTextOfCenter(page, nodeAirVolumeCenter, layers.VAirflowText.Key, nodeAirVolumeText);
                        nodeAirVolumeTextShape.TextColor = GetAirVolumeColor(project, node);
                        nodeAirVolumeTextShape.Width = nodeSdoOtherRight - nodeSdoLeft;
                        nodeAirVolumeTextShape.Height = nodeSdoBottom - nodeSdoMiddle;
                        nodeAirVolumeTextShape.TextHAligin = SdoTextHAlignTypes.Center;
                        nodeAirVolumeTextShape.TextVAligin = SdoTextVAlignTypes.Middle;
                        nodeAirVolumeTextShape.TextNonAutoSize = true;
                        nodeAirVolumeTextShape.TextShrinkToFit = true;
                        nodeAirVolumeTextShape.Refresh();
                    }
                }

                // Junction X is the node's left edge plus the scaled local X. Junction Y is the
                // node's model Y plus the local Y, then flipped. Example: a node at (10, 20) with
                // local (4, 2) and height 600 gives (15 + 6, 600 - 33) = (21, 567).
                if (junctionLocations != null)
                {
                    foreach (var junction in junctions)
                    {
                        var junctionLocalLocationXSdo = ToSdoPointX(junction.NodeLocalLocation.X);
                        var junctionLocalLocationYSdo = ToSdoPointY(height, node.Location.Y + junction.NodeLocalLocation.Y);

                        var junctionLocationSdo = new SdoPoint(nodeSdoLeft + junctionLocalLocationXSdo, junctionLocalLocationYSdo);

                        junctionLocations.Add(new JunctionLocation(junctionLocationSdo, junction.Uid, junction.GateType));
                    }
                }

                // The tag links the group back to the model node, which is how UpdatePage maps
                // selected shape keys to uids on the next redraw.
                var groupShape = page.Shapes.AddGroup(shapeList, bodyLayer.Key);
                groupShape.Tag = new VAirflowShapeTag(node);

                // vAirflowObjUids is only read when selectedShapeKeys is given; UpdatePage passes
                // both together, with a non-null uid set.
                if (selectedShapeKeys != null && vAirflowObjUids.Contains(node.Uid))
                {
                    selectedShapeKeys.Add(groupShape.Key);
                }
            }
        }

        /// <summary>
        /// Air volume text color. The input color is used only for a garari node whose garari is
        /// found and marked as hand input. A missing garari, or any other node, gets
        /// AirVolumeAutoColor.
        /// </summary>
        public static Color GetAirVolumeColor(Project project, VAirflowNode node)
        {
            if (node.IsGarari)
            {
                var garari = node.GetGarari(project.VContainer);
                if (garari?.IsAirVolumeInput == true)
                {
                    return ModelConstants.AirVolumeInputColor;
                }
            }
            return AirVolumeAutoColor;
        }

        /// <summary>
        /// Draws each of the sheet's lines that has vertexes as a rounded polyline, with an
        /// arrowhead at its last vertex. A line whose start and end junctions both belong to room
        /// nodes is a pass duct, drawn dashed on its own layer. A missing junction or node makes it
        /// an ordinary duct. Only the polyline is tagged and reselected; the two arrowhead lines
        /// are not.
        /// </summary>
        private static void AddLines(SdoPage page, Project project, VAirflowSheet sheet, Layers layers,
            HashSet<Guid> vAirflowObjUids = null, HashSet<int> selectedShapeKeys = null)
        {
            var vContainer = project.VAirflowContainer;

            var lines = vContainer.Lines.Where(item => item.SheetUid == sheet.Uid).ToList();
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                // A line with null vertexes draws nothing, not even an arrow.
                if (line.Vertexes != null)
                {
                    var junctions = vContainer.Junctions;
                    // A null uid is passed as Guid.Empty, and the ?. on the results lets a missing
                    // junction fall through to a null node and the ordinary duct case.
                    var startJunction = junctions.TryItem(line.StartJunctionUid ?? Guid.Empty);
                    var endJunction = junctions.TryItem(line.EndJunctionUid ?? Guid.Empty);

                    var startNode = vContainer.Nodes.TryItem(startJunction?.NodeUid ?? Guid.Empty);
                    var endNode = vContainer.Nodes.TryItem(endJunction?.NodeUid ?? Guid.Empty);
                    var layer = layers.VAirflowDuct;
                    var isPassDuct = false;
                    if (startNode != null && startNode.IsRoom &&
                        endNode != null && endNode.IsRoom)
                    {
                        isPassDuct = true;
                        layer = layers.VAirflowPassDuct;
                    }

                    List<List<IEnumerable<VAirflowPoint>>> pointsList = null;

                    // Materialized so the vertexes can be indexed for the middle-point adjustment
                    // and the arrow.
                    var vertexes = line.Vertexes.ToList();
                    if (pointsList == null)
                    {
                        //笛折れのない線
                        var vertexIndex = 0;
                        var sdoPoints = new SdoPointCollection();
                        foreach (var vertex in vertexes)
                        {
                            var point = ToSdoPoint(page, vertex);
                            // With exactly three vertexes all on one vertical or one horizontal
                            // line, the drawn middle point is moved 1.5 times the corner radius
                            // along that line, away from the last vertex. Example: for a middle
                            // vertex at model Y 30 and a last vertex at Y 10, the drawing Y goes
                            // from H - 45 to H - 46.5.
                            if (vertexes.Count() == 3 && vertexIndex == 1)
                            {
                                var fristVertex = vertexes[0];
                                var lastVertex = vertexes[2];
                                if (vertex.X == fristVertex.X && vertex.X == lastVertex.X)
                                {
                                    if (vertex.Y > lastVertex.Y)
                                    {
                                        point.Y = point.Y - ConnectLineVertexCornerRadius * 1.50;
                                    }
                                    else if (vertex.Y < lastVertex.Y)
                                    {
                                        point.Y = point.Y + ConnectLineVertexCornerRadius * 1.50;
                                    }
                                }

                                if (vertex.Y == fristVertex.Y && vertex.Y == lastVertex.Y)
                                {
                                    if (vertex.X > lastVertex.X)
                                    {
                                        point.X = point.X + ConnectLineVertexCornerRadius * 1.50;
                                    }
                                    else if (vertex.X < lastVertex.X)
                                    {
                                        point.X = point.X - ConnectLineVertexCornerRadius * 1.50;
                                    }
                                }
                            }
                            // Points are added in vertex order, so the polyline runs from the
                            // start junction to the end junction.
                            sdoPoints.Add(ref point);
                            vertexIndex++;
                        }
                        var polyLine = page.Shapes.AddPolyline(sdoPoints, false, layer.Key);
                        // Print widths are cleared and a fixed width of 0.2 is set so the
                        // connection draws thin. Corners are rounded with a radius of 1.
                        polyLine.LinePrintWidth.Items.Clear();
                        polyLine.LineWidth = ConnectLineWidth;
                        if (isPassDuct)
                        {
                            polyLine.LineStyle = DashStyle.Dash;
                        }
                        polyLine.VertexCornerType = SdoVertexCornerTypes.Round;
                        polyLine.VertexCornerRadius = ConnectLineVertexCornerRadius;
                        // Ties the polyline to the model line, so UpdatePage can map it back to a
                        // uid for selection.
                        polyLine.Tag = new VAirflowShapeTag(line);
                        polyLine.Refresh();

                        if (selectedShapeKeys != null && vAirflowObjUids.Contains(line.Uid))
                        {
                            selectedShapeKeys.Add(polyLine.Key);
                        }
                    }
                    else
                    {
                        //笛折れありの線
                        for (var vertexIndex = 1; vertexIndex < vertexes.Count; vertexIndex++)
                        {
                            var pointsListByTwoVertex = pointsList[vertexIndex - 1];
                            if (pointsListByTwoVertex == null)
                            {//構成点リストがNullならば斜め線なのでサイズダウンを行わずに描画する
                                var pointStart = ToSdoPoint(page, vertexes[vertexIndex - 1]);
                                var pointEnd = ToSdoPoint(page, vertexes[vertexIndex]);
                                var lineShape = page.Shapes.AddLine(pointStart, pointEnd, layer.Key);
                                lineShape.Tag = new VAirflowShapeTag(line);

                                if (selectedShapeKeys != null && vAirflowObjUids.Contains(line.Uid))
                                {
                                    selectedShapeKeys.Add(lineShape.Key);
                                }
                                continue;
                            }
                            foreach (var points in pointsListByTwoVertex)
                            {
                                foreach (var point in points)
                                {
                                    var circleCenter = ToSdoPoint(page, point);
                                    var circle = page.Shapes.AddCircle(circleCenter, ArrowHeightOfHalf * 2, layer.Key);
                                }
                            }
                        }
                    }

                    //矢印
                    {
                        // The arrow follows the last segment, taken from the unadjusted last two
                        // vertexes. With a single vertex, the start and end points are the same
                        // point.
                        var startPoint = ToSdoPoint(page, vertexes.Count >= 2 ? vertexes[vertexes.Count - 2] : vertexes[vertexes.Count - 1]);
                        var endPoint = ToSdoPoint(page, vertexes[vertexes.Count - 1]);
                        var arrPoints = GetArrowPoints(startPoint, endPoint);
                        var l1 = page.Shapes.AddLine(endPoint, arrPoints[0], layer.Key);
                        l1.LinePrintWidth.Items.Clear();
                        l1.LineWidth = ConnectLineWidth;
                        l1.Refresh();
                        var l2 = page.Shapes.AddLine(endPoint, arrPoints[1], layer.Key);
                        l2.LinePrintWidth.Items.Clear();
                        l2.LineWidth = ConnectLineWidth;
                        l2.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the two barb ends of an arrowhead at endPoint. The barbs are first built along
        /// +X, 2 units out and 1 unit to each side, matching ArrowWidth and ArrowHeightOfHalf. They
        /// are then rotated about endPoint by the line angle GetLineAngle gives from endPoint to
        /// startPoint, rounded to whole degrees. For an angle of 180, the barbs land at (end.X - 2,
        /// end.Y - 1) and (end.X - 2, end.Y + 1).
        /// </summary>
        public static IList<SdoPoint> GetArrowPoints(SdoPoint startPoint, SdoPoint endPoint)
        {
            var ang = Convert.ToInt32(SdoMath.Degrees(SdoTools.GetLineAngle(endPoint, startPoint)));
            var p1 = new SdoPoint(endPoint.X + 2, endPoint.Y + 1);
            var p2 = new SdoPoint(endPoint.X + 2, endPoint.Y - 1);
            p1.Rotation(endPoint, SdoMath.Radians(ang));
            p2.Rotation(endPoint, SdoMath.Radians(ang));
            return new List<SdoPoint>() { p1, p2 };
        }

        /// <summary>
        /// Creates the text at the origin and then pins its center to the given point, so the text
        /// is centered there whatever its size. The font height and name come from the constants.
        /// </summary>
        private static SdoTextShape AddTextOfCenter(SdoPage page, SdoPoint center, int layerKey, string text)
        {
            var shape = page.Shapes.AddText(0, 0, text, layerKey);
            shape.PinType = SdoShapePinTypes.Center;
            shape.Pin = center;
            shape.TextFontHeight = NodeTextHeight;
            shape.TextFontName = TextFontName;
            shape.Refresh();
            return shape;
        }

        /// <summary>
        /// Converts a model point to the page, using the page's world height for the Y flip;
        /// AddNodes flips against the sheet's combined page height instead.
        /// </summary>
        public static SdoPoint ToSdoPoint(SdoPage page, VAirflowPoint airflowPoint)
        {
            return new SdoPoint(ToSdoPointX(airflowPoint.X), ToSdoPointY(page, airflowPoint.Y));
        }

        public static SdoPoint ToSdoPoint(SdoPage page, int x, int y)
        {
            return new SdoPoint(ToSdoPointX(x), ToSdoPointY(page, y));
        }

        /// <summary>
        /// Scales by 1.5, so model X 10 becomes 15.
        /// </summary>
        public static double ToSdoPointX(int x)
        {
            return x * MillimeterParAirflow;
        }

        /// <summary>
        /// The page height is truncated to int before the flip.
        /// </summary>
        public static double ToSdoPointY(SdoPage page, int y)
        {
            return ToSdoPointY((int)page.PaperWorldSize.Height, y);
        }

        /// <summary>
        /// Flips Y against the given height: a height of 600 and model Y 20 give 600 - 30 = 570.
        /// </summary>
        public static double ToSdoPointY(int allPageHeight, int y)
        {
            return allPageHeight - y * MillimeterParAirflow;
        }

        /// <summary>
        /// Inverse of ToSdoPoint, rounding to the nearest model unit.
        /// </summary>
        public static VAirflowPoint ToVAirflowPoint(SdoPage page, SdoPoint sdoPoint)
        {
            return new VAirflowPoint(ToVAirflowPointX(sdoPoint.X), ToVAirflowPointY(page, sdoPoint.Y));
        }

        public static VAirflowPoint ToVAirflowPoint(int allPageHeight, SdoPoint sdoPoint)
        {
            return new VAirflowPoint(ToVAirflowPointX(sdoPoint.X), ToVAirflowPointY(allPageHeight, sdoPoint.Y));
        }

        /// <summary>
        /// Extension on double. Convert.ToInt32 rounds halves to even, so 15 gives 10 and 15.75
        /// gives 10.5, which rounds to 10.
        /// </summary>
        public static int ToVAirflowPointX(this double x)
        {
            return Convert.ToInt32(x / MillimeterParAirflow);
        }

        public static int ToVAirflowPointY(SdoPage page, double y)
        {
            return ToVAirflowPointY((int)page.PaperWorldSize.Height, y);
        }

        /// <summary>
        /// Undoes the Y flip: a height of 600 and drawing Y 570 give (600 - 570) / 1.5 = 20.
        /// </summary>
        public static int ToVAirflowPointY(int paperWorldHeight, double y)
        {
            return Convert.ToInt32((paperWorldHeight - y) / MillimeterParAirflow);
        }

        /// <summary>
        /// A1 to A3 map one to one; every other value, A4 included, falls through to A4.
        /// </summary>
        public static SdoPaperKeys GetSdoPaperKey(ModelConstants.PaperSizeTypes paperSizeType)
        {
            switch (paperSizeType)
            {
                case ModelConstants.PaperSizeTypes.A1: return SdoPaperKeys.A1;
                case ModelConstants.PaperSizeTypes.A2: return SdoPaperKeys.A2;
                case ModelConstants.PaperSizeTypes.A3: return SdoPaperKeys.A3;
                default: return SdoPaperKeys.A4;
            }
        }

        /// <summary>
        /// Always returns the landscape size. UpdatePage uses its height as the spacing between
        /// page divider lines.
        /// </summary>
        public static Size GetPageSize(ModelConstants.PaperSizeTypes paperSize)
        {
            return SdoConstants.Papers[GetSdoPaperKey(paperSize)].GetSize(SdoPaperOrientations.Landscape);
        }

        /// <summary>
        /// 選択した室ノードのUID
        /// </summary>
        public static Guid? PasteRoomUid
        {
            get => pasteRoomUid;
            // A non-null room uid also sets the node type to 室 by writing the field directly, so
            // PasteNodeType's setter and its clearing of isPasteLine do not run. Setting null
            // leaves the node type as it is.
            set
            {
                pasteRoomUid = value;
                if (value != null)
                {
                    pasteNodeType = VAirflowNode.NodeTypes.室;
                }
            }
        }
        /// <summary>
        /// 選択した系統のUID(空調機節点ペーストの場合)
        /// </summary>
        public static Guid? PasteSystemUid { get; set; }

        /// <summary>
        /// True while either a line or a node is chosen for pasting. Assigning false clears the
        /// line flag, the node type and both uids; assigning true changes nothing. PasteGarariType
        /// is not reset here.
        /// </summary>
        public static bool IsPasteShape
        {
            get { return IsPasteLine || IsPasteNode; }
            set
            {
                if (value == false)
                {
                    isPasteLine = false;
                    pasteNodeType = VAirflowNode.NodeTypes.None;
                    PasteRoomUid = null;
                    PasteSystemUid = null;
                }
            }
        }
        /// <summary>
        /// 選択したダクトタイプ
        /// </summary>
        private static bool isPasteLine;
        /// <summary>
        /// Choosing a line clears any node choice and both uids; setting it to false only clears
        /// the flag.
        /// </summary>
        public static bool IsPasteLine
        {
            get { return isPasteLine; }
            set
            {
                isPasteLine = value;
                if (value == true)
                {
                    pasteNodeType = VAirflowNode.NodeTypes.None;
                    PasteRoomUid = null;
                    PasteSystemUid = null;
                }
            }
        }

        /// <summary>
        /// A node paste is pending whenever the node type is not None.
        /// </summary>
        public static bool IsPasteNode => pasteNodeType != VAirflowNode.NodeTypes.None;

        /// <summary>
        /// Setting any type other than None cancels a pending line. Type 室 keeps PasteRoomUid and
        /// drops PasteSystemUid. Any other type, None included, drops PasteRoomUid and keeps
        /// PasteSystemUid.
        /// </summary>
        public static VAirflowNode.NodeTypes PasteNodeType
        {
            get => pasteNodeType;
            set
            {
                pasteNodeType = value;
                if (value != VAirflowNode.NodeTypes.None)
                {
                    isPasteLine = false;
                }
                if (value != VAirflowNode.NodeTypes.室)
                {
                    PasteRoomUid = null;
                }
                else
                {
                    PasteSystemUid = null;
                }
            }
        }

        /// <summary>
        /// 選択した要素機器タイプ
        /// </summary>
        private static VAirflowNode.NodeTypes pasteNodeType = VAirflowNode.NodeTypes.None;
        /// <summary>
        /// 選択したガラリタイプ
        /// </summary>
        private static Garari.GarariTypes pasteGarariType = Garari.GarariTypes.None;
        /// <summary>
        /// 選択した室節点タイプ
        /// </summary>
        private static Guid? pasteRoomUid = null;

        public static Garari.GarariTypes PasteGarariType
        {
            get => pasteGarariType;
            set => pasteGarariType = value;
        }

        /// <summary>
        /// Size of the node to preview while pasting: 36 * 1.5 = 54 wide for a room, 18 * 1.5 = 27
        /// otherwise, and 8 * 1.5 = 12 high in both cases. Returns the default zero size when no
        /// node type is chosen. The height goes through the X scale, which is the same 1.5.
        /// </summary>
        public static SdoSize GetPasteNodeSize()
        {
            if (pasteNodeType == VAirflowNode.NodeTypes.None)
            {
                return default;
            }
            var width = pasteNodeType == VAirflowNode.NodeTypes.室 ? ToSdoPointX(NodeWidthOfRoom) : ToSdoPointX(NodeWidthOfOther);
            var height = ToSdoPointX(NodeHeightOfJunction * 2);
            return new SdoSize(width, height);
        }

        /// <summary>
        /// 節点タイトルエリアの背景色
        /// </summary>
        private static readonly Dictionary<string, Color> NodeTitleFillColorDic = new Dictionary<string, Color>()
        {
            {((int)VAirflowNode.NodeTypes.室).ToString() + "_0", Color.LightYellow },
            {((int)VAirflowNode.NodeTypes.室).ToString() + "_1", Color.LightGray },
            {((int)VAirflowNode.NodeTypes.空調機).ToString(), Color.FromArgb(204,236,255) },
            {((int)VAirflowNode.NodeTypes.第一種機械換気).ToString(), Color.FromArgb(197,224,180) },
            {((int)VAirflowNode.NodeTypes.第二種機械換気).ToString(), Color.FromArgb(51,204,204) },
            {((int)VAirflowNode.NodeTypes.第一種機械換気_加熱除外).ToString(), Color.LightSkyBlue },
            {((int)VAirflowNode.NodeTypes.給気機).ToString(), Color.FromArgb(248,203,173) },
            {((int)VAirflowNode.NodeTypes.排気機).ToString(), Color.FromArgb(255,230,153) },
            {((int)VAirflowNode.NodeTypes.送排機).ToString(), Color.FromArgb(180,199,231) },
            {((int)VAirflowNode.NodeTypes.室外気取入口).ToString(), Color.FromArgb(214,220,229) },
        };
        /// <summary>
        /// Looks up the title band color. Keys are the node type's integer value as text; for 室, a
        /// suffix of _0 marks air conditioned and _1 not. A type missing from the table gives
        /// default(Color).
        /// </summary>
        public static Color GetNodeFillColor(VAirflowNode.NodeTypes nodeType, bool isAirCondition)
        {
            var key = ((int)nodeType).ToString();
            if (nodeType == VAirflowNode.NodeTypes.室)
            { // 室のみキーに空調設備有無を含む
                key += $"_{(isAirCondition ? "0" : "1")}";
            }

            NodeTitleFillColorDic.TryGetValue(key, out var color);
            return color;
        }

        /// <summary>
        /// 空調機節点のビットマップ取得用背景色リスト
        /// 室以外、室、室(空調無し)
        /// </summary>
        public static Bitmap GetNodeBitmap(VAirflowNode.NodeTypes nodeType, bool isAirCondition)
        {
            // Draws a 16x16 icon on a transparent background. It fills a white 16x10 bar at Y 3, a
            // dark 14x8 bar inside that, and a 12x6 bar in the node's fill color, which leaves a
            // one-pixel white border and a one-pixel dark border. The caller owns the returned
            // bitmap and must dispose of it.
            var bitmap = new Bitmap(16, 16, PixelFormat.Format32bppArgb);
            var bitmapGra = Graphics.FromImage(bitmap);

            var fillBrush = new SolidBrush(Color.FromArgb(58, 58, 56));
            var typeBrush = new SolidBrush(GetNodeFillColor(nodeType, isAirCondition));

            var rc = new Rectangle(0, 3, 16, 10);

            bitmapGra.Clear(Color.Transparent);
            bitmapGra.FillRectangle(Brushes.White, rc);
            rc = new Rectangle(rc.X + 1, rc.Y + 1, rc.Width - 2, rc.Height - 2);
            bitmapGra.FillRectangle(fillBrush, rc);
            rc = new Rectangle(rc.X + 1, rc.Y + 1, rc.Width - 2, rc.Height - 2);
            bitmapGra.FillRectangle(typeBrush, rc);

            // The brushes and the graphics object are disposed here, while the bitmap they drew on
            // is returned.
            fillBrush.Dispose();
            typeBrush.Dispose();
            bitmapGra.Dispose();

            return bitmap;
        }
    }
}
