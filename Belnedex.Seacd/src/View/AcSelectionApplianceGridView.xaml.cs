/*
 * Hosts a spread grid that shows and edits the view model's AcApplianceGrid rows. On the first
 * Loaded with a non-null DataContext it casts the DataContext to the view model and builds an
 * EditGridControl helper around the grid. It then routes the grid's edit, paste, drag and
 * selection events through that helper and sets up the recording labels, the button column and the
 * combo columns. View-model property notifications trigger a full rebind and redraw, a redraw of
 * the active row, or a column visibility refresh. Options for the combos in columns 37 to 39 are
 * loaded when a drop-down opens, while each row's column 13 combo is set during the row redraw.
 * The add and remove commands wrap the view-model change in StartRecord/StopRecord and then
 * redraw.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Windows.SpreadGrid;
using GrapeCity.Windows.SpreadGrid.Editors;
using AcGrid = Belnedex.Seacd.ViewModel.AcSelectionApplianceGridViewModel.AcSelectionAppliance;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// AcSelectionApplianceGridView.xaml の相互作用ロジック
    /// </summary>
    public partial class AcSelectionApplianceGridView : UserControl, IWorkView, IClearViewable
    {
        /// <summary>
        /// Assigned once in this_Loaded from the DataContext; the command and event handlers
        /// dereference it, so they assume a Loaded with a non-null DataContext has already
        /// happened.
        /// </summary>
        private AcSelectionApplianceGridViewModel vm;

        /// <summary>
        /// Created together with vm; ClearView, RefreshViewModel and this_Unloaded check it for
        /// null because they can run before the first successful Loaded.
        /// </summary>
        private EditGridControl<AcGrid> gridControl;

        public AcSelectionApplianceGridView()
        {
            InitializeComponent();

            #region ヘルプヒント

            // Header cell in header row 0, column 13, which is the column whose cells get the
            // per-row auto-selection target combo in SetComboBox(row, col); the tip describes
            // those choices.
            var test_view = this.itemGrid.ColumnHeader[0, 13];
            test_view.CellTipContent =
                "■選定対象" +
                "\n手動 ･･･ 自動選定は行いません。ユーザーが自由に変更可能です。(すべての機器で設定可能)" +
                "\n最小台数 ･･･ 機器合計能力が必要能力以上で最小になるように、「台数」と「能力」を自動選定します。(マルチ系室内機で設定可能)" +
                "\n能力 ･･･ 機器合計能力が必要能力以上で最小になるように、「能力」を自動選定します。(すべての機器で設定可能)" +
                "\n台数 ･･･ 機器合計能力が必要能力以上で最小になるように、「台数」を自動選定します。(マルチ系室内機で設定可能)";
            test_view.ShowCellTip = true;

            #endregion ヘルプヒント
        }

        public void ClearView()
        {
            if (gridControl != null)
            {
                gridControl.MoveCellPositionToFirst();
            }
        }

        /// <summary>
        /// A null DataContext makes the Update call throw, and a DataContext that is not a
        /// ViewModelBase makes the cast throw.
        /// </summary>
        public void RefreshViewModel()
        {
            ((ViewModelBase)this.DataContext).Update();

            if (gridControl != null)
            {
                gridControl.LoadSetting(true);
            }
        }

        #region イベントハンドラ

        /// <summary>
        /// Runs on every Loaded, but the setup block runs only once because vm stays non-null
        /// afterwards; later loads only refresh the columns and rows and reload the settings and
        /// command bindings.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            GcSpreadGrid grid = this.itemGrid;
            if (vm == null && this.DataContext != null)
            {
                vm = (AcSelectionApplianceGridViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                // グリッドコントロール
                this.gridControl = new EditGridControl<AcGrid>(grid, vm.AcApplianceGrid);
                // Must come after gridControl is assigned, because several handlers are bound to
                // gridControl's methods and would throw on a null instance.
                this.AddEventHandler(grid);
                // 記録用
                this.gridControl.RecordGridOperation = new RecordGridOperation();
                // These labels are the values passed to StartRecord by the add and remove
                // appliance commands.
                this.gridControl.GridFunctionConstants = new GridFunctionConstants
                {
                    CellEdit = "空調機器選定: セル編集",
                    CellClear = "空調機器選定: セルクリア",
                    CellCut = "空調機器選定: セル切り取り",
                    CellPaste = "空調機器選定: セル貼り付け",
                    CellDragFill = "空調機器選定: オートフィル",
                    AddAppliance = "空調機器選定: 機器追加",
                    RemoveAppliance = "空調機器選定: 機器削除",
                };
                // 削減量再計算ボタンにコマンドを設定する
                this.SetButtonCommand(grid);
                // コンボボックス
                this.SetComboBox();
            }

            if (this.vm != null)
            {
                // グリッドの列表示
                this.UpdateGridColumns(grid);
                // データはあるのに、表示されないことがたまにあるので、念のため。
                this.UpdateGrid(grid);
            }

            // Command bindings are added here, after the grid and view model are wired, so the
            // CanExecute handlers can reach vm.
            if (this.gridControl != null)
            {
                // コマンドの設定
                this.gridControl.LoadSetting(true);
                this.gridControl.AddCommandBindings();

                // 本ビューの独自コマンドの設定
                this.AddCommandBindings();
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.gridControl != null)
            {
                this.gridControl.UnloadSetting();
            }
        }

        #region グリッドオペレーションのイベントハンドラ

        /// <summary>
        /// EditElementShowing and CellEditEnding go to this view's own handlers, which manage the
        /// combo drop-down subscription before forwarding to gridControl; the other events go
        /// straight to gridControl.
        /// </summary>
        private void AddEventHandler(GcSpreadGrid grid)
        {
            grid.EditElementShowing += this.grid_EditElementShowing;
            grid.CellEditEnding += this.grid_CellEditEnding;
            grid.CellEditEnded += this.gridControl.grid_CellEditEnded;
            grid.ClipboardPasting += this.gridControl.grid_Pasting;
            grid.ClipboardPasted += this.gridControl.grid_Pasted;
            grid.DragEnding += this.gridControl.grid_DragEnding;
            grid.DragEnded += this.gridControl.grid_DragEnded;
            grid.CellEnter += this.gridControl.grid_CellEnter;
            grid.SelectionChanged += this.gridControl.grid_SelectionChanged;
        }

        #endregion グリッドオペレーションのイベントハンドラ

        #region コマンド（コマンドの設定処理）

        private void AddCommandBindings()
        {
            // グリッド本体は、gridControl.AddCommandBindings()でコマンドを設定するので、ここへは書かない。
            // コマンドハンドラを設定
            // ユーザー空調追加
            this.CommandBindings.Add(new CommandBinding(MasterDataCommands.AddUserAcAppliance, this.addUserAcAppliance_Executed, this.addUserAcAppliance_CanExecute));
        }

        #endregion コマンド（コマンドの設定処理）

        #region PropertyChanged Event

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GcSpreadGrid grid = this.itemGrid;
            // Setting DataContext to null and back to the same object forces every binding to
            // re-evaluate, which a plain reassignment of the same value would not do;
            // UpdateGridRow redraws only grid.ActiveRowIndex, and UpdateGridColumn reapplies
            // column visibility.
            if (e.PropertyName == "this")
            {
                // ファイルロード後のViewModelの更新通知
                object context = this.DataContext;
                this.DataContext = null;
                this.DataContext = context;
                this.UpdateGrid(grid);
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                // グリッド行の再表示
                this.UpdateGridRow(grid.ActiveRowIndex, grid.ColumnCount);
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridColumn)
            {
                // グリッドの列表示
                this.UpdateGridColumns(grid);
            }
        }

        #endregion PropertyChanged Event

        #region GcSpreadGridのEvent刈取り

        /// <summary>
        /// Subscribes DropDownOpened on the combo editor when one is shown; grid_CellEditEnding
        /// removes it, so an editor does not pile up handlers across edits.
        /// </summary>
        private void grid_EditElementShowing(object sender, EditElementShowingEventArgs e)
        {
            GcSpreadGrid grid = sender as GcSpreadGrid;
            // Assumes the sender is a GcSpreadGrid; the as-cast yields null otherwise and the
            // ActiveCell access throws.
            if (grid.ActiveCell.InheritedCellType is ComboBoxCellType)
            {
                var editor = grid.EditElement as ComboBoxEditElement;
                if (editor != null)
                {
                    editor.DropDownOpened += this.grid_ComboBoxDropDownOpened;
                }
            }

            this.gridControl.grid_EditElementShowing(sender, e);
        }

        private void grid_CellEditEnding(object sender, SpreadCellEditEndingEventArgs e)
        {
            GcSpreadGrid grid = sender as GcSpreadGrid;
            if (grid.ActiveCell.InheritedCellType is ComboBoxCellType)
            {
                var editor = grid.EditElement as ComboBoxEditElement;
                if (editor != null)
                {
                    editor.DropDownOpened -= this.grid_ComboBoxDropDownOpened;
                }
            }

            this.gridControl.grid_CellEditEnding(sender, e);
        }

        // コンボの選択肢更新処理
        private void grid_ComboBoxDropDownOpened(object sender, EventArgs e)
        {
            // Row and column come from the view model's active position, not from the editor, so
            // the list matches the cell the view model considers active.
            int rowIndex = this.vm.AcApplianceGrid.ActiveRow;
            int colIndex = this.vm.AcApplianceGrid.ActiveColumn;

            IList<string> comboBoxItems;
            // For example, opening the drop-down in column 38 loads the AcSdpCapilaryMinDiameter
            // list for the active row; any other column returns early and keeps its existing
            // items.
            switch (colIndex)
            {
                case 37:
                    comboBoxItems = this.vm.AcApplianceGrid.GetSpecItemList(ApplianceSpecItemKeys.AcSusCapilaryMinDiameter, rowIndex);
                    break;

                case 38:
                    comboBoxItems = this.vm.AcApplianceGrid.GetSpecItemList(ApplianceSpecItemKeys.AcSdpCapilaryMinDiameter, rowIndex);
                    break;

                case 39:
                    comboBoxItems = this.vm.AcApplianceGrid.GetSpecItemList(ApplianceSpecItemKeys.AcSdpHumidifierCapacity, rowIndex);
                    break;

                default: // 自動選定対象リストのコンボボックスは、セルごとに設定しているため、ここでは更新しない
                    return;
            }

            var editElement = sender as ComboBoxEditElement;
            // The current text is captured before ItemsSource is replaced and then set as
            // SelectedValue, so the cell keeps its shown value if that value is in the new list.
            var selectedItem = editElement.Text;

            editElement.ItemsSource = comboBoxItems;
            editElement.SelectedValue = selectedItem;
        }

        #endregion GcSpreadGridのEvent刈取り

        #region 点検の参照に切替

        /// <summary>
        /// 図面表示ビューモデルの[IDrawingViewModel.ObjectSelected]（図面オブジェクト選択イベント）ハンドラ。
        /// 図面表示ビューでオブジェクトが選択されたとき、該当する行を表示します。
        /// </summary>
        internal void AcSelectionDrawingViewModel_ObjectSelected(object sender, DrawingObjectSelectedEventArgs e)
        {
            // Keyboard focus is saved here and restored at the end, so moving the grid to the
            // selected row does not leave focus in the grid.
            IInputElement backupFocus = Keyboard.FocusedElement;

            GcSpreadGrid grid = this.itemGrid;
            // A negative index means no row matches the selected drawing object, and the grid is
            // left unchanged.
            int rowIndex = this.vm.GetRowIndex(e.SelectedObject, e.SelectedObjectZone);
            if (rowIndex >= 0)
            {
                // The current column is kept, so only the row changes when jumping to the object.
                int colIndex = grid.ActiveColumnIndex;
                GridTools.GridShowRow(grid, rowIndex);
                grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition(rowIndex, colIndex);
            }

            Keyboard.Focus(backupFocus);
        }

        #endregion 点検の参照に切替

        #endregion イベントハンドラ

        #region 各処理コマンド

        #region 空調機器を追加処理

        /// <summary>
        /// 室内機空調追加コマンド [制限]
        /// </summary>
        public void addAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.AcApplianceGrid.CanAddZoneAppliance();
        }

        /// <summary>
        /// 室内機空調追加コマンド [実行]
        /// </summary>
        public void addAppliance_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Recording starts before the mutation, and StopRecord receives AddZoneAppliance's
            // return value, so the add is recorded under the AddAppliance label.
            this.gridControl.RecordGridOperation.StartRecord(this.gridControl.GridFunctionConstants.AddAppliance);

            this.gridControl.RecordGridOperation.StopRecord(this.vm.AcApplianceGrid.AddZoneAppliance());

            // The active position is read after the add and before Redraw, then used to scroll to
            // and reactivate that cell.
            int rowIndex = this.vm.AcApplianceGrid.ActiveRow;
            int colIndex = this.vm.AcApplianceGrid.ActiveColumn;
            this.vm.AcApplianceGrid.Redraw();
            this.SetActiveCell(rowIndex, colIndex);
        }

        #endregion 空調機器を追加処理

        #region 空調機器を削除処理

        /// <summary>
        /// 室内機空調削除コマンド [制限]
        /// </summary>
        public void removeAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.AcApplianceGrid.CanRemoveZoneAppliance();
        }

        /// <summary>
        /// 室内機空調削除コマンド [実行]
        /// </summary>
        public void removeAppliance_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.gridControl.RecordGridOperation.StartRecord(this.gridControl.GridFunctionConstants.RemoveAppliance);

            // Unlike the add command, removal redraws without repositioning the active cell.
            this.gridControl.RecordGridOperation.StopRecord(this.vm.AcApplianceGrid.RemoveZoneAppliance());

            this.vm.AcApplianceGrid.Redraw();
        }

        #endregion 空調機器を削除処理

        #region ユーザー空調追加処理

        /// <summary>
        /// With an empty grid, e.CanExecute keeps its default of false, so the command stays
        /// disabled.
        /// </summary>
        private void addUserAcAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // グリッドに1行もない場合は、使用しない
            if (this.itemGrid.RowCount > 0)
            {
                e.CanExecute = this.vm.AddUserAcApplianceCanExecuted();
            }
        }

        private void addUserAcAppliance_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.AddUserAcApplianceViewExecute();
        }

        #endregion ユーザー空調追加処理

        #endregion 各処理コマンド

        #region メニュー項目の動的処理

        /// <summary>
        /// The chosen button is handed back to the view model through e.Result.
        /// </summary>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        #endregion メニュー項目の動的処理

        #region Grid Method

        /// <summary>
        /// グリッドに列表示属性の設定を反映します。
        /// </summary>
        /// <param name="grid">グリッド</param>
        private void UpdateGridColumns(GcSpreadGrid grid)
        {
            int colCount = grid.ColumnCount;
            AcSelectionApplianceGridViewModel.AcSelectionApplianceGrid acSelectionApplianceGrid = this.vm.AcApplianceGrid;
            for (int col = 0; col < colCount; col++)
            {
                // Each grid column's visibility is taken from the view model by column index.
                grid.Columns[col].IsVisible = acSelectionApplianceGrid.GetColumnsIsVisible(col);
            }

            // グリッド行数の更新は、ファイルロードのとき以外で起きえないので、グリッド行の再表示はここではしない。
            if (grid.RowCount > 0)
            {
                // カーソルを戻す：変更処理を行えるセルに自動的に戻す
                acSelectionApplianceGrid.MoveCursor();

                // アクティブセルも対象セルに戻す
                grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition();
            }
        }

        /// <summary>
        /// グリッドを再描画します。
        /// </summary>
        private void UpdateGrid(GcSpreadGrid grid)
        {
            // The active cell and selection are saved first because resetting RowCount discards
            // them; they are restored only when at least one row exists.
            AcSelectionApplianceGridViewModel.AcSelectionApplianceGrid acSelectionApplianceGrid = this.vm.AcApplianceGrid;

            CellPosition cellpos = grid.ActiveCellPosition;
            ReadOnlyCollection<CellRange> selectedRanges = grid.SelectedRanges;

            // 行数初期化
            grid.RowCount = 0;
            // Setting RowCount to 0 and then to the model's count recreates every row; for
            // example, a grid of 5 rows and a model with 5 rows still gets all 5 rows rebuilt.
            grid.RowCount = acSelectionApplianceGrid.RowCount;

            // グリッドを更新（保存の後の更新時に必要になる）
            // こうしないと保存後に更新されない。
            int rowCount = grid.RowCount;
            int colCount = grid.ColumnCount;
            for (int row = 0; row < rowCount; ++row)
            {
                // Every row is redrawn cell by cell, so a full redraw costs rows times columns
                // cell updates.
                this.UpdateGridRow(row, colCount);
            }

            if (grid.RowCount > 0)
            {
                this.gridControl.SetCellPosition(cellpos, selectedRanges);
            }
        }

        /// <summary>
        /// For each cell, the value is written first, then the cell type text is overwritten
        /// according to the view model's changed flag, and the lock state and background are set
        /// last.
        /// </summary>
        private void UpdateGridRow(int row, int columnCount)
        {
            for (int col = 0; col < columnCount; ++col)
            {
                // ここでコンボの選択肢が入る
                this.gridControl.UpdateCellValue(row, col, null);

                bool isChanged = this.vm.AcApplianceGrid.GetCellTypeIsChanged(row, col);
                this.gridControl.OverWriteCellTypeText(row, col, isChanged);
                // A combo is set only when the cell type is not marked changed, so a changed cell
                // keeps the text written by OverWriteCellTypeText.
                if (!isChanged)
                {
                    // SetComboBox(row, col) acts only on column 13, so the call does nothing for
                    // any other column.
                    this.SetComboBox(row, col);
                }

                // セルのロック状態と背景色を設定する
                this.gridControl.SetCellLockedAndBackground(row, col);
            }
        }

        #endregion Grid Method

        #region Cell method

        /// <summary>
        /// コンボボックスを設定します。
        /// </summary>
        private void SetComboBox()
        {
            // 選択肢はドロップダウン表示時に切り替えるため、ここでは空のリストを設定する
            var list = new List<string>();

            // 毛細管長さのコンボを設定
            this.gridControl.SetColumnCellTypeComboBox<string>(
                37,
                list: list,
                extract: true,
                isItemAll: false);

            // 毛細管内径のコンボを設定
            this.gridControl.SetColumnCellTypeComboBox<string>(
                38,
                list: list,
                extract: true,
                isItemAll: false);

            // 加湿器処理能力のコンボを設定
            this.gridControl.SetColumnCellTypeComboBox<string>(
                39,
                list: list,
                extract: true,
                isItemAll: false);
        }

        /// <summary>
        /// コンボボックスを設定します。
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        private void SetComboBox(int row, int col)
        {
            if (col == 13)
            {
                // Column 13 gets a per-row list when the row is drawn, which is why
                // grid_ComboBoxDropDownOpened skips it.
                var list = this.vm.AcApplianceGrid.GetAutoSelectionTargetList(row);
                this.gridControl.SetCellTypeComboBox<string>(
                    row,
                    col,
                    list: list,
                    extract: false,
                    isItemAll: false);
            }
        }

        #region ButtonCommand method

        /// <summary>
        /// 削減量再集計ボタンにコマンドを設定します。
        /// </summary>
        /// <param name="grid">GeGridView</param>
        private void SetButtonCommand(GcSpreadGrid grid)
        {
            // 削減量再集計ボタン
            int col = 12;
            // The as-cast gives null when column 12 is not a ButtonCellType, and the next line
            // would then throw.
            ButtonCellType buttonCellType = grid.Columns[col].CellType as ButtonCellType;
            buttonCellType.Command = this.vm.AcAppChangeViewCommand;
            // Called after Command is assigned, so the cell type is updated with the new command.
            buttonCellType.UpdateProperties();
        }

        #endregion ButtonCommand method

        #endregion Cell method

        #region Dash Board Send Message 点検の参照に切替

        /// <summary>
        /// 表示範囲をセルの行で移動する
        /// </summary>
        /// <param name="rowIndex">行</param>
        /// <param name="colIndex">列</param>
        public void SetActiveCell(int rowIndex, int colIndex)
        {
            // Scrolls to the row first, then sets the active cell from gridControl's computed
            // position for that row and column.
            var grid = this.itemGrid;

            // 表示範囲をセルの行に移動
            GridTools.GridShowRow(grid, rowIndex);

            // 表示範囲をセルの行と列に移動
            grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition(rowIndex, colIndex);
        }

        #endregion Dash Board Send Message 点検の参照に切替
    }
}
