/*
 * Helpers for WPF screens. They pump the dispatcher until queued UI work has run, convert between
 * device pixels and WPF units through the composition target of a shown visual, and walk visual
 * and logical trees. They also measure text and copy images between GDI+ and WPF through an
 * in-memory PNG. When a visual is not being shown, the coordinate helpers fall back to unscaled
 * results.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using DrawPoint = System.Drawing.Point;
using DrawSize = System.Drawing.Size;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// WPFの画面まわりの共通処理
    /// </summary>
    public static class WpfTools
    {
        /// <summary>
        /// 溜まっているUIの処理をすべて実行させます。
        /// </summary>
        public static void DoEventAllUI()
        {
            var frame = new DispatcherFrame();
            // The operation that ends the frame is queued at Background priority, below input and
            // rendering, so higher-priority work runs first inside the nested loop that PushFrame
            // runs. This must be called on the UI thread, whose dispatcher CurrentDispatcher
            // returns.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(obj => { ((DispatcherFrame)obj).Continue = false; return null; }), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// フォーカスのある入力欄の値を確定させ、その反映が済むまで待ちます。
        /// </summary>
        public static void SetFocusedElementWait()
        {
            if (Keyboard.FocusedElement is TextBox textBox)
            {
                textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
            // Pumping after the push lets handlers triggered by the new source value run before
            // the caller continues.
            DoEventAllUI();
        }

        /// <summary>
        /// 画面のデバイス変換（表示されていなければ null）
        /// </summary>
        private static CompositionTarget GetCompositionTarget(Visual visual)
        {
            return PresentationSource.FromVisual(visual)?.CompositionTarget;
        }

        /// <summary>デバイス座標（ピクセル）をWPF座標に変換します。</summary>
        public static Point ToWpfPoint(Visual visual, DrawPoint devicePoint)
        {
            var point = new Point(devicePoint.X, devicePoint.Y);
            CompositionTarget ct = GetCompositionTarget(visual);
            // TransformFromDevice scales pixels to device-independent units; for example, at 144
            // DPI the point (150, 300) becomes (100, 200). With no composition target, the pixels
            // are returned unchanged.
            return ct == null ? point : ct.TransformFromDevice.Transform(point);
        }

        /// <summary>デバイスの大きさ（ピクセル）をWPFの大きさに変換します。</summary>
        public static Size ToWpfSize(Visual visual, DrawSize deviceSize)
        {
            // The size goes through the point transform, so a 300 by 150 pixel size at 144 DPI
            // becomes 200 by 100.
            Point point = ToWpfPoint(visual, new DrawPoint(deviceSize.Width, deviceSize.Height));
            return new Size(point.X, point.Y);
        }

        /// <summary>WPF座標をデバイス座標（ピクセル）に変換します。</summary>
        public static DrawPoint ToDevicePoint(Visual visual, Point wpfPoint)
        {
            CompositionTarget ct = GetCompositionTarget(visual);
            Point point = ct == null ? wpfPoint : ct.TransformToDevice.Transform(wpfPoint);
            // Casting truncates toward zero, so 100.7 becomes 100.
            return new DrawPoint((int)point.X, (int)point.Y);
        }

        /// <summary>画面の解像度（DPI、X と Y）を取得します。表示されていなければ 96。</summary>
        public static Point GetDpi(Visual visual)
        {
            CompositionTarget ct = GetCompositionTarget(visual);
            // The diagonal terms of the device transform are the scale factors, so M11 = 1.5 gives
            // 144 DPI.
            return ct == null ? new Point(96.0, 96.0) : new Point(96.0 * ct.TransformToDevice.M11, 96.0 * ct.TransformToDevice.M22);
        }

        /// <summary>キーボードフォーカスが要素かその中にあるか</summary>
        public static bool IsKeyboardFocus(UIElement element)
        {
            return element.IsKeyboardFocusWithin;
        }

        /// <summary>child が parent か、その中の要素か</summary>
        public static bool ContaintsVisualControl(this DependencyObject parent, DependencyObject child)
        {
            // The walk starts at child itself, so a parent and child that are the same object
            // count as contained.
            for (DependencyObject item = child; item != null; item = GetParent(item))
            {
                if (item == parent)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>要素を含む T 型の要素（無ければ null）</summary>
        public static T GetVisualParentControl<T>(DependencyObject element) where T : DependencyObject
        {
            // The walk starts at the parent, so element itself is never returned, even when it is
            // a T.
            for (DependencyObject item = GetParent(element); item != null; item = GetParent(item))
            {
                if (item is T found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>要素の中の最初の T 型の要素（無ければ null）</summary>
        public static T GetVisualChildControl<T>(DependencyObject element) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                // The search is depth first, so a child's descendants are searched before its next
                // sibling. Only visual children are seen, so template parts appear only after the
                // template is applied.
                T found = child as T ?? GetVisualChildControl<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>文字列を表示したときの大きさ</summary>
        public static Size GetTextSize(string text, double fontSize, string fontFamilyName)
        {
            var formattedText = new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(fontFamilyName), fontSize, Brushes.Black);
            // WidthIncludingTrailingWhitespace counts trailing spaces, which Width leaves out.
            return new Size(formattedText.WidthIncludingTrailingWhitespace, formattedText.Height);
        }

        /// <summary>ビジュアルツリー（無ければ論理ツリー）の親</summary>
        private static DependencyObject GetParent(DependencyObject element)
        {
            // VisualTreeHelper.GetParent throws for elements that are not Visual or Visual3D, such
            // as a Run, so those go straight to the logical parent. For visuals, the logical
            // parent is used when the visual parent is null.
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            }
            return LogicalTreeHelper.GetParent(element);
        }

        /// <summary>
        /// GDI+ の画像を WPF の画像にします（PNG を通して写すので、元の画像とは切り離されます）。
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource ToBitmapSource(this System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            using (var stream = new System.IO.MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                var image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit, which lets the stream be
                // disposed on return; Freeze makes the image read-only and usable from other
                // threads.
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// WPF の画像を GDI+ の画像にします（PNG を通して写すので、元の画像とは切り離されます）。
        /// </summary>
        public static System.Drawing.Bitmap ToDrawingBitmap(this System.Windows.Media.Imaging.BitmapSource source)
        {
            if (source == null)
            {
                return null;
            }
            using (var stream = new System.IO.MemoryStream())
            {
                var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                // The source is wrapped as a single frame and encoded to PNG, which keeps the
                // alpha channel.
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(source));
                encoder.Save(stream);
                stream.Position = 0;
                using (var image = new System.Drawing.Bitmap(stream))
                {
                    // The stream is closed on return, so the image is copied off it.
                    return new System.Drawing.Bitmap(image);
                }
            }
        }

        /// <summary>
        /// 画像ファイル（pack URI も可）を指定の大きさで読み込みます。
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage ToBitmapImage(this System.Uri uri, int width, int height)
        {
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.UriSource = uri;
            // Setting both sizes decodes the image to exactly width by height without keeping the
            // aspect ratio; a 0 for one of them keeps the aspect ratio from the other.
            image.DecodePixelWidth = width;
            image.DecodePixelHeight = height;
            image.EndInit();
            // OnLoad reads the file during EndInit, so the file is not held open afterwards.
            // Freezing happens only when allowed, because Freeze throws otherwise.
            if (image.CanFreeze)
            {
                image.Freeze();
            }
            return image;
        }
    }
}
