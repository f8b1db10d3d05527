/*
 * Imports summary table rows into the project's ventilation (V) and air-conditioning (AC) data.
 * ImportData clears the existing V systems and design rooms and rebuilds them from vImportList.
 * For AC, it merges integrated rooms in acImportList and then clears AC zones, systems and rooms.
 * Each row is a dictionary keyed by MelbimSummaryItems values and is rewritten in place as it is
 * processed, for example its classification, category code, integrated Uid lists and zone Uid.
 * Helper methods check the frequency and count values, and build deduplicated error lines that
 * GetOutputString joins with newlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using System.Text.RegularExpressions;
using static Belnedex.EqDataModel.EqDataConstants;

namespace Belnedex.Seacd.Import
{
    /// <summary>
    /// vs-baxの出力結果からのMel-Bimサマリを機器データベースにインポートする
    /// </summary>
    public partial class MelbimSummaryImport
    {
        /// <summary>
        /// インポート対象として支障がないチェック
        /// </summary>
        /// <param name="powerSupplyFrequency">周波数</param>
        /// <returns></returns>
        private bool CheckPowerSupplyFrequency(string powerSupplyFrequency)
        {
            // The text must equal the display name of a frequency key and must also agree with the
            // building frequency. A 50Hz row passes only when the building is set to 50Hz. Any
            // other combination, including an unrecognised string, falls through to the failure
            // message.
            if (powerSupplyFrequency == PowerSupplyFrequencyKeys.Value50Hz.DisplayName())
            {
                if (this.project.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value50Hz)
                {
                    return true;
                }
            }
            else if (powerSupplyFrequency == PowerSupplyFrequencyKeys.Value60Hz.DisplayName())
            {
                if (this.project.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value60Hz)
                {
                    return true;
                }
            }

            // A blank value is reported with the unspecified label; otherwise "Hz" is appended to
            // the raw text. OutputMessage is overwritten, so only the latest mismatch is kept.
            if (string.IsNullOrWhiteSpace(powerSupplyFrequency))
            {
                this.OutputMessage = string.Format(MessageMisMatchPowerSupplyFrequencys, "指定なし");
            }
            else
            {
                this.OutputMessage = string.Format(MessageMisMatchPowerSupplyFrequencys, powerSupplyFrequency + "Hz");
            }

            return false;
        }

        /// <summary>
        /// カウントのチェック
        /// </summary>
        /// <param name="count">カウント</param>
        /// <returns>結果</returns>
        private bool CheckCount(string count)
        {
            // Only the exact string "0" counts as zero. For example, null, "" and "  " fail, "0"
            // fails, and "00" and "0.0" pass.
            return !string.IsNullOrWhiteSpace(count) && count != "0";
        }

        /// <summary>
        /// メッセージリストのセット
        /// </summary>
        /// <param name="list">リスト</param>
        /// <param name="type">種類</param>
        /// <param name="importData">データ</param>
        /// <param name="addItemKey">追加する項目キー</param>
        private void SetErrorList(List<string> list, VAcTypes type, IDictionary<int, object> importData, params int[] addItemKey)
        {
            // roomStr stays null for any type other than V or AC, which leaves the room part of
            // the message empty.
            string roomStr = null;

            // Floor, room name and a third identifier are joined with "-". V rows use the duct
            // number and AC rows use the room number, so "1F", "Office" and "101" give
            // "1F-Office-101".
            switch (type)
            {
                case VAcTypes.V:
                    roomStr = string.Join("-", new string[] { ConvertUtilities.ConvertToString(importData[(int)MelbimSummaryItems.階]), ConvertUtilities.ConvertToString(importData[(int)MelbimSummaryItems.V室名称]), ConvertUtilities.ConvertToString(importData[(int)MelbimSummaryItems.Vダクト番号]) });
                    break;
                case VAcTypes.AC:
                    roomStr = string.Join("-", new string[] { ConvertUtilities.ConvertToString(importData[(int)MelbimSummaryItems.階]), ConvertUtilities.ConvertToString(importData[(int)MelbimSummaryItems.Ac室名称]), ConvertUtilities.ConvertToString(importData[(int)MelbimSummaryItems.Ac室番号]) });
                    break;
            }

            this.SetErrorList(list, roomStr, importData, addItemKey);
        }

        /// <summary>
        /// メッセージリストのセット
        /// </summary>
        /// <param name="list">リスト</param>
        /// <param name="roomStr">入力室</param>
        /// <param name="importData">データ</param>
        /// <param name="addItemKey">追加する項目キー</param>
        private void SetErrorList(List<string> list, string roomStr, IDictionary<int, object> importData, params int[] addItemKey)
        {
            var vStrList = new List<string>();

            // Each requested item is wrapped in brackets, in addItemKey order. Every key must
            // exist in importData because the indexer is used directly.
            foreach (int key in addItemKey)
            {
                vStrList.Add(string.Format("[{0}]", importData[key]));
            }

            var errMsgStrings = string.Join(" ", vStrList);

            // Items "A" and "B" with room "1F-Office-101" give "[A] [B] 1F-Office-101". A null
            // roomStr joins as empty and leaves a trailing space.
            var message = string.Join(" ", new string[] { errMsgStrings, roomStr });

            // An identical line is added only once, so repeated rows for the same room produce a
            // single message.
            if (!list.Contains(message))
            {
                list.Add(message);
            }
        }

        /// <summary>
        /// メッセージを改行で連結した文字列を取得
        /// </summary>
        /// <param name="list">リスト</param>
        /// <returns>文字列</returns>
        private string GetOutputString(List<string> list)
        {
            // An empty list gives an empty string.
            return string.Join("\n", list);
        }

        /// <summary>
        /// データインポート
        /// </summary>
        public ProcessResultKeys ImportData()
        {
            // Each section is cleared and rebuilt only when its list has rows, so an empty V list
            // leaves the existing V systems untouched.
            if (this.vImportList.Any())
            {
                this.ClearVAppliance();
                this.VImport();
            }

            if (this.acImportList.Any())
            {
                // IntegrateRoom must run before ClearAcAppliance. It looks up the current AC rooms
                // and zones to record each row's zone Uid, and ClearAcAppliance removes them.
                this.IntegrateRoom();
                this.ClearAcAppliance();
                this.AcImport();
            }

            // Success is reported unconditionally; no step here yields another result.
            this.OutputMessage = MessageComplete;

            return ProcessResultKeys.正常;
        }

        /// <summary>
        /// V機器情報のクリア
        /// </summary>
        private void ClearVAppliance()
        {
            // 機器表データのクリア
            foreach (VDesignRoom dRoom in this.project.VContainer.DesignRooms.ToList())
            {
                // The ToList copies let these loops remove items from the collections they
                // enumerate.
                this.project.VContainer.DesignRooms.Remove(dRoom);
            }

            foreach (VSystem v in this.project.VContainer.Systems.ToList())
            {
                // Only the first appliance info linked to each system is removed before the system
                // itself.
                var info = this.project.ApplianceContainer.AppInfos.FirstOrDefault(item => item.VSystemUid == v.Uid);

                if (info != null)
                {
                    this.project.ApplianceContainer.RemoveAppInfo(info.Uid);
                }

                VContainer.RemoveVSystem(this.project, v);
            }
        }

        /// <summary>
        /// 対象室の統合
        /// </summary>
        private void IntegrateRoom()
        {
            #region AC

            // The loop works over a copy because matching records are removed from acImportList
            // inside it. Records removed here are still visited later by this copy, so they also
            // receive a zone Uid.
            foreach (var acRecord in this.acImportList.ToList())
            {
                var acRoomName = ConvertUtilities.ConvertToString(acRecord[(int)MelbimSummaryItems.Ac室名称]);
                var acRoomNumber = ConvertUtilities.ConvertToString(acRecord[(int)MelbimSummaryItems.Ac室番号]);
                // A record absorbs others only when its room name contains IntegrateRoomName and
                // it has a room number of its own.
                if (acRoomName.Contains(IntegrateRoomName) && !string.IsNullOrWhiteSpace(acRoomNumber))
                {
                    var systemNumber = ConvertUtilities.ConvertToString(acRecord[(int)MelbimSummaryItems.Ac系統番号]);
                    // The records merged are those in the same system whose room number equals the
                    // parenthesised part of this name. For example, "Hall(203)" absorbs rows of
                    // its system whose room number is "(203)", brackets included.
                    var integrateRoomNumber = GetRoomNumberToIntegrateRoomNumber(acRoomName);
                    var targetRecordList = this.acImportList.Where(list => list.Any(item => item.Key == (int)MelbimSummaryItems.Ac系統番号 && ConvertUtilities.ConvertToString(item.Value) == systemNumber)
                                                                            && list.Any(item => item.Key == (int)MelbimSummaryItems.Ac室番号 && ConvertUtilities.ConvertToString(item.Value) == integrateRoomNumber)
                                                                            ).ToList();

                    var roomUidList = new List<Guid>();
                    foreach (var targetRecord in targetRecordList)
                    {
                        // Empty room Uids are left out of the list, but their records are still
                        // removed from the import list.
                        var roomUid = this.ObjectToGuid(targetRecord[(int)MelbimSummaryItems.Ac室Uid]);
                        if (roomUid != System.Guid.Empty)
                        {
                            roomUidList.Add(roomUid);
                        }
                        this.acImportList.Remove(targetRecord);

                    }
                    // With no matching records, the integrating record gets an empty list.
                    acRecord[(int)MelbimSummaryItems.Ac統合Uidリスト] = roomUidList;
                    // When the record is flagged for design-drawing air volume, the same Uid list
                    // is also stored on the first V row whose Ac室Uid matches this room Uid,
                    // compared as strings.
                    var isDesignationSize = (bool)acRecord[(int)MelbimSummaryItems.Ac設計図面風量指定対象室フラグ];
                    if (isDesignationSize)
                    {
                        var roomUid = ConvertUtilities.ConvertToString(acRecord[(int)MelbimSummaryItems.Ac室Uid]);
                        var vRecord = this.vImportList.FirstOrDefault(list => list.Any(item => item.Key == (int)MelbimSummaryItems.Ac室Uid && ConvertUtilities.ConvertToString(item.Value) == roomUid));
                        if (vRecord != null)
                        {
                            vRecord[(int)MelbimSummaryItems.AC統合Uidリスト] = roomUidList;
                        }
                    }
                }
                // Every record, integrated or not, gets the Uid of the zone whose number equals
                // its room's number, when both the room and the zone exist.
                var targetRoom = project.AcContainer.Rooms.FirstOrDefault(r => r.Uid == ObjectToGuid(acRecord[(int)MelbimSummaryItems.Ac室Uid]));
                if (targetRoom != null)
                {
                    var newZone = this.project.AcContainer.Zones.FirstOrDefault(z => z.Number == targetRoom.Number);
                    if (newZone != null)
                    {
                        acRecord[(int)MelbimSummaryItems.Ac可視化試用図面用ゾーンUid] = newZone.Uid;
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// 統合室の部屋No.への変換
        /// </summary>
        /// <param name="input">入力データ</param>
        /// <returns>部屋No.</returns>
        public string GetRoomNumberToIntegrateRoomNumber(object input)
        {
            // Returns the first ASCII-parenthesised segment with its brackets. "Hall(203)" gives
            // "(203)" and "A(1)B(2)" gives "(1)". Null input, or text without a closed pair, gives
            // an empty string. Full-width parentheses are not matched.
            if (input == null)
            {
                return string.Empty;
            }

            var pattern = @"\([^)]*\)";
            var result = Regex.Match(input.ToString(), pattern);
            if (!result.Success)
            {
                return string.Empty;
            }

            return result.Value;

        }

        /// <summary>
        /// AC機器情報のクリア
        /// </summary>
        private void ClearAcAppliance()
        {
            // 機器表データのクリア
            foreach (ZoneAppliance zoneAppliance in this.project.ApplianceContainer.ZoneApps.ToList())
            {
                // Each zone info is detached from the zone, and its appliance info is removed from
                // the container.
                foreach (ZoneApplianceInfo info in zoneAppliance.Infos.ToList())
                {
                    zoneAppliance.Infos.Remove(info);
                    this.project.ApplianceContainer.RemoveAppInfo(info.ApplianceInfo.Uid);
                }

                if (zoneAppliance.System != null)
                {
                    var infoUids = zoneAppliance.System.OutdoorApplianceInfoUids;

                    // Walking from the end keeps i in range while Remove shrinks the list, so
                    // every outdoor info Uid is removed.
                    for (int i = infoUids.Count() - 1; i >= 0; i--)
                    {
                        var uid = infoUids[i];
                        infoUids.Remove(uid);
                        this.project.ApplianceContainer.RemoveAppInfo(uid);
                    }

                    // SystemUid must have a value whenever System is set, because that value keys
                    // both the load entry and the system entry.
                    this.project.AcContainer.SystemLoads.Remove(zoneAppliance.SystemUid.Value);
                    this.project.AcContainer.Systems.Remove(zoneAppliance.SystemUid.Value);
                }

                this.project.ApplianceContainer.ZoneApps.Remove(zoneAppliance);
                // The zone is removed under the zone appliance's own Uid, so the two share one
                // key.
                this.project.AcContainer.Zones.Remove(zoneAppliance.Uid);
            }

            foreach (AcRoom aRoom in this.project.AcContainer.Rooms.ToList())
            {
                this.project.AcContainer.Rooms.Remove(aRoom);
            }

            this.project.Update();
        }

        /// <summary>
        /// V機器表のインポート
        /// </summary>
        private void VImport()
        {

            // 給排気判定
            var targetImportItems = this.vImportList.Where(list => list.Any(item => item.Key == (int)MelbimSummaryItems.V機器型式名 && !this.IsNull(item.Value))
                                                       && list.Any(item => item.Key == (int)MelbimSummaryItems.V区分 && (VClassificationKeys)item.Value == VClassificationKeys.給排気));
            // Only rows that have a model name and the combined 給排気 classification are resolved
            // here. They are changed in place, so the second pass below reads the resolved
            // classification and category code.
            foreach (var item in targetImportItems)
            {
                var uid = ObjectToGuid(item[(int)MelbimSummaryItems.V室Uid]);
                if (uid != Guid.Empty)
                {
                    // Rows whose room Uid is empty, or not found in RoomContainer, keep 給排気.
                    var room = this.project.RoomContainer.Items.TryItem(uid);
                    if (room != null)
                    {
                        switch (room.Ventilation.VentilationType)
                        {
                            // In 一種 rooms the duct number decides: any "S" or "s" means supply.
                            // For example, "S-2" becomes 給気/給気口 and "E-1" becomes 排気/排気口.
                            case ModelConstants.VentilationTypes.一種:
                                var no = ConvertUtilities.ConvertToString((item[(int)MelbimSummaryItems.Vダクト番号]));
                                if (no.IndexOf("S") > -1 || no.IndexOf("s") > -1)
                                {
                                    item[(int)MelbimSummaryItems.V区分] = VClassificationKeys.給気;
                                    item[(int)MelbimSummaryItems.V機器分類コード] = EqCategoryCodes.給気口;
                                }
                                else
                                {
                                    item[(int)MelbimSummaryItems.V区分] = VClassificationKeys.排気;
                                    item[(int)MelbimSummaryItems.V機器分類コード] = EqCategoryCodes.排気口;
                                }
                                break;
                            // 二種 rooms are always supply; every other ventilation type is treated
                            // as exhaust.
                            case ModelConstants.VentilationTypes.二種:
                                item[(int)MelbimSummaryItems.V区分] = VClassificationKeys.給気;
                                item[(int)MelbimSummaryItems.V機器分類コード] = EqCategoryCodes.給気口;
                                break;
                            default:
                                item[(int)MelbimSummaryItems.V区分] = VClassificationKeys.排気;
                                item[(int)MelbimSummaryItems.V機器分類コード] = EqCategoryCodes.排気口;
                                break;
                        }
                    }
                }
            }

            // Rooms are processed in Row order, which fixes the order in which systems and design
            // rooms are added.
            var sortedList = this.project.RoomContainer.Items.OrderBy(item => item.Row);
            foreach (var room in sortedList)
            {
                #region V

                // 室UIDに紐づくNoの機器
                var roomUid = ConvertUtilities.ConvertToString(room.Uid);
                var sortedImportItems = this.vImportList.Where(list => list.Any(item => item.Key == (int)MelbimSummaryItems.V室Uid && this.IsMatch(item.Value, roomUid)));
                foreach (var item in sortedImportItems)
                {

                    // ダクト番号
                    var appName = ConvertUtilities.ConvertToString(item[(int)MelbimSummaryItems.Vダクト番号]);
                    // 機器型式名
                    var appType = ConvertUtilities.ConvertToString(item[(int)MelbimSummaryItems.V機器型式名]);
                    // 1対多の判定
                    var importItem = item;
                    // A row without a model name shares equipment with another row of the same
                    // duct number. The first such row that has a model supplies the model, air
                    // volume and target room. If there is none, the row is skipped.
                    if (string.IsNullOrWhiteSpace(appType))
                    {
                        importItem = this.vImportList.FirstOrDefault(list => list.Any(item => item.Key == (int)MelbimSummaryItems.Vダクト番号 && this.IsMatch(item.Value, appName))
                                                                                        && list.Any(item => item.Key == (int)MelbimSummaryItems.V機器型式名 && !this.IsNull(item.Value)));
                        if (importItem == null)
                        {
                            continue;
                        }

                        appType = ConvertUtilities.ConvertToString(importItem[(int)MelbimSummaryItems.V機器型式名]);
                    }

                    // The category comes from the current row, while air volume and target room
                    // come from importItem; the two differ only for shared rows.
                    var category = (EqCategoryCodes)item[(int)MelbimSummaryItems.V機器分類コード];
                    var count = ConvertUtilities.ToDecimal(importItem[(int)MelbimSummaryItems.V系統風量]);
                    var targetRoomUid = this.ObjectToGuid(importItem[(int)MelbimSummaryItems.V連携対象室Uid]);
                    // 連携対象室Uidが存在しない場合は対象機器情報頁から同ダクト番号の連携対象室Uidを取得
                    if (targetRoomUid == Guid.Empty)
                    {
                        // With no target room Uid, the row links to a system keyed by the room of
                        // the first row with this duct number. NoSelectModel models are skipped
                        // here. The continue below means such rows never consult backupProject.
                        if (!NoSelectModel.Contains(appType))
                        {
                            var targetImportInfo = this.vImportList.FirstOrDefault(list => list.Any(item => item.Key == (int)MelbimSummaryItems.Vダクト番号 && this.IsMatch(item.Value, appName)));
                            if (targetImportInfo != null)
                            {
                                targetRoomUid = this.ObjectToGuid(targetImportInfo[(int)MelbimSummaryItems.V室Uid]);
                                // The lookup and a newly created system both use the room Uid from
                                // the first row for this duct number, so later rooms sharing the
                                // duct number find the same system.
                                var outputVSystem = this.project.VContainer.Systems.FirstOrDefault(item => item.TargetRoomUid == targetRoomUid && item.AppNumber == appName);
                                if (outputVSystem == null)
                                {
                                    outputVSystem = new VSystem()
                                    {
                                        AppNumber = appName,
                                        TargetRoomUid = targetRoomUid,
                                        Count = count,
                                    };

                                    this.SetVSystemAppType(outputVSystem, category);
                                    // IsSameApp is true when more than one row uses this duct
                                    // number, for example two rooms sharing "E-1".
                                    outputVSystem.IsSameApp = this.vImportList.Count(list => list.Any(item => item.Key == (int)MelbimSummaryItems.Vダクト番号 && this.IsMatch(item.Value, appName))) > 1;
                                    this.project.VContainer.Systems.Add(outputVSystem);

                                    // Appliance info is created and updated only for a new system;
                                    // later rooms with the same duct number only add a design
                                    // room.
                                    var outputAppInfo = this.SetApplianceInfo(importItem, outputVSystem);
                                    this.UpdateApplianceInfo(importItem, outputVSystem, outputAppInfo);
                                }

                                // Each room reaching this point gets its own design room linked to
                                // the system.
                                VDesignRoom.CreateDesignRoom(this.project, room.Uid, outputVSystem.Uid);

                            }
                        }

                        continue;
                    }

                    // 過去データの確認
                    var vSystem = this.backupProject.VContainer.Systems.
                                    FirstOrDefault(item => item.TargetRoomUid == targetRoomUid && item.AppNumber == appName);
                    // A system is restored from backupProject only when both its target room and
                    // its duct number match; otherwise this row adds nothing.
                    if (vSystem != null)
                    {
                        // The system is re-added only once. When several rooms share it, only the
                        // first restores its PQ curve and appliance info; later rooms only link to
                        // it.
                        if (!this.project.VContainer.Systems.Any(item => item.Uid == vSystem.Uid))
                        {
                            if (!NoSelectModel.Contains(appType))
                            {
                                this.SetVSystemAppType(vSystem, category);
                                vSystem.IsSameApp = this.vImportList.Count(list => list.Any(item => item.Key == (int)MelbimSummaryItems.Vダクト番号 && this.IsMatch(item.Value, appName))) > 1;
                            }

                            // Air volume from the current import always replaces the backup value,
                            // including for NoSelectModel models.
                            vSystem.Count = count;
                            this.project.VContainer.Systems.Add(vSystem);
                            // 対象系統に紐づいてた対象系統グラフのデータ
                            var data = this.backupProject.VContainer.PqCurves.FirstOrDefault(item => item.SystemUid == vSystem.Uid);
                            // The PQ curve that belonged to the system in the backup is carried
                            // over with it.
                            if (data != null)
                            {
                                this.project.VContainer.PqCurves.Add(data);
                            }

                            // Appliance info is set for every restored system, but it is updated
                            // from the row only for models outside NoSelectModel.
                            var appInfo = this.SetApplianceInfo(importItem, vSystem);
                            if (!NoSelectModel.Contains(appType))
                            {
                                this.UpdateApplianceInfo(importItem, vSystem, appInfo);
                            }
                        }

                        // 室系統ひも付け
                        var backupHaveDesignRoom = this.backupProject.VContainer.DesignRooms.FirstOrDefault(item => item.RoomUid == room.Uid && item.VSystemUid == vSystem.Uid);

                        // A backup design room is reused and placed after the room's existing
                        // ones. Existing indices 0 and 1 give index 2; with no existing ones the
                        // index is 0.
                        if (backupHaveDesignRoom != null)
                        {
                            int sortIndex = 0;

                            var selectDesignRoom = this.project.VContainer.DesignRooms.Where(item => item.RoomUid == room.Uid);

                            if (selectDesignRoom.Any())
                            {
                                sortIndex = selectDesignRoom.Max(item => item.Index) + 1;
                            }

                            backupHaveDesignRoom.Index = sortIndex;
                            this.project.VContainer.DesignRooms.Add(backupHaveDesignRoom);
                        }
                        else if (!NoSelectModel.Contains(appType))
                        {
                            // Without a backup link, a new design room is created, except for
                            // NoSelectModel models.
                            VDesignRoom.CreateDesignRoom(this.project, room.Uid, vSystem.Uid);
                        }
                    }
                }
                #endregion
            }

            // The project is updated once, after every V system and design room has been added.
            this.project.Update();

        }
    }
}
