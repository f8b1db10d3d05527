/*
 * Psychrometric calculations for moist air at sea-level pressure: saturation vapour pressure from
 * dry-bulb temperature, humidity ratio from relative humidity, specific enthalpy, and wet-bulb
 * temperature found by iteration. The nullable Calc methods are the entry points; they read a
 * missing value as zero, derive the humidity ratio, then round and clamp the result to a display
 * range. GetAirWB builds on GetAirPws, GetAirXpNonRound and GetAirH.
 */
using System;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 各値を計算する
    /// </summary>
    public static class HeatCalc
    {

        /// <summary>
        /// 空気圧(kPa)
        /// </summary>
        private static readonly decimal p0 = 101325 / 1000m; // [kPa] ref.空気調和・衛生工学会 便覧 基礎編 第１２版 第４巻 p.10

        /// <summary>
        /// ０℃、絶対温度（Ｋ）
        /// </summary>
        private static readonly decimal zerodoK = 273.15m;  // [K]

        /// <summary>
        /// 標準状態での水の蒸発潜熱（J/kg）
        /// </summary>
        private static readonly decimal r0 = 2501000m;  // [J/kg]

        /// <summary>
        /// 空気の定圧比熱（J/kg･K）
        /// </summary>
        private static readonly decimal ca = 1005.0m;  // [J/kg･K]

        /// <summary>
        /// 水蒸気の定圧比熱（解析値）（J/kg･K）
        /// </summary>
        private static readonly decimal cv = 1846.0m;  // [J/kg･K]

        /// <summary>
        /// 純水の比熱（J/kg･K）
        /// </summary>
        private static readonly decimal cw = 4186m;  // [J/kg･K]

        /// <summary>
        /// 氷の比熱（J/kg･K）
        /// </summary>
        private static readonly decimal cc = 2093m;  // [J/kg･K]

        /// <summary>
        /// 標準状態での氷の溶解潜熱（J/kg）
        /// </summary>
        private static readonly decimal rc = 333600m;  // [J/kg]

        /// <summary>
        /// 最大湿球温度
        /// </summary>
        private static readonly decimal MaxWB = 99.9m;  // [℃]

        /// <summary>
        /// 最小湿球温度
        /// </summary>
        private static readonly decimal MinWB = -99.9m;  // [℃]

        /// <summary>
        /// 最大比エンタルピー[単位：kJ/kg(DA)]
        /// </summary>
        private static readonly decimal MaxH = 999.9m;

        /// <summary>
        /// 最小比エンタルピー[単位：kJ/kg(DA)]
        /// </summary>
        private static readonly decimal MinH = -999.9m;

        /// <summary>
        /// 最大絶対湿度
        /// </summary>
        private static readonly decimal MaxX = 9.9999m;

        /// <summary>
        /// 最小絶対湿度
        /// </summary>
        private static readonly decimal MinX = 0m;

        /// <summary>
        /// 空気湿球温度(℃)を計算する
        /// </summary>
        /// <param name="db">乾球温度(℃)</param>
        /// <param name="rh">相対湿度(%)</param>
        /// <returns>空気湿球温度(-99.9～99.9 ℃)</returns>
        public static decimal? CalcWB(decimal? db, decimal? rh)
        {
            //絶対湿度の計算
            decimal x = GetAirX(db.GetValueOrDefault(), rh.GetValueOrDefault());

            //空気湿球温度の計算
            decimal twb = GetAirWB(db.GetValueOrDefault(), x);
            // A null db or rh was read as zero above, so this method never returns null; the value
            // is rounded to one decimal and then clamped into -99.9..99.9 rather than failing when
            // out of range.
            twb = MathUtilities.Round(twb, 1);
            twb = Math.Min(twb, MaxWB);
            twb = Math.Max(twb, MinWB);
            return twb;
        }

        /// <summary>
        /// 空気エンタルピー(kJ/kg)を計算する
        /// </summary>
        /// <param name="db">乾球温度(℃)</param>
        /// <param name="rh">相対湿度(%)</param>
        /// <returns>空気エンタルピー(-999.9～999.9 kJ/kg)</returns>
        public static decimal? CalcH(decimal? db, decimal? rh)
        {
            //絶対湿度の計算
            decimal x = GetAirX(db.GetValueOrDefault(), rh.GetValueOrDefault());

            //比エンタルピーの計算
            decimal h = GetAirH(db.GetValueOrDefault(), x);
            // Rounded to one decimal, then clamped to -999.9..999.9; for example 25℃ at 50% gives
            // x of about 0.0099 and h = (1005*25 + (1846*25 + 2501000)*0.0099)/1000, about 50.3
            // kJ/kg.
            h = MathUtilities.Round(h, 1);
            h = Math.Min(h, MaxH);
            h = Math.Max(h, MinH);
            return h;
        }

        /// <summary>
        /// 空気絶対湿度(kg/kg')を計算する
        /// </summary>
        /// <param name="db">乾球温度(℃)</param>
        /// <param name="rh">相対湿度(%)</param>
        /// <returns>空気絶対湿度(0～9.9999 kg/kg')</returns>
        public static decimal? CalcX(decimal? db, decimal? rh)
        {
            //絶対湿度の計算
            decimal x = GetAirX(db.GetValueOrDefault(), rh.GetValueOrDefault());
            // x already comes back rounded to four places from GetAirXp; the clamp keeps it within
            // 0..9.9999, so a negative result, such as from a negative rh, becomes 0.
            x = MathUtilities.Round(x, 4);
            x = Math.Min(x, MaxX);
            x = Math.Max(x, MinX);
            return x;
        }

        /// <summary>
        /// 空気圧(kPa)を算出する
        /// </summary>
        /// <param name="z">	高さ(m)</param>
        /// <returns>空気圧の計算値(kPa)</returns>
        public static decimal GetAirP(decimal z = 0)
        {
            // At the default z = 0 the power term is 1 and the result is exactly p0, 101.325 kPa,
            // which is the pressure GetAirXpNonRound uses.
            decimal ret = p0 * (decimal)Math.Pow((double)(1 - 0.0065M * z / (15 + zerodoK)), 5.256); //[kPa]
            return ret;
        }

        /// <summary>
        /// 飽和水蒸気圧(kPa)を取得する
        /// </summary>
        /// <param name="db">乾球温度(℃)</param>
        /// <returns>空気圧の計算値(kPa)</returns>
        public static decimal GetAirPws(decimal db)
        {
            // The formulas work in kelvin; one form is used above 0℃ and another at or below it,
            // and the /1000 turns the result into kPa.
            decimal Tk = db + zerodoK;
            decimal ret;

            ret = default(decimal);
            try
            {
                if (db > 0)
                {
                    //飽和水蒸気圧の計算（温度が0℃より高い）
                    ret = (decimal)(
                        Math.Exp((double)(-5800.2206M / Tk + 1.3914993M - 0.048640239M * Tk
                            + 0.41764768M * (decimal)Math.Pow(10, -4) * (decimal)Math.Pow((double)Tk, 2) - 0.14452093M * (decimal)Math.Pow(10, -7) * (decimal)Math.Pow((double)Tk, 3)
                        + 6.5459673M * (decimal)Math.Log((double)Tk))) / 1000);
                }
                else
                {
                    //飽和水蒸気圧の計算（温度が0℃以下）
                    ret = (decimal)(Math.Exp((double)(-5674.5359M / Tk + 6.3925247M - 0.9677843M * (decimal)Math.Pow(10, -2) * Tk + 0.62215701M * (decimal)Math.Pow(10, -6) * (decimal)Math.Pow((double)Tk, 2)
                    + 0.20747825M * (decimal)Math.Pow(10, -8) * (decimal)Math.Pow((double)Tk, 3) - 0.9484024M * (decimal)Math.Pow(10, -12) * (decimal)Math.Pow((double)Tk, 4)
                    + 4.1635019M * (decimal)Math.Log((double)Tk))) / 1000);
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported through ExceptionLogic and 0 is returned instead of
                // throwing; a Tk of zero or below makes the division or the decimal cast throw.
                ExceptionLogic.Show(ex);
            }

            return ret;
        }

        /// <summary>
        /// 絶対湿度(kg/kg’)を計算する
        /// </summary>
        /// <param name="db">乾球温度(℃)</param>
        /// <param name="rh">相対湿度(%)</param>
        /// <returns>空気絶対湿度(kg/kg')</returns>
		public static decimal GetAirX(decimal db, decimal rh)
        {
            // rh is a percentage, so 50 halves the saturation pressure; the humidity ratio comes
            // back already rounded to four places.
            decimal pw = GetAirPws(db) * rh / 100;          //[kPa]
            decimal x = GetAirXp(pw);               //[kg/kg']
            return x;
        }

        /// <summary>
        /// 絶対湿度(kg/kg')を直接計算する
        /// </summary>
        /// <param name="pw">水蒸気圧（kPa）</param>
        /// <returns>絶対湿度（kg/kg'）</returns>
        public static decimal GetAirXp(decimal pw)
        {
            decimal ret = GetAirXpNonRound(pw);
            // AwayFromZero makes 0.00985 round to 0.0099 rather than to the banker's-rounding
            // result 0.0098.
            ret = Math.Round(ret, 4, MidpointRounding.AwayFromZero);
            return ret;
        }

        /// <summary>
        /// 丸めない絶対湿度(kg/kg')を直接計算する
        /// </summary>
        /// <param name="pw">水蒸気圧（kPa）</param>
        /// <returns>丸めない絶対湿度（kg/kg'）</returns>
        public static decimal GetAirXpNonRound(decimal pw)
        {
            // The denominator is the dry-air partial pressure at 101.325 kPa: a pw equal to that
            // pressure divides by zero, and a larger one makes x negative.
            decimal ret = 0.62198M * pw / (GetAirP() - pw); //[kg/kg']
            return ret;
        }

        /// <summary>
        /// 比エンタルピー(kJ/kg')を計算する
        /// </summary>
        /// <param name="db">乾球温度(℃)</param>
        /// <param name="x">絶対湿度(kg/kg')</param>
        /// <returns>空気比エンタルピー(kJ/kg)</returns>
        public static decimal GetAirH(decimal db, decimal x)
        {
            // Works in J/kg: sensible heat of the dry air plus x kilograms of vapour carrying the
            // latent heat r0 and its own sensible heat, then divided by 1000 for kJ/kg.
            decimal ret = ca * db + (cv * db + r0) * x;
            ret /= (decimal)1000;
            return ret;
        }

        /// <summary>
        /// 湿球温度(℃)を計算する
        /// </summary>
        /// <param name="db">乾球温度</param>
        /// <param name="x">絶対湿度(kg/kg')</param>
        /// <returns>空気空気湿球温度(℃)</returns>
        public static decimal GetAirWB(decimal db, decimal x)
        {
            decimal ret;

            ret = default(decimal);

            //湿球温度は比エンタルピーから計算（ニュートン法にて収束計算）
            decimal twb = db;
            // Newton iteration on the wet-bulb balance: a1 is the enthalpy of saturated air at twb
            // minus the given h, less (wx1 - x) times the condensate enthalpy from GetAirWBsub,
            // and r is its forward-difference slope over 0.1℃. It starts at the dry-bulb
            // temperature and stops when a step moves at most 0.02℃ or after ten steps, returning
            // the last estimate either way.
            decimal h = GetAirH(db, x) * 1000;
            for (int i = 0; i < 10; i++)
            {
                decimal wx1 = GetAirXpNonRound(GetAirPws(twb));
                decimal a1 = GetAirH(twb, wx1) * 1000 - h - (wx1 - x) * GetAirWBsub(twb);
                decimal wx2 = GetAirXpNonRound(GetAirPws(twb + 0.1M));
                decimal r = ((GetAirH(twb + 0.1M, wx2) * 1000 - h - (wx2 - x) * GetAirWBsub(twb + 0.1M)) - a1) / 0.1M;
                ret = twb - a1 / r;
                if (Math.Abs(ret - twb) <= 0.02M)
                {
                    break;
                }

                twb = ret;
            }

            return ret;
        }

        /// <summary>
        /// Gives the enthalpy per kilogram of the condensate at twb, liquid water at or above 0℃
        /// and ice below it; for example twb = -5 gives -333600 + 2093*(-5) = -344065 J/kg.
        /// </summary>
        private static decimal GetAirWBsub(decimal twb)
        {
            decimal ret;
            if (twb >= 0)
            {
                ret = cw * twb;
            }
            else
            {
                ret = -rc + (cc * twb);
            }

            return ret;
        }
    }
}
