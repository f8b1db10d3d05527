/*
 * Holds an outdoor unit's correction factors and computes its capacities in two directions. The
 * nullable factor inputs are written through DoRecordServer, and each Calc property substitutes
 * 1.0 for an unset factor so it drops out of products. SetRequiredRatedCapacity works from the
 * totals in AcIndoorUnitCapacityTotal: corrected total, times the age and compensation
 * coefficients, times the maximum distribution rate, divided by the combined factor and the unit
 * count. SetCorrectedCapacity goes the other way and takes rated capacity times the factors,
 * divided by the coefficients. Passing an AcIndoorUnitCapacity multiplies in its indoor factors.
 * The totals must be computed before the required-capacity call, and RatedCapacity must be set
 * before the corrected one.
 */
using System;
using System.Linq;
using Belnedex.DoRecord;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 対外機機器容量計算結果
    /// </summary>
    [DataContract]
    public class AcOutdoorUnitCapacity
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AcOutdoorUnitCapacity()
        {
            // Initialize has an empty body, so construction and deserialization share a setup step
            // that currently does nothing.
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// 初期化終了
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// デシリアライズ中
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Serializers that skip the constructor still reach Initialize through this hook.
            this.Initialize(context);
        }

        /// <summary>
        /// デシリアライズ終了
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>
        /// 冷媒配管相当長さ補正係数_冷房
        /// </summary>
        [DataMember]
        public decimal? PipeFactorCooling
        {
            get { return this.pipeFactorCooling; }
            set
            {
                // The lambda writes the backing field directly, because assigning the property
                // would re-enter SetNewValue; it is passed twice, along with the new value and the
                // current field value.
                Action<decimal?> setter = obj => this.pipeFactorCooling = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.pipeFactorCooling, setter, setter));
            }
        }
        /// <summary>
        /// Null means no value was entered; PipeFactorCoolingCalc then substitutes 1.0.
        /// </summary>
        private decimal? pipeFactorCooling;

        /// <summary>
        /// 冷房時の冷媒配管相当長さ補正係数（何も入力なければ1.0）
        /// </summary>
        public decimal PipeFactorCoolingCalc
        {
            // An explicit 0 is kept rather than replaced, which makes factorCooling 0 and sends
            // SetRequiredRatedCapacity into its zero branch.
            get { return this.PipeFactorCooling ?? 1.0m; }
        }

        /// <summary>
        /// 冷媒配管相当長さ補正係数_暖房
        /// </summary>
        [DataMember]
        public decimal? PipeFactorHeating
        {
            get { return this.pipeFactorHeating; }
            set
            {
                // Same recording pattern as the cooling pipe factor, writing pipeFactorHeating.
                Action<decimal?> setter = obj => this.pipeFactorHeating = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.pipeFactorHeating, setter, setter));
            }
        }
        private decimal? pipeFactorHeating;

        /// <summary>
        /// 暖房時の冷媒配管相当長さ補正係数（何も入力なければ1.0）
        /// </summary>
        public decimal PipeFactorHeatingCalc
        {
            // Used in both heating formulas; null becomes 1.0 so it leaves the product unchanged.
            get { return this.PipeFactorHeating ?? 1.0m; }
        }

        /// <summary>
        /// 外気温度補正係数_冷房
        /// </summary>
        [DataMember]
        public decimal? OutdoorTempFactorCooling
        {
            get { return this.outdoorTempFactorCooling; }
            set
            {
                Action<decimal?> setter = obj => this.outdoorTempFactorCooling = obj;
                // Same recording pattern, passing the current outdoorTempFactorCooling as the
                // prior value.
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.outdoorTempFactorCooling, setter, setter));
            }
        }
        private decimal? outdoorTempFactorCooling;

        /// <summary>
        /// 外気温度補正係数_冷房（何も入力なければ1.0）
        /// </summary>
        public decimal OutdoorTempFactorCoolingCalc
        {
            // Multiplies into every cooling product below, so a 0 here zeroes the cooling results.
            get { return this.OutdoorTempFactorCooling ?? 1.0m; }
        }


        /// <summary>
        /// 外気温度補正係数_暖房
        /// </summary>
        [DataMember]
        public decimal? OutdoorTempFactorHeating
        {
            get { return this.outdoorTempFactorHeating; }
            set
            {
                Action<decimal?> setter = obj => this.outdoorTempFactorHeating = obj;
                // Same recording pattern for the heating outdoor temperature factor.
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.outdoorTempFactorHeating, setter, setter));
            }
        }
        private decimal? outdoorTempFactorHeating;

        /// <summary>
        /// 暖房時の外気温度補正係数（何も入力なければ1.0）
        /// </summary>
        public decimal OutdoorTempFactorHeatingCalc
        {
            // Null becomes 1.0 so the heating product is unaffected when nothing was entered.
            get { return this.OutdoorTempFactorHeating ?? 1.0m; }
        }


        /// <summary>
        /// デフロスト補正係数
        /// </summary>
        [DataMember]
        public decimal? DefrostFactor
        {
            get { return this.defrostFactor; }
            set
            {
                Action<decimal?> setter = obj => this.defrostFactor = obj;
                // Same recording pattern for the defrost factor.
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.defrostFactor, setter, setter));
            }
        }
        private decimal? defrostFactor;

        /// <summary>
        /// 暖房時のデフロスト補正係数（何も入力なければ1.0）
        /// </summary>
        public decimal DefrostFactorCalc
        {
            // Reads the backing field rather than the property; both return the same value.
            get { return this.defrostFactor ?? 1.0m; }
        }

        /// <summary>
        /// 台数
        /// </summary>
        public int UnitCount { get; set; }

        /// <summary>
        /// 要求定格能力_冷房（kW/台）
        /// </summary>
        public decimal RequiredRatedCapacityCooling { get; set; }

        /// <summary>
        /// 要求定格能力_暖房（kW/台）
        /// </summary>
        public decimal RequiredRatedCapacityHeating { get; set; }

        /// <summary>
        /// 定格能力_冷房（kW/台）
        /// </summary>
        public decimal RatedCapacityCooling { get; set; }

        /// <summary>
        /// 定格能力_暖房（kW/台）
        /// </summary>
        public decimal RatedCapacityHeating { get; set; }

        /// <summary>
        /// 補正後能力_冷房（kW/台）
        /// </summary>
        public decimal CorrectedCapacityCooling { get; set; }

        /// <summary>
        /// 補正後能力_暖房（kW/台）
        /// </summary>
        public decimal CorrectedCapacityHeating { get; set; }

        /// <summary>
        /// 要求定格能力を設定する
        /// </summary>
        /// <param name="acIndoorUnitCapacityTotal">ユニットかかわらずの物を使用</param>
        /// <param name="acIndoorUnitCapacity">指定すると室機器容量補正係数を含め計算する</param>
        public void SetRequiredRatedCapacity(decimal? ageCoefficient, decimal? capacityCompensationsCoefficient, int unitCount, AcIndoorUnitCapacityTotal acIndoorUnitCapacityTotal, AcIndoorUnitCapacity acIndoorUnitCapacity = null)
        {
            // Both factors are overwritten in either branch, so the 0 start is never used.
            decimal factorCooling = 0m;
            decimal factorHeating = 0m;
            // Null coefficients become 1.0 so they do not change the product.
            var ageCoef = ageCoefficient ?? 1.0m;
            var compCoef = capacityCompensationsCoefficient ?? 1.0m;

            if (acIndoorUnitCapacity == null)
            {
                // 補正係数設定なし（対外機機器容量計算）
                factorCooling = this.PipeFactorCoolingCalc * this.OutdoorTempFactorCoolingCalc;
                factorHeating = this.PipeFactorHeatingCalc * this.OutdoorTempFactorHeatingCalc * this.DefrostFactorCalc;
            }
            else
            {
                // 補正係数設定あり（室内機機器容量計算）
                factorCooling = this.PipeFactorCoolingCalc * this.OutdoorTempFactorCoolingCalc * acIndoorUnitCapacity.IndoorTempFactorCoolingCalc;
                factorHeating = this.PipeFactorHeatingCalc * this.OutdoorTempFactorHeatingCalc * this.DefrostFactorCalc * acIndoorUnitCapacity.IndoorTempFactorHeatingCalc * acIndoorUnitCapacity.DefrostFactorCalc;
            }

            // ゼロ除算チェック
            if (factorCooling == 0m || unitCount == 0m)
            {
                // A zero factor or zero unit count would divide by zero, so the result is 0;
                // heating is checked separately and can still be computed.
                this.RequiredRatedCapacityCooling = 0m;
            }
            else
            {
                // 補正後能力合計[冷房]×経年係数×能力補償係数×最大要求分担率[冷房]÷補正係数[冷房]÷台数
                // ※小数点３位以下切り上げ
                var requiredRatedCapacityCooling = Logic.MathUtilities.RoundUp(acIndoorUnitCapacityTotal.CorrectedCapacityTotalCooling * ageCoef * compCoef * acIndoorUnitCapacityTotal.MaxRequiredDistributionRateCooling / factorCooling / unitCount, 2);
                this.RequiredRatedCapacityCooling = Math.Min(9999.99m, requiredRatedCapacityCooling);
            }

            // ゼロ除算チェック
            if (factorHeating == 0m || unitCount == 0m)
            {
                // The zero result applies only to heating; cooling keeps whatever the branch above
                // set.
                this.RequiredRatedCapacityHeating = 0m;
            }
            else
            {
                // 補正後能力合計[暖房]×経年係数×能力補償係数×最大要求分担率[暖房]÷補正係数[暖房]÷台数
                // ※小数点３位以下切り上げ
                var requiredRatedCapacityHeating = Logic.MathUtilities.RoundUp(acIndoorUnitCapacityTotal.CorrectedCapacityTotalHeating * ageCoef * compCoef * acIndoorUnitCapacityTotal.MaxRequiredDistributionRateHeating / factorHeating / unitCount, 2);
                // Uses the heating maximum rate and heating factor; e.g. total 16.0, rate 1.0,
                // factor 0.8 and 1 unit give 20.0.
                this.RequiredRatedCapacityHeating = Math.Min(9999.99m, requiredRatedCapacityHeating);
            }

            // The count is stored even when it is 0, after both results are written.
            this.UnitCount = unitCount;
        }

        /// <summary>
        /// 補正後能力を設定する
        /// </summary>
        /// <param name="acIndoorUnitCapacity">指定すると室機器容量補正係数を含め計算する</param>
        public void SetCorrectedCapacity(decimal? ageCoefficient, decimal? capacityCompensationsCoefficient, AcIndoorUnitCapacity acIndoorUnitCapacity = null)
        {
            // Null coefficients are treated as 1.0, so with neither given the divisor is 1.
            var ageCoef = ageCoefficient ?? 1.0m;
            var compCoef = capacityCompensationsCoefficient ?? 1.0m;
            var totalFactor = ageCoef * compCoef;   // 経年係数 * 能力補償係数

            // ゼロ除算チェック
            if (totalFactor == 0m)
            {
                // A zero product would divide by zero, so both capacities become 0 and the method
                // returns before either branch runs.
                this.CorrectedCapacityCooling = 0m;
                this.CorrectedCapacityHeating = 0m;
                return;
            }

            if (acIndoorUnitCapacity == null)
            {
                // 補正係数設定なし（対外機機器容量計算）
                // 定格能力（冷房）×冷媒配管長による冷却能力補正×外気条件による冷却能力補正÷（経年係数×能力補償係数）
                // ※小数点３位以下切り捨て
                var correctedCapacityCooling = Logic.MathUtilities.RoundDown(this.RatedCapacityCooling * this.PipeFactorCoolingCalc * this.OutdoorTempFactorCoolingCalc / totalFactor, 2);
                this.CorrectedCapacityCooling = Math.Min(9999.99m, correctedCapacityCooling);

                // 定格能力（暖房）×冷媒配管長による暖房能力補正×暖房能力外気条件による補正×デフロスト時の暖房能力低下補正値÷（経年係数×能力補償係数）
                // ※小数点３位以下切り捨て
                var correctedCapacityHeating = Logic.MathUtilities.RoundDown(this.RatedCapacityHeating * this.PipeFactorHeatingCalc * this.OutdoorTempFactorHeatingCalc * this.DefrostFactorCalc / totalFactor, 2);
                this.CorrectedCapacityHeating = Math.Min(9999.99m, correctedCapacityHeating);
            }
            else
            {
                // 補正係数設定あり（室内機機器容量計算）
                // 定格能力（冷房）×冷媒配管長による冷却能力補正×外気条件による冷却能力補正×室内温度による冷却能力補正÷（経年係数×能力補償係数）
                // ※小数点３位以下切り捨て
                var correctedCapacityCooling = Logic.MathUtilities.RoundDown(this.RatedCapacityCooling * this.PipeFactorCoolingCalc * this.OutdoorTempFactorCoolingCalc * acIndoorUnitCapacity.IndoorTempFactorCoolingCalc / totalFactor, 2);
                this.CorrectedCapacityCooling = Math.Min(9999.99m, correctedCapacityCooling);

                // 定格能力（暖房）×冷媒配管長による暖房能力補正×暖房能力外気条件による補正×デフロスト時の暖房能力低下補正値×室内側の暖房能力補正÷（経年係数×能力補償係数）
                // ※小数点３位以下切り捨て
                var correctedCapacityHeating = Logic.MathUtilities.RoundDown(this.RatedCapacityHeating * this.PipeFactorHeatingCalc * this.OutdoorTempFactorHeatingCalc * this.DefrostFactorCalc * acIndoorUnitCapacity.IndoorTempFactorHeatingCalc * acIndoorUnitCapacity.DefrostFactorCalc / totalFactor, 2);
                // Capped like every other capacity here, so totals built from these values stay
                // within the same range.
                this.CorrectedCapacityHeating = Math.Min(9999.99m, correctedCapacityHeating);
            }
        }
    }
}
