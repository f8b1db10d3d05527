/*
 * Builds the special-ventilation airflow report sheets for forms 061, 062, 063 and 065 from the
 * current project. At construction, CreateOutputData walks every ventilation system that has a
 * target room and sorts the systems. It splits each system's linked rooms into all rooms, fire
 * rooms with hoods, and electrical or elevator machine rooms, then fills four per-form lists with
 * OutputDataItem records. UpdateSheet is then called per workbook sheet: a template sheet named
 * after a form plus "Base" goes to that form's writer, which copies the template into numbered
 * output sheets, fills them from its list and finally removes the template. Forms 061 to 063 page
 * their rows through the shared OffsetCountUp helper, while form 065 gives each electrical and
 * elevator room pair its own sheet copy.
 */
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using static Belnedex.Seacd.Model.ModelConstants;
using static Belnedex.Seacd.Model.SpecialVentilationDetail;
using static Belnedex.Seacd.Model.SpecialVentilationFireRoom;
using static Belnedex.Seacd.Model.SpecialVentilationFireRoomHood;

namespace Belnedex.Seacd.Report
{

    /// <summary>
    /// 特殊換気系統換気量報告書（様式061,062,063,065）レポートクラス。
    /// </summary>
    public class SpecialVentilationReport : SummaryReportBase
    {
        /// <summary>
        /// Base names of the four forms; the template sheets carry these names plus "Base", and
        /// output sheets are named from them with a "-n" suffix.
        /// </summary>
        private static readonly string SheetName061 = "様式061";
        private static readonly string SheetName062 = "様式062";
        private static readonly string SheetName063 = "様式063";
        private static readonly string SheetName065 = "様式065";

        /// <summary>
        /// Per-form row sources, filled once by CreateOutputData in the constructor; 061 holds one
        /// item per system with all its rooms, and the others hold copies narrowed by WithRooms to
        /// the rooms that form prints.
        /// </summary>
        private readonly IList<OutputDataItem> OutputData061 = new List<OutputDataItem>();
        private readonly IList<OutputDataItem> OutputData062 = new List<OutputDataItem>();
        private readonly IList<OutputDataItem> OutputData063 = new List<OutputDataItem>();
        private readonly IList<OutputDataItem> OutputData065 = new List<OutputDataItem>();


        /// <summary>
        /// 特殊換気系統換気量報告書（様式061,062,063,065）レポートのインスタンスを初期化します。
        /// </summary>
        public SpecialVentilationReport(PageNumber pageNumber, IReport reportBase, string templateFileName)
            : base(pageNumber, reportBase, templateFileName)
        {
            // The data is captured from Project.Current here, so later UpdateSheet calls print the
            // project as it was when the report was created.
            CreateOutputData(Project.Current);
        }


        /// <summary>   
        /// シートを更新します。
        /// </summary>
        public override bool UpdateSheet(ExSheet sheet)
        {
            // Sheets that are not one of the four templates are left untouched and reported as
            // unchanged.
            var isChanged = false;

            // Each writer receives the template plus the plain form name, which becomes the prefix
            // of the copied sheets; it returns false when its list is empty, after deleting the
            // template.
            if (sheet.Text == $"{SheetName061}Base")
            {
                var o = new Format061Output(sheet, SheetName061, OutputData061);
                isChanged = o.UpdateSheet();
            }
            else if (sheet.Text == $"{SheetName062}Base")
            {
                var o = new Format062Output(sheet, SheetName062, OutputData062);
                isChanged = o.UpdateSheet();
            }
            else if (sheet.Text == $"{SheetName063}Base")
            {
                var o = new Format063Output(sheet, SheetName063, OutputData063);
                isChanged = o.UpdateSheet();
            }
            else if (sheet.Text == $"{SheetName065}Base")
            {
                var o = new Format065Output(sheet, SheetName065, OutputData065);
                isChanged = o.UpdateSheet();
            }

            return isChanged;
        }


