using Belnedex.Seacd.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// チェックリポートのビューです。
    /// </summary>
    public partial class ValidationCheckReportView : Window
    {
        /// <summary> コンストラクタです。 </summary>
        public ValidationCheckReportView()
        {
            InitializeComponent();
        }

        /// <summary> ビューのソース初期化をするハンドラです。 </summary>
        /// <param name="e"> 情報です。 </param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The buttons are changed in OnSourceInitialized because the window handle exists only
            // from this point on.
            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }
    }

}
