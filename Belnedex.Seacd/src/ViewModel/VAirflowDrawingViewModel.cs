/*
 * Backs the airflow drawing screen: it exposes the project's airflow sheets, tracks which sheet is
 * active, and turns sheet, page and shape commands into edits of the project's VAirflowContainer.
 * Edits open an undo record on the project's DoRecordServer, change the model, call
 * Project.Current.Update and then close the record, or cancel it when nothing was created. Most of
 * them then call Update to resync the view-side caches and OnBindReset to refresh bindings.
 * Selections and junction locations are held per sheet in dictionaries keyed by the active sheet's
 * Uid, so the same properties return different data once another sheet becomes active. Drawing is
 * lazy: DrawingView rebuilds the page only while its page info is not marked updated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Logic.VAirflowDrawing;
using Size = System.Drawing.Size;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// Model data stays in Project.Current; this class holds only view-side caches (the wrapped
    /// sheet list, per-sheet selections and per-sheet junction locations), and Update prunes those
    /// caches after the project changes.
    /// </summary>
    public class VAirflowDrawingViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised through OnObjectSelected by BringIntoCenterView and ExecuteOnObjectSelected,
        /// carrying the model object the view has just focused on or picked.
        /// </summary>
        public event DrawingObjectSelectedEventHandler ObjectSelected;

        // シート情報
        private System.Collections.Generic.IList<ViewSheet> viewSheets;

        // 選択されたシェイプのキー
        private System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.HashSet<int>> selectedSdoShapeKeysDic;

        // 結合部位置情報
        private System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.List<JunctionLocation>> junctionLocationsDic;

        /// <summary>
        /// Nothing is set up here; each cache is created on first use by the properties below.
        /// </summary>
        public VAirflowDrawingViewModel()
        {
            return;
        }

        /// <summary>
        /// 必要な通風シートを得る。
        /// </summary>
        public System.Collections.Generic.IList<ViewSheet> ViewSheets
        {
            get
            {
                // The wrapped list is built once and reused until Update clears the field. Without
                // a current project the expression yields null, which is not cached, so the next
                // read tries again.
                return this.viewSheets ?? (this.viewSheets = Project.Current?.VAirflowContainer.Sheets.Select(item => new ViewSheet(item)).ToList());
            }
        }

        /// <summary>
        /// 現在アクティブな通風シートを得る。
        /// </summary>
        public ViewSheet ActiveViewSheet
        {
            get
            {
                // When no sheet is active yet, the getter picks the first sheet and writes it back
                // through ActiveSheetUid, so merely reading this property can change the project's
                // active sheet and trigger OnBindReset.
                if (this.ActiveSheetUid == Guid.Empty)
                {
                    if (ViewSheets != null && ViewSheets.Any())
                    {
                        ActiveSheetUid = ViewSheets.First().Sheet.Uid;
                    }
                }
                IList<ViewSheet> viewSheets = ViewSheets;
                // Finds the active sheet by Uid among the wrapped sheets; returns null when there
                // are no sheets or when the stored Uid matches none of them.
                return viewSheets == null ? (ViewSheet)null : viewSheets.FirstOrDefault(x => x.Sheet.Uid == ActiveSheetUid);
            }
            set
            {
                // Assigning null clears the active sheet by storing Guid.Empty.
                this.ActiveSheetUid = value == null ? Guid.Empty : value.Sheet.Uid;
            }
        }

        /// <summary>
        /// 現在アクティブなシートのUIDを得る。
        /// </summary>
        /// <value>現在アクティブなシートのUID。 アクティブなシートがない場合はGuid.Empty。</value>
        public Guid ActiveSheetUid
        {
            get
            {
                // Without a current project there is no container to read, so Guid.Empty stands
                // for no active sheet.
                if (!Project.IsCurrent)
                {
                    return Guid.Empty;
                }
                // A null Uid stored in the container reads back as Guid.Empty, which is why the
                // other members test against Guid.Empty rather than null.
                return Seacd.Model.Project.Current.VAirflowContainer.ActiveSheetUid ?? Guid.Empty;
            }
            set
            {
                // 値を比較
                if (value != Seacd.Model.Project.Current.VAirflowContainer.ActiveSheetUid)
                {
                    Seacd.Model.Project.Current.VAirflowContainer.ActiveSheetUid = value;
                    OnBindReset();
                }
            }
        }

        /// <summary>
        /// Read straight from the container, unlike ActiveViewSheet, so it needs no wrapped sheet
        /// list and yields null when no project is open.
        /// </summary>
        public VAirflowSheet ActiveSheet => Project.Current?.VAirflowContainer.ActiveSheet;

        /// <summary>
        /// 選択されたシェイプのキー
        /// </summary>
        public System.Collections.Generic.HashSet<int> SelectedSdoShapeKeys
        {
            get
            {
                // The getter returns the set stored for the active sheet, or null when that sheet
                // has none yet. Callers that add to or clear the returned set change the stored
                // selection directly, with no setter call.
                var sheetUid = this.ActiveSheetUid;
                System.Collections.Generic.HashSet<int> selecedShapeKeys = null;
                if (this.selectedSdoShapeKeysDic != null && this.selectedSdoShapeKeysDic.ContainsKey(sheetUid))
                {
                    selecedShapeKeys = this.selectedSdoShapeKeysDic[sheetUid];
                }
                return selecedShapeKeys;
            }
            set
            {
                var sheetUid = this.ActiveSheetUid;
                // Setting null removes the active sheet's entry, so a later read returns null
                // rather than an empty set; a non-null value replaces or adds the entry for the
                // active sheet only.
                if (this.selectedSdoShapeKeysDic == null)
                {
                    this.selectedSdoShapeKeysDic = new System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.HashSet<int>>();
                }
                if (this.selectedSdoShapeKeysDic.ContainsKey(sheetUid))
                {
                    if (value == null)
                    {
                        this.selectedSdoShapeKeysDic.Remove(sheetUid);
                    }
                    else
                    {
                        this.selectedSdoShapeKeysDic[sheetUid] = value;
                    }
                }
                else
                {
                    if (value != null)
                    {
                        this.selectedSdoShapeKeysDic.Add(sheetUid, value);
                    }
                }
            }
        }

        /// <summary>
        /// 結合部位置情報
        /// </summary>
        public System.Collections.Generic.List<JunctionLocation> JunctionLocations
        {
            get
            {
                var sheetUid = this.ActiveSheetUid;
                // Unlike SelectedSdoShapeKeys this getter never returns null: it creates and
                // stores an empty list for a sheet the first time it is read, so callers can fill
                // the list in place.
                if (this.junctionLocationsDic == null)
                {
                    this.junctionLocationsDic = new System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.List<JunctionLocation>>();
                }
                System.Collections.Generic.List<JunctionLocation> junctionLocations;
                if (this.junctionLocationsDic.ContainsKey(sheetUid))
                {
                    junctionLocations = this.junctionLocationsDic[sheetUid];
                }
                else
                {
                    junctionLocations = new System.Collections.Generic.List<JunctionLocation>();
                    this.junctionLocationsDic.Add(sheetUid, junctionLocations);
                }
                return junctionLocations;
            }
        }

        /// <summary>
        /// 現在アクティブなページ情報を得る。
        /// </summary>
        public DrawingPageInfo ActivePageInfo
        {
            get
            {
                DrawingPageInfo pageInfo = null;
                // Page infos live in the project's ViewCache keyed by sheet Uid, so zoom and page
                // state are kept while switching sheets. The result is null without a project or
                // without an active sheet.
                if (Project.IsCurrent && this.ActiveSheetUid != Guid.Empty)
                {
                    var projectViewCache = Project.Current.ViewCache;
                    if (projectViewCache.VAirflowPageInfos.Contains(this.ActiveSheetUid))
                    {
                        pageInfo = projectViewCache.VAirflowPageInfos[this.ActiveSheetUid];
                    }
                    else
                    {
                        // First access for a sheet creates its page under the shared
                        // VAirflowPageRoot, registers it in the cache under the sheet Uid, then
                        // hides the window scrollbars and shows the paper.
                        pageInfo = new DrawingPageInfo(projectViewCache.VAirflowPageRoot);
                        pageInfo.Uid = this.ActiveSheetUid;
                        projectViewCache.VAirflowPageInfos.Add(pageInfo);
                        pageInfo.Page.WindowScrollbarVisible = false;
                        pageInfo.Page.PaperVisible = true;
                    }
                }
                return pageInfo;
            }
        }

        /// <summary>
        /// 送風量合計
        /// </summary>
        public decimal TotalAirSupply
        {
            get
            {
                // Sums across the whole project, since no sheet Uid is passed, counting junctions
                // whose gate type is 出口; TotalExhaust below does the same for 入口.
                return GetTotalVentilationAirVolume(Project.Current, VAirflowJunction.GateTypes.出口);
            }
        }

        /// <summary>
        /// 個SWほか合計
        /// </summary>
        public decimal TotalExhaust
        {
            get
            {
                return GetTotalVentilationAirVolume(Project.Current, VAirflowJunction.GateTypes.入口);
            }
        }

        /// <summary>
        /// 送風量合計 -　(個SWほか合計)
        /// </summary>
        public decimal TotalDelta
        {
            get
            {
                // Both totals are recomputed on every read, and each walks every node in the
                // container.
                return this.TotalAirSupply - this.TotalExhaust;
            }
        }

        /// <summary>
        /// 送風量合計 -　(個SWほか合計)の符号。正なら1、ゼロなら0、負なら-1
        /// </summary>
        public int TotalDeltaSign
        {
            get
            {
                // For example a supply total of 300 and an exhaust total of 450 give
                // Math.Sign(-150), which is -1.
                return Math.Sign(this.TotalAirSupply - this.TotalExhaust);
            }
        }

        /// <summary>
        /// 全体表示をした時、用紙イメージの外枠を最大にフィットさせるズーム
        /// </summary>
        public void ZoomFirstTime(VAirflowContainer container)
        {
            // Does nothing when there is no active page. The zoom region spans the paper width
            // plus a margin of 10 on each side and one page height ending 10 past the paper's
            // world height; for a world size of 800 by 3000 and a page height of 1000 the region
            // is built from -10, 2000, 810 and 3010.
            var page = this.ActivePageInfo?.Page;
            if (page != null)
            {
                var worldSize = page.PaperWorldSize;
                var onePageHeight = VAirflowDrawing.GetPageSize(container.PaperSizeType).Height;
                var maxOffset = 10;
                var viewRegion = new SdoRectRegion(-maxOffset, worldSize.Height - onePageHeight, worldSize.Width + maxOffset, worldSize.Height + maxOffset);
                page.ZoomArea(viewRegion);
            }
        }

        /// <summary>
        /// 現在アクティブな用紙イメージを再描画する。
        /// </summary>
        public bool DrawingView()
        {
            // The return value reports whether the paper settings were reset, so a caller can tell
            // when the paper size changed.
            var updatePaperSize = false;
            var project = Project.Current;
            if (this.ActivePageInfo == null)
            {
                return updatePaperSize;
            }
            // A page is rebuilt only while IsPageUpdated is false; AddLine and AddNode clear the
            // flag after their edits and this method sets it again after drawing, so repeated
            // calls without edits do no work.
            if (!this.ActivePageInfo.IsPageUpdated)
            {
                var page = this.ActivePageInfo.Page;
                var paperSize = project.VAirflowContainer.GetActiveAllPageSize();
                // The paper must stay at scale 1, with no predefined paper key and the size of all
                // pages of the active sheet. Any difference sets the flag; for example a sheet
                // growing from two to three pages changes the height and forces the reset.
                updatePaperSize |= page.PaperScale != 1.0 || page.PaperKey != SdoPaperKeys.None;
                updatePaperSize |= page.PaperOriginalSize.Width != paperSize.Width;
                updatePaperSize |= page.PaperOriginalSize.Height != paperSize.Height;
                if (updatePaperSize)
                {
                    page.PaperScale = 1;
                    page.PaperKey = SdoPaperKeys.None;
                    page.PaperOriginalSize = paperSize;
                    page.PaperVisible = true;
                    page.LineWidthDraw = true;
                    // A fully transparent colour makes the paper border invisible while the paper
                    // itself stays visible.
                    page.EnvironmentColors.PaperBorder = Color.FromArgb(0, 0, 0, 0);
                }
                // Shapes are regenerated from the model with the active sheet's selection and
                // junction locations before the flag is set and the page drawn.
                VAirflowDrawing.UpdatePage(page, project, this.ActiveSheet, this.SelectedSdoShapeKeys, this.JunctionLocations);
                this.ActivePageInfo.IsPageUpdated = true;
                page.Draw();
            }
            return updatePaperSize;
        }

        // ページ数の変更
        private void ChangePageCount(bool addPage)
        {
            // Called by AddPageExecute and DeletePageExecute after their checks (fewer than 30
            // pages, or more than 1), so the active sheet and its page info are assumed to exist.
            var project = Project.Current;
            var page = ActivePageInfo.Page;
            var sheet = project.VAirflowContainer.ActiveSheet;

            // The page count change is recorded as one undo step and committed before the view is
            // adjusted.
            var doRecorder = project.DoRecordServer.BeginRecord(addPage ? "エアフロー: 全体表示ページの拡張" : "エアフロー: 全体表示ページの縮小");
            sheet.PageCount += addPage ? 1 : -1;
            project.Update();
            project.DoRecordServer.EndRecord(doRecorder);

            var onePageHeight = VAirflowDrawing.GetPageSize(project.VAirflowContainer.PaperSizeType).Height;
            // The current view rectangle is captured and shifted by one page height so the visible
            // area moves by one page along with the paper; with a page height of 1000, adding a
            // page shifts it by 1000 and removing one by -1000.
            var centerRegion = page.ScreenDevice.ViewWorldRectRegion;
            centerRegion.Offset(0, addPage ? onePageHeight : -onePageHeight);
            // The paper height is one page's height times the new page count; for example 3 pages
            // of height 1000 give 3000.
            var newPaperSize = VAirflowDrawing.GetPageSize(project.VAirflowContainer.PaperSizeType);
            newPaperSize.Height *= sheet.PageCount;
            page.PaperOriginalSize = newPaperSize;
            // Shapes are rebuilt here directly, without DrawingView's IsPageUpdated check, before
            // zooming to the shifted region.
            VAirflowDrawing.UpdatePage(page, project, this.ActiveSheet, this.SelectedSdoShapeKeys, this.JunctionLocations);
            page.ZoomArea(centerRegion);

            OnBindReset();
        }

        /// <summary>
        /// 指定オブジェクトを表示する。
        /// </summary>
        public void BringIntoCenterView(VAirflowSheet sheet, object sourceObject)
        {
            // 指定オブジェクトが存在するシートをアクティブにし、オブジェクトを選択する
            if (sheet == null)
            {
                return;
            }
            if (sourceObject == null)
            {
                return;
            }

            // Activating the sheet first makes ActivePageInfo return that sheet's page, creating
            // it on first use.
            this.ActiveSheetUid = sheet.Uid;

            var drawing = this.ActivePageInfo;
            if (drawing == null || drawing.Page == null)
            {
                return;
            }
            SdoShape dest = null;
            // Shapes are matched by reference to the model object carried in their
            // VAirflowShapeTag; the first match ends the search, and no match ends the method
            // silently.
            foreach (var src in drawing.Page.Shapes)
            {
                if (src.Tag != null)
                {
                    if (src.Tag is VAirflowShapeTag vat && vat.ModelObject == sourceObject)
                    {
                        dest = src;
                        break;
                    }
                }
            }

            if (dest == null)
            {
                return;
            }

            // A set created here is stored for the active sheet through the setter, so the Clear
            // and Add below act on the stored selection; the result is a selection holding only
            // the found shape.
            if (this.SelectedSdoShapeKeys == null)
            {
                this.SelectedSdoShapeKeys = new HashSet<int>();
            }
            this.SelectedSdoShapeKeys.Clear();
            this.SelectedSdoShapeKeys.Add(dest.Key);

            // The shape is centred and the page redrawn before bindings reset and ObjectSelected
            // is raised with the caller's model object.
            dest.CenterVisible();
            drawing.Page.Draw();

            this.OnBindReset();
            this.OnObjectSelected(new DrawingObjectSelectedEventArgs(sourceObject));
        }

        protected void OnObjectSelected(DrawingObjectSelectedEventArgs e)
        {
            // The null check skips the call when no handler is attached.
            if (this.ObjectSelected != null)
            {
                this.ObjectSelected(this, e);
            }
        }

        /// <summary>
        /// 全体表示コマンドの実行可否を判定します。
        /// </summary>
        public bool ZoomAllCanExecute()
        {
            var isValid = false;
            // The null-conditional makes the whole test false when there is no page info, so the
            // command is disabled.
            if (this.ActivePageInfo?.Page.OwnerContainer != null)
            {
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// 全体表示を実行します。
        /// </summary>
        public void ZoomAllExecuted()
        {
            // Runs after ZoomAllCanExecute has confirmed a page info with an owner container.
            this.ActivePageInfo.Page.ZoomAll();
            this.OnBindReset();
        }

        /// <summary>
        /// シート追加コマンド実行の可否を判定する
        /// </summary>
        /// <returns>実行可能ならばTrue</returns>
        public bool AddSheetCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }

            var isValid = false;
            // These commands stop adding sheets once 119 exist; InsertSheetCanExecute applies the
            // same limit.
            if (Project.Current.VAirflowContainer.Sheets.Count < 119)
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// シートを追加する
        /// </summary>
        /// <param name="lastAdd">末尾に追加する場合：True　現在のシートの次に追加する場合:False</param>
        public void AddSheetExecuted(bool lastAdd)
        {
            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: シートの追加");
            var newSheet = new VAirflowSheet();
            newSheet.Name = this.GetNewSheetName();

            // With lastAdd set or an empty sheet list the sheet is appended; otherwise it goes
            // right after the active sheet, so an active index of 2 places it at index 3.
            if (lastAdd || !Project.Current.VAirflowContainer.Sheets.Any())
            {
                Project.Current.VAirflowContainer.Sheets.Add(newSheet);
            }
            else
            {
                var activeIndex = Project.Current.VAirflowContainer.Sheets.IndexOf(this.ActiveSheet);
                Project.Current.VAirflowContainer.Sheets.Insert(activeIndex + 1, newSheet);
            }
            // The new sheet becomes active before the project is updated and the record closed,
            // then Update drops the cached sheet wrappers so the sheet list shows the new sheet.
            this.ActiveSheetUid = newSheet.Uid;
            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(doRecorder);
            this.Update();
            this.OnBindReset();
        }

        /// <summary>
        /// シート挿入コマンド実行の可否を判定する
        /// </summary>
        /// <returns>実行可能ならばTrue</returns>
        public bool InsertSheetCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            // A non-null SelectedShapes on the page info disables the command, the same guard the
            // other sheet and page checks below use.
            if (this.ActiveSheet == null || this.ActivePageInfo.SelectedShapes != null)
            {
                return false;
            }

            var isValid = false;
            if (Project.Current.VAirflowContainer.Sheets.Count < 119)
            {
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// 現在のシートの前にシートを挿入する実際の処理
        /// </summary>
        public void InsertSheetExecuted()
        {
            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: シートの挿入");
            var newSheet = new VAirflowSheet();
            newSheet.Name = this.GetNewSheetName();

            var activeIndex = Project.Current.VAirflowContainer.Sheets.IndexOf(this.ActiveSheet);
            // Inserting at the active index puts the new sheet in front of the current one, which
            // moves one place back; InsertSheetCanExecute guarantees an active sheet, so the index
            // is valid.
            Project.Current.VAirflowContainer.Sheets.Insert(activeIndex, newSheet);
            this.ActiveSheetUid = newSheet.Uid;
            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(doRecorder);
            this.Update();
            this.OnBindReset();
        }

        /// <summary>
        /// シート削除コマンド実行の可否を判定する
        /// </summary>
        /// <returns>実行可能ならばTrue</returns>
        public bool DeleteSheetCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            if (this.ActiveSheet == null || this.ActivePageInfo.SelectedShapes != null)
            {
                return false;
            }

            // Deletion is allowed for any active sheet, including the only one left.
            var isValid = true;

            return isValid;
        }

        /// <summary>
        /// 現在のシートを削除する実際の処理
        /// </summary>
        public void DeleteSheetExecuted()
        {
            var project = Project.Current;
            var vContainer = project.VAirflowContainer;
            var deleteSheet = vContainer.ActiveSheet;

            // 図形が含まれるかチェックする
            if (this.IsContainsDrawingData(deleteSheet))
            {
                // Only sheets holding nodes, junctions or lines ask for confirmation; any answer
                // other than Yes leaves the sheet untouched and opens no undo record.
                if (ShowMessage("エアフロー図が作成されていますが、シートを削除しますか?", "エアフロー", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: シートの削除");

            // The selection is emptied in place; the sheet's dictionary entry itself is dropped
            // later by Update.
            if (this.SelectedSdoShapeKeys != null)
            {
                this.SelectedSdoShapeKeys.Clear();
            }

            // シートに紐づいた図形を削除
            var lineUids = vContainer.Lines.Where(x => x.SheetUid == deleteSheet.Uid).Select(x => x.Uid).ToList();
            // Uids are copied into a list before removal so each container collection is not
            // changed while it is being enumerated; lines, junctions and nodes on the sheet are
            // removed in that order.
            foreach (var uid in lineUids)
            {
                vContainer.Lines.Remove(uid);
            }
            var junctionUids = vContainer.Junctions.Where(x => x.SheetUid == deleteSheet.Uid).Select(x => x.Uid).ToList();
            foreach (var uid in junctionUids)
            {
                vContainer.Junctions.Remove(uid);
            }
            var nodeUids = vContainer.Nodes.Where(x => x.SheetUid == deleteSheet.Uid).Select(x => x.Uid).ToList();
            foreach (var uid in nodeUids)
            {
                vContainer.Nodes.Remove(uid);
            }

            // シートを削除する際に選択するシートを算出
            var oldActiveIndex = vContainer.Sheets.IndexOf(vContainer.ActiveSheet);
            // The index is taken before removal so that the sheet moving into the same position
            // becomes the new active sheet.
            vContainer.Sheets.Remove(deleteSheet);
            // With no sheets left the active Uid is set to null, which ActiveSheetUid reads back
            // as Guid.Empty.
            if (vContainer.Sheets.Count == 0)
            {
                vContainer.ActiveSheetUid = null;
            }
            else
            {
                // Deleting the last sheet in the list clamps to the new last index; with sheets A,
                // B and C and C active at index 2, two sheets remain and B at index 1 becomes
                // active.
                if (oldActiveIndex >= vContainer.Sheets.Count)
                {
                    oldActiveIndex = vContainer.Sheets.Count - 1;
                }
                vContainer.ActiveSheetUid = vContainer.Sheets[oldActiveIndex].Uid;
            }

            project.Update();
            project.DoRecordServer.EndRecord(doRecorder);

            // Update removes the selection and junction-location entries kept for the deleted
            // sheet.
            this.Update();

            this.OnBindReset();
        }

        /// <summary>
        /// シート名変更コマンド実行の可否を判定する
        /// </summary>
        /// <returns>実行可能ならばTrue</returns>
        public bool RenameSheetCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            if (this.ActiveSheet == null || this.ActivePageInfo.SelectedShapes != null)
            {
                return false;
            }

            var isValid = true;
            return isValid;
        }

        /// <summary>
        /// シートの名前を変更する
        /// </summary>
        public void RenameSheetExecuted()
        {
            var inputSheetName = ViewCommands.ShowTextInputDialogView(@"名前の変更", this.ActiveSheet.Name, 20, true);
            // A cancelled dialog or blank input ends without an undo record, and so does entering
            // the current name unchanged.
            if (string.IsNullOrWhiteSpace(inputSheetName))
            {
                return;
            }

            var activeSheet = this.ActiveSheet;
            if (inputSheetName == activeSheet.Name)
            {
                return;
            }

            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: シートの名前変更");
            
            // Only the name changes, so Update is not called; the cached wrappers read the new
            // name through Sheet.Name.
            activeSheet.Name = inputSheetName;
            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(doRecorder);

            this.OnBindReset();
        }

        /// <summary>
        /// シートを前へ移動 コマンド実行の可否を判定する
        /// </summary>
        /// <returns>実行可能ならばTrue</returns>
        public bool MoveFrontSheetCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            if (this.ActiveSheet == null || this.ActivePageInfo.SelectedShapes != null)
            {
                return false;
            }

            var isValid = false;
            // The first wrapped sheet is compared by reference with the active sheet; moving
            // forward is disabled for the sheet at the front.
            if (this.ViewSheets.First().Sheet != this.ActiveSheet)
            {
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// シートを前へ移動
        /// </summary>
        public void MoveFrontSheetExecuted()
        {
            var activeSheet = this.ActiveSheet;
            var activeIndex = Project.Current.VAirflowContainer.Sheets.IndexOf(activeSheet);
            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: シートを上へ移動");
            // The sheet is removed and reinserted one index earlier; with A, B and C and C active
            // at index 2, C is removed and inserted at 1, giving A, C, B.
            Project.Current.VAirflowContainer.Sheets.Remove(activeSheet);
            Project.Current.VAirflowContainer.Sheets.Insert(activeIndex - 1, activeSheet);
            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(doRecorder);
            this.Update();
            this.OnBindReset();
        }

        /// <summary>
        /// シートを後へ移動 コマンド実行の可否を判定する
        /// </summary>
        /// <returns>実行可能ならばTrue</returns>
        public bool MoveBackSheetCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            if (this.ActiveSheet == null || this.ActivePageInfo.SelectedShapes != null)
            {
                return false;
            }

            var isValid = false;
            // Mirrors MoveFrontSheetCanExecute with the last sheet, so the sheet at the end cannot
            // move back.
            if (this.ViewSheets.Last().Sheet != this.ActiveSheet)
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// シートを後へ移動
        /// </summary>
        public void MoveBackSheetExecuted()
        {
            var activeSheet = this.ActiveSheet;
            var activeIndex = Project.Current.VAirflowContainer.Sheets.IndexOf(activeSheet);
            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: シートを下へ移動");
            Project.Current.VAirflowContainer.Sheets.Remove(activeSheet);
            // After removal, inserting at the old index plus one places the sheet after its former
            // successor; with A, B and C and A active, removal gives B, C and inserting at 1 gives
            // B, A, C.
            Project.Current.VAirflowContainer.Sheets.Insert(activeIndex + 1, activeSheet);
            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(doRecorder);
            this.Update();
            this.OnBindReset();
        }

        /// <summary>
        /// シートの図形が選択された際に機器サマリ等に選択オブジェクトを通知処理する
        /// </summary>
        public void ExecuteOnObjectSelected()
        {
            // Only nodes with IsGarari among the selected shapes are considered, and only one of
            // them is reported; nothing is raised when none is selected.
            if (this.ActiveSheet != null && this.SelectedSdoShapeKeys != null)
            {
                var nodes = new List<VAirflowNode>();
                foreach (var key in this.SelectedSdoShapeKeys)
                {
                    var tag = this.ActivePageInfo.Page.Shapes.TryItem(key)?.Tag as VAirflowShapeTag;
                    if (tag != null)
                    {
                        if (tag.ModelObject is VAirflowNode node)
                        {
                            if (node.IsGarari)
                            {
                                nodes.Add(node);
                            }
                        }
                    }
                }

                // The pick is the node with the smallest Y, ties broken by the smallest X; nodes
                // at (50, 20) and (10, 20) share Y 20, so the one at X 10 is chosen.
                var select = nodes.OrderBy(item => item.Location.Y).ThenBy(item => item.Location.X).FirstOrDefault();
                if (select != null)
                {
                    this.OnObjectSelected(new DrawingObjectSelectedEventArgs(select));
                }
            }
        }

        /// <summary>
        /// 選択中の図形を切り取り、形式別に付与したオブジェクトを返す。
        /// </summary>
        public bool CutShapeCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            if (this.ActiveSheet == null)
            {
                return false;
            }
            // Cutting needs an active sheet and a non-empty selection on it.
            return this.SelectedSdoShapeKeys != null && this.SelectedSdoShapeKeys.Any();
        }

        public ClipboardVAirflowInfo CutShapeExecute()
        {
            // The clipboard data is built before deletion, because DeleteSelectedShapes removes
            // the selected model objects from the container.
            var clipboardInfo = this.CreateClipboardInfo(this.ActivePageInfo.Page, this.SelectedSdoShapeKeys);
            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: 図形の切り取り");
            this.DeleteSelectedShapes(this.ActivePageInfo.Page, this.SelectedSdoShapeKeys);
            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(doRecorder);
            this.Update();
            // The returned info is null when no selected shape carries a VAirflowShapeTag.
            this.OnBindReset();
            return clipboardInfo;
        }

        /// <summary>
        /// 選択中の図形をコピーし、形式別に付与したオブジェクトを返す。
        /// </summary>
        public bool CopyShapeCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            if (this.ActiveSheet == null)
            {
                return false;
            }
            return this.SelectedSdoShapeKeys != null && this.SelectedSdoShapeKeys.Any();
        }

        public ClipboardVAirflowInfo CopyShapeExecute()
        {
            // Copying changes nothing in the project, so no undo record is opened.
            return this.CreateClipboardInfo(this.ActivePageInfo.Page, this.SelectedSdoShapeKeys);
        }

        /// <summary>
        /// 指定位置にコピーした図形を貼り付ける。
        /// </summary>
        public bool PasteShapeCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            if (this.ActiveSheet == null)
            {
                return false;
            }

            // Paste is enabled whenever a sheet is active; the clipboard content itself is checked
            // in PasteShapeExecute.
            return true;
        }

        public void PasteShapeExecute(ClipboardVAirflowInfo clipboardInfo, VAirflowPoint position)
        {
            if (clipboardInfo == null)
            {
                return;
            }

            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: 図形の貼り付け");
            // PasteClipboardInfo returns the created model objects; an empty result means nothing
            // was pasted, and the undo record is cancelled instead of closed.
            var averFullFrame = this.PasteClipboardInfo(clipboardInfo, position);
            if (averFullFrame.Any())
            {
                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(doRecorder);
                this.Update();
                this.OnBindReset();
                // The pasted objects become the selection after bindings reset.
                this.SelectVAirflowShapes(averFullFrame);
            }
            else
            {
                Project.Current.DoRecordServer.CancelRecord(doRecorder, false);
                // The warning appears only when the clipboard held nodes yet nothing was created.
                if (clipboardInfo.Nodes.Length != 0 && averFullFrame.Count == 0)
                {
                    ShowMessage("機器または室は複製できません。", "エアフロー", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// 選択中の図形を削除する。
        /// </summary>
        public bool DeleteShapeCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            if (this.ActiveSheet == null)
            {
                return false;
            }
            return this.SelectedSdoShapeKeys != null && this.SelectedSdoShapeKeys.Any();
        }

        public void DeleteShapeExecute()
        {
            // Same sequence as CutShapeExecute without building clipboard data.
            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: 図形の削除");
            this.DeleteSelectedShapes(this.ActivePageInfo.Page, this.SelectedSdoShapeKeys);
            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(doRecorder);
            this.Update();
            this.OnBindReset();
        }

        /// <summary>
        /// 換気機器 コマンド実行の可否を判定する
        /// </summary>
        /// <returns>実行可能ならばTrue</returns>
        public bool VAirflowSettingCanExecuted()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            if (this.ActiveSheet == null || this.ActivePageInfo?.SelectedShapes != null)
            {
                return false;
            }

            // GetSelectNodes returns null for non-node or mixed selections; the command then needs
            // exactly one node, and its NodeType must be 換気口.
            var nodes = this.GetSelectNodes();
            if (nodes == null || !nodes.Any() || nodes.Count > 1)
            {
                return false;
            }
            if (nodes.First().NodeType != VAirflowNode.NodeTypes.換気口)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 換気機器メニューの処理実行
        /// </summary>
        public void VAirflowSettingExecuted()
        {
            // Relies on VAirflowSettingCanExecuted having confirmed exactly one selected 換気口 node.
            var select = this.GetSelectNodes().First();

            ViewCommands.ShowVAirflowAppSettingDialogView(select);
        }

        /// <summary>
        /// ページの縮小 コマンド実行の可否を判定する
        /// </summary>
        /// <returns>実行可能ならばTrue</returns>
        public bool DeletePageCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            if (this.ActiveSheet == null || this.ActivePageInfo.SelectedShapes != null)
            {
                return false;
            }

            //作図ページ数	 ページが一ページになっている時は無効にする
            return this.ActiveSheet.PageCount > 1;
        }

        /// <summary>
        /// ページの縮小
        /// </summary>
        public void DeletePageExecute()
        {
            // Removes one page: inside ChangePageCount the page count drops by one and the view
            // shifts by minus one page height.
            this.ChangePageCount(false);
        }

        /// <summary>
        /// ページの拡張 コマンド実行の可否を判定する
        /// </summary>
        /// <returns>実行可能ならばTrue</returns>
        public bool AddPageCanExecute()
        {
            if (!Project.IsCurrent)
            {
                return false;
            }
            if (this.ActiveSheet == null || this.ActivePageInfo.SelectedShapes != null)
            {
                return false;
            }

            // This command lets a sheet grow to at most 30 pages.
            return this.ActiveSheet.PageCount < 30;
        }

        /// <summary>
        /// ページの拡張
        /// </summary>
        public void AddPageExecute()
        {
            // Adds one page: inside ChangePageCount the page count rises by one and the view
            // shifts by one page height.
            this.ChangePageCount(true);
        }

        /// <summary>
        /// 機器番号振り直し を実行可能かどうかを判定します。
        /// </summary>
        public bool VAppReNumberCanExecute()
        {
            // Enabled only when the active sheet has at least one node with IsApp set.
            return Project.IsCurrent && ActiveSheet != null && Project.Current.VAirflowContainer.Nodes.Any(n => n.IsApp && n.SheetUid == this.ActiveSheet.Uid);
        }

        public void VAppReNumberExecuted()
        {
            var project = Project.Current;
            var msg = "換気機器番号を配置位置による振り直しを行います。よろしいですか?";
            var caption = "エアフロー";
            // The question goes through MessageBox.Show directly; only OK proceeds, and Cancel
            // leaves everything untouched with no undo record.
            var result = MessageBox.Show(msg, caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning);

            if (result == MessageBoxResult.OK)
            {
                var doRecorder = project.DoRecordServer.BeginRecord("エアフロー: 機器番号振り直し");

                var vContainer = project.VAirflowContainer;

                // 番号の付け直しを実行
                VAirflowNode.VAppReNumber(vContainer, this.ActiveSheet);

                project.Update();
                project.DoRecordServer.EndRecord(doRecorder);
                this.Update();
                this.OnBindReset();
            }
        }

        /// <summary>
        /// ノードの整列 コマンド実行の可否を判定する
        /// </summary>
        /// <returns>実行可能ならばTrue</returns>
        public bool AlingNodeCanExecute()
        {
            // Needs at least two selected shapes whose tag holds a VAirflowNode; counting stops as
            // soon as the second is found.
            if (this.ActiveSheet != null && this.SelectedSdoShapeKeys != null)
            {
                var nodeCount = 0;
                foreach (var key in this.SelectedSdoShapeKeys)
                {
                    var tag = this.ActivePageInfo.Page.Shapes.TryItem(key)?.Tag as VAirflowShapeTag;
                    if (tag != null)
                    {
                        if (tag.ModelObject is VAirflowNode)
                        {
                            if (++nodeCount >= 2)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// ノードの整列を実行する
        /// </summary>
        public void AlingNodeExecute(NodeAlignment alignment)
        {
            // The first loop collects the selected nodes and the reference edge: the smallest X
            // for left, the smallest Y for top, the largest X plus Width for right, the largest Y
            // plus Height for bottom.
            var nodes = new List<VAirflowNode>();
            int? referenceValue = null;

            foreach (var key in this.SelectedSdoShapeKeys)
            {
                var tag = this.ActivePageInfo.Page.Shapes.TryItem(key)?.Tag as VAirflowShapeTag;
                if (tag != null)
                {
                    if (tag.ModelObject is VAirflowNode node)
                    {
                        switch (alignment)
                        {
                            case NodeAlignment.Left: // 左端を基準に整列
                                var left = node.Location.X;
                                // For Left with nodes at X 40, 25 and 60 the reference ends as 25.
                                referenceValue = referenceValue == null ? left : Math.Min((int)referenceValue, left);
                                break;
                            case NodeAlignment.Right: // 右端を基準に整列
                                var right = node.Location.X + node.Width;
                                // For Right, a node at X 10 with width 30 (edge 40) and one at X
                                // 50 with width 20 (edge 70) give a reference of 70, so the first
                                // node later moves to X 40.
                                referenceValue = referenceValue == null ? right : Math.Max((int)referenceValue, right);
                                break;
                            case NodeAlignment.Top: // 上端を基準に整列
                                var top = node.Location.Y;
                                referenceValue = referenceValue == null ? top : Math.Min((int)referenceValue, top);
                                break;
                            case NodeAlignment.Bottom: // 下端を基準に整列
                                var bottom = node.Location.Y + node.Height;
                                referenceValue = referenceValue == null ? bottom : Math.Max((int)referenceValue, bottom);
                                break;
                        }
                        nodes.Add(node);
                    }
                }
            }

            // All moves share one undo record, and Update runs only after the record is closed.
            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: オブジェクトの移動");
            var junctionUids = new HashSet<Guid>();
            foreach (var node in nodes)
            {
                switch (alignment)
                {
                    case NodeAlignment.Left: // 左端を基準に整列
                        // Nodes already on the reference edge are skipped with continue, so their
                        // junctions are not reconnected in this iteration.
                        if (node.Location.X == referenceValue)
                        {
                            continue;
                        }
                        node.Location = new VAirflowPoint((int)referenceValue, node.Location.Y);
                        break;
                    case NodeAlignment.Right: // 右端を基準に整列
                        if (node.Location.X == referenceValue - node.Width)
                        {
                            continue;
                        }
                        node.Location = new VAirflowPoint((int)referenceValue - node.Width, node.Location.Y);
                        break;
                    case NodeAlignment.Top: // 上端を基準に整列
                        if (node.Location.Y == referenceValue)
                        {
                            continue;
                        }
                        node.Location = new VAirflowPoint(node.Location.X, (int)referenceValue);
                        break;
                    case NodeAlignment.Bottom: // 下端を基準に整列
                        if (node.Location.Y == referenceValue - node.Height)
                        {
                            continue;
                        }
                        node.Location = new VAirflowPoint(node.Location.X, (int)referenceValue - node.Height);
                        break;
                }
                // Each moved node's junctions are reconnected and straight line vertices rebuilt
                // so the attached lines follow the node.
                var junctions = Project.Current.VAirflowContainer.GetNodeJunctions(node, VAirflowJunction.GateTypes.None);
                foreach (var junction in junctions)
                {
                    VAirflowLine.ConnectJuction(Project.Current.VAirflowContainer, junction);
                    // 直線の線の頂点再作成
                    VAirflowLine.ReCreateLineVertexes(Project.Current.VAirflowContainer, junction);
                    junctionUids.Add(junction.Uid);
                }
                // ゲート種別の更新
                VAirflowContainer.UpdateJunctionGateType(Project.Current.VAirflowContainer, junctionUids);
            }
            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(doRecorder);

            this.Update();

            this.OnBindReset();
        }

        /// <summary>
        /// ViewModelで保持している情報をProjectの情報と整合がとれるようにします。
        /// </summary>
        public override void Update()
        {
            // Dropping the cached wrappers makes the next ViewSheets read rebuild them from the
            // container.
            this.viewSheets = null;

            // シートが削除されている場合にシートに保持している図形を表示する可能性があるのでここで整合性をとる

            if (this.selectedSdoShapeKeysDic != null)
            {
                // Without a project the whole selection dictionary is dropped; otherwise entries
                // for sheets that no longer exist are removed, iterating a ToList copy of the keys
                // so removal during the loop is allowed.
                if (this.ViewSheets == null)
                {
                    this.selectedSdoShapeKeysDic = null;
                }
                else
                {
                    foreach (Guid key in this.selectedSdoShapeKeysDic.Keys.ToList())
                    {
                        if (!ViewSheets.Any(x => x.Sheet.Uid == key))
                        {
                            this.selectedSdoShapeKeysDic.Remove(key);
                        }
                    }
                }
            }

            if (this.junctionLocationsDic != null)
            {
                // Junction locations are pruned the same way as selections.
                if (this.ViewSheets == null)
                {
                    this.junctionLocationsDic = null;
                }
                else
                {
                    foreach (Guid key in this.junctionLocationsDic.Keys.ToList())
                    {
                        if (!ViewSheets.Any(x => x.Sheet.Uid == key))
                        {
                            this.junctionLocationsDic.Remove(key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定されたシートに図形が含まれるかチェックする
        /// </summary>
        /// <param name="sheet">対象のシート</param>
        /// <returns>１個はじめて図形を見つけた時点でチェックを中止し結果を返す。</returns>
        private bool IsContainsDrawingData(VAirflowSheet sheet)
        {
            // A null sheet or no project counts as no drawing data.
            if (sheet == null || Project.Current == null)
            {
                return false;
            }

            // シート上で機器、接続点、結線が図形として１個でもあればTrue
            var result = false;
            // All three checks run; the result is true when any node, junction or line carries the
            // sheet's Uid.
            result |= Project.Current.VAirflowContainer.Nodes.Any(x => x.SheetUid == sheet.Uid);
            result |= Project.Current.VAirflowContainer.Junctions.Any(x => x.SheetUid == sheet.Uid);
            result |= Project.Current.VAirflowContainer.Lines.Any(x => x.SheetUid == sheet.Uid);

            return result;
        }

        /// <summary>
        /// メッセージを表示する
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Sends a MessengerMessage through the view model's Messenger and returns the
            // MessageBoxResult that Send yields.
            return this.Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        /// <summary>
        /// 新しいシートの名前を生成する
        /// </summary>
        /// <returns>新しいシート名</returns>
        public string GetNewSheetName()
        {
            string sheetName = null;
            // Numbered names are tried from 1 up to 998 and the loop stops at the first one no
            // sheet uses; with the names ending in 1 and 2 already present, the one ending in 3 is
            // chosen.
            for (var no = 1; no < 999; no++)
            {
                sheetName = @"新しいシート" + no.ToString();
                if (!Project.Current.VAirflowContainer.Sheets.Any(x => x.Name == sheetName))
                {
                    break;
                }
            }
            return sheetName;
        }

        /// <summary>シートのシェイプが紐づいた機器のサマリ情報にて送風量を合算する。</summary>
        /// <param name="project">プロジェクト情報</param>
        /// <param name="gateType">ジャンクションゲート種別(入口か出口)</param>
        /// <param name="sheetUid">対象シートのUid</param>
        /// <returns>送風量合計</returns>
        public static decimal GetTotalVentilationAirVolume(Project project, VAirflowJunction.GateTypes gateType, Guid sheetUid = default)
        {
            // 戻り値用の変数宣言(全合計)
            var totalResult = default(decimal);

            // A default sheetUid means every sheet is summed; otherwise nodes on other sheets are
            // skipped. Only nodes with IsGarari count.
            foreach (var node in project.VAirflowContainer.Nodes)
            {
                if ((sheetUid != default && node.SheetUid != sheetUid) || !node.IsGarari)
                {
                    continue;
                }

                // 換気口の接続先：換気先を確認。
                var vReceives = project.VAirflowContainer.GetLinkNodes(node, gateType, VAirflowNode.NodeTypes.室);
                // A node counts only if, among its linked nodes obtained for the given gate type
                // and NodeTypes.室, at least one has IsRoom set.
                if (!vReceives.Any(x => x.IsRoom))
                {
                    continue;
                }

                // 換気口のジャンクション：配線があれば集計する。
                var garariAirVolume = default(decimal);
                foreach (var junction in project.VAirflowContainer.GetNodeJunctions(node, VAirflowJunction.GateTypes.None))
                {
                    // Junctions without connected lines are ignored, so an unwired side does not
                    // affect the total.
                    if (!project.VAirflowContainer.GetConnectedLines(junction).Any())
                    {
                        continue;
                    }
                    // 配線された出入口の状態から処理を判断
                    if (junction.GateType == gateType)
                    {
                        // The volume is counted once per vent, however many matching connected
                        // junctions it has.
                        var garari = node.GetGarari(project.VContainer);
                        if (garari != null)
                        {
                            garariAirVolume = garari.AirVolume ?? 0;
                        }
                    }
                    else
                    {
                        // 問題が発生したので送風量の集計はなかったことにする
                        garariAirVolume = default(decimal);
                        // A connected junction with another gate type zeroes the node's volume and
                        // stops, whatever came before it; a vent with connected 出口 and 入口
                        // junctions adds 0 to both totals, while one whose connected junctions are
                        // all 出口 adds its AirVolume, with null taken as 0, to the supply total.
                        break;
                    }
                }
                totalResult += garariAirVolume;
            }
            return totalResult;
        }

        /// <summary>
        /// 配線を追加
        /// </summary>
        /// <param name="vertexes">始点から終点までの座標を直列させた頂点情報</param>
        public void AddLine(IList<VAirflowPoint> vertexes)
        {
            // 貼り付け中かのフラグを落し画面を再描画する
            VAirflowDrawing.IsPasteShape = false;
            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: 図形の追加");
            var vContainer = Project.Current.VAirflowContainer;
            // CreateLine receives the active sheet Uid; a null result means no line was created,
            // and the record is cancelled.
            var line = vContainer.CreateLine(this.ActiveSheetUid, vertexes, false);
            if (line != null)
            {
                var junctionUids = new HashSet<Guid>();
                // Only the line's end junctions that are set get their gate type refreshed.
                if (line.StartJunctionUid.HasValue)
                {
                    junctionUids.Add(line.StartJunctionUid.Value);
                }
                if (line.EndJunctionUid.HasValue)
                {
                    junctionUids.Add(line.EndJunctionUid.Value);
                }
                // ゲート種別の更新
                VAirflowContainer.UpdateJunctionGateType(vContainer, junctionUids);
                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(doRecorder);
                // Clearing IsPageUpdated makes the next DrawingView rebuild the page; the new line
                // is then selected.
                this.ActivePageInfo.IsPageUpdated = false;
                this.OnBindReset();
                this.SelectVAirflowShapes(new List<object> { line });
            }
            else
            {
                Project.Current.DoRecordServer.CancelRecord(doRecorder, false);
            }
        }

        /// <summary>
        /// 機器を追加
        /// </summary>
        /// <param name="nodeType">機器の種類</param>
        /// <param name="location">位置</param>
        /// <param name="roomUid">室uid</param>
        /// <param name="systemUid">外気系統uid</param>
        /// <param name="garariType">換気口がガラリの場合の種別</param>
        public void AddNode(VAirflowNode.NodeTypes nodeType, VAirflowPoint location, Guid? roomUid, Guid? systemUid, Garari.GarariTypes garariType)
        {
            // 貼り付け中かのフラグを落し画面を再描画する
            VAirflowDrawing.IsPasteShape = false;
            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: 図形の追加");
            var vContainer = Project.Current.VAirflowContainer;
            // When CreateNode returns null the record is cancelled and nothing else happens.
            var node = vContainer.CreateNode(this.ActiveSheetUid, nodeType, location, roomUid, systemUid);
            if (node != null)
            {
                // The node's junctions are created and each connected to lines first, then their
                // gate types are refreshed in one call.
                var junctions = VAirflowContainer.CreateJunctions(vContainer, node);
                foreach (var junciton in junctions)
                {
                    VAirflowLine.ConnectJuction(vContainer, junciton);
                }

                // ゲート種別の更新
                var junctionUids = junctions.Select(item => item.Uid).ToHashSet();
                VAirflowContainer.UpdateJunctionGateType(vContainer, junctionUids);

                // 換気機器
                if (nodeType == VAirflowNode.NodeTypes.換気口)
                {
                    // Only 換気口 nodes get a garari record of the given garariType, whose Uid is
                    // stored on the node; for other node types garariType is not used.
                    node.GarariUid = VContainer.CreateGarari(Project.Current, this.ActiveSheetUid, garariType, false);
                }

                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(doRecorder);
                this.ActivePageInfo.IsPageUpdated = false;
                this.OnBindReset();
                this.SelectVAirflowShapes(new List<object> { node });
            }
            else
            {
                Project.Current.DoRecordServer.CancelRecord(doRecorder, false);
            }
        }

        /// <summary>
        /// オブジェクト複製処理
        /// </summary>
        /// <param name="offset">始点座標から複製先座標へのオフセット量</param>
        public void CloneObject(VAirflowPoint offset)
        {
            // Without a selection nothing happens and no undo record is opened.
            if (this.SelectedSdoShapeKeys == null)
            {
                return;
            }
            var doRecorder = Project.Current.DoRecordServer.BeginRecord("エアフロー: 図形の複製");
            var isExistUnclonableShape = false;
            var vContainer = Project.Current.VAirflowContainer;
            var cloneNodes = new List<VAirflowNode>();
            var cloneLines = new List<VAirflowLine>();
            var junctionUidMap = new Dictionary<Guid, Guid>();
            foreach (var key in this.SelectedSdoShapeKeys)
            {
                var tag = this.ActivePageInfo.Page.Shapes.TryItem(key)?.Tag as VAirflowShapeTag;
                if (tag != null)
                {
                    if (tag.ModelObject is VAirflowNode node)
                    {
                        // Nodes with IsRoom or IsApp are not cloned but flagged, which leads to
                        // the warning after the record is closed or cancelled.
                        if (node.IsRoom)
                        {
                            isExistUnclonableShape = true;
                        }
                        else if (node.IsApp)
                        {
                            isExistUnclonableShape = true;
                        }
                        else
                        {
                            // ガラリ
                            var location = node.Location.ToOffset(offset);
                            // Other nodes are recreated on the active sheet at the original
                            // location shifted by offset.
                            var cloneNode = vContainer.CreateNode(this.ActiveSheetUid, node.NodeType, location);
                            if (cloneNode != null)
                            {
                                cloneNodes.Add(cloneNode);

                                // ジャンクション
                                foreach (var junction in vContainer.GetNodeJunctions(node, VAirflowJunction.GateTypes.None))
                                {
                                    var cloneJunciton = vContainer.CloneJunction(cloneNode, junction);
                                    // junctionUidMap pairs each original junction Uid with its
                                    // clone's, so cloned lines can be rewired below.
                                    junctionUidMap[junction.Uid] = cloneJunciton.Uid;
                                }

                                if (node.IsGarari)
                                {
                                    // The clone gets a new garari record of the original's
                                    // GarariType, or GarariTypes.None when the original has no
                                    // garari.
                                    var g = node.GetGarari(Project.Current.VContainer);
                                    var garariType = g == null ? Garari.GarariTypes.None : g.GarariType;
                                    cloneNode.GarariUid = VContainer.CreateGarari(Project.Current, this.ActiveSheetUid, garariType, false);
                                }
                            }
                        }
                    }

                    if (tag.ModelObject is VAirflowLine line)
                    {
                        var vertexes = new List<VAirflowPoint>();
                        foreach (var vertex in line.Vertexes)
                        {
                            // Every vertex is shifted by the same offset, so the cloned line keeps
                            // its shape.
                            vertexes.Add(vertex.ToOffset(offset));
                        }
                        var cloneLine = vContainer.CreateLine(this.ActiveSheetUid, vertexes, true);
                        if (cloneLine != null)
                        {
                            // The clone first carries the original junction Uids;
                            // ReplaceJunctionUid later swaps them through junctionUidMap.
                            cloneLine.StartJunctionUid = line.StartJunctionUid;
                            cloneLine.EndJunctionUid = line.EndJunctionUid;
                            cloneLines.Add(cloneLine);
                        }
                    }
                }
            }

            // ジャンクションのUid付け直し
            foreach (var cloneLine in cloneLines)
            {
                cloneLine.ReplaceJunctionUid(junctionUidMap);
            }

            // The old selection is emptied in place before the clones are selected at the end.
            this.SelectedSdoShapeKeys.Clear();
            // The record is closed only when at least one node or line was cloned; otherwise it is
            // cancelled.
            if (cloneNodes.Any() || cloneLines.Any())
            {
                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(doRecorder);
                this.OnBindReset();
            }
            else
            {
                Project.Current.DoRecordServer.CancelRecord(doRecorder, false);
            }

            if (isExistUnclonableShape)
            {
                this.ShowMessage("機器または室は複製できません。", "エアフロー", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Clones are selected after any warning, nodes first and then lines.
            if (cloneNodes.Any() || cloneLines.Any())
            {
                var tempList = new List<object>();
                tempList.AddRange(cloneNodes);
                tempList.AddRange(cloneLines);
                this.SelectVAirflowShapes(tempList);
            }
        }

        // 指定した回路図オブジェクトを選択状態にする
        private void SelectVAirflowShapes(List<object> selectItems)
        {
            var keys = new HashSet<int>();
            foreach (SdoShape shape in this.ActivePageInfo.Page.Shapes)
            {
                // An exact type comparison, so only tags whose runtime type is VAirflowShapeTag
                // itself are matched.
                if (shape.Tag?.GetType() == typeof(VAirflowShapeTag))
                {
                    var vat = (VAirflowShapeTag)shape.Tag;
                    if (selectItems.Contains(vat.ModelObject))
                    {
                        keys.Add(shape.Key);
                        // The scan stops once as many keys as requested objects are found;
                        // selecting one new line ends at its shape.
                        if (keys.Count == selectItems.Count)
                        {
                            break;
                        }
                    }
                }
            }

            // The new set replaces the active sheet's selection through the setter.
            this.SelectedSdoShapeKeys = keys;
        }

        // 選択された図形が機器のガラリか換気口の機器かを判定して結果を返す
        private List<VAirflowNode> GetSelectNodes()
        {
            // Returns null when nothing is selected.
            if (this.SelectedSdoShapeKeys == null)
            {
                return null;
            }

            var selectNodes = new List<VAirflowNode>();
            foreach (var key in this.SelectedSdoShapeKeys)
            {
                var shape = this.ActivePageInfo.Page.Shapes.TryItem(key);
                if (shape != null)
                {
                    if (shape.Tag is VAirflowShapeTag tag)
                    {
                        if (tag.ModelObject is VAirflowNode node)
                        {
                            selectNodes.Add(node);
                        }
                        else
                        {
                            // A selected shape tagged with anything other than a node makes the
                            // whole result null.
                            return null;
                        }
                    }
                }
            }

            // ガラリ以外の機器がひとつでも混じっている場合と
            if (selectNodes.Select(x => x.IsApp).Distinct().Count() != 1)
            {
                // This also covers an empty list, where Distinct yields no values; a mix of IsApp
                // true and false yields two.
                return null;
            }

            // 選択機器がガラリではない場合で機器の種類が複数選択された場合NG
            if (!selectNodes.FirstOrDefault().IsApp)
            {
                // Nodes without IsApp must also share one NodeType; several app nodes pass
                // whatever their types.
                if (selectNodes.Select(x => x.NodeType).Distinct().Count() != 1)
                {
                    return null;
                }
            }

            return selectNodes;
        }

        // 指定された回路図に対応したシェイプを削除する
        private void DeleteSelectedShapes(SdoPage page, ICollection<int> deleteShapekeys)
        {
            // Removes the model objects behind the given shape keys; keys with no shape or no
            // VAirflowShapeTag are skipped.
            var vContainer = Project.Current.VAirflowContainer;
            var deleteJunctionUids = new List<Guid>();
            foreach (var key in deleteShapekeys)
            {
                SdoShape shape = page.Shapes.TryItem(key);
                if (shape != null)
                {
                    VAirflowShapeTag tag = shape.Tag as VAirflowShapeTag;
                    if (tag != null)
                    {
                        // 削除対象機器に接続しているジャンクションを削除
                        if (tag.ModelObject is VAirflowNode node)
                        {
                            var junctions = vContainer.GetNodeJunctions(node, VAirflowJunction.GateTypes.None);
                            foreach (var junction in junctions)
                            {
                                deleteJunctionUids.Add(junction.Uid);
                                // A node takes its junctions with it, and their Uids are collected
                                // to unlink lines afterwards.
                                vContainer.Junctions.Remove(junction);
                            }
                            vContainer.Nodes.Remove(node);
                        }
                        // 削除対象配線に紐づくジャンクションを探して削除情報に登録
                        else if (tag.ModelObject is VAirflowLine line)
                        {
                            // A removed line leaves its end junctions in place; only their gate
                            // types are refreshed.
                            vContainer.Lines.Remove(line);
                            var junctionUids = new HashSet<Guid>();
                            if (line.StartJunctionUid != null)
                            {
                                junctionUids.Add((Guid)line.StartJunctionUid);
                            }
                            if (line.EndJunctionUid != null)
                            {
                                junctionUids.Add((Guid)line.EndJunctionUid);
                            }
                            VAirflowContainer.UpdateJunctionGateType(vContainer, junctionUids);
                        }
                    }
                }
            }

            // 存在しなくなったジャンクションに紐づいているかもしれない線を計算から除外する
            if (deleteJunctionUids.Any())
            {
                // 接続されているジャンクションが削除された場合は未接続の結線として扱うのでジャンクションのUidを削除する
                foreach (var line in vContainer.Lines)
                {
                    // Lines still pointing at a deleted junction become unconnected at that end
                    // instead of keeping a Uid that no longer exists.
                    if (line.StartJunctionUid != null && deleteJunctionUids.Contains((Guid)line.StartJunctionUid))
                    {
                        line.StartJunctionUid = null;
                    }
                    if (line.EndJunctionUid != null && deleteJunctionUids.Contains((Guid)line.EndJunctionUid))
                    {
                        line.EndJunctionUid = null;
                    }
                }
            }
        }

        // 指定された図形キーに対応したクリップボード情報を形式別に付与したオブジェクトを返す。
        private ClipboardVAirflowInfo CreateClipboardInfo(SdoPage page, ICollection<int> shapeKeys)
        {
            // Returns null for a null key collection, and below when no key maps to a tagged
            // shape.
            if (shapeKeys == null)
            {
                return null;
            }

            var entities = new List<IEntityUid>();
            var region = new SdoRectRegion();
            foreach (var key in shapeKeys)
            {
                var shape = page.Shapes.TryItem(key);
                if (shape != null)
                {
                    var vat = shape.Tag as VAirflowShapeTag;
                    if (vat != null)
                    {
                        entities.Add(vat.ModelObject);
                        // The region starts as the first shape's rectangle and grows to enclose
                        // each further one, giving the bounding box of the selection.
                        if (region.IsEmpty)
                        {
                            region = new SdoRectRegion(shape.RectRegion);
                        }
                        else
                        {
                            region.AddMaxMin(shape.RectRegion);
                        }
                    }
                }
            }

            if (!entities.Any())
            {
                return null;
            }

            // The bounding box's width and height, converted with ToVAirflowPointX, are passed as
            // the clipboard size.
            var clipboardEntitySize = new Size(region.Width.ToVAirflowPointX(), region.Height.ToVAirflowPointX());
            return ClipboardVAirflow.Create(Project.Current, entities, clipboardEntitySize);
        }

        // 指定された貼り付け情報をプロジェクトにペーストする。
        private List<object> PasteClipboardInfo(ClipboardVAirflowInfo clipboardInfo, VAirflowPoint position)
        {
            // The paste position is converted to a drawing point and the content pasted onto the
            // active sheet; the returned list holds what was created.
            var targetPoint = position.ToDrawingPoint();
            return ClipboardVAirflow.Paste(Project.Current, this.ActiveSheetUid, clipboardInfo, targetPoint);
        }

        /// <summary>
        /// 通風キャンパスのシート情報クラス
        /// </summary>
        public class ViewSheet
        {
            public ViewSheet(VAirflowSheet sheet)
            {
                this.Sheet = sheet;
            }

            public VAirflowSheet Sheet { get; private set; }

            public String Name
            {
                get
                {
                    return this.Sheet.Name;
                }
            }

            /// <summary>
            /// シートの送風量
            /// </summary>
            public decimal AirSupply
            {
                get
                {
                    // Per-sheet totals call GetTotalVentilationAirVolume with this sheet's Uid and
                    // are recomputed on every read.
                    return VAirflowDrawingViewModel.GetTotalVentilationAirVolume(Project.Current, VAirflowJunction.GateTypes.出口, Sheet.Uid);
                }
            }

            /// <summary>
            /// シートの個別給気
            /// </summary>
            public decimal Exhaust
            {
                get
                {
                    return VAirflowDrawingViewModel.GetTotalVentilationAirVolume(Project.Current, VAirflowJunction.GateTypes.入口, Sheet.Uid);
                }
            }

            /// <summary>
            /// シートの送風量 - シートの個別給気
            /// </summary>
            public decimal Delta
            {
                get
                {
                    return this.AirSupply - this.Exhaust;
                }
            }

            /// <summary>
            /// シートの送風量 - シートの個別給気の符号。正なら1、ゼロなら0、負なら-1
            /// </summary>
            public int DeltaSign
            {
                get
                {
                    // Same value as Math.Sign(Delta); for example a supply of 200 and an exhaust
                    // of 200 give 0.
                    return Math.Sign(this.AirSupply - this.Exhaust);
                }
            }
        }

        public enum NodeAlignment
        {
            /// <summary>
            /// No member has the value 0, so a default NodeAlignment matches no switch case in
            /// AlingNodeExecute and no node is moved.
            /// </summary>
            Left = 1,
            Right = 2,
            Top = 3,
            Bottom = 4
        }
    }
}
