/*
 * Code-behind for a dialog window that connects to its view model on load. It listens for property
 * changes and for message requests, and it gives the view model two delegates: one closes the
 * dialog with a true result, the other simply closes it. A bind-reset notification makes every
 * binding read again by clearing DataContext and then restoring it.
 */
using System.Windows;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 換気機器の変更ダイアログ（DataContext は VAppChangeViewModel）
    /// </summary>
    public partial class VAppChangeView : Window
    {
        private VAppChangeViewModel vm;

        public VAppChangeView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once. The null check on vm makes sure the handlers are
            // attached only the first time.
            if (vm == null && this.DataContext != null)
            {
                vm = (VAppChangeViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                vm.EnterCloseViewHandler = () => DialogResult = true;
                vm.CloseViewHandler = Close;
            }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ViewModelBase.BindResetPropertyName)
            {
                object tmp = DataContext;
                DataContext = null;
                DataContext = tmp;
            }
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
