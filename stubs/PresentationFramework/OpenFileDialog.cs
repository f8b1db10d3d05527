// Stand-in for WPF's OpenFileDialog (Microsoft.Win32, PresentationFramework) under Mono: nothing is shown; it answers
// as a user who opens the one file that the folder it opens on (InitialDirectory) lists under the chosen filter, and
// cancels when the folder lists none or several.
using System;
using System.IO;
using System.Linq;

namespace Microsoft.Win32
{
    public sealed class OpenFileDialog : FileDialog
    {
        protected override bool RunDialog(IntPtr hwndOwner)
        {
            var parts = (Filter ?? string.Empty).Split('|');
            int pattern = (FilterIndex < 1 ? 1 : FilterIndex) * 2 - 1;
            if (pattern >= parts.Length || !Directory.Exists(InitialDirectory))
            {
                return false;
            }
            var files = parts[pattern].Split(';').SelectMany(p => Directory.GetFiles(InitialDirectory, p.Trim())).Distinct().ToList();
            if (files.Count != 1)
            {
                return false;
            }
            FileName = files[0];
            return true;
        }
    }
}
