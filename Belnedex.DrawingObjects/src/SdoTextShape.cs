/*
 * Keeps a text shape's single pin point and lays out its box around it. The box size comes either
 * from measuring the text with GDI+ on one shared off-screen Graphics, cached until text, height
 * or font name change, or from the fixed width and height. RectRegion places the box so that its
 * PinType anchor lands on the pin. Draw takes the box less its margins, shrinks the font when
 * asked, converts that area to device coordinates, and draws the leader line and then the text.
 * Refresh only clears the cache key, so the next size read measures again.
 */
using System;
using System.Drawing;

namespace Belnedex.DrawingObjects
{
	/// <summary>
	/// Text in a box. The box hangs on Pin by PinType: changing PinType keeps Pin where it is and
	/// moves the box. The box is as large as the text plus margins, unless TextNonAutoSize is set,
	/// when Width and Height give it; TextShrinkToFit then makes the text smaller to fit.
	/// TextFontHeight is the character height in world units.
	/// </summary>
	public class SdoTextShape : SdoShape
	{
		/// <summary>
		/// Serializes use of the one shared measuring Graphics, which every text shape reuses once
		/// it has been created.
		/// </summary>
		private static readonly object s_measureLock = new object();
		private static Graphics s_measureGraphics;
		/// <summary>
		/// Text is measured at ten times the requested height and divided back, so a height of 3.5
		/// is measured as a 35-pixel font.
		/// </summary>
		private const float MeasureScale = 10f;

		private string _text;
		/// <summary>
		/// Box size used only while TextNonAutoSize is set; written by the Width and Height
		/// setters.
		/// </summary>
		private double _fixedWidth;
		private double _fixedHeight;
		/// <summary>
		/// Cached measured size, valid while _measuredKey matches the current text, height and font
		/// name.
		/// </summary>
		private SizeF _textSize;
		private string _measuredKey;

		internal SdoTextShape(SdoPoint pin, string text)
		{
		_points.Add(pin);
		// Null text is stored as empty, so later Length checks need no null test.
		_text = text ?? "";
		PinType = SdoShapePinTypes.LeftBottom;
		LineDraw = false;
		TextColor = Color.Empty;
		TextFontHeight = 3.5f;
		TextFontName = SdoConstants.DefaultFontName;
		TextDrawerLinePoints = new SdoPointCollection();
		Refresh();
		}

		public override SdoShapeTypes ShapeType { get { return SdoShapeTypes.テキスト; } }
		public override bool Closed { get { return true; } }

		public string Text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}

		public Color TextColor { get; set; }
		public float TextFontHeight { get; set; }
		public string TextFontName { get; set; }
		public SdoTextHAlignTypes TextHAligin { get; set; }
		public SdoTextVAlignTypes TextVAligin { get; set; }
		public double TextMarginLeft { get; set; }
		public double TextMarginRight { get; set; }
		public double TextMarginTop { get; set; }
		public double TextMarginBottom { get; set; }
		public bool TextNonAutoSize { get; set; }
		public bool TextShrinkToFit { get; set; }

		/// <summary>A leader line from TextDrawerLinePoints[0] to the box.</summary>
		public bool TextDrawerLineDraw { get; set; }
		public bool TextDrawerLineBasePointMoveLock { get; set; }
		public SdoPointCollection TextDrawerLinePoints { get; private set; }

		public override SdoPoint Pin
		{
			get { return _points[0]; }
			// Setting Pin moves the whole shape by the difference, so the leader points follow too
			// unless they are locked.
			set { MoveOffset(value.X - _points[0].X, value.Y - _points[0].Y); }
		}

		public override double Width
		{
			get { return BoxWidth; }
			// Writes the fixed width even while auto size is on; the getter keeps returning the
			// measured box until TextNonAutoSize is set.
			set { _fixedWidth = value; }
		}

		public override double Height
		{
			get { return BoxHeight; }
			set { _fixedHeight = value; }
		}

		private double BoxWidth
		{
			// For example, text 20 wide with left and right margins of 1 gives a box 22 wide.
			get { return TextNonAutoSize ? _fixedWidth : TextSize.Width + TextMarginLeft + TextMarginRight; }
		}

