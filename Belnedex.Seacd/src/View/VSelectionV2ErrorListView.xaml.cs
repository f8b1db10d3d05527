/*
 * Code-behind for a list of error entries. It hooks its view model once on load, and rebinds
 * itself whenever that model reports a change named "this". A double-click asks the model to
 * announce the selected error, and a click on a column header re-sorts the list. A parent view can
 * clear the selection, or select an error entry and scroll it into view.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System.Windows.Data;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VSelectionV2ErrorListView.xaml の相互作用ロジック
    /// </summary>
    public partial class VSelectionV2ErrorListView : UserControl, IClearViewable
    {
        private VSelectionV2ErrorListViewModel vm;

        public VSelectionV2ErrorListView()
        {
            this.InitializeComponent();
        }

        public void ClearView()
        {
            this.errorListView.SelectedItems.Clear();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, and the null check on vm keeps the change handler
            // from being attached twice.
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = ((VSelectionV2ErrorListViewModel)this.DataContext);
                this.vm.PropertyChanged += new PropertyChangedEventHandler(this.vm_PropertyChanged);
            }
        }

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                this.vm.Update();

                //DataContextを更新しないと画面が再描画されなかったため、DataContextを一度消して、再度つけなおす
                var dataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = dataContext;
            }
        }

        private void errorListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.vm.RaiseErrorInfoSelected();
        }

        internal void FocusOnActiveErrorInfo(ErrorInfo selectedErrorInfo)
        {
            if (selectedErrorInfo != null)
            {
                errorListView.SelectedItem = selectedErrorInfo;
                // Scrolling is skipped when the list did not take the entry as its selection.
                if (errorListView.SelectedItem != null)
                {
                    errorListView.ScrollIntoView(errorListView.SelectedItem);
                }
            }
        }

        private void errorListColumnHeadr_Click(object sender, RoutedEventArgs e)
        {
            var headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked != null)
            {
                if (headerClicked.Role == GridViewColumnHeaderRole.Padding)
                {
                    return;
                }
                // With no rows there is nothing to sort, so the existing sort settings are left as
                // they are.
                if (this.errorListView.Items.Count == 0)
                {
                    return;
                }
                var sds = this.errorListView.Items.SortDescriptions;
                // A column whose display member is not a plain Binding sorts by Level instead.
                var memberPath = ((headerClicked.Column.DisplayMemberBinding as Binding)?.Path.Path) ?? "Level";
                var direction = ListSortDirection.Ascending;
                // Clicking the same column alternates direction: the first click sorts Ascending
                // and the second Descending. A third click finds Descending, which is not
                // Ascending, so it goes back to Ascending. A click on a different column always
                // starts Ascending.
                if (sds.Count > 0)
                {
                    if (sds.Last().PropertyName == memberPath)
                    {
                        if (sds.Last().Direction == direction)
                        {
                            direction = ListSortDirection.Descending;
                        }
                    }
                }
                // Only one sort key is kept at a time, so the previously sorted column does not
                // act as a secondary key.
                sds.Clear();
                sds.Add(new SortDescription(memberPath, direction));
            }
        }
    }
}
