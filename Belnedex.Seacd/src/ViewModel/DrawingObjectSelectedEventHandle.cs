using Belnedex.DrawingObjects;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 描画オブジェクトが選択された時のイベントハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void DrawingObjectSelectedEventHandler(object sender, DrawingObjectSelectedEventArgs e);
}
