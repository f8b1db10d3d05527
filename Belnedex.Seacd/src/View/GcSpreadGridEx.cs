/*
 * Extends the spread grid with two features: middle-button drag scrolling and a notification
 * whenever the set of cells shown on screen changes. Drag scrolling begins in OnMouseDown, which
 * records the start point, sets a flag, swaps the cursor and captures the mouse. OnMouseMove hands
 * every move to MouseMoveAutoScroll. OnMouseUp undoes all of this and clears the timer and action
 * that AutoScrollDo runs. The scroll, render-size and resize-end overrides call
 * ViewCellChangedExecute, which rebuilds the visible ranges with GetViewCellRanges and raises
 * ViewCellChanged only when they differ from the last set, kept in ActiveViewCellRanges. Visible
 * ranges come from scanning columns and rows for runs of on-screen cells and pairing the two run
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GrapeCity.Windows.SpreadGrid;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// GcSpreadGrid継承クラス
    /// </summary>
    public partial class GcSpreadGridEx : GcSpreadGrid
    {
        /// <summary>
        /// 示している範囲が変更されたときに発生するイベント
        /// </summary>
        public event ViewCellChangedEventHandler ViewCellChanged;

        /// <summary>
        /// アクティブな示している範囲　参照禁止
        /// </summary>
        public IEnumerable<CellRange> ActiveViewCellRanges { get; private set; }

        #region 中ボタンドラッグスクロール

        /// <summary>
        /// ドラッグスクロール有効
        /// </summary>
        public bool IsAutoScroll { get; set; } = true;

        /// <summary>
        /// スクロールの向き
        /// </summary>
        private enum AutoScrollDirections
        {
            /// <summary>
            /// スクロールの基点が動いていない
            /// </summary>
            None,
            /// <summary>
            /// スクロールの基点から上に動いている
            /// </summary>
            Up,
            /// <summary>
            /// スクロールの基点から下に動いている。
            /// </summary>
            Down,
            /// <summary>
            /// スクロールの基点から左に動いている
            /// </summary>
            Left,
            /// <summary>
            /// スクロールの基点から右に動いている
            /// </summary>
            Right
        }

        /// <summary>
        /// The start point is recorded on middle-button press; the move handling
        /// (MouseMoveAutoScroll) scrolls by the distance from it, and the end point is reset on release.
        /// </summary>
        private Point autoScrollStartPoint = new Point();
        /// <summary>
        /// Reset to a default Point in OnMouseUp when an active drag ends.
        /// </summary>
        private Point autoScrollEndPoint = new Point();
        /// <summary>
        /// True from a middle-button press until the next button release; AutoScrollDo needs it
        /// set, together with the middle button still held, before it runs the scroll action.
        /// </summary>
        private bool isAutoScrollStart = false;
        /// <summary>
        /// Stopped and set to null by ClearAutoScrollAction; AutoScrollDo invokes the action only
        /// while this timer is enabled.
        /// </summary>
        private DispatcherTimer autoScrollTimer;
        /// <summary>
        /// Invoked with a null argument by AutoScrollDo on each pass that finds the drag still
        /// active; cleared together with the timer.
        /// </summary>
        private Action<object> autoScrollAction;
        private int autoScrollSpeed;
        private AutoScrollDirections autoScrollDirection = AutoScrollDirections.None;

        /// <summary>
        /// マウスの中ボタン押下時にスクロールの処理開始
        /// </summary>
        /// <param name="e">マウスボタンイベントデータ</param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // The base handler always runs first, so the grid keeps its normal mouse handling
            // whether or not drag scrolling is enabled.
            base.OnMouseDown(e);

            if (IsAutoScroll == false)
            {
                return;
            }

            // 中ボタン押下、移動可能方向、基点マーク表示、マウスキャプチャ
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                // The position is relative to this grid. Mouse.OverrideCursor changes the cursor
                // for the whole application until OnMouseUp sets it back to null. Capturing the
                // mouse keeps move and up events coming to this control even when the pointer
                // leaves it.
                autoScrollStartPoint = e.GetPosition(this);
                isAutoScrollStart = true;
                Mouse.OverrideCursor = Cursors.ScrollAll;
                this.CaptureMouse();
            }
        }

        /// <summary>
        /// マウスの移動開始時にスクロールの値変更
        /// </summary>
        /// <param name="e">マウスイベントデータ</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (IsAutoScroll == false)
            {
                return;
            }

            // Every move is passed on, whether or not a middle-button drag is active, with this
            // grid as the sender.
            MouseMoveAutoScroll(this, e);
        }

        /// <summary>
        /// マウスの中ボタンを離すとスクロールの処理終了
        /// </summary>
        /// <param name="e">マウスボタンイベントデータ</param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            if (IsAutoScroll == false)
            {
                return;
            }

            // 中ボタンを離すと処理終了
            if (isAutoScrollStart)
            {
                // Only the flag is checked here, so releasing any button ends an active drag, not
                // just the middle one. The cursor override is removed, the timer and action are
                // cleared, and the capture is released.
                isAutoScrollStart = false;
                autoScrollEndPoint = new Point();
                Mouse.OverrideCursor = null;
                ClearAutoScrollAction();
                this.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// 自動スクロールの処理をクリア
        /// </summary>
        private void ClearAutoScrollAction()
        {
            autoScrollAction = null;
            // Does nothing to the timer when none exists; stopping it before dropping the
            // reference ends its ticks.
            if (autoScrollTimer != null)
            {
                autoScrollTimer.Stop();
                autoScrollTimer = null;
            }
        }

        /// <summary>
        /// 自動スクロールによるスクロールの処理を実行
        /// </summary>
        /// <param name="sender">タイマー</param>
        /// <param name="e">イベントデータ</param>
        private void AutoScrollDo(object sender, EventArgs e)
        {
            // 中ボタン押下かつ開始ポイントが設定されている
            if (isAutoScrollStart && Mouse.MiddleButton == MouseButtonState.Pressed)
            {
                // Reached only while the drag flag is set and Mouse.MiddleButton reports the
                // button still pressed; the action then runs only if the timer is currently
                // enabled.
                if (autoScrollTimer.IsEnabled)
                {
                    autoScrollAction?.Invoke(null);
                }
            }
            else
            {
                // Either the drag has ended or the middle button is no longer held, so the timer
                // is stopped and the action dropped, which ends repeated scrolling.
                ClearAutoScrollAction();
            }
        }

        /// <summary>
        /// 示している範囲が変更されてたら変更イベントを呼ぶ
        /// </summary>
        private void ViewCellChangedExecute()
        {
            // Computed fresh on every call; on the first call ActiveViewCellRanges is null, so the
            // event is always raised once.
            IEnumerable<CellRange> viewCellRanges = GetViewCellRanges(this);

            // 変更してなかったら何もしない
            if (ActiveViewCellRanges != null &&
                ActiveViewCellRanges.SequenceEqual(viewCellRanges))
            {
                return;
            }
            // Stored before raising, so handlers reading ActiveViewCellRanges see the new ranges.
            // SequenceEqual compares in order, so the same ranges listed in a different order
            // still count as a change.
            ActiveViewCellRanges = viewCellRanges;
            OnViewCellChanged(new ViewCellChangedEventArgs(
                viewCellRanges));
        }

        /// <summary>
        /// 示している範囲が変更されたときに発生するイベント
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected virtual void OnViewCellChanged(ViewCellChangedEventArgs e)
        {
            // イベント呼出
            ViewCellChanged?.Invoke(this, e);
        }

        /// <summary>
        /// 示している範囲が変更されてたら変更イベントを呼ぶ
        /// </summary>
        /// <param name="sizeInfo">サイズ情報</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // A size change can bring cells into view or push them out, so the visible ranges are
            // checked again.
            ViewCellChangedExecute();
        }

        /// <summary>
        /// 示している範囲が変更されてたら変更イベントを呼ぶ
        /// </summary>
        /// <param name="e">スクロールイベント情報</param>
        protected override void OnScrollChanged(SpreadScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);

            // Scrolling moves which rows and columns are on screen, so the ranges are recomputed
            // here.
            ViewCellChangedExecute();
        }

        /// <summary>
        /// 示している範囲が変更されてたら変更イベントを呼ぶ
        /// </summary>
        /// <param name="e">リサイズイベント情報</param>
        protected override void OnResizeEnded(ResizeEventArgs e)
        {
            base.OnResizeEnded(e);

            // A finished column or row resize can change how many cells fit, so the ranges are
            // rechecked.
            ViewCellChangedExecute();
        }
        #endregion

        /// <summary>
        /// 列タイプがButtonCellTypeの列を判定
        /// </summary>
        /// <param name="viewCellRanges">判定する列</param>
        /// <returns>判定結果</returns>
        private bool IsViewCellRangeButtonCell(IEnumerable<CellRange> viewCellRanges)
        {
            // Returns true at the first column, in any range, whose cell type is ButtonCellType; a
            // null or empty collection gives false. Columns are read through this.Columns, so
            // every range must lie within the grid's column count.
            if (viewCellRanges != null)
            {
                foreach (CellRange viewCellRange in viewCellRanges)
                {
                    for (int i = viewCellRange.Column; 
                        i < viewCellRange.Column + viewCellRange.ColumnCount; 
                        i++)
                    {
                        if (this.Columns[i].CellType is ButtonCellType)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// グリッドが表示している範囲を取得
        /// 行と列でそれぞれ連続している範囲を１つにしたCellRangeのコレクションをTrueValuesで返す
        /// </summary>
        /// <param name="grid">表示範囲を取得するグリッド</param>
        /// <returns>グリッドが表示している範囲</returns>
        public static IEnumerable<CellRange> GetViewCellRanges(GcSpreadGrid grid)
        {
            // Each row run is paired with each column run, giving their cross product. With row
            // run [0-9] and column runs [0-2] and [5-7], two CellRanges come back: (row 0, column
            // 0, 10 rows, 3 columns) and (row 0, column 5, 10 rows, 3 columns). An empty run list
            // on either side gives an empty result.
            List<CellRange> trueValues = new List<CellRange>();

            IEnumerable<ViewRangeValue> columnTrueValues
                 = GetViewColumnRanges(grid);
            IEnumerable<ViewRangeValue> rowTrueValues
                = GetViewRowRanges(grid);

            foreach (ViewRangeValue row in rowTrueValues)
            {
                foreach (ViewRangeValue column in columnTrueValues)
                {
                    trueValues.Add(new CellRange(
                        row.Start, column.Start,
                        row.Count, column.Count));
                }
            }
            return trueValues;
        }

        /// <summary>
        /// 画面上に表示している列の連続した範囲を取得
        /// </summary>
        /// <param name="grid">表示範囲を取得するグリッド</param>
        /// <returns>画面上に表示している列の連続した範囲</returns>
        private static IEnumerable<ViewRangeValue> GetViewColumnRanges(GcSpreadGrid grid)
        {
            List<ViewRangeValue> trueValues = new List<ViewRangeValue>();

            // With no visible column header, or no header rows, the whole column span is returned
            // as one run; with zero columns that run is Start 0, End -1, whose Count is 0.
            if (grid.ColumnHeader.IsVisible == false ||
                grid.ColumnHeader.RowCount == 0)
            {
                trueValues.Add(new ViewRangeValue(0, grid.ColumnCount - 1));
                return trueValues;
            }

            // Any exception during the scan discards partial runs and falls back to the whole
            // column span, so callers get every column rather than too few.
            try
            {
                // ↑画面上のCellRectを取得するのトリケラを行う関係でtry-catch
                // 例外が発生したら全列を描画

                ViewRangeValue trueValue = null;

                // 最後は全部falseにしたいからforの回数は+1
                for (int column = 0; column <= grid.ColumnCount; column++)
                {
                    // The loop runs one step past the last column, where gridColumn is null; that
                    // step closes a run still open at the end. Trace with five on-screen columns
                    // where column 2 is hidden: column 0 opens a run, 1 extends it, 2 closes it as
                    // [0-1], 3 opens another, 4 extends it, and the null step closes it as [3-4].
                    Column gridColumn = column < grid.ColumnCount ?
                        grid.Columns[column] : null;
                    // With no open run, a column starts one only if it is visible, has nonzero
                    // width, and GetCellDisplayBounds gives it a rectangle with nonzero width and
                    // height.
                    if (trueValue == null)
                    {
                        if (gridColumn == null)
                        {
                            // Past the last column with no run open, nothing is left to close.
                            break;
                        }

                        // セルが非表示かWidthが0の場合は表示できない
                        if (gridColumn.IsVisible == false ||
                            gridColumn.Width == 0)
                        {
                            continue;
                        }

                        // trueは抜けているセルがあるので、
                        // 行ヘッダーの描画領域でチェック
                        // 行ヘッダー有効かつ列数0を弾けば行ヘッダーのセルを取得できる
                        Rect rect = grid.GetCellDisplayBounds(0, column, SpreadArea.RowHeader);

                        // A zero-sized rectangle is treated as not on screen, so the column is
                        // skipped rather than starting a run.
                        if (rect.Width == 0 ||
                            rect.Height == 0)
                        {
                            continue;
                        }

                        // trueの範囲に追加
                        trueValue = new ViewRangeValue(column, column);
                    }
                    else
                    {
                        // 最後はElementにnullが入るから、
                        bool isNextFalse = false;
                        // An open run ends at the first column that is hidden, zero-width, has a
                        // zero-sized rectangle, or lies past the end.
                        if (gridColumn != null)
                        {
                            // そのほかは非表示かWidthが0の場合に今のtrueの範囲を終了
                            if (gridColumn.IsVisible == false ||
                                gridColumn.Width == 0)
                            {
                                isNextFalse = true;
                            }
                        }
                        else
                        {
                            isNextFalse = true;
                        }

                        // 描画できない部分を端から端まで描画しない対策に、
                        // セルの矩形を取得できなかったら描画しない。
                        if (isNextFalse == false)
                        {
                            Rect rect = grid.GetCellDisplayBounds(0, column, SpreadArea.RowHeader);

                            // 矩形の幅か高さが0なら表示範囲の終わり
                            if (rect.Width == 0 || rect.Height == 0)
                            {
                                isNextFalse = true;
                            }
                        }

                        if (isNextFalse == false)
                        {
                            continue;
                        }
                        // The column that ended the run is not part of it, so End is the column
                        // before; the scan then goes on and can open further runs.
                        trueValue.End = column - 1;
                        trueValues.Add(trueValue);
                        trueValue = null;
                    }
                }
            }
            catch
            {
                // どんな結果になっても時間をかけてでも全部描画
                trueValues.Clear();
                trueValues.Add(new ViewRangeValue(0, grid.ColumnCount - 1));
            }
            return trueValues;
        }

        /// <summary>
        /// 画面上に表示している行の連続した範囲を取得
        /// </summary>
        /// <param name="grid">表示範囲を取得するグリッド</param>
        /// <returns>画面上に表示している行の連続した範囲</returns>
        private static IEnumerable<ViewRangeValue> GetViewRowRanges(GcSpreadGrid grid)
        {
            List<ViewRangeValue> trueValues = new List<ViewRangeValue>();

            // Mirrors the column scan, with the row header guarding the whole-span shortcut and
            // bounds taken from the column header area; zero rows give Start 0, End -1.
            if (grid.RowHeader.IsVisible == false ||
                grid.RowHeader.ColumnCount == 0)
            {
                trueValues.Add(new ViewRangeValue(0, grid.RowCount - 1));
                return trueValues;
            }

            try
            {
                // ↑画面上のCellRectを取得するのトリケラを行う関係でtry-catch
                // 例外が発生したら全行を描画

                ViewRangeValue trueValue = null;

                // 最後は全部falseにしたいからforの回数は+1
                for (int row = 0; row <= grid.RowCount; row++)
                {
                    // One extra step with a null row closes a run still open after the last row.
                    Row gridRow = row < grid.RowCount ?
                        grid.Rows[row] : null;

                    if (trueValue == null)
                    {
                        if (gridRow == null)
                        {
                            break;
                        }

                        // セルが非表示かHeightが0の場合は表示できない
                        if (gridRow.IsVisible == false ||
                            gridRow.Height == 0)
                        {
                            continue;
                        }

                        // trueは抜けているセルがあるので、
                        // 行ヘッダーの描画領域でチェック
                        // 行数が0や列ヘッダーの行数が0を弾けば行/列ヘッダーのセルを取得できる
                        Rect rect = grid.GetCellDisplayBounds(row, 0, SpreadArea.ColumnHeader);

                        // 基点にジャンプしていると非表示になった一番上の行がtrueに追加されないのでそれを対策
                        if (rect.Width == 0 ||
                            rect.Height == 0)
                        {
                            // Rows whose bounds come back zero-sized are skipped, so a run starts
                            // only at a row that has an on-screen rectangle.
                            continue;
                        }

                        // trueの範囲に追加
                        trueValue = new ViewRangeValue(row, row);
                    }
                    else
                    {
                        // 最後はElementにnullが入るから、
                        bool isNextFalse = false;
                        if (gridRow != null)
                        {
                            // そのほかは非表示かHeightが0の場合に今のtrueの範囲を終了
                            if (gridRow.IsVisible == false ||
                                gridRow.Height == 0)
                            {
                                isNextFalse = true;
                            }
                        }
                        else
                        {
                            isNextFalse = true;
                        }

                        // 描画できない部分を端から端まで描画しない対策に、
                        // セルの矩形を取得できなかったら描画しない。
                        if (isNextFalse == false)
                        {
                            Rect rect = grid.GetCellDisplayBounds(row, 0, SpreadArea.ColumnHeader);

                            // Heightが0の行があると矩形が0になる場合がある
                            if (rect.Width == 0 || rect.Height == 0)
                            {
                                isNextFalse = true;
                            }
                        }

                        if (isNextFalse == false)
                        {
                            continue;
                        }
                        // The row that ended the run is excluded, so End is the row before it.
                        trueValue.End = row - 1;
                        trueValues.Add(trueValue);

                        // As with columns, scanning goes on so several separate row runs can be
                        // found.
                        trueValue = null;
                    }
                }
            }
            catch
            {
                // どんな結果になっても時間をかけてでも全行描画
                trueValues.Clear();
                trueValues.Add(new ViewRangeValue(0, grid.RowCount - 1));
            }
            return trueValues;
        }

        #region イベント

        /// <summary>
        /// 示している範囲が変更されたときに発生するイベントのデリゲート
        /// </summary>
        /// <param name="sender">イベント発生者</param>
        /// <param name="e">イベント引数</param>
        public delegate void ViewCellChangedEventHandler(object sender, ViewCellChangedEventArgs e);

        /// <summary>
        /// 示している範囲が変更されたときのイベント引数の定義
        /// </summary>
        public class ViewCellChangedEventArgs : EventArgs
        {
            /// <summary>
            /// 範囲変更のイベント引数を設定する
            /// </summary>
            /// <param name="viewCellRanges">示しているセルの範囲</param>
            public ViewCellChangedEventArgs(IEnumerable<CellRange> viewCellRanges)
            {
                this.ViewCellRanges = viewCellRanges;
            }

            /// <summary>
            /// 示している範囲を取得する
            /// </summary>
            public IEnumerable<CellRange> ViewCellRanges { get; private set; }
        }

        /// <summary>
        /// スタート～エンドの値を保持するクラス
        /// </summary>
        public class ViewRangeValue
        {
            /// <summary>
            /// 値を指定してインスタンスを生成
            /// </summary>
            /// <param name="start">Start引数</param>
            /// <param name="end">End引数</param>
            public ViewRangeValue(int start, int end)
            {
                Start = start;
                End = end;
            }

            /// <summary>
            /// Startを取得、設定
            /// </summary>
            public int Start { get; set; }

            /// <summary>
            /// Endを取得、設定
            /// </summary>
            public int End { get; set; }

            /// <summary>
            /// Endの数を取得
            /// Count = End - Start + 1
            /// </summary>
            public int Count
            {
                get
                {
                    // Inclusive count: Start 3 and End 7 give 5, and Start 0 with End -1 gives 0.
                    return this.End - this.Start + 1;
                }
            }

            /// <summary>
            /// オブジェクト同士の値が同値判定
            /// </summary>
            /// <param name="obj">判定オブジェクト</param>
            /// <returns>判定結果</returns>
            public override bool Equals(object obj)
            {
                // Equal when the other object is a ViewRangeValue with the same Start and End;
                // null or any other type gives false.
                ViewRangeValue target = obj as ViewRangeValue;
                if (target == null)
                {
                    return false;
                }
                if (this.Start == target.Start &&
                    this.End == target.End)
                {
                    return true;
                }
                return false;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Start,Endの値を文字列で取得
            /// </summary>
            /// <returns>文字列</returns>
            public override string ToString()
            {
                return string.Format("Start={0}, End={1}", Start, End);
            }
        }
        #endregion
    }
}
