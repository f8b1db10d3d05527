/*
 * Writes a table of records into a template worksheet one printed page at a time: a title, a
 * multi-row column header, bordered and formatted data rows and an optional footer in up to three
 * sections. UpdateSheet drives everything. It reads row positions from marker rows in the template
 * and, if needed, makes room for extra footer lines. It then sets column widths, either fixed per
 * column or prorated to the landscape paper width minus the template's margins, and walks the
 * records. When a page's data rows are used up it adds a page break and a page, and the header,
 * borders, formats and footer are drawn again on the first record of each page. The page-level
 * helpers take a page index and the rows per page and shift each absolute row by their product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using ExcelCreator6;

using Belnedex.CommonEntity;
using Belnedex.DrawingObjects;
using Belnedex.ExBook.EC;
using Belnedex.ExBook.EC.Office;
using Belnedex.EqDataModel;

using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Properties;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.Report
{
  public class AppTableSummaryReport : SummaryReportBase
  {
    #region "固定値"

    public const int HederRowCount = 4;

    /// <summary>
    /// Marker passed to sheet.GetRow; the row it gives plus one is taken as the number of rows on
    /// one printed page, which is the stride between pages.
    /// </summary>
    private const int PageLastRowMarker = 99;

    #endregion

    #region "コンストラクタ"

    /// <summary>
    /// appTableBase supplies the columns, the records, the footer texts and the per-column cell
    /// formats used throughout the report.
    /// </summary>
    public AppTableSummaryReport(PageNumber pageNumber, IReport reportBase, string templateFileName, AppTableBase appTableBase)
      : base(pageNumber, reportBase, templateFileName)
    {
      this.AppTableBase = appTableBase;
    }

    #endregion



    #region "プロパティ"

    public AppTableBase AppTableBase { get; }

    /// <summary>
    /// When true, UpdateSheet makes extra footer rows if the footer needs them and GenerateFooter
    /// writes the footer lists; when false, neither happens.
    /// </summary>
    public bool IsOutputFooter { get; set; }

    /// <summary>
    /// Chooses the width calculation in UpdateSheet: true uses each column's own width for the
    /// paper size, false prorates the columns across the printable width of the landscape paper.
    /// </summary>
    public bool IsWidthAbsolute { get; set; }

    #endregion

    /// <summary>
    /// The detail area runs from the ST_ROW marker row to the EN_ROW marker row. The method returns
    /// true on every path.
    /// </summary>
    public override bool UpdateSheet(ExSheet sheet)
    {
      int srtRow = sheet.GetRow((int)HeaderCol.ST_ROW);//明細開始行
      int endRow = sheet.GetRow((int)HeaderCol.EN_ROW);
      int pageRowCount = sheet.GetRow(PageLastRowMarker) + 1;//1ページの行数

      //フッター用空白行を挿入する
      int maxRow = this.AppTableBase.FooterInfo.GetMaxRow();
      // Footer lines beyond the template's default count; e.g. a footer of 5 lines against a
      // default of 3 gives 2.
      int addRowCount = maxRow - AppTableBase.FooterTextInfo.footerDafaultRow;
      int endBottomRow = sheet.GetRow((int)HeaderCol.END_ROW_1);
      // The data area gives up addRowCount rows. Blank rows are inserted just below the END_ROW_1
      // row and the same number are deleted just above it, so the page keeps its length while the
      // footer gains room. GenerateFooter later starts its text addRowCount rows higher.
      if (this.IsOutputFooter && addRowCount > 0)
      {
        endRow = endRow - addRowCount;
        InsertRow(sheet, endBottomRow + 1, addRowCount);
        sheet.DeleteRow(endBottomRow - addRowCount, addRowCount);
      }

      // Example: ST_ROW 6 and EN_ROW 35 give 30 data rows per page, or 28 after two rows went to
      // the footer.
      int perPageRowCount = endRow - srtRow + 1;

      
      IList<decimal> excelColumnWidthList;
      if (this.IsWidthAbsolute)
      {
        excelColumnWidthList = this.GetExcelColumnWidthList(
                                      this.AppTableBase.AppTableColumnContainer,
                                      this.PaperSizeType);
      }
      else
      {
        Size paperSize = this.GetLandscapePaperSize(this.PaperSizeType);
        PrintPageMargin sheetMargin = this.GetSheetMargin(sheet, this.TemplateFilePath);
        excelColumnWidthList = this.GetExcelColumnWidthList(
                                      this.AppTableBase.AppTableColumnContainer,
                                      this.PaperSizeType,
                                      paperSize,
                                      sheetMargin);
      }

      // Widths are set by position from column 0, in the order of the output columns.
      for (int colIndex = 0; colIndex < excelColumnWidthList.Count; colIndex++)
      {
        sheet.XlBook.Pos(colIndex, 0).ColWidth = Convert.ToDouble(excelColumnWidthList[colIndex]);
      }

      //フッターの列(範囲)を取得。
      IList<int> footerColIndexList = this.GetFooterStartColIndexList(excelColumnWidthList);

      // addPageNo counts the data rows used on the current page and is also the row offset passed
      // to GenerateApptableRow; pageCount is the zero-based page index.
      bool isAddPageTitle = false;
      int addPageNo = 0;
      int pageCount = 0;
      List<ApplianceTableColumn> outputHeaderList = this.AppTableBase.AppTableColumnContainer.Items.Where(item => item.IsOutput).ToList();
      foreach (IDictionary<ApplianceSpecItemKeys, object> rowDataList in this.AppTableBase.AppTableRecordList)
      {
        //明細高さ分かどうか判定
        if (addPageNo >= perPageRowCount)
        {
          // A full page resets the counters and places a break pageCount * pageRowCount rows down;
          // e.g. with 40 rows per page the second page starts at row 40.
          isAddPageTitle = false;
          addPageNo = 0;
          pageCount++;
          sheet.SetPageBreak(pageCount * pageRowCount, 0);   //セルにページ区切りを挿入
          sheet.AddPage();
        }
        // The header, borders, formats and footer are drawn only once a record reaches the page,
        // so an empty record list leaves the template untouched apart from the column widths and
        // the sheet name.
        if (!isAddPageTitle)
        {
          sheet.SetValue(0, 0, 0, this.Title);

          //ヘッダ名
          this.GenerateHeader(sheet, outputHeaderList, pageCount, pageRowCount);

          //ヘッダ部劣線
          this.GenerateDataLineBoder(sheet, outputHeaderList, pageCount, pageRowCount, perPageRowCount);

          //書式
          this.GenerateValueFormat(sheet, outputHeaderList, pageCount, pageRowCount, perPageRowCount);

          //フッタ
          this.GenerateFooter(sheet, pageCount, pageRowCount, addRowCount, footerColIndexList);

          isAddPageTitle = true;
        }

        // A record counts as empty when every value is null or empty by StringTools. An empty
        // record at the top of a page is dropped, because the decrement cancels the increment
        // below. An empty record further down still uses up a row and leaves it blank.
        bool isExistsRowValue = rowDataList.Any(item => !StringTools.IsNullOrEmpty(item.Value));
        if (isExistsRowValue)
        {
          this.GenerateApptableRow(sheet, rowDataList.Values, addPageNo);
        }
        else
        {
          if (addPageNo == 0)
          {
            addPageNo--;
          }
        }

        addPageNo++;
      }

      sheet.XlBook.SheetName = this.Title;

      return true;
    }

    /// <summary>
    /// The header fills the rows from the NAME_COL marker row up to the row before ST_ROW. The
    /// layout inside them assumes four rows: name rows, then sub-name rows, with the unit always on
    /// offset 3.
    /// </summary>
    private void GenerateHeader(ExSheet sheet, IList<ApplianceTableColumn> outputHeaderList, int pageIndex, int rowCountPerPage)
    {
      int titleRow = sheet.GetRow((int)HeaderCol.NAME_COL);
      int rowCountMainHeader = sheet.GetRow((int)HeaderCol.ST_ROW) - titleRow;//ヘッダ行数

      //ヘッダ行数分によって、セルを結合する
      int pageIndexInitRow = pageIndex * rowCountPerPage;
      sheet.XlBook.Pos(0, pageIndexInitRow + titleRow, outputHeaderList.Count - 1, pageIndexInitRow + titleRow + rowCountMainHeader - 1).Attr.PosHorz = ExcelCreator6.xlPosHorz.xlPosHorzCenter;//横方向中央
      sheet.XlBook.Pos(0, pageIndexInitRow + titleRow, outputHeaderList.Count - 1, pageIndexInitRow + titleRow + rowCountMainHeader - 1).Attr.PosVert = ExcelCreator6.xlPosVert.xlPosVertMiddle;//縦方向中央

      // Both values carry over between iterations. A column that continues a name group is not a
      // main header, so it reuses the group's subSpecRowCount to place its sub name.
      int specRowSpan = 0;//仕様名結合行数
      int subSpecRowCount = 0;//項目名結合行数
      for (int outWithColIndex = 0; outWithColIndex < outputHeaderList.Count; outWithColIndex++)
      {
        ApplianceTableColumn outputColumn = outputHeaderList[outWithColIndex];

        bool isMainHeader = false;
        if (!string.IsNullOrWhiteSpace(outputColumn.Name))
        {
          // A column starts a name group only when its name is non-blank and differs from the
          // previous column's name, so adjacent columns with equal names share one merged cell.
          if (outWithColIndex == 0 || outputColumn.Name != outputHeaderList[outWithColIndex - 1].Name)
          {
            isMainHeader = true;
          }
        }

        bool isSubHeaer = !string.IsNullOrWhiteSpace(outputColumn.SubName);
        bool isUnitHeader = !string.IsNullOrWhiteSpace(outputColumn.UnitName);

        //仕様名 ======================================
        if (isMainHeader)
        {
          string value = outputColumn.Name.Replace("|", Environment.NewLine);
          sheet.SetValue(1, 0, outWithColIndex, value);

          specRowSpan = 1;
          subSpecRowCount = 4;

          //同名の続き列数を調べる
          int specTitleRow = titleRow;
          // specRowSpan ends as the number of adjacent columns sharing this name, i.e. the width
          // of the merge in columns; e.g. three columns with the same name give 3.
          for (int specTitleColindex = outWithColIndex + 1; specTitleColindex < outputHeaderList.Count; specTitleColindex++)
          {
            if (outputColumn.Name != outputHeaderList[specTitleColindex].Name)
            {
              break;
            }
            specRowSpan++;
          }
          //行数
          if (isSubHeaer)
          {
            // With a sub name, the name takes one row per "|"-separated line: "A|B" gives 2 rows
            // and leaves offsets 2 and 3 for the sub name and the unit. Without a sub name but
            // with a unit, the name fills 3 rows; with neither, it fills all 4.
            subSpecRowCount = 1 + (outputColumn.Name.Length-outputColumn.Name.Replace("|","").Length);
          }
          else if (isUnitHeader)
          {
            subSpecRowCount -= 1;
          }
          sheet.XlBook.Pos(outWithColIndex, pageIndexInitRow + specTitleRow, outWithColIndex + specRowSpan - 1, pageIndexInitRow + specTitleRow + subSpecRowCount - 1).Attr.Joint = true;
        }

        //項目名======================================
        if (isSubHeaer)
        {
          string value = outputColumn.SubName.Replace("|", Environment.NewLine);
          sheet.SetValue(1, subSpecRowCount, outWithColIndex, value);

          int subRow = titleRow + subSpecRowCount;
          // Rows left for the sub name out of the four. A one-line name leaves 3, or 2 when a unit
          // takes the last row. A merge is made only when at least two rows remain.
          int subSpecRowCount1 = 4 - subSpecRowCount;
          if (isUnitHeader)//「単位名」があればその分を引く。
          {
            subSpecRowCount1 -= 1;
          }
          if (subSpecRowCount1 >= 2)
          {
            sheet.XlBook.Pos(outWithColIndex, pageIndexInitRow + subRow, outWithColIndex, pageIndexInitRow + subRow + subSpecRowCount1 - 1).Attr.Joint = true;
          }
        }

        //単位名======================================
        if (isUnitHeader)
        {
          string value = outputColumn.UnitName.Replace("|", Environment.NewLine);
          sheet.SetValue(1, 3, outWithColIndex, value);
        }

        //罫線======================================
        //=========== 仕様名
        if (isMainHeader && isSubHeaer)
        {
          // Box around the merged name cell, drawn only when a sub name sits under it; the other
          // cases are boxed by the branches below.
          int specRow = pageIndexInitRow + titleRow;
          int specRowEnd = specRow + subSpecRowCount - 1;
          int specCol = outWithColIndex + specRowSpan - 1;

          sheet.XlBook.Pos(outWithColIndex, specRow, specCol, specRow).Attr.LineTop(xlBorderStyle.xlThin, xlColor.Black);//外枠上
          sheet.XlBook.Pos(outWithColIndex, specRow, outWithColIndex, specRowEnd).Attr.LineLeft(xlBorderStyle.xlThin, xlColor.Black);//外枠左
          sheet.XlBook.Pos(specCol, specRow, specCol, specRowEnd).Attr.LineRight(xlBorderStyle.xlThin, xlColor.Black);//外枠右
          sheet.XlBook.Pos(outWithColIndex, specRowEnd, specCol, specRowEnd).Attr.LineBottom(xlBorderStyle.xlThin, xlColor.Black);//外枠下
        }

        //=========== 単位名
        if (isSubHeaer)
        {
          // A sub-name column gets left, right and bottom lines from below the name rows to the
          // header's last row; the line above it comes from the bottom edge of its group's name
          // box.
          int unitRow = pageIndexInitRow + titleRow + subSpecRowCount;
          int unitRowEnd = unitRow + rowCountMainHeader - subSpecRowCount - 1;

          sheet.XlBook.Pos(outWithColIndex, unitRow, outWithColIndex, unitRowEnd).Attr.LineLeft(xlBorderStyle.xlThin, xlColor.Black);//外枠左
          sheet.XlBook.Pos(outWithColIndex, unitRow, outWithColIndex, unitRowEnd).Attr.LineRight(xlBorderStyle.xlThin, xlColor.Black);//外枠右
          sheet.XlBook.Pos(outWithColIndex, unitRowEnd, outWithColIndex, unitRowEnd).Attr.LineBottom(xlBorderStyle.xlThin, xlColor.Black);//外枠下
        }
        //=========== 通常
        else
        {
          // A column without a sub name gets a box over the full header height.
          int unitRow = pageIndexInitRow + titleRow;
          int unitRowEnd = unitRow + rowCountMainHeader - 1;

          sheet.XlBook.Pos(outWithColIndex, unitRow, outWithColIndex, unitRow).Attr.LineTop(xlBorderStyle.xlThin, xlColor.Black);//外枠上
          sheet.XlBook.Pos(outWithColIndex, unitRow, outWithColIndex, unitRowEnd).Attr.LineLeft(xlBorderStyle.xlThin, xlColor.Black);//外枠左
          sheet.XlBook.Pos(outWithColIndex, unitRow, outWithColIndex, unitRowEnd).Attr.LineRight(xlBorderStyle.xlThin, xlColor.Black);//外枠右
          sheet.XlBook.Pos(outWithColIndex, unitRowEnd, outWithColIndex, unitRowEnd).Attr.LineBottom(xlBorderStyle.xlThin, xlColor.Black);//外枠下
        }
      }
    }

    /// <summary>
    /// Values go to consecutive columns starting at 0, in the order the record's values enumerate,
    /// so that order is what lines each value up under its header. offsetRow is the page-relative
    /// addPageNo, not an absolute sheet row.
    /// </summary>
    private void GenerateApptableRow(ExSheet sheet, IEnumerable<object> rowItem, int offsetRow)
    {
      int groupCount = 0;
      foreach (object item in rowItem)
      {
        sheet.SetValue(2, offsetRow, groupCount, item);
        groupCount++;
      }
    }

    /// <summary>
    /// Turns a page index into the absolute first and last data rows; e.g. ST_ROW 6, 30 data rows
    /// and 40 rows per page put page 1 at rows 46 to 75.
    /// </summary>
    private void GenerateDataLineBoder(ExSheet sheet, IList<ApplianceTableColumn> outputHeaderList, int pageIndex, int rowCountPerPage, int dataRowCountPerPage)
    {
      int startRow = sheet.GetRow((int)HeaderCol.ST_ROW);
      int startRowIndex = startRow + pageIndex * rowCountPerPage;
      int endRowIndex = startRow + dataRowCountPerPage - 1 + pageIndex * rowCountPerPage;

      this.GenerateDataLineBoder(sheet, outputHeaderList, startRowIndex, endRowIndex);
    }

    /// <summary>
    /// Draws thin black top, left, right and bottom lines over the rectangle from the ST_COL column
    /// to the last output column, across rowIndex1 through rowIndex2.
    /// </summary>
    protected internal void GenerateDataLineBoder(ExSheet sheet, IList<ApplianceTableColumn> outputHeaderList, int rowIndex1, int rowIndex2)
    {
      int startCol = sheet.GetCol((int)HeaderCol.ST_COL);
      int colIndex1 = startCol;
      int colIndex2 = outputHeaderList.Count((item) => item.IsOutput) - 1;
      sheet.XlBook.Pos(colIndex1, rowIndex1, colIndex2, rowIndex2).Attr.LineTop(xlBorderStyle.xlThin, xlColor.Black);//内枠罫線上
      sheet.XlBook.Pos(colIndex1, rowIndex1, colIndex2, rowIndex2).Attr.LineLeft(xlBorderStyle.xlThin, xlColor.Black);//内枠罫線左
      sheet.XlBook.Pos(colIndex1, rowIndex1, colIndex2, rowIndex2).Attr.LineRight(xlBorderStyle.xlThin, xlColor.Black);//内枠罫線右
      sheet.XlBook.Pos(colIndex1, rowIndex1, colIndex2, rowIndex2).Attr.LineBottom(xlBorderStyle.xlThin, xlColor.Black);//内枠罫線下
    }

    private void GenerateValueFormat(ExSheet sheet, IList<ApplianceTableColumn> outputHeaderList, int pageIndex, int rowCountPerPage, int dataRowCountPerPage)
    {
      int startRow = sheet.GetRow((int)HeaderCol.ST_ROW);
      int dataRowCount = startRow + dataRowCountPerPage - 1;
      int startRowIndex = startRow + pageIndex * rowCountPerPage;
      int endRowIndex = dataRowCount + pageIndex * rowCountPerPage;

      this.GenerateValueFormat(sheet, outputHeaderList, startRowIndex, endRowIndex);
    }

    /// <summary>
    /// Alignment is center or right as set on the column and general otherwise; every cell is also
    /// centered vertically and set to fit.
    /// </summary>
    protected internal void GenerateValueFormat(ExSheet sheet, IList<ApplianceTableColumn> outputHeaderList, int rowIndex1, int rowIndex2)
    {
      int startCol = sheet.GetCol((int)HeaderCol.ST_COL);
      //書式
      for (int columnIndex = 0; columnIndex < outputHeaderList.Count; columnIndex++)
      {
        ApplianceTableColumn column = outputHeaderList[columnIndex];

        //水平位置
        xlPosHorz horzPosition = xlPosHorz.xlPosHorzGeneral;
        switch (column.HorizontalAlignment)
        {
          case ModelConstants.HorizontalAlignments.中央揃え:
            horzPosition = ExcelCreator6.xlPosHorz.xlPosHorzCenter;
            break;
          case ModelConstants.HorizontalAlignments.右揃え:
            horzPosition = ExcelCreator6.xlPosHorz.xlPosHorzRight;
            break;
        }

        int columnIndex1 = startCol + columnIndex;
        int columnIndex2 = columnIndex1;

        sheet.XlBook.Pos(columnIndex1, rowIndex1, columnIndex2, rowIndex2).Attr.PosHorz = horzPosition;//水平位置
        sheet.XlBook.Pos(columnIndex1, rowIndex1, columnIndex2, rowIndex2).Attr.PosVert = ExcelCreator6.xlPosVert.xlPosVertMiddle;//垂直位置
        sheet.XlBook.Pos(columnIndex1, rowIndex1, columnIndex2, rowIndex2).Attr.Fit = true;//折り返しして全体を表示する

        //書式
        if (this.AppTableBase.ColumnStyleDictionary.ContainsKey(column.SpecItemKey))
        {
          // Only columns with an entry in ColumnStyleDictionary get a number format. A blank
          // format becomes "@" (text), and columns without an entry keep the template's format.
          AppTableBase.ColumnStyle appTableColumn = this.AppTableBase.ColumnStyleDictionary[column.SpecItemKey];
          string excelFormat = appTableColumn.ExcelFormat;
          if (string.IsNullOrWhiteSpace(excelFormat))
          {
            excelFormat = "@";
          }

          sheet.XlBook.Pos(columnIndex1, rowIndex1, columnIndex2, rowIndex2).Attr.Format = excelFormat;
        }
      }
    }

    /// <summary>
    /// Returns the first column of each footer section, with at most three entries to match the
    /// left, center and right lists. Empty input gives an empty list, and three or fewer columns
    /// give one section each.
    /// </summary>
    private IList<int> GetFooterStartColIndexList(IList<decimal> excelColumnWidthList)
    {
      List<int> footerColIndexList = new List<int>();
      //３列以下の場合は、1列ゴトに出力する。
      if (excelColumnWidthList.Count == 0)
      {
        return footerColIndexList;

      }
      if (excelColumnWidthList.Count <= 3)
      {
        for (int columnIndex = 0; columnIndex < excelColumnWidthList.Count; columnIndex++)
        {
          footerColIndexList.Add(columnIndex);
        }
      }
      //４列以上は「列幅/3」で均等になるように、列幅(列数)で出力列を出力する。
      else
      {
        footerColIndexList.Add(0);

        //列幅合計/3を均等幅とする。
        decimal totalExcelColumnWidth = excelColumnWidthList.Sum();
        decimal unitColumnWidth = totalExcelColumnWidth / 3;
        decimal currentColumnWidth = 0;
        for (int columnIndex = 0; columnIndex < excelColumnWidthList.Count; columnIndex++)
        {
          // Four or more columns are cut into roughly equal thirds of the total width. A section
          // starts at the column whose width pushes the running total past a third, and the
          // overshoot carries into the next section. Example: widths 5,5,5,5,20 total 40, so a
          // third is 13.33. Column 2 reaches 15 and starts a section with 1.67 carried; column 4
          // reaches 26.67 and starts another, giving 0, 2, 4.
          if (columnIndex > 0 && currentColumnWidth + excelColumnWidthList[columnIndex] > unitColumnWidth)
          {
            footerColIndexList.Add(columnIndex);

            if (footerColIndexList.Count >= 3)
            {
              break;
            }
            else
            {
              currentColumnWidth = currentColumnWidth + excelColumnWidthList[columnIndex] - unitColumnWidth;
            }
          }
          else
          {
            currentColumnWidth = currentColumnWidth + excelColumnWidthList[columnIndex];
          }
        }
      }
      return footerColIndexList;
    }

    /// <summary>
    /// フッターを出力する
    /// </summary>
    /// <param name="sheet">出力先のシート</param>
    /// <param name="pageIndex">ページ数</param>
    /// <param name="pageRowCount">印刷できる1ページの行数 </param>
    /// <param name="overRow">オーバー行</param>
    /// <param name="footerColIndexList">フッターの列の開始列</param>
    private void GenerateFooter(ExSheet sheet, int pageIndex, int pageRowCount, int overRow, IList<int> footerColIndexList)
    {

      // Nothing is written when footers are off or no section starts were found.
      if (!this.IsOutputFooter || !footerColIndexList.Any())
      {
        return;
      }

      // Entries 0, 1 and 2 pair with the first, second and third section start;
      // GetFooterStartColIndexList returns at most three, so the lookup stays within this list.
      List<IList<string>> footerTextList = new List<IList<string>>();
      footerTextList.Add(this.AppTableBase.FooterInfo.LeftList);
      footerTextList.Add(this.AppTableBase.FooterInfo.CenterList);
      footerTextList.Add(this.AppTableBase.FooterInfo.RightList);

      int startFooterAreaRowIndex = sheet.GetRow((int)HeaderCol.END_ROW_1);

      // Footer text begins overRow rows above the END_ROW_1 row, on the rows UpdateSheet took from
      // the data area; e.g. an overRow of 2 starts at offset -2.
      int overRowMinus = (overRow > 0 ? overRow * -1 : 0);
      List<ApplianceTableColumn> outputHeaderList = this.AppTableBase.AppTableColumnContainer.Items.Where(item => item.IsOutput).ToList();

      for (int footerColIndex = 0; footerColIndex < footerColIndexList.Count; footerColIndex++)
      {
        int startColIndex = footerColIndexList[footerColIndex];
        // Each section spans up to the column before the next section's start; the last section
        // runs to the last output column.
        int endColIndex = (footerColIndex + 1 < footerColIndexList.Count) ? footerColIndexList[footerColIndex + 1] - 1 : outputHeaderList.Count - 1;
        int footerRowCount = overRowMinus;
        foreach (string footerText in footerTextList[footerColIndex])
        {
          sheet.SetValue(4, footerRowCount, startColIndex, footerText);

          // Absolute row of this footer line on page pageIndex; the line is merged across its
          // section's columns and formatted as text.
          var rowIndex = pageIndex * pageRowCount + startFooterAreaRowIndex + footerRowCount;
          sheet.XlBook.Pos(startColIndex, rowIndex, endColIndex, rowIndex).Attr.Format = "@";//書式「@」
          sheet.XlBook.Pos(startColIndex, rowIndex, endColIndex, rowIndex).Attr.PosHorz = xlPosHorz.xlPosHorzGeneral;//水平位置
          sheet.XlBook.Pos(startColIndex, rowIndex, endColIndex, rowIndex).Attr.PosVert = xlPosVert.xlPosVertMiddle;//垂直位置
          sheet.XlBook.Pos(startColIndex, rowIndex, endColIndex, rowIndex).Attr.Joint = true;//横方向結合

          footerRowCount += 1;
        }
      }
    }

    /// <summary>
    /// 列幅のExcel幅を取得する
    /// </summary>
    /// <param name="columnContainer"></param>
    /// <param name="paperSizeType">用紙サイズ</param>
    /// <param name="landscapePaperSize">用紙サイズ</param>
    /// <param name="sheetMargin">シートのマージン</param>
    /// <returns></returns>
    protected internal IList<decimal> GetExcelColumnWidthList(ApplianceTableColumnContainer columnContainer,
                                                          PaperSizeTypes paperSizeType,
                                                          Size landscapePaperSize,
                                                          PrintPageMargin sheetMargin)
    {
      List<decimal> excelColumnWidthList = new List<decimal>();

      // Printable width is the landscape paper width minus the left and right margins. Each
      // column's width is the gap between its prorated X position and the next column's. For the
      // last column, null is passed as the next column, which leaves its right edge to
      // GetProrateColumnX.
      decimal displayWidth = Convert.ToDecimal(landscapePaperSize.Width - sheetMargin.Left - sheetMargin.Right);

      // 表やデータの列幅
      List<ApplianceTableColumn> outputHeaderList = columnContainer.Items.Where(item => item.IsOutput).ToList();
      for (int columnIndex = 0; columnIndex < outputHeaderList.Count; columnIndex++)
      {
        ApplianceTableColumn column = outputHeaderList[columnIndex];
        ApplianceTableColumn nextColumn = (columnIndex + 1 < outputHeaderList.Count) ? outputHeaderList[columnIndex + 1] : null;
        decimal columnX = columnContainer.GetProrateColumnX(paperSizeType, displayWidth, column);
        decimal nextColumnX = columnContainer.GetProrateColumnX(paperSizeType, displayWidth, nextColumn);
        decimal columnWidth = nextColumnX - columnX;

        // Scales the width by 8.38/19.31; e.g. 19.31 becomes 8.38 and 38.62 becomes 16.76.
        decimal excelColumnWidth = columnWidth * 8.38m / 19.31m;
        excelColumnWidthList.Add(excelColumnWidth);
      }
      return excelColumnWidthList;
    }

    protected internal IList<decimal> GetExcelColumnWidthList(ApplianceTableColumnContainer columnContainer,
                                                          PaperSizeTypes paperSizeType)
    {
      List<decimal> excelColumnWidthList = new List<decimal>();

      // 表やデータの列幅
      List<ApplianceTableColumn> outputHeaderList = columnContainer.Items.Where(item => item.IsOutput).ToList();
      for (int columnIndex = 0; columnIndex < outputHeaderList.Count; columnIndex++)
      {
        ApplianceTableColumn column = outputHeaderList[columnIndex];
        // Takes the width stored on the column for the paper size and scales it the same way as
        // the prorated overload.
        decimal columnWidth = column.GetWidth(paperSizeType);

        decimal excelColumnWidth = columnWidth * 8.38m / 19.31m;
        excelColumnWidthList.Add(excelColumnWidth);
      }
      return excelColumnWidthList;
    }

    /// <summary>
    /// A1 paper is used for A1 and A3 paper for every other size. Height and width are swapped in
    /// the returned Size to give landscape orientation.
    /// </summary>
    protected internal Size GetLandscapePaperSize(PaperSizeTypes paperSizeType)
    {
      SdoPaper paper;
      if (paperSizeType == PaperSizeTypes.A1)
      {
        paper = SdoConstants.Papers[SdoPaperKeys.A1];
      }
      else
      {
        paper = SdoConstants.Papers[SdoPaperKeys.A3];
      }

      return new Size((double)paper.Height, (double)paper.Width);
    }

    /// <summary>
    /// Reads the margins from the template file on disk, from the sheet whose name equals
    /// sheet.Text. Each margin is multiplied by 25.4, inches to millimetres, and rounded by
    /// Convert.ToInt32; e.g. 0.7 gives 17.78 and then 18.
    /// </summary>
    protected internal PrintPageMargin GetSheetMargin(ExSheet sheet, string templateFilePath)
    {
      C1.WPF.Excel.C1XLBook templateBook = new C1.WPF.Excel.C1XLBook();
      templateBook.Load(templateFilePath);
      C1.WPF.Excel.XLSheet templateSheet = templateBook.Sheets[sheet.Text];
      C1.WPF.Excel.XLPrintSettings printSettings = templateSheet.PrintSettings;

      ExBook.EC.PrintPageMargin sheetMargin = new ExBook.EC.PrintPageMargin
      {
        Left = Convert.ToInt32(printSettings.MarginLeft * 25.4),
        Right = Convert.ToInt32(printSettings.MarginRight * 25.4),
        Top = Convert.ToInt32(printSettings.MarginTop * 25.4),
        Bottom = Convert.ToInt32(printSettings.MarginBottom * 25.4),
        Header = Convert.ToInt32(printSettings.MarginHeader * 25.4),
        Footer = Convert.ToInt32(printSettings.MarginFooter * 25.4),
      };
      return sheetMargin;
    }
  }
}
