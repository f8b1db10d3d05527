/*
 * Backs the single-row grid where the project-wide duct resistance defaults are edited:
 * straight-pipe resistance, default local rate, five opening resistance columns, ten element
 * resistance columns, a correction coefficient and a default rounding.
 * ResistanceDefineAbstractGrid binds each ItemCols ordinal to a ResistanceDefineRowItem property
 * through InitDic. ResistanceDefineGridColumnVisibility hides opening and element columns beyond
 * the entries in Project.Current.VContainer.DuctResistanceDefine, and ResistanceDefineGridCellView
 * decides locking. Each edit goes straight into that shared define object, and most setters then
 * recalculate every VDuctResistance in the project so the result grid follows.
 */
using System;
using System.Collections.Generic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Command;
using System.Windows.Input;
using System.Linq;
using System.Collections;
using BelnedexFw.Common;

namespace Belnedex.Seacd.ViewModel
{ 
    public partial class VDuctResistanceViewModel
    {
        #region 簡易ダクト抵抗定義グリッド
        /// <summary>
        /// Grid over a single ResistanceDefineRowItem; vm is kept only so Redraw and RedrawRow can
        /// ask the dialog to rebind after the base redraw.
        /// </summary>
        public class ResistanceDefineAbstractGrid : AbstractGrid<ResistanceDefineRowItem>
        {
            private readonly VDuctResistanceViewModel vm;
            /// <summary>
            /// Decides which opening and element columns show; GetColumnsIsVisible and therefore
            /// MoveCursor consult it.
            /// </summary>
            private readonly IColumnVisibility columnVisivility;

            /// <summary>
            /// Ordinals are the grid column indices: 換気口1_抵抗 to 換気口5_抵抗 are 2 to 6, 部材01_抵抗 to
            /// 部材10_抵抗 are 7 to 16, 補正係数 is 17 and デフォルト丸め is 18. The range checks in
            /// GetColumnHeader, IsVisible and IsLocked depend on these blocks staying contiguous
            /// and in this order.
            /// </summary>
            public enum ItemCols
            {
                直管抵抗,
                デフォルト局部比率,
                換気口1_抵抗,
                換気口2_抵抗,
                換気口3_抵抗,
                換気口4_抵抗,
                換気口5_抵抗,
                部材01_抵抗,
                部材02_抵抗,
                部材03_抵抗,
                部材04_抵抗,
                部材05_抵抗,
                部材06_抵抗,
                部材07_抵抗,
                部材08_抵抗,
                部材09_抵抗,
                部材10_抵抗,
                補正係数,
                デフォルト丸め,
            }

            /// <summary>
            /// 簡易ダクト抵抗定義のモデルを初期化します
            /// </summary>
            /// <param name="vm">静圧抵抗値変更ダイアログビューモデル</param>
            public ResistanceDefineAbstractGrid(VDuctResistanceViewModel vm)
            {
                this.vm = vm;
                // The cell view keeps a reference back to this grid so it can look up row items by
                // index.
                this.CellView = new ResistanceDefineGridCellView(this);
                this.columnVisivility = new ResistanceDefineGridColumnVisibility();
            }

            public override IList<ResistanceDefineRowItem> RowItems
            {
                get
                {
                    // Built lazily on first read, and the list built here holds exactly one row,
                    // because every column edits the one project-level define.
                    if (rowItemList == null)
                    {

                        // The row captures Project.Current.VContainer.DuctResistanceDefine in its
                        // constructor, so it edits whichever define object was current when this
                        // list was built.
                        ResistanceDefineRowItem resistanceDefineRowItem = new ResistanceDefineRowItem();

                        this.rowItemList = new List<ResistanceDefineRowItem>() { resistanceDefineRowItem };

                    }
                    return rowItemList;
                }
            }

            public bool GetColumnsIsVisible(int col)
            {
                return this.columnVisivility.IsVisible(col);
            }

