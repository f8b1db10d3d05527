namespace Belnedex.ExBook.EC
{
    /// <summary>
    /// テンプレートのシートを埋める帳票の基底。
    /// </summary>
    public abstract class ReportSheetBase
    {
        /// <param name="pageNumber">シートをまたいだページ番号の引き継ぎ（使わない帳票は null）</param>
        protected ReportSheetBase(PageNumber pageNumber)
        {
        }

        /// <summary>
        /// シートを埋めます。
        /// </summary>
        /// <returns>True:成功 False:失敗</returns>
        public abstract bool UpdateSheet(ExSheet sheet);
    }
}
