using System;
using System.Drawing;

namespace Belnedex.CadDrawing
{
    /// <summary>
    /// The AutoCAD colour index (ACI) of DXF files: 1 to 9 are the named colours, 10 to 249
    /// run through 24 hues in steps of 15 degrees (each hue in five shades, full or half
    /// saturation), 250 to 255 are greys. 7 is black on a white sheet.
    /// </summary>
    internal static class AciColors
    {
        private static readonly Color[] palette = CreatePalette();

        private static Color[] CreatePalette()
        {
            var colors = new Color[256];
            colors[0] = Color.Black;
            colors[1] = Color.FromArgb(255, 0, 0);
            colors[2] = Color.FromArgb(255, 255, 0);
            colors[3] = Color.FromArgb(0, 255, 0);
            colors[4] = Color.FromArgb(0, 255, 255);
            colors[5] = Color.FromArgb(0, 0, 255);
            colors[6] = Color.FromArgb(255, 0, 255);
            colors[7] = Color.FromArgb(0, 0, 0);
            colors[8] = Color.FromArgb(128, 128, 128);
            colors[9] = Color.FromArgb(192, 192, 192);

            double[] values = { 1.0, 0.8, 0.6, 0.5, 0.3 };
            for (int index = 10; index <= 249; index++)
            {
                double hue = (index / 10 - 1) * 15.0;
                double value = values[(index % 10) / 2];
                double saturation = index % 2 == 0 ? 1.0 : 0.5;
                colors[index] = FromHsv(hue, saturation, value);
            }

            int[] greys = { 51, 80, 105, 130, 190, 255 };
            for (int i = 0; i < greys.Length; i++)
            {
                colors[250 + i] = Color.FromArgb(greys[i], greys[i], greys[i]);
            }
            return colors;
        }

        private static Color FromHsv(double hue, double saturation, double value)
        {
            double c = value * saturation;
            double x = c * (1 - Math.Abs(hue / 60 % 2 - 1));
            double m = value - c;
            double r = 0, g = 0, b = 0;
            switch ((int)(hue / 60) % 6)
            {
                case 0: r = c; g = x; break;
                case 1: r = x; g = c; break;
                case 2: g = c; b = x; break;
                case 3: g = x; b = c; break;
                case 4: r = x; b = c; break;
                default: r = c; b = x; break;
            }
            return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }

        /// <summary>The colour of an index (its absolute value: a layer that is off has a negative one); black outside 1 to 255.</summary>
        public static Color ToColor(int index)
        {
            index = Math.Abs(index);
            return index >= 1 && index <= 255 ? palette[index] : Color.Black;
        }

        /// <summary>The index whose colour is nearest; black and white are both 7.</summary>
        public static int ToIndex(Color color)
        {
            if (color.R == color.G && color.G == color.B && (color.R == 0 || color.R == 255))
            {
                return 7;
            }

            int best = 7;
            int bestDistance = int.MaxValue;
            for (int index = 1; index <= 255; index++)
            {
                Color candidate = palette[index];
                int dr = candidate.R - color.R;
                int dg = candidate.G - color.G;
                int db = candidate.B - color.B;
                int distance = dr * dr + dg * dg + db * db;
                if (distance < bestDistance)
                {
                    best = index;
                    bestDistance = distance;
                }
            }
            return best;
        }
    }
}
