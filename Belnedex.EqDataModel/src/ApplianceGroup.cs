/*
 * Holds one appliance group built from a row read through ExcelDBTools: its catalog id, category
 * codes, five group-name parts, air-conditioning attributes and optional CAD type strings, all
 * serialized as a data contract. FromRowInfo creates an instance and assigns each value through
 * the public setters. Each setter hands the assignment to DoRecordServer instead of writing the
 * field itself. The five group names share one array, which both the constructor and the
 * pre-deserialization hook allocate, so it exists before any name setter runs. The static
 * predicates sort an EqCategoryCodes value into ventilation, supply, exhaust, heat-exchange,
 * outdoor-air or air-conditioning groups, and GetEqCategoryCodes and GetClassification build on
 * them.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.DoRecord;

namespace Belnedex.EqDataModel
{
    using ApplianceCategoryCodes = EqDataConstants.ApplianceCategoryCodes;
    using AcCapacityTypes = EqDataConstants.AcCapacityTypes;
    using AcIndoorLocationTypes = EqDataConstants.AcIndoorLocationTypes;
    using EqCategoryCodes = EqDataConstants.EqCategoryCodes;

    /// <summary>
    /// アプライアンスグループ
    /// </summary>
    [DataContract]
    public class ApplianceGroup : EntityKeyBase<string>
    {
        //-------------<Data Load>-------------

        /// <summary>
        /// 室外機の型式正規表現オブジェクト
        /// </summary>
        public ApplianceModelNumberRegex AcOutdoorModelNumberRegex { get; private set; } = new ApplianceModelNumberRegex();

        /// <summary>
        /// 室内機の型式正規表現オブジェクト
        /// </summary>
        public ApplianceModelNumberRegex AcIndoorModelNumberRegex { get; private set; } = new ApplianceModelNumberRegex();

        /// <summary>
        /// JSON化用デフォルトコンストラクタ
        /// </summary>
        public ApplianceGroup()
        {
            // A new instance starts with an empty five-slot name array; without it the GroupName1
            // to GroupName5 getters and setters would index a null array.
            Initialize(new StreamingContext());
        }

        /// <summary>
        /// JSONデシリアライズ時に初期化を予約
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // The data contract serializer does not run constructors, so the array is allocated
            // here, before any GroupName member is deserialized; otherwise the GroupNameN setters
            // would throw on a null array.
            Initialize(context);
        }

        /// <summary>
        /// JSONデシリアライズ時に継承元クラスとの初期化を調整                   
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>
        /// JSON化用の初期化
        /// </summary>
        private void Initialize(StreamingContext context)
        {
            // Fixed at five slots to match GroupName1 to GroupName5; each slot stays null until
            // its name setter assigns it.
            groupNames = new string[5];
        }

        /// <summary>
        /// Not a data member, so it exists only in memory; FromRowInfo sets it only when the row
        /// has a maker_source_file_name column and leaves it null otherwise.
        /// </summary>
        public string MakerSourceFileName { get; private set; }

        /// <summary>
        /// Also in-memory only; it stays null when the row lacks an ac_indoor_count column or when
        /// ToNullableIntValue yields null.
        /// </summary>
        public int? AcIndoorCount { get; private set; }

        //-------------</Data Load>-------------

        //-------------<Serialized DataMember>-------------
        private Guid catalogUid;

        private ApplianceCategoryCodes categoryCode;

        /// <summary>
        /// Backing store for GroupName1 through GroupName5; the array is not a data member itself,
        /// so its contents are serialized only through those five properties.
        /// </summary>
        private string[] groupNames;

        private AcCapacityTypes acCapacityType;

        private string acOperationType;

        private AcIndoorLocationTypes acIndoorLocationType;

        private string melbimAcOutdoorType;

        private string melbimAcOutdoorSeries;

        private string melbimAcIndoorType;

        private string melbimVType;

        private EqCategoryCodes eqCategoryCode;

        /// <summary>
        /// カタログRootUid
        /// </summary>
        [DataMember]
        public Guid CatalogUid
        {
            get
            {
                return this.catalogUid;
            }
            set
            {
                // The same assignment lambda is passed twice, along with the new and the current
                // value, and DoRecordServer decides when to invoke it; the field changes only
                // through that call, and every setter in this class repeats this pattern.
                Action<Guid> set = (obj) => this.catalogUid = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, this.catalogUid, set, set));
            }
        }

        /// <summary>
        /// 機種規格別区分
        /// </summary>
        [DataMember]
        public ApplianceCategoryCodes CategoryCode
        {
            get
            {
                return this.categoryCode;
            }
            set
            {
                Action<ApplianceCategoryCodes> set = (obj) => this.categoryCode = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<ApplianceCategoryCodes>(value, this.categoryCode, set, set));
            }
        }

        /// <summary>
        /// 設備器具区分
        /// </summary>
        [DataMember]
        public EqCategoryCodes EqCategoryCode
        {
            get
            {
                //----------2021年度改正対応（ここから）----------
                //空調の場合はEq区分が不明なため改めて判定する
                if (this.eqCategoryCode == EqCategoryCodes.None)
                {
                    // A stored None is replaced on each read by a value derived from CategoryCode
                    // and AcIndoorLocationType, and that value is not written back. For example,
                    // CategoryCode パッケージエアコン_室内機 with location 床 yields 床置直吹形. The data member is
                    // read through this getter, so the derived value is what gets serialized.
                    return GetEqCategoryCodes(this.CategoryCode, this.AcIndoorLocationType);
                }
                return this.eqCategoryCode;
                //----------2021年度改正対応（ここまで）----------
            }
            set
            {
                Action<EqCategoryCodes> set = (obj) => this.eqCategoryCode = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<EqCategoryCodes>(value, this.eqCategoryCode, set, set));
            }
        }

        /// <summary>
        /// グループ名(結合済み)
        /// </summary>
        public string GetCombineGroupName(string separeter)
        {
            // string.Join treats null slots as empty text but still puts separators around them,
            // so names {"A","B",null,null,null} joined with " " give "A B" followed by three
            // spaces.
            return string.Join(separeter, this.groupNames);
        }
        /// <summary>
        /// グループ名(配列)
        /// </summary>
        public string[] GroupNames
        {
            get
            {
                // Returns the live array, not a copy; writing into it changes the names without
                // going through DoRecordServer.
                return this.groupNames;
            }
        }

        /// <summary>
        /// グループ名1
        /// </summary>
        [DataMember]
        public string GroupName1
        {
            get
            {
                return this.groupNames[0];
            }
            set
            {
                // Uses slot index 0; GroupName2 to GroupName5 use indices 1 to 4 the same way, and
                // all of them read from the shared array allocated in Initialize.
                Action<string> set = (obj) => this.groupNames[0] = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.groupNames[0], set, set));
            }
        }

        /// <summary>
        /// グループ名2
        /// </summary>
        [DataMember]
        public string GroupName2
        {
            get
            {
                return this.groupNames[1];
            }
            set
            {
                Action<string> set = (obj) => this.groupNames[1] = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.groupNames[1], set, set));
            }
        }

        /// <summary>
        /// グループ名3
        /// </summary>
        [DataMember]
        public string GroupName3
        {
            get
            {
                return this.groupNames[2];
            }
            set
            {
                Action<string> set = (obj) => this.groupNames[2] = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.groupNames[2], set, set));
            }
        }

        /// <summary>
        /// グループ名4
        /// </summary>
        [DataMember]
        public string GroupName4
        {
            get
            {
                return this.groupNames[3];
            }
            set
            {
                Action<string> set = (obj) => this.groupNames[3] = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.groupNames[3], set, set));
            }
        }

        /// <summary>
        /// グループ名5
        /// </summary>
        [DataMember]
        public string GroupName5
        {
            get
            {
                return this.groupNames[4];
            }
            set
            {
                Action<string> set = (obj) => this.groupNames[4] = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.groupNames[4], set, set));
            }
        }

        /// <summary>
        /// 空調設備用定格区分[SC][EC][NonAC]
        /// </summary>
        [DataMember]
        public AcCapacityTypes AcCapacityType
        {
            get
            {
                return this.acCapacityType;
            }
            set
            {
                Action<AcCapacityTypes> set = (obj) => this.acCapacityType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<AcCapacityTypes>(value, this.acCapacityType, set, set));
            }
        }

        /// <summary>
        /// 空調運転種類区分
        /// </summary>
        [DataMember]
        public string AcOperationType
        {
            get
            {
                return this.acOperationType;
            }
            set
            {
                Action<string> set = (obj) => this.acOperationType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.acOperationType, set, set));
            }
        }

        /// <summary>
        /// 空調室内機設置場所区分[床置]・[壁掛]・[天埋]
        /// </summary>
        [DataMember]
        public AcIndoorLocationTypes AcIndoorLocationType
        {
            get
            {
                return this.acIndoorLocationType;
            }
            set
            {
                Action<AcIndoorLocationTypes> set = (obj) => this.acIndoorLocationType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<AcIndoorLocationTypes>(value, this.acIndoorLocationType, set, set));
            }
        }

        /// <summary>
        /// 【CAD一括設定用】Melbimの空調室外機タイプ(#EHP)
        /// </summary>
        [DataMember]
        public string MelbimAcOutdoorType
        {
            get
            {
                return this.melbimAcOutdoorType;
            }
            set
            {
                Action<string> set = (obj) => this.melbimAcOutdoorType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.melbimAcOutdoorType, set, set));
            }
        }

        /// <summary>
        /// 【CAD一括設定用】Melbimの空調室外機シリーズ(#HVRF)
        /// </summary>
        [DataMember]
        public string MelbimAcOutdoorSeries
        {
            get
            {
                return this.melbimAcOutdoorSeries;
            }
            set
            {
                Action<string> set = (obj) => this.melbimAcOutdoorSeries = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.melbimAcOutdoorSeries, set, set));
            }
        }

        /// <summary>
        /// 【CAD一括設定用】Melbimの空調室内機タイプ(#IHV)
        /// </summary>
        [DataMember]
        public string MelbimAcIndoorType
        {
            get
            {
                return this.melbimAcIndoorType;
            }
            set
            {
                Action<string> set = (obj) => this.melbimAcIndoorType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.melbimAcIndoorType, set, set));
            }
        }

        /// <summary>
        /// 【CAD一括設定用】Melbimの換気設備タイプ(#QSIU)
        /// </summary>
        [DataMember]
        public string MelbimVType
        {
            get
            {
                return this.melbimVType;
            }
            set
            {
                Action<string> set = (obj) => this.melbimVType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.melbimVType, set, set));
            }
        }

        //-------------<Static Method>------------------

        /// <summary>
        /// 換気設備のEqCategoryか
        /// </summary>
        public static bool IsVAppliance(EqCategoryCodes eqCategoryCode)
        {
            // Relies on the numeric order of the enum: any member whose value lies between
            // VentilatorStart and VentilatorEnd, both ends included, counts as ventilation
            // equipment.
            return (EqCategoryCodes.VentilatorStart <= eqCategoryCode && eqCategoryCode <= EqCategoryCodes.VentilatorEnd);
        }

        /// <summary>
        /// 換気設備の給気系統か
        /// </summary>
        public static bool IsVSupplyType(EqCategoryCodes eqCategoryCode)
        {
            // Outdoor-air units without return air count as supply equipment, together with the
            // four supply fans; units with return air are grouped as simultaneous supply and
            // exhaust instead.
            return (IsSupplyFan(eqCategoryCode) || IsOutdoorAirTreatmentWithOtherAir(eqCategoryCode));
        }

        /// <summary>
        /// 換気設備の排気系統か
        /// </summary>
        public static bool IsVExhaustType(EqCategoryCodes eqCategoryCode)
        {
            // Only the four exhaust fans qualify; no outdoor-air or heat-exchange code counts as
            // exhaust-only.
            return (IsExhaustFan(eqCategoryCode));
        }

        /// <summary>
        /// 換気設備の同時給排系統か
        /// </summary>
        public static bool IsVSupplyAndExhaustType(EqCategoryCodes eqCategoryCode)
        {
            // Covers the four supply-and-exhaust fans, the standalone total and sensible heat
            // exchangers, and the four outdoor-air units with return air.
            return (IsSupplyAndExhaustFan(eqCategoryCode) || IsTotalOrSensibleHeatExchanger(eqCategoryCode) || IsOutdoorAirTreatmentWithReturnAir(eqCategoryCode));
        }

        /// <summary>
        /// ファンか
        /// </summary>
        public static bool IsFan(EqCategoryCodes eqCategoryCode)
        {
            // The twelve fan codes: four supply, four exhaust and four supply-and-exhaust; heat
            // exchangers and outdoor-air units are excluded.
            return (IsSupplyFan(eqCategoryCode) || IsExhaustFan(eqCategoryCode) || IsSupplyAndExhaustFan(eqCategoryCode));
        }

        /// <summary>
        /// 給気ファンか
        /// </summary>
        public static bool IsSupplyFan(EqCategoryCodes eqCategoryCode)
        {
            switch (eqCategoryCode)
            {
                case EqCategoryCodes.給気_ファン:
                case EqCategoryCodes.給気_天井扇:
                case EqCategoryCodes.給気_有圧換気扇:
                case EqCategoryCodes.給気_その他送風機:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 排気ファンか
        /// </summary>
        public static bool IsExhaustFan(EqCategoryCodes eqCategoryCode)
        {
            switch (eqCategoryCode)
            {
                case EqCategoryCodes.排気_ファン:
                case EqCategoryCodes.排気_天井扇:
                case EqCategoryCodes.排気_有圧換気扇:
                case EqCategoryCodes.排気_その他送風機:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 給排気ファンか
        /// </summary>
        public static bool IsSupplyAndExhaustFan(EqCategoryCodes eqCategoryCode)
        {
            switch (eqCategoryCode)
            {
                case EqCategoryCodes.給排同時_ファン:
                case EqCategoryCodes.給排同時_天井扇:
                case EqCategoryCodes.給排同時_有圧換気扇:
                case EqCategoryCodes.給排同時_その他送風機:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 外気処理機の場合Trueを返す
        /// </summary>
        public bool IsOAA
        {
            get
            {
                // Tests the catalog CategoryCode, not EqCategoryCode; the static
                // IsOutdoorAirTreatment does the same job for EqCategoryCodes values.
                return (CategoryCode == ApplianceCategoryCodes.外気処理機_全熱交換なし ||
                    CategoryCode == ApplianceCategoryCodes.外気処理機_全熱交換あり);
            }
        }

        /// <summary>
        /// 熱交換器（顕熱、全熱）の場合Trueを返す
        /// </summary>
        public bool IsHEX
        {
            get
            {
                // An outdoor-air unit with total heat exchange counts both as OAA and as a total
                // heat exchanger, so IsOAA and IsHEX can both be true.
                return (CategoryCode == ApplianceCategoryCodes.全熱交換器 ||
                    CategoryCode == ApplianceCategoryCodes.外気処理機_全熱交換あり ||
                    CategoryCode == ApplianceCategoryCodes.顕熱交換器);
            }
        }

        /// <summary>
        /// 熱交換器か外気処理機（加湿あり・なし）
        /// </summary>
        public static bool IsHeatExchangerOrOutdoorAirTreatment(EqCategoryCodes eqCategoryCode)
        {
            // True for 全熱交換器, 顕熱交換器 and all six outdoor-air codes; the two return-air units with
            // total heat exchange satisfy both sides of the test.
            return (HasHeatExchangeFunction(eqCategoryCode) || IsOutdoorAirTreatment(eqCategoryCode));
        }

        /// <summary>
        /// 外気処理機か
        /// </summary>
        public static bool IsOutdoorAirTreatment(EqCategoryCodes eqCategoryCode)
        {
            return (IsOutdoorAirTreatmentWithReturnAir(eqCategoryCode) || IsOutdoorAirTreatmentWithOtherAir(eqCategoryCode));
        }

        /// <summary>
        /// 外気処理機（RAあり）か
        /// </summary>
        public static bool IsOutdoorAirTreatmentWithReturnAir(EqCategoryCodes eqCategoryCode)
        {
            // Exactly the four return-air variants, formed by total heat exchange present or
            // absent combined with humidification present or absent.
            return (eqCategoryCode == EqCategoryCodes.外気処理機_RAあり_全熱交換あり_加湿なし
                || eqCategoryCode == EqCategoryCodes.外気処理機_RAあり_全熱交換あり_加湿あり
                || eqCategoryCode == EqCategoryCodes.外気処理機_RAあり_全熱交換なし_加湿なし
                || eqCategoryCode == EqCategoryCodes.外気処理機_RAあり_全熱交換なし_加湿あり);
        }

        /// <summary>
        /// 外気処理機（RAなし）か
        /// </summary>
        public static bool IsOutdoorAirTreatmentWithOtherAir(EqCategoryCodes eqCategoryCode)
        {
            return (eqCategoryCode == EqCategoryCodes.外気処理機_RAなし_加湿なし
                 || eqCategoryCode == EqCategoryCodes.外気処理機_RAなし_加湿あり);
        }

        /// <summary>
        /// 全熱交換器機能を持つか
        /// </summary>
        public static bool HasTotalHeatExchangeFunction(EqCategoryCodes eqCategoryCode)
        {
            switch (eqCategoryCode)
            {
                // Apart from the standalone exchanger, only the return-air outdoor-air units that
                // carry total heat exchange qualify; 顕熱交換器 is handled separately by
                // IsSensibleHeatExchanger.
                case EqCategoryCodes.全熱交換器:
                case EqCategoryCodes.外気処理機_RAあり_全熱交換あり_加湿あり:
                case EqCategoryCodes.外気処理機_RAあり_全熱交換あり_加湿なし:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 熱交換器機能を持つか
        /// </summary>
        public static bool HasHeatExchangeFunction(EqCategoryCodes eqCategoryCode)
        {
            return (HasTotalHeatExchangeFunction(eqCategoryCode) || IsSensibleHeatExchanger(eqCategoryCode));
        }

        /// <summary>
        /// 全熱交換器（告示対象）または顕熱交換器か（外気処理機は該当しない）
        /// </summary>
        public static bool IsTotalOrSensibleHeatExchanger(EqCategoryCodes eqCategoryCode)
        {
            return (IsTotalHeatExchanger(eqCategoryCode) || IsSensibleHeatExchanger(eqCategoryCode));
        }

        /// <summary>
        /// 全熱交換器（告示対象）か（外気処理機は該当しない）
        /// </summary>
        public static bool IsTotalHeatExchanger(EqCategoryCodes eqCategoryCode)
        {
            return (eqCategoryCode == EqCategoryCodes.全熱交換器);
        }

        /// <summary>
        /// 顕熱交換器（パスページ機能不明）(外気処理機は該当しない)か
        /// </summary>
        public static bool IsSensibleHeatExchanger(EqCategoryCodes eqCategoryCode)
        {
            return (eqCategoryCode == EqCategoryCodes.顕熱交換器);
        }

        /// <summary>
        /// 空冷方式か
        /// </summary>
        public static bool IsAcAppliance(EqCategoryCodes eqCategoryCode)
        {
            // Union of the three range checks, so any member inside the multi, package or indoor
            // unit ranges returns true.
            return (IsMultiType(eqCategoryCode) || IsPackageType(eqCategoryCode) || IsAcIndoorAppliance(eqCategoryCode));
        }

        /// <summary>
        /// 屋外ユニットか
        /// </summary>
        public static bool IsAcOutdoorAppliance(EqCategoryCodes eqCategoryCode)
        {
            return (IsMultiType(eqCategoryCode) || IsPackageType(eqCategoryCode));
        }

        /// <summary>
        /// マルチ式室外機か
        /// </summary>
        public static bool IsMultiType(EqCategoryCodes eqCategoryCode)
        {
            // A range test like IsVAppliance; the bounds are enum members, so a code whose value
            // falls outside MultiAcStart..MultiAcEnd is not counted as multi.
            return (EqCategoryCodes.MultiAcStart <= eqCategoryCode && eqCategoryCode <= EqCategoryCodes.MultiAcEnd);
        }

        /// <summary>
        /// パッケージ式室外機か
        /// </summary>
        public static bool IsPackageType(EqCategoryCodes eqCategoryCode)
        {
            return (EqCategoryCodes.PackageAcStart <= eqCategoryCode && eqCategoryCode <= EqCategoryCodes.PackageAcEnd);
        }

        /// <summary>
        /// 室内機か
        /// </summary>
        public static bool IsAcIndoorAppliance(EqCategoryCodes eqCategoryCode)
        {
            return (EqCategoryCodes.IndoorAcStart <= eqCategoryCode && eqCategoryCode <= EqCategoryCodes.IndoorAcEnd);
        }

        //-------------</Static Method>-------------

        //-------------<Static Method>-------------
        public static EqCategoryCodes GetEqCategoryCodes(ApplianceCategoryCodes categoryCode, AcIndoorLocationTypes acIndoorLocationType = AcIndoorLocationTypes.None)
        {
            // Maps a catalog category to an equipment code; the EqCategoryCode getter calls this
            // whenever the stored code is None. Fan categories map to the その他送風機 variants and
            // outdoor-air categories map to no-humidification variants, so a derived code never
            // carries 加湿あり.
            switch (categoryCode)
            {
                case ApplianceCategoryCodes.パッケージエアコン_室外機:
                    return EqCategoryCodes.パッケージエアコン_室外機;
                case ApplianceCategoryCodes.パッケージエアコン_室外機_マルチ:
                    return EqCategoryCodes.マルチエアコン_EHP室外機;
                case ApplianceCategoryCodes.パッケージエアコン_室外機_GHP:
                    return EqCategoryCodes.マルチエアコン_GHP室外機;
                case ApplianceCategoryCodes.パッケージエアコン_室内機:
                    // Only indoor units look at the location; every other category ignores the
                    // argument.
                    switch (acIndoorLocationType)
                    {
                        case AcIndoorLocationTypes.天井内:
                            return EqCategoryCodes.天井4方向カセット形;
                        case AcIndoorLocationTypes.天吊_壁:
                            return EqCategoryCodes.壁掛形;
                        case AcIndoorLocationTypes.床:
                            return EqCategoryCodes.床置直吹形;
                        // Also covers AcIndoorLocationTypes.None, the parameter default, so a call
                        // without a location yields その他室内機 for an indoor unit.
                        default:
                            return EqCategoryCodes.その他室内機;
                    }
                case ApplianceCategoryCodes.送風機_給気:
                    return EqCategoryCodes.給気_その他送風機;
                case ApplianceCategoryCodes.送風機_排気:
                    return EqCategoryCodes.排気_その他送風機;
                case ApplianceCategoryCodes.送風機_給排気:
                    return EqCategoryCodes.給排同時_その他送風機;
                case ApplianceCategoryCodes.外気処理機_全熱交換なし:
                    return EqCategoryCodes.外気処理機_RAなし_加湿なし;
                // Total heat exchange maps to the return-air variant, which
                // IsVSupplyAndExhaustType then counts as simultaneous supply and exhaust.
                case ApplianceCategoryCodes.外気処理機_全熱交換あり:
                    return EqCategoryCodes.外気処理機_RAあり_全熱交換あり_加湿なし;
                case ApplianceCategoryCodes.全熱交換器:
                    return EqCategoryCodes.全熱交換器;
                case ApplianceCategoryCodes.顕熱交換器:
                    return EqCategoryCodes.顕熱交換器;
                // Any category not listed maps to None, and EqCategoryCode then also reports None.
                default:
                    return EqCategoryCodes.None;
            }
        }

        /// <summary>
        /// 給排区分取得
        /// </summary>
        public static string GetClassification(EqCategoryCodes eqCategoryCode)
        {
            // A None code yields null rather than a label.
            string result = null;
            if (eqCategoryCode != EqCategoryCodes.None)
            {
                // The order matters: the supply test runs first, so an outdoor-air unit without
                // return air is labeled 給気 even though it is also outdoor-air equipment.
                if (IsVSupplyType(eqCategoryCode))
                {
                    result = "給気";
                }
                else if (IsVExhaustType(eqCategoryCode))
                {
                    result = "排気";
                }
                else if (IsSupplyAndExhaustFan(eqCategoryCode))
                {
                    // Only the four supply-and-exhaust fans reach this label.
                    result = "給排気";
                }
                else
                {
                    // Every other non-None code lands here, including heat exchangers and
                    // return-air outdoor-air units.
                    result = "同時給排";
                }
            }
            return result;
        }

        public override string ToString()
        {
            // Uses the joined names, so empty slots leave extra spaces in the text.
            return GetCombineGroupName(" ");
        }

        #region DBRead
        /// <summary>
        /// DataRowからインスタンスを生成
        /// </summary>
        internal static ApplianceGroup FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            // Key is assigned in the initializer, before any column is read; the constructor has
            // already allocated the name array by then.
            ApplianceGroup grp = new ApplianceGroup()
            {
                Key = ExcelDBTools.ToStringValue(reader, "group_key"),
            };

            // Optional columns are probed with GetFieldIndex, which gives a negative index when a
            // column is absent, and they keep their defaults if missing; columns read without a
            // probe are treated as present.
            if (reader.GetFieldIndex("ac_outdoor_model_number_regexText") >= 0)
            {
                grp.AcOutdoorModelNumberRegex.Text = ExcelDBTools.ToStringValue(reader, "ac_outdoor_model_number_regexText");
            }
            if (reader.GetFieldIndex("ac_indoor_model_number_regexText") >= 0)
            {
                grp.AcIndoorModelNumberRegex.Text = ExcelDBTools.ToStringValue(reader, "ac_indoor_model_number_regexText");
            }

            if (reader.GetFieldIndex("maker_source_file_name") >= 0)
            {
                grp.MakerSourceFileName = ExcelDBTools.ToStringValue(reader, "maker_source_file_name");
            }
            if (reader.GetFieldIndex("ac_indoor_count") >= 0)
            {
                grp.AcIndoorCount = ExcelDBTools.ToNullableIntValue(reader, "ac_indoor_count");
            }

            // Guid.Parse throws on text that is not a valid GUID, empty text included, so a bad
            // catalog_uid aborts this row.
            grp.CatalogUid = Guid.Parse(ExcelDBTools.ToStringValue(reader, "catalog_uid"));

            if (reader.GetFieldIndex("category_code") >= 0)
            {
                string category_code = ExcelDBTools.ToStringValue(reader, "category_code");
                // A blank or whitespace cell leaves CategoryCode at its default value instead of
                // reaching int.Parse and failing.
                if (!string.IsNullOrWhiteSpace(category_code))
                {
                    // The cast accepts any integer, so a number with no matching member is stored
                    // as it is rather than rejected.
                    grp.CategoryCode = (ApplianceCategoryCodes)int.Parse(category_code);
                }
            }
            // Required and not checked for blanks: non-numeric text makes int.Parse throw. If the
            // parsed code is None, the getter falls back to GetEqCategoryCodes.
            grp.EqCategoryCode = (EqCategoryCodes)(int.Parse(ExcelDBTools.ToStringValue(reader, "eq_category_code")));
            grp.GroupName1 = ExcelDBTools.ToStringValue(reader, "group_name1");
            grp.GroupName2 = ExcelDBTools.ToStringValue(reader, "group_name2");
            grp.GroupName3 = ExcelDBTools.ToStringValue(reader, "group_name3");
            grp.GroupName4 = ExcelDBTools.ToStringValue(reader, "group_name4");
            grp.GroupName5 = ExcelDBTools.ToStringValue(reader, "group_name5");

            // ToEnumValue converts the cell to the enum; these three air-conditioning columns and
            // the five group names are read without a presence check.
            grp.AcCapacityType = ExcelDBTools.ToEnumValue<AcCapacityTypes>(reader, "ac_capacity_type");
            grp.AcOperationType = ExcelDBTools.ToStringValue(reader, "ac_operation_type");
            grp.AcIndoorLocationType = ExcelDBTools.ToEnumValue<AcIndoorLocationTypes>(reader, "ac_indoor_location_type");

            // The four CAD type columns are optional; when a column is absent, its property stays
            // null.
            if (reader.GetFieldIndex("melbim_ac_outdoor_type") >= 0)
            {
                grp.MelbimAcOutdoorType = ExcelDBTools.ToStringValue(reader, "melbim_ac_outdoor_type");
            }
            if (reader.GetFieldIndex("melbim_ac_outdoor_series") >= 0)
            {
                grp.MelbimAcOutdoorSeries = ExcelDBTools.ToStringValue(reader, "melbim_ac_outdoor_series");
            }
            if (reader.GetFieldIndex("melbim_ac_indoor_type") >= 0)
            {
                grp.MelbimAcIndoorType = ExcelDBTools.ToStringValue(reader, "melbim_ac_indoor_type");
            }
            if (reader.GetFieldIndex("melbim_v_type") >= 0)
            {
                grp.MelbimVType = ExcelDBTools.ToStringValue(reader, "melbim_v_type");
            }

            return grp;
        }
        #endregion
    }
}
