// One source for the R03 and R06 models: linked into Belnedex.Stabro.AcLoad7, whose namespace it takes.
using System.Collections.Generic;
using System.Runtime.Serialization;
#if ACLOAD7
using Belnedex.Stabro.AcLoad7.Model.Entity;
#else
using Belnedex.Stabro.AcLoad6.Model.Entity;
#endif

#if ACLOAD7
namespace Belnedex.Stabro.AcLoad7.Model
#else
namespace Belnedex.Stabro.AcLoad6.Model
#endif
{
    /// <summary>
    /// 負荷計算の定数マスター（AlmConstantData.json）。
    /// </summary>
    [DataContract]
    public class AlmMaster
    {
        [DataMember]
        public List<IndoorCondition> IndoorConditions { get; set; } = new List<IndoorCondition>();

        [DataMember]
        public List<LightingPowerConsumption> LightingPowerConsumptions { get; set; } = new List<LightingPowerConsumption>();

        [DataMember]
        public List<OfficeMachinePowerConsumption> OfficeMachinePowerConsumptions { get; set; } = new List<OfficeMachinePowerConsumption>();

        [DataMember]
        public List<DesignDistrict> DesignDistricts { get; set; } = new List<DesignDistrict>();

        [DataMember]
        public List<OutdoorCondition> OutdoorConditions { get; set; } = new List<OutdoorCondition>();

        [DataMember]
        public List<UndergroundTemp> UndergroundTemps { get; set; } = new List<UndergroundTemp>();

        [DataMember]
        public List<SunAngleDistrict> SunAngleDistricts { get; set; } = new List<SunAngleDistrict>();

        [DataMember]
        public List<SunAngle> SunAngles { get; set; } = new List<SunAngle>();

        [DataMember]
        public List<ApparentSunAngleDistrict> ApparentSunAngleDistricts { get; set; } = new List<ApparentSunAngleDistrict>();

        [DataMember]
        public List<ApparentSunAngle> ApparentSunAngles { get; set; } = new List<ApparentSunAngle>();

        [DataMember]
        public List<EtdDistrict> EtdDistricts { get; set; } = new List<EtdDistrict>();

        [DataMember]
        public List<Etd> Etds { get; set; } = new List<Etd>();

        [DataMember]
        public List<GlassSurfaceSolarHeatDistrict> GlassSurfaceSolarHeatDistricts { get; set; } = new List<GlassSurfaceSolarHeatDistrict>();

        [DataMember]
        public List<GlassSurfaceSolarHeat> GlassSurfaceSolarHeats { get; set; } = new List<GlassSurfaceSolarHeat>();
    }
}