            public string GetColumnHeader(int row, int col)
            {
                if (row == (int)HeaderType.DataColNameHeader)
                {
                    // Header text comes only from the DataColNameHeader row and only for opening
                    // and element columns; every other row or column gives null.
                    if (col >= (int)ItemCols.換気口1_抵抗 && col <= (int)ItemCols.換気口5_抵抗)
                    {
                        // Example: col 4 (換気口3_抵抗) gives index 2, and the header is the Key of
                        // that opening entry, or null when GetOpeningResistance returns no entry.
                        int index = col - (int)ItemCols.換気口1_抵抗;

                        return Project.Current.VContainer.DuctResistanceDefine.GetOpeningResistance(index)?.Key;
                    }
                    else if (col >= (int)ItemCols.部材01_抵抗 && col <= (int)ItemCols.部材10_抵抗)
                    {
                        // Element columns start at 7, so col 9 (部材03_抵抗) reads element entry index
                        // 2.
                        int index = col - (int)ItemCols.部材01_抵抗;

                        return Project.Current.VContainer.DuctResistanceDefine.GetElementResistance(index)?.Key;
                    }
                }

                return null;
            }

            public void MoveCursor()
            {
                // The active column is kept unless it points at a column that the entry counts
                // currently hide.
                int col = this.ActiveColumn;
                if (this.GetColumnsIsVisible(col))
                {
                    return;
                }

                // Walks left from the hidden column to the nearest visible one. Example: with
                // three element entries, an active column of 16 (部材10_抵抗) steps past 15 down to 10
                // and stops at 9 (部材03_抵抗). Column 0 is always visible here, so the walk finds a
                // target whenever col is not negative.
                for (int idxcol = col; idxcol >= 0; idxcol--)
                {
                    if (this.GetColumnsIsVisible(idxcol))
                    {
                        col = idxcol;
                        break;
                    }
                }

                this.ActiveColumn = col;
            }

            public override void Redraw()
            {
                base.Redraw();

                // 再描画してやらないと列が移動しない
                vm.OnBindReset();
            }

            /// <summary>
            /// Same sequence as Redraw: the base row redraw is followed by a full rebind of the
            /// dialog.
            /// </summary>
            public override void RedrawRow()
            {
                base.RedrawRow();

                // 再描画してやらないと列が移動しない
                vm.OnBindReset();
            }

