/*
 * Code-behind for a user control with an outdoor tree and an editable model-number combo box,
 * bound to the AcSystemModelNumberViewModel taken from DataContext. On the first Loaded it caches
 * the view model, watches its PropertyChanged and fills its search history from the
 * "AcOutdoorModelNumberSearchHistory" config key. On Unloaded it writes that history back and
 * saves the config file. Tree selection goes into SelectedTreeNode, and a "this" change makes the
 * whole view rebind.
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
	/// AcSystemModelNumberView.xaml の相互作用ロジック
	/// </summary>
	public partial class AcSystemModelNumberView : UserControl
    {
        /// <summary>
        /// Set only in the first Loaded that finds a DataContext, so it stays null before that.
        /// </summary>
        private AcSystemModelNumberViewModel vm;

        public AcSystemModelNumberView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// this_Loaded時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void this_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Loaded can be raised more than once for one control, so this guard keeps the
            // subscription and the history load to a single run. Stored entries are appended to
            // whatever the list already holds.
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (AcSystemModelNumberViewModel)this.DataContext;
                this.vm.PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);

                // 検索履歴をﾛｰﾄﾞ
                try
                {
                    var ModelNumberSearchHistories = AppConfig.Current.GetValues<string>("AcOutdoorModelNumberSearchHistory");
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
            // The editable text part exists only after the combo box template is applied;
            // otherwise FindName or the cast gives null and the limit is skipped. Unlike the block
            // above, this runs on every Loaded.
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
            // History is written only when it has entries, so an empty list never overwrites
            // stored ones. Any exception, including one thrown when vm was never set, is
            // swallowed, and then nothing is saved.
            try
            {
                // 検索履歴を保存
                if (this.vm.ModelNumberSearchHistories.Any())
                {
                    AppConfig.Current.SetValues<string>("AcOutdoorModelNumberSearchHistory", this.vm.ModelNumberSearchHistories);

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

        /// <summary>
        /// ツリーアイテム変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (vm != null)
            {
                // Reads from outdoorTreeView rather than sender. A null selection casts to null
                // and clears SelectedTreeNode.
                this.vm.SelectedTreeNode = (TreeNodeBase)this.outdoorTreeView.SelectedItem;
            }
        }

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Clearing DataContext and restoring the same object makes every binding in the view
            // re-evaluate.
            if (e.PropertyName == "this")
            {
                var _tmp = this.DataContext;
                this.DataContext = null;
                this.DataContext = _tmp;
            }
        }
	}
}
