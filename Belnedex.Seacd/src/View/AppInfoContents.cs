/*
 * Builds the hover text for an appliance on a drawing, with one label-and-value line for each item
 * that has a value, joined by newlines. Lines are added only when their value exists, so an
 * appliance with nothing set gives an empty string.
 */
using System.Collections.Generic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 図面の機器にマウスを置いたときに表示する機器情報
    /// </summary>
    public static class AppInfoContents
    {
        /// <summary>
        /// 機器の番号・メーカー・機種・台数・能力と、換気機器ならつながる室を、1項目1行の文字にします。
        /// </summary>
        public static string GetToolTipContent(Project project, ApplianceInfo applianceInfo)
        {
            var lines = new List<string>();
            if (!string.IsNullOrEmpty(applianceInfo.Number))
            {
                lines.Add("機器番号: " + applianceInfo.Number);
            }
            string makerTitle = applianceInfo.SelectionInfo?.MakerTitle;
            if (!string.IsNullOrEmpty(makerTitle))
            {
                lines.Add("メーカー: " + makerTitle);
            }
            var spec = applianceInfo.Spec;
            if (spec != null)
            {
                lines.Add("機種: " + spec.Key);
                if (spec.CoolingCapacity.HasValue)
                {
                    // The format 0.## shows at most two decimals and drops trailing zeros: 5.60
                    // prints as 5.6, and 4.0 prints as 4.
                    lines.Add("冷房能力: " + spec.CoolingCapacity.Value.ToString("0.##") + " kW");
                }
                if (spec.HeatingCapacity.HasValue)
                {
                    lines.Add("暖房能力: " + spec.HeatingCapacity.Value.ToString("0.##") + " kW");
                }
            }
            if (applianceInfo.Count.HasValue)
            {
                lines.Add("台数: " + applianceInfo.Count.Value.ToString("0.##"));
            }
            // Room names are looked up from the project only when the appliance carries a
            // VSystemUid, and an empty result adds no line.
            if (applianceInfo.VSystemUid.HasValue)
            {
                string roomNames = VSystem.GetSystemLinkRoomName(project, applianceInfo.VSystemUid.Value);
                if (!string.IsNullOrEmpty(roomNames))
                {
                    lines.Add("室: " + roomNames);
                }
            }
            // Lines are joined with \n rather than Environment.NewLine, so the break character is
            // the same everywhere.
            return string.Join("\n", lines);
        }
    }
}
