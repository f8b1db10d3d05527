/*
 * Builds one report sheet for each V system that has a stored PQ curve image. Each sheet is a copy
 * of a template sheet. Its cells get the system number, design air volume and design static
 * pressure, plus the appliance name and type code when an appliance spec is found. The curve image
 * is decoded, overlaid with a red cross at the design point, saved as a temporary PNG and inserted
 * scaled into a fixed cell block. The template sheet is removed once all copies are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Belnedex.ExBook.EC;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;
using System.IO;


namespace Belnedex.Seacd.Report
{
    public class VPqCurveReport : SummaryReportBase
    {
        /// <summary>
        /// Members take consecutive values 11 through 15, and OutputReportData passes them to
        /// SetValue as cell keys.
        /// </summary>
        private enum VPqCellKeys { 機器番号 = 11, 設計風量, 設計静圧, 品名, 参考型番, }

        /// <summary>
        /// Columns 0 to 18 and rows 4 to 39 bound the block the image is centred in. The margin
        /// constants are subtracted from each side before scaling.
        /// </summary>
        private const int outputCol1 = 0;
        private const int outputCol2 = 18;
        private const int outputRow1 = 4;
        private const int outputRow2 = 39;
        private const int outputMarginWidth = 32;
        private const int outputMarginHeight = 32;

        public VPqCurveReport(PageNumber pageNumber, IReport reportBase, string templateFileName) : base(pageNumber, reportBase, templateFileName)
        {
        }

        /// <summary>
        /// Always returns true. Systems with no matching PQ curve, or whose curve has no image, get
        /// no sheet.
        /// </summary>
        public override bool UpdateSheet(ExSheet sheet)
        {
            ExSheet baseSheet = sheet;
            foreach (VSystem vSystem in Project.Current.VContainer.Systems)
            {
                // Only the first curve whose SystemUid matches is used.
                VPqCurve vPqCurve = Project.Current.VContainer.PqCurves.FirstOrDefault(x => x.SystemUid == vSystem.Uid);
                if (vPqCurve != null && vPqCurve.ImageBase64 != null)
                {
                    // Names are read again on every pass, so the new name also avoids copies made
                    // earlier in this loop.
                    List<string> sheetNames = baseSheet.OwnerCollection.Select(item => item.Text).ToList();
                    string newSheetName = GetSheetName(sheetNames, vSystem.AppNumber);
                    ExSheet newSheet = baseSheet.OwnerCollection.Copy(baseSheet, newSheetName);
                    newSheet.Activate();

                    ApplianceInfo appInfo = Project.Current.ApplianceContainer.AppInfos.FirstOrDefault(x => x.VSystemUid == vSystem.Uid);
                    OutputReportData(newSheet, vSystem, vPqCurve, appInfo);
                }
            }

            // The base sheet can only be removed after every copy is taken from it. It is removed
            // even when no system produced a copy.
            baseSheet.OwnerCollection.Remove(baseSheet);
            return true;
        }

        private void OutputReportData(ExSheet sheet, VSystem vSystem, VPqCurve vPqCurve, ApplianceInfo appInfo)
        {
            // Either value may be null. Null values are still written to the sheet, but the cross
            // is drawn only when both have values.
            decimal? designAirVolume = vSystem.GetAirVolume();
            decimal? designStaticPressure = vSystem.DesigningStaticPressure;
            ApplianceLocation applianceLocation = ApplianceLocation.GetVApplianceLocation(Project.Current, vSystem);

            sheet.SetValue((int)VPqCellKeys.機器番号, vSystem.AppNumber);
            sheet.SetValue((int)VPqCellKeys.設計風量, designAirVolume);
            sheet.SetValue((int)VPqCellKeys.設計静圧, designStaticPressure);
            if (appInfo != null && appInfo.Spec != null)
            {
                sheet.SetValue((int)VPqCellKeys.品名, appInfo.Spec.GetStringValue(ApplianceSpecItemKeys.AppName));
                sheet.SetValue((int)VPqCellKeys.参考型番, appInfo.Spec.GetStringValue(ApplianceSpecItemKeys.TypeCode));
            }

            if (vPqCurve.ImageBase64 != null)
            {
                string tempFilePath = "";
                try
                {
                    ExcelCreator6.XlsxCreator book = sheet.XlBook;
                    BitmapSource baseBmp = CreateReportImage(vPqCurve, designAirVolume, designStaticPressure);
                    tempFilePath = FileTools.CreateTempFile( ".png" , true );
                    BitmapEncoder encoder = VPqCurve.CreaateBitmapEncoder<PngBitmapEncoder>(baseBmp);
                    VPqCurve.SaveImageFile(encoder, tempFilePath);

                    double outputWidth = 0;
                    for (int col = outputCol1; col <= outputCol2; col++)
                    {
                        // A column width of 2.5 gives floor(2.5*8+5) = 25.
                        outputWidth += Math.Floor(book.Pos(col, 0).ColWidth * 8 + 5);
                    }
                    double outputHeight = 0;
                    for (int row = outputRow1; row <= outputRow2; row++)
                    {
                        // Row heights are in points and are converted at 96/72, so a 15 pt row
                        // adds 20.
                        outputHeight += book.Pos(0, row).RowHeight * 96 / 72;
                    }

                    double imageWidth = baseBmp.PixelWidth;
                    double imageHeight = baseBmp.PixelHeight * 1.038;
                    // Taking the smaller ratio keeps the whole image inside the block, less the
                    // margins on each side. Example: for a 600×800 block and an image 500 wide and
                    // 400 tall (415.2 after the 1.038 factor), the ratios are 536/500 = 1.072 and
                    // 736/415.2 ≈ 1.773. So scale is 1.072, the size is 536×445.1, left is 32 and
                    // top is about 177.5.
                    double scale = Math.Min((outputWidth - outputMarginWidth * 2) / imageWidth, (outputHeight - outputMarginHeight * 2) / imageHeight);
                    double sizeX = imageWidth * scale;
                    double sizeY = imageHeight * scale;

                    double left = (outputWidth - sizeX) / 2;
                    double top = (outputHeight - sizeY) / 2;
                    book.ScaleMode = ExcelCreator6.xlScaleMode.OBJECT;
                    // Offsets are measured from the block's top-left cell at
                    // outputCol1/outputRow1.
                    book.Pos(outputCol1, outputRow1).Drawing.AddImage(tempFilePath, left, top, left + sizeX, top + sizeY);
                }
                finally
                {
                    // Runs even when building or inserting the image throws. A failed delete is
                    // ignored, so it neither hides the original exception nor stops the report.
                    if (!string.IsNullOrEmpty(tempFilePath) && File.Exists(tempFilePath))
                    {
                        try
                        {
                            File.Delete(tempFilePath);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        private static BitmapSource CreateReportImage(VPqCurve vPqCurve, decimal? designAirVolume, decimal? designStaticPressure)
        {
            // The render target below keeps this bitmap's pixel size and DPI, so overlay
            // coordinates line up with image pixels.
            BitmapSource baseBitmap = VPqCurve.Base64ToBitmapSource(vPqCurve.ImageBase64);
            int width = baseBitmap.PixelWidth;
            int height = baseBitmap.PixelHeight;

            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width + 1.5, height + 1.5));
                dc.DrawImage(baseBitmap, new Rect(0, 0, width, height));

                // 設計点/設計線
                if (designAirVolume.HasValue && designStaticPressure.HasValue)
                {
                    // The design values are mapped to ratios using the curve's axis min/max and
                    // marker ratios, then turned into pixel positions within the image's width and
                    // height.
                    double designRatioX = VPqCurve.GetDesignRatioX(designAirVolume, vPqCurve.AirVolumeMin, vPqCurve.AirVolumeMax, vPqCurve.MarkerRatioX1, vPqCurve.MarkerRatioX2);
                    double designRatioY = VPqCurve.GetDesignRatioY(designStaticPressure, vPqCurve.StaticPressureMin, vPqCurve.StaticPressureMax, vPqCurve.MarkerRatioY1, vPqCurve.MarkerRatioY2);
                    double drawX = VPqCurve.GetDrawX(designRatioX, width);
                    double drawY = VPqCurve.GetDrawY(designRatioY, height);
                    DrawCross(dc, drawX, drawY, VPqCurveViewModel.MarkerHalfSizeDip, Brushes.Red, VPqCurveViewModel.DesignThicknessDip);
                }
            }

            RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, baseBitmap.DpiX, baseBitmap.DpiY, PixelFormats.Pbgra32);
            bmp.Render(drawingVisual);
            return bmp;
        }

        /// <summary>
        /// Draws two diagonals through the centre, forming an X that reaches harfSize in each
        /// direction, so it covers a square 2×harfSize wide.
        /// </summary>
        private static void DrawCross(DrawingContext dc, double centerX, double centerY, double harfSize, Brush brush, double thickness)
        {
            Pen pen = new Pen(brush, thickness);
            dc.DrawLine(pen, new Point(centerX - harfSize, centerY - harfSize), new Point(centerX + harfSize, centerY + harfSize));
            dc.DrawLine(pen, new Point(centerX - harfSize, centerY + harfSize), new Point(centerX + harfSize, centerY - harfSize));
        }

        /// <summary>
        /// An empty name after character replacement becomes the prefix "機器番号なし_" and is numbered
        /// by GetMissingNumber. A name that already exists, or is longer than
        /// ExcelSheetNameMaxLength, is cut to 25 characters, gets "_" appended and is numbered the
        /// same way. Any other name is used as is. The loop then keeps asking GetMissingNumber
        /// until the result is absent from numberList. Example: if "AB-1" already exists, the name
        /// comes from GetMissingNumber with "AB-1_".
        /// </summary>
        private string GetSheetName(IEnumerable<string> numberList, string appNumber)
        {
            string baseSheetName = InvalidCharsReplaceSheetName(appNumber);
            string returnName;
            if(string.IsNullOrEmpty(baseSheetName))
            {
                baseSheetName = "機器番号なし";
                returnName = GetMissingNumber(numberList, baseSheetName + "_");
            }
            else if (SheetExists(numberList, baseSheetName) || baseSheetName.Length > ExcelSheetNameMaxLength)
            {
                baseSheetName = baseSheetName.Substring(0, Math.Min(baseSheetName.Length, 25));
                returnName = GetMissingNumber(numberList, baseSheetName + "_");
            }
            else
            {
                returnName = baseSheetName;
            }
            bool exists = true;
            while (exists)
            {
                if(SheetExists(numberList, returnName))
                {
                    returnName = GetMissingNumber(numberList, baseSheetName + "_");
                }
                else
                {
                    exists = false;
                }
            }
            return returnName;
        }
    }
}
