/*
 * Hosts a grid view and an error list view inside a docking control, giving each child its own
 * view model and listening to all of them for changes. When the view's model or either child model
 * reports a change named "this", it rebinds its DataContext and refreshes and resets the other
 * children's models. It also restores keyboard focus to the selected floor entry if that entry had
 * it. Double-clicking an error forwards it to the grid view. The floating layout of the dock
 * control is restored from app config on first load and saved on unload. After each load, once the
 * UI is idle, the user may be offered a re-selection of ventilation appliances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using C1.WPF.Docking;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml.Linq;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VSelectionV2View.xaml の相互作用ロジック
    /// </summary>
    public partial class VSelectionV2View : UserControl, IWorkView, IClearViewable
    {
        private VSelectionV2ViewModel vm;

        /// <summary>
        /// Each child's DataContext is cast to ViewModelBase when handlers are attached or removed
        /// and when models are refreshed, so children added here need such a model.
        /// </summary>
        private List<ContentControl> childControls = new List<ContentControl>();

        private TabFloatingManager tabFloatingManager;

        public VSelectionV2View()
        {
            InitializeComponent();

            this.gridView.DataContext = new VSelectionV2GridViewModel();
            this.childControls.Add(this.gridView);

            VSelectionV2ErrorListViewModel errorListViewModel = new VSelectionV2ErrorListViewModel();
            this.errorListView.DataContext = errorListViewModel;
            this.childControls.Add(this.errorListView);

            // This call must come after both DataContext assignments, because it subscribes to
            // each child's DataContext.
            this.AddChildPropertyChangedHandler();

            errorListViewModel.ErrorInfoSelected += errorListViewModel_ErrorInfoSelected;

            // Used later to record the floating location and to serve the reset-layout command.
            this.tabFloatingManager = new TabFloatingManager(this.dockCtrl, new C1DockTabControl[] { this.bottomTab });
        }

        public void ClearView()
        {
            foreach (ContentControl child in this.childControls)
            {
                IClearViewable vw = child as IClearViewable;
                if (vw != null)
                    vw.ClearView();
            }
            // Puts the bottom tab back on its first page.
            this.bottomTab.SelectedIndex = 0;
        }

        /// <summary>
        /// 入力エラー修正された後に再表示する際、ViewModel初期化を呼び出す
        /// </summary>
        public void RefreshViewModel()
        {
            ((ViewModelBase)this.DataContext).Update();
            // The grid view refreshes through its own method, while every other child only has its
            // model updated.
            foreach (ContentControl child in this.childControls)
            {
                var childView = child as VSelectionV2GridView;
                if (childView != null)
                {
                    childView.RefreshViewModel();
                }
                else
                {
                    ((ViewModelBase)child.DataContext).Update();
                }
            }
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The hookup and layout restore run once, on the first Loaded that finds a
            // DataContext.
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (VSelectionV2ViewModel)this.DataContext;
                this.vm.PropertyChanged += new PropertyChangedEventHandler(this.vm_PropertyChanged);
                this.vm.Messenger.ShowMessage += messenger_ShowMessage;

                try
                {
                    // The key joins the class name and the dock control's name, for example
                    // VSelectionV2View_dockCtrl_Floating if its Name is dockCtrl. this_Unloaded
                    // writes the same key.
                    string floatingInfo = AppConfig.Current.GetValue(this.GetType().Name + "_" + this.dockCtrl.Name + "_Floating");
                    if (floatingInfo != null)
                    {
                        var xdoc = XDocument.Parse(floatingInfo);
                        this.dockCtrl.Load(xdoc.Root, true);
                    }
                }
                catch
                {
                    //フローティング情報の読み込みまたはセットに失敗した場合は、中断せず処理続行
                }
            }

            if (this.vm != null)
            {
                // This binding is added on every load, and this_Unloaded clears CommandBindings,
                // so repeated load and unload cycles do not stack bindings.
                this.CommandBindings.Add(new CommandBinding(ViewCommands.ResetWindowLayout, resetWindowLayout_Executed, resetWindowLayout_CanExecute));
            }

            // The re-selection check waits until the dispatcher is idle after loading. The handler
            // unsubscribes itself first, so it runs once per load.
            ComponentDispatcher.ThreadIdle += this.OnLoadedIdle;
        }

        private void OnLoadedIdle(object sender, EventArgs e)
        {
            ComponentDispatcher.ThreadIdle -= this.OnLoadedIdle;

            // The check runs only when a project is open and its active work view key is 換気機器選定.
            if (Project.IsCurrent
                && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.換気機器選定)
            {
                var list = ApplianceContainer.GetVAutoSelections(Project.Current);
                if (list.Any())
                {
                    // The user is asked only if the auto-selection command can run now, and
                    // answering Yes executes it with a null parameter.
                    if (VentilationCommands.VApplianceAutoSelection.CanExecute(null))
                    {
                        var result = MessageBox.Show("設計換気量、設計静圧を下回っている換気機器があります。\n再選定を行いますか?", "換気機器の再選定確認", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                        if (result == MessageBoxResult.Yes)
                        {
                            VentilationCommands.VApplianceAutoSelection.Execute(null);
                        }
                    }
                }
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            this.InputBindings.Clear();

            this.CommandBindings.Clear();

            try
            {
                // The layout is stored under the key that this_Loaded reads, then persisted to
                // disk by SaveFile.
                string floatingInfo = this.tabFloatingManager.GetLocationInfo();
                AppConfig.Current.SetValue(this.GetType().Name + "_" + this.dockCtrl.Name + "_Floating", floatingInfo);
                AppConfig.Current.SaveFile();
            }
            catch
            {
                //フローティング情報の取得または保存に失敗した場合は、中断せず処理続行
            }
        }

        private void dockCtrl_PickerLoading(object sender, PickerLoadingEventArgs e)
        {
            // Every docking target is switched off first, and only the allowed ones are turned
            // back on below.
            e.ShowBottomInnerPart = false;
            e.ShowBottomOuterPart = false;
            e.ShowLeftInnerPart = false;
            e.ShowLeftOuterPart = false;
            e.ShowOverInnerPart = false;
            e.ShowRightInnerPart = false;
            e.ShowRightOuterPart = false;
            e.ShowTopInnerPart = false;
            e.ShowTopOuterPart = false;
            // A maximized source window gets no docking targets at all.
            if (TabFloatingManager.GetWindowState(e.Source as Control) == WindowState.Maximized)
                return;

            if (e.Target != null && e.Target.Name == "bottomTab")
            {
                e.ShowOverInnerPart = true;
            }
            // Docking below, on the outer edge, is offered only when the floating manager judges
            // the drop would create a new tab control.
            if (TabFloatingManager.IsNewTabControl(sender as C1DockControl, e.Source as Control))
            {
                e.ShowBottomOuterPart = true;
            }
        }

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The same handler serves the parent model and both child models, and sender tells
            // which of them changed.
            if (e.PropertyName == "this")
            {
                var listBox = this.gridView.floorListBox;
                bool focusSelectedItem = false;

                // Whether the selected floor item has focus is read before rebinding, so that
                // focus can be put back on the new container afterwards.
                var container = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
                if (container != null)
                {
                    focusSelectedItem = container.IsFocused;
                }

                //DataContextを更新しないと画面が再描画されなかったため、DataContextを一度消して、再度つけなおす
                var dataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = dataContext;


                //子のDataContextを更新しないと画面が再描画されなかったため、DataContextを一度消して、再度つけなおす
                this.RemoveChildPropertyChangedHandler();

                // Handlers are detached around this loop so that change notices raised while
                // children update do not re-enter this method.
                foreach (ContentControl child in this.childControls)
                {
                    // The model that raised the change is skipped. When the error list model
                    // reports, only the grid's model is updated and reset, while a change from the
                    // parent model refreshes both children.
                    if (sender != child.DataContext)
                    {
                        var htviewModel = (ViewModelBase)child.DataContext;
                        htviewModel.Update();
                        htviewModel.OnBindReset();
                    }
                }

                this.AddChildPropertyChangedHandler();

                if (focusSelectedItem == true)
                {
                    // UpdateLayout makes the list generate its containers, so ContainerFromItem
                    // can find the one for the selected item.
                    listBox.UpdateLayout();

                    var newContainer = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
                    if (newContainer != null)
                    {
                        newContainer.Focus();
                    }
                }
            }
        }

        private void errorListViewModel_ErrorInfoSelected(object sender, VSelectionV2ErrorListViewModel.ErrorInfoSelectedEventArgs e)
        {
            this.gridView.ErrorInfoSelected(e.ErrorInfo);
        }

        private void AddChildPropertyChangedHandler()
        {
            foreach (ContentControl child in this.childControls)
            {
                ((ViewModelBase)child.DataContext).PropertyChanged += new PropertyChangedEventHandler(this.vm_PropertyChanged);
            }
        }

        private void RemoveChildPropertyChangedHandler()
        {
            foreach (ContentControl child in this.childControls)
            {
                ((ViewModelBase)child.DataContext).PropertyChanged -= new PropertyChangedEventHandler(this.vm_PropertyChanged);
            }
        }

        private void dockCtrl_ItemDockModeChanged(object sender, ItemDockModeChangedEventArgs e)
        {
            // After any dock mode change, focus within the main view moves to the grid view's item
            // grid.
            FocusManager.SetFocusedElement(MainView.Current, this.gridView.itemGrid);
        }

        private void resetWindowLayout_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both reset-layout handlers only delegate to the floating manager's command, passing
            // the parameter through.
            e.CanExecute = tabFloatingManager.ResetWindowLayoutCommand.CanExecute(e.Parameter);
        }

        private void resetWindowLayout_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            tabFloatingManager.ResetWindowLayoutCommand.Execute(e.Parameter);
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The button the user pressed goes back to the message sender through e.Result.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
