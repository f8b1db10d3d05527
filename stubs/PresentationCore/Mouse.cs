// Stand-in for WPF's Mouse, Cursor and Cursors (PresentationCore) under Mono: the override cursor is only held; nothing is drawn.
namespace System.Windows.Input
{
    public sealed class Cursor
    {
        internal Cursor()
        {
        }
    }

    public static class Cursors
    {
        public static Cursor Wait { get; } = new Cursor();
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}
