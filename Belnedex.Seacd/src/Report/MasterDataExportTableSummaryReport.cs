/*
 * Writes one worksheet per MasterDataInfo by copying a template sheet and filling it with that
 * info's records. The masterDataInfo field carries the current info from OutputSheets into
 * UpdateSheet, so UpdateSheet works only after OutputSheets has set it. DeleteTemplateSheet
 * removes the template once every copy has been made.
 */
using Belnedex.Seacd.Model;
using Belnedex.ExBook.EC;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// 機器情報メモ作成用のサマリーレポートクラス
    /// </summary>
    public class MasterDataExportTableSummaryReport : SummaryReportBase
    {
        // 出力中の機器情報
        private MasterDataInfo masterDataInfo = null;
        // 可変行を記載するテンプレートシート名
        private string TemplateSheetName = "機器数";

        /// <summary>
        /// Excel形式帳票（機器数）出力項目.
        /// </summary>
        private enum MasterDataItemKeys
        {
            /// <summary>
            /// These values are passed as item indices to the sheet's GetRow and SetValue. 最終行 is
            /// set to 999, apart from the consecutive values of the other members.
            /// </summary>
            タイトル,
            機器種類,
            カタログ年月,
            グループ,
            区分,
            機器カテゴリー,
            姿図,
            機器設置位置,
            搭載機器数50Hz,
            搭載機器数60Hz,
            最終行 = 999,
        }

        /// <summary>
        /// コンストラク. テンプレートファイル名を基にExBookとDocE2S文書を生成し、テーブルデータを構築する.
        /// </summary>
        /// <param name="templateFileName">テンプレートファイル名.</param>
        /// <returns>インスタンス.</returns>
        public MasterDataExportTableSummaryReport(PageNumber pageNumber, IReport reportBase, string templateFileName)
            : base(pageNumber, reportBase, templateFileName)
        {
        }

        public void OutputSheets(Belnedex.ExBook.EC.ExBook book, List<MasterDataInfo> dataInfos)
        {
            // Every copy is taken from this one template sheet, so it must still exist until the
            // loop ends.
            var templateSheet = book.Sheets[TemplateSheetName];
            foreach (var info in dataInfos)
            {
                // The field is set before each copy is filled, because UpdateSheet reads the
                // record list from it.
                masterDataInfo = info;
                var newSheet = book.Sheets.Copy(templateSheet, info.SheetTitle);
                UpdateSheet(newSheet);
            }
        }

        public void DeleteTemplateSheet(Belnedex.ExBook.EC.ExBook book)
        {
            // The template is found by name, so this must run after OutputSheets has finished
            // copying from it.
            book.XlBook.DelSheet(book.XlBook.SheetNo2(TemplateSheetName), 1);
        }

        public override bool UpdateSheet(ExSheet sheet)
        {
            var firstLineRow = sheet.GetRow((int)MasterDataItemKeys.機器種類);
            var lastLineRow = sheet.GetRow((int)MasterDataItemKeys.最終行);
            // The template's record area counts the rows from the first line to the last line,
            // inclusive. Example: rows 5 and 7 give 3.
            var beforeCount = lastLineRow - firstLineRow + 1;

            var afterCount = masterDataInfo.RecordList.Count();
            // Rows are only added, never removed. Example: 3 template rows and 5 records insert 2
            // rows just below the first line. With fewer records, the spare rows stay as they are.
            if (afterCount > beforeCount)
            {
                SummaryReportBase.InsertRow(sheet, firstLineRow + 1, afterCount - beforeCount);
            }

            sheet.SetValue((int)MasterDataItemKeys.タイトル, 0, 0, masterDataInfo.SheetTitle);
            // Record i goes to row offset i under each item.
            for (var i = 0; i < afterCount; i++)
            {
                var record = masterDataInfo.RecordList[i];

                sheet.SetValue((int)MasterDataItemKeys.機器種類, i, 0, record.EqTypeName);
                sheet.SetValue((int)MasterDataItemKeys.カタログ年月, i, 0, record.IssuedDate);
                sheet.SetValue((int)MasterDataItemKeys.グループ, i, 0, record.GroupName);
                sheet.SetValue((int)MasterDataItemKeys.区分, i, 0, record.Type);
                sheet.SetValue((int)MasterDataItemKeys.機器カテゴリー, i, 0, record.EqCategoryName);
                sheet.SetValue((int)MasterDataItemKeys.姿図, i, 0, record.ImageFileName);
                sheet.SetValue((int)MasterDataItemKeys.機器設置位置, i, 0, record.AcIndoorLocationType);
                sheet.SetValue((int)MasterDataItemKeys.搭載機器数50Hz, i, 0, record.Count50Hz);
                sheet.SetValue((int)MasterDataItemKeys.搭載機器数60Hz, i, 0, record.Count60Hz);
            }
            // The sheet name is set to the title after filling, and the method returns true in
            // every case.
            sheet.XlBook.SheetName = masterDataInfo.SheetTitle;
            return true;
        }
    }
}
