using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Belnedex.DrawingObjects.BaseCollections;

namespace Belnedex.DrawingObjects
{
	/// <summary>A plain list of shapes (a selection, a search result, shapes to group or copy).</summary>
	public class SdoShapeList : List<SdoShape>
	{
		public SdoShapeList()
		{
		}

		public SdoShapeList(IEnumerable<SdoShape> shapes)
			: base(shapes)
		{
		}

		public SdoShapeList(SdoShape shape)
		{
		Add(shape);
		}

		/// <summary>Bounding rectangle of the shapes; an empty list gives an empty rectangle.</summary>
		public SdoRectRegion GetRangeRect()
		{
		return SdoShapeCollection.GetRangeRect(this);
		}
	}

	/// <summary>
	/// The shapes of a page (or of its front or back view layer), in drawing order. Keys are
	/// unique within the page.
	/// </summary>
	public class SdoShapeCollection : SdoKeyedCollectionBase<SdoShape>
	{
		public SdoShapeCollection(SdoPage page)
		{
		Page = page;
		}

		public SdoPage Page { get; private set; }

		protected override int GetKey(SdoShape item)
		{
		return item.Key;
		}

		/// <summary>The shape with the key.</summary>
		public SdoShape this[int key]
		{
			get
			{
			SdoShape s = ItemOfKey(key);
			if (s == null)
				throw new KeyNotFoundException("shape key " + key);
			return s;
			}
		}

		/// <summary>The shape with the key, or null.</summary>
		public SdoShape TryItem(int key)
		{
		return ItemOfKey(key);
		}

		public bool Contains(int key)
		{
		return ContainsKey(key);
		}

		public bool Contains(SdoShape shape)
		{
		return shape != null && ItemOfKey(shape.Key) == shape;
		}

		#region 追加
		private T AddShape<T>(T shape, int layerKey) where T : SdoShape
		{
		shape.Key = Page != null ? Page.NewShapeKey() : Count;
		shape._collection = this;
		shape.SetLayerKey(layerKey);
		AddItem(shape);
		return shape;
		}

		private SdoShape AddShapeOnLayer(SdoShape shape, SdoLayer layer)
		{
		AddShape(shape, -1);
		shape.SetLayer(layer);
		return shape;
		}

		public SdoLineShape AddLine(double x1, double y1, double x2, double y2, int layerKey = -1)
		{
		return AddShape(new SdoLineShape(new SdoPoint(x1, y1), new SdoPoint(x2, y2)), layerKey);
		}

		public SdoLineShape AddLine(SdoPoint p1, SdoPoint p2, int layerKey = -1)
		{
		return AddShape(new SdoLineShape(p1, p2), layerKey);
		}

		public SdoPolylineShape AddPolyline(SdoPointCollection points, bool closed, int layerKey = -1)
		{
		return AddShape(new SdoPolylineShape(points, closed), layerKey);
		}

		public SdoRectangleShape AddRectangle(double x1, double y1, double x2, double y2, int layerKey = -1)
		{
		return AddShape(new SdoRectangleShape(x1, y1, x2, y2), layerKey);
		}

		public SdoRectangleShape AddRectangle(SdoPoint p1, SdoPoint p2, int layerKey = -1)
		{
		return AddShape(new SdoRectangleShape(p1.X, p1.Y, p2.X, p2.Y), layerKey);
		}

		public SdoCircleShape AddCircle(double centerX, double centerY, double radius, int layerKey = -1)
		{
		return AddShape(new SdoCircleShape(new SdoPoint(centerX, centerY), radius), layerKey);
		}

		public SdoCircleShape AddCircle(SdoPoint center, double radius, int layerKey = -1)
		{
		return AddShape(new SdoCircleShape(center, radius), layerKey);
		}

		public SdoArcShape AddArc(SdoPoint center, double radius, double startRadian, double endRadian, int layerKey = -1)
		{
		return AddShape(new SdoArcShape(center, radius, startRadian, endRadian), layerKey);
		}

		public SdoTextShape AddText(double x, double y, string text, int layerKey = -1)
		{
		return AddShape(new SdoTextShape(new SdoPoint(x, y), text), layerKey);
		}

		public SdoTextShape AddText(SdoPoint p, string text, int layerKey = -1)
		{
		return AddShape(new SdoTextShape(p, text), layerKey);
		}

		/// <summary>An image whose lower-left corner is at location.</summary>
		public SdoImageShape AddImage(SdoPoint location, SdoSize size, Image image, int layerKey = -1)
		{
		return AddShape(new SdoImageShape(location, size, image), layerKey);
		}

