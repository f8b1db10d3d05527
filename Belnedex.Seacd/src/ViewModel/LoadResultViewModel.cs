/*
 * Shows each room's heat-load results and the project's room load margins in two grids, which
 * Update refreshes together. The margin grid has one row whose setters write straight into the
 * current project's properties and make the project recalculate. The load grid's rows wrap each
 * room and read its load value afresh on every property access. The load grid's columns are built
 * from property names in a fixed order. Fixed column numbers into that order let the view find,
 * for each time-based group, the column of the hour with the largest value.
 */
using System.Collections.Generic;
using System.Linq;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 負荷確認（室ごとの熱負荷計算結果と、室負荷の補正係数）の作業画面の ViewModel
    /// </summary>
    public class LoadResultViewModel : ViewModelBase
    {
        public LoadResultViewModel()
        {
            SHCorrectionCoefGrid = new SHLoadCorrectionCoefGrid();
            LoadGrid = new LoadResultGrid();
        }

        /// <summary>室負荷の補正係数の表（1行）</summary>
        public AbstractGrid<SHLoadCorrectionCoef> SHCorrectionCoefGrid { get; }

        /// <summary>室ごとの負荷の表</summary>
        public LoadResultGrid LoadGrid { get; }

        public override void Update()
        {
            SHCorrectionCoefGrid.Update();
            LoadGrid.Update();
        }

        /// <summary>
        /// 室負荷の補正係数（余裕率）。変えると案件の負荷を計算し直す。
        /// </summary>
        public class SHLoadCorrectionCoef
        {
            /// <summary>
            /// Read through Project.Current on every access, so the row always edits the open
            /// project's coefficients and needs a project to be open.
            /// </summary>
            private static RoomSHLoadCorrectionCoef Coef => Project.Current.Properties.RoomSHLoadCorrectionCoef;

            public decimal? CoolingMargin
            {
                get => Coef.CoolingMargin;
                set
                {
                    Coef.CoolingMargin = value;
                    // Every change to a margin recalculates the current project at once, so each
                    // edited cell triggers one Project.Current.Update.
                    Project.Current.Update();
                }
            }

            public decimal? HeatingMargin
            {
                get => Coef.HeatingMargin;
                set
                {
                    Coef.HeatingMargin = value;
                    Project.Current.Update();
                }
            }
        }

        /// <summary>
        /// 室の負荷の行（時刻別の値は 9・12・14・16 時）
        /// </summary>
        public class LoadResult
        {
            public LoadResult(Room room)
            {
                Room = room;
            }

            public Room Room { get; }

            /// <summary>選定モードの負荷 (簡易選定モード_熱負荷ではローカル空調用室熱負荷計算結果)</summary>
            private ILoadValue Load => Room.GetLoadValue();

            public string FloorName => Room.Floor?.Name;
            public string RoomName => Room.Name;
            public decimal? Area => Room.Area;

            /// <summary>
            /// Each value is null when the room has no load or the time series is missing. Load
            /// calls GetLoadValue again on every read, so the grid shows whatever the room holds at
            /// that moment.
            /// </summary>
            public decimal? IndoorCoolingSH9 => Load?.IndoorCoolingSHTime?.Value9;
            public decimal? IndoorCoolingSH12 => Load?.IndoorCoolingSHTime?.Value12;
            public decimal? IndoorCoolingSH14 => Load?.IndoorCoolingSHTime?.Value14;
            public decimal? IndoorCoolingSH16 => Load?.IndoorCoolingSHTime?.Value16;
            public decimal? IndoorCoolingLH9 => Load?.IndoorCoolingLHTime?.Value9;
            public decimal? IndoorCoolingLH12 => Load?.IndoorCoolingLHTime?.Value12;
            public decimal? IndoorCoolingLH14 => Load?.IndoorCoolingLHTime?.Value14;
            public decimal? IndoorCoolingLH16 => Load?.IndoorCoolingLHTime?.Value16;
            public decimal? IndoorHeating => Load?.IndoorHeating;

            public decimal? OutdoorAirCoolingSH9 => Load?.OutdoorAirCoolingSHTime?.Value9;
            public decimal? OutdoorAirCoolingSH12 => Load?.OutdoorAirCoolingSHTime?.Value12;
            public decimal? OutdoorAirCoolingSH14 => Load?.OutdoorAirCoolingSHTime?.Value14;
            public decimal? OutdoorAirCoolingSH16 => Load?.OutdoorAirCoolingSHTime?.Value16;
            public decimal? OutdoorAirCoolingLH9 => Load?.OutdoorAirCoolingLHTime?.Value9;
            public decimal? OutdoorAirCoolingLH12 => Load?.OutdoorAirCoolingLHTime?.Value12;
            public decimal? OutdoorAirCoolingLH14 => Load?.OutdoorAirCoolingLHTime?.Value14;
            public decimal? OutdoorAirCoolingLH16 => Load?.OutdoorAirCoolingLHTime?.Value16;
            public decimal? OutdoorAirCooling9 => Load?.OutdoorAirCoolingTime?.Value9;
            public decimal? OutdoorAirCooling12 => Load?.OutdoorAirCoolingTime?.Value12;
            public decimal? OutdoorAirCooling14 => Load?.OutdoorAirCoolingTime?.Value14;
            public decimal? OutdoorAirCooling16 => Load?.OutdoorAirCoolingTime?.Value16;
            public decimal? OutdoorAirHeating => Load?.OutdoorAirHeating;

            public decimal? TotalCoolingSH9 => Load?.TotalCoolingSHTime?.Value9;
            public decimal? TotalCoolingSH12 => Load?.TotalCoolingSHTime?.Value12;
            public decimal? TotalCoolingSH14 => Load?.TotalCoolingSHTime?.Value14;
            public decimal? TotalCoolingSH16 => Load?.TotalCoolingSHTime?.Value16;
            public decimal? TotalCoolingLH9 => Load?.TotalCoolingLHTime?.Value9;
            public decimal? TotalCoolingLH12 => Load?.TotalCoolingLHTime?.Value12;
            public decimal? TotalCoolingLH14 => Load?.TotalCoolingLHTime?.Value14;
            public decimal? TotalCoolingLH16 => Load?.TotalCoolingLHTime?.Value16;
            public decimal? TotalCooling9 => Load?.TotalCoolingTime?.Value9;
            public decimal? TotalCooling12 => Load?.TotalCoolingTime?.Value12;
            public decimal? TotalCooling14 => Load?.TotalCoolingTime?.Value14;
            public decimal? TotalCooling16 => Load?.TotalCoolingTime?.Value16;
            public decimal? TotalHeating => Load?.TotalHeating;

            /// <summary>
            /// Per-area values exist only when the load is a RoomLoad; any other ILoadValue gives
            /// null.
            /// </summary>
            public decimal? SimpleUnitCooling => (Load as RoomLoad)?.SimpleUnitCooling;
            public decimal? SimpleUnitHeating => (Load as RoomLoad)?.SimpleUnitHeating;
        }

        private class SHLoadCorrectionCoefGrid : AbstractGrid<SHLoadCorrectionCoef>
        {
            /// <summary>
            /// A single row, created on the first read and reused from rowItemList after that.
            /// </summary>
            public override IList<SHLoadCorrectionCoef> RowItems =>
                rowItemList ?? (rowItemList = new List<SHLoadCorrectionCoef> { new SHLoadCorrectionCoef() });

            protected override void InitDic()
            {
                // The cooling margin is in column 0 and the heating margin in column 1. Both are
                // shown with two decimals and take the same two limits, 0 and 9.99.
                GridColInfo.Dictionary[0] = new GridValueColInfo(nameof(SHLoadCorrectionCoef.CoolingMargin), typeof(SHLoadCorrectionCoef), "0.00", 0m, 9.99m);
                GridColInfo.Dictionary[1] = new GridValueColInfo(nameof(SHLoadCorrectionCoef.HeatingMargin), typeof(SHLoadCorrectionCoef), "0.00", 0m, 9.99m);
            }
        }

        /// <summary>
        /// 室ごとの負荷の表。列は 階・室名・面積、室内（顕熱4時刻・潜熱4時刻・暖房）、外気（顕熱・潜熱・全熱の各4時刻・暖房）、
        /// 合計（顕熱・潜熱・全熱の各4時刻・暖房）、単位面積あたり（冷房・暖房）。計算結果なのですべて読み取り専用。
        /// </summary>
        public class LoadResultGrid : AbstractGrid<LoadResult>
        {
            /// <summary>
            /// These are the first columns of the time-based groups, and each group spans four
            /// columns for 9, 12, 14 and 16 o'clock. They must match the order InitDic builds: 3
            /// fixed columns, indoor SH 3-6, LH 7-10, heating 11, outdoor SH 12-15, LH 16-19, total
            /// 20-23, heating 24, total SH 25-28, LH 29-32, total 33-36, total heating 37, then
            /// per-area 38 and 39.
            /// </summary>
            private const int IndoorSHCol = 3;
            private const int IndoorLHCol = 7;
            private const int OutdoorSHCol = 12;
            private const int OutdoorLHCol = 16;
            private const int OutdoorCol = 20;
            private const int TotalSHCol = 25;
            private const int TotalLHCol = 29;
            private const int TotalCol = 33;

            public LoadResultGrid()
            {
                // Every cell is locked, because the values are calculation results.
                CellView = new ReadOnlyCellView();
            }

            /// <summary>
            /// One row per room in RoomContainer order, created on the first read and cached in
            /// rowItemList; without an open project the list is empty.
            /// </summary>
            public override IList<LoadResult> RowItems =>
                rowItemList ?? (rowItemList = Project.IsCurrent
                    ? Project.Current.RoomContainer.Items.Select(room => new LoadResult(room)).ToList()
                    : new List<LoadResult>());

            protected override void InitDic()
            {
                var names = new List<string> { nameof(LoadResult.FloorName), nameof(LoadResult.RoomName), nameof(LoadResult.Area) };
                // The group strings are joined with the hour suffixes to form LoadResult property
                // names such as IndoorCoolingSH9. nameof does not check them, so they must match
                // the property names exactly.
                foreach (string group in new[] { "IndoorCoolingSH", "IndoorCoolingLH" })
                {
                    names.AddRange(TimeNames(group));
                }
                names.Add(nameof(LoadResult.IndoorHeating));
                foreach (string group in new[] { "OutdoorAirCoolingSH", "OutdoorAirCoolingLH", "OutdoorAirCooling" })
                {
                    names.AddRange(TimeNames(group));
                }
                names.Add(nameof(LoadResult.OutdoorAirHeating));
                foreach (string group in new[] { "TotalCoolingSH", "TotalCoolingLH", "TotalCooling" })
                {
                    names.AddRange(TimeNames(group));
                }
                names.Add(nameof(LoadResult.TotalHeating));
                names.Add(nameof(LoadResult.SimpleUnitCooling));
                names.Add(nameof(LoadResult.SimpleUnitHeating));
                // There are 40 names in all. Columns 0 and 1, the floor and room names, get no
                // number format, and every other column, area included, uses the
                // thousands-separated integer format.
                for (int col = 0; col < names.Count; col++)
                {
                    GridColInfo.Dictionary[col] = new GridValueColInfo(names[col], typeof(LoadResult), col < 2 ? null : "#,##0");
                }
            }

            private static IEnumerable<string> TimeNames(string group)
            {
                // The suffix order sets the column order inside each group and the offsets that
                // MaxTimeCol adds.
                return new[] { group + "9", group + "12", group + "14", group + "16" };
            }

            /// <summary>列を表示するか（すべて表示する）</summary>
            public bool GetColumnsIsVisible(int col)
            {
                return true;
            }

            /// <summary>アクティブセルを表示している列に移します。</summary>
            public void MoveCursor()
            {
                // The adapter answers true for every column, so the cursor can be placed on any
                // column.
                MoveCursor(new AllColumnsVisible(this));
            }

            /// <summary>
            /// Each getter pairs a group's first column with the matching time series of the room's
            /// load.
            /// </summary>
            public int? GetIndoorMaxSHLoadTimeValueCol(int row) => MaxTimeCol(row, IndoorSHCol, load => load.IndoorCoolingSHTime);
            public int? GetIndoorMaxLHLoadTimeValueCol(int row) => MaxTimeCol(row, IndoorLHCol, load => load.IndoorCoolingLHTime);
            public int? GetOutdoorMaxSHLoadTimeValueCol(int row) => MaxTimeCol(row, OutdoorSHCol, load => load.OutdoorAirCoolingSHTime);
            public int? GetOutdoorMaxLHLoadTimeValueCol(int row) => MaxTimeCol(row, OutdoorLHCol, load => load.OutdoorAirCoolingLHTime);
            public int? GetOutdoorMaxLoadTimeValueCol(int row) => MaxTimeCol(row, OutdoorCol, load => load.OutdoorAirCoolingTime);
            public int? GetTotalMaxSHLoadTimeValueCol(int row) => MaxTimeCol(row, TotalSHCol, load => load.TotalCoolingSHTime);
            public int? GetTotalMaxLHLoadTimeValueCol(int row) => MaxTimeCol(row, TotalLHCol, load => load.TotalCoolingLHTime);
            public int? GetTotalMaxLoadTimeValueCol(int row) => MaxTimeCol(row, TotalCol, load => load.TotalCoolingTime);

            /// <summary>単位面積あたりの負荷は時刻別でないので、最大時刻の列はない。</summary>
            public int? GetUnitMaxLoadTimeValueCol(int row) => null;

            /// <summary>
            /// 時刻別の値のうち最大の時刻の列（値がなければ null）
            /// </summary>
            private int? MaxTimeCol(int row, int firstCol, System.Func<ILoadValue, LoadTimeValue> selector)
            {
                // A null row item, a room with no load, or a series whose MaxValue is null each
                // give null.
                ILoadValue load = GetRowItem(row)?.Room.GetLoadValue();
                LoadTimeValue values = load == null ? null : selector(load);
                if (values?.MaxValue == null)
                {
                    return null;
                }
                // The hour with the largest value becomes an offset from the group's first column.
                // This is right only while MaxTimeType's integer values run 0 to 3 in the order 9,
                // 12, 14, 16. For example, first column 3 and a MaxTimeType of 2 give column 5,
                // IndoorCoolingSH14.
                return firstCol + (int)values.MaxTimeType;
            }

            private class AllColumnsVisible : IColumnVisibility
            {
                private readonly LoadResultGrid grid;

                public AllColumnsVisible(LoadResultGrid grid)
                {
                    this.grid = grid;
                }

                public bool IsVisible(int col) => grid.GetColumnsIsVisible(col);
            }

            private class ReadOnlyCellView : ICellView
            {
                /// <summary>
                /// Every cell reports as locked, and its value is shown.
                /// </summary>
                public bool? IsLocked(int row, int col) => true;

                public bool IsValueVisible(int row, int col) => true;
            }
        }
    }
}
