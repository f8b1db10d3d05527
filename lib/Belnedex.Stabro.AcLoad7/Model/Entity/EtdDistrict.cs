using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>実効温度差の地区</summary>
    [DataContract]
    public class EtdDistrict : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }
    }
}
