/*
 * Dialog window that shows the option grid of its view model, using the same load, refresh and
 * unload cycle as the other grid views. The view model gets callbacks to focus the OK button, to
 * close with a true DialogResult, or to close plainly. After loading, a one-shot idle handler
 * warns the user when the view model is read-only. Placement is restored from AppConfig once the
 * window source is ready and is saved back on closing.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.CommonEntity;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Model;
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// AppTableOptionView.xaml の相互作用ロジック
    /// </summary>
    public partial class AppTableOptionView : Window
    {
        private AppTableOptionViewModel vm;
        private EditGridControl<AppTableOptionViewModel.AppTableCustomVM> gridControl;

        public AppTableOptionView()
        {
            InitializeComponent();
        }

        public void ClearView()
        {
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Guarded so the subscription, callbacks and grid control are set up once, while the
            // grid refresh below runs on each Loaded.
            if (vm == null && this.DataContext != null)
            {
                vm = (AppTableOptionViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;

                // These delegates let the view model move focus to okButton and close the window
                // without holding a reference to the window itself.
                vm.SetOkButtonFocusHandler = () => { okButton.Focus(); };
                vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
                vm.CloseViewHandler = () => { this.Close(); };

                gridControl = new EditGridControl<AppTableOptionViewModel.AppTableCustomVM>(itemGrid, vm.ItemGrid);
                gridControl.AddEventHandler();
            }

            if (vm != null)
            {
                UpdateGrid(itemGrid);
            }
            if (gridControl != null)
            {
                gridControl.LoadSetting();
                gridControl.AddCommandBindings();
            }
            // ThreadIdle fires when the dispatcher has no pending work, so the read-only notice
            // appears after loading and layout finish rather than inside Loaded.
            ComponentDispatcher.ThreadIdle += OnLoadedIdle;
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (gridControl != null)
            {
                gridControl.UnloadSetting();
            }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                object a = this.DataContext;
                this.DataContext = null;
                // Going through null forces bindings to re-read the same view model before the
                // code-filled grid is rebuilt.
                this.DataContext = a;
                UpdateGrid(itemGrid);
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                UpdateGrid(itemGrid);
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The key is built from the type name, for example "AppTableOptionView_Placement";
            // with no stored value the default placement stays.
            string json = AppConfig.Current.GetValue(this.GetType().Name + "_Placement");
            if (json != null)
            {
                var info = EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(json);
                WindowInitializeTools.SetPlacement(this, info);
            }
            WindowInitializeTools.SetMinMaxButton(this, false, true);

            itemGrid.Focus();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            var info = WindowInitializeTools.GetPlacement(this);
            string settingString = EntityBase.SerializeJson(info);
            // Placement is stored and the config file is saved on every close.
            AppConfig.Current.SetValue(this.GetType().Name + "_Placement", settingString);
            AppConfig.Current.SaveFile();
        }

        private void OnLoadedIdle(object sender, EventArgs e)
        {
            // Unsubscribing first makes the handler run once per subscription; because this_Loaded
            // subscribes on every Loaded, each load can show the notice once.
            ComponentDispatcher.ThreadIdle -= OnLoadedIdle;

            if (vm.IsReadOnly)
            {
                // The message tells the user that another process of the same software is editing,
                // so the shared parts open read-only.
                MessageBox.Show("同ソフトの別プロセスで編集中です。共有編集部分は読み取り専用となります。", "機器表オプションの編集", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void UpdateGrid(GcSpreadGrid grid)
        {
            // RowCount follows the model first, then every cell gets its value, lock and
            // background; the active cell is shown only when rows exist.
            grid.RowCount = vm.ItemGrid.RowCount;

            for (int row = 0; row < grid.RowCount; row++)
            {
                for (int col = 0; col < grid.ColumnCount; col++)
                {
                    gridControl.UpdateCellValue(row, col);
                    gridControl.SetCellLockedAndBackground(row, col);
                }
            }
            if (grid.RowCount > 0)
            {
                gridControl.ShowActiveCell();
            }
        }
    }
}
