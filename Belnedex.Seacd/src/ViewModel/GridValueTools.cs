/*
 * Static helpers for grid cells: they convert a cell's value into a property's type, pick a
 * default value per property type, and compare two values so that null and empty count as equal.
 */
using System;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// セル情報取得用クラス
    /// </summary>
    public static class GridValueTools
    {
        /// <summary>
        /// セルの値をプロパティの型に変換してから返します。
        /// </summary>
        /// <param name="value">セルの値</param>
        /// <param name="type">プロパティの型</param>
        /// <returns>プロパティに設定する値の型に変換後セルの値</returns>
        public static object CastValue(object value, Type type)
        {
            object newValue = null;
            if (value != null)
            {
                // Every branch but the last converts from this text, not from the original object.
                string txt = value.ToString();
                if (type == typeof(decimal?) || type == typeof(decimal))
                {
                    // Both decimal and decimal? go through ToNullableDecimal.
                    newValue = ConvertUtilities.ToNullableDecimal(txt);
                }
                else if (type == typeof(string))
                {
                    newValue = txt;
                }
                else if (type == typeof(bool?) || type == typeof(bool))
                {
                    bool result = false;
                    // bool.TryParse accepts "true" or "false" in any letter case. Any other text
                    // leaves the result null.
                    if (bool.TryParse(txt, out result))
                    {
                        newValue = result;
                    }
                }
                else if (type.IsEnum)
                {
                    try
                    {
                        // Enum.Parse accepts member names or numeric text. Text it rejects leaves
                        // the result null, because the exception is swallowed.
                        newValue = Convert.ChangeType(Enum.Parse(type, txt), type);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        // Other types convert the original value to the type underlying a
                        // Nullable<T>, so int? converts to int. A failed conversion leaves null.
                        newValue = Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type);
                    }
                    catch
                    {
                    }
                }
            }

            return newValue;
        }

        /// <summary>
        /// プロパティに設定するデフォルトの値を返します。
        /// </summary>
        public static object GetDefalut(Type type)
        {
            // Nullable types, string and any type not listed get null. Only decimal, bool and int
            // get their zero values.
            object newValue = null;
            if (type == typeof(decimal?))
            {
                newValue = null;
            }
            else if (type == typeof(decimal))
            {
                newValue = 0m;
            }
            else if (type == typeof(string))
            {
                newValue = null;
            }
            else if (type == typeof(bool?))
            {
                newValue = null;
            }
            else if (type == typeof(bool))
            {
                newValue = false;
            }
            else if (type == typeof(int?))
            {
                newValue = null;
            }
            else if (type == typeof(int))
            {
                newValue = 0;
            }

            return newValue;
        }

        /// <summary>
        /// 二つの値が等しいかどうかを返します。
        /// </summary>
        public static bool ValueEquals(object value1, object value2)
        {
            bool isEquals = false;
            // When both values are empty by StringTools.IsNullOrEmpty they count as equal. When
            // only one is empty they count as unequal.
            bool isNull1 = StringTools.IsNullOrEmpty(value1);
            bool isNull2 = StringTools.IsNullOrEmpty(value2);
            if (isNull1 && isNull2)
            {
                isEquals = true;
            }
            else if (!isNull1 && !isNull2)
            {
                // object.Equals compares types as well, so a boxed int 1 and a boxed decimal 1m
                // are not equal.
                isEquals = value1.Equals(value2);
            }

            return isEquals;
        }
    }
}
