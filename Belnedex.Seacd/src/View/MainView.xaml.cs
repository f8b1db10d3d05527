/*
 * Main window code-behind. It empties the work area on request, undoes or redoes up to an entry
 * picked from the history lists, chooses the first screen on load, and asks about saving the
 * current project before closing.
 */
using System.ComponentModel;
using System.Windows;
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// メインウィンドウ（DataContext は MainViewModel）。作業画面は WorkArea に表示する。
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>表示中のメインウィンドウ</summary>
        public static MainView Current { get; set; }

        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 作業画面の表示を消します。
        /// </summary>
        public void ClearView()
        {
            WorkArea.Content = null;
        }

        /// <summary>元に戻すの一覧で選んだ記録まで戻します。</summary>
        private void undoRangeItem_Click(object sender, RoutedEventArgs e)
        {
            // The chosen entry is the clicked element's DataContext. Nothing happens if it is not
            // a DoRecorder or undo is unavailable. Handled stops the click from being routed
            // further.
            if (((FrameworkElement)sender).DataContext is DoRecorder doRecorder && EditCommands.CanUndoExecute())
            {
                EditCommands.UndoRangeExecute(doRecorder);
            }
            e.Handled = true;
        }

        /// <summary>やり直しの一覧で選んだ記録までやり直します。</summary>
        private void redoRangeItem_Click(object sender, RoutedEventArgs e)
        {
            // Redo follows the same rules as undo, checked against CanRedoExecute.
            if (((FrameworkElement)sender).DataContext is DoRecorder doRecorder && EditCommands.CanRedoExecute())
            {
                EditCommands.RedoRangeExecute(doRecorder);
            }
            e.Handled = true;
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // 起動時に新規作成・開いた案件があればその作業画面、なければスタート画面を表示する
            if (Project.IsCurrent)
            {
                AppCommands.ShowProjectStartVew();
            }
            else
            {
                WorkViewLogic.ExchangeWorkViewExecute(WorkArea, ModelConstants.WorkViewKeys.スタート, true);
            }
        }

        private void this_Closing(object sender, CancelEventArgs e)
        {
            // 作業中の案件は保存を確認してから閉じる。取り消されたら閉じない。
            if (Project.IsCurrent && !ProjectFileLogic.CloseExecute(true))
            {
                e.Cancel = true;
            }
        }
    }
}
