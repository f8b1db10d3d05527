using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>見掛けの太陽高度と方位角</summary>
    [DataContract]
    public class ApparentSunAngle : EntityUidBase
    {
        [DataMember]
        public int DistrictID { get; set; }
    }
}
