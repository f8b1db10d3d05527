/*
 * Holds the values of one output row, written one per column. The 50 Hz and 60 Hz counts are
 * nullable decimals.
 */
using System;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// 機器情報メモの出力レコードクラス
    /// </summary>
    public class MasterDataRecord
    {
        public string EqTypeName { get; set; }
        public string IssuedDate { get; set; }

        public string GroupName { get; set; }

        public string Type { get; set; }

        public string EqCategoryName { get; set; }

        public string ImageFileName { get; set; }

        public string AcIndoorLocationType { get; set; }

        public decimal? Count50Hz { get; set; }

        public decimal? Count60Hz { get; set; }
    }
}
