/*
 * Builds a load-calculation summary from Project.Current once, at construction, and writes it into
 * a sheet later. GenerateTable turns each enabled, air-conditioned room into a dictionary keyed by
 * HeaderCols and stores the list in tableRecordList. It also adds two outdoor-condition rows,
 * dry-bulb then enthalpy, keyed by OutdoorConditionHeaderCols. UpdateSheet writes the outdoor rows
 * itself and then calls base.UpdateSheet. Project changes made after construction do not reach the
 * sheet, since GenerateTable is private and runs only from the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Belnedex.ExBook.EC;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Report;

namespace Belnedex.Soldavik.Report
{
    /// <summary>
    /// 負荷計算集計表（令和３年度版）を表すクラス。
    /// </summary>
    public class LoadSummaryReportR03 : SummaryReportBase
    {
        /// <summary>
        /// 負荷計算集計表（令和３年度版）の列見出し。
        /// </summary>
        private enum HeaderCols
        {
            /// <summary>
            /// Record keys run 0 to 28 in declaration order; in 簡易選定モード records omit keys 7–15 and
            /// 19–23 entirely rather than holding null.
            /// </summary>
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
            外気負荷_冷房_9時,
            外気負荷_冷房_12時,
            外気負荷_冷房_14時,
            外気負荷_冷房_16時,
            外気負荷_暖房,
            負荷合計_冷房_9時,
            負荷合計_冷房_12時,
            負荷合計_冷房_14時,
            負荷合計_冷房_16時,
            負荷合計_暖房,
        };

        /// <summary>
        /// 屋外条件の見出し列。
        /// </summary>
        private enum OutdoorConditionHeaderCols
        {
            /// <summary>
            /// Column keys 0 to 4 inside each outdoor-condition row dictionary, passed straight to
            /// SetValue as the column offset.
            /// </summary>
            冷房9時,
            冷房12時,
            冷房14時,
            冷房16時,
            暖房,
        };

        /// <summary>
        /// 屋外条件の見出し行。
        /// </summary>
        private enum OutdoorConditionHeaderRows
        {
            /// <summary>
            /// UpdateSheet uses only 乾球温度 (11) as the base key and reaches the second outdoor row
            /// through offset i = 1.
            /// </summary>
            乾球温度 = 11,
            比エンタルピ = 12,
        };


        /// <summary>
        /// 屋外条件テーブル。
        /// </summary>
        private System.Collections.Generic.IList<System.Collections.Generic.IDictionary<int, object>> outdoorConditionTable = new List<System.Collections.Generic.IDictionary<int, object>>();

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <param name="reportBase"></param>
        /// <param name="templateFileName"></param>
        public LoadSummaryReportR03(
            PageNumber pageNumber, 
            IReport reportBase, 
            string templateFileName
            ) : base(pageNumber, reportBase, templateFileName)
        {
            // The tables are filled here, so Project.Current must already hold the rooms and
            // building data when the report is constructed.
            this.GenerateTable();
        }

        /// <summary>
        /// テーブルを生成する。
        /// </summary>
        private void GenerateTable()
        {
            // Rows are built in a local list and assigned to tableRecordList only after every room
            // is processed.
            var tableRecordList = new List<IDictionary<int, object>>();

            // 室内負荷集計表。
            foreach (var item in Belnedex.Seacd.Model.Project.Current.RoomContainer.Items.Where(item => item.IsEnabled && item.IsAirCondition))
            {
                // A load value that does not implement ILoadValue makes this cast throw; one that
                // is not a RoomLoad leaves roomLoad null, and the simple-mode totals then store
                // null.
                var room = (ILoadValue)item.GetLoadValue();
                var roomLoad = room as RoomLoad;

                // 行の辞書を作成し、リストに追加する。
                var tableRecord = new Dictionary<int, object>();
                // Dictionary.Add throws on a repeated key, so each HeaderCols key is added at most
                // once per record; the mode checks below keep the detailed and simple total keys
                // exclusive.
                tableRecord.Add((int)HeaderCols.階, item.Floor.Name);  // 階
                tableRecord.Add((int)HeaderCols.室名, item.Name);   // 室名
                tableRecord.Add((int)HeaderCols.床面積, item.Area);     // 床面積
                tableRecord.Add((int)HeaderCols.冷房_乾球温度, item.IndoorCondition.Summer.DB);   //  冷房―乾球温度
                tableRecord.Add((int)HeaderCols.冷房_比エンタルピー, item.IndoorCondition.Summer.H);    //  冷房―比エンタルピー
                tableRecord.Add((int)HeaderCols.暖房_乾球温度, item.IndoorCondition.Winter.DB);    //  暖房―乾球温度
                tableRecord.Add((int)HeaderCols.暖房_比エンタルピー, item.IndoorCondition.Winter.H);   //  暖房―比エンタルピー

                // 簡易選定を除いた行。
                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    // Detailed mode only; for example a record in 簡易選定モード has 15 entries (keys
                    // 0–6, 16–18, 24–28) against 29 in detailed mode.
                    tableRecord.Add((int)HeaderCols.室内負荷_冷房_顕熱_9時, room.IndoorCoolingSHTime.Value9);
                    tableRecord.Add((int)HeaderCols.室内負荷_冷房_顕熱_12時, room.IndoorCoolingSHTime.Value12);
                    tableRecord.Add((int)HeaderCols.室内負荷_冷房_顕熱_14時, room.IndoorCoolingSHTime.Value14);
                    tableRecord.Add((int)HeaderCols.室内負荷_冷房_顕熱_16時, room.IndoorCoolingSHTime.Value16);

                    tableRecord.Add((int)HeaderCols.室内負荷_冷房_潜熱_9時, room.IndoorCoolingLHTime.Value9);
                    tableRecord.Add((int)HeaderCols.室内負荷_冷房_潜熱_12時, room.IndoorCoolingLHTime.Value12);
                    tableRecord.Add((int)HeaderCols.室内負荷_冷房_潜熱_14時, room.IndoorCoolingLHTime.Value14);
                    tableRecord.Add((int)HeaderCols.室内負荷_冷房_潜熱_16時, room.IndoorCoolingLHTime.Value16);

                    tableRecord.Add((int)HeaderCols.室内負荷_暖房, room.IndoorHeating);
                }

                // Ventilation values are stored in both modes.
                tableRecord.Add((int)HeaderCols.外気量, item.Ventilation.NecessaryVentilationVolume);
                tableRecord.Add((int)HeaderCols.全熱交換器効率_冷房, item.Ventilation.CoolingTotalHeatExchangeEfficiency);
                tableRecord.Add((int)HeaderCols.全熱交換器効率_暖房, item.Ventilation.HeatingTotalHeatExchangeEfficiency);

                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    tableRecord.Add((int)HeaderCols.外気負荷_冷房_9時, room.OutdoorAirCoolingTime.Value9);
                    tableRecord.Add((int)HeaderCols.外気負荷_冷房_12時, room.OutdoorAirCoolingTime.Value12);
                    tableRecord.Add((int)HeaderCols.外気負荷_冷房_14時, room.OutdoorAirCoolingTime.Value14);
                    tableRecord.Add((int)HeaderCols.外気負荷_冷房_16時, room.OutdoorAirCoolingTime.Value16);

                    tableRecord.Add((int)HeaderCols.外気負荷_暖房, room.OutdoorAirHeating);
                }

                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    // Detailed mode stores a separate cooling total for each time, plus the
                    // heating total.
                    tableRecord.Add((int)HeaderCols.負荷合計_冷房_9時, room.TotalCoolingTime.Value9);
                    tableRecord.Add((int)HeaderCols.負荷合計_冷房_12時, room.TotalCoolingTime.Value12);
                    tableRecord.Add((int)HeaderCols.負荷合計_冷房_14時, room.TotalCoolingTime.Value14);
                    tableRecord.Add((int)HeaderCols.負荷合計_冷房_16時, room.TotalCoolingTime.Value16);
                    tableRecord.Add((int)HeaderCols.負荷合計_暖房, room.TotalHeating);
                }
                else
                {
                    // 負荷集計表。
                    tableRecord.Add((int)HeaderCols.負荷合計_冷房_9時, roomLoad?.SimpleTotalCooling);
                    // Simple mode copies the single SimpleTotalCooling value into all four time
                    // keys, so the total columns are filled in either mode.
                    tableRecord.Add((int)HeaderCols.負荷合計_冷房_12時, roomLoad?.SimpleTotalCooling);
                    tableRecord.Add((int)HeaderCols.負荷合計_冷房_14時, roomLoad?.SimpleTotalCooling);
                    tableRecord.Add((int)HeaderCols.負荷合計_冷房_16時, roomLoad?.SimpleTotalCooling);
                    tableRecord.Add((int)HeaderCols.負荷合計_暖房, roomLoad?.SimpleTotalHeating);
                }

                tableRecordList.Add(tableRecord);
            }
            // Replaces any previous tableRecordList with this room list.
            this.tableRecordList = tableRecordList;


            // 屋外条件。

            // 条件
            {
                // 計算結果の取得。
                var house = Project.Current.BuildingInfo;

                // DB行の辞書を作成、リストに追加。
                var outCondDbTable = new Dictionary<int, object>();
                // The first outdoor row holds dry-bulb temperatures ordered 9, 12, 14, 16 o'clock
                // and heating; its list index 0 becomes offset 0 in UpdateSheet.
                outCondDbTable.Add((int)OutdoorConditionHeaderCols.冷房9時, house.OutdoorCondition.Cooling9.DB);
                outCondDbTable.Add((int)OutdoorConditionHeaderCols.冷房12時, house.OutdoorCondition.Cooling12.DB);
                outCondDbTable.Add((int)OutdoorConditionHeaderCols.冷房14時, house.OutdoorCondition.Cooling14.DB);
                outCondDbTable.Add((int)OutdoorConditionHeaderCols.冷房16時, house.OutdoorCondition.Cooling16.DB);
                outCondDbTable.Add((int)OutdoorConditionHeaderCols.暖房, house.OutdoorCondition.Heating.DB);
                // outdoorConditionTable is appended to, not cleared, so it holds exactly two rows
                // only because GenerateTable runs once.
                this.outdoorConditionTable.Add(outCondDbTable);

                // H行の辞書を作成、リストに追加。
                var outCondHTable = new Dictionary<int, object>();
                // The second row holds enthalpies and sits at list index 1, which UpdateSheet
                // turns into offset 1 from the dry-bulb key.
                outCondHTable.Add((int)OutdoorConditionHeaderCols.冷房9時, house.OutdoorCondition.Cooling9.H);
                outCondHTable.Add((int)OutdoorConditionHeaderCols.冷房12時, house.OutdoorCondition.Cooling12.H);
                outCondHTable.Add((int)OutdoorConditionHeaderCols.冷房14時, house.OutdoorCondition.Cooling14.H);
                outCondHTable.Add((int)OutdoorConditionHeaderCols.冷房16時, house.OutdoorCondition.Cooling16.H);
                outCondHTable.Add((int)OutdoorConditionHeaderCols.暖房, house.OutdoorCondition.Heating.H);
                this.outdoorConditionTable.Add(outCondHTable);
            }

        }

        /// <summary>
        /// シートを更新する。
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public override bool UpdateSheet(ExSheet sheet)
        {
            // 屋外条件を埋める。
            for (int i = 0; i < this.outdoorConditionTable.Count; i++)
            {
                // Row i of the list is written at offset i from key 11, and each entry at a column
                // offset equal to its key; for example the heating enthalpy, row 1 key 4, goes to
                // SetValue(11, 1, 4, value).
                var row = this.outdoorConditionTable[i];
                foreach (var item in row)
                {
                    int c = item.Key; 
                    sheet.SetValue((int)OutdoorConditionHeaderRows.乾球温度, i, c, item.Value);
                }
            }

            // Remaining output is left to the base class implementation; its result is ignored and
            // true is returned regardless.
            base.UpdateSheet(sheet);

            return true;
        }
    }
}
