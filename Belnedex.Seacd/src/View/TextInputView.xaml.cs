/*
 * A dialog with one text box. Its length limit and enabled state are fixed when it is built. On
 * the first load it takes its view model from DataContext, copies the title, and hands the view
 * model two callbacks: one sets DialogResult to true and the other closes the window. The view
 * model's IsEnabled then follows whether the box holds any non-whitespace text, checked on load
 * and on every text change.
 */
#pragma warning disable 1591

namespace Belnedex.Seacd.View
{
    using Belnedex.Seacd.ViewModel;
    using System.Windows;
    using System.Windows.Controls;

    public partial class TextInputView : Window
    {
        TextInputViewModel vm;

        public TextInputView(int maxLength = 255, bool isEnabled = true)
        {
            InitializeComponent();
            this.txtName.MaxLength = maxLength;
            this.txtName.IsEnabled = isEnabled;
        }

        #region event handler

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once. The guard makes the subscription and the callback
            // wiring happen only on the first load that has a DataContext.
            if (this.vm == null && this.DataContext != null)
            {
                vm = (TextInputViewModel)this.DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);

                this.Title = vm.Title;
                vm.EnterCloseViewHandler = () =>
                {
                    // On a window opened with ShowDialog, setting DialogResult also closes it.
                    this.DialogResult = true;
                };
                vm.CloseViewHandler = () =>
                {
                    this.Close();
                };
            }

            vm.IsEnabled = !string.IsNullOrWhiteSpace(this.txtName.Text);
            if (this.txtName.IsEnabled)
            {
                this.txtName.Focus();
            }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A "this" change stands for the whole view model. Setting DataContext to null and
            // back makes every binding read its value again.
            if (e.PropertyName == "this")
            {
                var dataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = dataContext;
            }
        }

        private void TxtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // vm is only assigned in Loaded, so text changes before then are ignored.
            if (vm != null)
            {
                vm.IsEnabled = !string.IsNullOrWhiteSpace(this.txtName.Text);
            }
        }

        private void TxtName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selects the whole text on focus, so typing replaces it.
            if ((e.Source as TextBox) == null)
            {
                return;
            }

            TextBox txtName = e.Source as TextBox;
            txtName.SelectAll();
        }

        #endregion
    }
}
