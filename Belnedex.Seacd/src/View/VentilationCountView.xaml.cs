/*
 * A modeless summary window that is tied to the current project. Its constructor picks the summary
 * panel that matches the project's design-standard edition. ShowRows fills a panel's grid with the
 * view model's rows as read-only cells. Load adds the window to the project's dialog cache. Close
 * removes it again and resets the main view's bindings, unless the project is being disposed.
 */
using System;
using System.Windows;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using GrapeCity.Windows.SpreadGrid;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 必要換気量集計表（モードレス）。建築設備設計基準の版に合った集計パネルを表示する（DataContext は VentilationCountViewModel）。
    /// </summary>
    public partial class VentilationCountView : Window
    {
        public VentilationCountView(Project project)
        {
            InitializeComponent();
            DataContext = new VentilationCountViewModel();
            // Only the 令和03年版 edition gets the R03 panel. Every other edition number gets the R06
            // panel.
            if (project.BuildingInfo.StabroNumber == ModelConstants.StabroNumbers.令和03年版)
            {
                panel.Content = new VentilationCountPanelViewR03();
            }
            else
            {
                panel.Content = new VentilationCountPanelViewR06();
            }
        }

        /// <summary>
        /// 集計パネルの表に ViewModel の行を読み取り専用で表示します（列は換気計算書の列）。
        /// </summary>
        public static void ShowRows(GcSpreadGrid grid, VentilationCountViewModel vm)
        {
            // Locking the grid makes every cell read-only. Underscores in column names become
            // spaces, so "A_B" is shown as "A B".
            grid.Locked = true;
            grid.ColumnCount = vm.ColumnNames.Length;
            for (int col = 0; col < vm.ColumnNames.Length; col++)
            {
                grid.ColumnHeader[0, col].Value = vm.ColumnNames[col].Replace('_', ' ');
            }
            grid.RowCount = vm.Rows.Count;
            for (int row = 0; row < vm.Rows.Count; row++)
            {
                for (int col = 0; col < vm.ColumnNames.Length; col++)
                {
                    // TryGetValue sets value to null when a row has no entry for a column, so that
                    // cell is shown empty.
                    vm.Rows[row].TryGetValue(col, out object value);
                    grid.Cells[row, col].Value = value;
                }
            }
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // 表示中のダイアログとしてワーク表示キャッシュに登録（閉じたときに削除）
            if (!Project.Current.ViewCache.DialogCaches.Contains(this))
            {
                Project.Current.ViewCache.DialogCaches.Add(this);
            }
        }

        private void this_Closed(object sender, EventArgs e)
        {
            // While the project is being disposed, the cache cleanup and the rebinding of the main
            // view are skipped.
            if (!Project.Current.IsDisposing)
            {
                Project.Current.ViewCache.DialogCaches.Remove(this);
                WorkViewLogic.ResetMainViewBind();
            }
        }
    }
}
