// Stand-in for WPF's CommandManager (System.Windows.Input, PresentationCore) under Mono: there is no input loop that would ask the commands again, so an asked-for requery does nothing.
namespace System.Windows.Input
{
    public static class CommandManager
    {
        public static void InvalidateRequerySuggested()
        {
        }
    }
}
