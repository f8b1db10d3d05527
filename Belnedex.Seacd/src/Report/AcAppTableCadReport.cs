/*
 * Supplies the CAD layout page list for the air-conditioning appliance table report by reading it
 * from the current project's view cache on every access; all other behaviour comes from
 * CadReportBase.
 */
using System.Collections.Generic;
using Belnedex.ExBook.EC;

namespace Belnedex.Seacd.Report {
    public class AcAppTableCadReport : CadReportBase {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pageNumber">CAD改ページオブジェクト</param>
        /// <param name="reportBase">SeacdReport基本クラス</param>
        public AcAppTableCadReport(PageNumber pageNumber, IReport reportBase) : base(pageNumber, reportBase) {
        }

        #endregion

        #region public 関数

        public override IList<Logic.DrawingPageInfo> CadLayoutPageInfos {
            get {
                return Model.Project.Current.ViewCache.AcAppTableCadLayoutPageInfos;
            }
        }

        #endregion
    }
}
