/*
 * Shows the view model's row data in a SpreadGrid inside a dialog and keeps the grid in step with
 * it. On the first Loaded that has a DataContext, it takes the view model, subscribes to its
 * property and message events, gives it delegates to close the dialog or focus OK, colors two
 * column headers, and wraps the grid in an EditGridControl. Every Loaded after that refills the
 * grid, and once the grid control exists it also loads its settings and command bindings. Unloaded
 * releases those settings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View {
	/// <summary>
	/// vAirflow室設定入力
	/// </summary>
	public partial class VAirflowRoomSettingView : Window {
		/// <summary>
		/// Taken from DataContext on the first Loaded and null until then, so its null check guards
		/// the one-time setup.
		/// </summary>
		private VAirflowRoomSettingViewModel vm;
        /// <summary>
        /// Created once in this_Loaded, and UpdateGrid and UpdateGridRow call into it, so they can
        /// only run after that setup.
        /// </summary>
        private EditGridControl<VAirflowRoomSettingViewModel.VAirflowRoomSettingInfo> gridControl;

        // 風量入力不可色
        private static readonly Brush airVolumeInputColor = new SolidColorBrush(Color.FromRgb(ModelConstants.AirVolumeInputColor.R,
                                                                                              ModelConstants.AirVolumeInputColor.G,
                                                                                              ModelConstants.AirVolumeInputColor.B));

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VAirflowRoomSettingView() {
			InitializeComponent();
		}

        #region Windowイベント
        /// <summary>
        /// 表示時
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e) {
	        // Setup runs only once, so later Loaded events do not subscribe the same handlers
	        // twice.
	        if (vm == null & this.DataContext != null) {
		        vm = (VAirflowRoomSettingViewModel)this.DataContext;
		        vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                // Setting DialogResult to true also closes a window opened with ShowDialog, while
                // CloseViewHandler closes it without a result.
                vm.EnterCloseViewHandler = () => this.DialogResult = true;
                vm.CloseViewHandler = () => this.Close();
                vm.SetOkButtonFocusHandler = () => this.okButton.Focus();

                // 色付け
                var color = VAirflowDrawing.GetNodeFillColor(VAirflowNode.NodeTypes.給気ファン, false);
                // Copies the returned channels, alpha included, into a WPF Color so it can fill
                // the brush for header cell column 0.
                var nodeSupplyFanColor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
		        this.itemGrid.ColumnHeader[0, 0].Background = new SolidColorBrush(nodeSupplyFanColor);

                color = VAirflowDrawing.GetNodeFillColor(VAirflowNode.NodeTypes.排気ファン, false);
                var nodeExhaustFanColor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
                // Column 2 gets the exhaust fan color and column 1 keeps its default header
                // background.
                this.itemGrid.ColumnHeader[0, 2].Background = new SolidColorBrush(nodeExhaustFanColor);

                gridControl = new EditGridControl<VAirflowRoomSettingViewModel.VAirflowRoomSettingInfo>(this.itemGrid, vm.ItemGrid, true);
                gridControl.AddEventHandler();

                this.AddEventHandler(this.itemGrid);

                this.itemGrid.PreviewKeyDown += Grid_PreviewKeyDown;
            }
            // Runs on every Loaded, not only the first, so reopening the view redraws it from the
            // current view model.
            if (vm != null) {
                this.UpdateGrid(this.itemGrid);
            }
            if (gridControl != null) {
                // グリッドコントロールの初期化を行う
                gridControl.LoadSetting(GridControlBase.EnterDirections.Right);
                this.itemGrid.Focus();

                // キーバインドもグリッドコントロールに移管
                gridControl.AddCommandBindings();
            }
        }

        /// <summary>
        /// ウィンドウが閉じられる時
        /// </summary>
        private void this_Unloaded(object sender, RoutedEventArgs e) {
            if (this.gridControl != null) {
                this.gridControl.UnloadSetting();
            }
        }
        #endregion

        #region イベント
        /// <summary>
        /// ViewModelのプロパティ変更(初期化)
        /// </summary>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e) {
	        GcSpreadGrid gr = this.itemGrid;
	        switch (e.PropertyName) {
                case "this":

                    // 再度Bind
                    var temp = this.DataContext;
                    // Assigning the same object again would raise no change, so going through null
                    // makes every binding read the view model again.
                    this.DataContext = null;
                    this.DataContext = temp;

                    this.UpdateGrid(gr);
                    break;
                // Only the active row is redrawn, over all columns, which is cheaper than a full
                // UpdateGrid.
                case AbstractGridBase.UpdateGridRow:
                    this.UpdateGridRow(gr, gr.ActiveRowIndex, gr.ColumnCount);
                    break;
	        }
        }

        /// <summary>
        /// メッセージ表示
        /// </summary>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e) {
	        // The user's button choice goes back to the view model through e.Result.
	        e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        /// <summary>
        /// コンテキストメニューが表示された時
        /// </summary>
        private void grid_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
	        GcSpreadGrid item = sender as GcSpreadGrid;

	        // Opening and closing the menu both clear the header highlight.
	        item.HighlightHeader = HighlightHeader.None;
        }

        /// <summary>
        /// コンテキストメニューを閉じた時
        /// </summary>
        private void grid_ContextMenuClosing(object sender, ContextMenuEventArgs e) {
	        GcSpreadGrid item = sender as GcSpreadGrid;

	        item.HighlightHeader = HighlightHeader.None;
        }

        /// <summary>
        /// PreviewKeyDownイベント
        /// </summary>
        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e) {
	        if (e.Key == Key.Escape) {
		        // Escape closes the dialog without setting DialogResult.
		        this.Close();
	        }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// イベントハンドラ登録
        /// </summary>
        private void AddEventHandler(GcSpreadGrid grid) {
	        grid.ContextMenuOpening += this.grid_ContextMenuOpening;
	        grid.ContextMenuClosing += this.grid_ContextMenuClosing;
        }

        /// <summary>
        /// グリッドの更新
        /// </summary>
        private void UpdateGrid(GcSpreadGrid grid) {
	        // The row count follows the view model, and the column count stays as the grid defines
	        // it.
	        grid.RowCount = this.vm.ItemGrid.RowCount;
	        int colCount = grid.ColumnCount;

	        for (int row = 0; row < grid.RowCount; row++) {
		        this.UpdateGridRow(grid, row, colCount);
	        }
	        // With no rows there is no cell to show, so the call is skipped.
	        if (grid.RowCount > 0) {
		        this.gridControl.ShowActiveCell(false);
	        }

	        grid.HighlightHeader = HighlightHeader.None;
        }

        /// <summary>
        /// グリッド行の更新
        /// </summary>
        private void UpdateGridRow(GcSpreadGrid grid, int row, int columnCount) {
	        for (int col = 0; col < columnCount; col++) {
		        // Each cell is written first, then its checkbox type, foreground and lock and
		        // background are set from the view model.
		        this.gridControl.UpdateCellValue(row, col, "-");
		        this.SetGridCheckBox(grid, row, col);
                // Flagged cells get airVolumeInputColor, and the others get null, so a color left
                // from an earlier redraw is cleared.
                grid[row, col].Foreground = this.vm.ItemGrid.GetCellForegroundIsChanged(row, col) ? airVolumeInputColor : null;
                this.gridControl.SetCellLockedAndBackground(row, col);
	        }
        }

        /// <summary>
        /// チェックボックスセルのタイプを設定
        /// </summary>
        private void SetGridCheckBox(GcSpreadGrid grid, int row, int col) {
	        if (grid.Columns[col].CellType is CheckBoxCellType) {
		        // Only columns whose type is already CheckBoxCellType are changed. Each cell gets
		        // its own instance, which is three-state only where the view model says so.
		        CheckBoxCellType cellType = new CheckBoxCellType() { IsThreeState = this.vm.ItemGrid.GetCheckBoxCellThreeStateIsChanged(row, col) };
		        grid[row, col].CellType = cellType;
	        }
        }
        #endregion
    }
}
