/*
 * Enumerations for the AcLoad7 model. SeasonType adds Cooling and Heating as aliases of Summer and
 * Winter, and AirconCalcType adds 3 after values 0 to 2. The six enums from SashDraftCalcType on
 * each declare only member 0, which is also the value of an unset field.
 */
namespace Belnedex.Stabro.AcLoad7.Model
{
    /// <summary>季節（冷房＝夏季、暖房＝冬季）</summary>
    public enum SeasonType
    {
        Summer = 0,
        Winter = 1,
        /// <summary>
        /// Cooling == Summer == 0, so switch cases on both names collide and ToString on 0 may
        /// return either name.
        /// </summary>
        Cooling = Summer,
        /// <summary>
        /// Heating == Winter == 1.
        /// </summary>
        Heating = Winter,
    }

    /// <summary>空調負荷の計算区分</summary>
    public enum AirconCalcType
    {
        /// <summary>冷暖房負荷</summary>
        MainAircon = 0,
        /// <summary>冷房負荷のみ</summary>
        SummerAircon = 1,
        /// <summary>暖房負荷のみ</summary>
        WinterAircon = 2,
        全空調使用時間平均最大値 = 3,
    }

    /// <summary>照明器具の形式</summary>
    public enum LightingLoadType
    {
        /// <summary>蛍光灯 下面開放形</summary>
        Type1 = 0,
        /// <summary>蛍光灯 ルーバー有</summary>
        Type2 = 1,
        /// <summary>蛍光灯 アクリルカバー有</summary>
        Type3 = 2,
        /// <summary>LED 下面開放形</summary>
        Type4 = 3,
        /// <summary>LED ルーバー有</summary>
        Type5 = 4,
    }

    /// <summary>すきま風（サッシ）の計算区分</summary>
    public enum SashDraftCalcType
    {
        通過していない引き違い窓である = 0,
    }

    /// <summary>ブラインドの開閉</summary>
    public enum BlindOpenType
    {
        なし = 0,
    }

    /// <summary>負荷のマイナス値の扱い</summary>
    public enum LoadValueMinusType
    {
        なし = 0,
    }

    /// <summary>天井温度補正の条件</summary>
    public enum CeilingTempCorrectionConditionType
    {
        設定しない = 0,
    }

    /// <summary>実効温度差の室温区分</summary>
    public enum ETDRoomTempType
    {
        冷房 = 0,
    }

    /// <summary>設計用屋外条件の番号（地区以外）</summary>
    public enum OutdoorConditionNumber
    {
        ユーザー登録データ = 0,
    }
}
