using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad6.Model.Entity
{
    /// <summary>ガラス面標準日射熱取得の地区</summary>
    [DataContract]
    public class GlassSurfaceSolarHeatDistrict : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }
    }
}
