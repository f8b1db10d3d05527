/*
 * Code-behind for a WPF dialog built around a GcSpreadGrid that mirrors the view model's ItemGrid.
 * On first load it takes the view model from DataContext and registers close, focus and
 * message-box delegates. It also wraps the grid in an EditGridControl, which handles cell updates,
 * locking and combo boxes. Every load redraws all rows and restores grid settings, and unload
 * saves them. After that, the view model drives redraws through PropertyChanged: "this" rebinds
 * and redraws the whole grid, while AbstractGridBase.UpdateGridRow redraws only the active row.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Belnedex.Seacd.ViewModel;
using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VAirflowAppSettingView.xaml の相互作用ロジック
    /// </summary>
    public partial class VAirflowAppSettingView : Window
    {
        /// <summary>
        /// Built once from the model's input color and shared by all instances; it is the
        /// foreground for cells the view model reports as changed.
        /// </summary>
        private static readonly Brush airVolumeInputColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(Model.ModelConstants.AirVolumeInputColor.R, Model.ModelConstants.AirVolumeInputColor.G, Model.ModelConstants.AirVolumeInputColor.B));

        private VAirflowAppSettingViewModel vm;
        EditGridControl<VAirflowAppSettingViewModel.VAirflowGarariInfo> gridControl;

        public VAirflowAppSettingView()
        {
            this.InitializeComponent();

            // Caps typed text in appNumberTextBox at 35 characters.
            appNumberTextBox.MaxLength = 35;
        }

        #region イベントハンドラー

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null && this.DataContext != null)
            {
                vm = (VAirflowAppSettingViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
                vm.CloseViewHandler = () => this.Close();
                vm.SetOkButtonFocusHandler = () => okButton.Focus();
                // Created in the same branch that sets vm, so gridControl is never null while vm
                // is non-null; UpdateGrid relies on this.
                this.gridControl = new EditGridControl<VAirflowAppSettingViewModel.VAirflowGarariInfo>(this.itemGrid, vm.ItemGrid, true);
                this.gridControl.AddEventHandler();
                AddEventHandler(this.itemGrid);
                this.itemGrid.PreviewKeyDown += Grid_PreviewKeyDown;
            }

            // Runs on every load, not just the first, so the grid is redrawn from the current
            // ItemGrid each time the window loads.
            if (vm != null)
            {
                UpdateGrid(this.itemGrid);
            }

            if (this.gridControl != null)
            {
                // Restores grid settings with Enter moving right, then focuses the grid and adds
                // its command bindings; UnloadSetting in the Unloaded handler is the counterpart.
                this.gridControl.LoadSetting(GridControlBase.EnterDirections.Right);
                this.itemGrid.Focus();
                this.gridControl.AddCommandBindings();
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            this.gridControl?.UnloadSetting();
        }

        private void AddEventHandler(GcSpreadGrid grid)
        {
            grid.ContextMenuOpening += grid_ContextMenuOpening;
            grid.ContextMenuClosing += grid_ContextMenuClosing;
        }

        private void grid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            GcSpreadGrid grid = sender as GcSpreadGrid;
            grid.HighlightHeader = GrapeCity.Windows.SpreadGrid.HighlightHeader.None;
        }

        private void grid_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            GcSpreadGrid grid = sender as GcSpreadGrid;
            grid.HighlightHeader = GrapeCity.Windows.SpreadGrid.HighlightHeader.None;
        }

        /// <summary>
        /// キーダウンが押された時の処理を行います。
        /// </summary>
        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape inside the grid closes the window without setting DialogResult.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// メッセージボックスが表示された時に値を設定します。
        /// </summary>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The clicked button is written back to the event args, so the view model can read the
            // answer once ShowMessage returns.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        /// <summary>
        /// ビューモデルの項目が変更された場合の処理を行います。
        /// </summary>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var grid = this.itemGrid;

            if (e.PropertyName == "this")
            {
                var context = this.DataContext;
                this.DataContext = null;
                this.DataContext = context;
                UpdateGrid(grid);
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                // Only the active row is redrawn, across all columns.
                UpdateGridRow(grid, grid.ActiveRowIndex, grid.ColumnCount);
            }
        }

        private void UpdateGrid(GcSpreadGrid grid)
        {
            // The row count follows the view model, and each row is then fully redrawn; the active
            // cell is shown only when at least one row exists.
            grid.RowCount = vm.ItemGrid.RowCount;

            for (int row = 0; row < grid.RowCount; row++)
            {
                UpdateGridRow(grid, row, grid.ColumnCount);
            }

            if (grid.RowCount > 0)
            {
                this.gridControl.ShowActiveCell(false);
            }

            grid.HighlightHeader = GrapeCity.Windows.SpreadGrid.HighlightHeader.None;
        }

        private void UpdateGridRow(GcSpreadGrid grid, int row, int columnCount)
        {
            for (int col = 0; col < columnCount; col++)
            {
                this.gridControl.UpdateCellValue(row, col, null); // プログラムで転記して前景色を設定したセルの前景色が変わらない場合があるため前景色以外の属性をリセット

                // Changed cells get the input color; others get null, so the foreground falls back
                // to the default.
                grid[row, col].Foreground = vm.ItemGrid.GetCellForegroundIsChanged(row, col) ? airVolumeInputColor : null;

                // Lock state and background are applied last, after the value reset above.
                this.gridControl.SetCellLockedAndBackground(row, col);
            }

            // Combo box lists are set for whole columns after every row, so a full redraw of 10
            // rows sets them 10 times.
            SetComboBox();
        }

        private void SetComboBox()
        {
            {
                // Each block takes a decimal list from ItemGrid and makes it the combo box for one
                // column, indexed by the GridColumns enum value.
                int colIndex = (int)VAirflowAppSettingViewModel.GridColumns.WindSpeed;
                var windSpeedList = vm.ItemGrid.GetComboBoxWindSpeedList();
                this.gridControl.SetColumnCellTypeComboBox<decimal>(colIndex, windSpeedList, true, false);
            }
            {
                int colIndex = (int)VAirflowAppSettingViewModel.GridColumns.OpeningRatio;
                var openingRatioList = vm.ItemGrid.GetComboBoxOpeningRatioList();
                this.gridControl.SetColumnCellTypeComboBox<decimal>(colIndex, openingRatioList, true, false);
            }
        }

        #endregion
    }
}
