using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;
using FileTypes = Belnedex.Seacd.Logic.UserSettingDataLogic.UserSettingFileTypes;
using ImportTypes = Belnedex.Seacd.Logic.UserSettingDataLogic.ImportUserSettingDataTypes;

namespace Seacd.Tests.Seacd.Import
{
    /// <summary>
    /// The user settings export (ExportCommands.UserSettingExport: UserSettingDataLogic.Export, its save
    /// dialog taking the offered name in the last used folder) read back by the import
    /// (ImportCommands.UserSettingImport: UserSettingDataLogic.Import checks the file and opens its
    /// dialog; the dialog's view model, which is internal and so made here by reflection on the
    /// unpacked file as Import makes it, writes what the user ticks). A whole file (the text data
    /// import presets) is put back as exported; of the options, only the ticked group's keys (drawing)
    /// take the exported values, the others keep the current ones. A file from a newer program
    /// version is refused with the message.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class UserSettingDataTests
    {
        private static TextDataImportPresetContainer SavePreset(string name)
        {
            var presets = new TextDataImportPresetContainer();
            presets.LoadData();
            presets.Items.Clear();
            presets.Items.Add(new TextDataImportPreset { Uid = Guid.NewGuid(), Name = name });
            presets.SaveData();
            return presets;
        }

        [Fact]
        public void ExportedSettings_ReadBackByTheImport_RestoreTheTickedOnes()
        {
            var previousRoot = Root.Current;
            var previousConfig = AppConfig.Current;
            var previousDir = Root.FileAccessDirPath;
            string configBefore = File.Exists(Root.AppConfigFilePath) ? File.ReadAllText(Root.AppConfigFilePath) : null;
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string exportDir = Path.Combine(dir, "export");
            string newerDir = Path.Combine(dir, "newer");
            string unpacked = Path.Combine(dir, "unpacked");
            Directory.CreateDirectory(exportDir);
            Directory.CreateDirectory(newerDir);
            var messages = new TraceMessages();
            try
            {
                Root.Current = new Root { GeneralMasterDirPath = Path.Combine(dir, "General"), UserEqDataDirPath = Path.Combine(dir, "UserEq") };
                // The logic takes its file list from Root when first used: the folder of that list is the one read here.
                Root.Current.GeneralMasterDirPath = UserSettingDataLogic.GetUserSettingFileInfo(FileTypes.諸元プリセット).FileDirectory;
                ShippedMasterData.Use();
                // The settings as Root.Initialize reads them.
                AppConfig.Current = AppConfig.LoadFile("Belnedex.Seacd.2.Config.", 10000, Root.AppConfigFilePath);
                AppConfig.Current.SetValue("IsMouseWheelDisplayScaling", true);
                AppConfig.Current.SetValue("DefaultPipeLengthMulti", 50);
                AppConfig.Current.SaveFile();
                SavePreset("社内書式");
                Assert.True(UserSettingDataLogic.IsExportFileExists());

                Trace.Listeners.Add(messages);
                Root.FileAccessDirPath = exportDir;
                UserSettingDataLogic.Export();
                Assert.Equal("ユーザー設定データのエクスポート: エクスポートが完了しました。\n", messages.Text);
                string exported = Directory.GetFiles(exportDir).Single();
                Assert.Equal(ModelConstants.UserSettingDataVersionExtensionName, Path.GetExtension(exported));

                // The settings change after the export.
                AppConfig.Current.SetValue("IsMouseWheelDisplayScaling", false);
                AppConfig.Current.SetValue("DefaultPipeLengthMulti", 70);
                AppConfig.Current.SaveFile();
                SavePreset("別書式");

                // The import takes the exported file to its dialog without a word.
                messages.Text = "";
                UserSettingDataLogic.Import();
                Assert.Equal("", messages.Text);

                // The dialog: both files' groups can be ticked; the user ticks the presets and the drawing options.
                ZipFile.ExtractToDirectory(exported, unpacked);
                var viewModelType = typeof(UserSettingDataLogic).Assembly.GetType("Belnedex.Seacd.ViewModel.UserSettingDataImportViewModel");
                var viewModel = (ViewModelBase)Activator.CreateInstance(viewModelType, unpacked);
                string asked = null;
                viewModel.Messenger.ShowMessage += (sender, e) => { asked = e.Message.Caption; e.Result = MessageBoxResult.Yes; };
                foreach (var item in (IEnumerable)viewModelType.GetProperty("ImportDataItems").GetValue(viewModel))
                {
                    var type = (ImportTypes)item.GetType().GetProperty("ImportUSDataType").GetValue(item);
                    bool enabled = (bool)item.GetType().GetProperty("IsEnabled").GetValue(item);
                    Assert.Equal(type == ImportTypes.諸元プリセット || type.ToString().StartsWith("オプション"), enabled);
                    item.GetType().GetProperty("IsSelected").SetValue(item, type == ImportTypes.諸元プリセット || type == ImportTypes.オプション_作図);
                }
                ((ICommand)viewModelType.GetProperty("OkCommand").GetValue(viewModel)).Execute(null);
                Assert.Equal("ユーザー設定データのインポート", asked);
                Assert.Null(viewModelType.GetProperty("ResultEx").GetValue(viewModel));

                var presets = new TextDataImportPresetContainer();
                presets.LoadData();
                Assert.Contains(presets.Items, p => p.Name == "社内書式");
                Assert.DoesNotContain(presets.Items, p => p.Name == "別書式");
                Assert.True(AppConfig.Current.GetValue("IsMouseWheelDisplayScaling", false));
                Assert.Equal(70, AppConfig.Current.GetValue("DefaultPipeLengthMulti", 0));
                Assert.Empty(Directory.GetFiles(Root.Current.GeneralMasterDirPath, "*.bak"));

                // A file written by a newer version of the program is not taken.
                string newer = Path.Combine(newerDir, "新版" + ModelConstants.UserSettingDataVersionExtensionName);
                string versionFile = Path.Combine(dir, "version.json");
                new UserSettingDataVersion { AppName = "SeACD", AppVersion = new Version(Root.ProgramVersion.Major + 1, 0, 0, 0) }.SaveFile(versionFile);
                using (var archive = ZipFile.Open(newer, ZipArchiveMode.Create))
                {
                    archive.CreateEntryFromFile(versionFile, ModelConstants.UserSettingDataVersionFileName);
                    archive.CreateEntryFromFile(Path.Combine(unpacked, "TextDataImportPreset.json"), "TextDataImportPreset.json");
                }
                messages.Text = "";
                Root.FileAccessDirPath = newerDir;
                UserSettingDataLogic.Import();
                Assert.Equal("ユーザー設定データのインポート: '新版.isscduser'は、ユーザー設定データではありません。\n", messages.Text);
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                Root.Current = previousRoot;
                AppConfig.Current = previousConfig;
                Root.FileAccessDirPath = previousDir;
                if (configBefore == null)
                {
                    File.Delete(Root.AppConfigFilePath);
                }
                else
                {
                    File.WriteAllText(Root.AppConfigFilePath, configBefore);
                }
                Directory.Delete(dir, true);
            }
        }
    }
}
