/*
 * Helpers that save and restore a window's position and size, and that turn the title-bar minimize
 * and maximize buttons on or off. GetPlacement records the window's normal-state bounds plus a
 * maximized flag in a serializable PlacementInfo. SetPlacement applies that information back, but
 * ignores it when it is missing, has no size, or lies outside the virtual screen. SetMinMaxButton
 * changes the window style bits through user32 and only has an effect once the window has a native
 * handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Interop;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// ウィンドウの位置・大きさの保存と復元、タイトルバーのボタンの設定を行います。
    /// </summary>
    public static class WindowInitializeTools
    {
        /// <summary>
        /// ウィンドウの位置と大きさ（設定ファイルにJSONで保存する）
        /// </summary>
        [DataContract]
        public class PlacementInfo
        {
            [DataMember]
            public double Left { get; set; }

            [DataMember]
            public double Top { get; set; }

            [DataMember]
            public double Width { get; set; }

            [DataMember]
            public double Height { get; set; }

            [DataMember]
            public bool IsMaximized { get; set; }
        }

        /// <summary>
        /// ウィンドウの位置と大きさを取得します。最大化中は元に戻したときの位置と大きさを返します。
        /// </summary>
        public static PlacementInfo GetPlacement(Window window)
        {
            // When the window is maximized or minimized, Left, Top and ActualWidth describe the
            // current state. RestoreBounds gives the normal-state rectangle instead, so restoring
            // later does not start from a full-screen size.
            Rect bounds = window.WindowState == WindowState.Normal
                ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
                : window.RestoreBounds;
            return new PlacementInfo
            {
                Left = bounds.Left,
                Top = bounds.Top,
                Width = bounds.Width,
                Height = bounds.Height,
                IsMaximized = window.WindowState == WindowState.Maximized,
            };
        }

        /// <summary>
        /// ウィンドウの位置と大きさを戻します。画面の外になる位置や、大きさの無い情報は使いません。
        /// </summary>
        public static void SetPlacement(Window window, PlacementInfo placement)
        {
            // NaN or non-positive sizes mean there is no usable placement. The window then keeps
            // its default startup location and size.
            if (placement == null || placement.Width <= 0 || placement.Height <= 0
                || double.IsNaN(placement.Left) || double.IsNaN(placement.Top))
            {
                return;
            }

            var bounds = new Rect(placement.Left, placement.Top, placement.Width, placement.Height);
            // The virtual screen spans all monitors. A rectangle saved on a monitor that is no
            // longer connected does not intersect it and is ignored, so the window cannot open off
            // screen. Partial overlap is enough to pass.
            var screen = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            if (!screen.IntersectsWith(bounds))
            {
                return;
            }

            // Manual startup location stops WPF from overriding the Left and Top values set below.
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = bounds.Left;
            window.Top = bounds.Top;
            // Windows that cannot be resized keep their designed size. Only the position is
            // restored for them.
            if (window.ResizeMode == ResizeMode.CanResize || window.ResizeMode == ResizeMode.CanResizeWithGrip)
            {
                window.Width = bounds.Width;
                window.Height = bounds.Height;
            }
            // The bounds are set before the window is maximized, so un-maximizing returns to the
            // saved bounds.
            if (placement.IsMaximized)
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// タイトルバーの最小化・最大化ボタンの有無を設定します（ウィンドウのハンドルができてから呼ぶ）。
        /// </summary>
        public static void SetMinMaxButton(Window window, bool isMinimizeButton, bool isMaximizeButton)
        {
            // Before the window's native handle exists the handle is zero, and the call does
            // nothing.
            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
            {
                return;
            }
            int style = GetWindowLong(handle, GWL_STYLE);
            // OR sets the button's style bit and AND with the complement clears it. The other
            // style bits stay as they were.
            style = isMinimizeButton ? style | WS_MINIMIZEBOX : style & ~WS_MINIMIZEBOX;
            style = isMaximizeButton ? style | WS_MAXIMIZEBOX : style & ~WS_MAXIMIZEBOX;
            SetWindowLong(handle, GWL_STYLE, style);
        }
    }
}
