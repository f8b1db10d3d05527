/*
 * Holds an elevator machine room's inputs and results for special ventilation, and computes the
 * required supply airflow from the room's heat generation and its temperature limits. Calculation
 * writes MidSeasonOutdoorTemperature from the project's cooling design dry-bulb, then
 * CalcNecessaryVentilationVolume reads it together with MaxAllowableTemperature and
 * CalorificValuePerElevator. These steps use the same formula as the electrical room class. Two
 * setters clamp their input before recording it: heat per elevator to the range 0.00–999999.99,
 * and required airflow to at most 999999999, with zero or below becoming null. Every setter goes
 * through DoRecordServer.SetNewValue instead of writing the field directly.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

#nullable enable
#pragma warning disable CS8618 // Non-nullable field is uninitialized.

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 特機換気（エレベータ機械室）のエレベータ機械室情報
    /// </summary>
    [SuppressMessage("Style", "IDE1006:命名スタイル", Justification = "<保留中>", Scope = "member")]
    [DataContract]
    public class SpecialVentilationElevatorRoomInfo : EntityBase
    {
        #region 初期化

        /// <summary>最大許容温度デフォルト値</summary>
        private const decimal DefaultMaxAllowableTemperature = 40.0M;

        /// <summary>冷房装置併置係数</summary>
        public const decimal CoolingSystemCombinedFactor = 0.8M;

        /// <summary>[A130]室当たりの発熱量[kW]最大値</summary>
        private const decimal MaxCalorificValuePerElevator = 999999.99M;

        /// <summary>[A130]室当たりの発熱量[kW]最小値</summary>
        public const decimal MinCalorificValuePerElevator = 0.00M;

        /// <summary>必要換気量上限値</summary>
        private const decimal MaxNecessaryVentilationVolume = 999999999M;

        /// <summary>必要換気量下限値</summary>
        private const decimal MinNecessaryVentilationVolume = 0M;

        /// <summary>動力から熱への換算係数</summary>
        public const decimal PowerToHeatConversionFactor = 0.00116M;

        /// <summary>起動台数補正係数デフォルト値</summary>
        public const decimal DefaultStartupFrequencyFactor = 0.025M;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpecialVentilationElevatorRoomInfo()
        {
            // The constructor and OnDeserializing call the same Initialize, which currently sets
            // nothing.
            Initialize(default);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// デシリアライズ時処理
        /// </summary>
        /// <param name="context"></param>
        /// <returns>None.</returns>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Deserialization skips the constructor and field initializers, so defaults such as 40
            // ℃, a correction factor of 0.025 and one unit apply only to constructed instances.
            Initialize(context);
        }

        /// <summary>
        /// デシリアライズ時処理（デシリアライズ完了時）
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// [A119]最大許容温度[℃]
        /// </summary>
        [DataMember]
        public decimal? MaxAllowableTemperature
        {
            get => this.maxAllowableTemperature;
            // The new value, the current value and two assignment delegates are passed to
            // DoRecordServer.SetNewValue; the field changes through those delegates.
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.maxAllowableTemperature, obj => this.maxAllowableTemperature = obj, obj => this.maxAllowableTemperature = obj));
        }
        /// <summary>
        /// Default 40 ℃ for a newly constructed instance; a null value is read as 0 in the airflow
        /// formula.
        /// </summary>
        private decimal? maxAllowableTemperature = DefaultMaxAllowableTemperature;

        /// <summary>
        /// [A129]冷房装置の有無
        /// </summary>
        [DataMember]
        public bool IsEquipedwithAC
        {
            get => this.isEquipedwithAC;
            set => DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isEquipedwithAC, obj => this.isEquipedwithAC = obj, obj => this.isEquipedwithAC = obj));
        }
        /// <summary>
        /// Selects whether SetMidSeasonOutdoorTemperature scales the design outdoor temperature by
        /// CoolingSystemCombinedFactor.
        /// </summary>
        private bool isEquipedwithAC;

        /// <summary>
        /// [A140]中間期における外気温度[℃]
        /// </summary>
        [DataMember]
        public decimal? MidSeasonOutdoorTemperature
        {
            get => this.midSeasonOutdoorTemperature;
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.midSeasonOutdoorTemperature, obj => this.midSeasonOutdoorTemperature = obj, obj => this.midSeasonOutdoorTemperature = obj));
        }
        /// <summary>
        /// Overwritten by SetMidSeasonOutdoorTemperature on each Calculation run.
        /// </summary>
        private decimal? midSeasonOutdoorTemperature = 0.0M;

        /// <summary>
        /// [A136]入力方法有無
        /// </summary>
        [DataMember]
        public bool IsInputCalorificValue
        {
            get => this.isInputCalorificValue;
            set => DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isInputCalorificValue, obj => this.isInputCalorificValue = obj, obj => this.isInputCalorificValue = obj));
        }
        private bool isInputCalorificValue;

        /// <summary>
        /// [A130]室当たりの発熱量[kW]
        /// </summary>
        [DataMember]
        public decimal? CalorificValuePerElevator
        {
            get => this.calorificValuePerElevator;
            // Clamps non-null input before it is recorded, so the recorded value is never outside
            // the range 0.00–999999.99.
            set
            {
                // Null skips clamping and is recorded as null, and the airflow formula later reads
                // it as 0.
                if (value != null)
                {
                    // For example, 1,000,000 is recorded as 999999.99, and the exact maximum also
                    // takes this branch.
                    if (value >= MaxCalorificValuePerElevator)
                    {
                        value = MaxCalorificValuePerElevator;
                    }
                    else if (value <= MinCalorificValuePerElevator)
                    {
                        // Negative input such as −5 is recorded as 0.00, which then yields zero
                        // airflow and a null result.
                        value = MinCalorificValuePerElevator;
                    }
                }
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.calorificValuePerElevator, obj => this.calorificValuePerElevator = obj, obj => this.calorificValuePerElevator = obj));
            }
        }
        /// <summary>
        /// Heat per elevator in kW, used as the numerator input of CalcNecessaryVentilationVolume.
        /// </summary>
        private decimal? calorificValuePerElevator = 0.00M;

        /// <summary>
        /// [A132]積載荷重[kg]
        /// </summary>
        [DataMember]
        public decimal? LoadingCapacity
        {
            get => this.loadingCapacity;
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.loadingCapacity, obj => this.loadingCapacity = obj, obj => this.loadingCapacity = obj));
        }
        private decimal? loadingCapacity;

        /// <summary>
        /// [A133]定格速度[m/min]
        /// </summary>
        [DataMember]
        public decimal? RatedSpeed
        {
            get => this.ratedSpeed;
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.ratedSpeed, obj => this.ratedSpeed = obj, obj => this.ratedSpeed = obj));
        }
        private decimal? ratedSpeed;

        /// <summary>
        /// [A134]起動台数補正係数
        /// </summary>
        [DataMember]
        public decimal? StartupFrequencyFactor
        {
            get => this.startupFrequencyFactor;
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.startupFrequencyFactor, obj => this.startupFrequencyFactor = obj, obj => this.startupFrequencyFactor = obj));
        }
        /// <summary>
        /// Starts at DefaultStartupFrequencyFactor, 0.025, for a newly constructed instance.
        /// </summary>
        private decimal? startupFrequencyFactor = DefaultStartupFrequencyFactor;

        /// <summary>
        /// [A135]台数
        /// </summary>
        [DataMember]
        public int? Units
        {
            get => this.units;
            set => DoRecordServer.SetNewValue(new DoRecordValue<int?>(value, this.units, obj => this.units = obj, obj => this.units = obj));
        }
        /// <summary>
        /// A newly constructed instance starts with one unit.
        /// </summary>
        private int? units = 1;

        /// <summary>
        /// [A141]必要給気量[m3/h]
        /// </summary>
        [DataMember]
        public decimal? NecessaryVentilationVolume
        {
            get => this.necessaryVentilationVolume;
            // Clamps non-null input at the top of the range and turns zero or negative values into
            // null, so a stored non-null value lies in the range from above 0 up to 999999999.
            set
            {
                if (value.HasValue)
                {
                    if (value >= MaxNecessaryVentilationVolume)
                    {
                        // For example, 1,500,000,000 is recorded as 999999999.
                        value = MaxNecessaryVentilationVolume;
                    }
                    else if (value <= MinNecessaryVentilationVolume)
                    {
                        // Zero or below becomes null rather than 0, matching the null that
                        // CalcNecessaryVentilationVolume produces for non-positive results.
                        value = default;
                    }
                }
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.necessaryVentilationVolume, obj => this.necessaryVentilationVolume = obj, obj => this.necessaryVentilationVolume = obj));
            }
        }
        private decimal? necessaryVentilationVolume;

        #endregion

        /// <summary>
        /// 中間期における外気温度を計算する
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="elevatorRoomInfo">エレベーター機械室計算情報</param>
        public static void SetMidSeasonOutdoorTemperature(Project project, SpecialVentilationElevatorRoomInfo elevatorRoomInfo)
        {
            // With cooling equipment, the cooling daily maximum dry-bulb is multiplied by 0.8;
            // without it, the value is copied as is.
            if (elevatorRoomInfo.IsEquipedwithAC)
            {
                var baseValue = project.BuildingInfo.OutdoorCondition.CoolingDailyMax.DB;

                // For example, DB = 35 gives 28.0, passed to MathUtilities.RoundUp with 1.
                elevatorRoomInfo.MidSeasonOutdoorTemperature = MathUtilities.RoundUp(baseValue * CoolingSystemCombinedFactor, 1);
            }
            else
            {
                elevatorRoomInfo.MidSeasonOutdoorTemperature = project.BuildingInfo.OutdoorCondition.CoolingDailyMax.DB;
            }
        }

        /// <summary>
        /// 必要給気量[m3/h]を計算する
        /// </summary>
        /// <param name="elevatorRoomInfo">エレベーター機械室計算情報</param>
        public static void CalcNecessaryVentilationVolume(SpecialVentilationElevatorRoomInfo elevatorRoomInfo)
        {
            // Air factor 1.20 times the allowed temperature rise, with null read as 0; for
            // example, 40 and 28 give 14.4.
            var baseValue = 1.20M * ((elevatorRoomInfo.MaxAllowableTemperature ?? 0.0M) - (elevatorRoomInfo.MidSeasonOutdoorTemperature ?? 0.0M));
            decimal? calculateResult;
            // A zero divisor, when both temperatures are equal, yields null instead of a division.
            if (baseValue == 0)
            {
                calculateResult = default;
            }
            else
            {
                // For example, 10 kW over 14.4 gives 3600 × 10 / 14.4 = 2500 m3/h before
                // MathUtilities.RoundUp with 0.
                calculateResult = MathUtilities.RoundUp(3600 * (elevatorRoomInfo.CalorificValuePerElevator ?? 0.0M) / baseValue, 0);
            }

            // Results of zero or below, for example a mid-season temperature above the maximum,
            // become null; a null result stays null because the comparison is false.
            if (calculateResult <= 0)
            {
                calculateResult = default;
            }

            // Assigned through the clamping setter, so anything at or above 999999999 is capped
            // there.
            elevatorRoomInfo.NecessaryVentilationVolume = calculateResult;
        }

        /// <summary>
        /// エレベーター機械室.計算情報算出
        /// </summary>
        /// <param name="project">対象プロジェクト</param>
        /// <param name="elevatorRoomInfo">エレベーター機械室.計算情報</param>
        public static void Calculation(Project project, SpecialVentilationElevatorRoomInfo? elevatorRoomInfo)
        {
            // A null room info leaves everything unchanged; otherwise the order matters because
            // the second step reads the temperature written by the first.
            if (elevatorRoomInfo != null)
            {
                // [A140]中間期における外気温度[℃]
                SpecialVentilationElevatorRoomInfo.SetMidSeasonOutdoorTemperature(project, elevatorRoomInfo);
                // [A141]必要給気量[m3/h]
                SpecialVentilationElevatorRoomInfo.CalcNecessaryVentilationVolume(elevatorRoomInfo);
            }
        }
    }
}
