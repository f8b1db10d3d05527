/*
 * Code-behind for a WPF dialog. On load it takes the view model from DataContext and gives it
 * delegates to focus the OK button, to close with DialogResult true, or to just close. A
 * PropertyChanged named "this" rebinds everything by resetting DataContext.
 */
using Belnedex.Seacd.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// DesignStandardView.xaml の相互作用ロジック
    /// </summary>
    public partial class DesignStandardView : Window
    {
        private DesignStandardViewModel vm;

        public DesignStandardView(bool isStabroImport = false)
        {
            this.InitializeComponent();
            // When isStabroImport is true, both number inputs are disabled right after the XAML is
            // built.
            if(isStabroImport)
            {
                this.StabroNumberR06.IsEnabled = false;
                this.StabroNumberR03.IsEnabled = false;
            }
        }

        #region イベントハンドラー

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The vm check makes the hookup run once, even if Loaded fires again.
            if (vm == null && this.DataContext != null)
            {
                vm = (DesignStandardViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.SetOkButtonFocusHandler = () => okButton.Focus();
                vm.EnterCloseViewHandler = () => this.DialogResult = true;
                vm.CloseViewHandler = () => this.Close();
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// ビューモデルの項目が変更された場合の処理を行います。
        /// </summary>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                var context = this.DataContext;
                // Setting null first forces every binding to re-read the same object.
                this.DataContext = null;
                this.DataContext = context;
            }
        }

        #endregion
    }
}
