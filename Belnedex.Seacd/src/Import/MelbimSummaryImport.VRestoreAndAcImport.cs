/*
 * Rebuilds imported appliance data into the current project from integer-keyed CAD import
 * dictionaries, for both ventilation (V) systems and air-conditioning (AC) systems. For a
 * ventilation entry, UpdateApplianceInfo copies spec items from the visual spec and then from the
 * CAD data via RestoreVImportDatas. It then mirrors the resulting air volumes into the VSystem and
 * clears the items of the unused air direction. AcImport drives the AC side over the shared
 * acImportList, vImportList, project and backupProject fields, in a fixed order: drop flagged
 * entries, restore, update existing systems, rebuild the system list in backup order, add new
 * systems, then link zones. AcRestoreImport recreates outdoor or indoor appliances for one entry.
 */
namespace Belnedex.Seacd.Import
{
    using Belnedex.CommonEntity;
    using Belnedex.EqDataModel;
    using Belnedex.Seacd.Logic;
    using Belnedex.Seacd.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// CMBが出力するサマリからインポートを行うクラス.
    /// </summary>
    public partial class MelbimSummaryImport
    {
        /// <summary>
        /// 機器情報を更新する.
        /// </summary>
        /// <param name="vImportData">換気CAD分類データ.</param>
        /// <param name="vSystem">Vシステム.</param>
        /// <param name="applianceInfo">機器情報.</param>
        private void UpdateApplianceInfo(IDictionary<int, object> vImportData, VSystem vSystem, ApplianceInfo applianceInfo)
        {
            // A null appliance leaves everything untouched, including the VSystem air-volume flags
            // set further down.
            if (applianceInfo == null)
            {
                return;
            }

            // The auto-selection target is set to 手動 before any data is restored, and it stays set
            // even when no other item changes.
            applianceInfo.AutoSelectionTarget = ModelConstants.AutoSelectionTargets.手動;

            // VISUAL用製品区分があるかどうか
            string visualProductCategoryCdoeDetailDisplayItem = vImportData[302].ConvertToString();
            // The indexers here assume keys 302, 303 and 215 are present. A null entry at 303
            // gives a null visualSpec, which the ?. on the key comparison below allows for.
            var visualSpec = (ApplianceSpec)vImportData[303];

            // 機器分類
            VClassificationKeys classificationKey = (VClassificationKeys)vImportData[215];

            // 機器情報スペック
            ApplianceSpec sepc = applianceInfo.Spec;

            // visual対応
            if (!string.IsNullOrWhiteSpace(visualProductCategoryCdoeDetailDisplayItem))
            {
                // Selection-related items are copied only when the visual spec has the same key as
                // the appliance spec. The fixed group after this block is copied whenever the
                // category detail is non-blank.
                if (sepc.Key == visualSpec?.Key)
                {
                    // 共通項目
                    this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.有熱量);

                    // 給気空気清浄機以外の項目
                    if (vSystem.IsSupply)
                    {
                        // A system that is both supply and exhaust gets both the supply group and
                        // the exhaust group.
                        this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.給気風量);
                        this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.給気OA);
                        this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.給気トルク分割);
                    }

