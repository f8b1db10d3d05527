/*
 * Code-behind for the options dialog. On the first Loaded event with a DataContext, it takes the
 * OptionViewModel, listens for its property changes and message requests, and gives it actions for
 * closing with a true dialog result, closing plainly and focusing the OK button. Messages appear
 * as boxes owned by this window, and one specific message also moves focus to the capacity-ratio
 * minimum text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// OptionView.xaml の相互作用ロジック
    /// </summary>
    public partial class OptionView : Window
    {
        /// <summary>
        /// Stays null until Loaded finds a DataContext; the null check keeps a later Loaded from
        /// subscribing twice.
        /// </summary>
        private OptionViewModel vm;

        public OptionView()
        {
            InitializeComponent();
        }

        #region View初期化
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.vm == null)
            {
                if (this.DataContext != null)
                {
                    // A DataContext of any other type makes this cast throw.
                    this.vm = (OptionViewModel)this.DataContext;
                    this.vm.PropertyChanged += this.vm_PropertyChanged;

                    this.vm.Messenger.ShowMessage += this.messenger_ShowMessage;

                    //
                    // ViewModelとのイベントの紐づけ
                    //
                    this.vm.EnterCloseViewHandler = new Action(() =>
                    {
                        // On a window shown with ShowDialog, setting DialogResult closes it and
                        // makes ShowDialog return true.
                        this.DialogResult = true;
                    });
                    this.vm.CloseViewHandler = new Action(() =>
                    {
                        this.Close();
                    });
                    this.vm.SetOkButtonFocusHandler = new Action(() => {
                        this.okButton.Focus();
                    });
                }
            }
        }
        #endregion

        #region ViewModelのPropertyChanged
        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // "this" stands for the whole view model; setting DataContext to null and back makes
            // every binding read its values again.
            if (e.PropertyName == "this")
            {
                object dataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = dataContext;
            }
        }
        #endregion

        #region メッセージ表示
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The answer is written back into the event arguments so that the view model can read
            // the user's choice after raising the event.
            e.Result = MessageBox.Show(
                this,
                e.Message.MessageText,
                e.Message.Caption,
                e.Message.Button,
                e.Message.Icon
            );
            // This is an exact text match, so any change to this message's wording in the view
            // model stops the focus move.
            if (e.Message.MessageText == "接続容量比（マルチ・GHPのみ）の最小が最大を超えています。変更してください。")
            {
                this.outdoorApplianceCapacityRatioMinTextBox.Focus();
            }
        }
        #endregion
    }
}
