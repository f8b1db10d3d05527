// Stand-in for WPF's CommonDialog, FileDialog and SaveFileDialog (Microsoft.Win32, PresentationFramework) under Mono:
// nothing is shown; a save dialog answers as a user who presses Save on the name it offers (FileName in
// InitialDirectory, with the chosen filter's extension added when the name has none), or cancels when it offers none.
using System;
using System.IO;
using System.Linq;

namespace Microsoft.Win32
{
    public abstract class CommonDialog
    {
        public virtual bool? ShowDialog() => RunDialog(IntPtr.Zero);

        protected abstract bool RunDialog(IntPtr hwndOwner);
    }

    public abstract class FileDialog : CommonDialog
    {
        public string FileName { get; set; } = string.Empty;

        /// <summary>"Name|*.ext|Name|*.ext..."; FilterIndex counts its pairs from 1.</summary>
        public string Filter { get; set; } = string.Empty;

        public int FilterIndex { get; set; } = 1;

        public string DefaultExt { get; set; } = string.Empty;

        public string InitialDirectory { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        /// <summary>The chosen filter's patterns (none when the filter has no such pair).</summary>
        private protected string[] FilterPatterns()
        {
            var parts = (Filter ?? string.Empty).Split('|');
            int pattern = Math.Max(FilterIndex, 1) * 2 - 1;
            return pattern < parts.Length ? parts[pattern].Split(';').Select(p => p.Trim()).ToArray() : new string[0];
        }

        /// <summary>The extension of the chosen filter's first pattern ("" for none or a wildcard one).</summary>
        private protected string FilterExtension()
        {
            var extension = FilterPatterns().Select(Path.GetExtension).FirstOrDefault() ?? string.Empty;
            return extension.IndexOf('*') < 0 ? extension : string.Empty;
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
            if (!Path.HasExtension(path))
            {
                path += FilterExtension();
            }
            FileName = Path.GetFullPath(path);
            return true;
        }
    }
}
