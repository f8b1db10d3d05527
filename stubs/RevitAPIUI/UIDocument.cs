// Stand-in for Revit's Autodesk.Revit.UI.UIDocument (RevitAPIUI): a document open in a window of the host.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        /// <summary>The model shown.</summary>
        public Document Document { get; }
    }
}
