/*
 * Runs a dialog with six spreadsheet grids. Five of them mirror grid models held by the view model
 * taken from DataContext; the sixth only has its columns given the locked background. On the first
 * Loaded event the view subscribes to the view model's property changes and messages, hands it
 * callbacks for closing and focusing, and wraps each grid in a grid control. Every Loaded then
 * rebuilds the grids from the models and loads grid settings, and Unloaded releases them. After
 * that, named property-change notifications decide which grid or row is redrawn, and window
 * placement is restored from app config before showing and saved back on closing.
 */
using System;
using Belnedex.Seacd.ViewModel;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Windows.SpreadGrid;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 防災換気詳細入力ダイアログView。
    /// </summary>
    public partial class SpecialVentilationDetailView : Window
    {
        #region フィールド

        // ViewModel
        private SpecialVentilationDetailViewModel vm;

        // 各グリッドコントロール
        private EditGridControl<SpecialVentilationDetailViewModel.SpecialVentilationDetailRowItem> specialVentilationDetailGridControl;
        private EditGridControl<SpecialVentilationDetailViewModel.HoodRowItem> hoodGridControl;
        private EditGridControl<SpecialVentilationDetailViewModel.ElectricalRoomRowItem> electricalRoomGridControl;
        private EditGridControl<SpecialVentilationDetailViewModel.TransformerRowItem> transformerGridControl;
        private EditGridControl<SpecialVentilationDetailViewModel.ElevatorMachineRoomRowItem> elevatorMachineRoomGridControl;
        /// <summary>
        /// Wraps the startup-frequency-factor grid with no row model, so no Update method in this
        /// view pushes cell values into it.
        /// </summary>
        private GridControlBase startupFrequencyFactorGridControl;

        /// <summary>
        /// Caps how many entries the transformer capacity dropdown shows at once; read only by
        /// SetTransformerComboBox.
        /// </summary>
        private int maxTransformerComboBox = 10;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// SpecialVentilationDetailViewインスタンスを生成する。
        /// </summary>
        public SpecialVentilationDetailView()
        {
            InitializeComponent();
        }

        #endregion

        #region イベントハンドラ

        /// <summary>
        /// A window can receive Loaded more than once, so the vm == null guard makes subscriptions
        /// and grid-control creation one-time, while grid rebuilding, settings loading and focusing
        /// repeat on every Loaded.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null && DataContext != null)
            {
                // The cast throws InvalidCastException if DataContext holds any other type.
                vm = (SpecialVentilationDetailViewModel)DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;

                // ViewのCloseを設定
                vm.EnterCloseViewHandler = () => DialogResult = true;
                // The Enter handler above sets DialogResult to true, which closes a modal dialog
                // with a positive result; this one closes without setting it, so ShowDialog
                // returns false.
                vm.CloseViewHandler = () => Close();
                // Lets the view model move keyboard focus to the OK button, a view element it has
                // no reference to.
                vm.SetOkButtonFocusHandler = () => okButton.Focus();


                // Each EditGridControl pairs a view grid with the matching grid model of the view
                // model; AddEventHandler is called together with creation so event handlers are
                // attached only once.
                specialVentilationDetailGridControl = new EditGridControl<SpecialVentilationDetailViewModel.SpecialVentilationDetailRowItem>(specialVentilationDetailsGrid, vm.SpecialVentilationDetailsGrid);
                specialVentilationDetailGridControl.AddEventHandler();

                hoodGridControl = new EditGridControl<SpecialVentilationDetailViewModel.HoodRowItem>(hoodsGrid, vm.HoodsGrid);
                hoodGridControl.AddEventHandler();

                electricalRoomGridControl = new EditGridControl<SpecialVentilationDetailViewModel.ElectricalRoomRowItem>(electricalRoomsGrid, vm.ElectricalRoomsGrid);
                electricalRoomGridControl.AddEventHandler();

                transformerGridControl = new EditGridControl<SpecialVentilationDetailViewModel.TransformerRowItem>(transformersGrid, vm.TransformersGrid);
                transformerGridControl.AddEventHandler();

                elevatorMachineRoomGridControl = new EditGridControl<SpecialVentilationDetailViewModel.ElevatorMachineRoomRowItem>(elevatorMachineRoomsGrid, vm.ElevatorMachineRoomsGrid);
                elevatorMachineRoomGridControl.AddEventHandler();

                // Gets a plain GridControlBase without a model, so it only takes part in settings
                // loading and command bindings below.
                startupFrequencyFactorGridControl = new GridControlBase(startupFrequencyFactorsGrid);
            }
            if (vm != null)
            {
                // The five model-backed grids are rebuilt before their settings are loaded below,
                // and only when a view model exists.
                UpdateSpecialVentilationDetailGrid();
                UpdateHoodGrid();
                UpdateElectricalRoomGrid();
                UpdateTransformerGrid();
                UpdateElevatorMachineRoomGrid();

                // Covers every column from index 0 up to ColumnCount, so the whole
                // startup-frequency-factor grid gets the locked background.
                GridTools.SetLockedColumnsBackground(startupFrequencyFactorsGrid, 0, startupFrequencyFactorsGrid.ColumnCount);
            }

            if (specialVentilationDetailGridControl != null)
            {
                // The details, electrical-room and elevator-machine-room grids pass
                // EnterDirections.Right, while the hood, transformer and startup-factor grids call
                // LoadSetting with no direction.
                specialVentilationDetailGridControl.LoadSetting(GridControlBase.EnterDirections.Right);
                specialVentilationDetailGridControl.AddCommandBindings();
            }

            if (hoodGridControl != null)
            {
                hoodGridControl.LoadSetting();
                hoodGridControl.AddCommandBindings();
            }

            if (electricalRoomGridControl != null)
            {
                electricalRoomGridControl.LoadSetting(GridControlBase.EnterDirections.Right);
                electricalRoomGridControl.AddCommandBindings();
            }

            if (transformerGridControl != null)
            {
                transformerGridControl.LoadSetting();
                transformerGridControl.AddCommandBindings();
            }

            if (elevatorMachineRoomGridControl != null)
            {
                elevatorMachineRoomGridControl.LoadSetting(GridControlBase.EnterDirections.Right);
                elevatorMachineRoomGridControl.AddCommandBindings();
            }

            if (startupFrequencyFactorGridControl != null)
            {
                startupFrequencyFactorGridControl.LoadSetting();
                startupFrequencyFactorGridControl.AddCommandBindings();
            }

            // Focus goes to the first grid of the tab that is open. Any other index, or no view
            // model, leaves focus where it is.
            switch (vm?.SelectedTabIndex)
            {
                case 0:
                    hoodsGrid.Focus();
                    break;
                case 1:
                    electricalRoomsGrid.Focus();
                    break;
                case 2:
                    elevatorMachineRoomsGrid.Focus();
                    break;
            }
        }

        /// <summary>
        /// Each null check matters only when Loaded never found a view model, because all six
        /// controls are created together in one block there.
        /// </summary>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (specialVentilationDetailGridControl != null)
            {
                specialVentilationDetailGridControl.UnloadSetting();
            }

            if (hoodGridControl != null)
            {
                hoodGridControl.UnloadSetting();
            }

            if (electricalRoomGridControl != null)
            {
                electricalRoomGridControl.UnloadSetting();
            }

            if (transformerGridControl != null)
            {
                transformerGridControl.UnloadSetting();
            }

            if (elevatorMachineRoomGridControl != null)
            {
                elevatorMachineRoomGridControl.UnloadSetting();
            }

            if (startupFrequencyFactorGridControl != null)
            {
                startupFrequencyFactorGridControl.UnloadSetting();
            }
        }

        /// <summary>
        /// ダイアログ起動前に呼ばれるメソッド。
        /// </summary>
        /// <param name="e">イベント引数。</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The base call runs first, and stored placement is then applied before the window is
            // first shown.
            base.OnSourceInitialized(e);

            // Placement復元
            string placementJsonString = AppConfig.Current.GetValue(GetType().Name + "_Placement", null);
            // A missing key returns the null default, leaving the size and position defined in
            // XAML unchanged.
            if (placementJsonString != null)
            {
                var placementInfo = CommonEntity.EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(placementJsonString);
                WindowInitializeTools.SetPlacement(this, placementInfo);
            }
            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }

        /// <summary>
        /// ダイアログ終了時のイベント。
        /// </summary>
        /// <param name="e">イベント引数。</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // Placement is read and saved on every close, including closes triggered by the view
            // model through the handlers set in this_Loaded; the key is the type name plus
            // _Placement, e.g. SpecialVentilationDetailView_Placement, the same key
            // OnSourceInitialized reads.
            var placementInfo = WindowInitializeTools.GetPlacement(this);
            string placementJsonString = CommonEntity.EntityBase.SerializeJson(placementInfo);
            // Placement保存
            AppConfig.Current.SetValue(GetType().Name + "_Placement", placementJsonString);
            // Writes the config file on each close rather than leaving the value only in memory.
            AppConfig.Current.SaveFile();
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The pressed button is written back into the event args so the view model's messenger
            // can read the user's choice once the event returns.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs on every property change, whatever its name, so the active row of the details
            // grid is always redrawn first; names the switch does not list cause only this redraw.
            UpdateSpecialVentilationDetailGridRow(specialVentilationDetailsGrid.ActiveRowIndex);

            switch (e.PropertyName)
            {
                // HoodGridRedraw rebuilds the whole hood grid, including row count and dropdown
                // lists; HoodGridRedrawRow redraws just the active row, then the last column and
                // the total row through UpdateHoodGridCustom.
                case "HoodGridRedraw":
                    UpdateHoodGrid();
                    break;
                case "HoodGridRedrawRow":
                    UpdateHoodGridRow(hoodsGrid.ActiveRowIndex);
                    UpdateHoodGridCustom();
                    break;
                case "ElectricalRoomGridRedrawRow":
                    UpdateElectricalRoomGridRow(electricalRoomsGrid.ActiveRowIndex);
                    break;
                // Both transformer notifications also redraw the active electrical-room row before
                // refreshing the transformer grid or its active row.
                case "TransformerGridRedraw":
                    UpdateElectricalRoomGridRow(electricalRoomsGrid.ActiveRowIndex);
                    UpdateTransformerGrid();
                    break;
                case "TransformerGridRedrawRow":
                    UpdateElectricalRoomGridRow(electricalRoomsGrid.ActiveRowIndex);
                    UpdateTransformerGridRow(transformersGrid.ActiveRowIndex);
                    break;
                case "ElevatorMachineRoomGridRedrawRow":
                    UpdateElevatorMachineRoomGridRow(elevatorMachineRoomsGrid.ActiveRowIndex);
                    break;
            }
        }

        /// <summary>
        /// 防災換気詳細テーブルのグリッドを更新する。
        /// </summary>
        private void UpdateSpecialVentilationDetailGrid()
        {
            var grid = specialVentilationDetailsGrid;
            // Active cell and selection are captured before the row count is reset, so they can be
            // put back after the rows are rebuilt.
            var oldPosition = grid.ActiveCellPosition;
            var oldRanges = grid.SelectedRanges;
            // 行数初期化
            grid.RowCount = 0;
            // 行数再設定
            grid.RowCount = vm.SpecialVentilationDetailsGrid.RowCount;

            for (int r = 0; r < grid.RowCount; r++)
            {
                UpdateSpecialVentilationDetailGridRow(r);
            }

            if (grid.RowCount > 0)
            {
                // Skipped when the model has no rows, since there is no cell to restore the
                // position to.
                specialVentilationDetailGridControl.SetCellPosition(oldPosition, oldRanges);
            }
        }

        /// <summary>
        /// 防災換気詳細テーブルのグリッド行を更新する。
        /// </summary>
        /// <param name="row">行</param>
        private void UpdateSpecialVentilationDetailGridRow(int row)
        {
            // For each column the model value is written first, then the cell's lock state and
            // background are applied.
            for (int c = 0; c < specialVentilationDetailsGrid.ColumnCount; c++)
            {
                specialVentilationDetailGridControl.UpdateCellValue(row, c);
                specialVentilationDetailGridControl.SetCellLockedAndBackground(row, c);
            }
        }

        /// <summary>
        /// フード計算テーブルのグリッドを更新する。
        /// </summary>
        private void UpdateHoodGrid()
        {
            var grid = hoodsGrid;
            var oldPosition = grid.ActiveCellPosition;
            var oldRanges = grid.SelectedRanges;
            // 行数初期化
            grid.RowCount = 0;

            // 行数再設定
            grid.RowCount = vm.HoodsGrid.RowCount;

            // The loop bound is taken once after the row count is set from the model, and the last
            // row is treated as the total row.
            int rowCount = grid.RowCount;

            // 現在の最終行のヘッダーには「合計」と表示
            grid.RowHeader[hoodsGrid.RowCount - 1, 0].Text = "合計";

            for (int r = 0; r < rowCount; r++)
            {
                UpdateHoodGridRow(r);
            }

            if (grid.RowCount > 0)
            {
                // The position is restored before SetHoodComboBox replaces the cell types of the
                // fuel and exhaust-system columns.
                hoodGridControl.SetCellPosition(oldPosition, oldRanges);
            }

            // フード計算のコンボボックスを設定する
            SetHoodComboBox();
        }

        /// <summary>
        /// フード計算テーブルのグリッド行を更新する。
        /// </summary>
        /// <param name="row">行</param>
        private void UpdateHoodGridRow(int row)
        {
            for (int c = 0; c < hoodsGrid.ColumnCount; c++)
            {
                UpdateHoodGridCell(row, c);
            }
        }

        /// <summary>
        /// フード計算テーブルのカスタマイズしたグリッド行を更新する。
        /// </summary>
        private void UpdateHoodGridCustom()
        {
            // Refreshes only the last column of every row except the total row, then the total row
            // in full; e.g. with 4 rows and 6 columns it updates cells (0,5), (1,5) and (2,5),
            // then all of row 3.
            for (int r = 0; r < hoodsGrid.RowCount - 1; r++)
            {
                UpdateHoodGridCell(r, hoodsGrid.ColumnCount - 1);
            }

            UpdateHoodGridRow(hoodsGrid.RowCount - 1);
        }

        /// <summary>
        /// フード計算テーブルのグリッドセルを更新する。
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        private void UpdateHoodGridCell(int row, int col)
        {
            // After the value is written, the model's changed flag for this cell is handed to
            // OverWriteCellTypeText, and lock and background are applied last.
            hoodGridControl.UpdateCellValue(row, col);
            var isChanged = vm.HoodsGrid.GetCellTypeIsChanged(row, col);
            hoodGridControl.OverWriteCellTypeText(row, col, isChanged);

            hoodGridControl.SetCellLockedAndBackground(row, col);
        }

        /// <summary>
        /// フード計算で使用するコンボボックスの設定を行う。
        /// </summary>
        private void SetHoodComboBox()
        {
            // ColumnIndex = 1：燃料の種類
            var columnCellTypeIndexA = 1;
            var nameValuePairsFuel = vm.FuelTypeList;
            // The column cell types are replaced on every full hood redraw, so the lists are read
            // again from the view model each time.
            hoodGridControl.SetColumnCellTypeComboBox(columnCellTypeIndexA, nameValuePairsFuel, false, false);

            // ColumnIndex = 4：排気系統の定数
            var columnCellTypeIndexB = 4;
            var nameValuePairsSystem = vm.ExhaustSystemConstantList;
            hoodGridControl.SetColumnCellTypeComboBox(columnCellTypeIndexB, nameValuePairsSystem, false, false);
        }

        /// <summary>
        /// 電気室テーブルのグリッドを更新する。
        /// </summary>
        private void UpdateElectricalRoomGrid()
        {
            var grid = electricalRoomsGrid;
            var oldPosition = grid.ActiveCellPosition;
            var oldRanges = grid.SelectedRanges;
            // 行数初期化
            grid.RowCount = 0;
            // 行数再設定
            grid.RowCount = vm.ElectricalRoomsGrid.RowCount;

            for (int r = 0; r < grid.RowCount; r++)
            {
                UpdateElectricalRoomGridRow(r);
            }

            if (grid.RowCount > 0)
            {
                electricalRoomGridControl.SetCellPosition(oldPosition, oldRanges);
            }
        }

        /// <summary>
        /// 電気室テーブルのグリッド行を更新する。
        /// </summary>
        /// <param name="row">行</param>
        private void UpdateElectricalRoomGridRow(int row)
        {
            // Unlike the hood grid, no cell type text is overwritten here; only value, lock state
            // and background.
            for (int c = 0; c < electricalRoomsGrid.ColumnCount; c++)
            {
                electricalRoomGridControl.UpdateCellValue(row, c);
                electricalRoomGridControl.SetCellLockedAndBackground(row, c);
            }
        }

        /// <summary>
        /// 変圧器テーブルのグリッドを更新する。
        /// </summary>
        private void UpdateTransformerGrid()
        {
            var grid = transformersGrid;
            var oldPosition = grid.ActiveCellPosition;
            var oldRanges = grid.SelectedRanges;
            // 行数初期化
            grid.RowCount = 0;
            // 行数再設定
            grid.RowCount = vm.TransformersGrid.RowCount;

            int rowCount = grid.RowCount;

            for (int r = 0; r < rowCount; r++)
            {
                UpdateTransformerGridRow(r);
            }

            if (grid.RowCount > 0)
            {
                // The position is restored before SetTransformerComboBox replaces the cell types
                // of the capacity, type and phase columns.
                transformerGridControl.SetCellPosition(oldPosition, oldRanges);
            }

            // 変圧器定格容量、変圧器形式、変圧器相数のコンボボックスを設定する
            SetTransformerComboBox();
        }

        /// <summary>
        /// 変圧器テーブルのグリッド行を更新する。
        /// </summary>
        /// <param name="row">行</param>
        private void UpdateTransformerGridRow(int row)
        {
            for (int c = 0; c < transformersGrid.ColumnCount; c++)
            {
                transformerGridControl.UpdateCellValue(row, c);
                transformerGridControl.SetCellLockedAndBackground(row, c);
            }
        }

        /// <summary>
        /// 変圧器テーブルのコンボボックスの設定を行う。
        /// </summary>
        private void SetTransformerComboBox()
        {
            // 「変圧器定格容量」のドロップダウンリストの最大表示数を設定
            var columnCellTypeIndexB = 4;
            var nameValuePairsFuel = vm.TransformerCapacityList;
            // This column is built directly as a ComboBoxCellType rather than through
            // SetColumnCellTypeComboBox so that MaxDropDownItems can be set from
            // maxTransformerComboBox.
            transformersGrid.Columns[columnCellTypeIndexB].CellType = new ComboBoxCellType
            {
                ItemsSource = nameValuePairsFuel,
                ValueType = ComboBoxValueType.ItemData,
                ContentPath = null,
                IsEditable = false,
                IsReadOnly = false,
                MaxDropDownItems = maxTransformerComboBox,
            };

            // ColumnCellTypeIndex = 2：変圧器形式
            var columnCellTypeIndexC = 2;
            var nameValuePairsUsage = vm.TransformerTypeList;
            // The type and phase columns use the shared helper with the same two false flags as
            // the hood dropdowns.
            transformerGridControl.SetColumnCellTypeComboBox(columnCellTypeIndexC, nameValuePairsUsage, false, false);

            // ColumnCellTypeIndex = 3：変圧器相数
            var columnCellTypeIndexD = 3;
            var nameValuePairsPhase = vm.TransformerPhaseList;
            transformerGridControl.SetColumnCellTypeComboBox(columnCellTypeIndexD, nameValuePairsPhase, false, false);
        }

        /// <summary>
        /// 昇降機械室テーブルのグリッドを更新する。
        /// </summary>
        private void UpdateElevatorMachineRoomGrid()
        {
            var grid = elevatorMachineRoomsGrid;
            var oldPosition = grid.ActiveCellPosition;
            var oldRanges = grid.SelectedRanges;
            // 行数初期化
            grid.RowCount = 0;
            // 行数再設定
            grid.RowCount = vm.ElevatorMachineRoomsGrid.RowCount;

            int rowCount = grid.RowCount;

            for (int r = 0; r < rowCount; r++)
            {
                UpdateElevatorMachineRoomGridRow(r);
            }

            // As in the other grids, the saved position is restored only when rows remain after
            // the rebuild.
            if (grid.RowCount > 0)
            {
                elevatorMachineRoomGridControl.SetCellPosition(oldPosition, oldRanges);
            }
        }

        /// <summary>
        /// 昇降機械室テーブルのグリッド行を更新する。
        /// </summary>
        /// <param name="row">行</param>
        private void UpdateElevatorMachineRoomGridRow(int row)
        {
            // The active row is redrawn this way when ElevatorMachineRoomGridRedrawRow arrives,
            // and every row is redrawn during a full rebuild.
            for (int c = 0; c < elevatorMachineRoomsGrid.ColumnCount; c++)
            {
                elevatorMachineRoomGridControl.UpdateCellValue(row, c);
                elevatorMachineRoomGridControl.SetCellLockedAndBackground(row, c);
            }
        }

        #endregion
    }
}
