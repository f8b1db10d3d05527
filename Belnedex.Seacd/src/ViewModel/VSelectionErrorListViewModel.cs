/*
 * Keeps the ventilation selection's error list for a view. ErrorInfos fetches the list from the
 * project synchronously on the first read and caches it; Update drops the cache so that the next
 * read fetches again.
 */
using System;
using System.Collections.Generic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 換気機器選定の不備一覧の ViewModel
    /// </summary>
    public class VSelectionErrorListViewModel : ViewModelBase
    {
        /// <summary>不備情報（読み込むまで null）</summary>
        private IEnumerable<ErrorInfo> errorInfos;

        /// <summary>不備情報を選んだとき</summary>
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
        public ErrorInfo SelectedItem { get; set; }

        /// <summary>不備情報（初めて読むときに案件から取得する）</summary>
        public IEnumerable<ErrorInfo> ErrorInfos
        {
            get
            {
                // A null result, or no current project, leaves the cache null, so every later read
                // tries again.
                if (errorInfos == null && Project.IsCurrent)
                {
                    errorInfos = Project.Current.ErrorInfoContainer.GetVSelectionErrorInfos();
                }
                return errorInfos;
            }
        }

        /// <summary>
        /// 選んでいる不備情報を通知します。
        /// </summary>
        public void RaiseErrorInfoSelected()
        {
            // SelectedItem may be null and is passed on unchanged.
            ErrorInfoSelected?.Invoke(this, new ErrorInfoSelectedEventArgs(SelectedItem));
        }

        public override void Update()
        {
            // No property change is raised here, so a view shows the new list only when it reads
            // ErrorInfos again.
            errorInfos = null;
        }
    }
}
