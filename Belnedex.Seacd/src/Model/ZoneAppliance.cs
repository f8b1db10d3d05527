/*
 * Keeps, for one air-conditioning zone, the list of indoor-unit selection entries and the values
 * from the last selection run, and re-runs appliance selection when inputs change. AcCalculation
 * is the entry point: it filters Infos, resolves the zone whose Uid equals this entity's Uid, and
 * branches to the multi path or the package path according to the system's outdoor selection type.
 * Each path first renumbers appliances after a system-number change. It then decides whether to
 * reselect by comparing the current count, heat load and settings against the stored Pre values.
 * If so, it fetches new ApplianceInfo objects from ApplianceSelectionLogic, saves the old ones to
 * PrevAppInfos, numbers the new ones, replaces them in the project's ApplianceContainer and links
 * them back to the zone entries. The Pre values and PreSelectionInfo are written at the end of a
 * run and read at the start of the next one, and IsAcApplianceSelection carries the reselect
 * decision from the check to the work.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室内機選定一時保存
    /// </summary>
    [DataContract]
    public class ZoneAppliance : EntityUidBase
    {
        /// <summary>
        /// The constructor runs the same Initialize as deserialization, so both ways of creating an
        /// instance end with a non-null Infos list.
        /// </summary>
        public ZoneAppliance()
        {
            Initialize(new StreamingContext());
        }

        /// <summary>
        /// Creates Infos only while it is still null, so a list filled by deserialization is kept
        /// rather than replaced; the context argument is not read.
        /// </summary>
        void Initialize(StreamingContext context)
        {
            if (Infos == null)
                Infos = new DoRecordList<ZoneApplianceInfo>();
        }

        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Serializers that skip constructors, as DataContractSerializer does, leave Infos
            // unset when the member was absent from the data; calling Initialize here gives the
            // instance an empty list in that case.
            this.Initialize(context);
        }
        /// <summary>
        /// 系統UID
        /// </summary>
        [DataMember]
        public Guid? SystemUid
        {
            get
            {
                return this.systemUid;
            }
            // Writes go through DoRecordServer.SetNewValue, which receives the new value, the
            // current value and one assignment lambda passed twice, instead of assigning the field
            // directly; the other recorded properties below follow the same pattern.
            set
            {
                Action<Guid?> set = obj => this.systemUid = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, this.systemUid, set, set));
            }
        }

        private Guid? systemUid;

        /// <summary>
        /// 必要冷房能力
        /// </summary>
        [DataMember]
        private decimal? PreNecessaryCoolingCapacity
        {
            get
            {
                return this.preNecessaryCoolingCapacity;
            }
            set
            {
                Action<decimal?> set = obj => this.preNecessaryCoolingCapacity = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.preNecessaryCoolingCapacity, set, set));
            }
        }

        /// <summary>
        /// Cooling capacity needed at the last multi selection run; IsMultiApplianceChanged
        /// compares a freshly computed value with it to decide whether to reselect. The property is
        /// private but a DataMember, so the value is serialized and the comparison still works
        /// after a reload.
        /// </summary>
        private decimal? preNecessaryCoolingCapacity;

        /// <summary>
        /// 必要暖房能力
        /// </summary>
        [DataMember]
        private decimal? PreNecessaryHeatingCapacity
        {
            get
            {
                return this.preNecessaryHeatingCapacity;
            }
            set
            {
                Action<decimal?> set = obj => this.preNecessaryHeatingCapacity = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.preNecessaryHeatingCapacity, set, set));
            }
        }

        /// <summary>
        /// Heating counterpart of the cooling baseline above, compared the same way in
        /// IsMultiApplianceChanged.
        /// </summary>
        private decimal? preNecessaryHeatingCapacity;

        /// <summary>
        /// 室内機COUNT
        /// </summary>
        [DataMember]
        private int PreAcInfoCount
        {
            get
            {
                return this.preAcInfoCount;
            }
            set
            {
                Action<int> set = obj => this.preAcInfoCount = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.preAcInfoCount, set, set));
            }
        }

        /// <summary>
        /// Number of zone entries at the last selection run; both change checks treat a different
        /// count as a change, and AcCalculation resets it to 0 when no entry qualifies.
        /// </summary>
        private int preAcInfoCount;

        /// <summary>
        /// 空調室内機熱負荷（室内）
        /// </summary>
        [DataMember]
        public decimal? PreAcIndoorCalcConditionMaxCapacity
        {
            get
            {
                return this.maxCapacity;
            }
            set
            {
                Action<decimal?> set = obj => this.maxCapacity = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.maxCapacity, set, set));
            }
        }

        /// <summary>
        /// Holds the system's indoor max-capacity limit as it was at the last multi run, or null
        /// when the limit was off; a switch between null and a value, or a different value, counts
        /// as a change.
        /// </summary>
        private decimal? maxCapacity;

        /// <summary>
        /// 室内機情報
        /// </summary>
        [DataMember]
        public DoRecordList<ZoneApplianceInfo> Infos { get; private set; }

        /// <summary>
        /// 空間所属の空調系統
        /// </summary>
        public AcSystem System
        {
            get
            {
                // Resolved again on every read from the current project's system container, so it
                // is null when no project is current or SystemUid is null, and otherwise whatever
                // TryItem returns for the uid.
                AcSystem result = null;
                if (Project.IsCurrent)
                {
                    if (this.SystemUid != null)
                        result = Project.Current.AcContainer.Systems.TryItem((Guid)this.SystemUid);
                }
                return result;
            }
        }

        /// <summary>
        /// 室外機選定方式
        /// </summary>
        private bool? IsOutdoorApplianceMultiType
        {
            get
            {
                // Null whenever System is null; AcCalculation relies on this, because a non-null
                // value means System resolved, and the selection methods dereference System
                // without checking it.
                bool? isOutdoorApplianceMultiType = null;
                if (this.System != null)
                    isOutdoorApplianceMultiType = this.System.IsOutdoorApplianceMultiType;
                return isOutdoorApplianceMultiType;
            }
        }

        /// <summary>
        /// 室内機の選定リスト
        /// </summary>
        public bool IsAcApplianceSelection { get; set; }

        /// <summary>
        /// Get missing appliance number
        /// </summary>
        /// <param name="appInfoList"></param>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public static string GetApplianceInfoMissingNumber(IEnumerable<ApplianceInfo> appInfoList, string prefix)
        {
            string missingNumber = null;

            // The query is deferred: it reads Number from each ApplianceInfo and drops null, empty
            // and whitespace numbers only when GetMissingNumber enumerates it.
            var numbers = from info in appInfoList
                          select info.Number into num
                          where !string.IsNullOrWhiteSpace(num)
                          select num;

            // The hyphen is appended here, so callers pass the bare system number, matching the
            // "number-suffix" form that UpdateAcApplianceNumber rewrites.
            missingNumber = StringTools.GetMissingNumber(numbers, prefix + "-");
            return missingNumber;
        }
        /// <summary>
        /// Callers must ensure System is non-null, as AcCalculation does. zoneApplianceInfoList is
        /// a local that MultiIndoorUnitSeparate may replace by ref with an expanded list, so every
        /// step after that call works on the separated entries.
        /// </summary>
        private void MultiApplianceSelection(IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList, AcZone acZone)
        {
            var buildingInfo = Project.Current.BuildingInfo;
            var systemNumber = this.System.Number;
            // Renumbering runs on every call, even when no reselection follows, so existing
            // numbers track a change of the system number.
            UpdateAcApplianceNumber(zoneApplianceInfoList, systemNumber);

            // A flag that is already true, set from outside or left over, skips the change check
            // and forces reselection.
            if (!IsAcApplianceSelection && this.IsMultiApplianceChanged(acZone, zoneApplianceInfoList, buildingInfo.AcUnitSelectionCriteria))
                IsAcApplianceSelection = true;

            if (IsAcApplianceSelection)
            {
                // Under the maker-correction criterion, required capacities are computed on the
                // entries before GetIndoorApplianceInfos is called with them.
                if (buildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                    this.SetMultiIndoorApplianceSelectionCapacityMakerCriteria(acZone, zoneApplianceInfoList);
                var acAppInfoList = ApplianceSelectionLogic.GetIndoorApplianceInfos(acZone, buildingInfo.PowerSupplyFrequency, buildingInfo.AcUnitSelectionCriteria, zoneApplianceInfoList);

                // Separation happens before numbering and linking so that cloned units receive
                // their own numbers and zone entries.
                this.MultiIndoorUnitSeparate(ref acAppInfoList, ref zoneApplianceInfoList);

                var appInfos = zoneApplianceInfoList.Select(item => item.ApplianceInfo).ToList();
                // The old appliances are copied into PrevAppInfos with recording paused, which
                // keeps this bookkeeping out of the DoRecordServer record; the saved copies supply
                // the numbers restored below.
                Project.Current.DoRecordServer.PauseRecord();
                Project.Current.ApplianceContainer.SaveOldApplianceInfoToPrevAppInfos(appInfos, this.Uid);
                Project.Current.DoRecordServer.ResumeRecord();

                // set acZoneAppInfo number
                this.SetAcZoneAppInfoNumber(acAppInfoList, zoneApplianceInfoList);

                ApplianceInfo.UpdateApplianceInfoList(Project.Current, this.Uid, acAppInfoList);

                // For each new appliance whose Uid matches a saved previous entry with a non-empty
                // number, that saved number replaces the one SetAcZoneAppInfoNumber just assigned,
                // so a reselected unit keeps its number.
                foreach (ApplianceInfo acAppInfo in acAppInfoList)
                {
                    string number = Project.Current.ApplianceContainer.PrevAppInfos.Where(item => item.Uid == acAppInfo.Uid).
                        Select(item => item.Number).FirstOrDefault();

                    if (!string.IsNullOrEmpty(number))
                        acAppInfo.Number = number;
                }
                // Removing and then adding replaces any container entries for these appliances
                // with the new objects.
                Project.Current.ApplianceContainer.RemoveApplianceInfos(acAppInfoList);
                Project.Current.ApplianceContainer.AddApplianceInfos(acAppInfoList);
                AddApplianceInfos(zoneApplianceInfoList, acAppInfoList);

                // These four values form the baseline that IsMultiApplianceChanged compares
                // against on the next call; the heat load is read again here, after selection.
                this.PreAcInfoCount = zoneApplianceInfoList.Count();

                var acCapacity = ApplianceSelectionLogic.GetMultiIndoorNecessaryCapacityStabroCriteria(acZone, acZone.System);
                this.PreNecessaryCoolingCapacity = acCapacity.Cooling;
                this.PreNecessaryHeatingCapacity = acCapacity.Heating;
                this.PreAcIndoorCalcConditionMaxCapacity = this.System.IndoorCalcCondition.IsMaxCapacityLimit ? this.System.IndoorCalcCondition.MaxCapacity : null;

                // The result step reruns the required-capacity computation, then fills rated and
                // corrected capacities from the specs of the newly linked appliances.
                if (buildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                    this.SetMultiIndoorApplianceSelectionResultMakerCriteria(acZone, zoneApplianceInfoList);

                // Cleared only on this path; when no reselection happens, the flag is already
                // false.
                IsAcApplianceSelection = false;
            }
        }

        /// <summary>
        /// Under the maker-correction criterion it always reports a change, so that criterion
        /// reselects on every AcCalculation. Otherwise a change can be reported only when every
        /// entry has a MakerCatalog; if any entry lacks one, the result is false. The checks run in
        /// order and stop at the first hit: entry count, computed cooling or heating need, any
        /// entry's SelectionInfo differing from its PreSelectionInfo, and the max-capacity limit.
        /// </summary>
        private bool IsMultiApplianceChanged(AcZone acZone, IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList, ModelConstants.AcUnitSelectionCriterias acUnitSelectionCriteria)
        {
            if (acUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                return true;

            bool result = false;

            // setting change
            if (!zoneApplianceInfoList.Any(info => info.SelectionInfo.MakerCatalog == null))
            {
                // count change
                if (zoneApplianceInfoList.Count() != this.PreAcInfoCount)
                    result = true;

                // heatload change
                if (!result)
                {
                    var acCapacity = ApplianceSelectionLogic.GetMultiIndoorNecessaryCapacityStabroCriteria(acZone, acZone.System);
                    // Under lifted nullable comparison, a stored null differs from any computed
                    // non-null value.
                    if ((acCapacity.Cooling != this.PreNecessaryCoolingCapacity) ||
                        (acCapacity.Heating != this.PreNecessaryHeatingCapacity))
                        result = true;
                }

                // singel info change
                if (!result)
                {
                    foreach (var zoneApplianceInfo in zoneApplianceInfoList)
                    {
                        // PreSelectionInfo is set by AddApplianceInfos after each selection, and
                        // Equals decides what counts as a settings change for a single entry.
                        if (!zoneApplianceInfo.SelectionInfo.Equals(zoneApplianceInfo.PreSelectionInfo))
                        {
                            result = true;
                            break;
                        }
                    }
                }

                if (!result)
                {
                    // Same expression as the one stored at the end of MultiApplianceSelection, so
                    // turning the limit off or on, or changing its value, is seen as a change.
                    var maxCapacity = this.System.IndoorCalcCondition.IsMaxCapacityLimit ? this.System.IndoorCalcCondition.MaxCapacity : null;

                    if (maxCapacity != this.PreAcIndoorCalcConditionMaxCapacity)
                        result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Splits the zone's maximum loads evenly over the entries: with MaxLoadCooling 12 and
        /// three entries, each gets 4, and a missing load counts as 0. The list must be non-empty,
        /// since a count of 0 makes the decimal division throw DivideByZeroException. Each entry's
        /// heat load uses its appliance's Count, or 1 when no appliance is linked, and null is
        /// passed where the package path passes the outdoor unit capacity.
        /// </summary>
        private void SetMultiIndoorApplianceSelectionCapacityMakerCriteria(AcZone acZone, IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList)
        {
            var applianceCount = 1;
            var acZoneCount = zoneApplianceInfoList.Count();

            decimal coolingCapacity = acZone.LoadValue.MaxLoadCooling.GetValueOrDefault() / acZoneCount;
            decimal coolingCapacitySH = acZone.LoadValue.MaxLoadCoolingSH.GetValueOrDefault() / acZoneCount;
            decimal heatingCapacity = acZone.LoadValue.MaxLoadHeating.GetValueOrDefault() / acZoneCount;

            foreach (var item in zoneApplianceInfoList)
            {
                var count = (item.ApplianceInfo != null) ? item.ApplianceInfo.Count : applianceCount;
                item.AcIndoorUnitCapacity.SetHeatLoad(coolingCapacity, coolingCapacitySH, heatingCapacity, ConvertUtilities.ToInt(count));
                item.AcIndoorUnitCapacity.SetRequiredRatedCapacity(this.System.Correction.OutdoorAgeCoefficient, this.System.Correction.OutdoorCapacityCompensationsCoefficient, null);
            }
        }

        /// <summary>
        /// Recomputes required capacities first, then sets rated cooling and heating from each
        /// linked appliance's spec (missing spec values become 0, and an entry without an appliance
        /// gets 0) and derives corrected capacity from them.
        /// </summary>
        public void SetMultiIndoorApplianceSelectionResultMakerCriteria(AcZone acZone, IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList)
        {
            this.SetMultiIndoorApplianceSelectionCapacityMakerCriteria(acZone, zoneApplianceInfoList);

            foreach (var item in zoneApplianceInfoList)
            {
                if (item.ApplianceInfo != null)
                {
                    item.AcIndoorUnitCapacity.RatedCapacityCooling = item.ApplianceInfo.Spec.CoolingCapacity.GetValueOrDefault();
                    item.AcIndoorUnitCapacity.RatedCapacityHeating = item.ApplianceInfo.Spec.HeatingCapacity.GetValueOrDefault();
                }
                else
                {
                    item.AcIndoorUnitCapacity.RatedCapacityCooling = decimal.Zero;
                    item.AcIndoorUnitCapacity.RatedCapacityHeating = decimal.Zero;
                }
                item.AcIndoorUnitCapacity.SetCorrectedCapacity(this.System.Correction.OutdoorAgeCoefficient, this.System.Correction.OutdoorCapacityCompensationsCoefficient, null);
            }
        }

        /// <summary>
        /// When the system's IsUnitSeparate is off, both ref lists are left untouched. When it is
        /// on, entries whose IsAcAppliance is true keep their appliance as is. For any other entry,
        /// the appliance is set to Count 1 with AutoSelectionTarget 能力, and Count − 1 deep copies
        /// of it and of its zone entry are appended after it. Count 3 yields the original plus two
        /// copies, each with Count 1, because copying happens after the change.
        /// </summary>
        private void MultiIndoorUnitSeparate(ref IEnumerable<ApplianceInfo> acAppInfoList, ref IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList)
        {
            var applianceCount = 1;
            if (this.System.IndoorCalcCondition.IsUnitSeparate)
            {
                var infoList = new List<ApplianceInfo>();
                var zoneInfoList = new List<ZoneApplianceInfo>();
                // Appliances and entries are paired by index, so the two input lists must line up
                // position by position.
                for (var index = 0; index < acAppInfoList.Count(); index++)
                {
                    var acAppInfo = acAppInfoList.ElementAtOrDefault(index);
                    var zoneAppInfo = zoneApplianceInfoList.ElementAtOrDefault(index);
                    if (zoneAppInfo.IsAcAppliance)
                    {
                        infoList.Add(acAppInfo);
                        zoneInfoList.Add(zoneAppInfo);
                    }
                    else
                    {
                        var mod = acAppInfo.Count - applianceCount;
                        acAppInfo.AutoSelectionTarget = ModelConstants.AutoSelectionTargets.能力;
                        acAppInfo.Count = applianceCount;
                        infoList.Add(acAppInfo);
                        zoneInfoList.Add(zoneAppInfo);
                        // A Count of 1 or less gives no copies.
                        if (mod > 0)
                        {
                            for (int i = 0; i < mod; i++)
                            {
                                // Cloning runs with recording paused, and each copy gets a fresh
                                // Uid and its own cloned Spec.
                                Project.PauseRecord();
                                var newInfo = ((EntityBase)acAppInfo).DeepClone<ApplianceInfo>();
                                newInfo.Uid = Guid.NewGuid();
                                newInfo.Spec = ((EntityBase)acAppInfo.Spec).DeepClone<ApplianceSpec>();
                                var newZoneInfo = zoneAppInfo.DeepClone<ZoneApplianceInfo>();
                                Project.ResumeRecord();
                                infoList.Add(newInfo);
                                zoneInfoList.Add(newZoneInfo);
                            }
                        }
                    }
                }
                // Replacing the caller's lists through ref lets the rest of
                // MultiApplianceSelection number, update and link the expanded set.
                acAppInfoList = infoList;
                zoneApplianceInfoList = zoneInfoList;

                // Copied zone entries are not yet in Infos, so each missing one is inserted at its
                // list index; Infos is serialized and read by the next AcCalculation, so the
                // copies persist.
                for (int index = 0; index < zoneApplianceInfoList.Count(); index++)
                {
                    var zoneAppInfo = zoneApplianceInfoList.ElementAtOrDefault(index);
                    if (!this.Infos.Contains(zoneAppInfo))
                        this.Infos.Insert(index, zoneAppInfo);
                }
            }
        }

        /// <summary>
        /// In the package path, one selection covers both the system's outdoor unit and the zone's
        /// indoor unit: the outdoor result is stored on the system and the indoor result on this
        /// zone. Only the first entry's SelectionInfo is used, and in maker-criteria mode only the
        /// first entry is sized.
        /// </summary>
        private void PackageApplianceSelection(IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList, AcZone acZone)
        {
            var buildingInfo = Project.Current.BuildingInfo;
            var systemNumber = this.System.Number;
            UpdateAcApplianceNumber(zoneApplianceInfoList, systemNumber);

            // The same forcing rule as the multi path applies: a flag that is already true skips
            // the change check.
            if (!IsAcApplianceSelection && IsPackageApplianceSelection(zoneApplianceInfoList, buildingInfo.AcUnitSelectionCriteria))
                IsAcApplianceSelection = true;

            if (IsAcApplianceSelection)
            {
                ZoneApplianceInfo zoneAppInfo = zoneApplianceInfoList.FirstOrDefault();

                if (buildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                    this.SetPackageApplianceSelectionCapacityMakerCriteria(acZone, zoneApplianceInfoList, buildingInfo.PowerSupplyFrequency);

                // Replacement is skipped when every entry has an appliance and at least one of
                // them is a direct input; with any missing appliance, or with no direct input at
                // all, it proceeds.
                bool isManualSelection = zoneApplianceInfoList.Any(x => x.ApplianceInfo == null);
                bool isDirectInputsSelection = zoneApplianceInfoList.Any(x => x.ApplianceInfo != null && x.ApplianceInfo.IsDirectInput);

                if (isManualSelection || !isDirectInputsSelection)
                {
                    // The system's own outdoor appliances (those not marked as added) and the
                    // zone's indoor appliances are both saved to PrevAppInfos, each under its
                    // owner's uid, with recording paused around each save.
                    var acAppInfoList = this.System.OutdoorApplianceInfoList.Where(info => !info.IsAddedAppliance).ToList();
                    Project.Current.DoRecordServer.PauseRecord();
                    Project.Current.ApplianceContainer.SaveOldApplianceInfoToPrevAppInfos(acAppInfoList, this.SystemUid.GetValueOrDefault());

                    Project.Current.DoRecordServer.ResumeRecord();
                    var appInfos = zoneApplianceInfoList.Select(item => item.ApplianceInfo).ToList();
                    Project.Current.DoRecordServer.PauseRecord();
                    Project.Current.ApplianceContainer.SaveOldApplianceInfoToPrevAppInfos(appInfos, this.Uid);
                    Project.Current.DoRecordServer.ResumeRecord();

                    var selectionInfo = zoneApplianceInfoList.Select(item => item.SelectionInfo).FirstOrDefault();
                    var packageAcAppList = ApplianceSelectionLogic.GetPackageApplianceInfoList(this.System, selectionInfo, buildingInfo.PowerSupplyFrequency, buildingInfo.AcUnitSelectionCriteria);

                    // The condition reduces to a manual selection, or a result list in which every
                    // item has a non-empty Spec.Key; otherwise the existing appliances are kept
                    // and nothing is replaced.
                    if ((isManualSelection || (!isManualSelection && !packageAcAppList.Any(item => string.IsNullOrEmpty(item.Spec.Key)))))
                    {
                        // Results are split by SelectionInfoUid: those matching the system's
                        // OutdoorSelectionInfoUid are outdoor units and all others are indoor
                        // units; both are deferred Where queries over packageAcAppList.
                        var outdoorAcAppInfoList = packageAcAppList.Where(item => item.SelectionInfoUid == this.System.OutdoorSelectionInfoUid);
                        this.System.SetAppInfoNumber(outdoorAcAppInfoList);
                        ApplianceInfo.UpdateApplianceInfoList(Project.Current, this.SystemUid.GetValueOrDefault(), outdoorAcAppInfoList);

                        // The outdoor units replace earlier ones in both the project container and
                        // the system's outdoor list, and their uids are appended to
                        // OutdoorApplianceInfoUids.
                        Project.Current.ApplianceContainer.RemoveApplianceInfos(outdoorAcAppInfoList);
                        this.System.RemoveOutdoorApplianceInfoList(outdoorAcAppInfoList);
                        Project.Current.ApplianceContainer.AddApplianceInfos(outdoorAcAppInfoList);
                        this.System.OutdoorApplianceInfoUids.AddRange(outdoorAcAppInfoList.Select(info => info.Uid));

                        var indoorAcAppInfoList = packageAcAppList.Where(item => item.SelectionInfoUid != this.System.OutdoorSelectionInfoUid);
                        // set acZone number
                        this.SetAcZoneAppInfoNumber(indoorAcAppInfoList, zoneApplianceInfoList);
                        ApplianceInfo.UpdateApplianceInfoList(Project.Current, Uid, indoorAcAppInfoList);

                        // Runs over the whole package result, outdoor and indoor, after both have
                        // been numbered, so any unit that matches a saved previous entry by Uid
                        // gets its old number back.
                        foreach (ApplianceInfo acAppInfo in packageAcAppList)
                        {
                            string number = Project.Current.ApplianceContainer.PrevAppInfos.Where(item => item.Uid == acAppInfo.Uid).
                                Select(item => item.Number).FirstOrDefault();

                            if (!string.IsNullOrEmpty(number))
                                acAppInfo.Number = number;
                        }

                        Project.Current.ApplianceContainer.RemoveApplianceInfos(indoorAcAppInfoList);
                        Project.Current.ApplianceContainer.AddApplianceInfos(indoorAcAppInfoList);
                        AddApplianceInfos(zoneApplianceInfoList, indoorAcAppInfoList);
                    }
                }
                // Unlike the multi path, only the count is stored on this zone. The heat-load
                // baseline read by IsPackageApplianceSelection comes from
                // System.PreNecessaryCoolingCapacity and PreNecessaryHeatingCapacity, which this
                // method does not set directly. These steps run whenever reselection was decided,
                // even if replacement was skipped.
                this.PreAcInfoCount = zoneApplianceInfoList.Count();
                this.System.SaveSelectionInfo();

                if (buildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                    this.SetPackageApplianceSelectionResultMakerCriteria(zoneApplianceInfoList);

                IsAcApplianceSelection = false;
            }
        }

        /// <summary>
        /// Mirrors IsMultiApplianceChanged with fewer checks: the maker-correction criterion always
        /// reselects, any entry without a MakerCatalog gives false, and otherwise only the entry
        /// count and the package heat load are compared. Per-entry SelectionInfo changes and the
        /// max-capacity limit are not checked here.
        /// </summary>
        private bool IsPackageApplianceSelection(IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList, ModelConstants.AcUnitSelectionCriterias acUnitSelectionCriteria)
        {
            if (acUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                return true;

            bool result = false;

            // setting change
            if (!zoneApplianceInfoList.Any(info => info.SelectionInfo.MakerCatalog == null))
            {
                // count change
                if (zoneApplianceInfoList.Count() != this.PreAcInfoCount)
                    result = true;

                // heatload change
                if (!result)
                {
                    // The heat load comes from the system as a whole and is compared with the
                    // baseline kept on the system, not with this zone's Pre values.
                    var acCapacity = ApplianceSelectionLogic.GetPackageNecessaryCapacityStabroCriteria(this.System);
                    if ((acCapacity.Cooling != this.System.PreNecessaryCoolingCapacity) ||
                        (acCapacity.Heating != this.System.PreNecessaryHeatingCapacity))
                        result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns early on an empty list, which also keeps the load division below from dividing
        /// by zero. Loads are split by entry count as in the multi path, but only the first entry
        /// is sized.
        /// </summary>
        private void SetPackageApplianceSelectionCapacityMakerCriteria(AcZone acZone, IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList, ModelConstants.PowerSupplyFrequencys powerSupplyFrequency)
        {
            var applianceCount = 1;
            var acSystem = this.System;
            var zoneAppInfo = zoneApplianceInfoList.FirstOrDefault();

            if (zoneAppInfo == null) return;
            var acZoneCount = zoneApplianceInfoList.Count();
            decimal coolingCapacity = acZone.LoadValue.MaxLoadCooling.GetValueOrDefault() / acZoneCount;
            decimal coolingCapacitySH = acZone.LoadValue.MaxLoadCoolingSH.GetValueOrDefault() / acZoneCount;
            decimal heatingCapacity = acZone.LoadValue.MaxLoadHeating.GetValueOrDefault() / acZoneCount;

            // Starting unit counts: count1 comes from the system's first outdoor appliance not
            // marked as added, count2 from the first entry's appliance, each falling back to 1.
            var count1 = (acSystem.OutdoorApplianceInfoList.FirstOrDefault(info => !info.IsAddedAppliance) is { } acAppInfoList) ? acAppInfoList.Count : applianceCount;
            var count2 = (zoneAppInfo.ApplianceInfo != null) ? zoneAppInfo.ApplianceInfo.Count : applianceCount;

            // Unless the first entry is linked to a direct-input appliance, a package selection
            // under the 建築設備設計基準 criterion runs only to read unit counts; a count is taken from it
            // only when the matching result has a non-empty Spec.Key, otherwise the starting count
            // stays.
            if (zoneAppInfo.ApplianceInfo == null || (zoneAppInfo.ApplianceInfo != null && !zoneAppInfo.ApplianceInfo.IsDirectInput))
            {
                // Whether system appliance was selected by package
                var packageApplianceInfoList = ApplianceSelectionLogic.GetPackageApplianceInfoList(this.System, zoneAppInfo.SelectionInfo, powerSupplyFrequency, ModelConstants.AcUnitSelectionCriterias.建築設備設計基準);
                var appInfo1 = packageApplianceInfoList.FirstOrDefault(item => item.SelectionInfoUid == this.System.OutdoorSelectionInfoUid);
                if (appInfo1 != null && !string.IsNullOrEmpty(appInfo1.Spec.Key)) count1 = appInfo1.Count;

                // Whether single appliance was selected by package
                var appInfo2 = packageApplianceInfoList.FirstOrDefault(item => item.SelectionInfoUid != this.System.OutdoorSelectionInfoUid);
                if (appInfo2 != null && !string.IsNullOrEmpty(appInfo2.Spec.Key)) count2 = appInfo2.Count;

            }

            // Required rated capacity here includes the system's outdoor unit capacity, and rated
            // capacity is then set equal to the required one before corrected capacity is derived.
            zoneAppInfo.AcIndoorUnitCapacity.SetHeatLoad(coolingCapacity, coolingCapacitySH, heatingCapacity, ConvertUtilities.ToInt(count2));
            zoneAppInfo.AcIndoorUnitCapacity.SetRequiredRatedCapacity(acSystem.Correction.OutdoorAgeCoefficient, acSystem.Correction.OutdoorCapacityCompensationsCoefficient, acSystem.AcOutdoorUnitCapacity);
            zoneAppInfo.AcIndoorUnitCapacity.RatedCapacityCooling = zoneAppInfo.AcIndoorUnitCapacity.RequiredRatedCapacityCooling;
            zoneAppInfo.AcIndoorUnitCapacity.RatedCapacityHeating = zoneAppInfo.AcIndoorUnitCapacity.RequiredRatedCapacityHeating;
            zoneAppInfo.AcIndoorUnitCapacity.SetCorrectedCapacity(acSystem.Correction.OutdoorAgeCoefficient, acSystem.Correction.OutdoorCapacityCompensationsCoefficient, acSystem.AcOutdoorUnitCapacity);
            // System totals are refreshed from all entries after the first entry is sized, and the
            // outdoor unit's required capacity comes last because it takes those totals, count1
            // and the first entry's capacity as inputs.
            acSystem.AcIndoorUnitCapacityTotal.OutdoorAirUnitCapacities = AcOutdoorAirUnitCapacity.GetItems(acSystem, Project.Current);
            IEnumerable<AcIndoorUnitCapacity> acIndoorUnitCapacities = zoneApplianceInfoList.Select(info => info.AcIndoorUnitCapacity);
            acSystem.AcIndoorUnitCapacityTotal.SetMaxRequiredDistributionRate(acIndoorUnitCapacities);
            acSystem.AcIndoorUnitCapacityTotal.SetRatedCapacityTotal(acIndoorUnitCapacities);
            acSystem.AcIndoorUnitCapacityTotal.SetCorrectedCapacityTotal(acIndoorUnitCapacities);

            AcIndoorUnitCapacity firstAcIndoorUnitCapacity = zoneApplianceInfoList.FirstOrDefault()?.AcIndoorUnitCapacity;
            acSystem.AcOutdoorUnitCapacity.SetRequiredRatedCapacity(acSystem.Correction.OutdoorAgeCoefficient, acSystem.Correction.OutdoorCapacityCompensationsCoefficient, ConvertUtilities.ToInt(count1), acSystem.AcIndoorUnitCapacityTotal, firstAcIndoorUnitCapacity);
        }

        public void SetPackageApplianceSelectionResultMakerCriteria(IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList)
        {
            // Only the first entry's capacity is passed on, or null for an empty list; other
            // entries take no part.
            var firstAcIndoorUnitCapacity = zoneApplianceInfoList.FirstOrDefault()?.AcIndoorUnitCapacity;
            this.System.SetOutdoorApplianceSelectionResultMakerCriteria(firstAcIndoorUnitCapacity);
        }

        /// <summary>
        /// Rewrites appliance numbers whose prefix is the old system number recorded in PreNumber.
        /// With PreNumber "A1" and system number "B2", "A1-3" becomes "B2-3", "A1" becomes "B2",
        /// and "X-5" stays. The hyphen in the search keeps "A10-1" from matching. PreNumber is then
        /// set to the system number, so a number is rewritten at most once per renumbering.
        /// </summary>
        private static void UpdateAcApplianceNumber(IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList, string systemNumber)
        {
            // The null-conditional chain skips null entries, entries without an appliance and
            // appliances with a blank number.
            foreach (var item in zoneApplianceInfoList.Where(app => !string.IsNullOrWhiteSpace(app?.ApplianceInfo?.Number)))
            {
                var applianceInfo = item.ApplianceInfo;
                if (applianceInfo.PreNumber != systemNumber)
                {
                    var preNumber = applianceInfo.PreNumber;
                    var mPos = applianceInfo.Number.IndexOf(preNumber + "-");
                    var num = "";
                    if (mPos == 0)
                    {
                        num = applianceInfo.Number.Substring(0, preNumber.Length);
                    }
                    else
                    {
                        num = applianceInfo.Number;
                    }
                    if (num == preNumber)
                    {
                        if (applianceInfo.Number.Length > preNumber.Length)
                        {
                            var str = applianceInfo.Number.Substring(preNumber.Length);
                            applianceInfo.Number = systemNumber + str;
                        }
                        else
                        {
                            applianceInfo.Number = systemNumber;
                        }
                    }

                    applianceInfo.PreNumber = systemNumber;
                }
            }
        }

        /// <summary>
        /// Links entries to appliances by index over the appliance count, so the entry list must be
        /// at least as long and in the same order. PreSelectionInfo is copied here because
        /// IsMultiApplianceChanged compares each entry's SelectionInfo against it on the next run.
        /// </summary>
        private static void AddApplianceInfos(IEnumerable<ZoneApplianceInfo> zoneApplianceInfos, IEnumerable<ApplianceInfo> applianceInfos)
        {
            for (var index = 0; index < applianceInfos.Count(); index++)
            {
                var zoneAppInfo = zoneApplianceInfos.ElementAtOrDefault(index);
                var applianceInfo = applianceInfos.ElementAtOrDefault(index);
                zoneAppInfo.ApplianceInfoUid = applianceInfo.Uid;
                zoneAppInfo.PreSelectionInfo = zoneAppInfo.SelectionInfo;     // first set neccessary, do not delete
            }
        }

        /// <summary>
        /// Numbers new appliances by position against the entries. An entry that already holds an
        /// AC appliance passes its current number on, so reselection keeps that number. Any other
        /// entry gets a number from GetApplianceInfoMissingNumber over the system's existing indoor
        /// AC appliances, with the system number as prefix.
        /// </summary>
        private void SetAcZoneAppInfoNumber(IEnumerable<ApplianceInfo> acAppInfoList, IEnumerable<ZoneApplianceInfo> selectionZoneAppList)
        {
            var indoorInfos = ApplianceContainer.GetApplianceInfos(Project.Current, this.System, false).Where(info => info.IsAcAppliance).ToList();

            for (int i = 0; i < acAppInfoList.Count(); i++)
            {
                ApplianceInfo acAppInfo = acAppInfoList.ElementAtOrDefault(i);
                var selectionZoneApp = selectionZoneAppList.ElementAtOrDefault(i);
                if (selectionZoneApp.IsAcAppliance)
                {
                    acAppInfo.Number = selectionZoneApp.ApplianceInfo.Number;                 // chage selection info keep the number
                }
                else
                {
                    acAppInfo.Number = GetApplianceInfoMissingNumber(indoorInfos, this.System.Number);
                    // Adding the just-numbered appliance makes its number count as taken when the
                    // next new appliance is numbered in this loop.
                    indoorInfos.Add(acAppInfo);
                }
                // PreNumber records the system number the appliance was numbered under;
                // UpdateAcApplianceNumber compares against it to detect a later renumbering of the
                // system.
                acAppInfo.PreNumber = this.System.Number;    // first set neccessary, do not delete
            }
        }

        /// <summary>
        /// Get zoneappliance info list
        /// </summary>
        /// <param name="project"></param>
        /// <param name="zoneUid"></param>
        /// <returns></returns>
        public static IEnumerable<ZoneApplianceInfo> GetZoneApplianceInfoList(Project project, Guid zoneUid)
        {
            // This deferred query flattens the Infos of every ZoneApps item whose Uid equals
            // zoneUid and yields nothing if none matches; it reads the container again each time
            // it is enumerated.
            var query = from zoneApp in project.ApplianceContainer.ZoneApps
                        where zoneApp.Uid == zoneUid
                        from info in zoneApp.Infos
                        select info;
            return query;
        }

        /// <summary>
        /// Clear cache
        /// </summary>
        public void ClearCache()
        {
        }
        /// <summary>
        /// Calculation
        /// </summary>
        public void AcCalculation()
        {
            // The filter is deferred, so each later Any, Count or ElementAtOrDefault re-runs it
            // over the current Infos; entries that are null or have no SelectionInfo never reach
            // selection.
            IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList = this.Infos.Where(info => info is not null && info.SelectionInfo is not null);

            if (zoneApplianceInfoList.Any() == false)
            {
                // Resetting the count to 0 makes the next non-empty run see a count change in
                // either change check.
                this.PreAcInfoCount = 0; // the system has no zone
                return;
            }

            // A null type means System did not resolve; in that case nothing is selected and the
            // Pre values are left unchanged.
            if (this.IsOutdoorApplianceMultiType != null)
            {
                // The zone is looked up by this entity's own Uid, so a ZoneAppliance shares its
                // Uid with its AcZone; if no zone is found, nothing runs.
                AcZone acZone = Project.Current.AcContainer.Zones.TryItem(this.Uid);
                if (acZone == null) return;
                if ((bool)this.IsOutdoorApplianceMultiType)
                {
                    this.MultiApplianceSelection(zoneApplianceInfoList, acZone);
                }
                else
                {
                    this.PackageApplianceSelection(zoneApplianceInfoList, acZone);
                }
            }

            return;
        }
    }
}