		private double BoxHeight
		{
			get { return TextNonAutoSize ? _fixedHeight : TextSize.Height + TextMarginTop + TextMarginBottom; }
		}

		/// <summary>Size of the text at TextFontHeight, measured again whenever text or font has changed.</summary>
		private SizeF TextSize
		{
			get
			{
			// A change to text, height or font name gives a different key and forces one new
			// measurement on the next read.
			string key = _text + "\u0001" + TextFontHeight + "\u0001" + TextFontName;
			if (key != _measuredKey)
				{
				_textSize = MeasureText(TextFontHeight);
				_measuredKey = key;
				}
			return _textSize;
			}
		}

		public override SdoRectRegion RectRegion
		{
			get
			{
			double w = BoxWidth;
			double h = BoxHeight;
			SdoRectRegion unit = new SdoRectRegion(0, 0, w, h);
			// Anchor point of a box at the origin. Subtracting it from the pin puts that point of
			// the box on the pin: an anchor of (5, 2) with the pin at (100, 50) gives a box from
			// (95, 48) to (105, 52).
			SdoPoint anchor = GetPinPosition(unit, PinType);
			SdoPoint pin = _points[0];
			return new SdoRectRegion(pin.X - anchor.X, pin.Y - anchor.Y, pin.X - anchor.X + w, pin.Y - anchor.Y + h);
			}
		}

		public override SdoPointCollection WorkDatas
		{
			get
			{
			SdoRectRegion r = RectRegion;
			// The four box corners, going round the box from corner X1, Y1.
			return new SdoPointCollection(new SdoPoint[] { new SdoPoint(r.X1, r.Y1), new SdoPoint(r.X2, r.Y1), new SdoPoint(r.X2, r.Y2), new SdoPoint(r.X1, r.Y2) });
			}
		}

		public override void MoveOffset(double dx, double dy)
		{
		base.MoveOffset(dx, dy);
		// With the lock set, the leader line's points stay where they are while the box moves.
		if (TextDrawerLineBasePointMoveLock == false)
			TextDrawerLinePoints.Offset(dx, dy);
		}

		/// <summary>Scales the position of the pin, the box and the character height.</summary>
		public override void ChangeScale(SdoPoint basePoint, double sx, double sy)
		{
		base.ChangeScale(basePoint, sx, sy);
		// Absolute factors keep sizes positive under a mirroring scale. The character height
		// follows only the vertical factor.
		_fixedWidth *= Math.Abs(sx);
		_fixedHeight *= Math.Abs(sy);
		TextFontHeight = (float)(TextFontHeight * Math.Abs(sy));
		Refresh();
		}

		/// <summary>Measures the text again at the current font, which sets the automatic box size.</summary>
		public override void Refresh()
		{
		// Clearing the key makes the next TextSize read measure again, even when text, height and
		// font name are unchanged.
		_measuredKey = null;
		}

		/// <summary>Size in world units of the text at the given character height.</summary>
		internal SizeF MeasureText(float fontHeight)
		{
		// Empty text or a non-positive height gives zero width, with the height itself as height
		// (zero when negative).
		if (_text.Length == 0 || fontHeight <= 0)
			return new SizeF(0, Math.Max(0, fontHeight));

		lock (s_measureLock)
			{
			if (s_measureGraphics == null)
				s_measureGraphics = Graphics.FromImage(new Bitmap(1, 1));

			using (Font font = CreateFont(fontHeight * MeasureScale))
				{
				// GenericTypographic measures without the extra padding that the default
				// StringFormat adds.
				SizeF s = s_measureGraphics.MeasureString(_text, font, PointF.Empty, StringFormat.GenericTypographic);
				return new SizeF(s.Width / MeasureScale, s.Height / MeasureScale);
				}
			}
		}

		private Font CreateFont(float pixelHeight)
		{
		// An empty name falls back to the default font. The size is floored at 0.1 pixel because
		// Font rejects a zero or negative size.
		return new Font(string.IsNullOrEmpty(TextFontName) ? SdoConstants.DefaultFontName : TextFontName,
			Math.Max(pixelHeight, 0.1f), FontStyle.Regular, GraphicsUnit.Pixel);
		}

