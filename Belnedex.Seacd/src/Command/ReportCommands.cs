/*
 * Turns the open project into report files. Each static ICommand pairs a CanExecute test on the
 * project's contents with an Execute that builds a CommonReport of a fixed report type and paper
 * size. Execute passes it to GenerateCadReportBase or GenerateSummaryReportBase, then hands the
 * result to OutputCad, OutputExcel or OutputPdf. Those output methods ask for a target path
 * through a save dialog, write the file, and return only the paths actually written; ShowFiles
 * then offers to open them. Excel and PDF output both fill a temporary copy of an Excel template
 * through SummaryReportBase.UpdateSheet, and PDF output then reloads that copy with Aspose.Cells
 * and saves it as PDF. The last-used folder and CAD filter index are stored on Root, so each
 * dialog opens where the previous one left off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Aspose.Cells;
using Belnedex.CadDrawing;
using Belnedex.CadRuntime;
using Belnedex.DrawingObjects;
using Belnedex.EqDataModel;
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Report;
using Microsoft.Win32;
using SaveFormat = Aspose.Cells.SaveFormat;

namespace Belnedex.Seacd.Command
{
#pragma warning disable 1591					// XMLドキュメントの内容（主に公開メソッド）を、パブリック外へ徐々に広げていこう

    /// <summary>
    /// 帳票コマンドを管理します。
    /// </summary>
    /// <remarks>
    /// 各所の ICommand Excel... のプロパティからコマンドを実行します。
    /// </remarks>
    public static class ReportCommands
    {
        #region Properties

        /// <summary>
        /// 空調系統図のCADコマンドを取得します。
        /// </summary>
        public static ICommand AcDiagramCad { get; } = new DelegateCommand(AcDiagramCadCanExecute, AcDiagramCadExecute);

        /// <summary>
        /// 空調機器表のCADコマンドを取得します。
        /// </summary>
        public static ICommand AcAppTableCad { get; } = new DelegateCommand(AcAppTableCadCanExecute, AcAppTableCadExecute);

        /// <summary>
        /// エアフロー図のCADコマンドを取得します。
        /// </summary>
        public static ICommand VAirflowCad { get; } = new DelegateCommand(VAirflowCadCanExecute, VAirflowCadExecute);

        /// <summary>
        /// 換気機器表のCADコマンドを取得します。
        /// </summary>
        public static ICommand VAppTableCad { get; } = new DelegateCommand(VAppTableCadCanExecute, VAppTableCadExecute);



        /// <summary>
        /// 空調機器表のExcelコマンドを取得します。
        /// </summary>
        public static ICommand AcAppTableExcel { get; } = new DelegateCommand(AcAppTableExcelCanExecute, AcAppTableExcelExecute);

        /// <summary>
        /// 換気機器表のExcelコマンドを取得します。
        /// </summary>
        public static ICommand VAppTableExcel { get; } = new DelegateCommand(VAppTableExcelCanExecute, VAppTableExcelExecute);

        /// <summary>
        /// 室負荷集計表のExcelコマンドを取得します。
        /// </summary>
        public static ICommand LoadSummaryExcel { get; } = new DelegateCommand(LoadSummaryExcelCanExecute, LoadSummaryExcelExecute);

        /// <summary>
        /// 空調機器選定表のExcelコマンドを取得します。
        /// </summary>
        public static ICommand AcApparatusSelectionExcel { get; } = new DelegateCommand(AcApparatusSelectionExcelCanExecute, AcApparatusSelectionExcelExecute);

        /// <summary>
        /// 換気計算書のExcelコマンドを取得します。
        /// </summary>
        public static ICommand VentilationSummaryExcel { get; } = new DelegateCommand(VentilationSummaryExcelCanExecute, VentilationSummaryExcelExecute);

        /// <summary>
        /// 特殊換気のExcelコマンドを取得します。
        /// </summary>
        public static ICommand SpecialVentilationExcel { get; } = new DelegateCommand(SpecialVentilationExcelCanExecute, SpecialVentilationExcelExecute);

        /// <summary>
        /// 機器集計表のExcelコマンドを取得します。
        /// </summary>
        public static ICommand AppSummaryTableExcel { get; } = new DelegateCommand(AppSummaryTableExcelCanExecute, AppSummaryTableExcelExecute);

        /// <summary>
        /// 空調機器一覧表のExcelコマンドを取得します。
        /// </summary>
        public static ICommand AcAppListTableExcel { get; } = new DelegateCommand(AcAppListTableExcelCanExecute, AcAppListTableExcelExecute);

        /// <summary>
        /// 換気機器一覧表のExcelコマンドを取得します。
        /// </summary>
        public static ICommand VAppListTableExcel { get; } = new DelegateCommand(VAppListTableExcelCanExecute, VAppListTableExcelExecute);

        /// <summary>
        /// ガラリリストのExcelコマンドを取得します。
        /// </summary>
        public static ICommand GarariListExcel { get; } = new DelegateCommand(GarariListExcelCanExecute, GarariListExcelExecute);

        /// <summary>
        /// PQ線図のExcelコマンドを取得します。
        /// </summary>
        public static ICommand VPqCurveExcel { get; } = new DelegateCommand(VPqCurveExcelCanExecute, VPqCurveExcelExecute);



        /// <summary>
        /// 空調機器表のPDFコマンドを取得します。
        /// </summary>
        public static ICommand AcAppTablePdf { get; } = new DelegateCommand(AcAppTablePdfCanExecute, AcAppTablePdfExecute);

        /// <summary>
        /// 換気機器表のPDFコマンドを取得します。
        /// </summary>
        public static ICommand VAppTablePdf { get; } = new DelegateCommand(VAppTablePdfCanExecute, VAppTablePdfExecute);

        /// <summary>
        /// 室負荷集計表のPDFコマンドを取得します。
        /// </summary>
        public static ICommand LoadSummaryPdf { get; } = new DelegateCommand(LoadSummaryPdfCanExecute, LoadSummaryPdfExecute);

        /// <summary>
        /// 空調機器選定表のPDFコマンドを取得します。
        /// </summary>
        public static ICommand AcApparatusSelectionPdf { get; } = new DelegateCommand(AcApparatusSelectionPdfCanExecute, AcApparatusSelectionPdfExecute);

        /// <summary>
        /// 換気計算書のPDFコマンドを取得します。
        /// </summary>
        public static ICommand VentilationSummaryPdf { get; } = new DelegateCommand(VentilationSummaryPdfCanExecute, VentilationSummaryPdfExecute);

        /// <summary>
        /// 特殊換気のPDFコマンドを取得します。
        /// </summary>
        public static ICommand SpecialVentilationPdf { get; } = new DelegateCommand(SpecialVentilationPdfCanExecute, SpecialVentilationPdfExecute);

        /// <summary>
        /// 機器集計表のPDFコマンドを取得します。
        /// </summary>
        public static ICommand AppSummaryTablePdf { get; } = new DelegateCommand(AppSummaryTablePdfCanExecute, AppSummaryTablePdfExecute);

        /// <summary>
        /// 空調機器一覧表のPDFコマンドを取得します。
        /// </summary>
        public static ICommand AcAppListTablePdf { get; } = new DelegateCommand(AcAppListTablePdfCanExecute, AcAppListTablePdfExecute);

        /// <summary>
        /// 換気機器一覧表のPDFコマンドを取得します。
        /// </summary>
        public static ICommand VAppListTablePdf { get; } = new DelegateCommand(VAppListTablePdfCanExecute, VAppListTablePdfExecute);

        /// <summary>
        /// ガラリリストのPDFコマンドを取得します。
        /// </summary>
        public static ICommand GarariListPdf { get; } = new DelegateCommand(GarariListPdfCanExecute, GarariListPdfExecute);

        /// <summary>
        /// PQ線図のPDFコマンドを取得します。
        /// </summary>
        public static ICommand VPqCurvePdf { get; } = new DelegateCommand(VPqCurvePdfCanExecute, VPqCurvePdfExecute);

        #endregion

        #region Methods


        /// <summary>
        /// Name of the template subfolder next to the assembly; reportTemplateDirPath joins it onto
        /// the assembly's directory.
        /// </summary>
        private const string ReportTemplateSubDirPath = "Report";

        public const string ExcelBookExtensionName = ".xlsx";
        private const string DwgExtensionName = ".dwg";
        /// <summary>
        /// Compared with the chosen file's extension after ToLower, so it must stay lower case;
        /// every other extension, including .dwg, is written in DWG format.
        /// </summary>
        private const string DxfExtensionName = ".dxf";
        public const string PdfExtensionName = ".pdf";

        /// <summary>
        /// A1 sheet size in millimetres in portrait orientation, 594 wide by 841 high. OutputPdf
        /// swaps the two for landscape sheets and divides by 25.4 to get inches.
        /// </summary>
        public const int PaperSizeA1Height = 841;
        public const int PaperSizeA1Width = 594;

        /// <summary>
        /// The {0} slot takes the paper size enum name in GenerateSummaryReportBase. For example,
        /// PaperSizeTypes.A3 yields 機器表A3Template.xlsx, so each paper size selects its own
        /// appliance table template, while the other reports use one fixed file each.
        /// </summary>
        private static readonly string ExcelTemplateFile_機器表 = "機器表{0}Template.xlsx";
        private static readonly string ExcelTemplateFile_換気計算書 = "換気計算書Template.xlsx";
        private static readonly string ExcelTemplateFile_換気量の算定 = "特殊換気Template.xlsx";
        private static readonly string ExcelTemplateFile_室負荷集計表 = "室負荷集計表Template.xlsx";
        /// <summary>
        /// GenerateSummaryReportBase uses this template only when AcUnitSelectionCriteria is
        /// 建築設備設計基準; every other criterion gets the maker template on the next line, paired with a
        /// different report class.
        /// </summary>
        private static readonly string ExcelTemplateFile_建築設備設計基準_空調機器選定表 = "空調機器選定表Template.xlsx";
        private static readonly string ExcelTemplateFile_メーカー基準_空調機器選定表 = "空調機器選定表MakerTemplate.xlsx";
        private static readonly string ExcelTemplateFile_機器集計表 = "機器集計表Template.xlsx";
        private static readonly string ExcelTemplateFile_機器一覧表 = "機器一覧表Template.xlsx";
        private static readonly string ExcelTemplateFile_ガラリリスト = "ガラリリストTemplate.xlsx";
        private static readonly string ExcelTemplateFile_PQ線図 = "PQ線図Template.xlsx";

        /// <summary>
        /// Resource name suffix for the default column layouts of the two list tables;
        /// GenerateSummaryReportBase loads it with the key AcItems or VItems.
        /// </summary>
        private const string EmbeddedResourceNameAppList = ".Resource.Excel.AppListColumn.xlsx";
        /// <summary>
        /// Default column containers for the 空調/換気機器一覧表 list tables. They are created and loaded on
        /// first use and then reused by every later call for the life of the process. The ordinary
        /// appliance tables instead use the project's own ApplianceTableCustom containers.
        /// </summary>
        private static ApplianceTableColumnContainer? acAppTableColumnContainer;
        private static ApplianceTableColumnContainer? vAppTableColumnContainer;

        /// <summary>
        /// Absolute template folder beside the assembly, computed once when the class is
        /// initialized. It is a public mutable static, so other code can read or reassign it.
        /// </summary>
        public static string reportTemplateDirPath = Path.Combine(Path.GetDirectoryName(Root.Assembly.Location), Seacd.Command.ReportCommands.ReportTemplateSubDirPath);
        /// <summary>
        /// Edition gate for non-PDF output: true only in the Personal or Professional edition. The
        /// table CAD commands and every Excel command check it, while the two diagram CAD commands
        /// and all PDF commands do not.
        /// </summary>
        private static bool CanOutputReportNonPdfFile => Root.EditionMode == EditionManager.EditionModes.Personal || Root.EditionMode == EditionManager.EditionModes.Professional;

        #region Commands


        /// <summary>
        /// Enabled only when a project is open and has at least one air-conditioning system.
        /// AcApparatusSelectionPdfCanExecute uses the same test, and there is no edition check.
        /// </summary>
        private static bool AcDiagramCadCanExecute(object parameter)
        {
            return 
                Project.IsCurrent && 
                Project.Current.AcContainer.Systems.Any();
        }

        /// <summary>
        /// Execute checks Project.IsCurrent again because a command can be invoked without
        /// CanExecute being asked first. A boxed int parameter selects one zero-based page; any
        /// other parameter, including null, makes OutputCad write every page.
        /// </summary>
        private static void AcDiagramCadExecute(object parameter)
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // PageIndexが指定されていたら入れる
            int? pageIndex = parameter as int?;

            // 空調系統図
            CommonReport commonReport = new CommonReport(ModelConstants.ReportTypes.空調系統図, Project.Current.BuildingInfo.PaperSizeType);
            // GenerateCadReportBase maps 空調系統図 to an AcDiagramCadReport. OutputCad returns only
            // successfully saved paths, so pages whose dialogs were cancelled add nothing.
            var cadReportBase = ReportCommands.GenerateCadReportBase(commonReport);
            outputFilePaths.AddRange(ReportCommands.OutputCad(Project.Current, cadReportBase, pageIndex));

            // ShowFiles asks nothing when the list is empty, for example when every save dialog
            // was cancelled or every save failed.
            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// CAD output of the air-conditioning appliance table needs both a non-PDF edition and the
        /// same appliance content that the PDF version requires.
        /// </summary>
        private static bool AcAppTableCadCanExecute(object parameter)
        {
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.AcAppTablePdfCanExecute();
        }

        /// <summary>
        /// Same flow as AcDiagramCadExecute, but the 空調機器表 type makes GenerateCadReportBase build
        /// an AcAppTableCadReport.
        /// </summary>
        private static void AcAppTableCadExecute(object parameter)
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // PageIndexが指定されていたら入れる
            int? pageIndex = parameter as int?;

            // 空調機器表
            CommonReport commonReport = new CommonReport(ModelConstants.ReportTypes.空調機器表, Project.Current.BuildingInfo.PaperSizeType);
            // The paper size again comes from BuildingInfo; the page parameter behaves as in the
            // diagram command.
            var cadReportBase = ReportCommands.GenerateCadReportBase(commonReport);
            outputFilePaths.AddRange(ReportCommands.OutputCad(Project.Current, cadReportBase, pageIndex));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Enabled when the airflow container holds at least one sheet; like the air-conditioning
        /// diagram, it has no edition check.
        /// </summary>
        private static bool VAirflowCadCanExecute(object parameter)
        {
            return 
                Project.IsCurrent && 
                Project.Current.VAirflowContainer.Sheets.Any();
        }

        private static void VAirflowCadExecute(object parameter)
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // PageIndexが指定されていたら入れる
            int? pageIndex = parameter as int?;

            // エアフロー
            CommonReport airflowCommonReport = new CommonReport(ModelConstants.ReportTypes.エアフロー図, Project.Current.VAirflowContainer.PaperSizeType);
            // Unlike the other CAD reports, the paper size comes from VAirflowContainer rather
            // than BuildingInfo.
            var cadReportBaseAirflow = ReportCommands.GenerateCadReportBase(airflowCommonReport);
            outputFilePaths.AddRange(ReportCommands.OutputCad(Project.Current, cadReportBaseAirflow, pageIndex));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Ventilation counterpart of AcAppTableCadCanExecute: edition gate plus
        /// VAppTablePdfCanExecute.
        /// </summary>
        private static bool VAppTableCadCanExecute(object parameter)
        {
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.VAppTablePdfCanExecute();
        }

        private static void VAppTableCadExecute(object parameter)
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // PageIndexが指定されていたら入れる
            int? pageIndex = parameter as int?;

            // 換気機器表
            CommonReport commonReportV = new CommonReport(ModelConstants.ReportTypes.換気機器表, Project.Current.BuildingInfo.PaperSizeType); ;
            // GenerateCadReportBase maps 換気機器表 to a VAppTableCadReport.
            var cadReportBaseV = ReportCommands.GenerateCadReportBase(commonReportV);
            outputFilePaths.AddRange(ReportCommands.OutputCad(Project.Current, cadReportBaseV, pageIndex));

            ReportCommands.ShowFiles(outputFilePaths);
        }



        /// <summary>
        /// Each Excel CanExecute is the matching PDF CanExecute plus the edition gate, so changing
        /// a PDF condition also changes when the Excel command is enabled.
        /// </summary>
        private static bool AcAppTableExcelCanExecute()
        {
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.AcAppTablePdfCanExecute();
        }

        /// <summary>
        /// Builds the same SummaryReportBase as AcAppTablePdfExecute; only the writer differs,
        /// since OutputExcel saves the filled template as .xlsx.
        /// </summary>
        private static void AcAppTableExcelExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 空調機器表
            CommonReport commonReportAc = new CommonReport(ModelConstants.ReportTypes.空調機器表, Project.Current.BuildingInfo.PaperSizeType);
            // The BuildingInfo paper size chooses which 機器表{0} template is formatted in, and the
            // project's AcColumnContainer supplies the columns.
            var summaryReportBaseAc = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportAc);
            outputFilePaths.AddRange(ReportCommands.OutputExcel(Project.Current, summaryReportBaseAc));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Ventilation appliance table Excel command, enabled under the same rule as its PDF
        /// counterpart plus the edition gate.
        /// </summary>
        private static bool VAppTableExcelCanExecute()
        {
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.VAppTablePdfCanExecute();
        }

        private static void VAppTableExcelExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 換気機器表
            CommonReport commonReportV = new CommonReport(ModelConstants.ReportTypes.換気機器表, Project.Current.BuildingInfo.PaperSizeType);
            // Uses the same 機器表 template pattern as the air-conditioning table, with
            // VColumnContainer as the column source.
            var summaryReportBaseV = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportV);
            outputFilePaths.AddRange(ReportCommands.OutputExcel(Project.Current, summaryReportBaseV));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Requires a non-PDF edition and at least one room.
        /// </summary>
        private static bool LoadSummaryExcelCanExecute()
        {
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.LoadSummaryPdfCanExecute();
        }

        private static void LoadSummaryExcelExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 室負荷集計表
            CommonReport commonReportLoad = new CommonReport(ModelConstants.ReportTypes.室負荷集計表, ModelConstants.PaperSizeTypes.A4);
            var summaryReportBaseLoad = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportLoad);
            outputFilePaths.AddRange(ReportCommands.OutputExcel(Project.Current, summaryReportBaseLoad));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        private static bool AcApparatusSelectionExcelCanExecute()
        {
            // Requires a non-PDF edition and at least one air-conditioning system.
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.AcApparatusSelectionPdfCanExecute();
        }

        private static void AcApparatusSelectionExcelExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 空調機器選定表
            CommonReport commonReportAcSelection = new CommonReport(ModelConstants.ReportTypes.空調機器選定表, ModelConstants.PaperSizeTypes.A4);
            // Which template and report class are used depends on
            // BuildingInfo.AcUnitSelectionCriteria at the moment of the call.
            var summaryReportBaseAcSelection = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportAcSelection);
            outputFilePaths.AddRange(ReportCommands.OutputExcel(Project.Current, summaryReportBaseAcSelection));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        private static bool VentilationSummaryExcelCanExecute()
        {
            // Requires a non-PDF edition and at least one room.
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.VentilationSummaryPdfCanExecute();
        }

        private static void VentilationSummaryExcelExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 換気計算書
            CommonReport commonReportVentilation = new CommonReport(ModelConstants.ReportTypes.換気計算書, ModelConstants.PaperSizeTypes.A4);
            // The ventilation calculation sheet always uses its single A4 template.
            var summaryReportBaseVentilation = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportVentilation);
            outputFilePaths.AddRange(ReportCommands.OutputExcel(Project.Current, summaryReportBaseVentilation));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        private static bool SpecialVentilationExcelCanExecute()
        {
            // Requires a non-PDF edition plus the rooms and room-targeted ventilation systems
            // checked in SpecialVentilationPdfCanExecute.
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.SpecialVentilationPdfCanExecute();
        }

        private static void SpecialVentilationExcelExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 換気量の算定
            CommonReport commonReportSpecialVentilation = new CommonReport(ModelConstants.ReportTypes.換気量の算定, ModelConstants.PaperSizeTypes.A4);
            // 換気量の算定 is paired with the 特殊換気 template in GenerateSummaryReportBase.
            var summaryReportBaseSpecialVentilation = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportSpecialVentilation);
            outputFilePaths.AddRange(ReportCommands.OutputExcel(Project.Current, summaryReportBaseSpecialVentilation));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        private static bool AppSummaryTableExcelCanExecute()
        {
            // Requires a non-PDF edition and at least one appliance of any kind.
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.AppSummaryTablePdfCanExecute();
        }

        private static void AppSummaryTableExcelExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 機器集計表
            CommonReport commonReportSummary = new CommonReport(ModelConstants.ReportTypes.機器集計表, ModelConstants.PaperSizeTypes.A4);
            // The appliance summary always uses A4 and one template.
            var summaryReportBaseSummary = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportSummary);
            outputFilePaths.AddRange(ReportCommands.OutputExcel(Project.Current, summaryReportBaseSummary));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        private static bool AcAppListTableExcelCanExecute()
        {
            // Requires a non-PDF edition and an air-conditioning appliance as tested in
            // AcAppListTablePdfCanExecute.
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.AcAppListTablePdfCanExecute();
        }

        private static void AcAppListTableExcelExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 空調機器一覧表
            CommonReport commonReportAcList = new CommonReport(ModelConstants.ReportTypes.空調機器一覧表, ModelConstants.PaperSizeTypes.A3);
            // The list tables are fixed to A3 and share one template; the column layout, not the
            // template, tells air-conditioning from ventilation.
            var summaryReportBaseAcList = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportAcList);
            outputFilePaths.AddRange(ReportCommands.OutputExcel(Project.Current, summaryReportBaseAcList));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        private static bool VAppListTableExcelCanExecute()
        {
            // Requires a non-PDF edition and a ventilation appliance as tested in
            // VAppListTablePdfCanExecute.
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.VAppListTablePdfCanExecute();
        }

        private static void VAppListTableExcelExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 換気機器一覧表
            CommonReport commonReportVList = new CommonReport(ModelConstants.ReportTypes.換気機器一覧表, ModelConstants.PaperSizeTypes.A3);
            // Building this base briefly overrides the project's AirVolumeOutput; see the 換気機器一覧表
            // case in GenerateSummaryReportBase.
            var summaryReportBaseVList = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportVList);
            outputFilePaths.AddRange(ReportCommands.OutputExcel(Project.Current, summaryReportBaseVList));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        private static bool GarariListExcelCanExecute()
        {
            // Requires a non-PDF edition and a garari linked to a room, as tested in
            // GarariListPdfCanExecute.
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.GarariListPdfCanExecute();
        }

        private static void GarariListExcelExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // ガラリリスト
            CommonReport commonReportGarari = new CommonReport(ModelConstants.ReportTypes.ガラリリスト, ModelConstants.PaperSizeTypes.A4);
            var summaryReportBaseGarari = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportGarari);
            outputFilePaths.AddRange(ReportCommands.OutputExcel(Project.Current, summaryReportBaseGarari));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        private static bool VPqCurveExcelCanExecute()
        {
            // Requires a non-PDF edition and a PQ curve with an image whose system still exists.
            return
                CanOutputReportNonPdfFile &&
                ReportCommands.VPqCurvePdfCanExecute();
        }

        private static void VPqCurveExcelExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // PQ線図
            CommonReport commonReportPqCurve = new CommonReport(ModelConstants.ReportTypes.PQ線図, ModelConstants.PaperSizeTypes.A4);
            var summaryReportBasePqCurve = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportPqCurve);
            outputFilePaths.AddRange(ReportCommands.OutputExcel(Project.Current, summaryReportBasePqCurve));

            ReportCommands.ShowFiles(outputFilePaths);
        }



        /// <summary>
        /// True when the air-conditioning appliance table would have rows. The first pass accepts
        /// appliances from the equipment catalogue that are air-conditioning or
        /// outdoor-air-treatment units, or any info whose AddedApplianceType is AirHandlingUnit.
        /// Heat exchangers count only in the second pass.
        /// </summary>
        private static bool AcAppTablePdfCanExecute()
        {
            if (Project.IsCurrent)
            {
                // && binds tighter than ||, so the test reads (not added AND (AC or OA)) OR
                // AddedApplianceType is AirHandlingUnit. For added appliances the &&
                // short-circuits, so SelectionInfo is never read for them.
                if (Project.Current.ApplianceContainer.AppInfos
                    .Any(info =>
                    !info.IsAddedAppliance &&
                    // 顕熱交換器, 全熱交換器以外
                    (Belnedex.EqDataModel.ApplianceGroup.IsAcAppliance(info.SelectionInfo.Group.EqCategoryCode) ||
                    // OA処理
                     Belnedex.EqDataModel.ApplianceGroup.IsOutdoorAirTreatment(info.SelectionInfo.Group.EqCategoryCode)) ||
                    info.AddedApplianceType == EqDataConstants.VAcTypes.AirHandlingUnit))
                {
                    return true;
                }

                // Heat exchangers appear in this table only when the project chooses 空調機器表に表示.
                // With 換気機器表に表示 they enable the ventilation table instead, so a project whose only
                // appliances are heat exchangers enables exactly one of the two tables.
                if (Project.Current.ApplianceTableCustom.HEXOutputFormatType == ModelConstants.HEXOutputFormatTypes.空調機器表に表示)
                {
                    if (Project.Current.ApplianceContainer.AppInfos
                        .Any(info =>
                        !info.IsAddedAppliance &&
                        // 顕熱交換器, 全熱交換器のみ
                        Belnedex.EqDataModel.ApplianceGroup.IsTotalOrSensibleHeatExchanger(info.SelectionInfo.Group.EqCategoryCode)))
                    {
                        return true;
                    }
                }
            }

            // Reached when there is no open project or no appliance qualifies.
            return false;
        }

        private static void AcAppTablePdfExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 空調機器表
            CommonReport commonReportAc = new CommonReport(ModelConstants.ReportTypes.空調機器表, Project.Current.BuildingInfo.PaperSizeType);
            var summaryReportBaseAc = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportAc);
            outputFilePaths.AddRange(ReportCommands.OutputPdf(Project.Current, summaryReportBaseAc));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Ventilation mirror of AcAppTablePdfCanExecute. The first pass accepts catalogue
        /// ventilation appliances that are neither heat exchangers nor outdoor-air units, or any
        /// info whose AddedApplianceType is EquipmentVentilation.
        /// </summary>
        private static bool VAppTablePdfCanExecute()
        {
            if (Project.IsCurrent)
            {
                // The same precedence applies: (not added AND ventilation AND not HEX/OA) OR
                // AddedApplianceType is EquipmentVentilation.
                if (Project.Current.ApplianceContainer.AppInfos
                    .Any(info =>
                    !info.IsAddedAppliance &&
                    // 換気機器、かつ、顕熱, 全熱交換器以外
                    (Belnedex.EqDataModel.ApplianceGroup.IsVAppliance(info.SelectionInfo.Group.EqCategoryCode) &&
                    !Belnedex.EqDataModel.ApplianceGroup.IsHeatExchangerOrOutdoorAirTreatment(info.SelectionInfo.Group.EqCategoryCode)) ||
                    info.AddedApplianceType == EqDataConstants.VAcTypes.EquipmentVentilation))
                {
                    return true;
                }

                // Counterpart of the HEX branch above; it fires only under 換気機器表に表示.
                if (Project.Current.ApplianceTableCustom.HEXOutputFormatType == ModelConstants.HEXOutputFormatTypes.換気機器表に表示)
                {
                    if (Project.Current.ApplianceContainer.AppInfos
                        .Any(info =>
                        !info.IsAddedAppliance &&
                        // 顕熱交換器, 全熱交換器のみ
                        Belnedex.EqDataModel.ApplianceGroup.IsTotalOrSensibleHeatExchanger(info.SelectionInfo.Group.EqCategoryCode)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static void VAppTablePdfExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 換気機器表
            CommonReport commonReportV = new CommonReport(ModelConstants.ReportTypes.換気機器表, Project.Current.BuildingInfo.PaperSizeType);
            var summaryReportBaseV = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportV);
            outputFilePaths.AddRange(ReportCommands.OutputPdf(Project.Current, summaryReportBaseV));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// The room load summary needs at least one room; no appliance or system is required.
        /// </summary>
        private static bool LoadSummaryPdfCanExecute()
        {
            return
                Project.IsCurrent &&
                Project.Current.RoomContainer.Items.Any();
        }

        private static void LoadSummaryPdfExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 室負荷集計表
            CommonReport commonReportLoad = new CommonReport(ModelConstants.ReportTypes.室負荷集計表, ModelConstants.PaperSizeTypes.A4);
            var summaryReportBaseLoad = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportLoad);
            outputFilePaths.AddRange(ReportCommands.OutputPdf(Project.Current, summaryReportBaseLoad));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Same condition as AcDiagramCadCanExecute: an open project with at least one
        /// air-conditioning system.
        /// </summary>
        private static bool AcApparatusSelectionPdfCanExecute()
        {
            return
                Project.IsCurrent &&
                Project.Current.AcContainer.Systems.Any();
        }

        private static void AcApparatusSelectionPdfExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 空調機器選定表
            CommonReport commonReportAcSelection = new CommonReport(ModelConstants.ReportTypes.空調機器選定表, ModelConstants.PaperSizeTypes.A4);
            var summaryReportBaseAcSelection = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportAcSelection);
            outputFilePaths.AddRange(ReportCommands.OutputPdf(Project.Current, summaryReportBaseAcSelection));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Same room check as the load summary.
        /// </summary>
        private static bool VentilationSummaryPdfCanExecute()
        {
            return
                Project.IsCurrent &&
                Project.Current.RoomContainer.Items.Any();
        }

        private static void VentilationSummaryPdfExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 換気計算書
            CommonReport commonReportVentilation = new CommonReport(ModelConstants.ReportTypes.換気計算書, ModelConstants.PaperSizeTypes.A4);
            var summaryReportBaseVentilation = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportVentilation);
            outputFilePaths.AddRange(ReportCommands.OutputPdf(Project.Current, summaryReportBaseVentilation));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Needs rooms and at least one ventilation system with a TargetRoomUid. Either missing
        /// returns false before the other is checked.
        /// </summary>
        private static bool SpecialVentilationPdfCanExecute()
        {
            if (Project.IsCurrent)
            {
                if (!Project.Current.RoomContainer.Items.Any())
                {
                    return false;
                }
                // A system without a target room does not count, so having systems alone is not
                // enough.
                if (!Project.Current.VContainer.Systems.Any(item => item.TargetRoomUid.HasValue))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        private static void SpecialVentilationPdfExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 換気量の算定
            CommonReport commonReportSpecialVentilation = new CommonReport(ModelConstants.ReportTypes.換気量の算定, ModelConstants.PaperSizeTypes.A4);
            var summaryReportBaseSpecialVentilation = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportSpecialVentilation);
            outputFilePaths.AddRange(ReportCommands.OutputPdf(Project.Current, summaryReportBaseSpecialVentilation));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Enabled by any appliance at all, whether added or from the catalogue.
        /// </summary>
        private static bool AppSummaryTablePdfCanExecute()
        {
            return
                Project.IsCurrent &&
                Project.Current.ApplianceContainer.AppInfos.Any();
        }

        private static void AppSummaryTablePdfExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 機器集計表
            CommonReport commonReportSummary = new CommonReport(ModelConstants.ReportTypes.機器集計表, ModelConstants.PaperSizeTypes.A4);
            var summaryReportBaseSummary = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportSummary);
            outputFilePaths.AddRange(ReportCommands.OutputPdf(Project.Current, summaryReportBaseSummary));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Like AcAppTablePdfCanExecute, but without the outdoor-air alternative and without any
        /// heat exchanger branch. Precedence makes it (not added AND AC) OR AddedApplianceType is
        /// AirHandlingUnit.
        /// </summary>
        private static bool AcAppListTablePdfCanExecute()
        {
            if (Project.IsCurrent)
            {
                return Project.Current.ApplianceContainer.AppInfos
                    .Any(info =>
                    !info.IsAddedAppliance &&
                    Belnedex.EqDataModel.ApplianceGroup.IsAcAppliance(info.SelectionInfo.Group.EqCategoryCode) ||
                    info.AddedApplianceType == EqDataConstants.VAcTypes.AirHandlingUnit);
            }
            return false;
        }

        private static void AcAppListTablePdfExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 空調機器一覧表
            CommonReport commonReportAcList = new CommonReport(ModelConstants.ReportTypes.空調機器一覧表, ModelConstants.PaperSizeTypes.A3);
            var summaryReportBaseAcList = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportAcList);
            outputFilePaths.AddRange(ReportCommands.OutputPdf(Project.Current, summaryReportBaseAcList));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Ventilation list counterpart: (not added AND ventilation) OR AddedApplianceType is
        /// EquipmentVentilation. Heat exchangers and outdoor-air units are not excluded here,
        /// unlike VAppTablePdfCanExecute.
        /// </summary>
        private static bool VAppListTablePdfCanExecute()
        {
            if (Project.IsCurrent)
            {
                return Project.Current.ApplianceContainer.AppInfos
                    .Any(info =>
                    !info.IsAddedAppliance &&
                    Belnedex.EqDataModel.ApplianceGroup.IsVAppliance(info.SelectionInfo.Group.EqCategoryCode) ||
                    info.AddedApplianceType == EqDataConstants.VAcTypes.EquipmentVentilation);
            }
            return false;
        }

        private static void VAppListTablePdfExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // 換気機器一覧表
            CommonReport commonReportVList = new CommonReport(ModelConstants.ReportTypes.換気機器一覧表, ModelConstants.PaperSizeTypes.A3);
            var summaryReportBaseVList = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportVList);
            outputFilePaths.AddRange(ReportCommands.OutputPdf(Project.Current, summaryReportBaseVList));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Enabled only if the project has gararis and at least one airflow node flagged IsGarari
        /// is linked to a room node.
        /// </summary>
        private static bool GarariListPdfCanExecute()
        {
            if (Project.IsCurrent)
            {
                // Fast exit: without any garari in VContainer the airflow graph is not searched.
                if (!Project.Current.VContainer.Gararis.Any())
                {
                    return false;
                }

                bool result = false;
                // Scans the garari nodes in order and stops at the first one that reaches a room,
                // so the cost is at most one GetLinkNodes call per garari node.
                foreach (var nProbe in Project.Current.VAirflowContainer.Nodes
                    .Where(item => item.IsGarari))
                {
                    // Asks for nodes linked to this garari with gate type None and target type 室;
                    // the IsRoom test below decides whether a room was actually found.
                    var vNodes = Project.Current.VAirflowContainer.GetLinkNodes(
                        nProbe, VAirflowJunction.GateTypes.None, VAirflowNode.NodeTypes.室);
                    if (vNodes.Any(x => x.IsRoom))
                    {
                        result = true;
                        break;
                    }
                }

                return result;
            }

            return false;
        }

        private static void GarariListPdfExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // ガラリリスト
            CommonReport commonReportGarari = new CommonReport(ModelConstants.ReportTypes.ガラリリスト, ModelConstants.PaperSizeTypes.A4);
            var summaryReportBaseGarari = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportGarari);
            outputFilePaths.AddRange(ReportCommands.OutputPdf(Project.Current, summaryReportBaseGarari));

            ReportCommands.ShowFiles(outputFilePaths);
        }

        /// <summary>
        /// Enabled when at least one PQ curve has an image and its SystemUid still resolves to a
        /// ventilation system. Curves without an image, or whose system was removed, are ignored.
        /// </summary>
        private static bool VPqCurvePdfCanExecute()
        {
            if (Project.IsCurrent)
            {
                // A null PqCurves collection means there is nothing to report; checking it first
                // keeps the Where from running on null.
                if (Project.Current.VContainer.PqCurves is null)
                {
                    return false;
                }

                bool result = false;
                foreach (var pqCurve in Project.Current.VContainer.PqCurves
                    .Where(item => item.ImageBase64 is not null))
                {
                    // TryItem returns null for a uid that is no longer in Systems; one non-null
                    // hit is enough.
                    var vSystem = Project.Current.VContainer.Systems.TryItem(pqCurve.SystemUid);
                    if (vSystem is not null)
                    {
                        result = true;
                        break;
                    }
                }

                return result;
            }

            return false;
        }

        private static void VPqCurvePdfExecute()
        {
            if (!Project.IsCurrent)
            {
                return;
            }

            var outputFilePaths = new List<string>();

            // PQ線図
            CommonReport commonReportPqCurve = new CommonReport(ModelConstants.ReportTypes.PQ線図, ModelConstants.PaperSizeTypes.A4);
            var summaryReportBasePqCurve = ReportCommands.GenerateSummaryReportBase(Project.Current, commonReportPqCurve);
            outputFilePaths.AddRange(ReportCommands.OutputPdf(Project.Current, summaryReportBasePqCurve));

            ReportCommands.ShowFiles(outputFilePaths);
        }



        #endregion Commands

        #region Private

        /// <summary>
        /// 帳票情報の共通設定込みでCadを発行します。
        /// </summary>
        public static IReadOnlyList<string> OutputCad(Project project, CadReportBase cadReportBase, int? pageIndex = null)
        {
            // Holds only the paths that were really saved; callers pass it to ShowFiles.
            var result = new List<string>();

            // GenerateCadReportBase returns null for report types it does not map, which then
            // yields an empty result.
            if (cadReportBase is null)
            {
                return result;
            }

            IList<SdoPage>? pages = null;
            // If CreatePages throws, the error is shown and pages stays null, so the loop below is
            // skipped and the result is empty.
            try
            {
                pages = cadReportBase.CreatePages();
            }
            catch (Exception _ex)
            {
                ExceptionLogic.Show(_ex);
            }

            // Page range. With no pageIndex the loop covers 0 to Count-1. With pageIndex k it
            // covers only k, because the end becomes k+1; for example, k = 2 writes just the third
            // page. A k outside the page list is not range-checked here.
            var pageNumber = 0;
            var totalCount = pages?.Count ?? 0;
            if (pageIndex is not null)
            {
                pageNumber = pageIndex.GetValueOrDefault();
                totalCount = pageNumber + 1;
            }
            if (pages != null &&
                pages.Count > 0)
            {
                for (int i = pageNumber; i < totalCount; i++)
                {
                    var page = pages[i];

                    // Each page gets its own file name: a leading space plus the title, and for
                    // documents of two or more pages a 1-based number. With three pages titled X
                    // this gives " X1", " X2", " X3", even when only one page is selected.
                    var title = " " + cadReportBase.Title;
                    if (pages.Count >= 2)
                    {
                        title += (i + 1).ToString();
                    }

                    // Only the file-name part of CombineFilePath is used; the dialog's folder
                    // comes from Root.GetFileAccessDirPath.
                    var defaultFilePath = project.CombineFilePath(title, true);

                    #region ファイル名入力ダイアログの生成
                    // A new dialog is shown for each page, so the user picks a separate path per
                    // page and can cancel individual pages.
                    var fileDialog = new Microsoft.Win32.SaveFileDialog();
                    {
                        fileDialog.Title = "CADファイルの出力";
                        fileDialog.InitialDirectory = Root.GetFileAccessDirPath();
                        fileDialog.Filter =
                            "AutoCAD 2000/LT2000 DWG (*.dwg)|*.dwg|" +
                            "AutoCAD 2000/LT2000 DXF (*.dxf)|*.dxf";
                        fileDialog.FileName = Path.GetFileName(defaultFilePath);
                        // Restores the DWG/DXF choice from the previous save; it is written back
                        // to Root after a successful dialog.
                        fileDialog.FilterIndex = Root.ReportOutputedCadExtensionFilterIndex;
                    }

                    // ShowDialog yields null or false on cancel or failure, both treated as "don't
                    // save". _ex is set only when the dialog itself could not be opened.
                    if (FileTools.ShowDialog(fileDialog, out var _ex).GetValueOrDefault())
                    {
                        var filePath = fileDialog.FileName;

                        // The folder and filter are remembered before writing, so they persist
                        // even if the save below fails.
                        Root.FileAccessDirPath = Path.GetDirectoryName(filePath);
                        Root.ReportOutputedCadExtensionFilterIndex = fileDialog.FilterIndex;

                        // DWG is the default; only a .dxf extension, in any letter case, switches
                        // to DXF.
                        CadPageData.FileFormats fileFormat = CadPageData.FileFormats.Dwg;
                        if (Path.GetExtension(filePath).ToLower() == ReportCommands.DxfExtensionName)
                        {
                            fileFormat = CadPageData.FileFormats.Dxf;
                        }
                        #endregion

                        #region ファイルの生成
                        // The previous override cursor is kept so it can be restored, instead of
                        // forcing the default cursor back.
                        var oldCursor = Mouse.OverrideCursor;
                        Mouse.OverrideCursor = Cursors.Wait;

                        CadRuntimeServices? cadRuntimeServices = null;
                        CadPageServices? cadPageServices = null;
                        CadPageData? cadPageData = null;
                        try
                        {
                            // The three CAD objects are created in this order and disposed in
                            // reverse order in finally, whether saving succeeds or throws.
                            cadRuntimeServices = new CadRuntimeServices();
                            cadPageServices = new CadPageServices();
                            cadPageData = new CadPageData();

                            cadPageData.AddShapes(page);

                            // Centres the model view on the bounds of all shapes with 5% extra on
                            // each dimension; a 1000 × 700 extent becomes a 1050 × 735 view.
                            var r = page.Shapes.GetAllRangeRect();
                            cadPageData.LayoutSelecter.ModelLayout.SetView(r.Center, r.Width * 1.05, r.Height * 1.05);

                            // Always writes in the 2000 file version, matching the "AutoCAD
                            // 2000/LT2000" filter text.
                            cadPageData.SaveFile(filePath, fileFormat, CadPageData.FileVersions.V2000, true);
                            // Added only after SaveFile returns, so a failed page contributes no
                            // path.
                            result.Add(filePath);
                        }
                        catch (System.Exception _ex2)
                        {
                            // The cursor is restored before the error is shown, so the message
                            // does not appear under the wait cursor; finally restores it again.
                            Mouse.OverrideCursor = oldCursor;
                            Seacd.Logic.ExceptionLogic.Show(_ex2);
                        }
                        finally
                        {
                            Mouse.OverrideCursor = oldCursor;

                            #region cad ファイルのオブジェクト解放
                            if (cadPageData != null)
                            {
                                cadPageData.Dispose();
                            }
                            if (cadPageServices != null)
                            {
                                cadPageServices.Dispose();
                            }
                            if (cadRuntimeServices != null)
                            {
                                cadRuntimeServices.Dispose();
                            }
                            #endregion
                        }
                        #endregion
                    }
                    else
                    {
                        // A cancelled dialog is silent; only a dialog that failed to open reports
                        // an error. Either way the loop moves on to the next page.
                        if (_ex != null)
                        {
                            ExceptionLogic.Show("ファイルダイアログが開けませんでした。", _ex);
                        }
                        continue;
                    }
                }
            }

            // Returns anywhere from zero to one path per page in the range.
            return result;
        }

        /// <summary>
        /// 帳票情報の共通設定込みでExcelを発行します。
        /// </summary>
        public static IReadOnlyList<string> OutputExcel(Project project, SummaryReportBase summaryReportBase)
        {
            // Contains at most one path: the chosen file, once SaveAs has succeeded.
            var result = new List<string>();

            // GenerateSummaryReportBase returns null for unhandled cases, for example the room
            // load summary with an unsupported StabroNumber.
            if (summaryReportBase is null)
            {
                return result;
            }

            // The leading space and title build the default name; only its file-name part seeds
            // the dialog.
            var defaultFilePath = project.CombineFilePath(" " + summaryReportBase.Title, true);

            #region ファイル名入力ダイアログの生成
            var fileDialog = new Microsoft.Win32.SaveFileDialog();
            {
                fileDialog.Title = "Excelファイルの出力";
                fileDialog.InitialDirectory = Root.GetFileAccessDirPath();
                fileDialog.FileName = Path.GetFileName(defaultFilePath);
                fileDialog.Filter = "Excelブック (*.xlsx)|*.xlsx";
            }

            // As in OutputCad, null or false from ShowDialog means nothing is written, and _ex
            // reports only a failure to open the dialog.
            if (FileTools.ShowDialog(fileDialog, out var _ex).GetValueOrDefault())
            {
                // The folder is remembered as soon as the user confirms, before any writing.
                Root.FileAccessDirPath = Path.GetDirectoryName(fileDialog.FileName);

                #region 帳票発行
                var filePath = fileDialog.FileName;

                // GetTempFileName already creates an empty file, which is why File.Copy below
                // passes overwrite true. The template itself is never opened for writing.
                var tempPath = Path.GetTempFileName();

                var oldCursor = Mouse.OverrideCursor;

                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    // TemplateFilePath comes from the report base; the template names in
                    // GenerateSummaryReportBase are file names only.
                    File.Copy(summaryReportBase.TemplateFilePath, tempPath, true);

                    Belnedex.ExBook.EC.ExBook book = new Belnedex.ExBook.EC.ExBook();
                    book.Open(tempPath);

                    // UpdateSheet runs once for each sheet over a ToList snapshot, so the loop is
                    // not affected if UpdateSheet changes the book's sheet collection.
                    foreach (var sheet in book.Sheets.ToList())
                    {
                        summaryReportBase.UpdateSheet(sheet);
                    }

                    // 先頭シートをアクティブにする
                    book.Sheets[0].Activate();

                    // Saves straight to the chosen path; the temp copy is removed in finally.
                    book.SaveAs(filePath);
                    result.Add(filePath);
                }
                catch (System.Exception _ex2)
                {
                    // The cursor is restored before the error is shown; the path is not added to
                    // the result.
                    Mouse.OverrideCursor = oldCursor;
                    filePath = null;
                    Seacd.Logic.ExceptionLogic.Show(_ex2);
                }
                finally
                {
                    // Runs on success and failure alike, restoring the cursor and deleting the
                    // temp copy.
                    Mouse.OverrideCursor = oldCursor;

                    // Deletion errors are swallowed so cleanup cannot replace a successful result
                    // or the exception already shown.
                    try
                    {
                        if (File.Exists(tempPath))
                        {
                            File.Delete(tempPath);
                        }
                    }
                    catch
                    { } // 無視する
                }
                #endregion
            }
            else
            {
                // Cancelled dialogs return an empty list without a message.
                if (_ex != null)
                {
                    Seacd.Logic.ExceptionLogic.Show("ファイルダイアログが開けませんでした。", _ex);
                }
            }
            #endregion ファイル名入力ダイアログの生成
            // Either empty or the single saved path.
            return result;
        }

        /// <summary>
        /// 帳票情報の共通設定込みでPDFを発行します。
        /// </summary>
        public static IReadOnlyList<string> OutputPdf(Project project, SummaryReportBase summaryReportBase)
        {
            // Same dialog and template-filling steps as OutputExcel, then a second pass through
            // Aspose.Cells produces the PDF.
            var result = new List<string>();

            if (summaryReportBase is null)
            {
                return result;
            }

            // Default file name built as in OutputExcel, with a leading space before the title.
            var defaultFilePath = project.CombineFilePath(" " + summaryReportBase.Title, true);

            #region ファイル名入力ダイアログの生成
            var fileDialog = new Microsoft.Win32.SaveFileDialog();
            {
                fileDialog.Title = "PDFファイルの出力";
                fileDialog.InitialDirectory = Root.GetFileAccessDirPath();
                fileDialog.FileName = Path.GetFileName(defaultFilePath);
                fileDialog.Filter = "PDF (*.pdf)|*.pdf";
            }

            // Cancel or a dialog failure skips all output, as in OutputExcel.
            if (FileTools.ShowDialog(fileDialog, out var _ex).GetValueOrDefault())
            {
                Root.FileAccessDirPath = Path.GetDirectoryName(fileDialog.FileName);

                #region 帳票発行
                var filePath = fileDialog.FileName;

                // The temp file serves twice: as the filled workbook and as the input to
                // Aspose.Cells. It is deleted in finally.
                var tempPath = Path.GetTempFileName();
                var oldCursor = Mouse.OverrideCursor;

                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    File.Copy(summaryReportBase.TemplateFilePath, tempPath, true);

                    Belnedex.ExBook.EC.ExBook book = new Belnedex.ExBook.EC.ExBook();
                    book.Open(tempPath);

                    // The sheets are filled exactly as for Excel output, so the PDF shows the same
                    // content as the .xlsx would.
                    foreach (var sheet in book.Sheets.ToList())
                    {
                        summaryReportBase.UpdateSheet(sheet);
                    }

                    // 先頭シートをアクティブにする
                    book.Sheets[0].Activate();

                    // The filled book is saved back over the temp copy and closed before
                    // Aspose.Cells opens the same file.
                    book.SaveAs(tempPath);
                    book.Close();

                    // Reloading with Aspose.Cells provides the page setup control and the PDF
                    // writer used below.
                    Workbook wb = new Workbook(tempPath);

                    // A1 指定なら用紙サイズを調整する
                    if (summaryReportBase.PaperSizeType == ModelConstants.PaperSizeTypes.A1)
                    {
                        // Only A1 reports are resized. The report types in this class that use
                        // BuildingInfo.PaperSizeType, the appliance tables, are the ones that can
                        // request A1.
                        foreach (Worksheet sheet in wb.Worksheets)
                        {
                            // Each sheet gets a custom size from the A1 millimetre constants.
                            // Portrait stays 594 × 841; landscape swaps them to 841 × 594.
                            sheet.PageSetup.PaperSize = PaperSizeType.Custom;
                            int paperWidth = ReportCommands.PaperSizeA1Width;
                            int paperHeight = ReportCommands.PaperSizeA1Height;
                            if (sheet.PageSetup.Orientation == PageOrientationType.Landscape)
                            {
                                paperWidth = ReportCommands.PaperSizeA1Height;
                                paperHeight = ReportCommands.PaperSizeA1Width;
                            }
                            // CustomPaperSize takes inches, so millimetres are divided by 25.4.
                            // For portrait this is about 23.39 × 33.11.
                            sheet.PageSetup.CustomPaperSize(paperWidth / 25.4, paperHeight / 25.4);
                        }
                    }

                    // The PDF goes straight to the chosen path; a failure here is caught like any
                    // other and leaves the result empty.
                    wb.Save(filePath, SaveFormat.Pdf);
                    result.Add(filePath);
                }
                catch (System.Exception _ex2)
                {
                    Mouse.OverrideCursor = oldCursor;
                    filePath = null;
                    // The error is shown after the cursor is restored; the temp file is still
                    // deleted in finally.
                    Seacd.Logic.ExceptionLogic.Show(_ex2);
                }
                finally
                {
                    // Shared cleanup for both paths: restore the cursor, then delete the temp
                    // workbook, ignoring any failure to do so.
                    Mouse.OverrideCursor = oldCursor;

                    try
                    {
                        if (File.Exists(tempPath))
                        {
                            File.Delete(tempPath);
                        }
                    }
                    catch
                    { } // 無視する
                }
                #endregion
            }
            else
            {
                if (_ex != null)
                {
                    Seacd.Logic.ExceptionLogic.Show("ファイルダイアログが開けませんでした。", _ex);
                }
            }
            #endregion ファイル名入力ダイアログの生成

            // Empty, or the single PDF path.
            return result;
        }

        /// <summary>
        /// ファイルを確認のため開いていいかMessageBoxでユーザーに問います。
        /// </summary>
        /// <param name="outputFilePathList"></param>
        public static void ShowFiles(IReadOnlyList<string> outputFilePathList)
        {
            // A null or empty list produces no prompt at all.
            if (outputFilePathList is not null && outputFilePathList.Any())
            {
                // One Yes/No prompt covers the whole list, so a multi-page CAD export asks only
                // once.
                var messageBoxResult = MessageBox.Show("出力したファイルを開きますか?", "帳票出力", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // On Yes every listed file is passed to RunApplication together.
                    ProcessLogic.RunApplication(outputFilePathList);
                }
            }
        }
        #endregion Private
        #region Methods

        /// <summary>
        /// Maps the four CAD report types to their report classes and returns null for any other
        /// type; OutputCad treats null as "nothing to write".
        /// </summary>
        public static CadReportBase? GenerateCadReportBase(CommonReport commonReport)
        {
            switch (commonReport.ReportType)
            {
                case ModelConstants.ReportTypes.エアフロー図:
                    return new VAirflowCadReport(null, commonReport);
                case ModelConstants.ReportTypes.空調系統図:
                    return new AcDiagramCadReport(null, commonReport);
                case ModelConstants.ReportTypes.空調機器表:
                    return new AcAppTableCadReport(null, commonReport);
                case ModelConstants.ReportTypes.換気機器表:
                    return new VAppTableCadReport(null, commonReport);
            }
            return null;
        }

        /// <summary>
        /// Chooses the template file name and SummaryReportBase subclass for each summary report
        /// type, returning null for unsupported types or settings. The paper size enum name is
        /// computed once up front but used only by the two appliance tables.
        /// </summary>
        public static SummaryReportBase? GenerateSummaryReportBase(Project project, CommonReport commonReport)
        {
            var paperSizeStr = commonReport.PaperSizeType.ToString();

            switch (commonReport.ReportType)
            {
                case ModelConstants.ReportTypes.空調機器表:
                    // For example, an 空調機器表 at A1 formats to 機器表A1Template.xlsx.
                    var templateFileAcPath = string.Format(Seacd.Command.ReportCommands.ExcelTemplateFile_機器表, paperSizeStr);
                    // The ordinary air-conditioning table takes its columns from the project's
                    // AcColumnContainer, so per-project column customisation affects only this
                    // table and the ventilation one, not the list tables.
                    var acSummary = new AppTableSummaryReport(null, commonReport, templateFileAcPath, new AcAppTable(project.ApplianceTableCustom.AcColumnContainer, commonReport.ReportType));
                    // Only the two ordinary appliance tables set IsOutputFooter; every other
                    // report keeps its default.
                    acSummary.IsOutputFooter = true;
                    return acSummary;
                case ModelConstants.ReportTypes.換気機器表:
                    var templateFileVPath = string.Format(Seacd.Command.ReportCommands.ExcelTemplateFile_機器表, paperSizeStr);
                    // Same as the air-conditioning case, with VAppTable and the project's
                    // VColumnContainer.
                    var vSummary = new AppTableSummaryReport(null, commonReport, templateFileVPath, new VAppTable(project.ApplianceTableCustom.VColumnContainer, commonReport.ReportType));
                    vSummary.IsOutputFooter = true;
                    return vSummary;
                case ModelConstants.ReportTypes.室負荷集計表:
                    // Only the two StabroNumber editions listed produce a report. Any other value
                    // falls through to break, and the method returns null.
                    switch (project.BuildingInfo.StabroNumber)
                    {
                        case ModelConstants.StabroNumbers.令和03年版:
                        case ModelConstants.StabroNumbers.令和06年版:
                            var templateFileLoadPath =
                                Seacd.Command.ReportCommands.ExcelTemplateFile_室負荷集計表;
                            var loadSummary = new LoadSummaryReport(null, commonReport, templateFileLoadPath);
                            return loadSummary;
                    }
                    break;
                case ModelConstants.ReportTypes.空調機器選定表:
                    // Any criterion other than 建築設備設計基準 falls to the maker branch, which uses both
                    // a different template and a different report class.
                    if (project.BuildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.建築設備設計基準)
                    {
                        var templateFileAcSelectionPath =
                            Seacd.Command.ReportCommands.ExcelTemplateFile_建築設備設計基準_空調機器選定表;
                        var summary = new AcApparatusSelectionReport(null, commonReport, templateFileAcSelectionPath);
                        return summary;
                    }
                    else
                    {
                        var templateFileAcSelectionPath =
                            Seacd.Command.ReportCommands.ExcelTemplateFile_メーカー基準_空調機器選定表;
                        var summary = new AcApparatusSelectionMakerReport(null, commonReport, templateFileAcSelectionPath);
                        return summary;
                    }
                case ModelConstants.ReportTypes.換気計算書:
                    var templateFileVentilationPath =
                        Seacd.Command.ReportCommands.ExcelTemplateFile_換気計算書;
                    var ventilationSummary = new VentilationSummaryReport(null, commonReport, templateFileVentilationPath);
                    return ventilationSummary;
                case ModelConstants.ReportTypes.換気量の算定:
                    var templateFileSpecialVentilationPath =
                        Seacd.Command.ReportCommands.ExcelTemplateFile_換気量の算定;
                    var specialVentilationSummary = new SpecialVentilationReport(null, commonReport, templateFileSpecialVentilationPath);
                    return specialVentilationSummary;
                case ModelConstants.ReportTypes.機器集計表:
                    var templateFileAppSummaryPath =
                        Seacd.Command.ReportCommands.ExcelTemplateFile_機器集計表;
                    var appAggregateSummary = new AppAggregateSummaryReport(null, commonReport, templateFileAppSummaryPath);
                    return appAggregateSummary;
                case ModelConstants.ReportTypes.空調機器一覧表:
                    // Loads the default AC list columns on first use from the embedded resource
                    // with key AcItems; later calls reuse the cached container.
                    if (acAppTableColumnContainer == null)
                    {
                        acAppTableColumnContainer = new ApplianceTableColumnContainer();
                        acAppTableColumnContainer.LoadDefaultData(EmbeddedResourceNameAppList, "AcItems");
                    }
                    var templateFileListPath =
                        Seacd.Command.ReportCommands.ExcelTemplateFile_機器一覧表;
                    // Uses the cached default columns, not the project's, so list table columns do
                    // not follow the project's table customisation.
                    var tableAlSummary = new AppListTableSummaryReport(null, commonReport, templateFileListPath, new AcAppTable(acAppTableColumnContainer, commonReport.ReportType));
                    // Only the two list tables set IsWidthAbsolute.
                    tableAlSummary.IsWidthAbsolute = true;
                    return tableAlSummary;
                case ModelConstants.ReportTypes.換気機器一覧表:
                    if (vAppTableColumnContainer == null)
                    {
                        // Ventilation counterpart of the lazy load above, using key VItems.
                        vAppTableColumnContainer = new ApplianceTableColumnContainer();
                        vAppTableColumnContainer.LoadDefaultData(EmbeddedResourceNameAppList, "VItems");
                    }
                    // The project's AirVolumeOutput is saved here and restored after the report is
                    // built. Whatever the VAppTable and report constructors read from it therefore
                    // sees 設計風量_静圧, while the project keeps its own value afterwards.
                    var vFanAirVolumeBase = project.BuildingInfo.AirVolumeOutput;
                    project.BuildingInfo.AirVolumeOutput = ModelConstants.AirVolumeOutput.設計風量_静圧;
                    var templateFileVListPath =
                        Seacd.Command.ReportCommands.ExcelTemplateFile_機器一覧表;
                    var tableVlSummary = new AppListTableSummaryReport(null, commonReport, templateFileVListPath, new VAppTable(vAppTableColumnContainer, commonReport.ReportType));
                    tableVlSummary.IsWidthAbsolute = true;
                    // Restored before returning, so later reports and the UpdateSheet calls during
                    // output see the project's original setting.
                    project.BuildingInfo.AirVolumeOutput = vFanAirVolumeBase;

                    return tableVlSummary;
                case ModelConstants.ReportTypes.ガラリリスト:
                    var templateFileGarariPath =
                        Seacd.Command.ReportCommands.ExcelTemplateFile_ガラリリスト;
                    var garariSummary = new GarariListReport(null, commonReport, templateFileGarariPath);
                    return garariSummary;
                case ModelConstants.ReportTypes.PQ線図:
                    var templateFilePqCurvePath =
                        Seacd.Command.ReportCommands.ExcelTemplateFile_PQ線図;
                    var pqCurveSummary = new VPqCurveReport(null, commonReport, templateFilePqCurvePath);
                    return pqCurveSummary;
            }

            // Reached by report types without a case here and by the room load summary's break;
            // callers turn null into an empty output.
            return null;
        }
        #endregion
        #endregion
    }
}
