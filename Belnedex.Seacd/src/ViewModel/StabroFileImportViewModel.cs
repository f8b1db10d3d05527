/*
 * Imports room, ventilation, load and building data from a parsed STABRO load-calculation document
 * into the current SeACD project through an import dialog. The constructor builds two
 * ImportRoomInfo lists, one from the document and one from the project's existing rooms, and hands
 * both to ImportGrid, which pairs them under the selected MatchConditions and caches one
 * ImportCondition list per condition in the view model. Each ImportCondition asks the shared
 * IDocumentComparable (DocumentComparableR03) which sections differ, and those flags drive the
 * grid's marker columns, its colouring and locking, and which Update* methods later copy data.
 * OkExecute checks the outdoor-condition master limit and the room limit, asks for confirmation,
 * and then UpdateRoomR03 writes building info, the outdoor condition and every checked row into
 * the project before the match condition is saved back to the project properties.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.ModelConstants;
using Belnedex.Stabro.AcLoad6.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// View model for the import dialog; its boolean pairs back radio-button choices,
    /// MatchCondition selects which room pairing the grid shows, and OkCommand performs the actual
    /// write into the project.
    /// </summary>
    public class StabroFileImportViewModel : ViewModelBase
    {
        /// <summary>
        /// Target of the import; rooms, floors, building info, outdoor-condition masters and
        /// project properties are all changed through this reference in UpdateRoomR03 and
        /// OkExecute.
        /// </summary>
        private readonly Project project;
        /// <summary>
        /// Parsed STABRO document; source of building info, outdoor conditions and the imported
        /// room data.
        /// </summary>
        private readonly AlmDocument almDocument;
        /// <summary>
        /// Master data read alongside the document; GetCurrentOutdoorConditionMaster checks whether
        /// the document's outdoor-condition ID appears in its OutdoorConditions list.
        /// </summary>
        private readonly AlmMaster almMaster;
        /// <summary>
        /// Nullable because it is copied from project properties; RowItems, UpdateVentilation,
        /// DocumentComparableR03 and OkExecute cast it to MatchConditions, so it must hold a value
        /// by then or the cast throws InvalidOperationException.
        /// </summary>
        private MatchConditions? matchCondition;
        /// <summary>
        /// Created lazily by ImportGrid.RowItems and keyed by match condition, so each pairing is
        /// built only once and the same ImportCondition objects are reused when the user switches
        /// back to a condition.
        /// </summary>
        private Dictionary<MatchConditions, IList<ImportCondition>> importConditionDic;
        /// <summary>
        /// Starts true; the constructor turns it off when the project already has a building
        /// Subject, so existing building info is kept unless the user opts in.
        /// </summary>
        private bool isUpdateBuildingInfo = true;
        /// <summary>
        /// Starts false; the constructor turns it on for a new project or when the project's
        /// outdoor condition number or name differs from the document's.
        /// </summary>
        private bool isUpdateOutdoorCondition;
        /// <summary>
        /// Room limit of the current edition, fixed at construction and used both by
        /// IsCheckRowCount and by the per-room guard in UpdateRoomR03.
        /// </summary>
        private readonly int maxRoomCount;

        /// <summary>
        /// マッチング条件リスト
        /// </summary>
        public List<NameValuePair<MatchConditions>> MatchConditionList { get; } = new List<NameValuePair<MatchConditions>>()
        {
            new NameValuePair<MatchConditions>(MatchConditions.HitAll.DisplayName(),MatchConditions.HitAll),
            new NameValuePair<MatchConditions>(MatchConditions.HitFloorRoomNumber.DisplayName(),MatchConditions.HitFloorRoomNumber),
            new NameValuePair<MatchConditions>(MatchConditions.HitFloorRoomName.DisplayName(),MatchConditions.HitFloorRoomName)
        };
        /// <summary>
        /// Static, so all instances share one comparer; each constructor replaces it with a
        /// comparer bound to the newest view model, and ImportGrid passes it into every
        /// ImportCondition it creates.
        /// </summary>
        private static IDocumentComparable DocumentComparable;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StabroFileImportViewModel(Project project, AlmDocument almDocument, AlmMaster almMaster, string stabroPath, bool isNew = false)
        {
            // Stored first because the comparer, grid and flag logic below all read these fields.
            this.project = project;
            this.almDocument = almDocument;
            this.almMaster = almMaster;

            // 現在のマッチング条件
            matchCondition = project.Properties.MatchCondition;

            // バージョンに応じた比較クラス
            DocumentComparable = new DocumentComparableR03(this);

            // STABROファイルのインポートデータ
            var importRoomInfoList = StaborAlFileImportR03.CreateImportRoomInfoList(this.almDocument, this.almMaster);

            // SeACDのインポートデータ
            var seacdRoomInfoList = new List<ImportRoomInfo>();
            // Every existing project room becomes one ImportRoomInfo in container order; this list
            // is the SeaCD side of every pairing and the order of the first grid rows.
            foreach (var room in this.project.RoomContainer.Items)
            {
                seacdRoomInfoList.Add(new ImportRoomInfo(room));
            }

            // Built after matchCondition and DocumentComparable are set, since ImportGrid.RowItems
            // reads both the first time rows are built.
            ImportEditGrid = new ImportGrid(this, importRoomInfoList, seacdRoomInfoList);
            // Only the file name part of the path is kept for display.
            FileName = Path.GetFileName(stabroPath);
            // A non-empty Subject means building info already exists, so overwriting it defaults
            // to off and the user must choose it.
            if (!string.IsNullOrEmpty(this.project.BuildingInfo.Subject))
            {
                isUpdateBuildingInfo = false;
            }
            // Example: document outdoor condition with ID 5 and name X against a project condition
            // numbered 5 and named X leaves the flag false unless isNew; a different number or
            // name, or a new project, turns the update on.
            if (isNew || this.project.BuildingInfo.OutdoorCondition.Number != this.almDocument.OutdoorCondition.ID || this.project.BuildingInfo.OutdoorCondition.Name != this.almDocument.OutdoorCondition.Name)
            {
                isUpdateOutdoorCondition = true;
            }
            // Read once here; later room additions compare against this fixed value even if the
            // edition mode changes.
            maxRoomCount = EditionManager.GetMaxRoomCount(Root.EditionMode);

            // Both commands are always executable; Cancel only calls CloseView, so nothing is
            // written to the project on that path.
            OkCommand = new DelegateCommand(() => true, OkExecute);
            CancelCommand = new DelegateCommand(() => true, () => CloseView());
        }
        /// <summary>
        /// 編集グリッド
        /// </summary>
        public ImportGrid ImportEditGrid { get; }
        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName { get; }
        /// <summary>
        /// 建物情報を更新するか
        /// </summary>
        public bool IsUpdateBuildingInfo
        {
            get
            {
                return isUpdateBuildingInfo;
            }
            set
            {
                // Only a true value is stored: clearing this radio option sends false, which is
                // ignored, and the paired IsNotUpdateBuildingInfo setter records the other choice.
                if (value)
                {
                    isUpdateBuildingInfo = value;
                    // プロパティの連動
                    this.OnBindReset();
                }
            }
        }
        /// <summary>
        /// 建物情報を更新しないか
        /// </summary>
        public bool IsNotUpdateBuildingInfo
        {
            get
            {
                return !isUpdateBuildingInfo;
            }
            set
            {
                // Selecting this option stores false in isUpdateBuildingInfo; a false write is
                // ignored, matching the paired property so the two never disagree.
                if (value)
                {
                    isUpdateBuildingInfo = !value;
                    // プロパティの連動
                    this.OnBindReset();
                }
            }
        }
        /// <summary>
        /// 屋外条件を更新するか
        /// </summary>
        public bool IsUpdateOutdoorCondition
        {
            get
            {
                return isUpdateOutdoorCondition;
            }
            set
            {
                // Same radio-pair rule as IsUpdateBuildingInfo: false writes are ignored and the
                // paired property stores the opposite choice.
                if (value)
                {
                    isUpdateOutdoorCondition = value;
                    // プロパティの連動
                    this.OnBindReset();
                }
            }
        }

        /// <summary>
        /// 屋外条件を更新しないか
        /// </summary>
        public bool IsNotUpdateOutdoorCondition
        {
            get
            {
                return !isUpdateOutdoorCondition;
            }
            set
            {
                // Selecting "do not update" stores false in isUpdateOutdoorCondition; a false
                // write is ignored.
                if (value)
                {
                    isUpdateOutdoorCondition = !value;
                    // プロパティの連動
                    this.OnBindReset();
                }
            }
        }

        /// <summary>
        /// マッチング条件
        /// </summary>
        public MatchConditions? MatchCondition
        {
            get
            {
                return matchCondition;
            }
            set
            {
                // Any new value, null included, is stored and then ImportEditGrid.Update runs
                // before bindings reset; rows for a condition seen before come back from
                // importConditionDic rather than being rebuilt.
                matchCondition = value;
                ImportEditGrid.Update();
                // プロパティの連動
                this.OnBindReset();
            }
        }

        /// <summary>
        /// OKコマンド
        /// </summary>
        public System.Windows.Input.ICommand OkCommand { get; }

        /// <summary>
        /// キャンセルコマンド
        /// </summary>
        public System.Windows.Input.ICommand CancelCommand { get; }

        /// <summary>
        /// Delegates to the row's IsAllMatch; row must be a valid index into RowItems or the
        /// indexer throws.
        /// </summary>
        public bool IsAllMatch(int row)
        {
            return ImportEditGrid.RowItems[row].IsAllMatch;
        }
        /// <summary>
        /// 色表示しているかどうかを返す。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public bool IsMatch(int row, int col)
        {
            var rowItem = this.ImportEditGrid.GetRowItem(row);
            if (!rowItem.IsSeacdOnly) //SeaCD は常に色表にするので。
            {
                // Only the three SeaCD name columns can report a mismatch; import-only rows return
                // false in them because there is no SeaCD room to compare, and every other column
                // falls through to true.
                switch (col)
                {
                    // IsMatchFoor compares the display floor names, so a blank imported floor
                    // reads as 未設定 here.
                    case (int)ImportGrid.ImportCols.SeACD_階: //4
                        return !rowItem.IsImportOnly && rowItem.IsMatchFoor;
                    case (int)ImportGrid.ImportCols.SeACD_室番号: //5
                        return !rowItem.IsImportOnly && rowItem.IsMatchRoomNo;
                    case (int)ImportGrid.ImportCols.SeACD_室名: //6
                        return !rowItem.IsImportOnly && rowItem.IsMatchRoomName;
                }
            }

            // SeaCD-only rows and all columns other than the three above end here as matched.
            return true;
        }

        /// <summary>
        /// True when at least one row has its update check set; an empty grid gives false.
        /// </summary>
        private bool IsCheckUpdateData()
        {
            return this.ImportEditGrid.RowItems.Any(item => item.IsUpdate);
        }

        /// <summary>
        /// Adds the rooms that would be appended to the next free Row index rather than to the room
        /// count, so gaps in Row numbering still use up capacity.
        /// </summary>
        private bool IsCheckRowCount()
        {
            // 室数チェック
            var updateRoomCount = this.ImportEditGrid.RowItems.Count(item => item.IsUpdate && item.IsImportOnly);
            // Example: existing rooms with Row values 0, 1 and 4 give 5; with 3 import-only rows
            // checked the total is 8, allowed only if maxRoomCount is at least 8. An empty project
            // gives 0.
            var haveRoomMax = this.project.RoomContainer.Items.Any() ? this.project.RoomContainer.Items.Max(item => item.Row) + 1 : 0;
            return (updateRoomCount + haveRoomMax) <= maxRoomCount;
        }


        /// <summary>
        /// 屋外条件が更新可能かチェックする
        /// </summary>
        /// <returns></returns>
        private bool IsCheckOutdoorConditionMaster()
        {
            // When the outdoor condition is not being updated no master can be added, so the check
            // passes.
            if (!isUpdateOutdoorCondition)
            {
                return true;
            }
            var outdoorConditionMaster = this.GetCurrentOutdoorConditionMaster();
            // Passes when a matching master already exists, since nothing will be added, or when
            // fewer than 100 editable masters exist, so adding one keeps the editable count at 100
            // or below; read-only masters are not counted.
            return outdoorConditionMaster != null || this.project.BuildingInfo.OutdoorConditionMasterContainer.Items.Where(item => !item.IsReadOnly).Count() < 100;
        }

        /// <summary>
        /// 室データの更新
        /// </summary>
        private void UpdateRoomR03()
        {
            // Set on every confirmed import, whether or not any room row is checked.
            project.Properties.IsOutdoorAirLoadManualInput = true;

            // Building info and then the outdoor condition are written before any room, each only
            // when its flag is on.
            if (isUpdateBuildingInfo)
            {
                UpdateBuildingInfo();
            }

            if (isUpdateOutdoorCondition)
            {
                UpdateOutdoorCondition();
            }

            // Rows are processed in grid order; unchecked rows are left untouched, and SeaCD-only
            // and full-match rows start unchecked with their checkbox locked.
            foreach (var condition in this.ImportEditGrid.RowItems)
            {
                // For matched rows each Update* call below re-checks its own section flag, which
                // was computed when the ImportCondition was built; only the GroupUid reset happens
                // unconditionally.
                if (condition.IsUpdate)
                {
                    if (condition.IsImportOnly) // SeACDにデータが無い場合は追加
                    {
                        // Rooms past the edition limit are skipped silently here; IsCheckRowCount
                        // has already run against the same limit in OkExecute.
                        var roomCount = project.RoomContainer.Items.Count;
                        if (roomCount < maxRoomCount)
                        {
                            // maxRow starts at -1 for an empty project, so the first added room
                            // gets Row 0.
                            var maxRow = roomCount == 0 ? -1 : project.RoomContainer.Items.Max(item => item.Row);
                            // Example: with maxRoomCount 50 and highest Row 48 the room gets Row
                            // 49; with highest Row 49 it is skipped even when only a few rooms
                            // exist.
                            if (maxRow < maxRoomCount - 1)
                            {
                                maxRow++;
                                // The imported Room object itself is added, so the grid row and
                                // the project now refer to the same instance.
                                condition.ImportRoom.Row = maxRow;
                                // Resolves the SeaCD floor named by the imported floor name,
                                // creating it when absent.
                                condition.ImportRoom.FloorUid = GetFloorUid(condition);
                                project.RoomContainer.Items.Add(condition.ImportRoom);
                            }
                        }
                    }
                    else
                    {
                        // グループIDが付いていた場合は削除
                        condition.SeacdRoom.GroupUid = null;

                        // 室情報
                        UpdateRoomInfo(condition);

                        // 換気
                        UpdateVentilation(condition);

                        // 空調ゾーン
                        UpdateAirCondition(condition);

                        // 屋内条件
                        UpdateIndoorCondition(condition);

                        // 照明
                        UpdateLightingLoad(condition);

                        // 人体
                        UpdateHumanLoad(condition);

                        // その他
                        UpdateOtherLoad(condition);

                        // 最大の室内負荷（顕熱）
                        UpdateIndoorSH(condition);

                        // 最大の室内負荷（潜熱）
                        UpdateIndoorLH(condition);

                        // 最大の室内空調負荷（暖房負荷・時刻指定無し）
                        UpdateIndoorAirHeating(condition);

                        // 最大の室外負荷（全熱）
                        UpdateOutdoorTH(condition);
                    }
                }
            }
        }



        /// <summary>
        /// 建物情報の更新
        /// </summary>
        private void UpdateBuildingInfo()
        {
            // Every building-info update marks the project with the R03 STABRO version, then
            // copies the document's building fields one by one.
            project.BuildingInfo.StabroNumber = StabroNumbers.令和03年版;
            project.BuildingInfo.Subject = almDocument.BuildingInfo.Subject;
            project.BuildingInfo.Name = almDocument.BuildingInfo.Name;
            project.BuildingInfo.Address = almDocument.BuildingInfo.Location;
            project.BuildingInfo.BuildingUses = almDocument.BuildingInfo.Model;

            // Cleared first so exactly one structure flag, or その他 alone, results; the document
            // text is compared with each type's DisplayName.
            project.BuildingInfo.BuildingStructureTypes = BuildingStructureTypes.None;
            if (almDocument.BuildingInfo.Construction == BuildingStructureTypes.鉄骨鉄筋コンクリート造.DisplayName())
            {
                SetBuildingStructureBit(BuildingStructureTypes.鉄骨鉄筋コンクリート造, true);
            }
            else if (almDocument.BuildingInfo.Construction == BuildingStructureTypes.鉄筋コンクリート造.DisplayName())
            {
                SetBuildingStructureBit(BuildingStructureTypes.鉄筋コンクリート造, true);
            }
            else if (almDocument.BuildingInfo.Construction == BuildingStructureTypes.鉄骨造.DisplayName())
            {
                SetBuildingStructureBit(BuildingStructureTypes.鉄骨造, true);
            }
            else if (almDocument.BuildingInfo.Construction == BuildingStructureTypes.木造.DisplayName())
            {
                SetBuildingStructureBit(BuildingStructureTypes.木造, true);
            }
            else
            {
                // Construction text that equals none of the four display names replaces all flags
                // with その他 and is kept verbatim as the description.
                project.BuildingInfo.BuildingStructureTypes = BuildingStructureTypes.その他;
                project.BuildingInfo.BuildingStructureOther = almDocument.BuildingInfo.Construction;
            }

            project.BuildingInfo.GroundFloorCount = almDocument.BuildingInfo.GroundFloorCount;
            project.BuildingInfo.UndergroundFloorCount = almDocument.BuildingInfo.UndergroundFloorCount;
            project.BuildingInfo.PenthouseFloorCount = almDocument.BuildingInfo.PenthouseFloorCount;
            project.BuildingInfo.TotalFloorSpace = almDocument.BuildingInfo.Area;
            project.BuildingInfo.ReportWriter = almDocument.BuildingInfo.Writer;
            project.BuildingInfo.Remark = almDocument.BuildingInfo.Note;

            // A zero design outdoor-air value in the document leaves the project's existing
            // automatic ventilation setting in place.
            if (almDocument.BuildingInfo.DesignOutdoorAir != 0)
            {
                project.BuildingInfo.VentilationAutomaticSetting = almDocument.BuildingInfo.DesignOutdoorAir;
            }
        }

        /// <summary>
        /// 構造の設定を反映
        /// </summary>
        /// <param name="bit"></param>
        /// <param name="value"></param>
        private void SetBuildingStructureBit(BuildingStructureTypes bit, bool value)
        {
            // BuildingStructureTypes is a flags value: true ORs the bit in, false masks only that
            // bit out and leaves the others unchanged.
            if (value)
            {
                project.BuildingInfo.BuildingStructureTypes |= bit;
            }
            else
            {
                project.BuildingInfo.BuildingStructureTypes &= ~bit;
            }
        }
        /// <summary>
        /// 屋外条件の更新
        /// </summary>
        private void UpdateOutdoorCondition()
        {
            var docOutdoorConditions = almDocument.OutdoorCondition;
            // An existing master found by GetCurrentOutdoorConditionMaster is reused as it is;
            // only when none qualifies is a new editable master built from the document.
            var outdoorConditionMaster = this.GetCurrentOutdoorConditionMaster();
            // New masters are numbered by container count plus one; for example 12 existing
            // masters give Number 13.
            if (outdoorConditionMaster == null)
            {
                // 新規に地名を作成する
                outdoorConditionMaster = new OutdoorConditionMaster()
                {
                    Number = this.project.BuildingInfo.OutdoorConditionMasterContainer.Items.Count + 1,
                    Name = docOutdoorConditions.Name,
                    IsReadOnly = false,
                };
                // Added before its temperature data is filled in; the same object reference is
                // completed by the assignments below.
                this.project.BuildingInfo.OutdoorConditionMasterContainer.Items.Add(outdoorConditionMaster);

                // 夏期冷房 日最高データを設定
                outdoorConditionMaster.CoolingDailyMax = new AirTemperature()
                {
                    DB = docOutdoorConditions.SummerDBMaxOfDay
                };

                // 9時～16時データを取得する
                foreach(TimeTypes timeType in Enum.GetValues(typeof(TimeTypes)))
                {
                    // Every TimeTypes value is read from the summer data by its integer value; the
                    // switch keeps only the four listed times, so any other value is read and
                    // discarded.
                    var input = almDocument.ReadOutdoorConditionByTime(SeasonType.Summer , (int)timeType);

                    var summer = new AirTemperature()
                    {
                        DB = input.DB,
                        RH = input.RH,
                        H = input.H,
                        X = input.X
                    };
                    // CalcWB runs after DB, RH, H and X are set on the new object.
                    summer.CalcWB();
                    
                    switch ((TimeTypes)timeType)
                    {
                        case TimeTypes.Time9:
                            outdoorConditionMaster.Cooling9 = summer;
                            break;
                        case TimeTypes.Time12:
                            outdoorConditionMaster.Cooling12 = summer;
                            break;                    
                        case TimeTypes.Time14:
                            outdoorConditionMaster.Cooling14 = summer;
                            break;                    
                        case TimeTypes.Time16:
                            outdoorConditionMaster.Cooling16 = summer;
                            break;
                    }
                }

                // Heating is built from the document's winter DB, RH, H and X fields, with CalcWB
                // run afterwards like the summer entries.
                var winter = new AirTemperature
                {
                    DB = docOutdoorConditions.WinterDBMaxOfDay,
                    RH = docOutdoorConditions.WinterRH,
                    H = docOutdoorConditions.WinterH,
                    X = docOutdoorConditions.WinterX
                };
                winter.CalcWB();
                outdoorConditionMaster.Heating = winter;
            }
            // Either the found master or the newly created one becomes the project's current
            // outdoor condition.
            project.BuildingInfo.OutdoorCondition = outdoorConditionMaster;
        }

        /// <summary>
        /// STABROから読みこんだ屋外条件と同・名称・データをもつ屋外条件を取得する。
        /// </summary>
        /// <returns></returns>
        private OutdoorConditionMaster GetCurrentOutdoorConditionMaster()
        {
            // Returns null when no master qualifies; UpdateOutdoorCondition and
            // IsCheckOutdoorConditionMaster treat null as meaning a new master is needed.
            var alOutdoorCondition = almDocument.OutdoorCondition;
            // Chooses between the two search rules by whether the document's outdoor-condition ID
            // appears in the master OutdoorConditions.
            var isSeacdMaster = almMaster.OutdoorConditions.Any(item => item.ID == alOutdoorCondition.ID); //STABROの屋外条件にSeaCD初期データの条件があるかどうか

            // For an ID from the master list only a read-only entry with the same name is accepted
            // and no values are compared; otherwise only editable entries qualify and all twenty
            // values must be equal, with summer index 0 to 3 compared to Cooling9, Cooling12,
            // Cooling14 and Cooling16 and winter index 0 to Heating.
            OutdoorConditionMaster outdoorConditionMaster = null;
            if (isSeacdMaster) //STABROにSeaCDの初期条件IDがあった場合
            {
                // 同じ名称で読込専用の屋外条件を取得する
                outdoorConditionMaster = project.BuildingInfo.OutdoorConditionMasterContainer.Items.FirstOrDefault(item => item.Name == alOutdoorCondition.Name && item.IsReadOnly);
            }
            else
            {
                // 同じ名称・状態・データの屋外条件を取得する
                outdoorConditionMaster = project.BuildingInfo.OutdoorConditionMasterContainer.Items.FirstOrDefault(item => item.Name == alOutdoorCondition.Name
                    && !item.IsReadOnly
                    && item.Cooling9.DB == alOutdoorCondition.DB(SeasonType.Summer, 0)
                    && item.Cooling9.RH == alOutdoorCondition.RH(SeasonType.Summer, 0)
                    && item.Cooling9.H == alOutdoorCondition.H(SeasonType.Summer, 0)
                    && item.Cooling9.X == alOutdoorCondition.X(SeasonType.Summer, 0)
                    && item.Cooling12.DB == alOutdoorCondition.DB(SeasonType.Summer, 1)
                    && item.Cooling12.RH == alOutdoorCondition.RH(SeasonType.Summer, 1)
                    && item.Cooling12.H == alOutdoorCondition.H(SeasonType.Summer, 1)
                    && item.Cooling12.X == alOutdoorCondition.X(SeasonType.Summer, 1)
                    && item.Cooling14.DB == alOutdoorCondition.DB(SeasonType.Summer, 2)
                    && item.Cooling14.RH == alOutdoorCondition.RH(SeasonType.Summer, 2)
                    && item.Cooling14.H == alOutdoorCondition.H(SeasonType.Summer, 2)
                    && item.Cooling14.X == alOutdoorCondition.X(SeasonType.Summer, 2)
                    && item.Cooling16.DB == alOutdoorCondition.DB(SeasonType.Summer, 3)
                    && item.Cooling16.RH == alOutdoorCondition.RH(SeasonType.Summer, 3)
                    && item.Cooling16.H == alOutdoorCondition.H(SeasonType.Summer, 3)
                    && item.Cooling16.X == alOutdoorCondition.X(SeasonType.Summer, 3)
                    && item.Heating.DB == alOutdoorCondition.DB(SeasonType.Winter, 0)
                    && item.Heating.RH == alOutdoorCondition.RH(SeasonType.Winter, 0)
                    && item.Heating.H == alOutdoorCondition.H(SeasonType.Winter, 0)
                    && item.Heating.X == alOutdoorCondition.X(SeasonType.Winter, 0));
            }

            // FirstOrDefault yields the first qualifying master in container order, or null.
            return outdoorConditionMaster;
        }


        /// <summary>
        /// ImportConditionから、SeACDの床Uidを取得する
        /// </summary>
        /// <param name="condition">ImportCondition</param>
        /// <returns>SeACDの床Uid</returns>
        private Guid GetFloorUid(ImportCondition condition)
        {
            // Looks up the first SeaCD floor whose name equals the imported floor name exactly.
            var floor = project.FloorContainer.Items.FirstOrDefault(item => item.Name == condition.ImportFloorName);
            if (floor == null)
            {
                // A blank name falls back to a floor named 未設定, created as an above-ground floor
                // if the project has none.
                if (string.IsNullOrWhiteSpace(condition.ImportFloorName))
                {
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
                        // Missing floors are created as above-ground floors (地上階) and added to the
                        // project, so an import can extend the floor list.
                        floor = Floor.CreateFloor(condition.ImportFloorName, FloorTypes.地上階);
                        project.FloorContainer.Items.Add(floor);
                    }
                }
            }
            // A floor has been found or created by this point, so a Uid is always returned.
            return floor.Uid;
        }

        /// <summary>
        /// 室情報の更新
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateRoomInfo(ImportCondition condition)
        {
            // Skipped when the room sections already match; otherwise floor, number, name, area,
            // heights and volume are copied from the imported room.
            if (!condition.IsRoomEqual)
            {
                condition.SeacdRoom.FloorUid = GetFloorUid(condition);
                condition.SeacdRoom.Floor.Name = condition.ImportFloorName;
                condition.SeacdRoom.Number = condition.ImportRoom.Number;
                condition.SeacdRoom.Name = condition.ImportRoom.Name;
                condition.SeacdRoom.Area = condition.ImportRoom.Area;
                condition.SeacdRoom.FloorHeight = condition.ImportRoom.FloorHeight;
                condition.SeacdRoom.CeilingHeight = condition.ImportRoom.CeilingHeight;
                condition.SeacdRoom.Volume = condition.ImportRoom.Volume;
            }
        }

        /// <summary>
        /// 換気の更新
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateVentilation(ImportCondition condition)
        {
            // Runs only when IsVentilationEqual found a difference; the six scalar ventilation
            // fields are copied first, then the design air volume goes either to the room's linked
            // ventilation systems or directly to the room.
            if (!condition.IsVentilationEqual)
            {
                condition.SeacdRoom.Ventilation.PeopleDensity = condition.ImportRoom.Ventilation.PeopleDensity;
                condition.SeacdRoom.Ventilation.PeopleCount = condition.ImportRoom.Ventilation.PeopleCount;
                condition.SeacdRoom.Ventilation.PeopleAirVolume = condition.ImportRoom.Ventilation.PeopleAirVolume;
                condition.SeacdRoom.Ventilation.VentilationCount = condition.ImportRoom.Ventilation.VentilationCount;
                condition.SeacdRoom.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency = condition.ImportRoom.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency;
                condition.SeacdRoom.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency = condition.ImportRoom.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency;

                // 複数系統確認に使用
                var designRooms = Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == condition.SeacdRoom.Uid);
                // A room with no design-room entries takes the imported design volume directly in
                // the else branch below.
                if (designRooms.Any())
                {
                    // 設計室にバインドされている換気系統
                    var systems = designRooms.Join(Project.Current.VContainer.Systems, designRoom => designRoom.VSystemUid, system => system.Uid, (designRoom, system) => system);
                    // Systems come from joining the room's design rooms to VContainer.Systems by
                    // VSystemUid; if none join, the room takes the direct volume instead.
                    if (systems.Any())
                    {
                        // Needed to find the imported counterpart of other rooms sharing a system;
                        // the cast throws if MatchCondition is null.
                        var guidMatchingCondition = (MatchConditions)MatchCondition;

                        // SeACD給気系統
                        var supplySystems = systems.Where(item => item.IsSupply); //給気系統の対象
                        if (supplySystems.Any())
                        {
                            // 一部屋の給気_外気量
                            var docAirInput = condition.ImportRoom.Ventilation.DesigningVentilationVolume ?? 0;
                            // Splits this room's imported volume evenly over its supply systems, a
                            // null volume counting as 0; for example 1000 over 3 systems is
                            // 333.33… before RoundUp with 0 digits.
                            var docAirOne = Logic.MathUtilities.RoundUp(docAirInput / supplySystems.Count(), 0);

                            foreach (var supplySystem in supplySystems)
                            {
                                // 1台の系統に複数室が当たっている場合
                                decimal roomOtherSum = 0m;
                                // For a shared system (IsSameApp), each other room on it adds its
                                // own imported volume divided by the number of supply systems that
                                // room has; rooms with no imported match add nothing.
                                if (supplySystem.IsSameApp)
                                {
                                    var otherDesignRooms = Project.Current.VContainer.DesignRooms.Where(item => item.VSystemUid == supplySystem.Uid && item.RoomUid != condition.SeacdRoom.Uid);
                                    foreach (var otherRoom in otherDesignRooms)
                                    {
                                        var otherSystems = Belnedex.Seacd.Model.Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == otherRoom.RoomUid)  //他の室
                                            .Join(Belnedex.Seacd.Model.Project.Current.VContainer.Systems.Where(item => item.IsSupply), designRoom => designRoom.VSystemUid, system => system.Uid, (designRoom, system) => system);

                                        // The other room's SeaCD row is found by Uid; if no row
                                        // has that Uid, GetMatchRoom receives null and returns
                                        // null.
                                        var otherRow = ImportEditGrid.SeacdRoomInfoList.FirstOrDefault(item => item.Room.Uid == otherRoom.RoomUid);
                                        var otherImportRoom = ImportEditGrid.GetMatchRoom(guidMatchingCondition, ImportEditGrid.ImportRoomInfoList, otherRow);
                                        if (otherImportRoom != null)
                                        {
                                            roomOtherSum += Logic.MathUtilities.RoundUp((otherImportRoom.Room.Ventilation.DesigningVentilationVolume ?? 0) / otherSystems.Count(), 0);
                                        }
                                    }
                                }

                                // The combined volume is divided by the system's Count so that
                                // Count times SupplyAirVolume gives the total, the product
                                // IsVentilationEqual sums; for example an own share of 334 plus
                                // 200 from another room with Count 2 gives 267 before rounding up.
                                var docAirSum = Logic.MathUtilities.RoundUp((docAirOne + roomOtherSum) / supplySystem.Count, 0);
                                // The input flag is set together with the value for every supply
                                // system linked to this room.
                                supplySystem.IsSupplyAirVolumeInput = true;
                                supplySystem.SupplyAirVolume = docAirSum;
                            }

                        }

                        // SeACD排気系統
                        var exhaustSystems = systems.Where(item => item.IsExhaust);
                        if (exhaustSystems.Any())
                        {
                            // 一部屋の排気量
                            var docExInput = condition.ImportRoom.Ventilation.DesigningVentilationVolume ?? 0;
                            // Exhaust uses the same imported design volume as supply, split over
                            // the exhaust systems, so a room with both kinds sends its full volume
                            // to each side.
                            var docExOne = Logic.MathUtilities.RoundUp(docExInput / exhaustSystems.Count(), 0);

                            foreach (var exhaustSystem in exhaustSystems)
                            {
                                // 1台の系統に複数室が当たっている場合
                                decimal roomOtherSum = 0m;
                                // Same shared-system rule as for supply, restricted to exhaust
                                // systems.
                                if (exhaustSystem.IsSameApp)
                                {
                                    var otherDesignRooms = Project.Current.VContainer.DesignRooms.Where(item => item.VSystemUid == exhaustSystem.Uid && item.RoomUid != condition.SeacdRoom.Uid);
                                    foreach (var otherRoom in otherDesignRooms)
                                    {
                                        var otherSystems = Belnedex.Seacd.Model.Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == otherRoom.RoomUid)  //他の室
                                            .Join(Belnedex.Seacd.Model.Project.Current.VContainer.Systems.Where(item => item.IsExhaust), designRoom => designRoom.VSystemUid, system => system.Uid, (designRoom, system) => system);

                                        var otherRow = ImportEditGrid.SeacdRoomInfoList.FirstOrDefault(item => item.Room.Uid == otherRoom.RoomUid);
                                        var otherImportRoom = ImportEditGrid.GetMatchRoom(guidMatchingCondition, ImportEditGrid.ImportRoomInfoList, otherRow);
                                        if (otherImportRoom != null)
                                        {
                                            roomOtherSum += Logic.MathUtilities.RoundUp((otherImportRoom.Room.Ventilation.DesigningVentilationVolume ?? 0) / otherSystems.Count(), 0);
                                        }
                                    }
                                }

                                // Divided by the exhaust system's Count, mirroring the supply
                                // calculation.
                                var docExSum = Logic.MathUtilities.RoundUp((docExOne + roomOtherSum) / exhaustSystem.Count, 0);
                                exhaustSystem.IsExhaustAirVolumeInput = true;
                                exhaustSystem.ExhaustAirVolume = docExSum;
                            }
                        }
                    }
                    else
                    {
                        // 設計風量直接入力
                        if (condition.SeacdRoom.Ventilation.DesigningVentilationVolume != condition.ImportRoom.Ventilation.DesigningVentilationVolume)
                        {
                            condition.SeacdRoom.Ventilation.IsDesigningVolumeDirectInput = true; //この部屋に換気系統が紐づいていなかったら直接入力
                            condition.SeacdRoom.Ventilation.DesigningVentilationVolume = condition.ImportRoom.Ventilation.DesigningVentilationVolume;
                        }
                    }
                }
                else
                {
                    // 設計風量直接入力
                    if (condition.SeacdRoom.Ventilation.DesigningVentilationVolume != condition.ImportRoom.Ventilation.DesigningVentilationVolume)
                    {
                        condition.SeacdRoom.Ventilation.IsDesigningVolumeDirectInput = true; //この部屋に換気系統が紐づいていなかったら直接入力
                        condition.SeacdRoom.Ventilation.DesigningVentilationVolume = condition.ImportRoom.Ventilation.DesigningVentilationVolume;
                    }
                }
            }
        }

        /// <summary>
        /// 空調ゾーンの更新
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateAirCondition(ImportCondition condition)
        {
            // Any difference turns air conditioning on for the SeaCD room and copies the calc
            // type.
            if (!condition.IsAirConditionEqual)
            {
                condition.SeacdRoom.IsAirCondition = true;
                condition.SeacdRoom.AirConditionCalcType = condition.ImportRoom.AirConditionCalcType;
            }
        }

        /// <summary>
        /// 屋内条件の更新
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateIndoorCondition(ImportCondition condition)
        {
            // Copies name, direct-input flag and the summer and winter DB, RH, H, X and WB values;
            // WB is copied although IsIndoorConditionEqual does not compare it.
            if (!condition.IsIndoorConditionEqual)
            {
                condition.SeacdRoom.IndoorCondition.Name = condition.ImportRoom.IndoorCondition.Name;
                condition.SeacdRoom.IndoorCondition.IsDirectInput = condition.ImportRoom.IndoorCondition.IsDirectInput;
                condition.SeacdRoom.IndoorCondition.Summer.DB = condition.ImportRoom.IndoorCondition.Summer.DB;
                condition.SeacdRoom.IndoorCondition.Summer.RH = condition.ImportRoom.IndoorCondition.Summer.RH;
                condition.SeacdRoom.IndoorCondition.Summer.H = condition.ImportRoom.IndoorCondition.Summer.H;
                condition.SeacdRoom.IndoorCondition.Summer.X = condition.ImportRoom.IndoorCondition.Summer.X;
                condition.SeacdRoom.IndoorCondition.Summer.WB = condition.ImportRoom.IndoorCondition.Summer.WB;
                condition.SeacdRoom.IndoorCondition.Winter.DB = condition.ImportRoom.IndoorCondition.Winter.DB;
                condition.SeacdRoom.IndoorCondition.Winter.RH = condition.ImportRoom.IndoorCondition.Winter.RH;
                condition.SeacdRoom.IndoorCondition.Winter.H = condition.ImportRoom.IndoorCondition.Winter.H;
                condition.SeacdRoom.IndoorCondition.Winter.X = condition.ImportRoom.IndoorCondition.Winter.X;
                condition.SeacdRoom.IndoorCondition.Winter.WB = condition.ImportRoom.IndoorCondition.Winter.WB;
            }
        }

        /// <summary>
        /// 照明負荷の更新
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateLightingLoad(ImportCondition condition)
        {
            // Copies every lighting field, including IsDirectInput and IsClacByPower, which
            // IsLightingLoadEqual does not compare.
            if (!condition.IsLightingLoadEqual)
            {
                condition.SeacdRoom.Lighting.Name = condition.ImportRoom.Lighting.Name;
                condition.SeacdRoom.Lighting.IsDirectInput = condition.ImportRoom.Lighting.IsDirectInput;
                condition.SeacdRoom.Lighting.IsClacByPower = condition.ImportRoom.Lighting.IsClacByPower;
                condition.SeacdRoom.Lighting.OnePower = condition.ImportRoom.Lighting.OnePower;
                condition.SeacdRoom.Lighting.Count = condition.ImportRoom.Lighting.Count;
                condition.SeacdRoom.Lighting.LightingFormType = condition.ImportRoom.Lighting.LightingFormType;
                condition.SeacdRoom.Lighting.StandardIllumination = condition.ImportRoom.Lighting.StandardIllumination;
                condition.SeacdRoom.Lighting.StandardPower = condition.ImportRoom.Lighting.StandardPower;
                condition.SeacdRoom.Lighting.Illumination = condition.ImportRoom.Lighting.Illumination;
                condition.SeacdRoom.Lighting.AppRevise = condition.ImportRoom.Lighting.AppRevise;
                condition.SeacdRoom.Lighting.Power = condition.ImportRoom.Lighting.Power;
                condition.SeacdRoom.Lighting.PowerTotal = condition.ImportRoom.Lighting.PowerTotal;
            }
        }

        /// <summary>
        /// 人体負荷の更新
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateHumanLoad(ImportCondition condition)
        {
            // Copies name, direct-input flag and the sensible and latent values.
            if (!condition.IsHumanLoadEqual)
            {
                condition.SeacdRoom.Human.Name = condition.ImportRoom.Human.Name;
                condition.SeacdRoom.Human.IsDirectInput = condition.ImportRoom.Human.IsDirectInput;
                condition.SeacdRoom.Human.ValueSH = condition.ImportRoom.Human.ValueSH;
                condition.SeacdRoom.Human.ValueLH = condition.ImportRoom.Human.ValueLH;
            }
        }

        /// <summary>
        /// その他負荷の更新
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateOtherLoad(ImportCondition condition)
        {
            // Copies name, direct-input flag, both power and load-rate pairs, and the sensible and
            // latent values.
            if (!condition.IsOtherLoadEqual)
            {
                condition.SeacdRoom.OtherInnerHeat.Name = condition.ImportRoom.OtherInnerHeat.Name;
                condition.SeacdRoom.OtherInnerHeat.IsDirectInput = condition.ImportRoom.OtherInnerHeat.IsDirectInput;
                condition.SeacdRoom.OtherInnerHeat.AppPower = condition.ImportRoom.OtherInnerHeat.AppPower;
                condition.SeacdRoom.OtherInnerHeat.AppLoadRate = condition.ImportRoom.OtherInnerHeat.AppLoadRate;
                condition.SeacdRoom.OtherInnerHeat.LargeAppPower = condition.ImportRoom.OtherInnerHeat.LargeAppPower;
                condition.SeacdRoom.OtherInnerHeat.LargeAppLoadRate = condition.ImportRoom.OtherInnerHeat.LargeAppLoadRate;
                condition.SeacdRoom.OtherInnerHeat.ValueSH = condition.ImportRoom.OtherInnerHeat.ValueSH;
                condition.SeacdRoom.OtherInnerHeat.ValueLH = condition.ImportRoom.OtherInnerHeat.ValueLH;
            }
        }

        /// <summary>
        /// 最大の室内負荷（顕熱）の更新
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateIndoorSH(ImportCondition condition)
        {
            // DocumentComparableR03 always reports this section as different, so every updated
            // matched room gets the four time values copied.
            if (!condition.IsIndoorSHEqual)
            {
                condition.SeacdRoom.LoadValue.IndoorCoolingSHTime.Value9 = condition.ImportRoom.LoadValue.IndoorCoolingSHTime.Value9;
                condition.SeacdRoom.LoadValue.IndoorCoolingSHTime.Value12 = condition.ImportRoom.LoadValue.IndoorCoolingSHTime.Value12;
                condition.SeacdRoom.LoadValue.IndoorCoolingSHTime.Value14 = condition.ImportRoom.LoadValue.IndoorCoolingSHTime.Value14;
                condition.SeacdRoom.LoadValue.IndoorCoolingSHTime.Value16 = condition.ImportRoom.LoadValue.IndoorCoolingSHTime.Value16;
            }
        }

        /// <summary>
        /// 最大の室内負荷（潜熱）の更新
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateIndoorLH(ImportCondition condition)
        {
            // Also always different under DocumentComparableR03, so the four latent time values
            // are copied for every updated matched room.
            if (!condition.IsIndoorLHEqual)
            {
                condition.SeacdRoom.LoadValue.IndoorCoolingLHTime.Value9 = condition.ImportRoom.LoadValue.IndoorCoolingLHTime.Value9;
                condition.SeacdRoom.LoadValue.IndoorCoolingLHTime.Value12 = condition.ImportRoom.LoadValue.IndoorCoolingLHTime.Value12;
                condition.SeacdRoom.LoadValue.IndoorCoolingLHTime.Value14 = condition.ImportRoom.LoadValue.IndoorCoolingLHTime.Value14;
                condition.SeacdRoom.LoadValue.IndoorCoolingLHTime.Value16 = condition.ImportRoom.LoadValue.IndoorCoolingLHTime.Value16;
            }
        }

        /// <summary>
        /// 室内空調負荷の更新（最大の暖房負荷（顕潜）・時刻指定なし）
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateIndoorAirHeating(ImportCondition condition)
        {
            // 室内空調負荷の設計室内熱負荷（暖房負荷）の最大値（顕熱・潜熱）
            if (!condition.IsIndoorSHEqual || !condition.IsIndoorLHEqual)
            {
                // Copies the heating value when either indoor flag differs; under
                // DocumentComparableR03 that is every updated matched room.
                condition.SeacdRoom.LoadValue.IndoorHeating = condition.ImportRoom.LoadValue.IndoorHeating;
            }
        }

        /// <summary>
        /// 最大の室外負荷（全熱）の更新
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateOutdoorTH(ImportCondition condition)
        {
            // Copies the four cooling time values and the outdoor-air heating value together.
            if (!condition.IsOutdoorTHEqual)
            {
                condition.SeacdRoom.LoadValue.OutdoorAirCoolingTime.Value9 = condition.ImportRoom.LoadValue.OutdoorAirCoolingTime.Value9;
                condition.SeacdRoom.LoadValue.OutdoorAirCoolingTime.Value12 = condition.ImportRoom.LoadValue.OutdoorAirCoolingTime.Value12;
                condition.SeacdRoom.LoadValue.OutdoorAirCoolingTime.Value14 = condition.ImportRoom.LoadValue.OutdoorAirCoolingTime.Value14;
                condition.SeacdRoom.LoadValue.OutdoorAirCoolingTime.Value16 = condition.ImportRoom.LoadValue.OutdoorAirCoolingTime.Value16;
                condition.SeacdRoom.LoadValue.OutdoorAirHeating = condition.ImportRoom.LoadValue.OutdoorAirHeating;
            }
        }

        /// <summary>
        /// OKボタンの押下
        /// </summary>
        private void OkExecute()
        {
            // Runs first, before any check or message is shown.
            SetOkButtonFocus();

            // Proceeds when any row is checked or either the building-info or outdoor-condition
            // update is on; otherwise only the no-data message appears.
            if (this.IsCheckUpdateData() || isUpdateBuildingInfo || isUpdateOutdoorCondition)
            {
                // 屋外条件チェック
                if (!IsCheckOutdoorConditionMaster())
                {
                    // The outdoor check runs before the room-limit check; each failed check shows
                    // its message and returns with the project unchanged.
                    ShowOKMessage("STABRO負荷計算でユーザー入力した「設計用屋外条件」の「地名」が、SeACDでの最大登録数を超えるためインポートできません。", "STABRO負荷計算ファイルのインポート");
                    return;
                }

                // 室数チェック
                if (!IsCheckRowCount())
                {
                    // The message includes the edition limit held in maxRoomCount.
                    ShowOKMessage($"室数の上限を超えているためインポートできません。 (上限: {maxRoomCount})", "STABRO負荷計算ファイルのインポート");
                    return;
                }

                // Only OK on the confirmation applies the import; Cancel returns with nothing
                // written and the dialog still open.
                if (ShowMessage("データを更新します。よろしいですか?", "STABRO負荷計算ファイルのインポート", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.OK)
                {
                    UpdateRoomR03();
                    // The chosen pairing is saved to the project, and the constructor reads it
                    // back as the starting condition on the next import.
                    project.Properties.MatchCondition = (MatchConditions)MatchCondition;
                    // The view closes only after the update has been applied.
                    this.EnterCloseView();
                }
            }
            else
            {
                ShowOKMessage("更新するデータが1件も選択されていません。", "STABRO負荷計算ファイルのインポート");
            }
        }

        private System.Windows.MessageBoxResult ShowMessage(string message, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon)
        {
            // Dialogs go through the Messenger, which returns the user's MessageBoxResult to the
            // caller.
            return this.Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        private System.Windows.MessageBoxResult ShowOKMessage(string message, string caption)
        {
            // Every single-button message uses the exclamation icon.
            return ShowMessage(message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// インポート一致条件リスト
        /// </summary>
        public class ImportGrid : AbstractGrid<ImportCondition>
        {
            #region クラス変数
            /// <summary>
            /// Owning view model; the grid reads its match condition and row cache and routes
            /// redraws through it.
            /// </summary>
            private readonly StabroFileImportViewModel vm;
            #endregion

            #region プロパティ
            /// <summary>
            /// Rows are built only while rowItemList is null and then returned as they are; each
            /// match condition's list is cached in vm.importConditionDic.
            /// </summary>
            public override IList<ImportCondition> RowItems
            {
                get
                {
                    if (rowItemList == null)
                    {
                        if (vm.importConditionDic == null)
                        {
                            // Created on first use, so the cache exists only after rows have been
                            // requested.
                            vm.importConditionDic = new Dictionary<MatchConditions, IList<ImportCondition>>();
                        }
                        // Throws if MatchCondition is null.
                        MatchConditions condition = (MatchConditions)vm.MatchCondition;

                        if (!vm.importConditionDic.ContainsKey(condition))
                        {
                            // First pass: one row per SeaCD room, paired with its first match in
                            // the import list or with null, which gives a SeaCD-only row.
                            var conditionList = new List<ImportCondition>();
                            // SeACDにあるデータに紐づける
                            foreach (var seacdRoom in SeacdRoomInfoList)
                            {
                                // 一致する室を検索する
                                var importRoom = GetMatchRoom(condition, ImportRoomInfoList, seacdRoom);
                                // Two SeaCD rooms matching the same imported room each get their
                                // own row referring to that room.
                                conditionList.Add(new ImportCondition(importRoom, seacdRoom, StabroFileImportViewModel.DocumentComparable));
                            }

                            // SeACDにあるデータの上に、インポートデータがあれば表示追加
                            foreach (var importRoom in ImportRoomInfoList)
                            {
                                // 紐づいていないものを追加
                                var seacdRoom = GetMatchRoom(condition, SeacdRoomInfoList, importRoom);
                                // Second pass: imported rooms with no SeaCD match become
                                // import-only rows placed after all SeaCD rows.
                                if (seacdRoom == null)
                                {
                                    conditionList.Add(new ImportCondition(importRoom, null, StabroFileImportViewModel.DocumentComparable));
                                }
                            }

                            // 列に反映
                            vm.importConditionDic[condition] = conditionList;
                        }
                        else
                        {
                            // 一致条件が１度更新されていれば、更新する
                            foreach (var value in vm.importConditionDic[condition])
                            {
                                // Reusing a cached list checks again every row that has imported
                                // data and is not a full match, so unchecks made earlier under
                                // this condition are undone.
                                if (!value.IsSeacdOnly && !value.IsAllMatch)
                                {
                                    value.IsUpdate = true;
                                }
                            }
                        }
                        // The cached list itself is returned, so IsUpdate changes on its rows are
                        // kept in the cache.
                        rowItemList = vm.importConditionDic[condition];
                    }

                    return rowItemList;
                }
            }

            /// <summary>
            /// 読み込んだSTABROファイルの室情報リスト
            /// </summary>
            public List<ImportRoomInfo> ImportRoomInfoList { get; private set; }

            /// <summary>
            /// SeACDにすでにある室情報リスト
            /// </summary>
            public List<ImportRoomInfo> SeacdRoomInfoList { get; private set; }
            #endregion

            #region コンストラクタ
            /// <summary>
            /// Stores both lists as given; GetMatchRoom, RowItems and the ventilation logic read
            /// them later.
            /// </summary>
            public ImportGrid(StabroFileImportViewModel vm, List<ImportRoomInfo> importRoomInfoList, List<ImportRoomInfo> seacdRoomInfoList)
            {
                this.vm = vm;
                this.ImportRoomInfoList = importRoomInfoList;
                this.SeacdRoomInfoList = seacdRoomInfoList;
                // Cell locking is delegated to ImportGridCellView.
                this.CellView = new ImportGridCellView(this);
            }
            #endregion

            #region メソッド
            /// <summary>
            /// 指定した一致条件で室情報を取得する
            /// </summary>
            /// <param name="condition">一致条件</param>
            /// <param name="roomInfoList">取得元の室情報リスト</param>
            /// <param name="roomInfo">一致対象の室情報</param>
            /// <returns>一致した室情報、一致しなかった場合はnullを返す</returns>
            public ImportRoomInfo GetMatchRoom(MatchConditions condition, List<ImportRoomInfo> roomInfoList, ImportRoomInfo roomInfo)
            {
                // A missing room info, or one without a Room, gives no match.
                if (roomInfoList == null || roomInfo == null || roomInfo.Room == null)
                {
                    return null;
                }

                // Floor name is always part of the match and the condition adds room number, room
                // name or both; comparison is exact string equality and the first match in list
                // order wins.
                switch (condition)
                {
                    case MatchConditions.HitAll:
                        return roomInfoList.FirstOrDefault(element => element.FloorName == roomInfo.FloorName && element.Room.Number == roomInfo.Room.Number && element.Room.Name == roomInfo.Room.Name);
                    case MatchConditions.HitFloorRoomNumber:
                        return roomInfoList.FirstOrDefault(element => element.FloorName == roomInfo.FloorName && element.Room.Number == roomInfo.Room.Number);
                    case MatchConditions.HitFloorRoomName:
                        return roomInfoList.FirstOrDefault(element => element.FloorName == roomInfo.FloorName && element.Room.Name == roomInfo.Room.Name);
                    default:
                        break;
                }
                // A condition outside the three cases gives no match.
                return null;

            }
            /// <summary>
            /// Column indexes of the grid in the same order as the keys in InitDic; IsMatch and
            /// IsLocked cast these members to int.
            /// </summary>
            public enum ImportCols
            {
                STABRO_階 = 0,
                STABRO_室番号,
                STABRO_室名,
                更新する,
                SeACD_階,
                SeACD_室番号,
                SeACD_室名,
                室情報,
                換気情報,
                空調情報,
                設計用屋内条件,
                照明負荷,
                人体負荷,
                その他の内部発熱負荷,
                室内負荷_顕熱,
                室内負荷_潜熱,
                室外負荷_全熱,
            }

            public override bool RowItemExists(int row)
            {
                // Reading RowItems here builds the rows on first access.
                return row < this.RowItems.Count;
            }

            public override void Redraw()
            {
                // A full redraw resets all bindings on the view model.
                vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                // A row redraw raises a property change named by AbstractGridBase.UpdateGridRow.
                vm.OnPropertyChanged(AbstractGridBase.UpdateGridRow);
            }

            /// <summary>
            /// 列情報初期化
            /// </summary>
            protected override void InitDic()
            {
                // Each column index binds to an ImportCondition property by name, so renaming one
                // of those properties breaks its column; column 16 binds UpdatedOutdoorSH, which
                // reports the outdoor total-heat flag.
                var column = this.GridColInfo.Dictionary;
                var type = typeof(ImportCondition);
                column.Add(0, new GridValueColInfo("ImportFloorName", type, null, null, null));
                column.Add(1, new GridValueColInfo("ImportRoomNo", type, null, null, null));
                column.Add(2, new GridValueColInfo("ImportRoomName", type, null, null, null));
                column.Add(3, new GridValueColInfo("IsUpdate", type, null, null, null));
                column.Add(4, new GridValueColInfo("SeacdFloorName", type, null, null, null));
                column.Add(5, new GridValueColInfo("SeacdRoomNo", type, null, null, null));
                column.Add(6, new GridValueColInfo("SeacdRoomName", type, null, null, null));
                column.Add(7, new GridValueColInfo("UpdatedRoomInfo", type, null, null, null));
                column.Add(8, new GridValueColInfo("UpdatedVentilation", type, null, null, null));
                column.Add(9, new GridValueColInfo("UpdatedAirCondition", type, null, null, null));
                column.Add(10, new GridValueColInfo("UpdatedIndoorCondition", type, null, null, null));
                column.Add(11, new GridValueColInfo("UpdatedLightingLoad", type, null, null, null));
                column.Add(12, new GridValueColInfo("UpdatedHumanLoad", type, null, null, null));
                column.Add(13, new GridValueColInfo("UpdatedOtherLoad", type, null, null, null));
                column.Add(14, new GridValueColInfo("UpdatedIndoorSH", type, null, null, null));
                column.Add(15, new GridValueColInfo("UpdatedIndoorLH", type, null, null, null));
                column.Add(16, new GridValueColInfo("UpdatedOutdoorSH", type, null, null, null));
            }
            #endregion
        }

        /// <summary>
        /// セル制御クラスです。
        /// </summary>
        public class ImportGridCellView : ICellView
        {
            #region クラス変数
            /// <summary>
            /// Grid whose rows decide which cells are locked.
            /// </summary>
            private readonly ImportGrid viewModelGrid;
            #endregion
            #region コンストラクタ
            public ImportGridCellView(ImportGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            #endregion

            #region ICellView メンバ

            /// <summary>
            /// Only the update checkbox column is ever locked: rows without imported data, or with
            /// every section equal, cannot be toggled; null is returned for all other cells.
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                ImportCondition rowItem = this.viewModelGrid.GetRowItem(row);
                if (col == (int)ImportGrid.ImportCols.更新する)
                {
                    if (rowItem.IsSeacdOnly)
                    {
                        return true;
                    }
                    if (rowItem.IsAllMatch)
                    {
                        return true;
                    }
                }
                return null;
            }

            public bool IsValueVisible(int row, int col)
            {
                // Every cell value is shown.
                return true;
            }

            #endregion
        }

        /// <summary>
        /// インポート条件クラス
        /// </summary>
        public class ImportCondition
        {
            #region クラス変数

            // クラス初期化時に再取得できない為、保持しておく
            private string importFloorName;

            /// <summary>
            /// SeaCD floor name captured from the ImportRoomInfo at construction; SeacdFloorName
            /// shows - instead for import-only rows.
            /// </summary>
            private string seacdFloorName;
            #endregion

            #region プロパティ
            /// <summary>
            /// 読み込んだSTABROの階名
            /// </summary>
            public string ImportFloorName
            {
                get
                {
                    // SeaCD-only rows return null; otherwise a blank or whitespace floor name is
                    // reported as 未設定, so equality checks, match colouring and GetFloorUid all see
                    // 未設定.
                    if (!this.IsSeacdOnly)
                    {
                        if (!string.IsNullOrWhiteSpace(importFloorName))
                        {
                            return importFloorName;
                        }
                        else
                        {
                            return "未設定";
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// 読み込んだSTABROの室情報
            /// </summary>
            public Room ImportRoom { get; }

            /// <summary>
            /// 読み込んだSTABROの室番号
            /// </summary>
            public string ImportRoomNo
            {
                get
                {
                    // Null for SeaCD-only rows through the null-conditional.
                    return this.ImportRoom?.Number;
                }
            }

            /// <summary>
            /// 読み込んだSTABROの室名
            /// </summary>
            public string ImportRoomName
            {
                get
                {
                    // Placeholder text for rows with no imported room.
                    return this.IsSeacdOnly ? "(更新データなし)" : this.ImportRoom?.Name;
                }
            }

            /// <summary>
            /// SeACDの室情報
            /// </summary>
            public Room SeacdRoom { get; }

            /// <summary>
            /// インポートが可能か
            /// </summary>
            public bool IsUpdate { get; set; }

            /// <summary>
            /// SeACDの階名
            /// </summary>
            public string SeacdFloorName
            {
                get
                {
                    // Shows - for import-only rows.
                    return !this.IsImportOnly ? this.seacdFloorName : "-";
                }
            }

            /// <summary>
            /// SeACDの室番号
            /// </summary>
            public string SeacdRoomNo
            {
                get
                {
                    return !this.IsImportOnly ? this.SeacdRoom?.Number : "-";
                }
            }

            /// <summary>
            /// SeACDの室名
            /// </summary>
            public string SeacdRoomName
            {
                get
                {
                    // (新規追加) marks a room that the import will add to the project.
                    return this.IsImportOnly ? "(新規追加)" : this.SeacdRoom?.Name;
                }
            }

            /// <summary>
            /// 室情報が上書き対象であるか。セルが編集されたら「〇」を表示する
            /// </summary>
            public string UpdatedRoomInfo
            {
                get
                {
                    // Each Updated* property shows its negated section equality flag through
                    // GetUpdatedString.
                    return GetUpdatedString(!IsRoomEqual);
                }
            }

            /// <summary>
            /// 換気情報が上書き対象であるか。セルが編集されたら「〇」を表示する
            /// </summary>
            public string UpdatedVentilation
            {
                get
                {
                    return GetUpdatedString(!IsVentilationEqual);
                }
            }

            /// <summary>
            /// 空調情報が上書き対象であるか。セルが編集されたら「〇」を表示する
            /// </summary>
            public string UpdatedAirCondition
            {
                get
                {
                    return GetUpdatedString(!IsAirConditionEqual);
                }
            }

            /// <summary>
            /// 設計用屋内条件が上書き対象であるか。
            /// </summary>
            public string UpdatedIndoorCondition
            {
                get
                {
                    return GetUpdatedString(!IsIndoorConditionEqual);
                }
            }

            /// <summary>
            /// 照明負荷が上書き対象であるか。セルが編集されたら「〇」を表示する
            /// </summary>
            public string UpdatedLightingLoad
            {
                get
                {
                    return GetUpdatedString(!IsLightingLoadEqual);
                }
            }

            /// <summary>
            /// 人体負荷が上書き対象であるか。セルが編集されたら「〇」を表示する
            /// </summary>
            public string UpdatedHumanLoad
            {
                get
                {
                    return GetUpdatedString(!IsHumanLoadEqual);
                }
            }

            /// <summary>
            /// その他負荷が上書き対象であるか。セルが編集されたら「〇」を表示する
            /// </summary>
            public string UpdatedOtherLoad
            {
                get
                {
                    return GetUpdatedString(!IsOtherLoadEqual);
                }
            }

            /// <summary>
            /// 室内負荷（顕熱）が上書き対象であるか。
            /// </summary>
            public string UpdatedIndoorSH
            {
                get
                {
                    return GetUpdatedString(!IsIndoorSHEqual);
                }
            }

            /// <summary>
            /// 室内負荷（潜熱）が上書き対象であるか。
            /// </summary>
            public string UpdatedIndoorLH
            {
                get
                {
                    return GetUpdatedString(!IsIndoorLHEqual);
                }
            }

            /// <summary>
            /// 室外負荷（全熱）が上書き対象であるか。
            /// </summary>
            public string UpdatedOutdoorSH
            {
                get
                {
                    // Reports IsOutdoorTHEqual, the outdoor total-heat flag.
                    return GetUpdatedString(!IsOutdoorTHEqual);
                }
            }

            /// <summary>
            /// 室情報一致
            /// </summary>
            public bool IsRoomEqual { get; private set; }

            /// <summary>
            /// 換気一致
            /// </summary>
            public bool IsVentilationEqual { get; private set; }

            /// <summary>
            /// 空調一致
            /// </summary>
            public bool IsAirConditionEqual { get; private set; }

            /// <summary>
            /// 設計用屋内条件一致
            /// </summary>
            public bool IsIndoorConditionEqual { get; private set; }

            /// <summary>
            /// 照明負荷一致
            /// </summary>
            public bool IsLightingLoadEqual { get; private set; }

            /// <summary>
            /// 人体負荷一致
            /// </summary>
            public bool IsHumanLoadEqual { get; private set; }

            /// <summary>
            /// その他負荷一致
            /// </summary>
            public bool IsOtherLoadEqual { get; private set; }

            /// <summary>
            /// 室内負荷（顕熱）一致
            /// </summary>
            public bool IsIndoorSHEqual { get; private set; }

            /// <summary>
            /// 室内負荷（潜熱）一致
            /// </summary>
            public bool IsIndoorLHEqual { get; private set; }

            /// <summary>
            /// 室外負荷（全熱）一致
            /// </summary>
            public bool IsOutdoorTHEqual { get; private set; }

            /// <summary>
            /// 読込データ、既存データが全て一致
            /// </summary>
            public bool IsAllMatch { get; private set; }

            /// <summary>
            /// 読込データだけにあるか
            /// 「読み込んだSTABROファイルの室情報リスト」にあり、「SeACD室情報リスト」にない場合、Trueになる
            /// </summary>
            public bool IsImportOnly
            {
                // A null SeacdRoom marks a row created from an unmatched imported room.
                get { return this.SeacdRoom == null; }
            }

            /// <summary>
            /// 既存データだけにあるか
            /// 「SeACD室情報リスト」にあり、「読み込んだSTABROファイルの室情報リスト」にない場合、Trueになる
            /// </summary>
            public bool IsSeacdOnly
            {
                // A null ImportRoom marks a SeaCD room with no imported counterpart.
                get { return this.ImportRoom == null; }
            }

            /// <summary>
            /// 階名が一致したか
            /// </summary>
            public bool IsMatchFoor
            {
                // Compares the display values: - for import-only, 未設定 for blank imported names and
                // null for SeaCD-only rows.
                get { return this.SeacdFloorName == this.ImportFloorName; }
            }

            /// <summary>
            /// 室番号が一致したか
            /// </summary>
            public bool IsMatchRoomNo
            {
                get { return this.SeacdRoomNo == this.ImportRoomNo; }
            }

            /// <summary>
            /// 室名が一致したか
            /// </summary>
            public bool IsMatchRoomName
            {
                get { return this.SeacdRoomName == this.ImportRoomName; }
            }
            #endregion

            #region コンストラクタ
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="importRoomInfo"></param>
            /// <param name="seacdRoomInfo"></param>
            /// <param name="DocumentComparable"></param>
            public ImportCondition(ImportRoomInfo importRoomInfo, ImportRoomInfo seacdRoomInfo, IDocumentComparable DocumentComparable)
            {
                // Either side may be null; a null side leaves its room and floor name null, which
                // is what sets IsImportOnly or IsSeacdOnly.
                if (importRoomInfo != null)
                {
                    this.importFloorName = importRoomInfo.FloorName;
                    this.ImportRoom = importRoomInfo.Room;
                }

                if (seacdRoomInfo != null)
                {
                    this.seacdFloorName = seacdRoomInfo.FloorName;
                    this.SeacdRoom = seacdRoomInfo.Room;
                }

                // Equality flags are computed once here and not refreshed, so later edits to
                // either room do not change them.
                this.CheckMatch(DocumentComparable);

                // Rows with imported data that differ in some section start checked; SeaCD-only
                // and full-match rows start unchecked.
                if (!IsSeacdOnly && !IsAllMatch)
                {
                    IsUpdate = true;
                }
            }
            #endregion
            #region メソッド
            private string GetUpdatedString(bool value)
            {
                // SeaCD-only rows always show the false marker, whatever the flag.
                return AppTableBase.GetBoolString(value && !IsSeacdOnly);
            }

            /// <summary>
            /// 取り込みデータと読み込みデータの比較
            /// </summary>
            /// <param name="documentCompare"></param>
            private void CheckMatch(IDocumentComparable documentCompare)
            {
                // 取り込みデータと読み込みデータの比較
                bool? nullableBoll = null;

                // Both rooms missing counts as a full match and one missing as no match in every
                // section; only when both exist are the comparer's section checks called.
                if (this.SeacdRoom == null && this.ImportRoom == null)
                {
                    nullableBoll = true;
                }
                else if (this.SeacdRoom == null || this.ImportRoom == null)
                {
                    nullableBoll = false;
                }

                if (!nullableBoll.HasValue)
                {
                    // Receives the display floor names, so a blank imported floor compares as 未設定.
                    this.IsRoomEqual = documentCompare.IsRoomEqual(this.ImportFloorName, this.ImportRoom, this.SeacdFloorName, this.SeacdRoom);
                    this.IsVentilationEqual = documentCompare.IsVentilationEqual(this.ImportRoom, this.SeacdRoom);
                    this.IsAirConditionEqual = documentCompare.IsAirConditionEqual(this.ImportRoom, this.SeacdRoom);
                    this.IsIndoorConditionEqual = documentCompare.IsIndoorConditionEqual(this.ImportRoom, this.SeacdRoom);
                    this.IsLightingLoadEqual = documentCompare.IsLightingLoadEqual(this.ImportRoom, this.SeacdRoom);
                    this.IsHumanLoadEqual = documentCompare.IsHumanLoadEqual(this.ImportRoom, this.SeacdRoom);
                    this.IsOtherLoadEqual = documentCompare.IsOtherLoadEqual(this.ImportRoom, this.SeacdRoom);
                    this.IsIndoorSHEqual = documentCompare.IsIndoorSHEqual(this.ImportRoom, this.SeacdRoom);
                    this.IsIndoorLHEqual = documentCompare.IsIndoorLHEqual(this.ImportRoom, this.SeacdRoom);
                    this.IsOutdoorTHEqual = documentCompare.IsOutdoorTHEqual(this.ImportRoom, this.SeacdRoom);

                    // A row is a full match only when all ten sections are equal; under
                    // DocumentComparableR03 three sections always differ, so no matched row is a
                    // full match.
                    this.IsAllMatch = this.IsRoomEqual
                        && this.IsVentilationEqual
                        && this.IsAirConditionEqual
                        && this.IsIndoorConditionEqual
                        && this.IsLightingLoadEqual
                        && this.IsHumanLoadEqual
                        && this.IsOtherLoadEqual
                        && this.IsIndoorSHEqual
                        && this.IsIndoorLHEqual
                        && this.IsOutdoorTHEqual;
                }
                else
                {
                    // Chained assignment gives all eleven flags the same value.
                    this.IsRoomEqual = this.IsVentilationEqual = this.IsAirConditionEqual
                        = this.IsIndoorConditionEqual = this.IsLightingLoadEqual
                        = this.IsHumanLoadEqual = this.IsOtherLoadEqual
                        = this.IsIndoorSHEqual = this.IsIndoorLHEqual
                        = this.IsOutdoorTHEqual = this.IsAllMatch = nullableBoll.Value;
                }
            }
            #endregion
        }

        /// <summary>
        /// 読込対象、既存データの中で一致判定するインターフェース(中間層)
        /// </summary>
        public interface IDocumentComparable
        {
            /// <summary>
            /// CheckMatch calls these methods only when both rooms exist; each returns true when
            /// its section needs no update.
            /// </summary>
            bool IsRoomEqual(string importFloorName, Room importRoom, string seacdFloorName, Room seacdRoom);

            bool IsVentilationEqual(Room importRoom, Room seacdRoom);

            bool IsAirConditionEqual(Room importRoom, Room seacdRoom);

            bool IsIndoorConditionEqual(Room importRoom, Room seacdRoom);

            bool IsLightingLoadEqual(Room importRoom, Room seacdRoom);

            bool IsHumanLoadEqual(Room importRoom, Room seacdRoom);

            bool IsOtherLoadEqual(Room importRoom, Room seacdRoom);

            bool IsIndoorSHEqual(Room importRoom, Room seacdRoom);

            bool IsIndoorLHEqual(Room importRoom, Room seacdRoom);

            bool IsOutdoorTHEqual(Room importRoom, Room seacdRoom);
        }

        public class DocumentComparableR03 : IDocumentComparable
        {
            /// <summary>
            /// Needed to reach the current match condition and the grid's room lists when checking
            /// rooms that share ventilation systems.
            /// </summary>
            private readonly StabroFileImportViewModel vm;
            public DocumentComparableR03(StabroFileImportViewModel vm)
            {
                this.vm = vm;
            }
            /// <summary>
            /// 室情報が一致しているかチェック
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsRoomEqual(string importFloorName, Room importRoom, string seacdFloorName, Room seacdRoom)
            {
                // Also requires the imported room to be air-conditioned, so an imported room
                // without air conditioning always reports a room-info difference.
                return importFloorName == seacdFloorName
                    && importRoom.Name == seacdRoom.Name
                    && importRoom.Number == seacdRoom.Number
                    && importRoom.Area == seacdRoom.Area
                    && importRoom.FloorHeight == seacdRoom.FloorHeight
                    && importRoom.CeilingHeight == seacdRoom.CeilingHeight
                    && importRoom.Volume == seacdRoom.Volume
                    && importRoom.IsAirCondition == true;
            }

            /// <summary>
            /// 換気設計風量が一致しているかチェック
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsVentilationEqual(Room importRoom, Room seacdRoom)
            {
                // The six scalar ventilation fields must match first; any difference returns false
                // without looking at systems.
                var equal = importRoom.Ventilation.PeopleDensity == seacdRoom.Ventilation.PeopleDensity
                     && importRoom.Ventilation.PeopleCount == seacdRoom.Ventilation.PeopleCount
                     && importRoom.Ventilation.PeopleAirVolume == seacdRoom.Ventilation.PeopleAirVolume
                     && importRoom.Ventilation.VentilationCount == seacdRoom.Ventilation.VentilationCount
                     && importRoom.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency == seacdRoom.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency
                     && importRoom.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency == seacdRoom.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency;
                if (!equal)
                {
                    return equal;
                }

                // 複数系統確認に使用される変数
                var designRooms = Belnedex.Seacd.Model.Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == seacdRoom.Uid);
                // A room linked to no design room, or whose design rooms join no system, falls
                // through to comparing the two rooms' direct design volumes.
                if (designRooms.Any())
                {
                    // 設計室にバインドされている換気系統
                    var systems = designRooms.Join(Belnedex.Seacd.Model.Project.Current.VContainer.Systems, designRoom => designRoom.VSystemUid, system => system.Uid, (designRoom, system) => system);
                    if (systems.Any())
                    {
                        // Totals start at zero, so a room with supply systems but no exhaust
                        // systems compares exhaust as 0 against 0 and passes that half.
                        decimal systemSupply = 0m;
                        decimal systemExhaust = 0m;

                        decimal docAirVal = 0m;
                        decimal docExVal = 0m;

                        // Throws if the view model's MatchCondition is null.
                        var guidMatchingCondition = (MatchConditions)vm.MatchCondition;

                        var supplySystems = systems.Where(item => item.IsSupply); //給気系統の対象
                        if (supplySystems.Any())
                        {
                            // Seacd系統データの合計
                            systemSupply = supplySystems.Sum(item => item.Count * (item.SupplyAirVolume ?? 0));

                            // Stabroデータ
                            var docAirInput = importRoom.Ventilation.DesigningVentilationVolume ?? 0;
                            // The imported side starts from this room's whole design volume, not
                            // split over systems as in UpdateVentilation.
                            docAirVal = docAirInput;

                            // 同じ系統が振られていた場合→複数室の合算値
                            foreach (var supplySystem in supplySystems.Where(item => item.IsSameApp))
                            {
                                // For each shared supply system, every other room on it adds its
                                // other supply systems' totals, the shared one excluded because it
                                // is already counted, plus its imported design volume.
                                var otherDesignRooms = Belnedex.Seacd.Model.Project.Current.VContainer.DesignRooms.Where(item => item.VSystemUid == supplySystem.Uid && item.RoomUid != seacdRoom.Uid);
                                foreach (var otherRoom in otherDesignRooms)
                                {
                                    var otherSystems = Belnedex.Seacd.Model.Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == otherRoom.RoomUid)  //他の室
                                        .Join(Belnedex.Seacd.Model.Project.Current.VContainer.Systems.Where(item => item.IsSupply && item.Uid != supplySystem.Uid), designRoom => designRoom.VSystemUid, system => system.Uid, (designRoom, system) => system);

                                    systemSupply += otherSystems.Sum(item => item.Count * (item.SupplyAirVolume ?? 0));

                                    var otherRow = vm.ImportEditGrid.SeacdRoomInfoList.FirstOrDefault(item => item.Room.Uid == otherRoom.RoomUid);
                                    // Rooms with no imported counterpart under the current
                                    // condition add nothing to the imported side.
                                    var otherImportRoom = vm.ImportEditGrid.GetMatchRoom(guidMatchingCondition, vm.ImportEditGrid.ImportRoomInfoList, otherRow);
                                    if (otherImportRoom != null)
                                    {
                                        docAirVal += otherImportRoom.Room.Ventilation.DesigningVentilationVolume ?? 0;
                                    }
                                }
                            }
                        }

                        // Exhaust repeats the supply logic with ExhaustAirVolume and compares
                        // against the same imported design volume.
                        var exhaustSystems = systems.Where(item => item.IsExhaust);
                        if (exhaustSystems.Any())
                        {
                            systemExhaust = exhaustSystems.Sum(item => item.Count * (item.ExhaustAirVolume ?? 0));
                            var docExInput = importRoom.Ventilation.DesigningVentilationVolume ?? 0;
                            docExVal = docExInput;

                            foreach (var exhaustSystem in exhaustSystems.Where(item => item.IsSameApp))
                            {
                                var otherDesignRooms = Belnedex.Seacd.Model.Project.Current.VContainer.DesignRooms.Where(item => item.VSystemUid == exhaustSystem.Uid && item.RoomUid != seacdRoom.Uid);
                                foreach (var otherRoom in otherDesignRooms)
                                {
                                    var otherSystems = Belnedex.Seacd.Model.Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == otherRoom.RoomUid)  //他の室
                                        .Join(Belnedex.Seacd.Model.Project.Current.VContainer.Systems.Where(item => item.IsExhaust && item.Uid != exhaustSystem.Uid), designRoom => designRoom.VSystemUid, system => system.Uid, (designRoom, system) => system);

                                    systemExhaust += otherSystems.Sum(item => item.Count * (item.ExhaustAirVolume ?? 0));

                                    var otherRow = vm.ImportEditGrid.SeacdRoomInfoList.FirstOrDefault(item => item.Room.Uid == otherRoom.RoomUid);
                                    var otherImportRoom = vm.ImportEditGrid.GetMatchRoom(guidMatchingCondition, vm.ImportEditGrid.ImportRoomInfoList, otherRow);
                                    if (otherImportRoom != null)
                                    {
                                        docExVal += otherImportRoom.Room.Ventilation.DesigningVentilationVolume ?? 0;
                                    }
                                }
                            }
                        }

                        // Equal only when both totals match exactly; the decimals are compared
                        // without rounding.
                        return systemSupply == docAirVal && systemExhaust == docExVal;
                    }
                }

                // 設計風量直接入力
                return importRoom.Ventilation.DesigningVentilationVolume == seacdRoom.Ventilation.DesigningVentilationVolume;
            }

            /// <summary>
            /// 空調ゾーンが一致しているかチェック
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsAirConditionEqual(Room importRoom, Room seacdRoom)
            {
                // Requires the imported room to be air-conditioned and to have the same calc type;
                // the SeaCD room's own IsAirCondition is not checked.
                return importRoom.IsAirCondition && importRoom.AirConditionCalcType == seacdRoom.AirConditionCalcType;
            }

            /// <summary>
            /// 設計用屋内条件が一致しているかチェック
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsIndoorConditionEqual(Room importRoom, Room seacdRoom)
            {
                // Compares name and the summer and winter DB, RH, H and X values; WB and
                // IsDirectInput are not compared.
                return importRoom.IndoorCondition.Name == seacdRoom.IndoorCondition.Name
                    && importRoom.IndoorCondition.Summer.DB == seacdRoom.IndoorCondition.Summer.DB
                    && importRoom.IndoorCondition.Summer.RH == seacdRoom.IndoorCondition.Summer.RH
                    && importRoom.IndoorCondition.Summer.H == seacdRoom.IndoorCondition.Summer.H
                    && importRoom.IndoorCondition.Summer.X == seacdRoom.IndoorCondition.Summer.X
                    && importRoom.IndoorCondition.Winter.DB == seacdRoom.IndoorCondition.Winter.DB
                    && importRoom.IndoorCondition.Winter.RH == seacdRoom.IndoorCondition.Winter.RH
                    && importRoom.IndoorCondition.Winter.H == seacdRoom.IndoorCondition.Winter.H
                    && importRoom.IndoorCondition.Winter.X == seacdRoom.IndoorCondition.Winter.X;
            }

            /// <summary>
            /// 照明負荷が一致しているかチェック
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsLightingLoadEqual(Room importRoom, Room seacdRoom)
            {
                // Ten lighting fields are compared; IsDirectInput and IsClacByPower are not.
                return importRoom.Lighting.Name == seacdRoom.Lighting.Name
                    && importRoom.Lighting.OnePower == seacdRoom.Lighting.OnePower
                    && importRoom.Lighting.Count == seacdRoom.Lighting.Count
                    && importRoom.Lighting.LightingFormType == seacdRoom.Lighting.LightingFormType
                    && importRoom.Lighting.StandardIllumination == seacdRoom.Lighting.StandardIllumination
                    && importRoom.Lighting.StandardPower == seacdRoom.Lighting.StandardPower
                    && importRoom.Lighting.Illumination == seacdRoom.Lighting.Illumination
                    && importRoom.Lighting.AppRevise == seacdRoom.Lighting.AppRevise
                    && importRoom.Lighting.Power == seacdRoom.Lighting.Power
                    && importRoom.Lighting.PowerTotal == seacdRoom.Lighting.PowerTotal;
            }

            /// <summary>
            /// 人体負荷が一致しているかチェック
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsHumanLoadEqual(Room importRoom, Room seacdRoom)
            {
                // Compares name and the sensible and latent values; IsDirectInput is not compared.
                return importRoom.Human.Name == seacdRoom.Human.Name
                   && importRoom.Human.ValueSH == seacdRoom.Human.ValueSH
                   && importRoom.Human.ValueLH == seacdRoom.Human.ValueLH;
            }

            /// <summary>
            /// その他負荷が一致しているかチェック
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsOtherLoadEqual(Room importRoom, Room seacdRoom)
            {
                // Compares seven fields; IsDirectInput is not compared.
                return importRoom.OtherInnerHeat.Name == seacdRoom.OtherInnerHeat.Name
                    && importRoom.OtherInnerHeat.AppPower == seacdRoom.OtherInnerHeat.AppPower
                    && importRoom.OtherInnerHeat.AppLoadRate == seacdRoom.OtherInnerHeat.AppLoadRate
                    && importRoom.OtherInnerHeat.LargeAppPower == seacdRoom.OtherInnerHeat.LargeAppPower
                    && importRoom.OtherInnerHeat.LargeAppLoadRate == seacdRoom.OtherInnerHeat.LargeAppLoadRate
                    && importRoom.OtherInnerHeat.ValueSH == seacdRoom.OtherInnerHeat.ValueSH
                    && importRoom.OtherInnerHeat.ValueLH == seacdRoom.OtherInnerHeat.ValueLH;
            }

            /// <summary>
            /// 室内負荷（顕熱）が一致しているかチェック
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsIndoorSHEqual(Room importRoom, Room seacdRoom)
            {
                // Always false, so the indoor sensible-heat values are copied for every updated
                // matched row and no matched row counts as a full match.
                return false;
            }

            /// <summary>
            /// 室内負荷（潜熱）が一致しているかチェック
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsIndoorLHEqual(Room importRoom, Room seacdRoom)
            {
                // Always false, like IsIndoorSHEqual, so the latent time values are always copied
                // for updated matched rows.
                return false;
            }

            /// <summary>
            /// 室外負荷（全熱）が一致しているかチェック
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsOutdoorTHEqual(Room importRoom, Room seacdRoom)
            {
                // Always false, so outdoor cooling and heating values are copied for every updated
                // matched row.
                return false;
            }
        }
    }
}
