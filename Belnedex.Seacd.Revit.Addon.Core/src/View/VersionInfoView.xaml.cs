/*
 * Version information window with no code beyond loading its XAML.
 */
using System.Windows;

namespace Belnedex.Seacd.Revit.Addon.Core.View
{
    /// <summary>
    /// バージョン情報画面。
    /// </summary>
    public partial class VersionInfoView : Window
    {
        public VersionInfoView()
        {
            InitializeComponent();
        }
    }
}
