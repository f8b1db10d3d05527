/*
 * Holds project-wide settings: boolean load-input flags, left/center/right remark strings for the
 * V and Ac appliance tables, a match condition, the IsBloopData flag and a
 * RoomSHLoadCorrectionCoef object. Most setters hand their change to DoRecordServer instead of
 * writing the backing field. IsBloopData and RoomSHLoadCorrectionCoef are plain auto-properties
 * that bypass the recorder. Both construction and deserialization run Initialize, so
 * RoomSHLoadCorrectionCoef has an instance whether the object is built in code or read back from
 * data.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 案件プロパティ情報
    /// </summary>
    [DataContract]
    public class ProjectProperties : EntityBase
    {
        #region Constructor
        public ProjectProperties()
        {
            // Initialize ignores its StreamingContext; the default value is passed only so the
            // constructor can reuse the setup that deserialization runs.
            Initialize(default);
        }

        private void Initialize(StreamingContext context)
        {
            // Creates a fresh coefficient object. During deserialization this runs before members
            // are read, so the property is non-null even when the data lacks it, and the
            // serializer replaces it when the data has it.
            RoomSHLoadCorrectionCoef = new RoomSHLoadCorrectionCoef();
        }
        #endregion Constructor

        #region Serialize Method
        /// <summary>
        /// DataContractSerializer does not call the constructor, so without this hook
        /// RoomSHLoadCorrectionCoef would be null after reading data that lacks it.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // デシリアライズ前に、メンバーを初期化する
            Initialize(context);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
        #endregion

        #region Property
        /// <summary>シミュレーション時におけるJWInterfaceの有無</summary>
        [DataMember]
        public bool IsBloopData { get; set; } = false;

        /// <summary>室内負荷の、建物条件に基づく補正係数</summary>
        [DataMember]
        public RoomSHLoadCorrectionCoef RoomSHLoadCorrectionCoef { get; private set; }


        /// <summary>
        /// The setter gives DoRecordServer the new value, the old value and one field-writing
        /// delegate, and never assigns the field itself, so the value changes only through the
        /// recorder. Every remaining property in this region works the same way.
        /// </summary>
        [DataMember]
        public bool IsOutdoorAirLoadCoolingAnotherTime
        {
            get { return isOutdoorAirLoadCoolingAnotherTime; }
            set
            {
                System.Action<bool> action = obj => isOutdoorAirLoadCoolingAnotherTime = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isOutdoorAirLoadCoolingAnotherTime, action, action));
            }
        }

        [DataMember]
        public bool IsOutdoorAirLoadManualInput
        {
            get { return isOutdoorAirLoadManualInput; }
            set
            {
                System.Action<bool> action = obj => isOutdoorAirLoadManualInput = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isOutdoorAirLoadManualInput, action, action));
            }
        }

        [DataMember]
        public bool IsRoomLightingLoadManualInput
        {
            get { return isRoomLightingLoadManualInput; }
            set
            {
                System.Action<bool> action =   obj => isRoomLightingLoadManualInput = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isRoomLightingLoadManualInput, action, action));
            }
        }

        [DataMember]
        public bool IsRoomHumanLoadManualInput
        {
            get { return isRoomHumanLoadManualInput; }
            set
            {
                System.Action<bool> action = obj => isRoomHumanLoadManualInput = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isRoomHumanLoadManualInput, action, action));
            }
        }

        [DataMember]
        public bool IsRoomOtherInnerHeatLoadManualInput
        {
            get { return isRoomOtherInnerHeatLoadManualInput; }
            set
            {
                System.Action<bool> action = obj => isRoomOtherInnerHeatLoadManualInput = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isRoomOtherInnerHeatLoadManualInput, action, action));
            }
        }

        [DataMember]
        public bool IsRoomDraftLoadManualInput
        {
            get { return isRoomDraftLoadManualInput; }
            set
            {
                System.Action<bool> action = obj => isRoomDraftLoadManualInput = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isRoomDraftLoadManualInput, action, action));
            }
        }

        /// <summary>
        /// Remarks come in two independent triples, left, center and right, one for the V table and
        /// one for the Ac table. Each is null until set.
        /// </summary>
        [DataMember]
        public string? VAppTableRemarkLeft
        {
            get { return vAppTableRemarkLeft; }
            set
            {
                System.Action<string?> action = obj => vAppTableRemarkLeft = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, vAppTableRemarkLeft, action, action));
            }
        }

        [DataMember]
        public string? VAppTableRemarkCenter
        {
            get { return vAppTableRemarkCenter; }
            set
            {
                System.Action<string?> action = obj => vAppTableRemarkCenter = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, vAppTableRemarkCenter, action, action));
            }
        }

        [DataMember]
        public string? VAppTableRemarkRight
        {
            get { return vAppTableRemarkRight; }
            set
            {
                System.Action<string?> action = obj => vAppTableRemarkRight = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, vAppTableRemarkRight, action, action));
            }
        }

        [DataMember]
        public string? AcAppTableRemarkLeft
        {
            get { return acAppTableRemarkLeft; }
            set
            {
                System.Action<string?> action = obj => acAppTableRemarkLeft = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, acAppTableRemarkLeft, action, action));
            }
        }

        [DataMember]
        public string? AcAppTableRemarkCenter
        {
            get { return acAppTableRemarkCenter; }
            set
            {
                System.Action<string?> action = obj => acAppTableRemarkCenter = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, acAppTableRemarkCenter, action, action));
            }
        }

        [DataMember]
        public string? AcAppTableRemarkRight
        {
            get { return acAppTableRemarkRight; }
            set
            {
                System.Action<string?> action = obj => acAppTableRemarkRight = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, acAppTableRemarkRight, action, action));
            }
        }

        /// <summary>
        /// matchCondition has no initializer, so a new object, or a deserialized one without this
        /// member, holds the enum's zero value.
        /// </summary>
        [DataMember]
        public ModelConstants.MatchConditions MatchCondition
        {
            get { return matchCondition; }
            set
            {
                System.Action<ModelConstants.MatchConditions> action = obj => matchCondition = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.MatchConditions>(value, matchCondition, action, action));
            }
        }
        #endregion

        #region プライベート変数
        /// <summary>
        /// Backing fields for the recorded properties; within this class only the delegates handed
        /// to DoRecordServer write them. Their initializers do not run on deserialization, but each
        /// equals the type default anyway, so the starting state is the same.
        /// </summary>
        private bool isOutdoorAirLoadCoolingAnotherTime = false;
        private bool isOutdoorAirLoadManualInput = false;
        private bool isRoomLightingLoadManualInput = false;
        private bool isRoomHumanLoadManualInput = false;
        private bool isRoomOtherInnerHeatLoadManualInput = false;
        private bool isRoomDraftLoadManualInput = false;
        private string? acAppTableRemarkLeft = null;
        private string? acAppTableRemarkCenter = null;
        private string? acAppTableRemarkRight = null;
        private string? vAppTableRemarkLeft = null;
        private string? vAppTableRemarkCenter = null;
        private string? vAppTableRemarkRight = null;
        private ModelConstants.MatchConditions matchCondition;
        #endregion

    }
}
