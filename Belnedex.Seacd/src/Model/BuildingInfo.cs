/*
 * Holds a project's basic building data as a data-contract entity: names, floor counts, floor
 * space, supply frequency, selection and output options, and outdoor and indoor conditions. Every
 * setter passes the new value, the old value and a field-writing lambda to DoRecordServer instead
 * of assigning the field directly. Initialize fills defaults from AppConfig.Current and runs from
 * both the constructor and the pre-deserialization hook, so members found in a stream replace
 * those defaults. Several values are derived on each read: BuildingStructure from the
 * structure-type flags, TotalFloorCount from the three floor counts, and the four master
 * containers from MasterData.Current and StabroNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Belnedex.CommonEntity;
using Belnedex.DoRecord;

using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// TotalFloorCount and the four master-container properties carry no DataMember attribute. They
    /// are rebuilt from current state on every read instead of being stored.
    /// </summary>
    [DataContract()]
    public class BuildingInfo : EntityBase, IBuildingInfoEntity
    {
        /// <summary>基準法令年度を取得または設定する。</summary>
        [DataMember()]
        public ModelConstants.StabroNumbers StabroNumber { get; set; }

        #region Subject


        private string subject;

        /// <summary>監修者を取得または設定する。</summary>
        [DataMember()]
        public string Subject
        {
            get { return this.subject; }
            set
            {
                // The same lambda is given as both the undo and the redo action. The field is
                // written only by this lambda, so the stored value changes only when
                // DoRecordServer invokes it with one of the two values it was handed.
                Action<string> undo = (obj) => { this.subject = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.subject, undo, undo));
            }
        }

        #endregion

        #region Name

        private string name;

        /// <summary>物件名を取得または設定する。</summary>
        [DataMember()]
        public string Name
        {
            get { return this.name; }
            set
            {
                Action<string> undo = (obj) => { this.name = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.name, undo, undo));
            }
        }

        #endregion

        #region Address


        private string address;

        /// <summary>所在地を取得または設定する。</summary>
        [DataMember()]
        public string Address
        {
            get { return this.address; }
            set
            {
                Action<string> undo = (obj) => { this.address = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.address, undo, undo));
            }
        }

        #endregion

        #region BuildingUses

        private string buildingUses;

        /// <summary>建物用途を取得または設定する。</summary>
        [DataMember()]
        public string BuildingUses
        {
            get { return this.buildingUses; }
            set
            {
                Action<string> undo = (obj) => { this.buildingUses = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.buildingUses, undo, undo));
            }
        }

        #endregion

        #region BuildingStructure


        private string buildingStructure;

        /// <summary>建物の構造を取得または設定する。</summary>
        [DataMember()]
        public string BuildingStructure
        {
            get
            {
                // Rebuilds the text from the flags on every read. Each set flag adds its enum
                // name, except その他, which adds BuildingStructureOther instead and is dropped when
                // that text is null or whitespace.
                var storeValues = new List<string>();
                // Enum.GetValues returns members in the order of their underlying values, and that
                // order fixes the order of the joined parts.
                foreach (ModelConstants.BuildingStructureTypes buildingStructureType in
                    Enum.GetValues(typeof(ModelConstants.BuildingStructureTypes)))
                {
                    // A member counts only when all of its bits are present in the flags. None is
                    // skipped explicitly, since a zero-valued member would pass the bit test for
                    // any flags.
                    if ((ModelConstants.BuildingStructureTypes.None != buildingStructureType) &&
                        (this.BuildingStructureTypes & buildingStructureType) == buildingStructureType)
                    {
                        if (ModelConstants.BuildingStructureTypes.その他 != buildingStructureType)
                        {
                            // 通常の項目
                            storeValues.Add(buildingStructureType.ToString());
                        }
                        else if (!string.IsNullOrWhiteSpace(this.BuildingStructureOther))
                        {
                            // その他項目で入力値をもつ
                            storeValues.Add(this.BuildingStructureOther);
                        }
                    }
                }

                // Example: two ordinary flags plus その他 with BuildingStructureOther "X" give
                // "<first>、<second>、X", and no set flags give an empty string. The result
                // overwrites the field, so text stored through the setter lasts only until the
                // next read.
                this.buildingStructure = string.Join("、", storeValues);

                return this.buildingStructure;
            }
            set
            {
                Action<string> undo = (obj) => { this.buildingStructure = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.buildingStructure, undo, undo));
            }
        }

        #endregion

        #region BuildingStructureTypes

        /// <summary>
        /// Flag set that the BuildingStructure getter turns into text. Changing it changes the next
        /// BuildingStructure read.
        /// </summary>
        [DataMember()]
        public ModelConstants.BuildingStructureTypes BuildingStructureTypes
        {
            get { return this.buildingStructureTypes; }
            set
            {
                Action<ModelConstants.BuildingStructureTypes> undo = (obj) => { this.buildingStructureTypes = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.BuildingStructureTypes>(value, this.buildingStructureTypes, undo, undo));
            }
        }

        private ModelConstants.BuildingStructureTypes buildingStructureTypes;

        #endregion

        #region BuildingStructureOther

        /// <summary>
        /// Free text that stands in for the その他 flag in BuildingStructure. It is ignored there
        /// unless that flag is set.
        /// </summary>
        [DataMember()]
        public string BuildingStructureOther
        {
            get { return this.buildingStructureOther; }
            set
            {
                Action<string> undo = (obj) => { this.buildingStructureOther = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.buildingStructureOther, undo, undo));
            }
        }

        private string buildingStructureOther;

        #endregion

        #region GroundFloorCount

        /// <summary>
        /// Null means not entered. TotalFloorCount reads this count together with the underground
        /// and penthouse counts.
        /// </summary>
        private int? groundFloorCount;

        /// <summary>地上階数を取得または設定する。</summary>
        [DataMember()]
        public int? GroundFloorCount
        {
            get { return this.groundFloorCount; }
            set
            {
                Action<int?> undo = (obj) => { this.groundFloorCount = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<int?>(value, this.groundFloorCount, undo, undo));
            }
        }

        #endregion

        #region UndergroundFloorCount

        private int? undergroundFloorCount;

        /// <summary>地下階数を取得または設定する。</summary>
        [DataMember()]
        public int? UndergroundFloorCount
        {
            get { return this.undergroundFloorCount; }
            set
            {
                Action<int?> undo = (obj) => { this.undergroundFloorCount = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<int?>(value, this.undergroundFloorCount, undo, undo));
            }
        }

        #endregion

        #region PenthouseFloorCount

        private int? penthouseFloorCount;

        /// <summary>塔屋階数を取得または設定する。</summary>
        [DataMember()]
        public int? PenthouseFloorCount
        {
            get { return this.penthouseFloorCount; }
            set
            {
                Action<int?> undo = (obj) => { this.penthouseFloorCount = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<int?>(value, this.penthouseFloorCount, undo, undo));
            }
        }

        #endregion

        /// <summary>総階数を取得する。</summary>
        public int? TotalFloorCount
        {
            get {
                // Folds MathUtilities.AddValue over the ground, underground and penthouse counts,
                // starting from a null seed, and casts the result back to int?. How a null count
                // affects the sum is decided inside AddValue.
                return (int?)MathUtilities.AddValue(
                    MathUtilities.AddValue(
                        MathUtilities.AddValue(null,
                            GroundFloorCount),
                        UndergroundFloorCount),
                    PenthouseFloorCount);
            }
        }

        #region TotalFloorSpace

        private decimal? totalFloorSpace;

        /// <summary>延べ面積を取得または設定する。</summary>
        [DataMember()]
        public decimal? TotalFloorSpace
        {
            get { return this.totalFloorSpace; }
            set
            {
                Action<decimal?> undo = (obj) => { this.totalFloorSpace = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.totalFloorSpace, undo, undo));
            }
        }

        #endregion

        #region PowerSupplyFrequency

        private ModelConstants.PowerSupplyFrequencys powerSupplyFrequency;

        /// <summary>給電周波数を取得または設定する。</summary>
        [DataMember()]
        public ModelConstants.PowerSupplyFrequencys PowerSupplyFrequency
        {
            get { return this.powerSupplyFrequency; }
            set
            {
                Action<ModelConstants.PowerSupplyFrequencys> undo = (obj) => { this.powerSupplyFrequency = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.PowerSupplyFrequencys>(value, this.powerSupplyFrequency, undo, undo));
            }
        }

        #endregion

        #region SelectionMode

        private ModelConstants.SelectionModes selectionMode;

        [DataMember()]
        public ModelConstants.SelectionModes SelectionMode
        {
            get { return this.selectionMode; }
            set
            {
                Action<ModelConstants.SelectionModes> undo = (obj) => { this.selectionMode = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.SelectionModes>(value, this.selectionMode, undo, undo));
            }
        }

        #endregion

        #region PaperSizeType

        /// <summary>
        /// Initialize overwrites this A1 from the PaperSizeType setting. During deserialization,
        /// where field initializers do not run, Initialize alone supplies the default.
        /// </summary>
        private ModelConstants.PaperSizeTypes paperSizeType = ModelConstants.PaperSizeTypes.A1;

        [DataMember()]
        public ModelConstants.PaperSizeTypes PaperSizeType
        {
            get { return this.paperSizeType; }
            set
            {
                Action<ModelConstants.PaperSizeTypes> undo = (obj) => { this.paperSizeType = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.PaperSizeTypes>(value, this.paperSizeType, undo, undo));
            }
        }

        #endregion

        #region IsOutputModelNumber

        private bool isOutputModelNumber;

        [DataMember()]
        public bool IsOutputModelNumber
        {
            get { return this.isOutputModelNumber; }
            set
            {
                Action<bool> undo = (obj) => { this.isOutputModelNumber = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isOutputModelNumber, undo, undo));
            }
        }

        #endregion

        #region OutdoorCondition

        /// <summary>
        /// Holds one preset object taken from OutdoorConditionMasterContainer. Initialize picks it
        /// from the container for the StabroNumber in effect at that moment.
        /// </summary>
        private OutdoorConditionMaster outdoorCondition;

        [DataMember()]
        public OutdoorConditionMaster OutdoorCondition
        {
            get { return this.outdoorCondition; }
            set
            {
                Action<OutdoorConditionMaster> undo = (obj) => { this.outdoorCondition = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<OutdoorConditionMaster>(value, this.outdoorCondition, undo, undo));
            }
        }

        #endregion

        #region IndoorCondition

        /// <summary>
        /// Holds one preset object taken from IndoorConditionMasterContainer. It may be null when
        /// no suitable preset exists.
        /// </summary>
        private IndoorConditionMaster indoorCondition;

        [DataMember()]
        public IndoorConditionMaster IndoorCondition
        {
            get { return this.indoorCondition; }
            set
            {
                Action<IndoorConditionMaster> undo = (obj) => { this.indoorCondition = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<IndoorConditionMaster>(value, this.indoorCondition, undo, undo));
            }
        }

        [DataMember()]
        public string ReportWriter
        {
            get { return this.reportWriter; }
            set
            {
                Action<string> undo = (obj) => { this.reportWriter = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.reportWriter, undo, undo));
            }
        }
        private string reportWriter;

        #endregion

        #region Remark

        private string remark;

        /// <summary>備考を取得または設定する。</summary>
        [DataMember()]
        public string Remark
        {
            get { return this.remark; }
            set
            {
                Action<string> undo = (obj) => { this.remark = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.remark, undo, undo));
            }
        }

        #endregion

        #region VentilationAutomaticSetting

        /// <summary>
        /// As with PaperSizeType, Initialize replaces this 100 with the
        /// DefaultVentilationAutomaticSetting value on both construction and deserialization.
        /// </summary>
        private decimal ventilationAutomaticSetting = 100m;

        [DataMember()]
        public decimal VentilationAutomaticSetting
        {
            get { return this.ventilationAutomaticSetting; }
            set
            {
                Action<decimal> undo = (obj) => { this.ventilationAutomaticSetting = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal>(value, this.ventilationAutomaticSetting, undo, undo));
            }
        }

        #endregion

        #region AirVolumeOutput

        private ModelConstants.AirVolumeOutput airVolumeOutput;

        /// <summary>給気量出力を取得または設定する。</summary>
        [DataMember()]
        public ModelConstants.AirVolumeOutput AirVolumeOutput
        {
            get { return this.airVolumeOutput; }
            set
            {
                Action<ModelConstants.AirVolumeOutput> undo = (obj) => { this.airVolumeOutput = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.AirVolumeOutput>(value, this.airVolumeOutput, undo, undo));
            }
        }

        #endregion

        #region ExAcUnitSelectionCriteria

        /// <summary>
        /// Initialize does not set this field, and data-contract deserialization skips field
        /// initializers. A stream without this member therefore leaves the enum's zero value rather
        /// than 建築設備設計基準.
        /// </summary>
        private ModelConstants.AcUnitSelectionCriterias acUnitSelectionCriteria = ModelConstants.AcUnitSelectionCriterias.建築設備設計基準;

        /// <summary>空調機選定基準を取得または設定する。</summary>
        [DataMember()]
        public ModelConstants.AcUnitSelectionCriterias AcUnitSelectionCriteria
        {
            get { return this.acUnitSelectionCriteria; }
            set
            {
                Action<ModelConstants.AcUnitSelectionCriterias> undo = (obj) => { this.acUnitSelectionCriteria = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.AcUnitSelectionCriterias>(value, this.acUnitSelectionCriteria, undo, undo));
            }
        }

        #endregion

        /// <summary>
        /// Runs Initialize with an empty StreamingContext, so new objects get the same
        /// application-setting defaults as deserialized ones.
        /// </summary>
        public BuildingInfo()
        {
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// Each block starts from a fixed fallback and replaces it with the AppConfig value only
        /// when AppConfig.Current exists and the value passes its check. It then assigns through
        /// the property setter, so every default also goes through DoRecordServer.
        /// </summary>
        private void Initialize(StreamingContext context)
        {
            // 建物基本情報.基準法令年度は、アプリケーション設定値「StabroNumber」を初期値とする。（無ければ最新版）
            var numberOfStabro = Enum.GetValues(typeof(ModelConstants.StabroNumbers)).OfType<ModelConstants.StabroNumbers>().LastOrDefault();
            // 0 is passed as GetValue's fallback, and the number is converted with
            // ConvertUtilities.ToEnum. Only the two versions named below are accepted; any other
            // value keeps the member that comes last in Enum.GetValues order.
            if (AppConfig.Current != null)
            {
                var currentValue = ConvertUtilities.ToEnum<ModelConstants.StabroNumbers>(AppConfig.Current.GetValue("StabroNumber", 0));
                if (currentValue == ModelConstants.StabroNumbers.令和03年版 ||
                    currentValue == ModelConstants.StabroNumbers.令和06年版)
                {
                    numberOfStabro = currentValue;
                }
            }
            // StabroNumber is assigned before the outdoor and indoor blocks because
            // OutdoorConditionMasterContainer and IndoorConditionMasterContainer read it. The
            // condition defaults below are therefore picked from the containers for this version.
            this.StabroNumber = numberOfStabro;

            // 建物基本情報.選定モードは、アプリケーション設定値「SelectionMode」を初期値とする（無ければ 詳細選定モード）
            var selectionMode = ModelConstants.SelectionModes.詳細選定モード;
            if (AppConfig.Current != null)
            {
                var currentValue = ConvertUtilities.ToEnum<ModelConstants.SelectionModes>(AppConfig.Current.GetValue("SelectionMode", 0));
                // Enum.IsDefined rejects numbers with no matching member, and None is rejected
                // explicitly, so an out-of-range or None setting leaves 詳細選定モード.
                if (Enum.IsDefined(typeof(ModelConstants.SelectionModes), currentValue) &&
                    currentValue != ModelConstants.SelectionModes.None)
                {
                    selectionMode = currentValue;
                }
            }
            this.SelectionMode = selectionMode;

            // 建物基本情報.給電周波数は、アプリケーション設定値「PowerSupplyFrequency」を初期値とする（無ければ 50[Hz]）
            var powerSupplyFrequency = ModelConstants.PowerSupplyFrequencys.Value50Hz;
            if (AppConfig.Current != null)
            {
                var currentValue = ConvertUtilities.ToEnum<ModelConstants.PowerSupplyFrequencys>(AppConfig.Current.GetValue("PowerSupplyFrequency", 0));
                // Same check as for SelectionMode: undefined numbers and None fall back to
                // Value50Hz.
                if (Enum.IsDefined(typeof(ModelConstants.PowerSupplyFrequencys), currentValue) &&
                    currentValue != ModelConstants.PowerSupplyFrequencys.None)
                {
                    powerSupplyFrequency = currentValue;
                }
            }
            this.PowerSupplyFrequency = powerSupplyFrequency;

            // 建物基本情報.室外条件は、アプリケーション設定値「OutdoorConditionSelectedUid」の項目を初期値とする（無ければ先頭の項目）
            var outdorCondition = this.OutdoorConditionMasterContainer.Items.FirstOrDefault();
            if (AppConfig.Current != null)
            {
                var selectedUid = Guid.Empty;
                // Guid.TryParse leaves Guid.Empty in selectedUid when the setting is absent or
                // malformed. TryItem then decides whether anything matches; with no match the
                // fallback stays.
                Guid.TryParse(AppConfig.Current.GetValue("OutdoorConditionSelectedUid", (string)null), out selectedUid);
                var item = this.OutdoorConditionMasterContainer.Items.TryItem(selectedUid);
                if (item != null)
                {
                    outdorCondition = item;
                }
            }
            this.OutdoorCondition = outdorCondition;

            // 建物基本情報.室内条件は、アプリケーション設定値「IndoorConditionSelectedUid」の項目を初期値とする（無ければ直接入力パターンではない最初の項目、それも無ければ null）
            var indoorCondition = this.IndoorConditionMasterContainer.Items.FirstOrDefault(item => !item.IsDirectInput);
            if (AppConfig.Current != null)
            {
                var testUid = Guid.Empty;
                Guid.TryParse(AppConfig.Current.GetValue("IndoorConditionSelectedUid", (string)null), out testUid);
                // The stored Uid is matched by plain equality. A matched preset is taken even when
                // it is a direct-input one, unlike the fallback.
                var selectedItem = this.IndoorConditionMasterContainer.Items.FirstOrDefault(item => item.Uid == testUid);
                if (selectedItem != null)
                {
                    indoorCondition = selectedItem;
                }
            }
            this.IndoorCondition = indoorCondition;

            // 建物基本情報.用紙サイズは、アプリケーション設定値「PaperSizeType」を初期値とする（無ければ A1）
            var paperSizeType = ModelConstants.PaperSizeTypes.A1;
            if (AppConfig.Current != null)
            {
                var currentValue = ConvertUtilities.ToEnum<ModelConstants.PaperSizeTypes>(AppConfig.Current.GetValue("PaperSizeType", 0));
                // Undefined numbers and None keep A1.
                if (Enum.IsDefined(typeof(ModelConstants.PaperSizeTypes), currentValue) &&
                    currentValue != ModelConstants.PaperSizeTypes.None)
                {
                    paperSizeType = currentValue;
                }
            }
            this.PaperSizeType = paperSizeType;

            // 建物基本情報.機器表示（型番）の出力は、アプリケーション設定値「IsOutputModelNumber」を初期値とする（無ければ false）
            var isOutputModelNumber = false;
            if (AppConfig.Current != null)
            {
                // Boolean.TryParse writes false when the text is absent or is not "True" or
                // "False" in any letter case. Only a parseable true turns this option on.
                Boolean.TryParse(AppConfig.Current.GetValue("IsOutputModelNumber", (string)null), out isOutputModelNumber);
            }
            this.IsOutputModelNumber = isOutputModelNumber;

            // 建物基本情報.給気量は、アプリケーション設定値「AirVolumeOutput」を初期値とする（無ければ 機器仕様）
            var airVolumeOutput = ModelConstants.AirVolumeOutput.機器仕様;
            if (AppConfig.Current != null)
            {
                var currentValue = ConvertUtilities.ToEnum<ModelConstants.AirVolumeOutput>(AppConfig.Current.GetValue("AirVolumeOutput", 0));
                // Undefined numbers and None keep 機器仕様.
                if (Enum.IsDefined(typeof(ModelConstants.AirVolumeOutput), currentValue) &&
                    currentValue != ModelConstants.AirVolumeOutput.None)
                {
                    airVolumeOutput = currentValue;
                }
            }
            this.AirVolumeOutput = airVolumeOutput;

            // 建物基本情報.自動設定値は、アプリケーション設定値「DefaultVentilationAutomaticSetting」を初期値とする（無ければ 100）
            var ventilationAutomaticSetting = (decimal)(100.0);
            if (AppConfig.Current != null)
            {
                // Unlike the enum settings, this value is taken as GetValue returns it. 100 is
                // passed as its fallback, and no range check is applied here.
                ventilationAutomaticSetting = AppConfig.Current.GetValue<decimal>("DefaultVentilationAutomaticSetting", (decimal)(100.0));
            }
            this.VentilationAutomaticSetting = ventilationAutomaticSetting;
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so this hook calls Initialize before
        /// members are read. Members present in the stream then overwrite these defaults, and
        /// absent ones keep them.
        /// </summary>
        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>全ての室外条件プリセットを含むプロジェクト毎のコンテナを取得する。</summary>
        public OutdoorConditionMasterContainer OutdoorConditionMasterContainer
        {
            get
            {
                // Resolved on every read from MasterData.Current and the current StabroNumber, so
                // changing StabroNumber switches the container. An OutdoorCondition stored earlier
                // is not re-picked.
                return MasterData.GetOutdoorConditionMasterContainer(MasterData.Current, this.StabroNumber);
            }
        }

        /// <summary>全ての室内条件プリセットを含むプロジェクト毎のコンテナを取得する。</summary>
        public IndoorConditionMasterContainer IndoorConditionMasterContainer
        {
            get
            {
                // Like the outdoor container, this follows StabroNumber on every read. An
                // IndoorCondition stored earlier is not re-picked.
                return MasterData.GetIndoorConditionMasterContainer(MasterData.Current, this.StabroNumber);
            }
        }

        /// <summary>全ての照明室負荷プリセットを含むプロジェクト毎のコンテナを取得する。</summary>
        public RoomLightingMasterContainer RoomLightingMasterContainer
        {
            get
            {
                // A new lookup runs on each read, keyed by MasterData.Current and StabroNumber.
                return MasterData.GetRoomLightingMasterContainer(MasterData.Current, this.StabroNumber);
            }
        }

        /// <summary>全てのその他内部発熱室負荷プリセットを含むプロジェクト毎のコンテナを取得する。</summary>
        public RoomOtherInnerHeatMasterContainer RoomOtherInnerHeatMasterContainer
        {
            get
            {
                // A new lookup runs on each read, keyed by MasterData.Current and StabroNumber.
                return MasterData.GetRoomOtherInnerHeatMasterContainer(MasterData.Current, this.StabroNumber);
            }
        }
    }
}
