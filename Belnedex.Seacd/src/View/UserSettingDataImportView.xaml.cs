/*
 * Connects a dialog with no grid to its view model. On the first load that has a DataContext, it
 * subscribes to property changes and messages and sets the OK and cancel handlers. A "this"
 * notification re-applies the DataContext so every binding refreshes.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// UserSettingDataImportView.xaml の相互作用ロジック
    /// </summary>
    public partial class UserSettingDataImportView : Window
    {
        private UserSettingDataImportViewModel vm;

        public UserSettingDataImportView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded may fire again, so the wiring is done only once.
            if (vm == null && this.DataContext != null)
            {
                vm = (UserSettingDataImportViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;

                vm.EnterCloseViewHandler = () =>
                {
                    // OK
                    DialogResult = true;
                };
                vm.CloseViewHandler = () =>
                {
                    // キャンセル
                    Close();
                };
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {            
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Setting DataContext to null and back forces all bindings to re-read the view model.
            if (e.PropertyName == "this")
            {
                // viewの再表示
                object tmp = DataContext;
                DataContext = null;
                DataContext = tmp;
            }
        }


        /// <summary>
        /// メッセージ表示のイベントがきたら、メッセージボックスを表示する
        /// </summary>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // No owner window is passed, so the message box is not parented to this dialog.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }    
    }
}
