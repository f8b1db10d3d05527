// Stand-in for Revit's Autodesk.Revit.UI.IExternalCommand (RevitAPIUI).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>A command the host runs when the user picks it.</summary>
    public interface IExternalCommand
    {
        /// <param name="message">On failure, a message the host shows.</param>
        /// <param name="elements">On failure, the elements the host highlights.</param>
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }
}
