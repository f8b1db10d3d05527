/*
 * Hosts the air-conditioning selection work view: a drawing, three lists, three grids and an error
 * list, each given its own view model and kept in one list of child controls. When the main view
 * model or any child view model reports a "this" property change, the others are updated and
 * rebound. Four bottom grids can move into a separate floating window and back, and the dock
 * layout and floating state are saved on unload and restored on load. Search and replace run
 * through a modal dialog whose buttons act on the appliance grid inside undo records.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Command;
using System.ComponentModel;
using Belnedex.Seacd.Model;
using System.Windows;
using Belnedex.Seacd.Logic;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.View
{
    public partial class AcSelectionView : UserControl, IWorkView, IClearViewable
    {
        /// <summary>
        /// Main view model, captured the first time Loaded runs with a DataContext present; stays
        /// null until then.
        /// </summary>
        private AcSelectionViewModel vm;
        /// <summary>
        /// View model of the most recent search/replace dialog; a new one replaces it each time the
        /// dialog is created, and the button handlers read the search text from it.
        /// </summary>
        private SearchAndReplaceViewModel searchAndReplaceVM;
        private DockControlManager dockControlManager;
        /// <summary>
        /// Non-null exactly while the four bottom grids are hosted in the floating window; many
        /// handlers branch on this to decide where the grids are.
        /// </summary>
        private AcSelectionFloatingView floatingView;
        /// <summary>
        /// Dock layout as defined in XAML, captured before the saved layout is applied, so a layout
        /// reset can return to it.
        /// </summary>
        private DockControlInfo initDockCtrlInfo;
        /// <summary>
        /// Every child control whose DataContext is a ViewModelBase; this order drives clearing,
        /// refreshing and change propagation.
        /// </summary>
        private List<ContentControl> childControls = new List<ContentControl>();

        /// <summary>
        /// Each child gets a fresh view model and is added to childControls before
        /// AddChildPropertyChangedHandler runs, because that method casts every child's DataContext
        /// and would fail on a missing one.
        /// </summary>
        public AcSelectionView()
        {
            this.InitializeComponent();
            // Drawing Viewに空調ビューモデルを挿入
            AcSelectionDrawingViewModel drawingViewModel = new AcSelectionDrawingViewModel();
            this.drawingView.DataContext = drawingViewModel;

            this.childControls.Add(this.drawingView);

            // 部屋一覧Viewに入力ビューモデルを挿入
            this.roomListView.DataContext = new AcSelectionRoomListViewModel();
            this.childControls.Add(this.roomListView);

            // 系統一覧Viewに入力ビューモデルを挿入
            this.systemListView.DataContext = new AcSelectionSystemListViewModel();
            this.childControls.Add(this.systemListView);

            // 設置機器一覧Viewに入力ビューモデルを挿入
            this.applianceListView.DataContext = new AcSelectionApplianceListViewModel();
            this.childControls.Add(this.applianceListView);

            // Grid Viewに空調ビューモデルを挿入
            this.applianceGridView.DataContext = new AcSelectionApplianceGridViewModel();
            this.childControls.Add(this.applianceGridView);

            this.systemGridView.DataContext = new AcSelectionSystemGridViewModel();
            this.childControls.Add(this.systemGridView);

            this.zoneGridView.DataContext = new AcSelectionZoneGridViewModel();
            this.childControls.Add(this.zoneGridView);

            this.errorListView.DataContext = new AcSelectionErrorListViewModel();
            this.childControls.Add(this.errorListView);
            // Selecting an object in the drawing is forwarded to both the appliance grid and the
            // zone grid.
            drawingViewModel.ObjectSelected += this.applianceGridView.AcSelectionDrawingViewModel_ObjectSelected;
            drawingViewModel.ObjectSelected += this.zoneGridView.AcSelectionDrawingViewModel_ObjectSelected;

            // The manager receives this view's floating and layout-reset callbacks.
            this.dockControlManager = new DockControlManager(this.dockCtrl, this.bottomTab,
                this.CanFloatingExecute, this.FloatingExecute, this.CanResetWindowLayoutExecute, this.ResetWindowLayoutExecute);

            this.AddChildPropertyChangedHandler();
        }

        /// <summary>
        /// Clears every child that supports clearing, then returns the docked bottom tabs and the
        /// floating tabs, if open, to their first selection.
        /// </summary>
        public void ClearView()
        {
            foreach (var control in this.childControls)
            {
                if (control is IClearViewable)
                    ((IClearViewable)control).ClearView();
            }

            this.bottomTab.SelectedIndex = 0;

            // ビューの初期化により、タブ表示が解除される為、選択中のタブをリセットしておく
            if (this.floatingView != null)
                this.floatingView.FloatingTabControl.SelectedItem = 0;
        }

        /// <summary>
        /// Updates the main view model, then each child; the appliance and zone grids refresh
        /// through their own views instead of a plain Update.
        /// </summary>
        public void RefreshViewModel()
        {
            ((ViewModelBase)this.DataContext).Update();
            foreach (var control in this.childControls)
            {
                // 入力Viewはビューモデルを直接操作しているため
                if (control is AcSelectionApplianceGridView)
                {
                    ((AcSelectionApplianceGridView)control).RefreshViewModel();
                }
                else if (control is AcSelectionZoneGridView)
                {
                    ((AcSelectionZoneGridView)control).RefreshViewModel();
                }
                else
                {
                    ((ViewModelBase)control.DataContext).Update();
                }
            }
        }

        /// <summary>
        /// Runs on every load. The view model, message and layout setup happen only once, while
        /// command and key bindings are re-added each time because Unloaded clears them.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (AcSelectionViewModel)this.DataContext;
                this.vm.PropertyChanged += this.vm_PropertyChanged;
                this.vm.Messenger.ShowMessage += this.messenger_ShowMessage;

                // 現在設定を保存
                this.initDockCtrlInfo = DockControlInfo.GetInfo(this.dockCtrl);
                // 全体設定読込
                DockControlInfo dockCtrlInfo = DockControlInfo.Load(this.dockCtrl, AppConfig.Current, this.GetType().Name, this.initDockCtrlInfo);
                // 全体設定
                DockControlInfo.SetInfo(this.dockCtrl, dockCtrlInfo);
            }

            if (this.vm != null)
            {
                this.CommandBindings.Add(new CommandBinding(ViewCommands.ZoomAll,
                    this.drawingView.zoomAll_Executed, this.drawingView.zoomAll_CanExecute));
                this.CommandBindings.Add(new CommandBinding(EditCommands.Search,
                    this.search_Executed, this.search_CanExecute));
                this.CommandBindings.Add(new CommandBinding(EditCommands.Replace,
                    this.replace_Executed, this.replace_CanExecute));
                this.CommandBindings.Add(new CommandBinding(ViewCommands.ResetWindowLayout,
                    this.resetWindowLayout_Executed, this.resetWindowLayout_CanExecute));
                this.CommandBindings.Add(new CommandBinding(EditCommands.AddZoneAppliance,
                    this.applianceGridView.addAppliance_Executed, this.addAppliance_CanExecute));
                this.CommandBindings.Add(new CommandBinding(EditCommands.DeleteZoneAppliance,
                    this.applianceGridView.removeAppliance_Executed, this.removeAppliance_CanExecute));
                

                this.InputBindings.Add(new InputBinding(EditCommands.Search,
                    new KeyGesture(Key.F, ModifierKeys.Control)));
                this.InputBindings.Add(new InputBinding(EditCommands.Replace,
                    new KeyGesture(Key.H, ModifierKeys.Control)));
            }

            // The key is the type name plus a suffix, e.g. "AcSelectionView_IsFloating", written
            // in Unloaded; if true the floating window is reopened.
            bool isFloating = AppConfig.Current.GetValue<bool>(this.GetType().Name + "_IsFloating", false);
            if (isFloating)
            {
                this.ShowFloatingView();
            }
        }

        /// <summary>
        /// Saves the dock layout and whether the floating window is open, then closes it. The flag
        /// is written before Close, so it records true even though closing brings the grids back
        /// into the docked tabs.
        /// </summary>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            this.InputBindings.Clear();
            this.CommandBindings.Clear();

            // ドッキング情報保存
            DockControlInfo dockCtrlInfo = DockControlInfo.GetInfo(this.dockCtrl);
            // 全体設定保存
            dockCtrlInfo.Save(AppConfig.Current, this.GetType().Name);

            AppConfig.Current.SetValue(this.GetType().Name + "_IsFloating", this.floatingView != null);
            AppConfig.Current.SaveFile();

            if (this.floatingView != null)
                this.floatingView.Close();
        }

        /// <summary>
        /// Hides every part of the docking picker, so dragged panes are offered no drop targets.
        /// </summary>
        private void dockCtrl_PickerLoading(object sender, C1.WPF.Docking.PickerLoadingEventArgs e)
        {
            e.ShowBottomInnerPart = false;
            e.ShowBottomOuterPart = false;
            e.ShowLeftInnerPart = false;
            e.ShowLeftOuterPart = false;
            e.ShowOverInnerPart = false;
            e.ShowRightInnerPart = false;
            e.ShowRightOuterPart = false;
            e.ShowTopInnerPart = false;
            e.ShowTopOuterPart = false;
        }

        private bool CanFloatingExecute(object param)
        {
            return true;
        }

        /// <summary>
        /// Shows a wait cursor while the floating window is built, then restores whatever override
        /// cursor was set before.
        /// </summary>
        private void FloatingExecute(object param)
        {
            var cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            this.ShowFloatingView();
            Mouse.OverrideCursor = cursor;
        }

        private bool CanResetWindowLayoutExecute()
        {
            return true;
        }

        /// <summary>
        /// Closes the floating window, which also returns the grids to their docked tabs, drops its
        /// saved placement entry, and reapplies the XAML layout captured in Loaded, so Loaded must
        /// have run first.
        /// </summary>
        private void ResetWindowLayoutExecute()
        {
            var cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            // 個々の作業ビューの情報初期化
            this.CloseFloatingView();

            // floatingViewの情報を無かったことにする
            AppConfig.Current.Remove("AcSelectionFloatingView_Placement");
            AppConfig.Current.SaveFile();

            DockControlInfo.SetInfo(this.dockCtrl, this.initDockCtrlInfo);
            Mouse.OverrideCursor = cursor;
        }

        /// <summary>
        /// On first call, moves the four bottom grids into the floating window and empties their
        /// docked tab items, then switches the bottom tab to sliding mode. The window shares this
        /// view's command and key bindings, so the same commands and shortcuts work there. Later
        /// calls only make the existing window visible.
        /// </summary>
        private void ShowFloatingView()
        {
            if (this.floatingView == null)
            {
                this.floatingView = new AcSelectionFloatingView();

                this.floatingView.Owner = MainView.Current;

                this.floatingView.Closed += this.floatingView_Closed;

                this.floatingView.CommandBindings.AddRange(this.CommandBindings);
                this.floatingView.InputBindings.AddRange(this.InputBindings);

                this.floatingView.ApplianceGridTabItem.Content = this.applianceGridView;
                this.floatingView.SystemGridTabItem.Content = this.systemGridView;
                this.floatingView.ZoneGridTabItem.Content = this.zoneGridView;
                this.floatingView.ErrorListTabItem.Content = this.errorListView;

                this.applianceGridTabItem.Content = null;
                this.systemGridTabItem.Content = null;
                this.zoneGridTabItem.Content = null;
                this.errorListTabItem.Content = null;

                this.bottomTab.DockMode = C1.WPF.Docking.DockMode.Sliding;
            }

            this.floatingView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Reverses ShowFloatingView: clears the window's bindings and tab contents, closes it,
        /// forgets it, puts the grids back into their docked tab items and docks the bottom tab
        /// again. Does nothing when no window is open.
        /// </summary>
        private void CloseFloatingView()
        {
            if (this.floatingView == null)
                return;

            this.floatingView.CommandBindings.Clear();
            this.floatingView.InputBindings.Clear();

            this.floatingView.ApplianceGridTabItem.Content = null;
            this.floatingView.SystemGridTabItem.Content = null;
            this.floatingView.ZoneGridTabItem.Content = null;
            this.floatingView.ErrorListTabItem.Content = null;

            this.floatingView.Close();
            this.floatingView = null;

            this.applianceGridTabItem.Content = this.applianceGridView;
            this.systemGridTabItem.Content = this.systemGridView;
            this.zoneGridTabItem.Content = this.zoneGridView;
            this.errorListTabItem.Content = this.errorListView;

            this.bottomTab.DockMode = C1.WPF.Docking.DockMode.Docked;
        }

        /// <summary>
        /// Closing the window by any route, including its own close button, goes through
        /// CloseFloatingView so the grids are not left inside a closed window.
        /// </summary>
        private void floatingView_Closed(object sender, EventArgs e)
        {
            this.CloseFloatingView();
        }

        /// <summary>
        /// Subscribed to the main view model and to every child view model, and acts only on the
        /// "this" property name.
        /// </summary>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                // A change from a child first brings the main view model up to date; a change from
                // the main view model skips this.
                if (sender != this.vm && this.vm != null)
                {
                    this.vm.Update();
                }

                // Setting null and then restoring the same object forces all bindings on this
                // control to be re-evaluated.
                object datacontext = this.DataContext;
                this.DataContext = null;
                this.DataContext = datacontext;

                // Handlers are detached during the loop so notifications raised while children
                // update cannot re-enter this method. Example: if the appliance grid's view model
                // raised the change, the other 7 of the 8 children are updated and rebound and the
                // sender is skipped.
                this.RemoveChildPropertyChangedHandler();
                foreach (var control in this.childControls)
                {
                    if (sender != control.DataContext)
                    {
                        var childViewModel = (ViewModelBase)control.DataContext;
                        childViewModel.Update();
                        childViewModel.OnBindReset();
                    }
                }
                this.AddChildPropertyChangedHandler();
            }

        }

        private void AddChildPropertyChangedHandler()
        {
            foreach (var childControl in this.childControls)
            {
                ((ViewModelBase)childControl.DataContext).PropertyChanged += this.vm_PropertyChanged;
            }
        }

        private void RemoveChildPropertyChangedHandler()
        {
            foreach (var childControl in this.childControls)
            {
                ((ViewModelBase)childControl.DataContext).PropertyChanged -= this.vm_PropertyChanged;
            }
        }

        /// <summary>
        /// Moves keyboard focus back to the drawing page after a pane changes dock mode, but only
        /// while the current project's active work view is this one.
        /// </summary>
        private void dockCtrl_ItemDockModeChanged(object sender, C1.WPF.Docking.ItemDockModeChangedEventArgs e)
        {
            if (Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.空調選定) 
            {
                FocusManager.SetFocusedElement(MainView.Current, this.drawingView.drawingPageView);
            }
        }

        /// <summary>
        /// Enabled only when the appliance grid can be seen (visible when docked, its tab selected
        /// when floating) and has an active cell; otherwise CanExecute keeps its default of false.
        /// </summary>
        private void search_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.floatingView == null)
            {
                if (this.applianceGridView.IsVisible && !this.applianceGridView.itemGrid.ActiveCellPosition.IsEmpty)
                    e.CanExecute = true;
            }
            else
            {
                if (this.floatingView.ApplianceGridTabItem.IsSelected && !this.applianceGridView.itemGrid.ActiveCellPosition.IsEmpty)
                    e.CanExecute = true;
            }
        }

        /// <summary>
        /// Builds a fresh dialog each time and opens it modally on the search tab.
        /// </summary>
        private void search_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = this.CreateSearchAndReplaceView();

            dlg.SelectSearchTab();
            dlg.ShowDialog();
        }

        /// <summary>
        /// Uses the same conditions as search_CanExecute.
        /// </summary>
        private void replace_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.floatingView == null)
            {
                if (this.applianceGridView.IsVisible && !this.applianceGridView.itemGrid.ActiveCellPosition.IsEmpty)
                    e.CanExecute = true;
            }
            else
            {
                if (this.floatingView.ApplianceGridTabItem.IsSelected && !this.applianceGridView.itemGrid.ActiveCellPosition.IsEmpty)
                    e.CanExecute = true;
            }
        }

        /// <summary>
        /// Same dialog as search, opened on the replace tab.
        /// </summary>
        private void replace_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = this.CreateSearchAndReplaceView();

            dlg.SelectReplaceTab();
            dlg.ShowDialog();
        }

        private void replaceButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Replaces a single match in the appliance grid inside an undo record: on success the
        /// project is updated, the record committed and the active cell moved to the grid's new
        /// position; on failure the record is cancelled, so nothing empty is left in undo history.
        /// </summary>
        private void replaceButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.searchAndReplaceVM != null)
            {
                var searchString = this.searchAndReplaceVM.SearchString;
                var replacementString = this.searchAndReplaceVM.ReplacementString;
                var isPerfectMatch = this.searchAndReplaceVM.IsPerfectMatch;

                var grid = ((AcSelectionApplianceGridViewModel)this.applianceGridView.DataContext).AcApplianceGrid;

                DoRecorder recorder = Project.Current.DoRecordServer.BeginRecord("品名の検索と置換: 置換");
                if (grid.Replace(searchString, replacementString, isPerfectMatch))
                {
                    Project.Current.Update();
                    Project.Current.DoRecordServer.EndRecord(recorder);
                    this.applianceGridView.SetActiveCell(grid.ActiveRow, grid.ActiveColumn);
                    this.vm.OnBindReset();
                }
                else
                {
                    Project.Current.DoRecordServer.CancelRecord(recorder, false);
                }

                // 置換候補登録
                SearchAndReplaceViewModel.AddHistory("ReplacementStringHistory", replacementString);

                // 検索・置換の置換候補を反映
                this.searchAndReplaceVM.Update();
                this.searchAndReplaceVM.OnBindReset();
            }
        }

        private void replaceAllButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Counts matches before changing anything, so a zero count cancels the undo record without
        /// touching the grid. Example: with 3 matches, all are replaced in one undo step and the
        /// message reports 3.
        /// </summary>
        private void replaceAllButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.searchAndReplaceVM != null)
            {
                var searchString = this.searchAndReplaceVM.SearchString;
                var replacementString = this.searchAndReplaceVM.ReplacementString;
                var isPerfectMatch = this.searchAndReplaceVM.IsPerfectMatch;

                var grid = ((AcSelectionApplianceGridViewModel)this.applianceGridView.DataContext).AcApplianceGrid;

                DoRecorder recorder = Project.Current.DoRecordServer.BeginRecord("品名の検索と置換: 置換");
                int count = grid.GetReplacementCount(searchString, isPerfectMatch);
                if (count > 0)
                {
                    grid.ReplaceAll(searchString, replacementString, isPerfectMatch);

                    Project.Current.Update();
                    Project.Current.DoRecordServer.EndRecord(recorder);
                    this.vm.OnBindReset();
                    this.vm.Messenger.Send(new MessengerMessage(
                        String.Format("{0} 件置換しました。", count), "すべて置換", MessageBoxButton.OK, MessageBoxImage.Asterisk));
                }
                else
                {
                    Project.Current.DoRecordServer.CancelRecord(recorder, false);
                }

                // 置換候補登録
                SearchAndReplaceViewModel.AddHistory("ReplacementStringHistory", replacementString);

                // 検索・置換の置換候補を反映
                this.searchAndReplaceVM.Update();
                this.searchAndReplaceVM.OnBindReset();
            }
        }

        private void searchNextButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Moves to the next match in the appliance grid and selects its cell; nothing is changed,
        /// so no undo record is opened.
        /// </summary>
        private void searchNextButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.searchAndReplaceVM != null)
            {
                var searchString = this.searchAndReplaceVM.SearchString;
                var isPerfectMatch = this.searchAndReplaceVM.IsPerfectMatch;

                var grid = ((AcSelectionApplianceGridViewModel)this.applianceGridView.DataContext).AcApplianceGrid;

                if (grid.SearchNext(searchString, isPerfectMatch))
                {
                    this.applianceGridView.SetActiveCell(grid.ActiveRow, grid.ActiveColumn);
                    this.vm.OnBindReset();
                }

                // 検索候補登録
                SearchAndReplaceViewModel.AddHistory("SearchStringHistory", searchString);

                // 検索・置換の検索候補を反映
                this.searchAndReplaceVM.Update();
                this.searchAndReplaceVM.OnBindReset();
            }
        }

        /// <summary>
        /// Both handlers defer to the dock manager's reset command, so the menu command and the
        /// manager share one code path.
        /// </summary>
        private void resetWindowLayout_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.dockControlManager.ResetWindowLayoutCommand.CanExecute(e.Parameter);
        }

        private void resetWindowLayout_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.dockControlManager.ResetWindowLayoutCommand.Execute(e.Parameter);
        }

        /// <summary>
        /// Applies the same visibility and active-cell check as search, then lets the appliance
        /// grid decide; if the check fails, the command stays disabled.
        /// </summary>
        private void addAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.floatingView == null)
            {
                if (this.applianceGridView.IsVisible && !this.applianceGridView.itemGrid.ActiveCellPosition.IsEmpty)
                    this.applianceGridView.addAppliance_CanExecute(sender, e);
            }
            else
            {
                if (this.floatingView.ApplianceGridTabItem.IsSelected && !this.applianceGridView.itemGrid.ActiveCellPosition.IsEmpty)
                    this.applianceGridView.addAppliance_CanExecute(sender, e);
            }
        }

        /// <summary>
        /// Unlike adding, deletion does not require an active cell before asking the appliance
        /// grid.
        /// </summary>
        private void removeAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.floatingView == null)
            {
                if (this.applianceGridView.IsVisible)
                    this.applianceGridView.removeAppliance_CanExecute(sender, e);
            }
            else
            {
                if (this.floatingView.ApplianceGridTabItem.IsSelected)
                    this.applianceGridView.removeAppliance_CanExecute(sender, e);
            }
        }

        /// <summary>
        /// Shows the view model's message in a message box and writes the clicked button back into
        /// the event args, so the sender can read the answer.
        /// </summary>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        /// <summary>
        /// Routes the dialog's three button commands, taken from the main view model, to this
        /// view's handlers, and creates the dialog view model from the same commands.
        /// </summary>
        private SearchAndReplaceView CreateSearchAndReplaceView()
        {
            WorkViewLogic.Validation();

            var view = new SearchAndReplaceView();

            view.CommandBindings.Add(new CommandBinding(vm.ReplaceButtonCommand,
                this.replaceButton_Executed, this.replaceButton_CanExecute));
            view.CommandBindings.Add(new CommandBinding(vm.ReplaceAllButtonCommand,
                this.replaceAllButton_Executed, this.replaceAllButton_CanExecute));
            view.CommandBindings.Add(new CommandBinding(vm.SearchNextButtonCommand,
                this.searchNextButton_Executed, this.searchNextButton_CanExecute));

            this.searchAndReplaceVM = new SearchAndReplaceViewModel(
                this.vm.ReplaceButtonCommand,
                this.vm.ReplaceAllButtonCommand,
                this.vm.SearchNextButtonCommand);

            view.DataContext = this.searchAndReplaceVM;
            view.Owner = MainView.Current;

            return view;
        }
    }
}
