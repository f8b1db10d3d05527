/*
 * Keeps a project's working state for screens and drawings that is never written to the project
 * file. This state covers the active work view, open dialogs, the last import and export folders,
 * the master-update flags, and the drawing page lists and roots for air-conditioning and
 * ventilation diagrams. ClearCache brings everything to an empty state: it first disposes the
 * existing pages and roots through DisposePages, then puts new empty collections and roots in
 * place and resets the indexes and flags. Dispose does the same disposal and empties the dialog
 * list, but puts nothing new in place.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 案件のビューのキャッシュ（ファイルには保存しない、画面・図面の作業用の状態）
    /// </summary>
    public class ProjectViewCache : IDisposable
    {
        /// <summary>表示中の作業画面</summary>
        public ModelConstants.WorkViewKeys ActiveWorkViewKey { get; set; }

        /// <summary>開いているダイアログ</summary>
        /// <remarks>Made on first use, and kept in an object field, so that the cache (and the project that
        /// holds it) can be made where the WPF assemblies are missing, as under Mono.</remarks>
        public List<Window> DialogCaches => (List<Window>)(dialogCaches ?? (dialogCaches = new List<Window>()));
        /// <summary>
        /// Typed as object so that List&lt;Window&gt; is only named inside the DialogCaches getter.
        /// It stays null until that getter runs, which is why ClearCache and Dispose clear it only
        /// when it is a list.
        /// </summary>
        private object dialogCaches;

        /// <summary>直前に取り込んだファイルのフォルダ</summary>
        public string ImportDirectory { get; set; }

        /// <summary>直前に出力したファイルのフォルダ</summary>
        public string ExportDirectory { get; set; }

        /// <summary>空調のユーザー機器マスタが更新されたか</summary>
        public bool UserAcUpdated { get; set; }

        /// <summary>換気のユーザー機器マスタが更新されたか</summary>
        public bool UserVUpdated { get; set; }

        /// <summary>空調選定図面のページの親</summary>
        public SdoRoot AcSelectionPageRoot { get; private set; }

        /// <summary>空調選定図面のページ（空調系統Uid別）</summary>
        public UidCollection<DrawingPageInfo> AcSelectionPageInfos { get; private set; }

        /// <summary>空調系統図レイアウトのページの親</summary>
        public SdoRoot AcLayoutPageRoot { get; private set; }

        /// <summary>空調系統図レイアウトのページ</summary>
        public IList<DrawingPageInfo> AcLayoutPageInfos { get; private set; }

        /// <summary>空調系統図（作図）のページ</summary>
        public List<DrawingPageInfo> AcDrawLayoutPageInfos { get; set; }

        /// <summary>空調機器表CADのページ</summary>
        public IList<DrawingPageInfo> AcAppTableCadLayoutPageInfos { get; private set; }

        /// <summary>空調機器表CADの表示ページ番号</summary>
        public int AcAppTableCadLayoutPageActiveIndex { get; set; }

        /// <summary>空調系統図の面ごとの機器配置</summary>
        public List<AcLayoutZoneAppInfoContainer> AcLayoutZoneAppInfosList { get; set; }

        /// <summary>空調ゾーンのない面のまとまり</summary>
        public List<List<Floor>> AcNonZoneFloorLists { get; set; }

        /// <summary>空調ゾーン別の面</summary>
        public Dictionary<Guid, List<Floor>> AcZoneFloorList { get; set; }

        /// <summary>空調系統図の室外機画像</summary>
        public SdoImageShape AcOutdoorUnitImage { get; set; }

        /// <summary>空調系統図の室外機配管の縦線のY座標</summary>
        public List<double> AcPipeLineOutdoorHStartEndYList { get; set; }

        /// <summary>換気エアフロー図のページの親</summary>
        public SdoRoot VAirflowPageRoot { get; private set; }

        /// <summary>換気エアフロー図のページ（シートUid別）</summary>
        public UidCollection<DrawingPageInfo> VAirflowPageInfos { get; private set; }

        /// <summary>換気エアフロー図レイアウトのページ</summary>
        public IList<DrawingPageInfo> VAirflowLayoutPageInfos { get; private set; }

        /// <summary>換気系統図レイアウトのページ</summary>
        public IList<DrawingPageInfo> VLayoutPageInfos { get; private set; }

        /// <summary>換気機器表CADのページ</summary>
        public IList<DrawingPageInfo> VAppTableCadLayoutPageInfos { get; private set; }

        /// <summary>換気機器表CADの表示ページ番号</summary>
        public int VAppTableCadLayoutPageActiveIndex { get; set; }

        /// <summary>換気選定図面のページの親</summary>
        public SdoRoot VSelectionPageRoot { get; private set; }

        /// <summary>換気選定図面のページ</summary>
        public DrawingPageInfo VSelectionPageInfo { get; set; }

        /// <summary>
        /// キャッシュを破棄して空の状態にします。
        /// </summary>
        /// <param name="project">対象の案件</param>
        public void ClearCache(Project project)
        {
            // Pages must be disposed while the properties still point at them. Once the
            // assignments below run, the old pages and roots can no longer be reached from here.
            DisposePages();

            // Resetting to None means no work view counts as active until a screen sets one.
            ActiveWorkViewKey = ModelConstants.WorkViewKeys.None;
            (dialogCaches as System.Collections.IList)?.Clear();
            // Both update flags start again as false, so only master changes made after this call
            // are reported.
            UserAcUpdated = false;
            UserVUpdated = false;

            // Each root and page collection gets a new empty object rather than being cleared.
            // Code reading these after this call never sees null, and anyone still holding an old
            // object holds a disposed one.
            AcSelectionPageRoot = new SdoRoot();
            AcSelectionPageInfos = new UidCollection<DrawingPageInfo>();
            AcLayoutPageRoot = new SdoRoot();
            AcLayoutPageInfos = new List<DrawingPageInfo>();
            AcDrawLayoutPageInfos = new List<DrawingPageInfo>();
            AcAppTableCadLayoutPageInfos = new List<DrawingPageInfo>();
            // The CAD table index goes back to the first page to match the now empty page list.
            // The ventilation index below is reset the same way.
            AcAppTableCadLayoutPageActiveIndex = 0;
            AcLayoutZoneAppInfosList = new List<AcLayoutZoneAppInfoContainer>();
            AcNonZoneFloorLists = new List<List<Floor>>();
            AcZoneFloorList = new Dictionary<Guid, List<Floor>>();
            // The outdoor unit image and VSelectionPageInfo are set to null rather than to new
            // objects, so code reading them must allow for null.
            AcOutdoorUnitImage = null;
            AcPipeLineOutdoorHStartEndYList = new List<double>();

            VAirflowPageRoot = new SdoRoot();
            VAirflowPageInfos = new UidCollection<DrawingPageInfo>();
            VAirflowLayoutPageInfos = new List<DrawingPageInfo>();
            VLayoutPageInfos = new List<DrawingPageInfo>();
            VAppTableCadLayoutPageInfos = new List<DrawingPageInfo>();
            VAppTableCadLayoutPageActiveIndex = 0;
            VSelectionPageRoot = new SdoRoot();
            VSelectionPageInfo = null;
        }

        /// <summary>
        /// ページとその親を破棄します。
        /// </summary>
        private void DisposePages()
        {
            // The page collections are gathered in one array so each can be walked the same way.
            // The array type requires every entry to be usable as IEnumerable<DrawingPageInfo>.
            var pageLists = new IEnumerable<DrawingPageInfo>[]
            {
                AcSelectionPageInfos, AcLayoutPageInfos, AcDrawLayoutPageInfos, AcAppTableCadLayoutPageInfos,
                VAirflowPageInfos, VAirflowLayoutPageInfos, VLayoutPageInfos, VAppTableCadLayoutPageInfos,
            };
            foreach (var pages in pageLists)
            {
                // A collection can be null before the first ClearCache, or when a caller has set
                // AcDrawLayoutPageInfos to null. Such a collection is skipped.
                if (pages == null)
                {
                    continue;
                }
                foreach (var page in pages)
                {
                    page.Dispose();
                }
            }
            // The single ventilation selection page is not in any list, so it is disposed on its
            // own.
            VSelectionPageInfo?.Dispose();

            // Roots are disposed after their pages. Each root may be null if ClearCache has never
            // run.
            foreach (var root in new[] { AcSelectionPageRoot, AcLayoutPageRoot, VAirflowPageRoot, VSelectionPageRoot })
            {
                root?.Dispose();
            }
        }

        public void Dispose()
        {
            // Unlike ClearCache, this creates no new collections, so the properties keep referring
            // to the disposed pages and roots.
            DisposePages();
            (dialogCaches as System.Collections.IList)?.Clear();
        }
    }
}
