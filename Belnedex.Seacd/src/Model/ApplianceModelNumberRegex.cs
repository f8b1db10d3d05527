/*
 * Holds a set of model-number patterns written as one slash-separated string and tests text
 * against them. Setting Text rebuilds the Regex list, and Contains reports whether any pattern
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 機器情報用型番正規表現文字列管理クラス
    /// </summary>
    public class ApplianceModelNumberRegex
    {
        #region Fields
        /// <summary>
        /// セパレーターとして使用する文字
        /// </summary>
        private const char separatorChar = '/';

        private string text;

        private List<Regex> items = new List<Regex>();
        #endregion

        #region Methods

        /// <summary>
        /// コンストラクター
        /// </summary>
        public ApplianceModelNumberRegex()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// 変換前の正規表現文字列
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    items.Clear();

                    // 正規表現に変換する
                    if (!string.IsNullOrEmpty(text))
                    {
                        var splitText = text.Split(separatorChar);
                        foreach (var item in splitText)
                        {
                            items.Add(new Regex(item));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 変換後の正規表現一覧
        /// </summary>
        public IEnumerable<Regex> Items
        {
            get { return items; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// 検索文字列が一つでも含まれていたらTrue
        /// </summary>
        /// <param name="findText"></param>
        /// <returns></returns>
        public bool Contains(string findText)
        {
            // Matches are unanchored, so a pattern may hit anywhere in findText; with no patterns
            // the result is false.
            return items.Any(item => item.IsMatch(findText));
        }
        #endregion
    }
}
