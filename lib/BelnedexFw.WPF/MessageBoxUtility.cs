using System.Windows;

namespace BelnedexFw.WPF
{
    /// <summary>
    /// Message boxes of the programs.
    /// </summary>
    public static class MessageBoxUtility
    {
        /// <summary>Shows a message box over the active window of the application, if any.</summary>
        public static MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Window owner = null;
            if (Application.Current != null)
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.IsActive)
                    {
                        owner = window;
                    }
                }
            }
            return owner != null
                ? System.Windows.MessageBox.Show(owner, messageBoxText, caption, button, icon)
                : System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
