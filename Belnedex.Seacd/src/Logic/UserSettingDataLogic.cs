/*
 * Packs the application's user setting files into one zip archive and reads such an archive back.
 * A static table pairs each UserSettingFileTypes value with a file location. Export zips every
 * listed file that exists, together with a version record. Import extracts a chosen archive into a
 * temporary folder and checks the version record and that at least one known file name is present.
 * It then passes that folder to UserSettingDataImportViewModel in a modal dialog. Both paths
 * remember the folder the user picked in Root.FileAccessDirPath and work in a temporary directory
 * that a finally block deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using Microsoft.Win32;

namespace Belnedex.Seacd.Logic
{
    public static class UserSettingDataLogic
    {
        #region 定数値

        /// <summary>
        /// Export writes this name into the version record, and CheckImportFile rejects any archive
        /// whose record holds a different name.
        /// </summary>
        private static readonly string DataVersionAppName = "SeACD";

        private static readonly Version ValidVersionStart = new Version(2, 0, 530, 0);

        private static readonly string UserSettingFilterName = "ユーザー設定データファイル";

        /// <summary>
        /// Prefix of the suggested export name, which becomes Seacd_yyyy_MM_dd followed by the data
        /// extension.
        /// </summary>
        private static readonly string UserSettingFileNamePrefix = "Seacd";

        /// <summary>
        /// ユーザー設定データファイルの情報リスト
        /// </summary>
        private static readonly List<UserSettingFileInfo> userSettingFileInfoList = new List<UserSettingFileInfo>()
        {
            new UserSettingFileInfo(UserSettingFileTypes.屋外設計条件R3, Root.Current.GeneralMasterDirPath, OutdoorConditionMasterContainer.OutdoorConditionFileNameR03),
            new UserSettingFileInfo(UserSettingFileTypes.屋外設計条件R6, Root.Current.GeneralMasterDirPath, OutdoorConditionMasterContainer.OutdoorConditionFileNameR06),
            new UserSettingFileInfo(UserSettingFileTypes.屋内設計条件R3, Root.Current.GeneralMasterDirPath, IndoorConditionMasterContainer.IndoorConditionFileNameR03),
            new UserSettingFileInfo(UserSettingFileTypes.屋内設計条件R6, Root.Current.GeneralMasterDirPath, IndoorConditionMasterContainer.IndoorConditionFileNameR06),
            new UserSettingFileInfo(UserSettingFileTypes.諸元グループR3, Root.Current.GeneralMasterDirPath, RoomGroupContainer.MasterFileNameR03),
            new UserSettingFileInfo(UserSettingFileTypes.諸元グループR6, Root.Current.GeneralMasterDirPath, RoomGroupContainer.MasterFileNameR06),
            new UserSettingFileInfo(UserSettingFileTypes.機器表カスタムデータ旧, Root.Current.GeneralMasterDirPath, "AppTableCustom.json"),
            new UserSettingFileInfo(UserSettingFileTypes.機器表カスタムデータ新, Root.Current.GeneralMasterDirPath, "AppTableCustom2.json"),
            new UserSettingFileInfo(UserSettingFileTypes.簡易ダクト抵抗_抵抗値, Root.Current.GeneralMasterDirPath, VDuctResistanceMaster.fileName),
            new UserSettingFileInfo(UserSettingFileTypes.諸元プリセット, Root.Current.GeneralMasterDirPath, "TextDataImportPreset.json"),
            new UserSettingFileInfo(UserSettingFileTypes.ユーザー機器, Root.Current.UserEqDataDirPath, "UserMaster_info.json"),
            new UserSettingFileInfo(UserSettingFileTypes.オプション, Root.AppConfigFilePath),
        };

        /// <summary>
        /// エクスポート／インポート データ
        /// </summary>
        public enum UserSettingFileTypes
        {
            屋外設計条件R3,
            屋外設計条件R6,
            屋内設計条件R3,
            屋内設計条件R6,
            諸元グループR3,
            諸元グループR6,
            /// <summary>
            /// The old and new equipment-table files are separate entries, so Export zips whichever
            /// of the two exist.
            /// </summary>
            機器表カスタムデータ旧,
            機器表カスタムデータ新,
            簡易ダクト抵抗_抵抗値,
            諸元プリセット,
            ユーザー機器,
            /// <summary>
            /// Built from a full path through the two-argument constructor, so its directory and
            /// name come from splitting Root.AppConfigFilePath.
            /// </summary>
            オプション,
        }

        /// <summary>
        /// ユーザー設定データ インポート対象
        /// </summary>
        public enum ImportUserSettingDataTypes
        {
            /// <summary>
            /// Display names label the import choices. This enum has one 機器表カスタム entry where
            /// UserSettingFileTypes has old and new, and four オプション entries where
            /// UserSettingFileTypes has one.
            /// </summary>
            [Display(Name = "屋外設計条件 R3")]
            屋外設計条件R3,

            [Display(Name = "屋外設計条件 R6")]
            屋外設計条件R6,

            [Display(Name = "屋内設計条件 R3")]
            屋内設計条件R3,

            [Display(Name = "屋内設計条件 R6")]
            屋内設計条件R6,

            [Display(Name = "諸元グループ R3")]
            諸元グループR3,

            [Display(Name = "諸元グループ R6")]
            諸元グループR6,

            [Display(Name = "ユーザー機器データ")]
            ユーザー機器,

            [Display(Name = "機器表カスタムデータ")]
            機器表カスタム,

            [Display(Name = "簡易ダクト抵抗 各種抵抗値")]
            簡易ダクト抵抗_抵抗値,

            [Display(Name = "諸元CSV・TSVインポートプリセットデータ")]
            諸元プリセット,

            [Display(Name = "オプション - 機器設定")]
            オプション_機器設定,

            [Display(Name = "オプション - 換気")]
            オプション_換気,

            [Display(Name = "オプション - 作図")]
            オプション_作図,

            [Display(Name = "オプション - 特記事項")]
            オプション_特記事項,
        }

        /// <summary>
        /// ファイル情報定義クラス
        /// </summary>
        public class UserSettingFileInfo
        {
            /// <summary>
            /// Keeps directory and name apart, because import matching in
            /// GetUserSettingFileInfo(string) compares FileName alone.
            /// </summary>
            public UserSettingFileInfo(UserSettingFileTypes userSettingFileType, string fileDirectory, string fileName)
            {
                this.UserSettingFileType = userSettingFileType;

                this.FileDirectory = fileDirectory;
                this.FileName = fileName;
            }

            /// <summary>
            /// Splits a full path so this entry has the same FileName shape as the others.
            /// </summary>
            public UserSettingFileInfo(UserSettingFileTypes userSettingFileType, string filePath)
            {
                this.UserSettingFileType = userSettingFileType;

                this.FileDirectory = Path.GetDirectoryName(filePath);
                this.FileName = Path.GetFileName(filePath);
            }

            public UserSettingFileTypes UserSettingFileType { get; private set; }

            public string FileDirectory { get; private set; }

            public string FileName { get; private set; }

            /// <summary>
            /// Recombined on every read from the two parts fixed at construction.
            /// </summary>
            public string FilePath
            {
                get
                {
                    return Path.Combine(this.FileDirectory, this.FileName);
                }
            }
        }

        #endregion


        #region インポート処理

        /// <summary>
        /// ユーザー設定データのインポート
        /// </summary>
        public static void Import()
        {
            var dlg = new OpenFileDialog()
            {
                Title = "ユーザー設定データのインポート",
                InitialDirectory = Root.GetFileAccessDirPath(),
                Filter = UserSettingFilterName + string.Format(" (*{0})| *{0}|すべてのファイル (*.*)|*.*", ModelConstants.UserSettingDataVersionExtensionName),
                FilterIndex = 0,
            };

            Exception ex;

            // True means a file was chosen. Otherwise ex tells a failed dialog, reported in the
            // else branch, apart from a plain cancel, which does nothing.
            if (FileTools.ShowDialog(dlg, out ex) == true)
            {
                //ファイル開くダイアログでフォルダ移動あれば記憶しておく
                Root.FileAccessDirPath = Path.GetDirectoryName(dlg.FileName);

                // Starts empty so the finally block has a value to pass even if
                // GetTempDirectryPath throws.
                string templateFileDir = "";

                try
                {
                    templateFileDir = FileTools.GetTempDirectryPath();

                    // The chosen file is copied under a random name, and extraction then reads
                    // this copy.
                    var tempZipFilePath = Path.Combine(templateFileDir, Path.GetRandomFileName());
                    File.Copy(dlg.FileName, tempZipFilePath, true);

                    var importZipDir = "";
                    try
                    {
                        importZipDir = FileTools.GetTempDirectryPath();
                        // Any failure here, such as a file that is not a zip, is reported as "not
                        // user setting data" rather than as an error. The outer finally still runs
                        // on the return.
                        System.IO.Compression.ZipFile.ExtractToDirectory(tempZipFilePath, importZipDir);
                    }
                    catch (Exception)
                    {
                        ShowNotImportFileMessage(dlg.FileName);
                        return;
                    }

                    // A valid zip can still be refused, for example when it lacks the version file
                    // or holds no recognised setting file.
                    if (CheckImportFile(importZipDir) == false)
                    {
                        ShowNotImportFileMessage(dlg.FileName);
                        return;
                    }

                    var view = new UserSettingDataImportView();

                    // The view model receives the extracted folder. Failures it records in
                    // ResultEx are rethrown below, so they reach the outer catch, which rebinds
                    // with true and shows the error.
                    var viewModel = new UserSettingDataImportViewModel(importZipDir);
                    view.DataContext = viewModel;

                    view.Owner = MainView.Current;
                    view.ShowDialog();

                    // A cancelled dialog falls through with no rebind and no message.
                    if (view.DialogResult == true)
                    {
                        if (viewModel.ResultEx != null)
                        {
                            throw viewModel.ResultEx;
                        }

                        // Rebinds the main view only after a successful import, before telling the
                        // user it finished.
                        WorkViewLogic.ResetMainViewBind();
                        MessageBox.Show("インポートが完了しました。", "ユーザー設定データのインポート", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                catch (Exception ex1)
                {
                    WorkViewLogic.ResetMainViewBind(true);

                    ExceptionLogic.Show("インポート処理で問題が発生しました。処理を中止します。", ex1);
                }
                finally
                {
                    FileTools.DeleteDirectory(templateFileDir, true);
                }
            }
            else if (ex != null)
            {
                ExceptionLogic.Show("ファイルダイアログが開けませんでした。", ex);
            }
        }

        private static void ShowNotImportFileMessage(string fileName)
        {
            MessageBox.Show(string.Format("'{0}'は、ユーザー設定データではありません。", Path.GetFileName(fileName)), 
                "ユーザー設定データのインポート", 
                MessageBoxButton.OK, 
                MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Returns true only when three checks pass: the version file exists, it loads with AppName
        /// equal to DataVersionAppName and a version within range, and at least one top-level file
        /// has a name from the table. For example, a folder with the version record and
        /// AppTableCustom.json passes.
        /// </summary>
        private static bool CheckImportFile(string zipDirectory)
        {
            var dataVersionPath = Path.Combine(zipDirectory, ModelConstants.UserSettingDataVersionFileName);
            if (File.Exists(dataVersionPath) == false)
            {
                return false;
            }

            UserSettingDataVersion dataVersion;
            try
            {
                // A null result, a parse exception or a failed check all end in false rather than
                // propagating.
                dataVersion = UserSettingDataVersion.LoadData(dataVersionPath);
                if (dataVersion == null) return false;

                if (dataVersion.AppName != DataVersionAppName) return false;
                if(dataVersion.AppVersion < ValidVersionStart || dataVersion.AppVersion > Root.ProgramVersion) return false;
            }
            catch (Exception)
            {
                return false;
            }

            bool hasUserSettingFileInfo = false;

            // Directory.GetFiles without a search option lists only the top level. This matches
            // Export, which stores entries by bare file name.
            foreach (var path in Directory.GetFiles(zipDirectory))
            {
                if (GetUserSettingFileInfo(Path.GetFileName(path)) != null)
                {
                    hasUserSettingFileInfo = true;
                    break;
                }
            }

            if (hasUserSettingFileInfo == false)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region エクスポート処理

        /// <summary>
        /// ユーザー設定データのエクスポート
        /// </summary>
        public static void Export()
        {
            // Joining the prefix and today's date with "_" and adding the extension gives
            // Seacd_yyyy_MM_dd plus the extension.
            var exportFileName = string.Join("_", 
                new string[] 
                { 
                    UserSettingFileNamePrefix, 
                    DateTime.Now.ToString("yyyy_MM_dd"),
                }) 
                + ModelConstants.UserSettingDataVersionExtensionName;

            var dlg = new SaveFileDialog()
            {
                Title = "ユーザー設定データのエクスポート",
                InitialDirectory = Root.GetFileAccessDirPath(),
                FileName = exportFileName,
                Filter = UserSettingFilterName + string.Format(" (*{0})| *{0}", ModelConstants.UserSettingDataVersionExtensionName),
                FilterIndex = 0,
            };

            Exception ex;
            if (FileTools.ShowDialog(dlg, out ex) == true)
            {
                Root.FileAccessDirPath = Path.GetDirectoryName(dlg.FileName);

                string templateFileDir = "";

                try
                {
                    templateFileDir = FileTools.GetTempDirectryPath();

                    // The version record is saved under a random temporary name, then added to the
                    // archive under the fixed entry name that CheckImportFile looks for.
                    var dataVersionCreatePath = Path.Combine(templateFileDir, Path.GetRandomFileName());

                    var dataVersion = new UserSettingDataVersion() { AppName = DataVersionAppName, AppVersion = Root.ProgramVersion };
                    dataVersion.SaveFile(dataVersionCreatePath);

                    var zipTempPath = Path.Combine(templateFileDir, Path.GetRandomFileName());
                    
                    // Update mode creates the archive when the path does not exist. The archive is
                    // written out when the using block disposes it, which is why the copy to the
                    // user's path comes after the block.
                    using (var archive = System.IO.Compression.ZipFile.Open(zipTempPath, System.IO.Compression.ZipArchiveMode.Update))
                    {
                        archive.CreateEntryFromFile(dataVersionCreatePath, ModelConstants.UserSettingDataVersionFileName);

                        foreach (var info in userSettingFileInfoList)
                        {
                            // Missing files are skipped. If none exist, the archive holds only the
                            // version record, and CheckImportFile would later refuse it because no
                            // known file name is found.
                            if (File.Exists(info.FilePath))
                            {
                                // Entries are named by file name alone. Import identifies each
                                // file by that name through GetUserSettingFileInfo(string).
                                archive.CreateEntryFromFile(info.FilePath, Path.GetFileName(info.FilePath));
                            }
                        }
                    }

                    // Overwrites an existing file at the chosen path, which the save dialog has
                    // already let the user pick.
                    File.Copy(zipTempPath, dlg.FileName, true);
                    MessageBox.Show("エクスポートが完了しました。", "ユーザー設定データのエクスポート", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex1)
                {
                    ExceptionLogic.Show("エクスポート処理で問題が発生しました。処理を中止します。", ex1);
                }
                finally
                {
                    FileTools.DeleteDirectory(templateFileDir, true);
                }
            }
            else if (ex != null)
            {
                ExceptionLogic.Show("ファイルダイアログが開けませんでした。", ex);
            }
        }

        #endregion

        #region ユーティリティ処理

        /// <summary>
        /// 出力対象のファイルが存在するかどうか
        /// </summary>
        public static bool IsExportFileExists()
        {
            // True as soon as any one listed file exists on disk, using the same existence test
            // that decides which files Export includes.
            bool result = false;

            foreach (var info in userSettingFileInfoList)
            {
                if (File.Exists(info.FilePath))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// ユーザー設定データのファイル情報取得
        /// </summary>
        public static UserSettingFileInfo GetUserSettingFileInfo(UserSettingFileTypes usFile)
        {
            // Each UserSettingFileTypes value appears exactly once in the table, so a defined
            // value always finds its entry. An undefined value gives null.
            return userSettingFileInfoList.FirstOrDefault(x => x.UserSettingFileType == usFile);
        }

        /// <summary>
        /// ユーザー設定データのファイル情報取得
        /// </summary>
        public static UserSettingFileTypes? GetUserSettingFileInfo(string fileName)
        {
            // Exact, case-sensitive match on the bare file name, ignoring directory. For example,
            // "AppTableCustom2.json" maps to 機器表カスタムデータ新, and an unknown name returns null, which
            // CheckImportFile treats as not recognised.
            var info = userSettingFileInfoList.FirstOrDefault(x => x.FileName == fileName);

            if (info != null) return info.UserSettingFileType;

            return null;
        }

        #endregion
    }
}
