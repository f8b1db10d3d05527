using System;

namespace Belnedex.DoRecord
{
    /// <summary>
    /// One recorded change: it can be put back (Undo) and applied again (Redo).
    /// </summary>
    public interface IDoRecordValue
    {
        /// <summary>変更前の値の文字列</summary>
        string OldValueString { get; }

        /// <summary>変更後の値の文字列</summary>
        string NewValueString { get; }

        /// <summary>変更を元に戻す</summary>
        void Undo();

        /// <summary>変更をやり直す</summary>
        void Redo();
    }

    /// <summary>
    /// 値の変更記録: the new and the old value, the action that applies a value and the one that puts the old value back.
    /// </summary>
    public class DoRecordValue<T> : IDoRecordValue
    {
        private readonly Action<T> doAction;
        private readonly Action<T> undoAction;

        /// <param name="newValue">新しい値</param>
        /// <param name="oldValue">現在(変更前)の値</param>
        /// <param name="doAction">新しい値を設定する処理 (実行・Redo時に newValue で呼ばれる)</param>
        /// <param name="undoAction">元の値に戻す処理 (Undo時に oldValue で呼ばれる)</param>
        public DoRecordValue(T newValue, T oldValue, Action<T> doAction, Action<T> undoAction)
        {
            this.NewValue = newValue;
            this.OldValue = oldValue;
            this.doAction = doAction;
            this.undoAction = undoAction;
        }

        /// <param name="newValue">新しい値</param>
        /// <param name="oldValue">現在(変更前)の値</param>
        /// <param name="setAction">値を設定する処理 (実行・Redo 時は newValue、Undo 時は oldValue で呼ばれる)</param>
        public DoRecordValue(T newValue, T oldValue, Action<T> setAction)
            : this(newValue, oldValue, setAction, setAction)
        {
        }

        public T NewValue { get; private set; }

        public T OldValue { get; private set; }

        public string OldValueString { get { return this.OldValue?.ToString(); } }

        public string NewValueString { get { return this.NewValue?.ToString(); } }

        /// <summary>新旧の値が異なるか</summary>
        internal bool IsChanged
        {
            get { return !object.Equals(this.NewValue, this.OldValue); }
        }

        public void Undo()
        {
            this.undoAction?.Invoke(this.OldValue);
        }

        public void Redo()
        {
            this.doAction?.Invoke(this.NewValue);
        }
    }

    /// <summary>
    /// A change made by an action pair (collection operations).
    /// </summary>
    internal class DoRecordAction : IDoRecordValue
    {
        private readonly Func<string> text;
        private readonly Action redoAction;
        private readonly Action undoAction;

        /// <param name="text">The change's text, made only when asked (an item's text may need the whole project).</param>
        public DoRecordAction(Func<string> text, Action redoAction, Action undoAction)
        {
            this.text = text;
            this.redoAction = redoAction;
            this.undoAction = undoAction;
        }

        public string OldValueString { get { return null; } }

        public string NewValueString { get { return this.text(); } }

        public void Undo()
        {
            this.undoAction();
        }

        public void Redo()
        {
            this.redoAction();
        }
    }
}
