// Stand-in for Revit's Autodesk.Revit.DB.Document (RevitAPI): an open model, known here by its file path.
namespace Autodesk.Revit.DB
{
    /// <summary>A Revit model open in the host. Whoever plays Revit's part creates it.</summary>
    public class Document
    {
        /// <param name="pathName">The model's file; empty for a model never saved.</param>
        /// <param name="isFamilyDocument">True for a family (.rfa) rather than a project.</param>
        public Document(string pathName, bool isFamilyDocument = false)
        {
            PathName = pathName ?? "";
            IsFamilyDocument = isFamilyDocument;
        }

        /// <summary>The model's file path; empty until it is saved.</summary>
        public string PathName { get; }

        /// <summary>Whether the model is a family rather than a project.</summary>
        public bool IsFamilyDocument { get; }
    }
}
