/*
 * Code-behind for a user control that shows the ventilation equipment design rows of a
 * VDesignViewModel in an editable spread grid (itemGrid) and their totals in a second grid
 * (totalGrid). Each grid is wrapped in an EditGridControl, which the Loaded handler creates once a
 * DataContext is present. Cut, copy, paste, insert, delete and clear on the item grid go through
 * handlers here. Each handler wraps its change between RecordGridOperation.StartRecord and
 * StopRecord, pushes it into the view model's ItemGrid, and then redraws, with
 * Project.Current.Update for delete, clear and row cut. Grids are filled lazily: a rebuild resets
 * the row count and the wrapper's GridCellUpdateState, writes only the visible cells, and leaves
 * the rest to ViewCellChanged as the user scrolls. View-model PropertyChanged notifications
 * trigger these rebuilds, and view-model messages are answered with a MessageBox.
 */
using GrapeCity.Windows.SpreadGrid;
using BelnedexFw.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Reflection;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using System.Collections.ObjectModel;
using static Belnedex.Seacd.Model.VSystem;
using Belnedex.CommonEntity;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VDesignView.xaml の相互作用ロジック
    /// </summary>
    public partial class VDesignView : System.Windows.Controls.UserControl, IWorkView, IClearViewable
    {
        // プロパティ
        private VDesignViewModel vm;
        /// <summary>
        /// Wrapper around itemGrid bound to vm.ItemGrid. It stays null until this_Loaded runs with
        /// a non-null DataContext, which is why ClearView and RefreshViewModel test it before use.
        /// </summary>
        public EditGridControl<VDesignViewModel.VDesign> gridControl;
        /// <summary>
        /// Same kind of wrapper for totalGrid and vm.TotalGrid, created in the same Loaded pass and
        /// likewise null before it.
        /// </summary>
        public EditGridControl<VDesignViewModel.VDesignTotal> totalGridControl;

        public VDesignView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 表示をクリアする
        /// </summary>
        public void ClearView()
        {
            // Each step is null-guarded, so calling ClearView before the first Loaded simply skips
            // the parts that do not exist yet.
            if (this.vm != null)
            {
                this.vm.Initialize();
            }
            if (gridControl != null)
            {
                // Returns the item grid's cell cursor to its starting position after the view
                // model has been reinitialised.
                gridControl.MoveCellPositionToFirst();
            }
            if (totalGridControl != null) {
                totalGridControl.MoveCellPositionToFirst();
            }
        }

        /// <summary>
        /// モデルを更新する
        /// </summary>
        public void RefreshViewModel()
        {
            ((ViewModelBase)this.DataContext).Update();
            // LoadSetting(true) is rerun after the view model update; this method does not reload
            // the totals grid's settings.
            if (gridControl != null)
            {
                gridControl.LoadSetting(true);
            }
        }

        /// <summary>
        /// ロード
        /// </summary>
        private void this_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Loaded can fire again whenever the control re-enters the visual tree. The vm null
            // check makes the subscriptions and wrapper creation happen once, while the refresh
            // steps further down run on every load.
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (VDesignViewModel)this.DataContext;
                // Property changes named this or TotalGrid are what trigger grid rebuilds in
                // vm_PropertyChanged.
                this.vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.vm_PropertyChanged);
                // The handler shows a MessageBox and writes the user's answer back into the event
                // args for the view model.
                this.vm.Messenger.ShowMessage += new Belnedex.Seacd.Logic.Messenger.ShowMessageEventHandler(messenger_ShowMessage);
                // The recorder and labels must be assigned before any handler in this class runs,
                // because every editing handler calls gridControl.RecordGridOperation and reads
                // GridFunctionConstants.
                gridControl = new EditGridControl<VDesignViewModel.VDesign>(this.itemGrid, this.vm.ItemGrid, true);
                gridControl.AddEventHandler();
                gridControl.RecordGridOperation = new RecordGridOperation();
                // These labels name each recorded operation. The handlers below pass the matching
                // label to StartRecord or ChangeCellValue, so a command that records needs its
                // label set here.
                gridControl.GridFunctionConstants = new GridFunctionConstants()
                {
                    CellEdit = "換気機器設計: セル編集",
                    CellClear = "換気機器設計: セルクリア",
                    CellCut = "換気機器設計: セル切り取り",
                    CellPaste = "換気機器設計: セル貼り付け",
                    CellDragFill = "換気機器設計: オートフィル",
                    InsertAbove = "換気機器設計: 機器行挿入（上に挿入）",
                    InsertBelow = "換気機器設計: 機器行挿入（下に挿入）",
                    InsertRow = "換気機器設計: 行挿入",
                    DeleteRow = "換気機器設計: 行削除",
                    ClearRow = "換気機器設計: 行クリア",
                    PasteRow = "換気機器設計: 行貼り付け"
                };

                // The totals grid gets only cell-level labels; the row insert, delete, clear and
                // paste-row handlers in this class act on itemGrid alone.
                this.totalGridControl = new EditGridControl<VDesignViewModel.VDesignTotal>(this.totalGrid, this.vm.TotalGrid, true);
                totalGridControl.AddEventHandler();
                totalGridControl.RecordGridOperation = new RecordGridOperation();
                totalGridControl.GridFunctionConstants =new GridFunctionConstants()
                {
                    CellEdit = "換気機器設計: セル編集",
                    CellClear = "換気機器設計: セルクリア",
                    CellCut = "換気機器設計: セル切り取り",
                    CellPaste = "換気機器設計: セル貼り付け",
                    CellDragFill = "換気機器設計: オートフィル"
                };
            }
            // Runs on every load, so returning to the control rebuilds both grids from the current
            // view model state.
            if (vm != null) {
                UpdateGrid();
                UpdateTotalGrid();
            }
            if (gridControl != null)
            {
                gridControl.LoadSetting(true);
                // Binds the item grid's commands to this class's handlers. AddCommandBindings
                // clears the grid's bindings first, so repeated loads do not stack them.
                this.AddCommandBindings();
                // Removing before adding keeps exactly one ViewCellChanged subscription, however
                // many times Loaded fires.
                this.itemGrid.ViewCellChanged -= grid_ViewCellChanged;
                this.itemGrid.ViewCellChanged += grid_ViewCellChanged;
            }
            if (totalGridControl != null) {
                totalGridControl.LoadSetting(true);
                // The totals grid keeps the wrapper's own command bindings rather than the
                // handlers in this class.
                totalGridControl.AddCommandBindings();
            }
            this.itemGrid.Focus();
        }

        /// <summary>
        /// アンロード
        /// </summary>
        private void this_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clears the control's own bindings, not those on itemGrid; AddCommandBindings
            // replaces the grid's bindings on the next load.
            this.InputBindings.Clear();
            this.CommandBindings.Clear();
        }

        /// <summary>
        /// ビューモデルのプロパティ変更イベント
        /// </summary>
        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change named this is treated as a whole-model change: the DataContext is detached
            // and reattached so every binding re-reads, and then both grids are rebuilt.
            if (e.PropertyName == "this") {
                System.Windows.Controls.ListBox listBox = this.floorListBox;
                ListBoxItem container = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
                // Reassigning DataContext can regenerate the floor list's item containers and drop
                // their focus, so whether the selected item had focus is captured first.
                bool keepFocus = false;
                if (container != null) {
                    keepFocus = container.IsFocused;
                }
                object dataContext = this.DataContext;
                // Setting null and then the same object makes the dependency property actually
                // change; assigning the same reference once would raise no change.
                this.DataContext = null;
                this.DataContext = dataContext;
                UpdateGrid();
                UpdateTotalGrid();
                if (keepFocus) {
                    // UpdateLayout makes the list generate the new container, so ContainerFromItem
                    // can find it. Without it the lookup can return null and focus would not be
                    // restored.
                    listBox.UpdateLayout();
                    ListBoxItem container2 = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
                    if (container2 != null) {
                        container2.Focus();
                    } 
                }
            }
            else if (e.PropertyName == "TotalGrid") {
                // A TotalGrid change rebuilds only the totals grid, leaving the item grid and its
                // cell update state untouched.
                UpdateTotalGrid();
            }
        }

        /// <summary>
        /// グリッドとコマンドを紐付ける
        /// </summary>
        private void AddCommandBindings()
        {
            var grid = this.itemGrid;

            // Clearing first keeps one binding per command across repeated Loaded calls.
            grid.CommandBindings.Clear();

            grid.CommandBindings.Add(new CommandBinding(EditCommands.Cut, cut_Executed, cut_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Copy, copy_Executed, copy_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Paste, paste_Executed, paste_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Insert, insert_Exexuted, insert_CanExecute));
            // Delete uses the wrapper's CanExecute directly, so unlike cut, copy, paste and clear
            // it is not gated by IsNoAffiliation.
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Delete, delete_Executed, gridControl.delete_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.Clear, clear_Executed, clear_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.InsertAbove, insertAbove_Executed, insertAbove_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(EditCommands.InsertBelow, insertBelow_Executed, insertBelow_CanExecute));
            // CopyGrid and SelectAll are handled entirely by the wrapper and the base class.
            grid.CommandBindings.Add(new CommandBinding(EditCommands.CopyGrid, gridControl.copyGrid_Executed, gridControl.copyGrid_CanExecute));

            grid.CommandBindings.Add(new CommandBinding(EditCommands.SelectAll, GridControlBase.selectAll_Executed, GridControlBase.selectAll_CanExecute));

        }

        /// <summary>
        /// Cut is offered only for a non-empty selection in which no selected row lacks
        /// affiliation; past that gate, the wrapper decides.
        /// </summary>
        private void cut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GcSpreadGrid grid = sender as GcSpreadGrid;
            if (grid.SelectedRanges.Any())
            {
                // Returning leaves e.CanExecute at its WPF default of false, so the command stays
                // disabled for such selections.
                if (IsNoAffiliation(grid)) return;

                gridControl.cut_CanExecute(sender, e);
            }
        }

        /// <summary>
        /// Cut copies first, then either deletes whole design rows (for row or cell selections) or
        /// changes the selected cell values. All of this runs under a wait cursor that finally
        /// restores.
        /// </summary>
        private void cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try {
                GcSpreadGrid grid = sender as GcSpreadGrid;
                if (grid.SelectedRanges.Any())
                {
                    // The clipboard is filled before anything is removed, so the copied rows still
                    // hold their values.
                    CopyExecute(grid);
                    var ranges = GridTools.ToCellRanges(grid);
                    var cells = new EditGridControl<VDesignViewModel.VDesign>.ChangeCells(this.gridControl);
                    // If the wrapper reports the ranges as not editable, nothing is removed, but
                    // the copy above has already happened.
                    bool editable = this.gridControl.CanSetCellValue(grid, ranges);
                    if (editable)
                    {
                        // Row and cell selections delete rows; other selection types, such as
                        // columns, fall through to a cell-value change.
                        if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Row | CellRangeType.Cell)
                            || GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Cell))
                        {
                            // Only the first range is processed. With rows 3 to 5 selected,
                            // DeleteRowExecuted is called with 3, 4 and 5 in that order.
                            CellRange range = GridTools.ToCellRanges(grid).FirstOrDefault();
                            gridControl.RecordGridOperation.StartRecord(gridControl.GridFunctionConstants.CellCut);
                            for (int i = range.Row; i < range.Row + range.RowCount; i++)
                            {
                                vm.ItemGrid.DeleteRowExecuted(i);
                            }
                            // StopRecord closes the operation opened above, so the deletions form
                            // one step under the CellCut label.
                            gridControl.RecordGridOperation.StopRecord(true);

                            // Project.Current.Update runs before Redraw, in the same order as the
                            // delete and clear handlers.
                            Project.Current.Update();
                            vm.ItemGrid.Redraw();
                        }
                        else
                        {
                            // The wrapper applies the change to the cut ranges, given the editable
                            // flag and the CellCut label.
                            cells.ChangeCellValue(grid, ranges, true, editable, gridControl.GridFunctionConstants.CellCut);
                        }
                    }
                }
            } finally {
                Mouse.OverrideCursor = cursor;
            }
        }

        /// <summary>
        /// Same gate as cut: copy is disabled when any selected row lacks affiliation.
        /// </summary>
        private void copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GcSpreadGrid grid = sender as GcSpreadGrid;
            if (grid.SelectedRanges.Any())
            {
                if (IsNoAffiliation(grid)) return;

                gridControl.copy_CanExecute(sender, e);
            }
        }

        /// <summary>
        /// Copy writes the clipboard through CopyExecute under a wait cursor.
        /// </summary>
        private void copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            GcSpreadGrid grid = sender as GcSpreadGrid;
            CopyExecute(grid);

            Mouse.OverrideCursor = cursor;
        }

        /// <summary>
        /// Same affiliation gate as cut and copy, then the wrapper's paste check.
        /// </summary>
        private void paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GcSpreadGrid grid = sender as GcSpreadGrid;
            if (grid.SelectedRanges.Any())
            {
                if (IsNoAffiliation(grid)) return;

                gridControl.paste_CanExecute(sender, e);
            }
        }

        /// <summary>
        /// Paste has two paths. JSON rows written by CopyExecute replace the System of each target
        /// row; any other clipboard content is pasted by the grid as cell values. Both paths check
        /// that no room would end up with a duplicate app number.
        /// </summary>
        private void paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try {
                GcSpreadGrid grid = sender as GcSpreadGrid;
                DataObject data = (DataObject) Clipboard.GetDataObject();
                if (data != null)
                {
                    // Builds one (room Uid, app type display name, app number) entry per row item
                    // that has a Room. A missing System counts as VAppTypes.None with a null
                    // number. These entries are later overwritten by grid row index and checked
                    // for duplicates.
                    List<Tuple<Guid, string, string>> appInfos = this.vm.ItemGrid.RowItems.Where(item => item.Room != null)
                        .Select(item => new Tuple<Guid, string, string>( item.Room.Uid, item.System == null ? VAppTypes.None.DisplayName() : item.System.AppType.DisplayName(), item.System?.AppNumber)).ToList();

                    // The full type name of the row list is the clipboard format CopyExecute uses
                    // for row JSON, so its presence means the clipboard holds rows copied from
                    // this grid.
                    string rowFormat = typeof(List<VDesignViewModel.VDesign>).FullName;
                    if (data.GetDataPresent(rowFormat))
                    {
                        CellRange range = GridTools.ToCellRanges(grid).FirstOrDefault();

                        if (range != null)
                        {
                            object row = data.GetData(rowFormat);
                            // Deserialises the copied rows; their System objects are what gets
                            // pasted.
                            List<VDesignViewModel.VDesign> copyItems = EntityBase.DeserializeJsonString<List<VDesignViewModel.VDesign>>(row.ToString());
                            int pasteCount = 0;
                            // pasteCount is how many times the copied block is repeated over the
                            // target, as computed by GetPasteCount from the copied and selected
                            // row counts.
                            gridControl.GetPasteCount(copyItems.Count, range.RowCount, out pasteCount);
                            // Rows at or beyond the edition's maximum room count are never pasted
                            // into.
                            int roomCount = EditionManager.GetMaxRoomCount(Root.EditionMode);

                            // The first pass only simulates the paste on appInfos. For 2 copied
                            // rows, pasteCount 3 and start row 4, entries 4 and 5, then 6 and 7,
                            // then 8 and 9 take the copied rows' type and number.
                            for (int pasteClount = 0; pasteClount < pasteCount; pasteClount++)
                            {
                                int rowIdx = range.Row + pasteClount * copyItems.Count;
                                VDesignViewModel.VDesign rowItem = vm.ItemGrid.GetRowItem(rowIdx);
                                if (rowItem != null)
                                {
                                    // Stops at the end of the copied block, the room limit, or the
                                    // end of appInfos, whichever comes first.
                                    for(int i = 0; i < copyItems.Count && rowIdx < roomCount && rowIdx < appInfos.Count; rowIdx++, i++)
                                    {
                                        VDesignViewModel.VDesign copyRowItem = copyItems[i];
                                        appInfos[rowIdx] = new Tuple<Guid, string, string>(appInfos[rowIdx].Item1, copyRowItem.System == null ? VAppTypes.None.DisplayName() : copyRowItem.System.AppType.DisplayName(), copyRowItem.System?.AppNumber);
                                    }
                                }
                            }
                            // Rows without an app number are ignored. Two remaining entries with
                            // the same room, type and number are equal tuples, so Distinct shrinks
                            // the count and the paste is refused before anything changes.
                            var existAppInfos = appInfos.Where(item => !string.IsNullOrEmpty(item.Item3.ConvertToString())); ;
                            var distinctAppInfos = existAppInfos.Distinct();
                            if (existAppInfos.Count() != distinctAppInfos.Count())
                            {
                                vm.ItemGrid.ShowAppNumberError();
                                // This return comes before the recorder starts and before the grid
                                // is unprotected, so nothing needs undoing.
                                return;
                            }

                            // The second pass applies the paste inside one PasteRow record with
                            // the grid unprotected.
                            gridControl.RecordGridOperation.StartRecord(gridControl.GridFunctionConstants.PasteRow);
                            grid.Protected = false;
                            for (int pasteClount = 0; pasteClount < pasteCount; pasteClount++)
                            {
                                // Walks the same target rows as the first pass, limited by
                                // roomCount but not by the length of appInfos.
                                for (int rowIdx = range.Row + pasteClount * copyItems.Count, i = 0; i < copyItems.Count && rowIdx < roomCount; rowIdx++, i++)
                                {
                                    VDesignViewModel.VDesign copyRowItem = copyItems[i] == null? null: copyItems[i];
                                    VDesignViewModel.VDesign rowItem = vm.ItemGrid.GetRowItem(rowIdx);
                                    if (rowItem != null) {
                                        VAppTypes appType = copyRowItem.System == null ? VAppTypes.None : copyRowItem.System.AppType;
                                        // Only affiliated rows whose room accepts the new app type
                                        // are changed; all other rows keep their System.
                                        if (rowItem.IsAffiliation && VSystem.IsChangeAppType(rowItem.Room, appType))
                                        {
                                            if (copyRowItem.System == null)
                                            {
                                                // Pasting a row without a System clears both the
                                                // row's System and the design room's link to it.
                                                rowItem.System = null;
                                                rowItem.DesignRoom.VSystemUid = null;
                                            } else
                                            {
                                                // Only the clone assignment runs between PauseRecord
                                                // and ResumeRecord; the Systems.Add and VSystemUid
                                                // changes below happen outside the pause.
                                                Project.PauseRecord();
                                                rowItem.System = copyRowItem.System.DeepClone<VSystem>();
                                                Project.ResumeRecord();
                                                // If the copied system is not in the project's
                                                // Systems, or the row is not marked IsSameApp, the
                                                // clone becomes a new system: it gets a fresh Uid,
                                                // this row's room as target, and registration in
                                                // VContainer.Systems. Otherwise it keeps the source
                                                // Uid.
                                                if (!Project.Current.VContainer.Systems.Any(item => item.Uid == copyRowItem.System.Uid) || !copyRowItem.IsSameApp)
                                                {
                                                    rowItem.System.Uid = System.Guid.NewGuid();
                                                    rowItem.System.TargetRoomUid = rowItem.Room.Uid;
                                                    Project.Current.VContainer.Systems.Add(rowItem.System);
                                                }
                                                // In both cases the design room is pointed at the
                                                // pasted system's Uid.
                                                rowItem.DesignRoom.VSystemUid = rowItem.System.Uid;
                                            }
                                        }
                                    }
                                }
                            }
                            gridControl.RecordGridOperation.StopRecord(true);

                            // Selects the pasted rows in full. With 2 rows copied 3 times from row
                            // 8 of a 10-row grid, 8 + 6 is not below 10, so the count is clamped
                            // to 10 - 8 = 2.
                            CellRange cellRange = new CellRange(range.Row, -1, (range.Row + pasteCount * copyItems.Count) < grid.RowCount ? pasteCount * copyItems.Count : grid.RowCount - range.Row, -1);
                            grid.Select(cellRange, SelectionType.NewSelect);
                            
                            vm.ItemGrid.Redraw();
                            // Protection is restored after the redraw, closing the unprotected
                            // span opened before the second pass.
                            grid.Protected = true;
                        }
                    } else
                    {
                        // For plain text, the grid's own paste writes the values while protection
                        // is off; the rows' app entries are then rebuilt from what landed in the
                        // cells.
                        grid.Protected = false;
                        grid.EditCommands.Paste.Execute(grid);
                        bool editable = true;
                        var ranges = GridTools.ToCellRanges(grid);
                        // Ranges are read after the grid paste, so they describe the selection as
                        // the paste left it.
                        CellRange cellRange = ranges.FirstOrDefault();

                        //貼り付け用部屋情報作成
                        for(int i = cellRange.Column; i < cellRange.Column + cellRange.ColumnCount; i++)
                        {
                            // Entries are updated only when the pasted columns include column 7.
                            // Column 7's value becomes the app number and column 6's, the combo
                            // column set by SetComboBox, becomes the type name; the loop then
                            // stops.
                            if (i == 7)
                            {
                                for (int j = cellRange.Row; j < cellRange.Row + cellRange.RowCount && j < appInfos.Count; j++)
                                {
                                    VDesignViewModel.VDesign rowItem = vm.ItemGrid.GetRowItem(j);
                                    if (rowItem != null)
                                    {
                                        appInfos[j] = new Tuple<Guid, string, string>(appInfos[j].Item1, ConvertUtilities.ConvertToString(grid.Cells[j, i - 1].Value), ConvertUtilities.ConvertToString(grid.Cells[j, i].Value));
                                    }
                                }
                                break;
                            }
                        }
                        var existAppInfos = appInfos.Where(item => !string.IsNullOrEmpty(item.Item3.ConvertToString()));
                        var distinctAppInfos = existAppInfos.Distinct();
                        // A duplicate here does not return, because the pasted text is already in
                        // the grid. Instead editable is set to false and passed on to
                        // ChangeCellValue below.
                        if (existAppInfos.Count() != distinctAppInfos.Count())
                        {
                            vm.ItemGrid.ShowAppNumberError();
                            editable = false;
                        }

                        // RepairPastedCells runs on the pasted ranges before the editability
                        // check.
                        gridControl.RepairPastedCells(grid, ranges);
                        var cells = new EditGridControl<VDesignViewModel.VDesign>.ChangeCells(this.gridControl);
                        if (editable)
                        {
                            // The wrapper's paste check is consulted only when no duplicate was
                            // found.
                            editable = gridControl.CanPasteCellValue(grid, ranges);
                        }
                        // Passes false where cut passes true, and uses the CellPaste label.
                        cells.ChangeCellValue(grid, ranges, false, editable, gridControl.GridFunctionConstants.CellPaste);

                        grid.Protected = true;
                    }
                }
            } finally {
                Mouse.OverrideCursor = cursor;
            }
        }
        /// <summary>
        /// 挿入可能判定
        /// </summary>
        private void insert_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Insert is allowed only for row or cell selections whose first row is not row 0 and
            // is affiliated, and then only if CanInsert accepts the row above; otherwise
            // CanExecute stays false.
            GcSpreadGrid grid = sender as GcSpreadGrid;
            if (grid.SelectedRanges.Any())
            {
                if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Row | CellRangeType.Cell)
                    || GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Cell))
                {
                    var range = GridTools.ToCellRanges(grid).FirstOrDefault();
                    VDesignViewModel.VDesign rowItem = vm.ItemGrid.GetRowItem(range.Row);
                    // Example: a first selected row of 5 checks CanInsert on row 4, so the result
                    // depends on that preceding row's room, its ventilation and its design room
                    // count.
                    if (range.Row != 0 && rowItem.IsAffiliation){
                        e.CanExecute = this.CanInsert(grid, range.Row - 1);
                    }
                }
            }
        }

        /// <summary>
        /// 行の挿入
        /// </summary>
        private void insert_Exexuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Each selected range asks the view model to insert RowCount rows at its first row,
            // all inside one InsertRow record. The grid is then redrawn without the
            // Project.Current.Update that delete and clear perform.
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try {
                GcSpreadGrid grid = sender as GcSpreadGrid;
                if (grid.SelectedRanges.Any())
                {
                    gridControl.RecordGridOperation.StartRecord(gridControl.GridFunctionConstants.InsertRow);

                    foreach (CellRange range in GridTools.ToCellRanges(grid))
                    {
                        vm.ItemGrid.InsertExecuted(range.Row, range.RowCount);
                    }

                    gridControl.RecordGridOperation.StopRecord(true);
                    vm.ItemGrid.Redraw();
                    
                }
            } finally {
                Mouse.OverrideCursor = cursor;
            }
        }

        /// <summary>
        /// 行の削除
        /// </summary>
        private void delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Deletes every row of every selected range, whatever the selection type, as one
            // DeleteRow record, then updates the project and redraws.
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try {
                GcSpreadGrid grid = sender as GcSpreadGrid;
                if (grid.SelectedRanges.Any())
                {
                    gridControl.RecordGridOperation.StartRecord(gridControl.GridFunctionConstants.DeleteRow);
                    foreach (CellRange range in GridTools.ToCellRanges(grid))
                    {
                        // Indexes are passed in ascending order within each range, as in cut.
                        for (int i = range.Row; i < range.Row + range.RowCount; i++)
                        {
                            vm.ItemGrid.DeleteRowExecuted(i);
                        }
                    }
                    gridControl.RecordGridOperation.StopRecord(true);

                    Project.Current.Update();
                    vm.ItemGrid.Redraw();
                }
            } finally {
                Mouse.OverrideCursor = cursor;
            }
        }

        /// <summary>
        /// Same gate as cut and copy: clear is disabled when any selected row lacks affiliation.
        /// </summary>
        private void clear_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GcSpreadGrid grid = sender as GcSpreadGrid;
            if (grid.SelectedRanges.Any())
            {
                if (IsNoAffiliation(grid)) return;
                gridControl.clear_CanExecute(sender, e);
            }
        }

        /// <summary>
        /// Row and cell selections clear whole rows through the view model in one ClearRow record,
        /// while other selection types go to the wrapper's cell clear. The wait cursor covers only
        /// the row path.
        /// </summary>
        private void clear_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GcSpreadGrid grid = sender as GcSpreadGrid;
            if (grid.SelectedRanges.Any())
            {
                if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Row | CellRangeType.Cell)
                    || GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Cell))
                {
                    Cursor cursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = Cursors.Wait;
                    try {
                        gridControl.RecordGridOperation.StartRecord(gridControl.GridFunctionConstants.ClearRow);

                        foreach (CellRange range in GridTools.ToCellRanges(grid))
                        {
                            for (int i = range.Row; i < range.Row + range.RowCount; i++)
                            {
                                vm.ItemGrid.ClearRowExecuted(i);
                            }
                        }

                        gridControl.RecordGridOperation.StopRecord(true);

                        Project.Current.Update();
                        vm.ItemGrid.Redraw();
                    } finally {
                        Mouse.OverrideCursor = cursor;
                    }
                }
                else
                {
                    gridControl.clear_Executed(sender, e);
                }

            }
        }

        /// <summary>
        /// 機器の上に挿入可能判定
        /// </summary>
        private void insertAbove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike insert, this checks the first selected row itself, so row 0 is allowed; with
            // no range the command stays disabled.
            GcSpreadGrid grid = sender as GcSpreadGrid;
            CellRange range = GridTools.ToCellRanges(grid).FirstOrDefault();
            if (range != null)
            {
                e.CanExecute = CanInsert(grid, range.Row);
            }
        }

        /// <summary>
        /// 機器の上に挿入
        /// </summary>
        private void insertAbove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try {
                GcSpreadGrid grid = sender as GcSpreadGrid;
                if (grid.SelectedRanges.Any())
                {
                    // One InsertAbove record covers the inserts for every selected range.
                    gridControl.RecordGridOperation.StartRecord(gridControl.GridFunctionConstants.InsertAbove);

                    foreach (CellRange range in GridTools.ToCellRanges(grid))
                    {
                        vm.ItemGrid.InsertAboveExecuted(range.Row, range.RowCount);
                    }

                    gridControl.RecordGridOperation.StopRecord(true);
                    vm.ItemGrid.Redraw();
                }
            } finally {
                Mouse.OverrideCursor = cursor;
            }
        }

        /// <summary>
        /// 機器の下に挿入可能判定
        /// </summary>
        private void insertBelow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same rule as insert-above, applied to the first selected row.
            GcSpreadGrid grid = sender as GcSpreadGrid;
            CellRange range = GridTools.ToCellRanges(grid).FirstOrDefault();
            if (range != null)
            {
                e.CanExecute = this.CanInsert(grid, range.Row);
            }
        }

        /// <summary>
        /// 機器の下に挿入
        /// </summary>
        private void insertBelow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try {
                GcSpreadGrid grid = sender as GcSpreadGrid;
                if (grid.SelectedRanges.Any())
                {
                    // One InsertBelow record covers the inserts for every selected range.
                    gridControl.RecordGridOperation.StartRecord(gridControl.GridFunctionConstants.InsertBelow);

                    foreach (CellRange range in GridTools.ToCellRanges(grid))
                    {
                        vm.ItemGrid.InsertBelowExecuted(range.Row, range.RowCount);
                    }

                    gridControl.RecordGridOperation.StopRecord(true);
                    vm.ItemGrid.Redraw();
                }
            } finally {
                Mouse.OverrideCursor = cursor;
            }
        }

        /// <summary>
        /// Fires when the visible cell area changes, such as on scrolling; only newly visible cells
        /// not yet flagged in GridCellUpdateState get written.
        /// </summary>
        private void grid_ViewCellChanged(object sender, GcSpreadGridEx.ViewCellChangedEventArgs e)
        {
            this.UpdateGridCells(e.ViewCellRanges);
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // Blocks on a MessageBox built from the message's text, caption, buttons and icon, and
            // stores the pressed button in e.Result for the view model to read.
            e.Result = System.Windows.MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        /// <summary>
        /// グリッドの列を更新
        /// </summary>
        private void UpdateGridColumns()
        {
            // Applies each column's visibility from the view model. If there are rows, it then
            // moves the view model's cursor before asking the wrapper for the new active cell.
            var grid = this.itemGrid;

            int columnCount = grid.ColumnCount;
            Belnedex.Seacd.ViewModel.VDesignViewModel.VDesignGrid vmGrid = this.vm.ItemGrid;
            for (int i = 0; i < columnCount; i++)
            {
                grid.Columns[i].IsVisible = vmGrid.GetColumnsIsVisible(i);
            }
            if (grid.RowCount > 0)
            {
                vmGrid.MoveCursor();
                grid.ActiveCellPosition = gridControl.GetNewActiveCellPosition();
            }
        }

        /// <summary>
        /// グリッドを更新
        /// </summary>
        private void UpdateGrid()
        {
            var grid = this.itemGrid;
            // If a plugin's CallCanExecute returns false for this method, the grid is left as it
            // is.
            if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), this, grid)) return;

            this.UpdateGridColumns();

            // The active cell and selection are saved before the row count is reset, and are put
            // back only when the new count is above zero.
            CellPosition cellPosition = grid.ActiveCellPosition;
            ReadOnlyCollection<CellRange> ranges = grid.SelectedRanges;
            // Going through 0 makes the row count change even when the model's count equals the
            // old one.
            grid.RowCount = 0;
            grid.RowCount = this.vm.ItemGrid.RowCount;
            if (grid.RowCount > 0)
            {
                gridControl.SetCellPosition(cellPosition, ranges);
            }
            // Any exception from UpdateLayout is swallowed, so the refresh continues.
            try
            {
                grid.UpdateLayout();
            }
            catch {
            }
            // Clearing the state marks every cell stale. Only the ranges visible now are filled
            // below; the rest fill on later ViewCellChanged events.
            gridControl.GridCellUpdateState.Clear();
            var cellRanges = GcSpreadGridEx.GetViewCellRanges(grid);

            // Combo box lists are set for every row, visible or not, before any cell values are
            // written.
            this.SetComboBox();
            this.UpdateGridCells(cellRanges);
        }

        /// <summary>
        /// Writes the value, lock state and background of each unflagged cell in the ranges, then
        /// flags it, so each cell is written once per rebuild. Example: a range spanning 3 rows and
        /// 4 columns visits 12 cells.
        /// </summary>
        private void UpdateGridCells(IEnumerable<CellRange> cellRanges) {
            foreach (CellRange range in cellRanges)
            {
                for (int row = range.Row; row < range.Row + range.RowCount; row++)
                {
                    for (int column = range.Column; column < range.Column + range.ColumnCount; column++)
                    {
                        if (!gridControl.GridCellUpdateState.GetState(row, column))
                        {
                            gridControl.UpdateCellValue(row, column);
                            gridControl.SetCellLockedAndBackground(row, column);
                            gridControl.GridCellUpdateState.SetState(row, column);

                        }
                    }
                }
            }
        }

        private void SetComboBox()
        {
            var vmGrid = this.vm.ItemGrid;
            // Each row gets its own app type list from the view model in column 6, the column the
            // text paste reads as the type name.
            const int VA_CATEGORY_INDEX = 6;
            for (int j = 0; j < vmGrid.RowCount; j++)
            {
                IList<NameValuePair<VAppTypes>> vAppTypeList = vmGrid.GetVAppTypeList(j);
                gridControl.SetCellTypeComboBox(j, VA_CATEGORY_INDEX, vAppTypeList, ignoreCase: false, setCursor: false);
            }
        }


        /// <summary>
        /// Returns true when the selection is by rows or cells and any selected row has an item
        /// that is not affiliated. Column selections, and rows with no item, yield false.
        /// </summary>
        private bool IsNoAffiliation(GcSpreadGrid grid)
        {
            if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Row | CellRangeType.Cell)
                || GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Cell))
            {
                foreach (CellRange range in GridTools.ToCellRanges(grid))
                {
                    for (int i = range.Row; i < range.Row + range.RowCount; i++)
                    {
                        VDesignViewModel.VDesign rowItem = vm.ItemGrid.GetRowItem(i);
                        if (rowItem != null && !rowItem.IsAffiliation)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Puts the selection's text on the clipboard and, for row or cell selections, also the
        /// selected row items as JSON under the custom format that paste_Executed looks for.
        /// </summary>
        private void CopyExecute(GcSpreadGrid grid)
        {
            if (grid.SelectedRanges.Any())
            {
                DataObject dataObject = new DataObject();
                string selectedRangesText = gridControl.GetSelectedRangesText(grid);
                dataObject.SetData(DataFormats.Text, selectedRangesText);

                // 行選択 or セル選択
                if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Row | CellRangeType.Cell)
                    || GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.Cell))
                {
                    // The rows come from the view model's SelectedRowItemList, not directly from
                    // the grid ranges.
                    List<VDesignViewModel.VDesign> rowItems = vm.ItemGrid.SelectedRowItemList;
                    string json = EntityBase.SerializeJson(rowItems);
                    string rowFormat = typeof(List<VDesignViewModel.VDesign>).FullName;
                    dataObject.SetData(rowFormat, json);
                }

                // Clipboard exceptions are swallowed, so a failed copy shows no message.
                try
                {
                    Clipboard.Clear();
                    Clipboard.SetDataObject(dataObject);
                }
                catch {
                }
            }
        }

        /// <summary>
        /// A row accepts a new design row only when all of these hold: the selection is non-empty,
        /// the item is affiliated, the room's ventilation type is not 自然換気, and fewer than 10
        /// design rooms already link to that room. With 9 it returns true; with 10, false.
        /// </summary>
        private bool CanInsert(GcSpreadGrid grid, int row)
        {
            if (grid.SelectedRanges.Any())
            {
                VDesignViewModel.VDesign rowItem = vm.ItemGrid.GetRowItem(row);
                if (rowItem == null || !rowItem.IsAffiliation) return false;
                if (rowItem.Room.Ventilation.VentilationType == ModelConstants.VentilationTypes.自然換気) return false;
                if (Project.Current.VContainer.DesignRooms.Count(item => item.RoomUid == rowItem.Room.Uid) >= 10) return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the item grid, the totals grid has no column visibility step; only the cursor is
        /// moved when rows exist.
        /// </summary>
        private void UpdateTotalGridColumns()
        {
            GcSpreadGrid grid = this.totalGrid;
            VDesignViewModel.VDesignTotalGrid vmGrid = this.vm.TotalGrid;
            if (grid.RowCount > 0)
            {
                vmGrid.MoveCursor();
                grid.ActiveCellPosition = totalGridControl.GetNewActiveCellPosition();
            }
        }

        /// <summary>
        /// Same rebuild sequence as UpdateGrid, but for the totals grid and without combo boxes.
        /// Its cells fill only through this call, since ViewCellChanged is subscribed on itemGrid
        /// alone.
        /// </summary>
        private void UpdateTotalGrid()
        {
            GcSpreadGrid grid = this.totalGrid;
            if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), this, grid)) return;

            this.UpdateTotalGridColumns();

            CellPosition cellPosition = grid.ActiveCellPosition;
            ReadOnlyCollection<CellRange> ranges = grid.SelectedRanges;
            grid.RowCount = 0;
            grid.RowCount = this.vm.TotalGrid.RowCount;
            if (grid.RowCount > 0)
            {
                totalGridControl.SetCellPosition(cellPosition, ranges);
            }
            try
            {
                grid.UpdateLayout();
            }
            catch
            {
            }
            totalGridControl.GridCellUpdateState.Clear();
            var cellRanges = GcSpreadGridEx.GetViewCellRanges(grid);

            this.UpdateTotalGridCells(cellRanges);
        }

        /// <summary>
        /// Same once-per-rebuild fill as UpdateGridCells, using the totals wrapper's update state.
        /// </summary>
        private void UpdateTotalGridCells(IEnumerable<CellRange> cellRanges)
        {
            foreach (CellRange range in cellRanges)
            {
                for (int row = range.Row; row < range.Row + range.RowCount; row++)
                {
                    for (int column = range.Column; column < range.Column + range.ColumnCount; column++)
                    {
                        if (!totalGridControl.GridCellUpdateState.GetState(row, column))
                        {
                            totalGridControl.UpdateCellValue(row, column);
                            totalGridControl.SetCellLockedAndBackground(row, column);
                            totalGridControl.GridCellUpdateState.SetState(row, column);
                        }
                    }
                }
            }
        }
    }
}
