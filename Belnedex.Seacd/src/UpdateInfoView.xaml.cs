/*
 * Dialog showing the current and latest versions from an update check. It has buttons that open
 * the update notes or the download address, and a check box bound to StartingUpdateChecked that is
 * written back when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

using Belnedex.UpdateCheck;

namespace Belnedex.Seacd
{
    /// <summary>
    /// UpdateInfoView.xaml の相互作用ロジック
    /// </summary>
    public partial class UpdateInfoView : Window
    {
        UpdateCheck.UpdateCheck updateCheck;

        public UpdateInfoView(UpdateCheck.UpdateCheck updateCheck, string productTitle)
        {
            InitializeComponent();

            this.updateCheck = updateCheck;
            // The "*" placeholder in the XAML message text is replaced by the product title.
            messageTextBlock.Text = messageTextBlock.Text.Replace("*", productTitle);
            productVersionTextBlock.Text = this.updateCheck.CurrentVersion.ToString();
            latestVersionTextBlock.Text = this.updateCheck.UpdateInfo.LatestVersion.ToString();
            startingUpdateCheckedCheckBox.IsChecked = this.updateCheck.StartingUpdateChecked;
        }

        /// <summary>
        /// Runs on every way of closing the window; an unchecked or indeterminate box stores false.
        /// </summary>
        private void this_Closed(object sender, EventArgs e)
        {
            updateCheck.StartingUpdateChecked = startingUpdateCheckedCheckBox.IsChecked.GetValueOrDefault();
        }
        private void showUpdateTextButton_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl(updateCheck.UpdateInfo.UpdateTextUrl);
        }
        private void downloadFileButton_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl(updateCheck.UpdateInfo.UpdateFileUrl);
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private bool OpenUrl(string url)
        {
            bool isOpenUrl = false;
            // The cursor is restored before the warning so the message box is not shown under the
            // wait cursor, and again on every path. The result is true only when Process.Start did
            // not throw.
            Cursor originalCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                Process.Start(url);
                isOpenUrl = true;
            }
            catch (Exception exception)
            {
                Mouse.OverrideCursor = originalCursor;
                var message = $"'{url}' は見つかりませんでした。\n\n{exception.Message}";
                MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            Mouse.OverrideCursor = originalCursor;
            return isOpenUrl;
        }
    }
}
