// Stand-in for WPF's IStyleConnector (PresentationFramework) under Mono: the interface that XAML-built classes implement; nothing connects.
namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}
