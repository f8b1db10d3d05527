/*
 * Holds a project's appliance data (selection results, appliance infos, zone appliances and a
 * non-persisted store of earlier appliance infos) and offers static helpers that work on it. The
 * constructor and the post-deserialization hook both run Initialize, so the lists exist however
 * the object was created. GetVAppAutoSelection picks a VAC spec from a catalog. It sorts
 * candidates with OrderVApplianceSpec and tries a combined airflow and static-pressure filter
 * through GetOptimalVAppliance. If that fails, it keeps the specs that share one airflow value
 * (MatchAirVolumeAppSpecs) and chooses among them by pressure in GetOptimalStaticPressure. Other
 * helpers collect appliance infos per room, zone or AC system and recalculate counts or remove
 * stale entries.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 器具コンテナ
    /// </summary>
    [DataContract]
    public class ApplianceContainer : EntityBase
    {
        /// <summary>
        /// 給排気種別による風量/静圧の優先度による器具表示順序
        /// </summary>
        /// <param name="appSpecs"></param>
        /// <param name="airSectionType"></param>
        /// <returns></returns>
        public static IEnumerable<Belnedex.EqDataModel.ApplianceSpec> OrderVApplianceSpec(IEnumerable<Belnedex.EqDataModel.ApplianceSpec> appSpecs, ModelConstants.VSystemAirSectionTypes airSectionType)
        {
            //RAで優先度を最初に風量にして、その次優先度に静圧にしています。風量優先度の高い器具の中で静圧の優先度を選択しています。
            if (airSectionType == ModelConstants.VSystemAirSectionTypes.給気)
            {
                // Supply ranks ascending by lower airflow, then by lower static pressure, so later
                // FirstOrDefault calls get the smallest fitting spec. Specs without a value sort
                // first because a null decimal? compares below any number. Example: (300,100),
                // (200,150), (200,80) sort as (200,80), (200,150), (300,100).
                return appSpecs.OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower)).ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureLower));
            }
            else if (airSectionType == ModelConstants.VSystemAirSectionTypes.排気)
            {
                // Exhaust uses the Higher keys in the same way. Every method in this class reads
                // supply from the Lower keys and exhaust from the Higher keys.
                return appSpecs.OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher)).ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureHigher));
            }
            else
            {
                // Combined supply and exhaust, and any other section type, sort on all four values
                // in this priority: lower airflow, higher airflow, lower pressure, higher
                // pressure.
                return appSpecs.OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower)).ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher)).ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureLower)).ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureHigher));
            }
        }

        /// <summary>
        /// 自動選択対象となるシステムリストを取得
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static IEnumerable<VSystem> GetVAutoSelections(Project project)
        {
            // The method is lazy because of yield, so the systems are walked again each time a
            // caller enumerates the result.
            foreach (var system in project.VContainer.Systems)
            {
                // The project argument is read here, not Project.Current.
                var appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(item => item.VSystemUid == system.Uid);
                // Only systems with an appliance info are checked. The first info whose VSystemUid
                // matches is used.
                if (appInfo is null) continue;
                // An info without selection data has no catalog basis to compare against, so it is
                // skipped.
                if (appInfo.SelectionInfo is null) continue;
                //直接入力は自動選択対象外
                if (!appInfo.SelectionInfo.IsMakerData) continue;

                //選択された器具の風量・静圧取得
                var desigAirVolL = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower) ?? 0;
                // Each of these four spec values becomes 0 when missing, so any positive system
                // airflow or pressure exceeds it and the system is yielded.
                var desigAirVolH = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher) ?? 0;
                var desigStaticPreL = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureLower) ?? 0;
                var desigStaticPreH = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureHigher) ?? 0;

                //給気が選定器具の風量・静圧を超えるならば自動選択対象
                if (system.IsSupply &&
                    ((system.SupplyAirVolume ?? 0) > desigAirVolL ||
                    (system.DesigningStaticPressure ?? 0) > desigStaticPreL))
                {
                    // A supply system is yielded when its airflow or its static pressure exceeds
                    // the selected spec's lower values. Example: spec lower airflow 200 and system
                    // supply airflow 250 gives a yield, whatever the pressure. A supply system
                    // that does not exceed them is not tested against the exhaust branch.
                    yield return system;
                }
                //排気が選定器具の風量・静圧を超えるならば自動選択対象
                else if (system.IsExhaust &&
                    ((system.ExhaustAirVolume ?? 0) > desigAirVolH ||
                    (system.DesigningStaticPressure ?? 0) > desigStaticPreH))
                {
                    // The exhaust check uses the spec's higher values and the system's exhaust
                    // airflow. The static pressure comes from the same DesigningStaticPressure
                    // property used for supply.
                    yield return system;
                }
            }
        }

        /// <summary>
        /// VAC器具選定仕様の値が一致するかを取得
        /// </summary>
        /// <param name="spec1"></param>
        /// <param name="spec2"></param>
        /// <returns></returns>
        public static bool IsVAppSpecEqual(ApplianceSpec spec1, ApplianceSpec spec2)
        {
            // Equal only when the keys match and all four airflow and pressure values are equal.
            // With lifted ==, two nulls count as equal, while a null and a number do not.
            if (spec1.Key == spec2.Key &&
                spec1.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower) == spec2.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower) &&
                spec1.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher) == spec2.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher) &&
                spec1.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureLower) == spec2.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureLower) &&
                spec1.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureHigher) == spec2.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureHigher))
            {
                // All five comparisons held.
                return true;
            }
            // At least one key or value differed.
            return false;
        }

        /// <summary>
        /// VAC器具の自動選択
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="newMakerCatalog"></param>
        /// <param name="newGroup"></param>
        /// <param name="supplyFrequency"></param>
        /// <returns>自動選択結果仕様</returns>
        public static ApplianceSpec GetVAppAutoSelection(VFilterInfo filter, ApplianceMakerCatalog newMakerCatalog, ApplianceGroup newGroup, ModelConstants.PowerSupplyFrequencys supplyFrequency)
        {
            //対象案件で指定メーカーカタログ(最新・旧を含める)＆指定された電源周波数で器具リストを取得
            var appSpecs = ApplianceSelectionLogic.GetApplianceSpecs(newMakerCatalog, newGroup, supplyFrequency);
            // With no candidate specs there is nothing to rank, so the caller gets null.
            if (!appSpecs.Any())
            {
                return null;
            }
            // The ordering is deferred. Every later Any, Count, FirstOrDefault or LastOrDefault
            // enumerates and sorts appSpecs again.
            var ordApplianceSpecs = OrderVApplianceSpec(appSpecs, filter.AirSectionType);

            //風量/静圧のデータを最優先に絞り込み
            if (filter.SupplyAirVolume is not null ||
                filter.ExhaustAirVolume is not null ||
                filter.SupplyStaticPressure is not null ||
                filter.ExhaustStaticPressure is not null)
            {
                // Any lifted comparison with a null operand is false. If only the supply airflow
                // is set and the supply pressure is null, this combined filter therefore matches
                // nothing and the code falls through to the airflow-only search. The same holds
                // when a spec lacks one of the compared values.
                var matchApSpecs = GetOptimalVAppliance(ordApplianceSpecs, filter, FilterType.風量と静圧);
                // Filtering keeps the ascending order, so the first match is the smallest spec
                // that meets both airflow and pressure.
                var selectedAppSpec = matchApSpecs.FirstOrDefault();
                if (selectedAppSpec is not null) return selectedAppSpec;

                //器具リストが見つからない場合、風量のみで絞り込み
                //風量フィルターした結果をリストに格納、絞り込んだ結果をリストに格納
                var matchApSpecs02 = GetOptimalVAppliance(ordApplianceSpecs, filter, FilterType.風量のみ);
                // Example (supply, need airflow 250 and pressure 300): specs (300,50), (300,120),
                // (400,200). The combined filter finds none, and this airflow-only filter keeps
                // all three.
                if (matchApSpecs02.Any())
                {
                    // 風量のみで絞り込んだ結果、１つでしかなかった場合はそのまま返す、複数の結果があった場合は風量が同値のものを優先する
                    if (matchApSpecs02.Count() == 1) return matchApSpecs02.FirstOrDefault();

                    // The first airflow match has the smallest sufficient airflow. In the example
                    // it is (300,50), so MatchAirVolumeAppSpecs keeps both airflow-300 specs and
                    // GetOptimalStaticPressure picks (300,120), because no spec reaches 300 Pa and
                    // the highest pressure is taken.
                    var matchApSpec = matchApSpecs02.FirstOrDefault();
                    //もともとの風量条件と全く同じ風量の器具
                    var desiredAppSpecs = MatchAirVolumeAppSpecs(matchApSpecs02, filter.AirSectionType, matchApSpec?.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower), matchApSpec?.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher));
                    // If this spec has no airflow values, both arguments are null, and the
                    // equality match keeps the specs that also lack them.
                    return GetOptimalStaticPressure(desiredAppSpecs, filter);
                }
                else
                {
                    //風量で絞り込んだ結果、１つもなかった場合は風量が最も大きいものから返す
                    var matchApSpec = ordApplianceSpecs.LastOrDefault();
                    //もともとリストにあったものの中から風量が同値のものを抽出　
                    var desiredAppSpecs = MatchAirVolumeAppSpecs(ordApplianceSpecs, filter.AirSectionType, matchApSpec?.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower), matchApSpec?.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher));
                    // With no spec meeting the airflow, the last spec in order (the largest
                    // airflow) sets the airflow value. All specs with that same airflow then
                    // compete on pressure.
                    return GetOptimalStaticPressure(desiredAppSpecs, filter);
                }
            }

            //風量/静圧のデータが未設定の場合はリストから1つ目のものを返す
            return ordApplianceSpecs.FirstOrDefault();
        }

        /// <summary>
        /// 新メーカーカタログ選定時に、風量と静圧が適合しているものを絞る
        /// </summary>
        /// <param name="appSpecs"></param>
        /// <param name="filter"></param>
        /// <param name="type"></param>
        /// <returns></returns>

        private static IEnumerable<ApplianceSpec> GetOptimalVAppliance(IEnumerable<ApplianceSpec> appSpecs, VFilterInfo filter, FilterType type)
        {
            // Three modes share one shape: airflow only, pressure only, or both (the fall-through
            // for any other FilterType). Each compares with >=, so a spec passes when it reaches
            // or exceeds the requested value. A null on either side fails the test.
            if (type == FilterType.風量のみ)
            {
                // Supply compares the spec's lower airflow with the filter's supply airflow.
                if (filter.AirSectionType == ModelConstants.VSystemAirSectionTypes.給気)
                {
                    // Where is deferred and the filter is captured, so evaluation happens when the
                    // caller enumerates.
                    return appSpecs.Where(item =>
                    item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower) >= filter.SupplyAirVolume
                    );
                }
                else if (filter.AirSectionType == ModelConstants.VSystemAirSectionTypes.排気)
                {
                    // Exhaust compares the spec's higher airflow with the filter's exhaust
                    // airflow.
                    return appSpecs.Where(item =>
                    item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher) >= filter.ExhaustAirVolume
                    );
                }
                else
                {
                    // Combined, and any other section type, need both airflows met. For a section
                    // type other than the three, VFilterInfo leaves both filter airflows null, so
                    // nothing passes.
                    return appSpecs.Where(item =>
                    item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower) >= filter.SupplyAirVolume &&
                    item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher) >= filter.ExhaustAirVolume
                    );
                }
            }

            // The pressure-only mode is used by GetOptimalStaticPressure on a group that already
            // shares one airflow.
            if (type == FilterType.静圧のみ)
            {
                if (filter.AirSectionType == ModelConstants.VSystemAirSectionTypes.給気)
                {
                    // Supply compares the spec's lower pressure with the filter's supply pressure.
                    return appSpecs.Where(item =>
                    item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureLower) >= filter.SupplyStaticPressure
                    );
                }
                else if (filter.AirSectionType == ModelConstants.VSystemAirSectionTypes.排気)
                {
                    // Exhaust compares the spec's higher pressure with the filter's exhaust
                    // pressure.
                    return appSpecs.Where(item =>
                    item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureHigher) >= filter.ExhaustStaticPressure
                    );
                }
                else
                {
                    // Combined needs both pressures met.
                    return appSpecs.Where(item =>
                    item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureLower) >= filter.SupplyStaticPressure &&
                    item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureHigher) >= filter.ExhaustStaticPressure
                    );
                };
            }

            // Both airflow and pressure must be met for the section's direction.
            if (filter.AirSectionType == ModelConstants.VSystemAirSectionTypes.給気)
            {
                return appSpecs.Where(item =>
                item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower) >= filter.SupplyAirVolume &&
                item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureLower) >= filter.SupplyStaticPressure
                );
            }
            else if (filter.AirSectionType == ModelConstants.VSystemAirSectionTypes.排気)
            {
                // For exhaust, the airflow and pressure must both reach the exhaust values.
                return appSpecs.Where(item =>
                item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher) >= filter.ExhaustAirVolume &&
                item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureHigher) >= filter.ExhaustStaticPressure
                );
            }
            else
            {
                // For combined and other types, all four conditions must hold. A single null
                // filter value empties the result.
                return appSpecs.Where(item =>
                item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower) >= filter.SupplyAirVolume &&
                item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher) >= filter.ExhaustAirVolume &&
                item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureLower) >= filter.SupplyStaticPressure &&
                item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureHigher) >= filter.ExhaustStaticPressure
                );
            };
        }

        /// <summary>
        /// Keeps the specs whose airflow equals the reference values exactly, using the same
        /// Lower/Higher split by section type. Lifted == treats null as equal to null.
        /// </summary>
        private static IEnumerable<ApplianceSpec> MatchAirVolumeAppSpecs(IEnumerable<ApplianceSpec> spacs, ModelConstants.VSystemAirSectionTypes airSectionType, decimal? supplyAirVolume, decimal? exhaustAirVolume)
        {
            if (airSectionType == ModelConstants.VSystemAirSectionTypes.給気)
            {
                // Supply matches on the lower airflow only.
                return spacs.Where(item =>
                    item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower) == supplyAirVolume
                );
            }
            else if (airSectionType == ModelConstants.VSystemAirSectionTypes.排気)
            {
                // Exhaust matches on the higher airflow only.
                return spacs.Where(item =>
                    item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher) == exhaustAirVolume
                );
            }
            else
            {
                // Combined and other types must match both airflows.
                return spacs.Where(item =>
                item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower) == supplyAirVolume &&
                item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher) == exhaustAirVolume
                );
            };
        }

        /// <summary>
        ///新メーカーカタログ選定時に、風量と静圧が条件を満たす場合、風量が近い器具から静圧が近いものを検索。結果がない場合は、風量が近い器具から静圧も最も近い器具を採用
        /// </summary>
        /// <param name="appSpecs"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        private static ApplianceSpec GetOptimalStaticPressure(IEnumerable<ApplianceSpec> appSpecs, VFilterInfo filter)
        {
            // With no pressure condition, the first spec (the lowest pressure in the sorted order)
            // is taken. An empty input gives null.
            if (filter.SupplyStaticPressure is null
                && filter.ExhaustStaticPressure is null)
            {
                return appSpecs.FirstOrDefault();
            }
            // Zero or one candidate leaves no choice to make, so the result is null or that single
            // spec.
            if(appSpecs.Count() <= 1)
            {
                return appSpecs.FirstOrDefault();
            }
            {
                // Among specs sharing one airflow, the first that reaches the requested pressure
                // is the lowest such pressure.
                var matchAppSpecs = GetOptimalVAppliance(appSpecs, filter, FilterType.静圧のみ);
                if (matchAppSpecs.Any())
                {
                    // This is the spec closest above the requested pressure.
                    return matchAppSpecs.FirstOrDefault();
                }
                else
                {
                    // No spec reaches the pressure, so specs with identical values are reduced to
                    // one each and the last is taken. Given the incoming sort, that is the highest
                    // pressure available at this airflow.
                    return DistinctByAirVolumeAndStaticPressure(appSpecs).LastOrDefault();
                }
            }
        }

        /// <summary>
        /// 風量・静圧が同値の器具仕様をまとめ、それぞれ最初の仕様を返す
        /// </summary>
        /// <param name="spacs"></param>
        /// <returns></returns>
        internal static IEnumerable<ApplianceSpec> DistinctByAirVolumeAndStaticPressure(IEnumerable<ApplianceSpec> spacs)
        {
            // An anonymous-type key compares its four members by value, so specs with identical
            // airflow and pressure values fall into one group. GroupBy yields groups in the order
            // their keys first appear, which keeps the caller's ordering.
            var groups = spacs.GroupBy(item => new
            {
                AirVolumeLower = item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower),
                AirVolumeHigher = item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher),
                StaticPressureLower = item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureLower),
                StaticPressureHigher = item.GetDecimalNValue(ApplianceSpecItemKeys.DesigningStaticPressureHigher),
            });
            foreach (var group in groups)
            {
                // Each group returns its earliest spec, so the first of a set of duplicates stands
                // for the rest.
                var spec = group.FirstOrDefault();
                if (spec is null) continue;
                yield return spec;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ApplianceContainer()
        {
            // The constructor and OnDeserialized share Initialize, so a new container and a loaded
            // one both start with non-null lists.
            Initialize(default);
        }


        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
            // Each list is created only when it is null, so lists already filled from serialized
            // data are kept.
            if (this.SelectionInfos is null)
            {
                this.SelectionInfos = new DoRecordUidList<ApplianceSelectionInfo>();
            }
            if (this.AppInfos is null)
            {
                this.AppInfos = new DoRecordUidList<ApplianceInfo>();
            }
            if (this.ZoneApps is null)
            {
                this.ZoneApps = new DoRecordUidList<ZoneAppliance>();
            }

            // この先 変更カタログ復帰用器具情報を貯めるようにされるが、既存ファイルで初期化が入るので、やむを得ず・・・
            if (this.PrevAppInfos is null)
            {
                // PrevAppInfos has no DataMember attribute, so it is not loaded from data and
                // always starts empty here. RoomApps and FigureInfos are not created by
                // Initialize.
                this.PrevAppInfos = new UidCollection<ApplianceInfo>();
            }
        }

        /// <summary>
        /// デシリアライズ前に呼ばれる
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
        }

        /// <summary>
        /// デシリアライズ後に呼ばれる
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Runs Initialize after loading so that lists absent from older data are created
            // instead of staying null.
            Initialize(context);
        }

        /// <summary>
        /// 機器選定結果情報リスト
        /// </summary>
        [DataMember]
        public DoRecordUidList<ApplianceSelectionInfo> SelectionInfos
        {
            // Unlike the other lists, SelectionInfos has a public setter, so code outside the
            // class can replace it.
            get;
            set;
        }

        /// <summary>
        /// 器具情報リスト
        /// </summary>
        [DataMember]
        public DoRecordUidList<ApplianceInfo> AppInfos
        {
            get;
            private set;
        }

        /// <summary>
        /// 変更時メーカーカタログ復帰用器具情報リスト
        /// </summary>
        public UidCollection<ApplianceInfo> PrevAppInfos
        {
            get;
            private set;
        }

        /// <summary>
        /// ゾーン器具リスト
        /// </summary>
        [DataMember]
        public DoRecordUidList<ZoneAppliance> ZoneApps
        {
            get;
            private set;
        }

        /// <summary>
        /// 室器具リスト
        /// </summary>
        [DataMember]
        [Obsolete("Ver2.0.200 廃止")]
        public DoRecordUidList<RoomAppliance> RoomApps
        {
            get;
            private set;
        }

        /// <summary>
        /// 器具図面表示種別リスト
        /// </summary>
        [DataMember]
        [Obsolete("Ver2.0.540 廃止")]
        public DoRecordKeyList<string, ApplianceFigureInfo> FigureInfos
        {
            get;
            private set;
        }

        /// <summary>
        /// 器具選定結果情報を追加します
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public ApplianceSelectionInfo AddSelectionInfo(ApplianceSelectionInfo item)
        {
            // A null item adds nothing and returns null.
            ApplianceSelectionInfo ret = null;

            if (item is not null)
            {
                // どんな状況下でも同一仕様は同じインスタンスを返却する
                // 異なるゾーン/室で良いが、メモリー削減目的
                ret = SelectionInfos.FirstOrDefault(info=>info.Equals(item));
                // An entry equal by Equals is reused, so callers must keep the returned instance,
                // not the one they passed in, to share a single object.
                if (ret is null)
                {
                    // 新規
                    ret = item;
                    // With no equal entry, the passed object itself becomes the stored instance.
                    SelectionInfos.Add(ret);
                }
            }

            return ret;
        }

        /// <summary>
        /// 器具情報をリストに追加します
        /// </summary>
        public void AddApplianceInfos(IEnumerable<ApplianceInfo> applianceInfoList)
        {
            // Each info is checked against the list as it grows, so a repeated entry in the input
            // is added only once.
            foreach (var info in applianceInfoList)
            {
                if (!AppInfos.Contains(info))
                {
                    AppInfos.Add(info);
                }
            }
        }

        /// <summary>
        /// 器具情報をリストに追加します（1件）
        /// </summary>
        public void AddApplianceInfos(ApplianceInfo applianceInfo)
        {
            // The single-item overload wraps the info in an array and takes the same duplicate
            // check.
            AddApplianceInfos(new[] { applianceInfo });
        }

        /// <summary>
        /// 器具情報をリストから削除します（1件）
        /// </summary>
        public void RemoveApplianceInfos(ApplianceInfo applianceInfo)
        {
            // Same path as the list overload.
            RemoveApplianceInfos(new[] { applianceInfo });
        }

        /// <summary>
        /// 器具情報をリストから削除します
        /// </summary>
        public void RemoveApplianceInfos(IEnumerable<ApplianceInfo> applianceInfoList)
        {
            // Each info is looked up by Uid. An info not in the list is ignored.
            foreach (var info in applianceInfoList)
            {
                if (AppInfos.Contains(info.Uid))
                {
                    // Removal goes through RemoveAppInfo, which re-fetches the stored item by Uid.
                    RemoveAppInfo(info.Uid);
                }
            }
        }

        /// <summary>
        /// 器具情報を削除します
        /// </summary>
        public bool RemoveAppInfo(Guid applianceInfoUid)
        {
            bool ret = false;

            // TryItem yields null for an unknown Uid, as the check below relies on.
            var item = AppInfos.TryItem(applianceInfoUid);

            if (item is not null)
            {
                AppInfos.Remove(item);
                // The bool tells the caller whether anything was removed.
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// 変更時メーカーカタログ復帰用の器具情報の保存を行います
        /// </summary>
        /// <param name="oldAppInfoList">保存対象の器具情報</param>
        /// <param name="uid">保存時に付与するTagのUid</param>
        public void SaveOldApplianceInfoToPrevAppInfos(IList<ApplianceInfo> oldAppInfoList, Guid uid)
        {
            // The loop uses an index because the index goes into the tag. Null entries still take
            // up an index, so the saved positions match the input list.
            for (int i = 0; i < oldAppInfoList.Count; i++)
            {
                var oldAppInfo = oldAppInfoList[i];

                if (oldAppInfo is not null)
                {
                    // An info already held in PrevAppInfos is not saved again, so the first saved
                    // version stays.
                    if (!this.PrevAppInfos.ContainsKey(oldAppInfo))
                    {
                        // The tag records the caller's uid and the item's position in
                        // oldAppInfoList.
                        var tag = new ApplianceInfo.ApplianceInfoTag(uid, i);
                        var saveApp = oldAppInfo.DeepClone<ApplianceInfo>();
                        // The tag is set on the clone, not on the caller's info.
                        saveApp.Tag = tag;
                        this.PrevAppInfos.Add(saveApp);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the cache clear to every zone appliance.
        /// </summary>
        public void ClearCache()
        {
            foreach (var zoneApp in ZoneApps)
            {
                zoneApp.ClearCache();
            }
        }

        /// <summary>
        /// 指定された仕様に電源周波数の記述があるかを取得
        /// </summary>
        /// <param name="spec"></param>
        /// <param name="powerSupplyFrequency"></param>
        /// <returns></returns>
        public static bool ContainsPowerSupply(ApplianceSpec spec, ModelConstants.PowerSupplyFrequencys powerSupplyFrequency)
        {
            // A null spec never matches. A 50/60Hz spec accepts any requested frequency;
            // otherwise the numeric values of the two enums must be equal.
            return spec is not null
                && (spec.PowerSupplyFrequency == EqDataConstants.AppliancePowerSupplyFrequencys.Value50_60Hz
                || (int)spec.PowerSupplyFrequency == (int)powerSupplyFrequency);
        }

        /// <summary>
        /// 端末検索用に型式を小文字を大文字＆半角に変換して返却する
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public static string ToSearchModelNumber(string modelNumber)
        {
            // Null and empty strings are returned unchanged.
            if (string.IsNullOrEmpty(modelNumber))
            {
                return modelNumber;
            }
            // Narrow turns full-width characters into half-width ones and Uppercase upper-cases
            // them, so a full-width lower-case model number becomes half-width upper-case. 1041 is
            // passed as StrConv's locale identifier.
            return Microsoft.VisualBasic.Strings.StrConv(modelNumber, Microsoft.VisualBasic.VbStrConv.Uppercase | Microsoft.VisualBasic.VbStrConv.Narrow, 1041);
        }

        /// <summary>
        /// メーカーカタログの読み込みが可能かを取得
        /// </summary>
        /// <param name="makerCatalog"></param>
        /// <returns></returns>
        public static bool IsMakerCatalogCanLoad(ApplianceMakerCatalog makerCatalog)
        {
            // No catalog, nothing to load.
            if(makerCatalog is null)
            {
                return false;
            }
            if (makerCatalog.VAcType == EqDataModel.EqDataConstants.VAcTypes.ACコンポ)
            {
                // The config flag defaults to true, so older AC catalogs stay loadable unless the
                // setting is false.
                var old = AppConfig.Current.GetValue("ACOldApplianceVisible", true);
                if (!makerCatalog.IsLatest && !old)
                {
                    return false;
                }
            }
            else if (makerCatalog.VAcType == EqDataModel.EqDataConstants.VAcTypes.VAC)
            {
                // The same rule applies to VAC catalogs with their own flag.
                var old = AppConfig.Current.GetValue("VOldApplianceVisible", true);
                if (!makerCatalog.IsLatest && !old)
                {
                    return false;
                }
            }

            // The latest catalogs, and catalogs of other VAc types, can always be loaded.
            return true;
        }

        /// <summary>
        /// 器具リストを取得
        /// </summary>
        /// <param name="project"></param>
        /// <param name="roomUid"></param>
        /// <returns></returns>
        public static IEnumerable<ApplianceInfo> GetApplianceInfos(Project project, Guid roomUid)
        {
            // Zone appliances come first, then the room's VAC appliances. No duplicate check is
            // made between them.
            var appInfoList = new List<ApplianceInfo>();

            //ゾーンAC
            var zoneUid = AcZone.GetZoneUid(project, roomUid);
            // Finds the zone appliance record for the room's zone. A room without one adds nothing
            // here.
            var zone = project.ApplianceContainer.ZoneApps.TryItem(zoneUid);
            if (zone is not null)
            {
                foreach (var info in zone.Infos)
                {
                    var appInfo = project.ApplianceContainer.AppInfos.TryItem(info.ApplianceInfoUid);
                    if (appInfo is not null)
                    {
                        // Zone entries whose appliance info no longer exists are skipped.
                        appInfoList.Add(appInfo);
                    }
                }
            }

            //室VAC
            foreach (var vSystem in VContainer.GetVSystems(project, roomUid))
            {
                // Only the first appliance info linked to each V system is added.
                var appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(info => info.VSystemUid == vSystem.Uid);
                if (appInfo is not null)
                {
                    appInfoList.Add(appInfo);
                }
            }

            return appInfoList;
        }

        /// <summary>
        /// ゾーンの器具情報取得
        /// </summary>
        /// <param name="project"></param>
        /// <param name="zoneUid"></param>
        /// <returns></returns>
        public static IEnumerable<ApplianceInfo> GetZoneApplianceInfos(Project project, Guid zoneUid, bool IsVAppSingle = false)
        {
            // Same gathering as the room version, but for every room in the zone.
            List<ApplianceInfo> appInfoList = new List<ApplianceInfo>();

            //ゾーンAC
            ZoneAppliance zone = project.ApplianceContainer.ZoneApps.TryItem(zoneUid);
            if (zone is not null)
            {
                foreach (ZoneApplianceInfo info in zone.Infos)
                {
                    ApplianceInfo appInfo = project.ApplianceContainer.AppInfos.TryItem(info.ApplianceInfoUid);
                    if (appInfo is not null)
                    {
                        appInfoList.Add(appInfo);
                    }
                }
            }

            //室VAC
            var acRooms = AcContainer.GetAcZoneRooms(project, zoneUid);
            // Each AC room in the zone supplies its own V systems.
            foreach (var acRoom in acRooms)
            {
                foreach (VSystem vSystem in VContainer.GetVSystems(project, acRoom.Uid))
                {
                    ApplianceInfo appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(info => info.VSystemUid == vSystem.Uid);
                    if (appInfo is not null)
                    {
                        // With IsVAppSingle, an info already listed is not added again, judged by
                        // Contains.
                        if (IsVAppSingle && appInfoList.Contains(appInfo))
                            continue;

                        appInfoList.Add(appInfo);
                    }
                }
            }

            return appInfoList;
        }

        /// <summary>
        /// AC系統の器具情報取得
        /// </summary>
        /// <param name="project"></param>
        /// <param name="system"></param>
        /// <returns></returns>
        public static IEnumerable<ApplianceInfo> GetApplianceInfos(Project project, AcSystem system, bool IsVAppSingle = false)
        {
            var appInfoList = new List<ApplianceInfo>();

            // Where is deferred, so this filter is evaluated by Any and by both loops below.
            var zoneAps = project.ApplianceContainer.ZoneApps.Where(zoneApp => zoneApp.SystemUid == system.Uid);
            // An AC system with no zone appliances returns an empty list.
            if (zoneAps.Any())
            {
                //ゾーンAC(室内機)
                foreach (var info in zoneAps.SelectMany(x => x.Infos))
                {
                    var appInfo = project.ApplianceContainer.AppInfos.TryItem(info.ApplianceInfoUid);
                    if (appInfo is not null)
                    {
                        appInfoList.Add(appInfo);
                    }
                }

                //室VAC
                foreach (var zoneApp in zoneAps)
                {
                    // Each zone appliance's Uid is used as the zone uid when looking up its rooms.
                    var acRooms = AcContainer.GetAcZoneRooms(project, zoneApp.Uid);
                    foreach (var acRoom in acRooms)
                    {
                        foreach (VSystem vSystem in VContainer.GetVSystems(project, acRoom.Uid))
                        {
                            ApplianceInfo appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(info => info.VSystemUid == vSystem.Uid);
                            // Unlike GetZoneApplianceInfos, duplicates here are detected by Uid
                            // rather than by Contains.
                            if (appInfo is not null)
                            {
                                //IsVAppSingle:treeの室別が室別・トレンド別・個別空調機
                                if (IsVAppSingle && appInfoList.Any(x => x.Uid == appInfo.Uid))
                                    continue;
                                appInfoList.Add(appInfo);
                            }
                        }
                    }

                }
            }
            return appInfoList;
        }

        /// <summary>
        /// 外気処理機器が存在するかを取得
        /// </summary>
        /// <param name="project"></param>
        /// <param name="roomUid"></param>
        /// <returns></returns>
        public static bool OutdoorAirTeatmentApplianceExists(Project project, Guid roomUid)
        {
            // Returns true at the first V system of the room whose appliance belongs to an
            // outdoor-air-treatment category. Infos without selection data never count.
            foreach (VSystem vSystem in VContainer.GetVSystems(project, roomUid))
            {
                ApplianceInfo appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(info => info.VSystemUid == vSystem.Uid);
                if (appInfo is not null &&
                    appInfo.SelectionInfo is not null &&
                    ApplianceGroup.IsOutdoorAirTreatment(appInfo.SelectionInfo.Group.EqCategoryCode))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// VAC器具が存在するかを取得
        /// </summary>
        /// <param name="project"></param>
        /// <param name="roomUid"></param>
        /// <returns></returns>
        public static bool VApplianceExists(Project project, Guid roomUid)
        {
            // GetApplianceInfos also returns the zone's appliances, so a flagged appliance from
            // the room's zone counts here too.
            return GetApplianceInfos(project, roomUid).Any(info => info.IsVAppliance || info.IsVAddedAppliance);
        }

        /// <summary>
        /// AC器具が存在するかを取得
        /// </summary>
        /// <param name="project"></param>
        /// <param name="zoneUid"></param>
        /// <returns></returns>
        public static bool AcApplianceExists(Project project, Guid zoneUid)
        {
            // IsVAppSingle is false, so duplicates may be present. They do not change the result
            // of Any.
            return GetZoneApplianceInfos(project, zoneUid, false).Any(info => info.IsAcAppliance || info.IsAcAddedAppliance);
        }

        /// <summary>
        /// Only IsAcAppliance counts here. Added appliances do not, unlike AcApplianceExists.
        /// </summary>
        public static bool AcIndoorApplianceExists(Project project, AcSystem system)
        {
            return GetApplianceInfos(project, system, false).Any(info => info.IsAcAppliance);
        }

        /// <summary>
        /// 器具仕様内の指定された給排気種別の風量を取得
        /// </summary>
        /// <param name="spec"></param>
        /// <param name="airSectionType"></param>
        /// <returns></returns>
        [Obsolete("Ver2.0.280 廃止")]
        public static decimal? GetAirVolume(ApplianceSpec spec, ModelConstants.VSystemAirSectionTypes airSectionType)
        {
            decimal? airVolume = null;
            if (spec is not null)
            {
                // A null spec, or a section type outside the three cases, returns null.
                switch (airSectionType)
                {
                    case ModelConstants.VSystemAirSectionTypes.給気:
                        airVolume = spec.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower);
                        break;
                    case ModelConstants.VSystemAirSectionTypes.排気:
                        airVolume = spec.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher);
                        break;
                    case ModelConstants.VSystemAirSectionTypes.給排気:
                        decimal?[] decimals = { spec.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeLower), spec.GetDecimalNValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher) };
                        // Enumerable.Max over decimal? skips nulls and returns null only when both
                        // are null. Example: lower 200 and higher 300 give 300.
                        airVolume = decimals.Max();
                        break;
                }
            }
            return airVolume;
        }

        /// <summary>
        /// 器具仕様内の指定された給排気種別の風量を設定
        /// </summary>
        /// <param name="spec"></param>
        /// <param name="airSectionType"></param>
        /// <param name="airVolume"></param>
        public static void SetAirVolume(ApplianceSpec spec, ModelConstants.VSystemAirSectionTypes airSectionType, decimal? airVolume)
        {
            if (spec is not null)
            {
                // A null spec or an unlisted section type changes nothing.
                switch (airSectionType)
                {
                    case ModelConstants.VSystemAirSectionTypes.給気:
                        spec.SetValue(ApplianceSpecItemKeys.DesigningAirVolumeLower, airVolume);
                        break;
                    case ModelConstants.VSystemAirSectionTypes.排気:
                        spec.SetValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher, airVolume);
                        break;
                    case ModelConstants.VSystemAirSectionTypes.給排気:
                        // Combined supply and exhaust writes the same airflow to both keys.
                        spec.SetValue(ApplianceSpecItemKeys.DesigningAirVolumeLower, airVolume);
                        spec.SetValue(ApplianceSpecItemKeys.DesigningAirVolumeHigher, airVolume);
                        break;
                }
            }
        }


        /// <summary>
        /// 器具仕様内の指定された給排気種別の設計風量を取得
        /// </summary>
        /// <param name="spec"></param>
        /// <param name="airSectionType"></param>
        /// <returns></returns>
        [Obsolete("案件コンバートまたは旧バージョンインポートのみ使用")]
        public static decimal? GetDesigningAirVolume(ApplianceSpec spec, ModelConstants.VSystemAirSectionTypes airSectionType)
        {
            decimal? airVolume = null;
            if (spec is not null)
            {
                switch (airSectionType)
                {
                    case ModelConstants.VSystemAirSectionTypes.給気:
                        airVolume = spec.GetDecimalNValue(ApplianceSpecItemKeys.DesigningSupplyAirVolume);
                        break;
                    case ModelConstants.VSystemAirSectionTypes.排気:
                        airVolume = spec.GetDecimalNValue(ApplianceSpecItemKeys.DesigningExhaustAirVolume);
                        break;
                    case ModelConstants.VSystemAirSectionTypes.給排気:
                        // For combined supply and exhaust, this reads the supply key, not the
                        // larger value.
                        airVolume = spec.GetDecimalNValue(ApplianceSpecItemKeys.DesigningSupplyAirVolume);
                        break;
                }
            }
            return airVolume;
        }

        /// <summary>
        /// 器具仕様に格納されている器具設置箇所の階UIDを取得
        /// </summary>
        /// <param name="spec"></param>
        /// <returns></returns>
        [Obsolete("案件コンバートまたは旧バージョンインポートのみ使用")]
        public static Guid? GetApplianceLocationFloorUid(ApplianceSpec spec)
        {
            Guid? uid = null;
            if (spec is not null)
            {
                // The floor uid is kept in the spec as text.
                var value = spec.GetStringValue(ApplianceSpecItemKeys.FloorUid);
                if (!string.IsNullOrEmpty(value))
                {
                    // new Guid throws FormatException when the text is not a valid GUID.
                    uid = new Guid(value);
                }
            }
            return uid;
        }

        /// <summary>
        /// 器具仕様に格納されている器具設置箇所の室UIDを取得
        /// </summary>
        /// <param name="spec"></param>
        /// <returns></returns>
        [Obsolete("案件コンバートまたは旧バージョンインポートのみ使用")]
        public static Guid? GetApplianceLocationRoomUid(ApplianceSpec spec)
        {
            Guid? uid = null;
            if (spec is not null)
            {
                // The room uid is read from the AcZoneUid key.
                var value = spec.GetStringValue(ApplianceSpecItemKeys.AcZoneUid);
                if (!string.IsNullOrEmpty(value))
                {
                    uid = new Guid(value);
                }
            }
            return uid;
        }


        /// <summary>
        /// 器具情報の再計算
        /// </summary>
        /// <param name="project"></param>
        public static void VCalculation(Project project)
        {
            // The loop runs backwards so that RemoveAt(i) moves only entries already visited.
            for (int i = project.ApplianceContainer.AppInfos.Count - 1; i >= 0; i--)
            {
                var app = project.ApplianceContainer.AppInfos[i];
                // Infos not linked to a V system are left untouched.
                if (app.VSystemUid is not null)
                {
                    var vSystem = project.VContainer.Systems.TryItem(app.VSystemUid.Value);

                    if (vSystem is not null)
                    {
                        // The appliance number is copied from the system.
                        app.Number = vSystem.AppNumber;

                        //プロジェクトオプションの変更により、全てのVACのグループを削除
                        var containsGroup = vSystem.IsTargetVCategory(app.SelectionInfo?.Group);
                        // The info is removed when its selection group is not a target category
                        // for the system.
                        if (!containsGroup)
                        {
                            project.ApplianceContainer.AppInfos.RemoveAt(i);
                        }

                        //対象システムの台数を器具情報の台数に反映
                        if (!app.IsDirectInput)
                        {
                            // Direct-input infos keep their own count. Others follow the system's
                            // count.
                            if (app.Count != vSystem.Count)
                            {
                                app.Count = vSystem.Count;
                            }
                        }


                    }
                    else
                    {
                        // The linked system no longer exists, so the info is removed.
                        project.ApplianceContainer.AppInfos.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// AC器具の再計算
        /// </summary>
        /// <param name="project"></param>
        public static void AcCalculation(Project project)
        {
            // Zone appliances without an AC system are skipped.
            var zoneAps = project.ApplianceContainer.ZoneApps.Where(zone => zone.System is not null);
            foreach (var zone in zoneAps)
            {
                zone.AcCalculation();
            }
        }

        /// <summary>
        /// VAC器具自動選択の絞り込み条件
        /// </summary>
        public readonly struct VFilterInfo
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="airSectionType"></param>
            /// <param name="supplyAirVolume"></param>
            /// <param name="supplyStaticPressure"></param>
            /// <param name="exhaustAirVolume"></param>
            /// <param name="exhaustStaticPressure"></param>
            public VFilterInfo(ModelConstants.VSystemAirSectionTypes airSectionType, decimal? supplyAirVolume, decimal? supplyStaticPressure, decimal? exhaustAirVolume, decimal? exhaustStaticPressure)
            {
                // Values for the direction the section does not use are forced to null. Example:
                // an exhaust filter built with supply airflow 500 keeps SupplyAirVolume null. A
                // section type other than the three leaves all four null, so GetVAppAutoSelection
                // returns the first sorted spec.
                AirSectionType = airSectionType;
                SupplyAirVolume = null;
                ExhaustAirVolume = null;
                SupplyStaticPressure = null;
                ExhaustStaticPressure = null;

                //給気の条件
                if (airSectionType == ModelConstants.VSystemAirSectionTypes.給気 || airSectionType == ModelConstants.VSystemAirSectionTypes.給排気)
                {
                    // Supply and combined sections keep the supply airflow and pressure.
                    SupplyAirVolume = supplyAirVolume;
                    SupplyStaticPressure = supplyStaticPressure;
                }
                //排気の条件
                if (airSectionType == ModelConstants.VSystemAirSectionTypes.排気 || airSectionType == ModelConstants.VSystemAirSectionTypes.給排気)
                {
                    // Exhaust and combined sections keep the exhaust airflow and pressure.
                    ExhaustAirVolume = exhaustAirVolume;
                    ExhaustStaticPressure = exhaustStaticPressure;
                }
            }

            /// <summary>
            /// 給排気種別
            /// </summary>
            public ModelConstants.VSystemAirSectionTypes AirSectionType { get; }

            /// <summary>
            /// 給気風量
            /// </summary>
            public decimal? SupplyAirVolume { get; }

            /// <summary>
            /// 給気静圧
            /// </summary>
            internal decimal? SupplyStaticPressure { get; }

            /// <summary>
            /// 排気風量
            /// </summary>
            internal decimal? ExhaustAirVolume { get; }

            /// <summary>
            /// 排気静圧
            /// </summary>
            internal decimal? ExhaustStaticPressure { get; }
        }

        /// <summary>
        /// 絞り込み種別
        /// </summary>
        private enum FilterType
        {
            /// <summary>
            /// GetOptimalVAppliance checks for 風量のみ and 静圧のみ explicitly, so 風量と静圧, or any other
            /// value, applies both conditions.
            /// </summary>
            風量と静圧 = 0,
            風量のみ = 1,
            静圧のみ = 2,
        }
    }
}
