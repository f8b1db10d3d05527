/*
 * Holds the inputs and the computed ventilation volume of an elevator machine room, with the same
 * two-step calculation as the electrical room. Calculation writes MidSeasonOutdoorTemperature from
 * the project's cooling daily maximum dry-bulb temperature. CalcVentilationVolume then divides the
 * ElevatorCalorificValue heat load by the temperature margin to write VentilationVolume. The
 * VentilationVolume and ElevatorCalorificValue setters clamp numbers to fixed ranges before
 * calling DoRecordServer.SetNewValue. Values from the calculation and from any other caller
 * therefore obey the same limits. The backing fields and their defaults are declared at the end of
 * the class.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// EVブロア機械室
    /// </summary>
    [DataContract]
    public class SpecialVentilationElevatorMachineRoom : EntityBase
    {
        #region 定数

        /// <summary>
        /// 最高許容温度のデフォルト値（40.0℃）
        /// </summary>
        private static readonly decimal
            DefaultMaxAllowableTemperature = new decimal(40);

        /// <summary>
        /// エレベータ起動頻度係数のデフォルト値（0.025）
        /// </summary>
        public static readonly decimal
            DefaultElevatorStartupFrequencyFactor = new decimal(0.025);

        /// <summary>
        /// 冷却方式複合係数（0.8）
        /// AC有りの場合、中間期屋外温度 = 最多日平均外気温[DB] × 冷却方式複合係数
        /// </summary>
        public static readonly decimal
            CoolingSystemCombinedFactor = new decimal(0.8);

        /// <summary>
        /// エレベーター機械室等の発熱量の上限値（999999.99）
        /// </summary>
        private static readonly decimal MaxElevatorCalorificValue =
            999999.99M;

        /// <summary>
        /// エレベーター機械室等の発熱量の下限値（0）
        /// </summary>
        public static readonly decimal MinElevatorCalorificValue =
            new decimal(0);

        /// <summary>
        /// 換気量の上限値（999999999）
        /// </summary>
        private static readonly decimal MaxVentilationVolume =
            new decimal(999999999);


        /// <summary>
        /// 換気量の下限値（0）
        /// </summary>
        private static readonly decimal MinVentilationVolume = decimal.Zero;

        /// <summary>
        /// kW/hからW/hに変換する係数（0.00116）
        /// </summary>
        public static readonly decimal
            PowerToHeatConversionFactor = 0.00116M;

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpecialVentilationElevatorMachineRoom()
            : base()
        {
            // Initialize is empty, so a new object's state comes only from the field initializers
            // at the end of the class (40 ℃, factor 0.025, one unit, zero heat and mid-season
            // temperature).
            Initialize(new StreamingContext());
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="context">ストリームコンテキスト</param>
        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// Calls the empty Initialize, so nothing is prepared before members are read; on
        /// DataContract deserialization the field-initializer defaults do not apply.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>
        /// 換気量
        /// </summary>
        [DataMember]
        public decimal? VentilationVolume
        {
            get
            {
                return this.ventilationVolume;
            }
            set
            {
                // Only actual numbers are clamped; null passes through to SetNewValue unchanged.
                if (value.HasValue)
                {
                    // Values at or above 999999999 are capped, and zero or negative values become
                    // null. So 0 becomes null, −5 becomes null and 1200 stays 1200, which keeps
                    // VentilationVolume either null or within (0, 999999999].
                    if (value >= MaxVentilationVolume)
                        value = MaxVentilationVolume;
                    else if (value <= MinVentilationVolume)
                        value = null;
                }
                // The same lambda is passed as both setter arguments, along with the new and the
                // current value, so whichever one DoRecordServer invokes writes the field.
                Action<decimal?> set = obj => { this.ventilationVolume = obj; };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<decimal?>(value, this.ventilationVolume, set, set));
            }
        }

        /// <summary>
        /// 最高許容温度 ℃
        /// </summary>
        [DataMember]
        public decimal? MaxAllowableTemperature
        {
            get
            {
                return this.maxAllowableTemperature;
            }
            set
            {
                Action<decimal?> set = obj => { this.maxAllowableTemperature = obj; };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<decimal?>(value, this.maxAllowableTemperature, set, set));
            }
        }

        /// <summary>
        /// AC有無（冷房有無）
        /// </summary>
        [DataMember]
        public bool IsEquipedwithAC
        {
            get
            {
                return this.isEquipedwithAC;
            }
            set
            {
                Action<bool> set = obj => { this.isEquipedwithAC = obj; };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<bool>(value, this.isEquipedwithAC, set, set));
            }
        }

        /// <summary>
        /// 中間期屋外温度 ℃
        /// </summary>
        [DataMember]
        public decimal? MidSeasonOutdoorTemperature
        {
            get
            {
                return this.midSeasonOutdoorTemperature;
            }
            set
            {
                Action<decimal?> set = obj => { this.midSeasonOutdoorTemperature = obj; };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<decimal?>(value, this.midSeasonOutdoorTemperature, set, set));
            }
        }

        /// <summary>
        /// 冷房負荷の入力有無
        /// </summary>
        [DataMember]
        public bool IsElevatorCalorificValueInput
        {
            get
            {
                return this.isElevatorCalorificValueInput;
            }
            set
            {
                Action<bool> set = obj => { this.isElevatorCalorificValueInput = obj; };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<bool>(value, this.isElevatorCalorificValueInput, set, set));
            }
        }

        /// <summary>
        /// 発熱量 kW
        /// </summary>
        [DataMember]
        public decimal? ElevatorCalorificValue
        {
            get
            {
                return this.elevatorCalorificValue;
            }
            set
            {
                // Unlike VentilationVolume, a non-positive heat value is raised to 0 rather than
                // cleared, so this field is null only when null is written.
                if (value.HasValue)
                {
                    // Example: 1234567 becomes 999999.99, −3 becomes 0, and 12.5 stays 12.5.
                    if (value >= MaxElevatorCalorificValue)
                        value = MaxElevatorCalorificValue;
                    else if (value <= MinElevatorCalorificValue)
                        value = MinElevatorCalorificValue;
                }

                Action<decimal?> set = obj => { this.elevatorCalorificValue = obj; };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<decimal?>(value, this.elevatorCalorificValue, set, set));
            }
        }

        /// <summary>
        /// エレベーター積載量 ｋｇ
        /// </summary>
        [DataMember]
        public decimal? ElevatorLoadingCapacity
        {
            get
            {
                return this.elevatorLoadingCapacity;
            }
            set
            {
                Action<decimal?> set = obj => { this.elevatorLoadingCapacity = obj; };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<decimal?>(value, this.elevatorLoadingCapacity, set, set));
            }
        }

        /// <summary>
        /// エレベーター定格速度 m/s
        /// </summary>
        [DataMember]
        public decimal? ElevatorRatedSpeed
        {
            get
            {
                return this.elevatorRatedSpeed;
            }
            set
            {
                Action<decimal?> set = obj => { this.elevatorRatedSpeed = obj; };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<decimal?>(value, this.elevatorRatedSpeed, set, set));
            }
        }

        /// <summary>
        /// エレベーター起動頻度係数
        /// </summary>
        [DataMember]
        public decimal? ElevatorStartupFrequencyFactor
        {
            get
            {
                return this.elevatorStartupFrequencyFactor;
            }
            set
            {
                Action<decimal?> set = obj => { this.elevatorStartupFrequencyFactor = obj; };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<decimal?>(value, this.elevatorStartupFrequencyFactor, set, set));
            }
        }

        /// <summary>
        /// エレベータ ユニット数
        /// </summary>
        [DataMember]
        public int? ElevatorUnits
        {
            get
            {
                return this.elevatorUnits;
            }
            set
            {
                Action<int?> set = obj => { this.elevatorUnits = obj; };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<int?>(value, this.elevatorUnits, set, set));
            }
        }

        /// <summary>
        /// 中間期屋外温度を計算
        /// </summary>
        /// <param name="project"></param>
        /// <param name="elevatorMachineRoom"></param>
        public static void SetMidSeasonOutdoorTemperature(Project project, SpecialVentilationElevatorMachineRoom elevatorMachineRoom)
        {
            // cdb is the cooling daily maximum dry-bulb temperature, and the chain is dereferenced
            // without null checks, so every link must be set.
            var cdb = project.BuildingInfo.OutdoorCondition.CoolingDailyMax.DB;
            // The literal 0.8M has the same value as CoolingSystemCombinedFactor but does not read
            // it, so changing the constant does not change this branch. With AC, cdb 32 gives 25.6
            // before RoundUp with 1; without AC, cdb is stored unchanged.
            if (elevatorMachineRoom.IsEquipedwithAC)
                elevatorMachineRoom.MidSeasonOutdoorTemperature = MathUtilities.RoundUp(cdb * 0.8M, 1);
            else
                elevatorMachineRoom.MidSeasonOutdoorTemperature = cdb;
        }

        /// <summary>
        /// 換気量を計算
        /// </summary>
        /// <param name="elevatorMachineRoom"></param>
        public static void CalcVentilationVolume(SpecialVentilationElevatorMachineRoom elevatorMachineRoom)
        {
            // Fixed factor in the denominator of 3600 × heat ÷ (1.20 × (max − mid)).
            var kwh = 1.20M;
            // A null maximum or mid-season temperature counts as 0; when the two are equal the
            // denominator is 0 and result becomes null.
            var denominator =
                kwh * (elevatorMachineRoom.MaxAllowableTemperature.GetValueOrDefault() -
                       elevatorMachineRoom.MidSeasonOutdoorTemperature.GetValueOrDefault());
            // Example: max 40, mid 25.6 and heat 3 kW give denominator 1.20 × 14.4 = 17.28, and
            // result 3600 × 3 / 17.28 = 625.
            var result = denominator == 0
                ? (decimal?)null
                : 3600 * elevatorMachineRoom.ElevatorCalorificValue.GetValueOrDefault() / denominator;

            // A rounded result of 0 or below stores null, and the setter would also turn such a
            // value into null and cap anything at or above 999999999. For a null result the lifted
            // <= is false, so RoundUp's result for null is stored.
            if (MathUtilities.RoundUp(result, 0) <= 0)
                elevatorMachineRoom.VentilationVolume = null;
            else
                elevatorMachineRoom.VentilationVolume = MathUtilities.RoundUp(result, 0);
        }

        /// <summary>
        /// SeacdProps.SpecialVentilationElevatorMachineRoomCalculation用
        /// </summary>
        /// <param name="project"></param>
        /// <param name="elevatorMachineRoom"></param>
        public static void Calculation(Project project, SpecialVentilationElevatorMachineRoom elevatorMachineRoom)
        {
            // A null room is ignored without error; project is not checked.
            if (elevatorMachineRoom != null)
            {
                // CalcVentilationVolume reads the MidSeasonOutdoorTemperature that this call has
                // just written.
                SetMidSeasonOutdoorTemperature(project, elevatorMachineRoom);
                CalcVentilationVolume(elevatorMachineRoom);
            }
        }

        #region Member

        private decimal? ventilationVolume;                 // 換気量 m3/hr
        private decimal? maxAllowableTemperature = DefaultMaxAllowableTemperature; // 最高許容温度 ℃
        private bool isEquipedwithAC;                       // AC有無（冷房有無）
        /// <summary>
        /// Until SetMidSeasonOutdoorTemperature runs, this is 0, so CalcVentilationVolume on its
        /// own uses the whole MaxAllowableTemperature as the margin, for example 40 − 0 = 40.
        /// </summary>
        private decimal? midSeasonOutdoorTemperature = new decimal(0.0); // 中間期屋外温度 ℃
        private bool isElevatorCalorificValueInput;         // 冷房負荷の入力有無
        /// <summary>
        /// Starting at 0 gives a calculation result of 0, so VentilationVolume stays null until a
        /// positive heat load is entered.
        /// </summary>
        private decimal? elevatorCalorificValue = new decimal(0.00);     // 発熱量 kW
        private decimal? elevatorLoadingCapacity;           // エレベーター積載量 ｋｇ
        private decimal? elevatorRatedSpeed;                // エレベーター定格速度 m/s
        private decimal? elevatorStartupFrequencyFactor = DefaultElevatorStartupFrequencyFactor; // エレベーター起動頻度係数
        /// <summary>
        /// Defaults to one unit; the ElevatorUnits setter applies no range.
        /// </summary>
        private int? elevatorUnits = 1; //エレベータ ユニット数 台

        #endregion
    }
}
