/*
 * Hosts an editable spread grid for the column edit view model and rebuilds it from that model.
 * The first Loaded with a DataContext binds the view model and creates an EditGridControl over
 * itemGrid. Each Loaded then rebuilds the rows and loads grid settings, and Unloaded releases
 * them. A whole-model change and a row-update notice both trigger a full rebuild.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.CommonEntity;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Model;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// AppTableColumnEditView.xaml の相互作用ロジック
    /// </summary>
    public partial class AppTableColumnEditView : UserControl
    {
        private AppTableColumnEditViewModel vm;
        private EditGridControl<AppTableColumnEditViewModel.ApplianceTableColumnVM> gridControl;

        public AppTableColumnEditView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Guarded so the handler and the grid control are created only once, while the refresh
            // below runs on each Loaded.
            if (vm == null && this.DataContext != null)
            {
                vm = (AppTableColumnEditViewModel)this.DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);

                gridControl = new EditGridControl<AppTableColumnEditViewModel.ApplianceTableColumnVM>(itemGrid, vm.ItemGrid);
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
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.gridControl != null)
            {
                this.gridControl.UnloadSetting();
            }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GcSpreadGrid grid = itemGrid;
            if (e.PropertyName == "this")
            {
                object a = this.DataContext;
                // Going through null forces bindings to re-read the same view model, which
                // reassigning the same object would not do.
                this.DataContext = null;
                this.DataContext = a;
                UpdateGrid(grid);
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                UpdateGrid(grid);
            }
        }

        private void UpdateGrid(GcSpreadGrid grid)
        {
            // RowCount follows the model first, so the loops cover exactly its rows; each cell
            // gets its value and then its lock and background. ShowActiveCell is called only when
            // at least one row exists.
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
