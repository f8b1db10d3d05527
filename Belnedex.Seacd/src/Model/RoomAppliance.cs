/*
 * Holds the appliance record for one room: an optional AC system id, serialized sizing values and
 * a list of RoomApplianceInfo entries, tied to its room by a shared Uid. The Room and AcSystem
 * properties look those ids up in Project.Current on every read, and return null when no project
 * is current or nothing matches. Static helpers report on a room's V appliance entries and sort
 * them by the room's V systems. Initialize runs both on construction and before deserialization,
 * so Infos is set in either case.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using Belnedex.Seacd.Logic;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;

namespace Belnedex.Seacd.Model
{
    [DataContract]
    [Obsolete("Ver2.0.200 廃止 ZoneApplianceに移行")]
    public class RoomAppliance : EntityUidBase
    {
        #region 以下新スキーマ(2014-11-04)
        private Guid? acSystemUid = default(Guid?);
        // **************************
        // 以下、DataMember関連
        // **************************
        [DataMember]
        public Guid? AcSystemUid
        {
            get { return this.acSystemUid; }
            // Each property setter goes through base.SetNewValue, passing the new value, a setter
            // that stores it and a setter that stores any given object; this class writes the
            // backing fields nowhere else.
            set { base.SetNewValue(value, () => { this.acSystemUid = value; }, (obj) => { this.acSystemUid = obj; }); }
        }

        private decimal? preNecessaryCoolingCapacity = default(decimal?);
        /// <summary>
        /// PreNecessaryCoolingCapacity and the next two properties are private, but
        /// DataContractSerializer still serializes private members marked DataMember, so they are
        /// saved and loaded with the record.
        /// </summary>
        [DataMember]
        private decimal? PreNecessaryCoolingCapacity
        {
            get { return this.preNecessaryCoolingCapacity; }
            set { base.SetNewValue(value, () => { this.preNecessaryCoolingCapacity = value; }, (obj) => { this.preNecessaryCoolingCapacity = obj; }); }
        }
        private decimal? preNecessaryHeatingCapacity = default(decimal?);
        [DataMember]
        private decimal? PreNecessaryHeatingCapacity
        {
            get { return this.preNecessaryHeatingCapacity; }
            set { base.SetNewValue(value, () => { this.preNecessaryHeatingCapacity = value; }, (obj) => { this.preNecessaryHeatingCapacity = obj; }); }
        }
        private int preAcInfoCount = 0;
        [DataMember]
        private int PreAcInfoCount
        {
            get { return this.preAcInfoCount; }
            set { base.SetNewValue(value, () => { this.preAcInfoCount = value; }, (obj) => { this.preAcInfoCount = obj; }); }
        }
        private decimal? maxCapacity = default(decimal?);
        [DataMember]
        public decimal? PreAcIndoorCalcConditionMaxCapacity
        {
            get { return this.maxCapacity; }
            set { base.SetNewValue(value, () => { this.maxCapacity = value; }, (obj) => { this.maxCapacity = obj; }); }
        }
        /// <summary>
        /// Infos has a private setter and is assigned only in Initialize, so callers change the
        /// existing list rather than replace it.
        /// </summary>
        [DataMember]
        [Obsolete("Ver2.0.200 廃止 ZoneApplianceInfoに移行")]
        public DoRecordList<RoomApplianceInfo> Infos { get; private set; }

        // **************************
        // 以下、計算用プロパティ
        // **************************
        public Room Room
        {
            get
            {
                // The record shares its Uid with its room. The room container is searched first,
                // and only on a miss is the VContainer room with the same Uid used, through its
                // Room property.
                Room r = null;
                if (Project.IsCurrent == true)
                {
                    r = Project.Current.RoomContainer.Items.TryItem(this.Uid);
                    if (r == null)
                    {
                        VRoom vr = Project.Current.VContainer.Rooms.TryItem(this.Uid);
                        if (vr != null)
                        {
                            r = vr.Room;
                        }
                    }
                }
                return r;
            }
        }

        public AcSystem AcSystem
        {
            get
            {
                AcSystem s = null;
                if (Project.IsCurrent == true)
                {
                    if (this.AcSystemUid.HasValue == true)
                    {
                        // With no current project or no AcSystemUid the result stays null, and a
                        // Uid with no matching system also gives null from TryItem.
                        s = Project.Current.AcContainer.Systems.TryItem(this.AcSystemUid.Value);
                    }
                }
                return s;
            }
        }

        private bool? IsOutdoorApplianceMultiType
        {
            get 
            {
                bool? isOutdoorApplianceMultiType = default(bool?);
                if (this.AcSystem != null)
                {
                    isOutdoorApplianceMultiType = this.AcSystem.IsOutdoorApplianceMultiType;
                }
                return isOutdoorApplianceMultiType;
            }
        }

        public bool IsAcApplianceSelection { get; set; } = false;

        /// <summary>
        /// 室に換気機器があるか
        /// </summary>
        public static bool VApplianceExists(Project project, Guid roomUid)
        {
            // RoomApps is keyed by the room's Uid, so a room with no appliance record, or with no
            // entry flagged IsVAppliance, gives false.
            var roomApp = project.ApplianceContainer.RoomApps.TryItem(roomUid);
            return roomApp != null && roomApp.Infos.Any(info => info.IsVAppliance);
        }

        /// <summary>
        /// 室の換気機器情報を、室の系統の並び（設計室の順）で取得します（系統の無いものは最後に、元の順で）。
        /// </summary>
        public static IList<RoomApplianceInfo> GetOrderedVRoomApplianceInfoList(Project project, RoomAppliance roomApp)
        {
            var systemUids = VContainer.GetVSystems(project, roomApp.Uid).Select(system => system.Uid).ToList();
            return roomApp.Infos.Where(info => info.IsVAppliance)
                .OrderBy(info =>
                {
                    // Entries with no VSystemUid, or one that is not among the room's V systems,
                    // sort as int.MaxValue, and OrderBy is stable, so they keep their original
                    // order at the end. Example: systems [A, B] and entries x(B), y(none), z(A),
                    // w(C) give z, x, y, w.
                    int index = info.VSystemUid.HasValue ? systemUids.IndexOf(info.VSystemUid.Value) : -1;
                    return index < 0 ? int.MaxValue : index;
                })
                .ToList();
        }

        /// <summary>
        /// 室の換気機器情報のうち、指定ダクトを使う系統のものを、室の系統の並びで取得します。
        /// </summary>
        public static IList<RoomApplianceInfo> GetOrderedVRoomApplianceInfoList(VDuct vDuct, RoomAppliance roomApp)
        {
            // Uses Project.Current rather than a passed project. Keeps the order from the other
            // overload and drops entries with no VSystem or whose system has no duct position on
            // vDuct.
            return GetOrderedVRoomApplianceInfoList(Project.Current, roomApp)
                .Where(info => info.VSystem != null && info.VSystem.DuctPositionList.Any(item => item.Duct.Uid == vDuct.Uid))
                .ToList();
        }

        /// <summary>
        /// 機器を替えたとき、前の仕様で入力済みの項目を新しい仕様の空いている項目へ引き継ぎます。
        /// </summary>
        /// <param name="newSpec">新しい仕様</param>
        /// <param name="oldSpec">前の仕様</param>
        public static void UpdateApplianceSpecItems(ApplianceSpec newSpec, ApplianceSpec oldSpec)
        {
            ApplianceSelectionLogic.UpdateUserInputSpecItems(newSpec, oldSpec);
        }

        /// <summary>
        /// 内部データ更新を行います（各機器情報を更新）。
        /// </summary>
        public void Update()
        {
            // Each entry updates itself in list order; an empty list does nothing.
            foreach (var info in this.Infos)
            {
                info.Update();
            }
        }

        public RoomAppliance()
        {
            this.Initialize(new System.Runtime.Serialization.StreamingContext());
        }

        [OnDeserializing]
        void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so Initialize is also called here
            // to create Infos before member values are read in.
            this.Initialize(context);
        }
        [OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {

        }
        void Initialize(System.Runtime.Serialization.StreamingContext context)
        {
            this.Infos = new DoRecordList<RoomApplianceInfo>();
        }
        #endregion 以下新スキーマ更新




        // 表示用
        public override string ToString()
        {
            // Gives null when the room cannot be found, for example when no project is current.
            return this.Room?.ToString();
        }
    }
}
