using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.IO;

namespace Belnedex.Seacd.Revit.Plugin.Core.Logic
{
    /// <summary>
    /// The program's project file that belongs to a Revit document.
    /// </summary>
    public static class ProjectFileLogic
    {
        /// <summary>The program's project file extension.</summary>
        private const string ProjectFileExtension = ".seacd";

        /// <summary>
        /// The program can be opened for the active document when it is a saved project (not a
        /// family): its project file lies beside the document's file.
        /// </summary>
        public static bool CanSeacdOpen(UIApplication application)
        {
            Document document = application?.ActiveUIDocument?.Document;
            return document != null && !document.IsFamilyDocument && !string.IsNullOrEmpty(document.PathName);
        }

        /// <summary>The project file of a saved document: its file with the program's extension.</summary>
        public static string GetProjectFilePath(Document document)
        {
            return Path.ChangeExtension(document.PathName, ProjectFileExtension);
        }
    }
}
