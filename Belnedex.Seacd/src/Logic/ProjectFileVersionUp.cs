/*
 * Brings a loaded Project up to the current file format by running a chain of migration steps, one
 * per format version. ConvertV1 and ConvertV2 each build an ordered list of Converter entries that
 * pair a target version with an optional action. They run every action whose target is above the
 * project's stored FormatVersion and record the new version after each one. The step methods
 * change the project in place: they relink appliance selections to catalogs in master data, copy
 * or reset spec values, rebuild ventilation systems, zones and airflow junctions, and fill new
 * fields with defaults. The public category predicates at the end classify appliance category
 * codes for most steps, and ConvertV2 points Project.Current at the project being converted until
 * it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// ProjectSeed クラスの FormatVersion 更新処理を行うクラスです。</summary>
    public static class ProjectFileVersionUp
    {
        /// <summary>
        /// バージョン 0.9.0.0 の ProjectSeed を バージョン 1.0.0.0 に変換します。 </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_0_9_0_0_To_1_0_0_0(Project project)
        {
            // 建築概要の官庁
            project.BuildingInfo.StabroNumber = ModelConstants.StabroNumbers.平成27年版;
        }

        /// <summary>
        /// バージョン 1.0.0.0 の ProjectSeed を バージョン 1.0.1.0 に変換します。 </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_1_0_0_0_To_1_0_1_0(Project project)
        {
            // 建築概要の風量出力
            project.BuildingInfo.AirVolumeOutput = ModelConstants.AirVolumeOutput.機器仕様;

            #region 補正後の空調機外気量を機器仕様の値へ設定

            // This flattens every room's appliance infos so that each linked appliance is visited
            // once per room link.
            var roomApps =
                from room in project.ApplianceContainer.RoomApps
                from info in room.Infos
                select info;

            // Each pass handles one room-to-appliance link. The spec is changed in place through
            // appInfo.Spec, so an appliance reached through more than one link goes through the
            // correction once per link.
            foreach (var roomAppInfo in roomApps)
            {
                // 対象系統の取得
                var appInfo = project.ApplianceContainer.AppInfos.TryItem(roomAppInfo.ApplianceInfoUid);
                // Both lookups go through the project's own containers. The null check that
                // follows skips any link whose appliance or selection uid resolves to nothing, so
                // stale links are passed over rather than corrected.
                var selectionInfo = project.ApplianceContainer.SelectionInfos.TryItem(roomAppInfo.SelectionInfoUid);

                // A link is corrected only when it resolves to an appliance, a selection in a
                // ventilation category and a ventilation system. Any missing piece leaves that
                // appliance's spec untouched for this link.
                if (appInfo == null || selectionInfo == null) { continue; }
                // Only ventilation-category appliances carry the outdoor-air volume that is being
                // recomputed here.
                if (IsVAppliance(selectionInfo.Group.CategoryCode) == false) { continue; }

                // A missing VSystemUid maps to Guid.Empty, which is looked up like any other key.
                var vSystem = project.VContainer.Systems.TryItem(roomAppInfo.VSystemUid ?? Guid.Empty);
                // The order below matters. The corrected volume is computed from the spec and
                // stored with the system's AirSectionType first, and only after that write is
                // AirFlowRateForAc read for the copy into OutdoorAirFlowVolumeForAc.
                if (vSystem == null) { continue; }

                // 補正後の外気量を取得
                var designingAirVolume = ApplianceContainer.GetDesigningAirVolume(appInfo.Spec, vSystem.AirSectionType);
                // 補正後の外気量を機器風量に設定
                ApplianceContainer.SetAirVolume(appInfo.Spec, vSystem.AirSectionType, designingAirVolume);

                // 機器風量の値を給排気空調機風量に設定
                var outsideIntakeAirVolumeForAc = appInfo.Spec.GetIntNValue(ApplianceSpecItemKeys.AirFlowRateForAc);
                // The outdoor-air volume for AC is made equal to the corrected appliance air
                // volume, so the two stay consistent.
                appInfo.Spec.SetValue(ApplianceSpecItemKeys.OutdoorAirFlowVolumeForAc, outsideIntakeAirVolumeForAc);
            }
            #endregion

            // 室の負荷値を変換する
            foreach (var room in project.RoomContainer.Items)
            {
                // Every room in RoomContainer has its local load converted exactly once here. The
                // conversion itself is done by the load object, and this loop only makes sure each
                // room reaches it.
                room.LocalLoad.Convert();
            }

            // プロジェクトプロパティの顕熱負荷割増率の設定値を変更
            project.Properties.RoomSHLoadCorrectionCoef.SetDefaultValue();

            // カタログが未設定のメーカー機器を対象とする
            var acInfos =
                from info in project.ApplianceContainer.SelectionInfos
                where info?.Maker != null && info.Group?.CatalogUid == Guid.Empty
                select info;

            // 最新のカタログから機器区分を探して、カタログUIDを設定する
            foreach (var acInfo in acInfos)
            {
                // Catalogs are tried in the order GetLatestCatalogCollection returns them. The
                // first catalog that contains the group key wins, and later ones are ignored.
                foreach (var catalog in acInfo.Maker.GetLatestCatalogCollection())
                {
                    // The where filter above already ensures Maker is set and the group's
                    // CatalogUid is empty. TryItem looks up the stored group key in this catalog's
                    // appliance groups, and a null result moves on to the next catalog.
                    var group = catalog.Entity.ApplianceGroups.TryItem(acInfo?.Group?.Key);
                    if (group != null)
                    {
                        // Only CatalogUid is written. The group's key, names and every other
                        // stored field of the selection keep the values read from the file.
                        acInfo.Group.CatalogUid = group.CatalogUid;
                        break;
                    }
                }
            }

            // 空調室内機に対して室内機種別 (床置:1, 天カセ:2, その他:3) のデフォルト値を設定する
            var indoorInfos =
                from info in project.ApplianceContainer.SelectionInfos
                where info.IsMakerData == false
                select info.Group;
            // Only non-maker (generic) groups in the outdoor-air-unit or heat-exchanger categories
            // get the default location type.
            var oaaOrHexGroups =
                from item in indoorInfos
                where IsOAAOrHEX(item.CategoryCode)
                select item;
            // Both queries are deferred, so they are evaluated here against the selection list as
            // it stands after the catalog pass above. Only groups of selections whose IsMakerData
            // is false are considered.
            foreach (var group in oaaOrHexGroups)
            {
                // Every qualifying group gets this one location type and loses any value it
                // already held. The category filter uses IsOAAOrHEX, so 全熱交換機00, 全熱交24時換気付, 外調機02
                // and 送風機_00 groups are all covered.
                group.AcIndoorLocationType = EqDataConstants.AcIndoorLocationTypes.床吊;
            }
        }

        /// <summary>
        /// バージョン 1.0.1.0 の ProjectSeed を バージョン 1.0.2.0 に変換します。 </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_1_0_1_0_To_1_0_2_0(Project project)
        {
            // This is the generic maker whose catalog supplies default outdoor-air-unit and
            // heat-exchanger figures. If it is not in master data, the step changes nothing.
            var genericMakerUid = new Guid("95D2767E-CAC8-4F25-996E-13BAA037CD42");
            // The maker is looked up by Uid in the global master data, not in the project. The
            // figures copied below therefore come from the master data loaded at conversion time
            // and not from anything saved in the file.
            var maker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == genericMakerUid);
            if (maker == null) { return; }

            // Only the maker's first catalog is used as the figure source.
            var catalog = maker.Catalogs.FirstOrDefault();

            // IsOAA accepts 外調機02 and 送風機_00. Excluding 送風機_00 leaves 外調機02, so this takes the
            // first outdoor-air-unit group in the catalog's group order.
            var oaGroup = catalog.Entity.ApplianceGroups.FirstOrDefault(group => IsOAA(group.CategoryCode) && group.CategoryCode != EqDataConstants.ApplianceCategoryCodes.送風機_00);
            // CreateItem builds a selection object for that group only to read its two figure
            // strings. It is never added to the project's SelectionInfos.
            var oaInfo = ApplianceSelectionInfo.CreateItem(catalog, oaGroup.Key);

            // IsHEX also accepts 外調機02, so excluding IsOAA leaves the first 全熱交換機00 or 全熱交24時換気付
            // group as the heat-exchanger figure source.
            var hexGroup = catalog.Entity.ApplianceGroups.FirstOrDefault(group => IsHEX(group.CategoryCode) && !IsOAA(group.CategoryCode));
            var hexInfo = ApplianceSelectionInfo.CreateItem(catalog, hexGroup.Key);

            // Every selection in the project is visited, whatever its maker or catalog. The branch
            // is chosen only by the stored group's category code.
            foreach (var selection in project.ApplianceContainer.SelectionInfos)
            {
                // Old files held one figure. The two outdoor-air categories take both view figures
                // from the generic catalog, and every other category copies its single figure into
                // the view that matches its kind.
                switch (selection.Group.CategoryCode)
                {
                    // A selection in the outdoor-air category takes both figures from the generic
                    // outdoor-air source and drops whatever figures it held before.
                    case EqDataConstants.ApplianceCategoryCodes.外調機02:
                        selection.FigureDxfZipBase64V = oaInfo.FigureDxfZipBase64V;
                        selection.FigureDxfZipBase64AC = oaInfo.FigureDxfZipBase64AC;
                        break;
                    // Only 全熱交換機00 is matched here. 全熱交24時換気付 falls to the default branch and,
                    // being a ventilation category, copies its own single figure into its V view.
                    case EqDataConstants.ApplianceCategoryCodes.全熱交換機00:
                        selection.FigureDxfZipBase64V = hexInfo.FigureDxfZipBase64V;
                        selection.FigureDxfZipBase64AC = hexInfo.FigureDxfZipBase64AC;
                        break;
                    default:
                        // Example: a 排気ファン_20 selection is a ventilation category, so its old
                        // FigureDxfZipBase64 becomes its V figure. An indoor AC unit is not, so
                        // the same string becomes its AC figure. The other view field is left as
                        // it was.
                        if (IsVAppliance(selection.Group.CategoryCode))
                        {
                            selection.FigureDxfZipBase64V = selection.FigureDxfZipBase64;
                        }
                        else
                        {
                            selection.FigureDxfZipBase64AC = selection.FigureDxfZipBase64;
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// バージョン 1.0.2.0 の ProjectSeed を バージョン 1.0.3.0 に変換します。 </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_1_0_2_0_To_1_0_3_0(Project project)
        {
            // The three Uids are compared only against stored selection data in the first loop:
            // one identifies the maker, one the catalog selections are taken off, and one the
            // catalog they are moved to.
            var daikinMakerUid = new Guid("791D4D53-7162-4C5A-BEA1-2CF238C5A74D");
            var newMultiGroupCatalogUid = new Guid("E5C5A75A-6A33-403A-994E-115A0E60AC2A");
            var oiMultiGroupCatalogUid = new Guid("9D2C93D5-AD91-4345-B3EC-433A5EB3EA57");
            // The filter uses MakerUid, so only this maker's selections are checked. The loop body
            // reassigns CatalogUid only. The group key, names and catalog description fields stay
            // as stored until the refresh block below.
            foreach (var item in project.ApplianceContainer.SelectionInfos.Where(info => info.MakerUid == daikinMakerUid))
            {
                // Only items on the retired multi catalog are moved. Items on any other catalog of
                // this maker are left unchanged.
                if (item.Group.CatalogUid == oiMultiGroupCatalogUid)
                {
                    // 旧カタログから新カタログへ移管
                    item.Group.CatalogUid = newMultiGroupCatalogUid;
                    continue;
                }
            }
            {
                // 最終選定結果の選定カタログ改訂日
                var toshibaMakerGuid = new Guid("6404FBCD-4BFA-440E-91D3-35E03C6CEFFC");
                // Each cutoff date is paired with the maker Uid declared just above it. They are
                // used only in the fallback search for groups that no longer appear in any current
                // catalog of their maker.
                var newToshibaCatalogUpdateDate = new DateTime(2018,9,27);

                var hitachiMakerGuid = new Guid("C8C68DCB-608E-4A96-9703-9E5C72DDA25E");
                var newHitachiCatalogUpdateDate = new DateTime(2018,12,13);

                // Selections without a resolved Maker are skipped, because both searches below
                // read the maker's entities and catalogs.
                foreach (var info in project.ApplianceContainer.SelectionInfos.Where(info => info.Maker != null))
                {
                    // isFound records whether the search of current catalogs succeeded. It alone
                    // decides whether the older-catalog search below runs for this selection.
                    var isFound = false;
                    // The current catalogs are searched first. The first one that contains the
                    // group key is taken, and the catalog identity fields are refreshed from it.
                    foreach (var entity in info.Maker.Entities)
                    {
                        // The maker's entities are searched in list order. When several contain
                        // the same group key, the first one in that order decides which catalog
                        // the selection is bound to.
                        var group = entity.ApplianceGroups.TryItem(info.Group.Key);
                        if (group != null)
                        {
                            // The comparison avoids writing CatalogUid when it already matches.
                            // The type key, type name and issued date below are refreshed in both
                            // cases.
                            if (info.Group.CatalogUid != group.CatalogUid)
                            {
                                info.Group.CatalogUid = group.CatalogUid;
                            }
                            // The matched group's catalog is assumed to be among the maker's
                            // catalogs.
                            var catalog = info.Maker.Catalogs.FirstOrDefault(item => item.Uid == group.CatalogUid);
                            // These fields are taken from the catalog record that owns the matched
                            // group. After this step a found selection's description fields agree
                            // with the catalog its CatalogUid points at.
                            info.CatalogEqTypeKey = catalog.EqTypeKey;
                            info.CatalogEqTypeName = catalog.EqTypeName;
                            info.CatalogIssuedDate = catalog.IssuedDate;
                            isFound = true;
                            break;
                        }
                    }

                    // When the group is gone from every current catalog, older catalogs are
                    // searched. Only catalogs created on or before a per-maker cutoff date are
                    // eligible. Other makers keep DateTime.MinValue, which admits only catalogs
                    // with that minimum date.
                    if (!isFound)
                    {
                        // 作成日以前のカタログから機器区分を探す
                        var creationDate = DateTime.MinValue;
                        if (info.MakerUid == toshibaMakerGuid)
                        {
                            creationDate = newToshibaCatalogUpdateDate;
                        }
                        else if (info.MakerUid == hitachiMakerGuid)
                        {
                            creationDate = newHitachiCatalogUpdateDate;
                        }

                        // group stays null when no eligible catalog has the key. A catalog whose
                        // Entity is null makes the null-conditional chain yield null, so the
                        // search moves on to the next catalog.
                        ApplianceGroup group = null;
                        // The first eligible catalog in the maker's list order that has the key is
                        // used.
                        foreach (var oldCatalog in info.Maker.Catalogs.Where(item => item.CreationDate <= creationDate))
                        {
                            group = oldCatalog.Entity?.ApplianceGroups.TryItem(info.Group.Key);
                            if (group != null)
                            {
                                break;
                            }
                        }

                        // Catalog fields are rewritten only if the found group belongs to a
                        // different catalog. Otherwise the item stays as it is.
                        if (group != null && info.Group.CatalogUid != group.CatalogUid)
                        {
                            // The catalog record is found again by the group's own CatalogUid, the
                            // same lookup the current-catalog branch uses. The description fields
                            // therefore come from the catalog that owns the group.
                            var foundCatalog = info.Maker.Catalogs.FirstOrDefault(item => item.Uid == group.CatalogUid);
                            info.Group.CatalogUid = group.CatalogUid;
                            info.CatalogEqTypeKey = foundCatalog.EqTypeKey;
                            info.CatalogEqTypeName = foundCatalog.EqTypeName;
                            info.CatalogIssuedDate = foundCatalog.IssuedDate;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// バージョン 1.0.3.0 の ProjectSeed を バージョン 1.0.4.0 に変換します。 </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_1_0_3_0_To_1_0_4_0(Project project)
        {
            // Systems are handled one at a time. For each one, the room appliances whose
            // AcSystemUid matches are filtered again from the whole RoomApps list.
            foreach (var acSystem in project.AcContainer.Systems)
            {
                var roomAppliances =
                    from info in project.ApplianceContainer.RoomApps
                    where info.AcSystemUid == acSystem.Uid
                    select info;

                foreach (var roomApp in roomAppliances)
                {
                    // The indoor selection is the first of the room's infos that has a uid present
                    // in SelectionInfos and a 空調室内機 category. Infos of other categories in the
                    // same room, such as ventilation units, are ignored. The Contains filter means
                    // every selection reaching the predicate comes from a uid that exists.
                    var selectionInfo =
                        (from info in roomApp.Infos
                            where project.ApplianceContainer.SelectionInfos.Contains(info.SelectionInfoUid)
                            select project.ApplianceContainer.SelectionInfos.TryItem(
                                info.SelectionInfoUid)).FirstOrDefault(info => IsAcIndoorAppliance(info.Group.CategoryCode));

                    // Rooms with no indoor unit, or whose indoor selection has no catalog entity,
                    // are skipped. They are also not marked with IsAcApplianceSelection below.
                    if (selectionInfo?.MakerCatalog == null || selectionInfo.MakerCatalog.Entity == null)
                    {
                        continue;
                    }

                    var indoorGroupKey = selectionInfo.Group.Key;
                    // This query is deferred. It is enumerated again by each Any and
                    // FirstOrDefault below, each time against the same catalog entity.
                    var acGroupCombinations = (from ac in selectionInfo.MakerCatalog.Entity.AcGroupCombinations
                        where ac.IndoorGroupKey == indoorGroupKey
                        select ac);
                    // This is read inside the room loop, so a later room of the same system
                    // compares against any outdoor selection that an earlier room has just
                    // written.
                    var outdoorSelectionInfo = project.ApplianceContainer.SelectionInfos.TryItem(acSystem.OutdoorSelectionInfoUid);

                    // If the indoor group has catalog combinations and the current outdoor group
                    // is not in any of them, the original outdoor unit is replaced. When
                    // outdoorSelectionInfo is null, no key matches, so replacement also happens.
                    if (acGroupCombinations.Any() && acGroupCombinations.Any(item => item.OutdoorGroupKey == outdoorSelectionInfo?.Group.Key) == false)
                    {
                        // Only the first outdoor appliance that is not an added appliance is
                        // removed. Added appliances stay in the system's outdoor list, and uids
                        // not present in AppInfos are filtered out first.
                        var appInfo = (from uid in acSystem.OutdoorApplianceInfoUids
                            where project.ApplianceContainer.AppInfos.Contains(uid)
                            select project.ApplianceContainer.AppInfos.TryItem(uid)).FirstOrDefault(info => info.IsAddedAppliance == false);
                        // 空調系統の室外機を削除する
                        if (appInfo != null)
                        {
                            // The uid is dropped from the system's list before the appliance
                            // leaves the container, so the system does not keep a uid for the
                            // removed appliance.
                            acSystem.OutdoorApplianceInfoUids.Remove(appInfo.Uid);
                            project.ApplianceContainer.RemoveAppInfo(appInfo.Uid);
                        }

                        // All candidates already share indoorGroupKey, so this takes the first
                        // listed combination's outdoor group.
                        var entity = acGroupCombinations.FirstOrDefault(item => item.IndoorGroupKey == indoorGroupKey);
                        // The replacement outdoor selection is built from the indoor unit's own
                        // maker catalog, so it comes from the same catalog as the indoor unit.
                        var newSelectionInfo = ApplianceSelectionInfo.CreateItem(selectionInfo.MakerCatalog, entity.OutdoorGroupKey);
                        // AddSelectionInfo may return an existing equal entry rather than the new
                        // object, so its returned Uid is used.
                        newSelectionInfo = project.ApplianceContainer.AddSelectionInfo(newSelectionInfo);
                        acSystem.OutdoorSelectionInfoUid = newSelectionInfo.Uid;

                        // IsApplianceSelection is set only on systems whose outdoor unit was
                        // replaced here. Systems whose outdoor unit already fitted keep their
                        // stored flag.
                        acSystem.IsApplianceSelection = true;
                    }
                    // This is set for every indoor room appliance of the system, whether or not
                    // the outdoor unit was replaced.
                    roomApp.IsAcApplianceSelection = true;
                }
            }
        }

        private static void Convert_1_0_5_0_To_1_0_6_0(Project project)
        {
            Convert_1_0_3_0_To_1_0_4_0(project);

            // Appliances with an empty SelectionInfoUid are filtered out up front. The rest are
            // resolved through TryItem and skipped when no selection is found.
            foreach(var appInfo in 
                    project.ApplianceContainer.AppInfos
                        .Where(info => info.SelectionInfoUid != Guid.Empty)
                    )
            {
                var selectionInfoOld = project.ApplianceContainer.SelectionInfos.TryItem(appInfo.SelectionInfoUid);
                if (selectionInfoOld == null) { continue; }

                // The old group key is captured before any change, so the comparison with the
                // catalog's assignment uses the stored value.
                var groupKeyOld = selectionInfoOld.Group.Key;
                // カタログの定義で区分を探して、ある場合は正しい区分の機器に置き換える
                var entity = selectionInfoOld.MakerCatalog?.Entity;
                // This finds which group the catalog assigns to this spec key. If that differs
                // from the stored group, the appliance is moved to the correct group.
                var spec = entity?.ApplianceSpecGroups
                    .FirstOrDefault(group => group.SpecKey == appInfo.Spec.Key);
                // Example: if the catalog lists the appliance's spec key under group B while its
                // stored selection is in group A, the appliance moves to a selection for B. If the
                // key is listed under A, or not listed at all, nothing changes.
                if (spec == null) { continue; }
                if (spec.GroupKey == groupKeyOld) { continue; }

                // The new selection is created from the old selection's catalog, so it stays on
                // the same maker catalog and only the group differs.
                var selectionInfoNew = ApplianceSelectionInfo.CreateItem(selectionInfoOld.MakerCatalog, spec.GroupKey);
                // CreateItem can yield a selection with no Group when the key is not in the
                // catalog. Such items are skipped and keep their old link.
                if (selectionInfoNew.Group == null) { continue; }
                // The returned selection replaces the local reference, so the uid written below is
                // the one the container actually holds.
                selectionInfoNew = project.ApplianceContainer.AddSelectionInfo(selectionInfoNew);
                appInfo.SelectionInfoUid = selectionInfoNew.Uid;

                // カタログの値から取り込む
                var appSpec = entity.ApplianceSpecs.FirstOrDefault(item => item.Key == appInfo.Spec.Key);
                // SpecialFunction is taken from the catalog spec. If the spec key is absent from
                // ApplianceSpecs, appSpec is null.
                var specOption = appSpec?.GetStringValue(ApplianceSpecItemKeys.SpecialFunction);
                // The SpecialFunction value is written only when the catalog spec exists. When it
                // does, the string returned by GetStringValue replaces the stored one as it is.
                if (appSpec != null)
                {
                    appInfo.Spec.SetValue(ApplianceSpecItemKeys.SpecialFunction, specOption);
                }

                // 選定情報IDのリンクの補正処理
                var roomApp =
                    (from room in project.ApplianceContainer.RoomApps
                        from info in room.Infos
                        where info.ApplianceInfoUid == appInfo.Uid
                        select info).FirstOrDefault();
                // A room-linked appliance updates its room link. Otherwise the appliance is
                // treated as an outdoor unit, and the owning AC system's outdoor selection is
                // retargeted.
                if (roomApp != null)
                {
                    // Only the first matching room link is updated. Its SelectionInfoUid is set to
                    // the same uid the appliance now holds.
                    roomApp.SelectionInfoUid = selectionInfoNew.Uid;
                }
                else
                {
                    // The fallback finds the first AC system that lists this appliance among its
                    // outdoor appliances. An appliance in neither a room nor a system keeps only
                    // its own new link set above.
                    var appInfoOut = project.AcContainer.Systems.FirstOrDefault(sys => sys.OutdoorApplianceInfoUids.Contains(appInfo.Uid));
                    if (appInfoOut != null)
                    {
                        appInfoOut.OutdoorSelectionInfoUid = selectionInfoNew.Uid;
                    }
                }
            }
        }

        /// <summary>
        /// バージョン 1.0.6.0 の ProjectSeed を バージョン 1.0.7.0 に変換します。 </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_1_0_6_0_To_1_0_7_0(Project project)
        {
            Convert_1_0_3_0_To_1_0_4_0(project);
        }

        /// <summary>
        /// バージョン 1.0.7.0 の ProjectSeed を バージョン 1.0.8.0 に変換します。 </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_1_0_7_0_To_1_0_8_0(Project project)
        {
            // These Uids identify one maker and two of its catalogs. catalogUid is the
            // destination, and changeCatalogUid is the catalog the listed groups are taken off.
            var panasonicMakerUid = new Guid("5A796666-8B99-4E09-8891-9BABACADDFEB");
            var catalogUid = new Guid("3CDDB78F-6549-4EC1-AFF8-DF76F5968123");
            var changeCatalogUid = new Guid("56CA27C4-2F7E-4196-80AC-00F6CA1D5E39");
            // The listed group keys are compared exactly by string equality, so only these
            // spellings are moved.
            var btKeys = new string[]{ "MULTI-P-O7", "MULTI-P-I17","MULTI-P-I18","MULTI-P-I19","MULTI-P-I20","MULTI-P-I21","MULTI-P-I22","MULTI-P-I23","MULTI-P-I24",};
            foreach (var selectionInfo in project.ApplianceContainer.SelectionInfos.Where(info => info.MakerUid == panasonicMakerUid))
            {
                // Only the listed group keys on the changed catalog are moved back to catalogUid.
                // Other groups on that catalog stay where they are.
                if (selectionInfo.Group.CatalogUid == changeCatalogUid &&
                    btKeys.Contains(selectionInfo.Group.Key))
                {
                    // The destination catalog is taken from the selection's own maker. When the
                    // maker has no catalog with that Uid, the selection is left completely
                    // unchanged.
                    var makerCatalog = selectionInfo.Maker.Catalogs.FirstOrDefault(item => item.Uid == catalogUid);
                    if (makerCatalog != null)
                    {
                        selectionInfo.Group.CatalogUid = catalogUid;
                        selectionInfo.CatalogEqTypeKey = makerCatalog.EqTypeKey;
                        selectionInfo.CatalogEqTypeName = makerCatalog.EqTypeName;
                        selectionInfo.CatalogIssuedDate = makerCatalog.IssuedDate;
                        // 区分が廃止になっていなければ、 "器具区分名称" を最新カタログの値に置き換える
                        var group = makerCatalog.Entity.ApplianceGroups.Where(item => item.Key == selectionInfo.Group.Key).FirstOrDefault();
                        // GroupName1 is refreshed only when the group still exists in the
                        // destination catalog. GroupName2 to GroupName5 stay as stored.
                        if (group != null)
                        {
                            selectionInfo.Group.GroupName1 = group.GroupName1;
                        }
                    }
                }
            }

            {
                // 廃止カタログ
                var oldCatalogUid = new Guid("88DCB49F-FCDC-4CC0-83E9-773FBE811182");
                // 新カタログ
                var newCatalogUid = new Guid("18E943A3-E30C-4AF9-8760-93167CDE6E9D");
                // 選定アイテムを切り替える
                foreach (var appInfo in project.ApplianceContainer.AppInfos.Where(info => info.SelectionInfoUid != Guid.Empty))
                {
                    // This block regroups appliances on a retired catalog and its replacement
                    // using the group each catalog assigns to the spec key. There is no comparison
                    // with the current group, so appliances already in the right group are
                    // processed too.
                    var selectionInfo = project.ApplianceContainer.SelectionInfos.TryItem(appInfo.SelectionInfoUid);
                    if(selectionInfo == null) { continue; }
                    // Only selections whose catalog is the retired one or its replacement are
                    // regrouped.
                    if (selectionInfo.MakerCatalog?.Uid != oldCatalogUid && selectionInfo.MakerCatalog?.Uid != newCatalogUid) { continue; } // 対象カタログ以外は除外

                    // An appliance whose catalog has no entity data, whose spec key has no group
                    // mapping, or whose new selection has no Group keeps its current selection.
                    var entity = selectionInfo.MakerCatalog?.Entity;
                    if (entity == null) { continue; }
                    var appSpecGroup = entity.ApplianceSpecGroups.FirstOrDefault(specGroup => specGroup.SpecKey == appInfo.Spec.Key);
                    if (appSpecGroup == null) { continue; }
                    var newSelectionInfo = ApplianceSelectionInfo.CreateItem(selectionInfo.MakerCatalog, appSpecGroup.GroupKey);
                    if (newSelectionInfo.Group == null) { continue; }

                    // The new selection is added before the room check, so it stays in
                    // SelectionInfos even when the links below are not switched.
                    newSelectionInfo = project.ApplianceContainer.AddSelectionInfo(newSelectionInfo);

                    // 複数割り当てることはない
                    var roomApp =
                        (from room in project.ApplianceContainer.RoomApps
                            from info in room.Infos
                            where info.ApplianceInfoUid == appInfo.Uid
                            select info).FirstOrDefault();
                    if (roomApp != null)
                    {
                        var applianceGroup = entity.ApplianceGroups.FirstOrDefault(item => item.Key == appSpecGroup.GroupKey);
                        // Example: a 給気ファン_10 group on a system whose AirSectionType is 排気 keeps
                        // its old links. The same group on a 給気 system, or any other category on
                        // an 排気 system, is switched.
                        var vSystem = project.VContainer.Systems.TryItem(roomApp.VSystemUid ?? Guid.Empty);
                        // 排気系統の給気ファンは切り替えない
                        if (applianceGroup.CategoryCode != EqDataConstants.ApplianceCategoryCodes.給気ファン_10 ||
                            vSystem?.AirSectionType != ModelConstants.VSystemAirSectionTypes.排気)
                        {
                            // The appliance and its room link are switched together, so both point
                            // at the same selection.
                            appInfo.SelectionInfoUid = newSelectionInfo.Uid;
                            roomApp.SelectionInfoUid = newSelectionInfo.Uid;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the V and AC figures of fan selections from every catalog of one maker in
        /// master data. A selection matches on fan category, catalog Uid and group key.
        /// </summary>
        private static void Convert_1_0_8_0_To_1_0_9_0(Project project)
        {
            // 送風機の形状DXFデータをカタログの値で設定する
            var mhiMakerUid = new Guid("4F4AFF3B-FF67-46D9-9E72-9A1026A0A979");
            // Every fan group in every catalog of this maker is visited. Each pass sets the figures
            // of the fan selections of that group.
            var maker = MasterData.Current.EqData.MakerContainer.Items.Where(item => item.Uid == mhiMakerUid);
            // maker is a sequence, so SelectMany yields the catalogs of every master-data maker
            // with this Uid. When there is none, the loop does nothing.
            foreach (var catalog in maker.SelectMany(item => item.Catalogs))
            {
                foreach (var group in catalog.Entity.ApplianceGroups.Where(group => group.CategoryCode == EqDataConstants.ApplianceCategoryCodes.送風機_00))
                {
                    // The selection built for each catalog group serves only as a figure source.
                    // It is not added to the project.
                    var newInfo = ApplianceSelectionInfo.CreateItem(catalog, group.Key);
                    foreach(var info in project.ApplianceContainer.SelectionInfos)
                    {
                        // A project selection matches only when it is a fan in the same catalog
                        // with the same key. Figures from one catalog therefore never overwrite
                        // those of a same-key group in another catalog.
                        if(info.Group.CategoryCode == EqDataConstants.ApplianceCategoryCodes.送風機_00 && info.Group.CatalogUid == group.CatalogUid && info.Group.Key == group.Key)
                        {
                            info.FigureDxfZipBase64V = newInfo.FigureDxfZipBase64V;
                            info.FigureDxfZipBase64AC = newInfo.FigureDxfZipBase64AC;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// バージョン 1.0.9.0 の ProjectSeed を バージョン 1.0.10.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_1_0_9_0_To_1_0_10_0(Project project)
        {
            // For each AC system, the appliances listed in OutdoorApplianceInfoUids have their
            // option values refreshed from the catalog spec. The inner filter scans that uid list
            // for every appliance in AppInfos.
            foreach (var acSystem in project.AcContainer.Systems)
            {
                foreach (var appInfo in project.ApplianceContainer.AppInfos
                             .Where(info => acSystem.OutdoorApplianceInfoUids.Any(uid => uid == info.Uid)))
                {
                    if (appInfo.IsAddedAppliance == true)
                    {
                        continue;
                    }

                    // A selection uid that resolves to nothing skips the appliance. Added
                    // appliances are skipped earlier, before this lookup is made.
                    var selectionInfo = project.ApplianceContainer.SelectionInfos.TryItem(appInfo.SelectionInfoUid);
                    if (selectionInfo == null) { continue; }

                    // The spec must match both the key and the power frequency. Otherwise a 50Hz
                    // or 60Hz variant could supply the wrong options.
                    var spec = selectionInfo.MakerCatalog?.Entity?.ApplianceSpecs.FirstOrDefault(item => item.Key == appInfo.Spec.Key && item.PowerSupplyFrequency == appInfo.Spec.PowerSupplyFrequency); // スペックの周波数も一致させる

                    // Multi units copy four option values only when the catalog spec exists.
                    // Package units always move their capacity-rank value and then refresh or
                    // reset it. Outdoor units that are neither keep their spec unchanged.
                    if (IsMultiType(selectionInfo.Group.CategoryCode))
                    {
                        // "マルチ"
                        if (spec != null)
                        {
                            // オプション(増し研)
                            appInfo.Spec.SetValue(
                                ApplianceSpecItemKeys.MultiCapacityRankOption,
                                spec.GetStringValue(ApplianceSpecItemKeys.MultiCapacityRankOption)
                            );
                            // オプション(中継器)
                            appInfo.Spec.SetValue(
                                ApplianceSpecItemKeys.RemoteOption,
                                spec.GetStringValue(ApplianceSpecItemKeys.RemoteOption)
                            );
                            // オプション(分岐管)
                            appInfo.Spec.SetValue(
                                ApplianceSpecItemKeys.BranchOption,
                                spec.GetStringValue(ApplianceSpecItemKeys.BranchOption)
                            );
                            // オプション(据付)
                            appInfo.Spec.SetValue(
                                ApplianceSpecItemKeys.InstallationOption,
                                spec.GetStringValue(ApplianceSpecItemKeys.InstallationOption)
                            );
                        }
                    }
                    else if (IsPackageType(selectionInfo.Group.CategoryCode))
                    {
                        // "パッケージ"
                        appInfo.Spec.SetValue(
                            ApplianceSpecItemKeys.OutdoorG3NetConverter,
                            appInfo.Spec.GetStringValue(ApplianceSpecItemKeys.CapacityRankOption)
                        );
                        // オプション(増し研)
                        if (spec != null)
                        {
                            // CapacityRankOption is overwritten only after its old value has been
                            // copied into OutdoorG3NetConverter just above. Swapping the two
                            // writes would copy the catalog value instead of the stored one.
                            appInfo.Spec.SetValue(
                                ApplianceSpecItemKeys.CapacityRankOption,
                                spec.GetStringValue(ApplianceSpecItemKeys.CapacityRankOption)
                            );
                        }
                        else
                        {
                            // Null resets the option to its default when the spec no longer exists
                            // in the catalog.
                            appInfo.Spec.SetValue(
                                ApplianceSpecItemKeys.CapacityRankOption,
                                null // デフォルトに落とす
                            );
                        }
                    }
                }
            }

            // Each duct's SpecificType is derived again from its two flags. A duct with neither
            // flag gets None and loses any value it held before.
            foreach (var vduct in project.VContainer.Ducts)
            {
                // IsPass takes precedence over IsNatural when both flags are set.
                if (vduct.IsPass)
                {
                    vduct.SpecificType = ModelConstants.VDuctSpecificTypes.パス;
                }
                else if( vduct.IsNatural)
                {
                    vduct.SpecificType = ModelConstants.VDuctSpecificTypes.自然;
                }
                else
                {
                    vduct.SpecificType = ModelConstants.VDuctSpecificTypes.None;
                }
            }
            {
                // Only this maker's selections bound to one catalog are checked. The type name is
                // copied only when MakerCatalog resolves to that same catalog, so a selection
                // whose catalog is absent from master data keeps its stored name.
                var ebaraMakerUid = new Guid("CC726912-CB46-4724-B187-9AF6A49008A8");
                foreach (var appInfo in project.ApplianceContainer.SelectionInfos.Where(info => info.MakerUid == ebaraMakerUid))
                {
                    var ebaraPtwoCatalogUid = new Guid("7E5BB77A-F495-44BE-A26A-AF0E56929088");
                    if (appInfo.Group.CatalogUid == ebaraPtwoCatalogUid)
                    {
                        // カタログ形式名を取り込んでいなかった項目の修正
                        if (appInfo.MakerCatalog?.Uid == ebaraPtwoCatalogUid)
                        {
                            appInfo.CatalogEqTypeName = appInfo.MakerCatalog.EqTypeName;
                        }
                    }
                }
                // 換気機器に室のUIDを設定する
                foreach (var appInfo in project.ApplianceContainer.AppInfos
                             .Where(info => info.IsAddedAppliance == false)
                        )
                {
                    // Non-added appliances whose selection is a ventilation category get the
                    // VfdRoomUid spec value. Appliances without a selection, room link or
                    // ventilation room are skipped and left unchanged.
                    var selectionInfo = project.ApplianceContainer.SelectionInfos.TryItem(appInfo.SelectionInfoUid);
                    if (selectionInfo == null) { continue; }
                    if (IsVAppliance(selectionInfo.Group.CategoryCode) == false) { continue; }
                    // The room link is found by scanning every RoomApp's infos for this
                    // appliance's uid. The first RoomApp that holds it is used.
                    var roomApp = project.ApplianceContainer.RoomApps.FirstOrDefault(item => item.Infos.Any(info => info.ApplianceInfoUid == appInfo.Uid));
                    // Ventilation room lookups use the RoomApp Uid as the VRoom key. The stored
                    // value is that room's RoomUid.
                    if (roomApp == null){continue;}
                    var room = project.VContainer.Rooms.TryItem(roomApp.Uid);
                    if (room == null) { continue; }
                    appInfo.Spec.SetValue(ApplianceSpecItemKeys.VfdRoomUid, room.RoomUid);
                }
            }
        }

        /// <summary>
        /// バージョン 1.0.10.0 の ProjectSeed を バージョン 1.0.11.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_1_0_10_0_To_1_0_11_0(Project project)
        {
            // The outdoor selection comes from the system's first non-added outdoor appliance or,
            // when there is none, from OutdoorSelectionInfoUid. Only systems whose outdoor
            // selection is a package unit go on to the indoor loop.
            foreach (var acSystem in project.AcContainer.Systems)
            {
                // 空調系統の室外機
                var appliance = acSystem.OutdoorApplianceInfoUids
                    .Where(uid => project.ApplianceContainer.AppInfos.Contains(uid))
                    .Select(uid => project.ApplianceContainer.AppInfos.TryItem(uid))
                    .FirstOrDefault(info => info.IsAddedAppliance == false);

                ApplianceSelectionInfo selectSetting = null;
                if (appliance != null)
                {
                    selectSetting = project.ApplianceContainer.SelectionInfos.TryItem(appliance.SelectionInfoUid);

                }
                else if (acSystem.OutdoorSelectionInfoUid != Guid.Empty)
                {
                    // OutdoorSelectionInfoUid is used only when no non-added outdoor appliance
                    // exists. An empty uid skips the lookup and leaves selectSetting null, which
                    // skips the system.
                    selectSetting = project.ApplianceContainer.SelectionInfos.TryItem(acSystem.OutdoorSelectionInfoUid);
                }
                if (selectSetting == null) { continue; }

                if (IsPackageType(selectSetting.Group.CategoryCode) == false) { continue; } // パッケージ以外は処理しない

                // システムに含まれる全室機の取得
                var roomAppliances = project.ApplianceContainer.RoomApps.Where(room => room.AcSystemUid == acSystem.Uid);
                // Each room appliance of the system is handled on its own. At most one indoor
                // appliance per room receives a value.
                foreach (var roomApplianceInfo in roomAppliances)
                {
                    // 室内機の選定アイテムを取得
                    var acSelectionInfo = roomApplianceInfo.Infos.Where(info =>
                        project.ApplianceContainer.SelectionInfos.Contains(info.SelectionInfoUid)
                    ).Select(info =>
                        project.ApplianceContainer.SelectionInfos.TryItem(info.SelectionInfoUid)
                    ).Where(info =>
                        IsAcIndoorAppliance(info.Group.CategoryCode)
                    ).FirstOrDefault();

                    // 室内機が存在する場合
                    if (acSelectionInfo != null)
                    {
                        // The indoor appliance is chosen separately from the indoor selection
                        // above. It is the first non-added appliance among the room's infos whose
                        // uid exists in AppInfos.
                        var indoorAppInfo = roomApplianceInfo.Infos.Where(info =>
                            project.ApplianceContainer.AppInfos.Contains(info.ApplianceInfoUid)
                        ).Select(info =>
                            project.ApplianceContainer.AppInfos.TryItem(info.ApplianceInfoUid)
                        ).Where(info =>
                            info.IsAddedAppliance == false
                        ).FirstOrDefault();

                        if (indoorAppInfo != null)
                        {
                            // An OutdoorG3NetConverter value already stored on the indoor
                            // appliance is kept. Only an empty value starts the lookup chain
                            // below.
                            var outdoorG3NetConverter = indoorAppInfo.Spec.GetStringValue(ApplianceSpecItemKeys.OutdoorG3NetConverter);

                            // 値がない場合
                            if (string.IsNullOrEmpty(outdoorG3NetConverter))
                            {
                                // 室内機のカタログから取得
                                var entity = acSelectionInfo.MakerCatalog?.Entity;
                                // Example: when the indoor appliance has no value and its catalog
                                // spec, matched by key and frequency, has none either, the outdoor
                                // appliance's value is used. When that is empty too, nothing is
                                // written.
                                var indoorSpec = entity != null ?
                                        entity.ApplianceSpecs.FirstOrDefault(item => item.Key == indoorAppInfo.Spec.Key && item.PowerSupplyFrequency == indoorAppInfo.Spec.PowerSupplyFrequency) // Key とスペックの周波数も一致させる
                                        : null;
                                outdoorG3NetConverter = indoorSpec?.GetStringValue(ApplianceSpecItemKeys.OutdoorG3NetConverter);

                                // カタログにもない場合は室外機の値を取得
                                if (string.IsNullOrEmpty(outdoorG3NetConverter) && appliance != null)
                                {
                                    // appliance is null when the outdoor selection came from
                                    // OutdoorSelectionInfoUid. The last fallback is therefore
                                    // available only when a non-added outdoor appliance exists.
                                    outdoorG3NetConverter = appliance.Spec.GetStringValue(ApplianceSpecItemKeys.OutdoorG3NetConverter);
                                }

                                // 値がとれた場合
                                if (string.IsNullOrEmpty(outdoorG3NetConverter) == false)
                                {
                                    indoorAppInfo.Spec.SetValue(ApplianceSpecItemKeys.OutdoorG3NetConverter, outdoorG3NetConverter);
                                }
                            }

                        }
                    }
                }

            }
        }

        /// <summary>
        /// バージョン 1.0.11.0 の ProjectSeed を バージョン 1.0.12.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_1_0_11_0_To_1_0_12_0(Project project)
        {
            // Appliances whose assigned group equals their current one are still processed,
            // because no comparison with the old group key is made here.
            var catalogUid = new Guid("EB2CBAC6-3683-4C47-8B37-12EBD8574EE8");
            // Only appliances in this one catalog are regrouped, using the group that the catalog
            // assigns to their spec key.
            foreach (var info in project.ApplianceContainer.AppInfos.Where(info => info.SelectionInfoUid != Guid.Empty))
            {
                var selectionInfo = project.ApplianceContainer.SelectionInfos.TryItem(info.SelectionInfoUid);
                if (selectionInfo == null) { continue; }
                if (selectionInfo.Group.CatalogUid != catalogUid) { continue; }

                // カタログの定義で正しい区分を探す
                var spec = selectionInfo.MakerCatalog?.Entity?.ApplianceSpecGroups.FirstOrDefault(group => group.SpecKey == info.Spec.Key);
                if (spec == null) { continue; }

                var newSelectionInfo = ApplianceSelectionInfo.CreateItem(selectionInfo.MakerCatalog, spec.GroupKey);
                if (newSelectionInfo.Group == null) { continue; }

                newSelectionInfo = project.ApplianceContainer.AddSelectionInfo(newSelectionInfo);
                
                // 複数割り当てることはない
                var roomApp =
                    (from room in project.ApplianceContainer.RoomApps
                     from roomInfo in room.Infos
                     where roomInfo.ApplianceInfoUid == info.Uid
                     select roomInfo).FirstOrDefault();
                // Appliances with no room link still get the new selection added but keep their
                // old link.
                if (roomApp == null)
                {
                    continue;
                }
                // The appliance and its room link are set to the same selection uid together.
                info.SelectionInfoUid = newSelectionInfo.Uid;
                roomApp.SelectionInfoUid = newSelectionInfo.Uid;
            }
        }

        /// <summary>
        /// バージョン 1.0.13.0 の ProjectSeed を バージョン 1.0.14.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_1_0_13_0_To_1_0_14_0(Project project)
        {
            var makerUid = new Guid("6404FBCD-4BFA-440E-91D3-35E03C6CEFFC");
            var fanCatalogUid = new Guid("590EC95E-ED58-4FE9-8EFB-66A1096F2258");
            // 送風機カタログ 重量表記変更
            var fanGroupKeys = new string[]{ "ストレートシロッコファン_給気_消音形",
                "ストレートシロッコファン_排気_天吊埋込タイプ_消音形",
                "ストレートシロッコファン_排気_天吊埋込タイプ_高静圧形",
                "ストレートシロッコファン_排気_天吊埋込タイプ_標準形",
                "ストレートシロッコファン_排気_天吊埋込タイプ_24時間換気機能付",
                "ストレートシロッコファン_排気_消音形耐湿タイプ",
                "ストレートシロッコファン_排気_厨房用",
                "ストレートシロッコファン_同時給排_消音形" };
            // Checks run in order: non-empty selection uid, resolvable selection, maker, catalog,
            // listed group key, then a catalog spec with the same key. Failing any one of them
            // leaves the appliance unchanged.
            foreach (var appInfo in project.ApplianceContainer.AppInfos.Where(info => info.SelectionInfoUid != Guid.Empty))
            {
                var selectionInfo = project.ApplianceContainer.SelectionInfos.TryItem(appInfo.SelectionInfoUid);
                if (selectionInfo == null) { continue; }
                if (selectionInfo.MakerUid != makerUid) { continue; }
                if (selectionInfo.Group?.CatalogUid != fanCatalogUid) { continue; }
                // Only the listed fan groups receive the reloaded no-load weight string from the
                // catalog.
                if (fanGroupKeys.Contains(selectionInfo.Group.Key) == false) { continue; }
                var spec = selectionInfo.MakerCatalog?.Entity?.ApplianceSpecs.FirstOrDefault(appSpec => appSpec.Key == appInfo.Spec.Key);
                if (spec == null) { continue; }
                // Whatever GetStringValue returns for the catalog spec is written, replacing the
                // stored weight string.
                var newWeightNoLoad = spec.GetStringValue(ApplianceSpecItemKeys.FanApparatusNoLoadWeightInformation);
                appInfo.Spec.SetValue(ApplianceSpecItemKeys.FanApparatusNoLoadWeightInformation, newWeightNoLoad);
            }
        }

        /// <summary>
        /// バージョン 2.0.0.0 の ProjectSeed を バージョン 2.0.1.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_2_0_0_0_To_2_0_1_0(Project project)
        {
            // Every ventilation system, whatever its type, gets its check static pressure copied
            // from DuctFriction and marked as directly entered.
            foreach (var vSystem in project.VContainer.Systems)
            {
                // 照査用の静圧をダクト静圧で設定
                vSystem.DesigningStaticPressure = vSystem.DuctFriction;
                // 照査用の静圧を直接入力にする
                vSystem.IsDesigningStaticPressureInput = true;
            }
        }

        /// <summary>
        /// バージョン 2.0.3.0 の ProjectSeed を バージョン 2.0.4.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_2_0_3_0_To_2_0_4_0(Project project)
        {
            // 空調ゾーン (AcZone) を作成する
            foreach (var acRoom in project.AcContainer.Rooms)
            {
                // Each AC room gets one new zone and one ZoneAppliance that shares the zone's Uid.
                // The room's appliance links move there, and the RoomApp is removed.
                var room = project.RoomContainer.Items.TryItem(acRoom.Uid);
                // The Room is read only for IsCeiling. It is found under the AC room's Uid, so AC
                // rooms and rooms share keys.
                var acZone = new AcZone()
                {
                    SystemUid = acRoom.SystemUid,
                    IsCeiling = room.IsCeiling,
                };
                // Each AC room gets its own new zone. After this loop, zones and AC rooms are one
                // to one, and each zone carries the room's SystemUid.
                project.AcContainer.Zones.Add(acZone);

                // 空調室 (AcRoom) に、空調ゾーンの UID を関連付け
                acRoom.ZoneUid = acZone.Uid;

                // ゾーン機器 (ZoneAppliance) を作成
                var zoneApp = new ZoneAppliance()
                {
                    Uid = acZone.Uid,
                    SystemUid = acRoom.SystemUid,
                };
                // The RoomApp is found under the AC room's Uid, the same key used for the Room
                // lookup above.
                var roomApp = project.ApplianceContainer.RoomApps.TryItem(acRoom.Uid);

                if (roomApp != null)
                {
                    // 選定情報を設定
                    foreach (var info in roomApp.Infos)
                    {
                        // PreSelectionInfoUid starts equal to SelectionInfoUid. A converted zone
                        // info therefore starts with no difference between its current and
                        // previous selection.
                        var zoneAppInfo = new ZoneApplianceInfo
                        {
                            SelectionInfoUid = info.SelectionInfoUid,
                            PreSelectionInfoUid = info.SelectionInfoUid,
                            ApplianceInfoUid = info.ApplianceInfoUid,
                        };
                        zoneApp.Infos.Add(zoneAppInfo);
                    }
                }

                // ゾーン機器を登録
                project.ApplianceContainer.ZoneApps.Add(zoneApp);


                // 室機器割り当て (RoomAppliance) から空調室の要素を削除
                if (roomApp != null)
                {
                    // The RoomApp is removed only after its infos have been copied. The zone
                    // appliance holds new ZoneApplianceInfo objects, not the RoomApp's own ones.
                    project.ApplianceContainer.RoomApps.Remove(roomApp);
                }
            }

            // システム (VSystem) の未設定項目を設定
            foreach (var vSystem in project.VContainer.Systems)
            {
                {
                    // 対象の機器
                    var appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(app => app.VSystemUid == vSystem.Uid);
                    // 給排気空調機 (VAirflowNode) を検索
                    var appNode = project.VAirflowContainer.Nodes.TryItem(vSystem.VAirflowNodeUid);

                    // These defaults are used when the system has no appliance or airflow node.
                    vSystem.Count = 1m;
                    vSystem.AppType = VSystem.VAppTypes.None;
                    // TargetRoomUid and IsSameApp are reset here. They are set again below from
                    // the rooms reached through the system's airflow node.
                    vSystem.TargetRoomUid = null;
                    vSystem.IsSameApp = false;

                    if (appInfo != null)
                    {
                        // Count is taken from the appliance only when it is above zero, so later
                        // division by Count never divides by zero.
                        if (appInfo.Count > 0)
                        {
                            // appInfo.Count is nullable. A null Count fails the greater-than-zero
                            // test, so .Value is read only when a positive value is present, and
                            // otherwise the default of 1 stays.
                            vSystem.Count = appInfo.Count.Value;
                        }
                    }
                    if (appNode != null)
                    {
                        vSystem.AppType = (VSystem.VAppTypes)appNode.NodeType; // NodeType は AppType と共通で流用している
                        // The node's Name becomes the system's appliance number. Blank names are
                        // later replaced with generated numbers by the numbering block at the end.
                        vSystem.AppNumber = appNode.Name; // 機番をセット
                    }

                    // airVolume is a local copy. The system's own AirVolume is not changed, and a
                    // null volume skips the division but still goes through the range function.
                    var airVolume = vSystem.AirVolume;
                    // Example: a Count of 3 and an AirVolume of 500 give 500 / 3, about 166.7,
                    // which RoundUp then takes to 0 decimal places.
                    if (airVolume.HasValue)
                    {
                        // 1台あたりの風量
                        airVolume = MathUtilities.RoundUp(airVolume / vSystem.Count, 0);
                    }

                    // 風量表の範囲内に収める
                    airVolume = VContainer.GetEffectiveRangeAirVolume(airVolume);

                    // Every type except exhaust fans gets a supply volume. Every type except
                    // supply fans and outdoor-air units gets an exhaust volume. Types that are
                    // neither get both.
                    if (vSystem.AppType != VSystem.VAppTypes.排気ファン)
                    {
                        // 給気風量を直接入力で設定する
                        vSystem.IsSupplyAirVolumeInput = true;
                        vSystem.SupplyAirVolume = airVolume;
                    }
                    // Example: a 給気ファン system gets only the supply volume, a 排気ファン system only the
                    // exhaust volume, and a 外気処理機 system only the supply volume. A system of type
                    // None gets both.
                    if (vSystem.AppType != VSystem.VAppTypes.給気ファン && vSystem.AppType != VSystem.VAppTypes.外気処理機)
                    {
                        // 排気風量を直接入力で設定する
                        vSystem.IsExhaustAirVolumeInput = true;
                        vSystem.ExhaustAirVolume = airVolume;
                    }

                    // The node is bound back to this system, so the node and the system refer to
                    // each other.
                    if (appNode != null)
                    {
                        // 給排気空調機にシステムをセット
                        appNode.SystemUid = vSystem.Uid;

                        // 給排気空調機の接続点に風量を直接入力で設定する
                        foreach (var junction in project.VAirflowContainer.Junctions
                            .Where(j => j.NodeUid == appNode.Uid))
                        {
                            // Junctions receive the total system airflow, not the per-unit value.
                            junction.AirVolume = vSystem.AirVolume;
                            junction.IsAirVolumeInput = true;
                        }
                    }

                    // 給排気空調機につながる室
                    var appRooms = new HashSet<Room>();
                    // appRooms is a HashSet, so adding the same Room instance through several
                    // junctions or both gate sides keeps one entry.
                    if (appNode != null)
                    {
                        // GetLinkNodes is asked for room nodes on the inlet side and on the outlet
                        // side. The extra NodeType filter keeps only 室 nodes from whatever it
                        // returns.
                        var appRooms1 = project.VAirflowContainer.GetLinkNodes(appNode, VAirflowJunction.GateTypes.入口, VAirflowNode.NodeTypes.室).Where(x => x.NodeType == VAirflowNode.NodeTypes.室);
                        var appRooms2 = project.VAirflowContainer.GetLinkNodes(appNode, VAirflowJunction.GateTypes.出口, VAirflowNode.NodeTypes.室).Where(x => x.NodeType == VAirflowNode.NodeTypes.室);
                        var applOutRooms = new List<VAirflowNode>();
                        // Exhaust fans prefer rooms on their inlet side, and other types prefer
                        // rooms on their outlet side. The other side is used only when the
                        // preferred side has none.
                        if (vSystem.AppType == VSystem.VAppTypes.排気ファン)
                        {
                            applOutRooms.AddRange(appRooms1);
                            if (applOutRooms.Any() == false)
                            {
                                // Example: an exhaust fan with rooms only on its outlet side falls
                                // back to those outlet rooms, because its inlet side yielded none.
                                applOutRooms.AddRange(appRooms2);
                            }
                        }
                        else
                        {
                            applOutRooms.AddRange(appRooms2);
                            if (applOutRooms.Any() == false)
                            {
                                applOutRooms.AddRange(appRooms1);
                            }
                        }
                        foreach (var sysAppRoom in applOutRooms)
                        {
                            // A room node without a RoomUid is looked up as Guid.Empty. When
                            // nothing is found, it adds no room.
                            var r = project.RoomContainer.Items.TryItem(sysAppRoom.RoomUid ?? Guid.Empty);
                            if (r != null)
                            {
                                appRooms.Add(r);
                            }
                        }
                    }

                    // 対象の系統が持つ設計室リストを作る
                    foreach (var room in appRooms)
                    {
                        // One design room is created for each reached room on this system, before
                        // the catch-all pass and the two rebuild calls that follow.
                        VDesignRoom.CreateDesignRoom(project, room.Uid, vSystem.Uid);
                    }

                    // TargetRoomUid is the reached room with the lowest Row. OrderBy is stable, so
                    // rooms with equal Row keep the set's enumeration order.
                    if (appRooms.Count > 0)
                    {
                        // 一番上の室
                        vSystem.TargetRoomUid = appRooms.OrderBy(room => room.Row).First().Uid;
                    }
                    // Example: two reached rooms set IsSameApp to true, while one room leaves it
                    // false from the reset above.
                    if (appRooms.Count > 1)
                    {
                        // 同一機器で複数室の場合
                        vSystem.IsSameApp = true;
                    }
                }
            }
            // VSystem とリンクしない室に対して "0" 系を設定
            foreach (var room in project.RoomContainer.Items)
            {
                // Rooms that no system reaches get a design room on system 0, so every room has at
                // least one design room.
                if (! project.VContainer.DesignRooms.Any(dRoom => dRoom.RoomUid == room.Uid))
                {
                    // A room that already has a design room on any system is left alone. Every
                    // other room gets exactly one design room with system number 0.
                    project.VContainer.DesignRooms.Add(new VDesignRoom(room.Uid, 0));
                }
            }

            // V設計室 再生成
            VContainer.RecreateDesignRooms(project);
            // V系統 再生成
            VContainer.RecreateSystems(project);

            // 機番処理
            {
                // 機番が採番変更された系統リスト
                var reNumberUids = new HashSet<Guid>();

                // 系統に機番をセット
                // ついでに、機器情報に機番を設定する
                void setAppNumber(VSystem system, string number)
                {
                    // setAppNumber also records the system in reNumberUids. The outer loop then
                    // skips it, so it is never numbered a second time.
                    system.AppNumber = number;
                    reNumberUids.Add(system.Uid);

                    // Only the first appliance linked to the system gets the number copied into
                    // its Number.
                    var appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(app => app.VSystemUid == system.Uid);
                    if (appInfo != null)
                    {
                        appInfo.Number = system.AppNumber;
                    }
                }

                // 機番を採番するための変数
                int index = 1;

                // Systems are handled in container order. For each duplicate number, the system
                // reached first keeps it and the others get suffixes.
                foreach (var vSystem in project.VContainer.Systems)
                {
                    // すでに変更した系統は処理しない
                    if (reNumberUids.Contains(vSystem.Uid))
                    {
                        // Systems already renamed as duplicates of an earlier system are skipped,
                        // so their suffixed number is not checked again for duplicates.
                        continue;
                    }
                    if (string.IsNullOrWhiteSpace(vSystem.AppNumber))
                    {
                        // 機番が未入力の系統に対して仮の機番を設定する
                        var issued = false;
                        do
                        {
                            // index is shared by all systems and only increases. Each try uses the
                            // next 機番N and moves on when N is taken. Example: if 機番1 exists, the
                            // first blank system gets 機番2.
                            var appNumber = $"機番{index++}";
                            // The uniqueness check covers all systems, including those given
                            // numbers earlier in this loop.
                            if (!project.VContainer.Systems.Any(sys => sys.AppNumber == appNumber))
                            {
                                setAppNumber(vSystem, appNumber);
                                issued = true;
                            }
                        }
                        while (issued == false);
                    }
                    else
                    {
                        // 重複する機番には "_2", "_3" ... をつける
                        var systems =
                            from sys in project.VContainer.Systems
                            where sys.Uid != vSystem.Uid // 自分自身は除外
                            where sys.AppNumber == vSystem.AppNumber
                            select sys;
                        // Example: systems A, B and C all numbered F1 in that order. At A, B
                        // becomes F1_2 and C becomes F1_3, both are then skipped, and A keeps F1.
                        var cnt = 2;
                        foreach (var s in systems)
                        {
                            setAppNumber(s, s.AppNumber + "_" + (cnt++).ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// バージョン 2.0.4.0 の ProjectSeed を バージョン 2.0.5.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_2_0_4_0_To_2_0_5_0(Project project)
        {
            // 選定機器に対して自動切替対象をデフォルト値で設定する
            foreach (var appInfo in project.ApplianceContainer.AppInfos)
            {
                // デフォルト値を None で初期化
                var autoSelectionTarget = ModelConstants.AutoSelectionTargets.None;

                // Added appliances keep None. Every other appliance gets a category-based default,
                // which direct input or machine priority can then override.
                if (appInfo.IsAddedAppliance == false)
                {
                    // 追加機器でない
                    var isMulti = false; // 室内機がマルチか
                    // This step needs every non-added appliance to resolve to a selection, because
                    // its Group is read directly below.
                    var selectionInfo = project.ApplianceContainer.SelectionInfos.TryItem(appInfo.SelectionInfoUid);
                    // Ventilation appliances skip the category defaults and stay None unless
                    // direct input or machine priority applies below.
                    if (IsVAppliance(selectionInfo.Group.CategoryCode) == false) // VSystem 方式ではない場合
                    {
                        // Example: a 空調室外機_ビルマルチ unit gets the multi outdoor default, and a
                        // 空調室外機_パッケージ unit gets the package default.
                        if (IsAcOutdoorAppliance(selectionInfo.Group.CategoryCode))
                        {
                            autoSelectionTarget = IsMultiType(selectionInfo.Group.CategoryCode) ?
                                ModelConstants.DefaultMultiAcOutdoorAutoSelectionTarget : // マルチ
                                ModelConstants.DefaultPackageAutoSelectionTarget;         // パッケージ
                        }
                        else
                        {
                            // マルチ室内機であるかを設定値から判定する
                            var zoneApp = project.ApplianceContainer.ZoneApps.FirstOrDefault(item => item.Infos.Any(info => info.ApplianceInfoUid == appInfo.Uid));
                            // An indoor unit counts as multi only when its zone appliance has a
                            // system whose outdoor selection is a multi category. Without a zone
                            // or a system, it gets the package default.
                            if (zoneApp != null)
                            {
                                if (zoneApp.SystemUid.HasValue)
                                {
                                    // The system and its outdoor selection are read directly, so a
                                    // zone's SystemUid has to resolve to an AC system whose
                                    // outdoor selection exists.
                                    var system = project.AcContainer.Systems.TryItem(zoneApp.SystemUid.Value);
                                    var outdoorSelectionInfo = project.ApplianceContainer.SelectionInfos.TryItem(system.OutdoorSelectionInfoUid);
                                    if (IsMultiType(outdoorSelectionInfo.Group.CategoryCode))
                                    {
                                        isMulti = true;
                                    }
                                }
                            }
                            autoSelectionTarget = isMulti ?
                                ModelConstants.DefaultMultiAcIndoorAutoSelectionTarget :  // マルチ
                                ModelConstants.DefaultPackageAutoSelectionTarget;         // パッケージ
                        }
                    }
                    // "直接入力" が入力されているかを優先
                    if (appInfo.IsDirectInput)
                    {
                        // 優先: 直接入力
                        autoSelectionTarget = ModelConstants.AutoSelectionTargets.手動;
                    }
                    else if (appInfo.IsMachinePriority)
                    {
                        // 機器優先 & マルチ室内機 ⇒ 能力
                        if (IsAcIndoorAppliance(selectionInfo.Group.CategoryCode) && isMulti)
                        {
                            // Direct input takes priority over everything. Machine priority
                            // changes the target only for multi indoor units and leaves other
                            // appliances at their category default.
                            autoSelectionTarget = ModelConstants.AutoSelectionTargets.能力;
                        }
                    }
                }
                // Every appliance, added or not, has AutoSelectionTarget overwritten, so values
                // stored before this step are not kept.
                appInfo.AutoSelectionTarget = autoSelectionTarget;
            }
        }

        /// <summary>
        /// バージョン 2.0.5.0 の ProjectSeed を バージョン 2.0.6.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_2_0_5_0_To_2_0_6_0(Project project)
        {
            // Each selection is refreshed from its catalog entity when one exists. Its linked
            // ventilation appliances then have their spec keys moved according to their system's
            // air section type.
            foreach (var selectionInfo in project.ApplianceContainer.SelectionInfos)
            {
                // 区分が無いデータは除外する
                var group = selectionInfo.Group;
                if (group == null) { continue; }

                var entity = selectionInfo.MakerCatalog?.Entity;
                // This query is deferred and is enumerated twice below, once for the catalog spec
                // refresh and once for the ventilation key moves.
                var appinfos =
                    from item in project.ApplianceContainer.AppInfos
                    where item.IsAddedAppliance == false
                    where item.SelectionInfoUid == selectionInfo.Uid
                    select item;

                // Without catalog data, only an Undefined EqCategoryCode is filled. A category
                // that is already set is left alone.
                if (entity == null)
                {
                    // 該当するメーカーのデータがない場合は区分から機器カテゴリを設定する
                    if (group.EqCategoryCode == EqDataConstants.EqCategoryCodes.Undefined)
                    {
                        // Without catalog data, the category is derived from the stored group code
                        // and location type.
                        group.EqCategoryCode = ApplianceGroup.GetEqCategoryCodes(group.CategoryCode, group.AcIndoorLocationType);
                    }
                }
                else
                {
                    // With catalog data, the group's category and MelbimAcIndoorType are replaced
                    // whenever the key still exists, whatever values were stored.
                    var newGroup = entity.ApplianceGroups.FirstOrDefault(item => item.Key == group.Key);
                    if (newGroup != null)
                    {
                        // 最新のカテゴリで差し替える
                        group.EqCategoryCode = newGroup.EqCategoryCode;
                        group.MelbimAcIndoorType = newGroup.MelbimAcIndoorType;
                    }

                    // 図形を最新にする
                    var figure = entity.ApplianceFigures.FirstOrDefault(item => item.Key == group.Key);
                    // DxfFilePathAC and FigureImage are replaced only when the catalog has a
                    // figure under the group key. Otherwise the stored figure stays.
                    if (figure != null)
                    {
                        selectionInfo.DxfFilePathAC = figure.GetDxfFilePathAC();
                        selectionInfo.FigureImage = figure.FigureBitmap;
                    }

                    foreach (var applianceInfo in appinfos)
                    {
                        var spec = applianceInfo.Spec;
                        // The spec lookup here matches by key only, not by power frequency. The
                        // first catalog spec with that key supplies NotSelectableReason_Old.
                        var appSpec = entity.ApplianceSpecs.FirstOrDefault(item => item.Key == applianceInfo.Spec.Key);
                        if (appSpec != null)
                        {
                            spec.SetValue(ApplianceSpecItemKeys.NotSelectableReason_Old, appSpec.GetStringValue(ApplianceSpecItemKeys.NotSelectableReason_Old));
                        }
                    }
                }
                // 室内機種別が未設定の場合は機器カテゴリから設定する
                if (group.AcIndoorLocationType == EqDataConstants.AcIndoorLocationTypes.無し)
                {
                    // This runs after the category refresh above, so the location type is derived
                    // from the updated EqCategoryCode.
                    group.AcIndoorLocationType = GetAcIndoorLocationType(group.EqCategoryCode);
                }

                foreach (var item in appinfos)
                {
                    // Here the appliance's own IsVAppliance decides, not the selection's category
                    // code.
                    if (!item.IsVAppliance)
                    {
                        continue;
                    }
                    var system = project.VContainer.Systems.TryItem(item.VSystemUid ?? Guid.Empty);
                    if (system == null)
                    {
                        continue;
                    }
                    var spec = item.Spec;
                    // Supply systems move their values to the new supply keys and clear the old
                    // keys. Supply-and-exhaust systems copy the values but keep the old ones.
                    switch (system.AirSectionType)
                    {
                        case ModelConstants.VSystemAirSectionTypes.給気:
                            spec.SetValue(ApplianceSpecItemKeys.SupplyAirFlowVolumeForAc, spec.GetStringValue(ApplianceSpecItemKeys.OutdoorAirFlowVolumeForAc));
                            spec.SetValue(ApplianceSpecItemKeys.FanApparatusWeightInformation, spec.GetStringValue(ApplianceSpecItemKeys.FanApparatusNoLoadWeightInformation));
                            spec.SetValue(ApplianceSpecItemKeys.OutdoorAirFlowVolumeForAc, null);
                            spec.SetValue(ApplianceSpecItemKeys.FanApparatusNoLoadWeightInformation, null);
                            break;
                        case ModelConstants.VSystemAirSectionTypes.給排気:
                            spec.SetValue(ApplianceSpecItemKeys.SupplyAirFlowVolumeForAc, spec.GetStringValue(ApplianceSpecItemKeys.OutdoorAirFlowVolumeForAc));
                            spec.SetValue(ApplianceSpecItemKeys.FanApparatusWeightInformation, spec.GetStringValue(ApplianceSpecItemKeys.FanApparatusNoLoadWeightInformation));
                            break;
                    }
                    // EliminationDrivingOutputValueExp is copied from
                    // EliminationDrivingOutputValueWet for every ventilation appliance with a
                    // system, whatever its air section type, including exhaust systems that the
                    // switch passes over.
                    spec.SetValue(ApplianceSpecItemKeys.EliminationDrivingOutputValueExp, spec.GetStringValue(ApplianceSpecItemKeys.EliminationDrivingOutputValueWet));
                }
            }

            // 空調ゾーンに割り当てられた換気の追加機器を削除する
            foreach (var zone in project.ApplianceContainer.ZoneApps)
            {
                // This iterates over a copy because matching infos are removed from zone.Infos
                // inside the loop.
                foreach (var zoneAppInfo in zone.Infos.ToList())
                {
                    // Only added ventilation appliances assigned to this zone match. Other zone
                    // infos stay in place.
                    var appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(
                        item => item.IsVAddedAppliance && item.Uid == zoneAppInfo.ApplianceInfoUid
                    );
                    if (appInfo != null)
                    {
                        // The appliance and its zone info are removed together, so no zone info is
                        // left pointing at a removed appliance.
                        project.ApplianceContainer.AppInfos.Remove(appInfo);
                        zone.Infos.Remove(zoneAppInfo);
                    }
                }
            }

            // The appliance table customisation is rebuilt once, after all per-selection changes,
            // from the default customisation and the project's own.
            ApplianceTableCustom.RecreateCustom(ApplianceTableCustomContainer.DefaultCustom, project.ApplianceTableCustom);
        }

        /// <summary>
        /// バージョン 2.0.6.0 の ProjectSeed を バージョン 2.0.7.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_2_0_6_0_To_2_0_7_0(Project project)
        {
            // Projects that still use the default appliance table are skipped. Only customised
            // tables go through Convart_2_0_281.
            if (!project.ApplianceTableCustom.IsDefault)
            {
                ApplianceTableCustom.Convart_2_0_281(ApplianceTableCustomContainer.DefaultCustom, project.ApplianceTableCustom);
            }
        }

        /// <summary>
        /// 接続点が2つのノードに接続点を追加し、入口・出口の位置を補正します。
        /// </summary>
        /// <param name="project"></param>
        private static void Convert_2_0_500_0_To_2_0_530_0(Project project)
        {
            var container = project.VAirflowContainer;

            // lineUnit is the horizontal spacing, in node-local units, between the new top and
            // bottom junctions.
            const int lineUnit = 6;

            // This set holds junction Uids, not node Uids. It is shared by all nodes, so one
            // gate-type update at the end covers every converted node.
            var nodes = new HashSet<Guid>();
            foreach (var node in container.Nodes)
            {
                // Only nodes that currently have exactly two junctions are given the new junction
                // grid.
                if (container.GetNodeJunctions(node, VAirflowJunction.GateTypes.None).Count() != 2)
                {
                    continue;
                }
                // For a vent node, the first inlet's air volume and input flag are copied onto the
                // node before any new junctions are created.
                if (node.NodeType == VAirflowNode.NodeTypes.換気口)
                {
                    // 換気口に入口がある場合は、その風量を渡す
                    var inlet = container.GetNodeJunctions(node, VAirflowJunction.GateTypes.入口).FirstOrDefault();
                    if (inlet != null)
                    {
                        node.AirVolume = inlet.AirVolume;
                        node.IsAirVolumeInput = inlet.IsAirVolumeInput;
                    }
                }

                const int deviceLineNumber = 5; // 室の接続点数
                const int ductLineNumber = 3; // 室以外の接続点数
                // Room nodes get five positions along the top and bottom edges, and every other
                // node type gets three.
                var lineCount = node.NodeType == VAirflowNode.NodeTypes.室 ? deviceLineNumber : ductLineNumber;
                // 幅が割り切れない場合は位置をずらす
                var offset = node.Width % (lineCount + 1) == 0 ? 0 : lineUnit / 2;
                // Example: a room node of Width 36 has 36 % 6 == 0, so offset is 0 and junctions
                // sit at x = 6, 12, 18, 24, 30. With Width 40, 40 % 6 is 4, so offset is 3 and x =
                // 3, 9, 15, 21, 27.
                for (var i = 1; i <= lineCount; i++)
                {
                    // left depends only on i, lineUnit and the offset, not on the node's width, so
                    // the spacing is the same for narrow and wide nodes.
                    var left = i * lineUnit - offset;
                    var outlinePointStart = new VAirflowPoint(left, 0);
                    // Each x position gets one junction on the top edge at y = 0 and one on the
                    // bottom edge at y = node.Height, all created with gate type None.
                    var linkStart = container.CreateJunction(node, outlinePointStart, VAirflowJunction.GateTypes.None);
                    nodes.Add(linkStart.Uid);
                    var outlinePointEnd = new VAirflowPoint(left, node.Height);
                    var linkEnd = container.CreateJunction(node, outlinePointEnd, VAirflowJunction.GateTypes.None);
                    nodes.Add(linkEnd.Uid);
                }

                var columnCount = 2; // 左右に2つずつ

                for (var i = 1; i <= columnCount; i++)
                {
                    // Side junctions are placed at y = 2 and y = 4 on both the left and right
                    // edges.
                    var top = i * 2;
                    var outlinePointStart = new VAirflowPoint(0, top);
                    var linkStart = container.CreateJunction(node, outlinePointStart, VAirflowJunction.GateTypes.None);
                    nodes.Add(linkStart.Uid);
                    var outlinePointEnd = new VAirflowPoint(node.Width, top);
                    var linkEnd = container.CreateJunction(node, outlinePointEnd, VAirflowJunction.GateTypes.None);
                    nodes.Add(linkEnd.Uid);
                }

                // 入口・出口の位置を補正する
                const int minDxBySph = 6;
                var outJunction = container.GetNodeJunctions(node, VAirflowJunction.GateTypes.出口).FirstOrDefault();
                if (outJunction != null)
                {
                    // The outlet moves to the right edge and the inlet moves to the left edge,
                    // both at height 6.
                    var startPoint = new VAirflowPoint(node.Width, minDxBySph);
                    // Only the first outlet and the first inlet are moved. Any further inlets or
                    // outlets keep their positions.
                    outJunction.NodeLocalLocation = startPoint;
                    nodes.Add(outJunction.Uid);
                }
                var intJunction = container.GetNodeJunctions(node, VAirflowJunction.GateTypes.入口).FirstOrDefault();
                if (intJunction != null)
                {
                    var intPoint = new VAirflowPoint(0, minDxBySph);
                    intJunction.NodeLocalLocation = intPoint;
                    nodes.Add(intJunction.Uid);
                }
            }
            // Every created or moved junction is passed on so its gate type is recomputed.
            VAirflowContainer.UpdateJunctionGateType(container, nodes);
        }

        /// <summary>
        /// バージョン 2.0.530.0 の ProjectSeed を バージョン 2.0.541.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_2_0_530_0_To_2_0_541_0(Project project)
        {
            {
                // Each braced block handles one maker. It checks that the project has that maker's
                // selections and that master data knows the maker, then applies catalog moves and
                // refreshes from fixed Uid lists.
                var makerUid = new Guid("791D4D53-7162-4C5A-BEA1-2CF238C5A74D");

                // This is a deferred query, so each Where below re-evaluates against the current
                // CatalogUid values. Earlier calls in the same block therefore affect which items
                // later calls see.
                var selectionInfos = project.ApplianceContainer.SelectionInfos.Where(item =>
                    item.MakerUid == makerUid);

                // 見積に選定器具が存在する場合は、カタログの差し替え作業を行う
                if (selectionInfos.Any())
                {
                    // The maker comes from master data. A listed catalog that is missing there, or
                    // has no entity, is skipped inside the helpers, which return early in that
                    // case.
                    var maker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == makerUid);
                    if (maker != null)
                    {
                        // Each listed catalog gets its type key, type name, issued date and group
                        // names refreshed through UpdateCatalog_Convert_2_0_541_0.
                        var catalogUidList = new List<Guid>()
                        {
                            new Guid("2F3C2FEA-31D7-49A4-88FB-C349E0A65E37"),
                            new Guid("29A8F8A7-88E7-4375-83ED-E007B2D82B7A"),
                            new Guid("A345FB1D-1C9D-46FA-A2E2-6331B494B463"),
                            new Guid("EDAB6895-6504-435F-860F-BB3F0D3353D9"),
                            new Guid("9ADDA342-79F9-479D-8E08-90DFF0778FF9"),
                            new Guid("4CC3F820-A8B6-4197-9CED-B47FFF650551"),
                            new Guid("6CDEDEE4-4856-4337-88EC-A5CCA7832EBF"),
                            new Guid("4E02B823-5718-422E-80A3-3693FD186A10"),
                            new Guid("42ADFFA6-B299-4947-97DC-1B66BDACA4E0"),
                        };
                        foreach (var catalogUid in catalogUidList)
                        {
                            // The Where passed in is deferred, so the helper sees the selections
                            // bound to that catalog at the moment it enumerates them.
                            UpdateCatalog_Convert_2_0_541_0(maker, selectionInfos.Where(item => item.Group.CatalogUid == catalogUid), catalogUid);
                        }

                        // Catalogs in this list get only their five group names refreshed. The
                        // catalog description fields stay as stored.
                        var groupNameCatalogUidList = new List<Guid>()
                        {
                            new Guid("3049FDA3-DC4E-42EE-9C79-47DF076822FD"),
                            new Guid("596F3987-2DCE-4320-A239-D51333E773C2"),
                            new Guid("DB1F0E55-67AD-4128-91F6-2865C23BB9F0"),
                            new Guid("2FD301AB-577A-4188-9B4B-3FCC5B97A48E"),
                            new Guid("5318E0CB-3378-4DC1-BE9D-64D12C9E3C33"),
                            new Guid("E9FB8ED5-C066-4497-B2C0-12CB15F9F560"),
                            new Guid("17CCB7E6-B8E7-4C49-917F-3A0AA337CBA9"),
                            new Guid("18850A99-A63B-4D1A-BBA2-1D031B959B32"),
                        };
                        foreach (var catalogUid in groupNameCatalogUidList)
                        {
                            UpdateGroupName_Convert_2_0_541_0(maker, selectionInfos.Where(item => item.Group.CatalogUid == catalogUid), catalogUid);
                        }
                    }
                }
            }
            {
                var makerUid = new Guid("6404FBCD-4BFA-440E-91D3-35E03C6CEFFC");

                var selectionInfos = project.ApplianceContainer.SelectionInfos.Where(item =>
                    item.MakerUid == makerUid);

                // 見積に選定器具が存在する場合は、カタログの差し替え作業を行う
                if (selectionInfos.Any())
                {
                    var maker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == makerUid);
                    if (maker != null)
                    {
                        // Item1 is the catalog selections move from and Item2 the catalog they
                        // move to. The first pair leaves non-indoor keys unprefixed, and the other
                        // three prefix them.
                        var changeCatalogList = new List<Tuple<Guid, Guid, bool>>()
                        {
                            new Tuple<Guid, Guid, bool>(new Guid("3A217ACF-4964-4B24-99AD-6D6C85B39160"), new Guid("FA484898-7AF9-4FE3-B6E1-15B8B79AD64F"), false),
                            new Tuple<Guid, Guid, bool>(new Guid("FB8386B1-78C2-47FB-A3E9-E3D05F4720EA"), new Guid("A8EC8E6F-F2B6-47D0-A122-D80DB80A6762"), true),
                            new Tuple<Guid, Guid, bool>(new Guid("4BFDD8D6-1C76-4E6D-BB2E-A161AD257736"), new Guid("FAA635B9-27C9-47F4-9293-290F371DD642"), true),
                            new Tuple<Guid, Guid, bool>(new Guid("0A23E1A5-205B-4F14-A8AD-9B8A80E25D2A"), new Guid("AA5B5A4A-271C-4770-8E3B-04AA04A5182D"), true),
                        };
                        foreach (var catalogUidItem in changeCatalogList)
                        {
                            // The flag controls whether old non-indoor group keys get the R32_
                            // prefix.
                            ChangeCatalogR32_Convert_2_0_541_0(project, maker,
                                selectionInfos.Where(item => item.Group.CatalogUid == catalogUidItem.Item1),
                                selectionInfos.Where(item => item.Group.CatalogUid == catalogUidItem.Item2),
                                catalogUidItem.Item1, catalogUidItem.Item2, catalogUidItem.Item3);
                        }

                        var groupNameCatalogUidList = new List<Guid>()
                        {
                            new Guid("0A5FD102-F707-4AEE-9C58-954F46D446D8"),
                            new Guid("62E46888-591D-4781-8DE0-1BD85C00EB75"),
                            new Guid("0B8BE5D8-EBC0-4714-800D-6A5AEF3ED3C1"),
                            new Guid("702F2166-5B91-4164-A712-5BB233BD7DE9"),
                            new Guid("6417FF21-29B3-42EC-8636-E28A73E0B770"),
                        };
                        foreach (var catalogUid in groupNameCatalogUidList)
                        {
                            UpdateGroupName_Convert_2_0_541_0(maker, selectionInfos.Where(item => item.Group.CatalogUid == catalogUid), catalogUid);
                        }
                    }
                }
            }
            {
                var makerUid = new Guid("4F4AFF3B-FF67-46D9-9E72-9A1026A0A979");

                var selectionInfos = project.ApplianceContainer.SelectionInfos.Where(item =>
                    item.MakerUid == makerUid);

                // 見積に選定器具が存在する場合は、カタログの差し替え作業を行う
                if (selectionInfos.Any())
                {
                    var maker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == makerUid);
                    if (maker != null)
                    {
                        // Pairs without a flag go through ChangeCatalogCold_Convert_2_0_541_0,
                        // which moves selections without touching group or spec keys.
                        var changeCatalogList = new List<Tuple<Guid, Guid>>()
                        {
                            new Tuple<Guid, Guid>(new Guid("BEE76954-C29E-4A22-B706-A37F234DC6A7"), new Guid("45AAFF6B-6E7F-4F51-A4AA-814729F7001A")),
                            new Tuple<Guid, Guid>(new Guid("1C18EDCA-3479-4D58-BFBB-380891892053"), new Guid("96958C76-4123-4E65-9864-F0D158CA0BAC")),
                            new Tuple<Guid, Guid>(new Guid("17077A55-94DB-43FC-9FDB-49B0C82A6EA0"), new Guid("9C5A1041-4B75-43DE-B707-6DB4684EB2D8")),
                        };
                        foreach (var catalogUidItem in changeCatalogList)
                        {
                            // Only the destination Uid is passed. The source catalog matters only
                            // through the query that picks the old selections.
                            ChangeCatalogCold_Convert_2_0_541_0(maker,
                                selectionInfos.Where(item => item.Group.CatalogUid == catalogUidItem.Item1),
                                selectionInfos.Where(item => item.Group.CatalogUid == catalogUidItem.Item2),
                                catalogUidItem.Item2);
                        }

                        var catalogUidList = new List<Guid>()
                        {
                            new Guid("7B647FAB-A40F-4947-A475-317731090295"),
                        };
                        foreach (var catalogUid in catalogUidList)
                        {
                            UpdateCatalog_Convert_2_0_541_0(maker, selectionInfos.Where(item => item.Group.CatalogUid == catalogUid), catalogUid);
                        }

                        var groupNameCatalogUidList = new List<Guid>()
                        {
                            new Guid("A591FEF5-6986-4AB0-B8E7-1C64EBD537E7"),
                        };
                        foreach (var catalogUid in groupNameCatalogUidList)
                        {
                            UpdateGroupName_Convert_2_0_541_0(maker, selectionInfos.Where(item => item.Group.CatalogUid == catalogUid), catalogUid);
                        }
                    }
                }
            }
            {
                var makerUid = new Guid("C8C68DCB-608E-4A96-9703-9E5C72DDA25E");

                var selectionInfos = project.ApplianceContainer.SelectionInfos.Where(item =>
                    item.MakerUid == makerUid);

                // 見積に選定器具が存在する場合は、カタログの差し替え作業を行う
                if (selectionInfos.Any())
                {
                    var maker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == makerUid);
                    if (maker != null)
                    {
                        // This uses the same layout as the earlier R32 list. The helper's fixed
                        // special-case Uids match none of this maker's old catalogs, so only the
                        // isChangeGroupKey prefix applies here.
                        var changeCatalogList = new List<Tuple<Guid, Guid, bool>>()
                        {
                            new Tuple<Guid, Guid, bool>(new Guid("D0264223-8908-4E72-9FA2-96261E3E3663"), new Guid("0BE7F411-33EE-4372-AD01-F65F1E10640A"), false),
                            new Tuple<Guid, Guid, bool>(new Guid("69212DC0-3160-4BCB-AF14-BD38D5338092"), new Guid("2ED1EF25-2B7B-49FE-81BE-5666A9AD55F1"), true),
                            new Tuple<Guid, Guid, bool>(new Guid("7BDF322C-DD91-4EE8-8066-B152973DE23D"), new Guid("4247A1F9-777C-4FCE-BB93-B18DD3496F05"), true),
                            new Tuple<Guid, Guid, bool>(new Guid("A6811716-6BEB-4D88-A136-4657DEBC1724"), new Guid("3B271B19-CB31-4AF5-9DDB-B6B20E8E6A9C"), true),
                        };
                        foreach (var catalogUidItem in changeCatalogList)
                        {
                            ChangeCatalogR32_Convert_2_0_541_0(project, maker,
                                selectionInfos.Where(item => item.Group.CatalogUid == catalogUidItem.Item1),
                                selectionInfos.Where(item => item.Group.CatalogUid == catalogUidItem.Item2),
                                catalogUidItem.Item1, catalogUidItem.Item2, catalogUidItem.Item3);
                        }

                        var catalogUidList = new List<Guid>()
                        {
                            new Guid("6B09FAF0-CD42-4C18-9A3F-EDC6F85BD8A6"),
                            new Guid("CAC33B81-DAE4-43A8-A984-8F8955968B17"),
                        };
                        foreach (var catalogUid in catalogUidList)
                        {
                            UpdateCatalog_Convert_2_0_541_0(maker, selectionInfos.Where(item => item.Group.CatalogUid == catalogUid), catalogUid);
                        }

                        var groupNameCatalogUidList = new List<Guid>()
                        {
                            new Guid("DCA1844A-99D9-4DD1-82A4-63D1738A9CCC"),
                            new Guid("86EFFB35-058B-486B-A610-A9D27D0FC118"),
                            new Guid("6A116E62-1DF7-46E9-BEEB-D961012C2649"),
                        };
                        foreach (var catalogUid in groupNameCatalogUidList)
                        {
                            UpdateGroupName_Convert_2_0_541_0(maker, selectionInfos.Where(item => item.Group.CatalogUid == catalogUid), catalogUid);
                        }
                    }
                }
            }
            {
                var makerUid = new Guid("5A796666-8B99-4E09-8891-9BABACADDFEB");

                var selectionInfos = project.ApplianceContainer.SelectionInfos.Where(item =>
                    item.MakerUid == makerUid);

                // 見積に選定器具が存在する場合は、カタログの差し替え作業を行う
                if (selectionInfos.Any())
                {
                    var maker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == makerUid);
                    if (maker != null)
                    {
                        var catalogUidList = new List<Guid>()
                        {
                            new Guid("0F00F614-0939-4C2D-8995-8C1A0EB24361"),
                            new Guid("CC9E8B56-5AFC-4B30-B904-4D92FA18CB60"),
                            new Guid("85A7311D-5C13-4D32-92DD-C55C5C8A8D6C"),
                            new Guid("9340804A-2AB7-4603-8796-00D7FA81CED0"),
                            new Guid("F2814F67-C398-4FE6-81C4-3DB9044F367E"),
                            new Guid("5C5C05AF-0EEB-4CC6-9B2D-71D98F4F4CE1"),
                            new Guid("ACFA8806-E51E-4DB9-92F6-912DCD9F8445"),
                        };
                        foreach (var catalogUid in catalogUidList)
                        {
                            UpdateCatalog_Convert_2_0_541_0(maker, selectionInfos.Where(item => item.Group.CatalogUid == catalogUid), catalogUid);
                        }

                        var groupNameCatalogUidList = new List<Guid>()
                        {
                            new Guid("A3574065-68A2-4826-9BB7-61B20BEF9A0E"),
                            new Guid("1B3C20E9-FBD2-410C-A422-47FF5064BBC4"),
                        };
                        foreach (var catalogUid in groupNameCatalogUidList)
                        {
                            UpdateGroupName_Convert_2_0_541_0(maker, selectionInfos.Where(item => item.Group.CatalogUid == catalogUid), catalogUid);
                        }
                    }
                }
            }
            {
                // This maker gets group-name refreshes only, with no catalog moves or description
                // updates.
                var makerUid = new Guid("61B17CA1-6020-4C0B-ACB4-4184152F6E80");

                var selectionInfos = project.ApplianceContainer.SelectionInfos.Where(item =>
                    item.MakerUid == makerUid);

                // 見積に選定器具が存在する場合は、カタログの差し替え作業を行う
                if (selectionInfos.Any())
                {
                    var maker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == makerUid);
                    if (maker != null)
                    {
                        var groupNameCatalogUidList = new List<Guid>()
                        {
                            new Guid("A3629109-C454-4782-960A-A52D321ACAF0"),
                            new Guid("0B2948C3-48A6-4C4F-8A5F-2441EB88426E"),
                            new Guid("858FC750-B58B-4910-B6DA-E4382BA0FC94"),
                            new Guid("CF0F2499-5849-4518-921F-7F2A68BE9162"),
                            new Guid("1B19C0AB-A8CC-4797-93F7-C361BA4A6C3F"),
                        };
                        foreach (var catalogUid in groupNameCatalogUidList)
                        {
                            UpdateGroupName_Convert_2_0_541_0(maker, selectionInfos.Where(item => item.Group.CatalogUid == catalogUid), catalogUid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 旧カタログの選定情報を新カタログ (R32) に切り替えます。
        /// </summary>
        private static void ChangeCatalogR32_Convert_2_0_541_0(Project project, ApplianceMaker maker, IEnumerable<ApplianceSelectionInfo> oldSelectionInfos, IEnumerable<ApplianceSelectionInfo> newSelectionInfos, Guid oldCatalogUid, Guid newCatalogUid, bool isChangeGroupKey = false)
        {
            // Selections already on the new catalog only get their names refreshed. Old ones are
            // moved to the new catalog and renamed.
            if (oldSelectionInfos.Any() == false && newSelectionInfos.Any() == false) { return; }

            // The destination catalog has to exist in the maker's master data with an entity.
            // Otherwise nothing changes, not even the selections already on it.
            var catalog = maker.Catalogs.FirstOrDefault(item => item.Uid == newCatalogUid);
            var entity = catalog?.Entity;
            if (entity == null) { return; }

            // 新カタログの選定情報は区分名称のみ更新する
            foreach (var selectionInfo in newSelectionInfos)
            {
                // The lookup needs both the destination catalog Uid and the selection's key, so a
                // same-key group that belongs to another catalog in the entity is not used.
                var group = entity.ApplianceGroups.FirstOrDefault(item => item.CatalogUid == newCatalogUid && item.Key == selectionInfo.Group.Key);
                if (group != null)
                {
                    selectionInfo.Group.GroupName1 = group.GroupName1;
                    selectionInfo.Group.GroupName2 = group.GroupName2;
                    selectionInfo.Group.GroupName3 = group.GroupName3;
                    selectionInfo.Group.GroupName4 = group.GroupName4;
                    selectionInfo.Group.GroupName5 = group.GroupName5;
                }
            }

            // These fixed Uids trigger the special key rules below. They are compared with
            // oldCatalogUid only.
            var r32SpecKeyCatalogUid = new Guid("FB8386B1-78C2-47FB-A3E9-E3D05F4720EA");
            var r32IndoorCatalogUid1 = new Guid("4BFDD8D6-1C76-4E6D-BB2E-A161AD257736");
            var r32IndoorCatalogUid2 = new Guid("0A23E1A5-205B-4F14-A8AD-9B8A80E25D2A");

            foreach (var selectionInfo in oldSelectionInfos)
            {
                // CatalogUid is reassigned before any key change. The description fields always
                // come from the destination catalog record.
                selectionInfo.Group.CatalogUid = newCatalogUid;
                selectionInfo.CatalogEqTypeKey = catalog.EqTypeKey;
                selectionInfo.CatalogEqTypeName = catalog.EqTypeName;
                selectionInfo.CatalogIssuedDate = catalog.IssuedDate;

                // Prefixes are applied at most once per call. The name lookup below must use the
                // prefixed key.
                if (isChangeGroupKey && ApplianceGroup.IsAcIndoorAppliance(selectionInfo.Group.EqCategoryCode) == false)
                {
                    // Example: with the flag set, a non-indoor group key X becomes R32_X. Indoor
                    // groups skip this and are prefixed only by the catalog-specific rules below.
                    selectionInfo.Group.Key = "R32_" + selectionInfo.Group.Key;
                }

                // For outdoor units coming from the spec-key catalog, every appliance using this
                // selection also gets R32_ on its spec key.
                if (ApplianceGroup.IsAcOutdoorAppliance(selectionInfo.Group.EqCategoryCode) && oldCatalogUid == r32SpecKeyCatalogUid)
                {
                    foreach (var appInfo in project.ApplianceContainer.AppInfos.Where(item => item.SelectionInfoUid == selectionInfo.Uid))
                    {
                        appInfo.Spec.Key = "R32_" + appInfo.Spec.Key;
                    }
                }

                // Indoor units are prefixed by catalog. Every indoor group from the spec-key
                // catalog is prefixed, and from the two indoor catalogs only MULTI-CB-I1. Each
                // prefix covers the group key and its appliances' spec keys.
                if (ApplianceGroup.IsAcIndoorAppliance(selectionInfo.Group.EqCategoryCode))
                {
                    if (oldCatalogUid == r32SpecKeyCatalogUid)
                    {
                        selectionInfo.Group.Key = "R32_" + selectionInfo.Group.Key;
                        foreach (var appInfo in project.ApplianceContainer.AppInfos.Where(item => item.SelectionInfoUid == selectionInfo.Uid))
                        {
                            appInfo.Spec.Key = "R32_" + appInfo.Spec.Key;
                        }
                    }
                    if (oldCatalogUid == r32IndoorCatalogUid1 || oldCatalogUid == r32IndoorCatalogUid2)
                    {
                        if (selectionInfo.Group.Key == "MULTI-CB-I1")
                        {
                            selectionInfo.Group.Key = "R32_" + selectionInfo.Group.Key;
                            foreach (var appInfo in project.ApplianceContainer.AppInfos.Where(item => item.SelectionInfoUid == selectionInfo.Uid))
                            {
                                appInfo.Spec.Key = "R32_" + appInfo.Spec.Key;
                            }
                        }
                    }
                }

                // When the possibly prefixed key is not in the destination catalog, the selection
                // keeps its old names but still has its new catalog and key.
                var newGroup = entity.ApplianceGroups.FirstOrDefault(item => item.CatalogUid == newCatalogUid && item.Key == selectionInfo.Group.Key);
                if (newGroup != null)
                {
                    selectionInfo.Group.GroupName1 = newGroup.GroupName1;
                    selectionInfo.Group.GroupName2 = newGroup.GroupName2;
                    selectionInfo.Group.GroupName3 = newGroup.GroupName3;
                    selectionInfo.Group.GroupName4 = newGroup.GroupName4;
                    selectionInfo.Group.GroupName5 = newGroup.GroupName5;
                }
            }
        }

        /// <summary>
        /// 旧カタログの選定情報を新カタログに切り替えます。
        /// </summary>
        private static void ChangeCatalogCold_Convert_2_0_541_0(ApplianceMaker maker, IEnumerable<ApplianceSelectionInfo> oldSelectionInfos, IEnumerable<ApplianceSelectionInfo> newSelectionInfos, Guid newCatalogUid)
        {
            // The method returns early only when both sets are empty. When either has items, the
            // destination catalog is looked up.
            if (oldSelectionInfos.Any() == false && newSelectionInfos.Any() == false) { return; }

            var catalog = maker.Catalogs.FirstOrDefault(item => item.Uid == newCatalogUid);
            var entity = catalog?.Entity;
            if (entity == null) { return; }

            foreach (var selectionInfo in newSelectionInfos)
            {
                var group = entity.ApplianceGroups.FirstOrDefault(item => item.CatalogUid == newCatalogUid && item.Key == selectionInfo.Group.Key);
                if (group != null)
                {
                    selectionInfo.Group.GroupName1 = group.GroupName1;
                    selectionInfo.Group.GroupName2 = group.GroupName2;
                    selectionInfo.Group.GroupName3 = group.GroupName3;
                    selectionInfo.Group.GroupName4 = group.GroupName4;
                    selectionInfo.Group.GroupName5 = group.GroupName5;
                }
            }

            // Old selections move to the destination catalog with their group key unchanged. Names
            // are refreshed from the group with that key when it exists.
            foreach (var selectionInfo in oldSelectionInfos)
            {
                selectionInfo.Group.CatalogUid = newCatalogUid;
                selectionInfo.CatalogEqTypeKey = catalog.EqTypeKey;
                selectionInfo.CatalogEqTypeName = catalog.EqTypeName;
                selectionInfo.CatalogIssuedDate = catalog.IssuedDate;

                var group = entity.ApplianceGroups.FirstOrDefault(item => item.CatalogUid == newCatalogUid && item.Key == selectionInfo.Group.Key);
                if (group != null)
                {
                    selectionInfo.Group.GroupName1 = group.GroupName1;
                    selectionInfo.Group.GroupName2 = group.GroupName2;
                    selectionInfo.Group.GroupName3 = group.GroupName3;
                    selectionInfo.Group.GroupName4 = group.GroupName4;
                    selectionInfo.Group.GroupName5 = group.GroupName5;
                }
            }
        }

        /// <summary>
        /// 選定情報のカタログ形式名・改定日と区分名称をカタログの値で更新します。
        /// </summary>
        private static void UpdateCatalog_Convert_2_0_541_0(ApplianceMaker maker, IEnumerable<ApplianceSelectionInfo> selectionInfos, Guid catalogUid)
        {
            // The Any check enumerates the caller's deferred query once, and the loop enumerates
            // it again.
            if (selectionInfos.Any() == false) { return; }

            var catalog = maker.Catalogs.FirstOrDefault(item => item.Uid == catalogUid);
            var entity = catalog?.Entity;
            if (entity == null) { return; }

            foreach (var selectionInfo in selectionInfos)
            {
                // The catalog description fields are written even when the group lookup below
                // finds nothing.
                selectionInfo.CatalogEqTypeKey = catalog.EqTypeKey;
                selectionInfo.CatalogEqTypeName = catalog.EqTypeName;
                selectionInfo.CatalogIssuedDate = catalog.IssuedDate;

                var group = entity.ApplianceGroups.FirstOrDefault(item => item.CatalogUid == catalogUid && item.Key == selectionInfo.Group.Key);
                if (group != null)
                {
                    selectionInfo.Group.GroupName1 = group.GroupName1;
                    selectionInfo.Group.GroupName2 = group.GroupName2;
                    selectionInfo.Group.GroupName3 = group.GroupName3;
                    selectionInfo.Group.GroupName4 = group.GroupName4;
                    selectionInfo.Group.GroupName5 = group.GroupName5;
                }
            }
        }

        /// <summary>
        /// 選定情報の区分名称をカタログの値で更新します。
        /// </summary>
        private static void UpdateGroupName_Convert_2_0_541_0(ApplianceMaker maker, IEnumerable<ApplianceSelectionInfo> selectionInfos, Guid catalogUid)
        {
            if (selectionInfos.Any() == false) { return; }

            // Only the entity is needed here, so the catalog record itself is not kept.
            var entity = maker.Catalogs.FirstOrDefault(item => item.Uid == catalogUid)?.Entity;
            if (entity == null) { return; }

            foreach (var selectionInfo in selectionInfos)
            {
                var group = entity.ApplianceGroups.FirstOrDefault(item => item.CatalogUid == catalogUid && item.Key == selectionInfo.Group.Key);
                if (group != null)
                {
                    selectionInfo.Group.GroupName1 = group.GroupName1;
                    selectionInfo.Group.GroupName2 = group.GroupName2;
                    selectionInfo.Group.GroupName3 = group.GroupName3;
                    selectionInfo.Group.GroupName4 = group.GroupName4;
                    selectionInfo.Group.GroupName5 = group.GroupName5;
                }
            }
        }

        /// <summary>
        /// バージョン 2.0.541.0 の ProjectSeed を バージョン 2.0.550.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_2_0_541_0_To_2_0_550_0(Project project)
        {
            // ガラリが割り当てられていない換気口にガラリを自動で割り当てる
            foreach (var node in project.VAirflowContainer.Nodes.Where(x => x.NodeType == VAirflowNode.NodeTypes.換気口))
            {
                // Vent nodes that already have a louver are left alone. Each vent without one gets
                // a new Garari added to the ventilation container and linked by Uid.
                if (node.GarariUid == null)
                {
                    // Junctions are fetched with the None argument and then narrowed to those
                    // whose GateType is not None.
                    var junctions = project.VAirflowContainer.GetNodeJunctions(node, VAirflowJunction.GateTypes.None).Where(x => x.GateType != VAirflowJunction.GateTypes.None);
                    // 出口のみの場合は給気用、それ以外は排気用
                    var garariType = Garari.GarariTypes.排気用ガラリ;
                    // Supply louvers are used only when the node has outlets and no inlets. Any
                    // other mix, including no gates at all, gets an exhaust louver.
                    if (junctions.Any(x => x.GateType == VAirflowJunction.GateTypes.出口) && !junctions.Any(x => x.GateType == VAirflowJunction.GateTypes.入口))
                    {
                        garariType = Garari.GarariTypes.給気用ガラリ;
                    }
                    // Example: a vent with outlets and no inlet gets a supply louver at wind speed
                    // 3.0. A vent with an inlet, or with no gated junction, gets an exhaust louver
                    // at 4.0. Both use opening ratio 0.70 and one unit.
                    var garari = new Garari()
                    {
                        Uid = Guid.NewGuid(), GarariType = garariType,
                        AppNumber = node.Name, AirVolume = node.AirVolume, IsAirVolumeInput = node.IsAirVolumeInput,
                        WindSpeed = garariType == Garari.GarariTypes.給気用ガラリ ? 3.0m : 4.0m,
                        OpeningRatio = 0.70m,
                        UnitCount = 1m,
                    };
                    project.VContainer.Gararis.Add(garari);
                    node.GarariUid = garari.Uid;
                }
            }
        }

        /// <summary>
        /// バージョン 2.0.550.0 の ProjectSeed を バージョン 2.0.560.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_2_0_550_0_To_2_0_560_0(Project project)
        {
            // Only rooms with all four design efficiencies unset are filled. A room with any one
            // of them set keeps all four as they are.
            foreach (var room in project.RoomContainer.Items)
            {
                // 設計用の交換効率が未設定の場合、割り当てられた機器から設定する
                if (room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency == null &&
                    room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency == null &&
                    room.Ventilation.DesigningCoolingSensibleExchangeEfficiency == null &&
                    room.Ventilation.DesigningHeatingSensibleExchangeEfficiency == null)
                {
                    // 全熱交換機能を持つ機器が割り当てられている場合
                    if (room.Ventilation.VRoomSelectionApplianceInfoList.Any(info => Belnedex.EqDataModel.ApplianceGroup.HasTotalHeatExchangeFunction(info.SelectionInfo.Group.EqCategoryCode)))
                    {
                        // Total heat exchange takes precedence. When any assigned appliance has
                        // that function, only the two enthalpy values are filled and the sensible
                        // ones stay null.
                        room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency = room.Ventilation.CoolingTotalHeatExchangeEfficiency;
                        room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency = room.Ventilation.HeatingTotalHeatExchangeEfficiency;
                    }
                    // 全熱交が優先、それ以外で顕熱交がある場合
                    else if (room.Ventilation.VRoomSelectionApplianceInfoList.Any(info => Belnedex.EqDataModel.ApplianceGroup.IsSensibleHeatExchanger(info.SelectionInfo.Group.EqCategoryCode)))
                    {
                        room.Ventilation.DesigningCoolingSensibleExchangeEfficiency = room.Ventilation.CoolingTemperatureExchangeEfficiency;
                        room.Ventilation.DesigningHeatingSensibleExchangeEfficiency = room.Ventilation.HeatingTemperatureExchangeEfficiency;
                    }
                }
            }
            foreach (var acSystem in project.AcContainer.Systems)
            {
                // An existing max capacity turns on the limit that older files lacked.
                if (acSystem.IndoorCalcCondition.IsMaxCapacityLimit == false)
                {
                    // Example: a system with MaxCapacity set and the limit off gets the limit
                    // turned on. A system with no MaxCapacity stays off.
                    if (acSystem.IndoorCalcCondition.MaxCapacity.HasValue)
                    {
                        acSystem.IndoorCalcCondition.IsMaxCapacityLimit = true;
                    }
                }
            }
        }

        /// <summary>
        /// バージョン 2.0.560.0 の ProjectSeed を バージョン 2.0.570.0 に変換します。
        /// </summary>
        /// <param name="project">Project クラスのインスタンス</param>
        private static void Convert_2_0_560_0_To_2_0_570_0(Project project)
        {
            // 空調機選定基準のデフォルト設定
            project.BuildingInfo.AcUnitSelectionCriteria = ModelConstants.AcUnitSelectionCriterias.建築設備設計基準;
            // The rooms are copied to a list before Clear, so they can be re-added from that copy.
            var acRooms = project.AcContainer.Rooms.ToList();

            // 空調室をゾーン順・室の行順に並べ替える
            if (acRooms.Count > 0)
            {
                // Rooms are re-added zone by zone in zone order, then by Row. Rooms with no
                // matching zone are dropped from the list.
                project.AcContainer.Rooms.Clear();

                // Example: with zones Z1 then Z2, all Z1 rooms in ascending Row come first, then
                // the Z2 rooms. A room whose Room is null has a null key, which OrderBy puts
                // first.
                foreach (var zone in project.AcContainer.Zones)
                {
                    foreach (var room in acRooms.Where(item => item.ZoneUid == zone.Uid).OrderBy(item => item.Room?.Row))
                    {
                        project.AcContainer.Rooms.Add(room);
                    }
                }
            }

            foreach (var system in project.AcContainer.Systems)
            {
                if (system.Correction != null)
                {
                    // Only systems that have a Correction and whose direct-input flag is off are
                    // checked.
                    if(system.Correction.IsOutdoorHeightDifferenceDirectInput == false)
                    {
                        // A height difference that differs from its pre-value is marked as direct
                        // input so it is not recalculated.
                        if (system.Correction.OutdoorHeightDifference != system.Correction.PreOutdoorHeightDifference)
                        {
                            // 値が異なる場合は直接入力として設定しておく
                            system.Correction.IsOutdoorHeightDifferenceDirectInput = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 旧バージョンの ProjectSeed を最新バージョンに変換します。</summary>
        /// <param name="project">Project クラスのインスタンス</param>
        /// <returns>バージョンを更新した場合は true、更新していない場合は false</returns>
        public static bool ConvertV1(Belnedex.Seacd.Model.Project project)
        {
            // List order is run order, so entries must stay in ascending CheckVersion order for a
            // file to pass through each step once.
            var converterList = new List<Converter>
            {
                #region バージョン 1 世代
                new Converter(Project.Version1_0_0_0, Convert_0_9_0_0_To_1_0_0_0),
                new Converter(Project.Version1_0_1_0, Convert_1_0_0_0_To_1_0_1_0),
                new Converter(Project.Version1_0_2_0, Convert_1_0_1_0_To_1_0_2_0),
                new Converter(Project.Version1_0_3_0, Convert_1_0_2_0_To_1_0_3_0),
                new Converter(Project.Version1_0_4_0, Convert_1_0_3_0_To_1_0_4_0),
                new Converter(Project.Version1_0_5_0, null),
                new Converter(Project.Version1_0_6_0, Convert_1_0_5_0_To_1_0_6_0),
                new Converter(Project.Version1_0_7_0, Convert_1_0_6_0_To_1_0_7_0),
                new Converter(Project.Version1_0_8_0, Convert_1_0_7_0_To_1_0_8_0),
                new Converter(Project.Version1_0_9_0, Convert_1_0_8_0_To_1_0_9_0),
                new Converter(Project.Version1_0_10_0, Convert_1_0_9_0_To_1_0_10_0),
                new Converter(Project.Version1_0_11_0, Convert_1_0_10_0_To_1_0_11_0),
                new Converter(Project.Version1_0_12_0, Convert_1_0_11_0_To_1_0_12_0),
                new Converter(Project.Version1_0_13_0, null),
                new Converter(Project.Version1_0_14_0, Convert_1_0_13_0_To_1_0_14_0),
                #endregion
            };

            var isConvert = false;
            foreach (var converter in converterList)
            {
                if (project.Information.FormatVersion < converter.CheckVersion)
                {
                    // An entry with a null action only raises the version number. This makes a
                    // format bump that needs no data change.
                    converter.Execute?.Invoke(project);
                    // The version is written after the action returns. If an action throws, the
                    // file keeps the last version that completed, and the remaining steps run
                    // again on the next call.
                    project.Information.FormatVersion = converter.CheckVersion;
                    isConvert = true;
                }
            }
            // true means at least one entry ran, including entries that only raised the version.
            return isConvert;
        }

        /// <summary>
        /// バージョン 2 世代の ProjectSeed を最新バージョンに変換します。</summary>
        /// <param name="project">Project クラスのインスタンス</param>
        /// <returns>バージョンを更新した場合は true、更新していない場合は false</returns>
        public static bool ConvertV2(Belnedex.Seacd.Model.Project project)
        {
            var converterList = new List<Converter>
            {
                #region バージョン 2 世代
                new Converter(Project.Version2_0_1_0,  Convert_2_0_0_0_To_2_0_1_0),
                new Converter(Project.Version2_0_2_0,  null),
                new Converter(Project.Version2_0_3_0,  null),
                new Converter(Project.Version2_0_4_0,  Convert_2_0_3_0_To_2_0_4_0),
                new Converter(Project.Version2_0_5_0,  Convert_2_0_4_0_To_2_0_5_0),
                new Converter(Project.Version2_0_6_0,  Convert_2_0_5_0_To_2_0_6_0),
                new Converter(Project.Version2_0_7_0,  Convert_2_0_6_0_To_2_0_7_0),
                new Converter(Project.Version2_0_500_0, null),
                new Converter(Project.Version2_0_530_0, Convert_2_0_500_0_To_2_0_530_0),
                new Converter(Project.Version2_0_541_0, Convert_2_0_530_0_To_2_0_541_0),
                new Converter(Project.Version2_0_550_0, Convert_2_0_541_0_To_2_0_550_0),
                new Converter(Project.Version2_0_560_0, Convert_2_0_550_0_To_2_0_560_0),
                new Converter(Project.Version2_0_570_0, Convert_2_0_560_0_To_2_0_570_0),
                #endregion
            };

            // 対象データで 2.0.550.0 より前のバージョンの場合は 2.0.6.0 から変換する
            if (project.Properties.IsBloopData &&
                project.Information.FormatVersion < Project.Version2_0_550_0)
            {
                project.Information.FormatVersion = Project.Version2_0_6_0;
            }

            var isConvert = false;

            // 変換中は Project.Current を変換対象のプロジェクトにしておく
            var backup = Project.Current;
            try
            {
                // The conversion steps and the model helpers they call may read Project.Current,
                // so it is pointed at the project being converted. The finally block restores the
                // caller's project even if a step throws.
                Project.Current = project;
                foreach (var converter in converterList)
                {
                    // This uses the same rule as ConvertV1: steps run in ascending order, each
                    // once, and only while the stored version is below the step's CheckVersion.
                    if (project.Information.FormatVersion < converter.CheckVersion)
                    {
                        converter.Execute?.Invoke(project);
                        project.Information.FormatVersion = converter.CheckVersion;
                        isConvert = true;
                    }
                }
            }
            finally
            {
                Project.Current = backup;
            }

            return isConvert;
        }

        /// <summary>
        /// This pairs a target format version with the action that brings a file up to it. A null
        /// action means the version changes with no data change.
        /// </summary>
        private class Converter
        {
            public Converter(Version checkVersion, Action<Project> execute)
            {
                CheckVersion = checkVersion;
                Execute = execute;
            }

            public Version CheckVersion { get; }

            /// <summary>
            /// Execute may be null. Callers invoke it with ?. so a null entry only raises the
            /// version.
            /// </summary>
            public Action<Project> Execute { get; }

        }

        #region 換気機器かどうか関数
        /// <summary>
        /// 換気系の機器かどうかを返す関数
        /// </summary>
        public static bool IsVAppliance(EqDataConstants.ApplianceCategoryCodes categoryCode)
        {
            // Seven category codes count as ventilation. Every other code, including the AC indoor
            // and outdoor categories, returns false.
            switch (categoryCode)
            {
                case EqDataConstants.ApplianceCategoryCodes.給気ファン_10:
                case EqDataConstants.ApplianceCategoryCodes.排気ファン_20:
                case EqDataConstants.ApplianceCategoryCodes.給気排気ファン_00:
                case EqDataConstants.ApplianceCategoryCodes.全熱交換機00:
                case EqDataConstants.ApplianceCategoryCodes.全熱交24時換気付:
                case EqDataConstants.ApplianceCategoryCodes.外調機02:
                case EqDataConstants.ApplianceCategoryCodes.送風機_00:
                    return true;
            }
            return false;
        }
        #endregion
        #region 器具区分が外気ユニットと全熱交換機換気を対象とした判定関数
        /// <summary>
        /// 外気ユニットまたは全熱交換機かどうか
        /// </summary>
        public static bool IsOAAOrHEX(EqDataConstants.ApplianceCategoryCodes categoryCode)
        {
            // With the definitions below, this accepts 全熱交換機00, 全熱交24時換気付, 外調機02 and 送風機_00.
            return IsHEX(categoryCode) || IsOAA(categoryCode);

        }
        /// <summary>
        /// 全熱交換機かどうか
        /// </summary>
        public static bool IsHEX(EqDataConstants.ApplianceCategoryCodes categoryCode)
        {
            switch (categoryCode)
            {
                case EqDataConstants.ApplianceCategoryCodes.全熱交換機00:
                case EqDataConstants.ApplianceCategoryCodes.全熱交24時換気付:
                    return true;
            }
            // The outdoor-air unit category also counts as a heat exchanger here.
            return categoryCode == EqDataConstants.ApplianceCategoryCodes.外調機02;
        }
        /// <summary>
        /// 外気ユニットかどうか
        /// </summary>
        public static bool IsOAA(EqDataConstants.ApplianceCategoryCodes categoryCode)
        {
            // The fan category also counts as an outdoor-air unit here.
            return categoryCode == EqDataConstants.ApplianceCategoryCodes.外調機02 ||
                    categoryCode == EqDataConstants.ApplianceCategoryCodes.送風機_00;
        }
        #endregion
        #region 器具区分が室外機とパッケージを対象とした判定関数
        /// <summary>
        /// 空調室外機であるかどうか
        /// </summary>
        /// <param name="categoryCode"></param>
        /// <returns></returns>
        public static bool IsAcOutdoorAppliance(EqDataConstants.ApplianceCategoryCodes categoryCode)
        {
            // This accepts the two multi categories and the package category. Any other code is
            // not treated as an outdoor unit.
            return IsMultiType(categoryCode) || IsPackageType(categoryCode);
        }

        /// <summary>
        /// 室外機 (マルチ & ビルマルチ) かどうか判定する
        /// </summary>
        /// <param name="categoryCode"></param>
        /// <returns></returns>
        public static bool IsMultiType(EqDataConstants.ApplianceCategoryCodes categoryCode)
        {
            return categoryCode == EqDataConstants.ApplianceCategoryCodes.空調室外機_マルチ ||
                    categoryCode == EqDataConstants.ApplianceCategoryCodes.空調室外機_ビルマルチ;
        }

        /// <summary>
        /// 室外機 (パッケージかどうか判定する)
        /// </summary>
        /// <param name="categoryCode"></param>
        /// <returns></returns>
        public static bool IsPackageType(EqDataConstants.ApplianceCategoryCodes categoryCode)
        {
            return categoryCode == EqDataConstants.ApplianceCategoryCodes.空調室外機_パッケージ;
        }

        /// <summary>
        /// 空調室内機かどうか判定する
        /// </summary>
        /// <param name="categoryCode"></param>
        /// <returns></returns>
        public static bool IsAcIndoorAppliance(EqDataConstants.ApplianceCategoryCodes categoryCode)
        {
            // Only the 空調室内機 category code counts. This check takes an ApplianceCategoryCodes
            // value, unlike ApplianceGroup.IsAcIndoorAppliance, which takes an EqCategoryCodes
            // value.
            return categoryCode == EqDataConstants.ApplianceCategoryCodes.空調室内機;
        }

        #endregion
        #region 室内機の設置場所種別の設定を器具区分から取る
        /// <summary>
        /// This maps an equipment category to a location type. Categories that are not listed stay
        /// at 無し, and ventilation equipment maps to 床吊.
        /// </summary>
        public static EqDataConstants.AcIndoorLocationTypes GetAcIndoorLocationType(EqDataConstants.EqCategoryCodes eqCategoryCode)
        {
            var type = EqDataConstants.AcIndoorLocationTypes.無し; // 表示対象外

            // VSystem 系器具
            if(ApplianceGroup.IsVAppliance(eqCategoryCode))
            {
                type = EqDataConstants.AcIndoorLocationTypes.床吊;
            }
            else if (ApplianceGroup.IsAcIndoorAppliance(eqCategoryCode))
            {
                // 器具区分コードで区分
                switch (eqCategoryCode)
                {
                    // Example: 床置形200V_1_2f_50Hz maps to 床吊, 天カセ型単相_200V_50Hz to 天吊, and
                    // ハウジングセット_床置 to ハウジング. An indoor code not listed in any case keeps 無し.
                    case EqDataConstants.EqCategoryCodes.床置形200V_1_2f_50Hz:
                    case EqDataConstants.EqCategoryCodes.床置形200V_1_2f_60Hz:
                    case EqDataConstants.EqCategoryCodes.三相_200V_50Hz:
                    case EqDataConstants.EqCategoryCodes.三相_200V_60Hz:
                    case EqDataConstants.EqCategoryCodes.三相_400V_50Hz:
                        {
                            type = EqDataConstants.AcIndoorLocationTypes.床吊;
                        }
                        break;
                    case EqDataConstants.EqCategoryCodes.天吊型単相_200V_50Hz:
                    case EqDataConstants.EqCategoryCodes.天吊型単相200V_60Hz:
                    case EqDataConstants.EqCategoryCodes.天カセ型単相_200V_50Hz:
                    case EqDataConstants.EqCategoryCodes.天カセ型単相_200V_60Hz:
                    case EqDataConstants.EqCategoryCodes.高静圧形20PCハイスタティック_単相200V_50Hz:
                        {
                            type = EqDataConstants.AcIndoorLocationTypes.天吊; // 天吊形
                        }
                        break;
                    case EqDataConstants.EqCategoryCodes.ハウジングセット_天井カセット200V_50Hz:
                    case EqDataConstants.EqCategoryCodes.ハウジングセット_天井カセット200V_60Hz:
                    case EqDataConstants.EqCategoryCodes.ハウジングセット_全熱交ユニット200V_50Hz:
                    case EqDataConstants.EqCategoryCodes.ハウジングセット_全熱交ユニット200V_60Hz:
                    case EqDataConstants.EqCategoryCodes.ハウジングセット_天井埋込200V_50Hz:
                    case EqDataConstants.EqCategoryCodes.ハウジングセット_天井埋込200V_60Hz:
                    case EqDataConstants.EqCategoryCodes.ハウジングセット_壁掛:
                    case EqDataConstants.EqCategoryCodes.ハウジングセット_床置:
                        {
                            type = EqDataConstants.AcIndoorLocationTypes.ハウジング; // ハウジング形
                        }
                        break;
                }
            }
            return type;
        }
        #endregion
    }
}
