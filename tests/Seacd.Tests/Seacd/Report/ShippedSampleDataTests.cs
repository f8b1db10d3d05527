using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belnedex.DrawingObjects;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using NPOI.XSSF.UserModel;
using Seacd.Tests.Seacd.AirConditioning;
using Seacd.Tests.Seacd.Logic;
using Xunit;

namespace Seacd.Tests.Seacd.Report
{
    /// <summary>
    /// The shipped data as the air-conditioning and user-appliance jobs read it: the appliance-table column
    /// masters (the project's default columns, AppTableColumn.xlsx), the model items of the sample catalogue's
    /// package units and its figures. Reports are written by their commands where the save dialog puts them
    /// (Root's file folder) and read back, the Excel ones with NPOI, the CAD one with the program's DXF reader.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class ShippedSampleDataTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "seacd-shipped-" + Guid.NewGuid().ToString("N"));
        private readonly string oldDir = Root.FileAccessDirPath;

        public ShippedSampleDataTests()
        {
            Directory.CreateDirectory(dir);
            Root.FileAccessDirPath = dir;
        }

        public void Dispose()
        {
            Root.FileAccessDirPath = oldDir;
            Directory.Delete(dir, true);
        }

        /// <summary>The first sheet's non-empty rows, each as its first <paramref name="columns"/> cell texts.</summary>
        private List<string[]> ReadRows(string fileName, int columns)
        {
            XSSFWorkbook book;
            using (var stream = File.OpenRead(Path.Combine(dir, fileName)))
            {
                book = new XSSFWorkbook(stream);
            }
            var sheet = book.GetSheetAt(0);
            return Enumerable.Range(0, sheet.LastRowNum + 1)
                .Select(r => Enumerable.Range(0, columns).Select(c => sheet.GetRow(r)?.GetCell(c)?.ToString() ?? "").ToArray())
                .Where(row => row.Any(text => text.Length > 0)).ToList();
        }

        /// <summary>One package system (PO-140 with its set's two PI-80) on the office and the meeting room.</summary>
        private static AcProject PackageProject()
        {
            var ac = new AcProject().WithSystem();
            ac.Project.BuildingInfo.Subject = "試験ビル";
            Assert.Equal(new object[] { "PO-140", "PI-80", 2m }, new object[] { ac.Outdoor.Spec.Key, ac.Indoor.Spec.Key, ac.Indoor.Count });
            return ac;
        }

        [Fact]
        public void AcAppTableExcel_WritesEachUnitsNumberModelAndCount()
        {
            using (PackageProject())
            {
                ReportCommands.AcAppTableExcel.Execute(null);

                var rows = ReadRows("試験ビル 空調機器表.xlsx", 4);
                Assert.Equal("空調機器表", rows[0][0]);
                int header = rows.FindIndex(row => row[0] == "機器番号");
                Assert.Equal(new[] { "機器番号", "形式", "冷房能力", "台数" }, rows[header]);
                Assert.Equal(new[] { "", "", "kW", "台" }, rows[header + 1]);
                // The outdoor unit, then the indoor units of its zone: number, model, cooling capacity (a package
                // set's is its outdoor unit's), units.
                Assert.Equal(new[] { "AC-1", "PO-140", "14", "1" }, rows[header + 2]);
                Assert.Equal(new[] { "AC-1-1", "PI-80", "", "2" }, rows[header + 3]);
            }
        }

        [Fact]
        public void AcAppTableCad_WritesThePreviewsPageWithNumberModelAndCount()
        {
            using (var ac = PackageProject())
            {
                var project = ac.Project;
                int oldFilter = Root.ReportOutputedCadExtensionFilterIndex;
                try
                {
                    // The CAD preview's 空調機器表 tab, as CadOutputPreView.RefreshViewModel makes its pages.
                    var layout = typeof(AppTableBase).Assembly.GetType("Belnedex.Seacd.Logic.AcAppTableCadLayout", true);
                    var made = (IList<DrawingPageInfo>)layout.GetMethod("CreatePage").Invoke(null, new object[] { project.BuildingInfo.PaperSizeType, project.ViewCache.AcLayoutPageRoot });
                    foreach (var info in made)
                    {
                        project.ViewCache.AcAppTableCadLayoutPageInfos.Add(info);
                    }
                    var page = Assert.Single(project.ViewCache.AcAppTableCadLayoutPageInfos).Page;

                    // Its command writes the page as DXF (chosen last time).
                    Root.ReportOutputedCadExtensionFilterIndex = 2;
                    ReportCommands.AcAppTableCad.Execute(null);
                    var read = DxfConverter.CreateDxfShapePage(Assert.Single(Directory.GetFiles(dir, "*.dxf")), new SdoRoot());
                    var texts = read.Shapes.Cast<SdoShape>().OfType<SdoTextShape>().Select(text => text.Text).ToList();
                    Assert.Equal(page.Shapes.Cast<SdoShape>().OfType<SdoTextShape>().Select(text => text.Text), texts);
                    // The two unit rows: number, model, cooling capacity (kW, to three places; "-" for none), units.
                    int row = texts.IndexOf("AC-1");
                    Assert.Equal(new[] { "AC-1", "PO-140", "14.0", "1", "AC-1-1", "PI-80", "-", "2" }, texts.Skip(row).Take(8));
                }
                finally
                {
                    Root.ReportOutputedCadExtensionFilterIndex = oldFilter;
                }
            }
        }

