// Stand-in for GrapeCity.Windows.SpreadGrid.CellRange, CellPosition and CellRangeType (SPREAD for WPF).
namespace GrapeCity.Windows.SpreadGrid
{
    /// <summary>
    /// What a range covers. The callers name the kinds in two ways (Cell or CellRange, Row or RowRange ...),
    /// so each pair is one value; a whole-sheet range is whole rows and whole columns at once.
    /// </summary>
    public enum CellRangeType
    {
        Cell = 1,
        Row = 2,
        Column = 4,
        CellRange = Cell,
        RowRange = Row,
        ColumnRange = Column,
        WholeRows = Row,
        WholeRange = Row | Column,
    }

    /// <summary>A block of cells: first row and column and how many of each. A row or column of -1 means whole columns or whole rows.</summary>
    public sealed class CellRange
    {
        public CellRange(int row, int column, int rowCount, int columnCount)
        {
            this.Row = row;
            this.Column = column;
            this.RowCount = rowCount;
            this.ColumnCount = columnCount;
        }

        public int Row { get; }
        public int Column { get; }
        public int RowCount { get; }
        public int ColumnCount { get; }

        public CellRangeType RangeType
        {
            get
            {
                if (this.Row < 0 && this.Column < 0) return CellRangeType.WholeRange;
                if (this.Column < 0) return CellRangeType.Row;
                if (this.Row < 0) return CellRangeType.Column;
                return CellRangeType.Cell;
            }
        }

        internal bool Contains(int row, int column)
        {
            return (this.Row < 0 || (row >= this.Row && row < this.Row + this.RowCount))
                && (this.Column < 0 || (column >= this.Column && column < this.Column + this.ColumnCount));
        }

        public override bool Equals(object obj)
        {
            return obj is CellRange r && r.Row == this.Row && r.Column == this.Column
                && r.RowCount == this.RowCount && r.ColumnCount == this.ColumnCount;
        }

        public override int GetHashCode()
        {
            return (this.Row * 397) ^ (this.Column * 31) ^ (this.RowCount << 8) ^ this.ColumnCount;
        }
    }

    /// <summary>A cell's row and column; Empty (-1, -1) means none.</summary>
    public struct CellPosition
    {
        public static readonly CellPosition Empty = new CellPosition(-1, -1);

        public CellPosition(int row, int column)
        {
            this.Row = row;
            this.Column = column;
        }

        public int Row { get; }
        public int Column { get; }
        public bool IsEmpty => this.Row < 0 || this.Column < 0;

        public static bool operator ==(CellPosition a, CellPosition b) => a.Row == b.Row && a.Column == b.Column;
        public static bool operator !=(CellPosition a, CellPosition b) => !(a == b);
        public override bool Equals(object obj) => obj is CellPosition p && p == this;
        public override int GetHashCode() => (this.Row * 397) ^ this.Column;
    }
}
