/*
 * A user control whose code behind only builds its XAML content and exposes a ClearView method
 * that does nothing.
 */
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    public partial class PreviewControlPanelView : UserControl
    {
        #region Constructor
        public PreviewControlPanelView()
        {
            InitializeComponent();
        }
        #endregion

        #region IClearViewable メンバー

        public void ClearView()
        {
        }

        #endregion



    }
}
