/*
 * A window whose code only loads its XAML content and adds no behaviour of its own.
 */
#pragma warning disable 1591

namespace Belnedex.Seacd.View
{
    using System.Windows;

    public partial class TextViewerView : Window
    {
        public TextViewerView()
        {
            InitializeComponent();
        }
    }
}
