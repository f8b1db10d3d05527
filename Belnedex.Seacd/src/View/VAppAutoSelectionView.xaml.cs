/*
 * Code-behind for a window showing a grid bound to VAppAutoSelectionViewModel, which runs the view
 * model's automatic selection once the window is idle after loading. The first Loaded that finds a
 * DataContext wires the view model, its messenger and its close callbacks, and builds an
 * EditGridControl; later Loaded calls skip that step. Every Loaded then fills the grid, reapplies
 * settings and bindings, and attaches a ThreadIdle handler that detaches itself and calls
 * AutoSelection. Property change "this" rebuilds the whole grid, and UpdateGridRow repaints the
 * active row. Window placement is restored from and saved to AppConfig under a key derived from
 * the class name.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Command;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
	/// <summary>VAppAutoSelectionView.xaml の相互作用ロジック</summary>
	public partial class VAppAutoSelectionView : Window
	{
		private VAppAutoSelectionViewModel vm;
		private EditGridControl<VAppAutoSelectionViewModel.VAppAutoSelectionItem> gridControl;

		public VAppAutoSelectionView()
		{
			InitializeComponent();
		}

		private void this_Loaded(object sender, RoutedEventArgs e)
		{

			var grid = this.itemGrid;
			if (vm == null && this.DataContext != null)
			{
				vm = (VAppAutoSelectionViewModel)this.DataContext;
				vm.PropertyChanged += this.vm_PropertyChanged;
				vm.Messenger.ShowMessage += this.messenger_ShowMessage;

				vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
				vm.CloseViewHandler = () => { this.Close(); };

				gridControl = new EditGridControl<VAppAutoSelectionViewModel.VAppAutoSelectionItem>(grid, vm.VAppAutoSelectionViewModelGrid, true);
				gridControl.AddEventHandler();

				// The row height is set only in the one-time wiring block.
				grid.DefaultRowHeight = 40;
			}

			if (vm != null)
			{
				this.UpdateGrid();
			}

			if (gridControl != null)
			{
				this.gridControl.LoadSetting();

				// Unlike RoomGroupView, these are the grid control's own bindings, with no
				// read-only gate added here.
				this.gridControl.AddCommandBindings();
			}

			// ThreadIdleにアタッチ
			System.Windows.Interop.ComponentDispatcher.ThreadIdle += OnLoadedIdle;
		}

		/// <summary>
		/// ThreadIdle is raised once the dispatcher has no pending work, so AutoSelection runs
		/// after the work queued by Loaded. The handler is attached on every Loaded and removes
		/// itself first, so each attachment runs AutoSelection at most once.
		/// </summary>
		private void OnLoadedIdle(object sender, EventArgs e)
		{
			// 1回だけ実行したいのでハンドラ解除
			System.Windows.Interop.ComponentDispatcher.ThreadIdle -= OnLoadedIdle;

			// Nothing runs if DataContext was null at load.
			vm?.AutoSelection();
		}
		private void this_Unloaded(object sender, RoutedEventArgs e)
		{
			this.gridControl?.UnloadSetting();
		}

		private void messenger_ShowMessage(object sender, MessengerEventArgs e)
		{
			e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			var windowPlc = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", null);
			if (windowPlc != null)
			{
				var pwp = CommonEntity.EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(windowPlc);
				WindowInitializeTools.SetPlacement(this, pwp);
			}

			WindowInitializeTools.SetMinMaxButton(this, false, true);

			// This window takes focus at source initialization, not in Loaded.
			this.itemGrid.Focus();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			var wp = WindowInitializeTools.GetPlacement(this);
			var serWp = CommonEntity.EntityBase.SerializeJson(wp);
			AppConfig.Current.SetValue(this.GetType().Name + "_Placement", serWp);
			AppConfig.Current.SaveFile();
		}

		private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var grid = this.itemGrid;

			if (e.PropertyName == "this")
			{
				var currentDataContext = this.DataContext;
				this.DataContext = null;
				this.DataContext = currentDataContext;
				this.UpdateGrid();
			}
			else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
			{
				this.UpdateGridRow(grid.ActiveRowIndex);
			}
		}

		/// <summary>表示を更新する</summary>
		private void UpdateGrid()
		{
			var grid = this.itemGrid;
			// RowCount is set directly, without first dropping to zero, and the active cell and
			// selection are not restored afterwards.
			grid.RowCount = this.vm.VAppAutoSelectionViewModelGrid.RowCount;
			for (var row = 0; row < grid.RowCount; row++)
			{
				UpdateGridRow(row);
			}
		}

		/// <summary>表示を更新する(１行単位)</summary>
		private void UpdateGridRow(int row)
		{
			var grid = this.itemGrid;

			// Rows for which GetRowItem returns null are left unpainted.
			var rowItem = this.vm.VAppAutoSelectionViewModelGrid.GetRowItem(row);
			if (rowItem != null)
			{
				for (var col = 0; col < grid.ColumnCount; col++)
				{
					UpdateGridCell(row, col);
				}
			}
		}

		/// <summary>表示を更新する(セル単位)</summary>
		private void UpdateGridCell(int row, int col)
		{
			this.gridControl.UpdateCellValue(row, col, null);

			this.gridControl.SetCellLockedAndBackground(row, col);
		}
	}
}
