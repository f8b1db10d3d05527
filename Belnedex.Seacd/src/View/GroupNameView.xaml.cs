/*
 * Dialog code-behind for entering a group name. On load it connects the view model's message
 * requests and close requests to this window, then focuses the name box and selects its text.
 */
using System.Windows;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// グループ名を入力するダイアログ（DataContext は VGroupNameViewModel）
    /// </summary>
    public partial class GroupNameView : Window
    {
        private ViewModelBase vm;

        public GroupNameView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The vm check wires the handlers only once, even if Loaded is raised again. Every
            // load still focuses the box.
            if (vm == null && this.DataContext != null)
            {
                vm = (ViewModelBase)this.DataContext;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                // Setting DialogResult to true closes a window that was shown with ShowDialog.
                vm.EnterCloseViewHandler = () => DialogResult = true;
                vm.CloseViewHandler = Close;
            }
            nameTextBox.Focus();
            nameTextBox.SelectAll();
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The message box is owned by this window, and the button the user pressed goes back
            // through e.Result.
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
