/*
 * A recorded list that is also searchable by each item's Key. Lookups scan linearly, and nothing
 * enforces unique keys, so with duplicates the first match in list order wins.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.DoRecord
{
    /// <summary>
    /// キーで引ける、変更を記録する一覧。
    /// </summary>
    public class DoRecordKeyList<TKey, TValue> : DoRecordList<TValue>
        where TValue : EntityKeyBase<TKey>
    {
        /// <summary>キーの要素 (無ければ KeyNotFoundException)</summary>
        public TValue this[TKey key]
        {
            get
            {
                TValue item = this.TryItem(key);
                if (item == null)
                {
                    // The message is the key's text, or null when the key itself is null.
                    throw new KeyNotFoundException(key?.ToString());
                }
                return item;
            }
        }

        /// <summary>キーの要素 (無ければ null)</summary>
        public TValue TryItem(TKey key)
        {
            var comparer = EqualityComparer<TKey>.Default;
            // Null items are skipped; the default comparer lets a null key match an item whose Key
            // is null.
            return this.FirstOrDefault(item => item != null && comparer.Equals(item.Key, key));
        }

        /// <summary>キーの要素があるか</summary>
        public bool Contains(TKey key)
        {
            return this.TryItem(key) != null;
        }
    }
}
