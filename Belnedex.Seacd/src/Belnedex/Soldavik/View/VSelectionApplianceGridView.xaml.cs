/*
 * Code-behind for a WPF user control that shows a selection grid of ventilation appliances in a
 * GcSpreadGrid and keeps it in step with its view model. The first Loaded event with a DataContext
 * does the one-time setup: it takes the DataContext as the view model, subscribes to its
 * notifications and messenger, wraps the grid in an EditGridControl with labels for recorded
 * operations, and configures the button and combo-box columns. Every Loaded then refreshes column
 * visibility and rows, loads the grid settings and registers command bindings. After that, view
 * model notifications decide whether to rebuild the whole grid, refresh one row or refresh column
 * visibility. Add and remove handlers wrap each model change in an operation record and redraw,
 * and Unloaded saves the settings and clears the bindings.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using BelnedexFw.Common;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Soldavik.View
{
    public partial class VSelectionApplianceGridView : UserControl, IClearViewable
    {
        #region 公開メンバー
        /// <summary>
        /// Assigned once, from DataContext, in the first Loaded that has one; until then it is
        /// null, and the handlers that dereference it rely on that setup having run.
        /// </summary>
        public VSelectionApplianceGridViewModel vm;
        /// <summary>
        /// Created in the same step as vm; ClearView, Loaded and Unloaded check it for null before
        /// use.
        /// </summary>
        public EditGridControl<VSelectionApplianceGridViewModel.VSelectionAppliance> gridControl;
        #endregion
        #region コンストラクタ
        public VSelectionApplianceGridView()
        {
            InitializeComponent();
        }
        #endregion

        #region IClearViewable されるメソッド
        public void ClearView()
        {
            if (gridControl != null)
            {
                // Before the first successful Loaded this does nothing, because gridControl is
                // still null.
                gridControl.MoveCellPositionToFirst();
            }
        }
        #endregion

        #region ユーザ コントロール イベント
        /// <summary>
        /// Loaded can run more than once; the vm == null guard limits subscriptions and grid setup
        /// to one run, while column, row and settings refresh repeat each time. If DataContext is
        /// null, setup waits for a later Loaded.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            var grid = this.itemGrid;

            // Gridの初期化を行う
            if (vm == null && DataContext != null)
            {
                // DataContextをVSelectionApplianceGridViewModelに変換する
                vm = (VSelectionApplianceGridViewModel)DataContext;

                // PropertyChangedのイベントにハンドラを追加する
                vm.PropertyChanged += vm_PropertyChanged;
                
                // メッセージ表示のイベントにハンドラを追加する
                vm.Messenger.ShowMessage += this.messenger_ShowMessage;
                
                // EditGridControlインスタンスを作成する
                this.gridControl = new EditGridControl<VSelectionApplianceGridViewModel.VSelectionAppliance>(grid, vm.VApplianceGrid);

                // EditGridControlのイベントハンドラを登録する
                this.gridControl.AddEventHandler();

                // EditGridControlの操作記録設定
                gridControl.RecordGridOperation = new RecordGridOperation();

                // EditGridControlの操作記録設定
                gridControl.GridFunctionConstants = new GridFunctionConstants()
                {
                    CellEdit = "換気選定: セル編集",
                    CellClear = "換気選定: セルクリア",
                    CellCut = "換気選定: セル切り取り",
                    CellPaste = "換気選定: セル貼り付け",
                    CellDragFill = "換気選定: オートフィル",
                    AddAppliance = "換気選定: 機器追加",
                    RemoveAppliance = "換気選定: 機器削除"
                };

                // Both rely on fixed column indexes in the grid layout, and SetComboBox calls
                // gridControl, so this must follow its creation.
                SetButtonCommand(grid);
                SetComboBox();
            }

            if (this.vm != null)
            {
                //Gridの列のプロパティを設定する
                UpdateGridColumns(grid);

                // Gridを更新する
                UpdateGrid(grid);
            }

            // EditGridControlの設定を行う
            if (this.gridControl != null)
            {
                // EditGridControlの設定を読み込む
                gridControl.LoadSetting(true);

                //Gridのコマンドへのバインドを行う
                gridControl.AddCommandBindings();

                // 元の処理
                AddCommandBindings(grid);
            }
        }

        /// <summary>
        /// Clearing CommandBindings removes the bindings AddCommandBindings put here in Loaded, so
        /// the next Loaded adds them again rather than stacking duplicates.
        /// </summary>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.gridControl != null)
            {
                // EditGridControlの設定を保存する
                this.gridControl.UnloadSetting();

                // gridControlのCommandBindingsにあるコマンドを終了させる。
                this.CommandBindings.Clear();
            }
        }

        #endregion
        #region イベント ハンドラー
        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var grid = this.itemGrid;

            // 互換読取のチェックを行う
            if (e.PropertyName == "this")
            {
                // 再描画
                object dc = this.DataContext;
                // Assigning the same object again would not count as a change, so clearing to null
                // first makes every binding re-read the view model.
                this.DataContext = null;
                this.DataContext = dc;

                // Gridを更新する
                UpdateGrid(grid);

                // Returning here skips the row and column checks below after a full rebuild.
                return;
            }

            // Gridの行の更新を行う
            if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                // Only the grid's active row is refreshed, so this notification assumes the
                // changed row is the active one.
                UpdateGridRow(grid.ActiveRowIndex, grid.ColumnCount);
                return;
            }

            // Gridの列の更新を行う
            if (e.PropertyName == AbstractGridBase.UpdateGridColumn)
            {
                // Gridの列のプロパティを設定する
                UpdateGridColumns(grid);
            }
        }
        #endregion
        #region プライベート メソッド

        /// <summary>
        /// Gridにコマンド機能をバインドする
        /// </summary>
        /// <param name="grid">対象Grid</param>
        private void AddCommandBindings(GcSpreadGrid grid)
        {
            CommandBindings.Add(new CommandBinding(
                ViewCommands.VApplianceChange,
                vAppChange_Executed,
                vAppChange_CanExecute));

            CommandBindings.Add(new CommandBinding(
                MasterDataCommands.AddUserVAppliance,
                this.addUserVAppliance_Executed,
                this.addUserVAppliance_CanExecute));
        }

        /// <summary>
        /// オブジェクトが選択された事により、アクティブ行にフォーカスする
        /// </summary>
        /// <param name="selectedObject">選択オブジェクト</param>
        internal void FocusOnActiveRow(object selectedObject)
        {
            // The current keyboard focus is saved and restored at the end, so moving the active
            // cell does not leave focus in the grid.
            IInputElement baseElement = Keyboard.FocusedElement;

            // A negative index means the object has no row; the active cell stays put, but focus
            // is still restored. The active column is kept as it is.
            int rowIndex = vm.GetRowIndex(selectedObject);
            if (rowIndex >= 0)
            {
                var grid = this.itemGrid;
                int colIndex = grid.ActiveColumnIndex;
                SetActiveCell(rowIndex, colIndex);
            }

            Keyboard.Focus(baseElement);
        }
        #endregion
        #region イベントハンドラ : コマンド
        private void vAppChange_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no rows, CanExecute keeps its default false and the view model is not asked.
            if (this.itemGrid.RowCount > 0)
            {
                e.CanExecute = vm.VAppChangeViewCanExecute();
            }
        }

        private void vAppChange_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            vm.VAppChangeViewExecute();
        }

        /// <summary>
        /// 行追加ボタンを押したさいの実行可否
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">パラメタ</param>
        public void addAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = vm.VApplianceGrid.CanAddRoomAppliance();
        }

        /// <summary>
        /// 行追加ボタンを押したさいの実行
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">パラメタ</param>
        public void addAppliance_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var grid = sender as GcSpreadGrid;
            // The record is opened with the add label and closed with the result of
            // AddRoomAppliance, so it wraps exactly that one model change.
            this.gridControl.RecordGridOperation.StartRecord(this.gridControl.GridFunctionConstants.AddAppliance); // 機器追加

            this.gridControl.RecordGridOperation.StopRecord(vm.VApplianceGrid.AddRoomAppliance());

            //// Gridを再描画する。

            // アクティブセル位置の再設定対応
            int row = vm.VApplianceGrid.ActiveRow;
            // The model's active row and column are read before Redraw and applied again after it
            // through SetActiveCell.
            int col = vm.VApplianceGrid.ActiveColumn;

            vm.VApplianceGrid.Redraw();

            SetActiveCell(row, col);
        }

        /// <summary>
        /// 行削除ボタンを押したさいの実行可否
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">パラメタ</param>
        public void removeAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = vm.VApplianceGrid.CanRemoveRoomAppliance();
        }

        /// <summary>
        /// 行削除ボタンを押したさいの実行
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">パラメタ</param>
        public void removeAppliance_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var grid = sender as GcSpreadGrid;
            this.gridControl.RecordGridOperation.StartRecord(this.gridControl.GridFunctionConstants.RemoveAppliance); // 機器削除

            // As with add, the record brackets only RemoveRoomAppliance; unlike add, the active
            // cell is not set again after Redraw.
            this.gridControl.RecordGridOperation.StopRecord(vm.VApplianceGrid.RemoveRoomAppliance());

            // Gridを再描画する。
            vm.VApplianceGrid.Redraw();
        }

        /// <summary>
        ///  ユーザー登録機器のGridに追加する
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">パラメタ</param>
        private void addUserVAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.itemGrid.RowCount > 0)
            {
                // Same rule as the change command: no rows means the command stays disabled.
                e.CanExecute = vm.AddUserVApplianceCanExecuted();
            }
        }

        /// <summary>
        ///  ユーザー登録機器のGridに追加する
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">パラメタ</param>
        private void addUserVAppliance_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            vm.AddUserVApplianceViewExecute();
        }
        #endregion
        #region イベントハンドラ : その他
        /// <summary>
        /// メッセージ表示のイベントハンドラ
        /// </summary>
        /// <param name="sender">送信オブジェクト</param>
        /// <param name="e">イベントパラメタ</param>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The button the user picks is written back into the event args, so whoever raised
            // ShowMessage can read the answer once the event returns.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
        #endregion
        #region Grid表示メソッド
        /// <summary>
        /// Gridの列のプロパティを設定する
        /// </summary>
        /// <param name="grid">対象のGrid</param>
        private void UpdateGridColumns(GcSpreadGrid grid)
        {
            // Each column's visibility comes from the model by index; for example, column 19 shows
            // only if GetColumnsIsVisible(19) is true.
            int columnCount = grid.ColumnCount;
            VSelectionApplianceGridViewModel.VSelectionApplianceGrid vApplianceGrid = vm.VApplianceGrid;

            for (int i = 0; i < columnCount; i++)
            {
                grid.Columns[i].IsVisible = vApplianceGrid.GetColumnsIsVisible(i);
            }

            if (grid.RowCount > 0)
            {
                // The active cell is recomputed only when rows exist, because an empty grid has no
                // cell to activate.
                grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition();
            }
        }

        /// <summary>
        /// Gridを更新する
        /// </summary>
        /// <param name="grid">対象Grid</param>
        private void UpdateGrid(GcSpreadGrid grid)
        {
            // A plugin can veto the refresh: if CallCanExecute returns false, the grid keeps its
            // current contents.
            if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), this, grid)) { return; }

            VSelectionApplianceGridViewModel.VSelectionApplianceGrid vApplianceGrid = vm.VApplianceGrid;

            // The position and selection are taken before the rows are reset and are put back only
            // if the new grid has rows.
            var activeCellPosition = grid.ActiveCellPosition;
            var selectedRanges = grid.SelectedRanges;

            // Gridを更新する
            grid.RowCount = 0;
            // Setting the count to 0 first drops every existing row, so the grid is rebuilt even
            // when the model's row count has not changed.
            grid.RowCount = vApplianceGrid.RowCount;

            int rowCount = grid.RowCount;
            int columnCount = grid.ColumnCount;
            // Each row is refilled cell by cell; for example, 10 rows of 50 columns means 500
            // passes through the per-cell steps.
            for (int r = 0; r < rowCount; r++)
            {
                UpdateGridRow(r, columnCount);
            }

            if (grid.RowCount > 0)
            {
                gridControl.SetCellPosition(activeCellPosition, selectedRanges);
            }
        }

        /// <summary>
        /// Gridを更新し、表示を行う
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="columnCount">列数</param>
        private void UpdateGridRow(int row, int columnCount)
        {
            // For each cell the order is: value and combo items, then the text showing whether the
            // cell has changed, then the lock and background, which depend on the run mode and
            // whether input is allowed.
            for (int col = 0; col < columnCount; col++)
            {
                // Gridにセルの値を表示する。セルタイプがComboBoxのセルは項目一覧も設定する
                gridControl.UpdateCellValue(row, col, null);

                // セルが変更済みかどうか
                bool isChanged = vm.VApplianceGrid.GetCellTypeIsChanged(row, col);

                // Gridに枠線文字表示の設定をし、反映を行う
                gridControl.OverWriteCellTypeText(row, col, isChanged);

                // 実行モードと入力の可否に応じ、背景色とロックの表示設定を行う
                gridControl.SetCellLockedAndBackground(row, col);
            }
        }

        /// <summary>
        /// グリッドのセルにコンボボックスを設定する
        /// </summary>
        private void SetComboBox()
        {
            // 始動方式
            int columnIndex = 43;
            // Columns 43 to 46 each become a combo box listing the input texts of one spec item,
            // all with the same two flag arguments.
            var inputTextList = ApplianceSpecItemCollection.Current[ApplianceSpecItemKeys.換気_始動方式].InputTextList;
            gridControl.SetColumnCellTypeComboBox(columnIndex, inputTextList, true, false);

            // 据付方式
            columnIndex = 44;
            inputTextList = ApplianceSpecItemCollection.Current[ApplianceSpecItemKeys.換気_据付方式].InputTextList;
            gridControl.SetColumnCellTypeComboBox(columnIndex, inputTextList, true, false);

            // 防振種類
            columnIndex = 45;
            inputTextList = ApplianceSpecItemCollection.Current[ApplianceSpecItemKeys.共通_防振種類].InputTextList;
            gridControl.SetColumnCellTypeComboBox(columnIndex, inputTextList, true, false);

            // 吸込フィルター種類
            columnIndex = 46;
            inputTextList = ApplianceSpecItemCollection.Current[ApplianceSpecItemKeys.共通_フィルター種類].InputTextList;
            gridControl.SetColumnCellTypeComboBox(columnIndex, inputTextList, true, false);
        }

        /// <summary>
        /// 選定換気機器一覧のグリッドの、「系統」列に「VApplianceChange」コマンドを設定する
        /// </summary>
        /// <param name="grid">対象Grid</param>
        private void SetButtonCommand(GcSpreadGrid grid)
        {
            // 系統列
            int columnIndex = 19;
            // Column 19 must hold a ButtonCellType; UpdateProperties applies the newly set command
            // to that cell type.
            var button = grid.Columns[columnIndex].CellType as ButtonCellType;

            button.Command = Belnedex.Seacd.Command.ViewCommands.VApplianceChange;

            button.UpdateProperties();
        }
        /// <summary>
        /// Used by the add handler and FocusOnActiveRow; it calls gridControl, so it needs Loaded
        /// to have run. It calls GridShowRow for the row, then sets the active cell to the position
        /// gridControl computes for the row and column.
        /// </summary>
        public void SetActiveCell(int rowIndex, int colIndex)
        {
            var grid = this.itemGrid;

            GridTools.GridShowRow(grid, rowIndex);
            grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition(rowIndex, colIndex);
        }
        
#endregion
    }
}
