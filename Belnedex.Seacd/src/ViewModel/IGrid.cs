namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 値の設定を行います
    /// </summary>
    interface IGrid
    {
        /// <summary>
        /// 値を取得する
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <returns>指定したセルの値</returns>
        object GetValue(int row, int col);

        /// <summary>
        /// 値を設定する
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <param name="value">設定する値</param>
        /// <returns>値のセットに成功すれば true </returns>
        bool SetValue(int row, int col, object value);
    }
}
