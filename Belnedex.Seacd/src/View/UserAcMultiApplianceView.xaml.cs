/*
 * A user control that pairs a tree of user nodes with a spread grid of appliance specs for the
 * selected node. On the first load it takes its view model, subscribes to its changes and
 * messages, and wraps the grid in an EditGridControl. It also restores the first column width from
 * AppConfig, under a key that depends on whether outdoor or indoor appliances are shown. Each load
 * registers tree commands that forward to the view model, loads the grid settings, and then
 * re-adds the grid's edit commands. Tree selection and view-model changes rebuild the whole grid,
 * one row, or the bindings. Unload clears the commands and saves the grid settings and the column
 * width.
 */
#pragma warning disable 1591

namespace Belnedex.Seacd.View
{
    using Belnedex.EqDataModel;
    using Belnedex.Seacd.Command;
    using Belnedex.Seacd.Logic;
    using Belnedex.Seacd.Model;
    using Belnedex.Seacd.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class UserAcMultiApplianceView : UserControl
    {
        UserAcMultiApplianceViewModel vm;
        /// <summary>
        /// Wraps dataGrid and vm.ApplianceGrid, and does the per-cell value, lock, combo box and
        /// clipboard work for this view.
        /// </summary>
        EditGridControl<UserAcMultiViewModel.UserApplianceSpec> gridControl;

        public UserAcMultiApplianceView()
        {
            InitializeComponent();

            // The tree handlers are attached in the constructor, before any view model is known.
            // SelectedItemChanged therefore checks vm before using it.
            this.userTreeView.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(UserTreeView_MouseRightButtonDown);
            this.userTreeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(UserTreeView_SelectedItemChanged);
            this.userTreeView.KeyDown += new KeyEventHandler(UserTreeView_KeyDown);
        }

        #region event handler

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            var grid = this.dataGrid;
            // The guard keeps the subscriptions and the EditGridControl to one instance across
            // repeated Loaded events.
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (UserAcMultiApplianceViewModel)this.DataContext;
                this.vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
                this.vm.Messenger.ShowMessage += new Messenger.ShowMessageEventHandler(messenger_ShowMessage);
                this.gridControl = new EditGridControl<UserAcMultiViewModel.UserApplianceSpec>(grid, this.vm.ApplianceGrid, true);
                this.gridControl.AddEventHandler();

                // If reading the stored width or building the GridLength throws, for example on a
                // negative value, the error is swallowed and the XAML width stays.
                try
                {
                    var width = this.vm.IsAcOutdoorAppliance ? AppConfig.Current.GetValue("UserAcMultiOutdoorApplianceViewColumnWidth", 300d) : AppConfig.Current.GetValue("UserAcMultiIndoorApplianceViewColumnWidth", 300d);
                    this.firstColumn.Width = new GridLength(width);
                }
                catch
                {
                }
            }
            // The command bindings are added on every load. this_Unloaded clears them, so each
            // load and unload cycle holds one set.
            if (this.vm != null)
            {
                this.CommandBindings.Add(new CommandBinding(UserCommand.Rename, Rename_Executed, Rename_CanExecute));
                this.CommandBindings.Add(new CommandBinding(UserCommand.Add, Add_Executed, Add_CanExecute));
                this.CommandBindings.Add(new CommandBinding(UserCommand.Delete, Delete_Executed, Delete_CanExecute));
                this.CommandBindings.Add(new CommandBinding(UserCommand.LevelDelete, LevelDelete_Executed, LevelDelete_CanExecute));
                this.CommandBindings.Add(new CommandBinding(UserCommand.MoveUp, MoveUp_Executed, MoveUp_CanExecute));
                this.CommandBindings.Add(new CommandBinding(UserCommand.MoveDown, MoveDown_Executed, MoveDown_CanExecute));
                this.CommandBindings.Add(new CommandBinding(UserCommand.ChangeImage, ChangeImage_Executed, ChangeImage_CanExecute));
                UpdateGrid(grid);
            }
            if (this.gridControl != null)
            {
                this.gridControl.LoadSetting();

                // 設定読み込み時に一部のCommandBindingがクリアされているので再登録
                AddCommandBindings(grid);
            }
            // Focuses the tree so that keyboard input, including the F2 rename in
            // UserTreeView_KeyDown, works at once.
            this.userTreeView.Focus();
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the bindings added in this_Loaded so that the next load does not register
            // them twice.
            this.CommandBindings.Clear();
            if (this.gridControl != null)
            {
                this.gridControl.UnloadSetting();
            }
            try
            {
                double width = this.firstColumn.Width.Value;
                if (vm.IsAcOutdoorAppliance)
                {
                    AppConfig.Current.SetValue("UserAcMultiOutdoorApplianceViewColumnWidth", width);
                }
                else
                {
                    AppConfig.Current.SetValue("UserAcMultiIndoorApplianceViewColumnWidth", width);
                }
                // The width is written under the same indoor or outdoor key that this_Loaded
                // reads.
                AppConfig.Current.SaveFile();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces all grid command bindings with eight edit commands. Most go to gridControl,
        /// SelectAll goes to the static GridControlBase handlers, and Paste goes through
        /// GridPasteExecuted so that focus returns to the grid.
        /// </summary>
        private void AddCommandBindings(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            grid.CommandBindings.Clear();
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Clear, this.gridControl.clear_Executed, this.gridControl.clear_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Cut, this.gridControl.cut_Executed, this.gridControl.cut_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Copy, this.gridControl.copy_Executed, this.gridControl.copy_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.CopyGrid, this.gridControl.copyGrid_Executed, this.gridControl.copyGrid_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.SelectAll, GridControlBase.selectAll_Executed, GridControlBase.selectAll_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Paste, GridPasteExecuted, this.gridControl.paste_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Insert, this.gridControl.insert_Executed, this.gridControl.insert_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Delete, this.gridControl.delete_Executed, this.gridControl.delete_CanExecute));
        }

        private void UserTreeView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click selects the node under the mouse, so commands then act on that node.
            // This only happens when the tree already has a selection. The loop walks up the
            // visual tree from the clicked element to its TreeViewItem.
            var userTreeView = (System.Windows.Controls.TreeView)sender;
            var selectedItem = userTreeView.SelectedItem as Belnedex.Seacd.Model.TreeNodeBase;
            if (selectedItem != null)
            {
                var ds = e.OriginalSource as DependencyObject;
                while (ds != null && !(ds is TreeViewItem))
                {
                    ds = System.Windows.Media.VisualTreeHelper.GetParent(ds);
                }
                var treeViewItem = ds as TreeViewItem;
                if (treeViewItem != null)
                {
                    var userTreeNode = (UserTreeNode<UserAcMultiViewModel.UserApplianceSpec>)treeViewItem.DataContext;
                    // The selection only changes when the clicked node differs from the current
                    // one. This avoids a SelectedItemChanged event and a grid rebuild for the same
                    // node.
                    if (!this.vm.SelectedItem.Equals(userTreeNode))
                    {
                        treeViewItem.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Each CanExecute and Executed pair below only forwards to the matching view-model method.
        /// They are registered only once vm is set.
        /// </summary>
        public void Rename_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.RenameCanExecute();
        }
        public void Rename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.RenameExecuted();
        }

        public void Add_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.AddCanExecute();
        }
        public void Add_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.AddExecuted();
        }

        public void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.DeleteCanExecute();
        }
        public void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.DeleteExecuted();
        }

        public void LevelDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.LevelDeleteCanExecute();
        }
        public void LevelDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.LevelDeleteExecuted();
        }

        public void MoveUp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.MoveUpCanExecute();
        }
        public void MoveUp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.MoveUpExecuted();
        }

        public void MoveDown_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.MoveDownCanExecute();
        }
        public void MoveDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.MoveDownExecuted();
        }

        public void ChangeImage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.ChangeImageCanExecute();
        }
        public void ChangeImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.ChangeImageExecuted();
        }

        private void UserTreeView_SelectedItemChanged(object sender, RoutedEventArgs e)
        {
            if (this.vm != null && this.DataContext != null)
            {
                // The view model gets the new node, then refreshes the ApplianceGrid data, and
                // only then is the visible grid redrawn from that data.
                this.vm.SelectedItem = (UserTreeNode<UserAcMultiViewModel.UserApplianceSpec>)this.userTreeView.SelectedItem;
                this.vm.ApplianceGrid.Update();
                UpdateGrid(this.dataGrid);
            }
        }

        private void UserTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            // F2 is a shortcut for the Rename command and respects the same CanExecute check.
            if (e.Key == Key.F2 && this.vm.RenameCanExecute())
            {
                this.vm.RenameExecuted();
            }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var grid = this.dataGrid;
            // A row update refreshes only the active row and the combo box column. A change to
            // UserTreeNodes rebinds the whole control. Any other property change rebuilds the
            // whole grid.
            if (e.PropertyName == Belnedex.Seacd.ViewModel.AbstractGridBase.UpdateGridRow)
            {
                UpdateGridRow(grid.ActiveRowIndex, grid.ColumnCount);
                SetComboBox();
            }
            else if (e.PropertyName == "UserTreeNodes")
            {
                // The selection is saved before the DataContext reset and written back after it,
                // so the rebind does not lose the selected node.
                var selectedItem = this.vm.SelectedItem;
                var dataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = dataContext;
                this.vm.SelectedItem = selectedItem;
                UpdateGrid(grid);
            }
            else
            {
                UpdateGrid(grid);
            }
        }

        #endregion

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The button the user picks goes back to the sender through e.Result.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        private void UpdateGrid(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            var applianceGrid = this.vm.ApplianceGrid;
            var activeCellPosition = grid.ActiveCellPosition;
            var selectedRanges = grid.SelectedRanges;
            // Setting RowCount to 0 first clears every row before it is set to MaxRowCount, so no
            // stale rows are left.
            grid.RowCount = 0;
            grid.RowCount = applianceGrid.MaxRowCount;
            SetComboBox();

            int rowCount = grid.RowCount;
            int columnCount = grid.ColumnCount;

            // The grid is editable only for a node below level 1 that has no children. For
            // example, a level 2 leaf unlocks it, while level 1 or any parent node locks it. The
            // four combo boxes follow the lock.
            this.dataGrid.Locked = this.vm.SelectedItem == null || this.vm.SelectedItem.Level <= 1 || this.vm.SelectedItem.HaveChildren;
            this.comboOutdoorEqCategoryCode.IsEnabled = !this.dataGrid.Locked;
            this.comboAcCapacityType.IsEnabled = !this.dataGrid.Locked;
            this.comboIndoorEqCategoryCode.IsEnabled = !this.dataGrid.Locked;
            this.comboAcIndoorLocationType.IsEnabled = !this.dataGrid.Locked;

            for (int row = 0; row < rowCount; row++)
            {
                UpdateGridRow(row, columnCount);
            }
            // The cell position and selection captured before the rebuild are restored only when
            // there are rows to put them on.
            if (grid.RowCount > 0)
            {
                this.gridControl.SetCellPosition(activeCellPosition, selectedRanges);
            }
        }

        private void UpdateGridRow(int row, int columnCount)
        {
            // Refreshes the value, the lock state and the background of every cell in one row.
            for (int column = 0; column < columnCount; column++)
            {
                this.gridControl.UpdateCellValue(row, column);
                this.gridControl.SetCellLockedAndBackground(row, column);
            }
        }

        private void SetComboBox()
        {
            // Column 0 is given a combo box cell type listing the view model's power supply
            // frequencies.
            int column = 0;
            IEnumerable<NameValuePair<EqDataConstants.AppliancePowerSupplyFrequencys>> items = this.vm.PowerSupplyFrequencys;
            this.gridControl.SetColumnCellTypeComboBox(column, items, false, false);
        }

        #region クリップボードのテキストからペーストされた時にGridにフォーカスを移す

        private void GridPasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.gridControl.paste_Executed(sender, e);
            // Focus is moved on the next dispatcher idle, after the paste and the processing it
            // queued have finished.
            System.Windows.Interop.ComponentDispatcher.ThreadIdle += new EventHandler(GridOnLoadedIdle);
        }

        private void GridOnLoadedIdle(object sender, EventArgs e)
        {
            // Unsubscribes first so the handler runs once per paste. A new delegate with the same
            // target and method compares equal, so the removal matches.
            System.Windows.Interop.ComponentDispatcher.ThreadIdle -= new EventHandler(GridOnLoadedIdle);
            // Gridにフォーカスを移す
            dataGrid.Focus();
        }

        #endregion
    }
}
