using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace RevitExample
{
    /// <summary>
    /// Plays Revit's part: reads the add-in manifest, creates each command it registers, asks it
    /// whether it is available for the open model, and runs it, printing each result.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string model = Path.GetFullPath(args.Length > 0 ? args[0] : "example.rvt");
            var revit = new UIApplication(new UIDocument(new Document(model)));
            // The WPF stand-ins beside the example write the message boxes they would show to the trace.
            Trace.Listeners.Add(new ConsoleTraceListener());

            foreach (XElement addIn in XDocument.Load(Path.Combine(dir, "Belnedex.Seacd.Revit.Addon.Core.addin")).Root.Elements("AddIn"))
            {
                string name = (string)addIn.Element("FullClassName");
                Console.Write(name + ": ");
                Assembly assembly = Assembly.LoadFrom(Path.Combine(dir, (string)addIn.Element("Assembly")));
                object command = assembly.CreateInstance(name);

                bool available = ((IExternalCommandAvailability)command).IsCommandAvailable(revit, new CategorySet());
                Console.WriteLine("IsCommandAvailable=" + available);
                string message = "";
                Result result = ((IExternalCommand)command).Execute(new ExternalCommandData(revit), ref message, new ElementSet());
                Console.WriteLine("  Execute=" + result + (message.Length > 0 ? " (" + message + ")" : ""));
            }
        }
    }
}
