/*
 * Converts loosely typed values to bool, int, decimal, double, Guid and enums, mostly turning
 * unparsable input into null or a default value instead of throwing. The string-based parsers go
 * through ConvertToString, so null becomes an empty string and fails to parse. The non-nullable
 * wrappers then replace null with false or 0.
 */
using System;
using System.Globalization;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 変換クラス
    /// </summary>
    public static class ConvertUtilities
    {
        /// <summary> 文字列をブール値に変換する </summary>
        public static bool ToBool(object value)
            => ToNullableBool(value) ?? false;

        /// <summary> 文字列を整数に変換する </summary>
        public static int ToInt(this object value)
            => ToNullableInt(value) ?? 0;

        /// <summary> 文字列を実数に変換する </summary>
        public static double ToDouble(object value)
        {
            try
            {
                return Convert.ToDouble(value);
            }
            catch
            {
                return 0;
            }
        }


        /// <summary> 文字列を10進数に変換する </summary>
        public static decimal ToDecimal(this object value)
            => ToNullableDecimal(value) ?? 0;

        /// <summary> 文字列をブール値に変換する </summary>
        public static bool? ToNullableBool(object value)
        {
            string s = ConvertToString(value);
            if (!string.IsNullOrWhiteSpace(s))
            {
                // Only "1", "true" and "t" (any case) give true. Anything else, including "false"
                // and "0", gives null rather than false, and ToBool then maps that to false.
                if ((s == "1") || (s.ToLower() == "true") || (s.ToLower() == "t"))
                {
                    return true;
                }
            }
            return null;
        }

        /// <summary>文字列を整数に変換する</summary>
        public static int? ToNullableInt(this object value)
        {
            // NumberStyles.Number with the invariant culture allows sign, whitespace and comma
            // group separators regardless of machine settings, so "1,234" parses to 1234.
            if (int.TryParse(ConvertToString(value), NumberStyles.Number, CultureInfo.InvariantCulture, out int result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary> 文字列を10進数に変換する </summary>
        public static decimal? ToNullableDecimal(this object value)
        {
            if (decimal.TryParse(ConvertToString(value), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary> 文字列を Guid に変換する </summary>
        public static Guid ToGuid(string value)
            => Guid.TryParse(value, out var result) ? result : Guid.Empty;

        /// <summary> 文字列に変換する </summary>
        public static string ConvertToString(this object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value.ToString();
        }

        /// <summary>
        /// 指定した文字列をジェネリックのenum値に変換して返します。
        ///   指定した文字列に該当するenum値がない場合は、enumクラスのデフォルト値が返却されます
        ///   enumクラスに[Flags]が指定されている場合は、複数のenumの組み合わせを表現する文字列を
        ///   カンマ区切りとして、enum同士を論理和したものを返します。
        /// </summary>
        public static TEnum ToEnum<TEnum>(this string value) where TEnum : struct, Enum
        {
            // This Enum.TryParse overload is case-sensitive and also accepts numeric strings.
            if (Enum.TryParse(value, out TEnum result))
            {
                return result;
            }
            return default(TEnum);
        }

        /// <summary>
        /// 指定したenum生成用の整数をジェネリックのenum値に
        /// 変換して返します。
        /// 指定した整数を指定したenumでEnum.ToObjectメソッドで
        /// 生成したオブジェクトをジェネリックで指定したメソッドに
        /// キャストしてから返します。
        /// そのため、指定した整数に該当するenum値が
        /// あればそれを、なければenumクラスのデフォルト値が返却されます
        /// </summary>
        public static TEnum ToEnum<TEnum>(this int value) where TEnum : Enum
            => (TEnum)Enum.ToObject(typeof(TEnum), value);
    }
}