        [Fact]
        public void AppSummaryTableExcel_KeepsTwoPackageModelsApart()
        {
            using (var ac = new AcProject())
            {
                ac.Project.BuildingInfo.Subject = "試験ビル";
                // Two package systems, one room each: PO-45 for the meeting room (20 ㎡), PO-80 for a hall of 40 ㎡.
                var hall = ac.AddRoom(ac.Office.Floor, "ホール", 40m);
                ac.Project.Update();
                ac.CreateSystem();
                ac.WithRoomsAndIndoorUnit(ac.Meeting);
                var first = ac.Outdoor;
                ac.CreateSystem();
                ac.WithRoomsAndIndoorUnit(hall);
                Assert.Equal(new[] { "PO-45", "PO-80" }, new[] { first.Spec.Key, ac.Outdoor.Spec.Key });

                ReportCommands.AppSummaryTableExcel.Execute(null);

                // A row per model: class, maker, the indoor unit's name, the 50 Hz package model, units.
                var rows = ReadRows("試験ビル 機器集計表.xlsx", 5).Where(row => row[1] == "見本空調").ToList();
                Assert.Equal(new[]
                {
                    "パッケージ 見本空調 天井4方向カセット形 PO-45 1",
                    " 見本空調 天井4方向カセット形 PO-80 1",
                }, rows.Select(row => string.Join(" ", row)));
            }
        }

        [Fact]
        public void AppTableOption_EditsTheSetItsGridShowsAfterAMoveOrADelete()
        {
            using (new AcProject())
            {
                // As ViewCommands.AppTableOption opens it, then 新規 three times: 出力セット 1 to 3 after the default set.
                var vm = new AppTableOptionViewModel(false, MasterData.Current.ApplianceTableCustomContainer.DeepClone<ApplianceTableCustomContainer>(),
                    Belnedex.Seacd.Model.Project.Current.ApplianceTableCustom.DeepClone<ApplianceTableCustom>());
                for (int i = 0; i < 3; i++)
                {
                    vm.NewCommand.Execute(null);
                }
                Func<ApplianceTableCustom> shown = () => vm.ItemGrid.GetRowItem(vm.ItemGrid.ActiveRow).ModelItem;
                vm.UpCommand.Execute(null);
                Assert.Equal(new[] { "出力セット 3", "出力セット 3" }, new[] { shown().Name, vm.SelectetItem.Name });
                vm.DownCommand.Execute(null);
                Assert.Same(shown(), vm.SelectetItem);

                // 出力セット 1 deleted: its row shows 出力セット 2, which the HEX box then sets.
                vm.ItemGrid.ActiveRow = vm.ItemGrid.RowItems.IndexOf(vm.ItemGrid.RowItems.Single(row => row.ModelItem.Name == "出力セット 1"));
                vm.DeleteCommand.Execute(null);
                vm.IsHEXOutputFormatTypeToVAcAppTable = true;
                Assert.Equal(new[] { "出力セット 2 換気機器表に表示", "出力セット 3 空調機器表に表示" },
                    vm.MasterCustomContainer.Items.Select(set => set.Name + " " + set.HEXOutputFormatType));
            }
        }

        [Fact]
        public void UserVApplianceView_GivesANewTypeTheCataloguesFanFigure()
        {
            using (var eqData = ShippedEqData.Use())
            {
                // As MasterDataCommands.UserVApplianceView opens it: a catalogue and a type added to the tree.
                var view = new UserVApplianceViewModel();
                view.AddExecuted();
                view.AddExecuted();

                var figure = view.SelectedItem.SelectionInfo;
                Assert.Equal("換気扇.png", view.SelectedItem.ImageFileName);
                Assert.Equal(Path.Combine(eqData.Data.MakerContainer.FigureDirPath, "換気扇.dxf"), figure.DxfFilePathV);
                // The placeholder image and DXF, read as the drawings read them.
                Assert.Equal(new System.Drawing.Size(64, 64), figure.FigureImage.Size);
                Assert.NotNull(figure.FigureGroupShapeV);
            }
        }
    }
}
