/*
 * Drives the add-on's seven commands through the entry points Revit uses. These are the .addin
 * manifest, IsCommandAvailable, and Execute with ExternalCommandData built over a Document made
 * from a path. Several tests change static state: the app config's family folder, the web config
 * file and a log4net logger. Each restores that state in a finally block. WithShownMessages
 * catches the message boxes through a Trace listener. Files handed to the system to open are shell
 * scripts that create a marker file, and WaitFor polls until the marker appears.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelnedexFw.Revit.Model;
using Belnedex.Seacd.Revit;
using Belnedex.Seacd.Revit.Addon.Core.Command;
using Belnedex.Seacd.Revit.Addon.Core.ViewModel;
using Belnedex.Seacd.Revit.Plugin.Core;
using Belnedex.Seacd.Revit.Plugin.Core.Logic;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Seacd.Tests.Seacd.Start;
using Xunit;
using Application = Belnedex.Seacd.Revit.Plugin.Core.Application;

namespace Seacd.Tests.Revit
{
    /// <summary>The Revit add-on's commands, called as Revit calls them.</summary>
    public class RevitCommandTests
    {
        /// <summary>
        /// SeacdOpenCommand must stay first, because the tests use Skip(1) to get the other six.
        /// </summary>
        private static readonly Type[] CommandTypes =
        {
            typeof(SeacdOpenCommand), typeof(OptionCommand), typeof(OnlineSupportCommand), typeof(OperationManualCommand),
            typeof(UserGuideCommand), typeof(UpdateHistoryCommand), typeof(VersionInfoCommand),
        };

        /// <summary>
        /// A null document gives an application with no UIDocument, which is the "no active
        /// document" case.
        /// </summary>
        private static UIApplication RevitWith(Document document)
        {
            return new UIApplication(document == null ? null : new UIDocument(document));
        }

        [Fact]
        public void Manifest_RegistersTheSevenCommandsByAssemblyAndFullClassName()
        {
            // The manifest is expected in the output folder beside the command assembly.
            string dir = Path.GetDirectoryName(typeof(SeacdOpenCommand).Assembly.Location);
            var addIns = XDocument.Load(Path.Combine(dir, "Belnedex.Seacd.Revit.Addon.Core.addin")).Root.Elements("AddIn").ToList();

            Assert.All(addIns, addIn =>
            {
                Assert.Equal("Command", (string)addIn.Attribute("Type"));
                // Revit loads the assembly named beside the manifest and creates the class by its full name.
                Assert.Equal(typeof(SeacdOpenCommand).Assembly.Location, Path.Combine(dir, (string)addIn.Element("Assembly")));
                // Each command class is also its own availability class, which is why the tests
                // can cast a command instance to IExternalCommandAvailability.
                Assert.Equal((string)addIn.Element("FullClassName"), (string)addIn.Element("AvailabilityClassName"));
                // Guid.Parse throws on a malformed ClientId, which fails the test.
                Guid.Parse((string)addIn.Element("ClientId"));
            });
            // Both sides are sorted, so the manifest's order does not matter, but each command
            // must appear exactly once.
            Assert.Equal(CommandTypes.Select(t => t.FullName).OrderBy(n => n), addIns.Select(a => (string)a.Element("FullClassName")).OrderBy(n => n));
            // The seven ClientIds must all differ.
            Assert.Equal(7, addIns.Select(a => (string)a.Element("ClientId")).Distinct().Count());
        }

        [Fact]
        public void IsCommandAvailable_IsFalseWithoutAnActiveDocument()
        {
            foreach (Type type in CommandTypes)
            {
                var command = (IExternalCommandAvailability)Activator.CreateInstance(type);
                Assert.False(command.IsCommandAvailable(RevitWith(null), new CategorySet()), type.Name);
                // A null application must also report the command unavailable rather than throw.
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
            // Skip(1) leaves out SeacdOpenCommand, which is checked separately below.
            foreach (Type type in CommandTypes.Skip(1))
            {
                Assert.True(((IExternalCommandAvailability)Activator.CreateInstance(type)).IsCommandAvailable(revit, new CategorySet()), type.Name);
            }
            // No licence is confirmed here, so the program cannot be opened from Revit.
            Assert.False(new SeacdOpenCommand().IsCommandAvailable(revit, new CategorySet()));
            // This is the reason SeacdOpen is unavailable while the document check above passes.
            Assert.False(Application.IsLicensed());
        }

        [Fact]
        public void CanSeacdOpen_NeedsASavedProjectDocument()
        {
            // An empty path is treated as a project that was never saved.
            Assert.False(ProjectFileLogic.CanSeacdOpen(RevitWith(new Document(""))));
            Assert.False(ProjectFileLogic.CanSeacdOpen(RevitWith(new Document("/models/door.rfa", true))));
            // The project file keeps the model's folder and name with the .seacd extension:
            // /models/building.rvt becomes /models/building.seacd.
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
                // The user guide also fails before the manual file exists.
                Assert.Equal(Result.Failed, new UserGuideCommand().Execute(revit, ref message, new ElementSet()));

                // Installed: the file is handed to the system to open. An executable stands in for
                // the PDF so that opening it leaves a mark instead of starting a viewer.
                Directory.CreateDirectory(manualDir);
                // The shebang lets the system run the script as the "PDF", and running it creates
                // the marker.
                File.WriteAllText(manual, "#!/bin/sh\ntouch \"" + marker + "\"\n");
                // Without the execute bit the system could not run the script, and no marker would
                // appear.
                Chmod(manual);
                Assert.Equal(Result.Succeeded, new OperationManualCommand().Execute(revit, ref message, new ElementSet()));
                // Opening the file is asynchronous, so the test polls for the marker instead of
                // checking it once.
                Assert.True(WaitFor(marker), "the manual was not opened");
            }
            finally
            {
                // Both files are removed even when an assertion fails; the manual folder itself is
                // left in place.
                File.Delete(manual);
                File.Delete(marker);
            }
        }

        [Fact]
        public void OptionViewModel_SavesTheFamilyFolderForTheNextStart()
        {
            // The options dialog is where SeacdOpen sends the user to correct the family folder.
            string path = Application.SefrAppConfigFilePath;
            // null records that no config file existed, so the finally block deletes the file
            // instead of writing it back.
            string saved = File.Exists(path) ? File.ReadAllText(path) : null;
            string before = Application.SefrAppConfig.RugGenericFamilyDirectoryPath;
            try
            {
                var vm = new OptionViewModel();
                // The view model starts from the in-memory config value.
                Assert.Equal(before, vm.RugGenericFamilyDirectoryPath);
                vm.RugGenericFamilyDirectoryPath = @"D:\RUG\4_機械設備\機械設備";
                vm.Save();

                Assert.Equal(@"D:\RUG\4_機械設備\機械設備", Application.SefrAppConfig.RugGenericFamilyDirectoryPath);
                // Reloading the file shows that Save wrote to disk and did not only update the
                // in-memory config.
                Assert.Equal(@"D:\RUG\4_機械設備\機械設備", SefrAppConfig.Load(path).RugGenericFamilyDirectoryPath);
            }
            finally
            {
                // The config is static and shared with other tests, so its value is put back
                // first.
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

        [Fact]
        public void SeacdOpen_RefusesAFamilyFolderOutsideTheEquipmentFolder_AndOpensTheOptions()
        {
            // tests/run sets MONO_IOMAP=all: the backslashes are folder separators, as on Windows
            // (without it they are part of one folder's name, and the path ends in the same text).
            string root = NewFolder();
            string rug = Path.Combine(root, "RUG");
            Directory.CreateDirectory(rug + @"\4_機械設備\機械設備");
            Directory.CreateDirectory(rug + @"\4_機械設備");
            string before = Application.SefrAppConfig.RugGenericFamilyDirectoryPath;
            // A MemoryAppender on OptionCommand's logger shows whether the options command ran.
            var hierarchy = (Hierarchy)log4net.LogManager.GetRepository(typeof(OptionCommand).Assembly);
            var optionLog = new MemoryAppender();
            var optionLogger = (Logger)hierarchy.GetLogger(typeof(OptionCommand).FullName);
            bool configured = hierarchy.Configured;
            optionLogger.AddAppender(optionLog);
            // log4net skips logging in a repository that is not marked configured, so the flag is
            // set here and its old value is restored afterwards.
            hierarchy.Configured = true;
            try
            {
                // Not the equipment subfolder; the right ending but no such folder; shorter than the ending.
                foreach (string folder in new[] { rug + @"\4_機械設備", rug + @"\none\4_機械設備\機械設備", Path.GetTempPath() })
                {
                    // Clearing the appender lets each folder's check count only its own events.
                    optionLog.Clear();
                    Assert.Equal(Result.Failed, SeacdOpen(folder, out _, out string shown));
                    Assert.Contains(Application.Title + ": " + RevitMessage.RUGフォルダ_エラー, shown);
                    // Exactly one start event means the refusal opened the options exactly once.
                    Assert.Single(optionLog.GetEvents(), e => e.RenderedMessage.StartsWith("Start OptionCommand.Execute"));
                }
            }
            finally
            {
                // Restore the logger, the repository flag, the static family folder and the
                // temporary folder, in that order.
                optionLogger.RemoveAppender(optionLog);
                hierarchy.Configured = configured;
                Application.SefrAppConfig.RugGenericFamilyDirectoryPath = before;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void SeacdOpen_HandsTheEquipmentFolderOnToOpeningTheProgram()
        {
            string root = NewFolder();
            string equipment = Path.Combine(root, "RUG") + @"\4_機械設備\機械設備";
            Directory.CreateDirectory(equipment);
            string before = Application.SefrAppConfig.RugGenericFamilyDirectoryPath;
            try
            {
                // Opening the program stops at the licence, which is not confirmed here.
                Assert.Equal(Result.Failed, SeacdOpen(equipment, out string message, out string shown));
                // The message returned to Revit through ref carries the licence text, so opening
                // reached the licence step.
                Assert.Equal("ライセンスが認証されていないため、" + Application.Title + "を起動できません。", message);
                // No folder error means the folder check passed before the licence stopped the
                // command.
                Assert.DoesNotContain(RevitMessage.RUGフォルダ_エラー, shown);
            }
            finally
            {
                Application.SefrAppConfig.RugGenericFamilyDirectoryPath = before;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void UpdateHistory_OpensTheAddressBuiltFromTheFormatAndVersion_AndWarnsWithoutOne()
        {
            string config = Application.SefrWebConfigFilePath;
            // The web config is read before the test overwrites it, so the finally block can
            // restore it.
            string saved = File.ReadAllText(config);
            string dir = NewFolder();
            Version version = Application.ProgramVersion;
            // The "page" is an executable named after the version, so that opening it leaves a mark.
            string page = Path.Combine(dir, version.Major + "." + version.Minor + "." + version.Build);
            string marker = page + ".opened";
            File.WriteAllText(page, "#!/bin/sh\ntouch \"" + marker + "\"\n");
            Chmod(page);
            try
            {
                // A successful open returns Succeeded and shows no message.
                Assert.Equal(Result.Succeeded, UpdateHistory(Path.Combine(dir, "{0}.{1}.{2}"), out string shown));
                Assert.True(WaitFor(marker), "the update history was not opened");
                Assert.Equal("", shown);

                // A format the version cannot fill: the warning shows the address as it stood.
                Assert.Equal(Result.Succeeded, UpdateHistory(Path.Combine(dir, "{3}"), out shown));
                // Index {3} is beyond the three version parts, so formatting fails and the warning
                // shows the format unfilled; the command still returns Succeeded.
                Assert.Contains("更新履歴: 更新履歴を開くことができません。" + Environment.NewLine + "アドレス: " + Path.Combine(dir, "{3}"), shown);

                // No address in the settings.
                Assert.Equal(Result.Succeeded, UpdateHistory("", out shown));
                Assert.Contains("更新履歴: 更新履歴を開くことができません。" + Environment.NewLine + "アドレスを取得できませんでした。", shown);
            }
            finally
            {
                // Restores the saved web config text, undoing the files written by UpdateHistory.
                File.WriteAllText(config, saved);
                Directory.Delete(dir, true);
            }
        }

        private static Result SeacdOpen(string familyFolder, out string message, out string shown)
        {
            // The command reads the family folder from the static config, so it has to be set
            // before Execute.
            Application.SefrAppConfig.RugGenericFamilyDirectoryPath = familyFolder;
            string text = "";
            // The command's result comes back through the out parameter of WithShownMessages, and
            // the Revit message comes back through ref text.
            shown = WithShownMessages(() => new SeacdOpenCommand().Execute(new ExternalCommandData(RevitWith(new Document("building.rvt"))), ref text, new ElementSet()), out Result result);
            message = text;
            return result;
        }

        private static Result UpdateHistory(string urlFormat, out string shown)
        {
            // Replaces the web config with one holding only the update history address format.
            new XElement("SefrWebConfig", new XElement("UpdateHistoryUrlFormat", urlFormat)).Save(Application.SefrWebConfigFilePath);
            string message = "";
            shown = WithShownMessages(() => new UpdateHistoryCommand().Execute(new ExternalCommandData(RevitWith(new Document("building.rvt"))), ref message, new ElementSet()), out Result result);
            return result;
        }

        /// <summary>Runs the command; returns the message boxes it showed ("caption: text" lines).</summary>
        private static string WithShownMessages(Func<Result> command, out Result result)
        {
            // The listener is attached only while the command runs and is removed in finally, so
            // later tests' messages are not captured.
            var shown = new TraceMessages();
            Trace.Listeners.Add(shown);
            try
            {
                result = command();
            }
            finally
            {
                Trace.Listeners.Remove(shown);
            }
            return shown.Text;
        }


        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "seacd-revit-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        private static void Chmod(string path)
        {
            // Waiting for chmod to exit ensures the file is executable before the command opens
            // it.
            using (var chmod = System.Diagnostics.Process.Start("chmod", "+x \"" + path + "\""))
            {
                chmod.WaitForExit();
            }
        }

        private static bool WaitFor(string path)
        {
            // This polls up to 100 times at 50 ms, about 5 seconds, and stops as soon as the file
            // exists.
            for (int i = 0; i < 100 && !File.Exists(path); i++)
            {
                Thread.Sleep(50);
            }
            // Checking once more after the loop catches a file that appeared during the last
            // sleep.
            return File.Exists(path);
        }
    }
}
