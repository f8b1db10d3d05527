/*
 * Drives a dialog that writes the current project's rooms into an existing STABRO load-calculation
 * document of one of three editions (H30, R03, R06) and saves the result to a file the user picks.
 * Each constructor keeps that edition's document and master, sets the edition's comparer and
 * builds a grid. Each grid row pairs a project room with a document room under the chosen match
 * condition and compares eight groups of values. On OK, OkExecute asks for an output path and
 * dispatches on the project's edition to the matching UpdateStabro method. That method copies only
 * the unequal groups, appends project-only rooms and saves.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static Belnedex.Seacd.Model.Project;
using ModelConstants = Belnedex.Seacd.Model.ModelConstants;
using MsgBox = System.Windows.MessageBox;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// Each instance is tied to the edition of the constructor that built it; only that edition's
    /// document and master fields are filled.
    /// </summary>
    public class StabroFileExportViewModel : ViewModelBase
    {
        /// <summary>
        /// Builds the dialog for an R06 document. The order matters: matchCondition and the static
        /// DocumentComparable are set before ExportGrid is created. The grid reads both when it
        /// first builds its rows.
        /// </summary>
        public StabroFileExportViewModel(
            Project project
            , MasterData masterData
            , Belnedex.Stabro.AcLoad7.Model.AlmDocument almDocument
            , Belnedex.Stabro.AcLoad7.Model.AlmMaster almMaster
            , string stabroPath)
        {
            this.project = project;
            // Only this edition's fields are assigned; the H30 and R03 document and master fields
            // stay null, so OkExecute must dispatch to the same edition.
            almDocumentR06 = almDocument;
            almMasterR06 = almMaster;
            this.masterData = masterData;

            matchCondition = project.Properties.MatchCondition;

            // DocumentComparable is static, so this assignment is shared by every instance of this
            // view model. ExportGrid reads it when it builds rows.
            DocumentComparable = new DocumentComparableR06();

            // Both room lists come back as IAlmRoom, so the grid and the comparers treat project
            // rooms and document rooms through the same interface.
            var seacdRooms = StabroAlFileExportR06.GetAlmRoomsFromProject(this.project, masterData);
            var stabroRooms = StabroAlFileExportR06.GetAlmRoomsFromAlmDocument(almDocument);

            ExportEditGrid = new ExportGrid(this, seacdRooms, stabroRooms);

            StabroPath = stabroPath;
            // GetFileName keeps only the last segment of the path. The save dialog in OkExecute
            // computes the same name again from StabroPath.
            FileName = System.IO.Path.GetFileName(stabroPath);

            // isUpdateBuildingInfo starts true. A document that already has a non-empty Subject
            // defaults to keeping its building info, so overwriting it has to be switched on.
            if (!string.IsNullOrEmpty(almDocumentR06.BuildingInfo.Subject))
            {
                isUpdateBuildingInfo = false;
            }

            // The outdoor condition update defaults to on only when the project's outdoor
            // condition name differs from the document's; equal names leave it off.
            if (project.BuildingInfo.OutdoorCondition.Name != almDocumentR06.OutdoorCondition.Name)
            {
                isUpdateOutdoorCondition = true;
            }

            // Passed to the save dialog's Filter in OkExecute.
            dialogFilter = ModelConstants.AlmFilterR06;

            // Both commands can always execute; Cancel closes the view without writing anything.
            OkCommand = new DelegateCommand(() => true, OkExecute);
            CancelCommand = new DelegateCommand(() => true, () => CloseView());
        }

        /// <summary>
        /// Same sequence as the R06 constructor, using the R03 document types, helpers, comparer
        /// and filter.
        /// </summary>
        public StabroFileExportViewModel(
            Project project
            , MasterData masterData
            , Belnedex.Stabro.AcLoad6.Model.AlmDocument almDocument
            , Belnedex.Stabro.AcLoad6.Model.AlmMaster almMaster
            , string stabroPath)
        {
            this.project = project;
            almDocumentR03 = almDocument;
            almMasterR03 = almMaster;

            matchCondition = project.Properties.MatchCondition;

            // DocumentComparableR03 wraps DocumentComparableH30 and replaces only the draft and
            // outdoor-air checks.
            DocumentComparable = new DocumentComparableR03();

            var seacdRooms = StabroAlFileExportR03.GetAlmRoomsFromProject(this.project, masterData);
            var stabroRooms = StabroAlFileExportR03.GetAlmRoomsFromAlmDocument(almDocument);

            ExportEditGrid = new ExportGrid(this, seacdRooms, stabroRooms);

            StabroPath = stabroPath;
            FileName = System.IO.Path.GetFileName(stabroPath);

            if (!string.IsNullOrEmpty(almDocumentR03.BuildingInfo.Subject))
            {
                isUpdateBuildingInfo = false;
            }

            if (project.BuildingInfo.OutdoorCondition.Name != almDocumentR03.OutdoorCondition.Name)
            {
                isUpdateOutdoorCondition = true;
            }

            dialogFilter = ModelConstants.AlmFilterR03;

            OkCommand = new DelegateCommand(() => true, OkExecute);
            CancelCommand = new DelegateCommand(() => true, () => CloseView());
        }

        /// <summary>
        /// R03 files opened by the older export path (AlmExportLogicR03): the master data is the
        /// current one and the master is read from the R03 template folder.
        /// </summary>
        public StabroFileExportViewModel(Project project, Belnedex.Stabro.AcLoad6.Model.AlmDocument almDocument, string stabroPath)
            : this(project, MasterData.Current, almDocument,
                  Belnedex.CommonEntity.EntityBase.DeserializeJsonFile<Belnedex.Stabro.AcLoad6.Model.AlmMaster>(ModelConstants.AlmConstantPathR03), stabroPath)
        {
        }

        /// <summary>
        /// This constructor is for H30 files, using the H30 helpers and file filter.
        /// </summary>
        public StabroFileExportViewModel(
            Project project
            , MasterData masterData
            , Belnedex.Stabro.AcLoad.Model.AlmDocument almDocument
            , Belnedex.Stabro.AcLoad.Model.AlmMaster almMaster
            , string stabroPath)
        {
            // Same sequence again for H30; the H30 document and master are the only edition fields
            // set.
            this.project = project;
            almDocumentH30 = almDocument;
            almMasterH30 = almMaster;

            matchCondition = project.Properties.MatchCondition;

            // DocumentComparableH30 compares every group field by field, including draft loads,
            // which the R03 and R06 comparers treat as always equal.
            DocumentComparable = new DocumentComparableH30();

            var seacdRooms = StabroAlFileExportH30.GetAlmRoomsFromProject(this.project, masterData);
            var stabroRooms = StabroAlFileExportH30.GetAlmRoomsFromAlmDocument(almDocument);

            ExportEditGrid = new ExportGrid(this, seacdRooms, stabroRooms);

            StabroPath = stabroPath;
            FileName = System.IO.Path.GetFileName(stabroPath);

            if (!string.IsNullOrEmpty(almDocumentH30.BuildingInfo.Subject))
            {
                isUpdateBuildingInfo = false;
            }

            if (project.BuildingInfo.OutdoorCondition.Name != almDocumentH30.OutdoorCondition.Name)
            {
                isUpdateOutdoorCondition = true;
            }

            dialogFilter = ModelConstants.AlmFilterH30;

            OkCommand = new DelegateCommand(() => true, OkExecute);
            CancelCommand = new DelegateCommand(() => true, () => CloseView());
        }

        /// <summary>
        /// H30 files opened by the older export path (AlmExportLogicH30): the master data is the
        /// current one and the master is read from the H30 template folder.
        /// </summary>
        public StabroFileExportViewModel(Project project, Belnedex.Stabro.AcLoad.Model.AlmDocument almDocument, string stabroPath)
            : this(project, MasterData.Current, almDocument,
                  Belnedex.CommonEntity.EntityBase.DeserializeJsonFile<Belnedex.Stabro.AcLoad.Model.AlmMaster>(ModelConstants.AlmConstantPathH30), stabroPath)
        {
        }

        /// <summary>
        /// Supplies the rooms, building info and edition. OkExecute also writes the chosen match
        /// condition back into its properties after a successful export.
        /// </summary>
        private readonly Project project;
        /// <summary>
        /// Per-edition documents and masters: each instance fills only the pair for the edition it
        /// was built with, and the UpdateStabro method for that edition reads them.
        /// </summary>
        private readonly Belnedex.Stabro.AcLoad6.Model.AlmDocument almDocumentR03;
        private readonly Belnedex.Stabro.AcLoad.Model.AlmDocument almDocumentH30;
        private readonly Belnedex.Stabro.AcLoad.Model.AlmMaster almMasterH30;
        private readonly Belnedex.Stabro.AcLoad7.Model.AlmDocument almDocumentR06;
        private readonly MasterData masterData;
        private readonly Belnedex.Stabro.AcLoad6.Model.AlmMaster almMasterR03;
        private readonly Belnedex.Stabro.AcLoad7.Model.AlmMaster almMasterR06;
        /// <summary>
        /// Choices for the match-condition selector: floor, number and name together; floor with
        /// number; or floor with name. GetMatchRoom implements each choice.
        /// </summary>
        public List<NameValuePair<ModelConstants.MatchConditions>> MatchConditionList { get; } = new List<NameValuePair<ModelConstants.MatchConditions>>()
        {
            new NameValuePair<ModelConstants.MatchConditions>(ModelConstants.MatchConditions.HitAll.DisplayName(), ModelConstants.MatchConditions.HitAll),
            new NameValuePair<ModelConstants.MatchConditions>(ModelConstants.MatchConditions.HitFloorRoomNumber.DisplayName(), ModelConstants.MatchConditions.HitFloorRoomNumber),
            new NameValuePair<ModelConstants.MatchConditions>(ModelConstants.MatchConditions.HitFloorRoomName.DisplayName(), ModelConstants.MatchConditions.HitFloorRoomName)
        };
        /// <summary>
        /// Created once in the constructor; its rows are built lazily on first access to RowItems.
        /// </summary>
        public AbstractGrid<ExportCondition> ExportEditGrid { get; }
        public string StabroPath { get; }
        public string FileName { get; }
        /// <summary>
        /// Shared by the two paired properties below and read directly by the UpdateStabro methods
        /// and OkExecute.
        /// </summary>
        private bool isUpdateBuildingInfo = true;
        /// <summary>
        /// IsUpdateBuildingInfo and IsNotUpdateBuildingInfo are two views of one flag. Each setter
        /// ignores false and only acts on true, so the flag changes only when one side is set to
        /// true. For example, setting IsNotUpdateBuildingInfo to true clears the flag, while
        /// setting IsUpdateBuildingInfo to false does nothing.
        /// </summary>
        public bool IsUpdateBuildingInfo
        {
            get { return isUpdateBuildingInfo; }
            set
            {
                if (value)
                {
                    isUpdateBuildingInfo = value;
                    OnBindReset();
                }
            }
        }
        public bool IsNotUpdateBuildingInfo
        {
            get { return !isUpdateBuildingInfo; }
            set
            {
                if (value)
                {
                    isUpdateBuildingInfo = !value;
                    OnBindReset();
                }
            }
        }
        private bool isUpdateOutdoorCondition = false;
        /// <summary>
        /// Same paired-flag pattern as IsUpdateBuildingInfo, for the outdoor condition. The
        /// starting value comes from the name comparison in the constructor.
        /// </summary>
        public bool IsUpdateOutdoorCondition
        {
            get { return isUpdateOutdoorCondition; }
            set
            {
                if (value)
                {
                    isUpdateOutdoorCondition = value;
                    OnBindReset();
                }
            }
        }
        public bool IsNotUpdateOutdoorCondition
        {
            get { return !isUpdateOutdoorCondition; }
            set
            {
                if (value)
                {
                    isUpdateOutdoorCondition = !value;
                    OnBindReset();
                }
            }
        }

        /// <summary>
        /// Set by OkExecute from the save dialog before any UpdateStabro method runs. Those methods
        /// save the document to this path.
        /// </summary>
        public string OutputPath { get; private set; }

        /// <summary>
        /// Nullable, but RowItems and OkExecute both read .Value, which throws
        /// InvalidOperationException when it is null. The constructors copy it from the project's
        /// properties.
        /// </summary>
        private ModelConstants.MatchConditions? matchCondition;
        /// <summary>
        /// The setter stores the new condition before calling ExportEditGrid.Update, so the grid
        /// works with the new value. Rows already built for other conditions stay cached in
        /// exportConditionDic.
        /// </summary>
        public ModelConstants.MatchConditions? MatchCondition
        {
            get { return matchCondition; }
            set
            {
                matchCondition = value;
                ExportEditGrid.Update();
                OnBindReset();
            }
        }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Cache of grid rows per match condition, created on first RowItems access. Switching back
        /// to a condition reuses the same ExportCondition objects instead of rebuilding them,
        /// although RowItems then resets some of their IsUpdate flags.
        /// </summary>
        private Dictionary<ModelConstants.MatchConditions, IList<ExportCondition>> exportConditionDic = null;
        #region グリッド表記
        /// <summary>
        /// Grid model for the comparison table. It holds the two room lists, builds rows by
        /// matching them with the view model's current condition, and maps each ExportCols column
        /// to an ExportCondition property.
        /// </summary>
        public class ExportGrid : AbstractGrid<ExportCondition>
        {
            private readonly StabroFileExportViewModel vm;
            private readonly IEnumerable<IAlmRoom> seacdRooms;
            private readonly IEnumerable<IAlmRoom> stabroRooms;

            /// <summary>
            /// Member order defines the numeric column indexes. InitDic, IsLocked and IsMatch all
            /// cast these members to int, so reordering them moves columns and changes which cells
            /// are locked and which columns IsMatch checks.
            /// </summary>
            public enum ExportCols
            {
                SeACD_階,
                SeACD_室番号,
                SeACD_室名,
                更新する,
                STABRO_階,
                STABRO_室番号,
                STABRO_室名,
                室情報,
                空調負荷区分,
                設計用屋内条件,
                照明負荷,
                人体負荷,
                その他の内部発熱負荷,
                すきま風負荷,
                外気負荷,
            }
            public ExportGrid(StabroFileExportViewModel vm,
                IEnumerable<IAlmRoom> seacdRooms,
                IEnumerable<IAlmRoom> stabroRooms)
            {
                this.vm = vm;
                this.seacdRooms = seacdRooms;
                this.stabroRooms = stabroRooms;

                CellView = new ExportGridCellView(this);
            }
            /// <summary>
            /// Builds rows only while rowItemList is null. A new condition gives one row per
            /// project room, paired with its first match or with null, then one row per document
            /// room that no project room matches. Example: project room (1F, 101, Office) and
            /// document room (1F, 101, Lobby) give two rows under HitAll, one project-only and one
            /// STABRO-only. Under HitFloorRoomNumber they give a single paired row.
            /// </summary>
            public override IList<ExportCondition> RowItems
            {
                get
                {
                    if (rowItemList == null)
                    {
                        if (vm.exportConditionDic == null)
                        {
                            vm.exportConditionDic = new Dictionary<ModelConstants.MatchConditions, IList<ExportCondition>>();
                        }

                        // The current match condition is the cache key; .Value requires
                        // MatchCondition to be set.
                        var targetDic = vm.MatchCondition.Value;
                        if (!vm.exportConditionDic.ContainsKey(targetDic))
                        {
                            var resultList = new List<ExportCondition>();

                            // Every project room gets a row, even when several project rooms match
                            // the same document room.
                            foreach (var room in seacdRooms)
                            {
                                // 取込対象一致データを
                                var matchRoom = GetMatchRoom(targetDic, stabroRooms, room);
                                // The static DocumentComparable chosen by the constructor decides
                                // the equality flags for this row.
                                resultList.Add(new ExportCondition(room, matchRoom, DocumentComparable));
                            }
                            // Reverse pass with the same condition: a document room gets its own
                            // row only when no project room shares its key fields.
                            foreach (var room in stabroRooms)
                            {
                                var matchRoom = GetMatchRoom(targetDic, seacdRooms, room);
                                if (matchRoom == null)
                                {
                                    resultList.Add(new ExportCondition(null, room, DocumentComparable));
                                }
                            }

                            // Stored so that switching back to this condition reuses the list.
                            vm.exportConditionDic[targetDic] = resultList;
                        }
                        else
                        {
                            // Reused list: IsUpdate is forced back to true for rows that are
                            // neither STABRO-only nor fully equal, so boxes unchecked earlier are
                            // checked again. Other rows keep their flag.
                            foreach (var item in vm.exportConditionDic[targetDic])
                            {
                                if (!item.IsStabroOnly && !item.IsAllMatch)
                                {
                                    item.IsUpdate = true;
                                }
                            }
                        }

                        rowItemList = vm.exportConditionDic[targetDic];
                    }
                    return rowItemList;
                }
            }

            /// <summary>
            /// Returns the first room in rooms whose key fields equal those of room under the
            /// condition. It returns null when either argument is null, nothing matches, or the
            /// condition is not one of the three cases. FirstOrDefault means duplicate keys resolve
            /// to the earliest room in list order.
            /// </summary>
            private IAlmRoom GetMatchRoom(ModelConstants.MatchConditions condition, IEnumerable<IAlmRoom> rooms, IAlmRoom room)
            {
                if (rooms == null || room == null)
                {
                    return null;
                }

                switch (condition)
                {
                    case ModelConstants.MatchConditions.HitAll:
                        return rooms.FirstOrDefault(x => x.FloorName == room.FloorName && x.Number == room.Number && x.Name
                            == room.Name);
                    case ModelConstants.MatchConditions.HitFloorRoomNumber:
                        return rooms.FirstOrDefault(x => x.FloorName == room.FloorName && x.Number == room.Number);
                    case ModelConstants.MatchConditions.HitFloorRoomName:
                        return rooms.FirstOrDefault(x => x.FloorName == room.FloorName && x.Name == room.Name);
                    default:
                        return null;
                }
            }

            /// <summary>
            /// Checks only the upper bound against RowItems.Count. Reading RowItems also builds the
            /// rows if they are not built yet.
            /// </summary>
            public override bool RowItemExists(int row)
            {
                return row < RowItems.Count;
            }

            /// <summary>
            /// A full redraw is delegated to the view model's binding reset.
            /// </summary>
            public override void Redraw()
            {
                vm.OnBindReset();
            }

            /// <summary>
            /// A row redraw raises a property change for UpdateGridRow instead of resetting all
            /// bindings.
            /// </summary>
            public override void RedrawRow()
            {
                vm.OnPropertyChanged(UpdateGridRow);
            }

            //グリッド内容
            protected override void InitDic()
            {
                // Registers one value column per ExportCols member, keyed by its int index and
                // bound by property name to ExportCondition. Using nameof keeps the names in step
                // when those properties are renamed.
                var gridColInfo = GridColInfo.Dictionary;
                var type = typeof(ExportCondition);

                gridColInfo.Add((int)ExportCols.SeACD_階, new GridValueColInfo(nameof(ExportCondition.SeacdFloor), type));
                gridColInfo.Add((int)ExportCols.SeACD_室番号, new GridValueColInfo(nameof(ExportCondition.SeacdRoomNo), type));
                gridColInfo.Add((int)ExportCols.SeACD_室名, new GridValueColInfo(nameof(ExportCondition.SeacdRoomName), type));
                gridColInfo.Add((int)ExportCols.更新する, new GridValueColInfo(nameof(ExportCondition.IsUpdate), type));
                gridColInfo.Add((int)ExportCols.STABRO_階, new GridValueColInfo(nameof(ExportCondition.StabroFloor), type));
                gridColInfo.Add((int)ExportCols.STABRO_室番号, new GridValueColInfo(nameof(ExportCondition.StabroRoomNo), type));
                gridColInfo.Add((int)ExportCols.STABRO_室名, new GridValueColInfo(nameof(ExportCondition.StabroRoomName), type));
                gridColInfo.Add((int)ExportCols.室情報, new GridValueColInfo(nameof(ExportCondition.UpdatedRoomInfo), type));
                gridColInfo.Add((int)ExportCols.空調負荷区分, new GridValueColInfo(nameof(ExportCondition.UpdatedLoadKbn), type));
                gridColInfo.Add((int)ExportCols.設計用屋内条件, new GridValueColInfo(nameof(ExportCondition.UpdatedIndoorCondition), type));
                gridColInfo.Add((int)ExportCols.照明負荷, new GridValueColInfo(nameof(ExportCondition.UpdatedLightingLoad), type));
                gridColInfo.Add((int)ExportCols.人体負荷, new GridValueColInfo(nameof(ExportCondition.UpdatedHumanLoad), type));
                gridColInfo.Add((int)ExportCols.その他の内部発熱負荷, new GridValueColInfo(nameof(ExportCondition.UpdatedOtherLoad), type));
                gridColInfo.Add((int)ExportCols.すきま風負荷, new GridValueColInfo(nameof(ExportCondition.UpdatedDraftLoad), type));
                gridColInfo.Add((int)ExportCols.外気負荷, new GridValueColInfo(nameof(ExportCondition.UpdatedOutdoorAirLoad), type));
            }
        }

        /// <summary>
        /// Cell behaviour for the grid: locks the update checkbox on rows where updating has no
        /// effect, and shows every value.
        /// </summary>
        public class ExportGridCellView : ICellView
        {
            private readonly ExportGrid viewModelGrid;
            public ExportGridCellView(ExportGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// Locks the 更新する cell for STABRO-only rows, which have no project data to write, and
            /// for fully equal rows, which have nothing to change. These are the rows whose
            /// IsUpdate the ExportCondition constructor leaves false. All other cells get null
            /// rather than false.
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                // Here vm is the row's ExportCondition, not the view model.
                var vm = viewModelGrid.GetRowItem(row);

                if (col == (int)ExportGrid.ExportCols.更新する)
                {
                    if (vm.IsStabroOnly)
                    {
                        return true;
                    }
                    if (vm.IsAllMatch)
                    {
                        return true;
                    }
                }

                return null;
            }

            /// <summary>
            /// Every cell's value is shown.
            /// </summary>
            public bool IsValueVisible(int row, int col)
            {
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Indexes RowItems directly, so row must lie between 0 and Count-1.
        /// </summary>
        public bool IsAllMatch(int row)
        {
            return ExportEditGrid.RowItems[row].IsAllMatch;
        }

        /// <summary>
        /// Tells whether a STABRO key column agrees with the project side for a row. STABRO-only
        /// rows, and every column other than the three STABRO key columns, report true. For a
        /// project-only row those columns report false because there is no document room. For a
        /// pair matched by floor and number, the name column reports whether the two names are
        /// equal.
        /// </summary>
        public bool IsMatch(int row, int col)
        {
            var item = ExportEditGrid.GetRowItem(row);

            if (item.IsStabroOnly)
            {
                return true;
            }

            switch (col)
            {
                case (int)ExportGrid.ExportCols.STABRO_階:
                    return !item.IsSeacdOnly && item.IsMatchFoor;
                case (int)ExportGrid.ExportCols.STABRO_室番号:
                    return !item.IsSeacdOnly && item.IsMatchRoomNo;
                case (int)ExportGrid.ExportCols.STABRO_室名:
                    return !item.IsSeacdOnly && item.IsMatchRoomName;
            }

            return true;
        }

        /// <summary>
        /// True when at least one row is marked for update; false for an empty grid.
        /// </summary>
        private bool IsCheckUpdateData()
        {
            return ExportEditGrid.RowItems.Any(item => item.IsUpdate);
        }

        /// <summary>
        /// One grid row: a project room, a document room, or both. The constructor computes the
        /// eight equality flags once, so later edits to either room do not change them. It also
        /// pre-checks IsUpdate for rows that have project data and at least one difference.
        /// </summary>
        public class ExportCondition
        {
            public ExportCondition(IAlmRoom seacdRoom, IAlmRoom stabroRoom, IDocumentComparable documentCompare)
            {
                SeacdRoom = seacdRoom;

                StabroRoom = stabroRoom;

                CheckMatch(documentCompare);
                // Example: a project-only row gets IsAllMatch false because CheckMatch sets every
                // group to false, so it starts checked. A STABRO-only row and a fully equal pair
                // start unchecked.
                if (!IsStabroOnly && !IsAllMatch)
                {
                    IsUpdate = true;
                }
            }
            public IAlmRoom SeacdRoom { get; }
            public object SeacdFloor => SeacdRoom?.FloorName;
            public object SeacdRoomNo => SeacdRoom?.Number;
            /// <summary>
            /// STABRO-only rows show a fixed placeholder in the project name column instead of a
            /// room name.
            /// </summary>
            public object SeacdRoomName => IsStabroOnly ? "(更新データなし)" : SeacdRoom?.Name;
            public IAlmRoom StabroRoom { get; }
            public bool IsUpdate { get; set; }
            /// <summary>
            /// Project-only rows show '-' in the STABRO floor and number columns and a fixed
            /// placeholder in the name column.
            /// </summary>
            public object StabroFloor => IsSeacdOnly ? "-" : StabroRoom?.FloorName;
            public object StabroRoomNo => IsSeacdOnly ? "-" : StabroRoom?.Number;
            public object StabroRoomName => IsSeacdOnly ? "(新規追加)" : StabroRoom?.Name;

            /// <summary>
            /// Each Updated* column shows GetBoolString of "this group differs". For example, a
            /// paired row with different lighting values shows the true string in
            /// UpdatedLightingLoad.
            /// </summary>
            public string UpdatedRoomInfo => GetUpdatedString(!IsRoomEqual);
            public string UpdatedLoadKbn => GetUpdatedString(!IsAirConditionCalcTypeEqual);
            public string UpdatedIndoorCondition => GetUpdatedString(!IsIndoorConditionEqual);
            public string UpdatedLightingLoad => GetUpdatedString(!IsLightingLoadEqual);
            public string UpdatedHumanLoad => GetUpdatedString(!IsHumanLoadEqual);
            public string UpdatedOtherLoad => GetUpdatedString(!IsOtherLoadEqual);
            public string UpdatedDraftLoad => GetUpdatedString(!IsDraftLoadEqual);
            public string UpdatedOutdoorAirLoad => GetUpdatedString(!IsOutdoorAirLoadEqual);

            public bool IsRoomEqual { get; private set; }
            public bool IsAirConditionCalcTypeEqual { get; private set; }
            public bool IsIndoorConditionEqual { get; private set; }
            public bool IsLightingLoadEqual { get; private set; }
            public bool IsHumanLoadEqual { get; private set; }
            public bool IsOtherLoadEqual { get; private set; }
            public bool IsDraftLoadEqual { get; private set; }
            public bool IsOutdoorAirLoadEqual { get; private set; }
            /// <summary>
            /// Assigned only in CheckMatch's paired branch; when either room is missing it keeps
            /// its default false.
            /// </summary>
            public bool IsAllMatch { get; private set; }
            public bool IsStabroOnly => SeacdRoom == null;
            public bool IsSeacdOnly => StabroRoom == null;
            /// <summary>
            /// These compare display values through object.Equals. For a project-only row
            /// StabroFloor is '-', so IsMatchFoor is false unless the project floor is itself '-'.
            /// </summary>
            public bool IsMatchFoor => Equals(SeacdFloor, StabroFloor);
            public bool IsMatchRoomNo => Equals(SeacdRoomNo, StabroRoomNo);
            public bool IsMatchRoomName => Equals(SeacdRoomName, StabroRoomName);

            /// <summary>
            /// Forces "no change" for STABRO-only rows, whose equality flags are all false.
            /// </summary>
            private string GetUpdatedString(bool value)
            {
                return AppTableBase.GetBoolString(value && !IsStabroOnly);
            }

            /// <summary>
            /// Calls the comparer only when both rooms exist, because the comparers read properties
            /// of both rooms. With both rooms missing every group is true; with one missing every
            /// group is false.
            /// </summary>
            private void CheckMatch(IDocumentComparable documentCompare)
            {
                bool? isEqual = null;
                if (this.SeacdRoom == null && this.StabroRoom == null)
                {
                    isEqual = true;
                }
                else if (this.SeacdRoom == null || this.StabroRoom == null)
                {
                    isEqual = false;
                }
                if (isEqual == null)
                {
                    IsRoomEqual = documentCompare.IsRoomEqual(SeacdRoom, StabroRoom);
                    IsAirConditionCalcTypeEqual = documentCompare.IsAirConditionCalcTypeEqual(SeacdRoom, StabroRoom);
                    IsIndoorConditionEqual = documentCompare.IsIndoorConditionEqual(SeacdRoom, StabroRoom);
                    IsLightingLoadEqual = documentCompare.IsLightingLoadEqual(SeacdRoom, StabroRoom);
                    IsHumanLoadEqual = documentCompare.IsHumanLoadEqual(SeacdRoom, StabroRoom);
                    IsOtherLoadEqual = documentCompare.IsOtherLoadEqual(SeacdRoom, StabroRoom);
                    IsDraftLoadEqual = documentCompare.IsDraftLoadEqual(SeacdRoom, StabroRoom);
                    IsOutdoorAirLoadEqual = documentCompare.IsOutdoorAirLoadEqual(SeacdRoom, StabroRoom);

                    // IsAllMatch needs all eight groups to be equal; one differing group is enough
                    // to make the row updatable.
                    IsAllMatch =
                        IsRoomEqual &&
                        IsAirConditionCalcTypeEqual &&
                        IsIndoorConditionEqual &&
                        IsLightingLoadEqual &&
                        IsHumanLoadEqual &&
                        IsOtherLoadEqual &&
                        IsDraftLoadEqual &&
                        IsOutdoorAirLoadEqual;
                }
                else
                {
                    // The chained assignment gives all eight flags the same value; IsAllMatch is
                    // not set in this branch.
                    IsRoomEqual =
                    IsAirConditionCalcTypeEqual =
                    IsIndoorConditionEqual =
                    IsLightingLoadEqual =
                    IsHumanLoadEqual =
                    IsOtherLoadEqual =
                    IsDraftLoadEqual =
                    IsOutdoorAirLoadEqual =
                    isEqual.Value;
                }
            }
        }
        /// <summary>
        /// R06 comparer: reuses the R03 comparer, and through it H30, for most groups. It matches
        /// indoor conditions by UID instead of room ID and has its own draft and outdoor-air
        /// checks.
        /// </summary>
        public class DocumentComparableR06 : IDocumentComparable
        {
            private readonly IDocumentComparable oldDocumentCompare;

            public DocumentComparableR06()
            {
                this.oldDocumentCompare = new DocumentComparableR03();
            }
            public bool IsRoomEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return oldDocumentCompare.IsRoomEqual(seacdRoom, stabroRoom);
            }

            public bool IsAirConditionCalcTypeEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return oldDocumentCompare.IsAirConditionCalcTypeEqual(seacdRoom, stabroRoom);
            }

            public bool IsIndoorConditionEqual(
                IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                // The UID must agree before the eight summer and winter values are compared; a UID
                // mismatch returns false even when all values agree.
                if (seacdRoom.IndoorConditionUID == stabroRoom.IndoorConditionUID)
                {
                    if (seacdRoom.IndoorConditionSummerDB == stabroRoom.IndoorConditionSummerDB &&
                    seacdRoom.IndoorConditionSummerRH == stabroRoom.IndoorConditionSummerRH &&
                    seacdRoom.IndoorConditionSummerH == stabroRoom.IndoorConditionSummerH &&
                    seacdRoom.IndoorConditionSummerX == stabroRoom.IndoorConditionSummerX &&
                    seacdRoom.IndoorConditionWinterDB == stabroRoom.IndoorConditionWinterDB &&
                    seacdRoom.IndoorConditionWinterRH == stabroRoom.IndoorConditionWinterRH &&
                    seacdRoom.IndoorConditionWinterH == stabroRoom.IndoorConditionWinterH &&
                    seacdRoom.IndoorConditionWinterX == stabroRoom.IndoorConditionWinterX)
                    {
                        return true;
                    }
                }
                return false;
            }

            public bool IsLightingLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return oldDocumentCompare.IsLightingLoadEqual(seacdRoom, stabroRoom);
            }

            public bool IsHumanLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return oldDocumentCompare.IsHumanLoadEqual(seacdRoom, stabroRoom);
            }

            public bool IsOtherLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return oldDocumentCompare.IsOtherLoadEqual(seacdRoom, stabroRoom);
            }

            /// <summary>
            /// Draft load always counts as equal here, so UpdateDraftLoad copies no draft values on
            /// the R06 path.
            /// </summary>
            public bool IsDraftLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return true;
            }

            /// <summary>
            /// Besides equal values, the document room's OutdoorAirDesignIsDirect must be true, so
            /// a document room with that flag false is always reported as different.
            /// OutdoorAirPerRoom and OutdoorAirPerRoomVentilation are not compared, though
            /// UpdateOutdoorAirLoadR06 copies them.
            /// </summary>
            public bool IsOutdoorAirLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                if (seacdRoom.OutdoorAirPerPpeople == stabroRoom.OutdoorAirPerPpeople &&
                    seacdRoom.OutdoorAirTimes == stabroRoom.OutdoorAirTimes &&
                    stabroRoom.OutdoorAirDesignIsDirect &&
                    seacdRoom.OutdoorAirDesign == stabroRoom.OutdoorAirDesign &&
                    seacdRoom.OutdoorAirIsCalc == stabroRoom.OutdoorAirIsCalc &&
                    seacdRoom.OutdoorAirSummerRate == stabroRoom.OutdoorAirSummerRate &&
                    seacdRoom.OutdoorAirWinterRate == stabroRoom.OutdoorAirWinterRate)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// R03 comparer: delegates the room, load type, indoor, lighting, human and other-load
        /// checks to DocumentComparableH30, and replaces the draft and outdoor-air checks.
        /// </summary>
        public class DocumentComparableR03 : IDocumentComparable
        {
            private readonly IDocumentComparable oldDocumentCompare;

            public DocumentComparableR03()
            {
                this.oldDocumentCompare = new DocumentComparableH30();
            }
            public bool IsRoomEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return oldDocumentCompare.IsRoomEqual(seacdRoom, stabroRoom);
            }

            public bool IsAirConditionCalcTypeEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return oldDocumentCompare.IsAirConditionCalcTypeEqual(seacdRoom, stabroRoom);
            }

            public bool IsIndoorConditionEqual(
                IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return oldDocumentCompare.IsIndoorConditionEqual(seacdRoom, stabroRoom);
            }

            public bool IsLightingLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return oldDocumentCompare.IsLightingLoadEqual(seacdRoom, stabroRoom);
            }

            public bool IsHumanLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return oldDocumentCompare.IsHumanLoadEqual(seacdRoom, stabroRoom);
            }

            public bool IsOtherLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return oldDocumentCompare.IsOtherLoadEqual(seacdRoom, stabroRoom);
            }

            /// <summary>
            /// Same always-equal draft rule as R06, so draft values are not copied on the R03 path
            /// either.
            /// </summary>
            public bool IsDraftLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return true;
            }

            /// <summary>
            /// Same outdoor-air check as R06, including the requirement that the document room's
            /// OutdoorAirDesignIsDirect is true.
            /// </summary>
            public bool IsOutdoorAirLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                if (seacdRoom.OutdoorAirPerPpeople == stabroRoom.OutdoorAirPerPpeople &&
                    seacdRoom.OutdoorAirTimes == stabroRoom.OutdoorAirTimes &&
                    stabroRoom.OutdoorAirDesignIsDirect &&
                    seacdRoom.OutdoorAirDesign == stabroRoom.OutdoorAirDesign &&
                    seacdRoom.OutdoorAirIsCalc == stabroRoom.OutdoorAirIsCalc &&
                    seacdRoom.OutdoorAirSummerRate == stabroRoom.OutdoorAirSummerRate &&
                    seacdRoom.OutdoorAirWinterRate == stabroRoom.OutdoorAirWinterRate)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Base comparer that checks the two rooms field by field with ==; it sits at the bottom of
        /// the chain used by the R03 and R06 comparers.
        /// </summary>
        public class DocumentComparableH30 : IDocumentComparable
        {
            public bool IsAirConditionCalcTypeEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                return seacdRoom.AirconCalcType == stabroRoom.AirconCalcType;
            }

            public bool IsDraftLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                // All four door draft values, the summer and winter ventilation counts and air
                // volumes, must match.
                return
                seacdRoom.DraftLoadDoorSummerVentilationCount == stabroRoom.DraftLoadDoorSummerVentilationCount &&
                seacdRoom.DraftLoadDoorSummerAirVolume == stabroRoom.DraftLoadDoorSummerAirVolume &&
                seacdRoom.DraftLoadDoorWinterVentilationCount == stabroRoom.DraftLoadDoorWinterVentilationCount &&
                seacdRoom.DraftLoadDoorWinterAirVolume == stabroRoom.DraftLoadDoorWinterAirVolume;
            }

            public bool IsHumanLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                // Compares room ID, people count, HumanLoadSH and HumanLoadLH.
                // HumanLoadPeopleDensity is not compared; UpdateHumanLoad sets it to null when
                // copying.
                if (seacdRoom.HumanLoadRoomID == stabroRoom.HumanLoadRoomID &&
                    seacdRoom.HumanLoadPeopleCount == stabroRoom.HumanLoadPeopleCount &&
                    seacdRoom.HumanLoadSH == stabroRoom.HumanLoadSH &&
                    seacdRoom.HumanLoadLH == stabroRoom.HumanLoadLH)
                {
                    return true;
                }
                return false;
            }

            public bool IsIndoorConditionEqual(
                IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                // The room ID and all eight summer and winter values (DB, RH, H, X) must match.
                if (seacdRoom.IndoorConditionRoomID == stabroRoom.IndoorConditionRoomID &&
                    seacdRoom.IndoorConditionSummerDB == stabroRoom.IndoorConditionSummerDB &&
                    seacdRoom.IndoorConditionSummerRH == stabroRoom.IndoorConditionSummerRH &&
                    seacdRoom.IndoorConditionSummerH == stabroRoom.IndoorConditionSummerH &&
                    seacdRoom.IndoorConditionSummerX == stabroRoom.IndoorConditionSummerX &&
                    seacdRoom.IndoorConditionWinterDB == stabroRoom.IndoorConditionWinterDB &&
                    seacdRoom.IndoorConditionWinterRH == stabroRoom.IndoorConditionWinterRH &&
                    seacdRoom.IndoorConditionWinterH == stabroRoom.IndoorConditionWinterH &&
                    seacdRoom.IndoorConditionWinterX == stabroRoom.IndoorConditionWinterX)
                {
                    return true;
                }
                return false;
            }

            public bool IsLightingLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                // Room IDs must match first; the ID then picks which fields are compared. ID 0
                // compares per-square-metre and per-room consumption. ID 10001 compares per-unit
                // consumption and unit count. Any other ID compares type, standard illumination,
                // consumption, corrected illumination and coefficient. Example: two rooms at ID 0
                // with equal per-square-metre and per-room values are equal even if their types
                // differ.
                if (seacdRoom.LightingLoadRoomID == stabroRoom.LightingLoadRoomID)
                {
                    switch (seacdRoom.LightingLoadRoomID)
                    {
                        case 0:
                            if (seacdRoom.LightingLoadPowerConsumptionPerSquareMeter == stabroRoom.LightingLoadPowerConsumptionPerSquareMeter &&
                                seacdRoom.LightingLoadPowerConsumptionPerRoom == stabroRoom.LightingLoadPowerConsumptionPerRoom)
                            {
                                return true;
                            }
                            // A failed branch breaks out to the shared false return below the
                            // switch.
                            break;
                        case 10001:
                            if (seacdRoom.LightingLoadPowerConsumptionPerUnit == stabroRoom.LightingLoadPowerConsumptionPerUnit &&
                                seacdRoom.LightingLoadUnitCount == stabroRoom.LightingLoadUnitCount)
                            {
                                return true;
                            }
                            break;
                        default:
                            if (seacdRoom.LightingLoadType == stabroRoom.LightingLoadType &&
                                seacdRoom.LightingLoadStandardIllumination == stabroRoom.LightingLoadStandardIllumination &&
                                seacdRoom.LightingLoadPowerConsumption == stabroRoom.LightingLoadPowerConsumption &&
                                seacdRoom.LightingLoadCorrectedIllumination == stabroRoom.LightingLoadCorrectedIllumination &&
                                seacdRoom.LightingLoadcorrectionCoef == stabroRoom.LightingLoadcorrectionCoef)
                            {
                                return true;
                            }
                            break;
                    }
                }
                return false;
            }

            public bool IsOtherLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                // All seven other-load fields, the room ID included, must match.
                if (seacdRoom.OtherLoadRoomID == stabroRoom.OtherLoadRoomID &&
                    seacdRoom.OtherLoadOAPowerConsumption == stabroRoom.OtherLoadOAPowerConsumption &&
                    seacdRoom.OtherLoadOALoadRate == stabroRoom.OtherLoadOALoadRate &&
                    seacdRoom.OtherLoadLargePowerConsumption == stabroRoom.OtherLoadLargePowerConsumption &&
                    seacdRoom.OtherLoadLargeLoadRate == stabroRoom.OtherLoadLargeLoadRate &&
                    seacdRoom.OtherLoadSH == stabroRoom.OtherLoadSH &&
                    seacdRoom.OtherLoadLH == stabroRoom.OtherLoadLH)
                {
                    return true;
                }
                return false;
            }

            public bool IsOutdoorAirLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                // Five fields, with no design or air-change values, and no requirement on
                // OutdoorAirDesignIsDirect on this path.
                if (seacdRoom.OutdoorAirPerPpeople == stabroRoom.OutdoorAirPerPpeople &&
                   seacdRoom.OutdoorAirPerRoom == stabroRoom.OutdoorAirPerRoom &&
                   seacdRoom.OutdoorAirIsCalc == stabroRoom.OutdoorAirIsCalc &&
                   seacdRoom.OutdoorAirSummerRate == stabroRoom.OutdoorAirSummerRate &&
                   seacdRoom.OutdoorAirWinterRate == stabroRoom.OutdoorAirWinterRate)
                {
                    return true;
                }
                return false;
            }

            public bool IsRoomEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom)
            {
                // Key fields plus area, both heights and volume must match. AreaExpression is not
                // compared, though UpdateRoomInfo copies it.
                if (seacdRoom.FloorName == stabroRoom.FloorName &&
                    seacdRoom.Name == stabroRoom.Name &&
                    seacdRoom.Number == stabroRoom.Number &&
                    seacdRoom.Area == stabroRoom.Area &&
                    seacdRoom.FloorHeight == stabroRoom.FloorHeight &&
                    seacdRoom.CeilingHeight == stabroRoom.CeilingHeight &&
                    seacdRoom.Volume == stabroRoom.Volume)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// One check per field group. Each check takes the project room first and the document room
        /// second; CheckMatch only calls them with both rooms present.
        /// </summary>
        public interface IDocumentComparable
        {
            bool IsRoomEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom);

            bool IsAirConditionCalcTypeEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom);

            bool IsIndoorConditionEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom);

            bool IsLightingLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom);

            bool IsHumanLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom);

            bool IsOtherLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom);

            bool IsDraftLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom);
            
            bool IsOutdoorAirLoadEqual(IAlmRoom seacdRoom, IAlmRoom stabroRoom);
        }

        /// <summary>
        /// Static and replaced by every constructor; ExportGrid.RowItems passes it to each new
        /// ExportCondition.
        /// </summary>
        private static IDocumentComparable DocumentComparable;

        /// <summary>
        /// Applies the checked rows to the R06 document in place and saves it to OutputPath. Header
        /// data goes first, then indoor conditions, then rooms. UpdateIndoorCondition searches
        /// almDocument.IndoorConditions, so it sees that list as it stands after
        /// SetIndoorConditions.
        /// </summary>
        private void UpdateStabroR06(Belnedex.Stabro.AcLoad7.Model.AlmDocument almDocument)
        {
            if (isUpdateBuildingInfo)
            {
                StabroAlFileExportR06.SetDesignConditionData(almDocument, project);
            }

            if (isUpdateOutdoorCondition)
            {
                StabroAlFileExportR06.SetDesignDistrictData(almDocument, almMasterR06, project, false);
            }

            StabroAlFileExportR06.SetIndoorConditions(almDocument, almMasterR06, project);

            // IDの開始値取得
            int roomId = 1;
            // New room IDs start after the largest existing ID, or at 1 for an empty list. For
            // example, existing IDs 3 and 7 give new rooms 8, 9 and so on.
            if (almDocument.Rooms.Any())
            {
                roomId = almDocument.Rooms.Max(x => x.ID) + 1;
            }
            // zoneId becomes the first zone that no zone names as its parent, that is a zone
            // without children. notfound is true when the zone has children. With no zones, or
            // none qualifying, zoneId stays 0.
            var zoneId = 0;

            foreach (var zone in almDocument.Zones)
            {
                var notfound = almDocument.Zones.Any(item => item.ParentID == zone.ID);
                if (!notfound)
                {
                    zoneId = zone.ID;
                    break;
                }
            }
            // Rows are applied in grid order, so appended rooms get their IDs in that order.
            foreach (var condition in ExportEditGrid.RowItems)
            {
                if (!condition.IsUpdate)
                {
                    continue;
                }

                // Project-only row: roomId++ gives the project-side adapter the next free ID, and
                // ZoneID places it under the chosen zone. The wrapped R06 room is then appended to
                // the document. The cast requires the adapter to be an AlmRoomAdapterR06.
                if (condition.IsSeacdOnly)
                {
                    // Stabroにない場合は追加
                    condition.SeacdRoom.ID = roomId++;
                    condition.SeacdRoom.ZoneID = zoneId;
                    var stabroR06Room = ((AlmRoomAdapterR06)condition.SeacdRoom).AlmRoom;
                    almDocument.Rooms.Add(stabroR06Room);
                    continue;
                }

                // Paired row: each Update* method copies its group only when that group's equality
                // flag is false, writing through the document-side IAlmRoom.
                UpdateRoomInfo(condition.StabroRoom, condition);
                UpdateLoadKbn(condition.StabroRoom, condition);
                UpdateIndoorCondition(condition.StabroRoom, condition, almDocument);
                UpdateLightingLoad(condition.StabroRoom, condition);
                UpdateHumanLoad(condition.StabroRoom, condition);
                UpdateOtherLoad(condition.StabroRoom, condition);
                UpdateDraftLoad(condition.StabroRoom, condition);
                // The R06 outdoor-air step also changes rows whose outdoor-air values are equal,
                // because it sets OutdoorAirDesignIsDirect before its check.
                UpdateOutdoorAirLoadR06(condition.StabroRoom, condition);
            }
            // Saved only after all rows are applied. An exception earlier stops this method before
            // the save and is caught in OkExecute.
            almDocument.SaveFileForApp(OutputPath);
        }

        /// <summary>
        /// R03 counterpart of UpdateStabroR06 without the indoor-condition list step. Indoor values
        /// go through UpdateIndoorCondition_Old, which copies the project's room ID directly.
        /// </summary>
        private void UpdateStabroR03(Belnedex.Stabro.AcLoad6.Model.AlmDocument almDocument)
        {
            if (isUpdateBuildingInfo)
            {
                StabroAlFileExportR03.SetDesignConditionData(almDocument, project);
            }

            if (isUpdateOutdoorCondition)
            {
                StabroAlFileExportR03.SetDesignDistrictData(almDocument, almMasterR03, project, false);
            }

            // IDの開始値取得
            int roomId = 1;
            if (almDocument.Rooms.Any())
            {
                roomId = almDocument.Rooms.Max(x => x.ID) + 1;
            }
            var zoneId = 0;

            foreach (var zone in almDocument.Zones)
            {
                var notfound = almDocument.Zones.Any(item => item.ParentID == zone.ID);
                if (!notfound)
                {
                    zoneId = zone.ID;
                    break;
                }
            }

            foreach (var condition in ExportEditGrid.RowItems)
            {
                if (!condition.IsUpdate)
                {
                    continue;
                }

                if (condition.IsSeacdOnly)
                {
                    // Stabroにない場合は追加
                    condition.SeacdRoom.ID = roomId++;
                    condition.SeacdRoom.ZoneID = zoneId;
                    // The cast requires the project room adapter to be an AlmRoomAdapterR03.
                    var stabroR03Room = ((AlmRoomAdapterR03)condition.SeacdRoom).AlmRoom;
                    almDocument.Rooms.Add(stabroR03Room);
                    continue;
                }

                UpdateRoomInfo(condition.StabroRoom, condition);
                UpdateLoadKbn(condition.StabroRoom, condition);
                UpdateIndoorCondition_Old(condition.StabroRoom, condition);
                UpdateLightingLoad(condition.StabroRoom, condition);
                UpdateHumanLoad(condition.StabroRoom, condition);
                UpdateOtherLoad(condition.StabroRoom, condition);
                UpdateDraftLoad(condition.StabroRoom, condition);
                UpdateOutdoorAirLoadR03(condition.StabroRoom, condition);
            }
            // R03 documents are saved with SaveFileForApp, as R06 documents are.
            almDocument.SaveFileForApp(OutputPath);
        }

        /// <summary>
        /// The H30 edition follows UpdateStabroR03; its outdoor-air comparison covers the values
        /// copied by UpdateOutdoorAirLoadH30.
        /// </summary>
        private void UpdateStabroH30(Belnedex.Stabro.AcLoad.Model.AlmDocument almDocument)
        {
            // Header updates follow the two flags; the H30 SetDesignDistrictData call takes no
            // fourth argument.
            if (isUpdateBuildingInfo)
            {
                StabroAlFileExportH30.SetDesignConditionData(almDocument, project);
            }

            if (isUpdateOutdoorCondition)
            {
                StabroAlFileExportH30.SetDesignDistrictData(almDocument, almMasterH30, project);
            }

            int roomId = 1;
            if (almDocument.Rooms.Any())
            {
                roomId = almDocument.Rooms.Max(x => x.ID) + 1;
            }
            var zoneId = 0;
            // Same leaf-zone search as the R03 and R06 methods; zoneId stays 0 when no zone
            // qualifies.
            foreach (var zone in almDocument.Zones)
            {
                if (!almDocument.Zones.Any(item => item.ParentID == zone.ID))
                {
                    zoneId = zone.ID;
                    break;
                }
            }

            foreach (var condition in ExportEditGrid.RowItems)
            {
                if (!condition.IsUpdate)
                {
                    continue;
                }

                if (condition.IsSeacdOnly)
                {
                    condition.SeacdRoom.ID = roomId++;
                    condition.SeacdRoom.ZoneID = zoneId;
                    // The cast requires the project room adapter to be an AlmRoomAdapterH30.
                    almDocument.Rooms.Add(((AlmRoomAdapterH30)condition.SeacdRoom).AlmRoom);
                    continue;
                }

                UpdateRoomInfo(condition.StabroRoom, condition);
                UpdateLoadKbn(condition.StabroRoom, condition);
                UpdateIndoorCondition_Old(condition.StabroRoom, condition);
                UpdateLightingLoad(condition.StabroRoom, condition);
                UpdateHumanLoad(condition.StabroRoom, condition);
                UpdateOtherLoad(condition.StabroRoom, condition);
                UpdateDraftLoad(condition.StabroRoom, condition);
                // H30 uses its own outdoor-air copy, which does not touch
                // OutdoorAirDesignIsDirect.
                UpdateOutdoorAirLoadH30(condition.StabroRoom, condition);
            }
            // The H30 document is saved with SaveFile rather than SaveFileForApp.
            almDocument.SaveFile(OutputPath);
        }

        /// <summary>
        /// Copies five outdoor-air fields from the project room when the H30 check found a
        /// difference.
        /// </summary>
        private void UpdateOutdoorAirLoadH30(IAlmRoom stabroRoom, ExportCondition condition)
        {
            if (!condition.IsOutdoorAirLoadEqual)
            {
                stabroRoom.OutdoorAirPerPpeople = condition.SeacdRoom.OutdoorAirPerPpeople;
                stabroRoom.OutdoorAirPerRoom = condition.SeacdRoom.OutdoorAirPerRoom;
                stabroRoom.OutdoorAirIsCalc = condition.SeacdRoom.OutdoorAirIsCalc;
                stabroRoom.OutdoorAirSummerRate = condition.SeacdRoom.OutdoorAirSummerRate;
                stabroRoom.OutdoorAirWinterRate = condition.SeacdRoom.OutdoorAirWinterRate;
            }
        }

        /// <summary>
        /// Copies key fields, area expression, area, heights and volume as one block when any
        /// compared room field differs. Under HitFloorRoomNumber this can rename the document room
        /// to the project room's name.
        /// </summary>
        private void UpdateRoomInfo(IAlmRoom stabroRoom, ExportCondition condition)
        {
            if (!condition.IsRoomEqual)
            {
                stabroRoom.FloorName = condition.SeacdRoom.FloorName;
                stabroRoom.Number = condition.SeacdRoom.Number;
                stabroRoom.Name = condition.SeacdRoom.Name;
                stabroRoom.AreaExpression = condition.SeacdRoom.AreaExpression;
                stabroRoom.Area = condition.SeacdRoom.Area;
                stabroRoom.FloorHeight = condition.SeacdRoom.FloorHeight;
                stabroRoom.CeilingHeight = condition.SeacdRoom.CeilingHeight;
                stabroRoom.Volume = condition.SeacdRoom.Volume;
            }
        }

        /// <summary>
        /// Copies the load calculation type only when the two types differ.
        /// </summary>
        private void UpdateLoadKbn(IAlmRoom stabroRoom, ExportCondition condition)
        {
            if (!condition.IsAirConditionCalcTypeEqual)
            {
                stabroRoom.AirconCalcType = condition.SeacdRoom.AirconCalcType;
            }
        }

        /// <summary>
        /// Used on the R03 and H30 paths: copies the project's indoor-condition room ID unchanged,
        /// together with the eight values.
        /// </summary>
        private void UpdateIndoorCondition_Old(IAlmRoom stabroRoom, ExportCondition condition)
        {
            if (!condition.IsIndoorConditionEqual)
            {
                stabroRoom.IndoorConditionRoomID = condition.SeacdRoom.IndoorConditionRoomID;
                stabroRoom.IndoorConditionSummerDB = condition.SeacdRoom.IndoorConditionSummerDB;
                stabroRoom.IndoorConditionSummerRH = condition.SeacdRoom.IndoorConditionSummerRH;
                stabroRoom.IndoorConditionSummerH = condition.SeacdRoom.IndoorConditionSummerH;
                stabroRoom.IndoorConditionSummerX = condition.SeacdRoom.IndoorConditionSummerX;
                stabroRoom.IndoorConditionWinterDB = condition.SeacdRoom.IndoorConditionWinterDB;
                stabroRoom.IndoorConditionWinterRH = condition.SeacdRoom.IndoorConditionWinterRH;
                stabroRoom.IndoorConditionWinterH = condition.SeacdRoom.IndoorConditionWinterH;
                stabroRoom.IndoorConditionWinterX = condition.SeacdRoom.IndoorConditionWinterX;
            }
        }

        /// <summary>
        /// R06 indoor copy: the room ID comes from the document's IndoorConditions entry with the
        /// same UID when one exists, otherwise from the project room. Example: if the project UID
        /// matches the document's third entry, stabroRoom gets that entry's ID instead of the
        /// project's ID. FindIndex returns -1 when nothing matches.
        /// </summary>
        private void UpdateIndoorCondition(IAlmRoom stabroRoom, ExportCondition condition, Belnedex.Stabro.AcLoad7.Model.AlmDocument almDocument)
        {
            if (!condition.IsIndoorConditionEqual)
            {
                var idx = almDocument.IndoorConditions.FindIndex(x => x.Uid == condition.SeacdRoom.IndoorConditionUID);
                if (idx < 0)
                {
                    stabroRoom.IndoorConditionRoomID = condition.SeacdRoom.IndoorConditionRoomID;
                }
                else
                {
                    stabroRoom.IndoorConditionRoomID = almDocument.IndoorConditions[idx].ID;
                }

                stabroRoom.IndoorConditionSummerDB = condition.SeacdRoom.IndoorConditionSummerDB;
                stabroRoom.IndoorConditionSummerRH = condition.SeacdRoom.IndoorConditionSummerRH;
                stabroRoom.IndoorConditionSummerH = condition.SeacdRoom.IndoorConditionSummerH;
                stabroRoom.IndoorConditionSummerX = condition.SeacdRoom.IndoorConditionSummerX;
                stabroRoom.IndoorConditionWinterDB = condition.SeacdRoom.IndoorConditionWinterDB;
                stabroRoom.IndoorConditionWinterRH = condition.SeacdRoom.IndoorConditionWinterRH;
                stabroRoom.IndoorConditionWinterH = condition.SeacdRoom.IndoorConditionWinterH;
                stabroRoom.IndoorConditionWinterX = condition.SeacdRoom.IndoorConditionWinterX;
            }
        }

        /// <summary>
        /// All ten lighting fields are copied whatever the lighting room ID, so fields that the
        /// comparison skips for that ID are overwritten too.
        /// </summary>
        private void UpdateLightingLoad(IAlmRoom stabroRoom, ExportCondition condition)
        {
            if (!condition.IsLightingLoadEqual)
            {
                stabroRoom.LightingLoadRoomID = condition.SeacdRoom.LightingLoadRoomID;
                stabroRoom.LightingLoadPowerConsumptionPerUnit = condition.SeacdRoom.LightingLoadPowerConsumptionPerUnit;
                stabroRoom.LightingLoadUnitCount = condition.SeacdRoom.LightingLoadUnitCount;
                stabroRoom.LightingLoadType = condition.SeacdRoom.LightingLoadType;
                stabroRoom.LightingLoadStandardIllumination = condition.SeacdRoom.LightingLoadStandardIllumination;
                stabroRoom.LightingLoadPowerConsumption = condition.SeacdRoom.LightingLoadPowerConsumption;
                stabroRoom.LightingLoadCorrectedIllumination = condition.SeacdRoom.LightingLoadCorrectedIllumination;
                stabroRoom.LightingLoadcorrectionCoef = condition.SeacdRoom.LightingLoadcorrectionCoef;
                stabroRoom.LightingLoadPowerConsumptionPerSquareMeter = condition.SeacdRoom.LightingLoadPowerConsumptionPerSquareMeter;
                stabroRoom.LightingLoadPowerConsumptionPerRoom = condition.SeacdRoom.LightingLoadPowerConsumptionPerRoom;
            }
        }

        /// <summary>
        /// Copies room ID, people count and both heat values, and sets density to null.
        /// </summary>
        private void UpdateHumanLoad(IAlmRoom stabroRoom, ExportCondition condition)
        {
            if (!condition.IsHumanLoadEqual)
            {
                stabroRoom.HumanLoadRoomID = condition.SeacdRoom.HumanLoadRoomID;
                stabroRoom.HumanLoadPeopleDensity = null;
                stabroRoom.HumanLoadPeopleCount = condition.SeacdRoom.HumanLoadPeopleCount;
                stabroRoom.HumanLoadSH = condition.SeacdRoom.HumanLoadSH;
                stabroRoom.HumanLoadLH = condition.SeacdRoom.HumanLoadLH;
            }
        }

        /// <summary>
        /// Copies all seven other-load fields when any of them differs.
        /// </summary>
        private void UpdateOtherLoad(IAlmRoom stabroRoom, ExportCondition condition)
        {
            if (!condition.IsOtherLoadEqual)
            {
                stabroRoom.OtherLoadRoomID = condition.SeacdRoom.OtherLoadRoomID;
                stabroRoom.OtherLoadOAPowerConsumption = condition.SeacdRoom.OtherLoadOAPowerConsumption;
                stabroRoom.OtherLoadOALoadRate = condition.SeacdRoom.OtherLoadOALoadRate;
                stabroRoom.OtherLoadLargePowerConsumption = condition.SeacdRoom.OtherLoadLargePowerConsumption;
                stabroRoom.OtherLoadLargeLoadRate = condition.SeacdRoom.OtherLoadLargeLoadRate;
                stabroRoom.OtherLoadSH = condition.SeacdRoom.OtherLoadSH;
                stabroRoom.OtherLoadLH = condition.SeacdRoom.OtherLoadLH;
            }
        }

        /// <summary>
        /// Only changes data on the H30 path, because the R03 and R06 comparers report draft loads
        /// as always equal.
        /// </summary>
        private void UpdateDraftLoad(IAlmRoom stabroRoom, ExportCondition condition)
        {
            if (!condition.IsDraftLoadEqual)
            {
                stabroRoom.DraftLoadDoorSummerVentilationCount = condition.SeacdRoom.DraftLoadDoorSummerVentilationCount;
                stabroRoom.DraftLoadDoorSummerAirVolume = condition.SeacdRoom.DraftLoadDoorSummerAirVolume;
                stabroRoom.DraftLoadDoorWinterVentilationCount = condition.SeacdRoom.DraftLoadDoorWinterVentilationCount;
                stabroRoom.DraftLoadDoorWinterAirVolume = condition.SeacdRoom.DraftLoadDoorWinterAirVolume;
            }
        }

        private void UpdateOutdoorAirLoadR06(IAlmRoom stabroRoom, ExportCondition condition)
        {//ST06-257-03 STABRO裏仕様追加に伴い、すべて「値あり」かつ「同一の値」を設定することとします。
            // Runs for every updated paired row, even when the outdoor-air values already match.
            stabroRoom.OutdoorAirDesignIsDirect = true;
            // Copies eight fields, more than the comparison checks, including per-room air and
            // per-room ventilation.
            if (!condition.IsOutdoorAirLoadEqual)
            {
                stabroRoom.OutdoorAirPerPpeople = condition.SeacdRoom.OutdoorAirPerPpeople;
                stabroRoom.OutdoorAirPerRoom = condition.SeacdRoom.OutdoorAirPerRoom;
                stabroRoom.OutdoorAirTimes = condition.SeacdRoom.OutdoorAirTimes;
                stabroRoom.OutdoorAirPerRoomVentilation = condition.SeacdRoom.OutdoorAirPerRoomVentilation;
                stabroRoom.OutdoorAirDesign = condition.SeacdRoom.OutdoorAirDesign;
                stabroRoom.OutdoorAirIsCalc = condition.SeacdRoom.OutdoorAirIsCalc;
                stabroRoom.OutdoorAirSummerRate = condition.SeacdRoom.OutdoorAirSummerRate;
                stabroRoom.OutdoorAirWinterRate = condition.SeacdRoom.OutdoorAirWinterRate;
            }
        }

        /// <summary>
        /// Same steps as UpdateOutdoorAirLoadR06, used on the R03 path.
        /// </summary>
        private void UpdateOutdoorAirLoadR03(IAlmRoom stabroRoom, ExportCondition condition)
        {//ST06-257-03 STABRO裏仕様追加に伴い、すべて「値あり」かつ「同一の値」を設定することとします。
            stabroRoom.OutdoorAirDesignIsDirect = true;
            if (!condition.IsOutdoorAirLoadEqual)
            {
                stabroRoom.OutdoorAirPerPpeople = condition.SeacdRoom.OutdoorAirPerPpeople;
                stabroRoom.OutdoorAirPerRoom = condition.SeacdRoom.OutdoorAirPerRoom;
                stabroRoom.OutdoorAirTimes = condition.SeacdRoom.OutdoorAirTimes;
                stabroRoom.OutdoorAirPerRoomVentilation = condition.SeacdRoom.OutdoorAirPerRoomVentilation;
                stabroRoom.OutdoorAirDesign = condition.SeacdRoom.OutdoorAirDesign;
                stabroRoom.OutdoorAirIsCalc = condition.SeacdRoom.OutdoorAirIsCalc;
                stabroRoom.OutdoorAirSummerRate = condition.SeacdRoom.OutdoorAirSummerRate;
                stabroRoom.OutdoorAirWinterRate = condition.SeacdRoom.OutdoorAirWinterRate;
            }
        }

        /// <summary>
        /// Runs the export: checks there is something to write, asks for the output file, applies
        /// the edition's update and closes the view. The edition comes from the project's
        /// BuildingInfo.StabroNumber. It must match the constructor used, because only that
        /// edition's document field is set.
        /// </summary>
        private void OkExecute()
        {
            SetOkButtonFocus();
            var captions = new Dictionary<Model.ModelConstants.StabroNumbers, string>()
            {{ Model.ModelConstants.StabroNumbers.平成30年版, "STABRO負荷計算H30ファイルのエクスポート" },
             { Model.ModelConstants.StabroNumbers.令和03年版, "STABRO負荷計算R3ファイルのエクスポート" },
             { Model.ModelConstants.StabroNumbers.令和06年版, "STABRO負荷計算R6ファイルのエクスポート" } };
            var cap = "STABRO負荷計算R6ファイルのエクスポート";
            // cap is looked up by the project's edition and used as the dialog title and message
            // caption.
            captions.TryGetValue(project.BuildingInfo.StabroNumber, out cap);

            // Export goes ahead when any row is checked or either header flag is set. For example,
            // no checked rows with building-info update on still writes a file.
            if (IsCheckUpdateData() || isUpdateBuildingInfo || isUpdateOutdoorCondition)
            {
                var dialog = new SaveFileDialog
                {
                    Title = cap,
                    InitialDirectory = Root.GetFileAccessDirPath(),
                    FileName = System.IO.Path.GetFileName(StabroPath),
                    Filter = dialogFilter
                };

                System.Exception exception;
                // Any result other than true goes to the else branch, which reports an error only
                // when an exception was returned.
                if (FileTools.ShowDialog(dialog, out exception) == true)
                {
                    try
                    {
                        // OutputPath must be set before the update methods run, because they save
                        // to it. The chosen folder is also stored in Root.FileAccessDirPath.
                        OutputPath = dialog.FileName;
                        Root.FileAccessDirPath = System.IO.Path.GetDirectoryName(dialog.FileName);
                        // Only the three listed editions write anything; any other value skips the
                        // switch and still reaches the lines after it.
                        switch (this.project.BuildingInfo.StabroNumber)
                        {
                            case Model.ModelConstants.StabroNumbers.平成30年版:
                                UpdateStabroH30(almDocumentH30);
                                break;

                            case Model.ModelConstants.StabroNumbers.令和03年版:
                                UpdateStabroR03(almDocumentR03);
                                break;

                            case Model.ModelConstants.StabroNumbers.令和06年版:
                                UpdateStabroR06(almDocumentR06);
                                break;
                        }
                        // The match condition is saved to the project only after the update has
                        // finished without an exception.
                        project.Properties.MatchCondition = matchCondition.Value;
                        EnterCloseView();
                    }
                    catch (System.Exception e)
                    {
                        // Any failure while updating or saving is shown with its message and the
                        // view closes. The project's match condition is not saved in that case.
                        ShowMessage(e.Message, cap, MessageBoxButton.OK, MessageBoxImage.None);
                        CloseView();
                    }
                }
                else
                {
                    // A cancel without an exception returns without closing the view.
                    if(exception!=null)
                    Belnedex.Seacd.Logic.ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exception);
                    return;
                }
            }
            else
            {
                // Nothing to export: a warning is shown and the view stays open.
                ShowOKMessage("更新するデータが1件も選択されていません。", cap);
            }
        }
        /// <summary>
        /// Messages go through Messenger instead of calling a message box directly.
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            Messenger.Send(new MessengerMessage(message, caption, button, icon));
        private MessageBoxResult ShowOKMessage(string message, string caption) =>
            ShowMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);

        /// <summary>
        /// Set once by the edition's constructor and used only as the save dialog's Filter.
        /// </summary>
        private readonly string dialogFilter;
    }
}
