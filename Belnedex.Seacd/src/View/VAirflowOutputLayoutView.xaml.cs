/*
 * Shows a paged output layout from the view model in a drawing page control, and routes zoom-all
 * and previous/next page commands to the view model. On load it attaches the view model, shows and
 * draws the active page, and adds the command bindings. Unload removes the bindings again. When
 * the view model reports a full change, the view rebinds and swaps in the new page. It then zooms
 * to fit if the project paper size changed, or keeps the previous view area, shifted by the change
 * in paper height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Command;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Model;



namespace Belnedex.Seacd.View
{
    public partial class VAirflowOutputLayoutView : UserControl
    {
        private VAirflowOutputLayoutViewModel vm;
        /// <summary>
        /// The paper size seen at the last load or zoom-all, used to tell whether a refresh should
        /// fit the whole page.
        /// </summary>
        Belnedex.Seacd.Model.ModelConstants.PaperSizeTypes prePaperSizeType;
        #region Constructor
        public VAirflowOutputLayoutView()
        {
            InitializeComponent();
            drawingLayoutPage.IsScrollBarVisible = true;
            // Rectangle selection is turned off on the layout page.
            drawingLayoutPage.IsRectSelection = false;

        }
        #endregion
        #region Event Handlers

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on the first load with a data context only, so the handlers are not added
            // twice.
            if (vm == null && DataContext != null)
            {
                vm = (VAirflowOutputLayoutViewModel)DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);

                vm.Messenger.ShowMessage += new Logic.Messenger.ShowMessageEventHandler(messenger_ShowMessage);
            }

            if (vm != null)
            {
                // ActivePageInfo may be null, and then the page control is given no page.
                drawingLayoutPage.ActivePage = vm.ActivePageInfo?.Page;
                drawingLayoutPage.Focus();

                //コマンドハンドラ設定
                CommandBindings.Add(new CommandBinding(Seacd.Command.ViewCommands.ZoomAll, zoomAll_Execute, zoomAll_CanExecute));
                CommandBindings.Add(new CommandBinding(Seacd.Command.ViewCommands.PrevPage, prevPage_Executed, prevPage_CanExecute));
                CommandBindings.Add(new CommandBinding(Seacd.Command.ViewCommands.NextPage, nextPage_Executed, nextPage_CanExecute));
                prePaperSizeType = Project.Current.BuildingInfo.PaperSizeType;

                if (vm.ActivePageInfo != null)
                {
                    vm.ActivePageInfo.Page.Draw();
                    vm.OnBindReset();
                }

            }


        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears all of this control's command bindings, so the next Loaded can add them again
            // without duplicates.
            CommandBindings.Clear();
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                var ds = DataContext;
                DataContext = null;
                DataContext = ds;

                bool isViewInit = false;
                // The previous view region and paper size are read before ActivePage is replaced,
                // because the replacement page may report different values.
                SdoRectRegion prevDeviceViewWorldRectRegion = default(SdoRectRegion);
                SdoSize prevPaperWorldSize = default(SdoSize);
                if (drawingLayoutPage.ActivePage?.ScreenDevice != null)
                {
                    isViewInit = true;
                    prevDeviceViewWorldRectRegion = drawingLayoutPage.ActivePage.ScreenDevice.ViewWorldRectRegion;
                    prevPaperWorldSize = drawingLayoutPage.ActivePage.PaperWorldSize;
                }

                drawingLayoutPage.ActivePage = vm.ActivePageInfo?.Page;

                if (drawingLayoutPage.ActivePage != null)
                {
                    // A new paper size fits the whole page and records the new size. Otherwise the
                    // old view is kept.
                    if (Project.Current.BuildingInfo.PaperSizeType != prePaperSizeType)
                    {
                        drawingLayoutPage.ActivePage.ZoomAll();
                        prePaperSizeType = Project.Current.BuildingInfo.PaperSizeType;
                    }
                    else if (isViewInit)
                    {
                        SdoSize nowPaperSize = drawingLayoutPage.ActivePage.PaperWorldSize;
                        // Moves the old region vertically by the growth in paper height. For
                        // example, a paper height going from 200 to 300 shifts the region by 100.
                        prevDeviceViewWorldRectRegion.Offset(0, nowPaperSize.Height - prevPaperWorldSize.Height);
                        drawingLayoutPage.ActivePage.ZoomArea(prevDeviceViewWorldRectRegion);
                    }
                }

                drawingLayoutPage.UpdateView();
                
                // Asks WPF to query CanExecute again, so the zoom and page commands reflect the
                // new page.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void messenger_ShowMessage(object sender, Logic.MessengerEventArgs e)
        {
            // The dialog is owned by MainView.Current, and the user's answer goes back to the view
            // model through e.Result.
            e.Result = MessageBox.Show(MainView.Current, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        private void zoomAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = vm.ZoomAllCanExecute();
        }

        private void zoomAll_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            vm.ZoomAllExecute();
        }

        private void prevPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = vm.PrevPageCanExecute();
        }

        private void prevPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            vm.PrevPageExecute();
        }

        private void nextPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = vm.NextPageCanExecute();
        }

        private void nextPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            vm.NextPageExecute();
        }
        #endregion
    }
}
