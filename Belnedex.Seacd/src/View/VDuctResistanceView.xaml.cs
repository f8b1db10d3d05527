/*
 * Hosts two editable spreadsheet grids, a resistance table and a definition table, bound to one
 * view model taken from the DataContext on first load. On load each grid gets an EditGridControl
 * wrapper that records edits under labelled operation kinds. Both grids are then rebuilt from the
 * view model, and the resistance grid gets its own cut, copy, paste and clear handlers. Those
 * handlers move whole row items through the clipboard as JSON alongside plain text, and refuse a
 * paste that would leave two rows with the same TargetRoomUid, AppType and AppNumber. View model
 * property changes and scrolling drive repainting: the resistance grid paints only visible cells
 * that are not yet marked as updated, while the definition grid repaints every row.
 */
using System;
using System.Collections.Generic;
using Belnedex.CommonEntity;
using System.Linq;
using Belnedex.Seacd.Logic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Belnedex.Seacd.ViewModel;
using GrapeCity.Windows.SpreadGrid;
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using BelnedexFw.Common;
using VAppTypes = Belnedex.Seacd.Model.VSystem.VAppTypes;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VDuctResistanceView.xaml の相互作用ロジック
    /// </summary>
    public partial class VDuctResistanceView : UserControl, IWorkView, IClearViewable
    {
        /// <summary>
        /// Taken from DataContext the first time Loaded runs and kept afterwards; it stays null
        /// before that, which is why ClearView and the update calls in Loaded check it first.
        /// </summary>
        private VDuctResistanceViewModel vm;
        /// <summary>
        /// Wrapper around resistanceGrid and the view model's grid data; it is null until the first
        /// Loaded, and the command handlers and row painting below use it without a null check, so
        /// they rely on that load having happened.
        /// </summary>
        public EditGridControl<VDuctResistanceViewModel.ResistanceRowItem> resistanceGridControl;
        /// <summary>
        /// Same role for resistanceDefineGrid; this grid gets only the wrapper's standard command
        /// bindings, not the row-level handlers defined in this class.
        /// </summary>
        public EditGridControl<VDuctResistanceViewModel.ResistanceDefineRowItem> resistanceDefineGridControl;

        public VDuctResistanceView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Resets the view model and moves both grids to their first cell; each step is skipped
        /// while its target is still null, so a call before the first load does nothing.
        /// </summary>
        public void ClearView()
        {
            if (this.vm != null)
            {
                this.vm.Initialize();

            }
            if (this.resistanceGridControl != null)
            {
                this.resistanceGridControl.MoveCellPositionToFirst();
            }
            if (this.resistanceDefineGridControl != null)
            {
                this.resistanceDefineGridControl.MoveCellPositionToFirst();
            }
        }
        /// <summary>
        /// Asks the DataContext view model to update, then reapplies only the resistance grid's
        /// settings; the cast requires DataContext to derive from ViewModelBase.
        /// </summary>
        public void RefreshViewModel()
        {
            ((ViewModelBase)this.DataContext).Update();

            if (this.resistanceGridControl != null)
            {
                this.resistanceGridControl.LoadSetting(true);
            }
        }

        /// <summary>
        /// 初期処理。
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Wiring happens only once, because Loaded fires again each time the control returns
            // to the tree, and repeating this block would subscribe the handlers twice and replace
            // the grid wrappers.
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (VDuctResistanceViewModel)this.DataContext;
                this.vm.PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);
                this.vm.Messenger.ShowMessage += new Messenger.ShowMessageEventHandler(messenger_ShowMessage);

                // The wrapper must exist before UpdateResistanceGrid and SetComboBox run, since
                // both use it.
                this.resistanceGridControl =
                    new EditGridControl<VDuctResistanceViewModel.ResistanceRowItem>(this.resistanceGrid, this.vm.ResistanceGrid, true);
                this.resistanceGridControl.AddEventHandler();
                this.resistanceGridControl.RecordGridOperation = new RecordGridOperation();
                // Each label names one recorded operation kind; the handlers below pass a label to
                // StartRecord so that all edits up to StopRecord are grouped under it.
                this.resistanceGridControl.GridFunctionConstants = new GridFunctionConstants()
                {
                    CellEdit = "簡易ダクト抵抗: セル編集",
                    CellClear = "簡易ダクト抵抗: セルクリア",
                    CellCut = "簡易ダクト抵抗: セル切り取り",
                    CellPaste = "簡易ダクト抵抗: セル貼り付け",
                    CellDragFill = "簡易ダクト抵抗: オートフィル",
                    ClearRow = "簡易ダクト抵抗: 行クリア",
                    PasteRow = "簡易ダクト抵抗: 行貼り付け",
                };

                this.resistanceDefineGridControl =
                    new EditGridControl<VDuctResistanceViewModel.ResistanceDefineRowItem>(this.resistanceDefineGrid, this.vm.ResistanceDefineGrid, true);
                this.resistanceDefineGridControl.AddEventHandler();
                this.resistanceDefineGridControl.RecordGridOperation = new RecordGridOperation();
                // No ClearRow or PasteRow label is set here, because the row-level clear and paste
                // handlers are bound only to the resistance grid.
                this.resistanceDefineGridControl.GridFunctionConstants = new GridFunctionConstants()
                {
                    CellEdit = "簡易ダクト抵抗: セル編集",
                    CellClear = "簡易ダクト抵抗: セルクリア",
                    CellCut = "簡易ダクト抵抗: セル切り取り",
                    CellPaste = "簡易ダクト抵抗: セル貼り付け",
                    CellDragFill = "簡易ダクト抵抗: オートフィル",
                };

                // Needs both wrappers, so it runs after they are created.
                SetComboBox();
            }

            // Both grids are rebuilt on every load, not only the first, so data changed while the
            // control was unloaded is shown.
            if (this.vm != null)
            {
                UpdateResistanceGrid();
                UpdateResistanceDefineGrid();
            }

            if (this.resistanceGridControl != null)
            {
                this.resistanceGridControl.LoadSetting(true);
                this.resistanceGrid.Focus();
                // Runs on every load; AddCommandBindings clears the grid's bindings before adding
                // them, so repeated loads do not stack bindings.
                AddCommandBindings();
                // The handler is removed before it is added on every load, so only one
                // subscription exists.
                this.resistanceGrid.ViewCellChanged -= new GcSpreadGridEx.ViewCellChangedEventHandler(this.grid_ViewCellChanged);
                this.resistanceGrid.ViewCellChanged += new GcSpreadGridEx.ViewCellChangedEventHandler(this.grid_ViewCellChanged);
            }

            if (this.resistanceDefineGridControl != null)
            {
                // In the definition grid, Enter moves the cursor to the right.
                this.resistanceDefineGridControl.LoadSetting(GridControlBase.EnterDirections.Right, true);
                this.resistanceDefineGridControl.AddCommandBindings();
            }

            this.resistanceGrid.Focus();
        }

        /// <summary>
        /// アンロード。
        /// </summary>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears the bindings on the control itself; the grid's own command bindings stay and
            // are reset by AddCommandBindings on the next load.
            this.InputBindings.Clear();
            this.CommandBindings.Clear();
        }

        /// <summary>
        /// コマンドと操作との関連付けをします。
        /// </summary>
        private void AddCommandBindings()
        {
            // Cut, copy, paste and clear execute through this view's handlers, which add row-level
            // behaviour; copy and clear availability, whole-table copy and select all come
            // straight from the wrapper or the base class.
            var grid = this.resistanceGrid;

            grid.CommandBindings.Clear();
            // 切り取り
            grid.CommandBindings.Add(new CommandBinding(
                Belnedex.Seacd.Command.EditCommands.Cut,
                    new ExecutedRoutedEventHandler(this.cut_Executed),
                    new CanExecuteRoutedEventHandler(this.cut_CanExecute)));
            // コピー
            grid.CommandBindings.Add(new CommandBinding(
                Belnedex.Seacd.Command.EditCommands.Copy,
                new ExecutedRoutedEventHandler(this.copy_Executed),
                new CanExecuteRoutedEventHandler(this.resistanceGridControl.copy_CanExecute)));
            // 貼り付け
            grid.CommandBindings.Add(new CommandBinding(
                Belnedex.Seacd.Command.EditCommands.Paste,
                    new ExecutedRoutedEventHandler(this.paste_Executed),
                    new CanExecuteRoutedEventHandler(this.paste_CanExecute)));
            // クリア
            grid.CommandBindings.Add(new CommandBinding(
                Belnedex.Seacd.Command.EditCommands.Clear,
                    new ExecutedRoutedEventHandler(this.clear_Executed),
                    new CanExecuteRoutedEventHandler(this.resistanceGridControl.clear_CanExecute)));
            // クリップにテーブルコピー
            grid.CommandBindings.Add(new CommandBinding(
                Belnedex.Seacd.Command.EditCommands.CopyGrid,
                    new ExecutedRoutedEventHandler(this.resistanceGridControl.copyGrid_Executed),
                    new CanExecuteRoutedEventHandler(this.resistanceGridControl.copyGrid_CanExecute)));
            // 全て選択
            grid.CommandBindings.Add(new CommandBinding(
                Belnedex.Seacd.Command.EditCommands.SelectAll,
                new ExecutedRoutedEventHandler(GridControlBase.selectAll_Executed),
                new CanExecuteRoutedEventHandler(GridControlBase.selectAll_CanExecute)));
         }

        /// <summary>
        /// グリッドで切り取りを使用可能状態にするかの判定。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Returning without setting CanExecute leaves it at its default of false, so cut is
            // disabled when nothing is selected or when any selected row lacks a target room.
            var grid = sender as GrapeCity.Windows.SpreadGrid.GcSpreadGrid;
            if (grid.SelectedRanges.Any())
            {
                if( IsNoAffiliation(grid) )
                {
                    return;
                }
                resistanceGridControl.cut_CanExecute(sender, e);
            }
        }

        /// <summary>
        /// グリッドで切り取りを実行する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cell or whole-row selections are cut as whole rows: the data is copied together with
            // its row items, then every row of the first selected range is cleared; any other
            // selection kind uses the wrapper's normal cut.
            var grid = sender as GrapeCity.Windows.SpreadGrid.GcSpreadGrid;
            if (grid.SelectedRanges.Any())
            {
                if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Cell) ||
                    GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.WholeRows))
                {
                    // The wait cursor is restored in finally, so an exception during the copy or
                    // the clear does not leave it set.
                    Cursor dafaultCursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        // コピー
                        CopyExecute(grid);

                        // クリア
                        this.resistanceGridControl.RecordGridOperation.StartRecord(this.resistanceGridControl.GridFunctionConstants.CellCut);
                        // Only the first range is cleared; for a range that starts at row 4 and
                        // has 3 rows, rows 4, 5 and 6 are cleared and recorded as one cut
                        // operation.
                        var firstCellRange = GridTools.ToCellRanges(grid).FirstOrDefault();
                        for (int row = firstCellRange.Row; row < firstCellRange.Row + firstCellRange.RowCount; ++row)
                        {
                            this.vm.ResistanceGrid.ClearRowExecuted(row);
                        }
                        this.resistanceGridControl.RecordGridOperation.StopRecord(true);
                        // Redraw comes after StopRecord so the grid shows the cleared rows.
                        this.vm.ResistanceGrid.Redraw();
                    }
                    finally
                    {
                        Mouse.OverrideCursor = dafaultCursor;
                    }
                }
                else
                {
                    this.resistanceGridControl.cut_Executed(sender, e);
                }
            }
        }

        /// <summary>
        /// グリッドでコピーを実行する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // CopyExecute does nothing when nothing is selected, so this handler only swaps the
            // cursor around it.
            var preCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            var grid = sender as GrapeCity.Windows.SpreadGrid.GcSpreadGrid;
            CopyExecute(grid);
            Mouse.OverrideCursor = preCursor;
        }

        /// <summary>
        /// グリッドで貼り付けを使用可能状態にするかの判定。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same rule as cut: paste stays disabled when nothing is selected or when any selected
            // row lacks a target room.
            var grid = sender as GrapeCity.Windows.SpreadGrid.GcSpreadGrid;
            if (grid.SelectedRanges.Any())
            {
                if (IsNoAffiliation(grid))
                {
                    return;
                }
                resistanceGridControl.paste_CanExecute(sender, e);
            }
        }

        /// <summary>
        /// グリッドで貼り付けを実行する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // There are two paste paths. Row items copied from this grid as JSON replace whole
            // rows, while plain text goes through the grid's own paste. Both first test the result
            // on a list of (room, AppType, AppNumber) keys and stop on a duplicate.
            var preCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                var grid = sender as GrapeCity.Windows.SpreadGrid.GcSpreadGrid;
                var edo = (DataObject)Clipboard.GetDataObject();
                // itemList is a snapshot of keys for the rows that have a target room, in row
                // order, with rows lacking one left out. Its positions are compared with grid row
                // indexes below, and both checking loops stop at its length.
                if (edo != null)
                {
                    //貼付前のアイテムリスト
                    var itemList = this.vm.ResistanceGrid.RowItems
                                        .Where(item => item.VSystem.TargetRoomUid != null)
                                        .Select(item => new Tuple<Guid, VAppTypes, string>(item.VSystem.TargetRoomUid.Value, item.VSystem.AppType, item.VSystem.AppNumber))
                                        .ToList();

                    // This is the same format key that CopyExecute writes, so this path is taken
                    // only for data copied from a cell or whole-row selection.
                    var formatRowItem = typeof(List<VDuctResistanceViewModel.ResistanceRowItem>).FullName;
                    if (edo.GetDataPresent(formatRowItem))
                    {
                        // データを取得する。
                        var firstCellRange = GridTools.ToCellRanges(grid).FirstOrDefault();
                        if (firstCellRange == null)
                        {
                            return;
                        }

                        // The clipboard data holds the JSON text written by CopyExecute, and it is
                        // turned back into row items here.
                        object data = edo.GetData(formatRowItem);
                        var copiedItemList = EntityBase.DeserializeJsonString<List<VDuctResistanceViewModel.ResistanceRowItem>>(data.ToString());

                        int pasteCount;
                        // The copied block is pasted pasteCount times; the wrapper derives that
                        // count from the number of copied rows and the number of selected rows.
                        this.resistanceGridControl.GetPasteCount(copiedItemList.Count, firstCellRange.RowCount, out pasteCount);

                        var maxRoomCount = EditionManager.GetMaxRoomCount(Root.EditionMode);
                        // This loop is a dry run that changes only the snapshot keys. With 2
                        // copied rows, pasteCount 2 and a first row of 3, blocks start at rows 3
                        // and 5 and take the copied AppNumbers into positions 3 to 6, as long as
                        // each position stays below the edition's room limit and the snapshot
                        // length.
                        for (int i = 0; i < pasteCount; ++i) // 指定セル範囲の行数に応じて貼り付ける。
                        {
                            int pasteIndex = firstCellRange.Row + i * copiedItemList.Count;
                            var resistanceRowItem = this.vm.ResistanceGrid.GetRowItem(pasteIndex);
                            if (resistanceRowItem == null)
                            {
                                // When the row at a block start is missing, the whole block is
                                // skipped in the dry run.
                                continue;
                            }

                            for (int dataIndex = 0; dataIndex < copiedItemList.Count && pasteIndex < maxRoomCount && pasteIndex < itemList.Count; ++pasteIndex, ++dataIndex)
                            {
                                //系統番号は別途ロジック処理によって編集不可能な行番号は表示している文字列を使用する為
                                //行データを直接書き換える処理から変更
                                var copiedItem = copiedItemList[dataIndex];
                                itemList[pasteIndex] = new Tuple<Guid, VAppTypes, string>(itemList[pasteIndex].Item1, itemList[pasteIndex].Item2, copiedItem.VSystem.AppNumber);
                            }
                        }

                        // Tuple equality compares all three parts, so a count drop means two rows
                        // would end with the same room, AppType and AppNumber; the error is shown
                        // and nothing is pasted.
                        var appNumberDistinct = itemList.Distinct();
                        //重複あり
                        if (itemList.Count() != appNumberDistinct.Count())
                        {
                            this.vm.ResistanceGrid.ShowAppNumberError();
                            return;
                        }

                        // The real paste writes every copied row block by block while the grid is
                        // unprotected, and all writes form one PasteRow operation. Unlike the dry
                        // run, this loop is not bounded by the room limit or the snapshot length.
                        this.resistanceGridControl.RecordGridOperation.StartRecord(this.resistanceGridControl.GridFunctionConstants.PasteRow);
                        grid.Protected = false;
                        for (int i = 0; i < pasteCount; ++i) // 指定セル範囲の行数に応じて貼り付ける。
                        {
                            int pasteIndex = firstCellRange.Row + i * copiedItemList.Count;
                            for (int dataIndex = 0; dataIndex < copiedItemList.Count; ++dataIndex)
                            {
                                VDuctResistanceViewModel.ResistanceRowItem copiedItem = copiedItemList[dataIndex];
                                copiedItem = copiedItem == null ? null : copiedItem;
                                this.vm.ResistanceGrid.PasteRow(pasteIndex, copiedItem);
                                ++pasteIndex;
                            }
                        }

                        this.resistanceGridControl.RecordGridOperation.StopRecord(true);

                        // 選択
                        var newRange = new CellRange(
                                            firstCellRange.Row,
                                            -1,
                                            ((firstCellRange.Row + pasteCount * copiedItemList.Count) < grid.RowCount) ? (pasteCount * copiedItemList.Count) : grid.RowCount - firstCellRange.Row,
                                            -1);
                        // The new selection covers whole rows from the first pasted row. For
                        // example, start row 3, 2 copied rows and pasteCount 2 give 4 rows when 3
                        // + 4 is below RowCount; with RowCount 6 the selection becomes 6 - 3 = 3
                        // rows.
                        grid.Select(newRange, SelectionType.Replace);

                        // 表示更新
                        this.vm.ResistanceGrid.Redraw();

                        grid.Protected = true;

                        return;
                    }

                    else if (edo.GetDataPresent(DataFormats.Text))
                    {
                        // Text path: the grid pastes first and the pasted values are checked
                        // afterwards; protection is lifted only for this step and is set again at
                        // the end.
                        grid.Protected = false;
                        bool canPast = true;

                        // 通常の貼り付けを行う
                        grid.EditCommands.Paste.Execute(grid);
                        var pastedCellRanges = GridTools.ToCellRanges(grid);

                        //系統番号は別途ロジック処理によって編集不可能な行番号は表示している文字列を使用する為
                        //行データを直接書き換える処理から変更
                        var firstCellRange = pastedCellRanges.FirstOrDefault();
                        // Only column 0, which holds the AppNumber, feeds the duplicate check.
                        // Other columns are skipped and the loop stops after column 0, so a pasted
                        // range that does not cover column 0 leaves the snapshot unchanged.
                        for (int columnIndex = firstCellRange.Column; columnIndex < firstCellRange.Column + firstCellRange.ColumnCount; ++columnIndex)
                        {
                            if (columnIndex != 0)
                                continue;
                            for (int rowIndex = firstCellRange.Row; rowIndex < firstCellRange.Row + firstCellRange.RowCount && rowIndex < itemList.Count; ++rowIndex)
                            {

                                var row = vm.ResistanceGrid.GetRowItem(rowIndex);

                                if (row == null)
                                    continue;

                                // The value read is the one the cell shows after the paste,
                                // converted to a string.
                                itemList[rowIndex] = new Tuple<Guid, VAppTypes, string>(itemList[rowIndex].Item1, itemList[rowIndex].Item2,
                                    ConvertUtilities.ConvertToString(grid.Cells[rowIndex, columnIndex].Value)
                                    );
                            }
                            break;

                        }


                        // Unlike the row path, a duplicate does not return at once; the resulting
                        // flag goes to ChangeCellValue along with the pasted ranges, after
                        // RepairPastedCells has run.
                        var appNumberDistinct = itemList.Distinct();
                        //重複あり
                        if (itemList.Count() != appNumberDistinct.Count())
                        {
                            this.vm.ResistanceGrid.ShowAppNumberError();
                            canPast = false;
                        }

                        resistanceGridControl.RepairPastedCells(grid, pastedCellRanges);
                        var changeCells = new EditGridControl<VDuctResistanceViewModel.ResistanceRowItem>.ChangeCells(this.resistanceGridControl);
                        // The wrapper's own paste check runs only when the duplicate test has
                        // passed.
                        if (canPast)
                            canPast = this.resistanceGridControl.CanPasteCellValue(grid, pastedCellRanges);
                        changeCells.ChangeCellValue(grid, pastedCellRanges, false, canPast, this.resistanceGridControl.GridFunctionConstants.CellPaste);

                        grid.Protected = true;

                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = preCursor;
            }
        }

        /// <summary>
        /// グリッドでクリアを実行する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void clear_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cell and whole-row selections clear whole rows for every selected range, grouped as
            // one ClearRow operation; for example, ranges covering rows 2–3 and row 7 clear rows
            // 2, 3 and 7. Any other selection kind uses the wrapper's clear.
            var grid = sender as GrapeCity.Windows.SpreadGrid.GcSpreadGrid;
            if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Cell) ||
                GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.WholeRows))
            {
                Cursor dafaultCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                this.resistanceGridControl.RecordGridOperation.StartRecord(this.resistanceGridControl.GridFunctionConstants.ClearRow);

                foreach (var cellRange in GridTools.ToCellRanges(grid))
                {
                    for (int row = cellRange.Row; row < cellRange.Row + cellRange.RowCount; ++row)
                    {
                        this.vm.ResistanceGrid.ClearRowExecuted(row);
                    }
                }

                this.resistanceGridControl.RecordGridOperation.StopRecord(true);
                this.vm.ResistanceGrid.Redraw();

                Mouse.OverrideCursor = dafaultCursor;
            }
            else
            {
                this.resistanceGridControl.clear_Executed(sender, e);
            }
        }

        /// <summary>
        /// viewmodelのプロパティ変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "this" signals that the whole view model changed. Setting DataContext to null and
            // back makes every binding read again, and because that can regenerate the floor
            // list's item containers, focus on the selected item is noted first and restored after
            // UpdateLayout builds the new container.
            if (e.PropertyName == "this")
            {
                var listBox = this.floorListBox;
                bool isFocused = false;
                var listBoxItem = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
                if (listBoxItem != null)
                {
                    isFocused = listBoxItem.IsFocused;
                }

                var buf = this.DataContext;
                this.DataContext = null;
                this.DataContext = buf;

                UpdateResistanceGrid();
                UpdateResistanceDefineGrid();

                if (isFocused)
                {
                    listBox.UpdateLayout();
                    var selectedListBoxItem = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
                    if (selectedListBoxItem != null)
                    {
                        selectedListBoxItem.Focus();
                    }
                }
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridColumn)
            {
                // Column changes rewrite the headers and visibility of both grids.
                UpdateResistanceGridColumns();
                UpdateResistanceDefineGridColumns();
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                // Only the active row is passed, across all columns; UpdateResistanceGridRow still
                // skips any of its cells whose update mark is set.
                UpdateResistanceGridRow(new[] { new CellRange(this.resistanceGrid.ActiveRowIndex, 0, 1, this.resistanceGrid.ColumnCount), });
            }
        }

        /// <summary>
        ///グリッドスクロールイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_ViewCellChanged(object sender, GcSpreadGridEx.ViewCellChangedEventArgs e)
        {
            // Scrolling brings new cells into view, and painting them here is what lets
            // UpdateResistanceGrid paint only the visible part.
            UpdateResistanceGridRow(e.ViewCellRanges);
        }

        /// <summary>
        /// 系属以外が選択されているかを判別する
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        private bool IsNoAffiliation(GcSpreadGrid grid)
        {
            // Returns true as soon as a selected row has a row item without a target room,
            // ignoring rows with no item; selections other than cells or whole rows always give
            // false.
            if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Cell) ||
                GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.WholeRows))
            {
                foreach (var cellRange in GridTools.ToCellRanges(grid))
                {
                    for (int row = cellRange.Row; row < cellRange.Row + cellRange.RowCount; ++row)
                    {
                        var rowItem = this.vm.ResistanceGrid.GetRowItem(row);
                        if (rowItem != null)
                        {
                            if (!rowItem.VSystem.TargetRoomUid.HasValue)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// 簡易ダクト抵抗グリッドのコピー
        /// </summary>
        /// <param name="grid"></param>
        private void CopyExecute(GcSpreadGrid grid)
        {
            // Text always goes on the clipboard. JSON row items are added only for cell or
            // whole-row selections, keyed by the list's full type name that paste_Executed looks
            // for, and both formats share one DataObject.
            if (grid.SelectedRanges.Any())
            {
                DataObject edo = new DataObject();
                var selectedText = this.resistanceGridControl.GetSelectedRangesText(grid);
                edo.SetData(DataFormats.Text, selectedText);
                if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Cell) ||
                    GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.WholeRows))
                {
                    // The serialized rows come from the view model's selected row list, not from
                    // the grid's ranges.
                    var list = this.vm.ResistanceGrid.SelectedRowItemList;
                    var jsonString = EntityBase.SerializeJson(list);
                    var format = typeof(List<VDuctResistanceViewModel.ResistanceRowItem>).FullName;
                    edo.SetData(format, jsonString);
                }

                // Any exception from the clipboard calls is caught and ignored, so a copy that
                // cannot reach the clipboard ends without a message.
                try
                {
                    Clipboard.Clear();
                    Clipboard.SetDataObject(edo);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// メッセージ処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The user's button choice is written back into the event args, so the view model code
            // that raised the message can read it once the handler returns.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        #region 見た目上の行番号修正

        #region 簡易ダクト抵抗表

        /// <summary>
        /// ダクト抵抗表のグリッド列を更新する。
        /// </summary>
        private void UpdateResistanceGridColumns()
        {
            // For each column, visibility and every header row come from the view model; a null
            // header leaves that header cell unchanged.
            var grid = this.resistanceGrid;
            var vm = this.vm.ResistanceGrid;

            for (int column = 0; column < grid.ColumnCount; column++)
            {
                grid.Columns[column].IsVisible = vm.GetColumnsIsVisible(column);

                for (int row = 0; row < grid.ColumnHeader.RowCount; row++)
                {
                    string header = vm.GetColumnHeader(row, column);

                    if (header == null)
                    {
                        continue;
                    }

                    grid.ColumnHeader[row, column].Value = header;
                }
            }

            // When rows exist, the view model moves its cursor and the grid takes the resulting
            // active position from the wrapper.
            if (grid.RowCount > 0)
            {
                // フォーカスを移動させる。
                vm.MoveCursor();
                grid.ActiveCellPosition = this.resistanceGridControl.GetNewActiveCellPosition();
            }
        }

        /// <summary>
        /// ダクト抵抗表を更新する。
        /// </summary>
        private void UpdateResistanceGrid()
        {
            var grid = this.resistanceGrid;
            // Plugins can veto the update; when CallCanExecute returns false, nothing is rebuilt.
            if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), this, grid))
            {
                return;
            }
            this.UpdateResistanceGridColumns();
            var activeCellPosition = grid.ActiveCellPosition;
            var selectedRanges = grid.SelectedRanges;
            // Setting RowCount to 0 first drops every existing row, so the grid is rebuilt at the
            // view model's count. The active cell and selection are saved beforehand and restored
            // only when rows exist.
            grid.RowCount = 0;
            grid.RowCount = this.vm.ResistanceGrid.RowCount;

            if (grid.RowCount > 0)
            {
                this.resistanceGridControl.SetCellPosition(activeCellPosition, selectedRanges);
            }

            grid.UpdateLayout();

            // Clearing the update marks forces every cell visible after layout to be painted
            // again; cells out of view are painted later, when grid_ViewCellChanged reports them.
            this.resistanceGridControl.GridCellUpdateState.Clear();
            IEnumerable<CellRange> cellRanges = GcSpreadGridEx.GetViewCellRanges(grid);
            UpdateResistanceGridRow(cellRanges);

        }

        /// <summary>
        /// ダクト抵抗表の行を更新する。
        /// </summary>
        /// <param name="cellRanges"></param>
        private void UpdateResistanceGridRow(IEnumerable<CellRange> cellRanges)
        {
            // 変更したセルの背景を更新する。
            foreach (var cellRange in cellRanges)
            {
                // Until the marks are cleared, each cell is painted at most once: value,
                // changed-type text, lock and background, then the mark.
                for (int row = cellRange.Row; row < (cellRange.Row + cellRange.RowCount); ++row)
                {
                    for (int column = cellRange.Column; column < (cellRange.Column + cellRange.ColumnCount); ++column)
                    {
                        if (!this.resistanceGridControl.GridCellUpdateState.GetState(row, column))
                        {
                            this.resistanceGridControl.UpdateCellValue(row, column, null);

                            //チェックマーク差分型チェック
                            var overFlag = this.vm.ResistanceGrid.GetCellTypeIsChanged(row, column);

                            // The text is overwritten according to whether the view model reports
                            // the cell type as changed; after the general lock and background
                            // step, column 0 takes a per-row background from the view model, which
                            // overrides it.
                            this.resistanceGridControl.OverWriteCellTypeText(row, column, overFlag);

                            //背景と行選択更新を分担し別途設定する（行選択によって背景表示が消えなくなる）
                            this.resistanceGridControl.SetCellLockedAndBackground(row, column);

                            //1列目だけ間違った背景表示をされるバグへの対処
                            if (column == 0)
                                this.resistanceGrid[row, column].Background = this.vm.ResistanceGrid.GetBackMachineNumberground(row);

                            // This mark stops later scroll or row events from painting the cell
                            // again until UpdateResistanceGrid clears the marks.
                            this.resistanceGridControl.GridCellUpdateState.SetState(row, column);
                        }
                    }
                }
            }
        }

        #endregion 簡易ダクト抵抗表


        #region 簡易ダクト抵抗(定義)表

        /// <summary>
        /// ダクト抵抗定義表のグリッド列を更新する。
        /// </summary>
        private void UpdateResistanceDefineGridColumns()
        {
            // Same header and visibility refresh as the resistance grid, but driven by the
            // definition grid's view model.
            var grid = this.resistanceDefineGrid;
            var vm = this.vm.ResistanceDefineGrid;
            for (int column = 0; column < grid.ColumnCount; column++)
            {
                grid.Columns[column].IsVisible = vm.GetColumnsIsVisible(column);

                for (int row = 0; row < grid.ColumnHeader.RowCount; row++)
                {
                    string header = vm.GetColumnHeader(row, column);

                    if (header == null)
                    {
                        continue;
                    }

                    grid.ColumnHeader[row, column].Value = header;
                }
            }

            if (grid.RowCount > 0)
            {
                // フォーカスを移動させる。
                vm.MoveCursor();
                grid.ActiveCellPosition = this.resistanceDefineGridControl.GetNewActiveCellPosition();
            }
        }

        /// <summary>
        /// ダクト抵抗(定義)表を更新する。
        /// </summary>
        private void UpdateResistanceDefineGrid()
        {
            var grid = this.resistanceDefineGrid;
            // Unlike the resistance grid, every row is painted right away and no update marks are
            // kept; rows are painted before the saved selection is restored.
            if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), this, grid))
            {
                return;
            }
            this.UpdateResistanceDefineGridColumns();
            var vm = this.vm.ResistanceDefineGrid;
            var activeCellPosition = grid.ActiveCellPosition;
            var selectedRanges = grid.SelectedRanges;
            grid.RowCount = 0;
            grid.RowCount = vm.RowCount;
            int rowCount = grid.RowCount;
            for (int row = 0; row < rowCount; row++)
            {
                this.UpdateVResistanceGridRow(row);
            }

            if (grid.RowCount > 0)
            {
                this.resistanceDefineGridControl.SetCellPosition(activeCellPosition, selectedRanges);
            }

            grid.UpdateLayout();
        }

        /// <summary>
        /// 簡易ダクト抵抗表の行を更新する。
        /// </summary>
        /// <param name="row"></param>
        private void UpdateVResistanceGridRow(int row)
        {
            // Each cell gets its value first, then its lock state and background.
            var grid = this.resistanceDefineGrid;
            int columnCount = grid.ColumnCount;
            for (int column = 0; column < columnCount; column++)
            {
                this.resistanceDefineGridControl.UpdateCellValue(row, column, null);
                //背景と行選択更新を分担し別途設定する（行選択によって背景表示が消えなくなる）
                this.resistanceDefineGridControl.SetCellLockedAndBackground(row, column);
            }
        }

        #endregion 簡易ダクト抵抗(定義)表

        /// <summary>
        /// One rounding unit list from the view model supplies the combo box choices in both grids,
        /// applied to a different column index in each.
        /// </summary>
        private void SetComboBox()
        {
            //  コンボボックスの値を設定する。
            var comboBoxValueList = this.vm.RoundUnits;

            //ダクト抵抗表
            var column = 27;
            this.resistanceGridControl.SetColumnCellTypeComboBox(column, comboBoxValueList, true, includeWordBreak: false);

            //簡易ダクト抵抗定義表
            column = 18;
            this.resistanceDefineGridControl.SetColumnCellTypeComboBox(column, comboBoxValueList, true, includeWordBreak: false);

        }

        #endregion
    }
}
