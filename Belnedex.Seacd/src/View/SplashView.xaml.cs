/*
 * Splash window code-behind that only loads its XAML.
 */
using System.Windows;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 起動中に表示するスプラッシュウィンドウ（DataContext は SplashViewModel）
    /// </summary>
    public partial class SplashView : Window
    {
        public SplashView()
        {
            InitializeComponent();
        }
    }
}
