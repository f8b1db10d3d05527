/*
 * Runs a WPF dialog that, once loaded, takes its view model from DataContext, subscribes to its
 * change events and gives it two actions, one that returns a true DialogResult and one that just
 * closes.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// ユーザアイコン設定画面
    /// </summary>
    public partial class UserIConView : Window
    {
        /// <summary>
        /// Stays null until the first Loaded with a DataContext, so handlers are attached only
        /// once.
        /// </summary>
        private UserIConViewModel vm;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UserIConView() : base()
        {
            InitializeComponent();
        }
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null && this.DataContext != null)
            {
                // Direct cast throws if DataContext holds another type.
                vm = (UserIConViewModel)this.DataContext;
                vm.PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);
                // Setting DialogResult works only when the window was opened with ShowDialog.
                vm.EnterCloseViewHandler = new Action(() => this.DialogResult = true); //画面を閉じて処理を戻す
                vm.CloseViewHandler = new Action(() => Close()); //閉じる
            }
        }

        /// <summary>
        /// プロパティ変更の変更通知（再描画用）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //再描画時に必要
            if (e.PropertyName == "this")
            {
                Object o = this.DataContext;
                // Assigning the same object alone would not register a change, so clearing first
                // forces every binding to re-evaluate.
                this.DataContext = null;
                this.DataContext = o;
            }
        }

    }
}
