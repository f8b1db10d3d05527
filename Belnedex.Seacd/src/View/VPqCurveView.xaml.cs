/*
 * Shows a VPq curve as an editable grid of rows beside a canvas whose draggable markers are
 * elements tagged with a string. The grid is filled from the view model's VPqCurvesGrid through an
 * EditGridControl. It is rebuilt whole on load or on a "this" or null property change, and one row
 * at a time on AbstractGridBase.UpdateGridRow. Mouse press, move and release on the canvas drive
 * the view model's marker methods with canvas-relative positions and sizes, and keys pressed while
 * a marker has focus go to OnArrowKey.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Logic;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VPq曲線のビューです。
    /// </summary>
    public partial class VPqCurveView : UserControl
    {
        /// <summary>
        /// True from a left press on the canvas until its release; MouseMove drags only while it is
        /// set.
        /// </summary>
        private bool isDragging;

        /// <summary>ビューモデルです。</summary>
        private VPqCurveViewModel vm;
        /// <summary>値入力支援クラスです。</summary>
        private EditGridControl<VPqCurveViewModel.VPqCurveRowItem> gridControl;

        /// <summary> コンストラクタです。 </summary>
        public VPqCurveView()
        {
            this.InitializeComponent();
        }

        /// <summary> ロードで呼び出されるハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> ロードのイベント情報です。 </param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            var datagrid = itemGrid;

            if (vm == null && this.DataContext != null)
            {
                vm = (VPqCurveViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;

                // Made once, with the first view model, and kept across reloads.
                gridControl = new EditGridControl<VPqCurveViewModel.VPqCurveRowItem>(datagrid, vm.VPqCurvesGrid, true);
                gridControl.AddEventHandler();
            }

            if (vm != null)
            {
                UpdateGrid(datagrid);
            }

            if (gridControl != null)
            {
                // Settings and command bindings are applied on every load and undone in Unloaded.
                gridControl.LoadSetting(GridControlBase.EnterDirections.Right);
                gridControl.AddCommandBindings();
            }

            datagrid.Focus();
        }

        /// <summary> アンロードで呼び出されるハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> アンロードのイベント情報です。 </param>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (gridControl != null)
            {
                gridControl.UnloadSetting();
                // Clears all of this control's command bindings.
                this.CommandBindings.Clear();
            }
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDragging = true;

            // A string Tag marks a marker and names its type. Focusing the marker sends later key
            // presses down the marker path in Window_PreviewKeyDown. A press anywhere else clears
            // the selection.
            if (e.OriginalSource is FrameworkElement element)
            {
                if (element.Tag is string type)
                {
                    vm?.MarkerDragStart(type);
                    element.Focus();
                    return;
                }
            }
            vm?.MarkerClearSelection();
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            if (!isDragging)
                return;
            // Moves are ignored while no marker type is selected.
            if (string.IsNullOrEmpty(vm.MarkerSelectedType))
                return;

            // The point is taken relative to DrawCanvas and sent with the canvas's actual size, so
            // the view model works in canvas coordinates.
            vm?.MarkerDrag(e.GetPosition(DrawCanvas), DrawCanvas.ActualWidth, DrawCanvas.ActualHeight);
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDragging = false;
            vm?.MarkerDragEnd();
        }

        private void Window_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus moving to a marker keeps the selection; moving to any other element clears it.
            if (e.NewFocus is FrameworkElement element && element.Tag is string)
                return;

            vm?.MarkerClearSelection();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            FrameworkElement focusedElement = Keyboard.FocusedElement as FrameworkElement;
            if (focusedElement != null)
            {
                // Every key, not only the arrows, is forwarded while a marker has focus and marked
                // handled, so it does not also move focus or reach the grid; the canvas DPI is
                // passed along with its size.
                if (focusedElement.Tag is string)
                {
                    vm?.OnArrowKey(e.Key, DrawCanvas.ActualWidth, DrawCanvas.ActualHeight,
                        System.Windows.Media.VisualTreeHelper.GetDpi(DrawCanvas));
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary> ビューモデルのプロパティが変更されたイベントのハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> イベント情報です。 </param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GcSpreadGrid grid = itemGrid;
            if (e.PropertyName == "this" || e.PropertyName == null)
            {
                UpdateGrid(grid);
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                // Only the active row is redrawn, across all columns.
                UpdateGridRow(grid.ActiveRowIndex, grid.ColumnCount);
            }
        }

        /// <summary> グリッドを更新する機能です。 </summary>
        /// <param name="grid"> グリッドです。 </param>
        private void UpdateGrid(GcSpreadGrid grid)
        {
            var gridModel = vm.VPqCurvesGrid;

            // The active cell and selection are taken before the rows are recreated, and restored
            // afterwards when there is at least one row.
            var activeCellPosition = grid.ActiveCellPosition;
            var selectRanges = grid.SelectedRanges;

            // Setting zero first drops all existing rows, so every row is built again even when
            // the count is unchanged.
            grid.RowCount = 0;
            grid.RowCount = gridModel.RowCount;

            int rowCount = grid.RowCount;
            int columnCount = grid.ColumnCount;
            for (int i = 0; i < rowCount; i++)
            {
                UpdateGridRow(i, columnCount);
            }

            if (grid.RowCount > 0)
            {
                gridControl.SetCellPosition(activeCellPosition, selectRanges);
            }
        }

        /// <summary> グリッドの行を更新する機能です。 </summary>
        /// <param name="row"> 行です。 </param>
        /// <param name="columnCount"> 列の数です。  </param>
        private void UpdateGridRow(int row, int columnCount)
        {
            // Each cell gets its value first, then its locked state and background, from the grid
            // control.
            for (int j = 0; j < columnCount; j++)
            {
                gridControl.UpdateCellValue(row, j);
                gridControl.SetCellLockedAndBackground(row, j);
            }
        }
    }
}
