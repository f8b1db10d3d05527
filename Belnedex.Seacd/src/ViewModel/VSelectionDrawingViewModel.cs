/*
 * Drives the interactive selection diagram page: it gets the page from the project's view cache on
 * first use, draws or redraws the diagram, and, while in SystemSelect mode, previews where an
 * appliance group dragged over a room could attach its ducts. ShapeDragSystems reads the cursor
 * into shared drag fields (air section, room, slot position, pair slot). It then takes one of two
 * paths: the HEX path previews a 給気 and an 排気 duct together, and the single path previews one
 * section when the appliance category allows it. Both paths first use IsShapeDragSystem to check
 * that the room's duct can still take a system. BringIntoCenterView and ExecuteOnObjectSelected
 * change the selection and report it through the ObjectSelected event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using Belnedex.DrawingObjects;
using System.Collections;
using System.Windows.Controls;
using static Belnedex.Seacd.Model.ModelConstants;
using Belnedex.Seacd.View;
using static Belnedex.Seacd.Logic.VDiagramDrawing;
using System.Windows.Threading;
using Belnedex.EqDataModel;
using static Belnedex.EqDataModel.EqDataConstants;

namespace Belnedex.Seacd.ViewModel
{
    public partial class VSelectionDrawingViewModel : ViewModelBase
    {
        #region　定数
        SdoPoint mouseDownPoint;
        /// <summary>
        /// Last preview region kept during a drag; ShapeDragSystems replaces it only when the
        /// cursor has left it and a new region that does not touch it is found.
        /// </summary>
        SdoRectRegion preDragArea;
        /// <summary>
        /// Air section under the cursor for the current drag step; None outside any section and
        /// after ChangeWindowModeNone.
        /// </summary>
        private VDuctAirSectionTypes dragAirSectionType = VDuctAirSectionTypes.None;
        private RoomInfoOnCursor dragRoomInfo;
        /// <summary>
        /// Slot index 0 to 2 under the cursor within the dragged section, or -1 when the cursor is
        /// over no slot.
        /// </summary>
        private int dragPosition = -1;
        /// <summary>
        /// Slot chosen for the opposite section on the HEX path; reset to -1 at every drag step and
        /// by ChangeWindowModeNone.
        /// </summary>
        private int dragPairPosition = -1;
        private const VDuctAirSectionTypes passDuctAirSectionType = VDuctAirSectionTypes.排気;
        #endregion
        public event DrawingObjectSelectedEventHandler ObjectSelected;
        /// <summary>
        /// Tags whose shapes DrawingView reselects after the next redraw; cleared after that use
        /// and whenever a selection is reported through ExecuteOnObjectSelected.
        /// </summary>
        HashSet<object> fillAfterTags;
        /// <summary>
        /// Builds focus data from the selected shapes and raises ObjectSelected. It then drops any
        /// pending fillAfterTags so a later redraw cannot apply them.
        /// </summary>
        private void ExecuteOnObjectSelected(bool isClick)
        {
            var focusData = this.GetFocusDataFromSelectedShapes(isClick);
            var e = new DrawingObjectSelectedEventArgs(focusData);
            OnObjectSelected(e);
            this.fillAfterTags = null;
        }
        /// <summary>
        /// Raises ObjectSelected only when at least one handler is attached.
        /// </summary>
        protected void OnObjectSelected(DrawingObjectSelectedEventArgs e)
        {
            if (this.ObjectSelected != null)
            {
                this.ObjectSelected(this, e);
            }
        }
        enum WindowModeKBN
        {
            None,
            SystemSelect,
            ConnectDuct
        }
        /// <summary>
        /// Current interaction mode; ShapeDragSystems does nothing unless it is SystemSelect.
        /// </summary>
        private WindowModeKBN windowMode;

        public VSelectionDrawingViewModel()
        {

        }

        /// <summary>
        /// Routes the message box through Messenger and returns the button result that Messenger
        /// gives back.
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }
        /// <summary>
        /// Finds the shapes on the active page that stand for sourceObject, makes them the
        /// selection, recolors them, centres one of them and reports the selection. A VDuct matches
        /// every shape whose DuctInfoTag carries its Uid. Any other object matches the first shape
        /// tagged with the object itself or, for an ApplianceInfo, with a SystemInfoTag for its
        /// VSystem. When nothing matches, the selection is left as it was.
        /// </summary>
        public void BringIntoCenterView(object sourceObject)
        {
            var pageInfo = this.ActivePageInfo;
            if (pageInfo != null && pageInfo.Page != null && sourceObject != null)
            {
                VSystem findVSystem = null;
                var applianceInfo = sourceObject as ApplianceInfo;
                if (applianceInfo != null)
                {
                    // Only an ApplianceInfo gives a system to look for; for any other object
                    // findVSystem stays null and only direct tag equality can match.
                    findVSystem = VContainer.GetVSystem(Project.Current, applianceInfo);
                }
                if (sourceObject != null || findVSystem != null)
                {
                    var selectedDuct = sourceObject as VDuct;
                    SdoShape infoShape = null;
                    var elements = new List<SdoShape>();
                    foreach (SdoShape shape in pageInfo.Page.Shapes)
                    {
                        if (shape.Tag != null)
                        {
                            if (selectedDuct != null)
                            {
                                var ductInfo = shape.Tag as VDiagramDrawing.DuctInfoTag;
                                if (ductInfo != null && ductInfo.DuctUid == selectedDuct.Uid)
                                {
                                    // The widest matching duct shape becomes the one to centre,
                                    // while every matching duct piece joins the selection.
                                    if (infoShape == null || infoShape.Width < shape.Width)
                                    {
                                        infoShape = shape;
                                    }
                                    elements.Add(shape);
                                }
                            }
                            else
                            {
                                // The search stops at the first shape matching either test, so
                                // later shapes with the same tag are ignored.
                                if (shape.Tag == sourceObject)
                                {
                                    infoShape = shape;
                                    break;
                                }
                                else
                                {
                                    var systemInfo = shape.Tag as VDiagramDrawing.SystemInfoTag;
                                    if (systemInfo != null && systemInfo.VSystem == findVSystem)
                                    {
                                        infoShape = shape;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (infoShape != null || elements.Any())
                    {
                        pageInfo.Page.Selection.Clear();
                        if (pageInfo.SelectedShapes == null)
                        {
                            pageInfo.SelectedShapes = new HashSet<SdoShape>();
                        }
                        // The old selection is returned to its unselected color before the set is
                        // cleared; otherwise those shapes would keep the highlight.
                        ChangeNotSelectedColor(this.ActivePageInfo.SelectedShapes);
                        pageInfo.SelectedShapes.Clear();
                        if (elements.Any())
                        {
                            foreach (var item in elements)
                            {
                                pageInfo.SelectedShapes.Add(item);
                            }
                        }
                        else
                        {
                            pageInfo.SelectedShapes.Add(infoShape);
                        }
                        ChangeSelectedColor(this.ActivePageInfo.SelectedShapes, true);
                        // infoShape is non-null here: for a duct it is set whenever an element is
                        // added, and otherwise the enclosing check required it.
                        infoShape.CenterVisible();
                        pageInfo.Page.Draw();
                        OnBindReset();
                        // The source object itself is reported, not focus data built from the
                        // shapes.
                        this.OnObjectSelected(new DrawingObjectSelectedEventArgs(sourceObject, false));
                    }
                }
            }
        }
        #region ページ情報
        /// <summary>
        /// 選択ページ情報
        /// </summary>
        public DrawingPageInfo ActivePageInfo
        {
            // Returns null when there is no current project. Otherwise it creates the page info on
            // first use and stores it in the project's ViewCache, so later calls reuse the same
            // instance.
            get
            {
                DrawingPageInfo pageInfo = null;
                if (Project.IsCurrent)
                {
                    ProjectViewCache cache = Project.Current.ViewCache;
                    if (cache.VSelectionPageInfo != null)
                    {
                        pageInfo = cache.VSelectionPageInfo;
                    }
                    else
                    {
                        pageInfo = new DrawingPageInfo(cache.VSelectionPageRoot);
                        cache.VSelectionPageInfo = pageInfo;
                        // A newly created page hides its scroll bars and paper and starts in mode
                        // None.
                        pageInfo.Page.WindowScrollbarVisible = false;
                        pageInfo.Page.PaperVisible = false;
                        SetWindowModeNone();
                    }
                }
                if (pageInfo != null)
                {
                    // Removing the handlers before adding them keeps repeated getter calls from
                    // stacking duplicate subscriptions of these handlers on the page.
                    pageInfo.Page.MouseUp -= SdoPageMouseUp;
                    pageInfo.Page.MouseDown -= SdoPageMouseDown;

                    pageInfo.Page.MouseUp += SdoPageMouseUp;
                    pageInfo.Page.MouseDown += SdoPageMouseDown;
                }
                return pageInfo;
            }
        }
        #endregion

        /// <summary>
        /// ウインドウモード処理
        /// </summary>
        /// <param name="mode"></param>
        private void SetWindowMode(WindowModeKBN mode)
        {
            this.windowMode = mode;
        }
        /// <summary>
        /// ウインドウモードを無しに変更する
        /// </summary>
        private void SetWindowModeNone()
        {
            this.SetWindowMode(WindowModeKBN.None);
        }
        /// <summary>
        /// ウインドウモードを無しに変更する
        /// </summary>
        public void ChangeWindowModeNone()
        {
            // Clears every drag field so the next drag starts fresh; the preview area is collapsed
            // to zero size rather than replaced.
            this.dragAirSectionType = VDuctAirSectionTypes.None;
            this.dragPosition = -1;
            dragPairPosition = -1;
            this.preDragArea.X1 = 0;
            this.preDragArea.X2 = 0;
            this.preDragArea.Y1 = 0;
            this.preDragArea.Y2 = 0;
            this.SetWindowModeNone();
        }
        /// <summary>
        /// ウインドウモードをシステム選択に変更する
        /// </summary>
        public void ChangeWindowModeSystemSelect()
        {
            this.SetWindowMode(WindowModeKBN.SystemSelect);
        }
        /// <summary>
        /// ウインドウモードを配線に変更する
        /// </summary>
        public void ChangeWindowModeConnectDuct()
        {
            this.SetWindowMode(WindowModeKBN.ConnectDuct);
        }
        public void SetInitZoom()
        {
            // Sets the page's initial zoom area from the current project, then redraws so the new
            // area shows.
            VDiagramDrawing.InitSetShowZoomArea(ActivePageInfo.Page, Project.Current);
            ActivePageInfo.Page.Draw();
        }
        /// <summary>
        /// 機器間接続図を初期化する
        /// </summary>
        public void InitDrawingView()
        {
            // Draws only while the page is marked not updated. With no rooms nothing is drawn and
            // the flag stays false, so a later call tries again.
            if (this.ActivePageInfo.IsPageUpdated == false)
            {
                if (Project.Current.RoomContainer.Items.Count > 0)
                {
                    VDiagramDrawing.DrawDiagram(this.ActivePageInfo.Page, Project.Current);
                    this.ActivePageInfo.IsPageUpdated = true;
                }
            }
        }
        /// <summary>
        /// 機器間接続図を作図する
        /// </summary>
        public void DrawingView()
        {
            //パース変更、データ追加時には表示更新をかける
            if (this.ActivePageInfo.IsPageUpdated == false)
            {
                if (Project.Current.RoomContainer.Items.Count > 0)
                {
                    var page = this.ActivePageInfo.Page;
                    VDiagramDrawing.DrawDiagram(page, Project.Current);
                    // Selection restoration and the updated flag depend on the draw producing
                    // shapes; with none, the next call redraws again.
                    if (page.Shapes.Count > 0)
                    {
                        if (this.ActivePageInfo.SelectedShapes != null && this.ActivePageInfo.SelectedShapes.Any())
                        {
                            // Maps the previously selected shapes onto the freshly drawn ones.
                            DrawingTools.UpdatedSelectedShapes(this.ActivePageInfo);
                        }
                        if (this.fillAfterTags != null && this.fillAfterTags.Count > 0)
                        {
                            // Pending tags are applied once and then cleared so they do not
                            // reselect on later redraws.
                            this.SetFillAfterTagsToSelectedShapes();
                            this.fillAfterTags = null;
                        }
                        this.ActivePageInfo.IsPageUpdated = true;
                        page.Draw();
                    }
                }
            }
        }

        /// <summary>
        /// カーソル位置にある系統位置を取得する
        /// </summary>
        /// <param name="airSectionType">給排気区分</param>
        /// <param name="location">カーソル位置</param>
        public int GetFillSystemsPositionForCursorLocation(VDuctAirSectionTypes airSectionType, SdoPoint location)
        {
            // Returns the first of three slots whose band from left to left+14 contains the cursor
            // X, or -1 when none does. Example: if slot 1 starts at 100, an X of 110 gives 1. Both
            // ends are inclusive, so an X on an edge shared by two slots resolves to the lower
            // index.
            int position = -1;
            for (int index = 0; index < 3; index++)
            {
                double left = VDiagramDrawing.CalcSystemPositionForFrontShapes(airSectionType, index);
                double right = left + 14;
                if (left <= location.X && right >= location.X)
                {
                    position = index;
                    break;
                }
            }
            return position;
        }

        /// <summary>
        /// 空調機ドラッグ処理
        /// </summary>
        /// <param name="worldLocation">マウス位置</param>
        public bool ShapeDragSystems(SdoPoint worldLocation, ApplianceGroup appGroup)
        {
            // Returns true when a preview region with positive width and height was produced for
            // the cursor; otherwise it returns false. Outside SystemSelect mode it returns false
            // without touching the page.
            if (this.windowMode == WindowModeKBN.SystemSelect)
            {
                var page = this.ActivePageInfo.Page;
                var preSelectedShape = new SdoRectRegion();
                //空調機系統or配線図以外なら処理終了
                int mapHeight = Project.Current.VContainer.Rooms.Sum(room => room.HeightSize) * 16;
                // The diagram spans 16 units per unit of room height, so rooms of heights 2 and 3
                // give mapHeight 80. A cursor Y of 0 or less, or above 80, skips all drag
                // detection and leaves preSelectedShape empty.
                if (worldLocation.Y > 0 && worldLocation.Y <= mapHeight)
                {
                    // These fields are refreshed on every call and are read by the HEX and single
                    // paths below.
                    this.dragAirSectionType = VDiagramDrawing.GetVDuctAirSectionTypesForLocation(worldLocation);
                    this.dragPairPosition = -1;
                    this.dragRoomInfo = VDiagramDrawing.GetRoomInformationOnCursor(Project.Current, worldLocation.Y);
                    this.dragPosition = this.GetFillSystemsPositionForCursorLocation(this.dragAirSectionType, worldLocation);
                    //給気と排気→外気系統
                    if (this.dragAirSectionType != VDuctAirSectionTypes.None)
                    {
                        // HEX groups preview a 給気 and 排気 pair together, so they take their own
                        // path whatever their category.
                        if (appGroup.IsHEX)
                        {
                            preSelectedShape = this.InitShapeDragSystemsForHEX(Project.Current, page, this.dragRoomInfo);
                        }
                        else
                        {
                            var canSingle = false;
                            // Decides whether a non-HEX group may attach to the section under the
                            // cursor: 外気処理機_全熱交換なし and 送風機_給気 only on 給気, 送風機_排気 only on 排気, and
                            // 送風機_給排気 on either. Any other category gets no preview.
                            switch (appGroup.CategoryCode)
                            {
                                case ApplianceCategoryCodes.外気処理機_全熱交換なし:
                                    if (this.dragAirSectionType == VDuctAirSectionTypes.給気)
                                    {
                                        canSingle = true;
                                    }
                                    break;
                                case ApplianceCategoryCodes.送風機_給排気:
                                    canSingle = true;
                                    break;
                                case ApplianceCategoryCodes.送風機_給気:
                                    if (this.dragAirSectionType == VDuctAirSectionTypes.給気)
                                    {
                                        canSingle = true;
                                    }
                                    break;
                                case ApplianceCategoryCodes.送風機_排気:
                                    if (this.dragAirSectionType == VDuctAirSectionTypes.排気)
                                    {
                                        canSingle = true;
                                    }
                                    break;
                            }
                            if (canSingle)
                            {
                                preSelectedShape = this.ShapeDragSystemsForSingle(page, this.dragRoomInfo, this.dragAirSectionType);
                            }
                        }
                    }
                }
                if (preSelectedShape.Height > 0 && preSelectedShape.Width > 0)
                {
                    // The stored area changes only when the cursor has left it and the new region
                    // does not touch it, so small moves inside or beside the current preview keep
                    // it steady.
                    if (this.preDragArea.InPoint(worldLocation) == false && this.preDragArea.IsContact(preSelectedShape) == false)
                    {
                        this.preDragArea = preSelectedShape;
                    }
                    return true;
                }
                // With no usable preview, the front overlay shapes are cleared so a stale preview
                // does not remain.
                page.ViewFrontShapes.Clear();
                return false;
            }
            return false;
        }
        /// <summary>
        /// Tells whether the room's duct can take another system. A null duct counts as free, and
        /// natural or IsFromExhaust ducts are always refused. Otherwise it counts the room's
        /// appliance entries whose system uses this duct for the dragged section and refuses when
        /// the count equals the limit. Example: BranchIndex 2 with two entries already on the duct
        /// gives false. With no appliance entry for the room, or a section other than 給気 or 排気, it
        /// returns true.
        /// </summary>
        private bool IsShapeDragSystem(VDuct vDuct, Guid dragRoomUid)
        {
            if (vDuct != null)
            {
                if (vDuct.IsNatural == true)
                {
                    return false;
                }
                if (vDuct.IsFromExhaust == true)
                {
                    return false;
                }
                var roomAppliance = Project.Current.ApplianceContainer.RoomApps.TryItem(dragRoomUid);
                if (roomAppliance != null)
                {
                    IEnumerable<RoomApplianceInfo> conditionInfo = null;
                    if (this.dragAirSectionType == VDuctAirSectionTypes.給気)
                    {
                        conditionInfo = roomAppliance.Infos.Where(info =>
                        {
                            if (info.VSystem != null)
                            {
                                var ductUid = info.VSystem.SupplyDuctUid;
                                // An entry whose system has no duct for this section never counts.
                                return !ductUid.HasValue ? false : ductUid == vDuct.Uid;
                            }
                            return false;
                        });
                    }
                    else if (this.dragAirSectionType == VDuctAirSectionTypes.排気)
                    {
                        conditionInfo = roomAppliance.Infos.Where(info =>
                        {
                            if (info.VSystem != null)
                            {
                                var ductUid = info.VSystem.ExhaustDuctUid;
                                return !ductUid.HasValue ? false : ductUid == vDuct.Uid;
                            }
                            return false;
                        });
                    }
                    // The limit is BranchIndex when it is 1 or 2, and 3 for any other value,
                    // including 0.
                    var maxCount = (vDuct.BranchIndex > 0 && vDuct.BranchIndex < 3) ? vDuct.BranchIndex : 3;
                    if (conditionInfo != null)
                    {
                        if (conditionInfo.Count() == maxCount)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// ドラッグによる系統範囲取得と描画（空調機→外気処理機、エアハン、単一ダクト専用）
        /// </summary>
        /// <param name="page"></param>
        /// <param name="dragRoom"></param>
        /// <param name="dragAirSectionType"></param>
        private SdoRectRegion ShapeDragSystemsForSingle(SdoPage page, RoomInfoOnCursor dragRoom, VDuctAirSectionTypes dragAirSectionType)
        {
            // Previews one duct for the dragged section at dragPosition and, when that preview
            // spans vertical distance, the node ducts toward the root room. It returns an empty
            // region when IsShapeDragSystem rejects the room's duct. dragRoom.RoomUid must hold a
            // value, since Value is read before any check.
            var project = Project.Current;
            var preSelectedShape = new SdoRectRegion();
            //未チェックの室は未調整系統不可
            VDuct vDuct = VDiagramDrawing.GetVDuctForRoom(project, dragRoom.RoomUid, dragRoom.RoomIndex, dragAirSectionType);
            var okFrag = this.IsShapeDragSystem(vDuct, dragRoom.RoomUid.Value);
            #region 不可
            if (okFrag)
            {
                int roomIndex;
                List<VRoom> selectVRoomList = new List<VRoom>();
                if (this.ActivePageInfo.SelectedShapes != null)
                {
                    // Rooms currently selected on the page are read from shape tags; with no
                    // selection the list stays empty.
                    selectVRoomList = this.ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is Model.VRoom).Select(room => (VRoom)room.Tag).ToList();
                }
                preSelectedShape = VDiagramDrawing.ViewFrontShapesDuctFromLocation(page, project, this.dragPosition, dragRoom, dragAirSectionType, false);
                //縦ダクト繋げられる anchorRoomIndexのUiやNoを特定確定する。
                if (preSelectedShape.Y1 != preSelectedShape.Y2)
                {
                    // Node ducts are considered only when the duct preview has vertical extent and
                    // IsConnectionNodeDuctToRootRoom accepts the selected rooms.
                    var checkSelectRoomList = new HashSet<VRoom>(selectVRoomList);
                    if (this.IsConnectionNodeDuctToRootRoom(checkSelectRoomList, dragRoom.RoomUid, vDuct, null))
                    {
                        IEnumerable<Guid> connectRoomUid = null;
                        if (vDuct != null)
                        {
                            // Rooms already on the duct are passed on so the node-duct indices
                            // take them into account; with no duct this stays null.
                            connectRoomUid = vDuct.RoomConnections.Select(room => room.Uid);
                            //描画に影響するので済み系統のとき繋がっている未選択室分のレベルを詰める
                            if (vDuct.BranchIndex == 0)
                            {
                                for (roomIndex = selectVRoomList.Count() - 1; roomIndex >= 0; roomIndex--)
                                {
                                    if (vDuct.RoomConnections.Any(room => room.Uid == selectVRoomList[roomIndex].Uid))
                                    {
                                        selectVRoomList.RemoveAt(roomIndex);
                                    }
                                }
                            }
                        }
                        // The node-duct room indices are turned into connection lines, and nothing
                        // more is drawn when there are none.
                        var nodeDuctRoomIndex = this.GetViewFrontNodeDuctIndex(checkSelectRoomList, dragRoom.RoomUid, connectRoomUid, dragAirSectionType);
                        var connectLines = this.CalcConnectRoomIndex(nodeDuctRoomIndex);
                        if (connectLines.Count > 0)
                        {
                            VDiagramDrawing.ViewFrontShapesNodeDuct(page, connectLines, dragRoom, dragAirSectionType);
                        }
                    }
                }
            }
            #endregion
            return preSelectedShape;
        }
        /// <summary>
        /// ドラッグによる系統範囲取得と描画（全熱交換器専用 → 空調機→外気処理機、エアハン、全熱生成器）
        /// </summary>
        /// <param name="project"></param>
        /// <param name="page"></param>
        /// <param name="dragRoom"></param>
        private SdoRectRegion InitShapeDragSystemsForHEX(Project project, SdoPage page, RoomInfoOnCursor dragRoom)
        {
            // Previews a 給気 and 排気 pair for a HEX dropped on the room under the cursor. Here
            // supplyDuct holds the duct of the dragged section and exhaustDuct the duct of the
            // opposite section. Both must pass IsShapeDragSystem and the HEX checks before a pair
            // slot is sought. It returns an empty region when RoomUid is null, a check fails or no
            // pair slot is found.
            var preSelectedShape = new SdoRectRegion();
            if (dragRoom.RoomUid != null)
            {
                bool canConnect = true;

                VDuct supplyDuct = VDiagramDrawing.GetVDuctForRoom(project, dragRoom.RoomUid, dragRoom.RoomIndex, this.dragAirSectionType);
                // The pair section is the opposite of the dragged one: 給気 gives 排気, and any other
                // section gives 給気.
                VDuctAirSectionTypes pairAirSection = (this.dragAirSectionType == VDuctAirSectionTypes.給気) ? VDuctAirSectionTypes.排気 : VDuctAirSectionTypes.給気;
                VDuct exhaustDuct = VDiagramDrawing.GetVDuctForRoom(project, dragRoom.RoomUid, dragRoom.RoomIndex, pairAirSection);
                RoomAppliance roomApp = null;
                bool okFrag = this.IsShapeDragSystem(supplyDuct, dragRoom.RoomUid.Value) && this.IsShapeDragSystem(exhaustDuct, dragRoom.RoomUid.Value);
                #region 不可
                if (okFrag)
                {
                    roomApp = project.ApplianceContainer.RoomApps.TryItem(dragRoom.RoomUid.Value);
                    if (roomApp != null)
                    {
                        // When the room has appliances, both ducts must pass CanConnectHEX.
                        canConnect = this.CanConnectHEX(project, roomApp, supplyDuct, exhaustDuct);
                    }
                    else
                    {
                        //対象部屋に機器無し
                        if (supplyDuct != null && supplyDuct.BranchIndex > 0)
                        {
                            // With no appliances in the room, a duct with BranchIndex above 0 is
                            // refused when IsConnectionHEXInRootDuct reports a HEX on its root
                            // duct. The second duct is checked only if the first passed.
                            canConnect = !VDiagramDrawing.IsConnectionHEXInRootDuct(project, supplyDuct);
                        }
                        if (canConnect == true && exhaustDuct != null && exhaustDuct.BranchIndex > 0)
                        {
                            canConnect = !VDiagramDrawing.IsConnectionHEXInRootDuct(project, exhaustDuct);
                        }
                    }
                }
                else
                {
                    canConnect = false;
                }
                #endregion
                if (canConnect)
                {
                    //左端位置を算出
                    this.dragPairPosition = this.GetPairPositionForTotalHeatExchanger(dragPosition, supplyDuct, exhaustDuct, roomApp, dragAirSectionType);
                    // A negative pair position means no slot is free for the opposite section, so
                    // nothing is previewed.
                    if (this.dragPairPosition >= 0)
                    {
                        int realSupplyPosition = -1;
                        int realExhaustPosition = -1;
                        VDuct supplyDuctInfo = null;
                        VDuct exhaustDuctInfo = null;
                        // Positions and ducts are put into real 給気 and 排気 roles: dragging on 給気
                        // keeps their order, and dragging on 排気 swaps both. When dragPosition is
                        // -1, both positions stay -1 and only the ducts are assigned.
                        if (this.dragAirSectionType == VDuctAirSectionTypes.給気)
                        {
                            if (dragPosition >= 0)
                            {
                                realSupplyPosition = dragPosition;
                                realExhaustPosition = dragPairPosition;
                            }
                            supplyDuctInfo = supplyDuct;
                            exhaustDuctInfo = exhaustDuct;

                        }
                        else if (this.dragAirSectionType == VDuctAirSectionTypes.排気)
                        {
                            if (dragPosition >= 0)
                            {
                                realSupplyPosition = dragPairPosition;
                                realExhaustPosition = dragPosition;
                            }
                            supplyDuctInfo = exhaustDuct;
                            exhaustDuctInfo = supplyDuct;
                        }
                        preSelectedShape = this.ShapeDragSystemsForHEX(page, supplyDuctInfo, realSupplyPosition, exhaustDuctInfo, realExhaustPosition, dragRoom);
                    }
                }
            }
            return preSelectedShape;
        }
        /// <summary>
        /// Draws the 給気 preview first, and the 排気 preview only when the 給気 one has positive width
        /// and height. The returned region is the 排気 one in that case and the 給気 one otherwise.
        /// Node ducts are worked out once for both sections, with section None, and drawn for each
        /// preview that has vertical extent.
        /// </summary>
        private SdoRectRegion ShapeDragSystemsForHEX(SdoPage page, VDuct supplyDuct, int supplyPosition, VDuct exhaustDuct, int exhaustPosition, RoomInfoOnCursor dragRoom)
        {
            var project = Project.Current;
            var preSelectedShape = new SdoRectRegion();
            HashSet<VRoom> checkSelectRoomList = new HashSet<VRoom>();
            if (this.ActivePageInfo.SelectedShapes != null)
            {
                // Selected rooms are read from shape tags; with no selection the set stays empty.
                checkSelectRoomList = new HashSet<VRoom>(this.ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is Model.VRoom).Select(room => (VRoom)room.Tag).ToList());
            }
            var nodeDuctRoomIndex = new HashSet<double>();
            //縦ダクト繋げられる anchorRoomIndexのUiやNoを特定確定する。
            if (this.IsConnectionNodeDuctToRootRoom(checkSelectRoomList, dragRoom.RoomUid, supplyDuct, exhaustDuct))
            {
                IEnumerable<Guid> connectRoomUid = null;
                connectRoomUid = supplyDuct != null ? supplyDuct.RoomConnections.Select(room => room.Uid) : null;
                if (exhaustDuct != null)
                {
                    if (connectRoomUid == null)
                    {
                        connectRoomUid = exhaustDuct.RoomConnections.Select(room => room.Uid);
                    }
                    else
                    {
                        // Union merges the rooms connected to either duct and lists a room on both
                        // only once.
                        connectRoomUid = connectRoomUid.Union(exhaustDuct.RoomConnections.Select(room => room.Uid));
                    }
                }
                var dict = this.GetViewFrontNodeDuctIndex(checkSelectRoomList, dragRoom.RoomUid, connectRoomUid, VDuctAirSectionTypes.None);
                nodeDuctRoomIndex = this.CalcConnectRoomIndex(dict);
            }
            VDuctAirSectionTypes dragSection;
            //給気ダクト作図
            dragSection = VDuctAirSectionTypes.給気;
            preSelectedShape = VDiagramDrawing.ViewFrontShapesDuctFromLocation(page, project, supplyPosition, dragRoom, dragSection, true);
            if (preSelectedShape.Y1 != preSelectedShape.Y2)
            {
                if (nodeDuctRoomIndex.Count > 0)
                {
                    VDiagramDrawing.ViewFrontShapesNodeDuct(page, nodeDuctRoomIndex, dragRoom, dragSection);
                }
            }
            //排気ダクト作図
            if (preSelectedShape.Width > 0 && preSelectedShape.Height > 0)
            {
                dragSection = VDuctAirSectionTypes.排気;
                preSelectedShape = VDiagramDrawing.ViewFrontShapesDuctFromLocation(page, project, exhaustPosition, dragRoom, dragSection, true);
                if (preSelectedShape.Y1 != preSelectedShape.Y2)
                {
                    if (nodeDuctRoomIndex.Count > 0)
                    {
                        VDiagramDrawing.ViewFrontShapesNodeDuct(page, nodeDuctRoomIndex, dragRoom, dragSection);
                    }
                }
            }
            return preSelectedShape;
        }

        /// <summary>
        /// 空調機を全熱交換素子できるか確認する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="roomAppliance"></param>
        /// <param name="supplyDuct"></param>
        /// <param name="exhaustDuct"></param>
        /// <returns></returns>
        private bool CanConnectHEX(Project project, RoomAppliance roomAppliance, VDuct supplyDuct, VDuct exhaustDuct)
        {
            // Requires both ducts to pass CanConnectHEXForVDuct; the exhaustDuct check runs only
            // when the supplyDuct check passed.
            bool canConnect = false;
            canConnect = this.CanConnectHEXForVDuct(project, roomAppliance, supplyDuct);
            if (canConnect == true)
            {
                canConnect = this.CanConnectHEXForVDuct(project, roomAppliance, exhaustDuct);
            }
            return canConnect;
        }
    }
}
