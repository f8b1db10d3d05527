/*
 * Code-behind for the indoor condition grid. On the first load it hands the read-only flag to the
 * view model and builds column headers from the IndoorConditionCols enum. It sizes the grid as the
 * master rows plus 100 user rows, shades the rows, and attaches an EditGridControl. Every load
 * then refreshes the grid, loads its settings and adds its command bindings, and unload calls
 * UnloadSetting. A reset notification from the view model rebinds the DataContext and refreshes
 * the grid.
 */
using System;
using System.Windows;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 設計用屋内条件の編集ダイアログ（DataContext は IndoorConditionViewModel）。
    /// マスターデータの行は編集できず、その下の行にユーザーの条件を追加する。
    /// </summary>
    public partial class IndoorConditionView : Window
    {
        /// <summary>ユーザーの条件を追加できる行数</summary>
        private const int UserRowCount = 100;

        /// <summary>
        /// This value is kept until Loaded, because the view model is only read from DataContext
        /// there.
        /// </summary>
        private readonly bool isReadOnly;
        private IndoorConditionViewModel vm;
        private EditGridControl<IndoorConditionViewModel.IndoorCondition> gridControl;

        /// <param name="isReadOnly">マスターデータのファイルを他で開いていて保存できないとき true</param>
        public IndoorConditionView(bool isReadOnly)
        {
            InitializeComponent();
            this.isReadOnly = isReadOnly;
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs once. A repeated Loaded would otherwise add the event handlers a second
            // time and rebuild the grid.
            if (vm == null && this.DataContext != null)
            {
                vm = (IndoorConditionViewModel)this.DataContext;
                vm.IsReadOnly = isReadOnly;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                vm.EnterCloseViewHandler = () => DialogResult = true;
                vm.CloseViewHandler = Close;

                string[] headers = Enum.GetNames(typeof(IndoorConditionViewModel.IndoorGrid.IndoorConditionCols));
                indoorGrid.ColumnCount = headers.Length;
                for (int col = 0; col < headers.Length; col++)
                {
                    // Any underscore in an enum name is shown as a space in the column header.
                    indoorGrid.ColumnHeader[0, col].Value = headers[col].Replace('_', ' ');
                }
                // For example, 20 master rows give a grid of 120 rows.
                indoorGrid.RowCount = vm.IndoorConditionGrid.MasterDataCount + UserRowCount;
                // The shading starts at row 0. It covers the master-data count normally, or the
                // full row count when the grid is read-only.
                GridTools.SetRowsBackground(indoorGrid, 0, isReadOnly ? indoorGrid.RowCount : vm.IndoorConditionGrid.MasterDataCount);

                gridControl = new EditGridControl<IndoorConditionViewModel.IndoorCondition>(indoorGrid, vm.IndoorConditionGrid, true);
                gridControl.AddEventHandler();
            }
            // This block runs on every Loaded, not only the first.
            if (gridControl != null)
            {
                gridControl.UpdateGrid(null);
                gridControl.LoadSetting();
                gridControl.AddCommandBindings();
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            // The null check covers an Unloaded that arrives before the grid control was created.
            gridControl?.UnloadSetting();
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ViewModelBase.BindResetPropertyName)
            {
                // Clearing and restoring DataContext makes every binding read its values again.
                // The grid is filled by gridControl rather than by bindings, so it is refreshed
                // separately.
                object tmp = DataContext;
                DataContext = null;
                DataContext = tmp;
                gridControl?.UpdateGrid(null);
            }
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
