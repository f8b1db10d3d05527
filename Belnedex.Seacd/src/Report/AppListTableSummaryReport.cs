/*
 * Renders an appliance table into an Excel sheet built from a template. UpdateSheet sets the
 * column widths, writes the title and a multi-row header, and copies each record into a data row.
 * It then borders and formats the data block and evens its row heights. The header occupies the
 * rows from the template's GetRow(1) down to just above GetRow(2), where the data starts.
 * GenerateHeader lays out each output column as stacked bands of Name, SubName and UnitName. Only
 * columns flagged IsOutput get header cells, borders and formats, while GenerateApptableRow writes
 * every value of a record starting at column 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.EqDataModel;
using ExcelCreator6;
using System.Windows;

namespace Belnedex.Seacd.Report
{

    /// <summary>
    /// Uses the base class's AppTableBase as the source of both the column container and the record
    /// list.
    /// </summary>
    public class AppListTableSummaryReport : AppTableSummaryReport
    {
        public AppListTableSummaryReport(PageNumber pageNumber, IReport reportBase, string templateFileName, AppTableBase appTableBase)
             : base(pageNumber, reportBase, templateFileName, appTableBase) { }


        /// <summary>
        /// The data block starts at template row GetRow(2), and records take one row each in list
        /// order, so record n lands on row firstRow + n.
        /// </summary>
        public override bool UpdateSheet(ExSheet sheet)
        {

            int firstRow = sheet.GetRow(2);
            int lastRow = sheet.GetRow(3);
            int firstCol = sheet.GetCol(2);

            int rowMax = lastRow - firstRow + 1;//データ用の行数

            IList<decimal> columnWidthList;

            // Absolute widths come straight from the column container and paper size; otherwise
            // the widths are fitted to the landscape paper size less the margins read from the
            // sheet and its template file.
            if (IsWidthAbsolute)
            {
                columnWidthList = GetExcelColumnWidthList(AppTableBase.AppTableColumnContainer, PaperSizeType);
            }
            else
            {
                Size landscapePaperSize = this.GetLandscapePaperSize(PaperSizeType);
                PrintPageMargin sheetMargin = this.GetSheetMargin(sheet, this.TemplateFilePath);
                columnWidthList = GetExcelColumnWidthList(AppTableBase.AppTableColumnContainer, PaperSizeType, landscapePaperSize, sheetMargin);
            }

            // Widths are applied by position: entry i sets sheet column i.
            for (int i = 0; i < columnWidthList.Count; i++)
            {
                sheet.XlBook.Pos(i, 0).ColWidth = Convert.ToDouble(columnWidthList[i]);
            }

            int writeRowIndex = firstRow;

            // The position of a column in this filtered list is its sheet column for the header,
            // borders and value formats.
            var outputHeaderList = AppTableBase.AppTableColumnContainer.Items.Where(item => item.IsOutput).ToList();


            //ヘッダ生成
            sheet.SetValue(0, 0, 0, Title);

            this.GenerateHeader(sheet, outputHeaderList);


            //データ生成
            foreach (var recordData in AppTableBase.AppTableRecordList)
            {
                // A record whose values are all null or empty is not written, but writeRowIndex
                // still advances, so it leaves a blank row. For example, records A, empty, B land
                // on rows firstRow, firstRow + 1 (blank) and firstRow + 2.
                if (recordData.Any(item => !StringTools.IsNullOrEmpty(item.Value)))
                {
                    GenerateApptableRow(sheet, recordData.Values, writeRowIndex);
                }
                writeRowIndex++;
            }
            // Borders, formats and heights cover rows firstRow through writeRowIndex - 1, which
            // includes any blank rows left by empty records.
            if (writeRowIndex != 0)
            {

                GenerateDataLineBoder(sheet, outputHeaderList, firstRow, writeRowIndex - 1);
                GenerateValueFormat(sheet, outputHeaderList, firstRow, writeRowIndex - 1);

                //高さを統一する
                double sampleHeight = sheet.XlBook.Pos(0, firstRow).RowHeight;
                // The height is read once from row firstRow before this loop, so the template
                // height of the first data row is the one copied to every data row.
                for (int i = firstRow; i < writeRowIndex; i++)
                {
                    sheet.XlBook.Pos(0, i).RowHeight = sampleHeight;
                }
            }

            // The sheet tab gets the same Title that was written to the top cell.
            sheet.XlBook.SheetName = Title;

            return true;
        }

        /// <summary>
        /// The header block spans rows firstRow to firstRow + splitRow - 1. The offsets used below
        /// (0 to 3) lay out four bands: Name at the top, SubName under it, and UnitName on offset
        /// 3. Adjacent columns that share a Name form one group, and the group's first column
        /// writes and merges the heading.
        /// </summary>
        private void GenerateHeader(ExSheet sheet, IList<ApplianceTableColumn> outputHeaderList)
        {
            int firstRow = sheet.GetRow(1);
            int splitRow = sheet.GetRow(2)  - firstRow;


            // ヘッダー線表示用に 水平位置を「中央」に設定
            sheet.XlBook.Pos(0, firstRow, outputHeaderList.Count - 1, firstRow + splitRow - 1).Attr.PosHorz = xlPosHorz.xlPosHorzJCenter;
            // ヘッダー線表示用に 垂直位置を「中央」に設定
            sheet.XlBook.Pos(0, firstRow, outputHeaderList.Count - 1, firstRow + splitRow - 1).Attr.PosVert = xlPosVert.xlPosVertCenter;

            // These counters are declared outside the loop, so the columnSize set by a group's
            // first column carries over to the rest of the group and to a column with a blank
            // Name. Those columns then place their SubName at the same offset.
            int joint_mergeColCount = 0;//結合用列数
            int columnSize = 0;
            int HrNextRowIndex = 1;
            //ヘッダーの出力
            for (int j = 0; j < outputHeaderList.Count; j++)
            {
                const int HEADER_HR_FIRST_ROW = 1;
                var item = outputHeaderList[j];
                var isFirstFrg = false;
                // A column starts a group only if its Name is not blank and differs from the
                // previous column's Name.
                if (!string.IsNullOrWhiteSpace(item.Name))
                {
                    if (j == 0 || item.Name != outputHeaderList[j - 1].Name)
                    {
                        isFirstFrg = true;
                    }
                }
                var isNotNull = !string.IsNullOrWhiteSpace(item.SubName); //ヘッダーの第二列にデータがある
                var isNotNull_2 = !string.IsNullOrWhiteSpace(item.UnitName);//ヘッダーの第三列にデータがある
                //-----------------------------------------------------------
                //一段目のヘッダーの出力
                if (isFirstFrg)
                {
                    // A '|' in header text marks a line break inside the cell.
                    string headerStr = item.Name.Replace("|", Environment.NewLine);

                    sheet.SetValue(HEADER_HR_FIRST_ROW, 0, j, headerStr);
                    joint_mergeColCount = 1;
                    columnSize = 4;
                    var nextRowIndex = firstRow;

                    // Counts the run of consecutive columns that share this Name; for example,
                    // Names X, X, X, Y starting at j = 0 give joint_mergeColCount 3.
                    for (int i = j + 1; i < outputHeaderList.Count; i++)
                    {

                        if (item.Name != outputHeaderList[i].Name)
                        {
                            break;
                        }
                        joint_mergeColCount += 1;
                    }
                    // columnSize is the number of header rows the Name takes. With a SubName it is
                    // one row per text line, so "A|B" gives 2. Without a SubName it is all four
                    // rows, or three when a UnitName needs the last row.
                    if (isNotNull)
                    {
                        columnSize = (1 + (item.Name.Length - item.Name.Replace("|", "").Length));
                    }
                    else if (isNotNull_2)
                    {
                        columnSize -= 1;
                    }

                    // Merges the group's Name cell across its columns and over columnSize rows.
                    sheet.XlBook.Pos(j, nextRowIndex, j + joint_mergeColCount - 1, nextRowIndex + columnSize - 1).Attr.Joint = true;
                }
                //-----------------------------------------------------------
                //二段目のヘッダーの出力
                if (isNotNull)
                {
                    string headerStr = item.SubName.Replace("|", Environment.NewLine);
                    // The SubName goes on the first row below the Name band.
                    sheet.SetValue(HEADER_HR_FIRST_ROW, columnSize, j, headerStr);

                    var nextRowIndex = firstRow + columnSize;
                    // length is the number of rows left for the SubName down to the fourth row,
                    // less one when a UnitName takes that row. With columnSize 2, a UnitName
                    // leaves 1 row, so nothing is merged; without one, 2 rows are merged.
                    var length = (4 - columnSize);

                    if (isNotNull_2)
                    {
                        length -= 1;
                    }

                    if (length >= 2)
                    {
                        sheet.XlBook.Pos(j, nextRowIndex, j, nextRowIndex + length - 1).Attr.Joint = true;
                    }
                }
                //---------------------------------
                //既定の出力
                if (isNotNull_2)
                {
                    string headerStr = item.UnitName.Replace("|", Environment.NewLine);
                    // The UnitName always sits on offset 3, the fourth header row.
                    sheet.SetValue(HEADER_HR_FIRST_ROW, 3, j, headerStr);
                }

                if (isNotNull)
                {

                    int leftHr;
                    int rightHr;
                    int bottomRowIndex;
                    // Only the group's first column draws the box around the merged Name cell. The
                    // box runs from column j to the group's last column, which is held in
                    // bottomRowIndex, and covers columnSize rows.
                    if (isFirstFrg)
                    {
                        leftHr = firstRow;
                        rightHr = leftHr + columnSize - 1;
                        bottomRowIndex = j + joint_mergeColCount - 1;

                        sheet.XlBook.Pos(j, leftHr, bottomRowIndex, leftHr).Attr.LineTop(xlBorderStyle.xlBorderStyleContinuous, xlColor.xlColorBlack);
                        sheet.XlBook.Pos(j, leftHr, j, rightHr).Attr.LineLeft(xlBorderStyle.xlBorderStyleContinuous, xlColor.xlColorBlack);
                        sheet.XlBook.Pos(bottomRowIndex, leftHr, bottomRowIndex, rightHr).Attr.LineRight(xlBorderStyle.xlBorderStyleContinuous, xlColor.xlColorBlack);
                        sheet.XlBook.Pos(j, rightHr, bottomRowIndex, rightHr).Attr.LineBottom(xlBorderStyle.xlBorderStyleContinuous, xlColor.xlColorBlack);
                    }
                       // Every column with a SubName boxes its own band, running from the row
                       // below the Name band to the last header row, on the left, right and
                       // bottom. Within a group, the Name box's bottom line serves as its top
                       // edge.
                       leftHr = firstRow + columnSize;
                       rightHr = leftHr + splitRow - columnSize - 1;

                       sheet.XlBook.Pos(j, leftHr, j, rightHr).Attr.LineLeft(xlBorderStyle.xlBorderStyleContinuous, xlColor.xlColorBlack);
                       sheet.XlBook.Pos(j, leftHr, j, rightHr).Attr.LineRight(xlBorderStyle.xlBorderStyleContinuous, xlColor.xlColorBlack);
                       sheet.XlBook.Pos(j, rightHr, j, rightHr).Attr.LineBottom(xlBorderStyle.xlBorderStyleContinuous, xlColor.xlColorBlack);
                }
                else
                {
                    // Without a SubName, the column gets one box over all splitRow header rows,
                    // drawn per column even where its Name cell is merged with its neighbours.
                    int leftHr = firstRow;
                    int rightHr = leftHr + splitRow - 1;
                    sheet.XlBook.Pos(j, leftHr, j, leftHr).Attr.LineTop(xlBorderStyle.xlBorderStyleContinuous, xlColor.xlColorBlack);
                    sheet.XlBook.Pos(j, leftHr, j, rightHr).Attr.LineLeft(xlBorderStyle.xlBorderStyleContinuous, xlColor.xlColorBlack);
                    sheet.XlBook.Pos(j, leftHr, j, rightHr).Attr.LineRight(xlBorderStyle.xlBorderStyleContinuous, xlColor.xlColorBlack);
                    sheet.XlBook.Pos(j, rightHr, j, rightHr).Attr.LineBottom(xlBorderStyle.xlBorderStyleContinuous, xlColor.xlColorBlack);
                }
            }
        }


        /// <summary>
        /// Writes the values to consecutive sheet columns from 0, in the order the record
        /// enumerates them, without consulting IsOutput.
        /// </summary>
        private void GenerateApptableRow(ExSheet sheet, IEnumerable<object> rowItem, int rowIndex)
        {
            int columnIndex = 0;

            foreach (var item in rowItem)
            {
                sheet.XlBook.Pos(columnIndex, rowIndex).Value = item;
                columnIndex++;
            }
        }

    }


}
