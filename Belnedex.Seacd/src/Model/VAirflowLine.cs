/*
 * Models a flow line drawn on a sheet as a polyline of VAirflowPoint vertexes, with optional Uid
 * links from its first and last vertex to junctions, and holds the static geometry that builds,
 * reroutes and hit-tests such lines. Each serialized property setter hands its new value, its old
 * value and an assigning action to DoRecord.DoRecordServer.SetNewValue, and the Vertexes action
 * also refreshes Bounds. Rerouting flows from ReCreateLineVertexes, which resolves a line's end
 * points through the container, into the container-aware CreateLineVertexes. That overload picks a
 * side for each end, from its junction's node edge or from where the other end lies, and then
 * emits bend points for that pair of sides. Linking is separate: ConnectJuction attaches unlinked
 * ends that lie exactly on a junction, and ReplaceJunctionUid remaps existing links through a Uid
 * table.
 */
using Belnedex.CommonEntity;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// Five properties carry [DataMember] and are written out: Uid, SheetUid, StartJunctionUid,
    /// EndJunctionUid and Vertexes. Bounds has no DataMember, so it is not written out; it is only
    /// ever assigned from inside the Vertexes action.
    /// </summary>
    [DataContract]
    public class VAirflowLine : IEntityUid
    {
        /// <summary>
        /// Each new instance gets a fresh random Uid here. A deserialized instance receives its
        /// stored Uid through the Uid setter instead, because DataContractSerializer creates the
        /// object without running constructors or field initializers.
        /// </summary>
        private Guid uid = Guid.NewGuid();
        private Guid sheetUid;
        /// <summary>
        /// The sequence is stored exactly as assigned. GetBounds, StartTop, EndTop and
        /// ReCreateLineVertexes each enumerate it again, so an assigned sequence has to yield the
        /// same points every time it is walked.
        /// </summary>
        private IEnumerable<VAirflowPoint> vertexes;
        /// <summary>
        /// Null means this end is linked to no junction. ConnectJuction only links ends that are
        /// still null here, and GetJunctionUid returns null for a Uid that has no entry in its
        /// table.
        /// </summary>
        private Guid? startJunctionUid;
        private Guid? endJunctionUid;
        /// <summary>
        /// Fixed label returned by ToString, so every line shows the same text whatever its Uid or
        /// vertexes.
        /// </summary>
        private const string LineName = "フロー線";

        /// <summary>
        /// Runs the same Initialize step that OnDeserializing runs, so new and deserialized
        /// instances share one setup path.
        /// </summary>
        public VAirflowLine()
        {
            this.Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// DataContractSerializer builds the object without calling the constructor, so this hook
        /// is how per-instance setup reaches deserialized lines. It runs before any data member is
        /// assigned.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        [DataMember]
        public Guid Uid
        {
            get
            {
                return this.uid;
            }
            set
            {
                // Every data-member setter follows this pattern: the new value, the current field
                // value and the same assigning action, passed twice, go to
                // DoRecord.DoRecordServer.SetNewValue. The field itself is only written by that
                // action, so when it changes depends on SetNewValue invoking it.
                var action = new Action<Guid>((obj) => this.uid = obj);
                DoRecord.DoRecordServer.SetNewValue(new DoRecord.DoRecordValue<Guid>(value, this.uid, action, action));
            }
        }

        [DataMember]
        public Guid SheetUid
        {
            get
            {
                return this.sheetUid;
            }
            set
            {
                // SheetUid scopes ConnectJuction, which only links lines whose SheetUid equals the
                // junction's SheetUid.
                var action = new Action<Guid>((obj) => this.sheetUid = obj);
                DoRecord.DoRecordServer.SetNewValue(new DoRecord.DoRecordValue<Guid>(value, this.sheetUid, action, action));
            }
        }

        [DataMember]
        public Guid? StartJunctionUid
        {
            get
            {
                return this.startJunctionUid;
            }
            set
            {
                // When ReCreateLineVertexes handles this line, a null here makes it keep the first
                // stored vertex as the start and route that end as a free end.
                var action = new Action<Guid?>((obj) => this.startJunctionUid = obj);
                DoRecord.DoRecordServer.SetNewValue(new DoRecord.DoRecordValue<Guid?>(value, this.startJunctionUid, action, action));
            }
        }

        [DataMember]
        public Guid? EndJunctionUid
        {
            get
            {
                return this.endJunctionUid;
            }
            set
            {
                // A null here makes ReCreateLineVertexes keep the last stored vertex as the end
                // and route it as a free end.
                var action = new Action<Guid?>((obj) => this.endJunctionUid = obj);
                DoRecord.DoRecordServer.SetNewValue(new DoRecord.DoRecordValue<Guid?>(value, this.endJunctionUid, action, action));
            }
        }

        [DataMember]
        public IEnumerable<VAirflowPoint> Vertexes
        {
            get
            {
                return this.vertexes;
            }
            set
            {
                var action = new Action<IEnumerable<VAirflowPoint>>((obj) => {
                    this.vertexes = obj;
                    this.Bounds = this.GetBounds(obj);
                });
                // Bounds is derived in the action from the vertexes it stores, so it matches them
                // after a set, an undo and a redo.
                DoRecord.DoRecordServer.SetNewValue(
                    new DoRecord.DoRecordValue<IEnumerable<VAirflowPoint>>(value, this.vertexes, action, action));
            }
        }

        /// <summary>
        /// ラインの境界
        /// </summary>
        public Rectangle Bounds { get; private set; }

        /// <summary>
        /// ラインの境界を取得
        /// </summary>
        /// <param name="vertexes">頂点</param>
        /// <returns>ラインの境界</returns>
        private Rectangle GetBounds(IEnumerable<VAirflowPoint> vertexes)
        {
            // A null sequence yields the all-zero Rectangle.
            Rectangle rtn = new Rectangle();
            if (vertexes != null) {
                // Despite their names, right collects the smallest X and left the largest X, while
                // top collects the smallest Y and bottom the largest Y. Each starts at the
                // opposite extreme so that the first vertex replaces all four.
                int right = int.MaxValue;
                int top = int.MaxValue;
                int left = int.MinValue;
                int bottom = int.MinValue;
                foreach (var p in vertexes) {
                    if (p.X < right) right = p.X;
                    if (p.Y < top) top = p.Y;
                    if (p.X > left) left = p.X;
                    if (p.Y > bottom) bottom = p.Y;
                }
                // Example: vertexes (2,5), (8,5) and (8,1) leave right=2, top=1, left=8 and
                // bottom=5, giving Rectangle(2, 1, 6, 4). Its Right is 8 and its Bottom is 5, so
                // the outermost vertexes lie on its edges, and a single vertex gives a zero-size
                // rectangle.
                rtn = new Rectangle(right, top, left - right, bottom - top);
            }
            return rtn;
        }

        public VAirflowPoint StartTop
        {
            get
            {
                // ConnectJuction compares this first vertex with a junction's point to link the
                // start. An empty sequence gives the type's default value, and Vertexes must not
                // be null because FirstOrDefault throws on a null source.
                return this.Vertexes.FirstOrDefault();
            }
        }

        public VAirflowPoint EndTop
        {
            get
            {
                // ConnectJuction matches this last vertex to link the end; empty and null
                // sequences behave as in StartTop.
                return this.Vertexes.LastOrDefault();
            }
        }

        public void ReplaceJunctionUid(Dictionary<Guid, Guid> uids)
        {
            // An end whose Uid is missing from the table, or is already null, comes out null, so
            // after the remap a line stays linked only to junctions the table knows. Both
            // assignments go through the recorded setters.
            this.StartJunctionUid = GetJunctionUid(this.StartJunctionUid, uids);
            this.EndJunctionUid = GetJunctionUid(this.EndJunctionUid, uids);
        }

        public override string ToString()
        {
            return LineName;
        }

        /// <summary>
        /// ライン情報を更新
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// ライン境界が指定境界内にあるかどうかを判定
        /// </summary>
        /// <param name="baseBounds">基準境界</param>
        /// <param name="targetBounds">対象境界</param>
        /// <returns>判定結果(true/false)</returns>
        public static bool IntersectLineBounds(Rectangle baseBounds, Rectangle targetBounds)
        {
            // 右側にある場合
            if (targetBounds.Right < baseBounds.Left) return false;
            // 左側にある場合
            if (targetBounds.Left > baseBounds.Right) return false;
            // 上側にある場合
            if (targetBounds.Bottom < baseBounds.Top) return false;
            // 下側にある場合
            if (targetBounds.Top > baseBounds.Bottom) return false;
            // いづれかの辺に線が触れている場合
            return true;
        }

        /// <summary>
        /// ラインが重なっている箇所(point)を取得する
        /// </summary>
        /// <param name="baseLineP1">基準ラインの始点</param>
        /// <param name="baseLineP2">基準ラインの終点</param>
        /// <param name="compareLineP1">比較元ラインの始点</param>
        /// <param name="compareLineP2">比較元ラインの終点</param>
        /// <returns>重なっている箇所(point)</returns>
        public static IEnumerable<VAirflowPoint> Intersects(VAirflowPoint baseLineP1, VAirflowPoint baseLineP2,
                                                            VAirflowPoint compareLineP1, VAirflowPoint compareLineP2)
        {
            // Returns an empty list when the segments do not meet, one point where a vertical and
            // a horizontal segment cross, and one or two points for a collinear overlap.
            var rtn = new List<VAirflowPoint>();

            // 縦線の判定
            var isVerticalBaseLine = baseLineP1.X == baseLineP2.X;

            // 基準ラインのP1P2位置合わせ
            var toRevBase = false;
            // Any segment whose two X values differ is handled as horizontal, and only its P1.Y is
            // used for its height below, so both inputs are expected to be horizontal or vertical.
            if (isVerticalBaseLine) {
                // 縦線の場合
                if (baseLineP1.Y > baseLineP2.Y) toRevBase = true;
            }
            else {
                // 横線の場合
                if (baseLineP1.X > baseLineP2.X) toRevBase = true;
            }
            // After this swap, P1 holds the smaller Y of a vertical segment or the smaller X of a
            // horizontal one. This lets the range tests compare start with start and end with end,
            // and toRevBase is kept so the result can follow the base segment's original
            // direction.
            if (toRevBase) {
                var wp = baseLineP1;
                baseLineP1 = baseLineP2;
                baseLineP2 = wp;
            }

            // 縦線の判定
            var isVerticalCompareLine = compareLineP1.X == compareLineP2.X;

            // 比較元ラインのP1P2位置合わせ
            var toRevCompare = false;
            if (isVerticalCompareLine) {
                // 縦線の場合
                if (compareLineP1.Y > compareLineP2.Y) toRevCompare = true;
            }
            else {
                // 横線の場合
                if (compareLineP1.X > compareLineP2.X) toRevCompare = true;
            }
            // The compare segment is normalized the same way, but its direction is never restored,
            // because results follow the base segment.
            if (toRevCompare) {
                var wp = compareLineP1;
                compareLineP1 = compareLineP2;
                compareLineP2 = wp;
            }

            // All ranges are compared inclusively, so segments that only touch at an end, or that
            // meet in a T, still report the shared point.
            if (isVerticalBaseLine) {
                // 基準線が縦線の場合
                if (isVerticalCompareLine) {
                    // 比較元も縦線の場合
                    if (compareLineP1.X == baseLineP1.X && compareLineP2.Y >= baseLineP1.Y && compareLineP1.Y <= baseLineP2.Y) {
                        // A collinear vertical overlap runs from the later of the two starts to
                        // the earlier of the two ends. Example: base (3,10)-(3,2) is swapped to
                        // (3,2)-(3,10), and compare (3,0)-(3,5) is already ordered, so p1=(3,2)
                        // and p2=(3,5). Because the base was swapped, they are returned as (3,5),
                        // (3,2), following the base's original direction of falling Y.
                        var p1 = new VAirflowPoint(baseLineP1.X, Math.Max(baseLineP1.Y, compareLineP1.Y));
                        var p2 = new VAirflowPoint(baseLineP1.X, Math.Min(baseLineP2.Y, compareLineP2.Y));
                        if (toRevBase) {
                            var wp = p1;
                            p1 = p2;
                            p2 = wp;
                        }
                        rtn.Add(p1);
                        if (p1 != p2) {
                            rtn.Add(p2);
                        }
                        return rtn;
                    }
                }
                else {
                    // 比較元は横線の場合
                    if (compareLineP1.Y >= baseLineP1.Y && compareLineP1.Y <= baseLineP2.Y &&
                        compareLineP1.X <= baseLineP1.X && compareLineP2.X >= baseLineP1.X) {
                        // The crossing takes its X from the vertical base and its Y from the
                        // horizontal compare segment. Example: base (4,0)-(4,9) and compare
                        // (1,6)-(7,6) pass both range tests and give (4,6).
                        rtn.Add(new VAirflowPoint(baseLineP1.X, compareLineP1.Y));
                        return rtn;
                    }
                }
            }
            else {
                // 基準線が横線の場合
                if (isVerticalCompareLine) {
                    // 比較元は縦線の場合
                    if (compareLineP1.X >= baseLineP1.X && compareLineP1.X <= baseLineP2.X &&
                        compareLineP1.Y <= baseLineP1.Y && compareLineP2.Y >= baseLineP1.Y) {
                        // Mirror of the vertical-base case, taking X from the vertical compare
                        // segment and Y from the horizontal base. Example: base (0,2)-(9,2) and
                        // compare (5,8)-(5,0), swapped to (5,0)-(5,8), give (5,2).
                        rtn.Add(new VAirflowPoint(compareLineP1.X, baseLineP1.Y));
                        return rtn;
                    }
                }
                else {
                    // 比較元も横線の場合
                    if (compareLineP1.Y == baseLineP1.Y && compareLineP2.X >= baseLineP1.X && compareLineP1.X <= baseLineP2.X) {
                        // A collinear horizontal overlap is built like the vertical one, on the
                        // base's Y. Example: base (0,1)-(6,1) and compare (4,1)-(9,1) give (4,1),
                        // (6,1).
                        var p1 = new VAirflowPoint(Math.Max(baseLineP1.X, compareLineP1.X), baseLineP1.Y);
                        var p2 = new VAirflowPoint(Math.Min(baseLineP2.X, compareLineP2.X), baseLineP1.Y);
                        if (toRevBase) {
                            var wp = p1;
                            p1 = p2;
                            p2 = wp;
                        }
                        rtn.Add(p1);
                        if (p1 != p2) {
                            rtn.Add(p2);
                        }
                        return rtn;
                    }
                }
            }

            // Reached for parallel segments on different lines, for collinear segments with
            // disjoint ranges and for perpendicular segments that miss each other.
            return rtn;
        }

        /// <summary>
        /// フロー線接続点のコンテナ内での現在のUidを取得
        /// </summary>
        /// <param name="junctionUid">配置時の線接続点のUid</param>
        /// <param name="uids">配置時の線接続点Uid→コンテナ内での線接続点Uidテーブル</param>
        /// <returns>フロー線接続点のコンテナ内での現在のUid</returns>
        public static Guid? GetJunctionUid(Guid? junctionUid, Dictionary<Guid, Guid> uids)
        {
            // Example: with the table {A→B}, A maps to B, while C or a null input gives null. The
            // lookup is only tried when the input has a value.
            if (junctionUid.HasValue && uids.TryGetValue(junctionUid.Value, out Guid rtn)) {
                return rtn;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// 基点を考慮したフロー線座標群を作成する
        /// </summary>
        /// <param name="startPoint">始点情報</param>
        /// <param name="endPoint">終点情報</param>
        /// <param name="startJunction">始点のフロー線接続点</param>
        /// <param name="endJunction">終点のフロー線接続点</param>
        [Obsolete("Ver2.0.530 廃止")]
        public static IList<VAirflowPoint> CreateLineVertexes(VAirflowPoint startPoint, VAirflowPoint endPoint,
                                                                     VAirflowJunction startJunction, VAirflowJunction endJunction)
        {
            // A direct of 1 puts that end's bend stub two units toward larger X from its point,
            // and -1 puts it two units toward smaller X. The defaults suit a start that lies left
            // of its end.
            int startPointDirect = 1;
            int endPointDirect = -1;
            // A free start takes its direct from geometry, getting -1 when it lies right of the
            // end. With a junction, only gate type GateTypes.入口 flips it to -1, and any other gate
            // type keeps 1.
            if (startJunction == null) {
                if (startPoint.X > endPoint.X) startPointDirect = -1;
            }
            else if (startJunction.GateType == VAirflowJunction.GateTypes.入口) startPointDirect = -1;

            // The end is handled likewise: a start right of its end, or an end junction of gate
            // type GateTypes.出口, gives 1, and otherwise it stays -1. Example: start (10,0) and end
            // (2,0) with no junctions give -1 for the start and 1 for the end.
            if (endJunction == null) {
                if (startPoint.X > endPoint.X) endPointDirect = 1;
            }
            else if (endJunction.GateType == VAirflowJunction.GateTypes.出口) endPointDirect = 1;

            // Both differences are end minus start, so a positive diffX means the end lies at
            // larger X and a positive diffY means it lies at larger Y.
            int diffX = endPoint.X - startPoint.X;
            int diffY = endPoint.Y - startPoint.Y;

            // The result always begins with startPoint and ends with endPoint; the branches only
            // insert bend points between them.
            var rtn = new List<VAirflowPoint>() { startPoint };
            // Unequal directs, with one stub on each side, take this branch. Equal directs fall to
            // the else-if chains below, where both stubs sit on the same side.
            if (startPointDirect != endPointDirect) {
                // 矢印の方向が一致している場合
                if (startPointDirect > 0) {
                    // Here the start stub is at larger X and the end stub at smaller X. On the
                    // same row, an end at or left of the start makes the path detour two rows
                    // toward larger Y, while an end to the right adds no bends and the line runs
                    // straight.
                    if (diffY == 0) {
                        //同じ高さの場合
                        if (diffX <= 0) {
                            rtn.Add(new VAirflowPoint(startPoint.X + 2, startPoint.Y));
                            rtn.Add(new VAirflowPoint(startPoint.X + 2, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(endPoint.X - 2, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(endPoint.X - 2, startPoint.Y));
                        }
                    }
                    else {
                        // 同じ高さでない場合
                        if (diffX <= 1) {
                            // 停止点が開始点と同等か手前にある場合
                            if (diffY == -1) {
                                //開始点より上の場合
                                rtn.Add(new VAirflowPoint(startPoint.X + 2, startPoint.Y));
                                // When the end is exactly one row up, the loop passes two rows
                                // above the end so that it clears both points. Example: start
                                // (5,4) and end (4,3) give (7,4), (7,1), (2,1), (2,3).
                                rtn.Add(new VAirflowPoint(startPoint.X + 2, endPoint.Y - 2));
                                rtn.Add(new VAirflowPoint(endPoint.X - 2, endPoint.Y - 2));
                                rtn.Add(new VAirflowPoint(endPoint.X - 2, endPoint.Y));
                            }
                            else if (diffY == 1) {
                                //開始点より下の場合
                                rtn.Add(new VAirflowPoint(startPoint.X + 2, startPoint.Y));
                                // One row down is the mirror case, looping two rows below the end.
                                rtn.Add(new VAirflowPoint(startPoint.X + 2, endPoint.Y + 2));
                                rtn.Add(new VAirflowPoint(endPoint.X - 2, endPoint.Y + 2));
                                rtn.Add(new VAirflowPoint(endPoint.X - 2, endPoint.Y));
                            }
                            else {
                                // For any other row gap, the crossover row is the midpoint Y,
                                // using integer division, so Y values 0 and 7 give 3.
                                int mid = Convert.ToInt32((startPoint.Y + endPoint.Y) / 2);
                                rtn.Add(new VAirflowPoint(startPoint.X + 2, startPoint.Y));
                                rtn.Add(new VAirflowPoint(startPoint.X + 2, mid));
                                rtn.Add(new VAirflowPoint(endPoint.X - 2, mid));
                                rtn.Add(new VAirflowPoint(endPoint.X - 2, endPoint.Y));
                            }
                        }
                        else {
                            // 停止点が開始点より先にある場合
                            int mid = Convert.ToInt32((startPoint.X + endPoint.X) / 2);
                            // An end more than one column to the right gets a Z-shape that turns
                            // at the midpoint column. Example: start (0,0) and end (10,4) give
                            // (0,0), (5,0), (5,4), (10,4).
                            rtn.Add(new VAirflowPoint(mid, startPoint.Y));
                            rtn.Add(new VAirflowPoint(mid, endPoint.Y));
                        }
                    }
                }
                else {
                    // Mirror of the branch above, with the start stub at smaller X and the end
                    // stub at larger X. The thresholds become diffX >= 0 and diffX >= -1, and
                    // every X offset changes sign while the Y offsets stay the same.
                    if (diffY == 0) {
                        //同じ高さの場合
                        if (diffX >= 0) {
                            rtn.Add(new VAirflowPoint(startPoint.X - 2, startPoint.Y));
                            rtn.Add(new VAirflowPoint(startPoint.X - 2, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(endPoint.X + 2, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(endPoint.X + 2, startPoint.Y));
                        }
                    }
                    else {
                        // 同じ高さでない場合
                        if (diffX >= -1) {
                            // 停止点が開始点と同等か手前にある場合
                            if (diffY == -1) {
                                //開始点より上の場合
                                rtn.Add(new VAirflowPoint(startPoint.X - 2, startPoint.Y));
                                rtn.Add(new VAirflowPoint(startPoint.X - 2, endPoint.Y - 2));
                                rtn.Add(new VAirflowPoint(endPoint.X + 2, endPoint.Y - 2));
                                rtn.Add(new VAirflowPoint(endPoint.X + 2, endPoint.Y));
                            }
                            else if (diffY == 1) {
                                //開始点より下の場合
                                rtn.Add(new VAirflowPoint(startPoint.X - 2, startPoint.Y));
                                rtn.Add(new VAirflowPoint(startPoint.X - 2, endPoint.Y + 2));
                                rtn.Add(new VAirflowPoint(endPoint.X + 2, endPoint.Y + 2));
                                rtn.Add(new VAirflowPoint(endPoint.X + 2, endPoint.Y));
                            }
                            else {
                                int mid = Convert.ToInt32((startPoint.Y + endPoint.Y) / 2);
                                rtn.Add(new VAirflowPoint(startPoint.X - 2, startPoint.Y));
                                rtn.Add(new VAirflowPoint(startPoint.X - 2, mid));
                                rtn.Add(new VAirflowPoint(endPoint.X + 2, mid));
                                rtn.Add(new VAirflowPoint(endPoint.X + 2, endPoint.Y));
                            }
                        }
                        else {
                            // 停止点が開始点より先にある場合
                            int mid = Convert.ToInt32((startPoint.X + endPoint.X) / 2);
                            // An end more than one column to the left gets the same Z-shape
                            // through the midpoint column.
                            rtn.Add(new VAirflowPoint(mid, startPoint.Y));
                            rtn.Add(new VAirflowPoint(mid, endPoint.Y));
                        }
                    }
                }
            }
            else if (startPointDirect > 0) {
                // 矢印の方向が反対（左上向き）の場合
                if (diffY == 0) {
                    // 終点と始点が同じ高さの場合
                    if (diffX >= -1 && diffX <= 1) {
                        // 終点が始点より左にあり、終点の押し出しラインが始点に振れている場合
                        rtn.Add(new VAirflowPoint(Math.Max(startPoint.X, endPoint.X) + 2, startPoint.Y));
                    } else {
                        // Reached with both stubs at larger X, on the same row, with the points at
                        // least two columns apart. Within one column, the line above adds only a
                        // point two units right of the larger X.
                        if (diffX <= -2) {
                            // 終点が始点より左にある場合
                            int mid = Convert.ToInt32((startPoint.X + endPoint.X) / 2);
                            // For an end to the left, the path goes two right of the start, two
                            // rows down, back to the midpoint column and up to the row. Example:
                            // start (8,3) and end (2,3) give (10,3), (10,5), (5,5), (5,3).
                            rtn.Add(new VAirflowPoint(startPoint.X + 2, startPoint.Y));
                            rtn.Add(new VAirflowPoint(startPoint.X + 2, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(mid, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(mid, startPoint.Y));
                        }
                        else {
                            // 終点が始点より右にある場合
                            int mid = Convert.ToInt32((startPoint.X + endPoint.X) / 2);
                            // For an end to the right, the path goes to the midpoint column, two
                            // rows down, two units past the end and back up, so it enters the end
                            // from larger X. Example: start (2,3) and end (8,3) give (5,3), (5,5),
                            // (10,5), (10,3).
                            rtn.Add(new VAirflowPoint(mid, startPoint.Y));
                            rtn.Add(new VAirflowPoint(mid, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(endPoint.X + 2, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(endPoint.X + 2, startPoint.Y));
                        }
                    }
                }
                else {
                    // 終点と始点が同じ高さでない場合
                    int maxX = Math.Max(startPoint.X + 2, endPoint.X + 2);
                    // On different rows, with both stubs at larger X, both legs reach out to a
                    // shared column two units right of the farther-right point. Example: start
                    // (5,0) and end (3,6) give maxX 7 and the path (5,0), (7,0), (7,6), (3,6).
                    rtn.Add(new VAirflowPoint(maxX, startPoint.Y));
                    rtn.Add(new VAirflowPoint(maxX, endPoint.Y));
                }
            }
            else {
                // 矢印の方向が反対（右下向き）の場合
                if (diffY == 0) {
                    // 終点と始点が同じ高さの場合
                    if (diffX >= -1 && diffX <= 1) {
                        // 終点が始点より左にあり、終点の押し出しラインが始点に振れている場合
                        rtn.Add(new VAirflowPoint(Math.Min(startPoint.X, endPoint.X) - 2, startPoint.Y));
                    } else {
                        // This is the mirror of the both-right case with both stubs at smaller X.
                        // The detour still drops two rows, but it sits two units left of the
                        // relevant point.
                        if (diffX <= -2) {
                            // 始点が終点より左にある場合
                            int mid = Convert.ToInt32((startPoint.X + endPoint.X) / 2);
                            rtn.Add(new VAirflowPoint(mid, startPoint.Y));
                            rtn.Add(new VAirflowPoint(mid, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(endPoint.X - 2, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(endPoint.X - 2, startPoint.Y));
                        }
                        else {
                            // 始点の押し出しラインが終点に振れている場合（逆方向）
                            int mid = Convert.ToInt32((startPoint.X + endPoint.X) / 2);
                            rtn.Add(new VAirflowPoint(startPoint.X - 2, startPoint.Y));
                            rtn.Add(new VAirflowPoint(startPoint.X - 2, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(mid, startPoint.Y + 2));
                            rtn.Add(new VAirflowPoint(mid, startPoint.Y));
                        }
                    }
                }
                else {
                    // 終点と始点が同じ高さでない場合
                    int minX = Math.Min(startPoint.X - 2, endPoint.X - 2);
                    // On different rows, with both stubs at smaller X, the path uses a shared
                    // column two units left of the farther-left point. Example: start (3,0) and
                    // end (5,6) give (1,0), (1,6).
                    rtn.Add(new VAirflowPoint(minX, startPoint.Y));
                    rtn.Add(new VAirflowPoint(minX, endPoint.Y));
                }
            }

            // Branches that add nothing leave the straight two-point line from start to end.
            rtn.Add(endPoint);
            return rtn;
        }

        /// <summary>
        /// フロー点の押し出しの方向
        /// </summary>
        enum LineVectors
        {
            /// <summary>
            /// なし
            /// </summary>
            None = 0,

            /// <summary>
            /// 左方向
            /// </summary>
            左方向 = 1,

            /// <summary>
            /// 右方向
            /// </summary>
            右方向 = 2,

            /// <summary>
            /// 上方向
            /// </summary>
            上方向 = 3,

            /// <summary>
            /// 下方向
            /// </summary>
            下方向 = 4
        }

        /// <summary>
        /// フロー線座標群を作成する
        /// </summary>
        /// <param name="container">フローコンテナ</param>
        /// <param name="startPoint">始点情報</param>
        /// <param name="endPoint">終点情報</param>
        /// <param name="startJunction">始点のフロー線接続点</param>
        /// <param name="endJunction">終点のフロー線接続点</param>
        public static IList<VAirflowPoint> CreateLineVertexes(VAirflowContainer container, VAirflowPoint startPoint, VAirflowPoint endPoint, 
                                                                     VAirflowJunction startJunction, VAirflowJunction endJunction)
        {
            // A vector stays None when a junction's node is missing from container.Nodes or the
            // junction lies on no edge of its node. No routing branch below handles None, so such
            // lines come out straight.
            var startVector = LineVectors.None;
            var endVector = LineVectors.None;

            var startNode = default(VAirflowNode);
            // A free start picks its side from where the end lies. It gets 右方向 if the end is at
            // larger X or the points coincide, and 左方向 if the end is at smaller X. In the same
            // column it gets 下方向 if the end is at larger Y and 上方向 otherwise.
            if (startJunction == null) {
                if (startPoint.X == endPoint.X) {
                    if (endPoint.Y == startPoint.Y) {
                        startVector = LineVectors.右方向;
                    } else if (startPoint.Y < endPoint.Y) {
                        startVector = LineVectors.下方向;
                    } else {
                        startVector = LineVectors.上方向;
                    }
                } else {
                    startVector = startPoint.X < endPoint.X ? LineVectors.右方向 : LineVectors.左方向;
                }
            } else {
                // A junction's side comes from where it sits on its node, tested in order: X == 0
                // gives 左方向, X == Width gives 右方向, Y == 0 gives 上方向 and Y == Height gives 下方向. A
                // corner junction therefore counts as 左方向 or 右方向; for example, a node 4 wide with
                // the junction at local (4,2) gives 右方向.
                startNode = container.Nodes.TryItem(startJunction.NodeUid);
                if (startNode != null) {
                    if (startJunction.NodeLocalLocation.X == 0) {
                        startVector = LineVectors.左方向;
                    } else if (startJunction.NodeLocalLocation.X == startNode.Width) {
                        startVector = LineVectors.右方向;
                    } else if (startJunction.NodeLocalLocation.Y == 0) {
                        startVector = LineVectors.上方向;
                    } else if (startJunction.NodeLocalLocation.Y == startNode.Height) {
                        startVector = LineVectors.下方向;
                    }
                }
            }

            var endNode = default(VAirflowNode);
            if (endJunction == null) {
                // startNode is null both for a free start and for a start junction whose node was
                // not found. In the second case startVector is None, so coincident points leave
                // endVector None as well.
                if (startNode == null) {
                    if (startPoint.X == endPoint.X) {
                        if (startPoint.Y == endPoint.Y) {
                            // For coincident points, the end side is the opposite of the start
                            // side, so 右方向 at the start gives 左方向 at the end.
                            switch (startVector) {
                                case LineVectors.左方向:
                                    endVector = LineVectors.右方向;
                                    break;
                                case LineVectors.右方向:
                                    endVector = LineVectors.左方向;
                                    break;
                                case LineVectors.上方向:
                                    endVector = LineVectors.下方向;
                                    break;
                                case LineVectors.下方向:
                                    endVector = LineVectors.上方向;
                                    break;
                            }
                        } else {
                            // Otherwise the end side faces the start: an end at larger Y than the
                            // start is approached from 上方向, and an end at larger X from 左方向.
                            endVector = startPoint.Y < endPoint.Y ? LineVectors.上方向 : LineVectors.下方向;
                        }
                    } else {
                        endVector = startPoint.X < endPoint.X ? LineVectors.左方向 : LineVectors.右方向;
                    }
                } else {
                    // 開始線と対象ノードを取得
                    if (startJunction.NodeLocalLocation.X == 0) {
                        if (startPoint.X == endPoint.X) {
                            endVector = LineVectors.左方向;
                        } else if (startPoint.X < endPoint.X) {
                            // 近い方を終点側に向く
                            endVector = startPoint.Y + 1 < endPoint.Y ? LineVectors.上方向 : LineVectors.左方向;
                        } else {
                            if (startPoint.X == endPoint.X + 1) {
                                endVector = startPoint.Y < endPoint.Y ? LineVectors.上方向 : LineVectors.下方向;
                            } else {
                                endVector = LineVectors.右方向;
                            }
                        }
                    } else if (startJunction.NodeLocalLocation.X == startNode.Width) {
                        // A start on the X == Width edge uses the same rules mirrored in X. The
                        // same column gives 右方向. An end to the left gives 上方向 when more than one
                        // row below and 右方向 otherwise. One column right is approached vertically
                        // from the start's side, and farther right gives 左方向.
                        if (startPoint.X == endPoint.X) {
                            endVector = LineVectors.右方向;
                        } else if (startPoint.X > endPoint.X) {
                            // 近い方を終点側に向く
                            endVector = startPoint.Y + 1 < endPoint.Y ? LineVectors.上方向 : LineVectors.右方向;
                        } else {
                            if (startPoint.X == endPoint.X - 1) {
                                endVector = startPoint.Y < endPoint.Y ? LineVectors.上方向 : LineVectors.下方向;
                            } else {
                                endVector = LineVectors.左方向;
                            }
                        }
                    } else if (startJunction.NodeLocalLocation.Y == 0) {
                        // A start on the Y == 0 edge uses the same rules with rows and columns
                        // exchanged. The same row gives 上方向. An end below gives 左方向 when more than
                        // one column right and 上方向 otherwise. One row up is approached
                        // horizontally from the start's side, and farther up gives 下方向.
                        if (startPoint.Y == endPoint.Y) {
                            endVector = LineVectors.上方向;
                        } else if (startPoint.Y < endPoint.Y) {
                            // 近い方を終点側に向く
                            endVector = startPoint.X + 1 < endPoint.X ? LineVectors.左方向 : LineVectors.上方向;
                        } else {
                            if (startPoint.Y == endPoint.Y + 1) {
                                endVector = startPoint.X < endPoint.X ? LineVectors.左方向 : LineVectors.右方向;
                            } else {
                                endVector = LineVectors.下方向;
                            }
                        }
                    } else if (startJunction.NodeLocalLocation.Y == startNode.Height) {
                        // A start on the Y == Height edge: the same row gives 下方向. An end above
                        // gives 左方向 when more than one column right and 下方向 otherwise. One row
                        // down is approached horizontally from the start's side, and farther down
                        // gives 上方向.
                        if (startPoint.Y == endPoint.Y) {
                            endVector = LineVectors.下方向;
                        } else if (startPoint.Y > endPoint.Y) {
                            // 近い方を終点側に向く
                            endVector = startPoint.X + 1 < endPoint.X ? LineVectors.左方向 : LineVectors.下方向;
                        } else {
                            if (startPoint.Y == endPoint.Y - 1) {
                                endVector = startPoint.X < endPoint.X ? LineVectors.左方向 : LineVectors.右方向;
                            } else {
                                endVector = LineVectors.上方向;
                            }
                        }
                    }
                }
            } else {
                // 終了線と終了ノードを取得
                endNode = container.Nodes.TryItem(endJunction.NodeUid);
                // A junction end uses the same edge test as the start, and stays None if its node
                // is not found or it lies on no edge.
                if (endNode != null) {
                    if (endJunction.NodeLocalLocation.X == 0) {
                        endVector = LineVectors.左方向;
                    } else if (endJunction.NodeLocalLocation.X == endNode.Width) {
                        endVector = LineVectors.右方向;
                    } else if (endJunction.NodeLocalLocation.Y == 0) {
                        endVector = LineVectors.上方向;
                    } else if (endJunction.NodeLocalLocation.Y == endNode.Height) {
                        endVector = LineVectors.下方向;
                    }
                }
            }

            // diffX and diffY are end minus start. midX and midY use integer division, which
            // truncates toward zero, so X values -5 and 0 give midX -2.
            var diffX = endPoint.X - startPoint.X;
            var diffY = endPoint.Y - startPoint.Y;
            var midX = Convert.ToInt32((startPoint.X + endPoint.X) / 2);
            var midY = Convert.ToInt32((startPoint.Y + endPoint.Y) / 2);

            // Each branch below handles one (start side, end side) pair and adds bend points
            // between start and end. A bend steps one unit out from its point on that side: 上方向 is
            // Y - 1, 下方向 is Y + 1, 左方向 is X - 1 and 右方向 is X + 1. Any pair or sign case that is
            // not listed, including a zero diff in a perpendicular pair, adds nothing and gives a
            // straight line.
            var rtn = new List<VAirflowPoint>() { startPoint };
            // Example for 上方向/左方向: start (5,5) and end (2,1) give midY 3 and the path (5,5),
            // (5,3), (1,3), (1,1), (2,1), which leaves upward and enters the end from its left.
            if (startVector == LineVectors.上方向 && endVector == LineVectors.左方向) {
                if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y));
                } else if (diffX > 0 && diffY < 0) {
                    // With the end up and to the right, the single corner (start.X, end.Y) makes
                    // an L that reaches the end from its left.
                    rtn.Add(new VAirflowPoint(startPoint.X, endPoint.Y));
                } else if (diffX < 0 && diffY > 0) {
                    // With the end below while the start must go up, the path steps one row up,
                    // crosses to one column left of the end and then drops to its row.
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y));
                } else if (diffX > 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y));
                }
            } else if (startVector == LineVectors.左方向 && endVector == LineVectors.上方向) {
                if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y - 1));
                } else if (diffX > 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y - 1));
                } else if (diffX < 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(endPoint.X, startPoint.Y));
                } else if (diffX > 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X, midY));
                }
            } else if (startVector == LineVectors.上方向 && endVector == LineVectors.右方向) {
                // For 上方向/右方向, an end up and to the left needs only the corner (start.X, end.Y).
                // The other cases leave one row up or at midY and enter the end from one column
                // right of it.
                if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, endPoint.Y));
                } else if (diffX > 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y));
                } else if (diffX < 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y));
                } else if (diffX > 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y));
                }
            } else if (startVector == LineVectors.右方向 && endVector == LineVectors.上方向) {
                // For 右方向/上方向, start (0,0) and end (6,4) give the single corner (6,0). An end up
                // and to the left loops out one column right of the start and one row above the
                // end.
                if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y - 1));
                } else if (diffX > 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y - 1));
                } else if (diffX < 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X, midY));
                } else if (diffX > 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(endPoint.X, startPoint.Y));
                }
            } else if (startVector == LineVectors.下方向 && endVector == LineVectors.左方向) {
                // For 下方向/左方向, every case leaves the start toward larger Y; only an end down and
                // to the right is reached with a single corner (start.X, end.Y).
                if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y));
                } else if (diffX > 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y));
                } else if (diffX < 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y));
                } else if (diffX > 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, endPoint.Y));
                }
            } else if (startVector == LineVectors.左方向 && endVector == LineVectors.下方向) {
                // 左方向/下方向 mirrors 下方向/左方向 with X and Y exchanged, so an end up and to the left is
                // the single corner (end.X, start.Y).
                if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(endPoint.X, startPoint.Y));
                } else if (diffX > 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X, midY));
                } else if (diffX < 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y + 1));
                } else if (diffX > 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y + 1));
                }
            } else if (startVector == LineVectors.下方向 && endVector == LineVectors.右方向) {
                // For 下方向/右方向, an end down and to the left is the single corner (start.X, end.Y).
                // An end above is reached after a one-row step down from the start.
                if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y));
                } else if (diffX > 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y));
                } else if (diffX < 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, endPoint.Y));
                } else if (diffX > 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y));
                }
            } else if (startVector == LineVectors.右方向 && endVector == LineVectors.下方向) {
                // For 右方向/下方向, an end up and to the right is the single corner (end.X, start.Y).
                // Ends below get a stub one row under the end, so they are entered from larger Y.
                if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X, midY));
                } else if (diffX > 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(endPoint.X, startPoint.Y));
                } else if (diffX < 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y + 1));
                } else if (diffX > 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y + 1));
                }
            } else if (startVector == LineVectors.上方向 && endVector == LineVectors.下方向) {
                // Facing pair: up from the start and into the end from below, so an end straight
                // above needs no bends. An end below that is one column left, or in the same or
                // next column right, is wrapped around: one row up, beside the end's column, one
                // row below the end and back in.
                if (diffX == 0 && diffY < 0) {
                } else if (diffX == -1 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y + 1));
                } else if ((diffX == 0 || diffX == 1) && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y + 1));
                } else if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X, midY));
                } else if (diffX > 0 && diffY < 0) {
                    // An end above and offset sideways takes a Z through the midpoint row.
                    // Example: start (0,8) and end (4,2) give (0,5), (4,5).
                    rtn.Add(new VAirflowPoint(startPoint.X, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X, midY));
                } else if (diffX < 0 && diffY > 0) {
                    // An end below is wrapped through the midpoint column, so the path still
                    // leaves upward and arrives from below.
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y + 1));
                } else if (diffX > 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y + 1));
                }
            } else if (startVector == LineVectors.下方向 && endVector == LineVectors.上方向) {
                // 下方向/上方向 mirrors the previous pair with Y reversed: an end straight below is a
                // straight line, nearby ends above are wrapped, and others use midX or midY.
                if (diffX == 0 && diffY > 0) {
                } else if (diffX == -1 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y - 1));
                } else if ((diffX == 0 || diffX == 1) && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y - 1));
                } else if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y - 1));
                } else if (diffX > 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y - 1));
                } else if (diffX < 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X, midY));
                } else if (diffX > 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X, midY));
                }
            } else if (startVector == LineVectors.右方向 && endVector == LineVectors.左方向) {
                // For 右方向/左方向, an end in the same column is looped below it: one right, down to
                // end.Y + 1, one column left of the end and up to its row.
                if (diffX == 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y));
                } else if (diffX > 0 && diffY == 0) {
                } else if (diffX < 0 && diffY == -1) {
                    // An end one row up and to the left is looped above it; the same row, or one
                    // row down, and to the left is looped below it.
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y));
                } else if (diffX < 0 && (diffY == 0 || diffY == 1)) {
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y));
                } else if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y));
                } else if (diffX > 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y));
                } else if (diffX < 0 && diffY > 0) {
                    // Wider row gaps with the end to the left cross at midY, one column outside
                    // each point. Example: start (10,0) and end (2,6) give (11,0), (11,3), (1,3),
                    // (1,6).
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X + 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y));
                } else if (diffX > 0 && diffY > 0) {
                    // An end to the right takes a Z through midX, so free points (0,0) and (10,6)
                    // give (5,0), (5,6).
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y));
                }
            } else if (startVector == LineVectors.左方向 && endVector == LineVectors.右方向) {
                // 左方向/右方向 mirrors 右方向/左方向: an end straight left on the same row is a straight
                // line, nearby rows are looped above or below, and farther ends use midX or midY.
                if (diffX < 0 && diffY == 0) {
                } else if (diffX > 0 && diffY == -1) {
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y));
                } else if (diffX > 0 && (diffY == 0 || diffY == 1)) {
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y));
                } else if (diffX < 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y));
                } else if (diffX > 0 && diffY < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y));
                } else if (diffX < 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(midX, startPoint.Y));
                    rtn.Add(new VAirflowPoint(midX, endPoint.Y));
                } else if (diffX > 0 && diffY > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(startPoint.X - 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, midY));
                    rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y));
                }
            } else if (startVector == LineVectors.上方向 && endVector == LineVectors.上方向) {
                // With both sides up, the path rises one row above the higher point (minY - 1) and
                // crosses there; for example, start (2,5) and end (8,3) give (2,2), (8,2). In one
                // column, coincident points loop out to the right, an end one row lower adds only
                // the point one row above the start, and other gaps step one column right around
                // midY.
                int minY = Math.Min(startPoint.Y, endPoint.Y);
                if (diffX == 0) {
                    if (diffY == 0) {
                        rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y - 1));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, startPoint.Y - 1));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y + 1));
                    } else if (diffY == 1) {
                        rtn.Add(new VAirflowPoint(startPoint.X, minY - 1));
                    } else if (diffY > 1) {
                        rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y - 1));
                        rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y - 1));
                        rtn.Add(new VAirflowPoint(startPoint.X + 1, midY));
                        rtn.Add(new VAirflowPoint(endPoint.X, midY));
                    } else if (diffY < 0) {
                        rtn.Add(new VAirflowPoint(startPoint.X, midY));
                        rtn.Add(new VAirflowPoint(startPoint.X + 1, midY));
                        rtn.Add(new VAirflowPoint(startPoint.X + 1, endPoint.Y - 1));
                        rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y - 1));
                    }
                } else if (diffX < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, minY - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, minY - 1));
                } else if (diffX > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, minY - 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, minY - 1));
                }
            } else if (startVector == LineVectors.下方向 && endVector == LineVectors.下方向) {
                // Both sides down mirror this below the lower point (maxY + 1). Example: start
                // (2,3) and end (8,5) give (2,6), (8,6).
                int maxY = Math.Max(startPoint.Y, endPoint.Y);
                if (diffX == 0) {
                    if (diffY == 0) {
                        rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, startPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y - 1));
                        rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y - 1));
                    } else if (diffY == -1) {
                        rtn.Add(new VAirflowPoint(startPoint.X, maxY + 1));
                    } else if (diffY < -1) {
                        rtn.Add(new VAirflowPoint(startPoint.X, startPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, startPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, midY));
                        rtn.Add(new VAirflowPoint(endPoint.X, midY));
                    } else if (diffY > 0) {
                        rtn.Add(new VAirflowPoint(startPoint.X, midY));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, midY));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X, endPoint.Y + 1));
                    }
                } else if (diffX < 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, maxY + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, maxY + 1));
                } else if (diffX > 0) {
                    rtn.Add(new VAirflowPoint(startPoint.X, maxY + 1));
                    rtn.Add(new VAirflowPoint(endPoint.X, maxY + 1));
                }
            } else if (startVector == LineVectors.右方向 && endVector == LineVectors.右方向) {
                // With both sides right, both legs reach one column right of the farther-right
                // point; for example, start (2,0) and end (5,4) give (6,0), (6,4). On one row the
                // path detours one row toward larger Y.
                int maxX = Math.Max(startPoint.X, endPoint.X);
                if (diffY == 0) {
                    if (diffX == 0) {
                        rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y));
                        rtn.Add(new VAirflowPoint(startPoint.X + 1, endPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y));
                    } else if (diffX == -1) {
                        rtn.Add(new VAirflowPoint(maxX + 1, startPoint.Y));
                    } else if (diffX < -1) {
                        rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y));
                        rtn.Add(new VAirflowPoint(startPoint.X + 1, startPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(midX, startPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(midX, endPoint.Y));
                    } else if (diffX > 0) {
                        rtn.Add(new VAirflowPoint(midX, startPoint.Y));
                        rtn.Add(new VAirflowPoint(midX, startPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, startPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y));
                    }
                } else if (diffY < 0) {
                    rtn.Add(new VAirflowPoint(maxX + 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(maxX + 1, endPoint.Y));
                } else if (diffY > 0) {
                    rtn.Add(new VAirflowPoint(maxX + 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(maxX + 1, endPoint.Y));
                }
            } else if (startVector == LineVectors.左方向 && endVector == LineVectors.左方向) {
                // Both sides left are mirrored at one column left of the farther-left point (minX
                // - 1), and on one row they still detour one row toward larger Y.
                int minX = Math.Min(startPoint.X, endPoint.X);
                if (diffY == 0) {
                    if (diffX == 0) {
                        rtn.Add(new VAirflowPoint(startPoint.X - 1, startPoint.Y));
                        rtn.Add(new VAirflowPoint(startPoint.X - 1, endPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X + 1, endPoint.Y));
                    } else if (diffX == 1 && diffY == 0) {
                        rtn.Add(new VAirflowPoint(minX - 1, startPoint.Y));
                    } else if (diffX > 1) {
                        rtn.Add(new VAirflowPoint(startPoint.X - 1, startPoint.Y));
                        rtn.Add(new VAirflowPoint(startPoint.X - 1, endPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(midX, endPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(midX, endPoint.Y));
                    } else if (diffX < 0) {
                        rtn.Add(new VAirflowPoint(midX, startPoint.Y));
                        rtn.Add(new VAirflowPoint(midX, endPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y + 1));
                        rtn.Add(new VAirflowPoint(endPoint.X - 1, endPoint.Y));
                    }
                } else if (diffY < 0) {
                    rtn.Add(new VAirflowPoint(minX - 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(minX - 1, endPoint.Y));
                } else if (diffY > 0) {
                    rtn.Add(new VAirflowPoint(minX - 1, startPoint.Y));
                    rtn.Add(new VAirflowPoint(minX - 1, endPoint.Y));
                }
            }

            // endPoint closes every path; ReCreateLineVertexes compares this list with the stored
            // vertexes before assigning it.
            rtn.Add(endPoint);
            return rtn;
        }

        /// <summary>
        /// コンテナに乗っている情報から接続性を再作成
        /// ※実用性を考慮して限定的に利用すること
        /// </summary>
        /// <param name="container">コンテナ</param>
        /// <param name="junction">フロー線接続点</param>
        public static void ConnectJuction(VAirflowContainer container, VAirflowJunction junction)
        {
            // The junction's position is resolved once through the container and then compared
            // with == against each candidate end.
            var junctionPoint = container.GetJunctionPoint(junction);

            // This only matches lines on the junction's sheet whose end is still unlinked and
            // whose last vertex equals that position, so lines already linked elsewhere keep their
            // link.
            var matchtedEndTopLines = container.Lines.Where((l) => {
                return ((l.SheetUid == junction.SheetUid) && (!l.EndJunctionUid.HasValue) && (l.EndTop == junctionPoint));
            });
            // The query runs as this loop enumerates it, and each assignment goes through the
            // recorded EndJunctionUid setter.
            foreach (var line in matchtedEndTopLines) {
                line.EndJunctionUid = junction.Uid;
            }

            // Start ends are matched in a separate pass, so a line whose first and last vertexes
            // both sit on the point is linked at both ends.
            var matchtedStartTopLines = container.Lines.Where((l) => {
                return ((l.SheetUid == junction.SheetUid) && (!l.StartJunctionUid.HasValue) && (l.StartTop == junctionPoint));
            });
            foreach (var line in matchtedStartTopLines) {
                line.StartJunctionUid = junction.Uid;
            }
        }

        /// <summary>
        /// フロー線接続点の位置変更後に、
        /// 該当のフロー線接続点に接続しているフロー線ラインの再作成
        /// </summary>
        /// <param name="container">フローコンテナ</param>
        /// <param name="junction">フロー線接続点</param>
        /// <param name="exclusionLines">ラインの再作成から除外するフロー線ラインのリスト</param>
        public static void ReCreateLineVertexes(VAirflowContainer container, VAirflowJunction junction, List<VAirflowLine> exclusionLines = null)
        {
            // ToList takes the list of connected lines before any Vertexes is reassigned in the
            // loop.
            var connectedLines = container.GetConnectedLines(junction).ToList();
            foreach (var line in connectedLines) {
                // Exclusions are matched with List.Contains, which compares references here
                // because this class defines no Equals of its own.
                if (exclusionLines == null || !exclusionLines.Contains(line)) {
                    // The start defaults to the stored first vertex, so a line with an unlinked or
                    // unresolvable start keeps it and is routed as a free end. First and Last
                    // throw on an empty sequence, so each line needs at least one vertex.
                    var startPoint = line.Vertexes.First();
                    VAirflowJunction startJunction = null;
                    if (line.StartJunctionUid.HasValue) {
                        var startJunctionUid = line.StartJunctionUid.Value;
                        // The passed junction is used directly when its own Uid matches, and any
                        // other Uid is looked up in container.Junctions; a lookup miss leaves
                        // startJunction null.
                        startJunction = (startJunctionUid == junction.Uid) ? junction : container.Junctions.TryItem(startJunctionUid);
                        if (startJunction != null) {
                            startPoint = container.GetJunctionPoint(startJunction);
                        }
                    }
                
                    // The end is resolved the same way, from the stored last vertex and
                    // EndJunctionUid.
                    var endPoint = line.Vertexes.Last();
                    VAirflowJunction endJunction = null;
                    if (line.EndJunctionUid.HasValue) {
                        var endJunctionUid = line.EndJunctionUid.Value;
                        endJunction = (endJunctionUid == junction.Uid) ? junction : container.Junctions.TryItem(endJunctionUid);
                        if (endJunction != null) {
                            endPoint = container.GetJunctionPoint(endJunction);
                        }
                    }

                    // The container-aware overload builds the whole route, so every stored
                    // interior vertex is replaced by the generated bends.
                    var newLineVertexes = CreateLineVertexes(container, startPoint, endPoint, startJunction, endJunction);
                    // SequenceEqual compares point by point with VAirflowPoint's default equality.
                    // An identical route skips the setter, so no SetNewValue call is made and
                    // Bounds is not recomputed.
                    if (!line.Vertexes.SequenceEqual(newLineVertexes)) {
                        line.Vertexes = newLineVertexes;
                    }
                }
            }
        }
    }
}
