/*
 * Legend control for the load table. It exposes the frozen background brush that marks cells at
 * the time of maximum load.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 負荷の表の凡例（最大負荷の時刻のセルの背景色）
    /// </summary>
    public partial class LoadLegendView : UserControl
    {
        /// <summary>最大負荷の時刻のセルの背景色</summary>
        public static readonly Brush MaxLoadTimeCellBackground = CreateFrozenBrush(Color.FromRgb(0xFF, 0xE0, 0xE0));

        public LoadLegendView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Freezing makes the brush read-only and usable from any thread, so one static instance
        /// can be shared.
        /// </summary>
        private static Brush CreateFrozenBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
