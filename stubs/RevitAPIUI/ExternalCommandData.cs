// Stand-in for Revit's Autodesk.Revit.UI.ExternalCommandData (RevitAPIUI): what the host hands to a command.
namespace Autodesk.Revit.UI
{
    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        /// <summary>The running host.</summary>
        public UIApplication Application { get; }
    }
}
