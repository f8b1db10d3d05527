using Microsoft.Win32;
using System.IO;

// The add-on's commands find SefRApp without a using, so it lives in their enclosing namespace.
namespace Belnedex.Seacd.Revit
{
    /// <summary>
    /// Where the add-on and the program are installed.
    /// </summary>
    public static class SefRApp
    {
        /// <summary>The program's registry key, holding its install folder.</summary>
        private const string ProgramRegKeyPath = @"SOFTWARE\Belnedex System Planning\Seacd\2";

        /// <summary>The manuals, installed in the add-on's folder.</summary>
        public static string ManualFolderPath => Path.Combine(Belnedex.Seacd.Revit.Plugin.Core.Application.AssemblyDirPath, "Manual");

        /// <summary>The program's executable; null when the program is not installed.</summary>
        public static string ProgramFilePath
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProgramRegKeyPath))
                {
                    string installFolder = key?.GetValue("InstallFolder") as string;
                    return string.IsNullOrEmpty(installFolder) ? null : Path.Combine(installFolder, "Belnedex.Seacd.exe");
                }
            }
        }
    }
}
