/*
 * Models drawing objects whose geometry is a few defining points in world coordinates, with each
 * shape type turning those points into an outline point list (WorkDatas) on every read. The
 * bounding box, pin, width, height, drawing and hit testing are all derived from that outline, so
 * subclasses mostly change only WorkDatas, Closed or Fillable. Moving and scaling transform the
 * defining points and function points; circle and arc also rescale their radius, and a group
 * forwards the same call to its children. Drawing converts the outline to device points, fills it
 * and then strokes it, and hit testing checks the bounding box, then the edges, then the inside.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belnedex.DrawingObjects
{
	/// <summary>A point a shape offers to others, e.g. where a line end may attach.</summary>
	public class SdoFunctionPoint
	{
		public SdoFunctionPoint(SdoFunctionPointTypes type, SdoPoint location)
		{
		Type = type;
		Location = location;
		}

		public SdoFunctionPointTypes Type { get; private set; }
		/// <summary>
		/// Internally settable so that MoveOffset and ChangeScale can carry function points along
		/// with the shape.
		/// </summary>
		public SdoPoint Location { get; internal set; }
	}

	public class SdoShapeEditHandle
	{
		public SdoShapeEditHandle(SdoShapeEditHandleTypes handleType, SdoPoint point)
		{
		HandleType = handleType;
		Point = point;
		}

		public SdoShapeEditHandleTypes HandleType { get; private set; }
		public SdoPoint Point { get; private set; }
	}

	/// <summary>Line widths in world units used instead of LineWidth when printing; empty means LineWidth.</summary>
	public class SdoLinePrintWidth
	{
		/// <summary>
		/// CreatePen reads only the first item when printing; CloneShape copies the whole list.
		/// </summary>
		public List<double> Items { get; private set; } = new List<double>();
	}

	/// <summary>
	/// A drawing object. Its geometry is held in world coordinates; Pin is the point of its
	/// bounding box chosen by PinType, and setting Pin moves the shape there. Line and fill
	/// colours that are empty fall back to the layer's draw colour, then to black.
	/// </summary>
	public abstract class SdoShape
	{
		/// <summary>Defining points of the geometry, in world coordinates.</summary>
		protected SdoPointCollection _points = new SdoPointCollection();
		/// <summary>
		/// Collection that holds the shape; null while the shape is in none, which makes Page null
		/// and ZOrder a no-op.
		/// </summary>
		internal SdoShapeCollection _collection;
		/// <summary>
		/// Group holding this shape; TopMost walks these links and ParentShapeKey reports -1 when
		/// it is null.
		/// </summary>
		internal SdoShape _parent;
		private SdoLayer _layer;
		/// <summary>
		/// -1 means no layer chosen; the Layer getter then falls back to the page's first layer.
		/// </summary>
		private int _layerKey = -1;
		private SdoShapePinTypes _pinType = SdoShapePinTypes.CenterMiddle;

		protected SdoShape()
		{
		// -1 marks a shape without a key; CloneShape resets copies to -1 as well.
		Key = -1;
		LineDraw = true;
		// Empty colours are not drawn as such: GetLineColor falls back for the line, and Draw
		// skips the fill when FillColor is empty.
		LineColor = Color.Empty;
		LineStyle = DashStyle.Solid;
		FillColor = Color.Empty;
		LinePrintWidth = new SdoLinePrintWidth();
		FunctionPoints = new List<SdoFunctionPoint>();
		}

		public abstract SdoShapeTypes ShapeType { get; }

		public int Key { get; internal set; }
		public object Tag { get; set; }
		public SdoPage Page { get { return _collection != null ? _collection.Page : null; } }

		public int ParentShapeKey { get { return _parent != null ? _parent.Key : -1; } }
		/// <summary>The shape moves with its parent but may also be moved alone.</summary>
		public bool ParentAsync { get; set; }
		public SdoShapeNonSnapFlags NonSnapFlags { get; set; }
		public List<SdoFunctionPoint> FunctionPoints { get; private set; }
		public virtual List<SdoShapeEditHandle> EditHandles { get { return null; } }

		/// <summary>The layer of the shape; a key of -1 means the first layer of its page.</summary>
		public SdoLayer Layer
		{
			get
			{
			// Resolved lazily and cached; an unknown key falls back to Layers[0], and without a
			// page the result stays null until the shape is on one.
			if (_layer == null && Page != null)
				_layer = Page.Layers.ItemOfKey(_layerKey) ?? Page.Layers[0];
			return _layer;
			}
		}

		/// <summary>
		/// Before the layer can be resolved (no page), the stored key is reported instead.
		/// </summary>
		public int LayerKey { get { return Layer != null ? Layer.Key : _layerKey; } }

		internal void SetLayer(SdoLayer layer)
		{
		_layer = layer;
		// Keeps the key in step with the cached layer so LayerKey stays right when the layer is
		// set directly.
		_layerKey = layer != null ? layer.Key : -1;
		}

		internal void SetLayerKey(int layerKey)
		{
		_layerKey = layerKey;
		// Clearing the cache makes the next Layer read resolve the new key against the page.
		_layer = null;
		}

		public bool LineDraw { get; set; }
		public Color LineColor { get; set; }
		public DashStyle LineStyle { get; set; }
		/// <summary>Line width in world units; 0 draws the thinnest line.</summary>
		public double LineWidth { get; set; }
		public SdoLinePrintWidth LinePrintWidth { get; private set; }
		public bool FillDraw { get; set; }
		public Color FillColor { get; set; }

		/// <summary>Outline points in world coordinates (recomputed from the geometry).</summary>
		public virtual SdoPointCollection WorkDatas { get { return new SdoPointCollection(_points); } }

		/// <summary>True when the outline is a closed polygon.</summary>
		public virtual bool Closed { get { return false; } }

		/// <summary>True when FillDraw fills the outline (closed shapes; polylines, closed implicitly).</summary>
		internal virtual bool Fillable { get { return Closed; } }

		/// <summary>
		/// Recomputed from WorkDatas on every read, so each call on a circle builds 64 outline
		/// points again.
		/// </summary>
		public virtual SdoRectRegion RectRegion { get { return WorkDatas.GetRectRegion(); } }

		public virtual SdoPoint Center { get { return RectRegion.Center; } }

		public virtual double Width
		{
			get { return RectRegion.Width; }
			set
			{
			// The new width becomes a scale factor about the pin: width 10 from x 0 to 10, centre
			// pin at 5, set to 25 gives factor 2.5 and x -7.5 to 17.5. A zero width is left
			// unchanged, since no factor can be derived from it.
			double w = Width;
			if (w > 0)
				ChangeScale(GetPinPosition(RectRegion, PinType), value / w, 1);
			}
		}

		public virtual double Height
		{
			get { return RectRegion.Height; }
			set
			{
			// Same as Width but on the vertical axis; a zero height is ignored.
			double h = Height;
			if (h > 0)
				ChangeScale(GetPinPosition(RectRegion, PinType), 1, value / h);
			}
		}

		public virtual SdoShapePinTypes PinType
		{
			get { return _pinType; }
			set { _pinType = value; }
		}

		public virtual SdoPoint Pin
		{
			get { return GetPinPosition(RectRegion, PinType); }
			set
			{
			// Moves by the difference between the wanted and current pin, so the pin point lands
			// exactly on value.
			SdoPoint p = Pin;
			MoveOffset(value.X - p.X, value.Y - p.Y);
			}
		}

		/// <summary>Offset from Pin to the position of pinType on the bounding box.</summary>
		public SdoPoint GetPinOffset(SdoShapePinTypes pinType)
		{
		SdoRectRegion r = RectRegion;
		// Both positions come from the same bounding box, so the offset depends only on its size
		// and the two pin types.
		return GetPinPosition(r, pinType).ToSubtract(GetPinPosition(r, PinType));
		}

		internal static SdoPoint GetPinPosition(SdoRectRegion r, SdoShapePinTypes pinType)
		{
		// Uses the enum value as a 3×3 grid read row by row: i % 3 picks X1, the middle or X2, and
		// i / 3 picks Y1, the middle or Y2. For example, 5 gives (X2, middle). This relies on the
		// enum values being laid out that way.
		int i = (int)pinType;
		double x = (i % 3) == 0 ? r.X1 : (i % 3) == 1 ? (r.X1 + r.X2) / 2 : r.X2;
		double y = (i / 3) == 0 ? r.Y1 : (i / 3) == 1 ? (r.Y1 + r.Y2) / 2 : r.Y2;
		return new SdoPoint(x, y);
		}

		/// <summary>The outline of the shape as a point list.</summary>
		public SdoPointCollection GetRegion()
		{
		return WorkDatas;
		}

		public void MoveOffset(SdoPoint offset)
		{
		MoveOffset(offset.X, offset.Y);
		}

		public void MoveOffset(double dx, double dy, bool refresh)
		{
		MoveOffset(dx, dy);
		if (refresh)
			Refresh();
		}

		public virtual void MoveOffset(double dx, double dy)
		{
		// Each location is read into a local, offset and written back, so the change reaches the
		// function point even if SdoPoint is a value type.
		_points.Offset(dx, dy);
		foreach (SdoFunctionPoint fp in FunctionPoints)
			{
			SdoPoint p = fp.Location;
			p.Offset(dx, dy);
			fp.Location = p;
			}
		}

		/// <summary>Scales the shape about basePoint by sx and sy.</summary>
		public virtual void ChangeScale(SdoPoint basePoint, double sx, double sy)
		{
		// Negative factors mirror the points across basePoint.
		for (int i = 0; i < _points.Count; i++)
			_points[i] = ScalePoint(_points[i], basePoint, sx, sy);
		foreach (SdoFunctionPoint fp in FunctionPoints)
			fp.Location = ScalePoint(fp.Location, basePoint, sx, sy);
		}

		internal static SdoPoint ScalePoint(SdoPoint p, SdoPoint basePoint, double sx, double sy)
		{
		// Example: p (4,2), base (1,1), sx 2, sy 3 gives (1+3×2, 1+1×3) = (7,4).
		return new SdoPoint(basePoint.X + (p.X - basePoint.X) * sx, basePoint.Y + (p.Y - basePoint.Y) * sy);
		}

		/// <summary>Recomputes what depends on the shape's settings (text size and the like).</summary>
		public virtual void Refresh()
		{
		}

		/// <summary>The outermost group holding this shape, or the shape itself.</summary>
		public SdoShape TopMost()
		{
		SdoShape s = this;
		while (s._parent != null)
			s = s._parent;
		return s;
		}

		/// <summary>All shapes below this one (children, their children ...), in a new list.</summary>
		public SdoShapeList GetAllChildShapeList()
		{
		SdoShapeList list = new SdoShapeList();
		// The base AddChildren adds nothing; the group override fills the list recursively.
		AddChildren(list);
		return list;
		}

		internal virtual void AddChildren(SdoShapeList list)
		{
		}

		/// <summary>Puts the shape at position index of its collection's drawing order (0 is drawn first).</summary>
		public void ZOrder(int index)
		{
		if (_collection != null)
			_collection.MoveTo(this, index);
		}

		/// <summary>Scrolls the page's screen view so that the shape's centre is in the middle.</summary>
		public void CenterVisible()
		{
		SdoPage page = Page;
		if (page == null)
			return;

		// Left is the centre minus half the view width in world units: view 800, scale 2, centre x
		// 100 gives left -100. Top adds half the height, so world Y grows upward on screen.
		SdoDevice device = page.ScreenDevice;
		SdoPoint c = Center;
		device.ViewWorldLeft = c.X - device.ViewDeviceWidth / device.Scale / 2;
		device.ViewWorldTop = c.Y + device.ViewDeviceHeight / device.Scale / 2;
		}

		internal virtual SdoShape CloneShape()
		{
		// MemberwiseClone shares every reference, so the next lines give the copy its own points,
		// print widths and function points. _layer, Tag and other reference members stay shared
		// with the source.
		SdoShape s = (SdoShape)MemberwiseClone();
		s._points = new SdoPointCollection(_points);
		s._collection = null;
		s._parent = null;
		s.Key = -1;
		s.LinePrintWidth = new SdoLinePrintWidth();
		s.LinePrintWidth.Items.AddRange(LinePrintWidth.Items);
		s.FunctionPoints = new List<SdoFunctionPoint>();
		foreach (SdoFunctionPoint fp in FunctionPoints)
			s.FunctionPoints.Add(new SdoFunctionPoint(fp.Type, fp.Location));
		return s;
		}

		#region 描画
		internal Color GetLineColor()
		{
		// Falls back from the shape's colour to the layer's draw colour, then to black.
		if (LineColor != Color.Empty)
			return LineColor;
		SdoLayer layer = Layer;
		if (layer != null && layer.DrawColor != Color.Empty)
			return layer.DrawColor;
		return Color.Black;
		}

		internal Pen CreatePen(SdoShapeDrawArgs d)
		{
		double worldWidth = LineWidth;
		// When printing, the first print width replaces LineWidth.
		if (d.Device.Printing && LinePrintWidth.Items.Count > 0)
			worldWidth = LinePrintWidth.Items[0];

		float width = 1;
		// Pages that do not draw line widths use 1-pixel pens. Otherwise the world width is
		// converted to device units with a minimum of 1, so a width of 0 still draws.
		if (d.Page == null || d.Page.LineWidthDraw)
			width = (float)Math.Max(1.0, d.Device.GetDeviceWidth(worldWidth));

		Pen pen = new Pen(GetLineColor(), width);
		pen.DashStyle = LineStyle;
		return pen;
		}

		internal PointF[] GetDevicePoints(SdoDevice device, SdoPointCollection points)
		{
		PointF[] result = new PointF[points.Count];
		for (int i = 0; i < points.Count; i++)
			result[i] = device.GetDevicePointF(points[i]);
		return result;
		}

		/// <summary>Draws the shape on the device of d.</summary>
		internal virtual void Draw(SdoShapeDrawArgs d)
		{
		// Fewer than two outline points gives nothing to stroke; circles and arcs always produce
		// more.
		SdoPointCollection work = WorkDatas;
		if (work.Count < 2)
			return;

		PointF[] pts = GetDevicePoints(d.Device, work);
		Graphics g = d.Device.Graph;
		// The fill is drawn before the outline so the line stays on top; a polygon fill needs at
		// least three points.
		if (Fillable && FillDraw && FillColor != Color.Empty && pts.Length > 2)
			{
			using (SolidBrush brush = new SolidBrush(FillColor))
				g.FillPolygon(brush, pts);
			}
		if (LineDraw)
			{
			using (Pen pen = CreatePen(d))
				{
				// Closed outlines are stroked back to the first point. An open polyline is still
				// filled as a polygon but stroked open.
				if (Closed)
					g.DrawPolygon(pen, pts);
				else
					g.DrawLines(pen, pts);
				}
			}
		}
		#endregion

		#region ヒットテスト
		/// <summary>True when the shape's outline (or its area, for closed shapes) touches r.</summary>
		internal virtual bool HitTest(SdoRectRegion r)
		{
		// The bounding box test quickly rejects shapes far from r before any edge is examined.
		if (RectRegion.IsContact(r) == false)
			return false;

		SdoPointCollection work = WorkDatas;
		foreach (SdoLine line in work.ToLineList(Closed))
			{
			if (SegmentTouches(line, r))
				return true;
			}
		// A one-point outline has no segments, so it hits only when r contains that point.
		if (work.Count == 1)
			return r.InPoint(work[0]);
		// Catches an r lying wholly inside a closed outline without touching any edge, tested by
		// r's centre.
		if (Closed && work.Count > 2)
			return InPolygon(work, r.Center);
		return false;
		}

		internal static bool SegmentTouches(SdoLine line, SdoRectRegion r)
		{
		// An end inside r is a hit even when the segment crosses no edge of r.
		if (r.InPoint(line.P1) || r.InPoint(line.P2))
			return true;

		// Corners run around r so that each pair c[i], c[(i+1)%4] is one edge.
		SdoPoint[] c = new SdoPoint[] { new SdoPoint(r.X1, r.Y1), new SdoPoint(r.X2, r.Y1), new SdoPoint(r.X2, r.Y2), new SdoPoint(r.X1, r.Y2) };
		// Receives the intersection point, which this test does not need.
		SdoPoint dummy = new SdoPoint();
		for (int i = 0; i < 4; i++)
			{
			if (line.IntersectLine(new SdoLine(c[i], c[(i + 1) % 4]), ref dummy))
				return true;
			}

		// A rectangle of no size is a point: it touches when it lies on the segment.
		if (r.IsEmpty)
			return DistanceToSegment(r.Center, line) < SdoPoint.IdenticalTolerance;
		return false;
		}

		internal static double DistanceToSegment(SdoPoint p, SdoLine line)
		{
		// Projects p onto the segment and clamps the parameter: segment (0,0)–(10,0) and p (13,4)
		// give t 1.3→1, q (10,0), distance 5.
		double vx = line.P2.X - line.P1.X;
		double vy = line.P2.Y - line.P1.Y;
		double len2 = vx * vx + vy * vy;
		// A zero-length segment gives t = 0, so the distance is measured to P1.
		double t = len2 > 0 ? ((p.X - line.P1.X) * vx + (p.Y - line.P1.Y) * vy) / len2 : 0;
		t = Math.Max(0, Math.Min(1, t));
		SdoPoint q = new SdoPoint(line.P1.X + vx * t, line.P1.Y + vy * t);
		return SdoTools.GetPointDistance(ref p, ref q);
		}

		internal static bool InPolygon(SdoPointCollection polygon, SdoPoint p)
		{
		bool inside = false;
		// Ray casting: j trails i so that every edge (i, j) is checked, including the closing
		// edge. Each edge crossing the horizontal line through p to its right flips inside. The
		// first condition ensures a.Y ≠ b.Y, so the division cannot be by zero.
		for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
			{
			SdoPoint a = polygon[i];
			SdoPoint b = polygon[j];
			if ((a.Y > p.Y) != (b.Y > p.Y) &&
				p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
				inside = !inside;
			}
		return inside;
		}
		#endregion
	}

	public class SdoLineShape : SdoShape
	{
		internal SdoLineShape(SdoPoint p1, SdoPoint p2)
		{
		// Both ends are defining points, so moving and scaling act on them directly.
		_points.Add(p1);
		_points.Add(p2);
		}

		public override SdoShapeTypes ShapeType { get { return SdoShapeTypes.線分; } }
	}

	public class SdoPolylineShape : SdoShape
	{
		private readonly bool _closed;

		internal SdoPolylineShape(IEnumerable<SdoPoint> points, bool closed)
		{
		_points.AddRange(points);
		_closed = closed;
		}

		public override SdoShapeTypes ShapeType { get { return _closed ? SdoShapeTypes.領域 : SdoShapeTypes.ポリライン; } }
		public override bool Closed { get { return _closed; } }
		/// <summary>
		/// Open polylines are fillable too; Draw then fills them as if closed.
		/// </summary>
		internal override bool Fillable { get { return true; } }

		public SdoVertexCornerTypes VertexCornerType { get; set; }
		/// <summary>Radius in world units of rounded corners.</summary>
		public double VertexCornerRadius { get; set; }

		/// <summary>With round corners, each inner vertex is replaced by a curve of VertexCornerRadius.</summary>
		public override SdoPointCollection WorkDatas
		{
			get
			{
			// Without round corners, a positive radius and an inner vertex, the plain points are
			// the outline.
			if (VertexCornerType != SdoVertexCornerTypes.Round || VertexCornerRadius <= 0 || _points.Count < 3)
				return base.WorkDatas;

			SdoPointCollection result = new SdoPointCollection();
			result.Add(_points[0]);
			for (int i = 1; i < _points.Count - 1; i++)
				{
				SdoPoint a = _points[i - 1];
				SdoPoint b = _points[i];
				SdoPoint c = _points[i + 1];
				double ab = SdoTools.GetPointDistance(ref a, ref b);
				double bc = SdoTools.GetPointDistance(ref b, ref c);
				// The radius is capped at half the shorter neighbouring edge so curves at adjacent
				// corners cannot overlap. For a (0,0), b (10,0), c (10,4) and radius 5: ab 10, bc
				// 4, r 2, p (8,0), q (10,2).
				double r = Math.Min(VertexCornerRadius, Math.Min(ab, bc) / 2);
				// A repeated point gives a zero edge length, so the vertex is kept as it is rather
				// than divided by zero.
				if (ab <= 0 || bc <= 0 || r <= 0)
					{
					result.Add(b);
					continue;
					}
				SdoPoint p = new SdoPoint(b.X + (a.X - b.X) / ab * r, b.Y + (a.Y - b.Y) / ab * r);
				SdoPoint q = new SdoPoint(b.X + (c.X - b.X) / bc * r, b.Y + (c.Y - b.Y) / bc * r);
				// Quadratic curve from p to q with b as control point.
				for (int k = 0; k <= 4; k++)
					{
					// t steps 0, 0.25 … 1, giving five curve points from p to q. The first and
					// last polyline points are never rounded, even on a closed outline, since only
					// inner vertices are visited.
					double t = k / 4.0;
					double u = 1 - t;
					result.Add(new SdoPoint(u * u * p.X + 2 * u * t * b.X + t * t * q.X,
						u * u * p.Y + 2 * u * t * b.Y + t * t * q.Y));
					}
				}
			result.Add(_points[_points.Count - 1]);
			return result;
			}
		}
	}

	public class SdoRectangleShape : SdoShape
	{
		internal SdoRectangleShape(double x1, double y1, double x2, double y2)
		{
		// Corners are added in ring order around the box, as Draw and InPolygon expect.
		SdoRectRegion r = new SdoRectRegion(x1, y1, x2, y2);
		_points.Add(new SdoPoint(r.X1, r.Y1));
		_points.Add(new SdoPoint(r.X2, r.Y1));
		_points.Add(new SdoPoint(r.X2, r.Y2));
		_points.Add(new SdoPoint(r.X1, r.Y2));
		}

		public override SdoShapeTypes ShapeType { get { return SdoShapeTypes.長方形; } }
		public override bool Closed { get { return true; } }
	}

	public class SdoCircleShape : SdoShape
	{
		/// <summary>
		/// The circle outline is approximated by 64 points.
		/// </summary>
		private const int Division = 64;
		private double _radius;

		internal SdoCircleShape(SdoPoint center, double radius)
		{
		// Only the centre is a defining point, so base moving and scaling move it while the radius
		// is kept apart.
		_points.Add(center);
		_radius = radius;
		}

		public override SdoShapeTypes ShapeType { get { return SdoShapeTypes.円; } }
		public override bool Closed { get { return true; } }
		/// <summary>
		/// Taken from the stored centre rather than the bounding box of the 64 points.
		/// </summary>
		public override SdoPoint Center { get { return _points[0]; } }
		public double Radius { get { return _radius; } }

		public override SdoPointCollection WorkDatas
		{
			get
			{
			SdoPointCollection result = new SdoPointCollection();
			SdoPoint c = _points[0];
			for (int i = 0; i < Division; i++)
				{
				double a = Math.PI * 2 * i / Division;
				result.Add(new SdoPoint(c.X + _radius * Math.Cos(a), c.Y + _radius * Math.Sin(a)));
				}
			return result;
			}
		}

		public override void ChangeScale(SdoPoint basePoint, double sx, double sy)
		{
		base.ChangeScale(basePoint, sx, sy);
		// Uneven factors are averaged so the shape stays a circle: sx 2, sy 4 multiplies the
		// radius by 3. Mirroring factors count by their size only.
		_radius *= (Math.Abs(sx) + Math.Abs(sy)) / 2;
		}
	}

	/// <summary>An arc of a circle, counter-clockwise from StartRadian to EndRadian.</summary>
	public class SdoArcShape : SdoShape
	{
		private const int Division = 32;
		private double _radius;

		internal SdoArcShape(SdoPoint center, double radius, double startRadian, double endRadian)
		{
		_points.Add(center);
		_radius = radius;
		StartRadian = startRadian;
		EndRadian = endRadian;
		}

		public override SdoShapeTypes ShapeType { get { return SdoShapeTypes.円弧; } }
		public double StartRadian { get; private set; }
		public double EndRadian { get; private set; }
		public double Radius { get { return _radius; } }

		private double Sweep
		{
			get
			{
			double s = EndRadian - StartRadian;
			// Brings the sweep into a positive span. Equal angles give a full turn, and start 3π/2
			// with end π/2 gives π.
			while (s <= 0)
				s += Math.PI * 2;
			return s;
			}
		}

		private SdoPoint PointAt(double a)
		{
		SdoPoint c = _points[0];
		return new SdoPoint(c.X + _radius * Math.Cos(a), c.Y + _radius * Math.Sin(a));
		}

		public override SdoPointCollection WorkDatas
		{
			get
			{
			SdoPointCollection result = new SdoPointCollection();
			double sweep = Sweep;
			// Division + 1 points, so both end angles are included (33 points).
			for (int i = 0; i <= Division; i++)
				result.Add(PointAt(StartRadian + sweep * i / Division));
			return result;
			}
		}

		public override List<SdoShapeEditHandle> EditHandles
		{
			get
			{
			// Centre handle first, then the start end and the end end, computed from the current
			// radius.
			return new List<SdoShapeEditHandle>
				{
				new SdoShapeEditHandle(SdoShapeEditHandleTypes.中心点, _points[0]),
				new SdoShapeEditHandle(SdoShapeEditHandleTypes.端点, PointAt(StartRadian)),
				new SdoShapeEditHandle(SdoShapeEditHandleTypes.端点, PointAt(EndRadian)),
				};
			}
		}

		public override void ChangeScale(SdoPoint basePoint, double sx, double sy)
		{
		base.ChangeScale(basePoint, sx, sy);
		// Scales the radius as SdoCircleShape does: by the mean of the factors' absolute values.
		_radius *= (Math.Abs(sx) + Math.Abs(sy)) / 2;
		}
	}

	public class SdoImageShape : SdoShape
	{
		internal SdoImageShape(SdoPoint location, SdoSize size, Image image)
		{
		_points.Add(location);
		// The second point is the opposite corner, so scaling both points resizes the image box.
		_points.Add(new SdoPoint(location.X + size.Width, location.Y + size.Height));
		Image = image;
		LineDraw = false;
		}

		public override SdoShapeTypes ShapeType { get { return SdoShapeTypes.イメージ; } }
		public override bool Closed { get { return true; } }
		public Image Image { get; set; }

		public override SdoPointCollection WorkDatas
		{
			get
			{
			// Rebuilt as a four-corner ring so Closed, hit testing and the fill see a rectangle in
			// any corner order.
			SdoRectRegion r = new SdoRectRegion(_points[0], _points[1]);
			return new SdoPointCollection(new SdoPoint[] { new SdoPoint(r.X1, r.Y1), new SdoPoint(r.X2, r.Y1), new SdoPoint(r.X2, r.Y2), new SdoPoint(r.X1, r.Y2) });
			}
		}

		internal override void Draw(SdoShapeDrawArgs d)
		{
		if (Image != null)
			{
			SdoRectRegion r = RectRegion;
			// Taking (X1,Y2) and (X2,Y1) gives a positive device width and height when world Y
			// grows upward, as CenterVisible assumes.
			PointF p1 = d.Device.GetDevicePointF(new SdoPoint(r.X1, r.Y2));
			PointF p2 = d.Device.GetDevicePointF(new SdoPoint(r.X2, r.Y1));
			d.Device.Graph.DrawImage(Image, new RectangleF(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y));
			}
		// Draws the frame over the image only when LineDraw is set, which the constructor turns
		// off.
		base.Draw(d);
		}
	}

	/// <summary>
	/// A group of shapes. The children stay in the page's collection (drawn there) and move and
	/// scale with the group; the group itself draws nothing.
	/// </summary>
	public class SdoGroupShape : SdoShape
	{
		/// <summary>
		/// Children stay in the page's collection as well; this list only drives group-wide moves,
		/// scales, refreshes and hit tests.
		/// </summary>
		internal List<SdoShape> _children = new List<SdoShape>();

		internal SdoGroupShape()
		{
		}

		public override SdoShapeTypes ShapeType { get { return SdoShapeTypes.グループ; } }

		internal override SdoShape CloneShape()
		{
		SdoGroupShape g = (SdoGroupShape)base.CloneShape();
		// A cloned group starts with no children; the copies share none of the source's children.
		g._children = new List<SdoShape>();
		return g;
		}
		public override bool Closed { get { return true; } }

		public override SdoRectRegion RectRegion
		{
			get
			{
			if (_children.Count == 0)
				return new SdoRectRegion();
			// With no children an empty default region is returned. Otherwise the region starts at
			// the first child and is widened by every child's box.
			SdoRectRegion r = _children[0].RectRegion;
			foreach (SdoShape child in _children)
				r.AddMaxMin(child.RectRegion);
			return r;
			}
		}

		public override SdoPointCollection WorkDatas
		{
			get
			{
			SdoRectRegion r = RectRegion;
			return new SdoPointCollection(new SdoPoint[] { new SdoPoint(r.X1, r.Y1), new SdoPoint(r.X2, r.Y1), new SdoPoint(r.X2, r.Y2), new SdoPoint(r.X1, r.Y2) });
			}
		}

		public override void MoveOffset(double dx, double dy)
		{
		// The base call moves the group's own points and function points; the loop then moves each
		// child, and nested groups recurse.
		base.MoveOffset(dx, dy);
		foreach (SdoShape child in _children)
			child.MoveOffset(dx, dy);
		}

		public override void ChangeScale(SdoPoint basePoint, double sx, double sy)
		{
		base.ChangeScale(basePoint, sx, sy);
		foreach (SdoShape child in _children)
			child.ChangeScale(basePoint, sx, sy);
		}

		public override void Refresh()
		{
		// Only children are refreshed; the group has no settings of its own to recompute.
		foreach (SdoShape child in _children)
			child.Refresh();
		}

		internal override void AddChildren(SdoShapeList list)
		{
		foreach (SdoShape child in _children)
			{
			// Pre-order: each child is added before its own descendants.
			list.Add(child);
			child.AddChildren(list);
			}
		}

		/// <summary>
		/// Children are drawn by the page's collection, so drawing here would paint them twice.
		/// </summary>
		internal override void Draw(SdoShapeDrawArgs d)
		{
		}

		internal override bool HitTest(SdoRectRegion r)
		{
		// The group's own box is not tested: a point in a gap between children does not hit the
		// group.
		foreach (SdoShape child in _children)
			{
			if (child.HitTest(r))
				return true;
			}
		return false;
		}
	}
}
