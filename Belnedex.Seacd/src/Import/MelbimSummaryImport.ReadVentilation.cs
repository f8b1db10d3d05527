/*
 * Reads spreadsheet rows describing ventilation equipment into integer-keyed dictionaries, then
 * links those rows to the project's existing ventilation systems. ReadVExcel appends one
 * dictionary per data row to the shared vImportList, and ReadVAfterProc then works on that list.
 * ReadVAfterProc first sets key 302 through SetDuctBaseRoom, then copies row values onto matched
 * rows through ConvertVData, and finally clones existing appliance data into keys 303 to 305
 * through SetVExistData. Keys group by role: 0 is the number used for matching, 10 to 77 are
 * imported values, 200 to 215 are room and matching data, and 300 to 308 are working fields filled
 * after the read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelCreator6;
using Belnedex.CommonEntity;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Import
{
    public partial class MelbimSummaryImport
    {
        /// <summary>
        /// Walks the sheet from row 0 and adds one dictionary per row whose column 0 is filled.
        /// Nothing is stored before the loop ends, so a failing cell conversion stops the read
        /// partway.
        /// </summary>
        private void ReadVExcel(XlsxCreator xlsx)
        {
            // Divisor applied to column 67, so a cell of 1500 is stored as 1.5.
            int wType = 1000;
            int row = 0;
            // Ends at the first row where columns 0, 4 and 5 are all blank, so a fully blank row
            // acts as the end-of-data marker even if rows below it hold data.
            while (true)
            {
                string modelNumber = GetCellValue(xlsx, 0, row);
                string uidStr = GetCellValue(xlsx, 4, row);
                string roomName = GetCellValue(xlsx, 5, row);
                string targetRoom1 = GetCellValue(xlsx, 8, row);
                string targetRoom2 = GetCellValue(xlsx, 9, row);
                string targetRoom3 = GetCellValue(xlsx, 10, row);
                if (string.IsNullOrWhiteSpace(modelNumber) && string.IsNullOrWhiteSpace(uidStr) && string.IsNullOrWhiteSpace(roomName))
                {
                    break;
                }

                // A row that has a room or UID but no value in column 0 is skipped rather than
                // ending the read.
                if (string.IsNullOrWhiteSpace(modelNumber))
                {
                    row++;
                    continue;
                }

                // Strips one pair of enclosing parentheses, so "(Office)" becomes "Office"; a
                // value with only one of the two parentheses is kept as it is.
                if(roomName.StartsWith("(") && roomName.EndsWith(")"))
                    roomName = roomName.Substring(1, roomName.Length - 2);

                Guid roomUid = ConvertUtilities.ToGuid(uidStr);
                // Joins the three target-room cells with underscores, so "A", "B" and "C" give
                // "A_B_C"; blank cells still leave their separators, as in "A__".
                string targetRoomUid = $"{targetRoom1}_{targetRoom2}_{targetRoom3}";
                string isDifferentSize = GetCellValue(xlsx, 89, row);
                // Win2kName is stored only when column 89 has any non-blank text, otherwise null.
                string systemAppMethodTypeStr = string.IsNullOrWhiteSpace(isDifferentSize) ? null : Win2kName;

                decimal? insertAddFan = GetCellValueNDecimal(xlsx, 67, row);
                // Only applied when the cell held a number; a blank cell stays null rather than
                // becoming 0.
                if (insertAddFan != null)
                    insertAddFan = insertAddFan / wType;

                bool existsSupplyAir = false;
                bool existsExhaustAir = false;
                VClassificationKeys classifyKey;
                // Column 12 text picks the classification and which air directions are read below;
                // any unlisted text gives None with both flags false, so no model values are read
                // for that row.
                switch (GetCellValue(xlsx, 12, row))
                {
                    case "給気":
                        classifyKey = VClassificationKeys.給気;
                        existsSupplyAir = true;
                        break;
                    case "排気":
                        classifyKey = VClassificationKeys.排気;
                        existsExhaustAir = true;
                        break;
                    case "給排気":
                        classifyKey = VClassificationKeys.給排気;
                        existsSupplyAir = true;
                        existsExhaustAir = true;
                        break;
                    case "給排同時":
                        classifyKey = VClassificationKeys.同時給排;
                        existsSupplyAir = true;
                        existsExhaustAir = true;
                        break;
                    default:
                        classifyKey = VClassificationKeys.None;
                        break;
                }

                string convTargetRoom1 = GetConvName(targetRoom1);
                string convTargetRoom2 = GetConvName(targetRoom2);
                string convTargetRoom3 = GetConvName(targetRoom3);

                // Looks up the converted target-room names as a three-part key; when there is no
                // entry, the fix keys stay null and category and seType stay 0.
                var key = new Tuple<string, string, string>(convTargetRoom1, convTargetRoom2, convTargetRoom3);
                string fixKey1 = null;
                string fixKey2 = null;
                string fixKey3 = null;
                EqDataConstants.AcIndoorLocationTypes seType = 0;
                EqDataConstants.EqCategoryCodes category = 0;
                if (VInfoList.ContainsKey(key))
                {
                    var list = VInfoList[key];
                    // The list entry is positional: items 0 to 2 are the fixed room names, item 3
                    // the category and item 4 the location type.
                    fixKey1 = ConvertUtilities.ConvertToString(list[0]);
                    fixKey2 = ConvertUtilities.ConvertToString(list[1]);
                    fixKey3 = ConvertUtilities.ConvertToString(list[2]);
                    category = (EqDataConstants.EqCategoryCodes)list[3];
                    seType = (EqDataConstants.AcIndoorLocationTypes)list[4];
                }

                // Derives a category from the classification only when the lookup gave none or
                // stored 0; a None classification still leaves category at 0.
                if (category == 0)
                {
                    switch (classifyKey)
                    {
                        case VClassificationKeys.給気:
                            category = EqDataConstants.EqCategoryCodes.Multipurpose;
                            break;
                        case VClassificationKeys.排気:
                            category = EqDataConstants.EqCategoryCodes.Ventilation;
                            break;
                        case VClassificationKeys.給排気:
                        case VClassificationKeys.同時給排:
                            category = EqDataConstants.EqCategoryCodes.AirConditioner;
                            break;
                    }
                }

                string type = null;
                decimal? standardModelSupply = null;
                decimal? standardModelExhaust = null;
                decimal? demandFactorSupply = null;
                decimal? demandFactorExhaust = null;
                decimal? fixSupplyOnceAirAmount = null;
                decimal? fixExhaustOnceAirAmount = null;
                decimal? fixChilledWater = null;
                decimal? fixHeatWater = null;
                decimal? fixHotWater = null;
                // Model values are read only when at least one air direction is set, so a None row
                // keeps every value below null.
                if (existsSupplyAir | existsExhaustAir)
                {
                    decimal? modelSupplyValueIndex = null;
                    decimal? modelExhaustValueIndex = null;
                    if (existsSupplyAir)
                    {
                        // Supply uses columns 36, 38, 39 and 40 and exhaust uses 30, 32, 33 and
                        // 34; GetValueAndValueIndex returns the value and reports the chosen index
                        // through its out parameter.
                        standardModelSupply = GetValueAndValueIndex(out modelSupplyValueIndex, GetCellValueNDecimal(xlsx, 36, row), GetCellValueNDecimal(xlsx, 38, row), GetCellValueNDecimal(xlsx, 39, row), GetCellValueNDecimal(xlsx, 40, row));
                    }

                    if (existsExhaustAir)
                    {
                        standardModelExhaust = GetValueAndValueIndex(out modelExhaustValueIndex, GetCellValueNDecimal(xlsx, 30, row), GetCellValueNDecimal(xlsx, 32, row), GetCellValueNDecimal(xlsx, 33, row), GetCellValueNDecimal(xlsx, 34, row));
                    }

                    //給気のみの場合は、給気のValueIndex
                    decimal? modelValueIndex = modelExhaustValueIndex;
                    // In every other case the exhaust index is used, including supply-and-exhaust
                    // rows, where the supply index is ignored.
                    if (existsSupplyAir && !existsExhaustAir)
                    {
                        modelValueIndex = modelSupplyValueIndex;
                    }

                    if (modelValueIndex != null)
                    {
                        // The index selects one of four column sets: 0, 1, 2 or 3. Any other index
                        // leaves type and all fixed values null.
                        int valueIndex = (int)modelValueIndex;
                        switch (valueIndex)
                        {
                            case 0:
                                type = "定格";
                                // The exhaust once-air amount comes from the 54 to 58 block when
                                // the row has exhaust, and from the 60 to 64 block when it is
                                // supply only.
                                if (existsExhaustAir)
                                    fixExhaustOnceAirAmount = GetCellValueNDecimal(xlsx, 54, row);
                                else
                                    fixExhaustOnceAirAmount = GetCellValueNDecimal(xlsx, 60, row);

                                if (existsSupplyAir)
                                    demandFactorSupply = GetCellValueNDecimal(xlsx, 24, row);

                                if (existsExhaustAir)
                                    demandFactorExhaust = GetCellValueNDecimal(xlsx, 18, row);

                                // Chilled water, heat water, hot water and supply once-air amount
                                // are read for every classification, not only when the matching
                                // air direction is set.
                                fixChilledWater = GetCellValueNDecimal(xlsx, 48, row);
                                fixHeatWater = GetCellValueNDecimal(xlsx, 73, row);
                                fixHotWater = GetCellValueNDecimal(xlsx, 78, row);
                                fixSupplyOnceAirAmount = GetCellValueNDecimal(xlsx, 83, row);
                                break;
                            case 1:
                                type = "強";
                                if (existsExhaustAir)
                                    fixExhaustOnceAirAmount = GetCellValueNDecimal(xlsx, 56, row);
                                else
                                    fixExhaustOnceAirAmount = GetCellValueNDecimal(xlsx, 62, row);

                                if (existsSupplyAir)
                                    demandFactorSupply = GetCellValueNDecimal(xlsx, 26, row);

                                if (existsExhaustAir)
                                    demandFactorExhaust = GetCellValueNDecimal(xlsx, 20, row);

                                fixChilledWater = GetCellValueNDecimal(xlsx, 50, row);
                                fixHeatWater = GetCellValueNDecimal(xlsx, 75, row);
                                fixHotWater = GetCellValueNDecimal(xlsx, 80, row);
                                fixSupplyOnceAirAmount = GetCellValueNDecimal(xlsx, 85, row);
                                break;
                            case 2:
                                type = "中";
                                if (existsExhaustAir)
                                    fixExhaustOnceAirAmount = GetCellValueNDecimal(xlsx, 57, row);
                                else
                                    fixExhaustOnceAirAmount = GetCellValueNDecimal(xlsx, 63, row);

                                if (existsSupplyAir)
                                    demandFactorSupply = GetCellValueNDecimal(xlsx, 27, row);

                                if (existsExhaustAir)
                                    demandFactorExhaust = GetCellValueNDecimal(xlsx, 21, row);

                                fixChilledWater = GetCellValueNDecimal(xlsx, 51, row);
                                // Case 2 gets these three values from GetValue, which receives the
                                // cells that cases 0, 1 and 3 read (for example 73, 75 and 76 for
                                // heat water), instead of a column of its own.
                                fixHeatWater = GetValue(GetCellValueNDecimal(xlsx, 73, row), GetCellValueNDecimal(xlsx, 75, row), GetCellValueNDecimal(xlsx, 76, row));
                                fixHotWater = GetValue(GetCellValueNDecimal(xlsx, 78, row), GetCellValueNDecimal(xlsx, 80, row), GetCellValueNDecimal(xlsx, 81, row));
                                fixSupplyOnceAirAmount = GetValue(GetCellValueNDecimal(xlsx, 83, row), GetCellValueNDecimal(xlsx, 85, row), GetCellValueNDecimal(xlsx, 86, row));
                                break;
                            case 3:
                                type = "弱";
                                if (existsExhaustAir)
                                    fixExhaustOnceAirAmount = GetCellValueNDecimal(xlsx, 58, row);
                                else
                                    fixExhaustOnceAirAmount = GetCellValueNDecimal(xlsx, 64, row);

                                if (existsSupplyAir)
                                    demandFactorSupply = GetCellValueNDecimal(xlsx, 28, row);

                                if (existsExhaustAir)
                                    demandFactorExhaust = GetCellValueNDecimal(xlsx, 22, row);

                                fixChilledWater = GetCellValueNDecimal(xlsx, 52, row);
                                fixHeatWater = GetCellValueNDecimal(xlsx, 76, row);
                                fixHotWater = GetCellValueNDecimal(xlsx, 81, row);
                                fixSupplyOnceAirAmount = GetCellValueNDecimal(xlsx, 86, row);
                                break;
                        }
                    }
                }

                // Keys are fixed positions that the later passes rely on: 0 for matching by
                // number, 10 as the presence check, 215 as the classification, and 300 and 302 as
                // room IDs. Keys 46 and 47 hold the same value, as do keys 51 and 52.
                IDictionary<int, object> vImportData = new Dictionary<int, object>
                {
                    {0, modelNumber},
                    {1, GetCellValue(xlsx, 1, row)},
                    {2, GetCellValue(xlsx, 3, row)},
                    {3, $"{targetRoom2} {targetRoom3}"},
                    {10, roomName},
                    {11, GetCellValue(xlsx, 16, row)},
                    {12, GetCellValue(xlsx, 17, row)},
                    {20, null}, //ModelInfoから検索してセット
                    {21, null},
                    {22, null},
                    {23, null},
                    {24, null},
                    {25, null},
                    {26, null},
                    {27, null},
                    {28, null},
                    {29, null},
                    {30, null},
                    {31, null},
                    {40, GetCellValue(xlsx, 14, row)},
                    {41, type},
                    {42, standardModelSupply},
                    {43, standardModelExhaust},
                    {44, demandFactorSupply},
                    {45, demandFactorExhaust},
                    {46, insertAddFan},
                    {47, insertAddFan},
                    {48, fixChilledWater},
                    {49, fixHeatWater},
                    {50, fixHotWater},
                    {51, fixSupplyOnceAirAmount},
                    {52, fixSupplyOnceAirAmount},
                    {53, null},
                    {54, null},
                    {55, fixExhaustOnceAirAmount},
                    {56, GetCellValue(xlsx, 15, row)},
                    {70, GetCellValue(xlsx, 88, row)}, //SystemName
                    {71, null}, //予約
                    {72, GetCellValue(xlsx, 68, row)},
                    {73, GetCellValue(xlsx, 69, row)},
                    {74, GetCellValue(xlsx, 70, row)},
                    {75, GetCellValue(xlsx, 71, row)},
                    {76, systemAppMethodTypeStr},
                    {77, isDifferentSize},

                    { 200 , GetCellValue(xlsx, 7, row)},//設置階
                    { 201 , GetCellValue(xlsx, 6, row)},//FloorName
                    { 202 , targetRoom1},
                    { 203 , targetRoom2},
                    { 204 , targetRoom3},
                    { 205 , targetRoom1},//照合用
                    { 206 , targetRoom2},//照合用
                    { 207 , targetRoom3},//照合用
                    { 208 , category},
                    { 209 , seType},
                    { 210 , null},
                    { 211 , targetRoomUid},//照合用
                    { 212 , fixKey1},//固定値室名称1
                    { 213 , fixKey2},//固定値室名称2
                    { 214 , fixKey3},//固定値室名称3
                    { 215 , classifyKey},

                    { 300, roomUid},//この行データのRoomID
                    { 301, GetCellValue(xlsx, 2, row)},//参照番号
                    { 302, Guid.Empty},//DBより取得したRoomID
                    { 303, null},//DBより取得した機器情報1
                    { 304, null},//DBより取得した機器情報2
                    { 305, null},//DBより取得した機器情報3
                    { 306, false},//付け込み除外
                    { 307, null},//機器情報リスト(接続場所)
                    { 308, new List<Guid>()},//機器エリアUIDs
                };

                vImportList.Add(vImportData);
                // Advances after a stored row; the skip branch above advances on its own, so no
                // row is read twice.
                row++;
            }
        }

        /// <summary>
        /// The order matters. SetDuctBaseRoom fills key 302, which the final filter needs, and it
        /// may clear key 10 on rows whose data it moved, which removes those rows from both filters
        /// here.
        /// </summary>
        private void ReadVAfterProc()
        {
            //部屋同士の紐付け
            SetDuctBaseRoom();


            // Only rows with a key 10 value and a non-empty row room ID at key 300 are passed to
            // ConvertVData.
            var vList = vImportList.Where(list =>
                    list.Any(item => item.Key == 10 && !IsNull(item.Value)) &&
                    list.Any(item => item.Key == 300 && !IsEmpty(item.Value)))
                .ToList();

            foreach (var importData in vList)
            {
                ConvertVData(importData);
            }

            //既存設定された機種を置き換えた時に、入力済みの値を比較のために保持する
            vList = vImportList.Where(list =>
                    list.Any(item => item.Key == 10 && !IsNull(item.Value)) &&
                    list.Any(item => item.Key == 302 && !IsEmpty(item.Value)))
                .ToList();

            // Runs after ConvertVData, so the clones are taken with the copied key 10 and key 215
            // values already in place.
            foreach (var vGrep in vList)
            {
                SetVExistData(vGrep);
            }
        }

        /// <summary>
        /// Sets key 302 on the rows whose own room at key 300 has a project system with the same
        /// number at key 0. Numbers seen once and numbers shared by several rows are handled
        /// separately.
        /// </summary>
        private void SetDuctBaseRoom()
        {
            // Groups every row's key 0 value, so a group's count is the number of rows that share
            // that number.
            var excelDgItems = vImportList.SelectMany(list => list.Where(item => item.Key == 0)
                    .Select(item => item.Value))
                .GroupBy(item => item);

            var uniqueNumbers = excelDgItems.Where(item => item.Count() == 1).ToList();
            foreach (object number in uniqueNumbers.Select(item => item.Key))
            {
                //行を取得
                var applianceNumber = ConvertUtilities.ConvertToString(number);
                // A unique number has exactly one row, so this lookup finds that row.
                var vGrep = vImportList.FirstOrDefault(list => list.Any(item => item.Key == 0 && IsMatch(item.Value, applianceNumber)));
                var roomId = ObjectToGuid(vGrep[300]);
                // Key 302 is set only when a system has both this row's room and this number;
                // since the match is on equal room IDs, key 302 ends up equal to key 300.
                var grepVInfo = project.VContainer.Systems.FirstOrDefault(item => item.TargetRoomUid == roomId && item.AppNumber == applianceNumber);
                if (grepVInfo != null)
                    vGrep[302] = grepVInfo.TargetRoomUid;
            }

            var duplicateNumbers = excelDgItems.Where(item => item.Count() > 1).ToList();
            foreach (object number in duplicateNumbers.Select(item => item.Key))
            {
                //行を取得
                var applianceNumber = ConvertUtilities.ConvertToString(number);
                var vGrepList = vImportList.Where(list => list.Any(item => item.Key == 0 && IsMatch(item.Value, applianceNumber)));
                if (vGrepList.Any())
                {
                    // The first row in the group with a key 10 value is the row whose data may be
                    // moved later.
                    var updateTarget = vGrepList.FirstOrDefault(list =>
                        list.Any(item => item.Key == 10 && !IsNull(item.Value)));
                    VSystem vSystem = null;
                    // Stops at the first row whose room has a matching system, so at most one row
                    // per group gets key 302. If no row matches, vSystem is left null.
                    foreach (var vGrep in vGrepList)
                    {
                        var roomId = ObjectToGuid(vGrep[300]);
                        vSystem = project.VContainer.Systems.FirstOrDefault(item =>
                            item.TargetRoomUid == roomId && item.AppNumber == applianceNumber);
                        if (vSystem != null)
                        {
                            vGrep[302] = vSystem.TargetRoomUid;
                            break;
                        }
                    }

                    // When the row holding data is not the row matched to the system, the data is
                    // moved over. For example, row A (room R1, data) and row B (room R2) share a
                    // number, and only R2 has a system: B gets 302 = R2, and then A's values move
                    // to B.
                    if (updateTarget != null && vSystem != null)
                    {
                        string importDataRoomUidStr = ConvertUtilities.ConvertToString(updateTarget[300]);
                        string targetRoomUIDStr = ConvertUtilities.ConvertToString(vSystem.TargetRoomUid);
                        // Compares the two room IDs as strings; blank strings on either side skip
                        // the move.
                        if (!string.IsNullOrWhiteSpace(importDataRoomUidStr) && !string.IsNullOrWhiteSpace(targetRoomUIDStr) && importDataRoomUidStr != targetRoomUIDStr)
                        {
                            // Finds the group row whose key 300 equals the system's room, which is
                            // the row given key 302 above.
                            var reUpdateTarget = vGrepList.FirstOrDefault(list => list.Any(item => item.Key == 300 && IsMatch(item.Value, targetRoomUIDStr)));
                            if (reUpdateTarget != null)
                            {
                                // Moves keys 10 to 214 and sets them to null on the source row,
                                // which drops that row from the filters in ReadVAfterProc. Key 215
                                // and the 300 keys stay where they are.
                                for (int keyIndex = 10; keyIndex <= 214; keyIndex++)
                                {
                                    if (reUpdateTarget.ContainsKey(keyIndex))
                                    {
                                        reUpdateTarget[keyIndex] = updateTarget[keyIndex];
                                        updateTarget[keyIndex] = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the given row's keys 10 to 215 onto the first row with the same key 0 number
        /// whose room has a project system with that number.
        /// </summary>
        private void ConvertVData(IDictionary<int, object> vImportData)
        {
            string applianceNumber = ConvertUtilities.ConvertToString(vImportData[0]);
            // The query is re-run on each call, so it also sees values written by earlier calls.
            // When several rows share a number, each processed row overwrites the same target, so
            // later rows replace what earlier ones wrote.
            var vGrepList = vImportList.Where(list => list.Any(item => item.Key == 0 && IsMatch(item.Value, applianceNumber)));
            foreach (var vGrep in vGrepList)
            {
                var roomId = ObjectToGuid(vGrep[300]);
                // When the given row is itself the first match, the copy writes each value onto
                // itself and changes nothing.
                if (project.VContainer.Systems.Any(item => item.AppNumber == applianceNumber && item.TargetRoomUid == roomId))
                {
                    // The copy stops at 215, so the room IDs at 300 and 302 and the working fields
                    // above them are never overwritten.
                    for (int header = 10; header <= 215; header++)
                    {
                        if (vImportData.ContainsKey(header))
                        {
                            vGrep[header] = vImportData[header];
                        }
                    }

                    // Stops after the first matching row, so at most one row receives the copy.
                    break;
                }
            }
        }

        /// <summary>
        /// Stores deep clones of the existing appliance spec, info and selection info in keys 303
        /// to 305. This happens only when the system, its design-room link, the classification and
        /// the appliance info are all found.
        /// </summary>
        private void SetVExistData(IDictionary<int, object> vImportData)
        {
            string applianceNumber = ConvertUtilities.ConvertToString(vImportData[0]);
            Guid targetRoomUid = ObjectToGuid(vImportData[302]);
            string modelNumber = ConvertUtilities.ConvertToString(vImportData[10]);
            // Unboxing cast: key 215 must hold a VClassificationKeys value, which ReadVExcel
            // always stores and ConvertVData carries over.
            VClassificationKeys classifyKey = (VClassificationKeys)vImportData[215];
            #region VSystem

            var vSystem = project.VContainer.Systems.FirstOrDefault(item =>
                item.TargetRoomUid == targetRoomUid && item.AppNumber == applianceNumber);
            if (vSystem != null)
            {
                // Requires a design room that links this room to this system; without one, nothing
                // is cloned.
                var vDesignRooms = project.VContainer.DesignRooms.Any(item => item.RoomUid == targetRoomUid && item.VSystemUid == vSystem.Uid);
                if (vDesignRooms)
                {
                    if (IsMatchClassification(modelNumber, classifyKey, vSystem.AirSectionType))
                    {
                        var appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(item => item.VSystemUid == vSystem.Uid);
                        if (appInfo != null)
                        {
                            // All three clones are taken between PauseRecord and ResumeRecord.
                            Project.PauseRecord();
                            var cloneSpec = appInfo.Spec.DeepClone<ApplianceSpec>();
                            var cloneInfo = appInfo.DeepClone<ApplianceInfo>();
                            var cloneSelectionInfo = appInfo.SelectionInfo.DeepClone<ApplianceSelectionInfo>();
                            Project.ResumeRecord();

                            // The clones are separate copies, so later changes to the project's
                            // appliance do not change these stored values.
                            vImportData[303] = cloneSpec;
                            vImportData[304] = cloneInfo;
                            vImportData[305] = cloneSelectionInfo;
                        }
                    }
                }
            }
            #endregion VSystem
        }

        /// <summary>
        /// Reports whether a row's classification fits a system's air section type, with the model
        /// number acting as an override through NoSelectModel.
        /// </summary>
        private bool IsMatchClassification(
            string modelNumber,
            VClassificationKeys classification,
            ModelConstants.VSystemAirSectionTypes airSelectionType)
        {
            switch (airSelectionType)
            {
                // A supply system accepts every classification except exhaust, including None. For
                // example, a supply system with an exhaust row falls through to the NoSelectModel
                // check.
                case ModelConstants.VSystemAirSectionTypes.給気:
                    if (classification != VClassificationKeys.排気)
                        return true;
                    break;
                // An exhaust system accepts every classification except supply.
                case ModelConstants.VSystemAirSectionTypes.排気:
                    if (classification != VClassificationKeys.給気)
                        return true;
                    break;
                // A supply-and-exhaust system accepts every classification.
                case ModelConstants.VSystemAirSectionTypes.給排気:
                    return true;
            }

            // Reached on a mismatch or an unlisted section type; the row still matches if its
            // model number is in NoSelectModel.
            if (NoSelectModel.Contains(modelNumber))
                return true;

            return false;
        }
    }
}
