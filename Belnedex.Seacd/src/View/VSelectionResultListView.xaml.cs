/*
 * A user control lists selection results and coordinates two child views, the catalog view and the
 * model-number view. On its first Loaded with a DataContext, it subscribes to its view model,
 * forces a rebind and restores the first column width from AppConfig; Unloaded saves that width.
 * Change notifications from the view model and from the children's view models go to one handler,
 * which rebinds while keeping focus, refreshes the child view models, or resets the spec item.
 * Double-clicking the selected row runs the host window's OK command, and clicking a column header
 * sorts the list. SetChildControls needs each child's DataContext already set to a ViewModelBase.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.View
{
    public partial class VSelectionResultListView : UserControl
    {
        /// <summary>
        /// Stays null until a Loaded event finds a DataContext, so the view model is cast and
        /// subscribed to only once.
        /// </summary>
        private VSelectionResultListViewModel vm;

        private readonly List<ContentControl> childControls = new List<ContentControl>();

        public VSelectionResultListView()
        {
            InitializeComponent();
            // GridViewColumnHeader derives from ButtonBase, so header clicks bubble up to this
            // handler; clicks from other buttons are filtered out in the handler.
            appSpecListView.AddHandler((ButtonBase.ClickEvent),
                new RoutedEventHandler(appSpecListView_ColumnHeaderClick));
        }

        public void SetChildControls()
        {
            // Each child's view model is subscribed in AddChildPropertyChangedHandler right after,
            // and the change handler reads this list when the maker changes.
            childControls.Add(vSelectionCatalogView);
            childControls.Add(vSelectionModelNumberView);
            AddChildPropertyChangedHandler();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null && this.DataContext != null)
            {
                vm = (VSelectionResultListViewModel)this.DataContext;
                vm.PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);

                // Clearing the DataContext and setting it again makes every binding in the control
                // evaluate again against the same object.
                object dc = this.DataContext;
                this.DataContext = null;
                this.DataContext = dc;

                try
                {
                    // Falls back to 300 when no width is stored; on any error the width set in
                    // XAML stays.
                    double w = AppConfig.Current.GetValue("VSelectionResultListViewColumnWidth", 300.0);
                    firstColumn.Width = new GridLength(w);
                }
                catch { }
            }

            // Runs on every Loaded: it scrolls to the selection and focuses the row's container,
            // or the list itself when no container exists (no selection, or the row has not been
            // generated).
            ListView listView = appSpecListView;
            listView.ScrollIntoView(listView.SelectedItem);
            ListViewItem listViewItem = GetListViewItem(listView);
            if (listViewItem == null)
            {
                listView.Focus();
            }
            else
            {
                listViewItem.Focus();
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saved here so the next Loaded can read it back under the same key.
                double w = firstColumn.Width.Value;
                AppConfig.Current.SetValue("VSelectionResultListViewColumnWidth", w);
                AppConfig.Current.SaveFile();
            }
            catch { }
        }

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "this" means the whole view model changed. The rebind below regenerates the row
            // containers, so focus is recorded first. UpdateLayout builds the new containers,
            // which lets ContainerFromItem find the selected row again.
            if (e.PropertyName == "this")
            {
                bool hasFocus = false;
                ListViewItem item = GetListViewItem(appSpecListView);
                if (item != null)
                {
                    hasFocus = item.IsFocused;
                }

                object dc = this.DataContext;
                this.DataContext = null;
                this.DataContext = dc;

                if (hasFocus)
                {
                    appSpecListView.UpdateLayout();
                    ListViewItem newItem = GetListViewItem(appSpecListView);
                    if (newItem != null)
                    {
                        newItem.Focus();
                    }
                }
            }
            else if (e.PropertyName == "SelectedApplianceMakerUid")
            {
                // Each child is handled by the type of its view model: the catalog gets the new
                // maker uid, and the model-number view clears its model number and searches again.
                foreach (ContentControl control in childControls)
                {
                    VSelectionCatalogViewModel vCatalog = control.DataContext as VSelectionCatalogViewModel;
                    if (vCatalog != null)
                    {
                        vCatalog.Update();
                        vCatalog.SelectedApplianceMakerUid = vm.SelectedApplianceMakerUid;
                        vCatalog.OnBindReset();
                        continue;
                    }

                    VSelectionModelNumberViewModel vModelNumber =
                        control.DataContext as VSelectionModelNumberViewModel;
                    if (vModelNumber != null)
                    {
                        vModelNumber.Update();
                        vModelNumber.ModelNumber = null;
                        vModelNumber.SearchModelNumberExecute();
                        vModelNumber.OnBindReset();
                        continue;
                    }
                }
            }
            else if (e.PropertyName == "SelectedTreeNode")
            {
                // This notification can also come from a child view model, because all of them
                // share this handler.
                vm.ResetSpecItem();
            }
        }

        private void AddChildPropertyChangedHandler()
        {
            foreach (ContentControl control in childControls)
            {
                ((ViewModelBase)control.DataContext).PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);
            }
        }

        private void infoUrlLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Relative URIs are left unhandled. Absolute ones are opened with the shell's default
            // handler.
            if (e.Uri.IsAbsoluteUri)
            {
                Process.Start(e.Uri.AbsoluteUri);
                e.Handled = true;
            }
        }

        private void infoUrlLink_MouseEnter(object sender, MouseEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            if (link != null)
            {
                link.TextDecorations = TextDecorations.Underline;
                e.Handled = true;
            }
        }

        private void infoUrlLink_MouseLeave(object sender, MouseEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            if (link != null)
            {
                link.TextDecorations = null;
                e.Handled = true;
            }
        }

        private void appListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ListView listView = sender as ListView;
                // Hit-tests the click position so that only double-clicks inside the selected row
                // count; clicks on headers, empty space or scrollbars are not passed on.
                FrameworkElement originalSource = listView.InputHitTest(e.GetPosition(listView)) as FrameworkElement;
                if (originalSource != null)
                {
                    ListViewItem item = GetListViewItem(listView);
                    if (item != null && item.ContaintsVisualControl(originalSource))
                    {
                        try
                        {
                            // Any failure is swallowed, including a host window that is not a
                            // VSelectionView and a button without a command.
                            VSelectionView view = (VSelectionView)VSelectionView.GetWindow(this);

                            if (view.okButton.Command.CanExecute(null))
                            {
                                view.okButton.Command.Execute(null);
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView listview = sender as ListView;
            listview.ScrollIntoView(listview.SelectedItem);
        }

        #region ソート

        /// <summary>
        /// Remembers the last sorted column and its direction, so that a repeat click on the same
        /// column reverses the order.
        /// </summary>
        private string lastHeaderColumn;
        private ListSortDirection lastDirection;

        private void appSpecListView_ColumnHeaderClick(object sender, RoutedEventArgs e)
        {
           GridViewColumnHeader header =
                e.OriginalSource as GridViewColumnHeader;

            if (header == null) return;

            // The header's Tag holds the property name to sort by. Headers without a Tag cannot be
            // sorted.
            string columnName = header.Tag?.ToString();
            if (string.IsNullOrWhiteSpace(columnName)) return;

            SortListView(columnName);
        }
        private ListViewItem GetListViewItem(ListView listView)
        {
            // Returns null when nothing is selected or the row's container has not been generated,
            // for example under virtualization.
            return listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as ListViewItem;
        }
        private void SortListView(string columnName)
        {
            ListSortDirection direction;

            // Example: clicking "Name" twice sorts Ascending and then Descending; clicking "Code"
            // next starts again at Ascending.
            if (lastHeaderColumn == columnName)
            {
                direction =
                    lastDirection == ListSortDirection.Ascending
                    ? ListSortDirection.Descending
                    : ListSortDirection.Ascending;
            }
            else
            {
                direction = ListSortDirection.Ascending;
            }

            // This is the default view shared by every binding to the same ItemsSource, so they
            // all see the sort.
            var view = CollectionViewSource.GetDefaultView(appSpecListView.ItemsSource);

            // Clearing first keeps a single sort key instead of stacking one per click.
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(
                new SortDescription(columnName, direction));

            view.Refresh();

            lastHeaderColumn = columnName;
            lastDirection = direction;
        }
        #endregion
    }
}
