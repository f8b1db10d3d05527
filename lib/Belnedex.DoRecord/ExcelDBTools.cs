/*
 * Turns one sheet row, held as parallel lists of column names and cell values, into typed values
 * looked up by column name. RowInfo builds a name-to-position map once per row. Each ToXxxValue
 * extension reads the cell through GetValue, and most of them turn it into invariant-culture text
 * with ToStringValue and then parse that text. A cell stored as text therefore gives the same
 * result as the same number stored as a number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Belnedex.DoRecord
{
    /// <summary>
    /// ワークブックのシートをデータベースの表として読む道具: 1 行目が列名、2 行目からが 1 行 1 件。
    /// 行は RowInfo で渡され、ToXxxValue で列名から値を読む。
    /// (名前空間は呼び出し側に合わせて Belnedex.DoRecord: 呼び出し側はどれもこの名前空間だけを使っている)
    /// </summary>
    public static partial class ExcelDBTools
    {
        /// <summary>シートの 1 行から要素を作る (null を返せばその行は加えない)</summary>
        public delegate T CreateRowItemDelegate<T>(RowInfo reader, object args);

        /// <summary>
        /// シートの 1 行: 列名とセルの値。
        /// </summary>
        public class RowInfo
        {
            private readonly Dictionary<string, int> fieldIndexes;

            /// <param name="fieldNames">列名 (シートの 1 行目)</param>
            /// <param name="values">セルの値 (列名と同じ並び、空のセルは null)</param>
            public RowInfo(IList<string> fieldNames, IList<object> values)
            {
                this.FieldNames = fieldNames;
                this.Values = values;
                this.fieldIndexes = new Dictionary<string, int>();
                // Null names are not mapped, and for a repeated name only the first column is
                // kept, so GetValue reads the leftmost column of that name.
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    if (fieldNames[i] != null && !this.fieldIndexes.ContainsKey(fieldNames[i]))
                    {
                        this.fieldIndexes.Add(fieldNames[i], i);
                    }
                }
            }

            /// <summary>列名</summary>
            public IList<string> FieldNames { get; private set; }

            /// <summary>セルの値</summary>
            public IList<object> Values { get; private set; }

            /// <summary>列名の位置 (無ければ -1)</summary>
            public int GetFieldIndex(string fieldName)
            {
                int index;
                return this.fieldIndexes.TryGetValue(fieldName, out index) ? index : -1;
            }

            /// <summary>列の値 (その列が無ければ ArgumentException)</summary>
            internal object GetValue(string fieldName)
            {
                int index = this.GetFieldIndex(fieldName);
                if (index < 0)
                {
                    throw new ArgumentException("列がありません: " + fieldName, nameof(fieldName));
                }
                // A values list shorter than the names list gives null for the missing columns
                // instead of an index error.
                return index < this.Values.Count ? this.Values[index] : null;
            }
        }

        /// <summary>文字列 (空のセルは null)</summary>
        public static string ToStringValue(this RowInfo reader, string fieldName)
        {
            object value = reader.GetValue(fieldName);
            if (value == null)
            {
                return null;
            }
            // Invariant culture keeps the decimal point a dot, so a numeric cell of 1.5 becomes
            // "1.5" and the invariant parsers below read it back whatever the user's locale.
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return text.Length == 0 ? null : text;
        }

        /// <summary>真偽値 (数値は 0 以外が真、文字列は True/False か数値、空のセルは偽)</summary>
        public static bool ToBoolValue(this RowInfo reader, string fieldName)
        {
            object value = reader.GetValue(fieldName);
            if (value is bool)
            {
                return (bool)value;
            }
            string text = ToStringValue(reader, fieldName);
            if (text == null)
            {
                return false;
            }
            bool result;
            // Text such as "True" or " false " is read as a boolean, ignoring case. Anything else
            // must parse as a number, so "0.0" gives false, "2" gives true and "yes" throws
            // FormatException.
            if (bool.TryParse(text.Trim(), out result))
            {
                return result;
            }
            return decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) != 0m;
        }

        /// <summary>整数 (空のセルは 0)</summary>
        public static int ToIntValue(this RowInfo reader, string fieldName)
        {
            return ToNullableIntValue(reader, fieldName) ?? 0;
        }

        /// <summary>整数 (空のセルは null)</summary>
        public static int? ToNullableIntValue(this RowInfo reader, string fieldName)
        {
            string text = ToStringValue(reader, fieldName);
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            // The cast drops the fraction toward zero, so "2.7" gives 2 and "-2.7" gives -2; a
            // number outside the int range throws OverflowException.
            return (int)decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>10 進数 (空のセルは 0)</summary>
        public static decimal ToDecimalValue(this RowInfo reader, string fieldName)
        {
            string text = ToStringValue(reader, fieldName);
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0m;
            }
            return decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>列挙値 (名前か数値、空のセルは既定値)</summary>
        public static T ToEnumValue<T>(this RowInfo reader, string fieldName) where T : struct
        {
            string text = ToStringValue(reader, fieldName);
            if (string.IsNullOrWhiteSpace(text))
            {
                return default(T);
            }
            decimal number;
            // Numeric text is tried first, so "2" or "2.0" gives value 2 even if no member has
            // that value, and the cast to long drops any fraction. Other text must be a member
            // name, matched case-sensitively, or Enum.Parse throws ArgumentException.
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return (T)Enum.ToObject(typeof(T), (long)number);
            }
            return (T)Enum.Parse(typeof(T), text.Trim());
        }
    }
}
