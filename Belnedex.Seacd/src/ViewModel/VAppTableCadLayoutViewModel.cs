/*
 * Drives the VRF equipment table CAD layout screen. It exposes the shared report output command
 * and pages through the layout page list kept in Project.Current.ViewCache. The active index lives
 * in the view cache. Each read of ActivePageInfo looks up the page for that index and stores it in
 * a field before returning it. The navigation commands check their CanExecute, change the index,
 * then call OnBindReset so that the page and its page number text are read again.
 */
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// VRF機器表Cadレイアウト画面ViewModelクラス
    /// </summary>
    internal class VAppTableCadLayoutViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the page that ActivePageInfo returned last. The getter refreshes it on every read.
        /// </summary>
        private DrawingPageInfo activePageInfo;

        /// <summary>
        /// VRF機器表CADレイアウト画面のViewModelを初期化します。
        /// </summary>
        public VAppTableCadLayoutViewModel()
        {
        }

        /// <summary>
        /// VRF機器表CADレイアウトの出力コマンド
        /// </summary>
        public ICommand OutputCommand
        {
            get
            {
                // Returns the static ReportCommands.VAppTableCad instance.
                return ReportCommands.VAppTableCad;
            }
        }

        /// <summary>
        /// 表示しているシートのインデックス
        /// </summary>
        public int ActivePageIndex
        {
            get
            {
                // The index lives in the project's view cache, not in this object.
                return Project.Current.ViewCache.VAppTableCadLayoutPageActiveIndex;
            }

            set
            {
                Project.Current.ViewCache.VAppTableCadLayoutPageActiveIndex = value;
            }
        }

        /// <summary>
        /// 表示しているシート情報
        /// </summary>
        public DrawingPageInfo ActivePageInfo
        {
            get
            {
                DrawingPageInfo pageInfo = null;
                // Only the upper bound is checked. An index at or beyond Count, for example any
                // index with an empty list, gives null.
                if (this.ActivePageIndex < Project.Current.ViewCache.VAppTableCadLayoutPageInfos.Count)
                {
                    pageInfo = Project.Current.ViewCache.VAppTableCadLayoutPageInfos[this.ActivePageIndex];
                }

                // The field is replaced whenever the page just looked up differs from it, so the
                // getter always returns the current lookup, null included.
                if (this.activePageInfo != pageInfo)
                {
                    this.activePageInfo = pageInfo;
                }

                return this.activePageInfo;
            }
        }

        /// <summary>
        /// 全体表示コマンドのCanExecute
        /// </summary>
        public bool ZoomAllCanExecute()
        {
            bool canExecute = false;
            // ZoomAllExecuted dereferences ActivePageInfo without its own check and relies on this
            // guard.
            if (Project.IsCurrent && this.ActivePageInfo != null)
            {
                canExecute = true;
            }

            return canExecute;
        }

        /// <summary>
        /// 全体表示コマンドのImplementation
        /// </summary>
        public void ZoomAllExecuted()
        {
            this.ActivePageInfo.Page.ZoomAll();
            this.OnBindReset();
        }

        /// <summary>
        /// 前のページへコマンドのCanExecute
        /// </summary>
        public bool PrevPageCanExecute()
        {
            bool canExecute = false;
            if (Project.IsCurrent)
            {
                // Index 0 is the first page, so Prev is disabled there.
                canExecute = this.ActivePageIndex > 0;
            }

            return canExecute;
        }

        /// <summary>
        /// 前のページへコマンドのImplementation
        /// </summary>
        public void PrevPageExecute()
        {
            // Re-checking keeps a direct call from moving the index below zero.
            if (this.PrevPageCanExecute())
            {
                this.ActivePageIndex--;
                OnBindReset();
            }
        }

        /// <summary>
        /// 次のページへコマンドのCanExecute
        /// </summary>
        public bool NextPageCanExecute()
        {
            bool canExecute = false;
            if (Project.IsCurrent)
            {
                // Example: with 2 pages, Next is enabled only at index 0, since 0 < 2 - 1.
                canExecute = this.ActivePageIndex < Project.Current.ViewCache.VAppTableCadLayoutPageInfos.Count - 1;
            }

            return canExecute;
        }

        /// <summary>
        /// 次のページへコマンドのImplementation
        /// </summary>
        public void NextPageExecute()
        {
            if (this.NextPageCanExecute())
            {
                this.ActivePageIndex++;
                this.OnBindReset();
            }
        }

        /// <summary>
        /// ページ番号テキスト
        /// </summary>
        public string PageNumber
        {
            get
            {
                var pageInfoCount = Project.Current.ViewCache.VAppTableCadLayoutPageInfos.Count;
                var pageNumber = 0;
                // An empty page list shows "Page: 0 / 0". Otherwise the number is one-based, so
                // index 0 of 2 pages shows "Page: 1 / 2".
                if (pageInfoCount > 0)
                {
                    pageNumber = this.ActivePageIndex + 1;
                }

                return string.Format("Page: {0} / {1}", pageNumber, pageInfoCount);
            }
        }
    }
}
