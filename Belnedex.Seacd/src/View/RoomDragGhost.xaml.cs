/*
 * Ghost control shown at the pointer while rooms are dragged. Title is a plain property over
 * titleText, so it cannot be a binding target.
 */
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 室をドラッグしている間、ポインターについて表示するゴースト（ドラッグしている室の数を表示）
    /// </summary>
    public partial class RoomDragGhost : UserControl
    {
        public RoomDragGhost()
        {
            InitializeComponent();
        }

        /// <summary>表示する文字</summary>
        public string Title
        {
            get { return titleText.Text; }
            set { titleText.Text = value; }
        }
    }
}
