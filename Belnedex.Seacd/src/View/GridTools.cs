/*
 * Shared helpers for SpreadGrid controls: they rewrite header text, scroll to rows, set
 * lock-dependent backgrounds, read the current selection, configure numeric columns and detect
 * editing in the grid that has keyboard focus. Selection helpers are meant to run in sequence.
 * ToCellRanges turns grid.SelectedRanges into explicit row and column rectangles, which
 * GetSelectedRows, GetSelectedColumns, IsCellRangeType and ContainsCellRange then read. The two
 * static brushes are shared by every grid these methods touch. SetCellBackground chooses a cell's
 * background from its effective lock state, and SetMaxValueCellBackground can then overwrite it
 * with a highlight.
 */
using GrapeCity.Windows.SpreadGrid;
using GrapeCity.Windows.SpreadGrid.Editors;
using Belnedex.Seacd.Logic;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// グリッドに関する共通関数群
    /// </summary>
    public static class GridTools
    {
        /// <summary>
        /// One brush instance is assigned to every locked row or column on every grid, and the
        /// unlocked brush below is shared the same way.
        /// </summary>
        private static readonly Brush LockedCellBackground = new SolidColorBrush(Colors.WhiteSmoke);
        private static readonly Brush UnLockedCellBackground = new SolidColorBrush(Colors.White);

        /// <summary>
        /// ヘッダーの|を回行へ置換
        /// </summary>
        /// <param name="grid"></param>
        public static void SetColumnHeaderLinefeed(GcSpreadGrid grid)
        {
           // Visits every cell of every column header row, so "Start|End" becomes "Start", a
           // newline and "End". Text with no separator is not reassigned.
           string splitChar = "|";
            //ヘッダーの|を回行へ置換
            for (int rowIndex = 0; rowIndex < grid.ColumnHeader.Rows.Count; rowIndex++)
            {
                for (int colIndex = 0; colIndex < grid.ColumnHeader.Columns.Count; colIndex++)
                {
                    string columnHeaderName = grid.ColumnHeader[rowIndex, colIndex].Text;
                    // Header cells with no text are skipped, so Replace is never called on null.
                    if (columnHeaderName != null && columnHeaderName.IndexOf(splitChar) >= 0)
                    {
                        grid.ColumnHeader[rowIndex, colIndex].Text = columnHeaderName.Replace(splitChar, System.Environment.NewLine);
                    }
                }
            }
        }

        /// <summary>
        /// 対象の行が表示されるようにスクロールする
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="rowIndex"></param>
        public static void GridShowRow(GcSpreadGrid grid, int rowIndex)
        {
            // Layout is refreshed before the bounds check and ShowRow, so rows that were just
            // added are counted and can be scrolled to.
            grid.UpdateLayout();
            // A negative or too-large index returns quietly instead of reaching ShowRow.
            if (rowIndex < 0 || grid.RowCount <= rowIndex) return;

            // Nearest scrolls only as far as needed to bring the row into view.
            grid.ShowRow(rowIndex, VerticalPosition.Nearest);
        }

        /// <summary>
        /// A null isLocked is a valid value and is stored as is. The background is recomputed after
        /// every call, even when the lock state is unchanged.
        /// </summary>
        public static void SetCellLockedAndBackground(GcSpreadGrid grid, int row, int col, bool? isLocked)
        {
            // 背景色はロックのときにnullを割り当てるため、ロック状態が変わらなければ何もしない。
            if (grid[row, col].Locked != isLocked)
            {
                grid[row, col].Locked = isLocked;
            }
            SetCellBackground(grid, row, col);
        }

        /// <summary>
        /// Uses InheritedLocked, the effective lock that can also come from the row or column, not
        /// only the cell's own Locked value. Locked cells get their own background cleared.
        /// Unlocked cells get an explicit white brush.
        /// </summary>
        public static void SetCellBackground(GcSpreadGrid grid, int row, int col)
        {
            if (grid[row, col].InheritedLocked)
            {
                grid[row, col].Background = null;
            }
            else
            {
                grid[row, col].Background = GridTools.UnLockedCellBackground;
            }
        }

        /// <summary>
        /// Paints a whole row with the locked colour, and SetRowsBackground does the same for a
        /// block. Neither method changes the Locked flag.
        /// </summary>
        public static void SetLockedRowBackground(GcSpreadGrid grid, int row)
        {
            grid.Rows[row].Background = GridTools.LockedCellBackground;
        }
        public static void SetRowsBackground(GcSpreadGrid grid, int startRow, int rowCount)
        {
            // Covers rows startRow through startRow + rowCount - 1, so a rowCount of 0 paints
            // nothing.
            for(int r=startRow; r < startRow + rowCount; r++)
            {
                grid.Rows[r].Background = GridTools.LockedCellBackground;
            }
        }

        public static void SetLockedColumnBackground(GcSpreadGrid grid, int col)
        {
            grid.Columns[col].Background = GridTools.LockedCellBackground;
        }

        /// <summary>
        /// Paints columns startCol to startCol + colCount - 1 with the locked colour, and
        /// SetColumnsLockedCellBackground below has the same loop.
        /// </summary>
        public static void SetLockedColumnsBackground(GcSpreadGrid grid, int startCol, int colCount)
        {
            for (int c = startCol; c < startCol + colCount; c++)
            {
                grid.Columns[c].Background = GridTools.LockedCellBackground;
            }
        }
        public static void SetColumnsLockedCellBackground(GcSpreadGrid grid, int startCol, int colCount)
        {
            for(int c = startCol;c< startCol + colCount;c++)
            {
                grid.Columns[c].Background = GridTools.LockedCellBackground;
            }
        }

        /// <summary>
        /// Unlike the methods above, this one paints the block with the unlocked white brush.
        /// </summary>
        public static void SetColumnsBackground(GcSpreadGrid grid, int startCol, int colCount)
        {
            for(int c = startCol;c< startCol + colCount;c++)
            {
                grid.Columns[c].Background = GridTools.UnLockedCellBackground;
            }
        }

        /// <summary>
        /// Nothing changes when no column is given or the cell has no value. The highlight replaces
        /// whatever SetCellBackground set, so it must run after that method on the same cell to
        /// stay visible.
        /// </summary>
        public static void SetMaxValueCellBackground(GcSpreadGrid grid, int row, int? col)
        {
            // 最大値が強調色になるように背景色を上書きする
            if (col.HasValue && grid[row, col.Value].Value != null)
            {
                grid[row, col.Value].Background = LoadLegendView.MaxLoadTimeCellBackground;
            }
        }
        /// <summary>
        /// グリッドの選択デリゲートを変換
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static IList<CellRange> ToCellRanges(GcSpreadGrid grid)
        {
            // Builds a de-duplicated list of explicit rectangles, one per distinct selection, in
            // the order the grid lists them.
            List<CellRange> cellRanges = new List<CellRange>();
            CellRange newCellRange = null;
            foreach (CellRange cellRange in grid.SelectedRanges)
            {
                newCellRange = ToCellRange(grid, cellRange);
                // Two selections that normalize to the same position, size and range type are kept
                // once.
                if (!cellRanges.Any(range => CellRangeEquals(range, newCellRange)))
                {
                    cellRanges.Add(newCellRange);
                }
            }
            return cellRanges;
        }
        /// <summary>
        /// Expands a whole-row, whole-column or whole-sheet selection into concrete indexes using
        /// the grid's current size. Plain cell ranges and any other type are returned unchanged.
        /// </summary>
        private static CellRange ToCellRange(GcSpreadGrid grid, CellRange cellRange)
        {
            CellRange ret = null;
            switch (cellRange.RangeType)
            {
                case CellRangeType.CellRange:
                    ret = cellRange;
                    break;
                case CellRangeType.RowRange:
                    // For example, rows 3–4 selected in a 10-column grid become CellRange(3, 0, 2,
                    // 10).
                    ret = new CellRange(cellRange.Row, 0, cellRange.RowCount, grid.ColumnCount);
                    break;
                case CellRangeType.ColumnRange:
                    ret = new CellRange(0, cellRange.Column, grid.RowCount, cellRange.ColumnCount);
                    break;
                case CellRangeType.WholeRange:
                    ret = new CellRange(0, 0, grid.RowCount, grid.ColumnCount);
                    break;
                default:
                    ret = cellRange;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Compares the four position and size fields plus RangeType. Object identity plays no
        /// part.
        /// </summary>
        private static bool CellRangeEquals(CellRange cellRange1, CellRange cellRange2)
        {
            return cellRange1.Row == cellRange2.Row
                    && cellRange1.RowCount == cellRange2.RowCount
                    && cellRange1.Column == cellRange2.Column
                    && cellRange1.ColumnCount == cellRange2.ColumnCount
                    && cellRange1.RangeType == cellRange2.RangeType;
        }
        /// <summary>
        /// グリッド選択情報から、選択行を返す
        /// </summary>
        /// <param name="cellRanges"></param>
        /// <returns></returns>
        public static IList<int> GetSelectedRows(IEnumerable<CellRange> cellRanges)
        {
            List<int> ret = new List<int>();
            foreach (CellRange cellRange in cellRanges)
            {
                // Each range adds rows Row to Row + RowCount - 1. Overlaps are collapsed below, so
                // rows 2–5 and 5–6 give 2,3,4,5,6.
                for (int row = cellRange.Row; row < cellRange.Row + cellRange.RowCount; row++)
                {
                    ret.Add(row);
                }
            }
            // Removing duplicates and then sorting gives an ascending list without repeats,
            // whatever order the ranges came in.
            ret = ret.Distinct().ToList();
            ret.Sort();
            return ret;
        }
        /// <summary>
        /// グリッド選択情報から、選択列を返す
        /// </summary>
        /// <param name="cellRanges"></param>
        /// <returns></returns>
        public static IList<int> GetSelectedColumns(IEnumerable<CellRange> cellRanges)
        {
            List<int> ret = new List<int>();
            foreach (CellRange cellRange in cellRanges)
            {
                // Same expansion as GetSelectedRows, but along columns. Column 1 with a count of 2
                // plus column 2 gives 1,2.
                for (int col = cellRange.Column; col < cellRange.Column + cellRange.ColumnCount; col++)
                {
                    ret.Add(col);
                }
            }
            ret = ret.Distinct().ToList();
            ret.Sort();
            return ret;
        }
        /// <summary>
        /// グリッドカラムのフォーマット設定
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="format"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        public static void SetGridColumnFormat(NumberCellType cellType, string format, decimal? minValue, decimal? maxValue)
        {
            // When the spin button is not shown, spinning is turned off, so the value does not
            // change without the button.
            if (cellType.SpinButtonVisibility == CellButtonVisibility.NotShown)
            {
                cellType.AllowSpin = false;
            }
            // formatから、3桁区切り、マイナス非表示のフォーマットを作る
            string cellEditFormat = format.Replace(",", "");// 元のformatからカンマを削除
            cellEditFormat = cellEditFormat.Replace("0", "#");// 0固定表示になっている場合は、#表示に変更
            cellEditFormat = cellEditFormat + ",,,-,";// マイナス表示はさせない
                                                      // 小数点の直前の桁は0表示に替える。
            int index = cellEditFormat.IndexOf(".");
            // For format "#,##0.00" the edit format here is "####.##,,,-,", with the dot at index
            // 4, so position 3 is passed to ReplaceAt. When there is no dot, or the dot comes
            // first, the index is -1 or 0 and the step is skipped.
            if (index > 0) cellEditFormat = StringTools.ReplaceAt(cellEditFormat, index - 1, "0");
            // The display format keeps the thousands separators and zero digits that the edit
            // format removed.
            string cellDisplayFormat = format + ",,,-,";
            cellType.FieldSet = new NumberFieldSet(cellEditFormat);
            cellType.DisplayFieldSet = new NumberDisplayFieldSet(cellDisplayFormat);
            // A null limit leaves the cell type's current minimum or maximum unchanged.
            if (minValue != null)
            {
                cellType.MinValue = (decimal)minValue;
            }
            if (maxValue != null)
            {
                cellType.MaxValue = (decimal)maxValue;
            }
            cellType.AllowDropDownOpen = false;
            // Runs last, after every field and limit has been assigned.
            cellType.UpdateProperties();
        }
        /// <summary>
        /// セル選択タイプの判定
        /// </summary>
        /// <param name="cellRanges"></param>
        /// <param name="cellRangeType"></param>
        /// <returns></returns>
        public static bool IsCellRangeType(this IEnumerable<CellRange> cellRanges, CellRangeType cellRangeType)
        {
            // True when no range has a different type, so an empty collection also returns true.
            bool ret = !cellRanges.Any(cell => cell.RangeType != cellRangeType);
            return ret;
        }
        /// <summary>
        /// セル選択種別の判定
        /// </summary>
        /// <param name="cellRanges"></param>
        /// <param name="cellHitTestInfo"></param>
        /// <returns></returns>
        public static bool ContainsCellRange(IEnumerable<CellRange> cellRanges, CellHitTestInfo cellHitTestInfo)
        {
            // Stays false for an empty collection or when no range contains the hit point.
            bool ret = false;
            foreach (var cell in cellRanges)
            {
                switch (cell.RangeType)
                {
                    case CellRangeType.CellRange:
                        // Bounds are inclusive. Row 2 with a count of 3 covers rows 2, 3 and 4,
                        // and only hits in the cell area count.
                        if (cellHitTestInfo.Area == SpreadArea.Cell
                            && cellHitTestInfo.RowIndex >= cell.Row
                            && cellHitTestInfo.RowIndex <= (cell.Row + cell.RowCount - 1)
                            && cellHitTestInfo.ColumnIndex >= cell.Column
                            && cellHitTestInfo.ColumnIndex <= (cell.Column + cell.ColumnCount - 1))
                        {
                            ret = true;
                        }
                        break;
                    case CellRangeType.RowRange:
                        // A whole-row selection also matches a click on that row's header, but not
                        // on a column header.
                        if (cellHitTestInfo.Area == SpreadArea.Cell || cellHitTestInfo.Area == SpreadArea.RowHeader)
                        {
                            if (cellHitTestInfo.RowIndex >= cell.Row && cellHitTestInfo.RowIndex <= cell.Row + cell.RowCount - 1)
                            {
                                ret = true;
                            }
                        }
                        break;
                    case CellRangeType.ColumnRange:
                        if (cellHitTestInfo.Area == SpreadArea.Cell || cellHitTestInfo.Area == SpreadArea.ColumnHeader)
                        {
                            if (cellHitTestInfo.ColumnIndex >= cell.Column && cellHitTestInfo.ColumnIndex <= cell.Column + cell.ColumnCount - 1)
                            {
                                ret = true;
                            }
                        }
                        break;
                    // A whole-sheet selection matches any hit, whatever its area or index.
                    case CellRangeType.WholeRange:
                        ret = true;
                        break;
                    default:
                        break;
                }
                // Stops at the first range that contains the hit. Later ranges cannot change the
                // result.
                if (ret) break;
            }
            return ret;
        }

        public static GcSpreadGrid GetFocusGrid()
        {
            GcSpreadGrid ret = null;
            // Returns null when nothing has keyboard focus or the focused element is not a
            // DependencyObject.
            var focusedElement = Keyboard.FocusedElement as DependencyObject;
            if (focusedElement != null)
            {
                // Looks upward from the focused element for the enclosing grid, so focus inside a
                // cell editor still resolves to its grid.
                ret = WpfTools.GetVisualParentControl<GcSpreadGrid>(focusedElement);
            }
            return ret;
        }

        public static bool IsGridEditing(this GcSpreadGrid grid)
        {
            // Null-safe: a null grid or no active cell counts as not editing.
            return grid != null && grid.ActiveCell != null && grid.ActiveCell.IsEditing;

        }
        /// <summary>
        /// 選択中のスプレッドが編集中か否か
        /// </summary>
        public static bool IsFocusGridEditing()
        {
            // Combines GetFocusGrid and IsGridEditing. It is false whenever no grid can be found
            // from the focused element.
            bool ret = false;
            GcSpreadGrid grid = GridTools.GetFocusGrid();
            if (grid != null)
            {
                ret = GridTools.IsGridEditing(grid);
            }
            return ret;
        }
    }
}
