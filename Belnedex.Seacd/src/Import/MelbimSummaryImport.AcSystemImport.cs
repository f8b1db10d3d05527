/*
 * Imports air-conditioning rows into the current project's AC systems, zones, rooms and zone
 * appliances; each row is a dictionary from int keys to values. AcExistImport rebuilds an outdoor
 * system from backupProject, or attaches an indoor unit to rooms and zones restored from it.
 * AcNewImport instead creates a fresh system, or a new zone when no stored zone can be restored.
 * Both pick equipment through GetMultiSelectionInfo or GetPackageSelectionInfo and fall back to
 * GetNoMakerDataApplianceInfo when these return null. An indoor row is only attached when a system
 * with the same number is already in the project, so outdoor rows must come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.EqDataModel;

namespace Belnedex.Seacd.Import
{
    /// <summary>
    /// サマリールックアップデータ読込処理クラス
    /// </summary>
    public partial class MelbimSummaryImport
    {
        #region AC

        /// <summary>
        /// 既存系統に対するAC機器取込
        /// </summary>
        /// <param name="acImportData"></param>
        void AcExistImport(IDictionary<int, object> acImportData)
        {
            // The value under key 3 is compared with AcSystem.Number, so it must convert to the
            // same string the systems hold. Keys 300 and 301 are unboxed straight to the enums, so
            // they must hold those enums or their underlying type, or the casts throw
            // InvalidCastException.
            var systemNumber = ConvertUtilities.ConvertToString(acImportData[3]);
            var acType = (AcTypeKeys)acImportData[300];
            var machineryKeys = (AcClassificationKeys)acImportData[301];

            // 室外機の場合
            switch (machineryKeys)
            {
                // For an outdoor unit the system object is taken from backupProject, its earlier
                // outdoor selection is cleared, and that same object then replaces the project's
                // system with the matching number.
                case AcClassificationKeys.室外機:
                {
                    // 現状からバックアッププロジェクトにある同じ系統の選定情報クリア
                    var backupAcSystem = System.Linq.Enumerable.FirstOrDefault(this.backupProject.AcContainer.Systems, item => item.Number == systemNumber);
                    // Clears the backup system's outdoor selection against the backup appliance
                    // list before the new selection is appended further down in this case.
                    backupAcSystem.RemoveOutdoorApplianceInfoList(this.backupProject.ApplianceContainer.AppInfos);

                    // 同系統があったら差し替える。
                    var acSystem = System.Linq.Enumerable.FirstOrDefault(this.project.AcContainer.Systems, item => item.Number == systemNumber);
                    // Removing the current match first keeps the project from holding two systems
                    // with the same number once the backup system is added.
                    if (acSystem != null)
                    {
                        this.project.AcContainer.Systems.Remove(acSystem);
                    }
                    this.project.AcContainer.Systems.Add(backupAcSystem);

                    // 選定機器情報追加

                    #region 選定機器取得

                    ApplianceInfo applianceInfo = null;

                    // 機種集計システムの場合
                    if (acType == AcTypeKeys.マルチエアコン)
                    {
                        // Multi air-conditioner rows are searched by outdoor model number. Every
                        // other type is searched by set model number.
                        applianceInfo = this.GetMultiSelectionInfo(acImportData);
                    }
                    else
                    {
                        applianceInfo = this.GetPackageSelectionInfo(acImportData);
                    }
                    // Key 309 is written before the fallback replaces a null. It keeps, in the row
                    // itself, whether a catalog spec was found or the placeholder from
                    // GetNoMakerDataApplianceInfo was used.
                    acImportData[309] = applianceInfo != null;
                    if (applianceInfo == null)
                    {
                        // Reached when no catalog matched, or when the matching catalog cannot be
                        // loaded and the search returned null early.
                        applianceInfo = GetNoMakerDataApplianceInfo(acImportData);
                    }

                    #endregion

                    // The new appliance uid is appended to the system's list. The selection below
                    // becomes both the current and the previous outdoor selection, so both start
                    // as the same object.
                    backupAcSystem.OutdoorApplianceInfoUids.Add(applianceInfo.Uid);
                    var selectionInfo = applianceInfo.SelectionInfo;
                    backupAcSystem.OutdoorSelectionInfo = selectionInfo;
                    backupAcSystem.PreOutdoorSelectionInfo = backupAcSystem.OutdoorSelectionInfo;

                    // Update runs once the system has been replaced and its selection filled in.
                    this.project.Update();
                    break;
                }

                // 室内機の場合
                case AcClassificationKeys.室内機:
                    // 室内機はゾーンに対して入れる
                    var systemForIndoor = System.Linq.Enumerable.FirstOrDefault(this.project.AcContainer.Systems, item => item.Number == systemNumber);
                    if (systemForIndoor != null)
                    {
                        // 室ID
                        var roomUid = this.ObjectToGuid(acImportData[200]);
                        if (roomUid != Guid.Empty)
                        {
                            #region 室の復元
                            // The parent room keeps the ZoneUid it had in the backup, and that
                            // zone then decides the zone for every listed room and for the zone
                            // appliance.
                            var parentRoom = this.RestoreAcRoom(roomUid);
                            if (parentRoom != null)
                            {
                                // 室内機室ID一覧
                                var indoorRoomUids = (List<Guid>)acImportData[311];
                                // ゾーネットの室をSEACDに登録
                                foreach (var zonetRoomUid in indoorRoomUids)
                                {
                                    var zonetRoom = this.RestoreAcRoom(zonetRoomUid, parentRoom.ZoneUid);
                                    if (zonetRoom == null)
                                    {
                                        zonetRoom = new AcRoom() { Uid = zonetRoomUid, ZoneUid = parentRoom.ZoneUid };
                                        this.project.AcContainer.Rooms.Add(zonetRoom);
                                    }
                                }
                                #endregion

                                // The zone is looked up in the project first and then in the
                                // backup. If neither has it, the rooms stay registered but no
                                // appliance is added.
                                var zone = this.RestoreAcZone(parentRoom.ZoneUid);
                                if (zone != null)
                                {
                                    // ゾーン機器の登録・取得
                                    var zoneAppliance = this.AddZoneAppliance(zone.Uid, systemForIndoor.Uid);

                                    if (zoneAppliance != null)
                                    {
                                        // 室内機情報作成
                                        var zoneApplianceInfo = new ZoneApplianceInfo();

                                        #region 選定機器取得

                                        ApplianceInfo applianceInfo = null;

                                        // 機種集計システムの場合
                                        if (acType == AcTypeKeys.マルチエアコン)
                                        {
                                            applianceInfo = this.GetMultiSelectionInfo(acImportData);
                                        }
                                        else
                                        {
                                            applianceInfo = this.GetPackageSelectionInfo(acImportData);
                                        }
                                        acImportData[309] = applianceInfo != null;
                                        if (applianceInfo == null)
                                        {
                                            applianceInfo = GetNoMakerDataApplianceInfo(acImportData);
                                        }

                                        #endregion

                                        // The info points at the appliance by uid. Its previous
                                        // selection starts as the same object as its current
                                        // selection.
                                        zoneApplianceInfo.ApplianceInfoUid = applianceInfo.Uid;
                                        zoneApplianceInfo.SelectionInfo = applianceInfo.SelectionInfo;
                                        zoneApplianceInfo.PreSelectionInfo = zoneApplianceInfo.SelectionInfo;
                                        zoneAppliance.Infos.Add(zoneApplianceInfo);
                                    }
                                }
                            }

                        }
                    }
                    // Update runs for every indoor row, including rows that were skipped because
                    // the system or room was missing.
                    this.project.Update();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 新規系統に対するAC機器取込
        /// </summary>
        /// <param name="acImportData"></param>
        void AcNewImport(IDictionary<int, object> acImportData)
        {
            var systemNumber = ConvertUtilities.ConvertToString(acImportData[3]);
            var systemName = ConvertUtilities.ConvertToString(acImportData[5]);
            var packageModelNumber = ConvertUtilities.ConvertToString(acImportData[10]);

            var acType = (AcTypeKeys)acImportData[300];
            var machineryKeys = (AcClassificationKeys)acImportData[301];

            // 室外機の場合
            switch (machineryKeys)
            {
                // A new system is created for every outdoor row, with no check for an existing
                // system of the same number. The capacity-ratio check is switched on, and its
                // limits come from AppConfig, defaulting to 50 and 130 when unset.
                case AcClassificationKeys.室外機:
                {
                    // 系統運転計画セット
                    var acSystem = new AcSystem(false)
                    {
                        Number = systemNumber,
                    };
                    // 計画設定初期化
                    acSystem.OutdoorCalcCondition.IsOutdoorApplianceCapacityRatio = true;
                    acSystem.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMin = AppConfig.Current.GetValue("DefaultOutdoorApplianceCapacityRatioMin", 50M);
                    acSystem.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMax = AppConfig.Current.GetValue("DefaultOutdoorApplianceCapacityRatioMax", 130M);
                    // The system is added to the project before the selection lookup, so the
                    // fallback path still leaves it registered.
                    this.project.AcContainer.Systems.Add(acSystem);

                    // 選定機器情報追加

                    #region 選定機器取得

                    ApplianceInfo applianceInfo = null;

                    // 機種集計システムの場合
                    if (acType == AcTypeKeys.マルチエアコン)
                    {
                        applianceInfo = this.GetMultiSelectionInfo(acImportData);
                    }
                    else
                    {
                        applianceInfo = this.GetPackageSelectionInfo(acImportData);
                    }
                    // Unlike AcExistImport, this path does not record in key 309 whether a catalog
                    // match was found.
                    if (applianceInfo == null)
                    {
                        applianceInfo = this.GetNoMakerDataApplianceInfo(acImportData);
                    }
                    #endregion

                    // Same wiring as for an existing system: the appliance uid is appended, and
                    // the current and previous outdoor selection share one object.
                    acSystem.OutdoorApplianceInfoUids.Add(applianceInfo.Uid);
                    var selectionInfo = applianceInfo.SelectionInfo;
                    acSystem.OutdoorSelectionInfo = selectionInfo;
                    acSystem.PreOutdoorSelectionInfo = acSystem.OutdoorSelectionInfo;

                    // システム配管長の初期化（メーカーデータの配管長はエラーの原因になるのでデフォルト値として適当な値を入れておく）
                    acSystem.Correction.OutdoorPipeLength = AcSystemCorrection.GetDefaultPipeLength(applianceInfo.SelectionInfo.Group.EqCategoryCode);

                    // Update runs after the pipe length default has been set.
                    project.Update();
                    break;
                }

                // 室内機の場合
                case AcClassificationKeys.室内機:
                    // 室内機はゾーンに対して入れる
                    var systemForIndoor = System.Linq.Enumerable.FirstOrDefault(this.project.AcContainer.Systems, item => item.Number == systemNumber);
                    if (systemForIndoor != null)
                    {
                        // 室ID
                        var roomUid = this.ObjectToGuid(acImportData[200]);
                        if (roomUid != Guid.Empty)
                        {
                            // ゾーネットゾーンID
                            Guid zoneUid = this.ObjectToGuid(acImportData[312]);

                            // 保存されている室ID情報を元にゾーンを復元
                            if (zoneUid != Guid.Empty)
                            {
                                var zone = this.RestoreAcZone(zoneUid);
                                if (zone == null)
                                {
                                    zoneUid = Guid.Empty;
                                }
                                else
                                {
                                    // AddAcRoom never consults the backup. It uses the project
                                    // room if present, or creates a bare one, and sets its
                                    // ZoneUid.
                                    this.AddAcRoom(roomUid, zoneUid);
                                }
                            }
                            // ゾーネットと紐付くゾーンが記録されていない場合もしくは
                            // 紐付く情報がなかった場合
                            if (zoneUid == Guid.Empty)
                            {
                                var zoneName = ConvertUtilities.ConvertToString(acImportData[2]);
                                // The new zone is bound to this system. Its uid is read back from
                                // the object so that the rooms and the appliance use the same key.
                                var acZone = new AcZone()
                                {
                                    SystemUid = systemForIndoor.Uid,
                                };
                                this.project.AcContainer.Zones.Add(acZone);
                                zoneUid = acZone.Uid;

                                this.AddAcRoom(roomUid, zoneUid);
                            }

                            // 室内機室ID一覧
                            var indoorRoomUids = (List<Guid>)acImportData[311];
                            // ゾーネットの室をSEACDに登録
                            foreach (var zonetRoomUid in indoorRoomUids)
                            {
                                // Every listed room is assigned to the resolved zone and created
                                // if missing. Unlike the existing-system path, no room is taken
                                // from the backup here.
                                this.AddAcRoom(zonetRoomUid, zoneUid);
                            }

                            // ゾーン機器を登録（取得はしない）
                            var zoneAppliance = this.AddZoneAppliance(zoneUid, systemForIndoor.Uid);

                            if (zoneAppliance != null)
                            {
                                // 室内機情報作成
                                var zoneApplianceInfo = new ZoneApplianceInfo();

                                #region 選定機器取得

                                ApplianceInfo applianceInfo = null;

                                // 機種集計システムの場合
                                if (acType == AcTypeKeys.マルチエアコン)
                                {
                                    applianceInfo = this.GetMultiSelectionInfo(acImportData);
                                }
                                else
                                {
                                    applianceInfo = this.GetPackageSelectionInfo(acImportData);
                                }
                                if (applianceInfo == null)
                                {
                                    applianceInfo = this.GetNoMakerDataApplianceInfo(acImportData);
                                }
                                #endregion

                                zoneApplianceInfo.ApplianceInfoUid = applianceInfo.Uid;
                                zoneApplianceInfo.SelectionInfo = applianceInfo.SelectionInfo;
                                zoneApplianceInfo.PreSelectionInfo = zoneApplianceInfo.SelectionInfo;
                                zoneAppliance.Infos.Add(zoneApplianceInfo);
                            }
                            // Update only runs when the room uid was set. A skipped indoor row
                            // leaves the project untouched.
                            project.Update();
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 室の復元
        /// </summary>
        /// <param name="roomUid">室UID</param>
        AcRoom RestoreAcRoom(Guid roomUid)
        {
            // Returns the project's room if there is one. Otherwise the backup's room object is
            // added to the project and returned with its ZoneUid unchanged. Null means neither
            // project has the uid.
            AcRoom room = this.project.AcContainer.Rooms.TryItem(roomUid);
            if (room == null)
            {
                room = this.backupProject.AcContainer.Rooms.TryItem(roomUid);
                if (room != null)
                {
                    this.project.AcContainer.Rooms.Add(room);
                }
            }
            return room;
        }

        /// <summary>
        /// 室の復元
        /// </summary>
        /// <param name="roomUid">室UID</param>
        /// <param name="zoneUid">ゾーンUID</param>
        AcRoom RestoreAcRoom(Guid roomUid, Guid zoneUid)
        {
            // Same lookup as the one-argument overload, but any room found, including one already
            // in the project, gets its ZoneUid overwritten. Only null is returned without a
            // change.
            AcRoom room = this.project.AcContainer.Rooms.TryItem(roomUid);
            if (room == null)
            {
                room = this.backupProject.AcContainer.Rooms.TryItem(roomUid);
                if (room != null)
                {
                    this.project.AcContainer.Rooms.Add(room);
                }
            }
            if (room != null)
            {
                room.ZoneUid = zoneUid;
            }
            return room;
        }

        /// <summary>
        /// ゾーンの復元
        /// </summary>
        /// <param name="zoneUid">ゾーンUID</param>
        AcZone RestoreAcZone(Guid zoneUid)
        {
            // The project is searched first, then the backup. A backup zone is added to the
            // project as the same object. Null is returned when neither holds the uid.
            AcZone zone = this.project.AcContainer.Zones.TryItem(zoneUid);
            if (zone == null)
            {
                zone = this.backupProject.AcContainer.Zones.TryItem(zoneUid);
                if (zone != null)
                {
                    this.project.AcContainer.Zones.Add(zone);
                }
            }
            return zone;
        }

        /// <summary>
        /// 室に対するゾーンIDを登録
        /// </summary>
        /// <param name="roomUid"></param>
        /// <param name="zoneUid"></param>
        void AddAcRoom(Guid roomUid, Guid zoneUid)
        {
            // A room is created when missing and its zone is always overwritten. A room that was
            // in another zone moves to this one.
            AcRoom zonetRoom = this.project.AcContainer.Rooms.TryItem(roomUid);
            if (zonetRoom == null)
            {
                zonetRoom = new AcRoom() { Uid = roomUid };
                this.project.AcContainer.Rooms.Add(zonetRoom);
            }
            zonetRoom.ZoneUid = zoneUid;
        }

        /// <summary>
        /// ゾーン機器を登録
        /// </summary>
        /// <param name="zoneUid"></param>
        /// <param name="systemUid"></param>
        ZoneAppliance AddZoneAppliance(Guid zoneUid, Guid systemUid)
        {
            // Lookup and creation both use the zone uid as the appliance uid. SystemUid is
            // overwritten on every call, so the last system attached to a zone wins.
            var zoneAppliance = this.project.ApplianceContainer.ZoneApps.TryItem(zoneUid);
            if (zoneAppliance == null)
            {
                zoneAppliance = new ZoneAppliance() { Uid = zoneUid };
                this.project.ApplianceContainer.ZoneApps.Add(zoneAppliance);
            }
            zoneAppliance.SystemUid = systemUid;
            return zoneAppliance;
        }

        /// <summary>
        /// 機種集計から取得したデータより機器選定を作成する
        /// </summary>
        /// <param name="acImportData"></param>
        ApplianceInfo GetMultiSelectionInfo(IDictionary<int, object> acImportData)
        {
            // Key 0 becomes the ApplianceInfo number. Key 5 is matched against the outdoor model
            // number of each spec.
            var eqCode = ConvertUtilities.ConvertToString(acImportData[0]);
            var modelNumber = ConvertUtilities.ConvertToString(acImportData[5]);

            // マスター三菱カタログ取得
            var makerMitsubishi = MasterData.Current.EqData.MakerContainer.Items.TryItem(this.MasterMitsubishiUid);
            // If the master maker is not in MasterData, null is returned at once and the caller
            // falls back.
            if (makerMitsubishi != null)
            {
                // Only catalogs that contain AC appliances are searched, newest CreationDate
                // first. When a model is in two catalogs, the newer one wins.
                var catalogs = makerMitsubishi.Catalogs.Where(item => item.AcApplianceExists)
                                                       .OrderByDescending(item => item.CreationDate);
                // 使用可能な三菱カタログ内を探索
                foreach (var catalog in catalogs)
                {
                    // Catalogs whose Entity is null are passed over.
                    if (catalog.Entity != null)
                    {
                        // A spec matches only if its outdoor model number equals the row's and it
                        // supports the building's power supply frequency.
                        var spec = catalog.Entity.ApplianceSpecs.FirstOrDefault(item =>
                                item.GetStringValue(ApplianceSpecItemKeys.AirConOutdoorModelNumber) == modelNumber
                                && ApplianceContainer.ContainsPowerSupply(item, this.project.BuildingInfo.PowerSupplyFrequency));
                        // 型番が見つかったら機器を作る
                        if (spec != null)
                        {
                            // The path runs from spec to spec-group entry to group, so that the
                            // group's catalog can be checked.
                            var spgrp = catalog.Entity.ApplianceSpecGroups.FirstOrDefault(item => item.SpecKey == spec.Key);
                            var group = catalog.Entity.ApplianceGroups.FirstOrDefault(item => item.Key == spgrp.GroupKey);

                            // マスター以外はスルー
                            var cataLog = makerMitsubishi.Catalogs.TryItem(group.CatalogUid);
                            // A spec whose group belongs to another catalog is skipped, and the
                            // search moves on to the next, older catalog.
                            if (cataLog.Uid == catalog.Uid)
                            {
                                // 機器の仕様を持つのは、計画モードのみ、解析データをロードしなければストックダウンロードされない
                                if (!ApplianceContainer.IsMakerCatalogCanLoad(catalog))
                                {
                                    // Returning here ends the whole search, even if an older
                                    // catalog might also match, and the caller uses the fallback.
                                    return null;
                                }
                                // Recordを保留する
                                Project.PauseRecord();
                                // IZ-74636 流用関連 改定時の流用条件が、ユーザー定義機器の取り扱い変更により想定通りにならない まずは速やかな対応を行う
                                var clonedSpec = spec.DeepClone<ApplianceSpec>();
                                // Recordの保留を止める
                                Project.ResumeRecord();

                                // The cloned spec is also stored under key 308 of the row.
                                acImportData[308] = clonedSpec;

                                // マスターはそのまま新規作成
                                var selectionInfo = ApplianceSelectionInfo.CreateItem(catalog, group.Key);
                                // 機器情報の選定情報は流用元と異なる場合のみ新規作成
                                selectionInfo = project.ApplianceContainer.AddSelectionInfo(selectionInfo);
                                // The new info gets the cloned spec and whatever selection
                                // AddSelectionInfo returned. It is added to the project's AppInfos
                                // before being returned.
                                var applianceInfo = new ApplianceInfo() { SelectionInfo = selectionInfo, Spec = clonedSpec, Number = eqCode };
                                this.project.ApplianceContainer.AppInfos.Add(applianceInfo);
                                return applianceInfo;
                            }
                        }
                    }
                }
            }
            // Reached when the maker is missing or no catalog yields a usable spec.
            return null;
        }

        /// <summary>
        /// パッケージ取込
        /// </summary>
        /// <param name="acImportData"></param>
        ApplianceInfo GetPackageSelectionInfo(IDictionary<int, object> acImportData)
        {
            // Key 10 (the set model number) picks the candidate specs. Key 5 is only used to
            // choose among them for an outdoor unit.
            var eqCode = ConvertUtilities.ConvertToString(acImportData[0]);
            var modelNumber = ConvertUtilities.ConvertToString(acImportData[5]);
            var setModelNumber = ConvertUtilities.ConvertToString(acImportData[10]);

            // The classification decides below whether the outdoor spec itself or a paired indoor
            // spec is chosen.
            var machineryKeys = (AcClassificationKeys)acImportData[301];

            // マスター三菱カタログ取得
            var makerMitsubishi = MasterData.Current.EqData.MakerContainer.Items.TryItem(this.MasterMitsubishiUid);
            if (makerMitsubishi != null)
            {
                // Same catalog order as GetMultiSelectionInfo: AC catalogs only, newest
                // CreationDate first.
                var catalogs = makerMitsubishi.Catalogs.Where(item => item.AcApplianceExists)
                                                       .OrderByDescending(item => item.CreationDate);
                // 使用可能な三菱カタログ内を探索
                foreach (var catalog in catalogs)
                {
                    if (catalog.Entity != null)
                    {
                        // セット型番を同じ型番があるか、洗い出し
                        var specs = catalog.Entity.ApplianceSpecs.Where(item => item.GetStringValue(ApplianceSpecItemKeys.AirConSetModelNumber) == setModelNumber
                                            && ApplianceContainer.ContainsPowerSupply(item, this.project.BuildingInfo.PowerSupplyFrequency));
                        // 該当したとき
                        if (specs.Any())
                        {
                            // 構成下のとき
                            ApplianceSpec spec =null;
                            // For an outdoor unit, the set match whose outdoor model number equals
                            // key 5 is preferred, else the first set match. If specs A and B share
                            // the set model and the row names B's model, B is chosen; if it names
                            // neither, A is chosen.
                            if (machineryKeys == AcClassificationKeys.室外機)
                            {
                                // 同じ型下があるかの洗い出し 
                                var s = specs.FirstOrDefault(item => item.GetStringValue(ApplianceSpecItemKeys.AirConOutdoorModelNumber) == modelNumber);
                                if (s == null)
                                {
                                    spec = specs.FirstOrDefault();
                                }
                                else
                                {
                                    spec = s;
                                }
                            }
                            else
                            {
                                // For an indoor unit, the first set match's key is treated as the
                                // set key. Its AcSetCombinations are joined to specs by SpecKey,
                                // and the first joined spec that supports the power supply
                                // frequency is used.
                                var outdoorSpecKey = specs.Select(item => item.Key).FirstOrDefault();
                                spec = catalog.Entity.AcSetCombinations.Where(item => item.SetSpecKey == outdoorSpecKey).Join(
                                catalog.Entity.ApplianceSpecs, acSetCombination => acSetCombination.SpecKey, applianceSpec => applianceSpec.Key,
                                (acSetCombination, applianceSpec) => applianceSpec).FirstOrDefault(item => ApplianceContainer.ContainsPowerSupply(item, this.project.BuildingInfo.PowerSupplyFrequency));
                            }
                            // No spec here moves the search on to the next catalog.
                            if (spec != null)
                            {
                                // 三菱グループ走査後、カタログ取得
                                var group = catalog.Entity.ApplianceGroups.Join(
                                    catalog.Entity.ApplianceSpecGroups.Where(item => item.SpecKey == spec.Key), applianceGroup => applianceGroup.Key, applianceSpecGroup => applianceSpecGroup.GroupKey,
                                    (applianceGroup, applianceSpecGroup) => applianceGroup).FirstOrDefault();
                                if (group != null)
                                {
                                    //マスター以外はスルー
                                    var makerMitsubishiCataLog = makerMitsubishi.Catalogs.TryItem(group.CatalogUid);
                                    // As in the multi search, a group from another catalog is
                                    // skipped.
                                    if (makerMitsubishiCataLog.Uid == catalog.Uid)
                                    {
                                        // 機器の仕様を持つのは、計画モードのみ、解析データをロードしなければストックダウンロードされない
                                        if (!ApplianceContainer.IsMakerCatalogCanLoad(makerMitsubishiCataLog))
                                        {
                                            // A catalog that cannot be loaded ends the search with
                                            // null, and the caller falls back.
                                            return null;
                                        }
                                        // Recordを保留する
                                        Project.PauseRecord();
                                        // IZ-74636 流用関連 改定時の流用条件が、ユーザー定義機器の取り扱い変更により想定通りにならない まずは速やかな対応を行う
                                        var clonedSpec = spec.DeepClone<ApplianceSpec>();
                                        // Recordの保留を止める
                                        Project.ResumeRecord();

                                        // The cloned spec is recorded under key 308 of the row, as
                                        // in the multi search.
                                        acImportData[308] = clonedSpec;

                                        // マスターはそのまま新規作成
                                        var selectionInfo = ApplianceSelectionInfo.CreateItem(catalog, group.Key);
                                        // 機器情報の選定情報は流用元と異なる場合のみ新規作成
                                        selectionInfo = project.ApplianceContainer.AddSelectionInfo(selectionInfo);

                                        // The info is built from the cloned spec and the selection
                                        // AddSelectionInfo returned. It is added to the project
                                        // before being returned.
                                        var applianceInfo = new ApplianceInfo() { SelectionInfo = selectionInfo, Spec = clonedSpec, Number = eqCode };
                                        this.project.ApplianceContainer.AppInfos.Add(applianceInfo);
                                        return applianceInfo;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when the maker is missing or no catalog gives a set match, spec and group that
            // pass every check.
            return null;
        }

        #endregion
    }
}
