/*
 * Helpers for decimal values where null means no value. Addition and maximum treat null as absent
 * rather than zero, and the rounding forms pass null through. Round uses Math.Round. RoundUp and
 * RoundDown scale by a power of ten, apply Ceiling, Floor or Truncate, and scale back, so a
 * negative digit count rounds to tens, hundreds and so on.
 */
using System;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 計算値（値なし=null を含む）の足し算・比較・端数処理（端数処理は拡張メソッドとしても呼べる）
    /// </summary>
    public static class MathUtilities
    {
        /// <summary>足し算。片方が null ならもう片方、両方 null なら null。</summary>
        public static decimal? AddValue(this decimal? value1, decimal? value2)
        {
            if (value1 == null)
            {
                return value2;
            }
            if (value2 == null)
            {
                return value1;
            }
            // Decimal addition throws OverflowException when the sum is out of range.
            return value1.Value + value2.Value;
        }

        /// <summary>大きい方。片方が null ならもう片方、両方 null なら null。</summary>
        public static decimal? MaxValue(decimal? value1, decimal? value2)
        {
            if (value1 == null)
            {
                return value2;
            }
            if (value2 == null)
            {
                return value1;
            }
            return Math.Max(value1.Value, value2.Value);
        }

        /// <summary>四捨五入（小数 digits 桁に。0.5 は 0 から遠い方へ）</summary>
        public static decimal Round(this decimal value, int digits)
        {
            // Math.Round accepts digits only from 0 to 28 and throws otherwise. For example, 2.345
            // at 2 digits gives 2.35, and -2.5 at 0 digits gives -3.
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        /// <summary>四捨五入（null は null）</summary>
        public static decimal? Round(this decimal? value, int digits)
        {
            return value == null ? (decimal?)null : Round(value.Value, digits);
        }

        /// <summary>丸め（中間値の扱いを指定。null は null）</summary>
        public static decimal? Round(this decimal? value, int digits, MidpointRounding mode)
        {
            return value == null ? (decimal?)null : Math.Round(value.Value, digits, mode);
        }

        /// <summary>切り上げ（小数 digits 桁に。0 から遠い方へ）</summary>
        public static decimal RoundUp(this decimal value, int digits)
        {
            decimal scale = Scale(digits);
            // 1.231 at 2 digits becomes 123.1, rises to 124 and gives 1.24. -1.231 becomes -123.1,
            // falls to -124 and gives -1.24, away from zero.
            return value >= 0 ? Math.Ceiling(value * scale) / scale : Math.Floor(value * scale) / scale;
        }

        /// <summary>切り上げ（null は null）</summary>
        public static decimal? RoundUp(this decimal? value, int digits)
        {
            return value == null ? (decimal?)null : RoundUp(value.Value, digits);
        }

        /// <summary>切り捨て（小数 digits 桁に。0 に近い方へ）</summary>
        public static decimal RoundDown(this decimal value, int digits)
        {
            decimal scale = Scale(digits);
            // Truncate drops toward zero: -1.239 at 2 digits gives -1.23.
            return Math.Truncate(value * scale) / scale;
        }

        /// <summary>切り捨て（null は null）</summary>
        public static decimal? RoundDown(this decimal? value, int digits)
        {
            return value == null ? (decimal?)null : RoundDown(value.Value, digits);
        }

        private static decimal Scale(int digits)
        {
            // Digits 2 give 100, and digits -1 give 0.1, so RoundDown(1234, -1) is Truncate(123.4)
            // / 0.1 = 1230.
            decimal scale = 1m;
            for (int i = 0; i < digits; i++)
            {
                scale *= 10m;
            }
            for (int i = 0; i > digits; i--)
            {
                scale /= 10m;
            }
            return scale;
        }
    }
}
