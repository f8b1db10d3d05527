// Stand-in for Revit's Autodesk.Revit.UI.IExternalCommandAvailability (RevitAPIUI).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>Tells the host whether a command can be picked now (otherwise it is greyed out).</summary>
    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }
}
