/*
 * Maps grid cells onto properties of row objects so that a grid can read and write them by row and
 * column index. AbstractGridBase holds the cursor and selection state, and its cell operations do
 * nothing by default. AbstractGrid<TItem> turns a row index into an item through RowItems and a
 * column index into a GridValueColInfo through GridColumnInfo, then gets or sets the property by
 * reflection. Subclasses supply RowItems and InitDic, and the constructor calls InitDic to fill
 * the column dictionary. Marker attributes placed on item properties change how SetItemValue
 * writes values.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections.Generic;
using System.Windows;

namespace Belnedex.Seacd.ViewModel
{
    public class GridValueColInfo
    {
        /// <summary>
        /// Reflection data is resolved only when propName is not blank and objectType is given, and
        /// propName must then name a public property of objectType; otherwise PropertyInfo,
        /// CustomAttributes and DefaultValue stay null.
        /// </summary>
        public GridValueColInfo(string propName, Type objectType, string format = null, decimal? minValue = null, decimal? maxValue = null)
        {
            this.PropName = propName;
            this.Format = format;
            this.MinValue = minValue;
            this.MaxValue = maxValue;
            if (!string.IsNullOrWhiteSpace(propName) && objectType != null)
            {
                var pi = objectType.GetProperty(propName);
                this.PropertyInfo = pi;
                this.CustomAttributes = pi.CustomAttributes;
                // The default value comes from the property's declared type, so a column over an
                // int property and one over an int? property can get different defaults.
                this.DefaultValue = GridValueTools.GetDefalut(pi.PropertyType);
            }
        }

        public string PropName { get; private set; }
        public PropertyInfo PropertyInfo { get; private set; }
        public IEnumerable<CustomAttributeData> CustomAttributes { get; private set; }
        public object DefaultValue { get; private set; }
        public string Format { get; private set; }
        public decimal? MinValue { get; private set; }
        public decimal? MaxValue { get; private set; }

        public override string ToString()
        {
            return this.PropName;
        }
    }

    /// <summary>
    /// プロパティに値がコピーされるときはXmlのdeep copyで行われるよう宣言する属性
    /// </summary>
    public class GridDragFillTypeCopyAttribute : Attribute
    {
        public GridDragFillTypeCopyAttribute()
        {
        }
    }

    /// <summary>
    /// DB上は値ありとしてレベルは繰り返しの値がある場合に勝手に補うのでNullに設定できないようにします
    /// </summary>
    public class GridUndeleteValueAttribute : Attribute
    {
        public GridUndeleteValueAttribute()
        {
        }
    }

    /// <summary>
    /// A marker with no data, like the two attributes above; only its presence on a property can
    /// matter.
    /// </summary>
    public class GridComboBoxCloseConfirmAttribute : Attribute
    {
        public GridComboBoxCloseConfirmAttribute()
        {
        }
    }

    /// <summary>
    /// 表編集を行う基本クラス
    /// 表編集モデルにて、編集アクションや編集用情報を分離し、
    /// それにより表の編集モデルのコードの共通化も実現しています。
    /// </summary>
    public abstract class AbstractGridBase
    {
        /// <summary>
        /// A new grid starts with the cursor on cell (0,0) and with empty row and column
        /// selections.
        /// </summary>
        public AbstractGridBase()
        {
            this.ActiveRow = 0;
            this.ActiveColumn = 0;
            this.SelectedRows = new List<int>();
            this.SelectedColumns = new List<int>();
        }

        public virtual int ActiveRow { get; set; }
        public virtual int ActiveColumn { get; set; }
        public IList<int> SelectedRows { get; set; }
        public IList<int> SelectedColumns { get; set; }
        public ICellView CellView { get; set; }
        public IEditRows Insert { get; set; }
        public IEditRows Delete { get; set; }

        /// <summary>
        /// 指定したセルのDB値を取得
        /// </summary>
        public virtual Object GetItemValue(int row, int col)
        {
            return null;
        }

        /// <summary>
        /// 指定したセルに値を設定
        /// </summary>
        /// <returns>true：値を変更した</returns>
        public virtual bool SetItemValue(int row, int col, Object value)
        {
            return false;
        }

        /// <summary>
        /// 指定したセルに値の設定が可能かを確認
        /// </summary>
        public virtual bool CanSetItemValue(int row, int col, Object value)
        {
            return true;
        }

        /// <summary>
        /// 指定したセルの削除が可能かを確認
        /// </summary>
        public virtual bool CanClearItemValue(int row, int col)
        {
            return true;
        }

        /// <summary>
        /// 指定したセルの削除決定の警告を出すか確認
        /// </summary>
        public virtual MessageBoxResult WhetherClearItemValue(int row, int col, Object value)
        {
            // The base implementation returns None for every cell, whatever the value.
            return MessageBoxResult.None;
        }

        /// <summary>
        /// カーソル位置を移動（左側に移動）
        /// </summary>
        /// <param name="columnVisivility">移動位置の可視確認インターフェイス</param>
        /// <remarks>カーソル位置が非表示の列にある場合、左側に移動</remarks>
        public void MoveCursor(IColumnVisibility columnVisivility)
        {
            // If the active column is hidden, the loop scans left from it down to column 0 and
            // takes the first visible column. Example: active 5, columns 5 and 4 hidden, 3 visible
            // gives 3. If no column from 0 to 5 is visible, the active column stays 5.
            int cell = this.ActiveColumn;
            if (!columnVisivility.IsVisible(cell))
            {
                for (var col = cell; col >= 0; col--)
                {
                    if (columnVisivility.IsVisible(col))
                    {
                        cell = col;
                        break;
                    }
                }
            }
            this.ActiveColumn = cell;
        }

        public const string UpdateGridRow = "gridRow";
        public const string UpdateGridColumn = "gridColumn";

        /// <summary>
        /// 表データ全体が変更されたとき、再描画を行います。
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// 表データ全体が変更されていないとき、再描画を行います。
        /// </summary>
        public virtual void Redraw()
        {
            // Redraw and RedrawRow both fall back to a full Update, so a subclass that overrides
            // only Update gets both redraw paths.
            this.Update();
        }

        /// <summary>
        /// 行入れ替え時に行が再描画を行います。
        /// </summary>
        public virtual void RedrawRow()
        {
            this.Update();
        }
    }

    public abstract class AbstractGrid<TItem>: AbstractGridBase where TItem : class
    {
        /// <summary>
        /// Update sets this to null; this class never reads it, so how it is refilled depends on
        /// the RowItems implementation.
        /// </summary>
        protected IList<TItem> rowItemList;
        public abstract IList<TItem> RowItems { get; }

        protected abstract void InitDic();

        /// <summary>
        /// InitDic is called only after GridColInfo and CellView exist, so it can fill
        /// GridColInfo.Dictionary. It runs before the subclass constructor body, so subclass fields
        /// that are set in that body are not yet assigned.
        /// </summary>
        public AbstractGrid() : base()
        {
            this.GridColInfo = new GridColumnInfo();
            this.CellView = new CommonGridCellView();
            this.InitDic();
        }

        public GridColumnInfo GridColInfo { get; set; }

        /// <summary>
        /// While Model.Project.IsCurrent is false this returns -1. RowItemExists then fails for row
        /// 0 and above, so GetRowItem yields null and RowItems is not touched.
        /// </summary>
        public virtual int RowCount
        {
            get
            {
                // しばらくは読み込んでないので、とりあえず回避
                if (!Model.Project.IsCurrent)
                {
                    return -1;
                }

                return this.RowItems.Count;
            }
        }

        /// <summary>
        /// 指定したセルのDB値を取得
        /// </summary>
        public override Object GetItemValue(int row, int col)
        {
            // Returns null when the row has no item; otherwise reads the column's property from
            // that item.
            Object value = null;
            var ri = this.GetRowItem(row);
            if (ri != null)
            {
                PropertyInfo pi = this.GridColInfo.GetPropertyInfo(col);
                value = pi.GetValue(ri);
            }
            return value;
        }

        /// <summary>
        /// 指定したセルに値を設定
        /// </summary>
        /// <returns>true：値を変更した</returns>
        public override bool SetItemValue(int row, int col, object value)
        {
            bool isEdit = false;

            PropertyInfo pi = this.GridColInfo.GetPropertyInfo(col);
            if (pi.CanWrite)
            {
                // The incoming value is first converted to the property type, so equality checks
                // and writes use the converted value.
                value = GridValueTools.CastValue(value, pi.PropertyType);

                // A null value is written only when the column's property lacks
                // GridUndeleteValueAttribute; on such a column, clearing leaves the old value and
                // returns false.
                if (value != null || !this.GridColInfo.HasPropertyCustomAttribute<GridUndeleteValueAttribute>(col))
                {
                    var ri = this.GetRowItem(row);
                    var oldValue = pi.GetValue(ri);

                    if (typeof(Nullable<bool>) == pi.PropertyType)
                    {
                        if (value != oldValue)
                        {
                            pi.SetValue(ri, value);
                            isEdit = true;
                        }
                    }
                    else
                    {
                        // A write happens only when the value differs from the current one, so the
                        // method returns true only for a real change.
                        if (!GridValueTools.ValueEquals(value, oldValue))
                        {
                            pi.SetValue(ri, value);
                            isEdit = true;
                        }
                    }
                }
            }

            return isEdit;
        }

        /// <summary>
        /// 行データの存在を確認
        /// </summary>
        public virtual bool RowItemExists(int row)
        {
            // Only the upper bound is checked. Example: with RowCount 3, rows 0 to 2 exist and row
            // 3 does not.
            return row < this.RowCount;
        }

        /// <summary>
        /// 行データを取得
        /// </summary>
        public virtual TItem GetRowItem(int row)
        {
            if (!this.RowItemExists(row))
            {
                // Because TItem is a reference type, this is null.
                return default(TItem);
            }
            return this.RowItems[row];
        }

        /// <summary>
        /// 表データ全体が変更されたとき、再描画を行います。
        /// </summary>
        public override void Update()
        {
            // Drops the cached list so the next access can rebuild it; the base Update is empty,
            // so it is not called.
            this.rowItemList = null;
        }

        /// <summary>
        /// Holds each column's metadata, keyed by column index. The subclass fills Dictionary in
        /// InitDic, and every getter here reads from the same lookup.
        /// </summary>
        public class GridColumnInfo
        {
            public GridColumnInfo()
            {
                this.Dictionary = new Dictionary<int, GridValueColInfo>();
                // One shared fallback instance serves every column index that is missing from the
                // dictionary.
                this.nullColInfo = new NullGridValueColInfo();
            }

            public IDictionary<int, GridValueColInfo> Dictionary { get; private set; }

            private GridValueColInfo nullColInfo;

            /// <summary>
            /// A missing column returns the fallback instead of throwing KeyNotFoundException, so
            /// its PropertyInfo, Format, MinValue, MaxValue and DefaultValue come back null.
            /// </summary>
            private GridValueColInfo GetGridValueColInfo(int col)
            {
                var result = this.nullColInfo;
                if (this.Dictionary.ContainsKey(col))
                {
                    result = this.Dictionary[col];
                }
                return result;
            }

            public PropertyInfo GetPropertyInfo(int col)
            {
                var info = this.GetGridValueColInfo(col);
                return info.PropertyInfo;
            }

            public bool HasPropertyCustomAttribute<TAttribute>(int col)
                where TAttribute : Attribute
            {
                var info = this.GetGridValueColInfo(col);
                // The attribute type must match exactly, so an attribute derived from TAttribute
                // does not count.
                return info.CustomAttributes.Any(item => item.AttributeType == typeof(TAttribute));
            }

            public object GetDefalutValue(int col)
            {
                var info = this.GetGridValueColInfo(col);
                return info.DefaultValue;
            }

            public string GetFormat(int col)
            {
                var info = this.GetGridValueColInfo(col);
                return info.Format;
            }

            public decimal? GetMinValue(int col)
            {
                var info = this.GetGridValueColInfo(col);
                return info.MinValue;
            }

            public decimal? GetMaxValue(int col)
            {
                var info = this.GetGridValueColInfo(col);
                return info.MaxValue;
            }

            /// <summary>
            /// All arguments are null, so the base constructor skips reflection and every property
            /// stays null.
            /// </summary>
            private class NullGridValueColInfo : GridValueColInfo
            {
                public NullGridValueColInfo()
                    : base (null, null, null, null, null)
                {
                }
            }
        }

        /// <summary>
        /// Default cell view: IsLocked returns null and IsValueVisible returns true for every cell,
        /// whatever the row and column.
        /// </summary>
        public class CommonGridCellView : ICellView
        {
            public bool? IsLocked(int row, int col)
            {
                return null;
            }

            public bool IsValueVisible(int row, int col)
            {
                return true;
            }
        }
    }
}
