/*
 * Measures the used area of a GcSpreadGrid. GetUseRowCount scans from the bottom and returns one
 * more than the index of the last row holding any non-null cell, or 0 when all cells are null.
 * GetUseColumnCount returns one more than the rightmost non-null column index found in the first
 * rowCount rows.
 */
using GrapeCity.Windows.SpreadGrid;

namespace Belnedex.Seacd.Logic
{
    public static class GcSpreadGridTools
    {
        public static int GetUseRowCount(GcSpreadGrid grid)
        {
            int result = 0;
            for(int r =grid.RowCount-1;r>=0;r--)
            {
                for (int c = 0; c < grid.ColumnCount; c++)
                {
                    if(grid[r,c].Value !=null)
                    {
                        result = r + 1;
                        // After the break, the loop decrement takes r from 0 to -1, which ends the
                        // outer loop. For example, a last value in row index 7 gives 8.
                        r = 0;
                        break;
                    }
                }
            }
            return result;

        }

        public static int GetUseColumnCount(GcSpreadGrid grid ,int rowCount)
        {
            int result = 0;
            for (int r = 0; r < rowCount; r++)
            {
                for (int c = grid.ColumnCount -1; c >=0 ; c--)
                {
                    if (grid[r, c].Value != null)
                    {
                        if(c+1 <= result)
                        {
                            break;
                        }
                        else
                        {
                            result  = c + 1;
                            break;
                        }
                    }
                }
            }
            return result;

        }
    }
}
