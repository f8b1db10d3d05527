/*
 * Shows the CAD output preview as five tabs, each holding a layout view with its own new view
 * model. RefreshViewModel runs from the constructor and can be called again later, and it does
 * nothing when there is no current project. Otherwise it rebuilds both appliance-table page lists
 * in the project's view cache and moves their shown page back to the first. It then has every
 * tab's view model update and reset its bindings.
 */
using System.Linq;
using System.Windows.Controls;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// CAD出力プレビューの作業画面（空調系統図・空調機器表・換気系統図・エアフロー図・換気機器表のタブ）。
    /// 表示するたびに案件から図面のページを作り直す。
    /// </summary>
    public class CadOutputPreView : UserControl, IWorkView
    {
        private readonly TabControl tabs = new TabControl();

        public CadOutputPreView()
        {
            AddTab("空調系統図", new AcDiagramOutputLayoutView { DataContext = new AcDiagramOutputLayoutViewModel() });
            AddTab("空調機器表", new AcAppTableCadLayoutView { DataContext = new AcAppTableCadLayoutViewModel() });
            AddTab("換気系統図", new VDiagramOutputLayoutView { DataContext = new VDiagramOutputLayoutViewModel() });
            AddTab("エアフロー図", new VAirflowOutputLayoutView { DataContext = new VAirflowOutputLayoutViewModel() });
            AddTab("換気機器表", new VAppTableCadLayoutView { DataContext = new VAppTableCadLayoutViewModel() });
            Content = tabs;
            // This runs after all tabs are added, so the first refresh reaches every view model.
            RefreshViewModel();
        }

        private void AddTab(string header, UserControl view)
        {
            tabs.Items.Add(new TabItem { Header = header, Content = view });
        }

        /// <summary>
        /// 図面のページを案件から作り直し、各タブの表示を更新します。
        /// </summary>
        public void RefreshViewModel()
        {
            if (!Project.IsCurrent)
            {
                return;
            }
            Project project = Project.Current;
            ProjectViewCache cache = project.ViewCache;
            // The cached page lists are refilled in place rather than replaced, so anything
            // holding these list objects sees the new pages.
            Replace(cache.AcAppTableCadLayoutPageInfos, AcAppTableCadLayout.CreatePage(project.BuildingInfo.PaperSizeType, cache.AcLayoutPageRoot));
            Replace(cache.VAppTableCadLayoutPageInfos, VAppTableCadLayout.CreatePage(project.BuildingInfo.PaperSizeType, cache.AcLayoutPageRoot));
            cache.AcAppTableCadLayoutPageActiveIndex = 0;
            cache.VAppTableCadLayoutPageActiveIndex = 0;

            // Each tab's content is cast to UserControl and its DataContext to ViewModelBase. This
            // holds because AddTab is only given such views carrying such view models.
            foreach (var view in tabs.Items.Cast<TabItem>().Select(tab => (UserControl)tab.Content))
            {
                var vm = (ViewModelBase)view.DataContext;
                vm.Update();
                vm.OnBindReset();
            }
        }

        private static void Replace(System.Collections.Generic.IList<DrawingPageInfo> pages, System.Collections.Generic.IEnumerable<DrawingPageInfo> newPages)
        {
            // Old pages are disposed before the list is cleared, so no page is dropped without
            // being disposed.
            foreach (var page in pages)
            {
                page.Dispose();
            }
            pages.Clear();
            foreach (var page in newPages)
            {
                pages.Add(page);
            }
        }

        public void ClearView()
        {
        }
    }
}
