/*
 * Backs a WPF screen where a fan's P-Q curve picture is loaded from a file or the clipboard. Four
 * draggable corner markers frame the chart area as 0–1 ratios of the picture, and a one-row grid
 * holds the airflow and static pressure values those marker edges stand for. The constructor works
 * on a deep clone (or a new model) of the VPqCurve stored in the project container for the given
 * system, so the container changes only when Save swaps that working copy in. Marker properties,
 * the grid row and the design-point ratios all read and write the same working model. A 500 ms
 * dispatcher timer polls the clipboard to enable or disable the paste command.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.WpfControls;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>排風機VPQ曲線ViewModel。</summary>
    public class VPqCurveViewModel : ViewModelBase
    {
        /// <summary>マーカーサイズ 単位ミリメートル。</summary>
        private static readonly double MarkerSizeMm = 5.0;

        /// <summary>矩形白枠幅 単位ミリメートル。</summary>
        private static readonly double RectThicknessMm = 0.5;

        /// <summary>マーカー白枠幅 単位ミリメートル。</summary>
        private static readonly double MarkerThicknessMm = 0.3;

        /// <summary>設計値装飾部白枠幅 単位ミリメートル。</summary>
        private static readonly double DesignThicknessMm = 0.5;

        /// <summary>マーカーサイズ（XAMLバインド用）単位DIP。1インチ=25.4ミリメートル、1インチ=96DIP。</summary>
        public static readonly double MarkerSizeDip = MarkerSizeMm * 96 / 25.4;

        /// <summary>マーカー位置（XAMLバインド用）単位DIP。1インチ=25.4ミリメートル、1インチ=96DIP。</summary>
        public static readonly double MarkerHalfSizeDip = MarkerSizeMm * 96 / 25.4 / 2;

        /// <summary>矩形白枠幅（XAMLバインド用）単位DIP。1インチ=25.4ミリメートル、1インチ=96DIP。</summary>
        public static readonly double RectThicknessDip = RectThicknessMm * 96 / 25.4;

        /// <summary>マーカー白枠幅（XAMLバインド用）単位DIP。1インチ=25.4ミリメートル、1インチ=96DIP。</summary>
        public static readonly double MarkerThicknessDip = MarkerThicknessMm * 96 / 25.4;

        /// <summary>設計値装飾部白枠幅（XAMLバインド用）単位DIP。1インチ=25.4ミリメートル、1インチ=96DIP。</summary>
        public static readonly double DesignThicknessDip = DesignThicknessMm * 96 / 25.4;

        /// <summary>マーカーサイズ（XAMLバインド用）。</summary>
        public double MarkerSize { get; } = MarkerSizeDip;

        /// <summary>マーカー位置（XAMLバインド用）。</summary>
        public double MarkerHalfSize { get; } = MarkerHalfSizeDip;

        /// <summary>矩形白枠幅（XAMLバインド用）。</summary>
        public double RectThickness { get; } = RectThicknessDip;

        /// <summary>マーカー白枠幅（XAMLバインド用）。</summary>
        public double MarkerThickness { get; } = MarkerThicknessDip;

        /// <summary>設計値装飾白枠幅（XAMLバインド用）。</summary>
        public double DesignThickness { get; } = DesignThicknessDip;

        /// <summary>ダミー画像。</summary>
        private static readonly BitmapSource DummyImage = CreateImage(4, 3, Colors.Transparent);

        /// <summary>クリップボード監視タイマー。</summary>
        private readonly DispatcherTimer hasClipboardImageTimer;

        /// <summary>コンストラクタ。</summary>
        public VPqCurveViewModel(VSystem vSystem)
        {
            VSystem = vSystem;
            VContainer vCont = Project.Current.VContainer;
            // The stored curve is found by system Uid; editing a deep clone means the container's
            // entry stays as it was until Save replaces it.
            VPqCurve vPqCurve = vCont.PqCurves.FirstOrDefault(item => item.SystemUid == VSystem.Uid);
            if (vPqCurve == null)
            {
                VPqCurve = new VPqCurve { SystemUid = VSystem.Uid }; // 新規
            }
            else
            {
                VPqCurve = vPqCurve.DeepClone<VPqCurve>();
            }
            // The grid must be built after VPqCurve is assigned, because its single row wraps
            // vm.VPqCurve when RowItems is first read.
            VPqCurvesGrid = new VPqCurveGrid(this);
            // Going through the Image setter means a stored picture without an X1 marker gets the
            // default markers and zeroed ranges from InitializeValues.
            Image = VPqCurve.Base64ToBitmapSource(VPqCurve.ImageBase64);
            OpenImageCommand = new DelegateCommand(
                () => true,                  // 常に実行可能
                OpenImage);                  // PQ曲線画像選択
            PasteImageCommand = new DelegateCommand(
                CanPasteImage,               // 実行可否判定
                PasteImage);                 // PQ曲線画像貼り付け

            ClearVPqCurveCommand = new DelegateCommand(
                CanClearVPqCurve,             // 実行可否判定
                ClearVPqCurve);               // PQ曲線削除

            // Reads the clipboard once right away so the paste command starts in the right state
            // before the first tick; the timer then re-checks every 500 ms on the dispatcher
            // thread.
            UpdateClipboardImageStatus();
            hasClipboardImageTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            hasClipboardImageTimer.Tick += (s, e) =>
            {
                UpdateClipboardImageStatus();
            };
            hasClipboardImageTimer.Start();
        }

        /// <summary>VPQ曲線対象Model。</summary>
        public VSystem VSystem { get; private set; }

        /// <summary>VPQ曲線情報Model。</summary>
        public VPqCurve VPqCurve { get; private set; }

        /// <summary>VPQ曲線グリッド。</summary>
        public VPqCurveGrid VPqCurvesGrid { get; private set; }

        /// <summary>描画用のVPQ曲線画像ソースを取得する。</summary>
        public BitmapSource DrawImage => (Image == null) ? DummyImage : Image;

        /// <summary>VPQ曲線画像ソースのプロパティ。</summary>
        private BitmapSource image;
        public BitmapSource Image
        {
            get { return image; }
            set
            {
                // Only a different reference does any work; assigning the same bitmap again raises
                // no notifications.
                if (image != value)
                {
                    image = value;
                    // Defaults are applied only when the model has no X1 marker, so a curve that
                    // already has markers keeps them when its picture is replaced.
                    if ((image != null) && (!VPqCurve.MarkerRatioX1.HasValue))
                    {
                        //曲線データが読み込まれておらず、画像を読み込んだ場合
                        InitializeValues();
                    }
                    // A null property name tells WPF that every property changed, which refreshes
                    // DrawImage, the markers and the design ratios together.
                    OnPropertyChanged(null);
                }
            }
        }

        /// <summary>P-Q曲線マーカーX1（編集用）。</summary>
        public double? MarkerRatioX1
        {
            // Reads and writes go straight to the working model; the setter raises only the
            // design-ratio notices, while the marker's own change notice comes from
            // UpdateMarkerRatio after a drag or key move.
            get { return VPqCurve.MarkerRatioX1; }
            set
            {
                VPqCurve.MarkerRatioX1 = value;
                UpdateDesignRatio();
            }
        }

        /// <summary>P-Q曲線マーカーY1（編集用）。</summary>
        public double? MarkerRatioY1
        {
            get { return VPqCurve.MarkerRatioY1; }
            set
            {
                VPqCurve.MarkerRatioY1 = value;
                UpdateDesignRatio();
            }
        }

        /// <summary>P-Q曲線マーカーX2（編集用）。</summary>
        public double? MarkerRatioX2
        {
            get { return VPqCurve.MarkerRatioX2; }
            set
            {
                VPqCurve.MarkerRatioX2 = value;
                UpdateDesignRatio();
            }
        }

        /// <summary>P-Q曲線マーカーY2（編集用）。</summary>
        public double? MarkerRatioY2
        {
            get { return VPqCurve.MarkerRatioY2; }
            set
            {
                VPqCurve.MarkerRatioY2 = value;
                UpdateDesignRatio();
            }
        }

        /// <summary>P-Q曲線設計値装飾幅。</summary>
        public double DesignRatioX
        {
            get
            {
                // RowItems creates its single row on first read, so row is the working curve's
                // range row; VPqCurve.GetDesignRatioX receives the design airflow, the grid's
                // airflow range and the two X markers.
                VPqCurveRowItem row = VPqCurvesGrid.RowItems.FirstOrDefault();
                return VPqCurve.GetDesignRatioX(
                    DesignAirVolume, row.AirVolumeMin, row.AirVolumeMax, MarkerRatioX1, MarkerRatioX2);
            }
        }

        /// <summary>P-Q曲線設計値装飾高さ。</summary>
        public double DesignRatioY
        {
            get
            {
                // Mirrors DesignRatioX for the vertical axis, passing the design static pressure,
                // the row's pressure range and the Y1/Y2 markers.
                VPqCurveRowItem row = VPqCurvesGrid.RowItems.FirstOrDefault();
                return VPqCurve.GetDesignRatioY(
                    DesignStaticPressure, row.StaticPressureMin, row.StaticPressureMax, MarkerRatioY1, MarkerRatioY2);                
            }
        }

        /// <summary>P-Q曲線設計風量（画面表示用）。</summary>
        public decimal? DesignAirVolume { get { return VSystem.GetAirVolume(); } }

        /// <summary>P-Q曲線設計静圧（画面表示用）。</summary>
        public decimal? DesignStaticPressure { get { return VSystem.DesigningStaticPressure; } }

        /// <summary>PQ曲線選択画像のコマンド。</summary>
        public ICommand OpenImageCommand { get; private set; }

        /// <summary>PQ曲線クリップボード貼り付けのコマンド。</summary>
        public ICommand PasteImageCommand { get; private set; }

        /// <summary>VPQ曲線削除のコマンド。</summary>
        public ICommand ClearVPqCurveCommand { get; private set; }

        /// <summary>現在選択中のマーカーの種類。</summary>
        private string markerSelectedType;
        public string MarkerSelectedType
        {
            get { return markerSelectedType; }
            set
            {
                // Holds the tag of the grabbed corner ("LT", "RT", "LB" or "RB") or null;
                // MarkerDrag and OnArrowKey do nothing while it is null.
                markerSelectedType = value;
                OnPropertyChanged("MarkerSelectedType");
            }
        }

        /// <summary>デザイン感知更新。</summary>
        public void UpdateDesignRatio()
        {
            // Called after any marker or grid change, since both design ratios depend on the
            // markers and on the row's min/max values.
            OnPropertyChanged("DesignRatioX");
            OnPropertyChanged("DesignRatioY");
        }

        /// <summary>マーカー感知更新。</summary>
        private void UpdateMarkerRatio()
        {
            // Marker setters do not notify for themselves, so the drag and arrow-key paths call
            // this after normalizing to refresh all four marker bindings at once.
            OnPropertyChanged("MarkerRatioX1");
            OnPropertyChanged("MarkerRatioX2");
            OnPropertyChanged("MarkerRatioY1");
            OnPropertyChanged("MarkerRatioY2");
        }

        /// <summary>保存。</summary>
        public void Save()
        {
            // Looks up the container's current entry for this system to decide between skipping,
            // replacing or adding.
            VContainer vCont = Project.Current.VContainer;
            VPqCurve vPqCurve = vCont.PqCurves.FirstOrDefault(item => item.SystemUid == VSystem.Uid);
            if (vPqCurve == null)
            {
                // A curve that was never stored and is still entirely empty is not added, so
                // opening and closing the screen leaves no empty entry behind.
                if (IsDefaultVPqCurve())
                {
                    return;
                }
            }
            else
            {
                // The existing entry is removed rather than edited, because the screen edited a
                // clone; the clone is then added in its place.
                vCont.PqCurves.Remove(vPqCurve);
            }

            // The picture is encoded to base64 only at save time, so the stored model carries
            // whatever image is current.
            VPqCurve.ImageBase64 = VPqCurve.BitmapSourceToBase64(Image);
            vCont.PqCurves.Add(VPqCurve);
        }

        /// <summary>マーカードラッグ開始。</summary>
        public void MarkerDragStart(string tag)
        {
            // Records which corner handle was grabbed; the tag decides which two ratios MarkerDrag
            // changes.
            MarkerSelectedType = tag;
        }

        /// <summary>マーカードラッグ処理。</summary>
        public void MarkerDrag(Point p, double w, double h)
        {
            if (MarkerSelectedType == null)
            {
                return;
            }
            // Dividing the pointer position by the canvas size gives ratios, and Y is flipped so 0
            // is the bottom and 1 the top; for example p=(150,100) on a 300×400 canvas gives x 0.5
            // and y 0.75, and points outside the canvas clamp to 0 or 1.
            double? x = ClampRatio(p.X / w);
            double? y = ClampRatio(1 - p.Y / h);
            // Each corner moves one X edge and one Y edge: left handles move X1, right ones X2,
            // bottom ones Y1 and top ones Y2. An unknown tag changes nothing but still normalizes
            // and notifies.
            switch (MarkerSelectedType)
            {
                case "LT":
                    MarkerRatioX1 = x;
                    MarkerRatioY2 = y;
                    break;
                case "RT":
                    MarkerRatioX2 = x;
                    MarkerRatioY2 = y;
                    break;
                case "LB":
                    MarkerRatioX1 = x;
                    MarkerRatioY1 = y;
                    break;
                case "RB":
                    MarkerRatioX2 = x;
                    MarkerRatioY1 = y;
                    break;
            }
            // A corner dragged past its opposite edge makes the edges cross; normalizing swaps
            // them so X1 ≤ X2 and Y1 ≤ Y2 again.
            NormalizeMarkerRatio();
            UpdateMarkerRatio();
        }

        /// <summary>マーカー選択解除。</summary>
        public void MarkerClearSelection()
        {
            // With no tag, drags and arrow keys are ignored until a marker is grabbed again.
            MarkerSelectedType = null;
        }

        /// <summary>マーカードラッグ完了。</summary>
        public void MarkerDragEnd()
        {
            //何もしない
        }

        /// <summary>矢印キー入力（マーカーは picture 座標でモデル保持）。</summary>
        public void OnArrowKey(Key key, double canvasWidth, double canvasHeight, DpiScale dpiScale)
        {
            // A key move needs a selected marker and a non-zero canvas, since the canvas size is
            // the divisor below.
            if (MarkerSelectedType == null)
            {
                return;
            }
            if (canvasWidth == 0)
            {
                return;
            }
            if (canvasHeight == 0)
            {
                return;
            }
            // Each nullable holds a one-step move for one edge; only the edge belonging to the
            // selected corner and the pressed key gets a value.
            int? moveXLeft = null;
            int? moveXRight = null;
            int? moveYTop = null;
            int? moveYBottom = null;
            // Left and Right move the corner's X edge by −1 or +1, Up and Down move its Y edge by
            // +1 or −1 (Up adds because Y ratios grow upward); any other key returns with nothing
            // changed.
            switch (key)
            {
                case Key.Left:
                    switch (MarkerSelectedType)
                    {
                        case "LT": case "LB":
                            moveXLeft = -1;
                            break;
                        case "RT": case "RB":
                            moveXRight = -1;
                            break;
                    }
                    break;

                case Key.Right:
                    switch (MarkerSelectedType)
                    {
                        case "LT": case "LB":
                            moveXLeft = 1;
                            break;
                        case "RT": case "RB":
                            moveXRight = 1;
                            break;
                    }
                    break;

                case Key.Up:
                    switch (MarkerSelectedType)
                    {
                        case "LT": case "RT":
                            moveYTop = 1;
                            break;
                        case "LB": case "RB":
                            moveYBottom = 1;
                            break;
                    }
                    break;

                case Key.Down:
                    switch (MarkerSelectedType)
                    {
                        case "LT": case "RT":
                            moveYTop = -1;
                            break;
                        case "LB": case "RB":
                            moveYBottom = -1;
                            break;
                    }
                    break;

                default:
                    return;
            }

            // Canvas size in DIP times the DPI scale gives device pixels, so one key press moves
            // an edge by one screen pixel; for example 400 DIP at scale 1.5 gives w = 600.
            double w = canvasWidth * dpiScale.DpiScaleX;
            double h = canvasHeight * dpiScale.DpiScaleY;
            if (moveXLeft != null)
            {
                // The ratio becomes a rounded pixel, takes the step and becomes a ratio again: X1
                // 0.2 with w 600 gives 120, then 121, then about 0.20167. A null ratio counts as
                // 0, so the first press on an unset marker starts from the edge.
                int x = (int)Math.Round(MarkerRatioX1.GetValueOrDefault() * w);
                double? xNew = x + moveXLeft;
                MarkerRatioX1 = xNew / w;
            }
            if (moveXRight != null)
            {
                int x = (int)Math.Round(MarkerRatioX2.GetValueOrDefault() * w);
                double? xNew = x + moveXRight;
                MarkerRatioX2 = xNew / w;
            }

            if (moveYTop != null)
            {
                // The top edge Y2 follows the same pixel round trip using the device-pixel height
                // h.
                int y = (int)Math.Round(MarkerRatioY2.GetValueOrDefault() * h);
                double? yNew = y + moveYTop;
                MarkerRatioY2 = yNew / h;
            }
            if (moveYBottom != null)
            {
                int y = (int)Math.Round(MarkerRatioY1.GetValueOrDefault() * h);
                double? yNew = y + moveYBottom;
                MarkerRatioY1 = yNew / h;
            }

            // A step can push an edge past 0 or 1 or past its opposite edge, so the same
            // clamp-and-swap used for dragging runs here.
            NormalizeMarkerRatio();
            UpdateMarkerRatio();
        }

        /// <summary>初期値設定。</summary>
        private void InitializeValues()
        {
            // Places the markers at 20% and 80% of the picture on both axes and zeroes the four
            // range values directly on the model; the marker setters also raise the design-ratio
            // notices.
            MarkerRatioX1 = 0.2;
            MarkerRatioY1 = 0.2;
            MarkerRatioX2 = 0.8;
            MarkerRatioY2 = 0.8;
            VPqCurve.AirVolumeMin = 0;
            VPqCurve.AirVolumeMax = 0;
            VPqCurve.StaticPressureMin = 0;
            VPqCurve.StaticPressureMax = 0;
        }

        /// <summary>マーカー割合正規化。</summary>
        private void NormalizeMarkerRatio()
        {
            // Clamping first means the swaps below compare values already inside 0–1.
            MarkerRatioX1 = ClampRatio(MarkerRatioX1);
            MarkerRatioX2 = ClampRatio(MarkerRatioX2);
            MarkerRatioY1 = ClampRatio(MarkerRatioY1);
            MarkerRatioY2 = ClampRatio(MarkerRatioY2);

            // 左右入れ替え
            double? left = MarkerRatioX1;
            // The swap runs only when both edges have values and X1 lies right of X2; for example
            // X1 0.9 and X2 0.7 become X1 0.7 and X2 0.9.
            double? right = MarkerRatioX2;
            if (left > right && left.HasValue && right.HasValue)
            {
                left = MarkerRatioX2;
                right = MarkerRatioX1;
                MarkerRatioX1 = left;
                MarkerRatioX2 = right;
            }

            // 上下入れ替え
            double? top = MarkerRatioY1;
            // Same rule for the vertical axis, so Y1 (bottom) ends up no greater than Y2 (top).
            double? bottom = MarkerRatioY2;
            if (top > bottom && top.HasValue && bottom.HasValue)
            {
                bottom = MarkerRatioY2;
                top = MarkerRatioY1;
                MarkerRatioY1 = bottom;
                MarkerRatioY2 = top;
            }
        }

        /// <summary>割合を0.0～1.0の範囲内に補正する。</summary>
        private double? ClampRatio(double? ratio)
        {
            // Null stays null so an unset marker remains unset; for example −0.1 becomes 0.0, 1.3
            // becomes 1.0 and 0.4 is returned unchanged.
            if (!ratio.HasValue)
            {
                return null;
            }
            else if (ratio < 0.0)
            {
                return 0.0;
            }
            else if (ratio > 1.0)
            {
                return 1.0;
            }
            return ratio;
        }

        /// <summary>ファイル選択ダイアログを表示する。</summary>
        private void OpenImage()
        {
            // The dialog opens in the last used folder and lists only png, bmp, jpg and jpeg
            // files.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = Root.GetFileAccessDirPath();
            dialog.Filter = "画像ファイル|*.png;*.bmp;*.jpg;*.jpeg";
            dialog.FilterIndex = 0;
            Exception ex = null;
            if (FileTools.ShowDialog(dialog, out ex) == true)
            {
                // The chosen folder is remembered for the next dialog before the file is loaded,
                // even if loading then fails.
                Root.FileAccessDirPath = Path.GetDirectoryName(dialog.FileName);
                try
                {
                    // Any exception from loading the file is swallowed by the empty catch, leaving
                    // the current picture as it was.
                    BitmapImage bitmap = new BitmapImage(
                        new Uri(dialog.FileName));
                    if (bitmap != null)
                    {
                        // The Image setter already raises the full refresh and may seed default
                        // markers; an extra "Image" notice follows.
                        this.Image = bitmap;
                        OnPropertyChanged("Image");
                    }
                }
                catch
                {
                }
            }
            else if (ex != null)
            {
                // When the dialog does not return true and the helper handed back an exception, it
                // is shown with a message; otherwise nothing happens.
                ExceptionLogic.Show("ファイルダイアログが開けませんでした。", ex);
            }
        }

        /// <summary>クリップボードステータス更新。</summary>
        private void UpdateClipboardImageStatus()
        {
            try
            {
                // Clipboard access can throw, for instance while another process holds the
                // clipboard; any failure is treated as no image.
                HasClipboardImage = Clipboard.ContainsImage();
            }
            catch
            {
                HasClipboardImage = false;
            }
        }

        /// <summary>クリップボードステータス。</summary>
        private bool hasClipboardImage;
        private bool HasClipboardImage
        {
            get => hasClipboardImage;
            set
            {
                // Only a real change asks WPF to raise RequerySuggested, so command bindings
                // re-check CanPasteImage without a re-query on every 500 ms tick.
                if (value != hasClipboardImage)
                {
                    hasClipboardImage = value;
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>クリップボード画像貼り付け可否。</summary>
        private bool CanPasteImage()
        {
            // Returns the flag cached by the timer, so the command's can-execute check does not
            // touch the clipboard itself.
            return HasClipboardImage;
        }

        /// <summary>クリップボード画像をビットマップソースに貼り付ける。</summary>
        private void PasteImage()
        {
            try
            {
                // GetImage can return null or throw; in either case the current picture is kept.
                BitmapSource bitmap = Clipboard.GetImage();
                if (bitmap != null)
                {
                    this.Image = bitmap;
                    OnPropertyChanged("Image");
                }
            }
            catch
            {
            }
        }

        /// <summary>指定サイズの画像（単色塗りつぶし）を生成する。</summary>
        private static BitmapSource CreateImage(int width, int height, Color fillColor)
        {
            // At 96 dpi one pixel equals one DIP, and Bgra32 uses four bytes per pixel; DrawImage
            // uses the transparent 4×3 result whenever no picture is set.
            WriteableBitmap bitmap = new WriteableBitmap(
                width, height,
                96, 96,
                PixelFormats.Bgra32,
                null);
            // For the 4×3 image the stride is 16 bytes and the buffer 48 bytes.
            int stride = width * 4;                             // 1行あたりのバイト数
            byte[] pixels = new byte[height * stride];

            // Each four-byte group is filled in Bgra32 byte order: blue, green, red, alpha.
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i + 0] = fillColor.B;                    // B
                pixels[i + 1] = fillColor.G;                    // G
                pixels[i + 2] = fillColor.R;                    // R
                pixels[i + 3] = fillColor.A;                    // A
            }
            // The whole rectangle is written from the start of the buffer, offset 0.
            bitmap.WritePixels(
                new Int32Rect(0, 0, width, height),
                pixels,
                stride,
                0);
            return bitmap;
        }

        /// <summary>デフォルト値。</summary>
        public bool IsDefaultVPqCurve()
        {
            // True only when there is no picture, all four markers are null and the row's four
            // range values are null; a single set value makes the curve non-default. Save and the
            // clear command both depend on this.
            VPqCurveRowItem itemRow = VPqCurvesGrid.RowItems.FirstOrDefault();
            return Image == null &&
                MarkerRatioX1 == null && MarkerRatioY1 == null &&
                MarkerRatioX2 == null && MarkerRatioY2 == null &&
                itemRow != null && itemRow.AirVolumeMin == null && itemRow.AirVolumeMax == null &&
                itemRow.StaticPressureMin == null && itemRow.StaticPressureMax == null;
        }

        /// <summary>クリアボタン活性確認。</summary>
        private bool CanClearVPqCurve()
        {
            // Clear is enabled as soon as any picture, marker or range value is set.
            return !IsDefaultVPqCurve();
        }

        /// <summary>VPQ曲線を削除する。</summary>
        private void ClearVPqCurve()
        {
            // 画像、マーカー座標
            this.Image = null;
            // Clearing the picture first raises a full refresh; each marker set to null then
            // raises the design-ratio notices.
            MarkerRatioX1 = null;
            MarkerRatioY1 = null;
            MarkerRatioX2 = null;
            MarkerRatioY2 = null;

            // 風量・静圧
            VPqCurveRowItem item = VPqCurvesGrid.RowItems.FirstOrDefault();
            // Range values are cleared through the row item, which writes into the working model,
            // and RedrawRow refreshes the grid and the design ratios.
            if (item != null)
            {
                item.AirVolumeMin = null;
                item.AirVolumeMax = null;
                item.StaticPressureMin = null;
                item.StaticPressureMax = null;
                VPqCurvesGrid.RedrawRow();
            }
        }

        #region VPQ曲線グリッド

        /// <summary>VPQ曲線グリッド。</summary>
        public class VPqCurveGrid : AbstractGrid<VPqCurveRowItem>
        {
            /// <summary>列番号定義。</summary>
            public enum Cols
            {
                /// <summary>
                /// These indexes are the column keys used in InitDic, in the same order as the row
                /// item's four properties.
                /// </summary>
                風量最小値 = 0,
                風量最大値 = 1,
                静圧最小値 = 2,
                静圧最大値 = 3,
            }

            /// <summary>親ビューモデル。</summary>
            private readonly VPqCurveViewModel vm;

            /// <summary>コンストラクタ。</summary>
            public VPqCurveGrid(VPqCurveViewModel vm)
            {
                // Keeps the parent so the row can wrap the parent's working model and redraws can
                // raise the parent's notifications.
                this.vm = vm;
            }

            /// <summary>行項目。</summary>
            public override IList<VPqCurveRowItem> RowItems
            {
                get
                {
                    // Built on first read with a single row wrapping the parent's working curve;
                    // callers that take FirstOrDefault rely on this row.
                    if (rowItemList == null)
                    {
                        rowItemList = new List<VPqCurveRowItem> { new VPqCurveRowItem(vm.VPqCurve) };
                    }
                    return rowItemList;
                }
            }

            /// <summary>列情報を初期化する。</summary>
            protected override void InitDic()
            {
                // Each column index is mapped to a row property by name; airflow and pressure
                // columns are shown as whole numbers with thousands separators.
                GridColInfo.Dictionary.Add((int)Cols.風量最小値, new GridValueColInfo(
                    nameof(VPqCurveRowItem.AirVolumeMin), typeof(VPqCurveRowItem), "###,###,##0"));
                GridColInfo.Dictionary.Add((int)Cols.風量最大値, new GridValueColInfo(
                    nameof(VPqCurveRowItem.AirVolumeMax), typeof(VPqCurveRowItem), "###,###,##0"));
                GridColInfo.Dictionary.Add((int)Cols.静圧最小値, new GridValueColInfo(
                    nameof(VPqCurveRowItem.StaticPressureMin), typeof(VPqCurveRowItem), "#,##0"));
                GridColInfo.Dictionary.Add((int)Cols.静圧最大値, new GridValueColInfo(
                    nameof(VPqCurveRowItem.StaticPressureMax), typeof(VPqCurveRowItem), "#,##0"));
            }

            /// <summary>全グリッド再描画。</summary>
            public override void Redraw()
            {
                // After the base redraw the design ratios are re-notified, since range values may
                // have changed, and then OnBindReset runs.
                base.Redraw();
                vm.UpdateDesignRatio();
                vm.OnBindReset();
            }

            /// <summary>行グリッド再描画。</summary>
            public override void RedrawRow()
            {
                // A row redraw re-notifies the design ratios and raises a change notice under the
                // name held in UpdateGridRow.
                base.RedrawRow();
                vm.UpdateDesignRatio();
                vm.OnPropertyChanged(UpdateGridRow);
            }
        }

        /// <summary>連動ビューモデルから参照可能にしたグリッド行項目。</summary>
        public class VPqCurveRowItem
        {
            public VPqCurveRowItem(VPqCurve vPqCurve)
            {
                // Holds a reference to the model; every property reads and writes it directly, so
                // grid edits land in the working copy that Save stores.
                this.VPqCurve = vPqCurve;
            }

            public VPqCurve VPqCurve { get; private set; }

            /// <summary>
            /// The header text and column width come from the attribute; airflow is in m³/h.
            /// </summary>
            [GridViewColumn("風量 最小値　／　㎥/h", GridPanel.WIDTH_VALUE)]
            public decimal? AirVolumeMin
            {
                get { return VPqCurve.AirVolumeMin; }
                set { VPqCurve.AirVolumeMin = value; }
            }

            [GridViewColumn("風量 最大値　／　㎥/h", GridPanel.WIDTH_VALUE)]
            public decimal? AirVolumeMax
            {
                get { return VPqCurve.AirVolumeMax; }
                set { VPqCurve.AirVolumeMax = value; }
            }

            /// <summary>
            /// The pressure columns use pascals, with the same passthrough to the model.
            /// </summary>
            [GridViewColumn("静圧 最小値　／　Pa", GridPanel.WIDTH_VALUE)]
            public decimal? StaticPressureMin
            {
                get { return VPqCurve.StaticPressureMin; }
                set { VPqCurve.StaticPressureMin = value; }
            }

            [GridViewColumn("静圧 最大値　／　Pa", GridPanel.WIDTH_VALUE)]
            public decimal? StaticPressureMax
            {
                get { return VPqCurve.StaticPressureMax; }
                set { VPqCurve.StaticPressureMax = value; }
            }
        }

        #endregion VPQ曲線グリッド
    }
}
