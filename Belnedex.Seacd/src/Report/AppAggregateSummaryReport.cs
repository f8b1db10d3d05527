/*
 * Builds the rows of an appliance tally table from the current project, in four sections:
 * multi-type outdoor units, their indoor units, package units and ventilation units. Each section
 * sorts its appliances by maker display order, then by group name. It merges appliances sharing
 * one key from ExtractKeyFromAppInfo into a single row that sums their counts. Only the first row
 * of a section carries its label, and a blank row follows each non-empty section except the last.
 * The finished rows are stored in tableRecordList when the report is constructed.
 */
using Belnedex.Seacd.Model;
using Belnedex.CommonEntity;
using Belnedex.EqDataModel;
using Belnedex.ExBook.EC;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// 機器集計表用のサマリーレポートクラス
    /// </summary>
    public class AppAggregateSummaryReport : SummaryReportBase
    {
        /// <summary>
        /// 表の行項目.
        /// </summary>
        private class AppAggregateRowItem
        {
            /// <summary>
            /// Enumをインデックスとした表の値Dicをプロパティに保持.
            /// </summary>
            public IDictionary<int, object> ColValueDic { get; }
            /// <summary>
            /// コンストラク. <paramref name="appInfoList"/>の値が<c>null</c>の場合ブランク行が生成される.
            /// </summary>
            /// <param name="classification">区分.</param>
            /// <param name="appInfoList">表に書き込む機器情報.</param>
            public AppAggregateRowItem(
                 string classification,
                 IEnumerable<ApplianceInfo> appInfoList)
            {
                // Each value is keyed by the integer of a HeaderCols member, which fixes the
                // column it belongs to.
                var colValueDic = new Dictionary<int, object>();
                // The first appliance speaks for the whole group, because the grouping key already
                // makes maker, group name and model the same. A null list leaves every column null
                // except the label.
                var applInfo = appInfoList?.FirstOrDefault();
                colValueDic.Add((int)HeaderCols.区分, classification);
                colValueDic.Add((int)HeaderCols.メーカー, applInfo?.SelectionInfo.MakerTitle);
                colValueDic.Add((int)HeaderCols.品名, applInfo?.Spec.GetStringValue(ApplianceSpecItemKeys.GROUP));
                // The model column follows the same package or non-package choice as
                // ExtractKeyFromAppInfo, so the shown model is the one the rows were grouped by.
                if (applInfo != null && ApplianceGroup.IsPackageType(applInfo.SelectionInfo.Group.EqCategoryCode))
                {
                    colValueDic.Add((int)HeaderCols.型番,
                        applInfo?.Spec.GetStringValue(ApplianceSpecItemKeys.PACKAGE_MODEL50));
                }
                else
                {
                    colValueDic.Add((int)HeaderCols.型番,
                        applInfo?.Spec.GetStringValue(ApplianceSpecItemKeys.NEW_MODEL50));
                }
                // Example: a group of two appliances with Count 3 and 2 gives 5. A null list gives
                // null, which keeps the separator row blank.
                colValueDic.Add((int)HeaderCols.台数, appInfoList?.Sum(info => info.Count));
                this.ColValueDic = colValueDic;
            }
        }

        /// <summary>
        /// 表のHeader列.
        /// </summary>
        private enum HeaderCols
        {
            /// <summary>
            /// The integer values are the dictionary keys in each row and run from column 0 to
            /// column 4.
            /// </summary>
            区分 = 0,
            メーカー = 1,
            品名 = 2,
            型番 = 3,
            台数 = 4,
        }

        /// <summary>
        /// コンストラク. テンプレートファイル名を基にExBookとDocE2S文書を生成し、テーブルデータを構築する.
        /// </summary>
        /// <param name="templateFileName">テンプレートファイル名.</param>
        /// <returns>インスタンス.</returns>
        public AppAggregateSummaryReport(PageNumber pageNumber, IReport reportBase, string templateFileName)
            : base(pageNumber, reportBase, templateFileName)
        {
            // The table is built once, here, from Project.Current as it stands when the report is
            // created.
            GenerateTableRecortList();
        }

        /// <summary>
        /// Excel形式帳票出力用テーブルデータを生成.
        /// </summary>
        private void GenerateTableRecortList()
        {
            var items = new List<IDictionary<int, object>>();
            // Appliances with no maker sort after every known maker. Example: if the highest
            // ViewOrder is 7, they get 8. Max needs at least one maker in the container.
            int unmatchMakerViewOrder = MasterData.Current.EqData.MakerContainer.Items
                .Max(item => item.ViewOrder) + 1;

            // 室外機表
            var outdoorRowItemList = new List<AppAggregateRowItem>();
            // OrderBy is stable, so the second OrderBy makes maker order the primary key and keeps
            // group-name order among ties. The group clause then keeps keys in order of first
            // appearance, so the rows follow this sort.
            var outdoorRowItemsDic = from info in
                                     Project.Current.AcContainer.Systems
                                     .Where(sys => sys.IsOutdoorApplianceMultiType == true)
                                     .SelectMany(sys => sys.OutdoorApplianceInfoList)
                                     .Where(info => info.IsAddedAppliance == false)
                                     .OrderBy(info => info.Spec.GetStringValue(ApplianceSpecItemKeys.GROUP))
                                     .OrderBy(info => info.SelectionInfo.Maker?.ViewOrder ?? unmatchMakerViewOrder)
                                     group info by AppAggregateSummaryReport.ExtractKeyFromAppInfo(info) into groupInfo
                                     select groupInfo;
            // The flag stays true only until the first row of the section is added, so only that
            // row gets the label.
            var isOutdoorHeaderCreated = true;
            foreach (var groupInfo in outdoorRowItemsDic)
            {
                var classification = isOutdoorHeaderCreated ? "室外機" : null;
                outdoorRowItemList.Add(
                    new AppAggregateRowItem(classification, groupInfo));
                isOutdoorHeaderCreated = false;
            }
            items.AddRange(outdoorRowItemList.Select(item => item.ColValueDic));

            // 室外機表と室内機表の行区切り
            if (outdoorRowItemList.Any())
            {
                // A row built from a null list holds only null values and serves as the blank
                // separator.
                items.Add(new AppAggregateRowItem(null, null).ColValueDic);
            }

            // 室内機表
            var indoorRowItemList = new List<AppAggregateRowItem>();
            // Only AC appliances in zones whose system is multi-type are counted. A zone with no
            // system is left out by the null-conditional check.
            var indoorRowItemsDic = from info in
                                        Project.Current.ApplianceContainer.ZoneApps
                                        .Where(zoneApp => zoneApp.System?.IsOutdoorApplianceMultiType == true)
                                        .SelectMany(zoneApp => zoneApp.Infos)
                                        .Where(info => info.IsAcAppliance == true)
                                        .Select(info => info.ApplianceInfo)
                                        .OrderBy(info => info.Spec.GetStringValue(ApplianceSpecItemKeys.GROUP))
                                        .OrderBy(info => info.SelectionInfo.Maker?.ViewOrder ?? unmatchMakerViewOrder)
                                    group info by ExtractKeyFromAppInfo(info) into groupInfo
                                    select groupInfo;
            var isZoneAppHeaderCreated = true;
            foreach (var groupInfo in indoorRowItemsDic)
            {
                var classification = isZoneAppHeaderCreated ? "室内機" : null;
                indoorRowItemList.Add(
                    new AppAggregateRowItem(classification, groupInfo));
                isZoneAppHeaderCreated = false;
            }
            items.AddRange(indoorRowItemList.Select(item => item.ColValueDic));

            // 室内機表とパッケージ表の行区切り
            if (indoorRowItemList.Any())
            {
                items.Add(new AppAggregateRowItem(null, null).ColValueDic);
            }

            // パッケージ機器
            var packageRowItemList = new List<AppAggregateRowItem>();
            // Each package system adds at most one row entry: its first non-added outdoor unit,
            // renamed with its indoor unit's group name.
            var packageSystemList = Project.Current.AcContainer.Systems
                .Where(sys => sys.IsOutdoorAppliancePackageType == true);
            var packageApplianceInfoList = new List<ApplianceInfo>();
            foreach (var system in packageSystemList)
            {
                // パッケージの場合室外ユニット情報（１件のみ）
                var outApplInfo = system.OutdoorApplianceInfoList.FirstOrDefault(info => !info.IsAddedAppliance);
                if (outApplInfo != null)
                {
                    // The clone takes the indoor group name below, so the project's own outdoor
                    // unit is not altered.
                    outApplInfo = outApplInfo.DeepClone<ApplianceInfo>();
                    // パッケージの場合室内機情報（１件のみ）
                    var indApplInfo = Project.Current.ApplianceContainer.ZoneApps
                        .Where(zoneApp => zoneApp.SystemUid == system.Uid)
                        .SelectMany(zoneApp => zoneApp.Infos)
                        .Where(info => info.IsAcAppliance)
                        .FirstOrDefault();
                    // A package system with no indoor AC appliance is left out of the table
                    // entirely.
                    if (indApplInfo != null && indApplInfo.ApplianceInfo != null)
                    {
                        // パッケージの場合表示する品名は室内機のもの
                        outApplInfo.Spec.SetValue(ApplianceSpecItemKeys.GROUP,
                            indApplInfo.ApplianceInfo.Spec.GetStringValue(ApplianceSpecItemKeys.GROUP));
                        packageApplianceInfoList.Add(outApplInfo);
                    }
                }
            }
            // Because the group name was replaced, the grouping key here uses the indoor unit's
            // group name together with the outdoor unit's model.
            var packageRowItemsDic = from info in packageApplianceInfoList
                                     .OrderBy(info => info.Spec.GetStringValue(ApplianceSpecItemKeys.GROUP))
                                     .OrderBy(info => info.SelectionInfo.Maker?.ViewOrder ?? unmatchMakerViewOrder)
                                     group info by ExtractKeyFromAppInfo(info)
                                     into groupInfo
                                     select groupInfo;
            var isPackageApplHeaderCreated = true;
            foreach (var groupInfo in packageRowItemsDic)
            {
                var classification = isPackageApplHeaderCreated ? "パッケージ" : null;
                packageRowItemList.Add(
                    new AppAggregateRowItem(classification, groupInfo));
                isPackageApplHeaderCreated = false;
            }
            items.AddRange(packageRowItemList.Select(item => item.ColValueDic));

            // パッケージ表と換気表の行区切り
            if (packageRowItemList.Any())
            {
                items.Add(new AppAggregateRowItem(null, null).ColValueDic);
            }

            // 換気機器
            var ventRowItemList = new List<AppAggregateRowItem>();
            var ventilationApplianceInfoList = new List<ApplianceInfo>();
            // For each ventilation system, only the first appliance linked by VSystemUid is taken.
            // Systems with none add nothing.
            foreach (var system in Project.Current.VContainer.Systems)
            {
                var applInfo = Project.Current.ApplianceContainer.AppInfos.FirstOrDefault(item => item.VSystemUid == system.Uid);
                if (applInfo != null)
                {
                    ventilationApplianceInfoList.Add(applInfo);
                }
            }
            var ventApplRowItemsDic = from info in ventilationApplianceInfoList
                                     .OrderBy(info => info.Spec.GetStringValue(ApplianceSpecItemKeys.GROUP))
                                     .OrderBy(info => info.SelectionInfo.Maker?.ViewOrder ?? unmatchMakerViewOrder)
                                      group info by ExtractKeyFromAppInfo(info)
                                      into groupInfo
                                      select groupInfo;
            var isVentApplHeaderCreated = true;
            foreach (var groupInfo in ventApplRowItemsDic)
            {
                var classification = isVentApplHeaderCreated ? "換気" : null;
                ventRowItemList.Add(
                    new AppAggregateRowItem(classification, groupInfo));
                isVentApplHeaderCreated = false;
            }
            items.AddRange(ventRowItemList.Select(item => item.ColValueDic));

            // No separator follows the ventilation section, so the table never ends with a blank
            // row.
            tableRecordList = items;
        }

        /// <summary>
        /// The key joins the maker UID text, the group name and a model with no separator. It uses
        /// the package model for package-type appliances and the other model otherwise, matching
        /// the model column in AppAggregateRowItem.
        /// </summary>
        internal static string ExtractKeyFromAppInfo(ApplianceInfo info)
        {
            if (ApplianceGroup.IsPackageType(info.SelectionInfo.Group.EqCategoryCode))
            {
                // パッケージの場合の文字列抽出
                return info.SelectionInfo.MakerUid.ToString() +
                    info.Spec.GetStringValue(ApplianceSpecItemKeys.GROUP) +
                    info.Spec.GetStringValue(ApplianceSpecItemKeys.PACKAGE_MODEL50);
            }
            else
            {
                // それ以外の場合の文字列抽出
                return info.SelectionInfo.MakerUid.ToString() +
                    info.Spec.GetStringValue(ApplianceSpecItemKeys.GROUP) +
                    info.Spec.GetStringValue(ApplianceSpecItemKeys.NEW_MODEL50);
            }
            
        }
    }
}
