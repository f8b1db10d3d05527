/*
 * Holds the spec values of one appliance in a dictionary keyed by spec item Uid, with typed
 * accessors over it. A read goes from an ApplianceSpecItemKeys value to its ApplianceSpecItem in
 * ApplianceSpecItemCollection.Current, then to the stored object, then through ToString into bool,
 * int, decimal or Guid parsing. Every write goes through DoRecordServer.SetNewValue, together with
 * actions that can put back the previous value. The collection must therefore be loaded before any
 * value is read or written. FromRowInfo builds an instance from a spreadsheet row whose trailing
 * column headers are spec item Uids.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.EqDataModel
{
    [DataContract]
    public class ApplianceSpec : EntityBase
    {
        private string key;
        private string powerSupplyFrequencyKey;
        /// <summary>
        /// Cache read by PowerSupplyFrequency; the action in the PowerSupplyFrequencyKey setter
        /// resets it to None whenever a key is written or put back.
        /// </summary>
        private EqDataConstants. AppliancePowerSupplyFrequencys powerSupplyFrequency = default;

        /// <summary>
        /// キー
        /// </summary>
        [DataMember]
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                // The setter never assigns the field itself: the same action, used with the new or
                // the old value, is handed to DoRecordServer.SetNewValue, so the change is
                // recorded and can be reversed.
                Action<string> undoAction = (obj) => { key = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, key, undoAction, undoAction));
            }
        }

        /// <summary>
        /// 電源周波数キー
        /// </summary>
        [DataMember]
        public string PowerSupplyFrequencyKey
        {
            get
            {
                return powerSupplyFrequencyKey;
            }
            set
            {
                // Resetting the cached frequency to None in the same action makes the next
                // PowerSupplyFrequency read derive it again from whichever key is now in place,
                // including after an undo.
                Action<string> undoAction = (obj) => { powerSupplyFrequencyKey = obj; powerSupplyFrequency = EqDataConstants.AppliancePowerSupplyFrequencys.None; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, powerSupplyFrequencyKey, undoAction, undoAction));
            }
        }

        /// <summary>
        /// 電源周波数
        /// </summary>
        public EqDataConstants.AppliancePowerSupplyFrequencys PowerSupplyFrequency
        {
            get
            {
                // None is the cached "not computed" marker, so the value is derived from
                // PowerSupplyFrequencyKey on first read and then kept until the key changes.
                if (powerSupplyFrequency == EqDataConstants.AppliancePowerSupplyFrequencys.None)
                {
                    powerSupplyFrequency = GetPowerSupplyFrequency(PowerSupplyFrequencyKey);
                }
                return powerSupplyFrequency;
            }
        }

        /// <summary>
        /// 電源周波数キーから周波数値を取得する
        /// </summary>
        /// <param name="powerSupplyFrequencyKey"></param>
        /// <returns></returns>
        public static EqDataConstants.AppliancePowerSupplyFrequencys GetPowerSupplyFrequency(string powerSupplyFrequencyKey)
        {
            // Any key other than "50" or "60" falls through to Value50_60Hz, including null, empty
            // or "50/60"; e.g. "60" gives Value60Hz and "55" gives Value50_60Hz.
            EqDataConstants.AppliancePowerSupplyFrequencys ret = EqDataConstants.AppliancePowerSupplyFrequencys.Value50_60Hz;
            switch (powerSupplyFrequencyKey)
            {
                case "50":
                    ret = EqDataConstants.AppliancePowerSupplyFrequencys.Value50Hz;
                    break;
                case "60":
                    ret = EqDataConstants.AppliancePowerSupplyFrequencys.Value60Hz;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 周波数値から電源周波数キーを取得する
        /// </summary>
        /// <param name="powerSupplyFrequency"></param>
        /// <returns></returns>
        public static string GetPowerSupplyFrequencyKey(EqDataConstants.AppliancePowerSupplyFrequencys powerSupplyFrequency)
        {
            // Value50_60Hz maps to "50/60", which GetPowerSupplyFrequency turns back into
            // Value50_60Hz through its default; None and any other member give an empty string.
            string ret = "";
            switch (powerSupplyFrequency)
            {
                case EqDataConstants.AppliancePowerSupplyFrequencys.Value50Hz:
                    ret = "50";
                    break;
                case EqDataConstants.AppliancePowerSupplyFrequencys.Value60Hz:
                    ret = "60";
                    break;
                case EqDataConstants.AppliancePowerSupplyFrequencys.Value50_60Hz:
                    ret = "50/60";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// A missing or non-numeric stored value reads as 0 through GetIntValue, and that 0 is cast
        /// straight to the enum.
        /// </summary>
        public EqDataConstants.AcConfigurationTypes AcConfigurationType
        {
            get { return (EqDataConstants.AcConfigurationTypes)GetIntValue(ApplianceSpecItemKeys.空調_屋外室内種別); }
        }

        /// <summary>
        /// Stored under the cooling capacity item and parsed on each read; text that does not parse
        /// as a decimal reads as null.
        /// </summary>
        public decimal? CoolingCapacity
        {
            get{ return GetDecimalNValue(ApplianceSpecItemKeys.空調_冷房能力); }
            set{ SetValue(ApplianceSpecItemKeys.空調_冷房能力, value); }
        }

        public decimal? HeatingCapacity
        {
            get { return GetDecimalNValue(ApplianceSpecItemKeys.空調_暖房能力); }
            set { SetValue(ApplianceSpecItemKeys.空調_暖房能力, value); }
        }

        /// <summary>
        /// 換気機器の風量の機能上の最大値
        /// </summary>
        /// <param name="airSectionType">The program's air section type (給気, 排気, 給排気); this library cannot
        /// name that enum, so its member name is matched.</param>
        public decimal? GetAirVolume(Enum airSectionType)
        {
            // A null section, or a member name other than 給気, 排気 or 給排気, leaves the result null.
            decimal? airVolume = null;
            switch (airSectionType?.ToString())
            {
                case "給気":
                    airVolume = GetDecimalNValue(ApplianceSpecItemKeys.換気_最大風量_給気);
                    break;
                case "排気":
                    airVolume = GetDecimalNValue(ApplianceSpecItemKeys.換気_最大風量_排気);
                    break;
                case "給排気":
                    // Enumerable.Max over nullable decimals skips nulls: the larger of the two, or
                    // null when neither is set.
                    airVolume = new decimal?[]
                    {
                        GetDecimalNValue(ApplianceSpecItemKeys.換気_最大風量_給気),
                        GetDecimalNValue(ApplianceSpecItemKeys.換気_最大風量_排気),
                    }.Max();
                    break;
            }
            return airVolume;
        }

        /// <summary>
        /// 換気機器の風量の機能上の最大値
        /// </summary>
        public void SetAirVolume(Enum airSectionType, decimal? airVolume)
        {
            // Shares its section dispatch with SetDesigningAirVolume through SetBySection, passing
            // the two maximum airflow items.
            SetBySection(airSectionType, ApplianceSpecItemKeys.換気_最大風量_給気, ApplianceSpecItemKeys.換気_最大風量_排気, airVolume);
        }

        /// <summary>
        /// 換気機器の風量の設計値
        /// </summary>
        public decimal? GetDesigningAirVolume(Enum airSectionType)
        {
            // As in GetAirVolume, a null or unmatched section returns null.
            decimal? airVolume = null;
            switch (airSectionType?.ToString())
            {
                case "給気":
                    airVolume = GetDecimalNValue(ApplianceSpecItemKeys.換気_設計風量_給気);
                    break;
                case "排気":
                    airVolume = GetDecimalNValue(ApplianceSpecItemKeys.換気_設計風量_排気);
                    break;
                case "給排気":
                    // Unlike GetAirVolume, the combined design volume reads only the supply item.
                    airVolume = GetDecimalNValue(ApplianceSpecItemKeys.換気_設計風量_給気);
                    break;
            }
            return airVolume;
        }

        /// <summary>
        /// 換気機器の風量の設計値
        /// </summary>
        public void SetDesigningAirVolume(Enum airSectionType, decimal? airVolume)
        {
            // 給排気 writes both items, so the supply-only read above returns what was set.
            SetBySection(airSectionType, ApplianceSpecItemKeys.換気_設計風量_給気, ApplianceSpecItemKeys.換気_設計風量_排気, airVolume);
        }

        /// <summary>
        /// 給気・排気の項目に値を設定する (給排気は両方に、二つの記録された変更として)
        /// </summary>
        private void SetBySection(Enum airSectionType, ApplianceSpecItemKeys supplyKey, ApplianceSpecItemKeys exhaustKey, decimal? value)
        {
            // A null or unmatched section writes nothing and records no change.
            switch (airSectionType?.ToString())
            {
                case "給気":
                    SetValue(supplyKey, value);
                    break;
                case "排気":
                    SetValue(exhaustKey, value);
                    break;
                case "給排気":
                    SetValue(supplyKey, value);
                    SetValue(exhaustKey, value);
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
                // A missing item or empty text means no location; the stored object may be a Guid
                // or its text, since both read back through ToString.
                var uidString = GetStringValue(ApplianceSpecItemKeys.共通_設置場所_階Uid);
                if (string.IsNullOrEmpty(uidString))
                {
                    return null;
                }
                // The stored Guid is read back through its text; text that is not a Guid throws.
                return new Guid(uidString);
            }
            set
            {
                // Setting null removes the item through SetValue.
                SetValue(ApplianceSpecItemKeys.共通_設置場所_階Uid, value);
            }
        }

        /// <summary>
        /// 設置場所_室Uid
        /// </summary>
        public Guid? ApplianceLocationRoomUid
        {
            get
            {
                // Same pattern as the floor Uid: text that is not a Guid makes the Guid
                // constructor throw FormatException.
                var uidString = GetStringValue(ApplianceSpecItemKeys.共通_設置場所_室Uid);
                if (string.IsNullOrEmpty(uidString))
                {
                    return null;
                }
                return new Guid(uidString);
            }
            set
            {
                SetValue(ApplianceSpecItemKeys.共通_設置場所_室Uid, value);
            }
        }

  
        /// <summary>
        /// Creates the empty value store. It is called from the constructor and from
        /// OnDeserializing because DataContract deserialization does not run constructors, so
        /// values would otherwise stay null when the stream has no values member.
        /// </summary>
        private void Initialize(StreamingContext context)
        {
            values = new Dictionary<Guid, object>();
        }

        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>
        /// Keyed by ApplianceSpecItem.Uid, not by ApplianceSpecItemKeys; values are kept as plain
        /// objects and converted by the Get methods on each read.
        /// </summary>
        [DataMember]
        private Dictionary<Guid, object> values;

        public ApplianceSpec()
        {
            Initialize(default);
        }

        /// <summary>
        /// Uses TryItem, so a null lookup result gives false; an entry whose stored value is null
        /// still counts as present.
        /// </summary>
        public bool IsValueExist(ApplianceSpecItemKeys key)
        {
            bool ret = false;
            ApplianceSpecItem targetItem = ApplianceSpecItemCollection.Current.TryItem(key);
            if (targetItem != null && values.ContainsKey(targetItem.Uid))
            {
                ret = true;
            }
            return ret;
        }

      

        public object GetObjectValue(Guid specItemUid)
        {
            // An absent Uid leaves value null, so here a missing item and a stored null look the
            // same.
            object value = null;
            values.TryGetValue(specItemUid, out value);
            return value;
        }

        public object GetObjectValue(ApplianceSpecItemKeys key)
        {
            // Resolves the item through the collection's indexer, unlike IsValueExist, which uses
            // TryItem.
            ApplianceSpecItem specItem = ApplianceSpecItemCollection.Current[key];
            return GetObjectValue(specItem.Uid);
        }

        public string GetStringValue(ApplianceSpecItemKeys key)
        {
            object obj = GetObjectValue(key);
            if (obj == null)
                return null;
            return obj.ToString();
        }

        /// <summary>
        /// bool.TryParse ignores case, so "True" and "false" both parse. Missing, null or other
        /// text such as "1" gives false, so false and unset can't be told apart here; IsValueExist
        /// can.
        /// </summary>
        public bool GetBoolValue(ApplianceSpecItemKeys key)
        {
            bool ret = false;
            bool.TryParse(GetStringValue(key), out ret);
            return ret;
        }

        /// <summary>
        /// int.TryParse fails on null and on text like "2.5", so both read as 0; GetIntNValue
        /// returns null for those instead.
        /// </summary>
        public int GetIntValue(ApplianceSpecItemKeys key)
        {
            int ret = 0;
            int.TryParse(GetStringValue(key), out ret);
            return ret;
        }

        public int? GetIntNValue(ApplianceSpecItemKeys key)
        {
            int? ret = null;
            string strValue = GetStringValue(key);
            int intVal;
            if (strValue != null && int.TryParse(strValue, out intVal))
            {
                ret = intVal;
            }
            return ret;
        }

        /// <summary>
        /// Both the parse and a stored decimal's ToString use the current culture, so a stored 2.5
        /// reads back as 2.5; stored "abc" gives null.
        /// </summary>
        public decimal? GetDecimalNValue(ApplianceSpecItemKeys key)
        {
            decimal? ret = null;
            string strValue = GetStringValue(key);
            decimal decVal = 0m;
            if (strValue != null && decimal.TryParse(strValue, out decVal))
            {
                ret = decVal;
            }
            return ret;
        }

        /// <summary>
        /// Returns SetNewValue's result when an existing value is replaced, and true in both other
        /// branches.
        /// </summary>
        public bool SetValue(ApplianceSpecItemKeys key, object value)
        {
            bool ret = false;
            ApplianceSpecItem specItem = ApplianceSpecItemCollection.Current[key];
            object currentValue = null;
            // Three cases: replace an existing entry, remove it when value is null, or add a new
            // one. In each case the two actions are inverses, so the record can move either way.
            if (values.TryGetValue(specItem.Uid, out currentValue))
            {
                if (value != null)
                {
                    // One assignment serves both directions; it is called with either the new or
                    // the old value.
                    Action<object> action = (obj) => { values[specItem.Uid] = obj; };
                    ret = DoRecordServer.SetNewValue(new DoRecordValue<object>(value, currentValue, action, action));
                }
                else
                {
                    // For removal, the action passed third drops the entry and the one passed
                    // fourth adds back the old value; the add branch below mirrors this with the
                    // roles swapped.
                    Action<object> undoAction = (obj) => { values.Remove(specItem.Uid); };
                    Action<object> redoAction = (obj) => { values.Add(specItem.Uid, obj); };
                    DoRecordServer.SetNewValue(new DoRecordValue<object>(null, currentValue, undoAction, redoAction));
                    ret = true;
                }
            }
            else
            {
                // When the item is absent, the recorded old value is null and the two actions add
                // or remove the entry; a null value also takes this branch.
                Action<object> undoAction = (obj) => {  values.Add(specItem.Uid, obj); };
                Action<object> redoAction = (obj) => { values.Remove(specItem.Uid); };
                DoRecordServer.SetNewValue(new DoRecordValue<object>(value, null, undoAction, redoAction));
                ret = true;
            }
            return ret;
        }


        #region FromRowInfo

        internal static ApplianceSpec FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            // Named columns come first. Every column after power_supply_frequency_key must have a
            // Guid as its header, or the Guid constructor throws.
            ApplianceSpec entity = new ApplianceSpec();
            entity.Key = ExcelDBTools.ToStringValue( reader,  "appliance_spec_key");
            entity.PowerSupplyFrequencyKey = ExcelDBTools.ToStringValue(reader, "power_supply_frequency_key");
            // E.g. if power_supply_frequency_key is column 1, spec item columns are read from
            // column 2 through the last field.
            int index = reader.GetFieldIndex("power_supply_frequency_key") + 1;
            for (int fieldIndex = index; fieldIndex < reader.FieldNames.Count; fieldIndex++)
            {
                Guid specUid = new Guid(reader.FieldNames[fieldIndex]);
                // Each header Guid is looked up as a spec item, and the cell is stored under that
                // item's key through SetValue, so the collection must already be loaded.
                ApplianceSpecItem item = ApplianceSpecItemCollection.Current.TryItem(specUid);
                if (item != null)
                {
                    entity.SetValue(item.Key, reader.Values[fieldIndex]);
                }
                else
                {
                    // An unknown Uid is skipped, and only its column index is written to the
                    // console.
                    System.Console.WriteLine("見つからないフィールド: " + fieldIndex);
                    // 見つからなかった
                }
            }
            return entity;
        }


        #endregion
    }

}
