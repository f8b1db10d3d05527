// Stand-in for Revit's Autodesk.Revit.UI.TaskDialog (RevitAPIUI): the host's message dialog, written to the console here.
using System;

namespace Autodesk.Revit.UI
{
    public class TaskDialog
    {
        /// <summary>Shows a message with a title; here it is written to standard output.</summary>
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine("[{0}] {1}", title, mainInstruction);
        }
    }
}
