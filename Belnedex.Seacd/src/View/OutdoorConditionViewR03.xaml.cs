/*
 * Hosts a spreadsheet grid for editing outdoor design conditions. The first load wires the view
 * model, builds an EditGridControl over the grid and sizes the grid to the read-only master rows
 * plus 100 blank rows. Every load then refreshes the grid in three passes, in this order:
 * master-row visibility, read-only rows, then editable rows. Later, view-model notifications
 * trigger either a full refresh or a refresh of the active row only. Insert and Delete are blocked
 * while the view model reports read-only rows, and the window placement is stored in AppConfig
 * under a key built from the type name.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// OutdoorConditionViewR03.xaml の相互作用ロジック
    /// </summary>
    public partial class OutdoorConditionViewR03 : Window
    {
        /// <summary>
        /// Read-only mode is passed to the view model. It also shades every row instead of only the
        /// master rows, keeps UpdateGrid from resetting RowCount, and triggers the notice shown
        /// once the window is first rendered.
        /// </summary>
        private readonly bool isReadOnly;
        private OutdoorConditionViewModel vm;
        private EditGridControl<OutdoorConditionViewModel.OutdoorConditionBase> gridControl;
        /// <summary>
        /// Number of read-only master items, set once on the first load. UpdateFixedGridRow assumes
        /// these items fill rows 0 to masterDataCount - 1.
        /// </summary>
        private int masterDataCount;

        public OutdoorConditionViewR03(bool isReadOnly)
        {
            InitializeComponent();
            this.isReadOnly = isReadOnly;
        }

        /// <summary>
        /// Loaded can fire more than once, so the wiring is guarded by vm == null and runs only the
        /// first time. The refresh, settings and bindings below run on every load.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid = this.outdoorGrid;

            if (vm == null && this.DataContext != null)
            {
                vm = (OutdoorConditionViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                vm.IsReadOnly = this.isReadOnly;
                vm.EnterCloseViewHandler = () =>
                {
                    // OK
                    DialogResult = true;
                };

                vm.CloseViewHandler = () =>
                {
                    // キャンセル
                    Close();
                };

                // Lets the view model ask the window to bring the active row into view; see
                // ShowRow.
                vm.GridFocusHandler = () =>
                {
                    ShowRow(grid);
                };

                gridControl = new EditGridControl<OutdoorConditionViewModel.OutdoorConditionBase>(grid, vm.OutdoorConditionGrid, true);
                gridControl.AddEventHandler();

                var masterData = MasterData.GetOutdoorConditionMasterContainer(MasterData.Current, ModelConstants.StabroNumbers.令和03年版);
                // Only read-only master items are counted. They become the fixed rows at the top
                // of the grid.
                this.masterDataCount = masterData.Items.Count(item => item.IsReadOnly);
                // Leaves 100 blank rows after the master rows. For example, 12 read-only items
                // give 112 rows.
                grid.RowCount = this.masterDataCount + 100;
                int startRow;
                int startColumn;
                int rowCount;
                int columnCount;
                startRow = 0;
                startColumn = 0;
                columnCount = 1;
                // Shades column 0 only, because columnCount is 1.
                GridTools.SetColumnsBackground(grid, startColumn, columnCount);
                startRow = 0;
                // Picks the last shaded row. With 12 master rows and 112 total rows, read-only
                // mode gives row 111 (112 rows shaded), while edit mode gives row 11 (12 rows
                // shaded).
                int row = this.isReadOnly ? grid.RowCount - 1 : this.masterDataCount - 1;
                rowCount = row - startRow + 1;
                GridTools.SetRowsBackground(grid, startRow, rowCount);

                grid.UpdateLayout();
            }

            if (vm != null)
            {
                // Order matters: master-row visibility is set first, then read-only rows are
                // redrawn. UpdateGrid runs last because it may reset RowCount and then restores
                // the saved selection.
                this.UpdateFixedGridRow(grid);
                this.UpdateReadOnlyGrid(grid);
                UpdateGrid(grid);                
            }
            if (gridControl != null)
            {
                // Grid settings are loaded only after the cells are filled.
                gridControl.LoadSetting();
                grid.Focus();
                
                // The window's own Insert/Delete bindings are added after those of gridControl.
                gridControl.AddCommandBindings();
                AddCommandBindings(grid);

                // A negative index leaves the active cell unchanged. Otherwise the row is mapped
                // through gridControl to a cell in the current column and scrolled to the top.
                int rowIndex = vm.GetRowIndex();
                if (rowIndex >= 0)
                {
                    grid.ActiveCellPosition = gridControl.GetNewActiveCellPosition(rowIndex, grid.ActiveColumnIndex);
                    grid.ShowRow(grid.ActiveRowIndex, GrapeCity.Windows.SpreadGrid.VerticalPosition.Top);
                }
            }

            Mouse.OverrideCursor = null;
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (gridControl != null)
            {
                gridControl.UnloadSetting();
            }
        }

        /// <summary>
        /// The read-only notice waits until the window has been drawn, so the message box appears
        /// over visible content.
        /// </summary>
        private void this_ContentRendered(object sender, EventArgs e)
        {
            if (this.isReadOnly)
            {
                MessageBox.Show("同ソフトの別プロセスで編集中です。読み取り専用で開きます。", "設計用屋外条件の編集", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Execution is still delegated to gridControl, but CanExecute passes through this window's
        /// handlers so the read-only-row check is added.
        /// </summary>
        private void AddCommandBindings(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            // 行の挿入・削除の抑止
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Insert, this.gridControl.insert_Executed, insert_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Delete, this.gridControl.delete_Executed, delete_CanExecute));
        }

        /// <summary>
        /// ViewModelのPrporoty変更通知のイベントを受け取ります。
        /// </summary>
        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid = this.outdoorGrid;

            // "this" means the whole view model changed. Setting DataContext to null and back
            // forces every binding to re-evaluate before the grid is refilled.
            if (e.PropertyName == "this")
            {
                // viewの再表示
                object tmp = DataContext;
                DataContext = null;
                DataContext = tmp;

                UpdateGrid(grid);
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                // グリッドの行の更新
                this.UpdateFixedGridRow(grid);
                // Only the active row is redrawn, across all columns.
                this.UpdateGridRow(grid.ActiveRowIndex, grid.ColumnCount);
            }
        }

        /// <summary>
        /// Combines the grid control's answer with the read-only check. For example, if gridControl
        /// allows the command but ContainReadOnlyRows returns true, CanExecute becomes false.
        /// </summary>
        private void insert_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool condition = !vm.ContainReadOnlyRows();
            gridControl.insert_CanExecute(sender, e);
            e.CanExecute &= condition;
        }

        private void delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool condition = !vm.ContainReadOnlyRows();
            gridControl.insert_CanExecute(sender, e);
            e.CanExecute &= condition;
        }

        /// <summary>
        /// メッセージ表示のイベントがきたら、メッセージボックスを表示する
        /// </summary>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        /// <summary>
        /// Restores the placement saved under "&lt;TypeName&gt;_Placement" if one exists; otherwise
        /// the default position is kept.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            string strPlacement = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", null);
            if (strPlacement != null)
            {
                WindowInitializeTools.PlacementInfo placement = Belnedex.CommonEntity.EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(strPlacement);
                WindowInitializeTools.SetPlacement(this, placement);
            }

            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }

        /// <summary>
        /// Stores the current placement in AppConfig and writes the file on every close.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // 現在使用している記録を取得
            var placement = WindowInitializeTools.GetPlacement(this);

            // シリアライズして記録
            string str = Belnedex.CommonEntity.EntityBase.SerializeJson(placement);

            AppConfig.Current.SetValue(this.GetType().Name + "_Placement", str);

            AppConfig.Current.SaveFile();
        }

        /// <summary>
        /// グリッドの行のデータを更新する（固定リストのみ）
        /// </summary>
        private void UpdateFixedGridRow(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            // Shows or hides the first masterDataCount rows together, based on
            // vm.IsMasterDataVisible.
            for (int i = 0; i < this.masterDataCount; i++)
            {
                grid.Rows[i].IsVisible = this.vm.IsMasterDataVisible;
            }
        }

        /// <summary>
        /// グリッドの行のデータを更新する（読み取り専用リストのみ）
        /// </summary>
        private void UpdateReadOnlyGrid(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            int columnCount = grid.ColumnCount;
            // Each item is redrawn at its own Row index, not at its position in the sequence.
            foreach (var item in vm.OutdoorConditionGrid.RowItems.Where(item => item.IsReadOnly))
            {
                int row = item.Row;
                this.UpdateGridRow(row, columnCount);
            }
        }

        /// <summary>
        /// グリッドのデータを更新する（編集可能な行のみ）
        /// </summary>
        private void UpdateGrid(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            // The active cell and selection are captured before RowCount changes, so they can be
            // restored afterwards.
            var position = grid.ActiveCellPosition;
            var selectedRanges = grid.SelectedRanges;
            if (!this.isReadOnly)
            {
                // In edit mode the row count is rebuilt as master rows + 100, matching the size
                // set on the first load.
                grid.RowCount = this.masterDataCount;
                grid.RowCount += 100;
            }

            // セルの値を更新する
            int columnCount = grid.ColumnCount;

            foreach (var item in vm.OutdoorConditionGrid.RowItems.Where(item => !item.IsReadOnly))
            {
                int row = item.Row;
                this.UpdateGridRow(row, columnCount);
            }

            // Restoring a position needs at least one row.
            if (grid.RowCount > 0)
            {
                this.gridControl.SetCellPosition(position, selectedRanges);
            }
        }

        /// <summary>
        /// グリッドの行のデータを更新する
        /// </summary>
        private void UpdateGridRow(int row, int columnCount)
        {
            // For each cell the value is written first, then the lock state and background are
            // recomputed for it.
            for (int j = 0; j < columnCount; j++)
            {
                this.gridControl.UpdateCellValue(row, j, null);
                this.gridControl.SetCellLockedAndBackground(row, j);
            }
        }

        /// <summary>
        /// If master rows are hidden and the active row index is below the read-only item count,
        /// the cursor is moved to the first cell. Focus and a layout pass follow, so ShowRow
        /// scrolls against the current layout.
        /// </summary>
        private void ShowRow(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            if (!this.vm.IsMasterDataVisible)
            {
                if (grid.ActiveRowIndex < this.vm.OutdoorConditionGrid.RowItems.Where(item => item.IsReadOnly).Count())
                {
                    this.gridControl.MoveCellPositionToFirst();
                }
            }
            grid.Focus();
            grid.UpdateLayout();
            grid.ShowRow(grid.ActiveRowIndex, GrapeCity.Windows.SpreadGrid.VerticalPosition.Top);
        }
    }
}
