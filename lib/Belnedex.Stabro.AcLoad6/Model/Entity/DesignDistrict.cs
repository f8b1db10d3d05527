using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad6.Model.Entity
{
    /// <summary>設計用の地区（屋外条件と各地区データの組合せ）</summary>
    [DataContract]
    public class DesignDistrict : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string CombinationDistrictName { get; set; }

        [DataMember]
        public int OutdoorConditionID { get; set; }

        [DataMember]
        public int UndergroundTempID { get; set; }

        [DataMember]
        public int SunAngleDistrictID { get; set; }

        [DataMember]
        public int ApparentSunAngleDistrictID { get; set; }

        [DataMember]
        public int EtdDistrictID { get; set; }

        [DataMember]
        public int GlassSurfaceSolarHeatDistrictID { get; set; }
    }
}
