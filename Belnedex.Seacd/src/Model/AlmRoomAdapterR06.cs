/*
 * Wraps a Stabro.AcLoad7 room entity so it can be handled through the IAlmRoom interface, with
 * almost every property reading and writing the wrapped room directly. The adapter keeps only a
 * reference, so a value set here is seen at once by any other code holding the same room, and
 * changes made elsewhere show up here on the next read. Enum-typed room members are exposed as
 * plain ints and converted back through Logic.ConvertUtilities.ToEnum on set. The indoor condition
 * UID and the four door draft values are auto-properties kept on the adapter itself and never
 * reach the room.
 */
using System;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// The room passed to the constructor is the single source for every delegating property: there
    /// is no copy, cache or validation layer, so setters store whatever value arrives, including
    /// null for the nullable members. IndoorConditionUID and the DraftLoadDoor summer and winter
    /// properties are the exceptions. They start at their default values for each new adapter and
    /// are lost when the adapter is discarded, even though the room itself lives on.
    /// </summary>
    public class AlmRoomAdapterR06 : IAlmRoom
    {
        /// <summary>
        /// ALMデータ・室状況アダプターを初期化します。
        /// </summary>
        /// <param name="almRoom">室状況の参照</param>
        public AlmRoomAdapterR06(Stabro.AcLoad7.Model.Entity.Room almRoom)
        {
            // No null check is made. With a null room the constructor succeeds, but every property
            // that touches almRoom then throws NullReferenceException, and so does ToString
            // through Name; only AlmRoom simply returns null.
            this.almRoom = almRoom;
        }

        /// <summary>
        /// Assigned only in the constructor in this class, so one adapter stays bound to one room
        /// for its whole life.
        /// </summary>
        private Stabro.AcLoad7.Model.Entity.Room almRoom;

        /// <summary>
        /// 室情報
        /// </summary>
        public Stabro.AcLoad7.Model.Entity.Room AlmRoom
        {
            get
            {
                // Returns the same room reference the adapter writes to, letting callers reach
                // members that IAlmRoom does not expose; changes made through it and through the
                // adapter's properties land on one object.
                return almRoom;
            }
        }

        /// <summary>
        /// 室情報ID
        /// </summary>
        public int ID
        {
            get
            {
                return almRoom.ID;
            }
            set
            {
                // Writes the room's own ID directly; nothing here checks for uniqueness or updates
                // other records that refer to the old value.
                almRoom.ID = value;
            }
        }

        /// <summary>
        /// 所属ゾーンID
        /// </summary>
        public int ZoneID
        {
            get
            {
                return almRoom.ZoneID;
            }
            set
            {
                // Only the number is stored; the adapter does not check that a zone with this ID
                // exists.
                almRoom.ZoneID = value;
            }
        }

        /// <summary>
        /// 室階
        /// </summary>
        public string FloorName
        {
            get
            {
                return almRoom.FloorName;
            }
            set
            {
                almRoom.FloorName = value;
            }
        }

        /// <summary>
        /// 室名称
        /// </summary>
        public string Name
        {
            get
            {
                // Name, Area, CeilingHeight and Volume are accessed through a cast to
                // CommonEntity.RoomEntity, so the member seen on that type is the one read and
                // written; the other properties use Room's members directly.
                return ((CommonEntity.RoomEntity)almRoom).Name;
            }
            set
            {
                ((CommonEntity.RoomEntity)almRoom).Name = value;
            }
        }

        /// <summary>
        /// 番号
        /// </summary>
        public string Number
        {
            get
            {
                // Kept as a string, so room numbers with leading zeros or letters pass through
                // unchanged.
                return almRoom.Number;
            }
            set
            {
                almRoom.Number = value;
            }
        }

        /// <summary>
        /// 面積式
        /// </summary>
        public string AreaExpression
        {
            get
            {
                // Kept as text alongside Area; the adapter never evaluates the expression, so
                // setting it leaves Area unchanged and the two agree only as far as callers keep
                // them so.
                return almRoom.AreaExpression;
            }
            set
            {
                almRoom.AreaExpression = value;
            }
        }

        /// <summary>
        /// 床面積
        /// </summary>
        public decimal? Area
        {
            get
            {
                return ((CommonEntity.RoomEntity)almRoom).Area;
            }
            set
            {
                ((CommonEntity.RoomEntity)almRoom).Area = value;
            }
        }

        /// <summary>
        /// 室高
        /// </summary>
        public decimal? FloorHeight
        {
            get
            {
                return almRoom.FloorHeight;
            }
            set
            {
                // FloorHeight comes from Room directly while CeilingHeight goes through
                // RoomEntity; the adapter does not compare them, so no ordering between the two
                // heights is enforced here.
                almRoom.FloorHeight = value;
            }
        }

        /// <summary>
        /// 天井高
        /// </summary>
        public decimal? CeilingHeight
        {
            get
            {
                return ((CommonEntity.RoomEntity)almRoom).CeilingHeight;
            }
            set
            {
                ((CommonEntity.RoomEntity)almRoom).CeilingHeight = value;
            }
        }

        /// <summary>
        /// 室容積
        /// </summary>
        public decimal? Volume
        {
            get
            {
                // Volume is stored, not derived: setting Area to 50 and CeilingHeight to 2.7
                // leaves Volume at its previous value, and nothing here produces 135.
                return ((CommonEntity.RoomEntity)almRoom).Volume;
            }
            set
            {
                ((CommonEntity.RoomEntity)almRoom).Volume = value;
            }
        }

        /// <summary>
        /// 室数
        /// </summary>
        public int? RoomCount
        {
            get
            {
                // Nullable, so null reaches the room as null instead of being turned into zero.
                return almRoom.RoomCount;
            }
            set
            {
                almRoom.RoomCount = value;
            }
        }

        /// <summary>
        /// 空調計算区分
        /// </summary>
        public int AirconCalcType
        {
            get
            {
                // Exposes the room's enum as its underlying int. A room holding the member whose
                // value is 2 reads back as 2, and writing 2 hands that number to
                // ConvertUtilities.ToEnum to rebuild the enum.
                return (int)almRoom.AirconCalcType;
            }
            set
            {
                // The conversion runs before the assignment, so if ToEnum throws for a number, the
                // room keeps its previous calculation type.
                Stabro.AcLoad7.Model.AirconCalcType ect = Logic.ConvertUtilities.ToEnum<Stabro.AcLoad7.Model.AirconCalcType>(value);
                almRoom.AirconCalcType = ect;
            }
        }
        /// <summary>
        /// 室内条件室ID
        /// </summary>
        public int IndoorConditionRoomID
        {
            get
            {
                return almRoom.IndoorConditionRoomID;
            }
            set
            {
                // Only the numeric room link goes to the room; the IndoorConditionUID below is
                // held by the adapter and not written to the room, so the two can disagree.
                almRoom.IndoorConditionRoomID = value;
            }
        }

        /// <summary>
        /// 室内条件UID.
        /// </summary>
        public Guid IndoorConditionUID { get; set; }

        /// <summary>
        /// 室内条件(夏):DB
        /// </summary>
        public decimal? IndoorConditionSummerDB
        {
            get
            {
                // Each season has four separate members for DB, RH, h and x. The adapter derives
                // none from another, so setting DB leaves RH, h and x as they were.
                return almRoom.IndoorConditionSummerDB;
            }
            set
            {
                almRoom.IndoorConditionSummerDB = value;
            }
        }

        /// <summary>
        /// 室内条件(夏):RH
        /// </summary>
        public decimal? IndoorConditionSummerRH
        {
            get
            {
                return almRoom.IndoorConditionSummerRH;
            }
            set
            {
                almRoom.IndoorConditionSummerRH = value;
            }
        }

        /// <summary>
        /// 室内条件(夏):h
        /// </summary>
        public decimal? IndoorConditionSummerH
        {
            get
            {
                return almRoom.IndoorConditionSummerH;
            }
            set
            {
                almRoom.IndoorConditionSummerH = value;
            }
        }

        /// <summary>
        /// 室内条件(夏):x
        /// </summary>
        public decimal? IndoorConditionSummerX
        {
            get
            {
                return almRoom.IndoorConditionSummerX;
            }
            set
            {
                almRoom.IndoorConditionSummerX = value;
            }
        }

        /// <summary>
        /// 室内条件(冬):DB
        /// </summary>
        public decimal? IndoorConditionWinterDB
        {
            get
            {
                return almRoom.IndoorConditionWinterDB;
            }
            set
            {
                almRoom.IndoorConditionWinterDB = value;
            }
        }

        /// <summary>
        /// 室内条件(冬):RH
        /// </summary>
        public decimal? IndoorConditionWinterRH
        {
            get
            {
                return almRoom.IndoorConditionWinterRH;
            }
            set
            {
                almRoom.IndoorConditionWinterRH = value;
            }
        }

        /// <summary>
        /// 室内条件(冬):h 
        /// </summary>
        public decimal? IndoorConditionWinterH
        {
            get
            {
                return almRoom.IndoorConditionWinterH;
            }
            set
            {
                almRoom.IndoorConditionWinterH = value;
            }
        }

        /// <summary>
        /// 室内条件(冬):x
        /// </summary>
        public decimal? IndoorConditionWinterX
        {
            get
            {
                return almRoom.IndoorConditionWinterX;
            }
            set
            {
                almRoom.IndoorConditionWinterX = value;
            }
        }
        /// <summary>
        /// 照明室ID
        /// </summary>
        public int LightingLoadRoomID
        {
            get
            {
                // Lighting load values per square meter, per room and per unit, plus the unit
                // count, each map to their own room member. Nothing is recomputed here, so 10
                // units at 40 W per unit does not set the per-room value to 400.
                return almRoom.LightingLoadRoomID;
            }
            set
            {
                almRoom.LightingLoadRoomID = value;
            }
        }

        /// <summary>
        /// 照明電力消費量( W / m2 )
        /// </summary>
        public decimal? LightingLoadPowerConsumptionPerSquareMeter
        {
            get
            {
                return almRoom.LightingLoadPowerConsumptionPerSquareMeter;
            }
            set
            {
                almRoom.LightingLoadPowerConsumptionPerSquareMeter = value;
            }
        }

        /// <summary>
        /// 照明電力消費量( W / 室 )
        /// </summary>
        public decimal? LightingLoadPowerConsumptionPerRoom
        {
            get
            {
                return almRoom.LightingLoadPowerConsumptionPerRoom;
            }
            set
            {
                almRoom.LightingLoadPowerConsumptionPerRoom = value;
            }
        }

        /// <summary>
        /// 照明電力消費量( W / 照明器具ユニット )
        /// </summary>
        public decimal? LightingLoadPowerConsumptionPerUnit
        {
            get
            {
                return almRoom.LightingLoadPowerConsumptionPerUnit;
            }
            set
            {
                almRoom.LightingLoadPowerConsumptionPerUnit = value;
            }
        }

        /// <summary>
        /// 照明器具ユニット個数
        /// </summary>
        public int? LightingLoadUnitCount
        {
            get
            {
                return almRoom.LightingLoadUnitCount;
            }
            set
            {
                almRoom.LightingLoadUnitCount = value;
            }
        }

        /// <summary>
        /// 照明負荷区分
        /// </summary>
        public int? LightingLoadType
        {
            get
            {
                // The room's lighting type is a nullable enum, so null is checked first. Casting a
                // null nullable enum straight to int would throw InvalidOperationException.
                if (almRoom.LightingLoadType == null)
                    return null;
                return (int)almRoom.LightingLoadType;
            }
            set
            {
                // Starts as null so that a null input clears the room's lighting type. Only a
                // non-null number is handed to ToEnum, for example 3 for the member whose value is
                // 3.
                Stabro.AcLoad7.Model.LightingLoadType? llt = null;
                if (value != null)
                    llt = Logic.ConvertUtilities.ToEnum<Stabro.AcLoad7.Model.LightingLoadType>(value.Value);
                almRoom.LightingLoadType = llt;
            }
        }

        /// <summary>
        /// 標準照度( lx )
        /// </summary>
        public decimal? LightingLoadStandardIllumination
        {
            get
            {
                return almRoom.LightingLoadStandardIllumination;
            }
            set
            {
                almRoom.LightingLoadStandardIllumination = value;
            }
        }

        /// <summary>
        /// 消費電力( W / m2 )
        /// </summary>
        public decimal? LightingLoadPowerConsumption
        {
            get
            {
                return almRoom.LightingLoadPowerConsumption;
            }
            set
            {
                almRoom.LightingLoadPowerConsumption = value;
            }
        }

        /// <summary>
        /// 器具補正照度( /lx )
        /// </summary>
        public decimal? LightingLoadCorrectedIllumination
        {
            get
            {
                return almRoom.LightingLoadCorrectedIllumination;
            }
            set
            {
                almRoom.LightingLoadCorrectedIllumination = value;
            }
        }

        /// <summary>
        /// 補正係数
        /// </summary>
        public decimal? LightingLoadcorrectionCoef
        {
            get
            {
                return almRoom.LightingLoadcorrectionCoef;
            }
            set
            {
                almRoom.LightingLoadcorrectionCoef = value;
            }
        }

        /// <summary>
        /// 人体負荷室ID
        /// </summary>
        public int HumanLoadRoomID
        {
            get
            {
                return almRoom.HumanLoadRoomID;
            }
            set
            {
                almRoom.HumanLoadRoomID = value;
            }
        }

        /// <summary>
        /// 人員密度( p / m2 )
        /// </summary>
        public decimal? HumanLoadPeopleDensity
        {
            get
            {
                // Density and head count are independent room members: a density of 0.2 on a 50 m2
                // room does not set the count to 10 here.
                return almRoom.HumanLoadPeopleDensity;
            }
            set
            {
                almRoom.HumanLoadPeopleDensity = value;
            }
        }

        /// <summary>
        /// 在室人数
        /// </summary>
        public decimal? HumanLoadPeopleCount
        {
            get
            {
                // Typed as decimal?, so fractional head counts pass through unrounded.
                return almRoom.HumanLoadPeopleCount;
            }
            set
            {
                almRoom.HumanLoadPeopleCount = value;
            }
        }

        /// <summary>
        /// 顕熱量( W / 人 )
        /// </summary>
        public decimal? HumanLoadSH
        {
            get
            {
                return almRoom.HumanLoadSH;
            }
            set
            {
                almRoom.HumanLoadSH = value;
            }
        }

        /// <summary>
        /// 潜熱量( W / 人 )
        /// </summary>
        public decimal? HumanLoadLH
        {
            get
            {
                return almRoom.HumanLoadLH;
            }
            set
            {
                almRoom.HumanLoadLH = value;
            }
        }

        /// <summary>
        /// 機器負荷室ID
        /// </summary>
        public int OtherLoadRoomID
        {
            get
            {
                // OA and large equipment capacities and their daytime rates are stored apart from
                // OtherLoadSH and OtherLoadLH. The adapter multiplies nothing, so those heat
                // values change only when set directly.
                return almRoom.OtherLoadRoomID;
            }
            set
            {
                almRoom.OtherLoadRoomID = value;
            }
        }

        /// <summary>
        /// OA機器容量( W )
        /// </summary>
        public decimal? OtherLoadOAPowerConsumption
        {
            get
            {
                return almRoom.OtherLoadOAPowerConsumption;
            }
            set
            {
                almRoom.OtherLoadOAPowerConsumption = value;
            }
        }

        /// <summary>
        /// OA昼間稼働率
        /// </summary>
        public decimal? OtherLoadOALoadRate
        {
            get
            {
                return almRoom.OtherLoadOALoadRate;
            }
            set
            {
                almRoom.OtherLoadOALoadRate = value;
            }
        }

        /// <summary>
        /// 大型機器容量( W )
        /// </summary>
        public decimal? OtherLoadLargePowerConsumption
        {
            get
            {
                return almRoom.OtherLoadLargePowerConsumption;
            }
            set
            {
                almRoom.OtherLoadLargePowerConsumption = value;
            }
        }

        /// <summary>
        /// 大型機器昼間稼働率
        /// </summary>
        public decimal? OtherLoadLargeLoadRate
        {
            get
            {
                return almRoom.OtherLoadLargeLoadRate;
            }
            set
            {
                almRoom.OtherLoadLargeLoadRate = value;
            }
        }

        /// <summary>
        /// 機器顕熱量
        /// </summary>
        public decimal? OtherLoadSH
        {
            get
            {
                return almRoom.OtherLoadSH;
            }
            set
            {
                almRoom.OtherLoadSH = value;
            }
        }

        /// <summary>
        /// 機器潜熱量
        /// </summary>
        public decimal? OtherLoadLH
        {
            get
            {
                return almRoom.OtherLoadLH;
            }
            set
            {
                almRoom.OtherLoadLH = value;
            }
        }

        /// <summary>
        /// アテミロス計算方式
        /// </summary>
        public int DraftLoadSashCalcCategory
        {
            get
            {
                // Same int round trip as AirconCalcType but with SashDraftCalcType. This room
                // member is not nullable, so the getter casts without a null check.
                return (int)almRoom.DraftLoadSashCalcCategory;
            }
            set
            {
                Stabro.AcLoad7.Model.SashDraftCalcType st =
                    Logic.ConvertUtilities.ToEnum<Stabro.AcLoad7.Model.SashDraftCalcType>(value);
                almRoom.DraftLoadSashCalcCategory = st;
            }
        }

        /// <summary>
        /// ドア開放回数(夏)
        /// </summary>
        public decimal? DraftLoadDoorSummerVentilationCount { get; set; }

        /// <summary>
        /// ドア開放時間(夏)
        /// </summary>
        public decimal? DraftLoadDoorSummerAirVolume { get; set; }

        /// <summary>
        /// ドア開放回数(冬)
        /// </summary>
        public decimal? DraftLoadDoorWinterVentilationCount { get; set; }

        /// <summary>
        /// ドア開放時間(冬)
        /// </summary>
        public decimal? DraftLoadDoorWinterAirVolume { get; set; }

        /// <summary>
        /// 外気取入量( m3 / 人h)
        /// </summary>
        public decimal? OutdoorAirPerPpeople
        {
            get
            {
                // The per-person, per-room and air-change outdoor air values, and the separate
                // per-room ventilation value, each map to their own room member; none is derived
                // from another in this adapter.
                return almRoom.OutdoorAirPerPpeople;
            }
            set
            {
                almRoom.OutdoorAirPerPpeople = value;
            }
        }

        /// <summary>
        /// 外気取入量( m3 / 室h )
        /// </summary>
        public decimal? OutdoorAirPerRoom
        {
            get
            {
                return almRoom.OutdoorAirPerRoom;
            }
            set
            {
                almRoom.OutdoorAirPerRoom = value;
            }
        }

        /// <summary>
        /// 外気取入量( 回数 )
        /// </summary>
        public decimal? OutdoorAirTimes
        {
            get
            {
                return almRoom.OutdoorAirTimes;
            }
            set
            {
                almRoom.OutdoorAirTimes = value;
            }
        }

        /// <summary>
        /// 外気取入量( m3 / 室h ) Ver.5.0.0.8~
        /// </summary>
        public decimal? OutdoorAirPerRoomVentilation
        {
            get
            {
                return almRoom.OutdoorAirPerRoomVentilation;
            }
            set
            {
                almRoom.OutdoorAirPerRoomVentilation = value;
            }
        }

        /// <summary>
        /// 外気取入量設計風量直接入力
        /// </summary>
        public bool OutdoorAirDesignIsDirect
        {
            get
            {
                // Passed through as stored. Any choice between the direct OutdoorAirDesign value
                // and another one is made by code that reads this flag, not here.
                return almRoom.OutdoorAirDesignIsDirect;
            }
            set
            {
                almRoom.OutdoorAirDesignIsDirect = value;
            }
        }

        /// <summary>
        /// 外気取入量設計風量
        /// </summary>
        public decimal? OutdoorAirDesign
        {
            get
            {
                return almRoom.OutdoorAirDesign;
            }
            set
            {
                almRoom.OutdoorAirDesign = value;
            }
        }

        /// <summary>
        /// 外気取入量係数計算しない
        /// </summary>
        public bool OutdoorAirIsCalc
        {
            get
            {
                // Copied with no inversion, so true here is true on the room's OutdoorAirIsCalc
                // and false is false.
                return almRoom.OutdoorAirIsCalc;
            }
            set
            {
                almRoom.OutdoorAirIsCalc = value;
            }
        }

        /// <summary>
        /// 外気取入量係数(夏)
        /// </summary>
        public decimal? OutdoorAirSummerRate
        {
            get
            {
                // Summer and winter rates are independent; setting one does not copy it to the
                // other season.
                return almRoom.OutdoorAirSummerRate;
            }
            set
            {
                almRoom.OutdoorAirSummerRate = value;
            }
        }

        /// <summary>
        /// 外気取入量係数(冬)
        /// </summary>
        public decimal? OutdoorAirWinterRate
        {
            get
            {
                return almRoom.OutdoorAirWinterRate;
            }
            set
            {
                almRoom.OutdoorAirWinterRate = value;
            }
        }

        /// <summary>
        /// 文字列にして出力します。
        /// </summary>
        public override string ToString()
        {
            // Returns whatever Name holds as seen through CommonEntity.RoomEntity, null included,
            // so list and debug displays show the room name. With a null wrapped room this throws
            // rather than returning text.
            return this.Name;
        }
    }
}
