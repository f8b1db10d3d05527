/*
 * Holds the inputs and the computed ventilation volume of an electrical room in the
 * special-ventilation calculation, together with its transformer list. Calculation is the entry
 * point. It first writes MidSeasonOutdoorTemperature from the project's cooling daily maximum
 * dry-bulb temperature. CalcVentilationVolume then reads that value, MaxAllowableTemperature and
 * RoomCalorificValue to write VentilationVolume, so the two steps must run in that order. Each
 * property setter passes its write to DoRecordServer.SetNewValue instead of assigning the field.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 電気室
    /// </summary>
    [DataContract]
    public class SpecialVentilationElectricalRoom : EntityBase
    {
        #region Members
        /// <summary>
        /// 換気量 m3/hr
        /// </summary>
        private decimal? ventilationVolume;

        /// <summary>
        /// AC有無（冷房有無）
        /// </summary>
        private bool isEquipedwithAC;

        /// <summary>
        /// 最高許容温度 ℃
        /// </summary>
        private decimal? maxAllowableTemperature = DefaultMaxAllowableTemperature;

        /// <summary>
        /// 中間期屋外温度 ℃
        /// </summary>
        private decimal? midSeasonOutdoorTemperature = 0.0M;

        /// <summary>
        /// 室の発熱量 kW
        /// </summary>
        private decimal? roomCalorificValue = 0.0M;
        #endregion

        #region 定数
        /// <summary>
        /// 最高許容温度のデフォルト値（40.0℃）
        /// </summary>
        private static readonly decimal
            DefaultMaxAllowableTemperature = new decimal(40);

        /// <summary>
        /// 冷却方式複合係数（0.8）
        /// AC有りの場合、中間期屋外温度 = 最多日平均外気温[DB] × 冷却方式複合係数
        /// </summary>
        public static readonly decimal
            CoolingSystemCombinedFactor = new decimal(0.8);
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpecialVentilationElectricalRoom()
        {
            // Shares Initialize with OnDeserializing, so Transformers holds an empty list both for
            // new objects and for deserialized ones.
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="context">ストリームコンテキスト</param>
        private void Initialize(StreamingContext context)
        {
            this.Transformers = new DoRecordList<SpecialVentilationElectricalRoomTransformer>();
        }

        /// <summary>
        /// DataContract deserialization creates the object without calling the constructor, so this
        /// hook is where Transformers gets its list on that path; field initializers such as the 40
        /// ℃ default are skipped there too.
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
                // The same lambda is passed as both setter arguments, along with the new and the
                // current value, so whichever one DoRecordServer invokes writes ventilationVolume.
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
        /// 室の発熱量 kW
        /// </summary>
        [DataMember]
        public decimal? RoomCalorificValue
        {
            get
            {
                return this.roomCalorificValue;
            }
            set
            {
                Action<decimal?> set = obj => { this.roomCalorificValue = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.roomCalorificValue, set, set));
            }
        }

        /// <summary>
        /// 変圧器リスト
        /// </summary>
        [DataMember]
        public DoRecordList<SpecialVentilationElectricalRoomTransformer> Transformers { get; set; }

        /// <summary>
        /// 中間期外気温度を計算
        /// </summary>
        /// <param name="project"></param>
        /// <param name="electricalRoom"></param>
        public static void SetMidSeasonOutdoorTemperature(Project project, SpecialVentilationElectricalRoom electricalRoom)
        {
            // cdb is the cooling daily maximum dry-bulb temperature, and the chain is dereferenced
            // without null checks, so every link must be set.
            var cdb = project.BuildingInfo.OutdoorCondition.CoolingDailyMax.DB;
            // With AC, cdb is scaled by CoolingSystemCombinedFactor and passed to RoundUp with 1,
            // so cdb 30 gives 30 × 0.8 = 24.0; without AC, cdb is stored unchanged.
            if (electricalRoom.IsEquipedwithAC)
                electricalRoom.MidSeasonOutdoorTemperature = MathUtilities.RoundUp(cdb * CoolingSystemCombinedFactor, 1);
            else
                electricalRoom.MidSeasonOutdoorTemperature = cdb;
        }
        /// <summary>
        /// 換気量を計算
        /// </summary>
        /// <param name="electricalRoom"></param>
        public static void CalcVentilationVolume(SpecialVentilationElectricalRoom electricalRoom)
        {
            // Fixed factor in the denominator of 3600 × heat ÷ (1.20 × (max − mid)).
            var kwh = 1.20M;

            // A null maximum or mid-season temperature counts as 0; when the two are equal the
            // denominator is 0 and the division is skipped.
            var denominator =
                kwh * ((electricalRoom.MaxAllowableTemperature).GetValueOrDefault() -
                       electricalRoom.MidSeasonOutdoorTemperature.GetValueOrDefault());
            // Example: max 40, mid 30 and heat 5 kW give denominator 1.20 × 10 = 12, and result
            // 3600 × 5 / 12 = 1500; a null heat value counts as 0 and gives result 0.
            var result = denominator == 0 ? (decimal?)null : 3600 * electricalRoom.RoomCalorificValue.GetValueOrDefault() / denominator;

            // A result that rounds to 0 or below, from zero heat or a mid-season temperature above
            // the maximum, clears VentilationVolume to null. For a null result the lifted <= is
            // false, so the else branch stores whatever RoundUp returns for null.
            if (MathUtilities.RoundUp(result, 0) <= 0)
                electricalRoom.VentilationVolume = null;
            else
                electricalRoom.VentilationVolume = MathUtilities.RoundUp(result, 0);
        }

        /// <summary>
        /// SeacdProps.SpecialVentilationElectricalRoomCalculation用
        /// </summary>
        /// <param name="project"></param>
        /// <param name="electricalRoom"></param>
        public static void Calculation(Project project, SpecialVentilationElectricalRoom electricalRoom)
        {
            // A null room is ignored without error; project is not checked.
            if (electricalRoom != null)
            {
                // CalcVentilationVolume reads the MidSeasonOutdoorTemperature that this call has
                // just written.
                SetMidSeasonOutdoorTemperature(project, electricalRoom);
                CalcVentilationVolume(electricalRoom);
            }
        }
    }
}
