// Stand-in for WPF's imaging (System.Windows.Media.Imaging: BitmapSource, BitmapImage, WriteableBitmap, BitmapFrame, BitmapEncoder, PngBitmapEncoder, BitmapPalette, BitmapCacheOption; System.Windows.Media: PixelFormat, PixelFormats; PresentationCore) under Mono: an image holds only its pixel size and resolution (read from a given stream or file through System.Drawing, or the decode size asked for); nothing is rendered; it is never frozen (CanFreeze is false: Mono's Freezable.Freeze is not implemented); an encoder writes a real, blank PNG of the frame's size.
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Media
{
    public struct PixelFormat
    {
        internal PixelFormat(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public override string ToString() => Name;
    }

    public static class PixelFormats
    {
        public static PixelFormat Bgra32 => new PixelFormat("Bgra32");
    }
}

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapPalette
    {
    }

    public enum BitmapCacheOption
    {
        Default,
        OnDemand,
        OnLoad,
        None = OnDemand
    }

    public abstract class BitmapSource : ImageSource
    {
        public virtual int PixelWidth { get; protected set; }

        public virtual int PixelHeight { get; protected set; }

        public virtual double DpiX { get; protected set; } = 96;

        public virtual double DpiY { get; protected set; } = 96;

        /// <summary>A stand-in image is never frozen (Mono's Freezable.Freeze is not implemented): CanFreeze answers false.</summary>
        protected override bool FreezeCore(bool isChecking) => false;

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType(), true);
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            BeginInit();
            UriSource = uriSource;
            EndInit();
        }

        public Uri UriSource { get; set; }

        public Stream StreamSource { get; set; }

        public BitmapCacheOption CacheOption { get; set; }

        public int DecodePixelWidth { get; set; }

        public int DecodePixelHeight { get; set; }

        public void BeginInit()
        {
        }

        /// <summary>
        /// Reads the pixel size and resolution of the given stream or file (System.Drawing decodes it; a stream or file
        /// that is not an image throws, as WPF does). A resource (pack URI) is not opened: its size is the decode size asked for.
        /// A decode size asked for replaces the read one, the other side keeping the aspect ratio.
        /// </summary>
        public void EndInit()
        {
            if (StreamSource == null && UriSource == null)
            {
                throw new InvalidOperationException("Property 'UriSource' or property 'StreamSource' must be set.");
            }
            if (StreamSource != null || UriSource.IsFile)
            {
                using (var image = StreamSource != null ? Drawing.Image.FromStream(StreamSource) : Drawing.Image.FromFile(UriSource.LocalPath))
                {
                    PixelWidth = image.Width;
                    PixelHeight = image.Height;
                    DpiX = image.HorizontalResolution;
                    DpiY = image.VerticalResolution;
                }
            }
            if (DecodePixelWidth > 0 || DecodePixelHeight > 0)
            {
                int width = DecodePixelWidth > 0 ? DecodePixelWidth : PixelHeight > 0 ? PixelWidth * DecodePixelHeight / PixelHeight : 0;
                PixelHeight = DecodePixelHeight > 0 ? DecodePixelHeight : PixelWidth > 0 ? PixelHeight * DecodePixelWidth / PixelWidth : 0;
                PixelWidth = width;
            }
        }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            DpiX = dpiX;
            DpiY = dpiY;
        }

        /// <summary>The pixels are not kept; the area must lie in the image.</summary>
        public void WritePixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
        {
            if (sourceRect.X < 0 || sourceRect.Y < 0 || sourceRect.X + sourceRect.Width > PixelWidth || sourceRect.Y + sourceRect.Height > PixelHeight)
            {
                throw new ArgumentOutOfRangeException(nameof(sourceRect));
            }
        }
    }

    public abstract class BitmapFrame : BitmapSource
    {
        public static BitmapFrame Create(BitmapSource source) => new SourceFrame(source);

        private sealed class SourceFrame : BitmapFrame
        {
            public SourceFrame(BitmapSource source)
            {
                PixelWidth = source.PixelWidth;
                PixelHeight = source.PixelHeight;
                DpiX = source.DpiX;
                DpiY = source.DpiY;
            }
        }
    }

    public abstract class BitmapEncoder
    {
        private readonly List<BitmapFrame> frames = new List<BitmapFrame>();

        public virtual IList<BitmapFrame> Frames => frames;

        private protected abstract Drawing.Imaging.ImageFormat Format { get; }

        /// <summary>Writes the first frame as a blank image of its pixel size and resolution.</summary>
        public virtual void Save(Stream stream)
        {
            if (frames.Count == 0)
            {
                throw new NotSupportedException("Cannot save an encoder with no frames.");
            }
            var frame = frames[0];
            using (var bitmap = new Drawing.Bitmap(frame.PixelWidth, frame.PixelHeight))
            {
                bitmap.SetResolution((float)frame.DpiX, (float)frame.DpiY);
                bitmap.Save(stream, Format);
            }
        }
    }

    public sealed class PngBitmapEncoder : BitmapEncoder
    {
        private protected override Drawing.Imaging.ImageFormat Format => Drawing.Imaging.ImageFormat.Png;
    }
}
