/*
 * Code-behind for a user control that shows the view model's airflow list in a spread grid and
 * keeps the two in step. On the first Loaded with a DataContext, it takes the view model and
 * subscribes to its property changes and messages. It also wraps the grid in an EditGridControl,
 * which does the cell value, lock and background updates and records edit operations under fixed
 * names. Every Loaded then refills the grid and reloads settings, and Unloaded unloads them.
 * Property-change notifications rebuild either the whole grid or only the active row, and
 * selecting a drawing object moves the active cell to that object's row.
 */
using System.Windows;
using System.Windows.Controls;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using GrapeCity.Windows.SpreadGrid;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.View;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VAirflowGarariListGridView.xaml の相互作用ロジック
    /// </summary>
    public partial class VAirflowGarariListGridView : UserControl, IWorkView, IClearViewable
    {
        /// <summary>
        /// Built once and shared by all instances; Color.FromRgb makes the brush fully opaque
        /// whatever alpha the model color has.
        /// </summary>
        private static readonly Brush airVolumeInputColor = new SolidColorBrush(Color.FromRgb(
          ModelConstants.AirVolumeInputColor.R, ModelConstants.AirVolumeInputColor.G, ModelConstants.AirVolumeInputColor.B));

        /// <summary>
        /// ViewModel
        /// </summary>
        private VAirflowGarariListGridViewModel vm;

        /// <summary>
        /// グリッドコントロール
        /// </summary>
        private EditGridControl<VAirflowAppSettingViewModel.VAirflowGarariInfo> gridControl;



        public VAirflowGarariListGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 表示クリア
        /// </summary>
        public void ClearView()
        {
            // セル位置を先頭に移動
            this.gridControl?.MoveCellPositionToFirst();
        }

        /// <summary>
        /// 再描画を実施
        /// </summary>
        public void RefreshViewModel()
        {
            ((ViewModelBase)this.DataContext).Update();

            // The view model is updated before the grid settings are reloaded with force set.
            this.gridControl?.LoadSetting(true);
        }

        /// <summary>
        /// Loaded時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生もと</param>
        /// <param name="e">イベント引数</param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            var grid = this.vAirflowGarariListsGrid;

            // Set-up runs only once, because later Loaded events find vm already set, so the
            // handlers below are subscribed a single time. Nothing happens while DataContext is
            // null, and a DataContext of any other type makes the cast throw.
            if (this.vm == null && this.DataContext != null)
            {

                
                this.vm = (VAirflowGarariListGridViewModel)this.DataContext;

                this.vm.PropertyChanged += this.vm_PropertyChanged;
                this.vm.Messenger.ShowMessage += this.messenger_ShowMessage;

                // The grid control is bound to this grid and to the view model's grid data; its
                // own handlers are added before this view's context-menu handlers.
                this.gridControl = new EditGridControl<VAirflowAppSettingViewModel.VAirflowGarariInfo>(grid, this.vm.VAirflowGarariListsGrid);
                this.gridControl.AddEventHandler();

                this.AddEventHandler(grid);
                // 操作履歴作成クラスのセット
                this.gridControl.RecordGridOperation = new RecordGridOperation();
                // 操作開始、終了時の名称
                this.gridControl.GridFunctionConstants
                    = new GridFunctionConstants()
                    {
                        CellEdit = "エアフロー: セル編集",
                        CellClear = "エアフロー: セルクリア",
                        CellCut = "エアフロー: セル切り取り",
                        CellPaste = "エアフロー: セル貼り付け",
                        CellDragFill = "エアフロー: オートフィル",
                    };

            }


            if (this.vm != null)
            {
                // Runs on every Loaded, so the grid is refilled from the view model each time the
                // control is loaded again.
                this.UpdateGrid(grid);
            }

            if (this.gridControl != null)
            {
                // Settings are force-reloaded and command bindings added on each Loaded; Unloaded
                // pairs with this by calling UnloadSetting.
                this.gridControl.LoadSetting(force: true);
                this.gridControl.AddCommandBindings();
            }
        }

        /// <summary>
        /// Unloaded時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生もと</param>
        /// <param name="e">イベント引数</param>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            this.gridControl?.UnloadSetting();
        }

        private void AddEventHandler(GcSpreadGrid grid)
        {

            // コンテキストメニューが開かれたとき
            grid.ContextMenuOpening += this.grid_ContextMenuOpening;
            // コンテキストメニューが閉じられたとき
            grid.ContextMenuClosing += this.grid_ContextMenuClosing;
        }

        /// <summary>
        /// コンテキストメニューが開かれたときのイベント
        /// </summary>
        /// <param name="sender">イベント発生もと</param>
        /// <param name="e">イベント引数</param>
        private void grid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var grid = sender as GcSpreadGrid;
            // Header highlighting is switched off both when the menu opens and when it closes.
            grid.HighlightHeader = HighlightHeader.None;
        }

        /// <summary>
        /// コンテキストメニューが閉じられたときのイベント
        /// </summary>
        /// <param name="sender">イベント発生もと</param>
        /// <param name="e">イベント引数</param>
        private void grid_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            var grid = sender as GcSpreadGrid;
            grid.HighlightHeader = HighlightHeader.None;
        }

        /// <summary>
        /// VAirflowGarariListGridViewModel.ObjectSelectedイベントのハンドラ
        /// </summary>
        /// <param name="sender">イベントのソース</param>
        /// <param name="e">イベント引数</param>
        internal void VAirflowGarariListGridViewModel_ObjectSelected(object sender, DrawingObjectSelectedEventArgs e)
        {
            // 現在のフォーカスエレメント
            var focus = Keyboard.FocusedElement;

            var grid = this.vAirflowGarariListsGrid;
            // オブジェクトに対する行のインデックスを取得
            var row = this.vm.GetRowIndex(e.SelectedObject);
            // A negative index means the object has no row, and nothing changes. Otherwise the
            // current active column is kept, the row is scrolled into view, and the active cell
            // becomes the position GetNewActiveCellPosition returns for that row and column.
            if (row >= 0) // インデックスが取得できる場合
            {
                // 現在アクティブなセルの列インデックスを取得
                int col = grid.ActiveColumnIndex;
                // 行表示
                GridTools.GridShowRow(grid, row);
                // アクティブセルを設定
                grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition(row, col);
            }
        }

        /// <summary>
        /// メッセージ表示イベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // MessageBox.Show blocks until the user answers, and the answer is stored in e.Result.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        #region グリッド更新

        /// <summary>
        /// ViewModelのPropertyChangedイベントのハンドラ
        /// </summary>
        /// <param name="sender">イベントのソース</param>
        /// <param name="e">イベント引数</param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var grid = this.vAirflowGarariListsGrid;

            // The name "this" is treated as a change to everything: DataContext is set to null and
            // back so bindings read their source again, and then the grid is rebuilt.
            if (e.PropertyName == "this")
            {
                // getter, setter をすべて更新
                var dataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = dataContext;

                // グリッドコントロール更新
                this.UpdateGrid(grid);
            }
            else if(e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                // Only the active row is refreshed, across all columns.
                UpdateGridRow(grid, grid.ActiveRowIndex, grid.ColumnCount);
            }
        }

        /// <summary>
        /// グリッドコントロールを更新する
        /// </summary>
        /// <param name="grid">設定グリッド</param>
        private void UpdateGrid(GcSpreadGrid grid)
        {
            // データコレクション設定
            var data = this.vm.VAirflowGarariListsGrid;

            // The active cell and selection are saved before the row count is reset and handed
            // back to the grid control afterwards; with no rows, the restore is skipped.
            var activePos = grid.ActiveCellPosition;
            var selectedRangesTmp = grid.SelectedRanges;
            //rowCount が増えるときのインデックスエラーを防ぐため、0にしてから本来の行数をセットしています
            grid.RowCount = 0;
            grid.RowCount = data.RowCount;
            var rowCount = grid.RowCount;
            var columnCount = grid.ColumnCount;


            // Rows are refreshed one at a time; each call also runs SetComboBox, so the combo
            // lists are set again after every row.
            for (int r = 0; r < rowCount; r++)
            {
                this.UpdateGridRow(grid, r, columnCount);
            }

            if (grid.RowCount > 0)
            {
                this.gridControl.SetCellPosition(activePos, selectedRangesTmp);
            }
        }

        private void UpdateGridRow(GcSpreadGrid grid, int row, int columnCount)
        {
            for (int c = 0; c < columnCount; c++)
            {
                // The value is set first, then the foreground: airVolumeInputColor when the view
                // model reports the cell as changed, null otherwise. Lock state and background
                // come last, from the grid control.
                this.gridControl.UpdateCellValue(row, c);
                // 文字色
                grid[row, c].Foreground = this.vm.VAirflowGarariListsGrid.GetCellForegroundIsChanged(row, c) ? airVolumeInputColor : null;
                // セルロック切り替えとセルの背景色
                this.gridControl.SetCellLockedAndBackground(row, c);
            }
            // Runs after each row, whether reached from UpdateGrid or from a single-row refresh.
            this.SetComboBox();
        }

        #endregion

        private void SetComboBox()
        {
            #region WS CB設定
            // Column 5 takes the wind speed list and column 6 the opening ratio list, both fetched
            // from the view model on every call and both set as editable with dropdown search off.
            int colWindSpeed = 5;
            System.Collections.Generic.IList<decimal> wsList = vm.VAirflowGarariListsGrid.GetComboBoxWindSpeedList();
            this.gridControl.SetColumnCellTypeComboBox(colWindSpeed, wsList, isEditable: true, isDropdownSearchable: false);
            #endregion

            #region 開口率 CB設定
            int colOpeningRatio = 6;
            System.Collections.Generic.IList<decimal> orList = vm.VAirflowGarariListsGrid.GetComboBoxOpeningRatioList();
            this.gridControl.SetColumnCellTypeComboBox(colOpeningRatio, orList, isEditable: true, isDropdownSearchable: false);
            #endregion
        }

    }
}
