/*
 * Edits outdoor design conditions in a grid window bound to the OutdoorConditionViewModel taken
 * from DataContext. On the first load it wires the view model's events and its close and focus
 * callbacks, wraps the grid in an EditGridControl, and sizes the grid to the number of read-only
 * master items plus 100 spare rows. The leading masterDataCount rows hold master data, and their
 * visibility follows IsMasterDataVisible. Read-only rows are refreshed by UpdateReadOnlyGrid and
 * editable rows by UpdateGrid, and both go through UpdateGridRow. Insert and delete are disabled
 * whenever ContainReadOnlyRows returns true, and the window placement is saved to and restored
 * from AppConfig under the type name.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using GrapeCity.Windows.SpreadGrid;
using System.Windows;
using System;
using System.Windows.Input;
using System.ComponentModel;

using Belnedex.CommonEntity;
using PlacementInfo = Belnedex.Seacd.View.WindowInitializeTools.PlacementInfo;
using System.Linq;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// OutdoorConditionViewR06.xaml の相互作用ロジック
    /// </summary>
    public partial class OutdoorConditionViewR06 : Window
    {
        /// <summary>
        /// 読み取り専用か
        /// </summary>
        private readonly bool isReadOnly;

        /// <summary>
        /// 設計用屋外条件のビューモデル
        /// </summary>
        private OutdoorConditionViewModel vm;

        /// <summary>
        /// グリッドの制御クラス
        /// </summary>
        private EditGridControl<OutdoorConditionViewModel.OutdoorConditionBase> gridControl;

        /// <summary>
        /// マスタデータ件数
        /// </summary>
        private int masterDataCount;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isReadOnly">読み取り専用か</param>
        public OutdoorConditionViewR06(bool isReadOnly)
        {
            InitializeComponent();
            // The flag is stored here because this_Loaded reads it later to set the view model's
            // IsReadOnly and to choose which rows are shaded.
            this.isReadOnly = isReadOnly;
        }

        /// <summary>
        /// 読み込み時
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時の状態</param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // ビジーマウスポインターにする
            Mouse.OverrideCursor = Cursors.Wait;

            var grid = outdoorGrid;

            // DataContext変更時のイベントハンドラ設定
            if (vm == null && this.DataContext != null)
            {
                // The cast throws if DataContext is another type; the vm == null check makes this
                // wiring run only once, so a repeated Loaded does not attach the handlers twice.
                vm = (OutdoorConditionViewModel)this.DataContext;
                vm.PropertyChanged += this.vm_PropertyChanged;
                vm.Messenger.ShowMessage += this.messenger_ShowMessage;
                vm.IsReadOnly = this.isReadOnly;
                // On a dialog, setting DialogResult to true also closes the window and reports
                // success to the caller, whereas CloseViewHandler closes without setting a result.
                vm.EnterCloseViewHandler = () => this.DialogResult = true;
                vm.CloseViewHandler = () => this.Close();
                vm.GridFocusHandler = () => ShowRow(grid);

                // 列幅設定やCurrentCellの位置設定に使いたいのでここで
                this.gridControl = new EditGridControl<OutdoorConditionViewModel.OutdoorConditionBase>(
                    grid, vm.OutdoorConditionGrid, true);
                this.gridControl.AddEventHandler();
                var masterData = MasterData.GetOutdoorConditionMasterContainer(
                    MasterData.Current, ModelConstants.StabroNumbers.令和06年版);
                // Only master items flagged IsReadOnly are counted, and they occupy the first
                // rows; for example, 40 such items give a grid of 140 rows.
                this.masterDataCount = masterData.Items.Count(item => item.IsReadOnly);
                grid.RowCount = masterDataCount + 100;

                // 背景色
                const int firstColumnIndex = 0;
                const int columnCount = 1;
                GridTools.SetColumnsBackground(grid, firstColumnIndex, columnCount);
                int firstRowIndex = 0;
                // Read-only mode shades every row, while edit mode shades only the master rows.
                // With 40 master rows, edit mode shades rows 0..39 (rowCount 40) and read-only
                // mode shades rows 0..139 (rowCount 140); with no master rows, edit mode gives
                // lastRowIndex -1 and rowCount 0.
                int lastRowIndex = isReadOnly ? grid.RowCount - 1 : masterDataCount - 1;
                int rowCount = lastRowIndex - firstRowIndex + 1;
                GridTools.SetRowsBackground(grid, firstRowIndex, rowCount);

                grid.UpdateLayout();
            }

            if (vm != null)
            {
                // Master-row visibility is set first, then the read-only rows are rebound, then
                // the editable rows, which is where UpdateGrid also resets the row count.
                this.UpdateFixedGridRow(grid);
                this.UpdateReadOnlyGrid(grid);
                this.UpdateGrid(grid);
            }

            // gridControl stays null if DataContext was never set when a load ran, and then the
            // settings, focus and command wiring are skipped.
            if (this.gridControl != null)
            {
                this.gridControl.LoadSetting();
                grid.Focus();
                this.gridControl.AddCommandBindings();
                AddCommandBindings(grid);
                // A negative index means there is no row to select, so the active cell keeps its
                // current position; otherwise the current column is kept and the row is scrolled
                // to the top.
                var row = vm.GetRowIndex();
                if (row >= 0)
                {
                    grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition(row, grid.ActiveColumnIndex);
                    grid.ShowRow(grid.ActiveRowIndex, VerticalPosition.Top);
                }
            }

            // The wait cursor is cleared only here, so an exception thrown above would leave it
            // set.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// アンロード時
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時の状態</param>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.gridControl != null)
            {
                // This releases what LoadSetting set up in this_Loaded.
                this.gridControl.UnloadSetting();
            }
        }

        /// <summary>
        /// 表示準備完了後
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時の状態</param>
        private void this_ContentRendered(object sender, EventArgs e)
        {
            // ContentRendered runs after the window is first drawn, so the read-only notice
            // appears over the visible window.
            if (isReadOnly)
            {
                MessageBox.Show(
                    "同ソフトの別プロセスで編集中です。読み取り専用で開きます。",
                    "設計用屋外条件の編集",
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// コマンドの追加
        /// </summary>
        /// <param name="grid">グリッド</param>
        private void AddCommandBindings(GcSpreadGrid grid)
        {
            // Execution is delegated to gridControl, but availability goes through this window's
            // handlers so that the read-only-row check can be added.
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Insert, gridControl.insert_Executed, insert_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Delete, gridControl.delete_Executed, delete_CanExecute));
        }

        /// <summary>
        /// ビューモデルのプロパティ値変更時
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時の状態</param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var grid = this.outdoorGrid;

            // ファイル選択ダイアログを開いたときなど一度DataContextを消さないとバインドが切り替わらない場合の対策
            if (e.PropertyName == "this")
            {
                // Setting DataContext to null and back to the same object forces every binding to
                // re-evaluate.
                var dataContext = DataContext;
                DataContext = null;
                DataContext = dataContext;
                this.UpdateGrid(grid);
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                // A row-level update reapplies master-row visibility and then rebinds only the
                // active row across all columns.
                this.UpdateFixedGridRow(grid);
                this.UpdateGridRow(grid.ActiveRowIndex, grid.ColumnCount);
            }
        }

        /// <summary>
        /// 挿入ボタン押下操作可否状態取得時
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時の状態</param>
        private void insert_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var canExecute = !this.vm.ContainReadOnlyRows();

            this.gridControl.insert_CanExecute(sender, e);

            // Because of &=, this check can only turn CanExecute off: both the grid control and
            // the read-only-row check must allow the command.
            e.CanExecute &= canExecute;
        }

        /// <summary>
        /// 削除ボタン押下操作可否状態取得時
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時の状態</param>
        private void delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var canExecute = !this.vm.ContainReadOnlyRows();

            // As with insert, the grid control sets CanExecute first and the read-only-row check
            // then narrows it.
            this.gridControl.insert_CanExecute(sender, e);

            e.CanExecute &= canExecute;
        }

        /// <summary>
        /// メッセージ表示要求時
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時の状態</param>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The button the user pressed goes back to the view model through e.Result, and
            // passing this as owner keeps the box modal to this window.
            e.Result = MessageBox.Show(
                this,
                e.Message.MessageText,
                e.Message.Caption,
                e.Message.Button,
                e.Message.Icon);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="e">状態</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // This runs once the window handle exists and before the window is shown, so the saved
            // placement applies before the first display.
            base.OnSourceInitialized(e);

            // アプリケーション設定ファイル取得
            var configStr = AppConfig.Current.GetValue(
                this.GetType().Name + "_Placement",
                null as string);

            // 設定されていた場合はロード
            if (configStr != null)
            {
                // ウィンドウの位置とサイズを復元
                var placement = EntityBase.DeserializeJsonString<PlacementInfo>(configStr);

                WindowInitializeTools.SetPlacement(this, placement);
            }

            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }

        /// <summary>
        /// クローズ時
        /// </summary>
        /// <param name="e">状態</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // ウィンドウの位置とサイズを保存
            var placementInfo = WindowInitializeTools.GetPlacement(this);
            // The key is the same type-name key that OnSourceInitialized reads, which links saving
            // and restoring the placement.
            var configStr = EntityBase.SerializeJson(placementInfo);

            // 設定を保存
            AppConfig.Current.SetValue(
                this.GetType().Name + "_Placement",
                configStr);
            // The settings file is written on every close.
            AppConfig.Current.SaveFile();
        }

        /// <summary>
        /// マスタデータの行＋読み取り専用行の表示制御
        /// </summary>
        /// <param name="grid">グリッド</param>
        private void UpdateFixedGridRow(GcSpreadGrid grid)
        {
            // Only the master rows are touched; Loaded has already sized the grid to more than
            // masterDataCount rows, so the indexing stays in range.
            for (var i = 0; i < this.masterDataCount; i++)
            {
                grid.Rows[i].IsVisible = vm.IsMasterDataVisible;
            }
        }

        /// <summary>
        /// マスタデータまたはコントロールセットファイルから参照した読み取り専用行の表示
        /// </summary>
        /// <param name="grid">グリッド</param>
        private void UpdateReadOnlyGrid(GcSpreadGrid grid)
        {
            // The column count is passed as the count, so every column of each read-only row is
            // rebound.
            var columnIndex = grid.ColumnCount;
            foreach (var item in vm.OutdoorConditionGrid.RowItems.Where(item => item.IsReadOnly))
            {
                // item.Row is the grid row where the item is shown.
                var rowIndex = item.Row;
                UpdateGridRow(rowIndex, columnIndex);
            }
        }

        /// <summary>
        /// 条件グリッドの更新
        /// </summary>
        /// <param name="grid">Grid</param>
        private void UpdateGrid(GcSpreadGrid grid)
        {
            // 現在のアクティブセルと選択範囲を記憶
            var activeCellPosition = grid.ActiveCellPosition;
            // The position is captured before the row count is reset, because the reset can
            // disturb the active cell and the selection.
            var selectedRanges = grid.SelectedRanges;

            // 行数再定義
            if (!this.isReadOnly)
            {
                // The reset happens in two steps: with 40 master rows, RowCount becomes 40 and
                // then 140, the same size Loaded used; in read-only mode the row count is left
                // unchanged.
                grid.RowCount = this.masterDataCount;
                grid.RowCount += 100;
            }

            var columnIndex = grid.ColumnCount;

            // 編集可能な行をキー（.RowItems.Where(item => item.IsReadOnly == false）で回します）
            foreach (var item in vm.OutdoorConditionGrid.RowItems.Where(item => item.IsReadOnly == false))
            {
                var rowIndex = item.Row;
                UpdateGridRow(rowIndex, columnIndex);
            }

            // 行数が１行以上なら選択範囲を解除してアクティブセルの位置を再定義
            if (grid.RowCount > 0)
            {
                // The remembered position and ranges are handed back to gridControl to restore,
                // which is skipped when the grid has no rows.
                this.gridControl.SetCellPosition(activeCellPosition, selectedRanges);
            }
        }

        /// <summary>
        /// 行の色とセルへの値のバインド
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="columnCount">列の数</param>
        private void UpdateGridRow(int row, int columnCount)
        {
            for (var column = 0; column < columnCount; column++)
            {
                // Each cell from column 0 to columnCount-1 is rebound first, and then its lock
                // state and background are applied.
                this.gridControl.UpdateCellValue(row, column, null);
                this.gridControl.SetCellLockedAndBackground(row, column);
            }
        }

        /// <summary>
        /// 行を表示してフォーカスする
        /// </summary>
        /// <param name="grid">グリッド</param>
        private void ShowRow(GcSpreadGrid grid)
        {
            // Only hidden master rows can trap the active cell, so the check is skipped while they
            // are visible.
            if (!vm.IsMasterDataVisible)
            {
                // アクティブ行が非表示の読み取り専用行にあるとき、先頭セルへ移動
                if (grid.ActiveRowIndex < vm.OutdoorConditionGrid
                    .RowItems.Where(item => item.IsReadOnly)
                    .Count())
                {
                    // The count of read-only items serves as the boundary of the hidden rows; for
                    // example, with 40 read-only items an active row of 12 moves to the first
                    // cell.
                    gridControl.MoveCellPositionToFirst();
                }
            }

            // 画面からフォーカスを失っていると、行と選択範囲の表示に不備が生じるため対策
            grid.Focus();
            // Updating the layout first makes ShowRow scroll against the row visibility that was
            // just changed.
            grid.UpdateLayout();
            grid.ShowRow(grid.ActiveRowIndex, VerticalPosition.Top);
        }
    }
}
