using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>見掛けの太陽高度と方位角の地区</summary>
    [DataContract]
    public class ApparentSunAngleDistrict : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }
    }
}
