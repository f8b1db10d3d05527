/*
 * Drives a grid with one row per garari that is referenced by a garari node on the active airflow
 * sheet, sorted by garari type and then by appliance number. The nested grid builds its rows
 * lazily and caches them, maps each column to a VAirflowGarariInfo property with a display format,
 * and calls back into the owning view model after each redraw. The cell view locks rows that do
 * not exist and the derived columns, and it locks total air volume unless that value is entered
 * directly. Update raises the column refresh notification and then refreshes the grid.
 */
using Belnedex.Seacd.Model;
using Belnedex.Utilities;

namespace Belnedex.Seacd.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Belnedex.Seacd.Logic;
    using Belnedex.Seacd.Model;

    using static Belnedex.Seacd.ViewModel.VAirflowAppSettingViewModel;

    public class VAirflowGarariListGridViewModel : ViewModelBase
    {
        public VAirflowGarariListGrid VAirflowGarariListsGrid { get; private set; }

        public VAirflowGarariListGridViewModel()
        {
            VAirflowGarariListsGrid = new VAirflowGarariListGrid(this);
        }

        /// <summary>
        /// Returns -1 when the selection is not a VAirflowNode, and also when no row matches,
        /// because IndexOf(null) finds nothing in a list made only of new row objects.
        /// </summary>
        public int GetRowIndex(object selectedObject)
        {
            int rowIndex = -1;
            if (selectedObject is VAirflowNode selectedVAirflowNode)
            {
                var selected = VAirflowGarariListsGrid.RowItems.FirstOrDefault(item => item.Garari.Uid == selectedVAirflowNode.GarariUid);
                rowIndex = VAirflowGarariListsGrid.RowItems.IndexOf(selected);
            }
            return rowIndex;
        }

        public override void Update()
        {
            // The column layout is refreshed before the rows are updated.
            UpdateColumnDiplay();
            VAirflowGarariListsGrid.Update();
        }

        public void UpdateColumnDiplay()
        {
            OnPropertyChanged(AbstractGridBase.UpdateGridColumn);
        }

        public class VAirflowGarariListGrid : AbstractGrid<VAirflowGarariInfo>
        {
            public enum GarariCols : int
            {
                器具番号 = 0,
                直接入力 = 1,
                全風量 = 2,
                個数 = 3,
                風量 = 4,
                有効開口風速 = 5,
                有効開口率 = 6,
                有効開口面積 = 7,
                幅 = 8,
                高さ = 9,
                実面積 = 10,
            }

            private readonly VAirflowGarariListGridViewModel vm;

            public VAirflowGarariListGrid(VAirflowGarariListGridViewModel vm)
            {
                this.vm = vm;

                CellView = new VAirflowGarariListGridCellView(this);
            }

            /// <summary>
            /// The list is built on first access and reused for as long as rowItemList stays set.
            /// </summary>
            public override IList<VAirflowGarariInfo> RowItems
            {
                get
                {
                    if (rowItemList is null)
                    {
                        var list = new List<VAirflowGarariInfo>();

                        var project = Project.Current;
                        // The join is on Guid?, so nodes with a null GarariUid drop out. A garari
                        // referenced by two nodes on the sheet gives two rows.
                        var garaIrs = project.VAirflowContainer.Nodes
                            .Where(item =>
                                item.SheetUid == project.VAirflowContainer.ActiveSheetUid
                                && item.IsGarari)
                            .Join(project.VContainer.Gararis,
                                node => node.GarariUid,
                                garari => (Guid?)garari.Uid,
                                (node, garari) => garari)
                            .ToList();

                        /* Joined Garari Vntilation List is sorted by class, then by ID numbers. */

                        garaIrs.Sort((garari1, garari2) =>
                        {
                            // Subtracting the types gives a sign; for example, types 2 and 1 give
                            // a positive value, so the type-1 garari sorts first. Only equal types
                            // fall through to the appliance number, where null is compared as "".
                            var classification = garari1.GarariType - garari2.GarariType;
                            return classification == 0
                                // ID should be sorted numerallically instead of lexiographically
                                ? TextTools.CompareNumberTo(garari1.AppNumber ?? "", garari2.AppNumber ?? "")
                                : classification;
                        });
                        
                        foreach (var g in garaIrs)
                        {
                            list.Add(new VAirflowGarariInfo(g));
                        }

                        rowItemList = list;
                    }
                    return rowItemList;
                }
            }

            public override void Redraw()
            {
                base.Redraw();

                // After the base redraw, the owning view model is told to reset its bindings;
                // RedrawRow below does the same.
                vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                base.RedrawRow();

                vm.OnBindReset();
            }

            protected override void InitDic()
            {
                // Keys are the GarariCols values. For example, AirVolume 1234567 shows as
                // "1,234,567", WindSpeed 2 shows as "2.0" and OpeningRatio 0.5 shows as "0.50".
                var dic = GridColInfo.Dictionary;

                var type = typeof(VAirflowGarariInfo);

                dic.Add((int)GarariCols.器具番号, new GridValueColInfo("AppNumber", type));
                dic.Add((int)GarariCols.直接入力, new GridValueColInfo("IsAirVolumeInput", type));
                dic.Add((int)GarariCols.全風量, new GridValueColInfo("AirVolume", type, "###,###,##0"));
                dic.Add((int)GarariCols.個数, new GridValueColInfo("UnitCount", type, "#0"));
                dic.Add((int)GarariCols.風量, new GridValueColInfo("AirVolumePerUnit", type, "###,###,##0"));
                dic.Add((int)GarariCols.有効開口風速, new GridValueColInfo("WindSpeed", type, "#0.0"));
                dic.Add((int)GarariCols.有効開口率, new GridValueColInfo("OpeningRatio", type, "0.00"));
                dic.Add((int)GarariCols.有効開口面積, new GridValueColInfo("OpeningArea", type, "#,##0.00"));
                dic.Add((int)GarariCols.幅, new GridValueColInfo("Width", type, "##,##0"));
                dic.Add((int)GarariCols.高さ, new GridValueColInfo("Height", type, "##,##0"));
                dic.Add((int)GarariCols.実面積, new GridValueColInfo("Area", type, "#,##0.00"));
            }

            public bool GetCellForegroundIsChanged(int row, int col)
            {
                var info = GetRowItem(row);

                // Only the total air volume cell of a row with directly entered air volume is
                // highlighted; a missing row gives false.
                if (col == (int)GarariCols.全風量 && info != null && info.IsAirVolumeInput)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Both option lists come from Garari for the current project, not from the row.
            /// </summary>
            public IList<decimal> GetComboBoxWindSpeedList()
            {
                return Garari.GetComboBoxWindSpeedList(Project.Current);
            }

            public IList<decimal> GetComboBoxOpeningRatioList()
            {
                return Garari.GetComboBoxOpeningRatioList(Project.Current);
            }
        }

        public class VAirflowGarariListGridCellView : ICellView
        {
            private readonly VAirflowGarariListGrid viewModelGrid;

            public VAirflowGarariListGridCellView(VAirflowGarariListGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// A missing row is locked. Total air volume is editable only when IsAirVolumeInput is
            /// set. Per-unit air volume, effective opening area and actual area are always locked.
            /// Every other cell returns null rather than false.
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                var info = viewModelGrid.GetRowItem(row);

                if (info is null)
                {
                    return true;
                }

                if (col == (int)VAirflowGarariListGrid.GarariCols.全風量 &&
                    !info.IsAirVolumeInput)
                {
                    return true;
                }

                if (col == (int)VAirflowGarariListGrid.GarariCols.風量 ||
                    col == (int)VAirflowGarariListGrid.GarariCols.有効開口面積 ||
                    col == (int)VAirflowGarariListGrid.GarariCols.実面積)
                {
                    return true;
                }

                return null;
            }

            /// <summary>
            /// Values are hidden only where GetRowItem returns no row.
            /// </summary>
            public bool IsValueVisible(int row, int col)
            {
                var info = viewModelGrid.GetRowItem(row);

                if (info is null)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