            /// <summary>
            /// 列情報初期化
            /// </summary>
            protected override void InitDic()
            {
                //項目名から、自動でHeader値を取得する。
                IDictionary<int, GridValueColInfo> dic = this.GridColInfo.Dictionary;
                // Each entry ties a column index to a ResistanceDefineRowItem property name and a
                // display format; 補正係数 uses "0.0" so a leading digit always shows, and デフォルト丸め
                // uses "##0" because DefaultRound is stored as a whole number from 0 to 999.
                Type ResistanceDefineType = typeof(ResistanceDefineRowItem);

                // 直管抵抗
                dic.Add((int)ItemCols.直管抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.Straight), ResistanceDefineType, "#0.0"));
                // デフォルト局部比率
                dic.Add((int)ItemCols.デフォルト局部比率, new GridValueColInfo(nameof(ResistanceDefineRowItem.DefaultLocalRate), ResistanceDefineType, "##0.0"));
                // 換気口1_抵抗
                dic.Add((int)ItemCols.換気口1_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.OpeningResistance1), ResistanceDefineType, "##0.0"));
                // 換気口2_抵抗
                dic.Add((int)ItemCols.換気口2_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.OpeningResistance2), ResistanceDefineType, "##0.0"));
                // 換気口3_抵抗
                dic.Add((int)ItemCols.換気口3_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.OpeningResistance3), ResistanceDefineType, "##0.0"));
                // 換気口4_抵抗
                dic.Add((int)ItemCols.換気口4_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.OpeningResistance4), ResistanceDefineType, "##0.0"));
                // 換気口5_抵抗
                dic.Add((int)ItemCols.換気口5_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.OpeningResistance5), ResistanceDefineType, "##0.0"));
                // 部材01_抵抗
                dic.Add((int)ItemCols.部材01_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.ElementResistance01), ResistanceDefineType, "##0.0"));
                // 部材02_抵抗
                dic.Add((int)ItemCols.部材02_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.ElementResistance02), ResistanceDefineType, "##0.0"));
                // 部材03_抵抗
                dic.Add((int)ItemCols.部材03_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.ElementResistance03), ResistanceDefineType, "##0.0"));
                // 部材04_抵抗
                dic.Add((int)ItemCols.部材04_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.ElementResistance04), ResistanceDefineType, "##0.0"));
                // 部材05_抵抗
                dic.Add((int)ItemCols.部材05_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.ElementResistance05), ResistanceDefineType, "##0.0"));
                // 部材06_抵抗
                dic.Add((int)ItemCols.部材06_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.ElementResistance06), ResistanceDefineType, "##0.0"));
                // 部材07_抵抗
                dic.Add((int)ItemCols.部材07_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.ElementResistance07), ResistanceDefineType, "##0.0"));
                // 部材08_抵抗
                dic.Add((int)ItemCols.部材08_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.ElementResistance08), ResistanceDefineType, "##0.0"));
                // 部材09_抵抗
                dic.Add((int)ItemCols.部材09_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.ElementResistance09), ResistanceDefineType, "##0.0"));
                // 部材10_抵抗
                dic.Add((int)ItemCols.部材10_抵抗, new GridValueColInfo(nameof(ResistanceDefineRowItem.ElementResistance10), ResistanceDefineType, "##0.0"));
                // 補正係数
                dic.Add((int)ItemCols.補正係数, new GridValueColInfo(nameof(ResistanceDefineRowItem.CorrectCoefficient), ResistanceDefineType, "0.0"));
                // デフォルト丸め
                dic.Add((int)ItemCols.デフォルト丸め, new GridValueColInfo(nameof(ResistanceDefineRowItem.DefaultRound), ResistanceDefineType, "##0"));
            }
        #endregion 静圧抵抗値定義グリッド
        }

        #region 簡易ダクト抵抗定義グリッド列の表示非表示

        /// <summary>
        /// 簡易ダクト抵抗値定義グリッド列の表示非表示
        /// </summary>
        public class ResistanceDefineGridColumnVisibility : IColumnVisibility
        {

            public ResistanceDefineGridColumnVisibility()
            {

            }

            /// <summary>
            /// 指定した列が表示か非表示か
            /// </summary>
            /// <param name="col">列</param>
            /// <returns>指定した列が表示か非表示か</returns>
            public bool IsVisible(int col)
            {
                // Opening column visibility follows the entry count: with OpeningResistances.Count
                // of 3, 換気口1_抵抗 to 換気口3_抵抗 (indices 0 to 2) show while 換気口4_抵抗 and 換気口5_抵抗 hide. A
                // count above five still yields only the five columns.
                if(col >= (int)ResistanceDefineAbstractGrid.ItemCols.換気口1_抵抗 && col <= (int)ResistanceDefineAbstractGrid.ItemCols.換気口5_抵抗)
                {
                    int index = col - (int)ResistanceDefineAbstractGrid.ItemCols.換気口1_抵抗;
                    return index < Project.Current.VContainer.DuctResistanceDefine.OpeningResistances.Count;
                }
                else if(col >= (int)ResistanceDefineAbstractGrid.ItemCols.部材01_抵抗 && col <= (int)ResistanceDefineAbstractGrid.ItemCols.部材10_抵抗)
                {
                    // Element columns use ElementResistances.Count the same way; all other columns
                    // are always visible.
                    int index = col - (int)ResistanceDefineAbstractGrid.ItemCols.部材01_抵抗;
                    return index < Project.Current.VContainer.DuctResistanceDefine.ElementResistances.Count;
                }

                return true;
            }
        }
        #endregion 簡易ダクト抵抗定義グリッド列の表示非表示

        #region グリッドのセルビュー簡易ダクト抵抗定義グリッド静圧抵抗値定義グリッドのセルの出力V 非活性判定
        /// <summary>
        /// 簡易ダクト抵抗定義グリッドのセルビュー
        /// </summary>
        public class ResistanceDefineGridCellView : ICellView
        {
            /// <summary>
            /// 簡易ダクト抵抗定義グリッドのビューモデル
            /// </summary>
            private readonly ResistanceDefineAbstractGrid viewModelGrid;

            /// <summary>
            /// 簡易ダクト抵抗定義グリッドのセルビューのインスタンスを作成します
            /// </summary>
            /// <param name="viewModelGrid"></param>
            public ResistanceDefineGridCellView(ResistanceDefineAbstractGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// リストのセルを入力出来ないようにするかどうか
            /// </summary>
            /// <param name="row">行index</param>
            /// <param name="col">列index</param>
            /// <returns>入力不可にするか</returns>
            public bool? IsLocked(int row, int col)
            {
                //プラグイン処理 
                var result = new bool?(false);
                // A plugin gets first say: the args array carries this view, the cell and a
                // default of false in slot 3, and when CallCanExecute returns false the value in
                // slot 3, possibly replaced by the plugin, is returned without applying the rules
                // below.
                object[] plugInArgs = new object[] { this, row, col, result };
                if (!PluginManager.Current.CallCanExecute(System.Reflection.MethodBase.GetCurrentMethod(), plugInArgs))
                {
                    return (bool?)plugInArgs[3];
                }

                // Element resistance columns are always locked in this grid once the plugin lets
                // the check through; every other column gets null rather than false.
                if (col >= (int)ResistanceDefineAbstractGrid.ItemCols.部材01_抵抗 && col <= (int)ResistanceDefineAbstractGrid.ItemCols.部材10_抵抗)
                {
                    // 部材01_抵抗 ~ 部材10_抵抗
                    return true;
                }

                return null;
            }

            /// <summary>
            /// セルが描画できる状態かどうか
            /// </summary>
            /// <param name="row">行番号 0からの連番</param>
            /// <param name="col">列番号 0からの連番</param>
            /// <returns>値を取得できるならtrue、取得できないならfalse</returns>
            public bool IsValueVisible(int row, int col)
            {
                // Only a missing row hides values; every column of an existing row is shown.
                ResistanceDefineRowItem ResistanceDefineRowItem = this.viewModelGrid.GetRowItem(row);

                if (ResistanceDefineRowItem == null)
                {
                    return false;
                }

                return true;
            }

        }
        #endregion グリッドリストのコンボボックスのセルビュー静圧抵抗値定義グリッドのセルの出力V 非活性判定

    #region クラス

    /// <summary>
    /// 簡易ダクト抵抗定義グリッドアイテムのクラス
    /// </summary>
    public class ResistanceDefineRowItem
    {
        public ResistanceDefineRowItem()
        {
            // Bound once here; all later reads and writes of this row go through this same define
            // instance.
            this.Define = Project.Current.VContainer.DuctResistanceDefine;
        }

        public VDuctResistanceDefine Define { get; }

        /// <summary>
        /// 直管抵抗
        /// </summary>
        public decimal? Straight
        {
            get => Define.Straight;
            set
            {
                // Equal values return early, skipping the project-wide recalculation.
                if (this.Define.Straight == value)
                {
                    return;
                }
                this.Define.Straight = value;
                // Define is passed into every VDuctResistance's recalculation, so all of them are
                // redone after this change.
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// デフォルト局部比率
        /// </summary>
        public decimal? DefaultLocalRate
        {
            get => Define.DefaultLocalRate;
            set
            {
                // Only stored, with no recalculation; ResistanceRowItem.IsDuct copies this value
                // into a row's LocalResistanceRate when the duct is switched on.
                this.Define.DefaultLocalRate = value;
            }
        }

        /// <summary>
        /// 開口抵抗値1 (換気口1_抵抗)
        /// </summary>
        public decimal? OpeningResistance1
        {
            // Reads entry index 0 of the define's opening resistances; null when
            // GetOpeningResistance returns nothing. The other opening properties use indices 1 to
            // 4 the same way.
            get => Define.GetOpeningResistance(0)?.Value;
            set
            {
                // Compares through the getter, so writing null to a slot whose getter already
                // yields null changes nothing and triggers no recalculation.
                if (this.OpeningResistance1 == value)
                {
                    return;
                }
                this.Define.SetOpeningResistance(0, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 開口抵抗値2 (換気口2_抵抗)
        /// </summary>
        public decimal? OpeningResistance2
        {
            get => Define.GetOpeningResistance(1)?.Value;
            set
            {
                if (this.OpeningResistance2 == value)
                {
                    return;
                }
                this.Define.SetOpeningResistance(1, value);
                this.ReCalcAllStaticPressure();
            }
        }
        /// <summary>
        /// 開口抵抗値3 (換気口3_抵抗)
        /// </summary>
        public decimal? OpeningResistance3
        {
            get => Define.GetOpeningResistance(2)?.Value;
            set
            {
                if (this.OpeningResistance3 == value)
                {
                    return;
                }
                this.Define.SetOpeningResistance(2, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 開口抵抗値4 (換気口4_抵抗)
        /// </summary>
        public decimal? OpeningResistance4
        {
            get => Define.GetOpeningResistance(3)?.Value;
            set
            {
                if (this.OpeningResistance4 == value)
                {
                    return;
                }
                this.Define.SetOpeningResistance(3, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 開口抵抗値5 (換気口5_抵抗)
        /// </summary>
        public decimal? OpeningResistance5
        {
            get => Define.GetOpeningResistance(4)?.Value;
            set
            {
                if (this.OpeningResistance5 == value)
                {
                    return;
                }
                this.Define.SetOpeningResistance(4, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 部材抵抗1 (部材01_抵抗)
        /// </summary>
        public decimal? ElementResistance01
        {
            // Element slots follow the same pattern with GetElementResistance and
            // SetElementResistance, indices 0 to 9; ResistanceDefineGridCellView.IsLocked reports
            // these columns as locked.
            get => Define.GetElementResistance(0)?.Value;
            set
            {
                if (this.ElementResistance01 == value)
                {
                    return;
                }
                this.Define.SetElementResistance(0, value);
                this.ReCalcAllStaticPressure();
            }
        }
        /// <summary>
        /// 部材抵抗2 (部材02_抵抗)
        /// </summary>
        public decimal? ElementResistance02
        {
            get => Define.GetElementResistance(1)?.Value;
            set
            {
                if (this.ElementResistance02 == value)
                {
                    return;
                }
                this.Define.SetElementResistance(1, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 部材抵抗3 (部材03_抵抗)
        /// </summary>
        public decimal? ElementResistance03
        {
            get => Define.GetElementResistance(2)?.Value;
            set
            {
                if (this.ElementResistance03 == value)
                {
                    return;
                }
                this.Define.SetElementResistance(2, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 部材抵抗4 (部材04_抵抗)
        /// </summary>
        public decimal? ElementResistance04
        {
            get => Define.GetElementResistance(3)?.Value;
            set
            {
                if (this.ElementResistance04 == value)
                {
                    return;
                }
                this.Define.SetElementResistance(3, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 部材抵抗5 (部材05_抵抗)
        /// </summary>
        public decimal? ElementResistance05
        {
            get => Define.GetElementResistance(4)?.Value;
            set
            {
                if (this.ElementResistance05 == value)
                {
                    return;
                }
                this.Define.SetElementResistance(4, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 部材抵抗6 (部材06_抵抗)
        /// </summary>
        public decimal? ElementResistance06
        {
            get => Define.GetElementResistance(5)?.Value;
            set
            {
                if (this.ElementResistance06 == value)
                {
                    return;
                }
                this.Define.SetElementResistance(5, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 部材抵抗7 (部材07_抵抗)
        /// </summary>
        public decimal? ElementResistance07
        {
            get => Define.GetElementResistance(6)?.Value;
            set
            {
                if (this.ElementResistance07 == value)
                {
                    return;
                }
                this.Define.SetElementResistance(6, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 部材抵抗8 (部材08_抵抗)
        /// </summary>
        public decimal? ElementResistance08
        {
            get => Define.GetElementResistance(7)?.Value;
            set
            {
                if (this.ElementResistance08 == value)
                {
                    return;
                }
                this.Define.SetElementResistance(7, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 部材抵抗9 (部材09_抵抗)
        /// </summary>
        public decimal? ElementResistance09
        {
            get => Define.GetElementResistance(8)?.Value;
            set
            {
                if (this.ElementResistance09 == value)
                {
                    return;
                }
                this.Define.SetElementResistance(8, value);
                this.ReCalcAllStaticPressure();
            }
        }
        /// <summary>
        /// 部材抵抗10 (部材10_抵抗)
        /// </summary>
        public decimal? ElementResistance10
        {
            get => Define.GetElementResistance(9)?.Value;
            set
            {
                if (this.ElementResistance10 == value)
                {
                    return;
                }
                this.Define.SetElementResistance(9, value);
                this.ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// 補正係数
        /// </summary>
        public decimal? CorrectCoefficient
        {
            get => Define.CorrectCoefficient;
            set
            {
                // Same early return and project-wide recalculation as Straight.
                if (this.Define.CorrectCoefficient == value)
                {
                    return;
                }
                this.Define.CorrectCoefficient = value;
                ReCalcAllStaticPressure();
            }
        }

        /// <summary>
        /// デフォルト丸め
        /// </summary>
        [GridComboBoxCloseConfirm]
        public decimal? DefaultRound
        {
            get => Define.DefaultRound;
            set
            {
                // Normalises input to a whole number within 0 to 999 before storing: 1500.4
                // becomes 999 and -3.2 becomes 0, while null passes through and clears the
                // default.
                decimal? result = null;

                if (value != null)
                {
                    result = MathUtilities.RoundDown(value.Value, 0);
                    result = Math.Min(result.Value, 999m);
                    result = Math.Max(result.Value, 0);
                }

                // The comparison uses the normalised value, so any input that normalises to the
                // stored value changes nothing.
                if (this.Define.DefaultRound == result)
                {
                    return;
                }

                // No recalculation follows; ResistanceRowItem.IsDirectInput copies this default
                // into a row's Round when direct input is switched off.
                this.Define.DefaultRound = result;
            }
        }


        /// <summary>
        /// 静圧抵抗値グリッドを再計算する
        /// </summary>
        private void ReCalcAllStaticPressure()
        {
            // Recalculates every VDuctResistance in the project, not just the rows in the result
            // grid's current filter, each against its own VSystem and this row's Define.
            foreach (var item in Project.Current.VContainer.DuctResistances)
            {
                // データを取得
                var vSystem = Project.Current.VContainer.Systems.TryItem(item.VSystemUid);

                // Resistances whose VSystemUid does not resolve to a system are skipped without
                // error.
                if (vSystem != null)
                {
                    item.ReCalcDuctResistance(vSystem, this.Define);
                }
            }                      
        }
    }
    #endregion 簡易ダクト抵抗定義グリッド定義アイテム
    }
}
