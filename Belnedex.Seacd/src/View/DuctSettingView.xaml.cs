/*
 * Code-behind of the duct editing dialog, whose grid is driven by an EditGridControl over the view
 * model's DuctEditGrid. On the first Loaded that has a DataContext, it takes the view model,
 * subscribes to its property and message events, and hands it the close actions. It also names the
 * grid columns from the column enum and creates the grid control. On every Loaded it refreshes the
 * grid and loads the grid settings and command bindings, and Unloaded releases the settings.
 */
using System;
using System.Windows;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;
using GrapeCity.Windows.SpreadGrid;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// ダクト（風量・排気先）の編集ダイアログ（DataContext は DuctSettingViewModel）
    /// </summary>
    public partial class DuctSettingView : Window
    {
        private DuctSettingViewModel vm;
        private EditGridControl<DuctSettingViewModel.DuctInfo> gridControl;

        public DuctSettingView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // A non-null vm marks setup as done, so loading the window again does not subscribe
            // twice or create a second grid control.
            if (vm == null && this.DataContext != null)
            {
                vm = (DuctSettingViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                // Setting DialogResult closes the dialog with a true result.
                vm.EnterCloseViewHandler = () => DialogResult = true;
                vm.CloseViewHandler = Close;

                string[] headers = Enum.GetNames(typeof(DuctSettingViewModel.DuctGrid.DuctInfoCols));
                itemGrid.ColumnCount = headers.Length;
                for (int col = 0; col < headers.Length; col++)
                {
                    // Headers are the enum member names with underscores turned into spaces: a
                    // member A_B shows as "A B".
                    itemGrid.ColumnHeader[0, col].Value = headers[col].Replace('_', ' ');
                }
                gridControl = new EditGridControl<DuctSettingViewModel.DuctInfo>(itemGrid, vm.DuctEditGrid, false);
                gridControl.AddEventHandler();
            }
            if (gridControl != null)
            {
                UpdateGrid();
                gridControl.LoadSetting(GridControlBase.EnterDirections.Right);
                gridControl.AddCommandBindings();
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            gridControl?.UnloadSetting();
        }

        private void UpdateGrid()
        {
            // The active cell is read before the row count changes. The grid control is then asked
            // for the new active cell from the old row and column.
            var position = itemGrid.ActiveCellPosition;
            itemGrid.RowCount = vm.DuctEditGrid.RowItems.Count;
            gridControl.UpdateGrid(null);
            itemGrid.ActiveCellPosition = gridControl.GetNewActiveCellPosition(position.Row, position.Column);
        }

        /// <summary>選んでいる行のダクトの室内への排気先を設定します。</summary>
        private void exhaustDestinationButton_Click(object sender, RoutedEventArgs e)
        {
            // The active row is checked first, and it is written to ActiveRow only when setting is
            // allowed, just before the execute call.
            if (vm.DuctEditGrid.SetExDestCanExecute(itemGrid.ActiveRowIndex))
            {
                vm.DuctEditGrid.ActiveRow = itemGrid.ActiveRowIndex;
                vm.DuctEditGrid.SetExDestExecute();
            }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A bind reset sets DataContext to null and back so that every binding reads the view
            // model again, and then the grid is refreshed.
            if (e.PropertyName == ViewModelBase.BindResetPropertyName)
            {
                object tmp = DataContext;
                DataContext = null;
                DataContext = tmp;
                UpdateGrid();
            }
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The button the user picks is handed back through e.Result to the view model that
            // sent the message.
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
