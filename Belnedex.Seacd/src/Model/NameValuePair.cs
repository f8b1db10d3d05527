/*
 * Pairs a display name with a typed value as one item. ToString returns the name, so a list
 * control shows the text while code reads Value. Convert and ConvertCollection build items from
 * key/value pairs whose key becomes the value and whose string becomes the name.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// リストボックスのアイテムソースに使用するデータを扱います。
    /// </summary>
    public class NameValuePair<T>
    {
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public NameValuePair()
        {
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public NameValuePair(string name, T value)
        {
            this.Name = name;
            this.Value = value;
        }

        /// <summary>
        /// 名前を設定、取得します。
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 値を設定、取得します。
        /// </summary>
        public T Value
        {
            get;
            set;
        }

        /// <summary>
        /// 文字列表現を取得します。
        /// </summary>
        public override string ToString()
        {
            // Returns Name unchanged, so an item from the parameterless constructor displays as
            // null.
            return this.Name;
        }

        /// <summary>
        /// Keyを値、Valueを名前に設定したインスタンスを返します。
        /// </summary>
        public static NameValuePair<T> Convert(KeyValuePair<T, string> keyValue)
        {
            // The pair is swapped: Key becomes Value and the string becomes Name, e.g. (3, "A3")
            // gives Name "A3", Value 3.
            return new NameValuePair<T>(keyValue.Value, keyValue.Key);
        }
        /// <summary>
        /// <see cref="KeyValuePair{T, String}"/>をインスタンスをNameValuePair{T}に変換します。
        /// </summary>
        public static IEnumerable<NameValuePair<T>> ConvertCollection(IEnumerable<KeyValuePair<T, string>> keyValues)
        {
            // Builds the list eagerly, enumerating the input once in order; an empty input yields
            // an empty list.
            List<NameValuePair<T>> nameValuePairs = new List<NameValuePair<T>>();
            foreach (KeyValuePair<T, string> keyValue in keyValues)
            {
                nameValuePairs.Add(NameValuePair<T>.Convert(keyValue));
            }
            return nameValuePairs;
        }
    }
}
