/*
 * Prepares a project's building, air-conditioning and ventilation data for a five-sheet Excel
 * template and then writes it into the workbook. The constructor runs the preparation in a fixed
 * order: building values are collected and range-checked, room symbols are made unique, then
 * air-conditioning room rows, air-conditioning system rows and ventilation room and system rows
 * are built. Any step that breaks a limit or range sets ErrorMessage and IsError and stops the
 * chain. Every row is a dictionary keyed by the integer value of a private enum, and CreateExcel
 * turns those keys into cell offsets from a fixed start cell on the sheet whose name matches; keys
 * never added leave the template cell untouched, while keys added with null write an empty string.
 */
using ExcelCreator6;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Export
{
    /// <summary>
    /// MELBIM連携エクスポート
    /// </summary>
    public class MelbimSummaryExport : SummaryExportBase
    {
        /// <summary>
        /// Sheet names the workbook is searched for; CreateExcel compares each sheet's name with
        /// these display names, so a template sheet whose name matches none of them is skipped.
        /// </summary>
        private enum SheetItemKeys
        {
            [Display(Name = "建物情報")]
            建物情報,
            [Display(Name = "空調-室情報")]
            空調_室情報,
            [Display(Name = "空調-系統情報")]
            空調_系統情報,
            [Display(Name = "換気-室情報")]
            換気_室情報,
            [Display(Name = "換気-系統情報")]
            換気_系統情報,
        }

        /// <summary>
        /// Integer values are row offsets below C2 on the building sheet; the explicit numbers 9,
        /// 11, 19, 22, 26 and 32 leave gaps, so offsets such as 7, 8, 10 and 18 are never written
        /// and keep whatever the template holds.
        /// </summary>
        private enum BuildingInfoItemKeys
        {
            [Display(Name = "建物名")]
            建物名,

            [Display(Name = "所在地")]
            所在地,

            [Display(Name = "用途")]
            用途,

            [Display(Name = "構造")]
            構造,

            /// <summary>
            /// CheckBuildingInfo checks this against decimal bounds 0 to 99999.99, so the stored
            /// value must be boxed as a decimal or be null.
            /// </summary>
            [Display(Name = "延面積")]
            延面積,

            /// <summary>
            /// Checked with int bounds, as is the basement count, so both floor counts must be
            /// stored as int values or null.
            /// </summary>
            [Display(Name = "地上")]
            地上,

            [Display(Name = "地下")]
            地下,

            /// <summary>
            /// 電源周波数(50Hz/60Hz)
            /// </summary>
            [Display(Name = "周波数")]
            周波数 = 9,

            /// <summary>
            /// 第一選択の地域名
            /// </summary>
            [Display(Name = "屋外条件 地域")]
            地域 = 11,

            /// <summary>
            /// The three summer values come from whichever time slot of the outdoor condition has
            /// the highest dry-bulb temperature, not from a fixed slot.
            /// </summary>
            [Display(Name = "夏期 乾球温度")]
            夏期_乾球温度,

            [Display(Name = "夏期 相対湿度")]
            夏期_相対湿度,

            [Display(Name = "夏期 湿球温度")]
            夏期_湿球温度,

            [Display(Name = "冬期 乾球温度")]
            冬期_乾球温度,

            [Display(Name = "冬期 相対湿度")]
            冬期_相対湿度,

            [Display(Name = "冬期 湿球温度")]
            冬期_湿球温度,

            /// <summary>
            /// 経年係数
            /// </summary>
            [Display(Name = "経年係数")]
            経年係数 = 19,

            /// <summary>
            /// 能力補償係数
            /// </summary>
            [Display(Name = "能力補償係数")]
            能力補償係数,

            /// <summary>
            /// 冷暖別外部条件_冷房(空調系統)
            /// </summary>
            [Display(Name = "熱源ユニット入口水温 冷房")]
            熱源ユニット入口水温_冷房 = 22,

            /// <summary>
            /// 冷暖別外部条件_暖房(空調系統)
            /// </summary>
            [Display(Name = "熱源ユニット入口水温 暖房")]
            熱源ユニット入口水温_暖房,

            /// <summary>
            /// 室外機容量比 Min値およびMax値の平均（小数点以下は丸め）
            /// </summary>
            [Display(Name = "標準室外機容量比")]
            室外機容量比,

            /// <summary>
            /// 外気負荷 有無
            /// </summary>
            [Display(Name = "選定基準")]
            選定基準 = 26,

            /// <summary>
            /// 顕熱比 (冷房負荷計算出力選定基準系統)
            /// </summary>
            [Display(Name = "顕熱比")]
            顕熱比,

            /// <summary>
            /// 顕熱比設定値 (冷房負荷計算出力選定基準系統)
            /// </summary>
            [Display(Name = "顕熱比 ユーザー設定値")]
            顕熱比_ユーザー設定値,

            /// <summary>
            /// 室負荷値　有無
            /// </summary>
            [Display(Name = "室内機選定基準負荷")]
            室内機選定基準負荷,

            [Display(Name = "室外機選定対象")]
            室外機選定対象,

            /// <summary>
            /// The value 32 skips offset 31, so the row after 室外機選定対象 keeps its template content.
            /// </summary>
            [Display(Name = "室外機設定")]
            室外機設定 = 32,

            /// <summary>
            /// 外気量　(冷房負荷計算出力選定基準系統)
            /// </summary>
            [Display(Name = "一人当たりの必要外気量")]
            一人当たりの必要外気量,
        }

        /// <summary>
        /// Column offsets from B5 on the air-conditioning room sheet, running from 0 to RoomGUID at
        /// 18; 枝番 is never added by CreateAcRoomInfo, so its cell keeps the template content.
        /// </summary>
        private enum AcRoomInfoItemKeys
        {
            [Display(Name = "階")]
            階,

            [Display(Name = "室記号")]
            室記号,

            [Display(Name = "枝番")]
            枝番,

            [Display(Name = "室名")]
            室名,

            [Display(Name = "面積")]
            面積,

            [Display(Name = "熱負荷原単位 冷房")]
            熱負荷原単位_冷房,

            [Display(Name = "熱負荷原単位 暖房")]
            熱負荷原単位_暖房,

            [Display(Name = "設計空調負荷 冷房 顕熱")]
            設計空調負荷_冷房_顕熱,

            [Display(Name = "設計空調負荷 冷房 潜熱")]
            設計空調負荷_冷房_潜熱,

            [Display(Name = "設計空調負荷 冷房 全熱")]
            設計空調負荷_冷房_全熱,

            [Display(Name = "設計空調負荷 暖房")]
            設計空調負荷_暖房,

            [Display(Name = "室内温湿度条件 冷房 乾球")]
            室内温湿度条件_冷房_乾球,

            [Display(Name = "室内温湿度条件 冷房 湿度")]
            室内温湿度条件_冷房_湿度,

            [Display(Name = "室内温湿度条件 冷房 湿球")]
            室内温湿度条件_冷房_湿球,

            [Display(Name = "室内温湿度条件 暖房 乾球")]
            室内温湿度条件_暖房_乾球,

            [Display(Name = "室内機タイプ")]
            室内機タイプ,

            [Display(Name = "台数")]
            台数,

            [Display(Name = "系統")]
            系統,

            /// <summary>
            /// Melbim連携に於いては非表示
            /// </summary>
            [Display(Name = "RoomGUID")]
            RoomGUID,
        }

        /// <summary>
        /// Column offsets from B5 on the air-conditioning system sheet; CreateAcSystemInfo fills
        /// 系統, the two outdoor-unit group cells, 配管相当長 and the formula column at offset 8, and
        /// leaves the other keys to the template.
        /// </summary>
        private enum AcSystemInfoKeys
        {
            [Display(Name = "系統")]
            系統,

            [Display(Name = "室外機タイプ")]
            室外機タイプ,

            [Display(Name = "室外機シリーズ")]
            室外機シリーズ,

            [Display(Name = "配管相当長")]
            配管相当長,

            [Display(Name = "最遠配管長")]
            最遠配管長,

            [Display(Name = "ベンド数")]
            ベンド数,

            [Display(Name = "設備PAC風量")]
            設備PAC風量,

            /// <summary>
            /// Melbim連携に於いては非表示
            /// </summary>
            [Display(Name = "室外機機器GUID")]
            室外機機器GUID,

            /// <summary>
            /// Offset 8; receives a formula that strips full-width parentheses from the 室外機タイプ
            /// cell, which is column C of the same row.
            /// </summary>
            [Display(Name = "室外機タイプ_非表示列")]
            室外機タイプ_非表示列,
        }

        private enum RoomNameItemKeys
        {
            室Uid,
            室番号,
            特殊換気室,
        }

        /// <summary>
        /// 建物情報
        /// </summary>
        private IDictionary<int, object> buildingInfo;

        /// <summary>
        /// 空調－室情報
        /// </summary>
        private List<IDictionary<int, object>> acRoomInfoList;

        // 空調系統情報
        private List<IDictionary<int, object>> acSystemInfoList;


        /// <summary>
        /// 換気室情報
        /// </summary>
        private List<IDictionary<int, object>> vRoomInfoList;

        // 換気系統情報
        private List<IDictionary<int, object>> vSystemInfoList;

        //室Uidと室番号
        private Dictionary<Guid, string> roomNumbers;

        //室内機・室外機のメーカーUID
        private readonly Guid MasterMitsubishiUid = new Guid("6404FBCD-4BFA-440E-91D3-35E03C6CEFFC");

        /// <summary>
        /// キャプション
        /// </summary>
        private const string MelBimCaption = "MEL-BIM連携";

        /// <summary>
        /// Format arguments are the item's display name and the lower and upper bounds, filled in
        /// by CheckRange.
        /// </summary>
        private const string RangeError = "{0}が範囲外です。{1}～{2}までの値を設定してください。";
        /// <summary>
        /// Format arguments are the counted item and its limit, used when a room, system or link
        /// count goes above its maximum.
        /// </summary>
        private const string MaxOrverErrorText = "{0}が、{1}を超えているため出力できません。";

        /// <summary>
        /// Cell on the room sheets that receives the source application name in CreateExcel.
        /// </summary>
        private const string AppTitleOfAcRoomInfo = "T1";
        private const string AppTitleOfVRoomInfo = "T1";
        private const string StartCellBuildingInfo = "C2";
        private const string StartCellAcRoomInfo = "B5";
        private const string StartCellAcSystemInfo = "B5";
        private const string StartCellVRoomInfo = "B5";
        private const string StartCellVSystemInfo = "B5";
        /// <summary>
        /// Room limit used by both room builders and also for the ventilation link count in
        /// CreateVRoomInfo; a count strictly above it fails, so exactly 400 still passes.
        /// </summary>
        private const int MaxRoomAcRoomInfo = 400;
        private const int MaxRoomVRoomInfo = 400;
        /// <summary>
        /// Limit on distinct system numbers, checked in both CreateAcRoomInfo and
        /// CreateAcSystemInfo; the 201st distinct number fails the export.
        /// </summary>
        private const int MaxSystemAcRoomInfo = 200;
        private const int MaxSystemVRoomInfo = 400;

        /// <summary>
        /// Excel formula template taking a column letter and a row number; for C and 5 it reads C5
        /// and removes the full-width opening and closing parentheses. The row must match the sheet
        /// row the record lands on, which is why callers start counting at 5 to agree with the B5
        /// start cells.
        /// </summary>
        private const string CalcFormat = "=SUBSTITUTE(SUBSTITUTE({0}{1},\"（\",\"\"),\"）\",\"\")";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MelbimSummaryExport(string templateFileName, ModelConstants.ExportTypes exportType, string extensionName)
            : base(templateFileName, exportType, extensionName)
        {
            // Each step depends on the previous one: CheckBuildingInfo reads buildingInfo, and the
            // room builders look up symbols in roomNumbers, so the order cannot change. A failing
            // step has already set ErrorMessage and IsError, and returning leaves the lists of
            // later steps unassigned.
            this.Caption = MelBimCaption;
            this.CreateBuildingInfo();
            if (!this.CheckBuildingInfo())
            {
                return;
            }
            // Must run before the room builders, which index roomNumbers by room Uid for every
            // room they emit.
            this.ReadRoomNumbers();
            if (!this.CreateAcRoomInfo())
            {
                return;
            }
            if (!this.CreateAcSystemInfo())
            {
                return;
            }
            // Its result is not inspected because nothing follows it; a failure still shows
            // through IsError and ErrorMessage.
            this.CreateVRoomInfo();
        }

        /// <summary>
        /// 帳票を作成します
        /// </summary>
        /// <param name="destFilePath"></param>
        public override void CreateExcel(string destFilePath, string tempFilePath)
        {
            // 出力元アプリ名
            var AutoSelectionGUIDSheetName = "SeACD";

            // One creator is opened here and stays open across all sheet writes until CloseBook at
            // the end.
            this.Xlsx = new XlsxCreator();
            this.Xlsx.OpenBook(destFilePath, tempFilePath);
            // Each sheet is selected by index and dispatched by its name; sheets matching none of
            // the five display names are left unchanged.
            for (int i = 0; i < this.Xlsx.SheetCount; i++)
            {
                this.Xlsx.SheetNo = i;
                var sheetName = this.Xlsx.SheetName;
                if (sheetName == SheetItemKeys.建物情報.DisplayName())
                {
                    this.SetBuildingInfoSheet();
                }
                else if (sheetName == SheetItemKeys.空調_室情報.DisplayName())
                {
                    // The source application name goes into T1 before the rows are written.
                    this.Xlsx.Cell(AppTitleOfAcRoomInfo).Value = AutoSelectionGUIDSheetName;
                    this.SetFormSheet(StartCellAcRoomInfo, this.acRoomInfoList);
                }
                else if (sheetName == SheetItemKeys.空調_系統情報.DisplayName())
                {
                    this.SetFormSheet(StartCellAcSystemInfo, this.acSystemInfoList);
                }
                else if (sheetName == SheetItemKeys.換気_室情報.DisplayName())
                {
                    // The ventilation room sheet uses the same title cell and B5 start cell as the
                    // air-conditioning room sheet.
                    this.Xlsx.Cell(AppTitleOfAcRoomInfo).Value = AutoSelectionGUIDSheetName;
                    this.SetFormSheet(StartCellAcRoomInfo, this.vRoomInfoList);
                }
                else if (sheetName == SheetItemKeys.換気_系統情報.DisplayName())
                {
                    // The ventilation system sheet likewise starts at B5, the same cell as the
                    // air-conditioning system sheet.
                    this.SetFormSheet(StartCellAcSystemInfo, this.vSystemInfoList);
                }
            }
            // Sheet 0 is made active before closing so the saved workbook opens on its first
            // sheet.
            this.Xlsx.ActiveSheet = 0;
            this.Xlsx.CloseBook(true);
        }

        /// <summary>
        /// 建物情報作成
        /// </summary>
        private void CreateBuildingInfo()
        {
            // Keyed by BuildingInfoItemKeys so SetBuildingInfoSheet can place each value on its
            // row; each key is added once, and adding one twice would throw.
            var list = new Dictionary<int, object>();
            var bInfo = Project.Current.BuildingInfo;
            // 建物情報名が未入力の場合、「未入力」と表示する
            var buName = string.IsNullOrWhiteSpace(bInfo.Name) ? "未入力" : StringTools.Substring(bInfo.Name, 0, 60);
            list.Add((int)BuildingInfoItemKeys.建物名, buName);
            list.Add((int)BuildingInfoItemKeys.所在地, StringTools.Substring(bInfo.Address, 0, 60));
            list.Add((int)BuildingInfoItemKeys.用途, StringTools.Substring(bInfo.BuildingUses, 0, 40));
            list.Add((int)BuildingInfoItemKeys.構造, StringTools.Substring(bInfo.BuildingStructure, 0, 40));
            list.Add((int)BuildingInfoItemKeys.延面積, bInfo.TotalFloorSpace);
            list.Add((int)BuildingInfoItemKeys.地上, bInfo.GroundFloorCount);
            list.Add((int)BuildingInfoItemKeys.地下, bInfo.UndergroundFloorCount);
            // Only the two known frequencies add a key; any other value adds nothing, so the
            // frequency cell keeps its template content.
            switch (bInfo.PowerSupplyFrequency)
            {
                case ModelConstants.PowerSupplyFrequencys.Value50Hz:
                    list.Add((int)BuildingInfoItemKeys.周波数, 50);
                    break;
                case ModelConstants.PowerSupplyFrequencys.Value60Hz:
                    list.Add((int)BuildingInfoItemKeys.周波数, 60);
                    break;
            }
            var oc = bInfo.OutdoorCondition;
            list.Add((int)BuildingInfoItemKeys.地域, oc.Name);
            // Summer values use the time slot with the highest dry-bulb temperature; relative
            // humidity is rounded to a whole number while dry and wet bulb are written as stored.
            var maxAt = GetMaxDBOutdoorCondition(oc);
            list.Add((int)BuildingInfoItemKeys.夏期_乾球温度, maxAt.DB);
            list.Add((int)BuildingInfoItemKeys.夏期_相対湿度, maxAt.RH.Round(0));
            list.Add((int)BuildingInfoItemKeys.夏期_湿球温度, maxAt.WB);

            // Winter values come from the single heating condition, with the same whole-number
            // rounding of relative humidity.
            var heating = oc.Heating;
            list.Add((int)BuildingInfoItemKeys.冬期_乾球温度, heating.DB);
            list.Add((int)BuildingInfoItemKeys.冬期_相対湿度, heating.RH.Round(0));
            list.Add((int)BuildingInfoItemKeys.冬期_湿球温度, heating.WB);

            // The water-temperature keys are added with null so their cells are written empty.
            list.Add((int)BuildingInfoItemKeys.熱源ユニット入口水温_冷房, null);
            list.Add((int)BuildingInfoItemKeys.熱源ユニット入口水温_暖房, null);

            // 経年係数・能力補償係数は全系統共通の為、先頭の系統から取得する（系統が無い場合は空欄）
            if(Project.Current.AcContainer.Systems.Any())
            {
                // The coefficients are read from the first system only; with no systems both keys
                // hold null, which CheckBuildingInfo treats as passing.
                var sys = Project.Current.AcContainer.Systems.FirstOrDefault();
                list.Add((int)BuildingInfoItemKeys.経年係数, sys.Correction.OutdoorAgeCoefficient);
                list.Add((int)BuildingInfoItemKeys.能力補償係数, sys.Correction.OutdoorCapacityCompensationsCoefficient);
            }
            else
            {
                list.Add((int)BuildingInfoItemKeys.経年係数, null);
                list.Add((int)BuildingInfoItemKeys.能力補償係数, null);
            }

            // Starts from configured values, defaulting to 50 and 130 when the keys are absent;
            // these stay in use unless a system overrides them below.
            decimal min = AppConfig.Current.GetValue("DefaultOutdoorApplianceCapacityRatioMin", (decimal)50);
            decimal max = AppConfig.Current.GetValue("DefaultOutdoorApplianceCapacityRatioMax", (decimal)130);

            // Only the first multi-type outdoor selection with the capacity-ratio option enabled
            // replaces min and max, after which the loop breaks; a missing min or max becomes 0.
            foreach (var acSystem in Project.Current.AcContainer.Systems)
            {
                var outdoorSelection = acSystem.OutdoorSelectionInfo;
                if (outdoorSelection != null)
                {
                    if (ApplianceGroup.IsMultiType(outdoorSelection.Group.EqCategoryCode))
                    {
                        // 室外機の場合、容量設定の"室外機容量比をAUTOｰSelect"が有効の場合のみ登録
                        if (acSystem.OutdoorCalcCondition.IsOutdoorApplianceCapacityRatio)
                        {
                            min = acSystem.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMin ?? 0m;
                            max = acSystem.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMax ?? 0m;
                            break;
                        }
                    }
                }
            }
            // The midpoint is rounded with decimal Math.Round, which rounds halves to even: 50 and
            // 130 give 90, while 60 and 125 give 92.5 and then 92. Because a null bound counts as
            // 0, bounds of null and 130 give 65.
            var capacityRatio = Math.Round((min + max) / 2, 0);
            list.Add((int)BuildingInfoItemKeys.室外機容量比, capacityRatio);



            // The selection settings are fixed constants rather than project values, with 0.7 as
            // the user sensible heat ratio and 30 as outdoor air per person.
            list.Add((int)BuildingInfoItemKeys.選定基準, 1);
            list.Add((int)BuildingInfoItemKeys.顕熱比, 1);
            list.Add((int)BuildingInfoItemKeys.顕熱比_ユーザー設定値, 0.7);
            list.Add((int)BuildingInfoItemKeys.室内機選定基準負荷, 1);
            list.Add((int)BuildingInfoItemKeys.室外機選定対象, 1);
            list.Add((int)BuildingInfoItemKeys.室外機設定, 1);
            list.Add((int)BuildingInfoItemKeys.一人当たりの必要外気量, 30);
            // Assigned last, so CheckBuildingInfo sees the fully filled dictionary.
            this.buildingInfo = list;
        }

        /// <summary>
        /// 室番号、室記号、特殊換気室項目読込
        /// </summary>
        private void ReadRoomNumbers()
        {
            // Rebuilt on each call; rooms are processed in container order, so earlier rooms keep
            // their plain symbol and later duplicates get a suffix.
            this.roomNumbers = new Dictionary<Guid, string>();
            foreach (var room in Project.Current.RoomContainer.Items)
            {
                this.SetRoomNumber(room);
            }
        }

        /// <summary>
        /// 室記号設定
        /// </summary>
        /// <param name="room"></param>
        private void SetRoomNumber(Room room)
        {
            var roomNumber = room.Number;
            // For rooms spanning more than one floor, the symbol is cut before the first '～', so
            // '101～301' becomes '101'.
            if (1 < room.Floor.Count)
            {
                var index = roomNumber.IndexOf("～");
                if (-1 < index)
                {
                    roomNumber = roomNumber.Substring(0, index);
                }
            }
            var wRoomNumer = roomNumber;
            // Appends a two-digit counter to the trimmed symbol until it is unused: if '101' is
            // taken the next try is '10101', then '10102', and so on.
            for (int i = 0; this.roomNumbers.ContainsValue(wRoomNumer); i++)
            {
                wRoomNumer = roomNumber + (i + 1).ToString("00");
            }
            // Add throws if a room Uid appears twice in the container, so each room must be unique
            // there.
            this.roomNumbers.Add(room.Uid, wRoomNumer);
        }

        /// <summary>
        /// 空調－室情報作成
        /// </summary>
        /// <returns></returns>
        private bool CreateAcRoomInfo()
        {
            // Rebuilt from scratch; i counts exported rooms and zoneUidList collects distinct
            // system numbers rather than zone Uids.
            this.acRoomInfoList = new List<IDictionary<int, object>>();
            int i = 0;
            var zoneUidList = new List<string>();

            foreach (var room in Project.Current.RoomContainer.Items)
            {
                // Outdoor-air treatment appliances, meaning ventilation appliances whose selected
                // group is an outdoor-air treatment category, are counted apart from
                // air-conditioning appliances because each load is divided by its own count.
                var appInfoList = ApplianceContainer.GetApplianceInfos(Project.Current, room.Uid);
                var acList = appInfoList.Where(info => info.IsAcAppliance);
                var eList = appInfoList.Where(info => info.IsVAppliance && info.SelectionInfo != null && ApplianceGroup.IsOutdoorAirTreatment(info.SelectionInfo.Group.EqCategoryCode));
                var acCount = acList.Count();
                var eCount = eList.Count();

                // Outdoor-air appliances are placed first, so their rows come before the
                // air-conditioning rows of the same room.
                List<ApplianceInfo> wApplianceInfoList = new List<ApplianceInfo>();

                wApplianceInfoList.AddRange(eList);
                wApplianceInfoList.AddRange(acList);

                // A room is exported when it is air-conditioned or has at least one outdoor-air
                // appliance; other rooms produce no row and do not count toward the limit.
                if (room.IsAirCondition || eCount != 0)
                {
                    // 個数
                    if ((++i) > MaxRoomAcRoomInfo)
                    {
                        // アウト
                        this.ErrorMessage = string.Format(MaxOrverErrorText, "空調室数", MaxRoomAcRoomInfo);
                        this.IsError = true;
                        return false;
                    }

                    // roomInfo is the base record; every appliance row below is a copy of it, so
                    // values set before the loop are shared by all rows of the room.
                    var roomInfo = new Dictionary<int, object>();
                    // The zone's system number is counted once per distinct number; rooms sharing
                    // a system do not add to the count, and a blank number is ignored.
                    var zoneUid = AcZone.GetZoneUid(Project.Current, room.Uid);
                    var zoneApp = Project.Current.ApplianceContainer.ZoneApps.TryItem(zoneUid);
                    // 「系統設定の系統番号」が書き込まれている場合
                    if (!string.IsNullOrWhiteSpace(zoneApp?.System?.Number))
                    {
                        // 重複は許可しない
                        if (!zoneUidList.Contains(zoneApp.System.Number))
                        {
                            zoneUidList.Add(zoneApp.System.Number);
                            // The check runs right after adding, so the 201st distinct system
                            // number fails the export.
                            if (zoneUidList.Count > MaxSystemAcRoomInfo)
                            {
                                // 系統数が上限を上回る場合はアウト
                                this.ErrorMessage = string.Format(MaxOrverErrorText, "空調系統数", MaxSystemAcRoomInfo);
                                this.IsError = true;
                                return false;
                            }
                        }
                    }

                    roomInfo.Add((int)AcRoomInfoItemKeys.階, this.GetFloorName(room));
                    // Reads the symbol prepared by ReadRoomNumbers; a room missing from that
                    // dictionary would throw here.
                    roomInfo.Add((int)AcRoomInfoItemKeys.室記号, this.roomNumbers[room.Uid]);
                    roomInfo.Add((int)AcRoomInfoItemKeys.室名, room.Name);
                    roomInfo.Add((int)AcRoomInfoItemKeys.面積, room.Area);
                    roomInfo.Add((int)AcRoomInfoItemKeys.熱負荷原単位_冷房, null);
                    roomInfo.Add((int)AcRoomInfoItemKeys.熱負荷原単位_暖房, null);
                    // Sensible and latent design loads are added with null and never set below, so
                    // they are written as empty cells.
                    roomInfo.Add((int)AcRoomInfoItemKeys.設計空調負荷_冷房_顕熱, null);
                    roomInfo.Add((int)AcRoomInfoItemKeys.設計空調負荷_冷房_潜熱, null);
                    roomInfo.Add((int)AcRoomInfoItemKeys.設計空調負荷_冷房_全熱, null);
                    roomInfo.Add((int)AcRoomInfoItemKeys.設計空調負荷_暖房, null);
                    roomInfo.Add((int)AcRoomInfoItemKeys.室内温湿度条件_冷房_乾球, null);
                    roomInfo.Add((int)AcRoomInfoItemKeys.室内温湿度条件_冷房_湿度, null);
                    roomInfo.Add((int)AcRoomInfoItemKeys.室内温湿度条件_冷房_湿球, null);
                    roomInfo.Add((int)AcRoomInfoItemKeys.室内温湿度条件_暖房_乾球, null);
                    roomInfo.Add((int)AcRoomInfoItemKeys.室内機タイプ, null);
                    roomInfo.Add((int)AcRoomInfoItemKeys.台数, null);
                    roomInfo.Add((int)AcRoomInfoItemKeys.系統, zoneApp?.System?.Number);
                    roomInfo.Add((int)AcRoomInfoItemKeys.RoomGUID, room.Uid);
                    
                    Dictionary<int, object> eRoomInfo = null;
                    // Loads and indoor conditions are filled only for air-conditioned rooms; a
                    // room exported only through outdoor-air appliances keeps null loads and
                    // conditions.
                    if (room.IsAirCondition)
                    {
                        // In simple selection mode the stored simple values are split across the
                        // air-conditioning count, with unit loads rounded up to one decimal and
                        // totals to whole numbers.
                        if (Project.Current.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.簡易選定モード)
                        {
                            var appCount = acCount;
                            roomInfo[(int)AcRoomInfoItemKeys.熱負荷原単位_冷房] = this.CalcLoadEquallyDivided(room.LoadValue.SimpleUnitCooling, appCount, 1);
                            roomInfo[(int)AcRoomInfoItemKeys.熱負荷原単位_暖房] = this.CalcLoadEquallyDivided(room.LoadValue.SimpleUnitHeating, appCount, 1);
                            roomInfo[(int)AcRoomInfoItemKeys.設計空調負荷_冷房_全熱] = this.CalcLoadEquallyDivided(room.LoadValue.SimpleTotalCooling, appCount, 0);
                            roomInfo[(int)AcRoomInfoItemKeys.設計空調負荷_暖房] = this.CalcLoadEquallyDivided(room.LoadValue.SimpleTotalHeating, appCount, 0);
                        }
                        else
                        {
                            // 外気機器が存在しない場合
                            if (eCount <= 0)
                            {
                                // Without outdoor-air appliances the whole room load, outdoor air
                                // included, is split over the air-conditioning units: cooling of
                                // 1000 over 3 units gives 334, and with 25 m² the unit load is
                                // 13.4.
                                var loadValue = room.GetLoadValue();
                                var cooling = this.CalcLoadEquallyDivided(loadValue.TotalCoolingTime.MaxValue, acCount, 0);
                                var heating = this.CalcLoadEquallyDivided(loadValue.TotalHeating, acCount, 0);
                                roomInfo[(int)AcRoomInfoItemKeys.熱負荷原単位_冷房] = this.CalcUnitLoad(cooling, room.Area);
                                roomInfo[(int)AcRoomInfoItemKeys.熱負荷原単位_暖房] = this.CalcUnitLoad(heating, room.Area);
                                roomInfo[(int)AcRoomInfoItemKeys.設計空調負荷_冷房_全熱] = cooling;
                                roomInfo[(int)AcRoomInfoItemKeys.設計空調負荷_暖房] = heating;
                            }
                            else
                            {
                                // With outdoor-air appliances only the indoor load goes to the
                                // air-conditioning rows: cooling is the largest
                                // sensible-plus-latent sum across four time values, with null
                                // entries ignored by Max.
                                var loadValue = room.GetLoadValue();
                                //全熱
                                var testCooling = new List<decimal?>() {
                                    (loadValue.IndoorCoolingSHTime.Value9.AddValue(loadValue.IndoorCoolingLHTime.Value9)),
                                    (loadValue.IndoorCoolingSHTime.Value12.AddValue(loadValue.IndoorCoolingLHTime.Value12)),
                                    (loadValue.IndoorCoolingSHTime.Value14.AddValue(loadValue.IndoorCoolingLHTime.Value14)),
                                    (loadValue.IndoorCoolingSHTime.Value16.AddValue(loadValue.IndoorCoolingLHTime.Value16))
                                };
                                var cooling = this.CalcLoadEquallyDivided(testCooling.Max(), acCount, 0);
                                //暖房
                                var heating = this.CalcLoadEquallyDivided(loadValue.IndoorHeating, acCount, 0);

                                roomInfo[(int)AcRoomInfoItemKeys.熱負荷原単位_冷房] = this.CalcUnitLoad(cooling, room.Area);
                                roomInfo[(int)AcRoomInfoItemKeys.熱負荷原単位_暖房] = this.CalcUnitLoad(heating, room.Area);
                                roomInfo[(int)AcRoomInfoItemKeys.設計空調負荷_冷房_全熱] = cooling;
                                roomInfo[(int)AcRoomInfoItemKeys.設計空調負荷_暖房] = heating;

                                // 外気を賄うファンのケース作成
                                cooling = this.CalcLoadEquallyDivided(loadValue.OutdoorAirCoolingTime.MaxValue, eCount, 0);
                                heating = this.CalcLoadEquallyDivided(loadValue.OutdoorAirHeating, eCount, 0);
                                // The outdoor-air part of the load, split over the outdoor-air
                                // appliance count, is kept apart in eRoomInfo and later replaces
                                // the load cells of the ventilation rows only.
                                eRoomInfo = new Dictionary<int, object>()
                                {
                                    {(int)AcRoomInfoItemKeys.熱負荷原単位_冷房, this.CalcUnitLoad(cooling, room.Area) },
                                    {(int)AcRoomInfoItemKeys.熱負荷原単位_暖房, this.CalcUnitLoad(heating, room.Area) },
                                    {(int)AcRoomInfoItemKeys.設計空調負荷_冷房_全熱, cooling },
                                    {(int)AcRoomInfoItemKeys.設計空調負荷_暖房, heating }
                                };
                            }
                        }
                        //室内温湿度条件
                        roomInfo[(int)AcRoomInfoItemKeys.室内温湿度条件_冷房_乾球] = room.IndoorCondition.Summer.DB;
                        // Relative humidity is rounded to a whole number, as with the outdoor
                        // values.
                        roomInfo[(int)AcRoomInfoItemKeys.室内温湿度条件_冷房_湿度] = room.IndoorCondition.Summer.RH.Round(0);
                        roomInfo[(int)AcRoomInfoItemKeys.室内温湿度条件_冷房_湿球] = room.IndoorCondition.Summer.WB;
                        roomInfo[(int)AcRoomInfoItemKeys.室内温湿度条件_暖房_乾球] = room.IndoorCondition.Winter.DB;
                    }


                    // A room with any appliance gets one row per appliance; a room with none gets
                    // just the base record, whose symbol is not passed through GetRoomNumberAC.
                    if (eCount > 0 || acCount > 0)
                    {
                        foreach (var info in wApplianceInfoList)
                        {

                            // A ventilation appliance tied to a ventilation system is written only
                            // for the first room linked to that system, so a shared outdoor-air
                            // unit appears once rather than on every room it serves.
                            if (info.IsVAppliance)
                            {
                                if (info.VSystemUid.HasValue)
                                {
                                    if (Project.Current.VContainer.SystemLinkRooms.FirstOrDefault(x => x.SystemUid == info.VSystemUid).RoomUid != room.Uid)
                                    {
                                        continue;
                                    }
                                }
                            }

                            // Each row is a copy of the base record and gets a symbol unique
                            // against other rooms' symbols and against every value already in
                            // acRoomInfoList, so the second row of room '101' becomes '10101'.
                            var subRecord = new Dictionary<int, object>(roomInfo);
                            subRecord[(int)AcRoomInfoItemKeys.室記号] = this.GetRoomNumberAC(subRecord[(int)AcRoomInfoItemKeys.室記号].ConvertToString());
                            if (info.IsVAppliance && eRoomInfo != null)
                            {
                                subRecord[(int)AcRoomInfoItemKeys.熱負荷原単位_冷房] = eRoomInfo[(int)AcRoomInfoItemKeys.熱負荷原単位_冷房];
                                subRecord[(int)AcRoomInfoItemKeys.熱負荷原単位_暖房] = eRoomInfo[(int)AcRoomInfoItemKeys.熱負荷原単位_暖房];
                                subRecord[(int)AcRoomInfoItemKeys.設計空調負荷_冷房_全熱] = eRoomInfo[(int)AcRoomInfoItemKeys.設計空調負荷_冷房_全熱];
                                subRecord[(int)AcRoomInfoItemKeys.設計空調負荷_暖房] = eRoomInfo[(int)AcRoomInfoItemKeys.設計空調負荷_暖房];
                            }

                            // The indoor type and count go only on rows of the zone's first room,
                            // or of rooms with no zone (Guid.Empty), so a zone's units are not
                            // counted again on its other rooms.
                            var isCalc = false;
                            var acZoneRoom = AcContainer.GetAcZoneRooms(Project.Current, zoneUid).FirstOrDefault();
                            if (zoneUid == Guid.Empty || acZoneRoom?.Uid == room.Uid)
                            {
                                isCalc = true;
                            }

                            if (isCalc)
                            {
                                // The type is written only when the appliance's maker UID equals
                                // the fixed maker UID field; other makers get the count but an
                                // empty type.
                                if (info.SelectionInfo.MakerUid == this.MasterMitsubishiUid)
                                {
                                    subRecord[(int)AcRoomInfoItemKeys.室内機タイプ] = info.SelectionInfo.Group.MelbimAcIndoorType;
                                }
                                subRecord[(int)AcRoomInfoItemKeys.台数] = info.Count;
                            }

                            this.acRoomInfoList.Add(subRecord);

                            // When the room has no air-conditioning appliance, each outdoor-air
                            // row is followed by another copy of the base record with its own
                            // unique symbol, carrying neither type nor count.
                            if(acCount == 0)
                            {
                                subRecord = new Dictionary<int, object>(roomInfo);
                                subRecord[(int)AcRoomInfoItemKeys.室記号] = this.GetRoomNumberAC(subRecord[(int)AcRoomInfoItemKeys.室記号].ConvertToString());
                                this.acRoomInfoList.Add(subRecord);
                            }
                        }
                    }
                    else// 外気処理機・空調機が接続されていない場合
                    {
                        this.acRoomInfoList.Add(roomInfo);
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// 空調室情報、台数で割った値を計算
        /// 小数点が出た場合は切り上げで計算します
        /// valueがnullの場合はnullを戻します
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="appCount">台数</param>
        /// <param name="digits">桁数</param>
        /// <returns>結果</returns>
        private decimal? CalcLoadEquallyDivided(decimal? value, int appCount, int digits)
        {
            // Returns the value unchanged when it is null or the count is 0 or 1, so there is no
            // division by zero; otherwise divides and rounds up to the given digits, e.g. 1000
            // over 3 with 0 digits gives 334.
            var ret = value;
            if (value.HasValue && appCount > 1)
            {
                ret = MathUtilities.RoundUp(value / appCount, digits);
            }
            return ret;
        }

        /// <summary>
        /// 空調室情報、原単位計算
        /// 小数点が出た場合は切り上げで計算します
        /// totalがnullの場合はnullを戻します
        /// areaがnullの場合はnullを戻します
        /// </summary>
        /// <param name="total">値</param>
        /// <param name="area">面積</param>
        /// <returns>結果</returns>
        private decimal? CalcUnitLoad(decimal? total, decimal? area)
        {
            // Null when either input is null or the area is zero; otherwise total over area
            // rounded up to one decimal, e.g. 334 over 25 gives 13.4.
            decimal? ret = null;
            if (total != null && area != null && area != 0)
            {
                ret = MathUtilities.RoundUp(total / area, 1);
            }
            return ret;
        }

        /// <summary>
        /// 室記号取得
        /// </summary>
        /// <param name="roomNumber">室記号</param>
        /// <returns>室記号</returns>
        private string GetRoomNumberAC(string roomNumber)
        {
            // Collects every other room's symbol, excluding entries equal to roomNumber so a room
            // does not collide with itself, plus all values of records already emitted, which
            // include the symbols of earlier rows.
            var rooms = new List<object>();
            rooms.AddRange(this.roomNumbers.Where(item => { return item.Value != roomNumber; }).Select(item => { return item.Value; }));
            rooms.AddRange(this.acRoomInfoList.Where(item => { return item.ContainsKey((int)AcRoomInfoItemKeys.室記号); }).SelectMany(item => { return item.Values; }));
            var wRoomNumber = roomNumber;
            // Same two-digit suffix rule as SetRoomNumber; the suffix always goes on the original
            // symbol, not on the previous attempt.
            for (int i = 0; rooms.Contains(wRoomNumber); i++)
            {
                wRoomNumber = roomNumber + (i + 1).ToString("00");
            }

            return wRoomNumber;
        }

        /// <summary>
        /// 空調系統情報作成
        /// </summary>
        private bool CreateAcSystemInfo()
        {
            // Walks rooms in container order and emits one row for the first room found for each
            // distinct non-blank system number; rooms without an air-conditioning room entry or
            // system number are skipped.
            this.acSystemInfoList = new List<IDictionary<int, object>>();
            var zoneUidList = new List<string>();
            // Starts at 5 because rows are written from B5, so the formula of the n-th emitted
            // record points at sheet row 4 + n.
            var row = 5;

            foreach (var room in Project.Current.RoomContainer.Items)
            {
                var acRoom = Project.Current.AcContainer.Rooms.TryItem(room.Uid);
                if (acRoom != null)
                {
                    var systemInfo = new Dictionary<int, object>();

                    var zoneApp = Project.Current.ApplianceContainer.ZoneApps.TryItem(acRoom.ZoneUid);
                    // 重複は許可しない
                    if (!string.IsNullOrWhiteSpace(zoneApp?.System?.Number))
                    {
                        if (!zoneUidList.Contains(zoneApp.System.Number))
                        {
                            zoneUidList.Add(zoneApp.System.Number);
                            if (zoneUidList.Count > MaxSystemAcRoomInfo)
                            {
                                // 系統数が上限を上回る場合はアウト
                                this.ErrorMessage = string.Format(MaxOrverErrorText, "空調系統数", MaxSystemAcRoomInfo);
                                this.IsError = true;
                                return false;
                            }

                            systemInfo.Add((int)AcSystemInfoKeys.系統, zoneApp.System.Number);
                            // Outdoor type and series are added only for the fixed maker UID;
                            // otherwise those keys are absent and the template cells remain.
                            if (zoneApp.System.OutdoorSelectionInfo?.MakerUid == this.MasterMitsubishiUid)
                            {
                                systemInfo.Add((int)AcSystemInfoKeys.室外機タイプ, zoneApp.System.OutdoorSelectionInfo.Group.MelbimAcOutdoorType);
                                systemInfo.Add((int)AcSystemInfoKeys.室外機シリーズ, zoneApp.System.OutdoorSelectionInfo.Group.MelbimAcOutdoorSeries);
                            }
                            systemInfo.Add((int)AcSystemInfoKeys.配管相当長, zoneApp.System.Correction.OutdoorPipeLength);

                            // The formula references column C of the record's own row, e.g. C5 for
                            // the first record; row advances only when a record is added, which
                            // keeps the two aligned.
                            systemInfo.Add((int)AcSystemInfoKeys.室外機タイプ_非表示列, string.Format(CalcFormat, "C", row));

                            this.acSystemInfoList.Add(systemInfo);
                            row++;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 換気室情報作成
        /// </summary>
        private bool CreateVRoomInfo()
        {
            //後の換気機器作成で使用するリスト
            this.vRoomInfoList = new List<IDictionary<int, object>>();
            // Both ventilation lists are reset together because CreateVApplianceInfo appends to
            // vSystemInfoList while rooms are walked.
            this.vSystemInfoList = new List<IDictionary<int, object>>();

            // i counts rooms and j counts room-to-system links, so a system serving several rooms
            // adds to j once per room; vApps holds system Uids already written.
            int i = 0;
            int j = 0;
            var vApps = new List<Guid>();
            foreach (var room in Project.Current.RoomContainer.Items)
            {
                // Unlike the air-conditioning sheet, every room is exported here, so the 401st
                // room fails whatever its equipment.
                if ((++i) > MaxRoomAcRoomInfo)
                {
                    // 個数
                    this.ErrorMessage = string.Format(MaxOrverErrorText, "換気室数", MaxRoomAcRoomInfo);
                    this.IsError = true;
                    return false;
                }

                var roomInfo = new Dictionary<int, object>();
                roomInfo.Add((int)VRoomInfoItemKeys.階, this.GetFloorName(room));
                roomInfo.Add((int)VRoomInfoItemKeys.室記号, this.roomNumbers[room.Uid]);
                roomInfo.Add((int)VRoomInfoItemKeys.室名, room.Name);
                roomInfo.Add((int)VRoomInfoItemKeys.面積, room.Area);
                roomInfo.Add((int)VRoomInfoItemKeys.天井高, room.CeilingHeight);
                roomInfo.Add((int)VRoomInfoItemKeys.室容積, room.Volume);

                // 換気が[なし」の場合には、その他の項目は入力しない。
                var roomVvalue = room.Ventilation;
                // Without ventilation data the per-person and air-change keys are not added, so
                // those cells keep the template content.
                if (roomVvalue != null)
                {
                    roomInfo.Add((int)VRoomInfoItemKeys.人員密度_人員密度, roomVvalue.PeopleDensity);
                    var area = room.Area;
                    var peopleCount = roomVvalue.PeopleCount;
                    // The N value is area per person rounded to one decimal, halves to even: 50 m²
                    // for 8 people gives 6.25, written as 6.2; zero or missing people leave it
                    // null.
                    decimal? N = null;
                    if (area != null && peopleCount != null && peopleCount != 0)
                    {
                        // 「面積」を「設計人数」で割った値(単位：㎡/人)
                        N = Math.Round((decimal)(area / peopleCount), 1);
                    }
                    roomInfo.Add((int)VRoomInfoItemKeys.人員密度_N値,N);
                    roomInfo.Add((int)VRoomInfoItemKeys.人員密度_設計人数, roomVvalue.PeopleCount);
                    roomInfo.Add((int)VRoomInfoItemKeys.人員密度_外気量, roomVvalue.TotalPeopleVentilationVolume);
                    roomInfo.Add((int)VRoomInfoItemKeys.人員密度_必要外気量, roomVvalue.NecessaryVentilationVolume);
                    decimal? needVolume = null;
                    // 非居室はシックハウス換気回数を出力しない
                    if (!room.IsNonLiving)
                    {
                        // シックハウス換気回数
                        if (roomVvalue.SickHouseVentilationCount != null)
                        {
                            // Sick-house air changes and volume apply only to rooms not marked
                            // non-living; for non-living rooms the key is absent.
                            roomInfo.Add((int)VRoomInfoItemKeys.換気回数_シックハウス, roomVvalue.SickHouseVentilationCount);
                            needVolume = roomVvalue.SickHouseVentilationVolume;
                        }
                    }

                    // その他換気回数
                    if (roomVvalue.VentilationCount != null)
                    {
                        // The other air-change rate is rounded to whole changes before use, and
                        // its volume is that rate times room volume, e.g. 2.4 rounds to 2 and with
                        // 150 m³ gives 300.
                        var wVentilationCount = roomVvalue.VentilationCount.Round(0);
                        decimal? needVolumeA = null;
                        if (room.Volume != null)
                        {
                            needVolumeA = wVentilationCount * room.Volume;
                        }
                        roomInfo.Add((int)VRoomInfoItemKeys.換気回数_その他, wVentilationCount);
                        // The volume written is the larger of the sick-house volume and this one,
                        // taken through MathUtilities.MaxValue.
                        needVolume = MathUtilities.MaxValue(needVolume, needVolumeA);
                    }

                    roomInfo.Add((int)VRoomInfoItemKeys.換気回数_換気風量, needVolume);
                }
                // Written for every room: the design volume, or 0 when it is null, if ventilation
                // data exists, and null otherwise.
                roomInfo.Add((int)VRoomInfoItemKeys.設計換気量, roomVvalue != null ? roomVvalue.DesigningVentilationVolume ?? 0 : (decimal?)null);

                // 室毎の給排気区分リスト
                var roomVapps = new Dictionary<ModelConstants.VSystemAirSectionTypes, List<string>>();
                // 室に関わる換気系統リストを取得
                var vSystems = VContainer.GetVSystems(Project.Current, room.Uid);

                // Outdoor-air treatment systems are skipped because the same systems are returned
                // for every room; only other systems are counted and listed.
                foreach (var vSys in vSystems)
                {
                    // 外気処理機リストは全ての室に同一のものが作成される為、除外します
                    if (vSys.AppType == VSystem.VAppTypes.外気処理機 ||
                        vSys.AppType == VSystem.VAppTypes.外気処理機RA)
                    {
                        continue;
                    }

                    // The running link count j is checked against the room limit of 400.
                    if ((++j) > MaxRoomAcRoomInfo)
                    {
                        // 個数
                        this.ErrorMessage = string.Format(MaxOrverErrorText, "換気系統数", MaxRoomAcRoomInfo);
                        this.IsError = true;
                        return false;
                    }

                    // App numbers are grouped by air section type so each of the three set-system
                    // cells can list its own systems.
                    if (!roomVapps.ContainsKey(vSys.AirSectionType))
                    {
                        roomVapps[vSys.AirSectionType] = new List<string>();
                    }
                    roomVapps[vSys.AirSectionType].Add(vSys.AppNumber);
                    //　換気系統情報を作成
                    if (!vApps.Contains(vSys.Uid))
                    {
                        // A system shared by several rooms is written to the system sheet once,
                        // when the first of its rooms is processed.
                        vApps.Add(vSys.Uid);
                        this.CreateVApplianceInfo(vSys);
                    }
                }

                // 室に接続する全換気系統の給気系統・排気系統・給排気系統のリストを作成
                string sApp = null;
                if (roomVapps.ContainsKey(ModelConstants.VSystemAirSectionTypes.給気))
                {
                    // Joined with commas, so systems 'SA-1' and 'SA-2' give 'SA-1,SA-2'; a missing
                    // section type leaves null, which writes an empty cell.
                    sApp = string.Join(",", roomVapps[ModelConstants.VSystemAirSectionTypes.給気]);
                }
                roomInfo.Add((int)VRoomInfoItemKeys.設定系統_給気, sApp);

                // 排気系統
                sApp = null;
                if (roomVapps.ContainsKey(ModelConstants.VSystemAirSectionTypes.排気))
                {
                    sApp = string.Join(",", roomVapps[ModelConstants.VSystemAirSectionTypes.排気]);
                }
                roomInfo.Add((int)VRoomInfoItemKeys.設定系統_排気, sApp);
                // 給排気系統
                sApp = null;
                if (roomVapps.ContainsKey(ModelConstants.VSystemAirSectionTypes.給排気))
                {
                    sApp = string.Join(",", roomVapps[ModelConstants.VSystemAirSectionTypes.給排気]);
                }
                roomInfo.Add((int)VRoomInfoItemKeys.設定系統_給排同時, sApp);

                roomInfo.Add((int)VRoomInfoItemKeys.RoomGUID, room.Uid);
                this.vRoomInfoList.Add(roomInfo);
            }

            return true;
        }

        /// <summary>
        /// 換気系統情報を作成する
        /// </summary>
        /// <param name="vSystem"></param>
        private void CreateVApplianceInfo(VSystem vSystem)
        {
            var vApp = new Dictionary<int, object>();
            // System rows are built in the order systems are first met during the room walk.
            vApp.Add((int)VSystemInfoItemKeys.系統, vSystem.AppNumber);
            vApp.Add((int)VSystemInfoItemKeys.台数, vSystem.Count);
            // 換気系統のＵＩＤが同じアプライアンス情報があれば、
            // 対象アプライアンス情報より借り出して【換気系統情報】を出力する。
            var info = Project.Current.ApplianceContainer.AppInfos.FirstOrDefault(item => item.VSystemUid == vSystem.Uid);
            if (info != null)
            {
                // Any exception while reading the classification is discarded, so the record is
                // still written, only without the three classification keys.
                try
                {
                    // Classification is filled only when the first appliance info carrying this
                    // system's Uid has the fixed maker UID.
                    if (info.SelectionInfo.MakerUid == this.MasterMitsubishiUid)
                    {

                        // With a maker catalog the group is looked up in it by matching key;
                        // without one the selection's own group is used.
                        var catalog = info.SelectionInfo.MakerCatalog;
                        var appGroup = catalog == null ? info.SelectionInfo.Group : catalog.Entity.ApplianceGroups.FirstOrDefault(group => group.Key == info.SelectionInfo.Group.Key);
                        var melbimVTypes = this.GetMelbimVTypes(appGroup?.MelbimVType);
                        vApp.Add((int)VSystemInfoItemKeys.分類１, melbimVTypes[0]);
                        vApp.Add((int)VSystemInfoItemKeys.分類２, melbimVTypes[1]);
                        vApp.Add((int)VSystemInfoItemKeys.分類３, melbimVTypes[2]);

                    }
                }
                catch
                {
                }
            }
            // Air volume is always written as the fixed text "MAX".
            vApp.Add((int)VSystemInfoItemKeys.風量, "MAX");

            vApp.Add((int)VSystemInfoItemKeys.機外静圧, vSystem.DesigningStaticPressure);

            // Supply systems report their supply volume and all others their exhaust volume.
            vApp.Add((int)VSystemInfoItemKeys.換気量, vSystem.IsSupply ? vSystem.SupplyAirVolume : vSystem.ExhaustAirVolume);

            // Computed before the record is appended, so the first system lands on row 5 to match
            // the B5 start; the two formulas clean the 分類1 and 分類2 cells in columns C and D of
            // that row.
            var row = 5 + this.vSystemInfoList.Count();
            vApp.Add((int)VSystemInfoItemKeys.分類1_非表示列, string.Format(CalcFormat, "C", row));
            vApp.Add((int)VSystemInfoItemKeys.分類2_非表示列, string.Format(CalcFormat, "D", row));
            this.vSystemInfoList.Add(vApp);
        }

        /// <summary>
        /// 建物情報の設定値事前チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckBuildingInfo()
        {
            // Checks run in a fixed order and the first failure returns at once, leaving that
            // item's message in ErrorMessage; a null value passes.
            if (!this.CheakRange(BuildingInfoItemKeys.延面積, (decimal)0, (decimal)99999.99))
            {
                return false;
            }

            // int bounds make T int, so the stored floor counts must be boxed int values or null.
            if (!this.CheakRange(BuildingInfoItemKeys.地上, 0, 99))
            {
                return false;
            }

            if (!this.CheakRange(BuildingInfoItemKeys.地下, 0, 5))
            {
                return false;
            }

            // 夏期　乾球温度
            if (!this.CheakRange(BuildingInfoItemKeys.夏期_乾球温度, (decimal)-15, (decimal)52))
            {
                return false;
            }

            // 夏期　相対湿度
            if (!this.CheakRange(BuildingInfoItemKeys.夏期_相対湿度, (decimal)0, (decimal)100))
            {
                return false;
            }

            // 夏期　湿球温度
            if (!this.CheakRange(BuildingInfoItemKeys.夏期_湿球温度, (decimal)-15, (decimal)52))
            {
                return false;
            }

            // 冬期　乾球温度
            if (!this.CheakRange(BuildingInfoItemKeys.冬期_乾球温度, (decimal)-25, (decimal)22.5))
            {
                return false;
            }

            // 冬期　相対湿度
            if (!this.CheakRange(BuildingInfoItemKeys.冬期_相対湿度, (decimal)0, (decimal)100))
            {
                return false;
            }

            // 冬期　湿球温度
            if (!this.CheakRange(BuildingInfoItemKeys.冬期_湿球温度, (decimal)-25, (decimal)22.5))
            {
                return false;
            }
            // Both coefficients must lie between 1.00 and 1.10 inclusive.
            if (!this.CheakRange(BuildingInfoItemKeys.経年係数, 100m/100, 110m/100))
            {
                return false;
            }

            if (!this.CheakRange(BuildingInfoItemKeys.能力補償係数, 100m/100, 110m/100))
            {
                return false;
            }

            //室外機容量比
            if (!this.CheakRange(BuildingInfoItemKeys.室外機容量比, 50m, 150m))
            {
                return false;
            }
            // Reaching here leaves IsError false, because each passing check overwrites it.
            return true;
        }


        /// <summary>
        /// T is chosen by the types of min and max, and the stored object is unboxed to T?, so the
        /// boxed value must be exactly T or null; the display name becomes the item name in the
        /// message.
        /// </summary>
        private bool CheakRange<T>(BuildingInfoItemKeys item, T min, T max) where T : struct, IComparable
        {
            return this.CheckRange((T?)this.buildingInfo[(int)item], min, max, item.DisplayName());
        }

        /// <summary>
        /// 指定範囲内かチェック
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="itemName"></param>
        /// <returns></returns>
        private bool CheckRange<T>(T? value, T min, T max, string itemName) where T : struct, IComparable
        {
            var ret = false;
            // A null value counts as in range, and bounds are inclusive: with 0 and 5, 5 passes
            // and 6 fails.
            if (value.HasValue)
            {
                if (value.Value.CompareTo(min) < 0 || value.Value.CompareTo(max) > 0)
                {
                    this.ErrorMessage = string.Format(RangeError, itemName, min, max);
                    ret = true;
                }
            }

            // IsError is overwritten on every call and is cleared on success.
            this.IsError = ret;
            return !ret;
        }

        /// <summary>
        /// 乾球温度が最大の外気条件を取得
        /// </summary>
        /// <param name="outdoorCondition"></param>
        /// <returns></returns>
        private static AirTemperature GetMaxDBOutdoorCondition(OutdoorConditionMaster outdoorCondition)
        {
            AirTemperature maxValue = null;
            // Every TimeTypes slot is tried; a null DB counts as 0, and the strict comparison lets
            // the earliest slot win ties. Returns null when no slot has a condition.
            foreach (var timeTypes in (ModelConstants.TimeTypes[])Enum.GetValues(typeof(ModelConstants.TimeTypes)))
            {
                var at = outdoorCondition.GetValue(timeTypes);
                if (at != null)
                {
                    if (maxValue == null || maxValue.DB.GetValueOrDefault(0) < at.DB.GetValueOrDefault(0))
                    {
                        maxValue = at;
                    }
                }
            }
            return maxValue;
        }

        /// <summary>
        /// MELBIM換気分類を分類1～3に分割
        /// </summary>
        /// <param name="melbimType"></param>
        /// <returns></returns>
        private string[] GetMelbimVTypes(string melbimType)
        {
            // Always three entries: 'A_B' gives A, B and null, parts after the third are dropped,
            // and null or empty input gives three nulls.
            string[] ret = new string[3];
            if (!string.IsNullOrEmpty(melbimType))
            {
                var temp = melbimType.Split('_');
                for (int i = 0; i < ret.Length; i++)
                {
                    if (i >= temp.Length)
                    {
                        break;
                    }
                    ret[i] = temp[i];
                }
            }
            return ret;
        }

        /// <summary>
        /// 建物情報出力
        /// </summary>
        private void SetBuildingInfoSheet()
        {
            // Each key is written at column offset 0 and a row offset equal to the key from C2, so
            // 周波数 (9) lands in C11; null becomes an empty string.
            foreach (var prop in this.buildingInfo)
            {
                var index = prop.Key;
                var value = prop.Value ?? "";
                this.Xlsx.Cell(StartCellBuildingInfo, 0, index).Value = value;
            }
        }

        /// <summary>
        /// 開始セルから各フォームの情報を出力
        /// </summary>
        private void SetFormSheet(string startCell, List<IDictionary<int, object>> tableRecordList)
        {
            // Record i goes i rows below the start cell and each key is a column offset, so key 17
            // of the third record from B5 lands in S7; null values write empty strings and absent
            // keys write nothing.
            for (int i = 0; i < tableRecordList.Count; i++)
            {
                var tableRecord = tableRecordList[i];
                foreach (var prop in tableRecord)
                {
                    var index = prop.Key;
                    var value = prop.Value ?? "";
                    this.Xlsx.Cell(startCell, index, i).Value = value;
                }
            }
        }

        /// <summary>
        /// 階名を取得
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        private string GetFloorName(Room room)
        {
            // Same trimming as SetRoomNumber: a multi-floor name such as '1F～3F' becomes '1F', and
            // single-floor names are kept whole.
            var floorName = room.Floor.Name;
            if (1 < room.Floor.Count)
            {
                var index = floorName.IndexOf("～");
                if (-1 < index)
                {
                    floorName = floorName.Substring(0, index);
                }
            }
            return floorName;
        }

        /// <summary>
        /// 換気系統情報の項目
        /// </summary>
        private enum VSystemInfoItemKeys
        {
            /// <summary>
            /// Column offsets from B5 on the ventilation system sheet; 換気機器GUID at offset 8 is
            /// never filled here, and the formula columns sit at offsets 9 and 10.
            /// </summary>
            [Display(Name = "系統")]
            系統,

            [Display(Name = "分類1")]
            分類１,

            [Display(Name = "分類2")]
            分類２,

            [Display(Name = "分類3")]
            分類３,

            [Display(Name = "風量")]
            風量,

            [Display(Name = "機外静圧")]
            機外静圧,

            [Display(Name = "台数")]
            台数,

            /// <summary>
            /// Filled from the supply or exhaust volume, depending on the system.
            /// </summary>
            [Display(Name = "1台あたりの換気量")]
            換気量,

            /// <summary>
            /// Melbim連携に於いては非表示
            /// </summary>
            [Display(Name = "換気機器GUID")]
            換気機器GUID,

            [Display(Name = "分類1_非表示列")]
            分類1_非表示列,

            [Display(Name = "分類2_非表示列")]
            分類2_非表示列,
        }

        /// <summary>
        /// 換気室情報
        /// </summary>
        private enum VRoomInfoItemKeys
        {
            /// <summary>
            /// Column offsets from B5 on the ventilation room sheet, running from 0 to RoomGUID at
            /// 18, which is written for every room.
            /// </summary>
            [Display(Name = "階")]
            階,

            [Display(Name = "室記号")]
            室記号,

            [Display(Name = "室名")]
            室名,

            [Display(Name = "面積")]
            面積,

            [Display(Name = "天井高")]
            天井高,

            [Display(Name = "室容積")]
            室容積,

            [Display(Name = "人員密度")]
            人員密度_人員密度,

            /// <summary>
            /// Area per person, computed and rounded in CreateVRoomInfo.
            /// </summary>
            [Display(Name = "N値")]
            人員密度_N値,

            [Display(Name = "設計人数")]
            人員密度_設計人数,

            [Display(Name = "外気量")]
            人員密度_外気量,

            [Display(Name = "必要外気量")]
            人員密度_必要外気量,

            [Display(Name = "換気回数 ｼｯｸﾊｳｽ")]
            換気回数_シックハウス,

            [Display(Name = "換気回数 その他")]
            換気回数_その他,

            [Display(Name = "換気風量")]
            換気回数_換気風量,

            [Display(Name = "設計換気量")]
            設計換気量,

            [Display(Name = "設定系統 給気")]
            設定系統_給気,

            [Display(Name = "設定系統 排気")]
            設定系統_排気,

            [Display(Name = "設定系統 給排同時")]
            設定系統_給排同時,

            /// <summary>
            /// Melbim連携の場合は非表示とする
            /// </summary>
            [Display(Name = "RoomGUID")]
            RoomGUID,
        }
    }
}
