/*
 * Builds the entries for a floor filter: a leading "all" entry, one entry for each project floor
 * whose UID is in a given set, and a trailing "no affiliation" entry when some ventilation system
 * has no target room. Two helpers produce that set of floor UIDs by joining rooms to system link
 * rooms; the second helper only keeps links whose system has a ventilation appliance.
 * SearchDisplayFloorInfo finds a previous choice in a rebuilt list by floor UID and falls back to
 * the "all" entry.
 */
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.ViewModel
{
    public class DisplayFloorInfo
    {
        /// <summary>
        /// Key of the "all" entry; SearchDisplayFloorInfo uses this value for its fallback lookup.
        /// </summary>
        public static Guid AllRoomGuid = Guid.Empty;

        /// <summary>
        /// Created once per process, so the "no affiliation" entry keeps the same key in every list
        /// built during one run, but not across runs.
        /// </summary>
        public static Guid NonRoomGuid = Guid.NewGuid();

        public DisplayFloorInfo(Guid floorUid, string floorName, bool isAll = false,
            bool isAffiliation = true)
        {
            FloorUid = floorUid;
            FloorName = floorName;
            IsAll = isAll;
            IsAffiliation = isAffiliation;
        }

        public Guid FloorUid { get; }

        public string FloorName { get; }

        public bool IsAll { get; }

        public bool IsAffiliation { get; }

        /// <summary>
        /// 換気対象室が存在している階UID取得
        /// </summary>
        public static IEnumerable<Guid> GetVSystemLinkRoomFloorUids(Project project) =>
            project.RoomContainer.Items.Join(project.VContainer.SystemLinkRooms,
                    room => room.Uid,
                    link => link.RoomUid,
                    (room, link) => room
                )
                .Select(room => room.FloorUid)
                .Distinct();

        /// <summary>
        /// 換気対象室が存在している階UID取得
        /// </summary>
        public static IEnumerable<Guid> GetVAppExistsSystemLinkRoomFloorUids(Project project)
        {
            // Only appliances flagged as ventilation appliances that carry a system UID count;
            // link rooms of other systems are filtered out below.
            var vSystemUid = project.ApplianceContainer.AppInfos
                .Where(item => item.IsVAppliance && item.VSystemUid != null)
                .Select(item => item.VSystemUid);
            return project.RoomContainer.Items.Join(
                    project.VContainer.SystemLinkRooms.Where(item => vSystemUid.Contains(item.SystemUid)),
                    room => room.Uid,
                    link => link.RoomUid,
                    (room, link) => room
                )
                .Select(room => room.FloorUid)
                .Distinct();
        }

        public static IList<DisplayFloorInfo> GetDisplayFloorInfos(Project project,
            IEnumerable<Guid> floorUids)
        {
            var list = new List<DisplayFloorInfo>();

            list.Add(new DisplayFloorInfo(AllRoomGuid, "すべて", true));

            // Entry order follows FloorContainer.Items, not floorUids, and a UID repeated in
            // floorUids still yields one entry per floor.
            foreach (var floor in project.FloorContainer.Items.Where(item => floorUids.Contains(item.Uid)))
            {
                list.Add(new DisplayFloorInfo(floor.Uid, floor.Name));
            }

            // IsAffiliation false marks this entry as the bucket for systems that have no
            // TargetRoomUid.
            if (project.VContainer.Systems.Any(item => !item.TargetRoomUid.HasValue))
            {
                list.Add(new DisplayFloorInfo(NonRoomGuid, "所属なし", false, false));
            }

            return list;
        }

        public static DisplayFloorInfo SearchDisplayFloorInfo(IEnumerable<DisplayFloorInfo> displayFloorInfoList,
            DisplayFloorInfo displayFloorInfo)
        {
            DisplayFloorInfo displayInfo = null;

            // A null previous choice skips the UID lookup and goes straight to the fallback.
            if (displayFloorInfo != null)
            {
                displayInfo = displayFloorInfoList.FirstOrDefault(x => x.FloorUid == displayFloorInfo.FloorUid);
            }

            if (displayInfo is null)
            {
                // Also reached when the old floor is missing from the new list; the result is null
                // if the list has no "all" entry either.
                displayInfo = displayFloorInfoList.FirstOrDefault(x => x.FloorUid == AllRoomGuid);
            }

            return displayInfo;
        }
    }
}
