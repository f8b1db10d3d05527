/*
 * Records which grid cells have been marked, using a sparse bit set. A dictionary keyed by row
 * holds a list of 64-bit words for that row, with one bit per column. SetState(row, col) turns a
 * bit on and GetState reads it; both go through one private method whose isSet flag chooses the
 * action. Only the first set creates the dictionary. Clear empties it, and Count reports how many
 * rows hold entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// グリッドコントロールのセル更新状態列挙クラス
    /// </summary>
    public class GridCellUpdateState
    {
        /// <summary>
        /// 更新フラグ
        /// </summary>
        /// <example>
        /// 例）1行3列のフラグが入っているとき
        /// flagDic = [0][0b101]
        /// </example>
        private Dictionary<int, List<ulong>> flagDic = null;

        /// <summary>
        /// フラグが格納された要素数を取得する
        /// </summary>
        public int Count
        {
            get
            {
                if (this.flagDic != null)
                {
                    // Counts rows, not cells: each key is a row that has had at least one SetState
                    // call since the last Clear.
                    return this.flagDic.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// 最大行数を取得または設定する
        /// </summary>
        public int? MaxRowCount { get; set; } = null;

        /// <summary>
        /// フラグをクリアする
        /// </summary>
        public void Clear()
        {
            // Keeps the dictionary instance and empties it; before any SetState there is nothing
            // to clear.
            if (this.flagDic != null)
            {
                this.flagDic.Clear();
            }
        }

        /// <summary>
        /// 指定位置の状態を1つに設定する
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        public void SetState(int row, int col)
        {
            this.SetState(row, col, true);
        }

        /// <summary>
        /// 指定位置の状態を取得する
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <returns>trueならすでに更新済み</returns>
        public bool GetState(int row, int col)
        {
            return this.SetState(row, col, false);
        }

        /// <summary>
        /// 指定位置の状態を設定または取得する
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <param name="isSet">設定時はTrue</param>
        /// <returns>設定状態</returns>
        private bool SetState(int row, int col, bool isSet)
        {
            bool state = false;
            // A read before any set returns false without allocating; only a set creates the
            // dictionary.
            if (this.flagDic == null)
            {
                if (isSet == true)
                {
                    this.flagDic = new Dictionary<int, List<ulong>>();
                }
                else
                {
                    return state;
                }
            }

            // 設定ビット数
            int bitCount = sizeof(ulong) * 8;
            // 格納位置
            int colFlagCount = col / bitCount;
            // ビット位置
            int colSetting = col - (colFlagCount * bitCount);
            // 設定値(左端が0ビット目)
            ulong value = 1UL << (bitCount - colSetting - 1);

            // Each word holds 64 columns, and column 0 of a word is its most significant bit. For
            // col 70: word index 70 / 64 = 1, bit offset 70 - 64 = 6, and value 1UL << (64 - 6 -
            // 1) = 1UL << 57.
            if (this.flagDic.ContainsKey(row))
            {
                List<ulong> cols = this.flagDic[row];
                if (isSet == true)
                {
                    //格納位置の値が足りなければ初期化
                    if (colFlagCount >= cols.Count)
                    {
                        // Grows the row's list with zero words up to the target index: a row
                        // holding one word that is given col 130 (word 2) gains two words.
                        int loopCount = colFlagCount - cols.Count + 1;
                        for ( int i=0; i<loopCount; i++)
                        {
                            cols.Add(0);
                        }
                    }
                    // ORをとって追加
                    cols[colFlagCount] = cols[colFlagCount] | value;
                }
                else
                {
                    // ビットが立っていたら更新済み
                    if (colFlagCount < cols.Count &&
                        (cols[colFlagCount] & value) != 0)
                    {
                        // A word index beyond the row's list reads as unset instead of throwing.
                        state = true;
                    }
                }
            }
            else if(isSet == true)
            {
                // 設定がなくて、格納位置まで初期化
                List<ulong> cols = new List<ulong>();
                // A new row gets a zero word for every index up to the target, so col 130 creates
                // three words with only the last one nonzero.
                for (int i = 0; i <= colFlagCount; i++)
                {
                    cols.Add(0);
                }
                // 格納位置に設定したビットを追加
                cols[colFlagCount] = value;
                this.flagDic.Add(row, cols);
            }

            return state;
        }
    }
}
