/*
 * Keeps the airflow drawing's error list for a view and loads it lazily through the project's
 * VAirflowErrorInfosTask. The first read of ErrorInfos starts the task and returns the current
 * value (null at first). The callback then stores the result and raises PropertyChanged so that
 * bindings read the list again. errorInfosUpdated prevents a second start; Update clears it to
 * allow a reload, and ClearData sets it to block one.
 */
using System;
using System.Collections.Generic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 換気エアフロー図の不備一覧の ViewModel
    /// </summary>
    public class VAirflowErrorListViewModel : ViewModelBase
    {
        /// <summary>不備情報（読み込むまで null）</summary>
        private IEnumerable<ErrorInfo> errorInfos;

        /// <summary>不備情報の読み込みを始めたら true</summary>
        private bool errorInfosUpdated;

        /// <summary>不備情報を選んだとき（一覧の項目をダブルクリックしたとき）</summary>
        public event EventHandler<ErrorInfoSelectedEventArgs> ErrorInfoSelected;

        /// <summary>
        /// 選んだ不備情報
        /// </summary>
        public class ErrorInfoSelectedEventArgs : EventArgs
        {
            public ErrorInfoSelectedEventArgs(ErrorInfo errorInfo)
            {
                ErrorInfo = errorInfo;
            }

            public ErrorInfo ErrorInfo { get; }
        }

        /// <summary>一覧で選んでいる不備情報</summary>
        public ErrorInfo SelectedErrorInfo { get; set; }

        /// <summary>
        /// 不備情報（初めて読むときに案件から作らせ、できたら通知する）
        /// </summary>
        public IEnumerable<ErrorInfo> ErrorInfos
        {
            get
            {
                // The flag is set before the task is run, so any read made before the callback
                // arrives does not start another task.
                if (!errorInfosUpdated)
                {
                    errorInfosUpdated = true;
                    // Without a current project the flag still stays true, so nothing loads until
                    // Update resets it.
                    if (Project.IsCurrent)
                    {
                        Project.Current.ErrorInfoContainer.VAirflowErrorInfosTask.Run(ErrorInfosCallBack);
                    }
                }
                return errorInfos;
            }
        }

        private void ErrorInfosCallBack(IEnumerable<ErrorInfo> errorInfos)
        {
            this.errorInfos = errorInfos;
            // The second read caused by this notification finds the flag set and simply returns
            // the new list.
            OnPropertyChanged(nameof(ErrorInfos));
        }

        /// <summary>
        /// 選んでいる不備情報を通知します。
        /// </summary>
        public void RaiseErrorInfoSelected()
        {
            // SelectedErrorInfo may be null and is passed on unchanged.
            ErrorInfoSelected?.Invoke(this, new ErrorInfoSelectedEventArgs(SelectedErrorInfo));
        }

        public override void Update()
        {
            // The old list is kept and shown until the next read has started the task and its
            // callback has arrived.
            errorInfosUpdated = false;
        }

        public override void ClearData()
        {
            errorInfos = null;
            // Setting the flag stops the getter from loading again until Update is called.
            errorInfosUpdated = true;
        }
    }
}
