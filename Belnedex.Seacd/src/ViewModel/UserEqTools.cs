/*
 * Registers appliance specs into a user master maker held in EqData's maker container, and writes
 * a maker out as JSON. The user master is found as the first maker whose ViewOrder equals
 * UserMakerCatalogMakerViewOrder. The duplication checks and both spec builders search that
 * maker's catalogs by equipment type name, resolve each catalog's entity through EntityUid, and
 * match appliance groups by trimmed combined group name plus category code. CheckDuplication or
 * CheckAcPackageDuplication decides whether an entry may be registered, and GetApplianceSpecs or
 * GetAcPackageApplianceSpecs then builds the specs, or outdoor/indoor pairs, to store.
 * CreateUserMaster and the CreateUserFigure overloads build new maker and figure objects, and
 * OutputJson persists a maker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 機器情報ユーザーマスター機能のツール集
    /// </summary>
    public static class UserEqTools
    {
        #region 定数
        /// <summary>
        /// ユーザー機器情報カタログのメーカー表示順
        /// </summary>
        private const int UserMakerCatalogMakerViewOrder = 10000;
        #endregion

        #region メソッド
        /// <summary>
        /// Jsonファイル出力
        /// </summary>
        /// <param name="maker">メーカーデータ</param>
        public static void OutputJson(ApplianceMaker maker)
        {
            // ToJson serializes by the maker's runtime type, so a derived maker type is written
            // with its own data contract rather than as a plain ApplianceMaker.
            var json = ToJson(maker);
            // The file name is fixed, so each call replaces the previous output in the user
            // equipment data folder instead of adding a new file beside it.
            var filePath = Path.Combine(Root.Current.UserEqDataDirPath, "UserMaster_info.json");
            if (!Directory.Exists(filePath))
            {
                // CreateDirectory also creates any missing parent folders and does nothing when
                // the folder already exists, so WriteAllText below has a folder to write into.
                Directory.CreateDirectory(Root.Current.UserEqDataDirPath);
            }
            // WriteAllText replaces an existing file completely; with Encoding.UTF8 the written
            // file begins with a UTF-8 byte order mark.
            File.WriteAllText(filePath, json, Encoding.UTF8);
        }

        /// <summary>
        /// Json形式の文字列に変換し返します。
        /// </summary>
        /// <param name="obj">プロパティにアクセスするオブジェクト。</param>
        /// <returns>Json形式の文字列。</returns>
        static string ToJson(object obj)
        {
            // The serializer is built for the argument's runtime type, not for object, so the
            // concrete type's members are written; a null argument fails here at GetType with a
            // NullReferenceException.
            var jso = new DataContractJsonSerializer(obj.GetType());
            using (var ms = new MemoryStream())
            {
                // WriteObject writes UTF-8 JSON into the memory stream, and ToArray copies the
                // whole buffer whatever the stream position is, so no rewind is needed before
                // decoding.
                jso.WriteObject(ms, obj);
                // Decoding with the same UTF-8 encoding the serializer used gives back the JSON
                // text unchanged; the stream is disposed after the string is built.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// 同一機器情報カタログ内の重複チェック
        /// </summary>
        /// <param name="eqData">機器データ</param>
        /// <param name="applianceInfo">選択機器情報</param>
        /// <returns>true:登録 false:重複</returns>
        public static bool CheckDuplication(EqData eqData, ApplianceInfo applianceInfo)
        {
            // Only the selection's catalog type name and group, and the entered spec's frequency
            // and ModelName3, take part in the comparison below.
            var selectionInfo = applianceInfo.SelectionInfo;
            var registApplianceSpec = applianceInfo.Spec;
            // The user master is identified purely by ViewOrder; when no maker has that order
            // there is nothing to clash with and the method returns true.
            var maker = eqData.MakerContainer.Items.FirstOrDefault(item => item.ViewOrder == UserMakerCatalogMakerViewOrder);
            if (maker != null)
            {
                // ユーザーマスターカタログの取得
                var userCatalogs = maker.Catalogs.Where(item => item.EqTypeName == selectionInfo.CatalogEqTypeName);
                // Several user catalogs can share the type name; each is searched, and the first
                // clash found anywhere ends the whole search with false.
                foreach (var userCatalog in userCatalogs)
                {
                    // A catalog whose EntityUid matches no entity is skipped rather than reported.
                    var userEntity = maker.Entities.FirstOrDefault(item => item.Uid == userCatalog.EntityUid);
                    if (userEntity != null)
                    {
                        // ユーザーマスターの機器型式グループの取得
                        var userApplianceGroups = userEntity.ApplianceGroups.Where(item => item.GetCombineGroupName(" ").Trim() == selectionInfo.Group.GetCombineGroupName(" ").Trim() && item.EqCategoryCode == selectionInfo.Group.EqCategoryCode);
                        // The group's specs come from ApplianceSelectionLogic.GetApplianceSpecs; a
                        // clash needs both equal PowerSupplyFrequency and equal ModelName3 text,
                        // so the same model name at another frequency still counts as new and the
                        // method can return true for it.
                        foreach (var userGroup in userApplianceGroups)
                        {
                            // ユーザーマスターの機器型式スペックの取得
                            var userSpecs = ApplianceSelectionLogic.GetApplianceSpecs(userCatalog, userGroup);
                            // 特性、形名判定
                            if (userSpecs.Any(item => item.PowerSupplyFrequency == registApplianceSpec.PowerSupplyFrequency
                                                      && item.GetStringValue(ApplianceSpecItemKeys.ModelName3) == registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelName3)))
                            {
                                // 重複する場合は false
                                return false;
                            }
                        }
                    }
                }
            }
            // userMasterのカタログ兼ワークスペースに登録する
            return true;
        }

        /// <summary>
        /// 同一機器情報カタログ内の重複チェック（ACパッケージ）
        /// </summary>
        /// <param name="eqData">機器データ</param>
        /// <param name="applianceInfo">選択機器情報</param>
        /// <returns>true:登録 false:重複</returns>
        public static bool CheckAcPackageDuplication(EqData eqData, ApplianceInfo applianceInfo)
        {
            // Same search as CheckDuplication, but the clash test compares OutdoorModelName
            // instead of ModelName3, together with PowerSupplyFrequency.
            var maker = eqData.MakerContainer.Items.FirstOrDefault(item => item.ViewOrder == UserMakerCatalogMakerViewOrder);
            if (maker != null)
            {
                // The selection data is read only after the user master is found, so when no maker
                // has the user view order the method returns true without reading applianceInfo at
                // all.
                var selectionInfo = applianceInfo.SelectionInfo;
                var registApplianceSpec = applianceInfo.Spec;
                // ユーザーマスターカタログの取得
                var userCatalogs = maker.Catalogs.Where(item => item.EqTypeName == selectionInfo.CatalogEqTypeName);
                foreach (var userCatalog in userCatalogs)
                {
                    var userEntity = maker.Entities.FirstOrDefault(item => item.Uid == userCatalog.EntityUid);
                    if (userEntity != null)
                    {
                        // ユーザーマスターの機器型式グループの取得
                        var userApplianceGroups = userEntity.ApplianceGroups.Where(item => item.GetCombineGroupName(" ").Trim() == selectionInfo.Group.GetCombineGroupName(" ").Trim() && item.EqCategoryCode == selectionInfo.Group.EqCategoryCode);
                        // For example, a user spec with outdoor model X at one frequency blocks
                        // registering X at that frequency but not X at a different frequency, and
                        // an empty group never blocks.
                        foreach (var userGroup in userApplianceGroups)
                        {
                            // ユーザーマスターの機器型式スペックの取得
                            var userSpecs = ApplianceSelectionLogic.GetApplianceSpecs(userCatalog, userGroup);
                            // 特性、形名判定
                            if (userSpecs.Any(item => item.PowerSupplyFrequency == registApplianceSpec.PowerSupplyFrequency
                                                      && item.GetStringValue(ApplianceSpecItemKeys.OutdoorModelName) == registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.OutdoorModelName)))
                            {
                                // 重複する場合は false
                                return false;
                            }
                        }
                    }
                }
            }
            // userMasterのカタログ兼ワークスペースに登録する
            return true;
        }

        /// <summary>
        /// カタログ兼ワークスペースに登録する機器型式スペック群を返します
        /// </summary>
        /// <param name="eqData">機器データ</param>
        /// <param name="applianceInfo">選択機器情報</param>
        /// <returns>アイテム</returns>
        public static IList<ApplianceSpec> GetApplianceSpecs(EqData eqData, ApplianceInfo applianceInfo)
        {
            // Result rule: if the user master already holds a matching group, the list holds only
            // the entered spec; otherwise it holds copies of every spec of the selected group,
            // with the copy of the same key and frequency updated from the entered values; if
            // neither step yields anything, the entered spec alone is returned, so the list is
            // never empty.
            var selectionInfo = applianceInfo.SelectionInfo;
            var registApplianceSpec = applianceInfo.Spec;
            var setApplianceSpecs = new List<ApplianceSpec>();
            var maker = eqData.MakerContainer.Items.FirstOrDefault(item => item.ViewOrder == UserMakerCatalogMakerViewOrder);
            if (maker != null)
            {
                // ユーザーマスターカタログの取得
                var userCatalogs = maker.Catalogs.Where(item => item.EqTypeName == selectionInfo.CatalogEqTypeName);
                // registApplianceSpec is added once per user catalog whose entity has a matching
                // group, so two such catalogs give two entries that are the same object.
                foreach (var catalog in userCatalogs)
                {
                    var entity = maker.Entities.FirstOrDefault(item => item.Uid == catalog.EntityUid);
                    if (entity != null)
                    {
                        // Only the existence of the group is checked here; the specs inside it are
                        // not compared, which is what CheckDuplication does beforehand.
                        if (entity.ApplianceGroups.Any(item => item.GetCombineGroupName(" ").Trim() == selectionInfo.Group.GetCombineGroupName(" ").Trim() && item.EqCategoryCode == selectionInfo.Group.EqCategoryCode))
                        {
                            // 登録する機器型式スペックを追加する
                            setApplianceSpecs.Add(registApplianceSpec);
                        }
                    }
                }
            }

            // Reached when no user catalog holds the selected group, so the group is being
            // registered into the user master for the first time.
            if (!setApplianceSpecs.Any())
            {
                // 新規登録
                var selectionMaker = eqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == selectionInfo.MakerUid);
                if (selectionMaker != null)
                {
                    // 選択機器からユーザーマスター用の機器型式のみを抽出する
                    var selectionCatalog = selectionMaker.Catalogs.FirstOrDefault(item => item.Uid == selectionInfo.Group.CatalogUid);
                    // IsMakerCatalogCanLoad gates the copy; a catalog that fails it, like a
                    // missing one, falls through to the single-spec fallback.
                    if (selectionCatalog != null && ApplianceContainer.IsMakerCatalogCanLoad(selectionCatalog))
                    {
                        // The specs are read through selectionInfo.MakerCatalog and the selected
                        // group; selectionCatalog is used only for the existence and load checks
                        // above.
                        var specs = ApplianceSelectionLogic.GetApplianceSpecs(selectionInfo.MakerCatalog, selectionInfo.Group);
                        foreach (var spec in specs)
                        {
                            // Each spec is passed through DeepClone<ApplianceSpec> before being
                            // added, and the SetValue calls below act on those returned objects.
                            setApplianceSpecs.Add(spec.DeepClone<ApplianceSpec>());
                        }

                        // 目印設定
                        var findSpec = setApplianceSpecs.FirstOrDefault(item => item.Key == registApplianceSpec.Key && item.PowerSupplyFrequency == registApplianceSpec.PowerSupplyFrequency);
                        // The entered spec is matched by Key and PowerSupplyFrequency; if no item
                        // matches, the items are returned as copied. Example: items K1 at 50, K1
                        // at 60 and K2 at 50 with an entered K1 at 60 give three items with only
                        // the second updated.
                        if (findSpec != null)
                        {
                            // 目印
                            findSpec.SetValue(ApplianceSpecItemKeys.DummyExclusion, registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.DummyExclusion));
                            // DummyExclusion is taken over for every match; V appliances then take
                            // model names and power and current values only when entered directly
                            // or when the source maker is not maker data, while other appliances
                            // always take a base set and add more fields on direct input.
                            if (applianceInfo.IsVAppliance)
                            {
                                // 直接入力もしくはメーカーデータ以外から新規登録する場合
                                if (applianceInfo.IsDirectInput || !selectionMaker.IsMakerData)
                                {
                                    // ユーザーマスター
                                    findSpec.SetValue(ApplianceSpecItemKeys.ModelName1, registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelName1));
                                    findSpec.SetValue(ApplianceSpecItemKeys.ModelName2, registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelName2));
                                    findSpec.SetValue(ApplianceSpecItemKeys.ModelName3, registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelName3));
                                    findSpec.SetValue(ApplianceSpecItemKeys.ModelName4, registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelName4));
                                    findSpec.SetValue(ApplianceSpecItemKeys.ModelName5, registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelName5));
                                    // From here on the power and current values are read with
                                    // GetDecimalNValue and written with SetValue under the same
                                    // key, so each field keeps its key between the entered spec
                                    // and the copy.
                                    findSpec.SetValue(ApplianceSpecItemKeys.EqInputPw, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.EqInputPw));
                                    findSpec.SetValue(ApplianceSpecItemKeys.TotalMaxInputPw, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.TotalMaxInputPw));
                                    findSpec.SetValue(ApplianceSpecItemKeys.RatedCurrent, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.RatedCurrent));
                                    findSpec.SetValue(ApplianceSpecItemKeys.MaxRunningCurrent, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.MaxRunningCurrent));
                                    findSpec.SetValue(ApplianceSpecItemKeys.MaxCurrent, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.MaxCurrent));
                                    findSpec.SetValue(ApplianceSpecItemKeys.InrushCurrent, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.InrushCurrent));
                                    findSpec.SetValue(ApplianceSpecItemKeys.VoltageDropProportion, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.VoltageDropProportion));
                                    findSpec.SetValue(ApplianceSpecItemKeys.VMaxCurrent, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.VMaxCurrent));
                                    findSpec.SetValue(ApplianceSpecItemKeys.ReferCurrentV101, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.ReferCurrentV101));
                                    // The AC2200 keys repeat the power and current set of the keys
                                    // above; each is copied under its own key, one SetValue per
                                    // field.
                                    findSpec.SetValue(ApplianceSpecItemKeys.AC2200EqInputPw, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.AC2200EqInputPw));
                                    findSpec.SetValue(ApplianceSpecItemKeys.AC2200TotalMaxInputPw, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.AC2200TotalMaxInputPw));
                                    findSpec.SetValue(ApplianceSpecItemKeys.AC2200RatedCurrent, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.AC2200RatedCurrent));
                                    findSpec.SetValue(ApplianceSpecItemKeys.AC2200MaxRunningCurrent, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.AC2200MaxRunningCurrent));
                                    findSpec.SetValue(ApplianceSpecItemKeys.AC2200MaxCurrent, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.AC2200MaxCurrent));
                                    findSpec.SetValue(ApplianceSpecItemKeys.AC2200InrushCurrent, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.AC2200InrushCurrent));
                                }
                            }
                            else
                            {
                                // Non-V appliances take the entered ModelName1, output, power and
                                // reference current fields whether or not the entry was direct.
                                findSpec.SetValue(ApplianceSpecItemKeys.ModelName1, registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelName1));
                                findSpec.SetValue(ApplianceSpecItemKeys.Output, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.Output));
                                findSpec.SetValue(ApplianceSpecItemKeys.EqPwDetail, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.EqPwDetail));
                                findSpec.SetValue(ApplianceSpecItemKeys.InputPw, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.InputPw));
                                findSpec.SetValue(ApplianceSpecItemKeys.MaxInputPw, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.MaxInputPw));
                                findSpec.SetValue(ApplianceSpecItemKeys.VMaxCurrent, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.VMaxCurrent));
                                findSpec.SetValue(ApplianceSpecItemKeys.ReferCurrentV101, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.ReferCurrentV101));

                                // 直接入力判定
                                if (applianceInfo.IsDirectInput)
                                {
                                    // ユーザーマスター
                                    findSpec.SetValue(ApplianceSpecItemKeys.ModelName2, registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelName2));
                                    findSpec.SetValue(ApplianceSpecItemKeys.ModelName3, registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.ModelName3));
                                    // OutdoorModelName and the AC current fields are taken over
                                    // only for direct input; otherwise the copy keeps the
                                    // catalog's values for them.
                                    findSpec.SetValue(ApplianceSpecItemKeys.OutdoorModelName, registApplianceSpec.GetStringValue(ApplianceSpecItemKeys.OutdoorModelName));
                                    findSpec.SetValue(ApplianceSpecItemKeys.ACMaxCurrent, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.ACMaxCurrent));
                                    findSpec.SetValue(ApplianceSpecItemKeys.ReferCurrentC101, registApplianceSpec.GetDecimalNValue(ApplianceSpecItemKeys.ReferCurrentC101));
                                }
                            }
                        }
                    }
                }
            }

            // カタログとワークスペースに保存するアイテムがない場合は登録するスペックを追加
            if (!setApplianceSpecs.Any())
            {
                // Reached when no user catalog matched and no source specs could be copied; the
                // entered spec object itself is returned, not a copy.
                setApplianceSpecs.Add(registApplianceSpec);
            }
            return setApplianceSpecs;
        }

        /// <summary>
        /// ACパッケージのカタログ兼ワークスペースに登録する機器型式スペック群を返します
        /// </summary>
        /// <param name="eqData">機器データ</param>
        /// <param name="outdoorApplianceInfo">選択室外機器情報</param>
        /// <param name="indoorApplianceInfo">選択室内機器情報</param>
        /// <returns>アイテム</returns>
        public static IList<AcPackageSetData> GetAcPackageApplianceSpecs(EqData eqData, ApplianceInfo outdoorApplianceInfo, ApplianceInfo indoorApplianceInfo)
        {
            // Returns outdoor/indoor pairs, each with an indoor count; as in GetApplianceSpecs, a
            // matching user group gives entries from the entered data, a new group gives pairs
            // from the source catalog, and otherwise a single entered pair is returned, so the
            // list is never empty.
            var outdoorSelectionInfo = outdoorApplianceInfo.SelectionInfo;
            var indoorSelectionInfo = indoorApplianceInfo.SelectionInfo;
            var setDatas = new List<AcPackageSetData>();

            // userMasterのカタログを検索する
            var maker = eqData.MakerContainer.Items.FirstOrDefault(item => item.ViewOrder == UserMakerCatalogMakerViewOrder);
            if (maker != null)
            {
                // ユーザーマスターカタログの取得
                var userCatalogs = maker.Catalogs.Where(item => item.EqTypeName == outdoorSelectionInfo.CatalogEqTypeName);
                // User catalogs are chosen by the outdoor selection's type name only; the indoor
                // group is then looked for in the same entity as the outdoor group.
                foreach (var catalog in userCatalogs)
                {
                    var entity = maker.Entities.FirstOrDefault(item => item.Uid == catalog.EntityUid);
                    if (entity != null)
                    {
                        // 型式判定
                        var findOutdoorGroup = entity.ApplianceGroups.FirstOrDefault(item => item.GetCombineGroupName(" ").Trim() == outdoorSelectionInfo.Group.GetCombineGroupName(" ").Trim() && item.EqCategoryCode == outdoorSelectionInfo.Group.EqCategoryCode);
                        var findIndoorGroup = entity.ApplianceGroups.FirstOrDefault(item => item.GetCombineGroupName(" ").Trim() == indoorSelectionInfo.Group.GetCombineGroupName(" ").Trim() && item.EqCategoryCode == indoorSelectionInfo.Group.EqCategoryCode);
                        // Both groups must exist in the same entity; one pair built from the
                        // entered specs and the entered indoor count is added for each such
                        // catalog.
                        if (findOutdoorGroup != null && findIndoorGroup != null)
                        {
                            var setData = new AcPackageSetData(outdoorApplianceInfo.Spec, indoorApplianceInfo.Spec, indoorApplianceInfo.Count);
                            setDatas.Add(setData);
                        }
                    }
                }
            }
            // No user catalog holds both groups, so pairs are built from the source maker's set
            // combinations instead.
            if (!setDatas.Any())
            {
                // 新規登録
                var selectionMaker = eqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == outdoorSelectionInfo.MakerUid);
                // Maker and catalog both come from the outdoor selection; the indoor group has to
                // live in that same entity, found there by Key.
                if (selectionMaker != null)
                {
                    // 選択機器からユーザーマスター用の機器型式のみを抽出する
                    var catalog = selectionMaker.Catalogs.FirstOrDefault(item => item.Uid == outdoorSelectionInfo.Group.CatalogUid);
                    if (catalog != null && ApplianceContainer.IsMakerCatalogCanLoad(catalog))
                    {
                        // 室外機の登録するカタログエンティティ
                        var entity = selectionMaker.Entities.FirstOrDefault(item => item.Uid == catalog.EntityUid);
                        if (entity != null)
                        {
                            // 室外機グループ取得
                            var outdoorApplianceGroup = entity.ApplianceGroups.FirstOrDefault(item => item.Key == outdoorSelectionInfo.Group.Key);
                            // 室内機グループ取得
                            var indoorApplianceGroup = entity.ApplianceGroups.FirstOrDefault(item => item.Key == indoorSelectionInfo.Group.Key);
                            // The outdoor group only has to exist; the pairs themselves are driven
                            // from the indoor group's spec links.
                            if (outdoorApplianceGroup != null && indoorApplianceGroup != null)
                            {
                                // Each ApplianceSpecGroup whose GroupKey is the indoor group's key
                                // names, through SpecKey, the indoor specs to pair.
                                var applianceSpecGroups = entity.ApplianceSpecGroups.Where(item => item.GroupKey == indoorApplianceGroup.Key);

                                foreach (var applianceSpecGroup in applianceSpecGroups)
                                {
                                    // ApplianceSpecGroupに紐づいている室内機情報を取得する
                                    var indoorApplianceSpecs = entity.ApplianceSpecs.Where(item => item.Key == applianceSpecGroup.SpecKey);
                                    // Only the first AcSetCombination whose SpecKey equals the
                                    // indoor key is used; its SetSpecKey names the outdoor spec
                                    // and its Count becomes the pair's indoor count.
                                    foreach (var indoorApplianceSpec in indoorApplianceSpecs)
                                    {
                                        // AcSetCombinationから対になる室外機情報を抽出する
                                        var acSetCombination = entity.AcSetCombinations.FirstOrDefault(item => item.SpecKey == indoorApplianceSpec.Key);
                                        if (acSetCombination != null)
                                        {
                                            // 室外機情報を取得する
                                            var outdoorApplianceSpec = entity.ApplianceSpecs.FirstOrDefault(item => item.Key == acSetCombination.SetSpecKey && item.PowerSupplyFrequency == indoorApplianceSpec.PowerSupplyFrequency);
                                            // The outdoor spec must share the indoor spec's
                                            // frequency, so each frequency forms its own pair and
                                            // an indoor spec without an outdoor partner is
                                            // dropped. Example: indoor A at 50 and 60 with
                                            // combination A to O, where O exists only at 50, gives
                                            // the single pair O at 50 with A at 50.
                                            if (outdoorApplianceSpec != null)
                                            {
                                                // The constructor stores the DeepClone results, so
                                                // the overrides below edit the objects held by
                                                // setData, not the catalog's own specs.
                                                var setData = new AcPackageSetData(outdoorApplianceSpec, indoorApplianceSpec, acSetCombination.Count);
                                                // 形名
                                                if (setData.OutdoorSpec.Key == outdoorApplianceInfo.Spec.Key
                                                    && setData.OutdoorSpec.PowerSupplyFrequency == outdoorApplianceInfo.Spec.PowerSupplyFrequency)
                                                {
                                                    // Overrides apply only to the pair whose outdoor key
                                                    // and frequency equal the entered outdoor spec;
                                                    // every other pair keeps the catalog values.
                                                    var outdoorSpec = outdoorApplianceInfo.Spec;
                                                    // ユーザーマスター
                                                    setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.ModelName1, outdoorSpec.GetStringValue(ApplianceSpecItemKeys.ModelName1));
                                                    setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.Output, outdoorSpec.GetDecimalNValue(ApplianceSpecItemKeys.Output));
                                                    setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.EqPwDetail, outdoorSpec.GetDecimalNValue(ApplianceSpecItemKeys.EqPwDetail));
                                                    setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.InputPw, outdoorSpec.GetDecimalNValue(ApplianceSpecItemKeys.InputPw));
                                                    setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.MaxInputPw, outdoorSpec.GetDecimalNValue(ApplianceSpecItemKeys.MaxInputPw));
                                                    setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.VMaxCurrent, outdoorSpec.GetDecimalNValue(ApplianceSpecItemKeys.VMaxCurrent));
                                                    setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.ReferCurrentV101, outdoorSpec.GetDecimalNValue(ApplianceSpecItemKeys.ReferCurrentV101));
                                                    setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.DummyExclusion, outdoorSpec.GetStringValue(ApplianceSpecItemKeys.DummyExclusion));
                                                    // 直接入力判定
                                                    if (outdoorApplianceInfo.IsDirectInput)
                                                    {
                                                        // ユーザーマスター
                                                        setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.ModelName2, outdoorSpec.GetStringValue(ApplianceSpecItemKeys.ModelName2));
                                                        setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.ModelName3, outdoorSpec.GetStringValue(ApplianceSpecItemKeys.ModelName3));
                                                        // The extra outdoor model names and AC current
                                                        // fields are taken over only when the outdoor entry
                                                        // was direct input.
                                                        setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.OutdoorModelName, outdoorSpec.GetStringValue(ApplianceSpecItemKeys.OutdoorModelName));
                                                        setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.ACMaxCurrent, outdoorSpec.GetDecimalNValue(ApplianceSpecItemKeys.ACMaxCurrent));
                                                        setData.OutdoorSpec.SetValue(ApplianceSpecItemKeys.ReferCurrentC101, outdoorSpec.GetDecimalNValue(ApplianceSpecItemKeys.ReferCurrentC101));
                                                    }
                                                }
                                                // 形名
                                                if (setData.IndoorSpec.Key == indoorApplianceInfo.Spec.Key
                                                    && setData.IndoorSpec.PowerSupplyFrequency == indoorApplianceInfo.Spec.PowerSupplyFrequency)
                                                {
                                                    // For the pair whose indoor key and frequency match
                                                    // the entered indoor spec, ModelName1 and the count
                                                    // are replaced by the entered values; the extra
                                                    // model names depend on the outdoor entry's
                                                    // IsDirectInput flag.
                                                    var indoorSpec = indoorApplianceInfo.Spec;
                                                    // ユーザーマスター
                                                    setData.IndoorSpec.SetValue(ApplianceSpecItemKeys.ModelName1, indoorSpec.GetStringValue(ApplianceSpecItemKeys.ModelName1));
                                                    // 直接入力判定
                                                    if (outdoorApplianceInfo.IsDirectInput)
                                                    {
                                                        // ユーザーマスター
                                                        setData.IndoorSpec.SetValue(ApplianceSpecItemKeys.ModelName2, indoorSpec.GetStringValue(ApplianceSpecItemKeys.ModelName2));
                                                        setData.IndoorSpec.SetValue(ApplianceSpecItemKeys.ModelName3, indoorSpec.GetStringValue(ApplianceSpecItemKeys.ModelName3));
                                                    }
                                                    // 入力台数
                                                    setData.IndoorCount = indoorApplianceInfo.Count;
                                                }
                                                // Every pair found is added whether or not it was
                                                // overridden, so the result covers every combination
                                                // reachable from the indoor group.
                                                setDatas.Add(setData);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // カタログとワークスペースに保存するアイテムないの場合は登録するスペックを追加
            if (!setDatas.Any())
            {
                // Fallback pair from the entered specs and count, reached when neither the user
                // master nor the source catalog produced any pair.
                var setData = new AcPackageSetData(outdoorApplianceInfo.Spec, indoorApplianceInfo.Spec, indoorApplianceInfo.Count);
                setDatas.Add(setData);
            }
            return setDatas;
        }

        /// <summary>
        /// ユーザーマスター用セットデータ
        /// </summary>
        public class AcPackageSetData
        {
            // コンストラクタ
            public AcPackageSetData(ApplianceSpec outdoorSpec, ApplianceSpec indoorSpec, decimal? indoorCount)
            {
                // Both specs are stored as the results of DeepClone<ApplianceSpec> and their
                // setters are private, so the pair keeps its own spec objects; only IndoorCount
                // can be reassigned afterwards, as GetAcPackageApplianceSpecs does.
                OutdoorSpec = outdoorSpec.DeepClone<ApplianceSpec>();
                IndoorSpec = indoorSpec.DeepClone<ApplianceSpec>();
                IndoorCount = indoorCount;
            }

            /// <summary>
            /// 室外機スペック
            /// </summary>
            public ApplianceSpec OutdoorSpec { get; private set; }

            /// <summary>
            /// 室内機スペック
            /// </summary>
            public ApplianceSpec IndoorSpec { get; private set; }
            /// <summary>
            /// 入力台数
            /// </summary>
            public decimal? IndoorCount { get; set; }
        }

        /// <summary>
        /// オブジェクトをstringに変換
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>文字列</returns>
        public static string ConvertToString(object obj)
        {
            // A null value yields null rather than an empty string; any other value uses its own
            // ToString.
            if (obj == null)
            {
                return null;
            }

            return obj.ToString();
        }

        /// <summary>
        /// ユーザーマスターデータ作成
        /// </summary>
        /// <param name="makerUid">メーカーUID</param>
        /// <param name="userMakerTitle">メーカータイトル</param>
        /// <param name="userViewOrder">ユーザー機器情報カタログの表示順</param>
        /// <param name="container">メーカーコンテナー</param>
        /// <returns>ユーザーマスター</returns>
        public static ApplianceMaker CreateUserMaster(Guid makerUid, string userMakerTitle, int userViewOrder, ApplianceMakerContainer container)
        {
            // Builds a maker with empty entity and catalog lists; the lookups in this class find
            // it only when the caller passes UserMakerCatalogMakerViewOrder as the view order.
            // IsMakerData is set true, which GetApplianceSpecs reads when deciding whether
            // V-appliance values are taken over, and UpdateDate uses local time.
            var setting = new ApplianceMaker()
            {
                Uid = makerUid,
                Title = userMakerTitle,
                IsMakerData = true, // メーカーデータ
                ViewOrder = userViewOrder,
                UpdateDate = DateTime.Now,
                Entities = new DoRecordUidList<ApplianceMakerEntity>(),
                Catalogs = new DoRecordUidList<ApplianceMakerCatalog>(),
                Container = container,
            };
            return setting;
        }

        /// <summary>
        /// ユーザーマスターの機器図形データ作成
        /// </summary>
        /// <param name="eqData">機器マスターデータ</param>
        /// <param name="groupKey">機器型式キー</param>
        /// <param name="applianceFigureEntity">機器図形エンティティ</param>
        /// <param name="imageFileName">選択DXFファイル</param>
        /// <returns>ユーザー機器図形データ</returns>
        public static ApplianceFigure CreateUserFigure(EqData eqData, string groupKey,
            ApplianceFigureEntity applianceFigureEntity, string imageFileName)
        {
            // The figure directory comes from the maker container, and the DXF names are taken as
            // they stand from the given figure entity.
            var applianceFigure = new ApplianceFigure
            {
                Key = groupKey,
                FigureDirPath = eqData.MakerContainer.FigureDirPath,
                DxfFileNameV = applianceFigureEntity.DxfFileNameV,
                DxfFileNameAC = applianceFigureEntity.DxfFileNameAC,
                ImageFileName = imageFileName,
            };

            return applianceFigure;
        }

        /// <summary>
        /// ユーザーマスターの機器図形データ作成
        /// </summary>
        /// <param name="eqData">機器マスターデータ</param>
        /// <param name="groupKey">機器型式キー</param>
        /// <param name="selectionInfo">機器選択情報</param>
        /// <param name="imageFileName">選択DXFファイル</param>
        /// <returns>ユーザー機器図形データ</returns>
        public static ApplianceFigure CreateUserFigure(EqData eqData, string groupKey,
            ApplianceSelectionInfo selectionInfo, string imageFileName)
        {
            // Same as the other overload, but the DXF names are derived from the selection's DXF
            // paths through FileTools.GetFileName.
            var applianceFigure = new ApplianceFigure
            {
                Key = groupKey,
                FigureDirPath = eqData.MakerContainer.FigureDirPath,
                DxfFileNameV = FileTools.GetFileName(selectionInfo.DxfFilePathV),
                DxfFileNameAC = FileTools.GetFileName(selectionInfo.DxfFilePathAC),
                ImageFileName = imageFileName,
            };

            return applianceFigure;
        }
        #endregion
    }
}
