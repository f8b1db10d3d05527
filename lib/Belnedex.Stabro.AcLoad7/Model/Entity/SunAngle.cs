using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>太陽高度・方位</summary>
    [DataContract]
    public class SunAngle : EntityUidBase
    {
        [DataMember]
        public int DistrictID { get; set; }
    }
}
