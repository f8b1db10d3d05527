/*
 * A recorded list searchable by each item's Uid. Lookups scan linearly and return the first match.
 * Removing by Uid goes through the recorded RemoveItem, and AddRange skips items whose Uid is
 * already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.CommonEntity;

namespace Belnedex.DoRecord
{
    /// <summary>
    /// Uid で引ける、変更を記録する一覧。
    /// </summary>
    public class DoRecordUidList<T> : DoRecordList<T>
        where T : IEntityUid
    {
        /// <summary>Uid の要素 (無ければ KeyNotFoundException)</summary>
        public T this[Guid uid]
        {
            get
            {
                T item = this.TryItem(uid);
                if (item == null)
                {
                    throw new KeyNotFoundException(uid.ToString());
                }
                return item;
            }
        }

        /// <summary>Uid の要素 (無ければ既定値)</summary>
        public T TryItem(Guid uid)
        {
            // Null items are skipped; with no match, the result is default(T).
            return this.FirstOrDefault(item => item != null && item.Uid == uid);
        }

        /// <summary>Uid の要素があるか</summary>
        public bool Contains(Guid uid)
        {
            return this.Any(item => item != null && item.Uid == uid);
        }

        /// <summary>Uid の要素を取り除く</summary>
        /// <returns>取り除いたか</returns>
        public bool Remove(Guid uid)
        {
            // An unknown Uid returns false without touching the list; otherwise Collection.Remove
            // goes through the overridden RemoveItem, so the removal is recorded.
            T item = this.TryItem(uid);
            return item != null && this.Remove(item);
        }

        /// <summary>追加する。すでにある Uid の要素は加えない。</summary>
        public new void AddRange(IEnumerable<T> items)
        {
            // The copy lets AddRange(this) enumerate safely.
            foreach (var item in new List<T>(items))
            {
                // The check runs against the list as it grows, so duplicates inside the batch are
                // also dropped: adding A and B that share a Uid keeps only A.
                if (this.TryItem(item.Uid) == null)
                {
                    this.Add(item);
                }
            }
        }
    }
}
