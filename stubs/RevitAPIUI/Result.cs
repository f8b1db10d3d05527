// Stand-in for Revit's Autodesk.Revit.UI.Result (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    /// <summary>What an external command tells the host when it ends.</summary>
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }
}
