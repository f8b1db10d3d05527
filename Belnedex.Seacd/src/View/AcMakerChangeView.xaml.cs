/*
 * Code-behind of the maker change view; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    internal partial class AcMakerChangeView
    {
        public AcMakerChangeView()
        {
            InitializeComponent();
        }
    }
}
