/*
 * Keeps the project's rooms in a uid list and runs project-wide passes over them: cache clearing,
 * spec calculation and load calculation each visit the rooms in container order. DeleteRoomDevice
 * removes the AC data tied to a room. It always drops the room's AcRoom, and when that was the
 * last room in its zone it also removes the zone's appliances, in some cases the system's outdoor
 * appliances, and the zone itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    [DataContract]
    public class RoomContainer : CommonEntity.EntityContainer<DoRecordUidList<Room>, Room>
    {
        public RoomContainer()
        {
            // Construction and OnDeserializing both go through Initialize, because
            // DataContractSerializer skips constructors.
            this.Initialize(new System.Runtime.Serialization.StreamingContext());
        }

        [OnDeserializing]
        void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            this.Initialize(context);
        }
        [OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
        }

        void Initialize(System.Runtime.Serialization.StreamingContext context)
        {
        }

        // <summary>
        // 計算用
        // </summary>
        public void ClearCache()
        {
            foreach (Room item in this.Items)
            {
                item.ClearCache();
            }
        }

        #region 以下、新スキーマ対応(2014-11-07)
        /// <summary>
        /// 全室のスペック計算を行います。
        /// </summary>
        /// <param name="project"></param>
        public static void CalculationSpec(Project project)
        {
            // Static: it reads project.RoomContainer rather than this instance, and each room is
            // calculated on its own by Room.CalculationSpec.
            foreach (Room room in project.RoomContainer.Items)
            {
                Room.CalculationSpec(project, room);
            }
        }

        /// <summary>
        /// 全室の負荷計算を行います。
        /// </summary>
        /// <param name="project"></param>
        public static void CalculationLoad(Project project)
        {
            foreach (Room room in project.RoomContainer.Items)
            {
                Room.CalculationLoad(project, room);
            }
        }

        /// <summary>
        /// 室削除に関連するオブジェクト削除
        /// </summary>
        /// <param name="project"></param>
        /// <param name="room"></param>
        public static void DeleteRoomDevice(Project project, Room room)
        {
            // A null room is ignored. A room with no AcRoom of the same Uid also changes nothing,
            // and the Room itself is not removed here.
            if (room == null)
            {
                return;
            }

            // Ver2.0-改修-- 以下処理を追加(REV-68 室データ改修)
            // 空調室削除に伴うゾーン、システム削除の確認を増やし
            // 室のみ削除指定の場合は、ゾーン　システムは削除しない。
            AcRoom acroom = project.AcContainer.Rooms.TryItem(room.Uid);
            if (acroom != null)
            {
                // ゾーンで検索する Ver2.0.100
                IEnumerable<AcRoom> list = project.AcContainer.Rooms.Where(item => item.ZoneUid == acroom.ZoneUid);

                // The zone query includes acroom itself, so a count of one means it is the zone's
                // last room. Example: deleting R1 from a zone holding R1 and R2 gives a count of
                // two, so only R1's AcRoom is removed and the zone stays.
                if (list.Count() == 1)
                {
                    // 機器もゾーンID経由で削除
                    // Ver2.0.100 システム削除から変更
                    List<ZoneAppliance> zapps = project.ApplianceContainer.ZoneApps.Where(item => item.Uid == acroom.ZoneUid).ToList();
                    foreach (ZoneAppliance zapp in zapps)
                    {
                        // Looping over a ToList copy lets entries be removed from zapp.Infos
                        // inside the loop. The linked appliance info leaves the container only
                        // when that removal succeeded.
                        foreach (ZoneApplianceInfo info in zapp.Infos.ToList())
                        {
                            if (zapp.Infos.Remove(info) == true)
                            {
                                project.ApplianceContainer.RemoveAppInfo(info.ApplianceInfo.Uid);
                            }
                        }

                        project.ApplianceContainer.ZoneApps.Remove(zapp);
                    }

                    // システムも削除
                    AcSystem sys = AcRoom.GetAcSystem(project, acroom);

                    if (sys != null)
                    {
                        // 室外機包括ならば室外機も削除
                        if (sys.IsOutdoorAppliancePackageType == true)
                        {
                            // AC室内機がない場合のみ
                            IEnumerable<ApplianceInfo> applianceInfos = ApplianceContainer.GetApplianceInfos(project, sys, false);
                            // Outdoor appliances are removed only for package-type systems, and
                            // only when none of the system's appliance infos is an AC appliance.
                            // Entries marked IsAddedAppliance are kept.
                            if (applianceInfos.Any(item => item.IsAcAppliance) == false)
                            {
                                // システムの室外機のみ削除
                                foreach (ApplianceInfo info in sys.OutdoorApplianceInfoList.Where(item => item.IsAddedAppliance == false))
                                {
                                    project.ApplianceContainer.AppInfos.Remove(info);
                                    // Each removed info is dropped from the container and from the
                                    // system's uid list, so neither still points to it.
                                    sys.OutdoorApplianceInfoUids.Remove(info.Uid);
                                }
                            }
                        }
                    }

                    // ゾーン削除
                    project.AcContainer.Zones.Remove(acroom.ZoneUid);
                }

                // Ver2.0.100 室削除
                project.AcContainer.Rooms.Remove(acroom);
            }
        }
        #endregion 以下、新スキーマ対応(2014-11-07）
    }
}
