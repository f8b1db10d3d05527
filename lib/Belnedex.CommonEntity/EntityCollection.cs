/*
 * A keyed list of entities indexed by each item's Uid, with no undo recording; KeyedCollection
 * rejects a second item with an existing Uid.
 */
using System;
using System.Collections.ObjectModel;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// Uid で引けるエンティティの一覧 (変更を記録しない)。
    /// </summary>
    public class EntityCollection<T> : KeyedCollection<Guid, T>
        where T : IEntityUid
    {
        protected override Guid GetKeyForItem(T item)
        {
            return item.Uid;
        }
    }
}
