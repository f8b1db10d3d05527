/*
 * Holds one output sheet's title, maker UID, AC-appliance flag and the records that are written as
 * its rows.
 */
using System;
using System.Collections.Generic;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// 機器情報メモの型番情報を保持するクラス
    /// </summary>
    public class MasterDataInfo
    {
        public string SheetTitle { get; set; }
        public Guid MakerUid { get; set; }
        public bool AcApplianceExists { get; set; }
        public List<MasterDataRecord> RecordList { get; set; }
    }
}
