/*
 * Each instance is one appliance entry inside a per-room appliance record. It stores the Uids of a
 * V system, the current and previous selection info and the appliance info, and resolves each of
 * them against the current project's containers on every read. A lookup returns null when no
 * project is current or when nothing matches. The four Is… flags combine the resolved
 * ApplianceInfo and SelectionInfo to sort entries into V, added V, AC and added AC lists. The
 * static GetVAppInfoNumber builds a fresh appliance number from the appliances already in the
 * project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// Only members marked DataMember are written to project files. The resolved references such as
    /// SelectionInfo and ApplianceInfo, the classification flags and IsVApplianceSelecion are
    /// computed or held only in memory.
    /// </summary>
    [DataContract]
    [Obsolete("Ver2.0.200 廃止 ZoneApplianceInfoに移行")]
    public class RoomApplianceInfo : EntityBase
    {
        #region 以下新スキーマ(2014-11-04)

        // **************************
        // 以下、保存用フィールド
        // **************************

        private Guid? vSystemUid;
        /// <summary>
        /// Guid.Empty marks no selection, as the SelectionInfo setter writes it for null.
        /// </summary>
        private Guid selectionInfoUid;
        private Guid preSelectionInfoUid;
        private Guid applianceInfoUid;

        // **************************
        // 以下、DataMember関連
        // **************************

        [DataMember]
        public Guid? VSystemUid
        {
            get { return this.vSystemUid; }
            set { SetNewValue(value, () => { this.vSystemUid = value; }, (obj) => { this.vSystemUid = obj; }); }
        }
   
        [DataMember]
        public Guid SelectionInfoUid
        {
            get { return this.selectionInfoUid; }
            set { SetNewValue(value, () => { this.selectionInfoUid = value; }, (obj) => { this.selectionInfoUid = obj; }); }
        }
        /// <summary>
        /// Private, so code elsewhere reaches it only through PreSelectionInfo, yet it is still
        /// saved and loaded with the other members.
        /// </summary>
        [DataMember]
        private Guid PreSelectionInfoUid
        {
            get { return this.preSelectionInfoUid; }
            set { SetNewValue(value, () => { this.preSelectionInfoUid = value; }, (obj) => { this.preSelectionInfoUid = obj; }); }
        }
        [DataMember]
        public Guid ApplianceInfoUid
        {
            get { return this.applianceInfoUid; }
            set { SetNewValue(value, () => { this.applianceInfoUid = value; }, (obj) => { this.applianceInfoUid = obj; }); }
        }
        
        // **************************
        // 以下、計算用プロパティ
        // **************************
        // Ver1.0専用・・・Convert専用
        [Obsolete("Ver1.0専用")]
        public VSystem VSystem
        {
            get 
            {
                VSystem s = null;
                // Returns null when no project is current, when VSystemUid is unset, or when the
                // current VContainer has no system with that Uid. Nothing is cached, so each read
                // repeats the lookup.
                if (Project.IsCurrent == true)
                {
                    if (this.VSystemUid.HasValue == true)
                    {
                        s = Project.Current.VContainer.Systems.TryItem(this.VSystemUid.Value);
                    }
                }
                return s;
            }
        }
        public ApplianceSelectionInfo SelectionInfo
        {
            get
            {
                ApplianceSelectionInfo s = null;
                if (Project.IsCurrent == true)
                {
                    s = Project.Current.ApplianceContainer.SelectionInfos.TryItem(this.SelectionInfoUid);
                }
                return s;
            }
            set
            {
                // Null is stored as Guid.Empty, and looking that up returns no selection.
                this.SelectionInfoUid = value == null ? Guid.Empty : value.Uid;
            }
        }
        public ApplianceSelectionInfo PreSelectionInfo
        {
            get
            {
                ApplianceSelectionInfo s = null;
                if (Project.IsCurrent == true)
                {
                    s = Project.Current.ApplianceContainer.SelectionInfos.TryItem(this.PreSelectionInfoUid);
                }
                return s;
            }
            // Mirrors the SelectionInfo setter, so clearing the previous selection stores
            // Guid.Empty as well.
            set
            {
                this.PreSelectionInfoUid = value == null ? Guid.Empty : value.Uid;
            }
        }
        /// <summary>
        /// Read-only; the link changes only by assigning ApplianceInfoUid. All four classification
        /// properties below return false while this resolves to null.
        /// </summary>
        public ApplianceInfo ApplianceInfo
        {
            get
            {
                ApplianceInfo a = null;
                if (Project.IsCurrent == true)
                {
                    a = Project.Current.ApplianceContainer.AppInfos.TryItem(this.ApplianceInfoUid);
                }
                return a;
            }
        }

        /// <summary>
        /// VRF室外機の取込順を返します。
        /// </summary>
        public string ImportOrder
        {
            get
            {
                string result = null;
                // ImportOrder is only read or written through the Keys dictionary, so a record
                // without that key returns null, not an empty string.
                if (this.Keys.Keys.Contains("ImportOrder"))
                {
                    result = this.Keys["ImportOrder"];
                }
                return result;
            }
            set           
            {
                // Assigning null still adds the key, and a later read then returns null through
                // the key-present path.
                this.Keys["ImportOrder"] = value;
            }
        }

        /// <summary>
        /// V機器リスト（選定情報を含み、選択肢を含まない）
        /// </summary>
        public bool IsVAppliance
        {
            // True for appliances tied to a V system; otherwise only for indoor units whose
            // selection group has a V category code. Either way ApplianceInfo must resolve.
            get
            {
                // ★追加登録機器は含まない(得δ型とか)
                if (this.ApplianceInfo != null)
                {
                    // This tests the ApplianceInfo's own VSystemUid, not this entry's VSystemUid
                    // property, so the two Uids are read independently of each other.
                    if (this.ApplianceInfo.VSystemUid.HasValue == true)
                    {
                        return true;
                    }
                    else
                    {
                        // 得δ型を含む室内機
                        if ((this.SelectionInfo != null && ApplianceGroup.IsVAppliance(this.SelectionInfo.Group.EqCategoryCode) == true))
                        {
                            return true;
                        }                        
                    }
                }                    
                return false;
            }
        }

        /// <summary>
        /// V追加登録機器リスト（選定情報を含まない）
        /// </summary>
        public bool IsVAddedAppliance
        {
            get
            {
                // A registered-added appliance is recognized by its type alone, whether or not a
                // selection exists.
                return (this.ApplianceInfo != null && this.ApplianceInfo.AddedApplianceType == EqDataConstants.VAcTypes.VAppliance);
            }
        }

        /// <summary>
        /// AC機器リスト（選定情報を含み、選択肢を含まない）
        /// </summary>
        public bool IsAcAppliance
        {
            get
            {
                // Needs both the appliance and its selection; SelectionInfo.Group is dereferenced
                // without a null check.
                return (this.ApplianceInfo != null && this.SelectionInfo != null && ApplianceGroup.IsAcIndoorAppliance(this.SelectionInfo.Group.EqCategoryCode));
            }
        }

        /// <summary>
        /// AC追加登録機器リスト（選定情報を含まない）
        /// </summary>
        public bool IsAcAddedAppliance
        {
            // Same test as IsVAddedAppliance but with the AC type, so it likewise ignores
            // SelectionInfo.
            get
            {
                return (this.ApplianceInfo != null && this.ApplianceInfo.AddedApplianceType == EqDataConstants.VAcTypes.AcAppliance);
            }
        }

        /// <summary>
        /// Objects built in code and objects read from a file both end up passing through
        /// Initialize.
        /// </summary>
        public RoomApplianceInfo()
        {
            this.Initialize(new System.Runtime.Serialization.StreamingContext());
        }

        /// <summary>
        /// Runs instead of the constructor during deserialization so both paths share one
        /// Initialize.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            this.Initialize(context);
        }
        [OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
        }

        /// <summary>
        /// Empty, yet shared by the constructor and OnDeserializing, so anything that must exist
        /// before members are read belongs here, as the Infos list does in RoomAppliance.
        /// </summary>
        void Initialize(System.Runtime.Serialization.StreamingContext context)
        {
        }

        /// <summary>
        /// 換気機器を選定し直したか（保存しない）
        /// </summary>
        public bool IsVApplianceSelecion { get; set; } = false;

        /// <summary>
        /// 換気機器の新しい機器番号（接頭辞 + 階の番号 + "-" + 使われていない連番）を返します。
        /// 給排同時ファンを給気側または排気側だけに置くときは、その側のファンの接頭辞を使います。
        /// </summary>
        public static string GetVAppInfoNumber(EqDataConstants.ApplianceCategoryCodes categoryCode, ModelConstants.VSystemAirSectionTypes airSectionType, Floor floor)
        {
            // Only the combined supply-and-exhaust category is remapped. For an air section type
            // other than supply or exhaust it keeps its combined category, and every other
            // category is used unchanged.
            if (categoryCode == EqDataConstants.ApplianceCategoryCodes.SupplyAndExhaustFan)
            {
                if (airSectionType == ModelConstants.VSystemAirSectionTypes.給気)
                {
                    categoryCode = EqDataConstants.ApplianceCategoryCodes.SupplyFan;
                }
                else if (airSectionType == ModelConstants.VSystemAirSectionTypes.排気)
                {
                    categoryCode = EqDataConstants.ApplianceCategoryCodes.ExhaustFan;
                }
            }
            // The header is built once for all candidates below; when floor is null, a null name
            // is passed to GetAppFloorNumber.
            var header = ApplianceInfo.GetApplianceNumberPrefix(categoryCode) + ApplianceInfo.GetAppFloorNumber(floor?.Name) + "-";
            // Numbers already used by every appliance in the current project, of any category, are
            // collected so each candidate costs one set lookup. Duplicate numbers collapse into
            // one entry.
            var usedNumbers = new HashSet<string>(Project.Current.ApplianceContainer.AppInfos.Select(info => info.Number));
            // Candidates are tried from 1 upward and the first free one wins, so gaps are reused.
            // With header+"1" and header+"3" taken, the loop returns header+"2".
            for (var i = 1; i < 10000; i++)
            {
                if (!usedNumbers.Contains(header + i))
                {
                    return header + i;
                }
            }
            // Reached only when all 9999 candidates are taken. The fixed text is then returned
            // without any serial, so it can repeat across appliances.
            return "機器番号";
        }

        /// <summary>
        ///  内部データ更新を行います。
        /// </summary>
        public void Update()
        {
        }

        // 表示用
        public override string ToString()
        {
            // Null when ApplianceInfo cannot be resolved, for example when no project is current.
            return this.ApplianceInfo?.ToString();
        }
        #endregion 以下新スキーマ更新
    }
}
