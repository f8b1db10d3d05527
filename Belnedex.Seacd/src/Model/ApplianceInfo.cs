/*
 * Holds one appliance record for a project: its selection-info link, number, count, spec,
 * auto-selection mode, added type and V-system link. Each data-member setter sends its change
 * through DoRecordServer instead of writing the backing field. Derived read-only properties split
 * the number at its first hyphen and classify the appliance by added type, V-system link, or the
 * category of the selection info, which is stored only as a Uid and looked up in Project.Current
 * on every read. Static helpers pick a default number prefix from config by category and strip
 * floor markers from a floor name. Other helpers copy Uids, and for matching selections
 * user-entered spec items, from earlier appliance entries onto newly built ones by list position.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Belnedex.Seacd.Logic;
using Belnedex.EqDataModel;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 機器情報
    /// </summary>
    [DataContract]
    public class ApplianceInfo : EntityUidBase
    {
        #region Property

        /// <summary>機器選定情報Uid(機器選定情報.SelectionInfoUid)</summary>
        [DataMember]
        public Guid SelectionInfoUid
        {
            get { return _selectionInfoUid; }
            set
            {
                // The setter never assigns _selectionInfoUid itself. It passes DoRecordServer the
                // new value, the old value and one field-writing delegate in both callback slots,
                // so the field changes only when the recorder invokes that delegate. Every
                // recorded property in this class follows the same pattern.
                Action<Guid> revert = obj => _selectionInfoUid = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, _selectionInfoUid, revert, revert));
            }
        }
        /// <summary>
        /// Guid.Empty stands for no linked selection info, and it is also what the SelectionInfo
        /// setter stores for null.
        /// </summary>
        private Guid _selectionInfoUid = Guid.Empty;

        /// <summary>機器番号</summary>
        [DataMember]
        public string? Number
        {
            get { return _number; }
            set
            {
                Action<string?> revert = obj => _number = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, _number, revert, revert));
            }
        }
        /// <summary>
        /// Number1 and Number2 split this value at its first hyphen, and ToString returns it
        /// unchanged, null included.
        /// </summary>
        private string? _number = null;

        /// <summary>個数</summary>
        [DataMember]
        public decimal? Count
        {
            get { return _count; }
            set
            {
                Action<decimal?> revert = obj => _count = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, _count, revert, revert));
            }
        }
        private decimal? _count = null;

        /// <summary>機器仕様情報</summary>
        [DataMember]
        public ApplianceSpec? Spec
        {
            get { return _spec; }
            set
            {
                Action<ApplianceSpec?> revert = obj => _spec = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<ApplianceSpec?>(value, _spec, revert, revert));
            }
        }
        private ApplianceSpec? _spec = null;

        /// <summary>先番号</summary>
        [DataMember]
        public string? PreNumber
        {
            get { return _preNumber; }
            set
            {
                Action<string?> revert = obj => _preNumber = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, _preNumber, revert, revert));
            }
        }
        private string? _preNumber = null;

        /// <summary>直接入力</summary>
        [DataMember]
        public bool IsDirectInput
        {
            get { return _isDirectInput; }
            private set // 読取専用プロパティからのみ操作できる
            {
                // Besides direct recording, this flag is kept in step by the AutoSelectionTarget
                // setter, which sets it to whether the new target is 手動.
                Action<bool> revert = obj => _isDirectInput = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, _isDirectInput, revert, revert));
            }
        }
        private bool _isDirectInput = false;

        /// <summary>機器選定の優先方法</summary>
        /// <remarks>Ver.2.0.230にて非推奨</remarks>
        [DataMember, Obsolete("Ver2.0.230 廃止 AutoSelectionTargetプロパティに値を設定する")]
        public bool IsMachinePriority
        {
            get { return _isMachinePriority; }
            set
            {
                // Still a data member, so data that carries it can be read. Setting it is recorded
                // like the other properties but changes neither AutoSelectionTarget nor
                // IsDirectInput.
                Action<bool> revert = obj => _isMachinePriority = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, _isMachinePriority, revert, revert));
            }
        }
        private bool _isMachinePriority = false;

        /// <summary>
        /// 自動選定対象
        /// </summary>
        [DataMember]
        public ModelConstants.AutoSelectionTargets AutoSelectionTarget
        {
            get { return _autoSelectionTarget; }
            set
            {
                Action<ModelConstants.AutoSelectionTargets> revert = obj => _autoSelectionTarget = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.AutoSelectionTargets>(
                    value, _autoSelectionTarget, revert, revert));

                // 反対の値が設定されていれば修正する
                var isDInput = value == ModelConstants.AutoSelectionTargets.手動;
                // IsDirectInput is written only when it differs, so no second SetNewValue call is
                // made when the flag already matches. Example: setting 手動 while the flag is false
                // makes isDInput true, so the flag becomes true; setting any other target while it
                // is true turns it back to false.
                if (this.IsDirectInput != isDInput)
                {
                    IsDirectInput = isDInput;
                }
            }
        }
        /// <summary>
        /// Has no initializer, so a new object starts at the enum's zero value.
        /// </summary>
        private ModelConstants.AutoSelectionTargets _autoSelectionTarget;

        /// <summary>
        /// 追加する機器の種類
        /// </summary>
        [DataMember]
        public EqDataConstants.VAcTypes AddedApplianceType
        {
            get { return _addedApplianceType; }
            set
            {
                Action<EqDataConstants.VAcTypes> revert = obj => _addedApplianceType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<EqDataConstants.VAcTypes>(
                    value, _addedApplianceType, revert, revert));
            }
        }
        /// <summary>
        /// None marks an appliance that was not added; IsAddedAppliance, IsVAddedAppliance and
        /// IsAcAddedAppliance all compare against this value.
        /// </summary>
        private EqDataConstants.VAcTypes _addedApplianceType = EqDataConstants.VAcTypes.None;

        /// <summary>
        /// VRFシステム詳細情報Uid
        /// </summary>
        [DataMember]
        public Guid? VSystemUid
        {
            get { return _vSystemUid; }
            set
            {
                Action<Guid?> revert = obj => _vSystemUid = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, _vSystemUid, revert, revert));
            }
        }
        /// <summary>
        /// Any non-null value makes IsVAppliance true without consulting the selection info.
        /// </summary>
        private Guid? _vSystemUid = null;
        #endregion

        #region Constructor

        /// <summary>コンストラクタ</summary>
        public ApplianceInfo()
        {
        }


        /// <summary>初期化処理</summary>
        private void Initialize(StreamingContext context)
        {
        }


        #endregion Constructor

        #region Serialize Method
        /// <summary>
        /// DataContractSerializer creates the object without running the constructor or field
        /// initializers, so anything needed before members are read must be set up here. Initialize
        /// has an empty body, so members missing from the data keep their type defaults.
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
        #endregion Serialize Method

        #region External Property
        public ApplianceSelectionInfo? SelectionInfo
        {
            get
            {
                ApplianceSelectionInfo? selInfo = null;
                // With no current project there is nothing to search, so the getter returns null.
                // Because only the Uid is stored, every read repeats the TryItem lookup.
                if (Project.IsCurrent)
                {
                    selInfo = Project.Current.ApplianceContainer.SelectionInfos.TryItem(this.SelectionInfoUid);
                }
                return selInfo;
            }
            // Assigning null stores Guid.Empty, which the getter then passes to TryItem like any
            // other Uid.
            set { this.SelectionInfoUid = value?.Uid ?? Guid.Empty; }
        }

        /// <summary>
        /// 機器番号（ハイフンより左）
        /// </summary>
        public string? Number1
        {
            get
            {
                string? ret = this.Number;
                if (ret != null)
                {
                    // Cuts at the first hyphen only when it is not the first character. For
                    // example, "AC-1" and "AC-1-2" both give "AC", while "-5" and "AC1" are
                    // returned whole, and null stays null.
                    int hyphenIndex = ret.IndexOf("-");
                    if (hyphenIndex >= 1)
                    {
                        ret = ret.Substring(0, hyphenIndex);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// 機器番号（ハイフンより右）
        /// </summary>
        public string? Number2
        {
            get
            {
                string? ret = null;
                if (this.Number != null)
                {
                    int hyphenIndex = this.Number.IndexOf("-");
                    // Needs a hyphen that is not the last character, and everything after the
                    // first hyphen is returned. For example, "AC-1" gives "1", "AC-1-2" gives
                    // "1-2" and "-5" gives "5", while "AC-" and "AC1" give null.
                    if (hyphenIndex >= 0 && hyphenIndex < this.Number.Length - 1)
                    {
                        ret = this.Number.Substring(hyphenIndex + 1, this.Number.Length - hyphenIndex - 1);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// 追加した機器かどうか
        /// </summary>
        public bool IsAddedAppliance
        {
            get { return this.AddedApplianceType != EqDataConstants.VAcTypes.None; }
        }

        /// <summary>
        /// Ｖ系統の機器かどうか
        /// </summary>
        public bool IsVAppliance
        {
            get
            {
                // A V-system link alone is enough. Otherwise the category of the selection info
                // found in the current project decides, and with no current project or no match
                // the result is false.
                if (this.VSystemUid != null)
                    return true;
                if (this.SelectionInfo != null && ApplianceGroup.IsVAppliance(this.SelectionInfo.Group.EqCategoryCode))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Ｖ機器を追加したかどうか
        /// </summary>
        public bool IsVAddedAppliance
        {
            get { return this.AddedApplianceType == EqDataConstants.VAcTypes.VSystem; }
        }

        /// <summary>
        /// Ａｃ系統の機器かどうか
        /// </summary>
        public bool IsAcAppliance
        {
            get
            {
                // Unlike IsVAppliance there is no Uid shortcut: the result depends only on the
                // looked-up selection info's category, so it is false whenever no current project
                // is set.
                if (this.SelectionInfo != null && ApplianceGroup.IsAcIndoorAppliance(this.SelectionInfo.Group.EqCategoryCode))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Ａｃ機器を追加したかどうか
        /// </summary>
        public bool IsAcAddedAppliance
        {
            get { return this.AddedApplianceType == EqDataConstants.VAcTypes.ACSystem; }
        }
        #endregion External Property

        #region Method
        /// <summary>
        /// 文字列化
        /// </summary>
        public override string ToString()
        {
            // Returns null while Number is unset.
            return Number;
        }


        /// <summary>
        /// 機器番号の接頭文字を取得する
        /// </summary>
        /// <returns>機器番号の接頭文字（デフォルト値を取得できない場合は空文字）</returns>
        public static string GetApplianceNumberPrefix(EqDataConstants.ApplianceCategoryCodes categoryCode)
        {
            // Each listed category reads its own config key and passes a default prefix with it.
            // Both outdoor-air-treatment categories share the OAU key, and any category not listed
            // leaves the empty string.
            string prefix = "";
            switch (categoryCode)
            {
                case EqDataConstants.ApplianceCategoryCodes.PackageAcType1:
                    prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixPackage", "AC-");
                    break;
                case EqDataConstants.ApplianceCategoryCodes.VrfHeatPump:
                    prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixEHP", "AC-");
                    break;
                case EqDataConstants.ApplianceCategoryCodes.VrfGasHeatPump:
                    prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixGHP", "AC-");
                    break;
                case EqDataConstants.ApplianceCategoryCodes.OutdoorAirTreatmentWithOtherAir:
                case EqDataConstants.ApplianceCategoryCodes.OutdoorAirTreatmentWithReturnAir:
                    prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixOAU", "OAU-");
                    break;
                case EqDataConstants.ApplianceCategoryCodes.TotalHeatExchanger:
                    prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixHEX", "HEX-");
                    break;
                case EqDataConstants.ApplianceCategoryCodes.SensibleHeatExchanger:
                    prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixSHEX", "SHEX-");
                    break;
                case EqDataConstants.ApplianceCategoryCodes.SupplyAndExhaustFan:
                    prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixSEFan", "FSE-");
                    break;
                case EqDataConstants.ApplianceCategoryCodes.SupplyFan:
                    prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixSupplyFan", "FS-");
                    break;
                case EqDataConstants.ApplianceCategoryCodes.ExhaustFan:
                    prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixExhaustFan", "FE-");
                    break;
            }
            return prefix;
        }

        /// <summary>
        /// Uses the same keys and defaults as the overload above, but tests EqCategoryCodes partly
        /// through ApplianceGroup predicates, so the first matching branch wins: package types are
        /// checked before the VRF codes. A code matching no branch returns the empty string. A
        /// prefix key or default changed here must also change in the other overload.
        /// </summary>
        public static string GetApplianceNumberPrefix(EqDataConstants.EqCategoryCodes eqCategoryCode)
        {
            string prefix = "";
            if (ApplianceGroup.IsPackageType(eqCategoryCode))
            {
                prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixPackage", "AC-");
            }
            else if (eqCategoryCode == EqDataConstants.EqCategoryCodes.VrfHeatPump)
            {
                prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixEHP", "AC-");
            }
            else if (eqCategoryCode == EqDataConstants.EqCategoryCodes.VrfGasHeatPump)
            {
                prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixGHP", "AC-");
            }
            else if (ApplianceGroup.IsOutdoorAirTreatmentWithOtherAir(eqCategoryCode))
            {
                prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixOAU", "OAU-");
            }
            else if (ApplianceGroup.IsOutdoorAirTreatmentWithReturnAir(eqCategoryCode))
            {
                prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixOAU", "OAU-");
            }
            else if (ApplianceGroup.IsTotalHeatExchanger(eqCategoryCode))
            {
                prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixHEX", "HEX-");
            }
            else if (ApplianceGroup.IsSensibleHeatExchanger(eqCategoryCode))
            {
                prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixSHEX", "SHEX-");
            }
            else if (ApplianceGroup.IsSupplyAndExhaustFan(eqCategoryCode))
            {
                prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixSEFan", "FSE-");
            }
            else if (ApplianceGroup.IsSupplyFan(eqCategoryCode))
            {
                prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixSupplyFan", "FS-");
            }
            else if (ApplianceGroup.IsExhaustFan(eqCategoryCode))
            {
                prefix = AppConfig.Current.GetValue("DefaultAppNumberPrefixExhaustFan", "FE-");
            }
            return prefix;
        }

        /// <summary>
        /// 機器移設上使用する　階名を取得する
        /// </summary>
        private static readonly string[] AppNumberFloorNameRemoveStrings = new string[] { "FL", "F", "Ｆ", "階" };
        /// <summary>
        /// Each entry is used as a regular expression and removed case-insensitively in array
        /// order, so "FL" must come before "F". With this order "3FL" becomes "3", whereas removing
        /// "F" first would leave "3L". The full-width "Ｆ" and "階" are stripped too, so "2階" gives
        /// "2", and a null name gives the empty string.
        /// </summary>
        public static string GetAppFloorNumber(string floorName)
        {
            string retStr = floorName == null ? "" : floorName;

            foreach (string sTmp in AppNumberFloorNameRemoveStrings)
            {
                retStr = Regex.Replace(retStr, sTmp, "", RegexOptions.IgnoreCase);
            }

            return retStr;
        }

        /// <summary>
        /// Tag placed on earlier appliance entries, pairing a key Uid with the entry's position, so
        /// UpdateApplianceInfoList can find the old entry at the same index as a new one.
        /// </summary>
        public class ApplianceInfoTag
        {
            public ApplianceInfoTag(Guid uid, int index)
            {
                this.Uid = uid;
                this.Index = index;
            }

            public Guid Uid { get; }
            public int Index { get; }
        }

        /// <summary>
        /// Old entries are those in project.ApplianceContainer.PrevAppInfos whose Tag is an
        /// ApplianceInfoTag with the given key. They are matched to new entries by position, not by
        /// content, and new entries with no old entry at their index are left unchanged.
        /// </summary>
        public static void UpdateApplianceInfoList(Project project, Guid key, IEnumerable<ApplianceInfo> newApplianceInfoList)
        {
            // The Where query is deferred, so it is evaluated again each time FirstOrDefault runs
            // below.
            IEnumerable<ApplianceInfo> oldApplianceInfoList =
                project.ApplianceContainer.PrevAppInfos.Where(info
                => info.Tag is ApplianceInfo.ApplianceInfoTag tag && tag.Uid == key);

            int index = 0;
            while (index < newApplianceInfoList.Count())
            {
                var newApplianceInfo = newApplianceInfoList.ElementAtOrDefault(index);

                var oldApplianceInfo = oldApplianceInfoList
                    .FirstOrDefault(info => ((ApplianceInfo.ApplianceInfoTag)info.Tag!).Index == index);
                if (oldApplianceInfo != null)
                {
                    // Spec items are passed to UpdateUserInputSpecItems only when both entries
                    // resolve to equal selection info in the current project.
                    if (newApplianceInfo.SelectionInfo!.Equals(oldApplianceInfo.SelectionInfo))
                    {
                        ApplianceSelectionLogic.UpdateUserInputSpecItems(newApplianceInfo.Spec!, oldApplianceInfo.Spec!);
                    }
                    // An old entry with an empty Uid leaves the new entry's Uid alone; otherwise
                    // the new entry takes over the old identity. Example: with new entries at
                    // indexes 0 and 1 and an old tag only at index 1, only entry 1 can change.
                    if (oldApplianceInfo.Uid != Guid.Empty)
                    {
                        newApplianceInfo.Uid = oldApplianceInfo.Uid;
                    }
                }

                ++index;
            }
        }

        /// <summary>
        /// Pairs entries purely by position. With three new entries and old Uids [a, b], entries 0
        /// and 1 take a and b, and entry 2 keeps its own Uid because ElementAtOrDefault yields
        /// Guid.Empty past the end. A Guid.Empty inside the old list also leaves its entry
        /// unchanged, and extra old Uids are ignored.
        /// </summary>
        public static void UpdateApplianceInfoUidList(IEnumerable<ApplianceInfo> newAppInfoList,
            IEnumerable<Guid> oldAppInfoUidList)
        {
            for (int i = 0; i < newAppInfoList.Count(); i++)
            {
                var newAppInfo = newAppInfoList.ElementAtOrDefault(i);
                var oldAppInfoUid = oldAppInfoUidList.ElementAtOrDefault(i);
                if (oldAppInfoUid != Guid.Empty)
                {
                    newAppInfo.Uid = oldAppInfoUid;
                }
            }
        }

        #endregion Method
    }
}