		internal override SdoShape CloneShape()
		{
		SdoTextShape s = (SdoTextShape)base.CloneShape();
		// Gives the copy a point collection of its own instead of the one it was cloned with.
		s.TextDrawerLinePoints = new SdoPointCollection(TextDrawerLinePoints);
		return s;
		}

		internal override void Draw(SdoShapeDrawArgs d)
		{
		base.Draw(d);

		SdoDevice device = d.Device;
		SdoRectRegion r = RectRegion;
		if (TextDrawerLineDraw && TextDrawerLinePoints.Count > 0)
			{
			using (Pen pen = CreatePen(d))
				{
				// The point of the box nearest the leader base, found by clamping each coordinate
				// into the box. A base inside the box gives a line of zero length.
				SdoPoint nearest = new SdoPoint(
					Math.Max(r.X1, Math.Min(r.X2, TextDrawerLinePoints[0].X)),
					Math.Max(r.Y1, Math.Min(r.Y2, TextDrawerLinePoints[0].Y)));
				device.Graph.DrawLine(pen, device.GetDevicePointF(TextDrawerLinePoints[0]), device.GetDevicePointF(nearest));
				}
			}

		if (_text.Length == 0)
			return;

		// Y1 is the lower edge, so the bottom margin is added to Y1 and the top margin is taken
		// off Y2.
		SdoRectRegion inner = new SdoRectRegion(r.X1 + TextMarginLeft, r.Y1 + TextMarginBottom,
			r.X2 - TextMarginRight, r.Y2 - TextMarginTop);
		float fontHeight = TextFontHeight;
		if (TextNonAutoSize && TextShrinkToFit)
			{
			SizeF s = MeasureText(fontHeight);
			double factor = 1;
			// The factor starts at 1, so text is only ever shrunk. Text 40 wide in an inner width
			// of 30 gives 0.75, which turns a height of 3.5 into 2.625.
			if (s.Width > inner.Width && s.Width > 0)
				factor = Math.Min(factor, inner.Width / s.Width);
			if (s.Height > inner.Height && s.Height > 0)
				factor = Math.Min(factor, inner.Height / s.Height);
			fontHeight = (float)(fontHeight * factor);
			}

		float pixelHeight = (float)device.GetDeviceWidth(fontHeight);
		// Text less than one device pixel tall is not drawn.
		if (pixelHeight < 1)
			return;

		// Maps the inner area's top-left (X1, Y2) and bottom-right (X2, Y1) corners to device
		// points. Width and height are floored at 1.
		PointF p1 = device.GetDevicePointF(new SdoPoint(inner.X1, inner.Y2));
		PointF p2 = device.GetDevicePointF(new SdoPoint(inner.X2, inner.Y1));
		RectangleF rect = new RectangleF(p1.X, p1.Y, Math.Max(p2.X - p1.X, 1), Math.Max(p2.Y - p1.Y, 1));

		Color color = TextColor;
		// An empty TextColor means the shape's line color is used.
		if (color == Color.Empty)
			color = GetLineColor();

		using (StringFormat format = new StringFormat(StringFormat.GenericTypographic))
		using (Font font = CreateFont(pixelHeight))
		using (SolidBrush brush = new SolidBrush(color))
			{
			// NoClip lets text that is larger than the rectangle draw past its edges.
			format.FormatFlags |= StringFormatFlags.NoClip;
			// HALeft maps to Near and HARight to Far; any other value centers the text.
			format.Alignment = TextHAligin == SdoTextHAlignTypes.HALeft ? StringAlignment.Near :
				TextHAligin == SdoTextHAlignTypes.HARight ? StringAlignment.Far : StringAlignment.Center;
			format.LineAlignment = TextVAligin == SdoTextVAlignTypes.VATop ? StringAlignment.Near :
				TextVAligin == SdoTextVAlignTypes.VABottom ? StringAlignment.Far : StringAlignment.Center;
			device.Graph.DrawString(_text, font, brush, rect, format);
			}
		}
	}
}
