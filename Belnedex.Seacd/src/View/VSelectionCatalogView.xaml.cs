/*
 * Code-behind for a user control whose appliance tree is bound to the VSelectionCatalogViewModel
 * taken from DataContext. The constructor attaches the tree's selection handler, which copies each
 * non-null selection into SelectedTreeNode. The first Loaded caches the view model and watches its
 * PropertyChanged, and a "this" change rebinds the view with that handler detached. Every Loaded
 * also scrolls the selected node into view, using FindTreeNode to find its container at any depth.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VSelectionCatalogView.xaml の相互作用ロジック
    /// </summary>
    public partial class VSelectionCatalogView : UserControl
    {
        /// <summary>
        /// Assigned only in Loaded. Until then the selection handler ignores changes.
        /// </summary>
        private VSelectionCatalogViewModel vm;

        public VSelectionCatalogView()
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
            // Guarded so that a repeated Loaded does not subscribe to PropertyChanged a second
            // time.
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (VSelectionCatalogViewModel)this.DataContext;
                this.vm.PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);
            }

            if (this.applianceTreeView.SelectedItem != null)
            {
                // Forces layout so that item containers exist before FindTreeNode looks for them.
                // Without it the search can return null, and nothing scrolls.
                this.applianceTreeView.UpdateLayout();
                TreeViewItem treeViewItem = FindTreeNode(this.applianceTreeView, this.applianceTreeView.SelectedItem);
                if (treeViewItem != null)
                {
                    treeViewItem.BringIntoView();
                }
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
                // The tree's selection can change while DataContext is cleared and restored. The
                // handler is detached around this so those passing changes never reach
                // SelectedTreeNode. Removing with a new delegate works because delegates compare
                // equal by target and method.
                this.DataContext = null;
                this.DataContext = _tmp;

                // 新しいｲﾍﾞﾝﾄを追加
                this.applianceTreeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(TreeView_SelectedItemChanged);
            }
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
        /// Skips a null selection, so a cleared tree leaves the view model's last node in place. An
        /// item that is not a TreeNodeBase is passed on as null.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedEventArgs e)
        {
            TreeView treeView = sender as TreeView;
            if (vm != null && treeView.SelectedItem != null)
            {
                vm.SelectedTreeNode = treeView.SelectedItem as TreeNodeBase;
            }
        }

        /// <summary>
        /// Searches depth-first for the TreeViewItem holding childItem, and returns null wherever a
        /// level's containers are not generated, as in collapsed branches. For example, a node two
        /// levels down has no root container, so the loop descends into each root item with
        /// children until the lower level's ContainerFromItem finds it.
        /// </summary>
        private static TreeViewItem FindTreeNode(ItemsControl parent, object childItem)
        {
            TreeViewItem tvi = null;

            if (parent.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                DependencyObject dependencyObject = parent.ItemContainerGenerator.ContainerFromItem(childItem);
                if (dependencyObject != null)
                {
                    tvi = dependencyObject as TreeViewItem;
                }
                else
                {
                    foreach (var item in parent.Items)
                    {
                        ItemsControl itemsControl = parent.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                        if (itemsControl != null && itemsControl.Items.Count > 0)
                        {
                            var childTvi = FindTreeNode(itemsControl, childItem);
                            if (childTvi != null)
                            {
                                tvi = childTvi;
                                break;
                            }
                        }
                    }
                }
            }

            return tvi;
        }
    }
}
