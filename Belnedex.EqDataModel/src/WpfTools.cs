/*
 * Converts between WPF device-independent units and the device pixels used by Windows Forms and
 * System.Drawing, using the transforms of a visual's composition target. It also lets queued
 * dispatcher work run before continuing. Every converter returns the untransformed values when the
 * visual has no presentation source, so those results stay in raw pixels.
 */
using System.Windows.Threading;

using DrawPoint = System.Drawing.Point;
using DrawSize = System.Drawing.Size;

using WPoint = System.Windows.Point;
using WSize = System.Windows.Size;
using WFVisual = System.Windows.Media.Visual;

namespace Belnedex.EqDataModel
{
    internal static class WpfTools
    {
        // WPFのWindowでShowDialogが表示される前にUIを更新する
        public static void DoEventAllUI()
        {
            // Pushes a nested frame that ends when a Background-priority callback runs. All
            // higher-priority work already queued, such as layout and rendering, is processed
            // first. The call does not return until then.
            DispatcherFrame frame = new DispatcherFrame();
            var cb = new DispatcherOperationCallback((obj) =>
            {
                ((DispatcherFrame)obj).Continue = false;
                return null;
            });
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, cb, frame);
            Dispatcher.PushFrame(frame);
        }

        // 表示デバイスに依存しないサイズ変換テーブルを取得する
        private static System.Windows.Media.CompositionTarget GetCompositionTarget(WFVisual visual)
        {
            System.Windows.Media.CompositionTarget ct = null;
            System.Windows.PresentationSource source = System.Windows.PresentationSource.FromVisual(visual);
            if (source != null)
            {
                ct = source.CompositionTarget;
            }
            return ct;
        }

        // 表示デバイスに依存しないサイズ変換を行う ピクセル→WPF
        public static WPoint ToWpfPoint(WFVisual visual, DrawPoint devicePt)
        {
            WPoint wpfPt = new WPoint(devicePt.X, devicePt.Y);
            System.Windows.Media.CompositionTarget ct = GetCompositionTarget(visual);
            if (ct != null)
            {
                WPoint tmpPt = new WPoint(devicePt.X, devicePt.Y);
                wpfPt = ct.TransformFromDevice.Transform(tmpPt);
            }
            return wpfPt;
        }

        // 表示デバイスに依存しないサイズ変換を行う ピクセル→WPF
        public static WSize ToWpfSize(WFVisual visual, DrawSize deviceSize)
        {
            WSize wSize = new WSize(deviceSize.Width, deviceSize.Height);
            System.Windows.Media.CompositionTarget ct = GetCompositionTarget(visual);
            if (ct != null)
            {
                WPoint tmpPt = new WPoint(deviceSize.Width, deviceSize.Height);
                WPoint wpfPt = ct.TransformFromDevice.Transform(tmpPt);
                wSize = new WSize(wpfPt.X, wpfPt.Y);
            }
            return wSize;
        }

        // 表示デバイスに依存しないサイズ変換を行う WPF→ピクセル
        public static DrawPoint ToDevicePoint(WFVisual visual, WPoint wpfPt)
        {
            DrawPoint devicePt = new DrawPoint((int)wpfPt.X, (int)wpfPt.Y);
            System.Windows.Media.CompositionTarget ct = GetCompositionTarget(visual);
            if (ct != null)
            {
                WPoint tmpPt = ct.TransformToDevice.Transform(wpfPt);
                devicePt.X = (int)tmpPt.X;
                devicePt.Y = (int)tmpPt.Y;
            }
            return devicePt;
        }

        // 表示デバイスに依存しないサイズ変換を行う WPF→ピクセル
        public static DrawSize ToDeviceSize(WFVisual visual, double width, double height)
        {
            DrawSize deviceSize = new DrawSize((int)width, (int)height);
            System.Windows.Media.CompositionTarget ct = GetCompositionTarget(visual);
            if (ct != null)
            {
                WPoint tmpPt = ct.TransformToDevice.Transform(new WPoint(width, height));
                deviceSize.Width = (int)tmpPt.X;
                deviceSize.Height = (int)tmpPt.Y;
            }
            return deviceSize;
        }
    }
}
