/*
 * Turns pointer movement with the middle button held into repeated scrolling of the grid.
 * MouseMoveAutoScroll measures the offset from autoScrollStartPoint, which is set outside this
 * file, and picks one direction and a speed. It stores both on the grid, together with an action
 * that calls ScrollBy. On the first move that leaves the dead zone it also starts a
 * DispatcherTimer that fires every 50 ms into AutoScrollDo. ScrollBy moves the first visible row
 * or column by the given count and clamps the result to the grid's bounds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GrapeCity.Windows.SpreadGrid;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// GcSpreadGrid継承クラス（中ボタンドラッグスクロールの移動処理）
    /// </summary>
    public partial class GcSpreadGridEx
    {
        /// <summary>基点からこの距離（ピクセル）までは動いていないとみなす</summary>
        private const double AutoScrollDeadZone = 10;

        /// <summary>スクロールの間隔（ミリ秒）</summary>
        private const int AutoScrollInterval = 50;

        /// <summary>
        /// 中ボタンを押したままの移動で、基点からの向きと距離に合わせて自動スクロールを設定
        /// （基点から離れるほど一度に多くの行・列をスクロールする）
        /// </summary>
        /// <param name="grid">表</param>
        /// <param name="e">マウスイベントデータ</param>
        private static void MouseMoveAutoScroll(GcSpreadGridEx grid, MouseEventArgs e)
        {
            // Movement is ignored until isAutoScrollStart has been set elsewhere.
            if (!grid.isAutoScrollStart)
            {
                return;
            }

            Point point = e.GetPosition(grid);
            // The latest pointer position is kept in autoScrollEndPoint, whether or not it leads
            // to scrolling.
            grid.autoScrollEndPoint = point;
            double dx = point.X - grid.autoScrollStartPoint.X;
            double dy = point.Y - grid.autoScrollStartPoint.Y;

            AutoScrollDirections direction;
            double distance;
            // A pointer inside the 10-pixel square around the start point counts as not moved.
            // That case clears the scroll action and leaves the timer alone.
            if (Math.Abs(dx) < AutoScrollDeadZone && Math.Abs(dy) < AutoScrollDeadZone)
            {
                direction = AutoScrollDirections.None;
                distance = 0;
            }
            else if (Math.Abs(dy) >= Math.Abs(dx))
            {
                direction = dy < 0 ? AutoScrollDirections.Up : AutoScrollDirections.Down;
                distance = Math.Abs(dy);
            }
            else
            {
                direction = dx < 0 ? AutoScrollDirections.Left : AutoScrollDirections.Right;
                distance = Math.Abs(dx);
            }

            grid.autoScrollDirection = direction;
            if (direction == AutoScrollDirections.None)
            {
                grid.ClearAutoScrollAction();
                return;
            }

            // The speed is the number of whole 10-pixel steps minus one, but never less than 1.
            // For example, 25 px gives 2 - 1 = 1, 47 px gives 4 - 1 = 3, and 12 px gives 1 - 1 =
            // 0, which is raised to 1.
            grid.autoScrollSpeed = Math.Max(1, (int)(distance / AutoScrollDeadZone) - 1);
            // The lambda reads autoScrollDirection and autoScrollSpeed each time it runs. Later
            // moves therefore change the scrolling just by updating those fields.
            grid.autoScrollAction = _ => grid.ScrollBy(grid.autoScrollDirection, grid.autoScrollSpeed);
            // The timer is created only once. Later moves only replace the fields and the action,
            // so no second Tick handler is attached.
            if (grid.autoScrollTimer == null)
            {
                grid.autoScrollTimer = new DispatcherTimer(DispatcherPriority.Input, grid.Dispatcher)
                {
                    Interval = TimeSpan.FromMilliseconds(AutoScrollInterval),
                };
                grid.autoScrollTimer.Tick += grid.AutoScrollDo;
                grid.autoScrollTimer.Start();
            }
        }

        /// <summary>
        /// 表示している先頭の行・列から、指定の向きに count 行（列）スクロール
        /// </summary>
        private void ScrollBy(AutoScrollDirections direction, int count)
        {
            var viewRange = GetViewCellRanges(this).FirstOrDefault();
            // The method returns when there is no view range or the grid has no rows or columns.
            // An empty grid would otherwise make RowCount - 1 or ColumnCount - 1 negative.
            if (viewRange == null || RowCount == 0 || ColumnCount == 0)
            {
                return;
            }
            // A negative start row or column is treated as 0.
            int row = Math.Max(0, viewRange.Row);
            int column = Math.Max(0, viewRange.Column);
            switch (direction)
            {
                case AutoScrollDirections.Up:
                    ShowRow(Math.Max(0, row - count), VerticalPosition.Top);
                    break;
                case AutoScrollDirections.Down:
                    // The new top row stops at the last row. For example, row 95, count 10 and 100
                    // rows gives row 99.
                    ShowRow(Math.Min(RowCount - 1, row + count), VerticalPosition.Top);
                    break;
                case AutoScrollDirections.Left:
                    // Horizontal scrolling keeps the current row and shows the target column at
                    // the left edge.
                    ShowCell(row, Math.Max(0, column - count), VerticalPosition.Nearest, HorizontalPosition.Left);
                    break;
                case AutoScrollDirections.Right:
                    ShowCell(row, Math.Min(ColumnCount - 1, column + count), VerticalPosition.Nearest, HorizontalPosition.Left);
                    break;
            }
        }
    }
}
