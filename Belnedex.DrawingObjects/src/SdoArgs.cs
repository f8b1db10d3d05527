using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Belnedex.DrawingObjects
{
	/// <summary>What a shape draws with: the device and the page it belongs to.</summary>
	public class SdoShapeDrawArgs
	{
		public SdoShapeDrawArgs(SdoPage page, SdoDevice device)
		{
		Page = page;
		Device = device;
		}

		public SdoPage Page { get; private set; }
		public SdoDevice Device { get; private set; }
	}

	/// <summary>Drawing arguments of mouse actions: the pens of the rubber band, guide lines and snap marks.</summary>
	public class SdoMouseActionDrawArgs : SdoShapeDrawArgs, IDisposable
	{
		public SdoMouseActionDrawArgs(SdoPage page, SdoDevice device)
			: base(page, device)
		{
		SelectionRectPen = new Pen(Color.Gray) { DashStyle = DashStyle.Dot };
		PoleLinePen = new Pen(Color.DeepSkyBlue) { DashStyle = DashStyle.Dash };
		SnapMarkPen = new Pen(Color.Red, 2);
		}

		public Pen SelectionRectPen { get; private set; }
		public Pen PoleLinePen { get; private set; }
		internal Pen SnapMarkPen { get; private set; }

		public void Dispose()
		{
		SelectionRectPen.Dispose();
		PoleLinePen.Dispose();
		SnapMarkPen.Dispose();
		}
	}

	public class SdoMouseEventArgs : EventArgs
	{
		public SdoMouseEventArgs(MouseButtons button, Point location, SdoPoint worldLocation)
		{
		Button = button;
		Location = location;
		WorldLocation = worldLocation;
		}

		public MouseButtons Button { get; private set; }
		/// <summary>Location in device pixels.</summary>
		public Point Location { get; private set; }
		public SdoPoint WorldLocation { get; private set; }
	}

	/// <summary>What a point search looks for around SearchPoint. Copies are independent.</summary>
	public class SdoSearchPointDatas
	{
		public SdoPoint SearchPrevPoint;
		public bool SearchPrevPointFlag;
		public SdoPoint SearchPoint;
		public bool RightAngleActionMode;
		/// <summary>Ends, middles, centres and vertices of shapes.</summary>
		public bool NormalPointSearch;
		public bool GridLineSearch;
		/// <summary>Function points of FunctionPointType.</summary>
		public bool FunctionPointSearch;
		/// <summary>Connect points straight above, below or beside SearchPoint.</summary>
		public bool RightAngleNearConnectPointSearch;
		public SdoFunctionPointTypes FunctionPointType;
		/// <summary>The snap types allowed; null allows all.</summary>
		public HashSet<SdoSnapTypes> AllowSnaps;

		public SdoSearchPointDatas()
		{
		}

		public SdoSearchPointDatas(SdoSearchPointDatas src)
		{
		SearchPrevPoint = src.SearchPrevPoint;
		SearchPrevPointFlag = src.SearchPrevPointFlag;
		SearchPoint = src.SearchPoint;
		RightAngleActionMode = src.RightAngleActionMode;
		NormalPointSearch = src.NormalPointSearch;
		GridLineSearch = src.GridLineSearch;
		FunctionPointSearch = src.FunctionPointSearch;
		RightAngleNearConnectPointSearch = src.RightAngleNearConnectPointSearch;
		FunctionPointType = src.FunctionPointType;
		AllowSnaps = src.AllowSnaps;
		}
	}

	/// <summary>The result of a point search.</summary>
	public class SdoSearchFoundPointDatas
	{
		public SdoSnapTypes SnapType = SdoSnapTypes.なし;
		public SdoPoint FoundPoint;
		/// <summary>The shape found, or null (grid).</summary>
		public SdoShape Shape;
		/// <summary>Index in Shape.FunctionPoints of a found function point, else -1.</summary>
		public int FunctionPointIndex = -1;
		/// <summary>For 水平垂直先の接続点: the connect points in line with FoundPoint.</summary>
		public List<SdoPoint> RightAngleNearConnectPoints;
		public SdoPoint RightAngleNearConnectPoint;
	}

	/// <summary>Which function point of which shape a line end attaches to.</summary>
	public class SdoLineTipConnectionInfo
	{
		public SdoLineTipConnectionInfo(int shapeKey, int functionPointIndex)
		{
		ShapeKey = shapeKey;
		FunctionPointIndex = functionPointIndex;
		}

		public int ShapeKey { get; private set; }
		public int FunctionPointIndex { get; private set; }

		/// <summary>Line-type shapes are the ones whose ends attach to connect points.</summary>
		public static bool IsLineTypeShape(SdoShape shape)
		{
		switch (shape.ShapeType)
			{
			case SdoShapeTypes.線分:
			case SdoShapeTypes.ポリライン:
			case SdoShapeTypes.直角ポリライン:
			case SdoShapeTypes.スプライン:
				return true;
			default:
				return false;
			}
		}
	}

	/// <summary>Interpolation and pixel-offset modes for drawing the screen image enlarged (In) or reduced (Out).</summary>
	public class ImageZoomQuality
	{
		public InterpolationMode InInterpolationMode { get; set; } = InterpolationMode.Invalid;
		public PixelOffsetMode InPixelOffsetMode { get; set; } = PixelOffsetMode.Invalid;
		public InterpolationMode OutInterpolationMode { get; set; } = InterpolationMode.Invalid;
		public PixelOffsetMode OutPixelOffsetMode { get; set; } = PixelOffsetMode.Invalid;
	}

	/// <summary>The colours a page is drawn with.</summary>
	public class SdoEnvironmentColors
	{
		public Color Background { get; set; } = Color.Gray;
		public Color Paper { get; set; } = Color.White;
		public Color PaperBorder { get; set; } = Color.Black;
		internal Color Grid { get; set; } = Color.LightGray;
	}
}
