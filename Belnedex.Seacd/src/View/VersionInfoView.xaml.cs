/*
 * Shows version information in a window and, after layout, fixes the RuntimeInfo element at its
 * measured height.
 */
using System.Windows;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VersionInfoView.xaml の相互作用ロジック
    /// </summary>
    public partial class VersionInfoView : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VersionInfoView()
        {
            this.InitializeComponent();

            // 横スクロールバーが表示された時にスクロールバー分の領域を確保するために高さを固定する。
            this.Dispatcher.InvokeAsync(() =>
            {
                // ActualHeight is 0 until layout has run, so this is deferred through the
                // dispatcher rather than read inside the constructor.
                this.RuntimeInfo.Height = this.RuntimeInfo.ActualHeight;
            });
        }
    }
}
