/*
 * Holds one work view shown in the main window, together with its key and the element that last
 * had focus in it. ClearView forgets that focus element and, when the view implements IWorkView,
 * clears its content and refreshes its view model. Dispose drops the view and focus references; it
 * sets them to null and does not dispose the view itself.
 */
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.ModelConstants;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// MainWindow内の作業表示に用いるキャッシュ
    /// InitialMode
    /// ScheduleList
    /// RetailStoreSpaceList
    /// IndustralStoreSPaceList
    /// HallSpaceList
    /// FloorList
    /// ResultView
    /// ScaleFactor
    /// AcDiagramOutput
    /// AcDiagramInput
    /// を格納する
    /// </summary>
    public class WorkViewCache : IDisposable
    {
        /// <summary>
        /// 解放処理が実施されているかどうか
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// 作業表示を格納するキーを指定して
        /// 関数のインスタンスを初期化します。
        /// </summary>
        public WorkViewCache(WorkViewKeys key, UserControl view)
        {
            this.Key = key;
            this.View = view;
        }

        /// <summary>
        /// リソースの後処理
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // isDisposed turns repeated calls into no-ops, and references are dropped only when
            // disposing is true, which is what Dispose() passes.
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    if (this.View != null)
                    {
                        this.View = null;
                    }
                    this.LastFocusElement = null;
                }
                this.isDisposed = true;
            }
        }

        /// <summary>
        /// リソースの解放を行います。
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// 作業表示を格納するキーを取得・設定
        /// </summary>
        public WorkViewKeys Key { get; set; }

        /// <summary>
        /// 作業表示を取得・設定
        /// </summary>
        public UserControl View { get; set; }

        /// <summary>
        /// 作業表示の最後フォーカスを
        /// 持っていたコントロールを取得・設定
        /// </summary>
        public IInputElement LastFocusElement { get; set; }

        /// <summary>
        /// 表示しているビューの情報をクリアする。
        /// </summary>
        public void ClearView()
        {
            // 作業表示の最後フォーカスが
            // 持っていたコントロールを初期化
            this.LastFocusElement = null;

            // A view that does not implement IWorkView, or a View already nulled by Dispose, skips
            // the clearing, leaving only the focus reset.
            var workView = this.View as IWorkView;
            if (workView != null)
            {
                // ビューに表示している情報をクリア
                workView.ClearView();
                // ビューの表示を更新
                workView.RefreshViewModel();
            }

            return;
        }
    }

}
