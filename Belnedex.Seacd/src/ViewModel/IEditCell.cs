using System.Windows;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// セルの編集を行います
    /// </summary>
    public interface IEditCell
    {
        /// <summary>
        /// 値を編集可能で確認する
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <param name="value">設定する値</param>
        /// <returns>構成が可能な場合は true</returns>
        bool CanEditValue(int row, int col, object value);

        /// <summary>
        /// 値を編集可能かユーザーに確認する
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <param name="value">設定する値</param>
        /// <returns>MessageBoxResult の値</returns>
        MessageBoxResult WhetherEditValue(int row, int col, object value);

        /// <summary>
        /// 値を編集する
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <param name="value">設定する値</param>
        /// <returns>編集が成功した場合は true</returns>
        /// <remarks>編集が失敗した場合は 元の値に戻ります</remarks>
        bool EditValue(int row, int col, object value);
    }
}