                    // 排気空気清浄機以外の項目
                    if (vSystem.IsExhaust)
                    {
                        // These are the exhaust-side counterparts of the three supply items above.
                        // The later switch on AirSectionType may clear them again.
                        this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.排気風量);
                        this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.排気OA);
                        this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.排気トルク分割);
                    }

                    // 共通項目
                    this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.省エネ風量);
                    this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.明細);
                    this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.能力);
                }

                // 温湿度交換モード、有効熱量、センサー検知、フィルター期間、フィルター予想期間
                // 選定実績あるなしに関わらず情報維持したいので、extraからデータを戻している
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.温湿度交換モード);
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.有効熱量);
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.センサー検知);
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.フィルター期間);
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.フィルター予想期間);
                // The items from 温度交換効率 to 換気モード go beyond the existing comment's list, but they
                // are restored under the same condition.
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.温度交換効率);
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.排気出口形状);
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.湿度交換効率);
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.顕熱交換効率);
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.パルス制御機能);
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.潜熱交換効率);
                this.RestoreSpec(sepc, visualSpec, ApplianceSpecItemKeys.換気モード);
            }

            // This runs whether or not the visual category is present, and always after the visual
            // restore. An item handled by both passes goes through RestoreSpec first and
            // RestoreImportData second.
            this.RestoreVImportDatas(vImportData, sepc, vSystem);

            // 形名がなかったら分類名
            if (string.IsNullOrWhiteSpace(applianceInfo.Spec.GetStringValue(ApplianceSpecItemKeys.形名)))
            {
                // The model name falls back to the classification's DisplayName only when it is
                // still blank after both restore passes.
                applianceInfo.Spec.SetValue(ApplianceSpecItemKeys.形名, classificationKey.DisplayName());
            }

            // 給排機の場合
            if (vSystem.IsSupply)
            {
                vSystem.IsSupplyAirVolumeInput = true;
                // The VSystem value is read back from the spec after restoring, so it reflects
                // whatever both passes left. GetDecimalNValue can return null, and the input flag
                // is set to true either way.
                vSystem.SupplyAirVolume = applianceInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.給気風量);
            }

            if (vSystem.IsExhaust)
            {
                vSystem.IsExhaustAirVolumeInput = true;
                // This mirrors the supply case: an exhaust system's volume and input flag come
                // from 排気風量 as it stands after the restore passes.
                vSystem.ExhaustAirVolume = applianceInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.排気風量);
            }

            // システム分類によって不必要なデータを削除
            switch (vSystem.AirSectionType)
            {
                // The clearing happens after the volumes were copied into vSystem, so it only
                // changes the spec. Section types other than 給気 and 排気 keep both groups.
                case ModelConstants.VSystemAirSectionTypes.給気:
                    applianceInfo.Spec.SetValue(ApplianceSpecItemKeys.排気風量, null);
                    applianceInfo.Spec.SetValue(ApplianceSpecItemKeys.排気OA, null);
                    applianceInfo.Spec.SetValue(ApplianceSpecItemKeys.排気トルク分割, null);
                    break;
                case ModelConstants.VSystemAirSectionTypes.排気:
                    // For an exhaust-only section, the supply-side items restored earlier are
                    // removed from the spec again.
                    applianceInfo.Spec.SetValue(ApplianceSpecItemKeys.給気風量, null);
                    applianceInfo.Spec.SetValue(ApplianceSpecItemKeys.給気OA, null);
                    applianceInfo.Spec.SetValue(ApplianceSpecItemKeys.給気トルク分割, null);
                    break;
            }
        }

        /// <summary>
        /// 現場入力情報を復元する
        /// </summary>
        /// <param name="vImportData">CADDATA</param>
        /// <param name="spec">形名スペック</param>
        /// <param name="vSystem">Vシステム</param>
        private void RestoreVImportDatas(IDictionary<int, object> vImportData, ApplianceSpec spec, VSystem vSystem)
        {
            // 明細
            this.RestoreImportData(spec, ApplianceSpecItemKeys.明細, vImportData[11]);

            // 外気処理機
            this.RestoreImportData(spec, ApplianceSpecItemKeys.能力, vImportData[12]);
            // CAD indices 20 to 31 map one to one onto the capacity, power and current items, and
            // they are restored for every system type.
            this.RestoreImportData(spec, ApplianceSpecItemKeys.OA冷房能力, vImportData[20]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.RA冷房能力, vImportData[21]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.OA冷房顕熱能力, vImportData[22]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.RA冷房顕熱能力, vImportData[23]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.OA冷房潜熱能力, vImportData[24]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.OA暖房能力, vImportData[25]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.RA暖房能力, vImportData[26]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.OA加湿能力, vImportData[27]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.RA加湿能力, vImportData[28]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.冷房消費電力, vImportData[29]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.暖房消費電力, vImportData[30]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.運転電流, vImportData[31]);

            // extra
            this.RestoreImportData(spec, ApplianceSpecItemKeys.有熱量, vImportData[40]);

            // 給気
            if (vSystem.IsSupply)
            {
                // 0,1,2時間を適用
                object supplyAirVolume = spec.GetObjectValue(ApplianceSpecItemKeys.給気風量);
                // The check reads 給気風量 before index 42 is restored below, so it sees only what the
                // visual pass left. 時間帯風量 from index 41 is applied only when that value is null.
                if (supplyAirVolume == null)
                {
                    // SpecSetValueEx is used here instead of RestoreImportData, so this item goes
                    // through a different setter from its neighbours.
                    this.SpecSetValueEx(spec, ApplianceSpecItemKeys.時間帯風量, vImportData[41]);
                }

                // Indices 42, 44 and 46 hold the supply values. The exhaust counterparts are the
                // odd indices 43, 45 and 47.
                this.RestoreImportData(spec, ApplianceSpecItemKeys.給気風量, vImportData[42]);
                this.RestoreImportData(spec, ApplianceSpecItemKeys.給気OA, vImportData[44]);
                this.RestoreImportData(spec, ApplianceSpecItemKeys.給気トルク分割, vImportData[46]);
            }

            // 排気
            if (vSystem.IsExhaust)
            {
                // 0,1,2時間を適用
                object exhaustAirVolume = spec.GetObjectValue(ApplianceSpecItemKeys.排気風量);
                // For a system that is both supply and exhaust, index 41 may be written twice.
                // This second check looks at 排気風量, which index 43 has not yet filled.
                if (exhaustAirVolume == null)
                {
                    this.SpecSetValueEx(spec, ApplianceSpecItemKeys.時間帯風量, vImportData[41]);
                }

                this.RestoreImportData(spec, ApplianceSpecItemKeys.排気風量, vImportData[43]);
                this.RestoreImportData(spec, ApplianceSpecItemKeys.排気OA, vImportData[45]);
                this.RestoreImportData(spec, ApplianceSpecItemKeys.排気トルク分割, vImportData[47]);
            }

            // OA量、省エネ風量が選定実績になければ省エネ風量1項目を読み込ませる
            // extra
            if (spec.GetObjectValue(ApplianceSpecItemKeys.OA量) == null && spec.GetObjectValue(ApplianceSpecItemKeys.省エネ風量) == null)
            {
                // Index 48 is used only when both OA量 and 省エネ風量 are still null. A 省エネ風量 copied by
                // the visual pass therefore suppresses it.
                this.SpecSetValueEx(spec, ApplianceSpecItemKeys.省エネ風量, vImportData[48]);
            }

            // 他はextra
            this.RestoreImportData(spec, ApplianceSpecItemKeys._５分外気冷房, vImportData[49]);
            // Indices 49 to 56 and 70 to 77 are restored unconditionally. Indices 57 to 69 are not
            // read by this method.
            this.RestoreImportData(spec, ApplianceSpecItemKeys._３分外気冷房, vImportData[50]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys._５分外気暖房, vImportData[51]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys._３分外気暖房, vImportData[52]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.常時外気冷暖房, vImportData[53]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.予冷運転, vImportData[54]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.予熱運転, vImportData[55]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.湿度コントロール, vImportData[56]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.冬期外気冷房夏期外気冷房制御, vImportData[70]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.パルス制御機能, vImportData[71]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.寒冷地対策オプション, vImportData[72]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys._３２ｍｍパイプ耐寒仕様, vImportData[73]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.凍結防止, vImportData[74]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.運転モード, vImportData[75]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.外部入力, vImportData[76]);
            this.RestoreImportData(spec, ApplianceSpecItemKeys.外部出力, vImportData[77]);
        }

        /// <summary>
        /// Vシステムのアプリケーションタイプを設定する
        /// </summary>
        /// <param name="vSystem">Vシステム</param>
        /// <param name="eqCategoryCode">機器製品カテゴリコード</param>
        private void SetVSystemAppType(VSystem vSystem, EqDataConstants.EqCategoryCodes eqCategoryCode)
        {
            // Category codes not matched by any branch leave vSystem.AppType unchanged.
            if (eqCategoryCode == EqDataConstants.EqCategoryCodes.給気ﾌｧﾝ)
            {
                vSystem.AppType = VSystem.VAppTypes.給気ファン;
            }
            else if (eqCategoryCode == EqDataConstants.EqCategoryCodes.排気ﾌｧﾝ)
            {
                vSystem.AppType = VSystem.VAppTypes.排気ファン;
            }
            else if (eqCategoryCode == EqDataConstants.EqCategoryCodes.給排気同時ﾌｧﾝ)
            {
                vSystem.AppType = VSystem.VAppTypes.給排同時ファン;
            }
            else if (eqCategoryCode == EqDataConstants.EqCategoryCodes.空調給気ﾌｧﾝ ||
                eqCategoryCode == EqDataConstants.EqCategoryCodes.大風量空調給気ﾌｧﾝ)
            {
                // Two category codes map to 外気処理機 here, and the next branch maps two more to
                // 外気処理機RA.
                vSystem.AppType = VSystem.VAppTypes.外気処理機;
            }
            else if (eqCategoryCode == EqDataConstants.EqCategoryCodes.顕熱外調機RA取入 ||
                eqCategoryCode == EqDataConstants.EqCategoryCodes.全熱外調機RA取入)
            {
                vSystem.AppType = VSystem.VAppTypes.外気処理機RA;
            }
            else if (eqCategoryCode == EqDataConstants.EqCategoryCodes.全熱交換器)
            {
                vSystem.AppType = VSystem.VAppTypes.全熱交換器;
            }
            else if (eqCategoryCode == EqDataConstants.EqCategoryCodes.ｾﾝﾄﾗﾙ換気第２種)
            {
                // ｾﾝﾄﾗﾙ換気第２種 maps to 顕熱交換器, not to a fan type.
                vSystem.AppType = VSystem.VAppTypes.顕熱交換器;
            }
        }

        /// <summary>
        /// 冷暖房CADのインポート処理.
        /// </summary>
        private void AcImport()
        {
            // The predicate is true for an entry whose key 310 holds true. The value is cast to
            // bool, so a non-bool value at 310 throws.
            Func<IDictionary<int, object>, bool> ExcelEditAction =
                list => list.Any(item => item.Key == 310 && (bool)item.Value);

            //
            // 冷暖房CADに手動追加された項目を削除
            //
            var delLists = acImportList.Where(ExcelEditAction).ToList();
            foreach (var delList in delLists)
            { 
                // delLists was materialized with ToList, so removing from acImportList here does
                // not disturb the enumeration.
                acImportList.Remove(delList);
            }

            // 製品区分リストコード正常取得リスト
            var acRestoreList = acImportList.Where(list => list.Any(item => item.Key == 303 && !IsNull(item.Value)));

            // 再現OKのもの
            foreach (var list in acRestoreList)
            {
                // Restore runs before the existing and new handling, so systems pulled in from the
                // backup are already in the project when those steps look them up. The entries
                // restored are those whose key 303 is not null.
                this.AcRestoreImport(list);
            }

            //
            // 既存システムに選定実績を更新
            //
            var acExistList = acImportList.Where(list => list.Any(item => item.Key == 302 && (bool)item.Value));
            // acExistList is a deferred query that is enumerated twice. Every AcExistImport call
            // finishes before any SetSpecUpdate call starts.
            foreach (var list in acExistList)
            {
                this.AcExistImport(list);
            }

            //
            // 既存システムの特殊変更
            //
            foreach (var list in acExistList)
            {
                this.SetSpecUpdate(list);
            }

            //
            // 新規システムから系統を削除
            //
            // 新規ゾーン＆エアコン機器を先に作っておくので、仮退避
            var preservedSystem = new Dictionary<Guid, AcSystem>();
            // ToList takes a snapshot so that systems can be removed from the live collection
            // inside the loop. Each one is deep-cloned and kept by Uid.
            foreach (var item in project.AcContainer.Systems.ToList())
            {
                Project.PauseRecord();
                var backAcSystem = item.DeepClone<AcSystem>();
                // Only the clone is made with recording paused. The removal below runs with
                // recording resumed.
                Project.ResumeRecord();
                // Dictionary.Add throws if two systems share a Uid.
                preservedSystem.Add(item.Uid, backAcSystem);
                project.AcContainer.Systems.Remove(item);
            }

            // Systemを戻す
            foreach (var item in backupProject.AcContainer.Systems)
            {
                if (preservedSystem.ContainsKey(item.Uid))
                {
                    // The clones come back in backupProject's order, and only for Uids found
                    // there. A system present in the project but absent from the backup is not
                    // re-added.
                    project.AcContainer.Systems.Add(preservedSystem[item.Uid]);
                }
            }

            // The project is refreshed after the rebuild and before new systems are created.
            project.Update();

            //
            // 新規作成系統の指定情報を更新
            //
            var addAcLists = acImportList.Where(list => list.Any(item => item.Key == 302 && !(bool)item.Value) && list.Any(item => item.Key == 5 && !NoSelectModel.Contains(item.Value.ConvertToString())));
            // The new entries are those whose key 302 is false and whose key 5, as a string, is
            // not in NoSelectModel.
            foreach (var list in addAcLists)
            {
                this.AcNewImport(list);
            }

            // 特殊変更
            foreach (var list in addAcLists)
            {
                // As with existing systems, the special spec updates run only after all new
                // imports are done.
                this.SetSpecUpdate(list);
            }

            //
            // ゾーン情報設定
            //
            var roomAcLists = this.vImportList.Where(list => list.Any(item => item.Key == 306 && (bool)item.Value));
            // This loop reads vImportList, not acImportList: ventilation entries flagged true at
            // 306 link a room to an AC system by the number at 307.
            foreach (var list in roomAcLists)
            {
                var systemNumber = list[307].ConvertToString();

                // 系統を番号から取得
                var system = project.AcContainer.Systems.FirstOrDefault(item => item.Number == systemNumber);
                if (system == null)
                {
                    // An entry whose system number matches no system is skipped without creating a
                    // zone.
                    continue;
                }

                Guid acRoomUid = ObjectToGuid(list[300]);
                // An empty Guid at key 300 means no linked room, so the entry is skipped.
                if (acRoomUid == Guid.Empty)
                {
                    // 連携室指定なし
                    continue;
                }

                // ゾーン指定
                Guid acZoneUid = AcZone.GetZoneUid(project, acRoomUid);

                // 系統に存在する室からなかったら作成
                if (acZoneUid == Guid.Empty)
                {
                    // GetZoneUid returned empty, so a new zone owned by this system is created and
                    // the room is added as its main room. If the zone already exists, it gets the
                    // additional rooms and the appliance without a main-room add.
                    var zone = new AcZone { SystemUid = system.Uid };
                    project.AcContainer.Zones.Add(zone);

                    // 本体室追加
                    acZoneUid = zone.Uid;
                    this.AddAcRoom(acRoomUid, acZoneUid);
                }

                // 追加空間追加
                foreach (var acIndoorUid in (List<Guid>)list[308])
                {
                    // Key 308 holds the additional room Uids. The call below adds a zone appliance
                    // whose return value is not used.
                    this.AddAcRoom(acIndoorUid, acZoneUid);
                }

                // 機器を追加
                this.AddZoneAppliance(acZoneUid, system.Uid);
            }

            // The project is refreshed once, after all zones are linked.
            project.Update();

            // アクティブ系統を設定
            if (project.AcContainer.Systems.Any())
            {
                // The first system becomes active. With no systems, ActiveSystem keeps its
                // previous value.
                project.AcContainer.ActiveSystem = project.AcContainer.Systems.First();
            }
        }

        /// <summary>
        /// 冷暖房CADのインポートデータから選定データを元に戻す
        /// </summary>
        /// <param name="acImportData">冷暖房CADインポートデータ</param>
        private void AcRestoreImport(IDictionary<int, object> acImportData)
        {
            // In an AC entry, key 303 is the system number, 305 the outdoor info, 306 its
            // selection, 304 the outdoor spec and 301 the classification.
            var systemNumber = acImportData[303].ConvertToString();
            var outdoorApplianceInfo = (ApplianceInfo)acImportData[305];
            var selectionInfo = (ApplianceSelectionInfo)acImportData[306];
            var spec = (ApplianceSpec)acImportData[304];

            var classificationKey = (AcClassificationKeys)acImportData[301];

            // システム取得、バックアップから取得した場合は追加
            var acSystem = project.AcContainer.Systems.FirstOrDefault(item => item.Number == systemNumber);
            if (acSystem == null)
            {
                acSystem = backupProject.AcContainer.Systems.FirstOrDefault(item => item.Number == systemNumber);
                if (acSystem != null)
                {
                    // A system found only in the backup is added as that same instance, without
                    // cloning. AcImport later swaps it for a deep clone.
                    project.AcContainer.Systems.Add(acSystem);
                }
            }

            if (acSystem == null)
            {
                // With no matching system in either project, the entry is ignored.
                return;
            }

            switch (classificationKey)
            {
                // 室外機
                case AcClassificationKeys.室外機:
                    // 室外機のみのインポートの場合はSystemInfoに追加
                    selectionInfo = project.ApplianceContainer.AddSelectionInfo(selectionInfo);
                    // The appliance references the instance returned by AddSelectionInfo, not the
                    // imported one.
                    outdoorApplianceInfo.SelectionInfo = selectionInfo;
                    outdoorApplianceInfo.Spec = spec;
                    project.ApplianceContainer.AppInfos.Add(outdoorApplianceInfo);
                    project.Update();
                    break;

                // 室内機
                case AcClassificationKeys.室内機:
                    // Indoor units need a linked room at key 200. Without it nothing is restored,
                    // and no outdoor info is added for this entry.
                    Guid acRoomUid = ObjectToGuid(acImportData[200]);
                    if (acRoomUid == Guid.Empty)
                    {
                        // 連携室が指定されてない場合は戻せない
                        return;
                    }

                    // Each element of key 307 holds the appliance info at 0, the selection at 1
                    // and the spec at 2.
                    var indoorApplianceImportSelectionInfos = (List<Dictionary<int, object>>)acImportData[307];

                    // 室があるか
                    var AcRoom = this.RestoreAcRoom(acRoomUid);
                    // A room that cannot be restored ends the entry. Everything added so far (only
                    // the system) stays.
                    if (AcRoom == null)
                    {
                        return;
                    }

                    // 小室を再現（なくてもいい）
                    var addAcIDs = (List<Guid>)acImportData[311];
                    // Key 311 lists sub-rooms. A failed sub-room restore is ignored because its
                    // result is not checked.
                    foreach (var acIndoorUid in addAcIDs)
                    {
                        this.RestoreAcRoom(acIndoorUid);
                    }

                    // ゾーンがあるか
                    var acZone = this.RestoreAcZone(AcRoom.ZoneUid);
                    // The zone is looked up through the restored room's ZoneUid.
                    if (acZone == null)
                    {
                        return;
                    }

                    // ゾーン機器を再現
                    var zoneApp = this.AddZoneAppliance(acZone.Uid, acSystem.Uid);
                    if (zoneApp == null)
                    {
                        return;
                    }

                    // 室内機インポートデータから機器情報、選定を再現
                    var addSelectApps = false;
                    // Each triple is registered the same way: the selection goes through
                    // AddSelectionInfo, the info is added, and a ZoneApplianceInfo links it by
                    // Uid. PreSelectionInfo starts equal to SelectionInfo.
                    foreach (var indoorApplianceImportSelectionInfo in indoorApplianceImportSelectionInfos)
                    {
                        var indoorApplianceInfo = (ApplianceInfo)indoorApplianceImportSelectionInfo[0];
                        var selected = (ApplianceSelectionInfo)indoorApplianceImportSelectionInfo[1];
                        var indoorSpec = (ApplianceSpec)indoorApplianceImportSelectionInfo[2];

                        var zoneAppInfo = new ZoneApplianceInfo();

                        selected = project.ApplianceContainer.AddSelectionInfo(selected);

                        indoorApplianceInfo.SelectionInfo = selected;
                        indoorApplianceInfo.Spec = indoorSpec;
                        project.ApplianceContainer.AppInfos.Add(indoorApplianceInfo);

                        // ゾーン連携
                        zoneAppInfo.ApplianceInfoUid = indoorApplianceInfo.Uid;
                        zoneAppInfo.SelectionInfo = indoorApplianceInfo.SelectionInfo;
                        zoneAppInfo.PreSelectionInfo = zoneAppInfo.SelectionInfo;
                        zoneApp.Infos.Add(zoneAppInfo);

                        addSelectApps = true;
                    }

                    // もし、室内機が１くみでも追加できなかったら
                    // 室外機情報を削除する.
                    if (!addSelectApps)
                    {
                        // Each loop pass sets addSelectApps unconditionally, so it is false only
                        // for an empty list. For example, zero indoor triples on a package-type
                        // system remove every outdoor info of that system.
                        if (acSystem.IsOutdoorAppliancePackageType == true)
                        {
                            project.ApplianceContainer.RemoveApplianceInfos(acSystem.OutdoorApplianceInfoList);
                        }
                    }

                    project.Update();

                    // 登録してから再度取ってくる
                    // 室外機情報も室内と同時にやって見る
                    var backupOutdoorApplianceInfo = zoneApp.System.OutdoorApplianceInfoList.FirstOrDefault(item => item.Uid == outdoorApplianceInfo.Uid);
                    // The outdoor info is matched by Uid within the zone appliance's system after
                    // Update. When found, it receives the entry's spec again.
                    if (backupOutdoorApplianceInfo != null)
                    {
                        backupOutdoorApplianceInfo.Spec = spec;
                    }

                    // インポートの時の機器情報を再設定
                    // 値を入れれば変わる
                    foreach (var indoorApplianceImportSelectionInfo in indoorApplianceImportSelectionInfos)
                    {
                        // This second pass runs after Update and reassigns each indoor spec,
                        // reading the same triples as the first loop.
                        var indoorApplianceInfo = (ApplianceInfo)indoorApplianceImportSelectionInfo[0];
                        var indoorSpec = (ApplianceSpec)indoorApplianceImportSelectionInfo[2];
                        // The lookup uses the Uid registered in the first loop, so it finds the
                        // ZoneApplianceInfo added there for this appliance.
                        var zoneAppInfo = zoneApp.Infos.FirstOrDefault(item => item.ApplianceInfoUid == indoorApplianceInfo.Uid);

                        // ここを変えれば、アプリケーション機器情報も書き換わる
                        zoneAppInfo.ApplianceInfo.Spec = indoorSpec;
                    }

                    // Classification keys other than 室外機 and 室内機 fall through the switch without
                    // changes.
                    break;
            }
        }
    }
}
