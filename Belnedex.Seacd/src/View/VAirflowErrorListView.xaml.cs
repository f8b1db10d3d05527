/*
 * A user control lists error entries from a view model that it takes from DataContext when loaded.
 * When the view model reports the property name "this", the control refreshes the view model and
 * resets its DataContext so the bindings re-read. Double-clicking an item passes the selection to
 * the view model, and clicking a column header sorts the list.
 */
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VAirflowErrorListView.xaml の相互作用ロジック
    /// </summary>
    public partial class VAirflowErrorListView : UserControl, IClearViewable
    {
        /// <summary>
        /// Set in this_Loaded; ClearView, the double-click handler and FocusOnActiveErrorInfo all
        /// need it to be non-null.
        /// </summary>
        VAirflowErrorListViewModel vm;

        public VAirflowErrorListView()
        {
            InitializeComponent();
        }

        #region IClearViewable メンバー

        public void ClearView()
        {
            errorListView.SelectedItems.Clear();
            vm.ClearData();
        }

        #endregion

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The null check stops the handler being subscribed twice if Loaded fires again.
            if (vm == null && DataContext != null)
            {
                vm = (VAirflowErrorListViewModel)DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
            }
        }

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the "this" name triggers a refresh; other notifications are ignored.
            if (e.PropertyName == "this")
            {
                vm.Update();
                // 更新通知
                var context = this.DataContext;
                // Clearing DataContext and restoring the same object makes every binding in the
                // control re-evaluate.
                this.DataContext = null;
                this.DataContext = context;
            }
        }

        private void errorListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            vm.RaiseErrorInfoSelected();
        }

        internal void FocusOnActiveErrorInfo(ErrorInfo selectedErrorInfo)
        {
            if (selectedErrorInfo != null)
            {
                errorListView.SelectedItem = selectedErrorInfo;
                // Scrolls only when the assignment left an item selected.
                if (errorListView.SelectedItem != null)
                {
                    errorListView.ScrollIntoView(errorListView.SelectedItem);
                }
            }
        }

        private void errorListColumnHeadr_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader gvh = e.OriginalSource as GridViewColumnHeader;
            if (gvh != null)
            {
                // The padding header is the filler area after the last column, so clicks on it are
                // ignored.
                if (gvh.Role == GridViewColumnHeaderRole.Padding)
                    return;
                if (errorListView.Items.Count == 0)
                    return;

                SortDescriptionCollection sort = errorListView.Items.SortDescriptions;
                string propName = (gvh.Column.DisplayMemberBinding as Binding)?.Path.Path;
                if (propName == null)
                {
                    // A column without a Binding in DisplayMemberBinding sorts by Level.
                    propName = "Level";
                }
                // Clicking a column that is sorted ascending sorts it descending; every other
                // click sorts ascending, including a click on a column already sorted descending.
                var direction = ListSortDirection.Ascending;
                if (sort.Count > 0)
                {
                    if (sort.Last().PropertyName == propName)
                    {
                        if (sort.Last().Direction == direction)
                        {
                            direction = ListSortDirection.Descending;
                        }
                    }
                }
                // Only one sort key is kept.
                sort.Clear();
                sort.Add(new SortDescription(propName, direction));
            }
        }
    }
}
