/*
 * Dialog code-behind that binds two editable spreadsheet grids, one for V accessory rows and one
 * for Ac accessory rows, to the view model's grid sources. On the first load it wires the view
 * model's property change, message and close callbacks and builds an EditGridControl for each
 * grid. On every load it rebuilds the rows and reloads the grid settings and command bindings.
 * Rebuilding a grid sizes it to the source's row count, installs combo box choices for each row in
 * fixed columns, then refreshes each cell's value, lock and background. Window placement is
 * restored from AppConfig as JSON when the window source is created, and saved back when the
 * window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Belnedex.CommonEntity;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// アクセサリ一括設定ダイアログ
    /// </summary>
    public partial class AccessoryBulkSettingView : Window
    {
        /// <summary>
        /// Taken from DataContext on the first load that finds one.
        /// </summary>
        private AccessoryBulkSettingViewModel vm;
        /// <summary>
        /// The grid wrappers are created in the same step as vm and stay null until then. The null
        /// checks in Loaded and Unloaded rely on this.
        /// </summary>
        private EditGridControl<AccessoryBulkSettingViewModel.VAccessoryItem> gridControlV = null;
        private EditGridControl<AccessoryBulkSettingViewModel.AcAccessoryItem> gridControlAc = null;

        /// <summary>
        /// アクセサリ一括設定を初期化する。
        /// </summary>
        public AccessoryBulkSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ロード時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null && this.DataContext != null)
            {
                vm = (AccessoryBulkSettingViewModel)this.DataContext;
                vm.PropertyChanged += new PropertyChangedEventHandler(this.vm_PropertyChanged);
                vm.Messenger.ShowMessage += new Messenger.ShowMessageEventHandler(this.messenger_ShowMessage);
                // Setting DialogResult to true also closes a window shown with ShowDialog.
                // CloseViewHandler closes without setting it, so the caller sees the default
                // result.
                vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
                vm.CloseViewHandler = () => { this.Close(); };
                // Each wrapper pairs a grid control from the markup with its row source on the
                // view model.
                gridControlV = new EditGridControl<AccessoryBulkSettingViewModel.VAccessoryItem>(this.itemVGrid, vm.VAccessoryBulkSettingGrid, true);
                gridControlV.AddEventHandler();

                gridControlAc = new EditGridControl<AccessoryBulkSettingViewModel.AcAccessoryItem>(this.itemAcGrid, vm.AcAccessoryBulkSettingGrid, true);
                gridControlAc.AddEventHandler();
            }

            if (vm != null)
            {
                // Rows are rebuilt on every load, not only the first, so showing the dialog again
                // reflects the current source rows.
                UpdateVGrid(this.itemVGrid);
                UpdateAcGrid(this.itemAcGrid);
            }

            if (gridControlV != null)
            {
                // LoadSetting and AddCommandBindings run after the rows exist. Unloaded undoes the
                // settings through UnloadSetting.
                gridControlV.LoadSetting();
                gridControlV.AddCommandBindings();
            }
            if (gridControlAc != null)
            {
                gridControlAc.LoadSetting();
                gridControlAc.AddCommandBindings();
            }
        }

        /// <summary>
        /// アンロード時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (gridControlV != null) gridControlV.UnloadSetting();
            if (gridControlAc != null) gridControlAc.UnloadSetting();
        }

        /// <summary>
        /// アクセサリ一括画面情報の更新
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GcSpreadGrid localGridV = this.itemVGrid;
            GcSpreadGrid localGridAc = this.itemAcGrid;

            if (e.PropertyName == "this")
            {
                object dataContext = this.DataContext;
                // Clearing and restoring DataContext re-evaluates every binding. The grids are
                // rebuilt afterwards because their rows and combo lists are set in code, not
                // through bindings.
                this.DataContext = null;
                this.DataContext = dataContext;
                UpdateVGrid(localGridV);
                UpdateAcGrid(localGridAc);
            }
        }

        /// <summary>
        /// メッセージ表示
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The button the user chose is written back to e.Result, so the view model that raised
            // the message can read the answer.
            e.Result = MessageBox.Show( e.Message.MessageText, e.Message.Caption , e.Message.Button , e.Message.Icon );
        }

        /// <summary>
        /// ソース初期化時の処理
        /// </summary>
        /// <param name="e">イベントデータ</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The key is the runtime type name plus "_Placement". A missing key returns null, and
            // the window keeps its default placement.
            string placementJsonText = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", null);
            if (placementJsonText != null)
            {
                WindowInitializeTools.PlacementInfo tempPlacementInfo = EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(placementJsonText);
                // Applied here because the window handle exists at this point but the window is
                // not yet shown.
                WindowInitializeTools.SetPlacement(this, tempPlacementInfo);
            }

            WindowInitializeTools.SetMinMaxButton(this, false, true);
        
            // フォーカスを設定する。
            this.itemVGrid.Focus();
        }

        /// <summary>
        /// Window のClosing イベント時に保存を行う。
        /// </summary>
        /// <param name="e">イベントデータ</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Runs after base.OnClosing without checking e.Cancel, so the placement is saved on
            // every close request, and the settings file is written right away.
            WindowInitializeTools.PlacementInfo tempPlacementInfo = WindowInitializeTools.GetPlacement(this);
            string placementJsonText = EntityBase.SerializeJson(tempPlacementInfo, null);
            AppConfig.Current.SetValue(this.GetType().Name + "_Placement", placementJsonText);
            AppConfig.Current.SaveFile();
        }

        /// <summary>
        /// グリッドVの更新を行います。
        /// </summary>
        private void UpdateVGrid(GcSpreadGrid gridV)
        {
            // Only the row count comes from the source; the grid keeps its defined ColumnCount.
            gridV.RowCount = vm.VAccessoryBulkSettingGrid.RowCount;

            for (int row = 0; row < gridV.RowCount; row++)
            {
                // コンボボックスの設定
                SetComboBoxV(row);

                // コンボボックスの設定を反映するのに必要な
                for (int column = 0; column < gridV.ColumnCount; column++)
                {
                    // Every cell is refreshed after the row's combo boxes are set: UpdateCellValue
                    // is called with null, then the lock and background are recomputed.
                    gridControlV.UpdateCellValue(row, column, null);
                    gridControlV.SetCellLockedAndBackground(row, column);
                }
            }
        }

        /// <summary>
        /// グリッドVにコンボボックスを設定します。
        /// </summary>
        /// <param name="row">行</param>
        private void SetComboBoxV(int row)
        {
            // Column indices are fixed: 5 is installation method, 6 is vibration isolation and 7
            // is filter. Each row gets its own list from the source, so choices can differ between
            // rows.
            int column = 5;
            IList<string> installationMethodList = vm.VAccessoryBulkSettingGrid.GetInstallationMethodList(row);
            gridControlV.SetCellTypeComboBox(row, column, installationMethodList, true, false);

            column = 6;
            IList<string> vibrationIsolationList = vm.VAccessoryBulkSettingGrid.GetVibrationIsolationList(row);
            gridControlV.SetCellTypeComboBox<string>(row, column, vibrationIsolationList, true, false);

            column = 7;
            IList<string> FilterList = vm.VAccessoryBulkSettingGrid.GetFilterList(row);
            gridControlV.SetCellTypeComboBox(row, column, FilterList, true, false);
        }

        /// <summary>
        /// グリッドAcの更新を行います。
        /// </summary>
        private void UpdateAcGrid(GcSpreadGrid gridAc)
        {
            // Same rebuild as the V grid, driven by the Ac source's row count.
            gridAc.RowCount = vm.AcAccessoryBulkSettingGrid.RowCount;

            for (int row = 0; row < gridAc.RowCount; row++)
            {
                // コンボボックスの設定
                SetComboBoxAc(row);

                // コンボボックスの設定を反映するのに必要な
                for (int column = 0; column < gridAc.ColumnCount; column++)
                {
                    gridControlAc.UpdateCellValue(row, column, null);
                    gridControlAc.SetCellLockedAndBackground(row, column);
                }
            }
        }

        /// <summary>
        /// グリッドAcにコンボボックスを設定します。
        /// </summary>
        /// <param name="row">行</param>
        private void SetComboBoxAc(int row)
        {
            // In the Ac grid the choices sit one column further right: 6 is humidifier, 7 is
            // vibration isolation and 8 is filter. uniqueIndoorTypeList holds the humidifier list.
            int column = 6;
            IList<string> uniqueIndoorTypeList = vm.AcAccessoryBulkSettingGrid.GetHumidifierList(row);
            gridControlAc.SetCellTypeComboBox<string>(row, column, uniqueIndoorTypeList, true, false);

            column = 7;
            IList<string> relatedAirUnitList = vm.AcAccessoryBulkSettingGrid.GetVibrationIsolationList(row);
            gridControlAc.SetCellTypeComboBox<string>(row, column, relatedAirUnitList, true, false);

            column = 8;
            IList<string> FilterList = vm.AcAccessoryBulkSettingGrid.GetFilterList(row);
            gridControlAc.SetCellTypeComboBox<string>(row, column, FilterList, true, false);
        }

    }
}
