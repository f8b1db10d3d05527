/*
 * Models one air-conditioning system of the current project: its number, name, outdoor-unit floor,
 * selected outdoor unit type and the uids of the outdoor appliance infos chosen for it. Most
 * persisted scalar setters go through DoRecordServer.SetNewValue with the new value, the current
 * value and a setter, so each change passes through the record server rather than being assigned
 * directly. AcCalculation runs outdoor-unit selection: it compares the current selection info,
 * system load and capacity ratio against the Pre* snapshot, replaces the system's outdoor
 * appliance infos when selection is needed, and then takes a new snapshot with SaveSelectionInfo.
 * Under the メーカー補正係数基準 criterion, capacities are built in a fixed order: indoor totals, then the
 * required outdoor rated capacity, then the corrected outdoor capacity, which is finally
 * distributed back to each indoor and outdoor-air unit.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;

#endregion

namespace Belnedex.Seacd.Model
{
    #region AcSystem

    /// <summary>
    /// The Uid used throughout as a lookup key into the project's containers comes from
    /// EntityUidBase.
    /// </summary>
    [DataContract]
    public class AcSystem : EntityUidBase
    {
        /// <summary>
        /// Used by SetDefaultName both to pick out existing default-style names and as the prefix
        /// of the generated name.
        /// </summary>
        private const string PrefixName = "系統 ";

        private Guid outdoorFloorUid;
        private string number;
        private string name;
        /// <summary>
        /// The Pre* fields hold the values saved by SaveSelectionInfo at the last selection;
        /// IsApplianceChanged compares current values against them to decide whether selection must
        /// run again.
        /// </summary>
        private decimal? preNecessaryCoolingCapacity;
        private decimal? preNecessaryHeatingCapacity;
        private Guid outdoorSelectionInfoUid;
        private Guid preOutdoorSelectionInfoUid;
        private bool canSystemMemoInput;
        private string systemMemo;
        private decimal? preOutdoorApplianceCapacityRatio;
        private AcSystemCorrection correction;

        #region 初期化

        /// <summary>
        /// A non-blank system needs Project.Current to have at least one floor, because
        /// SetOutdoorFloorUid reads floor.Uid from the fallback floor. Blank systems skip both
        /// default-name and default-floor assignment.
        /// </summary>
        public AcSystem(bool isBlank = false)
        {
            // Initialize ignores its context argument, so a default StreamingContext is passed
            // here.
            Initialize(default(StreamingContext));
            IsBlank = isBlank;
            if (!IsBlank)
            {
                SetDefaultName();
                SetOutdoorFloorUid();
            }
        }

        /// <summary>
        /// Each child object is created only when it is null. Called after deserialization, this
        /// keeps members read from the stream and fills only those that were absent.
        /// </summary>
        private void Initialize(StreamingContext context)
        {
            if (OutdoorApplianceInfoUids == null)
            {
                OutdoorApplianceInfoUids = new DoRecordList<Guid>();
            }
            if (OutdoorCalcCondition == null)
            {
                OutdoorCalcCondition = new AcOutdoorCalcCondition();
            }
            if (IndoorCalcCondition == null)
            {
                IndoorCalcCondition = new AcIndoorCalcCondition();
            }
            if (Correction == null)
            {
                Correction = new AcSystemCorrection();
            }
            if (AcOutdoorUnitCapacity == null)
            {
                AcOutdoorUnitCapacity = new AcOutdoorUnitCapacity();
            }
            if (AcIndoorUnitCapacityTotal == null)
            {
                AcIndoorUnitCapacityTotal = new AcIndoorUnitCapacityTotal();
            }
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
        }

        /// <summary>
        /// The data-contract serializer does not run constructors, so members missing from the
        /// stream start as null. AcIndoorUnitCapacityTotal is not a DataMember, so it is always
        /// recreated empty here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Initialize(context);
            // Re-links the correction to its owning system so that it can reach this instance
            // after loading.
            Correction.System = this;
        }

        #endregion

        #region プロパティ（保存対象）

        [DataMember]
        public Guid OutdoorFloorUid
        {
            get { return outdoorFloorUid; }
            set
            {
                // The same lambda is passed as both setters, so applying and reverting a recorded
                // change each just assign the stored value to the field.
                Action<Guid> setter = obj => { outdoorFloorUid = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, outdoorFloorUid, setter, setter));
            }
        }

        [DataMember]
        public string Number
        {
            get { return number; }
            set
            {
                Action<string> setter = obj => { number = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, number, setter, setter));
            }
        }

        [DataMember]
        public string Name
        {
            get { return name; }
            set
            {
                Action<string> setter = obj => { name = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, name, setter, setter));
            }
        }

        [DataMember]
        public decimal? PreNecessaryCoolingCapacity
        {
            get { return preNecessaryCoolingCapacity; }
            set
            {
                Action<decimal?> setter = obj => { preNecessaryCoolingCapacity = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, preNecessaryCoolingCapacity, setter, setter));
            }
        }

        [DataMember]
        public decimal? PreNecessaryHeatingCapacity
        {
            get { return preNecessaryHeatingCapacity; }
            set
            {
                Action<decimal?> setter = obj => { preNecessaryHeatingCapacity = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, preNecessaryHeatingCapacity, setter, setter));
            }
        }

        [DataMember]
        public Guid OutdoorSelectionInfoUid
        {
            get { return outdoorSelectionInfoUid; }
            set
            {
                Action<Guid> setter = obj => { outdoorSelectionInfoUid = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, outdoorSelectionInfoUid, setter, setter));
            }
        }

        /// <summary>
        /// Private, but still serialized; it is written through the PreOutdoorSelectionInfo
        /// property.
        /// </summary>
        [DataMember]
        private Guid PreOutdoorSelectionInfoUid
        {
            get { return preOutdoorSelectionInfoUid; }
            set
            {
                Action<Guid> setter = obj => { preOutdoorSelectionInfoUid = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, preOutdoorSelectionInfoUid, setter, setter));
            }
        }

        /// <summary>
        /// The list instance is assigned only in Initialize and otherwise only mutated. Its uids
        /// are resolved through OutdoorApplianceInfoList.
        /// </summary>
        [DataMember]
        public DoRecordList<Guid> OutdoorApplianceInfoUids { get; private set; }

        [DataMember]
        public AcOutdoorCalcCondition OutdoorCalcCondition { get; private set; }

        [DataMember]
        public AcIndoorCalcCondition IndoorCalcCondition { get; private set; }

        [DataMember]
        public AcSystemCorrection Correction
        {
            get { return correction; }
            // Every assignment, including the one made by the serializer, sets the back-reference
            // to this system when the value is non-null.
            private set
            {
                correction = value;
                if (correction != null)
                {
                    correction.System = this;
                }
            }
        }

        [DataMember]
        public bool CanSystemMemoInput
        {
            get { return canSystemMemoInput; }
            set
            {
                Action<bool> setter = obj => { canSystemMemoInput = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, canSystemMemoInput, setter, setter));
            }
        }

        [DataMember]
        public string SystemMemo
        {
            get { return systemMemo; }
            set
            {
                Action<string> setter = obj => { systemMemo = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, systemMemo, setter, setter));
            }
        }

        [DataMember]
        public decimal? PreOutdoorApplianceCapacityRatio
        {
            get { return preOutdoorApplianceCapacityRatio; }
            set
            {
                Action<decimal?> setter = obj => { preOutdoorApplianceCapacityRatio = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, preOutdoorApplianceCapacityRatio, setter, setter));
            }
        }

        [DataMember]
        public AcOutdoorUnitCapacity AcOutdoorUnitCapacity { get; private set; }

        #endregion

        #region プロパティ

        /// <summary>
        /// Not persisted. Its outdoor-air capacities and totals are filled only by
        /// SetMultiOutdoorApplianceSelectionCapacityMakerCriteria.
        /// </summary>
        public AcIndoorUnitCapacityTotal AcIndoorUnitCapacityTotal { get; private set; }

        /// <summary>
        /// Returns null when there is no current project or when the uid matches no floor.
        /// </summary>
        public Floor OutdoorFloor
        {
            get
            {
                Floor floor = null;
                if (Project.IsCurrent)
                {
                    floor = Project.Current.FloorContainer.Items.TryItem(OutdoorFloorUid);
                }
                return floor;
            }
        }

        /// <summary>
        /// Returns the part before the first hyphen: "A-3" gives "A" and "A-3-1" gives "A". A
        /// number with no hyphen, or one that starts with a hyphen ("-3", index 0), is returned
        /// unchanged.
        /// </summary>
        public string Number1
        {
            get
            {
                string result = Number;
                if (result != null)
                {
                    int index = result.IndexOf("-");
                    if (index >= 1)
                    {
                        result = result.Substring(0, index);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the part after the first hyphen: "A-3" gives "3" and "A-3-1" gives "3-1". With
        /// no hyphen, or a trailing one as in "A-", the result is null.
        /// </summary>
        public string Number2
        {
            get
            {
                string result = null;
                if (Number != null)
                {
                    int index = Number.IndexOf("-");
                    if (index >= 0 && index < Number.Length - 1)
                    {
                        result = Number.Substring(index + 1, Number.Length - index - 1);
                    }
                }
                return result;
            }
        }

        public ApplianceSelectionInfo OutdoorSelectionInfo
        {
            get
            {
                ApplianceSelectionInfo info = null;
                if (Project.IsCurrent)
                {
                    info = Project.Current.ApplianceContainer.SelectionInfos.TryItem(OutdoorSelectionInfoUid);
                }
                return info;
            }
            set
            {
                // Assigning null stores the empty Guid.
                OutdoorSelectionInfoUid = value == null ? default(Guid) : value.Uid;
            }
        }

        /// <summary>
        /// Tri-state result: true for a multi-type category, false for a package-type category, and
        /// null when there is no selection info or the category is neither.
        /// </summary>
        public bool? IsOutdoorApplianceMultiType
        {
            get
            {
                bool? result = null;
                if (OutdoorSelectionInfo != null)
                {
                    if (ApplianceGroup.IsMultiType(OutdoorSelectionInfo.Group.EqCategoryCode))
                    {
                        result = true;
                    }
                    else if (ApplianceGroup.IsPackageType(OutdoorSelectionInfo.Group.EqCategoryCode))
                    {
                        result = false;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The negation of IsOutdoorApplianceMultiType, keeping null as null.
        /// </summary>
        public bool? IsOutdoorAppliancePackageType
        {
            get
            {
                bool? result = null;
                if (IsOutdoorApplianceMultiType.HasValue)
                {
                    result = !IsOutdoorApplianceMultiType.GetValueOrDefault();
                }
                return result;
            }
        }

        public ApplianceSelectionInfo PreOutdoorSelectionInfo
        {
            get
            {
                ApplianceSelectionInfo info = null;
                if (Project.IsCurrent)
                {
                    info = Project.Current.ApplianceContainer.SelectionInfos.TryItem(PreOutdoorSelectionInfoUid);
                }
                return info;
            }
            set
            {
                PreOutdoorSelectionInfoUid = value == null ? default(Guid) : value.Uid;
            }
        }

        /// <summary>
        /// Resolves each uid against the project's AppInfos in list order, skipping uids that no
        /// longer resolve. Unlike the properties above, it reads Project.Current without checking
        /// IsCurrent.
        /// </summary>
        public IReadOnlyList<ApplianceInfo> OutdoorApplianceInfoList
        {
            get
            {
                var list = new List<ApplianceInfo>();
                foreach (Guid uid in OutdoorApplianceInfoUids)
                {
                    ApplianceInfo info = Project.Current.ApplianceContainer.AppInfos.TryItem(uid);
                    if (info != null)
                    {
                        list.Add(info);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// The load is keyed by this system's Uid; returns null when the container has no entry for
        /// it.
        /// </summary>
        public AcSystemLoad SystemLoad
        {
            get
            {
                AcSystemLoad load = null;
                if (Project.Current.AcContainer.SystemLoads.Contains(Uid))
                {
                    load = Project.Current.AcContainer.SystemLoads[Uid];
                }
                return load;
            }
        }

        /// <summary>
        /// When true, OutdoorAppliancesSelection reselects units even if nothing has changed. It is
        /// cleared at the end of every selection run.
        /// </summary>
        public bool IsApplianceSelection { get; set; }

        /// <summary>
        /// Sums the capacity times count of AC and added-AC appliances. Under the maker criterion
        /// it also adds the outdoor-air unit heat loads from AcIndoorUnitCapacityTotal, which are
        /// empty until the maker-criteria capacity setup has run.
        /// </summary>
        public AcCapacity TotalIndoorCapacity
        {
            get
            {
                if (Project.Current.BuildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                {
                    IEnumerable<ApplianceInfo> infos = ApplianceContainer.GetApplianceInfos(Project.Current, this, false)
                        .Where(x => x.IsAcAppliance || x.IsAcAddedAppliance);
                    AcCapacity total = GetTotalCapacity(infos);

                    // 外気処理ユニットの熱負荷を加算
                    IEnumerable<AcOutdoorAirUnitCapacity> outdoorAirCapacities = AcIndoorUnitCapacityTotal.OutdoorAirUnitCapacities;
                    if (outdoorAirCapacities != null)
                    {
                        total.Cooling = total.Cooling + outdoorAirCapacities.Sum(item => item.HeatLoadCooling);
                        total.Heating = total.Heating + outdoorAirCapacities.Sum(item => item.HeatLoadHeating);
                    }
                    return total;
                }

                IEnumerable<ApplianceInfo> appInfos = ApplianceContainer.GetApplianceInfos(Project.Current, this, false)
                    .Where(x => x.IsAcAppliance || x.IsAcAddedAppliance);
                return GetTotalCapacity(appInfos);
            }
        }

        /// <summary>
        /// Non-null only for a multi-type system that has indoor appliances. Package type or
        /// unknown type both yield null.
        /// </summary>
        public decimal? OutdoorApplianceCapacityRatio
        {
            get
            {
                decimal? ratio = null;
                if (IsOutdoorApplianceMultiType.GetValueOrDefault() && ApplianceContainer.AcIndoorApplianceExists(Project.Current, this))
                {
                    AcCapacity totalCapacity = TotalIndoorCapacity;
                    // The first non-added outdoor unit is taken as the main unit. If no such unit
                    // exists, the count is passed as zero and the ratio is null.
                    ApplianceInfo outdoorInfo = OutdoorApplianceInfoList.FirstOrDefault(info => !info.IsAddedAppliance);
                    ratio = CalcOutdoorApplianceCapacityRatio(totalCapacity.Cooling, outdoorInfo?.Spec.CoolingCapacity, (outdoorInfo?.Count).GetValueOrDefault());
                }
                return ratio;
            }
        }

        public bool IsBlank { get; private set; }

        /// <summary>
        /// The 1-based position of this system in the project's system list, as text. Null for a
        /// blank system or one not yet in the container.
        /// </summary>
        public string SystemNo
        {
            get
            {
                string result = null;
                if (!IsBlank)
                {
                    AcSystem system = Project.Current.AcContainer.Systems.TryItem(Uid);
                    if (system != null)
                    {
                        result = (Project.Current.AcContainer.Systems.IndexOf(system) + 1).ToString();
                    }
                }
                return result;
            }
        }

        #endregion

        #region 室外機選定

        /// <summary>
        /// Selection order matters: save the old main units, drop the saved units if the selection
        /// info changed, reselect for multi-type systems, then take a new snapshot.
        /// </summary>
        private void OutdoorAppliancesSelection()
        {
            // Only main units, not added ones, are saved before anything is replaced.
            List<ApplianceInfo> oldInfos = OutdoorApplianceInfoList.Where(info => !info.IsAddedAppliance).ToList();

            // The save is made while recording is paused, so this bookkeeping is not recorded
            // alongside the user's changes.
            Project.Current.DoRecordServer.PauseRecord();
            Project.Current.ApplianceContainer.SaveOldApplianceInfoToPrevAppInfos(oldInfos, Uid);
            Project.Current.DoRecordServer.ResumeRecord();

            // When the selected unit type differs from the snapshot, the units saved under this
            // system's Uid are removed from both the container and this system's uid list.
            if (HasSelectionInfoChanged())
            {
                IEnumerable<ApplianceInfo> prevInfos = Project.Current.ApplianceContainer.PrevAppInfos
                    .Where(info => info.Tag is ApplianceInfo.ApplianceInfoTag && ((ApplianceInfo.ApplianceInfoTag)info.Tag).Uid == Uid);
                Project.Current.ApplianceContainer.RemoveApplianceInfos(prevInfos);
                RemoveOutdoorApplianceInfoList(prevInfos);
            }

            // Only multi-type systems are reselected here; for package or unknown types only the
            // flag reset below happens.
            if (IsOutdoorApplianceMultiType.GetValueOrDefault())
            {
                BuildingInfo buildingInfo = Project.Current.BuildingInfo;
                if (!IsApplianceSelection && IsApplianceChanged(buildingInfo.AcUnitSelectionCriteria))
                {
                    IsApplianceSelection = true;
                }

                if (IsApplianceSelection)
                {
                    if (buildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                    {
                        SetMultiOutdoorApplianceSelectionCapacityMakerCriteria();
                    }

                    // New infos get this system's number and are updated before being added. They
                    // are first removed from the container and the uid list, so the following adds
                    // do not produce duplicates.
                    IEnumerable<ApplianceInfo> newInfos = ApplianceSelectionLogic.GetOutdoorApplianceInfos(this, buildingInfo.PowerSupplyFrequency, buildingInfo.AcUnitSelectionCriteria);
                    SetAppInfoNumber(newInfos);
                    ApplianceInfo.UpdateApplianceInfoList(Project.Current, Uid, newInfos);
                    Project.Current.ApplianceContainer.RemoveApplianceInfos(newInfos);
                    RemoveOutdoorApplianceInfoList(newInfos);
                    Project.Current.ApplianceContainer.AddApplianceInfos(newInfos);
                    OutdoorApplianceInfoUids.AddRange(newInfos.Select(info => info.Uid));
                    // The snapshot is taken after the new units are in the list, so the ratio
                    // saved reflects the new selection.
                    SaveSelectionInfo();

                    if (buildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                    {
                        // Runs after the new uids are added, because it reads the main unit from
                        // OutdoorApplianceInfoList.
                        SetOutdoorApplianceSelectionResultMakerCriteria(null);
                    }
                }
            }

            // Reset even when no selection ran, so a forced selection applies to one run only.
            IsApplianceSelection = false;
        }

        /// <summary>
        /// True only when the current selection info has a maker catalog and differs from the
        /// snapshot. A null selection info or a missing catalog gives false.
        /// </summary>
        private bool HasSelectionInfoChanged()
        {
            bool isChanged = false;
            if (OutdoorSelectionInfo?.MakerCatalog != null && !OutdoorSelectionInfo.Equals(PreOutdoorSelectionInfo))
            {
                isChanged = true;
            }
            return isChanged;
        }

        /// <summary>
        /// The maker criterion always reports a change. Otherwise the checks run in order:
        /// selection info, then necessary loads (skipped when there is no SystemLoad), then the
        /// capacity ratio. In the nullable comparisons, null against a value counts as a change,
        /// while null against null does not.
        /// </summary>
        private bool IsApplianceChanged(ModelConstants.AcUnitSelectionCriterias acUnitSelectionCriteria)
        {
            if (acUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
            {
                return true;
            }

            bool isChanged = false;
            if (HasSelectionInfoChanged())
            {
                isChanged = true;
            }

            if (!isChanged && SystemLoad != null)
            {
                if (SystemLoad.NecessaryCoolingCapacity != PreNecessaryCoolingCapacity
                    || SystemLoad.NecessaryHeatingCapacity != PreNecessaryHeatingCapacity)
                {
                    isChanged = true;
                }
            }

            if (!isChanged)
            {
                if (OutdoorApplianceCapacityRatio != PreOutdoorApplianceCapacityRatio)
                {
                    isChanged = true;
                }
            }

            return isChanged;
        }

        /// <summary>
        /// Gives each info this system's Number, which may be null.
        /// </summary>
        public void SetAppInfoNumber(IEnumerable<ApplianceInfo> appInfoList)
        {
            foreach (ApplianceInfo info in appInfoList)
            {
                info.Number = Number;
            }
        }

        /// <summary>
        /// Removes each info's uid from this system's list; the infos themselves stay in the
        /// project container.
        /// </summary>
        public void RemoveOutdoorApplianceInfoList(IEnumerable<ApplianceInfo> appInfoList)
        {
            foreach (ApplianceInfo info in appInfoList)
            {
                OutdoorApplianceInfoUids.Remove(info.Uid);
            }
        }

        /// <summary>
        /// For non-package types, including an unknown type, SystemLoad must exist, because its
        /// values are read without a null check.
        /// </summary>
        public void SaveSelectionInfo()
        {
            PreOutdoorSelectionInfo = OutdoorSelectionInfo;
            if (IsOutdoorAppliancePackageType.GetValueOrDefault())
            {
                AcCapacity capacity = ApplianceSelectionLogic.GetPackageNecessaryCapacityStabroCriteria(this);
                PreNecessaryCoolingCapacity = capacity.Cooling;
                PreNecessaryHeatingCapacity = capacity.Heating;
            }
            else
            {
                PreNecessaryCoolingCapacity = SystemLoad.NecessaryCoolingCapacity;
                PreNecessaryHeatingCapacity = SystemLoad.NecessaryHeatingCapacity;
            }
            PreOutdoorApplianceCapacityRatio = OutdoorApplianceCapacityRatio;
        }

        /// <summary>
        /// Outdoor-air capacities are set first, because the indoor totals and required rated
        /// capacity below are computed into the same AcIndoorUnitCapacityTotal.
        /// </summary>
        private void SetMultiOutdoorApplianceSelectionCapacityMakerCriteria()
        {
            AcIndoorUnitCapacityTotal.OutdoorAirUnitCapacities = AcOutdoorAirUnitCapacity.GetItems(this, Project.Current);

            // Takes the indoor capacities of zone appliances assigned to this system, excluding
            // added AC appliances and infos that have no capacity object.
            IEnumerable<AcIndoorUnitCapacity> indoorCapacities = Project.Current.ApplianceContainer.ZoneApps
                .Where(item => item.SystemUid.HasValue && item.SystemUid.GetValueOrDefault() == Uid)
                .SelectMany(item => item.Infos)
                .Where(info => !info.IsAcAddedAppliance && info.AcIndoorUnitCapacity != null)
                .Select(info => info.AcIndoorUnitCapacity);

            AcIndoorUnitCapacityTotal.SetMaxRequiredDistributionRate(indoorCapacities);
            AcIndoorUnitCapacityTotal.SetRatedCapacityTotal(indoorCapacities);
            AcIndoorUnitCapacityTotal.SetCorrectedCapacityTotal(indoorCapacities);

            ApplianceInfo outdoorInfo = OutdoorApplianceInfoList.FirstOrDefault(info => !info.IsAddedAppliance);
            // The count stays 1 unless the main outdoor unit was entered directly, in which case
            // its own count is used.
            int count = 1;
            if (outdoorInfo != null && outdoorInfo.IsDirectInput)
            {
                count = ConvertUtilities.ToInt((object)outdoorInfo.Count);
            }

            AcOutdoorUnitCapacity.SetRequiredRatedCapacity(Correction.OutdoorAgeCoefficient, Correction.OutdoorCapacityCompensationsCoefficient, count, AcIndoorUnitCapacityTotal, null);
        }

        /// <summary>
        /// The count is the main unit's Count, or 1 when there is no main unit. Rated capacities
        /// come from its spec, with 0 when the unit or the value is missing, and the corrected
        /// capacity is then distributed to every indoor and outdoor-air unit of this system.
        /// </summary>
        public void SetOutdoorApplianceSelectionResultMakerCriteria(AcIndoorUnitCapacity acIndoorUnitCapacity = null)
        {
            const int defaultCount = 1;
            ApplianceInfo outdoorInfo = OutdoorApplianceInfoList.FirstOrDefault(info => !info.IsAddedAppliance);
            int count = ConvertUtilities.ToInt((object)(outdoorInfo != null ? outdoorInfo.Count : (decimal?)defaultCount));

            AcOutdoorUnitCapacity.SetRequiredRatedCapacity(Correction.OutdoorAgeCoefficient, Correction.OutdoorCapacityCompensationsCoefficient, count, AcIndoorUnitCapacityTotal, null);
            AcOutdoorUnitCapacity.RatedCapacityCooling = outdoorInfo != null ? outdoorInfo.Spec.CoolingCapacity.GetValueOrDefault() : decimal.Zero;
            AcOutdoorUnitCapacity.RatedCapacityHeating = outdoorInfo != null ? outdoorInfo.Spec.HeatingCapacity.GetValueOrDefault() : decimal.Zero;
            // The corrected capacity needs the rated values that were just assigned, so this call
            // must come after them.
            AcOutdoorUnitCapacity.SetCorrectedCapacity(Correction.OutdoorAgeCoefficient, Correction.OutdoorCapacityCompensationsCoefficient, acIndoorUnitCapacity);

            IEnumerable<ZoneApplianceInfo> zoneInfos = Project.Current.ApplianceContainer.ZoneApps
                .Where(item => item.SystemUid.HasValue && item.SystemUid.GetValueOrDefault() == Uid)
                .SelectMany(item => item.Infos);
            foreach (ZoneApplianceInfo zoneInfo in zoneInfos)
            {
                zoneInfo.AcIndoorUnitCapacity?.SetOutdoorUnitDistributedCapacity(AcIndoorUnitCapacityTotal, AcOutdoorUnitCapacity);
            }

            // Falls back to an empty sequence, so the loop is skipped when outdoor-air capacities
            // were never set.
            foreach (AcOutdoorAirUnitCapacity outdoorAirCapacity in AcIndoorUnitCapacityTotal.OutdoorAirUnitCapacities ?? Enumerable.Empty<AcOutdoorAirUnitCapacity>())
            {
                outdoorAirCapacity.SetOutdoorUnitDistributedCapacity(AcIndoorUnitCapacityTotal, AcOutdoorUnitCapacity);
            }
        }

        #endregion

        #region 能力計算

        /// <summary>
        /// Starts at 0 rather than null, so an empty input gives 0 for both cooling and heating.
        /// Missing capacities or counts add zero: units of 5.6 cooling with count 2 and 4.5 with
        /// count 1 total 15.7.
        /// </summary>
        public static AcCapacity GetTotalCapacity(IEnumerable<ApplianceInfo> applianceInfoList)
        {
            var total = new AcCapacity();
            total.Cooling = 0m;
            total.Heating = 0m;

            foreach (ApplianceInfo info in applianceInfoList)
            {
                decimal? cooling;
                decimal? heating;
                // Outdoor-air treatment units take their capacity from dedicated spec keys instead
                // of the normal cooling and heating values.
                if (info.SelectionInfo != null && ApplianceGroup.IsOutdoorAirTreatment(info.SelectionInfo.Group.EqCategoryCode))
                {
                    // 外気処理ユニット
                    cooling = info.Spec.GetDecimalNValue(ApplianceSpecItemKeys.OutdoorAirCoolingCapacity);
                    heating = info.Spec.GetDecimalNValue(ApplianceSpecItemKeys.OutdoorAirHeatingCapacity);
                }
                else
                {
                    cooling = info.Spec.CoolingCapacity;
                    heating = info.Spec.HeatingCapacity;
                }

                total.Cooling = total.Cooling + cooling.GetValueOrDefault() * info.Count.GetValueOrDefault();
                total.Heating = total.Heating + heating.GetValueOrDefault() * info.Count.GetValueOrDefault();
            }

            return total;
        }

        /// <summary>
        /// Gives the indoor cooling total as a percentage of outdoor cooling capacity times count,
        /// rounded to one decimal. For example, 22.4 / (14.0 × 2) × 100 = 80.0. The result is null
        /// when both capacities are null, or when the outdoor capacity or the count is zero; a null
        /// indoor total with a valid outdoor unit gives 0.
        /// </summary>
        public static decimal? CalcOutdoorApplianceCapacityRatio(decimal? totalIndoorCoolingCapacity, decimal? outdoorAppCoolingCapacity, decimal outdoorAppCount)
        {
            decimal? ratio = null;
            if (totalIndoorCoolingCapacity.HasValue || outdoorAppCoolingCapacity.HasValue)
            {
                if (outdoorAppCoolingCapacity.GetValueOrDefault() != decimal.Zero && outdoorAppCount != decimal.Zero)
                {
                    ratio = totalIndoorCoolingCapacity.GetValueOrDefault() / (outdoorAppCoolingCapacity.GetValueOrDefault() * outdoorAppCount) * 100m;
                    ratio = MathUtilities.Round(ratio, 1);
                }
            }
            return ratio;
        }

        /// <summary>
        /// Delegates to the correction, which holds the cached values.
        /// </summary>
        public void ClearCache()
        {
            Correction.ClearCache();
        }

        public void Calculation(Project project)
        {
            Correction.Calculation(project);
        }

        /// <summary>
        /// Public entry point for outdoor-unit selection.
        /// </summary>
        public void AcCalculation()
        {
            OutdoorAppliancesSelection();
        }

        #endregion

        #region 名称・番号

        /// <summary>
        /// Returns Number, which may be null.
        /// </summary>
        public override string ToString()
        {
            return Number;
        }

        /// <summary>
        /// Assigns the field directly, so the default name is not passed through the record server.
        /// Only existing names that start with PrefixName are given to
        /// StringTools.GetMissingNumber.
        /// </summary>
        public void SetDefaultName()
        {
            IEnumerable<string> names = Project.Current.AcContainer.Systems
                .Where(item => !string.IsNullOrEmpty(item.Name) && item.Name.StartsWith(PrefixName))
                .Select(item => item.Name);
            name = StringTools.GetMissingNumber(names, PrefixName);
        }

        /// <summary>
        /// Reuses the floor of the last system that has a selection info. Otherwise it takes the
        /// first rooftop floor, then the first 塔屋階 floor, then the last floor. The value is
        /// assigned through the property, so it passes through the record server.
        /// </summary>
        private void SetOutdoorFloorUid()
        {
            AcSystem lastSystem = Project.Current.AcContainer.Systems.LastOrDefault(item => item.OutdoorSelectionInfo != null);
            if (lastSystem != null)
            {
                OutdoorFloorUid = lastSystem.OutdoorFloorUid;
                return;
            }

            Floor floor = Project.Current.FloorContainer.Items.FirstOrDefault(item => item.IsRoofTop);
            if (floor == null)
            {
                floor = Project.Current.FloorContainer.Items.FirstOrDefault(item => item.FloorType == ModelConstants.FloorTypes.塔屋階);
            }
            if (floor == null)
            {
                floor = Project.Current.FloorContainer.Items.LastOrDefault();
            }
            OutdoorFloorUid = floor.Uid;
        }

        /// <summary>
        /// Uses the prefix for the given category and considers every non-blank system number in
        /// the project, whatever prefix those numbers have.
        /// </summary>
        public static string GetMissingNumber(Project project, EqDataConstants.EqCategoryCodes eqCategoryCode)
        {
            string result = null;
            string prefix = ApplianceInfo.GetApplianceNumberPrefix(eqCategoryCode);
            IEnumerable<string> numbers = project.AcContainer.Systems
                .Select(system => system.Number)
                .Where(num => !string.IsNullOrWhiteSpace(num));
            result = StringTools.GetMissingNumber(numbers, prefix);
            return result;
        }

        #endregion
    }

    #endregion
}
