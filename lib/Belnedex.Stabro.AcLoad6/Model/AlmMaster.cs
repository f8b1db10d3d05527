using System.Collections.Generic;
using Belnedex.Stabro.AcLoad6.Model.Entity;

namespace Belnedex.Stabro.AcLoad6.Model
{
    /// <summary>
    /// 負荷計算の定数マスター（AlmConstantData.json）。
    /// </summary>
    public class AlmMaster
    {
        public List<IndoorCondition> IndoorConditions { get; set; } = new List<IndoorCondition>();

        public List<LightingPowerConsumption> LightingPowerConsumptions { get; set; } = new List<LightingPowerConsumption>();

        public List<OfficeMachinePowerConsumption> OfficeMachinePowerConsumptions { get; set; } = new List<OfficeMachinePowerConsumption>();

        public List<DesignDistrict> DesignDistricts { get; set; } = new List<DesignDistrict>();

        public List<OutdoorCondition> OutdoorConditions { get; set; } = new List<OutdoorCondition>();

        public List<UndergroundTemp> UndergroundTemps { get; set; } = new List<UndergroundTemp>();

        public List<SunAngleDistrict> SunAngleDistricts { get; set; } = new List<SunAngleDistrict>();

        public List<SunAngle> SunAngles { get; set; } = new List<SunAngle>();

        public List<ApparentSunAngleDistrict> ApparentSunAngleDistricts { get; set; } = new List<ApparentSunAngleDistrict>();

        public List<ApparentSunAngle> ApparentSunAngles { get; set; } = new List<ApparentSunAngle>();

        public List<EtdDistrict> EtdDistricts { get; set; } = new List<EtdDistrict>();

        public List<Etd> Etds { get; set; } = new List<Etd>();

        public List<GlassSurfaceSolarHeatDistrict> GlassSurfaceSolarHeatDistricts { get; set; } = new List<GlassSurfaceSolarHeatDistrict>();

        public List<GlassSurfaceSolarHeat> GlassSurfaceSolarHeats { get; set; } = new List<GlassSurfaceSolarHeat>();
    }
}
