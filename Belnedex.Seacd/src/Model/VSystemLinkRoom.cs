/*
 * Pairs a system UID with a room UID as a value type. Both are set only by the constructor or by
 * deserialization, and a default instance holds Guid.Empty for each.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// システムリンク室情報
    /// </summary>
    [DataContract]
    public struct VSystemLinkRoom
    {
        public VSystemLinkRoom(Guid systemUid, Guid roomUid) : this()
        {
            SystemUid = systemUid;
            RoomUid = roomUid;
        }

        /// <summary>
        /// システムUIDを取得
        /// </summary>
        [DataMember]
        public Guid SystemUid { get; private set; }

        /// <summary>
        /// 室UIDを取得
        /// </summary>
        [DataMember]
        public Guid RoomUid { get; private set; }
    }
}
