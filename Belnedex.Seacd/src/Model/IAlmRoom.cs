/*
 * Declares the per-room data used in room load calculation: identity and zone, names, size, indoor
 * design conditions, then lighting, human, other, draft and outdoor-air inputs. Nearly every
 * numeric input is a nullable decimal or int, so a room may lack any of them. Only the IDs, the
 * UID, the calculation type and category fields, the two flags and the strings have no null state.
 */
using System;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室負荷計算用データモデルのインターフェース
    /// </summary>
    public interface IAlmRoom
    {
        /// <summary>
        /// ID identifies the room and ZoneID links it to a zone. Both are plain ints.
        /// </summary>
        int ID { get; set; }

        int ZoneID { get; set; }

        string FloorName { get; set; }
        string Name { get; set; }
        string Number { get; set; }

        /// <summary>
        /// Area is held both as a text expression and as a nullable number, and nothing in this
        /// interface keeps the two in step.
        /// </summary>
        string AreaExpression { get; set; }

        decimal? Area { get; set; }

        decimal? FloorHeight { get; set; }

        decimal? CeilingHeight { get; set; }

        decimal? Volume { get; set; }

        int? RoomCount { get; set; }

        int AirconCalcType { get; set; }

        /// <summary>
        /// Indoor conditions are referenced by an int room ID and by a Guid, followed by the room's
        /// own summer and winter values.
        /// </summary>
        int IndoorConditionRoomID { get; set; }

        Guid IndoorConditionUID { get; set; }

        decimal? IndoorConditionSummerDB { get; set; }
        decimal? IndoorConditionSummerRH { get; set; }
        decimal? IndoorConditionSummerH { get; set; }
        decimal? IndoorConditionSummerX { get; set; }
        decimal? IndoorConditionWinterDB { get; set; }
        decimal? IndoorConditionWinterRH { get; set; }
        decimal? IndoorConditionWinterH { get; set; }
        decimal? IndoorConditionWinterX { get; set; }

        /// <summary>
        /// The lighting, human and other load groups each open with their own int room ID, separate
        /// from ID.
        /// </summary>
        int LightingLoadRoomID { get; set; }

        decimal? LightingLoadPowerConsumptionPerSquareMeter { get; set; }

        decimal? LightingLoadPowerConsumptionPerRoom { get; set; }

        decimal? LightingLoadPowerConsumptionPerUnit { get; set; }

        int? LightingLoadUnitCount { get; set; }

        int? LightingLoadType { get; set; }

        decimal? LightingLoadStandardIllumination { get; set; }

        decimal? LightingLoadPowerConsumption { get; set; }

        decimal? LightingLoadCorrectedIllumination { get; set; }

        decimal? LightingLoadcorrectionCoef { get; set; }

        int HumanLoadRoomID { get; set; }

        decimal? HumanLoadPeopleDensity { get; set; }

        decimal? HumanLoadPeopleCount { get; set; }

        decimal? HumanLoadSH { get; set; }

        decimal? HumanLoadLH { get; set; }

        int OtherLoadRoomID { get; set; }

        decimal? OtherLoadOAPowerConsumption { get; set; }

        decimal? OtherLoadOALoadRate { get; set; }

        decimal? OtherLoadLargePowerConsumption { get; set; }

        decimal? OtherLoadLargeLoadRate { get; set; }

        decimal? OtherLoadSH { get; set; }

        decimal? OtherLoadLH { get; set; }

        /// <summary>
        /// Draft loads take an int category plus separate summer and winter values for ventilation
        /// count and air volume.
        /// </summary>
        int DraftLoadSashCalcCategory { get; set; }

        decimal? DraftLoadDoorSummerVentilationCount { get; set; }

        decimal? DraftLoadDoorSummerAirVolume { get; set; }

        decimal? DraftLoadDoorWinterVentilationCount { get; set; }

        decimal? DraftLoadDoorWinterAirVolume { get; set; }

        decimal? OutdoorAirPerPpeople { get; set; }

        decimal? OutdoorAirPerRoom { get; set; }

        decimal? OutdoorAirTimes { get; set; }

        /// <summary>
        /// 換気風量。人員毎と室辺りの風量を合算したもの
        /// </summary>
        decimal? OutdoorAirPerRoomVentilation { get; set; }

        /// <summary>
        /// Design outdoor air pairs a bool flag with a nullable value.
        /// </summary>
        bool OutdoorAirDesignIsDirect { get; set; }

        decimal? OutdoorAirDesign { get; set; }

        bool OutdoorAirIsCalc { get; set; }

        decimal? OutdoorAirSummerRate { get; set; }

        decimal? OutdoorAirWinterRate { get; set; }
    }
}
