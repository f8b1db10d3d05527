namespace Belnedex.Seacd.View
{
    /// <summary>
    /// ドラッグオフのイベントハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void DraggedEventHandler(object sender, DraggingEventArgs e);
}
