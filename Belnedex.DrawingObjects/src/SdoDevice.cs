using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belnedex.DrawingObjects
{
	/// <summary>
	/// Maps world units (Y up) onto a GDI+ surface (Y down). The view's top-left world point is
	/// (ViewWorldLeft, ViewWorldTop); Scale is device pixels per world unit. The screen device of
	/// a page owns its bitmap; a device made on a given Graphics draws onto that (a print page,
	/// a control, another bitmap).
	/// </summary>
	public class SdoDevice : IDisposable
	{
		private Bitmap _bitmap;
		private Graphics _graph;
		private readonly bool _ownsSurface;

		/// <summary>A device drawing onto g, whose drawable area is deviceSize pixels.</summary>
		public SdoDevice(Graphics g, Size deviceSize, bool printing)
		{
		_graph = g;
		ViewDeviceWidth = deviceSize.Width;
		ViewDeviceHeight = deviceSize.Height;
		Printing = printing;
		Scale = 1;
		}

		internal SdoDevice(Size deviceSize)
		{
		_ownsSurface = true;
		Scale = 1;
		Resize(deviceSize);
		}

		public Graphics Graph { get { return _graph; } }
		public Bitmap Bitmap { get { return _bitmap; } }
		public bool Printing { get; private set; }

		public double ViewWorldLeft { get; set; }
		public double ViewWorldTop { get; set; }
		public double Scale { get; set; }
		public int ViewDeviceWidth { get; private set; }
		public int ViewDeviceHeight { get; private set; }

		public SdoRectRegion ViewWorldRectRegion
		{
			get
			{
			return new SdoRectRegion(ViewWorldLeft, ViewWorldTop - ViewDeviceHeight / Scale,
				ViewWorldLeft + ViewDeviceWidth / Scale, ViewWorldTop);
			}
		}

		/// <summary>Gives the owned bitmap a new size; the view origin and scale stay.</summary>
		internal void Resize(Size deviceSize)
		{
		if (_ownsSurface == false)
			return;

		int w = Math.Max(1, deviceSize.Width);
		int h = Math.Max(1, deviceSize.Height);
		if (_bitmap != null && _bitmap.Width == w && _bitmap.Height == h)
			return;

		DisposeSurface();
		_bitmap = new Bitmap(w, h);
		_graph = Graphics.FromImage(_bitmap);
		_graph.SmoothingMode = SmoothingMode.AntiAlias;
		ViewDeviceWidth = w;
		ViewDeviceHeight = h;
		}

		public PointF GetDevicePointF(SdoPoint p)
		{
		return new PointF((float)((p.X - ViewWorldLeft) * Scale), (float)((ViewWorldTop - p.Y) * Scale));
		}

		public Point GetDevicePoint(ref SdoPoint p)
		{
		PointF f = GetDevicePointF(p);
		return new Point((int)Math.Round(f.X), (int)Math.Round(f.Y));
		}

		public SdoPoint GetWorldPoint(ref Point p)
		{
		return new SdoPoint(ViewWorldLeft + p.X / Scale, ViewWorldTop - p.Y / Scale);
		}

		public double GetWorldWidth(double pixels)
		{
		return pixels / Scale;
		}

		public double GetWorldHeight(double pixels)
		{
		return pixels / Scale;
		}

		public double GetDeviceWidth(double world)
		{
		return world * Scale;
		}

		public Size GetDeviceSize(ref SdoSize size)
		{
		return new Size((int)Math.Round(size.Width * Scale), (int)Math.Round(size.Height * Scale));
		}

		/// <summary>Sets scale and origin so that r fits the device, centred, with its aspect kept.</summary>
		public void ZoomArea(SdoRectRegion r)
		{
		double w = Math.Max(r.Width, 1.0e-6);
		double h = Math.Max(r.Height, 1.0e-6);
		Scale = Math.Min(ViewDeviceWidth / w, ViewDeviceHeight / h);
		SdoPoint c = r.Center;
		ViewWorldLeft = c.X - ViewDeviceWidth / Scale / 2;
		ViewWorldTop = c.Y + ViewDeviceHeight / Scale / 2;
		}

		private void DisposeSurface()
		{
		if (_graph != null)
			_graph.Dispose();
		if (_bitmap != null)
			_bitmap.Dispose();
		_graph = null;
		_bitmap = null;
		}

		public void Dispose()
		{
		if (_ownsSurface)
			DisposeSurface();
		}
	}
}