        /// <summary>
        /// Walks the sorted systems and, for each, resolves and classifies its linked rooms, then
        /// records one OutputDataItem for form 061 plus filtered copies for 062, 063 and 065.
        /// </summary>
        private void CreateOutputData(Project project)
        {
            var systems = project.VContainer.Systems
                .Where(item => item.TargetRoomUid.HasValue)
                .ToList();

            // With no qualifying system all four lists stay empty, so each writer later just
            // deletes its template.
            if (!systems.Any())
            {
                return;
            }
            // The order set here is the order of systems on every form, since all four lists are
            // filled inside this loop.
            systems.Sort(VSystem.CompareTo);

            foreach (var system in systems)
            {
                var rooms = new List<Room>();
                var fireRooms = new List<Room>();
                var colRooms = new List<Room>();

                // Room UIDs that do not resolve to a room are skipped, so a system whose links all
                // fail to resolve produces no item at all.
                var linkRoomUids = project.VContainer.GetSystemLinkRoomUids(system);

                foreach (var roomUid in linkRoomUids)
                {
                    var room = project.RoomContainer.Items.TryItem(roomUid);
                    if (room == null) continue;

                    // A room without a special-ventilation detail is typed None; if the flag is
                    // set but the detail is null, the ?. yields null, which matches none of the
                    // branches below, so such a room appears only in the 061 list.
                    var roomType = room.Ventilation.IsSpecialVentilationDetail
                            ? room.Ventilation.SpecialVentilationDetail?.SpecialVentilationType
                            : SpecialVentilationDetail.SpecialVentilationTypes.None;

                    // Every resolved room is listed for form 061 whatever its type; the branches
                    // below only decide the extra lists.
                    rooms.Add(room);
                    // A fire room counts only when it has at least one hood; a fire room with an
                    // empty hood list appears on 061 but on neither 062 nor 063.
                    if (roomType == SpecialVentilationDetail.SpecialVentilationTypes.火気使用室)
                    {
                        if (room.Ventilation.SpecialVentilationDetail.FireRoom != null &&
                            room.Ventilation.SpecialVentilationDetail.FireRoom.Hoods != null &&
                            room.Ventilation.SpecialVentilationDetail.FireRoom.Hoods.Any())
                        {
                            fireRooms.Add(room);
                        }
                    }
                    else if (roomType == SpecialVentilationDetail.SpecialVentilationTypes.電気室)
                    {
                        // Electrical and elevator machine rooms share one list for 065 as long as
                        // their detail object is present; GetOutputData splits them again by type.
                        if (room.Ventilation.SpecialVentilationDetail.ElectricalRoom != null)
                        {
                            colRooms.Add(room);
                        }
                    }
                    else if (roomType == SpecialVentilationDetail.SpecialVentilationTypes.エレベーター機械室)
                    {
                        if (room.Ventilation.SpecialVentilationDetail.ElevatorMachineRoom != null)
                        {
                            colRooms.Add(room);
                        }
                    }
                }

                // SystemVentilationType is taken from the first resolved room, so a system that
                // mixes ventilation types shows the first room's type in the system header of
                // forms 062 and 063.
                if (rooms.Count > 0)
                {
                    var item = new OutputDataItem
                    {
                        System = system,
                        SystemVentilationType = rooms.First().Ventilation.VentilationType,
                        SystemFireRoomFuelType = GetSystemFireRoomFuelType(fireRooms),
                        Rooms = rooms,
                        Location = ApplianceLocation.GetVApplianceLocation(project, system),
                        TotalCountVentilationVolume = VSystem.GetTotalCountVentilationVolume(project, system),
                        TotalSystemVentilationVolume = system.GetTotalAirVolume(),
                        TotalVentilationVolume062 = SpecialVentilationFireRoom.GetTotalBuildingStandardVentilationVolume(project, system),
                        TotalVentilationVolume063 = SpecialVentilationFireRoom.GetTotalVentilationVolume(project, system),
                    };
                    // The 061 item keeps the full room list; the copies made below share the
                    // system and all totals but carry only the rooms their form prints.
                    OutputData061.Add(item);
                    // Form 062 covers only systems whose fire rooms are gas only. Form 063 takes
                    // any system that has a fire room with hoods whose fuel type is not 火気使用室フードなし.
                    if (fireRooms.Any() && item.SystemFireRoomFuelType == FireRoomFuelTypes.ガスのみ)
                    {
                        // Form 062 gets all the fire rooms, and Format062Output later prints only
                        // their gas hoods.
                        OutputData062.Add(item.WithRooms(fireRooms));
                    }
                    // Form 063 receives every fire room, including rooms whose own type is
                    // 火気使用室フードなし; Format063Output skips those rooms when writing.
                    if (fireRooms.Any(froom => SpecialVentilationFireRoom.GetFireRoomFuelType(froom.Ventilation.SpecialVentilationDetail.FireRoom) != FireRoomFuelTypes.火気使用室フードなし))
                    {
                        OutputData063.Add(item.WithRooms(fireRooms));
                    }
                    // The system fields copied here are the same as on 061, but form 065 itself
                    // reads only System and Rooms.
                    if (colRooms.Any())
                    {
                        OutputData065.Add(item.WithRooms(colRooms));
                    }
                }
            }
        }

        /// <summary>
        /// Combines the fuel types of the system's fire rooms: types reported as 火気使用室フードなし are
        /// dropped, a single remaining distinct type is returned as is, and two or more collapse to
        /// ガス電気混在. For example, two rooms that each report ガスのみ give ガスのみ, while a ガスのみ room next
        /// to a room of any other remaining type gives ガス電気混在; an empty list, or rooms that all
        /// report 火気使用室フードなし, give 火気使用室フードなし.
        /// </summary>
        private SpecialVentilationFireRoom.FireRoomFuelTypes GetSystemFireRoomFuelType(List<Room> fireRooms)
        {
            var result = SpecialVentilationFireRoom.FireRoomFuelTypes.火気使用室フードなし;

            if (fireRooms.Any())
            {
                var fuels = fireRooms.Select(froom => SpecialVentilationFireRoom.GetFireRoomFuelType(froom.Ventilation.SpecialVentilationDetail.FireRoom)).Where(item => item != FireRoomFuelTypes.火気使用室フードなし).Distinct();
                if (fuels.Any())
                {
                    result = fuels.Count() == 1 ? fuels.FirstOrDefault() : FireRoomFuelTypes.ガス電気混在;
                }
            }

            return result;
        }


        /// <summary>
        /// Shared base of the form writers: holds the template sheet, the name prefix for copies
        /// and the template's usable row range, and pages rows across sheet copies. Subclasses that
        /// page rows set startRow and endRow in their constructors before OffsetCountUp is used.
        /// </summary>
        private class FormatOutput
        {
            /// <summary>
            /// Template sheet; it is only copied from and is removed from its collection once
            /// writing ends.
            /// </summary>
            protected ExSheet sourceSheet;
            protected string prefixSheetName;
            /// <summary>
            /// First and last rows that data may use; endRow minus startRow plus one is the number
            /// of data rows per sheet copy.
            /// </summary>
            protected int startRow;
            protected int endRow;

            protected FormatOutput(ExSheet sheet, string prefix, IEnumerable<OutputDataItem> outputData)
            {
                this.sourceSheet = sheet;
                this.prefixSheetName = prefix;
                OutputData = outputData;
            }

            /// <summary>
            /// Virtual so a subclass could supply its own source; each writer here uses the list
            /// passed to its constructor.
            /// </summary>
            protected virtual IEnumerable<OutputDataItem> OutputData { get; set; }

