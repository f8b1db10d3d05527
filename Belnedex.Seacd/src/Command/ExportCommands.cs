/*
 * Provides static WPF commands that write the current project out: load-calculation files for each
 * STABRO edition, an Excel workbook built from a macro-enabled template, and the user-setting
 * file. Each command pairs a CanExecute check with an Execute method. The checks look at whether a
 * project is open, the bloop start mode, the edition mode and the project's StabroNumber. For the
 * Excel export, MelbimExportExecute calls OutputExcel, which asks for a target path, copies the
 * template into a temp file and has the export object build the book; ShowFiles then offers to
 * open the result. Root.FileAccessDirPath is shared state: each chosen folder is stored there, and
 * the next dialog starts from it.
 */
namespace Belnedex.Seacd.Command
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Belnedex.Seacd.Export;
    using Belnedex.Seacd.Logic;
    using Belnedex.Seacd.Model;
    using Belnedex.Seacd.View;
    using Belnedex.Seacd.ViewModel;
    using Microsoft.Win32;
    using RoomModel = Belnedex.Seacd.Model.Room;

    /// <summary>
    /// エクスポートのコマンドの集合体です。
    /// </summary>
    public static class ExportCommands
    {
        #region フィールド/定数

        /// <summary>
        /// Subfolder name that is joined to the folder of the running assembly to form
        /// exportTemplateDirPath.
        /// </summary>
        private const string ExportTemplateSubDirPath = "Export";

        /// <summary>
        /// Excelブックファイルの拡張子です。
        /// </summary>
        public const string ExcelBookExtensionName = ".xlsx";

        /// <summary>
        /// Excelマクロ付きブックファイルの拡張子です。
        /// </summary>
        public const string ExcelMacroBookExtensionName = ".xlsm";

        /// <summary>
        /// Excel出力テンプレートファイルディレクトリのパスです。
        /// </summary>
        public static string exportTemplateDirPath = Path.Combine(Path.GetDirectoryName(Root.Assembly.Location), ExportTemplateSubDirPath);

        /// <summary>
        /// MEL-BIM用のExcelテンプレートファイルです。
        /// </summary>
        private static readonly string ExcelTemplateFile_MELBIM = "MEL-BIMExportTemplate.xlsm";

        #endregion

        #region プロパティ

        #region COMMAND

        /// <summary>
        /// 負荷計算Alファイルのエクスポートコマンドを取得または設定します。
        /// </summary>
        public static System.Windows.Input.ICommand AlmExport { get; set; } = new DelegateCommand(
            new Func<object, bool>(CanAlmExportExecute), new Action<object>(AlmExportExecute));

        /// <summary>
        /// MEL-BIM入力データExcel出力コマンドを取得または設定します。
        /// </summary>
        public static System.Windows.Input.ICommand MelbimExport { get; set; } = new DelegateCommand(
            new Func<bool>(CanMelbimExportExecute), new Action(MelbimExportExecute));

        /// <summary>
        /// ユーザー設定ファイルのエクスポートコマンドを取得または設定します。
        /// </summary>
        public static System.Windows.Input.ICommand UserSettingExport { get; set; } = new DelegateCommand(
            new Func<bool>(CanUserSettingExportExecute), new Action(UserSettingExportExecute));

        #endregion

        #endregion

        #region メソッド

        #region コマンドメソッド

        /// <summary>
        /// 負荷計算Alファイルのエクスポート コマンドの CanExecute 処理です。
        /// </summary>
        /// <param name="parameter">STABRO年度</param>
        /// <returns>実行可能かどうか</returns>
        /// <remarks>
        /// 自由モードでは機能しません。
        /// </remarks>
        private static bool CanAlmExportExecute(object parameter)
        {
            // Starts as false, so any failed check falls through to false, including a null
            // parameter.
            bool executable = false;

            // ブルームモードは何もしない
            if (Root.Current.StartParam.IsBloopMode)
            {
                // In bloop start mode the command is disabled before any project state is read.
                return false;
            }

            // Requires an open project in 詳細選定モード and a non-Free edition. Because &&
            // short-circuits, Project.Current.BuildingInfo is read only after Project.IsCurrent is
            // true.
            if (Project.IsCurrent && Project.Current.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.詳細選定モード && Root.EditionMode != EditionManager.EditionModes.Free)
            {
                if (parameter != null)
                {
                    // The parameter is converted to the enum by its text. The command is enabled
                    // only when that value equals the project's StabroNumber, so the same command,
                    // bound with different parameters, serves each edition.
                    ModelConstants.StabroNumbers stabroNumberType = ConvertUtilities.ToEnum<ModelConstants.StabroNumbers>(parameter.ToString());
                    if (Project.Current.BuildingInfo.StabroNumber == stabroNumberType)
                    {
                        executable = true;
                    }
                }
            }

            return executable;
        }

        /// <summary>
        /// 負荷計算Alファイルのエクスポート コマンドの Execute 処理です。
        /// </summary>
        /// <param name="parameter">STABRO年度.</param>
        private static void AlmExportExecute(object parameter)
        {
            // 室名詳細確認
            var room = Project.Current.RoomContainer.Items.FirstOrDefault(item => item.IsAirCondition && string.IsNullOrWhiteSpace(item.Name));
            // Any air-conditioned room whose name is null, empty or whitespace blocks the export.
            // Only the first such room is named in the warning, by its number.
            if (room != null)
            {
                MessageBox.Show($"室番号 {room.Number} の室名が入力されていませんのでエクスポートできません。諸元入力で編集してください。", "負荷確認", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // This relies on CanAlmExportExecute having accepted a non-null parameter that matches
            // the project's StabroNumber.
            ModelConstants.StabroNumbers stabroNumberType = ConvertUtilities.ToEnum<ModelConstants.StabroNumbers>(parameter.ToString());
            // Each supported edition has its own exporter class. Any other enum value falls to
            // default and exports nothing.
            switch (stabroNumberType)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    StabroAlFileExportR03.Export(Project.Current, MasterData.Current);
                    break;
                case ModelConstants.StabroNumbers.令和06年版:
                    StabroAlFileExportR06.Export(Project.Current, MasterData.Current);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// MEL-BIM入力データExcel出力コマンドの CanExecute 処理です。
        /// </summary>
        /// <returns>実行可能かどうか</returns>
        private static bool CanMelbimExportExecute()
        {
            // Needs only an open project. Unlike the load-file export, neither bloop mode nor the
            // edition mode is checked.
            return Project.IsCurrent;
        }

        /// <summary>
        /// MEL-BIM入力データExcel出力コマンドの Execute 処理です。
        /// </summary>
        private static void MelbimExportExecute()
        {
            // The CanExecute test is repeated because Execute can be called without CanExecute
            // being consulted.
            if (!Project.IsCurrent)
            {
                return;
            }

            // The work view is validated before any project data is read for the export.
            WorkViewLogic.Validation();
            var fileList = new List<string>();
            // Only the template's file name is passed here. MelbimSummaryExport exposes the path
            // it uses as TemplateFilePath, which OutputExcel later copies.
            string templateFilePath = ExcelTemplateFile_MELBIM;
            var melbimSummaryExport = new MelbimSummaryExport(templateFilePath, ModelConstants.ExportTypes.MELBIM入力データ, ExportCommands.ExcelMacroBookExtensionName);
            // If the export object reports an error when it is created, it shows its own message
            // and the command stops before any dialog opens.
            if (melbimSummaryExport.IsError)
            {
                melbimSummaryExport.ShowMessage();
                return;
            }

            // OutputExcel returns an empty list on cancel or failure, so in those cases fileList
            // stays empty.
            fileList.AddRange(OutputExcel("MEL-BIM入力データのエクスポート", melbimSummaryExport));

            // The offer to open files appears only when a book was actually written.
            if (fileList.Any())
            {
                ExportCommands.ShowFiles(fileList);
            }
        }

        /// <summary>
        /// ユーザー設定ファイルのエクスポートコマンドの CanExecute 処理です。
        /// </summary>
        /// <returns>実行可能かどうか</returns>
        private static bool CanUserSettingExportExecute()
        {
            // Each guard below returns false rather than throwing. The command therefore stays
            // disabled until the application, Root, MasterData and AppConfig all exist.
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

            // Casts the running WPF application to App. Export is allowed only when IsLastProcess
            // returns true.
            if (!((App)(System.Windows.Application.Current)).IsLastProcess())
            {
                return false;
            }

            // Unlike the user-setting import, the export also requires UserSettingDataLogic to
            // report that its export file exists.
            if (!UserSettingDataLogic.IsExportFileExists())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ユーザー設定ファイルのエクスポートコマンドの Execute 処理です。
        /// </summary>
        private static void UserSettingExportExecute()
        {
            // The work view is validated before the user settings are exported.
            WorkViewLogic.Validation();

            UserSettingDataLogic.Export();
        }

        #endregion

        /// <summary>
        /// 登録されているアプリケーションの存在を確認し、指定ファイルを起動します。
        /// </summary>
        /// <param name="filePath">起動のファイルパス</param>
        /// <param name="messageTitle">メッセージ.表題</param>   
        /// <param name="userAreaMessage">ユーザー領域の補足メッセージ</param>
        public static void TryRunStabroApplication(string filePath, string messageTitle, string userAreaMessage = "")
        {
            // Any exception from the association check, the message boxes or starting the file is
            // caught and shown here, so it does not reach the caller.
            try
            {
                // If an application is registered for the file's extension, the user gets a Yes/No
                // prompt to open the file. Otherwise only an OK notice is shown. userAreaMessage
                // is inserted right after the completion sentence.
                if (ProcessLogic.IsFileExtensionAssociation(filePath))
                {
                    var messageResult = MessageBox.Show($"エクスポートが完了しました。{userAreaMessage}\n\n出力したファイルを開きますか?", messageTitle, MessageBoxButton.YesNo, MessageBoxImage.Information);

                    //ファイル起動
                    if (messageResult == MessageBoxResult.Yes)
                    {
                        ProcessLogic.RunApplication(filePath);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show($"エクスポートが完了しました。{userAreaMessage}", messageTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
            }
            catch (Exception exception)
            {
                ExceptionLogic.Show(exception);
            }
        }

        /// <summary>
        /// Excel出力を行います。
        /// </summary>
        /// <param name="title">表題</param>
        /// <param name="summaryExportBase">集計表のエクスポートの基底クラス</param>
        /// <returns>出力対象のファイルパス</returns>
        private static IReadOnlyList<string> OutputExcel(string title, SummaryExportBase summaryExportBase)
        {
            // Stays empty on every path except a successful write, where it holds the one output
            // path.
            var outputFileList = new List<string>();

            if (summaryExportBase == null)
            {
                return outputFileList;
            }

            // The default name comes from the project, using the export Title prefixed with a
            // space. Only its file-name part is put into the dialog.
            var defaultFileName = Project.Current.CombineFilePath(" " + summaryExportBase.Title, true);

            // Excelファイル保存名選択
            var dialog = new SaveFileDialog
            {
                Title = title,
                InitialDirectory = Root.GetFileAccessDirPath(),
                FileName = Path.GetFileName(defaultFileName),
                Filter = "Excelブック (*" + summaryExportBase.ExtensionName + ")|*" + summaryExportBase.ExtensionName
            };

            // A non-true result covers both cancel and failure. An error is shown only when an
            // exception was captured, so a plain cancel is silent.
            if (FileTools.ShowDialog(dialog, out Exception exception) != true)
            {
                if (exception != null)
                {
                    ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exception);
                }

                return outputFileList;
            }

            // Stores the chosen folder so the next file dialog opens there.
            Root.FileAccessDirPath = Path.GetDirectoryName(dialog.FileName);
            var excelFile = dialog.FileName;

            // GetTempFileName creates an empty file with a unique name. CreateExcel receives this
            // working copy instead of the template path.
            var tempFile = Path.GetTempFileName(); // ダミー作成

            // マウスカーソル切り替え
            Cursor preCursor = Mouse.OverrideCursor;

            // The cursor saved in preCursor is restored in finally on every exit path.
            try
            {
                // マウスカーソル切り替え
                Mouse.OverrideCursor = Cursors.Wait;

                // Overwrite is true because GetTempFileName has already created the target file.
                File.Copy(summaryExportBase.TemplateFilePath, tempFile, true);

                // CreateExcel receives the destination path and the copied template.
                summaryExportBase.CreateExcel(excelFile, tempFile);

                // The path is added only when the copy and CreateExcel both finish without
                // throwing.
                outputFileList.Add(excelFile);
            }
            catch (Exception exception2)
            {
                // マウスカーソル戻す
                Mouse.OverrideCursor = preCursor;

                excelFile = null;
                // The error is shown here and not rethrown, so the caller just receives an empty
                // list.
                ExceptionLogic.Show(exception2);
            }
            finally
            {
                // マウスカーソル戻す
                Mouse.OverrideCursor = preCursor;

                // Errors while deleting the temp file are swallowed, so they cannot replace the
                // export's result or reach the user.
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

            return outputFileList;
        }

        /// <summary>
        /// 出力ファイルを開くか確認するダイアログを表示します。
        /// </summary>
        /// <param name="outputFilePathList">出力ファイル情報のリスト</param>
        public static void ShowFiles(IReadOnlyList<string> outputFilePathList)
        {
            // A null or empty list shows no prompt.
            if (outputFilePathList != null && outputFilePathList.Any())
            {
                MessageBoxResult result = MessageBox.Show("出力したファイルを開きますか?", "エクスポート", MessageBoxButton.YesNo, MessageBoxImage.Information);

                //ファイル起動
                if (result == MessageBoxResult.Yes)
                {
                    // The whole list is passed to RunApplication in one call.
                    ProcessLogic.RunApplication(outputFilePathList);
                }
            }
        }
        #endregion
    }
}
