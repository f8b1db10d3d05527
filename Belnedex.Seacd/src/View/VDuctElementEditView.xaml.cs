/*
 * Edits duct elements in a grid. On the first load it wires the view model, including a handler
 * that moves focus to the OK button, and builds an EditGridControl. Every load then refills the
 * grid, loads grid settings and adds command bindings. Both a "this" notification and a row-update
 * notification refill the whole grid, not just one row.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VDuctElementEditView.xaml の相互作用ロジック
    /// </summary>
    public partial class VDuctElementEditView : Window
    {
        private VDuctElementEditViewModel vm;
        private EditGridControl<VDuctElementEditViewModel.ElementRowItem> gridControl;

        public VDuctElementEditView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The wiring happens only once, even if Loaded fires again.
            if (vm == null && this.DataContext != null)
            {
                vm = (VDuctElementEditViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                vm.EnterCloseViewHandler = () =>
                {
                    // OK
                    DialogResult = true;
                };
                vm.CloseViewHandler = () =>
                {
                    // キャンセル
                    Close();
                };
                // Lets the view model move keyboard focus to the OK button.
                vm.SetOkButtonFocusHandler = () =>
                {
                    okButton.Focus();
                };

                // Built with the two-argument constructor.
                gridControl = new EditGridControl<VDuctElementEditViewModel.ElementRowItem>(elementGrid, vm.ElementGrid);
                gridControl.AddEventHandler();
            }
            
            if (vm != null)
            {
                UpdateGrid(elementGrid);
            }
            if (gridControl != null)
            {
                gridControl.LoadSetting();
                gridControl.AddCommandBindings();
            }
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
            GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid = elementGrid;

            if (e.PropertyName == "this")
            {
                // viewの再表示
                object tmp = DataContext;
                DataContext = null;
                DataContext = tmp;

                UpdateGrid(grid);
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                // グリッドの行の更新
                UpdateGrid(grid);
            }
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// グリッドのデータを更新する
        /// </summary>
        private void UpdateGrid(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            // Grid rows mirror the view model's rows by index. For each cell, the value is written
            // and then the lock state and background are recomputed.
            grid.RowCount = vm.ElementGrid.RowCount;

            // セルの値を更新する
            for (int i = 0; i < grid.RowCount; i++)
            {
                for (int j = 0; j < grid.ColumnCount; j++)
                {
                    gridControl.UpdateCellValue(i, j, null);
                    gridControl.SetCellLockedAndBackground(i, j);
                }
            }

            // The active cell can only be shown when there is at least one row.
            if (grid.RowCount > 0)
            {
                gridControl.ShowActiveCell();
            }
        }
    }
}
