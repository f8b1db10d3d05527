/*
 * Connects a spread grid control to a grid view model. Typing, pasting, auto fill, cut, clear and
 * row insert or delete in the grid are written into the view model, and the affected cells are
 * then redisplayed from it. GridControlBase serves a grid with no view model (Enter movement,
 * single selection, copy, select all), and EditGridControl<T> replaces those settings with its own
 * editing path. Each write is first checked against the cell lock and the view model's Can
 * methods, is wrapped in one undo record through RecordGridOperation when recording is on, and
 * ends with UpdateGrid rereading the view model. UnloadSetting stores the active cell in the view
 * model so that a later LoadSetting with isKeepPosition can restore it, clamped to the grid's
 * current size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using GrapeCity.Windows.SpreadGrid;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 表（GcSpreadGrid）の編集操作の共通部分
    /// </summary>
    public class GridControlBase
    {
        /// <summary>
        /// Enter キーで移動する向き
        /// </summary>
        public enum EnterDirections
        {
            Down,
            Right,
        }

        /// <summary>ViewModel の無い表（表示とコピーだけ）</summary>
        private readonly GcSpreadGrid baseGrid;
        /// <summary>
        /// When true, SelectAll is not bound in AddCommandBindings, and baseGrid_SelectionChanged
        /// cuts any multiple selection down to its last range.
        /// </summary>
        private readonly bool isSingleSelectionMode;
        /// <summary>
        /// Read by baseGrid_PreviewKeyDown and set only in LoadSetting, so Enter moves down until
        /// LoadSetting chooses another direction.
        /// </summary>
        private EnterDirections baseEnterDirection = EnterDirections.Down;

        /// <summary>
        /// EditGridControl&lt;T&gt; calls this constructor implicitly because it passes nothing to
        /// base. baseGrid therefore stays null there, and every base member that touches baseGrid
        /// returns early.
        /// </summary>
        protected GridControlBase()
        {
        }

        /// <param name="grid">表</param>
        /// <param name="isSingleSelectionMode">選択をひとつのセル・範囲に限るか</param>
        public GridControlBase(GcSpreadGrid grid, bool isSingleSelectionMode = false)
        {
            this.baseGrid = grid;
            this.isSingleSelectionMode = isSingleSelectionMode;
        }

        /// <summary>表の編集コマンドをつなぎます（ViewModel の無い表ではコピーとすべて選択）。</summary>
        public virtual void AddCommandBindings()
        {
            // Returns when there is no grid or a Copy binding already exists, so calling this more
            // than once does not add the same bindings twice.
            if (baseGrid == null || baseGrid.CommandBindings.Cast<CommandBinding>().Any(binding => binding.Command == EditCommands.Copy))
            {
                return;
            }
            // Copy is offered only while at least one range is selected. Setting Handled stops the
            // CanExecute query from routing further up the element tree.
            baseGrid.CommandBindings.Add(new CommandBinding(EditCommands.Copy, baseCopy_Executed, (sender, e) =>
            {
                e.CanExecute = baseGrid.SelectedRanges.Any();
                e.Handled = true;
            }));
            // In single-selection mode no SelectAll binding is added, so a whole-grid selection
            // cannot be made through this command.
            if (!isSingleSelectionMode)
            {
                baseGrid.CommandBindings.Add(new CommandBinding(EditCommands.SelectAll, selectAll_Executed, selectAll_CanExecute));
            }
        }

        /// <summary>表を表示するときの設定（Enter の向き・アクティブセル）。</summary>
        /// <param name="force">true なら ViewModel が覚えているアクティブセルに戻す（false なら先頭のセル）</param>
        public void LoadSetting(bool force = false)
        {
            // Calls the virtual overload, so on EditGridControl<T> this reaches the override; the
            // direction is always Down and force becomes isKeepPosition.
            LoadSetting(EnterDirections.Down, force);
        }

        /// <summary>表を表示するときの設定（Enter の向き・アクティブセル）。</summary>
        public virtual void LoadSetting(EnterDirections enterDirection, bool isKeepPosition = false)
        {
            if (baseGrid == null)
            {
                return;
            }
            // Each handler is removed before it is added, so repeated LoadSetting calls leave
            // exactly one subscription; two subscriptions would move the cell twice per Enter.
            baseEnterDirection = enterDirection;
            baseGrid.PreviewKeyDown -= baseGrid_PreviewKeyDown;
            baseGrid.PreviewKeyDown += baseGrid_PreviewKeyDown;
            baseGrid.SelectionChanged -= baseGrid_SelectionChanged;
            baseGrid.SelectionChanged += baseGrid_SelectionChanged;
            // Without isKeepPosition the cursor goes to the first cell, but only when the grid has
            // at least one row and one column, because (0,0) does not exist in an empty grid.
            if (!isKeepPosition && baseGrid.RowCount > 0 && baseGrid.ColumnCount > 0)
            {
                baseGrid.ActiveCellPosition = new CellPosition(0, 0);
            }
        }

        /// <summary>表を閉じるときの後始末。</summary>
        public virtual void UnloadSetting()
        {
            if (baseGrid == null)
            {
                return;
            }
            // Removing both handlers means a grid that has been closed no longer reacts to Enter
            // or trims its selection.
            baseGrid.PreviewKeyDown -= baseGrid_PreviewKeyDown;
            baseGrid.SelectionChanged -= baseGrid_SelectionChanged;
        }

        private void baseGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a plain Enter with an active cell is handled here; Enter with Shift, Ctrl or
            // Alt falls through to the grid's own handling.
            if (e.Key != Key.Enter || baseGrid.ActiveCellPosition.IsEmpty || Keyboard.Modifiers != ModifierKeys.None)
            {
                return;
            }
            int row = baseGrid.ActiveRowIndex;
            int col = baseGrid.ActiveColumnIndex;
            // Example: active cell (2,3) in a 4-column grid with Right: 3+1 is not below 4, so the
            // cell stays at (2,3). The Down branch is not tried because the direction is Right.
            if (baseEnterDirection == EnterDirections.Right && col + 1 < baseGrid.ColumnCount)
            {
                col++;
            }
            else if (baseEnterDirection == EnterDirections.Down && row + 1 < baseGrid.RowCount)
            {
                row++;
            }
            // The position is reassigned even when unchanged, and Handled stops the grid's default
            // Enter processing, so Enter never moves past the last row or column.
            baseGrid.ActiveCellPosition = new CellPosition(row, col);
            e.Handled = true;
        }

        /// <summary>ひとつの選択に限る表では、最後に選んだ範囲だけを残します。</summary>
        private void baseGrid_SelectionChanged(object sender, EventArgs e)
        {
            // Keeps only the last range in SelectedRanges, replacing the whole selection with it.
            if (isSingleSelectionMode && baseGrid.SelectedRanges.Count() > 1)
            {
                baseGrid.Select(baseGrid.SelectedRanges.Last(), SelectionType.New);
            }
        }

        private void baseCopy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var text = new StringBuilder();
            // Each selected range is written row by row, with cells joined by tabs; ranges follow
            // one another without being merged.
            foreach (var range in GridTools.ToCellRanges(baseGrid))
            {
                for (int row = range.Row; row < range.Row + range.RowCount; row++)
                {
                    var cells = new List<string>();
                    for (int col = range.Column; col < range.Column + range.ColumnCount; col++)
                    {
                        cells.Add(baseGrid.Cells[row, col].Text);
                    }
                    // Every row ends with CRLF, including the last: a 2x2 range a,b / c,d gives
                    // "a\tb\r\nc\td\r\n".
                    text.Append(string.Join("\t", cells)).Append("\r\n");
                }
            }
            Clipboard.SetText(text.ToString());
            e.Handled = true;
        }

        /// <summary>表のすべてのセルを選択します。</summary>
        public static void selectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // For a command binding, sender is the element that holds the binding, here the grid,
            // so the direct cast matches how these handlers are bound.
            var grid = (GcSpreadGrid)sender;
            // The CellRange arguments are start row, start column, row count and column count, so
            // this covers every cell.
            grid.Select(new CellRange(0, 0, grid.RowCount, grid.ColumnCount), SelectionType.New);
            e.Handled = true;
        }

        public static void selectAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var grid = sender as GcSpreadGrid;
            // Uses as and a null check, so a sender that is not a grid, or an empty grid, simply
            // disables the command.
            e.CanExecute = grid != null && grid.RowCount > 0 && grid.ColumnCount > 0;
            e.Handled = true;
        }
    }

    /// <summary>
    /// 表の操作を元に戻す単位として記録する名前
    /// </summary>
    public class GridFunctionConstants
    {
        /// <summary>
        /// Each name is passed to StartRecord as the label of one undo unit; the properties are
        /// settable so a screen can give its operations other labels.
        /// </summary>
        public string CellEdit { get; set; } = "セル編集";
        public string CellClear { get; set; } = "セルクリア";
        public string CellCut { get; set; } = "セル切り取り";
        public string CellPaste { get; set; } = "セル貼り付け";
        public string CellDragFill { get; set; } = "オートフィル";
        public string InsertAbove { get; set; } = "行挿入（上に挿入）";
        public string InsertBelow { get; set; } = "行挿入（下に挿入）";
        public string InsertRow { get; set; } = "行挿入";
        public string DeleteRow { get; set; } = "行削除";
        public string ClearRow { get; set; } = "行クリア";
        public string PasteRow { get; set; } = "行貼り付け";
        public string AddAppliance { get; set; } = "機器追加";
        public string RemoveAppliance { get; set; } = "機器削除";
        public string PasteSelectionAppliance { get; set; } = "選定機器貼り付け";
    }

    /// <summary>
    /// 表の操作を、案件の元に戻す・やり直しの記録にまとめます。
    /// </summary>
    public class RecordGridOperation
    {
        /// <summary>
        /// Non-null only between StartRecord and StopRecord; StopRecord without a preceding record
        /// does nothing.
        /// </summary>
        private Belnedex.DoRecord.DoRecorder recorder;

        /// <summary>記録を始めます（案件が無ければ何もしない）。</summary>
        public void StartRecord(string name)
        {
            // With no current project the recorder is null, so the edit still goes ahead but
            // nothing is recorded and the matching StopRecord is a no-op.
            recorder = Project.IsCurrent ? Project.Current.DoRecordServer.BeginRecord(name) : null;
        }

        /// <summary>
        /// 記録を終えます。
        /// </summary>
        /// <param name="isSucceeded">操作が成り立ったとき true（false なら記録した変更を戻して捨てる）</param>
        public void StopRecord(bool isSucceeded)
        {
            if (recorder == null)
            {
                return;
            }
            // On success the record is closed as one undo unit; otherwise CancelRecord is called
            // with true.
            if (isSucceeded)
            {
                Project.Current.DoRecordServer.EndRecord(recorder);
            }
            else
            {
                Project.Current.DoRecordServer.CancelRecord(recorder, true);
            }
            // Cleared in both cases, so a second StopRecord call returns at the null check.
            recorder = null;
        }
    }

    /// <summary>
    /// 表（GcSpreadGrid）と表の ViewModel（AbstractGrid）をつなぎ、セルの表示・編集・コピー・貼り付け・行の挿入と削除を行います。
    /// </summary>
    public class EditGridControl<T> : GridControlBase where T : class
    {
        private readonly GcSpreadGrid grid;
        private readonly AbstractGrid<T> viewModelGrid;
        /// <summary>
        /// Used instead of the base field because the base grid is null in this class; read by
        /// grid_PreviewKeyDown.
        /// </summary>
        private EnterDirections enterDirection = EnterDirections.Down;

        /// <param name="grid">表</param>
        /// <param name="viewModelGrid">表の ViewModel</param>
        /// <param name="isRecordOperation">編集を案件の元に戻す記録に残すか</param>
        public EditGridControl(GcSpreadGrid grid, AbstractGrid<T> viewModelGrid, bool isRecordOperation = false)
        {
            // No base(grid) call is made, so the base class's own grid handling is left inactive
            // and this class works only through grid and viewModelGrid.
            this.grid = grid;
            this.viewModelGrid = viewModelGrid;
            // Recording is on only when requested here; because the property is settable, a caller
            // can also add or remove it later.
            if (isRecordOperation)
            {
                RecordGridOperation = new RecordGridOperation();
            }
        }

        /// <summary>元に戻す記録（null なら記録しない）</summary>
        public RecordGridOperation RecordGridOperation { get; set; }

        /// <summary>記録の名前</summary>
        public GridFunctionConstants GridFunctionConstants { get; set; } = new GridFunctionConstants();

        /// <summary>表示を更新済みのセル</summary>
        public GridCellUpdateState GridCellUpdateState { get; } = new GridCellUpdateState();

        #region 設定

        /// <summary>表のイベントに編集処理をつなぎます。</summary>
        public void AddEventHandler()
        {
            // Handlers are added without being removed first, so each call adds another
            // subscription and every event would then be handled twice; call this once per grid.
            grid.EditElementShowing += grid_EditElementShowing;
            grid.CellEditEnding += grid_CellEditEnding;
            grid.CellEditEnded += grid_CellEditEnded;
            grid.ClipboardPasting += grid_Pasting;
            grid.ClipboardPasted += grid_Pasted;
            grid.DragEnding += grid_DragEnding;
            grid.DragEnded += grid_DragEnded;
            grid.CellEnter += grid_CellEnter;
            grid.SelectionChanged += grid_SelectionChanged;
        }

        /// <summary>表の編集コマンド（コピー・切り取り・貼り付け・クリア・行の挿入と削除・すべて選択）をつなぎます。</summary>
        public override void AddCommandBindings()
        {
            // The same guard as the base: an existing Copy binding means the bindings were already
            // added.
            if (grid.CommandBindings.Cast<CommandBinding>().Any(binding => binding.Command == EditCommands.Copy))
            {
                return;
            }
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Copy, copy_Executed, copy_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.CopyGrid, copyGrid_Executed, copyGrid_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Cut, cut_Executed, cut_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Paste, paste_Executed, paste_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Clear, clear_Executed, clear_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Insert, insert_Executed, insert_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Delete, delete_Executed, delete_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.SelectAll, selectAll_Executed, selectAll_CanExecute));
        }

        /// <summary>表を表示するときの設定（Enter の向き・アクティブセル）。</summary>
        /// <param name="isKeepPosition">ViewModel が覚えているアクティブセルを使うか（false なら先頭のセル）</param>
        public override void LoadSetting(EnterDirections enterDirection, bool isKeepPosition = false)
        {
            // Unlike the base, this does not hook SelectionChanged for trimming;
            // grid_SelectionChanged is hooked in AddEventHandler instead.
            this.enterDirection = enterDirection;
            grid.PreviewKeyDown -= grid_PreviewKeyDown;
            grid.PreviewKeyDown += grid_PreviewKeyDown;
            if (grid.RowCount > 0 && grid.ColumnCount > 0)
            {
                // With isKeepPosition the saved cell is clamped to the grid: a saved (10,5) in a
                // 4x3 grid becomes (3,2).
                grid.ActiveCellPosition = isKeepPosition ? GetNewActiveCellPosition() : new CellPosition(0, 0);
            }
        }

        /// <summary>表を閉じるときにアクティブセルを ViewModel に残します。</summary>
        public override void UnloadSetting()
        {
            grid.PreviewKeyDown -= grid_PreviewKeyDown;
            // Saved only when a cell is active; otherwise the view model keeps its previous
            // position.
            if (!grid.ActiveCellPosition.IsEmpty)
            {
                viewModelGrid.ActiveRow = grid.ActiveRowIndex;
                viewModelGrid.ActiveColumn = grid.ActiveColumnIndex;
            }
        }

        private void grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || grid.ActiveCellPosition.IsEmpty || Keyboard.Modifiers != ModifierKeys.None)
            {
                return;
            }
            int row = grid.ActiveRowIndex;
            int col = grid.ActiveColumnIndex;
            if (enterDirection == EnterDirections.Right && col + 1 < grid.ColumnCount)
            {
                col++;
            }
            else if (enterDirection == EnterDirections.Down && row + 1 < grid.RowCount)
            {
                row++;
            }
            grid.ActiveCellPosition = new CellPosition(row, col);
            // Scrolls the new cell into view without moving focus, since focus is already on the
            // grid while it receives the key.
            ShowActiveCell(false);
            e.Handled = true;
        }

        #endregion

        #region セルの表示

        /// <summary>
        /// ViewModel の値をセルに表示します。
        /// </summary>
        /// <param name="nullText">値が無いときに表示する文字（null なら空欄）</param>
        public void UpdateCellValue(int row, int col, string nullText = null)
        {
            // The value comes from the view model. A CellView that marks the value invisible turns
            // it into null, so the cell shows nullText, which is blank when nullText is null.
            object value = viewModelGrid.GetItemValue(row, col);
            if (viewModelGrid.CellView != null && !viewModelGrid.CellView.IsValueVisible(row, col))
            {
                value = null;
            }
            grid.Cells[row, col].Value = value ?? nullText;
            // Called after each write, so GridCellUpdateState receives every cell this method has
            // redisplayed since its last Clear.
            GridCellUpdateState.SetState(row, col);
        }

        /// <summary>ViewModel のロック状態をセルに反映し、背景色を合わせます。</summary>
        public void SetCellLockedAndBackground(int row, int col)
        {
            // With no CellView the lock state is null, and GridTools receives null instead of true
            // or false.
            bool? isLocked = viewModelGrid.CellView?.IsLocked(row, col);
            GridTools.SetCellLockedAndBackground(grid, row, col, isLocked);
        }

        /// <summary>
        /// セルの値と状態を ViewModel から表示し直します。
        /// </summary>
        /// <param name="cellRanges">表示し直す範囲（null ならすべて）</param>
        public void UpdateGrid(IEnumerable<CellRange> cellRanges)
        {
            // The state is cleared before the redisplay, and null ranges mean the whole grid, from
            // (0,0) over RowCount by ColumnCount.
            GridCellUpdateState.Clear();
            foreach (var cellRange in cellRanges ?? new[] { new CellRange(0, 0, grid.RowCount, grid.ColumnCount) })
            {
                foreach (var position in GetCells(cellRange))
                {
                    UpdateCellValue(position.Row, position.Column);
                    SetCellLockedAndBackground(position.Row, position.Column);
                }
            }
        }

        /// <summary>
        /// 値がオブジェクトの一覧のセルを、選択肢ではなく文字で表示するか切り替えます。
        /// </summary>
        public void OverWriteCellTypeText(int row, int col, bool isChanged)
        {
            // true puts a text cell type on the cell itself; false sets the cell's own CellType
            // back to null.
            grid.Cells[row, col].CellType = isChanged ? new TextCellType() : null;
        }

        /// <summary>列のセルを選択肢（コンボボックス）にします。</summary>
        /// <param name="isEditable">選択肢にない文字も入力できるか</param>
        /// <param name="isDropdownSearchable">入力できない選択肢でも、打った文字で選択肢を探せるか（false なら文字を打てない）</param>
        /// <param name="includeWordBreak">選択肢の文字の改行をそのまま表示するか（false なら空白に置き換える）</param>
        public void SetColumnCellTypeComboBox<TValue>(int column, IEnumerable<TValue> items, bool isEditable, bool isDropdownSearchable = false, bool includeWordBreak = false)
        {
            var comboBox = CreateComboBox(items, isEditable, includeWordBreak);
            // Read-only only when neither free input nor searching is allowed: isEditable false
            // with isDropdownSearchable true leaves typing possible, but only to search the list.
            comboBox.IsReadOnly = !isEditable && !isDropdownSearchable;
            grid.Columns[column].CellType = comboBox;
        }

        /// <summary>セルを選択肢（コンボボックス）にします。</summary>
        public void SetCellTypeComboBox<TValue>(int row, int column, IEnumerable<TValue> items, bool ignoreCase, bool setCursor)
        {
            grid.Cells[row, column].CellType = CreateComboBox(items, ignoreCase, false);
            // Moves the active cell to the new combo box only when setCursor is true.
            if (setCursor)
            {
                grid.ActiveCellPosition = new CellPosition(row, column);
            }
        }

        /// <summary>列のセルを選択肢（コンボボックス）にします。</summary>
        /// <param name="extract">入力した文字で選択肢を絞り込むか（入力できる選択肢にする）</param>
        /// <param name="isItemAll">選択肢をすべて表示するか（true なら入力できない選択肢にする）</param>
        public void SetColumnCellTypeComboBox<TValue>(int column, IList<TValue> list, bool extract, bool isItemAll)
        {
            // Free input only when extract is true and isItemAll is false: extract true with
            // isItemAll true still gives a combo box without input.
            grid.Columns[column].CellType = CreateComboBox(list, extract && !isItemAll, false);
        }

        /// <summary>セルを選択肢（コンボボックス）にします。</summary>
        /// <param name="extract">入力した文字で選択肢を絞り込むか（入力できる選択肢にする）</param>
        /// <param name="isItemAll">選択肢をすべて表示するか（true なら入力できない選択肢にする）</param>
        public void SetCellTypeComboBox<TValue>(int row, int column, IList<TValue> list, bool extract, bool isItemAll)
        {
            grid.Cells[row, column].CellType = CreateComboBox(list, extract && !isItemAll, false);
        }

        private static ComboBoxCellType CreateComboBox<TValue>(IEnumerable<TValue> items, bool isEditable, bool includeWordBreak)
        {
            IEnumerable source = items;
            // The typeof check runs per generic instantiation, so only string lists are rewritten;
            // other item types are used as given.
            if (!includeWordBreak && typeof(TValue) == typeof(string))
            {
                // CRLF is replaced before LF, so "a\r\nb" becomes "a b" with one space; null
                // entries stay null through ?. and ToList reads the items once.
                source = items.Cast<string>().Select(text => text?.Replace("\r\n", " ").Replace("\n", " ")).ToList();
            }
            return new ComboBoxCellType { ItemsSource = source, IsEditable = isEditable };
        }

        /// <summary>
        /// 列のセルを、複数の列を並べた選択肢（マスタの一覧）にします。
        /// </summary>
        /// <param name="columnInfos">選択肢に並べる列</param>
        /// <param name="items">選択肢</param>
        /// <param name="valueMember">セルの値にする項目のプロパティ名</param>
        public void SetMultipleColumnComboBoxCellType(int column, IEnumerable<ColumnInfo> columnInfos, IEnumerable items, string valueMember)
        {
            // The combo box lists items, and ContentPath is set to valueMember.
            grid.Columns[column].CellType = new ComboBoxCellType
            {
                ItemsSource = items,
                ContentPath = valueMember,
            };
        }

        #endregion

        #region アクティブセル・選択

        /// <summary>ViewModel が覚えているアクティブセルを表の大きさに収めて返します。</summary>
        public CellPosition GetNewActiveCellPosition()
        {
            // Uses the row and column last stored in the view model by CellEnter, SelectionChanged
            // or UnloadSetting.
            return GetNewActiveCellPosition(viewModelGrid.ActiveRow, viewModelGrid.ActiveColumn);
        }

        /// <summary>指定のセルを表の大きさに収めて返します（表が空なら Empty）。</summary>
        public CellPosition GetNewActiveCellPosition(int row, int col)
        {
            // An empty grid has no valid cell, so Empty is returned; callers test IsEmpty before
            // using the result.
            if (grid.RowCount == 0 || grid.ColumnCount == 0)
            {
                return CellPosition.Empty;
            }
            // Each index is clamped to 0..count-1: row -2 and column 7 in a 5x3 grid give (0,2).
            return new CellPosition(Math.Max(0, Math.Min(row, grid.RowCount - 1)), Math.Max(0, Math.Min(col, grid.ColumnCount - 1)));
        }

        /// <summary>アクティブセルと選択範囲を戻します（表の外になる範囲は使わない）。</summary>
        public void SetCellPosition(CellPosition activeCellPosition, IEnumerable<CellRange> selectedRanges)
        {
            // When the grid is empty, neither the active cell nor the selection is changed.
            CellPosition position = GetNewActiveCellPosition(activeCellPosition.Row, activeCellPosition.Column);
            if (position.IsEmpty)
            {
                return;
            }
            grid.ActiveCellPosition = position;
            bool isFirst = true;
            // A null selection list restores only the active cell.
            foreach (var range in selectedRanges ?? Enumerable.Empty<CellRange>())
            {
                // A range that reaches past the grid is dropped whole: (3,0,2,2) in a 4-row grid
                // ends at row 5 and is skipped. The first accepted range replaces the selection
                // and later ones are added to it.
                if (range.Row + range.RowCount <= grid.RowCount && range.Column + range.ColumnCount <= grid.ColumnCount)
                {
                    grid.Select(range, isFirst ? SelectionType.New : SelectionType.Add);
                    isFirst = false;
                }
            }
        }

        /// <summary>
        /// ViewModel が覚えているアクティブセルに戻します。そのセルが編集できなければ、編集できる最初のセルにします。
        /// </summary>
        public void SetCellPosition()
        {
            CellPosition position = GetNewActiveCellPosition();
            if (position.IsEmpty)
            {
                return;
            }
            // When the saved cell is locked, cells are searched row by row from (0,0). GetCells is
            // lazy, so Take(1) stops at the first unlocked cell.
            if (grid.Cells[position.Row, position.Column].InheritedLocked)
            {
                var editable = GetCells(new CellRange(0, 0, grid.RowCount, grid.ColumnCount))
                    .Where(cell => !grid.Cells[cell.Row, cell.Column].InheritedLocked)
                    .Take(1).ToList();
                // When every cell is locked, the active cell is left as it was.
                if (editable.Count == 0)
                {
                    return;
                }
                position = editable[0];
            }
            grid.ActiveCellPosition = position;
            ShowActiveCell(false);
        }

        /// <summary>アクティブセルを先頭のセルにします。</summary>
        public void MoveCellPositionToFirst()
        {
            if (grid.RowCount > 0 && grid.ColumnCount > 0)
            {
                grid.ActiveCellPosition = new CellPosition(0, 0);
                ShowActiveCell(false);
            }
        }

        /// <summary>アクティブセルが見えるように表をスクロールします。</summary>
        /// <param name="isFocus">表にフォーカスを移すか</param>
        public void ShowActiveCell(bool isFocus = true)
        {
            // Nothing to scroll to when no cell is active.
            if (grid.ActiveCellPosition.IsEmpty)
            {
                return;
            }
            // Nearest scrolls only as far as needed to bring the cell into view.
            grid.ShowCell(grid.ActiveRowIndex, grid.ActiveColumnIndex, VerticalPosition.Nearest, HorizontalPosition.Nearest);
            if (isFocus)
            {
                grid.Focus();
            }
        }

        #endregion

        #region 表のイベント

        public void grid_EditElementShowing(object sender, EditElementShowingEventArgs e)
        {
            // 編集開始時は ViewModel の値から編集する
            GridCellUpdateState.Clear();
        }

        /// <summary>
        /// 編集した値を ViewModel に書き込みます。書き込めない値なら編集を取り消します。
        /// </summary>
        public void grid_CellEditEnding(object sender, SpreadCellEditEndingEventArgs e)
        {
            // Only a committed edit is written; a cancelled edit leaves the view model untouched.
            if (e.EditAction != SpreadEditAction.Commit)
            {
                return;
            }
            int row = e.CellPosition.Row;
            int col = e.CellPosition.Column;
            object value = grid.Cells[row, col].Value;
            // A rejected value cancels the edit and puts the view model's value back into the
            // cell. No undo record is started in that case.
            if (!CanEditCellValue(e.CellPosition, value))
            {
                e.Cancel = true;
                UpdateCellValue(row, col);
                return;
            }
            // The record wraps only SetItemValue; a false result cancels the record instead of
            // keeping an empty undo unit.
            RecordGridOperation?.StartRecord(GridFunctionConstants.CellEdit);
            bool isSet = viewModelGrid.SetItemValue(row, col, value);
            RecordGridOperation?.StopRecord(isSet);
        }

        /// <summary>
        /// Example: finishing an edit at (4,2) redisplays (4,0) through (4,ColumnCount-1).
        /// </summary>
        public void grid_CellEditEnded(object sender, SpreadCellEditEndedEventArgs e)
        {
            // 書き込んだ値で行が変わることがあるので、行全体を表示し直す
            UpdateGrid(new[] { new CellRange(e.CellPosition.Row, 0, 1, grid.ColumnCount) });
        }

        public void grid_Pasting(object sender, ClipboardPastingEventArgs e)
        {
            // 貼り付けの可否は貼り付けた値で判断する（grid_Pasted）
            GridCellUpdateState.Clear();
        }

        /// <summary>貼り付けたセルの値を ViewModel に書き込みます。</summary>
        public void grid_Pasted(object sender, ClipboardPastedEventArgs e)
        {
            var ranges = new List<CellRange> { e.CellRange };
            // Locked cells are restored first, so the check below and the write skip them and they
            // show the view model's values again.
            RepairPastedCells(grid, ranges);
            // The pasted values are written as they are (not cleared). If any unlocked value is
            // rejected, nothing is written and UpdateGrid redisplays the whole range from the view
            // model, undoing the paste on screen.
            new ChangeCells(this).ChangeCellValue(grid, ranges, false, CanPasteCellValue(grid, ranges), GridFunctionConstants.CellPaste);
        }

        public void grid_DragEnding(object sender, GrapeCity.Windows.SpreadGrid.DragEventArgs e)
        {
        }

        /// <summary>オートフィルしたセルの値を ViewModel に書き込みます。</summary>
        public void grid_DragEnded(object sender, GrapeCity.Windows.SpreadGrid.DragEventArgs e)
        {
            // The grid's current selection after the drag is used as the range whose cell values
            // are written.
            IList<CellRange> ranges = GridTools.ToCellRanges(grid);
            new ChangeCells(this).ChangeCellValue(grid, ranges, false, CanPasteCellValue(grid, ranges), GridFunctionConstants.CellDragFill);
        }

        public void grid_CellEnter(object sender, SpreadCellEnterEventArgs e)
        {
            // Keeps the view model's active cell in step as the cursor moves, so a later
            // LoadSetting or SetCellPosition can return to it.
            viewModelGrid.ActiveRow = e.CellPosition.Row;
            viewModelGrid.ActiveColumn = e.CellPosition.Column;
        }

        public void grid_SelectionChanged(object sender, EventArgs e)
        {
            // Passes the rows and columns covered by the selection to the view model, so row
            // commands and the view model see the same selection as the grid.
            IList<CellRange> ranges = GridTools.ToCellRanges(grid);
            viewModelGrid.SelectedRows = GridTools.GetSelectedRows(ranges);
            viewModelGrid.SelectedColumns = GridTools.GetSelectedColumns(ranges);
            if (!grid.ActiveCellPosition.IsEmpty)
            {
                viewModelGrid.ActiveRow = grid.ActiveRowIndex;
                viewModelGrid.ActiveColumn = grid.ActiveColumnIndex;
            }
        }

        #endregion

        #region 編集の可否

        /// <summary>セルに値を書き込めるか（ロックされたセルには書き込めない）</summary>
        public bool CanEditCellValue(CellPosition cellPosition, object value)
        {
            // The lock test comes first, and && skips the view model's check for locked cells.
            return !grid.Cells[cellPosition.Row, cellPosition.Column].InheritedLocked
                && viewModelGrid.CanSetItemValue(cellPosition.Row, cellPosition.Column, value);
        }

        /// <summary>範囲のセルをすべてクリアできるか</summary>
        public bool CanSetCellValue(GcSpreadGrid grid, IEnumerable<CellRange> cellRanges)
        {
            // Every cell counts, locked ones included, so one locked cell makes the whole cut or
            // clear write nothing. Empty ranges give true.
            return cellRanges.SelectMany(GetCells).All(position =>
                !grid.Cells[position.Row, position.Column].InheritedLocked && viewModelGrid.CanClearItemValue(position.Row, position.Column));
        }

        /// <summary>範囲のセルの（貼り付けた）値をすべて書き込めるか（ロックされたセルは飛ばす）</summary>
        public bool CanPasteCellValue(GcSpreadGrid grid, IEnumerable<CellRange> cellRanges)
        {
            // Locked cells are skipped, because paste leaves them unchanged; each remaining cell's
            // current value must be accepted.
            return cellRanges.SelectMany(GetCells)
                .Where(position => !grid.Cells[position.Row, position.Column].InheritedLocked)
                .All(position => viewModelGrid.CanSetItemValue(position.Row, position.Column, grid.Cells[position.Row, position.Column].Value));
        }

        /// <summary>行を削除できるか</summary>
        public bool CanDeleteRows()
        {
            return viewModelGrid.Delete != null && viewModelGrid.Delete.CanEditRows();
        }

        /// <summary>
        /// 貼り付けで変わった、ロックされたセルの値を ViewModel の値に戻します。
        /// </summary>
        public void RepairPastedCells(GcSpreadGrid grid, IEnumerable<CellRange> cellRanges)
        {
            // Only locked cells are redisplayed; unlocked cells keep the pasted value for the
            // check and write that follow.
            foreach (var position in cellRanges.SelectMany(GetCells))
            {
                if (grid.Cells[position.Row, position.Column].InheritedLocked)
                {
                    UpdateCellValue(position.Row, position.Column);
                }
            }
        }

        /// <summary>
        /// 貼り付ける回数を求めます。選択した行数がコピーした行数の倍数なら選択範囲を埋め、そうでなければ1回。
        /// </summary>
        /// <returns>選択範囲を埋めるとき true</returns>
        public bool GetPasteCount(int copyRowCount, int selectedRowCount, out int pasteCount)
        {
            pasteCount = 1;
            // Copy 2 rows into 6 selected gives 3 and true; into 5 gives 1 and false; into 2 also
            // gives 1 and false, because the selection must be larger.
            if (copyRowCount > 0 && selectedRowCount > copyRowCount && selectedRowCount % copyRowCount == 0)
            {
                pasteCount = selectedRowCount / copyRowCount;
                return true;
            }
            return false;
        }

        #endregion

        #region コピー・貼り付けのコマンド

        /// <summary>選択範囲のセルの文字をタブ区切り・改行区切りの文字列にします。</summary>
        public string GetSelectedRangesText(GcSpreadGrid grid)
        {
            // Produces the same text format as the base class copy: tabs between cells, CRLF after
            // every row.
            var text = new StringBuilder();
            foreach (var range in GridTools.ToCellRanges(grid))
            {
                for (int row = range.Row; row < range.Row + range.RowCount; row++)
                {
                    var cells = new List<string>();
                    for (int col = range.Column; col < range.Column + range.ColumnCount; col++)
                    {
                        cells.Add(grid.Cells[row, col].Text);
                    }
                    text.Append(string.Join("\t", cells)).Append("\r\n");
                }
            }
            return text.ToString();
        }

        public void copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = grid.SelectedRanges.Any();
            e.Handled = true;
        }

        public void copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Clipboard.SetText(GetSelectedRangesText(grid));
            e.Handled = true;
        }

        public void copyGrid_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = grid.RowCount > 0 && grid.ColumnCount > 0;
            e.Handled = true;
        }

        /// <summary>表全体をコピーします。</summary>
        public void copyGrid_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Covers every row and column, not just the selection: a 2x2 grid a,b / c,d gives
            // "a\tb\r\nc\td\r\n".
            var lines = Enumerable.Range(0, grid.RowCount)
                .Select(row => string.Join("\t", Enumerable.Range(0, grid.ColumnCount).Select(col => grid.Cells[row, col].Text)));
            Clipboard.SetText(string.Join("\r\n", lines) + "\r\n");
            e.Handled = true;
        }

        public void cut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = grid.SelectedRanges.Any();
            e.Handled = true;
        }

        public void cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The text is put on the clipboard before the clear check, so it is copied even when
            // locked or rejected cells stop the clear.
            Clipboard.SetText(GetSelectedRangesText(grid));
            IList<CellRange> ranges = GridTools.ToCellRanges(grid);
            new ChangeCells(this).ChangeCellValue(grid, ranges, true, CanSetCellValue(grid, ranges), GridFunctionConstants.CellCut);
            e.Handled = true;
        }

        public void paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs an active cell as the paste origin and text on the clipboard.
            e.CanExecute = !grid.ActiveCellPosition.IsEmpty && Clipboard.ContainsText();
            e.Handled = true;
        }

        /// <summary>クリップボードの文字（タブ区切り・改行区切り）をアクティブセルから貼り付けます。</summary>
        public void paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // "a\tb\r\nc\r\n" becomes "a\tb\nc\n", then "a\tb\nc", then the lines "a\tb" and "c";
            // trailing empty lines are dropped.
            var rows = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            int startRow = grid.ActiveRowIndex;
            int startCol = grid.ActiveColumnIndex;
            // Rows are cut at the grid's bottom: two lines pasted at row 9 of a 10-row grid give
            // rowCount 1.
            int rowCount = Math.Min(rows.Length, grid.RowCount - startRow);
            // The widest line sets the column count, cut at the grid's right edge.
            int colCount = Math.Min(rows.Max(line => line.Split('\t').Length), grid.ColumnCount - startCol);
            for (int r = 0; r < rowCount; r++)
            {
                string[] values = rows[r].Split('\t');
                // A shorter line fills only its own cells; the rest of the range keeps its current
                // values, which are then written back unchanged.
                for (int c = 0; c < colCount && c < values.Length; c++)
                {
                    if (!grid.Cells[startRow + r, startCol + c].InheritedLocked)
                    {
                        // An empty field is stored as null, and locked cells are never
                        // overwritten.
                        grid.Cells[startRow + r, startCol + c].Value = values[c].Length == 0 ? null : values[c];
                    }
                }
            }
            // The written range is rowCount by colCount from the active cell, whatever each line's
            // own width.
            var ranges = new List<CellRange> { new CellRange(startRow, startCol, rowCount, colCount) };
            new ChangeCells(this).ChangeCellValue(grid, ranges, false, CanPasteCellValue(grid, ranges), GridFunctionConstants.CellPaste);
            e.Handled = true;
        }

        public void clear_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = grid.SelectedRanges.Any();
            e.Handled = true;
        }

        public void clear_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IList<CellRange> ranges = GridTools.ToCellRanges(grid);
            new ChangeCells(this).ChangeCellValue(grid, ranges, true, CanSetCellValue(grid, ranges), GridFunctionConstants.CellClear);
            e.Handled = true;
        }

        public void insert_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Offered only when the view model supplies an Insert action that currently allows
            // editing rows.
            e.CanExecute = viewModelGrid.Insert != null && viewModelGrid.Insert.CanEditRows();
            e.Handled = true;
        }

        /// <summary>選択した行の位置に、選択した行数の行を挿入します。</summary>
        public void insert_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            EditRows(viewModelGrid.Insert, GridFunctionConstants.InsertRow);
            e.Handled = true;
        }

        public void delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanDeleteRows();
            e.Handled = true;
        }

        /// <summary>選択した行を削除します（ViewModel が確認を求めれば確認する）。</summary>
        public void delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            EditRows(viewModelGrid.Delete, GridFunctionConstants.DeleteRow);
            e.Handled = true;
        }

        private void EditRows(IEditRows editRows, string functionName)
        {
            // The selected rows are used; with no selection the active row is used.
            var rows = GridTools.GetSelectedRows(GridTools.ToCellRanges(grid));
            if (!rows.Any() && !grid.ActiveCellPosition.IsEmpty)
            {
                rows = new List<int> { grid.ActiveRowIndex };
            }
            // Nothing happens without an action or rows, or when the confirmation for the first
            // row returns Cancel.
            if (editRows == null || !rows.Any() || editRows.WhetherEditRow(rows.Min()) == MessageBoxResult.Cancel)
            {
                return;
            }
            RecordGridOperation?.StartRecord(functionName);
            // One contiguous block from the lowest to the highest row is passed: selected rows 2,
            // 3 and 5 give start 2 and count 4.
            bool isEdited = editRows.EditRows(rows.Min(), rows.Max() - rows.Min() + 1);
            RecordGridOperation?.StopRecord(isEdited);
            // The view model is refreshed after every attempt that got past the checks, whether it
            // succeeded or not.
            viewModelGrid.Update();
        }

        #endregion

        /// <summary>
        /// Yields cells row by row and lazily; a range with zero rows or columns yields nothing.
        /// </summary>
        private static IEnumerable<CellPosition> GetCells(CellRange range)
        {
            for (int row = range.Row; row < range.Row + range.RowCount; row++)
            {
                for (int col = range.Column; col < range.Column + range.ColumnCount; col++)
                {
                    yield return new CellPosition(row, col);
                }
            }
        }

        /// <summary>
        /// 範囲のセルの値をまとめて ViewModel に書き込みます（一つの元に戻す単位にする）。
        /// </summary>
        public class ChangeCells
        {
            /// <summary>
            /// As a nested class it can use the owner's private viewModelGrid and the static
            /// GetCells.
            /// </summary>
            private readonly EditGridControl<T> owner;

            public ChangeCells(EditGridControl<T> owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// 範囲のセルの値を ViewModel に書き込み、表示し直します。
            /// </summary>
            /// <param name="isSetValueReset">true ならセルをクリアする、false ならセルに入っている値を書き込む</param>
            /// <param name="isValid">書き込むか（false なら ViewModel の値を表示し直すだけ）</param>
            /// <param name="functionName">元に戻す記録の名前</param>
            public void ChangeCellValue(GcSpreadGrid grid, IEnumerable<CellRange> cellRanges, bool isSetValueReset, bool isValid, string functionName)
            {
                // Materialised once, because the ranges are enumerated twice: for the writes and
                // for UpdateGrid.
                var ranges = cellRanges.ToList();
                if (isValid)
                {
                    // One record per call, so a whole paste, cut or fill is undone as one step.
                    owner.RecordGridOperation?.StartRecord(functionName);
                    bool isChanged = false;
                    foreach (var position in ranges.SelectMany(GetCells))
                    {
                        if (grid.Cells[position.Row, position.Column].InheritedLocked)
                        {
                            continue;
                        }
                        // Clearing writes null; otherwise the value currently shown in the cell is
                        // written.
                        object value = isSetValueReset ? null : grid.Cells[position.Row, position.Column].Value;
                        // |= on bool evaluates both sides, so every unlocked cell is written even
                        // after one has already changed.
                        isChanged |= owner.viewModelGrid.SetItemValue(position.Row, position.Column, value);
                    }
                    // If no cell changed, StopRecord receives false and the record is cancelled.
                    owner.RecordGridOperation?.StopRecord(isChanged);
                }
                // The range is always redisplayed, so cells the view model rejected or changed
                // show its values again.
                owner.UpdateGrid(ranges);
            }

            /// <summary>
            /// 書き込めなかったセルに ViewModel の値を表示し直します。
            /// </summary>
            public void ResetCellValue(GcSpreadGrid grid, int row, int col)
            {
                // Restores both the value and the lock state and background of one cell from the
                // view model.
                owner.UpdateCellValue(row, col);
                owner.SetCellLockedAndBackground(row, col);
            }
        }
    }
}
