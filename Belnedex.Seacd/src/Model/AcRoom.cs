/*
 * Links an air-conditioning room record to its zone, its building room and a per-room load object,
 * and answers lookups that go through the current project. Each AcRoom creates an AcRoomLoad and
 * points it back at itself, both on construction and around deserialization, so the load can reach
 * its owner. Calculation and ClearCache just forward to that load. The system is found in two
 * steps, room to zone by ZoneUid and then zone to system, and the building room is looked up in
 * the current project by this object's own Uid.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using Belnedex.DoRecord;
using Belnedex.CommonEntity;
using DataContractAttribute = Belnedex.CommonEntity.SeacdDataContractAttribute;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 空調室情報
    /// </summary>
    [DataContract]
    public class AcRoom : EntityUidBase
    {
        #region 変数

        /// <summary>空調システムGUID</summary>
        private Guid systemUid;

        /// <summary>空調ゾーンGUID</summary>
        private Guid zoneUid;

        /// <summary>AcRoomの負荷値</summary>
        private AcRoomLoad loadValue;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AcRoom()
        {
            // Shares its setup with the deserialization hook, so a newly built room and a
            // deserialized room end up in the same state.
            Initialize(default(StreamingContext));
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
            // Assigning through the LoadValue setter rather than the field also sets the new
            // load's AcRoom back-reference. LoadValue carries no DataMember, so after
            // deserialization the room holds a newly created load, not a stored one.
            LoadValue = new AcRoomLoad();
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Deserialization through System.Runtime.Serialization does not run the constructor,
            // so the load object is created here before the members are filled in.
            Initialize(context);
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // 空調室自体の結びつけ
            LoadValue.AcRoom = this;
        }

        #endregion

        #region プロパティ

        #region 空調システムGUID

        /// <summary>
        /// 空調システムGUID
        /// </summary>
        [DataMember]
        [Obsolete("Ver2.0.550 廃止")]
        public Guid SystemUid
        {
            get
            {
                return systemUid;
            }
            set
            {
                Action<Guid> func = obj =>
                {
                    systemUid = obj;
                };

                // The field is not written here; DoRecordServer receives the new and current
                // values plus the same assigning lambda twice, and the field changes only when
                // that lambda is invoked.
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, systemUid, func, func));
            }
        }

        #endregion

        #region 空調ゾーンGUID

        /// <summary>
        /// 空調ゾーンGUID
        /// </summary>
        [DataMember]
        public Guid ZoneUid
        {
            get
            {
                return zoneUid;
            }
            set
            {
                Action<Guid> func = obj =>
                {
                    zoneUid = obj;
                };

                // Uses the same recording pattern as SystemUid; changing ZoneUid moves the room to
                // another zone and so changes which system GetAcSystem returns.
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, zoneUid, func, func));
            }
        }

        #endregion

        #region 室情報

        /// <summary>
        /// 室情報を取得する
        /// </summary>
        public Room Room
        {
            get
            {
                Room room = null;

                // Null when there is no current project; otherwise it is whatever TryItem returns
                // for this object's Uid, which ties an AcRoom to the Room with the same Uid.
                if (Project.IsCurrent)
                {
                    room = Project.Current.RoomContainer.Items.TryItem(Uid);
                }

                return room;
            }
        }

        #endregion

        #region OA機接続可能か？

        /// <summary>
        /// 所属する空調システムがマルチ型で、外調機が存在すればOA機接続可能となる
        /// </summary>
        public bool IsOAAConnection
        {
            get
            {
                bool isOaaFlag = false;

                if (Project.IsCurrent)
                {
                    AcSystem acSystem = AcRoom.GetAcSystem(Project.Current, this);

                    // 空調システムが存在すれば
                    if (acSystem != null)
                    {
                        // The comparison with true makes a null flag count as not multi-type.
                        if (acSystem.IsOutdoorApplianceMultiType == true)
                        {                            
                            // 外調機が存在すれば
                            if (ApplianceContainer.OutdoorAirTeatmentApplianceExists(Project.Current, Uid))
                            {
                                isOaaFlag = true;
                            }
                        }
                    }
                }

                return isOaaFlag;
            }
        }

        #endregion

        #region 負荷値

        /// <summary>
        /// 負荷値を取得または設定する
        /// </summary>
        public AcRoomLoad LoadValue
        {
            get
            {
                return loadValue;
            }
            private set
            {
                loadValue = value;

                // A null value is stored as is, with no back-link to set.
                if (loadValue != null)
                {
                    loadValue.AcRoom = this;
                }
            }
        }

        #endregion

        #endregion

        #region メソッド

        /// <summary>
        /// 室番号
        /// </summary>
        public string Number
        {
            // Null when Room is null.
            get { return Room?.Number; }
        }

        /// <summary>
        /// 計算
        /// </summary>
        /// <param name="project"></param>
        public void Calculation(Project project)
        {
            LoadValue.Calculation(project);
        }

		/// <summary>
        /// キャッシュクリア 負荷計算で計算した値をクリア
        /// </summary>
        public void ClearCache()
        {
            LoadValue.ClearCache();
        }

        /// <summary>
        /// 引数の空調室が属する空調システムの取得
        /// (引数のデータを基に同空調室が属する直系の空調システムのデータを返す)
        /// </summary>
        /// <param name="project"></param>
        /// <param name="acRoom"></param>
        /// <returns></returns>
        public static AcSystem GetAcSystem(Project project, AcRoom acRoom)
        {
            AcSystem retAcSystem = null;
            
            // With a null acRoom, the lifted comparison against a null Guid? matches no zone, so
            // the method returns null instead of throwing. When several zones share the Uid, only
            // the first is used.
            var finAcZone = project.AcContainer.Zones.FirstOrDefault(item => item.Uid == acRoom?.zoneUid);
            if (finAcZone != null)
            {
                retAcSystem = finAcZone.System;
            }
         
            return retAcSystem;
        }

        #endregion
    }
}
