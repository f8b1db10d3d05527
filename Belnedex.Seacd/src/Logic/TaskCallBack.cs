/*
 * Runs one function in the background each time Run is called and passes its result to the
 * callback given with that call. Each call is tracked by a TaskInfo in a shared list. RunAsync
 * executes the function on the thread pool under a lock, so overlapping runs execute one at a
 * time, then invokes the callback and removes the entry. Close clears every pending callback, so
 * runs still in flight finish without calling back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// コールバック機能付きTask実行クラス
    /// 次の関数を呼ぶ処理は、すぐ実行しない場合や、タイミングによって実行しなくなることがある
    /// 本クラスを介してコールバック機能を使うことで、非同期で実行され、その次の関数を呼ぶ処理をコールバックとして登録できるので
    /// 遅延実行などが可能となる。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TaskCallBack<T>
    {
        /// <summary>非同期実行する関数</summary>
        private readonly Func<T> taskFunc = null;
        /// <summary>非同期実行情報</summary>
        private readonly List<TaskInfo> taskInfos = new List<TaskInfo>();
        /// <summary>実行中に他の関数に抢占されないため、Lockオブジェクト</summary>
        private readonly object taskLock = new object();

        /// <summary>コンストラクタ</summary>
        /// <param name="taskFunc">非同期実行する関数</param>
        public TaskCallBack(Func<T> taskFunc)
        {
            this.taskFunc = taskFunc;
        }

        /// <summary>
        /// 実行中断
        /// このクラスがアクションを登録したクラスの情報を完全にクリアするため
        /// このクラスを実行中止させたり、世代交代させたり、オブジェクトを廃棄する際はこの関数を実行しましょう
        /// </summary>
        public void Close()
        {
            foreach(var item in taskInfos)
            {
                // The callback is set to null, not just dropped from the list, because RunAsync
                // keeps its own TaskInfo reference and checks this property after the function
                // returns.
                item.CallBackAction = null;
            }
            taskInfos.Clear();
        }

        /// <summary>実行</summary>
        /// <param name="callBackAction">コールバック関数</param>
        public void Run(Action<T> callBackAction)
        {
            var item = new TaskInfo();
            // Index is the list size at registration, so two pending runs get 0 and then 1.
            item.Index = taskInfos.Count;
            item.CallBackAction = callBackAction;
            // The entry is added before RunAsync starts so that its finally block has an entry to
            // remove.
            taskInfos.Add(item);

            item.TaskItem = this.RunAsync(item);
        }

        /// <summary>非同期実行する関数</summary>
        /// <param name="taskInfo">Taskの情報</param>
        /// <returns>Taskの実行結果が帰る</returns>
        private async Task<T> RunAsync(TaskInfo taskInfo)
        {
            T result;
            try
            {
                result = await Task.Run<T>(() =>
                {
                    lock(taskLock)
                    {
                        // Because this holds taskLock, a second Run waits here until the first
                        // function returns.
                        return this.taskFunc.Invoke();
                    }
                });

                if (taskInfo.CallBackAction != null) taskInfo.CallBackAction.Invoke(result);
            }
            finally
            {
                // This runs even when the function or callback throws. After Close the list is
                // already empty, so there is nothing left to remove.
                taskInfos.Remove(taskInfo);
            }

            return result;
        }

        /// <summary>タスク情報</summary>
        private class TaskInfo
        {
            public int Index { get; set; }
            public Task<T> TaskItem { get; set; } = null;
            public Action<T> CallBackAction { get; set; } = null;
        }
    }
}
