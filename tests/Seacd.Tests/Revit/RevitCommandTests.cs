using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Belnedex.Seacd.Revit;
using Belnedex.Seacd.Revit.Addon.Core.Command;
using Belnedex.Seacd.Revit.Addon.Core.ViewModel;
using Belnedex.Seacd.Revit.Plugin.Core;
using Belnedex.Seacd.Revit.Plugin.Core.Logic;
using Xunit;
using Application = Belnedex.Seacd.Revit.Plugin.Core.Application;

namespace Seacd.Tests.Revit
{
    /// <summary>The Revit add-on's commands, called as Revit calls them.</summary>
    public class RevitCommandTests
    {
        private static readonly Type[] CommandTypes =
        {
            typeof(SeacdOpenCommand), typeof(OptionCommand), typeof(OnlineSupportCommand), typeof(OperationManualCommand),
            typeof(UserGuideCommand), typeof(UpdateHistoryCommand), typeof(VersionInfoCommand),
        };

        /// <summary>
        /// The commands that can be created under Mono: OptionCommand keeps its WPF window in a
        /// field, and Mono has no WPF to lay that field out.
        /// </summary>
        private static readonly Type[] CommandTypesWithoutWpf =
        {
            typeof(SeacdOpenCommand), typeof(OnlineSupportCommand), typeof(OperationManualCommand),
            typeof(UserGuideCommand), typeof(UpdateHistoryCommand), typeof(VersionInfoCommand),
        };

        private static UIApplication RevitWith(Document document)
        {
            return new UIApplication(document == null ? null : new UIDocument(document));
        }

        [Fact]
        public void Manifest_RegistersTheSevenCommandsByAssemblyAndFullClassName()
        {
            string dir = Path.GetDirectoryName(typeof(SeacdOpenCommand).Assembly.Location);
            var addIns = XDocument.Load(Path.Combine(dir, "Belnedex.Seacd.Revit.Addon.Core.addin")).Root.Elements("AddIn").ToList();

            Assert.All(addIns, addIn =>
            {
                Assert.Equal("Command", (string)addIn.Attribute("Type"));
                // Revit loads the assembly named beside the manifest and creates the class by its full name.
                Assert.Equal(typeof(SeacdOpenCommand).Assembly.Location, Path.Combine(dir, (string)addIn.Element("Assembly")));
                Assert.Equal((string)addIn.Element("FullClassName"), (string)addIn.Element("AvailabilityClassName"));
                Guid.Parse((string)addIn.Element("ClientId"));
            });
            Assert.Equal(CommandTypes.Select(t => t.FullName).OrderBy(n => n), addIns.Select(a => (string)a.Element("FullClassName")).OrderBy(n => n));
            Assert.Equal(7, addIns.Select(a => (string)a.Element("ClientId")).Distinct().Count());
        }

        [Fact]
        public void IsCommandAvailable_IsFalseWithoutAnActiveDocument()
        {
            foreach (Type type in CommandTypesWithoutWpf)
            {
                var command = (IExternalCommandAvailability)Activator.CreateInstance(type);
                Assert.False(command.IsCommandAvailable(RevitWith(null), new CategorySet()), type.Name);
                Assert.False(command.IsCommandAvailable(null, new CategorySet()), type.Name);
            }
        }

        [Fact]
        public void SeacdOpen_IsUnavailableWithoutALicence_WhereTheOtherCommandsAreAvailable()
        {
            string rvt = Path.Combine(Path.GetTempPath(), "building.rvt");
            UIApplication revit = RevitWith(new Document(rvt));

            // The document alone would do: it is a saved project.
            Assert.True(ProjectFileLogic.CanSeacdOpen(revit));
            foreach (Type type in CommandTypesWithoutWpf.Skip(1))
            {
                Assert.True(((IExternalCommandAvailability)Activator.CreateInstance(type)).IsCommandAvailable(revit, new CategorySet()), type.Name);
            }
            // No licence is confirmed here, so the program cannot be opened from Revit.
            Assert.False(new SeacdOpenCommand().IsCommandAvailable(revit, new CategorySet()));
            Assert.False(Application.IsLicensed());
        }

        [Fact]
        public void CanSeacdOpen_NeedsASavedProjectDocument()
        {
            Assert.False(ProjectFileLogic.CanSeacdOpen(RevitWith(new Document(""))));
            Assert.False(ProjectFileLogic.CanSeacdOpen(RevitWith(new Document("/models/door.rfa", true))));
            Assert.Equal(Path.Combine("/models", "building.seacd"), ProjectFileLogic.GetProjectFilePath(new Document(Path.Combine("/models", "building.rvt"))));
        }

        [Fact]
        public void ManualCommands_OpenTheManualNamedAfterTheTitle_AndFailWhenItIsMissing()
        {
            string manualDir = SefRApp.ManualFolderPath;
            string manual = Path.Combine(manualDir, Application.Title + "_forRevit操作マニュアル.pdf");
            string marker = manual + ".opened";
            var revit = new ExternalCommandData(RevitWith(new Document("building.rvt")));
            string message = "";
            try
            {
                // Not installed: the command reports it in a dialog and tells Revit it failed.
                Assert.Equal(Result.Failed, new OperationManualCommand().Execute(revit, ref message, new ElementSet()));
                Assert.Equal(Result.Failed, new UserGuideCommand().Execute(revit, ref message, new ElementSet()));

                // Installed: the file is handed to the system to open. An executable stands in for
                // the PDF so that opening it leaves a mark instead of starting a viewer.
                Directory.CreateDirectory(manualDir);
                File.WriteAllText(manual, "#!/bin/sh\ntouch \"" + marker + "\"\n");
                Chmod(manual);
                Assert.Equal(Result.Succeeded, new OperationManualCommand().Execute(revit, ref message, new ElementSet()));
                Assert.True(WaitFor(marker), "the manual was not opened");
            }
            finally
            {
                File.Delete(manual);
                File.Delete(marker);
            }
        }

        [Fact]
        public void OptionViewModel_SavesTheFamilyFolderForTheNextStart()
        {
            // The options dialog is where SeacdOpen sends the user to correct the family folder.
            string path = Application.SefrAppConfigFilePath;
            string saved = File.Exists(path) ? File.ReadAllText(path) : null;
            string before = Application.SefrAppConfig.RugGenericFamilyDirectoryPath;
            try
            {
                var vm = new OptionViewModel();
                Assert.Equal(before, vm.RugGenericFamilyDirectoryPath);
                vm.RugGenericFamilyDirectoryPath = @"D:\RUG\4_機械設備\機械設備";
                vm.Save();

                Assert.Equal(@"D:\RUG\4_機械設備\機械設備", Application.SefrAppConfig.RugGenericFamilyDirectoryPath);
                Assert.Equal(@"D:\RUG\4_機械設備\機械設備", SefrAppConfig.Load(path).RugGenericFamilyDirectoryPath);
            }
            finally
            {
                Application.SefrAppConfig.RugGenericFamilyDirectoryPath = before;
                if (saved == null)
                {
                    File.Delete(path);
                }
                else
                {
                    File.WriteAllText(path, saved);
                }
            }
        }

        private static void Chmod(string path)
        {
            using (var chmod = System.Diagnostics.Process.Start("chmod", "+x \"" + path + "\""))
            {
                chmod.WaitForExit();
            }
        }

        private static bool WaitFor(string path)
        {
            for (int i = 0; i < 100 && !File.Exists(path); i++)
            {
                Thread.Sleep(50);
            }
            return File.Exists(path);
        }
    }
}
