/*
 * Post-processes the int-keyed row dictionaries in acImportList after an import, in four ordered
 * passes inside ReadAcAfterProc, and supplies helpers for reading workbook cells and combining
 * values. The passes do four things in turn. They merge keys 20 to 83 of rows with no room name
 * (key 10) into the named row of the same system (key 3), then remove such unnamed rows. Next they
 * copy outdoor-row data onto the indoor rows of that system. Last, for rows whose key 310 is
 * false, they store deep clones of matching project appliance data under keys 302 to 307. Pass two
 * deletes rows of the kind pass one reads from, so the two cannot be swapped.
 */
using ExcelCreator6;
using Belnedex.CommonEntity;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Import
{
    /// <summary>
    /// メルビム概要インポートクラス
    /// </summary>
    public partial class MelbimSummaryImport
    {
        /// <summary>
        /// 設備機器選定PJT取込後処理
        /// </summary>
        private void ReadAcAfterProc()
        {
            #region ①取り込まれた室内機の室情報を確認し、系統情報、ゾーン情報、改質機情報、冷凍機情報備考を対象の室内機に設定する (2023/02/21 確認済み)

            // 完全一致する室 かつ インポートされていない機器かつ室の情報が入っている機器
            var importRoomList = this.acImportList.Where(
                list => list.Any(item => item.Key == 200 && this.IsEmpty(item.Value))
                    && list.Any(item => item.Key == 10 && !this.IsEmpty(item.Value)));
            // Each target row has an empty key 200 and a non-empty key 10. It gathers from every
            // row in the same system that has an empty key 200 and a null key 10. The query is
            // lazy, but only values inside rows change here, never acImportList itself.
            foreach (var iprInfo in importRoomList)
            {
                var sysNumber = iprInfo[3].ConvertToString();

                // 同じ系統の機器リスト
                var sameSys = this.acImportList.Where(
                    list => list.Any(item => item.Key == 3 && this.IsMatch(item.Value, sysNumber))
                    && list.Any(item => item.Key == 200 && this.IsEmpty(item.Value))
                    && list.Any(item => item.Key == 10 && this.IsNull(item.Value))
                    );

                // 設定対象キー
                foreach (var sysEqu in sameSys)
                {
                    // Keys 20 through 83 are read by indexer on both rows, so each row is expected
                    // to carry them. A source value is appended after a plus sign: a target
                    // holding "A" and a source holding "B" ends as "A+B", and a second source "C"
                    // makes it "A+B+C".
                    for (int i = 20; i <= 83; i++)
                    {
                        // NULLじゃない
                        if (sysEqu[i] != null)
                        {
                            var targetStr = sysEqu[i].ConvertToString();
                            // A source value that IsNull reports as null leaves the target value
                            // unchanged.
                            if (!this.IsNull(targetStr))
                            {
                                iprInfo[i] = string.Format("{0}+{1}", iprInfo[i].ConvertToString(), targetStr);
                            }
                        }
                    }
                }
            }
            #endregion
            #region ②室情報クリア (2023/02/21 確認済み)
            // 完全一致する室 かつ インポートされていない機器かつ室の情報が入っている機器
            var exportRoomList = this.acImportList.Where(
                    list => list.Any(item => item.Key == 200 && this.IsEmpty(item.Value))
                        && list.Any(item => item.Key == 10 && this.IsNull(item.Value))
                    ).ToList();
            // The ToList snapshot lets rows be removed from acImportList inside the loop. An
            // unnamed row is dropped only if its system also has a row with an empty key 200 and a
            // non-null key 10. A system with no such row keeps its unnamed rows.
            foreach (var iprInfo in exportRoomList)
            {
                // 系統番号
                var sysNumber = iprInfo[3].ConvertToString();
                // 一致する情報がある場合は以下を実施
                if (this.acImportList.Any(
                                list => list.Any(item => item.Key == 3 && this.IsMatch(item.Value, sysNumber))
                             && list.Any(item => item.Key == 200 && this.IsEmpty(item.Value))
                             && list.Any(item => item.Key == 10 && !this.IsNull(item.Value))
                             ))
                {
                    this.acImportList.Remove(iprInfo);
                }
            }
            #endregion
            #region ③室外機指定されている場合、それにひもづく室内機は、型式を参考リストから書き換える (2023/02/21 確認済み)
            // For each outdoor row, key 300 becomes セット品 when its key 10 is blank and 室外機
            // otherwise. Every indoor row with the same key 3 then receives the outdoor row's keys
            // 10, 204 and 300. Key 1 of the outdoor row is replaced from one chosen indoor row.
            var outInfoList = this.acImportList.Where(
                    list => list.Any(item => item.Key == 301 && (AcClassificationKeys)item.Value == AcClassificationKeys.室外機)
                    );
            foreach (var outInfo in outInfoList)
            {
                // 系統番号
                var sysNumber = outInfo[3].ConvertToString();

                // 室名
                var RoomName = outInfo[10].ConvertToString();

                // 室外機情報
                outInfo[300] = string.IsNullOrWhiteSpace(RoomName) ? AcTypeKeys.セット品 : AcTypeKeys.室外機;

                // 一致する系統のリストを取得
                var sameSys = this.acImportList.Where(
                        list => list.Any(item => item.Key == 3 && this.IsMatch(item.Value, sysNumber))
                     && list.Any(item => item.Key == 301 && (AcClassificationKeys)item.Value == AcClassificationKeys.室内機)
                     );

                // ひも付く室内機情報がある場合
                if (sameSys.Any())
                {
                    // 設備の型式を取得
                    IDictionary<int, object> roomEquData = null;
                    // The project's rooms for this system come from joining systems to zones on
                    // SystemUid and zones to rooms on ZoneUid. The chosen indoor row is the first
                    // whose key 200 equals a room's Uid as a string, taken in room order.
                    var syste = this.project.AcContainer.Systems.Where(item => item.Number == sysNumber);
                    var zone = syste.Join(
                        this.project.AcContainer.Zones,
                        acSystem => acSystem.Uid,
                        acZone => acZone.SystemUid,
                        (acSystem, acZone) => acZone
                    );
                    var roomEqu = zone.Join(
                        this.project.AcContainer.Rooms,
                        acZone => acZone.Uid,
                        acRoom => acRoom.ZoneUid,
                        (acZone, acRoom) => acRoom
                    );
                    foreach (var equ in roomEqu)
                    {
                        // 室UID
                        var equUid = equ.Uid.ConvertToString();

                        // 設備データを特定する
                        roomEquData = sameSys.FirstOrDefault(
                                    list => list.Any(item => item.Key == 200 && this.IsMatch(item.Value ,equUid))
                                    );
                        // The loop stops at the first room that has a matching indoor row.
                        if (roomEquData != null)
                        {
                            break;
                        }
                    }
                    // ゾーン未割当の場合
                    if(roomEquData == null)
                    {
                        // 先頭要素を使用する
                        roomEquData = sameSys.FirstOrDefault();
                    }
                    if (roomEquData != null)
                    {
                        // 高級機器名称
                        outInfo[1] = roomEquData[1];
                    }                  
                
                    // 取得した設備の情報をセットにセットする
                    foreach(var equ in sameSys)
                    {
                        // These copies run after key 300 was set above, so all indoor rows share
                        // the outdoor row's room name and type. An indoor row therefore gets セット品
                        // whenever its outdoor row has no room name.
                        equ[10] = outInfo[10];
                        equ[204] = outInfo[204];
                        equ[300] = outInfo[300];
                    }                    
                }
            }
            #endregion
            #region ④確認  (2023/02/21 確認済み)
            // ペア指定あるが、室情報が一致しない機器
            var pairInfoList = this.acImportList.Where(
                    list => list.Any(item => item.Key == 310 && !(bool)item.Value)
                    ).ToList();
            // The snapshot matters because a row can be removed from acImportList inside this
            // loop. The casts of key 310 to bool and key 301 to AcClassificationKeys need those
            // keys to hold boxed values of those types.
            foreach (var pairInfo in pairInfoList)
            {
                // 機種追加指定されている場合
                var model = pairInfo[5].ConvertToString();
                var classIfi = (AcClassificationKeys)pairInfo[301];
                // A model listed in NoSelectModel takes the fuller path when its system exists.
                // Key 303 gets the system number, and the matching ApplianceInfo, its
                // SelectionInfo and its Spec are cloned into keys 305, 306 and 304. Other models
                // only get a Spec clone in key 304 plus the flag in key 302.
                if (NoSelectModel.Contains(model))
                {
                    // 系統番号
                    var sysNumber = pairInfo[3].ConvertToString();

                    // 対象の系統が存在する場合
                    if (this.project.AcContainer.Systems.Any(item => item.Number == sysNumber))
                    {
                        // 表示値の系統
                        pairInfo[303] = sysNumber;

                        var appInfo = this.project.ApplianceContainer.AppInfos.FirstOrDefault(item => item.Number == sysNumber);
                        // 対象の情報が存在する場合
                        if (appInfo != null)
                        {
                            // Every DeepClone group in this method sits between
                            // Project.PauseRecord and Project.ResumeRecord, and each pause is
                            // followed by its resume right after the clones.
                            Project.PauseRecord();

                            // 機器情報
                            var newAppInfo = appInfo.DeepClone<ApplianceInfo>();

                            // 性能選定情報
                            var newSelectionInfo = appInfo.SelectionInfo.DeepClone<ApplianceSelectionInfo>();

                            // 仕様PM情報
                            var newSpec = appInfo.Spec.DeepClone<ApplianceSpec>();

                            Project.ResumeRecord();

                            // 退避処理用に情報をセット
                            pairInfo[305] = newAppInfo;
                            pairInfo[306] = newSelectionInfo;
                            pairInfo[304] = newSpec;

                            // 室内機の場合、条件に当てはまるゾーンUIDの情報を退避用にセット
                            if (classIfi == AcClassificationKeys.室内機)
                            {
                                // 室UID
                                var zoneUid = ObjectToGuid(pairInfo[200]);
                                // The Guid from key 200 is looked up in Rooms, and that room's
                                // ZoneUid selects the ZoneApps entry. An empty Guid keeps the row
                                // but leaves key 307 unset.
                                if (zoneUid != Guid.Empty)
                                {
                                    var roomdata = project.AcContainer.Rooms.TryItem(zoneUid);
                                    // A row whose room is not found keeps the clones already
                                    // stored in keys 304 to 306 but gets no key 307.
                                    if (roomdata == null) continue;
                                    var zoneAppInfo = project.ApplianceContainer.ZoneApps.TryItem(roomdata.ZoneUid);
                                    // With no ZoneApps entry for the room's zone, the whole row is
                                    // removed, along with the clones just stored in it.
                                    if (zoneAppInfo == null)
                                    {
                                        //一致する室がない場合は、対象の情報を消す
                                        this.acImportList.Remove(pairInfo);
                                        continue;
                                    }

                                    // 設定機器
                                    var zoneAppList = new List<Dictionary<int, object>>();

                                    // ゾーンの室番号
                                    var roomNum = pairInfo[0].ConvertToString();

                                    // ゾーンをもとに付属品を検索
                                    var hitZoneAppInfo = zoneAppInfo.Infos.Where(
                                            item => item.IsAcAddedAppliance == false && item.ApplianceInfo.Number == roomNum
                                        );
                                    // Only zone entries with IsAcAddedAppliance false and an
                                    // ApplianceInfo.Number equal to key 0 are copied. Each becomes
                                    // a dictionary holding the info at 0, its SelectionInfo at 1
                                    // and its Spec at 2. With no match, key 307 still receives an
                                    // empty list.
                                    foreach (var hit in hitZoneAppInfo)
                                    {
                                        Project.PauseRecord();

                                        // 機器情報
                                        var hitAppInfo = hit.ApplianceInfo.DeepClone<ApplianceInfo>();

                                        // 性能選定情報
                                        var hitsSelectionInfo = hit.ApplianceInfo.SelectionInfo.DeepClone<ApplianceSelectionInfo>();

                                        // 仕様PM情報
                                        var hitSpec = hit.ApplianceInfo.Spec.DeepClone<ApplianceSpec>();

                                        Project.ResumeRecord();
                                        var dis = new Dictionary<int, object>
                                        {
                                            { 0 , hitAppInfo },
                                            { 1 , hitsSelectionInfo },
                                            { 2 , hitSpec },
                                        };
                                        zoneAppList.Add(dis);
                                    }
                                    // 退避用に情報をセット
                                    pairInfo[307] = zoneAppList;
                                }
                            }                       
                        }
                    }
                }
                else
                {
                    // Classifications other than these two cases leave the row untouched. Key 302
                    // is set to true only together with a Spec clone written to key 304.
                    switch (classIfi)
                    {
                        // 室外機の場合
                        case AcClassificationKeys.室外機:
                            {
                                // 系統番号
                                var sysNumber = pairInfo[3].ConvertToString();

                                // 対象の系統が存在する場合
                                if (this.project.AcContainer.Systems.Any(item => item.Number == sysNumber))
                                {
                                    // The AppInfos entry is chosen by Number equal to the system
                                    // number, the same lookup the NoSelectModel branch uses.
                                    var appData = this.project.ApplianceContainer.AppInfos.FirstOrDefault(item => item.Number == sysNumber);
                                    if (appData != null)
                                    {
                                        pairInfo[302] = true;
                                        Project.PauseRecord();
                                        var QTY = appData.Spec.DeepClone<ApplianceSpec>();
                                        Project.ResumeRecord();
                                        pairInfo[304] = QTY;
                                    }
                                }
                            }
                            break;
                        // 室内機の場合
                        case AcClassificationKeys.室内機:
                            {
                                // 室UID
                                var zoneUid = ObjectToGuid(pairInfo[200]);
                                var applyNumber = pairInfo[0].ConvertToString();
                                var roomHit = false;
                                // The room path goes from key 200 to the room, then to its zone's
                                // ZoneApps, then to the first info whose ApplianceInfo.Number
                                // equals key 0. Unlike the NoSelectModel branch,
                                // IsAcAddedAppliance is not filtered here.
                                if (zoneUid != Guid.Empty)
                                {
                                    var roomdata = project.AcContainer.Rooms.TryItem(zoneUid);
                                    if (roomdata != null)
                                    {
                                        var zoneAppInfo = project.ApplianceContainer.ZoneApps.TryItem(roomdata.ZoneUid);
                                        if (zoneAppInfo != null)
                                        {
                                            var hitzoneapp = zoneAppInfo.Infos.
                                                FirstOrDefault(item => item.ApplianceInfo.Number == applyNumber);
                                            if (hitzoneapp != null)
                                            {
                                                roomHit = true;
                                                pairInfo[302] = true;
                                                Project.PauseRecord();
                                                var QTY = hitzoneapp.ApplianceInfo.Spec.DeepClone<ApplianceSpec>();
                                                Project.ResumeRecord();
                                                pairInfo[304] = QTY;
                                            }
                                        }
                                    }
                                }
                                // This runs only when the room lookup above found nothing, so a
                                // match in any zone sets key 304. When several zones hold the same
                                // number, the last one wins.
                                if (!roomHit)
                                foreach (var appInfo in project.ApplianceContainer.ZoneApps)
                                {
                                    var hitzoneapp = appInfo.Infos.
                                                FirstOrDefault(item => item.ApplianceInfo.Number == applyNumber);
                                    if (hitzoneapp != null)
                                    {
                                        pairInfo[302] = true;
                                        Project.PauseRecord();
                                        var QTY = hitzoneapp.ApplianceInfo.Spec.DeepClone<ApplianceSpec>();
                                        Project.ResumeRecord();
                                        pairInfo[304] = QTY;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            #endregion
        }
        #region メソッド
        /// <summary>
        /// 指定された座標から文字列を取得する
        /// </summary>
        /// <param name="xlsx">インポートエクセル情報</param>
        /// <param name="col">対象列</param>
        /// <param name="row">対象行</param>
        /// <returns>対象座標の文字列</returns>
        private string GetCellValue(XlsxCreator xlsx, int col, int row)
        {
            // Reads the cell addressed by StartCell, col and row through XlsxCreator.Cell and
            // returns its Str text. Both other cell readers here go through this method.
            return xlsx.Cell(StartCell, col, row).Str;
        }

        /// <summary>
        /// 指定された座標をnull値のdecimalに変換する
        /// </summary>
        /// <param name="xlsx">インポートエクセル情報</param>
        /// <param name="col">対象列</param>
        /// <param name="row">対象行</param>
        /// <returns>null値対応したdecimal変換値</returns>
        private decimal? GetCellValueNDecimal(XlsxCreator xlsx, int col, int row)
        {
            // The text from GetCellValue is passed to ToNullableDecimal, so how blank or
            // non-numeric cells convert is decided by that extension.
            return this.GetCellValue(xlsx, col, row).ToNullableDecimal();
        }

        /// <summary>
        /// セルの値を分に変換する
        /// </summary>
        /// <param name="xlsx">インポートエクセル情報</param>
        /// <param name="col">対象列</param>
        /// <param name="row">対象行</param>
        /// <returns>null値対応した分（文字列）変換値</returns>
        private string GetCellValueHourToMinite(XlsxCreator xlsx, int col, int row)
        {
            var cellValue = this.GetCellValue(xlsx, col, row);
            // Blank or whitespace-only cells give null before any conversion takes place.
            if (string.IsNullOrWhiteSpace(cellValue)) return null;
            // The value is divided by 60 and rounded to one decimal, with midpoints going away
            // from zero. A cell of 90 gives 1.5, 100 gives 1.7 (from 1.666...), and 3 gives 0.05,
            // which rounds to 0.1.
            var min = cellValue.ToDecimal() / 60;

            // 四捨五入
            return (Math.Round(min, 1, MidpointRounding.AwayFromZero)).ToString();
        }

        /// <summary>
        /// nullチェックを行い、最初にNullではない値を返す (countをセットする場合)
        /// </summary>
        /// <param name="index">使用した要素番号</param>
        /// <param name="param">出力値群</param>
        /// <returns>最初にNullになっていない値</returns>
        private decimal? GetValueAndValueIndex(out decimal? index, params decimal?[] param)
        {
            decimal? value = null;
            index = null;
            // Scans left to right and stops at the first argument that has a value, and index is
            // its position as a decimal. For (null, 3, 5) it returns 3 with index 1. With no
            // arguments or only nulls, both value and index are null.
            for (int i = 0; i < param.Length; i++)
            {
                if (param[i].HasValue)
                {
                    value = param[i];
                    index = i;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// nullチェックを行い、最初にNullではない値を返す
        /// </summary>
        /// <param name="param">出力値群</param>
        /// <returns>最初にNullになっていない値</returns>
        private decimal? GetValue(params decimal?[] param)
        {
            decimal? value = null;
            // Same scan as GetValueAndValueIndex but without the index: (null, null, 7) gives 7,
            // and only nulls give null.
            for (int i = 0; i < param.Length; i++)
            {
                if (param[i].HasValue)
                {
                    value = param[i];
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// パラメータに1つでも値がNullや空文字でないものがあるかどうか
        /// </summary>
        /// <param name="param">文字列</param>
        /// <returns>Null or 空文字かどうか</returns>
        private bool IsParamHasValue(params string[] param)
        {
            // Whitespace-only strings count as empty, and an empty argument list returns false.
            for (int i = 0; i < param.Length; i++)
            {
                if (!string.IsNullOrWhiteSpace(param[i])) return true;
            }
            return false;
        }

        /// <summary>
        /// パラメータの値群を1つの文字列にスラッシュで結合する
        /// </summary>
        /// <param name="param">出力値群</param>
        /// <returns>スラッシュ区切りの文字列値</returns>
        private string GetStringJoinSlash(params string[] param)
        {
            string value = null;
            // Each non-blank argument is appended after a slash, so the string starts with a slash
            // that Substring(1) removes. For example, ("A", " ", "B") builds "/A", then "/A/B",
            // and returns "A/B". Blank entries are skipped rather than kept as empty slots, and if
            // none remain the result is null.
            for (int i = 0; i < param.Length; i++)
            {
                if (!string.IsNullOrWhiteSpace(param[i]))
                {
                    value = string.Format("{0}/{1}", value, param[i]);
                }
            }
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value.Substring(1);
            }
            return null;
        }
        #endregion
    }
}
