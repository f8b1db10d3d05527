/*
 * Code-behind for a dialog that edits exhaust destinations in a spreadsheet-style grid. On the
 * first load it connects to the view model, builds the column headers from an enum, and wraps the
 * grid in an EditGridControl that is tied to the view model's editable row list. On every load it
 * refreshes the rows, loads the grid settings and adds the command bindings. Unloading saves the
 * settings. A bind-reset notification from the view model rebinds the window and refreshes the
 * grid rows.
 */
using System;
using System.Windows;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 対象室内への排気先設定ダイアログ（DataContext は VExhaustDestinationViewModel）
    /// </summary>
    public partial class VExhaustDestinationView : Window
    {
        private VExhaustDestinationViewModel vm;
        private EditGridControl<VExhaustDestinationViewModel.ExhaustRoomInfo> gridControl;

        public VExhaustDestinationView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null && this.DataContext != null)
            {
                vm = (VExhaustDestinationViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                vm.EnterCloseViewHandler = () => DialogResult = true;
                vm.CloseViewHandler = Close;

                // The column headers are the enum member names, so the enum's member order sets
                // the column order and its member count sets the column count.
                string[] headers = Enum.GetNames(typeof(VExhaustDestinationViewModel.ExhaustRoomGrid.ExhaustRoomCols));
                itemGrid.ColumnCount = headers.Length;
                for (int col = 0; col < headers.Length; col++)
                {
                    itemGrid.ColumnHeader[0, col].Value = headers[col];
                }
                gridControl = new EditGridControl<VExhaustDestinationViewModel.ExhaustRoomInfo>(itemGrid, vm.ExhaustRoomEditGrid, false);
                gridControl.AddEventHandler();
            }
            // This runs on every Loaded, not only the first, so a dialog that is loaded again gets
            // refreshed rows and gets its settings and command bindings back.
            if (gridControl != null)
            {
                UpdateGrid();
                gridControl.LoadSetting();
                gridControl.AddCommandBindings();
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            // The null-conditional skips saving when Unloaded fires before a view model was ever
            // attached.
            gridControl?.UnloadSetting();
        }

        private void UpdateGrid()
        {
            // The active cell is saved before the row count changes. GetNewActiveCellPosition then
            // gives back a position that matches the rebuilt rows.
            var position = itemGrid.ActiveCellPosition;
            itemGrid.RowCount = vm.ExhaustRoomEditGrid.RowItems.Count;
            gridControl.UpdateGrid(null);
            itemGrid.ActiveCellPosition = gridControl.GetNewActiveCellPosition(position.Row, position.Column);
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ViewModelBase.BindResetPropertyName)
            {
                object tmp = DataContext;
                DataContext = null;
                DataContext = tmp;
                // Rebinding alone does not rebuild the rows, because the grid is filled in code
                // rather than through bindings.
                UpdateGrid();
            }
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
