using System;
using System.Collections.Generic;
using Belnedex.CommonEntity;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// ゾーン機器情報を保持するクラスです。
    /// </summary>
    public class AcLayoutZoneAppInfoContainer
    {
        /// <summary>
        /// アイテムを取得または設定します。
        /// </summary>
        public List<AcLayoutZoneAppInfo> Items { get; set; }
        /// <summary>
        /// 面を取得または設定します。
        /// </summary>
        public Floor Floor { get; set; }
    }

    /// <summary>
    /// ゾーンに対する機器
    /// </summary>
    public class AcLayoutZoneAppInfo
    {
        /// <summary>
        /// 行番号を取得または設定します。
        /// </summary>
        public Int32 RowIndex { get; set; }
        /// <summary>
        /// 系統のUUIDを取得または設定します。
        /// </summary>
        public Guid SystemUid { get; set; } = Guid.Empty;
        /// <summary>
        /// 床のUUIDを取得または設定します。
        /// </summary>
        public Guid FloorUid { get; set; } = Guid.Empty;
        /// <summary>
        /// ゾーンのUUIDを取得または設定します。
        /// </summary>
        public Guid ZoneUid { get; set; } = Guid.Empty;
        /// <summary>
        /// 機器のUUIDを取得または設定します。
        /// </summary>
        public Guid ApplianceInfoUid { get; set; } = Guid.Empty;
    }
}
