/*
 * Holds a project's collections of systems, design rooms, system-to-room links, duct resistances,
 * PQ curves and Garari entries, and rebuilds them so they stay consistent with the project's
 * rooms, floors and airflow nodes. Calculation runs the rebuild as a fixed sequence. The
 * calculations on design rooms and systems run first. Then design rooms are reordered and systems
 * are rebuilt from them. Links are rebuilt from both, installation locations are repaired from the
 * links, and duct resistances are matched to the systems that remain. The link lookup dictionaries
 * are lazy caches shared by the getter methods and must be dropped through ClearCache whenever
 * SystemLinkRooms is replaced. Several setters send changes through DoRecordServer.SetNewValue
 * instead of assigning fields directly, while the static helpers clamp air volumes, query systems
 * by room, check ventilation changes and create or remove single entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Utilities;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// Seacdの保存コンテナ
    /// </summary>
    [DataContract]
    public class VContainer : EntityBase
    {
        /// <summary>
        /// Uses the same Initialize that runs after deserialization, so a new container and a
        /// loaded one both start with non-null collections.
        /// </summary>
        public VContainer()
        {
            Initialize(new StreamingContext());
        }

        /// <summary>
        /// Creates only the members that are still null, so after deserialization it keeps loaded
        /// values and fills in members absent from the stored data. The context argument is not
        /// used. systems and systemLinkRooms are assigned through their fields rather than their
        /// properties, which keeps these assignments out of DoRecordServer.SetNewValue.
        /// </summary>
        private void Initialize(StreamingContext context)
        {
            if (systems == null)
            {
                systems = new DoRecordUidList<VSystem>();
            }
            if (systemLinkRooms == null)
            {
                systemLinkRooms = new List<VSystemLinkRoom>();
            }
            if (DesignRooms == null)
            {
                DesignRooms = new DoRecordUidList<VDesignRoom>();
            }
            if (Gararis == null)
            {
                Gararis = new DoRecordUidList<Garari>();
            }
            if (PqCurves == null)
            {
                PqCurves = new DoRecordUidList<VPqCurve>();
            }
            if (DuctResistances == null)
            {
                DuctResistances = new DoRecordUidList<VDuctResistance>();
            }
            if (DuctResistanceDefine == null)
            {
                DuctResistanceDefine = new VDuctResistanceDefine();
            }
            if (Ducts == null)
            {
                Ducts = new DoRecordUidList<VDuct>();
            }
            if (Groups == null)
            {
                Groups = new DoRecordUidList<VGroup>();
            }
            if (Rooms == null)
            {
                Rooms = new DoRecordUidList<VRoom>();
            }
        }

        /// <summary>
        /// Has an empty body; all setup happens after members are read, in OnDeserialized.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {

        }

        /// <summary>
        /// DataContractSerializer does not run the constructor, so without this call any collection
        /// missing from stored data would stay null, and loops such as those in Calculation would
        /// throw.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Initialize(context);
        }

        /// <summary>
        /// 系統(VSystemの集合)
        /// </summary>
        [DataMember]
        public DoRecordUidList<VSystem> Systems
        {
            get
            {
                return systems;
            }
            // Both callback slots of the DoRecordValue receive the same lambda. That lambda is the
            // only code that writes the field, so whichever slot DoRecordServer invokes stores its
            // argument in systems.
            set
            {
                Action<DoRecordUidList<VSystem>> setProc = (obj) => { systems = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<DoRecordUidList<VSystem>>(value, systems, setProc, setProc));
            }
        }
        private DoRecordUidList<VSystem> systems;

        /// <summary>
        /// 部屋(VDesignRoomの集合)
        /// </summary>
        [DataMember]
        public DoRecordUidList<VDesignRoom> DesignRooms { get; private set; }

        /// <summary>
        /// 系統と部屋のリンク
        /// </summary>
        [DataMember]
        public IList<VSystemLinkRoom> SystemLinkRooms
        {
            get
            {
                return systemLinkRooms;
            }
            // Uses the same pattern as Systems. Replacing the list here does not reset the cached
            // link dictionaries. RecreateSystemLinkRooms calls ClearCache right after assigning,
            // and any other code that replaces the list needs to do the same.
            set
            {
                Action<IList<VSystemLinkRoom>> setProc = (obj) => { systemLinkRooms = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<IList<VSystemLinkRoom>>(value, systemLinkRooms, setProc, setProc));
            }
        }
        private IList<VSystemLinkRoom> systemLinkRooms;

        /// <summary>
        /// 管抵抗入力
        /// </summary>
        [DataMember]
        public DoRecordUidList<VDuctResistance> DuctResistances { get; private set; }

        /// <summary>
        /// 管抵抗定義
        /// </summary>
        [DataMember]
        public VDuctResistanceDefine DuctResistanceDefine { get; set; }

        /// <summary>
        /// ガラリの集合
        /// </summary>
        [DataMember]
        public DoRecordUidList<Garari> Gararis { get; set; }

        /// <summary>
        /// PQ線図の集合
        /// </summary>
        [DataMember]
        public DoRecordUidList<VPqCurve> PqCurves { get; set; }

        /// <summary>
        /// ダクト(VDuctの集合)
        /// </summary>
        [DataMember]
        [Obsolete("Ver1.0専用")]
        public DoRecordUidList<VDuct> Ducts { get; private set; }

        /// <summary>
        /// 系統(VGroupの集合)
        /// </summary>
        [DataMember]
        [Obsolete("Ver1.0専用")]
        public DoRecordUidList<VGroup> Groups { get; private set; }

        /// <summary>
        /// 部屋(VRoomの集合)
        /// </summary>
        [DataMember]
        [Obsolete("Ver1.0専用")]
        public DoRecordUidList<VRoom> Rooms { get; private set; }

        /// <summary>
        /// 次に使用すべきダクト名用インデックスA1
        /// </summary>
        [DataMember]
        [Obsolete("Ver1.0専用")]
        public int NextDuctNameIndexA1
        {
            get
            {
                return nextDuctNameIndexA1;
            }
            // Uses the same SetNewValue pattern as Systems; the field stays 0 until it is set or
            // loaded.
            set
            {
                Action<int> setProc = (obj) => { nextDuctNameIndexA1 = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, nextDuctNameIndexA1, setProc, setProc));
            }
        }
        private int nextDuctNameIndexA1;

        /// <summary>
        /// 次に使用すべきインデックスA2
        /// </summary>
        [DataMember]
        [Obsolete("Ver1.0専用")]
        public int NextDuctNameIndexA2
        {
            get
            {
                return nextDuctNameIndexA2;
            }
            // Uses the same pattern as NextDuctNameIndexA1.
            set
            {
                Action<int> setProc = (obj) => { nextDuctNameIndexA2 = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, nextDuctNameIndexA2, setProc, setProc));
            }
        }
        private int nextDuctNameIndexA2;

        /// <summary>
        /// ダクト番号を計算書に記入するか
        /// </summary>
        [Obsolete("Ver1.0専用")]
        public bool IsDuctNameWriteForLayout { get; set; }

        /// <summary>
        /// Lazy cache that maps a system Uid to the Uids of its linked rooms.
        /// GetSystemLinkRoomUidsDic builds it and ClearCache resets it. It has no DataMember, so it
        /// is never serialized and is null after loading.
        /// </summary>
        private Dictionary<Guid, HashSet<Guid>> systemLinkRoomUidsDic;

        /// <summary>
        /// Reverse cache of the same links, mapping a room Uid to its linked system Uids, with the
        /// same build and reset rules.
        /// </summary>
        private Dictionary<Guid, HashSet<Guid>> roomLinkSystemUidsDic;

        /// <summary>
        /// 各系統のリンク部屋UidのDictionary取得
        /// </summary>
        /// <returns></returns>
        public Dictionary<Guid, HashSet<Guid>> GetSystemLinkRoomUidsDic()
        {
            // Built only on first use after construction, loading or ClearCache, and later calls
            // return the same instance. Example: links (S1,R1), (S1,R2), (S2,R1) give S1→{R1,R2}
            // and S2→{R1}. A repeated pair adds nothing because the values are sets.
            if (systemLinkRoomUidsDic == null)
            {
                systemLinkRoomUidsDic = new Dictionary<Guid, HashSet<Guid>>();

                foreach (var item in SystemLinkRooms)
                {
                    HashSet<Guid> set = null;
                    // For a new key, TryGetValue leaves set null, which is the signal to create
                    // and register an empty set before adding to it.
                    systemLinkRoomUidsDic.TryGetValue(item.SystemUid, out set);
                    if (set == null)
                    {
                        set = new HashSet<Guid>();
                        systemLinkRoomUidsDic.Add(item.SystemUid, set);
                    }
                    set.Add(item.RoomUid);
                }
            }
            return systemLinkRoomUidsDic;
        }

        /// <summary>
        /// 各部屋のリンク系統UidのDictionary取得
        /// </summary>
        /// <returns></returns>
        public Dictionary<Guid, HashSet<Guid>> GetRoomLinkSystemUidsDic()
        {
            // Mirrors GetSystemLinkRoomUidsDic with keys and values swapped: the same links
            // (S1,R1), (S1,R2), (S2,R1) give R1→{S1,S2} and R2→{S1}.
            if (roomLinkSystemUidsDic == null)
            {
                roomLinkSystemUidsDic = new Dictionary<Guid, HashSet<Guid>>();

                foreach (var item in SystemLinkRooms)
                {
                    HashSet<Guid> set = null;
                    roomLinkSystemUidsDic.TryGetValue(item.RoomUid, out set);
                    if (set == null)
                    {
                        set = new HashSet<Guid>();
                        roomLinkSystemUidsDic.Add(item.RoomUid, set);
                    }
                    set.Add(item.SystemUid);
                }
            }
            return roomLinkSystemUidsDic;
        }

        /// <summary>
        /// 系統のリンク部屋Uidの列挙取得
        /// </summary>
        /// <param name="system"></param>
        /// <returns></returns>
        public IEnumerable<Guid> GetSystemLinkRoomUids(VSystem system)
        {
            // The local shadows the field and holds the cached dictionary, building it if needed.
            // A system with no links gets a new empty list, so callers can always enumerate the
            // result. A found entry returns the cached set itself. A null system throws on
            // system.Uid.
            var systemLinkRoomUidsDic = GetSystemLinkRoomUidsDic();
            if (systemLinkRoomUidsDic.ContainsKey(system.Uid))
            {
                return systemLinkRoomUidsDic[system.Uid];
            }
            else
            {
                return new List<Guid>();
            }
        }

        /// <summary>
        /// 辞書のキャッシュクリア
        /// </summary>
        public void ClearCache()
        {
            // Both caches are dropped together, and the next call to either getter rebuilds from
            // the current SystemLinkRooms.
            systemLinkRoomUidsDic = null;
            roomLinkSystemUidsDic = null;
        }

        /// <summary>
        /// 再計算
        /// </summary>
        public static void Calculation(Project project)
        {
            // A null project makes the whole recalculation do nothing.
            if (project == null)
            {
                return;
            }

            // These three calculations run before any list is rebuilt, and the rebuild steps below
            // work on their results.
            VDesignRoom.Calculation(project);
            VSystem.Calculation(project);
            VDesignRoom.CalcAirVolume(project);

            // The order matters. RecreateSystems reads DesignRooms, and RecreateSystemLinkRooms
            // joins DesignRooms with Systems. The installation-location step reads links through
            // the cache that RecreateSystemLinkRooms clears. UpdateDuctResistance matches
            // resistances against the final Systems list.
            RecreateDesignRooms(project);
            RecreateSystems(project);
            RecreateSystemLinkRooms(project);
            UpdateSystemInstallationLocationDefault(project);
            UpdateDuctResistance(project);
        }

        /// <summary>
        /// 計算書用の部屋リストの再計算
        /// </summary>
        public static void RecreateDesignRooms(Project project)
        {
            // The list is fetched once and changed in place, so the DesignRooms property is never
            // reassigned.
            DoRecordUidList<VDesignRoom> designRooms = project.VContainer.DesignRooms;

            List<VDesignRoom> newDesignRooms = new List<VDesignRoom>();

            // This is an inner join. A design room whose RoomUid matches no item in
            // RoomContainer.Items is dropped, and a room without design rooms adds nothing. Rows
            // are sorted by room Row, then by design room Index. Example: room A with Row 2 and
            // room B with Row 1, plus design rooms a0 (A, 0), b1 (B, 1) and b0 (B, 0), give b0,
            // b1, a0.
            newDesignRooms.AddRange(
                from item in
                    (from room in project.RoomContainer.Items
                     join designRoom in designRooms on room.Uid equals designRoom.RoomUid
                     select new { room, designRoom })
                .OrderBy(item => item.room.Row).ThenBy(item => item.designRoom.Index)
                select item.designRoom
                );

            // The list is cleared and refilled only when the new sequence differs element by
            // element from the current one, so an unchanged order causes no Clear or AddRange.
            if (!newDesignRooms.SequenceEqual(designRooms))
            {
                designRooms.Clear();
                designRooms.AddRange(newDesignRooms);
            }
        }

        /// <summary>
        /// 系統リストの再計算
        /// </summary>
        public static void RecreateSystems(Project project)
        {
            // With no design rooms, the system list is left exactly as it is, including systems
            // the rebuild below would otherwise drop.
            if (project.VContainer.DesignRooms.Any())
            {
                DoRecordUidList<VSystem> systems = project.VContainer.Systems;
                // The set discards repeats, so a system referenced by several design rooms, or
                // found by both passes, is added once.
                HashSet<VSystem> alphaSystems = new HashSet<VSystem>();

                // 部屋リンク系統
                foreach (var item in project.VContainer.DesignRooms)
                {
                    // A design room without a system, or one pointing at a Uid that TryItem does
                    // not resolve, adds nothing.
                    if (item.VSystemUid.HasValue)
                    {
                        VSystem system = systems.TryItem(item.VSystemUid.Value);
                        if (system != null)
                        {
                            alphaSystems.Add(system);
                        }
                    }
                }

                // 非部屋リンク系統追加
                IEnumerable<IGrouping<VSystem.VAppTypes, VSystem>> sheetStrikedSystems1 = systems.Where(sys => sys.TargetRoomUid == null).GroupBy(sys => sys.AppType);
                // Systems with a null TargetRoomUid are grouped by AppType and appended type by
                // type, in the order VSystem.GetVAppTypes returns the types. A group whose type is
                // not in that sequence is not added. Within a group, entries are sorted with
                // TextTools.CompareNumberTo on AppNumber.
                if (sheetStrikedSystems1.Any())
                {
                    foreach (var vAppType in VSystem.GetVAppTypes())
                    {
                        var targetGroup = sheetStrikedSystems1.FirstOrDefault(grp => grp.Key == vAppType);
                        if (targetGroup != null)
                        {
                            // The grouping is copied into a list because List.Sort sorts in place.
                            var sortGrp = targetGroup.Select(x => x).ToList();
                            sortGrp.Sort((a, b) => TextTools.CompareNumberTo(a.AppNumber, b.AppNumber));
                            foreach (var item in sortGrp)
                            {
                                alphaSystems.Add(item);
                            }
                        }
                    }
                }

                // Any system that is neither referenced by a design room nor has a null
                // TargetRoomUid is missing from the set, so it disappears from Systems when the
                // list is rewritten here.
                if (!alphaSystems.SequenceEqual(systems))
                {
                    systems.Clear();
                    systems.AddRange(alphaSystems);
                }
            }
        }

        /// <summary>
        /// 部屋と系統のリンク情報再計算
        /// </summary>
        static void RecreateSystemLinkRooms(Project project)
        {
            // リンクリスト作り直し
            List<VSystemLinkRoom> newSystemLinkRooms = (VDesignRoom.GetRoomSortDesignRooms(project)
                            .Where(item => item.VSystemUid != null)
                            .Join(project.VContainer.Systems, designRoom => designRoom.VSystemUid, system => (Guid?)system.Uid,
                            (designRoom, system) => new VSystemLinkRoom(system.Uid, designRoom.RoomUid))
                            ).ToList();

            // 一致判定
            bool isChanged = (project.VContainer.SystemLinkRooms.Count != newSystemLinkRooms.Count);
            // The new list holds one link per design room that has a system; a design room whose
            // VSystemUid matches no system yields no link. The count check comes first so the
            // pairwise loop stays within both lists. Links are compared by SystemUid and RoomUid
            // because each rebuild creates new VSystemLinkRoom objects.
            if (!isChanged)
            {
                for (int i = 0; i < newSystemLinkRooms.Count; i++)
                {
                    VSystemLinkRoom nowLinkRoom = project.VContainer.SystemLinkRooms[i];
                    VSystemLinkRoom nextLinkRoom = newSystemLinkRooms[i];
                    if (nowLinkRoom.SystemUid != nextLinkRoom.SystemUid ||
                        nowLinkRoom.RoomUid != nextLinkRoom.RoomUid)
                    {
                        isChanged = true;
                        break;
                    }
                }
            }

            // 変化があったら、切り替え
            if (isChanged)
            {
                // Assigning through the property sends the change through
                // DoRecordServer.SetNewValue. ClearCache must follow so that
                // GetSystemLinkRoomUids, used next by UpdateSystemInstallationLocationDefault,
                // sees the new links.
                project.VContainer.SystemLinkRooms = newSystemLinkRooms;
                project.VContainer.ClearCache();
            }
        }

        /// <summary>
        /// 系統機器置場デフォルト更新
        /// </summary>
        /// <param name="project"></param>
        static void UpdateSystemInstallationLocationDefault(Project project)
        {
            // A floor Uid, when present, decides alone: a valid floor keeps the system unchanged
            // even if its room Uid is invalid. Without a floor, the room Uid is checked, and with
            // neither set the location is reset.
            foreach (var system in project.VContainer.Systems)
            {
                // 設置室と設置階が不正だったら、設定しなおし
                bool isUpdate = false;
                if (system.InstallationFloorUid != null)
                {
                    if (!project.FloorContainer.Items.Contains(system.InstallationFloorUid.Value))
                    {
                        isUpdate = true;
                    }
                }
                else if (system.InstallationRoomUid != null)
                {
                    if (!project.RoomContainer.Items.Contains(system.InstallationRoomUid.Value))
                    {
                        isUpdate = true;
                    }
                }
                else
                {
                    isUpdate = true;
                }
                
                if (isUpdate)
                {
                    // 最も早いリンク部屋を設置室にする。

                    // リンク部屋Uid列挙
                    IEnumerable<Guid> roomUids = project.VContainer.GetSystemLinkRoomUids(system);

                    // The reset takes the first Uid from the system's linked room set, or null
                    // when there are no links, and clears the floor. Example: a system whose floor
                    // Uid no longer exists and which links rooms {R1} ends up with room R1 and no
                    // floor.
                    system.InstallationRoomUid = roomUids.Any() ? (Guid?)roomUids.First() : null;
                    system.InstallationFloorUid = null;
                }
            }
        }

        /// <summary>
        /// 管抵抗表更新
        /// <para>開口数更新、ファン数更新、管抵抗再計算</para>
        /// </summary>
        static void UpdateDuctResistance(Project project)
        {
            // Openings on the definition are updated before any resistance is touched, because
            // UpdateElementCounts and ReCalcDuctResistance below receive this same definition.
            project.VContainer.DuctResistanceDefine.UpdateOpenings();

            var resistances = project.VContainer.DuctResistances;
            // 現在の管抵抗を辞書化
            Dictionary<Guid, VDuctResistance> resistanceDic = new Dictionary<Guid, VDuctResistance>();
            // The dictionary is keyed by VSystemUid, so two resistances for the same system would
            // make Add throw ArgumentException.
            foreach (var item in resistances)
            {
                resistanceDic.Add(item.VSystemUid, item);
            }

            // 有効になってるUid
            var validDuctResistanceUids = new HashSet<Guid>();

            // 計算対象系統を作る
            foreach (var sameAppVSystem in project.VContainer.Systems)
            {
                VDuctResistance resistance = null;
                resistanceDic.TryGetValue(sameAppVSystem.Uid, out resistance);
                // A system without a resistance gets a new one with the definition's default local
                // rate and rounding. It is appended to the list immediately, and its Uid is
                // registered as valid below, so the cleanup loop keeps it.
                if (resistance == null)
                {
                    resistance = new VDuctResistance()
                    {
                        VSystemUid = sameAppVSystem.Uid,
                        LocalResistanceRate = project.VContainer.DuctResistanceDefine.DefaultLocalRate,
                        Round = project.VContainer.DuctResistanceDefine.DefaultRound,
                    };
                    resistances.Add(resistance);
                }

                // 開口数算出
                int vSystemOpeningCount = 0;
                {
                    // Only the first airflow node whose SystemUid matches is used, and only if
                    // IsApp is set; otherwise the count stays 0. Nodes returned by GetLinkNodes
                    // with GateTypes.None and NodeTypes.室 are counted when their type is 換気口.
                    VAirflowNode afNode = project.VAirflowContainer.Nodes.FirstOrDefault(item => item.SystemUid == sameAppVSystem.Uid);
                    if (afNode != null && afNode.IsApp)
                    {
                        // 系統のノードから、リンクしている換気口を取得して数える
                        IEnumerable<VAirflowNode> linkNodes = project.VAirflowContainer.GetLinkNodes(afNode, VAirflowJunction.GateTypes.None, VAirflowNode.NodeTypes.室);
                        foreach (VAirflowNode innerrNode in linkNodes)
                        {
                            if (innerrNode.NodeType == VAirflowNode.NodeTypes.換気口)
                            {
                                // 制気口数にカウント
                                vSystemOpeningCount++;
                            }
                        }
                    }
                }

                // 制気口数更新
                Project.PauseRecord();
                // The list holds a single entry labelled ガラリ, and a count of 0 is stored as null
                // rather than 0. Example: three matching nodes give one entry of 3, and none gives
                // one entry of null. The list is built between PauseRecord and ResumeRecord, while
                // the Clear and AddRange on OpeningCounts happen after ResumeRecord.
                List<KeyValuePair<decimal?>> newOpeningCounts = new List<KeyValuePair<decimal?>>();
                newOpeningCounts.Add(new KeyValuePair<decimal?>("ガラリ", vSystemOpeningCount == 0 ? null : (decimal?)vSystemOpeningCount));
                Project.ResumeRecord();
                // OpeningCounts is rewritten only when it differs from the new list, so an
                // unchanged resistance keeps its list as it is.
                if (!resistance.OpeningCounts.SequenceEqual(newOpeningCounts))
                {
                    resistance.OpeningCounts.Clear();
                    resistance.OpeningCounts.AddRange(newOpeningCounts);
                }

                // 要素数更新
                resistance.UpdateElementCounts(project.VContainer.DuctResistanceDefine);

                // 管抵抗再計算
                resistance.ReCalcDuctResistance(sameAppVSystem, project.VContainer.DuctResistanceDefine);

                // 有効Uid登録
                validDuctResistanceUids.Add(resistance.Uid);
            }

            // 無効のものを削除
            for (int i = resistances.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so RemoveAt does not shift entries that have not been
                // checked yet. Every current system's resistance was registered above, so the loop
                // removes each resistance whose VSystemUid matched no current system. Example:
                // resistances for S1 and S2, with Systems now S1 and S3, keep S1's entry, keep the
                // new S3 entry and remove S2's.
                VDuctResistance resistance = resistances[i];
                if (!validDuctResistanceUids.Contains(resistance.Uid))
                {
                    resistances.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// 丸めを考慮した風量取得
        /// </summary>
        /// <param name="airVolume"></param>
        /// <param name="roundUpUnitValue"></param>
        /// <returns></returns>
        public static decimal GetRoundUpAirVolume(decimal airVolume, decimal roundUpUnitValue)
        {
            // Rounds up to a multiple of the unit: volume 101, unit 10 gives ceiling(101/10)*10 =
            // 110, and 100 stays 100. Fractional volumes and units also round up (100.5 gives
            // 110). A unit of zero throws DivideByZeroException.
            decimal result = Math.Ceiling(airVolume / roundUpUnitValue) * roundUpUnitValue;
            // The result is capped at 999999999, the same upper bound GetEffectiveRangeAirVolume
            // uses. There is no lower cap, so a volume of -15 with unit 10 gives ceiling(-1.5)*10
            // = -10.
            if (result > 999999999m)
            {
                result = 999999999m;
            }
            return result;
        }

        /// <summary>
        /// 有効な対象範囲内の風量を取得
        /// <para>0.0 &lt;= 風量 &lt;= 999999999.0 </para>
        /// </summary>
        /// <param name="airVolume"></param>
        /// <returns></returns>
        public static decimal? GetEffectiveRangeAirVolume(decimal? airVolume)
        {
            // Null passes through unchanged, and other values are clamped to 0..999999999, so -5
            // becomes 0 and 1000000000 becomes 999999999.
            if (airVolume != null)
            {
                if (airVolume > 999999999m)
                {
                    airVolume = 999999999m;
                }
                else if (airVolume < 0m)
                {
                    airVolume = 0m;
                }
            }

            return airVolume;
        }

        /// <summary>
        /// 指定部屋Uidに該当する系統列挙を部屋順で取得
        /// </summary>
        /// <param name="project"></param>
        /// <param name="roomUid"></param>
        /// <returns></returns>
        public static IEnumerable<VSystem> GetVSystems(Project project, Guid roomUid)
        {
            // Design rooms for the room that have a system are sorted by Index and joined to
            // Systems. The join keeps that order, skips Uids missing from Systems and yields a
            // system once per matching design room, so two design rooms pointing at one system
            // list it twice. ToList copies the result, so later changes to the collections do not
            // alter it.
            return (from item in
                (from designRoom in project.VContainer.DesignRooms
                 where (designRoom.RoomUid == roomUid && designRoom.VSystemUid != null)
                 select designRoom).OrderBy(item => item.Index)
                    join system in project.VContainer.Systems on item.VSystemUid equals system.Uid
                    select system).ToList();
        }

        /// <summary>
        /// 指定部屋Uidに該当する系統のうち、指定ダクトを使う系統を部屋順で取得
        /// </summary>
        public static IEnumerable<VSystem> GetVSystems(Project project, Guid roomUid, VDuct duct)
        {
            // Keeps the systems whose DuctPositionList has an entry whose Duct Uid equals the
            // given duct's Uid, in the order of the first overload. The null-conditional avoids
            // dereferencing a null duct.
            return GetVSystems(project, roomUid).Where(system => system.DuctPositionList.Any(item => item.Duct.Uid == duct?.Uid)).ToList();
        }

        /// <summary>
        /// 機器情報が属する系統を取得（無ければ null）
        /// </summary>
        public static VSystem GetVSystem(Project project, ApplianceInfo applianceInfo)
        {
            // A null applianceInfo and a null VSystemUid both return null; otherwise the result is
            // whatever TryItem returns for the Uid.
            if (applianceInfo?.VSystemUid == null)
            {
                return null;
            }
            return project.VContainer.Systems.TryItem(applianceInfo.VSystemUid.Value);
        }

        /// <summary>
        /// 部屋の換気種別を変更できるか
        /// </summary>
        /// <param name="project"></param>
        /// <param name="roomUid"></param>
        /// <param name="ventilationType"></param>
        /// <returns></returns>
        public static bool IsRoomVentilationChangeable(Project project, Guid roomUid, ModelConstants.VentilationTypes ventilationType)
        {
            // Starts as changeable, and only a linked system of a disallowed type blocks the
            // change. 一種, and any type without a case, return true. 二種 allows only None, 給気ファン and
            // 外気処理機, 三種 allows only None and 排気ファン, and 自然換気 allows only None. Example: a room
            // linked to a 排気ファン system can change to 三種 but not to 二種 or 自然換気.
            bool result = true;

            IEnumerable<VSystem> systems = GetVSystems(project, roomUid);
            switch (ventilationType)
            {
                case ModelConstants.VentilationTypes.二種:
                    if (systems.Any(item => item.AppType != VSystem.VAppTypes.None &&
                                            item.AppType != VSystem.VAppTypes.給気ファン &&
                                            item.AppType != VSystem.VAppTypes.外気処理機))
                    {
                        result = false;
                    }
                    break;

                case ModelConstants.VentilationTypes.三種:
                    if (systems.Any(item => item.AppType != VSystem.VAppTypes.None &&
                                            item.AppType != VSystem.VAppTypes.排気ファン))
                    {
                        result = false;
                    }
                    break;

                case ModelConstants.VentilationTypes.自然換気:
                    if (systems.Any(item => item.AppType != VSystem.VAppTypes.None))
                    {
                        result = false;
                    }
                    break;

                case ModelConstants.VentilationTypes.一種:
                    break;
            }

            return result;
        }

        /// <summary>
        /// ガラリの新規作成
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="garariType">ガラリの種類</param>
        /// <param name="isPasteGarariNode">貼り付けか</param>
        /// <param name="pasteAppNumber">貼り付TAG</param>
        public static Guid CreateGarari(Project project, Guid sheetUid, Garari.GarariTypes garariType, bool isPasteGarariNode = false, string pasteAppNumber = null)
        {
            // Uid生成
            Guid garariUid = Guid.NewGuid();
            string appNumber;

            // When pasting, the given app number is used as is, possibly null, and sheetUid goes
            // unused. Otherwise Garari.GetNewAppNumber supplies one for the sheet and type.
            if (isPasteGarariNode)
            {
                appNumber = pasteAppNumber;
            }
            else
            {
                appNumber = Garari.GetNewAppNumber(project, sheetUid, garariType);
            }

            // A new entry starts with one unit, an opening ratio of 0.70, and a wind speed of 3.0
            // for 給気用ガラリ or 4.0 for any other type. The generated Uid is returned so callers can
            // refer to the entry.
            Garari newGarari = new Garari()
            {
                Uid = garariUid,
                GarariType = garariType,
                AppNumber = appNumber,
                UnitCount = 1m,
                WindSpeed = garariType == Garari.GarariTypes.給気用ガラリ ? 3.0m : 4.0m,
                OpeningRatio = 0.70m
            };

            project.VContainer.Gararis.Add(newGarari);
            return garariUid;

        }

        /// <summary>
        /// 系統の削除
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="vSystem">削除対象の系統</param>
        public static void RemoveVSystem(Project project, VSystem vSystem)
        {
            // Only the first PQ curve whose SystemUid matches is removed before the system itself.
            // Links and duct resistances that refer to the system are left in place here. The next
            // Calculation drops them, because RecreateSystemLinkRooms joins with Systems and
            // UpdateDuctResistance removes the resistances of absent systems.
            var removePqCurve = project.VContainer.PqCurves.FirstOrDefault(item => item.SystemUid == vSystem.Uid);
            if (removePqCurve != null)
            {
                project.VContainer.PqCurves.Remove(removePqCurve);
            }

            project.VContainer.Systems.Remove(vSystem);
        }
    }
}
