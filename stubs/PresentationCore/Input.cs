// Stand-in for WPF's keyboard and mouse state (System.Windows.Input in PresentationCore) under Mono: there is no device; nothing has the focus, and the cursor set over the program is only held.
namespace System.Windows
{
    public interface IInputElement
    {
    }
}

namespace System.Windows.Input
{
    public sealed class Cursor
    {
        private readonly string name;

        internal Cursor(string name)
        {
            this.name = name;
        }

        public override string ToString() => name;
    }

    public static class Cursors
    {
        public static Cursor Wait { get; } = new Cursor("Wait");
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }

    public static class Keyboard
    {
        public static IInputElement FocusedElement => null;

        public static void ClearFocus()
        {
        }
    }
}
