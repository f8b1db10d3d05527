/*
 * Holds an electrical room's inputs and results for special ventilation: the maximum allowable
 * temperature, whether cooling equipment is present, the heat generated per room, a transformer
 * list, and the derived mid-season outdoor temperature and required ventilation volume.
 * Calculation is the entry point. It first writes MidSeasonOutdoorTemperature from the project's
 * cooling design outdoor dry-bulb, then CalcNecessaryVentilationVolume reads that value to derive
 * the airflow, so the two calls must stay in that order. Every scalar property setter hands its
 * new value to DoRecordServer.SetNewValue instead of writing the field directly.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System.Runtime.Serialization;

#nullable enable
#pragma warning disable CS8618 // Non-nullable field is uninitialized.

namespace Belnedex.Seacd.Model
{

    /// <summary>
    /// 特機換気（電気室）の電気室情報
    /// </summary>
    [DataContract]
    public class SpecialVentilationElectricalRoomInfo : EntityBase
    {
        #region 初期化

        /// <summary>
        /// 最大許容温度デフォルト値
        /// </summary>
        private const decimal DefaultMaxAllowableTemperature = 40.0m;

        /// <summary>
        /// 冷房装置併置係数
        /// </summary>
        public const decimal CoolingSystemCombinedFactor = 0.8m;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpecialVentilationElectricalRoomInfo()
        {
            // The constructor and OnDeserializing share Initialize so that Transformers holds an
            // empty list on both creation paths.
            Initialize(default);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
            this.Transformers = new DoRecordList<SpecialVentilationElectricalRoomTransformer>();
        }

        /// <summary>
        /// デシリアライズ時処理
        /// </summary>
        /// <param name="context"></param>
        /// <returns>None.</returns>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // A data contract serializer such as DataContractSerializer skips constructors and
            // field initializers, so this hook is what gives Transformers a non-null list before
            // members are read; initial values such as the 40 ℃ default are not restored here.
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

        /// <summary>
        /// 必要換気量[m3/h]
        /// </summary>
        [DataMember]
        public decimal? NecessaryVentilationVolume
        {
            get => this.necessaryVentilationVolume;
            // The new value, the current value and two assignment delegates go to
            // DoRecordServer.SetNewValue, and the field is written through those delegates rather
            // than by this setter.
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.necessaryVentilationVolume, obj => this.necessaryVentilationVolume = obj, obj => this.necessaryVentilationVolume = obj));
        }
        private decimal? necessaryVentilationVolume;

        /// <summary>
        /// 最大許容温度[℃]
        /// </summary>
        [DataMember]
        public decimal? MaxAllowableTemperature
        {
            get => this.maxAllowableTemperature;
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.maxAllowableTemperature, obj => this.maxAllowableTemperature = obj, obj => this.maxAllowableTemperature = obj));
        }
        /// <summary>
        /// A newly constructed room starts at 40 ℃, while the two other temperature and heat fields
        /// below start at 0.0.
        /// </summary>
        private decimal? maxAllowableTemperature = DefaultMaxAllowableTemperature;

        /// <summary>
        /// 冷房装置の有無
        /// </summary>
        [DataMember]
        public bool IsEquipedwithAC
        {
            get => this.isEquipedwithAC;
            set => DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isEquipedwithAC, obj => this.isEquipedwithAC = obj, obj => this.isEquipedwithAC = obj));
        }
        private bool isEquipedwithAC;

        /// <summary>
        /// 中間期における外気温度[℃]
        /// </summary>
        [DataMember]
        public decimal? MidSeasonOutdoorTemperature
        {
            get => this.midSeasonOutdoorTemperature;
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.midSeasonOutdoorTemperature, obj => this.midSeasonOutdoorTemperature = obj, obj => this.midSeasonOutdoorTemperature = obj));
        }
        private decimal? midSeasonOutdoorTemperature = 0.0m;

        /// <summary>
        /// 室当たりの発熱量[kW]
        /// </summary>
        [DataMember]
        public decimal? CalorificValuePerRoom
        {
            get => this.calorificValuePerRoom;
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.calorificValuePerRoom, obj => this.calorificValuePerRoom = obj, obj => this.calorificValuePerRoom = obj));
        }
        private decimal? calorificValuePerRoom = 0.0m;

        /// <summary>
        /// 変圧器の入力
        /// </summary>
        [DataMember]
        public DoRecordList<SpecialVentilationElectricalRoomTransformer> Transformers { get; set; }

        /// <summary>
        /// 中間期における外気温度を計算する
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="electricalRoomInfo">電気室計算情報</param>
        public static void SetMidSeasonOutdoorTemperature(Project project, SpecialVentilationElectricalRoomInfo electricalRoomInfo)
        {
            // With cooling equipment present, the design outdoor temperature is scaled down by
            // CoolingSystemCombinedFactor; without it, the raw value is copied unchanged.
            if (electricalRoomInfo.IsEquipedwithAC)
            {
                var baseValue = project.BuildingInfo.OutdoorCondition.CoolingDailyMax.DB;

                // For example, DB = 35 gives 35 × 0.8 = 28.0, which is passed to
                // MathUtilities.RoundUp with 1.
                electricalRoomInfo.MidSeasonOutdoorTemperature = MathUtilities.RoundUp(baseValue * CoolingSystemCombinedFactor, 1);
            }
            else
            {
                electricalRoomInfo.MidSeasonOutdoorTemperature = project.BuildingInfo.OutdoorCondition.CoolingDailyMax.DB;
            }
        }

        /// <summary>
        /// 必要給気量[m3/h]を計算する
        /// </summary>
        /// <param name="electricalRoomInfo">電気室計算情報</param>
        public static void CalcNecessaryVentilationVolume(SpecialVentilationElectricalRoomInfo electricalRoomInfo)
        {
            // Air-side factor 1.20 times the temperature rise allowed, with null temperatures
            // counted as 0; for example, max 40 and mid-season 28 give 1.20 × 12 = 14.4.
            var baseValue = 1.20m * ((electricalRoomInfo.MaxAllowableTemperature ?? 0.0m) - (electricalRoomInfo.MidSeasonOutdoorTemperature ?? 0.0m));
            decimal? calculateResult;
            // Equal temperatures make the divisor zero, so the result is set to null instead of
            // dividing.
            if (baseValue == 0)
            {
                calculateResult = default;
            }
            else
            {
                // Converts kW to m3/h over the allowed temperature rise; for example, 10 kW with a
                // divisor of 14.4 gives 3600 × 10 / 14.4 = 2500.
                calculateResult = MathUtilities.RoundUp(3600 * (electricalRoomInfo.CalorificValuePerRoom ?? 0.0m) / baseValue, 0);
            }

            // A mid-season temperature above the maximum, or zero heat, yields a value of zero or
            // below, which is stored as null; a null result compares false here and stays null.
            if (calculateResult <= 0)
            {
                calculateResult = default;
            }

            electricalRoomInfo.NecessaryVentilationVolume = calculateResult;
        }

        /// <summary>
        /// 電気室.計算情報算出
        /// </summary>
        /// <param name="project">対象プロジェクト</param>
        /// <param name="electricalRoomInfo">電気室.計算情報</param>
        public static void Calculation(Project project, SpecialVentilationElectricalRoomInfo? electricalRoomInfo)
        {
            if (electricalRoomInfo != null)
            {
                // Must run first because CalcNecessaryVentilationVolume reads the
                // MidSeasonOutdoorTemperature written here.
                SetMidSeasonOutdoorTemperature(project, electricalRoomInfo);
                // 必要給気量[m3/h]
                CalcNecessaryVentilationVolume(electricalRoomInfo);
            }
        }
    }
}
