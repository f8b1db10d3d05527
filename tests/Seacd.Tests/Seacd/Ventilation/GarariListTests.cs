using System;
using System.IO;
using System.Linq;
using Belnedex.ExBook.EC;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
    /// <summary>
    /// The garari (louvre) list of the airflow drawing (VAirflowGarariListGridViewModel): the openings that the
    /// airflow auto-creation makes (VAirflowContainer.CreateDefaultData, as VentilationCommands.VAirflowAutoCreate
    /// runs it once confirmed) carry the volume that Project.Update lets flow through the drawing, and each row
    /// sizes its louvre from that volume, the face velocity and the free-area ratio the user edits. The Excel
    /// garari list (ReportCommands.GarariListExcel) writes them room by room, as ExcelReportTests reads a report.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class GarariListTests
    {
        private static string Row(VAirflowAppSettingViewModel.VAirflowGarariInfo row)
        {
            return $"{row.AppNumber} {row.AirVolume} {row.AirVolumePerUnit} {row.WindSpeed} {row.OpeningRatio} {row.OpeningArea}";
        }

        /// <summary>
        /// 事務室 (500 m³/h) with a supply fan, 倉庫 (300 m³/h) with an exhaust fan, and the airflow drawing the
        /// auto-creation makes for them.
        /// </summary>
        private static Belnedex.Seacd.Model.Project NewDrawing()
        {
            var project = VentilationDesignTests.NewProject();
            var design = new VDesignViewModel();
            design.ItemGrid.RowItems[0].AppType = "給気ファン";
            design.ItemGrid.RowItems[1].AppType = "排気ファン";
            project.Update();
            VAirflowContainer.CreateDefaultData(project);
            project.Update();
            return project;
        }

        [Fact]
        public void AutoCreate_GivesEachNodeOneSetOfJunctionsOnEveryFloor()
        {
            try
            {
                var project = VentilationDesignTests.NewProject();
                var floor = Floor.CreateFloor("2F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);
                VentilationDesignTests.AddRoom(project, floor, "会議室", 200m);
                project.Update();
                VAirflowContainer.CreateDefaultData(project);

                // A sheet a floor; a room has 16 junctions (5 on its top and bottom edges, 3 on each side), also on 1F.
                var cont = project.VAirflowContainer;
                Assert.Equal(2, cont.Sheets.Count);
                Assert.All(cont.Nodes, node => Assert.Equal(node.NodeType == VAirflowNode.NodeTypes.室 ? 16 : 12, cont.Junctions.Count(j => j.NodeUid == node.Uid)));
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }

        [Fact]
        public void GarariListExcel_WritesEachRoomsLouvres()
        {
            string dir = Path.Combine(Path.GetTempPath(), "seacd-garari-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string oldDir = Root.FileAccessDirPath;
            try
            {
                var project = NewDrawing();
                project.BuildingInfo.Subject = "試験ビル";
                Root.FileAccessDirPath = dir;
                new VAirflowGarariListGridViewModel().VAirflowGarariListsGrid.RowItems[0].Width = 300m;
                ReportCommands.GarariListExcel.Execute(null);

                var template = new ExBook();
                template.Open(Path.Combine(ReportCommands.reportTemplateDirPath, "ガラリリストTemplate.xlsx"));
                var marks = template.Sheets[0];
                XSSFWorkbook book;
                using (var stream = File.OpenRead(Path.Combine(dir, "試験ビル ガラリリスト.xlsx")))
                {
                    book = new XSSFWorkbook(stream);
                }
                var sheet = book.GetSheetAt(0);
                Func<int, string> row = i => string.Join("|", Enumerable.Range(0, 12).Select(col => sheet.GetRow(marks.GetRow(2) + i)?.GetCell(marks.GetCol(2) + col)?.ToString()));
                // Room by room, supply louvres before exhaust ones, the floor and room on the room's first row:
                // number, volume, width, height, actual area, count, volume a louvre, velocity, ratio, free area.
                // 事務室's supply louvre 300 mm wide: 70000 mm² / 300 = 233.3 → 240 high, 0.072 → 0.07 m².
                Assert.Equal(new[]
                {
                    "1F|事務室|OAG-1-1|500|300|240|0.07|1|500|3|0.7|0.07",
                    "||EAG-1-1|500||||1|500|4|0.7|0.05",
                    "1F|倉庫|OAG-1-2|300||||1|300|3|0.7|0.04",
                    "||EAG-1-2|300||||1|300|4|0.7|0.03",
                    "|||||||||||",
                }, Enumerable.Range(0, 5).Select(row));
            }
            finally
            {
                Root.FileAccessDirPath = oldDir;
                Belnedex.Seacd.Model.Project.Current = null;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void GarariSetting_Ok_KeepsTheTypeChosenInTheDialog()
        {
            try
            {
                var project = NewDrawing();
                // 事務室's supply louvre made an exhaust one in its setting dialog, then OK.
                var garari = new VAirflowGarariListGridViewModel().VAirflowGarariListsGrid.RowItems[0].Garari;
                var node = project.VAirflowContainer.Nodes.Single(n => n.GarariUid == garari.Uid);
                var vm = new VAirflowAppSettingViewModel(project, node);
                vm.SelectedGarariType = Garari.GarariTypes.排気用ガラリ;
                vm.OkCommand.Execute(null);
                Assert.Equal(Garari.GarariTypes.排気用ガラリ, project.VContainer.Gararis.TryItem(garari.Uid).GarariType);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }

        [Fact]
        public void GarariList_SizesEachLouvreFromTheVolumeThatFlowsThroughIt()
        {
            try
            {
                var project = NewDrawing();
                var vm = new VAirflowGarariListGridViewModel();
                // Supply louvres (3.0 m/s) before exhaust ones (4.0 m/s), numbered per floor; 事務室 (500) has a
                // supply fan and an exhaust opening, 倉庫 (300) an exhaust fan and a supply opening.
                // Free area = volume / (3600 × velocity × 0.70): 500/7560 = 0.066 → 0.07, 300/7560 → 0.04,
                // 500/10080 → 0.05, 300/10080 → 0.03.
                Assert.Equal(new[]
                {
                    "OAG-1-1 500 500 3.0 0.70 0.07",
                    "OAG-1-2 300 300 3.0 0.70 0.04",
                    "EAG-1-1 500 500 4.0 0.70 0.05",
                    "EAG-1-2 300 300 4.0 0.70 0.03",
                }, vm.VAirflowGarariListsGrid.RowItems.Select(Row));

                // Two louvres of 250; 2.55 m/s is cut to 2.5 and a ratio of 0.355 to 0.35: 250 / 3150 = 0.079 → 0.08 m².
                var row = vm.VAirflowGarariListsGrid.RowItems[0];
                row.UnitCount = 2m;
                row.WindSpeed = 2.55m;
                row.OpeningRatio = 0.355m;
                Assert.Equal("OAG-1-1 500 250 2.5 0.35 0.08", Row(row));
                // A width proposes the height for that area: 80000 mm² / 300 = 266.7 → 270; actual area 0.081 → 0.08.
                row.Width = 300m;
                Assert.Equal(new decimal?[] { 270m, 0.08m }, new[] { row.Height, row.Garari.Area });

                // A typed volume outlives the recalculation; the drawn volume follows the room (500 → 600).
                row.IsAirVolumeInput = true;
                row.AirVolume = 900m;
                project.RoomContainer.Items[0].Ventilation.DesigningVentilationVolume = 600m;
                project.Update();
                Assert.Equal(new decimal?[] { 900m, 600m }, new[] { row.AirVolume, row.Garari.AirVolumeByFlowing });
                Assert.Equal(600m, vm.VAirflowGarariListsGrid.RowItems[2].AirVolume);
                // Back to the drawn volume when the direct input is turned off.
                row.IsAirVolumeInput = false;
                Assert.Equal(600m, row.AirVolume);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }
    }
}
