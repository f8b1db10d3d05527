// Stand-in for Revit's Autodesk.Revit.DB.ElementSet (RevitAPI): the elements a failed command hands back to the host.
namespace Autodesk.Revit.DB
{
    /// <summary>A set of elements; the add-on only passes it on.</summary>
    public class ElementSet
    {
    }
}
