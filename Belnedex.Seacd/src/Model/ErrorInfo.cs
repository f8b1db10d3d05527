/*
 * Describes one defect found in the project: the object it belongs to, its level and text, and
 * optional sheet, floor and air-conditioning system links used to locate it. Sheet resolves
 * SheetUid against the current project on each read. Level icons are drawn once per level, cached
 * in a static array, and reused by both the drawing and screen accessors.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 不備情報（不備の一件）
    /// </summary>
    public class ErrorInfo
    {
        /// <summary>
        /// 不備のレベル（大きいほど重い）
        /// </summary>
        public enum Levels
        {
            /// <summary>
            /// Order matters: GetDrawingBitmap indexes levelBitmaps by the numeric value and draws
            /// every non-None level other than 注意 as the blue circle.
            /// </summary>
            None,
            情報,
            注意,
        }

        /// <summary>レベル別のアイコン（一度だけ作る）</summary>
        private static readonly Bitmap[] levelBitmaps = new Bitmap[Enum.GetValues(typeof(Levels)).Length];

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="uid">不備のある対象のUid</param>
        /// <param name="source">不備のある対象</param>
        public ErrorInfo(Guid uid, object source)
        {
            Uid = uid;
            Source = source;
        }

        /// <summary>不備のある対象のUid</summary>
        public Guid Uid { get; }

        /// <summary>不備のある対象（図面上で探す対象）</summary>
        public object Source { get; set; }

        /// <summary>対象の表示名</summary>
        public string SourceString { get; set; }

        /// <summary>番号（一覧の並び順、1から）</summary>
        public int Number { get; set; }

        /// <summary>レベル</summary>
        public Levels Level { get; set; }

        /// <summary>内容</summary>
        public string Description { get; set; }

        /// <summary>エアフロー図のシートUid</summary>
        public Guid? SheetUid { get; set; }

        /// <summary>階Uid</summary>
        public Guid? FloorUid { get; set; }

        /// <summary>空調系統</summary>
        public AcSystem AcSystem { get; set; }

        /// <summary>エアフロー図のシート（SheetUid のシート、無ければ null）</summary>
        public VAirflowSheet Sheet
        {
            get
            {
                // Returns null when no sheet Uid is set or no project is current; a Uid that
                // matches no sheet also gives null.
                if (SheetUid == null || !Project.IsCurrent)
                {
                    return null;
                }
                return Project.Current.VAirflowContainer.Sheets.FirstOrDefault(sheet => sheet.Uid == SheetUid.Value);
            }
        }

        /// <summary>
        /// レベルのアイコン（図面用）を取得します。None のときは null。
        /// </summary>
        public static Bitmap GetDrawingBitmap(Levels level)
        {
            if (level == Levels.None)
            {
                return null;
            }
            // The array is sized from the enum's member count, so every level has a slot; each
            // icon is built on its first request and the same instance is returned afterwards, so
            // callers must not dispose it.
            if (levelBitmaps[(int)level] == null)
            {
                var bitmap = new Bitmap(16, 16);
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    if (level == Levels.注意)
                    {
                        // 黄色の三角
                        var points = new[] { new PointF(8f, 1f), new PointF(15f, 15f), new PointF(1f, 15f) };
                        g.FillPolygon(System.Drawing.Brushes.Gold, points);
                        g.DrawPolygon(Pens.DarkGoldenrod, points);
                    }
                    else
                    {
                        // 青の丸
                        g.FillEllipse(System.Drawing.Brushes.RoyalBlue, 1, 1, 14, 14);
                    }
                }
                levelBitmaps[(int)level] = bitmap;
            }
            return levelBitmaps[(int)level];
        }

        /// <summary>
        /// レベルのアイコン（画面用）を取得します。None のときは null。
        /// </summary>
        public static ImageSource GetLevelImageSource(Levels level)
        {
            // Uses the cached drawing icon; for None, the ?. operator makes the result null.
            return GetDrawingBitmap(level)?.ToBitmapSource();
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
