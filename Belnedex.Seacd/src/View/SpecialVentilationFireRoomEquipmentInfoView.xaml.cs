/*
 * Code-behind for a dialog with two editable spread grids: one for equipment info rows and one for
 * equipment rows, each backed by a grid model on the view model taken from DataContext. On Loaded
 * it subscribes to the view model's property-change and message events and hands it delegates to
 * close the window and focus the OK button. It then wraps each GcSpreadGrid in an EditGridControl
 * bound to its grid model, fills every row, loads grid settings and command bindings, and sets up
 * the fuel-type combo box column. Later refreshes come from property names raised by the view
 * model: some rebuild a whole grid, others redraw only its active row. Window placement is
 * restored from AppConfig when the source initializes and saved back when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using GrapeCity.Windows.SpreadGrid;

using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Belnedex.CommonEntity;

namespace Belnedex.Seacd.View
{
    public partial class SpecialVentilationFireRoomEquipmentInfoView : Window
    {
        /// <summary>
        /// Assigned once, from DataContext, on the first Loaded where DataContext is non-null; the
        /// Update methods dereference it, so they must not run before that.
        /// </summary>
        private SpecialVentilationFireRoomEquipmentInfoViewModel vm;
        /// <summary>
        /// Created together with vm and null until then, which is why the Loaded and Unloaded
        /// handlers null-check both grid controls.
        /// </summary>
        private EditGridControl<SpecialVentilationFireRoomEquipmentInfoViewModel.EquipmentInfoRowItem> equipmentInfoGridControl;
        private EditGridControl<SpecialVentilationFireRoomEquipmentInfoViewModel.EquipmentRowItem> equipmentGridControl;

        public SpecialVentilationFireRoomEquipmentInfoView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The vm == null check ensures that, if Loaded fires again, events are subscribed and
            // grid controls created only once, while the redraw and settings steps below still run
            // each time.
            if (vm == null && this.DataContext != null)
            {
                this.vm = (SpecialVentilationFireRoomEquipmentInfoViewModel)this.DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
                vm.Messenger.ShowMessage += new Messenger.ShowMessageEventHandler(messenger_ShowMessage);
                // Setting DialogResult on a window shown with ShowDialog closes it and returns
                // true to the caller; CloseViewHandler closes it without setting a result.
                vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
                vm.CloseViewHandler = () => { Close(); };
                vm.SetOkButtonFocusHandler = () => { okButton.Focus(); };

                equipmentInfoGridControl = new EditGridControl<SpecialVentilationFireRoomEquipmentInfoViewModel.EquipmentInfoRowItem>(
                    this.equipmentInfosGrid, vm.EquipmentInfosGrid, true);
                equipmentInfoGridControl.AddEventHandler();

                equipmentGridControl = new EditGridControl<SpecialVentilationFireRoomEquipmentInfoViewModel.EquipmentRowItem>(
                    this.equipmentsGrid, vm.EquipmentsGrid, true);
                equipmentGridControl.AddEventHandler();
            }
            if (vm != null)
            {
                UpdateEquipmentInfoGrid();
                UpdateEquipmentGrid();
            }
            if (this.equipmentInfoGridControl != null)
            {
                // The info grid moves the cursor to the right on Enter, while the equipment grid
                // below uses LoadSetting's default direction.
                equipmentInfoGridControl.LoadSetting(GridControlBase.EnterDirections.Right);

                equipmentInfoGridControl.AddCommandBindings();
            }
            if (this.equipmentGridControl != null)
            {
                equipmentGridControl.LoadSetting();

                equipmentGridControl.AddCommandBindings();

                // Runs after the equipment grid control exists, so the combo box column can be
                // configured on it.
                SetEquipmentComboBox();
            }
        }
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.equipmentInfoGridControl != null)
                this.equipmentInfoGridControl.UnloadSetting();
            if (this.equipmentGridControl != null)
                this.equipmentGridControl.UnloadSetting();
        }

        /// <summary>
        /// ウィンドウのソースが初期化されたときに発生します。
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The key is the window type name plus "_Placement", the same key OnClosing writes; a
            // null result means nothing has been saved yet, so the window keeps its default
            // placement.
            string placementStr = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", (string)null);
            if (placementStr != null)
            {
                var placement = EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(placementStr);
                WindowInitializeTools.SetPlacement(this, placement);
            }
            WindowInitializeTools.SetMinMaxButton(this, false, true);
            this.equipmentsGrid.Focus();
        }
        /// <summary>
        /// ウィンドウが閉じられたときに発生します。
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            var placement = WindowInitializeTools.GetPlacement(this);
            string placementStr = EntityBase.SerializeJson(placement);
            AppConfig.Current.SetValue(this.GetType().Name + "_Placement", placementStr);
            // Placement is written to the config file on every close, so the next instance of this
            // window opens where this one was.
            AppConfig.Current.SaveFile();
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The chosen MessageBoxResult is stored in the event args so the view model can read
            // the user's answer after raising the message.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // For full redraws, setting DataContext to null and back forces every binding to
            // re-evaluate before the grid cells are rebuilt below.
            if (e.PropertyName == "EquipmentInfoGridRedraw" || e.PropertyName == "EquipmentGridRedraw")
            {
                var target = this.DataContext;
                this.DataContext = null;
                this.DataContext = target;
            }

            switch (e.PropertyName)
            {
                case "EquipmentInfoGridRedraw":
                    UpdateEquipmentInfoGrid();
                    break;
                case "EquipmentInfoGridRedrawRow":
                    // Row-level redraws refresh only the currently active row, not the row that
                    // changed, so the view model must raise this while the edited row is still
                    // active.
                    UpdateEquipmentInfoGridRow(this.equipmentInfosGrid.ActiveRowIndex);
                    break;
                case "EquipmentGridRedraw":
                    UpdateEquipmentGrid();
                    break;
                case "EquipmentGridRedrawRow":
                    UpdateEquipmentGridRow(this.equipmentsGrid.ActiveRowIndex);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 設備情報入力グリッドの内容更新
        /// </summary>
        private void UpdateEquipmentInfoGrid()
        {
            var grid = this.equipmentInfosGrid;
            // The active cell and selection are captured before the row count is reset and
            // restored afterwards, but only when the rebuilt grid has at least one row.
            var cp = grid.ActiveCellPosition;
            var selectedRange = grid.SelectedRanges;

            grid.RowCount = 0; // 変更時は0行で更新した方が良い
            grid.RowCount = vm.EquipmentInfosGrid.RowCount;

            var rowCount = grid.RowCount;
            for (int i = 0; i < rowCount; i++)
            {
                UpdateEquipmentInfoGridRow(i);
            }

            if (grid.RowCount > 0)
                this.equipmentInfoGridControl.SetCellPosition(cp, selectedRange);
        }

        /// <summary>
        /// 設備情報入力グリッドの行内容更新
        /// </summary>
        private void UpdateEquipmentInfoGridRow(int row)
        {
            // For each column, the cell value is refreshed first and then its locked state and
            // background are applied.
            for (int i = 0; i < this.equipmentInfosGrid.ColumnCount; i++)
            {
                this.equipmentInfoGridControl.UpdateCellValue(row, i);
                this.equipmentInfoGridControl.SetCellLockedAndBackground(row, i);
            }
        }

        /// <summary>
        /// 機器情報入力グリッドの内容更新
        /// </summary>
        private void UpdateEquipmentGrid()
        {
            var grid = this.equipmentsGrid;
            var cp = grid.ActiveCellPosition;
            var selectedRange = grid.SelectedRanges;

            grid.RowCount = 0; // 変更時は0行で更新した方が良い
            // Unlike the info grid, this grid is sized from MaxRowCount rather than RowCount.
            grid.RowCount = vm.EquipmentsGrid.MaxRowCount;

            var rowCount = grid.RowCount;
            for (int i = 0; i < rowCount; i++)
            {
                UpdateEquipmentGridRow(i);
            }

            if (grid.RowCount > 0)
                this.equipmentGridControl.SetCellPosition(cp, selectedRange);
        }

        /// <summary>
        /// 機器情報入力グリッドの行内容更新
        /// </summary>
        private void UpdateEquipmentGridRow(int row)
        {
            for (int i = 0; i < this.equipmentsGrid.ColumnCount; i++)
            {
                this.equipmentGridControl.UpdateCellValue(row, i);
                this.equipmentGridControl.SetCellLockedAndBackground(row, i);
            }
        }

        /// <summary>
        /// 機器情報グリッドの燃料種類のComboBoxのセット
        /// </summary>
        private void SetEquipmentComboBox()
        {
            // Column 1 of the equipment grid becomes a combo box listing the view model's fuel
            // types.
            var index = 1;
            var fuelTypes = vm.FuelTypeList;
            this.equipmentGridControl.SetColumnCellTypeComboBox(index, fuelTypes, false, false);
        }
    }
}
