/*
 * Builds and maintains a ventilation airflow diagram made of sheets (one per floor with rooms),
 * nodes (rooms, fans and openings with gararis), junctions on node edges and lines joining an out
 * junction to an in junction. CreateDefaultData clears the container and lays out each floor: it
 * places nodes row by row, queues node pairs, creates edge junctions on every node and then draws
 * a line for each queued pair. Calculation removes nodes whose room or VSystem no longer exists,
 * refreshes node labels and volumes, pushes fan air volumes along the lines, and deletes gararis
 * that no node references. Connection queries rely on two lazily built caches, one from node to
 * junctions and one from junction to lines; they are never refreshed on their own, so ClearCache
 * has to run after junctions or lines change. PaperSizeType and ActiveSheetUid write their values
 * through DoRecordServer rather than assigning the field directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Drawing;
using Belnedex.DoRecord;
using Belnedex.CommonEntity;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// V線図
    /// 換気計算せずに換気線図を作るモード
    /// </summary>
    [DataContract]
    public class VAirflowContainer : EntityBase
    {
        /// <summary> ノードの段間の高さ </summary>
        private const int NodeIntervalX = 8;
        /// <summary> ノードの行間の幅 </summary>
        private const int NodeIntervalY = 4;
        /// <summary> 給気口のX座標 </summary>
        private const int SupplyOpeningX = 6;
        /// <summary> 給気ファンのX座標 </summary>
        private const int SupplyNodeX = 32;
        /// <summary> 室のX座標（空調あり） </summary>
        private const int VRoomX = 58;
        /// <summary> 室のX座標（空調なし） </summary>
        private const int NoVRoomX = 102;
        /// <summary> 排気ファンのX座標 </summary>
        private const int ExhaustNodeX = 146;
        /// <summary> 排気口のX座標 </summary>
        private const int ExhaustOpeningX = 172;

        /// <summary>
        /// Backing field for PaperSizeType; the enum's default value makes Initialize replace it
        /// with the configured size or A4.
        /// </summary>
        private ModelConstants.PaperSizeTypes paperSizeType;
        private Guid? activeSheetUid;
        /// <summary>
        /// Maps a node Uid to its junctions across all sheets. GetNodeJunctions builds it on first
        /// use and it stays until ClearCache, so junctions added afterwards are missing from it.
        /// </summary>
        private Dictionary<Guid, List<VAirflowJunction>> nodeJunctionsCache;
        /// <summary>
        /// Maps a junction Uid to every line that starts or ends at it. GetConnectedLines builds it
        /// on first use and it stays until ClearCache.
        /// </summary>
        private Dictionary<Guid, List<VAirflowLine>> junctionLinesCache;

        /// <summary>
        /// デフォルトデータの作成
        /// </summary>
        public static void CreateDefaultData(Project project)
        {
            // The layout helpers below only append, so every sheet, node, junction and line is
            // cleared first, together with all gararis in VContainer, because openings create
            // fresh gararis.
            var cont = project.VAirflowContainer;
            cont.ActiveSheetUid = null;
            cont.Sheets.Clear();
            cont.Nodes.Clear();
            cont.Junctions.Clear();
            cont.Lines.Clear();
            project.VContainer.Gararis.Clear();
            var isViewVDiagramFromUpperFloor = false;
            // Reading the setting is optional; if there is no config or GetValue throws, floors
            // stay in FloorContainer order (lower floor first).
            if (AppConfig.Current != null)
            {
                try
                {
                    isViewVDiagramFromUpperFloor = AppConfig.Current.GetValue("IsViewVDiagramFromUpperFloor", isViewVDiagramFromUpperFloor);
                }
                catch { }
            }

            var floors = project.FloorContainer.Items.AsEnumerable();
            if (isViewVDiagramFromUpperFloor)
            {
                // When configured, sheets are created in the reverse of the FloorContainer order.
                floors = floors.Reverse();
            }
            foreach (var floor in floors)
            {
                // A floor without rooms gets no sheet. A sheet reuses its floor's Uid, so the two
                // share one Guid.
                if (project.RoomContainer.Items.Any(item => item.FloorUid == floor.Uid))
                {
                    var sheet = new VAirflowSheet();
                    sheet.Uid = floor.Uid;
                    // Sheet names are cut to at most 20 characters of the floor name by
                    // StringTools.Substring.
                    sheet.Name = Belnedex.Seacd.Logic.StringTools.Substring(floor.Name, 0, 20);
                    cont.Sheets.Add(sheet);
                    CreateDefaultDataSheet(project, floor, sheet);
                }
            }
            // When no floor has rooms, ActiveSheetUid stays null and IsAirflowData becomes false.
            if (cont.Sheets.Any())
            {
                cont.ActiveSheetUid = cont.Sheets.First().Uid;
            }
        }

        /// <summary>
        /// Lays out one floor's sheet in four passes. First, room rows with their supply and
        /// exhaust columns are placed and each intended connection is queued as a (from, to) node
        /// pair. Second, shared fans that target another room are linked to this room. Third, edge
        /// junctions are created on every node of the sheet. Fourth, each queued pair becomes a
        /// line that leaves the start node's right edge at Y 4 and enters the end node's left edge
        /// at Y 4. The gate types set on those junctions are what later calculations use to tell
        /// flow direction.
        /// </summary>
        private static void CreateDefaultDataSheet(Project project, Floor floor, VAirflowSheet sheet)
        {
            var cont = project.VAirflowContainer;
            var roomList = project.RoomContainer.Items.Where(item => item.FloorUid == floor.Uid).ToList();

            // Rows start at Y 6. locationOffSetX (12) serves as the vertical step from one row to
            // the next.
            var locationY = 6;
            var locationOffSetX = 12;
            sheet.PageCount = 1;
            // PageCount is reset to 1 before the size is read, so limitY starts from a single
            // page. With a page height of 300, limitY is 300 / 1.5 = 200; after a second page is
            // added it becomes 600 / 1.5 = 400.
            var pageSize = cont.GetAllPageSize(sheet);
            var limitY = (int)((pageSize.Height * sheet.PageCount) / 1.5f);
            var nodeLines = new List<Tuple<VAirflowNode, VAirflowNode>>();
            for (int idx = 0; idx < roomList.Count; idx++)
            {
                var room = roomList[idx];
                // When the next row would pass limitY the sheet gains a page. Once 30 pages exist
                // the loop stops, and the remaining rooms of this floor get no nodes in this pass.
                if ((locationY + locationOffSetX) > limitY)
                {
                    if (sheet.PageCount >= 30)
                    {
                        //30ページ以上はページ増やさない
                        break;
                    }
                    sheet.PageCount += 1;
                    limitY = (int)((pageSize.Height * sheet.PageCount) / 1.5f);
                }

                //経路別換気量が割り当てられている室
                var vSystems = (from vDesignRoom in project.VContainer.DesignRooms
                                where vDesignRoom.RoomUid == room.Uid
                                orderby vDesignRoom.Index
                                join vSystem in project.VContainer.Systems on vDesignRoom.VSystemUid equals vSystem.Uid
                                select vSystem);

                // vSystems is a deferred query, so each Any and Where below runs it again against
                // DesignRooms, ordered by DesignRoom Index.
                if (vSystems.Any())
                {
                    // The supply and exhaust columns each stack their own fan rows downward,
                    // starting from the room's row.
                    var supplyNodeY = locationY;
                    var exhaustNodeY = locationY;
                    // locationY moves down at once so that even a room with no column entries
                    // still takes one full row.
                    var roomNode = CreateRoomNode(project, sheet.Uid, locationY, room);
                    locationY += locationOffSetX;

                    // Only systems whose target is this room get fan nodes here. Systems that
                    // serve this room but target another one are linked in the second pass
                    // instead.
                    var supplyVSystems = vSystems.Where(item => item.TargetRoomUid == room.Uid && item.IsSupply);
                    if (supplyVSystems.Any())
                    {
                        foreach (var vSystem in supplyVSystems)
                        {
                            // For each supply system an opening and a fan are placed on the same
                            // row and chained opening → fan → room.
                            var supplyOpeningNode = CreateSupplyOpening(project, sheet.Uid, nodeLines, supplyNodeY);
                            CreateSupplyNode(project, sheet.Uid, nodeLines, supplyNodeY, vSystem, supplyOpeningNode, roomNode);
                            supplyNodeY += locationOffSetX;
                        }
                    }
                    else
                    {
                        // If the room has supply systems aimed at other rooms, it gets no opening
                        // of its own because its air comes through those fans. It gets a direct
                        // opening → room pair only when none of its systems supply air.
                        if (!vSystems.Any(item => item.IsSupply))
                        {
                            CreateSupplyOpening(project, sheet.Uid, nodeLines, supplyNodeY, roomNode);
                        }
                    }

                    // This mirrors the supply side: each exhaust fan targeting this room gets room
                    // → fan → opening on its own row.
                    var exhaustVSystems = vSystems.Where(item => item.TargetRoomUid == room.Uid && item.AppType == VSystem.VAppTypes.排気ファン);
                    if (exhaustVSystems.Any())
                    {
                        foreach (var vSystem in exhaustVSystems)
                        {
                            var exhaustNode = CreateExhaustNode(project, sheet.Uid, nodeLines, exhaustNodeY, vSystem, roomNode);
                            CreateExhaustOpening(project, sheet.Uid, nodeLines, exhaustNodeY, exhaustNode);
                            exhaustNodeY += locationOffSetX;
                        }
                    }
                    else
                    {
                        // A direct room → opening pair is made only when none of the room's
                        // systems is an exhaust fan at all.
                        if (!vSystems.Any(item => item.AppType == VSystem.VAppTypes.排気ファン))
                        {
                            CreateExhaustOpening(project, sheet.Uid, nodeLines, exhaustNodeY, roomNode);
                        }
                    }

                    // The next room starts below the taller column. For example, a room at Y 6
                    // moves locationY to 18; two supply rows push supplyNodeY to 30 while one
                    // exhaust row leaves exhaustNodeY at 18, so the next room starts at 30.
                    var maxNodeY = supplyNodeY > exhaustNodeY ? supplyNodeY : exhaustNodeY;
                    locationY = maxNodeY > locationY ? maxNodeY : locationY;
                }
                else
                {
                    // This room has no systems assigned through DesignRooms, so it gets a single
                    // row.
                    var roomNode = CreateRoomNode(project, sheet.Uid, locationY, room);
                    //SA 空調不可の登録がされている室だった場合、確認修正で給排気口を削除しているので、ここを通る
                    if ((room.Ventilation.VentilationType != ModelConstants.VentilationTypes.一種) && room.Ventilation.VentilationType != ModelConstants.VentilationTypes.自然換気)
                    {
                        CreateSupplyOpening(project, sheet.Uid, nodeLines, locationY, roomNode);
                        CreateExhaustOpening(project, sheet.Uid, nodeLines, locationY, roomNode);
                    }
                    locationY += locationOffSetX;
                }
            }

            // Second pass: for shared systems (IsSameApp) that target a different room, or no
            // room, the fan is linked to this room, with supply fan → room and room → exhaust fan.
            for (int idx = 0; idx < roomList.Count; idx++)
            {
                var room = roomList[idx];
                var roomNode = cont.GetRoomNode(room);

                // 室が持っている経路別換気量の内、送風機番号の入力があるもの
                var vSystems = (from item in project.VContainer.DesignRooms
                                where item.RoomUid == room.Uid && item.VSystemUid.HasValue
                                join system in project.VContainer.Systems on item.VSystemUid equals system.Uid
                                where system.IsSameApp && (!system.TargetRoomUid.HasValue || system.TargetRoomUid != room.Uid)
                                select system);

                // 給気口 → 給気ファン
                var supplyVSystems = vSystems.Where(item => item.IsSupply);
                foreach (var supplyVSystem in supplyVSystems)
                {
                    // Fan nodes are matched by SystemUid over all nodes, not only this sheet's. A
                    // fan on another floor's sheet therefore produces a pair whose line is drawn
                    // only as a stub.
                    var supplyNode = cont.Nodes.Where(item => item.SystemUid == supplyVSystem.Uid).FirstOrDefault();
                    if (supplyNode != null)
                    {
                        nodeLines.Add(new Tuple<VAirflowNode, VAirflowNode>(supplyNode, roomNode));
                    }
                }

                // 排気ファン → 排気口
                var exhaustVSystems = vSystems.Where(item => item.AppType == VSystem.VAppTypes.排気ファン);
                foreach (var exhaustVSystem in exhaustVSystems)
                {
                    var exhaustNode = cont.Nodes.Where(item => item.SystemUid == exhaustVSystem.Uid).FirstOrDefault();
                    if (exhaustNode != null && roomNode != null)
                    {
                        nodeLines.Add(new Tuple<VAirflowNode, VAirflowNode>(roomNode, exhaustNode));
                    }
                }
            }

            // Any cache built before this rebuild would no longer match the node and junction
            // lists, so both caches are dropped before junctions are created.
            project.VAirflowContainer.ClearCache();

            // SupplyOpeningX (6) is reused as the horizontal spacing between junctions on the top
            // and bottom edges.
            var locationX = SupplyOpeningX;
            foreach (var node in project.VAirflowContainer.Nodes.Where(item => item.SheetUid == sheet.Uid))
            {
                // Rooms get 5 junction pairs on the top and bottom edges, other nodes 3. The left
                // and right edges always get 3 pairs each.
                var maxIdx = node.NodeType == VAirflowNode.NodeTypes.室 ? 5 : 3;
                // If Width divides by maxIdx + 1, junctions sit on multiples of 6; otherwise they
                // shift left by 3. A room of width 36 gets X 6, 12, 18, 24, 30, while a width of
                // 40 gives X 3, 9, 15, 21, 27.
                var locationCenterX = ((node.Width % (maxIdx + 1)) == 0) ? 0 : locationX / 2;
                //上下
                for (int idx = 1; idx <= maxIdx; idx++)
                {
                    var locationX1 = (idx * locationX) - locationCenterX;
                    var nodeLocalLocation1 = new VAirflowPoint(locationX1, 0);
                    var junction1 = cont.CreateJunction(node, nodeLocalLocation1, VAirflowJunction.GateTypes.None);
                    var nodeLocalLocation2 = new VAirflowPoint(locationX1, node.Height);
                    var junction2 = cont.CreateJunction(node, nodeLocalLocation2, VAirflowJunction.GateTypes.None);
                }
                //左右
                for (int idx = 1; idx <= 3; idx++)
                {
                    // Side junctions sit at Y 2, 4 and 6 on both the left edge (X 0) and the right
                    // edge (X Width). The line pass below depends on the ones at Y 4.
                    var locationY1 = idx * 2;
                    var nodeLocalLocation1 = new VAirflowPoint(0, locationY1);
                    var junction1 = cont.CreateJunction(node, nodeLocalLocation1, VAirflowJunction.GateTypes.None);
                    var nodeLocalLocation2 = new VAirflowPoint(node.Width, locationY1);
                    var junction2 = cont.CreateJunction(node, nodeLocalLocation2, VAirflowJunction.GateTypes.None);
                }
            }

            // NodeIntervalY (4) matches the middle side junction created above, so every queued
            // pair is drawn between the Y 4 junctions.
            var adjustY = NodeIntervalY;
            foreach (var tuple in nodeLines)
            {
                var startNode = tuple.Item1;
                var endNode = tuple.Item2;
                var startNodeLocalLocation = new VAirflowPoint(startNode.Width, adjustY);
                // The start junction is found by exact local position on the start node's right
                // edge. If none matches, the pair produces no line.
                var startJunction = cont.Junctions.Where(item => item.NodeUid == startNode.Uid && item.NodeLocalLocation == startNodeLocalLocation).FirstOrDefault();
                if (startJunction != null)
                {
                    // Marking the start 出口 and the end 入口 gives each line its direction, and
                    // GetConnectedNodes relies on that direction.
                    startJunction.GateType = VAirflowJunction.GateTypes.出口;
                    var startJunctionPoint = cont.GetJunctionPoint(startJunction);
                    Guid? endJunctionUid = null;
                    IList<VAirflowPoint> vertexes = new List<VAirflowPoint>() { startJunctionPoint };
                    // When both nodes are on the same sheet, the line is routed by
                    // CreateLineVertexes and attached at both ends.
                    if (endNode != null && startNode.SheetUid == endNode.SheetUid)
                    {
                        // 室 → ファン → 室 のパターン
                        var endNodeLocalLocation = new VAirflowPoint(0, adjustY);
                        var endJunction = cont.Junctions.Where(item => item.NodeUid == endNode.Uid && item.NodeLocalLocation == endNodeLocalLocation).FirstOrDefault();
                        endJunction.GateType = VAirflowJunction.GateTypes.入口;
                        var endJunctionPoint = cont.GetJunctionPoint(endJunction);
                        endJunctionUid = endJunction.Uid;
                        vertexes = VAirflowLine.CreateLineVertexes(cont, startJunctionPoint, endJunctionPoint, startJunction, endJunction);
                    }
                    else
                    {
                        // 室 → ファン
                        // or
                        // ファン → 室
                        vertexes = new List<VAirflowPoint>() { startJunctionPoint, startJunctionPoint.ToOffset(4, 0), startJunctionPoint.ToOffset(4, 4), startJunctionPoint.ToOffset(8, 4) };
                    }
                    // The line belongs to the start junction's sheet, which may not be the sheet
                    // currently being built when the start fan came from another floor.
                    var line = new VAirflowLine()
                    {
                        SheetUid = startJunction.SheetUid,
                        StartJunctionUid = startJunction.Uid,
                        EndJunctionUid = endJunctionUid,
                        Vertexes = vertexes,
                    };
                    cont.Lines.Add(line);
                }
            }
        }

        /// <summary>
        /// Adds a 換気口 node at X 6 with a newly created supply garari. When a room node is given it
        /// also queues opening → room. Callers that chain a fan after the opening pass no room and
        /// use the returned node instead.
        /// </summary>
        private static VAirflowNode CreateSupplyOpening(Project project, Guid sheetUid, List<Tuple<VAirflowNode, VAirflowNode>> nodeLineList, int locationY, VAirflowNode roomNode = null)
        {
            var cont = project.VAirflowContainer;
            var supplyOpeningNode = new VAirflowNode()
            {
                SheetUid = sheetUid,
                NodeType = VAirflowNode.NodeTypes.換気口,
                Location = new VAirflowPoint(SupplyOpeningX, locationY),
            };
            project.VAirflowContainer.Nodes.Add(supplyOpeningNode);

            if (roomNode != null)
            {
                nodeLineList.Add(new Tuple<VAirflowNode, VAirflowNode>(supplyOpeningNode, roomNode));
            }

            //給気用ガラリ
            supplyOpeningNode.GarariUid = VContainer.CreateGarari(project, sheetUid, Garari.GarariTypes.給気用ガラリ);
            return supplyOpeningNode;
        }

        /// <summary>
        /// Adds a fan node at X 32 for the supply system, with its type from ConvertNodeType and
        /// AppNumber as its name. It queues both opening → fan and fan → room.
        /// </summary>
        private static VAirflowNode CreateSupplyNode(Project project, Guid sheetUid, List<Tuple<VAirflowNode, VAirflowNode>> nodeLineList, int locationY, VSystem vSystem, VAirflowNode supplyOpeningNode, VAirflowNode roomNode)
        {
            var supplyNode = new VAirflowNode()
            {
                SheetUid = sheetUid,
                NodeType = VAirflowNode.ConvertNodeType(vSystem.AppType),
                Name = vSystem.AppNumber,
                SystemUid = vSystem.Uid,
                Location = new VAirflowPoint(SupplyNodeX, locationY),
            };
            project.VAirflowContainer.Nodes.Add(supplyNode);
            nodeLineList.Add(new Tuple<VAirflowNode, VAirflowNode>(supplyOpeningNode, supplyNode));
            nodeLineList.Add(new Tuple<VAirflowNode, VAirflowNode>(supplyNode, roomNode));
            return supplyNode;
        }

        /// <summary>
        /// Adds a room node on the given row. Air-conditioned rooms sit at X 58 and the rest at X
        /// 102, so the two groups form separate columns.
        /// </summary>
        private static VAirflowNode CreateRoomNode(Project project, Guid sheetUid, int locationY, Room room)
        {
            var roomNode = new VAirflowNode()
            {
                SheetUid = sheetUid,
                RoomUid = room.Uid,
                NodeType = VAirflowNode.NodeTypes.室,
                Location = new VAirflowPoint(room.IsAirCondition ? VRoomX : NoVRoomX, locationY),
            };
            project.VAirflowContainer.Nodes.Add(roomNode);
            return roomNode;
        }

        /// <summary>
        /// Adds an exhaust fan node at X 146 for the system and queues room → fan. The caller then
        /// adds the opening after it.
        /// </summary>
        private static VAirflowNode CreateExhaustNode(Project project, Guid sheetUid, List<Tuple<VAirflowNode, VAirflowNode>> nodeLineList, int locationY, VSystem vSystem, VAirflowNode roomNode)
        {
            var exhaustNode = new VAirflowNode()
            {
                SheetUid = sheetUid,
                NodeType = VAirflowNode.ConvertNodeType(vSystem.AppType),
                Name = vSystem.AppNumber,
                SystemUid = vSystem.Uid,
                Location = new VAirflowPoint(ExhaustNodeX, locationY),
            };
            project.VAirflowContainer.Nodes.Add(exhaustNode);
            nodeLineList.Add(new Tuple<VAirflowNode, VAirflowNode>(roomNode, exhaustNode));
            return exhaustNode;
        }

        /// <summary>
        /// Adds a 換気口 node at X 172, queues prevNode → opening and attaches a newly created exhaust
        /// garari. prevNode is either an exhaust fan or, for rooms without one, the room itself.
        /// </summary>
        private static void CreateExhaustOpening(Project project, Guid sheetUid, List<Tuple<VAirflowNode, VAirflowNode>> nodeLineList, int locationY, VAirflowNode prevNode)
        {
            var exhaustOpeningNode = new VAirflowNode()
            {
                SheetUid = sheetUid,
                NodeType = VAirflowNode.NodeTypes.換気口,
                Location = new VAirflowPoint(ExhaustOpeningX, locationY),
            };
            project.VAirflowContainer.Nodes.Add(exhaustOpeningNode);
            nodeLineList.Add(new Tuple<VAirflowNode, VAirflowNode>(prevNode, exhaustOpeningNode));
            //排気用ガラリ
            exhaustOpeningNode.GarariUid = VContainer.CreateGarari(project, sheetUid, Garari.GarariTypes.排気用ガラリ);
        }

        /// <summary>
        /// 換気量計算
        /// </summary>
        public static void Calculation(Project project)
        {
            // A null project leaves everything unchanged.
            if (project == null)
            {
                return;
            }
            // These steps must run in this order. Stale nodes are removed before labels are
            // refreshed, and labels are refreshed, with fan AirVolume cleared, before volumes are
            // pushed along the lines.
            if (project.VAirflowContainer.IsAirflowData)
            {
                RemoveNode(project);
                UpdateNodeInfo(project);
                CalculateNodeAirFlowing(project);
            }
            // This runs even when there are no sheets. In that case no node references any garari,
            // so every garari in VContainer is removed.
            RemoveGarari(project);
        }

        /// <summary>
        /// Walks Nodes backwards so RemoveAt leaves the indexes still to be visited valid. It
        /// removes room nodes whose room is gone and fan nodes whose VSystem is gone. Before a node
        /// goes, its junctions are removed and any line touching them has that end set to null, so
        /// the lines remain as loose ends. Other node kinds are never removed here.
        /// </summary>
        private static void RemoveNode(Project project)
        {
            for (int idx = project.VAirflowContainer.Nodes.Count - 1; idx >= 0; idx--)
            {
                var node = project.VAirflowContainer.Nodes[idx];
                if (node.IsRoom)
                {
                    var room = node.GetRoom(project.RoomContainer);
                    if (room == null)
                    {
                        // Junctions and lines are looked up through the caches, so they reflect
                        // the lists as they were when the caches were built.
                        var junctions = project.VAirflowContainer.GetNodeJunctions(node);
                        foreach (var junction in junctions)
                        {
                            var lines = project.VAirflowContainer.GetConnectedLines(junction);
                            foreach (var line in lines)
                            {
                                //削除する接続点を線の始点にしているなら、始点を解除する
                                if (line.StartJunctionUid == junction.Uid)
                                {
                                    line.StartJunctionUid = null;
                                }
                                //削除する接続点を線の終点にしているなら、終点を解除する
                                if (line.EndJunctionUid == junction.Uid)
                                {
                                    line.EndJunctionUid = null;
                                }
                            }
                            // The junction is removed by Uid from Junctions before the node itself
                            // goes.
                            project.VAirflowContainer.Junctions.Remove(junction.Uid);
                        }
                        project.VAirflowContainer.Nodes.RemoveAt(idx);
                    }
                }
                else if (node.IsApp)
                {
                    var vSystem = node.GetVSystem(project.VContainer);
                    if (vSystem == null)
                    {
                        // This is the same detach-and-remove sequence as for rooms, applied to a
                        // fan whose VSystem no longer exists.
                        var junctions = project.VAirflowContainer.GetNodeJunctions(node);
                        foreach (var junction in junctions)
                        {
                            var lines = project.VAirflowContainer.GetConnectedLines(junction);
                            foreach (var line in lines)
                            {
                                //削除する接続点を線の始点にしているなら、始点を解除する
                                if (line.StartJunctionUid == junction.Uid)
                                {
                                    line.StartJunctionUid = null;
                                }
                                //削除する接続点を線の終点にしているなら、終点を解除する
                                if (line.EndJunctionUid == junction.Uid)
                                {
                                    line.EndJunctionUid = null;
                                }
                            }
                            project.VAirflowContainer.Junctions.Remove(junction.Uid);
                        }
                        project.VAirflowContainer.Nodes.RemoveAt(idx);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes names and volumes from the model. Rooms get a floor, number and name label
        /// with a flow-type prefix and their design volume. Fans get a label and a drawing text
        /// built from their supply and exhaust totals. Gararis take their name and volume from the
        /// garari record. Nodes whose room, system or garari is missing keep their old values.
        /// </summary>
        private static void UpdateNodeInfo(Project project)
        {
            var fractionalDigits = 2;
            foreach (var node in project.VAirflowContainer.Nodes)
            {
                if (node.IsRoom)
                {
                    var room = node.GetRoom(project.RoomContainer);
                    if (room?.Ventilation != null)
                    {
                        // A missing floor only blanks the first part of the name; the label still
                        // starts with a space.
                        var floor = project.FloorContainer.Items.TryItem(room.FloorUid);
                        var name = string.Format("{0} {1} {2}", floor?.Name, room.Number, room.Name);
                        // 二種 rooms get the prefix "(+) " and 三種 rooms "(-) ". For example, floor
                        // 1F, room 101 Office, 二種 gives "(+) 1F 101 Office".
                        if (room.Ventilation.VentilationType == ModelConstants.VentilationTypes.二種)
                        {
                            name = "(+) " + name;
                        }
                        else if (room.Ventilation.VentilationType == ModelConstants.VentilationTypes.三種)
                        {
                            name = "(-) " + name;
                        }
                        node.Name = name;
                        // The room's design ventilation volume becomes the value that
                        // SetConnectedNodeAirVolume passes on from this room.
                        node.AirVolume = room.Ventilation.DesigningVentilationVolume;
                        node.AirVolumeDrawing = node.AirVolume?.ToString();
                    }
                }
                else if (node.IsApp)
                {
                    var vSystem = node.GetVSystem(project.VContainer);
                    if (vSystem != null)
                    {
                        var name = vSystem.AppNumber;
                        // A count of 2 or more is appended after "×", so a count of 3 gives
                        // AppNumber followed by ×3. A count of 1 leaves the bare AppNumber.
                        if (vSystem.Count >= 2)
                        {
                            name += "×" + vSystem.Count;
                        }
                        node.Name = name;
                        // NodeType is refreshed too, so a changed AppType on the system changes
                        // how the node is drawn and classified.
                        node.NodeType = VAirflowNode.ConvertNodeType(vSystem.AppType);
                        var supplyVolume = vSystem.TotalSupplyAirVolume;
                        var exhaustVolume = vSystem.TotalExhaustAirVolume;
                        string airVolumeDrawing = null;
                        if (supplyVolume != null)
                        {
                            if (exhaustVolume != null)
                            {
                                // With supply 120 and exhaust 100 the text is "120/100"; when both
                                // are 120 it is just "120". When only one side has a value, that
                                // value alone is shown.
                                if (supplyVolume == exhaustVolume)
                                {
                                    airVolumeDrawing = supplyVolume.Value.ToString();
                                }
                                else
                                {
                                    airVolumeDrawing = supplyVolume.Value.ToString() + "/" + exhaustVolume.Value.ToString();
                                }
                            }
                            else
                            {
                                airVolumeDrawing = supplyVolume.Value.ToString();
                            }
                        }
                        else if (exhaustVolume != null)
                        {
                            airVolumeDrawing = exhaustVolume.Value.ToString();
                        }
                        node.AirVolumeDrawing = airVolumeDrawing;
                        // Fan AirVolume is always cleared here. Fan volumes are read per gate
                        // through GetFanGateAirVolume instead.
                        node.AirVolume = null;
                    }
                }
                else if (node.IsGarari)
                {
                    var garari = node.GetGarari(project.VContainer);
                    if (garari != null)
                    {
                        var name = garari.AppNumber;
                        // The unit count is appended only when it is 2 or more, because it is
                        // compared against fractionalDigits, which holds 2.
                        if (garari.UnitCount != null && garari.UnitCount >= fractionalDigits)
                        {
                            name += "×" + garari.UnitCount;
                        }
                        node.Name = name;
                        node.AirVolume = garari.AirVolume;
                        node.AirVolumeDrawing = garari.AirVolume?.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Works out garari air volumes from fan volumes in three phases. Every non-fan node first
        /// gets an item that marks it as a sum of its in-side neighbours (下流合計), a sum of its
        /// out-side neighbours (上流合計) or ordinary (None); only updatable gararis can become sum
        /// items. Phase one pushes each fan's gate volume along the outlet direction, then the
        /// inlet direction. Phase two adds up the inputs of the sum items and pushes the totals
        /// onward. Phase three clears the volumes of items that nothing reached.
        /// </summary>
        private static void CalculateNodeAirFlowing(Project project)
        {
            var cont = project.VAirflowContainer;

            var appNodes = new List<VAirflowNode>();
            var airFlowingItems = new AirFlowingCollection();
            foreach (var node in cont.Nodes)
            {
                // Fans get no item; they are only used as starting points and as contributors in
                // the sums.
                if (node.IsApp)
                {
                    //ファンは最後に計算する
                    appNodes.Add(node);
                }
                else
                {
                    // ガラリは代表で更新する
                    var isNodeAirVolumeUpdatable = IsNodeAirVolumeUpdatable(project, node);
                    // In-side neighbours are nodes whose 出口 junction has a line ending on one of
                    // this node's 入口 junctions. Two or more of them make an updatable node a
                    // downstream-sum item.
                    var inNodes = cont.GetConnectedNodes(node, VAirflowJunction.GateTypes.入口);
                    if (inNodes.Count() >= 2 && isNodeAirVolumeUpdatable)
                    {
                        //入口に2つ以上のノードが接続している場合、全ての下流ノードの風量の合計
                        //合計は給気側からくるので、給気のファン経由で出口方向に流す
                        var item = new AirFlowingItem(node, AirFlowingTypes.下流合計);
                        item.IsNodeAirVolumeUpdatable = isNodeAirVolumeUpdatable;
                        airFlowingItems.Add(item);
                    }
                    else
                    {
                        // The out-side check runs only when the in-side check did not already make
                        // this node a sum item, so a node is never both kinds.
                        var outNodes = cont.GetConnectedNodes(node, VAirflowJunction.GateTypes.出口);
                        if (outNodes.Count() >= 2 && isNodeAirVolumeUpdatable)
                        {
                            //出口に2つ以上のノードが接続している場合、全ての上流ノードの風量の合計
                            //合計は排気側からくるので、排気のファン経由で入口方向に流す
                            var item = new AirFlowingItem(node, AirFlowingTypes.上流合計);
                            item.IsNodeAirVolumeUpdatable = isNodeAirVolumeUpdatable;
                            airFlowingItems.Add(item);
                        }
                        else
                        {
                            var item = new AirFlowingItem(node, AirFlowingTypes.None);
                            item.IsNodeAirVolumeUpdatable = isNodeAirVolumeUpdatable;
                            airFlowingItems.Add(item);
                        }
                    }
                }
            }

            //風量が入力されたファンを起点にして、流れ方向のノードの上下流合計から値を設定
            for (int i = 0; i < 2; i++)
            {
                //1回目だけ給気側、2回目は排気側から上下流合計を求める
                var gateType = (i == 0 ? VAirflowJunction.GateTypes.出口 : VAirflowJunction.GateTypes.入口);
                // Each fan starts its own walk with a fresh exclude set, so fans do not block one
                // another's paths. A fan with no volume for this gate is skipped.
                foreach (var node in appNodes)
                {
                    var appAirVolume = node.GetFanGateAirVolume(project, gateType);
                    if (appAirVolume != null)
                    {
                        var excludeNodes = new HashSet<VAirflowNode>();
                        // The walk marks reached items as set, and phase two skips items that are
                        // already set.
                        SetConnectedNodeAirVolume(project, node, gateType, airFlowingItems, appAirVolume.Value, excludeNodes);
                    }
                }
            }

            //風量の合計が確定した室のファンへ風量を確定する
            //風量の合計による代表風量を流れの方向に構成する
            //1回目だけ給気側、2回目は排気側から上下流合計を求める
            for (int i = 0; i < 2; i++)
            {
                // The first pass takes 下流合計 items, sums their 入口-side neighbours and pushes the
                // total out through 出口. The second pass takes 上流合計 items, sums their 出口-side
                // neighbours and pushes through 入口.
                var airFlowingTypes = (i == 0 ? AirFlowingTypes.下流合計 : AirFlowingTypes.上流合計);
                var gateType = (i == 0 ? VAirflowJunction.GateTypes.入口 : VAirflowJunction.GateTypes.出口);
                var nextGateType = (i == 0 ? VAirflowJunction.GateTypes.出口 : VAirflowJunction.GateTypes.入口);
                foreach (var item in airFlowingItems)
                {
                    // Items already reached in phase one or earlier in this loop are skipped, so
                    // each item gets a value at most once.
                    if (item.AirFlowingType == airFlowingTypes && !item.IsAppAirVolumeSet)
                    {
                        decimal? airVolume = null;
                        var sumNodes = cont.GetConnectedNodes(item.Node, gateType);
                        foreach (var node in sumNodes)
                        {
                            decimal? nodeAirVolume = null;
                            if (node.IsApp)
                            {
                                // 出口方向に接続しているファンと入口方向に接続しているファンは同じものを想定
                                nodeAirVolume = node.GetFanGateAirVolume(project, nextGateType);
                            }
                            else
                            {
                                // A non-fan neighbour contributes only if its item already holds a
                                // value. Items come in node order, so a sum that depends on a
                                // later sum item sees nothing from it.
                                var itemSum = airFlowingItems.TryItem(node);
                                if (itemSum != null)
                                {
                                    nodeAirVolume = itemSum.AppAirVolume;
                                }
                            }

                            // airVolume stays null until some neighbour gives a value. For
                            // example, fans with 100 and 50 feeding a garari give 0 + 100 + 50 =
                            // 150, while no values at all leave the item unset for phase three.
                            if (nodeAirVolume != null)
                            {
                                if (airVolume == null)
                                {
                                    airVolume = 0;
                                }
                                airVolume = airVolume + nodeAirVolume;
                            }
                        }

                        if (airVolume != null)
                        {
                            var garari = item.Node.GetGarari(project.VContainer);
                            if (garari != null)
                            {
                                // AirVolumeByFlowing is always stored. The garari's own AirVolume
                                // and the node's display values change only when the garari is not
                                // user-entered.
                                garari.AirVolumeByFlowing = airVolume.Value;
                                if (item.IsNodeAirVolumeUpdatable)
                                {
                                    garari.AirVolume = airVolume.Value;
                                    item.Node.AirVolume = airVolume.Value;
                                    item.Node.AirVolumeDrawing = airVolume.Value.ToString();
                                }
                            }
                            item.AppAirVolume = airVolume.Value;
                            item.IsAppAirVolumeSet = true;
                            var excludeNodes = new HashSet<VAirflowNode>();
                            // The total then flows on from the sum node in the outgoing direction
                            // of this pass, using a fresh exclude set.
                            SetConnectedNodeAirVolume(project, item.Node, nextGateType, airFlowingItems, airVolume.Value, excludeNodes);
                        }
                    }
                }
            }

            // Items never reached by any fan or sum lose their flowing volume, and for non-input
            // gararis their displayed volume too, so values from an earlier calculation do not
            // remain.
            foreach (var item in airFlowingItems)
            {
                if (!item.IsAppAirVolumeSet)
                {
                    var garari = item.Node.GetGarari(project.VContainer);
                    if (garari != null)
                    {
                        garari.AirVolumeByFlowing = null;
                        if (item.IsNodeAirVolumeUpdatable)
                        {
                            garari.AirVolume = null;
                            item.Node.AirVolume = null;
                            item.Node.AirVolumeDrawing = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a garari node whose garari exists and whose volume was not entered by hand may have
        /// its volume overwritten. Rooms, fans and all other nodes return false. A user-entered
        /// garari still gets AirVolumeByFlowing, but keeps its AirVolume.
        /// </summary>
        private static bool IsNodeAirVolumeUpdatable(Project project, VAirflowNode node)
        {
            if (node.IsRoom)
            {
                return false;
            }

            if (node.IsApp)
            {
                return false;
            }

            if (node.IsGarari)
            {
                var garari = node.GetGarari(project.VContainer);
                return garari != null && garari.IsAirVolumeInput == false;
            }

            return false;
        }

        /// <summary>
        /// None marks a node that takes whatever single volume reaches it. 下流合計 and 上流合計 mark nodes
        /// whose value is the sum of their neighbours on the inlet or outlet side, worked out in
        /// phase two.
        /// </summary>
        private enum AirFlowingTypes
        {
            /// <summary> なし </summary>
            None = 0,

            /// <summary> 下流合計 </summary>
            下流合計 = 1,

            /// <summary> 上流合計 </summary>
            上流合計 = 2,
        }

        /// <summary>
        /// currentNodeに接続している次のNodeのガラリの風量を更新する
        /// </summary>
        private static void SetConnectedNodeAirVolume(Project project, VAirflowNode currentNode, VAirflowJunction.GateTypes gateType, AirFlowingCollection airFlowingItems, decimal airVolume, HashSet<VAirflowNode> excludeNodes)
        {
            // excludeNodes ends the walk at cycles, since a node already visited in this walk is
            // not entered again.
            if (excludeNodes.Contains(currentNode))
            {
                return;
            }
            excludeNodes.Add(currentNode);

            // Neighbours are taken in the direction given by gateType: 出口 walks downstream and 入口
            // walks upstream.
            var nodes = project.VAirflowContainer.GetConnectedNodes(currentNode, gateType);
            var nodesCount = nodes.Count();
            if (nodesCount == 0)
            {
                return;
            }
            foreach (var node in nodes)
            {
                //上下流合計が入っている場合は、その値を使用して関知しない
                var itemSum = airFlowingItems.TryItem(node);
                // Sum nodes are left to phase two and are not walked through here.
                if (itemSum != null && (itemSum.AirFlowingType == AirFlowingTypes.下流合計 || itemSum.AirFlowingType == AirFlowingTypes.上流合計))
                {
                    continue;
                }

                // Every neighbour gets the full incoming volume rather than a share. A fan of 100
                // feeding two openings gives 100 to each.
                var nodeAirVolume = airVolume;
                // Fans and nodes without an item are neither updated nor walked through, so a walk
                // ends at the next fan.
                if (!node.IsApp && itemSum != null)
                {
                    //風量が未計算の場合
                    if (!itemSum.IsAppAirVolumeSet)
                    {
                        //流れる風量を保持
                        var garari = node.GetGarari(project.VContainer);
                        if (garari != null)
                        {
                            garari.AirVolumeByFlowing = nodeAirVolume;
                            if (itemSum.IsNodeAirVolumeUpdatable)
                            {
                                garari.AirVolume = nodeAirVolume;
                                node.AirVolume = nodeAirVolume;
                                node.AirVolumeDrawing = nodeAirVolume.ToString();
                            }
                        }
                        itemSum.AppAirVolume = nodeAirVolume;
                        itemSum.IsAppAirVolumeSet = true;
                        // 次の行き先にも接続しているので、続けて設定する
                        if (!node.IsGarari)
                        {
                            if (node.AirVolume.HasValue)
                            {
                                SetConnectedNodeAirVolume(project, node, gateType, airFlowingItems, node.AirVolume.Value, excludeNodes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 使用されていないガラリを削除
        /// </summary>
        private static void RemoveGarari(Project project)
        {
            // Collects the garari Uids referenced by garari nodes on every sheet. The loop below
            // walks Gararis backwards so RemoveAt keeps the remaining indexes valid, and drops
            // every garari not in the set.
            var garariUids = new HashSet<Guid>();
            foreach (var node in project.VAirflowContainer.Nodes)
            {
                if (node.IsGarari)
                {
                    if (node.GarariUid != null)
                    {
                        garariUids.Add(node.GarariUid.Value);
                    }
                }
            }

            for (int idx = project.VContainer.Gararis.Count - 1; idx >= 0; idx--)
            {
                var garari = project.VContainer.Gararis[idx];
                if (garariUids.Contains(garari.Uid) == false)
                {
                    project.VContainer.Gararis.RemoveAt(idx);
                }
            }
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public VAirflowContainer()
            : base()
        {
            // A default StreamingContext lets a newly constructed container go through the same
            // defaulting as a deserialized one.
            this.Initialize(default(StreamingContext));
        }

        /// <summary>
        /// オブジェクトの初期化
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
            // An unset paper size is replaced by the configured value, falling back to A4 if there
            // is no config or it cannot be read. The assignment goes through the recording setter.
            if (this.PaperSizeType == default(ModelConstants.PaperSizeTypes))
            {
                var paperSizeType = ModelConstants.PaperSizeTypes.A4;
                if (AppConfig.Current != null)
                {
                    try
                    {
                        paperSizeType = (ModelConstants.PaperSizeTypes)AppConfig.Current.GetValue("VAirflowPaperSizeType", (int)paperSizeType);
                    }
                    catch { }
                }
                this.PaperSizeType = paperSizeType;
            }
            // Each list is created only if it is still null. After deserialization the loaded
            // lists are kept, and only members absent from the data get empty ones.
            if (this.Sheets == null)
            {
                this.Sheets = new DoRecordUidList<VAirflowSheet>();
            }
            if (this.Nodes == null)
            {
                this.Nodes = new DoRecordUidList<VAirflowNode>();
            }
            if (this.Junctions == null)
            {
                this.Junctions = new DoRecordUidList<VAirflowJunction>();
            }
            if (this.Lines == null)
            {
                this.Lines = new DoRecordUidList<VAirflowLine>();
            }
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so defaults are applied here after
        /// loading.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            this.Initialize(context);
        }

        #region データメンバ

        /// <summary> 印刷用紙サイズ区分 </summary>
        [DataMember]
        public ModelConstants.PaperSizeTypes PaperSizeType
        {
            get
            {
                return this.paperSizeType;
            }
            set
            {
                // The new and current values go to DoRecordServer.SetNewValue along with the same
                // field-setting lambda in both action slots. The field changes through that
                // lambda, not by direct assignment here.
                Action<ModelConstants.PaperSizeTypes> action = (obj) => this.paperSizeType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.PaperSizeTypes>(value, this.paperSizeType, action, action));
            }
        }

        /// <summary> 現在表示しているシートのUid </summary>
        [DataMember]
        public Guid? ActiveSheetUid
        {
            get
            {
                return this.activeSheetUid;
            }
            set
            {
                // Recorded the same way as PaperSizeType. A null value means no sheet is active.
                Action<Guid?> action = (obj) => this.activeSheetUid = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, this.activeSheetUid, action, action));
            }
        }

        /// <summary> シートリスト </summary>
        [DataMember]
        public DoRecordUidList<VAirflowSheet> Sheets { get; private set; }

        /// <summary> ノードリスト </summary>
        [DataMember]
        public DoRecordUidList<VAirflowNode> Nodes { get; private set; }

        /// <summary> 接続点リスト </summary>
        [DataMember]
        public DoRecordUidList<VAirflowJunction> Junctions { get; private set; }

        /// <summary> 接続線リスト </summary>
        [DataMember]
        public DoRecordUidList<VAirflowLine> Lines { get; private set; }

        #endregion

        #region その他のプロパティ

        /// <summary>
        /// 線図データがあるかどうか
        /// </summary>
        public bool IsAirflowData
        {
            get
            {
                // True as soon as any sheet exists, even if that sheet has no nodes.
                return Sheets.Count != 0;
            }
        }

        /// <summary> アクティブシート </summary>
        public VAirflowSheet ActiveSheet
        {
            get
            {
                return this.Sheets.TryItem(this.ActiveSheetUid ?? default(Guid));
            }
        }

        #endregion

        #region 関数

        /// <summary>
        /// 現在のアクティブシートの印刷用紙サイズを取得する
        /// </summary>
        /// <returns></returns>
        public Size GetActiveAllPageSize()
        {
            return GetAllPageSize(this.ActiveSheet);
        }

        /// <summary>
        /// 指定シートの印刷用紙サイズを取得する
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public Size GetAllPageSize(VAirflowSheet sheet)
        {
            // Pages are stacked vertically: the width is one page wide and the height is one
            // page's height times PageCount, so two pages double the height.
            var pageSize = Belnedex.Seacd.Logic.VAirflowDrawing.GetPageSize(this.PaperSizeType);
            var allPageSize = new Size(pageSize.Width, pageSize.Height * sheet.PageCount);
            return allPageSize;
        }

        /// <summary>
        /// 指定部屋のノードを返す
        /// </summary>
        /// <param name="room"></param>
        public VAirflowNode GetRoomNode(Room room)
        {
            // Returns the first room node tied to this room, or null if there is none.
            return this.Nodes.FirstOrDefault(x => x.IsRoom && x.RoomUid == room.Uid);
        }

        /// <summary>
        /// 指定VSystemのノードを返す
        /// </summary>
        /// <param name="system"></param>
        public VAirflowNode GetUnitNode(VSystem system)
        {
            // Filters on NodeType through GetIsApp and returns the first fan node for the system,
            // or null.
            return this.Nodes.FirstOrDefault(x => VAirflowNode.GetIsApp(x.NodeType) && x.SystemUid == system.Uid);
        }

        /// <summary>
        /// 指定した座標の接続点を返す
        /// </summary>
        /// <param name="location">座標</param>
        /// <param name="priorityJunctionUid">始点・終点とする優先接続点</param>
        /// <param name="junctions">接続点のコレクション</param>
        public VAirflowJunction GetJunction(VAirflowPoint location, Guid? priorityJunctionUid, IEnumerable<VAirflowJunction> junctions)
        {
            // Compares each junction's absolute position, its node's location plus its local
            // offset, with the given location. The priority junction wins when it sits there;
            // otherwise the first match in enumeration order is returned.
            var targetJunctions = junctions.Where(x => this.GetJunctionPoint(x) == location);
            if (priorityJunctionUid != null)
            {
                var priorityJunction = targetJunctions.FirstOrDefault(x => x.Uid == priorityJunctionUid.Value);
                if (priorityJunction != null)
                {
                    return priorityJunction;
                }
            }
            return targetJunctions.FirstOrDefault();
        }

        /// <summary>
        /// 指定したノードの接続点を返す
        /// </summary>
        /// <param name="node"></param>
        /// <param name="gateType">入口/出口（None は全て）</param>
        /// <param name="useCache">false なら、キャッシュを使わずに今の接続点から探す（画面で編集中の接続点を見る時）</param>
        public IEnumerable<VAirflowJunction> GetNodeJunctions(VAirflowNode node, VAirflowJunction.GateTypes gateType, bool useCache)
        {
            // With useCache false, Junctions is scanned fresh and the result is frozen by ToList,
            // so edits not yet in the caches are seen.
            if (useCache)
            {
                return GetNodeJunctions(node, gateType);
            }
            if (node == null)
            {
                return new List<VAirflowJunction>();
            }
            return this.Junctions.Where(item => item.NodeUid == node.Uid && (gateType == VAirflowJunction.GateTypes.None || item.GateType == gateType)).ToList();
        }

        /// <summary>
        /// 指定したノードの接続点を返す
        /// </summary>
        /// <param name="node"></param>
        public IEnumerable<VAirflowJunction> GetNodeJunctions(VAirflowNode node, VAirflowJunction.GateTypes gateType = VAirflowJunction.GateTypes.None)
        {
            // The cache covers every sheet's junctions at build time. Junctions added later
            // through CreateJunction are missing until ClearCache, but gate types are filtered at
            // query time, so changes to them are seen.
            if (nodeJunctionsCache == null)
            {
                var cache = new Dictionary<Guid, List<VAirflowJunction>>();
                foreach (var junction in this.Junctions)
                {
                    if (cache.ContainsKey(junction.NodeUid))
                    {
                        cache[junction.NodeUid].Add(junction);
                    }
                    else
                    {
                        cache.Add(junction.NodeUid, new List<VAirflowJunction>() { junction });
                    }
                }
                nodeJunctionsCache = cache;
            }

            List<VAirflowJunction> junctions = null;
            if (node != null)
            {
                this.nodeJunctionsCache.TryGetValue(node.Uid, out junctions);
            }

            IEnumerable<VAirflowJunction> rtnJunctions = null;
            // A null node, or a node with no cached junctions, gets an empty list.
            if (junctions == null)
            {
                rtnJunctions = new List<VAirflowJunction>();
            }
            else
            {
                rtnJunctions = junctions.Where(item => gateType == VAirflowJunction.GateTypes.None || item.GateType == gateType);
            }
            return rtnJunctions;
        }

        /// <summary>
        /// 接続点の座標を返す
        /// </summary>
        /// <param name="junction"></param>
        public VAirflowPoint GetJunctionPoint(VAirflowJunction junction)
        {
            // Absolute position is the node location plus the local offset. A node at (58,18) with
            // a junction at local (36,4) gives (94,22).
            var node = this.Nodes.TryItem(junction.NodeUid);
            var point = node.Location;
            point.X += junction.NodeLocalLocation.X;
            point.Y += junction.NodeLocalLocation.Y;
            return point;
        }

        /// <summary>
        /// 繋がっているノードを返す
        /// </summary>
        private IEnumerable<VAirflowNode> GetConnectedNodes(VAirflowNode node, VAirflowJunction.GateTypes gateType)
        {
            // The HashSet drops duplicates when two lines reach the same node, and the node itself
            // is never returned.
            HashSet<VAirflowNode> rtnNodes = new HashSet<VAirflowNode>();
            // GetConnectedJunctions()で繋がっているJunctionを取得するのは、入口　→　出口　は不可のため、そのための処理
            var nextGateType = VAirflowJunction.GateTypes.None;
            // A line joins a 出口 junction to a 入口 junction, so looking out from 出口 means matching
            // 入口 junctions on the far side, and the other way round. With None, the 入口/出口 switch
            // in GetConnectedJunctions yields nothing, so the result is empty.
            if (gateType == VAirflowJunction.GateTypes.入口)
            {
                nextGateType = VAirflowJunction.GateTypes.出口;
            }
            else if (gateType == VAirflowJunction.GateTypes.出口)
            {
                nextGateType = VAirflowJunction.GateTypes.入口;
            }

            var junctions = GetNodeJunctions(node).Where(item => item.GateType == gateType);
            foreach (var junction in junctions)
            {
                // 次の接続点を取得 ※次のノードも同じ向きで接続しているので、向かい合せのものだけ取得
                var connectedJunctions = this.GetConnectedJunctions(junction);
                foreach (var connectedJunction in connectedJunctions)
                {
                    if (connectedJunction.GateType == nextGateType)
                    {
                        // 次のノードを取得
                        var connectedNode = this.Nodes.TryItem(connectedJunction.NodeUid);
                        if (connectedNode != null && connectedNode != node)
                        {
                            rtnNodes.Add(connectedNode);
                        }
                    }
                }
            }

            return rtnNodes;
        }

        /// <summary>
        /// 指定した接続点に接続している接続点を返す
        /// </summary>
        public IReadOnlyList<VAirflowJunction> GetConnectedJunctions(VAirflowJunction junction)
        {
            // For a 入口 junction the start junctions of its lines are returned, and for a 出口
            // junction the end junctions. Junctions with any other gate type get an empty list.
            List<VAirflowJunction> junctions = new List<VAirflowJunction>();

            // 指定した接続点に接続している接続線を取得
            var lines = this.GetConnectedLines(junction);
            if (lines != null)
            {
                foreach(var line in lines)
                {
                    switch (junction.GateType)
                    {
                        case VAirflowJunction.GateTypes.入口:
                            {
                                // 指定した接続点に線の終点で接続している場合は、始点の接続点を取得
                                var startJunction = this.Junctions.TryItem(line.StartJunctionUid ?? default(Guid));
                                if (startJunction != null && startJunction != junction && !junctions.Contains(junction))
                                {
                                    junctions.Add(startJunction);
                                }
                            }
                            break;
                        case VAirflowJunction.GateTypes.出口:
                            {
                                // 指定した接続点に線の始点で接続している場合は、終点の接続点を取得
                                var endJunction = this.Junctions.TryItem(line.EndJunctionUid ?? default(Guid));
                                if (endJunction != null && endJunction != junction && !junctions.Contains(junction))
                                {
                                    junctions.Add(endJunction);
                                }
                            }
                            break;
                    }
                }
            }
            return junctions;
        }

        /// <summary>
        /// 指定した接続点に接続している接続線を返す
        /// </summary>
        public IReadOnlyList<VAirflowLine> GetConnectedLines(VAirflowJunction junction)
        {
            // A null junction gets a fresh empty list. Otherwise lines come from the cache, which
            // lists a line under both of its end junctions and leaves out ends that do not resolve
            // to an existing junction.
            if (junction == null)
            {
                return new List<VAirflowLine>();
            }
            if (junctionLinesCache == null)
            {
                var cache = new Dictionary<Guid, List<VAirflowLine>>();
                foreach (var line in this.Lines)
                {
                    var startJunction = this.Junctions.TryItem(line.StartJunctionUid ?? default(Guid));
                    var endJunction = this.Junctions.TryItem(line.EndJunctionUid ?? default(Guid));
                    if (startJunction != null)
                    {
                        if (cache.ContainsKey(startJunction.Uid))
                        {
                            cache[startJunction.Uid].Add(line);
                        }
                        else
                        {
                            cache.Add(startJunction.Uid, new List<VAirflowLine>() { line });
                        }
                    }
                    if (endJunction != null)
                    {
                        if (cache.ContainsKey(endJunction.Uid))
                        {
                            cache[endJunction.Uid].Add(line);
                        }
                        else
                        {
                            cache.Add(endJunction.Uid, new List<VAirflowLine>() { line });
                        }
                    }
                }
                junctionLinesCache = cache;
            }
            if (!junctionLinesCache.ContainsKey(junction.Uid))
            {
                return new List<VAirflowLine>();
            }
            return junctionLinesCache[junction.Uid];
        }

        /// <summary>
        /// 接続線の作成
        /// </summary>
        public VAirflowLine CreateLine(Guid sheetUid, IList<VAirflowPoint> vertexes, bool isClone = false)
        {
            // No line is created for an empty vertex list or once a sheet already holds 2000
            // lines; null is returned in both cases.
            if (!vertexes.Any())
            {
                return null;
            }
            var lineCount = this.Lines.Count(x => x.SheetUid == sheetUid);
            if (lineCount >= 2000)
            {
                return null;
            }
            // Only this sheet's junctions are considered, and the start is whichever junction sits
            // at the first vertex.
            var targetJunctions = this.Junctions.Where(item => item.SheetUid == sheetUid);
            var startJunction = this.GetJunction(vertexes.First(), null, targetJunctions);
            if (!isClone)
            {
                // A single point or a closed path becomes a two-point stub 20 long pointing away
                // from the node edge. It points right by default, left on the left edge, up on the
                // top edge and down on the bottom edge. The caller's own list is cleared and
                // refilled.
                if (vertexes.Count() == 1 || vertexes.First() == vertexes.Last())
                {
                    var offsetPoint = vertexes.First();
                    vertexes.Clear();
                    vertexes.Add(offsetPoint);
                    var offsetWidth = 20;
                    var offsetHeight = 0;
                    if (startJunction != null)
                    {
                        var startNodeLocalLocation = startJunction.NodeLocalLocation;
                        var startNode = this.Nodes.TryItem(startJunction.NodeUid);
                        if (startNode != null)
                        {
                            // X is checked first, so a junction at local (0,0) counts as the left
                            // edge. Starting at (58,22) on the left edge, the stub goes to
                            // (38,22).
                            if (startNodeLocalLocation.X == 0)
                            {
                                // 左辺
                                offsetWidth = -20;
                            }
                            else if (startNodeLocalLocation.Y == 0)
                            {
                                // 上辺
                                offsetWidth = 0;
                                offsetHeight = -20;
                            }
                            else if (startNodeLocalLocation.Y == startNode.Height)
                            {
                                // 下辺
                                offsetWidth = 0;
                                offsetHeight = 20;
                            }
                        }
                    }
                    var offsetPoint2 = offsetPoint.ToOffset(offsetWidth, offsetHeight);
                    vertexes.Add(offsetPoint2);
                }
            }

            var line = new VAirflowLine();
            line.SheetUid = sheetUid;
            line.Vertexes = vertexes;
            // Clones keep their vertices as given and get no junction Uids; only new lines are
            // bound to the junctions at their first and last vertices, and an end with no junction
            // there stays null.
            if (!isClone)
            {
                line.StartJunctionUid = startJunction?.Uid;
                VAirflowJunction endJunction;
                if (vertexes.Count() == 1 || vertexes.First() == vertexes.Last())
                {
                    endJunction = targetJunctions.FirstOrDefault(x => this.GetJunctionPoint(x) == vertexes.Last() && x.GateType == VAirflowJunction.GateTypes.入口);
                }
                else
                {
                    endJunction = this.GetJunction(vertexes.Last(), null, targetJunctions);
                }
                line.EndJunctionUid = endJunction?.Uid;
            }
            this.Lines.Add(line);
            return line;
        }

        /// <summary>
        /// ノード作成
        /// </summary>
        public VAirflowNode CreateNode(Guid sheetUid, VAirflowNode.NodeTypes nodeType, VAirflowPoint location, Guid? roomUid = default, Guid? systemUid = default)
        {
            // None is rejected. Each non-room type is capped at 2000 nodes per sheet, and rooms
            // have no cap.
            if (nodeType == VAirflowNode.NodeTypes.None)
            {
                return null;
            }

            if (nodeType != VAirflowNode.NodeTypes.室)
            {
                var graNodeCount = this.Nodes.Count(x => x.SheetUid == sheetUid && x.NodeType == nodeType);
                if (graNodeCount >= 2000)
                {
                    return null;
                }
            }

            var node = new VAirflowNode() { SheetUid = sheetUid, NodeType = nodeType, Location = location };
            // roomUid is kept only for rooms and systemUid only for fan types; 換気口 nodes get
            // neither.
            if (nodeType == VAirflowNode.NodeTypes.室)
            {
                node.RoomUid = roomUid;
            }
            else if (nodeType != VAirflowNode.NodeTypes.換気口)
            {
                if (systemUid != null)
                {
                    node.SystemUid = systemUid;
                }
            }
            this.Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// ノードの各幅から接続点を作成
        /// </summary>
        public static List<VAirflowJunction> CreateJunctions(VAirflowContainer container, VAirflowNode node)
        {
            // Uses the same pattern as the default layout with a spacing of 6. A room gets 10 top
            // and bottom junctions plus 6 side ones (16 in all), and any other node 6 plus 6 (12),
            // all with gate None.
            var junctions = new List<VAirflowJunction>();
            int nodeIntervalX = 6;
            var maxIdx = node.NodeType == VAirflowNode.NodeTypes.室 ? 5 : 3;
            var locationCenterX = ((node.Width % (maxIdx + 1)) == 0) ? 0 : nodeIntervalX / 2;
            //上下
            for (int idx = 1; idx <= maxIdx; idx++)
            {
                var locationX1 = (idx * nodeIntervalX) - locationCenterX;
                var nodeLocalLocation1 = new VAirflowPoint(locationX1, 0);
                junctions.Add(container.CreateJunction(node, nodeLocalLocation1, VAirflowJunction.GateTypes.None));
                var nodeLocalLocation2 = new VAirflowPoint(locationX1, node.Height);
                junctions.Add(container.CreateJunction(node, nodeLocalLocation2, VAirflowJunction.GateTypes.None));
            }
            //左右
            for (int idx = 1; idx <= 3; idx++)
            {
                var locationY1 = idx * 2;
                var nodeLocalLocation1 = new VAirflowPoint(0, locationY1);
                junctions.Add(container.CreateJunction(node, nodeLocalLocation1, VAirflowJunction.GateTypes.None));
                var nodeLocalLocation2 = new VAirflowPoint(node.Width, locationY1);
                junctions.Add(container.CreateJunction(node, nodeLocalLocation2, VAirflowJunction.GateTypes.None));
            }
            return junctions;
        }

        /// <summary>
        /// 接続点の作成
        /// </summary>
        public VAirflowJunction CreateJunction(VAirflowNode node, VAirflowPoint nodeLocalLocation, VAirflowJunction.GateTypes gateType = VAirflowJunction.GateTypes.None)
        {
            // The junction is added to Junctions only. The node cache keeps its old contents until
            // ClearCache.
            var junction = new VAirflowJunction() { SheetUid = node.SheetUid, NodeUid = node.Uid, GateType = gateType, NodeLocalLocation = nodeLocalLocation };
            this.Junctions.Add(junction);
            return junction;
        }

        /// <summary>
        /// 接続点の複製
        /// </summary>
        public VAirflowJunction CloneJunction(VAirflowNode node, VAirflowJunction sourceJunction)
        {
            // Creates a new junction on the target node at the source's local position and with
            // the source's gate type.
            return this.CreateJunction(node, sourceJunction.NodeLocalLocation, sourceJunction.GateType);
        }

        /// <summary>
        /// 繋がっているノードを返す
        /// </summary>
        public IEnumerable<VAirflowNode> GetLinkNodes(VAirflowNode node, VAirflowJunction.GateTypes gateType = VAirflowJunction.GateTypes.None, VAirflowNode.NodeTypes turnNodeType = VAirflowNode.NodeTypes.None)
        {
            // Collects every node reachable by walking repeatedly in one direction. With None it
            // walks inlets and then outlets with one shared exclude set, so a node found upstream
            // is not listed again downstream.
            HashSet<VAirflowNode> excludeNodes = new HashSet<VAirflowNode>();
            List<VAirflowNode> nodes = null;
            if (gateType == VAirflowJunction.GateTypes.None)
            {
                nodes = GetLinkNodesSub(node, excludeNodes, VAirflowJunction.GateTypes.入口, turnNodeType);
                nodes.AddRange(GetLinkNodesSub(node, excludeNodes, VAirflowJunction.GateTypes.出口, turnNodeType));
            }
            else
            {
                nodes = GetLinkNodesSub(node, excludeNodes, gateType, turnNodeType);
            }
            return nodes;
        }

        private List<VAirflowNode> GetLinkNodesSub(VAirflowNode node, HashSet<VAirflowNode> excludeNodes, VAirflowJunction.GateTypes gateType, VAirflowNode.NodeTypes turnNodeType)
        {
            List<VAirflowNode> rtnNodes = new List<VAirflowNode>();
            // The node is marked before its neighbours are visited, which keeps the depth-first
            // walk from running forever on cycles.
            excludeNodes.Add(node);

            var connectedNodes = GetConnectedNodes(node, gateType);
            foreach (var connectedNode in connectedNodes)
            {
                if (connectedNode != null && !excludeNodes.Contains(connectedNode))
                {
                    rtnNodes.Add(connectedNode);
                    // 向きを変えてみる
                    if (turnNodeType == VAirflowNode.NodeTypes.None || connectedNode.NodeType != turnNodeType)
                    {
                        rtnNodes.AddRange(GetLinkNodesSub(connectedNode, excludeNodes, gateType, turnNodeType));
                    }
                }
            }
            return rtnNodes;
        }

        /// <summary>
        /// GateTypeを更新する
        /// </summary>
        public static void UpdateJunctionGateType(VAirflowContainer container, HashSet<Guid> junctionUids)
        {
            // Gate types are worked out again from every line on every sheet. Start ends only give
            // 出口, end ends only give 入口, and both or neither give None. Uids with no matching
            // junction are ignored.
            foreach (var junctionUid in junctionUids)
            {
                var junction = container.Junctions.FirstOrDefault(item => item.Uid == junctionUid);
                if (junction != null)
                {
                    // 始点か終点に接続しているか調べる
                    var hasStart = container.Lines.Any(item => item.StartJunctionUid == junction.Uid);
                    var hasEnd = container.Lines.Any(item => item.EndJunctionUid == junction.Uid);

                    if (hasStart && !hasEnd)
                    {
                        junction.GateType = VAirflowJunction.GateTypes.出口;
                    }
                    else if (!hasStart && hasEnd)
                    {
                        junction.GateType = VAirflowJunction.GateTypes.入口;
                    }
                    else
                    {
                        junction.GateType = VAirflowJunction.GateTypes.None;
                    }
                }
            }
        }

        /// <summary>
        /// キャッシュをクリアする
        /// </summary>
        public void ClearCache()
        {
            // Both caches are rebuilt from the current lists on the next query that needs them.
            this.nodeJunctionsCache = null;
            this.junctionLinesCache = null;
        }

        #endregion

        /// <summary>
        /// 経路別換気量別の情報クラス
        /// </summary>
        private class AirFlowingCollection : KeyedCollection<VAirflowNode, AirFlowingItem>
        {
            /// <summary>
            /// Items are keyed by their node, so the collection holds one item per node and adding
            /// a second item for the same node throws.
            /// </summary>
            protected override VAirflowNode GetKeyForItem(AirFlowingItem item)
            {
                return item.Node;
            }

            /// <summary>
            /// Returns null for a node without an item instead of letting the indexer throw.
            /// </summary>
            public AirFlowingItem TryItem(VAirflowNode node)
            {
                if (!this.Contains(node))
                {
                    return null;
                }
                return this[node];
            }
        }

        /// <summary>
        /// 経路別換気量別の情報クラス
        /// </summary>
        private class AirFlowingItem
        {
            /// <summary>
            /// The node and type are fixed at construction. The remaining flags are filled in by
            /// CalculateNodeAirFlowing and SetConnectedNodeAirVolume.
            /// </summary>
            public AirFlowingItem(VAirflowNode node, AirFlowingTypes airFlowingType)
            {
                this.Node = node;
                this.AirFlowingType = airFlowingType;
            }

            /// <summary> ノード </summary>
            public VAirflowNode Node { get; }

            /// <summary> 上下流合計かどうか </summary>
            public AirFlowingTypes AirFlowingType { get; }

            /// <summary> ノードの風量を更新できるかどうか </summary>
            public bool IsNodeAirVolumeUpdatable { get; set; } = false;

            /// <summary> 上下流合計による算定値 </summary>
            public decimal? AppAirVolume { get; set; }

            /// <summary> 上下流合計による算定をしたかどうか </summary>
            public bool IsAppAirVolumeSet { get; set; } = false;
        }
    }
}
