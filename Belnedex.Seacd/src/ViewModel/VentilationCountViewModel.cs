/*
 * Shows the required ventilation volume summary using the column names and rows of
 * VentilationSummaryReport. Update rebuilds the rows from the report.
 */
using System.Collections.Generic;
using Belnedex.Seacd.Report;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 必要換気量集計表の ViewModel。換気計算書（VentilationSummaryReport）と同じ室・列・値を、読み取り専用で表示する。
    /// </summary>
    public class VentilationCountViewModel : ViewModelBase
    {
        /// <summary>列名（換気計算書の列）</summary>
        public string[] ColumnNames { get; } = VentilationSummaryReport.ColumnNames;

        /// <summary>室ごとの行（列番号と値、値のない列は含まない）</summary>
        public IList<IDictionary<int, object>> Rows { get; private set; } = new List<IDictionary<int, object>>();

        /// <summary>
        /// 案件の室から行を作り直します。
        /// </summary>
        public override void Update()
        {
            // The row list is replaced as a whole, and this method raises no property change
            // itself.
            Rows = VentilationSummaryReport.GenerateTableRecortList();
        }
    }
}
