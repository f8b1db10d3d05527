using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>室の負荷計算結果</summary>
    [DataContract]
    public class RoomLoad : EntityUidBase
    {
        [DataMember]
        public int RoomID { get; set; }

        [DataMember]
        public LoadTotal LoadTotal { get; set; }
    }
}
