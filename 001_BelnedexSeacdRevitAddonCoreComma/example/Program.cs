using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace RevitExample
{
    /// <summary>
    /// Plays Revit's part and no more: reads the add-in manifest, creates each command it
    /// registers, asks it whether it is available for an open project, and runs it if so.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Commands whose Execute is followed in the code, not run: they open a WPF window or
        /// message box (Mono has none) or a web page.
        /// </summary>
        private static readonly Dictionary<string, string> NotRun = new Dictionary<string, string>
        {
            ["Belnedex.Seacd.Revit.Addon.Core.Command.OptionCommand"] = "opens the options window (WPF)",
            ["Belnedex.Seacd.Revit.Addon.Core.Command.VersionInfoCommand"] = "opens the version window (WPF)",
            ["Belnedex.Seacd.Revit.Addon.Core.Command.UpdateHistoryCommand"] = "opens the update history page, or says in a WPF message box that it cannot",
            ["Belnedex.Seacd.Revit.Addon.Core.Command.OnlineSupportCommand"] = "opens the support page",
        };

        private static void Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string model = Path.GetFullPath(args.Length > 0 ? args[0] : "example.rvt");
            var revit = new UIApplication(new UIDocument(new Document(model)));

            foreach (XElement addIn in XDocument.Load(Path.Combine(dir, "Belnedex.Seacd.Revit.Addon.Core.addin")).Root.Elements("AddIn"))
            {
                string name = (string)addIn.Element("FullClassName");
                Console.Write(name + ": ");
                Assembly assembly = Assembly.LoadFrom(Path.Combine(dir, (string)addIn.Element("Assembly")));
                object command;
                try
                {
                    command = assembly.CreateInstance(name);
                }
                catch (TypeLoadException ex)
                {
                    Console.WriteLine("cannot be created here: " + ex.Message);
                    continue;
                }

                bool available = ((IExternalCommandAvailability)command).IsCommandAvailable(revit, new CategorySet());
                Console.WriteLine("IsCommandAvailable=" + available);
                if (!available)
                {
                    continue;
                }
                if (NotRun.TryGetValue(name, out string why))
                {
                    Console.WriteLine("  Execute followed in the code, not run: " + why);
                }
                else
                {
                    string message = "";
                    Result result = ((IExternalCommand)command).Execute(new ExternalCommandData(revit), ref message, new ElementSet());
                    Console.WriteLine("  Execute=" + result + (message.Length > 0 ? " (" + message + ")" : ""));
                }
            }
        }
    }
}
