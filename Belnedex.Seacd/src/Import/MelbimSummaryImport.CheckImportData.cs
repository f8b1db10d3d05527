/*
 * Validates imported air-conditioning rows (acImportList) and ventilation rows (vImportList)
 * against the current project before import, running a fixed series of checks in order and
 * stopping at the first stage that fails. Each row is read both through its integer-key indexer
 * and by enumerating its key/value pairs, and rows are related to each other by system number or
 * receiving room through IsMatch. Most failing stages collect the offending rows with
 * SetErrorList, write a heading plus GetOutputString of that list into OutputMessage, and return
 * 中止. The method returns 正常 only when no stage stops it.
 */
using Belnedex.EqDataModel;

using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using static Belnedex.EqDataModel.EqDataConstants;

namespace Belnedex.Seacd.Import
{
    /// <summary>
    /// メルビムからサマリをインポートする
    /// </summary>
    public partial class MelbimSummaryImport
    {
        #region 処理メソッド

        //========================================================
        // インポート
        //========================================================


        /// <summary>
        /// 空調機器チェックメソッド
        /// </summary>
        /// <returns></returns>
        public ProcessResultKeys CheckImportData()
        {
            //台数チェック対象の換気機器
            var countTargetVImportList = vImportList.Where(list => list.Any(item => item.Key == 306 && !(bool)item.Value)).ToList();


            // Holds the project's system numbers that occur more than once; for numbers
            // "1","2","1" the grouping yields just "1". The check runs only when there are
            // imported AC rows, so a project with duplicate numbers still passes this stage when
            // only ventilation data is imported.
            List<string> plumingSystemNumbers;
            //空調機器がDBに読み込まれている場合だけ実施
            if (this.acImportList.Any())
            {
                //SeACD側に重複した室外機番号がある[SeACD側の室外機番号で重複チェック]
                //エラーメッセージ
                //SeACD側の室外機番号が重複しているため、インポートできません。\nインポートを中止します
                //◆SeACD側の重複室外機番号
                plumingSystemNumbers = project.AcContainer.Systems.Select(item => item.Number).
                GroupBy(item => item, (item) => item).Where(item => item.Count() > 1).Select(item => item.Key).ToList();

                //データ確認
                if (plumingSystemNumbers.Any())
                {
                    //エラーメッセージ出力
                    OutputMessage =
                        $"SeACD側の室外機番号が重複しているため、インポートできません。\nインポートを中止します\n\n◆SeACD側の重複室外機番号\n{GetOutputString(plumingSystemNumbers)}";

                    //処理中止
                    return ProcessResultKeys.中止;
                }
            }

            // Collects imported indoor units whose receiving room already belongs, in the project,
            // to a different AC system than the one named by the row's system number (key 3).
            List<String> airUnitErrorList = new List<string>();

            //--------------------------

            //インポートデータの室内機について

            //受取側の室が属するSeACDの空調系統と

            //インポートデータの系統番号の空調系統が一致しない場合：[室の構成が現在のSeACD案件と異なる]

            //-----------------------
            foreach (var acImport in acImportList)
            {
                //種別
                AcClassificationKeys classification = (AcClassificationKeys)acImport[301];

                //室内機のみ
                if (classification == AcClassificationKeys.室内機)
                {
                    //お引渡先
                    var roomUid = ObjectToGuid(acImport[200]);

                    //SeACD側空調室
                    var seacdIndoorAc = project.AcContainer.Rooms.FirstOrDefault(item => item.Uid == roomUid);

                    // A receiving room that is not among the project's AC rooms is not compared,
                    // so the row passes this stage.
                    if (seacdIndoorAc != null)
                    {
                        //空調系統検索
                        var outdoorAc = AcRoom.GetAcSystem(project, seacdIndoorAc);

                        // A room that resolves to no AC system is skipped as well, because there
                        // is nothing to compare against.
                        if (outdoorAc != null)
                        {
                            //インポートデータの系統番号
                            var systemNumber = ConvertUtilities.ConvertToString(acImport[3]);

                            //系統番号から空調系統を検索する
                            var targetAcSystem = project.AcContainer.Systems.FirstOrDefault(item => item.Number == systemNumber);
                            // If no project system has the imported number, the row is not treated
                            // as a mismatch here; only a number that resolves to a different
                            // system than the room's own counts.
                            if (targetAcSystem != null)
                            {
                                //系統不一致
                                if (outdoorAc.Uid != targetAcSystem.Uid)
                                {

                                    //変換情報を一覧に記録する
                                    SetErrorList(airUnitErrorList, VAcTypes.AC, acImport, 0, 3);
                                }
                            }
                        }
                    }
                }
            }

            //チェックエラー一覧にアイテムが追加されている場合
            if (airUnitErrorList.Any())
            {

                //エラーメッセージ出力
                OutputMessage =
                    $"インポートデータの空調系統について、現在のSeACD案件と異なる室構成になっています。\nインポートを中止します。\n\n◆インポートできない空調機器\n{GetOutputString(airUnitErrorList)}";

                //処理中止
                return ProcessResultKeys.中止;
            }

            //--------------------------

            //不足室外機・室内機

            //インポートデータの空調機器について、

            //機種名が対象外（CAP0）の場合は除外

            //同じ系統番号の室内機（室外機）が発見できない場合、インポートを中止します

            //--------------------------

            //div 不足室外機検索

            foreach (var acImport in acImportList)
            {
                // Rows whose model name (key 5) is in NoSelectModel are not checked themselves.
                // The partner search below still scans every row, including excluded ones, so such
                // a row can satisfy another unit's pairing.
                var modelName = ConvertUtilities.ConvertToString(acImport[5]);
                //CAP0対象以外チェック
                if (!NoSelectModel.Contains(modelName))
                {
                    // An outdoor unit needs at least one indoor row with a matching system number,
                    // and an indoor unit needs at least one outdoor row. The first unpaired row
                    // ends the check with a fixed message that lists no rows.
                    var systemNumber = ConvertUtilities.ConvertToString(acImport[3]);
                    //種別
                    var classification = (AcClassificationKeys)acImport[301];
                    //室外機
                    if (classification == AcClassificationKeys.室外機 && !acImportList.Any(list => list.Any(item => item.Key == 301 && (AcClassificationKeys)item.Value == AcClassificationKeys.室内機) && list.Any(item => item.Key == 3 && IsMatch(item.Value, systemNumber))))
                    {
                        //室内機が存在しない
                        OutputMessage = MessageMismatchAcIndoor;

                        //エラーステータスを中止
                        return ProcessResultKeys.中止;
                    }
                    else if (classification == AcClassificationKeys.室内機 && !acImportList.Any(list => list.Any(item => item.Key == 301 && (AcClassificationKeys)item.Value == AcClassificationKeys.室外機) && list.Any(item => item.Key == 3 && IsMatch(item.Value, systemNumber))))
                    {
                        //室外機が存在しない
                        OutputMessage = MessageMismatchAcOutdoor;

                        //エラーステータスを中止
                        return ProcessResultKeys.中止;
                    }
                }
            }

            //div　室内機台数過多チェック

            List<String> manyIndoorList = new List<string>();

            //インポートデータのパッケージエアコンの室外機
            var indoor = acImportList.Where(list => list.Any(item => item.Key == 300 && (AcTypeKeys)item.Value == AcTypeKeys.パッケージエアコン) && list.Any(item => item.Key == 301 && (AcClassificationKeys)item.Value == AcClassificationKeys.室外機));

            // The sequence being looped over holds package air-conditioner outdoor-unit rows. For
            // each one, the indoor rows of the same system are gathered.
            foreach (var importItem in indoor)
            {
                //一致系統の室内機を抜き出す
                var systemNumber = ConvertUtilities.ConvertToString(importItem[3]);

                // The query is deferred, so Count and the inner Where below each re-scan
                // acImportList.
                var cals = acImportList.Where(list => list.Any(item => item.Key == 3 && IsMatch(item.Value, systemNumber)) && list.Any(item => item.Key == 301 && (AcClassificationKeys)item.Value == AcClassificationKeys.室内機));

                //室内機が複数ある場合
                if (cals.Count() > 1)
                {
                    // Only indoor units with a non-null model name count toward the limit. With
                    // three indoor units of which two have a model, the check fails, and all three
                    // are listed, not just the two.
                    var hasCal = cals.Where(list => list.Any(item => item.Key == 5 && !IsNull(item.Value)));

                    //機種名が設定された室内機が複数ある場合
                    if (hasCal.Count() > 1)
                    {
                        //エラーの内容を追記する
                        foreach (var cal in cals)
                        {
                            // If several outdoor rows share one system number, the same indoor
                            // rows are appended once for each of them.
                            SetErrorList(manyIndoorList, VAcTypes.AC, cal, 0, 3);
                        }
                    }
                }
            }

            //多すぎるエラーが判定されたもののリストが作られた時
            if (manyIndoorList.Any())
            {
                //エラーメッセージ出力
                OutputMessage = MessageManyPackageIndooor + GetOutputString(manyIndoorList);

                //処理中止
                return ProcessResultKeys.中止;
            }

            //--------------------------

            //空調機器の非空調室チェック

            //インポートデータの室内機の受取側の室が非空調室の場合はエラー処理となる

            //--------------------------

            //div　非空調室チェック
            //非空調のエラーを記録する配列
            List<String> notAirConditionList = new List<string>();

            //室内機のみ
            var acImportPackeges = acImportList.Where(list => list.Any(item => item.Key == 301 && (AcClassificationKeys)item.Value == AcClassificationKeys.室内機));
            // Each imported indoor unit is tested against its receiving room (key 200).
            foreach (var importItem in acImportPackeges)
            {
                //受取側の室
                var roomUid = ObjectToGuid(importItem[200]);
                // Rows without a receiving room cannot be checked and are skipped.
                if (!roomUid.Equals(Guid.Empty))
                {
                    // A room missing from the project's room container is skipped rather than
                    // reported.
                    var targetRoom = project.RoomContainer.Items.TryItem(roomUid);
                    // Only rooms flagged as not air-conditioned go on to the name check.
                    if (targetRoom != null && !targetRoom.IsAirCondition)
                    {
                        var systemNumber = ConvertUtilities.ConvertToString(importItem[3]);
                        // Finds indoor rows with the same system number and the same receiving
                        // room, comparing the room as its Guid string.
                        var packages = acImportList.Where(list => list.Any(item => item.Key == 3 && IsMatch(item.Value, systemNumber)) && list.Any(item => item.Key == 200 && IsMatch(item.Value, roomUid.ToString())) && list.Any(item => item.Key == 301 && (AcClassificationKeys)item.Value == AcClassificationKeys.室内機));

                        // The group can include the current row itself.
                        if (packages.Any())
                        {
                            foreach (var package in packages)
                            {
                                // The equipment name (key 4) is converted with GetConvName, and
                                // the result is looked up in VExchangerInfoList. A unit whose
                                // converted name is found there is allowed in a
                                // non-air-conditioned room.
                                var receivedAcName = ConvertUtilities.ConvertToString(package[4]);

                                //機器名称の変換名を取得して
                                var converName = GetConvName(receivedAcName);

                                //辞書に含まれない場合エラーに陳列する
                                if (!VExchangerInfoList.ContainsKey(converName))
                                {
                                    //非空調のエラーを一覧に記録する
                                    SetErrorList(notAirConditionList, VAcTypes.AC, importItem);
                                }
                            }
                        }
                    }
                }
            }

            //非空調室のエラーが記録されていた場合
            if (notAirConditionList.Any())
            {

                //処理戻りステータスを中止とする
                OutputMessage = MessageNotAirCondition + GetOutputString(notAirConditionList);

                //処理中止
                return ProcessResultKeys.中止;
            }
            //--------------------------

            //重複した系統の換気室

            //換気機器リストを探索して

            //機器番号と受取側の室が一致する換気機器が複数ある時、エラー、「受取側の換気室に対して、系統が重複する換気機器が複数あります。」

            //--------------------------

            //div 系統重複チェック

            //エラー毎の出力項目を記録する配列
            List<String> duplicatedErrorList = new List<string>();

            //換気機器リストから
            foreach (var importItem in vImportList)
            {
                // Ventilation rows are keyed by appliance number (key 0) and receiving room (key
                // 300) for this check.
                var applianceNumber = ConvertUtilities.ConvertToString(importItem[0]);
                var roomUid = ConvertUtilities.ConvertToString(importItem[300]);

                //機器番号と受取側の室が一致する換気機器が複数ある場合
                if (vImportList.Count(list => list.Any(item => item.Key == 0 && IsMatch(item.Value, applianceNumber)) && list.Any(item => item.Key == 300 && IsMatch(item.Value, roomUid))) > 1)
                {
                    //エラーを一覧に記録する
                    SetErrorList(duplicatedErrorList, VAcTypes.V, importItem, 0);
                }
            }

            //検索の結果配列にエラーが含まれる時
            if (duplicatedErrorList.Any())
            {
                //エラーメッセージ出力
                OutputMessage = MessageDuplicateVSystem + GetOutputString(duplicatedErrorList);

                //処理中止エラー検出
                return ProcessResultKeys.中止;
            }

            //--------------------------

            //電源周波数チェック

            //インポートデータの受取側の室について、電源周波数を確認する

            //--------------------------

            //div　周波数チェック
            foreach (var vItem in vImportList)
            {
                // A ventilation row is frequency-checked only when key 10 holds a non-blank value.
                var vApplianceFrequency = ConvertUtilities.ConvertToString(vItem[10]);
                var roomUid = ConvertUtilities.ConvertToString(vItem[200]);
                if (!string.IsNullOrWhiteSpace(vApplianceFrequency) && !CheckPowerSupplyFrequency(roomUid))
                {
                    // Returns on the first failing room without setting OutputMessage in this
                    // method.
                    return ProcessResultKeys.中止;
                }
            }


            foreach (var acItem in acImportList)
            {
                var acApplianceFrequency = ConvertUtilities.ConvertToString(acItem[201]);
                // AC rows take the frequency-related value from key 201 and the receiving room
                // from key 202, unlike the key 200 room used by the earlier AC checks.
                var roomUid = ConvertUtilities.ConvertToString(acItem[202]);
                //TGで名称一致する室内機を除外する
                if (acApplianceFrequency.Contains(IntegrateRoomName) && string.IsNullOrWhiteSpace(roomUid))
                {
                    var systemNumer = ConvertUtilities.ConvertToString(acItem[3]);
                    var crassListItems = acImportList.Where(list => list.Any(item => item.Key == 3 && IsMatch(item.Value, systemNumer)) && list.Any(item => item.Key == 201 && ConvertUtilities.ConvertToString(item.Value).Contains(IntegrateRoomName)) && list.Any(item => item.Key == 202 && !IsNull(item.Value)) && list.Any(item => item.Key == 301 && (AcClassificationKeys)item.Value == AcClassificationKeys.室内機));
                    if (crassListItems.Any())
                    {
                        continue;
                    }
                }
                //受取側の室の周波数チェック
                if (!CheckPowerSupplyFrequency(roomUid))
                {
                    return ProcessResultKeys.中止;
                }
            }

            //エラー一覧
            var noCountVApplianceList = new List<string>();

            //換気チェック対象であって
            var targetVSeachAppliances = countTargetVImportList.Where(list => {
                var modelName = ConvertUtilities.ConvertToString(list[10]);
                return !string.IsNullOrWhiteSpace(modelName) && !NoSelectModel.Contains(modelName);
            });

            foreach (var targetVSeachAppliance in targetVSeachAppliances)
            {
                //台数チェック
                var conveyName = ConvertUtilities.ConvertToString(targetVSeachAppliance[201]);

                // The value passed to CheckCount is taken from key 201 of the ventilation row.
                // Every failing row is recorded, and reporting waits until the AC rows are checked
                // too.
                if (!CheckCount(conveyName))
                {
                    //エラーを記録する
                    SetErrorList(noCountVApplianceList, VAcTypes.V, targetVSeachAppliance, 0);
                }
            }

            //処理対象外機種を除く台数
            List<string> noCountAcApplianceList = new List<string>();

            foreach (var acImport in acImportList)
            {
                //機種
                var modelName = ConvertUtilities.ConvertToString(acImport[5]);

                //処理対象外機種が除外された
                if (!NoSelectModel.Contains(modelName))
                {
                    // For AC rows the count comes from key 203, and only models outside
                    // NoSelectModel are tested.
                    var count = ConvertUtilities.ConvertToString(acImport[203]);
                    if (!CheckCount(count))
                    {
                        //TG名称一致チェック
                        var targetName = ConvertUtilities.ConvertToString(acImport[201]);

                        // A failing row whose key 201 contains IntegrateRoomName can be excused by
                        // another indoor row of the same system that also contains the name and
                        // whose key 203 count passes.
                        if (targetName.Contains(IntegrateRoomName))
                        {
                            //TG名称一致する箇所の台数が0でない場合
                            var systemNumer = ConvertUtilities.ConvertToString(acImport[3]);

                            var crassListItems = acImportList.Where(list => list.Any(item => item.Key == 3 && IsMatch(item.Value, systemNumer)) && list.Any(item => item.Key == 201 && ConvertUtilities.ConvertToString(item.Value).Contains(IntegrateRoomName)) && list.Any(item => item.Key == 203 && CheckCount(ConvertUtilities.ConvertToString(item.Value))) && list.Any(item => item.Key == 301 && (AcClassificationKeys)item.Value == AcClassificationKeys.室内機));
                            //存在する時は飛ばす
                            if (crassListItems.Any())
                            {
                                // Such a row is not reported, because its system's count is
                                // carried by the matching indoor row.
                                continue;
                            }
                        }

                        //室内機（室外機）リストを判定する
                        AcClassificationKeys classification = (AcClassificationKeys)acImport[301];
                        // Outdoor units are labelled with their system name (key 1) and indoor
                        // units with VAcTypes.AC; any other classification is silently not
                        // reported.
                        switch (classification)
                        {
                            case AcClassificationKeys.室外機://系統名称
                        var systemName = ConvertUtilities.ConvertToString(acImport[1]);
                                SetErrorList(noCountAcApplianceList, systemName, acImport, 0, 3);
                                break;
                            case AcClassificationKeys.室内機:
                                SetErrorList(noCountAcApplianceList, VAcTypes.AC, acImport, 0, 3);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            //エラー一覧が発見された場合
            if (noCountVApplianceList.Any() || noCountAcApplianceList.Any())
            {
                //中止出力
                OutputMessage = MessageNoCount;

                // The message starts with MessageNoCount, followed by the ventilation section and
                // then the AC section, each added only when it has entries.
                if (noCountVApplianceList.Any())
                {
                    //換気機器タイトル
                    OutputMessage += MessageVApplianceTitle + GetOutputString(noCountVApplianceList);
                }
                if (noCountAcApplianceList.Any())
                {
                    //空調機器タイトル
                    OutputMessage += MessageAcApplianceTitle + GetOutputString(noCountAcApplianceList);
                }

                return ProcessResultKeys.中止;
            }

            //--------------------------

            // 1室に2つ空調系統

            // 受取側の室が設定された空調機器について

            // 同じ受取側の室に別の系統の空調機器がある場合、[1室に複数の空調系統が設定されています。インポートを中止します]

            //--------------------------

            //div　系統間重複チェック

            //受取側の室が設定された空調機器
            var receivedAcs = acImportList.Where(list => list.Any(item => item.Key == 200 && !IsEmpty(item.Value)));
            // The rows being looped over are AC rows that have a non-empty receiving room (key
            // 200). The query is re-evaluated on every pass.
            foreach (var acImport in receivedAcs)
            {
                var systemNumber = ConvertUtilities.ConvertToString(acImport[3]);

                //お引渡先
                var roomUid = ConvertUtilities.ConvertToString(acImport[200]);

                //同じお引渡し先に別の系統の空調機器がないか
                if (receivedAcs.Any(list => list.Any(item => item.Key == 3 && !IsMatch(item.Value, systemNumber)) && list.Any(item => item.Key == 200 && IsMatch(item.Value, roomUid))))
                {
                    //重複エラーを陳列する配列を初期化する
                    List<String> conveyupErrorList = new List<string>();

                    //エラーを一覧に記録する
                    SetErrorList(conveyupErrorList, VAcTypes.AC, acImport, 0, 3);

                    // The list holds just the current row, and the loop returns immediately, so at
                    // most one conflicting unit is ever reported.
                    OutputMessage = "1室に複数の空調系統が設定されています。1室に１つの空調系統になるようにMEL-BIMで調整し、再度インポートしてください。\nインポートを中止します。\n\n◆インポートできない空調機器\n" + GetOutputString(conveyupErrorList);

                    //処理中止エラー検出
                    return ProcessResultKeys.中止;
                }
            }


            // Reached only when no stage above has stopped the import.
            return ProcessResultKeys.正常;
        }

        #endregion
    }
}
