/*
 * Runs the drawing area of air-conditioning equipment selection. It finds or creates a cached
 * drawing page for the active system, turns mouse presses on that page into a set of selected
 * shapes, recolours them and raises ObjectSelected with one chosen item. Command pairs read that
 * selection from ActivePageInfo.SelectedShapes, first to decide whether a command is enabled and
 * then to edit Project.Current, mostly inside one undo record with project.Update called before
 * EndRecord and OnBindReset after it. Shapes carry AcShapeTag or AcOutdoorShapeTag objects, which
 * link each drawn zone or appliance back to its AcZone, Floor and ApplianceInfo. The one field,
 * mouseDownPoint, is written on mouse down and read on mouse up to form the selection rectangle,
 * and drag-and-drop support adds zones for dropped rooms, reselects what was dropped and draws a
 * guide rectangle that shows where an appliance would go.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.DrawingObjects;
using static Belnedex.Seacd.Logic.AcDiagramDrawing;
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.EqDataModel;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 空調機器選定 図面エリアViewModel
    /// </summary>
    public class AcSelectionDrawingViewModel : ViewModelBase
    {
        /// <summary>
        /// マウスダウン位置
        /// </summary>
        private SdoPoint mouseDownPoint;

        /// <summary>
        /// オブジェクトが選択されたときに発生するイベントを表します。
        /// </summary>
        public event DrawingObjectSelectedEventHandler ObjectSelected;

        #region プロパティ

        #region 空調系統コメント

        /// <summary>
        /// 空調系統コメントの可視状態を取得します。
        /// </summary>
        public Visibility MemoVisibility
        {
            get
            {
                // Project.Current and its AcContainer are read directly here, so the memo members
                // expect an open project.
                Project project = Project.Current;
                AcSystem system = project.AcContainer.ActiveSystem;

                // The memo is hidden when no system is active.
                if (system == null) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }
        /// <summary>
        /// 空調系統に入力可能かどうかを取得または設定します。
        /// </summary>
        public bool CanMemoInput
        {
            get
            {
                Project project = Project.Current;
                AcSystem system = project.AcContainer.ActiveSystem;

                // Without an active system, memo input is reported as disabled.
                if (system == null) return false;

                return system.CanSystemMemoInput;
            }
            set
            {
                Project project = Project.Current;
                AcSystem system = project.AcContainer.ActiveSystem;
                // With no active system, the assigned value is dropped and nothing is recorded.
                if (system != null)
                {
                    // Equal values are skipped so no empty undo record is made.
                    if (value != system.CanSystemMemoInput)
                    {
                        // The flag change and project.Update both sit between BeginRecord and
                        // EndRecord, so a single undo step covers both.
                        DoRecorder record = project.DoRecordServer.BeginRecord("空調機器選定: 系統の編集");
                        system.CanSystemMemoInput = value;
                        project.Update();
                        project.DoRecordServer.EndRecord(record);

                        // The binding is reset so controls tied to the memo flag pick up the
                        // change.
                        this.OnBindReset();
                    }
                }
            }
        }

        /// <summary>
        /// 空調系統コメントを取得または設定します。
        /// </summary>
        public string Memo
        {
            get
            {
                Project project = Project.Current;
                AcSystem system = project.AcContainer.ActiveSystem;

                // Null, not an empty string, is returned when no system is active.
                if (system == null) return null;

                return system.SystemMemo;
            }
            set
            {
                Project project = Project.Current;
                AcSystem system = project.AcContainer.ActiveSystem;
                if (system != null)
                {
                    // The string != operator compares text, so assigning the same text makes no
                    // record. Null and an empty string count as different, so replacing null with
                    // "" still records an edit.
                    if (value != system.SystemMemo)
                    {
                        // This uses the same undo pattern as CanMemoInput, but no OnBindReset
                        // follows the memo change.
                        DoRecorder record = project.DoRecordServer.BeginRecord("空調機器選定: 系統の編集");
                        system.SystemMemo = value;
                        project.Update();
                        project.DoRecordServer.EndRecord(record);
                    }
                }
            }
        }
        #endregion

        #region 空調系統図ページ

        /// <summary>
        /// 空調系統図ページ情報を取得します。
        /// </summary>
        public DrawingPageInfo ActivePageInfo
        {
            // The cache lookup, and page creation on a first visit, run on every read, so code
            // that reads this property several times repeats the lookup each time.
            get
            {
                DrawingPageInfo pageInfo = null;
                {
                    Project project = Project.Current;
                    // Null-conditional access turns a missing project or container into a null
                    // page instead of an exception.
                    AcSystem system = project?.AcContainer?.ActiveSystem;
                    if (system != null)
                    {
                        // Pages are cached per system Uid, so switching systems keeps each page's
                        // zoom and selection.
                        if (project.ViewCache.AcSelectionPageInfos.Contains(system.Uid))
                        {
                            pageInfo = project.ViewCache.AcSelectionPageInfos[system.Uid];
                        }
                        else
                        {
                            // A new page is created from AcSelectionPageRoot. It gets the system's
                            // Uid before it is added, because the cache is looked up by that Uid.
                            pageInfo = new DrawingPageInfo(project.ViewCache.AcSelectionPageRoot);
                            pageInfo.Uid = system.Uid;

                            project.ViewCache.AcSelectionPageInfos.Add(pageInfo);

                            // Scroll bars and paper are switched off only when the page is first
                            // created. Cached pages keep their settings.
                            SdoPage page = pageInfo.Page;
                            page.WindowScrollbarVisible = false;
                            page.PaperVisible = false;
                            // Handlers are removed before they are added, so the same page never
                            // gets them twice.
                            page.MouseUp -= SdoPageMouseUp;
                            page.MouseDown -= SdoPageMouseDown;
                            page.MouseUp += SdoPageMouseUp;
                            page.MouseDown += SdoPageMouseDown;
                        }
                    }
                }

                // Null is returned when there is no active system. Many methods below dereference
                // ActivePageInfo directly, so they need an active system.
                return pageInfo;
            }
        }

        #endregion

        #region 設置位置

        /// <summary>
        /// 設置位置が天井であるかどうかを返します。
        /// </summary>
        public bool IsIndoorLocationTypeCeiling
        {
            // This is true when at least one selected indoor unit already has the ceiling type. A
            // selection with mixed types can make more than one of these three properties true at
            // once.
            get { return CanIndoorLocationType(EqDataConstants.AcIndoorLocationTypes.Ceiling); }
        }

        /// <summary>
        /// 設置位置が壁付であるかどうかを返します。
        /// </summary>
        public bool IsIndoorLocationTypeWall
        {
            // This is true when at least one selected indoor unit already has the wall type.
            get { return CanIndoorLocationType(EqDataConstants.AcIndoorLocationTypes.Wall); }
        }

        /// <summary>
        /// 設置位置が床置であるかどうかを返します。
        /// </summary>
        public bool IsIndoorLocationTypeFloor
        {
            // This is true when at least one selected indoor unit already has the floor type.
            get { return CanIndoorLocationType(EqDataConstants.AcIndoorLocationTypes.Floor); }
        }

        #endregion

        #endregion

        #region メソッド

        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // The message goes through the Messenger, and its reply becomes the return value. The
            // Yes/No prompts below branch on whatever the receiver of the message answers.
            return this.Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        /// <summary>
        /// 図面を描画してその結果を返します。
        /// </summary>
        /// <remarks>
        /// 更新フラグが下りている場合に使用します。
        /// </remarks>
        public bool DrawingView()
        {
            // The result is true only when this call actually redrew. A missing page, or a page
            // whose flag is already up, gives false.
            bool draw = false;
            DrawingPageInfo pageInfo = this.ActivePageInfo;

            if (pageInfo != null)
            {
                // A page is redrawn only while its update flag is down. The flag is raised here so
                // the next call skips drawing until something lowers it again.
                if (pageInfo.IsPageUpdated == false)
                {
                    Project project = Project.Current;

                    // 再描画
                    AcDiagramDrawing.DrawDiagram(pageInfo.Page, project);

                    pageInfo.IsPageUpdated = true;
                    draw = true;
                }
            }
            return draw;
        }

        public void AddDroppedRoom(List<object> dragItems)
        {
            // Each dropped room becomes one AcZone, one ZoneAppliance and one AcRoom, all linked
            // through the zone's Uid. No undo record is opened and project.Update is not called in
            // this method.
            var project = Project.Current;
            var system = project.AcContainer.ActiveSystem;

            // Every item must be a Room, because the cast throws otherwise. Each room gets its own
            // new zone in the active system, which must not be null.
            foreach (var item in dragItems)
            {
                // An item that is not a Room throws here after the earlier items have already been
                // added to the containers.
                var room = (Room)item;
                var acZone = new AcZone() { SystemUid = system.Uid };
                project.AcContainer.Zones.Add(acZone);
                // The ZoneAppliance shares the zone's Uid and is the key used for ZoneApps lookups
                // elsewhere.
                AddZoneAppliance(acZone.Uid);
                // The AcRoom reuses the Room's Uid, which is how SelectAddedObjects later finds it
                // with Rooms.TryItem(room.Uid).
                var acRoom = new AcRoom() { Uid = room.Uid, ZoneUid = acZone.Uid };
                project.AcContainer.Rooms.Add(acRoom);
            }
        }

        private void AddZoneAppliance(Guid zoneUid)
        {
            // This makes sure a ZoneAppliance exists for the zone Uid, and calling it twice for
            // one Uid adds only one entry. The active system must be set, since its Uid is read in
            // both branches.
            AcSystem sys = Project.Current.AcContainer.ActiveSystem;

            if (!Project.Current.ApplianceContainer.ZoneApps.Contains(zoneUid))
            {
                // A new entry is keyed by the zone's own Uid and tied to the active system.
                ZoneAppliance za = new ZoneAppliance();
                za.Uid = zoneUid;
                za.SystemUid = sys.Uid;
                Project.Current.ApplianceContainer.ZoneApps.Add(za);
                return;
            }

            var zoneApp = Project.Current.ApplianceContainer.ZoneApps[zoneUid];
            // This fills in the system only when SystemUid holds no Guid, and leaves an existing
            // one alone.
            if (!(zoneApp.SystemUid is Guid)) 
                zoneApp.SystemUid = sys.Uid;
        }

        /// <summary>
        /// ドラッグ＆ドロップに成功した場合にオブジェクトを選択する
        /// </summary>
        public void SelectAddedObjects(int index, List<object> dragItems, AcZone dropZone)
        {
            // A null or empty list returns at once and leaves the current selection and its
            // colours as they are.
            if (dragItems == null) return;
            if (dragItems.Count == 0) return;

            // The previous highlight is reverted before the dropped objects are selected.
            if (this.ActivePageInfo.SelectedShapes == null)
            {
                this.ActivePageInfo.SelectedShapes = new HashSet<SdoShape>();
            }
            else
            {
                // ChangeNotSelectedColor restores the default colours and already empties the set,
                // so the Clear that follows has nothing left to remove.
                ChangeNotSelectedColor(this.ActivePageInfo.SelectedShapes);
                this.ActivePageInfo.SelectedShapes.Clear();
            }

            // This stays null without a drop zone. Appliance items are then skipped by the
            // dropZone check below, so the null list is never indexed.
            List<SdoShape> dropZoneShapes = null;
            if (dropZone != null)
            {
                // Only visible appliance shapes of the drop zone are collected. They are sorted by
                // X1 so the drop index counts from left to right.
                dropZoneShapes = (from item in this.ActivePageInfo.Page.Shapes
                                  where item.Tag != null
                                  && item.Tag is AcShapeTag
                                  && ((AcShapeTag)item.Tag).IsShapeVisible
                                  && ((AcShapeTag)item.Tag).Zone.Uid == dropZone.Uid
                                  &&((AcShapeTag)item.Tag).ApplianceInfo != null
                                  select item).OrderBy(item => item.RectRegion.X1).ToList();
            }

            // Rooms and zones each select their zone shape, while every ApplianceSelectionInfo
            // selects the shape at the same index. For example, with three appliances dropped at
            // index 1, the set receives that one shape three times and keeps it once.
            foreach (var item in dragItems)
            {
                if (item is Room)
                {
                    var room = item as Room;
                    // When TryItem gives null for the room, or for its zone, the room adds nothing
                    // to the selection.
                    var acRoom = Project.Current.AcContainer.Rooms.TryItem(room.Uid);
                    if (acRoom != null)
                    {
                        var acZone = Project.Current.AcContainer.Zones.TryItem(acRoom.ZoneUid);
                        if (acZone != null)
                        {
                            this.SelectAddedZones(acZone);
                        }
                    }
                }
                else if (item is AcZone)
                {
                    this.SelectAddedZones(item as AcZone);
                }
                else if (item is ApplianceSelectionInfo && dropZone != null)
                {
                    // ドロップ先のゾーン外は選択しない
                    this.SelectAddedAppliances(index, dropZoneShapes);
                }
            }

            // All shapes collected above are painted with the focused colours in one pass.
            ChangeSelectedColor(this.ActivePageInfo.SelectedShapes);
        }

        private void SelectAddedZones(AcZone acZone)
        {
            // Only the first zone shape with this Uid is added, even where the zone is drawn on
            // several floors.
            var dropZoneShapes = this.ActivePageInfo.Page.Shapes.FirstOrDefault(item => item.Tag != null
                                && item.Tag is AcShapeTag
                                && ((AcShapeTag)item.Tag).IsZone
                                && ((AcShapeTag)item.Tag).Zone.Uid == acZone.Uid);

            if (dropZoneShapes != null)
            {
                this.ActivePageInfo.SelectedShapes.Add(dropZoneShapes);
            }
        }

        private void SelectAddedAppliances(int index, List<SdoShape> applianceShapes)
        {
            // An index of -1 or one past the last shape selects nothing.
            if (index > -1 &&
                applianceShapes.Count - 1 >= index)
            {
                var shape = applianceShapes[index];
                if (shape != null)
                {
                    this.ActivePageInfo.SelectedShapes.Add(shape);
                }
            }
        }

        /// <summary>
        /// 空調系統図の選択リストから選択Shape(SdoShape)を再取得し選択する
        /// </summary>
        public void ReSelectShapes()
        {
            // Each old shape in the selection is replaced by the page's current shape for the same
            // zone, appliance or outdoor unit. Shapes with no current match drop out of the
            // selection.
            if (this.ActivePageInfo != null)
            {
                if (this.ActivePageInfo.SelectedShapes != null)
                {
                    if (this.ActivePageInfo.SelectedShapes.Count > 0)
                    {
                        // A copy is taken because redrawing replaces shape instances. Matches are
                        // found again by the Uid in each tag.
                        var shapes = new HashSet<SdoShape>(this.ActivePageInfo.SelectedShapes);
                        this.ActivePageInfo.SelectedShapes.Clear();

                        foreach (var item in shapes)
                        {
                            // The outdoor test comes before any cast to AcShapeTag, so outdoor
                            // tags never reach the casts below.
                            if (item.Tag is AcOutdoorShapeTag)
                            {
                                // Any outdoor shape on the page matches, not the one that was
                                // selected.
                                SdoShape reSelectedshape = this.ActivePageInfo.Page.Shapes.FirstOrDefault(shape => shape.Tag != null && shape.Tag is AcOutdoorShapeTag);
                                if (reSelectedshape != null)
                                {
                                    this.ActivePageInfo.SelectedShapes.Add(reSelectedshape);
                                }
                            }
                            else if (((AcShapeTag)item.Tag).IsZone)
                            {
                                // Zones are matched by both zone Uid and floor Uid, so each
                                // floor's copy of a zone that spans several floors comes back as
                                // itself.
                                AcZone selectedZone = ((AcShapeTag)item.Tag).Zone;
                                Floor selectedZoneFloor = ((AcShapeTag)item.Tag).Floor;

                                SdoShape reSelectedZone = this.ActivePageInfo.Page.Shapes.FirstOrDefault(shape => shape.Tag != null
                                                                            && shape.Tag is AcShapeTag
                                                                            && ((AcShapeTag)shape.Tag).IsZone
                                                                            && ((AcShapeTag)shape.Tag).Zone.Uid == selectedZone.Uid
                                                                            && ((AcShapeTag)shape.Tag).Floor.Uid == selectedZoneFloor.Uid);
                                if (reSelectedZone != null)
                                {
                                    this.ActivePageInfo.SelectedShapes.Add(reSelectedZone);
                                }
                            }
                            else
                            {
                                // Appliances are matched by ApplianceInfo Uid among visible shapes
                                // only, with no floor check, so the first visible shape for that
                                // unit is chosen.
                                ApplianceInfo selectedApp = ((AcShapeTag)item.Tag).ApplianceInfo;
                                Floor selectedAppFloor = ((AcShapeTag)item.Tag).Floor;

                                SdoShape reSelectedApp = this.ActivePageInfo.Page.Shapes.FirstOrDefault(shape => shape.Tag != null
                                                                            && shape.Tag is AcShapeTag
                                                                            && ((AcShapeTag)shape.Tag).ApplianceInfo != null
                                                                            && ((AcShapeTag)shape.Tag).ApplianceInfo.Uid == selectedApp.Uid
                                                                            && ((AcShapeTag)shape.Tag).IsShapeVisible == true);
                                if (reSelectedApp != null)
                                {
                                    this.ActivePageInfo.SelectedShapes.Add(reSelectedApp);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 選択図形の色を変更
        /// </summary>
        /// <param name="selectShapeList"></param>
        public void ChangeSelectedColor(HashSet<SdoShape> selectShapeList, bool isFocused = true)
        {
            // Zone shapes get the zone selection colour, and every other shape, outdoor units
            // included, gets the appliance colour. isFocused picks the active or the inactive
            // variant, and the set itself is left unchanged.
            if (selectShapeList != null)
            {
                foreach (var shape in selectShapeList)
                {
                    if (shape == null) continue;

                    // A shape whose Tag is not an AcShapeTag also falls into the appliance branch.
                    if (shape.Tag is AcShapeTag && ((AcShapeTag)shape.Tag).IsZone)
                    {
                        //図形に設定されているTagがAcZoneの場合背景色を変える
                        if (isFocused)
                        {
                            shape.FillColor = DrawingTools.acZoneSelectedFillColor;
                        }
                        else
                        {
                            shape.FillColor = DrawingTools.acZoneSelectedInactiveFillColor;
                        }

                        shape.Refresh();
                    }
                    else
                    {
                        //図形に設定されているTagが機器の場合背景色を変える
                        if (isFocused)
                        {
                            shape.FillColor = DrawingTools.applianceSelectedFillColor;
                        }
                        else
                        {
                            shape.FillColor = DrawingTools.applianceSelectedInactiveFillColor;
                        }

                        shape.Refresh();
                    }
                }
            }
        }


        /// <summary>
        /// 非選択図形の色を変更
        /// </summary>
        /// <param name="removeShapeList"></param>
        private void ChangeNotSelectedColor(HashSet<SdoShape> removeShapeList)
        {
            // This mirrors ChangeSelectedColor, with one non-selected colour per kind and no focus
            // variant.
            if (removeShapeList != null)
            {
                foreach (var shape in removeShapeList)
                {
                    if (shape == null) continue;

                    if (shape.Tag is AcShapeTag && ((AcShapeTag)shape.Tag).IsZone)
                    {
                        //図形に設定されているTagがAcZoneの場合元の背景色に戻す
                        shape.FillColor = DrawingTools.acZoneNotSelectedFillColor;
                        shape.Refresh();
                    }
                    else
                    {
                        //図形に設定されているTagが機器の場合元の背景色に戻す
                        shape.FillColor = DrawingTools.applianceNotSelectedFillColor;
                        shape.Refresh();
                    }
                }

                // The caller's set is emptied, including SelectedShapes when that is what was
                // passed.
                removeShapeList.Clear();
            }
        }

        /// <summary>
        /// 図面エリア上で図形を選択した時に選択イベントを発生させる
        /// </summary>
        public void ExecuteOnObjectSelected()
        {
            // With an empty or null selection nothing is raised, so listeners keep the last item
            // they were given. ActivePageInfo itself must not be null here.
            if (this.ActivePageInfo.SelectedShapes != null && this.ActivePageInfo.SelectedShapes.Count > 0)
            {
                var eventArgs = this.GetSelectedEventArgs();
                this.OnObjectSelected(eventArgs);
            }
        }

        /// <summary>
        /// 図形選択時に号機選択メソッドに渡す引数を取得する
        /// </summary>
        private DrawingObjectSelectedEventArgs GetSelectedEventArgs()
        {
            // One item is reported, with a fixed priority: an outdoor unit if any is selected,
            // otherwise an appliance, otherwise a zone. Within each group, the shape with the
            // smallest X1, then the largest Y2, is chosen.
            Project project = Project.Current;
            var selectedShapes = this.ActivePageInfo.SelectedShapes;

            object selectedItem = null;     // 号機選択メソッドに渡す型
            AcZone itemZone = null;

            // 室外機が含まれているなら優先して選択させる
            if (selectedShapes.Any(item => item.Tag != null && item.Tag is AcOutdoorShapeTag))
            {
                var outdoorAcShapes = selectedShapes.Where(item => item.Tag != null && item.Tag is AcOutdoorShapeTag);
                // Among several candidates, the leftmost one wins (smallest X1), and among equal
                // X1 the one with the largest Y2. For example, shapes at (10, Y2 50) and (10, Y2
                // 80) pick the second.
                var minX1 = outdoorAcShapes.Min(item => item.RectRegion.X1);
                var maxY2 = outdoorAcShapes.Where(item => item.RectRegion.X1 == minX1).Max(item => item.RectRegion.Y2);
                var outdoorAcShape = outdoorAcShapes.FirstOrDefault(item => item.RectRegion.X1 == minX1 && item.RectRegion.Y2 == maxY2);

                if (outdoorAcShape != null)
                {
                    selectedItem = ((AcOutdoorShapeTag)outdoorAcShape.Tag).ApplianceInfo as ApplianceInfo;
                }
            }
            // 空調機器類
            else if (selectedShapes.Any(item => item.Tag is AcShapeTag && ((AcShapeTag)item.Tag).IsZone == false))
            {
                var appliances = selectedShapes.Where(item => item.Tag is AcShapeTag && ((AcShapeTag)item.Tag).IsZone == false);
                var minX1 = appliances.Min(item => item.RectRegion.X1);
                var maxY2 = appliances.Where(item => item.RectRegion.X1 == minX1).Max(item => item.RectRegion.Y2);
                var app = appliances.FirstOrDefault(item => item.RectRegion.X1 == minX1 && item.RectRegion.Y2 == maxY2);

                if (app != null)
                {
                    // Only this branch fills itemZone, so the event carries a zone for appliances
                    // and null for outdoor units and zones.
                    itemZone = ((AcShapeTag)app.Tag).Zone;
                    selectedItem = ((AcShapeTag)app.Tag).ApplianceInfo as ApplianceInfo;
                }
            }
            else
            {
                // ゾーン
                var zones = selectedShapes.Where(item => item.Tag is AcShapeTag && ((AcShapeTag)item.Tag).IsZone);
                // This branch expects at least one zone shape, because Min over an empty sequence
                // throws InvalidOperationException. That case arises when no selected shape has an
                // outdoor or appliance tag.
                var minX1 = zones.Min(item => item.RectRegion.X1);
                var maxY2 = zones.Where(item => item.RectRegion.X1 == minX1).Max(item => item.RectRegion.Y2);
                var zone = zones.FirstOrDefault(item => item.RectRegion.X1 == minX1 && item.RectRegion.Y2 == maxY2);

                if (zone != null)
                {
                    selectedItem = ((AcShapeTag)zone.Tag).Zone;
                }
            }

            // For the zone branch the item is the AcZone itself. For the other two branches it is
            // the unit's ApplianceInfo.
            return new DrawingObjectSelectedEventArgs(selectedItem, itemZone);
        }

        /// <summary>
        /// ガイドを表示する図形枠の描画
        /// また、ガイドの位置が機器の右端かどうかを返す
        /// </summary>
        /// <param name="worldPoint"></param>
        /// <returns></returns>
        public bool DrawGuide(SdoPoint worldPoint)
        {
            // 図面ページ
            SdoPage page = this.ActivePageInfo.Page;

            // 機器の右端判定用
            bool isRightEnd = false;

            // A region of zero size at the pointer asks the page for the shapes found at that
            // point.
            SdoShapeList searchAllList = page.Shapes.SearchShapeList(new SdoRectRegion(worldPoint, worldPoint));
            if (searchAllList != null)
            {
                if (searchAllList.Any(item => item.Tag != null && item.Tag is AcShapeTag && ((AcShapeTag)item.Tag).IsZone))
                {
                    // The first zone found under the point decides the guide, and any other
                    // overlapping zones are ignored.
                    SdoShape acZoneShapes = searchAllList.FirstOrDefault(item => item.Tag != null && item.Tag is AcShapeTag && ((AcShapeTag)item.Tag).IsZone);
                    AcZone acZone = ((AcShapeTag)acZoneShapes.Tag).Zone;

                    // ゾーン内の図形が右端〜左端かを判定する図形枠作成
                    SdoRectRegion searchRectRegion = this.GetGuideRectRegion(
                        page,
                        acZoneShapes,
                        worldPoint,
                        ref isRightEnd);

                    // ガイドを表示する図形枠の取得
                    if (searchRectRegion.IsEmpty != true)
                    {
                        // The guide rectangle is added to the page only when the computed region
                        // is not empty.
                        AcDiagramDrawing.AddGuideShape(page, searchRectRegion);
                    }
                }
            }
            // The result is false when the point is over no zone or the guide does not sit at the
            // right end.
            return isRightEnd;
        }

        /// <summary>
        /// ゾーン内の図形が右端〜左端かを判定する図形枠の取得
        /// </summary>
        /// <param name="page">図面ページ</param>
        /// <param name="acZoneShapes">選択した図形が含まれている図形枠</param>
        /// <param name="worldPoint">選択した図形</param>
        /// <param name="isRightEnd">マウス座標が右端</param>
        /// <returns></returns>
        private SdoRectRegion GetGuideRectRegion(SdoPage page, SdoShape acZoneShapes, SdoPoint worldPoint, ref bool isRightEnd)
        {
            // 元の図形が含まれている図形枠
            SdoRectRegion targetRectRegion;
            // 現在図形があるゾーン内の図形が右端〜左端かを判定する図形枠
            SdoRectRegion searchRectRegion;
            // 現在いるゾーン内に存在する図形を参照する
            SdoShapeList searchAppShapeList;
            // 現在いる図形の号機位置
            int applianceIndex;

            // 初期化
            targetRectRegion = new SdoRectRegion(0, 0, 0, 0);
            searchRectRegion = new SdoRectRegion(0, 0, 0, 0);
            searchAppShapeList = null;
            applianceIndex = -1;

            // The probe is 20 units wide and centred on the pointer: X = 100 searches 90 to 110.
            // Despite the names, widthMax is the left edge.
            double widthMax = worldPoint.X - 10;
            double widthMin = worldPoint.X + 10;

            //ガイドの幅とゾーンの幅を合わせるために+-1する
            double heightMax = acZoneShapes.RectRegion.Y1 + 1;
            double heightMin = acZoneShapes.RectRegion.Y2 - 1;

            // The probe spans the zone's height shrunk by one unit at each side. For example, a
            // zone from Y 0 to Y 100 gives a probe from Y 1 to Y 99.
            searchRectRegion = new SdoRectRegion(widthMax, heightMax, widthMin, heightMin);
            searchAppShapeList = page.Shapes.SearchShapeList(searchRectRegion);

            // Only non-zone AcShapeTag shapes count. A probe that touches nothing but the zone
            // outline falls through to the whole-zone guide.
            IEnumerable<SdoShape> applianceShapes = searchAppShapeList.Where(item => item.Tag != null
                                                                                && item.Tag is AcShapeTag
                                                                                && ((AcShapeTag)item.Tag).IsZone == false);

            if (applianceShapes.Any())
            {
                // Sorting by X1 puts the leftmost shape first. GetApplianceInstallationPosition
                // relies on this when it takes the first shape of the zone.
                List<SdoShape> searchAppShapeSortList = applianceShapes.OrderBy(item => item.RectRegion.X1).ToList();
                AcZone acZone = ((AcShapeTag)acZoneShapes.Tag).Zone;
                applianceIndex = this.GetApplianceInstallationPosition(acZone, searchAppShapeSortList, worldPoint);

                targetRectRegion = GetGuideRectRegionFromIndex(page, acZoneShapes, searchAppShapeSortList, searchRectRegion, applianceIndex, ref isRightEnd);
            }
            else
            {
                // With no appliance in the probe, the guide covers the whole zone and isRightEnd
                // keeps its incoming value.
                targetRectRegion = acZoneShapes.RectRegion;
            }

            return targetRectRegion;
        }

        /// <summary>
        /// ゾーン内の機器が右端〜左端かを判定する図形枠を返す
        /// </summary>
        /// <param name="page">図面ページ</param>
        /// <param name="acZoneShapes">ガイドを出したい矩形</param>
        /// <param name="searchAppShapeList">ガイドを出す矩形に内包される図形</param>
        /// <param name="searchRectRegion">ゾーン内の機器が右端〜左端かを判定する図形枠</param>
        /// <param name="applianceIndex">マウス座標が示す位置</param>
        /// <param name="isRightEnd">マウス座標が右端</param>
        private SdoRectRegion GetGuideRectRegionFromIndex(SdoPage page, SdoShape acZoneShapes, List<SdoShape> searchAppShapeList, SdoRectRegion searchRectRegion, int applianceIndex, ref bool isRightEnd)
        {
            // The X values come from the index case below, and the Y values are always taken from
            // the probe at the end. For an index of -1, the guide starts as the zone's region and
            // then takes the probe's Y values.
            SdoRectRegion gyokiTargetRectRegion = new SdoRectRegion(0, 0, 0, 0);

            AcZone acZone = ((AcShapeTag)acZoneShapes.Tag).Zone;
            Floor floor = ((AcShapeTag)acZoneShapes.Tag).Floor;

            SdoShape selectedGyokiShapes = searchAppShapeList.FirstOrDefault(item => ((AcShapeTag)item.Tag).Zone.Uid == acZone.Uid);

            // 機器情報一覧
            List<ApplianceInfo> zoneApplianceInfoList = Logic.AcDiagramDrawing.GetZoneApplianceInfoList(acZone, Project.Current).ToList();

            // 位置が取得できない場合
            if (applianceIndex == -1)
            {
                gyokiTargetRectRegion = acZoneShapes.RectRegion;
            }
            // 左端の場合
            else if (applianceIndex == 0)
            {
                // At index 0, the guide spans from the zone's left edge to the left edge of the
                // first appliance in the list.
                ApplianceInfo selectedGyokiInfo = zoneApplianceInfoList.FirstOrDefault();
                // GetApplianceInfoShape returns null when no shape matches floor, zone and Uid,
                // and its RectRegion is then read right away.
                SdoShape appShape = GetApplianceInfoShape(page, floor, acZone, selectedGyokiInfo);
                gyokiTargetRectRegion.X1 = acZoneShapes.RectRegion.X1;
                gyokiTargetRectRegion.X2 = appShape.RectRegion.X1;

                // At index 0 this equals the AC count only when the zone has no AC appliance, so
                // the guide is then treated as the right end.
                if (applianceIndex == zoneApplianceInfoList.Count(info => info.IsAcAppliance))
                {
                    isRightEnd = true;
                }
            }
            // 右端の場合
            else if (applianceIndex == zoneApplianceInfoList.Count)
            {
                // At an index equal to the full count, the guide spans from the last appliance's
                // right edge to the zone's right edge, and it is always the right end.
                ApplianceInfo selectedGyokiInfo = zoneApplianceInfoList.LastOrDefault();
                SdoShape appShape = GetApplianceInfoShape(page, floor, acZone, selectedGyokiInfo);
                gyokiTargetRectRegion.X1 = appShape.RectRegion.X2;
                gyokiTargetRectRegion.X2 = acZoneShapes.RectRegion.X2;
                isRightEnd = true;
            }
            // それ以外
            else
            {
                // 判定は左端の場合と近い
                ApplianceInfo selectedGyokiInfo = zoneApplianceInfoList[applianceIndex - 1];
                SdoShape appShape = GetApplianceInfoShape(page, floor, acZone, selectedGyokiInfo);
                ApplianceInfo selectedGyokiInfoNext = zoneApplianceInfoList[applianceIndex];
                SdoShape appShapeNext = GetApplianceInfoShape(page, floor, acZone, selectedGyokiInfoNext);
                // Any other index spans the gap between appliance index-1 and appliance index. For
                // example, with the second unit ending at X 40 and the third starting at X 50,
                // index 2 gives a guide from X 40 to X 50.
                gyokiTargetRectRegion.X1 = appShape.RectRegion.X2;
                gyokiTargetRectRegion.X2 = appShapeNext.RectRegion.X1;
                // With appliances [AC, AC, heat exchanger], index 2 equals the AC count, so the
                // gap before the heat exchanger is flagged as the right end.
                if (applianceIndex == zoneApplianceInfoList.Count(info => info.IsAcAppliance))
                {
                    isRightEnd = true;
                }
            }

            // 様々な場面で Y が一致するようにしている
            gyokiTargetRectRegion.Y1 = searchRectRegion.Y1;
            gyokiTargetRectRegion.Y2 = searchRectRegion.Y2;

            return gyokiTargetRectRegion;
        }

        /// <summary>
        /// 機器情報Shapeを取得する
        /// </summary>
        /// <param name="page"></param>
        /// <param name="floor"></param>
        /// <param name="acZone"></param>
        /// <param name="applianceInfo"></param>
        /// <returns></returns>
        private SdoShape GetApplianceInfoShape(SdoPage page, Floor floor, AcZone acZone, ApplianceInfo applianceInfo)
        {
            // ApplianceInfo is dereferenced for every non-zone AcShapeTag on the page, so such
            // tags must carry one.
            return page.Shapes.FirstOrDefault(item => item.Tag != null
                    && item.Tag is AcShapeTag
                    && ((AcShapeTag)item.Tag).IsZone == false
                    && ((AcShapeTag)item.Tag).Floor.Uid == floor.Uid
                    && ((AcShapeTag)item.Tag).Zone.Uid == acZone.Uid
                    && ((AcShapeTag)item.Tag).ApplianceInfo.Uid == applianceInfo.Uid);
        }

        /// <summary>
        /// 選択した図形に基づき機器の設置位置を取得する
        /// </summary>
        /// <param name="acZone">号機があるゾーン</param>
        /// <param name="searchAppShapeList">現在いるゾーン内に存在する図形情報</param>
        /// <param name="worldPoint">選択した図形</param>
        public int GetApplianceInstallationPosition(AcZone acZone, IEnumerable<SdoShape> searchAppShapeList, SdoPoint worldPoint)
        {
            // -1 means no position. It is returned when no given shape belongs to the zone, or
            // when the zone has neither an AC appliance nor a heat-exchanger or outdoor-air
            // ventilation unit.
            int applianceIndex = -1;

            Project project = Project.Current;

            // 機器情報一覧
            IEnumerable<ApplianceInfo> applianceList = Logic.AcDiagramDrawing.GetZoneApplianceInfoList(acZone, project);
            // Positions are counted in this AC-only list, so other appliances in the zone never
            // shift the result.
            List<ApplianceInfo> acAppInfoList = applianceList.Where(info => info.IsAcAppliance).ToList();

            // ゾーン内に空調機器がない場合は位置を求めない
            if (acAppInfoList.Any())
            {
                // Every item's Tag is cast to AcShapeTag, so the list may only hold such shapes.
                // The first shape of this zone wins, and that is the leftmost one when the list is
                // sorted by X1.
                SdoShape selectedGyokiShapes = searchAppShapeList.FirstOrDefault(item => ((AcShapeTag)item.Tag).Zone.Uid == acZone.Uid);

                // 位置が取得できない場合
                if (selectedGyokiShapes == null) return applianceIndex;

                // 図形に設定されているタグ
                AcShapeTag selectedGyokiTag = (AcShapeTag)selectedGyokiShapes.Tag;

                //  機器が全熱交などであれば無条件で右端追加
                if (selectedGyokiTag.IsHeatExchangerOrOutdoorAirTreatment == true)
                {
                    // A heat-exchanger or outdoor-air unit under the pointer always puts the new
                    // unit after all AC appliances.
                    applianceIndex = acAppInfoList.Count;
                }
                else
                {
                    // The result is an insertion position in the list of AC appliances only. It is
                    // the selected unit's index when the pointer is left of its right edge, and
                    // the next index when the pointer is right of it. When X equals the right edge
                    // exactly, the unit goes at the end.
                    int selectedGyokiIndex = acAppInfoList.IndexOf(selectedGyokiTag.ApplianceInfo);

                    // 新規場所が左か右かの判定
                    if (worldPoint.X < selectedGyokiShapes.RectRegion.X2)
                    {
                        // For example, with the selected unit at AC index 1 and its right edge at
                        // X 60, a pointer at X 55 gives 1, X 65 gives 2, and X 60 exactly gives
                        // the AC count.
                        applianceIndex = selectedGyokiIndex;
                    }
                    else if (worldPoint.X > selectedGyokiShapes.RectRegion.X2)
                    {
                        // A selected shape whose ApplianceInfo is not in the AC list has IndexOf
                        // -1. A pointer left of its right edge then gives -1, and one right of it
                        // gives 0.
                        applianceIndex = selectedGyokiIndex + 1;
                    }
                    else
                    {
                        applianceIndex = acAppInfoList.Count;
                    }
                }
            }
            else if (applianceList.Any(info => info.IsVAppliance && ApplianceGroup.IsHeatExchangerOrOutdoorAirTreatment(info.SelectionInfo.Group.EqCategoryCode)))
            {
                // ゾーン内に全熱交機器があったら左端に追加
                applianceIndex = 0;
            }

            return applianceIndex;
        }

        /// <summary>
        /// 同じゾーンの図形が複数選択されるのを防ぐ
        /// </summary>
        /// <param name="selectedShapes"></param>
        /// <returns></returns>
        private List<SdoShape> GetUniqueSelectedShapes(IEnumerable<SdoShape> selectedShapes)
        {
            // The result is a new list and is never null. A null or empty input gives an empty
            // list.
            List<SdoShape> selectedShapeList = new List<SdoShape>();

            if (selectedShapes != null)
            {
                if (selectedShapes.Any() == true)
                {
                    // Tagを持っているオブジェクトのみ残す
                    IEnumerable<SdoShape> removedTagNullShapeList = selectedShapes.Where(item => item != null && item.Tag != null);

                    // Input order is kept. For a HashSet input, which copy of a zone survives
                    // depends on the set's enumeration order, while a sorted list keeps its first
                    // copy.
                    foreach (SdoShape shape in removedTagNullShapeList)
                    {
                        object tag = shape.Tag;
                        AcShapeTag acShapeTag = tag as AcShapeTag;

                        if (acShapeTag != null && acShapeTag.IsZone == true)
                        {
                            // Only the first shape of each zone Uid is kept. Appliance and other
                            // tagged shapes are all kept.
                            if (selectedShapeList.Any(item =>
                                item.Tag is AcShapeTag &&
                                ((AcShapeTag)item.Tag).IsZone == true &&
                                ((AcShapeTag)item.Tag).Zone.Uid == acShapeTag.Zone.Uid) == false)
                            {
                                selectedShapeList.Add(shape);
                            }
                        }
                        else
                        {
                            selectedShapeList.Add(shape);
                        }
                    }
                }
            }

            return selectedShapeList;
        }

        /// <summary>
        /// Shapeを上から順に選択するためのソート
        /// </summary>
        /// <param name="selectedShapes"></param>
        /// <returns></returns>
        private List<SdoShape> GetSortSelectedShapes(IEnumerable<SdoShape> selectedShapes)
        {
            List<SdoShape> selectedShapeList = new List<SdoShape>();

            // For example, shapes at (Y1 10, X1 50), (Y1 10, X1 20) and (Y1 5, X1 90) sort to the
            // third, then the second, then the first.
            selectedShapeList = selectedShapes
                                .OrderBy(item => item.RectRegion.Y1)
                                .ThenBy(item => item.RectRegion.X1).ToList();

            // Shapes are sorted top to bottom, then left to right.
            return selectedShapeList;
        }

        /// <summary>
        /// pageのマウスの押された位置を記録
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SdoPageMouseDown(object sender, SdoMouseEventArgs e)
        {
            // The point is stored on every button press, including presses of buttons that
            // SdoPageMouseUp ignores.
            mouseDownPoint.X = e.WorldLocation.X;
            mouseDownPoint.Y = e.WorldLocation.Y;
        }

        /// <summary>
        /// pageのマウスの押された位置とマウスを離した位置を元に図形を選択する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SdoPageMouseUp(object sender, SdoMouseEventArgs e)
        {
            // Only left and right releases change the selection. Other buttons leave it alone.
            if (e.Button == System.Windows.Forms.MouseButtons.Left ||
                e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // マウスの移動位置でドラッグなのか単一クリックなのかを判定
                SdoRectRegion regoin = new SdoRectRegion(mouseDownPoint.X, mouseDownPoint.Y, e.WorldLocation.X, e.WorldLocation.Y);
                SdoPoint point = regoin.ToPoint2();
                // A click is a release at a point that Identical reports as the press point. Any
                // other release makes a rectangle selection.
                bool click = regoin.ToPoint1().Identical(ref point);

                // 選択した機器に右クリックしたらメニューを出すが選択解除しない様に
                // キーボードのshiftとctrlが押されてなかったら現在の選択中アイテムのハイライトを解除
                bool isRemoveSelect = false;
                // A right-click on a shape that is already selected keeps the selection so the
                // context menu acts on it.
                if (this.ActivePageInfo.SelectedShapes != null &&
                    this.ActivePageInfo.SelectedShapes.Count > 0 &&
                    e.Button == System.Windows.Forms.MouseButtons.Right &&
                    click == true)
                {
                    SdoShapeList searchShapeList = this.ActivePageInfo.Page.Shapes.SearchShapeList(regoin);
                    // Only the first tagged shape under the click is checked against the current
                    // selection.
                    SdoShape killTargetShape = searchShapeList.FirstOrDefault(item => null != item.Tag);

                    if (killTargetShape != null)
                    {
                        if (this.ActivePageInfo.SelectedShapes.Contains(killTargetShape) == true)
                        {
                            isRemoveSelect = true;
                        }
                    }
                }

                // Without Shift or Ctrl the old highlight is removed. ChangeNotSelectedColor also
                // empties SelectedShapes.
                if (isRemoveSelect == false && (System.Windows.Forms.Control.ModifierKeys & (System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control)) == 0)
                {
                    // When Shift or Ctrl is held, or an already selected shape is right-clicked,
                    // the old selection stays painted and stays in SelectedShapes while
                    // CreateSelectedShapes runs.
                    ChangeNotSelectedColor(this.ActivePageInfo.SelectedShapes);
                }

                HashSet<SdoShape> scSelectedReset = new HashSet<SdoShape>();
                // CreateSelectedShapes fills scSelectedReset with shapes to lose their highlight,
                // so it must be recoloured after the new selection is painted.
                this.ActivePageInfo.SelectedShapes = DrawingTools.CreateSelectedShapes(this.ActivePageInfo, regoin, scSelectedReset, AcDiagramDrawing.CanAcSelectShape);

                ChangeSelectedColor(this.ActivePageInfo.SelectedShapes);
                ChangeNotSelectedColor(scSelectedReset);

                // The page is drawn after all colour changes, so one repaint shows them together.
                this.ActivePageInfo.Page.Draw();

                // The event is raised after drawing, so listeners act on a selection that is
                // already painted.
                this.ExecuteOnObjectSelected();

                // Commands whose state depends on the selection are asked to re-evaluate.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// 選択項目が変更された時に、それをユーザーに通知する。
        /// </summary>
        /// <param name="e"></param>
        protected void OnObjectSelected(DrawingObjectSelectedEventArgs e)
        {
            // The null check skips raising the event when no handler is attached.
            if (ObjectSelected != null)
            {
                ObjectSelected(this, e);
            }
        }

        #endregion

        #region 変更
        public bool AcAppChangeCanExecuted()
        {
            // For example, one outdoor unit with selection data enables the command in any system,
            // while one indoor unit enables it only in a multi-type system.
            bool isCanExecuteAcAppChange = false;
            if (Project.IsCurrent &&
                this.ActivePageInfo != null)
            {
                var selectedShapes = this.ActivePageInfo.SelectedShapes;

                // Exactly one selected shape is required. Two or more shapes disable the command.
                if (selectedShapes != null &&
                    selectedShapes.Count == 1)
                {
                    AcOutdoorShapeTag outdoorShapeTag = selectedShapes.Where(item => item.Tag != null && item.Tag is AcOutdoorShapeTag)
                                                                    .Select(item => (AcOutdoorShapeTag)item.Tag)
                                                                    .FirstOrDefault();

                    // An outdoor unit qualifies whenever its ApplianceInfo has selection data.
                    if (outdoorShapeTag?.ApplianceInfo?.SelectionInfo != null)
                    {
                        isCanExecuteAcAppChange = true;
                    }
                    else
                    {
                        // Only ordinary indoor appliances are considered here. Zones and
                        // heat-exchanger or outdoor-air shapes are filtered out.
                        AcShapeTag indoorShapeTag = selectedShapes.Where(item => item.Tag != null && item.Tag is AcShapeTag)
                                                                .Select(item => (AcShapeTag)item.Tag)
                                                                .Where(item => item.IsZone == false && item.IsHeatExchangerOrOutdoorAirTreatment == false)
                                                                .FirstOrDefault();

                        if (indoorShapeTag?.ApplianceInfo?.SelectionInfo != null )
                        {
                            // An indoor unit can be changed only in a multi-type system. An
                            // outdoor unit with selection data can always be changed.
                            if (Project.Current.AcContainer.ActiveSystem.IsOutdoorApplianceMultiType.GetValueOrDefault())
                            {
                                // GetValueOrDefault treats an unset multi-type flag as false,
                                // which leaves the command disabled for indoor units.
                                isCanExecuteAcAppChange = true;
                            }
                        }
                    }
                }
            }

            return isCanExecuteAcAppChange;
        }

        public void AcAppChangeExecuted()
        {
            //選択した機械を変数に格納
            ApplianceInfo selectApp = null;
            // toApp stays null for multi-type systems and is set only for package systems.
            ApplianceInfo toApp = null;
            string displayList = null;

            //選択が1つであることが前提
            AcShapeTag selectedIndoorAcShapeTag = this.ActivePageInfo.SelectedShapes
                .Where(item => item.Tag != null && item.Tag is AcShapeTag)
                .Select(item => (AcShapeTag)item.Tag)
                .Where(item => item.IsZone == false && item.IsHeatExchangerOrOutdoorAirTreatment == false)
                .FirstOrDefault();

            ApplianceInfo selectApplianceInfo = null;
            // An indoor unit takes precedence. Otherwise the selection must hold an outdoor unit,
            // as AcAppChangeCanExecuted requires.
            if (selectedIndoorAcShapeTag != null)
            {
                selectApplianceInfo = selectedIndoorAcShapeTag.ApplianceInfo; ;
            }
            else
            {
                AcOutdoorShapeTag selectedOutDoorAcShapeTag = this.ActivePageInfo.SelectedShapes
                                                                                .Where(item => item.Tag != null && item.Tag is AcOutdoorShapeTag)
                                                                                .Select(item => (AcOutdoorShapeTag)item.Tag)
                                                                                .FirstOrDefault();

                selectApplianceInfo = selectedOutDoorAcShapeTag.ApplianceInfo;
            }

            // 機器系統ごとに処理を分ける
            if (Project.Current.AcContainer.ActiveSystem.IsOutdoorApplianceMultiType.GetValueOrDefault())
            {
                // 複数系統
                selectApp = selectApplianceInfo;
                // In a multi-type system the selected unit is both the source and the list key.
                displayList = selectApplianceInfo.Spec.Key;
            }
            else if (Project.Current.AcContainer.ActiveSystem.IsOutdoorAppliancePackageType.GetValueOrDefault())
            {
                //パッケージ系統
                try
                {
                    // 候補は系統内で最初の空調機器
                    var outdoorApplianceInfos = Project.Current.ApplianceContainer.ZoneApps
                                                                                .Where(zoneApp => zoneApp.SystemUid == Project.Current.AcContainer.ActiveSystem.Uid)
                                                                                .SelectMany(zoneApp => zoneApp.Infos)
                                                                                .Where(info => info.IsAcAppliance);
                    // The first AC appliance found in any zone of the active system becomes the
                    // source, and the selected unit becomes the target.
                    var outDoorApp = outdoorApplianceInfos.FirstOrDefault();
                    // When no AC appliance exists, outDoorApp is null and this line throws. The
                    // empty catch then leaves selectApp, toApp and displayList all null.
                    selectApp = outDoorApp.ApplianceInfo;
                    toApp = selectApplianceInfo;
                    displayList = selectApplianceInfo.Spec.Key;
                }
                catch
                { 
                }
            }
            
            //機器変更画面の表示
            Command.ViewCommands.ShowAcAppChangeView(selectApp, toApp, displayList);
        }
        #endregion

        #region ユーザー機器作成
        /// <summary>
        /// 空調機器選定ユーザー機器登録可否判定
        /// </summary>
        /// <returns></returns>
        public bool AddUserAcApplianceCanExecuted()
        {
            // This is the same test as AcAppChangeCanExecuted, except that an indoor unit with
            // selection data qualifies in any system type.
            bool isCanExecuteAcApp = false;
            if (Project.IsCurrent &&
                this.ActivePageInfo != null)
            {
                var selectedShapes = this.ActivePageInfo.SelectedShapes;

                if (selectedShapes != null &&
                    selectedShapes.Count == 1)
                {
                    AcOutdoorShapeTag outdoorShapeTag = selectedShapes.Where(item => item.Tag != null && item.Tag is AcOutdoorShapeTag)
                                                                    .Select(item => (AcOutdoorShapeTag)item.Tag)
                                                                    .FirstOrDefault();

                    if (outdoorShapeTag?.ApplianceInfo?.SelectionInfo != null)
                    {
                        isCanExecuteAcApp = true;
                    }
                    else
                    {
                        AcShapeTag indoorShapeTag = selectedShapes.Where(item => item.Tag != null && item.Tag is AcShapeTag)
                                                                .Select(item => (AcShapeTag)item.Tag)
                                                                .Where(item => item.IsZone == false && item.IsHeatExchangerOrOutdoorAirTreatment == false)
                                                                .FirstOrDefault();

                        if (indoorShapeTag?.ApplianceInfo?.SelectionInfo != null)
                        {
                            isCanExecuteAcApp = true;
                        }
                    }
                }
            }

            return isCanExecuteAcApp;
        }

        /// <summary>
        /// 空調機器選定ユーザー機器登録処理
        /// </summary>
        public void AddUserAcApplianceViewExecute()
        {
            // Indoor units take precedence. Otherwise an outdoor unit must be selected, as
            // AddUserAcApplianceCanExecuted requires.
            AcShapeTag indoorShapeTag = this.ActivePageInfo.SelectedShapes
                                                            .Where(item => item.Tag != null && item.Tag is AcShapeTag)
                                                            .Select(item => (AcShapeTag)item.Tag)
                                                            .Where(item => item.IsZone == false && item.IsHeatExchangerOrOutdoorAirTreatment == false)
                                                            .FirstOrDefault();

            ApplianceInfo applianceInfo = null;
            if (indoorShapeTag != null)
            {
                applianceInfo = indoorShapeTag.ApplianceInfo;
            }
            else
            {
                AcOutdoorShapeTag outdoorShapeTag = this.ActivePageInfo.SelectedShapes
                                                            .Where(item => item.Tag != null && item.Tag is AcOutdoorShapeTag)
                                                            .Select(item => (AcOutdoorShapeTag)item.Tag)
                                                            .FirstOrDefault();

                applianceInfo = outdoorShapeTag.ApplianceInfo;
            }

            // Without selection data nothing happens and no message appears. The same holds when
            // neither system type flag is set.
            if (applianceInfo?.SelectionInfo != null)
            {
                // Multi-type systems register one unit. Package systems register an outdoor and
                // indoor pair.
                if (Project.Current.AcContainer.ActiveSystem.IsOutdoorApplianceMultiType.GetValueOrDefault())
                {//複数系
                    // ユーザー機器重複可否
                    if (UserEqTools.CheckDuplication(MasterData.Current.EqData, applianceInfo))
                    {
                        // 表示
                        if (ShowMessage("選択した機器をユーザー機器として登録します。", "空調機器選定", MessageBoxButton.YesNo, MessageBoxImage.Information) ==
                            MessageBoxResult.Yes)
                        {
                            // The spec list is built only after the user confirms. Answering No
                            // shows nothing further.
                            IList<ApplianceSpec> applianceSpecList = UserEqTools.GetApplianceSpecs(MasterData.Current.EqData, applianceInfo);
                            // The first argument tells the dialog whether the unit belongs to an
                            // outdoor category.
                            MasterDataCommands.ShowUserAcMultiApplianceDialogView(ApplianceGroup.IsAcOutdoorAppliance(applianceInfo.SelectionInfo.Group.EqCategoryCode), applianceInfo, applianceSpecList);
                        }
                    }
                    else
                    {
                        // 重複した場合のメッセージ出力
                        ShowMessage("既に同じ名称の機器が登録されているため追加できません。", "空調系統図", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
                else if (Project.Current.AcContainer.ActiveSystem.IsOutdoorAppliancePackageType.GetValueOrDefault())
                {//パッケージ系
                    // The package branch needs both halves of an outdoor and indoor pair. A unit
                    // that is in neither category leaves both halves null.
                    ApplianceInfo outApplianceSelectionInfo = null;
                    ApplianceInfo inApplianceSelectionInfo = null;

                    if (ApplianceGroup.IsAcOutdoorAppliance(applianceInfo.SelectionInfo.Group.EqCategoryCode))
                    {
                        outApplianceSelectionInfo = applianceInfo;

                        var inAppliance = Project.Current.ApplianceContainer.ZoneApps
                                                        .Where(item => item.SystemUid == Project.Current.AcContainer.ActiveSystem.Uid)
                                                        .SelectMany(item=>item.Infos)
                                                        .Where(info => info.IsAcAppliance && !info.IsAcAddedAppliance)
                                                        .FirstOrDefault();

                        // For an outdoor unit, the partner is the first AC appliance in the system
                        // that is not marked as added.
                        if (inAppliance?.ApplianceInfo != null)
                        {
                            inApplianceSelectionInfo = inAppliance.ApplianceInfo;
                        }
                    }
                    else if (ApplianceGroup.IsAcIndoorAppliance(applianceInfo.SelectionInfo.Group.EqCategoryCode))
                    {
                        inApplianceSelectionInfo = applianceInfo;

                        // The indoor unit's ZoneAppliance is found by its ApplianceInfoUid in any
                        // zone. That ZoneAppliance's System then supplies the outdoor partner.
                        var outAppliance = Project.Current.ApplianceContainer.ZoneApps
                                                            .Where(info => info.Infos.Any(item => item.ApplianceInfoUid == applianceInfo.Uid))
                                                            .FirstOrDefault();

                        if (outAppliance != null)
                        {
                            //複数登録された場合は最初の室外機を優先
                            outApplianceSelectionInfo = outAppliance.System.OutdoorApplianceInfoList.Where(item => !item.IsAcAddedAppliance).FirstOrDefault();
                        }
                    }

                    // If either side of the pair is missing, nothing happens and no message is
                    // shown.
                    if (outApplianceSelectionInfo != null &&
                        inApplianceSelectionInfo != null)
                    {
                        // Both units must give the same IntegrationRegistration string, and two
                        // null strings count as equal and pass.
                        string outAppRegString = outApplianceSelectionInfo.Spec.GetStringValue(ApplianceSpecItemKeys.IntegrationRegistration);
                        string inAppRegString = inApplianceSelectionInfo.Spec.GetStringValue(ApplianceSpecItemKeys.IntegrationRegistration);

                        //室内機・室外機の組合せ型式が異なっていれば、登録させない
                        if (outAppRegString != inAppRegString)
                        {
                            ShowMessage("室外機と室内機のセット型番が異なるため、ユーザー機器登録できません。\nセット型番を見直してください。", "空調機器選定", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        else
                        {
                            // ユーザー機器重複可否
                            if (UserEqTools.CheckAcPackageDuplication(MasterData.Current.EqData, outApplianceSelectionInfo) ||
                                UserEqTools.CheckAcPackageDuplication(MasterData.Current.EqData, inApplianceSelectionInfo))
                            {
                                if (ShowMessage("選択した機器をユーザー機器として登録します。", "空調系統図", MessageBoxButton.YesNo, MessageBoxImage.Information) ==
                                               MessageBoxResult.Yes)
                                {
                                    // セット仕様リストを取得する。
                                    var applianceSpecs = UserEqTools.GetAcPackageApplianceSpecs(MasterData.Current.EqData, outApplianceSelectionInfo, inApplianceSelectionInfo);
                                    MasterDataCommands.ShowUserAcPackageApplianceDialogView(outApplianceSelectionInfo, inApplianceSelectionInfo, applianceSpecs);
                                }
                            }
                            else
                            {
                                // 重複した場合のメッセージ出力
                                ShowMessage("既に同じ名称の機器が登録されているため追加できません。", "空調系統図", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }

                        }
                    }
                }
            }
        }
        #endregion

        #region 削除

        /// <summary>
        /// 削除の実行可否を決定します。
        /// </summary>
        public bool DeleteCanExecute()
        {
            // For example, a zone plus a heat exchanger enables delete through the zone, while
            // heat exchangers alone do not.
            bool canExecute = false;

            if (Project.IsCurrent)
            {
                DrawingPageInfo pageInfo = this.ActivePageInfo;

                if (pageInfo != null)
                {
                    var selectedShapes = pageInfo.SelectedShapes;
                    if (selectedShapes != null && selectedShapes.Count > 0)
                    {
                        // With an outdoor unit in the selection, delete is disabled.
                        if (!selectedShapes.Any(item => item.Tag != null && item.Tag is AcOutdoorShapeTag))
                        {
                            // Every tagged shape is cast to AcShapeTag, so any other tag type
                            // throws here.
                            var tags = selectedShapes
                                .Where(item => item.Tag != null)
                                .Select(item => (AcShapeTag)item.Tag);

                            // ゾーンの削除可能はあるか
                            if (tags.Any(tag => tag.IsZone))
                            {
                                canExecute = true;
                            }

                            // 機器の削除可能はあるか
                            else if(tags.Any(tag => !tag.IsHeatExchangerOrOutdoorAirTreatment))
                            {
                                canExecute = true;
                            }
                        }
                    }
                }
            }

            return canExecute;
        }

        /// <summary>
        /// 削除を行います。
        /// </summary>
        // 注: 選択図形が全熱交室内機だった場合も対応
        public void DeleteExecuted()
        {
            // A zone drawn on several floors appears once, so it is deleted once.
            var selectedShapes = GetUniqueSelectedShapes(this.ActivePageInfo.SelectedShapes);

            if (selectedShapes != null && selectedShapes.Count > 0)
            {
                // 一時的にメモリ上で処理を行って、最後に各コレクションを更新し、変更通知イベントを後からまとめて流す。
                Project project = Project.Current;
                // All deletions share one undo record. Update runs before EndRecord so the refresh
                // lands in the same record.
                var record = project.DoRecordServer.BeginRecord("空調機器選定: オブジェクト削除");

                foreach (SdoShape shape in selectedShapes)
                {
                    // The cast relies on DeleteCanExecute having excluded outdoor units.
                    // GetUniqueSelectedShapes has already dropped untagged shapes.
                    AcShapeTag tag = (AcShapeTag)shape.Tag;

                    if (tag.IsZone == true)
                    {
                        // ゾーンを削除する
                        AcDiagramDrawing.DeleteZone(tag.Zone, project);
                    }
                    else if (tag.IsHeatExchangerOrOutdoorAirTreatment == false)
                    {
                        // 機器を削除する
                        // 選択図形が全熱交室内機の場合、機器は削除しない。
                        AcDiagramDrawing.DeleteAppliance(tag.Zone, tag.ApplianceInfo, project);
                    }
                }

                project.Update();
                project.DoRecordServer.EndRecord(record);
                // OnBindReset runs only after the undo record is closed, so bindings read the
                // updated project.
                this.OnBindReset();
            }
        }

        #endregion

        #region 空調コマンド

        #region 天井非表示コマンド

        /// <summary>
        /// 天井表示の実行可否を決定します。
        /// </summary>
        public bool ShowCeilingCanExecute()
        {
            // Show is enabled when some selected zone has IsCeiling false, that is, when showing
            // would change at least one zone.
            return CanExecuteChangeCeilingState(false);
        }

        /// <summary>
        /// 天井を表示にします。
        /// </summary>
        public void ShowCeilingExecuted()
        {
            // Every selected zone gets IsCeiling true, and appliance shapes are ignored.
            ChangeCeilingState(true);
        }

        /// <summary>
        /// 天井非表示の実行可否を決定します。
        /// </summary>
        public bool HideCeilingCanExecute()
        {
            // Hide is enabled when some selected zone currently has IsCeiling true.
            return CanExecuteChangeCeilingState(true);
        }

        /// <summary>
        /// 天井を非表示に設定します。
        /// </summary>
        public void HideCeilingExecuted()
        {
            ChangeCeilingState(false);
        }

        #endregion

        #region 移動コマンド

        /// <summary>
        /// 左へ移動可能かどうかを返します。
        /// </summary>
        public bool MoveToLeftCanExecute()
        {
            // A left move passes true. Zones and appliances share this one check.
            return CanExecuteMoveObject(true);
        }

        /// <summary>
        /// オブジェクトを左へ移動します。
        /// </summary>
        public void MoveToLeftExecuted()
        {
            MoveObject(true);
        }

        /// <summary>
        /// 右へ移動可能かどうかを返します。
        /// </summary>
        public bool MoveToRightCanExecute()
        {
            return CanExecuteMoveObject(false);
        }

        /// <summary>
        /// オブジェクトを右へ移動します。
        /// </summary>
        public void MoveToRightExecuted()
        {
            MoveObject(false);
        }

        #endregion

        /// <summary>
        /// 全体表示が可能かどうかを返します。
        /// </summary>
        public bool ZoomAllCanExecute()
        {
            // Only an active page is needed. Neither the project flag nor the selection is
            // checked.
            bool canExecute = false;

            if (this.ActivePageInfo != null)
            {
                canExecute = true;
            }

            return canExecute;
        }

        /// <summary>
        /// 全体表示を行います。
        /// </summary>
        public void ZoomAllExecuted()
        {
            DrawingPageInfo pageInfo = this.ActivePageInfo;

            if (pageInfo != null)
            {
                pageInfo.Page.ZoomAll();
                // OnBindReset follows the zoom so that bound values are read again.
                this.OnBindReset();
            }
        }

        #region 設置場所の変更

        /// <summary>
        /// 設置位置の変更が可能かどうかを返します。
        /// </summary>
        public bool IndoorLocationTypeCanExecute()
        {
            // The command is enabled when at least one selected shape is an ordinary appliance,
            // whatever its current location type. A selected outdoor unit disables it.
            bool canExecute = false;

            if (Project.IsCurrent == true)
            {
                DrawingPageInfo pageInfo = this.ActivePageInfo;

                if (pageInfo != null)
                {
                    var selectedShapes = pageInfo.SelectedShapes;

                    if (selectedShapes != null && selectedShapes.Count > 0)
                    {
                        if (selectedShapes.Any(item => item.Tag != null && item.Tag is AcOutdoorShapeTag) == false)
                        {
                            // The cast to AcShapeTag relies on outdoor units having been excluded
                            // just above.
                            var acShapeTags = selectedShapes
                                .Where(item => item.Tag != null)
                                .Select(item => (AcShapeTag)item.Tag);

                            if (acShapeTags.Any(tag => tag.IsZone == false && tag.IsHeatExchangerOrOutdoorAirTreatment == false))
                            {
                                canExecute = true;
                            }
                        }
                    }
                }
            }

            return canExecute;
        }

        /// <summary>
        /// 天井への設置位置の変更を行います。
        /// </summary>
        public void IndoorLocationTypeCeilingExecuted()
        {
            // ChangeIndoorLocationType already calls OnBindReset when something is selected, so
            // this adds a second reset.
            this.ChangeIndoorLocationType(EqDataConstants.AcIndoorLocationTypes.Ceiling);
            this.OnBindReset();
        }

        /// <summary>
        /// 壁付への設置位置の変更を行います。
        /// </summary>
        public void IndoorLocationTypeWallExecuted()
        {
            this.ChangeIndoorLocationType(EqDataConstants.AcIndoorLocationTypes.Wall);
            this.OnBindReset();
        }

        /// <summary>
        /// 床置への設置位置の変更を行います。
        /// </summary>
        public void IndoorLocationTypeFloorExecuted()
        {
            this.ChangeIndoorLocationType(EqDataConstants.AcIndoorLocationTypes.Floor);
            this.OnBindReset();
        }

        #endregion

        #region ゾーン結合の変更

        /// <summary>
        /// ゾーン結合が可能かどうかを返します。
        /// </summary>
        /// <remarks>
        /// エンジニアビューから開始した選定の場合、指定ゾーン範囲が先に決まっていて、ゾーンの増減操作を行うと不具合が発生すると想定されるため、
        /// 代わりにゾーンの結合コマンドと結合解除コマンドで統合する。
        /// </remarks>
        public bool JoinZoneCanExecute()
        {
            bool canExecute = false;

            if (Project.IsCurrent == true)
            {
                DrawingPageInfo pageInfo = this.ActivePageInfo;

                if (pageInfo != null)
                {
                    // This is checked after removing duplicates, so two floors of one zone do not
                    // count as two zones.
                    var selectedShapes = this.GetUniqueSelectedShapes(pageInfo.SelectedShapes);

                    if (selectedShapes != null && selectedShapes.Count > 0)
                    {
                        if (selectedShapes.Any(item => item.Tag != null && item.Tag is AcOutdoorShapeTag) == false)
                        {
                            // Appliance shapes are dropped here, so two distinct zones must
                            // remain. One zone plus appliances is not enough.
                            var acShapeTags = selectedShapes.Select(item => (AcShapeTag)item.Tag).Where(item => item.IsZone == true);

                            if (acShapeTags.Count() > 1)
                            {
                                HashSet<int> floorIndices = new HashSet<int>();

                                foreach (var selectedTag in acShapeTags)
                                {
                                    var rooms = Project.Current.AcContainer.Rooms
                                        .Where(item => item.ZoneUid == selectedTag.Zone.Uid);

                                    // One room not air-conditioned blocks the join.
                                    if (rooms.Any(item => item.Room.IsAirCondition == false))
                                    {
                                        // エラー：ゾーン内に対象外の室がある。
                                        return false;
                                    }

                                    foreach (var room in rooms)
                                    {
                                        // A floor missing from FloorContainer gives -1 and is left
                                        // out of the contiguity check.
                                        int floorIndex = Project.Current.FloorContainer.Items.IndexOf(room.Room.Floor);

                                        if (0 <= floorIndex)
                                        {
                                            floorIndices.Add(floorIndex);
                                        }
                                    }
                                }

                                // Floor indices from all selected zones are pooled. For example,
                                // zone A on floors 1 and 2 with zone B on floor 3 passes, and a
                                // zone with no rooms contributes nothing.
                                int[] floorIndexSort = floorIndices.OrderBy(idx => idx).ToArray();
                                // Sorted floor indices must be consecutive. Each step is compared
                                // with the previous one: {2, 3, 4} gives differences 1, 1 and
                                // passes, while {2, 4} gives 2 and fails. With only one floor,
                                // Skip(1) is empty and All returns true.
                                if (floorIndexSort.Skip(1).Select((value, index) => value - floorIndexSort[index]).All(diff => diff == 1) == false)
                                {
                                    // エラー：飛び階。
                                    return false;
                                }

                                canExecute = true;
                            }
                        }
                    }
                }
            }

            return canExecute;
        }

        /// <summary>
        /// ゾーン結合を行います。
        /// </summary>
        public void JoinZoneExecuted()
        {
            // The first zone in top-to-bottom, left-to-right order becomes the surviving zone.
            var selectedShapes = GetSortSelectedShapes(this.ActivePageInfo.SelectedShapes);

            // 一時的にメモリ上で処理を行って、最後に各コレクションを更新し、変更通知イベントを後からまとめて流す。
            Project project = Project.Current;
            var record = project.DoRecordServer.BeginRecord("空調機器選定: 空調ゾーンの結合");

            AcZone mergedAcZone = null;
            // This placeholder is replaced by the surviving zone's ZoneAppliance as soon as the
            // first zone is seen.
            ZoneAppliance mergedZoneApp = new ZoneAppliance();

            // The sorted list goes through GetUniqueSelectedShapes, which keeps order. The kept
            // copy of each zone is therefore the one with the smallest Y1, then X1.
            foreach (SdoShape shape in GetUniqueSelectedShapes(selectedShapes))
            {
                AcShapeTag shapeTag = (AcShapeTag)shape.Tag;
                if (shapeTag.IsZone == true)
                {
                    if (mergedAcZone == null)
                    {
                        mergedAcZone = shapeTag.Zone;
                        // The surviving zone's ZoneAppliance gets the other zones' appliances
                        // appended in that order.
                        mergedZoneApp = project.ApplianceContainer.ZoneApps[mergedAcZone.Uid];

                        // The selection is reduced to the surviving zone so the event that follows
                        // reports it.
                        this.ActivePageInfo.SelectedShapes.Clear();                      // ゾーン統合の時は空調機器選定選択状態を削除する
                        this.ActivePageInfo.SelectedShapes.Add(shape);
                    }
                    else
                    {
                        // When a merged zone has no ZoneAppliance entry, only its rooms and its
                        // name are carried over.
                        var zoneApp = project.ApplianceContainer.ZoneApps[shapeTag.Zone.Uid];
                        if (zoneApp != null)
                        {
                            // For example, a surviving zone holding [u1] and a merged zone holding
                            // [u2, u3] ends with [u1, u2, u3].
                            mergedZoneApp.Infos.AddRange(zoneApp.Infos);
                        }

                        foreach (var room in project.AcContainer.Rooms.Where(item => item.ZoneUid == shapeTag.Zone.Uid))
                        {
                            room.ZoneUid = mergedAcZone.Uid;
                        }

                        // 名称が直接入力されていないゾーンの場合、削除が行われるゾーンに直接入力の名称が設定されている時は代入する。
                        if (!mergedAcZone.IsNameDirectInput &&
                            shapeTag.Zone.IsNameDirectInput)
                        {
                            mergedAcZone.IsNameDirectInput = true;
                            // A typed name wins over a generated one. The surviving zone keeps its
                            // own typed name if it has one, even when later zones have typed names
                            // too.
                            mergedAcZone.Name = shapeTag.Zone.Name;
                        }

                        // ゾーンを削除する
                        AcDiagramDrawing.DeleteZone(shapeTag.Zone, project);
                    }
                }
            }

            project.Update();
            project.DoRecordServer.EndRecord(record);
            this.OnBindReset();
            // ゾーン結合の時は空調機器選定選択状態にする
            this.ExecuteOnObjectSelected();
        }

        public bool UnjoinZoneCanExecute()
        {
            // The command is enabled only when every selected zone has at least two rooms, all of
            // them air-conditioned. Appliance shapes in the selection are not checked.
            bool canExecute = false;

            if (Project.IsCurrent == true)
            {
                DrawingPageInfo pageInfo = this.ActivePageInfo;

                if (pageInfo != null)
                {
                    var selectedShapes = pageInfo.SelectedShapes;

                    if (selectedShapes != null && selectedShapes.Count > 0)
                    {
                        if (selectedShapes.Any(item => item.Tag != null && item.Tag is AcOutdoorShapeTag) == false)
                        {
                            // The cast to AcShapeTag relies on outdoor units having been excluded
                            // just above.
                            var tags = selectedShapes
                                .Where(item => item.Tag != null)
                                .Select(item => (AcShapeTag)item.Tag);

                            if (tags.Any(tag => tag.IsZone == true))
                            {
                                foreach (var selectedTag in tags)
                                {
                                    if (selectedTag.IsZone)
                                    {
                                        var rooms = Project.Current.AcContainer.Rooms
                                                    .Where(item => item.ZoneUid == selectedTag.Zone.Uid);

                                        // A zone with one room or none cannot be split.
                                        if (rooms.Count() <= 1)
                                        {
                                            // エラー：解除できないゾーンが存在する
                                            return false;
                                        }

                                        if (rooms.Any(item => item.Room.IsAirCondition == false))
                                        {
                                            // エラー：ゾーン内に対象外の室がある。
                                            return false;
                                        }
                                    }
                                }

                                canExecute = true;
                            }
                        }
                    }
                }
            }

            return canExecute;
        }

        public void UnjoinZoneExecuted()
        {
            // The selection is copied to a list first, because the set is cleared and refilled
            // while the copy is walked.
            var selectedShapes = this.ActivePageInfo.SelectedShapes.ToList();

            // 一時的にメモリ上で処理を行って、最後に各コレクションを更新し、変更通知イベントを後からまとめて流す。
            Project project = Project.Current;
            var record = project.DoRecordServer.BeginRecord("空調機器選定: 空調ゾーン結合の解除");

            this.ActivePageInfo.SelectedShapes.Clear();

            for (int i = 0; i < selectedShapes.Count; i++)
            {
                AcShapeTag tag = (AcShapeTag)selectedShapes[i].Tag;

                if (tag.IsZone)
                {
                    var rooms = AcContainer.GetAcZoneRooms(project, tag.Zone.Uid);

                    if (rooms.Any())
                    {
                        var baseFloor = AcZone.GetZoneBottomFloor(project, tag.Zone.Uid);

                        // The room on the zone's bottom floor keeps the original zone. When no
                        // bottom floor is found, the first room does.
                        var baseArc = (baseFloor == null)
                                ? rooms.FirstOrDefault()
                                : rooms.FirstOrDefault(item => item.Room.FloorUid == baseFloor.Uid);

                        // The system comes from the base room's zone, which is the zone being
                        // split, so that zone must be in Zones.
                        var systemUid = project.AcContainer.Zones.TryItem(baseArc.ZoneUid).SystemUid;

                        // For example, room r1 on the base floor and rooms r2 and r3 elsewhere
                        // leave r1 in the original zone and move r2 and r3 into two new zones, one
                        // each.
                        foreach (var dispArc in rooms)
                        {
                            if (dispArc.Uid != baseArc.Uid)
                            {
                                // Every other room gets a new zone in the same system, with a
                                // matching ZoneAppliance and no appliances.
                                var acZone = new AcZone() { SystemUid = systemUid };
                                project.AcContainer.Zones.Add(acZone);
                                // AddZoneAppliance ties the new entry to the active system, while
                                // the zone itself takes the split zone's system.
                                this.AddZoneAppliance(acZone.Uid);

                                dispArc.ZoneUid = acZone.Uid;
                            }
                        }

                        // Only zones that had rooms stay selected.
                        this.ActivePageInfo.SelectedShapes.Add(selectedShapes[i]);
                    }
                }
            }

            project.Update();
            project.DoRecordServer.EndRecord(record);
            this.OnBindReset();
            // ゾーン結合の時は空調機器選定選択状態にする
            this.ExecuteOnObjectSelected();
        }

        #endregion

        #endregion

        #region 空調コマンドの操作

        /// <summary>
        /// 天井表示に関するコマンドが実行できるかどうかを、選択項目から決定します。
        /// </summary>
        /// <param name="isCeiling">実行可否を調べる天井操作の種類。true は「天井を表示にする」操作、false は「天井を非表示にする」操作を表します。</param>
        private bool CanExecuteChangeCeilingState(bool isCeiling)
        {
            bool canExecute = false;

            if (Project.IsCurrent == true)
            {
                DrawingPageInfo pageInfo = this.ActivePageInfo;

                if (pageInfo != null)
                {
                    var selectedShapes = pageInfo.SelectedShapes;

                    if (selectedShapes != null && selectedShapes.Count > 0)
                    {
                        if (selectedShapes.Any(item => item.Tag != null && item.Tag is AcOutdoorShapeTag) == false)
                        {
                            // The cast to AcShapeTag relies on outdoor units having been excluded
                            // just above.
                            var tags = selectedShapes
                                .Where(item => item.Tag != null)
                                .Select(item => (AcShapeTag)item.Tag);

                            // Despite the parameter text, this is true when some selected zone's
                            // IsCeiling already equals isCeiling. Show passes false and Hide
                            // passes true.
                            canExecute = tags.Any(tag => tag.IsZone == true && tag.Zone.IsCeiling == isCeiling);
                        }
                    }
                }
            }

            return canExecute;
        }

        /// <summary>
        /// 天井表示に関する操作を行います。
        /// </summary>
        /// <param name="isCeiling">実行可否を調べる天井操作の種類。true は「天井を表示にする」操作、false は「天井を非表示にする」操作を表します。</param>
        private void ChangeCeilingState(bool isCeiling)
        {
            var selectedShapes = this.ActivePageInfo.SelectedShapes;

            if (selectedShapes != null && selectedShapes.Count > 0)
            {
                // 一時的にメモリ上で処理を行って、最後に各コレクションを更新し、変更通知イベントを後からまとめて流す。
                Project project = Project.Current;
                // The undo label follows the direction of the change.
                string message = (isCeiling == true) ? "空調機器選定: 天井の表示" : "空調機器選定: 天井の非表示";
                var record = project.DoRecordServer.BeginRecord(message);

                foreach (SdoShape shape in selectedShapes)
                {
                    AcShapeTag tag = (AcShapeTag)shape.Tag;

                    // Appliance shapes in the selection are left unchanged.
                    if (tag.IsZone == true)
                    {
                        tag.Zone.IsCeiling = isCeiling;
                    }
                }

                project.Update();
                project.DoRecordServer.EndRecord(record);
                this.OnBindReset();
            }
        }

        /// <summary>
        /// 移動に関するコマンドが実行できるかどうかを、選択項目から決定します。
        /// </summary>
        /// <param name="isLeft">実行可否を調べる移動処理の種類。true は「左へ移動する」処理、false は「右へ移動する」処理を表します。</param>
        private bool CanExecuteMoveObject(bool isLeft)
        {
            bool canExecute = false;

            if (Project.IsCurrent == true)
            {
                DrawingPageInfo pageInfo = this.ActivePageInfo;

                if (pageInfo != null)
                {
                    var selectedShapes = pageInfo.SelectedShapes;

                    if (selectedShapes != null && selectedShapes.Count > 0)
                    {
                        if (selectedShapes.Any(item => item.Tag != null && item.Tag is AcOutdoorShapeTag) == false)
                        {
                            bool zone = selectedShapes.Any(item => item.Tag != null && item.Tag is AcShapeTag && ((AcShapeTag)item.Tag).IsZone);
                            bool appliance = selectedShapes.Any(item => item.Tag != null && item.Tag is AcShapeTag && !((AcShapeTag)item.Tag).IsZone);

                            // Zones take precedence. If any zone is selected, only the zones
                            // decide and the appliances are ignored.
                            if (zone == true)
                            {
                                var zoneShapes = selectedShapes.Where(item => item.Tag != null && item.Tag is AcShapeTag && ((AcShapeTag)item.Tag).IsZone == true);

                                if (zoneShapes.Count() > 0)
                                {
                                    canExecute = this.CanMoveZone(zoneShapes, isLeft);
                                }
                            }
                            else if (zone == false && appliance == true)
                            {
                                // Heat-exchanger and outdoor-air shapes are filtered out, so a
                                // selection holding only those gives false.
                                var applianceShapes = selectedShapes.Where(item => item.Tag != null
                                                                                && item.Tag is AcShapeTag
                                                                                && ((AcShapeTag)item.Tag).IsZone == false
                                                                                && ((AcShapeTag)item.Tag).IsHeatExchangerOrOutdoorAirTreatment == false);

                                if (applianceShapes.Count() > 0)
                                {
                                    canExecute = this.CanMoveAppliance(applianceShapes, isLeft);
                                }
                            }
                        }
                    }
                }
            }

            return canExecute;
        }

        /// <summary>
        /// 移動に関する操作を行います。
        /// </summary>
        /// <param name="isLeft">実行可否を調べる移動処理の種類。true は「左へ移動する」処理、false は「右へ移動する」処理を表します。</param>
        private void MoveObject(bool isLeft)
        {
            var selectedShapes = this.ActivePageInfo.SelectedShapes;

            if (selectedShapes != null && selectedShapes.Count > 0)
            {
                Project project = Project.Current;
                // The same zone-before-appliance precedence as in CanExecuteMoveObject decides
                // what moves.
                bool zone = selectedShapes.Any(item => item.Tag != null && item.Tag is AcShapeTag && ((AcShapeTag)item.Tag).IsZone);
                bool appliance = selectedShapes.Any(item => item.Tag != null && item.Tag is AcShapeTag && !((AcShapeTag)item.Tag).IsZone);
                DoRecorder record = null;

                if (zone == true)
                {
                    string message = (isLeft == true) ? "空調機器選定: 空調ゾーンを左へ移動" : "空調機器選定: 空調ゾーンを右へ移動";
                    record = project.DoRecordServer.BeginRecord(message);

                    var zoneShapes = selectedShapes.Where(item => item.Tag != null && item.Tag is AcShapeTag && ((AcShapeTag)item.Tag).IsZone == true);
                    // With zones selected only zones move, even if appliances are selected too.
                    this.MoveZone(zoneShapes, isLeft);
                }
                else if (zone == false && appliance == true)
                {
                    string message = (isLeft == true) ? "空調機器選定: 機器を左へ移動" : "空調機器選定: 機器を右へ移動";
                    record = project.DoRecordServer.BeginRecord(message);

                    var applianceShapes = selectedShapes.Where(item => item.Tag != null
                                                                    && item.Tag is AcShapeTag
                                                                    && ((AcShapeTag)item.Tag).IsZone == false);
                    this.MoveAppliance(applianceShapes, isLeft);
                }

                project.Update();
                // When neither branch ran, record is still null here.
                project.DoRecordServer.EndRecord(record);
                this.OnBindReset();
                // 機器移動の時は機器詳細画面を更新する
                this.ExecuteOnObjectSelected();
            }
        }

        /// <summary>
        /// 移動可能かどうかを返します。
        /// </summary>
        /// <param name="acZoneShapes">チェック対象の空調ゾーン図形。</param>
        /// <param name="isLeft">実行可否を調べるゾーン移動処理の種類。true は「空調ゾーンを左へ移動する」処理、false は「空調ゾーンを右へ移動する」処理を表します。</param>
        private bool CanMoveZone(IEnumerable<SdoShape> acZoneShapes, bool isLeft)
        {
            // The result stays true unless some selected zone is already first (left) or last
            // (right) among its floor's zones.
            bool result = true; // ゾーンがフロア内の最端に達していない場合に結果を返すため、ここでは仮にtrueとする。

            foreach (SdoShape shape in acZoneShapes)
            {
                AcZone acZone = ((AcShapeTag)shape.Tag).Zone;
                Floor floor = ((AcShapeTag)shape.Tag).Floor;
                // Each shape's own floor decides. For example, with floor zones [A, B, C] and both
                // A and B selected, a left move is blocked because A is already first.
                var zones = Logic.AcDiagramDrawing.GetFloorZones(floor, Project.Current, false);
                AcZone sideZone = null;

                if (isLeft)
                {
                    sideZone = zones.FirstOrDefault();
                }
                else
                {
                    sideZone = zones.LastOrDefault();
                }

                // One selected zone at the floor's edge disables the move for the whole selection.
                if (sideZone.Uid == acZone.Uid)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 選択した図形が含まれるゾーンを、１つ横に移動させます。
        /// </summary>
        /// <remarks>
        /// 指定されたシェイプ集合に,含まれるゾーン全てを移動するものとする。
        /// </remarks>
        private void MoveZone(IEnumerable<SdoShape> acZoneShapes, bool isLeft)
        {
            Project project = Project.Current;
            // Shapes are sorted by Y1, then X1, so a left move handles the leftmost zones of a row
            // first.
            var selectedShapes = GetSortSelectedShapes(acZoneShapes);

            // 右に移動する場合は順番を逆にして右から処理する
            if (!isLeft)
            {
                // For a right move, shapes are taken from the right so a zone does not swap with
                // another selected zone that has not moved yet.
                selectedShapes.Reverse();
            }

            foreach (SdoShape shape in selectedShapes)
            {
                Floor floor = ((AcShapeTag)shape.Tag).Floor;
                AcZone sourceAcZone = ((AcShapeTag)shape.Tag).Zone;
                var zones = Logic.AcDiagramDrawing.GetFloorZones(floor, project, false).ToList();

                int sourceZoneIndex = zones.IndexOf(sourceAcZone);
                AcZone destAcZone = (isLeft)
                                ? zones.ElementAtOrDefault(sourceZoneIndex - 1)
                                : zones.ElementAtOrDefault(sourceZoneIndex + 1);

                // A zone with no neighbour in the chosen direction stays where it is.
                if (destAcZone != null)
                {
                    // 移動元ゾーンの同じフロアの室を抽出する
                    var sourceRooms = project.AcContainer.Rooms
                                    .Where(item => item.ZoneUid == sourceAcZone.Uid && item.Room.FloorUid == floor.Uid)
                                    .ToList();

                    // AcZoneの移動にあたり、Roomの順番を入れ替え
                    if (!isLeft)
                    {
                        // For a right move each room goes in just after the destination's last
                        // room. Reversing first keeps the moved rooms in order: B goes in, then A
                        // goes in ahead of it. For a left move each room goes in at the
                        // destination's first index, which moves up after each insert, so the
                        // order stays A, B, destination.
                        sourceRooms.Reverse();
                    }

                    // Trace of a right move of zone B with Rooms [a1, b1, b2, c1]: the reversed
                    // order is b2, b1. Removing b2 and inserting after c1 gives [a1, b1, c1, b2],
                    // then removing b1 and inserting after c1 gives [a1, c1, b1, b2].
                    foreach (AcRoom sourceRoom in sourceRooms)
                    {
                        // 移動先ゾーンの室の前後に移動元の室を挿入する
                        project.AcContainer.Rooms.Remove(sourceRoom);

                        // Indices are recomputed on every pass because each insert shifts them.
                        // Min or Max throws if the destination has no room on this floor.
                        var datas = project.AcContainer.Rooms.Select((item, index) => new { Item = item, Index = index });
                        var indexMinMax = datas.Where(item => item.Item.ZoneUid == destAcZone.Uid &&
                                                                    item.Item.Room.FloorUid == floor.Uid)
                                                    .Select(item => item.Index);

                        int insertIndex = -1;
                        if (isLeft)
                        {
                            // Trace of a left move of zone B with Rooms [a1, b1, b2, c1]: b1 goes
                            // in at a1's index 0, giving [b1, a1, b2, c1]. Then b2 goes in at a1's
                            // new index 1, giving [b1, b2, a1, c1].
                            insertIndex = indexMinMax.Min();
                        }
                        else
                        {
                            insertIndex = indexMinMax.Max() + 1;
                        }

                        project.AcContainer.Rooms.Insert(insertIndex, sourceRoom);
                    }
                }
            }
        }

        /// <summary>
        /// 選択した機器を１つ横に移動できるかどうかを返します。
        /// </summary>
        private bool CanMoveAppliance(IEnumerable<SdoShape> applianceShapes, bool isLeft)
        {
            Project project = Project.Current;

            foreach (SdoShape shape in applianceShapes)
            {
                AcShapeTag tag = (AcShapeTag)shape.Tag;
                // The unit is compared by ApplianceInfo Uid against the edge entries of the zone's
                // AC list.
                ApplianceInfo selectedAppInfo = tag.ApplianceInfo;
                // The ZoneApps indexer is used directly, so every zone needs a ZoneAppliance.
                ZoneAppliance selectedZoneApp = project.ApplianceContainer.ZoneApps[tag.Zone.Uid];

                //　室外機がゾーンの位置を超えないように
                var zoneApplianceInfoList = selectedZoneApp.Infos.Where(info => info.IsAcAppliance);
                Floor floor = AcZone.GetZoneBottomFloor(project, tag.Zone.Uid);

                ZoneApplianceInfo sideApp = null;
                if (isLeft)
                {
                    // With no AC appliance sideApp is null, and its Uid is read next.
                    sideApp = zoneApplianceInfoList.FirstOrDefault();
                }
                else
                {
                    sideApp = zoneApplianceInfoList.LastOrDefault();
                }

                // ゾーン内の端の機器の場合
                if (sideApp.ApplianceInfoUid == selectedAppInfo.Uid)
                {
                    AcZone sideZone = project.AcContainer.Zones[tag.Zone.Uid];
                    // 移動対象のゾーンが含まれるフロア内のゾーン一覧を取得
                    var zoneList = Logic.AcDiagramDrawing.GetFloorZones(floor, project, true).ToList();
                    int sideZoneIndex = zoneList.IndexOf(sideZone);
                    // 横ゾーンを確認
                    AcZone destAcZone = (isLeft)
                        ? zoneList.ElementAtOrDefault(sideZoneIndex - 1)
                        : zoneList.ElementAtOrDefault(sideZoneIndex + 1);
                    // 移動先ゾーンが存在するかどうか
                    if (destAcZone == null)
                    {
                        return false;
                    }
                }
            }

            return true;    // 移動できない場合は上でreturnされている
        }

        /// <summary>
        /// 選択した機器を１つ横に移動させる
        /// </summary>
        private void MoveAppliance(IEnumerable<SdoShape> applianceShapes, bool isLeft)
        {
            Project project = Project.Current;

            // Positions are gathered first, and the moves then run in sorted order.
            List<MoveApplianceInfo> appInfoList = new List<MoveApplianceInfo>();

            foreach (SdoShape shape in applianceShapes)
            {
                AcShapeTag acShapeTag = (AcShapeTag)shape.Tag;
                // Heat-exchanger and outdoor-air units are skipped here as well as by the caller's
                // filter.
                if (!acShapeTag.IsZone && !acShapeTag.IsHeatExchangerOrOutdoorAirTreatment)
                {
                    AcZone acZone = acShapeTag.Zone;
                    DoRecordList<ZoneApplianceInfo> applianceInfos = project.ApplianceContainer.ZoneApps[acZone.Uid].Infos;
                    ApplianceInfo selectedAppInfo = acShapeTag.ApplianceInfo;
                    ZoneApplianceInfo zoneApplianceInfo = applianceInfos.FirstOrDefault(item => item.ApplianceInfoUid == selectedAppInfo.Uid);
                    // Index is the unit's position in its zone's full list and is used only for
                    // ordering. Units from different zones are sorted together by these per-zone
                    // positions.
                    int index = applianceInfos.IndexOf(zoneApplianceInfo);

                    MoveApplianceInfo moveAppInfo = new MoveApplianceInfo();
                    moveAppInfo.Index = index;
                    moveAppInfo.Zone = acZone;
                    moveAppInfo.ZoneApplianceInfo = zoneApplianceInfo;
                    appInfoList.Add(moveAppInfo);
                }
            }

            // Appliances are handled in list order, and in reverse for a right move. The one
            // nearest the moving edge goes first, so two selected neighbours do not swap with each
            // other and cancel out.
            appInfoList = appInfoList.OrderBy(item => item.Index).ToList();

            if (!isLeft)
            {
                // 右に移動する場合は順番を逆にして右から処理する
                appInfoList.Reverse();
            }

            foreach (var moveInfo in appInfoList)
            {
                int changeIndex = -1;

                // 移動する対象の機器
                var zoneApplianceInfo = moveInfo.ZoneApplianceInfo;
                AcZone acZone = moveInfo.Zone;
                // The list is read again for each unit, because earlier moves may have changed it.
                DoRecordList<ZoneApplianceInfo> applianceInfos = project.ApplianceContainer.ZoneApps[acZone.Uid].Infos;
                // The neighbouring zone is looked up on the zone's bottom floor.
                Floor floor = AcZone.GetZoneBottomFloor(project, acZone.Uid);

                // 空調機器のみのリストを用意
                var zoneApplianceInfoList = applianceInfos.Where(info => info.IsAcAppliance).ToList();

                // 変更したいものの1つ前のIndex,変更したいもの1つ後ろのIndex
                int changeZoneAppIndex = zoneApplianceInfoList.IndexOf(zoneApplianceInfo);
                if (isLeft)
                {
                    changeZoneAppIndex--;
                }
                else
                {
                    changeZoneAppIndex++;
                }

                // 移動先がなければ隣のゾーンにデータを移動
                if (changeZoneAppIndex == -1 || changeZoneAppIndex == zoneApplianceInfoList.Count)
                {
                    // 移動対象のゾーンが含まれるフロア内のゾーン一覧を取得
                    var zoneList = Logic.AcDiagramDrawing.GetFloorZones(floor, project, true).ToList();

                    int sideZoneIndex = zoneList.IndexOf(acZone);

                    // 移動先のゾーンを取得
                    AcZone destAcZone = (isLeft)
                            ? zoneList.ElementAtOrDefault(sideZoneIndex - 1)
                            : zoneList.ElementAtOrDefault(sideZoneIndex + 1);

                    // With no neighbouring zone, the unit stays where it is.
                    if (destAcZone != null)
                    {
                        // 移動先のゾーンの機器情報一覧を取得
                        DoRecordList<ZoneApplianceInfo> destApplianceInfos = project.ApplianceContainer.ZoneApps[destAcZone.Uid].Infos;

                        // 該当のゾーンから移動対象の機器取り外し
                        applianceInfos.Remove(zoneApplianceInfo);

                        // Moving left puts the appliance last in the left zone and moving right
                        // puts it first in the right zone, so it stays next to the edge it
                        // crossed.
                        if (isLeft)
                        {
                            // 移動先の機器一覧の末尾に追加
                            destApplianceInfos.Add(zoneApplianceInfo);
                        }
                        else
                        {
                            // 移動先の機器一覧の先頭に追加
                            destApplianceInfos.Insert(0, zoneApplianceInfo);
                        }
                    }
                }
                else
                {
                    // 前か後ろの機器の位置に移動対象の機器を挿入する
                    changeIndex = applianceInfos.IndexOf(zoneApplianceInfoList[changeZoneAppIndex]);
                    // The target index is taken in the full list before removal, so non-AC entries
                    // are stepped over. With [u0, h, u1], moving u1 left gives [u1, u0, h], and
                    // moving u0 right inserts at 2 after removal, giving [h, u1, u0].
                    applianceInfos.Remove(zoneApplianceInfo);
                    applianceInfos.Insert(changeIndex, zoneApplianceInfo);
                }
            }
        }
        #endregion




        #region 設置場所の変更

        //選択した機器が号機設置場所の変更で処理するかを判定する
        private bool CanIndoorLocationType(EqDataConstants.AcIndoorLocationTypes indoorIndoorLocationType)
        {
            // This is true only when a selected ordinary appliance already has the given location
            // type. Zones, heat exchangers and selections that contain an outdoor unit give false.
            bool canExecute = false;

            if (Project.IsCurrent == true)
            {
                DrawingPageInfo pageInfo = this.ActivePageInfo;

                if (pageInfo != null)
                {
                    var selectedShapes = pageInfo.SelectedShapes;

                    if (selectedShapes != null && selectedShapes.Count > 0)
                    {
                        //室外機は対象外にする
                        if (selectedShapes.Any(item => item.Tag != null && item.Tag is AcOutdoorShapeTag) == false)
                        {
                            var tags = selectedShapes
                                .Where(item => item.Tag != null)
                                .Select(item => (AcShapeTag)item.Tag);

                            foreach (var tag in tags)
                            {
                                //全熱交室内機は選択対象外
                                if (!tag.IsZone && !tag.IsHeatExchangerOrOutdoorAirTreatment &&
                                    tag.ApplianceInfo.SelectionInfo.Group.AcIndoorLocationType == indoorIndoorLocationType)
                                {
                                    canExecute = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return canExecute;
        }

        /// <summary>
        /// 選択した機器の設置場所の変更
        /// </summary>
        private void ChangeIndoorLocationType(EqDataConstants.AcIndoorLocationTypes indoorIndoorLocationType)
        {
            // Every selected ordinary appliance gets the type, whatever it had before. Zones and
            // heat-exchanger or outdoor-air shapes are skipped.
            var selectedShapes = this.ActivePageInfo.SelectedShapes;

            if (selectedShapes != null && selectedShapes.Count > 0)
            {
                // 一時的にメモリ上で処理を行って、最後に各コレクションを更新し、変更通知イベントを後からまとめて流す。
                Project project = Project.Current;
                var record = project.DoRecordServer.BeginRecord("空調機器選定: 設置位置の変更");

                foreach (SdoShape shape in selectedShapes)
                {
                    // The cast to AcShapeTag relies on IndoorLocationTypeCanExecute having
                    // excluded outdoor units.
                    AcShapeTag acShapeTag = (AcShapeTag)shape.Tag;

                    // ゾーンと全熱交室内機は処理しない
                    if (!acShapeTag.IsZone && !acShapeTag.IsHeatExchangerOrOutdoorAirTreatment)
                    {
                        // This writes to the group of the unit's selection data, so anything
                        // sharing that group object changes too.
                        acShapeTag.ApplianceInfo.SelectionInfo.Group.AcIndoorLocationType = indoorIndoorLocationType;
                    }
                }

                project.Update();
                project.DoRecordServer.EndRecord(record);
                this.OnBindReset();
            }
        }

        #endregion

        /// <summary>
        /// 移動する機器の情報
        /// </summary>
        private class MoveApplianceInfo
        {
            /// <summary>
            /// This is the zone whose ZoneAppliance list held the entry when the positions were
            /// gathered.
            /// </summary>
            public AcZone Zone { get; set; }

            /// <summary>
            /// This is the entry itself, which MoveAppliance moves between lists as the same
            /// object.
            /// </summary>
            public ZoneApplianceInfo ZoneApplianceInfo { get; set; }

            /// <summary>
            /// -1 means not located yet. A unit not found in its zone list also stays at -1 and
            /// sorts first.
            /// </summary>
            public int Index { get; set; } = -1;
        }
    }
}
