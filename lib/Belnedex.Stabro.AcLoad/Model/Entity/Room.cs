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
    /// <summary>室（負荷計算の入力）</summary>
    [DataContract]
    public class Room : RoomEntity
    {
        [DataMember]
        public AirconCalcType AirconCalcType { get; set; }
#if ACLOAD7

        [DataMember]
        public bool AllTimeAirconIsCalc { get; set; }
#endif

        [DataMember]
        public string AreaExpression { get; set; }

        [DataMember]
        public BlindOpenType BlindAt9OpenCloseType { get; set; }

        [DataMember]
        public BlindOpenType BlindOtherAt9OpenCloseType { get; set; }

        [DataMember]
        public int BlindSolarHeatValue { get; set; }

        [DataMember]
        public bool? C_IsAirCondition { get; set; }

        [DataMember]
        public decimal CeilingTempCorrectionCoefDirectInput { get; set; }

        [DataMember]
        public CeilingTempCorrectionConditionType CeilingTempCorrectionCondition { get; set; }

        [DataMember]
        public string DirectionCoefCsv { get; set; }

        [DataMember]
        public SashDraftCalcType DraftLoadSashCalcCategory { get; set; }

        [DataMember]
        public decimal? FloorHeight { get; set; }

        [DataMember]
        public string FloorName { get; set; }

#if !ACLOAD7
        [DataMember]
        public decimal? DraftLoadDoorSummerVentilationCount { get; set; }

        [DataMember]
        public decimal? DraftLoadDoorSummerAirVolume { get; set; }

        [DataMember]
        public decimal? DraftLoadDoorWinterVentilationCount { get; set; }

        [DataMember]
        public decimal? DraftLoadDoorWinterAirVolume { get; set; }

#endif
        [DataMember]
        public Guid FloorUid { get; set; }

        [DataMember]
        public decimal? HumanLoadLH { get; set; }

        [DataMember]
        public decimal? HumanLoadPeopleCount { get; set; }

        [DataMember]
        public decimal? HumanLoadPeopleDensity { get; set; }

        [DataMember]
        public int HumanLoadRoomID { get; set; }

        [DataMember]
        public decimal? HumanLoadSH { get; set; }
#if ACLOAD7

        [DataMember]
        public bool HumidificationIsCalc { get; set; }
#endif

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int IndoorConditionRoomID { get; set; }

        [DataMember]
        public decimal? IndoorConditionSummerDB { get; set; }

        [DataMember]
        public decimal? IndoorConditionSummerH { get; set; }

        [DataMember]
        public decimal? IndoorConditionSummerRH { get; set; }

        [DataMember]
        public decimal? IndoorConditionSummerX { get; set; }

        [DataMember]
        public decimal? IndoorConditionWinterDB { get; set; }

        [DataMember]
        public decimal? IndoorConditionWinterH { get; set; }

        [DataMember]
        public decimal? IndoorConditionWinterRH { get; set; }

        [DataMember]
        public decimal? IndoorConditionWinterX { get; set; }

        [DataMember]
        public decimal? LightingLoadCorrectedIllumination { get; set; }

        [DataMember]
        public decimal? LightingLoadcorrectionCoef { get; set; }

        [DataMember]
        public decimal? LightingLoadPowerConsumption { get; set; }

        [DataMember]
        public decimal? LightingLoadPowerConsumptionPerRoom { get; set; }

        [DataMember]
        public decimal? LightingLoadPowerConsumptionPerSquareMeter { get; set; }

        [DataMember]
        public decimal? LightingLoadPowerConsumptionPerUnit { get; set; }

        [DataMember]
        public int LightingLoadRoomID { get; set; }

        [DataMember]
        public decimal? LightingLoadStandardIllumination { get; set; }

        [DataMember]
        public LightingLoadType? LightingLoadType { get; set; }

        [DataMember]
        public int? LightingLoadUnitCount { get; set; }

        [DataMember]
        public LoadValueMinusType MinusTypeSummer { get; set; }

        [DataMember]
        public LoadValueMinusType MinusTypeWinter { get; set; }

        [DataMember]
        public string Number { get; set; }

        [DataMember]
        public decimal? OtherLoadLargeLoadRate { get; set; }

        [DataMember]
        public decimal? OtherLoadLargePowerConsumption { get; set; }

        [DataMember]
        public decimal? OtherLoadLH { get; set; }

        [DataMember]
        public decimal? OtherLoadOALoadRate { get; set; }

        [DataMember]
        public decimal? OtherLoadOAPowerConsumption { get; set; }

        [DataMember]
        public int OtherLoadRoomID { get; set; }

        [DataMember]
        public decimal? OtherLoadSH { get; set; }

        [DataMember]
        public decimal? OutdoorAirDesign { get; set; }

        [DataMember]
        public bool OutdoorAirDesignIsDirect { get; set; }

        [DataMember]
        public bool OutdoorAirIsCalc { get; set; }

        [DataMember]
        public decimal? OutdoorAirPerPpeople { get; set; }

        [DataMember]
        public decimal? OutdoorAirPerRoom { get; set; }

        [DataMember]
        public decimal? OutdoorAirPerRoomVentilation { get; set; }

        [DataMember]
        public decimal? OutdoorAirSummerRate { get; set; }

        [DataMember]
        public decimal? OutdoorAirTimes { get; set; }

        [DataMember]
        public decimal? OutdoorAirWinterRate { get; set; }

        [DataMember]
        public int? RoomCount { get; set; }

        [DataMember]
        public decimal SHLoadCorrectionCoefSummarIntermittent { get; set; }

        [DataMember]
        public decimal SHLoadCorrectionCoefSummarMargin { get; set; }

        [DataMember]
        public decimal SHLoadCorrectionCoefSummerFun { get; set; }

        [DataMember]
        public decimal SHLoadCorrectionCoefWinterIntermittent { get; set; }

        [DataMember]
        public decimal SHLoadCorrectionCoefWinterMargin { get; set; }

        [DataMember]
        public bool WinterInnerIsCalc { get; set; }

        [DataMember]
        public int ZoneID { get; set; }
    }
}
