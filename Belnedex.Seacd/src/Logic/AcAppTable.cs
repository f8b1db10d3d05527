/*
 * Builds the rows of an air-conditioning appliance table report from a project's data. The
 * constructor takes the footer remarks from the current project's properties.
 * CreateAppTableRecordList walks the qualifying air-conditioning systems and adds each system's
 * outdoor-unit rows, then an indoor-unit row for each appliance of each of its zones, with a blank
 * row between systems. For the 空調機器表 report it then appends rows for ventilation systems not tied
 * to an air-conditioning room. Every row starts from GetPrintDataRow, which fills each output
 * column from the appliance spec; the outdoor and indoor builders then overwrite the floor, name
 * and count columns. GetHeatExchangerOutputFormat supplies the filter that decides which
 * ventilation appliances are listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using BelnedexFw.Common;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 空調機器表に関する処理を扱います。
    /// </summary>
    public class AcAppTable : AppTableBase
    {
        /// <summary>
        /// コンストラクタです。必須項目が null の場合は例外が発生します。
        /// </summary>
        /// <param name="appTableColumnContainer">機器表の列コンテナ</param>
        /// <param name="reportType">出力帳票の種別</param>
        public AcAppTable(ApplianceTableColumnContainer appTableColumnContainer,
            ModelConstants.ReportTypes reportType)
            : base(appTableColumnContainer, reportType)
        {
            // Remarks come from Project.Current rather than from the project later passed to
            // CreateAppTableRecordList, so they reflect whichever project is current when the
            // table is constructed.
            this.FooterInfo = new FooterTextInfo(
                Project.Current.Properties.AcAppTableRemarkLeft, // 左備考
                Project.Current.Properties.AcAppTableRemarkCenter, // 中央備考
                Project.Current.Properties.AcAppTableRemarkRight // 右備考
            );
        }

        /// <summary>
        /// 出力用行 (IDictionary&lt;ApplianceSpecItemKeys, object&gt;型) のリスト
        /// AppTableRecordList にレコードを追加する処理を記します。
        /// </summary>
        protected override void CreateAppTableRecordList(Project project)
        {
            // Every Add below goes into the inherited AppTableRecordList through this reference,
            // so this method fills the report's record list in place.
            var dataRowList = this.AppTableRecordList;
            // The predicate is chosen once for the report type and the project's heat-exchanger
            // setting, and it filters ventilation appliances in both the zone loop and the later
            // ventilation section.
            var heatExchangerOutputFormat = this.GetHeatExchangerOutputFormat(project);

            // A system is output only when it has at least one outdoor appliance or at least one
            // zone whose SystemUid points to it.
            var systems = project.AcContainer.Systems
                .Where(item =>
                    item.OutdoorApplianceInfoList.Any()
                    || project.AcContainer.Zones.Any(zone => zone.SystemUid == item.Uid));

            foreach (var system in systems)
            {
                // 行が登録されていた場合は、機器の間に１行の空白行を設ける
                if (dataRowList.Any()) dataRowList.Add(CreatePrintBlankDetail());


                // The list is materialized once so both filters below enumerate the same snapshot.
                var outdoorApplianceInfoList = system.OutdoorApplianceInfoList.ToList();

                // Splitting on IsAddedAppliance places regular outdoor units ahead of added
                // appliances within each system, whatever their order in the source list.
                var acAppInfoLists =
                    outdoorApplianceInfoList
                        .Where(info => info.IsAddedAppliance == false);
                var vAppInfoLists =
                    outdoorApplianceInfoList
                    .Where(info => info.IsAddedAppliance == true);

                IDictionary<ApplianceSpecItemKeys, object> outdoorApplianceRow;

                foreach (var appInfo in acAppInfoLists)
                {
                    outdoorApplianceRow = CreatePrintDataRowOutdoorAppliance(project, system, appInfo);
                    dataRowList.Add(outdoorApplianceRow);
                }


                // 追加機器
                foreach (var appInfo in vAppInfoLists)
                {
                    outdoorApplianceRow = CreatePrintDataRowOutdoorAppliance(project, system, appInfo);
                    dataRowList.Add(outdoorApplianceRow);
                }

                // ゾーン内室内機
                foreach (var acZone in project.AcContainer.Zones.Where(zone => zone.SystemUid == system.Uid))
                {
                    var applianceInfos = ApplianceContainer.GetZoneApplianceInfos(project, acZone.Uid, true);
                    var acAppInfos = applianceInfos
                        .Where(info => info.IsAcAppliance).ToList();

                    // The zone's rooms serve two purposes: they match ventilation appliances to
                    // the zone, and the first one supplies the floor count that multiplies indoor
                    // quantities.
                    var acRooms = project.AcContainer.Rooms.Where(acRoom => acRoom.ZoneUid == acZone.Uid).ToList();

                    // Ventilation appliances are kept only if they pass the report's
                    // heat-exchanger predicate. Distinct drops repeats according to the type's
                    // equality.
                    var vAppInfos = applianceInfos
                        .Where(info => info.IsVAppliance && heatExchangerOutputFormat(info))
                        .Distinct();

                    foreach (var appInfo in vAppInfos)
                    {
                        // A ventilation appliance belongs to this zone when the first system-link
                        // room of its ventilation system is one of the zone's rooms. Only then is
                        // it appended after the zone's air-conditioning appliances.
                        var baseRoom = project.VContainer.SystemLinkRooms.FirstOrDefault(
                            x => x.SystemUid == appInfo.VSystemUid);
                        var workRoom = acRooms.FirstOrDefault(x => x.Uid == baseRoom.RoomUid);
                        if (workRoom != null)
                        {
                            acAppInfos.Add(appInfo);
                        }
                    }

                    // The resulting order within a zone is air-conditioning appliances, then
                    // matching ventilation appliances, then added air-conditioning appliances.
                    acAppInfos.AddRange(applianceInfos.Where(info => info.IsAcAddedAppliance));

                    if (acAppInfos.Any())
                    {
                        foreach (var vappInfo in acAppInfos)
                        {
                            // Every indoor row of a zone uses the zone's first room, so each count
                            // is multiplied by that room's floor count. For example, Count 2 with
                            // a floor Count of 3 prints 6.
                            var room = acRooms[0].Room;

                            var indoorApplianceRow =
                                CreatePrintDataRowIndoorAppliance(project, acZone, vappInfo, room);
                            dataRowList.Add(indoorApplianceRow);
                        }
                    }

                }
            }

            // VApp
            if (this.ReportType == ModelConstants.ReportTypes.空調機器表)
            {
                var acRoomUids = project.AcContainer.Rooms.Select(x => x.Room.Uid);
                // A ventilation system qualifies when it has no target room, or when its target
                // room is not among the air-conditioning rooms.
                var vSystems = project.VContainer.Systems.Where(item => item.TargetRoomUid == null || acRoomUids.Contains(item.TargetRoomUid.Value) == false);
                if (vSystems.Any())
                {
                    // 行が登録されていた場合は、機器の間に１行の空白行を設ける
                    if (dataRowList.Any()) dataRowList.Add(CreatePrintBlankDetail());

                    foreach (var vSystem in vSystems)
                    {
                        // Only the first appliance info whose VSystemUid matches is considered for
                        // each ventilation system, and it is output only if it passes the
                        // heat-exchanger predicate.
                        var appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(info => info.VSystemUid == vSystem.Uid);
                        if (appInfo != null && heatExchangerOutputFormat(appInfo))
                        {
                            // Without a target room, room is null and the indoor builder leaves
                            // Count unmultiplied. The zone argument is null for these rows.
                            var room = vSystem.TargetRoomUid != null ? project.RoomContainer.Items.TryItem(vSystem.TargetRoomUid.Value) : null;
                            var indoorApplianceRow = CreatePrintDataRowIndoorAppliance(project, null, appInfo, room);
                            dataRowList.Add(indoorApplianceRow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 室外機の出力用行 (IDictionary&lt;ApplianceSpecItemKeys, object&gt;型) を返します。
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="system">出力対象の空調システムオブジェクト</param>
        /// <param name="appInfo">室外機の機器集計、または追加機器オブジェクト</param>
        /// <returns>室外機の出力用行のレコード</returns>
        private IDictionary<ApplianceSpecItemKeys, object> CreatePrintDataRowOutdoorAppliance(
            Project project, AcSystem system, ApplianceInfo appInfo)
        {
            // 行要素を生成
            var dataRow = GetPrintDataRow(project, appInfo);

            // cols is a deferred query that each Any below re-evaluates. Overrides apply only to
            // columns selected for output and replace the values GetPrintDataRow already stored.
            var cols = this.AppTableColumnContainer.Items.Where(item => item.IsOutput);

            // 室外機設置階
            if (cols.Any(col => col.SpecItemKey == ApplianceSpecItemKeys.Floor))
            {
                // Every outdoor row of the system, added appliances included, shows the system's
                // outdoor floor name.
                string outdoorRoomName = system.OutdoorFloor.Name;
                dataRow[ApplianceSpecItemKeys.Floor] = outdoorRoomName;
            }

            // 機器/系統名
            if (cols.Any(col => col.SpecItemKey == ApplianceSpecItemKeys.Zone))
            {
                // Added appliances get an empty name, so only regular units show the system name.
                string zoneName = appInfo.IsAddedAppliance ? "" : system.Name;
                dataRow[ApplianceSpecItemKeys.Zone] = zoneName;
            }

            // 数
            if (cols.Any(col => col.SpecItemKey == ApplianceSpecItemKeys.Count))
            {
                // Count is scaled by the largest Count among the outdoor floor and the floors of
                // rooms in zones with AC appliances. For example, Count 2 with floor counts 1, 3
                // and 2 gives 2 × 3 = 6. The list always contains the outdoor floor, so Max has at
                // least one element.
                var countMax = GetFloorInstalledApplianceList(project, system).Max(item => item.Count);
                decimal? count = appInfo.Count * countMax;
                dataRow[ApplianceSpecItemKeys.Count] = count;
            }

            return dataRow;
        }

        /// <summary>
        /// 室内機の出力用行 (IDictionary&lt;ApplianceSpecItemKeys, object&gt;型) を返します。
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="zone">出力対象のゾーンオブジェクト</param>
        /// <param name="appInfo">室内機の機器集計、または追加機器オブジェクト</param>
        /// <param name="room"></param>
        /// <returns>室内機の出力用行のレコード</returns>
        private IDictionary<ApplianceSpecItemKeys, object> CreatePrintDataRowIndoorAppliance(
            Project project, AcZone zone, ApplianceInfo appInfo, Room room)
        {
            var dataRow = GetPrintDataRow(project, appInfo);

            var cols = this.AppTableColumnContainer.Items.Where(item => item.IsOutput);

            // When VSystemUid is null, its default value is used as the lookup key.
            var vSystem = project.VContainer.Systems.TryItem(appInfo.VSystemUid.GetValueOrDefault());

            // The location is computed once per row and is read only for ventilation appliances in
            // the floor and room columns.
            var applianceLocation = ApplianceLocation.GetVApplianceLocation(project, vSystem);

            // 機器/系統名
            if (cols.Any(col => col.SpecItemKey == ApplianceSpecItemKeys.Zone))
            {
                // Ventilation appliances get an empty name; other appliances take the zone's name.
                string zoneName = appInfo.IsVAppliance ? "" : zone.Name;
                dataRow[ApplianceSpecItemKeys.Zone] = zoneName;
            }

            // 室階
            if (cols.Any(col => col.SpecItemKey == ApplianceSpecItemKeys.Floor))
            {
                string floorName = "";

                if (appInfo.IsVAppliance)
                {
                    // The null-conditional yields a null floor name when no location was found.
                    floorName = applianceLocation?.FloorName;
                }
                else
                {
                    floorName = AcZone.GetJoinZoneFloorName(project, zone.Uid);
                }
                dataRow[ApplianceSpecItemKeys.Floor] = floorName;
            }

            // 室番号/室名
            if (cols.Any(col => col.SpecItemKey == ApplianceSpecItemKeys.Room))
            {
                string roomName = "";
                if (appInfo.IsVAppliance)
                {
                    // The text is "number name". With a null location both parts are null, and the
                    // concatenation yields a single space.
                    roomName = applianceLocation?.RoomNumber + " " + applianceLocation?.RoomName;
                }
                else
                {
                    // Non-ventilation appliances take the joined room names of the whole zone.
                    roomName = AcZone.GetJoinZoneRoomName(project, zone.Uid, true);
                }
                dataRow[ApplianceSpecItemKeys.Room] = roomName;
            }

            // 数
            if (cols.Any(item => item.SpecItemKey == ApplianceSpecItemKeys.Count))
            {
                // Count stays as the appliance's own count when room is null; otherwise it is
                // multiplied by the floor count of the room's floor.
                decimal? count = appInfo.Count;
                if (room != null)
                {
                    count = appInfo.Count * room.Floor.Count;
                }

                dataRow[ApplianceSpecItemKeys.Count] = count;
            }

            return dataRow;
        }

        /// <summary>
        /// 機器の出力用行の素を取得する
        /// </summary>
        /// <param name="project">プロジェクトオブジェクト</param>
        /// <param name="appInfo">機器集計</param>
        /// <returns></returns>
        private IDictionary<ApplianceSpecItemKeys, object> GetPrintDataRow(Project project, ApplianceInfo appInfo)
        {
            // Each row gets a new dictionary whose keys follow the output column order. Add throws
            // if two output columns share a SpecItemKey.
            var dataRow = new Dictionary<ApplianceSpecItemKeys, object>();

            var cols = this.AppTableColumnContainer.Items.Where(item => item.IsOutput);

            foreach (var col in cols)
            {
                var key = col.SpecItemKey;
                // The raw spec value is the default; the branches below replace it for specific
                // keys.
                object value = appInfo.Spec.GetObjectValue(key);

                // The equipment number comes from the appliance info rather than from the spec.
                if (key == ApplianceSpecItemKeys.Number)
                {
                    // 機器番号
                    value = appInfo.Number;
                }
                // 冷却専用機
                else if (key == ApplianceSpecItemKeys.IsCoolingOnly || key == ApplianceSpecItemKeys.IsWinterDuty)
                {
                    // Both flags are read as booleans and converted to display text by the base
                    // class helper.
                    value = AppTableBase.GetBoolString(appInfo.Spec.GetBoolValue(key));
                }
                // 風量
                else if (key == ApplianceSpecItemKeys.SupplyAirVolume)
                {
                    value = AppTableBase.GetSupplyAirVolume(project, appInfo);
                }
                // 静圧
                else if (key == ApplianceSpecItemKeys.SupplyStaticPressure)
                {
                    value = AppTableBase.GetSupplyStaticPressure(project, appInfo);
                }
                else if (key == ApplianceSpecItemKeys.OuterSizeForRoundFlanged
                        || key == ApplianceSpecItemKeys.OuterSizeForRectNotFlanged
                        || key == ApplianceSpecItemKeys.OuterSizeForRectFlanged) //空調機器のサイズ(外径)
                {
                    // For the three outer-size columns, GetAppSize replaces the raw spec value.
                    value = GetAppSize(appInfo.Spec, key);
                }
                // 特記
                else if (key == ApplianceSpecItemKeys.Remark)
                {
                    value = GetRemark(appInfo.Spec, project.BuildingInfo.IsOutputModelNumber);
                }
                else if (key == ApplianceSpecItemKeys.RefrigerantPipeLength ||
                         key == ApplianceSpecItemKeys.AllowedTotalLength ||
                         key == ApplianceSpecItemKeys.MaxPipeLength ||
                         key == ApplianceSpecItemKeys.MaxPipeLengthAfterIndoor ||
                         key == ApplianceSpecItemKeys.RefrigerantPipeElevation ||
                         key == ApplianceSpecItemKeys.AllowedPipeElevation ||
                         key == ApplianceSpecItemKeys.AllowedIndoorElevation)
                {
                    // Piping length and elevation columns are blanked for ventilation appliances;
                    // other appliances keep the spec value.
                    if (appInfo.IsVAppliance)
                    {
                        value = null;
                    }
                }

                dataRow.Add(col.SpecItemKey, value);
            }

            // The finished row and the appliance info are passed to the plugin hook before the row
            // is returned, even when no column was output.
            PluginManager.Current.CallCanExecute(
                "CanAppTable_CreatePrintDataRow_AddColumn",
                dataRow,
                appInfo);

            return dataRow;
        }

        /// <summary>
        /// Collects the floors whose counts bound the outdoor-unit multiplier. The outdoor floor
        /// comes first, followed by the distinct room floors of each zone. Because Distinct applies
        /// per zone, a floor can appear more than once, which does not change Max.
        /// </summary>
        private IList<Floor> GetFloorInstalledApplianceList(Project project, AcSystem system)
        {
            var result = new List<Floor>() { system.OutdoorFloor };
            // Only zone entries of this system that hold at least one AC appliance are used; their
            // Uid is matched against each room's ZoneUid.
            var zones = project.ApplianceContainer.ZoneApps.Where(
                zoneApp => zoneApp.SystemUid == system.Uid && zoneApp.Infos.Any(info => info.IsAcAppliance));
            foreach (var zone in zones)
            {
                result.AddRange(project.AcContainer.Rooms.Where(room => room.ZoneUid == zone.Uid).Select(room => room.Room.Floor).Distinct());
            }

            return result;

        }

        /// <summary>
        /// Returns the predicate that decides which ventilation appliances appear in the
        /// air-conditioning table.
        /// </summary>
        private Func<ApplianceInfo, bool> GetHeatExchangerOutputFormat(Project project)
        {
            Func<ApplianceInfo, bool> result = null;
            // For 空調機器一覧表, every appliance is rejected regardless of the project setting.
            if (this.ReportType == ModelConstants.ReportTypes.空調機器一覧表)
            {
                result = appInfo => false;
                return result;
            }
            switch (project.ApplianceTableCustom.HEXOutputFormatType)
            {
                case ModelConstants.HEXOutputFormatTypes.空調機器表に表示:
                    // Heat exchangers and outdoor-air treatment units are accepted. An appliance
                    // without SelectionInfo is rejected.
                    result = appInfo => appInfo.SelectionInfo != null && ApplianceGroup.IsHeatExchangerOrOutdoorAirTreatment(appInfo.SelectionInfo.Group.EqCategoryCode);
                    break;
                case ModelConstants.HEXOutputFormatTypes.換気機器表に表示:
                    // Only outdoor-air treatment units are accepted, again requiring
                    // SelectionInfo.
                    result = appInfo => appInfo.SelectionInfo != null && ApplianceGroup.IsOutdoorAirTreatment(appInfo.SelectionInfo.Group.EqCategoryCode);
                    break;
                default:
                    // Any other setting accepts no appliance.
                    result = appInfo => false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 空調機の機器サイズ(外径)を取得します。
        /// 新規定義のサイズが全てない場合はnull、あれば文字列を返します。
        /// 50h+40h+20hなど。
        /// </summary>
        /// <param name="spec">機器仕様値</param>
        /// <param name="specItemKey">機器仕様IDB項目のKEY。
        /// 丸フランジOuterSizeForRoundFlanged=120、
        /// 角マグネットタイプOuterSizeForRectNotFlanged=121、
        /// 角フランジタイプOuterSizeForRectFlanged=122</param>
        /// <returns>
        /// 機器サイズの文字列もしくはnull    
        /// </returns>        
        private string GetAppSize(ApplianceSpec spec, ApplianceSpecItemKeys specItemKey)
        {
            //空調機器のサイズ(外径)を取得
            switch (specItemKey)
            {
                // 丸フランジ外径D1
                case ApplianceSpecItemKeys.OuterSizeForRoundFlanged:
                {
                    // A non-empty single-value size wins and is returned unchanged; only an empty
                    // one falls through to the numbered parts.
                    string TDx = spec.GetStringValue(ApplianceSpecItemKeys.OuterSizeForRoundFlanged);
                    if (!string.IsNullOrEmpty(TDx))
                    {
                        return TDx;
                    }

                    break;
                }
                // 角マグネットタイプ外径H1×H2
                case ApplianceSpecItemKeys.OuterSizeForRectNotFlanged:
                {
                    string THx = spec.GetStringValue(ApplianceSpecItemKeys.OuterSizeForRectNotFlanged);
                    if (!string.IsNullOrEmpty(THx))
                    {
                        return THx;
                    }

                    break;
                }
                // 角フランジタイプ外径TH1×TH2
                case ApplianceSpecItemKeys.OuterSizeForRectFlanged:
                {
                    string TDHx = spec.GetStringValue(ApplianceSpecItemKeys.OuterSizeForRectFlanged);
                    if (!string.IsNullOrEmpty(TDHx))
                    {
                        return TDHx;
                    }

                    break;
                }
                // Keys other than the three outer-size keys return null immediately.
                default:
                    // 指定項目ではないので戻る
                    return null;
            }

            //新規定義の機器サイズの取得。50h+40+20hなど
            string[] x = null;
            switch (specItemKey)
            {
                // 丸フランジ
                case ApplianceSpecItemKeys.OuterSizeForRoundFlanged:
                    x = new string[]{
                        spec.GetStringValue(ApplianceSpecItemKeys.RoundFlangedSize1),
                        spec.GetStringValue(ApplianceSpecItemKeys.RoundFlangedSize2),
                        spec.GetStringValue(ApplianceSpecItemKeys.RoundFlangedSize3),
                        spec.GetStringValue(ApplianceSpecItemKeys.RoundFlangedSize4)
                    };
                    break;
                // 角マグネットタイプ
                case ApplianceSpecItemKeys.OuterSizeForRectNotFlanged:
                    x = new string[]{
                        spec.GetStringValue(ApplianceSpecItemKeys.RectNotFlangedSize1),
                        spec.GetStringValue(ApplianceSpecItemKeys.RectNotFlangedSize2),
                        spec.GetStringValue(ApplianceSpecItemKeys.RectNotFlangedSize3),
                        spec.GetStringValue(ApplianceSpecItemKeys.RectNotFlangedSize4)
                    };
                    break;
                // 角フランジタイプ
                case ApplianceSpecItemKeys.OuterSizeForRectFlanged:
                    x = new string[]{
                        spec.GetStringValue(ApplianceSpecItemKeys.RectFlangedSize1),
                        spec.GetStringValue(ApplianceSpecItemKeys.RectFlangedSize2),
                        spec.GetStringValue(ApplianceSpecItemKeys.RectFlangedSize3),
                        spec.GetStringValue(ApplianceSpecItemKeys.RectFlangedSize4)
                    };
                    break;
                default:
                    // 指定項目ではないので戻る
                    return null;
            }

            // The parts are joined in order with "+", stopping at the first empty one. For
            // example, "50h", "40h", "", "20h" gives "50h+40h". If the first part is empty, the
            // result is null.
            string result = null;
            for (int i = 0; i < x.Length; i++)
            {
                if (String.IsNullOrEmpty(x[i]))
                {
                    break;
                }
                else
                {
                    result = (i == 0) ? x[i] : result + "+" + x[i];
                }
            }

            return result;
        }
    }
}
