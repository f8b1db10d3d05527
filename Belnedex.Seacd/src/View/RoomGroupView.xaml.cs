/*
 * Code-behind for a window that edits room groups in a spread grid bound to a RoomGroupViewModel.
 * On the first Loaded that finds a DataContext, it takes the view model, subscribes to its
 * property changes and messenger, gives it the read-only flag and close callbacks, and wraps the
 * grid in an EditGridControl. On every Loaded with a view model it repaints the grid, and when the
 * grid control exists it reapplies settings and command bindings. View-model notifications cause
 * either a full repaint or a repaint of the active row. Window placement is restored from
 * AppConfig before showing and saved on closing.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using static Belnedex.Seacd.ViewModel.RoomGroupViewModel;


namespace Belnedex.Seacd.View
{
	/// <summary>Interaction logic for RoomGroupView.xaml</summary>
	public partial class RoomGroupView : Window
	{
		/// <summary>
		/// Fixed at construction; it is copied into the view model on first load and also decides
		/// whether the notice is shown after rendering.
		/// </summary>
		private readonly bool isReadOnly;
		private RoomGroupViewModel vm;
		private EditGridControl<RoomGroupViewModel.RoomGroupRowItem> gridControl;

		public RoomGroupView(bool isReadOnly)
		{
			this.InitializeComponent();
			this.isReadOnly = isReadOnly;
		}

		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			// The wait cursor stays until this_ContentRendered clears it, so it covers the grid
			// fill below.
			Mouse.OverrideCursor = Cursors.Wait;

			var grid = this.itemGrid;
			// The null check on vm makes this wiring run once, so handlers are not subscribed
			// twice if Loaded fires again; if DataContext is still null, nothing is wired and the
			// later blocks are skipped.
			if (vm == null && this.DataContext != null)
			{
				vm = (RoomGroupViewModel)this.DataContext;
				vm.PropertyChanged += this.vm_PropertyChanged;
				vm.Messenger.ShowMessage += this.messenger_ShowMessage;

				vm.IsReadOnly = isReadOnly;
				// Setting DialogResult to true closes a window opened with ShowDialog and returns
				// true to the caller; CloseViewHandler closes it without setting a result.
				vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
				vm.CloseViewHandler = () => { this.Close(); };

				gridControl = new EditGridControl<RoomGroupViewModel.RoomGroupRowItem>(grid, vm.RoomGroupsGrid, true);
				gridControl.AddEventHandler();
			}

			if (vm != null)
			{
				// UpdateGrid depends on gridControl, created above, for cell values and cell
				// positions.
				this.UpdateGrid(grid);
			}

			if (gridControl != null)
			{
				this.gridControl.LoadSetting();

				this.AddCommandBindings();
				grid.Focus();
			}
		}

		private void this_Unloaded(object sender, RoutedEventArgs e)
		{
			// The null-conditional call covers the case where no DataContext was present at load,
			// so gridControl was never created.
			this.gridControl?.UnloadSetting();
		}

		private void this_ContentRendered(object sender, EventArgs e)
		{
			Mouse.OverrideCursor = null;

			// This notice tells the user that another process of the same software is editing, so
			// the window opens read-only.
			if (isReadOnly)
			{
				MessageBox.Show(
					"同ソフトの別プロセスで編集中です。読み取り専用で開きます。",
					"諸元グループの編集",
					MessageBoxButton.OK,
					MessageBoxImage.Information);
			}
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			// The key is the class name plus "_Placement", for example "RoomGroupView_Placement",
			// which is the same key OnClosing writes; when no value is stored, the window keeps
			// its XAML placement.
			var windowPlc = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", null);
			if (windowPlc != null)
			{
				var pwp = CommonEntity.EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(windowPlc);
				WindowInitializeTools.SetPlacement(this, pwp);
			}

			WindowInitializeTools.SetMinMaxButton(this, false, true);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// This saves the current placement under the key read in OnSourceInitialized, so the
			// next window of this type opens where this one closed.
			var wp = WindowInitializeTools.GetPlacement(this);
			var serWp = CommonEntity.EntityBase.SerializeJson(wp);
			AppConfig.Current.SetValue(this.GetType().Name + "_Placement", serWp);
			AppConfig.Current.SaveFile();
		}

		private void messenger_ShowMessage(object sender, MessengerEventArgs e)
		{
			// The clicked button goes back through the event args, so the view model can branch on
			// the user's choice.
			e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
		}

		private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var grid = this.itemGrid;

			// The name "this" requests a full refresh: setting DataContext to null and back makes
			// every binding re-read, and then the grid is rebuilt.
			if (e.PropertyName == "this")
			{
				var currentDataContext = this.DataContext;
				this.DataContext = null;
				this.DataContext = currentDataContext;
				this.UpdateGrid(grid);
			}
			else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
			{
				// Only the active row is repainted, so this notification covers edits to the row
				// under the cursor.
				this.UpdateGridRow(grid.ActiveRowIndex, grid.ColumnCount);
			}
		}

		public void AddCommandBindings()
		{
			var grid = this.itemGrid;
			// Bindings are cleared first because this runs on every Loaded and would otherwise
			// pile up duplicates. Copy, CopyGrid and SelectAll use the grid control's own checks
			// directly, so read-only mode does not disable them.
			grid.CommandBindings.Clear();

			// クリア
			grid.CommandBindings.Add(new CommandBinding(EditCommands.Clear, this.gridControl.clear_Executed, this.clear_CanExecute));
			// 切り取り
			grid.CommandBindings.Add(new CommandBinding(EditCommands.Cut, this.gridControl.cut_Executed, this.cut_CanExecute));
			// コピー
			grid.CommandBindings.Add(new CommandBinding(EditCommands.Copy, this.gridControl.copy_Executed, this.gridControl.copy_CanExecute));
			// 表コピー
			grid.CommandBindings.Add(new CommandBinding(EditCommands.CopyGrid, this.gridControl.copyGrid_Executed, this.gridControl.copyGrid_CanExecute));
			// 貼り付け
			grid.CommandBindings.Add(new CommandBinding(EditCommands.Paste, this.gridControl.paste_Executed, this.paste_CanExecute));
			// 1行挿入
			grid.CommandBindings.Add(new CommandBinding(EditCommands.Insert, this.gridControl.insert_Executed, this.insert_CanExecute));
			// 1行削除
			grid.CommandBindings.Add(new CommandBinding(EditCommands.Delete, this.gridControl.delete_Executed, this.delete_CanExecute));
			// 全て選択
			grid.CommandBindings.Add(new CommandBinding(EditCommands.SelectAll, GridControlBase.selectAll_Executed, GridControlBase.selectAll_CanExecute));
		}

		/// <summary>
		/// Each wrapper lets the grid control set CanExecute first and then ANDs in the read-only
		/// flag, so a read-only view disables the command even when the selection would allow it.
		/// </summary>
		private void clear_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			bool isCanExecute = !vm.IsReadOnly;
			this.gridControl.clear_CanExecute(sender, e);
			e.CanExecute = e.CanExecute && isCanExecute;
		}

		private void cut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			bool isCanExecute = !vm.IsReadOnly;
			this.gridControl.cut_CanExecute(sender, e);
			e.CanExecute = e.CanExecute && isCanExecute;
		}

		private void paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			bool isCanExecute = !vm.IsReadOnly;
			this.gridControl.paste_CanExecute(sender, e);
			e.CanExecute = e.CanExecute && isCanExecute;
		}

		private void insert_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			bool isCanExecute = !vm.IsReadOnly;
			this.gridControl.insert_CanExecute(sender, e);
			e.CanExecute = e.CanExecute && isCanExecute;
		}

		private void delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			bool isCanExecute = !vm.IsReadOnly;
			this.gridControl.delete_CanExecute(sender, e);
			e.CanExecute = e.CanExecute && isCanExecute;
		}

		/// <summary>表示を更新する</summary>
		private void UpdateGrid(GcSpreadGrid grid)
		{
			RoomGroupGrid gridObj = vm.RoomGroupsGrid;

			// The active cell and selection are captured before RowCount is reset, because
			// resetting it would lose them.
			CellPosition activeCellPosition = grid.ActiveCellPosition;
			var selectCellRanges = grid.SelectedRanges;

			// Dropping to 0 first discards the existing rows, so the rebuilt grid starts from
			// fresh rows even when the count is unchanged.
			grid.RowCount = 0;
			grid.RowCount = gridObj.MaxRoomGroupGridCount;

			int roomGroupCount = grid.RowCount;
			int columnCount = grid.ColumnCount;

			for (int row = 0; row < roomGroupCount; row++)
			{
				this.UpdateGridRow(row, columnCount);
			}

			// セル位置・選択範囲の更新(表示が切り替わった場合, 位置は維持するため)
			if (grid.RowCount > 0)
			{
				this.gridControl.SetCellPosition(activeCellPosition, selectCellRanges);
			}

			// Combo boxes are applied after the rows are rebuilt.
			SetComboBox();
		}

		/// <summary>表示を更新する(１行単位)</summary>
		private void UpdateGridRow(int row, int columnCount)
		{
			for (int col = 0; col < columnCount; col++)
			{
				// Every column of the row is refreshed, and its lock state and background are
				// reapplied.
				this.gridControl.UpdateCellValue(row, col, null);

				this.gridControl.SetCellLockedAndBackground(row, col);
			}
		}

		/// <summary>コンボボックス設定</summary>
		private void SetComboBox()
		{
			// 通風タイプ
			int ventilationTypeCol = 1;
			// The column indexes used here (1, 8, 19, 22, 28 and 33) are fixed and must match the
			// grid's column order.
			var ventilationTypeList = vm.VentilationTypeList;
			this.gridControl.SetColumnCellTypeComboBox(ventilationTypeCol, ventilationTypeList, false, false);

			// 外気負荷計算室内条件
			int indoorConditionCol = 8;
			var indoorConditionNameList = vm.IndoorConditionNameList;
			this.gridControl.SetColumnCellTypeComboBox(indoorConditionCol, indoorConditionNameList, false, false);

			// 照明マスタ
			int lightingCol = 19;
			var columnInfoList = vm.RoomLightingMasterContainer.ColumnInfoList;
			var lightingList = vm.LightingList;
			var lightingValueMember = nameof(RoomLightingMaster.Name);
			// The multi-column combo shows the master's ColumnInfoList columns and uses the Name
			// property as the cell value.
			this.gridControl.SetMultipleColumnComboBoxCellType(lightingCol, columnInfoList, lightingList, lightingValueMember);

			// 照明形式
			int lightingFormCol = 22;
			var lightingFormTypeList = vm.LightingFormTypeList;
			this.gridControl.SetColumnCellTypeComboBox(lightingFormCol, lightingFormTypeList, false, false);

			// 人体発熱マスタ
			int humanCol = 28;
			// This master's column info comes from vm.MasterData, not from a container directly on
			// vm as with the lighting and other-heat masters.
			var humanColumnInfoList = vm.MasterData.RoomHumanMasterContainer.ColumnInfoList;
			var humanMasterList = vm.HumanMasterList;
			var humanValueMember = nameof(RoomHumanMaster.Name);
			this.gridControl.SetMultipleColumnComboBoxCellType(humanCol, humanColumnInfoList, humanMasterList, humanValueMember);

			// その他室内発熱マスタ
			int otherInnerHeatCol = 33;
			var otherInnerHeatColumnInfoList = vm.RoomOtherInnerHeatMasterContainer.ColumnInfoList;
			var otherInnerHeatMasterList = vm.OtherInnerHeatMasterList;
			var otherInnerHeatValueMember = nameof(RoomOtherInnerHeatMaster.Name);
			this.gridControl.SetMultipleColumnComboBoxCellType(otherInnerHeatCol, otherInnerHeatColumnInfoList, otherInnerHeatMasterList, otherInnerHeatValueMember);
		}
	}
}
