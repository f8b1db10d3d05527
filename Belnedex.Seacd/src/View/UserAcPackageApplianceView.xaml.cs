/*
 * Dialog code-behind for user package appliances. On its first load it routes the view model's
 * message requests to this window and connects its close requests to DialogResult and Close.
 */
using System.Windows;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// ユーザーパッケージ機器（室外機と室内機の組合せ）の登録ダイアログ（DataContext は UserAcPackageApplianceViewModel）
    /// </summary>
    public partial class UserAcPackageApplianceView : Window
    {
        private ViewModelBase vm;

        public UserAcPackageApplianceView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The vm check wires the handlers only once, even if Loaded is raised again.
            if (vm == null && this.DataContext != null)
            {
                vm = (ViewModelBase)this.DataContext;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                vm.EnterCloseViewHandler = () => DialogResult = true;
                vm.CloseViewHandler = Close;
            }
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The message box is owned by this window, and the button the user pressed goes back
            // through e.Result.
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
