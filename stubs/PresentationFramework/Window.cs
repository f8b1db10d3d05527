// Stand-in for WPF's element and window classes (PresentationFramework) under Mono: they hold their
// properties; a window is never shown, and ShowDialog returns at once as if the user closed it.
using System.Windows.Markup;

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }

        public string Name { get; set; }

        public object Tag { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public DependencyObject Parent { get; internal set; }

        public object FindName(string name) => null;

        public Data.BindingExpression GetBindingExpression(DependencyProperty dp) => null;
    }

    public class Window : Controls.ContentControl
    {
        public Window Owner { get; set; }

        public string Title { get; set; }

        public bool? DialogResult { get; set; }

        public WindowStartupLocation WindowStartupLocation { get; set; }

        public void Show()
        {
        }

        public bool? ShowDialog() => DialogResult;

        public void Close()
        {
        }

        public bool Activate() => false;
    }

    public enum WindowStartupLocation
    {
        Manual,
        CenterScreen,
        CenterOwner
    }

    public class Application
    {
        public static Application Current { get; private set; }

        public Window MainWindow { get; set; }

        public Application()
        {
            Current = this;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
        }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl
    {
    }
}
