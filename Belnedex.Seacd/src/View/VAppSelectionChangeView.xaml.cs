/*
 * Code-behind for a selection window that combines a tree view, a list view and one editable
 * spread grid backed by the view model's VAppGrid. The constructor switches to a wait cursor and
 * the first activation restores the previous one. Loaded binds to the view model from DataContext,
 * restores the saved width of the first column, fills the grid, then scrolls to and focuses the
 * selected list item; Unloaded saves the width back. Tree selection is pushed into the view
 * model's SelectedTreeNode, and the view model's "this" notification triggers a full rebind and
 * grid rebuild while UpdateGridRow refreshes only the active row. Double-clicking the selected
 * list item runs the OK button's command, hyperlinks open absolute URIs, and window placement is
 * restored and saved through AppConfig.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

using GrapeCity.Windows.SpreadGrid;

using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Belnedex.CommonEntity;

namespace Belnedex.Seacd.View
{
    public partial class VAppSelectionChangeView : Window
    {
        private VAppSelectionChangeViewModel vm;

        /// <summary>
        /// Set on the first activation so that the cursor restore in OnActivated happens only once.
        /// </summary>
        private bool isActivated;
        /// <summary>
        /// The override cursor in effect before the constructor set the wait cursor; OnActivated
        /// puts it back.
        /// </summary>
        private Cursor preOverrideCursor;

        /// <summary>
        /// Created once in Loaded and null before that, which the Loaded and Unloaded handlers
        /// check.
        /// </summary>
        public EditGridControl<VAppSelectionChangeViewModel.VApplianceInfo> gridControl;

        public VAppSelectionChangeView()
        {
            this.isActivated = false;
            // The wait cursor stays on through InitializeComponent and loading until the window is
            // first activated.
            this.preOverrideCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            InitializeComponent();

            // Tree selection changes are forwarded to the view model, but ones that happen before
            // Loaded assigns vm are ignored.
            this.applianceTreeView.SelectedItemChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(TreeView_SelectedItemChanged);
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            var grid = this.itemGrid;
            if (vm == null && this.DataContext != null)
            {
                this.vm = (VAppSelectionChangeViewModel)this.DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
                vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
                vm.CloseViewHandler = () => { Close(); };

                gridControl = new EditGridControl<VAppSelectionChangeViewModel.VApplianceInfo>(grid, vm.VAppGrid, true);

                // グリッドの列幅保存データを読み込む
                try
                {
                    // The width defaults to 300 when nothing is saved; any exception while reading
                    // or applying it is swallowed, leaving the column at its existing width.
                    double w = AppConfig.Current.GetValue("VSelectionChangeViewColumnWidth", 300d);
                    this.firstColumn.Width = new GridLength(w);
                }
                catch { }
            }
            if (vm != null)
            {
                UpdateGrid(grid);
            }
            if (this.gridControl != null)
            {
                gridControl.LoadSetting(GridControlBase.EnterDirections.Right);
            }

            // SelectedItemをスクロールして見えるようにする
            var listView = this.appSpecListView;
            // GetListViewItem returns null when no container exists for the selected item (for
            // example, when nothing is selected), and focus then falls back to the list view
            // itself.
            listView.ScrollIntoView(listView.SelectedItem);
            ListViewItem listViewItem = GetListViewItem(listView);
            if (listViewItem == null)
            {
                listView.Focus();
            }
            else
            {
                listViewItem.Focus();
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.gridControl != null)
            {
                this.gridControl.UnloadSetting();
                // This clears every command binding on the window, not only those added for the
                // grid.
                this.CommandBindings.Clear();
            }

            // グリッドの列幅保存データ
            try
            {
                // Saved under the same key that Loaded reads; failures are swallowed so they
                // cannot stop the window from unloading.
                double w = firstColumn.Width.Value;
                AppConfig.Current.SetValue("VSelectionChangeViewColumnWidth", w);
                AppConfig.Current.SaveFile();
            }
            catch { }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var grid = this.itemGrid;
            // The property name "this" signals a full refresh: bindings are rebound and the grid
            // is rebuilt.
            if (e.PropertyName == "this")
            {
                // Records whether the selected list item had focus before the rebind, so focus can
                // be given back to its new container afterwards.
                bool hasTheFocus = false;

                var listViewItem = GetListViewItem(this.appSpecListView);
                if (listViewItem != null)
                {
                    hasTheFocus = listViewItem.IsFocused;
                }
                var target = this.DataContext;
                this.DataContext = null;
                this.DataContext = target;

                UpdateGrid(grid);

                // ListViewItemのバインディング中に選択中のアイテムをFocus()するとSelectedItemが解除される不具合を回避する
                if (hasTheFocus)
                {
                    // UpdateLayout lets the list view generate containers again after the
                    // DataContext reset, so the lookup below can find the selected item's new
                    // container.
                    this.appSpecListView.UpdateLayout();
                    System.Windows.Controls.ListViewItem item = GetListViewItem(this.appSpecListView);
                    if (item != null)
                    {
                        item.Focus();
                    }
                }
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                // Only the active row is refreshed, using the grid's current column count.
                UpdateGridRow(grid, grid.ActiveRowIndex, grid.ColumnCount);
            }
        }

        /// <summary>
        /// TreeViewにマウスの左ボタンを押したときのイベントハンドラです。
        /// </summary>
        private void treeView_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Focus is requested only when the tree view does not already have it, so clicks on an
            // already focused tree do not trigger it again.
            var treeView = sender as TreeView;
            if (!treeView.IsFocused)
            {
                // TreeView.Focus()にすると SelectedItemChanged の通知も行われ直しになるようだ
                treeView.Focus();
            }
        }
        /// <summary>
        /// TreeViewのSelectedItem変更時のイベントハンドラ。ModelBaseにあるものだと多重にイベントが発生するため、View側からViewModelに処理を回す。
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (vm != null)
            {
                // When nothing is selected, SelectedItem is null and the view model receives null.
                vm.SelectedTreeNode = (TreeNodeBase)this.applianceTreeView.SelectedItem;
            }
        }

        /// <summary>
        /// ウィンドウのソースが初期化されたときに発生します。
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            string placementStr = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", (string)null);
            if (placementStr != null)
            {
                var placement = EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(placementStr);
                WindowInitializeTools.SetPlacement(this, placement);
            }
            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }

        /// <summary>
        /// ウィンドウがアクティブになったときに発生します。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Later activations skip this, so the cursor is restored only once, when the window is
            // first shown.
            if (!this.isActivated)
            {
                Mouse.OverrideCursor = this.preOverrideCursor;
                this.isActivated = true;
            }
        }

        /// <summary>
        /// ウィンドウが閉じられたときに発生します。
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            var placement = WindowInitializeTools.GetPlacement(this);
            string placementStr = EntityBase.SerializeJson(placement);
            AppConfig.Current.SetValue(this.GetType().Name + "_Placement", placementStr);
            AppConfig.Current.SaveFile();
        }

        private void infoUrlLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Relative URIs are left unhandled; absolute ones are passed to Process.Start and the
            // navigation is marked handled.
            if (e.Uri.IsAbsoluteUri)
            {
                System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);

                e.Handled = true;
            }
        }
        private void infoUrlLink_MouseEnter(object sender, MouseEventArgs e)
        {
            var link = sender as Hyperlink;
            if (link != null)
            {
                link.TextDecorations = TextDecorations.Underline;
                e.Handled = true;
            }
        }
        private void infoUrlLink_MouseLeave(object sender, MouseEventArgs e)
        {
            var link = sender as Hyperlink;
            if (link != null)
            {
                link.TextDecorations = null;
                e.Handled = true;
            }
        }

        /// <summary>
        /// ListViewにマウスの左ボタンがダブルクリックされたときに発生します。
        /// </summary>
        private void appListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // MouseDoubleClick fires for any button, so only a double-click with the left button
            // pressed is acted on.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var listView = sender as ListView;
                // The hit element must lie inside the selected item's container, so
                // double-clicking empty space or another part of the list does nothing; the OK
                // command runs only if CanExecute allows it.
                var hitVisual = listView.InputHitTest(e.GetPosition(listView)) as FrameworkElement;
                if (hitVisual != null)
                {
                    var item = GetListViewItem(listView);
                    if (item != null)
                    {
                        if (WpfTools.ContaintsVisualControl(item, hitVisual))
                        {
                            if (this.okButton.Command.CanExecute(null))
                                this.okButton.Command.Execute(null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// ListViewのSelectedItem変更時のイベントハンドラ
        /// </summary>
        private void listView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var listView = sender as ListView;

            // SelectedItemをスクロールして見えるようにする
            listView.ScrollIntoView(listView.SelectedItem);
        }

        private ListViewItem GetListViewItem(ListView listView)
        {
            // Returns null when there is no selection or no generated container for the selected
            // item.
            return listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as ListViewItem;
        }

        /// <summary>
        /// スプレッドグリッドの内容更新
        /// </summary>
        private void UpdateGrid(GcSpreadGrid grid)
        {
            var gridModel = vm.VAppGrid;

            // The active cell and selection are captured first and restored after the rebuild, but
            // only when the grid has rows.
            var cp = grid.ActiveCellPosition;
            var selectedRange = grid.SelectedRanges;

            // CellRangesやSelectedRangesの残骸を残さないために、一度行数を0にする必要がある
            grid.RowCount = 0;
            grid.RowCount = gridModel.RowCount;

            var rowCount = grid.RowCount;
            // The column count is read once and passed to every row update, instead of being
            // re-read for each row.
            var colCount = grid.ColumnCount;
            for (int i = 0; i < rowCount; i++)
            {
                UpdateGridRow(grid, i, colCount);
            }

            if (grid.RowCount > 0)
                this.gridControl.SetCellPosition(cp, selectedRange);
        }
        /// <summary>
        /// スプレッドグリッドの行内容更新
        /// </summary>
        private void UpdateGridRow(GcSpreadGrid grid, int row, int columnCount)
        {
            for (int i = 0; i < columnCount; i++)
            {
                this.gridControl.UpdateCellValue(row, i);
                this.gridControl.SetCellLockedAndBackground(row, i);
            }
        }
    }
}
