/*
 * Hosts the AC diagram output layout page in a user control. On load it adopts the DataContext as
 * its view model, subscribes to property changes and message requests, points the drawing control
 * at the view model's active page, and registers routed commands whose CanExecute and Executed
 * handlers forward to the view model. Each Executed handler calls WorkViewLogic.Validation before
 * the matching view model method. A full refresh, raised under the property name "this", rebinds
 * the DataContext and reselects the active page. When the project's paper size differs from the
 * one remembered in prePaperSizeType, the refresh also clears user layout blocks and zooms to fit.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.ModelConstants;
using Belnedex.Seacd.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// AcDiagramOutputLayoutView.xaml の相互作用ロジック
    /// </summary>
    public partial class AcDiagramOutputLayoutView : UserControl
    {
        /// <summary>
        /// ビューモデル
        /// </summary>
        private AcDiagramOutputLayoutViewModel vm;
        /// <summary>
        /// 用紙サイズ
        /// </summary>
        private PaperSizeTypes prePaperSizeType;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AcDiagramOutputLayoutView()
        {
            this.InitializeComponent();
            // Scroll bars on and rectangle selection off are set once, in the constructor, and are
            // not touched again by the load or refresh paths.
            this.drawingLayoutPage.IsScrollBarVisible = true;
            this.drawingLayoutPage.IsRectSelection = false;
        }

        /// <summary>
        /// UserControlのロードイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is captured and subscribed only on the first load that has a
            // DataContext, so a later load does not attach the same handlers a second time.
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (AcDiagramOutputLayoutViewModel)this.DataContext;
                this.vm.PropertyChanged += new PropertyChangedEventHandler(this.vm_PropertyChanged);
                this.vm.Messenger.ShowMessage += new Messenger.ShowMessageEventHandler(this.messenger_ShowMessage);
            }
            // Everything below runs on every load, because Unloaded clears the command bindings
            // and they must be added again each time the control is loaded.
            if (this.vm != null)
            {
                // A null ActivePageInfo leaves the drawing control with no page rather than
                // dereferencing a missing page.
                this.drawingLayoutPage.ActivePage = this.vm.ActivePageInfo == null ? null : this.vm.ActivePageInfo.Page;
                this.drawingLayoutPage.Focus();
                // 実施したいコマンドの追加
                this.CommandBindings.Add(new CommandBinding(ViewCommands.ZoomAll, this.zoomAll_Executed, this.zoomAll_CanExecute));
                this.CommandBindings.Add(new CommandBinding(ViewCommands.PrevPage, this.prevPage_Executed, this.prevPage_CanExecute));
                this.CommandBindings.Add(new CommandBinding(ViewCommands.NextPage, this.nextPage_Executed, this.nextPage_CanExecute));
                // ResetAcDiagramLayout and ResetAcSystemLocation use the same pair of handlers, so
                // both commands perform the same reset and are enabled under the same condition.
                this.CommandBindings.Add(new CommandBinding(ViewCommands.ResetAcDiagramLayout, this.resetAcSystemLocation_Executed, this.resetAcSystemLocation_CanExecute));
                this.CommandBindings.Add(new CommandBinding(EditCommands.ResetAcSystemLocation, this.resetAcSystemLocation_Executed, this.resetAcSystemLocation_CanExecute));
                this.CommandBindings.Add(new CommandBinding(EditCommands.MoveAcSystemLocation, this.moveAcSystemLocation_Executed, this.moveAcSystemLocation_CanExecute));
                // The current paper size is remembered so a later full refresh can tell whether it
                // changed; since each load takes a fresh baseline, a change made before this load
                // does not trigger the clear-and-zoom path.
                this.prePaperSizeType = Project.Current.BuildingInfo.PaperSizeType;
                // Only with a page present is the selection cleared, the page redrawn, and
                // OnBindReset called, in that order.
                if (this.vm.ActivePageInfo != null)
                {
                    this.vm.ClearSelectedSystemArea();
                    this.vm.ActivePageInfo.Page.Draw();
                    this.vm.OnBindReset();
                }
            }
        }

        /// <summary>
        /// UserControlのアンロードイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            // CommandBindings解除
            this.CommandBindings.Clear();
        }

        /// <summary>
        /// ContextMenuのOpenイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void this_Opened(object sender, RoutedEventArgs e)
        {
            // 何も行わない
        }

        /// <summary>
        /// ビューモデルのプロパティが変更されたときのイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the "this" name is handled here; every other property name falls through
            // without any action in the view.
            switch (e.PropertyName)
            {
                // ビュー全体を更新する時に発生するプロパティ名で固定
                case "this":
                    {
                        // クリアする前なら間反映が変になるため記憶しておく
                        var project = Project.Current;
                        // ビューを再度初期化するので空要素をクリアする
                        if (project.BuildingInfo.PaperSizeType != this.prePaperSizeType)
                        {
                            // The stored user layout blocks are cleared before the rebind, so the
                            // rebound view does not pick them up after the paper size changed.
                            project.AcContainer.UserLayoutBlockInfos.Clear();
                        }

                        // DataContextの再バインドをしないとグリッドに反映されない
                        var context = this.DataContext;
                        // Assigning the same object again would not count as a change, so setting
                        // null first forces every binding to re-evaluate.
                        this.DataContext = null;
                        this.DataContext = context;

                        // The active page is read again after the rebind, so the drawing control
                        // follows whatever ActivePageInfo holds now.
                        this.drawingLayoutPage.ActivePage = this.vm.ActivePageInfo == null ? null : this.vm.ActivePageInfo.Page;
                        if (this.drawingLayoutPage.ActivePage != null)
                        {
                            // クリアする前なら間違えて反映されるため
                            if (project.BuildingInfo.PaperSizeType != this.prePaperSizeType)
                            {
                                // Zooming and updating prePaperSizeType happen only when a page
                                // exists. With no page, the old size stays remembered, and each
                                // later refresh clears the layout blocks again until a page
                                // appears.
                                this.drawingLayoutPage.ActivePage.ZoomAll();
                                this.prePaperSizeType = project.BuildingInfo.PaperSizeType;
                            }
                        }
                        this.drawingLayoutPage.UpdateView();

                        // Requerying makes WPF call the CanExecute handlers again, so the
                        // navigation and location commands reflect the refreshed view model at
                        // once.
                        CommandManager.InvalidateRequerySuggested();
                    }
                    break;
            }
        }

        /// <summary>
        /// メッセージを表示するためのイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The user's choice is written back into the event args for the view model that raised
            // the message; no owner window is passed here.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        /// <summary>
        /// ズーム全体表示のCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void zoomAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // vm is non-null whenever this runs, because the command bindings are only added
            // inside the block that requires vm.
            e.CanExecute = this.vm.ZoomAllCanExecute();
        }

        /// <summary>
        /// ズーム全体表示のExecutedイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void zoomAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Validation runs first in each of the four Executed handlers, ahead of the view model
            // action.
            WorkViewLogic.Validation();
            this.vm.ZoomAllExecuted();
        }

        /// <summary>
        /// 前ページ表示のCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void prevPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.PrevPageCanExecute();
        }

        /// <summary>
        /// 前ページ表示のExecutedイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void prevPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WorkViewLogic.Validation();
            this.vm.PrevPageExecute();
        }

        /// <summary>
        /// 次ページ表示のCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void nextPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.NextPageCanExecute();
        }

        /// <summary>
        /// 次ページ表示のExecutedイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void nextPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WorkViewLogic.Validation();
            this.vm.NextPageExecute();
        }

        /// <summary>
        /// ＡＣ系統図面表の位置を移動のCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void moveAcSystemLocation_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.MoveAcSystemLocationCanExecute();
        }

        /// <summary>
        /// ＡＣ系統図面表の位置を移動のExecutedイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void moveAcSystemLocation_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WorkViewLogic.Validation();
            this.vm.MoveAcSystemLocationExecute();
        }

        /// <summary>
        /// ＡＣ系統図面表の位置をリセットのCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void resetAcSystemLocation_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.ResetAcSystemLocationCanExecute();
        }

        /// <summary>
        /// ＡＣ系統図面表の位置をリセットのExecutedイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void resetAcSystemLocation_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WorkViewLogic.Validation();
            this.vm.ResetAcSystemLocationExecute();
        }
    }
}
