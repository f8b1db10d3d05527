/*
 * Adds DisplayName to any enum value. It finds the enum field matching the value's name by
 * reflection and returns the Name of its first DisplayAttribute, or the plain member name when the
 * field has none.
 */
using Belnedex.Seacd.Model;
using System;
using System.Linq;
using System.Reflection;

namespace Belnedex.Seacd.Logic
{
    public static class AttributeExtentions
    {
        /// <summary> 列挙型に紐づけられた表示文字列を取得 </summary>
        public static string DisplayName<TEnum>(this TEnum value)
            where TEnum : Enum
        {
            string retStr = null;

            // 表示名を取得
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DisplayAttribute[] attributes = fi.GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];

            if (attributes != null && attributes.Any())
            {
                retStr = attributes[0].Name;
            }
            else
            {
                //表示名がない場合はデフォルト
                retStr = Enum.GetName(typeof(TEnum), value);
            }

            return retStr;
        }
    }
}
