using Belnedex.CommonEntity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// Uidをキーとするコレクションです。
	/// </summary>
	public class UidCollection<TItem> : KeyedCollection<Guid, TItem>
		where TItem : IEntityUid
	{
		/// <summary>
		/// 要素からキーを取得します。
		/// </summary>
		protected override Guid GetKeyForItem(TItem item)
		{
			return item.Uid;
		}

        /// <summary>
        /// 指定したkeyのアイテムが存在する場合は、そのアイテムを返します。存在しない場合はnullを返します。
        /// </summary>
        /// <param name="key">取得したいアイテムのkeyを渡します。</param>
        /// <returns>指定したアイテムを返します。</returns>
        public TItem TryItem(Guid key)
		{
			// For a reference TItem a missing key gives null; for a value type it gives that
			// type's default.
			TItem val = default(TItem);
			if (this.Contains(key))
			{
				val = this[key];
			}
			return val;
		}

		/// <summary>
		/// 指定したアイテムを含むかどうか
		/// </summary>
		/// <param name="item">アイテムを渡します。</param>
		/// <returns>trueまたはfalseを返します。</returns>
		public bool ContainsKey(TItem item)
		{
			return this.Contains(item.Uid);
		}

		/// <summary>
		/// 範囲を追加します。
		/// </summary>
		/// <param name="collection">追加するコレクションを渡します。</param>
		public void AddRange(IEnumerable<TItem> collection)
		{
			if (collection != null)
			{
				foreach (TItem item in collection)
				{
					this.AddItem(item);
				}
			}
		}

		/// <summary>
		/// 要素を追加します。
		/// </summary>
		/// <param name="item">追加するアイテムを渡します。</param>
		public void AddItem(TItem item)
		{
			// Duplicate UIDs are skipped silently instead of throwing as KeyedCollection.Add
			// would; the first item with a given UID wins.
			if (!this.Contains(item.Uid))
			{
				this.Add(item);
			}
		}
	}
}
