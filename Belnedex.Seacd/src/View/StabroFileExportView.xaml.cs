/*
 * Shows export conditions in a grid and colours each cell by how it matches. The first load wires
 * the view model and builds an EditGridControl. Every load fills the grid, moves the active cell
 * to the first unlocked cell, loads grid settings and adds command bindings. A "this" notification
 * re-applies the DataContext and refills the grid. The window placement is restored from AppConfig
 * and saved back on closing.
 */
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// StabroFileExportView.xaml の相互作用ロジック
    /// </summary>
    public partial class StabroFileExportView : Window
    {
        private StabroFileExportViewModel vm;
        private EditGridControl<StabroFileExportViewModel.ExportCondition> gridControl;

        public StabroFileExportView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid = this.itemGrid;

            // Wiring runs only on the first load that has a DataContext; Loaded may fire again.
            if (vm == null && this.DataContext != null)
            {
                vm = (StabroFileExportViewModel)this.DataContext;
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

                gridControl = new EditGridControl<StabroFileExportViewModel.ExportCondition>(grid, vm.ExportEditGrid, true);
                gridControl.AddEventHandler();
            }
            if (vm != null)
            {
                this.UpdateGrid(grid);

                // Replaces the position that UpdateGrid restored with the first editable cell. It
                // is CellPosition.Empty when every cell is locked.
                grid.ActiveCellPosition = this.GetInitActivCellPosition(grid);
            }
            if (gridControl != null)
            {
                gridControl.LoadSetting();
                grid.Focus();
                gridControl.AddCommandBindings();
            }
            // Header highlighting is switched off on every load.
            grid.HighlightHeader = GrapeCity.Windows.SpreadGrid.HighlightHeader.None;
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
                // viewの再表示
                object tmp = DataContext;
                DataContext = null;
                DataContext = tmp;

                UpdateGrid(itemGrid);
            }
        }

        private void UpdateGrid(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            var position = grid.ActiveCellPosition;

            // Grid rows mirror the view model's rows by index.
            grid.RowCount = vm.ExportEditGrid.RowCount;

            // セルの値を更新する
            for (int i = 0; i < grid.RowCount; i++)
            {
                // When a whole row matches, all its cells are grey. Otherwise only cells that do
                // not match are red. For example, if IsAllMatch(2) is false and IsMatch(2, 3) is
                // false, cell (2,3) is red and the rest of row 2 uses the default colour.
                bool allMatch = vm.IsAllMatch(i);
                for (int j = 0; j < grid.ColumnCount; j++)
                {
                    gridControl.UpdateCellValue(i, j, null);
                    gridControl.SetCellLockedAndBackground(i, j);

                    if (allMatch)
                    {
                        grid[i, j].Foreground = new SolidColorBrush(Colors.Gray);
                    }
                    else if (!vm.IsMatch(i, j))
                    {
                        grid[i, j].Foreground = new SolidColorBrush(Colors.Red);
                    }
                    else
                    {
                        // Overwrites any grey or red left over from an earlier refresh.
                        grid[i, j].Foreground = null;
                    }
                }
            }

            // Re-applies the position saved before RowCount was reset, mapped through gridControl
            // to a valid cell.
            grid.ActiveCellPosition = this.gridControl.GetNewActiveCellPosition(position.Row, position.Column);
        }

        /// <summary>
        /// Scans rows top to bottom and columns left to right, returning the first cell not
        /// reported as locked. For example, if row 0 is fully locked and row 1 is open from column
        /// 2, the result is (1,2).
        /// </summary>
        public GrapeCity.Windows.SpreadGrid.CellPosition GetInitActivCellPosition(GrapeCity.Windows.SpreadGrid.GcSpreadGrid grid)
        {
            GrapeCity.Windows.SpreadGrid.CellPosition ret = GrapeCity.Windows.SpreadGrid.CellPosition.Empty;

            // 操作可能なセルを検索する
            bool exitLoop = false;
            for (int i = 0; i < grid.RowCount; i++)
            {
                for (int j = 0; j < grid.ColumnCount; j++)
                {
                    if (vm.ExportEditGrid.CellView.IsLocked(i, j) != true)
                    {
                        ret = new GrapeCity.Windows.SpreadGrid.CellPosition(i, j);
                        exitLoop = true;
                        break;
                    }
                }
                // The inner break leaves only the column loop, so this flag also stops the row
                // loop.
                if (exitLoop)
                {
                    break;
                }
            }
            return ret;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Reads the placement saved under "<TypeName>_Placement"; if there is none, the
            // default position is kept.
            string strPlacement = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", null);
            if (strPlacement != null)
            {
                WindowInitializeTools.PlacementInfo placement = Belnedex.CommonEntity.EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(strPlacement);
                WindowInitializeTools.SetPlacement(this, placement);
            }

            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }

        /// <summary>
        /// Saves the current placement as JSON and writes the config file on every close.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // 現在使用している記録を取得
            var placement = WindowInitializeTools.GetPlacement(this);

            // シリアライズして記録
            string str = Belnedex.CommonEntity.EntityBase.SerializeJson(placement);

            AppConfig.Current.SetValue(this.GetType().Name + "_Placement", str);

            AppConfig.Current.SaveFile();
        }

        /// <summary>
        /// メッセージ表示のイベントがきたら、メッセージボックスを表示する
        /// </summary>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
