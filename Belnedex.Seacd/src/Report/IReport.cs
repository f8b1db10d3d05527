using Belnedex.Seacd.Model;
using ModelConstants = Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// Report インターフェース
    /// </summary>
    public interface IReport
    {
        /// <summary>
        /// 帳票のタイトルを返す
        /// </summary>
        string Title { get; }

        /// <summary>
        /// 帳票の用紙用途
        /// </summary>
        ModelConstants.PaperSizeTypes PaperSizeType { get; }
    }
}
