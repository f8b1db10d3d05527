using System;
using System.Windows.Data;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// boolの値を反転するIValueConverter
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    class InverseBooleanConverter : IValueConverter
    {
        /// <summary>
        /// 変換メソッド
        /// 値を反転する
        /// </summary>
        /// <param name="value">変換させたい値。</param>
        /// <param name="targetType">targetプロパティの型。</param>
        /// <param name="parameter">コンバータの変換処理に使うパラメータ値。</param>
        /// <param name="culture">変換処理で使う国際化に関する情報。</param>
        /// <returns>反転させた値</returns>
        public object Convert(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            // Anything not a bool, including null, converts to true; only true gives false.
            return !(value is bool) || !(bool)value;
        }

        /// <summary>
        /// 変換メソッド
        /// 値を反転する
        /// </summary>
        /// <param name="value">変換させたい値。</param>
        /// <param name="targetType">targetプロパティの型。</param>
        /// <param name="parameter">コンバータの変換処理に使うパラメータ値。</param>
        /// <param name="culture">変換処理で使う国際化に関する情報。</param>
        /// <returns>反転させた値</returns>
        public object ConvertBack(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            // Same rule back, so a round trip of a bool restores it.
            return !(value is bool) || !(bool)value;
        }
    }
}
