/*
 * Drives the dialog that imports user setting data from a folder of extracted files. It offers one
 * selectable item per import type, and an item is enabled only when a matching file is present. On
 * confirmation it overwrites the chosen data files in place and merges only the chosen option keys
 * into the current configuration. It then reloads the affected master data, and the reload list
 * and backup list are built afresh on each run. If any step throws, it puts every backed-up file
 * back, reloads all file types, keeps the exception in ResultEx and still closes the view.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ImportUserSettingDataTypes = Belnedex.Seacd.Logic.UserSettingDataLogic.ImportUserSettingDataTypes;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// ユーザー設定データ取込画面のViewModel
    /// </summary>
    internal class UserSettingDataImportViewModel : ViewModelBase
    {
        #region "コンストラクタ"

        /// <summary>
        /// ユーザー設定データ取込画面のViewModel
        /// </summary>
        public UserSettingDataImportViewModel(string directory)
        {
            // Folder holding the extracted import files; both the item scan and every copy read
            // from its top level.
            unZipDirectory = directory;

            // The import command can run only while at least one item is selected; Cancel is
            // always available and closes the view without touching any file.
            this.OkCommand = new DelegateCommand(this.OkCanExecute, this.OkExecute);
            this.CancelCommand = new DelegateCommand(() => { return true; }, () => { this.CloseView(); });
        }

        #endregion

        #region "プロパティ"
        
        /// <summary>
        /// 処理結果異常
        /// </summary>
        public Exception ResultEx { get; private set; }

        /// <summary>
        /// 取込データ項目一覧
        /// </summary>
        public IList<ImportDataItem> ImportDataItems
        {
            // Built once and cached, so files added to the folder after the first read do not
            // change which items are enabled.
            get
            {
                if (importDataItems == null)
                {
                    // One item per import type, in the enum's value order, each starting as not
                    // selected and not enabled.
                    var importDataItemList = new List<ImportDataItem>();
                    foreach (ImportUserSettingDataTypes type 
                        in Enum.GetValues(typeof(ImportUserSettingDataTypes)))
                    {
                        importDataItemList.Add(new ImportDataItem(type));
                    }

                    // Only the folder's top level is scanned, because GetFiles without a search
                    // option does not recurse.
                    var filePath = Directory.GetFiles(unZipDirectory);
                    foreach (string item in filePath)
                    {
                        var fileType = UserSettingDataLogic.GetUserSettingFileInfo(Path.GetFileName(item));
                        // A null result means the file name matches no known setting file, so that
                        // file enables nothing.
                        if (fileType != null)
                        {
                            // One file can enable several items. For example, an options file
                            // enables all four option items, because each of them lists the same
                            // options file type.
                            foreach (var x in importDataItemList.Where(
                                x => x.UserSettingFileTypeList.Contains(fileType.Value)))
                            {
                                x.IsEnabled = true;
                            };
                        }
                    }

                    importDataItems = importDataItemList;
                }

                return importDataItems;
            }
        }

        #endregion

        #region "コマンド"

        /// <summary>
        /// ユーザー設定データを取り込んで反映する。
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// ユーザー設定データ取込画面を閉じる。
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        #endregion

        #region "メッセージ"

        /// <summary>
        /// メッセージを表示する。
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="caption">キャプション</param>
        /// <param name="button">ボタン</param>
        /// <param name="icon">アイコン</param>
        /// <returns>結果</returns>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return this.Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        #endregion

        #region "DelegateCommandメソッド"

        /// <summary>
        /// ユーザー設定データ取込画面の取込ボタンをクリックされた時の確認処理。
        /// </summary>
        /// <returns>確認結果</returns>
        private bool OkCanExecute()
        {
            var result = true;

            // Reads the cached field that the ImportDataItems getter fills, so that getter must
            // have run first.
            if (!importDataItems.Any(item=>item.IsSelected))
            {
                return false;
            }

            return result;
        }

        /// <summary>
        /// 取込ボタンをクリックされた時の処理。
        /// </summary>
        private void OkExecute()
        {
            // Any answer other than Yes leaves all files untouched and keeps the dialog open.
            var result = this.ShowMessage("選択したデータを上書きします。", "ユーザー設定データのインポート",
                MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result != MessageBoxResult.Yes) { return; }
            // Both lists are rebuilt on each run, so reloads and rollbacks never carry over from
            // an earlier attempt.
            reLoadFileList = new List<UserSettingDataLogic.UserSettingFileTypes>();
            this.backupFileInfoList = new List<Tuple<string, string>>();

            try
            {
                // Whole-file items are written first, then option items, and only after both are
                // done is anything reloaded into memory.
                var targetImportDataItemList = this.importDataItems
                    .Where(item => item.IsSelected && item.IsFileOverWrite).ToList();
                if (targetImportDataItemList.Any()) { this.SaveOverWriteFiles(targetImportDataItemList); }

                targetImportDataItemList = this.importDataItems
                    .Where(item => item.IsSelected && item.IsOption).ToList();
                if (targetImportDataItemList.Any()) { this.UpdateOption(targetImportDataItemList); }

                this.ReLoadFile();

                // Backups are removed only after every copy, the option save and the reload have
                // all succeeded.
                foreach (var backupFileInfo in this.backupFileInfoList)
                {
                    File.Delete(backupFileInfo.Item1);
                }
            }
            catch (Exception ex)
            {
                // The exception is kept for whoever opened the dialog to inspect; it is set only
                // here, so it stays null after a successful import.
                this.ResultEx = ex;

                // Each pair is (backup path, original path). Every pair is restored, including
                // those whose file was never overwritten because the error came earlier.
                foreach (var backupFileInfo in this.backupFileInfoList)
                {
                    var bakFilePath = backupFileInfo.Item1;
                    var filePath = backupFileInfo.Item2;
                    // A backup that is already gone is skipped, so one missing file does not stop
                    // the others being restored.
                    if (!File.Exists(bakFilePath)) { continue; }

                    // The partly written file is removed first, because File.Move fails when its
                    // destination already exists.
                    File.Delete(filePath);
                    File.Move(bakFilePath, filePath);
                }

                // Every file type is reloaded, since it is not known which files were changed
                // before the failure.
                reLoadFileList = new List<UserSettingDataLogic.UserSettingFileTypes>();
                foreach (UserSettingDataLogic.UserSettingFileTypes value in Enum.GetValues(typeof(UserSettingDataLogic.UserSettingFileTypes)))
                {
                    reLoadFileList.Add(value);
                }
                this.ReLoadFile();
            }

            // Reached after success and after rollback alike, so the view closes either way once
            // Yes was chosen.
            EnterCloseView();
        }
        /// <summary>
        /// ファイルのバックアップを作成する。
        /// </summary>
        private string FileBackup(string filePath)
        {
            // An empty string means no backup was made, either because the file did not exist or
            // because the rename failed; callers record a pair only when a path comes back.
            var backupFilePath = "";

            if (File.Exists(filePath))
            {
                try
                {
                    // The backup sits beside the original with its extension swapped for .bak. For
                    // example, a file named data.json becomes data.bak in the same folder.
                    var newfipePath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + ".bak");

                    // An older backup with the same name is deleted first so the move can succeed;
                    // File.Delete does nothing when that file is absent.
                    File.Delete(newfipePath);
                    // The file is moved rather than copied, so the original path is empty
                    // afterwards and the later File.Copy writes a new file there.
                    File.Move(filePath, newfipePath);
                    backupFilePath = newfipePath;
                }
                catch { }
            }

            return backupFilePath;
        }

        /// <summary>
        /// 設定データを上書き保存する。
        /// </summary>
        private void SaveOverWriteFiles(List<ImportDataItem> targetImportDataItemList)
        {
            foreach (var item in targetImportDataItemList)
            {
                // Option items are skipped here; UpdateOption merges them key by key instead of
                // replacing the file.
                if (item.IsFileOverWrite == false) { continue; }

                foreach (var fileType in item.UserSettingFileTypeList)
                {
                    var fileInfo = UserSettingDataLogic.GetUserSettingFileInfo(fileType);
                    var directoryPath = fileInfo.FileDirectory;
                    var filePath = fileInfo.FilePath;
                    var sourceFilePath = Path.Combine(unZipDirectory, fileInfo.FileName);
                    // A file type with no file in the import folder is skipped entirely: no
                    // backup, no copy and no reload.
                    if (!File.Exists(sourceFilePath)) { continue; }

                    var backupFilePath = this.FileBackup(filePath);
                    // The pair is recorded before the copy, so a failing copy can still be rolled
                    // back to the backup.
                    if (!string.IsNullOrEmpty(backupFilePath)) { backupFileInfoList.Add(new Tuple<string, string>(backupFilePath, filePath)); }

                    // The target folder is created before copying, because File.Copy does not
                    // create missing directories.
                    FileTools.CreateDirectory(directoryPath);
                    File.Copy(sourceFilePath, filePath, true);
                    // Only file types that were actually copied are queued for reload.
                    reLoadFileList.Add(fileType);
                }
            }
        }

        /// <summary>
        /// オプションデータを更新する。
        /// </summary>
        private void UpdateOption(List<ImportDataItem> targetImportDataItemList)
        {
            // All four option groups share this one options file, so it is backed up once no
            // matter how many groups are selected.
            var fileInfo = UserSettingDataLogic.GetUserSettingFileInfo(UserSettingDataLogic.UserSettingFileTypes.オプション);
            var backupFilePath = this.FileBackup(fileInfo.FilePath);
            if (!string.IsNullOrEmpty(backupFilePath)) { backupFileInfoList.Add(new Tuple<string, string>(backupFilePath, fileInfo.FilePath)); }

            var sourceFilePath = Path.Combine(unZipDirectory, fileInfo.FileName);
            // The backup above is made before this check, so it is made even when the import
            // folder has no options file.
            if (!File.Exists(sourceFilePath)) { return; }

            // The imported options are read into a separate AppConfig; only the keys listed below
            // are copied from it into the current configuration.
            var sourceConfig = Belnedex.CommonEntity.EntityBase.DeserializeJsonFile<AppConfig>(sourceFilePath);

            // Each selected option group copies only its own fixed key list, so groups that are
            // not selected keep their current values.
            if (targetImportDataItemList.Any(x => x.ImportUSDataType == ImportUserSettingDataTypes.オプション_機器設定))
            {
                this.SetOptionValue(sourceConfig, "DefaultPipeLengthMulti");
                this.SetOptionValue(sourceConfig, "DefaultPipeLengthPackage");
                this.SetOptionValue(sourceConfig, "DefaultEnthalpyExchangeEfficiencyCooling");
                this.SetOptionValue(sourceConfig, "DefaultEnthalpyExchangeEfficiencyHeating");
                this.SetOptionValue(sourceConfig, "DefaultOutdoorApplianceCapacityRatioMin");
                this.SetOptionValue(sourceConfig, "DefaultOutdoorApplianceCapacityRatioMax");
                this.SetOptionValue(sourceConfig, "DefaultAppNumberPrefixEHP");
                this.SetOptionValue(sourceConfig, "DefaultAppNumberPrefixPackage");
                this.SetOptionValue(sourceConfig, "DefaultAppNumberPrefixGHP");
                this.SetOptionValue(sourceConfig, "DefaultAppNumberPrefixSupplyFan");
                this.SetOptionValue(sourceConfig, "DefaultAppNumberPrefixExhaustFan");
                this.SetOptionValue(sourceConfig, "DefaultAppNumberPrefixSEFan");
                this.SetOptionValue(sourceConfig, "DefaultAppNumberPrefixHEX");
                this.SetOptionValue(sourceConfig, "DefaultAppNumberPrefixSHEX");
                this.SetOptionValue(sourceConfig, "DefaultAppNumberPrefixOAU");
                this.SetOptionValue(sourceConfig, "DefaultAppNumberPrefixOAG");
                this.SetOptionValue(sourceConfig, "DefaultAppNumberPrefixEAG");
                this.SetOptionValue(sourceConfig, "VOldApplianceVisible");
                this.SetOptionValue(sourceConfig, "ACOldApplianceVisible");
            }
            if (targetImportDataItemList.Any(x => x.ImportUSDataType == ImportUserSettingDataTypes.オプション_換気))
            {
                this.SetOptionValue(sourceConfig, "IsViewVDiagramFromUpperFloor");
                this.SetOptionValue(sourceConfig, "DefaultVentilationAutomaticSetting");
                this.SetOptionValue(sourceConfig, "ClickToAddShapeToVAirflow");
            }
            if (targetImportDataItemList.Any(x => x.ImportUSDataType == ImportUserSettingDataTypes.オプション_作図))
            {
                this.SetOptionValue(sourceConfig, "IsMouseWheelDisplayScaling");
            }
            if (targetImportDataItemList.Any(x => x.ImportUSDataType == ImportUserSettingDataTypes.オプション_特記事項))
            {
                this.SetOptionValue(sourceConfig, "VAppTableRemarkLeft");
                this.SetOptionValue(sourceConfig, "VAppTableRemarkCenter");
                this.SetOptionValue(sourceConfig, "VAppTableRemarkRight");
                this.SetOptionValue(sourceConfig, "AcAppTableRemarkLeft");
                this.SetOptionValue(sourceConfig, "AcAppTableRemarkCenter");
                this.SetOptionValue(sourceConfig, "AcAppTableRemarkRight");
            }

            // Saves the merged AppConfig.Current, which replaces the options file that the backup
            // step moved away.
            AppConfig.Current.SaveFile();
            // Queues the options file for reload, so ReLoadFile reads back what was just saved.
            reLoadFileList.Add(UserSettingDataLogic.UserSettingFileTypes.オプション);
        }

        /// <summary>
        /// オプション値を設定する。
        /// </summary>
        private void SetOptionValue(AppConfig sourceConfig, string key)
        {
            // A key missing from the imported file is left unchanged in the current configuration
            // rather than being cleared.
            if (sourceConfig.ExistName(key))
            {
                var target = sourceConfig.GetValue(key);
                AppConfig.Current.SetValue(key, target, true);
            }
        }
        /// <summary>
        /// ファイル再読み込み。
        /// </summary>
        private void ReLoadFile()
        {
            // Each queued file type triggers its own reload into MasterData.Current; a type with
            // no branch here, such as 諸元プリセット, is copied but not reloaded.
            if (reLoadFileList.Contains(UserSettingDataLogic.UserSettingFileTypes.屋外設計条件R3))
            {
                MasterData.LoadOutdoorConditionMasterContainer(MasterData.Current, ModelConstants.StabroNumbers.令和03年版);
            }
            if (reLoadFileList.Contains(UserSettingDataLogic.UserSettingFileTypes.屋外設計条件R6))
            {
                MasterData.LoadOutdoorConditionMasterContainer(MasterData.Current, ModelConstants.StabroNumbers.令和06年版);
            }
            if (reLoadFileList.Contains(UserSettingDataLogic.UserSettingFileTypes.屋内設計条件R3))
            {
                MasterData.LoadIndoorConditionMasterContainer(MasterData.Current, ModelConstants.StabroNumbers.令和03年版);
            }
            if (reLoadFileList.Contains(UserSettingDataLogic.UserSettingFileTypes.屋内設計条件R6))
            {
                MasterData.LoadIndoorConditionMasterContainer(MasterData.Current, ModelConstants.StabroNumbers.令和06年版);
            }
            if (reLoadFileList.Contains(UserSettingDataLogic.UserSettingFileTypes.諸元グループR3))
            {
                MasterData.Current.RoomGroupContainerR03 =
                    RoomGroupContainer.LoadData(RoomGroupContainer.GetFilePath(Root.Current.GeneralMasterDirPath, ModelConstants.StabroNumbers.令和03年版));
            }
            if (reLoadFileList.Contains(UserSettingDataLogic.UserSettingFileTypes.諸元グループR6))
            {
                MasterData.Current.RoomGroupContainerR06 =
                    RoomGroupContainer.LoadData(RoomGroupContainer.GetFilePath(Root.Current.GeneralMasterDirPath, ModelConstants.StabroNumbers.令和06年版));
            }
            // The old and new custom table files share one container, so having either or both
            // queued causes a single reload.
            if (reLoadFileList.Contains(UserSettingDataLogic.UserSettingFileTypes.機器表カスタムデータ新) ||
                reLoadFileList.Contains(UserSettingDataLogic.UserSettingFileTypes.機器表カスタムデータ旧))
            {
                MasterData.Current.ApplianceTableCustomContainer.LoadData(Root.Current.GeneralMasterDirPath);
            }
            if (reLoadFileList.Contains(UserSettingDataLogic.UserSettingFileTypes.簡易ダクト抵抗_抵抗値))
            {
                MasterData.Current.VDuctResistanceMaster =
                    VDuctResistanceMaster.LoadData(VDuctResistanceMaster.GetFilePath(Root.Current.GeneralMasterDirPath));
            }
            if (reLoadFileList.Contains(UserSettingDataLogic.UserSettingFileTypes.ユーザー機器))
            {
                MasterData.LoadUserData(MasterData.Current.EqData);
            }
            // Comes last and replaces AppConfig.Current with a fresh instance loaded from the
            // configuration file path.
            if (reLoadFileList.Contains(UserSettingDataLogic.UserSettingFileTypes.オプション))
            {
                AppConfig.Current = AppConfig.LoadFile("Belnedex.Seacd.2.Config.", 10000, Root.AppConfigFilePath);
            }
        }
        #endregion

        #region "メソッド"

        /// <summary>
        /// 画面に表示しているデータを更新する。
        /// </summary>
        public override void Update()
        {
        }

        #endregion
        /// <summary>
        /// One selectable row of the import dialog, tying an import type to the setting files it is
        /// read from.
        /// </summary>
        internal class ImportDataItem
        {
            public ImportDataItem(ImportUserSettingDataTypes importUserSettingDataType)
            {
                ImportUSDataType = importUserSettingDataType;
                SetUserSettingFileTypeList();
            }
            public ImportUserSettingDataTypes ImportUSDataType { get; private set; }
            /// <summary>
            /// Set by the user; OkCanExecute and OkExecute read it to decide what is imported.
            /// </summary>
            public bool IsSelected { get; set; }
            /// <summary>
            /// Set by the ImportDataItems getter when the import folder holds at least one of this
            /// item's files.
            /// </summary>
            public bool IsEnabled { get; set; }
            public string ImportDataName
            {
                get
                {
                    return ImportUSDataType.DisplayName();
                }
            }

            /// <summary>
            /// True for the four option groups, whose values are merged key by key into one shared
            /// options file.
            /// </summary>
            public bool IsOption
            {
                get
                {
                    if (ImportUSDataType == ImportUserSettingDataTypes.オプション_機器設定 ||
                        ImportUSDataType == ImportUserSettingDataTypes.オプション_換気 ||
                        ImportUSDataType == ImportUserSettingDataTypes.オプション_作図 ||
                        ImportUSDataType == ImportUserSettingDataTypes.オプション_特記事項)
                    { return true; }

                    return false;
                }
            }

            /// <summary>
            /// Exactly the opposite of IsOption, so every item takes exactly one of the two import
            /// paths in OkExecute.
            /// </summary>
            public bool IsFileOverWrite
            {
                get
                {
                    if (IsOption) { return false; }

                    return true;
                }
            }
            public List<UserSettingDataLogic.UserSettingFileTypes> UserSettingFileTypeList { get; private set; }

            /// <summary>
            /// Called from the constructor, so the list is fixed for the life of the item. An
            /// import type not named in the switch gets an empty list and can never become enabled.
            /// </summary>
            private void SetUserSettingFileTypeList()
            {
                UserSettingFileTypeList = new List<UserSettingDataLogic.UserSettingFileTypes>();

                switch (ImportUSDataType)
                {
                    case ImportUserSettingDataTypes.屋外設計条件R3:
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.屋外設計条件R3);
                        break;
                    case ImportUserSettingDataTypes.屋外設計条件R6:
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.屋外設計条件R6);
                        break;
                    case ImportUserSettingDataTypes.屋内設計条件R3:
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.屋内設計条件R3);
                        break;
                    case ImportUserSettingDataTypes.屋内設計条件R6:
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.屋内設計条件R6);
                        break;
                    case ImportUserSettingDataTypes.諸元グループR3:
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.諸元グループR3);
                        break;
                    case ImportUserSettingDataTypes.諸元グループR6:
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.諸元グループR6);
                        break;
                    case ImportUserSettingDataTypes.簡易ダクト抵抗_抵抗値:
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.簡易ダクト抵抗_抵抗値);
                        break;
                    case ImportUserSettingDataTypes.諸元プリセット:
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.諸元プリセット);
                        break;
                    case ImportUserSettingDataTypes.ユーザー機器:
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.ユーザー機器);
                        break;
                    // This one import type covers two file types, the old and the new custom table
                    // data, and each is copied separately if it is present.
                    case ImportUserSettingDataTypes.機器表カスタム:
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.機器表カスタムデータ旧);
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.機器表カスタムデータ新);
                        break;

                    // The four option groups fall through to the same single options file.
                    case ImportUserSettingDataTypes.オプション_機器設定:
                    case ImportUserSettingDataTypes.オプション_換気:
                    case ImportUserSettingDataTypes.オプション_作図:
                    case ImportUserSettingDataTypes.オプション_特記事項:
                        UserSettingFileTypeList.Add(UserSettingDataLogic.UserSettingFileTypes.オプション);
                        break;
                }
            }
        }
        #region "メンバ変数"
        private readonly string unZipDirectory;
        /// <summary>
        /// Cache that the ImportDataItems getter fills; null until that getter first runs.
        /// </summary>
        private IList<ImportDataItem> importDataItems = null;
        /// <summary>
        /// File types written during the current run that ReLoadFile must load again.
        /// </summary>
        private IList<UserSettingDataLogic.UserSettingFileTypes> reLoadFileList = null;
        /// <summary>
        /// Pairs of (backup path, original path) made during the current run; they are deleted on
        /// success and restored on failure.
        /// </summary>
        private IList<Tuple<string, string>> backupFileInfoList = null;

        #endregion
    }
}
