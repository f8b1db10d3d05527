namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// CellView属性の確認または設定を行います
    /// </summary>
    public interface ICellView
    {
        /// <summary>
        /// CellView属性の取得
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <returns>値のキャスト エラーが発生した場合や、値が null 参照値の場合は null、値が true の場合は true、値が false の場合は false</returns>
        bool? IsLocked(int row, int col);

        /// <summary>
        /// セルの値の表示状態の取得
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <returns></returns>
        bool IsValueVisible(int row, int col);
    }
}
