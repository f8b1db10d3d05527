/*
 * Runs the project file lifecycle: creating, opening and checking, saving, closing, and asking
 * whether to save. NewExecute and OpenExecute both start with QuerySave and build the new Project.
 * They then call CloseExecute(false) to tear down the current project before they set
 * Project.Current and subscribe project_DoRecordChanged, which refreshes the main view. Saving
 * goes through SaveExecute or SaveAsExecute into SaveFile, which stamps the versions and writes
 * the file. Loading and saving run under the invariant culture, which is restored afterwards. Load
 * and save failures are caught and shown in message boxes built by GetOpenErrorMessageText or
 * ExceptionLogic.
 */
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// プロジェクトファイル処理ロジック
    /// </summary>
    public static class ProjectFileLogic
    {
        /// <summary>
        /// ファイル形式不正時のメッセージ
        /// </summary>
        public static readonly string InvalidFormatMessage = "本アプリケーションのファイル形式と異なります。";

        #region -- Public IO Method --

        /// <summary>
        /// 空調外気条件初期化
        /// </summary>
        /// <param name="project"></param>
        public static void conditionUpdating(Project project)
        {
            // Only numbers from 1 to 80 are looked up. Any other number, or a number with no
            // master entry, leaves OutdoorCondition unchanged.
            if (project.BuildingInfo.OutdoorCondition.Number >= 1 && project.BuildingInfo.OutdoorCondition.Number <= 80)
            {
                // If several master entries share the number, FirstOrDefault takes the first one.
                var condition = project.BuildingInfo.OutdoorConditionMasterContainer.Items.FirstOrDefault(i => i.Number == project.BuildingInfo.OutdoorCondition.Number);
                if (condition != null)
                {
                    // The clone is made between PauseRecord and ResumeRecord, and it is assigned
                    // after resuming, so the project gets its own copy rather than the master
                    // instance.
                    Project.PauseRecord();
                    OutdoorConditionMaster copy = ((Belnedex.CommonEntity.EntityBase)condition).DeepClone<OutdoorConditionMaster>();
                    Project.ResumeRecord();
                    project.BuildingInfo.OutdoorCondition = copy;
                }
            }
        }
        /// <summary>
        /// プロジェクトのドキュメント処理後に更新する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void project_DoRecordChanged(object sender, EventArgs e)
        {
            // Handles DoRecordChanged. It is attached in NewExecute and OpenExecute and detached
            // in CloseExecute.
            WorkViewLogic.RefreshViewModel(MainView.Current);
            WorkViewLogic.ResetViewBind(MainView.Current);
        }

        /// <summary>
        /// 新規作成を実行する
        /// </summary>
        /// <returns></returns>
        public static bool NewExecute()
        {
            // Returns false at whichever step the user backs out of: the save prompt, or the
            // design standard view returning null. In that case the current project stays open.
            bool isReturn = ProjectFileLogic.QuerySave();
            if (isReturn)
            {
                isReturn = false;
                Project project = ViewCommands.ShowDesignStandardView(null, false);
                if (project != null)
                {
                    // The current project is closed only after the new one exists. It is passed
                    // false because QuerySave has already run.
                    isReturn = ProjectFileLogic.CloseExecute(false);
                    if (isReturn)
                    {
                        project.IsNew = true;
                        // The shared counter is read and then incremented only on success, so the
                        // next new project gets the following number, for example 1 and then 2.
                        project.NewFileNumber = Project.NextNewFileNumber;
                        project.DoRecordChanged += new EventHandler(project_DoRecordChanged);

                        conditionUpdating(project);

                        Project.NextNewFileNumber++;
                        Project.Current = project;
                        Project.Current.Update();
                    }
                }
            }

            return isReturn;
        }
        /// <summary>
        /// 開く実行
        /// </summary>
        /// <param name="filePath">データファイルパス</param>
        public static bool OpenExecute(string filePath)
        {
            // Each later check runs only while isReturn is still true. The first failure shows its
            // message and skips the rest, and the current project is closed only after the file
            // has passed every check.
            bool isReturn = QuerySave();
            if (isReturn)
            {
                isReturn = false;

                if (string.IsNullOrEmpty(filePath))
                {
                    // An empty path opens the file dialog. Cancelling it leaves filePath empty,
                    // and the method returns false.
                    filePath = ShowOpenDialog();
                }

                if (!string.IsNullOrEmpty(filePath))
                {
                    // カルチャの操作
                    System.Globalization.CultureInfo ci = CultureTools.SetCurrentCulture(CultureInfo.InvariantCulture);

                    Project project = null;
                    try
                    {
                        // The deserializing flag is set only around LoadFile, and each catch below
                        // resets it.
                        Root.Current.IsProjectFileDeserializing = true;
                        project = Belnedex.CommonEntity.EntityBase.LoadFile<Project>(filePath);
                        Root.Current.IsProjectFileDeserializing = false;
                        // Files with a FormatVersion below Version2_0_0_0 are rejected with the
                        // invalid-format message.
                        if (project.Information.FormatVersion < Project.Version2_0_0_0)
                        {
                            string errMsg = GetOpenErrorMessageText(filePath, InvalidFormatMessage);
                            Exception ex = new Exception(errMsg);
                            ExceptionLogic.Show(ex, MessageBoxImage.Exclamation);
                            isReturn = false;
                        }
                        else
                        {
                            project.IsNew = false;
                            project.FilePath = filePath;
                            project.IsSaved = true;

                            // Bloopモードでプロパティが未設定の場合はフラグを設定する(上位プログラムによるBloop識別)
                            if (Root.Current.StartParam.IsBloopMode)
                            {
                                project.Properties.IsBloopData = true;
                            }

                            isReturn = true;
                        }

                        // カルチャを元へ戻す
                        CultureTools.SetCurrentCulture(ci);
                    }
                    catch (System.IO.InvalidDataException)
                    {
                        // デシリアライズ中フラグを戻す
                        Root.Current.IsProjectFileDeserializing = false;

                        // カルチャを元へ戻す
                        CultureTools.SetCurrentCulture(ci);

                        // 強制的にMoveにしているのでスレッドの強制終了で戻りのカーソルの操作がきかなくなってしまうの
                        // るので一度戻してからエラーメッセージを表示させる
                        Mouse.OverrideCursor = null;

                        // An InvalidDataException always reports the invalid-format message,
                        // whatever the file extension.
                        string errMsg = GetOpenErrorMessageText(filePath, InvalidFormatMessage);
                        Exception ex = new Exception(errMsg);
                        ExceptionLogic.Show(ex, MessageBoxImage.Exclamation);
                    }
                    catch (Exception ex)
                    {
                        // デシリアライズ中フラグを戻す
                        Root.Current.IsProjectFileDeserializing = false;

                        // カルチャを元へ戻す
                        CultureTools.SetCurrentCulture(ci);

                        // 強制的にMoveにしているのでスレッドの強制終了で戻りのカーソルの操作がきかなくなってしまうの
                        // るので一度戻してからエラーメッセージを表示させる
                        Mouse.OverrideCursor = null;

                        string reason = InvalidFormatMessage;
                        // The extension is lowercased before it is compared. A file without the
                        // project extension gets the invalid-format message. A file with the
                        // project extension gets ex.Message plus a hint that its format may be
                        // newer.
                        if (System.IO.Path.GetExtension(filePath).ToLower() != Project.ExtensionName)
                        {
                            reason = InvalidFormatMessage;
                        }
                        else
                        {
                            reason = ex.Message + "\nファイル形式が新しい可能性があります。ソフトを最新にしてお試しください。";
                        }

                        string errMsg = GetOpenErrorMessageText(filePath, reason);
                        Exception ex2 = new Exception(errMsg);
                        ExceptionLogic.Show(ex2, MessageBoxImage.Exclamation);
                    }

                    // 識別子のチェックを行う
                    if (isReturn && project.Information.DataID != Project.DataID)
                    {
                        // 強制的にMoveにしているのでスレッドの強制終了で戻りのカーソルの操作がきかなくなってしまうの
                        // るので一度戻してからエラーメッセージを表示させる
                        Mouse.OverrideCursor = null;

                        // A DataID different from Project.DataID is reported as an invalid format.
                        string errMsg = GetOpenErrorMessageText(filePath, InvalidFormatMessage);
                        Exception ex = new Exception(errMsg);
                        ExceptionLogic.Show(ex, MessageBoxImage.Exclamation);
                        isReturn = false;
                    }

                    // ファイルのバージョンより新しい場合はエラーを返す
                    if (isReturn && project.Information.FormatVersion > Project.WriteVersion)
                    {
                        // 強制的にMoveにしているのでスレッドの強制終了で戻りのカーソルの操作がきかなくなってしまうの
                        // るので一度戻してからエラーメッセージを表示させる
                        Mouse.OverrideCursor = null;

                        // Files stamped with a FormatVersion above WriteVersion, the value
                        // SaveFile writes, are rejected.
                        string reason = "新しいバージョンにて作成されたファイルです。\n最新版のシステムに更新してください。";
                        string errMsg = GetOpenErrorMessageText(filePath, reason);
                        Exception ex = new Exception(errMsg);
                        ExceptionLogic.Show(ex, MessageBoxImage.Exclamation);
                        isReturn = false;
                    }

                    if (isReturn && project.Information.ProgramVersion == null)
                    {
                        project.Information.ProgramVersion = new Version(0, 0, 0, 0);
                    }

                    // Both visibility settings are saved, forced to true for the conversion and
                    // the later steps, and restored in the finally block even if a step throws.
                    bool savschk = Belnedex.Seacd.Model.AppConfig.Current.GetValue<bool>("VOldApplianceVisible", true);
                    bool scchk = Belnedex.Seacd.Model.AppConfig.Current.GetValue<bool>("ACOldApplianceVisible", true);
                    Belnedex.Seacd.Model.AppConfig.Current.SetValue("VOldApplianceVisible", true);
                    Belnedex.Seacd.Model.AppConfig.Current.SetValue("ACOldApplianceVisible", true);
                    try
                    {
                        if (isReturn)
                        {
                            // ファイルを最新形式で読みなおす
                            try
                            {
                                // A conversion failure is reported and the open stops, leaving the
                                // current project untouched.
                                ProjectFileVersionUp.ConvertV2(project);
                            }
                            catch (Exception ex)
                            {
                                // 強制的にMoveにしているのでスレッドの強制終了で戻りのカーソルの操作がきかなくなってしまうの
                                // るので一度戻してからエラーメッセージを表示させる
                                Mouse.OverrideCursor = null;

                                string reason = "ファイル形式の最新バージョン変換に失敗しました。\n(" + ex.Message + ")";
                                string errMsg = GetOpenErrorMessageText(filePath, reason);
                                Exception ex2 = new Exception(errMsg);
                                ExceptionLogic.Show(ex2, MessageBoxImage.Exclamation);
                                isReturn = false;
                            }
                        }

                        // 編集限界値を超えている場合は開かない
                        if (isReturn)
                        {
                            // Rejects a project that exceeds the limit for Root.EditionMode, and
                            // the message shows GetMaxRoomCount for that mode.
                            if (!EditionManager.ValidModelLimit(project, Root.EditionMode))
                            {
                                // 強制的にMoveにしているのでスレッドの強制終了で戻りのカーソルの操作がきかなくなってしまうの
                                // るので一度戻してからエラーメッセージを表示させる
                                Mouse.OverrideCursor = null;

                                string reason = $"室数および室行位置が制限値 {EditionManager.GetMaxRoomCount(Root.EditionMode)} 行を超えています。";
                                string errMsg = GetOpenErrorMessageText(filePath, reason);
                                Exception ex = new Exception(errMsg);
                                ExceptionLogic.Show(ex, MessageBoxImage.Exclamation);
                                isReturn = false;
                            }
                        }

                        // バージョンが0.0.0.0の場合は Validationチェックを行う
                        if (isReturn)
                        {
                            if (project.Information.ProgramVersion.ToString(4) == "0.0.0.0" || Root.Current.StartParam.IsValidationCheck)
                            {
                                ProjectValidationCheck validationCheck = new ProjectValidationCheck();
                                if (!validationCheck.Execute(project))
                                {
                                    // 強制的にMoveにしているのでスレッドの強制終了で戻りのカーソルの操作がきかなくなってしまうの
                                    // るので一度戻してからエラーメッセージを表示させる
                                    Mouse.OverrideCursor = null;

                                    string repText = "";
                                    repText += "バリデーションチェックでデータに問題が見つかりました。読み込みを中止します。";
                                    repText += "\nレポート日時: " + DateTime.Now.ToString();
                                    repText += "\nファイルパス: " + filePath;
                                    // The error count is the number of newline characters in
                                    // ErrorText, for example "a\nb\n" gives 2.
                                    repText += "\nエラー数: " + (validationCheck.ErrorText.Length - validationCheck.ErrorText.Replace("\n", "").Length).ToString();
                                    repText += "\n\n";
                                    repText += validationCheck.ErrorText;

                                    ValidationCheckReportView viewReport = new ValidationCheckReportView();
                                    viewReport.DataContext = new ValidationCheckReportViewModel { ReportText = repText };
                                    // The report is shown as a modal dialog, owned by the main
                                    // view when one exists.
                                    viewReport.Owner = MainView.Current != null ? MainView.Current : null;
                                    viewReport.ShowDialog();

                                    isReturn = false;
                                }
                            }
                        }

                        // 再計算
                        if (isReturn)
                        {
                            ProjectRecalculation projectRecalculation = new ProjectRecalculation();
                            // Recalculation runs only on a project that has passed every check,
                            // and before the conversion prompt.
                            projectRecalculation.Execute(project);
                        }

                        //--平成30年版対応
                        //平成30年版のデータを読み込んだら令和03年版に変換する。(開きますか? - Yes / No) 
                        if (isReturn && project.BuildingInfo.StabroNumber <= ModelConstants.StabroNumbers.平成30年版)
                        {
                            // 強制的にMoveにしているのでスレッドの強制終了で戻りのカーソルの操作がきかなくなってしまうの
                            // るので一度戻してからエラーメッセージを表示させる
                            Mouse.OverrideCursor = null;

                            string msg;
                            MessageBoxResult result;

                            // For a StabroNumber at or below 平成30年版, Yes converts the project to
                            // 令和03年版. Yes also clears FilePath, so a later SaveExecute goes
                            // through SaveAsExecute instead of overwriting the source file. No
                            // cancels the open.
                            msg = "平成30年版で作成されています。" + Environment.NewLine + "本データを開くと自動的に令和３年版に変換されます。開きますか？";
                            result = MessageBox.Show(msg, Root.Title, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                            if (result == MessageBoxResult.Yes)
                            {                              
                                ConvertCommands.ConvertToR03(project, ModelConstants.StabroNumbers.令和03年版, project.BuildingInfo.StabroNumber);
                                project.FilePath = null;
                            }
                            else
                            {
                                isReturn = false;
                            }

                        }

                        // 現在のプロジェクトを閉じる
                        if (isReturn)
                        {
                            // With false, CloseExecute skips a second save prompt because
                            // QuerySave already ran at the start.
                            isReturn = CloseExecute(false);
                        }

                        if (isReturn)
                        {
                            //プロジェクトを比較用に保持
                            Project.Current = project;
                            // Update runs after the project becomes current, and IsSaved is then
                            // set again.
                            project.Update();

                            // 保存済みをつける(再計算、再度開く操作を行わない限り変更がないので)
                            project.IsSaved = true;

                            project.DoRecordChanged += new EventHandler(project_DoRecordChanged);

                            if(!Root.Current.StartParam.IsDataLinkMode)
                            {
                                // 最近使ったプロジェクトに追加
                                FileAccessInfo.AddItem(filePath);
                            }

                            //データフォルダをプロジェクトファイルパスから保留
                            Root.FileAccessDirPath = System.IO.Path.GetDirectoryName(filePath);
                        }
                    }
                    finally
                    {
                        // Restores both settings to their values from before the open, whether or
                        // not the open succeeded.
                        Belnedex.Seacd.Model.AppConfig.Current.SetValue("VOldApplianceVisible", savschk);
                        Belnedex.Seacd.Model.AppConfig.Current.SetValue("ACOldApplianceVisible", scchk);
                    }
                }
            }

            return isReturn;
        }
        /// <summary>
        /// プロジェクト開くエラー時メッセージテキスト取得
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public static string GetOpenErrorMessageText(string filePath, string reason)
        {
            // Builds the file name (not the full path), a blank line, a cause heading, and then
            // the reason.
            string messageText = string.Format("ファイル '{0}' は開けませんでした。", System.IO.Path.GetFileName(filePath));
            messageText += Environment.NewLine;
            messageText += Environment.NewLine;
            messageText += "■原因";
            messageText += Environment.NewLine;
            messageText += reason;
            return messageText;
        }

        /// <summary>
        /// 開くファイルダイアログから読み取りパスを取得
        /// </summary>
        /// <returns></returns>
        private static string ShowOpenDialog()
        {
            string filePath = null;

            OpenFileDialog ofd = new OpenFileDialog();
            // Starts in the last used data folder, and a chosen file updates
            // Root.FileAccessDirPath.
            ofd.InitialDirectory = Root.GetFileAccessDirPath();
            ofd.DefaultExt = Project.ExtensionName;
            ofd.Filter = Project.FileDlgFilterName + " ファイル (*" + Project.ExtensionName + ")|*" + Project.ExtensionName + "|すべてのファイル (*.*)|*.*";
            ofd.FilterIndex = 0;

            Exception errEx = null;
            // A plain cancel leaves errEx null and shows no message, and only a dialog failure is
            // reported.
            if (FileTools.ShowDialog(ofd, out errEx) == true)
            {
                filePath = ofd.FileName;
                Root.FileAccessDirPath = System.IO.Path.GetDirectoryName(filePath);
            }
            else if (errEx != null)
            {
                ExceptionLogic.Show("ファイルダイアログが開けませんでした。", errEx);
            }

            return filePath;
        }

        /// <summary>
        /// 上書き保存処理
        /// </summary>
        public static bool SaveExecute()
        {
            // Returns false when there is no current project. A project that was never saved, or
            // whose path is blank or no longer on disk, goes through SaveAsExecute. Any other
            // project is overwritten without a dialog.
            bool isRet = false;
            if (Project.Current != null)
            {
                if (Project.Current.IsNew)
                {
                    // 新規作成のまま一度も保存していない場合は、「名前を付けて保存」を実行する
                    isRet = SaveAsExecute();
                }
                else
                {
                    string filePath = Project.Current.FilePath;
                    if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                    {
                        isRet = SaveAsExecute();
                    }
                    else
                    {
                        isRet = (SaveFile(filePath, false) != null);
                    }
                }
            }

            return isRet;
        }
        /// <summary>
        /// 名前を付けて保存処理
        /// </summary>
        public static bool SaveAsExecute()
        {
            bool isRet = false;
            if (Project.Current != null)
            {
                string filePath = null;
                // IsSaved is captured first so that the Bloop save-as path can put it back after
                // writing.
                bool isSaved = Project.Current.IsSaved;
                if (Project.Current.IsNew)
                {
                    // The proposed path is the FileTitle in the last used folder for a new
                    // project. In Bloop save-as mode it is the remembered save-as path, or the
                    // default new path when none is remembered. Otherwise it is the current path.
                    filePath = Path.Combine(Root.GetFileAccessDirPath(), Project.Current.FileTitle);
                }
                else if (Root.Current.IsBloopModeSaveAs)
                {
                    filePath = Project.Current.BloopModeSaveAsFilePath;
                    if (filePath == null) filePath = Project.GetDefaultNewFilePath(Project.Current);
                }
                else
                {
                    filePath = Project.Current.FilePath;
                }
                string setFilePath = SaveFile(filePath, true);
                if (setFilePath != null)
                {
                    // In Bloop save-as mode the project keeps its FilePath, IsNew and IsSaved, and
                    // only the save-as path is remembered. Otherwise the project adopts the saved
                    // path and is marked as saved.
                    if (Root.Current.IsBloopModeSaveAs)
                    {
                        Project.Current.BloopModeSaveAsFilePath = setFilePath;
                        Project.Current.IsSaved = isSaved; // 保存状態はそのままとする
                    }
                    else
                    {
                        Project.Current.FilePath = setFilePath;
                        Project.Current.IsNew = false;
                        Project.Current.IsSaved = true;
                    }

                    Root.FileAccessDirPath = System.IO.Path.GetDirectoryName(setFilePath);

                    isRet = true;
                }
            }
            return isRet;
        }
        /// <summary>
        /// ファイルを保存する
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="isSaveFileDialogShow"></param>
        /// <returns></returns>
        public static string SaveFile(string filePath, bool isSaveFileDialogShow)
        {
            string savedFilePath = null;

            // 一時的なバリデーションの実行
            WorkViewLogic.Validation();

            // When the dialog is cancelled without an error, filePath becomes null and nothing is
            // written.
            if (isSaveFileDialogShow)
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.InitialDirectory = System.IO.Path.GetDirectoryName(filePath);
                sfd.FileName = System.IO.Path.GetFileName(filePath);
                sfd.DefaultExt = Project.ExtensionName;
                sfd.Filter = Project.FileDlgFilterName + " ファイル (*" + Project.ExtensionName + ")|*" + Project.ExtensionName;
                sfd.FilterIndex = 0;

                Exception errEx = null;
                if (FileTools.ShowDialog(sfd, out errEx) == true)
                {
                    filePath = sfd.FileName;
                }
                else if (errEx != null)
                {
                    ExceptionLogic.Show("ファイルダイアログが開けませんでした。", errEx);
                }
                else
                {
                    filePath = null;
                }
            }
            if (filePath != null)
            {
                // The previous override cursor is kept and restored on both success and failure.
                Cursor currentCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                CultureInfo ci = CultureTools.SetCurrentCulture(CultureInfo.InvariantCulture);
                try
                {
                    // The versions are stamped before writing, so the file carries WriteVersion,
                    // which OpenExecute later compares against.
                    Project.Current.Information.FormatVersion = Project.WriteVersion;
                    Project.Current.Information.ProgramVersion = Root.ProgramVersion;
                    Project.Current.SaveFileEx(filePath);
                    if(!Root.Current.StartParam.IsDataLinkMode)
                    {
                        // 最近使ったプロジェクトに追加
                        FileAccessInfo.AddItem(filePath);
                    }


                    // The path is set only after SaveFileEx succeeds. Callers treat a null result
                    // as a failed or cancelled save.
                    savedFilePath = filePath;

                    CultureTools.SetCurrentCulture(ci);
                    Mouse.OverrideCursor = currentCursor;
                }
                catch (Exception ex)
                {
                    CultureTools.SetCurrentCulture(ci);
                    Mouse.OverrideCursor = currentCursor;

                    // Access denial gets its own message suggesting a different name, and any
                    // other error shows the exception chain.
                    if (ex is UnauthorizedAccessException)
                    {
                        string errMsg = "";
                        errMsg += "'" + System.IO.Path.GetFileName(filePath) + "' は、書込みアクセスができないため、上書き保存できません。\n\n";
                        errMsg += "別名で保存するか、読み取り専用属性やアクセス権などをご確認ください。";
                        Exception newEx = new Exception(errMsg);
                        ExceptionLogic.Show(newEx, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        ExceptionLogic.Show(ex);
                    }
                }
            }

            return savedFilePath;
        }
        /// <summary>
        /// プロジェクトを閉じる(保存処理の確認は行わない)
        /// </summary>
        /// <param name="isQuerySave">保存処理要求を行う</param>
        public static bool CloseExecute(bool isQuerySave)
        {
            // Returns false only when the save prompt is cancelled or the save fails. With
            // isQuerySave true, the prompt is skipped when a license manager exists without a
            // license, so the project closes unsaved.
            bool isProjectClose = true;
            if (isQuerySave)
            {
                if (Root.LicenseManager == null || Root.LicenseManager.IsLicense)
                {
                    isProjectClose = QuerySave();
                }
            }
            else
            {
                // プロジェクトを新規作成、開く処理の場合は保存確認処理を行わない
                // そのためバリデーションのみ動作させる
                WorkViewLogic.Validation();
            }

            if (isProjectClose)
            {
                // Error tasks are stopped, focus is cleared, cached views and the main view are
                // emptied, and an empty tab is shown. Only then is the project unsubscribed, its
                // record server cleared and the project disposed.
                if (Project.Current != null)
                {
                    // タスク登録を停止させる
                    Project.Current.ErrorInfoContainer.TaskClose();

                    // フォーカスを外す
                    Keyboard.ClearFocus();

                    // キャッシュを削除
                    WorkViewLogic.ActiveWorkViewCache = null;
                    foreach (WorkViewCache cache in WorkViewLogic.WorkViewLoadCaches)
                    {
                        cache.ClearView();
                    }
                    // 全体表示も削除
                    if (MainView.Current != null)
                    {
                        MainView.Current.ClearView();
                    }
                    WorkViewLogic.WorkViewLoadCaches.Clear();

                    // 空タブ表示にする
                    WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.None, false);

                    // Removing a new delegate works because delegates for the same static method
                    // compare equal, so the handler added on open is detached.
                    Project.Current.DoRecordChanged -= new EventHandler(project_DoRecordChanged);
                    Project.Current.DoRecordServer.Clear();
                    Project.Current.Dispose();
                    Project.Current = null;
                }
            }
            return isProjectClose;
        }
        /// <summary>
        /// 終了確認動作
        /// </summary>
        /// <returns></returns>
        public static bool QuerySave()
        {
            // Returns true when there is no current project, when the user chooses No, or when Yes
            // leads to a successful save. Cancel, or a failed save, returns false.
            bool isCloseProject = true;

            if (Project.IsCurrent)
            {
                // 一時的なバリデーションの実行
                WorkViewLogic.Validation();


                // Bloop モードの場合(保存確認後、再度Bloopとしてサーバーへ戻す)
                if (Root.Current.StartParam.IsBloopMode)
                {
                    string message = "変更内容を保存しますか?";
                    MessageBoxResult result = MessageBox.Show(message, Root.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
                    switch (result)
                    {
                        case MessageBoxResult.Yes:
                            // In Bloop mode the prompt appears even when nothing is unsaved. A
                            // successful save sets exit code 10000, and No sets 10002 only if the
                            // exit code is still 0.
                            isCloseProject = SaveExecute();
                            if (isCloseProject)
                            {
                                // Bloop モードの戻り値
                                Environment.ExitCode = 10000;
                            }
                            break;
                        case MessageBoxResult.No:
                            if (Environment.ExitCode == 0) Environment.ExitCode = 10002;
                            break;
                        case MessageBoxResult.Cancel:
                            isCloseProject = false;
                            break;
                    }
                }
                // データリンク モード(最新の保存につっかからない)
                else if (Root.Current.StartParam.IsDataLinkMode)
                {
                    string message = "編集内容をサーバーへ反映してよろしいですか?";
                    var result = MessageBox.Show(message, Root.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
                    switch (result)
                    {
                        case MessageBoxResult.Yes:
                            isCloseProject = SaveExecute();
                            if (isCloseProject)
                            {
                                // Bloop モードの戻り値
                                Environment.ExitCode = 10000;
                            }
                            break;
                        case MessageBoxResult.No:
                            // Data link mode sets 10002 on No unconditionally, replacing any
                            // earlier exit code.
                            Environment.ExitCode = 10002;
                            break;
                        case MessageBoxResult.Cancel:
                            isCloseProject = false;
                            break;
                    }
                }
                // 通常モード
                else
                {
                    // Normal mode asks only when the project has unsaved changes.
                    if (!Project.Current.IsSaved)
                    {
                        string message = "'" + Project.Current.FileTitle + "' の変更内容を保存しますか?";

                        MessageBoxResult result = MessageBox.Show(message, Root.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
                        switch (result)
                        {
                            case MessageBoxResult.Yes:
                                isCloseProject = SaveExecute();
                                // 保存をキャンセルした場合は画面遷移をキャンセルするため、戻り値を保存処理の結果に任せる
                                break;
                            case MessageBoxResult.No:
                                break;
                            case MessageBoxResult.Cancel:
                                isCloseProject = false;
                                break;
                        }
                    }
                }
            }

            return isCloseProject;
        }

        #endregion
    }
}
