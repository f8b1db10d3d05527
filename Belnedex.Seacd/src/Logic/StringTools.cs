/*
 * Small string helpers that take null or empty input and return a fixed result for it instead of
 * throwing.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 文字列の共通処理（null を受け付ける）
    /// </summary>
    public static class StringTools
    {
        /// <summary>値が null か、文字にすると空か</summary>
        public static bool IsNullOrEmpty(this object value)
        {
            // The check runs on ToString(), so any object whose text form is empty also counts as
            // empty.
            return string.IsNullOrEmpty(value?.ToString());
        }

        /// <summary>
        /// 文字列が検索文字列に当てはまるか。
        /// </summary>
        /// <param name="isPerfectMatch">true なら全体が一致するとき、false なら検索文字列を含むとき</param>
        public static bool IsMatchString(string text, string searchString, bool isPerfectMatch)
        {
            if (text == null || searchString == null)
            {
                // Either side being null gives false, even when both are null.
                return false;
            }
            return isPerfectMatch ? text == searchString : text.Contains(searchString);
        }

        /// <summary>検索文字列をすべて置き換えます（null のときはそのまま）。</summary>
        public static string Replace(string text, string searchString, string replacementString)
        {
            // An empty search string returns the text unchanged here, because string.Replace
            // rejects it; a null replacement removes each match.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(searchString))
            {
                return text;
            }
            return text.Replace(searchString, replacementString ?? string.Empty);
        }

        /// <summary>検索文字列が現れる回数</summary>
        public static int CountChar(string text, string searchString)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(searchString))
            {
                return 0;
            }
            int count = 0;
            // Each search resumes after the whole match, so matches do not overlap: "aaaa" with
            // "aa" counts 2, not 3.
            for (int index = text.IndexOf(searchString); index >= 0; index = text.IndexOf(searchString, index + searchString.Length))
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// 「接頭辞＋番号」のうち、使われていない最小の番号（1から）の名前を返します。
        /// </summary>
        public static string GetMissingNumber(IEnumerable<string> names, string prefix)
        {
            var used = new HashSet<string>(names ?? Enumerable.Empty<string>());
            int number = 1;
            // For example, names Room1 and Room3 with prefix Room give Room2, and null names give
            // Room1.
            while (used.Contains(prefix + number))
            {
                number++;
            }
            return prefix + number;
        }

        /// <summary>index の1文字を置き換えます。</summary>
        public static string ReplaceAt(string text, int index, string replacement)
        {
            // The index must lie inside text, or Substring throws; the replacement may be any
            // length, including empty.
            return text.Substring(0, index) + replacement + text.Substring(index + 1);
        }

        /// <summary>文字列の一部を取り出します。範囲が文字列を越える分は無視します（null は null）。</summary>
        public static string Substring(string text, int startIndex, int length)
        {
            if (text == null || startIndex >= text.Length)
            {
                return text == null ? null : string.Empty;
            }
            // The length is clipped to what remains: ("abc", 1, 5) gives "bc", and a startIndex of
            // 3 or more gives "".
            return text.Substring(startIndex, System.Math.Min(length, text.Length - startIndex));
        }
    }
}
