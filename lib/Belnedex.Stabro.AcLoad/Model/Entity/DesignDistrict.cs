// One source for the H30, R03 and R06 models: linked into Belnedex.Stabro.AcLoad6 and .AcLoad7, whose namespace it takes.
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

#if ACLOAD7
namespace Belnedex.Stabro.AcLoad7.Model.Entity
#elif ACLOAD6
namespace Belnedex.Stabro.AcLoad6.Model.Entity
#else
namespace Belnedex.Stabro.AcLoad.Model.Entity
#endif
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
