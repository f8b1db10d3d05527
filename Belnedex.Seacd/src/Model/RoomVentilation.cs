/*
 * Holds a room's ventilation inputs and results and derives the room's necessary and design
 * ventilation volumes from them. RoomVentilation.Calculation runs three steps in order. First it
 * copies the special-room volume from SpecialVentilationDetail. Then it takes the necessary volume
 * as the largest of the people, air-change, occupancy-area and special-room figures. Last it
 * rounds the design volume from the necessary one; each step is skipped when its direct-input flag
 * is set. Most setters write their field only through DoRecordServer, and air-volume setters first
 * pass the value through VContainer.GetEffectiveRangeAirVolume. SpecialVentilationDetail keeps the
 * fire, electrical and elevator machine room records and picks one of their volumes by the
 * selected type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System.ComponentModel.DataAnnotations;
using BelnedexFw.Common;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// Per-room ventilation state; the owning Room must be attached through Room before the people
    /// count, air-change and sick-house figures can be derived.
    /// </summary>
    [DataContract]
    public class RoomVentilation : RoomVentilationBase
    {
        /// <summary>
        /// When true, the PeopleDensity and PeopleCount setters skip their follow-up recalculation;
        /// CalcPeopleCount raises it around its own write, and deserialization sets it from a
        /// plugin check and lowers it afterwards.
        /// </summary>
        private bool isNoCalculation;
        private bool isNVVolumeDirectInput;
        private decimal? necessaryVentilationVolume;
        private bool isSpecialVentilation;
        private bool isSpecialVentilationDetail;
        private SpecialVentilationDetail specialVentilationDetail;
        private decimal? specialVentilationValue;
        private string specialVentilationLocation;
        private bool isDesigningVolumeDirectInput;
        private decimal? designingVentilationVolume;
        private decimal? designingCoolingEnthalpyExchangeEfficiency;
        private decimal? designingHeatingEnthalpyExchangeEfficiency;
        private decimal? designingCoolingSensibleExchangeEfficiency;
        private decimal? designingHeatingSensibleExchangeEfficiency;

        /// <summary>
        /// Lazily filled caches behind the obsolete appliance properties; once filled they are
        /// reused until ClearCache sets both back to null.
        /// </summary>
        private IEnumerable<ApplianceInfo> vRoomAppInfoList;
        private IEnumerable<ApplianceInfo> vRoomSelectionAppInfoList;

        public RoomVentilation() : base()
        {
            // Data-contract deserialization does not run this constructor, so OnDeserializing
            // calls the same Initialize to keep both paths alike.
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// リ ストア前に呼ばれるメソッド
        /// </summary>
        /// <param name="context">context</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // If the plugin answers true, restoring PeopleCount won't clear an already restored
            // PeopleDensity, so both stored values survive regardless of the order the serializer
            // sets them in.
            this.isNoCalculation = PluginManager.Current.CallCanExecute("IsNoCalculationDeserializing");
            this.Initialize(context);
        }

        /// <summary>
        /// リストア後に呼ばれるメソッド
        /// </summary>
        /// <param name="context">context</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Recalculation is enabled again once all members are restored, whatever the plugin
            // answered.
            this.isNoCalculation = false;
        }

        /// <summary>
        /// Set from elsewhere in the assembly and read only here; CalcPeopleCount checks it for
        /// null, while TotalCountVentilationVolume, SickHouseVentilationVolume and
        /// VRoomApplianceInfoList need it set before they are read.
        /// </summary>
        internal Room Room { private get; set; }

        #region プロパティ

        [DataMember]
        public override decimal? PeopleDensity
        {
            get { return base.PeopleDensity; }
            set
            {
                // The equality check stops a repeated value from recalculating the count, so
                // assigning the same density twice leaves an edited count alone.
                if (base.PeopleDensity != value)
                {
                    base.PeopleDensity = value;
                    if (!this.isNoCalculation)
                    {
                        // A new density replaces the people count with density times room area;
                        // for example density 0.2 on area 52 gives 10.4 before RoundUp(0).
                        this.CalcPeopleCount();
                    }
                }
            }
        }

        [DataMember]
        public override decimal? PeopleCount
        {
            get { return base.PeopleCount; }
            set
            {
                if (base.PeopleCount != value)
                {
                    base.PeopleCount = value;
                    if (!this.isNoCalculation)
                    {
                        // A count entered directly clears the density so the two cannot disagree;
                        // that assignment runs the density setter, whose CalcPeopleCount does
                        // nothing while density is null.
                        PeopleDensity = null;
                    }
                }
            }
        }

        public decimal? TotalCountVentilationVolume
        {
            get
            {
                // Null when the room volume or the air-change count is null; here the product is
                // rounded with RoundUp(0) before the range check, the reverse of
                // SickHouseVentilationVolume.
                decimal? count = Room.Volume * VentilationCount;
                return VContainer.GetEffectiveRangeAirVolume(count.RoundUp(0));
            }
        }

        /// <summary>
        /// 【室　個別】手入力ｺﾝﾄﾛｰﾙﾌﾗｸﾞ（換気量）
        /// </summary>
        [DataMember]
        public bool IsNVVolumeDirectInput
        {
            // When true, Calculation keeps NecessaryVentilationVolume as entered instead of
            // recomputing it.
            get { return this.isNVVolumeDirectInput; }
            set
            {
                Action<bool> setter = obj => this.isNVVolumeDirectInput = obj;
                // The field is written only by the setter handed to DoRecordServer along with the
                // new and current values; every recorded property in this file follows the same
                // pattern.
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isNVVolumeDirectInput, setter, setter));
            }
        }

        /// <summary>
        /// 【室　個別】換気量
        /// </summary>
        [DataMember]
        public decimal? NecessaryVentilationVolume
        {
            get { return this.necessaryVentilationVolume; }
            set
            {
                // The value is range-checked before it is recorded, so what is stored may differ
                // from what the caller passed; the efficiency properties below store their values
                // unchecked.
                value = VContainer.GetEffectiveRangeAirVolume(value);
                Action<decimal?> setter = obj => this.necessaryVentilationVolume = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.necessaryVentilationVolume, setter, setter));
            }
        }

        /// <summary>
        /// 【室　個別】特殊換気室（火気使用室／電気室／エレベーター機械室）
        /// </summary>
        [DataMember]
        [Obsolete("Ver2.0.90 廃止")]
        public bool IsSpecialVentilation
        {
            get { return this.isSpecialVentilation; }
            set
            {
                Action<bool> setter = obj => this.isSpecialVentilation = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isSpecialVentilation, setter, setter));
            }
        }

        /// <summary>
        /// 【室　個別】特殊換気室（火気使用室／電気室／エレベーター機械室）
        /// </summary>
        [DataMember]
        public bool IsSpecialVentilationDetail
        {
            get { return this.isSpecialVentilationDetail; }
            set
            {
                // Calculation copies the detail's volume into SpecialVentilationValue only while
                // this is true and the selected type is not None.
                Action<bool> setter = obj => this.isSpecialVentilationDetail = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isSpecialVentilationDetail, setter, setter));
            }
        }

        /// <summary>
        /// Calculation reads this whenever IsSpecialVentilationDetail is true, so it has to be set
        /// in that case.
        /// </summary>
        [DataMember]
        public SpecialVentilationDetail SpecialVentilationDetail
        {
            get { return this.specialVentilationDetail; }
            set
            {
                Action<SpecialVentilationDetail> setter = obj => this.specialVentilationDetail = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<SpecialVentilationDetail>(value, this.specialVentilationDetail, setter, setter));
            }
        }

        [DataMember]
        public decimal? SpecialVentilationValue
        {
            get { return this.specialVentilationValue; }
            set
            {
                // Range-checked here, so the copy Calculation takes from
                // SpecialVentilationDetail.VentilationVolume, which that class stores unchecked,
                // is checked on arrival; it then serves as one of the four candidates in
                // CalcNecessaryVentilationVolume.
                value = VContainer.GetEffectiveRangeAirVolume(value);
                Action<decimal?> setter = obj => this.specialVentilationValue = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.specialVentilationValue, setter, setter));
            }
        }

        [DataMember]
        public string SpecialVentilationLocation
        {
            get { return this.specialVentilationLocation; }
            set
            {
                Action<string> setter = obj => this.specialVentilationLocation = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.specialVentilationLocation, setter, setter));
            }
        }

        /// <summary>
        /// 【室　個別】手入力ｺﾝﾄﾛｰﾙﾌﾗｸﾞ（設計値）
        /// </summary>
        [DataMember]
        public bool IsDesigningVolumeDirectInput
        {
            get { return this.isDesigningVolumeDirectInput; }
            set
            {
                Action<bool> setter = obj => this.isDesigningVolumeDirectInput = obj;
                // Calculation reads the field behind this flag directly; when true,
                // DesigningVentilationVolume keeps its entered value even after the necessary
                // volume changes.
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isDesigningVolumeDirectInput, setter, setter));
            }
        }

        /// <summary>
        /// 【室　個別】設計値
        /// </summary>
        [DataMember]
        public decimal? DesigningVentilationVolume
        {
            get { return this.designingVentilationVolume; }
            set
            {
                // The rounded value from CalcDesigningVentilationVolume also passes through this
                // range check when Calculation assigns it.
                value = VContainer.GetEffectiveRangeAirVolume(value);
                Action<decimal?> setter = obj => this.designingVentilationVolume = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.designingVentilationVolume, setter, setter));
            }
        }

        /// <summary>
        /// 【室　個別】設計冷房全熱交換効率
        /// </summary>
        [DataMember]
        public decimal? DesigningCoolingEnthalpyExchangeEfficiency
        {
            get { return this.designingCoolingEnthalpyExchangeEfficiency; }
            set
            {
                Action<decimal?> setter = obj => this.designingCoolingEnthalpyExchangeEfficiency = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.designingCoolingEnthalpyExchangeEfficiency, setter, setter));
            }
        }

        /// <summary>
        /// 【室　個別】設計暖房全熱交換効率
        /// </summary>
        [DataMember]
        public decimal? DesigningHeatingEnthalpyExchangeEfficiency
        {
            get { return this.designingHeatingEnthalpyExchangeEfficiency; }
            set
            {
                Action<decimal?> setter = obj => this.designingHeatingEnthalpyExchangeEfficiency = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.designingHeatingEnthalpyExchangeEfficiency, setter, setter));
            }
        }

        /// <summary>
        /// 【室　個別】設計冷房温度交換効率
        /// </summary>
        [DataMember]
        public decimal? DesigningCoolingSensibleExchangeEfficiency
        {
            get { return this.designingCoolingSensibleExchangeEfficiency; }
            set
            {
                Action<decimal?> setter = obj => this.designingCoolingSensibleExchangeEfficiency = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.designingCoolingSensibleExchangeEfficiency, setter, setter));
            }
        }

        /// <summary>
        /// 【室　個別】設計暖房温度交換効率
        /// </summary>
        [DataMember]
        public decimal? DesigningHeatingSensibleExchangeEfficiency
        {
            get { return this.designingHeatingSensibleExchangeEfficiency; }
            set
            {
                Action<decimal?> setter = obj => this.designingHeatingSensibleExchangeEfficiency = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.designingHeatingSensibleExchangeEfficiency, setter, setter));
            }
        }

        public decimal? SickHouseVentilationVolume
        {
            get
            {
                // Null when either factor is null; unlike TotalCountVentilationVolume, the range
                // check runs before RoundUp(0), and the value is recomputed from Room on every
                // read.
                decimal? count = Room.Volume * SickHouseVentilationCount;
                return VContainer.GetEffectiveRangeAirVolume(count).RoundUp(0);
            }
        }

        public bool IsSickHouseJudge
        {
            get
            {
                //シックハウス用換気量が未算出のときは判定しない
                var isJudge = false;
                // Example: design 120 against sick-house 100 gives true, design 90 gives false,
                // and a null design value also gives false.
                if (DesigningVentilationVolume != null && SickHouseVentilationVolume != null)
                {
                    //設計値は　換気回数>=シックハウス用の時は問題なしをセットする。
                    if (DesigningVentilationVolume >= SickHouseVentilationVolume)
                    {
                        isJudge = true;
                    }
                    else
                    {
                        isJudge = false;
                    }
                }
                return isJudge;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 【室　個別】在室人数 計算
        /// </summary>
        public void CalcPeopleCount()
        {
            // Without an attached Room or a density there is nothing to derive, and the current
            // count is kept.
            if (this.Room != null)
            {
                if (PeopleDensity != null)
                {
                    // The flag is raised so the PeopleCount setter keeps the density the count
                    // came from instead of clearing it, and lowered once the count is stored.
                    this.isNoCalculation = true;
                    // A null area gives a null count; for example density 0.15 and area 80 give
                    // 12.0, which RoundUp(0) keeps at 12.
                    var peopleCount = (decimal?)((PeopleDensity * Room.Area).RoundUp(0));
                    PeopleCount = peopleCount;
                    this.isNoCalculation = false;
                }
            }
        }

        /// <summary>
        /// 【室　個別】換気量 取得
        /// </summary>
        public static decimal? GetEffectiveVentilationVolume(Room room)
        {

            decimal? roomVentilationVolume = null;

            // Null when the area per person or the room area is missing, which lets
            // CalcNecessaryVentilationVolume treat this candidate as absent.
            if (room.Ventilation.OccupancyAreaPerPerson != null && room.Area != null)
            {
                // A zero area per person would divide by zero, so the volume is set to 0 instead.
                if (room.Ventilation.OccupancyAreaPerPerson == 0)
                {
                    roomVentilationVolume = 0;
                }
                else
                {
                    // 1人当たりの占有面積から換気量を算出
                    decimal? effectiveVolume = VContainer.GetEffectiveRangeAirVolume((20m * room.Area / room.Ventilation.OccupancyAreaPerPerson).RoundUp(2));
                    // Example: area 50 and 5 per person give 20 × 50 / 5 = 200.00. Results above
                    // 999999.99 are capped at that value, and a null from the range check stays
                    // null because the comparison is false.
                    roomVentilationVolume = effectiveVolume > 999999.99m ? 999999.99m : effectiveVolume;
                }
            }

            return roomVentilationVolume;
        }

        /// <summary>
        /// 【室　個別】換気量 算出
        /// </summary>
        private static decimal? CalcNecessaryVentilationVolume(Room room)
        {
            decimal? ventilationVolume = null;

            var peopleVentilationVolume = room.Ventilation.TotalPeopleVentilationVolume;
            var countVentilationVolume = room.Ventilation.TotalCountVentilationVolume;
            var effectiveVentilationVolume = GetEffectiveVentilationVolume(room);
            var specialentilationVolume = room.Ventilation.SpecialVentilationValue; //Ver1.1.29


            // The result is null only when all four candidates are null; otherwise missing ones
            // count as 0 and the largest wins, e.g. people 300, air-change null, occupancy 200 and
            // special 450 give 450.
            if (null != peopleVentilationVolume ||
                null != countVentilationVolume ||
                null != effectiveVentilationVolume ||
                null != specialentilationVolume )//Ver1.1.29
            {
                ventilationVolume = Math.Max(
                    Math.Max(
                        Math.Max(
                            peopleVentilationVolume ?? 0,
                            countVentilationVolume ?? 0),
                        effectiveVentilationVolume ?? 0),
                            specialentilationVolume ?? 0); //Ver1.1.29
            }

            return ventilationVolume;
        }

        /// <summary>
        /// 【室　個別】設計値 算出
        /// </summary>
        private static decimal? CalcDesigningVentilationVolume(Project project, Room room)
        {
            decimal? designingVentilationVolume = null;

            decimal? nvVolume = room.Ventilation.NecessaryVentilationVolume;
            // With no necessary volume there is nothing to round and the design value becomes
            // null; otherwise the value goes to GetRoundUpAirVolume together with the project's
            // VentilationAutomaticSetting.
            if (nvVolume != null)
            {
                designingVentilationVolume = VContainer.GetRoundUpAirVolume((decimal)nvVolume,
                    project.BuildingInfo.VentilationAutomaticSetting);
            }

            return designingVentilationVolume;
        }

        /// <summary>
        /// 【室　個別】計算用換気情報
        /// </summary>
        [Obsolete("Ver2.0.560 廃止")]
        public IEnumerable<ApplianceInfo> VRoomApplianceInfoList
        {
            get {
                if (this.vRoomAppInfoList == null)
		{
                    this.vRoomAppInfoList = new List<ApplianceInfo>();
                    // Outside a current project the cache keeps the empty list, which stays in use
                    // until ClearCache even if a project becomes current later.
                    if (Project.IsCurrent)
		    {
                        // Systems serving this room are looked up by the room's Uid; appliance
                        // infos without a system Uid are compared as Guid.Empty.
                        IEnumerable<Guid> systemUids = VContainer.GetVSystems(Project.Current, Room.Uid).Select(x => x.Uid);
                        this.vRoomAppInfoList = Project.Current.ApplianceContainer.AppInfos.Where(info => systemUids.Contains(info.VSystemUid.GetValueOrDefault())).ToList();
			return this.vRoomAppInfoList;
		    }
		}
                return this.vRoomAppInfoList;
            }
        }

        /// <summary>
        /// 【室　個別】選択済の計算用換気情報
        /// </summary>
        [Obsolete("Ver2.0.560 廃止")]
        public IEnumerable<ApplianceInfo> VRoomSelectionApplianceInfoList
        {
            get {
                if (this.vRoomSelectionAppInfoList == null)
		{
                    // Where is deferred, so this filter is re-applied to the cached list on each
                    // enumeration and reflects later changes to SelectionInfo.
                    this.vRoomSelectionAppInfoList = VRoomApplianceInfoList.Where(info => info.SelectionInfo != null);
                }
                return this.vRoomSelectionAppInfoList;
            }
        }

        /// <summary>
        /// 【室　個別】全熱交換機能のある機器が選択されているか
        /// </summary>
        [Obsolete("Ver2.0.560 廃止")]
        public bool HeatExchangerExists
        {
            get
            {
                // Every item reaching this lambda has a SelectionInfo, since
                // VRoomSelectionApplianceInfoList filters out those without one.
                return VRoomSelectionApplianceInfoList.Any(info => ApplianceGroup.HasTotalHeatExchangeFunction(info.SelectionInfo.Group.EqCategoryCode));
            }
        }

        /// <summary>
        /// 【室　個別】設計冷房全熱交換効率
        /// </summary>
        [Obsolete("Ver2.0.560 廃止")]
        public decimal? CoolingTotalHeatExchangeEfficiency
        {
            get
            {
                // Without a selected total heat exchanger the result is 0.0 rather than null.
                if (VRoomSelectionApplianceInfoList.Any(info => ApplianceGroup.HasTotalHeatExchangeFunction(info.SelectionInfo.Group.EqCategoryCode)))
                {
                    return this.CalcTotalHeatExchangeEfficiency(ApplianceSpecItemKeys.CoolingRatedEnthalpyExchangeEfficency);
                }
                return 0.0m;
            }
        }

        /// <summary>
        /// 【室　個別】設計暖房全熱交換効率
        /// </summary>
        [Obsolete("Ver2.0.560 廃止")]
        public decimal? HeatingTotalHeatExchangeEfficiency
        {
            get
            {
                if (VRoomSelectionApplianceInfoList.Any(info => ApplianceGroup.HasTotalHeatExchangeFunction(info.SelectionInfo.Group.EqCategoryCode)))
                {
                    return this.CalcTotalHeatExchangeEfficiency(ApplianceSpecItemKeys.HeatingRatedEnthalpyExchangeEfficency);
                }
                return 0.0m;
            }
        }

        /// <summary>
        /// 【室　個別】設計冷房温度交換効率
        /// </summary>
        [Obsolete("Ver2.0.560 廃止")]
        public decimal? CoolingTemperatureExchangeEfficiency
        {
            get
            {
                decimal? temperatureExchangeEfficiency = 0.0m;
                // Missing spec values count as 0 in a plain average; for example selected
                // exchangers rated 60 and 70 give 65. Unlike the total-exchange figures, this
                // value is neither weighted by supply air volume nor rounded.
                IEnumerable<ApplianceInfo> infoList = VRoomSelectionApplianceInfoList.Where(info => ApplianceGroup.IsSensibleHeatExchanger(info.SelectionInfo.Group.EqCategoryCode));
                if (infoList.Any())
                {
                    temperatureExchangeEfficiency = infoList.Average(info => info.Spec.GetDecimalNValue(ApplianceSpecItemKeys.CoolingRatedHeatExchangeEfficiency).GetValueOrDefault());
                }
                return temperatureExchangeEfficiency ;
            }
        }

        /// <summary>
        /// 【室　個別】設計暖房温度交換効率
        /// </summary>
        [Obsolete("Ver2.0.560 廃止")]
        public decimal? HeatingTemperatureExchangeEfficiency
        {
            get
            {
                decimal? temperatureExchangeEfficiency = 0.0m;
                IEnumerable<ApplianceInfo> infoList = VRoomSelectionApplianceInfoList.Where(info => ApplianceGroup.IsSensibleHeatExchanger(info.SelectionInfo.Group.EqCategoryCode));
                if (infoList.Any())
                {
                    temperatureExchangeEfficiency = infoList.Average(info => info.Spec.GetDecimalNValue(ApplianceSpecItemKeys.HeatingRatedHeatExchangeEfficiency).GetValueOrDefault());
                }
                return temperatureExchangeEfficiency ;
            }
        }

        /// <summary>
        /// 【室　個別】全熱交換効率を算出
        /// </summary>
        /// <param name="enthalpyKey">冷房　あるいは　暖房</param>
        /// <returns>熱交換効率</returns>
        [Obsolete("Ver2.0.560 廃止")]
        private decimal CalcTotalHeatExchangeEfficiency(ApplianceSpecItemKeys enthalpyKey)
        {
            decimal efficiency = 0.0m;
            decimal weightedEfficiencty = 0.0m; //換気量加重全熱交換
            decimal supplyAirVolume = 0.0m; // 換気量
            // Each selected total heat exchanger adds its rated efficiency weighted by its
            // system's supply air volume; a system that cannot be found, or one without a volume,
            // weighs 0.
            foreach (var info in VRoomSelectionApplianceInfoList.Where(info => ApplianceGroup.HasTotalHeatExchangeFunction(info.SelectionInfo.Group.EqCategoryCode)))
            {
                decimal e = info.Spec.GetDecimalNValue(enthalpyKey).GetValueOrDefault();
                var system = Project.Current.VContainer.Systems.TryItem(info.VSystemUid.GetValueOrDefault());
                decimal vol = system != null ? system.SupplyAirVolume.GetValueOrDefault() : 0;
                weightedEfficiencty += vol * e;
                supplyAirVolume += vol;
            }
            // Example: 60 at volume 100 and 70 at volume 300 give (6000 + 21000) / 400 = 67.5.
            // When all weights are 0 the fallback averages over every appliance info of the room,
            // selected or not. Callers here only reach it after finding a selected exchanger, so
            // that list has items for Average.
            if (supplyAirVolume != 0.0m)
            {
                // 換気量で加重平均
                efficiency = weightedEfficiencty / supplyAirVolume;
            }
            else
            {
                // ゼロ割防止（選定対象が一台もない場合）
                efficiency = VRoomApplianceInfoList.Average(info => info.Spec.GetDecimalNValue(enthalpyKey).GetValueOrDefault());
            }
            // RoundDown(1) applies to both the weighted and the fallback result.
            efficiency = efficiency.RoundDown(1);
            return efficiency;
        }

        /// <summary>
        /// キャッシュクリア
        /// </summary>
        public void ClearCache()
        {
            // Needed after the room's systems or appliance selections change; both lists are
            // rebuilt on their next read.
            this.vRoomAppInfoList = null;
            this.vRoomSelectionAppInfoList = null;
        }

        /// <summary>
        /// ルームボリューム 計算
        /// </summary>
        public static void Calculation(Project project, Room room)
        {
            var roomVentilation = room.Ventilation;

            // The special-room volume is copied first because CalcNecessaryVentilationVolume reads
            // SpecialVentilationValue, and the design value is set last because it is rounded from
            // NecessaryVentilationVolume. When the flag is off or the type is None,
            // SpecialVentilationValue keeps its earlier value.
            if (roomVentilation.IsSpecialVentilationDetail && roomVentilation.SpecialVentilationDetail.SpecialVentilationType != SpecialVentilationDetail.SpecialVentilationTypes.None)
            {
                roomVentilation.SpecialVentilationValue = roomVentilation.SpecialVentilationDetail.VentilationVolume;
            }

            // A directly entered necessary volume is kept, but the design value below is still
            // derived from it unless its own flag is set.
            if (!roomVentilation.IsNVVolumeDirectInput)
            {
                roomVentilation.NecessaryVentilationVolume = CalcNecessaryVentilationVolume(room);
            }

            if (!roomVentilation.isDesigningVolumeDirectInput)
            {
                roomVentilation.DesigningVentilationVolume = CalcDesigningVentilationVolume(project, room);
            }
        }
        #endregion
    }

    /// <summary>
    /// Special-room data for one room: one record each for fire, electrical and elevator machine
    /// rooms, the selected type, and the volume taken from the selected record.
    /// </summary>
    [DataContract]
    public class SpecialVentilationDetail : EntityBase
    {
        private decimal? ventilationVolume;
        private SpecialVentilationFireRoom fireRoom;
        private SpecialVentilationElectricalRoom electricalRoom;
        private SpecialVentilationElevatorMachineRoom elevatorMachineRoom;
        /// <summary>
        /// Constructed instances start as a fire room; since data-contract deserialization skips
        /// field initializers, a restored instance without this member gets None, the enum's zero
        /// value.
        /// </summary>
        private SpecialVentilationTypes specialVentilationType = SpecialVentilationTypes.火気使用室;

        private SpecialVentilationFireRoomInfo fireRoomInfo;

        public SpecialVentilationDetail() : base()
        {
            // The empty fire-room info is assigned to the field directly, so this default is not
            // passed through DoRecordServer.
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize(StreamingContext context)
        {
            // 保存データに無い場合も空の火気使用室情報を持つ
            this.fireRoomInfo = new SpecialVentilationFireRoomInfo();
        }

        /// <summary>
        /// リストア前に呼ばれるメソッド
        /// </summary>
        /// <param name="context">context</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Runs before members are restored, so a FireRoomInfo present in the data replaces the
            // empty default.
            this.Initialize(context);
        }

        /// <summary>
        /// リストア後に呼ばれるメソッド
        /// </summary>
        /// <param name="context">context</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>
        /// 特殊換気室の種類
        /// </summary>
        [DataMember]
        public SpecialVentilationTypes SpecialVentilationType
        {
            get { return this.specialVentilationType; }
            set
            {
                Action<SpecialVentilationTypes> setter = obj => this.specialVentilationType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<SpecialVentilationTypes>(value, this.specialVentilationType, setter, setter));
            }
        }

        /// <summary>
        /// 換気量
        /// </summary>
        [DataMember]
        public decimal? VentilationVolume
        {
            get { return this.ventilationVolume; }
            set
            {
                Action<decimal?> setter = obj => this.ventilationVolume = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.ventilationVolume, setter, setter));
            }
        }

        /// <summary>
        /// 火気使用室
        /// </summary>
        [DataMember]
        public SpecialVentilationFireRoom FireRoom
        {
            get { return this.fireRoom; }
            set
            {
                Action<SpecialVentilationFireRoom> setter = obj => this.fireRoom = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<SpecialVentilationFireRoom>(value, this.fireRoom, setter, setter));
            }
        }

        /// <summary>
        /// 電気室
        /// </summary>
        [DataMember]
        public SpecialVentilationElectricalRoom ElectricalRoom
        {
            get { return this.electricalRoom; }
            set
            {
                Action<SpecialVentilationElectricalRoom> setter = obj => this.electricalRoom = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<SpecialVentilationElectricalRoom>(value, this.electricalRoom, setter, setter));
            }
        }

        /// <summary>
        /// エレベーター機械室
        /// </summary>
        [DataMember]
        public SpecialVentilationElevatorMachineRoom ElevatorMachineRoom
        {
            get { return this.elevatorMachineRoom; }
            set
            {
                Action<SpecialVentilationElevatorMachineRoom> setter = obj => this.elevatorMachineRoom = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<SpecialVentilationElevatorMachineRoom>(value, this.elevatorMachineRoom, setter, setter));
            }
        }

        /// <summary>
        /// 火気使用室情報（フード・火気器具）
        /// </summary>
        [DataMember]
        public SpecialVentilationFireRoomInfo FireRoomInfo
        {
            get { return this.fireRoomInfo; }
            set
            {
                Action<SpecialVentilationFireRoomInfo> setter = obj => this.fireRoomInfo = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<SpecialVentilationFireRoomInfo>(value, this.fireRoomInfo, setter, setter));
            }
        }

        /// <summary>
        /// 換気量が最大の特殊換気室の種類（火気使用室・電気室・エレベーター機械室のうち換気量が正で最大のもの。
        /// 同じ値なら先の種類。どれも無ければ None）
        /// </summary>
        public SpecialVentilationTypes MaxSpecialVentilationType
        {
            get
            {
                var result = SpecialVentilationTypes.None;
                decimal max = 0;
                // The fire-room candidate combines FireRoom.VentilationVolume and
                // FireRoomInfo.NecessaryVentilationVolume through MathUtilities.MaxValue; a null
                // sub-record yields a null volume through the ?. operator.
                var volumes = new[]
                {
                    new { Type = SpecialVentilationTypes.火気使用室, Volume = MathUtilities.MaxValue(this.FireRoom?.VentilationVolume, this.FireRoomInfo?.NecessaryVentilationVolume) },
                    new { Type = SpecialVentilationTypes.電気室, Volume = this.ElectricalRoom?.VentilationVolume },
                    new { Type = SpecialVentilationTypes.エレベーター機械室, Volume = this.ElevatorMachineRoom?.VentilationVolume },
                };
                foreach (var item in volumes)
                {
                    // A null volume compares as false, so it never wins; for example fire 0,
                    // electrical 300 and elevator 300 give 電気室.
                    if (item.Volume > max)
                    {
                        max = item.Volume.Value;
                        result = item.Type;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Recomputes the electrical and elevator machine room records before SetVentilationVolume
        /// reads them; the fire-room record is not recalculated here, and a room without a detail
        /// is left unchanged.
        /// </summary>
        public static void Calculation(Project project, Room room)
        {
            var detail = room.Ventilation.SpecialVentilationDetail;
            if( detail == null)
            {
                return;
            }
            SpecialVentilationElectricalRoom.Calculation(project, detail.ElectricalRoom);
            SpecialVentilationElevatorMachineRoom.Calculation(project, detail.ElevatorMachineRoom);
            SetVentilationVolume(detail);
        }
        public static void SetVentilationVolume(SpecialVentilationDetail specialVentilationDetail)
        {
            decimal? ventilationVolume = null;
            // Only the selected type's record is read, and a null record, null volume or volume
            // that is not positive leaves the result null. Unlike MaxSpecialVentilationType, the
            // fire-room case reads FireRoom.VentilationVolume alone.
            switch (specialVentilationDetail.SpecialVentilationType)
            {
                case SpecialVentilationTypes.火気使用室:
                    if (specialVentilationDetail.FireRoom?.VentilationVolume > 0)
                    {
                        ventilationVolume = specialVentilationDetail.FireRoom.VentilationVolume;
                    }
                    break;
                case SpecialVentilationTypes.電気室:
                    if (specialVentilationDetail.ElectricalRoom?.VentilationVolume > 0)
                    {
                        ventilationVolume = specialVentilationDetail.ElectricalRoom.VentilationVolume;
                    }
                    break;
                case SpecialVentilationTypes.エレベーター機械室:
                    if (specialVentilationDetail.ElevatorMachineRoom?.VentilationVolume > 0)
                    {
                        ventilationVolume = specialVentilationDetail.ElevatorMachineRoom.VentilationVolume;
                    }
                    break;
                case SpecialVentilationTypes.None:
                default:
                    break;
            }
            // Always assigned, so switching to None or to a record with no positive volume clears
            // an earlier value; for example 電気室 with electrical volume 0 stores null.
            specialVentilationDetail.VentilationVolume = ventilationVolume;
        }

        
        #region 列挙
        /// <summary>
        /// 特殊換気室の種類
        /// </summary>
        public enum SpecialVentilationTypes
        {
            [Display(Name = "")]
            None,
            [Display(Name = "火気使用室")]
            火気使用室,
            [Display(Name = "電気室")]
            電気室,
            [Display(Name = "エレベーター機械室")]
            エレベーター機械室,
        }
        #endregion

    }

}
