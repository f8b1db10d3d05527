using System.Collections.Generic;

namespace Belnedex.DoRecord
{
    /// <summary>
    /// 一回の記録 (BeginRecord から EndRecord まで): the changes one user operation made, undone and redone together.
    /// </summary>
    public class DoRecorder
    {
        private readonly List<IDoRecordValue> items = new List<IDoRecordValue>();

        internal DoRecorder(string name)
        {
            this.Name = name;
        }

        /// <summary>記録名 (Undo/Redo の一覧に表示する)</summary>
        public string Name { get; private set; }

        /// <summary>記録された変更 (変更順)</summary>
        public IList<IDoRecordValue> Items { get { return this.items; } }

        internal void Add(IDoRecordValue value)
        {
            this.items.Add(value);
        }

        /// <summary>後の変更から順に元に戻す</summary>
        internal void Undo()
        {
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                this.items[i].Undo();
            }
        }

        /// <summary>変更順にやり直す</summary>
        internal void Redo()
        {
            foreach (var item in this.items)
            {
                item.Redo();
            }
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
