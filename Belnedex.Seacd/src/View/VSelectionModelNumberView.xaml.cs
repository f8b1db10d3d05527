/*
 * Code-behind for a user control with an appliance tree and an editable model-number combo box,
 * bound to the VSelectionModelNumberViewModel taken from DataContext. The constructor hooks tree
 * selection, which reaches SelectedTreeNode only after the view model is cached. The first Loaded
 * caches it, watches PropertyChanged and loads search history from the "VModelNumberSearchHistory"
 * config key. Unloaded writes that history back and saves the config file, and a "this" change
 * rebinds the view with selection handling detached.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VSelectionModelNumberView.xaml の相互作用ロジック
    /// </summary>
    public partial class VSelectionModelNumberView : UserControl
    {
        /// <summary>
        /// Null until the first Loaded that finds a DataContext.
        /// </summary>
        private VSelectionModelNumberViewModel vm;

        public VSelectionModelNumberView()
        {
            InitializeComponent();
            this.applianceTreeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(TreeView_SelectedItemChanged);
        }

        /// <summary>
        /// this_Loaded時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void this_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Because Loaded can fire repeatedly, this guard stops a double subscription and
            // duplicate history entries. Loaded entries are appended to the existing list.
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (VSelectionModelNumberViewModel)this.DataContext;
                this.vm.PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);

                // 検索履歴をﾛｰﾄﾞ
                try
                {
                    var ModelNumberSearchHistories = AppConfig.Current.GetValues<string>("VModelNumberSearchHistory");
                    if (ModelNumberSearchHistories != null)
                    {
                        foreach (string modelNumber in ModelNumberSearchHistories)
                        {
                            this.vm.ModelNumberSearchHistories.Add(modelNumber);
                        }
                    }
                }
                catch { }
            }

            // 型番の最大入力文字数を50にする
            TextBox _textBox = cmbSearchModelNumber.Template.FindName("PART_EditableTextBox", cmbSearchModelNumber) as TextBox;
            // The text part is found only once the combo box template is applied; otherwise the
            // limit is skipped. This runs on every Loaded.
            if (_textBox != null)
            {
                _textBox.MaxLength = 50;
            }
        }

        /// <summary>
        /// this_Unloaded時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void this_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // An empty history never overwrites stored entries. Any exception, including one
            // thrown when vm was never set, is swallowed without saving.
            try
            {
                // 検索履歴を保存
                if (this.vm.ModelNumberSearchHistories.Any())
                {
                    AppConfig.Current.SetValues<string>("VModelNumberSearchHistory", this.vm.ModelNumberSearchHistories);

                    // 作業環境ﾌｧｲﾙを保存
                    AppConfig.Current.SaveFile();
                }
            }
            catch { }
        }

        /// <summary>
        /// treeView_MouseLeftButtonDown時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TreeView treeView = sender as TreeView;
            if (!treeView.IsFocused)
            {
                treeView.Focus();
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedEventArgs e)
        {
            TreeView treeView = sender as TreeView;
            // A null selection is ignored, and a non-TreeNodeBase item arrives as null.
            if (vm != null && treeView.SelectedItem != null)
            {
                vm.SelectedTreeNode = treeView.SelectedItem as TreeNodeBase;
            }
        }

        /// <summary>
        /// vm_PropertyChanged時の処理（TreeNodeが無いモデルを読み込んだときに、TreeView表示を更新）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                // 更新前のｲﾍﾞﾝﾄを削除
                this.applianceTreeView.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(TreeView_SelectedItemChanged);

                // TreeView表示を更新
                var _tmp = this.DataContext;
                // Rebinding can change the tree's selection, so the handler is detached first to
                // keep those changes out of SelectedTreeNode. It is reattached afterwards, and
                // removal by a new delegate matches because delegates compare by target and
                // method.
                this.DataContext = null;
                this.DataContext = _tmp;

                // 新しいｲﾍﾞﾝﾄを追加
                this.applianceTreeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(TreeView_SelectedItemChanged);
            }
        }
    }
}
