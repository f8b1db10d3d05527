// Stand-in for the edit commands of GrapeCity.Windows.SpreadGrid.GcSpreadGrid (SPREAD for WPF): copy, paste and clear of the selected cells through the clipboard as tab-separated text.
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace GrapeCity.Windows.SpreadGrid
{
    public class SpreadEditCommands
    {
        private readonly GcSpreadGrid grid;

        internal SpreadEditCommands(GcSpreadGrid grid)
        {
            this.grid = grid;
            this.Copy = new GridCommand(this.CanCopy, this.DoCopy);
            this.Paste = new GridCommand(this.CanPaste, this.DoPaste);
            this.Clear = new GridCommand(this.CanCopy, this.DoClear);
        }

        /// <summary>Puts the first selected block on the clipboard: cells split by tabs, rows by new lines.</summary>
        public ICommand Copy { get; }

        /// <summary>
        /// Writes the clipboard's text block into the grid from the top left of the selection (or the
        /// active cell), as far as the grid reaches; while the grid is Protected, locked cells keep their
        /// values. Raises ClipboardPasting first (a handler that sets Handled stops it) and
        /// ClipboardPasted after, and selects the pasted block.
        /// </summary>
        public ICommand Paste { get; }

        /// <summary>Empties the selected cells; while the grid is Protected, locked cells keep their values.</summary>
        public ICommand Clear { get; }

        private bool CanCopy()
        {
            return this.grid.GetTargetRange() != null;
        }

        private bool CanPaste()
        {
            return this.grid.GetTargetRange() != null && Clipboard.ContainsText();
        }

        private void DoCopy()
        {
            CellRange r = this.grid.GetTargetRange();
            if (r == null)
            {
                return;
            }
            var text = new StringBuilder();
            for (int row = r.Row; row < r.Row + r.RowCount; row++)
            {
                for (int column = r.Column; column < r.Column + r.ColumnCount; column++)
                {
                    if (column > r.Column)
                    {
                        text.Append('\t');
                    }
                    text.Append(this.grid[row, column].Text);
                }
                text.Append("\r\n");
            }
            Clipboard.SetText(text.ToString());
        }

        private void DoPaste()
        {
            CellRange target = this.grid.GetTargetRange();
            if (target == null || !Clipboard.ContainsText())
            {
                return;
            }
            List<List<string>> block = CsvReader.Read(Clipboard.GetText(), "\t");
            int rowCount = Math.Min(block.Count, this.grid.RowCount - target.Row);
            int columnCount = 0;
            foreach (List<string> line in block)
            {
                columnCount = Math.Max(columnCount, line.Count);
            }
            columnCount = Math.Min(columnCount, this.grid.ColumnCount - target.Column);
            if (rowCount <= 0 || columnCount <= 0)
            {
                return;
            }
            var pasted = new CellRange(target.Row, target.Column, rowCount, columnCount);
            if (!this.grid.RaiseClipboardPasting(pasted))
            {
                return;
            }
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount && j < block[i].Count; j++)
                {
                    if (this.grid.CanTake(target.Row + i, target.Column + j))
                    {
                        this.grid[target.Row + i, target.Column + j].Value = block[i][j];
                    }
                }
            }
            this.grid.Select(pasted, SelectionType.New);
            this.grid.RaiseClipboardPasted(pasted);
        }

        private void DoClear()
        {
            foreach (CellRange range in this.grid.SelectedRanges)
            {
                CellRange r = this.grid.ClipRange(range);
                if (r == null)
                {
                    continue;
                }
                for (int row = r.Row; row < r.Row + r.RowCount; row++)
                {
                    for (int column = r.Column; column < r.Column + r.ColumnCount; column++)
                    {
                        if (this.grid.CanTake(row, column))
                        {
                            this.grid[row, column].Value = null;
                        }
                    }
                }
            }
        }

        private sealed class GridCommand : ICommand
        {
            private readonly Func<bool> canExecute;
            private readonly Action execute;

            public GridCommand(Func<bool> canExecute, Action execute)
            {
                this.canExecute = canExecute;
                this.execute = execute;
            }

            public event EventHandler CanExecuteChanged
            {
                add => CommandManager.RequerySuggested += value;
                remove => CommandManager.RequerySuggested -= value;
            }

            public bool CanExecute(object parameter) => this.canExecute();

            public void Execute(object parameter) => this.execute();
        }
    }
}
