/*
 * Runs the floor edit dialog. On the first load with a DataContext, it adopts the view model,
 * subscribes to its property and message events, and gives it delegates for accepting, closing and
 * focusing the OK button. It also wraps floorGrid in an EditGridControl tied to the view model's
 * FloorEditGrid. Every load refills the grid cell by cell from the view model and reapplies the
 * grid settings and command bindings, which Unloaded releases. A "this" property change rebinds
 * the DataContext before refilling, while UpdateGridRow only refills.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// FloorEditView.xaml の相互作用ロジック
    /// </summary>
    public partial class FloorEditView : Window
    {
        /// <summary>
        /// TSPGrid操作クラス
        /// </summary>
        private EditGridControl<FloorEditViewModel.FloorEx> gridControl;
        /// <summary>
        /// ビューモデル
        /// </summary>
        private FloorEditViewModel vm;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FloorEditView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// ウィンドウ ロードイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (FloorEditViewModel)this.DataContext;
                this.vm.PropertyChanged += new PropertyChangedEventHandler(this.vm_PropertyChanged);
                this.vm.Messenger.ShowMessage += new Messenger.ShowMessageEventHandler(this.messenger_ShowMessage);
                // When the window was opened with ShowDialog, setting DialogResult closes it with
                // a true result; CloseViewHandler closes without setting a result.
                this.vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
                this.vm.CloseViewHandler = () => { this.Close(); };
                this.vm.SetOkButtonFocusHandler = () => { this.okButton.Focus(); };
                // The grid wrapper is created before SetComboBox, which needs it to set the cell
                // type of column 1.
                this.gridControl = new EditGridControl<FloorEditViewModel.FloorEx>(this.floorGrid, this.vm.FloorEditGrid);
                this.gridControl.AddEventHandler();
                this.SetComboBox();
            }
            if (this.vm != null)
            {
                // gridControl is assigned in the same block as vm, so the wrapper exists whenever
                // UpdateGrid is reached here.
                this.UpdateGrid(this.floorGrid);
            }
            if (this.gridControl != null)
            {
                // Settings and command bindings are applied on every load, which pairs with
                // UnloadSetting in Unloaded.
                this.gridControl.LoadSetting();
                this.gridControl.AddCommandBindings();
            }
        }

        /// <summary>
        /// ウィンドウ アンロードイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.gridControl != null)
            {
                this.gridControl.UnloadSetting();
            }
        }

        /// <summary>
        /// ビューモデル プロパティ変更イベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var grid = this.floorGrid;
            switch (e.PropertyName)
            {
                // フロア一覧更新
                case "this":
                    {
                        // DataContextの再バインドをしないとグリッドに反映されない
                        var context = this.DataContext;
                        // The grid cells are written by code rather than through binding, so a
                        // refill follows the rebind.
                        this.DataContext = null;
                        this.DataContext = context;
                        this.UpdateGrid(grid);
                    }
                    break;
                // グリッド表示更新
                case AbstractGridBase.UpdateGridRow:
                    {
                        this.UpdateGrid(grid);
                    }
                    break;
            }
        }

        /// <summary>
        /// メッセージボックスを表示するイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // Passing this as the owner keeps the message box tied to the dialog window rather
            // than to the application.
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        /// <summary>
        /// OnClosing
        /// </summary>
        /// <param name="e">CancelEventArgs</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// グリッドをバインドします。
        /// </summary>
        /// <param name="grid">SPREADグリッド</param>
        private void UpdateGrid(GcSpreadGrid grid)
        {
            // The row count comes from the view model, the column count from the control, and each
            // cell has its value rewritten and its lock and background reapplied; for example, 3
            // rows and 4 columns give 12 pairs of calls.
            grid.RowCount = this.vm.FloorEditGrid.RowCount;
            for (int rowIndex = 0; rowIndex < grid.RowCount; rowIndex++)
            {
                for (int columnIndex = 0; columnIndex < grid.ColumnCount; ++columnIndex)
                {
                    this.gridControl.UpdateCellValue(rowIndex, columnIndex, null);
                    this.gridControl.SetCellLockedAndBackground(rowIndex, columnIndex);
                }
            }

            // An empty list skips showing the active cell, since there is no row to place it on.
            if (grid.RowCount > 0)
            {
                this.gridControl.ShowActiveCell();
            }
        }

        /// <summary>
        /// コンボボックスを初期化します。
        /// </summary>
        private void SetComboBox()
        {
            // Column 1 becomes a combo box listing the view model's floor types; the two false
            // flags are passed as they stand.
            int columnIndex = 1;
            var floorType = this.vm.FloorTypes;
            this.gridControl.SetColumnCellTypeComboBox(columnIndex, floorType, false, false);
        }
    }
}
