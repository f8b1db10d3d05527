/*
 * Shows the correction settings of the active air-conditioning system as a grid with at most one
 * editable row. The view model owns an AcSelectionSystemGrid. The grid builds its row list lazily
 * from Project.Current.AcContainer.ActiveSystem and maps each column index to an AcSelectionSystem
 * property name and display format in InitDic. AcSelectionSystem wraps the system's Correction
 * object: it reads through null-tolerant accessors and writes straight into that object.
 * AcSelectionSystemGridCellView locks each value column whose direct-input flag column is off.
 * Grid redraws call back into the view model's OnBindReset.
 */
using System.Collections.Generic;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 系統グリッドのViewModel
    /// </summary>
    internal class AcSelectionSystemGridViewModel : ViewModelBase
    {
        /// <summary>
        /// 系統グリッド
        /// </summary>
        public AcSelectionSystemGridViewModel()
        {
            // The grid receives this view model so that its Redraw and RedrawRow overrides can
            // call OnBindReset on it.
            this.AcSystemGrid = new AcSelectionSystemGrid(this);
        }

        /// <summary>
        /// 系統グリッド
        /// </summary>
        public AcSelectionSystemGrid AcSystemGrid { get; private set; }

        /// <summary>
        /// 更新を通知
        /// </summary>
        public override void Update()
        {
            // Update is forwarded to the grid's own Update.
            this.AcSystemGrid.Update();
        }

        /// <summary>
        /// 系統グリッド
        /// </summary>
        public class AcSelectionSystemGrid : AbstractGrid<AcSelectionSystem>
        {
            /// <summary>
            /// Back-reference to the owning view model. Only the redraw overrides use it.
            /// </summary>
            private readonly AcSelectionSystemGridViewModel vm;

            /// <summary>
            /// 空調機器セレクションの系統グリッドの初期化を行います。
            /// </summary>
            /// <param name="vm">ビューモデル</param>
            public AcSelectionSystemGrid(AcSelectionSystemGridViewModel vm)
            {
                this.vm = vm;
                // The cell view keeps this grid so it can look up a row's item by index when
                // deciding locks.
                this.CellView = new AcSelectionSystemGridCellView(this);
            }

            /// <summary>
            /// 行データを返します。
            /// </summary>
            public override IList<AcSelectionSystem> RowItems
            {
                get
                {
                    // The row list is built once and cached in rowItemList. Later reads return the
                    // same list until rowItemList is set back to null.
                    if (this.rowItemList == null)
                    {
                        var rowItems = new List<AcSelectionSystem>();
                        AcSystem acSystem = Project.Current.AcContainer.ActiveSystem;
                        // With no active system the list is empty. Otherwise it holds exactly one
                        // row wrapping the active system, so the grid never has more than one row.
                        if (acSystem != null)
                        {
                            rowItems.Add(new AcSelectionSystem(acSystem));
                        }

                        this.rowItemList = rowItems;
                    }

                    return this.rowItemList;
                }
            }

            /// <summary>
            /// 全ての再描画
            /// </summary>
            public override void Redraw()
            {
                // The base redraw runs first, then the view model is told to reset its bindings.
                base.Redraw();
                this.vm.OnBindReset();
            }

            /// <summary>
            /// 行の再描画
            /// </summary>
            public override void RedrawRow()
            {
                // Same order as Redraw: the base row redraw, then the binding reset.
                base.RedrawRow();
                this.vm.OnBindReset();
            }

            /// <summary>
            /// 列情報辞書の初期化
            /// </summary>
            protected override void InitDic()
            {
                // Keys are column indexes assigned by pre-increment, so the order of the Add calls
                // fixes the column order. OutdoorPipeLength is column 0 and IndoorTempHeating is
                // column 13. The column numbers tested in AcSelectionSystemGridCellView.IsLocked
                // and the order of AcSelectionSystemCols follow this sequence, so reordering here
                // shifts which cells lock. Numeric columns get a format string; the boolean flag
                // columns get none.
                IDictionary<int, GridValueColInfo> dic = GridColInfo.Dictionary;
                var rowType = typeof(AcSelectionSystem);

                // Starting at -1 makes the first ++i produce key 0.
                int i = -1;
                dic.Add(++i, new GridValueColInfo("OutdoorPipeLength", rowType, "##0.00"));
                dic.Add(++i, new GridValueColInfo("IsOutdoorHeightDifferenceDirectInput", rowType));
                dic.Add(++i, new GridValueColInfo("OutdoorPipeHeightDifference", rowType, "#0.00"));
                dic.Add(++i, new GridValueColInfo("IsPipeCoefficientDirectInput", rowType));
                dic.Add(++i, new GridValueColInfo("OutdoorPipeCooling", rowType, "#0.000"));
                dic.Add(++i, new GridValueColInfo("OutdoorPipeHeating", rowType, "#0.000"));
                dic.Add(++i, new GridValueColInfo("OutdoorAgeCoefficient", rowType, "0.00"));
                dic.Add(++i, new GridValueColInfo("OutdoorCapacityCompensationsCoefficient", rowType, "0.00"));
                dic.Add(++i, new GridValueColInfo("IsOutdoorTempCoefficientDirectInput", rowType));
                dic.Add(++i, new GridValueColInfo("OutdoorTempCooling", rowType, "#0.00"));
                dic.Add(++i, new GridValueColInfo("OutdoorTempHeating", rowType, "#0.00"));
                dic.Add(++i, new GridValueColInfo("IsIndoorTempCoefficientDirectInput", rowType));
                dic.Add(++i, new GridValueColInfo("IndoorTempCooling", rowType, "#0.00"));
                dic.Add(++i, new GridValueColInfo("IndoorTempHeating", rowType, "#0.00"));
            }

            /// <summary>
            /// 列情報
            /// </summary>
            public enum AcSelectionSystemCols
            {
                /// <summary>
                /// 屋外機相当配管長
                /// </summary>
                相当配管長,

                /// <summary>
                /// 高低差直接入力フラグ
                /// </summary>
                高低差_直接入力,

                /// <summary>
                /// 屋外機高低差
                /// </summary>
                高低差,

                /// <summary>
                /// 配管長・高低差補正係数（直接入力）
                /// </summary>
                相当配管長高低差_補正係数_直接入力,

                /// <summary>
                /// 配管長・高低差補正係数（冷房）
                /// </summary>
                相当配管長高低差_補正係数_冷房,

                /// <summary>
                /// 配管長・高低差補正係数（暖房）
                /// </summary>
                相当配管長高低差_補正係数_暖房,

                /// <summary>
                /// 経年係数
                /// </summary>
                経年係数,

                /// <summary>
                /// 能力補償係数
                /// </summary>
                能力補償係数,

                /// <summary>
                /// 屋外温度補正係数（直接入力）
                /// </summary>
                屋外温度補正係数_直接入力,

                /// <summary>
                /// 屋外温度補正係数（冷房）
                /// </summary>
                屋外温度補正係数_冷房,

                /// <summary>
                /// 屋外温度補正係数（暖房）
                /// </summary>
                屋外温度補正係数_暖房,

                /// <summary>
                /// 屋内温度補正係数（直接入力）
                /// </summary>
                室内温度補正係数_直接入力,

                /// <summary>
                /// 屋内温度補正係数（冷房）
                /// </summary>
                室内温度補正係数_冷房,

                /// <summary>
                /// 屋内温度補正係数（暖房）
                /// </summary>
                室内温度補正係数_暖房,
            }
        }

        /// <summary>
        /// 空調機器セレクションの系統情報クラス
        /// </summary>
        public class AcSelectionSystem
        {
            /// <summary>
            /// The correction object is captured once at construction. Every property of this row
            /// then goes through this reference, not through system.Correction.
            /// </summary>
            private readonly AcSystemCorrection correction;
            private readonly AcSystem system;

            /// <summary>
            /// 空調機器セレクションの系統情報の初期化を行います。
            /// </summary>
            /// <param name="system">系統情報</param>
            public AcSelectionSystem(AcSystem system)
            {
                this.system = system;
                // Getters tolerate a null correction, returning null for values and false for
                // flags. Setters write to it without a check.
                this.correction = system.Correction;
            }

            /// <summary>
            /// 屋外機相当配管長を取得または設定します。
            /// </summary>
            public decimal? OutdoorPipeLength
            {
                get
                {
                    // The null-conditional read yields null when the system has no correction, so
                    // the cell shows empty.
                    return this.correction?.OutdoorPipeLength;
                }

                set
                {
                    // Edits are written to the object taken from system.Correction, so a grid edit
                    // changes that object directly.
                    this.correction.OutdoorPipeLength = value;
                }
            }

            /// <summary>
            /// 屋外機高低差の強制入力を取得または設定します。
            /// </summary>
            public bool IsOutdoorHeightDifferenceDirectInput
            {
                get
                {
                    // Without a correction the flag reads false, which keeps column 2 locked in
                    // IsLocked.
                    bool result = this.correction != null
                        && this.correction.IsOutdoorHeightDifferenceDirectInput;
                    return result;
                }

                set
                {
                    this.correction.IsOutdoorHeightDifferenceDirectInput = value;
                }
            }

            /// <summary>
            /// 屋外機高低差を取得または設定します。
            /// </summary>
            public decimal? OutdoorPipeHeightDifference
            {
                get
                {
                    return this.correction?.OutdoorHeightDifference;
                }

                set
                {
                    this.correction.OutdoorHeightDifference = value;
                }
            }

            /// <summary>
            /// 屋外機配管長・高低差補正係数強制入力を取得または設定します。
            /// </summary>
            public bool IsPipeCoefficientDirectInput
            {
                get
                {
                    // Reads false without a correction, locking columns 4 and 5.
                    bool result = this.correction != null
                        && this.correction.IsPipeCoefficientDirectInput;
                    return result;
                }

                set
                {
                    this.correction.IsPipeCoefficientDirectInput = value;
                }
            }

            /// <summary>
            /// 屋外機配管長補正係数（冷房）を取得または設定します。
            /// </summary>
            public decimal? OutdoorPipeCooling
            {
                get
                {
                    return this.correction?.OutdoorPipeCooling;
                }

                set
                {
                    this.correction.OutdoorPipeCooling = value;
                }
            }

            /// <summary>
            /// 屋外機配管長補正係数（暖房）を取得または設定します。
            /// </summary>
            public decimal? OutdoorPipeHeating
            {
                get
                {
                    return this.correction?.OutdoorPipeHeating;
                }

                set
                {
                    this.correction.OutdoorPipeHeating = value;
                }
            }

            /// <summary>
            /// 屋外機経年補正係数を取得または設定します。
            /// </summary>
            public decimal? OutdoorAgeCoefficient
            {
                get
                {
                    return this.correction?.OutdoorAgeCoefficient;
                }

                set
                {
                    this.correction.OutdoorAgeCoefficient = value;
                }
            }

            /// <summary>
            /// 屋外機能力補償係数を取得または設定します。
            /// </summary>
            public decimal? OutdoorCapacityCompensationsCoefficient
            {
                get
                {
                    return this.correction?.OutdoorCapacityCompensationsCoefficient;
                }

                set
                {
                    this.correction.OutdoorCapacityCompensationsCoefficient = value;
                }
            }

            /// <summary>
            /// 屋外温度補正係数強制入力を取得または設定します。
            /// </summary>
            public bool IsOutdoorTempCoefficientDirectInput
            {
                get
                {
                    // Reads false without a correction, locking columns 9 and 10.
                    bool result = this.correction != null
                        && this.correction.IsOutdoorTempCoefficientDirectInput;
                    return result;
                }

                set
                {
                    this.correction.IsOutdoorTempCoefficientDirectInput = value;
                }
            }

            /// <summary>
            /// 屋外温度補正係数（冷房）を取得または設定します。
            /// </summary>
            public decimal? OutdoorTempCooling
            {
                get
                {
                    return this.correction?.OutdoorTempCooling;
                }

                set
                {
                    this.correction.OutdoorTempCooling = value;
                }
            }

            /// <summary>
            /// 屋外温度補正係数（暖房）を取得または設定します。
            /// </summary>
            public decimal? OutdoorTempHeating
            {
                get
                {
                    return this.correction?.OutdoorTempHeating;
                }

                set
                {
                    this.correction.OutdoorTempHeating = value;
                }
            }

            /// <summary>
            /// 屋内温度補正係数強制入力を取得または設定します。
            /// </summary>
            public bool IsIndoorTempCoefficientDirectInput
            {
                get
                {
                    // Reads false without a correction, locking columns 11's dependents, columns
                    // 12 and 13.
                    bool result = this.correction != null
                        && this.correction.IsIndoorTempCoefficientDirectInput;
                    return result;
                }

                set
                {
                    this.correction.IsIndoorTempCoefficientDirectInput = value;
                }
            }

            /// <summary>
            /// 屋内温度補正係数（冷房）を取得または設定します。
            /// </summary>
            public decimal? IndoorTempCooling
            {
                get
                {
                    return this.correction?.IndoorTempCooling;
                }

                set
                {
                    this.correction.IndoorTempCooling = value;
                }
            }

            /// <summary>
            /// 屋内温度補正係数（暖房）を取得または設定します。
            /// </summary>
            public decimal? IndoorTempHeating
            {
                get
                {
                    return this.correction?.IndoorTempHeating;
                }

                set
                {
                    this.correction.IndoorTempHeating = value;
                }
            }

            /// <summary>
            /// 文字列表現
            /// </summary>
            /// <returns>自身の文字列表現</returns>
            public override string ToString()
            {
                // The row's text is the wrapped system's text.
                return this.system?.ToString();
            }
        }

        /// <summary>
        /// 系統グリッドのセル表示判定
        /// </summary>
        public class AcSelectionSystemGridCellView : ICellView
        {
            /// <summary>
            /// The grid whose row items are checked when deciding locks.
            /// </summary>
            private readonly AcSelectionSystemGrid viewModelGrid;

            /// <summary>
            /// 系統グリッドのセル表示判定の初期化を行います。
            /// </summary>
            /// <param name="viewModelGrid">系統グリッド</param>
            public AcSelectionSystemGridCellView(AcSelectionSystemGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// 選択不可判定
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                // The base grid supplies the row's item. A row with no item gets null, so no lock
                // is set.
                AcSelectionSystem item = this.viewModelGrid.GetRowItem(row);
                if (item == null)
                {
                    return null;
                }

                // Column 2 (OutdoorPipeHeightDifference) is editable only while its flag in column
                // 1 is on.
                if (col == 2
                    && !item.IsOutdoorHeightDifferenceDirectInput)
                {
                    return true;
                }

                // Columns 4 and 5, the pipe coefficients for cooling and heating, follow the flag
                // in column 3.
                if ((col == 4 || col == 5)
                    && !item.IsPipeCoefficientDirectInput)
                {
                    return true;
                }

                // Columns 9 and 10, the outdoor temperature coefficients, follow the flag in
                // column 8.
                if ((col == 9 || col == 10)
                    && !item.IsOutdoorTempCoefficientDirectInput)
                {
                    return true;
                }

                // Columns 12 and 13, the indoor temperature coefficients, follow the flag in
                // column 11. Example: with IsIndoorTempCoefficientDirectInput false, column 12
                // returns true (locked), while column 11 itself falls through to null.
                if ((col == 12 || col == 13)
                    && !item.IsIndoorTempCoefficientDirectInput)
                {
                    return true;
                }

                // Every other column, the flag columns included, returns null rather than false,
                // so this method sets no lock for them.
                return null;
            }

            /// <summary>
            /// 表示判定
            /// </summary>
            public bool IsValueVisible(int row, int col)
            {
                // No cell value is ever hidden.
                return true;
            }
        }
    }
}
