/*
 * Supplies ja-JP culture objects that ignore user overrides, and swaps the current thread's
 * culture while returning the previous one so the caller can restore it afterwards.
 */
using System.Globalization;
using System.Threading;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// カルチャツール（文化圏）クラス
    /// </summary>
    public static class CultureTools
    {
        /// <summary>
        /// カルチャ情報の作成（ja-JP）
        /// </summary>
        /// <returns>カルチャ情報</returns>
        public static CultureInfo CreateCultureInfoJaJp()
        {
            // Passing false for useUserOverride ignores the machine's regional settings, so
            // formatting stays at the culture's defaults; each call returns a new instance.
            var japanCultureInfo = new CultureInfo("ja-JP", false);
            return japanCultureInfo;
        }

        /// <summary>
        /// 簡易 WBDB の表示に使用する
        /// </summary>
        public static CultureInfo CultureInfoJaJp = new CultureInfo("ja-JP", false);

        /// <summary>
        /// 現在のスレッドにカルチャ情報をセットする
        /// </summary>
        /// <param name="cultureInfo">カルチャ情報</param>
        /// <returns>元のカルチャ情報</returns>
        public static CultureInfo SetCurrentCulture(CultureInfo cultureInfo)
        {
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            return currentCulture;
        }
    }
}