            /// <summary>
            /// False for a null or empty list, which makes the writers delete their template and
            /// report no change.
            /// </summary>
            public virtual bool IsOutput
            {
                get { return OutputData != null && OutputData.Any(); }
            }

            /// <summary>
            /// Deletes the template from its owning collection; the writers call this only after
            /// all copies have been taken from it.
            /// </summary>
            protected void RemoveSourceSheet()
            {
                if (sourceSheet == null) return;
                sourceSheet.OwnerCollection.Remove(sourceSheet);
            }

            /// <summary>
            /// Advances to the next data row and opens a new sheet copy when none exists yet or the
            /// row would pass endRow. Callers start offsetRow at -1 so the first call lands on
            /// offset 0 of copy 1. Example with startRow 10 and endRow 29: offsets 0 to 19 fill one
            /// copy; on the next call 10 + 20 &gt; 29, so copy prefix-2 is made and offsetRow
            /// resets to 0.
            /// </summary>
            protected void OffsetCountUp(ref ExSheet sheet, ref int offsetRow, ref int sheetCount)
            {
                if (sourceSheet == null) return;

                offsetRow++;

                // シートを新規作成（並びを整えるため新規作成時にテンプレートシート以外はオフセット調整対象の行を0に初期化）。
                if (sheet == null || (startRow + offsetRow) > endRow)
                {
                    sheetCount++;
                    // Copies are always taken from the untouched template, so each new page starts
                    // from the template content rather than from the previous page.
                    sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, prefixSheetName + "-" + sheetCount.ToString(), sourceSheet);
                    offsetRow = 0;
                }
            }

            /// <summary>
            /// A null value formats as zero, so missing inputs print as 0 at the requested
            /// precision; for example, null with "{0:#0.00}" gives "0.00".
            /// </summary>
            protected static string StrFormat(string format, decimal? value)
            {
                return string.Format(format, value.GetValueOrDefault());
            }

