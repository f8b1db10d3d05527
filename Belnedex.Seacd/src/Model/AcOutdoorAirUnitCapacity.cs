/*
 * Builds capacity results for rooms served by outdoor-air treatment systems and supplies them to
 * the indoor-capacity totals. GetItems walks the zones of an AC system, the rooms in each zone and
 * the V systems for each room. It keeps a V system only when its appliance is a V appliance whose
 * selection group is outdoor-air treatment, and it creates one item per room that keeps at least
 * one. The room's loads are chosen by selection mode and passed to SetHeatLoad with a unit count
 * of 1, giving per-unit values. The rated and corrected capacity getters return those loads, and
 * the distribution rates are fixed constants. Sums and maxima in AcIndoorUnitCapacityTotal
 * therefore see the loads directly. SetOutdoorUnitDistributedCapacity then gives this room a share
 * of an outdoor unit's corrected capacity in proportion to its load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 外気処理ユニット機器容量計算結果
    /// </summary>
    [DataContract]
    public class AcOutdoorAirUnitCapacity : IAcIndoorUnitCapacityResult
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AcOutdoorAirUnitCapacity()
        {
            // Initialize has an empty body, so construction performs no extra setup.
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// 初期化終了
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// デシリアライズ中
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
        }

        /// <summary>
        /// デシリアライズ終了
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // 初期化終了
            this.Initialize(context);
        }

        /// <summary>
        /// 室
        /// </summary>
        public Room Room { get; set; }

        /// <summary>
        /// Ｖ系統
        /// </summary>
        public IEnumerable<VSystem> VSystems { get; set; }

        /// <summary>
        /// Ｖ系統番号（外気処理ユニットの系統一致しない場合を含む）
        /// </summary>
        public string VSystemNumbers
        {
            // Joins the trimmed AppNumber of each V system with "、"; e.g. "V-1 " and "V-2" give
            // "V-1、V-2", and a null or empty VSystems gives an empty string.
            get
            {
                string str = "";
                if (this.VSystems != null)
                {
                    foreach (var vSystem in this.VSystems)
                    {
                        // The separator is added only once the string is non-empty, so it appears
                        // between entries and never before the first.
                        if (!String.IsNullOrEmpty(str)) str += "、";
                        str += vSystem.AppNumber.Trim();
                    }
                }
                return str;
            }
        }

        /// <summary>
        /// 台数
        /// </summary>
        public int UnitCount { get; set; }

        #region 負荷

        /// <summary>
        /// 機器入口_冷房全熱負荷（kW/台）
        /// ※小数点３位以下は切り上げ
        /// </summary>
        public decimal HeatLoadCooling { get; set; }

        /// <summary>
        /// 機器入口_冷房顕熱負荷（kW/台）
        /// ※小数点３位以下は切り上げ
        /// </summary>
        public decimal HeatLoadCoolingSH { get; set; }

        /// <summary>
        /// 機器入口_暖房熱負荷（kW/台）
        /// ※小数点３位以下は切り上げ
        /// </summary>
        public decimal HeatLoadHeating { get; set; }

        #endregion

        #region 室機器容量インターフェースで必要なもの

        /// <summary>
        /// 要求定格能力_冷房（kW/台）
        /// ※Need Rated Capacity_Cooling
        /// ※HeatLoadCooling(機器入口_冷房全熱負荷（kW/台）)と同じ
        /// </summary>
        public decimal RequiredRatedCapacityCooling { get { return this.HeatLoadCooling; } set { } }

        /// <summary>
        /// 要求定格能力_冷房（kW/台）
        /// ※Need Rated Capacity_Cooling
        /// ※HeatLoadCoolingSH(機器入口_冷房顕熱負荷（kW/台）)と同じ
        /// </summary>
        public decimal RequiredRatedCapacityCoolingSH { get { return this.HeatLoadCoolingSH; } set { } }

        /// <summary>
        /// 要求定格能力_暖房（kW/台）
        /// ※Need Rated Capacity_Heating
        /// ※HeatLoadHeating(機器入口_暖房熱負荷（kW/台）)と同じ
        /// </summary>
        public decimal RequiredRatedCapacityHeating { get { return this.HeatLoadHeating; } set { } }

        /// <summary>
        /// 定格能力_冷房（kW/台）
        /// ※Rated Capacity_Cooling
        /// ※RequiredRatedCapacityCooling(要求定格能力_冷房（kW/台）)と同じ
        /// </summary>
        public decimal RatedCapacityCooling { get { return this.HeatLoadCooling; } set { } }

        /// <summary>
        /// 定格能力_冷房（kW/台）
        /// ※Rated Capacity_Cooling
        /// ※常に0
        /// </summary>
        public decimal RatedCapacityCoolingSH { get { return 0m; } }

        /// <summary>
        /// 定格能力_暖房（kW/台）
        /// ※Rated Capacity_Heating
        /// ※RequiredRatedCapacityHeating(要求定格能力_暖房（kW/台）)と同じ
        /// </summary>
        public decimal RatedCapacityHeating { get { return this.HeatLoadHeating; } set { } }

        /// <summary>
        /// 補正能力_冷房（kW/台）
        /// ※Corrected Capacity_Cooling
        /// ※RatedCapacityCooling(定格能力_冷房（kW/台）)と同じ
        /// </summary>
        public decimal CorrectedCapacityCooling { get { return this.HeatLoadCooling; } set { } }

        /// <summary>
        /// 補正能力_冷房（kW/台）
        /// ※Corrected Capacity_Cooling
        /// ※常に0
        /// </summary>
        public decimal CorrectedCapacityCoolingSH { get { return 0m; } set { } }

        /// <summary>
        /// 補正能力_暖房（kW/台）
        /// ※Corrected Capacity_Heating
        /// ※RatedCapacityHeating(定格能力_暖房（kW/台）)と同じ
        /// </summary>
        public decimal CorrectedCapacityHeating { get { return this.HeatLoadHeating; } set { } }

        /// <summary>
        /// 要求分担率_冷房
        /// ※Required Distribution Rate_Cooling 
        /// </summary>
        public decimal RequiredDistributionRateCooling { get { return 1m; } }

        /// <summary>
        /// 要求分担率_冷房
        /// ※Required Distribution Rate_Cooling 
        /// ※常に0
        /// </summary>
        public decimal RequiredDistributionRateCoolingSH { get { return 0m; } }

        /// <summary>
        /// 要求分担率_暖房
        /// ※Required Distribution Rate_Heating 
        /// </summary>
        public decimal RequiredDistributionRateHeating { get { return 1m; } }

        #endregion

        #region 室機器容量インターフェース概要での対外機側で算出する必要があるもの

        /// <summary>
        /// 配分割当能力_冷房（kw）
        /// </summary>
        public decimal OutdoorUnitDistributedCapacityCooling { get; set; }

        /// <summary>
        /// 配分割当能力_冷房（kw）
        /// ※常に0
        /// </summary>
        public decimal OutdoorUnitDistributedCapacityCoolingSH { get { return 0m; } set { } }
        /// <summary>
        /// 配分割当能力_暖房（kw）
        /// </summary>
        public decimal OutdoorUnitDistributedCapacityHeating { get; set; }

        #endregion

        /// <summary>
        /// 負荷を設定する
        /// </summary>
        public void SetHeatLoad(decimal roomMaxLoadCoolingTH, decimal roomMaxLoadCoolingSH, decimal roomMaxLoadHeating, int unitCount)
        {
            // A zero count would divide by zero, so all loads become 0 instead while the count is
            // still recorded below.
            if (unitCount == 0)
            {
                this.HeatLoadCooling = 0m;
                this.HeatLoadCoolingSH = 0m;
                this.HeatLoadHeating = 0m;
            }
            else
            {
                // ①室の負荷計算結果(kW)÷台数
                // ※小数点３位以下は切り上げ
                var heatLoadCooling = Logic.MathUtilities.RoundUp((roomMaxLoadCoolingTH / unitCount / 1000), 2);
                // The room load is divided by the unit count and then by 1000 before RoundUp at
                // two places; e.g. 5000 with 2 units gives 2.5.
                var heatLoadCoolingSH = Logic.MathUtilities.RoundUp((roomMaxLoadCoolingSH / unitCount / 1000), 2);
                var heatLoadHeating = Logic.MathUtilities.RoundUp((roomMaxLoadHeating / unitCount / 1000), 2);
                // The rated and corrected getters return these HeatLoad values, so this 9999.99
                // cap carries through to them.
                this.HeatLoadCooling = Math.Min(9999.99m, heatLoadCooling);
                this.HeatLoadCoolingSH = Math.Min(9999.99m, heatLoadCoolingSH);
                this.HeatLoadHeating = Math.Min(9999.99m, heatLoadHeating);
            }

            // Stored in both branches, so a zero count is kept as 0 rather than left at its
            // previous value.
            this.UnitCount = unitCount;
        }

        /// <summary>
        /// 要求定格能力を設定する
        /// </summary>
        public void SetRequiredRatedCapacity(decimal? ageCoefficient, decimal? capacityCompensationsCoefficient, AcOutdoorUnitCapacity acOutdoorUnitCapacity = null)
        {
        }

        /// <summary>
        /// 補正後能力を設定する
        /// </summary>
        public void SetCorrectedCapacity(decimal? ageCoefficient, decimal? capacityCompensationsCoefficient, AcOutdoorUnitCapacity acOutdoorUnitCapacity = null)
        {
        }

        /// <summary>
        /// 配分割当能力を設定する
        /// </summary>
        public void SetOutdoorUnitDistributedCapacity(AcIndoorUnitCapacityTotal acIndoorUnitCapacityTotal, AcOutdoorUnitCapacity acOutdoorUnitCapacity)
        {
            // A null total or outdoor unit, or a zero corrected cooling total (the divisor),
            // yields 0; cooling and heating are guarded separately, so one can be computed while
            // the other is zero.
            if (acIndoorUnitCapacityTotal == null || acIndoorUnitCapacityTotal.CorrectedCapacityTotalCooling == 0m || acOutdoorUnitCapacity == null)
            {
                this.OutdoorUnitDistributedCapacityCooling = 0m;
            }
            else
            {
                // 対外機台数×対外機補正後能力[冷房]×補正後能力[冷房]
                // ÷補正後能力合計[冷房]（kW）
                // ※小数点３位以下切り捨て
                var capacityCooling = Logic.MathUtilities.RoundDown((decimal)acOutdoorUnitCapacity.UnitCount * acOutdoorUnitCapacity.CorrectedCapacityCooling * this.CorrectedCapacityCooling / acIndoorUnitCapacityTotal.CorrectedCapacityTotalCooling, 2);
                // This room's share is proportional to its corrected capacity within the total;
                // e.g. outdoor unit count 2, outdoor corrected 14.0, this room 3.5 and total 10.0
                // give 2 × 14.0 × 3.5 / 10.0 = 9.8, then RoundDown at two places and the cap.
                this.OutdoorUnitDistributedCapacityCooling = Math.Min(9999.99m, capacityCooling);
            }

            // Heating uses its own total as the divisor, so a zero cooling total does not stop the
            // heating share.
            if (acIndoorUnitCapacityTotal == null || acIndoorUnitCapacityTotal.CorrectedCapacityTotalHeating == 0m || acOutdoorUnitCapacity == null)
            {
                this.OutdoorUnitDistributedCapacityHeating = 0m;
            }
            else
            {
                // 対外機台数×対外機補正後能力[暖房]×補正後能力[暖房]
                // ÷補正後能力合計[暖房]（kW）
                // ※小数点３位以下切り捨て
                var capacityHeating = Logic.MathUtilities.RoundDown((decimal)acOutdoorUnitCapacity.UnitCount * acOutdoorUnitCapacity.CorrectedCapacityHeating * this.CorrectedCapacityHeating / acIndoorUnitCapacityTotal.CorrectedCapacityTotalHeating, 2);
                // Same proportion as cooling with heating values; e.g. 1 unit, outdoor 16.0, room
                // 4.0 and total 8.0 give 8.0.
                this.OutdoorUnitDistributedCapacityHeating = Math.Min(9999.99m, capacityHeating);
            }
        }

        /// <summary>
        /// Acシステムから外気処理ユニット文字列のリストを生成
        /// </summary>
        public static IEnumerable<AcOutdoorAirUnitCapacity> GetItems(AcSystem acSystem, Project project)
        {
            // Stays empty when no zone, room or qualifying V system matches.
            var outdoorAirCapaItem = new List<AcOutdoorAirUnitCapacity>();

            //同じ系統の機器をリストアップ
            var zoneApps = project.ApplianceContainer.ZoneApps.Where(zoneApp => zoneApp.SystemUid == acSystem.Uid);
            // Zones belong to the system when their SystemUid equals acSystem.Uid, and each zone's
            // AC rooms are then matched through ZoneUid.
            foreach (var zoneApp in zoneApps)
            {
                //機器に紐づいている室を取得
                var acRooms = project.AcContainer.Rooms.Where(x => x.ZoneUid == zoneApp.Uid);
                foreach (var acRoom in acRooms)
                {
                    //室を含む系統をリストアップ
                    List<VSystem> vSystems = new List<VSystem>();
                    // Only the first AppInfo whose VSystemUid matches is checked for each V
                    // system.
                    foreach (var vSystem in VContainer.GetVSystems(project, acRoom.Uid))
                    {
                        //外気機系統を取得
                        var outdoorAppInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(info => info.VSystemUid == vSystem.Uid);
                        // A missing AppInfo makes the comparison false, so that V system is
                        // skipped.
                        if (outdoorAppInfo?.IsVAppliance == true)
                        {
                            // TryItem may yield null, which the group check on the next line
                            // guards against.
                            var outdoorSelectionInfo = project.ApplianceContainer.SelectionInfos.TryItem(outdoorAppInfo.SelectionInfoUid);
                            // 全熱交換器も外気処理ユニットと同じ入力
                            if (outdoorSelectionInfo?.Group != null && EqDataModel.ApplianceGroup.IsOutdoorAirTreatment(outdoorSelectionInfo.Group.EqCategoryCode))
                            {
                                // Only qualifying systems are collected, so a room whose V systems
                                // all fail the check produces no item.
                                vSystems.Add(vSystem);
                            }
                        }
                    }

                    // 外気処理ユニット系統が接続している室は全て生成
                    if (vSystems.Count != 0)
                    {
                        //結果クラスにセット
                        var item = new AcOutdoorAirUnitCapacity();
                        // The room comes from RoomContainer by the AC room's Uid and may be null;
                        // the item is still created, with zero loads.
                        var room = project.RoomContainer.Items.TryItem(acRoom.Uid);
                        item.Room = room;
                        item.VSystems = vSystems;

                        //室存在チェック
                        decimal heatLoadCoolingTH = 0;
                        // The loads start at zero, so a missing room or a null load value ends up
                        // as a zero load.
                        decimal heatLoadCoolingSH = 0;
                        decimal heatLoadHeating = 0;
                        if (room != null)
                        {
                            // The selection mode picks the load source: simple totals, LocalLoad,
                            // or LoadValue for every other mode.
                            switch (project.BuildingInfo.SelectionMode)
                            {
                                case ModelConstants.SelectionModes.簡易選定モード:
                                    // Simple mode has no sensible cooling value, so SH is fixed at
                                    // 0 and only the simple totals are used.
                                    heatLoadCoolingTH = room.LoadValue.SimpleTotalCooling ?? default(decimal);
                                    heatLoadCoolingSH = 0m;
                                    heatLoadHeating = room.LoadValue.SimpleTotalHeating ?? default(decimal);
                                    break;

                                case ModelConstants.SelectionModes.簡易選定モード_熱負荷:
                                    // The MaxTimeType of OutdoorAirCoolingLHTime is reused for
                                    // both the total and SH series, so both cooling values come
                                    // from the same time type.
                                    var maxTimeType = room.LocalLoad.OutdoorAirCoolingLHTime.MaxTimeType;
                                    heatLoadCoolingTH = room.LocalLoad.OutdoorAirCoolingTime.GetValue(maxTimeType) ?? default(decimal);
                                    heatLoadCoolingSH = room.LocalLoad.OutdoorAirCoolingSHTime.GetValue(maxTimeType) ?? default(decimal);
                                    heatLoadHeating = room.LocalLoad.OutdoorAirHeating ?? default(decimal);
                                    break;

                                default:
                                    // This mirrors the previous branch but reads LoadValue instead
                                    // of LocalLoad, and it covers any mode not listed above.
                                    var maxTimeTypeLoad = room.LoadValue.OutdoorAirCoolingLHTime.MaxTimeType;
                                    heatLoadCoolingTH = room.LoadValue.OutdoorAirCoolingTime.GetValue(maxTimeTypeLoad) ?? default(decimal);
                                    heatLoadCoolingSH = room.LoadValue.OutdoorAirCoolingSHTime.GetValue(maxTimeTypeLoad) ?? default(decimal);
                                    heatLoadHeating = room.LoadValue.OutdoorAirHeating ?? default(decimal);
                                    break;
                            }
                        }

                        // A unit count of 1 makes each load the room value divided by 1000 before
                        // rounding; e.g. a room cooling load of 3456 gives 3.456, then RoundUp at
                        // two places.
                        item.SetHeatLoad(heatLoadCoolingTH, heatLoadCoolingSH, heatLoadHeating, 1);

                        outdoorAirCapaItem.Add(item);
                    }
                }
            }

            // The list is returned as built, in zone, room and V-system order.
            return outdoorAirCapaItem;
        }
    }

}
