/*
 * Picks air-conditioning and fan appliance specs from a maker catalog and wraps them in
 * ApplianceInfo records that carry a selection info, a unit count and an auto-selection target.
 * Candidates come from GetApplianceSpecs, which reads a catalog group and can filter by
 * power-supply frequency. A required capacity is then taken either from load values or from
 * required rated capacity times unit count, depending on the selection criterion.
 * GetOptimalAppliance chooses the lowest-cooling candidate that meets that capacity for a given
 * count. Outdoor, multi-indoor and package paths build on these helpers; the package indoor unit
 * is matched to the outdoor spec through the catalog's set combinations, so the outdoor unit must
 * be chosen first. Specs picked from a candidate list are stored as the result of DeepClone,
 * called between Project.PauseRecord and Project.ResumeRecord, and a failed selection yields an
 * ApplianceInfo holding an empty ApplianceSpec.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Logic
{
    public static class ApplianceSelectionLogic
    {
        #region 外返機器取得

        /// <summary>
        /// 外返機器取得
        /// </summary>
        /// <param name="applianceSpecs">対象の機器リスト</param>
        /// <param name="oldApplianceSpec">既に選択している機器</param>
        /// <returns></returns>
        public static ApplianceSpec GetFanAppliance(IEnumerable<ApplianceSpec> applianceSpecs, ApplianceSpec oldApplianceSpec)
        {
            // Keeps the previous choice when a candidate with the same Key is still offered.
            // Otherwise it falls back to the first candidate, and an empty list gives null. With
            // no previous spec, the key being compared is null.
            var retValue = applianceSpecs.FirstOrDefault(app => app.Key == oldApplianceSpec?.Key) ?? applianceSpecs.FirstOrDefault();
            return retValue;
        }

        /// <summary>
        /// 外返機器選定
        /// </summary>
        /// <param name="selectionInfo">機器選定情報</param>
        /// <param name="oldApplianceSpec">既に選択している機器</param>
        /// <param name="powerSupplyFrequency">電源周波数</param>
        /// <returns>機器情報（1台）。候補がない場合は空の機器情報</returns>
        public static ApplianceInfo FanApplianceInfoSelection(ApplianceSelectionInfo selectionInfo, ApplianceSpec oldApplianceSpec,
            ModelConstants.PowerSupplyFrequencys powerSupplyFrequency)
        {
            // Count is fixed at 1 for a fan selection, and SelectionInfo is set even when no spec
            // is found.
            var retValue = new ApplianceInfo()
            {
                SelectionInfo = selectionInfo,
                Count = 1,
            };

            // Candidates are the selection group's specs in the selection's catalog, filtered by
            // power-supply frequency, so a previous spec that no longer supports the frequency is
            // replaced by the first remaining candidate.
            var applianceSpec = GetFanAppliance(GetApplianceSpecs(selectionInfo.MakerCatalog, selectionInfo.Group, powerSupplyFrequency), oldApplianceSpec);
            if (applianceSpec != null)
            {
                // The stored spec is what DeepClone returns, and the call is bracketed by
                // PauseRecord and ResumeRecord.
                Project.PauseRecord();
                retValue.Spec = applianceSpec.DeepClone();
                Project.ResumeRecord();
            }
            else
            {
                // With no candidate the caller still gets an ApplianceInfo, holding a new empty
                // ApplianceSpec, instead of null.
                retValue.Spec = new ApplianceSpec();
            }

            return retValue;
        }

        #endregion

        #region 空調機器情報取得

        #region 室外機器情報

        /// <summary>
        /// 室外機器情報リスト取得
        /// </summary>
        /// <param name="system">空調方式</param>
        /// <param name="powerSupplyFrequency">電源周波数</param>
        /// <param name="acUnitSelectionCriteria">空調機選定基準</param>
        /// <returns>室外機器情報リスト</returns>
        public static IEnumerable<ApplianceInfo> GetOutdoorApplianceInfos(
            AcSystem system,
            ModelConstants.PowerSupplyFrequencys powerSupplyFrequency,
            ModelConstants.AcUnitSelectionCriterias acUnitSelectionCriteria)
        {
            // Always a one-element list, because GetOutdoorApplianceInfo never returns null.
            var retList = new List<ApplianceInfo>()
            {
                GetOutdoorApplianceInfo(system, powerSupplyFrequency, acUnitSelectionCriteria)
            };

            return retList;
        }

        /// <summary>
        /// 室外機選定
        /// </summary>
        /// <param name="system">空調方式</param>
        /// <param name="powerSupplyFrequency">電源周波数</param>
        /// <param name="acUnitSelectionCriteria">空調機選定基準</param>
        /// <returns>室外機</returns>
        public static ApplianceInfo GetOutdoorApplianceInfo(
            AcSystem system,
            ModelConstants.PowerSupplyFrequencys powerSupplyFrequency,
            ModelConstants.AcUnitSelectionCriterias acUnitSelectionCriteria)
        {
            // An outdoor unit is always sized to meet the whole requirement with a single unit.
            const int count = 1;

            // retValue stays null when there is no SystemLoad, or when there is no existing entry
            // and the catalog gives no candidates; both cases reach the empty fallback at the end.
            ApplianceInfo retValue = null;

            // システム負荷がない場合は、室外機選定は行わない
            if (system.SystemLoad != null)
            {
                //既に選定した室外機を取得する
                ApplianceSelectionInfo selectionInfo = system.OutdoorSelectionInfo;
                // Entries flagged IsAddedAppliance are skipped, so only the first other entry
                // counts as the current outdoor unit.
                var oldApplianceInfo = system.OutdoorApplianceInfoList.FirstOrDefault(info => info.IsAddedAppliance == false);
                // The existing entry is the default result. A direct-input entry is returned
                // unchanged, and so is a non-direct one when no candidates are found.
                retValue = oldApplianceInfo;

                //直接入力でない場合は自動選定の対象とする
                if (oldApplianceInfo == null || oldApplianceInfo.IsDirectInput == false)
                {
                    //室外機候補の取得
                    var applianceSpecs = GetApplianceSpecs(selectionInfo.MakerCatalog, selectionInfo.Group, powerSupplyFrequency);
                    // If there are no candidates, no new selection is made and the existing entry
                    // (or null) carries through.
                    if (applianceSpecs.Any())
                    {
                        //必要容量の取得
                        AcCapacity necessaryCapacity = new AcCapacity();
                        // Under the メーカー補正係数基準 criterion the need is the required rated capacity
                        // times the unit count, e.g. 14.0 × 2 units gives 28.0 for cooling.
                        if (acUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                        {
                            necessaryCapacity.Cooling = system.AcOutdoorUnitCapacity.RequiredRatedCapacityCooling * system.AcOutdoorUnitCapacity.UnitCount;
                            necessaryCapacity.Heating = system.AcOutdoorUnitCapacity.RequiredRatedCapacityHeating * system.AcOutdoorUnitCapacity.UnitCount;
                        }
                        else
                        {
                            // Otherwise the system load is used, with a missing value read as 0. A
                            // 0 need is met by the first candidate in ascending cooling order that
                            // has a cooling capacity.
                            necessaryCapacity.Cooling = system.SystemLoad.NecessaryCoolingCapacity ?? 0;
                            necessaryCapacity.Heating = system.SystemLoad.NecessaryHeatingCapacity ?? 0;
                        }

                        //最適な機器を取得
                        var newApplianceSpec = GetOptimalAppliance(applianceSpecs, necessaryCapacity, count);

                        // The indoor/outdoor capacity-ratio check runs only outside the maker
                        // criterion, and only when OutdoorCalcCondition enables it.
                        if (acUnitSelectionCriteria != ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                        {
                            //室内室外容量比上限値を満たすように機器選定を行う
                            if (system.OutdoorCalcCondition.IsOutdoorApplianceCapacityRatio)
                            {
                                newApplianceSpec = GetOutdoorApplianceInfo_CapacityRatio(applianceSpecs, newApplianceSpec, system);
                            }
                        }

                        //自動選定対象はデフォルトにする。
                        ModelConstants.AutoSelectionTargets autoSelectionTarget = ModelConstants.DefaultMultiAcOutdoorAutoSelectionTarget;

                        retValue = new ApplianceInfo()
                        {
                            SelectionInfo = selectionInfo,
                            AutoSelectionTarget = autoSelectionTarget,
                            Count = count
                        };

                        // The catalog spec goes through DeepClone between PauseRecord and
                        // ResumeRecord before it is stored on the new info.
                        Project.PauseRecord();
                        var newSpec = newApplianceSpec.DeepClone();
                        Project.ResumeRecord();
                        retValue.Spec = newSpec;
                        // Capacities are trimmed and the operation type recorded according to
                        // OutdoorSelectionInfo's group, after cloning, so the catalog entry itself
                        // is not passed to SetAcAppliacneSpec.
                        SetAcAppliacneSpec(retValue.Spec, selectionInfo);
                    }
                }
            }

            // Count null marks that no unit count applies. SetAcAppliacneSpec still runs on the
            // empty spec, so an outdoor group still records its AcOperationType.
            if (retValue == null)
            {
                //空調機器がない場合は、空の機器情報を設定する
                retValue = new ApplianceInfo()
                {
                    SelectionInfo = system.OutdoorSelectionInfo,
                    Spec = new ApplianceSpec(),
                    AutoSelectionTarget = ModelConstants.DefaultMultiAcOutdoorAutoSelectionTarget,
                    Count = null
                };

                SetAcAppliacneSpec(retValue.Spec, retValue.SelectionInfo);
            }

            return retValue;
        }

        /// <summary>
        /// 室内室外容量比上限値を満たすような室外機器を取得
        /// </summary>
        /// <param name="appSpecs">室外機選定マスタ</param>
        /// <param name="appSpec">室外機</param>
        /// <param name="system">空調システム</param>
        /// <returns>室外機</returns>
        private static ApplianceSpec GetOutdoorApplianceInfo_CapacityRatio(IEnumerable<ApplianceSpec> appSpecs, ApplianceSpec appSpec, AcSystem system)
        {
            // Starts from the spec GetOptimalAppliance chose and returns it unchanged unless the
            // ratio limit is exceeded and larger candidates exist.
            var retValue = appSpec;
            var indoorCapacity = system.TotalIndoorCapacity;

            // The ratio comes from AcSystem.CalcOutdoorApplianceCapacityRatio, using total indoor
            // cooling and the spec's cooling. A null ratio is read as 0, so it never triggers a
            // change.
            if ((AcSystem.CalcOutdoorApplianceCapacityRatio(indoorCapacity.Cooling, retValue.CoolingCapacity, 1) ?? 0) >
                system.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMax)
            {
                // A null or non-positive indoor cooling total leaves the spec as it is.
                if (indoorCapacity.Cooling > 0)
                {
                    // Only candidates at least as large as the current spec in both cooling and
                    // heating qualify; missing candidate capacities count as 0. If the current
                    // spec's own capacity is null, the lifted comparison is false and nothing
                    // qualifies.
                    var list = appSpecs.Where(item =>
                                            item.CoolingCapacity.GetValueOrDefault() >= retValue.CoolingCapacity &&
                                            item.HeatingCapacity.GetValueOrDefault() >= retValue.HeatingCapacity);

                    if (list.Any())
                    {
                        // OrderBy buffers the filtered candidates when the loop starts, so
                        // reassigning retValue inside the loop does not change which candidates
                        // the captured filter admitted. The walk stops at the first candidate
                        // within the limit; if none is within it, it ends on the highest-cooling
                        // candidate.
                        foreach (var tempRetValue in list.OrderBy(app => app.CoolingCapacity))
                        {
                            retValue = tempRetValue;
                            if ((AcSystem.CalcOutdoorApplianceCapacityRatio(indoorCapacity.Cooling, tempRetValue.CoolingCapacity, 1) ?? 0) <=
                                system.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMax)
                            {
                                break;
                            }
                        }
                        // Re-resolves to the first catalog entry, in the original order, with the
                        // same cooling and heating pair. This matches how GetOptimalAppliance
                        // settles ties.
                        retValue = appSpecs.FirstOrDefault(app => app.CoolingCapacity == retValue.CoolingCapacity && app.HeatingCapacity == retValue.HeatingCapacity);
                    }
                }
            }

            return retValue;
        }
        #endregion

        #region 室内機器情報
        /// <summary>
        /// 室内機器情報リスト取得
        /// </summary>
        /// <param name="acZone">空調ゾーン</param>
        /// <param name="powerSupplyFrequency">電源周波数</param>
        /// <param name="acUnitSelectionCriteria">空調機選定基準</param>
        /// <param name="zoneApplianceInfoList">空調ゾーンの機器情報リスト</param>
        /// <returns>室内機器情報リスト</returns>
        public static IEnumerable<ApplianceInfo> GetIndoorApplianceInfos(
            AcZone acZone, ModelConstants.PowerSupplyFrequencys powerSupplyFrequency,
            ModelConstants.AcUnitSelectionCriterias acUnitSelectionCriteria,
            IEnumerable<ZoneApplianceInfo> zoneApplianceInfoList)
        {
            // The unit count given to entries created under the メーカー補正係数基準 criterion.
            const int multiUnitCount = 1;

            var retValue = new List<ApplianceInfo>();

            // 機選定終わっている室内機器情報リストの候補
            var targetSelectionInfos = zoneApplianceInfoList
                .Select(item => item.SelectionInfo);

            // 直接入力のゾーン
            var indirectApplianceInfos = zoneApplianceInfoList
                .Select(item => item.ApplianceInfo)
                .Where(info => info != null && info.IsDirectInput == true);

            // Direct-input entries are a subset of all entries, so this count is never negative.
            // When it is non-zero it is the positive divisor for the shared load.
            var unInputIndirectApplianceCount = targetSelectionInfos.Count() - indirectApplianceInfos.Count();

            // 対象ゾーンがある間はループ処理
            // 直接入力以外がある場合
            if (unInputIndirectApplianceCount != 0)
            {

                var indoorApplianceSpecGroups = new List<ApplianceSpecGroup>();
                var indoorApplianceSpecs = new List<ApplianceSpec>();
                //AcZoneが持つメーカーカタログから取得
                if (acZone.System.OutdoorSelectionInfo.MakerCatalog != null
                    && ApplianceContainer.IsMakerCatalogCanLoad(acZone.System.OutdoorSelectionInfo.MakerCatalog)
                    && acZone.System.OutdoorSelectionInfo.MakerCatalog.Entity != null)
                {
                    var catalog = acZone.System.OutdoorSelectionInfo.MakerCatalog.Entity;
                    // The catalog's group combinations for the outdoor group decide which indoor
                    // groups may be paired with this system.
                    var acGroupCombinations = catalog.AcGroupCombinations.Where(item =>
                        item.OutdoorGroupKey == acZone.System.OutdoorSelectionInfo.Group.Key);

                    foreach (var acGroupCombination in acGroupCombinations)
                    {
                        var indoorSpecGroups = catalog.ApplianceSpecGroups.Where(group =>
                            group.GroupKey == acGroupCombination.IndoorGroupKey);
                        indoorApplianceSpecGroups.AddRange(indoorSpecGroups);
                    }

                    // Each allowed spec group contributes the catalog specs with its SpecKey that
                    // support the power-supply frequency.
                    foreach (var applianceSpecGroup in indoorApplianceSpecGroups)
                    {
                        //室内機候補の取得
                        var applianceSpecs = catalog.ApplianceSpecs.Where(app =>
                            app.Key == applianceSpecGroup.SpecKey && ApplianceContainer.ContainsPowerSupply(app, powerSupplyFrequency));
                        indoorApplianceSpecs.AddRange(applianceSpecs);
                    }
                }

                // Computed once for the whole zone: the Stabro load, less direct-input capacity,
                // shared evenly over the non-direct entries.
                var necessaryCapacity = GetMultiIndoorUnitNecessaryCapacityStabroCriteria(
                    acZone, indirectApplianceInfos, unInputIndirectApplianceCount);

                for (int index = 0; index < zoneApplianceInfoList.Count(); index++)
                {
                    // 追加対象の初期値
                    var zoneAppInfo = zoneApplianceInfoList.ElementAtOrDefault(index);
                    var appInfo = zoneAppInfo.ApplianceInfo;
                    // Under the maker criterion each entry's own AcIndoorUnitCapacity replaces the
                    // shared value. This happens before the direct-input check, so it is
                    // recomputed for every entry.
                    if (acUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                    {
                        necessaryCapacity = GetMultiIndoorUnitNecessaryCapacityMakerCriteria(zoneAppInfo.AcIndoorUnitCapacity);
                    }

                    // 個別直接入力の場合は処理不要
                    if (appInfo == null || appInfo.IsDirectInput == false)
                    {
                        ApplianceSelectionInfo selectionInfo = targetSelectionInfos.ElementAtOrDefault(index);

                        // 必要容量が満たせる機器のリストを取得
                        var indoorAppSpecs = indoorApplianceSpecGroups
                            .Where(group => group.GroupKey == selectionInfo.Group.Key)
                            .SelectMany(group =>
                                indoorApplianceSpecs.Where(app =>
                                    app.Key == group.SpecKey)
                            )
                            .ToList();

                        // 機器選択
                        if (indoorAppSpecs.Any())
                        {
                            //もしなかったら既存機器を登録
                            if (appInfo == null)
                            {
                                // A new info gets 能力 with count 1 under the maker criterion, so
                                // capacity is chosen for a fixed count; otherwise it gets the
                                // default indoor target.
                                appInfo = new ApplianceInfo();

                                if (acUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                                {
                                    appInfo.AutoSelectionTarget = ModelConstants.AutoSelectionTargets.能力;
                                    appInfo.Count = multiUnitCount;
                                }
                                else
                                {
                                    appInfo.AutoSelectionTarget = ModelConstants.DefaultMultiAcIndoorAutoSelectionTarget;
                                }

                                // Previous results are matched by zone Uid and position index
                                // stored in the tag, so reordering entries changes which previous
                                // info is picked up.
                                var oldAppInfo = Project.Current.ApplianceContainer.PrevAppInfos.FirstOrDefault(info =>
                                {
                                    var tag = info.Tag as ApplianceInfo.ApplianceInfoTag;
                                    if (tag != null)
                                    {
                                        return tag.Uid == acZone.Uid && tag.Index == index;
                                    }
                                    return false;
                                });

                                if (oldAppInfo != null)
                                {
                                    // Carries over the previous count, spec and target, which may
                                    // turn 手動 or an unmatched 台数 into 最小台数.
                                    OldMergeApplianceInfo(appInfo, oldAppInfo, selectionInfo, indoorAppSpecs);
                                }
                            }

                            if (indoorAppSpecs.Any())
                            {
                                appInfo.SelectionInfo = selectionInfo;
                                // 台数 recomputes the count for the current model, 能力 recomputes the
                                // model for the current count, and any other target goes to
                                // GetIndoorApplianceInfo, which picks both.
                                if (appInfo.AutoSelectionTarget == ModelConstants.AutoSelectionTargets.台数)
                                {
                                    appInfo = GetIndoorApplianceInfo_Count(appInfo, indoorAppSpecs, necessaryCapacity);
                                }
                                else if (appInfo.AutoSelectionTarget == ModelConstants.AutoSelectionTargets.能力)
                                {
                                    appInfo = GetIndoorApplianceInfo_Capacity(appInfo, indoorAppSpecs, necessaryCapacity);
                                }
                                else
                                {
                                    appInfo = GetIndoorApplianceInfo(appInfo, indoorAppSpecs, necessaryCapacity, acZone.System, acUnitSelectionCriteria);
                                }
                            }
                        }

                        // 選定失敗した場合は空の機器情報を設定する
                        if (appInfo == null)
                        {
                            appInfo = new ApplianceInfo()
                            {
                                Spec = new ApplianceSpec(),
                                SelectionInfo = selectionInfo,
                                AutoSelectionTarget = ModelConstants.DefaultMultiAcIndoorAutoSelectionTarget,
                                Count = null
                            };
                        }
                    }

                    // Every entry is added in input order, direct or not, so in this branch the
                    // result has one element per zone entry.
                    retValue.Add(appInfo);
                }
            }
            else
            {
                // All entries are direct input here, so only they are returned, unchanged.
                retValue.AddRange(indirectApplianceInfos);
            }

            return retValue;
        }

        /// <summary>
        /// 多対多形式の室内機の空調負荷を取得(スタブロ基準)
        /// </summary>
        /// <param name="acZone">空調ゾーン</param>
        /// <param name="system">空調システム</param>
        /// <returns>機の空調機容量</returns>
        public static AcCapacity GetMultiIndoorNecessaryCapacityStabroCriteria(AcZone acZone, AcSystem system)
        {
            // Reads the zone's load values; the system's indoor conditions decide whether the
            // sensible-heat load is scaled.
            var cooling = acZone.LoadValue.NecessaryCoolingCapacity;
            var sh = acZone.LoadValue.NecessaryCoolingSHCapacity;
            var heating = acZone.LoadValue.NecessaryHeatingCapacity;

            if (system.IndoorCalcCondition.IsSelectionSensibleHeatRatio)
            {
                // With a sensible heat ratio of 70, a sensible load of 8.0 becomes 8.0 / 0.7 =
                // 11.428…, rounded down to 11.42.
                sh = CalcNecessaryCoolingSHCapacity(sh, system.IndoorCalcCondition.SensibleHeatRatio);
            }

            // Cooling is the larger of total cooling and the scaled sensible load. For example,
            // 10.0 and 11.42 give 11.42, so a low sensible heat ratio can drive the cooling
            // requirement.
            var coolingvalue = MathUtilities.MaxValue(cooling, sh);

            return new AcCapacity()
            {
                Cooling = coolingvalue,
                Heating = heating
            };
        }

        /// <summary>
        /// 多対多形式の室内機の空調負荷を取得
        /// </summary>
        /// <param name="acZone">空調ゾーン</param>
        /// <param name="acDirectInputApplianceList">直接入力の室内機器情報リスト</param>
        /// <param name="count">選択可能機器の数</param>
        /// <returns>機の空調機容量</returns>
        private static AcCapacity GetMultiIndoorUnitNecessaryCapacityStabroCriteria(AcZone acZone, IEnumerable<ApplianceInfo> acDirectInputApplianceList, int count)
        {
            // Starts from the zone's Stabro load for the zone's own system.
            var stabroCapacity = GetMultiIndoorNecessaryCapacityStabroCriteria(acZone, acZone.System);

            decimal? coolingValue;
            decimal? heatingValue;

            //直接入力の室内機の容量を差し引き、残りの負荷を直接入力以外の台数で割り戻す
            //直接入力の室内機だけで負荷を超過した場合は0が格納される
            var coolingCapacity = stabroCapacity.Cooling ?? 0;
            // Sum over nullable decimals skips null products and gives 0 for an empty list, so a
            // direct-input unit with a null capacity or count subtracts nothing.
            var acSumValue = acDirectInputApplianceList.Sum(appInfo => appInfo.Spec.CoolingCapacity * appInfo.Count);
            // Example: zone cooling 20.0 less two direct-input units of 4.0 leaves 12.0. With 3
            // non-direct entries the result below is 4.0 each.
            coolingValue = coolingCapacity - acSumValue;
            var heatingCapacity = stabroCapacity.Heating ?? 0;
            acSumValue = acDirectInputApplianceList.Sum(appInfo => appInfo.Spec.HeatingCapacity * appInfo.Count);
            heatingValue = heatingCapacity - acSumValue;
            // If direct-input units exceed the load, the remainder is clamped to 0, so each
            // non-direct entry needs no capacity rather than a negative one.
            if (coolingValue < 0)
            {
                coolingValue = 0;
            }
            if (heatingValue < 0)
            {
                heatingValue = 0;
            }

            // The caller passes only a non-zero count, so the division is always defined.
            var retValue = new AcCapacity
            {
                Cooling = coolingValue / count,
                Heating = heatingValue / count
            };

            return retValue;
        }

        /// <summary>
        /// 多対多形式の室内機の空調負荷を取得(メーカー補正係数を掛けたもの)
        /// </summary>
        /// <param name="acIndoorUnitCapacity">空調ゾーン</param>
        /// <returns>機の空調機容量</returns>
        private static AcCapacity GetMultiIndoorUnitNecessaryCapacityMakerCriteria(AcIndoorUnitCapacity acIndoorUnitCapacity)
        {
            // Required rated capacities are multiplied by the unit count, so the result is the
            // total for all units of this entry.
            var cooling = acIndoorUnitCapacity.RequiredRatedCapacityCooling * acIndoorUnitCapacity.UnitCount;
            decimal? sh = acIndoorUnitCapacity.RequiredRatedCapacityCoolingSH * acIndoorUnitCapacity.UnitCount;
            var heating = acIndoorUnitCapacity.RequiredRatedCapacityHeating * acIndoorUnitCapacity.UnitCount;

            // Only an explicit IsSHFUse of true scales the sensible load; null counts as false.
            if (acIndoorUnitCapacity.IsSHFUse == true)
            {
                sh = CalcNecessaryCoolingSHCapacity(sh, acIndoorUnitCapacity.SHF);
            }

            // A null sensible load counts as 0 here, so cooling alone decides.
            decimal? coolingvalue = MathUtilities.MaxValue(cooling, sh ?? 0);

            return new AcCapacity()
            {
                Cooling = coolingvalue,
                Heating = heating
            };
        }

        /// <summary>
        /// 変更前の室内機器情報を新しい室内機器情報へ引き継ぐ
        /// </summary>
        /// <param name="appInfo">変更後の室内機情報</param>
        /// <param name="oldAppInfo">変更前の室内機情報</param>
        /// <param name="selectionInfo"></param>
        /// <param name="indoorApplianceSpecs"></param>
        private static void OldMergeApplianceInfo(
            ApplianceInfo appInfo,
            ApplianceInfo oldAppInfo,
            ApplianceSelectionInfo selectionInfo,
            IEnumerable<ApplianceSpec> indoorApplianceSpecs)
        {
            //最適空調機器の選択しなおし
            appInfo.Count = oldAppInfo.Count;
            // The previous spec is carried over without cloning, and Count is carried over as it
            // stood.
            appInfo.Spec = oldAppInfo.Spec;

            // 手動 is never carried over; it becomes 最小台数 so the entry is selected automatically
            // again.
            var autoSelectionTarget = oldAppInfo.AutoSelectionTarget;
            //もし手動なら最小台数に
            if (autoSelectionTarget == ModelConstants.AutoSelectionTargets.手動)
            {
                autoSelectionTarget = ModelConstants.AutoSelectionTargets.最小台数;
            }
            //台数　且つ　メーカー、型式が一致してない時は最小台数に
            else if (autoSelectionTarget == ModelConstants.AutoSelectionTargets.台数 &&
                     !selectionInfo.Equals(oldAppInfo.SelectionInfo))
            {
                // When the selection info has changed, a 台数 entry keeps its count only if the new
                // candidates include a spec with exactly the old cooling and heating pair. The
                // first such candidate is used.
                var findSpec = indoorApplianceSpecs.FirstOrDefault(x => x.CoolingCapacity == oldAppInfo.Spec.CoolingCapacity &&
                                                                        x.HeatingCapacity == oldAppInfo.Spec.HeatingCapacity);
                if (findSpec != null)
                {
                    Project.PauseRecord();
                    var newSpec = findSpec.DeepClone();
                    Project.ResumeRecord();
                    appInfo.Spec = newSpec;
                }
                else
                {
                    // With no matching capacity pair, the fixed count has nothing to apply to, so
                    // the entry falls back to 最小台数.
                    autoSelectionTarget = ModelConstants.AutoSelectionTargets.最小台数;
                }
            }

            appInfo.AutoSelectionTarget = autoSelectionTarget;
        }

        /// <summary>
        /// 室内機器情報を選択状態で初期化
        /// </summary>
        /// <param name="applianceInfo">新規の室内機器情報</param>
        private static ApplianceInfo InitApplianceInfo(ApplianceInfo applianceInfo)
        {
            // 選定情報と自動選定対象のみ引き継ぐ
            var retValue = new ApplianceInfo
            {
                SelectionInfo = applianceInfo.SelectionInfo,
                AutoSelectionTarget = applianceInfo.AutoSelectionTarget
            };

            // Spec and Count are left unset; each indoor selector fills them in afterwards.
            return retValue;
        }

        /// <summary>
        /// 室内機器情報を取得（AutoSelectionTargetsが'最小台数'の場合に使用）
        /// </summary>
        /// <param name="applianceInfo">空調機器</param>
        /// <param name="indoorApplianceSpecs">対象の機器リスト</param>
        /// <param name="necessaryCapacity">必要容量</param>
        /// <param name="acSystem"></param>
        /// <param name="acUnitSelectionCriteria"></param>
        /// <returns>室内機器情報</returns>
        private static ApplianceInfo GetIndoorApplianceInfo(ApplianceInfo applianceInfo, IEnumerable<ApplianceSpec> indoorApplianceSpecs, AcCapacity necessaryCapacity, AcSystem acSystem, ModelConstants.AcUnitSelectionCriterias acUnitSelectionCriteria)
        {
            // Returns a new info, so fields other than selection info and target are not carried
            // over from the input.
            var retValue = InitApplianceInfo(applianceInfo);
            // Candidates within the maximum-capacity limit, highest cooling first, or just the
            // lowest-cooling spec when none is within it.
            var belowMaxCapacityApplianceSpecs = GetBelowMaxCapacityApplianceSpec(indoorApplianceSpecs, acSystem, acUnitSelectionCriteria);

            // The count is sized on the largest allowed spec, giving the fewest units.
            var count = CalcApplianceNum(belowMaxCapacityApplianceSpecs.FirstOrDefault(), necessaryCapacity);

            // 最適の機器を取得
            var newApplianceSpec = GetOptimalAppliance(belowMaxCapacityApplianceSpecs, necessaryCapacity, count);

            Project.PauseRecord();
            var newSpec = newApplianceSpec.DeepClone();
            Project.ResumeRecord();
            retValue.Spec = newSpec;
            // Trims capacities per the entry's selection group after cloning.
            SetAcAppliacneSpec(retValue.Spec, retValue.SelectionInfo);
            retValue.Count = count;

            return retValue;
        }

        /// <summary>
        /// 室内機器情報を取得（AutoSelectionTargetsが'能力'の場合に使用）
        /// </summary>
        /// <param name="applianceInfo">室内機</param>
        /// <param name="applianceSpecs">室内機候補のリスト</param>
        /// <param name="necessaryCapacity">必要容量</param>
        /// <returns>室内機器情報</returns>
        private static ApplianceInfo GetIndoorApplianceInfo_Capacity(ApplianceInfo applianceInfo, IEnumerable<ApplianceSpec> applianceSpecs, AcCapacity necessaryCapacity)
        {
            var retValue = InitApplianceInfo(applianceInfo);
            // The stored count is kept and only the model is chosen; a null count is read as 0.
            var count = ConvertUtilities.ToInt(applianceInfo.Count.GetValueOrDefault());

            // 最適の機器を取得
            var newApplianceSpec = GetOptimalAppliance(applianceSpecs, necessaryCapacity, count);

            Project.PauseRecord();
            var newSpec = newApplianceSpec.DeepClone();
            Project.ResumeRecord();
            retValue.Spec = newSpec;
            // As in the other selectors, capacities are trimmed per group on the clone.
            SetAcAppliacneSpec(retValue.Spec, retValue.SelectionInfo);
            retValue.Count = count;

            return retValue;
        }

        /// <summary>
        /// 室内機器情報を取得（AutoSelectionTargetsが'台数'の場合に使用）
        /// </summary>
        /// <param name="applianceInfo">室内機</param>
        /// <param name="applianceSpecs">室内機候補のリスト</param>
        /// <param name="necessaryCapacity">必要容量</param>
        /// <returns>室内機器情報</returns>
        private static ApplianceInfo GetIndoorApplianceInfo_Count(ApplianceInfo applianceInfo, IEnumerable<ApplianceSpec> applianceSpecs, AcCapacity necessaryCapacity)
        {
            var retValue = InitApplianceInfo(applianceInfo);
            // Looks the current model up by Key among the latest candidates, so catalog values
            // replace a spec entered by hand and then reselected.
            var appSpec = applianceSpecs.FirstOrDefault(x => x.Key == applianceInfo.Spec.Key);

            // 手動指定で入力して再選定したアプライアンスは別の型番に変わっている場合がある為、
            // 最新の型番で再選定する。
            if (appSpec != null)
            {
                Project.PauseRecord();
                var newSpec = appSpec.DeepClone();
                Project.ResumeRecord();
                retValue.Spec = newSpec;
                SetAcAppliacneSpec(retValue.Spec, retValue.SelectionInfo);
            }
            else
            {
                // If the model is no longer a candidate, the existing spec object is kept as it
                // is, without cloning.
                retValue.Spec = applianceInfo.Spec;
            }

            decimal? valueCalcCooling = null;
            decimal? valueCalcHeating = null;

            // 冷房容量と暖房容量から必要台数を算出
            if (necessaryCapacity.Cooling != null && retValue.Spec.CoolingCapacity != null && retValue.Spec.CoolingCapacity != 0)
            {
                // Cooling need divided by per-unit cooling, passed to RoundUp with 0 digits. For
                // example, 10.0 / 4.5 = 2.22…. A null or zero capacity skips that direction.
                valueCalcCooling = MathUtilities.RoundUp(necessaryCapacity.Cooling / retValue.Spec.CoolingCapacity, 0);
            }
            if (necessaryCapacity.Heating != null && retValue.Spec.HeatingCapacity != null && retValue.Spec.HeatingCapacity != 0)
            {
                valueCalcHeating = MathUtilities.RoundUp(necessaryCapacity.Heating / retValue.Spec.HeatingCapacity, 0);
            }

            // The larger of the cooling and heating counts is used.
            int? count = ConvertUtilities.ToNullableInt(MathUtilities.MaxValue(valueCalcCooling, valueCalcHeating));

            // Clamped to 1..99. If both directions were skipped and count is null, lifted
            // comparisons with null are false, so both clamps are bypassed and Count stays null.
            if (count > 99)
            {
                count = 99;
            }
            if (count < 1)
            {
                count = 1;
            }

            retValue.Count = count;

            return retValue;
        }
        #endregion

        #endregion

        #region パッケージ情報取得
        /// <summary>
        /// パッケージ情報リスト取得
        /// </summary>
        /// <param name="system">対象とするシステム</param>
        /// <param name="selectionInfo">機器選定情報</param>
        /// <param name="powerSupplyFrequency">電源周波数</param>
        /// <param name="acUnitSelectionCriteria">空調機選定基準</param>
        /// <returns>空調機器情報リスト</returns>
        public static IEnumerable<ApplianceInfo> GetPackageApplianceInfoList(
            AcSystem system,
            ApplianceSelectionInfo selectionInfo,
            ModelConstants.PowerSupplyFrequencys powerSupplyFrequency,
            ModelConstants.AcUnitSelectionCriterias acUnitSelectionCriteria)
        {
            // Always two entries, outdoor first and then indoor.
            var retValue = new List<ApplianceInfo>();

            var packageOutidoor = GetPackageOutdoorApplianceInfo(system, selectionInfo, powerSupplyFrequency, acUnitSelectionCriteria);
            retValue.Add(packageOutidoor);

            // The indoor unit depends on the outdoor spec's Key and SetValue, so it must be chosen
            // after the outdoor unit.
            var packageIndoor = GetPackageIndoorApplianceInfo(selectionInfo, packageOutidoor.Spec, powerSupplyFrequency);
            retValue.Add(packageIndoor);

            return retValue;
        }

        /// <summary>
        /// パッケージの室外機情報取得
        /// </summary>
        /// <param name="system">対象とするシステム</param>
        /// <param name="selectionInfo">機器選定情報</param>
        /// <param name="powerSupplyFrequency">電源周波数</param>
        /// <param name="acUnitSelectionCriteria">空調機選定基準</param>
        /// <returns>空調機器情報</returns>
        public static ApplianceInfo GetPackageOutdoorApplianceInfo(
            AcSystem system, ApplianceSelectionInfo selectionInfo,
            ModelConstants.PowerSupplyFrequencys powerSupplyFrequency,
            ModelConstants.AcUnitSelectionCriterias acUnitSelectionCriteria)
        {
            // A package outdoor unit is sized to cover the need as a single unit.
            const int count = 1;

            //自動選定対象はデフォルトにする。
            var retValue = new ApplianceInfo()
            {
                SelectionInfo = system.OutdoorSelectionInfo,
                AutoSelectionTarget = ModelConstants.DefaultPackageAutoSelectionTarget,
            };

            // Candidates come from the catalog and group of the given selectionInfo, while the
            // stored SelectionInfo and the trimming use system.OutdoorSelectionInfo.
            var applianceSpecs = GetApplianceSpecs(selectionInfo.MakerCatalog, selectionInfo.Group, powerSupplyFrequency);
            //システム負荷がない場合は、室外機選定は行わない
            if (system.SystemLoad != null && applianceSpecs.Any())
            {
                //必要容量の取得
                var nessesaryCapacity = acUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準 ?
                    GetPackageNecessaryCapacityMakerCriteria(system) :
                    GetPackageNecessaryCapacityStabroCriteria(system);

                //最適な機器を取得
                var applianceSpec = GetOptimalAppliance(applianceSpecs, nessesaryCapacity, count);

                Project.PauseRecord();
                var newSpec = applianceSpec.DeepClone();
                Project.ResumeRecord();
                retValue.Spec = newSpec;
                //室外機の選定情報で空調機器情報を設定する
                SetAcAppliacneSpec(retValue.Spec, system.OutdoorSelectionInfo);
                retValue.Count = count;
            }
            else
            {
                // Count is left unset when there is no load or no candidate.
                retValue.Spec = new ApplianceSpec();
            }

            return retValue;
        }

        /// <summary>
        /// パッケージの室内機器情報取得
        /// </summary>
        /// <param name="selectionInfo">機器選定情報</param>
        /// <param name="outdoorApplianeSpec">室内機を組合せ選定するのに必要な情報を持った室外機の機器情報</param>
        /// <param name="powerSupplyFrequency">電源周波数</param>
        /// <returns>室内機器情報</returns>
        public static ApplianceInfo GetPackageIndoorApplianceInfo(
            ApplianceSelectionInfo selectionInfo,
            ApplianceSpec outdoorApplianeSpec,
            ModelConstants.PowerSupplyFrequencys powerSupplyFrequency)
        {
            ApplianceInfo retValue = null;

            // メーカーカタログが読み込めない場合は、室内機選定は行わない
            if (selectionInfo.MakerCatalog != null
                           && ApplianceContainer.IsMakerCatalogCanLoad(selectionInfo.MakerCatalog)
                           && selectionInfo.MakerCatalog.Entity != null)
            {
                // Indoor candidates are the catalog's 室内機 specs that support the power-supply
                // frequency.
                var indoorAppSpecs = selectionInfo.MakerCatalog.Entity.ApplianceSpecs.Where(app =>
                        app.AcConfigurationType == EqDataConstants.AcConfigurationTypes.室内機 &&
                        ApplianceContainer.ContainsPowerSupply(app, powerSupplyFrequency));

                // Takes the first set combination whose SetSpecKey is the outdoor spec's Key and
                // whose indoor spec is among those candidates.
                var acSetCombination = selectionInfo.MakerCatalog.Entity.AcSetCombinations
                    .Where(item => item.SetSpecKey == outdoorApplianeSpec.Key)
                    .FirstOrDefault(item => indoorAppSpecs.Any(app => app.Key == item.SpecKey));

                retValue = new ApplianceInfo()
                {
                    SelectionInfo = selectionInfo,
                    // 室内機は室外機選定後に合わせているだけなので、自動選定対象はデフォルトにする。
                    AutoSelectionTarget = ModelConstants.DefaultPackageAutoSelectionTarget
                };

                if (acSetCombination != null)
                {
                    // The indoor count comes from the set combination, not from a capacity
                    // calculation.
                    retValue.Count = acSetCombination.Count;

                    Project.PauseRecord();
                    // The first candidate with the combination's SpecKey is cloned; the Any check
                    // above ensures one exists.
                    var newSpec = indoorAppSpecs.FirstOrDefault(app => app.Key == acSetCombination.SpecKey).DeepClone();
                    Project.ResumeRecord();
                    retValue.Spec = newSpec;
                    //パッケージの室内機では使用しない項目をクリアする
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.CoolingCapacity, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.HeatingCapacity, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.CoolingSHCapacity, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.DeltaPT, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.CalcCapacity, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.EligibleMaxCapacity, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.Height, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.EnclosureHeight, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.HasDrain, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.DrainSize, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.DrainPosition, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.DrainPositionX, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.DrainPositionY, null);
                    retValue.Spec.SetValue(ApplianceSpecItemKeys.CrossSectionalArea, null);

                    //室内機の旧型式名が未入力の場合は、室外機の旧型式名を設定する
                    if (string.IsNullOrEmpty(retValue.Spec.GetStringValue(ApplianceSpecItemKeys.OldModelName)))
                    {
                        var oldModelName = outdoorApplianeSpec.GetStringValue(ApplianceSpecItemKeys.OldModelName);
                        if (!string.IsNullOrEmpty(oldModelName))
                        {
                            retValue.Spec.SetValue(ApplianceSpecItemKeys.OldModelName, oldModelName);
                        }
                    }

                }
                else
                {
                    // 空調機器がない場合は、空の機器情報を設定する
                    retValue.Spec = new ApplianceSpec();
                    // With no matching combination, the count is read from the outdoor spec's
                    // SetValue item and the spec is empty.
                    retValue.Count = outdoorApplianeSpec.GetDecimalNValue(ApplianceSpecItemKeys.SetValue);
                }
            }
            else
            {
                // 空調機器がない場合は、空の機器情報を設定する
                retValue = new ApplianceInfo()
                {
                    SelectionInfo = selectionInfo,
                    Spec = new ApplianceSpec(),
                    AutoSelectionTarget = ModelConstants.DefaultPackageAutoSelectionTarget,
                    Count = outdoorApplianeSpec.GetDecimalNValue(ApplianceSpecItemKeys.SetValue)
                };
            }

            return retValue;
        }

        /// <summary>
        /// パッケージの室外機情報取得の必要容量を(スタブロ基準で)取得
        /// </summary>
        /// <param name="system">対象とするシステム</param>
        /// <returns>空調機器情報</returns>
        public static AcCapacity GetPackageNecessaryCapacityStabroCriteria(AcSystem system)
        {
            // Reads SystemLoad without a null check. GetPackageOutdoorApplianceInfo calls this
            // only after checking that SystemLoad is not null.
            var cooling = system.SystemLoad.NecessaryCoolingCapacity;
            var sh = system.SystemLoad.NecessaryCoolingSHCapacity;

            if (system.IndoorCalcCondition.IsSelectionSensibleHeatRatio)
            {
                sh = CalcNecessaryCoolingSHCapacity(sh, system.IndoorCalcCondition.SensibleHeatRatio);
            }

            // Cooling is the larger of total cooling and the optionally scaled sensible load.
            // Heating is passed through unchanged.
            var coolingvalue = MathUtilities.MaxValue(cooling, sh);

            return new AcCapacity()
            {
                Cooling = coolingvalue,
                Heating = system.SystemLoad.NecessaryHeatingCapacity
            };
        }

        /// <summary>
        /// パッケージの室外機情報取得の必要容量を(メーカー補正係数基準で)取得
        /// </summary>
        /// <param name="system">対象とするシステム</param>
        /// <returns>空調機器情報</returns>
        public static AcCapacity GetPackageNecessaryCapacityMakerCriteria(AcSystem system)
        {
            // Example: required rated cooling 11.2 with 2 units gives 22.4. A null factor makes
            // the product null.
            return new AcCapacity()
            {
                Cooling = system.AcOutdoorUnitCapacity.RequiredRatedCapacityCooling * system.AcOutdoorUnitCapacity.UnitCount,
                Heating = system.AcOutdoorUnitCapacity.RequiredRatedCapacityHeating * system.AcOutdoorUnitCapacity.UnitCount
            };
        }

        #endregion

        /// <summary>
        /// SHF適用時は冷房の必要SH容量に計算式を適用
        /// </summary>
        /// <param name="necessarySH">適用するNecessarySH容量</param>
        /// <param name="sensibleHeatRatio">顕熱比</param>
        /// <returns> SH容量</returns>
        /// <remarks> 計算式：SH/（顕熱比/100）。
        /// 必要容量は小数第二位切り下げの値を使用する</remarks>
        public static decimal? CalcNecessaryCoolingSHCapacity(decimal? necessarySH, decimal? sensibleHeatRatio)
        {
            // A null sensible load is returned as is.
            if (necessarySH != null)
            {
                // Example: ratio 80 gives 0.8, so 4.0 becomes 5.00 after RoundDown at 2 digits. A
                // ratio of 0 leaves the value unscaled, avoiding division by zero.
                var calcRatio = sensibleHeatRatio / 100;
                if (calcRatio != 0)
                    necessarySH = MathUtilities.RoundDown(necessarySH / calcRatio, 2);
            }

            return necessarySH;
        }

        #region 共通

        /// <summary>
        /// カタログから機器リストの取得
        /// </summary>
        /// <param name="catalog">選択しているカタログ</param>
        /// <param name="appGroup">対象とする機器マスタグループ</param>
        /// <param name="powerSupplyFrequency">電源周波数</param>
        /// <returns>機器リスト</returns>
        public static IList<ApplianceSpec> GetApplianceSpecs(ApplianceMakerCatalog catalog,
            ApplianceGroup appGroup, ModelConstants.PowerSupplyFrequencys powerSupplyFrequency)
        {
            // Collects the group's specs first; the frequency filter only narrows that list.
            var retValue = GetApplianceSpecs(catalog, appGroup);

            if (retValue.Any())
            {
                // Keeps only specs for which ApplianceContainer.ContainsPowerSupply accepts the
                // frequency.
                retValue = retValue.Where(item => ApplianceContainer.ContainsPowerSupply(item, powerSupplyFrequency)).ToList();
            }
            return retValue;
        }

        /// <summary>
        /// 電源周波数を考慮しないカタログから機器リストの取得
        /// </summary>
        /// <param name="catalog">選択しているカタログ</param>
        /// <param name="appGroup">対象とする機器マスタグループ</param>
        /// <returns>機器リスト</returns>
        public static IList<ApplianceSpec> GetApplianceSpecs(ApplianceMakerCatalog catalog, ApplianceGroup appGroup)
        {
            // Stays empty when the catalog or its Entity is null, or the catalog cannot be loaded.
            var applianceSpecs = new List<ApplianceSpec>();

            if (catalog?.Entity != null && ApplianceContainer.IsMakerCatalogCanLoad(catalog))
            {
                // The spec groups belonging to the requested group; their SpecKey values link to
                // catalog specs.
                var EduList = catalog.Entity.ApplianceSpecGroups.Where(item => item.GroupKey == appGroup.Key);

                // For an indoor air-conditioning group, the result is the set specs that contain
                // the group's indoor specs, not the indoor specs themselves.
                if (ApplianceGroup.IsAcIndoorAppliance(appGroup.EqCategoryCode))
                {
                    // Joins each spec group to set combinations by SpecKey, then joins each
                    // combination's SetSpecKey to the spec with that Key.
                    var joinList = EduList.Join(catalog.Entity.AcSetCombinations,
                            applianceSpecGroup => applianceSpecGroup.SpecKey, acSetCombination => acSetCombination.SpecKey, (applianceSpecGroup, acSetCombination) =>
                                new { SetSpecKey = acSetCombination.SetSpecKey })
                        .Join(catalog.Entity.ApplianceSpecs, acSetCombination => acSetCombination.SetSpecKey, applianceSpec => applianceSpec.Key,
                            (acSetCombination, applianceSpec) => applianceSpec);

                    // If no set combination matches, execution falls through to the plain group
                    // lookup, so indoor groups without sets still get their own specs.
                    if (joinList.Any())
                    {
                        applianceSpecs.AddRange(joinList);
                        return applianceSpecs;
                    }
                }

                // Plain lookup: every spec whose Key equals a group entry's SpecKey.
                applianceSpecs = EduList.Join(catalog.Entity.ApplianceSpecs,
                    applianceSpecGroup => applianceSpecGroup.SpecKey, applianceSpec => applianceSpec.Key,
                    (applianceSpecGroup, applianceSpec) => applianceSpec).ToList();
            }

            return applianceSpecs;
        }

        /// <summary>
        /// 空調機器情報の設定
        /// </summary>
        /// <param name="spec">設定する機器情報</param>
        /// <param name="selectionInfo">機器情報</param>
        public static void SetAcAppliacneSpec(ApplianceSpec spec, ApplianceSelectionInfo selectionInfo)
        {
            //冷房機の場合は暖房能力を、暖房機の場合は冷房能力を削除
            if (selectionInfo.Group.AcCapacityType == EqDataConstants.AcCapacityTypes.冷房専用)
            {
                // A 冷房専用 group clears heating capacity. Since GetOptimalAppliance treats a null
                // heating capacity as meeting any heating need, this matters when a trimmed spec
                // is compared again.
                spec.HeatingCapacity = null;
            }
            else
            if (selectionInfo.Group.AcCapacityType == EqDataConstants.AcCapacityTypes.暖房専用)
            {
                // A 暖房専用 group clears cooling capacity instead. For any other capacity type, both
                // capacities are kept.
                spec.CoolingCapacity = null;
            }

            //室外機の場合は空調運転方式を保存して記録に持たせておく
            if (ApplianceGroup.IsAcOutdoorAppliance(selectionInfo.Group.EqCategoryCode))
            {
                // Only outdoor-category groups store AcOperationType on the spec.
                spec.SetValue(ApplianceSpecItemKeys.AcOperationType, selectionInfo.Group.AcOperationType);
            }
        }

        /// <summary>
        /// 換気機器情報の設定
        /// </summary>
        /// <param name="spec">設定する機器情報</param>
        /// <param name="airSectionType">系統の給排気区分</param>
        public static void SetVAppliacneSpec(ApplianceSpec spec, ModelConstants.VSystemAirSectionTypes airSectionType)
        {
            //区分が未設定の場合は系統の給排気区分を保存して記録に持たせておく
            if (string.IsNullOrWhiteSpace(spec.GetStringValue(ApplianceSpecItemKeys.Classification)) &&
                airSectionType != ModelConstants.VSystemAirSectionTypes.None)
            {
                // Classification is written only when it is blank and the air-section type is not
                // None, so an existing classification is never overwritten.
                spec.SetValue(ApplianceSpecItemKeys.Classification, airSectionType.DisplayName());
            }
        }

        #region 私的メソッド

        /// <summary>
        /// 最大容量制限以下の機器リストを取得
        /// </summary>
        /// <param name="applianceSpecs">機器リスト</param>
        /// <param name="system">方式</param>
        /// <param name="acUnitSelectionCriteria">空調機選定基準</param>
        ///<remarks>
        ///最大容量制限が有効、かつ、空調機選定基準が「メーカー補正係数基準」ではない場合、
        ///最大容量以下の機器を冷房能力の降順で返します。
        ///該当する機器が見つからない場合は、冷房能力が最小の機器を返します。
        ///</remarks>
        /// <returns>機器リスト</returns>
        private static IEnumerable<ApplianceSpec> GetBelowMaxCapacityApplianceSpec(IEnumerable<ApplianceSpec> applianceSpecs,
            AcSystem system, ModelConstants.AcUnitSelectionCriterias acUnitSelectionCriteria)
        {
            // The result always has at least one element when applianceSpecs is non-empty.
            var retvalue = new List<ApplianceSpec>();
            // 機器選定の最大値制限より小さい機器を選択する
            // 最大値を満たす機器がない場合は、最小能力の機器を取る

            decimal maxCapacity = decimal.MaxValue;

            //メーカー補正係数基準の場合は最大容量制限は無効
            if (acUnitSelectionCriteria != ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準 &&
                system.IndoorCalcCondition.IsMaxCapacityLimit)
            {
                // Outside the maker criterion, a max limit that is enabled but has no value still
                // leaves the limit at decimal.MaxValue, so every spec passes.
                if (system.IndoorCalcCondition.MaxCapacity.HasValue)
                {
                    maxCapacity = system.IndoorCalcCondition.MaxCapacity.Value;
                }
            }

            // A spec passes only if both its cooling and heating capacities are within the limit;
            // null capacities count as 0. Results are ordered by descending cooling, so callers
            // can size the count on the first one.
            var withinMaxCapacity = applianceSpecs.Where(item =>
                item.CoolingCapacity.GetValueOrDefault() <= maxCapacity &&
                item.HeatingCapacity.GetValueOrDefault() <= maxCapacity).OrderByDescending(item => item.CoolingCapacity);

            if (withinMaxCapacity.Any())
            {
                retvalue.AddRange(withinMaxCapacity);
            }
            else
            {
                // If nothing is within the limit, only the lowest-cooling spec is returned.
                retvalue.Add(applianceSpecs.OrderBy(item => item.CoolingCapacity).FirstOrDefault());
            }

            return retvalue;
        }

        /// <summary>
        /// 機器台数の計算
        /// </summary>
        /// <param name="applianceSpec">機器</param>
        /// <param name="necessaryCapacity">必要容量</param>
        /// <returns>機器台数</returns>
        /// <remarks>冷房能力、暖房能力それぞれで必要な台数のうち、大きいほうを採用する。
        /// </remarks>
        private static int CalcApplianceNum(ApplianceSpec applianceSpec, AcCapacity necessaryCapacity)
        {
            // Computes the number of units needed to cover cooling and heating with one spec.
            int retValue;

            // 機器の能力を取得
            var capacity = new AcCapacity
            {
                Cooling = applianceSpec.CoolingCapacity ?? 0,
                Heating = applianceSpec.HeatingCapacity ?? 0
            };

            // A spec without cooling capacity contributes 0 units for cooling. Otherwise the need
            // is divided by the capacity and passed to RoundUp with 0 digits, e.g. 10.0 / 5.6 =
            // 1.78….
            var valueCalcCooling = capacity.Cooling == 0 ?
                0 :
                ConvertUtilities.ToInt(MathUtilities.RoundUp(necessaryCapacity.Cooling / capacity.Cooling, 0));
            var valueCalcHeating = capacity.Heating == 0 ?
                0 :
                ConvertUtilities.ToInt(MathUtilities.RoundUp(necessaryCapacity.Heating / capacity.Heating, 0));

            // The larger of the cooling and heating counts wins, so the units cover both needs.
            retValue = valueCalcCooling >= valueCalcHeating ?
                valueCalcCooling : valueCalcHeating;

            // 1 <= 計算結果 <= 99 に均す
            if (retValue > 99)
            {
                retValue = 99;
            }
            if (retValue < 1)
            {
                retValue = 1;
            }

            return retValue;
        }

        /// <summary>
        /// 機器リストから最適な機器を取得
        /// </summary>
        /// <param name="appSpecs">機器リスト</param>
        /// <param name="necessaryCapacity">空調機容量</param>
        /// <param name="count">数量</param>
        /// <returns>機器</returns>
        public static ApplianceSpec GetOptimalAppliance(IEnumerable<ApplianceSpec> appSpecs, AcCapacity necessaryCapacity, int count)
        {
            // Returns null only when appSpecs is empty.
            var optSpec = new AcCapacity();
            ApplianceSpec retValue = null;

            // 冷房能力の昇順で必要容量を満たす最初の機器を探す
            foreach (var app in appSpecs.OrderBy(app => app.CoolingCapacity))
            {
                // Each visited spec becomes the candidate, so if none meets the need the loop ends
                // on the highest-cooling spec.
                retValue = app;
                optSpec.Cooling = app.CoolingCapacity;
                // A null cooling need or capacity makes this lifted comparison false, so that spec
                // is passed over.
                if (optSpec.Cooling * count >= necessaryCapacity.Cooling)
                {
                    optSpec.Heating = app.HeatingCapacity;
                    // A null heating capacity counts as meeting the heating need. Example with
                    // count 2, need cooling 6.0 and heating 7.0: 2.8 × 2 = 5.6 falls short, while
                    // 3.6 × 2 = 7.2 with heating 4.0 × 2 = 8.0 is accepted.
                    if (optSpec.Heating == null || optSpec.Heating * count >= necessaryCapacity.Heating)
                    {
                        break;
                    }
                }
            }

            // Reached only for an empty sequence; FirstOrDefault then gives null as well.
            if (retValue == null)
            {
                retValue = appSpecs.FirstOrDefault();
            }
            else
            {
                // Re-resolves to the first spec in the input order with the same cooling and
                // heating pair, so among equal-capacity specs the earliest listed one is returned.
                optSpec.Cooling = retValue.CoolingCapacity;
                optSpec.Heating = retValue.HeatingCapacity;
                retValue = appSpecs.FirstOrDefault(app => app.CoolingCapacity == optSpec.Cooling && app.HeatingCapacity == optSpec.Heating);
            }

            return retValue;
        }

        #endregion
        #endregion

        #region 直接入力機器詳細情報取得

        /// <summary>
        /// 直接入力を考慮に入れ、室内機器の機器詳細情報を取得
        /// </summary>
        /// <param name="destApplianceSpec">変更先の機器詳細情報</param>
        /// <param name="sourceApplianceSpec">変更元の機器詳細情報</param>
        public static void UpdateUserInputSpecItems(ApplianceSpec destApplianceSpec, ApplianceSpec sourceApplianceSpec)
        {
            // Nothing is copied if either spec is null.
            if (destApplianceSpec == null || sourceApplianceSpec == null)
            {
                return;
            }

            // Walks the 17 keys in userInputSpecItemKeys. Values already on the destination win,
            // and source values only fill in what is missing.
            foreach (var specKey in userInputSpecItemKeys)
            {
                var specItem = ApplianceSpecItemCollection.Current.TryItem(specKey);
                // bool型かつ有りの場合は処理を行わない
                if (specItem != null && specItem.ValueType.ToLower() == "bool")
                {
                    if (destApplianceSpec.GetBoolValue(specKey) == true)
                    {
                        continue;
                    }
                }
                else
                {
                    // A key without a registered item takes this path too: any non-empty
                    // destination value is kept.
                    var destSpecValue = destApplianceSpec.GetObjectValue(specKey);
                    if (StringTools.IsNullOrEmpty(destSpecValue) == false)
                    {
                        continue;
                    }
                }

                // 入力済みの情報がない時だけ更新する
                var sourceSpecValue = sourceApplianceSpec.GetObjectValue(specKey);
                // An empty source value is never written, so a blank source cannot erase anything
                // on the destination.
                if (StringTools.IsNullOrEmpty(sourceSpecValue) == false)
                {
                    destApplianceSpec.SetValue(specKey, sourceSpecValue);
                }
            }
        }

        // 直接入力可能項目
        private static readonly ApplianceSpecItemKeys[] userInputSpecItemKeys = new[]
        {
            ApplianceSpecItemKeys.DrainDiameter,
            ApplianceSpecItemKeys.SupplyDuctDiameter,
            ApplianceSpecItemKeys.ReturnDuctDiameter,
            ApplianceSpecItemKeys.OaDuctDiameter,
            ApplianceSpecItemKeys.MakerName,
            ApplianceSpecItemKeys.DrainOutletSize,
            ApplianceSpecItemKeys.DrainOutletPosition,
            ApplianceSpecItemKeys.DrainOutletPositionX,
            ApplianceSpecItemKeys.DrainOutletPositionY,
            ApplianceSpecItemKeys.SupplyDuctPositionX,
            ApplianceSpecItemKeys.SupplyDuctPositionY,
            ApplianceSpecItemKeys.ReturnDuctPosition,
            ApplianceSpecItemKeys.ReturnDuctPositionX,
            ApplianceSpecItemKeys.ReturnDuctPositionY,
            ApplianceSpecItemKeys.OaDuctPositionX,
            ApplianceSpecItemKeys.OaDuctPositionY,
            ApplianceSpecItemKeys.EffectiveCeilingHeight
        };
        #endregion
    }
}
