/*
 * Shows the view model's unit factor grid in a dialog window and keeps the spread grid in step
 * with it. On the first load the window takes its view model from DataContext, hands it close
 * callbacks and wraps itemGrid in an EditGridControl. After that, property-change notices either
 * rebuild every row or only reset column visibility. Each row rebuild writes values, changed-cell
 * text, lock and background through the grid control, draws a thick top border on outdoor rows and
 * colours three columns by a check result. Window placement is read from AppConfig and written
 * back to it under a per-type key.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.CommonEntity;
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Color = System.Windows.Media.Color;
using WindowsApp = System.Windows.Window;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// AcUnitFactorView.xaml の相互作用ロジック
    /// </summary>
    public partial class AcUnitFactorView : WindowsApp
    {
        /// <summary>
        /// Set once, on the first Loaded that finds a DataContext, and null until then, so the
        /// later steps in this_Loaded check it before use.
        /// </summary>
        private AcUnitFactorViewModel vm;
        private EditGridControl<AcUnitFactorViewModel.AcUnitFactorRowItemBase> gridControl;

        public AcUnitFactorView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The wait cursor set here stays until ContentRendered clears it, so it covers the
            // first grid build below.
            Mouse.OverrideCursor = Cursors.Wait;

            // The null check means the subscription and grid-control setup happen only once, even
            // if Loaded is raised again; the refresh and setting steps below still run on every
            // Loaded.
            if (vm == null && this.DataContext != null)
            {
                vm = (AcUnitFactorViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;

                // EnterCloseViewHandler closes by setting DialogResult, which makes a ShowDialog
                // call return true; CloseViewHandler closes without setting it.
                vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
                vm.CloseViewHandler = () => { this.Close(); };

                gridControl = new EditGridControl<AcUnitFactorViewModel.AcUnitFactorRowItemBase>(itemGrid, vm.AcUnitFactorGrid, true);
                gridControl.AddEventHandler();
            }
            if (vm != null)
            {
                UpdateGrid();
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
                // Pairs with the LoadSetting call in this_Loaded.
                gridControl.UnloadSetting();
            }
        }

        private void this_ContentRendered(object sender, EventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The key is the type name plus a suffix, for example "AcUnitFactorView_Placement";
            // when no value is stored, the window keeps its default placement.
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
            // Placement is saved and the config file is written on every close, so the next
            // OnSourceInitialized can restore it.
            AppConfig.Current.SetValue(this.GetType().Name + "_Placement", settingString);
            AppConfig.Current.SaveFile();
        }

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GcSpreadGrid grid = itemGrid;
            // "this" means the whole view model changed. Setting DataContext to null and back
            // makes every binding re-read it, because assigning the same object raises no change,
            // and the grid, which is filled in code, is then rebuilt.
            if (e.PropertyName == "this")
            {
                object a = this.DataContext;
                this.DataContext = null;
                this.DataContext = a;
                UpdateGrid();
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridColumn)
            {
                UpdateGridColumn();
            }
        }

        private void UpdateGrid()
        {
            GcSpreadGrid grid = itemGrid;
            // The active cell and selection are captured before RowCount changes, so gridControl
            // can restore them after the rows are rewritten; with zero rows nothing is restored.
            CellPosition cellPosition = grid.ActiveCellPosition;
            System.Collections.ObjectModel.ReadOnlyCollection<CellRange> selectedRanges = grid.SelectedRanges;

            grid.RowCount = vm.AcUnitFactorGrid.RowCount;

            for (int j = 0; j < grid.RowCount; j++)
            {
                // Every row is refreshed; for example, 5 model rows give 5 calls, and each call
                // covers all grid columns.
                UpdateGridRow(j, grid.ColumnCount);
            }
            if (grid.RowCount > 0)
            {
                gridControl.SetCellPosition(cellPosition, selectedRanges);
            }
        }

        private void UpdateGridColumn()
        {
            GcSpreadGrid grid = itemGrid;
            int maxColumnIndex = grid.ColumnCount;
            var items = vm.AcUnitFactorGrid;
            for (int columnIndex = 0; columnIndex < maxColumnIndex; columnIndex++)
            {
                // Visibility comes from the model for each column; no cell values are rewritten
                // here.
                grid.Columns[columnIndex].IsVisible = items.GetColumnsIsVisible(columnIndex);
            }
            if (grid.RowCount > 0)
            {
                // The model's cursor is moved before the new active position is read from
                // gridControl, and both steps are skipped on an empty grid.
                items.MoveCursor();
                grid.ActiveCellPosition = gridControl.GetNewActiveCellPosition();
            }
        }

        /// <summary>
        /// 行の色分け(室外機データ毎に黒色の線)
        /// </summary>
        private void UpdateGridRow(int row, int columnCount)
        {
            // 室内機以外の時
            if (row != 0 && vm.AcUnitFactorGrid.IsOutdoorDataType(row))
            {
                // Row 0 never gets this border, even when it is outdoor data.
                var borderline = new BorderLine(System.Windows.Media.Colors.Black, BorderLineStyle.MediumSolid);
                //１行目は黒太ではないので、ヘッダー１と１の間には、黒太線は引かない。その上の線は、ヘッダー２と３の間に線を引く設定になっているので、上の線が黒太線になる。
                itemGrid.Rows[row].BorderTop = borderline;
            }

            for (int col = 0; col < columnCount; col++)
            {
                // For each cell, the value is written first, then the changed-state text, then
                // lock and background, all through gridControl.
                gridControl.UpdateCellValue(row, col, null);

                bool changed = vm.AcUnitFactorGrid.GetCellTypeIsChanged(row, col);
                gridControl.OverWriteCellTypeText(row, col, changed);
                gridControl.SetCellLockedAndBackground(row, col);

                switch (col)
                {
                    case 33:
                    case 35:
                    case 37:
                        {
                            // The check has three states: null leaves the text black, true makes
                            // it blue and false makes it red.
                            var check = vm.AcUnitFactorGrid.IsOutdoorUnitDistributedCapacityCheck(row, col);
                            if (check == null)
                            {
                                itemGrid.Cells[row, col].Foreground = System.Windows.Media.Brushes.Black;
                            }
                            else
                            {
                                itemGrid.Cells[row, col].Foreground = check.Value ? System.Windows.Media.Brushes.Blue : System.Windows.Media.Brushes.Red;
                            }
                            break;
                        }
                }
            }
        }
    }
}
