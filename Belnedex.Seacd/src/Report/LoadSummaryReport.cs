/*
 * Builds a load summary sheet for every enabled, air-conditioned room in the current project, plus
 * a small table of outdoor design conditions. The constructor calls GenerateTable, which reads
 * Project.Current once. It fills the inherited tableRecordList with one row per room, keyed by
 * column index, and fills outdoorConditionTable with three rows of outdoor values. Project changes
 * made after construction therefore do not reach an existing instance. UpdateSheet writes the
 * outdoor table itself and then calls the base UpdateSheet.
 */
using System.Collections.Generic;
using System.Linq;
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Report
{
    public class LoadSummaryReport : SummaryReportBase
    {
        /// <summary>
        /// Three rows (dry-bulb, enthalpy, X), each with five cells keyed 0 to 4: cooling at 9, 12,
        /// 14 and 16 o'clock, then heating.
        /// </summary>
        private readonly IList<IDictionary<int, object>> outdoorConditionTable = new List<IDictionary<int, object>>();
        /// <summary>
        /// Both tables are built here, at construction, rather than when the sheet is written.
        /// </summary>
        public LoadSummaryReport(PageNumber pageNumber, IReport reportBase, string templateFileName) : base(pageNumber, reportBase, templateFileName)
        {
            GenerateTable();
        }

        /// <summary>
        /// 出力すべきシート情報を作成する。
        /// </summary>
        private void GenerateTable()
        {
            // These column constants equal the ordinals of the matching HeaderCols members: for
            // example, HEADER_COL_INDOOR_CONDITION_COOLING_DB is 3, the same as 冷房_乾球温度, and
            // HEADER_COL_TOTAL is 46, the same as 負荷合計_暖房. The first three keys use the enum
            // directly, so both lists must stay in step to avoid duplicate keys.
            const int HEADER_COL_INDOOR_CONDITION_COOLING_DB = 3;
            const int HEADER_COL_INDOOR_CONDITION_COOLING_H = 4;
            const int HEADER_COL_INDOOR_CONDITION_HEATING_DB = 5;
            const int HEADER_COL_INDOOR_CONDITION_HEATING_H = 6;

            const int HEADER_COL_INDOOR_COOLING_SH_9 = 7;
            const int HEADER_COL_INDOOR_COOLING_SH_12 = 8;
            const int HEADER_COL_INDOOR_COOLING_SH_14 = 9;
            const int HEADER_COL_INDOOR_COOLING_SH_16 = 10;

            const int HEADER_COL_INDOOR_COOLING_LH_9 = 11;
            const int HEADER_COL_INDOOR_COOLING_LH_12 = 12;
            const int HEADER_COL_INDOOR_COOLING_LH_14 = 13;
            const int HEADER_COL_INDOOR_COOLING_LH_16 = 14;

            const int HEADER_COL_INDOOR_HEATING = 15;
            const int HEADER_COL_VENTILATION_VOLUME = 16;

            const int HEADER_COL_VENTILATION = 17;
            const int HEADER_COL_VENTILATION_HEATING = 18;
            const int HEADER_COL_VENTILATION_SENSIBLE = 19;
            const int HEADER_COL_VENTILATION_SENSIBLE_HEATING = 20;

            const int HEADER_COL_OUTDOOR_COOLING_SH_9 = 21;
            const int HEADER_COL_OUTDOOR_COOLING_SH_12 = 22;
            const int HEADER_COL_OUTDOOR_COOLING_SH_14 = 23;
            const int HEADER_COL_OUTDOOR_COOLING_SH_16 = 24;

            const int HEADER_COL_OUTDOOR_COOLING_LH_9 = 25;
            const int HEADER_COL_OUTDOOR_COOLING_LH_12 = 26;
            const int HEADER_COL_OUTDOOR_COOLING_LH_14 = 27;
            const int HEADER_COL_OUTDOOR_COOLING_LH_16 = 28;
            const int HEADER_COL_OUTDOOR_COOLING_9 = 29;
            const int HEADER_COL_OUTDOOR_COOLING_12 = 30;
            const int HEADER_COL_OUTDOOR_COOLING_14 = 31;
            const int HEADER_COL_OUTDOOR_COOLING_16 = 32;

            const int HEADER_COL_OUTDOOR = 33;

            const int HEADER_COL_TOTAL_COOLING_SH_9 = 34;
            const int HEADER_COL_TOTAL_COOLING_SH_12 = 35;
            const int HEADER_COL_TOTAL_COOLING_SH_14 = 36;
            const int HEADER_COL_TOTAL_COOLING_SH_16 = 37;

            const int HEADER_COL_TOTAL_COOLING_LH_9 = 38;
            const int HEADER_COL_TOTAL_COOLING_LH_12 = 39;
            const int HEADER_COL_TOTAL_COOLING_LH_14 = 40;
            const int HEADER_COL_TOTAL_COOLING_LH_16 = 41;

            const int HEADER_COL_TOTAL_COOLING_9 = 42;
            const int HEADER_COL_TOTAL_COOLING_12 = 43;
            const int HEADER_COL_TOTAL_COOLING_14 = 44;
            const int HEADER_COL_TOTAL_COOLING_16 = 45;

            const int HEADER_COL_TOTAL = 46;

            var outputTable = new List<IDictionary<int, object>>();

            // Only rooms that are both enabled and air-conditioned are included, in container
            // order, and each becomes one row.
            var roomList = Project.Current.RoomContainer.Items.Where(item => item.IsEnabled && item.IsAirCondition);
            foreach (var item in roomList)
            {
                var load = item.GetLoadValue();
                // roomLoad is null when the load is not a RoomLoad, and the simple-mode total
                // columns then receive null values.
                var roomLoad = load as RoomLoad;
                // Keys are sheet column indexes. A column left out of the dictionary is simply
                // absent from the row, which is how simple mode drops the detailed load columns.
                var rowDic = new Dictionary<int, object>();
                rowDic.Add((int)HeaderCols.階, item.Floor.Name);
                rowDic.Add((int)HeaderCols.室名, item.Name);

                rowDic.Add((int)HeaderCols.床面積, item.Area);

                // The summer and winter indoor design conditions (DB and H) fill columns 3 to 6 in
                // every mode.
                rowDic.Add(HEADER_COL_INDOOR_CONDITION_COOLING_DB, item.IndoorCondition.Summer.DB);
                rowDic.Add(HEADER_COL_INDOOR_CONDITION_COOLING_H, item.IndoorCondition.Summer.H);
                rowDic.Add(HEADER_COL_INDOOR_CONDITION_HEATING_DB, item.IndoorCondition.Winter.DB);
                rowDic.Add(HEADER_COL_INDOOR_CONDITION_HEATING_H, item.IndoorCondition.Winter.H);

                // Outside 簡易選定モード, the indoor sensible and latent cooling loads for 9, 12, 14 and
                // 16 o'clock and the indoor heating load fill columns 7 to 15. In that mode these
                // keys are not added.
                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    //簡単モード以外は数字を出力する
                    rowDic.Add(HEADER_COL_INDOOR_COOLING_SH_9, load.IndoorCoolingSHTime.Value9);
                    rowDic.Add(HEADER_COL_INDOOR_COOLING_SH_12, load.IndoorCoolingSHTime.Value12);
                    rowDic.Add(HEADER_COL_INDOOR_COOLING_SH_14, load.IndoorCoolingSHTime.Value14);
                    rowDic.Add(HEADER_COL_INDOOR_COOLING_SH_16, load.IndoorCoolingSHTime.Value16);

                    rowDic.Add(HEADER_COL_INDOOR_COOLING_LH_9, load.IndoorCoolingLHTime.Value9);
                    rowDic.Add(HEADER_COL_INDOOR_COOLING_LH_12, load.IndoorCoolingLHTime.Value12);
                    rowDic.Add(HEADER_COL_INDOOR_COOLING_LH_14, load.IndoorCoolingLHTime.Value14);
                    rowDic.Add(HEADER_COL_INDOOR_COOLING_LH_16, load.IndoorCoolingLHTime.Value16);

                    rowDic.Add(HEADER_COL_INDOOR_HEATING, load.IndoorHeating);
                }
                // The ventilation volume and the four exchanger efficiencies fill columns 16 to 20
                // in every mode.
                rowDic.Add(HEADER_COL_VENTILATION_VOLUME, item.Ventilation.DesigningVentilationVolume);
                rowDic.Add(HEADER_COL_VENTILATION, item.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency);
                rowDic.Add(HEADER_COL_VENTILATION_HEATING, item.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency);
                rowDic.Add(HEADER_COL_VENTILATION_SENSIBLE, item.Ventilation.DesigningCoolingSensibleExchangeEfficiency);
                rowDic.Add(HEADER_COL_VENTILATION_SENSIBLE_HEATING, item.Ventilation.DesigningHeatingSensibleExchangeEfficiency);
                // The outdoor-air loads, columns 21 to 33, follow the same mode rule as the indoor
                // loads.
                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    //簡単モード以外は数字を出力する
                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_SH_9, load.OutdoorAirCoolingSHTime.Value9);
                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_SH_12, load.OutdoorAirCoolingSHTime.Value12);
                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_SH_14, load.OutdoorAirCoolingSHTime.Value14);
                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_SH_16, load.OutdoorAirCoolingSHTime.Value16);

                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_LH_9, load.OutdoorAirCoolingLHTime.Value9);
                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_LH_12, load.OutdoorAirCoolingLHTime.Value12);
                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_LH_14, load.OutdoorAirCoolingLHTime.Value14);
                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_LH_16, load.OutdoorAirCoolingLHTime.Value16);

                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_9, load.OutdoorAirCoolingTime.Value9);
                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_12, load.OutdoorAirCoolingTime.Value12);
                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_14, load.OutdoorAirCoolingTime.Value14);
                    rowDic.Add(HEADER_COL_OUTDOOR_COOLING_16, load.OutdoorAirCoolingTime.Value16);

                    rowDic.Add(HEADER_COL_OUTDOOR, load.OutdoorAirHeating);

                }
                // The detailed mode writes sensible, latent and total cooling for each hour plus
                // heating (columns 34 to 46). Simple mode writes only columns 42 to 46.
                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    //簡単モード以外は数字を出力する
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_SH_9, load.TotalCoolingSHTime.Value9);
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_SH_12, load.TotalCoolingSHTime.Value12);
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_SH_14, load.TotalCoolingSHTime.Value14);
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_SH_16, load.TotalCoolingSHTime.Value16);

                    rowDic.Add(HEADER_COL_TOTAL_COOLING_LH_9, load.TotalCoolingLHTime.Value9);
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_LH_12, load.TotalCoolingLHTime.Value12);
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_LH_14, load.TotalCoolingLHTime.Value14);
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_LH_16, load.TotalCoolingLHTime.Value16);

                    rowDic.Add(HEADER_COL_TOTAL_COOLING_9, load.TotalCoolingTime.Value9);
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_12, load.TotalCoolingTime.Value12);
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_14, load.TotalCoolingTime.Value14);
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_16, load.TotalCoolingTime.Value16);

                    rowDic.Add(HEADER_COL_TOTAL, load.TotalHeating);
                }
                else
                {
                    //簡単モードの場合だけ簡易値を出力する
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_9, roomLoad?.SimpleTotalCooling);
                    // Simple mode has a single cooling figure, repeated in all four hourly total
                    // columns. For example, a SimpleTotalCooling of 5.2 appears in columns 42, 43,
                    // 44 and 45.
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_12, roomLoad?.SimpleTotalCooling);
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_14, roomLoad?.SimpleTotalCooling);
                    rowDic.Add(HEADER_COL_TOTAL_COOLING_16, roomLoad?.SimpleTotalCooling);

                    rowDic.Add(HEADER_COL_TOTAL, roomLoad?.SimpleTotalHeating);
                }

                outputTable.Add(rowDic);
            }
            // Replaces the inherited table with the room rows; a project with no matching rooms
            // yields an empty list, not null.
            this.tableRecordList = outputTable;


            // The outdoor keys 0 to 4 match OutdoorConditionHeaderCols. Each of the three
            // dictionaries below becomes one row of outdoorConditionTable, in dry-bulb, enthalpy,
            // X order.
            var buildingInfoDef = Project.Current.BuildingInfo;//物件情報テーブル
            //外気条件
            const int OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_09HOUR = 0;
            const int OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_12HOUR = 1;
            const int OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_14HOUR = 2;
            const int OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_16HOUR = 3;
            const int OUTDOOR_CONDITION_TABLE_HEADER_COL_HEATING = 4;


            {
                // ---1行目 乾球温度---

                var dic = new Dictionary<int, object>();
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_09HOUR, buildingInfoDef.OutdoorCondition.Cooling9.DB);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_12HOUR, buildingInfoDef.OutdoorCondition.Cooling12.DB);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_14HOUR, buildingInfoDef.OutdoorCondition.Cooling14.DB);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_16HOUR, buildingInfoDef.OutdoorCondition.Cooling16.DB);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_HEATING, buildingInfoDef.OutdoorCondition.Heating.DB);
                outdoorConditionTable.Add(dic);

                // ---2行目 比エンタルピー---
                dic = new Dictionary<int, object>();
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_09HOUR, buildingInfoDef.OutdoorCondition.Cooling9.H);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_12HOUR, buildingInfoDef.OutdoorCondition.Cooling12.H);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_14HOUR, buildingInfoDef.OutdoorCondition.Cooling14.H);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_16HOUR, buildingInfoDef.OutdoorCondition.Cooling16.H);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_HEATING, buildingInfoDef.OutdoorCondition.Heating.H);
                outdoorConditionTable.Add(dic);

                // ---3行目 絶対湿度---
                dic = new Dictionary<int, object>();
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_09HOUR, buildingInfoDef.OutdoorCondition.Cooling9.X);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_12HOUR, buildingInfoDef.OutdoorCondition.Cooling12.X);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_14HOUR, buildingInfoDef.OutdoorCondition.Cooling14.X);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_COOLING_16HOUR, buildingInfoDef.OutdoorCondition.Cooling16.X);
                dic.Add(OUTDOOR_CONDITION_TABLE_HEADER_COL_HEATING, buildingInfoDef.OutdoorCondition.Heating.X);
                outdoorConditionTable.Add(dic);
            }
        }

        /// <summary>
        /// Writes the outdoor table before calling the base UpdateSheet. The base result is not
        /// used, so this method always returns true.
        /// </summary>
        public override bool UpdateSheet(ExSheet sheet)
        {
            //外気条件を出力する
            for (int i = 0; i < outdoorConditionTable.Count; i++)
            {

                // SetValue receives 11 with offset i, and each cell key as the column. Rows 0, 1
                // and 2 correspond to 11, 12 and 13, the values OutdoorConditionHeaderRows gives
                // 乾球温度, 比エンタルピー and 絶対湿度.
                const int ROW_INDEX_BASE = 11;
                var dic = outdoorConditionTable[i];
                foreach (var kvp in dic)
                {
                    int col = kvp.Key;
                    sheet.SetValue(ROW_INDEX_BASE, i, col, kvp.Value);
                }
            }

            base.UpdateSheet(sheet);

            return true;
        }


        /// <summary>
        /// ヘッダーの列を管理する
        /// </summary>
        enum OutdoorConditionHeaderCols
        {
            /// <summary>
            /// Ordinals 0 to 4 equal the OUTDOOR_CONDITION_TABLE_HEADER_COL_* keys used in
            /// GenerateTable.
            /// </summary>
            冷房9時 = 0,
            冷房12時,
            冷房14時,
            冷房16時,
            暖房,
        }

        /// <summary>
        /// ヘッダーの行を管理する
        /// </summary>
        enum OutdoorConditionHeaderRows
        {
            /// <summary>
            /// Starts at 11, the same number UpdateSheet passes as ROW_INDEX_BASE, so the three
            /// members line up with table rows 0, 1 and 2.
            /// </summary>
            乾球温度 = 11,
            比エンタルピー,
            絶対湿度,

        }
        /// <summary>
        /// The ordinals are the column keys of the room rows. Members 0 to 2 are used directly, and
        /// 3 to 46 equal the HEADER_COL_* constants in GenerateTable.
        /// </summary>
        enum HeaderCols
        {
            階 = 0,
            室名,
            床面積,
            冷房_乾球温度,
            冷房_比エンタルピー,
            暖房_乾球温度,
            暖房_比エンタルピー,
            室内負荷_冷房_顕熱_9時,
            室内負荷_冷房_顕熱_12時,
            室内負荷_冷房_顕熱_14時,
            室内負荷_冷房_顕熱_16時,
            室内負荷_冷房_潜熱_9時,
            室内負荷_冷房_潜熱_12時,
            室内負荷_冷房_潜熱_14時,
            室内負荷_冷房_潜熱_16時,
            室内負荷_暖房,
            外気量,
            全熱交換器効率_冷房,
            全熱交換器効率_暖房,
            顕熱交換器効率_冷房,
            顕熱交換器効率_暖房,
            外気負荷_冷房_顕熱_9時,
            外気負荷_冷房_顕熱_12時,
            外気負荷_冷房_顕熱_14時,
            外気負荷_冷房_顕熱_16時,
            外気負荷_冷房_潜熱_9時,
            外気負荷_冷房_潜熱_12時,
            外気負荷_冷房_潜熱_14時,
            外気負荷_冷房_潜熱_16時,
            外気負荷_冷房_9時,
            外気負荷_冷房_12時,
            外気負荷_冷房_14時,
            外気負荷_冷房_16時,
            外気負荷_暖房,
            負荷合計_冷房_顕熱_9時,
            負荷合計_冷房_顕熱_12時,
            負荷合計_冷房_顕熱_14時,
            負荷合計_冷房_顕熱_16時,
            負荷合計_冷房_潜熱_9時,
            負荷合計_冷房_潜熱_12時,
            負荷合計_冷房_潜熱_14時,
            負荷合計_冷房_潜熱_16時,
            負荷合計_冷房_9時,
            負荷合計_冷房_12時,
            負荷合計_冷房_14時,
            負荷合計_冷房_16時,
            負荷合計_暖房

        }

    }
}
