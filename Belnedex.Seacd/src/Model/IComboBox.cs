using System.Collections.Generic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// コンボボックスのインターフェース
    /// </summary>
    /// <typeparam name="TItem">アイテムの型</typeparam>
    public interface IComboBox<TItem>
    {
        /// <summary>
        /// 表示項目取得
        /// 表示項目はデータベースに接続してマスターを取得する場合がある
        /// </summary>
        IList<TItem> List { get; }

        /// <summary>
        /// 選択中の項目
        /// </summary>
        TItem SelectedItem { get; set; }
    }
}
