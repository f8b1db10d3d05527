/*
 * Hosts the airflow work area, with a drawing view, a tool list, an error list and a list grid
 * inside a docking control. The constructor gives each child its own view model and records the
 * child in childControls, which then drives clearing, refreshing and reset propagation. A "this"
 * property change from this view's model or from any child model updates all the other models,
 * with handlers detached meanwhile. Loaded adds command bindings, which Unloaded removes, and
 * schedules a single idle pass that may auto-create airflow data. Floating dock windows are shown
 * and hidden together with the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using C1.WPF.Docking;

using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
	/// <summary>
	/// VAirflowView.xaml 説明
	/// </summary>
	public partial class VAirflowView : System.Windows.Controls.UserControl, IWorkView, IClearViewable
	{
		/// <summary>
		/// Set once on the first Loaded that has a DataContext.
		/// </summary>
		private VAirflowViewModel vm = null;

		/// <summary>
		/// ViewModelがPropertyChangedイベントを送りTabが作り直しされる際に、
		/// フォーカスが移動した場合などに再度移動しないようにするフラグ
		/// </summary>
		private bool isGotKeyboardFocusPass = false;

		/// <summary>
		/// In order: drawing, tool list, error list and list grid. Each DataContext must be a
		/// ViewModelBase, because the handler loops and RefreshViewModel cast without checking.
		/// </summary>
		private readonly List<System.Windows.Controls.ContentControl> childControls = new List<System.Windows.Controls.ContentControl>();
		private readonly TabFloatingManager tabFloatingManager;

		public VAirflowView()
		{
			this.InitializeComponent();

			{
				var viewModel = new VAirflowDrawingViewModel();
				this.drawingView.DataContext = viewModel;
				this.childControls.Add(this.drawingView);
			}
			{
				this.drawingToolListView.DataContext = new VAirflowDrawingToolListViewModel();
				this.childControls.Add(this.drawingToolListView);
			}

			{
				var viewModel = new VAirflowErrorListViewModel();
				this.errorListView.DataContext = viewModel;
				this.childControls.Add(this.errorListView);
			}

			{
				var viewModel = new VAirflowGarariListGridViewModel();
				this.garariListView.DataContext = viewModel;
				this.childControls.Add(this.garariListView);
			}

			// This must follow all four DataContext assignments, since the loop casts each one.
			this.AddChildPropertyChangedHandler();

			var errorListViewModel = (VAirflowErrorListViewModel)this.errorListView.DataContext;
			errorListViewModel.ErrorInfoSelected += this.errorListViewModel_ErrorInfoSelected;

			var drawingViewModel = (VAirflowDrawingViewModel)this.drawingView.DataContext;
			// An object selected in the drawing is forwarded to the list grid.
			drawingViewModel.ObjectSelected += this.garariListView.VAirflowGarariListGridViewModel_ObjectSelected;

			this.tabFloatingManager = new TabFloatingManager(this.dockCtrl, null);
		}

		public void ClearView()
		{
			foreach (System.Windows.Controls.ContentControl childControl in this.childControls)
			{
				// Only children that implement IClearViewable are cleared, and the tool list's
				// ClearView does nothing. The bottom tab then returns to its first page.
				if (childControl is IClearViewable c)
					c.ClearView();
			}
			this.bottomTab.SelectedIndex = 0;
		}

		public void RefreshViewModel()
		{
			((ViewModelBase)this.DataContext).Update();

			foreach (System.Windows.Controls.ContentControl child in this.childControls)
			{
				// The list grid refreshes through its own RefreshViewModel. The other children
				// update their view models directly.
				if (child is VAirflowGarariListGridView g)
				{
					g.RefreshViewModel();
				}
				else
				{
					var c = (ViewModelBase)child.DataContext;
					c.Update();
				}
			}
		}

		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.vm == null && this.DataContext != null)
			{
				this.vm = (VAirflowViewModel)this.DataContext;

				this.vm.PropertyChanged += this.vm_PropertyChanged;
				this.vm.Messenger.ShowMessage += this.messenger_ShowMessage;
			}

			// Bindings are added on every Loaded and cleared on Unloaded, so each load holds one
			// set. They route to drawingView handlers, so the commands work while focus is
			// elsewhere in this view.
			if (this.vm != null)
			{
				// 使われているコマンド
				this.CommandBindings.Add(new CommandBinding(ViewCommands.ZoomAll, this.drawingView.zoomAll_Executed, this.drawingView.zoomAll_CanExecute));
				this.CommandBindings.Add(new CommandBinding(ViewCommands.VAirflowSetting, this.drawingView.vAirflowSetting_Executed, this.drawingView.vAirflowSetting_CanExecute));
				this.CommandBindings.Add(new CommandBinding(ViewCommands.VAppReNumber, this.drawingView.vAppReNumber_Executed, this.drawingView.vAppReNumber_CanExecute));
				this.CommandBindings.Add(new CommandBinding(ViewCommands.ResetWindowLayout, this.resetWindowLayout_Executed, this.resetWindowLayout_CanExecute));
				this.InputBindings.Add(new InputBinding(EditCommands.Search, new KeyGesture(Key.F, ModifierKeys.Control)));
				this.InputBindings.Add(new InputBinding(EditCommands.Replace, new KeyGesture(Key.H, ModifierKeys.Control)));
			}

			// Defers the work until the dispatcher is idle after loading. The handler detaches
			// itself first, so it runs once per Loaded.
			System.Windows.Interop.ComponentDispatcher.ThreadIdle += this.OnLoadedIdle;
		}

		private void OnLoadedIdle(object sender, EventArgs e)
		{
			// 初回アクティブエアフロー時にデータがなければ自動で作成する
			System.Windows.Interop.ComponentDispatcher.ThreadIdle -= this.OnLoadedIdle;

			if (Project.IsCurrent
				&& Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.エアフロー)
			{
				// Auto-creates only when no airflow data exists yet and the command allows it.
				if (!Project.Current.VAirflowContainer.IsAirflowData
					&& VentilationCommands.VAirflowAutoCreate.CanExecute(null))
				{
					VentilationCommands.VAirflowAutoCreate.Execute(null);
				}

				// もしシートがなければエラー表示項目をアクティブ
				if (Project.Current.VAirflowContainer.Sheets.Count == 0)
				{
					// Both calls target MainView's focus scope, so the drawing page ends up as its
					// focused element.
					System.Windows.Input.FocusManager.SetFocusedElement(MainView.Current, this.errorListView.errorListView);
					System.Windows.Input.FocusManager.SetFocusedElement(MainView.Current, this.drawingView.drawingPageView);
				}
			}
		}

		private void this_Unloaded(object sender, RoutedEventArgs e)
		{
			this.InputBindings.Clear();
			this.CommandBindings.Clear();
		}

		private void this_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Floating windows follow this view's visibility, so they hide when the work view is
			// hidden.
			this.tabFloatingManager.SetAllFloatingWindowVisible(this.IsVisible ? Visibility.Visible : Visibility.Collapsed);
		}

		private void dockCtrl_PickerLoading(object sender, PickerLoadingEventArgs e)
		{
			// tabHostViewを表示させないためのおまじない
			e.ShowBottomInnerPart = false;
			e.ShowBottomOuterPart = false;
			e.ShowLeftInnerPart = false;
			e.ShowLeftOuterPart = false;
			e.ShowOverInnerPart = false;
			e.ShowRightInnerPart = false;
			e.ShowRightOuterPart = false;
			e.ShowTopInnerPart = false;
			e.ShowTopOuterPart = false;

			System.Windows.Controls.Control control = e.Source as System.Windows.Controls.Control;
			// Hiding every picker part keeps items from being docked into any target.
			TabFloatingManager.GetWindowState(control);
		}

		private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "this")
			{
				// The view's own model is not updated again when it is the sender.
				if (sender != this.vm)
				{
					this.vm.Update();
				}

				var tmpDataContext = this.DataContext;
				this.DataContext = null;
				this.DataContext = tmpDataContext;

				// Handlers are detached because a child's Update or OnBindReset can raise "this"
				// again and re-enter this method. They are reattached after the loop.
				this.RemoveChildPropertyChangedHandler();

				foreach (System.Windows.Controls.ContentControl child in this.childControls)
				{
					// The sender is skipped. For example, when the tool list raises "this", the
					// drawing, error list and list grid models are updated and rebound, but the
					// tool list model is not.
					if (sender != child.DataContext)
					{
						var viewModel = (ViewModelBase)child.DataContext;
						viewModel.Update();
						viewModel.OnBindReset();
					}
				}

				this.AddChildPropertyChangedHandler();
			}
		}

		private void errorListViewModel_ErrorInfoSelected(object sender, VAirflowErrorListViewModel.ErrorInfoSelectedEventArgs e)
		{
			// A null ErrorInfo is ignored. Otherwise the drawing centers on the error's sheet and
			// source.
			if (e.ErrorInfo != null)
			{
				var vmDrawing = this.drawingView.DataContext as VAirflowDrawingViewModel;
				vmDrawing?.BringIntoCenterView(e.ErrorInfo.Sheet, e.ErrorInfo.Source);
			}
		}

		private void AddChildPropertyChangedHandler()
		{
			foreach (System.Windows.Controls.ContentControl child in this.childControls)
			{
				var viewModel = (ViewModelBase)child.DataContext;
				viewModel.PropertyChanged += this.vm_PropertyChanged;
			}
		}

		private void RemoveChildPropertyChangedHandler()
		{
			foreach (System.Windows.Controls.ContentControl child in this.childControls)
			{
				var viewModel = (ViewModelBase)child.DataContext;
				viewModel.PropertyChanged -= this.vm_PropertyChanged;
			}
		}

		private void dockCtrl_ItemDockModeChanged(object sender, ItemDockModeChangedEventArgs e)
		{
			// ドッキングの状態が変わったらMainViewにフォーカスを移している
			System.Windows.Input.FocusManager.SetFocusedElement(MainView.Current, this.drawingView.drawingPageView);
		}

		private void resetWindowLayout_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Both handlers defer to the floating manager's reset command.
			e.CanExecute = this.tabFloatingManager.ResetWindowLayoutCommand.CanExecute(e.Parameter);
		}

		private void resetWindowLayout_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.tabFloatingManager.ResetWindowLayoutCommand.Execute(e.Parameter);
		}

		private void messenger_ShowMessage(object sender, MessengerEventArgs e)
		{
			// Shows a modal box and writes the choice back into the event args, so the raiser can
			// read it once the event returns.
			e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
		}

		private void bottomTabItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// A mouse press clears the flag, so clicking a tab still lets it take focus.
			this.isGotKeyboardFocusPass = false;
		}

		private void bottomTabItem_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// While the flag is set, the next focus move onto a bottom tab item is swallowed once,
			// and the flag is then cleared.
			if (this.isGotKeyboardFocusPass)
			{
				e.Handled = true;
			}
			this.isGotKeyboardFocusPass = false;
		}

		private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Escape ends paste mode in all three places it lives: the tool list model, the
			// drawing's preview and the cursor. The event is not marked handled.
			if (VAirflowDrawing.IsPasteShape && e.Key == Key.Escape)
			{
				var viewModel = this.drawingToolListView.DataContext as VAirflowDrawingToolListViewModel;
				viewModel?.UnselectPasteShape();
				this.drawingView?.ClearPasteShape();
				Mouse.OverrideCursor = null;
			}
		}
	}
}
