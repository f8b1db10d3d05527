/*
 * Builds the row data for the ventilation appliance table report: the constructor sets the footer
 * remarks, and the overridden CreateAppTableRecordList fills the inherited AppTableRecordList.
 * Appliances are first selected and ordered by GetVFanOutputFormat, which filters heat exchanger
 * and outdoor air units through the predicate from GetHeatExchangerOutputFormat and, in the
 * supply/exhaust ordering, groups and sorts them with GetOrderApplianceInfoList. Each selected
 * appliance becomes one row from CreatePrintDataRow, keyed by ApplianceSpecItemKeys, followed by a
 * blank row. Column values come from the appliance spec, its linked VSystem and room, and the
 * project's air volume output setting.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using BelnedexFw.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// V局（換気）用の帳票出力に必要なデータを提供する
    /// </summary>
    public class VAppTable : AppTableBase
    {
        /// <summary>
        /// V局（換気）用のデータテーブルを初期化する
        /// </summary>
        /// <param name="appTableColumnContainer"></param>
        /// <param name="reportType"></param>
        public VAppTable(ApplianceTableColumnContainer appTableColumnContainer, Model.ModelConstants.ReportTypes reportType)
            : base(appTableColumnContainer, reportType)
        {
            // The remark texts are read from Project.Current, not from the project that is later
            // passed to CreateAppTableRecordList.
            FooterInfo = new FooterTextInfo(Project.Current.Properties.VAppTableRemarkLeft, Project.Current.Properties.VAppTableRemarkCenter, Project.Current.Properties.VAppTableRemarkRight);
        }

        /// <summary>
        /// V局（換気）用のアプライアンステーブル帳票の行情報を作成する
        /// </summary>
        /// <param name="project"></param>
        protected override void CreateAppTableRecordList(Project project)
        {
            // Rows are appended directly to the list held by the base class rather than returned.
            var resultList = this.AppTableRecordList;

            // The selection and order of appliances depend on the report type and the project's
            // ApplianceTableCustom settings.
            var hexInfos = GetVFanOutputFormat(project);

            // Every data row is followed by a blank row, so three appliances give six entries
            // before the trailing blank is trimmed.
            foreach (var appInfo in hexInfos)
            {
                var dataLine = CreatePrintDataRow(project, appInfo);
                resultList.Add(dataLine);

                /* 1データ出力毎に1行空白をつける */
                resultList.Add(CreatePrintBlankDetail());
            }

            // リストの最後が空白ならば、1行つめて出力終了。
            var lastValue = resultList.LastOrDefault();
            // LastOrDefault yields null when no appliance was selected, and the list is then left
            // as it is.
            if (lastValue != null)
            {
                // The last entry counts as blank when none of its elements passes
                // StringTools.IsNullOrEmpty as non-empty, so only that one trailing separator is
                // removed; three appliances end with five entries.
                if (lastValue.Any(value => !StringTools.IsNullOrEmpty(value)) == false)
                {
                    resultList.RemoveAt(resultList.Count - 1);
                }
            }
        }

        /// <summary>
        /// アプライアンステーブル帳票行のデータを生成する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="appInfo"></param>
        /// <returns></returns>
        IDictionary<ApplianceSpecItemKeys, object> CreatePrintDataRow(Project project, ApplianceInfo appInfo)
        {
            // The row holds one entry per output column, keyed by that column's SpecItemKey.
            var result = new Dictionary<ApplianceSpecItemKeys, object>();

            // A null VSystemUid is looked up as Guid.Empty through default(Guid).
            var vSystem = project.VContainer.Systems.TryItem(appInfo.VSystemUid ?? default(Guid));
            // The room is the one matching the RoomUid of the first SystemLinkRooms entry for this
            // system; further links of the same system are not used here.
            var room = project.RoomContainer.Items.FirstOrDefault(
                x => x.Uid == project.VContainer.SystemLinkRooms.FirstOrDefault(lnk => lnk.SystemUid == vSystem.Uid).RoomUid
                );

            // The location supplies the FloorName and RoomName used by the 建築棟 and 設置位置 columns,
            // and the null-conditional reads leave those values null when there is no location.
            ApplianceLocation applianceLocation = ApplianceLocation.GetVApplianceLocation(project, vSystem);

            // 空白行以外
            foreach (var vInfo in AppTableColumnContainer.Items.Where(item => item.IsOutput))
            {
                // Any column that no case fills stays null in the row.
                object value = null;

                var eqCategoryCode = appInfo.SelectionInfo.Group.EqCategoryCode;
                // A supply-and-exhaust category sets both flags, so both supply and exhaust
                // columns get values; a supply-only category leaves the exhaust columns null.
                var hasVSupply = ApplianceGroup.IsVSupplyType(eqCategoryCode) || ApplianceGroup.IsVSupplyAndExhaustType(eqCategoryCode);
                var hasVExhaust = ApplianceGroup.IsVExhaustType(eqCategoryCode) || ApplianceGroup.IsVSupplyAndExhaustType(eqCategoryCode);
                switch (vInfo.SpecItemKey)
                {
                    /* 整理番号 */
                    case ApplianceSpecItemKeys.整理番号:
                        value = appInfo.Number;
                        break;
                    /* 建築棟 */
                    case ApplianceSpecItemKeys.建築棟:
                        value = applianceLocation?.FloorName;
                        break;
                    /* 室空間名称 */
                    case ApplianceSpecItemKeys.設置位置:
                        value = applianceLocation?.RoomName;
                        break;
                    /* 設置階 */
                    case ApplianceSpecItemKeys.設置階:
                        if (room != null)
                        {
                            value = room.Floor.Name;
                        }
                        break;
                    /* 建築空間 */
                    case ApplianceSpecItemKeys.建築空間:
                        if (room != null)
                        {
                            value = room.Name;
                            if (vSystem != null)
                            {
                                // NodeDuctsExists reports whether the system is linked to more
                                // than one distinct room.
                                if (NodeDuctsExists(project, vSystem))
                                {
                                    // For example, a room named "R1" in a system linked to two
                                    // rooms is printed as "R1 他".
                                    value = value + " 他";
                                }
                            }
                        }
                        break;
                    /* 機器台数 */
                    case ApplianceSpecItemKeys.機器台数:
                        if (room == null)
                        {
                            value = appInfo.Count;
                        }
                        else
                        {
                            // The unit count is multiplied by the Count of the room's floor; 2
                            // units on a floor with Count 3 print as 6.
                            value = appInfo.Count * room.Floor.Count;
                        }
                        break;
                    /* 給気風量 */
                    case ApplianceSpecItemKeys.給気風量:
                        if (hasVSupply)
                        {
                            // For any AirVolumeOutput other than 機器仕様 or 設計風量_静圧, the value stays
                            // null.
                            if (project.BuildingInfo.AirVolumeOutput == ModelConstants.AirVolumeOutput.機器仕様)
                            {
                                // 機器仕様 prints the volume specified on the appliance spec; 設計風量_静圧
                                // prints the design volume held on the system.
                                value = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.給気風量指定);
                            }
                            else if (project.BuildingInfo.AirVolumeOutput == ModelConstants.AirVolumeOutput.設計風量_静圧)
                            {
                                value = vSystem.SupplyAirVolume;
                            }
                        }
                        break;
                    /* 排気風量 */
                    case ApplianceSpecItemKeys.排気風量:
                        if (hasVExhaust)
                        {
                            if (project.BuildingInfo.AirVolumeOutput == ModelConstants.AirVolumeOutput.機器仕様)
                            {
                                value = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.排気風量指定);
                            }
                            else if (project.BuildingInfo.AirVolumeOutput == ModelConstants.AirVolumeOutput.設計風量_静圧)
                            {
                                value = vSystem.ExhaustAirVolume;
                            }
                        }
                        break;
                    case ApplianceSpecItemKeys.給気静圧:
                        if (hasVSupply)
                        {
                            // The flag passed to GetStaticPressure selects supply (true) or
                            // exhaust (false).
                            value = GetStaticPressure(project, appInfo, true);
                        }
                        break;
                    case ApplianceSpecItemKeys.排気静圧:
                        if (hasVExhaust)
                        {
                            value = GetStaticPressure(project, appInfo, false);
                        }
                        break;
                    // The planned values are read from the system regardless of the
                    // AirVolumeOutput setting.
                    case ApplianceSpecItemKeys.計画給気風量:
                        if (hasVSupply)
                        {
                            value = vSystem.SupplyAirVolume;
                        }
                        break;
                    case ApplianceSpecItemKeys.計画排気風量:
                        if (hasVExhaust)
                        {
                            value = vSystem.ExhaustAirVolume;
                        }
                        break;
                    case ApplianceSpecItemKeys.計画給気静圧:
                        if (hasVSupply)
                        {
                            // Supply and exhaust planned static pressure both print the same
                            // DesigningStaticPressure of the system.
                            value = vSystem.DesigningStaticPressure;
                        }
                        break;
                    case ApplianceSpecItemKeys.計画排気静圧:
                        if (hasVExhaust)
                        {
                            value = vSystem.DesigningStaticPressure;
                        }
                        break;
                    case ApplianceSpecItemKeys.備考:
                        // Whether the remark includes the model number follows
                        // IsOutputModelNumber.
                        value = GetRemark(appInfo.Spec, project.BuildingInfo.IsOutputModelNumber);
                        break;

                    /* それ以外 */
                    default:
                        // Columns without a dedicated case print the spec value stored under the
                        // same key.
                        value = appInfo.Spec.GetObjectValue(vInfo.SpecItemKey);
                        break;
                }

                /* 特定の列データは、T/Fを書き換える */
                if (vInfo.SpecItemKey == ApplianceSpecItemKeys.近接機器)
                {
                    // These six keys are checked after the switch, so their default-case value is
                    // replaced by the GetBoolString text of the boolean spec value.
                    value = GetBoolString(appInfo.Spec.GetBoolValue(vInfo.SpecItemKey));
                }
                else if (vInfo.SpecItemKey == ApplianceSpecItemKeys.消費電力安定化ON_OFFパルス)
                {
                    value = GetBoolString(appInfo.Spec.GetBoolValue(vInfo.SpecItemKey));
                }
                else if (vInfo.SpecItemKey == ApplianceSpecItemKeys.発熱量安定化ON_OFFパルス)
                {
                    value = GetBoolString(appInfo.Spec.GetBoolValue(vInfo.SpecItemKey));
                }
                else if (vInfo.SpecItemKey == ApplianceSpecItemKeys.発熱量安定化接点リレー)
                {
                    value = GetBoolString(appInfo.Spec.GetBoolValue(vInfo.SpecItemKey));
                }
                else if (vInfo.SpecItemKey == ApplianceSpecItemKeys.電源容量算定除外)
                {
                    value = GetBoolString(appInfo.Spec.GetBoolValue(vInfo.SpecItemKey));
                }
                else if (vInfo.SpecItemKey == ApplianceSpecItemKeys.通信制御盤集約算定除外)
                {
                    value = GetBoolString(appInfo.Spec.GetBoolValue(vInfo.SpecItemKey));
                }

                // Dictionary.Add throws if two output columns share the same SpecItemKey.
                result.Add(vInfo.SpecItemKey, value);
            }

            // プラグイン用拡張ポイント
            PluginManager.Current.CallCanExecute("CanAppTable_CreatePrintDataRow_AddColumn", new object[] { result, appInfo });

            // Before returning, the row and the appliance are handed to the plugin manager under a
            // named extension point, so the returned dictionary may hold entries added there.
            return result;
        }

        /// <summary>
        /// 空調機の給気、排気がそれぞれ2室以上に跨る場合は上流側(給気あり室)または下流側(排気あり室)へダクト配管されている可能性があるので「他」という文言を付与するために
        /// 給気・排気の給気・排気を分けた節点リストをつくり、異なる室を抽出したらダクト配管が存在していると判断する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="system"></param>
        /// <returns></returns>
        private bool NodeDuctsExists(Project project, VSystem system)
        {
            // The check counts distinct room Uids linked to the system: [A, A] gives false, [A, B]
            // gives true.
            var uids = project.VContainer.GetSystemLinkRoomUids(system);
            // いくつか調べたが、1室に含まれる給気・排気の機器がひとつの系統に束ねられているケースが多かったため簡易ロジックにしてみた。要望によりロジック修正する可能性あり
            if (uids.Distinct().Count() >= 2) return true;
            return false;
        }

        /// <summary>
        /// 帳票設定の「全熱交換器熱交換機の出力書式選択」により、全熱交換器／顕熱交換器機の出力に必要な機器情報を取得する
        /// 「全熱交換器／顕熱交換器機の出力書式(H局について）を帳票設定の『換気機器一覧表』にて変更使用している場合、
        /// プロジェクトプロパティで「H局のみに表示」が設定されていたら、換気機器表へ出力する
        /// 「換気機器一覧表」以外の帳票に全熱交換器・顕熱交換器が出力される可能性を考慮し、帳票種別による条件分岐を行う
        /// </summary>
        /// <param name="project"></param>
        /// <returns>機器を出力対象とするかを判定する関数</returns>
        private Func<ApplianceInfo, bool> GetHeatExchangerOutputFormat(Project project)
        {
            // A predicate is returned instead of a list; GetVFanOutputFormat applies it only to
            // heat exchanger or outdoor air treatment appliances, and keeps other categories
            // regardless.
            Func<ApplianceInfo, bool> result = null;
            if (ReportType == ModelConstants.ReportTypes.換気機器一覧表)
            {
                // For the 換気機器一覧表 report every heat exchanger or outdoor air treatment unit that
                // has a SelectionInfo is included, and HEXOutputFormatType is not consulted.
                result = (appInfo) => appInfo.SelectionInfo != null && ApplianceGroup.IsHeatExchangerOrOutdoorAirTreatment(appInfo.SelectionInfo.Group.EqCategoryCode);
            }
            else
            {
                switch (project.ApplianceTableCustom.HEXOutputFormatType)
                {
                    /* 全熱交換器／顕熱交換器機をH局に出力しない */
                    case ModelConstants.HEXOutputFormatTypes.空調機器表に表示:
                        // 空調機器表に表示 excludes every heat exchanger and outdoor air treatment unit
                        // from this report.
                        result = (appInfo) => false;
                        break;
                    /* H局に送風機器として出力する（デフォルトは顕熱ではfalse） */
                    case ModelConstants.HEXOutputFormatTypes.換気機器表に表示:
                        // 換気機器表に表示 includes total and sensible heat exchangers only, so outdoor
                        // air treatment units are still excluded under this setting.
                        result = (appInfo) => ApplianceGroup.IsTotalOrSensibleHeatExchanger(appInfo.SelectionInfo.Group.EqCategoryCode);
                        break;
                    /* ここには来るはずないんだけどdefaultとして一応falseとしておく */
                    default:
                        // Any other format value excludes them, as 空調機器表に表示 does.
                        result = (appInfo) => false;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// 帳票設定の「V局情報出力順の設定」により、全熱交換器／顕熱交換器、送風機器、外気処理機情報の出力順を取得し、出力情報を取得する
        /// </summary>
        /// <param name="project"></param>
        /// <returns>送風機器のリスト</returns>
        private IList<ApplianceInfo> GetVFanOutputFormat(Project project)
        {
            // 「出力形式：空調機器表に表示」の場合は全熱交換器／顕熱交換器機を出力しないことを示すFunc<ApplianceInfo, bool>
            var isStandardHeatExchanger = GetHeatExchangerOutputFormat(project);

            // VFOutputOrderType chooses between per-system order and grouping by fan type; any
            // other value falls through to an empty list.
            switch (project.ApplianceTableCustom.VFOutputOrderType)
            {
                // 従来通りの室ごとに出力
                case ModelConstants.VFOutputOrderTypes.室ごとに出力:

                    /* リストアップする(VSystem：　Seacd3以降は母体が２室にまたがることがないので　VAppInfo=>VSystem*/
                    var hexWokingList = new HashSet<ApplianceInfo>();
                    foreach (var system in project.VContainer.Systems)
                    {
                        // Only the first ApplianceInfo whose VSystemUid matches the system is
                        // taken, and systems without one are skipped.
                        var appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(x => x.VSystemUid == system.Uid);
                        // Heat exchanger and outdoor air units are kept only when the predicate
                        // returns true; appliances of other categories are always kept.
                        if (appInfo != null)
                        {
                            // 処理対象外＝処理対象になった（Seacd2.0.165.0以降）
                            if (ApplianceGroup.IsHeatExchangerOrOutdoorAirTreatment(appInfo.SelectionInfo.Group.EqCategoryCode) && isStandardHeatExchanger(appInfo) == false)
                                continue;

                            // Adding the same ApplianceInfo a second time leaves the set
                            // unchanged.
                            hexWokingList.Add(appInfo);
                        }
                    }
                    // Unlike the grouped ordering, this list is not sorted by Number.
                    return hexWokingList.ToList();

                // 給気・排気の順番に出力
                case ModelConstants.VFOutputOrderTypes.給気_排気順に出力:

                    // 通常の取得方法
                    var workingInfoD = new Dictionary<ApplianceInfo, VSystem.VAppTypes>();
                    foreach (var system in project.VContainer.Systems)
                    {
                        // Selection and filtering here match the per-system branch above; only the
                        // ordering step that follows differs.
                        var appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(x => x.VSystemUid == system.Uid);
                        if (appInfo != null)
                        {
                            // 処理対象外＝処理対象になった（Seacd2.0.165.0以降）
                            if (ApplianceGroup.IsHeatExchangerOrOutdoorAirTreatment(appInfo.SelectionInfo.Group.EqCategoryCode) && isStandardHeatExchanger(appInfo) == false)
                                continue;

                            // Each appliance is tagged with its system's AppType so it can be
                            // grouped below; Dictionary.Add throws if the same ApplianceInfo is
                            // reached from two systems.
                            workingInfoD.Add(appInfo, system.AppType);
                        }
                    }
                    var workingInfoList = new List<ApplianceInfo>();
                    // Groups are concatenated in this fixed order of seven types, and an appliance
                    // whose AppType is none of them is left out of the result.
                    workingInfoList.AddRange(GetOrderApplianceInfoList(workingInfoD, VSystem.VAppTypes.給気ファン));
                    workingInfoList.AddRange(GetOrderApplianceInfoList(workingInfoD, VSystem.VAppTypes.排気ファン));
                    workingInfoList.AddRange(GetOrderApplianceInfoList(workingInfoD, VSystem.VAppTypes.給排同時ファン));
                    workingInfoList.AddRange(GetOrderApplianceInfoList(workingInfoD, VSystem.VAppTypes.外気処理機));
                    workingInfoList.AddRange(GetOrderApplianceInfoList(workingInfoD, VSystem.VAppTypes.外気処理機RA));
                    workingInfoList.AddRange(GetOrderApplianceInfoList(workingInfoD, VSystem.VAppTypes.全熱交換器));
                    workingInfoList.AddRange(GetOrderApplianceInfoList(workingInfoD, VSystem.VAppTypes.顕熱交換器));
                    return workingInfoList;
            }

            // Reached only for VFOutputOrderType values that the switch does not handle.
            return new List<ApplianceInfo>();
        }

        /// <summary>
        /// 指定された送風機器の種類順に送風機器情報を取得する
        /// </summary>
        /// <param name="vAppInfos"></param>
        /// <param name="appType"></param>
        /// <returns></returns>
        private IEnumerable<ApplianceInfo> GetOrderApplianceInfoList(Dictionary<ApplianceInfo, VSystem.VAppTypes> vAppInfos, VSystem.VAppTypes appType)
        {
            // The matches are copied into a List so they can be sorted in place.
            var resultList = vAppInfos.Where(x => x.Value == appType).Select(x => x.Key).ToList();
            // Within one fan type, appliances are ordered by Number using
            // TextTools.CompareNumberTo.
            resultList.Sort((a, b) => Belnedex.Utilities.TextTools.CompareNumberTo(a.Number, b.Number));
            return resultList;
        }
    }
}
