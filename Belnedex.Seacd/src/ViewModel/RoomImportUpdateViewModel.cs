/*
 * Pairs rooms read from an imported CSV/TSV file with the rooms already in the project, shows the
 * pairs in a grid, and writes the rows the user ticks back into the project model. The constructor
 * wraps every project room and hands both lists to ImportGrid. ImportGrid builds ImportCondition
 * rows for the current match condition and caches them per condition. Each ImportCondition scores
 * its pair through a DocumentComparableR03 and the list of imported columns. Both of these are
 * static fields, so the latest constructed view model decides them for every instance. OkExecute
 * checks the room limit and asks for confirmation before UpdateRoomR03 changes the project.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// View model for the import-update dialog. The nested grid reads importConditionDic and the
    /// static comparer from this object, so their state must be set before the grid is first read.
    /// </summary>
    public class RoomImportUpdateViewModel : ViewModelBase
    {
        /// <summary>
        /// Compares one imported room with one project room, section by section. The result feeds
        /// the ImportCondition flags that drive the grid marks and the default update selection.
        /// </summary>
        public interface IDocumentComparable
        {
            /// <summary>
            /// Chooses which identifying field IsRoomEqual still compares, since the field that was
            /// used for matching needs no second check.
            /// </summary>
            MatchConditions? MatchCondition { get; set; }
            /// <summary>
            /// Returns true when the rooms agree on floor name and on every compared column that
            /// was imported. Columns absent from the import are ignored.
            /// </summary>
            bool IsRoomEqual(string importFloorName, Room importRoom, string seacdFloorName, Room seacdRoom);
            bool IsVentilationEqual(Room importRoom, Room seacdRoom);
            bool IsAirConditionEqual(Room importRoom, Room seacdRoom);
            /// <summary>
            /// Compares the project room's stored indoor condition with already-prepared summer and
            /// winter values, not with the imported room's own condition object.
            /// </summary>
            bool IsIndoorConditionEqual(AirTemperature importSummer, AirTemperature importWinter, Room seacdRoom);
        }

        /// <summary>
        /// Comparer used by this view model. Each check in it is skipped unless
        /// IsExistImportRoomCols reports that the column was part of the import, so a file that
        /// carries fewer columns compares fewer fields.
        /// </summary>
        public class DocumentComparableR03 : IDocumentComparable
        {

            /// <summary>
            /// 照合条件の取得または設定を行います。
            /// </summary>
            public MatchConditions? MatchCondition { get; set; }

            /// <summary>
            /// The floor test runs first and ignores the column list. Callers pass
            /// ImportCondition.ImportFloorName, which turns a blank import floor into "未設定", so a
            /// blank floor matches only a project floor of that name.
            /// </summary>
            public bool IsRoomEqual(string importFloorName, Room importRoom, string seacdFloorName, Room seacdRoom)
            {
                if (importFloorName != seacdFloorName) { return false; }
                // When rooms were paired by floor and name, the room number can still differ, so
                // it is compared here if it was imported. Under HitAll neither number nor name is
                // compared, because the pairing already required both to be equal.
                if (MatchCondition == MatchConditions.HitFloorRoomName)
                {
                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.室番号) && importRoom.Number != seacdRoom.Number) { return false; }
                }
                // Mirror case: rooms paired by floor and number can still differ in name.
                if (MatchCondition == MatchConditions.HitFloorRoomNumber)
                {
                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.室名) && importRoom.Name != seacdRoom.Name) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.面積))
                {
                    if (importRoom.Area != seacdRoom.Area) { return false; }
                }

                // IsAirCondition is also checked by IsAirConditionEqual, so a change to it marks
                // both the room section and the air-conditioning section as different.
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.空調室))
                {
                    if (importRoom.IsAirCondition != seacdRoom.IsAirCondition) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.階高))
                {
                    if (importRoom.FloorHeight != seacdRoom.FloorHeight) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.天井高))
                {
                    if (importRoom.CeilingHeight != seacdRoom.CeilingHeight) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.室容積))
                {
                    if (importRoom.Volume != seacdRoom.Volume) { return false; }
                }
                return true;
            }

            /// <summary>
            /// Ventilation fields are compared one imported column at a time, and the method
            /// returns false at the first difference. With no ventilation columns imported it
            /// returns true.
            /// </summary>
            public bool IsVentilationEqual(Room importRoom, Room seacdRoom)
            {
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.換気方式))
                {
                    if (importRoom.Ventilation.VentilationType != seacdRoom.Ventilation.VentilationType) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.人員密度))
                {
                    if (importRoom.Ventilation.PeopleDensity != seacdRoom.Ventilation.PeopleDensity) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.人員))
                {
                    if (importRoom.Ventilation.PeopleCount != seacdRoom.Ventilation.PeopleCount) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.一人当たりの外気量))
                {
                    if (importRoom.Ventilation.PeopleAirVolume != seacdRoom.Ventilation.PeopleAirVolume) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.換気回数))
                {
                    if (importRoom.Ventilation.VentilationCount != seacdRoom.Ventilation.VentilationCount) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.一人当たりの占有面積))
                {
                    if (importRoom.Ventilation.OccupancyAreaPerPerson != seacdRoom.Ventilation.OccupancyAreaPerPerson) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.必要換気量))
                {
                    if (importRoom.Ventilation.NecessaryVentilationVolume != seacdRoom.Ventilation.NecessaryVentilationVolume) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.設計換気量))
                {
                    if (importRoom.Ventilation.DesigningVentilationVolume != seacdRoom.Ventilation.DesigningVentilationVolume) { return false; }
                }
                return true;
            }

            /// <summary>
            /// Compares only the air-conditioned flag and the load calculation type, each when its
            /// column was imported.
            /// </summary>
            public bool IsAirConditionEqual(Room importRoom, Room seacdRoom)
            {
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.空調室))
                {
                    if (importRoom.IsAirCondition != seacdRoom.IsAirCondition) { return false; }
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.空調負荷区分))
                {
                    if (importRoom.AirConditionCalcType != seacdRoom.AirConditionCalcType) { return false; }
                }
                return true;
            }

            /// <summary>
            /// Summer and winter are judged separately and both must hold. A season is compared
            /// only when its dry-bulb or relative-humidity column was imported. Otherwise that
            /// season counts as equal.
            /// </summary>
            public bool IsIndoorConditionEqual(AirTemperature importSummer, AirTemperature importWinter, Room seacdRoom)
            {
                bool result = true;
                // Inside a season, DB and RH are compared per imported column. The derived values
                // WB, H and X are then compared only if those passed, because they are computed
                // from DB and RH on the caller side.
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期乾球温度)
                    || IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期相対湿度))
                {
                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期乾球温度))
                    {
                        if (result)
                        {
                            result = (importSummer.DB == seacdRoom.IndoorCondition.Summer.DB);
                        }
                    }
                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期相対湿度))
                    {
                        if (result)
                        {
                            result = (importSummer.RH == seacdRoom.IndoorCondition.Summer.RH);
                        }
                    }
                    if (result)
                    {
                        // WB, H and X come from a master entry or a recalculation done when the
                        // grid rows are built. A room whose DB and RH match can therefore still
                        // differ here if its stored derived values were computed differently.
                        result = (
                            importSummer.WB == seacdRoom.IndoorCondition.Summer.WB
                            && importSummer.H == seacdRoom.IndoorCondition.Summer.H
                            && importSummer.X == seacdRoom.IndoorCondition.Summer.X
                            );
                    }
                }
                // Same steps as summer, using the winter values.
                bool winterResult = true;
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期乾球温度)
                   || IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期相対湿度))
                {
                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期乾球温度))
                    {
                        if (winterResult)
                        {
                            winterResult = (importWinter.DB == seacdRoom.IndoorCondition.Winter.DB);
                        }
                    }
                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期相対湿度))
                    {
                        if (winterResult)
                        {
                            winterResult = (importWinter.RH == seacdRoom.IndoorCondition.Winter.RH);
                        }
                    }
                    if (winterResult)
                    {
                        winterResult = (
                            importWinter.WB == seacdRoom.IndoorCondition.Winter.WB
                            && importWinter.H == seacdRoom.IndoorCondition.Winter.H
                            && importWinter.X == seacdRoom.IndoorCondition.Winter.X
                            );
                    }
                }
                // Example: summer matches but winter RH differs, so this returns false and the
                // whole row counts as changed.
                return result && winterResult;
            }

        }

        /// <summary>
        /// Project being edited. Rooms, floors and the stored match condition are read from it and
        /// written to it.
        /// </summary>
        private readonly Project project;
        /// <summary>
        /// Current match condition. It can be null in the type, but RowItems and OkExecute both
        /// read .Value, so it must hold a value once the grid is read.
        /// </summary>
        private MatchConditions? matchCondition;
        /// <summary>
        /// Grid rows built per match condition. It is created lazily by ImportGrid.RowItems, so
        /// switching back to a condition reuses the earlier rows and their check states.
        /// </summary>
        private Dictionary<MatchConditions, IList<ImportCondition>> importConditionDic;

        /// <summary>
        /// 照合条件名称一覧の取得を行います。
        /// </summary>
        public List<NameValuePair<MatchConditions>> MatchConditionList { get; } = new List<NameValuePair<MatchConditions>>()
        {
            new NameValuePair<MatchConditions>(MatchConditions.HitAll.DisplayName(), MatchConditions.HitAll),
            new NameValuePair<MatchConditions>(MatchConditions.HitFloorRoomNumber.DisplayName(), MatchConditions.HitFloorRoomNumber),
            new NameValuePair<MatchConditions>(MatchConditions.HitFloorRoomName.DisplayName(), MatchConditions.HitFloorRoomName),
        };

        /// <summary>
        /// Room limit for the current edition, taken once in the constructor and used by both the
        /// pre-check and the insert loop.
        /// </summary>
        private readonly int maxRoomCount;

        /// <summary>
        /// 室情報補正係数比較機能の取得を行います。
        /// </summary>
        private static IDocumentComparable DocumentComparable;

        // 外部初期化データ
        private static List<TextDataImportPreset.ImportRoomCols> ImportRoomColList = null;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public RoomImportUpdateViewModel(Project project, string fileName, List<ImportRoomInfo> importRoomInfoList, List<TextDataImportPreset.ImportRoomCols> importRoomColList)
        {
            // Order matters below. The comparer and the static column list must be set before
            // ImportGrid is created, because building its rows calls IsExistImportRoomCols and
            // passes DocumentComparable to every ImportCondition.
            this.project = project;
            FileName = fileName;

            // The dialog starts with the match condition last saved in the project. OkExecute
            // writes it back after a successful import.
            matchCondition = project.Properties.MatchCondition;
            // Replaces the static comparer shared by all instances, so any older dialog now
            // compares with this one's match condition and columns.
            DocumentComparable = new DocumentComparableR03();
            DocumentComparable.MatchCondition = matchCondition;
            ImportRoomColList = importRoomColList;

            // Wraps every project room in the same ImportRoomInfo shape as the import data, so
            // GetMatchRoom can search in both directions.
            var seacdRoomInfoList = new List<ImportRoomInfo>();
            foreach (Room seacdRoom in project.RoomContainer.Items)
            {
                seacdRoomInfoList.Add(new ImportRoomInfo(seacdRoom));
            }

            ImportEditGrid = new ImportGrid(project, this, importRoomInfoList, seacdRoomInfoList);

            // Read after the grid is built; the grid's rows are built when RowItems is first read.
            maxRoomCount = EditionManager.GetMaxRoomCount(Root.EditionMode);

            // OK is always enabled. Empty selection and the room limit are checked inside
            // OkExecute, which shows a message instead.
            OkCommand = new DelegateCommand(() => true, OkExecute);
            CancelCommand = new DelegateCommand(() => true, () => CloseView());
        }

        /// <summary>
        /// インポート編集グリッドを取得します。
        /// </summary>
        public AbstractGrid<ImportCondition> ImportEditGrid { get; }

        /// <summary>
        /// インポートファイル名を取得します。
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// 照合条件を取得または設定を行います。
        /// </summary>
        public MatchConditions? MatchCondition
        {
            // The setter keeps three things in step: the field that RowItems reads, the shared
            // comparer used for new rows, and the grid display.
            get => matchCondition;
            set
            {
                matchCondition = value;
                // Must be set before ImportEditGrid.Update so that rows built for a condition not
                // yet cached are compared with the new rule. Rows already cached keep the flags
                // they were built with.
                DocumentComparable.MatchCondition = value;
                ImportEditGrid.Update();
                OnBindReset();
            }
        }

        /// <summary>
        /// OKコマンドを取得します。
        /// </summary>
        public ICommand OkCommand { get; }

        /// <summary>
        /// Cancelコマンドを取得します。
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// 指定した行がすべて一致しているかを取得します。
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool IsAllMatch(int row)
        {
            // Row index goes straight into RowItems with no range check, so the caller must pass
            // an existing row.
            return ImportEditGrid.RowItems[row].IsAllMatch;
        }

        /// <summary>
        /// 指定列を一致させたメッセージを表示する必要があるかどうかを判定します。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public bool IsMatch(int row, int col)
        {
            // Drives the mismatch hint on the three project-side identity columns. A false result
            // means the project value shown differs from the import value or does not exist.
            var info = ImportEditGrid.GetRowItem(row);
            // Project-only rows have nothing to compare against, so they never show the hint.
            if (info.IsSeacdOnly) { return true; }
            switch (col)
            {
                case (int)ImportGrid.ImportCols.SeACD_階:
                    // For an import-only row the project columns show placeholders, so they are
                    // reported as not matching. Example: import floor "3F" and project floor "3F"
                    // give true. Import-only gives false.
                    return !info.IsImportOnly && info.IsMatchFoor;
                case (int)ImportGrid.ImportCols.SeACD_室番号:
                    return !info.IsImportOnly && info.IsMatchRoomNo;
                case (int)ImportGrid.ImportCols.SeACD_室名:
                    return !info.IsImportOnly && info.IsMatchRoomName;
            }
            // Import-side columns, the update checkbox and the section columns never show the
            // hint.
            return true;
        }

        /// <summary>
        /// 更新データがあるかどうかを判定します。
        /// </summary>
        /// <returns></returns>
        private bool IsCheckUpdateData()
        {
            // True when at least one row is ticked, whether it is a new room or an update of an
            // existing one.
            return ImportEditGrid.RowItems.Any(item => item.IsUpdate);
        }

        /// <summary>
        /// 室数上限以内かどうかを判定します。
        /// </summary>
        /// <returns></returns>
        private bool IsCheckRowCount()
        {
            // Only ticked rows that would create a new room count toward the limit. Updating an
            // existing room adds nothing.
            var updateRowCount = ImportEditGrid.RowItems.Count(item => item.IsUpdate && item.IsImportOnly);
            // Uses the highest Row plus one, not the room count, because new rooms are appended
            // after the highest row. Example: rows 0, 1 and 7 give 8. With 3 new rooms that makes
            // 11, allowed if the limit is at least 11.
            var modelRowCount = project.RoomContainer.Items.Any() ? (project.RoomContainer.Items.Max(item => item.Row) + 1) : 0;

            return updateRowCount + modelRowCount <= maxRoomCount;
        }

        /// <summary>
        /// 室情報R03更新処理を行います。
        /// </summary>
        private void UpdateRoomR03()
        {
            // Goes through the grid rows in display order. Rows for new rooms get consecutive Row
            // numbers in that order.
            foreach (var condition in ImportEditGrid.RowItems)
            {
                if (condition.IsUpdate)
                {
                    // A new project room is created only for a row with no project counterpart. It
                    // gets a floor chosen by the import floor name.
                    if (condition.IsImportOnly)
                    {
                        // Count and highest Row are checked again here, per room, as a guard in
                        // addition to IsCheckRowCount.
                        var count = project.RoomContainer.Items.Count; // インポートのみであれば、データが増えていく という仮定
                        if (count < maxRoomCount)
                        {
                            // With no rooms, -1 is used so that the increment below gives Row 0.
                            // Otherwise the new room follows the highest existing Row, e.g. max 98
                            // becomes 99.
                            int row = (count != 0) ? project.RoomContainer.Items.Max(item => item.Row) : -1;
                            if (row < (maxRoomCount - 1))
                            {
                                // 階層が同名かつ複数存在することはありえないという前提に立つ
                                var floor = project.FloorContainer.Items.FirstOrDefault(item => item.Name == condition.ImportFloorName);
                                if (floor == null)
                                {
                                    if (string.IsNullOrWhiteSpace(condition.ImportFloorName))
                                    {
                                        // Rooms with no floor name go on a floor named "未設定",
                                        // which is created as an above-ground floor the first time
                                        // it is needed.
                                        floor = project.FloorContainer.Items.FirstOrDefault(item => item.Name == "未設定");
                                        if (floor == null)
                                        {
                                            floor = Floor.CreateFloor("未設定", FloorTypes.地上階);
                                            project.FloorContainer.Items.Add(floor);
                                        }
                                    }
                                    else
                                    {
                                        floor = project.FloorContainer.Items.FirstOrDefault(item => item.Name == condition.ImportFloorName);
                                        if (floor == null)
                                        {
                                            // An unknown floor name creates a new above-ground
                                            // floor. Later rows with the same name find it through
                                            // the lookup above and share it.
                                            floor = Floor.CreateFloor(condition.ImportFloorName, FloorTypes.地上階);
                                            project.FloorContainer.Items.Add(floor);
                                        }
                                    }
                                }

                                // The new room is attached to the row, so IsImportOnly turns false
                                // from here on and the Update methods below write into this room.
                                condition.SeacdRoom = Room.CreateAcRoom(project);

                                condition.SeacdRoom.FloorUid = floor.Uid;
                                ++row;
                                condition.SeacdRoom.Row = row;

                                project.RoomContainer.Items.Add(condition.SeacdRoom);
                            }
                        }
                    }

                    // グループ設定は解除する。
                    // 問題になる場合はグループ単位でインポートすると良い。
                    condition.SeacdRoom.GroupUid = null;

                    // Each section is written only when its comparison flag says it differs. A new
                    // room starts from CreateAcRoom defaults and receives only the sections that
                    // differ from the import.
                    UpdateRoomInfo(condition);
                    UpdateVentilation(condition);
                    UpdateAirCondition(condition);
                    UpdateIndoorCondition(condition);
                }
            }
        }

        /// <summary>
        /// 室情報の更新処理を行います。
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateRoomInfo(ImportCondition condition)
        {
            // Skipped when the room section compared equal. Otherwise each imported column is
            // copied across, and columns missing from the file keep their current values.
            if (!condition.IsRoomEqual)
            {
                // This renames the Floor object the room points to, whether or not a floor column
                // was part of the check. Any room sharing that object shows the new name.
                condition.SeacdRoom.Floor.Name = condition.ImportFloorName;
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.室番号))
                {
                    condition.SeacdRoom.Number = condition.ImportRoom.Number;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.室名))
                {
                    condition.SeacdRoom.Name = condition.ImportRoom.Name;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.面積))
                {
                    condition.SeacdRoom.Area = condition.ImportRoom.Area;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.階高))
                {
                    condition.SeacdRoom.FloorHeight = condition.ImportRoom.FloorHeight;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.天井高))
                {
                    condition.SeacdRoom.CeilingHeight = condition.ImportRoom.CeilingHeight;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.室容積))
                {
                    condition.SeacdRoom.Volume = condition.ImportRoom.Volume;
                }
            }
        }

        /// <summary>
        /// 換気情報の更新処理を行います。
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateVentilation(ImportCondition condition)
        {
            // Copies only the ventilation columns that were imported. Other ventilation fields
            // stay as they are.
            if (!condition.IsVentilationEqual)
            {
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.換気方式))
                {
                    condition.SeacdRoom.Ventilation.VentilationType = condition.ImportRoom.Ventilation.VentilationType;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.人員密度))
                {
                    condition.SeacdRoom.Ventilation.PeopleDensity = condition.ImportRoom.Ventilation.PeopleDensity;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.人員))
                {
                    condition.SeacdRoom.Ventilation.PeopleCount = condition.ImportRoom.Ventilation.PeopleCount;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.一人当たりの外気量))
                {
                    condition.SeacdRoom.Ventilation.PeopleAirVolume = condition.ImportRoom.Ventilation.PeopleAirVolume;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.換気回数))
                {
                    condition.SeacdRoom.Ventilation.VentilationCount = condition.ImportRoom.Ventilation.VentilationCount;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.一人当たりの占有面積))
                {
                    condition.SeacdRoom.Ventilation.OccupancyAreaPerPerson = condition.ImportRoom.Ventilation.OccupancyAreaPerPerson;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.必要換気量))
                {
                    // The direct-input flag is copied together with the volume, so the project
                    // keeps the imported volume as entered by hand or as calculated, following the
                    // import file.
                    condition.SeacdRoom.Ventilation.IsNVVolumeDirectInput = condition.ImportRoom.Ventilation.IsNVVolumeDirectInput;
                    condition.SeacdRoom.Ventilation.NecessaryVentilationVolume = condition.ImportRoom.Ventilation.NecessaryVentilationVolume;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.設計換気量))
                {
                    condition.SeacdRoom.Ventilation.IsDesigningVolumeDirectInput = condition.ImportRoom.Ventilation.IsDesigningVolumeDirectInput;
                    condition.SeacdRoom.Ventilation.DesigningVentilationVolume = condition.ImportRoom.Ventilation.DesigningVentilationVolume;
                }
            }
        }

        /// <summary>
        /// 空調情報の更新処理を行います。
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateAirCondition(ImportCondition condition)
        {
            // Copies the air-conditioned flag and the load type when their columns were imported
            // and the section differs.
            if (!condition.IsAirConditionEqual)
            {
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.空調室))
                {
                    condition.SeacdRoom.IsAirCondition = condition.ImportRoom.IsAirCondition;
                }
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.空調負荷区分))
                {
                    condition.SeacdRoom.AirConditionCalcType = condition.ImportRoom.AirConditionCalcType;
                }
            }
        }

        /// <summary>
        /// 設計用室内条件の更新処理を行います。
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateIndoorCondition(ImportCondition condition)
        {
            // The condition name and direct-input flag are always copied when the section differs.
            // The temperature fields follow the imported columns.
            if (!condition.IsIndoorConditionEqual)
            {
                condition.SeacdRoom.IndoorCondition.Name = condition.ImportRoom.IndoorCondition.Name;
                condition.SeacdRoom.IndoorCondition.IsDirectInput = condition.ImportRoom.IndoorCondition.IsDirectInput;

                // DB and RH come from the prepared ImportSummer values. WB, H and X are copied
                // together with them so the derived values stay consistent with the new DB and RH.
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期乾球温度)
                    || IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期相対湿度))
                {
                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期乾球温度))
                    {
                        condition.SeacdRoom.IndoorCondition.Summer.DB = condition.ImportSummer.DB;
                    }
                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期相対湿度))
                    {
                        condition.SeacdRoom.IndoorCondition.Summer.RH = condition.ImportSummer.RH;
                    }
                    condition.SeacdRoom.IndoorCondition.Summer.H = condition.ImportSummer.H;
                    condition.SeacdRoom.IndoorCondition.Summer.X = condition.ImportSummer.X;
                    condition.SeacdRoom.IndoorCondition.Summer.WB = condition.ImportSummer.WB;
                }

                // Winter is handled the same way, and only when a winter DB or RH column was
                // imported.
                if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期乾球温度)
                   || IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期相対湿度))
                {
                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期乾球温度))
                    {
                        condition.SeacdRoom.IndoorCondition.Winter.DB = condition.ImportWinter.DB;
                    }
                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期相対湿度))
                    {
                        condition.SeacdRoom.IndoorCondition.Winter.RH = condition.ImportWinter.RH;
                    }
                    condition.SeacdRoom.IndoorCondition.Winter.H = condition.ImportWinter.H;
                    condition.SeacdRoom.IndoorCondition.Winter.X = condition.ImportWinter.X;
                    condition.SeacdRoom.IndoorCondition.Winter.WB = condition.ImportWinter.WB;
                }
            }
        }

        /// <summary>
        /// 指定したインポート列が存在するかどうかを判定します。
        /// </summary>
        /// <param name="importRoomCols"></param>
        /// <returns></returns>
        public static bool IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols importRoomCols)
        {
            // Reads the static list set by the constructor, so it can only be used after a view
            // model has been constructed. Duplicates in the list make no difference.
            return ImportRoomColList.Any(item => item == importRoomCols);
        }

        /// <summary>
        /// OKコマンドの処理を行います。
        /// </summary>
        private void OkExecute()
        {
            // Focus is moved first, presumably so that an edit still open in the grid is committed
            // before the selection is read.
            SetOkButtonFocus();
            if (IsCheckUpdateData())
            {
                // The limit check comes before the confirmation, so the user is not asked to
                // confirm an import that would be refused.
                if (!IsCheckRowCount())
                {
                    ShowOKMessage(string.Format("室数の上限を超えているためインポートできません。 (上限: {0})", maxRoomCount), "諸元CSV・TSVファイルのインポート");
                    return;
                }
                if (ShowMessage("データを更新します。よろしいですか?", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                {
                    // The project is changed only after OK is confirmed. Cancel leaves the model
                    // and the dialog as they were.
                    UpdateRoomR03();
                    // The chosen match condition is stored so the next import opens with it.
                    project.Properties.MatchCondition = matchCondition.Value;
                    EnterCloseView();
                    return;
                }
            }
            else
            {
                ShowOKMessage("更新するデータが1件も選択されていません。", "諸元CSV・TSVファイルのインポート");
            }
        }

        /// <summary>
        /// メッセージを表示します。
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // The message goes through the messenger, so the view decides how to display it and
            // returns the user's button choice.
            return Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        /// <summary>
        /// OKボタンのみのメッセージを表示します。
        /// </summary>
        private MessageBoxResult ShowOKMessage(string message, string caption)
        {
            // Shorthand for a notice with a single OK button and a warning icon.
            return ShowMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// インポート編集グリッドの表示および編集を行います。
        /// </summary>
        public class ImportGrid : AbstractGrid<ImportCondition>
        {
            /// <summary>
            /// 室情報一覧グリッド列定義を定義します。
            /// </summary>
            public enum ImportCols
            {
                インポート_階,
                インポート_室番号,
                インポート_室名,

                /// <summary>
                /// The checkbox column bound to ImportCondition.IsUpdate.
                /// </summary>
                更新する,

                SeACD_階,
                SeACD_室番号,
                SeACD_室名,

                /// <summary>
                /// The four section columns show whether each section of the pair differs.
                /// </summary>
                室情報,
                換気情報,
                空調情報,
                設計用屋内条件,
            }

            private readonly Project project;
            private readonly RoomImportUpdateViewModel vm;
            private readonly List<ImportRoomInfo> importRoomInfoList;
            private readonly List<ImportRoomInfo> seacdRoomInfoList;

            /// <summary>
            /// コンストラクタです。
            /// </summary>
            /// <param name="project"></param>
            /// <param name="vm">プロジェクト</param>
            /// <param name="importRoomInfoList">インポートxmlデータ</param>
            /// <param name="seacdRoomInfoList">Seacd室情報</param>
            public ImportGrid(Project project, RoomImportUpdateViewModel vm, List<ImportRoomInfo> importRoomInfoList, List<ImportRoomInfo> seacdRoomInfoList)
            {
                this.project = project;
                this.vm = vm;
                this.importRoomInfoList = importRoomInfoList;
                this.seacdRoomInfoList = seacdRoomInfoList;

                // The cell view reads row items back through this grid to decide locking.
                CellView = new ImportGridCellView(this);
            }

            /// <inheritdoc/>
            public override IList<ImportCondition> RowItems
            {
                // Rows are built once per match condition and kept in the view model's dictionary.
                // rowItemList holds the list currently shown.
                get
                {
                    if (rowItemList == null)
                    {
                        if (vm.importConditionDic == null)
                        {
                            vm.importConditionDic = new Dictionary<MatchConditions, IList<ImportCondition>>();
                        }

                        // Throws if no match condition is set, so one must be chosen before the
                        // grid is first read.
                        var type = vm.MatchCondition.Value;
                        if (!vm.importConditionDic.ContainsKey(type))
                        {
                            // 操作記録非表示
                            Project.PauseRecord();

                            var condtionList = new List<ImportCondition>(); // 照合結果リストを作成する

                            // Seacdモデルデータを一つずつ舐めていき、照合条件に合致する組み合わせを算出する
                            // ※ ここでは同じインポートデータが複数のSeacdデータに使用されている場合も、それを調べることはしない
                            foreach (var seacdInfo in seacdRoomInfoList)
                            {
                                // 室内条件はクローンしておく
                                var newSummer = seacdInfo.Room.IndoorCondition.Summer.DeepClone();
                                // The project room's conditions are cloned so that the imported DB
                                // and RH can be merged in, and WB, H and X derived, without
                                // changing the project before OK.
                                var newWinter = seacdInfo.Room.IndoorCondition.Winter.DeepClone();

                                // Seacdモデルデータの1つの室情報に対して、XMLインポートデータから、照合条件を元に一致リストを作成する
                                // ※一致しなかった物は見つからないと判定する
                                var importInfo = GetMatchRoom(type, importRoomInfoList, seacdInfo);
                                // With no import match, the clones keep the project's own values
                                // and the row becomes project-only.
                                if (importInfo != null)
                                {
                                    // 室内条件書込み
                                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期乾球温度)
                                        || IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期相対湿度))
                                    {
                                        // Only the imported columns replace values. Example: with
                                        // only summer DB imported, summer RH stays the project's
                                        // value.
                                        if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期乾球温度))
                                        {
                                            newSummer.DB = importInfo.Room.IndoorCondition.Summer.DB;
                                        }
                                        if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.夏期相対湿度))
                                        {
                                            newSummer.RH = importInfo.Room.IndoorCondition.Summer.RH;
                                        }
                                    }
                                    if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期乾球温度)
                                        || IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期相対湿度))
                                    {
                                        if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期乾球温度))
                                        {
                                            newWinter.DB = importInfo.Room.IndoorCondition.Winter.DB;
                                        }
                                        if (IsExistImportRoomCols(TextDataImportPreset.ImportRoomCols.冬期相対湿度))
                                        {
                                            newWinter.RH = importInfo.Room.IndoorCondition.Winter.RH;
                                        }
                                    }
                                }

                                // 乾球温度が一致する室内条件マスタを検索する
                                // - インポートデータから読み込んで計算した結果から上記のように書込みを行った場合、この結果を利用する
                                // - インポート対象にある空調負荷計算用の屋内条件に読込みしたが、SeACD新規作成フォルダのマスタには見つからない場合、この結果を利用する
                                // - 室内条件が直接入力の場合も、上記マスタ開放で勝手にマスタ登録されている事が多いので、この結果を利用する
                                var indoorConditionMaster = project.BuildingInfo.IndoorConditionMasterContainer.Items.FirstOrDefault(
                                    item => {
                                        // A master counts only if it is not a direct-input entry
                                        // and all four values, summer and winter DB and RH, are
                                        // equal.
                                        if (item.IsDirectInput == false
                                            && item.Summer.DB == newSummer.DB && item.Summer.RH == newSummer.RH
                                            && item.Winter.DB == newWinter.DB && item.Winter.RH == newWinter.RH)
                                        {
                                            return true;
                                        }
                                        return false;
                                    }
                                    );
                                // Without a master entry, WB, H and X are recalculated from the
                                // merged DB and RH of each season.
                                if (indoorConditionMaster == null)
                                {
                                    // 上記に見つからない場合は、乾球温度、相対湿度から再計算を行う
                                    newSummer.CalcAirTemperature();
                                    newWinter.CalcAirTemperature();
                                }
                                else
                                {
                                    // 上記で乾球温度が一致する室内条件マスタが見つかった場合は、そちらを利用する

                                    newSummer.WB = indoorConditionMaster.Summer.WB;
                                    newSummer.H = indoorConditionMaster.Summer.H;
                                    newSummer.X = indoorConditionMaster.Summer.X;

                                    newWinter.WB = indoorConditionMaster.Winter.WB;
                                    newWinter.H = indoorConditionMaster.Winter.H;
                                    newWinter.X = indoorConditionMaster.Winter.X;
                                }

                                // ※ ここで同じインポートデータが複数のSeacdデータに使用されている場合も、それを考慮してはいない
                                condtionList.Add(new ImportCondition(importInfo, seacdInfo, DocumentComparable, newSummer, newWinter));
                            }

                            // インポートデータにはあるけどSeacdデータに見つからないものを追加する
                            foreach (var importInfo in importRoomInfoList)
                            {
                                var seacdInfo = GetMatchRoom(type, seacdRoomInfoList, importInfo);
                                if (seacdInfo == null)
                                {
                                    // Seacdの屋内条件計算値は設計用ではなく、ほとんど空際に使われるので、これでよい
                                    condtionList.Add(new ImportCondition(importInfo, null, DocumentComparable, importInfo.Room.IndoorCondition.Summer.DeepClone(), importInfo.Room.IndoorCondition.Winter.DeepClone()));
                                }
                            }
                            // The rows are cached under the condition before recording resumes, so
                            // switching back to this condition reuses them.
                            vm.importConditionDic[type] = condtionList;

                            // 操作記録再開
                            Project.ResumeRecord();
                        }
                        else
                        {
                            // 前回との差異更新
                            foreach (var condition in vm.importConditionDic[type])
                            {
                                // When cached rows are shown again, every row that differs is
                                // ticked again. Any unticking done earlier under this condition is
                                // undone.
                                if (!condition.IsSeacdOnly && !condition.IsAllMatch)
                                {
                                    condition.IsUpdate = true;
                                }
                            }
                        }
                        rowItemList = vm.importConditionDic[type];
                    }

                    return rowItemList;
                }
            }

            /// <summary>
            /// 照合条件と一致するかに応じて、xmlインポート一覧から、指定したseacd情報に該当する情報を取得します。
            /// </summary>
            /// <param name="condition"></param>
            /// <param name="roomInfoList"></param>
            /// <param name="roomInfo"></param>
            /// <returns></returns>
            private ImportRoomInfo GetMatchRoom(MatchConditions condition, List<ImportRoomInfo> roomInfoList, ImportRoomInfo roomInfo)
            {
                // With no list or no room to match, there is no pair.
                if (roomInfoList == null || roomInfo.Room == null)
                {
                    return null;
                }
                switch (condition)
                {
                    case MatchConditions.HitAll:
                        // First match wins. If several rooms share the same keys, later duplicates
                        // are never paired.
                        return roomInfoList.FirstOrDefault(x => x.FloorName == roomInfo.FloorName && x.Room.Number == roomInfo.Room.Number && x.Room.Name == roomInfo.Room.Name);
                    case MatchConditions.HitFloorRoomNumber:
                        return roomInfoList.FirstOrDefault(x => x.FloorName == roomInfo.FloorName && x.Room.Number == roomInfo.Room.Number);
                    case MatchConditions.HitFloorRoomName:
                        return roomInfoList.FirstOrDefault(x => x.FloorName == roomInfo.FloorName && x.Room.Name == roomInfo.Room.Name);
                    default:
                        return null;
                }
            }

            /// <inheritdoc/>
            public override bool RowItemExists(int row)
            {
                // Checks only the upper bound against the row count.
                return row < RowItems.Count;
            }

            /// <inheritdoc/>
            public override void Redraw()
            {
                // Full redraw goes through the view model's bind reset.
                vm.OnBindReset();
            }

            /// <inheritdoc/>
            public override void RedrawRow()
            {
                // Single-row redraw is signalled through a property-change notice instead of a
                // full reset.
                vm.OnPropertyChanged(UpdateGridRow);
            }

            /// <summary>
            /// 列定義を初期化します。
            /// </summary>
            protected override void InitDic()
            {
                // Each column binds to an ImportCondition property by name, keyed by the column's
                // enum value.
                var dic = GridColInfo.Dictionary;
                Type type = typeof(ImportCondition);
                dic.Add((int)ImportCols.インポート_階, new GridValueColInfo(nameof(ImportCondition.ImportFloorName), type)); // 0
                dic.Add((int)ImportCols.インポート_室番号, new GridValueColInfo(nameof(ImportCondition.ImportRoomNo), type)); // 1
                dic.Add((int)ImportCols.インポート_室名, new GridValueColInfo(nameof(ImportCondition.ImportRoomName), type)); // 2

                dic.Add((int)ImportCols.更新する, new GridValueColInfo(nameof(ImportCondition.IsUpdate), type)); // 3

                dic.Add((int)ImportCols.SeACD_階, new GridValueColInfo(nameof(ImportCondition.SeacdFloorName), type)); // 4
                dic.Add((int)ImportCols.SeACD_室番号, new GridValueColInfo(nameof(ImportCondition.SeacdRoomNo), type)); // 5
                dic.Add((int)ImportCols.SeACD_室名, new GridValueColInfo(nameof(ImportCondition.SeacdRoomName), type)); // 6

                dic.Add((int)ImportCols.室情報, new GridValueColInfo(nameof(ImportCondition.UpdatedRoomInfo), type)); // 7
                dic.Add((int)ImportCols.換気情報, new GridValueColInfo(nameof(ImportCondition.UpdatedVentilation), type)); // 8
                dic.Add((int)ImportCols.空調情報, new GridValueColInfo(nameof(ImportCondition.UpdatedAirCondition), type)); // 9
                dic.Add((int)ImportCols.設計用屋内条件, new GridValueColInfo(nameof(ImportCondition.UpdatedIndoorCondition), type)); // 10
            }
        }

        /// <summary>
        /// データグリッドビューの書式を制御を行います。
        /// </summary>
        public class ImportGridCellView : ICellView
        {
            private readonly ImportGrid viewModelGrid;

            /// <summary>
            /// データグリッドビューのプロパティ定義を行います。
            /// </summary>
            public ImportGridCellView(ImportGrid viewModelGrid)
            {
                // Keeps the grid so row items can be looked up by index.
                this.viewModelGrid = viewModelGrid;
            }

            /// <inheritdoc/>
            public bool? IsLocked(int row, int col)
            {
                // Looks up the row before checking the column, so the row index must exist even
                // for columns that are never locked.
                var info = viewModelGrid.GetRowItem(row);
                if (col == (int)ImportGrid.ImportCols.更新する)
                {
                    // A project-only row has nothing to import.
                    if (info.IsSeacdOnly)
                    {
                        return true;
                    }
                    // A row that already matches in every section has nothing to change.
                    if (info.IsAllMatch)
                    {
                        return true;
                    }
                }
                // null leaves the decision to the grid's default locking for all other cells.
                return null;
            }

            /// <inheritdoc/>
            public bool IsValueVisible(int row, int col)
            {
                // Every cell's value is always shown.
                return true;
            }
        }

        /// <summary>
        /// 室情報の取り込みを行います。
        /// </summary>
        public class ImportCondition
        {
            /// <summary>
            /// Raw floor names. The public properties wrap them with display placeholders.
            /// </summary>
            private readonly string importFloorName;
            private readonly string seacdFloorName;

            /// <summary>
            /// コンストラクタです。
            /// </summary>
            /// <param name="importRoomInfo">インポート室情報</param>
            /// <param name="seacdRoomInfo">Seacd室情報</param>
            public ImportCondition(ImportRoomInfo importRoomInfo, ImportRoomInfo seacdRoomInfo, IDocumentComparable DocumentComparable, AirTemperature summer, AirTemperature winter)
            {
                // Either side can be null. A null import side gives a project-only row and a null
                // project side gives an import-only row.
                if (importRoomInfo != null)
                {
                    importFloorName = importRoomInfo.FloorName;
                    ImportRoom = importRoomInfo.Room;
                }
                if (seacdRoomInfo != null)
                {
                    seacdFloorName = seacdRoomInfo.FloorName;
                    SeacdRoom = seacdRoomInfo.Room;
                }

                // These are the prepared season values, which carry the imported DB and RH and the
                // derived WB, H and X, and not the import room's own objects.
                ImportSummer = summer;
                ImportWinter = winter;

                // The flags must be computed before the default choice below reads IsAllMatch.
                CheckMatch(DocumentComparable);

                // Rows are ticked by default when an import exists and something differs.
                // Import-only rows are always ticked, because CheckMatch marks them as not
                // matching.
                if (!IsSeacdOnly && !IsAllMatch)
                {
                    IsUpdate = true;
                }
            }

            /// <summary>
            /// インポート 階の名称を取得します。
            /// </summary>
            public string ImportFloorName => (!IsSeacdOnly) ? (string.IsNullOrWhiteSpace(importFloorName) ? "未設定" : importFloorName) : null;

            /// <summary>
            /// インポート 室を取得します。
            /// </summary>
            public Room ImportRoom { get; }

            /// <summary>
            /// インポート 室番号を取得します。
            /// </summary>
            public string ImportRoomNo => ImportRoom?.Number;

            /// <summary>
            /// インポート 室名を取得します。
            /// </summary>
            public string ImportRoomName => (!IsSeacdOnly) ? ImportRoom?.Name : "(更新データなし)";

            /// <summary>
            /// インポート 夏期の室内条件を取得します。
            /// </summary>
            public AirTemperature ImportSummer { get; }

            /// <summary>
            /// インポート 冬期の室内条件を取得します。
            /// </summary>
            public AirTemperature ImportWinter { get; }

            /// <summary>
            /// SeACD 室を取得します。
            /// </summary>
            public Room SeacdRoom { get; set; }

            /// <summary>
            /// データの更新処理を行うかの判別を取得または設定を行います。
            /// </summary>
            public bool IsUpdate { get; set; }

            /// <summary>
            /// Seacd 階の名称を取得します。
            /// </summary>
            public string SeacdFloorName => (!IsImportOnly) ? seacdFloorName : "-";

            /// <summary>
            /// Seacd 室番号を取得します。
            /// </summary>
            public string SeacdRoomNo => (!IsImportOnly) ? SeacdRoom?.Number : "-";

            /// <summary>
            /// Seacd 室名を取得します。
            /// </summary>
            public string SeacdRoomName => (!IsImportOnly) ? SeacdRoom?.Name : "(新規追加)";

            /// <summary>
            ///  室情報の更新有無を取得します。
            /// </summary>
            public string UpdatedRoomInfo => GetUpdatedString(!IsRoomEqual);

            /// <summary>
            /// 換気情報の更新有無を取得します。
            /// </summary>
            public string UpdatedVentilation => GetUpdatedString(!IsVentilationEqual);

            /// <summary>
            /// 空調情報の更新有無を取得します。
            /// </summary>
            public string UpdatedAirCondition => GetUpdatedString(!IsAirConditionEqual);

            /// <summary>
            /// 設計用屋内条件の更新有無を取得します。
            /// </summary>
            public string UpdatedIndoorCondition => GetUpdatedString(!IsIndoorConditionEqual);

            /// <summary>
            /// インポートデータと室情報が一致しているかどうかを判定します。
            /// </summary>
            public bool IsRoomEqual { get; private set; }

            /// <summary>
            /// インポートデータと換気情報が一致しているかどうかを判定します。
            /// </summary>
            public bool IsVentilationEqual { get; private set; }

            /// <summary>
            /// インポートデータと空調情報が一致しているかどうかを判定します。
            /// </summary>
            public bool IsAirConditionEqual { get; private set; }

            /// <summary>
            /// インポートデータと設計用屋内条件が一致しているかどうかを判定します。
            /// </summary>
            public bool IsIndoorConditionEqual { get; private set; }

            /// <summary>
            /// インポートデータと一致しているかどうかを判定します。
            /// </summary>
            public bool IsAllMatch { get; private set; }

            /// <summary>
            /// インポートのみかどうかを判定します。
            /// </summary>
            public bool IsImportOnly => SeacdRoom == null;

            /// <summary>
            /// Seacdのみかどうかを判定します。
            /// </summary>
            public bool IsSeacdOnly => ImportRoom == null;

            /// <summary>
            /// インポートの階名とSeacdの階名が一致しているかどうかを判定します。
            /// </summary>
            public bool IsMatchFoor => SeacdFloorName == ImportFloorName;

            /// <summary>
            /// インポートの室番号とSeacdの室番号が一致しているかどうかを判定します。
            /// </summary>
            public bool IsMatchRoomNo => SeacdRoomNo == ImportRoomNo;

            /// <summary>
            /// インポートの室名とSeacdの室名が一致しているかどうかを判定します。
            /// </summary>
            public bool IsMatchRoomName => SeacdRoomName == ImportRoomName;

            /// <summary>
            /// Suppresses the flag on project-only rows, even though their section flags are all
            /// false.
            /// </summary>
            private string GetUpdatedString(bool value)
            {
                return AppTableBase.GetBoolString(value && !IsSeacdOnly);
            }

            /// <summary>
            /// インポート情報を元にインポートデータと室情報を比較し一致しているかどうかを判定します。
            /// </summary>
            private void CheckMatch(IDocumentComparable documentCompare)
            {
                // Example: import-only (SeacdRoom null) makes result false, so all five flags
                // become false and the row shows as different in every section.
                bool? result = null;
                if (SeacdRoom == null && ImportRoom == null)
                {
                    result = true;
                }
                else if (SeacdRoom == null || ImportRoom == null)
                {
                    result = false;
                }
                if (result == null)
                {
                    // Passes ImportFloorName, the display value, so a blank import floor compares
                    // as "未設定".
                    IsRoomEqual = documentCompare.IsRoomEqual(ImportFloorName, ImportRoom, SeacdFloorName, SeacdRoom);
                    IsVentilationEqual = documentCompare.IsVentilationEqual(ImportRoom, SeacdRoom);
                    IsAirConditionEqual = documentCompare.IsAirConditionEqual(ImportRoom, SeacdRoom);
                    IsIndoorConditionEqual = documentCompare.IsIndoorConditionEqual(ImportSummer, ImportWinter, SeacdRoom);

                    // A row matches overall only if all four sections match.
                    IsAllMatch = IsRoomEqual
                                && IsVentilationEqual
                                && IsAirConditionEqual
                                && IsIndoorConditionEqual;
                }
                else
                {
                    // Chained assignment gives every flag the same value: true only when both
                    // rooms are missing, otherwise false.
                    IsAllMatch = IsIndoorConditionEqual = IsAirConditionEqual = IsVentilationEqual = IsRoomEqual = result == true;
                }
            }
        }
    }
}
