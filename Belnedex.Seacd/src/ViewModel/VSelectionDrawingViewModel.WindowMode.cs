/*
 * Adds a private enum of window modes to the partial selection view model, so it can be used only
 * inside this class.
 */
using Belnedex.DoRecord;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Logic;
using static Belnedex.Seacd.Logic.VDiagramDrawing;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.ModelConstants;
using System.Windows;

namespace Belnedex.Seacd.ViewModel
{

    /// <summary>
    /// ダクト構成図の選択画面ViewModel
    /// </summary>
    public partial class VSelectionDrawingViewModel : ViewModelBase
    {
        #region 列挙定数

        /// <summary>
        /// ウィンドウの動作モード
        /// </summary>
        private enum WindowModeKBN
        {
            /// <summary>
            /// None is the first member, so its value is 0, and a field of this type holds None
            /// until it is assigned.
            /// </summary>
            None,           // なし
            SystemSelect,   // 選択モード
            ConnectDuct,    // ダクト接続モード
        }

        #endregion 列挙定数
    }
}
