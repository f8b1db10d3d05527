// Stand-in for the selection list and navigation commands of GrapeCity.Windows.SpreadGrid.GcSpreadGrid (SPREAD for WPF).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

namespace GrapeCity.Windows.SpreadGrid
{
    /// <summary>The grid's selected ranges; Clear empties the selection and raises SelectionChanged.</summary>
    public class SelectedItemCollection : IEnumerable<CellRange>
    {
        private readonly GcSpreadGrid grid;

        internal SelectedItemCollection(GcSpreadGrid grid)
        {
            this.grid = grid;
        }

        public int Count => this.grid.SelectedRanges.Count;

        public void Clear()
        {
            this.grid.ClearSelection();
        }

        public IEnumerator<CellRange> GetEnumerator() => this.grid.SelectedRanges.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }

    public class SpreadNavigationCommands
    {
        internal SpreadNavigationCommands(GcSpreadGrid grid)
        {
            this.MoveToFirst = new MoveToFirstCommand(grid);
        }

        /// <summary>Makes the top left cell the active cell, when the grid has any cell.</summary>
        public ICommand MoveToFirst { get; }

        private sealed class MoveToFirstCommand : ICommand
        {
            private readonly GcSpreadGrid grid;

            public MoveToFirstCommand(GcSpreadGrid grid)
            {
                this.grid = grid;
            }

            public event EventHandler CanExecuteChanged
            {
                add => CommandManager.RequerySuggested += value;
                remove => CommandManager.RequerySuggested -= value;
            }

            public bool CanExecute(object parameter) => this.grid.RowCount > 0 && this.grid.ColumnCount > 0;

            public void Execute(object parameter)
            {
                if (this.CanExecute(parameter))
                {
                    this.grid.ActiveCellPosition = new CellPosition(0, 0);
                }
            }
        }
    }
}
