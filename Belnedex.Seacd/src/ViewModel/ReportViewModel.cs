/*
 * Builds the fixed list of reports offered on the report output screen. Each report name is paired
 * with up to three output commands (CAD, Excel, PDF) taken from ReportCommands, and a null command
 * marks a format that report does not have. The list is filled once in the constructor and exposed
 * as Reports, together with the project and the command for the apparatus table options.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 帳票出力の画面の ViewModel（出力できる帳票と、その CAD・Excel・PDF 出力のコマンド）
    /// </summary>
    public class ReportViewModel : ViewModelBase
    {
        /// <summary>
        /// 帳票の一行（出力のない形式のコマンドは null）
        /// </summary>
        public class ReportItem
        {
            /// <summary>
            /// Any of the three commands may be null. The properties are get-only, so an item's set
            /// of formats is fixed once it is created.
            /// </summary>
            public ReportItem(string name, ICommand cadCommand, ICommand excelCommand, ICommand pdfCommand)
            {
                Name = name;
                CadCommand = cadCommand;
                ExcelCommand = excelCommand;
                PdfCommand = pdfCommand;
            }

            public string Name { get; }
            public ICommand CadCommand { get; }
            public ICommand ExcelCommand { get; }
            public ICommand PdfCommand { get; }
        }

        public ReportViewModel(Project project)
        {
            Project = project;
            // List order is display order. Only the first four entries have a CAD command, and the
            // first two have nothing else. Adding a report means adding a row here, with null for
            // each format it lacks.
            Reports = new List<ReportItem>
            {
                new ReportItem("エアフロー図", ReportCommands.VAirflowCad, null, null),
                new ReportItem("空調系統図", ReportCommands.AcDiagramCad, null, null),
                new ReportItem("空調機器表", ReportCommands.AcAppTableCad, ReportCommands.AcAppTableExcel, ReportCommands.AcAppTablePdf),
                new ReportItem("換気機器表", ReportCommands.VAppTableCad, ReportCommands.VAppTableExcel, ReportCommands.VAppTablePdf),
                new ReportItem("室負荷集計表", null, ReportCommands.LoadSummaryExcel, ReportCommands.LoadSummaryPdf),
                new ReportItem("空調機器選定表", null, ReportCommands.AcApparatusSelectionExcel, ReportCommands.AcApparatusSelectionPdf),
                new ReportItem("換気計算書", null, ReportCommands.VentilationSummaryExcel, ReportCommands.VentilationSummaryPdf),
                new ReportItem("特殊換気計算書", null, ReportCommands.SpecialVentilationExcel, ReportCommands.SpecialVentilationPdf),
                new ReportItem("機器集計表", null, ReportCommands.AppSummaryTableExcel, ReportCommands.AppSummaryTablePdf),
                new ReportItem("空調機器リスト", null, ReportCommands.AcAppListTableExcel, ReportCommands.AcAppListTablePdf),
                new ReportItem("換気機器リスト", null, ReportCommands.VAppListTableExcel, ReportCommands.VAppListTablePdf),
                new ReportItem("ガラリリスト", null, ReportCommands.GarariListExcel, ReportCommands.GarariListPdf),
                new ReportItem("PQ線図", null, ReportCommands.VPqCurveExcel, ReportCommands.VPqCurvePdf),
            };
        }

        /// <summary>出力する案件</summary>
        public Project Project { get; }

        /// <summary>出力できる帳票</summary>
        public IList<ReportItem> Reports { get; }

        /// <summary>機器表の出力項目の設定</summary>
        public ICommand AppTableOptionCommand => ViewCommands.AppTableOption;
    }
}
