using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>ガラス面標準日射熱取得</summary>
    [DataContract]
    public class GlassSurfaceSolarHeat : EntityUidBase
    {
        [DataMember]
        public int DistrictID { get; set; }
    }
}
