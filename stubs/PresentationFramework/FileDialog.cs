// Stand-in for WPF's file dialogs (Microsoft.Win32 in PresentationFramework) under Mono: they hold their settings; nothing is shown, and ShowDialog answers as a user who cancels.
namespace Microsoft.Win32
{
    public abstract class CommonDialog
    {
        public bool? ShowDialog() => false;
    }

    public abstract class FileDialog : CommonDialog
    {
        public string FileName { get; set; } = string.Empty;

        public string InitialDirectory { get; set; }

        public string DefaultExt { get; set; }

        public string Filter { get; set; }

        public int FilterIndex { get; set; } = 1;

        public string Title { get; set; }
    }

    public sealed class OpenFileDialog : FileDialog
    {
    }

    public sealed class SaveFileDialog : FileDialog
    {
    }
}
