/*
 * Keeps shape colours on the active page, the object shown for the current selection and the
 * per-room appliance records in step with the diagram model. Duct shapes are matched by
 * DuctInfoTag equality on a duct Uid and a room Uid. A tag with Guid.Empty as the room and
 * IsVerticalDuct set marks a duct's vertical shape. AppendRelationRemoveDucts gathers the shapes
 * related to one duct shape into a caller's set, and ChangeNotSelectedColor repaints such a set,
 * drops it from ActivePageInfo.SelectedShapes and empties it. ChangeSelectedColor paints shapes,
 * and FillDuct adds a vertical duct shape to the selection once every branch of that duct is
 * painted. All methods read the shared Model.Project.Current containers and ActivePageInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.ViewModel
{
    public partial class VSelectionDrawingViewModel : ViewModelBase
    {
        /// <summary>
        /// Recursive collector that adds to ductShapeList every page shape tied to the duct named
        /// by selectTag, walking between the base-room end, the vertical shape and the branch ends,
        /// and may visit the same shape more than once because the set keeps each shape once.
        /// </summary>
        private void AppendRelationRemoveDucts(Logic.VDiagramDrawing.DuctInfoTag selectTag,
            HashSet<DrawingObjects.SdoShape> ductShapeList)
        {
            // Set when the tag names something other than the base-room end of a non-pass duct, or
            // a pass duct without exactly two rooms; those cases gather shapes directly in the
            // block after the branches instead of recursing.
            var isLoop = false;
            var vContainer = Model.Project.Current.VContainer;
            var vDuct = vContainer.Ducts.TryItem(selectTag.DuctUid);
            if (!selectTag.IsVerticalDuct && !vDuct.IsPass)
            {
                var rootRoom = vDuct.RoomConnections.FirstOrDefault(room => room.IsBase);
                // Only when the selected shape is the base-room end do the branches of every duct
                // sharing that base get pulled in; any other room of a non-pass duct falls to the
                // isLoop block.
                if (!vDuct.IsPass && (rootRoom != null) && (rootRoom.Uid == selectTag.RoomUid))
                {
                    // Ducts of the same air section that share this base room at the same
                    // Position; vDuct itself meets the predicate, so the set is never empty here.
                    var beforeDucts =
                        vContainer.Ducts.Where(
                            duct =>
                                (duct.AirSectionType == vDuct.AirSectionType) &&
                                duct.RoomConnections.Any(
                                    room =>
                                        room.IsBase &&
                                        (room.Uid == rootRoom.Uid) &&
                                        (room.Position == rootRoom.Position)));
                    foreach (var beforeDuct in beforeDucts)
                    {
                        // The query is the same as beforeDucts, so each outer pass recurses over
                        // the same ducts again; the HashSet absorbs the repeated additions.
                        var ducts = vContainer.Ducts.Where(
                            duct =>
                                (duct.AirSectionType == vDuct.AirSectionType) &&
                                duct.RoomConnections.Any(
                                    room =>
                                        room.IsBase &&
                                        (room.Uid == rootRoom.Uid) &&
                                        (room.Position == rootRoom.Position)));
                        foreach (var duct in ducts)
                        {
                            // Recursing with a vertical tag lands in the last branch, which
                            // expands to each non-base room of that duct.
                            var vDuctInfo = new Logic.VDiagramDrawing.DuctInfoTag(duct.Uid, Guid.Empty);
                            vDuctInfo.IsVerticalDuct = true;
                            AppendRelationRemoveDucts(vDuctInfo, ductShapeList);
                        }
                    }
                }
                else
                {
                    isLoop = true;
                }
            }
            else if (!selectTag.IsVerticalDuct && vDuct.IsPass)
            {
                // A pass duct joining exactly two rooms is collected by DuctUid alone, so its
                // shapes for both rooms and any vertical shape all go in together.
                if (vDuct.IsPass && (vDuct.RoomConnections.Count == 2))
                {
                    var ductShapes =
                        ActivePageInfo.Page.Shapes.Where(
                            shape =>
                                (shape.Tag is Logic.VDiagramDrawing.DuctInfoTag) &&
                                ((Logic.VDiagramDrawing.DuctInfoTag) shape.Tag).DuctUid == selectTag.DuctUid);
                    foreach (var ductShape in ductShapes)
                    {
                        ductShapeList.Add(ductShape);
                    }
                }
                else
                {
                    isLoop = true;
                }
            }
            else
            {
                // A vertical tag expands to one tag per branch room; the new tag does not set
                // IsVerticalDuct, so the recursive call is routed by that tag's default value.
                foreach (var vConnection in vDuct.RoomConnections)
                {
                    if (!vConnection.IsBase)
                    {
                        var tempSelectTag = new Logic.VDiagramDrawing.DuctInfoTag(selectTag.DuctUid, vConnection.Uid);
                        AppendRelationRemoveDucts(tempSelectTag, ductShapeList);
                    }
                }
            }
            // Collects the selected shape itself, the duct's vertical shape and, for non-pass
            // ducts, the shape at the shared base-room end.
            if (isLoop)
            {
                //個別設定を反映したシェイプ
                var beforeShape =
                    ActivePageInfo.Page.Shapes.FirstOrDefault(
                        shape => (shape.Tag is Logic.VDiagramDrawing.DuctInfoTag) &&
                                 ((Logic.VDiagramDrawing.DuctInfoTag) shape.Tag).Equals(selectTag));
                if ((beforeShape != null) && !ductShapeList.Contains(beforeShape))
                {
                    ductShapeList.Add(beforeShape);
                }

                //階上および階下反映したシェイプを取得(実際に反映するのは垂直ダクト
                var verticalDuctTag = new Logic.VDiagramDrawing.DuctInfoTag(selectTag.DuctUid, Guid.Empty);
                // Equality with this tag matches only the vertical shape, because the room part is
                // Guid.Empty.
                verticalDuctTag.IsVerticalDuct = true;
                var verticalShapes = ActivePageInfo.Page.Shapes.Where(
                    shape => (shape.Tag is Logic.VDiagramDrawing.DuctInfoTag) &&
                             ((Logic.VDiagramDrawing.DuctInfoTag) shape.Tag).Equals(verticalDuctTag));
                foreach (var verticalShape in verticalShapes)
                {
                    if (!ductShapeList.Contains(verticalShape))
                    {
                        ductShapeList.Add(verticalShape);
                    }
                }

                // A non-pass duct without a base room connection stops here; rootDuct is
                // dereferenced without a null check, so one with a base room needs a duct matching
                // it in the container.
                if (!vDuct.IsPass)
                {
                    // A pass duct skips the base-end lookup, so only its own and vertical shapes
                    // are added.
                    var rootRoom = vDuct.RoomConnections.FirstOrDefault(room => room.IsBase);
                    if (rootRoom == null)
                    {
                        return;
                    }
                    //基準の部屋に繋がっているダクト
                    var rootDuct = vContainer.Ducts.FirstOrDefault(
                        duct =>
                            (duct.AirSectionType == vDuct.AirSectionType) &&
                            duct.RoomConnections.Any(
                                room =>
                                    (room.Uid == rootRoom.Uid) &&
                                    (room.Position == rootRoom.Position) &&
                                    room.IsBase));
                    // vDuct satisfies the predicate, so rootDuct is the first duct in container
                    // order that shares the base room and Position, which may be vDuct itself.
                    var rootDuctTag = new Logic.VDiagramDrawing.DuctInfoTag(rootDuct.Uid, rootRoom.Uid);

                    var shape =
                        ActivePageInfo.Page.Shapes.FirstOrDefault(
                            s => (s.Tag is Logic.VDiagramDrawing.DuctInfoTag) &&
                                 ((Logic.VDiagramDrawing.DuctInfoTag) s.Tag).Equals(rootDuctTag));

                    if ((shape != null) && !ductShapeList.Contains(shape))
                    {
                        ductShapeList.Add(shape);
                    }
                }
            }
        }

        /// <summary>
        /// 選択されたシェイプの色を選択色に変更
        /// </summary>
        public void ChangeSelectedColor(HashSet<DrawingObjects.SdoShape> fillShapes, bool isFocused = true)
        {
            // Collects only shapes tagged DuctInfoTag, which lets FillDuct cast every member's Tag
            // without a type check.
            var fillDuctShapes = new HashSet<DrawingObjects.SdoShape>();
            var parentVDucts = new HashSet<Model.VDuct>();

            // Focus picks between the active and inactive selected palettes; the same choice feeds
            // FillDuct through ductFillColor.
            var roomFillColor = isFocused ? Logic.DrawingTools.roomSelectedFillColor : Logic.DrawingTools.roomSelectedInactiveFillColor;
            var applianceFillColor = isFocused ? Logic.DrawingTools.applianceSelectedFillColor : Logic.DrawingTools.applianceSelectedInactiveFillColor;
            var ductFillColor = isFocused ? Logic.DrawingTools.ductSelectedFillOpaqueColor : Logic.DrawingTools.ductSelectedInactiveFillColor;

            if (fillShapes != null)
            {
                foreach (var fillShape in fillShapes)
                {
                    if (fillShape.Tag is Model.VRoom)
                    {
                        fillShape.FillColor = roomFillColor;
                        fillShape.Refresh();
                    }
                    else if (fillShape.Tag is Logic.VDiagramDrawing.SystemInfoTag)
                    {
                        fillShape.FillColor = applianceFillColor;
                        fillShape.Refresh();
                    }
                    else if (fillShape.Tag is Logic.VDiagramDrawing.DuctInfoTag)
                    {
                        fillShape.FillColor = ductFillColor;
                        fillShape.Refresh();
                        fillDuctShapes.Add(fillShape);

                        var tag = (Logic.VDiagramDrawing.DuctInfoTag) fillShape.Tag;
                        if (!tag.IsVerticalDuct)
                        {
                            // Only branch-end tags are resolved to a parent duct, and each parent
                            // is kept once by the set even when several of its branches are
                            // selected.
                            var parent = GetParentVDuctForDuctShape(tag);
                            if (parent != null)
                            {
                                parentVDucts.Add(parent);
                            }
                        }
                    }
                }

                // Vertical shapes are considered only after every selected shape is painted, so
                // FillDuct sees the complete set of selected branch shapes.
                if (fillDuctShapes.Count > 0 && parentVDucts.Count > 0)
                {
                    foreach (var parentVDuct in parentVDucts)
                    {
                        // A null connection makes FillDuct treat the parent as a whole and paint
                        // its vertical shape only if all branches are in fillDuctShapes.
                        FillDuct(parentVDuct, null, fillDuctShapes, ductFillColor);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the duct owning the tagged shape when the shape is a pass duct, a vertical shape
        /// or a non-base room end; a base-room end or an unknown duct gives null.
        /// </summary>
        private Model.VDuct GetParentVDuctForDuctShape(Logic.VDiagramDrawing.DuctInfoTag tag)
        {
            var container = Model.Project.Current.VContainer;
            Model.VDuct parentVDuct = null;
            var duct = container.Ducts.TryItem(tag.DuctUid);
            if (duct != null)
            {
                if (duct.IsPass || tag.IsVerticalDuct)
                {
                    parentVDuct = duct;
                }
                else
                {
                    var room = duct.RoomConnections.TryItem(tag.RoomUid);
                    // The base-room end is excluded, so selecting only a duct's base end never
                    // triggers vertical filling.
                    if (!room.IsBase)
                    {
                        parentVDuct = duct;
                    }
                }
            }
            return parentVDuct;
        }

        /// <summary>
        /// Returns whether the given duct part counts as filled. With a connection, it is filled
        /// when a shape with that tag is in autoFillDucts. With a null connection, it is filled
        /// when every non-base branch is filled, and the vertical shape is then painted and added
        /// to the selection.
        /// </summary>
        private bool FillDuct(Model.VDuct vDuct, Model.VDuct.RoomConnection roomConnection,
            HashSet<DrawingObjects.SdoShape> autoFillDucts, System.Drawing.Color fillColor)
        {
            Logic.VDiagramDrawing.DuctInfoTag viewTag;
            var isFill = false;
            IEnumerable<DrawingObjects.SdoShape> fillDuctShapes = null;
            var container = Model.Project.Current.VContainer;
            if (roomConnection == null)
            {
                viewTag = new Logic.VDiagramDrawing.DuctInfoTag(vDuct.Uid, Guid.Empty);
                viewTag.IsVerticalDuct = true;
                var isverticalFill = true;

                // Every non-base branch is visited even after one fails, so selected branches are
                // still painted. Example: branches B and C with only B selected paints B, fails C
                // and leaves the vertical shape alone.
                foreach (var otherRoomConnection in vDuct.RoomConnections)
                {
                    if (!otherRoomConnection.IsBase && !FillDuct(vDuct, otherRoomConnection, autoFillDucts, fillColor))
                    {
                        isverticalFill = false;
                    }
                }
                // A duct with no non-base connections keeps the initial true, so its vertical
                // shape is filled.
                isFill = isverticalFill;
            }
            else
            {
                viewTag = new Logic.VDiagramDrawing.DuctInfoTag(vDuct.Uid, roomConnection.Uid);

                fillDuctShapes =
                    autoFillDucts.Where(fillShape =>
                        ((Logic.VDiagramDrawing.DuctInfoTag) fillShape.Tag).Equals(viewTag));
                // Where never returns null, so this reduces to Any; the deferred query is
                // enumerated again by the foreach below.
                isFill = fillDuctShapes != null && fillDuctShapes.Any();
            }

            // Only the vertical case reaches here, taking the vertical shape from the page because
            // it is not in autoFillDucts.
            if (fillDuctShapes == null)
            {
                fillDuctShapes =
                    ActivePageInfo.Page.Shapes.Where(fillShape => fillShape.Tag is Logic.VDiagramDrawing.DuctInfoTag &&
                                      ((Logic.VDiagramDrawing.DuctInfoTag) fillShape.Tag).Equals(viewTag));
            }

            if (isFill)
            {
                foreach (var fillDuctShape in fillDuctShapes)
                {
                    fillDuctShape.FillColor = fillColor;
                    fillDuctShape.Refresh();

                    // Filled shapes join the page selection so a later deselection finds them in
                    // SelectedShapes.
                    if (!ActivePageInfo.SelectedShapes.Contains(fillDuctShape))
                    {
                        ActivePageInfo.SelectedShapes.Add(fillDuctShape);
                    }
                }
            }
            return isFill;
        }


        /// <summary>
        /// 選択解除されたシェイプの色を非選択色に戻す
        /// </summary>
        private void ChangeNotSelectedColor(HashSet<DrawingObjects.SdoShape> removeShapeList)
        {
            // Holds every shape from the list whatever its tag, so shapes with other tags are
            // removed from the selection without being recoloured.
            var removeDuctShapes = new HashSet<DrawingObjects.SdoShape>();
            if (removeShapeList != null)
            {
                foreach (var removeShape in removeShapeList)
                {
                    removeDuctShapes.Add(removeShape);

                    if (removeShape.Tag is Model.VRoom)
                    {
                        removeShape.FillColor = Logic.DrawingTools.roomNotSelectedFillColor;
                        removeShape.Refresh();
                    }
                    else if (removeShape.Tag is Logic.VDiagramDrawing.SystemInfoTag)
                    {
                        removeShape.FillColor = Logic.DrawingTools.applianceNotSelectedFillColor;
                        removeShape.Refresh();
                    }
                    else if (removeShape.Tag is Logic.VDiagramDrawing.DuctInfoTag)
                    {
                        removeShape.FillColor = Logic.DrawingTools.ductNotSelectedFillOpaqueColor;
                        removeShape.Refresh();
                    }
                }

                // Removal happens after all recolouring, iterating the copy rather than the
                // caller's list.
                foreach (var shape in removeDuctShapes)
                {
                    ActivePageInfo.SelectedShapes.Remove(shape);
                }
                // The caller's list is emptied, so the same set can be refilled for the next
                // deselection.
                removeShapeList.Clear();
            }
        }

        /// <summary>
        /// PropertyWindow表示用のデータを取得する
        /// </summary>
        /// <param name="isClick">マウスやタッチによるクリック操作かどうか</param>
        private object GetFocusDataFromSelectedShapes(bool isClick)
        {
            // Priority is an error marker on click, then an appliance system, then a room, then a
            // duct; null when nothing qualifies.
            object data = null;
            var selectedShapes = ActivePageInfo.SelectedShapes;
            if (isClick)
            {
                if (
                    selectedShapes.Any(shape => shape.Tag is Model.ErrorInfo))
                {
                    // Picks the shape with the largest of Y1 and Y2, ties going to the smaller X1.
                    // Example: regions Y(10,30) and Y(40,20) give 30 and 40, so the second wins.
                    var maxErrorShape = selectedShapes.Where(shape => shape.Tag is Model.ErrorInfo)
                        .OrderByDescending(shape => Math.Max(shape.RectRegion.Y1, shape.RectRegion.Y2))
                        .ThenBy(shape => shape.RectRegion.X1)
                        .FirstOrDefault();

                    data = (Model.ErrorInfo) maxErrorShape.Tag;
                }
            }

            if (data == null)
            {
                // These are else-if branches, so a selected system shape without a matching
                // registration returns null even when rooms or ducts are also selected.
                if (
                    selectedShapes.Any(shape => shape.Tag is Logic.VDiagramDrawing.SystemInfoTag))
                {
                    var maxSystemShape = selectedShapes.Where(shape => shape.Tag is Logic.VDiagramDrawing.SystemInfoTag)
                        .OrderByDescending(shape => Math.Max(shape.RectRegion.Y1, shape.RectRegion.Y2))
                        .ThenBy(shape => shape.RectRegion.X1)
                        .FirstOrDefault();

                    var vSystem =
                        ((Logic.VDiagramDrawing.SystemInfoTag) maxSystemShape.Tag).VSystem
                            .Uid;
                    // Takes the first registration across all room appliances for this system Uid.
                    var info =
                        Model.Project.Current.ApplianceContainer.RoomApps.SelectMany(
                            room => room.Infos)
                            .FirstOrDefault(
                                roomInfo => roomInfo.VSystemUid == vSystem);

                    if (info != null)
                    {
                        // TryItem may still yield null, which is returned as-is.
                        var appInfo = Model.Project.Current.ApplianceContainer.AppInfos.TryItem(info.ApplianceInfoUid);
                        data = appInfo;
                    }
                }
                else if (
                    selectedShapes.Any(
                        shape => shape.Tag is Model.VRoom))
                {
                    // No X tiebreak here; OrderByDescending is stable, so equal heights keep
                    // selection order and First takes the earliest.
                    var maxRoomShape = selectedShapes.Where(
                        shape => shape.Tag is Model.VRoom)
                        .OrderByDescending(shape => Math.Max(shape.RectRegion.Y1, shape.RectRegion.Y2))
                        .First();

                    data = (Model.VRoom) maxRoomShape.Tag;
                }
                else if (
                    selectedShapes.Any(
                        shape => shape.Tag is Model.VDuct))
                {
                    // Only shapes whose Tag is a Model.VDuct count; shapes tagged with DuctInfoTag
                    // do not match this test.
                    var maxDuctShape = selectedShapes.Where(
                        shape => shape.Tag is Model.VDuct)
                        .OrderByDescending(shape => Math.Max(shape.RectRegion.Y1, shape.RectRegion.Y2))
                        .First();

                    data = (Model.VDuct) maxDuctShape.Tag;
                }
            }
            return data;
        }

        /// <summary>
        /// 室機仮登録を取得する
        /// </summary>
        /// <param name="roomUid">部屋UID</param>
        /// <returns>室機仮登録</returns>
        private Model.RoomAppliance GetRoomAppliance(Guid roomUid)
        {
            // Get-or-create: a missing record is created, registered in RoomApps and returned, so
            // callers never receive null.
            var container = Model.Project.Current.ApplianceContainer;
            var roomApp = container.RoomApps.TryItem(roomUid);
            if (roomApp == null)
            {
                roomApp = new Model.RoomAppliance();
                roomApp.Uid = roomUid;

                // The record is added before the parent lookup, so it exists even when no parent
                // record is found.
                container.RoomApps.Add(roomApp);

                var room = Model.Project.Current.VContainer.Rooms.TryItem(roomUid);
                // A child room inherits the AC system from the RoomApps entry keyed by its
                // RoomUid; without that entry, AcSystemUid keeps its default.
                if ((room != null) && room.IsChild)
                {
                    var parentRoom = container.RoomApps.TryItem(room.RoomUid);
                    if (parentRoom != null)
                    {
                        roomApp.AcSystemUid = parentRoom.AcSystemUid;
                    }
                }
            }
            return roomApp;
        }

        /// <summary>
        /// 室機仮登録情報の設定
        /// </summary>
        /// <param name="roomAppliance">室機仮登録</param>
        /// <param name="vSystem">系統情報</param>
        /// <param name="selectionInfo">現在選択しているアイテム</param>
        /// <param name="applianceInfoUid">使用する室機UID</param>
        /// <remarks>設定したらupdateがかかる</remarks>
        private void SetRoomApplianceInfo(Model.RoomAppliance roomAppliance, Model.VSystem vSystem,
            Model.ApplianceSelectionInfo selectionInfo, Guid applianceInfoUid)
        {
            // Each room appliance holds at most one info per system, which this upsert keeps by
            // reusing the existing entry.
            var info = roomAppliance.Infos.FirstOrDefault(i => i.VSystemUid == vSystem.Uid);
            if (info == null)
            {
                info = new Model.RoomApplianceInfo();
                info.VSystemUid = vSystem.Uid;
                roomAppliance.Infos.Add(info);
            }

            // Both the current and the previous selection are set to the same object.
            info.SelectionInfo = selectionInfo;
            info.PreSelectionInfo = selectionInfo;
            info.ApplianceInfoUid = applianceInfoUid;
            roomAppliance.Update();
        }

        /// <summary>
        /// 室機仮登録情報を削除
        /// </summary>
        /// <param name="vSystem">系統情報</param>
        private static void RemoveRoomApplianceInfo(Model.VSystem vSystem)
        {
            var container = Model.Project.Current.ApplianceContainer;
            // The record is found through the system's own RoomUid, so systems without a record
            // leave the containers untouched.
            var roomApp = container.RoomApps.TryItem(vSystem.RoomUid);
            if (roomApp != null)
            {
                var info = roomApp.Infos.FirstOrDefault(i => i.VSystemUid == vSystem.Uid);
                if (info != null)
                {
                    roomApp.Infos.Remove(info);

                    var appInfoUid = info.ApplianceInfoUid;
                    // The appliance info referenced by the removed entry is dropped from the
                    // container as well.
                    container.RemoveAppInfo(appInfoUid);
                }

                // The emptiness check runs even when no entry for this system was found, so an
                // already empty record can be removed here too.
                if (!roomApp.Infos.Any())
                {
                    var room = Model.Project.Current.VContainer.Rooms.TryItem(roomApp.Uid);
                    // An empty record of a child room is always removed, whatever its AcSystemUid.
                    if ((room != null) && room.IsChild)
                    {
                        container.RoomApps.Remove(roomApp);
                        return;
                    }

                    // A non-child room keeps an empty record while it still has an AC system
                    // assigned.
                    if (!roomApp.AcSystemUid.HasValue)
                    {
                        container.RoomApps.Remove(roomApp);
                    }
                }
            }
        }
    }
}