		/// <summary>
		/// Groups the top-level shapes of the list (shapes not yet in this collection are added
		/// first). Shapes already in a group stay in theirs.
		/// </summary>
		public SdoGroupShape AddGroup(SdoShapeList shapes, int layerKey = -1)
		{
		SdoGroupShape group = AddShape(new SdoGroupShape(), layerKey);
		foreach (SdoShape s in shapes.ToList())
			{
			if (s == group || s._parent != null)
				continue;
			if (Contains(s) == false)
				AddShape(s, s.LayerKey);
			s._parent = group;
			group._children.Add(s);
			}
		return group;
		}
		#endregion

		#region 複写
		/// <summary>
		/// Copies shape and everything below it into this collection. With layer, all copies go
		/// on that layer (a layer of another page is matched by name); without, each copy goes on
		/// the layer named as its original's. A name missing from this page is, when addLayer is
		/// set, created and added to layers (else the first layer is used). Returns the copy of shape
		/// followed by the copies below it.
		/// </summary>
		public SdoShapeList AddShapeCopy(SdoShape shape, SdoLayer layer, ref List<SdoLayer> layers, bool addLayer)
		{
		if (layers == null)
			layers = new List<SdoLayer>();

		SdoShapeList result = new SdoShapeList();
		CopyShape(shape, null, layer, layers, addLayer, result);
		return result;
		}

		/// <summary>Copies each top-level shape of shapes (with its children) into this collection.</summary>
		public SdoShapeList AddShapesCopy(IEnumerable<SdoShape> shapes, SdoLayer layer, ref List<SdoLayer> layers)
		{
		if (layers == null)
			layers = new List<SdoLayer>();

		SdoShapeList result = new SdoShapeList();
		List<SdoShape> source = shapes.ToList();
		foreach (SdoShape s in source)
			{
			if (s._parent != null && source.Contains(s._parent))
				continue;
			CopyShape(s, null, layer, layers, true, result);
			}
		return result;
		}

		private SdoShape CopyShape(SdoShape source, SdoGroupShape parent, SdoLayer layer, List<SdoLayer> layers, bool addLayer, SdoShapeList result)
		{
		SdoShape copy = source.CloneShape();
		AddShapeOnLayer(copy, ResolveLayer(layer ?? source.Layer, layers, addLayer));
		result.Add(copy);
		if (parent != null)
			{
			copy._parent = parent;
			parent._children.Add(copy);
			}

		SdoGroupShape sourceGroup = source as SdoGroupShape;
		if (sourceGroup != null)
			{
			SdoGroupShape copyGroup = (SdoGroupShape)copy;
			foreach (SdoShape child in sourceGroup._children)
				CopyShape(child, copyGroup, layer, layers, addLayer, result);
			}
		return copy;
		}

		private SdoLayer ResolveLayer(SdoLayer layer, List<SdoLayer> layers, bool addLayer)
		{
		if (Page == null)
			return layer;
		if (layer == null)
			return Page.Layers[0];
		if (Page.Layers.ItemOfKey(layer.Key) == layer)
			return layer;

		SdoLayer found = Page.Layers.ItemOfText(layer.Text);
		if (found == null && addLayer)
			{
			found = Page.Layers.Add(layer.Text);
			found.DrawColor = layer.DrawColor;
			found.Enabled = layer.Enabled;
			found.PointSearch = layer.PointSearch;
			layers.Add(found);
			}
		return found ?? Page.Layers[0];
		}
		#endregion

		#region 削除・順序
		/// <summary>Removes the shape and everything below it.</summary>
		public bool Remove(SdoShape shape)
		{
		if (Contains(shape) == false)
			return false;

		foreach (SdoShape child in shape.GetAllChildShapeList())
			{
			RemoveItem(child);
			child._collection = null;
			}
		if (shape._parent != null)
			{
			((SdoGroupShape)shape._parent)._children.Remove(shape);
			shape._parent = null;
			}
		RemoveItem(shape);
		shape._collection = null;
		if (Page != null)
			Page.Selection.Remove(shape);
		return true;
		}

		public void Clear()
		{
		foreach (SdoShape s in this)
			s._collection = null;
		ClearItems();
		if (Page != null && Page.Shapes == this)
			Page.Selection.Clear();
		}

		public void RemoveAll()
		{
		Clear();
		}

		internal void MoveTo(SdoShape shape, int index)
		{
		if (RemoveItem(shape))
			InsertItem(Math.Max(0, Math.Min(index, Count)), shape);
		}

		/// <summary>Moves shape in the drawing order to just in front of target.</summary>
		public void SetOrderFront(SdoShape shape, SdoShape target)
		{
		if (shape == target || Contains(shape) == false || Contains(target) == false)
			return;
		RemoveItem(shape);
		InsertItem(IndexOf(target) + 1, shape);
		}
		#endregion

