/*
 * Hosts a drawing layout page control for a VAppTableCadLayoutViewModel. On the first Loaded that
 * has a DataContext, it takes the view model and subscribes to its PropertyChanged. Each Loaded
 * shows the active page and adds the zoom, previous-page and next-page command bindings, which
 * Unloaded clears. A "this" change reloads the page, fits it when the paper size changed, redraws,
 * and rebinds. It then asks WPF to query every command's CanExecute again, because the page change
 * can enable or disable them. Command handlers forward to the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;

using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View {
	/// <summary>
	/// VAppTableCadLayoutView.xaml の相互作用ロジック
	/// </summary>
	public partial class VAppTableCadLayoutView : UserControl {
		/// <summary>
		/// ViewModel
		/// </summary>
		private VAppTableCadLayoutViewModel vm;

		/// <summary>
		/// Paper size last fitted to; it is only updated when a page exists, so a change made while
		/// no page is shown still triggers a fit on the next page.
		/// </summary>
		private Model.ModelConstants.PaperSizeTypes prePaperSizeType;

		public VAppTableCadLayoutView() {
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
			// Done once, so repeated Loaded events do not subscribe twice.
			if ((vm==null) && (DataContext!=null)) {
				vm=(VAppTableCadLayoutViewModel)DataContext;
				vm.PropertyChanged+=new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
			}
			if (vm!=null) {
				// 図面ページのページを更新
				drawingLayoutPage.ActivePage = vm.ActivePageInfo?.Page;
				drawingLayoutPage.Focus();
				// 用紙サイズが変更するときに前の用紙サイズによる画面サイズを更新する
				prePaperSizeType=Project.Current.BuildingInfo.PaperSizeType;
				// ページ移動のCommandBindingを登録
				CommandBindings.Add(new CommandBinding(ViewCommands.ZoomAll,zoomAll_Executed,zoomAll_CanExecute));
				// These bindings are cleared on Unloaded and so are added again on each Loaded.
				CommandBindings.Add(new CommandBinding(ViewCommands.PrevPage,prevPage_Executed,prevPage_CanExecute));
				CommandBindings.Add(new CommandBinding(ViewCommands.NextPage,nextPage_Executed,nextPage_CanExecute));
				// Draw and the binding reset need a page; ActivePageInfo may be null, as the ?.
				// above allows.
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
            // "this" signals that the whole view model changed. ActivePage may become null here,
            // so ZoomAll is guarded.
            if (e.PropertyName == "this") {
                drawingLayoutPage.ActivePage = vm.ActivePageInfo?.Page;
                // 用紙サイズが変更するときに前の用紙サイズによる画面サイズを更新する
                if ((drawingLayoutPage.ActivePage != null) && (Project.Current.BuildingInfo.PaperSizeType != prePaperSizeType)) {
                    drawingLayoutPage.ActivePage.ZoomAll();
                    prePaperSizeType = Project.Current.BuildingInfo.PaperSizeType;
                }
                drawingLayoutPage.UpdateView();
                // Resetting DataContext to null and back makes the bindings re-read the same view
                // model.
                Object obj = DataContext;
                // binding弱点対策(2012/02/20暫定対応)
                DataContext = null;
                DataContext = obj;
                // 全体表示をサポートするかを判定
                CommandManager.InvalidateRequerySuggested();              
			}
		}

		/// <summary>
		/// 全体表示をサポートするかを判定
		/// </summary>
		/// <param name="sender">イベント発生source</param>
		/// <param name="e">イベント情報</param>
		void zoomAll_CanExecute(Object sender,CanExecuteRoutedEventArgs e) {
			// Registered only when vm is set, so vm is not null when these handlers run.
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
