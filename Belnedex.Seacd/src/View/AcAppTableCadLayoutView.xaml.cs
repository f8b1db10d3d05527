/*
 * Hosts a drawing layout page control and keeps it in step with an AcAppTableCadLayoutViewModel.
 * On the first Loaded that has a DataContext, it takes that view model and subscribes to its
 * PropertyChanged. Each Loaded then shows the active page and registers the zoom-all,
 * previous-page and next-page commands, which Unloaded removes again. A "this" property change
 * reloads the page from the view model and zooms to fit when the project paper size has changed.
 * The command handlers pass straight through to the view model's matching methods.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;

using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View {
	/// <summary>
	/// AcAppTableCadLayoutView.xaml の相互作用ロジック
	/// </summary>
	public partial class AcAppTableCadLayoutView : UserControl {
		/// <summary>
		/// ViewModel
		/// </summary>
		private AcAppTableCadLayoutViewModel vm;

		/// <summary>
		/// Paper size at the last load or the last zoom-to-fit; vm_PropertyChanged compares against
		/// it to decide whether to refit the page.
		/// </summary>
		private Model.ModelConstants.PaperSizeTypes prePaperSizeType;

		public AcAppTableCadLayoutView() {
			InitializeComponent();
			drawingLayoutPage.IsScrollBarVisible = true;
			drawingLayoutPage.IsRectSelection = false;
		}

		/// <summary>
		/// ロード時処理
		/// </summary>
		/// <param name="sender">View</param>
		/// <param name="e">イベント情報</param>
		void this_Loaded(Object sender,RoutedEventArgs e) {
			// The view model is taken and subscribed only once, so later Loaded events do not add
			// another PropertyChanged handler.
			if ((vm==null) && (DataContext!=null)) {
				vm=(AcAppTableCadLayoutViewModel)DataContext;
				vm.PropertyChanged+=new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
			}
			if (vm!=null) {
				// 図面ページのページを更新
				drawingLayoutPage.ActivePage=vm.ActivePageInfo?.Page;
				drawingLayoutPage.Focus();
				// 用紙サイズが変更するときに前の用紙サイズによる画面サイズを更新する
				prePaperSizeType=Project.Current.BuildingInfo.PaperSizeType;
				// ページ移動のCommandBindingを登録
				CommandBindings.Add(new CommandBinding(ViewCommands.ZoomAll,zoomAll_Executed,zoomAll_CanExecute));
				// Unloaded clears all CommandBindings, so each Loaded must add these bindings
				// again for the buttons to work after the view is shown again.
				CommandBindings.Add(new CommandBinding(ViewCommands.PrevPage,prevPage_Executed,prevPage_CanExecute));
				CommandBindings.Add(new CommandBinding(ViewCommands.NextPage,nextPage_Executed,nextPage_CanExecute));
				// ActivePageInfo may be null here (ActivePage was set through ?.), so drawing and
				// the binding reset only happen when a page exists.
				if (vm.ActivePageInfo!=null) {
					vm.ActivePageInfo.Page.Draw();
					vm.OnBindReset();
				}
			}
		}

		/// <summary>
		/// アンロード時処理
		/// </summary>
		/// <param name="sender">View</param>
		/// <param name="e">イベント情報</param>
		void this_Unloaded(Object sender,RoutedEventArgs e) {
			// ページ移動のCommandBindingをクリア
			CommandBindings.Clear();
		}

		/// <summary>
		/// ViewModelのプロパティ変更時処理(ViewModelの変化をViewに反映)
		/// </summary>
		/// <param name="sender">ViewModel</param>
		/// <param name="e">イベント情報</param>
		void vm_PropertyChanged(Object sender,System.ComponentModel.PropertyChangedEventArgs e) {
			// "this" is the view model's signal that the whole state has changed, not a single
			// property.
			if (e.PropertyName=="this") {
				// プロジェクトアイテムを表示している場合は、表示しているタブを更新する
				if (Project.Current.ViewCache.AcAppTableCadLayoutPageActiveIndex<Project.Current.ViewCache.AcAppTableCadLayoutPageInfos.Count) {
					// 図面ページのページを更新
					drawingLayoutPage.ActivePage=vm.ActivePageInfo.Page;
					// 用紙サイズが変更するときに前の用紙サイズによる画面サイズを更新する
					if (Project.Current.BuildingInfo.PaperSizeType!=prePaperSizeType) {
						// Example: if the paper size changed since the last refresh, the page is
						// fit once and the new size is stored, so the next refresh does not fit
						// again.
						drawingLayoutPage.ActivePage.ZoomAll();
						prePaperSizeType=Project.Current.BuildingInfo.PaperSizeType;
					}

					drawingLayoutPage.UpdateView();
				} else {
					// チェックしているが、残り、UpdateViewにアクセス違反が発生する場合があったので、処理を追加しました。
					drawingLayoutPage.ActivePage=null;
				}
				// Setting DataContext to null and then back to the same object makes every binding
				// on the view re-read the view model.
				Object obj=DataContext;
				// binding弱点対策(2012/02/20暫定対応)
				DataContext=null;
				DataContext=obj;
			}
		}

		/// <summary>
		/// 全体表示をサポートするかを判定
		/// </summary>
		/// <param name="sender">イベント発生source</param>
		/// <param name="e">イベント情報</param>
		void zoomAll_CanExecute(Object sender,CanExecuteRoutedEventArgs e) {
			// These handlers are only registered inside the vm != null branch of this_Loaded, so
			// vm is set whenever they run.
			e.CanExecute=vm.ZoomAllCanExecute();
		}

		/// <summary>
		/// 全体表示を実行
		/// </summary>
		/// <param name="sender">イベント発生source</param>
		/// <param name="e">イベント情報</param>
		void zoomAll_Executed(Object sender,ExecutedRoutedEventArgs e) {
			vm.ZoomAllExecuted();
		}

		/// <summary>
		/// 前ページをサポートするかを判定
		/// </summary>
		/// <param name="sender">イベント発生source</param>
		/// <param name="e">イベント情報</param>
		void prevPage_CanExecute(Object sender,CanExecuteRoutedEventArgs e) {
			e.CanExecute=vm.PrevPageCanExecute();
		}

		/// <summary>
		/// 前ページを実行
		/// </summary>
		/// <param name="sender">イベント発生source</param>
		/// <param name="e">イベント情報</param>
		void prevPage_Executed(Object sender,ExecutedRoutedEventArgs e) {
			vm.PrevPageExecute();
		}

		/// <summary>
		/// 次ページをサポートするかを判定
		/// </summary>
		/// <param name="sender">イベント発生source</param>
		/// <param name="e">イベント情報</param>
		void nextPage_CanExecute(Object sender,CanExecuteRoutedEventArgs e) {
			e.CanExecute=vm.NextPageCanExecute();
		}

		/// <summary>
		/// 次ページを実行
		/// </summary>
		/// <param name="sender">イベント発生source</param>
		/// <param name="e">イベント情報</param>
		void nextPage_Executed(Object sender,ExecutedRoutedEventArgs e) {
			vm.NextPageExecute();
		}
	}
}
