/*
 * Code-behind for the diagram output layout view. On load it takes its view model from DataContext
 * once, subscribes to that view model's property changes and message requests, and binds four
 * routed commands (zoom all, previous page, next page, reset duct name); each command hands its
 * CanExecute and Execute straight to the view model. It records the project's paper size type so
 * that, when the view model signals a refresh, the shown page is replaced, zoomed to fit if the
 * paper size changed in the meantime, and redrawn.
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
    /// VDiagramOutputLayoutView.xaml の相互作用ロジック
    /// </summary>
    public partial class VDiagramOutputLayoutView : UserControl
    {
        /// <summary>
        /// Null until the first Loaded that finds a DataContext. The command handlers dereference
        /// it without checking, which works because the bindings are only added after it is
        /// assigned.
        /// </summary>
        private VDiagramOutputLayoutViewModel vm;
        /// <summary>
        /// Paper size type last seen, captured on load and after each zoom-all; a refresh compares
        /// it with the project's current value.
        /// </summary>
        private ModelConstants.PaperSizeTypes prePaperSizeType;

        public VDiagramOutputLayoutView()
        {
            InitializeComponent();
            this.drawingLayoutPage.IsScrollBarVisible = true;
            this.drawingLayoutPage.IsRectSelection = false;
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscriptions are attached only when the view model is first found, so a control
            // that is loaded again does not get duplicate handlers.
            if (this.vm == null && this.DataContext != null)
            {
                vm = (VDiagramOutputLayoutViewModel)this.DataContext;
                this.vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
                this.vm.Messenger.ShowMessage += messenger_ShowMessage;
            }

            if (vm != null)
            {
                // When there is no active page info, the page is cleared to null instead of
                // failing.
                this.drawingLayoutPage.ActivePage = this.vm.ActivePageInfo?.Page;
                this.drawingLayoutPage.Focus();
                // Added on every load. Unloaded clears the collection, so each load starts from an
                // empty collection and no binding is doubled.
                this.CommandBindings.Add(new CommandBinding(ViewCommands.ZoomAll, zoomAll_Execute, zoomAll_CanExecute));
                this.CommandBindings.Add(new CommandBinding(ViewCommands.PrevPage, prevPage_Executed, prevPage_CanExecute));
                this.CommandBindings.Add(new CommandBinding(ViewCommands.NextPage, nextPage_Executed, nextPage_CanExecute));
                this.CommandBindings.Add(new CommandBinding(ViewCommands.ResetDuctName , resetDuctName_Executed, resetDuctName_CanExecute));

                // The baseline is the paper size at load time, so a change is only detected
                // relative to when the view was last shown.
                this.prePaperSizeType = Project.Current.BuildingInfo.PaperSizeType;

                if(vm.ActivePageInfo != null)
                {                    
                    vm.ActivePageInfo.Page.Draw();
                    vm.OnBindReset();
                }
            }
        }
        
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears the whole collection, not only the four bindings added in Loaded.
            this.CommandBindings.Clear();
        }
        /// <summary>
        /// ブランチ処理のリセットによるビュー反映。
        /// </summary>
        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the name "this" triggers a refresh; the view model uses it as a whole-object
            // change signal, and all other names are ignored.
            if (e.PropertyName == "this")
            {
                // Setting DataContext to null and back makes every binding in the control read the
                // view model again.
                object value = this.DataContext;
                this.DataContext = null;
                this.DataContext = value;
                this.drawingLayoutPage.ActivePage = this.vm.ActivePageInfo?.Page;
                if (this.drawingLayoutPage.ActivePage != null)
                {
                    // Example: if the type changes from one value to another, ZoomAll runs once
                    // and the stored type is updated, so later refreshes with the same type keep
                    // the user's zoom.
                    if(Project.Current.BuildingInfo.PaperSizeType != this.prePaperSizeType)
                    {   // 用紙設定が変更された場合、図面全体を表示するようにズームオールを実行する。
                        this.drawingLayoutPage.ActivePage.ZoomAll();
                        this.prePaperSizeType = Project.Current.BuildingInfo.PaperSizeType;
                    }
                }
                // Runs even with no active page. InvalidateRequerySuggested makes WPF ask
                // CanExecute again, so the previous and next page commands match the new page.
                this.drawingLayoutPage.UpdateView();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {   // メッセージを表示
            // The user's button choice is written to e.Result so the sender of the message can
            // read it; the dialog is owned by MainView.Current.
            e.Result = MessageBox.Show(MainView.Current, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        #region ZoomAll

        private void zoomAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The view model decides when the command is enabled; it is queried again after each
            // refresh through InvalidateRequerySuggested.
            e.CanExecute = this.vm.ZoomAllCanExecute();
        }

        private void zoomAll_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.ZoomAllExecute();
        }

        #endregion
        #region PrevPage

        private void prevPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.PrevPageCanExecute();
        }

        private void prevPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.PrevPageExecute();
        }

        #endregion
        #region NextPage

        private void nextPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.NextPageCanExecute();
        }

        private void nextPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.NextPageExecute();
        }

        #endregion
        #region ResetDuctName
        private void resetDuctName_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Like the other handlers, this relies on vm being set before the binding exists.
            e.CanExecute = this.vm.ResetDuctNameCanExecute();

        }

        private void resetDuctName_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.vm.ResetDuctNameExecute();
        }
        #endregion
    }
}
