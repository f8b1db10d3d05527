/*
 * View model for the building-overview screen. Its properties read and write the current project's
 * BuildingInfo directly, so edits take effect at once. The floor-count setters check the range and
 * the ground-plus-underground total, warn through the messenger, and always request a binding
 * reset. Choosing an outdoor-condition location stores a deep copy of the master entry. Two
 * single-row grids wrap the project's outdoor and indoor conditions, and their row setters
 * recalculate the derived air properties whenever a dry-bulb temperature or humidity changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 建物概要（案件名・階数・延べ面積と、設計用屋外条件・屋内条件）の作業画面の ViewModel
    /// </summary>
    public class BuildingInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// 空調系統すべてに機器の選び直しを求めます（次の Project.Update で選定条件・補正値から機器を選び直します）。
        /// </summary>
        /// <param name="project">案件</param>
        public static void SetIsApplianceSelection(Project project)
        {
            // The null-conditionals and the empty fallback make this do nothing when there is no
            // project, container or system list.
            foreach (var system in project?.AcContainer?.Systems ?? Enumerable.Empty<AcSystem>())
            {
                system.IsApplianceSelection = true;
            }
        }

        public BuildingInfoViewModel()
        {
            // The grids keep this view model and read BuildingInfo through it whenever their rows
            // are built.
            OutdoorConditionGrid = new OutdoorGrid(this);
            IndoorConditionGrid = new IndoorGrid(this);
        }

        /// <summary>案件の建物概要</summary>
        public BuildingInfo BuildingInfo => Project.Current.BuildingInfo;

        public string Subject
        {
            get => BuildingInfo.Subject;
            set => BuildingInfo.Subject = value;
        }

        public string Name
        {
            get => BuildingInfo.Name;
            set => BuildingInfo.Name = value;
        }

        public string Address
        {
            get => BuildingInfo.Address;
            set => BuildingInfo.Address = value;
        }

        public string BuildingUses
        {
            get => BuildingInfo.BuildingUses;
            set => BuildingInfo.BuildingUses = value;
        }

        public decimal? TotalFloorSpace
        {
            get => BuildingInfo.TotalFloorSpace;
            set => BuildingInfo.TotalFloorSpace = value;
        }

        public string Remark
        {
            get => BuildingInfo.Remark;
            set => BuildingInfo.Remark = value;
        }

        /// <summary>地上階数（0～上限。地上と地下の合計は1以上）</summary>
        public int? GroundFloorCount
        {
            get => BuildingInfo.GroundFloorCount;
            set
            {
                // Ground and underground floors are checked together, so the pair always totals at
                // least 1.
                if (CanSetFloorCount(value, UndergroundFloorCount, ModelConstants.MaxGroundFloorCount, MessageConstants.建物概要_階数設定_地上階上限, true))
                {
                    BuildingInfo.GroundFloorCount = value;
                }
                // The binding reset runs even when the value is rejected, so the input box shows
                // the stored value again instead of the rejected entry.
                OnBindReset();
            }
        }

        /// <summary>地下階数（0～上限。地上と地下の合計は1以上）</summary>
        public int? UndergroundFloorCount
        {
            get => BuildingInfo.UndergroundFloorCount;
            set
            {
                if (CanSetFloorCount(value, GroundFloorCount, ModelConstants.MaxUnderGroundFloorCount, MessageConstants.建物概要_階数設定_地下階上限, true))
                {
                    BuildingInfo.UndergroundFloorCount = value;
                }
                OnBindReset();
            }
        }

        /// <summary>塔屋階数（0～上限）</summary>
        public int? PenthouseFloorCount
        {
            get => BuildingInfo.PenthouseFloorCount;
            set
            {
                // The penthouse count has no total check and no partner count. Only the lower
                // bound and the upper limit apply.
                if (CanSetFloorCount(value, null, ModelConstants.MaxPenthouseFloorCount, MessageConstants.建物概要_階数設定_塔屋階上限, false))
                {
                    BuildingInfo.PenthouseFloorCount = value;
                }
                OnBindReset();
            }
        }

        /// <summary>
        /// 階数を設定できるか確かめ、できなければ理由を知らせます。
        /// </summary>
        /// <param name="otherCount">合計が1以上であることを確かめる相手の階数</param>
        /// <param name="isCheckTotal">地上と地下の合計を確かめるか</param>
        private bool CanSetFloorCount(int? count, int? otherCount, int maxCount, string overMessage, bool isCheckTotal)
        {
            string message = null;
            // A null count fails no comparison, so null passes the minimum and maximum checks. The
            // total check then treats null as 0. For example, ground null with underground 0 gives
            // 0 + 0 < 1, which triggers the total warning. Ground null with underground 2 is
            // accepted.
            if (count < ModelConstants.MinFloorCount)
            {
                message = "階数に負の数は設定できません。";
            }
            else if (count > maxCount)
            {
                message = overMessage;
            }
            else if (isCheckTotal && (count ?? 0) + (otherCount ?? 0) < 1)
            {
                message = "地上階と地下階の合計値が1以上となるように設定してください。";
            }
            if (message == null)
            {
                return true;
            }
            Messenger.Send(new MessengerMessage(message, Root.Title, MessageBoxButton.OK, MessageBoxImage.Warning));
            return false;
        }

        /// <summary>選べる設計用屋外条件（地点）</summary>
        public IList<OutdoorConditionMaster> OutdoorConditionList => BuildingInfo.OutdoorConditionMasterContainer.Items.ToList();

        /// <summary>
        /// 選んでいる設計用屋外条件。選ぶと、その複製を案件の条件にする（案件で変えてもマスタは変わらない）。
        /// </summary>
        public OutdoorConditionMaster SelectedOutdoorCondition
        {
            // The selection is matched by Uid, because the project holds a copy rather than the
            // master object itself. A copy whose Uid is not in the list shows as no selection.
            get => OutdoorConditionList.FirstOrDefault(item => item.Uid == BuildingInfo.OutdoorCondition?.Uid);
            set
            {
                // Choosing the location that is already selected does nothing, so edits made to
                // the project's copy are not overwritten.
                if (value != null && value.Uid != BuildingInfo.OutdoorCondition?.Uid)
                {
                    // Recording is paused only while the clone is being built, and it resumes
                    // before the assignment below.
                    Project.PauseRecord();
                    var copy = ((CommonEntity.EntityBase)value).DeepClone<OutdoorConditionMaster>();
                    Project.ResumeRecord();
                    // The project gets the copy, so later edits in the grid never change the
                    // master list.
                    BuildingInfo.OutdoorCondition = copy;
                    // The grid is refreshed so its single row wraps the new copy instead of the
                    // replaced one.
                    OutdoorConditionGrid.Update();
                    OnBindReset();
                }
            }
        }

        /// <summary>設計用屋外条件の表（案件の条件の1行）</summary>
        public AbstractGrid<OutdoorConditionBase> OutdoorConditionGrid { get; }

        /// <summary>設計用屋内条件の表（案件の条件の1行）</summary>
        public AbstractGrid<IndoorCondition> IndoorConditionGrid { get; }

        public override void Update()
        {
            // Both grids rebuild from the current BuildingInfo, for example after the project's
            // conditions have been replaced.
            OutdoorConditionGrid.Update();
            IndoorConditionGrid.Update();
        }

        /// <summary>画面を離れるとき。入力はすぐ案件に書き込んでいるので、残す処理はない。</summary>
        public void Unloaded()
        {
        }

        /// <summary>
        /// 設計用屋外条件の表の行（乾球温度と相対湿度を入れると湿球温度・絶対湿度・エンタルピを計算し直す）
        /// </summary>
        public class OutdoorConditionBase
        {
            public OutdoorConditionBase(OutdoorConditionMaster condition)
            {
                Condition = condition;
            }

            public OutdoorConditionMaster Condition { get; }

            public string Name => Condition.Name;

            /// <summary>
            /// This setter does not call CalcAirTemperature, unlike the other temperature setters
            /// in this row.
            /// </summary>
            public decimal? CoolingDBDailyMax
            {
                get => Condition.CoolingDailyMax.DB;
                set => Condition.CoolingDailyMax.DB = value;
            }

            public decimal? CoolingDB9 { get => Condition.Cooling9.DB; set => Set(Condition.Cooling9, value, null); }
            public decimal? CoolingDB12 { get => Condition.Cooling12.DB; set => Set(Condition.Cooling12, value, null); }
            public decimal? CoolingDB14 { get => Condition.Cooling14.DB; set => Set(Condition.Cooling14, value, null); }
            public decimal? CoolingDB16 { get => Condition.Cooling16.DB; set => Set(Condition.Cooling16, value, null); }
            public decimal? CoolingRH9 { get => Condition.Cooling9.RH; set => Set(Condition.Cooling9, null, value); }
            public decimal? CoolingRH12 { get => Condition.Cooling12.RH; set => Set(Condition.Cooling12, null, value); }
            public decimal? CoolingRH14 { get => Condition.Cooling14.RH; set => Set(Condition.Cooling14, null, value); }
            public decimal? CoolingRH16 { get => Condition.Cooling16.RH; set => Set(Condition.Cooling16, null, value); }
            public decimal? HeatingDB { get => Condition.Heating.DB; set => Set(Condition.Heating, value, null); }
            public decimal? HeatingRH { get => Condition.Heating.RH; set => Set(Condition.Heating, null, value); }

            /// <summary>
            /// A null argument leaves that field unchanged. The grid setters pass only the edited
            /// value, so entering an empty cell keeps the old value but still recalculates.
            /// </summary>
            private static void Set(AirTemperature air, decimal? db, decimal? rh)
            {
                if (db != null)
                {
                    air.DB = db;
                }
                if (rh != null)
                {
                    air.RH = rh;
                }
                air.CalcAirTemperature();
            }
        }

        /// <summary>
        /// 設計用屋内条件の表の行
        /// </summary>
        public class IndoorCondition
        {
            public IndoorCondition(IndoorConditionMaster condition)
            {
                Condition = condition;
            }

            public IndoorConditionMaster Condition { get; }

            public string Name => Condition.Name;
            /// <summary>
            /// Each setter recalculates its season's derived air values after storing the input,
            /// even when the input is null.
            /// </summary>
            public decimal? SummerDB { get => Condition.Summer.DB; set { Condition.Summer.DB = value; Condition.Summer.CalcAirTemperature(); } }
            public decimal? SummerRH { get => Condition.Summer.RH; set { Condition.Summer.RH = value; Condition.Summer.CalcAirTemperature(); } }
            public decimal? WinterDB { get => Condition.Winter.DB; set { Condition.Winter.DB = value; Condition.Winter.CalcAirTemperature(); } }
            public decimal? WinterRH { get => Condition.Winter.RH; set { Condition.Winter.RH = value; Condition.Winter.CalcAirTemperature(); } }
        }

        /// <summary>設計用屋外条件の表（列: 地点, 冷房日最高, 冷房乾球9・12・14・16時, 冷房湿度9・12・14・16時, 暖房乾球, 暖房湿度）</summary>
        private class OutdoorGrid : AbstractGrid<OutdoorConditionBase>
        {
            private readonly BuildingInfoViewModel vm;

            public OutdoorGrid(BuildingInfoViewModel vm)
            {
                this.vm = vm;
                // Column 0 holds the location name and is locked. All other columns can be edited.
                CellView = new LockedColumns(0);
            }

            /// <summary>
            /// The row list is cached in rowItemList. It has one row wrapping the project's
            /// condition, or no rows when the project has none.
            /// </summary>
            public override IList<OutdoorConditionBase> RowItems =>
                rowItemList ?? (rowItemList = vm.BuildingInfo.OutdoorCondition == null
                    ? new List<OutdoorConditionBase>()
                    : new List<OutdoorConditionBase> { new OutdoorConditionBase(vm.BuildingInfo.OutdoorCondition) });

            protected override void InitDic()
            {
                // The order of this array sets the column order, so it has to match the column
                // layout described above.
                string[] names =
                {
                    nameof(OutdoorConditionBase.Name), nameof(OutdoorConditionBase.CoolingDBDailyMax),
                    nameof(OutdoorConditionBase.CoolingDB9), nameof(OutdoorConditionBase.CoolingDB12), nameof(OutdoorConditionBase.CoolingDB14), nameof(OutdoorConditionBase.CoolingDB16),
                    nameof(OutdoorConditionBase.CoolingRH9), nameof(OutdoorConditionBase.CoolingRH12), nameof(OutdoorConditionBase.CoolingRH14), nameof(OutdoorConditionBase.CoolingRH16),
                    nameof(OutdoorConditionBase.HeatingDB), nameof(OutdoorConditionBase.HeatingRH),
                };
                for (int col = 0; col < names.Length; col++)
                {
                    // The name column has no format. Every numeric column shows one decimal place,
                    // so 31 is shown as "31.0".
                    GridColInfo.Dictionary[col] = new GridValueColInfo(names[col], typeof(OutdoorConditionBase), col == 0 ? null : "0.0");
                }
            }
        }

        /// <summary>設計用屋内条件の表（列: 名称, 夏期乾球, 夏期湿度, 冬期乾球, 冬期湿度）</summary>
        private class IndoorGrid : AbstractGrid<IndoorCondition>
        {
            private readonly BuildingInfoViewModel vm;

            public IndoorGrid(BuildingInfoViewModel vm)
            {
                this.vm = vm;
                CellView = new LockedColumns(0);
            }

            /// <summary>
            /// The same cached one-row-or-empty pattern as the outdoor grid, built from the
            /// project's indoor condition.
            /// </summary>
            public override IList<IndoorCondition> RowItems =>
                rowItemList ?? (rowItemList = vm.BuildingInfo.IndoorCondition == null
                    ? new List<IndoorCondition>()
                    : new List<IndoorCondition> { new IndoorCondition(vm.BuildingInfo.IndoorCondition) });

            protected override void InitDic()
            {
                string[] names =
                {
                    nameof(IndoorCondition.Name), nameof(IndoorCondition.SummerDB), nameof(IndoorCondition.SummerRH),
                    nameof(IndoorCondition.WinterDB), nameof(IndoorCondition.WinterRH),
                };
                for (int col = 0; col < names.Length; col++)
                {
                    // The name column is unformatted. The four temperature and humidity columns
                    // use the one-decimal "0.0" format.
                    GridColInfo.Dictionary[col] = new GridValueColInfo(names[col], typeof(IndoorCondition), col == 0 ? null : "0.0");
                }
            }
        }

        /// <summary>名称の列だけ編集できないようにする</summary>
        private class LockedColumns : ICellView
        {
            private readonly int lockedColumn;

            public LockedColumns(int lockedColumn)
            {
                this.lockedColumn = lockedColumn;
            }

            /// <summary>
            /// This returns a definite true or false for every cell and never null. Only cells in
            /// the given column are locked.
            /// </summary>
            public bool? IsLocked(int row, int col) => col == lockedColumn;

            /// <summary>
            /// Every cell's value is always shown.
            /// </summary>
            public bool IsValueVisible(int row, int col) => true;
        }
    }
}
