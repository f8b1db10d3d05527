/*
 * Code-behind for a WPF dialog that wires up its DataContext view model on load. The view model
 * gets delegates to close with DialogResult true or to close plainly. A PropertyChanged named
 * "this" refreshes all bindings by clearing and restoring DataContext.
 */
using Belnedex.Seacd.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// UserEqIConView.xaml の相互作用ロジック
    /// </summary>
    public partial class UserEqIConView : Window
    {
        private UserEqIConViewModel vm;

        public UserEqIConView()
        {
            this.InitializeComponent();
        }

        #region イベントハンドラー

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null && this.DataContext != null)
            {
                vm = (UserEqIConViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                // Setting DialogResult on a window shown with ShowDialog also closes it and
                // returns true to the caller.
                vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
                vm.CloseViewHandler = () => this.Close();
            }
        }

        /// <summary>
        /// ビューモデルの項目が変更された場合の処理を行います。
        /// </summary>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                var context = this.DataContext;
                this.DataContext = null;
                this.DataContext = context;
            }
        }

        #endregion
    }
}
