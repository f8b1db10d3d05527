/*
 * Shows a list of selection errors and binds lazily to its view model, taking it from DataContext
 * on the first Loaded that has one. When the view model signals a change named "this", the view
 * calls Update and then resets DataContext to force the list to rebind. Double-clicking an item
 * passes the event to the view model. Callers can clear the selection or select an error and
 * scroll to it.
 */
using Belnedex.Seacd.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VSelectionErrorListView.xaml の相互作用ロジック
    /// </summary>
    public partial class VSelectionErrorListView : UserControl, IClearViewable
    {
        private VSelectionErrorListViewModel vm;
        public VSelectionErrorListView()
        {
            InitializeComponent();
        }

        public void ClearView()
        {
            errorListView.SelectedItems.Clear();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The null check means the handler is subscribed only once, even if Loaded fires
            // again.
            if (vm == null && DataContext != null)
            {
                vm = (VSelectionErrorListViewModel)DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
            }
        }

        void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                vm.Update();
                // ListViewの再更新(更新かからない件に対応)
                var dc = DataContext;
                // Setting DataContext to null and then back to the same object makes the bindings
                // evaluate again.
                DataContext = null;
                DataContext = dc;
            }
        }

        private void errorListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("errorListViewItem_MouseDoubleClick: " + DateTime.Now.ToString());
            vm.RaiseErrorInfoSelected();
        }

        internal void FocusOnActiveErrorInfo(Model.ErrorInfo selectedErrorInfo)
        {
            if (selectedErrorInfo != null)
            {
                errorListView.SelectedItem = selectedErrorInfo;
                // This check ensures ScrollIntoView only gets a non-null selected item.
                if (errorListView.SelectedItem != null)
                {
                    errorListView.ScrollIntoView(errorListView.SelectedItem);
                }
            }
        }
    }
}
