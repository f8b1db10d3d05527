/*
 * A room group bundles one ventilation, indoor-condition, lighting, human and other-inner-heat
 * settings object together with a name. Each part starts as a fresh instance and has a private
 * setter, so callers edit a part's own properties rather than replacing the part. After
 * deserialization, if the program runs in Bloop mode and a project file is being read, the group
 * fills gaps in the loaded parts. A None ventilation type becomes 自然換気, the sick-house ventilation
 * count is cleared, and any part whose Name is null is labelled (直接入力) and flagged as direct
 * input.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室グループのクラスです。
    /// </summary>
    [DataContract]
    public class RoomGroup : EntityUidBase
    {
        /// <summary>
        /// Backing field for Name; it is written only by the action that the Name setter hands to
        /// DoRecordServer.
        /// </summary>
        private string? name;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public RoomGroup()
        {
            this.Initialize(default);
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        private void Initialize(StreamingContext context)
        {
        }

#pragma warning disable IDE0051
        /// <summary>
        /// デシリアライズ前に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
        }

        /// <summary>
        /// デシリアライズ後に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            this.Initialize(context);

            // Both flags are read from the global Root.Current, so the result depends on the
            // program state at load time rather than on the data. Outside a Bloop-mode
            // project-file read, the loaded values are kept unchanged.
            if (Root.Current.StartParam.IsBloopMode && Root.Current.IsProjectFileDeserializing)
            {
                if (Ventilation.VentilationType == ModelConstants.VentilationTypes.None)
                {
                    Ventilation.VentilationType = ModelConstants.VentilationTypes.自然換気;
                }

                // Cleared on every pass through this branch, even when the file held a value.
                Ventilation.SickHouseVentilationCount = null;
                // Each of the four parts is checked on its own. A null Name is replaced by the
                // (直接入力) label, and IsDirectInput is set to true at the same time.
                if (IndoorCondition.Name is null)
                {
                    IndoorCondition.Name = "(直接入力)";
                    IndoorCondition.IsDirectInput = true;
                }
                // Setting Lighting.IsDirectInput here also stops later changes to StandardPower,
                // Illumination and AppRevise from calling CalcPower, so the loaded Power is kept.
                if (Lighting.Name is null)
                {
                    Lighting.Name = "(直接入力)";
                    Lighting.IsDirectInput = true;
                }
                if (Human.Name is null)
                {
                    Human.Name = "(直接入力)";
                    Human.IsDirectInput = true;
                }
                if (OtherInnerHeat.Name is null)
                {
                    OtherInnerHeat.Name = "(直接入力)";
                    OtherInnerHeat.IsDirectInput = true;
                }
            }
        }
#pragma warning restore IDE0051

        /// <summary>
        /// 室グループ名です。
        /// </summary>
        [DataMember]
        public string? Name
        {
            get => this.name;
            set
            {
                void action(string? obj) => this.name = obj;
                // The field is not assigned directly. The same local action is passed to
                // SetNewValue as both callbacks, together with the new value and the current
                // value.
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, this.name, action, action));
            }
        }

        /// <summary>
        /// 換気設備を取得します。
        /// </summary>
        [DataMember]
        public RoomVentilationBase Ventilation { get; private set; } = new();

        /// <summary>
        /// 室内条件を取得します。
        /// </summary>
        [DataMember]
        public RoomIndoorConditionBase IndoorCondition { get; private set; } = new();

        /// <summary>
        /// 照明を取得します。
        /// </summary>
        [DataMember]
        public RoomLightingBase Lighting { get; private set; } = new();

        /// <summary>
        /// 人体発熱を取得します。
        /// </summary>
        [DataMember]
        public RoomHumanBase Human { get; private set; } = new();

        /// <summary>
        /// その他内部発熱を取得します。
        /// </summary>
        [DataMember]
        public RoomOtherInnerHeatBase OtherInnerHeat { get; private set; } = new();
    }
}
