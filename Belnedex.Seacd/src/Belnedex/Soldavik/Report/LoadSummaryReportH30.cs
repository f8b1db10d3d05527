/*
 * Fills a load-calculation summary sheet from Project.Current in one UpdateSheet call. The outdoor
 * design conditions for 9, 12, 14 and 16 o'clock and for heating are written first, each at a
 * fixed enum key with offset 0. Rows are then inserted when the project's room list is longer than
 * the template's room area. Each enabled, air-conditioned room is written at increasing offsets
 * from the per-room keys. In 簡易選定モード only the simple totals go into the total columns, and the
 * detailed load columns are left untouched.
 */
using System.Linq;
using System.Windows;

using Belnedex.ExBook.EC;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Report;

namespace Belnedex.Soldavik.Report
{
    /// <summary>
    /// 負荷計算集計表（平成30年度版）を表すクラス。
    /// </summary>
    /// <remarks>
    /// １ページあたり２０行とし、その下の行からページを繋げる。
    /// </remarks>
    public class LoadSummaryReportH30 : SummaryReportBase
    {
        /// <summary>
        /// 負荷計算集計表（平成３０年度版）のセルの行。
        /// </summary>
        private enum LoadSummaryCellKeys
        {
            /// <summary>
            /// Keys 11 to 20 address single outdoor-condition cells: 11–15 hold dry-bulb
            /// temperatures and 16–20 enthalpies, each ordered 9, 12, 14, 16 o'clock, then heating.
            /// </summary>
            屋外条件_乾球温度_9時 = 11,
            屋外条件_乾球温度_12時 = 12,
            屋外条件_乾球温度_14時 = 13,
            屋外条件_乾球温度_16時 = 14,
            屋外条件_乾球温度_暖房 = 15,

            屋外条件_エンタルピー_9時 = 16,
            屋外条件_エンタルピー_12時 = 17,
            屋外条件_エンタルピー_14時 = 18,
            屋外条件_エンタルピー_16時 = 19,
            屋外条件_エンタルピー_暖房 = 20,

            /// <summary>
            /// The per-room keys run from 31 to 59 with no gaps; UpdateSheet passes roomIndex as
            /// the offset with each of them, so the n-th written room lands n steps past every key.
            /// </summary>
            階 = 31,
            室名 = 32,
            床面積 = 33,
            冷房_乾球温度 = 34,
            冷房_比エンタルピー = 35,
            暖房_乾球温度 = 36,
            暖房_比エンタルピー = 37,
            室内負荷_冷房_顕熱_9時 = 38,
            室内負荷_冷房_顕熱_12時 =39,
            室内負荷_冷房_顕熱_14時 = 40,
            室内負荷_冷房_顕熱_16時 = 41,
            室内負荷_冷房_潜熱_9時 = 42,
            室内負荷_冷房_潜熱_12時 = 43,
            室内負荷_冷房_潜熱_14時 = 44,
            室内負荷_冷房_潜熱_16時 = 45,
            室内負荷_暖房 = 46,
            外気量 = 47,
            全熱交換器効率_冷房 = 48,
            全熱交換器効率_暖房 = 49,
            外気負荷_冷房_9時 = 50,
            外気負荷_冷房_12時 = 51,
            外気負荷_冷房_14時 = 52,
            外気負荷_冷房_16時 = 53,
            外気負荷_暖房 = 54,

            負荷合計_冷房_9時 = 55,
            負荷合計_冷房_12時 = 56,
            負荷合計_冷房_14時 = 57,
            負荷合計_冷房_16時 = 58,
            負荷合計_暖房 = 59,

            /// <summary>
            /// Used only to look up the end of the template's room area through GetRow; nothing is
            /// written to this key.
            /// </summary>
            最終行 = 999,//最終行を仮に999と定義
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <param name="reportBase"></param>
        /// <param name="templateFileName"></param>
        public LoadSummaryReportH30(
            PageNumber pageNumber, 
            IReport reportBase, 
            string templateFileName
            ) :base(pageNumber, reportBase, templateFileName)
        {
        }

