/*
 * Builds an air-conditioning apparatus selection sheet with one block of rows per system.
 * UpdateSheet first copies the template's system block once for each extra system. It then walks
 * the systems from last to first. For each system it gathers the zones whose rooms belong to it
 * and, if the block is too short, inserts rows. Into each block it writes a title row, a row per
 * zone followed by its appliance rows, a blank row, an outdoor total row and the outdoor unit
 * rows. ApplianceInfoItem pairs a zone with its appliance list. All data is read from
 * Project.Current.
 */
using Belnedex.EqDataModel;
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// Replaces the base UpdateSheet without calling it, so the base's title cell and record-table
    /// filling do not run for this report; only InsertRow is reused from the base.
    /// </summary>
    public class AcApparatusSelectionReport : SummaryReportBase
    {
        /// <summary>
        /// Each value is a template marker key and maps to an output column; 11 marks the first row
        /// of a system block and 99 its last row.
        /// </summary>
        private enum AcApparatusCellKeys
        {
            /// <summary>
            /// Key 11 does two jobs: its row is the top of the template block, and its column holds
            /// both the bracketed system title and each zone name.
            /// </summary>
            系統_ゾーン名 = 11,
            階 = 12,
            室情報 = 13,
            床面積 = 14,
            /// <summary>
            /// In simple selection mode only the keys 17 and 19 load columns are written, so the
            /// sensible-heat and time columns stay empty on every row.
            /// </summary>
            負荷合計_冷房_顕熱_W = 15,
            負荷合計_冷房_顕熱_時刻 = 16,
            負荷合計_冷房_W = 17,
            負荷合計_冷房_時刻 = 18,
            負荷合計_暖房_W = 19,
            /// <summary>
            /// The outdoor temperature and refrigerant pipe corrections are written only on the
            /// outdoor total row; the indoor ones are written only on zone rows.
            /// </summary>
            補正係数_屋外_冷房 = 20,
            補正係数_屋外_暖房 = 21,
            補正係数_室内_冷房 = 22,
            補正係数_室内_暖房 = 23,
            補正係数_冷媒_管長 = 24,
            補正係数_冷媒_高低差 = 25,
            補正係数_冷媒_冷房 = 26,
            補正係数_冷媒_暖房 = 27,
            /// <summary>
            /// The age and capacity compensation coefficients are written on both zone rows and the
            /// outdoor total row.
            /// </summary>
            補正係数_経年 = 28,
            補正係数_能力補償 = 29,
            必要能力_冷房合計_顕熱 = 30,
            必要能力_冷房合計 = 31,
            必要能力_暖房合計 = 32,
            機器選定_機器番号 = 33,
            機器選定_品名 = 34,
            機器選定_台数 = 35,
            機器選定_冷房能力 = 36,
            機器選定_暖房能力 = 37,
            機器選定_冷房顕熱比 = 38,
            備考 = 39,
            /// <summary>
            /// Used only to locate the block's last row through GetRow; no value is written under
            /// this key.
            /// </summary>
            系統最終行 = 99,
        }

        /// <summary>
        /// The base resolves templateFileName against the report template directory and keeps
        /// reportBase for the title and paper size.
        /// </summary>
        public AcApparatusSelectionReport(PageNumber pageNumber, IReport reportBase, string templateFileName)
            : base(pageNumber, reportBase, templateFileName)
        {
        }

        /// <summary>
        /// Returns true in every path; when there are no systems the sheet is left exactly as the
        /// template.
        /// </summary>
        public override bool UpdateSheet(ExSheet sheet)
        {
            var systems = Project.Current.AcContainer.Systems;
            if (systems.Any())
            {
                // The template holds one system block, which is copied once for each extra system
                // so that every system starts at a multiple of the block height.
                int templateSystemFirstRow = sheet.GetRow((int)AcApparatusCellKeys.系統_ゾーン名);
                // Example: the key-11 marker on row 10 and the key-99 marker on row 15 give a
                // block height of 6.
                int templateSystemLastRow = sheet.GetRow((int)AcApparatusCellKeys.系統最終行);
                int templateSystemRowCount = templateSystemLastRow - templateSystemFirstRow + 1;

                // 系統に沿った行追加
                for (int i = 0; i < (systems.Count - 1); i++)
                {
                    // Copy i+1 is placed (i+1) blocks below the template, so three systems fill
                    // blocks 0, 1 and 2.
                    sheet.CopyRow(templateSystemFirstRow, templateSystemRowCount, templateSystemFirstRow + (i + 1) * templateSystemRowCount, true);
                }

                // Starts at the last block. Systems are filled from last to first, so rows
                // inserted into one block only push down blocks already filled and never shift the
                // offsets of blocks still waiting.
                int row = templateSystemRowCount * (systems.Count - 1);
                // Reads Project.Current.AcContainer.Systems again instead of the systems local;
                // the index runs from Count-1 down to 0.
                for (var systemNo = Project.Current.AcContainer.Systems.Count - 1; systemNo >= 0; systemNo--)
                {
                    var system = Project.Current.AcContainer.Systems[systemNo];

                    var applianceInfoItemList = new List<ApplianceInfoItem>();
                    // Zones are collected in room-container order, so that order decides the zone
                    // rows' order on the sheet.
                    foreach (var room in Project.Current.RoomContainer.Items)
                    {
                        // Matches on both the room's Uid and the AcRoom's own Uid, so only an
                        // AcRoom sharing the room's Uid is used.
                        var acRoom = Project.Current.AcContainer.Rooms.Where(x => x.Room.Uid == room.Uid && x.Uid == room.Uid).FirstOrDefault();
                        if (acRoom != null)
                        {
                            // A room with no resolvable system yields a null Uid through ?. and is
                            // skipped.
                            var acSys = AcRoom.GetAcSystem(Project.Current, acRoom);
                            var acSysUid = acSys?.Uid;
                            if (acSysUid != null && acSysUid == system.Uid)
                            {
                                // この部屋はこの系統に属する
                                var zoneAppliances = Project.Current.ApplianceContainer.ZoneApps.Where(x => x.SystemUid != null && x.SystemUid == system.Uid);
                                // The zone is looked up only among zone appliances tied to this
                                // system, so a room whose zone is not in this system adds nothing.
                                var zoneInfo = zoneAppliances.Where(x => x.Uid == acRoom.ZoneUid).FirstOrDefault();
                                // Each zone is added once, in the order its first room appears,
                                // even when the zone has several rooms in this system.
                                if (zoneInfo != null && applianceInfoItemList.Where(x => x.Zone.Uid == zoneInfo.Uid).FirstOrDefault() == null)
                                {
                                    // Keeps appliances outside any V system, plus
                                    // outdoor-air-treatment units even when they belong to one.
                                    var infos = ApplianceContainer.GetZoneApplianceInfos(Project.Current, zoneInfo.Uid, true).Where(x => x.VSystemUid == null || ApplianceGroup.IsOutdoorAirTreatment(x.SelectionInfo.Group.EqCategoryCode)).ToList();
                                    applianceInfoItemList.Add(new ApplianceInfoItem() { Zone = zoneInfo, Infos = infos });
                                }
                            }
                        }
                    }

                    var systemInfoCount = 0;
                    foreach (var item in applianceInfoItemList)
                    {
                        // A zone with no appliances still takes one row for its zone name.
                        systemInfoCount += Math.Max(1, item.Infos.Count);
                    }

                    // At least one outdoor row is reserved, matching the single row used below
                    // when the system has no outdoor units.
                    var outdoorApplianceCount = Math.Max(1, system.OutdoorApplianceInfoUids.Count);

                    // Rows needed are the system title, the zone rows, a blank row and the outdoor
                    // rows. Example: 4 zone rows and 2 outdoor units need 8 rows, so a 6-row
                    // template gets 2 more.
                    var appendRow = (1 + systemInfoCount + 1 + outdoorApplianceCount) - templateSystemRowCount;
                    // When the block already has enough rows nothing is removed, and the spare
                    // template rows stay blank.
                    if (appendRow > 0)
                    {
                        // Inserts below the block's first row so that the copied rows keep the
                        // block's row format.
                        InsertRow(sheet, templateSystemFirstRow + row + 1, appendRow);
                    }
                    // currentRow is an offset from the marker rows, not an absolute sheet row.
                    // With a 6-row block, for example, the third system starts at offset 12.
                    int currentRow = row; // 出力する行番号

                    // The system name is wrapped in 【】 on the block's first row.
                    sheet.SetValue((int)AcApparatusCellKeys.系統_ゾーン名, currentRow, 0, $"【{system.Name}】");
                    currentRow++;

                    foreach (var info in applianceInfoItemList)
                    {
                        var zoneInfo = info.Zone;
                        // The zone appliance's Uid doubles as the key into the AC zone collection.
                        var acZone = Project.Current.AcContainer.Zones[zoneInfo.Uid];

                        sheet.SetValue((int)AcApparatusCellKeys.系統_ゾーン名, currentRow, 0, acZone.Name);
                        sheet.SetValue((int)AcApparatusCellKeys.階, currentRow, 0, info.FloorName);
                        sheet.SetValue((int)AcApparatusCellKeys.室情報, currentRow, 0, info.RoomInfoName);
                        sheet.SetValue((int)AcApparatusCellKeys.床面積, currentRow, 0, acZone.LoadValue.TotalArea);
                        // Zone rows carry the indoor temperature corrections and the system-wide
                        // age and compensation coefficients.
                        sheet.SetValue((int)AcApparatusCellKeys.補正係数_室内_冷房, currentRow, 0, system.Correction.IndoorTempCooling);
                        sheet.SetValue((int)AcApparatusCellKeys.補正係数_室内_暖房, currentRow, 0, system.Correction.IndoorTempHeating);
                        sheet.SetValue((int)AcApparatusCellKeys.補正係数_経年, currentRow, 0, system.Correction.OutdoorAgeCoefficient);
                        sheet.SetValue((int)AcApparatusCellKeys.補正係数_能力補償, currentRow, 0, system.Correction.OutdoorCapacityCompensationsCoefficient);
                        // Package-type systems show load and required capacity only on the outdoor
                        // total row, not on each zone row.
                        if (system.IsOutdoorAppliancePackageType != true)
                        {
                            // Simple mode writes the simple totals only. Otherwise the peak values
                            // are written with their hours: a MaxTime of 14 becomes "14時".
                            if (Project.Current.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.簡易選定モード)
                            {
                                sheet.SetValue((int)AcApparatusCellKeys.負荷合計_冷房_W, currentRow, 0, acZone.LoadValue.SimpleTotalCooling);
                                sheet.SetValue((int)AcApparatusCellKeys.負荷合計_暖房_W, currentRow, 0, acZone.LoadValue.SimpleTotalHeating);
                            }
                            else
                            {
                                sheet.SetValue((int)AcApparatusCellKeys.負荷合計_冷房_顕熱_W, currentRow, 0, acZone.LoadValue.TotalCoolingSHTime.MaxValue);
                                sheet.SetValue((int)AcApparatusCellKeys.負荷合計_冷房_顕熱_時刻, currentRow, 0, $"{acZone.LoadValue.TotalCoolingSHTime.MaxTime}時");
                                sheet.SetValue((int)AcApparatusCellKeys.負荷合計_冷房_W, currentRow, 0, acZone.LoadValue.TotalCoolingTime.MaxValue);
                                sheet.SetValue((int)AcApparatusCellKeys.負荷合計_冷房_時刻, currentRow, 0, $"{acZone.LoadValue.TotalCoolingTime.MaxTime}時");
                                sheet.SetValue((int)AcApparatusCellKeys.負荷合計_暖房_W, currentRow, 0, acZone.LoadValue.TotalHeating);
                            }
                            // Required capacities are zone-level values and are written only for
                            // non-package systems.
                            sheet.SetValue((int)AcApparatusCellKeys.必要能力_冷房合計_顕熱, currentRow, 0, acZone.LoadValue.NecessaryCoolingSHCapacity);
                            sheet.SetValue((int)AcApparatusCellKeys.必要能力_冷房合計, currentRow, 0, acZone.LoadValue.NecessaryCoolingCapacity);
                            sheet.SetValue((int)AcApparatusCellKeys.必要能力_暖房合計, currentRow, 0, acZone.LoadValue.NecessaryHeatingCapacity);
                        }

                        // Even a zone with no appliances uses one row, which matches the
                        // Math.Max(1, ...) count above.
                        if (!info.Infos.Any())
                        {
                            currentRow++;
                        }
                        else
                        {
                            // Iterates a copy of the list, so the appliance infos are walked as
                            // they were when the loop began.
                            foreach (var applianceInfo in info.Infos.ToList())
                            {
                                // Added appliances of any other type are skipped and take no row,
                                // though the count above reserved rows for them.
                                if (applianceInfo.AddedApplianceType == EqDataConstants.VAcTypes.None || applianceInfo.AddedApplianceType == EqDataConstants.VAcTypes.系統)
                                {
                                    var spec = applianceInfo.Spec;
                                    // A null spec leaves the row blank but still consumes it,
                                    // because currentRow is advanced below regardless.
                                    if (spec != null)
                                    {
                                        sheet.SetValue((int)AcApparatusCellKeys.機器選定_機器番号, currentRow, 0, applianceInfo.Number);
                                        var name = spec.GetStringValue(ApplianceSpecItemKeys.Name);
                                        sheet.SetValue((int)AcApparatusCellKeys.機器選定_品名, currentRow, 0, name);
                                        sheet.SetValue((int)AcApparatusCellKeys.機器選定_台数, currentRow, 0, applianceInfo.Count);
                                        if (!applianceInfo.IsVAppliance)
                                        {
                                            // Rated capacity times unit count, for example 5.6 × 3
                                            // = 16.8; V appliances leave these cells blank.
                                            sheet.SetValue((int)AcApparatusCellKeys.機器選定_冷房能力, currentRow, 0, spec.GetDecimalNValue(ApplianceSpecItemKeys.冷房能力定格) * applianceInfo.Count);
                                            sheet.SetValue((int)AcApparatusCellKeys.機器選定_暖房能力, currentRow, 0, spec.GetDecimalNValue(ApplianceSpecItemKeys.暖房能力定格) * applianceInfo.Count);
                                        }
                                        // The sensible heat ratio goes on the AC appliance rows
                                        // only for multi-type outdoor systems. Package-type
                                        // systems put it on the outdoor total row instead.
                                        if (applianceInfo.IsAcAppliance)
                                        {
                                            if (system.IsOutdoorApplianceMultiType == true && system.IndoorCalcCondition.IsSelectionSensibleHeatRatio)
                                            {
                                                sheet.SetValue((int)AcApparatusCellKeys.機器選定_冷房顕熱比, currentRow, 0, system.IndoorCalcCondition.SensibleHeatRatio);
                                            }
                                        }
                                        // The first remarks field of the spec fills the remarks
                                        // column.
                                        sheet.SetValue((int)AcApparatusCellKeys.備考, currentRow, 0, spec.GetStringValue(ApplianceSpecItemKeys.備考1));
                                    }
                                    currentRow++;
                                }
                            }
                        }
                    }

                    // 室外機出力
                    currentRow++;
                    // The increment just before this step leaves the blank row counted in
                    // appendRow, so the outdoor total goes on the row after it.
                    sheet.SetValue((int)AcApparatusCellKeys.室情報, currentRow, 0, $"合計 (室外機)");
                    // When no outdoor floor is set, null is written to the floor cell.
                    sheet.SetValue((int)AcApparatusCellKeys.階, currentRow, 0, system.OutdoorFloor?.Name);
                    sheet.SetValue((int)AcApparatusCellKeys.床面積, currentRow, 0, system.SystemLoad.TotalArea);
                    if (Project.Current.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.簡易選定モード)
                    {
                        sheet.SetValue((int)AcApparatusCellKeys.負荷合計_冷房_W, currentRow, 0, system.SystemLoad.LoadValue.SimpleTotalCooling);
                        sheet.SetValue((int)AcApparatusCellKeys.負荷合計_暖房_W, currentRow, 0, system.SystemLoad.LoadValue.SimpleTotalHeating);
                    }
                    else
                    {
                        sheet.SetValue((int)AcApparatusCellKeys.負荷合計_冷房_顕熱_W, currentRow, 0, system.SystemLoad.LoadValue.TotalCoolingSHTime.MaxValue);
                        sheet.SetValue((int)AcApparatusCellKeys.負荷合計_冷房_顕熱_時刻, currentRow, 0, $"{system.SystemLoad.LoadValue.TotalCoolingSHTime.MaxTime}時");
                        sheet.SetValue((int)AcApparatusCellKeys.負荷合計_冷房_W, currentRow, 0, system.SystemLoad.LoadValue.TotalCoolingTime.MaxValue);
                        sheet.SetValue((int)AcApparatusCellKeys.負荷合計_冷房_時刻, currentRow, 0, $"{system.SystemLoad.LoadValue.TotalCoolingTime.MaxTime}時");
                        sheet.SetValue((int)AcApparatusCellKeys.負荷合計_暖房_W, currentRow, 0, system.SystemLoad.LoadValue.TotalHeating);
                    }
                    sheet.SetValue((int)AcApparatusCellKeys.補正係数_屋外_冷房, currentRow, 0, system.Correction.OutdoorTempCooling);
                    sheet.SetValue((int)AcApparatusCellKeys.補正係数_屋外_暖房, currentRow, 0, system.Correction.OutdoorTempHeating);
                    sheet.SetValue((int)AcApparatusCellKeys.補正係数_冷媒_管長, currentRow, 0, system.Correction.OutdoorPipeLength);
                    sheet.SetValue((int)AcApparatusCellKeys.補正係数_冷媒_高低差, currentRow, 0, system.Correction.OutdoorHeightDifference);
                    sheet.SetValue((int)AcApparatusCellKeys.補正係数_冷媒_冷房, currentRow, 0, system.Correction.OutdoorPipeCooling);
                    sheet.SetValue((int)AcApparatusCellKeys.補正係数_冷媒_暖房, currentRow, 0, system.Correction.OutdoorPipeHeating);
                    sheet.SetValue((int)AcApparatusCellKeys.補正係数_経年, currentRow, 0, system.Correction.OutdoorAgeCoefficient);
                    sheet.SetValue((int)AcApparatusCellKeys.補正係数_能力補償, currentRow, 0, system.Correction.OutdoorCapacityCompensationsCoefficient);
                    sheet.SetValue((int)AcApparatusCellKeys.必要能力_冷房合計_顕熱, currentRow, 0, system.SystemLoad.NecessaryCoolingSHCapacity);
                    sheet.SetValue((int)AcApparatusCellKeys.必要能力_冷房合計, currentRow, 0, system.SystemLoad.NecessaryCoolingCapacity);
                    sheet.SetValue((int)AcApparatusCellKeys.必要能力_暖房合計, currentRow, 0, system.SystemLoad.NecessaryHeatingCapacity);
                    // For package-type systems the sensible heat ratio appears here instead of on
                    // the zone appliance rows.
                    if (system.IsOutdoorAppliancePackageType == true && system.IndoorCalcCondition.IsSelectionSensibleHeatRatio)
                    {
                        sheet.SetValue((int)AcApparatusCellKeys.機器選定_冷房顕熱比, currentRow, 0, system.IndoorCalcCondition.SensibleHeatRatio);
                    }
                    // The emptiness check uses the outdoor UID list, while the rows below are
                    // written from OutdoorApplianceInfoList.
                    if (!system.OutdoorApplianceInfoUids.Any())
                    {
                        currentRow++;
                    }
                    else
                    {
                        // 追加室外機機器を一番最後にまとめる
                        var infoList = system.OutdoorApplianceInfoList.Where(info => info.IsAddedAppliance == false).ToList();
                        // Where keeps source order, so each group stays in order. Example: [A
                        // added, B, C added] becomes B, A, C.
                        infoList.AddRange(system.OutdoorApplianceInfoList.Where(info => info.IsAddedAppliance == true));

                        foreach (var info in infoList)
                        {
                            sheet.SetValue((int)AcApparatusCellKeys.機器選定_機器番号, currentRow, 0, info.Number);
                            var name = info.Spec.GetStringValue(ApplianceSpecItemKeys.Name);
                            sheet.SetValue((int)AcApparatusCellKeys.機器選定_品名, currentRow, 0, name);
                            sheet.SetValue((int)AcApparatusCellKeys.機器選定_台数, currentRow, 0, info.Count);
                            // Capacities come from the spec's CoolingCapacity and HeatingCapacity
                            // properties times the unit count. For example, 28.0 × 2 = 56.0.
                            sheet.SetValue((int)AcApparatusCellKeys.機器選定_冷房能力, currentRow, 0, info.Spec.CoolingCapacity * info.Count);
                            sheet.SetValue((int)AcApparatusCellKeys.機器選定_暖房能力, currentRow, 0, info.Spec.HeatingCapacity * info.Count);
                            sheet.SetValue((int)AcApparatusCellKeys.備考, currentRow, 0, info.Spec.GetStringValue(ApplianceSpecItemKeys.備考1));
                            currentRow++;
                        }
                    }

                    // Moves up one block for the next, earlier system.
                    row -= templateSystemRowCount;
                }
            }

            // Reached with or without systems; no failure path returns false.
            return true;
        }

        /// <summary>
        /// Holds one zone row and the appliance rows beneath it. Items are built per system and
        /// then read when the rows are written.
        /// </summary>
        private class ApplianceInfoItem
        {
            /// <summary>
            /// The zone is the parent row and Infos are the appliance rows shown beneath it.
            /// </summary>
            public ZoneAppliance Zone { get; set; } // 部屋用リストの行本体
            /// <summary>
            /// Already filtered to appliances outside a V system plus outdoor-air-treatment units.
            /// Its count, at least 1, sizes the zone's rows.
            /// </summary>
            public List<ApplianceInfo> Infos { get; set; }  // 部屋用リストの行の子
            /// <summary>
            /// Recomputed on each access from Project.Current, joining the zone's room names for
            /// the room info column.
            /// </summary>
            public string RoomInfoName => AcZone.GetJoinZoneRoomName(Project.Current, Zone.Uid, true);
            /// <summary>
            /// Recomputed on each access, giving the joined floor names for the zone's floor
            /// column.
            /// </summary>
            public string FloorName => AcZone.GetJoinZoneFloorName(Project.Current, Zone.Uid);
        }
    }
}
