// Stand-in for Revit's Autodesk.Revit.DB.CategorySet (RevitAPI): the categories selected when the host asks for a command's availability.
namespace Autodesk.Revit.DB
{
    /// <summary>A set of categories; the add-on only receives it.</summary>
    public class CategorySet
    {
    }
}
