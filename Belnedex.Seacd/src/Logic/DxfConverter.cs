/*
 * Renders a copy of a drawing group into a bitmap of fixed size and makes the plain body colour
 * around the drawing transparent. It also loads DXF data into new pages. CreateBitmap builds a
 * temporary root and page and moves the copied shapes to the origin. It then zooms the view onto
 * them with a small margin, draws the page's screen bitmap into a new bitmap and passes that to
 * ClipImage32, which edits the pixels in place. GetLayer finds a layer by name. The two
 * CreateDxfShapePage overloads differ only in reading from a path or from a stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Belnedex.DrawingObjects;
using Belnedex.Utilities;

namespace Belnedex.Seacd.Logic
{
    public class DxfConverter
    {
        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private DxfConverter()
        { }

        /// <param name="bodyColor">図面の色。ビットマップ画像の透過部分の判定に使用される。</param>
        public static Bitmap CreateBitmap(SdoGroupShape groupShape, int width, int height, Color bodyColor)
        {
            Size sz = new Size(width, height);
            SdoRoot root = new SdoRoot();
            // Transparent is replaced with White because this colour fills the paper and the
            // background, and ClipImage32 later matches pixels against it byte for byte.
            if (bodyColor == Color.Transparent)
                bodyColor = Color.White;       //ビットマップを取得する際の図面の元本体。
            // Paper and background both get the same colour, so every pixel the drawing does not
            // cover has the single value that ClipImage32 searches for.
            root.EnvironmentColors.Paper = bodyColor;
            root.EnvironmentColors.Background = bodyColor;

            SdoPage page = new SdoPage(root, sz);
            List<SdoLayer> layers = null;
            page.Shapes.AddShapeCopy(groupShape, null, ref layers, true);
            page.Shapes.RefreshAll();
            // The range is read after the copy and refresh. The shapes are then shifted by minus
            // its top-left corner so the drawing starts at 0,0, and the range is read again
            // because the move changed it.
            SdoRectRegion rocRect = new SdoRectRegion(
                page.Shapes.GetAllRangeRect());
            page.Shapes.MoveOffset(-rocRect.X1, -rocRect.Y1);
            rocRect = page.Shapes.GetAllRangeRect();

            // Paper, margin, grid, line-width drawing and the function points of layer 0 are
            // switched off before Activate, so they are not drawn into the picture.
            page.PaperVisible = false;
            page.PaperMarginPixel = new Point(0, 0);
            page.PaperKey = SdoPaperKeys.None;
            page.PaperOriginalSize = new Size(Convert.ToInt32(ConvertValue.RoundUp(rocRect.Width, 0)),
                Convert.ToInt32(ConvertValue.RoundUp(rocRect.Height, 0)));
            page.PaperScale = 1;
            page.GridVisible = false;
            page.LineWidthDraw = false;
            page.Layers.ItemAt(0).FunctionPointsVisible = false;
            page.Activate();

            page.ScreenDevice.Graph.InterpolationMode = InterpolationMode.HighQualityBilinear;
            page.ScreenDevice.Graph.SmoothingMode = SmoothingMode.HighQuality;

            SdoRectRegion zoomRect = rocRect;
            // offs is drawing units per output pixel on the tighter axis. The zoom area grows by
            // the rounded value on every side, which leaves roughly a pixel of margin. Example: a
            // 400 by 200 extent starting at 0,0 drawn into 100 by 100 pixels gives max(4, 2) = 4,
            // so the area becomes -4..404 by -4..204.
            double offs = Math.Max(rocRect.Width / width, rocRect.Height / height);
            double offsValue = ConvertValue.RoundUp(offs, 0);
            zoomRect.X1 -= offsValue;
            zoomRect.Y1 -= offsValue;
            zoomRect.X2 += offsValue;
            zoomRect.Y2 += offsValue;
            page.ZoomArea(zoomRect);

            // new Bitmap(width, height) uses 32-bit ARGB pixels, which is the only layout
            // ClipImage32 processes.
            Bitmap bmp = new Bitmap(width, height);
            Graphics grap = Graphics.FromImage(bmp);
            grap.InterpolationMode = InterpolationMode.Low;
            grap.DrawImage(page.ScreenDevice.Bitmap, 0, 0);

            // Clipping runs on bmp before cleanup. The graphics, page and root are temporary and
            // are disposed here, and the caller owns the returned bitmap.
            DxfConverter.ClipImage32(bmp, bodyColor);
            grap.Dispose();
            page.Dispose();
            root.Dispose();
            return bmp;
        }

        /// <summary>
        /// Turns background pixels transparent if a straight scan from the left or right end of a
        /// row, or from the top or bottom of a column, reaches them before it hits a drawing pixel.
        /// Background enclosed on all four sides keeps its colour. Example: a row B B X B B B
        /// becomes _ _ X _ _ _, because the left scan stops at X and the right scan clears the last
        /// three.
        /// </summary>
        private static void ClipImage32(Bitmap bmp32Bit, Color backgroundColor)
        {
            // Bytes per pixel. Any value other than 4 leaves the bitmap untouched.
            int peixelSize = Image.GetPixelFormatSize(bmp32Bit.PixelFormat) / 8;
            if (peixelSize == 4)
            {
                System.Drawing.Imaging.BitmapData bmpData = bmp32Bit.LockBits(
                    new System.Drawing.Rectangle(0, 0,
                        bmp32Bit.Width, bmp32Bit.Height),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite,
                    bmp32Bit.PixelFormat);
                System.IntPtr ptr = bmpData.Scan0;

                // With 4-byte pixels the stride is exactly Width*4, so this flat copy has no row
                // padding and pos = (h*Width + w)*4 addresses pixel (w, h).
                byte[] rgbValues = new byte[bmpData.Height * bmpData.Width * peixelSize];
                Marshal.Copy(ptr, rgbValues, 0, rgbValues.Length);

                bool clipOk = false;

                #region 左エリアの透明部分切り取りループ
                for (int h = 0; h <= bmpData.Height - 1; h++)
                {
                    for (int w = 0; w <= bmpData.Width - 1; w++)
                    {
                        int pos = h * bmpData.Width * peixelSize + w * peixelSize;
                        // Pixels whose four bytes are all zero are already transparent. They are
                        // passed over without ending the scan, so later passes can run on through
                        // pixels that earlier passes cleared.
                        if (rgbValues[pos + 0] != 0 || rgbValues[pos + 1] != 0
                            || rgbValues[pos + 2] != 0 || rgbValues[pos + 3] != 0)
                        {
                            // Bytes are stored in B, G, R, A order. Only an exact match counts as
                            // background, so an antialiased pixel that differs slightly ends the
                            // scan.
                            if (rgbValues[pos + 0] == backgroundColor.B
                                && rgbValues[pos + 1] == backgroundColor.G
                                && rgbValues[pos + 2] == backgroundColor.R
                                && rgbValues[pos + 3] == backgroundColor.A)
                            {
                                rgbValues[pos + 0] = 0;
                                rgbValues[pos + 1] = 0;
                                rgbValues[pos + 2] = 0;
                                rgbValues[pos + 3] = 0;
                            }
                            else
                            {
                                // break leaves only the loop over this row. clipOk records that at
                                // least one non-background pixel exists.
                                clipOk = true;
                                break;
                            }
                        }
                    }
                }
                #endregion

                // If no row held a drawing pixel, the left pass has already cleared the whole
                // image, so the other three passes are skipped.
                if (clipOk)
                {
                    #region 右エリアの透明部分切り取りループ
                    // This pass and the next two repeat the same test from the right end of each
                    // row, from the top of each column and from the bottom of each column. Each
                    // scan stops at its first drawing pixel.
                    for (int h = 0; h <= bmpData.Height - 1; h++)
                    {
                        for (int w = bmpData.Width - 1; w >= 0; w--)
                        {
                            int pos = h * bmpData.Width * peixelSize + w * peixelSize;
                            if (rgbValues[pos + 0] != 0 || rgbValues[pos + 1] != 0
                                || rgbValues[pos + 2] != 0 || rgbValues[pos + 3] != 0)
                            {
                                if (rgbValues[pos + 0] == backgroundColor.B
                                    && rgbValues[pos + 1] == backgroundColor.G
                                    && rgbValues[pos + 2] == backgroundColor.R
                                    && rgbValues[pos + 3] == backgroundColor.A)
                                {
                                    rgbValues[pos + 0] = 0;
                                    rgbValues[pos + 1] = 0;
                                    rgbValues[pos + 2] = 0;
                                    rgbValues[pos + 3] = 0;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                    #endregion

                    #region 上エリアの透明部分切り取りループ
                    for (int w = 0; w <= bmpData.Width - 1; w++)
                    {
                        for (int h = 0; h <= bmpData.Height - 1; h++)
                        {
                            int pos = h * bmpData.Width * peixelSize + w * peixelSize;
                            if (rgbValues[pos + 0] != 0 || rgbValues[pos + 1] != 0
                                || rgbValues[pos + 2] != 0 || rgbValues[pos + 3] != 0)
                            {
                                if (rgbValues[pos + 0] == backgroundColor.B
                                    && rgbValues[pos + 1] == backgroundColor.G
                                    && rgbValues[pos + 2] == backgroundColor.R
                                    && rgbValues[pos + 3] == backgroundColor.A)
                                {
                                    rgbValues[pos + 0] = 0;
                                    rgbValues[pos + 1] = 0;
                                    rgbValues[pos + 2] = 0;
                                    rgbValues[pos + 3] = 0;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                    #endregion

                    #region 下エリアの透明部分切り取りループ
                    for (int w = 0; w <= bmpData.Width - 1; w++)
                    {
                        for (int h = bmpData.Height - 1; h >= 0; h--)
                        {
                            int pos = h * bmpData.Width * peixelSize + w * peixelSize;
                            if (rgbValues[pos + 0] != 0 || rgbValues[pos + 1] != 0
                                || rgbValues[pos + 2] != 0 || rgbValues[pos + 3] != 0)
                            {
                                if (rgbValues[pos + 0] == backgroundColor.B
                                    && rgbValues[pos + 1] == backgroundColor.G
                                    && rgbValues[pos + 2] == backgroundColor.R
                                    && rgbValues[pos + 3] == backgroundColor.A)
                                {
                                    rgbValues[pos + 0] = 0;
                                    rgbValues[pos + 1] = 0;
                                    rgbValues[pos + 2] = 0;
                                    rgbValues[pos + 3] = 0;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                    #endregion
                }

                // Changes exist only in the array until they are copied back here, before
                // UnlockBits writes them to the bitmap.
                Marshal.Copy(rgbValues, 0, ptr, rgbValues.Length);

                bmp32Bit.UnlockBits(bmpData);
            }
        }

        // レイヤは存在しない場合は NULL を返す
        public static SdoLayer GetLayer(SdoPage page, string layerName)
        {
            SdoLayer targetLayer = null;
            foreach (SdoLayer layer in page.Layers)
            {
                // Only the layer text is upper-cased, so layerName must be passed in upper case to
                // match. The first matching layer wins.
                if (layer.Text.ToUpper() == layerName)
                {
                    targetLayer = layer;
                    break;
                }
            }
            return targetLayer;
        }

        public static SdoPage CreateDxfShapePage(string dxfFilePath, SdoRoot root)
        {
            SdoPage page = null;
            bool result = false;
            // The DXF is parsed first, and a page on root is created and filled only if LoadFile
            // succeeds.
            DirectDXFStream dx = new DirectDXFStream();
            result = dx.LoadFile(dxfFilePath, null);
            if (result == true)
            {
                page = new SdoPage(root);
                DirectDXFforPage dxfPage = new DirectDXFforPage();
                int num = dxfPage.Load(page, null, "", -1, dx, false, 0, 0);
                // A zero return from Load is treated as failure, and the caller gets null instead
                // of the page.
                if (num == 0)
                {
                    page = null;
                    result = false;
                }
            }
            return page;
        }
        /// <summary>
        /// Same steps as the path overload, but the DXF is read from a stream.
        /// </summary>
        public static SdoPage CreateDxfShapePage(System.IO.Stream dxfFileStream, SdoRoot root)
        {
            SdoPage page = null;
            bool result = false;
            DirectDXFStream dx = new DirectDXFStream();
            result = dx.LoadFile(dxfFileStream, null);
            if (result == true)
            {
                page = new SdoPage(root);
                DirectDXFforPage dxfPage = new DirectDXFforPage();
                int num = dxfPage.Load(page, null, "", -1, dx, false, 0, 0);
                if (num == 0)
                {
                    page = null;
                    result = false;
                }
            }
            return page;
        }
    }
}
