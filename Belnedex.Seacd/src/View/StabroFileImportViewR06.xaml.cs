/*
 * Shows the conditions read for import in a grid bound to the StabroFileImportViewModelR06 taken
 * from DataContext. On the first load it wires the view model's events and close callbacks and
 * wraps the grid in an EditGridControl. Each load then redraws every cell and places the cursor on
 * the first unlocked cell. The text colour of each cell shows how its row compares with existing
 * data: gray when IsAllMatch holds for the row, red where IsMatch fails for the cell, and default
 * otherwise. The window placement is stored in AppConfig under the type name.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlacementInfo = Belnedex.Seacd.View.WindowInitializeTools.PlacementInfo;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// StabroFileImportViewR06.xaml の相互作用ロジック
    /// </summary>
    public partial class StabroFileImportViewR06 : Window
    {
        /// <summary>
        /// ビューモデル
        /// </summary>
        private StabroFileImportViewModelR06 vm;

        /// <summary>
        /// グリッドコントロール
        /// </summary>
        private EditGridControl<StabroFileImportViewModelR06.ImportCondition> gridControl;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StabroFileImportViewR06()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 読み込み時
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時の状態</param>
        private void this_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var grid = itemGrid;

            // DataContext変更時のイベントハンドラ設定
            if (vm == null && this.DataContext != null)
            {
                // The vm == null check runs this wiring only once, and the cast throws if
                // DataContext is another type.
                vm = (StabroFileImportViewModelR06)this.DataContext;
                vm.PropertyChanged += this.vm_PropertyChanged;
                vm.Messenger.ShowMessage += this.messenger_ShowMessage;
                // On a dialog, setting DialogResult to true closes the window and reports success,
                // whereas CloseViewHandler closes without setting a result.
                vm.EnterCloseViewHandler = () => this.DialogResult = true;
                vm.CloseViewHandler = () => this.Close();

                // 列幅設定やCurrentCellの位置設定に使いたいのでここで
                this.gridControl = new EditGridControl<StabroFileImportViewModelR06.ImportCondition>(
                    grid, vm.ImportEditGrid, true);
                this.gridControl.AddEventHandler();
            }

            if (vm != null)
            {
                // updateGrid sets the grid's RowCount, so it must run before the search for the
                // first unlocked cell, which loops over grid.RowCount.
                updateGrid(grid);
                // This replaces the position that updateGrid restored with the first editable
                // cell.
                var activeCellPosition = GetInitActivCellPosition(grid);
                grid.ActiveCellPosition = activeCellPosition;
            }

            if (gridControl != null)
            {
                // gridControl is null when no DataContext was available, and then settings and
                // command bindings are skipped.
                gridControl.LoadSetting();
                itemGrid.Focus();
                gridControl.AddCommandBindings();
            }

            grid.HighlightHeader = HighlightHeader.None;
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
                this.gridControl.UnloadSetting();
            }
        }


        /// <summary>
        /// ビューモデルのプロパティ値変更時
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時の状態</param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ファイル選択ダイアログを開いたときなど一度DataContextを消さないとバインドが切り替わらない場合の対策
            if (e.PropertyName == "this")
            {
                // Setting DataContext to null and back to the same object forces the bindings to
                // re-evaluate, and the grid is then redrawn for the new data.
                var dataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = dataContext;
                var grid = itemGrid;
                this.updateGrid(grid);
            }
        }

        /// <summary>
        /// グリッド更新
        /// </summary>
        /// <param name="grid">グリッド</param>
        private void updateGrid(GcSpreadGrid grid)
        {
            var activeCellPosition = grid.ActiveCellPosition;
            // The row count follows the view model's grid, so the grid can shrink or grow on each
            // redraw.
            grid.RowCount = vm.ImportEditGrid.RowCount;
            for (int i = 0; i < grid.RowCount; i++)
            {
                // The full-row match is computed once per row and takes priority over the per-cell
                // check below.
                bool isGray = vm.IsAllMatch(i);

                for (var j = 0; j < grid.ColumnCount; j++)
                {
                    // Values and lock state are applied before colouring, so the foreground set
                    // below is applied last.
                    this.gridControl.UpdateCellValue(i, j);
                    this.gridControl.SetCellLockedAndBackground(i, j);

                    // Gray wins over red: a row that matches entirely is grayed without consulting
                    // IsMatch for each cell.
                    if (isGray)
                    {
                        //グレー(既存かつ完全一致)
                        grid[i, j].Foreground = new SolidColorBrush(Colors.Gray);
                    }
                    else if (!vm.IsMatch(i, j))
                    {
                        //赤文字(新規かつ既存データに類似)
                        grid[i, j].Foreground = new SolidColorBrush(Colors.Red);
                    }
                    else
                    {
                        //黒文字
                        grid[i, j].Foreground = null;
                    }
                }
            }

            // The active cell captured before RowCount changed is passed to
            // GetNewActiveCellPosition to reposition it.
            grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition(activeCellPosition.Row, activeCellPosition.Column);
        }

        /// <summary>
        /// 初期のカレントセル
        /// </summary>
        /// <param name="grid">グリッド</param>
        /// <returns>カレントセルの位置</returns>
        public CellPosition GetInitActivCellPosition(GcSpreadGrid grid)
        {
            // CellPosition.Empty is returned when there are no rows or every cell is locked.
            var activeCellPosition = CellPosition.Empty;

            bool isValid = false;
            for (var rowIndex = 0; rowIndex < grid.RowCount; rowIndex++)
            {
                for (var colIndex = 0; colIndex < grid.ColumnCount; colIndex++)
                {
                    // A null lock state counts as unlocked, because GetValueOrDefault turns it
                    // into false.
                    if (!vm.ImportEditGrid.CellView.IsLocked(rowIndex, colIndex).GetValueOrDefault())
                    {
                        activeCellPosition = new CellPosition(rowIndex, colIndex);
                        isValid = true;
                        break;
                    }
                }
                // Breaking out of the outer loop as well makes the result the first unlocked cell
                // in row-major order, for example (0,2) when cells (0,0) and (0,1) are locked.
                if (isValid) { break; }
            }
            return activeCellPosition;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="e">状態</param>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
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

                // The saved placement is applied before the window is first shown.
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
            var configStr = EntityBase.SerializeJson(placementInfo);

            // 設定を保存
            AppConfig.Current.SetValue(
                this.GetType().Name + "_Placement",
                configStr);
            // The placement is saved under the same key that OnSourceInitialized reads, and the
            // file is written on every close.
            AppConfig.Current.SaveFile();
        }

        /// <summary>
        /// メッセージ表示要求時
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時の状態</param>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The result goes back to the view model through e.Result, and passing this as owner
            // keeps the box modal to this window.
            e.Result = MessageBox.Show(
                this,
                e.Message.MessageText,
                e.Message.Caption,
                e.Message.Button,
                e.Message.Icon);
        }

    }
}