        /// <summary>
        /// シートを更新する。
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public override bool UpdateSheet(ExSheet sheet)
        {
            // テンプレートのシートにある特定の行番号を取得する。
            int startRow = sheet.GetRow((int)LoadSummaryCellKeys.階);
            // maxRows counts the rows from the first room row to the end row inclusive; for
            // example rows 10 to 29 give 20.
            int lastRow = sheet.GetRow((int)LoadSummaryCellKeys.最終行);
            int maxRows = lastRow - startRow + 1;

            // Building data is read from the global Project.Current, so the sheet reflects the
            // project as it stands when UpdateSheet runs.
            var building = Project.Current.BuildingInfo;

            // 屋外条件
            int i = 0;
            // i stays 0, so every outdoor value goes to offset 0 of its own key and column 0.
            sheet.SetValue((int)LoadSummaryCellKeys.屋外条件_乾球温度_9時, i, 0, building.OutdoorCondition.Cooling9.DB);
            sheet.SetValue((int)LoadSummaryCellKeys.屋外条件_乾球温度_12時, i, 0, building.OutdoorCondition.Cooling12.DB);
            sheet.SetValue((int)LoadSummaryCellKeys.屋外条件_乾球温度_14時, i, 0, building.OutdoorCondition.Cooling14.DB);
            sheet.SetValue((int)LoadSummaryCellKeys.屋外条件_乾球温度_16時, i, 0, building.OutdoorCondition.Cooling16.DB);
            sheet.SetValue((int)LoadSummaryCellKeys.屋外条件_乾球温度_暖房, i, 0, building.OutdoorCondition.Heating.DB);

            sheet.SetValue((int)LoadSummaryCellKeys.屋外条件_エンタルピー_9時, i, 0, building.OutdoorCondition.Cooling9.H);
            sheet.SetValue((int)LoadSummaryCellKeys.屋外条件_エンタルピー_12時, i, 0, building.OutdoorCondition.Cooling12.H);
            sheet.SetValue((int)LoadSummaryCellKeys.屋外条件_エンタルピー_14時, i, 0, building.OutdoorCondition.Cooling14.H);
            sheet.SetValue((int)LoadSummaryCellKeys.屋外条件_エンタルピー_16時, i, 0, building.OutdoorCondition.Cooling16.H);
            sheet.SetValue((int)LoadSummaryCellKeys.屋外条件_エンタルピー_暖房, i, 0, building.OutdoorCondition.Heating.H);




            // 行を挿入する。
            if (Project.Current.RoomContainer.Items.Count > maxRows)
            {
                // Compares the full RoomContainer.Items count, including disabled and
                // non-air-conditioned rooms, with maxRows and inserts the surplus after the first
                // room row; for example 25 items against 20 rows inserts 5 rows at startRow + 1.
                SummaryReportBase.InsertRow(sheet, startRow+1, Project.Current.RoomContainer.Items.Count - maxRows);
            }

            // roomIndex advances only for rooms that pass the filter below, so written rooms sit
            // on consecutive offsets with no gaps for skipped ones.
            int roomIndex = 0;
            // 室毎に処理。
            foreach (var item in Project.Current.RoomContainer.Items.Where(item => item.IsEnabled && item.IsAirCondition))
            {
                // The direct cast throws InvalidCastException if GetLoadValue returns something
                // that does not implement ILoadValue, while the as-cast to RoomLoad yields null
                // instead, which the simple-mode branch tolerates through ?..
                var room = (ILoadValue)item.GetLoadValue();
                var roomLoad = room as RoomLoad;

                // Identity and indoor design conditions are written in every selection mode.
                sheet.SetValue((int)LoadSummaryCellKeys.階, roomIndex, 0, item.Floor.Name);
                sheet.SetValue((int)LoadSummaryCellKeys.室名, roomIndex, 0, item.Name);
                sheet.SetValue((int)LoadSummaryCellKeys.床面積, roomIndex, 0, item.Area);
                sheet.SetValue((int)LoadSummaryCellKeys.冷房_乾球温度, roomIndex, 0, item.IndoorCondition.Summer.DB);
                sheet.SetValue((int)LoadSummaryCellKeys.冷房_比エンタルピー, roomIndex, 0, item.IndoorCondition.Summer.H);
                sheet.SetValue((int)LoadSummaryCellKeys.暖房_乾球温度, roomIndex, 0, item.IndoorCondition.Winter.DB);
                sheet.SetValue((int)LoadSummaryCellKeys.暖房_比エンタルピー, roomIndex, 0, item.IndoorCondition.Winter.H);

                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    // Detailed mode only: sensible and latent indoor cooling at the four times,
                    // plus indoor heating; in 簡易選定モード these cells keep whatever the template
                    // holds.
                    sheet.SetValue((int)LoadSummaryCellKeys.室内負荷_冷房_顕熱_9時, roomIndex, 0, room.IndoorCoolingSHTime.Value9);
                    sheet.SetValue((int)LoadSummaryCellKeys.室内負荷_冷房_顕熱_12時, roomIndex, 0, room.IndoorCoolingSHTime.Value12);
                    sheet.SetValue((int)LoadSummaryCellKeys.室内負荷_冷房_顕熱_14時, roomIndex, 0, room.IndoorCoolingSHTime.Value14);
                    sheet.SetValue((int)LoadSummaryCellKeys.室内負荷_冷房_顕熱_16時, roomIndex, 0, room.IndoorCoolingSHTime.Value16);

                    sheet.SetValue((int)LoadSummaryCellKeys.室内負荷_冷房_潜熱_9時, roomIndex, 0, room.IndoorCoolingLHTime.Value9);
                    sheet.SetValue((int)LoadSummaryCellKeys.室内負荷_冷房_潜熱_12時, roomIndex, 0, room.IndoorCoolingLHTime.Value12);
                    sheet.SetValue((int)LoadSummaryCellKeys.室内負荷_冷房_潜熱_14時, roomIndex, 0, room.IndoorCoolingLHTime.Value14);
                    sheet.SetValue((int)LoadSummaryCellKeys.室内負荷_冷房_潜熱_16時, roomIndex, 0, room.IndoorCoolingLHTime.Value16);

                    sheet.SetValue((int)LoadSummaryCellKeys.室内負荷_暖房, roomIndex, 0, room.IndoorHeating);
                }

                // Outdoor air volume and total heat exchanger efficiencies come from
                // item.Ventilation and are written in both modes.
                sheet.SetValue((int)LoadSummaryCellKeys.外気量, roomIndex, 0, item.Ventilation.NecessaryVentilationVolume);
                sheet.SetValue((int)LoadSummaryCellKeys.全熱交換器効率_冷房, roomIndex, 0, item.Ventilation.CoolingTotalHeatExchangeEfficiency);
                sheet.SetValue((int)LoadSummaryCellKeys.全熱交換器効率_暖房, roomIndex, 0, item.Ventilation.HeatingTotalHeatExchangeEfficiency);

                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    // Outdoor air loads are written in detailed mode only, like the indoor loads
                    // above.
                    sheet.SetValue((int)LoadSummaryCellKeys.外気負荷_冷房_9時, roomIndex, 0, room.OutdoorAirCoolingTime.Value9);
                    sheet.SetValue((int)LoadSummaryCellKeys.外気負荷_冷房_12時, roomIndex, 0, room.OutdoorAirCoolingTime.Value12);
                    sheet.SetValue((int)LoadSummaryCellKeys.外気負荷_冷房_14時, roomIndex, 0, room.OutdoorAirCoolingTime.Value14);
                    sheet.SetValue((int)LoadSummaryCellKeys.外気負荷_冷房_16時, roomIndex, 0, room.OutdoorAirCoolingTime.Value16);

                    sheet.SetValue((int)LoadSummaryCellKeys.外気負荷_暖房, roomIndex, 0, room.OutdoorAirHeating);
                }

                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    // Detailed mode writes a separate total for each time.
                    sheet.SetValue((int)LoadSummaryCellKeys.負荷合計_冷房_9時, roomIndex, 0, room.TotalCoolingTime.Value9);
                    sheet.SetValue((int)LoadSummaryCellKeys.負荷合計_冷房_12時, roomIndex, 0, room.TotalCoolingTime.Value12);
                    sheet.SetValue((int)LoadSummaryCellKeys.負荷合計_冷房_14時, roomIndex, 0, room.TotalCoolingTime.Value14);
                    sheet.SetValue((int)LoadSummaryCellKeys.負荷合計_冷房_16時, roomIndex, 0, room.TotalCoolingTime.Value16);
                    sheet.SetValue((int)LoadSummaryCellKeys.負荷合計_暖房, roomIndex, 0, room.TotalHeating);
                }
                else
                {
                    // 負荷集計表。
                    sheet.SetValue((int)LoadSummaryCellKeys.負荷合計_冷房_9時, roomIndex, 0, roomLoad?.SimpleTotalCooling);
                    // Simple mode has a single cooling total, so SimpleTotalCooling is repeated
                    // into all four time columns; if the load value is not a RoomLoad, null is
                    // passed for these and for heating.
                    sheet.SetValue((int)LoadSummaryCellKeys.負荷合計_冷房_12時, roomIndex, 0, roomLoad?.SimpleTotalCooling);
                    sheet.SetValue((int)LoadSummaryCellKeys.負荷合計_冷房_14時, roomIndex, 0, roomLoad?.SimpleTotalCooling);
                    sheet.SetValue((int)LoadSummaryCellKeys.負荷合計_冷房_16時, roomIndex, 0, roomLoad?.SimpleTotalCooling);
                    sheet.SetValue((int)LoadSummaryCellKeys.負荷合計_暖房, roomIndex, 0, roomLoad?.SimpleTotalHeating);
                }

                roomIndex++;
            }

            // Always reports success; this method signals no failure.
            return true;
        }
    }
}
