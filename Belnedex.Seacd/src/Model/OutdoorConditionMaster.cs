/*
 * Holds one named set of design outdoor air conditions: cooling, daily-maximum cooling, heating,
 * and four time-of-day cooling conditions kept in an array indexed by ModelConstants.TimeTypes. No
 * property setter assigns its field directly; each one hands the new value, the old value and a
 * field-writing delegate to DoRecordServer.SetNewValue. Construction and deserialization both run
 * Initialize, so the temperature objects and the four-slot array exist before any member is read
 * or set. Equals with an edition compares all seven conditions, but only for the R03 and R06
 * editions.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室内外条件マスターのモデルクラスです。
    /// </summary>
    [DataContract]
    public class OutdoorConditionMaster : EntityUidBase
    {
        #region 初期化

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public OutdoorConditionMaster()
            : base()
        {
            // Initialize receives a default StreamingContext here; the context is not read and
            // only matches the deserialization callback signature.
            this.Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
            // There is one slot per TimeTypes member in declaration order, so Time9 maps to index
            // 0 and Time16 to index 3; GetValue and SetValue depend on this length.
            this.timeCooling = new AirTemperature[] {
                new AirTemperature(),
                new AirTemperature(),
                new AirTemperature(),
                new AirTemperature()
            };

            // These assignments go through the property setters and therefore through
            // DoRecordServer.SetNewValue, unlike timeCooling, which is assigned to the field
            // directly.
            this.CoolingDailyMax = new AirTemperature();
            this.Cooling = new AirTemperature();
            this.Heating = new AirTemperature();
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // The data contract serializer does not run the constructor, so without this call the
            // fields would stay null; members present in the stream are applied afterwards and
            // replace these defaults.
            this.Initialize(context);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion

        #region シリアライズプロパティ

        /// <summary>
        /// 読み取り専用フラグを取得、設定します。
        /// </summary>
        [DataMember]
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                Action<bool> setDelegate = obj => this.isReadOnly = obj;
                // The same delegate fills both delegate arguments and writes whatever value it is
                // given into isReadOnly; every setter in this class uses this pattern.
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isReadOnly, setDelegate, setDelegate));
            }
        }

        /// <summary>
        /// 室内外条件番号を取得、設定します。
        /// </summary>
        [DataMember]
        public int Number
        {
            get
            {
                return this.number;
            }
            set
            {
                Action<int> setDelegate = obj => this.number = obj;
                // Number, Name, Cooling, CoolingDailyMax, Heating and Note are serialized through
                // these properties, not their backing fields, so deserialization also passes each
                // value through DoRecordServer.SetNewValue.
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.number, setDelegate, setDelegate));
            }
        }

        /// <summary>
        /// 室内外条件名を取得、設定します。
        /// </summary>
        [DataMember]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                Action<string> setDelegate = obj => this.name = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.name, setDelegate, setDelegate));
            }
        }        
        /// <summary>
        /// 設計用外気条件（冷房）を取得、設定します。
        /// </summary>
        [DataMember]
        public AirTemperature Cooling
        {
            get
            {
                return this.cooling;
            }
            set
            {
                Action<AirTemperature> setDelegate = obj => this.cooling = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<AirTemperature>(value, this.cooling, setDelegate, setDelegate));
            }
        }
        /// <summary>
        /// 日最高を取得、設定します。
        /// </summary>
        [DataMember]
        public AirTemperature CoolingDailyMax
        {
            get
            {
                return this.coolingDailyMax;
            }
            set
            {
                Action<AirTemperature> setDelegate = obj => this.coolingDailyMax = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<AirTemperature>(value, this.coolingDailyMax, setDelegate, setDelegate));
            }
        }
        /// <summary>
        /// 設計用外気条件（冷房）9時を取得、設定します。
        /// </summary>
        public AirTemperature Cooling9
        {
            get
            {
                // This is not a data member itself; its value is stored and serialized through the
                // timeCooling array slot for Time9.
                return this.GetValue(ModelConstants.TimeTypes.Time9);
            }
            set
            {
                // Goes through SetValue, which records the change on the array slot rather than on
                // a field of its own.
                this.SetValue(ModelConstants.TimeTypes.Time9, value);
            }
        }

        /// <summary>
        /// 設計用外気条件（冷房）12時を取得、設定します。
        /// </summary>
        public AirTemperature Cooling12
        {
            get
            {
                return this.GetValue(ModelConstants.TimeTypes.Time12);
            }
            set
            {
                this.SetValue(ModelConstants.TimeTypes.Time12, value);
            }
        }

        /// <summary>
        /// 設計用外気条件（冷房）14時を取得、設定します。
        /// </summary>
        public AirTemperature Cooling14
        {
            get
            {
                return this.GetValue(ModelConstants.TimeTypes.Time14);
            }
            set
            {
                this.SetValue(ModelConstants.TimeTypes.Time14, value);
            }
        }

        /// <summary>
        /// 設計用外気条件（冷房）16時を取得、設定します。
        /// </summary>
        public AirTemperature Cooling16
        {
            get
            {
                return this.GetValue(ModelConstants.TimeTypes.Time16);
            }
            set
            {
                this.SetValue(ModelConstants.TimeTypes.Time16, value);
            }
        }

        /// <summary>
        /// 設計用外気条件（暖房）を取得、設定します。
        /// </summary>
        [DataMember]
        public AirTemperature Heating
        {
            get
            {
                return this.heating;
            }
            set
            {
                Action<AirTemperature> setDelegate = obj => this.heating = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<AirTemperature>(value, this.heating, setDelegate, setDelegate));
            }
        }
        /// <summary>
        /// 備考を取得、設定します。
        /// </summary>
        [DataMember]
        public string Note
        {
            get
            {
                return this.note;
            }
            set
            {
                Action<string> setDelegate = obj => this.note = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.note, setDelegate, setDelegate));
            }
        }
        #endregion

        #region データフィールド

        /// <summary>
        /// 室内外条件番号です。
        /// </summary>
        private int number;

        /// <summary>
        /// 室内外条件名です。
        /// </summary>
        private string name;

        /// <summary>
        /// 時刻別の設計用外気条件(冷房)を表します。
        /// </summary>
        [DataMember]
        private AirTemperature[] timeCooling;

        /// <summary>
        /// 日最高の温度を表します。
        /// </summary>
        private AirTemperature coolingDailyMax;
        /// <summary>
        /// 設計用外気条件(冷房)を表します。
        /// </summary>
        private AirTemperature cooling;

        /// <summary>
        /// 設計用外気条件(暖房)を表します。
        /// </summary>
        private AirTemperature heating;

        /// <summary>
        /// <see cref="IsReadOnly"/> プロパティ値を保持するフィールドです。
        /// </summary>
        private bool isReadOnly;

        /// <summary>
        /// 備考
        /// </summary>
        private string note;

        #endregion

        #region public メソッド
        public AirTemperature GetValue(ModelConstants.TimeTypes timeType)
        {
            // Casts the enum to its ordinal to index the array; a value outside 0 to 3 throws
            // IndexOutOfRangeException.
            return this.timeCooling[(int)timeType];
        }

        private void SetValue(ModelConstants.TimeTypes timeType, AirTemperature value)
        {
            // The lambda captures timeType, so the delegate always writes back to the same slot;
            // the current slot value is passed as the old value.
            Action<AirTemperature> setDelegate = obj => this.timeCooling[(int)timeType] = obj;
            DoRecordServer.SetNewValue(new DoRecordValue<AirTemperature>(value, this.timeCooling[(int)timeType], setDelegate, setDelegate));
        }

        public override string ToString()
        {
            // Returns Name, which is null until Name is set, since Initialize does not assign it.
            return this.Name;
        }

        public bool Equals(OutdoorConditionMaster outdoorCondition, ModelConstants.StabroNumbers stabroNumber)
        {
            // A null argument is never equal.
            if (outdoorCondition == null)
            {
                return false;
            }

            // Yields false for any edition other than R03 or R06, even when every condition
            // matches. For those two editions, each of the seven AirTemperature values is compared
            // with its own Equals, in order, stopping at the first mismatch. Number, Name, Note
            // and IsReadOnly are not compared.
            return
                //最新バージョンのみ比較確認
                (stabroNumber == ModelConstants.StabroNumbers.令和03年版 ||
                stabroNumber == ModelConstants.StabroNumbers.令和06年版) &&
                this.Cooling.Equals(outdoorCondition.Cooling) &&
                this.Cooling9.Equals(outdoorCondition.Cooling9) &&
                this.Cooling12.Equals(outdoorCondition.Cooling12) &&
                this.Cooling14.Equals(outdoorCondition.Cooling14) &&
                this.Cooling16.Equals(outdoorCondition.Cooling16) &&
                this.CoolingDailyMax.Equals(outdoorCondition.CoolingDailyMax) &&
                this.Heating.Equals(outdoorCondition.Heating);
        }
        #endregion
    }
}
