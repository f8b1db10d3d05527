/*
 * Backs a dialog for changing the appliance chosen for each ventilation-system entry. Each
 * VApplianceInfo given to the constructor is wrapped in a VAppChangeData, which loads candidate
 * specs from its maker catalog on first use, owns a FilterInfo and holds the spec the user picked.
 * View-model properties act on whichever entry is selected, and air volume, static pressure and
 * location edits go straight into that entry's appliance spec. The filter flow is: the user edits
 * FilterInfo inputs, the Filter command snapshots them with SaveCondition, and VApplianceItems
 * then narrows the candidate list using only that snapshot. The static UpdateVAppInfo writes the
 * chosen specs back into a project's appliance container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.EqDataModel;
using static Belnedex.Seacd.Model.ModelConstants;
using ApplianceSpec = Belnedex.EqDataModel.ApplianceSpec;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// V系統機器変更画面用ViewModel
    /// </summary>
    public class VAppChangeViewModel : ViewModelBase
    {
        /// <summary>
        /// Built once, on the first read of LocationList, and reused after that, so later changes
        /// to the project's floors do not show while this view model lives.
        /// </summary>
        private IList<ApplianceLocation> locationList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VAppChangeViewModel(Project project, IReadOnlyList<VApplianceInfo> vAppInfoList)
        {
            Project = project;
            // One change entry per input info, in the same order. An entry whose current spec has
            // a key reads its candidate list during construction, which loads its catalog specs.
            VAppChangeDataList = vAppInfoList.Select(info => new VAppChangeData(info)).ToList();
            // Starts on the first entry, or null when the input list is empty.
            SelectedVAppChangeData = VAppChangeDataList.FirstOrDefault();

            // Both filter commands act on the selected entry only; each entry keeps its own filter
            // state.
            FilterCommand = new DelegateCommand(FilterCanExecute, FilterExecute);
            UnfilterCommand = new DelegateCommand(UnFilterCanExecute, UnFilterExecute);

            // OK is gated by OkCanExecute, which checks every entry, not just the selected one.
            OkCommand = new DelegateCommand(OkCanExecute, OkExecute);
            CancelCommand = new DelegateCommand(() => true, CloseView);

            PhaseList = new string[] { "", "1", "3" };
            VoltageList = new string[] { "", "100", "200" };
        }

        /// <summary>
        /// プロジェクト
        /// </summary>
        public Project Project { get; private set; }

        /// <summary>
        /// 機器情報の変更情報リスト
        /// </summary>
        public IReadOnlyList<VAppChangeData> VAppChangeDataList { get; }

        /// <summary>
        /// 選択中の機器選定情報変更情報
        /// </summary>
        public VAppChangeData SelectedVAppChangeData { get; private set; }

        /// <summary>
        /// 系統機器情報
        /// </summary>
        public VApplianceInfo SelectedVApplianceInfo
        {
            get { return SelectedVAppChangeData.VApplianceInfo; }
            set
            {
                // Selection is matched by ApplianceInfoUid rather than by reference, so any
                // VApplianceInfo with the same UID selects the entry that wraps it. A null value
                // keeps the current entry, but the bindings are still refreshed.
                if (value != null)
                {
                    var uid = value.ApplianceInfoUid;
                    SelectedVAppChangeData = VAppChangeDataList.FirstOrDefault(item => item.VApplianceInfo.ApplianceInfoUid == uid);
                }
                OnBindReset();
            }
        }

        /// <summary>
        /// 選択中のフィルタ情報
        /// </summary>
        public FilterInfo SelectedFilterInfo
        {
            get { return SelectedVAppChangeData?.FilterInfo; }
        }

        /// <summary>
        /// 風量
        /// </summary>
        public string AirVolume
        {
            // Shows the designing air volume stored in the selected entry's spec with thousands
            // separators, e.g. 12345 as "12,345"; a null value gives null.
            get { return SelectedFilterInfo?.DesigningAirVolume?.ToString("###,##0"); }
            set
            {
                // Lifted comparisons with null are false, so a null result passes through
                // unchanged. Otherwise the value is clamped to 0..999999, e.g. 1500000 becomes
                // 999999 and -5 becomes 0. The write goes straight into the selected appliance's
                // spec, with no separate buffer.
                var temp = value.ToNullableDecimal();
                if (temp > 999999)
                    temp = 999999;
                else if (temp < 0)
                    temp = 0;
                SelectedFilterInfo.DesigningAirVolume = temp;
            }
        }

        /// <summary>
        /// 弱機外静圧
        /// </summary>
        public string StaticPressureResult
        {
            get { return SelectedFilterInfo?.StaticPressureResult?.ToString("###,##0"); }
            set
            {
                // Same clamping as AirVolume, applied to the design external static pressure item
                // of the spec.
                var temp = value.ToNullableDecimal();
                if (temp > 999999)
                    temp = 999999;
                else if (temp < 0)
                    temp = 0;
                SelectedFilterInfo.StaticPressureResult = temp;
            }
        }

        /// <summary>
        /// 相の選択肢一覧
        /// </summary>
        public string[] PhaseList { get; }

        /// <summary>
        /// 電圧の選択肢一覧
        /// </summary>
        public string[] VoltageList { get; }

        /// <summary>
        /// Maps the selected entry's floor and room UIDs to an item of LocationList. Floor items
        /// have a null Room and room items a null Floor. A floor item therefore matches only when
        /// the stored room UID is null, and a room item only when the stored floor UID is null.
        /// </summary>
        public ApplianceLocation SelectedLocation
        {
            get
            {
                // Null when no item matches, e.g. when the stored UID belongs to a room that is
                // not in the current floor container.
                return LocationList.FirstOrDefault(item =>
                    item.Floor?.Uid == this.SelectedVAppChangeData.VApplianceInfo.ApplianceLocationFloorUid &&
                    item.Room?.Uid == this.SelectedVAppChangeData.VApplianceInfo.ApplianceLocationRoomUid);
            }
            set
            {
                // Both UIDs are overwritten, so picking a room clears the floor UID and picking a
                // floor item clears the room UID. A null value leaves the location as it was, and
                // no OnBindReset is raised here.
                if (value != null)
                {
                    this.SelectedVAppChangeData.VApplianceInfo.ApplianceLocationFloorUid = value.Floor?.Uid;
                    this.SelectedVAppChangeData.VApplianceInfo.ApplianceLocationRoomUid = value.Room?.Uid;
                }
            }
        }

        /// <summary>
        /// Lists the places where an appliance can be set. Each penthouse or rooftop floor gets a
        /// floor-level item of its own, followed by one item per room of that floor. Floors are
        /// read from Project.Current, not from the Project property.
        /// </summary>
        public IList<ApplianceLocation> LocationList
        {
            get
            {
                if (this.locationList == null)
                {
                    this.locationList = new List<ApplianceLocation>();
                    List<Floor> floorList = Project.Current.FloorContainer.Items.ToList();
                    // With this config flag set, the floor order is reversed: if the container
                    // yields A, B, C, the list runs C, B, A.
                    if (AppConfig.Current.GetValue("IsViewVDiagramFromUpperFloor", false))
                    {
                        floorList.Reverse();
                    }
                    foreach (var floor in floorList)
                    {
                        // Only these two floor types get an item of their own; the rooms of every
                        // floor are still listed after it.
                        if (floor.FloorType == FloorTypes.塔屋階 || floor.FloorType == FloorTypes.屋上)
                        {
                            this.locationList.Add(new ApplianceLocation(floor, null));
                        }
                        foreach (var room in floor.Rooms)
                        {
                            this.locationList.Add(new ApplianceLocation(null, room));
                        }
                    }
                }
                return this.locationList;
            }
        }


        /// <summary>
        /// 機器
        /// </summary>
        public ApplianceSpec SelectedApplianceSpec
        {
            // Setting the spec only replaces the selected entry's choice and refreshes bindings.
            // The project's appliance info is changed only by UpdateVAppInfo.
            get { return SelectedVAppChangeData?.ApplianceSpec; }
            set
            {
                SelectedVAppChangeData.ApplianceSpec = value;
                OnBindReset();
            }
        }

        public ICommand FilterCommand { get; }
        public ICommand UnfilterCommand { get; }

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// 絞込みボタンを使用してよいか判定
        /// </summary>
        private bool FilterCanExecute()
        {
            // Filtering needs catalog specs. Without a usable catalog the candidate list is the
            // single current spec, and no filter is applied to it.
            return SelectedVAppChangeData.CatalogExists;
        }

        /// <summary>
        /// 絞込みボタンの実行処理
        /// </summary>
        private void FilterExecute()
        {
            // Turning IsFiltered on makes the Save* getters return the snapshot taken next, so
            // VApplianceItems narrows to it on its next read. Later edits to the inputs do not
            // change the list until Filter is pressed again.
            SelectedFilterInfo.IsFiltered = true;
            SelectedFilterInfo.SaveCondition();
            // The condition text is built from the current inputs, which equal the snapshot at
            // this point.
            SelectedFilterInfo.SetConditionText();
            this.OnBindReset();
        }

        /// <summary>
        /// 絞込み解除ボタンを使用できるか判定
        /// </summary>
        private bool UnFilterCanExecute()
        {
            // Enabled only while the selected entry has an active filter.
            return SelectedFilterInfo.IsFiltered;
        }

        /// <summary>
        /// 絞込み解除ボタンの実行処理
        /// </summary>
        private void UnFilterExecute()
        {
            // Clearing the flag makes VApplianceItems return the full list again. If no spec is
            // chosen, the first candidate is picked. Assigning through SelectedApplianceSpec
            // already refreshes bindings, and the final OnBindReset refreshes them once more.
            SelectedFilterInfo.IsFiltered = false;
            if (SelectedApplianceSpec == null)
            {
                VApplianceItem vAppItem = SelectedVAppChangeData.VApplianceItems.FirstOrDefault();
                SelectedApplianceSpec = vAppItem?.ApplianceSpec;
            }
            this.OnBindReset();
        }

        /// <summary>
        /// OKボタンを使用してよいか判定
        /// </summary>
        private bool OkCanExecute()
        {
            // Every entry must have its chosen spec equal by == to the spec of one of its
            // currently visible items. Because VApplianceItems honours an active filter, filtering
            // out the chosen spec disables OK. An entry with no choice (null) disables it unless
            // an item's spec is also null. An empty entry list enables OK.
            foreach (var vAppChangeData in VAppChangeDataList)
            {
                if (!vAppChangeData.VApplianceItems.Any(item => item.ApplianceSpec == vAppChangeData.ApplianceSpec))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// OKボタンの実行処理
        /// </summary>
        private void OkExecute()
        {
            // Only closes the view; nothing is written to the project here.
            this.EnterCloseView();
        }

        /// <summary>
        /// V系統機器情報を更新
        /// </summary>
        public static void UpdateVAppInfo(Project project, IReadOnlyList<VAppChangeData> vAppChangeDataList)
        {
            // For each entry, decides which spec ends up on the appliance info, removes that info
            // from the project's appliance container and adds it again, and assigns the spec last.
            foreach (var vAppChangeData in vAppChangeDataList)
            {
                // Works on what DeepClone returns for the chosen spec rather than on the entry's
                // own instance.
                var newSpec = vAppChangeData.ApplianceSpec.DeepClone<ApplianceSpec>();
                // This is the info held by the VApplianceInfo, which carries the location,
                // designing air volume and static pressure edits made through this view model.
                var appInfo = vAppChangeData.VApplianceInfo.ApplianceInfo;

                bool hasConfigItemChanged = true; //アイテム変更フラグ
                // The item-change path is skipped only when all three conditions hold: the project
                // already has an info with this UID, the entry is not maker data, and the chosen
                // spec's Key equals the current one. In that case the current spec, with its
                // edits, is kept instead of the catalog spec.
                if (project.ApplianceContainer.AppInfos.Any(info => info.Uid == appInfo.Uid) && !vAppChangeData.VApplianceInfo.SelectionInfo.IsMakerData &&
                    appInfo.Spec.Key == newSpec.Key)
                {
                    //登録済みなので、機器アイテムは変更なし
                    hasConfigItemChanged = false;
                    newSpec = appInfo.Spec.DeepClone<ApplianceSpec>();
                }

                project.ApplianceContainer.RemoveAppInfo(vAppChangeData.VApplianceInfo.ApplianceInfo.Uid);

                project.ApplianceContainer.AddApplianceInfos(appInfo); //末尾に追加

                //機器アイテムが変更された場合のみ設置状況に応じた機器アイテム修正ロジック発行
                if (hasConfigItemChanged)
                {
                    // Runs only when the item-change path applies. appInfo.Spec still holds the
                    // previous spec here because the assignment comes last, so newSpec is adjusted
                    // against it and then set up for this entry's air section type.
                    RoomAppliance.UpdateApplianceSpecItems(newSpec, appInfo.Spec);
                    ApplianceSelectionLogic.SetVAppliacneSpec(newSpec, vAppChangeData.VApplianceInfo.AirSectionType);
                }

                //メーカーデータでない場合は設計風量を風量に設定する
                if (!vAppChangeData.VApplianceInfo.SelectionInfo.IsMakerData)
                {
                    // Reads the designing air volume from newSpec, which on the kept-spec path is
                    // the edited one, and stores it as the spec's air volume for the same section
                    // type.
                    var applianceAirVolume = newSpec.GetDesigningAirVolume(vAppChangeData.VApplianceInfo.AirSectionType);
                    newSpec.SetAirVolume(vAppChangeData.VApplianceInfo.AirSectionType, applianceAirVolume);
                }

                // Assigned last so that every step above reads the previous spec from
                // appInfo.Spec.
                appInfo.Spec = newSpec;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void Update()
        {
        }

        /// <summary>
        /// V系統機器情報
        /// </summary>
        public class VApplianceInfo
        {
            /// <summary>
            /// Keeps the result of DeepClone on applianceInfo, not the passed object, and the
            /// property edits below go to that result. VRoom and selectionInfo are stored as given.
            /// </summary>
            public VApplianceInfo(VRoom vRoom, ApplianceInfo applianceInfo, ApplianceSelectionInfo selectionInfo)
            {
                this.VRoom = vRoom;
                this.ApplianceInfo = applianceInfo.DeepClone<ApplianceInfo>();
                this.SelectionInfo = selectionInfo;
            }

            /// <summary>
            /// 機器ユニットUID
            /// </summary>
            public Guid ApplianceInfoUid { get { return this.ApplianceInfo.Uid; } }

            /// <summary>
            /// V室情報
            /// </summary>
            public VRoom VRoom { get; }

            /// <summary>
            /// 機器情報
            /// </summary>
            public ApplianceInfo ApplianceInfo { get; set; }

            /// <summary>
            /// 機器選定情報
            /// </summary>
            public ApplianceSelectionInfo SelectionInfo { get; }

            /// <summary>
            /// V系統送風種別
            /// </summary>
            public VSystemAirSectionTypes AirSectionType { get; set; }

            /// <summary>
            /// 設計風量
            /// 機器の設計風量（未入力可）
            /// </summary>
            public decimal? AirVolume
            {
                // Reads and writes use AirSectionType, so changing AirSectionType switches which
                // air volume of the spec this property reaches.
                get { return this.ApplianceInfo.Spec.GetDesigningAirVolume(AirSectionType); }
                set { this.ApplianceInfo.Spec.SetDesigningAirVolume(AirSectionType, value); }
            }

            /// <summary>
            /// 弱機設計機外静圧
            /// </summary>
            public decimal? StaticPressureResult
            {
                // Tied to a single spec item, the design external static pressure, whatever the
                // AirSectionType.
                get { return this.ApplianceInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.換気_設計機外静圧); }
                set { this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_設計機外静圧, value); }
            }

            /// <summary>
            /// Location UIDs live on the spec itself; SelectedLocation writes both of them
            /// together.
            /// </summary>
            public Guid? ApplianceLocationFloorUid
            {
                get { return this.ApplianceInfo.Spec.ApplianceLocationFloorUid; }
                set { this.ApplianceInfo.Spec.ApplianceLocationFloorUid = value; }
            }
            public Guid? ApplianceLocationRoomUid
            {
                get { return this.ApplianceInfo.Spec.ApplianceLocationRoomUid; }
                set { this.ApplianceInfo.Spec.ApplianceLocationRoomUid = value; }
            }

            /// <summary>
            /// 機器選定情報.メーカタイトル
            /// </summary>
            public string MakerTitle { get { return this.SelectionInfo?.MakerTitle; } }
        }

        /// <summary>
        /// V系統機器変更情報
        /// </summary>
        public class VAppChangeData
        {
            /// <summary>
            /// Both lists load once, on first use, and are then reused. The candidate list is
            /// cached unfiltered, and the filter is applied on each read.
            /// </summary>
            private IList<VApplianceItem> vApplianceItemList;
            private IList<ApplianceSpec> vMasterApplianceSpecList;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public VAppChangeData(VApplianceInfo vApplianceInfo)
            {
                this.VApplianceInfo = vApplianceInfo;
                // FilterInfo must exist before VApplianceItems is read below, because that getter
                // checks FilterInfo.IsFiltered.
                this.FilterInfo = new FilterInfo(vApplianceInfo);
                // When the current spec has a key, the entry starts with the candidate that has
                // the same key, or null if none matches; reading the list here loads the catalog
                // specs. With an empty key the choice starts as null.
                if (!string.IsNullOrEmpty(vApplianceInfo.ApplianceInfo?.Spec?.Key))
                {
                    var item = this.VApplianceItems.FirstOrDefault(item1 =>
                        item1.ApplianceSpec.Key == vApplianceInfo.ApplianceInfo?.Spec?.Key);
                    this.ApplianceSpec = item?.ApplianceSpec;
                }
            }

            /// <summary>
            /// VApp情報
            /// </summary>
            public VApplianceInfo VApplianceInfo { get; }

            /// <summary>
            /// 選定判定結果
            /// </summary>
            public string SelectionJudge
            {
                get
                {
                    // Gives "-" for non-maker data and "×" when no spec is chosen. Otherwise it
                    // compares the chosen spec's capacity with the required values, counting null
                    // as 0.
                    if (!VApplianceInfo.SelectionInfo.IsMakerData) return "-";

                    if (ApplianceSpec == null) return "×";

                    //機器の風量
                    decimal applianceAirVolume = ApplianceSpec.GetAirVolume(VApplianceInfo.AirSectionType) ?? 0;
                    // The required values come from the info's own spec through FilterInfo, not
                    // from the chosen catalog spec. E.g. a spec with air volume 300 against a
                    // designing volume of 350 gives "×". A spec with 400 against 350, and an upper
                    // static pressure of 150 against a required 120, gives "○".
                    if (applianceAirVolume < (FilterInfo.DesigningAirVolume ?? 0))
                    {
                        return "×"; //風量によるもの
                    }

                    //機器の機外静圧上限値
                    decimal applianceStaticPressureResult = ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.換気_機外静圧_上限) ?? 0;
                    if (applianceStaticPressureResult < (FilterInfo.StaticPressureResult ?? 0))
                    {
                        return "×"; //弱機機外静圧によるもの
                    }

                    return "○";
                }
            }

            /// <summary>
            /// フィルター情報
            /// </summary>
            public FilterInfo FilterInfo { get; }

            /// <summary>
            /// 機器リスト
            /// </summary>
            public IList<VApplianceItem> VApplianceItems
            {
                get
                {
                    // Without a usable catalog, the result is a single item wrapping the info's
                    // current spec. That list is built anew on each read, is not cached, and has
                    // no filter applied.
                    if (this.vApplianceItemList == null)
                    {
                        if (!CatalogExists)
                            return new List<VApplianceItem>() { new VApplianceItem(
                                VApplianceInfo.ApplianceInfo.Spec,
                                this.VApplianceInfo.AirSectionType,
                                this.VApplianceInfo.SelectionInfo.IsMakerData) };

                        var info = this.VApplianceInfo.SelectionInfo;
                        // The second OrderBy is the main key. LINQ sorting is stable, so items end
                        // up sorted by air volume for this section type, with ties kept in
                        // ascending upper-static-pressure order; null values sort first.
                        var specList = this.VMasterApplianceSpecList.OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.換気_機外静圧_上限)).OrderBy(item => item.GetAirVolume(this.VApplianceInfo.AirSectionType)).ToList();
                        bool isMakerData = info.IsMakerData;
                        this.vApplianceItemList = specList.Select(item =>
                            new VApplianceItem(item, VApplianceInfo.AirSectionType, isMakerData)).ToList();
                    }

                    // The cached full list is returned as it is when no filter is active. With a
                    // filter, a new list of matching items is built on each read, following
                    // IsFiltered and the saved snapshot at that moment.
                    IList<VApplianceItem> vAppItemList = vApplianceItemList;
                    if (this.FilterInfo.IsFiltered)
                    {
                        vAppItemList = vApplianceItemList.Where(item => this.VApplianceFilter(item)).ToList();
                    }

                    return vAppItemList;
                }
            }

            /// <summary>
            /// カタログ情報の有無
            /// </summary>
            public bool CatalogExists
            {
                // False when there is no catalog, when the catalog is not the latest and the
                // VOldApplianceVisible setting is off, or when the catalog yields no spec. The
                // last check loads VMasterApplianceSpecList. E.g. an old catalog, with the setting
                // on and two specs, gives true.
                get
                {
                    //カタログ情報がない
                    if (VApplianceInfo.SelectionInfo?.MakerCatalog == null) return false;

                    //旧バージョンのカタログの場合は表示設定に使う
                    if (!VApplianceInfo.SelectionInfo.MakerCatalog.IsLatest && !AppConfig.Current.GetValue("VOldApplianceVisible", false))
                        return false;

                    //カタログ情報はあるが、対象機器がない
                    if (!this.VMasterApplianceSpecList.Any()) return false;

                    return true;
                }
            }

            /// <summary>
            /// メーカーデータのリスト
            /// </summary>
            private IList<ApplianceSpec> VMasterApplianceSpecList
            {
                get
                {
                    if (vMasterApplianceSpecList == null)
                    {
                        // Loaded once per entry from the selection info's catalog and group and
                        // from the power supply frequency in Project.Current's building info.
                        vMasterApplianceSpecList = ApplianceSelectionLogic.GetApplianceSpecs(
                            this.VApplianceInfo.SelectionInfo?.MakerCatalog,
                            this.VApplianceInfo.SelectionInfo?.Group,
                            Project.Current.BuildingInfo.PowerSupplyFrequency);
                    }
                    return vMasterApplianceSpecList;

                }
            }

            /// <summary>
            /// V系統機器の絞り込み判定
            /// </summary>
            /// <param name="vAppItem"></param>
            /// <returns></returns>
            private bool VApplianceFilter(VApplianceItem vAppItem)
            {
                //風量
                decimal filteredAirVolume = this.FilterInfo.SaveDesigningAirVolume.ToDecimal();
                // Each test compares a candidate's maximum with the saved minimum, a missing
                // candidate value counting as 0. E.g. a saved air volume of 500 drops a candidate
                // rated 450 and one with no rating.
                if ((vAppItem.MaxAirVolume ?? 0) < filteredAirVolume) return false;

                //弱機機外静圧
                decimal filteredStaticPressureResult = this.FilterInfo.SaveStaticPressureResult.ToDecimal();
                if ((vAppItem.MaxStaticPressureResult ?? 0) < filteredStaticPressureResult) return false;

                //型式
                if (!string.IsNullOrEmpty(FilterInfo.SaveModel))
                {
                    // Text conditions apply only when the saved value is non-empty; the matching
                    // is done by StringTools.IsMatchString.
                    if (!StringTools.IsMatchString(vAppItem.Model, FilterInfo.SaveModel, false))
                        return false;
                }

                //型番
                if (!string.IsNullOrEmpty(FilterInfo.SaveModelNumber))
                {
                    if (!StringTools.IsMatchString(vAppItem.ModelNumber, FilterInfo.SaveModelNumber, false))
                        return false;
                }

                //相
                if (FilterInfo.SavePhase.HasValue)
                {
                    // Phase and voltage must equal the saved value exactly. A candidate whose
                    // value is null never equals a saved value and is dropped, e.g. a saved phase
                    // of 3 drops both a single-phase candidate and one with no phase.
                    if (vAppItem.Phase != FilterInfo.SavePhase) return false;
                }

                //電圧
                if (FilterInfo.SaveVoltage.HasValue)
                {
                    if(vAppItem.Voltage != this.FilterInfo.SaveVoltage) return false;
                }

                return true;
            }

            /// <summary>
            /// 機器の設計情報仕様
            /// </summary>
            public ApplianceSpec ApplianceSpec { get; set; }
        }

        /// <summary>
        /// フィルタ情報
        /// </summary>
        public class FilterInfo
        {
            /// <summary>
            /// Member names double as the labels in the condition text, because SetConditionText
            /// formats them with ToString(). Their declared order sets the order of the text parts.
            /// </summary>
            private enum FilterItem
            {
                風量,
                機外静圧,
                型式,
                型番,
                相,
                電圧
            }

            private readonly VApplianceInfo vApplianceInfo;

            private string conditionText;

            /// <summary>
            /// One format per condition: {0} receives the label and {1} the value.
            /// </summary>
            private IDictionary<FilterItem, string> filterFormatDic = new Dictionary<FilterItem, string>() {
            { FilterItem.風量, "{0}{1}㎥/h以上" },
            { FilterItem.機外静圧, "{0}{1}Pa以上" },
            { FilterItem.型式, "{0}= {1}" },
            { FilterItem.型番, "{0}={1}" },
            { FilterItem.相, "{0}={1}" },
            { FilterItem.電圧, "{0}={1}V" }
            };

            /// <summary>
            /// Snapshot taken by SaveCondition. Only these saved values, not the live inputs, drive
            /// VApplianceFilter.
            /// </summary>
            private decimal? saveDesigningAirVolume; //設計風量条件保存
            private decimal? saveStaticPressureResult; //設計機外静圧条件保存
            private string saveModel; //型式条件保存
            private string saveModelNumber; //型番条件保存
            private int? savePhase; //相条件保存
            private int? saveVoltage; //電圧条件保存

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public FilterInfo(VApplianceInfo vApplianceInfo)
            {
                this.vApplianceInfo = vApplianceInfo;
            }

            /// <summary>
            /// フィルタがかかっているならtrue
            /// </summary>
            public bool IsFiltered { get; set; }

            /// <summary>
            /// 設計風量
            /// </summary>
            public decimal? DesigningAirVolume
            {
                // Not stored here: reads and writes go to the appliance info's spec, so this input
                // and the view model's AirVolume edit the same value.
                get { return this.vApplianceInfo.AirVolume; }
                set { this.vApplianceInfo.AirVolume = value; }
            }

            /// <summary>
            /// 弱機設計機外静圧
            /// </summary>
            public decimal? StaticPressureResult
            {
                get { return this.vApplianceInfo.StaticPressureResult; }
                set { this.vApplianceInfo.StaticPressureResult = value; }
            }

            /// <summary>
            /// 型式
            /// </summary>
            public string Model { get; set; }

            /// <summary>
            /// 型番
            /// </summary>
            public string ModelNumber { get; set; }

            /// <summary>
            /// 相
            /// </summary>
            public int? Phase { get; set; }

            /// <summary>
            /// 電圧
            /// </summary>
            public int? Voltage { get; set; }

            /// <summary>
            /// 相の文字列設定用（テキストボックス入力用）
            /// </summary>
            public string PhaseStr
            {
                // Empty string when unset. Any input is converted and clamped to 0..9, e.g. an
                // input converting to 12 becomes 9, while one converting to null clears the phase.
                get { return Phase?.ToString("0") ?? ""; }
                set
                {
                    var phase = value.ToNullableInt();
                    if (phase > 9)
                        phase = 9;
                    else if (phase < 0)
                        phase = 0;
                    this.Phase = phase;
                }
            }

            /// <summary>
            /// 電圧の文字列設定用（テキストボックス入力用）
            /// </summary>
            public string VoltageStr
            {
                // Same pattern with the range 0..999, e.g. 1000 becomes 999.
                get { return Voltage?.ToString("##0") ?? ""; }
                set
                {
                    var phase = value.ToNullableInt();
                    if (phase > 999)
                        phase = 999;
                    else if (phase < 0)
                        phase = 0;
                    this.Voltage = phase;
                }
            }

            /// <summary>
            /// 設計風量絞り込み条件
            /// </summary>
            public decimal? SaveDesigningAirVolume
            {
                get
                {
                    // Every Save* getter returns null while no filter is active, even when a
                    // snapshot exists.
                    if (!IsFiltered) return (decimal?)null;
                    return this.saveDesigningAirVolume;
                }
            }

            /// <summary>
            /// 設計機外静圧絞り込み条件
            /// </summary>
            public decimal? SaveStaticPressureResult
            {
                get
                {
                    if (!IsFiltered) return (decimal?)null;
                    return this.saveStaticPressureResult;
                }
            }

            /// <summary>
            /// 型式絞り込み条件
            /// </summary>
            public string SaveModel
            {
                get
                {
                    if (!IsFiltered) return null;
                    return this.saveModel;
                }
            }

            /// <summary>
            /// 型番絞り込み条件
            /// </summary>
            public string SaveModelNumber
            {
                get
                {
                    if (!IsFiltered) return null;
                    return this.saveModelNumber;
                }
            }

            /// <summary>
            /// 相絞り込み条件
            /// </summary>
            public int? SavePhase
            {
                get
                {
                    if (!IsFiltered) return (int?)null;
                    return this.savePhase;
                }
            }

            /// <summary>
            /// 電圧絞り込み条件
            /// </summary>
            public int? SaveVoltage
            {
                get
                {
                    if (!IsFiltered) return (int?)null;
                    return this.saveVoltage;
                }
            }

            /// <summary>
            /// リストの絞り込み条件の表示文字列
            /// </summary>
            public string ConditionText
            {
                // Returns "なし" when not filtered; otherwise it returns the text last built by
                // SetConditionText, which is null if that method was never called.
                get
                {
                    //絞込みがなければ"なし"
                    if (!IsFiltered) return "なし";

                    return this.conditionText;
                }
            }

            /// <summary>
            /// 絞込み条件を保存
            /// </summary>
            public void SaveCondition()
            {
                // Copies the current inputs. Air volume and static pressure are taken from the
                // appliance spec at this moment, so later edits to them do not move the filter.
                this.saveDesigningAirVolume = DesigningAirVolume;
                this.saveStaticPressureResult = StaticPressureResult;
                this.saveModel = Model;
                this.saveModelNumber = ModelNumber;
                this.savePhase = Phase;
                this.saveVoltage = Voltage;
            }

            /// <summary>
            /// 絞込み条件の表示用文字列を設定
            /// </summary>
            public void SetConditionText()
            {
                // Builds the text from the live inputs in FilterItem order, skipping blank ones.
                // E.g. air volume 1200 and phase 3 give "風量1,200㎥/h以上、相=3 で絞り込み中"; with no inputs
                // the text stays "なし".
                string conditionText = "なし";

                Dictionary<FilterItem, string> condDic = new Dictionary<FilterItem, string>();
                condDic.Add(FilterItem.風量, DesigningAirVolume?.ToString("###,##0"));
                condDic.Add(FilterItem.機外静圧, StaticPressureResult?.ToString("###,##0"));
                condDic.Add(FilterItem.型式, Model);
                condDic.Add(FilterItem.型番, ModelNumber);
                condDic.Add(FilterItem.相, Phase?.ToString("0"));
                condDic.Add(FilterItem.電圧, Voltage?.ToString("##0"));


                IDictionary<FilterItem, string> filterFormatDictionary = this.filterFormatDic;
                var filterList = new List<string>();
                foreach (FilterItem item in Enum.GetValues(typeof(FilterItem)))
                {
                    //表示対象が入力されているならリストに表示用文字列を一時保持
                    if (!string.IsNullOrWhiteSpace(condDic[item]))
                        filterList.Add(string.Format(filterFormatDictionary[item], item.ToString(), condDic[item]));
                }

                //リスト準備ができたので文字列を取得
                if (filterList.Any())
                {
                    conditionText = string.Join("、", filterList.ToArray());
                    conditionText += " で絞り込み中";
                }

                this.conditionText = conditionText;
            }

        }

        /// <summary>
        /// V系統機器仕様情報
        /// </summary>
        public class VApplianceItem
        {
            private readonly VSystemAirSectionTypes airSectionType;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public VApplianceItem(ApplianceSpec appSpec, VSystemAirSectionTypes airSectionType, bool isMakerData)
            {
                // Every value below is read from the wrapped spec on each access; airSectionType
                // picks which air volume MaxAirVolume returns.
                this.airSectionType = airSectionType;
                this.ApplianceSpec = appSpec;
                this.IsMakerData = isMakerData;
            }

            /// <summary>
            /// 機器情報
            /// </summary>
            public ApplianceSpec ApplianceSpec { get; }

            /// <summary>
            /// 機器型番
            /// </summary>
            public string ModelNumber { get { return this.ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.共通_型番); } }

            /// <summary>
            /// 機器型式
            /// </summary>
            public string Model { get { return this.ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.共通_型名); } }

            /// <summary>
            /// 定格風量
            /// </summary>
            public decimal? MaxAirVolume { get { return this.ApplianceSpec.GetAirVolume(airSectionType); } }

            /// <summary>
            /// 弱機最大機外静圧
            /// </summary>
            public decimal? MaxStaticPressureResult { get { return this.ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.換気_機外静圧_上限); } }

            /// <summary>
            /// 電源周波数のキー
            /// </summary>
            public string PowerSupplyFrequency { get { return this.ApplianceSpec.PowerSupplyFrequencyKey; } }

            /// <summary>
            /// 相
            /// </summary>
            public decimal? Phase { get { return this.ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.共通_電源_相); } }

            /// <summary>
            /// 電圧
            /// </summary>
            public decimal? Voltage { get { return this.ApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.共通_電源_電圧); } }

            /// <summary>
            /// メーカーデータか
            /// </summary>
            public bool IsMakerData { get; }


            /// <summary>
            /// URL
            /// 製品情報サイトアドレス
            /// </summary>
            public string ProductInfoUrl
            {
                // Empty string when the spec has no URL, so HyperLinkText can test it with
                // IsNullOrEmpty.
                get { return this.ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.共通_製品情報サイトアドレス) ?? string.Empty; }
            }

            /// <summary>
            /// URLのタイトル
            /// 製品情報サイト名
            /// </summary>
            public string HyperLinkText
            {
                get
                {
                    // Falls back to "-" when either the title or the URL is empty, e.g. a title
                    // with no URL still shows "-".
                    var urlTitle = this.ApplianceSpec.GetStringValue(ApplianceSpecItemKeys.共通_製品情報サイト名);
                    if (string.IsNullOrEmpty(urlTitle) || string.IsNullOrEmpty(ProductInfoUrl))
                    {
                        urlTitle = "-";
                    }
                    return urlTitle;
                }
            }

            public bool IsLinkVisible
            {
                get
                {
                    // The link shows only for maker data that has both a title and a URL; a title
                    // that is literally "-" is hidden as well.
                    if (!IsMakerData) return false;
                    if (this.HyperLinkText == "-") return false;

                    return true;
                }
            }
        }
    }
}
