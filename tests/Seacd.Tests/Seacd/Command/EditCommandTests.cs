using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using GrapeCity.Windows.SpreadGrid;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Command
{
    /// <summary>
    /// When the edit commands of the main window's ribbon are available (ICommand.CanExecute, as the
    /// ribbon asks them): undo and redo from the open project's record history; cut, copy, paste,
    /// clear, table copy and select-all from the bindings that EditGridControl gives the focused grid
    /// (here the building view's indoor condition grid, built as BuildingInfoView does it).
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class EditCommandTests
    {
        private static string Available(params string[] names)
        {
            return string.Join(" ", names.Where(name => ((ICommand)typeof(EditCommands).GetProperty(name).GetValue(null)).CanExecute(null)));
        }

        [Fact]
        public void UndoAndRedo_FollowTheProjectsRecordHistory()
        {
            Belnedex.Seacd.Model.Project.Current = null;
            Assert.Equal("", Available("Undo", "Redo"));
            ShippedMasterData.Use();
            var project = new Belnedex.Seacd.Model.Project();
            Belnedex.Seacd.Model.Project.Current = project;
            try
            {
                Assert.Equal("", Available("Undo", "Redo"));

                // An edit recorded as the grids record theirs.
                var operation = new RecordGridOperation();
                operation.StartRecord("セル編集");
                project.BuildingInfo.Subject = "試験ビル";
                operation.StopRecord(true);
                Assert.Equal("Undo", Available("Undo", "Redo"));

                // Nothing can be undone while an edit is being recorded; a failed edit is put back and leaves no record.
                string name = project.BuildingInfo.Name;
                operation.StartRecord("セル編集");
                project.BuildingInfo.Name = "本館";
                Assert.Equal("", Available("Undo", "Redo"));
                operation.StopRecord(false);
                Assert.Equal(name, project.BuildingInfo.Name);
                Assert.Equal("Undo", Available("Undo", "Redo"));

                project.DoRecordServer.UndoExecute();
                Assert.NotEqual("試験ビル", project.BuildingInfo.Subject);
                Assert.Equal("Redo", Available("Undo", "Redo"));
                project.DoRecordServer.RedoExecute();
                Assert.Equal("試験ビル", project.BuildingInfo.Subject);
                Assert.Equal("Undo", Available("Undo", "Redo"));
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }

        [Fact]
        public void GridCommands_FollowTheFocusedGridsSelectionAndTheClipboard()
        {
            ShippedMasterData.Use();
            Belnedex.Seacd.Model.Project.Current = new Belnedex.Seacd.Model.Project();
            try
            {
                // As BuildingInfoView.this_Loaded (the XAML gives the grid one row of five columns).
                var vm = new BuildingInfoViewModel();
                var grid = new GcSpreadGrid { RowCount = 1, ColumnCount = 5 };
                var gridControl = new EditGridControl<BuildingInfoViewModel.IndoorCondition>(grid, vm.IndoorConditionGrid, true);
                gridControl.AddEventHandler();
                gridControl.LoadSetting(GridControlBase.EnterDirections.Right);
                gridControl.AddCommandBindings();
                string[] names = { "Cut", "Copy", "Paste", "Clear", "CopyGrid", "SelectAll", "Insert", "Delete" };
                Clipboard.Clear();

                // Without focus no binding is on the route.
                Assert.Equal("", Available(names));

                // The first cell is active and selected. The indoor grid offers no row insertion or deletion.
                Keyboard.Focus(grid);
                Assert.Equal("Cut Copy Clear CopyGrid SelectAll", Available(names));

                // No selection: nothing to cut, copy or clear. Paste needs text on the clipboard and an active cell.
                grid.SelectedItems.Clear();
                Assert.Equal("CopyGrid SelectAll", Available(names));
                Clipboard.SetText("26.0\t50.0");
                Assert.Equal("Paste CopyGrid SelectAll", Available(names));
                grid.ActiveCellPosition = CellPosition.Empty;
                Assert.Equal("CopyGrid SelectAll", Available(names));
            }
            finally
            {
                Keyboard.ClearFocus();
                Clipboard.Clear();
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }
    }
}
