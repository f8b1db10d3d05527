/*
 * Turns the appliance table held by an AppTableBase into printable CAD pages, one grid of header
 * rows, detail rows and footer text per page. CreatePages sets up the paper metrics first, then
 * CreateSdoPageList trims blank records, splits the records into pages and calls ShapePage, which
 * passes each block to ShapeBlockList to draw the header, rows, column lines and footers. The
 * paper metrics live in PaperInfo and the header layout is cached in ColumnHeaderInfoList, and the
 * drawing methods read both. Y coordinates start at the top margin and decrease downward, so each
 * drawn row subtracts its height from the running Y.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using Belnedex.DrawingObjects;
using Belnedex.DrawingObjects.BaseCollections;
using Size = System.Windows.Size;
using SystemColors = System.Drawing.SystemColors;

namespace Belnedex.Seacd.Logic
{
    public abstract class AppTableCadLayoutBase
    {
        /// <summary>
        /// Paper metrics for one paper size: sheet size, margins and how many header and detail
        /// rows fit, all fixed by the constructor apart from the footer deductions made later on
        /// PageRowCount.
        /// </summary>
        public class PaperInformation
        {
            /// <summary>
            /// A1 and A2 each use their own paper entry. Any other size is treated as A3, drawn on
            /// the A2 sheet with PaperScale 1.4142857142857144 so the page is scaled to the smaller
            /// sheet.
            /// </summary>
            public PaperInformation(ModelConstants.PaperSizeTypes paperSizeType, IEnumerable<ApplianceTableColumn> columnList)
            {
                PaperSizeType = paperSizeType;

                if (paperSizeType == ModelConstants.PaperSizeTypes.A1)
                {
                    PaperKey = SdoPaperKeys.A1;
                    SdoPaper paper = SdoConstants.Papers[SdoPaperKeys.A1];
                    // The Size is built from the paper's Height then Width, so PaperSize.Width
                    // here is the sheet's Height value and the layout width follows that.
                    PaperSize = new Size(paper.Height, paper.Width);
                    PaperScale = 1;
                    BlockMargin = 0;
                    PageRowCount = 66;
                    MarginTop = 34;
                    MarginWidth = 30;
                }
                else if (paperSizeType == ModelConstants.PaperSizeTypes.A2)
                {
                    PaperKey = SdoPaperKeys.A2;
                    SdoPaper paper = SdoConstants.Papers[SdoPaperKeys.A2];
                    PaperSize = new Size(paper.Height, paper.Width);
                    PaperScale = 1;
                    BlockMargin = 0;
                    PageRowCount = 44;
                    MarginTop = 18;
                    MarginWidth = 20;
                }
                else
                {
                    PaperKey = SdoPaperKeys.A3;
                    SdoPaper paper = SdoConstants.Papers[SdoPaperKeys.A2];
                    PaperSize = new Size(paper.Height, paper.Width);
                    PaperScale = 1.4142857142857144;
                    BlockMargin = 0;
                    PageRowCount = 44;
                    MarginTop = 18;
                    MarginWidth = 20;
                }
                // Usable table width is the sheet width less a margin on each side, e.g. with
                // MarginWidth 20 the block is 40 narrower than PaperSize.Width.
                BlockWidth = PaperSize.Width - MarginWidth * 2;
                TextPoint = 11;
                BlockCount = 1;
                HeadRowCount = 4;
                RowPoint = 20;
            }

            #region プロパティ

            public ModelConstants.PaperSizeTypes PaperSizeType { get; set; }

            public SdoPaperKeys PaperKey { get; set; }

            public Size PaperSize { get; }

            public double PaperScale { get; }

            public double BlockWidth { get; }

            public double BlockMargin { get; set; }

            /// <summary>
            /// Number of detail rows drawn per block; CreatePaperInfo and CreateSdoPageList lower
            /// it to leave room for footer lines.
            /// </summary>
            public int PageRowCount { get; set; }

            /// <summary>
            /// Number of grid rows in the column header, 4 as constructed; ColumnHeaderInfoList
            /// places its cells in rows 0 to 3 of this band.
            /// </summary>
            public int HeadRowCount { get; set; }

            /// <summary>
            /// Number of table blocks drawn side by side on one page; each block holds PageRowCount
            /// records.
            /// </summary>
            public int BlockCount { get; set; }

            public double MarginWidth { get; set; }

            public double MarginTop { get; set; }

            /// <summary>
            /// Row height in points, converted to millimetres with DrawingTools.PointToMillimeter
            /// before drawing.
            /// </summary>
            public int RowPoint { get; set; }

            public int TextPoint { get; set; }

            #endregion プロパティ
        }

        /// <summary>
        /// One cell of the header band: its text, the header row and output column where it starts,
        /// and how many rows and columns it covers.
        /// </summary>
        public class ColumnHeaderInfo
        {
            #region コンストラクタ

            public ColumnHeaderInfo(String headerName, int rowIndex, int columnIndex, int rowSpan, int colSpan, bool isShapeUnderLine = false)
            {
                HeaderName = headerName;
                RowIndex = rowIndex;
                ColumnIndex = columnIndex;
                RowSpan = rowSpan;
                ColSpan = colSpan;
                IsShapeUnderLine = isShapeUnderLine;
            }

            #endregion 

            public String HeaderName { get; set; }

            public int RowIndex { get; set; }

            public int ColumnIndex { get; set; }

            public int RowSpan { get; set; }

            public int ColSpan { get; set; }

            public bool IsShapeUnderLine { get; set; }
        }

        /// <summary>
        /// Maps the column's alignment setting to the text alignment of detail cells; an alignment
        /// value not listed here makes the lookup in ShapeDetailsRow throw.
        /// </summary>
        private static readonly IDictionary<ModelConstants.HorizontalAlignments, SdoTextHAlignTypes> sdoTextHAlignTypeDic = new Dictionary<ModelConstants.HorizontalAlignments, SdoTextHAlignTypes>()
        {
            { ModelConstants.HorizontalAlignments.左揃え,SdoTextHAlignTypes.Left },
            { ModelConstants.HorizontalAlignments.中央揃え,SdoTextHAlignTypes.Center },
            { ModelConstants.HorizontalAlignments.右揃え,SdoTextHAlignTypes.Right }
        };

        /// <summary>
        /// Header cells cached by ColumnHeaderInfoList after the first read.
        /// </summary>
        protected IReadOnlyList<ColumnHeaderInfo> columnHeaderInfoList;

        #region コンストラクタ

        /// <summary>
        /// Errors while storing the table are passed to ExceptionLogic.Show instead of leaving the
        /// constructor.
        /// </summary>
        public AppTableCadLayoutBase(AppTableBase appTableBase)
        {
            try
            {
                this.AppTableBase = appTableBase;
            }
            catch (Exception ex)
            {
                ExceptionLogic.Show(ex);
            }
        }

        #endregion コンストラクタ

        #region プロパティ

        protected AppTableBase AppTableBase { get; }

        /// <summary>
        /// Builds the header layout once and caches it, reading PaperInfo.HeadRowCount, so
        /// PaperInfo must be set before the first read and later column changes are not picked up.
        /// For each output column, a UnitName goes in the bottom header row, a Name is merged
        /// across a run of consecutive columns with the same Name, and a SubName fills the rows
        /// between. Example: columns A (Name Power, SubName V, UnitName kV) and B (Name Power,
        /// SubName A) give Power at row 0 spanning 2 columns, V at row 1 spanning 2 rows, kV at row
        /// 3, and A at row 1 spanning 3 rows.
        /// </summary>
        public IReadOnlyList<ColumnHeaderInfo> ColumnHeaderInfoList
        {
            get
            {
                if (this.columnHeaderInfoList == null)
                {
                    //ヘッダ一覧を作る
                    List<ColumnHeaderInfo> headerList = new List<ColumnHeaderInfo>();
                    // Only columns marked IsOutput take part; the ColumnIndex values stored below
                    // index this filtered list, which the drawing methods rebuild with the same
                    // filter.
                    List<ApplianceTableColumn> columnList = this.AppTableBase.AppTableColumnContainer.Items.Where(item => item.IsOutput).ToList();

                    for (int i = 0; i < columnList.Count; i++)
                    {
                        ApplianceTableColumn currentColumn = columnList[i];

                        // Rows still free for this column's name cells; the unit cell below takes
                        // one of them.
                        int rowSpan = PaperInfo.HeadRowCount;
                        //ユニット名
                        if (!string.IsNullOrWhiteSpace(currentColumn.UnitName))
                        {
                            headerList.Add(new ColumnHeaderInfo(currentColumn.UnitName, 3, i, 1, 1));
                            rowSpan--;
                        }

                        if (!string.IsNullOrWhiteSpace(currentColumn.Name))
                        {
                            #region 上段

                            //上段-代表名称の表示判定
                            int headerColSpanCount = 1; int iMax = columnList.Count;
                            // A column whose Name matches the previous column is already covered
                            // by the merged cell started earlier, so its count is set to 0 and
                            // iMax 0 skips the run scan.
                            if (i > 0)
                            {
                                ApplianceTableColumn preColumn = columnList[i - 1];
                                if (currentColumn.Name == preColumn.Name)
                                {
                                    headerColSpanCount = 0;
                                    iMax = 0;
                                }
                            }
                            // Counts how many following columns share this Name, stopping at the
                            // first different one; the result is the merged cell's column span.
                            for (int j = i + 1; j < iMax; j++)
                            {
                                ApplianceTableColumn nextColumn = columnList[j];
                                if (currentColumn.Name != nextColumn.Name)
                                {
                                    break;
                                }
                                headerColSpanCount++;
                            }

                            //上段-下段が存在する場合
                            if (!String.IsNullOrWhiteSpace(currentColumn.SubName))
                            {
                                int subColumnRowSpan = 1;
                                // A "|" in the Name means it is drawn on two lines, so it takes
                                // two header rows and the SubName starts at row 2.
                                if (currentColumn.Name.Contains("|"))
                                    subColumnRowSpan = 2;

                                rowSpan -= subColumnRowSpan;

                                // Only the first column of a run adds the merged top cell; every
                                // column still gets its own SubName cell in the remaining rows.
                                if (headerColSpanCount > 0)
                                {//上段ヘッダーを設定
                                    headerList.Add(new ColumnHeaderInfo(currentColumn.Name, 0, i, subColumnRowSpan, headerColSpanCount));
                                }
                                //下段ヘッダーを設定
                                headerList.Add(new ColumnHeaderInfo(currentColumn.SubName, subColumnRowSpan, i, rowSpan, 1));
                            }
                            //代表名称が必要な場合
                            else if (headerColSpanCount > 0)
                            {
                                headerList.Add(new ColumnHeaderInfo(currentColumn.Name, 0, i, rowSpan, headerColSpanCount));
                            }

                            #endregion
                        }
                        else
                        {
                            // With no Name, the SubName fills the column from row 0 down to the
                            // unit cell, or the whole band if there is no unit.
                            headerList.Add(new ColumnHeaderInfo(currentColumn.SubName, 0, i, rowSpan, 1));
                        }
                    }

                    columnHeaderInfoList = headerList;
                }

                return columnHeaderInfoList;
            }
        }

        public PaperInformation PaperInfo { get; set; }

        #endregion プロパティ

        #region CAD描画用

        // 描画関係

        /// <summary>
        /// SdoPage生成
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        protected SdoPage CreateSdoPage(SdoRoot root)
        {
            // Every page uses portrait orientation with the paper key and scale from PaperInfo, so
            // CreatePaperInfo must run first.
            SdoPage sdoPage = new SdoPage(root);

            sdoPage.PaperKey = this.PaperInfo.PaperKey;
            sdoPage.PaperScale = this.PaperInfo.PaperScale;
            sdoPage.PaperOrientation = SdoPaperOrientations.Portrait;

            // When the root's background is the AppWorkspace system colour, the page's root
            // background is switched to the Control colour.
            if (root.EnvironmentColors.Background == SystemColors.AppWorkspace)
            {
                sdoPage.Root.EnvironmentColors.Background = SystemColors.Control;
            }

            sdoPage.WindowScrollbarVisible = false;
            sdoPage.PaperVisible = true;
            sdoPage.LineWidthDraw = true;

            return sdoPage;
        }
        /// <summary>
        /// ページリスト
        /// </summary>
        /// <param name="paperSizeType"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        protected IList<SdoPage> CreatePages(ModelConstants.PaperSizeTypes paperSizeType, SdoRoot root)
        {
            // Paper metrics are rebuilt on every call, which also resets PageRowCount before
            // CreateSdoPageList subtracts the extra footer rows from it.
            this.CreatePaperInfo(paperSizeType);
            List<SdoPage> pages = this.CreateSdoPageList(root);

            return pages;
        }


        /// <summary>
        /// 用紙サイズ情報の生成
        /// </summary>
        protected void CreatePaperInfo(ModelConstants.PaperSizeTypes paperSizeType)
        {
            this.PaperInfo = new PaperInformation(paperSizeType, this.AppTableBase.AppTableColumnContainer.Items.Where(item => item.IsOutput));
            // Takes footer rows beyond the first out of the detail rows, e.g. with a default
            // footer of 3 rows the A2 count of 44 becomes 42.
            this.PaperInfo.PageRowCount -= (AppTableBase.FooterTextInfo.footerDafaultRow - 1); //フッタ行分を控除する
        }

        /// <summary>
        /// SdoPage作成
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        protected List<SdoPage> CreateSdoPageList(SdoRoot root)
        {
            // Lowers PageRowCount in place for footers taller than the default and removes records
            // from AppTableRecordList itself, so it needs a fresh PaperInfo from CreatePaperInfo
            // each time it runs.
            List<SdoPage> sdoPageList = new List<SdoPage>();
            // If the tallest footer list has more lines than the default, the difference is taken
            // from the detail rows as well, e.g. 5 lines against a default of 3 removes 2 more
            // rows.
            int maxFooterRow = this.AppTableBase.FooterInfo.GetMaxRow();
            if (maxFooterRow > AppTableBase.FooterTextInfo.footerDafaultRow)
            {
                this.PaperInfo.PageRowCount -= (maxFooterRow - AppTableBase.FooterTextInfo.footerDafaultRow);
            }

            // 各ページ先頭の空白レコードを除去する
            var tableRecords = this.AppTableBase.AppTableRecordList;
            // Page count for the blank-trimming pass, fixed before any record is removed, so the
            // guard below stops once removals leave fewer pages.
            var pageCount = (int)Math.Ceiling((double)tableRecords.Count / this.PaperInfo.PageRowCount);
            for (int i = 0; i < pageCount; i++)
            {
                if (i * this.PaperInfo.PageRowCount >= tableRecords.Count) { break; }

                bool isAllNullForRecs = true;
                // Takes every record from this page's first slot to the end and removes the
                // leading blank ones from the shared list, which pulls the next records up to
                // start the page.
                var pageRecords = tableRecords.Skip(i * this.PaperInfo.PageRowCount).ToList();
                for (int j = 0; j < pageRecords.Count(); j++)
                {
                    IDictionary<ApplianceSpecItemKeys, object> record = pageRecords[j];
                    // A null record ends the trimming for this page.
                    if (record == null) { break; }

                    // A record counts as blank when StringTools.IsNullOrEmpty holds for every
                    // value; the first non-blank record ends the trimming for this page.
                    if (record.Values.Any(item => !StringTools.IsNullOrEmpty(item))) { isAllNullForRecs = false; }
                    if (!isAllNullForRecs) { break; }

                    tableRecords.Remove(record);
                }
            }

            // 印刷範囲外の空白データを取り除く
            pageCount = (int)Math.Ceiling((double)tableRecords.Count / (this.PaperInfo.PageRowCount * this.PaperInfo.BlockCount));
            // Page size here is PageRowCount times BlockCount, so each SdoPage receives the
            // records for all of its blocks.
            for (int i = 0; i < pageCount; i++)
            {
                // Pages whose cells are all null or whitespace once converted to text get no
                // SdoPage at all, so the result can hold fewer pages than pageCount.
                IEnumerable<IDictionary<ApplianceSpecItemKeys, object>> pageRecords = tableRecords
                    .Skip(i * (this.PaperInfo.PageRowCount * this.PaperInfo.BlockCount))
                    .Take(this.PaperInfo.PageRowCount * this.PaperInfo.BlockCount);
                // 全て空欄の場合
                if (!pageRecords.Any(rowData => rowData.Any(cellData => !string.IsNullOrWhiteSpace(cellData.Value?.ToString()))))
                {
                    continue;
                }

                // Each page gets its own layer set, and every shape drawn on the page is placed on
                // those layers.
                SdoPage sdoPage = this.CreateSdoPage(root);
                Layers layers = LayerManager.CreateLayers(sdoPage);
                // Each record is passed as a list of its values, and ShapeDetailsRow reads them by
                // position against the output columns.
                this.ShapePage(sdoPage, layers, pageRecords.Select(item => new List<Object>(item.Values)));
                sdoPageList.Add(sdoPage);
            }

            return sdoPageList;
        }

        /// <summary>
        /// Starts at the left margin and top margin and gives each block up to PageRowCount
        /// records, moving right by BlockWidth plus BlockMargin per block. A block with no records
        /// is not drawn at all, header included, but the X and row offset still advance.
        /// </summary>
        protected virtual SdoPage ShapePage(SdoPage page, Layers layers, IEnumerable<List<Object>> pageDetails)
        {
            double writeX = this.PaperInfo.MarginWidth;
            double writeY = this.PaperInfo.PaperSize.Height - this.PaperInfo.MarginTop;

            int pageRowCount = this.PaperInfo.PageRowCount;
            int pageRowIndex = 0;

            for (int i = 0; i < this.PaperInfo.BlockCount; i++)
            {
                List<List<Object>> blockData = pageDetails.Skip(pageRowIndex).Take(pageRowCount).ToList();
                if (blockData.Count > 0)
                {
                    this.ShapeBlockList(page, layers, blockData, writeX, writeY);
                }

                //次のブロックへ
                writeX += this.PaperInfo.BlockWidth + this.PaperInfo.BlockMargin;
                pageRowIndex += this.PaperInfo.PageRowCount;
            }

            return page;
        }

        /// <summary>
        /// Draws one block from the top down: the header band, then exactly PageRowCount detail
        /// rows with missing records drawn as empty rows, then the column lines, then three footer
        /// columns below the last row. writeY is moved by ShapeHeader through ref and by each row,
        /// so the footers start at the table's bottom edge.
        /// </summary>
        protected virtual void ShapeBlockList(SdoPage page, Layers layers, List<List<Object>> blockCells, double writeX, double writeY)
        {
            double rowHeight = DrawingTools.PointToMillimeter(this.PaperInfo.RowPoint);
            // Top of the block, saved because the column lines start below the header and need
            // this starting height.
            double vLineY = writeY;

            //ヘッダー
            this.ShapeHeader(page, layers, writeX, ref writeY);

            //リスト
            for (int i = 0; i < this.PaperInfo.PageRowCount; i++)
            {
                List<Object> rowValues = null;
                if (i < blockCells.Count())
                {
                    rowValues = blockCells[i];
                }
                writeY -= rowHeight;
                this.ShapeDetailsRow(page, layers, rowHeight, writeX, writeY, rowValues);
            }

            //縦線
            this.ShapeVerticalLine(page, layers, rowHeight, vLineY, writeX, writeY);

            //フッター
            double footerWidth = (this.PaperInfo.BlockWidth * this.PaperInfo.BlockCount + this.PaperInfo.BlockMargin) / 3;
            double footerWriteX = writeX;
            this.ShapeFooter(page, layers, rowHeight, footerWidth, footerWriteX, writeY, this.AppTableBase.FooterInfo.LeftList);

            footerWriteX += footerWidth;
            this.ShapeFooter(page, layers, rowHeight, footerWidth, footerWriteX, writeY, this.AppTableBase.FooterInfo.CenterList);

            footerWriteX += footerWidth;
            this.ShapeFooter(page, layers, rowHeight, footerWidth, footerWriteX, writeY, this.AppTableBase.FooterInfo.RightList);
        }

        /// <summary>
        /// Draws the header band for one block and moves writeY down by HeadRowCount rows so the
        /// caller continues below it. Each cell's X comes from GetProrateColumnX for its starting
        /// column, and its width is that column's width or, for merged cells, the sum over the
        /// spanned columns. A merged cell also gets a line along its bottom edge, and every cell
        /// gets a line on its right edge.
        /// </summary>
        protected void ShapeHeader(SdoPage page, Layers layers, double writeX, ref double writeY)
        {
            double rowHeight = DrawingTools.PointToMillimeter(this.PaperInfo.RowPoint);

            //一番上の線
            SdoLineShape sdoLine = page.Shapes.AddLine(
                writeX,
                writeY,
                writeX + this.PaperInfo.BlockWidth,
                writeY,
                layers.ME_CHTL.Key);
            sdoLine.Refresh();

            //左端の線
            sdoLine = page.Shapes.AddLine(
                writeX,
                writeY,
                writeX,
                writeY - rowHeight * this.PaperInfo.HeadRowCount,
                layers.ME_CHTL.Key);
            sdoLine.Refresh();

            double wY = writeY;
            decimal wX = (decimal)writeX + 0;
            decimal wWidth = 0;
            int currentColumnIndex = -1;
            List<ApplianceTableColumn> columnList = this.AppTableBase.AppTableColumnContainer.Items.Where(item => item.IsOutput).ToList();

            foreach (ColumnHeaderInfo info in this.ColumnHeaderInfoList)
            {
                //テキストの表示エリアX座標の算出
                if (currentColumnIndex != info.ColumnIndex)
                {
                    ApplianceTableColumn column = columnList[info.ColumnIndex];
                    wX = (decimal)writeX + this.AppTableBase.AppTableColumnContainer.GetProrateColumnX(this.PaperInfo.PaperSizeType, (decimal)this.PaperInfo.BlockWidth, column);
                    currentColumnIndex = info.ColumnIndex;
                }


                //テキストの表示幅の算出
                if (info.ColSpan > 1)
                {
                    wWidth = 0;
                    for (int c = info.ColumnIndex; c < (info.ColumnIndex + info.ColSpan); c++)
                    {
                        ApplianceTableColumn column = columnList[c];
                        decimal colFillWidth = this.AppTableBase.AppTableColumnContainer.GetProrateColumnWidth(this.PaperInfo.PaperSizeType, (decimal)this.PaperInfo.BlockWidth, column);
                        wWidth += colFillWidth;
                    }

                    //テキストのセル結合下線
                    SdoLineShape obj2D = page.Shapes.AddLine(
                     SdoPoint.GetRoundPointValue((double)wX),
                     writeY - rowHeight * (info.RowSpan + info.RowIndex),
                     SdoPoint.GetRoundPointValue((double)(wX + wWidth)),
                     writeY - rowHeight * (info.RowSpan + info.RowIndex),
                     layers.ME_CHTL.Key);
                    obj2D.Refresh();
                }
                else
                {
                    ApplianceTableColumn column = columnList[info.ColumnIndex];
                    decimal colFillWidth = this.AppTableBase.AppTableColumnContainer.GetProrateColumnWidth(this.PaperInfo.PaperSizeType, (decimal)this.PaperInfo.BlockWidth, column);
                    wWidth = colFillWidth;
                }

                //テキスト
                if (string.IsNullOrWhiteSpace(info.HeaderName) == false)
                {
                    // Vertical centre of the cell: down RowIndex rows from the top, then half of
                    // the rows it covers.
                    double textWriteY = wY - rowHeight * info.RowIndex - (rowHeight * info.RowSpan) / 2;
                    double textHeight = DrawingTools.PointToMillimeter(this.PaperInfo.TextPoint);

                    double rowsHeight = 0;

                    // Text split on "|" is drawn as one line per part, stacked around the cell's
                    // centre.
                    var vs = info.HeaderName.Split(new[] { "|" }, StringSplitOptions.None);
                    decimal writeXtxt = wX;
                    // Integer division sets the first line above the centre, e.g. three lines
                    // start one text height up and then sit at +h, 0 and -h.
                    double writeYtxt = textWriteY + textHeight * (vs.Count() / 2);

                    if (vs.Count() <= 1)
                    {
                        rowsHeight = rowHeight * info.RowSpan;
                    }
                    else /* 複数行表示対応 */
                    {
                        // An even count moves up by half a line so the lines sit evenly around the
                        // centre, e.g. two lines end at +h/2 and -h/2.
                        writeYtxt = vs.Count() % 2 == 0 ? (writeYtxt - textHeight / 2) : writeYtxt;
                        rowsHeight = textHeight;
                    }

                    for (int i = 1; i <= vs.Count(); i++)
                    {
                        SdoTextShape obj2D = page.Shapes.AddText(
                                            SdoPoint.GetRoundPointValue((double)writeXtxt),
                                            writeYtxt,
                                           vs[i - 1],
                                           layers.ME_CHTT.Key);
                        obj2D.TextFontHeight = (float)textHeight;
                        obj2D.Width = (double)wWidth;
                        obj2D.Height = rowsHeight;
                        obj2D.PinType = SdoShapePinTypes.Left;
                        obj2D.TextNonAutoSize = true;
                        obj2D.TextShrinkToFit = true;
                        obj2D.TextVAligin = SdoTextVAlignTypes.Center;
                        obj2D.TextHAligin = SdoTextHAlignTypes.Center;
                        obj2D.Refresh();

                        writeYtxt -= textHeight;
                    }
                }

                //右側の縦線
                SdoLineShape sdo = page.Shapes.AddLine(
                    SdoPoint.GetRoundPointValue((double)(wX + wWidth)),
                    writeY - rowHeight * info.RowIndex,
                    SdoPoint.GetRoundPointValue((double)(wX + wWidth)),
                    writeY - rowHeight * (info.RowSpan + info.RowIndex),
                    layers.ME_CHTL.Key);
                sdo.Refresh();
            }

            writeY = writeY - rowHeight * this.PaperInfo.HeadRowCount;
            //一番下の線
            SdoLineShape sdoLine1 = page.Shapes.AddLine(
                writeX,
                writeY,
                writeX + this.PaperInfo.BlockWidth,
                writeY,
                layers.ME_CHTL.Key);
            sdoLine1.Refresh();
        }

        /// <summary>
        /// Always draws the row's bottom line so empty rows still show in the grid, and returns
        /// before any text when the row is null, has no values, or has only empty values. Otherwise
        /// it adds one centred text box per output column, reading the value at the same position
        /// in rowValues.
        /// </summary>
        protected void ShapeDetailsRow(SdoPage page, Layers layers, double rowHeight, double writeX, double writeY, List<Object> rowValues)
        {
            //下線
            SdoLineShape sdoLine = page.Shapes.AddLine(
                writeX,
                writeY,
                writeX + this.PaperInfo.BlockWidth,
                writeY,
                layers.ME_CHTL.Key);
            sdoLine.Refresh();

            if (rowValues == null || rowValues.Any() == false)
            {
                return;
            }
            if (rowValues.Any(value => !StringTools.IsNullOrEmpty(value)) == false)
            {
                return;
            }

            //テキストセル下段
            double downLineY = writeY;
            // halignType and colFillWidth are declared outside the loop, so a column that does not
            // set them keeps the values from the previous column.
            SdoTextHAlignTypes halignType = SdoTextHAlignTypes.Left;
            decimal colFillWidth = 0;

            List<ApplianceTableColumn> columnList = this.AppTableBase.AppTableColumnContainer.Items.Where(item => item.IsOutput).ToList();
            for (int i = 0; i < columnList.Count; i++)
            {
                ApplianceTableColumn column = columnList[i];

                decimal wX = (decimal)writeX + this.AppTableBase.AppTableColumnContainer.GetProrateColumnX(this.PaperInfo.PaperSizeType, (decimal)this.PaperInfo.BlockWidth, column);
                double cellWriteX = SdoPoint.GetRoundPointValue((double)wX);

                #region テキスト設定

                string cellValue = "";
                // Style lookup is keyed by the column's SpecItemKey, so every output column needs
                // an entry in ColumnStyleDictionary.
                AppTableBase.ColumnStyle cellStyle = this.AppTableBase.ColumnStyleDictionary[column.SpecItemKey];
                if (i < rowValues.Count)
                {
                    Object obj = rowValues[i];
                    if (obj != null)
                    {
                        if (string.IsNullOrWhiteSpace(cellStyle.Format) == false)
                        {
                            decimal tmpValue = 0;
                            // With a format set, only values that parse as decimal are shown, e.g.
                            // format N2 on "1234.5" gives 1,234.50 in an English culture; values
                            // that do not parse leave the cell empty.
                            if (decimal.TryParse(obj.ToString(), out tmpValue) == true)
                            {
                                String fmt = "{0:" + cellStyle.Format + "}";
                                cellValue = String.Format(fmt, tmpValue);
                            }
                        }
                        else
                        {
                            cellValue = obj.ToString();
                        }

                        halignType = sdoTextHAlignTypeDic[column.HorizontalAlignment];
                    }
                    else
                    {
                        // A null value is shown as the column's ReplaceNullText when one is set,
                        // always centred regardless of the column's alignment.
                        if (!string.IsNullOrEmpty(cellStyle.ReplaceNullText))
                        {
                            cellValue = cellStyle.ReplaceNullText;
                            halignType = SdoTextHAlignTypes.Center;
                        }
                    }

                    // Width is only taken for columns that have a value position in rowValues; for
                    // later columns the width carries over from the previous one.
                    colFillWidth = this.AppTableBase.AppTableColumnContainer.GetProrateColumnWidth(this.PaperInfo.PaperSizeType, (decimal)this.PaperInfo.BlockWidth, column);
                }

                SdoTextShape sdo0 = page.Shapes.AddText(
                    cellWriteX,
                    downLineY + rowHeight / 2,
                    cellValue,
                    layers.ME_CHTT.Key);
                sdo0.TextFontHeight = (float)DrawingTools.PointToMillimeter(this.PaperInfo.TextPoint);
                // TextPoint / 2 is integer division, so with TextPoint 11 each side margin is 5
                // points converted to millimetres.
                sdo0.TextMarginLeft = (float)DrawingTools.PointToMillimeter(this.PaperInfo.TextPoint / 2);
                sdo0.TextMarginRight = (float)DrawingTools.PointToMillimeter(this.PaperInfo.TextPoint / 2);
                sdo0.Width = (double)colFillWidth;
                sdo0.Height = rowHeight;
                // The text box is pinned at its left edge, centred vertically in the row.
                sdo0.PinType = SdoShapePinTypes.Left;
                sdo0.TextNonAutoSize = true;
                sdo0.TextShrinkToFit = true;
                sdo0.TextHAligin = halignType;
                sdo0.TextVAligin = SdoTextVAlignTypes.Center;
                sdo0.Refresh();

                #endregion
            }
        }

        /// <summary>
        /// Draws one footer column: each string is one left-aligned line of one row height, the
        /// first just below writeY and each next one a row lower. A null list draws nothing.
        /// </summary>
        protected void ShapeFooter(SdoPage page, Layers layers, double rowHeight, double cellWidth, double writeX, double writeY, IList<String> footerList)
        {
            if (footerList == null)
                return;

            double wX = writeX;
            double wY = writeY;
            foreach (string text in footerList)
            {
                double textWriteX = wX;
                double textWriteY = wY - rowHeight / 2;

                SdoTextShape obj2D0 = page.Shapes.AddText(
                    textWriteX,
                    textWriteY,
                    text,
                    layers.ME_CHTT.Key);
                double textHeight = DrawingTools.PointToMillimeter(this.PaperInfo.TextPoint);
                obj2D0.TextFontHeight = (float)textHeight;

                obj2D0.Width = cellWidth;
                obj2D0.Height = rowHeight;
                obj2D0.PinType = SdoShapePinTypes.Left;
                obj2D0.TextNonAutoSize = true;
                obj2D0.TextShrinkToFit = true;
                obj2D0.TextVAligin = SdoTextVAlignTypes.Center;
                obj2D0.TextHAligin = SdoTextHAlignTypes.Left;
                obj2D0.Refresh();

                wY -= rowHeight;
            }
        }

        /// <summary>
        /// Draws the column lines from the bottom of the header band down to writeY, the bottom of
        /// the last detail row. One line is drawn per output column plus one more for the null
        /// entry appended below, so n columns give n + 1 lines.
        /// </summary>
        protected void ShapeVerticalLine(SdoPage page, Layers layers, double rowHeight, double vLineY, double writeX, double writeY)
        {
            // Starting the lines HeadRowCount rows below the block top leaves the header band to
            // the lines that ShapeHeader draws for each cell.
            vLineY = vLineY - rowHeight * this.PaperInfo.HeadRowCount;

            List<ApplianceTableColumn> columnList = this.AppTableBase.AppTableColumnContainer.Items.Where(item => item.IsOutput).ToList();
            //ポジションは最後の列の次にも必要
            columnList.Add(null);

            foreach (ApplianceTableColumn column in columnList)
            {
                decimal wX = (decimal)writeX + this.AppTableBase.AppTableColumnContainer.GetProrateColumnX(this.PaperInfo.PaperSizeType, (decimal)this.PaperInfo.BlockWidth, column);
                double cellWriteX = SdoPoint.GetRoundPointValue((double)wX);

                SdoLineShape sdoTopLine = page.Shapes.AddLine(
                    cellWriteX,
                    vLineY,
                    cellWriteX,
                    writeY,
                    layers.ME_CHTL.Key);
                sdoTopLine.Refresh();
            }
        }
        #endregion CAD描画用
    }
}
