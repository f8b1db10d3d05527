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
            var patterns = FilterPatterns();
            if (patterns.Length == 0 || !Directory.Exists(InitialDirectory))
            {
                return false;
            }
            var files = patterns.SelectMany(p => Directory.GetFiles(InitialDirectory, p)).Distinct().ToList();
            if (files.Count != 1)
            {
                return false;
            }
            FileName = files[0];
            return true;
        }
    }
}
