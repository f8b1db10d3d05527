/*
 * Wraps one Alm room entity behind IAlmRoom so the rest of the data model works with plain ints,
 * strings, decimals and flags instead of Alm entity types. Every property except
 * IndoorConditionUID reads and writes straight through to the wrapped entity. The adapter keeps no
 * copy of room data, so a change made through the adapter or through the exposed AlmRoom is seen
 * by both at once. The three enum-valued fields (air-conditioning calculation type, lighting load
 * type and sash draft calculation) are exposed as ints: getters cast the enum to its number and
 * setters turn the number back with ToEnum. Name, Area, CeilingHeight and Volume are reached
 * through a RoomEntity cast.
 */
using System;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.Stabro.AcLoad.Model;
using Belnedex.Stabro.AcLoad.Model.Entity;
using AlmRoom = Belnedex.Stabro.AcLoad.Model.Entity.Room;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// AlmRoomのアダプタークラスです。
    /// </summary>
    /// <remarks>
    /// データモデルの中でAlmモデル名称への依存を減らす目的で実装。
    /// </remarks>
    public class AlmRoomAdapterH30 : IAlmRoom
    {
        /// <summary>
        /// The one room entity all properties delegate to; it is set once in the constructor and
        /// never replaced, so an adapter stays tied to the same room for its whole life.
        /// </summary>
        private readonly AlmRoom almRoom;

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="almRoom"></param>
        public AlmRoomAdapterH30(AlmRoom almRoom)
        {
            // No null check is made here; with a null room every delegating property, and ToString
            // through Name, throws NullReferenceException on first use, while IndoorConditionUID
            // and the AlmRoom getter still work.
            this.almRoom = almRoom;
        }

        /// <summary>
        /// Hands back the very instance that was wrapped, so code needing the Alm-specific type can
        /// use it directly; edits made on it show up through this adapter's properties too.
        /// </summary>
        public AlmRoom AlmRoom
        {
            get { return this.almRoom; }
        }

        #region 部屋基本情報

        /// <summary>
        /// 部屋のIDを取得、または設定します。
        /// </summary>
        /// <remarks>
        /// DB上では自動採番だが、アプリでコードを取得する場合は
        /// 自動採番前にIDの設定が必要なのでプロパティを用意した。
        /// </remarks>
        public int ID
        {
            get { return this.almRoom.ID; }

            set { this.almRoom.ID = value; }
        }

        /// <summary>
        /// ゾーンIDを取得、または設定します。
        /// </summary>
        public int ZoneID
        {
            get { return this.almRoom.ZoneID; }

            set { this.almRoom.ZoneID = value; }
        }

        /// <summary>
        /// フロア名。
        /// </summary>
        public string FloorName
        {
            get { return this.almRoom.FloorName; }

            set { this.almRoom.FloorName = value; }
        }

        /// <summary>
        /// 部屋名称。
        /// </summary>
        public string Name
        {
            // The cast selects the member as declared on RoomEntity, which matters if Room
            // declares its own member of the same name; it throws InvalidCastException should the
            // wrapped object not be a RoomEntity.
            get { return ((RoomEntity)this.almRoom).Name; }

            set { ((RoomEntity)this.almRoom).Name = value; }
        }

        /// <summary>
        /// 部屋番号。
        /// </summary>
        public string Number
        {
            get { return this.almRoom.Number; }

            set { this.almRoom.Number = value; }
        }

        /// <summary>
        /// 面積入力による部屋面積の計算式。
        /// </summary>
        public string AreaExpression
        {
            // Stored as raw text; the adapter neither evaluates the expression nor keeps it in
            // step with Area, so a caller changing one must set the other itself.
            get { return this.almRoom.AreaExpression; }

            set { this.almRoom.AreaExpression = value; }
        }

        /// <summary>
        /// 面積。
        /// </summary>
        public decimal? Area
        {
            // Nullable values pass through unchanged in both directions: null clears the entity's
            // value, and no rounding or range check is applied here; the same holds for every
            // decimal? and int? property below.
            get { return ((RoomEntity)this.almRoom).Area; }

            set { ((RoomEntity)this.almRoom).Area = value; }
        }

        /// <summary>
        /// FL高さ。
        /// </summary>
        public decimal? FloorHeight
        {
            get { return this.almRoom.FloorHeight; }

            set { this.almRoom.FloorHeight = value; }
        }

        /// <summary>
        /// CH高さ。
        /// </summary>
        public decimal? CeilingHeight
        {
            get { return ((RoomEntity)this.almRoom).CeilingHeight; }

            set { ((RoomEntity)this.almRoom).CeilingHeight = value; }
        }

        /// <summary>
        /// 容積。
        /// </summary>
        public decimal? Volume
        {
            // Stored as given; the adapter never recomputes Volume from Area and CeilingHeight, so
            // changing either of those leaves Volume as it was.
            get { return ((RoomEntity)this.almRoom).Volume; }

            set { ((RoomEntity)this.almRoom).Volume = value; }
        }

        /// <summary>
        /// 室数入力。
        /// </summary>
        public int? RoomCount
        {
            // Null leaves the count unset on the entity; zero is stored as zero and is not turned
            // into null.
            get { return this.almRoom.RoomCount; }

            set { this.almRoom.RoomCount = value; }
        }

        /// <summary>
        /// 空調計算種類。
        /// </summary>
        /// <remarks>
        /// データ仕様的に0（均等）と1（非均等）のブールで取得、設定することとなっているが
        /// 解釈しやすいように列挙型にした。
        /// </remarks>
        public int AirconCalcType
        {
            // The interface exposes the enum as its underlying int; for example, if the entity
            // holds the member whose value is 1, callers read 1, so code above this adapter never
            // names the Alm enum type.
            get { return (int)this.almRoom.AirconCalcType; }

            set
            {
                // The incoming number is converted with ToEnum before storing; no check is made
                // here, so what happens for a number that no member defines is left to ToEnum.
                AirconCalcType convert = value.ToEnum<AirconCalcType>();
                this.almRoom.AirconCalcType = convert;
            }
        }

        #endregion

        #region 室内条件

        /// <summary>
        /// 室内条件部屋ID。
        /// </summary>
        public int IndoorConditionRoomID
        {
            // Each load section has its own room ID on the entity (indoor condition, lighting,
            // human, other); these are separate values, and setting ID does not change any of
            // them.
            get { return this.almRoom.IndoorConditionRoomID; }

            set { this.almRoom.IndoorConditionRoomID = value; }
        }

        /// <summary>
        /// The only member not backed by the entity: its value lives in this adapter alone, so it
        /// starts at default(Guid) for each new adapter, is not visible through AlmRoom, and is
        /// lost if another adapter is created over the same room.
        /// </summary>
        public Guid IndoorConditionUID { get; set; }

        /// <summary>
        /// 室内条件夏期乾球温度。
        /// </summary>
        public decimal? IndoorConditionSummerDB
        {
            // Summer and winter conditions are independent fields; the adapter derives no humidity
            // from temperature and no season from the other.
            get { return this.almRoom.IndoorConditionSummerDB; }

            set { this.almRoom.IndoorConditionSummerDB = value; }
        }

        /// <summary>
        /// 室内条件夏期相対湿度。
        /// </summary>
        public decimal? IndoorConditionSummerRH
        {
            get { return this.almRoom.IndoorConditionSummerRH; }

            set { this.almRoom.IndoorConditionSummerRH = value; }
        }

        /// <summary>
        /// 室内条件夏期絶対湿度。
        /// </summary>
        public decimal? IndoorConditionSummerH
        {
            get { return this.almRoom.IndoorConditionSummerH; }

            set { this.almRoom.IndoorConditionSummerH = value; }
        }

        /// <summary>
        /// 室内条件夏期SHF。
        /// </summary>
        public decimal? IndoorConditionSummerX
        {
            get { return this.almRoom.IndoorConditionSummerX; }

            set { this.almRoom.IndoorConditionSummerX = value; }
        }

        /// <summary>
        /// 室内条件冬期乾球温度。
        /// </summary>
        public decimal? IndoorConditionWinterDB
        {
            get { return this.almRoom.IndoorConditionWinterDB; }

            set { this.almRoom.IndoorConditionWinterDB = value; }
        }

        /// <summary>
        /// 室内条件冬期相対湿度。
        /// </summary>
        public decimal? IndoorConditionWinterRH
        {
            get { return this.almRoom.IndoorConditionWinterRH; }

            set { this.almRoom.IndoorConditionWinterRH = value; }
        }

        /// <summary>
        /// 室内条件冬期絶対湿度。
        /// </summary>
        public decimal? IndoorConditionWinterH
        {
            get { return this.almRoom.IndoorConditionWinterH; }

            set { this.almRoom.IndoorConditionWinterH = value; }
        }

        /// <summary>
        /// 室内条件冬期SHF。
        /// </summary>
        public decimal? IndoorConditionWinterX
        {
            get { return this.almRoom.IndoorConditionWinterX; }

            set { this.almRoom.IndoorConditionWinterX = value; }
        }

        #endregion

        #region 照明負荷

        /// <summary>
        /// 照明負荷部屋ID。
        /// </summary>
        public int LightingLoadRoomID
        {
            // A plain pass-through like IndoorConditionRoomID; being an int, it cannot be null,
            // unlike the load values.
            get { return this.almRoom.LightingLoadRoomID; }

            set { this.almRoom.LightingLoadRoomID = value; }
        }

        /// <summary>
        /// 照明負荷床面積当り消費電力。
        /// </summary>
        public decimal? LightingLoadPowerConsumptionPerSquareMeter
        {
            // The per-area, per-room and per-unit consumptions are stored side by side; nothing
            // here multiplies them by Area, RoomCount or LightingLoadUnitCount.
            get { return this.almRoom.LightingLoadPowerConsumptionPerSquareMeter; }

            set { this.almRoom.LightingLoadPowerConsumptionPerSquareMeter = value; }
        }

        /// <summary>
        /// 照明負荷部屋当り消費電力。
        /// </summary>
        public decimal? LightingLoadPowerConsumptionPerRoom
        {
            get { return this.almRoom.LightingLoadPowerConsumptionPerRoom; }

            set { this.almRoom.LightingLoadPowerConsumptionPerRoom = value; }
        }

        /// <summary>
        /// 照明負荷台当り消費電力。
        /// </summary>
        public decimal? LightingLoadPowerConsumptionPerUnit
        {
            get { return this.almRoom.LightingLoadPowerConsumptionPerUnit; }

            set { this.almRoom.LightingLoadPowerConsumptionPerUnit = value; }
        }

        /// <summary>
        /// 照明負荷 台数。
        /// </summary>
        public int? LightingLoadUnitCount
        {
            get { return this.almRoom.LightingLoadUnitCount; }

            set { this.almRoom.LightingLoadUnitCount = value; }
        }

        /// <summary>
        /// 照明負荷種類。
        /// </summary>
        /// <remarks>
        /// データ仕様は0（指定照度）と1（消費電力）を入力する形になっているが
        /// 列挙型で解釈したいので参照時に変換を行い、DBアクセスは変換前を通して行う。
        /// </remarks>
        public int? LightingLoadType
        {
            // Casting to int? keeps null as null, and a set member comes out as its number.
            get { return (int?)this.almRoom.LightingLoadType; }

            set
            {
                LightingLoadType? convert = null;
                // Only a non-null value is converted; for example, setting null stores a null type
                // on the entity without calling ToEnum, while setting 0 stores the member
                // converted from 0.
                if (value != null) convert = value.Value.ToEnum<LightingLoadType>();
                this.almRoom.LightingLoadType = convert;
            }
        }

        /// <summary>
        /// 照明負荷 標準照度。
        /// </summary>
        public decimal? LightingLoadStandardIllumination
        {
            get { return this.almRoom.LightingLoadStandardIllumination; }

            set { this.almRoom.LightingLoadStandardIllumination = value; }
        }

        /// <summary>
        /// 照明負荷消費電力。
        /// </summary>
        public decimal? LightingLoadPowerConsumption
        {
            get { return this.almRoom.LightingLoadPowerConsumption; }

            set { this.almRoom.LightingLoadPowerConsumption = value; }
        }

        /// <summary>
        ///  照明負荷 補正照度。
        /// </summary>
        public decimal? LightingLoadCorrectedIllumination
        {
            get { return this.almRoom.LightingLoadCorrectedIllumination; }

            set { this.almRoom.LightingLoadCorrectedIllumination = value; }
        }

        /// <summary>
        /// 照明負荷 補正係数。
        /// </summary>
        public decimal? LightingLoadcorrectionCoef
        {
            get { return this.almRoom.LightingLoadcorrectionCoef; }

            set { this.almRoom.LightingLoadcorrectionCoef = value; }
        }

        #endregion

        #region 在室者負荷

        /// <summary>
        /// 在室者負荷部屋ID。
        /// </summary>
        public int HumanLoadRoomID
        {
            get { return this.almRoom.HumanLoadRoomID; }

            set { this.almRoom.HumanLoadRoomID = value; }
        }

        /// <summary>
        /// 在室者負荷 在室密度。
        /// </summary>
        public decimal? HumanLoadPeopleDensity
        {
            get { return this.almRoom.HumanLoadPeopleDensity; }

            set { this.almRoom.HumanLoadPeopleDensity = value; }
        }

        /// <summary>
        /// 在室者負荷 人数。
        /// </summary>
        public decimal? HumanLoadPeopleCount
        {
            // The count is kept apart from HumanLoadPeopleDensity; the adapter does not compute it
            // as density times Area.
            get { return this.almRoom.HumanLoadPeopleCount; }

            set { this.almRoom.HumanLoadPeopleCount = value; }
        }

        /// <summary>
        /// 在室者負荷 SH。
        /// </summary>
        public decimal? HumanLoadSH
        {
            get { return this.almRoom.HumanLoadSH; }

            set { this.almRoom.HumanLoadSH = value; }
        }

        /// <summary>
        /// 在室者負荷 LH。
        /// </summary>
        public decimal? HumanLoadLH
        {
            get { return this.almRoom.HumanLoadLH; }

            set { this.almRoom.HumanLoadLH = value; }
        }

        #endregion

        #region その他負荷

        /// <summary>
        /// その他負荷部屋ID。
        /// </summary>
        public int OtherLoadRoomID
        {
            get { return this.almRoom.OtherLoadRoomID; }

            set { this.almRoom.OtherLoadRoomID = value; }
        }

        /// <summary>
        /// その他負荷 OA負荷消費電力。
        /// </summary>
        public decimal? OtherLoadOAPowerConsumption
        {
            // Each other-load group keeps its consumption and its load rate in separate fields; no
            // product of the two is formed here.
            get { return this.almRoom.OtherLoadOAPowerConsumption; }

            set { this.almRoom.OtherLoadOAPowerConsumption = value; }
        }

        /// <summary>
        /// その他負荷 OA負荷負荷率。
        /// </summary>
        public decimal? OtherLoadOALoadRate
        {
            get { return this.almRoom.OtherLoadOALoadRate; }

            set { this.almRoom.OtherLoadOALoadRate = value; }
        }

        /// <summary>
        /// その他負荷 動力・設備負荷消費電力。
        /// </summary>
        public decimal? OtherLoadLargePowerConsumption
        {
            get { return this.almRoom.OtherLoadLargePowerConsumption; }

            set { this.almRoom.OtherLoadLargePowerConsumption = value; }
        }

        /// <summary>
        /// その他負荷 動力・設備負荷負荷率。
        /// </summary>
        public decimal? OtherLoadLargeLoadRate
        {
            get { return this.almRoom.OtherLoadLargeLoadRate; }

            set { this.almRoom.OtherLoadLargeLoadRate = value; }
        }

        /// <summary>
        /// その他負荷 SH。
        /// </summary>
        public decimal? OtherLoadSH
        {
            get { return this.almRoom.OtherLoadSH; }

            set { this.almRoom.OtherLoadSH = value; }
        }

        /// <summary>
        /// その他負荷 LH。
        /// </summary>
        public decimal? OtherLoadLH
        {
            get { return this.almRoom.OtherLoadLH; }

            set { this.almRoom.OtherLoadLH = value; }
        }

        #endregion

        #region すきま風負荷

        /// <summary>
        /// すきま風負荷 窓の計算方法。
        /// </summary>
        public int DraftLoadSashCalcCategory
        {
            // Same int mapping as AirconCalcType, but for SashDraftCalcType; the value is
            // non-nullable, so it always reads back as a number.
            get { return (int)this.almRoom.DraftLoadSashCalcCategory; }

            set
            {
                // Converted with ToEnum before storing, with no range check in the adapter.
                SashDraftCalcType convert = value.ToEnum<SashDraftCalcType>();
                this.almRoom.DraftLoadSashCalcCategory = convert;
            }
        }

        /// <summary>
        /// すきま風負荷 扉 夏換気回数。
        /// </summary>
        public decimal? DraftLoadDoorSummerVentilationCount
        {
            // Ventilation count and air volume for each season are kept separately; setting one
            // does not update the other.
            get { return this.almRoom.DraftLoadDoorSummerVentilationCount; }

            set { this.almRoom.DraftLoadDoorSummerVentilationCount = value; }
        }

        /// <summary>
        /// すきま風負荷 扉 夏風量。
        /// </summary>
        public decimal? DraftLoadDoorSummerAirVolume
        {
            get { return this.almRoom.DraftLoadDoorSummerAirVolume; }

            set { this.almRoom.DraftLoadDoorSummerAirVolume = value; }
        }

        /// <summary>
        /// すきま風負荷 扉 冬換気回数。
        /// </summary>
        public decimal? DraftLoadDoorWinterVentilationCount
        {
            get { return this.almRoom.DraftLoadDoorWinterVentilationCount; }

            set { this.almRoom.DraftLoadDoorWinterVentilationCount = value; }
        }

        /// <summary>
        /// すきま風負荷 扉 冬風量。
        /// </summary>
        public decimal? DraftLoadDoorWinterAirVolume
        {
            get { return this.almRoom.DraftLoadDoorWinterAirVolume; }

            set { this.almRoom.DraftLoadDoorWinterAirVolume = value; }
        }

        #endregion

        #region 外気設計風量

        /// <summary>
        /// 外気設計風量 在室人数1人当たり。
        /// </summary>
        public decimal? OutdoorAirPerPpeople
        {
            get { return this.almRoom.OutdoorAirPerPpeople; }

            set { this.almRoom.OutdoorAirPerPpeople = value; }
        }

        /// <summary>
        /// 外気設計風量 室面積当たり。
        /// </summary>
        public decimal? OutdoorAirPerRoom
        {
            get { return this.almRoom.OutdoorAirPerRoom; }

            set { this.almRoom.OutdoorAirPerRoom = value; }
        }

        /// <summary>
        /// 外気設計風量 外気回数。
        /// </summary>
        public decimal? OutdoorAirTimes
        {
            get { return this.almRoom.OutdoorAirTimes; }

            set { this.almRoom.OutdoorAirTimes = value; }
        }

        /// <summary>
        /// 外気設計風量 室換気風量。
        /// </summary>
        public decimal? OutdoorAirPerRoomVentilation
        {
            get { return this.almRoom.OutdoorAirPerRoomVentilation; }

            set { this.almRoom.OutdoorAirPerRoomVentilation = value; }
        }

        /// <summary>
        /// 外気設計風量 直接入力フラグ。
        /// </summary>
        public bool OutdoorAirDesignIsDirect
        {
            // This flag and OutdoorAirDesign are stored independently; the adapter neither clears
            // nor recomputes OutdoorAirDesign when the flag changes.
            get { return this.almRoom.OutdoorAirDesignIsDirect; }

            set { this.almRoom.OutdoorAirDesignIsDirect = value; }
        }

        /// <summary>
        /// 外気設計風量 外気設計風量。
        /// </summary>
        public decimal? OutdoorAirDesign
        {
            get { return this.almRoom.OutdoorAirDesign; }

            set { this.almRoom.OutdoorAirDesign = value; }
        }

        #endregion

        #region 室外気風量

        /// <summary>
        /// 室外気風量 計算フラグフラグ。
        /// </summary>
        public bool OutdoorAirIsCalc
        {
            // A non-nullable flag passed straight through; the summer and winter rates below keep
            // their values whether or not it is set.
            get { return this.almRoom.OutdoorAirIsCalc; }

            set { this.almRoom.OutdoorAirIsCalc = value; }
        }

        /// <summary>
        /// 室外気風量 夏季 外気負荷処理比率（室換気用。）。
        /// </summary>
        public decimal? OutdoorAirSummerRate
        {
            get { return this.almRoom.OutdoorAirSummerRate; }

            set { this.almRoom.OutdoorAirSummerRate = value; }
        }

        /// <summary>
        /// 室外気風量 冬季 外気負荷処理比率（室換気用。）。
        /// </summary>
        public decimal? OutdoorAirWinterRate
        {
            get { return this.almRoom.OutdoorAirWinterRate; }

            set { this.almRoom.OutdoorAirWinterRate = value; }
        }

        #endregion

        /// <summary>
        /// Returns Name through the RoomEntity cast, so the result is null when the room has no
        /// name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
