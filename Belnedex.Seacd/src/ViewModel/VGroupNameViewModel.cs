/*
 * Holds a group name for a dialog: it starts as the group's name, OK is enabled only while it is
 * non-blank and closes through EnterCloseView, and the group itself is not kept, so nothing is
 * written to it here.
 */
using Belnedex.Seacd.Model;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 換気選定のグループ名入力 ViewModel
    /// </summary>
    public class VGroupNameViewModel : ViewModelBase
    {
        public VGroupNameViewModel(VGroup group)
        {
            this.GroupName = group.Name;
            this.OkCommand = new DelegateCommand(() => !string.IsNullOrWhiteSpace(this.GroupName), this.EnterCloseView);
            this.CancelCommand = new DelegateCommand(() => true, this.CloseView);
        }

        /// <summary>グループ名</summary>
        public string GroupName { get; set; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }
    }
}
