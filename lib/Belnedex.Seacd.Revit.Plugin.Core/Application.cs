using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Belnedex.Seacd.Revit.Plugin.Core.Logic;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Belnedex.Seacd.Revit.Plugin.Core
{
    /// <summary>
    /// The add-on's application state: its names and version, its settings, its licence, and the
    /// opening of the program from Revit.
    /// </summary>
    public static class Application
    {
        private static readonly Assembly Assembly = typeof(Application).Assembly;

        /// <summary>The folder the add-on is installed in.</summary>
        public static readonly string AssemblyDirPath = Path.GetDirectoryName(Assembly.Location);

        /// <summary>The program's title (used in captions and in the manual file names).</summary>
        public static readonly string Title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly, typeof(AssemblyTitleAttribute))).Title;

        /// <summary>The add-on's product name.</summary>
        public static readonly string ProgramName = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly, typeof(AssemblyProductAttribute))).Product;

        /// <summary>The add-on's version.</summary>
        public static readonly Version ProgramVersion = Assembly.GetName().Version;

        /// <summary>The web settings file, installed with the add-on.</summary>
        public static readonly string SefrWebConfigFilePath = Path.Combine(AssemblyDirPath, "SefrWebConfig.xml");

        /// <summary>The user's settings file, beside the program's own settings.</summary>
        public static readonly string SefrAppConfigFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Belnedex System Planning", "Seacd", "2", "Config", "SefrAppConfig.xml");

        /// <summary>The user's settings (the options dialog edits and saves them).</summary>
        public static SefrAppConfig SefrAppConfig { get; } = SefrAppConfig.Load(SefrAppConfigFilePath);

        /// <summary>The web settings as the file holds them now; null when there is no file.</summary>
        public static SefrWebConfig SefrWebConfig => SefrWebConfig.Load(SefrWebConfigFilePath);

        /// <summary>The licence shared with the program; null when it could not be read.</summary>
        public static LicenseManager LicenseManager { get; } = LoadLicense();

        private static LicenseManager LoadLicense()
        {
            try
            {
                var manager = new LicenseManager();
                manager.LoadData();
                return manager;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                return null;
            }
        }

        /// <summary>Whether the licence is confirmed: the program may be opened only then.</summary>
        public static bool IsLicensed()
        {
            if (LicenseManager == null)
            {
                return false;
            }
            if (!LicenseManager.IsLicense)
            {
                LicenseManager.TryActivate();
            }
            return LicenseManager.IsLicense;
        }

        /// <summary>
        /// Opens the program for the active Revit document in data-link mode: the document's
        /// project file when there is one, else a new project.
        /// </summary>
        public static Result OnSeacdOpenExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!IsLicensed())
            {
                message = "ライセンスが認証されていないため、" + Title + "を起動できません。";
                return Result.Failed;
            }

            string programPath = SefRApp.ProgramFilePath;
            if (programPath == null || !File.Exists(programPath))
            {
                message = Title + "がインストールされていません。";
                return Result.Failed;
            }

            Document document = commandData.Application.ActiveUIDocument.Document;
            string projectFilePath = ProjectFileLogic.GetProjectFilePath(document);
            string arguments = File.Exists(projectFilePath)
                ? "\"" + projectFilePath + "\" /DataLink"
                : "/NewApp /DataLink";
            Process.Start(programPath, arguments);
            return Result.Succeeded;
        }
    }
}
