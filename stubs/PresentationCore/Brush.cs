// Stand-in for WPF's Brush, SolidColorBrush, Color and Colors (System.Windows.Media, PresentationCore) under Mono: colours are only held; nothing is painted.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }
    }

    public static class Colors
    {
        public static Color White => new Color { A = 0xFF, R = 0xFF, G = 0xFF, B = 0xFF };

        public static Color WhiteSmoke => new Color { A = 0xFF, R = 0xF5, G = 0xF5, B = 0xF5 };

        public static Color Transparent => new Color { R = 0xFF, G = 0xFF, B = 0xFF };
    }

    public abstract class Brush : DependencyObject
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }
}
