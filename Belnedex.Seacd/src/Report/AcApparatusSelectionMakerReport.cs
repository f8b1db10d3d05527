/*
 * Fills the air-conditioning apparatus selection sheet by inserting rows one at a time at the
 * template row found through the 機器番号 key and writing values into them. For each system of the
 * current project and each of its outdoor appliances not flagged IsAcAddedAppliance, it writes one
 * block: an outdoor-unit row, indoor-unit rows for every zone of that system, outdoor-air unit
 * rows, and then, for non-package types with a non-null AcIndoorUnitCapacityTotal, a 室内機合計 row. A
 * single outputRow counter serves as both the row offset and the insertion offset, so rows appear
 * in the order they are written. Afterwards the bottom borders are redrawn and the row left below
 * the output is deleted.
 */
using System.Linq;
using System.Collections.Generic;
using Belnedex.ExBook.EC;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using ExcelCreator6;

namespace Belnedex.Seacd.Report {
    /// <summary>
    /// エクセルレポートクラス
    /// 空調機器選定根拠書
    /// </summary>
    public class AcApparatusSelectionMakerReport : SummaryReportBase {
        /// <summary>
        /// Keys passed as ints to sheet.GetRow and sheet.SetValue to find where each value goes on
        /// the template, so each number must stay in step with the keys set in the template. The
        /// 機器番号 key also fixes the first output row.
        /// </summary>
        private enum AcApparatusCellKeys {
            機器番号 = 11,
            台数 = 12,
            空調ゾーン_階 = 13,
            空調ゾーン_系統ゾーン名 = 14,
            共通係数_経年係数 = 15,
            共通係数_能力補償係数 = 16,
            室内機条件_室内温度補正係数_冷房 = 17,
            室内機条件_室内温度補正係数_暖房 = 18,
            室内機条件_着霜暖房補正係数 = 19,
            室内機条件_顕熱比 = 20,
            室外機条件_相当配管長 = 21,
            室外機条件_高低差 = 22,
            室外機条件_配管長高低差補正係数_冷房 = 23,
            室外機条件_配管長高低差補正係数_暖房 = 24,
            室外機条件_屋外温度補正係数_冷房 = 25,
            室外機条件_屋外温度補正係数_暖房 = 26,
            室外機条件_着霜暖房補正係数 = 27,
            機器選定結果_最大負荷_冷房_顕熱 = 28,//負荷計算結果
            機器選定結果_最大負荷_冷房_全熱 = 29,//負荷計算結果
            機器選定結果_最大負荷_暖房_全熱 = 30,//負荷計算結果
            機器選定結果_必要定格能力_冷房_顕熱 = 31,
            機器選定結果_必要定格能力_冷房_全熱 = 32,
            機器選定結果_必要定格能力_暖房_全熱 = 33,
            機器選定結果_定格能力_冷房_顕熱 = 34,
            機器選定結果_定格能力_冷房_全熱 = 35,
            機器選定結果_定格能力_暖房_全熱 = 36,
            機器選定結果_定格能力_接続容量比 = 37,
            機器選定結果_補正能力_冷房_顕熱 = 38,
            機器選定結果_補正能力_冷房_全熱 = 39,
            機器選定結果_補正能力_暖房_全熱 = 40,
            機器選定結果_室外機の補正能力配分確認_冷房_顕熱_負荷 = 41,
            機器選定結果_室外機の補正能力配分確認_冷房_顕熱_機器 = 42,
            機器選定結果_室外機の補正能力配分確認_冷房_全熱_負荷 = 43,
            機器選定結果_室外機の補正能力配分確認_冷房_全熱_機器 = 44,
            機器選定結果_室外機の補正能力配分確認_暖房_全熱_負荷 = 45,
            機器選定結果_室外機の補正能力配分確認_暖房_全熱_機器 = 46,
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pageNumber">SheetNumber改ページオブジェクト</param>
        /// <param name="reportBase">SeacdReport基本クラス</param>
        public AcApparatusSelectionMakerReport(PageNumber pageNumber, IReport reportBase, string templateFileName) : base(pageNumber, reportBase, templateFileName) {
        }

