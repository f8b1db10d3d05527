// Stand-in for WPF's RibbonApplicationMenu (System.Windows.Controls.Ribbon) under Mono: the base of the program's own menu; it holds nothing and opens nothing.
namespace System.Windows.Controls.Ribbon
{
    public class RibbonApplicationMenu : Control
    {
    }
}
