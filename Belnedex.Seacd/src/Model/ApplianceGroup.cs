/*
 * Holds one catalog row that describes an appliance group: its catalog, category code, up to five
 * hierarchy names, air-conditioner and ventilation attributes, and output strings. FromRowInfo
 * builds it from a spreadsheet row. Every data-member setter hands its write to
 * DoRecordServer.SetNewValue together with a lambda that assigns the backing field, so the field
 * changes only when that call invokes the lambda. The five group names share one array, which
 * Initialize allocates both from the constructor and before deserialization. The Is… predicates
 * and IsTargetVCategory classify the group from CategoryCode alone.
 */
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室外機・室内機の系列、または外気処理機・全熱交の系列
    /// </summary>
    [DataContract()]
    public class ApplianceGroup : EntityKeyBase<string>
    {
        /// <summary>
        /// DataContractSerializer does not run constructors, so Initialize must run here to
        /// allocate groupNames before the GroupName setters write into it; without this call those
        /// setters would index a null array.
        /// </summary>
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
        /// FromRowInfo replaces the text of this instance only when the row has the matching regex
        /// column; otherwise the instance created here stays as it is, with its default text.
        /// </summary>
        public ApplianceModelNumberRegex AcOutdoorModelNumberRegex { get; private set; } = new ApplianceModelNumberRegex();

        public ApplianceModelNumberRegex AcIndoorModelNumberRegex { get; private set; } = new ApplianceModelNumberRegex();

        /// <summary>
        /// Has a private setter, and within this class only FromRowInfo assigns it, and only when
        /// the row has the column, so it stays null otherwise.
        /// </summary>
        public string MakerSourceFileName { get; private set; }

        /// <summary>
        /// Null unless FromRowInfo finds the ac_indoor_count column; like MakerSourceFileName it is
        /// not a data member, so deserialization does not restore it.
        /// </summary>
        public int? AcIndoorCount { get; private set; }

        #region グループのプロパティ


        /// <summary>
        /// Allocates the name array at once, so the GroupName properties can be read and set on a
        /// new instance.
        /// </summary>
        public ApplianceGroup()
        {
            Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
            // Fixed at five slots that map to GroupName1 to GroupName5 (indices 0 to 4). Each slot
            // starts null until a setter value is applied.
            groupNames = new string[5];
        }

        private Guid catalogUid;
        /// <summary>
        /// 機器グループのカタログUid
        /// </summary>
        [DataMember()]
        public Guid CatalogUid
        {
            get
            {
                return this.catalogUid;
            }
            set
            {
                // The same assigning action is passed twice, next to the new value and the current
                // field value. Every setter in this class follows this pattern, so none of them
                // writes its field directly.
                Action<Guid> setValueAction = (obj) =>
                {
                    this.catalogUid = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<Guid>(value, this.catalogUid, setValueAction, setValueAction)
                    );
            }
        }

        /// <summary>
        /// Every Is… predicate, IsVAppliance and IsTargetVCategory read only this value, so
        /// changing it reclassifies the group at once.
        /// </summary>
        private ModelConstants.ApplianceCategoryCodes categoryCode;
        /// <summary>
        /// 機器カテゴリコード
        /// </summary>
        [DataMember()]
        public ModelConstants.ApplianceCategoryCodes CategoryCode
        {
            get
            {
                return this.categoryCode;
            }
            set
            {
                Action<ModelConstants.ApplianceCategoryCodes> setValueAction = (obj) =>
                {
                    this.categoryCode = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<ModelConstants.ApplianceCategoryCodes>(value, this.categoryCode, setValueAction, setValueAction)
                    );
            }
        }

        /// <summary>
        /// 階層グループ名を連結した文字列を取得します。
        /// </summary>
        /// <param name="separeter">分離文字</param>
        public string GetCombineGroupName(string separeter)
        {
            // string.Join writes null slots as empty text, so unset levels still leave separators.
            // For example, names A and B followed by three nulls, joined with a space, give "A B"
            // followed by three spaces.
            return string.Join(separeter, this.groupNames);
        }

        private string[] groupNames;

        /// <summary>
        /// 階層グループ名のリストを取得します。
        /// </summary>
        public string[] GroupNames
        {
            get
            {
                // Returns the live array rather than a copy, so writing to its elements changes
                // the names without passing through DoRecordServer.SetNewValue.
                return this.groupNames;
            }
        }

        /// <summary>
        /// 階層グループ名1を取得、設定します。
        /// </summary>
        [DataMember()]
        public string GroupName1
        {
            get
            {
                return this.groupNames[0];
            }
            set
            {
                // Writes slot 0 of the shared groupNames array; GroupName2 to GroupName5 repeat
                // the same pattern for slots 1 to 4.
                Action<string> setValueAction = (obj) =>
                {
                    this.groupNames[0] = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.groupNames[0], setValueAction, setValueAction)
                    );
            }
        }


        /// <summary>
        /// 階層グループ名2を取得、設定します。
        /// </summary>
        [DataMember()]
        public string GroupName2
        {
            get
            {
                return this.groupNames[1];
            }
            set
            {
                Action<string> setValueAction = (obj) =>
                {
                    this.groupNames[1] = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.groupNames[1], setValueAction, setValueAction)
                    );
            }
        }

        /// <summary>
        /// 階層グループ名3を取得、設定します。
        /// </summary>
        [DataMember()]
        public string GroupName3
        {
            get
            {
                return this.groupNames[2];
            }
            set
            {
                Action<string> setValueAction = (obj) =>
                {
                    this.groupNames[2] = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.groupNames[2], setValueAction, setValueAction)
                    );
            }
        }

        /// <summary>
        /// 階層グループ名4を取得、設定します。
        /// </summary>
        [DataMember()]
        public string GroupName4
        {
            get
            {
                return this.groupNames[3];
            }
            set
            {
                Action<string> setValueAction = (obj) =>
                {
                    this.groupNames[3] = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.groupNames[3], setValueAction, setValueAction)
                    );
            }
        }

        /// <summary>
        /// 階層グループ名5を取得、設定します。
        /// </summary>
        [DataMember()]
        public string GroupName5
        {
            get
            {
                return this.groupNames[4];
            }
            set
            {
                Action<string> setValueAction = (obj) =>
                {
                    this.groupNames[4] = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.groupNames[4], setValueAction, setValueAction)
                    );
            }
        }

        /// <summary>
        /// エアコン能力種別を取得、設定します。
        /// </summary>
        [DataMember()]
        public ModelConstants.AcCapacityTypes AcCapacityType
        {
            get
            {
                return this.acCapacityType;
            }
            set
            {
                Action<ModelConstants.AcCapacityTypes> setValueAction = (obj) =>
                {
                    this.acCapacityType = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<ModelConstants.AcCapacityTypes>(value, this.acCapacityType, setValueAction, setValueAction)
                    );
            }
        }

        private ModelConstants.AcCapacityTypes acCapacityType;

        /// <summary>
        /// 設置運転区分キーを取得、設定します。
        /// </summary>
        [DataMember()]
        public string AcOperationType
        {
            get
            {
                return this.acOperationType;
            }
            set
            {
                Action<string> setValueAction = (obj) =>
                {
                    this.acOperationType = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.acOperationType, setValueAction, setValueAction)
                    );
            }
        }

        private string acOperationType;

        /// <summary>
        /// エアコン室内機設置形式を取得、設定します。
        /// </summary>
        [DataMember()]
        public ModelConstants.AcIndoorLocationTypes AcIndoorLocationType
        {
            get
            {
                return this.acIndoorLocationType;
            }
            set
            {
                Action<ModelConstants.AcIndoorLocationTypes> setValueAction = (obj) =>
                {
                    this.acIndoorLocationType = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<ModelConstants.AcIndoorLocationTypes>(value, this.acIndoorLocationType, setValueAction, setValueAction)
                    );
            }
        }

        private ModelConstants.AcIndoorLocationTypes acIndoorLocationType;

        /// <summary>
        /// メルビムへのエアコン室外機形式出力用文字列を取得、設定します。
        /// </summary>
        [DataMember()]
        public string MelbimAcOutdoorType
        {
            get
            {
                return this.melbimAcOutdoorType;
            }
            set
            {
                Action<string> setValueAction = (obj) =>
                {
                    this.melbimAcOutdoorType = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.melbimAcOutdoorType, setValueAction, setValueAction)
                    );
            }
        }

        private string melbimAcOutdoorType;


        /// <summary>
        /// メルビムへのエアコン室外機系列出力用文字列を取得、設定します。
        /// </summary>
        [DataMember()]
        public string MelbimAcOutdoorSeries
        {
            get
            {
                return this.melbimAcOutdoorSeries;
            }
            set
            {
                Action<string> setValueAction = (obj) =>
                {
                    this.melbimAcOutdoorSeries = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.melbimAcOutdoorSeries, setValueAction, setValueAction)
                    );
            }
        }

        private string melbimAcOutdoorSeries;


        [DataMember()]
        public string MelbimAcIndoorType
        {
            get
            {
                return this.melbimAcIndoorType;
            }
            set
            {
                Action<string> setValueAction = (obj) =>
                {
                    this.melbimAcIndoorType = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.melbimAcIndoorType, setValueAction, setValueAction)
                    );
            }
        }

        private string melbimAcIndoorType;


        /// <summary>
        /// メルビムへの換気機器形式出力用文字列を取得、設定します。
        /// </summary>
        [DataMember()]
        public string MelbimVType
        {
            get
            {
                return this.melbimVType;
            }
            set
            {
                Action<string> setValueAction = (obj) =>
                {
                    this.melbimVType = obj;
                };

                DoRecordServer.SetNewValue(
                    new DoRecordValue<string>(value, this.melbimVType, setValueAction, setValueAction)
                    );
            }
        }

        private string melbimVType;

        #endregion


        /// <summary>
        /// True for the seven fan, outdoor-air and heat-exchanger categories listed in
        /// GetIsVAppliance. Every category that makes IsOAAOrHEX true is among them.
        /// </summary>
        public bool IsVAppliance
        {
            get
            {
                return GetIsVAppliance(this.CategoryCode);
            }
        }

        /// <summary>
        /// 外気処理機・顕熱交・熱交・全熱交の場合はTrue
        /// VAppではFanにてOAAやHEXが扱えないため２つ扱いになるので注意
        /// </summary>
        public bool IsOAAOrHEX
        {
            get
            {
                // The category 外気処理機_全熱交換あり makes both IsOAA and IsTHEX true; the OR still yields
                // a single true for it.
                return IsOAA || IsHEX;
            }
        }

        /// <summary>
        /// 外気処理機の場合Trueを返す
        /// </summary>
        public bool IsOAA
        {
            get
            {
                bool ret = false;
                if (CategoryCode == ModelConstants.ApplianceCategoryCodes.外気処理機_全熱交換なし ||
                    CategoryCode == ModelConstants.ApplianceCategoryCodes.外気処理機_全熱交換あり)
                {
                    ret = true;
                }
                return ret;
            }
        }

        /// <summary>
        /// 熱交換器（顕熱、全熱）の場合Trueを返す
        /// </summary>
        public bool IsHEX
        {
            get
            {
                return IsTHEX || IsSHEX;
            }
        }

        /// <summary>
        /// 全熱交の場合Trueを返す
        /// </summary>
        public bool IsTHEX
        {
            get
            {
                bool ret = false;
                // 外気処理機_全熱交換あり is matched here as well as in IsOAA, so a check of IsOAA first and
                // IsTHEX second reaches the first branch for it.
                if (CategoryCode == ModelConstants.ApplianceCategoryCodes.全熱交換器 ||
                    CategoryCode == ModelConstants.ApplianceCategoryCodes.外気処理機_全熱交換あり)
                {
                    ret = true;
                }
                return ret;
            }
        }

        /// <summary>
        /// 顕熱の場合Trueを返す
        /// </summary>
        public bool IsSHEX
        {
            get
            {
                bool ret = false;
                // Only 顕熱交換器 qualifies; IsTargetVCategory reuses this predicate for the 顕熱交換器 VApp
                // type.
                if (CategoryCode == ModelConstants.ApplianceCategoryCodes.顕熱交換器)
                {
                    ret = true;
                }
                return ret;
            }
        }

        /// <summary>
        /// エアコン室外機であるとき、Trueを返します
        /// </summary>
        public bool IsAcOutdoorAppliance
        {
            get
            {
                bool ret = false;
                // The union of IsPackageType and IsMultiType: plain, multi and GHP outdoor units.
                if (CategoryCode == ModelConstants.ApplianceCategoryCodes.パッケージエアコン_室外機 ||
                    CategoryCode == ModelConstants.ApplianceCategoryCodes.パッケージエアコン_室外機_マルチ ||
                    CategoryCode == ModelConstants.ApplianceCategoryCodes.パッケージエアコン_室外機_GHP)
                {
                    ret = true;
                }
                return ret;
            }
        }

        /// <summary>
        /// エアコン室内機であるとき、Trueを返します
        /// </summary>
        public bool IsAcIndoorAppliance
        {
            get
            {
                bool ret = false;
                // Only the single indoor category qualifies; every outdoor category returns false
                // here.
                if (CategoryCode == ModelConstants.ApplianceCategoryCodes.パッケージエアコン_室内機)
                {
                    ret = true;
                }
                return ret;
            }
        }

        /// <summary>
        /// マルチエアコン室外機であるとき、Trueを返します
        /// </summary>
        public bool IsMultiType
        {
            get
            {
                bool ret = false;
                // GHP outdoor units count as multi type here. Because the categories of
                // IsMultiType and IsPackageType do not overlap, the two predicates are never both
                // true for one group.
                if (CategoryCode == ModelConstants.ApplianceCategoryCodes.パッケージエアコン_室外機_マルチ ||
                    CategoryCode == ModelConstants.ApplianceCategoryCodes.パッケージエアコン_室外機_GHP)
                {
                    ret = true;
                }
                return ret;
            }
        }

        /// <summary>
        /// パッケージエアコン室外機であるとき、Trueを返します
        /// </summary>
        public bool IsPackageType
        {
            get
            {
                bool ret = false;
                if (CategoryCode == ModelConstants.ApplianceCategoryCodes.パッケージエアコン_室外機)
                {
                    ret = true;
                }
                return ret;
            }
        }
        

        /// <summary>
        /// VAppの計算に関与するモデルかどうかをTrueを返す
        /// 送風機は排気or給気のもののみ
        /// VAppのTypeに室並列で指定されているカテゴリーと同じであるかどうかで判断
        /// </summary>
        /// <param name="vAppTypes"></param>
        /// <returns></returns>
        public bool IsTargetVCategory(VSystem.VAppTypes vAppTypes)
        {
            // Maps each VApp type to the category codes that may fill it. 送風機_給排気 matches the
            // supply fan, exhaust fan and combined fan types, while a one-way fan matches only its
            // own type. For example, a 送風機_給気 group is a target for 給気ファン but not for 給排同時ファン.
            // Types without a case return false.
            switch (vAppTypes)
            {
                case VSystem.VAppTypes.給気ファン:
                    return this.CategoryCode == ModelConstants.ApplianceCategoryCodes.送風機_給排気 || this.CategoryCode == ModelConstants.ApplianceCategoryCodes.送風機_給気;

                case VSystem.VAppTypes.排気ファン:
                    return this.CategoryCode == ModelConstants.ApplianceCategoryCodes.送風機_給排気 || this.CategoryCode == ModelConstants.ApplianceCategoryCodes.送風機_排気;

                case VSystem.VAppTypes.給排同時ファン:
                    return this.CategoryCode == ModelConstants.ApplianceCategoryCodes.送風機_給排気;

                // The outdoor-air processor is split by heat exchange: 外気処理機 takes only the
                // category without it, and 外気処理機RA takes only the category with it.
                case VSystem.VAppTypes.外気処理機:
                    return this.CategoryCode == ModelConstants.ApplianceCategoryCodes.外気処理機_全熱交換なし;

                case VSystem.VAppTypes.外気処理機RA:
                    return this.CategoryCode == ModelConstants.ApplianceCategoryCodes.外気処理機_全熱交換あり;

                case VSystem.VAppTypes.全熱交換器:
                    return this.CategoryCode == ModelConstants.ApplianceCategoryCodes.全熱交換器;

                case VSystem.VAppTypes.顕熱交換器:
                    return this.IsSHEX;

                default:
                    return false;
            }
        }

        public override string ToString()
        {
            // Same result as GetCombineGroupName(" "), including trailing spaces for unset levels.
            return GetCombineGroupName(" ");
        }

        /// <summary>
        /// VApp対象であるかどうかを返します
        /// </summary>
        /// <param name="categoryCode"></param>
        public static bool GetIsVAppliance(ModelConstants.ApplianceCategoryCodes categoryCode)
        {
            // Any category not listed in the switch leaves ret false, including the package
            // air-conditioner categories tested by the predicates above.
            bool ret = false;
            switch (categoryCode)
            {
                case ModelConstants.ApplianceCategoryCodes.外気処理機_全熱交換なし:
                case ModelConstants.ApplianceCategoryCodes.外気処理機_全熱交換あり:
                case ModelConstants.ApplianceCategoryCodes.全熱交換器:
                case ModelConstants.ApplianceCategoryCodes.顕熱交換器:
                case ModelConstants.ApplianceCategoryCodes.送風機_給排気:
                case ModelConstants.ApplianceCategoryCodes.送風機_給気:
                case ModelConstants.ApplianceCategoryCodes.送風機_排気:
                    ret = true;
                    break;
            }
            return ret;
        }


        /// <summary>
        /// Builds a group from one spreadsheet row. Columns probed with GetFieldIndex are optional,
        /// and a property whose column is absent keeps its default. The remaining columns are read
        /// unconditionally. Each value is assigned through its public setter, so it passes through
        /// DoRecordServer.SetNewValue like any other edit.
        /// </summary>
        public static ApplianceGroup FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            ApplianceGroup item = new ApplianceGroup();
            item.Key = reader.ToStringValue("group_key");
            if (reader.GetFieldIndex("ac_outdoor_model_number_regexText") >= 0)
            {
                item.AcOutdoorModelNumberRegex.Text = reader.ToStringValue("ac_outdoor_model_number_regexText");
            }
            if (reader.GetFieldIndex("ac_indoor_model_number_regexText") >= 0)
            {
                item.AcIndoorModelNumberRegex.Text = reader.ToStringValue("ac_indoor_model_number_regexText");
            }
            if (reader.GetFieldIndex("maker_source_file_name") >= 0)
            {
                item.MakerSourceFileName = reader.ToStringValue("maker_source_file_name");
            }
            if (reader.GetFieldIndex("ac_indoor_count") >= 0)
            {
                item.AcIndoorCount = reader.ToNullableIntValue("ac_indoor_count");
            }
            // Guid.Parse throws on null or on text that is not a GUID, so a bad catalog_uid aborts
            // the whole row.
            item.CatalogUid = Guid.Parse(reader.ToStringValue("catalog_uid"));
            // The column holds a numeric code. The cast accepts any int, so a number with no
            // matching enum member still produces a value; for example, 999 becomes
            // (ApplianceCategoryCodes)999, and every predicate here returns false for it.
            item.CategoryCode = (ModelConstants.ApplianceCategoryCodes)int.Parse(reader.ToStringValue("category_code"));
            item.GroupName1 = reader.ToStringValue("group_name1");
            item.GroupName2 = reader.ToStringValue("group_name2");
            item.GroupName3 = reader.ToStringValue("group_name3");
            item.GroupName4 = reader.ToStringValue("group_name4");
            item.GroupName5 = reader.ToStringValue("group_name5");
            item.AcCapacityType = reader.ToEnumValue<ModelConstants.AcCapacityTypes>("ac_capacity_type");
            item.AcOperationType = reader.ToStringValue("ac_operation_type");
            item.AcIndoorLocationType = reader.ToEnumValue<ModelConstants.AcIndoorLocationTypes>("ac_indoor_location_type");
            // The four Melbim columns are optional, like the regex, source-file and indoor-count
            // columns above.
            if (reader.GetFieldIndex("melbim_ac_outdoor_type") >= 0)
            {
                item.MelbimAcOutdoorType = reader.ToStringValue("melbim_ac_outdoor_type");
            }
            if (reader.GetFieldIndex("melbim_ac_outdoor_series") >= 0)
            {
                item.MelbimAcOutdoorSeries = reader.ToStringValue("melbim_ac_outdoor_series");
            }
            if (reader.GetFieldIndex("melbim_ac_indoor_type") >= 0)
            {
                item.MelbimAcIndoorType = reader.ToStringValue("melbim_ac_indoor_type");
            }
            if (reader.GetFieldIndex("melbim_v_type") >= 0)
            {
                item.MelbimVType = reader.ToStringValue("melbim_v_type");
            }
            return item;
        }
    }
}
