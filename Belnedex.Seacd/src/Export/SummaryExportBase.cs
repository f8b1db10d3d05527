using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.IO;
using System.Windows;
using Belnedex.Seacd.Command;

using System.ComponentModel;

namespace Belnedex.Seacd.Export {
    /// <summary>
    /// 集計出力用の抽象クラス
    /// </summary>
    public abstract class SummaryExportBase {

        /// <summary>
        /// Excel[xlsx]出力処理
        /// </summary>
        /// <param name="destFilePath">コピー先ファイルパス</param>
        /// <param name="tempFilePath">テンプレートファイルパス</param>
        abstract public void CreateExcel(string destFilePath, string tempFilePath);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SummaryExportBase(
            string templateFileName, 
            ModelConstants.ExportTypes exportType, 
            string extensionName) {
            // TemplateFilePath is fixed here from the shared template folder and the given file
            // name, so a subclass only names its template file; the path is not checked for
            // existence at construction.
            TemplateFilePath = Path.Combine(ExportCommands.exportTemplateDirPath, templateFileName);
            ExportType = exportType;
            // ExtensionName is stored as given, with no leading dot added or removed.
            ExtensionName = extensionName;
        }
        /// <summary>
        /// テンプレートファイルパス
        /// </summary>
        public string TemplateFilePath { get; }
        /// <summary>
        /// 集計種別
        /// </summary>
        public ModelConstants.ExportTypes ExportType { get; }
        /// <summary>
        /// 集計種別名
        /// </summary>
        public string Title { get { return ExportType.DisplayName(); } }
        /// <summary>
        /// 拡張子
        /// </summary>
        public string ExtensionName { get; }
        /// <summary>
        /// エラー有無
        /// </summary>
        public bool IsError { get; set; }
        /// <summary>
        /// メッセージボックスタイトルキャプション
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// メッセージボックス内容
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// ExcelCreatorオブジェクト
        /// </summary>
        public ExcelCreator6.XlsxCreator Xlsx { get; set; }

        /// <summary>
        /// メッセージボックスを表示
        /// </summary>
        public void ShowMessage() {
            // Shows ErrorMessage with Caption as a warning with an OK button; both come from the
            // settable properties, so they are expected to be filled when an export fails,
            // typically together with IsError.
            MessageBox.Show(ErrorMessage, Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

    }
}
