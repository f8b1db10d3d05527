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