		#region 範囲・検索
		internal static SdoRectRegion GetRangeRect(IEnumerable<SdoShape> shapes)
		{
		bool first = true;
		SdoRectRegion r = new SdoRectRegion();
		foreach (SdoShape s in shapes)
			{
			if (s is SdoGroupShape && ((SdoGroupShape)s)._children.Count == 0)
				continue;
			if (first)
				r = s.RectRegion;
			else
				r.AddMaxMin(s.RectRegion);
			first = false;
			}
		return r;
		}

		/// <summary>Bounding rectangle of all shapes.</summary>
		public SdoRectRegion GetAllRangeRect()
		{
		return GetRangeRect(this);
		}

		public SdoRectRegion GetRangeRect()
		{
		return GetRangeRect(this);
		}

		/// <summary>Top-level shapes that touch r, front-most first.</summary>
		public SdoShapeList SearchShapeList(SdoRectRegion r)
		{
		SdoShapeList result = new SdoShapeList();
		foreach (SdoShape s in this.Reverse())
			{
			if (s._parent == null && s.HitTest(r))
				result.Add(s);
			}
		return result;
		}

		/// <summary>Top-level shapes lying wholly inside r, in drawing order.</summary>
		public SdoShapeList GetRectInVisibleShapeList(ref SdoRectRegion r)
		{
		SdoShapeList result = new SdoShapeList();
		foreach (SdoShape s in this)
			{
			if (s._parent != null)
				continue;
			SdoRectRegion sr = s.RectRegion;
			if (r.InPoint(sr.ToPoint1()) && r.InPoint(sr.ToPoint2()))
				result.Add(s);
			}
		return result;
		}

		/// <summary>Moves every top-level shape (and so all shapes) by dx, dy.</summary>
		public void MoveOffset(double dx, double dy)
		{
		foreach (SdoShape s in this)
			{
			if (s._parent == null)
				s.MoveOffset(dx, dy);
			}
		}

		public void RefreshAll()
		{
		foreach (SdoShape s in this)
			s.Refresh();
		}
		#endregion

		#region 機能点
		/// <summary>Keys of the shapes that have function points.</summary>
		public List<int> FunctionPointShapeKeys
		{
			get { return this.Where(s => s.FunctionPoints.Count > 0).Select(s => s.Key).ToList(); }
		}

		/// <summary>True when a shape holds a starting point (the point that lines up linked pages).</summary>
		public bool IsStartingPoint()
		{
		return this.Any(s => s.FunctionPoints.Any(fp => fp.Type == SdoFunctionPointTypes.StartingPoint));
		}

		/// <summary>The first starting point of the shapes; the origin when there is none.</summary>
		public SdoPoint StartingPoint
		{
			get
			{
			foreach (SdoShape s in this)
				{
				foreach (SdoFunctionPoint fp in s.FunctionPoints)
					{
					if (fp.Type == SdoFunctionPointTypes.StartingPoint)
						return fp.Location;
					}
				}
			return new SdoPoint();
			}
		}

		/// <summary>
		/// Draws the connect points of these shapes as small circles (shapeOnly leaves out the
		/// starting points). With horizontalVertical, draws instead the horizontal and vertical
		/// guide lines through each connect point, across the view.
		/// </summary>
		public void DrawPageLinkConnectPoints(SdoShapeDrawArgs d, bool shapeOnly, bool horizontalVertical)
		{
		SdoDevice device = d.Device;
		using (Pen pen = new Pen(Color.Blue))
			{
			foreach (SdoShape s in this)
				{
				if (s.Layer != null && s.Layer.FunctionPointsVisible == false)
					continue;
				foreach (SdoFunctionPoint fp in s.FunctionPoints)
					{
					if (shapeOnly && fp.Type != SdoFunctionPointTypes.ConnectPoint)
						continue;
					PointF p = device.GetDevicePointF(fp.Location);
					if (horizontalVertical)
						{
						device.Graph.DrawLine(pen, 0, p.Y, device.ViewDeviceWidth, p.Y);
						device.Graph.DrawLine(pen, p.X, 0, p.X, device.ViewDeviceHeight);
						}
					else
						{
						device.Graph.DrawEllipse(pen, p.X - 3, p.Y - 3, 6, 6);
						}
					}
				}
			}
		}
		#endregion

		#region 描画
		internal void Draw(SdoShapeDrawArgs d)
		{
		foreach (SdoShape s in this)
			s.Draw(d);
		}

		/// <summary>Draws the shapes as if moved by dx, dy (the shapes themselves stay).</summary>
		public void DrawMoving(SdoShapeDrawArgs d, double dx, double dy)
		{
		SdoDevice device = d.Device;
		double left = device.ViewWorldLeft;
		double top = device.ViewWorldTop;
		device.ViewWorldLeft = left - dx;
		device.ViewWorldTop = top - dy;
		try
			{
			Draw(d);
			}
		finally
			{
			device.ViewWorldLeft = left;
			device.ViewWorldTop = top;
			}
		}
		#endregion
	}
}
