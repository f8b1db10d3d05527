/*
 * Produces one count-summary sheet per data set. For each set it copies the 集計表 template sheet,
 * fills the copy with that set's maker, equipment type, catalogue date and 50 Hz and 60 Hz count
 * rows, and names it after the set's title. OutputSheets drives the process and hands the current
 * set to UpdateSheet through the outputDataInfo field, so UpdateSheet must run after that field is
 * set. DeleteTemplateSheet removes the template once all copies exist.
 */
using System.Collections.Generic;
using System.Linq;
using Belnedex.EqDataModel;
using Belnedex.ExBook.EC;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// 集計表「集計表」 
    /// </summary>
    public class AppCountSummaryReport : SummaryReportBase
    {
        #region メンバー

        /// <summary>
        /// Set by OutputSheets just before each UpdateSheet call. UpdateSheet reads it without a
        /// null check, so calling UpdateSheet while it is still null throws a
        /// NullReferenceException.
        /// </summary>
        AppCountSummaryDataInfo outputDataInfo = null;
        /// <summary>
        /// This one name is both the sheet that gets copied and the sheet that DeleteTemplateSheet
        /// removes.
        /// </summary>
        private string TemplateSheetName = "集計表";

        /// <summary>
        /// シート上の改ページコード：「集計表」
        /// </summary>
        private enum ItemKeys
        {
            /// <summary>タイトル</summary>
            タイトル = 0,
            /// <summary>メーカー</summary>
            メーカー = 1,
            /// <summary>機器種類</summary>
            機器種類 = 2,
            /// <summary>カタログ年月</summary>
            カタログ年月 = 3,
            /// <summary>搭載機器数50Hz</summary>
            搭載機器数50Hz = 4,
            /// <summary>搭載機器数60Hz</summary>
            搭載機器数60Hz = 5,

            /// <summary>
            /// テンプレートの最終行 999 テンプレート内の使用範囲はテンプレート定義を参照
            /// </summary>
            最終行 = 999,
        }
        #endregion

        #region public 関数

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pageNumber">ページ番号情報</param>
        /// <param name="reportBase">SeaCADレポート基本クラス</param>
        /// <param name="templateFileName">起動パスからの相対ファイル名</param>
        public AppCountSummaryReport(PageNumber pageNumber, IReport reportBase, string templateFileName) : base(pageNumber, reportBase, templateFileName)
        {
        }


        /// <summary>
        /// Book内の指定商品ごとにシートを複製し、テンプレートの「集計表」の名前変更を行う
        /// </summary>
        /// <param name="book">エクセルブック</param>
        /// <param name="dataInfos">対象商品リスト</param>
        public void OutputSheets(Belnedex.ExBook.EC.ExBook book, List<AppCountSummaryDataInfo> dataInfos)
        {
            ExSheet templateSheet = book.Sheets[TemplateSheetName];
            foreach (var info in dataInfos)
            {
                outputDataInfo = info;
                // Each copy is taken from the unfilled template and named with SheetTitle, so
                // values from one set never carry over into the next.
                var sheet = book.Sheets.Copy(templateSheet, info.SheetTitle);
                UpdateSheet(sheet);
            }
        }

        public void DeleteTemplateSheet(Belnedex.ExBook.EC.ExBook book)
        {
            // Call this only after OutputSheets, because every copy is taken from this sheet.
            book.XlBook.DelSheet(book.XlBook.SheetNo2(TemplateSheetName), 1);
        }

        /// <summary>
        /// エクセルシート更新メソッド
        /// </summary>
        /// <param name="sheet">エクセルシートクラスオブジェクト</param>
        /// <returns>更新完了状態（戻り値の意味は無い、将来への拡張のための戻り値として残してある。）</returns>
        public override bool UpdateSheet(ExSheet sheet)
        {
            int rowBegin = sheet.GetRow((int)ItemKeys.機器種類);
            int rowEnd = sheet.GetRow((int)ItemKeys.最終行);

            // Counts the template's rows inclusively: with 機器種類 on row 5 and 最終行 on row 14, there
            // are 10.
            int templateRecordCount = rowEnd - rowBegin + 1;

            int recordCount = outputDataInfo.RecordList.Count();

            // The row count only grows. With 13 records against those 10 rows, 3 rows are inserted
            // just after the first record row. Fewer records than rows insert nothing and leave
            // the spare template rows unwritten.
            if (recordCount > templateRecordCount)
            {
                InsertRow(sheet, rowBegin + 1, recordCount - templateRecordCount);
            }

            //とくに行の追加などいらないはず
            sheet.SetValue((int)ItemKeys.タイトル, 0, 0,
                           outputDataInfo.SheetTitle);

            // Record i is written i rows below each key, so the RecordList order is the printed
            // order. Null counts are passed to SetValue as they are.
            for (int i = 0; i < recordCount; i++)
            {
                var record = outputDataInfo.RecordList[i];
                sheet.SetValue((int)ItemKeys.メーカー, i, 0,
                               record.MakerName);
                sheet.SetValue((int)ItemKeys.機器種類, i, 0,
                               record.EqTypeName);
                sheet.SetValue((int)ItemKeys.カタログ年月, i, 0,
                               record.IssuedDate);
                sheet.SetValue((int)ItemKeys.搭載機器数50Hz, i, 0,
                               record.Count50Hz);
                sheet.SetValue((int)ItemKeys.搭載機器数60Hz, i, 0,
                               record.Count60Hz);
            }

            //シートにタイトルをつける
            sheet.XlBook.SheetName = outputDataInfo.SheetTitle;

            // Always true; the result carries no status.
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Describes one output sheet: its title, its rows, and an AcApplianceExists flag that the code
    /// here never reads.
    /// </summary>
    public class AppCountSummaryDataInfo
    {
        public string SheetTitle { get; set; }
        public bool AcApplianceExists { get; set; }
        public List<AppCountSummaryDataRecord> RecordList { get; set; }
    }

    /// <summary>
    /// One printed row. The two counts are nullable decimals and are written unchanged.
    /// </summary>
    public class AppCountSummaryDataRecord
    {
        public string MakerName { get; set; }
        public string EqTypeName { get; set; }
        public string IssuedDate { get; set; }
        public decimal? Count50Hz { get; set; }
        public decimal? Count60Hz { get; set; }
    }


}
