/*
 * Provides the tool-menu test and maintenance commands as static ICommand properties, each built
 * with DelegateCommand from a can-execute check and an execute method. The three master-data
 * export commands differ only in a file-name suffix and two flags handed to OutputMasterAppExcel.
 * That method fills a temporary copy of the Excel template through ExportMasterData, which builds
 * one sheet model per maker and kind and collects count summaries in the static
 * SummaryDataInfoList through SetSummayDataRecord. The test-data builders and the delete commands
 * follow one pattern: BeginRecord, change the project, then Update and EndRecord on success or
 * CancelRecord otherwise, and finally restore the cursor and rebind the main view. The remaining
 * commands show text viewers, write JSON files or generate a definition workbook.
 */
using C1.WPF.Excel;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Report;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Belnedex.Seacd.Command
{
    /// <summary>
    /// TOOL MENUのテストコマンドクラス
    /// </summary>
    public static class TestCommands
    {
        /// <summary>
        /// テストコマンド一時格納
        /// </summary>
        public class TestCommand
        {
            /// <summary>
            /// コマンドキー
            /// </summary>
            public string Key { get; set; }

            /// <summary>
            /// コマンド名称
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// 処理コマンド
            /// </summary>
            public ICommand Command { get; set; }
        }

        /// <summary>
        /// Template workbook name. OutputMasterAppExcel looks it up under
        /// ReportCommands.reportTemplateDirPath, and ExportMasterData passes it to both report
        /// classes so they can locate their template sheets.
        /// </summary>
        private const string MasterAppExcelTemplateFile = @"マスターデータ機器一覧表Template.xlsx";

        /// <summary>
        /// Base of the suggested save-file name. Each of the three export commands appends the
        /// program version to it, and two of them also append a suffix in parentheses that names
        /// the variant.
        /// </summary>
        private const string MasterAppExcelFileTitle = @"マスターデータ機器一覧表";

        /// <summary>
        /// データ操作の履歴に記録された変更データを表示するコマンド
        /// </summary>
        public static ICommand DoRecordView { get; } = new DelegateCommand(CanDoRecordViewExecute, DoRecordViewExecute);

        /// <summary>
        /// 全データを削除するコマンド
        /// </summary>
        public static ICommand DataDelete { get; } = new DelegateCommand(DataDeleteCanExecute, DataDeleteExecute);

        /// <summary>
        /// マスターデータから機器一覧表を出力するコマンド
        /// </summary>
        public static ICommand MasterAppDataExport { get; } = new DelegateCommand(() => { return true; }, MasterAppDataExportExecute);
        /// <summary>
        /// 最新のマスターデータから機器一覧表を出力するコマンド
        /// </summary>
        public static ICommand NewMasterAppDataExport { get; } = new DelegateCommand(() => { return true; }, NewMasterAppDataExportExecute);

        /// <summary>
        /// 全グループ名でマスターデータから機器一覧表を出力するコマンド
        /// </summary>
        public static ICommand AllGroupNameMasterAppDataExport { get; } = new DelegateCommand(() => { return true; }, AllGroupNameMasterAppDataExportExecute);

        /// <summary>
        /// 機器検索結果の表示コマンド
        /// </summary>
        public static ICommand MasterSeachProgram { get; } = new DelegateCommand(() => { return true; }, MasterSeachProgramExecute);

        /// <summary>
        /// 換気データを作成するコマンド
        /// </summary>
        public static ICommand CreateVTestData { get; } = new DelegateCommand(CreateVTestDataCanExecute, CreateVTestDataExecute);

        /// <summary>
        /// 空調データを作成するコマンド
        /// </summary>
        public static ICommand CreateAcTestData { get; } = new DelegateCommand(CreateAcTestDataCanExecute, CreateAcTestDataExecute);

        /// <summary>
        /// 選定・配置している機器データを削除するコマンド
        /// </summary>
        public static ICommand DeleteApplianceData { get; } = new DelegateCommand(DeleteApplianceDataCanExecute, DeleteApplianceDataExecute);

        /// <summary>
        /// マスターデータのシリアライズデータを出力するコマンド
        /// </summary>
        public static ICommand ExportMasterJson { get; } = new DelegateCommand(() => { return Project.IsCurrent; }, ExportMasterJsonExecute);

        /// <summary>
        /// Test command that appends rooms inside a single undo record. It is offered only while a
        /// project is open; see DoRecordTestDataExecute.
        /// </summary>
        public static ICommand DoRecordTestData { get; } = new DelegateCommand(CanDoRecordTestDataExecute, DoRecordTestDataExecute);

        /// <summary>
        /// データモデル定義書のジェネレーターコマンド
        /// </summary>
        public static ICommand ProjectJsonDefinitionGeneratorCommand { get; } = new DelegateCommand(ProjectJsonDefinitionGeneratorCanExecute, ProjectJsonDefinitionGeneratorExecute);

        #region メソッド

        /// <summary>
        /// Gate for DoRecordView. The execute method reads Project.Current and its DoRecordServer
        /// straight away, so the command is enabled only while a project is open.
        /// </summary>
        private static bool CanDoRecordViewExecute()
        {
            return Project.IsCurrent;
        }

        /// <summary>
        /// Shows the old and new value strings of the most recent undo record only. Each value is
        /// quoted and tab-separated, and a null value is written as the text null. With an empty
        /// undo stack, only the header line is shown.
        /// </summary>
        private static void DoRecordViewExecute()
        {
            // The current project is read once here, and its undo list is then read directly for
            // the rows below.
            Project project = Project.Current;

            //デバッグ用
            StringBuilder sb = new StringBuilder();
            // Columns are split by a tab and rows end with a bare \n. The item rows appended below
            // use the same layout, so the header sits above the old/new pair it labels.
            sb.Append("Oldデータ\tNewデータ");
            sb.Append("\n");
            // The list is indexed directly, so this count check keeps the Count - 1 index from
            // becoming -1 when nothing has been recorded yet.
            if (project.DoRecordServer.UndoRecorders.Count > 0)
            {
                // The last entry in UndoRecorders is treated as the current one.
                DoRecorder recorder = project.DoRecordServer.UndoRecorders[project.DoRecordServer.UndoRecorders.Count - 1];
                // Items are written in the order the recorder holds them, one quoted old/new pair
                // per line. A record that has no items produces the header line only.
                foreach (IDoRecordValue value in recorder.Items)
                {
                    // Each value is wrapped in double quotes, so an empty string shows as "" and
                    // can be told apart from the unquoted text null written for a missing value.
                    sb.Append("\"");
                    sb.Append(value.OldValueString == null ? "null" : value.OldValueString); sb.Append("\"");
                    sb.Append("\t");
                    sb.Append("\"");
                    sb.Append(value.NewValueString == null ? "null" : value.NewValueString); sb.Append("\"");
                    sb.Append("\n");
                }
            }
            // The viewer is modal and owned by the main window, so ShowDialog blocks this command
            // until the user closes it.
            TextViewerView view = new TextViewerView();
            view.Title = "やり直しデータ(カレントのみ)のビュアー";
            view.VewText.Text = sb.ToString();
            view.Owner = MainView.Current;
            view.ShowDialog();
        }

        /// <summary>
        /// Only the JSON export is offered in this list. The other commands are exposed as
        /// properties.
        /// </summary>
        public static ICollection<TestCommand> GetTestCommands()
        {
            // A new list and new TestCommand wrappers are built on every call. The Command
            // property still points at the shared static ExportMasterJson instance.
            var commands = new List<TestCommand>()
            {
                new TestCommand(){ Key="ExportJson", Name="マスターデータJSON出力", Command=ExportMasterJson }
            };

            // Callers receive a mutable List typed as ICollection. Changes they make to it do not
            // affect later calls, because a fresh list is built each time.
            return commands;
        }


        /// <summary>
        /// Deleting all data touches Project.Current directly, so the command is enabled only when
        /// a project is open.
        /// </summary>
        private static bool DataDeleteCanExecute()
        {
            return Project.IsCurrent;
        }

        /// <summary>
        /// Clears all project data and the search-and-replace history inside one undo record, then
        /// rebinds the main view.
        /// </summary>
        private static void DataDeleteExecute()
        {
            //DoRecord開始(プロジェクトレベルのみ保存し、DoRecordの完全な保存と復元を行わない)
            DoRecorder recorder = Project.Current.DoRecordServer.BeginRecord("テストデータ: 全データ削除");

            // ClearProject only clears collections on the project. Update then runs while the
            // record is still open, so its follow-on changes land in the same record.
            ClearProject(Project.Current);
            // The search-and-replace history is cleared through a static view-model call rather
            // than through the project. Running it before EndRecord keeps it inside the same
            // command, but nothing shown records it in the undo record.
            ClearHistory();

            // Update runs on a project whose design containers were just emptied, so whatever it
            // recomputes has no systems, zones or appliance infos to work from.
            Project.Current.Update();

            //DoRecord終了
            Project.Current.DoRecordServer.EndRecord(recorder);
            // 表示

            WorkViewLogic.ResetMainViewBind(true);
        }

        /// <summary>
        /// Empties every container of design data. Active references (ActiveSystem, ActiveSheetUid)
        /// are set to null so nothing points into the cleared lists.
        /// </summary>
        private static void ClearProject(Project project)
        {
            // 対象の画面必要呼ぶのはできるだけ下のを使うようにする
            project.ViewCache.AcSelectionPageInfos.Clear();
            // Ventilation systems are cleared first, then air-conditioning systems and their
            // loads. ActiveSystem is nulled straight after the systems list is emptied.
            project.VContainer.Systems.Clear();
            project.AcContainer.Systems.Clear();
            project.AcContainer.SystemLoads.Clear();
            project.AcContainer.ActiveSystem = null;
            // Appliance infos and selection infos are cleared together, so no appliance info is
            // left pointing at a selection info Uid that no longer exists.
            project.ApplianceContainer.AppInfos.Clear();
            project.ApplianceContainer.SelectionInfos.Clear();
            // The airflow drawing data goes in the order lines, junctions, nodes, sheets.
            // ActiveSheetUid is then reset, because the sheet it named has been removed.
            project.VAirflowContainer.Lines.Clear();
            project.VAirflowContainer.Junctions.Clear();
            project.VAirflowContainer.Nodes.Clear();
            project.VAirflowContainer.Sheets.Clear();
            project.VAirflowContainer.ActiveSheetUid = null;
            // The second group clears ventilation Gararis, zone appliances, AC zones and AC rooms,
            // and finally the project rooms. The test builders link AC rooms to these project
            // rooms by Uid.
            project.VContainer.Gararis.Clear();
            project.ApplianceContainer.ZoneApps.Clear();
            project.AcContainer.Zones.Clear();
            project.AcContainer.Rooms.Clear();
            project.RoomContainer.Items.Clear();
        }

        /// <summary>
        /// 検索置換うわの履歴をクリアする
        /// </summary>
        private static void ClearHistory()
        {
            // Delegates to the static view-model method, which keeps the command method free of
            // view-model details.
            SearchAndReplaceViewModel.ClearHistory();
        }

        /// <summary>
        /// Static list shared by ExportMasterData and SetSummayDataRecord. It is replaced at the
        /// start of each export and ends up holding at most one info per AcApplianceExists value,
        /// that is one summary sheet for air conditioning and one for ventilation.
        /// </summary>
        private static List<AppCountSummaryDataInfo> SummaryDataInfoList { get; set; }

        /// <summary>
        /// マスターデータから機器一覧表を出力する処理。
        /// </summary>
        private static void MasterAppDataExportExecute()
        {
            // This list stays empty when the save dialog is cancelled or the export throws, so
            // ShowFiles receives no path in those cases.
            List<string> exportFileList = new List<string>();

            // The version goes into the file name. For example, version 3.1.25 gives
            // マスターデータ機器一覧表_3_1_25.
            var fileName = MasterAppExcelFileTitle + string.Format("_{0}_{1}_{2}", Root.ProgramVersion.Major, Root.ProgramVersion.Minor, Root.ProgramVersion.Build);
            // isAll true lets every catalog through, so several catalogs sharing one type name
            // each add their groups under that type name.
            var isAll = true;
            // isAllGroupName false makes the group-name column come from GetCombineGroupName
            // rather than from joining every non-blank group name.
            var isAllGroupName = false;
            exportFileList.AddRange(OutputMasterAppExcel(fileName, isAll, isAllGroupName));

            // ShowFiles is called even with an empty list, so a cancelled dialog still reaches it,
            // with nothing to show.
            ReportCommands.ShowFiles(exportFileList);
        }

        /// <summary>
        /// 最新マスターデータから機器一覧表を出力する処理。
        /// </summary>
        private static void NewMasterAppDataExportExecute()
        {
            List<string> exportFileList = new List<string>();

            // isAll false writes only the first catalog of each type name.
            var fileName = MasterAppExcelFileTitle + string.Format("_{0}_{1}_{2}", Root.ProgramVersion.Major, Root.ProgramVersion.Minor, Root.ProgramVersion.Build) + " (最新カタログのみ)";
            // The first catalog kept for a type name is the first one the catalog enumeration
            // yields. The HashSet check lets whichever catalog of that name arrives first through
            // and skips the later ones.
            var isAll = false;
            // Group names stay combined through GetCombineGroupName for this variant, as in the
            // full export.
            var isAllGroupName = false;
            exportFileList.AddRange(OutputMasterAppExcel(fileName, isAll, isAllGroupName));

            ReportCommands.ShowFiles(exportFileList);
        }

        /// <summary>
        /// 全グループ名で出力
        /// </summary>
        private static void AllGroupNameMasterAppDataExportExecute()
        {
            List<string> exportFileList = new List<string>();

            // The file-name suffix marks this as the all-group-names variant. Apart from the name
            // and the isAllGroupName flag it runs the same path as the full export.
            var fileName = MasterAppExcelFileTitle + string.Format("_{0}_{1}_{2}", Root.ProgramVersion.Major, Root.ProgramVersion.Minor, Root.ProgramVersion.Build) + " (全グループ名)";
            var isAll = true;
            // With isAllGroupName set, all non-blank group names are joined with ／ instead of
            // using GetCombineGroupName.
            var isAllGroupName = true;
            // Both flags are true here, so every catalog is written and every non-blank group name
            // is joined with ／.
            exportFileList.AddRange(OutputMasterAppExcel(fileName, isAll, isAllGroupName));

            ReportCommands.ShowFiles(exportFileList);
        }

        /// <summary>
        /// マスターデータエクセル出力
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="isAll">すべてのカタログを出力</param>
        private static IReadOnlyList<string> OutputMasterAppExcel(string fileName, bool isAll, bool isAllGroupName)
        {
            // Holds at most one path: the destination file, added only after SaveAs returns
            // without throwing.
            List<string> exportFileList = new List<string>();

            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.InitialDirectory = Root.GetFileAccessDirPath();
            dialog.FileName = fileName;
            dialog.Filter = "Excelブック (*.xlsx)|*.xlsx";
            // ShowDialog returns a nullable bool. GetValueOrDefault turns a null result into
            // false, so it is handled like a cancel and nothing is written.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                // The chosen path is taken before any work starts. It is used both to remember the
                // folder and as the SaveAs target.
                string destFile = dialog.FileName;
                // The chosen folder is remembered for the next dialog.
                Root.FileAccessDirPath = Path.GetDirectoryName(destFile);

                // The template is copied to a temp file so the template itself is never opened or
                // changed.
                string copyFile = Path.GetTempFileName();

                // The previous override cursor is saved and later put back, rather than cleared to
                // null, so a wait cursor set by an outer caller survives this method.
                Cursor currentCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    // Path.GetTempFileName has already created an empty file at copyFile, so
                    // overwrite must be true or File.Copy would throw because the file exists.
                    File.Copy(Path.Combine(ReportCommands.reportTemplateDirPath, MasterAppExcelTemplateFile), copyFile, true);

                    Belnedex.ExBook.EC.ExBook book = new Belnedex.ExBook.EC.ExBook();
                    // The book is opened on the temporary copy, filled by ExportMasterData, and
                    // then written to the user's path with SaveAs. The copy itself is deleted in
                    // finally.
                    book.Open(copyFile);
                    ExportMasterData(book, isAll, isAllGroupName);
                    book.SaveAs(destFile);

                    // The path is recorded only after SaveAs succeeds, so a failure anywhere above
                    // leaves the returned list empty.
                    exportFileList.Add(destFile);
                }
                catch (Exception ex)
                {
                    // The cursor is reset before the error dialog so the dialog is not shown with
                    // the wait cursor. finally resets it again.
                    Mouse.OverrideCursor = currentCursor;
                    // The exception is reported and swallowed, so callers get back an empty list
                    // rather than an exception.
                    ExceptionLogic.Show(ex);
                }
                finally
                {
                    Mouse.OverrideCursor = currentCursor;
                    // Failing to delete the temp file is ignored, so it never hides the export
                    // result.
                    try
                    {
                        // The existence check and delete run even when File.Copy failed, because
                        // GetTempFileName created the file before the try began.
                        if (File.Exists(copyFile))
                        {
                            File.Delete(copyFile);
                        }
                    }
                    catch { }
                }
            }
            
            // Returned as IReadOnlyList; the three export commands just add its contents to their
            // own lists.
            return exportFileList;
        }


        /// <summary>
        /// マスターデータ情報作成
        /// </summary>
        /// <returns></returns>
        private static void ExportMasterData(Belnedex.ExBook.EC.ExBook book, bool isAll, bool isAllGroupName)
        {
            // Collects one MasterDataInfo per maker and kind. Each one becomes one list sheet, and
            // a maker with both kinds of catalogs gets two.
            List<MasterDataInfo> exportDataList = new List<MasterDataInfo>();
            // This is reset on every export, because the Create methods and SetSummayDataRecord
            // append to it.
            SummaryDataInfoList = new List<AppCountSummaryDataInfo>();

            // Makers are visited in ViewOrder. For each maker, the air-conditioning info is
            // created before the ventilation info, and both lists are re-sorted by kind before
            // output.
            foreach (var maker in MasterData.Current.EqData.MakerContainer.Items.OrderBy(x => x.ViewOrder))
            {
                // 空調機
                var catalogList = maker.Catalogs.Where(x => x.AcApplianceExists);
                // The Where query is lazy, so Any, First and the Create method each enumerate
                // maker.Catalogs again. The catalogs are split by AcApplianceExists, so each
                // catalog lands in exactly one of the two sheets.
                if (catalogList.Any())
                {
                    // The sheet title is the maker title, a space and the kind. For example, a
                    // maker titled M gives the sheet title "M 空調".
                    var dataInfo = new MasterDataInfo()
                    {
                        SheetTitle = $"{catalogList.First().Maker.Title} {"空調"}",
                        MakerUid = maker.Uid,
                        AcApplianceExists = true
                    };
                    // isMakerData decides whether the type-name column comes from the catalog's
                    // EqTypeName or from each group's GroupName1. The ventilation path has no such
                    // switch.
                    CreateAcMasterDataRecord(dataInfo, catalogList, maker.IsMakerData, isAll, isAllGroupName);
                    exportDataList.Add(dataInfo);
                }

                // 換気
                var vCatalogList = maker.Catalogs.Where(x => !x.AcApplianceExists);
                // Catalogs without air-conditioning appliances form the ventilation sheet. Its
                // info has AcApplianceExists false, which CreateVMasterDataRecord uses to filter
                // again.
                if (vCatalogList.Any())
                {
                    var dataInfo = new MasterDataInfo()
                    {
                        SheetTitle = $"{vCatalogList.First().Maker.Title} {"換気"}",
                        MakerUid = maker.Uid,
                        AcApplianceExists = false
                    };
                    // CreateVMasterDataRecord also appends to SummaryDataInfoList, under the
                    // ventilation summary info.
                    CreateVMasterDataRecord(dataInfo, vCatalogList, isAll, isAllGroupName);
                    exportDataList.Add(dataInfo);
                }
            }


            // 出力用集計データチェック
            SummaryDataInfoList = SummaryDataInfoList.OrderByDescending(item => item.AcApplianceExists).ToList();

            // Just above, SummaryDataInfoList was reordered with the air-conditioning info first,
            // because sorting a bool in descending order puts true before false.
            var templatePageInfo = new CommonReport(ModelConstants.ReportTypes.全データ出力集計表, ModelConstants.PaperSizeTypes.A3);
            // The same template workbook name is passed to the summary report, which writes its
            // count sheets into the open book.
            var dataCountSummaryReport = new AppCountSummaryReport(null, templatePageInfo, MasterAppExcelTemplateFile);
            // The summary sheets are written before the equipment list sheets, so the count
            // summaries come ahead of the per-maker lists.
            dataCountSummaryReport.OutputSheets(book, SummaryDataInfoList);

            // 出力
            exportDataList = exportDataList.OrderByDescending(x => x.AcApplianceExists).ToList();
            // exportDataList was reordered by kind just above. LINQ ordering is stable, so makers
            // keep their ViewOrder within each kind. For example, makers A and B with both kinds
            // give A空調, B空調, A換気, B換気.
            templatePageInfo = new CommonReport(ModelConstants.ReportTypes.マスターデータ機器一覧表, ModelConstants.PaperSizeTypes.A3);
            // The list report is built from the equipment-list report type, so it uses a different
            // template page than the summary report.
            var reportServer = new MasterDataExportTableSummaryReport(null, templatePageInfo, MasterAppExcelTemplateFile);
            // Writes one sheet per MasterDataInfo, in the sorted order.
            reportServer.OutputSheets(book, exportDataList);

            // シート削除
            dataCountSummaryReport.DeleteTemplateSheet(book);
            // Both reports have written their sheets before either template sheet is deleted, and
            // the deletions happen before the active sheet index is set.
            reportServer.DeleteTemplateSheet(book);
            // The first sheet is made active, so the workbook opens on it.
            book.XlBook.ActiveSheet = 0;
        }

        /// <summary>
        /// MasterDataRecordを作成する
        /// </summary>
        /// <param name="exportDataList"></param>
        /// <param name="masterDataInfo"></param>
        /// <param name="catalogs"></param>
        private static void CreateAcMasterDataRecord(MasterDataInfo masterDataInfo, IEnumerable<ApplianceMakerCatalog> catalogs, bool isMakerData, bool isAll, bool isAllGroupName)
        {
            // preCategoryName and preIssuedDate hold the type name and issued date of the previous
            // written row. They carry over across catalogs and across type names for this maker,
            // and drive the blank-row and blank-cell logic below.
            string preCategoryName = "";
            string preIssuedDate = "";
            // Running totals for the 合計 row. They are also reused for the summary total, so both
            // totals always match.
            decimal sum50HzcountAll = 0, sum60HzcountAll = 0;
            // RecordList is replaced rather than appended to, so the records built here are the
            // only rows this info holds.
            masterDataInfo.RecordList = new List<MasterDataRecord>();

            // 出力用集計データ
            var makerTitle = catalogs.First().Maker.Title;
            // The summary rows themselves are collected through SetSummayDataRecord into the
            // shared SummaryDataInfoList, not into a local list.
            AppCountSummaryDataInfo summaryDataInfo = new AppCountSummaryDataInfo();
            // The summary row currently being counted. It is handed to SetSummayDataRecord when
            // the next new catalog block starts, and once more after the loops end.
            AppCountSummaryDataRecord summaryDataRecord = null;

            // Catalogs are grouped by distinct type name, in order of first appearance. Catalogs
            // sharing a name are handled together even if they are not next to each other in the
            // catalog list.
            foreach (var selectEqTypeName in catalogs.Select(catalog => catalog.EqTypeName).Distinct())
            {
                // Within one type name, catalogs keep their original enumeration order, so the
                // first one here is the one kept when isAll is false.
                var targetCatalogs = catalogs.Where(catalog => catalog.EqTypeName == selectEqTypeName);
                // Recreated for each type name, and it only ever receives that name. With isAll
                // false the first catalog passes and later ones are skipped. For example, catalogs
                // X(d1) and X(d2) give rows for X(d1) only.
                HashSet<string> outputCatalogs = new HashSet<string>();

                // With isAll true, every catalog of this type name is processed, one after
                // another.
                foreach (var catalog in targetCatalogs)
                {
                    // 機器表に出力する際のフィルタ
                    // 汎用データ出力の場合は常にスルー。
                    // 同じ型名が出力対象に含まれていればスルー
                    if (isAll || !outputCatalogs.Contains(catalog.EqTypeName))
                    {
                        // The type name is recorded before any group is written, so a catalog with
                        // no writable groups still blocks later catalogs of the same name when
                        // isAll is false.
                        outputCatalogs.Add(catalog.EqTypeName);
                        // 型名が新しいsheetの場合、シート内先頭のMasterDataRecordに設定しておく
                        var entity = catalog.Entity;
                        // Only groups whose CatalogUid matches this catalog are taken, because the
                        // entity may hold groups of several catalogs. ToList takes a snapshot
                        // before the loop.
                        foreach (var applianceGroup in entity.ApplianceGroups.Where(group => group.CatalogUid == catalog.Uid).ToList())
                        {
                            // カテゴリが底型-1OPなら処理しない
                            if (EqDataModel.ApplianceGroup.IsPackageType(applianceGroup.EqCategoryCode))
                            {
                                // Package-type groups add no row, no count and no summary change.
                                // If every group is skipped, summaryDataRecord can stay null up to
                                // the final flush.
                                continue;
                            }
                            else
                            {
                                // Fields left unset on this record stay empty in the output. That
                                // is how repeated type names and dates are blanked out.
                                var masterDataRecord = new MasterDataRecord();

                                // Set when either the type name or the issued date changes. It
                                // starts a new summary row, so the summary has one row per
                                // type-name and date block.
                                bool isNewCatalog = false;
                                // 『型名』を設定(空行が入っているので特殊処理が必要)
                                var eqTypeName = isMakerData ? catalog.EqTypeName : applianceGroup.GroupName1;
                                // With isMakerData false, two groups in one catalog with
                                // GroupName1 values A and B give two type-name blocks, separated
                                // by a blank row, even though they share a catalog.
                                if (preCategoryName != eqTypeName)
                                {
                                    // No blank row is added before the first type name, while
                                    // preCategoryName is still empty.
                                    if (!string.IsNullOrWhiteSpace(preCategoryName) &&
                                        preCategoryName != null)
                                    {
                                        // 空行固定で入れる
                                        masterDataInfo.RecordList.Add(new MasterDataRecord());

                                        // 発行日のチェックに利用
                                        preIssuedDate = "";
                                    }

                                    // Updated before the group-name logic below, which passes
                                    // preCategoryName to GetCombineGroupName as this row's type
                                    // name.
                                    preCategoryName = eqTypeName;
                                    // The type name is written only on the first row of its block.
                                    // Later rows in the block leave the cell empty.
                                    masterDataRecord.EqTypeName = eqTypeName;
                                    isNewCatalog = true;
                                }

                                // 発行日設定
                                if (preIssuedDate != catalog.IssuedDate)
                                {
                                    // preIssuedDate is reset to empty whenever the type name
                                    // changes, so the first row of each type-name block shows its
                                    // date. For example, rows X(d1), X(d1), X(d2) show d1, blank,
                                    // d2.
                                    preIssuedDate = catalog.IssuedDate;
                                    masterDataRecord.IssuedDate = catalog.IssuedDate;
                                    // A date change within one type name also starts a new summary
                                    // row. That row then has no EqTypeName, because the name did
                                    // not change.
                                    isNewCatalog = true;
                                }

                                // 付加機能カテゴリ名
                                masterDataRecord.EqCategoryName = GetEqCategoryName(applianceGroup.EqCategoryCode);

                                // 画像ファイルの取得
                                var figName = entity.ApplianceFigures.FirstOrDefault(x => x.Key == applianceGroup.Key);
                                // Groups without a matching figure keep ImageFileName unset.
                                if (figName != null)
                                {
                                    // The figure is matched by group key, and the first match is
                                    // taken if there are several.
                                    masterDataRecord.ImageFileName = figName.ImageFileName;
                                }

                                // 室内機設置方法
                                masterDataRecord.AcIndoorLocationType = EqDataConstants.AcIndoorLocationTypeNames.FirstOrDefault(item => item.Key == applianceGroup.AcIndoorLocationType).Value;

                                // Multi-type groups are labelled 室外機. Indoor groups get 室内機 only
                                // when their combined outdoor group is multi-type. Any other group
                                // keeps Type unset and, unless it is multi-type, also keeps
                                // GroupName unset.
                                if (Belnedex.EqDataModel.ApplianceGroup.IsMultiType(applianceGroup.EqCategoryCode))
                                {
                                    if (isAllGroupName)
                                    {
                                        // Non-blank names are joined with a full-width slash. For
                                        // example, GroupNames A, empty, B give A／B.
                                        masterDataRecord.GroupName = string.Join("／", applianceGroup.GroupNames.Where(item => !string.IsNullOrWhiteSpace(item)).ToArray());
                                    }
                                    else
                                    {
                                        // preCategoryName has already been updated above, so it
                                        // holds the type name of this row.
                                        masterDataRecord.GroupName = GetCombineGroupName(applianceGroup.GroupNames, preCategoryName);
                                    }
                                    // The Type label is set after the group name for multi-type
                                    // groups, whichever group-name mode is used.
                                    masterDataRecord.Type = "室外機";
                                }
                                else if (Belnedex.EqDataModel.ApplianceGroup.IsAcIndoorAppliance(applianceGroup.EqCategoryCode))
                                {
                                    // 組み合わせの室外機を取得
                                    var combination = entity.AcGroupCombinations.Where(combi => combi.IndoorGroupKey == applianceGroup.Key).FirstOrDefault();
                                    // Indoor groups without a combination, or whose outdoor group
                                    // is missing, are left with no group name and no type.
                                    if (combination != null)
                                    {
                                        // Only the first group with the combination's outdoor key
                                        // is used; FirstOrDefault returns null when there is none.
                                        var outdoorApplianceGroup = entity.ApplianceGroups.Where(group => group.Key == combination.OutdoorGroupKey).FirstOrDefault();
                                        if (outdoorApplianceGroup != null)
                                        {
                                            // The group name written here is the indoor group's
                                            // own, not the outdoor group's; the outdoor group is
                                            // only used for the type check.
                                            if (isAllGroupName)
                                            {
                                                masterDataRecord.GroupName = string.Join("／", applianceGroup.GroupNames.Where(item => !string.IsNullOrWhiteSpace(item)).ToArray());
                                            }
                                            else
                                            {
                                                masterDataRecord.GroupName = GetCombineGroupName(applianceGroup.GroupNames, preCategoryName);
                                            }

                                            // An indoor group whose outdoor partner is not
                                            // multi-type gets a group name but no Type.
                                            if (Belnedex.EqDataModel.ApplianceGroup.IsMultiType(outdoorApplianceGroup.EqCategoryCode))
                                            {
                                                masterDataRecord.Type = "室内機";
                                            }
                                        }
                                    }
                                }

                                // 周波数設定
                                CalcPowerSupplyFrequency(entity, applianceGroup.Key, masterDataRecord);

                                // The counts were filled by CalcPowerSupplyFrequency just above,
                                // so the record is complete when added and its counts can be
                                // summed next.
                                masterDataInfo.RecordList.Add(masterDataRecord);

                                // データの個数(合計を算出するために計算)
                                sum50HzcountAll += (decimal)masterDataRecord.Count50Hz;
                                // The cast to decimal matches the accumulator type, and these sums
                                // become the Count50Hz and Count60Hz of both 合計 rows.
                                sum60HzcountAll += (decimal)masterDataRecord.Count60Hz;

                                // 集計用の個数
                                if (isNewCatalog)
                                {
                                    // The previous block's summary row is flushed before a new one
                                    // starts. On the first new catalog it is still null, which
                                    // SetSummayDataRecord ignores.
                                    SetSummayDataRecord(masterDataInfo.AcApplianceExists, summaryDataRecord);
                                    // The summary row copies this row's EqTypeName and IssuedDate,
                                    // so a block started only by a date change has an empty type
                                    // name.
                                    summaryDataRecord = new AppCountSummaryDataRecord() { MakerName = makerTitle, EqTypeName = masterDataRecord.EqTypeName, IssuedDate = masterDataRecord.IssuedDate, Count50Hz = 0, Count60Hz = 0 };
                                    // The maker title appears only on the first summary row of
                                    // this call. Each Create call starts again from the maker
                                    // title, so the air-conditioning and ventilation summaries
                                    // each name the maker once.
                                    makerTitle = "";
                                }
                                // summaryDataRecord is only null before the first change. The
                                // first written row always sets isNewCatalog, because
                                // preIssuedDate starts empty.
                                summaryDataRecord.Count50Hz += masterDataRecord.Count50Hz;
                                // Every written row adds to the open summary row, so the block's
                                // counts equal the sum of its list rows.
                                summaryDataRecord.Count60Hz += masterDataRecord.Count60Hz;
                            }
                        }
                    }
                }
            }

            //合計値計算
            masterDataInfo.RecordList.Add(new MasterDataRecord());
            // A blank record goes first, and the label is put in GroupName, so 合計 appears in the
            // group-name column with the maker-wide totals.
            var mdairAll = new MasterDataRecord() { GroupName = "合計", Count50Hz = sum50HzcountAll, Count60Hz = sum60HzcountAll };
            // The 合計 row is added even when the maker wrote no rows; the totals are then 0 and 0.
            masterDataInfo.RecordList.Add(mdairAll);

            // 集計用個数合計値計算
            SetSummayDataRecord(masterDataInfo.AcApplianceExists, summaryDataRecord);
            // The 合計 summary row has EqTypeName set, so SetSummayDataRecord puts a blank row
            // before it whenever the summary list already holds rows. The last block was flushed
            // on the line just before.
            var summaryDataRecordAll = new AppCountSummaryDataRecord() { EqTypeName = "合計", Count50Hz = sum50HzcountAll, Count60Hz = sum60HzcountAll };
            // Summaries from all makers of one kind go into the same summary info, so the next
            // maker's rows follow this 合計 row.
            SetSummayDataRecord(masterDataInfo.AcApplianceExists, summaryDataRecordAll);
        }


        /// <summary>
        /// MasterDataRecordを作成する 換気用
        /// </summary>
        /// <param name="exportDataList"></param>
        /// <param name="masterDataInfo"></param>
        /// <param name="catalogs"></param>
        private static void CreateVMasterDataRecord(MasterDataInfo masterDataInfo, IEnumerable<ApplianceMakerCatalog> catalogs, bool isAll, bool isAllGroupName)
        {
            // The same previous-row tracking as the air-conditioning version. Here the type name
            // is always the catalog's EqTypeName.
            string preCategoryName = "";
            string preIssuedDate = "";
            decimal sum50HzcountAll = 0, sum60HzcountAll = 0;
            // RecordList is replaced, so the ventilation info holds only the records built in this
            // call.
            masterDataInfo.RecordList = new List<MasterDataRecord>();

            // 出力用集計データ
            var makerTitle = catalogs.First().Maker.Title;
            AppCountSummaryDataInfo summaryDataInfo = new AppCountSummaryDataInfo();
            // Same lifecycle as the air-conditioning version: flushed on each new catalog block
            // and once after the loop.
            AppCountSummaryDataRecord summaryDataRecord = null;

            // Unlike the air-conditioning version, this set is shared across the maker's whole
            // catalog list. Catalogs are not grouped by name, so with isAll true the sequence X,
            // Y, X gives three separate type-name blocks.
            var outputCatalogs = new HashSet<string>();
            // The caller passes only non air-conditioning catalogs and sets AcApplianceExists to
            // false, so this filter keeps all of them.
            foreach (var catalog in catalogs.Where(catalog => catalog.AcApplianceExists == masterDataInfo.AcApplianceExists))
            {
                // 機器表に出力する際のフィルタ
                // 汎用データ出力の場合は常にスルー。
                // 同じ型名が出力対象に含まれていればスルー
                if (isAll || !outputCatalogs.Contains(catalog.EqTypeName))
                {
                    // The name is recorded before its groups are written, so later catalogs with
                    // the same name are skipped when isAll is false, even if this catalog had no
                    // groups.
                    outputCatalogs.Add(catalog.EqTypeName);
                    // 型名が新しいsheetの場合、シート内先頭のMasterDataRecordに設定しておく
                    var entity = catalog.Entity;
                    // There is no package-type filter and no ToList here; every group of this
                    // catalog in the entity becomes a row.
                    foreach (var applianceGroup in entity.ApplianceGroups.Where(group => group.CatalogUid == catalog.Uid))
                    {
                        // A fresh record per group. Type name and issued date stay unset unless
                        // they differ from the previous row.
                        var masterDataRecord = new MasterDataRecord();

                        // Reset per group. It becomes true at the first group of each catalog
                        // whose name or date differs from the previous row.
                        bool isNewCatalog = false;
                        // The catalog type name is always used here. There is no group-name
                        // substitution as in the air-conditioning version.
                        if (preCategoryName != catalog.EqTypeName)
                        {
                            // No blank row is added before the maker's first block, because
                            // preCategoryName still holds its initial empty value.
                            if (!string.IsNullOrWhiteSpace(preCategoryName) &&
                                preCategoryName != null)
                            {
                                // 空行固定で入れる
                                masterDataInfo.RecordList.Add(new MasterDataRecord());

                                // 発行日のチェックに利用
                                preIssuedDate = "";
                            }

                            // The catalog name is also passed to GetCombineGroupName below through
                            // preCategoryName.
                            preCategoryName = catalog.EqTypeName;
                            masterDataRecord.EqTypeName = catalog.EqTypeName;
                            isNewCatalog = true;
                        }


                        // preIssuedDate is cleared on a type-name change, so the first row of a
                        // block always shows its date.
                        if (preIssuedDate != catalog.IssuedDate)
                        {
                            preIssuedDate = catalog.IssuedDate;
                            masterDataRecord.IssuedDate = catalog.IssuedDate;
                            isNewCatalog = true;
                        }

                        // グループ名：型名が感動商品の場合グループ名を結合して設定
                        if (isAllGroupName)
                        {
                            // A group with names A, empty and C gives A／C; a group whose names are
                            // all blank gives an empty string.
                            masterDataRecord.GroupName = string.Join("／", applianceGroup.GroupNames.Where(item => !string.IsNullOrWhiteSpace(item)).ToArray());
                        }
                        else
                        {
                            // preCategoryName equals the current catalog's EqTypeName at this
                            // point, since it was updated above if it differed.
                            masterDataRecord.GroupName = GetCombineGroupName(applianceGroup.GroupNames, preCategoryName);
                        }


                        // タイプ
                        // マスターデータには分別情報がないため、カテゴリを独自に分別情報へ変換する。
                        // IFに性能指定との情報ずれを内部で修正処理するため変換時には設定しておくが、
                        // GetClassificationEqCategoryCodeでの変換を介すため、プログラムから使っているのは
                        // 室内機の性能指定情報ずれの修正だけである。
                        masterDataRecord.Type = EqDataModel.ApplianceGroup.GetClassification(applianceGroup.EqCategoryCode);

                        // 付加機能カテゴリ名
                        masterDataRecord.EqCategoryName = GetEqCategoryName(applianceGroup.EqCategoryCode);

                        // 画像ファイルの取得
                        var figName = entity.ApplianceFigures.FirstOrDefault(x => x.Key == applianceGroup.Key);
                        // Rows without a figure keep ImageFileName unset.
                        if (figName != null)
                        {
                            masterDataRecord.ImageFileName = figName.ImageFileName;
                        }

                        // 室内機設置方法
                        masterDataRecord.AcIndoorLocationType = EqDataConstants.AcIndoorLocationTypeNames.FirstOrDefault(item => item.Key == applianceGroup.AcIndoorLocationType).Value;

                        // 周波数設定
                        CalcPowerSupplyFrequency(entity, applianceGroup.Key, masterDataRecord);

                        // Added after every field and count has been set, so the record order in
                        // RecordList matches the output row order.
                        masterDataInfo.RecordList.Add(masterDataRecord);

                        // データの個数(合計を算出するために計算)
                        sum50HzcountAll += (decimal)masterDataRecord.Count50Hz;
                        // The maker-wide sums behind both 合計 rows of the ventilation sheet.
                        sum60HzcountAll += (decimal)masterDataRecord.Count60Hz;

                        // 集計用の個数
                        if (isNewCatalog)
                        {
                            // This adds the previous summary row before starting a new one. A null
                            // row (the first time) is ignored by SetSummayDataRecord.
                            SetSummayDataRecord(masterDataInfo.AcApplianceExists, summaryDataRecord);
                            // MakerName is filled only on the first summary row built in this
                            // call, because makerTitle is blanked right after.
                            summaryDataRecord = new AppCountSummaryDataRecord() { MakerName = makerTitle, EqTypeName = masterDataRecord.EqTypeName, IssuedDate = masterDataRecord.IssuedDate, Count50Hz = 0, Count60Hz = 0 };
                            makerTitle = "";
                        }
                        // Any new catalog block has already replaced summaryDataRecord, so this
                        // adds to the block that the current row belongs to.
                        summaryDataRecord.Count50Hz += masterDataRecord.Count50Hz;
                        summaryDataRecord.Count60Hz += masterDataRecord.Count60Hz;
                    }
                }
            }

            //合計値計算
            masterDataInfo.RecordList.Add(new MasterDataRecord());
            // The ventilation 合計 row, placed after a blank row, as in the air-conditioning
            // version.
            var mdairAll = new MasterDataRecord() { GroupName = "合計", Count50Hz = sum50HzcountAll, Count60Hz = sum60HzcountAll };
            masterDataInfo.RecordList.Add(mdairAll);

            // 集計用個数合計値計算
            SetSummayDataRecord(masterDataInfo.AcApplianceExists, summaryDataRecord);
            // Added after the last block has been flushed. Its non-empty EqTypeName puts a blank
            // row before it in the summary.
            var summaryDataRecordAll = new AppCountSummaryDataRecord() { EqTypeName = "合計", Count50Hz = sum50HzcountAll, Count60Hz = sum60HzcountAll };
            SetSummayDataRecord(masterDataInfo.AcApplianceExists, summaryDataRecordAll);
        }


        /// <summary>
        /// マスターデータ出力の際にグループ名2とグループ名2追加をカンマで結合して一つのグループ名にするのに使う。
        /// </summary>
        /// <param name="groupNames">グループ名</param>
        /// <param name="eqTypeName"></param>
        /// <returns></returns>
        public static string GetCombineGroupName(string[] groupNames, string eqTypeName)
        {
            // The separator passed is the full-width slash, the same one used by the
            // isAllGroupName joins, so both modes use the same delimiter. The result depends
            // entirely on the view-model method.
            return AccessoryBulkSettingViewModel.GetCombineGroupName(groupNames, eqTypeName, "／");
        }

        /// <summary>
        /// 付加価値文字列を返す
        /// </summary>
        /// <param name="eqCategoryCode"></param>
        /// <returns></returns>
        private static string GetEqCategoryName(EqDataConstants.EqCategoryCodes eqCategoryCode)
        {
            // Maps each category code to the label in the additional-function column. Several
            // codes share a label; for example, both その他の性能 outdoor codes give その他室外機.
            switch (eqCategoryCode)
            {
                case EqDataConstants.EqCategoryCodes.空調系:
                    return "空調機";
                case EqDataConstants.EqCategoryCodes.空調系_ビルマル:
                    return "室外機";
                case EqDataConstants.EqCategoryCodes.空調系_ビルマル_その他のシステム形:
                    return "EHP室外機";
                case EqDataConstants.EqCategoryCodes.空調系_ビルマル_ビルマルEGHP:
                    return "GHP室外機";
                case EqDataConstants.EqCategoryCodes.空調系_ビルマル_その他の性能:
                    return "その他室外機";
                case EqDataConstants.EqCategoryCodes.空調系_ビルマル_パッケージ形:
                    return "パッケージエアコン室外機";
                case EqDataConstants.EqCategoryCodes.空調系_ビルマル_パッケージ形_その他の性能:
                    return "その他室外機";
                case EqDataConstants.EqCategoryCodes.空調系_室内:
                    return "室内機";
                case EqDataConstants.EqCategoryCodes.空調系_室内_天カセ_ビルマルのみ:
                    return "1方向カセット形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_天カセ2_ビルマルのみ:
                    return "2方向カセット形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_天カセ4:
                    return "4方向カセット形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_天ビル:
                    return "天井ビルトイン形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_壁ビル:
                    return "壁ビルトイン形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_壁掛:
                    return "壁掛形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_天井埋込:
                    return "天井埋込形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_天吊:
                    return "天吊形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_天吊_厨房用:
                    return "天吊形(厨房用)";
                case EqDataConstants.EqCategoryCodes.空調系_室内_天吊ダクト:
                    return "天吊ダクト形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_床置直吹:
                    return "床置直吹形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_床置直吹_横型露出:
                    return "床置直吹形(横型露出)";
                case EqDataConstants.EqCategoryCodes.空調系_室内_床置直吹_横型隠蔽:
                    return "床置直吹形(横型隠蔽)";
                case EqDataConstants.EqCategoryCodes.空調系_室内_床置直吹_アンダーフロア:
                    return "床置直吹形(アンダーフロア)";
                case EqDataConstants.EqCategoryCodes.空調系_室内_床置直吹_縦型露出:
                    return "床置直吹形(縦型露出)";
                case EqDataConstants.EqCategoryCodes.空調系_室内_床置直吹_縦型隠蔽:
                    return "床置直吹形(縦型隠蔽)";
                case EqDataConstants.EqCategoryCodes.空調系_室内_床置ダクト:
                    return "床置ダクト形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_ウォールスルー形:
                    return "ウォールスルー形";
                case EqDataConstants.EqCategoryCodes.空調系_室内_その他の性能:
                    return "その他室内機";
                // Ventilation fan labels carry the air direction in parentheses, so a supply
                // ceiling fan and an exhaust ceiling fan read 天井扇(給気) and 天井扇(排気).
                case EqDataConstants.EqCategoryCodes.換気系_給気:
                    return "ファン(給気)";
                case EqDataConstants.EqCategoryCodes.換気系_給気_天井扇:
                    return "天井扇(給気)";
                case EqDataConstants.EqCategoryCodes.換気系_給気_有圧換気扇:
                    return "有圧換気扇(給気)";
                case EqDataConstants.EqCategoryCodes.換気系_給気_その他の性能:
                    return "その他送風機(給気)";
                case EqDataConstants.EqCategoryCodes.換気系_排気:
                    return "ファン(排気)";
                case EqDataConstants.EqCategoryCodes.換気系_排気_天井扇:
                    return "天井扇(排気)";
                case EqDataConstants.EqCategoryCodes.換気系_排気_有圧換気扇:
                    return "有圧換気扇(排気)";
                case EqDataConstants.EqCategoryCodes.換気系_排気_その他の性能:
                    return "その他送風機(排気)";
                case EqDataConstants.EqCategoryCodes.換気系_給排同時:
                    return "ファン(給排同時)";
                case EqDataConstants.EqCategoryCodes.換気系_給排同時_天井扇:
                    return "天井扇(給排同時)";
                case EqDataConstants.EqCategoryCodes.換気系_給排同時_有圧換気扇:
                    return "有圧換気扇(給排同時)";
                case EqDataConstants.EqCategoryCodes.換気系_給排同時_その他の性能:
                    return "その他送風機(給排同時)";
                case EqDataConstants.EqCategoryCodes.換気系_全熱交換器:
                    return "全熱交換器";
                case EqDataConstants.EqCategoryCodes.換気系_顕熱交換器:
                    return "顕熱交換器";
                // The plain outdoor-air-processor code gets a label that spells out RA present,
                // total heat exchange present and no humidification.
                case EqDataConstants.EqCategoryCodes.換気系_外気処理機:
                    return "外気処理機(RAあり、全熱交換あり、加湿なし)";
                case EqDataConstants.EqCategoryCodes.換気系_外気処理機_RAあり_全熱交換あり_加湿あり:
                    return "外気処理機(RAあり、全熱交換あり、加湿あり)";
                case EqDataConstants.EqCategoryCodes.換気系_外気処理機_RAあり_全熱交換なし_加湿なし:
                    return "外気処理機(RAあり、全熱交換なし、加湿なし)";
                case EqDataConstants.EqCategoryCodes.換気系_外気処理機_RAあり_全熱交換なし_加湿あり:
                    return "外気処理機(RAあり、全熱交換なし、加湿あり)";
                case EqDataConstants.EqCategoryCodes.換気系_外気処理機_RAなし_加湿なし:
                    return "外気処理機(RAなし、加湿なし)";
                case EqDataConstants.EqCategoryCodes.換気系_外気処理機_RAなし_加湿あり:
                    return "外気処理機(RAなし、加湿あり)";
                case EqDataConstants.EqCategoryCodes.換気系_その他の性能:
                    return "その他送風機";
                // Codes not listed above give an empty label rather than throwing, so the category
                // cell is blank for them.
                default:
                    return "";
            }
        }


        /// <summary>
        /// 周波数数の計算
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="groupKey">使用アプライアンスグループキー</param>
        /// <param name="record"></param>
        private static void CalcPowerSupplyFrequency(ApplianceMakerEntity entity, string groupKey, MasterDataRecord record)
        {
            // Counts start at zero and are passed by ref to CalcCount, then copied onto the
            // record.
            decimal count50Hz = 0;
            decimal count60Hz = 0;

            // 選定に使用する性能リスト作成
            List<string> specKeyList = new List<string>();
            // Collects the spec keys linked to this group key. Duplicate links are kept, so a key
            // listed twice is counted twice.
            specKeyList = entity.ApplianceSpecGroups.Where(specGroup => specGroup.GroupKey == groupKey).Select(specGroup => specGroup.SpecKey).ToList();

            // 50Hz,60Hzデータを計算する
            CalcCount(entity.ApplianceSpecs, specKeyList, ref count50Hz, ref count60Hz);

            // 個数反映
            record.Count50Hz = count50Hz;
            // The counts are written to the record here, overwriting any earlier values on it.
            record.Count60Hz = count60Hz;
        }

        /// <summary>
        /// 50Hz,60Hzの個数取得
        /// </summary>
        /// <param name="appSpecs"></param>
        /// <param name="specKeyList"></param>
        /// <param name="item"></param>
        private static void CalcCount(IEnumerable<ApplianceSpec> applianceSpecs, List<string> specKeyList, ref decimal count50Hz, ref decimal count60Hz)
        {
            // 50Hz,60Hzデータを計算する
            for (int i = 0; i < specKeyList.Count(); i++)
            {
                // Every spec with a matching key is counted. A key listed twice is counted twice.
                var specs = applianceSpecs.Where(spec => spec.Key == specKeyList[i]);
                // The spec list is filtered again for every key, so the work grows with keys times
                // specs.
                foreach (var item in specs)
                {
                    // For example, specs rated 50Hz, 60Hz and 50/60Hz give count50Hz 2 and
                    // count60Hz 2, because a dual-frequency spec adds to both counters.
                    switch (item.PowerSupplyFrequency)
                    {
                        case EqDataConstants.AppliancePowerSupplyFrequencys.P50Hz:
                            count50Hz++;
                            break;

                        case EqDataConstants.AppliancePowerSupplyFrequencys.P60Hz:
                            count60Hz++;
                            break;

                        // Any other frequency value matches no case and adds nothing to either
                        // counter.
                        case EqDataConstants.AppliancePowerSupplyFrequencys.P50_60Hz:
                            count50Hz++;
                            count60Hz++;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 集計用データからなる場合は設定を行わない
        /// </summary>
        /// <param name="summaryDataRecord"></param>
        private static void SetSummayDataRecord(bool acApplianceExists, AppCountSummaryDataRecord summaryDataRecord)
        {
            // The null check lets callers flush without checking first. This covers the first new
            // catalog, and a maker whose groups were all skipped, where nothing is added.
            if (summaryDataRecord == null) return;

            // There is one summary info per kind. A search on the bool keeps it at one
            // air-conditioning info and one ventilation info.
            var summaryDataInfo = SummaryDataInfoList.Find(data => data.AcApplianceExists == acApplianceExists);
            // The info for this kind is created on first use. Its SheetTitle depends on the kind,
            // and its RecordList starts empty.
            if (summaryDataInfo == null)
            {
                summaryDataInfo = new AppCountSummaryDataInfo()
                {
                    SheetTitle = acApplianceExists ? "空調機器搭載数" : "換気機器搭載数",
                    AcApplianceExists = acApplianceExists,
                    RecordList = new List<AppCountSummaryDataRecord>()
                };
                SummaryDataInfoList.Add(summaryDataInfo);
            }

            // A blank row goes before a record that has a type name, unless the list is still
            // empty. For example, blocks X(d1), date-only X(d2), Y and 合計 give rows X, (unnamed),
            // blank, Y, blank, 合計.
            if (summaryDataInfo.RecordList.Count > 0 && !string.IsNullOrWhiteSpace(summaryDataRecord.EqTypeName))
            {
                summaryDataInfo.RecordList.Add(new AppCountSummaryDataRecord());
            }

            // The record object itself is stored, so later changes to its counts after this call
            // would still show in the summary.
            summaryDataInfo.RecordList.Add(summaryDataRecord);
        }

        /// <summary>
        /// マスターデータをJsonシリアライズして出力するコマンド
        /// </summary>
        public static void ExportMasterJsonExecute()
        {
            // The JSON export writes its files directly and does not pass paths to ShowFiles.
            List<string> exportFileList = new List<string>();

            //アプライアンスデータのデータコンテナを作る
            var items = new Belnedex.CommonEntity.EntityContainer<Belnedex.DoRecord.DoRecordKeyList<ApplianceSpecItemKeys, ApplianceSpecItem>, ApplianceSpecItem>();
            // The items are copied into a fresh container so they can be serialized in the
            // container's format.
            items.Items.AddRange(Belnedex.EqDataModel.ApplianceSpecItemCollection.Current);

            // Files go to Environment.CurrentDirectory without a save dialog, and
            // File.WriteAllText replaces any existing file of the same name.
            string applianceFilePath = Path.Combine(Environment.CurrentDirectory, "ApplianceSpecItemCollection.json");
            // The container holding the copied ApplianceSpecItemCollection items is what gets
            // serialized, with null as the second SerializeJson argument.
            File.WriteAllText(applianceFilePath, EntityBase.SerializeJson(items, null));

            //室外・室内条件データ
            string outdoorPath = Path.Combine(Environment.CurrentDirectory, "OutdoorConditionMasterContainer.json");
            // These condition containers come from Project.Current, which is why this command's
            // can-execute requires an open project.
            File.WriteAllText(outdoorPath, EntityBase.SerializeJson(Project.Current.BuildingInfo.OutdoorConditionMasterContainer, null));
            string indoorPath = Path.Combine(Environment.CurrentDirectory, "IndoorConditionMasterContainer.json");
            // Written the same way as the outdoor file, to a fixed name in the same directory.
            File.WriteAllText(indoorPath, EntityBase.SerializeJson(Project.Current.BuildingInfo.IndoorConditionMasterContainer, null));
        }

        /// <summary>
        /// The test reads Project.Current's rooms and undo server, so it needs an open project.
        /// </summary>
        private static bool CanDoRecordTestDataExecute()
        {
            return Project.IsCurrent;
        }

        /// <summary>
        /// Appends the last room twice inside one record to exercise undo recording. With no rooms
        /// the index is -1, so the exception is caught and the record is cancelled with restore.
        /// </summary>
        private static void DoRecordTestDataExecute()
        {
            var project = Project.Current;
            // The record is begun before any change, so the two appends below form one undo step.
            var recorder = project.DoRecordServer.BeginRecord("DoRecordTestDataExecute");

            try
            {
                // The last room instance itself is appended, not a copy. After both lines succeed,
                // that room object appears three times at the end of Items.
                project.RoomContainer.Items.Add(project.RoomContainer.Items[project.RoomContainer.Items.Count - 1]);
                project.RoomContainer.Items.Add(project.RoomContainer.Items[project.RoomContainer.Items.Count - 1]);

                // EndRecord is reached only if both appends succeed; the catch handles any failure
                // instead.
                project.DoRecordServer.EndRecord(recorder);
            }
            catch (Exception ex)
            {
                // Passing true makes the cancel restore, so the first append is undone if the
                // second one fails.
                project.DoRecordServer.CancelRecord(recorder, true);
                // The error is shown in a message box instead of being rethrown, so the command
                // always returns normally.
                MessageBox.Show(ex.Message, "DoRecordTestData", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 検索結果の表示コマンド実装。
        /// </summary>
        private static void MasterSeachProgramExecute()
        {
            // The report has three sections: zones, AC rooms and zone appliances. Section headers
            // start with ■ and rows use tab-separated columns.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("■ゾーン");
            // One line per AC zone, listing the floor names of the AC rooms linked to it by
            // ZoneUid.
            foreach (var acZone in Project.Current.AcContainer.Zones)
            {
                // A zone with no rooms shows an empty pair of brackets.
                var targetFloorNames = from x in Project.Current.AcContainer.Rooms
                                       where x.ZoneUid == acZone.Uid
                                       select x.Room.Floor.Name;

                // For example, a zone with rooms on floors 1F and 2F prints Uid, system name and
                // zone name, then （1F、2F）. Two rooms on one floor repeat that floor name.
                sb.AppendLine($"{acZone.Uid}\t{acZone.System.Name}\t{acZone.Name}\t（{string.Join("、", targetFloorNames)}）");
            }

            sb.AppendLine("■空調室");
            foreach (var acRoom in Project.Current.AcContainer.Rooms)
            {
                // Each AC room line shows its Uid, its zone Uid, and the floor and name of the
                // project room it refers to.
                sb.AppendLine($"{acRoom.Uid}\t{acRoom.ZoneUid}\t{acRoom.Room.Floor.Name}\t{acRoom.Room.Name}");
            }

            sb.AppendLine($"■ゾーン機器");
            foreach (var zoneApp in Project.Current.ApplianceContainer.ZoneApps)
            {
                // A zone appliance gives one line per info, so a zone appliance with no infos
                // prints nothing.
                foreach (var zoneAppInfo in zoneApp.Infos)
                {
                    // The appliance number is read through each info's ApplianceInfo.
                    sb.AppendLine($"{zoneApp.System.Name}\t{zoneApp.Uid}\t{zoneAppInfo.ApplianceInfo.Number}");
                }
            }

            // Shown in the same modal viewer as the undo-record view, owned by the main window.
            TextViewerView view = new TextViewerView();
            view.Title = "検索結果";
            view.VewText.Text = sb.ToString();
            view.Owner = MainView.Current;
            view.ShowDialog();
        }

        /// <summary>
        /// The builder reads the project's rooms and containers, so it needs an open project.
        /// </summary>
        private static bool CreateVTestDataCanExecute()
        {
            return Project.IsCurrent;
        }

        /// <summary>
        /// Fixed maker Uid that both test-data builders look up in the master data. If no maker has
        /// this Uid, TryItem returns null and nothing is built, so updated stays false and the
        /// record is cancelled.
        /// </summary>
        private static Guid DaikinGuid = new Guid("791D4D53-7162-4C5A-BEA1-2CF238C5A74D");
        private static Guid HitachiGuid = new Guid("C8C68DCB-608E-4A96-9703-9E5C72DDA25E");
        private static Guid JapanCarrierGuid = new Guid("61B17CA1-6020-4C0B-ACB4-4184152F6E80");
        private static Guid MHIGuid = new Guid("4F4AFF3B-FF67-46D9-9E72-9A1026A0A979");
        private static Guid MitsubishiGuid = new Guid("6404FBCD-4BFA-440E-91D3-35E03C6CEFFC");
        private static Guid PanasonicGuid = new Guid("5A796666-8B99-4E09-8891-9BABACADDFEB");
        private static Guid StandartR03Guid = new Guid("4D2AAC94-0431-41AB-87C3-2440F42D67F8");
        private static Guid StandartR06Guid = new Guid("B43E141B-000C-46D2-BAB0-A1E36F6B5CE5");
        /// <summary>
        /// Builds test ventilation data on the rooms of the current project, after first deleting
        /// any existing ventilation data. Each ventilation group in the target catalog that has a
        /// spec for the building's power supply frequency gets one system, taken in room order.
        /// Nothing runs when the project has no rooms.
        /// </summary>
        private static void CreateVTestDataExecute()
        {
            var project = Project.Current;
            // Set once a system has been built. The finally block uses it to choose between
            // EndRecord and CancelRecord.
            var updated = false;


            // Rooms are indexed directly below, so without at least one room the method does
            // nothing and begins no record.
            if (project.RoomContainer.Items.Any())
            {
                //使うメーカー
                var makerUid = Guid.Empty;

                //使うデータ
                var targetCatalogUids = new List<Guid>();

                // The maker and catalog Uids are fixed, so the output depends on the master data
                // holding this catalog under this maker.
                makerUid = DaikinGuid;
                //ダイキン加湿あり : 左記のcatalogに換気系-全熱交換器のみ
                targetCatalogUids.Add(new Guid("A1F38F91-5EFF-4C0D-9FDE-8D0EDCD6D0FB"));


                // Used as the undo record caption and as the message-box title.
                var targetCaption = "換気機器のデータ作成";

                // The record is begun before DeleteVData, so the deletion and the new data form
                // one undo step.
                var recorder = project.DoRecordServer.BeginRecord(targetCaption);

                //マウスカーソルを待機中にする
                var currentCursor = Mouse.OverrideCursor;
                // The previous cursor is kept in currentCursor and restored in finally.
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    //最初にデータを削除する
                    DeleteVData(project);

                    // sortieNumber is not changed below, so every ApplianceInfo built here gets
                    // Count 1.
                    var sortieNumber = 1;
                    // Advances by one per built system. Rooms are used in list order, one per
                    // system.
                    var roomIndex = 0;

                    //メーカー
                    var maker = MasterData.Current.EqData.MakerContainer.Items.TryItem(makerUid);
                    // A missing maker skips the whole build while still going through finally.
                    if (maker != null)
                    {
                        foreach (var catalogUid in targetCatalogUids)
                        {
                            //カタログ
                            var catalog = maker.Catalogs.TryItem(catalogUid);
                            if (catalog != null)
                            {
                                var entity = catalog.Entity;

                                // Only groups belonging to the target catalog are considered, in
                                // entity order.
                                foreach (var applianceGroup in entity.ApplianceGroups.Where(item => item.CatalogUid == catalogUid))
                                {
                                    //カテゴリーチェック
                                    if (EqDataModel.ApplianceGroup.IsVAppliance(applianceGroup.EqCategoryCode))
                                    {
                                        //types取得
                                        var vType = ModelConstants.VentilationTypes.自然換気;
                                        // The branches cover every case, so vType always ends as
                                        // 二種 for supply, 三種 for exhaust or 一種 otherwise. The
                                        // initial 自然換気 value is never kept.
                                        if (EqDataModel.ApplianceGroup.IsVSupplyType(applianceGroup.EqCategoryCode))
                                        {
                                            vType = ModelConstants.VentilationTypes.二種;
                                        }
                                        else if (EqDataModel.ApplianceGroup.IsVExhaustType(applianceGroup.EqCategoryCode))
                                        {
                                            vType = ModelConstants.VentilationTypes.三種;
                                        }
                                        else
                                        {
                                            vType = ModelConstants.VentilationTypes.一種;
                                        }

                                        //AppType
                                        var vAppType = VSystem.VAppTypes.None;
                                        // vAppType stays None when none of the predicates match
                                        // the category code.
                                        if (EqDataModel.ApplianceGroup.IsSupplyFan(applianceGroup.EqCategoryCode))
                                        {
                                            vAppType = VSystem.VAppTypes.給気ファン;
                                        }
                                        else if (EqDataModel.ApplianceGroup.IsExhaustFan(applianceGroup.EqCategoryCode))
                                        {
                                            vAppType = VSystem.VAppTypes.排気ファン;
                                        }
                                        else if (EqDataModel.ApplianceGroup.IsSupplyAndExhaustFan(applianceGroup.EqCategoryCode))
                                        {
                                            vAppType = VSystem.VAppTypes.給排同時ファン;
                                        }
                                        else if (EqDataModel.ApplianceGroup.IsOutdoorAirTreatmentWithOtherAir(applianceGroup.EqCategoryCode))
                                        {
                                            vAppType = VSystem.VAppTypes.外気処理機;
                                        }
                                        else if (EqDataModel.ApplianceGroup.IsOutdoorAirTreatmentWithReturnAir(applianceGroup.EqCategoryCode))
                                        {
                                            vAppType = VSystem.VAppTypes.外気処理機RA;
                                        }
                                        else if (EqDataModel.ApplianceGroup.IsTotalHeatExchanger(applianceGroup.EqCategoryCode))
                                        {
                                            vAppType = VSystem.VAppTypes.全熱交換器;
                                        }
                                        else if (EqDataModel.ApplianceGroup.IsSensibleHeatExchanger(applianceGroup.EqCategoryCode))
                                        {
                                            vAppType = VSystem.VAppTypes.顕熱交換器;
                                        }

                                        //Spec
                                        var specGroups = entity.ApplianceSpecGroups.Where(item => item.GroupKey == applianceGroup.Key);
                                        if (specGroups != null)
                                        {
                                            // Spec keys are joined to ApplianceSpecs, and the
                                            // first spec whose power supply fits the building's
                                            // frequency is taken. A group with no such spec is
                                            // skipped without using up a room.
                                            var spec = specGroups
                                                .Where(item => item.GroupKey == applianceGroup.Key)
                                                .Join(entity.ApplianceSpecs, applianceSpecGroup => applianceSpecGroup.SpecKey, applianceSpec => applianceSpec.Key, (applianceSpecGroup, applianceSpec) => applianceSpec)
                                                .FirstOrDefault(item => ApplianceContainer.ContainsPowerSupply(item, project.BuildingInfo.PowerSupplyFrequency));

                                            // Only groups with a usable spec build data, so
                                            // roomIndex counts systems built, not groups visited.
                                            if (spec != null)
                                            {
                                                //Room
                                                var room = project.RoomContainer.Items[roomIndex];
                                                // The ventilation type is set on the project room
                                                // itself, and the undo record covers this change
                                                // along with the new data.
                                                room.Ventilation.VentilationType = vType;

                                                //System
                                                var system = new VSystem()
                                                {
                                                    TargetRoomUid = room.Uid,
                                                    AppType = vAppType,
                                                    AppNumber = VSystem.GetNewAppNumber(project, vAppType, room.Floor.Name, null)
                                                };
                                                // AppNumber is worked out by GetNewAppNumber in the
                                                // initializer, before this Add, from the project,
                                                // the app type and the room's floor name.
                                                project.VContainer.Systems.Add(system);

                                                //DesignRoom
                                                var designRoom = new VDesignRoom(room.Uid, 0)
                                                {
                                                    VSystemUid = system.Uid,
                                                };
                                                // One design room per system, built for the room's
                                                // Uid with 0 as the second constructor argument and
                                                // linked back by VSystemUid.
                                                project.VContainer.DesignRooms.Add(designRoom);

                                                //SelectionInfo
                                                var selectionInfo = ApplianceSelectionInfo.CreateItem(catalog, applianceGroup.Key);
                                                // AddSelectionInfo returns the instance that the
                                                // container holds. That instance, not the one passed
                                                // in, must be used for its Uid.
                                                selectionInfo = project.ApplianceContainer.AddSelectionInfo(selectionInfo);

                                                //Appliance
                                                var deepSpec = spec.DeepClone();
                                                // The spec is deep-cloned before UpdateSpec adjusts
                                                // it for the app type, so the changes go to the
                                                // copy, not to the spec object in the master entity.
                                                VSelectionV2GridViewModel.UpdateSpec(vAppType, deepSpec);

                                                var appliance = new ApplianceInfo()
                                                {
                                                    VSystemUid = system.Uid,
                                                    Count = sortieNumber,
                                                    Spec = deepSpec,
                                                    SelectionInfoUid = selectionInfo.Uid
                                                };
                                                // The appliance info is linked to the system by
                                                // VSystemUid, which is also the key DeleteVData uses
                                                // to find and remove it.
                                                project.ApplianceContainer.AddApplianceInfos(new[] { appliance });

                                                // Set after a complete system, design room,
                                                // selection info and appliance have been added.
                                                updated = true;
                                                roomIndex++;
                                                // Stops as soon as the room count is reached.
                                                // roomIndex grows by one per system and starts at 0,
                                                // so this check keeps Items[roomIndex] in range.
                                                if (project.RoomContainer.Items.Count == roomIndex)
                                                {
                                                    // Every room now has a system, so this stops. The
                                                    // return still passes through finally, so the record
                                                    // is ended, the cursor is restored and the view is
                                                    // rebound.
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This cancels with restore, so the deletions done by DeleteVData are undone
                    // along with any partial additions.
                    project.DoRecordServer.CancelRecord(recorder, true);
                    // The message box appears after the cancel, and finally still runs afterwards.
                    MessageBox.Show(ex.Message, targetCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // The record is only ended when at least one system was built. Otherwise it is
                    // cancelled, so an empty run leaves no undo entry. If the catch has already
                    // cancelled it and updated is false, it is cancelled a second time here.
                    if (updated)
                    {
                        // Update runs before EndRecord, so values it recomputes from the new
                        // systems fall inside the same undo record.
                        project.Update();
                        project.DoRecordServer.EndRecord(recorder);
                    }
                    else
                    {
                        project.DoRecordServer.CancelRecord(recorder, true);
                    }

                    // The saved cursor is restored whether the build succeeded, failed or returned
                    // early.
                    Mouse.OverrideCursor = currentCursor;

                    // The main view is rebound in every path through finally, including a
                    // cancelled build.
                    WorkViewLogic.ResetMainViewBind(true);
                }
            }
        }

        /// <summary>
        /// Same gate as the ventilation builder, since this method also reads the rooms of
        /// Project.Current.
        /// </summary>
        private static bool CreateAcTestDataCanExecute()
        {
            return Project.IsCurrent;
        }


        /// <summary>
        /// Builds test air-conditioning data on the rooms of the current project, after first
        /// deleting any existing air-conditioning data. Each outdoor group in the target catalog
        /// gets one system per indoor combination, and each system is tied to one room, taken in
        /// room order. Nothing runs when the project has no rooms.
        /// </summary>
        private static void CreateAcTestDataExecute()
        {
            // As in the ventilation builder, updated decides in finally whether the record is
            // ended or cancelled.
            var project = Project.Current;
            var updated = false;


            // Without at least one room no record is begun, and the method returns without
            // touching the view.
            if (project.RoomContainer.Items.Any())
            {
                //使うデータ
                var makerUid = Guid.Empty;

                //使うメーカー
                makerUid = DaikinGuid;
                // Only one catalog is targeted, and it is searched under the maker Uid set just
                // above.
                var targetCatalogUids = new List<Guid>();
                //ビルマル
                targetCatalogUids.Add(new Guid("E57BD640-987A-4292-8320-F870C8822F17"));

                // Caption used both for the undo record and for the error message-box title.
                var targetCaption = "空調機器のデータ作成";

                // Begun before DeleteAcData, so removing the old air-conditioning data and
                // building the new data undo together.
                var recorder = project.DoRecordServer.BeginRecord(targetCaption);

                //マウスカーソルを待機中にする
                var currentCursor = Mouse.OverrideCursor;
                // Restored in finally from currentCursor.
                Mouse.OverrideCursor = Cursors.Wait;

                // Any exception in the deletion or the build goes to the catch, which cancels the
                // record with restore.
                try
                {
                    //最初にデータを削除する
                    DeleteAcData(project);

                    // One project room is used per indoor combination, in room-list order.
                    var roomIndex = 0;
                    // A null maker skips the build. updated stays false and finally cancels the
                    // record.
                    var maker = MasterData.Current.EqData.MakerContainer.Items.TryItem(makerUid);
                    if (maker != null)
                    {
                        foreach (var catalogUid in targetCatalogUids)
                        {
                            // A catalog Uid the maker does not have is skipped.
                            var catalog = maker.Catalogs.TryItem(catalogUid);
                            if (catalog != null)
                            {
                                var entity = catalog.Entity;
                                // Only groups whose CatalogUid is the target catalog are visited.
                                foreach (var applianceGroup in entity.ApplianceGroups.Where(item => item.CatalogUid == catalogUid))
                                {
                                    //カテゴリーチェック
                                    if (EqDataModel.ApplianceGroup.IsAcOutdoorAppliance(applianceGroup.EqCategoryCode))
                                    {
                                        //室外機を選択
                                        var info = ApplianceSelectionInfo.CreateItem(catalog, applianceGroup.Key);
                                        // The returned instance is used because it is the one the
                                        // container keeps.
                                        info = project.ApplianceContainer.AddSelectionInfo(info);

                                        // One system is built per combination whose
                                        // OutdoorGroupKey matches this group. An outdoor group
                                        // without combinations still adds its selection info but
                                        // builds no system.
                                        foreach (var combination in entity.AcGroupCombinations.Where(item => item.OutdoorGroupKey == applianceGroup.Key))
                                        {
                                            // roomIndex only grows by one per system and stops at
                                            // the room count, so this index stays in range.
                                            var room = project.RoomContainer.Items[roomIndex];

                                            //System
                                            var system = new AcSystem(false)
                                            {
                                                Number = AcSystem.GetMissingNumber(project, info.Group.EqCategoryCode),
                                            };
                                            // The default pipe length is looked up from the
                                            // outdoor group's category code through the selection
                                            // info.
                                            system.Correction.OutdoorPipeLength = AcSystemCorrection.GetDefaultPipeLength(info.Group.EqCategoryCode);
                                            system.OutdoorSelectionInfo = info;
                                            system.IsApplianceSelection = true;

                                            // The system number was taken from GetMissingNumber
                                            // before this Add, so consecutive systems of one
                                            // category get numbers based on the systems already
                                            // present.
                                            project.AcContainer.Systems.Add(system);

                                            // Each new system becomes active in turn, so the last
                                            // one built stays active.
                                            project.AcContainer.ActiveSystem = system;

                                            //zone
                                            var zone = new AcZone()
                                            {
                                                SystemUid = system.Uid
                                            };
                                            // A single zone per system, linked by SystemUid.
                                            project.AcContainer.Zones.Add(zone);

                                            //zoneappliance
                                            var zoneAppliance = new ZoneAppliance()
                                            {
                                                Uid = zone.Uid,
                                                SystemUid = system.Uid,
                                            };
                                            // The zone appliance takes the zone's Uid as its own,
                                            // so zone and zone appliance share one key.
                                            project.ApplianceContainer.ZoneApps.Add(zoneAppliance);

                                            //SelectionInfo
                                            var indoorSelectionInfo = ApplianceSelectionInfo.CreateItem(catalog, combination.IndoorGroupKey);
                                            // The returned instance is used because it is the one
                                            // the container keeps.
                                            indoorSelectionInfo = project.ApplianceContainer.AddSelectionInfo(indoorSelectionInfo);

                                            //ApplianceInfo
                                            var zoneApplianceInfo = new ZoneApplianceInfo()
                                            {
                                                SelectionInfo = indoorSelectionInfo
                                            };
                                            // One indoor selection info per combination, so each
                                            // zone appliance here has exactly one info.
                                            zoneAppliance.Infos.Add(zoneApplianceInfo);

                                            //runningzone
                                            var runningZone = new AcRoom()
                                            {
                                                Uid = room.Uid,
                                                ZoneUid = zone.Uid
                                            };
                                            // The AC room takes the project room's Uid and points
                                            // to the zone by ZoneUid. The search view later
                                            // resolves floor and room through it.
                                            project.AcContainer.Rooms.Add(runningZone);

                                            // Set only after the system, zone, zone appliance,
                                            // selection infos and AC room have all been added.
                                            updated = true;
                                            roomIndex++;
                                            // Returning here ends the loops. finally still updates
                                            // the project, ends the record, restores the cursor
                                            // and rebinds the view.
                                            if (project.RoomContainer.Items.Count == roomIndex)
                                            {
                                                // Every room now has a system, so this stops. The
                                                // return still passes through finally, so the record
                                                // is ended and the view is rebound.
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This cancels with restore, so the deletions done by DeleteAcData are undone
                    // along with any partial additions.
                    project.DoRecordServer.CancelRecord(recorder, true);
                    // The error is shown after the record is cancelled, and finally runs next.
                    MessageBox.Show(ex.Message, targetCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // The record is only ended when at least one system was built. Otherwise it is
                    // cancelled, so an empty run leaves no undo entry.
                    if (updated)
                    {
                        // Update is called before EndRecord, so its follow-on changes belong to
                        // this record.
                        project.Update();
                        project.DoRecordServer.EndRecord(recorder);
                    }
                    else
                    {
                        // Reached when no system was built, for example when the maker or catalog
                        // is missing from the master data.
                        project.DoRecordServer.CancelRecord(recorder, true);
                    }

                    // The saved cursor is restored on every path, including the early return.
                    Mouse.OverrideCursor = currentCursor;

                    // Rebinding runs after the record is closed, so the view reflects the final
                    // state.
                    WorkViewLogic.ResetMainViewBind(true);
                }
            }
        }

        /// <summary>
        /// Deletion reads Project.Current, so it needs an open project.
        /// </summary>
        private static bool DeleteApplianceDataCanExecute()
        {
            return Project.IsCurrent;
        }

        private static void DeleteApplianceDataExecute()
        {
            Project project = Project.Current;
            // Becomes true only when both deletions return without throwing.
            bool updated = false;
            string targetCaption = "機器関連データの削除";
            // A single record wraps both deletions, so one undo brings back both ventilation and
            // air-conditioning data.
            DoRecorder recorder = project.DoRecordServer.BeginRecord(targetCaption);
            Cursor currentCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // Ventilation data is deleted before air-conditioning data. Both deletions sit
                // inside one record, so a failure cancels and restores both.
                DeleteVData(project);
                DeleteAcData(project);
                // Reached only after both deletions have finished.
                updated = true;
            }
            catch (Exception ex)
            {
                // The catch cancels with restore. Because updated is still false, finally then
                // cancels the same recorder again.
                project.DoRecordServer.CancelRecord(recorder, true);
                MessageBox.Show(ex.Message, targetCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (updated)
                {
                    // Update runs inside the record before EndRecord, as in the builders.
                    project.Update();
                    project.DoRecordServer.EndRecord(recorder);
                }
                else
                {
                    // Reached only after the catch has already run.
                    project.DoRecordServer.CancelRecord(recorder, true);
                }

                Mouse.OverrideCursor = currentCursor;
                // The view is rebound whether or not the deletion succeeded.
                WorkViewLogic.ResetMainViewBind(true);
            }
        }

        /// <summary>
        /// This removes ventilation appliance infos first, then design rooms, then systems. The
        /// lists are copied with ToList so the collections can be changed while looping over them.
        /// </summary>
        private static void DeleteVData(Project project)
        {
            //AppliancecontainerのapplianceinfosのVSystemUidがnullでないapplianceinfoを削除する
            foreach (var applianceInfo in project.ApplianceContainer.AppInfos.Where(item => item.VSystemUid != null).ToList())
            {
                // Only infos with a VSystemUid are removed, so air-conditioning appliance infos
                // stay for DeleteAcData to handle.
                project.ApplianceContainer.AppInfos.Remove(applianceInfo);
            }

            //VContainerのDesignRoomsを削除
            foreach (var designRoom in project.VContainer.DesignRooms.ToList())
            {
                // All design rooms are removed, not only those linked to a system.
                project.VContainer.DesignRooms.Remove(designRoom);
            }

            //VContainerのSystemsからVSystemを削除
            foreach (var system in project.VContainer.Systems.ToList())
            {
                // Systems are removed through VContainer.RemoveVSystem with the project, after
                // their appliance infos and design rooms are already gone.
                VContainer.RemoveVSystem(project, system);
            }
        }

        /// <summary>
        /// For each air-conditioning system, this removes its zone appliance and that appliance's
        /// infos, then its zones and their rooms, then its outdoor appliance infos, and finally the
        /// system itself. The children are removed before the system they point to.
        /// </summary>
        private static void DeleteAcData(Project project)
        {
            //空調採用システムの削除
            foreach (var acSystem in project.AcContainer.Systems.ToList())
            {
                //zonappライアンスインフォを削除
                var zoneAppliance = project.ApplianceContainer.ZoneApps.FirstOrDefault(item => item.SystemUid == acSystem.Uid);

                // A system without a zone appliance skips straight to its zones.
                if (zoneAppliance != null)
                {
                    foreach (var zoneApplianceInfo in zoneAppliance.Infos.ToList())
                    {
                        // The appliance info is removed from the container by Uid before its link
                        // is dropped from the zone appliance.
                        project.ApplianceContainer.RemoveAppInfo(zoneApplianceInfo.ApplianceInfoUid);
                        // The link is dropped from the zone appliance only after the container has
                        // removed the appliance info by its Uid.
                        zoneAppliance.Infos.Remove(zoneApplianceInfo);
                    }
                    // The zone appliance is removed only after its infos have been cleared.
                    project.ApplianceContainer.ZoneApps.Remove(zoneAppliance);
                }

                //ゾーンの削除
                var acZones = project.AcContainer.Zones.Where(item => item.SystemUid == acSystem.Uid);

                // ToList snapshots the zones of this system, so removing them from Zones does not
                // disturb the loop.
                foreach (var acZone in acZones.ToList())
                {
                    //ゾーンCRoom削除
                    var zoneRooms = project.AcContainer.Rooms.Where(item => item.ZoneUid == acZone.Uid);

                    foreach (var zoneRoom in zoneRooms.ToList())
                    {
                        // AC rooms are found by ZoneUid, so rooms are removed before the zone they
                        // point to.
                        project.AcContainer.Rooms.Remove(zoneRoom);
                    }
                    // The zone is removed after its rooms, keeping no AC room that refers to a
                    // missing zone.
                    project.AcContainer.Zones.Remove(acZone);
                }

                // The system's outdoor appliance infos are removed through its
                // OutdoorApplianceInfoList before the system itself is removed.
                project.ApplianceContainer.RemoveApplianceInfos(acSystem.OutdoorApplianceInfoList);
                // Removing from the original list is fine here, because the loop runs over the
                // ToList copy.
                project.AcContainer.Systems.Remove(acSystem);
                // ActiveSystem is cleared so it never points at a removed system.
                project.AcContainer.ActiveSystem = null;
            }
        }

        /// <summary>
        /// The generator works from types and XML files rather than project data, so it is
        /// available even without an open project.
        /// </summary>
        private static bool ProjectJsonDefinitionGeneratorCanExecute()
        {
            return true;
        }

        /// <summary>
        /// SEACD Jsonモデルのジェネレーターコマンド。
        /// </summary>
        private static void ProjectJsonDefinitionGeneratorExecute()
        {
            // Names of the XML files handed to the generator as targetDllList.
            var targetDllList = new string[] { "Seacd.xml", "Belnedex.CommonEntity.xml", "Belnedex.EqDataModel.xml", "Belnedex.DoRecord.Seacd.xml", "Belnedex.DrawingObjects.xml" };

            //列挙値の個別登録リスト
            HashSet<System.Type> enumTypeSet = new HashSet<System.Type>()
            {
                typeof(EntityKeys),
                typeof(AppState),

            };
            //個別無視プロパティ
            var ignoreList = new HashSet<string>(new string[]
            {
                "Tag",
                "C_Order",
                "C_ViewOrder",
                "GlassContainer",
                "WallMaterialContainer",
                "GlassRoofContainer",
                "WallContainer",
                "WallStructureContainer"
            });

            //解説を出力する型リスト
            var explantationTypeList = new List<Type>();
            // The types listed here are passed as explantationTypeList, the list of types for
            // which explanations are output.
            explantationTypeList.Add(typeof(System.Guid));
            explantationTypeList.Add(typeof(InformationEntity));
            explantationTypeList.Add(typeof(ProjectProperties));
            explantationTypeList.Add(typeof(BuildingInfo));
            explantationTypeList.Add(typeof(FloorContainer));
            explantationTypeList.Add(typeof(RoomContainer));
            explantationTypeList.Add(typeof(VContainer));
            explantationTypeList.Add(typeof(VAirflowContainer));
            explantationTypeList.Add(typeof(AcContainer));
            explantationTypeList.Add(typeof(ApplianceContainer));
            explantationTypeList.Add(typeof(ApplianceTableCustom));
            explantationTypeList.Add(typeof(ProjectViewState));

            // Used as the book title and as the base of the suggested file name, with the space
            // replaced by an underscore.
            var targetCaption = "SeACD2 Json定義書";
            // The reference is generated from typeof(Project), with the file list, the explanation
            // types, the enum set and the ignored property names.
            var sb = ProjectReferenceGenerator.Generate(typeof(Project), targetDllList, explantationTypeList, enumTypeSet, ignoreList);
            // The book is built before the dialog opens, so cancelling the dialog throws the
            // generated content away.
            var book = ProjectReferenceGenerator.CreateBook(sb, targetCaption, "Json定義書", Root.ProgramVersion, Project.WriteVersion);
            // For example, version 3.1.25 gives SeACD2_Json定義書_3_1_25_ followed by today's date as
            // yyMMdd and .xlsx. ToString(3) keeps major, minor and build.
            var dialog = new Microsoft.Win32.SaveFileDialog()
            {
                FileName = targetCaption.Replace(" ", "_") + "_" + Root.ProgramVersion.ToString(3).Replace(".", "_") + "_" + DateTime.Today.ToString("yyMMdd") + ".xlsx"
            };
            // This dialog sets no filter and no initial directory, unlike the master-data export
            // dialog.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                try
                {
                    // The workbook is saved as OpenXml to the chosen path before the file is
                    // opened.
                    book.Save(dialog.FileName, FileFormat.OpenXml);
                    // The saved file is opened with the program associated with its extension.
                    System.Diagnostics.Process.Start(dialog.FileName);
                }
                catch (Exception ex)
                {
                    // Errors from saving or opening the file are shown in a message box and are
                    // not rethrown.
                    MessageBox.Show(ex.Message, "リファレンス生成", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        #endregion
    }
}
