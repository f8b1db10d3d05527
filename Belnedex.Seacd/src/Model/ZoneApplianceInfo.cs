/*
 * Links one zone entry to appliance records. It stores only the UIDs of a selection, a preceding
 * selection and an appliance info, and resolves each one on every read through the current
 * Project's ApplianceContainer. An import order string is kept in the inherited Keys collection.
 * Two flags classify the entry from the resolved records. Initialize makes sure
 * AcIndoorUnitCapacity exists after construction and after deserialization.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// ゾーン別個別空調機リストの型クラスです。
    /// </summary>
    [DataContract]
    public class ZoneApplianceInfo : EntityBase
    {// まとめ用変数
        private Guid selectionInfoUid;
        private Guid preSelectionInfoUid;
        private Guid applianceInfoUid;


        #region コンストラクター

        /// <summary>
        /// コンストラクターです。
        /// </summary>
        public ZoneApplianceInfo()
        {
            // Because AcIndoorUnitCapacity is null on a new object, this always creates it here.
            this.Initialize(default(StreamingContext));
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="context">StreamingContextが渡されます。</param>
        private void Initialize(StreamingContext context)
        {
            // Creates the capacity object only when it is missing, so a deserialized value is
            // kept; the setter is private, so this is the only assignment shown.
            if (this.AcIndoorUnitCapacity == null) this.AcIndoorUnitCapacity = new AcIndoorUnitCapacity();
        }

        /// <summary>
        /// XmlSerializerでのデシリアライズ中に実行。
        /// </summary>
        /// <param name="context">StreamingContextが渡されます。</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
        }

        /// <summary>
        /// XmlSerializerでのデシリアライズ後に実行。
        /// </summary>
        /// <param name="context">StreamingContextが渡されます。</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Runs after deserialization, unlike the classes that call Initialize from
            // OnDeserializing, so the null check sees the stored capacity and fills in a new one
            // only when the data had none.
            this.Initialize(context);
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// ゾーン別個別空調機選定情報UIDを取得または設定します。
        /// </summary>
        [DataMember]
        public Guid SelectionInfoUid
        {
            get { return this.selectionInfoUid; }
            set
            {
                Action<Guid> setter = v => this.selectionInfoUid = v;
                // The UID, not the object, is what gets stored; SelectionInfo resolves it again on
                // each read.
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, this.selectionInfoUid, setter, setter));
            }
        }

        /// <summary>
        /// ゾーン別先行個別空調機選定情報UIDを取得または設定します。
        /// </summary>
        [DataMember]
        public Guid PreSelectionInfoUid
        {
            get { return this.preSelectionInfoUid; }
            set
            {
                Action<Guid> setter = v => this.preSelectionInfoUid = v;
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, this.preSelectionInfoUid, setter, setter));
            }
        }

        /// <summary>
        /// ゾーン別個別空調機情報UIDを取得または設定します。
        /// </summary>
        [DataMember]
        public Guid ApplianceInfoUid
        {
            get { return this.applianceInfoUid; }
            set
            {
                Action<Guid> setter = v => this.applianceInfoUid = v;
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, this.applianceInfoUid, setter, setter));
            }
        }

        /// <summary>
        /// ゾーン別空調機容量情報を取得または設定します。
        /// </summary>
        [DataMember]
        public AcIndoorUnitCapacity AcIndoorUnitCapacity { get; private set; }

        /// <summary>
        /// ゾーン別個別空調機選定情報を取得または設定します。
        /// </summary>
        public ApplianceSelectionInfo SelectionInfo
        {
            get
            {
                ApplianceSelectionInfo val = null;
                // Returns null when no project is current; otherwise it returns whatever TryItem
                // gives for the stored UID.
                if (Project.IsCurrent)
                {
                    val = Project.Current.ApplianceContainer.SelectionInfos.TryItem(this.SelectionInfoUid);
                }
                return val;
            }
            // Only the UID of the assigned object is kept; null stores new Guid().
            set { this.SelectionInfoUid = value == null ? new Guid() : value.Uid; }
        }

        /// <summary>
        /// ゾーン別先行個別空調機選定情報を取得または設定します。
        /// </summary>
        public ApplianceSelectionInfo PreSelectionInfo
        {
            get
            {
                ApplianceSelectionInfo val = null;
                if (Project.IsCurrent)
                {
                    val = Project.Current.ApplianceContainer.SelectionInfos.TryItem(this.PreSelectionInfoUid);
                }
                return val;
            }
            set { this.PreSelectionInfoUid = value == null ? new Guid() : value.Uid; }
        }

        /// <summary>
        /// ゾーン別個別空調機情報を取得または設定します。
        /// </summary>
        public ApplianceInfo ApplianceInfo
        {
            get
            {
                ApplianceInfo val = null;
                if (Project.IsCurrent)
                {
                    // Has no setter; it changes only through ApplianceInfoUid.
                    val = Project.Current.ApplianceContainer.AppInfos.TryItem(this.ApplianceInfoUid);
                }
                return val;
            }
        }

        /// <summary>
        /// 取込順番を取得または設定します。取込時のExcelの機器符号が入ります。
        /// </summary>
		public string ImportOrder {
			get {
				string val = null;
				// Returns null when Keys has no ImportOrder entry.
				if (this.Keys.Keys.Contains("ImportOrder")) {
					val = this.Keys["ImportOrder"];
				}
				return val;
			}
			set {
				// Writes with Add, which is separate from the DoRecordServer path used by the UID
				// properties.
				this.Keys.Add("ImportOrder", value);
			}
		}

        /// <summary>
        /// 空調機器(室内)であるかどうか
        /// </summary>
        public bool IsAcAppliance {
            // Resolves both records through the current project on each read. It is false when
            // either is missing; otherwise the result comes from the selection's group
            // EqCategoryCode.
            get { return (this.ApplianceInfo != null && this.SelectionInfo != null && Belnedex.EqDataModel.ApplianceGroup.IsAcIndoorAppliance(this.SelectionInfo.Group.EqCategoryCode)); }
        }

        /// <summary>
        /// AC追加空調であるかを取得します。AC追加空調類型（間接系空調は空調添え付け）となっているものがAC追加空調です。
        /// </summary>
        public bool IsAcAddedAppliance {
			// True only when the appliance info resolves and its AddedApplianceType equals
			// VAcTypes.AHU.
			get { return (this.ApplianceInfo != null && this.ApplianceInfo.AddedApplianceType == Belnedex.EqDataModel.EqDataConstants.VAcTypes.AHU); }
		}

		#endregion
		public void Update()
		{
        }

        public override string ToString()
        {
            // Returns null when no appliance info resolves, for example when no project is
            // current.
            return (this.ApplianceInfo)?.ToString();
        }
    }
}
