using System;

namespace Belnedex.Stabro.AcLoad6.Model.Entity
{
    /// <summary>設計用の地区（屋外条件と各地区データの組合せ）</summary>
    public class DesignDistrict : Entity
    {
        public int ID { get; set; }

        public string CombinationDistrictName { get; set; }

        public int OutdoorConditionID { get; set; }

        public int UndergroundTempID { get; set; }

        public int SunAngleDistrictID { get; set; }

        public int ApparentSunAngleDistrictID { get; set; }

        public int EtdDistrictID { get; set; }

        public int GlassSurfaceSolarHeatDistrictID { get; set; }
    }
}
