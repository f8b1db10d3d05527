/*
 * A concrete IGrouping that pairs a key with a list of elements. It can be built by hand from a
 * key and list, or taken as a snapshot of an existing LINQ group.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// IGrouping共通実装クラス
    /// </summary>
    /// <typeparam name="TKey">グループキーの型</typeparam>
    /// <typeparam name="TElement">グループ要素の型</typeparam>
    public class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
    {
        /// <summary>
        /// this[int]の隠実装内容.
        /// </summary>
        private readonly IList<TElement> elements;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="grouping">グループ</param>
        public Grouping(IGrouping<TKey, TElement> grouping)
            : this(grouping.Key, grouping.ToList())
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Grouping(TKey key, IList<TElement> elements)
        {
            this.Key = key;
            // Stores the list reference itself, so later changes to that list show up when this
            // group is enumerated.
            this.elements = elements;
        }

        /// <summary>
        /// グループキー
        /// </summary>
        public TKey Key
        {
            get;
            private set;
        }

        /// <summary>
        /// IEnumerableの実装.
        /// </summary>
        public IEnumerator<TElement> GetEnumerator()
        {
            // Enumeration follows the stored list. The IGrouping constructor passes
            // grouping.ToList(), so a group taken from a query is materialized once and not
            // re-evaluated.
            return this.elements.GetEnumerator();
        }

        /// <summary>
        /// IEnumerableの実装.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// 文字列変換
        /// </summary>
        public override string ToString()
        {
            return this.Key.ToString() + ", " + this.elements.ToString();
        }
    }
}
