// Stand-in for the cells, rows, columns and headers of GrapeCity.Windows.SpreadGrid (SPREAD for WPF): plain objects that keep what callers set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace GrapeCity.Windows.SpreadGrid
{
    public enum BorderLineStyle
    {
        None,
        Thin,
        MediumSolid,
        Thick,
        Double,
    }

    public sealed class BorderLine
    {
        public BorderLine(Color color, BorderLineStyle style)
        {
            this.Color = color;
            this.Style = style;
        }

        public Color Color { get; }
        public BorderLineStyle Style { get; }
    }

    /// <summary>What a single cell and a whole row or column have alike.</summary>
    public abstract class SpreadElement
    {
        public bool? Locked { get; set; }
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public CellType CellType { get; set; }
        public BorderLine BorderLeft { get; set; }
        public BorderLine BorderTop { get; set; }
        public BorderLine BorderRight { get; set; }
        public BorderLine BorderBottom { get; set; }
    }

    /// <summary>A row or a column.</summary>
    public abstract class SpreadBand : SpreadElement
    {
        internal object Owner;

        public bool IsVisible { get; set; } = true;

        /// <summary>The place of the row or column in its grid, or -1 once it was removed.</summary>
        public abstract int Index { get; }
    }

    public class Row : SpreadBand
    {
        internal readonly Dictionary<Column, Cell> Cells = new Dictionary<Column, Cell>();

        public double Height { get; set; } = double.NaN;

        public override int Index => (this.Owner as RowCollection)?.IndexOf(this) ?? -1;
    }

    public class Column : SpreadBand
    {
        public double Width { get; set; } = double.NaN;

        public override int Index => (this.Owner as ColumnCollection)?.IndexOf(this) ?? -1;
    }

    /// <summary>One cell. The row keeps its cells by column, so they move with inserted or removed rows and columns.</summary>
    public class Cell : SpreadElement
    {
        private readonly GcSpreadGrid grid;
        private readonly Row row;
        private readonly Column column;

        internal Cell(GcSpreadGrid grid, Row row, Column column)
        {
            this.grid = grid;
            this.row = row;
            this.column = column;
        }

        public object Value { get; set; }

        /// <summary>The tip shown over the cell while ShowCellTip is set.</summary>
        public object CellTipContent { get; set; }
        public bool ShowCellTip { get; set; }

        public string Text
        {
            get => this.Value?.ToString() ?? string.Empty;
            set => this.Value = value;
        }

        /// <summary>The cell's own lock, else its row's, else its column's, else the grid's.</summary>
        public bool InheritedLocked => this.Locked ?? this.row.Locked ?? this.column.Locked ?? this.grid.Locked;

        /// <summary>The cell's own type, else its row's, else its column's.</summary>
        public CellType InheritedCellType => this.CellType ?? this.row.CellType ?? this.column.CellType;

        /// <summary>True while the cell's editor is open; this grid opens none.</summary>
        public bool IsEditing => false;

        internal static Cell Get(GcSpreadGrid grid, Row row, Column column)
        {
            if (!row.Cells.TryGetValue(column, out Cell cell))
            {
                cell = new Cell(grid, row, column);
                row.Cells[column] = cell;
            }
            return cell;
        }
    }

    /// <summary>A list of rows or columns.</summary>
    public abstract class BandCollection<T> : IEnumerable<T> where T : SpreadBand, new()
    {
        private readonly List<T> items = new List<T>();

        public int Count => this.items.Count;
        public T this[int index] => this.items[index];

        internal void Add(int count)
        {
            this.Insert(this.items.Count, count);
        }

        internal void Insert(int index, int count)
        {
            for (int i = 0; i < count; i++)
            {
                this.items.Insert(index + i, new T { Owner = this });
            }
        }

        internal int IndexOf(T item) => this.items.IndexOf(item);

        internal void SetCount(int count)
        {
            if (count < 0) throw new ArgumentOutOfRangeException(nameof(count));
            if (count < this.items.Count)
            {
                this.Release(count, this.items.Count - count);
                this.items.RemoveRange(count, this.items.Count - count);
            }
            else
            {
                this.Add(count - this.items.Count);
            }
        }

        private void Release(int index, int count)
        {
            for (int i = index; i < index + count; i++)
            {
                this.items[i].Owner = null;
            }
        }

        public IEnumerator<T> GetEnumerator() => this.items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.items.GetEnumerator();
    }

    public class RowCollection : BandCollection<Row>
    {
    }

    public class ColumnCollection : BandCollection<Column>
    {
    }

    /// <summary>The cells of a block of rows and columns, by row and column index.</summary>
    public class CellCollection
    {
        private readonly GcSpreadGrid grid;
        private readonly RowCollection rows;
        private readonly ColumnCollection columns;

        internal CellCollection(GcSpreadGrid grid, RowCollection rows, ColumnCollection columns)
        {
            this.grid = grid;
            this.rows = rows;
            this.columns = columns;
        }

        public Cell this[int row, int column] => Cell.Get(this.grid, this.rows[row], this.columns[column]);
        public Cell this[CellPosition position] => this[position.Row, position.Column];
    }

    /// <summary>
    /// A header block: the column header has its own rows and one column per grid column, the row
    /// header its own columns and one row per grid row. Header cells may span several cells.
    /// </summary>
    public class SpreadHeader
    {
        private readonly List<CellRange> spans = new List<CellRange>();

        internal SpreadHeader(GcSpreadGrid grid, RowCollection rows, ColumnCollection columns)
        {
            this.Rows = rows;
            this.Columns = columns;
            this.Cells = new CellCollection(grid, rows, columns);
        }

        public RowCollection Rows { get; }
        public ColumnCollection Columns { get; }
        public CellCollection Cells { get; }
        public Cell this[int row, int column] => this.Cells[row, column];
        public bool IsVisible { get; set; } = true;

        public int RowCount
        {
            get => this.Rows.Count;
            set => this.Rows.SetCount(value);
        }

        public int ColumnCount
        {
            get => this.Columns.Count;
            set => this.Columns.SetCount(value);
        }

        /// <summary>Joins the given cells into one header cell.</summary>
        public void AddSpanCell(int row, int column, int rowCount, int columnCount)
        {
            this.spans.RemoveAll(s => s.Row == row && s.Column == column);
            this.spans.Add(new CellRange(row, column, rowCount, columnCount));
        }

        /// <summary>The joined cell that covers the given cell, or null when it stands alone.</summary>
        public CellRange GetSpanInfo(int row, int column)
        {
            return this.spans.Find(s => s.Contains(row, column));
        }
    }
}
