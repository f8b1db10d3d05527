using System;

namespace Belnedex.Stabro.AcLoad6.Model.Entity
{
    /// <summary>室（負荷計算の入力）</summary>
    public class Room : Entity
    {
        public AirconCalcType AirconCalcType { get; set; }

        public decimal? Area { get; set; }

        public string AreaExpression { get; set; }

        public BlindOpenType BlindAt9OpenCloseType { get; set; }

        public BlindOpenType BlindOtherAt9OpenCloseType { get; set; }

        public int BlindSolarHeatValue { get; set; }

        public bool? C_IsAirCondition { get; set; }

        public bool? C_IsEnabled { get; set; }

        public decimal? CeilingHeight { get; set; }

        public decimal CeilingTempCorrectionCoefDirectInput { get; set; }

        public CeilingTempCorrectionConditionType CeilingTempCorrectionCondition { get; set; }

        public string DirectionCoefCsv { get; set; }

        public SashDraftCalcType DraftLoadSashCalcCategory { get; set; }

        public decimal? FloorHeight { get; set; }

        public string FloorName { get; set; }

        public decimal? DraftLoadDoorSummerVentilationCount { get; set; }

        public decimal? DraftLoadDoorSummerAirVolume { get; set; }

        public decimal? DraftLoadDoorWinterVentilationCount { get; set; }

        public decimal? DraftLoadDoorWinterAirVolume { get; set; }

        public Guid FloorUid { get; set; }

        public decimal? HumanLoadLH { get; set; }

        public decimal? HumanLoadPeopleCount { get; set; }

        public decimal? HumanLoadPeopleDensity { get; set; }

        public int HumanLoadRoomID { get; set; }

        public decimal? HumanLoadSH { get; set; }

        public int ID { get; set; }

        public int IndoorConditionRoomID { get; set; }

        public decimal? IndoorConditionSummerDB { get; set; }

        public decimal? IndoorConditionSummerH { get; set; }

        public decimal? IndoorConditionSummerRH { get; set; }

        public decimal? IndoorConditionSummerX { get; set; }

        public decimal? IndoorConditionWinterDB { get; set; }

        public decimal? IndoorConditionWinterH { get; set; }

        public decimal? IndoorConditionWinterRH { get; set; }

        public decimal? IndoorConditionWinterX { get; set; }

        public decimal? LightingLoadCorrectedIllumination { get; set; }

        public decimal? LightingLoadcorrectionCoef { get; set; }

        public decimal? LightingLoadPowerConsumption { get; set; }

        public decimal? LightingLoadPowerConsumptionPerRoom { get; set; }

        public decimal? LightingLoadPowerConsumptionPerSquareMeter { get; set; }

        public decimal? LightingLoadPowerConsumptionPerUnit { get; set; }

        public int LightingLoadRoomID { get; set; }

        public decimal? LightingLoadStandardIllumination { get; set; }

        public LightingLoadType? LightingLoadType { get; set; }

        public int? LightingLoadUnitCount { get; set; }

        public LoadValueMinusType MinusTypeSummer { get; set; }

        public LoadValueMinusType MinusTypeWinter { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public decimal? OtherLoadLargeLoadRate { get; set; }

        public decimal? OtherLoadLargePowerConsumption { get; set; }

        public decimal? OtherLoadLH { get; set; }

        public decimal? OtherLoadOALoadRate { get; set; }

        public decimal? OtherLoadOAPowerConsumption { get; set; }

        public int OtherLoadRoomID { get; set; }

        public decimal? OtherLoadSH { get; set; }

        public decimal? OutdoorAirDesign { get; set; }

        public bool OutdoorAirDesignIsDirect { get; set; }

        public bool OutdoorAirIsCalc { get; set; }

        public decimal? OutdoorAirPerPpeople { get; set; }

        public decimal? OutdoorAirPerRoom { get; set; }

        public decimal? OutdoorAirPerRoomVentilation { get; set; }

        public decimal? OutdoorAirSummerRate { get; set; }

        public decimal? OutdoorAirTimes { get; set; }

        public decimal? OutdoorAirWinterRate { get; set; }

        public int? RoomCount { get; set; }

        public decimal SHLoadCorrectionCoefSummarIntermittent { get; set; }

        public decimal SHLoadCorrectionCoefSummarMargin { get; set; }

        public decimal SHLoadCorrectionCoefSummerFun { get; set; }

        public decimal SHLoadCorrectionCoefWinterIntermittent { get; set; }

        public decimal SHLoadCorrectionCoefWinterMargin { get; set; }

        public decimal? Volume { get; set; }

        public bool WinterInnerIsCalc { get; set; }

        public int ZoneID { get; set; }
    }
}
