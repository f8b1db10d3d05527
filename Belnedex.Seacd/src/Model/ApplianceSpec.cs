/*
 * ApplianceSpec keeps one appliance's specification as a key, a power supply frequency key and a
 * dictionary of values indexed by spec item Uid, which it finds through
 * ApplianceSpecItemCollection.Current from an ApplianceSpecItemKeys member. Each write goes
 * through DoRecordServer.SetNewValue: it passes the new value, the current value and two
 * callbacks, and the callbacks are what actually change the fields or the dictionary. Every typed
 * getter reads the stored object, turns it into a string and parses it, so the result does not
 * depend on the stored type. FromRowInfo builds a spec from a table row: it reads two named
 * columns and treats every later column header as a spec item Uid. The values dictionary is
 * created in the constructor and again before deserialization, so it exists before any getter or
 * SetValue call.
 */
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using ModelConstants = Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 機械機器仕様
    /// </summary>
    [DataContract]
    public class ApplianceSpec : Belnedex.CommonEntity.EntityBase
    {
        public ApplianceSpec()
        {
            // Creates the dictionary first, because every value accessor and SetValue read
            // this.values.
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// The streaming context is not used; the parameter only lets the constructor and the
        /// deserialization hook share one method.
        /// </summary>
        void Initialize(StreamingContext context)
        {
            this.values = new Dictionary<Guid, object>();
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so without this hook values would stay
        /// null until the serialized member is assigned.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {

        }

        /// <summary>
        /// キー
        /// 
        /// 機器表で使われる機械機器符号は、Keyを使用しています。
        /// </summary>
        [DataMember]
        public string Key
        {
            get
            {
                return this.key;
            }
            set
            {
                // Neither callback sets the field here: DoRecordServer receives the new value and
                // the current key and calls one of them to apply a state. Both callbacks do the
                // same assignment.
                Action<string> stateReader = (obj) =>
                {
                    this.key = obj;
                };
                Action<string> stateWriter = (obj) =>
                {
                    this.key = obj;
                };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.key, stateReader, stateWriter));
            }
        }
        string key;

        /// <summary>
        /// 周波数キー
        /// </summary>
        [DataMember]
        public string PowerSupplyFrequencyKey
        {
            get
            {
                return this.powerSupplyFrequencyKey;
            }
            set
            {
                Action<string> stateReader = (obj) =>
                {
                    this.powerSupplyFrequencyKey = obj;
                    // Clearing the cached frequency to the enum default makes the
                    // PowerSupplyFrequency getter derive it again from the new key on its next
                    // read.
                    this.powerSupplyFrequency = default(ModelConstants.AppliancePowerSupplyFrequencys);
                };
                Action<string> stateWriter = (obj) =>
                {
                    this.powerSupplyFrequencyKey = obj;
                    this.powerSupplyFrequency = default(ModelConstants.AppliancePowerSupplyFrequencys);
                };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.powerSupplyFrequencyKey, stateReader, stateWriter));
            }
        }
        string powerSupplyFrequencyKey;

        /// <summary>
        /// 周波数
        /// </summary>
        public ModelConstants.AppliancePowerSupplyFrequencys PowerSupplyFrequency
        {
            get
            {
                // The default enum value stands for "not computed yet", so a key that maps to the
                // default member is derived again on every read.
                if (this.powerSupplyFrequency == default(ModelConstants.AppliancePowerSupplyFrequencys))
                {
                    this.powerSupplyFrequency = ApplianceSpec.GetPowerSupplyFrequency(this.PowerSupplyFrequencyKey);
                }
                return this.powerSupplyFrequency;
            }
        }

        ModelConstants.AppliancePowerSupplyFrequencys powerSupplyFrequency;

        /// <summary>
        /// 周波数キーから周波数の値を導く
        /// </summary>
        /// <param name="powerSupplyFrequencyKey"></param>
        /// <returns></returns>
        public static ModelConstants.AppliancePowerSupplyFrequencys GetPowerSupplyFrequency(string powerSupplyFrequencyKey)
        {
            // Value50_60Hz is the fallback for any key not matched below, including null, an empty
            // string and "50/60". Example: "60" gives Value60Hz, while "55" gives Value50_60Hz.
            ModelConstants.AppliancePowerSupplyFrequencys powerSupplyFrequency = ModelConstants.AppliancePowerSupplyFrequencys.Value50_60Hz;
            switch (powerSupplyFrequencyKey)
            {
                case "50":
                {
                    powerSupplyFrequency = ModelConstants.AppliancePowerSupplyFrequencys.Value50Hz;
                }
                break;
                case "60":
                {
                    powerSupplyFrequency = ModelConstants.AppliancePowerSupplyFrequencys.Value60Hz;
                }
                break;
            }
            return powerSupplyFrequency;
        }

        /// <summary>
        /// 周波数の値から周波数キーを導く
        /// </summary>
        /// <param name="powerSupplyFrequency"></param>
        /// <returns></returns>
        public static string GetPowerSupplyFrequencyKey(ModelConstants.AppliancePowerSupplyFrequencys powerSupplyFrequency)
        {
            // This is the inverse of GetPowerSupplyFrequency for the three listed members; any
            // other member gives null. "50/60" round-trips because the parser's fallback is
            // Value50_60Hz.
            string powerSupplyFrequencyKey = null;
            switch (powerSupplyFrequency)
            {
                case ModelConstants.AppliancePowerSupplyFrequencys.Value50Hz:
                {
                    powerSupplyFrequencyKey = "50";
                }
                break;
                case ModelConstants.AppliancePowerSupplyFrequencys.Value60Hz:
                {
                    powerSupplyFrequencyKey = "60";
                }
                break;
                case ModelConstants.AppliancePowerSupplyFrequencys.Value50_60Hz:
                {
                    powerSupplyFrequencyKey = "50/60";
                }
                break;
            }
            return powerSupplyFrequencyKey;
        }

        /// <summary>
        /// 周波数を含むかどうか
        /// </summary>
        /// <param name="powerSupplyFrequency"></param>
        /// <returns></returns>
        public bool ContainsPowerSupply(ModelConstants.PowerSupplyFrequencys powerSupplyFrequency)
        {
            // A dual-frequency appliance matches either supply. Otherwise the cast compares the
            // underlying integers of two different enum types, so the match depends on
            // PowerSupplyFrequencys and AppliancePowerSupplyFrequencys sharing values for 50 Hz
            // and 60 Hz.
            return
                this.PowerSupplyFrequency == ModelConstants.AppliancePowerSupplyFrequencys.Value50_60Hz ||
                this.PowerSupplyFrequency == (ModelConstants.AppliancePowerSupplyFrequencys)powerSupplyFrequency;
        }

        /// <summary>
        /// 屋外室内種別
        /// </summary>
        public ModelConstants.AcConfigurationTypes AcConfigurationType
        {
            get
            {
                // GetIntValue returns 0 when the value is missing or not an integer, so such a
                // spec yields the enum member numbered 0.
                return (ModelConstants.AcConfigurationTypes)this.GetIntValue(ApplianceSpecItemKeys.空調_屋外室内種別);
            }
        }

        /// <summary>
        /// 冷房能力
        /// </summary>
        public decimal? CoolingCapacity
        {
            get
            {
                // Gives null both when the item was never set and when its stored text does not
                // parse as a decimal.
                return this.GetDecimalNValue(ApplianceSpecItemKeys.空調_冷房能力);
            }
            set
            {
                this.SetValue(ApplianceSpecItemKeys.空調_冷房能力, value);
            }
        }

        /// <summary>
        /// 暖房能力
        /// </summary>
        public decimal? HeatingCapacity
        {
            get
            {
                return this.GetDecimalNValue(ApplianceSpecItemKeys.空調_暖房能力);
            }
            set
            {
                this.SetValue(ApplianceSpecItemKeys.空調_暖房能力, value);
            }
        }

        /// <summary>
        /// 換気機器の風量の機能上の最大値
        /// </summary>
        /// <returns></returns>
        public decimal? GetAirVolume(ModelConstants.VSystemAirSectionTypes airSectionType)
        {
            decimal? airVolume = null;
            // A section type not listed below leaves airVolume null.
            switch (airSectionType)
            {
                case ModelConstants.VSystemAirSectionTypes.給気:
                {
                    airVolume = this.GetDecimalNValue(ApplianceSpecItemKeys.換気_最大風量_給気);
                }
                break;
                case ModelConstants.VSystemAirSectionTypes.排気:
                {
                    airVolume = this.GetDecimalNValue(ApplianceSpecItemKeys.換気_最大風量_排気);
                }
                break;
                case ModelConstants.VSystemAirSectionTypes.給排気:
                {
                    var flows = new decimal?[]
                    {
                        this.GetDecimalNValue(ApplianceSpecItemKeys.換気_最大風量_給気),
                        this.GetDecimalNValue(ApplianceSpecItemKeys.換気_最大風量_排気),
                    };
                    // Enumerable.Max over nullable decimals skips nulls, so a single side is
                    // enough. Example: supply 300 and exhaust null gives 300, supply 300 and
                    // exhaust 450 gives 450, and null is returned only when both are null.
                    airVolume = flows.Max();
                }
                break;
            }
            return airVolume;
        }

        /// <summary>
        /// 換気機器の風量の機能上の最大値
        /// </summary>
        /// <returns></returns>
        public void SetAirVolume(ModelConstants.VSystemAirSectionTypes airSectionType, decimal? airVolume)
        {
            switch (airSectionType)
            {
                case ModelConstants.VSystemAirSectionTypes.給気:
                {
                    this.SetValue(ApplianceSpecItemKeys.換気_最大風量_給気, airVolume);
                }
                break;
                case ModelConstants.VSystemAirSectionTypes.排気:
                {
                    this.SetValue(ApplianceSpecItemKeys.換気_最大風量_排気, airVolume);
                }
                break;
                case ModelConstants.VSystemAirSectionTypes.給排気:
                {
                    // The combined type writes the same value to both sides, so GetAirVolume then
                    // returns that value as their maximum.
                    this.SetValue(ApplianceSpecItemKeys.換気_最大風量_給気, airVolume);
                    this.SetValue(ApplianceSpecItemKeys.換気_最大風量_排気, airVolume);
                }
                break;
            }
        }

        /// <summary>
        /// 換気機器の風量の設計値
        /// </summary>
        /// <returns></returns>
        public decimal? GetDesigningAirVolume(ModelConstants.VSystemAirSectionTypes airSectionType)
        {
            decimal? airVolume = null;
            switch (airSectionType)
            {
                case ModelConstants.VSystemAirSectionTypes.給気:
                {
                    airVolume = this.GetDecimalNValue(ApplianceSpecItemKeys.換気_設計風量_給気);
                }
                break;
                case ModelConstants.VSystemAirSectionTypes.排気:
                {
                    airVolume = this.GetDecimalNValue(ApplianceSpecItemKeys.換気_設計風量_排気);
                }
                break;
                case ModelConstants.VSystemAirSectionTypes.給排気:
                {
                    // For the combined type only the supply design value is read, not the larger
                    // of the two. SetDesigningAirVolume writes both keys with the same value, so
                    // they match unless one side was set on its own.
                    airVolume = this.GetDecimalNValue(ApplianceSpecItemKeys.換気_設計風量_給気);
                }
                break;
            }
            return airVolume;
        }

        /// <summary>
        /// 換気機器の風量の設計値
        /// </summary>
        /// <returns></returns>
        public void SetDesigningAirVolume(ModelConstants.VSystemAirSectionTypes airSectionType, decimal? airVolume)
        {
            switch (airSectionType)
            {
                case ModelConstants.VSystemAirSectionTypes.給気:
                {
                    this.SetValue(ApplianceSpecItemKeys.換気_設計風量_給気, airVolume);
                }
                break;
                case ModelConstants.VSystemAirSectionTypes.排気:
                {
                    this.SetValue(ApplianceSpecItemKeys.換気_設計風量_排気, airVolume);
                }
                break;
                case ModelConstants.VSystemAirSectionTypes.給排気:
                {
                    this.SetValue(ApplianceSpecItemKeys.換気_設計風量_給気, airVolume);
                    this.SetValue(ApplianceSpecItemKeys.換気_設計風量_排気, airVolume);
                }
                break;
            }
        }

        /// <summary>
        /// 設置場所_階Uid
        /// </summary>
        public Guid? ApplianceLocationFloorUid
        {
            get
            {
                // The Uid may be stored as a Guid or as text; GetStringValue gives its string
                // form. new Guid throws FormatException on text that is not a Guid.
                var uidString = this.GetStringValue(ApplianceSpecItemKeys.共通_設置場所_階Uid);
                if (string.IsNullOrEmpty(uidString))
                {
                    return null;
                }
                var uid = new Guid(uidString);
                return uid;
            }
            set
            {
                // The boxed Guid? goes to SetValue, so assigning null removes the item instead of
                // storing it.
                this.SetValue(ApplianceSpecItemKeys.共通_設置場所_階Uid, value);
            }
        }

        /// <summary>
        /// 設置場所_室Uid
        /// </summary>
        public Guid? ApplianceLocationRoomUid
        {
            get
            {
                var uidString = this.GetStringValue(ApplianceSpecItemKeys.共通_設置場所_室Uid);
                if (string.IsNullOrEmpty(uidString))
                {
                    return null;
                }
                var uid = new Guid(uidString);
                return uid;
            }
            set
            {
                this.SetValue(ApplianceSpecItemKeys.共通_設置場所_室Uid, value);
            }
        }

        /// <summary>
        /// 値を持つか
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool IsValueExist(ApplianceSpecItemKeys key)
        {
            var isExist = false;
            // TryItem returns null for a key with no item, which gives false here instead of going
            // through the indexer used by GetObjectValue.
            var specItem = ApplianceSpecItemCollection.Current.TryItem(key);
            if (specItem != null)
            {
                if (this.values.ContainsKey(specItem.Uid))
                {
                    isExist = true;
                }
            }
            return isExist;
        }

        /// <summary>
        /// 値の取得
        /// </summary>
        /// <param name="specItemUid"></param>
        /// <returns></returns>
        public object GetObjectValue(Guid specItemUid)
        {
            object value;
            // TryGetValue sets value to null when the Uid has no entry, so a missing item and a
            // stored null look the same to callers.
            this.values.TryGetValue(specItemUid, out value);
            return value;
        }

        /// <summary>
        /// 値の取得
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object GetObjectValue(ApplianceSpecItemKeys key)
        {
            // Goes from the enum key to the item's Uid, which is how the values dictionary is
            // indexed.
            var specItem = ApplianceSpecItemCollection.Current[key];
            return this.GetObjectValue(specItem.Uid);
        }

        /// <summary>
        /// 値の取得
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetStringValue(ApplianceSpecItemKeys key)
        {
            var value = this.GetObjectValue(key);
            if (value == null)
            {
                return null;
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// bool値の取得
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool GetBoolValue(ApplianceSpecItemKeys key)
        {
            var value = false;
            // A failed parse leaves false. bool.TryParse accepts "True" or "false" in any letter
            // case but not "1", so "1" gives false.
            bool.TryParse(this.GetStringValue(key), out value);
            return value;
        }

        /// <summary>
        /// 整数値の取得
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetIntValue(ApplianceSpecItemKeys key)
        {
            var value = 0;
            // A missing value and unparsable text both give 0, the same as a stored 0;
            // GetIntNValue keeps these cases apart. Example: "12.5" gives 0 because int.TryParse
            // rejects a fraction.
            int.TryParse(this.GetStringValue(key), out value);
            return value;
        }

        /// <summary>
        /// 整数値の取得
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int? GetIntNValue(ApplianceSpecItemKeys key)
        {
            int? value = null;
            var text = this.GetStringValue(key);
            var tmpValue = 0;
            if (text != null &&
                int.TryParse(text, out tmpValue))
            {
                value = tmpValue;
            }
            return value;
        }

        /// <summary>
        /// 小数値の取得
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public decimal? GetDecimalNValue(ApplianceSpecItemKeys key)
        {
            decimal? value = null;
            var text = this.GetStringValue(key);
            var tmpValue = 0.0m;
            // decimal.TryParse uses the current culture. Example: "2.8" gives 2.8m, and "abc" or a
            // missing item gives null.
            if (text != null &&
                decimal.TryParse(text, out tmpValue))
            {
                value = tmpValue;
            }
            return value;
        }

        /// <summary>
        /// 値の設定
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetValue(ApplianceSpecItemKeys key, object value)
        {
            // There are three paths. An existing entry with a non-null value is replaced, an
            // existing entry with null is removed, and a missing entry is added. In each pair the
            // first callback applies the new state and the second restores the old one.
            var result = false;
            var specItem = ApplianceSpecItemCollection.Current[key];
            if (this.values.TryGetValue(specItem.Uid, out var oldState))
            {
                if (value != null)
                {
                    Action<object> stateReader = (obj) =>
                    {
                        this.values[specItem.Uid] = obj;
                    };
                    Action<object> stateWriter = (obj) =>
                    {
                        this.values[specItem.Uid] = obj;
                    };
                    // The replace path is the only one whose result comes from DoRecordServer; the
                    // other two paths set true without checking.
                    result = DoRecordServer.SetNewValue(
                        new DoRecordValue<object>(value, oldState, stateReader, stateWriter));
                }
                else
                {
                    // Removing with null as the new value and re-adding the old state lets the
                    // entry come back with its previous value.
                    Action<object> reserveRemover = (obj) =>
                    {
                        this.values.Remove(specItem.Uid);
                    };
                    Action<object> reserveAdder = (obj) =>
                    {
                        this.values.Add(specItem.Uid, obj);
                    };
                    DoRecordServer.SetNewValue(
                       new DoRecordValue<object>(null, oldState, reserveRemover, reserveAdder));
                    result = true;
                }
            }
            else
            {
                // A null written to an item that has no entry also takes this path, and null is
                // the value passed on to the adding callback.
                Action<object> reserveAdder = (obj) =>
                {
                    this.values.Add(specItem.Uid, obj);
                };
                Action<object> reserveRemover = (obj) =>
                {
                    this.values.Remove(specItem.Uid);
                };
                DoRecordServer.SetNewValue(
                   new DoRecordValue<object>(value, null, reserveAdder, reserveRemover));
                result = true;
            }

            return result;
        }

        public static ApplianceSpec FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            var spec = new ApplianceSpec();

            // These go through the property setters, so they are recorded by DoRecordServer like
            // any other edit.
            spec.Key = ExcelDBTools.ToStringValue(reader, "appliance_spec_key");
            spec.PowerSupplyFrequencyKey = ExcelDBTools.ToStringValue(reader, "power_supply_frequency_key");

            // Every column after power_supply_frequency_key must be headed by a spec item Uid.
            // Column order therefore matters, and a header that is not a Guid makes new Guid
            // throw.
            var beginIndex = reader.GetFieldIndex("power_supply_frequency_key") + 1;
            for (int i = beginIndex; i < reader.FieldNames.Count; i++)
            {
                var uidString = reader.FieldNames[i].ToString();
                var specItemUid = new Guid(uidString);
                var specItem = ApplianceSpecItemCollection.Current.TryItem(specItemUid);
                if (specItem != null)
                {
                    spec.SetValue(specItem.Key, reader.Values[i]);
                }
                else
                {
                    // An unknown Uid only writes the column index to the console and is skipped,
                    // so the spec is built without that value.
                    System.Console.WriteLine("見つからないフィールド: " + i);
                }
            }
            return spec;
        }

        /// <summary>
        /// Values are serialized as plain objects indexed by spec item Uid rather than by enum key,
        /// and their types follow what SetValue and FromRowInfo stored.
        /// </summary>
        [DataMember]
        Dictionary<Guid, object> values;
    }
}
