/*
 * Shows the view model's error list in a ListView, attaches to the view model on the first Loaded,
 * and on a "this" notification refreshes the view model and rebinds. Clicking a column header
 * sorts the list by that column's bound property, switching direction on repeated clicks.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    public partial class AcSelectionErrorListView : UserControl, IClearViewable
    {
        #region Field

        /// <summary>
        /// Set once in this_Loaded; vm_PropertyChanged is subscribed only after this is set.
        /// </summary>
        private Belnedex.Seacd.ViewModel.AcSelectionErrorListViewModel vm;

        #endregion Field

        #region Constructor

        public AcSelectionErrorListView()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Public Method（IClearViewable）

        // ビュー単位で初期化
        public void ClearView()
        {
            // 表示選択をなくす
            this.errorListView.SelectedItems.Clear();
        }

        #endregion Public Method（IClearViewable）

        #region Event Method

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            //一度でもLoadedしていればスキップ
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (Belnedex.Seacd.ViewModel.AcSelectionErrorListViewModel)this.DataContext;
                this.vm.PropertyChanged += this.vm_PropertyChanged;
            }
        }

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                // The view model is updated before the rebind, so the re-evaluated bindings read
                // the refreshed list.
                this.vm.Update();
                //エラーリスト更新
                object context = this.DataContext;
                // Setting null and then the same object forces the ListView bindings to re-read;
                // reassigning the same value alone would not notify.
                this.DataContext = null;
                this.DataContext = context;
            }
        }

        #endregion Event Method

        private void errorListColumnHeadr_Click(object sender, RoutedEventArgs e)
        {
            // ListViewを昇順・降順に並べ替える
            // ※ListView内のColumnHeaderをクリックすると発動する
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            // Columns whose DisplayMemberBinding is not a Binding sort by "Level"; only one
            // SortDescription is ever kept.
            if (header != null)
            {
                // 列のない余白部分（Role が Padding）のクリックには反応しない
                if (header.Role == GridViewColumnHeaderRole.Padding)
                {
                    return;
                }

                // 項目のないときは何もしない
                if (this.errorListView.Items.Count == 0)
                {
                    return;
                }

                // ListViewのSortDescriptionsを取得
                SortDescriptionCollection sorts = this.errorListView.Items.SortDescriptions;

                // 列にバインドしているプロパティ名をキーにし、取得できなければLevelを指定する
                string propertyName = (header.Column.DisplayMemberBinding as System.Windows.Data.Binding)?.Path.Path
                    ?? "Level";

                // 今回のソート方向を設定
                ListSortDirection direction = ListSortDirection.Ascending;

                // 前回のソート項目のソート方向の逆にする
                if (sorts.Count > 0)
                {
                    // For example, clicking one header gives ascending, clicking it again gives
                    // descending, a third click gives ascending again, and clicking another header
                    // starts that column at ascending.
                    if (sorts.Last().PropertyName == propertyName)
                    {
                        if (sorts.Last().Direction == direction)
                        {
                            direction = ListSortDirection.Descending;
                        }
                    }
                }

                // ソート定義をクリックされたプロパティ名とソート方向で置き換える
                sorts.Clear();
                sorts.Add(new SortDescription(propertyName, direction));
            }
        }
    }
}
