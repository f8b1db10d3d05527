/*
 * Code-behind for the catalog selection tree view. It attaches to its view model on the first load
 * and keeps the tree's selected node visible and focused. On each Loaded it forces a layout pass,
 * finds the generated container of the selected item by a recursive search, and scrolls that
 * container into view. When the view model raises a change named "this", the DataContext is
 * cleared and reassigned so that every binding re-reads, and the tree takes focus again once the
 * dispatcher is idle. A double-click in the tree checks the selected node.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// カタログ選択ビューのコードビハインド
    /// 
    /// レイアウトは、TreeView ListView です。
    /// </summary>
    public partial class AcSystemCatalogView : UserControl
    {
        /// <summary>
        /// View model whose PropertyChanged this view listens to. It is null until a Loaded event
        /// finds a DataContext.
        /// </summary>
        private AcSystemCatalogViewModel vm;

        /// <summary>
        /// カタログ選択ビューのコードビハインドを生成
        /// </summary>
        public AcSystemCatalogView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// ロード時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, for example each time the view is shown again. The
            // vm null check keeps the handler from being attached twice.
            if (vm == null && this.DataContext != null)
            {
                this.vm = (AcSystemCatalogViewModel)this.DataContext;
                vm.PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);
            }

            // TreeView の再生成するためには、上位の親が表示状態でなければならなかった。
            if (outdoorTreeView.SelectedItem != null)
            {
                // Forces container generation for the shown levels. FindTreeNode searches only
                // generators that report ContainersGenerated, so it needs this pass to find the
                // selected item's container.
                this.outdoorTreeView.UpdateLayout();

                TreeViewItem container = FindTreeNode(outdoorTreeView, outdoorTreeView.SelectedItem);

                if (container != null)
                {
                    // Scrolls the surrounding scroll area so that the selected node is visible.
                    container.BringIntoView();
                }
            }
        }

        /// <summary>
        /// ViewModel の更新
        /// </summary>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name "this" is the view model's signal that the whole object has
            // changed.
            if (e.PropertyName == "this")
            {
                object dataContext = this.DataContext;
                // Setting null and then the same object is required, because assigning an
                // identical reference raises no change and the bindings would not refresh.
                this.DataContext = null;
                this.DataContext = dataContext;

                if (!outdoorTreeView.IsFocused)
                {
                    // Queued at ApplicationIdle so that focus is set only after the rebinding and
                    // its layout work have been processed.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => { this.outdoorTreeView.Focus(); }));
                }
            }
        }

        #region TreeView

        /// <summary>
        /// TreeView のマウスボタン左ボタンが押下された場合 
        /// </summary>
        private void treeView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeView tree = sender as TreeView;

            // Gives the tree keyboard focus on a click, so keys act on the tree after a mouse
            // press.
            if (!tree.IsFocused)
            {
                tree.Focus();
            }
        }

        /// <summary>
        /// TreeView のマウスボタン左ボタンがダブルクリックした場合 
        /// </summary>
        private void treeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TreeView tree = sender as TreeView;

            if (this.vm != null)
            {
                // Only SelectionInfoTreeNode items react. A double-click on any other item type
                // does nothing.
                var node = tree.SelectedItem as AcSystemCatalogViewModel.SelectionInfoTreeNode;

                if (node != null)
                {
                    node.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// コンテナ項目を検索する
        /// </summary>
        /// <param name="parent">上位項目</param>
        /// <param name="childItem">対象の子項目</param>
        /// <returns>見つかったコンテナ、無ければnull</returns>
        static TreeViewItem FindTreeNode(ItemsControl parent, object childItem)
        {
            TreeViewItem container = null;

            // Returns null when this level's containers are not generated yet, for example a
            // branch that was never expanded.
            if (parent.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                // Direct hit when the item is a child at this level.
                var parChiCon = parent.ItemContainerGenerator.ContainerFromItem(childItem);
                if (parChiCon != null)
                {
                    // ツリーが展開している際
                    container = parChiCon as TreeViewItem;
                }
                else
                {
                    // Otherwise searches depth-first through each child that has items and stops
                    // at the first match. For a selection two levels below the root, the root
                    // finds nothing directly, then recurses into each child in order until the
                    // child level's generator returns the container.
                    foreach (var item in parent.Items)
                    {
                        // アイテムのコンテナを取得
                        var itemsControl = parent.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                        // Items without a generated container, or with no children, are skipped.
                        if (itemsControl != null && itemsControl.Items.Count > 0)
                        {
                            // 現在の子コンテナ以下を再帰検索
                            TreeViewItem childContainer = FindTreeNode(itemsControl, childItem);
                            if (childContainer != null)
                            {
                                container = childContainer;
                                break;
                            }
                        }
                    }
                }
            }

            return container;
        }
        #endregion
    }
}
