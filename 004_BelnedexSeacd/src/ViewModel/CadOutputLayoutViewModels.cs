using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// CAD出力プレビューの図面（ページ送り・全体表示）の ViewModel の共通部分。ページは案件のビューキャッシュに作る。
    /// </summary>
    public abstract class CadOutputLayoutViewModelBase : ViewModelBase
    {
        private int activePageIndex;

        /// <summary>表示する図面のページ（案件のビューキャッシュの一覧）</summary>
        protected abstract IList<DrawingPageInfo> PageInfos { get; }

        /// <summary>ページを作り直します。</summary>
        protected abstract IEnumerable<DrawingPageInfo> CreatePages(Project project);

        /// <summary>図面を出力するコマンド（出力のない図面は null）</summary>
        public abstract ICommand OutputCommand { get; }

        /// <summary>ページ番号（「Page: 表示中 / 全ページ」、ページが無ければ 0 / 0）</summary>
        public string PageNumber =>
            string.Format("Page: {0} / {1}", Project.IsCurrent && PageInfos.Count > 0 ? activePageIndex + 1 : 0, Project.IsCurrent ? PageInfos.Count : 0);

        /// <summary>表示しているページ（ページが無ければ null）</summary>
        public DrawingPageInfo ActivePageInfo =>
            Project.IsCurrent && activePageIndex < PageInfos.Count ? PageInfos[activePageIndex] : null;

        /// <summary>
        /// 案件からページを作り直し、先頭のページを表示します。
        /// </summary>
        public override void Update()
        {
            if (!Project.IsCurrent)
            {
                return;
            }
            var pages = CreatePages(Project.Current).ToList();
            foreach (var page in PageInfos)
            {
                page.Dispose();
            }
            PageInfos.Clear();
            foreach (var page in pages)
            {
                PageInfos.Add(page);
            }
            activePageIndex = 0;
        }

        public bool ZoomAllCanExecute() => ActivePageInfo != null;

        public void ZoomAllExecute()
        {
            ActivePageInfo.Page.ZoomAll();
            OnBindReset();
        }

        public bool PrevPageCanExecute() => Project.IsCurrent && activePageIndex > 0;

        public void PrevPageExecute()
        {
            if (PrevPageCanExecute())
            {
                activePageIndex--;
                OnBindReset();
            }
        }

        public bool NextPageCanExecute() => Project.IsCurrent && activePageIndex < PageInfos.Count - 1;

        public void NextPageExecute()
        {
            if (NextPageCanExecute())
            {
                activePageIndex++;
                OnBindReset();
            }
        }
    }

    /// <summary>
    /// 空調系統図のCAD出力プレビュー
    /// </summary>
    public class AcDiagramOutputLayoutViewModel : CadOutputLayoutViewModelBase
    {
        /// <summary>移動する系統（図面で選んだ系統、選んでいなければ null）</summary>
        private System.Guid? selectedSystemUid;

        protected override IList<DrawingPageInfo> PageInfos => Project.Current.ViewCache.AcLayoutPageInfos;

        public override ICommand OutputCommand => ReportCommands.AcDiagramCad;

        protected override IEnumerable<DrawingPageInfo> CreatePages(Project project)
        {
            return AcDiagramLayoutDrawing.DrawDiagram(project);
        }

        /// <summary>全体表示（ZoomAllExecute と同じ）</summary>
        public void ZoomAllExecuted()
        {
            ZoomAllExecute();
        }

        /// <summary>系統の選択をやめます。</summary>
        public void ClearSelectedSystemArea()
        {
            selectedSystemUid = null;
        }

        /// <summary>選んだ系統の位置を動かせるか（系統を選んでいるとき）</summary>
        public bool MoveAcSystemLocationCanExecute() => selectedSystemUid != null && ActivePageInfo != null;

        /// <summary>
        /// いまの配置を利用者の配置として残し、選んだ系統を動かせるようにします。
        /// </summary>
        public void MoveAcSystemLocationExecute()
        {
            if (!MoveAcSystemLocationCanExecute())
            {
                return;
            }
            var server = Project.Current.DoRecordServer;
            var recorder = server.BeginRecord("空調系統図: 系統の位置を移動");
            AcDiagramLayoutDrawing.SetAllUserLayoutBlockInfos(Project.Current);
            server.EndRecord(recorder);
            Update();
            OnBindReset();
        }

        /// <summary>系統の位置を戻せるか（利用者が配置を変えているとき）</summary>
        public bool ResetAcSystemLocationCanExecute() => Project.IsCurrent && Project.Current.AcContainer.UserLayoutBlockInfos.Count > 0;

        /// <summary>利用者の配置を消して、既定の配置で作り直します。</summary>
        public void ResetAcSystemLocationExecute()
        {
            if (!ResetAcSystemLocationCanExecute())
            {
                return;
            }
            var server = Project.Current.DoRecordServer;
            var recorder = server.BeginRecord("空調系統図: 系統の位置をリセット");
            Project.Current.AcContainer.UserLayoutBlockInfos.Clear();
            server.EndRecord(recorder);
            ClearSelectedSystemArea();
            Update();
            OnBindReset();
        }
    }

    /// <summary>
    /// 換気系統図のCAD出力プレビュー（換気系統図を用紙の高さで分けたページ）
    /// </summary>
    public class VDiagramOutputLayoutViewModel : CadOutputLayoutViewModelBase
    {
        protected override IList<DrawingPageInfo> PageInfos => Project.Current.ViewCache.VLayoutPageInfos;

        /// <summary>換気系統図には出力のコマンドがない。</summary>
        public override ICommand OutputCommand => null;

        protected override IEnumerable<DrawingPageInfo> CreatePages(Project project)
        {
            var root = project.ViewCache.AcLayoutPageRoot;
            var diagramPage = new SdoPage(root);
            VDiagramDrawing.DrawDiagram(diagramPage, project);
            var pages = VDiagramLayoutDrawing.CreateDraiwngPageInfoList(diagramPage, root);
            diagramPage.Dispose();
            return pages;
        }

        /// <summary>ダクト名を書き直せるか（図面があるとき）</summary>
        public bool ResetDuctNameCanExecute() => ActivePageInfo != null;

        /// <summary>ダクト名の位置を既定に戻して図面を作り直します。</summary>
        public void ResetDuctNameExecute()
        {
            Update();
            OnBindReset();
        }
    }

    /// <summary>
    /// 換気エアフロー図のCAD出力プレビュー（シートごとに1ページ）
    /// </summary>
    public class VAirflowOutputLayoutViewModel : CadOutputLayoutViewModelBase
    {
        protected override IList<DrawingPageInfo> PageInfos => Project.Current.ViewCache.VAirflowLayoutPageInfos;

        public override ICommand OutputCommand => ReportCommands.VAirflowCad;

        protected override IEnumerable<DrawingPageInfo> CreatePages(Project project)
        {
            var root = project.ViewCache.AcLayoutPageRoot;
            var pages = new List<DrawingPageInfo>();
            foreach (var sheet in project.VAirflowContainer.Sheets)
            {
                var sheetPage = new SdoPage(root);
                VAirflowDrawing.DrawPrintingDiagram(sheetPage, project, sheet);
                pages.AddRange(VAirflowLayoutDrawing.CreateDraiwngPageInfoList(sheetPage, root));
                sheetPage.Dispose();
            }
            return pages;
        }
    }
}
