/*
 * Shows the view model's zone table in a spread grid, and keeps the grid's rows, column visibility
 * and active cell in step with the view model. The Loaded handler wires the view model once and
 * creates the EditGridControl over itemGrid and vm.AcZoneGrid. After that it rebuilds the columns
 * and rows on every load. A "this" property change rebinds the whole view and refills the rows,
 * while the column-update notification only refreshes column visibility. An object selected in the
 * drawing view is mapped to a row, which is scrolled into view and made active.
 */
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    public partial class AcSelectionZoneGridView : UserControl, IWorkView
    {
        #region Private Variables
        /// <summary>
        /// Set once, from DataContext, in the first Loaded that has a data context. Every other
        /// handler reads it through vm and gridControl.
        /// </summary>
        AcSelectionZoneGridViewModel vm;
        EditGridControl<AcSelectionZoneGridViewModel.AcSelectionZone> gridControl;
        #endregion

        #region Constructor
        public AcSelectionZoneGridView()
        {
            InitializeComponent();
        }
        #endregion

        #region IClearViewable メンバー

        public void ClearView()
        {
            gridControl?.MoveCellPositionToFirst();
        }

        #endregion

        #region IWorkView メンバー

        /// <summary>
        /// Updates the view model before reloading the grid settings, so the settings are applied
        /// to the updated data.
        /// </summary>
        public void RefreshViewModel()
        {
            ((ViewModelBase)this.DataContext).Update();
            gridControl?.LoadSetting(true);
        }

        #endregion

        #region Event Handlers
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded more than once for the same control. This guard keeps the event
            // subscription and the grid control creation to one time, while the refresh steps
            // below run on every load.
            if (vm == null && DataContext != null)
            {
                vm = (AcSelectionZoneGridViewModel)DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
                // コントロールの生成
                gridControl = new EditGridControl<AcSelectionZoneGridViewModel.AcSelectionZone>(this.itemGrid, vm.AcZoneGrid);
                gridControl.AddEventHandler();

            }
            if (vm != null)
            {
                // Columns are updated before the rows are refilled.
                this.UpdateGridColumns(this.itemGrid);
                this.UpdateGrid(this.itemGrid);
            }
            if (gridControl != null)
            {
                gridControl.LoadSetting(true);
                gridControl.AddCommandBindings();
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            gridControl?.UnloadSetting();
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var grid = this.itemGrid;
            // "this" stands for a change to the whole view model. Setting DataContext to null and
            // back makes every binding read its value again.
            if (e.PropertyName == "this")
            {
                var ds = this.DataContext;
                this.DataContext = null;
                this.DataContext = ds;
                this.UpdateGrid(grid);
            }
            else if (e.PropertyName == AcSelectionZoneGridViewModel.AcSelectionZoneGrid.UpdateGridColumn)
            {
                this.UpdateGridColumns(grid);
            }
        }

        internal void AcSelectionDrawingViewModel_ObjectSelected(object sender, DrawingObjectSelectedEventArgs e)
        {
            var grid = this.itemGrid;

            // A negative row means the selected object has no row in the grid, and then the active
            // cell is left unchanged.
            int row = this.vm.GetRowIndex(e.SelectedObject, e.SelectedObjectZone);
            int col = grid.ActiveColumnIndex;
            if (row >= 0)
            {
                GridTools.GridShowRow(grid, row);
                // Moves the active cell to the found row and keeps the current active column.
                grid.ActiveCellPosition = gridControl.GetNewActiveCellPosition(row, col);
            }
        }

        private void UpdateGridColumns(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            AcSelectionZoneGridViewModel.AcSelectionZoneGrid zoneGrid = vm.AcZoneGrid;
            for (int col = 0; col < grid.ColumnCount; col++)
            {
                // Each column's visibility is asked of the zone grid by index, so the grid's
                // column order must match the zone grid's.
                grid.Columns[col].IsVisible = zoneGrid.GetColumnsIsVisible (col);
            }
            // With no rows there is no cell to move the cursor to.
            if (grid.RowCount > 0)
            {
                zoneGrid.MoveCursor();
                grid.ActiveCellPosition = gridControl.GetNewActiveCellPosition();
            }
        }

        #region GridControl Methods

        /// <summary>
        /// Rebuilds every row from vm.AcZoneGrid and restores the selection and active cell that
        /// were in place before.
        /// </summary>
        private void UpdateGrid(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            AcSelectionZoneGridViewModel.AcSelectionZoneGrid zoneGrid = vm.AcZoneGrid;
            // グリッドの再描画に備えて、現在選択されているセルの情報を取得しておく
            var pos = grid.ActiveCellPosition;
            var ranges = grid.SelectedRanges;

            // いったん行数を0にして、スクロールバーをリセットする
            grid.RowCount = 0;

            grid.RowCount = vm.AcZoneGrid.RowCount;
            for (int row = 0; row < grid.RowCount; row++)
            {
                // 固定行・固定列以外の値をクリアする
                for (int col = 0; col < grid.ColumnCount; col++)
                {
                        // Updates every cell of the row, including fixed columns, through the grid
                        // control.
                        gridControl.UpdateCellValue(row, col);
                }

                // Marks the maximum cell in each of eight load-time groups. Each getter returns
                // the column index for this row, and that index is passed to
                // SetMaxValueCellBackground.
                GridTools.SetMaxValueCellBackground(grid, row, zoneGrid.GetIndoorMaxSHLoadTimeValueCol(row));
                GridTools.SetMaxValueCellBackground(grid, row, zoneGrid.GetIndoorMaxLHLoadTimeValueCol(row));
                GridTools.SetMaxValueCellBackground(grid, row, zoneGrid.GetOutdoorMaxSHLoadTimeValueCol(row));
                GridTools.SetMaxValueCellBackground(grid, row, zoneGrid.GetOutdoorMaxLHLoadTimeValueCol(row));
                GridTools.SetMaxValueCellBackground(grid, row, zoneGrid.GetOutdoorMaxLoadTimeValueCol(row));
                GridTools.SetMaxValueCellBackground(grid, row, zoneGrid.GetTotalMaxSHLoadTimeValueCol(row));
                GridTools.SetMaxValueCellBackground(grid, row, zoneGrid.GetTotalMaxLHLoadTimeValueCol(row));
                GridTools.SetMaxValueCellBackground(grid, row, zoneGrid.GetTotalMaxLoadTimeValueCol(row));
            }
            // カーソル位置を復元
            if (grid.RowCount > 0)
            {
                // Restores the position and ranges saved before RowCount was reset. This is
                // skipped on an empty grid.
                gridControl.SetCellPosition(pos, ranges);
            }
        }

        #endregion
        #endregion
    }
}
