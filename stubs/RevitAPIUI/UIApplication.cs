// Stand-in for Revit's Autodesk.Revit.UI.UIApplication (RevitAPIUI): the running host and its active document.
namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        /// <param name="activeUIDocument">The document in the active window; null when none is open.</param>
        public UIApplication(UIDocument activeUIDocument)
        {
            ActiveUIDocument = activeUIDocument;
        }

        /// <summary>The document in the active window; null when none is open.</summary>
        public UIDocument ActiveUIDocument { get; }
    }
}
