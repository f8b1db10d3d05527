namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 列表示を判定するためのインターフェース
    /// </summary>
    public interface IColumnVisibility
    {
        /// <summary>
        /// 列が表示状態かどうかを判定する
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        bool IsVisible(int col);
    }
}
