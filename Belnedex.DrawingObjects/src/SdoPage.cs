using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Belnedex.DrawingObjects
{
	/// <summary>
	/// A drawing page: layers, shapes (with a back and a front view layer of shapes that are not
	/// part of the drawing), a paper, and a screen device whose bitmap holds the page as last
	/// drawn. A WinForms control set as WindowClient shows that bitmap and feeds the page its
	/// mouse: a left drag selects shapes on enabled layers, and MouseDown/MouseUp are raised
	/// with world locations.
	/// </summary>
	public partial class SdoPage : IDisposable
	{
		private const int DefaultClientWidth = 640;
		private const int DefaultClientHeight = 480;

		private readonly SdoRoot _root;
		private readonly SdoShapeCollection _shapes;
		private readonly SdoDevice _screenDevice;
		private readonly SdoMouseActionDrawArgs _mouseActionDrawArgs;
		private int _nextShapeKey;

		// 移動・貼り付けアクション
		private SdoShapeCollection _activeActionShapes;
		private SdoPoint _pasteShapesPin;
		private SdoPoint _actionMouseMoveLocation;
		private readonly Dictionary<SdoShape, SdoLineTipConnectionInfo[]> _actionMouseMoveLineTipConnectionInfoDic =
			new Dictionary<SdoShape, SdoLineTipConnectionInfo[]>();

		private Control _windowClient;
		private MouseButtons _mouseDownButton = MouseButtons.None;
		private SdoPoint _mouseDownLocation;
		private bool _disposed;

		public SdoPage(SdoRoot root)
			: this(root, new Size(DefaultClientWidth, DefaultClientHeight))
		{
		}

		public SdoPage(SdoRoot root, Size clientSize)
		{
		_root = root;
		Layers = new SdoLayerCollection();
		_shapes = new SdoShapeCollection(this);
		ViewFrontShapes = new SdoShapeCollection(this);
		ViewBackShapes = new SdoShapeCollection(this);
		Selection = new SdoShapeList();
		_screenDevice = new SdoDevice(clientSize);
		// The world origin starts at the lower-left corner of the screen.
		_screenDevice.ViewWorldTop = _screenDevice.ViewDeviceHeight;
		_mouseActionDrawArgs = new SdoMouseActionDrawArgs(this, _screenDevice);

		PaperKey = SdoPaperKeys.None;
		PaperOrientation = SdoPaperOrientations.Landscape;
		PaperScale = 1;
		PaperVisible = true;
		PaperMarginPixel = new Point(10, 10);
		LineWidthDraw = true;
		WindowScrollbarVisible = true;
		ActionSearchPointEnabled = true;
		IsAutoLineTipConnection = true;
		DefaultScreenImageZoomQuality = new ImageZoomQuality();
		}

		public SdoRoot Root { get { return _root; } }
		public SdoLayerCollection Layers { get; private set; }
		public SdoShapeCollection Shapes { get { return _shapes; } }
		/// <summary>Shapes drawn over the drawing, e.g. guides; not part of it.</summary>
		public SdoShapeCollection ViewFrontShapes { get; private set; }
		/// <summary>Shapes drawn under the drawing, e.g. frames; not part of it.</summary>
		public SdoShapeCollection ViewBackShapes { get; private set; }
		/// <summary>Shapes selected with the page's own mouse selection.</summary>
		public SdoShapeList Selection { get; private set; }
		public SdoDevice ScreenDevice { get { return _screenDevice; } }
		public SdoEnvironmentColors EnvironmentColors { get { return _root.EnvironmentColors; } }

		/// <summary>The object (a view) that shows this page, set by that view.</summary>
		public object OwnerContainer { get; set; }

		#region 用紙
		public SdoPaperKeys PaperKey { get; set; }
		public SdoPaperOrientations PaperOrientation { get; set; }
		/// <summary>World units per paper millimetre.</summary>
		public double PaperScale { get; set; }
		/// <summary>The paper size in millimetres when PaperKey names no paper.</summary>
		public Size PaperOriginalSize { get; set; }
		public bool PaperVisible { get; set; }
		/// <summary>Pixels left around the paper by ZoomAll.</summary>
		public Point PaperMarginPixel { get; set; }

		/// <summary>Paper size in world units: the paper of PaperKey (or PaperOriginalSize) times PaperScale.</summary>
		public SdoSize PaperWorldSize
		{
			get
			{
			Size size = PaperOriginalSize;
			SdoPaper paper;
			if (SdoConstants.Papers.TryGetValue(PaperKey, out paper))
				size = paper.GetSize(PaperOrientation);
			return new SdoSize(size.Width * PaperScale, size.Height * PaperScale);
			}
		}
		#endregion

		#region 表示設定
		public bool GridVisible { get; set; }
		/// <summary>Lines are drawn at their LineWidth; otherwise every line is one pixel.</summary>
		public bool LineWidthDraw { get; set; }
		public bool WindowScrollbarVisible { get; set; }
		public ImageZoomQuality DefaultScreenImageZoomQuality { get; set; }
		/// <summary>Mouse actions snap moved points to nearby points.</summary>
		public bool ActionSearchPointEnabled { get; set; }
		/// <summary>Line ends that snap to a connect point get attached to it.</summary>
		public bool IsAutoLineTipConnection { get; set; }
		#endregion

		internal int NewShapeKey()
		{
		return _nextShapeKey++;
		}

		#region 描画
		/// <summary>Makes the screen device as large as the window client (or the size given at creation).</summary>
		public void Activate()
		{
		if (_windowClient != null)
			_screenDevice.Resize(_windowClient.ClientSize);
		}

		/// <summary>Draws the page on its screen device and refreshes the window client.</summary>
		public void Draw()
		{
		Draw(_screenDevice);
		if (_windowClient != null)
			_windowClient.Invalidate();
		}

		/// <summary>Draws the page on device: paper, back view shapes, shapes, front view shapes.</summary>
		public void Draw(SdoDevice device)
		{
		Graphics g = device.Graph;
		SdoShapeDrawArgs d = new SdoShapeDrawArgs(this, device);

		if (device.Printing == false)
			{
			if (PaperVisible)
				{
				g.Clear(EnvironmentColors.Background);
				SdoSize paper = PaperWorldSize;
				PointF p1 = device.GetDevicePointF(new SdoPoint(0, paper.Height));
				PointF p2 = device.GetDevicePointF(new SdoPoint(paper.Width, 0));
				RectangleF rect = new RectangleF(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
				using (SolidBrush brush = new SolidBrush(EnvironmentColors.Paper))
					g.FillRectangle(brush, rect);
				if (EnvironmentColors.PaperBorder.A > 0)
					{
					using (Pen pen = new Pen(EnvironmentColors.PaperBorder))
						g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
					}
				}
			else
				{
				g.Clear(EnvironmentColors.Paper);
				}
			if (GridVisible)
				DrawGrid(device);
			}

		ViewBackShapes.Draw(d);
		_shapes.Draw(d);
		ViewFrontShapes.Draw(d);

		if (device.Printing == false && Selection.Count > 0)
			{
			SdoRectRegion r = Selection.GetRangeRect();
			SdoPoint sp1 = r.ToPoint1();
			SdoPoint sp2 = r.ToPoint2();
			Point dp1 = device.GetDevicePoint(ref sp1);
			Point dp2 = device.GetDevicePoint(ref sp2);
			g.DrawRectangle(_mouseActionDrawArgs.SelectionRectPen, Math.Min(dp1.X, dp2.X), Math.Min(dp1.Y, dp2.Y),
				Math.Abs(dp2.X - dp1.X), Math.Abs(dp2.Y - dp1.Y));
			}
		}

		private void DrawGrid(SdoDevice device)
		{
		SdoRectRegion view = device.ViewWorldRectRegion;
		double pitch = SdoConstants.GridPitch;
		if (device.GetDeviceWidth(pitch) < 4)
			return;

		using (SolidBrush brush = new SolidBrush(EnvironmentColors.Grid))
			{
			for (double x = Math.Ceiling(view.X1 / pitch) * pitch; x <= view.X2; x += pitch)
				{
				for (double y = Math.Ceiling(view.Y1 / pitch) * pitch; y <= view.Y2; y += pitch)
					{
					PointF p = device.GetDevicePointF(new SdoPoint(x, y));
					device.Graph.FillRectangle(brush, p.X, p.Y, 1, 1);
					}
				}
			}
		}

		/// <summary>Shows the whole paper (or all shapes, without a paper size), leaving PaperMarginPixel around it.</summary>
		public void ZoomAll()
		{
		SdoSize paper = PaperWorldSize;
		SdoRectRegion r = paper.Width > 0 && paper.Height > 0 ?
			new SdoRectRegion(0, 0, paper.Width, paper.Height) : _shapes.GetAllRangeRect();

		int mx = PaperMarginPixel.X;
		int my = PaperMarginPixel.Y;
		double w = Math.Max(r.Width, 1.0e-6);
		double h = Math.Max(r.Height, 1.0e-6);
		double scale = Math.Min(Math.Max(1, _screenDevice.ViewDeviceWidth - mx * 2) / w,
			Math.Max(1, _screenDevice.ViewDeviceHeight - my * 2) / h);
		_screenDevice.Scale = scale;
		SdoPoint c = r.Center;
		_screenDevice.ViewWorldLeft = c.X - _screenDevice.ViewDeviceWidth / scale / 2;
		_screenDevice.ViewWorldTop = c.Y + _screenDevice.ViewDeviceHeight / scale / 2;
		Draw();
		}

		/// <summary>Shows area r as large as the screen allows.</summary>
		public void ZoomArea(SdoRectRegion r)
		{
		_screenDevice.ZoomArea(r);
		Draw();
		}
		#endregion

		#region 図形の複写
		/// <summary>
		/// Copies shapes onto this page, scaled by amt about the origin and then moved by basePt.
		/// A clone keeps each shape's Tag; otherwise the copies have none.
		/// </summary>
		public SdoShapeList CopyShapes(SdoShapeList shapes, SdoPoint basePt, double amt, bool isClone)
		{
		List<SdoLayer> layers = null;
		SdoShapeList copies = _shapes.AddShapesCopy(shapes, null, ref layers);
		foreach (SdoShape copy in copies)
			{
			if (isClone == false)
				copy.Tag = null;
			if (copy._parent == null)
				{
				copy.ChangeScale(new SdoPoint(0, 0), amt, amt);
				copy.MoveOffset(basePt);
				}
			}
		return copies;
		}
		#endregion

		#region 点検索
		/// <summary>
		/// Looks for the strongest snap near spd.SearchPoint among the shapes on layers with
		/// PointSearch set: connect points, points in line with connect points, shape points, the
		/// grid. A lower snap type wins, then the nearer point. allowFarPoint widens the search.
		/// </summary>
		private bool SearchPoint(SdoSearchPointDatas spd, SdoSearchFoundPointDatas found, bool allowFarPoint)
		{
		double tolerance = _screenDevice.GetWorldWidth(allowFarPoint ? SdoConstants.FarSnapDistancePixel : SdoConstants.SnapDistancePixel);
		SdoPoint sp = spd.SearchPoint;
		double bestDistance = double.MaxValue;
		found.SnapType = SdoSnapTypes.なし;

		Action<SdoSnapTypes, SdoPoint, SdoShape, int> consider = (type, point, shape, index) =>
			{
			if (spd.AllowSnaps != null && spd.AllowSnaps.Contains(type) == false)
				return;
			double dis = SdoTools.GetPointDistance(ref sp, ref point);
			if (dis > tolerance)
				return;
			if (found.SnapType == SdoSnapTypes.なし || type < found.SnapType ||
				(type == found.SnapType && dis < bestDistance))
				{
				found.SnapType = type;
				found.FoundPoint = point;
				found.Shape = shape;
				found.FunctionPointIndex = index;
				found.RightAngleNearConnectPoints = null;
				bestDistance = dis;
				}
			};

		List<SdoPoint> connectPoints = new List<SdoPoint>();
		foreach (SdoShape s in _shapes)
			{
			SdoLayer layer = s.Layer;
			if (layer != null && layer.PointSearch == false)
				continue;

			if ((s.NonSnapFlags & SdoShapeNonSnapFlags.接続点) == 0)
				{
				for (int i = 0; i < s.FunctionPoints.Count; i++)
					{
					SdoFunctionPoint fp = s.FunctionPoints[i];
					if (fp.Type != SdoFunctionPointTypes.ConnectPoint)
						continue;
					connectPoints.Add(fp.Location);
					if (spd.FunctionPointSearch && spd.FunctionPointType == fp.Type)
						consider(SdoSnapTypes.接続点, fp.Location, s, i);
					}
				}

			if (spd.NormalPointSearch)
				{
				foreach (KeyValuePair<SdoSnapTypes, SdoPoint> p in GetSnapPoints(s))
					consider(p.Key, p.Value, s, -1);
				}
			}

		if (spd.RightAngleNearConnectPointSearch && connectPoints.Count > 0)
			SearchRightAngleNearConnectPoint(spd, found, connectPoints, tolerance, ref bestDistance);

		if (spd.GridLineSearch && GridVisible)
			{
			double pitch = SdoConstants.GridPitch;
			consider(SdoSnapTypes.グリッド, new SdoPoint(Math.Round(sp.X / pitch) * pitch, Math.Round(sp.Y / pitch) * pitch), null, -1);
			}

		return found.SnapType != SdoSnapTypes.なし;
		}

		/// <summary>
		/// Finds connect points straight above/below (same X) or beside (same Y) the searched
		/// point; the found point is the searched point moved onto the nearest such line.
		/// </summary>
		private void SearchRightAngleNearConnectPoint(SdoSearchPointDatas spd, SdoSearchFoundPointDatas found,
			List<SdoPoint> connectPoints, double tolerance, ref double bestDistance)
		{
		SdoSnapTypes type = SdoSnapTypes.水平垂直先の接続点;
		if (spd.AllowSnaps != null && spd.AllowSnaps.Contains(type) == false)
			return;
		if (found.SnapType != SdoSnapTypes.なし && found.SnapType < type)
			return;

		SdoPoint sp = spd.SearchPoint;
		double best = double.MaxValue;
		bool vertical = false;
		double line = 0;
		foreach (SdoPoint cp in connectPoints)
			{
			double dx = Math.Abs(cp.X - sp.X);
			double dy = Math.Abs(cp.Y - sp.Y);
			if (dx <= tolerance && dx < best)
				{
				best = dx;
				vertical = true;
				line = cp.X;
				}
			if (dy <= tolerance && dy < best)
				{
				best = dy;
				vertical = false;
				line = cp.Y;
				}
			}
		if (best == double.MaxValue)
			return;
		if (found.SnapType == type && best >= bestDistance)
			return;

		SdoPoint foundPoint = vertical ? new SdoPoint(line, sp.Y) : new SdoPoint(sp.X, line);
		found.SnapType = type;
		found.FoundPoint = foundPoint;
		found.RightAngleNearConnectPoint = foundPoint;
		found.RightAngleNearConnectPoints = connectPoints.Where(cp => vertical ? cp.IdenticalX(line) : cp.IdenticalY(line)).ToList();
		found.Shape = null;
		found.FunctionPointIndex = -1;
		bestDistance = best;
		}

		/// <summary>The points of a shape that the normal search snaps to, with their snap types.</summary>
		private static IEnumerable<KeyValuePair<SdoSnapTypes, SdoPoint>> GetSnapPoints(SdoShape s)
		{
		SdoShapeNonSnapFlags flags = s.NonSnapFlags;
		SdoPointCollection work = s.WorkDatas;
		List<KeyValuePair<SdoSnapTypes, SdoPoint>> result = new List<KeyValuePair<SdoSnapTypes, SdoPoint>>();
		Action<SdoShapeNonSnapFlags, SdoSnapTypes, SdoPoint> add = (flag, type, p) =>
			{
			if ((flags & flag) == 0)
				result.Add(new KeyValuePair<SdoSnapTypes, SdoPoint>(type, p));
			};

		switch (s.ShapeType)
			{
			case SdoShapeTypes.線分:
			case SdoShapeTypes.ポリライン:
			case SdoShapeTypes.直角ポリライン:
			case SdoShapeTypes.スプライン:
				if (work.Count >= 2)
					{
					add(SdoShapeNonSnapFlags.端点, SdoSnapTypes.端点, work[0]);
					add(SdoShapeNonSnapFlags.端点, SdoSnapTypes.端点, work[work.Count - 1]);
					for (int i = 1; i < work.Count; i++)
						{
						SdoPoint a = work[i - 1];
						SdoPoint b = work[i];
						add(SdoShapeNonSnapFlags.中点, SdoSnapTypes.中点, SdoTools.GetMiddlePoint(ref a, ref b));
						if (i < work.Count - 1)
							add(SdoShapeNonSnapFlags.交点, SdoSnapTypes.交点, b);
						}
					}
				break;
			case SdoShapeTypes.領域:
				foreach (SdoPoint p in work)
					add(SdoShapeNonSnapFlags.交点, SdoSnapTypes.交点, p);
				break;
			case SdoShapeTypes.円:
				add(SdoShapeNonSnapFlags.中心点, SdoSnapTypes.中心点, s.Center);
				for (int i = 0; i < work.Count; i += Math.Max(1, work.Count / 4))
					add(SdoShapeNonSnapFlags.中点, SdoSnapTypes.中点, work[i]);
				break;
			case SdoShapeTypes.円弧:
				foreach (SdoShapeEditHandle h in s.EditHandles)
					{
					if (h.HandleType == SdoShapeEditHandleTypes.中心点)
						add(SdoShapeNonSnapFlags.中心点, SdoSnapTypes.中心点, h.Point);
					else
						add(SdoShapeNonSnapFlags.端点, SdoSnapTypes.端点, h.Point);
					}
				break;
			default:
				SdoRectRegion r = s.RectRegion;
				for (int i = 0; i < 9; i++)
					{
					SdoShapePinTypes pinType = (SdoShapePinTypes)i;
					SdoPoint p = SdoShape.GetPinPosition(r, pinType);
					if (pinType == SdoShapePinTypes.CenterMiddle)
						add(SdoShapeNonSnapFlags.中心点, SdoSnapTypes.中心点, p);
					else if (i % 2 == 1)
						add(SdoShapeNonSnapFlags.中点, SdoSnapTypes.中点, p);
					else
						add(SdoShapeNonSnapFlags.端点, SdoSnapTypes.端点, p);
					}
				break;
			}
		return result;
		}

		/// <summary>Marks on the action device where a searched point snapped.</summary>
		private void DrawSearchPointSnapMark(SdoSearchPointDatas spd, SdoSearchFoundPointDatas found)
		{
		SdoMouseActionDrawArgs d = _mouseActionDrawArgs;
		SdoDevice device = d.Device;
		Graphics g = device.Graph;
		SdoPoint fp = found.FoundPoint;
		Point p = device.GetDevicePoint(ref fp);
		const int r = 4;

		switch (found.SnapType)
			{
			case SdoSnapTypes.接続点:
				g.DrawEllipse(d.SnapMarkPen, p.X - r, p.Y - r, r * 2, r * 2);
				break;
			case SdoSnapTypes.水平垂直先の接続点:
				DrawConnectPointGuideLine(d, ref fp, found.RightAngleNearConnectPoints);
				g.DrawEllipse(d.SnapMarkPen, p.X - r, p.Y - r, r * 2, r * 2);
				break;
			case SdoSnapTypes.端点:
				g.DrawRectangle(d.SnapMarkPen, p.X - r, p.Y - r, r * 2, r * 2);
				break;
			case SdoSnapTypes.中点:
				g.DrawPolygon(d.SnapMarkPen, new Point[] { new Point(p.X, p.Y - r), new Point(p.X + r, p.Y + r), new Point(p.X - r, p.Y + r) });
				break;
			case SdoSnapTypes.中心点:
				g.DrawEllipse(d.SnapMarkPen, p.X - r, p.Y - r, r * 2, r * 2);
				g.DrawLine(d.SnapMarkPen, p.X - r, p.Y, p.X + r, p.Y);
				g.DrawLine(d.SnapMarkPen, p.X, p.Y - r, p.X, p.Y + r);
				break;
			default:
				g.DrawLine(d.SnapMarkPen, p.X - r, p.Y - r, p.X + r, p.Y + r);
				g.DrawLine(d.SnapMarkPen, p.X - r, p.Y + r, p.X + r, p.Y - r);
				break;
			}

		if (spd.RightAngleActionMode && spd.SearchPrevPointFlag)
			DrawPoleLine(d, ref spd.SearchPrevPoint, ref fp);
		}
		#endregion

		#region ウィンドウ・マウス
		/// <summary>The control that shows the page. Setting it sizes the screen device to its client area.</summary>
		public Control WindowClient
		{
			get { return _windowClient; }
			set
			{
			if (_windowClient != null)
				DetachWindowClient();
			_windowClient = value;
			if (_windowClient != null)
				{
				_windowClient.Paint += WindowClient_Paint;
				_windowClient.Resize += WindowClient_Resize;
				_windowClient.MouseDown += WindowClient_MouseDown;
				_windowClient.MouseMove += WindowClient_MouseMove;
				_windowClient.MouseUp += WindowClient_MouseUp;
				Activate();
				}
			}
		}

		private void DetachWindowClient()
		{
		_windowClient.Paint -= WindowClient_Paint;
		_windowClient.Resize -= WindowClient_Resize;
		_windowClient.MouseDown -= WindowClient_MouseDown;
		_windowClient.MouseMove -= WindowClient_MouseMove;
		_windowClient.MouseUp -= WindowClient_MouseUp;
		}

		public event EventHandler<SdoMouseEventArgs> MouseDown;
		public event EventHandler<SdoMouseEventArgs> MouseUp;

		private void WindowClient_Paint(object sender, PaintEventArgs e)
		{
		Bitmap bitmap = _screenDevice.Bitmap;
		Size client = _windowClient.ClientSize;
		if (bitmap.Width == client.Width && bitmap.Height == client.Height)
			{
			e.Graphics.DrawImageUnscaled(bitmap, 0, 0);
			return;
			}

		// Until the bitmap is redrawn at the new size, it is stretched with the zoom quality.
		ImageZoomQuality q = DefaultScreenImageZoomQuality;
		bool enlarge = client.Width > bitmap.Width || client.Height > bitmap.Height;
		InterpolationMode im = enlarge ? q.InInterpolationMode : q.OutInterpolationMode;
		PixelOffsetMode pm = enlarge ? q.InPixelOffsetMode : q.OutPixelOffsetMode;
		if (im != InterpolationMode.Invalid)
			e.Graphics.InterpolationMode = im;
		if (pm != PixelOffsetMode.Invalid)
			e.Graphics.PixelOffsetMode = pm;
		e.Graphics.DrawImage(bitmap, new Rectangle(Point.Empty, client));
		}

		private void WindowClient_Resize(object sender, EventArgs e)
		{
		Activate();
		Draw();
		}

		private SdoMouseEventArgs CreateMouseEventArgs(MouseEventArgs e)
		{
		Point p = e.Location;
		return new SdoMouseEventArgs(e.Button, p, _screenDevice.GetWorldPoint(ref p));
		}

		private void WindowClient_MouseDown(object sender, MouseEventArgs e)
		{
		SdoMouseEventArgs args = CreateMouseEventArgs(e);
		_mouseDownButton = e.Button;
		_mouseDownLocation = args.WorldLocation;
		_actionMouseMoveLocation = args.WorldLocation;
		if (MouseDown != null)
			MouseDown(this, args);
		}

		private void WindowClient_MouseMove(object sender, MouseEventArgs e)
		{
		SdoMouseEventArgs args = CreateMouseEventArgs(e);
		_actionMouseMoveLocation = args.WorldLocation;
		if (_mouseDownButton == MouseButtons.Left)
			{
			SdoPoint current = args.WorldLocation;
			Draw(_screenDevice);
			DrawSelectionRect(ref _mouseDownLocation, ref current);
			_windowClient.Invalidate();
			}
		}

		private void WindowClient_MouseUp(object sender, MouseEventArgs e)
		{
		SdoMouseEventArgs args = CreateMouseEventArgs(e);
		if (_mouseDownButton == MouseButtons.Left && e.Button == MouseButtons.Left)
			{
			double margin = _screenDevice.GetWorldWidth(SdoConstants.HitTestShapeMarginPixel);
			SdoRectRegion r = new SdoRectRegion(_mouseDownLocation, args.WorldLocation);
			Selection.Clear();
			if (r.IsEmpty)
				{
				r = new SdoRectRegion(r.X1 - margin, r.Y1 - margin, r.X2 + margin, r.Y2 + margin);
				SdoShape hit = _shapes.SearchShapeList(r).FirstOrDefault(s => s.Layer == null || s.Layer.Enabled);
				if (hit != null)
					Selection.Add(hit);
				}
			else
				{
				Selection.AddRange(_shapes.GetRectInVisibleShapeList(ref r).Where(s => s.Layer == null || s.Layer.Enabled));
				}
			}
		_mouseDownButton = MouseButtons.None;
		if (MouseUp != null)
			MouseUp(this, args);
		Draw();
		}
		#endregion

		public void Dispose()
		{
		if (_disposed)
			return;
		_disposed = true;
		if (_windowClient != null)
			{
			DetachWindowClient();
			_windowClient = null;
			}
		_mouseActionDrawArgs.Dispose();
		_screenDevice.Dispose();
		}
	}
}
