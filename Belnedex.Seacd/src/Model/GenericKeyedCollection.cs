/*
 * A KeyedCollection whose key is each item's IEntityKey.Key. It adds a lookup that returns default
 * instead of throwing, and add methods that skip items whose key is already present.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// ジェネリック型のKeyedCollectionクラス。
    /// </summary>
    /// <typeparam name="TKey">キーのクラス型。</typeparam>
    /// <typeparam name="TItem">項目のクラス型。</typeparam>
    public class GenericKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem>
        where TItem : IEntityKey<TKey>
    {
        #region  オーバーライド

        /// <summary>
        /// 項目からキーを抽出する。
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override TKey GetKeyForItem(TItem item)
        {
            return item.Key;
        }
        #endregion 

        /// <summary>
        /// キーを指定して項目を取り出す
        /// なければnull
        /// </summary>
        /// <param name="key"></param>
        /// <returns>キーに該当する項目ない場合はnullです。</returns>
        public TItem TryItem(TKey key)
        {
            TItem value = default(TItem);
            // Contains(key) is checked first because the indexer throws KeyNotFoundException for a
            // missing key. For reference types a miss returns null.
            if (this.Contains(key))
            {
                value = this[key];
            }
            return value;
        }

        /// <summary>
        /// キーを含んでいるかどうかを取得します。
        /// </summary>
        /// <param name="item">項目。</param>
        /// <returns>含んでる場合はtrue。</returns>
        public bool ContainsKey(TItem item)
        {
            // Matches by key, so a different object with the same Key also counts as contained.
            return this.Contains(item.Key);
        }

        /// <summary>
        /// 範囲指定で項目を追加する。既にあるキーは追加しない。
        /// </summary>
        /// <param name="collection"></param>
        public void AddRange(IEnumerable<TItem> collection)
        {
            if (collection != null)
            {
                foreach (TItem item in collection)
                {
                    AddItem(item);
                }
            }
        }

        /// <summary>
        /// 項目を追加する。既にあるキーは追加しない。
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(TItem item)
        {
            // KeyedCollection.Add throws ArgumentException on a duplicate key; checking first
            // turns a duplicate into a silent no-op that keeps the first item. Example: adding A
            // with key 1 and then B with key 1 leaves only A.
            if (!this.Contains(item.Key))
            {
                this.Add(item);
            }
        }
    }

}
