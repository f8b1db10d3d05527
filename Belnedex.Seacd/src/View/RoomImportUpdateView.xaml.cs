/*
 * Shows import conditions in a spread grid and colours each cell by what the view model's match
 * checks return. On the first Loaded it takes the view model from DataContext, subscribes to its
 * property changes and messages, gives it the two close callbacks, and wraps the grid in an
 * EditGridControl. Every Loaded then repaints the grid, puts the active cell on the first unlocked
 * cell and reapplies the grid control's settings. Window placement is read from AppConfig when the
 * window source is initialized and written back when the window closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GrapeCity.Windows.SpreadGrid;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
	/// <summary>
	/// RoomImportUpdateView.xaml の相互作用ロジック
	/// </summary>
	public partial class RoomImportUpdateView
	{
		private RoomImportUpdateViewModel vm;
		private EditGridControl<RoomImportUpdateViewModel.ImportCondition> gridControl;

		public RoomImportUpdateView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Loadedイベントの処理
		/// </summary>
		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			var grid = itemGrid;

			// Because wiring only runs while vm is still null, a repeated Loaded skips the
			// subscriptions and the EditGridControl creation and only repaints.
			if (vm == null && this.DataContext != null)
			{
				vm = (RoomImportUpdateViewModel)this.DataContext;
				vm.PropertyChanged += vm_PropertyChanged;
				vm.Messenger.ShowMessage += messenger_ShowMessage;
				// Setting DialogResult to true ends the modal dialog as accepted; CloseViewHandler
				// closes it without setting a result.
				vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
				vm.CloseViewHandler = () => { this.Close(); };

				// 編集グリッドを設定する
				gridControl = new EditGridControl<RoomImportUpdateViewModel.ImportCondition>(grid, vm.ImportEditGrid, true);
				gridControl.AddEventHandler();
			}

			if (vm != null)
			{
				UpdateGrid(grid);
				// Runs after UpdateGrid, so the first unlocked cell replaces the position that
				// UpdateGrid restored.
				grid.ActiveCellPosition = GetInitActivCellPosition(grid);
			}

			if (gridControl != null)
			{
				gridControl.LoadSetting();
				grid.Focus();
				gridControl.AddCommandBindings();
			}

			grid.HighlightHeader = HighlightHeader.None;
		}

		/// <summary>
		/// Unloadedイベントの処理
		/// </summary>
		private void this_Unloaded(object sender, RoutedEventArgs e)
		{
			if (gridControl != null)
			{
				gridControl.UnloadSetting();
			}
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			// ひとつ前の 配置情報 を取得。
			base.OnSourceInitialized(e);
			// The key is the runtime type name plus "_Placement", so each window class keeps its
			// own placement; when no value is stored, the window keeps its default position.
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
			// SaveFile runs on every close, so the placement is written to disk right away.
			AppConfig.Current.SetValue(this.GetType().Name + "_Placement", placementJson);
			AppConfig.Current.SaveFile();
		}

		/// <summary>
		/// 室条件照合：メッセージ表示
		/// </summary>
		private void messenger_ShowMessage(object sender, MessengerEventArgs e)
		{
			e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
		}

		/// <summary>
		/// ViewModelプロパティ変更時の処理
		/// </summary>
		private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The view model raises the name "this" to ask for a full refresh; setting DataContext
			// to null and back makes every binding read its value again before the grid is
			// repainted.
			if (e.PropertyName == "this")
			{
				var context = this.DataContext;
				this.DataContext = null;
				this.DataContext = context;

				UpdateGrid(itemGrid);
			}
		}

		/// <summary>
		/// グリッドの更新処理
		/// </summary>
		private void UpdateGrid(GcSpreadGrid grid)
		{
			var pos = grid.ActiveCellPosition;
			// Only the row count comes from the view model; the columns stay as the grid already
			// defines them.
			grid.RowCount = vm.ImportEditGrid.RowCount;


			for (int row = 0; row < grid.RowCount; row++)
			{
				// IsAllMatch is checked first, so a row where it is true is grey in every column
				// even where IsMatch would fail; red applies only to cells of the other rows that
				// fail IsMatch.
				bool isAllMatch = vm.IsAllMatch(row);

				for (int col = 0; col < grid.ColumnCount; col++)
				{
					gridControl.UpdateCellValue(row, col);

					//// セルの背景色などを編集できない状態にする
					gridControl.SetCellLockedAndBackground(row, col);

					// 照合結果が条件外だったら、文字色を変更
					if (isAllMatch)
					{
						// 集計対象外行の文字色
						grid[row, col].Foreground = new SolidColorBrush(Colors.Gray);
					}
					else if (!vm.IsMatch(row, col))
					{
						// 条件外の文字色
						grid[row, col].Foreground = new SolidColorBrush(Colors.Red);
					}
					else
					{
						// Clearing the brush removes grey or red left on this cell by an earlier
						// repaint.
						grid[row, col].Foreground = null;
					}
				}
			}

			// The position saved before the row count changed is handed to the grid control, which
			// computes the active cell for the new row count.
			grid.ActiveCellPosition = gridControl.GetNewActiveCellPosition(pos.Row, pos.Column);
		}

		/// <summary>
		/// 初めにアクティブにしておくセルの位置を取得する処理
		/// </summary>
		public CellPosition GetInitActivCellPosition(GcSpreadGrid grid)
		{
			// Scans row by row, left to right, so the first unlocked cell in the lowest row wins;
			// it returns CellPosition.Empty when the grid has no rows or every cell is locked.
			var cellPosition = CellPosition.Empty;
			bool exit = false;

			for (int row = 0; row < grid.RowCount; row++)
			{
				for (int col = 0; col < grid.ColumnCount; col++)
				{
					if (vm.ImportEditGrid.CellView.IsLocked(row, col) != true)
					{
						cellPosition = new CellPosition(row, col);
						exit = true;
						break;
					}
				}
				if (exit) break;
			}
			return cellPosition;
		}
	}
}
