/*
 * Represents one row of a ventilation layout that refers to a Room by UID and derives its name,
 * ventilation values and connected ducts from Project.Current on each read. The designing
 * ventilation volume and the duct list are cached after their first read, and Update clears both
 * caches. Members that dereference Room (Name, NecessaryVentilationVolume, VentilationType,
 * ToString) require IsEmptySpace to be false. Setters record undoable changes through
 * DoRecordServer in the same way as the project's other entities.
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
    /// 室です。
    /// </summary>
    /// <remarks>
    /// Ver1.0互換のためのクラスです。
    /// </remarks>
    [DataContract, Obsolete("Ver1.0専用")]
    public class VRoom : EntityUidBase
    {
        private Guid roomUid;
        private Guid groupUid;

        /// <summary>
        /// 部屋のUIDを取得または設定します。
        /// </summary>
        [DataMember]
        public Guid RoomUid
        {
            get { return roomUid; }
            set
            {
                Action<Guid> actionUndo = obj => roomUid = obj;
                Action<Guid> actionRedo = obj => roomUid = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, roomUid, actionUndo, actionRedo));
            }
        }

        /// <summary>
        /// グループのUIDを取得または設定します。
        /// </summary>
        [DataMember]
        public Guid GroupUid
        {
            get { return groupUid; }
            set
            {
                Action<Guid> actionUndo = obj => groupUid = obj;
                Action<Guid> actionRedo = obj => groupUid = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, groupUid, actionUndo, actionRedo));
            }
        }
        /// <summary>
        /// Number of height positions the room occupies; VDucts visits positions 0 to HeightSize-1,
        /// and Initialize sets it to 1.
        /// </summary>
        private int heightSize;

        /// <summary>
        /// 階高さを取得または設定します。
        /// </summary>
        [DataMember]
        public int HeightSize
        {
            get { return heightSize; }
            set
            {
                Action<int> actionUndo = obj => heightSize = obj;
                Action<int> actionRedo = obj => heightSize = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, heightSize, actionUndo, actionRedo));
            }
        }

        /// <summary>
        /// The value -1 marks this entry as a child; see IsChild.
        /// </summary>
        private int childCount;

        /// <summary>
        /// 子供数を取得または設定します。
        /// </summary>
        [DataMember]
        public int ChildCount
        {
            get { return childCount; }
            set
            {
                Action<int> actionUndo = obj => childCount = obj;
                Action<int> actionRedo = obj => childCount = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, childCount, actionUndo, actionRedo));
            }
        }


        /// <summary>
        /// 初期化します。
        /// </summary>
        public VRoom()
        {
            Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
            heightSize = 1;
        }

        [System.Runtime.Serialization.OnDeserializingAttribute]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>
        /// Cache flag for DesigningVentilationVolume; it is set on first read and cleared by
        /// Update.
        /// </summary>
        private bool hasDesigningVentilationVolumeUpdated;

        private decimal? designingVentilationVolume;



        /// <summary>
        /// 部屋を取得します。
        /// </summary>
        public Room Room
        {
            get
            {
                // Stays null when there is no current project.
                Room room = null;
                if (Project.IsCurrent)
                {
                    // Looks up by roomUid first; if that fails it retries with this entry's own
                    // Uid.
                    room = Project.Current.RoomContainer.Items.TryItem(roomUid);
                    if (room == null)
                    {
                        // ガード処理。中途半端なまま保存されていると起こるかも。
                        room = Project.Current.RoomContainer.Items.TryItem(Uid);
                    }

                }
                return room;
            }
        }

        /// <summary>
        /// 空きスペース（室の無い欄）かどうかを返します。
        /// </summary>
        public bool IsEmptySpace
        {
            get { return this.Room == null; }
        }

        /// <summary>
        /// 換気の受け方を返します。透過ダクトで他の室（透過ダクトの基準室）から換気を受ける室は、
        /// その室がすぐ下に並ぶなら直下透過相対換気ルーム、上に並ぶなら上方透過相対換気ルーム、ほかは単独ルームです。
        /// </summary>
        public ModelConstants.VDaipPatternTypes DaipPatternType
        {
            get
            {
                // Without a current project the result is 単独ルーム.
                if (Project.IsCurrent)
                {
                    var rooms = Project.Current.VContainer.Rooms;
                    // Position of this entry in the room list, compared with the base room's
                    // position below.
                    int index = rooms.IndexOf(this);
                    foreach (var passDuct in GetPassDuctCollection(Project.Current, this))
                    {
                        var baseRoom = passDuct.BaseRoomConnection;
                        // Pass ducts that have no base room, or whose base room is this entry, do
                        // not make this room a receiver and are skipped.
                        if (baseRoom == null || baseRoom.Uid == Uid)
                        {
                            continue;
                        }
                        int baseIndex = rooms.IndexOf(rooms.TryItem(baseRoom.Uid));
                        // The first qualifying pass duct decides the result. Example: this room at
                        // index 3 with its base room at 4 gives 直下透過相対換気ルーム; a base room at 1
                        // gives 上方透過相対換気ルーム; a base room at 6 matches neither case, so the loop
                        // moves to the next pass duct.
                        if (baseIndex == index + 1)
                        {
                            return ModelConstants.VDaipPatternTypes.直下透過相対換気ルーム;
                        }
                        if (baseIndex >= 0 && baseIndex < index)
                        {
                            return ModelConstants.VDaipPatternTypes.上方透過相対換気ルーム;
                        }
                    }
                }
                return ModelConstants.VDaipPatternTypes.単独ルーム;
            }
        }

        /// <summary>
        /// 子供かどうかを返します。
        /// </summary>
        public bool IsChild
        {
            get { return ChildCount == -1; }
        }

        /// <summary>
        /// 名称を取得します。
        /// </summary>
        public string Name
        {
            
            get
            {
                // A child shows its special ventilation location in parentheses, otherwise its
                // room name in parentheses, otherwise null. Example: a child with no special
                // location in a room named "Bath" gives "(Bath)". A non-child returns the room
                // name unchanged.
                string name = null;
                if (IsChild)
                {
                    // 特注がある場合は、特注名称を返す
                    if (!string.IsNullOrEmpty(this.Room.Ventilation.SpecialVentilationLocation))
                    {
                        name = $"({Room.Ventilation.SpecialVentilationLocation})";
                    }
                    // 室内名称が記載されている場合は、室内名称を返す
                    else if (!string.IsNullOrEmpty(this.Room.Name))
                    {
                        name = "(" + this.Room.Name + ")";
                    }
                }
                else
                {
                    name = this.Room.Name;

                }
                return name;
            }
        }

        /// <summary>
        /// 必要換気量を取得します。
        /// </summary>
        public decimal? NecessaryVentilationVolume
        {
            get
            {
                decimal? value = null;
                // A child reports the special ventilation value instead of the room's necessary
                // volume.
                if (!IsChild)
                {
                    value = this.Room.Ventilation.NecessaryVentilationVolume;
                }
                else
                {
                    value = this.Room.Ventilation.SpecialVentilationValue;

                }
                return value;
            }
        }

        /// <summary>
        /// 設計換気量を取得します。
        /// </summary>
        public decimal? DesigningVentilationVolume
        {
            get
            {
                // The value is computed once and kept until Update is called, so later edits to
                // ducts are not reflected until then.
                if (!hasDesigningVentilationVolumeUpdated)
                {
                    designingVentilationVolume = this.GetDesigningVentilationVolume();
                    hasDesigningVentilationVolumeUpdated = true;
                }
                return designingVentilationVolume;
            }
        }


        private IList<VDuct> vDuctList;
        /// <summary>
        /// 繋がっているダクトを取得します。
        /// </summary>
        public IEnumerable<VDuct> VDucts
        {
            get
            {
                // Built once and kept until Update sets it to null.
                if (vDuctList == null)
                {
                    vDuctList = new List<VDuct>();
                    for (int height = 0; height < this.HeightSize; height++)
                    {
                        // Pass ducts are excluded, and only connections to this room at the
                        // current height count.
                        var connected = Project.Current.VContainer.Ducts.Where(duct => (duct.IsPass == false) && duct.RoomConnections.Any(room => room.Uid == Uid && room.Position == height));
                        foreach (var first in connected.Where(duct => duct.IsSupply))
                        {
                            // Supply ducts are added before exhaust ducts at each height. A
                            // non-root duct is kept only when this room is not its base room.
                            if (first.IsRoot || first.BaseRoomConnection.Uid != Uid)
                            {
                                vDuctList.Add(first);
                            }
                        }
                        foreach (var first in connected.Where(duct => duct.IsExhaust))
                        {
                            if (first.IsRoot || first.BaseRoomConnection.Uid != Uid)
                            {
                                vDuctList.Add(first);
                            }
                        }
                    }
                }
                return vDuctList;
            }
        }




        /// <summary>
        /// 指定の位置（高さ）で繋がっているダクトを取得します（パスダクトは除く。給気、排気の順）。
        /// </summary>
        public IList<VDuct> GetVDuctsForRoom(int position)
        {
            var result = new List<VDuct>();
            // ToList evaluates the query once, so both filters below work on the same snapshot.
            var connected = Project.Current.VContainer.Ducts.Where(duct => (duct.IsPass == false) && duct.RoomConnections.Any(room => room.Uid == Uid && room.Position == position)).ToList();
            // VDucts と同じく、根元ダクトか、この室が基準室でない分岐ダクトのみ
            result.AddRange(connected.Where(duct => duct.IsSupply && (duct.IsRoot || duct.BaseRoomConnection?.Uid != Uid)));
            // The ?. means a missing base room counts as "not this room", so that duct is kept.
            result.AddRange(connected.Where(duct => duct.IsExhaust && (duct.IsRoot || duct.BaseRoomConnection?.Uid != Uid)));
            return result;
        }

        /// <summary>
        /// 室に繋がっているパスダクトを取得します。
        /// </summary>
        public static IEnumerable<VDuct> GetPassDuctCollection(Project project, VRoom room)
        {
            return GetConnectedDucts(project, room).Where(duct => duct.IsPass);
        }

        /// <summary>
        /// 室に繋がっている自然換気のダクトを取得します。
        /// </summary>
        public static IEnumerable<VDuct> GetNaturalDuctCollection(Project project, VRoom room)
        {
            return GetConnectedDucts(project, room).Where(duct => duct.IsNatural);
        }

        /// <summary>
        /// 室に繋がっている室内排気からのダクトを取得します。
        /// </summary>
        public static IEnumerable<VDuct> GetFromExDuctCollection(Project project, VRoom room)
        {
            return GetConnectedDucts(project, room).Where(duct => duct.IsFromExhaust);
        }

        private static IEnumerable<VDuct> GetConnectedDucts(Project project, VRoom room)
        {
            // A null room yields an empty sequence instead of querying the container.
            if (room == null)
            {
                return Enumerable.Empty<VDuct>();
            }
            // Matches a connection at any position; the result is a list snapshot taken at call
            // time.
            return project.VContainer.Ducts.Where(duct => duct.RoomConnections.Any(connection => connection.Uid == room.Uid)).ToList();
        }

        /// <summary>
        /// 換気タイプを取得します。
        /// </summary>
        public ModelConstants.VentilationTypes VentilationType
        {
            get { return this.Room.Ventilation.VentilationType; }
        }


        #region 設計換気量

        /// <summary>
        /// The larger of the supply and exhaust totals is used. Example: supply 120 and exhaust 150
        /// give 150. A result of 0 becomes null, and anything above 999999999 is capped at
        /// 999999999.
        /// </summary>
        private decimal? GetDesigningVentilationVolume()
        {
            decimal? designingVentilationVolume = null;
            var supplyAirVolume = CalcDesigningVentilationVolumeForSupply();
            var exhaustAirVolume = CalcDesigningVentilationVolumeForExhaust();

            var value = supplyAirVolume >= exhaustAirVolume ? supplyAirVolume : exhaustAirVolume;
            if (value != 0)
            {
                if (value > 999999999)
                {
                    value = 999999999;
                }
                designingVentilationVolume = value;
            }
            return designingVentilationVolume;
        }

        /// <summary>
        /// 給気の設計換気量を算出する
        /// </summary>
        /// <returns></returns>
        public decimal CalcDesigningVentilationVolumeForSupply()
        {
            decimal? designingVentilationVolume = null;
            VContainer vContainer = Project.Current.VContainer;
            // Takes every non-pass supply duct in the project; GetTotalAirVolume then keeps only
            // the connections that belong to this room.
            var ductsSupply = vContainer.Ducts.Where(duct => duct.IsSupply).Where(duct => duct.IsPass == false);
            designingVentilationVolume = GetTotalAirVolume(ductsSupply);
            return designingVentilationVolume.GetValueOrDefault();
        }

        /// <summary>
        /// 排気の設計換気量を算出する
        /// </summary>
        /// <returns></returns>
        public decimal CalcDesigningVentilationVolumeForExhaust()
        {
            decimal designingVentilationVolume = 0;
            VContainer vContainer = Project.Current.VContainer;
            // Uses the same selection as the supply path, applied to exhaust ducts.
            var ductsExhaust = vContainer.Ducts.Where(duct => duct.IsExhaust).Where(duct => duct.IsPass == false);
            designingVentilationVolume = GetTotalAirVolume(ductsExhaust);
            return designingVentilationVolume;
        }


        /// <summary>
        /// 風量の総和を算出する
        /// </summary>
        /// <param name="ducts">ダクト配列</param>
        /// <returns></returns>
        private decimal GetTotalAirVolume(IEnumerable<VDuct> ducts)
        {
            // Example: a root duct connects this room with an air volume of 50, and a branch duct
            // (BranchIndex 1) connects it as a non-base room with 30; the total is 80. Null air
            // volumes count as 0.
            decimal designingVentilationVolume = 0;

            // 自分自身の部屋に向かうダクトかつmainNumber = 0 のみの風量の総和を算出する
            var supplyValue = ducts.Where(duct => duct.IsRoot).SelectMany(room => room.RoomConnections).Where(room => room.Uid == this.Uid).Sum(room => room.AirVolume ?? 0);

            // 自分自身の部屋に向かうダクトかつmainNumber != 0（mainNumber = 0 は計算済みの為）で base以外 のみの風量の総和を算出する。
            var supplyValue2 = ducts.Where(duct => duct.BranchIndex > 0).SelectMany(room => room.RoomConnections).Where(room => room.Uid == this.Uid && room.IsBase == false).Sum(room => room.AirVolume ?? 0);

            designingVentilationVolume = supplyValue + supplyValue2;

            return designingVentilationVolume;
        }

        #endregion


        /// <summary>
        ///  文字列表現を返します。
        /// </summary>
        /// <returns> 文字列表現</returns>
        public override string ToString()
        {
            // The floor name and a space are prefixed only when the floor name is not blank.
            string ret = !string.IsNullOrWhiteSpace(this.Room.Floor?.Name) ? this.Room.Floor.Name + " " : "";
            return $"{ret}{Name}";
        }

        /// <summary>
        /// 更新状態を解除します。
        /// </summary>
        public void Update()
        {
            // Clears both caches so the next reads recompute from Project.Current; call this after
            // rooms or ducts change.
            this.hasDesigningVentilationVolumeUpdated = false;
            this.vDuctList = null;
        }
    }
}
