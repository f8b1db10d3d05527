/*
 * Holds a room's other internal heat inputs: power and load rate for ordinary and for large
 * electrical appliances, sensible and latent heat per area, a name and a direct-input flag. Every
 * setter hands the new value, the old value and a field-writing action to
 * DoRecordServer.SetNewValue. Nothing here derives one value from another or checks ranges, so any
 * load rate or power is stored as given. Initialize has no body, so a loaded instance takes all of
 * its values from the serialized data.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室のその他内部発熱のプロパティ値のクラスです。
    /// </summary>
    [DataContract]
    public class RoomOtherInnerHeatBase : EntityBase
    {
        /// <summary>
        /// These backing fields are written only through the actions passed to SetNewValue, never
        /// directly by other code in this class.
        /// </summary>
        private string? name;
        private decimal? appPower;
        private decimal? appLoadRate;
        private decimal? largeAppPower;
        private decimal? largeAppLoadRate;
        private decimal? valueSH;
        private decimal? valueLH;
        private bool isDirectInput;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public RoomOtherInnerHeatBase()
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
            this.Initialize(context);
        }

        /// <summary>
        /// デシリアライズ後に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
#pragma warning restore IDE0051

        /// <summary>
        /// 名称を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual string? Name
        {
            get => this.name;
            set
            {
                void action(string? obj) => this.name = obj;
                // The same local function is passed as both callbacks, so the field changes only
                // if SetNewValue invokes it.
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, this.name, action, action));
            }
        }

        /// <summary>
        /// 電気機器 (kW) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? AppPower
        {
            get => this.appPower;
            set
            {
                void action(decimal? obj) => this.appPower = obj;
                // The doc comment gives kW here and W/㎡ for ValueSH and ValueLH; nothing in this
                // class converts between the two.
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.appPower, action, action));
            }
        }

        /// <summary>
        /// 電気機器負荷率 (0) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? AppLoadRate
        {
            get => this.appLoadRate;
            set
            {
                void action(decimal? obj) => this.appLoadRate = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.appLoadRate, action, action));
            }
        }

        /// <summary>
        /// 大型電気機器 (kW) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? LargeAppPower
        {
            get => this.largeAppPower;
            set
            {
                void action(decimal? obj) => this.largeAppPower = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.largeAppPower, action, action));
            }
        }

        /// <summary>
        /// 大型電気機器負荷率 (0) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? LargeAppLoadRate
        {
            get => this.largeAppLoadRate;
            set
            {
                void action(decimal? obj) => this.largeAppLoadRate = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.largeAppLoadRate, action, action));
            }
        }

        /// <summary>
        /// 顕熱発熱量 (W/㎡) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? ValueSH
        {
            get => this.valueSH;
            set
            {
                void action(decimal? obj) => this.valueSH = obj;
                // Stored as entered; it is not computed from the appliance power or load rate.
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.valueSH, action, action));
            }
        }

        /// <summary>
        /// 潜熱発熱量 (W/㎡) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? ValueLH
        {
            get => this.valueLH;
            set
            {
                void action(decimal? obj) => this.valueLH = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.valueLH, action, action));
            }
        }

        /// <summary>
        /// 直接入力の場合はtrueです。
        /// </summary>
        [DataMember]
        public virtual bool IsDirectInput
        {
            get => this.isDirectInput;
            set
            {
                void action(bool obj) => this.isDirectInput = obj;
                // RoomGroup sets this to true, together with the (直接入力) name, when a Bloop-mode
                // project load finds Name null.
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isDirectInput, action, action));
            }
        }
    }
}
