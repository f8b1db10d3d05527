using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>太陽高度・方位の地区</summary>
    [DataContract]
    public class SunAngleDistrict : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }
    }
}
