/*
 * A ribbon application menu that widens its auxiliary pane and can run an action after its
 * drop-down has closed. After the template is applied, it finds the pane's presenter and gives the
 * enclosing grid's third column a minimum width of 400, sized to its content.
 * CloseDropDownAndInvoke closes the menu and queues the action at Background priority: immediately
 * when the popup is already closed, otherwise from a one-time Closed handler after turning off the
 * popup animation.
 */
namespace Belnedex.Seacd.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Threading;
    using Belnedex.CommonEntity;

    /// <summary>
    /// 独自のカスタムアプリメニューです。
    /// </summary>
    public class CustomRibbonApplicationMenu : RibbonApplicationMenu
    {
        /// <summary>
        /// このオブジェクトを初期化します。
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // 補助コンテンツの幅を制御
            DependencyObject pane = this.GetTemplateChild("PART_AuxiliaryPaneContentPresenter");
            ContentPresenter content = pane as ContentPresenter;
            Grid parent = ((Border)content.Parent).Parent as Grid;
            if (parent != null)
            {
                parent.ColumnDefinitions[2].MinWidth = 400;
                parent.ColumnDefinitions[2].Width = GridLength.Auto;
            }
        }

        /// <summary>
        /// ドロップダウンを閉じた後Actionを実行します。
        /// </summary>
        /// <param name="action">ドロップダウンを閉じた後で実行するAction</param>
        public void CloseDropDownAndInvoke(Action action)
        {
            var popup = this.GetTemplateChild("PART_Popup") as Popup;
            if (popup == null || !popup.IsOpen)
            {
                this.IsDropDownOpen = false;
                this.Dispatcher.BeginInvoke(action, DispatcherPriority.Background);
            }
            else
            {
                EventHandler onClosed = null;
                // The handler removes itself, so the action runs only once. It also restores the
                // popup's animation setting.
                onClosed = (s, e) =>
                {
                    popup.Closed -= onClosed;
                    popup.ClearValue(Popup.PopupAnimationProperty);
                    this.Dispatcher.BeginInvoke(action, DispatcherPriority.Background);
                };

                popup.Closed += onClosed;
                popup.PopupAnimation = PopupAnimation.None;
                this.IsDropDownOpen = false;
            }
        }
    }
}
