namespace Belnedex.Seacd.View
{
    /// <summary>
    /// ドラッグイベントハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void DraggingEventHandler(object sender, DraggingEventArgs e);
}