        /// <summary>
        /// エクセルシート更新メソッド
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public override bool UpdateSheet(ExSheet sheet) {
            // The list is read from Project.Current, so the report shows the project as it stands
            // when UpdateSheet runs.
            IList<AcSystem> systems = Project.Current.AcContainer.Systems;
            // With no systems, nothing is inserted, written or deleted, so the template row at the
            // 機器番号 key stays in the sheet as it is.
            if (systems.Any()) {
                // baseRow is the template row of the 機器番号 key. Every insert happens at baseRow +
                // outputRow, which pushes that template row down by one each time. After 3 written
                // rows it sits at baseRow + 3, and that is the row the closing DeleteRow at
                // baseRow + outputRow removes. The thin bottom line is then drawn on the row just
                // above it, baseRow + 2, which is the last written row.
                int baseRow = sheet.GetRow((int)AcApparatusCellKeys.機器番号);

                // This is the right edge of every border range given to Pos: the top line of each
                // outdoor row and the two closing bottom lines cover columns 0 through this index.
                int lastColumnNumber = 35; //35列目はAJだが、I列はAD1空欄となるのでAJ列まで

                // Counts the rows written so far. It is the row offset in every SetValue call and
                // the insertion offset, and it is never reset between systems or appliances, so
                // all blocks form one continuous run of rows.
                int outputRow = 0;  //出力行
                // The order of systems, and of the outdoor appliances within each, is the row
                // order of the report.
                foreach (AcSystem system in Project.Current.AcContainer.Systems) {
                    // Appliances flagged IsAcAddedAppliance produce no rows. Because the indoor,
                    // outdoor-air and total rows are written inside this loop, those rows are not
                    // produced for such an appliance either.
                    IEnumerable<ApplianceInfo> ApplInfos = system.OutdoorApplianceInfoList.Where(item => item.IsAcAddedAppliance == false);
                    foreach (ApplianceInfo applianceInfo in ApplInfos) {
                        // Both tests read only the system, so for a given system either every
                        // listed outdoor appliance is output or none is. A system without capacity
                        // or correction data adds no rows at all.
                        if (system.AcOutdoorUnitCapacity == null || system.Correction == null) continue;

                        #region ①<室外機情報>

                        //1行追加
                        InsertRow(sheet, baseRow + outputRow, 1);
                        //罫線　上
                        sheet.XlBook.Pos(0, baseRow + outputRow, lastColumnNumber, baseRow + outputRow).Attr.LineTop(xlBorderStyle.Thin, xlColor.Black);

                        //機器番号-number
                        sheet.SetValue((int)AcApparatusCellKeys.機器番号, outputRow, 0, applianceInfo.Number);
                        //台数-	count
                        sheet.SetValue((int)AcApparatusCellKeys.台数, outputRow, 0, (decimal)system.AcOutdoorUnitCapacity.UnitCount);
                        //空調ゾーン_階	floorname
                        sheet.SetValue((int)AcApparatusCellKeys.空調ゾーン_階, outputRow, 0, system.OutdoorFloor?.Name);
                        //空調ゾーン_系統ゾーン名	zonename
                        sheet.SetValue((int)AcApparatusCellKeys.空調ゾーン_系統ゾーン名, outputRow, 0, system.Name);
                        //共通係数_経年係数	coefficject
                        sheet.SetValue((int)AcApparatusCellKeys.共通係数_経年係数, outputRow, 0, system.Correction.OutdoorAgeCoefficient);
                        //共通係数_能力補償係数 mainte
                        sheet.SetValue((int)AcApparatusCellKeys.共通係数_能力補償係数, outputRow, 0, system.Correction.OutdoorCapacityCompensationsCoefficient);
                        //室外機条件_相当配管長  pipelength
                        sheet.SetValue((int)AcApparatusCellKeys.室外機条件_相当配管長, outputRow, 0, system.Correction.OutdoorPipeLength);
                        //室外機条件_高低差 difference
                        sheet.SetValue((int)AcApparatusCellKeys.室外機条件_高低差, outputRow, 0, system.Correction.OutdoorHeightDifference);
                        //室外機条件_配管長高低差補正係数_冷房 pipecool
                        sheet.SetValue((int)AcApparatusCellKeys.室外機条件_配管長高低差補正係数_冷房, outputRow, 0, system.AcOutdoorUnitCapacity.PipeFactorCooling);
                        //室外機条件_配管長高低差補正係数_暖房 pipehee
                        sheet.SetValue((int)AcApparatusCellKeys.室外機条件_配管長高低差補正係数_暖房, outputRow, 0, system.AcOutdoorUnitCapacity.PipeFactorHeating);
                        //室外機条件_屋外温度補正係数_冷房 tempcool
                        sheet.SetValue((int)AcApparatusCellKeys.室外機条件_屋外温度補正係数_冷房, outputRow, 0, system.AcOutdoorUnitCapacity.OutdoorTempFactorCooling);
                        //室外機条件_屋外温度補正係数_暖房 tempheat
                        sheet.SetValue((int)AcApparatusCellKeys.室外機条件_屋外温度補正係数_暖房, outputRow, 0, system.AcOutdoorUnitCapacity.OutdoorTempFactorHeating);
                        //室外機条件_着霜暖房補正係数 defrost
                        sheet.SetValue((int)AcApparatusCellKeys.室外機条件_着霜暖房補正係数, outputRow, 0, system.AcOutdoorUnitCapacity.DefrostFactor);
                        //機器選定結果_必要定格能力_冷房_全熱	
                        sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_必要定格能力_冷房_全熱, outputRow, 0, system.AcOutdoorUnitCapacity.RequiredRatedCapacityCooling);
                        //機器選定結果_必要定格能力_暖房_全熱	
                        sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_必要定格能力_暖房_全熱, outputRow, 0, system.AcOutdoorUnitCapacity.RequiredRatedCapacityHeating);
                        //機器選定結果_定格能力_冷房_全熱	
                        sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_定格能力_冷房_全熱, outputRow, 0, system.AcOutdoorUnitCapacity.RatedCapacityCooling);
                        //機器選定結果_定格能力_暖房_全熱	
                        sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_定格能力_暖房_全熱, outputRow, 0, system.AcOutdoorUnitCapacity.RatedCapacityHeating);

