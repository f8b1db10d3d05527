/*
 * Holds the capacity figures for one indoor air-conditioning unit and works them out step by step.
 * Load, rated-capacity and corrected-capacity values are filled in by the Set* methods, each of
 * which reads what an earlier call stored. The expected order is SetHeatLoad, then
 * SetRequiredRatedCapacity; RatedCapacityCooling/Heating are set, then SetCorrectedCapacity;
 * SetOutdoorUnitDistributedCapacity follows once a total over the indoor units is available. Each
 * step multiplies nullable correction factors (a missing factor counts as 1.0), caps results at
 * 9999.99, and replaces division by zero with a fixed result. Only the five factor inputs are data
 * members; the computed results are not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室内機能力情報を表すクラスです。
    /// </summary>
    [DataContract]
    public class AcIndoorUnitCapacity : IAcIndoorUnitCapacityResult
    {
        /// <summary>
        /// Correction factors kept as entered; null means "not given", and the matching *Calc
        /// property then supplies 1.0.
        /// </summary>
        private Decimal? indoorTempFactorCooling
            , indoorTempFactorHeating
            , shf
            , defrostFactor;

        /// <summary>
        /// Sensible-heat correction is on by default, so SHFCalc uses SHF as soon as SHF has a
        /// value.
        /// </summary>
        private Boolean isSHFUse = true;

        #region "コンストラクタ"

        /// <summary>
        /// <see cref="AcIndoorUnitCapacity"/>の新しいインスタンスを初期化します。
        /// </summary>
        public AcIndoorUnitCapacity()
        {
            // Runs the same Initialize path that OnDeserializing uses, so a constructed instance
            // and a deserialized one start out alike.
            Initialize(new StreamingContext());
        }

        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        /// <param name="context">ストリーミングコンテキスト</param>
        private void Initialize(StreamingContext context)
        {
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context) { Initialize(context); }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
        #endregion "コンストラクタ"

        /// <summary>
        /// 内部計算時に指定が無い場合の代用値とする冷房時室内吸込温度補正係数かどうかを示す値を取得または設定します。
        /// </summary>
        [DataMember]
        public Decimal? IndoorTempFactorCooling
        {
            get => indoorTempFactorCooling;
            // The field is written only through the lambdas handed to DoRecordServer.SetNewValue,
            // which receives both the new value and the current one; the same pattern is used by
            // every data-member setter here.
            set => DoRecordServer.SetNewValue(
                new DoRecordValue<Decimal?>(value, indoorTempFactorCooling,
                 obj => indoorTempFactorCooling = obj,
                 (obj) => indoorTempFactorCooling = obj));
        }

        /// <summary>
        /// 内部計算時に指定が無い場合の代用値とする暖房時室内吸込温度補正係数かどうかを示す値を取得または設定します。
        /// </summary>
        [DataMember]
        public Decimal? IndoorTempFactorHeating
        {
            get => indoorTempFactorHeating;
            set => DoRecordServer.SetNewValue(
                new DoRecordValue<Decimal?>(value, indoorTempFactorHeating,
                 obj => indoorTempFactorHeating = obj,
                 (obj) => indoorTempFactorHeating = obj));
        }

        /// <summary>
        /// 顕熱補正有無の指定
        /// </summary>
        [DataMember]
        public Boolean IsSHFUse
        {
            get => isSHFUse;
            set => DoRecordServer.SetNewValue(
                new DoRecordValue<Boolean>(value, isSHFUse,
                 obj => isSHFUse = obj,
                 (obj) => isSHFUse = obj));
        }

        /// <summary>
        /// 内部計算時に使用する顕熱比(%)を取得または設定します。
        /// </summary>
        [DataMember]
        public Decimal? SHF
        {
            get => shf;
            // Entered as a percentage; SHFCalc divides it by 100.
            set => DoRecordServer.SetNewValue(
                    new DoRecordValue<Decimal?>(value, shf,
                     obj => shf = obj,
                     (obj) => shf = obj));
        }

        [DataMember]
        public Decimal? DefrostFactor
        {
            get => defrostFactor;
            set => DoRecordServer.SetNewValue(
                    new DoRecordValue<Decimal?>(value, defrostFactor,
                     obj => defrostFactor = obj,
                     (obj) => defrostFactor = obj));
        }

        /// <summary>
        /// Null factors become 1.0, so a factor that was never entered leaves every product below
        /// unchanged.
        /// </summary>
        public Decimal IndoorTempFactorCoolingCalc => IndoorTempFactorCooling.GetValueOrDefault(1.0m);
        public Decimal IndoorTempFactorHeatingCalc => IndoorTempFactorHeating.GetValueOrDefault(1.0m);

        /// <summary>
        /// Turns the percentage into a ratio, e.g. SHF 70 gives 0.70; with correction switched off
        /// or SHF null the ratio is 1, and sensible-heat values then equal the total ones.
        /// </summary>
        public Decimal SHFCalc => IsSHFUse && SHF != null ? SHF.Value / 1_00m : 1m;
        public Decimal DefrostFactorCalc => defrostFactor.GetValueOrDefault(1.0m);

        /// <summary>
        /// 台数
        /// </summary>
        public Int32 UnitCount { get; set; }

        /// <summary>
        /// 必要冷房負荷
        /// </summary>
        public Decimal HeatLoadCooling { get; set; }

        /// <summary>
        /// 顕熱必要冷房負荷
        /// </summary>
        public Decimal HeatLoadCoolingSH { get; set; }

        /// <summary>
        /// 必要暖房負荷
        /// </summary>
        public Decimal HeatLoadHeating { get; set; }

        /// <summary>
        /// 必要定格容量(冷房)
        /// </summary>
        public Decimal RequiredRatedCapacityCooling { get; set; }

        /// <summary>
        /// 顕熱必要定格容量(冷房)
        /// </summary>
        public Decimal RequiredRatedCapacityCoolingSH { get; set; }

        /// <summary>
        /// 必要定格容量(暖房)
        /// </summary>
        public Decimal RequiredRatedCapacityHeating { get; set; }

        /// <summary>
        /// 定格容量(冷房)
        /// </summary>
        public Decimal RatedCapacityCooling { get; set; }

        /// <summary>
        /// 顕熱定格容量(冷房)
        /// </summary>
        public Decimal RatedCapacityCoolingSH => MathUtilities.RoundDown(RatedCapacityCooling * SHFCalc, 2);

        /// <summary>
        /// 定格容量(暖房)
        /// </summary>
        public Decimal RatedCapacityHeating { get; set; }

        /// <summary>
        /// 補正後能力(冷房)
        /// </summary>
        public Decimal CorrectedCapacityCooling { get; set; }

        /// <summary>
        /// 顕熱補正後能力(冷房)
        /// </summary>
        public Decimal CorrectedCapacityCoolingSH { get; set; }

        /// <summary>
        /// 補正後能力(暖房)
        /// </summary>
        public Decimal CorrectedCapacityHeating { get; set; }

        /// <summary>
        /// 必要配管分岐数(冷房)
        /// </summary>
        public Decimal RequiredDistributionRateCooling
        {
            get
            {
                // Load divided by corrected capacity, e.g. 5.0 / 4.0 = 1.25, passed to RoundUp
                // with 3 digits; a zero capacity gives 1.0 in place of a division error.
                if (CorrectedCapacityCooling != 0m) return MathUtilities.RoundUp(HeatLoadCooling / CorrectedCapacityCooling, 3);
                return 1.0m;
            }
        }

        /// <summary>
        /// 顕熱必要配管分岐数(冷房)
        /// </summary>
        public Decimal RequiredDistributionRateCoolingSH
        {
            get
            {
                if (CorrectedCapacityCoolingSH != 0m) return MathUtilities.RoundUp(HeatLoadCoolingSH / CorrectedCapacityCoolingSH, 3);
                return 1.0m;
            }
        }

        /// <summary>
        /// 必要配管分岐数(暖房)
        /// </summary>
        public Decimal RequiredDistributionRateHeating
        {
            get
            {
                if (CorrectedCapacityHeating != 0m) return MathUtilities.RoundUp(HeatLoadHeating / CorrectedCapacityHeating, 3);
                return 1.0m;
            }
        }

        /// <summary>
        /// 室外機配分容量(冷房)
        /// </summary>
        public Decimal OutdoorUnitDistributedCapacityCooling { get; set; }

        /// <summary>
        /// 顕熱室外機配分容量(冷房)
        /// </summary>
        public Decimal OutdoorUnitDistributedCapacityCoolingSH { get; set; }

        /// <summary>
        /// 室外機配分容量(暖房)
        /// </summary>
        public Decimal OutdoorUnitDistributedCapacityHeating { get; set; }

        /// <summary>
        /// 必要冷暖房負荷を設定します。[W]→[kW]へ変換
        /// </summary>
        public void SetHeatLoad(Decimal roomMaxLoadCoolingTH, Decimal roomMaxLoadCoolingSH, Decimal roomMaxLoadHeating, Int32 unitCount)
        {
            // A zero unit count would divide by zero, so all three loads become 0 instead.
            if (unitCount == 0)
            {
                this.HeatLoadCooling = this.HeatLoadCoolingSH = this.HeatLoadHeating = 0m;
            }
            else
            {
                // Loads come in watts; each is divided by the unit count first and then by 1000 to
                // give kW per unit, e.g. 25000 W over 3 units is 8.333… before RoundUp to 2
                // digits.
                var hl_c = MathUtilities.RoundUp(roomMaxLoadCoolingTH / unitCount / 1000m, 2);
                var hl_c_sh = MathUtilities.RoundUp(roomMaxLoadCoolingSH / unitCount / 1000m, 2);
                var hl_h = MathUtilities.RoundUp(roomMaxLoadHeating / unitCount / 1000m, 2);

                this.HeatLoadCooling = Math.Min(9999.99m, hl_c); // 台数分割してから丸め
                this.HeatLoadCoolingSH = Math.Min(9999.99m, hl_c_sh); // 台数分割してから丸め
                this.HeatLoadHeating = Math.Min(9999.99m, hl_h); // 台数分割してから丸め
            }

            // Recorded in both branches, so UnitCount is 0 when the loads were zeroed.
            this.UnitCount = unitCount;
        }

        /// <summary>
        /// 必要定格容量(kW)を設定します。
        /// </summary>
        /// <param name="ageCoefficient">経年劣化係数</param>
        /// <param name="capacityCompensationsCoefficient">容量補償係数</param>
        /// <param name="acOutdoorUnitCapacity">室外機能力情報(未指定時は、室内機用補正係数を使用)</param>
        public void SetRequiredRatedCapacity(Decimal? ageCoefficient, Decimal? capacityCompensationsCoefficient, AcOutdoorUnitCapacity acOutdoorUnitCapacity = null)
        {
            Decimal c, h;

            // Null age or compensation coefficients count as 1.0.
            var _ageCoefficient = ageCoefficient != null ? ageCoefficient.Value : 1.0m;
            var _capacityCompensationsCoefficient = capacityCompensationsCoefficient != null ? capacityCompensationsCoefficient.Value : 1.0m;

            // Without an outdoor unit only the indoor factors apply; with one, its pipe,
            // outdoor-temperature and defrost factors are multiplied in as well, so heating then
            // carries both the indoor and the outdoor defrost factor.
            if (acOutdoorUnitCapacity == null)
            {
                c = IndoorTempFactorCoolingCalc;
                h = IndoorTempFactorHeatingCalc * DefrostFactorCalc;
            }
            else
            {
                c = IndoorTempFactorCoolingCalc * acOutdoorUnitCapacity.PipeFactorCoolingCalc * acOutdoorUnitCapacity.OutdoorTempFactorCoolingCalc;
                h = IndoorTempFactorHeatingCalc * DefrostFactorCalc * acOutdoorUnitCapacity.PipeFactorHeatingCalc * acOutdoorUnitCapacity.OutdoorTempFactorHeatingCalc * acOutdoorUnitCapacity.DefrostFactorCalc;
            }

            // A zero combined factor would divide by zero, so both cooling values become 0
            // instead.
            if (c == 0m) this.RequiredRatedCapacityCooling = this.RequiredRatedCapacityCoolingSH = 0m;
            else
            {
                // Required rating = load × age × compensation ÷ combined factor; e.g. load 10,
                // coefficients 1.1 and 1.0, factor 0.9 gives 12.222… before RoundUp to 2 digits
                // and the 9999.99 cap. This reads HeatLoadCooling, so SetHeatLoad must run first.
                var rrcc = MathUtilities.RoundUp(this.HeatLoadCooling * _ageCoefficient * _capacityCompensationsCoefficient / c, 2);
                var rrcc_sh = MathUtilities.RoundUp(this.HeatLoadCoolingSH * _ageCoefficient * _capacityCompensationsCoefficient / c, 2);

                this.RequiredRatedCapacityCooling = Math.Min(9999.99m, rrcc);
                this.RequiredRatedCapacityCoolingSH = Math.Min(9999.99m, rrcc_sh);
            }

            // Heating is checked separately, so a zero heating factor does not affect the cooling
            // results.
            if (h == 0m) this.RequiredRatedCapacityHeating = 0m;
            else
            {
                var rrch = MathUtilities.RoundUp(this.HeatLoadHeating * _ageCoefficient * _capacityCompensationsCoefficient / h, 2);
                this.RequiredRatedCapacityHeating = Math.Min(9999.99m, rrch);
            }
        }

        /// <summary>
        /// 内部計算時に指定が無い場合の代用値とする補正後能力(kW)を設定します。
        /// </summary>
        /// <param name="ageCoefficient">経年劣化係数</param>
        /// <param name="capacityCompensationsCoefficient">容量補償係数</param>
        /// <param name="acOutdoorUnitCapacity">室外機能力情報(未指定時は、室内機用補正係数を使用)</param>
        public void SetCorrectedCapacity(Decimal? ageCoefficient, Decimal? capacityCompensationsCoefficient, AcOutdoorUnitCapacity acOutdoorUnitCapacity = null)
        {
            // Null coefficients count as 1.0, as in SetRequiredRatedCapacity.
            var _ageCoefficient = ageCoefficient != null ? ageCoefficient.Value : 1.0m;
            var _capacityCompensationsCoefficient = capacityCompensationsCoefficient != null ? capacityCompensationsCoefficient.Value : 1.0m;

            // This is the reverse of the required-capacity step: the rated capacity is multiplied
            // by the factors and divided by the coefficients, so a zero product of coefficients
            // zeroes both results.
            var den = _ageCoefficient * _capacityCompensationsCoefficient;
            if (den == 0m)
            {
                this.CorrectedCapacityCooling = 0m;
                this.CorrectedCapacityHeating = 0m;
            }
            else if (acOutdoorUnitCapacity == null)
            {
                // Reads RatedCapacityCooling/Heating, which must be set before this call; results
                // are passed to RoundDown with 2 digits.
                var cc = MathUtilities.RoundDown(this.RatedCapacityCooling * IndoorTempFactorCoolingCalc / den, 2);
                var cc_h = MathUtilities.RoundDown(this.RatedCapacityHeating * IndoorTempFactorHeatingCalc * DefrostFactorCalc / den, 2);

                this.CorrectedCapacityCooling = Math.Min(9999.99m, cc);
                this.CorrectedCapacityHeating = Math.Min(9999.99m, cc_h);
            }
            else
            {
                var cc = MathUtilities.RoundDown(this.RatedCapacityCooling * IndoorTempFactorCoolingCalc * acOutdoorUnitCapacity.PipeFactorCoolingCalc * acOutdoorUnitCapacity.OutdoorTempFactorCoolingCalc / den, 2);
                var cc_h = MathUtilities.RoundDown(this.RatedCapacityHeating * IndoorTempFactorHeatingCalc * DefrostFactorCalc * acOutdoorUnitCapacity.PipeFactorHeatingCalc * acOutdoorUnitCapacity.OutdoorTempFactorHeatingCalc * acOutdoorUnitCapacity.DefrostFactorCalc / den, 2);

                this.CorrectedCapacityCooling = Math.Min(9999.99m, cc);
                this.CorrectedCapacityHeating = Math.Min(9999.99m, cc_h);
            }

            // Runs after every branch and reads the value just stored, so the sensible-heat
            // capacity is 0 whenever CorrectedCapacityCooling was zeroed.
            var cc_sh = MathUtilities.RoundDown(this.CorrectedCapacityCooling * SHFCalc, 2);
            this.CorrectedCapacityCoolingSH = Math.Min(9999.99m, cc_sh);
        }

        /// <summary>
        /// 室外機配分容量(kW)を設定します。
        /// </summary>
        /// <param name="acIndoorUnitCapacityTotal">対象とする室内機能力情報の合計(室内機補正後能力のみ利用)</param>
        /// <param name="acOutdoorUnitCapacity">室外機能力情報</param>
        public void SetOutdoorUnitDistributedCapacity(
            AcIndoorUnitCapacityTotal acIndoorUnitCapacityTotal
            , AcOutdoorUnitCapacity acOutdoorUnitCapacity)
        {

            // A missing total, a zero cooling total or no outdoor unit would leave nothing to
            // share out, so both cooling shares become 0.
            if (acIndoorUnitCapacityTotal == null || acIndoorUnitCapacityTotal.CorrectedCapacityTotalCooling == 0m || acOutdoorUnitCapacity == null)
            {
                this.OutdoorUnitDistributedCapacityCooling = 0m;
                this.OutdoorUnitDistributedCapacityCoolingSH = 0m;
            }
            else
            {
                // Splits the outdoor capacity (unit count × its corrected capacity) in proportion
                // to this unit's share of the indoor total, e.g. 2 × 14.0 × 5.6 ÷ 28.0 = 5.6.
                // SetCorrectedCapacity must have run first.
                var c = MathUtilities.RoundDown(
                    ((decimal)acOutdoorUnitCapacity.UnitCount * acOutdoorUnitCapacity.CorrectedCapacityCooling * this.CorrectedCapacityCooling) / acIndoorUnitCapacityTotal.CorrectedCapacityTotalCooling
                    , 2);
                c = Math.Min(9999.99m, c);

                // Derived from the already capped cooling share.
                var d = MathUtilities.RoundDown(c * SHFCalc, 2);

                this.OutdoorUnitDistributedCapacityCooling = c;
                this.OutdoorUnitDistributedCapacityCoolingSH = Math.Min(9999.99m, d);
            }

            // Heating is tested independently, so a zero heating total zeroes only the heating
            // share.
            if (acIndoorUnitCapacityTotal == null || acIndoorUnitCapacityTotal.CorrectedCapacityTotalHeating == 0m || acOutdoorUnitCapacity == null) this.OutdoorUnitDistributedCapacityHeating = 0m;
            else
            {
                var h = MathUtilities.RoundDown(
                    ((decimal)acOutdoorUnitCapacity.UnitCount * acOutdoorUnitCapacity.CorrectedCapacityHeating * this.CorrectedCapacityHeating) / acIndoorUnitCapacityTotal.CorrectedCapacityTotalHeating
                    , 2);

                this.OutdoorUnitDistributedCapacityHeating = Math.Min(9999.99m, h);
            }
        }
    }
}
