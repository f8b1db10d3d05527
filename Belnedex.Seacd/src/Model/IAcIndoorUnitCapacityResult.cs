using System;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 内機能力算定の結果の保持のインターフェース
    /// </summary>
    public interface IAcIndoorUnitCapacityResult
    {
        /// <summary>
        /// 台数
        /// </summary>
        int UnitCount { get; set; }

        /// <summary>
        /// 室負荷：冷房
        /// </summary>
        decimal HeatLoadCooling { get; set; }

        /// <summary>
        /// 室負荷：冷房(顕熱)
        /// </summary>
        decimal HeatLoadCoolingSH { get; set; }

        /// <summary>
        /// 室負荷：暖房
        /// </summary>
        decimal HeatLoadHeating { get; set; }

        /// <summary>
        /// 必要定格能力：冷房(潜熱込み)
        /// </summary>
        decimal RequiredRatedCapacityCooling { get; set; }

        /// <summary>
        /// 必要定格能力：冷房(顕熱)
        /// </summary>
        decimal RequiredRatedCapacityCoolingSH { get; set; }

        /// <summary>
        /// 必要定格能力：暖房
        /// </summary>
        decimal RequiredRatedCapacityHeating { get; set; }

        /// <summary>
        /// 定格能力：冷房(潜熱込み)
        /// </summary>
        decimal RatedCapacityCooling { get; set; }

        /// <summary>
        /// 定格能力：冷房(顕熱)
        /// </summary>
        decimal RatedCapacityCoolingSH { get; }

        /// <summary>
        /// 定格能力：暖房
        /// </summary>
        decimal RatedCapacityHeating { get; set; }

        /// <summary>
        /// 補正能力：冷房(潜熱込み)
        /// </summary>
        decimal CorrectedCapacityCooling { get; set; }

        /// <summary>
        /// 補正能力：冷房(顕熱)
        /// </summary>
        decimal CorrectedCapacityCoolingSH { get; set; }

        /// <summary>
        /// 補正能力：暖房
        /// </summary>
        decimal CorrectedCapacityHeating { get; set; }

        /// <summary>
        /// 室外機配管分配率算出用分配率：冷房(潜熱込み)
        /// </summary>
        decimal RequiredDistributionRateCooling { get; }

        /// <summary>
        /// 室外機配管分配率算出用分配率：冷房(顕熱)
        /// </summary>
        decimal RequiredDistributionRateCoolingSH { get; }

        /// <summary>
        /// 室外機配管分配率算出用分配率：暖房
        /// </summary>
        decimal RequiredDistributionRateHeating { get; }

        /// <summary>
        /// 室外機配管分配率算出用分配率：冷房(潜熱込み)
        /// </summary>
        decimal OutdoorUnitDistributedCapacityCooling { get; set; }

        /// <summary>
        /// 室外機配管分配率算出用分配率：冷房(顕熱)
        /// </summary>
        decimal OutdoorUnitDistributedCapacityCoolingSH { get; set; }

        /// <summary>
        /// 室外機配管分配率算出用分配率：暖房
        /// </summary>
        decimal OutdoorUnitDistributedCapacityHeating { get; set; }

        /// <summary>
        /// 室負荷を算出し、セット
        /// </summary>
        /// <param name="roomMaxLoadCoolingTH">室内負荷(冷房・潜熱込み)の最大値</param>
        /// <param name="roomMaxLoadCoolingSH">室内負荷(冷房・顕熱)の最大値</param>
        /// <param name="roomMaxLoadHeating">室内負荷(暖房)の最大値</param>
        /// <param name="unitCount">台数</param>
        void SetHeatLoad(
            decimal roomMaxLoadCoolingTH,
            decimal roomMaxLoadCoolingSH,
            decimal roomMaxLoadHeating,
            int unitCount);

        /// <summary>
        /// 必要定格能力を算出しセット
        /// </summary>
        /// <param name="ageCoefficient">経年劣化係数</param>
        /// <param name="capacityCompensationsCoefficient">一般的な設計上の必要な補正を含む能力補整係数</param>
        /// <param name="acOutdoorUnitCapacity">設計用外気条件。室内機しか使わない場合は Nullable</param>
        void SetRequiredRatedCapacity(
            decimal? ageCoefficient,
            decimal? capacityCompensationsCoefficient,
            AcOutdoorUnitCapacity acOutdoorUnitCapacity = null);

        /// <summary>
        /// 定格能力および補正能力を算出し、セット
        /// </summary>
        /// <param name="ageCoefficient">経年劣化係数</param>
        /// <param name="capacityCompensationsCoefficient">一般的な設計上の必要な補正を含む能力補整係数</param>
        /// <param name="acOutdoorUnitCapacity">設計用外気条件。室内機しか使わない場合は Nullable</param>
        void SetCorrectedCapacity(
            decimal? ageCoefficient,
            decimal? capacityCompensationsCoefficient,
            AcOutdoorUnitCapacity acOutdoorUnitCapacity = null);

        /// <summary>
        /// 室外機配管分配率算出に利用
        /// </summary>
        /// <param name="acIndoorUnitCapacityTotal">選定された室内機群から算出された能力</param>
        /// <param name="acOutdoorUnitCapacity">室外機能力の容量</param>
        void SetOutdoorUnitDistributedCapacity(AcIndoorUnitCapacityTotal acIndoorUnitCapacityTotal, AcOutdoorUnitCapacity acOutdoorUnitCapacity);
    }
}
