// Stand-in for WPF's element, window and application classes (PresentationFramework) under Mono: they hold their
// properties; a window is never shown, ShowDialog returns at once as if the user closed it, and Run ends at once.
using System.Linq;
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

        public double Left { get; set; }

        public double Top { get; set; }

        public bool IsActive => false;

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

        public WindowCollection Windows { get; } = new WindowCollection();

        public Application()
        {
            Current = this;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
        }

        private int shutdownCode;

        /// <summary>There is no dispatcher, so no unhandled exception is ever reported through it.</summary>
        public event Threading.DispatcherUnhandledExceptionEventHandler DispatcherUnhandledException
        {
            add { }
            remove { }
        }

        public event ExitEventHandler Exit;

        /// <summary>
        /// Starts and, with no window or dispatcher loop to wait on, ends at once: Exit is raised with the code
        /// a Shutdown asked for (0 if none), which is returned.
        /// </summary>
        public int Run()
        {
            OnStartup(new StartupEventArgs());
            var e = new ExitEventArgs(shutdownCode);
            OnExit(e);
            return e.ApplicationExitCode;
        }

        /// <summary>Asks for the end with this code; it comes when Run goes on.</summary>
        public void Shutdown(int exitCode)
        {
            shutdownCode = exitCode;
        }

        protected virtual void OnStartup(StartupEventArgs e)
        {
        }

        protected virtual void OnExit(ExitEventArgs e)
        {
            Exit?.Invoke(this, e);
        }
    }

    public class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs()
        {
        }

        /// <summary>The command line without the program's own path.</summary>
        public string[] Args { get; } = Environment.GetCommandLineArgs().Skip(1).ToArray();
    }

    public class ExitEventArgs : EventArgs
    {
        internal ExitEventArgs(int exitCode)
        {
            ApplicationExitCode = exitCode;
        }

        public int ApplicationExitCode { get; set; }
    }

    public delegate void ExitEventHandler(object sender, ExitEventArgs e);

    /// <summary>No session ends here; the type is there for the App classes that handle it.</summary>
    public class SessionEndingCancelEventArgs : ComponentModel.CancelEventArgs
    {
        internal SessionEndingCancelEventArgs()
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
