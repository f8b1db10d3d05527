using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using GrapeCity.Windows.SpreadGrid;
using NPOI.XSSF.UserModel;
using Seacd.Tests.Seacd.Logic;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Command
{
    /// <summary>
    /// Jobs as a new user meets them: the ribbon's load-calculation export, one button per edition with the
    /// edition as its parameter (ExportCommands.AlmExport); the version window's text (AppCommands.VersionInfo's
    /// view model, which reads the program's copyright); the master appliance list of the test ribbon
    /// (TestCommands.MasterAppDataExport, which fills Report/マスターデータ機器一覧表Template.xlsx: sheet 集計表
    /// with #0 title, #1-#5 a record row, sheet 機器数 with #0 title, #1-#9 a record row, #999 the last template
    /// row of each); paste into the room group grid through EditGridControl's paste, which reads the clipboard text.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class MenuCommandTests
    {
        [Fact]
        public void AlmExport_IsOfferedByTheButtonOfTheProjectsEdition()
        {
            var previousRoot = Root.Current;
            try
            {
                Root.Current = new Root();
                ShippedMasterData.Use();
                var project = new Belnedex.Seacd.Model.Project();
                Belnedex.Seacd.Model.Project.Current = project;
                project.BuildingInfo.SelectionMode = ModelConstants.SelectionModes.詳細選定モード;
                project.BuildingInfo.StabroNumber = ModelConstants.StabroNumbers.令和06年版;

                // The parameters of the two buttons, and none.
                Assert.True(ExportCommands.AlmExport.CanExecute("令和06年版"));
                Assert.False(ExportCommands.AlmExport.CanExecute("令和03年版"));
                Assert.False(ExportCommands.AlmExport.CanExecute(null));
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
                Root.Current = previousRoot;
            }
        }

        [Fact]
        public void VersionInfo_ShowsTheTitleVersionAndCopyright()
        {
            // The licence manager as the start makes it (LoadLicense); it holds no licence here.
            var property = typeof(Root).GetProperty(nameof(Root.LicenseManager));
            var previous = Root.LicenseManager;
            property.SetValue(null, typeof(Root).GetMethod("LoadLicense", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            try
            {
                var text = new VersionInfoViewModel().VersioinInfo.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

                Assert.StartsWith(Root.Title + " ", text[0]);
                Assert.Equal("Version " + Root.ProgramVersion, text[1]);
                Assert.Equal("Copyright © Belnedex System Planning", text[3]);
            }
            finally
            {
                property.SetValue(null, previous);
            }
        }

        [Fact]
        public void MasterAppDataExport_WritesTheCountsAndTheAppliancesOfEachCatalogue()
        {
            string dir = Path.Combine(Path.GetTempPath(), "seacd-master-list-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string previousDir = Root.FileAccessDirPath;
            var messages = new TraceMessages();
            try
            {
                using (ShippedEqData.Use())
                {
                    Root.FileAccessDirPath = dir;
                    Trace.Listeners.Add(messages);
                    TestCommands.MasterAppDataExport.Execute(null);
                }
                Assert.Equal("帳票出力: 出力したファイルを開きますか?\n", messages.Text);

                XSSFWorkbook book;
                var version = Root.ProgramVersion;
                using (var stream = File.OpenRead(Path.Combine(dir, $"マスターデータ機器一覧表_{version.Major}_{version.Minor}_{version.Build}.xlsx")))
                {
                    book = new XSSFWorkbook(stream);
                }
                Func<string, int, int, string> cell = (sheet, row, col) => book.GetSheet(sheet).GetRow(row)?.GetCell(col)?.ToString() ?? "";

                Assert.Equal(new[] { "空調機器搭載数", "換気機器搭載数", "見本空調 空調", "見本空調 換気" },
                    Enumerable.Range(0, book.NumberOfSheets).Select(book.GetSheetName));
                // The counts per catalogue: the sample catalogue's four exhaust fans, then the total.
                Assert.Equal(new[] { "換気機器搭載数", "見本空調", "天井換気扇", "2024年4月", "4", "4", "合計", "4" },
                    new[] { cell("換気機器搭載数", 0, 0), cell("換気機器搭載数", 3, 0), cell("換気機器搭載数", 3, 1), cell("換気機器搭載数", 3, 2),
                            cell("換気機器搭載数", 3, 3), cell("換気機器搭載数", 3, 4), cell("換気機器搭載数", 5, 1), cell("換気機器搭載数", 5, 3) });
                // The appliances of each catalogue: its group with kind and category, then the total.
                Assert.Equal(new[] { "見本空調 換気", "天井換気扇", "ダクト用", "排気", "天井扇(排気)", "4", "合計", "4" },
                    new[] { cell("見本空調 換気", 0, 0), cell("見本空調 換気", 3, 0), cell("見本空調 換気", 3, 2), cell("見本空調 換気", 3, 3),
                            cell("見本空調 換気", 3, 4), cell("見本空調 換気", 3, 7), cell("見本空調 換気", 5, 2), cell("見本空調 換気", 5, 7) });
                Assert.Equal("パッケージエアコン", cell("見本空調 空調", 3, 0));
            }
            finally
            {
                Trace.Listeners.Remove(messages);
                Root.FileAccessDirPath = previousDir;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Paste_IntoTheRoomGroupGrid_AddsTheGroupsNamedOnTheClipboard()
        {
            var previousRoot = Root.Current;
            Root.Current = new Root();
            ShippedMasterData.Use();
            var project = new Belnedex.Seacd.Model.Project();
            Belnedex.Seacd.Model.Project.Current = project;
            try
            {
                // As ViewCommands.RoomGroup opens the dialog and RoomGroupView.this_Loaded joins its grid (its paste is EditGridControl's).
                var vm = new RoomGroupViewModel(MasterData.Current, project, project.RoomGroupContainer, false, project.BuildingInfo.StabroNumber);
                var grid = new GcSpreadGrid { RowCount = vm.RoomGroupsGrid.MaxRoomGroupGridCount, ColumnCount = Enum.GetValues(typeof(RoomGroupViewModel.RoomGroupGrid.Cols)).Length };
                var gridControl = new EditGridControl<RoomGroupViewModel.RoomGroupRowItem>(grid, vm.RoomGroupsGrid, true);
                gridControl.AddEventHandler();
                gridControl.UpdateGrid(null);
                gridControl.LoadSetting();
                gridControl.AddCommandBindings();
                Keyboard.Focus(grid);

                Clipboard.SetText("事務室\r\n会議室\r\n");
                EditCommands.Paste.Execute(null);

                Assert.Equal(new[] { "事務室", "会議室" }, vm.RoomGroupsGrid.RowItems.Select(item => item.Name));
                Assert.Equal(new object[] { "事務室", "会議室" }, new[] { grid.Cells[0, 0].Value, grid.Cells[1, 0].Value });
                Assert.Equal("セル貼り付け", project.DoRecordServer.UndoRecorders.Last().Name);
            }
            finally
            {
                Keyboard.ClearFocus();
                Clipboard.Clear();
                Belnedex.Seacd.Model.Project.Current = null;
                Root.Current = previousRoot;
            }
        }
    }
}
