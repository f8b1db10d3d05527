/*
 * Holds one drawing page built for a root, set up to draw line widths and to zoom screen images
 * with high-quality bilinear output. It also keeps the shapes chosen for editing and a flag for
 * page changes. Disposal drops the selection and disposes the page, and only the first Dispose
 * call does anything.
 */
using System;
using System.Collections.Generic;
using Belnedex.CommonEntity;
using Belnedex.DrawingObjects;

namespace Belnedex.Seacd.Logic
{
    public class DrawingPageInfo : EntityUidBase, IDisposable
    {
        #region CAD関連定数

        public static class CadReportConstants
        {
            /// <summary>
            /// 1:1スケール：等倍
            /// </summary>
            public const Double PaperScale = 1.0d;

            /// <summary>
            /// A2図面をA3図面に縮小する時のスケール
            /// </summary>
            public const Double PaperScaleA2toA3 = 1.4142857142857144d;
        }

        #endregion

        private Boolean isDisposed = false;

        public DrawingPageInfo(SdoRoot root)
        {
            Page = new SdoPage(root);
            Page.LineWidthDraw = true;
            ImageZoomQuality zoom = new ImageZoomQuality();
            zoom.InInterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Invalid;
            zoom.InPixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Invalid;
            zoom.OutInterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            zoom.OutPixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            Page.DefaultScreenImageZoomQuality = zoom;
        }

        protected virtual void Dispose(Boolean disposing)
        {
            // Repeat calls skip this block, so the page is disposed at most once.
            if (this.isDisposed == false)
            {
                if (disposing == true)
                {
                    if (this.SelectedShapes != null)
                    {
                        this.SelectedShapes = null;
                    }

                    if (this.Page != null)
                    {
                        this.Page.Dispose();
                        // Clearing the reference leaves Page null for any later reader after
                        // disposal.
                        this.Page = null;
                    }
                }

                // Marked disposed even when disposing is false, though then nothing is released.
                this.isDisposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Set only in the constructor and cleared in Dispose.
        /// </summary>
        public SdoPage Page { get; private set; }
        public Boolean IsPageUpdated { get; set; }

        /// <summary>
        /// 編集対象にする図形
        /// </summary>
        public HashSet<SdoShape> SelectedShapes { get; set; }
    }
}
