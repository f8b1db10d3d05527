using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Report
{
    /// <summary>
    /// The PDF room-load summary as its command runs it (ReportCommands.LoadSummaryPdf → GenerateSummaryReportBase
    /// → LoadSummaryReport → OutputPdf): the template filled through ExBook, saved to a temporary book and turned
    /// into a PDF by Aspose.Cells' Workbook, where the save dialog puts it. The PDF's text lines are read back.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class PdfReportTests
    {
        /// <summary>The text lines the PDF shows: each "&lt;hex&gt; Tj" of its content streams, as UCS-2.</summary>
        private static string[] PdfLines(string path)
        {
            string pdf = Encoding.ASCII.GetString(File.ReadAllBytes(path));
            return Regex.Matches(pdf, "<([0-9A-F]*)> Tj").Cast<Match>()
                .Select(m => new string(Enumerable.Range(0, m.Groups[1].Value.Length / 4)
                    .Select(i => (char)Convert.ToInt32(m.Groups[1].Value.Substring(i * 4, 4), 16)).ToArray()))
                .ToArray();
        }

        [Fact]
        public void LoadSummaryPdf_WritesAPdfWithTheProjectsRooms()
        {
            string dir = Path.Combine(Path.GetTempPath(), "seacd-pdf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string oldDir = Root.FileAccessDirPath;
            var messages = new TraceMessages();
            System.Diagnostics.Trace.Listeners.Add(messages);
            try
            {
                ShippedMasterData.Use();
                var project = new Belnedex.Seacd.Model.Project();
                Belnedex.Seacd.Model.Project.Current = project;
                project.BuildingInfo.Subject = "試験ビル";
                project.BuildingInfo.SelectionMode = ModelConstants.SelectionModes.簡易選定モード;
                ProjectFileLogic.conditionUpdating(project);
                var floor = Floor.CreateFloor("3F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);
                var room = Room.CreateRoom(0);
                room.Name = "応接室";
                room.FloorUid = floor.Uid;
                room.IsAirCondition = true;
                room.Area = 16m;
                room.LoadValue.SimpleUnitCooling = 200m;
                room.LoadValue.SimpleUnitHeating = 50m;
                project.RoomContainer.Items.Add(room);
                project.Update();
                Root.FileAccessDirPath = dir;

                // PDF output needs no edition, only rooms.
                Assert.True(ReportCommands.LoadSummaryPdf.CanExecute(null));
                ReportCommands.LoadSummaryPdf.Execute(null);

                string pdf = Path.Combine(dir, "試験ビル 室負荷集計表.pdf");
                Assert.StartsWith("%PDF-", File.ReadAllText(pdf));
                string[] lines = PdfLines(pdf);
                Assert.Equal("室負荷集計表", lines[0]);
                // The room's row: floor, name, area, the simple cooling load 200 × 16 = 3200 at 9, 12, 14
                // and 16 o'clock, and the heating load 50 × 16 = 800.
                Assert.Contains("3F  応接室  16  3200  3200  3200  3200  800", lines);
                // The outdoor dry bulbs from the project's outdoor condition.
                var outdoor = project.BuildingInfo.OutdoorCondition;
                string dryBulbs = Assert.Single(lines, line => line.StartsWith("乾球温度"));
                Assert.EndsWith("  " + string.Join("  ", new[] { outdoor.Cooling9.DB, outdoor.Cooling12.DB, outdoor.Cooling14.DB, outdoor.Cooling16.DB, outdoor.Heating.DB }.Select(v => ((double)v).ToString(System.Globalization.CultureInfo.InvariantCulture))), dryBulbs);
                // Then the program asks whether to open it; the user declines.
                Assert.Contains("帳票出力: 出力したファイルを開きますか?", messages.Text);
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(messages);
                Root.FileAccessDirPath = oldDir;
                Belnedex.Seacd.Model.Project.Current = null;
                Directory.Delete(dir, true);
            }
        }
    }
}
