namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 負荷の集計値のモデル
    /// </summary>
    public interface ILoadValue
    {
        /// <summary>
        /// 室内--冷房顕熱負荷
        /// </summary>
        LoadTimeValue IndoorCoolingSHTime { get; }

        /// <summary>
        /// 室内--冷房潜熱負荷
        /// </summary>
        LoadTimeValue IndoorCoolingLHTime { get; }

        /// <summary>
        /// 室内--暖房負荷
        /// </summary>
        decimal? IndoorHeating { get; set; }

        /// <summary>
        /// 外気--冷房顕熱負荷
        /// </summary>
        LoadTimeValue OutdoorAirCoolingSHTime { get; }

        /// <summary>
        /// 外気--冷房潜熱負荷
        /// </summary>
        LoadTimeValue OutdoorAirCoolingLHTime { get; }

        /// <summary>
        /// 外気--冷房負荷
        /// </summary>
        LoadTimeValue OutdoorAirCoolingTime { get; }

        /// <summary>
        /// 外気--暖房負荷
        /// </summary>
        decimal? OutdoorAirHeating { get; set; }

        /// <summary>
        /// 合計--冷房顕熱負荷
        /// </summary>
        LoadTimeValue TotalCoolingSHTime { get; }

        /// <summary>
        /// 合計--冷房潜熱負荷
        /// </summary>
        LoadTimeValue TotalCoolingLHTime { get; }

        /// <summary>
        /// 合計--冷房負荷
        /// </summary>
        LoadTimeValue TotalCoolingTime { get; }

        /// <summary>
        /// 合計--暖房負荷
        /// </summary>
        decimal? TotalHeating { get; }

        /// <summary>
        /// 合計負荷--冷房顕熱の最大値
        /// </summary>
        decimal? MaxLoadCoolingSH { get; }

        /// <summary>
        /// 合計負荷--冷房潜熱込みの最大値
        /// </summary>
        decimal? MaxLoadCooling { get; }

        /// <summary>
        /// 合計--暖房負荷の最大値
        /// </summary>
        decimal? MaxLoadHeating { get; }

        /// <summary>
        /// キャッシュされている情報をクリアする
        /// </summary>
        void ClearCache();
    }
}
