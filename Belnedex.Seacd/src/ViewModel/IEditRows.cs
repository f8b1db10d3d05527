using System.Windows;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 行の追加や削除を行います
    /// </summary>
    public interface IEditRows
    {
        /// <summary>
        /// 行の編集が可能か確認する
        /// </summary>
        /// <returns></returns>
        bool CanEditRows();

        /// <summary>
        /// 行の編集が可能かユーザーに確認する
        /// </summary>
        /// <param name="row">行</param>
        /// <returns>何行変更するか確認するメッセージを表示する</returns>
        MessageBoxResult WhetherEditRow(int row);

        /// <summary>
        /// 行を編集する
        /// </summary>
        /// <param name="startRow">編集を開始する行</param>
        /// <param name="rowCount">行の長さ</param>
        bool EditRows(int startRow, int rowCount);
    }
}
