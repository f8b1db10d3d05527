/*
 * Helpers for the pass-duct and move commands of the selection drawing view model, reading and
 * changing the model through Project.Current.VContainer. CreateWorkPassDuct builds a new pass
 * VDuct from the rooms that CreateConnectRoomsForWorkPassDuct lets through, and
 * GetPassDuctForSelectedRooms looks for an existing pass duct that covers the same rooms. The
 * height helpers grow or shrink VRoom.HeightSize within fixed bounds. The IsMove* checks decide
 * whether selected systems or rooms may move, and the Move*ForSystem methods, which do no bounds
 * checks of their own, shift positions and move any system that GetDuplicatePositionSystem reports
 * on the new slot the opposite way.
 */
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.ViewModel
{
    public partial class VSelectionDrawingViewModel : ViewModelBase
    {
        #region private method
        /// <summary>
        /// Filters the selected room shapes down to the rooms a new pass duct may connect. A
        /// selected room is dropped when one of its pass ducts already connects exactly as many
        /// rooms as are selected, all of them selected rooms. If any selected room already has
        /// maxPassDuctCount or more pass ducts, the whole result is emptied at once. A result that
        /// is not empty but has fewer than minPassDuctRoomsCount rooms is emptied too.
        /// </summary>
        private HashSet<VRoom> CreateConnectRoomsForWorkPassDuct(ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            var tempVRooms = ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom).Select(shape => shape.Tag as VRoom);
            HashSet<VRoom> selectVRooms = new HashSet<VRoom>();
            if (tempVRooms.Any())
            {
                foreach (var selectRoom in tempVRooms)
                {
                    var passDucts = VRoom.GetPassDuctCollection(Project.Current, selectRoom);
                    // One room at its pass-duct limit makes the whole selection invalid, so the
                    // set is cleared and the loop stops rather than skipping that room.
                    if (passDucts.Count() < maxPassDuctCount)
                    {
                        bool flg = true;
                        foreach (var duct in passDucts)
                        {
                            // Only a duct with as many connections as there are selected rooms can
                            // match the selection exactly.
                            if (duct.RoomConnections.Count == tempVRooms.Count())
                            {
                                int passDuctCount = 0;
                                foreach (var roomConnect in duct.RoomConnections)
                                {

                                    // Counts connections until the first one that is not a
                                    // selected room. With rooms {A,B,C} selected, a duct on
                                    // {A,B,D} stops at D with a count of 2, which differs from 3,
                                    // so the room is kept. A duct on {C,A,B} counts to 3, so the
                                    // room is not added.
                                    if (tempVRooms.Any(room => room.Uid == roomConnect.Uid))
                                    {
                                        passDuctCount++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                flg = flg && duct.RoomConnections.Count != passDuctCount;//同じ室パスだったら登録しない。  
                            }
                        }
                        if (flg)
                        {
                            selectVRooms.Add(selectRoom);
                        }
                    }
                    else
                    {
                        selectVRooms.Clear();
                        break;
                    }
                }
            }

            // Zero rooms passes through as an empty set. One room with a minimum of two is cleared
            // here.
            if (selectVRooms.Count > 0 && selectVRooms.Count < minPassDuctRoomsCount)
            {
                selectVRooms.Clear();
            }

            return selectVRooms;
        }

        private VDuct CreateWorkPassDuct(ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            // The window mode is reset before the duct is built.
            SetWindowModeNone();

            VDuct vDuct = null;
            var selectVRooms = CreateConnectRoomsForWorkPassDuct(airSectionType);
            // A duct is always returned, even with no connections when the selection was rejected,
            // so callers must check RoomConnections.Count rather than null.
            vDuct = new VDuct();
            vDuct.SpecificType = ModelConstants.VDuctSpecificTypes.パス;
            vDuct.AirSectionType = airSectionType;
            foreach (var room in selectVRooms)
            {
                // Every connection starts at position 0.
                VDuct.RoomConnection temp = new VDuct.RoomConnection(room.Uid, 0);
                temp.IsArrow = false;// 矢印はなしで初期化
                vDuct.RoomConnections.Add(temp);
            }

            return vDuct;
        }

        /// <summary>
        /// Returns an existing pass duct of the selected rooms whose connection count equals the
        /// selection size and for which IsUniquePassDuct returns false when given its room ids and
        /// the selection's ids. It returns null when there is none. If several match, the last one
        /// checked wins.
        /// </summary>
        private VDuct GetPassDuctForSelectedRooms(ModelConstants.VDuctAirSectionTypes airSectionType, HashSet<VRoom> selectVRooms)
        {
            VDuct returnDuct = null;
            List<VDuct> ret = new List<VDuct>();
            foreach (var room in selectVRooms)
            {
                foreach (var duct in VRoom.GetPassDuctCollection(Project.Current, room))
                {
                    // A duct shared by several selected rooms appears in each room's collection,
                    // so the Contains check keeps one copy.
                    if (selectVRooms.Count() == duct.RoomConnections.Count && !ret.Contains(duct))
                    {
                        ret.Add(duct);
                    }
                }
            }
            
            foreach (var duct in ret)
            {
                List<Guid> roomConnections = duct.RoomConnections.Select(room => room.Uid).ToList();
                List<Guid> roomshapes = selectVRooms.Select(room => room.Uid).ToList();
                if (!IsUniquePassDuct(roomConnections, roomshapes))
                {
                    returnDuct = duct;
                }
            }

            return returnDuct;
        }

        /// <summary>
        /// Raises the height of each room by one step, capped at VDiagramDrawing.MaxRoomHeightSize.
        /// Every shape's Tag must be a VRoom, or the cast gives null and the property access
        /// throws.
        /// </summary>
        private void UpSizeRoomHeightToVRoom(HashSet<SdoShape> roomShapes)
        {
            foreach (var roomShape in roomShapes)
            {
                var room = roomShape.Tag as VRoom;
                if (room.HeightSize < VDiagramDrawing.MaxRoomHeightSize)
                {
                    room.HeightSize++;
                }
            }

            return;
        }

        /// <summary>
        /// Lowers each room's height by one, never below 1. A room is left as it is while any duct
        /// connects to it at Position HeightSize - 1, the topmost slot. For example, with
        /// HeightSize 3, a connection at Position 2 blocks shrinking, while connections only at 0
        /// and 1 allow it to drop to 2.
        /// </summary>
        private void DownSizeRoomHeightVRooms(HashSet<SdoShape> roomShapes)
        {
            var container = Project.Current.VContainer;
            foreach(var roomShape in roomShapes)
            {
                var room = roomShape.Tag as VRoom;
                if (room.HeightSize > 1)
                {
                    var ductList = container.Ducts.Where(duct => duct.RoomConnections.Any(rc => rc.Uid == room.Uid));
                    if (!ductList.Any(duct => duct.RoomConnections.Any(rc => rc.Uid == room.Uid && rc.Position == room.HeightSize - 1)))
                    {
                        room.HeightSize--;
                    }
                }

            }

            return;
        }

        /// <summary>
        /// Moving left increases supply positions and decreases exhaust positions, which
        /// MoveLeftForSystem relies on. A selection mixing supply and exhaust systems is refused.
        /// An empty selection returns true.
        /// </summary>
        private bool IsMoveLeftForSystem(HashSet<SdoShape> shapes)
        {
            bool ret = true;
            var supplySystemList = shapes.Where(shape => (shape.Tag as VDiagramDrawing.SystemInfoTag).AirType == ModelConstants.VDuctAirSectionTypes.給気).Select(shape => (shape.Tag as VDiagramDrawing.SystemInfoTag).VSystem);
            var exhaustSystemList = shapes.Where(shape => (shape.Tag as VDiagramDrawing.SystemInfoTag).AirType == ModelConstants.VDuctAirSectionTypes.排気).Select(shape => (shape.Tag as VDiagramDrawing.SystemInfoTag).VSystem);
            if (supplySystemList.Any() && exhaustSystemList.Any())
            {
                ret = false;
            }
            else if (supplySystemList.Any())
            {
                foreach (var system in supplySystemList)
                {
                    var supplyDuct = Project.Current.VContainer.Ducts.TryItem(system.SupplyDuctUid.Value);
                    // The limit comes from the supply duct. With BranchIndex 0, a position of 2 or
                    // more blocks, so positions never pass 2. With BranchIndex 4, a position of 3
                    // blocks, because 3+1 >= 4, so the move can reach at most 3.
                    if ((supplyDuct.BranchIndex == 0 && system.SupplyPosition + 1 >= 3)
                        || (supplyDuct.BranchIndex > 0 && system.SupplyPosition + 1 >= supplyDuct.BranchIndex))
                    {
                        ret = false;
                        break;
                    }
                }
            }
            else if (exhaustSystemList.Any(system => system.ExhaustPosition == 0))
            {
                // An exhaust system already at position 0 cannot be decreased further.
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Applies a left move checked by IsMoveLeftForSystem. Each selected system steps one slot,
        /// and any system GetDuplicatePositionSystem reports on that slot after Update steps back
        /// the opposite way. The branch is chosen by whether any tag is supply, but every tag's
        /// system is moved in it, so the selection must not mix air types.
        /// </summary>
        private void MoveLeftForSystem(HashSet<SdoShape> shapes)
        {
            var systemTagList = shapes.Select(shape => shape.Tag as VDiagramDrawing.SystemInfoTag);

            var supplySystemList = systemTagList.Where(system => system.AirType == ModelConstants.VDuctAirSectionTypes.給気).Select(tag => tag.VSystem);
            if (systemTagList.Any(system => system.AirType == ModelConstants.VDuctAirSectionTypes.給気))
            {
                // Supply positions go up, so the highest position is handled first. For selected
                // positions 1 and 2, position 2 moves to 3 before position 1 moves into the slot 2
                // it left behind.
                foreach (var system in systemTagList.Select(tag => tag.VSystem).OrderByDescending(tag => tag.SupplyPosition))
                {
                    system.SupplyPosition++;
                    system.Update();
                    var duplicatedSupplyPositionSystem = GetDuplicatePositionSystem(system);
                    if (duplicatedSupplyPositionSystem != null)
                    {
                        duplicatedSupplyPositionSystem.SupplyPosition--;
                        duplicatedSupplyPositionSystem.Update();
                    }
                }
            }
            else if (systemTagList.Any(system => system.AirType == ModelConstants.VDuctAirSectionTypes.排気))
            {
                // Exhaust positions go down, so the lowest position moves first, mirroring the
                // supply order.
                foreach (var system in systemTagList.Select(tag => tag.VSystem).OrderBy(tag => tag.ExhaustPosition))
                {
                    system.ExhaustPosition--;
                    system.Update();
                    var duplicatedExhaustPositionSystem = GetDuplicatePositionSystem(system);
                    if (duplicatedExhaustPositionSystem != null)
                    {
                        duplicatedExhaustPositionSystem.ExhaustPosition++;
                        duplicatedExhaustPositionSystem.Update();
                    }
                }
            }
        }

        /// <summary>
        /// This mirrors IsMoveLeftForSystem. Moving right decreases supply positions, so a supply
        /// system at 0 blocks. It increases exhaust positions, so each exhaust system is checked
        /// against its exhaust duct's BranchIndex: when it is 0, the position must stay below 2;
        /// otherwise it must stay below BranchIndex - 1.
        /// </summary>
        private bool IsMoveRightForSystem(HashSet<SdoShape> shapes)
        {
            bool ret = true;
            var supplySystemList = shapes.Where(shape => (shape.Tag as VDiagramDrawing.SystemInfoTag).AirType == ModelConstants.VDuctAirSectionTypes.給気).Select(shape => (shape.Tag as VDiagramDrawing.SystemInfoTag).VSystem);
            var exhaustSystemList = shapes.Where(shape => (shape.Tag as VDiagramDrawing.SystemInfoTag).AirType == ModelConstants.VDuctAirSectionTypes.排気).Select(shape => (shape.Tag as VDiagramDrawing.SystemInfoTag).VSystem);
            if (supplySystemList.Any() && exhaustSystemList.Any())
            {
                ret = false;
            }
            else if (supplySystemList.Any(system => system.SupplyPosition == 0))
            {
                ret = false;
            }
            else if(exhaustSystemList.Any())
            {
                foreach (var system in exhaustSystemList)
                {
                    var exhaustDuct = Project.Current.VContainer.Ducts.TryItem(system.ExhaustDuctUid.Value);
                    if ((exhaustDuct.BranchIndex == 0 && system.ExhaustPosition + 1 >= 3)
                        || (exhaustDuct.BranchIndex > 0 && system.ExhaustPosition + 1 >= exhaustDuct.BranchIndex))
                    {
                        ret = false;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// This mirrors MoveLeftForSystem. Supply systems step down, taken in ascending order, and
        /// exhaust systems step up, taken in descending order. In each case the system nearest the
        /// direction of travel moves first, and any system reported on its new slot shifts back.
        /// </summary>
        private void MoveRightForSystem(HashSet<SdoShape> shapes)
        {
            var container = Project.Current.VContainer;
            var systemTagList = shapes.Select(shape => shape.Tag as VDiagramDrawing.SystemInfoTag);

            if (systemTagList.Any(system => system.AirType == ModelConstants.VDuctAirSectionTypes.給気))
            {
                foreach (var system in systemTagList.Select(tag => tag.VSystem).OrderBy(tag => tag.SupplyPosition))
                {
                    system.SupplyPosition--;
                    system.Update();
                    var duplicatedSupplyPositionSystem = GetDuplicatePositionSystem(system);
                    if (duplicatedSupplyPositionSystem != null)
                    {
                        duplicatedSupplyPositionSystem.SupplyPosition++;
                        duplicatedSupplyPositionSystem.Update();
                    }
                }
            }
            else if (systemTagList.Any(system => system.AirType == ModelConstants.VDuctAirSectionTypes.排気))
            {
                foreach (var system in systemTagList.Select(tag => tag.VSystem).OrderByDescending(tag => tag.ExhaustPosition))
                {
                    system.ExhaustPosition++;
                    system.Update();
                    var duplicatedExhaustPositionSystem = GetDuplicatePositionSystem(system);
                    if (duplicatedExhaustPositionSystem != null)
                    {
                        duplicatedExhaustPositionSystem.ExhaustPosition--;
                        duplicatedExhaustPositionSystem.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Adds up the room counts of every group listed before the room's group in Groups. The
        /// result is that group's first index in Rooms, provided Rooms keeps the groups in the same
        /// order. With groups holding 3 and 2 rooms ahead of it, the result is 5. If the group is
        /// not found, the total of all listed groups is returned.
        /// </summary>
        private int GetGroupIndex(VRoom selectRoom)
        {
            var returnIndex = 0;
            foreach (var group in Project.Current.VContainer.Groups)
            {
                if (group.Uid == selectRoom.GroupUid)
                {
                    break;
                }
                var count = Project.Current.VContainer.Rooms.Where(room => room.GroupUid == group.Uid).Count();
                returnIndex += count;
            }
            return returnIndex;
        }

        /// <summary>
        /// Returns true only when, in every group touched by the selection, the selected room that
        /// comes earliest in Rooms is not already the group's first room. An empty selection
        /// returns false.
        /// </summary>
        private bool IsMoveFrontForRoom(HashSet<SdoShape> selectShapes)
        {
            var container = Project.Current.VContainer;
            bool ret = false;
            
            if (selectShapes.Count > 0)
            {
                Guid groupUid = Guid.Empty;
                VRoom firstRoom = null;
                HashSet<VRoom> firstRooms = new HashSet<VRoom>();
                var index = 0;
                var lastConfirmedIndex = int.MaxValue;

                var selectVRooms = selectShapes.Select(shape => shape.Tag as VRoom);
                foreach (var selectRoom in selectVRooms)
                {
                    // Groups are detected as runs of consecutive selected rooms with the same
                    // GroupUid. When the run changes, the previous run's earliest room is saved
                    // and tracking restarts. The HashSet merges a group that appears in more than
                    // one run.
                    if (groupUid != selectRoom.GroupUid)
                    {
                        if (firstRoom != null)
                        {
                            firstRooms.Add(firstRoom);
                        }
                        firstRoom = null;
                        lastConfirmedIndex = int.MaxValue;
                        groupUid = selectRoom.GroupUid;
                    }
                    // The position is measured on the room found in Rooms by RoomUid, not on the
                    // selected room itself.
                    var masterRoom = container.Rooms.TryItem(selectRoom.RoomUid);
                    firstRoom = firstRoom == null ? masterRoom : firstRoom;
                    index = container.Rooms.IndexOf(masterRoom);
                    if (index < lastConfirmedIndex)
                    {
                        lastConfirmedIndex = index;
                        firstRoom = masterRoom;
                    }
                }

                if (firstRoom != null)
                {
                    firstRooms.Add(firstRoom);
                }
                if (firstRooms.Count > 0)
                {
                    ret = true;
                    foreach (var confirmRoom in firstRooms)
                    {
                        var confirmRoomIndex = GetGroupIndex(confirmRoom);
                        // The room at the group's start index is the group's first room. If the
                        // earliest selected room is that room, it cannot move further forward.
                        var firstRoomIndex = container.Rooms[confirmRoomIndex];
                        if (confirmRoom == firstRoomIndex)
                        {
                            ret = false;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// This mirrors IsMoveFrontForRoom using the selected room that comes latest in Rooms for
        /// each group. It returns false when that room is already the group's last room, and for an
        /// empty selection.
        /// </summary>
        private bool IsMoveBackForRoom(HashSet<SdoShape> selectShapes)
        {
            var container = Project.Current.VContainer;
            bool ret = false;

            if (selectShapes.Count > 0)
            {
                Guid groupUid = Guid.Empty;
                VRoom lastRoom = null;
                HashSet<VRoom> lastRooms = new HashSet<VRoom>();
                var index = 0;
                var lastConfirmedIndex = int.MinValue;

                var selectVRooms = selectShapes.Select(shape => shape.Tag as VRoom);
                foreach (var selectRoom in selectVRooms)
                {
                    if (groupUid != selectRoom.GroupUid)
                    {
                        if (lastRoom != null)
                        {
                            lastRooms.Add(lastRoom);
                        }
                        lastRoom = null;
                        lastConfirmedIndex = int.MinValue;
                        groupUid = selectRoom.GroupUid;
                    }

                    // 子孫室が存在する場合は子孫の末裔室が基準
                    var masterRoom = selectRoom;
                    if (masterRoom.ChildCount > 0)
                    {
                        // Among rooms sharing the selected room's RoomUid, the one with the fewest
                        // children is taken as the reference.
                        masterRoom = container.Rooms.Where(room => room.RoomUid == selectRoom.RoomUid).OrderBy(room => room.ChildCount).FirstOrDefault();
                    }
                    lastRoom = lastRoom == null ? masterRoom : lastRoom;
                    index = container.Rooms.IndexOf(masterRoom);
                    if (index > lastConfirmedIndex)
                    {
                        lastConfirmedIndex = index;
                        lastRoom = masterRoom;
                    }
                }
                if (lastRoom != null)
                {
                    lastRooms.Add(lastRoom);
                }
                if (lastRooms.Count > 0)
                {
                    ret = true;
                    foreach (var confirmRoom in lastRooms)
                    {
                        var confirmRoomIndex = GetGroupIndex(confirmRoom);
                        var count = Project.Current.VContainer.Rooms.Where(room => room.GroupUid == confirmRoom.GroupUid).Count() - 1;
                        // The last room of a group sits at its start index plus its size minus
                        // one. For a group starting at 5 with 4 rooms, that index is 8.
                        var lastRoom2 = container.Rooms[confirmRoomIndex + count];
                        if (confirmRoom == lastRoom2)
                        {
                            ret = false;
                            break;
                        }
                    }
                }
            }
            return ret;
        }
        #endregion
    }
}
