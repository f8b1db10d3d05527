using System;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 空調機レイアウト室・機器リスト情報
    /// </summary>
    public class AcLayoutRoomAppInfo
    {
        /// <summary>
        /// 行インデックス
        /// </summary>
        public int RowIndex { get; set; }
        /// <summary>
        /// 系統ユニークID
        /// </summary>
        public Guid SystemUid { get; set; } = Guid.Empty;
        /// <summary>
        /// 階ユニークID
        /// </summary>
        public Guid FloorUid { get; set; } = Guid.Empty;
        /// <summary>
        /// 室ユニークID
        /// </summary>
        public Guid RoomUid { get; set; } = Guid.Empty;
        /// <summary>
        /// 機器ユニークID
        /// </summary>
        public Guid ApplianceInfoUid { get; set; } = Guid.Empty;
    }
}
