namespace Belnedex.Seacd.View
{
    /// <summary>
    /// リソースのクリア処理をオーバーライドするインターフェース
    /// </summary>
    public interface IClearViewable
    {
        /// <summary>
        /// リソースのクリア
        /// </summary>
        void ClearView();
    }
}
