/*
 * Code-behind for the airflow drawing. Clicks on the drawing panel place the pending shape: a node
 * takes one click, and a line takes two clicks, with the first kept in lineStartPoint. Cut and
 * Copy store their result in a static field shared by every instance of this view, and Paste
 * places it at the centre of the visible area. ShowActivePage keeps drawingPageView on the view
 * model's active page and redraws it. The public CanExecute and Executed handlers report disabled
 * until a view model is wired.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// エアフロー図（DataContext は VAirflowDrawingViewModel）。下のタブでシートを切り替え、アクティブなシートの図面を表示する。
    /// </summary>
    public partial class VAirflowDrawingView : UserControl
    {
        /// <summary>切り取り・コピーした図形（貼り付けまで保持）</summary>
        private static ClipboardVAirflowInfo clipboardInfo;

        private VAirflowDrawingViewModel vm;

        /// <summary>配線の貼り付けでクリックした始点（null ならまだ始点が無い）</summary>
        private VAirflowPoint? lineStartPoint;

        public VAirflowDrawingView()
        {
            InitializeComponent();
            drawingPageView.panel.MouseClick += panel_MouseClick;
        }

        /// <summary>
        /// 道具の一覧で選んだ図形を、図面でクリックした位置に置きます。配線は始点と終点の2回のクリックで置きます。
        /// </summary>
        private void panel_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only left clicks with an active page count. Other clicks leave a half-placed line
            // unchanged.
            if (vm == null || vm.ActivePageInfo == null || e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }
            if (!VAirflowDrawing.IsPasteShape)
            {
                // With nothing pending to place, a half-placed line is dropped.
                lineStartPoint = null;
                return;
            }
            var devicePoint = new System.Drawing.Point(e.X, e.Y);
            // Panel pixels are converted to world coordinates by the page's screen device and
            // truncated to whole numbers.
            var worldPoint = vm.ActivePageInfo.Page.ScreenDevice.GetWorldPoint(ref devicePoint);
            var location = new VAirflowPoint((int)worldPoint.X, (int)worldPoint.Y);
            // A node needs one click. Otherwise the first click only records the line start and
            // returns without redrawing.
            if (VAirflowDrawing.IsPasteNode)
            {
                vm.AddNode(VAirflowDrawing.PasteNodeType, location, VAirflowDrawing.PasteRoomUid, VAirflowDrawing.PasteSystemUid, VAirflowDrawing.PasteGarariType);
            }
            else if (lineStartPoint == null)
            {
                lineStartPoint = location;
                return;
            }
            else
            {
                // The second click adds a line from the recorded start point to this point.
                vm.AddLine(new[] { lineStartPoint.Value, location });
            }
            // After placing, the line start is cleared, the cursor override is removed and the
            // page is redrawn.
            lineStartPoint = null;
            Mouse.OverrideCursor = null;
            ShowActivePage();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs once, so the command bindings are not added twice.
            if (vm == null && this.DataContext != null)
            {
                vm = (VAirflowDrawingViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;

                CommandBindings.Add(new CommandBinding(DrawingCommands.AddVAirflowSheet, (s, a) => vm.AddSheetExecuted(true), (s, a) => a.CanExecute = vm.AddSheetCanExecute()));
                CommandBindings.Add(new CommandBinding(DrawingCommands.RenameVAirflowSheet, (s, a) => vm.RenameSheetExecuted(), (s, a) => a.CanExecute = vm.RenameSheetCanExecute()));
                CommandBindings.Add(new CommandBinding(DrawingCommands.AddVAirflowPage, (s, a) => vm.AddPageExecute(), (s, a) => a.CanExecute = vm.AddPageCanExecute()));
                CommandBindings.Add(new CommandBinding(DrawingCommands.DeleteVAirflowPage, (s, a) => vm.DeletePageExecute(), (s, a) => a.CanExecute = vm.DeletePageCanExecute()));
                // Cut and Copy results go into the static clipboardInfo, so Paste can use them in
                // any instance of this view.
                CommandBindings.Add(new CommandBinding(EditCommands.Cut, (s, a) => clipboardInfo = vm.CutShapeExecute(), (s, a) => a.CanExecute = vm.CutShapeCanExecute()));
                CommandBindings.Add(new CommandBinding(EditCommands.Copy, (s, a) => clipboardInfo = vm.CopyShapeExecute(), (s, a) => a.CanExecute = vm.CopyShapeCanExecute()));
                // Paste is enabled only after a Cut or Copy has stored something.
                CommandBindings.Add(new CommandBinding(EditCommands.Paste, paste_Executed, (s, a) => a.CanExecute = clipboardInfo != null && vm.PasteShapeCanExecute()));
                CommandBindings.Add(new CommandBinding(EditCommands.Delete, (s, a) => vm.DeleteShapeExecute(), (s, a) => a.CanExecute = vm.DeleteShapeCanExecute()));
                CommandBindings.Add(new CommandBinding(EditCommands.AlignLeft, (s, a) => vm.AlingNodeExecute(VAirflowDrawingViewModel.NodeAlignment.Left), (s, a) => a.CanExecute = vm.AlingNodeCanExecute()));
                CommandBindings.Add(new CommandBinding(EditCommands.AlignRight, (s, a) => vm.AlingNodeExecute(VAirflowDrawingViewModel.NodeAlignment.Right), (s, a) => a.CanExecute = vm.AlingNodeCanExecute()));
                CommandBindings.Add(new CommandBinding(EditCommands.AlignTop, (s, a) => vm.AlingNodeExecute(VAirflowDrawingViewModel.NodeAlignment.Top), (s, a) => a.CanExecute = vm.AlingNodeCanExecute()));
                CommandBindings.Add(new CommandBinding(EditCommands.AlignBottom, (s, a) => vm.AlingNodeExecute(VAirflowDrawingViewModel.NodeAlignment.Bottom), (s, a) => a.CanExecute = vm.AlingNodeCanExecute()));
            }
            // The active page is shown on every Loaded.
            ShowActivePage();
        }

        /// <summary>アクティブなシートの図面を表示します。</summary>
        private void ShowActivePage()
        {
            if (vm == null)
            {
                return;
            }
            var pageInfo = vm.ActivePageInfo;
            if (pageInfo == null)
            {
                // With no active page, the drawing view is cleared.
                drawingPageView.ActivePage = null;
                return;
            }
            // ZoomFirstTime runs only when a different page is set, not on every redraw.
            if (drawingPageView.ActivePage != pageInfo.Page)
            {
                drawingPageView.ActivePage = pageInfo.Page;
                vm.ZoomFirstTime(Project.Current.VAirflowContainer);
            }
            // The view model draws first, and then the control updates its display.
            vm.DrawingView();
            drawingPageView.UpdateView();
        }

        /// <summary>図形の貼り付け待ちを取り消したとき、図面を描き直します。</summary>
        public void ClearPasteShape()
        {
            // Cancelling a pending shape also discards any half-placed line start.
            lineStartPoint = null;
            ShowActivePage();
        }

        /// <summary>貼り付けは表示している範囲の中央に置きます。</summary>
        private void paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WorkViewLogic.Validation();
            // The centre of the visible world region, truncated to whole numbers, becomes the
            // paste position.
            var center = vm.ActivePageInfo.Page.ScreenDevice.ViewWorldRectRegion.Center;
            vm.PasteShapeExecute(clipboardInfo, new VAirflowPoint((int)center.X, (int)center.Y));
        }

        public void zoomAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command stays disabled until Loaded has wired the view model.
            e.CanExecute = vm != null && vm.ZoomAllCanExecute();
        }

        public void zoomAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // WorkViewLogic.Validation runs before each command handler here.
            WorkViewLogic.Validation();
            vm.ZoomAllExecuted();
        }

        public void vAirflowSetting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command stays disabled until Loaded has wired the view model.
            e.CanExecute = vm != null && vm.VAirflowSettingCanExecuted();
        }

        public void vAirflowSetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WorkViewLogic.Validation();
            vm.VAirflowSettingExecuted();
        }

        public void vAppReNumber_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command stays disabled until Loaded has wired the view model.
            e.CanExecute = vm != null && vm.VAppReNumberCanExecute();
        }

        public void vAppReNumber_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WorkViewLogic.Validation();
            vm.VAppReNumberExecuted();
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ViewModelBase.BindResetPropertyName)
            {
                // Clearing and restoring DataContext makes the bindings read their values again,
                // and then the page is redrawn.
                object tmp = DataContext;
                DataContext = null;
                DataContext = tmp;
                ShowActivePage();
            }
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // This is a UserControl, so the message box is owned by the window that contains it.
            e.Result = MessageBox.Show(Window.GetWindow(this), e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
