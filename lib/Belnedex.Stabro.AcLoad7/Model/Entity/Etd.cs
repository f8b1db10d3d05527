using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>実効温度差</summary>
    [DataContract]
    public class Etd : EntityUidBase
    {
        [DataMember]
        public int DistrictID { get; set; }

        [DataMember]
        public ETDRoomTempType RoomTemp { get; set; }
    }
}
