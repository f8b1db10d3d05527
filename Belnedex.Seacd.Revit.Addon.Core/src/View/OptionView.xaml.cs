/*
 * Options window. Its OK handler asks the OptionViewModel in DataContext to save and then closes
 * with a true result, so DataContext must hold that view model before OK is clicked.
 */
using Belnedex.Seacd.Revit.Addon.Core.ViewModel;
using System.Windows;

namespace Belnedex.Seacd.Revit.Addon.Core.View
{
    /// <summary>
    /// オプション画面。OKで設定を保存して閉じ、キャンセルで保存せずに閉じる。
    /// </summary>
    public partial class OptionView : Window
    {
        public OptionView()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ((OptionViewModel)DataContext).Save();
            // Setting DialogResult closes a window shown with ShowDialog.
            DialogResult = true;
        }
    }
}
