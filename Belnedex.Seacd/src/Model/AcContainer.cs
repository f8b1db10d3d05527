/*
 * Holds a project's air-conditioning model: systems, rooms and zones in DoRecordUidList
 * collections, plus layout block lists. It also derives per-system load totals from them. Each
 * room points to a zone through ZoneUid, and each zone points to a system through SystemUid.
 * SystemLoads follows those links to sum air-conditioned room loads per system, and keeps the
 * result until ClearCache drops it. The static Calculation runs room calculations, then system
 * calculations. For the current project only, it then rebuilds zone loads and reorders the room
 * and zone lists by floor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// Serialized with DataContract, so construction and deserialization both go through Initialize
    /// to guarantee that the collections are never null.
    /// </summary>
    [DataContract]
    public class AcContainer : EntityBase
    {
        public AcContainer()
        {
            // Called with an empty context only because Initialize shares its signature with the
            // serialization callbacks; the context is not used.
            Initialize(new StreamingContext());
        }

        /// <summary>
        /// Creates only the collections that are still null, so after deserialization it keeps the
        /// lists read from the data and fills in only those that were absent.
        /// </summary>
        private void Initialize(StreamingContext context)
        {
            if (Systems == null)
                Systems = new DoRecordUidList<AcSystem>();
            if (Rooms == null)
                Rooms = new DoRecordUidList<AcRoom>();
            if (Zones == null)
                Zones = new DoRecordUidList<AcZone>();
            if (LayoutBlockInfos == null)
                LayoutBlockInfos = new List<AcSystemLayoutBlockInfo>();
            if (UserLayoutBlockInfos == null)
                UserLayoutBlockInfos = new DoRecordList<AcSystemLayoutBlockInfo>();
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {

        }

        /// <summary>
        /// The serializer does not run the constructor, so this is where the collections get
        /// created for deserialized instances. LayoutBlockInfos is not a data member and is always
        /// created here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Initialize(context);
        }

        /// <summary>
        /// The active system is stored by Uid, not by reference, so it survives serialization and
        /// is resolved against Systems on every read.
        /// </summary>
        private Guid? activeSystemUid;

        [DataMember]
        private Guid? ActiveSystemUid
        {
            get { return this.activeSystemUid; }
            // Both delegates given to DoRecordValue write the same field, so applying the old
            // value and applying the new value each just assign it.
            set { DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, this.activeSystemUid, obj => this.activeSystemUid = obj, obj => this.activeSystemUid = obj)); }
        }

        /// <summary>
        /// Returns null when no Uid is set or when Systems.TryItem finds nothing for it. Setting
        /// null clears the stored Uid.
        /// </summary>
        public AcSystem ActiveSystem
        {
            get
            {
                AcSystem acSystem = null;
                if (ActiveSystemUid.HasValue)
                    acSystem = Systems.TryItem(ActiveSystemUid.Value);
                return acSystem;
            }
            set { ActiveSystemUid = value?.Uid; }
        }

        [DataMember]
        public DoRecordUidList<AcSystem> Systems { get; private set; }

        /// <summary>
        /// 空調対象室リスト
        /// </summary>
        [DataMember]
        public DoRecordUidList<AcRoom> Rooms { get; private set; }

        /// <summary>
        /// 空調系統リスト
        /// </summary>
        [DataMember]
        public DoRecordUidList<AcZone> Zones { get; private set; }

        /// <summary>
        /// Cache for SystemLoads; ClearCache resets it to null.
        /// </summary>
        private EntityCollection<AcSystemLoad> systemLoads;

        public EntityCollection<AcSystemLoad> SystemLoads
        {
            get
            {
                // The cache is rebuilt when it is null and also when it is empty, so a project
                // with no systems recomputes on every read.
                if (this.systemLoads == null || !this.systemLoads.Any())
                    this.systemLoads = CreateSystemLoads();
                return this.systemLoads;
            }
        }

        /// <summary>
        /// Builds one AcSystemLoad per system, with the system's Uid, in Systems order. It
        /// accumulates the loads of every air-conditioned room in that system's zones into the
        /// load's LoadValue, and only then runs load.Calculation on the sums.
        /// </summary>
        private EntityCollection<AcSystemLoad> CreateSystemLoads()
        {
            var loads = new EntityCollection<AcSystemLoad>();

            foreach (AcSystem system in this.Systems)
            {
                var load = new AcSystemLoad {Uid = system.Uid};

                LoadValue loadValue = load.LoadValue;

                foreach (AcZone acZone in this.Zones.Where(item => item.SystemUid == system.Uid))
                {
                    // Rooms are read from Project.Current's container, while systems and zones
                    // come from this instance.
                    foreach (AcRoom acRoom in Project.Current.AcContainer.Rooms.Where(item => item.ZoneUid == acZone.Uid))
                    {
                        // Time-based and heating loads come from Room.GetLoadValue(); each
                        // ModelConstants.TimeTypes value is summed into its own slot.
                        ILoadValue roomLoadValue = acRoom.Room.GetLoadValue();
                        if (acRoom.Room.IsAirCondition)
                        {
                            foreach (ModelConstants.TimeTypes time in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                            {
                                var value = Logic.MathUtilities.AddValue(loadValue.IndoorCoolingSHTime.GetValue(time), roomLoadValue.IndoorCoolingSHTime.GetValue(time));
                                loadValue.IndoorCoolingSHTime.SetValue(time, value);
                                value = Logic.MathUtilities.AddValue(loadValue.IndoorCoolingLHTime.GetValue(time), roomLoadValue.IndoorCoolingLHTime.GetValue(time));
                                loadValue.IndoorCoolingLHTime.SetValue(time, value);
                            }
                            loadValue.IndoorHeating = Logic.MathUtilities.AddValue(loadValue.IndoorHeating, roomLoadValue.IndoorHeating);

                            foreach (ModelConstants.TimeTypes time in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                            {
                                var value = Logic.MathUtilities.AddValue(loadValue.OutdoorAirCoolingTime.GetValue(time), roomLoadValue.OutdoorAirCoolingTime.GetValue(time));
                                loadValue.OutdoorAirCoolingTime.SetValue(time, value);
                                value = Logic.MathUtilities.AddValue(loadValue.OutdoorAirCoolingSHTime.GetValue(time), roomLoadValue.OutdoorAirCoolingSHTime.GetValue(time));
                                loadValue.OutdoorAirCoolingSHTime.SetValue(time, value);
                                value = Logic.MathUtilities.AddValue(loadValue.OutdoorAirCoolingLHTime.GetValue(time), roomLoadValue.OutdoorAirCoolingLHTime.GetValue(time));
                                loadValue.OutdoorAirCoolingLHTime.SetValue(time, value);
                            }
                            loadValue.OutdoorAirHeating = Logic.MathUtilities.AddValue(loadValue.OutdoorAirHeating, roomLoadValue.OutdoorAirHeating);
                        }

                        // The simple totals are taken from Room.LoadValue rather than from the
                        // GetLoadValue() result used above.
                        if (acRoom.Room.IsAirCondition)
                        {
                            loadValue.SimpleTotalCooling = Logic.MathUtilities.AddValue(loadValue.SimpleTotalCooling, acRoom.Room.LoadValue.SimpleTotalCooling);
                            loadValue.SimpleTotalHeating = Logic.MathUtilities.AddValue(loadValue.SimpleTotalHeating, acRoom.Room.LoadValue.SimpleTotalHeating);
                        }

                    }
                }

                // Runs after all rooms have been added, so any derived figures are computed from
                // the final sums.
                load.Calculation();
                loads.Add(load);
            }

            return loads;
        }

        /// <summary>
        /// Not a data member: it is rebuilt empty after deserialization, while UserLayoutBlockInfos
        /// is saved.
        /// </summary>
        public IList<AcSystemLayoutBlockInfo> LayoutBlockInfos { get; private set; }
        [DataMember]
        public DoRecordList<AcSystemLayoutBlockInfo> UserLayoutBlockInfos { get; private set; }

        /// <summary>
        /// Reorders rooms so that rooms sharing a floor and zone sit together, with groups in order
        /// of first appearance and rooms sorted by Room.Row within a group. For example, [F1/Z1 row
        /// 2, F2/Z2 row 1, F1/Z1 row 1] becomes [F1/Z1 row 1, F1/Z1 row 2, F2/Z2 row 1]. Rooms
        /// without a Room are grouped under Guid.Empty.
        /// </summary>
        private static void RecreateAcRooms(DoRecordUidList<AcRoom> acRoomList)
        {
            var r = new List<AcRoom>();

            // Anonymous types compare by value, so Distinct leaves one entry per floor/zone pair.
            var sortZones = acRoomList.Select(item => new
            {
                FloorUid = item.Room?.FloorUid ?? Guid.Empty,
                ZoneUid = item.ZoneUid
            }).Distinct().ToList();

            foreach (var sortZone in sortZones)
            {
                var p = acRoomList.Where(item => (item.Room?.FloorUid ?? Guid.Empty) == sortZone.FloorUid && item.ZoneUid == sortZone.ZoneUid).OrderBy(item => item.Room?.Row);
                foreach (var i in p)
                    r.Add(i);
            }

            // The list is only cleared and refilled when the order actually changed, which avoids
            // touching an unchanged list.
            if (!r.SequenceEqual(acRoomList))
            {
                acRoomList.Clear();
                acRoomList.AddRange(r);
            }
        }

        /// <summary>
        /// Orders zones by the floor returned from AcZone.GetZoneBottomFloor, walking the floor
        /// list from its end and skipping rooftop floors.
        /// </summary>
        private static void RecreateAcZones(Project project)
        {
            DoRecordUidList<AcZone> acZoneList = project.AcContainer.Zones;
            DoRecordUidList<Floor> floors = project.FloorContainer.Items;

            var t = new HashSet<AcZone>();
            foreach (Floor floor in floors.Reverse().Where(floor => !floor.IsRoofTop))
            {
                foreach (AcZone acZone in GetFloorZones(project, floor.Uid))
                {
                    Floor floor2 = AcZone.GetZoneBottomFloor(project, acZone.Uid);
                    // A zone spanning several floors is added only at the floor GetZoneBottomFloor
                    // reports, so it appears once, at that floor's position.
                    if (floor.Equals(floor2))
                        t.Add(acZone);
                }
            }

            // Zones with no rooms, or only rooftop rooms, are kept after the placed ones.
            foreach (AcZone acZone in acZoneList)
                t.Add(acZone);

            // As with rooms, the zone list is replaced only when the computed order differs from
            // the current one.
            if (!t.SequenceEqual(acZoneList))
            {
                acZoneList.Clear();
                acZoneList.AddRange(t);
            }
        }

        /// <summary>
        /// Each zone gets a fresh AcZoneLoad before room loads are summed into it, so nothing from
        /// an earlier run accumulates; totals are computed after summation.
        /// </summary>
        private static void CalcAcZones(Project project)
        {
            foreach (AcZone acZone in project.AcContainer.Zones)
            {
                acZone.LoadValue = new AcZoneLoad();
                AcZoneLoad.SummaryRoomLoad(project, acZone);
                acZone.LoadValue.CalcTotalLoad();
            }
        }

        /// <summary>
        /// Clears the per-item caches of rooms, systems and zones, then drops the system load cache
        /// so the next SystemLoads read rebuilds it.
        /// </summary>
        public void ClearCache()
        {
            foreach (AcRoom acRoom in Rooms)
                acRoom.ClearCache();

            foreach (AcSystem acSystem in Systems)
                acSystem.ClearCache();

            foreach (AcZone acZone in Zones)
                acZone.ClearCache();

            this.systemLoads = null;
        }

        /// <summary>
        /// Runs room calculations before system calculations.
        /// </summary>
        public static void Calculation(Project project)
        {
            foreach (AcRoom acRoom in project.AcContainer.Rooms)
                acRoom.Calculation(project);

            foreach (AcSystem acSystem in project.AcContainer.Systems)
                acSystem.Calculation(project);

            // Zone loads and list reordering run only when a current project exists.
            // RecreateAcZones reads room floors, so it runs after rooms are reordered.
            if (Project.IsCurrent)
            {
                CalcAcZones(project);
                RecreateAcRooms(project.AcContainer.Rooms);
                RecreateAcZones(project);
            }
        }

        /// <summary>
        /// Delegates to each system's AcCalculation, in Systems order.
        /// </summary>
        public static void AcCalculation(Project project)
        {
            foreach (AcSystem acSystem in project.AcContainer.Systems)
                acSystem.AcCalculation();
        }

        /// <summary>
        /// Returns the zones of rooms on the given floor, skipping rooms whose Room is null. Zones
        /// follow the order of the rooms, Distinct removes repeats, and rooms whose ZoneUid matches
        /// no zone drop out of the join.
        /// </summary>
        public static IEnumerable<AcZone> GetFloorZones(Project project, Guid floorUid)
        {
            return project.AcContainer.Rooms
                .Where(acRoom => acRoom?.Room != null && acRoom.Room.FloorUid.Equals(floorUid))
                .Join(
                    project.AcContainer.Zones, acRoom => acRoom.ZoneUid, acZone => acZone.Uid, (acRoom, acZone) => acZone)
                .Distinct();
        }

        /// <summary>
        /// Rooms of one zone, sorted by Room.Row.
        /// </summary>
        public static IEnumerable<AcRoom> GetAcZoneRooms(Project project, Guid zoneUid)
        {
            return project.AcContainer.Rooms.Where(acRoom => acRoom.ZoneUid.Equals(zoneUid)).OrderBy(acRoom => acRoom.Room.Row);
        }

        /// <summary>
        /// Returns the floors holding rooms of the zone, in the order of FloorContainer.Items
        /// rather than room order. A null project yields an empty list.
        /// </summary>
        public static IEnumerable<Floor> GetAcZoneFloors(Project project, Guid zoneUid)
        {
            var floors = new List<Floor>();
            if (project != null)
            {
                var floorUids = project.AcContainer.Rooms.Where(acRoom => acRoom.ZoneUid.Equals(zoneUid)).Select(item => item.Room.FloorUid).Distinct();
                foreach (Floor floor in project.FloorContainer.Items)
                    if (floorUids.Any(item => item.Equals(floor.Uid)))
                        floors.Add(floor);
            }
            return floors;
        }
    }
}
