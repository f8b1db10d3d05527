/*
 * Edits air-conditioning systems in a spreadsheet grid through an EditGridControl. On the first
 * Loaded with a DataContext, it creates that controller over itemGrid and the view model's
 * AcSystemGrid, and adds history recording and operation labels. Every Loaded then refreshes every
 * cell and applies the controller's settings and command bindings. Unloaded undoes the settings. A
 * "this" notification rebinds and refreshes the whole grid, while an UpdateGridRow notification
 * refreshes only the active row.
 */
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View{
    public partial class AcSelectionSystemGridView : UserControl, IClearViewable{
        AcSelectionSystemGridViewModel vm;
        /// <summary>
        /// Null until the first Loaded with a DataContext, which is why ClearView and Unloaded
        /// check it.
        /// </summary>
        EditGridControl<AcSelectionSystemGridViewModel.AcSelectionSystem> gridControl;

        public AcSelectionSystemGridView(){
            InitializeComponent();
        }

        #region IClearViewable メンバ

        public void ClearView(){
            if (gridControl != null){
                // Returns the current cell to the grid's first position.
                gridControl.MoveCellPositionToFirst();
            }
        }

        #endregion

        #region バインド

        private void this_Loaded(object sender, RoutedEventArgs e){
            // DataContextはvmと最初は同じなのでここで分かる
            if (vm == null && DataContext != null){
                vm = (AcSelectionSystemGridViewModel)DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);

                this.gridControl = new EditGridControl<AcSelectionSystemGridViewModel.AcSelectionSystem>
                    (this.itemGrid, vm.AcSystemGrid);
                this.gridControl.AddEventHandler();

                //操作履歴用の関数、定数を設定
                this.gridControl.RecordGridOperation = new RecordGridOperation();

                // Labels under which each kind of grid operation is recorded in the operation
                // history.
                this.gridControl.GridFunctionConstants = new GridFunctionConstants {
                    CellEdit = "空調機器選定: セル編集",
                    CellClear = "空調機器選定: セルクリア",
                    CellCut = "空調機器選定: セル切り取り",
                    CellPaste = "空調機器選定: セル貼り付け",
                    CellDragFill = "空調機器選定: オートフィル",
                };
            }

            // Runs on every load, not only the first, so the grid matches the model again after a
            // reload.
            if (this.vm != null){
                UpdateGrid(this.itemGrid);
            }

            if (this.gridControl != null){
                this.gridControl.LoadSetting(GridControlBase.EnterDirections.Right, true);
                this.gridControl.AddCommandBindings();
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e){
            if (this.gridControl != null){
                this.gridControl.UnloadSetting();
            }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e){
            var grid = this.itemGrid;

            if (e.PropertyName == "this"){
                //スクロール位置は変えず、各プロパティの更新だけする
                var dataContext = DataContext;
                DataContext = null;
                DataContext = dataContext;

                UpdateGrid(grid);
            }
            else if (e.PropertyName == AbstractGridBase.UpdateGridRow){
                // Only the active row is refreshed, across every column.
                UpdateGridRow(grid.ActiveRowIndex, grid.ColumnCount);
            }
        }
        #endregion

        #region 最新情報更新

        /// <summary>
        /// グリッド全体の情報を更新します。
        /// </summary>
        /// <param name="grid">設定Gridコントロール</param>
        private void UpdateGrid(GcSpreadGrid grid){
            // Row count comes from the model first, so the loop below covers exactly the model's
            // rows.
            grid.RowCount = vm.AcSystemGrid.RowCount;

            int rowCount = grid.RowCount;
            int columnCount = grid.ColumnCount;

            // Example: 5 rows by 8 columns means 40 cell refreshes, each followed by its lock and
            // background update.
            for (int row = 0; row < rowCount; row++){
                UpdateGridRow(row, columnCount);
            }

            //Gridが存在する場合、
            //前データが編集不可の状態で有効なCellが存在していれば
            //編集可能なCellにカレントセルを設定する。
            if (grid.RowCount > 0){
                // Current-cell placement is skipped on an empty grid.
                this.gridControl.SetCellPosition();
            }
        }

        /// <summary>
        /// グリッドの指定した行の情報を更新します。
        /// </summary>
        /// <param name="row">指定行</param>
        /// <param name="columnCount">列数</param>
        private void UpdateGridRow(int row, int columnCount){
            for (int column = 0; column < columnCount; column++){
                // Per cell, the value is refreshed before the lock state and background are set.
                this.gridControl.UpdateCellValue(row, column, null);
                this.gridControl.SetCellLockedAndBackground(row, column);
            }
        }
        #endregion
    }
}
