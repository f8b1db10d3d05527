// Stand-in for WPF's CommonDialog, FileDialog and SaveFileDialog (Microsoft.Win32, PresentationFramework) under
// Mono: nothing is shown; a save dialog answers as a user who presses Save on the name it offers (FileName in
// InitialDirectory, with the chosen filter's extension added when the name has none), or cancels when it offers none.
using System;
using System.IO;

namespace Microsoft.Win32
{
    public abstract class CommonDialog
    {
        public object Tag { get; set; }

        public virtual bool? ShowDialog() => RunDialog(IntPtr.Zero);

        protected abstract bool RunDialog(IntPtr hwndOwner);
    }

    public abstract class FileDialog : CommonDialog
    {
        public string FileName { get; set; } = string.Empty;

        public string Filter { get; set; } = string.Empty;

        public int FilterIndex { get; set; } = 1;

        public string InitialDirectory { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public string DefaultExt { get; set; } = string.Empty;

        public bool AddExtension { get; set; } = true;

        /// <summary>The extension the dialog adds: the first pattern's of the chosen filter ("Name|*.ext|..."), else DefaultExt.</summary>
        private protected string ExtensionToAdd()
        {
            var parts = (Filter ?? string.Empty).Split('|');
            int pattern = (FilterIndex < 1 ? 1 : FilterIndex) * 2 - 1;
            if (pattern < parts.Length)
            {
                var extension = Path.GetExtension(parts[pattern].Split(';')[0].Trim());
                if (!string.IsNullOrEmpty(extension) && extension.IndexOf('*') < 0)
                {
                    return extension;
                }
            }
            return string.IsNullOrEmpty(DefaultExt) ? string.Empty : "." + DefaultExt.TrimStart('.');
        }
    }

    public sealed class SaveFileDialog : FileDialog
    {
        protected override bool RunDialog(IntPtr hwndOwner)
        {
            if (string.IsNullOrEmpty(FileName))
            {
                return false;
            }
            var path = Path.Combine(InitialDirectory ?? string.Empty, FileName);
            if (AddExtension && !Path.HasExtension(path))
            {
                path += ExtensionToAdd();
            }
            FileName = Path.GetFullPath(path);
            return true;
        }
    }
}
