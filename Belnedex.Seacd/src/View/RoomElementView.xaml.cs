/*
 * Provides the code-behind for a spreadsheet-style room list editor that joins a GcSpreadGridEx to
 * a RoomElementViewModel. An EditGridControl does the generic cell work, and this class adds
 * room-specific handlers for clear, cut, copy, paste, delete, insert, sort and air-conditioning
 * system creation. The first Loaded event with a DataContext builds the grid control and attaches
 * handlers; every Loaded then reloads the view model, combo box choices and visible cells. Edits
 * go through the view model's RoomElementsGrid between RecordGridOperation StartRecord and
 * StopRecord calls, followed by Redraw or RedrawRow. Cells are painted lazily: GridCellUpdateState
 * marks finished cells, and clearing it forces a repaint of whatever is visible.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Belnedex.Seacd.View
{
	/// <summary>
	/// RoomElementView.xaml の相互作用ロジック
	/// </summary>
	public partial class RoomElementView : System.Windows.Controls.UserControl, IWorkView, IClearViewable
	{
		/// <summary>
		/// RoomElementViewModel
		/// </summary>
		private RoomElementViewModel vm;

		/// <summary>
		/// グリッド操作クラス
		/// </summary>
		private EditGridControl<RoomElementViewModel.RoomElement> gridControl;

		#region 静的フィールド

		/// <summary>
		/// ソート順画像
		/// </summary>
		private static readonly System.Windows.Media.ImageSource ascendingImage = new BitmapImage(Belnedex.Seacd.Logic.ResourceTools.GetResourceAbsoluteUri(@"/Resource/Image/Ascending_12x.png"));
		/// <summary>
		/// Descending arrow image for the sort indicator; both images are created once and shared
		/// by every instance of this view.
		/// </summary>
		private static readonly System.Windows.Media.ImageSource descendingImage = new BitmapImage(Belnedex.Seacd.Logic.ResourceTools.GetResourceAbsoluteUri(@"/Resource/Image/Descending_12x.png"));
		/// <summary>
		/// Maps each SortOrderTypes value, as int, to its header image; None maps to null, so
		/// SetSortIndicator only looks up non-None values.
		/// </summary>
		private static readonly IDictionary<int, System.Windows.Media.ImageSource> sortOrderImageDic = new Dictionary<int, System.Windows.Media.ImageSource>()
		{
			{ (int)ModelConstants.SortOrderTypes.None, null },
			{ (int)ModelConstants.SortOrderTypes.昇順, ascendingImage },
			{ (int)ModelConstants.SortOrderTypes.降順, descendingImage }
		};

		#endregion


		#region IWorkView メンバー

		/// <summary>
		/// フィールドクリア処理
		/// </summary>
		public void ClearView()
		{
			// Both guards matter because ClearView can be called before the first Loaded event has
			// set vm and gridControl.
			if (this.vm != null)
			{
				// Drops any active sort and turns IsAll back on before the cursor is moved to the
				// first cell.
				this.vm.RoomElementsGrid.ResetSortOrderType();
				this.vm.IsAll = true;
			}
			if (this.gridControl != null)
			{
				this.gridControl.MoveCellPositionToFirst();
			}
		}

		/// <summary>
		/// Casts DataContext to ViewModelBase, so a null DataContext throws a
		/// NullReferenceException on Update. LoadSetting(true) is then reapplied once the grid
		/// control exists.
		/// </summary>
		public void RefreshViewModel()
		{
			((ViewModelBase)this.DataContext).Update();
			
			if (this.gridControl != null)
			{
				this.gridControl.LoadSetting(true);
			}
		}

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RoomElementView()
		{
			// Only builds the XAML tree; the view model and grid control are wired later in
			// this_Loaded, once DataContext is available.
			InitializeComponent();
		}


		/// <summary>
		/// ロードイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire many times, for example each time the control re-enters the visual
			// tree. The one-time block below runs only while vm is still null, which keeps
			// handlers from piling up on reload.
			GcSpreadGridEx grid = this.roomGrid;

			if (this.vm == null && this.DataContext != null)
			{
				// Hard cast: a DataContext of any other type throws InvalidCastException here.
				this.vm = (RoomElementViewModel)this.DataContext;
				this.vm.PropertyChanged += vm_PropertyChanged;
				this.vm.Messenger.ShowMessage += messenger_ShowMessage;
				// The grid control must exist before AddEventHandler runs, because most grid
				// events are routed straight to its methods.
				this.gridControl = new EditGridControl<RoomElementViewModel.RoomElement>(grid, this.vm.RoomElementsGrid, true);

				this.AddEventHandler();

				// The strings below are the operation names passed to StartRecord and to
				// ChangeCellValue as functionName for each kind of edit.
				this.gridControl.RecordGridOperation = new RecordGridOperation();
				this.gridControl.GridFunctionConstants = new GridFunctionConstants()
				{
					CellEdit = "諸元入力: セル編集",
					CellClear = "諸元入力: セルクリア",
					CellCut = "諸元入力: セル切り取り",
					CellPaste = "諸元入力: セル貼り付け",
					CellDragFill = "諸元入力: オートフィル",
					InsertRow = "諸元入力: 行挿入",
					DeleteRow = "諸元入力: 行削除",
					ClearRow = "諸元入力: 行クリア",
					PasteRow = "諸元入力: 行貼り付け",
				};

				// 列の背景色を指定
				if (!Root.Current.StartParam.IsBloopMode)
				{
					// Column ranges are given as a start column plus an inclusive count: 8 - 1 + 1
					// = 8 covers columns 1 through 8.
					int column = 1;
					int columnCount = 8 - column + 1;
					GridTools.SetColumnsBackground(grid, column, columnCount);
				}
				else
				{
					// In IsBloopMode two blocks are coloured instead: columns 2 to 5 (count 4),
					// then column 8 alone (count 1).
					int column = 2;
					int columnCount = 5 - column + 1;
					GridTools.SetColumnsBackground(grid, column, columnCount);

					column = 8;
					columnCount = 8 - column + 1;
					GridTools.SetColumnsBackground(grid, column, columnCount);
				}
				// The fixed AC calculation combo and the button command need vm, so they run once
				// here rather than on every load.
				SetFixedComboBox();
				SetButtonCommand();

				// 名称、階を固定
				grid.FrozenColumnCount = 6;
			}
			// Runs on every Loaded. Floors, systems and master tables can change between visits,
			// so the view model is reloaded and the combo boxes rebuilt before the grid is
			// repainted.
			if (this.vm != null)
			{
				this.vm.Load();

				// セルのコンボボックス設定
				this.SetComboBox();
				// UpdateGrid resizes the rows and repaints visible cells; LoadSetting below then
				// restores saved column widths and order.
				this.UpdateGrid();
			}

			if (this.gridControl != null)
			{
				// 列幅や並びの設定をロード
				this.gridControl.LoadSetting(true);

				// フォーカス設定
				grid.Focus();

				// AddCommandBindings clears the grid's bindings before adding its own, so calling
				// it on every load leaves one set.
				this.AddCommandBindings();

				// Removing before adding keeps exactly one ViewCellChanged subscription however
				// many times Loaded fires.
				grid.ViewCellChanged -= this.grid_ViewCellChanged;
				grid.ViewCellChanged += this.grid_ViewCellChanged;
			}
		}

		/// <summary>
		/// Only the grid settings are released. Handlers and vm stay attached, so the next Loaded
		/// skips the one-time setup.
		/// </summary>
		private void this_Unloaded(object sender, RoutedEventArgs e)
		{
			if (this.gridControl != null)
			{
				this.gridControl.UnloadSetting();
			}
		}


		/// <summary>
		/// イベントハンドラ追加
		/// </summary>
		private void AddEventHandler()
		{
			// CellEditEnded and DragEnded go to wrappers in this class that set IsShowMessage
			// first; the remaining events go directly to the grid control.
			GcSpreadGridEx grid = this.roomGrid;

			// グリッド
			grid.EditElementShowing += this.gridControl.grid_EditElementShowing;
			grid.CellEditEnding += this.gridControl.grid_CellEditEnding;
			grid.CellEditEnded += this.grid_CellEditEnded;
			grid.ClipboardPasting += this.gridControl.grid_Pasting;
			grid.ClipboardPasted += this.gridControl.grid_Pasted;
			grid.DragEnding += this.gridControl.grid_DragEnding;
			grid.DragEnded += this.grid_DragEnded;
			grid.CellEnter += this.gridControl.grid_CellEnter;
			grid.SelectionChanged += this.gridControl.grid_SelectionChanged;
			
			// 並び替え用
			grid.PreviewMouseLeftButtonDown += this.grid_previewMouseLeftButtonDown;
		}

		/// <summary>
		/// コマンドバインディングを設定
		/// </summary>
		private void AddCommandBindings()
		{
			GcSpreadGridEx grid = this.roomGrid;

			// Clearing first stops repeated loads from stacking duplicate bindings for the same
			// command.
			grid.CommandBindings.Clear();

			//--
			grid.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.Clear, this.clear_Executed, this.gridControl.clear_CanExecute));
			//--
			grid.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.Cut, this.cut_Executed, this.gridControl.cut_CanExecute));
			//--
			grid.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.Copy, this.copy_Executed, this.gridControl.copy_CanExecute));
			//--
			grid.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.CopyGrid, this.gridControl.copyGrid_Executed, this.gridControl.copyGrid_CanExecute));
			//--
			grid.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.Paste, this.paste_Executed, this.paste_CanExecute));
			//--
			grid.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.Insert, this.gridControl.insert_Executed, this.insert_CanExecute));
			//--
			grid.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.Delete, this.delete_Executed, this.delete_CanExecute));
			//--
			grid.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.CancelSortMode, this.cancelSortMode_Execute, this.cancelSortMode_CanExecute));
			//--
			grid.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.SelectAll, GridControlBase.selectAll_Executed, GridControlBase.selectAll_CanExecute));
			//--
			grid.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.CreateAcSystem, this.createAcSystem_Executed, this.createAcSystem_CanExecuted));
		}

		/// <summary>
		/// Reacts to view model notifications. "this" means the whole model changed, UpdateGridRow
		/// repaints the active row, and UpdateGridColumn rebuilds columns and rows.
		/// </summary>
		private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			GcSpreadGridEx grid = this.roomGrid;

			// Setting DataContext to null and back makes every XAML binding re-read the same
			// object before the grid is rebuilt.
			if (e.PropertyName == "this")
			{
				object dc = this.DataContext;

				// DataContextを再設定する
				this.DataContext = null;
				this.DataContext = dc;
				// For the row case, CellRange(ActiveRowIndex, 0, 1, ColumnCount) spans one row and
				// all of its columns.
				this.UpdateGrid();
			}
			else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
			{
				// 行の表示を更新
                UpdateGridCells(new[] { new CellRange(grid.ActiveRowIndex, 0, 1, grid.ColumnCount) });
			}
			else if (e.PropertyName == AbstractGridBase.UpdateGridColumn)
			{
				// 列の表示を更新
				this.UpdateGrid();
			}

			// Runs for every property name, not only the three handled above, so combo choices and
			// the sort indicator track each change.
			this.SetComboBox();

			// ソート中アイコン更新
			SetSortIndicator(grid, grid.ColumnHeader.RowCount - 1, this.vm.RoomElementsGrid.ActiveSortedColumn, this.vm.RoomElementsGrid.ActiveSortOrderType);
		}

		/// <summary>
		/// grid_CellEditEnded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void grid_CellEditEnded(object sender, SpreadCellEditEndedEventArgs e)
		{
			// Set before any edit path runs, as in every other editing handler in this class.
			this.vm.RoomElementsGrid.IsShowMessage = true;

			// 編集を確定した時のみ
			if (e.EditAction == SpreadEditAction.Commit)
			{
				// 編集状態を初期化.
				this.gridControl.GridCellUpdateState.Clear();

				// Clearing GridCellUpdateState above marks every cell as stale, so later repaints
				// refill them rather than skipping them.
				GcSpreadGrid grid = sender as GcSpreadGrid;
				CellPosition cellPosition = e.CellPosition;

				// Cell値を取得
				object cellValue = grid[cellPosition].Value;

				// The ChangeCells helper is only used in the rejected branch, to put back the
				// cell's previous value.
				var cc = new EditGridControl<RoomElementViewModel.RoomElement>.ChangeCells(this.gridControl);

				if (this.gridControl.CanEditCellValue(cellPosition, cellValue))
				{
					// The edit is recorded under the CellEdit name, and StopRecord gets
					// isModified, which is true only when SetItemValue reports a change.
					this.gridControl.RecordGridOperation.StartRecord(this.gridControl.GridFunctionConstants.CellEdit);
					bool isModified = false;

					// セルに値を設定
					if (this.vm.RoomElementsGrid.SetItemValue(cellPosition.Row, cellPosition.Column, cellValue))
					{
						isModified = true;
					}

					this.gridControl.RecordGridOperation.StopRecord(isModified);

					// ソートされていない場合は行のみ再描画
					if (this.vm.RoomElementsGrid.ActiveSortedColumn == -1)
					{
						this.vm.RoomElementsGrid.RedrawRow();
					}
					else
					{
						this.vm.RoomElementsGrid.Redraw();
					}
				}
				else
				{
					// 不正な値はセルの値をリセット.
					cc.ResetCellValue(grid, cellPosition.Row, cellPosition.Column);
				}

				// チェックボックスからは横へ移動しない不具合対応
				int cellNextColumn = (grid.ActiveColumnIndex + 1) % grid.ColumnCount;
				// The next column wraps around with modulo: with 50 columns and column 49 active,
				// it checks column 0. Only a checkbox column there triggers UpdateLayout.
				if (grid.Columns[cellNextColumn].CellType is CheckBoxCellType)
				{
					grid.UpdateLayout();
				}
			}
		}

		/// <summary>
		/// grid_DragEnded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void grid_DragEnded(object sender, GrapeCity.Windows.SpreadGrid.DragEventArgs e)
		{
			// Marks messages as wanted, then lets the grid control finish the drag-fill.
			this.vm.RoomElementsGrid.IsShowMessage = true;

			this.gridControl.grid_DragEnded(sender, e);
		}

		/// <summary>
		/// clear_Execute
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void clear_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.vm.RoomElementsGrid.IsShowMessage = true;

			// The wait cursor is restored from the saved value rather than reset to null, so an
			// outer override survives.
			Cursor oldCursor = Mouse.OverrideCursor;
			Mouse.OverrideCursor = Cursors.Wait;

			var grid = sender as GcSpreadGrid;

			// 範囲選択の最初
			CellRange range = grid.SelectedRanges.FirstOrDefault();
			// The first selected range decides the mode. A whole-row or whole-column selection
			// must pass CanClearRoom, while a cell selection is checked with CanCellClearExecute
			// on the first range from ToCellRanges.
			if (range != null)
			{
				IList<CellRange> ranges = GridTools.ToCellRanges(grid);
				CellRange firstPositionRange = ranges.FirstOrDefault();

				var cc = new EditGridControl<RoomElementViewModel.RoomElement>.ChangeCells(this.gridControl);

				bool canExecute;
				if (range.RangeType == CellRangeType.Row || range.RangeType == CellRangeType.Column)
				{
					canExecute = this.vm.RoomElementsGrid.CanClearRoom();
				}
				else
				{
					canExecute = this.vm.RoomElementsGrid.CanCellClearExecute(firstPositionRange);
				}
				// The result of the check goes in as isValid, and all ranges are handed over with
				// isSetValueReset true.
				cc.ChangeCellValue(grid, ranges, isSetValueReset: true, isValid: canExecute, functionName: this.gridControl.GridFunctionConstants.CellClear);
			}

			Mouse.OverrideCursor = oldCursor;
		}

		/// <summary>
		/// cut_Executed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cut_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Cutting whole rows copies them and then deletes them. Cutting cells copies them only
			// if they may be cleared, then clears them under the CellCut name.
			this.vm.RoomElementsGrid.IsShowMessage = true;

			Cursor oldCursor = Mouse.OverrideCursor;
			Mouse.OverrideCursor = Cursors.Wait;

			var grid = sender as GcSpreadGrid;

			// 範囲選択の最初
			CellRange range = grid.SelectedRanges.FirstOrDefault();
			if (range != null)
			{
				IList<CellRange> ranges = GridTools.ToCellRanges(grid);
				CellRange firstPositionRange = ranges.FirstOrDefault();

				var cc = new EditGridControl<RoomElementViewModel.RoomElement>.ChangeCells(this.gridControl);

				// 行選択
				if (range.RangeType == CellRangeType.Row || range.RangeType == CellRangeType.Column)
				{
					// For row or column selections only the first range from ToCellRanges is
					// deleted, in one DeleteRow record.
					if (this.gridControl.CanDeleteRows())
					{
						this.CopyExecute(grid);

						this.gridControl.RecordGridOperation.StartRecord(this.gridControl.GridFunctionConstants.DeleteRow);
						// 行削除
						bool isModified = this.vm.RoomElementsGrid.Delete.EditRows(firstPositionRange.Row, firstPositionRange.RowCount);
						this.gridControl.RecordGridOperation.StopRecord(isModified);
						this.vm.RoomElementsGrid.Redraw();
					}
				}
				else   // セル選択
				{
					// When clearing is refused, nothing is copied, and ChangeCellValue gets
					// isValid false.
					bool canExecute = this.vm.RoomElementsGrid.CanCellClearExecute(firstPositionRange);
					if (canExecute)
					{
						this.CopyExecute(grid);
					}
					cc.ChangeCellValue(grid, ranges, isSetValueReset: true, isValid: canExecute, functionName: this.gridControl.GridFunctionConstants.CellCut);
				}
			}

			Mouse.OverrideCursor = oldCursor;
		}

		/// <summary>
		/// copy_Executed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void copy_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Copy changes no data, so it does not set IsShowMessage or record an operation.
			Cursor oldCursor = Mouse.OverrideCursor;
			Mouse.OverrideCursor = Cursors.Wait;

			var grid = sender as GcSpreadGrid;

			this.CopyExecute(grid);

			Mouse.OverrideCursor = oldCursor;
		}

		/// <summary>
		/// paste_CanExecute
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// The grid control's own paste check runs first, and its result is ANDed with this
			// view's rule.
			var grid = sender as GcSpreadGrid;

			bool isValid = true;
			//範囲選択時は、ソート中の場合貼り付けられない
			if (grid.SelectedRanges.IsCellRangeType(CellRangeType.Row) || grid.SelectedRanges.IsCellRangeType(CellRangeType.Column))
			{
				// Whole-row or whole-column pastes are blocked while the list is sorted.
				isValid = !this.vm.RoomElementsGrid.IsSorted;
			}

			this.gridControl.paste_CanExecute(sender, e);

			e.CanExecute = e.CanExecute & isValid;
		}

		/// <summary>
		/// paste_Executed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void paste_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Handles two formats: row data that CopyExecute stores under the List<RoomElement>
			// type name, and plain text pasted cell by cell. The finally block restores the cursor
			// even on the early returns.
			this.vm.RoomElementsGrid.IsShowMessage = true;

			Cursor oldCursor = Mouse.OverrideCursor;
			Mouse.OverrideCursor = Cursors.Wait;
			try
			{
				var grid = sender as GcSpreadGrid;
				var dataObject = (DataObject)Clipboard.GetDataObject();
				if (dataObject != null)
				{
					// 基本的に範囲選択での貼り付けであるが、場合によっては範囲選択しての貼り付けに変わるので、リストでの貼り付けは範囲を選択したものではないかチェックしておく
					var textFormat = typeof(List<RoomElementViewModel.RoomElement>).FullName;


					// 行データの貼り付け
					if (dataObject.GetDataPresent(textFormat))
					{

						// 範囲選択を前提
						CellRange range = GridTools.ToCellRanges(grid).FirstOrDefault();
						// No range means nothing is selected, and nothing is pasted. Row data
						// pasted onto a cell selection while sorted is also ignored.
						if (range != null)
						{
							// ソート中
							if (grid.SelectedRanges.IsCellRangeType(CellRangeType.Cell) && this.vm.RoomElementsGrid.IsSorted)
							{
								// 貼り付けを行わない.
								return;
							}

							// クリップボードデータを取得
							object roomsData = dataObject.GetData(textFormat);
							// Rebuilds the rooms from the JSON that CopyExecute wrote.
							var clipboardRoomElementList = roomsData.ToString().DeserializeJsonString<List<RoomElementViewModel.RoomElement>>();

							// 図面情報は貼り付けない様に初期化しておく
							foreach (RoomElementViewModel.RoomElement clipboardRoomElement in clipboardRoomElementList)
							{
								// Each pasted room gets a new empty RoomDraft, so drawing data
								// from the copied room is never carried over.
								if (clipboardRoomElement != null && clipboardRoomElement.Room != null)
								{
									clipboardRoomElement.Room.Draft = new RoomDraft();
								}
							}
							//階名のリスト
							var roomFloorNames = dataObject.GetData(typeof(List<string>).FullName);
							// Floor names travel in a separate list whose index j matches the room
							// list. CopyExecute adds one entry per room, null included, so the two
							// lists line up.
							var clipboardRollFloorNames = roomFloorNames.ToString().DeserializeJsonString<List<string>>();

							// 範囲選択での貼り付けは貼り付け数はクリップボードの消費する回数を求める
							int pasteUseNum;
							// GetPasteCount gives how many times the clipboard block is repeated.
							// With 3 rows, range.Row 10 and pasteUseNum 2, the first pass fills
							// rows 10 to 12 and the second rows 13 to 15, stopping early at
							// MaxRoomCount.
							this.gridControl.GetPasteCount(clipboardRoomElementList.Count, range.RowCount, out pasteUseNum);

							// 貼り付け値チェック(名称を変えると機器表なども変わるため、チェック入れる)
							for (int i = 0; i < pasteUseNum; i++)
							{
								int itemIndex = range.Row + (i * clipboardRoomElementList.Count);
								{
									for (int j = 0; j < clipboardRoomElementList.Count && itemIndex < this.vm.RoomElementsGrid.MaxRoomCount; itemIndex++, j++)
									{
										// Every target row is checked before anything is written.
										// Any failed check returns before a record is started or
										// protection is lifted, so nothing is pasted.
										RoomElementViewModel.RoomElement clipboardRoomElement = clipboardRoomElementList[j];
										RoomElementViewModel.RoomElement item = this.vm.RoomElementsGrid.GetRowItem(itemIndex);
										// The target item may be null for an empty row; the ?.
										// comparisons below then compare against null.
										var clipboardRoomElementsGrid = clipboardRollFloorNames[j];
										// 空白で貼り付ける項目はクリアできるかチェック
										if ((clipboardRoomElement == null || !clipboardRoomElement.IsEnabled) && !this.vm.RoomElementsGrid.CanClearItemValue(itemIndex, RoomElementViewModel.ColumnIndex.ColIsEnabled))
										{
											return;
										}
										if ((clipboardRoomElement == null || string.IsNullOrWhiteSpace(clipboardRoomElementsGrid)) && !this.vm.RoomElementsGrid.CanClearItemValue(itemIndex, RoomElementViewModel.ColumnIndex.ColFloor))
										{
											return;
										}
										if ((clipboardRoomElement == null || !clipboardRoomElement.IsAirCondition) && !this.vm.RoomElementsGrid.CanClearItemValue(itemIndex, 5))
										{
											return;
										}
										if ((clipboardRoomElement == null || string.IsNullOrWhiteSpace(clipboardRoomElement.AcSystemNo)) && !this.vm.RoomElementsGrid.CanClearItemValue(itemIndex, RoomElementViewModel.ColumnIndex.ColAcSystemNo))
										{
											return;
										}

										// 階は値が違う場合のみ変更できるかチェック
										if (clipboardRoomElement != null)
										{
											// Floor, ventilation types and AC system number are
											// checked with CanSetItemValue only when they differ
											// from the target's current value.
											if (clipboardRoomElementsGrid != item?.FloorName)//値が違う場合のみテストを行わせる
											{
												if (!this.vm.RoomElementsGrid.CanSetItemValue(itemIndex, RoomElementViewModel.ColumnIndex.ColFloor, clipboardRoomElementsGrid))
												{
													return;
												}
											}
										}
										// 換気方法は値が異なる場合のみ変更できるかチェック
										if (clipboardRoomElement != null)
										{
											if (clipboardRoomElement.VentilationType1 != item?.VentilationType1)
											{
												if (!this.vm.RoomElementsGrid.CanSetItemValue(itemIndex, RoomElementViewModel.ColumnIndex.ColVentilationType1, clipboardRoomElement.VentilationType1))
												{
													return;
												}
											}

											if (clipboardRoomElement.VentilationType2 != item?.VentilationType2)
											{
												if (!this.vm.RoomElementsGrid.CanSetItemValue(itemIndex, RoomElementViewModel.ColumnIndex.ColVentilationType2, clipboardRoomElement.VentilationType2))
												{
													return;
												}
											}

											if (clipboardRoomElement.VentilationType3 != item?.VentilationType3)
											{
												if (!this.vm.RoomElementsGrid.CanSetItemValue(itemIndex, RoomElementViewModel.ColumnIndex.ColVentilationType3, clipboardRoomElement.VentilationType3))
												{
													return;
												}
											}

											if (clipboardRoomElement.VentilationTypeNone != item?.VentilationTypeNone)
											{
												if (!this.vm.RoomElementsGrid.CanSetItemValue(itemIndex, RoomElementViewModel.ColumnIndex.ColVentilationTypeNone, clipboardRoomElement.VentilationTypeNone))
												{
													return;
												}
											}
										}

										// 空調系統Noは値が異なる場合のみ変更できるかチェック
										if (clipboardRoomElement != null)
										{
											if (clipboardRoomElement.AcSystemNo != item?.AcSystemNo)
											{
												if (!this.vm.RoomElementsGrid.CanSetItemValue(itemIndex, RoomElementViewModel.ColumnIndex.ColAcSystemNo, clipboardRoomElement.AcSystemNo))
												{
													return;
												}
											}
										}
									}
								}
							}

							// 貼り付け開始
							this.gridControl.RecordGridOperation.StartRecord(this.gridControl.GridFunctionConstants.PasteRow);

							// 保護を解除
							grid.Protected = false;

							// This write pass uses the same index arithmetic as the check loop, so
							// it writes exactly the rows that were checked. Grid protection was
							// lifted just before it and is restored after Redraw.
							for (int i = 0; i < pasteUseNum; i++)
							{
								for (int itemIndex = range.Row + (i * clipboardRoomElementList.Count), j = 0; j < clipboardRoomElementList.Count && itemIndex < this.vm.RoomElementsGrid.MaxRoomCount; itemIndex++, j++)
								{
									var clipboardRoomElement = clipboardRoomElementList[j];
									var clipboardRoomElementsGrid = clipboardRollFloorNames[j];
									// 貼り付け実行.
									this.vm.RoomElementsGrid.PasteRoomElement(itemIndex, clipboardRoomElement, clipboardRoomElementsGrid);
								}
							}

							// The paste is recorded as a change without comparing old and new
							// values.
							this.gridControl.RecordGridOperation.StopRecord(true);

							// 行貼り付け
							CellRange cell = new CellRange(range.Row, -1, (range.Row + (pasteUseNum * clipboardRoomElementList.Count)) < grid.RowCount ? (pasteUseNum * clipboardRoomElementList.Count) : (grid.RowCount - range.Row), -1);
							// Afterwards the pasted rows are selected, clipped to the grid. With
							// range.Row 10, 6 pasted rows and RowCount 14, 16 is not below 14, so
							// 14 - 10 = 4 rows are selected. Column -1 selects whole rows.
							grid.Select(cell, SelectionType.New);// 貼り付けしたら行選択に切り替える

							this.vm.RoomElementsGrid.Redraw();

							// 保護を戻す
							grid.Protected = true;
						}
					}
					else if (dataObject.GetDataPresent(DataFormats.Text))
					{
						// Text path: the grid's built-in paste puts the text into cells,
						// RepairPastedCells adjusts them, and ChangeCellValue then commits them
						// through the view model with isSetValueReset false.
						grid.Protected = false;
						// GetDataPresent(DataFormats.Text) && GetDataPresent(DataFormats.UnicodeText) 
						grid.EditCommands.Paste.Execute(grid);

						// ペーストが正常にできたセルを取得
						IList<CellRange> pastedCells = GridTools.ToCellRanges(grid);

						// 貼り付け修正
						this.gridControl.RepairPastedCells(grid, pastedCells);

						// cellValue(cellPosition)にて一行ずつ再定義して貼り付けて行く.
						var cc = new EditGridControl<RoomElementViewModel.RoomElement>.ChangeCells(this.gridControl);
						// While IsPasteCell is true, CanPasteCellValue fills PasteCellRoomUidList
						// with the rooms touched. The list is reset first so no Uids are left from
						// an earlier paste.
						this.vm.RoomElementsGrid.IsPasteCell = true;
						this.vm.RoomElementsGrid.PasteCellRoomUidList = new List<Guid>();
						bool isValid = this.gridControl.CanPasteCellValue(grid, pastedCells);
						if (isValid && this.vm.RoomElementsGrid.PasteCellRoomUidList.Any())
						{

							// Rooms missing from the AcContainer are skipped. Zone Uids go into a
							// HashSet so a zone with several pasted rooms is passed only once to
							// CanClearRoom.
							var pasteCellRoomUidList = this.vm.RoomElementsGrid.PasteCellRoomUidList;
							var zoneUidList = new HashSet<Guid>();
							var roomUidList = new List<Guid>();

							for (int i = 0; i < pasteCellRoomUidList.Count; i++)
							{
								var room = Project.Current.AcContainer.Rooms.TryItem(pasteCellRoomUidList[i]);
								if (room != null)
								{
									zoneUidList.Add(room.ZoneUid);
									roomUidList.Add(room.Uid);
								}
							}
							isValid = this.vm.RoomElementsGrid.CanClearRoom(zoneUidList, roomUidList);
						}

						// The flag is turned off before ChangeCellValue, so collecting room Uids
						// only happens during the check.
						this.vm.RoomElementsGrid.IsPasteCell = false;
						cc.ChangeCellValue(grid, pastedCells, isSetValueReset: false, isValid: isValid, functionName: this.gridControl.GridFunctionConstants.CellPaste);

						// 保護を戻す
						grid.Protected = true;
					}
				}
			}
			finally
			{
				Mouse.OverrideCursor = oldCursor;
			}
		}

		/// <summary>
		/// insert_CanExecute
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void insert_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// In IsBloopMode insertion is always off. Otherwise it also needs the list unsorted
			// and the grid control's own check to pass.
			if (Root.Current.StartParam.IsBloopMode)
			{
				e.CanExecute = false;
				return;
			}

			bool isValid = !this.vm.RoomElementsGrid.IsSorted;

			this.gridControl.insert_CanExecute(sender, e);

			e.CanExecute = e.CanExecute & isValid;
		}

		/// <summary>
		/// delete_CanExecute
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// In IsBloopMode deletion is always off; otherwise the grid control alone decides.
			if (Root.Current.StartParam.IsBloopMode)
			{
				e.CanExecute = false;
				return;
			}

			this.gridControl.delete_CanExecute(sender, e);

			e.CanExecute = e.CanExecute;
		}

		/// <summary>
		/// delete_Executed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void delete_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.vm.RoomElementsGrid.IsShowMessage = true;

			Cursor oldCursor = Mouse.OverrideCursor;
			Mouse.OverrideCursor = Cursors.Wait;

			var grid = sender as GcSpreadGrid;
			// Ranges are handled from the bottom up, so deleting one range does not shift the
			// start rows of ranges above it. With ranges at rows 2 and 8, row 8 goes first and row
			// 2 still points at the same room.
			if (this.gridControl.CanDeleteRows())
			{
				var ranges = GridTools.ToCellRanges(grid).OrderByDescending(cell => cell.Row);

				// 行削除
				this.gridControl.RecordGridOperation.StartRecord(this.gridControl.GridFunctionConstants.DeleteRow);
				bool isModified = false;
				foreach (var range in ranges)
				{
					if (this.vm.RoomElementsGrid.Delete.EditRows(range.Row, range.RowCount))
					{
						isModified = true;
					}
				}
				// One DeleteRow record covers every range, and it counts as modified if any
				// EditRows call returned true.
				this.gridControl.RecordGridOperation.StopRecord(isModified);
				this.vm.RoomElementsGrid.Redraw();
			}

			Mouse.OverrideCursor = oldCursor;
		}

		/// <summary>
		/// cancelSortMode_CanExecute
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cancelSortMode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Cancelling the sort is only offered while a sort is active.
			e.CanExecute = this.vm.RoomElementsGrid.IsSorted;
		}

		/// <summary>
		/// cancelSortMode_Execute
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cancelSortMode_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			this.CancelSort();
		}

		/// <summary>
		/// Enabled only for exactly one selected range that is a single cell in columns 40 to 42,
		/// on a row that has an item marked IsAirCondition.
		/// </summary>
		private void createAcSystem_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			bool canExecute = false;

			var grid = sender as GcSpreadGrid;
			IList<CellRange> ranges = GridTools.ToCellRanges(grid);
			if (ranges.Count == 1)
			{
				CellRange firstPositionRange = ranges.FirstOrDefault();
				bool itemExists = this.vm.RoomElementsGrid.RowItemExists(firstPositionRange.Row);
				var roomElement = this.vm.RoomElementsGrid.GetRowItem(firstPositionRange.Row);
				// Because && short-circuits, roomElement.IsAirCondition is only read once
				// itemExists is true.
				if (itemExists && roomElement.IsAirCondition && firstPositionRange.Column >= 40 &&
					firstPositionRange.Column <= 42 && firstPositionRange.ColumnCount == 1 && firstPositionRange.RowCount == 1)
				{
					canExecute = true;
				}
			}

			e.CanExecute = canExecute;
		}

		/// <summary>
		/// Requires a row item whose room passes CanClearAcIndoorAppliance; otherwise nothing
		/// happens.
		/// </summary>
		private void createAcSystem_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.vm.RoomElementsGrid.IsShowMessage = true;

			var grid = sender as GcSpreadGrid;
			CellRange firstPositionRange = GridTools.ToCellRanges(grid).FirstOrDefault();
			var rowItem = this.vm.RoomElementsGrid.GetRowItem(firstPositionRange.Row);
			if (rowItem != null && this.vm.RoomElementsGrid.CanClearAcIndoorAppliance(rowItem.Room.Uid))
			{
				// BeginRecord and EndRecord wrap both the system creation and
				// Project.Current.Update, so both are recorded as one operation.
				var doRecorder = Project.Current.DoRecordServer.BeginRecord("諸元入力: 空調系統の新規作成");
				this.vm.RoomElementsGrid.CreateAcSystem(firstPositionRange.Row);
				Project.Current.Update();
				Project.Current.DoRecordServer.EndRecord(doRecorder);

				// 画面更新
				this.vm.Update();
				// Update and OnBindReset rebuild the view model and its bindings so the new system
				// appears in the grid.
				this.vm.OnBindReset();
			}
		}

		/// <summary>
		/// grid_previewMouseLeftButtonDown
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void grid_previewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// HitTest yields null for points that are not on a cell, and CanSort treats null as
			// not sortable.
			var grid = sender as GcSpreadGrid;
			CellHitTestInfo cellHitTestInfo = grid.HitTest(e.GetPosition(grid)) as CellHitTestInfo;

			if (this.CanSort(cellHitTestInfo))
			{
				// 編集中の場合は編集コミット(編集中の値を確定させる)
				if (grid.IsGridEditing())
				{
					// A pending edit is committed first, so the typed value is kept before rows
					// are reordered.
					grid.CommitCellEdit(view: true);
				}

				Cursor oldCursor = Mouse.OverrideCursor;
				Mouse.OverrideCursor = Cursors.Wait;


				// 並び替えをセット
				this.SetSortedColumn(cellHitTestInfo.ColumnIndex);

				// 並び順をセット
				if (this.vm.RoomElementsGrid.IsSorted)
				{
					// SortColumnIndex is only updated while a sort is active, so a cycle back to
					// None leaves the previous index in place.
					this.vm.RoomElementsGrid.SortColumnIndex = cellHitTestInfo.ColumnIndex;
				}

				Mouse.OverrideCursor = oldCursor;

				// 画面再表示
				this.vm.RoomElementsGrid.Redraw();
			}
		}

		private void grid_ViewCellChanged(object sender, GcSpreadGridEx.ViewCellChangedEventArgs e)
		{
			// Cells scrolled into view are filled on demand; cells already marked in
			// GridCellUpdateState are skipped.
			this.UpdateGridCells(e.ViewCellRanges);
		}

		/// <summary>
		/// メッセージ表示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void messenger_ShowMessage(object sender, MessengerEventArgs e)
		{
			// The user's button choice goes back to the view model through e.Result, which lets it
			// ask questions and wait for the answer.
			e.Result = MessageBox.Show(
				e.Message.MessageText,
				e.Message.Caption,
				e.Message.Button,
				e.Message.Icon
			);
		}

		/// <summary>
		/// グリッド更新
		/// </summary>
		private void UpdateGridColumns()
		{
			// Each column's visibility comes from the view model. The cursor and active cell are
			// only moved when the grid has rows.
			GcSpreadGridEx grid = this.roomGrid;
			RoomElementViewModel.RoomElementGrid roomElementGrid = this.vm.RoomElementsGrid;

			for (int i = 0, columnCount = grid.ColumnCount; i < columnCount; i++)
			{
				// 列の表示/非表示を設定
				grid.Columns[i].IsVisible = roomElementGrid.GetColumnsIsVisible(i);
			}

			if (grid.RowCount > 0)
			{
				roomElementGrid.MoveCursor();

				grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition();
			}
		}

		/// <summary>
		/// グリッド更新
		/// </summary>
		private void UpdateGrid()
		{
			// Columns are updated first so the position and selection saved below belong to the
			// current layout.
			GcSpreadGridEx grid = this.roomGrid;

			// 列を更新
			this.UpdateGridColumns();

			// These are captured before RowCount is reset, because resetting it discards the
			// grid's position and selection.
			CellPosition currentPosition = grid.ActiveCellPosition;
			ReadOnlyCollection<CellRange> selectedRanges = grid.SelectedRanges;

			// 行の再指定.
			grid.RowCount = 0;
			// Setting 0 and then MaxRoomCount rebuilds every row. SetCellPosition then restores
			// the saved position and selection.
			grid.RowCount = this.vm.RoomElementsGrid.MaxRoomCount;

			//---
			if (grid.RowCount > 0)
			{
				this.gridControl.GridCellUpdateState.MaxRowCount = this.vm.RoomElementsGrid.RowCount;
				this.gridControl.SetCellPosition(currentPosition, selectedRanges);
			}

			// Layout has to be current before GetViewCellRanges can report which cells are on
			// screen.
			grid.UpdateLayout();

			// Clearing the state marks every cell stale, so the visible cells below are all
			// refilled.
			this.gridControl.GridCellUpdateState.Clear();

			// 画面表示部分を更新
			IEnumerable<CellRange> cellRanges = GcSpreadGridEx.GetViewCellRanges(grid);
			this.UpdateGridCells(cellRanges);
		}

		/// <summary>
		/// For each cell not yet marked, it sets the value, the cell type text, the lock state and
		/// the background, then marks the cell done.
		/// </summary>
		private void UpdateGridCells(IEnumerable<CellRange> cellRanges)
		{
			foreach (var cellRange in cellRanges)
			{
				for (int row = cellRange.Row; row < cellRange.Row + cellRange.RowCount; row++)
				{
					for (int column = cellRange.Column; column < cellRange.Column + cellRange.ColumnCount; column++)
					{
						if (!this.gridControl.GridCellUpdateState.GetState(row, column))
						{
							// セルの値更新
							this.gridControl.UpdateCellValue(row, column, null);

							// プロパティがオブジェクトのリストの場合は値の表示を変更です
							bool isOverWriteCellType = this.vm.RoomElementsGrid.GetCellTypeIsChanged(row, column);
							this.gridControl.OverWriteCellTypeText(row, column, isOverWriteCellType);

							// セルをロック・背景色を変更
							this.gridControl.SetCellLockedAndBackground(row, column);

							// 更新が完了したセルの状態をセットしておく.
							this.gridControl.GridCellUpdateState.SetState(row, column);

							// 同じ空調系統の行も更新
							if (column == 41 || column == 42)
							{
								RoomElementViewModel.RoomElement roomElement = this.vm.RoomElementsGrid.GetRowItem(row);
								if (roomElement != null && roomElement.IsAirCondition)
								{
									// 選択行と同じ空調設備の行
									for (int i = 0; i < this.roomGrid.RowCount; i++)
									{
										if (i != row)
										{
											RoomElementViewModel.RoomElement currentRoomElement = this.vm.RoomElementsGrid.GetRowItem(i);
											if (currentRoomElement != null)
											{
												if (currentRoomElement.AcSystem != null && roomElement.AcSystemNo == currentRoomElement.AcSystemNo)
												{
													// セルの値更新
													this.gridControl.UpdateCellValue(i, column, null);

													// セルをロック・背景色を変更
													this.gridControl.SetCellLockedAndBackground(i, column);

													// 更新が完了したセルの状態をセットしておく.
													this.gridControl.GridCellUpdateState.SetState(i, column);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// コンボボックス設定
		/// </summary>
		private void SetComboBox()
		{
			// 階
			int column = RoomElementViewModel.ColumnIndex.ColFloor;
            // Rooftop floors are left out of the floor choices.
            var floors = Project.Current.FloorContainer.Items.Where(item => item.IsRoofTop == false);
            this.gridControl.SetColumnCellTypeComboBox(column, floors, true, false);

			// 複数系統
			column = RoomElementViewModel.ColumnIndex.ColMultiAcSystem;
			var roomGroupList = this.vm.RoomGroupList;
			this.gridControl.SetColumnCellTypeComboBox(column, roomGroupList, false, false);

			// AC系統
			column = RoomElementViewModel.ColumnIndex.ColAcSystemNo;
			IEnumerable<ColumnInfo> columnInfoList = this.vm.RoomElementsGrid.AcSystemColumnInfoList;
			// Systems are listed with a blank AcSystem(true) inserted first, then reordered by
			// ConvertUtilities.ToInt of SystemNo and reduced to SystemNo, Name and Number.
			// SystemNo is the member written back to the cell.
			var acSystemList = Project.Current.AcContainer.Systems.OrderBy(item => item.SystemNo).ToList();
			acSystemList.Insert(0, new AcSystem(true));
			var items = acSystemList.Select(item => new { SystemNo = item.SystemNo, Index = ConvertUtilities.ToInt(item.SystemNo), Name = item.Name, Number = item.Number })
				.OrderBy(item => item.Index).Select(item => new { SystemNo = item.SystemNo, Name = item.Name, Number = item.Number });
			string memberPath = "SystemNo";
			this.gridControl.SetMultipleColumnComboBoxCellType(column, columnInfoList, items, memberPath);

			// 室内設定条件表
			column = RoomElementViewModel.ColumnIndex.ColIndoorConditionMaster;
			var indoorConditionMasterList = Project.Current.BuildingInfo.IndoorConditionMasterContainer.Items;
			this.gridControl.SetColumnCellTypeComboBox(column, indoorConditionMasterList, false, false);

			// 照明器具表
			column = RoomElementViewModel.ColumnIndex.ColRoomLightingMaster;
			this.gridControl.SetMultipleColumnComboBoxCellType(column, Project.Current.BuildingInfo.RoomLightingMasterContainer.ColumnInfoList, Project.Current.BuildingInfo.RoomLightingMasterContainer.Items, "Name");

			// 照明形式
			column = RoomElementViewModel.ColumnIndex.ColLightingType;
			// Lighting types are offered by their display names rather than as enum values.
			var lightingFormTypes = this.vm.LightingFormTypes.Select(item => item.DisplayName()).ToArray();
			this.gridControl.SetColumnCellTypeComboBox(column, lightingFormTypes, false, false);

			// 人体発熱表
			int column1 = RoomElementViewModel.ColumnIndex.ColWorkPeoples;
			// The human heat table comes from MasterData.Current, while the other master tables
			// come from the project's BuildingInfo.
			this.gridControl.SetMultipleColumnComboBoxCellType(column1, MasterData.Current.RoomHumanMasterContainer.ColumnInfoList, MasterData.Current.RoomHumanMasterContainer.Items, "Name");

			// その他機器発熱表
			int column2 = RoomElementViewModel.ColumnIndex.ColOtherInnerHeatMaster;
			this.gridControl.SetMultipleColumnComboBoxCellType(column2, Project.Current.BuildingInfo.RoomOtherInnerHeatMasterContainer.ColumnInfoList, Project.Current.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items, "Name");
		}

		#region 固定コンボボックス設定

		/// <summary>
		/// Called once during setup, because AirConditionCalcTypes are treated as a fixed list.
		/// </summary>
		private void SetFixedComboBox()
		{
			// AC計算方法
			int column = RoomElementViewModel.ColumnIndex.ColAcCalcType;
			var acCalcTypes = this.vm.AirConditionCalcTypes;
			this.gridControl.SetColumnCellTypeComboBox(column, acCalcTypes, false, false);

		}

		#endregion

		/// <summary>
		///  ボタンセルコマンド設定
		/// </summary>
		private void SetButtonCommand()
		{
			GcSpreadGridEx grid = this.roomGrid;

			int column = RoomElementViewModel.ColumnIndex.ColSpecialVentilationDetail;
			// The column must use a ButtonCellType; otherwise the as-cast gives null and the next
			// line throws.
			var cellType = grid.Columns[column].CellType as GrapeCity.Windows.SpreadGrid.ButtonCellType;

			// 特殊換気設定コマンド指定
			cellType.Command = this.vm.SpecialVentilationDetailView;

			// UpdateProperties is called after the command is assigned, so the change reaches the
			// grid's cells.
			cellType.UpdateProperties();
		}

		/// <summary>
		/// copyイベント
		/// </summary>
		/// <param name="grid"></param>
		private void CopyExecute(GcSpreadGrid grid)
		{
			// 範囲選択の最初
			CellRange range = grid.SelectedRanges.FirstOrDefault();
			// Text is always placed on the clipboard. Whole-row or whole-column selections also
			// store the selected rooms and their floor names as JSON, each keyed by its type's
			// FullName, which paste_Executed looks for.
			if (range != null)
			{
				var dataObject = new DataObject();

				// テキスト
				string serializeText = this.gridControl.GetSelectedRangesText(grid);
				dataObject.SetData(DataFormats.Text, serializeText);

				// 範囲選択で分岐(範囲選択以外からコピーされたらテキストを送信)
				if (range.RangeType == CellRangeType.Row || range.RangeType == CellRangeType.Column)
				{
					// 勝手にシリアライズされると、不要なデータがクリップボードに格納されるので
					List<RoomElementViewModel.RoomElement> serializeRooms = this.vm.RoomElementsGrid.GetSelectedRoomElementList();

					// 階名のリスト
					List<string> roomFloorNames = new List<string>();

					foreach (RoomElementViewModel.RoomElement roomElement in serializeRooms)
					{
						// Null rooms still add a null entry, so floor names stay index-aligned
						// with the room list.
						roomFloorNames.Add(roomElement?.FloorName);
					}

					// 階名は別のデータとしてシリアライズする

					//シリアライズ
					serializeText = serializeRooms.SerializeJson();
					dataObject.SetData(typeof(List<RoomElementViewModel.RoomElement>).FullName, serializeText);

					serializeText = roomFloorNames.SerializeJson();
					dataObject.SetData(typeof(List<string>).FullName, serializeText);
				}

				try
				{
					// Exceptions from Clipboard.Clear or SetDataObject are swallowed, so a failed
					// copy shows no message.
					Clipboard.Clear();
					Clipboard.SetDataObject(dataObject);
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// 行の並び替え可能判定
		/// </summary>
		/// <param name="cellHitTestInfo"></param>
		/// <returns></returns>
		private bool CanSort(CellHitTestInfo cellHitTestInfo)
		{
			// Sorting needs a click in the column header, existing rows or an active sort, and a
			// header cell that can carry the indicator.
			bool isSortable = false;

			if (cellHitTestInfo != null)
			{
				// 項目ヘッダ
				if (cellHitTestInfo.Area == SpreadArea.ColumnHeader)
				{
					// ソート中もしくは行データがある場合
					if (this.vm.RoomElementsGrid.IsSorted || this.vm.RoomElementsGrid.RowItems.Any())
					{
						isSortable = true;
					}

					// ソートインジケータを表示しているセルのみ
					if (isSortable && !IsSortIndicatorShowed(cellHitTestInfo.RowIndex, cellHitTestInfo.ColumnIndex))
					{
						isSortable = false;
					}
				}
			}

			return isSortable;
		}

		/// <summary>
		/// ソートインジケータ表示判定
		/// </summary>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		private bool IsSortIndicatorShowed(int row, int column)
		{
			bool isSortIndicatorShowed = false;

			GcSpreadGridEx grid = this.roomGrid;

			// 下の行
			int underRow;
			// For spanned header cells the bottom row of the span counts. With 3 header rows, a
			// cell at row 0 spanning 2 rows ends at row 1, which is RowCount - 2, so it qualifies.
			// An unspanned cell at row 0 does not.
			CellRange cellRange = grid.ColumnHeader.GetSpanInfo(row, column);
			if (cellRange != null)
			{
				underRow = cellRange.Row + cellRange.RowCount - 1;
			}
			else
			{
				underRow = row;
			}

			if (underRow == grid.ColumnHeader.RowCount - 2 || underRow == grid.ColumnHeader.RowCount - 1)
			{
				isSortIndicatorShowed = true;
			}

			return isSortIndicatorShowed;
		}

		/// <summary>
		/// ソートインジケータセット
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="headerRow"></param>
		/// <param name="headerColumn"></param>
		/// <param name="sortOrderType"></param>
		private static void SetSortIndicator(GcSpreadGrid grid, int headerRow, int headerColumn, ModelConstants.SortOrderTypes sortOrderType)
		{
			// Any ImageCellType left in the header row is turned back into empty text first, so at
			// most one indicator shows.
			for (int i = 0; i < grid.ColumnCount; i++)
			{
				Cell cell = grid.ColumnHeader[headerRow, i];

				// 古いソート
				if (cell.CellType is ImageCellType)
				{
					cell.CellType = new TextCellType();
					cell.Text = null;
				}
			}

			// 新たにソートをセット
			if (sortOrderType != ModelConstants.SortOrderTypes.None)
			{
				// An image is only placed when the order is not None, so the None entry of the
				// dictionary is never read here.
				Cell cell = grid.ColumnHeader[headerRow, headerColumn];
				cell.CellType = new ImageCellType() { Stretch = System.Windows.Media.Stretch.None };
				cell.Value = sortOrderImageDic[(int)sortOrderType];
			}
		}

		/// <summary>
		/// ソート列セット
		/// </summary>
		/// <param name="column"></param>
		private void SetSortedColumn(int column)
		{
			RoomElementViewModel.RoomElementGrid gridObj = this.vm.RoomElementsGrid;

			// Clicking a new column starts it in ascending order; clicking the same column moves
			// to the next order.
			if (column != gridObj.ActiveSortedColumn)
			{
				this.vm.RoomElementsGrid.ActiveSortedColumn = column;

				gridObj.ActiveSortOrderType = ModelConstants.SortOrderTypes.昇順;
			}
			else
			{
				gridObj.ActiveSortOrderType = this.ChangeSortOrderType(gridObj.ActiveSortOrderType);
			}
		}

		/// <summary>
		///  ソート順を変更
		/// </summary>
		/// <param name="sortOrderType"></param>
		/// <returns></returns>
		private ModelConstants.SortOrderTypes ChangeSortOrderType(ModelConstants.SortOrderTypes sortOrderType)
		{
			// The cycle is None to ascending to descending to None; any other value also yields
			// None.
			ModelConstants.SortOrderTypes type = ModelConstants.SortOrderTypes.None;

			switch (sortOrderType)
			{
				// None -> 昇順
				case ModelConstants.SortOrderTypes.None:
					type = ModelConstants.SortOrderTypes.昇順;
					break;

				// 昇順 -> 降順
				case ModelConstants.SortOrderTypes.昇順:
					type = ModelConstants.SortOrderTypes.降順;
					break;

				// 降順 -> None
				case ModelConstants.SortOrderTypes.降順:
					type = ModelConstants.SortOrderTypes.None;
					break;
			}

			return type;
		}

		/// <summary>
		/// ソート解除
		/// </summary>
		private void CancelSort()
		{
			// The sort order is reset before Redraw, so the grid is redrawn without a sort.
			this.vm.RoomElementsGrid.ResetSortOrderType();
			this.vm.RoomElementsGrid.Redraw();
		}
	}
}
