/*
 * Enumerations for the load-calculation model: season, calculation kind, lighting fixture, blind,
 * minus-value, ceiling-correction and sash-draft choices. Several members are aliases that hold
 * another member's number, so the two compare equal and ToString on that value may return either
 * name.
 */
namespace Belnedex.Stabro.AcLoad.Model
{
    /// <summary>季節（冷房＝夏季、暖房＝冬季）</summary>
    public enum SeasonType
    {
        /// <summary>
        /// Numbers are explicit, so reordering these members does not change any value.
        /// </summary>
        Summer = 0,
        Winter = 1,
    }

    /// <summary>空調負荷の計算区分</summary>
    public enum AirconCalcType
    {
        /// <summary>
        /// Zero, so also the value of an unset field.
        /// </summary>
        冷暖房負荷 = 0,
        冷房負荷のみ = 1,
        暖房負荷のみ = 2,
        /// <summary>空調機の計算法による（区分の指定なし。冷暖房負荷と同じ値）</summary>
        空調機計算法 = 冷暖房負荷,
    }

    /// <summary>照明器具の形式</summary>
    public enum LightingLoadType
    {
        蛍光灯_下面開放形 = 0,
        蛍光灯_ルーバー有 = 1,
        蛍光灯_アクリルカバー有 = 2,
        LED_下面開放形 = 3,
        LED_ルーバー有 = 4,
    }

    /// <summary>ブラインドの開閉</summary>
    public enum BlindOpenType
    {
        Close = 0,
        /// <summary>調節なし（Close と同じ値）</summary>
        調節なし = Close,
    }

    /// <summary>負荷のマイナス値の扱い</summary>
    public enum LoadValueMinusType
    {
        None = 0,
        /// <summary>設定なし（None と同じ値）</summary>
        設定なし = None,
    }

    /// <summary>天井温度補正の条件</summary>
    public enum CeilingTempCorrectionConditionType
    {
        CalcByType = 0,
        /// <summary>係数0（CalcByType と同じ値）</summary>
        係数0 = CalcByType,
    }

    /// <summary>すきま風（サッシ）の計算区分</summary>
    public enum SashDraftCalcType
    {
        風量計算法 = 0,
    }

}
