/*
 * Dialog window for editing a remark in remarkTextBox, bound to its view model. The first Loaded
 * with a DataContext stores the view model and gives it callbacks to close with a true
 * DialogResult or to close plainly, and focus goes to the text box on each Loaded. A "this" notice
 * rebinds the whole DataContext, and placement is restored from AppConfig and saved back to it.
 */
using Belnedex.CommonEntity;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// AppTableRemarkView.xaml の相互作用ロジック
    /// </summary>
    public partial class AppTableRemarkView : Window
    {
        private AppTableRemarkViewModel vm;

        public AppTableRemarkView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null && this.DataContext != null)
            {
                vm = (AppTableRemarkViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;

                vm.EnterCloseViewHandler = () => { this.DialogResult = true; };
                vm.CloseViewHandler = () => { this.Close(); };
            }

            // This sits outside the guard, so focus moves to the text box on each Loaded.
            remarkTextBox.Focus();
        }

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                object a = this.DataContext;
                // Going through null forces every binding to re-read the same view model, which
                // assigning the same object would not do.
                this.DataContext = null;
                this.DataContext = a;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The key is built from the type name, for example "AppTableRemarkView_Placement";
            // when nothing is stored, the window keeps its default placement.
            string json = AppConfig.Current.GetValue(this.GetType().Name + "_Placement");
            if (json != null)
            {
                var info = EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(json);
                WindowInitializeTools.SetPlacement(this, info);
            }
            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            var info = WindowInitializeTools.GetPlacement(this);
            string settingString = EntityBase.SerializeJson(info);
            AppConfig.Current.SetValue(this.GetType().Name + "_Placement", settingString);
            // Placement is saved and the config file is written on every close, so the next open
            // restores it.
            AppConfig.Current.SaveFile();
        }
    }
}
