/*
 * Shows a load result table (roomGrid) and a correction coefficient table (coefGrid), each driven
 * through an EditGridControl bound to a view model grid. Setup happens on the first Loaded with a
 * DataContext. Every Loaded reloads both grids, reapplies their settings and command bindings, and
 * hooks roomGrid's ViewCellChanged event. Room grid cells are filled lazily: UpdateGrid rebuilds
 * the rows and clears GridCellUpdateState, then UpdateGridCells fills only the cells in the ranges
 * it gets that are not yet marked. ViewCellChanged calls it again with the ranges that come into
 * view. View model notifications choose between a full rebuild, one row, or column visibility.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View {
	/// <summary>
	/// LoadResultView.xaml の相互作用ロジック
	/// </summary>
    public partial class LoadResultView : UserControl, IWorkView, IClearViewable {
		/// <summary>
		/// ViewModel
		/// </summary>
		private LoadResultViewModel vm;
		/// <summary>
		/// Both grid controls stay null until the first Loaded with a DataContext, which is why
		/// ClearView, RefreshViewModel and Unloaded check for null.
		/// </summary>
		EditGridControl<LoadResultViewModel.SHLoadCorrectionCoef> correctionCoefGridControl = null;
		EditGridControl<LoadResultViewModel.LoadResult> loadResultGridControl = null;

        public LoadResultView() {
            InitializeComponent();
        }

        /// <summary>
        /// Moves the room grid cursor back to the first cell; it does nothing before the view has
        /// loaded.
        /// </summary>
        public void ClearView() {
            if (loadResultGridControl != null) {
                loadResultGridControl.MoveCellPositionToFirst();
            }
        }

        /// <summary>
        /// Asks the view model to rebuild its data, then reapplies the room grid's settings;
        /// DataContext must already be set.
        /// </summary>
        public void RefreshViewModel() {
            ((ViewModelBase)DataContext).Update();
            if (loadResultGridControl != null) {
                loadResultGridControl.LoadSetting(true);
            }
        }

        /// <summary>
        /// ロード時処理
        /// </summary>
        /// <param name="sender">View</param>
        /// <param name="e">イベント情報</param>
        void this_Loaded(object sender, RoutedEventArgs e) {
			// One-time setup: the view model, its event subscriptions and both grid controls are
			// created only on the first load that has a DataContext.
			if ((vm == null) && (DataContext != null)) {
				vm = (LoadResultViewModel)DataContext;

				vm.PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);
				vm.Messenger.ShowMessage += new Messenger.ShowMessageEventHandler(messenger_ShowMessage);

				// One GridFunctionConstants instance is shared by both grid controls, so edits on
				// either grid are recorded under the same operation names.
				GridFunctionConstants functionConstants = new GridFunctionConstants() {
					CellEdit = "負荷確認: セル編集",
					CellClear = "負荷確認: セルクリア",
					CellCut = "負荷確認: セル切り取り",
					CellPaste = "負荷確認: セル貼り付け",
					CellDragFill = "負荷確認: オートフィル"
				};

				//修正係数グリッドコントロールの初期化
				correctionCoefGridControl = new EditGridControl<LoadResultViewModel.SHLoadCorrectionCoef>(
					coefGrid,
					vm.SHCorrectionCoefGrid,
					true);
				correctionCoefGridControl.AddEventHandler();
				// Each grid control gets its own RecordGridOperation, while sharing the constants
				// object.
				correctionCoefGridControl.RecordGridOperation = new RecordGridOperation();
				correctionCoefGridControl.GridFunctionConstants = functionConstants;

				//メイングリッドコントロールの初期化
				loadResultGridControl = new EditGridControl<LoadResultViewModel.LoadResult>(
					roomGrid,
					vm.LoadGrid,
					true);
				loadResultGridControl.AddEventHandler();
				loadResultGridControl.RecordGridOperation = new RecordGridOperation();
				loadResultGridControl.GridFunctionConstants = functionConstants;
			}
			// The room grid is rebuilt through UpdateGrid, which also restores the cursor and
			// fills the visible cells. The coefficient grid is updated through its control.
			if (vm != null) {
				UpdateGrid();
				correctionCoefGridControl.UpdateGrid(null);
			}

            if (correctionCoefGridControl != null) {
                // The coefficient grid is focused first; when the room grid exists, focus moves to
                // it below, so the room grid usually ends up focused.
                correctionCoefGridControl.LoadSetting(GridControlBase.EnterDirections.Right, true);
				coefGrid.Focus();
				correctionCoefGridControl.AddCommandBindings();
            }

            if (loadResultGridControl != null) {
                loadResultGridControl.LoadSetting(true);
				roomGrid.Focus();
				loadResultGridControl.AddCommandBindings();
				// The ViewCellChanged handler is removed before it is added on every Loaded, so
				// only one subscription exists.
				roomGrid.ViewCellChanged -= new GcSpreadGridEx.ViewCellChangedEventHandler(grid_ViewCellChanged);
				roomGrid.ViewCellChanged += new GcSpreadGridEx.ViewCellChangedEventHandler(grid_ViewCellChanged);				
			}
			//部屋の行がない場合は修正係数グリッドにフォーカスを設定
			if (!roomGrid.Rows.Any()) {
				coefGrid.Focus();
			}
		}

        /// <summary>
        /// アンロード時処理
        /// </summary>
        /// <param name="sender">View</param>
        /// <param name="e">イベント情報</param>
        void this_Unloaded(object sender, RoutedEventArgs e) {
            // Releases each grid control's settings; the controls themselves are kept for the next
            // Loaded.
            if (loadResultGridControl != null) {
                loadResultGridControl.UnloadSetting();
            }
            if (correctionCoefGridControl != null) {
                correctionCoefGridControl.UnloadSetting();
            }
        }

        /// <summary>
        /// ViewModelのプロパティ変更時処理(ViewModelの変化をViewに反映)
        /// </summary>
        /// <param name="sender">ViewModel</param>
        /// <param name="e">イベント情報</param>
        void vm_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			GcSpreadGridEx grid = roomGrid;
			// "this" means the whole view model changed: rebind the DataContext, then rebuild the
			// room grid and refresh the coefficient grid.
			if (e.PropertyName == "this") {
				Object obj = DataContext;
				// binding弱点対策(2012/02/20 暫定対応)
				DataContext = null;
				DataContext = obj;
				UpdateGrid();
				correctionCoefGridControl.UpdateGrid(null);
			} else if (e.PropertyName == AbstractGridBase.UpdateGridRow) {
				// ActiveRowIndex is negative when no row is active. Otherwise one full row is
				// passed, e.g. row 3 of a 10-column grid gives CellRange(3, 0, 1, 10).
				// UpdateGridCells skips cells already marked in GridCellUpdateState but reapplies
				// that row's maximum-value backgrounds.
				if (grid.ActiveRowIndex >= 0) {
					UpdateGridCells(new CellRange[] { new CellRange(grid.ActiveRowIndex, 0, 1, grid.ColumnCount) });
				}
			} else if (e.PropertyName == AbstractGridBase.UpdateGridColumn) {
                UpdateGridColumns();
            }
        }

		/// <summary>
		/// グリッドのビューセルが変更された時のイベント処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント情報</param>
		void grid_ViewCellChanged(object sender, GcSpreadGridEx.ViewCellChangedEventArgs e) {
			// Fills cells as they scroll into view, so only cells that have been seen are ever
			// filled.
			UpdateGridCells(e.ViewCellRanges);
		}

		/// <summary>
		/// Message表示処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント情報</param>
		void messenger_ShowMessage(object sender, MessengerEventArgs e) {
			// The user's button choice is passed back to the view model through e.Result.
			e.Result = System.Windows.MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
		}

        /// <summary>
        /// Copies each column's visibility from the view model. When there are rows, the view model
        /// moves its cursor and the grid takes the active cell that the grid control computes.
        /// </summary>
        void UpdateGridColumns() {
			GcSpreadGridEx grid = roomGrid;
			int columnCount = grid.ColumnCount;
			LoadResultViewModel.LoadResultGrid vmLoadGrid = vm.LoadGrid;
			for (int j = 0; j < columnCount; j++) {
                grid.Columns[j].IsVisible = vmLoadGrid.GetColumnsIsVisible(j);
			}
			if (grid.RowCount > 0) {
                vmLoadGrid.MoveCursor();
                grid.ActiveCellPosition = loadResultGridControl.GetNewActiveCellPosition();
			}
		}

        void UpdateGrid() {
			GcSpreadGridEx grid = roomGrid;
            UpdateGridColumns();
            // Position and selection are saved before RowCount is reset to 0, which drops every
            // row, so that they can be restored afterwards.
            CellPosition cellposition = grid.ActiveCellPosition;
            ReadOnlyCollection<CellRange> cellRanges = grid.SelectedRanges;
			grid.RowCount = 0;
			grid.RowCount = vm.LoadGrid.RowCount;
			if (grid.RowCount > 0) {
				loadResultGridControl.SetCellPosition(cellposition, cellRanges);
			}
			// The layout is updated before GetViewCellRanges so the visible ranges match the new
			// row count. The update state is cleared so every visible cell is filled again.
			grid.UpdateLayout();
            loadResultGridControl.GridCellUpdateState.Clear();
			IEnumerable<CellRange> viewCellRanges = GcSpreadGridEx.GetViewCellRanges(grid);
            UpdateGridCells(viewCellRanges);
		}

		/// <summary>
		/// グリッドのセルイベント処理
		/// </summary>
		/// <param name="cellRanges">ビューセル</param>
		void UpdateGridCells(IEnumerable<CellRange> cellRanges) {
			GcSpreadGridEx grid = roomGrid;
			LoadResultViewModel.LoadResultGrid vmLoadGrid = vm.LoadGrid;
            foreach (CellRange cellRange in cellRanges) {
                // Ranges run from Row up to Row + RowCount exclusive; e.g. Row 5 with RowCount 3
                // covers rows 5, 6 and 7.
                for (int ro = cellRange.Row; ro < cellRange.Row + cellRange.RowCount; ro++) {
                    for (int co = cellRange.Column; co < cellRange.Column + cellRange.ColumnCount; co++) {
                        // A cell is filled, locked or unlocked, colored, and then marked, so later
                        // calls for the same cell skip it until UpdateGrid clears the state.
                        if (!loadResultGridControl.GridCellUpdateState.GetState(ro, co)) {
							loadResultGridControl.UpdateCellValue(ro, co, null);
							loadResultGridControl.SetCellLockedAndBackground(ro, co);
                            loadResultGridControl.GridCellUpdateState.SetState(ro, co);
                        }
                    }
					// Maximum-value backgrounds are set for every row in the range, whether or not
					// its cells were just filled. Each call uses the column that the view model
					// returns for that row.
					GridTools.SetMaxValueCellBackground(grid, ro, vmLoadGrid.GetIndoorMaxSHLoadTimeValueCol(ro));
					GridTools.SetMaxValueCellBackground(grid, ro, vmLoadGrid.GetIndoorMaxLHLoadTimeValueCol(ro));
					GridTools.SetMaxValueCellBackground(grid, ro, vmLoadGrid.GetOutdoorMaxSHLoadTimeValueCol(ro));
					GridTools.SetMaxValueCellBackground(grid, ro, vmLoadGrid.GetOutdoorMaxLHLoadTimeValueCol(ro));
					GridTools.SetMaxValueCellBackground(grid, ro, vmLoadGrid.GetOutdoorMaxLoadTimeValueCol(ro));
					GridTools.SetMaxValueCellBackground(grid, ro, vmLoadGrid.GetTotalMaxSHLoadTimeValueCol(ro));
					GridTools.SetMaxValueCellBackground(grid, ro, vmLoadGrid.GetTotalMaxLHLoadTimeValueCol(ro));
					GridTools.SetMaxValueCellBackground(grid, ro, vmLoadGrid.GetTotalMaxLoadTimeValueCol(ro));
					GridTools.SetMaxValueCellBackground(grid, ro, vmLoadGrid.GetUnitMaxLoadTimeValueCol(ro));
				}
			}
		}

        /// <summary>
        /// Empty handler; checking a box triggers no code here.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e) {
        }
	}
}
