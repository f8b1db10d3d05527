/*
 * Enumerations for the AcLoad6 model's choices of season, calculation kind, lighting fixture, sash
 * draft, blind, minus-value handling, ceiling correction and person rounding. Each alias member
 * holds 0, the number of the member named before it, so the two compare equal.
 */
namespace Belnedex.Stabro.AcLoad6.Model
{
    /// <summary>季節（冷房＝夏季、暖房＝冬季）</summary>
    public enum SeasonType
    {
        Summer = 0,
        Winter = 1,
    }

    /// <summary>空調負荷の計算区分</summary>
    public enum AirconCalcType
    {
        冷暖房負荷 = 0,
        冷房負荷のみ = 1,
        /// <summary>
        /// None is -1, so an unset field, 0, still means 冷暖房負荷 rather than none.
        /// </summary>
        暖房負荷のみ = 2,
        /// <summary>指定なし</summary>
        None = -1,
        /// <summary>カーテン</summary>
        カーテン = 3,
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

    /// <summary>すきま風（サッシ）の計算区分</summary>
    public enum SashDraftCalcType
    {
        Automatic = 0,
        /// <summary>換気経済型A比（Automatic と同じ値）</summary>
        換気経済型A比 = Automatic,
    }

    /// <summary>ブラインドの開閉</summary>
    public enum BlindOpenType
    {
        AllDay = 0,
        /// <summary>開放（AllDay と同じ値）</summary>
        開放 = AllDay,
    }

    /// <summary>負荷のマイナス値の扱い</summary>
    public enum LoadValueMinusType
    {
        AllValue = 0,
        /// <summary>なし（AllValue と同じ値）</summary>
        なし = AllValue,
    }

    /// <summary>天井温度補正の条件</summary>
    public enum CeilingTempCorrectionConditionType
    {
        DirectInput = 0,
        /// <summary>ユーザー（DirectInput と同じ値）</summary>
        ユーザー = DirectInput,
    }

    /// <summary>人員の丸め方</summary>
    public enum HumanRoundType
    {
        /// <summary>
        /// The only member, so an unset HumanRoundType is HundredAndFive.
        /// </summary>
        HundredAndFive = 0,
    }
}
