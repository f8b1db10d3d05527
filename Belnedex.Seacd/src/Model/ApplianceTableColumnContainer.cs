/*
 * Keeps an ordered list of table columns, looked up by Uid, and lays out the columns marked for
 * output across an area width so that each column's X and width are in proportion to its width for
 * a paper size. Column data comes from a user JSON file (UpdateUserJson, SaveUserJson). LoadData
 * falls back to a sheet of an embedded Excel workbook (LoadDefaultData) when the JSON step leaves
 * no items. UpdateDefault refreshes existing columns from a default container and then inserts any
 * default columns this list lacks, each at its position in the default list.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.Model
{
    public class ApplianceTableColumnContainer : EntityContainer<DoRecordUidList<ApplianceTableColumn>, ApplianceTableColumn>
    {
        public ApplianceTableColumnContainer()
        {
            this.Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        public bool IsOutputContains()
        {
            return this.Items.Any(item => item.IsOutput);
        }

        /// <summary>
        /// Passing null as exitItem means no item matches, so the widths of all output columns are
        /// added up.
        /// </summary>
        public decimal GetOutputTotalColumnWidth(PaperSizeTypes paperSizeType)
        {
            return this.GetOutputTotalColumnWidth(paperSizeType, null);
        }

        /// <summary>
        /// Walks Items in order, adding the widths of output columns, and stops as soon as it
        /// reaches exitItem, so the result is the total width of the output columns before it.
        /// Example: output widths 10, 20, 30 with exitItem the third column gives 30. An exitItem
        /// that is not in the list never matches, so every output column counts.
        /// </summary>
        public decimal GetOutputTotalColumnWidth(PaperSizeTypes paperSizeType, ApplianceTableColumn exitItem)
        {
            decimal result = 0;
            foreach (var item in this.Items)
            {
                if (item == exitItem)
                {
                    break;
                }

                if (item.IsOutput)
                {
                    result += item.GetWidth(paperSizeType);
                }
            }

            return result;
        }

        /// <summary>
        /// 列の幅を按分した出力用Xを取得
        /// </summary>
        public decimal GetProrateColumnX(PaperSizeTypes paperSizeType, decimal areaWidth, ApplianceTableColumn columnItem)
        {
            // The column's X is areaWidth times the share of the total output width that lies
            // before it. Example: widths 10, 20, 30 and areaWidth 600 give the third column 600 ×
            // 30 / 60 = 300. If no column is output, the total is 0 and decimal division throws
            // DivideByZeroException.
            decimal totalWidth = this.GetOutputTotalColumnWidth(paperSizeType);
            decimal currentXWidth = this.GetOutputTotalColumnWidth(paperSizeType, columnItem);
            decimal currentX = areaWidth * currentXWidth / totalWidth;
            return currentX;
        }

        /// <summary>
        /// 列の幅を按分した出力用Widthを取得
        /// </summary>
        public decimal GetProrateColumnWidth(PaperSizeTypes paperSizeType, decimal areaWidth, ApplianceTableColumn columnItem)
        {
            decimal totalWidth = this.GetOutputTotalColumnWidth(paperSizeType);
            // The column's own width scaled to the area: 600 × 30 / 60 = 300 for the example
            // above. IsOutput is not checked for columnItem itself.
            decimal result = areaWidth * columnItem.GetWidth(paperSizeType) / totalWidth;
            return result;
        }

        /// <summary>
        /// Order matters: columns already present take the default values first, and only after
        /// that are the missing default columns added, always marked for output.
        /// </summary>
        public void UpdateDefault(ApplianceTableColumnContainer defaultContainer)
        {
            // デフォルトの値で参照しているものを更新する
            foreach (var item in this.Items)
            {
                if (defaultContainer.Items.Contains(item.Uid))
                {
                    item.UpdateDefault(defaultContainer.Items[item.Uid]);
                }
            }

            // デフォルトの値で足りないものを追加する
            this.MargeDefaultItems(defaultContainer, true);
        }

        /// <summary>
        /// Missing default columns are gathered under their index in the default list and then
        /// inserted in ascending index order. Because of this order, each earlier insert moves the
        /// list so that later ones land at their default position. Example: the default list is A,
        /// B, C and this list holds only B. A goes in at 0, giving A, B, and then C goes in at 2,
        /// giving A, B, C.
        /// </summary>
        public void MargeDefaultItems(ApplianceTableColumnContainer defaultContainer, bool isOutput)
        {
            // デフォルトの値で足りないものを追加する
            var appendItems = new Dictionary<int, ApplianceTableColumn>();
            foreach (var defaultItem in defaultContainer.Items)
            {
                if (!this.Items.Contains(defaultItem.Uid))
                {
                    // A new column carries only the Uid and the default values, with IsOutput set
                    // by the caller, so no user settings are copied.
                    var item = new ApplianceTableColumn()
                    {
                        Uid = defaultItem.Uid
                    };
                    item.UpdateDefault(defaultItem);
                    item.IsOutput = isOutput;
                    appendItems[defaultContainer.Items.IndexOf(defaultItem)] = item;
                }
            }

            foreach (var appendItem in appendItems.OrderBy(item => item.Key))
            {
                this.Items.Insert(appendItem.Key, appendItem.Value);
            }
        }

        /// <summary>
        /// Items are replaced only when the file exists and deserializes. A missing file or any
        /// read or parse error leaves the current items as they were.
        /// </summary>
        public void UpdateUserJson(string filePath)
        {
            ApplianceTableColumnContainer container = null;
            try
            {
                // load
                if (File.Exists(filePath))
                {
                    container = ApplianceTableColumnContainer.DeserializeJsonFile<ApplianceTableColumnContainer>(filePath);
                }
            }
            catch
            {
                // failed
            }

            if (container != null)
            {
                // Clearing and refilling the existing list keeps the same Items collection instead
                // of swapping in the loaded one.
                this.Items.Clear();
                this.Items.AddRange(container.Items);
            }
        }

        /// <summary>
        /// Writes the items as UTF-8 JSON. Any write error is swallowed, so the caller gets no sign
        /// of failure.
        /// </summary>
        public void SaveUserJson(string filePath)
        {
            try
            {
                // save
                File.WriteAllText(filePath, this.SerializeJson(), Encoding.UTF8);
            }
            catch
            {
                // failed
            }
        }

        /// <summary>
        /// The embedded defaults are used whenever the user file gave no items: it is missing, it
        /// cannot be read, or it holds an empty list.
        /// </summary>
        public void LoadData(string generalDirPath, string fileName, string defaultDataEmbeddedResourceName, string tableName)
        {
            var filePath = Path.Combine(generalDirPath, fileName);
            this.UpdateUserJson(filePath);

            if (this.Items.Count == 0)
            {
                this.LoadDefaultData(defaultDataEmbeddedResourceName, tableName);
            }
        }

        public void LoadDefaultData(string defaultDataEmbeddedResourceName, string tableName)
        {
            // The list is cleared first, so if the resource stream is null the container ends up
            // empty.
            this.Items.Clear();

            var defaultStream = ResourceTools.GetEmbeddedResourceStream(defaultDataEmbeddedResourceName);
            var defaultItems = ApplianceTableColumnContainer.LoadExcelData(defaultStream, tableName);
            if (defaultItems != null)
            {
                this.Items.AddRange(defaultItems);
            }
        }

        /// <summary>
        /// Returns null for a null stream. Errors while loading the workbook or reading the sheet
        /// are rethrown to the caller.
        /// </summary>
        private static EntityCollection<ApplianceTableColumn> LoadExcelData(Stream stream, string tableName)
        {
            EntityCollection<ApplianceTableColumn> result = null;
            if (stream != null)
            {
                try
                {
                    var excelBook = new C1.WPF.Excel.C1XLBook();
                    excelBook.Load(stream, true);
                    result = ExcelDBTools.LoadSheet<EntityCollection<ApplianceTableColumn>, ApplianceTableColumn>(excelBook, "", tableName, ApplianceTableColumn.FromRowInfo, null);
                }
                catch
                {
                    // failed
                    throw;
                }
            }

            return result;
        }
    }
}
