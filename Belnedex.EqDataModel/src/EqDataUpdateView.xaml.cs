/*
 * Code-behind for the update confirmation window. Its button closes the dialog with a true result.
 * A hyperlink in it passes its URI to Process.Start through a small command, which checks that the
 * URI text is non-empty and swallows any start failure, so a broken link does nothing visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.EqDataModel
{
    /// <summary>
    /// EqDataUpdateView.xaml の相互作用ロジック
    /// </summary>
    public partial class EqDataUpdateView : Window
    {
        public EqDataUpdateView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog. ShowUpdateDialog reads true
        /// as the user's consent to download.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void ReleaseNote_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            ProcessStartCommand cmd = new ProcessStartCommand();
            if (cmd.CanExecute(e.Uri))
            {
                cmd.Execute(e.Uri);
            }
        }
    }

    class ProcessStartCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(parameter?.ToString());
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                try
                {
                    System.Diagnostics.Process.Start(parameter.ToString());
                }
                catch
                {
                }
            }
        }
    }
}
