/*
 * A collection whose insert, remove, set and clear overrides first apply the change and then pass
 * DoRecordServer an undo/redo action pair, which is kept only while a record is open. The pairs
 * call the base methods directly, so replaying them never records again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Belnedex.DoRecord
{
    /// <summary>
    /// 変更を記録する一覧: 記録中の追加・削除・置換は、その記録の Undo で元に戻り Redo でやり直される。
    /// </summary>
    public class DoRecordList<T> : Collection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            // Copying first lets AddRange(this) run without modifying the sequence being
            // enumerated; each item becomes its own recorded insert.
            foreach (var item in new List<T>(items))
            {
                this.Add(item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            DoRecordServer.Record(new DoRecordAction(() => "Insert " + item,
                () => base.InsertItem(index, item),
                () => base.RemoveItem(index)));
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            // The undo is index-based: with [a, b, c], removing index 1 is undone by inserting b
            // at 1. This holds because DoRecorder undoes later changes first, which restores the
            // list state each action expects.
            DoRecordServer.Record(new DoRecordAction(() => "Remove " + item,
                () => base.RemoveItem(index),
                () => base.InsertItem(index, item)));
        }

        protected override void SetItem(int index, T item)
        {
            T oldItem = this[index];
            base.SetItem(index, item);
            DoRecordServer.Record(new DoRecordAction(() => "Set " + item,
                () => base.SetItem(index, item),
                () => base.SetItem(index, oldItem)));
        }

        protected override void ClearItems()
        {
            var oldItems = new List<T>(this);
            base.ClearItems();
            DoRecordServer.Record(new DoRecordAction(() => "Clear",
                () => base.ClearItems(),
                () =>
                {
                    // The saved items are reinserted at their original indices, from 0 upward.
                    for (int i = 0; i < oldItems.Count; i++)
                    {
                        base.InsertItem(i, oldItems[i]);
                    }
                }));
        }
    }
}
