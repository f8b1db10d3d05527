/*
 * Groups changes into undoable records. BeginRecord pushes a DoRecorder and makes this server the
 * thread's current one. While a record is open, the static SetNewValue and the recorded
 * collections send each applied change through Record into the innermost recorder. EndRecord
 * merges a nested record into its outer one, or moves an outermost, non-empty record onto the Undo
 * list. UndoOne and RedoOne move records between the two lists, and they replay under the
 * executing flag so the replay is not recorded again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Belnedex.DoRecord
{
    /// <summary>
    /// Undo/Redo の記録サーバ。
    /// BeginRecord で開いた記録に、その間に SetNewValue と記録コレクションで行われた変更が入り、
    /// EndRecord で一つの Undo 単位になる。
    /// SetNewValue は静的: 値を設定するモデルは自分のサーバを知らず、いま記録を開いているサーバに記録される。
    /// </summary>
    public class DoRecordServer
    {
        /// <summary>
        /// このスレッドで記録を開いているサーバ (開いていなければ null)。
        /// スレッドごと: 記録は画面のスレッドで開かれ、裏のスレッド (検証など) の変更はそれに入らない。
        /// </summary>
        [ThreadStatic]
        private static DoRecordServer recordingServer;

        /// <summary>開いている記録 (入れ子の場合は末尾が最も内側)</summary>
        private readonly List<DoRecorder> openRecorders = new List<DoRecorder>();

        /// <summary>PauseRecord の回数</summary>
        private int pauseCount;

        /// <summary>Undo/Redo の実行中か</summary>
        private bool isExecuting;

        public DoRecordServer()
        {
            this.UndoRecorders = new ObservableCollection<DoRecorder>();
            this.RedoRecorders = new ObservableCollection<DoRecorder>();
        }

        /// <summary>Undo の保持最大回数 (0 以下は無制限)</summary>
        public int Capacity { get; set; }

        /// <summary>Undo できる記録 (古い順)</summary>
        public ObservableCollection<DoRecorder> UndoRecorders { get; private set; }

        /// <summary>Redo できる記録 (古い順: 末尾が次に Redo される)</summary>
        public ObservableCollection<DoRecorder> RedoRecorders { get; private set; }

        /// <summary>記録が確定・Undo・Redo・クリアされた時に発生する</summary>
        public event EventHandler RecordChanged;

        public bool CanUndoExecute
        {
            // This stays false while any record is open, so an undo cannot interleave with a
            // recording in progress.
            get { return this.UndoRecorders.Count > 0 && this.openRecorders.Count == 0; }
        }

        public bool CanRedoExecute
        {
            get { return this.RedoRecorders.Count > 0 && this.openRecorders.Count == 0; }
        }

        /// <summary>
        /// 値を設定し、記録中ならその変更を記録する。
        /// </summary>
        /// <returns>値が変わった (設定した) か。新旧が等しければ何もせず false。</returns>
        public static bool SetNewValue<T>(DoRecordValue<T> value)
        {
            // Values compared with object.Equals: old 3 and new 3 return false before the do
            // action, so the setter assigns nothing and nothing is recorded.
            if (!value.IsChanged)
            {
                return false;
            }
            // The change is applied here; Record only stores it.
            value.Redo();
            Record(value);
            return true;
        }

        /// <summary>
        /// 実行済みの変更を、記録中なら記録する。
        /// </summary>
        internal static void Record(IDoRecordValue value)
        {
            var server = recordingServer;
            // Every condition must hold. The executing flag matters when CancelRecord undoes an
            // inner record while an outer one is still open: setters replayed by that undo would
            // otherwise land in the outer record.
            if (server != null && server.pauseCount == 0 && !server.isExecuting && server.openRecorders.Count > 0)
            {
                // Only the innermost open recorder receives the change.
                server.openRecorders[server.openRecorders.Count - 1].Add(value);
            }
        }

        /// <summary>
        /// 記録を開始する。記録中に呼ばれた場合は入れ子になり、閉じた時に外側の記録に含まれる。
        /// </summary>
        public DoRecorder BeginRecord(string name)
        {
            var recorder = new DoRecorder(name);
            this.openRecorders.Add(recorder);
            // A later server beginning on this thread takes over as the thread's current server.
            recordingServer = this;
            return recorder;
        }

        /// <summary>
        /// 記録を終了し、Undo できる記録にする (入れ子なら外側の記録に加える)。
        /// </summary>
        public void EndRecord(DoRecorder recorder)
        {
            // An unknown or already closed recorder is ignored.
            if (!this.Close(recorder))
            {
                return;
            }

            if (this.openRecorders.Count > 0)
            {
                // In a nested record, the changes are appended to the outer record in order; no
                // Undo entry is made and no event is raised.
                var outer = this.openRecorders[this.openRecorders.Count - 1];
                foreach (var item in recorder.Items)
                {
                    outer.Add(item);
                }
                return;
            }

            // An empty outermost record is dropped; the Redo list is kept and no event is raised.
            if (recorder.Items.Count == 0)
            {
                return;
            }

            this.UndoRecorders.Add(recorder);
            // A new record invalidates the redo history.
            this.RedoRecorders.Clear();
            // The oldest records are trimmed from the front: with Capacity 3 and four entries,
            // index 0 is removed once.
            while (this.Capacity > 0 && this.UndoRecorders.Count > this.Capacity)
            {
                this.UndoRecorders.RemoveAt(0);
            }
            this.OnRecordChanged();
        }

        /// <summary>
        /// 記録を破棄する。
        /// </summary>
        /// <param name="isUndo">true なら記録した変更を元に戻してから破棄する</param>
        public void CancelRecord(DoRecorder recorder, bool isUndo)
        {
            if (!this.Close(recorder))
            {
                return;
            }
            // When isUndo is false, the changes stay applied but can no longer be undone; when
            // true, they are reverted without being recorded.
            if (isUndo)
            {
                this.Execute(recorder.Undo);
            }
        }

        /// <summary>記録を一時停止する (ResumeRecord と対で呼ぶ)</summary>
        public void PauseRecord()
        {
            // This is a counter, so nested Pause/Resume pairs work; a Resume without a matching
            // Pause is ignored.
            this.pauseCount++;
        }

        /// <summary>記録を再開する</summary>
        public void ResumeRecord()
        {
            if (this.pauseCount > 0)
            {
                this.pauseCount--;
            }
        }

        /// <summary>最後の記録を元に戻す</summary>
        public void UndoExecute()
        {
            if (!this.CanUndoExecute)
            {
                return;
            }
            this.UndoOne();
            this.OnRecordChanged();
        }

        /// <summary>最後の記録を やり直す</summary>
        public void RedoExecute()
        {
            if (!this.CanRedoExecute)
            {
                return;
            }
            this.RedoOne();
            this.OnRecordChanged();
        }

        /// <summary>指定の記録まで (それを含めて) 新しい順に元に戻す</summary>
        public void UndoRangeExecute(DoRecorder recorder)
        {
            if (!this.CanUndoExecute || !this.UndoRecorders.Contains(recorder))
            {
                return;
            }
            // The Contains check guarantees the loop ends. With an Undo list of [A, B, C] and
            // target B, C and then B are undone; the Redo list ends [C, B], so B is the next to
            // redo.
            while (this.UndoOne() != recorder)
            {
            }
            this.OnRecordChanged();
        }

        /// <summary>指定の記録まで (それを含めて) やり直す</summary>
        public void RedoRangeExecute(DoRecorder recorder)
        {
            if (!this.CanRedoExecute || !this.RedoRecorders.Contains(recorder))
            {
                return;
            }
            // The mirror of the undo loop: records are redone newest-first from the Redo list
            // until the target has been redone.
            while (this.RedoOne() != recorder)
            {
            }
            this.OnRecordChanged();
        }

        /// <summary>Undo・Redo の記録をすべて消す</summary>
        public void Clear()
        {
            // Open records are left untouched.
            this.UndoRecorders.Clear();
            this.RedoRecorders.Clear();
            this.OnRecordChanged();
        }

        private DoRecorder UndoOne()
        {
            // Callers check that the list is non-empty first. The record is popped, undone, then
            // pushed onto Redo.
            var recorder = this.UndoRecorders[this.UndoRecorders.Count - 1];
            this.UndoRecorders.RemoveAt(this.UndoRecorders.Count - 1);
            this.Execute(recorder.Undo);
            this.RedoRecorders.Add(recorder);
            return recorder;
        }

        private DoRecorder RedoOne()
        {
            var recorder = this.RedoRecorders[this.RedoRecorders.Count - 1];
            this.RedoRecorders.RemoveAt(this.RedoRecorders.Count - 1);
            this.Execute(recorder.Redo);
            this.UndoRecorders.Add(recorder);
            return recorder;
        }

        /// <summary>変更を記録せずに実行する</summary>
        private void Execute(Action action)
        {
            this.isExecuting = true;
            try
            {
                action();
            }
            finally
            {
                // The finally resets the flag even when an undo or redo action throws.
                this.isExecuting = false;
            }
        }

        /// <summary>開いている記録を閉じる (内側に残った記録も閉じる)</summary>
        private bool Close(DoRecorder recorder)
        {
            // LastIndexOf picks the innermost occurrence. RemoveRange also closes any records
            // opened after it: with open records [A, B, C], closing A removes all three, and the
            // changes in B and C are not merged into A.
            int index = this.openRecorders.LastIndexOf(recorder);
            if (recorder == null || index < 0)
            {
                return false;
            }
            this.openRecorders.RemoveRange(index, this.openRecorders.Count - index);
            // The thread's server is cleared only if it is still this one, so a server that has
            // taken over is left in place.
            if (this.openRecorders.Count == 0 && recordingServer == this)
            {
                recordingServer = null;
            }
            return true;
        }

        private void OnRecordChanged()
        {
            this.RecordChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