            protected static string StrFormat(string format, int? value)
            {
                return string.Format(format, value.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Writes form 061. Each system gets a header row with its number and first room name, then
        /// one row per room with floor, name, type, area, volume and count-based airflow, an
        /// optional total row, and the system airflow and remark on the system's last row.
        /// </summary>
        private class Format061Output : FormatOutput
        {
            /// <summary>
            /// Values are the keys handed to GetRow and SetValue; 送風機_記号 gives the first data row
            /// and レコード最終行 the last.
            /// </summary>
            private enum CellKeys
            {
                送風機_記号 = 11,
                送風機_系統 = 12,
                階 = 13,
                室名 = 14,
                換気種別 = 15,
                面積 = 16,
                容積 = 17,
                換気回数 = 18,
                換気率 = 19,
                換気風量 = 20,
                系統別風量 = 21,
                備考 = 22,

                レコード最終行 = 99,
            }

            public Format061Output(ExSheet sheet, string prefix, IEnumerable<OutputDataItem> outputData) : base(sheet, prefix, outputData)
            {
                startRow = sheet.GetRow((int)CellKeys.送風機_記号);
                endRow = sheet.GetRow((int)CellKeys.レコード最終行);
            }

            public bool UpdateSheet()
            {
                // シートの出力対象がない場合は、テンプレートシートを削除して終了。
                if (!IsOutput)
                {
                    RemoveSourceSheet();
                    return false;
                }

                // offsetRow starts at -1 and sheet at null so that the first OffsetCountUp creates
                // copy 1 at offset 0; sheetCount counts the copies for naming and the final
                // rename.
                ExSheet sheet = null;
                bool isFirstTime;
                var isVentilationCount = false;
                int offsetRow = -1;
                int sheetCount = 0;

                // データテーブルを基準にシートを作成。
                foreach (var item in OutputData)
                {
                    // 系統番号・室名を単一出力にするためのフラグ。
                    isFirstTime = true;

                    // 有効換気量の計の行で' 有効換気量を換気回数による換気量としていますので'の文言を挿入する判定用フラグ。
                    isVentilationCount = false;

                    foreach (var room in item.Rooms)
                    {
                        // Each room takes a new row before anything is written.
                        OffsetCountUp(ref sheet, ref offsetRow, ref sheetCount);

                        #region （レコード判定処理）
                        // Once any room of the system is a fire room with hoods the flag stays
                        // set, so the remark on the system's last row reflects every room, not
                        // just the last one.
                        if (!isVentilationCount)
                        {
                            var containsFuel = room.Ventilation.IsSpecialVentilationDetail &&
                                    room.Ventilation.SpecialVentilationDetail?.SpecialVentilationType == SpecialVentilationDetail.SpecialVentilationTypes.火気使用室 &&
                                    room.Ventilation.SpecialVentilationDetail.FireRoom != null &&
                                    room.Ventilation.SpecialVentilationDetail.FireRoom.Hoods != null &&
                                    room.Ventilation.SpecialVentilationDetail.FireRoom.Hoods.Any();
                            isVentilationCount = containsFuel;
                        }
                        #endregion


                        #region （レコード出力処理）
                        if (isFirstTime)
                        {
                            isFirstTime = false;

                            // 送風機（系統番号・室名）の出力
                            if (offsetRow > 0)
                            {
                                // Between systems this extra step leaves the row just advanced to
                                // blank as a separator; at offset 0 of a page, including the very
                                // first row, no blank row is added. The step may itself open a new
                                // page.
                                OffsetCountUp(ref sheet, ref offsetRow, ref sheetCount);
                            }
                            sheet.SetValue((int)CellKeys.送風機_記号, offsetRow, 0, item.System.AppNumber);
                            // With several rooms, the system label becomes the first room's name
                            // followed by " 他".
                            sheet.SetValue((int)CellKeys.送風機_系統, offsetRow, 0, room.Name + (item.Rooms.Count > 1 ? " 他" : ""));
                        }
                        // 各室名称ごと
                        sheet.SetValue((int)CellKeys.階, offsetRow, 0, room.Floor.Name);
                        sheet.SetValue((int)CellKeys.室名, offsetRow, 0, room.Name);
                        // The ventilation type is written as its numeric enum value cast to
                        // decimal.
                        sheet.SetValue((int)CellKeys.換気種別, offsetRow, 0, (decimal)room.Ventilation.VentilationType);
                        sheet.SetValue((int)CellKeys.面積, offsetRow, 0, room.Area);
                        sheet.SetValue((int)CellKeys.容積, offsetRow, 0, room.Volume);
                        sheet.SetValue((int)CellKeys.換気回数, offsetRow, 0, room.Ventilation.VentilationCount);
                        sheet.SetValue((int)CellKeys.換気風量, offsetRow, 0, room.Ventilation.TotalCountVentilationVolume);
                        #endregion
                    }

                    #region （2つ以上の室の計）
                    // The total row appears only for two or more rooms; with a single room, that
                    // room's row already holds its airflow.
                    if (item.Rooms.Count > 1)
                    {
                        OffsetCountUp(ref sheet, ref offsetRow, ref sheetCount);
                        sheet.SetValue((int)CellKeys.室名, offsetRow, 0, "（計）");
                        sheet.SetValue((int)CellKeys.換気風量, offsetRow, 0, item.TotalCountVentilationVolume);
                    }
                    #endregion

                    // 系統ごと
                    sheet.SetValue((int)CellKeys.系統別風量, offsetRow, 0, item.TotalSystemVentilationVolume);
                    // Like the system airflow just written, the remark goes on the system's last
                    // row, which is the total row when there is one; it refers to form 063 when a
                    // hooded fire room was seen.
                    sheet.SetValue((int)CellKeys.備考, offsetRow, 0, isVentilationCount ? "(様式 機-063により比較)" : "");
                }

                // シートが1枚のみの場合は、連番を付けないシート名にする。
                if (sheetCount == 1)
                {
                    sheet.Text = prefixSheetName;
                }

                // The template goes last, after every copy has been taken from it.
                RemoveSourceSheet();
                return true;
            }
        }

        /// <summary>
        /// Writes form 062 for gas-only systems. Each system gets a header row with number,
        /// location and type, then one row per gas hood across its fire rooms with fuel, flue gas,
        /// consumption, exhaust constant and building-standard airflow, an optional total row, and
        /// the count-based and system airflow on the system's last row.
        /// </summary>
        private class Format062Output : FormatOutput
        {
            private enum CellKeys
            {
                系統名 = 11,
                設置場所 = 12,
                換気種別 = 13,
                器具名 = 14,
                燃料種別 = 15,
                理論廃ガス量 = 16,
                燃料消費量 = 17,
                排気装置別定数 = 18,
                有効換気量 = 19,      // 建基法換気量
                換気回数による換気量 = 20,
                系統別風量 = 21,

                レコード最終行 = 99,
            }

            public Format062Output(ExSheet sheet, string prefix, IEnumerable<OutputDataItem> outputData) : base(sheet, prefix, outputData)
            {
                startRow = sheet.GetRow((int)CellKeys.系統名);
                endRow = sheet.GetRow((int)CellKeys.レコード最終行);
            }

            public bool UpdateSheet()
            {
                // シートの出力対象がない場合は、テンプレートシートを削除して終了。
                if (!IsOutput)
                {
                    RemoveSourceSheet();
                    return false;
                }

                ExSheet sheet = null;
                bool isFirstTime;
                int offsetRow = -1;
                int count;
                int sheetCount = 0;

                // データテーブルを基準にシートを作成。
                foreach (var item in OutputData)
                {
                    // count tracks the hood rows for the current system only and decides whether a
                    // total row follows.
                    count = 0;

                    // 系統番号・室名を単一出力にするためのフラグ。
                    isFirstTime = true;

                    foreach (var room in item.Rooms)
                    {
                        // 様式062は器具名単一出力用の処理が必要なため、専用の処理を実施。
                        foreach (var hood in room.Ventilation.SpecialVentilationDetail.FireRoom.Hoods.Where(x => x.FuelType == FuelTypes.ガス))
                        {
                            count++;
                            OffsetCountUp(ref sheet, ref offsetRow, ref sheetCount);

                            if (isFirstTime)
                            {
                                isFirstTime = false;

                                // 系統（系統番号・設置場所・換気種別）の出力
                                if (offsetRow > 0)
                                {
                                    // Same blank separator row between systems as on form 061.
                                    OffsetCountUp(ref sheet, ref offsetRow, ref sheetCount);
                                }
                                sheet.SetValue((int)CellKeys.系統名, offsetRow, 0, item.System.AppNumber);
                                // The location column shows the room name when the system's
                                // appliance location is a room, and the floor name otherwise.
                                sheet.SetValue((int)CellKeys.設置場所, offsetRow, 0, item.Location.IsRoom ? item.Location.RoomName : item.Location.FloorName);
                                sheet.SetValue((int)CellKeys.換気種別, offsetRow, 0, (decimal)item.SystemVentilationType);
                            }
                            // 各器具名称ごと
                            sheet.SetValue((int)CellKeys.器具名, offsetRow, 0, hood.Name);
                            sheet.SetValue((int)CellKeys.燃料種別, offsetRow, 0, hood.FuelType.DisplayName());
                            sheet.SetValue((int)CellKeys.理論廃ガス量, offsetRow, 0, hood.TheoreticalFlueGasVolume);
                            sheet.SetValue((int)CellKeys.燃料消費量, offsetRow, 0, hood.FuelConsumption);
                            // The hood's exhaust constant is mapped through
                            // GetExhaustSystemConstant and written as a decimal.
                            sheet.SetValue((int)CellKeys.排気装置別定数, offsetRow, 0, (decimal)GetExhaustSystemConstant(hood.ExhaustSystemConstant));
                            sheet.SetValue((int)CellKeys.有効換気量, offsetRow, 0, hood.BuildingStandardVentilationVolume);                    // 様式062は建基法換気量
                        }
                    }

                    #region （2つ以上の比較した場合の計）
                    // With exactly one gas hood no total row is written, and that hood's row
                    // carries the system values below.
                    if (count > 1)
                    {
                        OffsetCountUp(ref sheet, ref offsetRow, ref sheetCount);
                        sheet.SetValue((int)CellKeys.器具名, offsetRow, 0, "（計）");
                        sheet.SetValue((int)CellKeys.有効換気量, offsetRow, 0, item.TotalVentilationVolume062);                                  // 様式062は建基法換気量
                    }
                    #endregion

                    // 系統ごと
                    sheet.SetValue((int)CellKeys.換気回数による換気量, offsetRow, 0, item.TotalCountVentilationVolume);
                    // Both system-level values share the system's last row, which is the total row
                    // when count exceeds one.
                    sheet.SetValue((int)CellKeys.系統別風量, offsetRow, 0, item.TotalSystemVentilationVolume);
                }

                // シートが1枚のみの場合は、連番を付けないシート名にする。
                if (sheetCount == 1)
                {
                    sheet.Text = prefixSheetName;
                }

                RemoveSourceSheet();
                return true;
            }
        }

        /// <summary>
        /// Writes form 063. Each system gets a header row, then one row per hood of every fire room
        /// whose own fuel type is not 火気使用室フードなし, with fuel, hood face velocity, opening area and
        /// effective airflow, an optional total row, and the count-based and system airflow on the
        /// system's last row.
        /// </summary>
        private class Format063Output : FormatOutput
        {
            private enum CellKeys
            {
                系統名 = 11,
                設置場所 = 12,
                換気種別 = 13,
                器具名 = 14,
                燃料種別 = 15,
                フード部の面風速 = 16,
                フード部の面積 = 17,
                有効換気量 = 18,
                換気回数による換気量 = 19,
                系統別風量 = 20,

                レコード最終行 = 99,
            }

            public Format063Output(ExSheet sheet, string prefix, IEnumerable<OutputDataItem> outputData) : base(sheet, prefix, outputData)
            {
                startRow = sheet.GetRow((int)CellKeys.系統名);
                endRow = sheet.GetRow((int)CellKeys.レコード最終行);
            }

            public bool UpdateSheet()
            {
                // シートの出力対象がない場合は、テンプレートシートを削除して終了。
                if (!IsOutput)
                {
                    RemoveSourceSheet();
                    return false;
                }

                ExSheet sheet = null;
                bool isFirstTime;
                int offsetRow = -1;
                int count;
                int sheetCount = 0;

                // データテーブルを基準にシートを作成。
                foreach (var item in OutputData)
                {
                    count = 0;

                    // 系統番号・室名を単一出力にするためのフラグ。
                    isFirstTime = true;

                    foreach (var room in item.Rooms)
                    {
                        // The fuel type is judged per room here, so within one system one room may
                        // follow the mixed layout and another the plain layout.
                        var fireRoomFuelType = GetFireRoomFuelType(room.Ventilation.SpecialVentilationDetail.FireRoom);

                        // 様式063は"None"(「該当なし」)の以外の時
                        if (fireRoomFuelType != FireRoomFuelTypes.火気使用室フードなし)
                        {
                            // 様式063は各器具やフードごとにも出力するため、専用の処理が必要。
                            foreach (var hood in room.Ventilation.SpecialVentilationDetail.FireRoom.Hoods)
                            {
                                // Unlike form 062, hoods of every fuel type are printed and
                                // counted.
                                count++;
                                OffsetCountUp(ref sheet, ref offsetRow, ref sheetCount);

                                if (isFirstTime)
                                {
                                    isFirstTime = false;

                                    // 系統（系統番号・設置場所・換気種別）の出力
                                    if (offsetRow > 0)
                                    {
                                        OffsetCountUp(ref sheet, ref offsetRow, ref sheetCount);
                                    }
                                    sheet.SetValue((int)CellKeys.系統名, offsetRow, 0, item.System.AppNumber);
                                    sheet.SetValue((int)CellKeys.設置場所, offsetRow, 0, item.Location.IsRoom ? item.Location.RoomName : item.Location.FloorName);
                                    sheet.SetValue((int)CellKeys.換気種別, offsetRow, 0, (decimal)item.SystemVentilationType);
                                }
                                // 各器具やフードごと
                                sheet.SetValue((int)CellKeys.器具名, offsetRow, 0, hood.Name);
                                sheet.SetValue((int)CellKeys.燃料種別, offsetRow, 0, hood.FuelType.DisplayName());
                                sheet.SetValue((int)CellKeys.フード部の面風速, offsetRow, 0, hood.HoodSurfaceVelocity);
                                // When width or depth is given, the cell holds text: the opening
                                // area, a line break, then width × depth, each with two decimals
                                // and a missing side shown as 0.00. For example, area 0.6, width
                                // 1.2 and no depth print "0.60" over "(1.20×0.00)". Otherwise the
                                // numeric area is written as is.
                                if (hood.HoodWidth.HasValue || hood.HoodDepth.HasValue)
                                {
                                    var fhdOpeAreaValue = $"{StrFormat("{0:#0.00}", hood.HoodOpeningArea)}\n({StrFormat("{0:#0.00}", hood.HoodWidth)}×{StrFormat("{0:#0.00}", hood.HoodDepth)})";
                                    sheet.SetValue((int)CellKeys.フード部の面積, offsetRow, 0, fhdOpeAreaValue);
                                }
                                else
                                {
                                    sheet.SetValue((int)CellKeys.フード部の面積, offsetRow, 0, hood.HoodOpeningArea);
                                }
                                // For a room of mixed gas and electric fuel, the effective airflow
                                // is the hood airflow, and the count column holds the
                                // building-standard airflow for gas hoods and "-" for others.
                                // Other rooms show the face-velocity airflow and write nothing to
                                // the count column.
                                if (fireRoomFuelType == FireRoomFuelTypes.ガス電気混在)
                                {
                                    sheet.SetValue((int)CellKeys.有効換気量, offsetRow, 0, hood.HoodVentilationVolume);
                                    if (hood.FuelType == FuelTypes.ガス)
                                    {
                                        sheet.SetValue((int)CellKeys.換気回数による換気量, offsetRow, 0, hood.BuildingStandardVentilationVolume);
                                    }
                                    else
                                    {
                                        sheet.SetValue((int)CellKeys.換気回数による換気量, offsetRow, 0, "-");
                                    }
                                }
                                else
                                {
                                    sheet.SetValue((int)CellKeys.有効換気量, offsetRow, 0, hood.HoodSurfaceVelocityVentilationVolume);      // 様式063はフード部の面風速による換気量
                                }
                            }
                        }
                    }

                    #region （2つ以上の比較した場合の計）
                    // The total uses TotalVentilationVolume063 from the system, not a sum of the
                    // printed rows.
                    if (count > 1)
                    {
                        OffsetCountUp(ref sheet, ref offsetRow, ref sheetCount);
                        sheet.SetValue((int)CellKeys.器具名, offsetRow, 0, "（計）");
                        sheet.SetValue((int)CellKeys.有効換気量, offsetRow, 0, item.TotalVentilationVolume063);
                    }
                    #endregion

                    // 系統ごと
                    if (item.SystemFireRoomFuelType == FireRoomFuelTypes.ガスのみ)
                    {
                        // The system's count-based airflow is printed only when the whole system
                        // is gas only; any other combined type shows "-".
                        sheet.SetValue((int)CellKeys.換気回数による換気量, offsetRow, 0, item.TotalCountVentilationVolume);
                    }
                    else
                    {
                        sheet.SetValue((int)CellKeys.換気回数による換気量, offsetRow, 0, "-");
                    }
                    sheet.SetValue((int)CellKeys.系統別風量, offsetRow, 0, item.TotalSystemVentilationVolume);
                }

                // シートが1枚のみの場合は、連番を付けないシート名にする。
                if (sheetCount == 1)
                {
                    sheet.Text = prefixSheetName;
                }

                RemoveSourceSheet();
                return true;
            }
        }

        /// <summary>
        /// Writes form 065 with one sheet copy per index. The i-th electrical room and the i-th
        /// elevator machine room, taken across all systems in list order, share copy i, and each
        /// fills its own block of cells with its airflow formula and inputs as text.
        /// </summary>
        private class Format065Output : FormatOutput
        {
            /// <summary>
            /// Pairs one room with the system it was listed under, so the block can show that
            /// system's number.
            /// </summary>
            private class OutputDataItem065
            {
                public VSystem System { get; set; }

                public Room Room { get; set; }
            }

            /// <summary>
            /// Keys 101 to 133 address the electrical room block and 201 to 236 the elevator
            /// machine room block; they are passed to SetValue without row offsets except for the H
            /// formula lines.
            /// </summary>
            private enum CellKeys
            {
                電気室_系統名 = 101,
                電気室_室名 = 102,
                電気室_換気種別 = 103,
                電気室_許容最高温度 = 104,
                電気室_計算式Q_分子 = 111,
                電気室_計算式Q_分母 = 112,
                電気室_計算式Q_計算値 = 113,
                電気室_計算式H = 121,
                電気室_備考H = 131,
                電気室_備考t1 = 132,
                電気室_備考t2 = 133,

                EV室_系統名 = 201,
                EV室_室名 = 202,
                EV室_換気種別 = 203,
                EV室_許容最高温度 = 204,
                EV室_計算式HE = 211,
                EV室_計算式HE_計算値 = 212,
                EV室_計算式Q_分子 = 213,
                EV室_計算式Q_分母 = 214,
                EV室_計算式Q_計算値 = 215,
                EV室_備考t1 = 231,
                EV室_備考t2 = 232,
                EV室_備考L = 233,
                EV室_備考V = 234,
                EV室_備考F = 235,
                EV室_備考N = 236,
            }

            /// <summary>
            /// startRow and endRow stay unset because this writer never pages rows with
            /// OffsetCountUp.
            /// </summary>
            public Format065Output(ExSheet sheet, string prefix, IEnumerable<OutputDataItem> outputData) : base(sheet, prefix, outputData)
            { }

            public bool UpdateSheet()
            {
                // シートの出力対象がない場合は、テンプレートシートを削除して終了。
                if (!IsOutput)
                {
                    RemoveSourceSheet();
                    return false;
                }

                // Example: three electrical rooms and one elevator machine room give size 3; copy
                // 1 holds both blocks, and copies 2 and 3 hold only the electrical block.
                var (outputDataAsElectricalRoom, outputDataAsElevatorMachineRoom) = GetOutputData(OutputData);
                int size = Math.Max(outputDataAsElectricalRoom.Count(), outputDataAsElevatorMachineRoom.Count());

                ExSheet sheet = null;

                // ピッタリ出力するため、OffsetCountUp 関数は使わずに、件数や出力物によりシートを単純コピー。
                for (int i = 0; i < size; i++)
                {
                    var copySheetName = prefixSheetName + "-" + (i + 1).ToString();
                    // Copies are named prefix-1 upward directly from the loop index, not from
                    // sheetCount.
                    sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, copySheetName, sourceSheet);

                    // 様式065は'電気室'
                    var dataItemAsElectricalRoom = outputDataAsElectricalRoom.ElementAtOrDefault(i);
                    // The pattern match skips an entry whose room lacks the matching detail
                    // object, leaving that block of the copy as in the template.
                    if (dataItemAsElectricalRoom != null && dataItemAsElectricalRoom.Room.Ventilation.SpecialVentilationDetail?.ElectricalRoom is SpecialVentilationElectricalRoom roomAsElectricalRoom)
                    {
                        UpdateSheetElectricalRoom(sheet, dataItemAsElectricalRoom.System, dataItemAsElectricalRoom.Room, roomAsElectricalRoom);
                    }

                    var dataItemAsElevatorMachineRoom = outputDataAsElevatorMachineRoom.ElementAtOrDefault(i);
                    if (dataItemAsElevatorMachineRoom != null && dataItemAsElevatorMachineRoom.Room.Ventilation.SpecialVentilationDetail?.ElevatorMachineRoom is SpecialVentilationElevatorMachineRoom roomAsElevatorMachineRoom)
                    {
                        UpdateSheetElevatorMachineRoom(sheet, dataItemAsElevatorMachineRoom.System, dataItemAsElevatorMachineRoom.Room, roomAsElevatorMachineRoom);
                    }
                }

                // シートが1枚のみの場合は、連番を付けないシート名にする。
                if (size == 1)
                {
                    sheet.Text = prefixSheetName;
                }

                RemoveSourceSheet();
                return true;
            }

            /// <summary>
            /// Fills the electrical room block: the airflow formula Q as numerator and denominator
            /// text, one line of the heat formula H per transformer with units, and the same H, t1
            /// and t2 values in the remarks.
            /// </summary>
            private void UpdateSheetElectricalRoom(ExSheet sheet, VSystem system, Room room, SpecialVentilationElectricalRoom spRoom)
            {
                // Values are formatted once so that the formula text, result and remarks show
                // identical figures; for example, 1234.56 with "{0:#,0.0}" gives "1,234.6" where
                // commas group thousands.
                var roomCalorificValue = StrFormat("{0:#,0.0}", spRoom.RoomCalorificValue);
                var maxAllowableTemperature = StrFormat("{0:#0.0}", spRoom.MaxAllowableTemperature);
                var midSeasonOutdoorTemperature = StrFormat("{0:#0.0}", spRoom.MidSeasonOutdoorTemperature);

                // The constants in both formula strings are literal text; only the three formatted
                // values vary.
                var q1value = $"3.6×1,000×{roomCalorificValue}";
                var q2value = $"1.0×1.2×({maxAllowableTemperature}-{midSeasonOutdoorTemperature})";

                sheet.SetValue((int)CellKeys.電気室_系統名, system.AppNumber);
                sheet.SetValue((int)CellKeys.電気室_室名, room.Name);
                sheet.SetValue((int)CellKeys.電気室_換気種別, (decimal)room.Ventilation.VentilationType);
                sheet.SetValue((int)CellKeys.電気室_許容最高温度, $"(＝{maxAllowableTemperature}℃)");
                sheet.SetValue((int)CellKeys.電気室_計算式Q_分子, q1value);
                sheet.SetValue((int)CellKeys.電気室_計算式Q_分母, q2value);
                sheet.SetValue((int)CellKeys.電気室_計算式Q_計算値, StrFormat("{0:#,0}", spRoom.VentilationVolume));

                // （計算式H）
                int count = 0;
                // Only transformers with more than zero units get a line, with null counting as
                // zero; each line sits at row offset count. Lines after the first start with "＋",
                // and a transformer with UPS appends its UPS heat and units to the same line.
                foreach (var transformer in spRoom.Transformers)
                {
                    if (transformer.TransformerUnits.GetValueOrDefault() > 0)
                    {
                        var h = count == 0 ? "" : "＋";
                        h += StrFormat("{0:#0.0}", transformer.TransformerCalorificValue) + "×" + StrFormat("{0:#0}", transformer.TransformerUnits);
                        if (transformer.IsUPSInstallation)
                        {
                            h += "＋";
                            h += StrFormat("{0:#0.0}", transformer.UPSCalorificValue) + "×" + StrFormat("{0:#0}", transformer.UPSUnits);
                        }
                        sheet.SetValue((int)CellKeys.電気室_計算式H, count, 0, h);
                        count++;
                    }
                }
                // After the lines, row offset count gets "≒" at column offset -1 and the formatted
                // room heat. For example, with two transformers of which one has units, the single
                // line sits at offset 0 and the result at offset 1.
                sheet.SetValue((int)CellKeys.電気室_計算式H, count, -1, "≒");
                sheet.SetValue((int)CellKeys.電気室_計算式H, count, 0, roomCalorificValue);

                // （備考）
                sheet.SetValue((int)CellKeys.電気室_備考H, roomCalorificValue);
                sheet.SetValue((int)CellKeys.電気室_備考t1, maxAllowableTemperature);
                sheet.SetValue((int)CellKeys.電気室_備考t2, midSeasonOutdoorTemperature);
            }

            /// <summary>
            /// Fills the elevator machine room block. When the heat value was entered directly, the
            /// HE formula and its L, V, F and N remarks are blank and only the entered value is
            /// shown.
            /// </summary>
            private void UpdateSheetElevatorMachineRoom(ExSheet sheet, VSystem system, Room room, SpecialVentilationElevatorMachineRoom spRoom)
            {
                var elevatorCalorificValue = StrFormat("{0:#,0.00}", spRoom.ElevatorCalorificValue);
                var maxAllowableTemperature = StrFormat("{0:#0.0}", spRoom.MaxAllowableTemperature);
                var midSeasonOutdoorTemperature = StrFormat("{0:#0.0}", spRoom.MidSeasonOutdoorTemperature);
                var elevatorLoadingCapacity = StrFormat("{0:#,0.0}", spRoom.ElevatorLoadingCapacity);
                var elevatorRatedSpeed = StrFormat("{0:#0.0}", spRoom.ElevatorRatedSpeed);
                var elevatorStartupFrequencyFactor = StrFormat("{0:#0.000}", spRoom.ElevatorStartupFrequencyFactor);
                var elevatorUnits = StrFormat("{0:#0}", spRoom.ElevatorUnits);

                // The Q numerator and denominator follow the same text layout as the electrical
                // room formula, with the elevator heat in the numerator.
                var heValue = $"0.00116×{elevatorLoadingCapacity}×{elevatorRatedSpeed}×{elevatorStartupFrequencyFactor}×{elevatorUnits}";
                var q2value = $"1.0×1.2×({maxAllowableTemperature}-{midSeasonOutdoorTemperature})";
                var q3value = $"3.6×1,000×{elevatorCalorificValue}";

                sheet.SetValue((int)CellKeys.EV室_系統名, system.AppNumber);
                sheet.SetValue((int)CellKeys.EV室_室名, room.Name);
                sheet.SetValue((int)CellKeys.EV室_換気種別, (decimal)room.Ventilation.VentilationType);
                sheet.SetValue((int)CellKeys.EV室_許容最高温度, $"(＝{maxAllowableTemperature}℃)");
                sheet.SetValue((int)CellKeys.EV室_計算式HE, spRoom.IsElevatorCalorificValueInput ? "" : heValue);
                sheet.SetValue((int)CellKeys.EV室_計算式HE_計算値, elevatorCalorificValue);
                sheet.SetValue((int)CellKeys.EV室_計算式Q_分子, q3value);
                sheet.SetValue((int)CellKeys.EV室_計算式Q_分母, q2value);
                sheet.SetValue((int)CellKeys.EV室_計算式Q_計算値, StrFormat("{0:#,0}", spRoom.VentilationVolume));

                // （備考）
                sheet.SetValue((int)CellKeys.EV室_備考t1, maxAllowableTemperature);
                sheet.SetValue((int)CellKeys.EV室_備考t2, midSeasonOutdoorTemperature);
                sheet.SetValue((int)CellKeys.EV室_備考L, spRoom.IsElevatorCalorificValueInput ? "" : elevatorLoadingCapacity);
                sheet.SetValue((int)CellKeys.EV室_備考V, spRoom.IsElevatorCalorificValueInput ? "" : elevatorRatedSpeed);
                sheet.SetValue((int)CellKeys.EV室_備考F, spRoom.IsElevatorCalorificValueInput ? "" : elevatorStartupFrequencyFactor);
                sheet.SetValue((int)CellKeys.EV室_備考N, spRoom.IsElevatorCalorificValueInput ? "" : elevatorUnits);
            }

            /// <summary>
            /// Flattens the form 065 items into an electrical list and an elevator machine room
            /// list, each entry paired with its system, in system order and then room order; rooms
            /// of other types are dropped.
            /// </summary>
            private static (IEnumerable<OutputDataItem065>, IEnumerable<OutputDataItem065>)  GetOutputData(IEnumerable<OutputDataItem> outputData)
            {
                List<OutputDataItem065> outputDataAsElectricalRoom = new List<OutputDataItem065>();
                List<OutputDataItem065> outputDataAsElevatorMachineRoom = new List<OutputDataItem065>();

                foreach (var dataItem in outputData)
                {
                    foreach (var room in dataItem.Rooms)
                    {
                        if (room.Ventilation.SpecialVentilationDetail.SpecialVentilationType == SpecialVentilationDetail.SpecialVentilationTypes.電気室)
                        {
                            outputDataAsElectricalRoom.Add(new OutputDataItem065 { System = dataItem.System, Room = room });
                        }
                        if (room.Ventilation.SpecialVentilationDetail.SpecialVentilationType == SpecialVentilationDetail.SpecialVentilationTypes.エレベーター機械室)
                        {
                            outputDataAsElevatorMachineRoom.Add(new OutputDataItem065 { System = dataItem.System, Room = room });
                        }
                    }
                }

                return (outputDataAsElectricalRoom, outputDataAsElevatorMachineRoom);
            }
        }

        /// <summary>
        /// Row data for one system; the totals are computed in CreateOutputData and shared by every
        /// form, while Rooms varies per form.
        /// </summary>
        private class OutputDataItem
        {
            public VSystem System { get; set; }
            public VentilationTypes SystemVentilationType { get; set; }
            public FireRoomFuelTypes SystemFireRoomFuelType { get; set; }
            public IList<Room> Rooms { get; set; }
            public ApplianceLocation Location { get; set; }
            public decimal? TotalCountVentilationVolume { get; set; }
            public decimal? TotalSystemVentilationVolume { get; set; }
            /// <summary>
            /// Totals written on the total rows of forms 062 and 063 respectively.
            /// </summary>
            public decimal? TotalVentilationVolume062 { get; set; }
            public decimal? TotalVentilationVolume063 { get; set; }

            /// <summary>
            /// MemberwiseClone makes a shallow copy, so the clone shares System, Location and the
            /// other references with the original and differs only in its Rooms list.
            /// </summary>
            public OutputDataItem WithRooms(IList<Room> rooms)
            {
                var copy = (OutputDataItem)MemberwiseClone();
                copy.Rooms = rooms;
                return copy;
            }
        }
    }
}
