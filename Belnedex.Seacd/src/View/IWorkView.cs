namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 作業画面
    /// </summary>
    public interface IWorkView : IClearViewable
    {
        /// <summary>
        /// ViewModel のリフレッシュ
        /// </summary>
        void RefreshViewModel();
    }
}
