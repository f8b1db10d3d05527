/*
 * A dialog for renaming the ventilation selection's groups, excluding floor groups. Each row keeps
 * its own copy of the name, so edits do not touch the groups until OK. OK is enabled only while
 * every name is non-blank, and it writes only the changed names within one DoRecord record. Cancel
 * closes without writing anything.
 */
using Belnedex.Seacd.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 換気選定のグループ編集 ViewModel（フロアグループ以外のグループ名を変更する）
    /// </summary>
    public class VGroupEditViewModel : ViewModelBase
    {
        private readonly Project project;

        public VGroupEditViewModel(Project project)
        {
            this.project = project;
            // Floor groups are filtered out, so they can never be renamed here.
            this.Groups = project.VContainer.Groups.Where(group => !group.IsFloorGroup).Select(group => new GroupItem(group)).ToList();
            this.OkCommand = new DelegateCommand(this.OkCanExecute, this.OkExecute);
            this.CancelCommand = new DelegateCommand(() => true, this.CloseView);
        }

        /// <summary>編集対象のグループ</summary>
        public IList<GroupItem> Groups { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        private bool OkCanExecute()
        {
            // A single blank or whitespace-only name disables OK.
            return this.Groups.All(item => !string.IsNullOrWhiteSpace(item.Name));
        }

        /// <summary>
        /// 変更された名前だけを一つの記録で書き込んで閉じる
        /// </summary>
        private void OkExecute()
        {
            // ToList is needed: the filter compares against Group.Name, which the loop below
            // changes, so a lazy query enumerated afterwards would find nothing changed.
            var changed = this.Groups.Where(item => item.Name != item.Group.Name).ToList();
            if (changed.Any())
            {
                // The renames and the project update all happen between BeginRecord and EndRecord,
                // so they are recorded together.
                var dr = this.project.DoRecordServer.BeginRecord("換気選定: グループの編集");
                foreach (var item in changed)
                {
                    item.Group.Name = item.Name;
                }
                this.project.Update();
                this.project.DoRecordServer.EndRecord(dr);
            }
            // The dialog closes even when no name changed, and in that case no record is made.
            this.EnterCloseView();
        }

        /// <summary>
        /// グループ一行分（編集中の名前を持つ）
        /// </summary>
        public class GroupItem
        {
            public GroupItem(VGroup group)
            {
                this.Group = group;
                this.Name = group.Name;
            }

            public VGroup Group { get; }

            public string Name { get; set; }
        }
    }
}
