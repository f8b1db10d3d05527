/*
 * Swaps the main window's work area between work views. Each view is created with its view model
 * once and kept in a static list, so later visits show it in its earlier state.
 * ExchangeWorkViewExecute commits pending text input and records the outgoing view's focused
 * element. It then takes or creates the target view, shows it, stores its key on the open project
 * and rebinds the main window, which returns focus to where it last was in the new view. Both
 * static properties are shared by all callers, so the active view and the cache outlive any single
 * switch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// メインウィンドウの作業画面の切り替えと、画面の表示更新を行います。
    /// </summary>
    public static class WorkViewLogic
    {
        /// <summary>表示中の作業画面</summary>
        public static WorkViewCache ActiveWorkViewCache { get; set; }

        /// <summary>一度作った作業画面（切り替えても表示状態を残す）</summary>
        public static List<WorkViewCache> WorkViewLoadCaches { get; } = new List<WorkViewCache>();

        /// <summary>
        /// 作業画面を切り替えます。
        /// </summary>
        /// <param name="workArea">作業画面を表示する領域</param>
        /// <param name="key">表示する作業画面</param>
        /// <param name="isValidation">切り替える前に表示中の画面の入力を確定するか</param>
        /// <returns>表示した作業画面（None のときは null）</returns>
        public static UserControl ExchangeWorkViewExecute(ContentControl workArea, ModelConstants.WorkViewKeys key, bool isValidation)
        {
            // Validation runs before anything changes, so text typed into the outgoing view
            // reaches its source before that view leaves the work area.
            if (isValidation)
            {
                Validation();
            }

            // 表示中の画面のフォーカスを覚えておく
            if (ActiveWorkViewCache != null)
            {
                // The focused element is recorded before Content changes, while the outgoing view
                // still holds keyboard focus, so a later return to that view can restore it.
                ActiveWorkViewCache.LastFocusElement = Keyboard.FocusedElement;
            }

            WorkViewCache cache = null;
            if (key != ModelConstants.WorkViewKeys.None)
            {
                // At most one cache entry is kept per key, because a new entry is added only when
                // none is found.
                cache = WorkViewLoadCaches.FirstOrDefault(item => item.Key == key);
                if (cache == null)
                {
                    // A new view is built with a fresh view model and is not refreshed; a cached
                    // view keeps its controls and only has its view model refreshed, in the else
                    // branch.
                    cache = new WorkViewCache(key, CreateWorkView(key));
                    WorkViewLoadCaches.Add(cache);
                }
                else
                {
                    (cache.View as IWorkView)?.RefreshViewModel();
                }
            }

            // For None, both the active entry and the displayed content become null.
            ActiveWorkViewCache = cache;
            workArea.Content = cache?.View;
            if (Project.IsCurrent)
            {
                // The key is stored only while a project is open, so switching with no project
                // leaves no record.
                Project.Current.ViewCache.ActiveWorkViewKey = key;
            }

            // Rebinding comes after the active entry is set, so the refocus inside it targets the
            // newly shown view.
            ResetMainViewBind(true);

            return cache?.View;
        }

        /// <summary>
        /// 作業画面とその ViewModel を作ります。
        /// </summary>
        private static UserControl CreateWorkView(ModelConstants.WorkViewKeys key)
        {
            switch (key)
            {
                case ModelConstants.WorkViewKeys.スタート:
                    return new StartView { DataContext = new StartViewModel() };
                case ModelConstants.WorkViewKeys.建物概要:
                    return new BuildingInfoView { DataContext = new BuildingInfoViewModel() };
                case ModelConstants.WorkViewKeys.諸元入力:
                    return new RoomElementView { DataContext = new RoomElementViewModel() };
                case ModelConstants.WorkViewKeys.換気機器設計:
                    return new VDesignView { DataContext = new VDesignViewModel() };
                case ModelConstants.WorkViewKeys.エアフロー:
                    return new VAirflowView { DataContext = new VAirflowViewModel() };
                case ModelConstants.WorkViewKeys.換気簡易ダクト抵抗:
                    return new VDuctResistanceView { DataContext = new VDuctResistanceViewModel() };
                case ModelConstants.WorkViewKeys.換気機器選定:
                    return new VSelectionV2View { DataContext = new VSelectionV2ViewModel() };
                case ModelConstants.WorkViewKeys.負荷確認:
                    return new LoadResultView { DataContext = new LoadResultViewModel() };
                case ModelConstants.WorkViewKeys.空調選定:
                    return new AcSelectionView { DataContext = new AcSelectionViewModel() };
                case ModelConstants.WorkViewKeys.CAD出力プレビュー:
                    // This view is created without a DataContext set here. The default case
                    // returns null, and that null is cached and shown as empty content.
                    return new CadOutputPreView();
                default:
                    return null;
            }
        }

        /// <summary>
        /// 表示中の作業画面とメインウィンドウの ViewModel を最新にします。
        /// </summary>
        public static void RefreshViewModel(MainView mainView)
        {
            (ActiveWorkViewCache?.View as IWorkView)?.RefreshViewModel();
            (mainView?.DataContext as ViewModelBase)?.Update();
        }

        /// <summary>
        /// メインウィンドウと表示中の作業画面のバインドを読み直させます。
        /// </summary>
        public static void ResetViewBind(MainView mainView)
        {
            if (mainView != null)
            {
                object dataContext = mainView.DataContext;
                // Assigning null and then the same object makes WPF see two DataContext changes,
                // so every binding under the window re-resolves; reassigning the same object alone
                // would raise no change.
                mainView.DataContext = null;
                mainView.DataContext = dataContext;
            }
            (ActiveWorkViewCache?.View?.DataContext as ViewModelBase)?.OnBindReset();
        }

        /// <summary>
        /// メインウィンドウのバインドを読み直させます。
        /// </summary>
        /// <param name="reFocus">作業画面で最後にフォーカスのあった要素へフォーカスを戻すか</param>
        public static void ResetMainViewBind(bool reFocus = false)
        {
            // MainView.Current may be null, which ResetViewBind tolerates while still resetting
            // the active work view's bindings.
            ResetViewBind(MainView.Current);
            if (reFocus && ActiveWorkViewCache?.LastFocusElement != null)
            {
                Keyboard.Focus(ActiveWorkViewCache.LastFocusElement);
            }
        }

        /// <summary>
        /// 入力中の値を確定させます（フォーカスのあるテキストボックスの値をソースへ書き戻す）。
        /// </summary>
        public static void Validation()
        {
            if (Keyboard.FocusedElement is TextBox textBox)
            {
                // Only a focused TextBox's Text binding is pushed. UpdateSource writes even when
                // the binding's trigger is LostFocus, and other kinds of controls are left alone.
                textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
        }
    }
}
