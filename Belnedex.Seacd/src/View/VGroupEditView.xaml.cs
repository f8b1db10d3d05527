/*
 * Code-behind for a dialog that edits a group name. On first load it connects to the view model's
 * messenger and gives the view model delegates that close the dialog, either with a true result or
 * without one.
 */
using System.Windows;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 換気のグループ名を編集するダイアログ（DataContext は VGroupEditViewModel）
    /// </summary>
    public partial class VGroupEditView : Window
    {
        /// <summary>
        /// The field is typed as ViewModelBase because only the messenger and the close handlers
        /// are used. No property-change handling is attached here.
        /// </summary>
        private ViewModelBase vm;

        public VGroupEditView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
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
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
