/*
 * Sums and maximises per-unit capacity results for cooling and heating across two sources: the
 * indoor unit results passed into each call and the outdoor-air unit results held in
 * OutdoorAirUnitCapacities. Each Set method starts from zero, skips a source that is null or
 * empty, and writes its results back into the matching properties. Both totals are capped at
 * 9999.99. AcOutdoorUnitCapacity.SetRequiredRatedCapacity reads the corrected totals and the
 * maximum rates. AcOutdoorAirUnitCapacity.SetOutdoorUnitDistributedCapacity divides by the
 * corrected totals. So OutdoorAirUnitCapacities must be assigned, and the Set methods run, before
 * those calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 複数の対象の合計結果
    /// </summary>
    public class AcIndoorUnitCapacityTotal
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AcIndoorUnitCapacityTotal()
        {
            // The constructor goes through the same Initialize as the deserializing hook so both
            // paths share one setup point; Initialize has an empty body, so the call currently
            // changes nothing.
            this.Initialize(new System.Runtime.Serialization.StreamingContext());
        }

        /// <summary>
        /// 初期化終了
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(System.Runtime.Serialization.StreamingContext context)
        {
        }

        /// <summary>
        /// デシリアライズ中
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserializing]
        private void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            // Serializers that skip the constructor still reach Initialize through this hook.
            this.Initialize(context);
        }

        /// <summary>
        /// デシリアライズ終了
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
        }

        /// <summary>
        /// Unlike indoor units, which are passed into each Set call, outdoor-air results live on
        /// this object and every Set method folds them in, so assign this before calling any of
        /// them.
        /// </summary>
        public IEnumerable<AcOutdoorAirUnitCapacity> OutdoorAirUnitCapacities { get; set; }

        /// <summary>
        /// 最大要求分担率
        /// </summary>
        public decimal MaxRequiredDistributionRateCooling { get; set; }

        /// <summary>
        /// Heating takes only RequiredDistributionRateHeating from each unit; there is no
        /// sensible-heat variant to compare against as on the cooling side.
        /// </summary>
        public decimal MaxRequiredDistributionRateHeating { get; set; }

        /// <summary>
        /// 合計定格能力（kW）
        /// </summary>
        public decimal RatedCapacityTotalCooling { get; set; }

        public decimal RatedCapacityTotalHeating { get; set; }

        /// <summary>
        /// 合計補正後能力（kW）
        /// </summary>
        public decimal CorrectedCapacityTotalCooling { get; set; }

        public decimal CorrectedCapacityTotalHeating { get; set; }

        /// <summary>
        /// 最大要求分担率を設定する
        /// </summary>
        public void SetMaxRequiredDistributionRate(IEnumerable<AcIndoorUnitCapacity> indoorUnitCapacities)
        {
            // Starting at zero means the stored maxima are never negative, and they stay 0 when
            // both sources are null or empty.
            decimal coolingRate = 0;
            decimal heatingRate = 0;

            if (indoorUnitCapacities != null && indoorUnitCapacities.Any())
            {
                // For each indoor unit the larger of its sensible and total cooling rate is taken,
                // then the largest over all units; e.g. units with (SH 0.8, total 1.1) and (0.9,
                // 0.7) give 1.1.
                coolingRate = Math.Max(coolingRate, indoorUnitCapacities.Max(x => Math.Max(x.RequiredDistributionRateCoolingSH, x.RequiredDistributionRateCooling)));
                heatingRate = Math.Max(heatingRate, indoorUnitCapacities.Max(x => x.RequiredDistributionRateHeating));
            }

            if (OutdoorAirUnitCapacities != null && OutdoorAirUnitCapacities.Any())
            {
                // Outdoor-air units report a cooling rate of 1 and an SH rate of 0, so any present
                // lifts the cooling maximum to at least 1.
                coolingRate = Math.Max(coolingRate, OutdoorAirUnitCapacities.Max(x => Math.Max(x.RequiredDistributionRateCoolingSH, x.RequiredDistributionRateCooling)));
                heatingRate = Math.Max(heatingRate, OutdoorAirUnitCapacities.Max(x => x.RequiredDistributionRateHeating));
            }

            this.MaxRequiredDistributionRateCooling = coolingRate;
            this.MaxRequiredDistributionRateHeating = heatingRate;
        }

        /// <summary>
        /// 合計定格能力を設定する
        /// </summary>
        public void SetRatedCapacityTotal(IEnumerable<AcIndoorUnitCapacity> indoorUnitCapacities)
        {
            decimal coolingTotal = 0;
            decimal heatingTotal = 0;

            if (indoorUnitCapacities != null && indoorUnitCapacities.Any())
            {
                // Each unit contributes its unit count times its per-unit rated capacity; e.g. 3
                // units at 2.8 plus 1 at 5.6 gives 14.0.
                coolingTotal += indoorUnitCapacities.Sum(x => x.UnitCount * x.RatedCapacityCooling);
                heatingTotal += indoorUnitCapacities.Sum(x => x.UnitCount * x.RatedCapacityHeating);
            }

            if (OutdoorAirUnitCapacities != null && OutdoorAirUnitCapacities.Any())
            {
                coolingTotal += OutdoorAirUnitCapacities.Sum(x => x.UnitCount * x.RatedCapacityCooling);
                heatingTotal += OutdoorAirUnitCapacities.Sum(x => x.UnitCount * x.RatedCapacityHeating);
            }

            // Only the upper bound is capped; the sum itself is not rounded.
            this.RatedCapacityTotalCooling = Math.Min(9999.99m, coolingTotal);
            this.RatedCapacityTotalHeating = Math.Min(9999.99m, heatingTotal);
        }

        /// <summary>
        /// 合計補正後能力を設定する
        /// </summary>
        public void SetCorrectedCapacityTotal(IEnumerable<AcIndoorUnitCapacity> indoorUnitCapacities)
        {
            decimal coolingTotal = 0;
            decimal heatingTotal = 0;

            if (indoorUnitCapacities != null && indoorUnitCapacities.Any())
            {
                // Same pattern as the rated totals, using corrected capacity; for outdoor-air
                // units the corrected values equal their heat loads.
                coolingTotal += indoorUnitCapacities.Sum(x => x.UnitCount * x.CorrectedCapacityCooling);
                heatingTotal += indoorUnitCapacities.Sum(x => x.UnitCount * x.CorrectedCapacityHeating);
            }

            if (OutdoorAirUnitCapacities != null && OutdoorAirUnitCapacities.Any())
            {
                coolingTotal += OutdoorAirUnitCapacities.Sum(x => x.UnitCount * x.CorrectedCapacityCooling);
                heatingTotal += OutdoorAirUnitCapacities.Sum(x => x.UnitCount * x.CorrectedCapacityHeating);
            }

            // The cap keeps these totals within the same 9999.99 ceiling that the per-unit values
            // use.
            this.CorrectedCapacityTotalCooling = Math.Min(9999.99m, coolingTotal);
            this.CorrectedCapacityTotalHeating = Math.Min(9999.99m, heatingTotal);
        }
    }
}
