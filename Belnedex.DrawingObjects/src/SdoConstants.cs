using System.Collections.Generic;
using System.Drawing;

namespace Belnedex.DrawingObjects
{
	/// <summary>A paper size in millimetres, held in portrait (Width &lt;= Height).</summary>
	public class SdoPaper
	{
		public SdoPaper(int width, int height)
		{
		Width = width;
		Height = height;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }

		public Size GetSize(SdoPaperOrientations orientation)
		{
		return orientation == SdoPaperOrientations.Landscape ? new Size(Height, Width) : new Size(Width, Height);
		}
	}

	public static class SdoConstants
	{
		/// <summary>Pixels around a click within which a shape counts as hit.</summary>
		public const int HitTestShapeMarginPixel = 3;

		/// <summary>Pixels within which a searched point snaps to a point of a shape.</summary>
		internal const int SnapDistancePixel = 8;

		/// <summary>Pixels within which a far snap (allowFarPoint) is still taken.</summary>
		internal const int FarSnapDistancePixel = 24;

		/// <summary>Grid pitch in world units, for drawing and snapping when the grid is visible.</summary>
		internal const double GridPitch = 10.0;

		internal const string DefaultFontName = "MS UI Gothic";

		/// <summary>The ISO 216 A sizes. A SmallSize or None page has no entry and uses its original size.</summary>
		public static readonly IReadOnlyDictionary<SdoPaperKeys, SdoPaper> Papers = new Dictionary<SdoPaperKeys, SdoPaper>
			{
				{ SdoPaperKeys.A1, new SdoPaper(594, 841) },
				{ SdoPaperKeys.A2, new SdoPaper(420, 594) },
				{ SdoPaperKeys.A3, new SdoPaper(297, 420) },
				{ SdoPaperKeys.A4, new SdoPaper(210, 297) },
				{ SdoPaperKeys.ISO_A1, new SdoPaper(594, 841) },
				{ SdoPaperKeys.ISO_A2, new SdoPaper(420, 594) },
				{ SdoPaperKeys.ISO_A3, new SdoPaper(297, 420) },
			};
	}
}
