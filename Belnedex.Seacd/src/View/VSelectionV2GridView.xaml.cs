/*
 * Runs a GrapeCity SpreadGrid for ventilation appliance selection, bound to a
 * VSelectionV2GridViewModel. Grid events and routed commands go to an EditGridControl helper,
 * except cut, copy, paste and clear, which this view overrides where whole rows or system data
 * need extra rules. The first Loaded that has a DataContext takes the view model, builds the
 * helper and sets up events, combo boxes and the button command. Every Loaded rebuilds rows and
 * rebinds commands, and Unloaded clears bindings. Cell values are filled lazily: UpdateGrid resets
 * rows and per-cell update state, and only cells in view are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Windows.SpreadGrid;
using GrapeCity.Windows.SpreadGrid.Editors;
using Belnedex.CommonEntity;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.VSystem;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VSelectionV2GridView.xaml の相互作用ロジック
    /// </summary>
    public partial class VSelectionV2GridView : System.Windows.Controls.UserControl, IWorkView, IClearViewable
    {
        /// <summary>
        /// Set once, from DataContext, in the first Loaded where DataContext is non-null. Every
        /// handler that dereferences it depends on Loaded having run.
        /// </summary>
        private VSelectionV2GridViewModel vm;
        /// <summary>
        /// Helper for itemGrid that handles cell editing, default clipboard handling, undo
        /// recording and per-cell update state. It is created together with vm, so it is null
        /// whenever vm is null.
        /// </summary>
        public EditGridControl<VSelectionV2GridViewModel.VSelectionAppliance> gridControl;


        #region 初期化

        public VSelectionV2GridView()
        {
            InitializeComponent();
        }

        public void ClearView()
        {
            // Both fields are null until the first Loaded, so each is checked before use.
            if (this.vm != null)
            {
                this.vm.Initialize();
            }
            if (this.gridControl != null)
            {
                this.gridControl.MoveCellPositionToFirst();
            }
        }

        public void RefreshViewModel()
        {
            ((ViewModelBase)this.DataContext).Update();

            if (this.gridControl != null)
            {
                this.gridControl.LoadSetting(true);
            }
        }

        /// <summary>
        /// 画面呼び出しの際、コントロールを初期化
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            GcSpreadGridEx grid = this.itemGrid;

            // Initialization runs only on the first Loaded with a DataContext. Later Loaded events
            // skip it, so the subscriptions below are not added twice.
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (VSelectionV2GridViewModel)this.DataContext;
                this.vm.PropertyChanged += this.vm_PropertyChanged;
                this.vm.Messenger.ShowMessage += this.messenger_ShowMessage;

                // The helper wraps the grid and the view model's VApplianceGrid. It must exist
                // before AddEventHandler, because several grid events go straight to its methods.
                this.gridControl = new EditGridControl<VSelectionV2GridViewModel.VSelectionAppliance>(
                    grid, this.vm.VApplianceGrid, true);

                this.AddEventHandler(grid);

                this.gridControl.RecordGridOperation = new RecordGridOperation();

                // These labels are the names passed to StartRecord for undo/redo entries, for
                // example PasteRow in paste_Executed and ClearRow in clear_Executed.
                this.gridControl.GridFunctionConstants = new GridFunctionConstants
                {
                    CellEdit = "換気機器選定: セル編集",
                    CellClear = "換気機器選定: セルクリア",
                    CellCut = "換気機器選定: セル切り取り",
                    CellPaste = "換気機器選定: セル貼り付け",
                    CellDragFill = "換気機器選定: オートフィル",
                    ClearRow = "換気機器選定: 行クリア",
                    PasteRow = "換気機器選定: 行貼り付け",
                    PasteSelectionAppliance = "換気機器選定: 選定機器の貼り付け",
                };

                // SetComboBox2 gives columns 35–38 empty item lists. grid_ComboBoxDropDownOpened
                // supplies their real items each time a drop-down opens.
                this.SetComboBox2();
                this.SetButtonCommand();
            }

            // Rows are rebuilt on every Loaded, not only the first one.
            if (this.vm != null)
            {
                this.UpdateGrid();
            }

            if (this.gridControl != null)
            {
                this.gridControl.LoadSetting(true);

                grid.Focus();
                // Unloaded clears the control's own CommandBindings, so the bindings are added
                // again on each Loaded.
                this.AddCommandBindings();

                // Removing the handler before adding it keeps exactly one subscription across
                // repeated Loaded events.
                grid.ViewCellChanged -= this.grid_ViewCellChanged;
                grid.ViewCellChanged += this.grid_ViewCellChanged;
            }
        }

        /// <summary>
        /// 画面クローズ時、オブジェクト削除
        /// </summary>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.gridControl != null)
            {
                this.gridControl.UnloadSetting();

                // Only the control's own bindings are cleared here. The grid's bindings stay until
                // the next AddCommandBindings clears them.
                this.CommandBindings.Clear();
            }
        }

        /// <summary>
        /// spreadGrid操作イベントのハンドラを追加する
        /// </summary>
        /// <param name="grid"></param>
        public void AddEventHandler(GcSpreadGrid grid)
        {
            // Edit-start and edit-end go through this view's wrappers so the combo drop-down
            // handler can be attached and detached. The other events go directly to the helper. It
            // is called only from the first-time path in Loaded.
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

        /// <summary>
        /// コマンドをgridに登録する。
        /// </summary>
        private void AddCommandBindings()
        {
            GcSpreadGridEx grid = this.itemGrid;

            // Clearing first keeps the grid's bindings from piling up, since this runs on every
            // Loaded.
            grid.CommandBindings.Clear();
            // Each command uses this view's handler where the view adds row-level rules, and the
            // helper's handler otherwise.
            grid.CommandBindings.Add(new CommandBinding(Command.EditCommands.Cut, this.gridControl.cut_Executed, this.cut_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(Command.EditCommands.Copy, this.copy_Executed, this.gridControl.copy_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(Command.EditCommands.Paste, this.paste_Executed, this.paste_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(Command.EditCommands.Clear, this.clear_Executed, this.gridControl.clear_CanExecute));
            grid.CommandBindings.Add(new CommandBinding(Command.EditCommands.PasteSelectionAppliance, this.pasteSelectionAppliance_Executed, this.pasteSelectionAppliance_CanExecute));

            grid.CommandBindings.Add(new CommandBinding(Command.EditCommands.CopyGrid, this.gridControl.copyGrid_Executed, this.gridControl.copyGrid_CanExecute));

            // These two are bound on the UserControl, not the grid, so command sources anywhere
            // inside the control reach them, including the button cell in column 5.
            this.CommandBindings.Add(new CommandBinding(Command.ViewCommands.VSelection, this.vSelection_Executed, this.vSelection_CanExecute));
            this.CommandBindings.Add(new CommandBinding(Command.MasterDataCommands.AddUserVAppliance, this.addUserVAppliance_Executed, this.addUserVAppliance_CanExecute));

            // Select-all uses static handlers from GridControlBase.
            grid.CommandBindings.Add(new CommandBinding(Command.EditCommands.SelectAll, GridControlBase.selectAll_Executed, GridControlBase.selectAll_CanExecute));
        }
        #endregion 初期化

        #region イベントハンドラ
        /// <summary>
        /// viewModel操作イベントのハンドラ
        /// </summary>
        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // "this" is raised when the whole view model changed. DataContext is set to null and
            // back so every binding reads its source again.
            if (e.PropertyName == "this")
            {
                // DataContextを再設定するとフォーカスが消え
                // Aplication.Keybindingsが無効になるので、
                // 事前にフォーカスの有無をチェック
                var lb = this.floorListBox;
                bool isFocused = false;
                // The focus state of the selected floor container is read before the reset,
                // because the reset drops focus.
                var selectedLbi = lb.ItemContainerGenerator.ContainerFromItem(lb.SelectedItem) as ListBoxItem;
                if (selectedLbi != null) { isFocused = selectedLbi.IsFocused; }

                var dc = this.DataContext;
                this.DataContext = null;
                this.DataContext = dc;
                this.UpdateGrid();

                if (isFocused)
                {
                    // UpdateLayout makes the ListBox build containers for the rebound items.
                    // Without it, ContainerFromItem can return null right after the rebind.
                    lb.UpdateLayout();
                    var createdLbi = lb.ItemContainerGenerator.ContainerFromItem(lb.SelectedItem) as ListBoxItem;
                    if (createdLbi != null) { createdLbi.Focus(); }
                }
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridColumn)
            {
                // A column change only needs the grid rebuilt, not a full rebind.
                this.UpdateGrid();
            }
        }

        /// <summary>
        /// エラーメッセージ選択時の処理
        /// </summary>
        public void ErrorInfoSelected(ErrorInfo errorInfo)
        {
            var grid = this.itemGrid;
            // The view model maps the error to a grid row. That row is scrolled into view and made
            // active, the current active column is kept, then the row is redrawn and focus returns
            // to the grid.
            int row = this.vm.GetVSelectionApplianceRow(errorInfo);
            GridTools.GridShowRow(grid, row);
            grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition(row, grid.ActiveColumnIndex);
            this.vm.VApplianceGrid.RedrawRow();
            grid.Focus();
        }

        /// <summary>
        /// セル編集開始時のイベントハンドラ
        /// </summary>
        /// <remarks>セルをダブルクリックした時はCellEditEndingの前に発生する。</remarks>
        private void grid_EditElementShowing(object sender, EditElementShowingEventArgs e)
        {
            var grid = sender as GcSpreadGrid;
            // Only combo-box cells get the drop-down handler. grid_CellEditEnding removes it, so
            // repeated edits do not stack the same handler.
            if (grid.ActiveCell.InheritedCellType is ComboBoxCellType)
            {
                var ce = grid.EditElement as ComboBoxEditElement;
                if (ce != null)
                {
                    ce.DropDownOpened += this.grid_ComboBoxDropDownOpened;
                }
            }

            // The helper's own edit-start logic always runs after the combo setup.
            this.gridControl.grid_EditElementShowing(sender, e);
        }

        /// <summary>
        /// セル編集終了時のイベントハンドラ
        /// </summary>
        /// <remarks>セル編集状態からフォーカスを移動する時に発生する。</remarks>
        private void grid_CellEditEnding(object sender, SpreadCellEditEndingEventArgs e)
        {
            var grid = sender as GcSpreadGrid;
            // Undoes the subscription made in grid_EditElementShowing.
            if (grid.ActiveCell.InheritedCellType is ComboBoxCellType)
            {
                var ce = grid.EditElement as ComboBoxEditElement;
                if (ce != null)
                {
                    ce.DropDownOpened -= this.grid_ComboBoxDropDownOpened;
                }
            }

            this.gridControl.grid_CellEditEnding(sender, e);
        }

        /// <summary>
        /// Cutコマンドのため、行、列を選択した場合は切り取りできないようにする
        /// </summary>
        private void cut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var grid = sender as GcSpreadGrid;

            // With no selection, CanExecute is left at its default of false.
            if (grid.SelectedRanges.Any())
            {
                // Whole-row or whole-column selections can never be cut. Cell ranges fall through
                // to the helper's rule.
                if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.RowRange) || GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.ColumnRange))
                {
                    e.CanExecute = false;
                    return;
                }

                this.gridControl.cut_CanExecute(sender, e);
            }
        }

        /// <summary>
        /// 各ComboBoxの開く時のイベントハンドラ
        /// </summary>
        /// <remarks>表示可能な項目に絞る</remarks>
        private void grid_ComboBoxDropDownOpened(object sender, EventArgs e)
        {
            // The view model's active row and column pick the item list, not the sender.
            int row = this.vm.VApplianceGrid.ActiveRow;
            int col = this.vm.VApplianceGrid.ActiveColumn;

            IList<string> itemList;
            // Columns 35–38 map to spec keys L1–L4, and any other column keeps its items. For
            // example, opening column 37 on row 12 loads GetSpecItemList(L3, 12).
            switch (col)
            {
                case 35: itemList = this.vm.VApplianceGrid.GetSpecItemList(ApplianceSpecItemKeys.L1, row); break;
                case 36: itemList = this.vm.VApplianceGrid.GetSpecItemList(ApplianceSpecItemKeys.L2, row); break;
                case 37: itemList = this.vm.VApplianceGrid.GetSpecItemList(ApplianceSpecItemKeys.L3, row); break;
                case 38: itemList = this.vm.VApplianceGrid.GetSpecItemList(ApplianceSpecItemKeys.L4, row); break;
                default: return;
            }

            // 選択項目の置き換え時に値が失われるので一旦保持
            var cell = sender as ComboBoxEditElement;
            var lastvalue = cell.Text;

            cell.ItemsSource = itemList;
            // Puts the previous text back as the selection in the narrowed list.
            cell.SelectedValue = lastvalue;
        }

        /// <summary>
        /// Copyコマンドのため、MachineDataをクリップボードにコピー
        /// </summary>
        private void copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //　Waitカーソルに変更
            Cursor cursor = Mouse.OverrideCursor;
            // The previous override cursor, which may be null, is saved and restored after the
            // copy.
            Mouse.OverrideCursor = Cursors.Wait;

            var grid = sender as GcSpreadGrid;
            this.CopyExecute(grid);

            //　カーソルを戻す
            Mouse.OverrideCursor = cursor;
        }

        /// <summary>
        /// Pasteコマンドのため、対象部屋のない行を選択した場合は貼り付けできないようにする
        /// </summary>
        private void paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var grid = sender as GcSpreadGrid;

            // A whole-row or whole-column selection that contains a row without a target room
            // returns early, leaving CanExecute false. Otherwise the helper decides.
            if (grid.SelectedRanges.Any())
            {
                if (this.IsNoAffiliation(grid))
                {
                    return;
                }

                this.gridControl.paste_CanExecute(sender, e);
            }
        }

        /// <summary>
        /// Pasteコマンドのため、機種判別コードの処理
        /// </summary>
        private void paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //　Waitカーソルに変更
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            // The finally block restores the cursor on every exit, including the early return on a
            // duplicate system symbol.
            try
            {
                var grid = sender as GcSpreadGrid;
                // If the clipboard object is not a DataObject, the as-cast gives null and nothing
                // is pasted.
                var data = Clipboard.GetDataObject() as DataObject;

                //　対象部屋、系統種別、系統記号のリストを取る
                var targetRoomAndAppTypeList = this.vm.VApplianceGrid.RowItems.Where(item => item.VSystem.TargetRoomUid != null)
                .Select(item => new Tuple<Guid, VAppTypes, string>(item.VSystem.TargetRoomUid.Value, item.VSystem.AppType, item.VSystem.AppNumber)).ToList();

                // The tuple list holds one entry per row that has a target room, in row order. Its
                // indexes are used as grid row numbers to predict the result of the paste and
                // detect duplicates.
                if (data != null)
                {
                    //　クリップボードから貼り付けの処理
                    string typeName = typeof(List<VSelectionV2GridViewModel.VSelectionAppliance>).FullName;
                    // CopyExecute writes this custom format for whole-row or whole-column copies.
                    // Plain text is handled in the else branch.
                    if (data.GetDataPresent(typeName))
                    {
                        //　貼り付けする範囲を取る
                        var targetArea = GridTools.ToCellRanges(grid).FirstOrDefault();

                        if (targetArea != null)
                        {
                            var json = data.GetData(typeName);

                            var pasteDatas = EntityBase.DeserializeJsonString<List<VSelectionV2GridViewModel.VSelectionAppliance>>(json.ToString());

                            int rowCount;
                            // GetPasteCount sets how many times the copied block repeats over the
                            // target area. Repeat i starts at targetArea.Row + i × block size. For
                            // example, 2 copied rows with rowCount 3 from row 10 start at rows 10,
                            // 12 and 14.
                            this.gridControl.GetPasteCount(pasteDatas.Count, targetArea.RowCount, out rowCount);

                            // Rows at or beyond the edition's maximum room count, or beyond the
                            // tuple list, are left out of the prediction.
                            int maxVRoomCount = EditionManager.GetMaxRoomCount(Root.EditionMode);
                            for (int i = 0; i < rowCount; i++)
                            {
                                int row = targetArea.Row + i * pasteDatas.Count;
                                VSelectionV2GridViewModel.VSelectionAppliance rowData = this.vm.VApplianceGrid.GetRowItem(row);

                                // A repeat whose first row has no item is skipped in this
                                // prediction pass.
                                if (rowData != null)
                                {
                                    // Only the list changes in this pass: each copied row's system
                                    // symbol replaces the symbol at that position, and the row's
                                    // own room and system type are kept. The grid is not written
                                    // yet.
                                    for (int j = 0; j < pasteDatas.Count && row < maxVRoomCount && row < targetRoomAndAppTypeList.Count; row++, j++)
                                    {
                                        var copyData = pasteDatas[j];

                                        //　貼り付ける系統記号を反映する
                                        targetRoomAndAppTypeList[row] = new Tuple<Guid, VAppTypes, string>(
                                            targetRoomAndAppTypeList[row].Item1, targetRoomAndAppTypeList[row].Item2, copyData.VSystem.AppNumber);
                                    }
                                }
                            }

                            //　同じ部屋、系統種別、系統記号の重複をチェックする
                            var targetVRoomAndAppTypeList = targetRoomAndAppTypeList.Distinct();
                            // Distinct compares tuples by value. Two entries (roomA, type, "1")
                            // collapse to one, the counts differ (2 vs 1), and the paste is
                            // refused before any undo recording starts.
                            if (targetRoomAndAppTypeList.Count() != targetVRoomAndAppTypeList.Count())
                            {
                                //　同じ系統記号あった場合の処理
                                this.vm.VApplianceGrid.ShowAppNumberError();

                                return;
                            }

                            //　Undo/Redo履歴に開始
                            this.gridControl.RecordGridOperation.StartRecord(this.gridControl.GridFunctionConstants.PasteRow);

                            // Protection is lifted only while PasteRow writes each copied row into
                            // each repeat, and is set again afterwards.
                            grid.Protected = false;
                            for (int i = 0; i < rowCount; i++)
                            {
                                int row = targetArea.Row + i * pasteDatas.Count;

                                //　機種判別コードをコピー
                                for (int j = 0; j < pasteDatas.Count; j++)
                                {
                                    var copyData = pasteDatas[j] ?? null;

                                    //　貼り付け処理
                                    this.vm.VApplianceGrid.PasteRow(row, copyData);

                                    // The row advances once per copied item, so the repeats are
                                    // laid end to end.
                                    row++;
                                }
                            }

                            //　Undo/Redo履歴に終了
                            this.gridControl.RecordGridOperation.StopRecord(true);

                            //　Gridの範囲を選択範囲に設定し直す
                            CellRange cellRange = new CellRange(targetArea.Row, -1,
                                targetArea.Row + rowCount * pasteDatas.Count < grid.RowCount ? rowCount * pasteDatas.Count : grid.RowCount - targetArea.Row, -1);
                            // The selection is reset to whole rows (column -1), starting at the
                            // first target row. It covers rowCount × block rows, clipped at the
                            // grid end. For example, start 10 with 3×2 rows in a 13-row grid
                            // selects 3 rows.
                            grid.Select(cellRange, SelectionType.DataArea);

                            this.vm.VApplianceGrid.Redraw();
                            grid.Protected = true;
                            // Returning skips the plain-text branch.
                            return;
                        }
                    }
                    else if (data.GetDataPresent(DataFormats.Text))
                    {
                        // In the text branch the grid's built-in paste writes the cells first, and
                        // the checks below inspect the result.
                        grid.Protected = false;
                        grid.EditCommands.Paste.Execute(grid);

                        // success combines the duplicate-symbol check and the helper's
                        // CanPasteCellValue, and is passed to ChangeCellValue.
                        bool success = true;

                        // ここまでで自身のデータ形式やテキストデータからの貼り付けを実施済み
                        // 一部のデータでのみ実施する処理について更に対処

                        var cellRanges = GridTools.ToCellRanges(grid);

                        //　貼り付け終わったら、貼り付けられたTextから系統記号を取る
                        var targetArea = cellRanges.FirstOrDefault();

                        //　貼り付けられた系統記号を反映する
                        for (int col = targetArea.Column; col < targetArea.Column + targetArea.ColumnCount; col++)
                        {
                            // Only column 0, the system symbol, is read back. Once it falls inside
                            // the pasted range, its value is taken for every pasted row and the
                            // column loop stops.
                            if (col == 0)
                            {
                                // For example, text pasted over rows 3–5 and columns 0–2 replaces
                                // the symbols of list entries 3, 4 and 5 with the new cell values.
                                for (int row = targetArea.Row; row < targetArea.Row + targetArea.RowCount && row < targetRoomAndAppTypeList.Count; row++)
                                {
                                    VSelectionV2GridViewModel.VSelectionAppliance rowData = this.vm.VApplianceGrid.GetRowItem(row);

                                    //　セルの系統記号をリストに反映する
                                    if (rowData != null)
                                    {
                                        targetRoomAndAppTypeList[row] = new Tuple<Guid, VAppTypes, string>(
                                            targetRoomAndAppTypeList[row].Item1, targetRoomAndAppTypeList[row].Item2, ConvertUtilities.ConvertToString(grid.Cells[row, col].Value));
                                    }
                                }
                                break;
                            }
                        }

                        //　同じ系統記号がないかチェックする
                        var uniqueVRoomAndAppTypeList = targetRoomAndAppTypeList.Distinct();
                        // This is the same duplicate test as the custom-format branch. Here the
                        // cells are already pasted, so a failure is passed to ChangeCellValue as
                        // success=false instead of returning.
                        if (targetRoomAndAppTypeList.Count() != uniqueVRoomAndAppTypeList.Count())
                        {
                            this.vm.VApplianceGrid.ShowAppNumberError();
                            success = false;
                        }

                        // RepairPastedCells runs on every text paste, before the change is
                        // committed.
                        this.gridControl.RepairPastedCells(grid, cellRanges);
                        var changeCells = new EditGridControl<VSelectionV2GridViewModel.VSelectionAppliance>.ChangeCells(this.gridControl);
                        if (success)
                        {
                            success = this.gridControl.CanPasteCellValue(grid, cellRanges);
                        }
                        // The helper commits the change with the success flag and the CellPaste
                        // label for undo/redo.
                        changeCells.ChangeCellValue(grid, cellRanges, false, success, this.gridControl.GridFunctionConstants.CellPaste);

                        grid.Protected = true;
                    }
                }
            }
            finally
            {
                //　綺麗に戻す
                Mouse.OverrideCursor = cursor;
            }
        }

        /// <summary>
        /// Clearのため、選定機器のない行を選択した場合クリアできないように設定する
        /// </summary>
        private void clear_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var grid = sender as GcSpreadGrid;

            // For whole-row or whole-column selections, any row that has an item but no
            // ApplianceInfo returns early, leaving Clear disabled. Cell selections go straight to
            // the helper.
            if (grid.SelectedRanges.Any())
            {
                //　行、列選択の時、選定機器のない行を除いて処理をする
                if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.RowRange) || GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.ColumnRange))
                {
                    foreach (var cellRange in GridTools.ToCellRanges(grid))
                    {
                        for(int row = cellRange.Row; row < cellRange.Row + cellRange.RowCount; row++)
                        {
                            var rowData = this.vm.VApplianceGrid.GetRowItem(row);
                            if(rowData != null && rowData.ApplianceInfo == null)
                            {
                                return;
                            }
                        }
                    }
                }

                this.gridControl.clear_CanExecute(sender, e);
            }
        }

        /// <summary>
        /// Clearのため、行を選択して選択機器情報をクリアする
        /// </summary>
        private void clear_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // For whole-row or whole-column selections, the selected appliances are cleared
            // through the view model instead of clearing cell values.
            var grid = sender as GcSpreadGrid;

            //　行、列を選択した時ClearApplianceする
            if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.RowRange) || GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.ColumnRange))
            {
                //　Waitカーソルに変更
                Cursor cursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                //　Undo/Redo履歴に開始
                this.gridControl.RecordGridOperation.StartRecord(this.gridControl.GridFunctionConstants.ClearRow);

                // ClearAppliance's boolean result is passed to StopRecord as the outcome of the
                // ClearRow recording.
                this.gridControl.RecordGridOperation.StopRecord(this.vm.VApplianceGrid.ClearAppliance());

                //　再描画
                this.vm.VApplianceGrid.Redraw();

                //　カーソルを戻す
                Mouse.OverrideCursor = cursor;

                // Returning skips the helper's cell-level clear.
                return;
            }

            //　Clear処理
            this.gridControl.clear_Executed(sender, e);
        }

        /// <summary>
        /// PasteSelectionApplianceのため、貼り付け先の行と系統種別を比較して、OKかNGか判定する
        /// </summary>
        private void pasteSelectionAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var grid = sender as GcSpreadGrid;

            if (grid.SelectedRanges.Any())
            {
                //　クリップボードから値を取る
                var pasteDatas = this.GetCopyVSelectionApplianceList();

                //　クリップボードに値がない場合貼り付けを押しても無効
                if (pasteDatas == null)
                {
                    e.CanExecute = false;

                    return;
                }

                // Only the first selected range is checked against the copied system types.
                var targetArea = GridTools.ToCellRanges(grid).FirstOrDefault();

                //　系統種別が一致する場合のみ貼り付け可能
                e.CanExecute = this.IsCheckAppType(grid, targetArea, pasteDatas);
            }
        }

        /// <summary>
        /// PasteSelectionApplianceのため、クリップボードから取ったデータを一括貼り付ける
        /// </summary>
        private void pasteSelectionAppliance_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //　クリップボードから値を取る
            var pasteDatas = this.GetCopyVSelectionApplianceList();

            //　クリップボードに値がない場合本処理に入らない
            if (pasteDatas == null)
            {
                // The system-type match is checked only in pasteSelectionAppliance_CanExecute, not
                // here.
                return;
            }

            //　Waitカーソルに変更
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            //　Undo/Redo履歴に開始
            this.gridControl.RecordGridOperation.StartRecord(this.gridControl.GridFunctionConstants.PasteSelectionAppliance);

            var grid = sender as GcSpreadGrid;
            // Only the first selected range is used, with the same repeat layout as the row paste.
            var targetArea = GridTools.ToCellRanges(grid).FirstOrDefault();

            int rowCount;
            this.gridControl.GetPasteCount(pasteDatas.Count, targetArea.RowCount, out rowCount);

            for (int i = 0; i < rowCount; i++)
            {
                int row = targetArea.Row + i * pasteDatas.Count;

                //　機種判別コードをコピー
                for (int j = 0; j < pasteDatas.Count; j++)
                {
                    // break leaves only the inner loop. Each later repeat also starts past the
                    // end, so it stops at once.
                    if (row >= grid.RowCount)
                    {
                        break;
                    }

                    // PasteAppliance applies copied item j to the target row's item.
                    var rowData = this.vm.VApplianceGrid.GetRowItem(row);

                    //　貼り付け処理
                    this.vm.VApplianceGrid.PasteAppliance(pasteDatas[j], rowData);

                    row++;
                }
            }

            //　Undo/Redo履歴に終了
            this.gridControl.RecordGridOperation.StopRecord(true);

            //　Gridの範囲を選択範囲に設定し直す
            CellRange cellRange = new CellRange(targetArea.Row, -1,
                targetArea.Row + rowCount * pasteDatas.Count < grid.RowCount ? rowCount * pasteDatas.Count : grid.RowCount - targetArea.Row, -1);
            grid.Select(cellRange, SelectionType.DataArea);

            //　綺麗に戻す
            this.vm.VApplianceGrid.Redraw();
            Mouse.OverrideCursor = cursor;
        }

        /// <summary>
        /// vSelectionのコマンド処理
        /// </summary>
        private void vSelection_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // VSelection is always enabled.
            e.CanExecute = true;
        }

        /// <summary>
        /// vSelectionのコマンド処理
        /// </summary>
        private void vSelection_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Reached from the button cell in column 5, which SetButtonCommand bound to this
            // command.
            this.vm.VSelectionViewExecute();
        }

        /// <summary>
        /// 換気機器選定に機器をマスタに追加するのコマンドの処理
        /// </summary>
        private void addUserVAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Whether an appliance can be added to the master data is decided by the view model.
            e.CanExecute = this.vm.AddUserVApplianceCanExecuted();
        }

         /// <summary>
        /// 換気機器選定に機器をマスタに追加するのコマンドの処理
        /// </summary>
        private void addUserVAppliance_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.AddUserVApplianceViewExecute();
        }

        /// <summary>
        /// セルが表示された時のイベントハンドラ
        /// </summary>
        private void grid_ViewCellChanged(object sender, GcSpreadGridEx.ViewCellChangedEventArgs e)
        {
            // Fills cells that scroll into view. Cells already marked in GridCellUpdateState are
            // skipped.
            this.UpdateGridCells(e.ViewCellRanges);
        }

        /// <summary>
        /// MessengerのShowMessageイベントに対するイベントハンドラ
        /// </summary>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The user's choice is written to e.Result so the code raising the message can read
            // it.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
        #endregion イベントハンドラ

        #region privateプロパティ        
        /// <summary>
        /// グリッドの表示するカラムを更新
        /// </summary>
        private void UpdateGridColumns()
        {
            GcSpreadGridEx grid = this.itemGrid;
            int columnCount = grid.ColumnCount;
            var g = this.vm.VApplianceGrid;
            for (int i = 0; i < columnCount; i++)
            {
                // The view model decides the visibility of each column by index.
                grid.Columns[i].IsVisible = g.GetColumnsIsVisible(i);
            }
            // With rows present, the view model moves its cursor first, and the helper derives the
            // new active cell from it.
            if (grid.RowCount > 0)
            {
                g.MoveCursor();
                grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition();
            }
        }

        /// <summary>
        /// グリッドを更新
        /// </summary>
        private void UpdateGrid()
        {
            var grid = this.itemGrid;
            // The plugin manager is asked whether this method may run, with the view and grid as
            // arguments. A false result skips the whole refresh.
            if (BelnedexFw.Common.PluginManager.Current.CallCanExecute(System.Reflection.MethodBase.GetCurrentMethod(), this, grid) == false) return;

            this.UpdateGridColumns();

            // 行削除前にセル座標を保持
            var cellPos = grid.ActiveCellPosition;
            // The selected ranges are saved along with the active cell, because clearing the rows
            // loses both.
            var ranges = grid.SelectedRanges;
            // Setting RowCount to zero before the real count makes every row be recreated, even
            // when the count is unchanged.
            grid.RowCount = 0;
            grid.RowCount = this.vm.VApplianceGrid.RowCount;
            if (grid.RowCount > 0)
            {
                this.gridControl.SetCellPosition(cellPos, ranges);
            }

            grid.UpdateLayout();

            // Clearing the update state marks every cell stale. UpdateGridCells fills the visible
            // cells now, and grid_ViewCellChanged fills the rest as they appear.
            this.gridControl.GridCellUpdateState.Clear();

            var cellRanges = GcSpreadGridEx.GetViewCellRanges(grid);
            // Column 4's combo items are taken again from the view model on every refresh.
            this.SetComboBox();
            this.UpdateGridCells(cellRanges);
        }

        /// <summary>
        /// グリッドの表示部分の値を更新
        /// </summary>
        private void UpdateGridCells(IEnumerable<CellRange> cellRanges)
        {
            // Each unmarked cell gets its value, its cell-type text when the view model reports a
            // changed type, and its locking and background. It is then marked so later scroll
            // events skip it.
            foreach (var cellRange in cellRanges)
            {
                for (int i = cellRange.Row; i < cellRange.Row + cellRange.RowCount; i++)
                {
                    for (int j = cellRange.Column; j < cellRange.Column + cellRange.ColumnCount; j++)
                    {
                        if (!this.gridControl.GridCellUpdateState.GetState(i, j))
                        {
                            this.gridControl.UpdateCellValue(i, j, null);

                            bool cellTypeIsChanged = this.vm.VApplianceGrid.GetCellTypeIsChanged(i, j);
                            this.gridControl.OverWriteCellTypeText(i, j, cellTypeIsChanged);
                            this.gridControl.SetCellLockedAndBackground(i, j);

                            //　系統記号
                            if (j == 0)
                            {
                                // Column 0 then gets a background from the view model, replacing
                                // the one just set by SetCellLockedAndBackground.
                                this.itemGrid[i, j].Background = this.vm.VApplianceGrid.GetBackMachineNumberground(i);
                            }

                            this.gridControl.GridCellUpdateState.SetState(i, j);
                        }
                    }
                }
            }
        }

        private void SetComboBox()
        {
            int col = 4;  // 居室
            IList<ApplianceLocation> itemList = this.vm.VApplianceGrid.GetApplianceLocationList();
            this.gridControl.SetColumnCellTypeComboBox(col, itemList, false, false);            
        }

        private void SetComboBox2()
        {
            var itemList = new List<string>();
            // One empty list is shared by the four columns. grid_ComboBoxDropDownOpened replaces
            // each editor's ItemsSource when it opens.
            this.gridControl.SetColumnCellTypeComboBox(35, itemList, true, false);
            this.gridControl.SetColumnCellTypeComboBox(36, itemList, true, false);
            this.gridControl.SetColumnCellTypeComboBox(37, itemList, true, false);
            this.gridControl.SetColumnCellTypeComboBox(38, itemList, true, false);            
        }

        /// <summary>
        /// ButtonCellTypeに探索ボタンの処理を登録
        /// </summary>
        private void SetButtonCommand()
        {
            var grid = this.itemGrid;

            int col = 5;  // 選択機器情報
            
            // Column 5 is expected to use ButtonCellType. UpdateProperties applies the newly set
            // command.
            var ct = grid.Columns[col].CellType as ButtonCellType;
            ct.Command = Command.ViewCommands.VSelection;
            ct.UpdateProperties();
        }

        /// <summary>
        /// 貼り付ける系統を判定
        /// </summary>
        private bool IsNoAffiliation(GcSpreadGrid grid)
        {
            // Returns true only for whole-row or whole-column selections that contain an existing
            // row item without a target room. Cell selections always return false.
            if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.RowRange) || GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.ColumnRange))
            {
                foreach (var cellRange in GridTools.ToCellRanges(grid))
                {
                    for (int i = cellRange.Row; i < cellRange.Row + cellRange.RowCount; i++)
                    {
                        var rowData = this.vm.VApplianceGrid.GetRowItem(i);
                        if (rowData != null)
                        {
                            if (rowData.VSystem.TargetRoomUid == null)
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
        /// copyコマンド処理
        /// </summary>
        /// <param name="grid">データグリッド</param>
        private void CopyExecute(GcSpreadGrid grid)
        {
            // Plain text is always put on the clipboard. The JSON list comes from the view model's
            // SelectedRowItemList and is added only for whole-row or whole-column selections.
            if (grid.SelectedRanges.Any())
            {
                DataObject o = new DataObject();

                //　通常のコピー
                var text = this.gridControl.GetSelectedRangesText(grid);
                o.SetData(DataFormats.Text, text);

                if (GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.RowRange) || GridTools.IsCellRangeType(grid.SelectedRanges, CellRangeType.ColumnRange))
                {
                    var copyData = this.vm.VApplianceGrid.SelectedRowItemList;
                    var jsonString = EntityBase.SerializeJson(copyData);

                    string typeName = typeof(List<VSelectionV2GridViewModel.VSelectionAppliance>).FullName;

                    o.SetData(typeName, jsonString);
                }

                try
                {
                    // Any exception from the clipboard is ignored, so the copy ends without
                    // notice.
                    Clipboard.Clear();
                    Clipboard.SetDataObject(o);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// クリップボードの中機種判別コードを取る
        /// </summary>
        private List<VSelectionV2GridViewModel.VSelectionAppliance> GetCopyVSelectionApplianceList()
        {
            // Returns null when the clipboard cannot be read or lacks the custom format. Both
            // paste-selection handlers treat null as nothing to paste.
            List<VSelectionV2GridViewModel.VSelectionAppliance> copyDatas = null;

            IDataObject data = null;
            try
            {
                data = Clipboard.GetDataObject();
            }
            catch
            {
            }

            if (data != null)
            {
                string typeName = typeof(List<VSelectionV2GridViewModel.VSelectionAppliance>).FullName;
                if (data.GetDataPresent(typeName))
                {
                    var d = data.GetData(typeName);

                    // The stored data is the JSON string written by CopyExecute, deserialized back
                    // into row items.
                    copyDatas = EntityBase.DeserializeJsonString<List<VSelectionV2GridViewModel.VSelectionAppliance>>(d.ToString());
                }
            }

            return copyDatas;
        }

        /// <summary>
        /// 貼り付け先の行と貼り付けるデータの系統種別が一致するか判定
        /// </summary>
        private bool IsCheckAppType(GcSpreadGrid grid, CellRange cellRange, List<VSelectionV2GridViewModel.VSelectionAppliance> vSelectionApplianceList)
        {
            //　貼り付け回数を取る
            int rowCount;
            // Walks the target rows with the same repeat layout as the paste. The first row whose
            // system type differs from the copied item at that position returns false. For
            // example, types [A,B] over rows 4–7 compare 4:A, 5:B, 6:A, 7:B.
            this.gridControl.GetPasteCount(vSelectionApplianceList.Count, cellRange.RowCount, out rowCount);

            //　貼り付ける回数を分ける場合
            for (int i = 0; i < rowCount; i++)
            {
                int row = cellRange.Row + i * vSelectionApplianceList.Count;
                for (int j = 0; j < vSelectionApplianceList.Count; j++)
                {
                    // Rows past the grid end are not compared.
                    if (row >= grid.RowCount)
                    {
                        break;
                    }
                    var rowData = this.vm.VApplianceGrid.GetRowItem(row);

                    //　系統種別が異なる場合は貼り付けできない
                    if (rowData.VSystem.AppType != vSelectionApplianceList[j].VSystem.AppType)
                    {
                        return false;
                    }

                    row++;
                }
            }

            return true;
        }
        #endregion privateプロパティ
    }
}
