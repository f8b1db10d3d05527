/*
 * Previews imported text data in a spread grid. Row 0 holds one combo box per column that maps the
 * column to an item, and the rows below are read-only: first the header rows, then numbered data
 * rows. Named property changes from the view model drive grid rebuilds, header renumbering, column
 * auto-fit and rebinding of the preset combo or the grid. Delete, Ctrl+C and Ctrl+V go through
 * this window's command bindings, and clear and paste then call vm.ChangedRoomColList; a committed
 * row-0 edit goes to vm.CellEditEndedRoomCol. The user's active cell and selection are remembered
 * across rebuilds and clamped to the new grid size.
 */
using GrapeCity.Windows.SpreadGrid;
using GrapeCity.Windows.SpreadGrid.Editors;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Belnedex.Seacd.View
{
	/// <summary>
	/// 室文字データ読込のView
	/// </summary>
	public partial class RoomTextDataImportView : Window
	{
		/// <summary>
		/// Row header label for a header row; {0} gets the row index, so row 2 shows as "ヘッダー2".
		/// </summary>
		private const string RowHeaderText = "ヘッダー{0}";

		private RoomTextDataImportViewModel vm;
		/// <summary>
		/// True while vm_PropertyChanged runs, so selection changes caused by rebuilding the grid
		/// do not overwrite the remembered position.
		/// </summary>
		private bool isPropertyChanged = false;
		/// <summary>
		/// Last active cell and first selected range chosen by the user; UpdateGrid restores them
		/// after a rebuild.
		/// </summary>
		CellPosition activeCellPosition;
		CellRange selectedRange;
		/// <summary>
		/// Set when grid_Pasting has cancelled the user's paste and started its own, so the
		/// re-entered ClipboardPasting event lets that second paste go through.
		/// </summary>
		private bool clipboardPastingEntered = false;
		/// <summary>
		/// Active cell saved before a redirected paste, restored if the paste cannot execute.
		/// </summary>
		private CellPosition oldActiveCell;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RoomTextDataImportView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 画面が表示された後の処理
		/// </summary>
		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			// The view model is taken and wired only once, while vm is still null.
			if (vm == null && this.DataContext != null)
			{
				vm = (RoomTextDataImportViewModel)this.DataContext;
				vm.PropertyChanged += vm_PropertyChanged;
				vm.Messenger.ShowMessage += messenger_ShowMessage;
				vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
				vm.CloseViewHandler = () => { this.Close(); };
			}

			if (vm != null)
			{
				// The grid takes the font of its parent window so its cells match the rest of the
				// dialog.
				var pr = WpfTools.GetVisualParentControl<Window>(itemGrid);
				if (pr != null)
				{
					itemGrid.FontFamily = pr.FontFamily;
					itemGrid.FontSize = pr.FontSize;
				}

				itemGrid.BorderThickness = new Thickness(1);

				// The grid's own clipboard options are turned off; Delete, Ctrl+C and Ctrl+V are
				// bound below to this window's handlers instead.
				itemGrid.ClipboardOptions = ClipboardOptions.None;
				itemGrid.CanUserDragFill = false;
				itemGrid.CanUserResizeRows = false;
				itemGrid.HeaderSelectionOptions = HeaderSelectionOptions.Cells | HeaderSelectionOptions.RowHeaders | HeaderSelectionOptions.ColumnHeaders;
				itemGrid.DefaultRowHeight = 28;
				// Unfocused selection gets the same look as focused selection, so the selection
				// stays visible when focus moves to other controls.
				itemGrid.SelectionBackgroundUnfocused = itemGrid.SelectionBackground;
				itemGrid.SelectionBorderUnfocused = itemGrid.SelectionBorder;

				itemGrid.AutoGenerateColumns = true;

				UpdateGrid();
			}

			itemGrid.EditElementShowing += grid_EditElementShowing;
			itemGrid.CellEditEnding += grid_CellEditEnding;
			itemGrid.CellEditEnded += grid_CellEditEnded;
			itemGrid.SelectionChanged += new EventHandler(grid_SelectionChanged);
			itemGrid.ClipboardPasting += grid_Pasting;

			itemGrid.InputBindings.Add(new KeyBinding(EditCommands.Clear, Key.Delete, ModifierKeys.None));
			itemGrid.InputBindings.Add(new KeyBinding(EditCommands.Copy, Key.C, ModifierKeys.Control));
			itemGrid.InputBindings.Add(new KeyBinding(EditCommands.Paste, Key.V, ModifierKeys.Control));

			itemGrid.CommandBindings.Add(new CommandBinding(EditCommands.Clear, clear_Executed, clear_CanExecute));
			itemGrid.CommandBindings.Add(new CommandBinding(EditCommands.Copy, copy_Executed, copy_CanExecute));
			itemGrid.CommandBindings.Add(new CommandBinding(EditCommands.Paste, paste_Executed, paste_CanExecute));
		}

		/// <summary>
		/// 画面が閉じられる時の処理
		/// </summary>
		private void this_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			// ひとつ前の 配置情報 を取得。
			base.OnSourceInitialized(e);
			var placementJson = AppConfig.Current.GetValue(this.GetType().Name + "_Placement");
			if (placementJson != null)
			{
				var placement = EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(placementJson);
				WindowInitializeTools.SetPlacement(this, placement);
			}

			// 最小化ボタンのみ表示する
			WindowInitializeTools.SetMinMaxButton(this, false, true);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// 次回以降 開いたときに配置情報を復元する為に、JSONへ変換して保存。
			base.OnClosing(e);
			var placement = WindowInitializeTools.GetPlacement(this);
			var placementJson = EntityBase.SerializeJson(placement);
			AppConfig.Current.SetValue(this.GetType().Name + "_Placement", placementJson);

			// The preset Uid is stored only when the dialog was accepted or the selected preset is
			// not being edited; SaveFile sits inside this branch, so the placement set above
			// reaches the file only on this path.
			if (this.DialogResult == true || !vm.SelectedPreset.IsEdit)
			{
				AppConfig.Current.SetValue("TextDataImportPresetUid", vm.SelectedPreset.Uid.ToString());
				AppConfig.Current.SaveFile();
			}
		}

		/// <summary>
		/// セル編集開始時の処理
		/// </summary>
		private void grid_EditElementShowing(object sender, EditElementShowingEventArgs e)
		{
			// For combo cells, closing the drop-down commits the edit at once, so picking an item
			// takes effect without leaving the cell.
			if (itemGrid.ActiveCell.InheritedCellType is ComboBoxCellType)
			{
				var element = itemGrid.EditElement as ComboBoxEditElement;
				element.DropDownClosed += grid_ComboBoxDropDownClosed;
			}
		}

		/// <summary>
		/// セル編集終了時の処理
		/// </summary>
		private void grid_CellEditEnding(object sender, SpreadCellEditEndingEventArgs e)
		{
			if (itemGrid.ActiveCell.InheritedCellType is ComboBoxCellType)
			{
				var element = itemGrid.EditElement as ComboBoxEditElement;
				// Unhooking here stops handlers from piling up on the edit element over repeated
				// edits.
				element.DropDownClosed -= grid_ComboBoxDropDownClosed;
			}
		}

		/// <summary>
		/// セル編集終了時(コンボボックス項目選択後)の処理
		/// </summary>
		private void grid_ComboBoxDropDownClosed(object sender, EventArgs e)
		{
			itemGrid.CommitCellEdit(true);
		}

		/// <summary>
		/// セル編集終了時の処理
		/// </summary>
		private void grid_CellEditEnded(object sender, SpreadCellEditEndedEventArgs e)
		{
			if (e.EditAction == SpreadEditAction.Committed)
			{ 
			    CellPosition cellPos = e.CellPosition;
				// Only the mapping row (row 0) is forwarded, with its column index, and only when
				// the committed value is not null.
				if (cellPos.Row == 0 && itemGrid[cellPos].Value != null)
				{
				    string value = itemGrid[cellPos].Value.ToString();
					vm.CellEditEndedRoomCol(cellPos.Column, value);
				}
			}
		}

		/// <summary>
		/// アクティブセル・選択範囲移動・プロパティ変更に伴うセルの位置指定解除 の対策処理
		/// </summary>
		private void grid_SelectionChanged(object sender, EventArgs e)
		{
			// Changes raised while the view model is being handled are ignored, so the position
			// picked by the user survives a rebuild.
			if (!isPropertyChanged)
			{
				activeCellPosition = itemGrid.ActiveCellPosition;
				selectedRange = itemGrid.SelectedRanges.FirstOrDefault();
			}
		}

		/// <summary>
		/// クリアコマンドできるかチェックする処理
		/// </summary>
		private void clear_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// クリアコマンド処理
		/// </summary>
		private void clear_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			itemGrid.EditCommands.Clear.Execute(itemGrid);
			// After cells are cleared, the view model rebuilds its item list from the new mapping
			// row.
			vm.ChangedRoomColList();
		}

		/// <summary>
		/// コピーコマンドできるかチェックする処理
		/// </summary>
		private void copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// コピーコマンド処理
		/// </summary>
		private void copy_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			itemGrid.EditCommands.Copy.Execute(itemGrid);
		}

		/// <summary>
		/// ペーストコマンドできるかチェックする処理
		/// </summary>
		private void paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// クリップボード貼り付け直前の処理
		/// </summary>
		internal void grid_Pasting(object sender, ClipboardPastingEventArgs e)
		{
			// Runs twice per redirected paste. The first call cancels the user's paste, moves the
			// active cell to the range's first cell and pastes again, which raises this event a
			// second time; that second call sees the flag, unprotects the grid and lets the paste
			// proceed. A header index of -1 becomes 1, so pasting onto the header of column 3
			// starts at cell (1, 3).
			if (clipboardPastingEntered)
			{
				itemGrid.Protected = false;
				clipboardPastingEntered = false;
			}
			else
			{
				CellRange selectedCellRange = itemGrid.SelectedRanges.FirstOrDefault();
				if (selectedCellRange != null)
				{
					oldActiveCell = itemGrid.ActiveCellPosition;
					// Both indexes are -1 when the whole sheet is selected; then the grid is just
					// unprotected and the original paste continues.
					if (selectedCellRange.Row == -1 && selectedCellRange.Column == -1)
					{
						itemGrid.Protected = false;
						return;
					}
					else
					{
						e.Handled = true;
						clipboardPastingEntered = true;
						int row = selectedCellRange.Row == -1 ? 1 : selectedCellRange.Row;
						int col = selectedCellRange.Column == -1 ? 1 : selectedCellRange.Column;
						itemGrid.ActiveCellPosition = new CellPosition(row, col);
						itemGrid.Select(selectedCellRange, SelectionType.Add);
						if (itemGrid.EditCommands.Paste.CanExecute(itemGrid))
						{
							itemGrid.EditCommands.Paste.Execute(itemGrid);
						}
						else
						{
							// If the grid cannot paste, the earlier active cell is put back with
							// the same range selected.
							itemGrid.ActiveCellPosition = oldActiveCell;
							itemGrid.Select(selectedCellRange, SelectionType.Add);
						}
					}
				}
			}

		}

		/// <summary>
		/// ペーストコマンド処理
		/// </summary>
		private void paste_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Protection is lifted only for the length of the paste; afterwards the view model
			// recomputes the item list and the grid is protected again.
			itemGrid.Protected = false;
			itemGrid.EditCommands.Paste.Execute(itemGrid);
			vm.ChangedRoomColList();
			itemGrid.Protected = true;
		}

		/// <summary>
		/// ViewModelプロパティ変更時の処理
		/// </summary>
		private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// This flag brackets the whole handler; see the field above.
			isPropertyChanged = true;
			if (e.PropertyName == "RowItemList")
			{
				UpdateGrid();
			}
			else if (e.PropertyName == "SelectedHeaderRowCount")
			{
				UpdateRowCount();
			}
			else if (e.PropertyName == "ChangeGridColumnWidth")
			{
				// Auto-fit is queued at ApplicationIdle so it runs after the grid has laid out its
				// changed widths.
				Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(AutoFitColumns));
			}
			else if (e.PropertyName == "ChangePreset")
			{
				// Setting DataContext to null and back makes the preset combo read its bindings
				// again.
				var context = this.presetCombo.DataContext;
				this.presetCombo.DataContext = null;
				this.presetCombo.DataContext = context;
			}
			else if (e.PropertyName == "AdjustRoomColList")
			{
				// The same rebind on the grid makes it pick up the adjusted item list.
				var context = this.itemGrid.DataContext;
				this.itemGrid.DataContext = null;
				this.itemGrid.DataContext = context;
			}
			isPropertyChanged = false;
		}

		/// <summary>
		/// グリッドの更新処理
		/// </summary>
		private void UpdateGrid()
		{
			// Values are copied row by row; a row shorter than ColumnCount leaves its trailing
			// cells unchanged.
			itemGrid.RowCount = vm.RowItemList.Count;
			itemGrid.ColumnCount = vm.ColumnCount;
			for (int row = 0; row < vm.RowItemList.Count; row++)
				for (int col = 0; col < vm.RowItemList[row].Length; col++)
					itemGrid[row, col].Value = vm.RowItemList[row][col];
			if (itemGrid.RowCount > 0)
			{
				// Row 0 becomes the mapping row: its header is labelled and a thick line is drawn
				// under it.
				var border1 = new BorderLine(Colors.Black, BorderLineStyle.Thick);
				(itemGrid.RowHeader[0, 0] as SpreadElement).BorderBottom = border1;
				itemGrid.RowHeader[0, 0].Text = "SeACD項目";
				itemGrid.RowHeader.Columns[0].Width = 90;
				(itemGrid.Rows[0] as SpreadBand).BorderBottom = border1;

				// ComboBoxCellType の作成
				var cellType = new ComboBoxCellType();
				cellType.ItemsSource = vm.RoomColList;
				cellType.DropDownWidth = 210;
				cellType.MaxDropDownItems = 20;

				// 室文字変換行にセルタイプを設定
				for (int i = 0; i < itemGrid.ColumnCount; i++)
				{
					(itemGrid.Cells[0, i] as SpreadElement).CellType = cellType;
				}

				// Header labels, lines and frozen rows are set before the lower rows are locked
				// and greyed.
				UpdateRowCount();

				// 室文字変換行以外はここで全て編集不可にしておく
				for (int row = 1; row < itemGrid.RowCount; row++)
				{
					(itemGrid.Rows[row] as SpreadBand).Locked = true;
					(itemGrid.Rows[row] as SpreadBand).Background = new SolidColorBrush(Colors.WhiteSmoke);
				}

				// The remembered position is restored only when there is one. It is then read
				// again from the grid, since restoring may have clamped it.
				if (!activeCellPosition.IsEmpty && selectedRange != null)
				{
					SetCellPosition(activeCellPosition, selectedRange);
				}
				activeCellPosition = itemGrid.ActiveCellPosition;
				selectedRange = itemGrid.SelectedRanges.FirstOrDefault();

				// The auto-fit is deferred to idle time, like the column-width change.
				Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(AutoFitColumns));
			}
		}

		/// <summary>
		/// グリッドの更新処理：ヘッダー項目行数の更新
		/// </summary>
		private void UpdateRowCount()
		{
			// int.Parse throws FormatException if the value is not an integer. With 2 header rows
			// and 6 grid rows, rows 1–2 read ヘッダー1 and ヘッダー2, rows 3–5 read 1, 2, 3, a thick line
			// goes under row 2, and 3 rows are frozen. With 0, every row is numbered from 1 and
			// only row 0 is frozen.
			int headerRow = int.Parse(vm.SelectedHeaderRowCount);
			int rowNum = 1;
			var border1 = new BorderLine(Colors.Black, BorderLineStyle.Thick);

			for (int i = 1; i < itemGrid.RowCount; i++)
			{
				if (i <= headerRow)
				{
					itemGrid.RowHeader[i, 0].Text = string.Format(RowHeaderText, i); // ヘッダー行番号
				}
				else
				{
					itemGrid.RowHeader[i, 0].Text = rowNum.ToString(); // データ行番号
					rowNum++;
				}

				// ヘッダー行数幅線引き
				if (i == headerRow)
				{
					(itemGrid.RowHeader[i, 0] as SpreadElement).BorderBottom = border1;
					(itemGrid.Rows[i] as SpreadBand).BorderBottom = border1;
				}
				else
				{
					(itemGrid.RowHeader[i, 0] as SpreadElement).BorderBottom = null;
					(itemGrid.Rows[i] as SpreadBand).BorderBottom = null;
				}
			}

			// ヘッダー部は固定表示
			itemGrid.FrozenRowCount = headerRow + 1;
		}

		/// <summary>
		/// グリッドの更新処理：列幅を自動調整
		/// </summary>
		private void AutoFitColumns()
		{
			itemGrid.AutoFitColumns(null);
			// Bringing the cell into view is queued again for idle time, so the scroll uses the
			// new column widths.
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(ShowChell));
		}

		/// <summary>
		/// グリッドの更新処理：セルを表示エリア内に表示する
		/// </summary>
		private void ShowChell()
		{
			// Nearest scrolls only as far as needed to show the active cell.
			var pos = itemGrid.ActiveCellPosition;
			if (itemGrid.RowCount > 0)
			{
				itemGrid.ShowCell(pos.Row, pos.Column, VerticalPosition.Nearest, HorizontalPosition.Nearest);
			}
		}

		/// <summary>
		/// セル位置情報を更新する
		/// </summary>
		/// <param name="activeCellPos">アクティブセル位置</param>
		/// <param name="selectedCellRange">選択範囲</param>
		private void SetCellPosition(CellPosition activeCellPos, CellRange selectedCellRange)
		{
			// If clamping gives Empty, because the grid has no rows or no columns, the first
			// visible cell becomes active instead.
			itemGrid.ActiveCellPosition = GetNewActiveCellPosition(activeCellPos.Row, activeCellPos.Column);
			if (itemGrid.ActiveCellPosition.IsEmpty)
			{
				MoveCellPositionToFirst();
			}

			SetNewSelectedRange(selectedCellRange);
		}

		/// <summary>
		/// アクティブセル位置に更新用の情報を設定する
		/// </summary>
		/// <param name="row">アクティブセル位置の行</param>
		/// <param name="col">アクティブセル位置の列</param>
		/// <returns>更新用アクティブセル位置</returns>
		private CellPosition GetNewActiveCellPosition(int row, int col)
		{
			// Clamps each index down to the last row or column. A saved (10, 4) on a grid of 6
			// rows and 3 columns becomes (5, 2); an empty grid gives -1 and so Empty.
			var newActiveCellPos = CellPosition.Empty;

			if (col > itemGrid.ColumnCount - 1)
			{
				col = itemGrid.ColumnCount - 1;
			}
			if (row > itemGrid.RowCount - 1)
			{
				row = itemGrid.RowCount - 1;
			}
			if (row >= 0 && col >= 0)
			{
				newActiveCellPos = new CellPosition(row, col);
			}
			return newActiveCellPos;
		}

		/// <summary>
		/// 新しい選択範囲情報を更新する
		/// </summary>
		/// <param name="selectedCellRange">選択範囲</param>
		private void SetNewSelectedRange(CellRange selectedCellRange)
		{
			var newCellRange = GetNewSelectedRange(selectedCellRange);

			itemGrid.Select(newCellRange, SelectionType.Add);
		}

		/// <summary>
		/// 新しい選択範囲情報を生成する
		/// </summary>
		/// <param name="selectedCellRange">選択範囲</param>
		/// <returns>更新用の選択範囲</returns>
		private CellRange GetNewSelectedRange(CellRange selectedCellRange)
		{
			var newCellRange = selectedCellRange;

			/* グリッド更新処理により列数・行数が変更されている場合、
			 * はみ出したセル選択範囲を縮める処理
			 */
			int rowOver = 0;
			int colOver = 0;

			// The range is cut back when it reaches past the grid. Rows 2–6 on a 4-row grid
			// overflow by 3 and shrink to rows 2–3.
			if (newCellRange.Row + newCellRange.RowCount > itemGrid.RowCount)
			{
				rowOver = (newCellRange.Row + newCellRange.RowCount) - itemGrid.RowCount;
			}
			if (newCellRange.Column + newCellRange.ColumnCount > itemGrid.ColumnCount)
			{
				colOver = (newCellRange.Column + newCellRange.ColumnCount) - itemGrid.ColumnCount;
			}
			if (rowOver != 0 || colOver != 0)
			{
				int row = newCellRange.Row;
				int col = newCellRange.Column;
				int rowCount = newCellRange.RowCount - rowOver;
				int colCount = newCellRange.ColumnCount - colOver;

				// A row count below 1 becomes 1 and the start column moves to the active column; a
				// column count below 1 becomes 1 and the start row moves to the active row.
				if (rowCount < 1)
				{
					rowCount = 1;
					col = itemGrid.ActiveColumnIndex;
				}
				if (colCount < 1)
				{
					colCount = 1;
					row = itemGrid.ActiveRowIndex;
				}

				// A range that still starts outside the grid collapses to the single active cell.
				// Row 6 with 2 rows on a 4-row grid ends here.
				if (row >= itemGrid.RowCount || col >= itemGrid.ColumnCount)
				{
					row = itemGrid.ActiveRowIndex;
					col = itemGrid.ActiveColumnIndex;
					rowCount = 1;
					colCount = 1;
				}

				newCellRange = new CellRange(row, col, rowCount, colCount);
			}
			return newCellRange;
		}

		/// <summary>
		/// 一番初めのセルをアクティブにする処理
		/// </summary>
		private void MoveCellPositionToFirst()
		{
			if (itemGrid != null)
			{
				// The navigation command and clearing the selection reset the grid; the active
				// cell is then set on the first visible row and first visible column, if both
				// exist.
				itemGrid.NavigationCommands.MoveToFirst.Execute(null);
				itemGrid.SelectedItems.Clear();

				// 表示されているセルの先頭位置を取得
				var rowItem = itemGrid.Rows.FirstOrDefault(item => item.IsVisible);
				var columnItem = itemGrid.Columns.FirstOrDefault(item => item.IsVisible);
				if (rowItem != null && columnItem != null)
				{
					itemGrid.ActiveCellPosition = new CellPosition(rowItem.Index, columnItem.Index);
				}
			}
		}

		/// <summary>
		/// 室文字データ読込：メッセージ表示
		/// </summary>
		private void messenger_ShowMessage(object sender, MessengerEventArgs e)
		{
			e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
		}
	}
}
