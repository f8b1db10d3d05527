/*
 * Copies selected airflow nodes and lines into serializable clipboard records, then recreates them
 * as new entities at a paste point. Create walks the selection once. It turns nodes (with their
 * junctions and optional Garari data) and lines (with their vertices and end junction uids) into
 * records, and tracks the smallest X and Y seen as the group's anchor. Paste runs in two passes.
 * Nodes go first and fill a map from copied junction uids to the uids of the new nodes' junctions;
 * lines then use that map to reattach their ends. Every copied position is shifted by the same
 * offset, so the anchor lands on the paste point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd
{
    public class ClipboardVAirflow
    {
        #region VAirflowクリップボード作成

        /// <summary>
        /// Returns null when project is null, when the collection is null or empty, or when none of
        /// its entities is a node or a line; size is stored unchanged for the caller.
        /// </summary>
        public static ClipboardVAirflowInfo Create(Project project, ICollection<IEntityUid> targetEntities, Size size)
        {
            ClipboardVAirflowInfo clipboardInfo = null;
            if (project != null && targetEntities != null && targetEntities.Any())
            {
                List<Guid> junctionUids = new List<Guid>();
                List<ClipboardVAirflowNode> newNodes = new List<ClipboardVAirflowNode>();
                List<ClipboardVAirflowLine> newLines = new List<ClipboardVAirflowLine>();
                // Starting at int.MaxValue lets the first point replace both coordinates; the
                // value ends as the per-axis minimum over all node locations and line vertices.
                Point totalLocation = new Point(int.MaxValue, int.MaxValue);
                foreach (IEntityUid entity in targetEntities)
                {
                    // Entities that are neither nodes nor lines are skipped silently.
                    if ((entity as VAirflowNode) is VAirflowNode node)
                    {
                        newNodes.Add(CreateNodeInfo(project, node, junctionUids, ref totalLocation));
                    }
                    else if ((entity as VAirflowLine) is VAirflowLine line)
                    {
                        newLines.Add(CreateLineInfo(line, ref totalLocation));
                    }
                }
                // This must run after the whole loop, because a line may come before its nodes in
                // the collection; it keeps only line ends whose junctions belong to copied nodes.
                ResetLocationUid(junctionUids, newLines);
                if (newNodes.Any() || newLines.Any())
                {
                    clipboardInfo = new ClipboardVAirflowInfo
                    {
                        Location = totalLocation,
                        Size = size,
                        Nodes = newNodes.ToArray(),
                        Lines = newLines.ToArray()
                    };
                }
            }
            return clipboardInfo;
        }

        /// <summary>
        /// Each junction uid is also appended to the shared junctionUids list, which
        /// ResetLocationUid later checks. Only the node's Location enters the anchor; junction
        /// positions are stored relative to the node.
        /// </summary>
        private static ClipboardVAirflowNode CreateNodeInfo(Project project, VAirflowNode node, List<Guid> junctionUids, ref Point totalLocation)
        {
            List<object> newJunctions = new List<object>();
            IEnumerable<VAirflowJunction> nodeJs = project.VAirflowContainer.GetNodeJunctions(node, VAirflowJunction.GateTypes.None);
            foreach (var nodeJ in nodeJs)
            {
                // The node-local position is what PasteNode matches against the junctions it
                // creates on the new node.
                newJunctions.Add(new ClipboardVAirflowJunction
                {
                    Uid = nodeJ.Uid,
                    NodeLocalLocationX = nodeJ.NodeLocalLocation.X,
                    NodeLocalLocationY = nodeJ.NodeLocalLocation.Y
                });
                junctionUids.Add(nodeJ.Uid);
            }
            var newNode = new ClipboardVAirflowNode
            {
                Location = node.Location.ToDrawingPoint(),
                NodeType = (int)node.NodeType,
                RoomUid = node.RoomUid,
                SystemUid = node.SystemUid,
                Junctions = newJunctions.ToArray()
            };
            // Garari fields stay null when the node is not flagged or the lookup finds nothing;
            // PasteNode then falls back to GarariTypes.None.
            if (node.IsGarari)
            {
                Garari garari = node.GetGarari(project.VContainer);
                if (garari != null)
                {
                    newNode.GarariAppNumber = garari.AppNumber;
                    newNode.GarariType = (int)garari.GarariType;
                }
            }
            SetTotalLocation(newNode.Location, ref totalLocation);
            return newNode;
        }

        private static ClipboardVAirflowLine CreateLineInfo(VAirflowLine line, ref Point totalLocation)
        {
            List<Point> vertexes = new List<Point>();
            foreach (VAirflowPoint vertex in line.Vertexes)
            {
                Point newVertex = vertex.ToDrawingPoint();
                vertexes.Add(newVertex);
                SetTotalLocation(newVertex, ref totalLocation);
            }
            var newLine = new ClipboardVAirflowLine
            {
                Vertexes = vertexes.ToArray(),
                StartJunctionUid = line.StartJunctionUid,
                EndJunctionUid = line.EndJunctionUid,
            };
            return newLine;
        }

        /// <summary>
        /// X and Y are minimised independently, so the anchor need not be an actual point: (10,50)
        /// and (30,20) give (10,20).
        /// </summary>
        private static void SetTotalLocation(Point location, ref Point totalLocation)
        {
            if (totalLocation.X > location.X)
            {
                totalLocation.X = location.X;
            }
            if (totalLocation.Y > location.Y)
            {
                totalLocation.Y = location.Y;
            }
        }

        private static void ResetLocationUid(List<Guid> junctionUids, List<ClipboardVAirflowLine> newLines)
        {
            foreach (var newLine in newLines)
            {
                // A line end pointing at a junction of a node outside the copied set is cleared,
                // so the record keeps no connection to entities that will not be pasted.
                if (newLine.StartJunctionUid != null && !junctionUids.Contains(newLine.StartJunctionUid.Value))
                {
                    newLine.StartJunctionUid = null;
                }
                if (newLine.EndJunctionUid != null && !junctionUids.Contains(newLine.EndJunctionUid.Value))
                {
                    newLine.EndJunctionUid = null;
                }
            }
        }

        #endregion

        #region VAirflowクリップボード貼り付け

        /// <summary>
        /// Returns the created entities, nodes before lines, leaving out any node PasteNode skipped
        /// and any line CreateLine failed to make; the list is empty when project or clipboardInfo
        /// is null.
        /// </summary>
        public static List<object> Paste(Project project, Guid sheetUid, ClipboardVAirflowInfo clipboardInfo, Point pasteLocation)
        {
            List<object> newEntities = new List<object>();
            if (project != null && clipboardInfo != null)
            {
                // Maps each copied junction uid to the uid of the matching junction on the new
                // node. PasteNode fills it, so every node must be pasted before any line reads it.
                Dictionary<Guid, Guid> jUids = new Dictionary<Guid, Guid>();
                Point offset = CalcOffset(clipboardInfo, pasteLocation);
                foreach (ClipboardVAirflowNode clipNode in clipboardInfo.Nodes)
                {
                    object newEntity = PasteNode(project, sheetUid, clipNode, offset, ref jUids);
                    if (newEntity != null)
                    {
                        newEntities.Add(newEntity);
                    }
                }
                // Collects every junction a new line attaches to, so gate types are updated once,
                // after all lines exist.
                var targetJunctionUids = new HashSet<Guid>();
                foreach (ClipboardVAirflowLine clipLine in clipboardInfo.Lines)
                {
                    object newEntity = PasteLine(project, sheetUid, clipLine, offset, jUids);
                    if (newEntity != null)
                    {
                        newEntities.Add(newEntity);
                        // PasteLine hands back the object created by CreateLine, so this cast
                        // recovers the line to read its remapped ends.
                        var newLine = newEntity as VAirflowLine;
                        if (newLine.StartJunctionUid != null)
                        {
                            targetJunctionUids.Add(newLine.StartJunctionUid.Value);
                        }
                        if (newLine.EndJunctionUid != null)
                        {
                            targetJunctionUids.Add(newLine.EndJunctionUid.Value);
                        }
                    }
                }
                VAirflowContainer.UpdateJunctionGateType(project.VAirflowContainer, targetJunctionUids);
            }
            return newEntities;
        }

        /// <summary>
        /// Returns null without creating anything for a room node whose room uid is missing,
        /// unknown or already has a node. The same happens for an app node whose system uid is
        /// missing, empty, unknown or already has a unit node. Pasting such a node into the project
        /// that still holds the original therefore yields no copy.
        /// </summary>
        private static object PasteNode(Project project, Guid sheetUid, ClipboardVAirflowNode sourceNode, Point offset,
            ref Dictionary<Guid, Guid> jUids)
        {
            VAirflowContainer container = project.VAirflowContainer;
            var nodeType = (VAirflowNode.NodeTypes)sourceNode.NodeType;
            Guid? roomUid = null;
            if (nodeType == VAirflowNode.NodeTypes.室)
            {
                roomUid = sourceNode.RoomUid;
                if (roomUid == null)
                {
                    return null;
                }
                var room = project.RoomContainer.Items.TryItem(roomUid.Value);
                if (room == null)
                {
                    return null;
                }
                if (container.GetRoomNode(room) != null)
                {
                    return null;
                }
            }

            Guid? systemUid = null;
            if (VAirflowNode.GetIsApp(nodeType))
            {
                if (sourceNode.SystemUid == null || sourceNode.SystemUid == Guid.Empty)
                {
                    return null;
                }
                var sys = project.VContainer.Systems.TryItem(sourceNode.SystemUid.Value);
                if (sys == null)
                {
                    return null;
                }
                if (container.GetUnitNode(sys) != null)
                {
                    return null;
                }

                systemUid = sourceNode.SystemUid;
            }

            var location = GetVAirflowPoint(sourceNode.Location, offset);
            var newNode = container.CreateNode(sheetUid, nodeType, location, roomUid, systemUid);
            if (newNode != null)
            {
                // The new node's junctions are created first so the copied node-local positions
                // can be matched against them.
                VAirflowContainer.CreateJunctions(container, newNode);
                foreach (ClipboardVAirflowJunction newJunction in sourceNode.Junctions.Cast<ClipboardVAirflowJunction>())
                {
                    var nodeLocalLocation = new VAirflowPoint(newJunction.NodeLocalLocationX, newJunction.NodeLocalLocationY);
                    // A match needs the same sheet, the new node and an equal node-local position;
                    // a copied junction with no match adds no map entry.
                    var junction = container.Junctions.FirstOrDefault(item => item.SheetUid == sheetUid && item.NodeUid == newNode.Uid &&
                        item.NodeLocalLocation == nodeLocalLocation);
                    if (junction != null)
                    {
                        // Indexer assignment overwrites an existing entry instead of throwing if
                        // the same source uid appears twice.
                        jUids[newJunction.Uid] = junction.Uid;
                    }
                }

                // Every 換気口 node gets a new Garari, using the copied type or None and the copied
                // app number, which may be null.
                if (nodeType == VAirflowNode.NodeTypes.換気口)
                {
                    Garari.GarariTypes garariType = Garari.GarariTypes.None;
                    if (sourceNode.GarariType != null)
                    {
                        garariType = (Garari.GarariTypes)sourceNode.GarariType.Value;
                    }
                    newNode.GarariUid = VContainer.CreateGarari(project, sheetUid, garariType, true, sourceNode.GarariAppNumber);
                }
            }

            return newNode;
        }

        /// <summary>
        /// Vertices are shifted by the shared offset. The copied end uids are translated through
        /// jUids by GetJunctionUid, so lines must be pasted after all nodes.
        /// </summary>
        private static object PasteLine(Project project, Guid sheetUid, ClipboardVAirflowLine sourceLine, Point offset, Dictionary<Guid, Guid> jUids)
        {
            List<VAirflowPoint> vertexes = new List<VAirflowPoint>();
            foreach (Point vertex in sourceLine.Vertexes)
            {
                vertexes.Add(GetVAirflowPoint(vertex, offset));
            }
            var line = project.VAirflowContainer.CreateLine(sheetUid, vertexes, true);
            if (line != null)
            {
                line.StartJunctionUid = VAirflowLine.GetJunctionUid(sourceLine.StartJunctionUid, jUids);
                line.EndJunctionUid = VAirflowLine.GetJunctionUid(sourceLine.EndJunctionUid, jUids);
            }
            return line;
        }

        /// <summary>
        /// offset = paste point − anchor: anchor (40,30) pasted at (100,100) gives (60,70), so a
        /// node copied at (50,35) lands at (110,105).
        /// </summary>
        private static Point CalcOffset(ClipboardVAirflowInfo clipboardInfo, Point pasteLocation)
        {
            int offsetX = 0;
            int offsetY = 0;
            offsetX -= clipboardInfo.Location.X;
            offsetY -= clipboardInfo.Location.Y;
            offsetX += pasteLocation.X;
            offsetY += pasteLocation.Y;
            return new Point(offsetX, offsetY);
        }

        /// <summary>
        /// Applies the offset and converts from System.Drawing.Point to the model's VAirflowPoint.
        /// </summary>
        private static VAirflowPoint GetVAirflowPoint(Point location, Point offset)
        {
            var newLocation = new VAirflowPoint(location.X + offset.X, location.Y + offset.Y);
            return newLocation;
        }

        #endregion
    }

    /// <summary>
    /// Clipboard payload; it and every record type it holds are marked Serializable.
    /// </summary>
    [Serializable]
    public class ClipboardVAirflowInfo
    {
        /// <summary>
        /// Anchor: the per-axis minimum of all copied node locations and line vertices, subtracted
        /// in CalcOffset.
        /// </summary>
        public Point Location { get; set; }
        public Size Size { get; set; }
        public ClipboardVAirflowNode[] Nodes { get; set; }
        public ClipboardVAirflowLine[] Lines { get; set; }
    }

    [Serializable]
    public class ClipboardVAirflowNode
    {
        public Point Location { get; set; }
        public int NodeType { get; set; }
        public Guid? RoomUid { get; set; }
        public Guid? SystemUid { get; set; }
        /// <summary>
        /// Holds ClipboardVAirflowJunction instances; PasteNode casts each one, so any other
        /// element type would throw InvalidCastException.
        /// </summary>
        public object[] Junctions { get; set; }

        public string GarariAppNumber { get; set; }
        public int? GarariType { get; set; }
    }

    [Serializable]
    public class ClipboardVAirflowJunction
    {
        /// <summary>
        /// Uid of the source junction; on paste it serves only as a key into the old-to-new
        /// junction map.
        /// </summary>
        public Guid Uid { get; set; }
        public int NodeLocalLocationX { get; set; }
        public int NodeLocalLocationY { get; set; }
    }

    [Serializable]
    public class ClipboardVAirflowLine
    {
        public Point[] Vertexes { get; set; }
        /// <summary>
        /// Null when the end is not attached to a junction of a copied node.
        /// </summary>
        public Guid? StartJunctionUid { get; set; }
        public Guid? EndJunctionUid { get; set; }
    }

}
