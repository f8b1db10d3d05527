/*
 * Provides static WPF commands that bring outside data into the project: a macro-enabled Excel
 * workbook, STABRO load files for each edition, CSV/TSV room data, old-version data and the
 * user-setting file. It also has message helpers used by import code. Changes to an open project
 * are wrapped in a DoRecordServer record. On success the method calls Update and then EndRecord;
 * on failure it calls CancelRecord, plus Clear after an exception. The main view is rebound
 * afterwards. With no project open, the STABRO imports first run the design-standard dialog to
 * create one. Each chosen file's folder is stored in Root.FileAccessDirPath.
 */
namespace Belnedex.Seacd.Command
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using DoRecord;
    using Belnedex.Seacd.Import;
    using Belnedex.Seacd.Logic;
    using Belnedex.Seacd.Model;
    using Belnedex.Seacd.View;
    using Belnedex.Seacd.ViewModel;
    using Microsoft.Win32;

    /// <summary>
    /// インポートのコマンドの集合体です。
    /// </summary>
    public static class ImportCommands
    {
        #region フィールド/定数

        /// <summary>
        /// Excelマクロ付きブックファイルの拡張子です。
        /// </summary>
        public const string ExcelMacroBookExtensionName = ".xlsm";

        /// <summary>
        /// STABRO負荷計算ファイルのフィルターのメッセージです。
        /// </summary>
        public static string almTsvFileFilter = "STABRO負荷計算TSVファイル";

        /// <summary>
        /// 汎用負荷計算ファイルのフィルターのメッセージです。
        /// </summary>
        public static string csvFileFilter = "汎用負荷計算CSVファイル";

        /// <summary>
        /// 表示する室情報の最大件数です。
        /// </summary>
        public static int maxShowRoomInfoNum = 5;

        /// <summary>
        /// 文字コードです。
        /// </summary>
        public static readonly string charCord = "Shift_JIS";

        #endregion

        #region プロパティ

        #region COMMAND

        /// <summary>
        /// MELBIMインポートコマンドを取得または設定します。
        /// </summary>
        public static System.Windows.Input.ICommand MelbimImport { get; set; } = new DelegateCommand(
            new Func<bool>(CanMelbimImportExecute), new Action(MelbimImportExecute));

        /// <summary>
        /// 旧バージョンインポートコマンドを取得または設定します。
        /// </summary>
        public static System.Windows.Input.ICommand OldVersionImport { get; set; } = new DelegateCommand(
            new Func<bool>(CanOldVersionImportExecute), new Action(OldVersionImportExecute));

        /// <summary>
        /// STABRO負荷計算Alの2003年版インポートコマンド
        /// </summary>
        public static System.Windows.Input.ICommand StabroAlFileImportR03 { get; set; } = new DelegateCommand(
            new Func<bool>(CanStabroAlFileImportExecuteR03), new Action(StabroAlFileImportExecuteR03));
        /// <summary>
        /// STABRO負荷計算Alの2006年版インポートコマンド
        /// </summary>
        public static System.Windows.Input.ICommand StabroAlFileImportR06 { get; set; } = new DelegateCommand(
            new Func<bool>(CanStabroAlFileImportExecuteR06), new Action(StabroAlFileImportExecuteR06));

        /// <summary>
        /// 室データインポートコマンドを取得または設定します。
        /// </summary>
        public static System.Windows.Input.ICommand RoomTextDataImport { get; set; } = new DelegateCommand(
            new Func<bool>(CanRoomTextDataImportExecute), new Action(RoomTextDataImportExecute));

        /// <summary>
        /// ユーザー設定インポートコマンドを取得または設定します。
        /// </summary>
        public static System.Windows.Input.ICommand UserSettingImport { get; set; } = new DelegateCommand(
            new Func<bool>(CanUserSettingImportExecute), new Action(UserSettingImportExecute));

        #endregion

        #endregion

        #region メソッド
        #region コマンド

        /// <summary>
        /// インポート誤検出メッセージを取得します。
        /// </summary>
        /// <param name="notExistRoomList">諸元に存在しない室のリスト</param>
        /// <param name="notExistDataList">計算データが見つからなかった室のリスト</param>
        /// <returns>取得したインポート誤検出メッセージ</returns>
        public static string GetCheckMessage(List<string> notExistRoomList, List<string> notExistDataList)
        {
            // Both lists must be non-null, because Count is read on each without a check.
            string message = "";
            // Shows at most maxShowRoomInfoNum entries from each list. For example, with 8 rooms
            // and the cap of 5, entries 0 to 4 are joined and the room section later ends with
            // ...他3室.
            int showRoomNum = notExistRoomList.Count > maxShowRoomInfoNum ? maxShowRoomInfoNum : notExistRoomList.Count;
            // Entries are joined with no separator, so each string in the list must carry its own
            // line break or spacing to appear apart.
            string roomListMessage = notExistRoomList.Count > 0
                ? Environment.NewLine + "◇諸元に存在しない室" + string.Join("", notExistRoomList.ToArray(), 0, showRoomNum)
                : "";
            // showRoomNum is reused here and capped the same way for the second list.
            showRoomNum = notExistDataList.Count > maxShowRoomInfoNum ? maxShowRoomInfoNum : notExistDataList.Count;
            string dataListMessage = notExistDataList.Count > 0
                ? "◇計算データが見つからなかった室" + string.Join("", notExistDataList.ToArray(), 0, showRoomNum)
                : "";
            // If both lists are empty the method returns an empty string, and no header or
            // question is built.
            if (!string.IsNullOrEmpty(roomListMessage) || !string.IsNullOrEmpty(dataListMessage))
            {
                // The overflow count is the list size minus the cap, and it is appended before the
                // trailing newline.
                if (notExistRoomList.Count > maxShowRoomInfoNum)
                {
                    roomListMessage = roomListMessage + "      ...他" +
                                      (notExistRoomList.Count - maxShowRoomInfoNum).ToString() + "室";
                }

                // When the room list was empty, roomListMessage stays empty and gets no newline.
                if (!string.IsNullOrEmpty(roomListMessage))
                {
                    roomListMessage += Environment.NewLine;
                }

                if (notExistDataList.Count > maxShowRoomInfoNum)
                {
                    dataListMessage = dataListMessage + "      ...他" +
                                      (notExistDataList.Count - maxShowRoomInfoNum).ToString() + "室";
                }

                // The question comes first, then the room section, then the data section. The
                // wording fits a Yes/No confirmation.
                message = "階、室番号、室名が一致していない室があります。\nインポートを続行しますか？" + Environment.NewLine + roomListMessage + Environment.NewLine + dataListMessage;
            }

            return message;
        }

        /// <summary>
        /// 負荷確認メッセージを表示します。
        /// </summary>
        /// <param name="title">表題</param>
        /// <returns>表示結果</returns>
        public static bool ShowLoadImportMessage(string title)
        {
            // Yes means the imported outside-air load overwrites the project's value. No means
            // this program calculates it.
            MessageBoxResult result = MessageBox.Show("インポートデータの外気負荷を使用しますか?\n\n[はい] ... 外気負荷はインポートデータで上書き\n[いいえ] ... 外気負荷は本ソフトで計算", title, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

            // Only an explicit Yes returns true; closing the box counts as No.
            return (result == MessageBoxResult.Yes);
        }

        /// <summary>
        /// 室データインポート時にインポートファイルが空の時にエラーメッセージを表示します。
        /// </summary>
        /// <param name="caption"></param>
        public static void ShowErrorMessage(string caption)
        {
            // The text is fixed, and only the caption comes from the caller.
            string message = "ファイル形式が異なるため、インポートできません。";
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        #endregion

        #region Command

        /// <summary>
        /// MELBIM形式のインポートコマンドの CanExecute 処理です。
        /// </summary>
        /// <returns>判定結果</returns>
        private static bool CanMelbimImportExecute()
        {
            // Requires an open project with bloop start mode off. The edition mode is not checked.
            bool executable = false;

            if (Project.IsCurrent && !Root.Current.StartParam.IsBloopMode)
            {
                executable = true;
            }

            return executable;
        }

        /// <summary>
        /// MELBIM形式のインポートコマンドの Execute 処理です。
        /// </summary>
        private static void MelbimImportExecute()
        {
            // Repeated because Execute can run without CanExecute being called first.
            if (!Project.IsCurrent)
            {
                return;
            }

            // The work view is validated before the file dialog opens.
            WorkViewLogic.Validation();

            // インポートファイル選択
            var dialog = new OpenFileDialog
            {
                Title = "MEL-BIM出力データのインポート",
                InitialDirectory = Root.GetFileAccessDirPath(),
                DefaultExt = ImportCommands.ExcelMacroBookExtensionName,
                Filter = $"Excelブック (*{ImportCommands.ExcelMacroBookExtensionName})|*{ImportCommands.ExcelMacroBookExtensionName}",
                FilterIndex = 0,
            };

            // A non-true result covers cancel and failure. Only a captured exception produces a
            // message.
            if (FileTools.ShowDialog(dialog, out Exception exception) != true)
            {
                if (exception != null)
                {
                    ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exception);
                }

                return;
            }

            // Stores the chosen folder so later dialogs start there.
            Root.FileAccessDirPath = Path.GetDirectoryName(dialog.FileName);

            // Declared before the try so that the catch can cancel the same record.
            DoRecorder doRecorder = null;

            // マウスカーソル切り替え
            Cursor preCursor = Mouse.OverrideCursor;

            // マウスカーソル切り替え
            Mouse.OverrideCursor = Cursors.Wait;

            // The wait cursor is set before the try. Both the normal path and the catch restore it
            // before any message box is shown.
            Project project = Project.Current;
            // The import object carries state between steps: each step returns a ProcessResultKeys
            // value and may set OutputMessage, which is shown at the end.
            var melbimSummaryImport = new MelbimSummaryImport(project);

            try
            {
                // One undo record covers the whole import, so it is either committed or rolled
                // back as a unit.
                doRecorder = project.DoRecordServer.BeginRecord("インポート: MEL-BIM出力データ");
                // The steps run in a chain: read the book, check room UIDs, check the data, then
                // import. Each later step runs only while ret is still 正常.
                MelbimSummaryImport.ProcessResultKeys ret = melbimSummaryImport.ReadExcel(dialog.FileName);
                if (ret == MelbimSummaryImport.ProcessResultKeys.正常)
                {
                    ret = melbimSummaryImport.CheckRoomUid();
                    // 確認 asks the user to decide. Yes calls RemoveNoRoomUidList, clears the
                    // pending message and continues as 正常. No leaves ret at 確認, so nothing is
                    // imported, the record is cancelled and no further message appears.
                    if (ret == MelbimSummaryImport.ProcessResultKeys.確認)
                    {
                        if (MessageBox.Show(melbimSummaryImport.OutputMessage, "インポート",
                                MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            melbimSummaryImport.RemoveNoRoomUidList();
                            melbimSummaryImport.OutputMessage = "";
                            ret = MelbimSummaryImport.ProcessResultKeys.正常;
                        }
                    }
                }

                if (ret == MelbimSummaryImport.ProcessResultKeys.正常)
                {
                    ret = melbimSummaryImport.CheckImportData();

                    if (ret == MelbimSummaryImport.ProcessResultKeys.正常)
                    {
                        ret = melbimSummaryImport.ImportData();
                    }
                }

                // Only 正常 and 注意 commit. Update runs inside the open record, before EndRecord.
                // Every other result cancels the record.
                if (ret == MelbimSummaryImport.ProcessResultKeys.正常 || ret == MelbimSummaryImport.ProcessResultKeys.注意)
                {
                    project.Update();

                    project.DoRecordServer.EndRecord(doRecorder);
                }
                else
                {
                    project.DoRecordServer.CancelRecord(doRecorder, true);
                }

                // マウスカーソル戻す
                Mouse.OverrideCursor = preCursor;

                // 表示テキストを再結合
                WorkViewLogic.ResetMainViewBind(true);

                // 正常 is shown as information, 注意 and 中止 as warnings. Any other result, such as a
                // declined 確認, shows nothing more.
                if (ret == MelbimSummaryImport.ProcessResultKeys.正常)
                {
                    MessageBox.Show(melbimSummaryImport.OutputMessage, "インポート", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else if (ret == MelbimSummaryImport.ProcessResultKeys.注意)
                {
                    MessageBox.Show(melbimSummaryImport.OutputMessage, "インポート", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (ret == MelbimSummaryImport.ProcessResultKeys.中止)
                {
                    MessageBox.Show(melbimSummaryImport.OutputMessage, "インポート", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                // マウスカーソル戻す
                Mouse.OverrideCursor = preCursor;

                // After an exception the record is cancelled, DoRecordServer.Clear is called, and
                // the view is rebound before the error appears.
                project.DoRecordServer.CancelRecord(doRecorder, true);
                project.DoRecordServer.Clear();

                // 表示テキストを再結合
                WorkViewLogic.ResetMainViewBind(true);

                ExceptionLogic.Show("インポート処理で問題が発生しました。処理を中止します。", ex);
            }
        }

        /// <summary>
        /// 旧バージョン用データインポート コマンドの CanExecute 処理です。
        /// </summary>
        /// <returns>判定結果</returns>
        private static bool CanOldVersionImportExecute()
        {
            // Needs bloop start mode off and a non-Free edition. No open project is required.
            bool executable = false;
            if (!Root.Current.StartParam.IsBloopMode && Root.EditionMode != EditionManager.EditionModes.Free)
            {
                executable = true;
            }

            return executable;
        }

        /// <summary>
        /// 旧バージョン用データインポート コマンドの Execute 処理です。
        /// </summary>
        private static void OldVersionImportExecute()
        {
            // The project start view is shown only when the old-version import reports success.
            if (OldVersionImportLogic.ImportExecute())
            {
                AppCommands.ShowProjectStartVew();
            }
        }

        /// <summary>
        ///  STABRO負荷計算Alの2003年版インポート コマンドの CanExecute 処理です。
        /// </summary>
        /// <returns>判定結果</returns>
        private static bool CanStabroAlFileImportExecuteR03()
        {
            // Enabled when no project is open, which leads to creating one, or when the open
            // project is set to 令和03年版.
            bool executable = false;

            if (!Root.Current.StartParam.IsBloopMode)
            {
                if (!Project.IsCurrent || Project.Current.BuildingInfo.StabroNumber == ModelConstants.StabroNumbers.令和03年版)
                {
                    executable = true;
                }
            }
            return executable;
        }

        /// <summary>
        ///  STABRO負荷計算Alの2006年版インポート コマンドの CanExecute 処理です。
        /// </summary>
        /// <returns>判定結果</returns>
        private static bool CanStabroAlFileImportExecuteR06()
        {
            // Same rule as the R03 check, applied to 令和06年版.
            bool executable = false;

            if (!Root.Current.StartParam.IsBloopMode)
            {
                if (!Project.IsCurrent || Project.Current.BuildingInfo.StabroNumber == ModelConstants.StabroNumbers.令和06年版)
                {
                    executable = true;
                }
            }
            return executable;
        }

        /// <summary>
        /// STABRO負荷計算Alの2003年版インポート コマンドの Execute 処理です。
        /// </summary>
        private static void StabroAlFileImportExecuteR03()
        {
            // The work view is validated first, whether a new project will be created or the open
            // one edited.
            WorkViewLogic.Validation();
            // 新規の場合
            if (!Project.IsCurrent)
            {
                // 案件を作成
                DesignStandardView designStandardView = new DesignStandardView(true);
                // Project.Current is passed while no project is open. The edition argument fixes
                // the new project to 令和03年版, and the created project comes back through
                // designStandardViewModel.Project.
                DesignStandardViewModel designStandardViewModel = new DesignStandardViewModel(Project.Current, false, ModelConstants.StabroNumbers.令和03年版);
                designStandardView.DataContext = designStandardViewModel;
                designStandardView.Owner = MainView.Current;
                designStandardView.ShowDialog();
                // Cancelling the design-standard dialog leaves no project open and imports
                // nothing.
                if (designStandardView.DialogResult == true)
                {
                    // 設計条件が作成された案件として登録
                    Project.Current = designStandardViewModel.Project;
                    // The new project is registered as current and given ProjectFileLogic's change
                    // handler before the import runs.
                    Project.Current.DoRecordChanged += ProjectFileLogic.project_DoRecordChanged;
                    // The second argument is true for a newly created project and false when
                    // editing. If the import fails, the new project is dropped by setting
                    // Project.Current back to null.
                    if (StaborAlFileImportR03.Import(Project.Current, true))
                    {
                        // 案件再表示
                        WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.建物概要, false);
                    }
                    else
                    {
                        Project.Current = null;
                    }
                }
            }
            // 編集の場合
            else
            {
                // The new-project path takes no undo record; only the edit path wraps the import
                // in one.
                DoRecorder doRecorder = null;

                Project project = Project.Current;
                try
                {
                    // A single record around the import lets a failed import be rolled back.
                    doRecorder = project.DoRecordServer.BeginRecord("STABRO負荷計算R3ファイル: インポート");
                    if (StaborAlFileImportR03.Import(project, false))
                    {
                        // Update runs inside the open record, before EndRecord.
                        project.Update();

                        project.DoRecordServer.EndRecord(doRecorder);

                        // The success path rebinds without an argument, while the exception path
                        // passes true.
                        WorkViewLogic.ResetMainViewBind();
                    }
                    else
                    {
                        project.DoRecordServer.CancelRecord(doRecorder, true);
                    }
                }
                catch (Exception ex)
                {
                    // After an exception the record is cancelled and DoRecordServer.Clear is
                    // called, then the view is rebound and the error shown.
                    project.DoRecordServer.CancelRecord(doRecorder, true);
                    project.DoRecordServer.Clear();

                    WorkViewLogic.ResetMainViewBind(true);
                    ExceptionLogic.Show("インポート処理で問題が発生しました。処理を中止します。", ex);
                }
            }
        }

        /// <summary>
        /// STABRO負荷計算Alの2006年版インポート コマンドの Execute 処理です。
        /// </summary>
        private static void StabroAlFileImportExecuteR06()
        {
            // Same flow as the R03 import, but 令和06年版 is passed to the design-standard view model
            // and StaborAlFileImportR06 is used, with its own record title.
            WorkViewLogic.Validation();
            // 新規の場合
            if (!Project.IsCurrent)
            {
                // 案件を作成
                DesignStandardView designStandardView = new DesignStandardView(true);
                DesignStandardViewModel designStandardViewModel = new DesignStandardViewModel(Project.Current, false, ModelConstants.StabroNumbers.令和06年版);
                designStandardView.DataContext = designStandardViewModel;
                designStandardView.Owner = MainView.Current;
                designStandardView.ShowDialog();
                if (designStandardView.DialogResult == true)
                {
                    // 設計条件が作成された案件として登録
                    Project.Current = designStandardViewModel.Project;
                    Project.Current.DoRecordChanged += ProjectFileLogic.project_DoRecordChanged;
                    // True marks this as a freshly created project. On failure the new project is
                    // discarded below.
                    if (StaborAlFileImportR06.Import(Project.Current, true))
                    {
                        // 案件再表示
                        WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.建物概要, false);
                    }
                    else
                    {
                        Project.Current = null;
                    }
                }
            }
            // 編集の場合
            else
            {
                DoRecorder doRecorder = null;

                Project project = Project.Current;
                try
                {
                    // This record's title differs from the R03 record, so the two imports are told
                    // apart in the history.
                    doRecorder = project.DoRecordServer.BeginRecord("STABRO負荷計算R6ファイル: インポート");
                    if (StaborAlFileImportR06.Import(project, false))
                    {
                        project.Update();

                        project.DoRecordServer.EndRecord(doRecorder);

                        WorkViewLogic.ResetMainViewBind();
                    }
                    else
                    {
                        project.DoRecordServer.CancelRecord(doRecorder, true);
                    }
                }
                catch (Exception ex)
                {
                    project.DoRecordServer.CancelRecord(doRecorder, true);
                    project.DoRecordServer.Clear();

                    WorkViewLogic.ResetMainViewBind(true);
                    ExceptionLogic.Show("インポート処理で問題が発生しました。処理を中止します。", ex);
                }
            }
        }

        /// <summary>
        /// 室データインポート コマンドの CanExecute 処理です。
        /// </summary>
        /// <returns>判定結果</returns>
        private static bool CanRoomTextDataImportExecute()
        {
            // Needs an open project with bloop start mode off.
            return !Root.Current.StartParam.IsBloopMode &&
                Project.IsCurrent;
        }

        /// <summary>
        /// 室データインポート コマンドの Execute 処理です。
        /// </summary>
        private static void RoomTextDataImportExecute()
        {
            // The work view is validated before the file dialog opens.
            WorkViewLogic.Validation();
            // インポートファイル選択
            var dialog = new OpenFileDialog
            {
                Title = "諸元CSV・TSVファイルのインポート",
                InitialDirectory = Root.GetFileAccessDirPath(),
                DefaultExt = ModelConstants.CsvExtensionName,
                Filter = $"すべてのテキスト(*{ModelConstants.CsvExtensionName};*{ModelConstants.TsvExtensionName})|*{ModelConstants.CsvExtensionName};*{ModelConstants.TsvExtensionName}|CSVファイル(*{ModelConstants.CsvExtensionName})|*{ModelConstants.CsvExtensionName}|TSVファイル(*{ModelConstants.TsvExtensionName})|*{ModelConstants.TsvExtensionName}|すべてのファイル(*.*)|*.*",
                FilterIndex = 0,
            };

            // Cancel returns silently; a failed dialog shows its exception.
            if (FileTools.ShowDialog(dialog, out Exception exception) != true)
            {
                if (exception != null)
                {
                    ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exception);
                }

                return;
            }

            // Stores the chosen folder for the next file dialog.
            Root.FileAccessDirPath = Path.GetDirectoryName(dialog.FileName);

            // The selected file is copied to a temp file whose timestamps are then set to now. The
            // view model receives both the original name and the copy, and finally deletes the
            // copy however the method exits.
            var tempFile = Path.GetTempFileName(); // ダミー作成
            var project = Project.Current;
            DoRecorder doRecorder = null;
            try
            {
                // Overwrite is true because GetTempFileName already created the file.
                File.Copy(dialog.FileName, tempFile, true);
                File.SetCreationTime(tempFile, DateTime.Now);
                File.SetLastWriteTime(tempFile, DateTime.Now);
                File.SetLastAccessTime(tempFile, DateTime.Now);

                // ビュー作成
                var roomTextDataImportView = new RoomTextDataImportView();
                // The first dialog takes the project, the original path and the working copy.
                var roomTextDataImportViewmodel = new RoomTextDataImportViewModel(project, dialog.FileName, tempFile);
                roomTextDataImportView.DataContext = roomTextDataImportViewmodel;
                roomTextDataImportView.Owner = MainView.Current;
                roomTextDataImportView.ShowDialog();

                // Only if the selection dialog is accepted does a record begin. The update dialog
                // then opens with the FileName, ImportRoomInfoList and SelectedRoomColList chosen
                // in the first dialog.
                if (roomTextDataImportView.DialogResult == true)
                {
                    // The record starts after the selection dialog, so cancelling that dialog
                    // needs no rollback.
                    doRecorder = project.DoRecordServer.BeginRecord("諸元CSV・TSVファイル: インポート");

                    // 更新ビュー作成
                    var roomImportUpdateView = new RoomImportUpdateView();
                    var roomImportUpdateViewModel = new RoomImportUpdateViewModel(project, roomTextDataImportViewmodel.FileName,
                        roomTextDataImportViewmodel.ImportRoomInfoList, roomTextDataImportViewmodel.SelectedRoomColList);
                    roomImportUpdateView.DataContext = roomImportUpdateViewModel;
                    roomImportUpdateView.Owner = MainView.Current;
                    roomImportUpdateView.ShowDialog();
                    // Accepting the update dialog commits through Update and EndRecord. Closing it
                    // any other way cancels the record.
                    if (roomImportUpdateView.DialogResult == true)
                    {
                        project.Update();

                        project.DoRecordServer.EndRecord(doRecorder);

                        WorkViewLogic.ResetMainViewBind();
                    }
                    else
                    {
                        project.DoRecordServer.CancelRecord(doRecorder, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // doRecorder is still null if the exception came from the copy, the timestamps or
                // the selection dialog. Cancel and Clear run only when a record was begun.
                if (doRecorder != null)
                {
                    project.DoRecordServer.CancelRecord(doRecorder, true);
                    project.DoRecordServer.Clear();
                }

                // The view is rebound and the error shown whether or not a record was cancelled.
                WorkViewLogic.ResetMainViewBind(true);
                ExceptionLogic.Show("インポート処理で問題が発生しました。処理を中止します。", ex);
            }
            finally
            {
                // Errors while deleting the temp file are swallowed, so they do not replace the
                // import's outcome.
                try
                {
                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// ユーザー設定ファイルインポートコマンドの CanExecute 処理です。
        /// </summary>
        /// <returns>判定結果</returns>
        private static bool CanUserSettingImportExecute()
        {
            // Same guards as the user-setting export, except that no export file has to exist.
            if (System.Windows.Application.Current == null)
            {
                return false;
            }

            if (Root.Current == null)
            {
                return false;
            }

            if (MasterData.Current == null)
            {
                return false;
            }

            if (AppConfig.Current == null)
            {
                return false;
            }

            // Import is allowed only when IsLastProcess on the running App returns true.
            if (!((App)(System.Windows.Application.Current)).IsLastProcess())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ユーザー設定ファイルインポートコマンドの Execute 処理です。
        /// </summary>
        private static void UserSettingImportExecute()
        {
            // The work view is validated before the user settings are imported.
            WorkViewLogic.Validation();

            UserSettingDataLogic.Import();
        }
        #endregion
        #endregion
    }
}
