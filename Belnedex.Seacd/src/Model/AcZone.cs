/*
 * Represents an air-conditioning zone that groups rooms of the current project and points to one
 * system by Uid. Most values come from Project.Current rather than stored state: the display name,
 * the calc type, the room number and the system are looked up on each read, and yield empty or
 * default results when no project is current. A stored name is used only while IsNameDirectInput
 * is on. Each zone owns an AcZoneLoad whose back-reference is set whenever LoadValue is assigned
 * and again after deserialization. Static helpers answer room, floor and name questions for any
 * given project and zone Uid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.CommonEntity;
using System.Runtime.Serialization;
using Belnedex.DoRecord;
using System.Windows.Forms;
using System.Windows;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 空調ゾーンを表すクラスです。
    /// </summary>
    [DataContract]
    public class AcZone : EntityUidBase
    {
        private String name;
        private Boolean isNameDirectInput;
        private Guid systemUid;
        private Boolean isCeiling;
        private AcZoneLoad loadValue;
        
        #region "コンストラクタ"

        /// <summary>
        /// <see cref="AcZone"/>の新しいインスタンスを初期化します。
        /// </summary>
        public AcZone()
        {
            Initialize(new StreamingContext());
        }

        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        /// <param name="context">ストリーミングコンテキスト</param>
        private void Initialize(StreamingContext context)
        {
            // Also runs from OnDeserializing, so a fresh Uid, IsCeiling true and a new AcZoneLoad
            // are in place before serialized members are read; LoadValue is not a data member, so
            // a deserialized zone always keeps this new load object.
            this.Uid = Guid.NewGuid();
            this.IsCeiling = true;
            this.LoadValue = new AcZoneLoad();
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context) { Initialize(context); }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Makes sure the load points back at this zone once deserialization has finished.
            this.LoadValue.AcZone = this;
        }
        #endregion "コンストラクタ" 
        #region "プロパティ"
        /// <summary>
        /// 空調ゾーン名を取得または設定します。
        /// </summary>
        [DataMember]
        public String Name
        {
            // Always stores the value, even when direct input is off; the getter then ignores it.
            set => DoRecordServer.SetNewValue(
                new DoRecordValue<string>(value, name,
                ((obj) => name = obj) , ((obj) => name = obj)));

            get
            {
                // Direct input returns the stored name as typed; otherwise the name is rebuilt
                // from the zone's room names (no numbers), and is "" when no project is current.
                if (isNameDirectInput)
                {
                    return name;
                }
                return !Project.IsCurrent ? "":  
                    GetJoinZoneRoomName(Project.Current, this.Uid, false);
            }
        }

        /// <summary>
        /// 直接入力かどうかの値を取得または設定します。
        /// </summary>
        [DataMember]
        public Boolean IsNameDirectInput
        {
            get => isNameDirectInput;
            set
            {
                // Only real changes act: switching on copies the current joined room names into
                // Name so the shown text stays the same, and switching off clears the stored name.
                // The flag itself is recorded after Name is updated.
                switch (isNameDirectInput, value)
                {
                    case (false , true):
                        Name = GetJoinZoneRoomName(Project.Current, this.Uid,false);
                        break;
                    case (true, false):
                        Name = null; 
                        break;
                }

                DoRecordServer.SetNewValue(
                new DoRecordValue<Boolean>(value, isNameDirectInput,
                 ((obj) => isNameDirectInput = obj),
                 ((obj) => isNameDirectInput = obj)));
            }
        }

        /// <summary>
        /// 系統のUUIDを取得または設定します。
        /// </summary>
        [DataMember]
        public Guid SystemUid
        {
            set => DoRecordServer.SetNewValue(
                new DoRecordValue<Guid>(value, systemUid,
                ((obj) => systemUid = obj), ((obj) => systemUid = obj)));
        
            get => systemUid;
        }

        /// <summary>
        /// 天井まで下がっているかどうかの値を取得または設定します。
        /// </summary>
        [DataMember]
        public Boolean IsCeiling
        {
            set => DoRecordServer.SetNewValue(
                new DoRecordValue<Boolean>(value, isCeiling,
                ((obj) => isCeiling = obj), ((obj) => isCeiling = obj)));

            get => this.isCeiling;
        }

        /// <summary>
        /// 負荷情報を取得または設定します。
        /// </summary>
        public AcZoneLoad LoadValue
        {
            set
            {
                this.loadValue = value;
                // Assigning null is allowed; otherwise the load is tied back to this zone.
                if (this.loadValue != null)
                {
                    this.loadValue.AcZone = this;
                }
            }
            get { return this.loadValue; }
        }
        
        /// <summary>
        /// 空調ゾーンに属する系統を取得します。
        /// </summary>
        public AcSystem System
        {
            get
            {
                AcSystem sys = null;
                // Null when no project is current; otherwise whatever TryItem returns for
                // SystemUid.
                if (Project.IsCurrent)
                {
                    sys = Project.Current.AcContainer.Systems.TryItem(this.SystemUid);
                }
                return sys;
            }
        }

        /// <summary>
        /// このゾーンの計算タイプを返します。
        /// </summary>
        public ModelConstants.AirConditionCalcTypes AirConditionCalcType
        {
            get
            {
                if (!Project.IsCurrent)
                {
                    return ModelConstants.AirConditionCalcTypes.冷暖房負荷;
                }

                // Collects the distinct calc types of the rooms assigned to this zone.
                var groups = Project.Current.AcContainer.Rooms
                                .Where(x => x.ZoneUid == this.Uid)
                                .GroupBy(x => x.Room.AirConditionCalcType)
                                .Select(x => x.Key);

                // Rooms with different calc types make the zone 冷暖房負荷; one type is returned as is,
                // and a zone with no rooms gives the enum's default value.
                if (groups.Count() > 1) return ModelConstants.AirConditionCalcTypes.冷暖房負荷;

                return groups.FirstOrDefault();
            }
        }
        #endregion
        #region "メソッド"
        /// <summary>
        /// 室が含まれるゾーンのUUIDを返します。
        /// </summary>
        /// <param name="project">プロジェクト情報</param>
        /// <param name="roomUid">室のUUID</param>
        /// <returns>指定された室が含まれるゾーンのUUID</returns>
        /// <summary>
        /// ゾーンの（最初の）室の室番号（現在のプロジェクトが無ければ null）
        /// </summary>
        public string Number
        {
            get
            {
                if (!Project.IsCurrent)
                {
                    return null;
                }
                // Uses the first room in the order GetAcZoneRooms returns; null when there is no
                // room or it is not found in RoomContainer.
                var node = AcContainer.GetAcZoneRooms(Project.Current, this.Uid).FirstOrDefault();
                return node == null ? null : Project.Current.RoomContainer.Items.TryItem(node.Uid)?.Number;
            }
        }

        public static Guid GetZoneUid(Project project, Guid roomUid)
        {
            // Guid.Empty is returned both for a null project and for a room that has no AcRoom
            // entry.
            Guid zoneUid = Guid.Empty;
            if (project == null)
            {
                return zoneUid;
            }
            var acRoomInfo = project.AcContainer.Rooms.TryItem(roomUid);
            if (acRoomInfo != null)
            {
                zoneUid = acRoomInfo.ZoneUid;
            }
            return zoneUid;
        }

        /// <summary>
        /// 当該ゾーンが単室ゾーンかどうかを返します。
        /// </summary>
        /// <param name="project">プロジェクト情報</param>
        /// <param name="zoneUid">ゾーンのUUID</param>
        /// <returns>単室ゾーンであればtrue</returns>
        public static Boolean IsOneAcRoom(Project project, Guid zoneUid)
        {
            if (project == null) return false;

            var info = project.AcContainer.Rooms.Where(item => item.ZoneUid == zoneUid);
            // True only when exactly one room entry has this zone Uid.
            return info.Any() && info.Count() == 1;
        }

        public static Floor GetZoneTopFloor(Project project, Guid zoneUid)
        {
            if (project != null)
            {
                var targetFloors = AcContainer.GetAcZoneFloors(project, zoneUid);

                // Takes the last floor in the order GetAcZoneFloors returns; the bottom-floor
                // helper takes the first. Both give null for no project or no floors.
                if (targetFloors.Any())
                    return targetFloors.Last();
            }
            return null;
        }

        public static Floor GetZoneBottomFloor(Project project, Guid zoneUid)
        {
            if (project != null)
            {
                var targetFloors = AcContainer.GetAcZoneFloors(project, zoneUid);

                if (targetFloors.Any())
                    return targetFloors.First();
            }
            return null;
        }

        public static String GetJoinZoneRoomName(Project project, Guid zoneUid, bool isNumberJoin = true)
        {
            // Null for a missing project; a zone with no usable rooms gives an empty string.
            if (project == null) return null;

            var roomNames = new List<String>();
            foreach (var node in AcContainer.GetAcZoneRooms(project, zoneUid))
            {
                var room = project.RoomContainer.Items.TryItem(node.Uid);

                if (room != null)
                {
                    if (isNumberJoin)
                    {
                        // A room is skipped only when both number and name are blank; trimming
                        // drops the space when one is missing, e.g. ("101", "Office") and ("",
                        // "Hall") give "101 Office、Hall".
                        if (!String.IsNullOrWhiteSpace(room.Number) || !String.IsNullOrWhiteSpace(room.Name))
                            roomNames.Add((room.Number + " " + room.Name).Trim());
                    }
                    else
                    {
                        if (!String.IsNullOrWhiteSpace(room.Name))
                            roomNames.Add(room.Name.Trim());
                    }
                }
            }
            return string.Join("、", roomNames);
        }

        public static String GetJoinZoneFloorName(Project project, Guid zoneUid)
        {
            if (project == null) return null;

            // Floors with blank names are left out of the joined text.
            var floors = AcContainer.GetAcZoneFloors(project, zoneUid).Where(item => !String.IsNullOrWhiteSpace(item.Name)).Select(item => item.Name);

            return string.Join("、", floors);
        }

        /// <summary>
        /// ゾーンで利用している室のバッキングしているキャッシュをクリアします。
        /// </summary>
        public void ClearCache()
        {
            // Delegates to the zone's load object, which holds the cached room data.
            LoadValue.ClearCache();
        }

        public override string ToString()
        {
            // Returns the same text as Name, so the derived room names appear when direct input is
            // off.
            return this.Name.ToString();
        }
        #endregion "メソッド"
    }
}
