// Stand-in for WPF's DrawingVisual, DrawingContext, Pen and Brushes (System.Windows.Media, PresentationCore) under Mono: what is drawn is not kept; nothing is rendered.
namespace System.Windows.Media
{
    public class DrawingVisual : Visual
    {
        public DrawingContext RenderOpen() => new VisualDrawingContext();

        private sealed class VisualDrawingContext : DrawingContext
        {
        }
    }

    public abstract class DrawingContext : IDisposable
    {
        public void DrawRectangle(Brush brush, Pen pen, Rect rectangle)
        {
        }

        public void DrawImage(ImageSource imageSource, Rect rectangle)
        {
        }

        public void DrawLine(Pen pen, Point point0, Point point1)
        {
        }

        public void Close()
        {
        }

        void IDisposable.Dispose() => Close();
    }

    public sealed class Pen
    {
        public Pen(Brush brush, double thickness)
        {
            Brush = brush;
            Thickness = thickness;
        }

        public Brush Brush { get; }

        public double Thickness { get; }
    }

    public static class Brushes
    {
        public static SolidColorBrush White => new SolidColorBrush(Colors.White);

        public static SolidColorBrush Red => new SolidColorBrush(Colors.Red);
    }
}