                        // Non-package outdoor units also get the connection capacity ratio. The
                        // same IsPackageType test later decides whether the indoor total row is
                        // added, so package-type blocks have neither. The outdoor row leaves every
                        // sensible-heat column, the indoor correction columns and the 配分確認 columns
                        // unwritten.
                        if (ApplianceGroup.IsPackageType(applianceInfo.SelectionInfo.Group.EqCategoryCode) == false) { 
                        //パッケージタイプの場合は負荷定格比はレポートに出力しない
                        sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_定格能力_接続容量比, outputRow, 0, system.OutdoorApplianceCapacityRatio);
                        }
                        //機器選定結果_補正能力_冷房_全熱	
                        sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_補正能力_冷房_全熱, outputRow, 0, system.AcOutdoorUnitCapacity.CorrectedCapacityCooling);
                        //機器選定結果_補正能力_暖房_全熱	
                        sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_補正能力_暖房_全熱, outputRow, 0, system.AcOutdoorUnitCapacity.CorrectedCapacityHeating);

                        //出力行+1
                        outputRow++;

                        #endregion

                        #region ②<室内機情報>

                        // Indoor rows come from every zone whose SystemUid matches the system, in
                        // the zone container's order. They depend on the system and not on
                        // applianceInfo, so a system with two listed outdoor appliances repeats
                        // the same zone rows under each of them.
                        IEnumerable<AcZone> zones = Project.Current.AcContainer.Zones.Where(item => item.SystemUid == system.Uid);
                        foreach (AcZone zone in zones) {
                            // A zone whose ZoneApps lookup yields null is skipped without using a
                            // row.
                            ZoneAppliance zoneAppInfo = Project.Current.ApplianceContainer.ZoneApps.TryItem(zone.Uid);
                            if (zoneAppInfo == null) continue;
                            // Added appliances are excluded here as well. A zone left with no
                            // indoor appliances is skipped before its joined floor name is looked
                            // up, so it neither uses a row nor consumes the zone header.
                            IEnumerable<ZoneApplianceInfo> IndoorApplInfos = zoneAppInfo.Infos.Where(item => item.IsAcAddedAppliance == false);
                            if (IndoorApplInfos.Any() == false) continue;

                            // The joined floor name goes into the 空調ゾーン_階 column and the zone name
                            // into the 系統ゾーン名 column, but only on the zone's first written row.
                            string joinZoneFacilityName = AcZone.GetJoinZoneFloorName(Project.Current, zone.Uid);
                            // Reset for every zone, so each zone's first written indoor row
                            // carries the floor and zone names and its later rows leave those
                            // cells unwritten.
                            bool isNeedZoneInfomation = true;

                            // One row is written per remaining indoor appliance. Its number gets a
                            // leading space, as do the outdoor-air and total rows, while the
                            // outdoor row above is written without one, which sets the block's
                            // sub-rows apart.
                            foreach (ZoneApplianceInfo applInfo in IndoorApplInfos) {
                                // Entries missing the appliance or its capacity are skipped.
                                // Because the names flag is cleared only after a row is written,
                                // skipping the first entry moves the zone names onto the next row
                                // that is actually written.
                                if (applInfo.ApplianceInfo == null || applInfo.AcIndoorUnitCapacity == null) continue;

                                //1行追加
                                InsertRow(sheet, baseRow + outputRow, 1);
                                //データ記入
                                // 機器番号 
                                sheet.SetValue((int)AcApparatusCellKeys.機器番号, outputRow, 0, " " + applInfo.ApplianceInfo.Number);
                                // 台数
                                sheet.SetValue((int)AcApparatusCellKeys.台数, outputRow, 0, (decimal)applInfo.AcIndoorUnitCapacity.UnitCount);

                                // For example, a zone with indoor units A and B gives A's row the
                                // floor and zone names and leaves those cells on B's row empty.
                                if (isNeedZoneInfomation) {
                                    //空調ゾーン_系統名(AC16)	zonename
                                    sheet.SetValue((int)AcApparatusCellKeys.空調ゾーン_階, outputRow, 0, joinZoneFacilityName);
                                    //空調ゾーン_ゾーン名(AC17)	joinName
                                    sheet.SetValue((int)AcApparatusCellKeys.空調ゾーン_系統ゾーン名, outputRow, 0, zone.Name);
                                    // Cleared only here, after the names are written, so the rule
                                    // holds however many entries are skipped.
                                    isNeedZoneInfomation = false;
                                }

                                //共通係数_経年係数	
                                sheet.SetValue((int)AcApparatusCellKeys.共通係数_経年係数, outputRow, 0, system.Correction.OutdoorAgeCoefficient);
                                //共通係数_能力補償係数	
                                sheet.SetValue((int)AcApparatusCellKeys.共通係数_能力補償係数, outputRow, 0, system.Correction.OutdoorCapacityCompensationsCoefficient);
                                //室内機条件_室内温度補正係数_冷房	 
                                sheet.SetValue((int)AcApparatusCellKeys.室内機条件_室内温度補正係数_冷房, outputRow, 0, applInfo.AcIndoorUnitCapacity.IndoorTempFactorCooling);
                                //室内機条件_室内温度補正係数_暖房	
                                sheet.SetValue((int)AcApparatusCellKeys.室内機条件_室内温度補正係数_暖房, outputRow, 0, applInfo.AcIndoorUnitCapacity.IndoorTempFactorHeating);
                                //室内機条件_着霜暖房補正係数(AK22)	defrost
                                sheet.SetValue((int)AcApparatusCellKeys.室内機条件_着霜暖房補正係数, outputRow, 0, applInfo.AcIndoorUnitCapacity.DefrostFactor);
                                //室内機条件_顕熱比(AK23)	shfcorrect
                                if (applInfo.AcIndoorUnitCapacity.IsSHFUse) {
                                    // The sensible heat ratio is written only when IsSHFUse is
                                    // set; otherwise nothing is written to that cell. The age and
                                    // capacity compensation coefficients on this row come from the
                                    // system's Correction, the same values the outdoor row shows.
                                    sheet.SetValue((int)AcApparatusCellKeys.室内機条件_顕熱比, outputRow, 0, applInfo.AcIndoorUnitCapacity.SHF);
                                }

                                //機器選定結果_最大負荷_冷房_顕熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_最大負荷_冷房_顕熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.HeatLoadCoolingSH);
                                //機器選定結果_最大負荷_冷房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_最大負荷_冷房_全熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.HeatLoadCooling);
                                //機器選定結果_最大負荷_暖房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_最大負荷_暖房_全熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.HeatLoadHeating);
                                //機器選定結果_必要定格能力_冷房_顕熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_必要定格能力_冷房_顕熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.RequiredRatedCapacityCoolingSH);
                                //機器選定結果_必要定格能力_冷房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_必要定格能力_冷房_全熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.RequiredRatedCapacityCooling);
                                //機器選定結果_必要定格能力_暖房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_必要定格能力_暖房_全熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.RequiredRatedCapacityHeating);
                                //機器選定結果_定格能力_冷房_顕熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_定格能力_冷房_顕熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.RatedCapacityCoolingSH);
                                //機器選定結果_定格能力_冷房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_定格能力_冷房_全熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.RatedCapacityCooling);
                                //機器選定結果_定格能力_暖房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_定格能力_暖房_全熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.RatedCapacityHeating);
                                //機器選定結果_補正能力_冷房_顕熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_補正能力_冷房_顕熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.CorrectedCapacityCoolingSH);
                                //機器選定結果_補正能力_冷房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_補正能力_冷房_全熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.CorrectedCapacityCooling);
                                //機器選定結果_補正能力_暖房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_補正能力_暖房_全熱, outputRow, 0, applInfo.AcIndoorUnitCapacity.CorrectedCapacityHeating);
                                //機器選定結果_室外機の補正能力配分確認_冷房_顕熱_負荷	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_室外機の補正能力配分確認_冷房_顕熱_負荷, outputRow, 0, applInfo.AcIndoorUnitCapacity.HeatLoadCoolingSH);
                                //機器選定結果_室外機の補正能力配分確認_冷房_顕熱_機器	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_室外機の補正能力配分確認_冷房_顕熱_機器, outputRow, 0, applInfo.AcIndoorUnitCapacity.OutdoorUnitDistributedCapacityCoolingSH);
                                //機器選定結果_室外機の補正能力配分確認_冷房_全熱_負荷	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_室外機の補正能力配分確認_冷房_全熱_負荷, outputRow, 0, applInfo.AcIndoorUnitCapacity.HeatLoadCooling);
                                //機器選定結果_室外機の補正能力配分確認_冷房_全熱_機器	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_室外機の補正能力配分確認_冷房_全熱_機器, outputRow, 0, applInfo.AcIndoorUnitCapacity.OutdoorUnitDistributedCapacityCooling);
                                //機器選定結果_室外機の補正能力配分確認_暖房_全熱_負荷	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_室外機の補正能力配分確認_暖房_全熱_負荷, outputRow, 0, applInfo.AcIndoorUnitCapacity.HeatLoadHeating);
                                //機器選定結果_室外機の補正能力配分確認_暖房_全熱_機器	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_室外機の補正能力配分確認_暖房_全熱_機器, outputRow, 0, applInfo.AcIndoorUnitCapacity.OutdoorUnitDistributedCapacityHeating);

                                //出力行
                                outputRow++;                                
                            }
                        }
                        #endregion

                        #region ③<室外機療法換気>

                        //屋外空調機リスト更新
                        if (system.AcIndoorUnitCapacityTotal?.OutdoorAirUnitCapacities != null) {
                            // One row per outdoor-air unit of the system, reached only when both
                            // AcIndoorUnitCapacityTotal and its OutdoorAirUnitCapacities are
                            // non-null. These rows take the floor and room names from the unit's
                            // room on every row and leave the count, the coefficients and the
                            // rated and corrected sensible-heat columns unwritten. Like the indoor
                            // rows, they write the cooling and heating full-heat loads twice: once
                            // in 最大負荷 and again in the matching 配分確認 負荷 column.
                            foreach (AcOutdoorAirUnitCapacity appInfo in system.AcIndoorUnitCapacityTotal.OutdoorAirUnitCapacities) {
                                //1行追加
                                InsertRow(sheet, baseRow + outputRow, 1);

                                //データ記入
                                // 機器番号
                                sheet.SetValue((int)AcApparatusCellKeys.機器番号, outputRow, 0, " " + appInfo.VSystemNumbers);
                                //空調ゾーン_系統名
                                sheet.SetValue((int)AcApparatusCellKeys.空調ゾーン_階, outputRow, 0, appInfo.Room.Floor.Name);
                                //空調ゾーン_ゾーン名(A17)	joinName
                                sheet.SetValue((int)AcApparatusCellKeys.空調ゾーン_系統ゾーン名, outputRow, 0, appInfo.Room.Name);

                                //機器選定結果_最大負荷_冷房_顕熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_最大負荷_冷房_顕熱, outputRow, 0, appInfo.HeatLoadCoolingSH);
                                //機器選定結果_最大負荷_冷房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_最大負荷_冷房_全熱, outputRow, 0, appInfo.HeatLoadCooling);
                                //機器選定結果_最大負荷_暖房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_最大負荷_暖房_全熱, outputRow, 0, appInfo.HeatLoadHeating);
                                //機器選定結果_必要定格能力_冷房_顕熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_必要定格能力_冷房_顕熱, outputRow, 0, appInfo.RequiredRatedCapacityCoolingSH);
                                //機器選定結果_必要定格能力_冷房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_必要定格能力_冷房_全熱, outputRow, 0, appInfo.RequiredRatedCapacityCooling);
                                //機器選定結果_必要定格能力_暖房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_必要定格能力_暖房_全熱, outputRow, 0, appInfo.RequiredRatedCapacityHeating);
                                //機器選定結果_定格能力_冷房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_定格能力_冷房_全熱, outputRow, 0, appInfo.RatedCapacityCooling);
                                //機器選定結果_定格能力_暖房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_定格能力_暖房_全熱, outputRow, 0, appInfo.RatedCapacityHeating);
                                //機器選定結果_補正能力_冷房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_補正能力_冷房_全熱, outputRow, 0, appInfo.CorrectedCapacityCooling);
                                //機器選定結果_補正能力_暖房_全熱	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_補正能力_暖房_全熱, outputRow, 0, appInfo.CorrectedCapacityHeating);
                                //機器選定結果_室外機の補正能力配分確認_冷房_全熱_負荷	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_室外機の補正能力配分確認_冷房_全熱_負荷, outputRow, 0, appInfo.HeatLoadCooling);
                                //機器選定結果_室外機の補正能力配分確認_冷房_全熱_機器	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_室外機の補正能力配分確認_冷房_全熱_機器, outputRow, 0, appInfo.OutdoorUnitDistributedCapacityCooling);
                                //機器選定結果_室外機の補正能力配分確認_暖房_全熱_負荷	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_室外機の補正能力配分確認_暖房_全熱_負荷, outputRow, 0, appInfo.HeatLoadHeating);
                                //機器選定結果_室外機の補正能力配分確認_暖房_全熱_機器	
                                sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_室外機の補正能力配分確認_暖房_全熱_機器, outputRow, 0, appInfo.OutdoorUnitDistributedCapacityHeating);

                                //出力行
                                outputRow++;
                            }
                        }
                        #endregion

                        #region ④<室内機合計>
                        //パッケージ系は室内機情報を持たないため室内機合計では出力処理不要
                        if (ApplianceGroup.IsPackageType(applianceInfo.SelectionInfo.Group.EqCategoryCode) == false) {
                        //室内機合計行 室内機１台でも、室内機合計行を出力する。パッケージタイプは行を追加しない
                        if (system.AcIndoorUnitCapacityTotal != null) {
                            //1行追加
                            InsertRow(sheet, baseRow + outputRow, 1);
                            //室内機合計の項目を記入
                            //機器番号
                            sheet.SetValue((int)AcApparatusCellKeys.機器番号, outputRow, 0, " 室内機合計");
                            //機器選定結果_定格能力_冷房_全熱	
                            sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_定格能力_冷房_全熱, outputRow, 0, system.AcIndoorUnitCapacityTotal.RatedCapacityTotalCooling);
                            //機器選定結果_定格能力_暖房_全熱	
                            sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_定格能力_暖房_全熱, outputRow, 0, system.AcIndoorUnitCapacityTotal.RatedCapacityTotalHeating);
                            //機器選定結果_補正能力_冷房_全熱	
                            sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_補正能力_冷房_全熱, outputRow, 0, system.AcIndoorUnitCapacityTotal.CorrectedCapacityTotalCooling);
                            //機器選定結果_補正能力_暖房_全熱	
                            sheet.SetValue((int)AcApparatusCellKeys.機器選定結果_補正能力_暖房_全熱, outputRow, 0, system.AcIndoorUnitCapacityTotal.CorrectedCapacityTotalHeating);

                            //出力行
                            outputRow++;
                        }
                        }
                        #endregion
                    }
                }

                //枠線正規化
                sheet.XlBook.Pos(0, baseRow, lastColumnNumber, baseRow + outputRow).Attr.LineBottom(xlBorderStyle.Hair, xlColor.Black);

                //4～6行目行を削除する
                sheet.DeleteRow(baseRow + outputRow, 1);
                //4～6行目の罫線を削除する
                sheet.XlBook.Pos(0, baseRow + outputRow - 1, lastColumnNumber, baseRow + outputRow - 1).Attr.LineBottom(xlBorderStyle.Thin, xlColor.Black);
            }
            // Returns true whether or not any rows were written, so a caller cannot tell an empty
            // or fully skipped sheet from a filled one.
            return true;
        }
    }
}
