/*
 * Start screen that acts as a work view. RefreshViewModel updates the view model and rebinds,
 * ClearView does nothing, and double-clicking a recent file opens it.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// スタート画面（DataContext は StartViewModel）
    /// </summary>
    public partial class StartView : UserControl, IWorkView
    {
        public StartView()
        {
            InitializeComponent();
        }

        public void RefreshViewModel()
        {
            // 最近使ったファイルを読み直す
            (DataContext as ViewModelBase)?.Update();
            // Clearing and restoring DataContext makes the bindings read the updated view model.
            object dataContext = DataContext;
            DataContext = null;
            DataContext = dataContext;
        }

        public void ClearView()
        {
        }

        private void fileList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string filePath = (fileList.SelectedItem as FileAccessInfo)?.FilePath;
            // Nothing happens when no file is selected or the open command refuses the path.
            if (filePath != null && AppCommands.OpenFile.CanExecute(filePath))
            {
                AppCommands.OpenFile.Execute(filePath);
                // This clears any cursor override after the open command returns.
                Mouse.OverrideCursor = null;
            }
        }
    }
}
