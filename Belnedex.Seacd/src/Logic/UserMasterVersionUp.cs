/*
 * Upgrades the user master stored in UserMaster_info.json to the current format and merges it into
 * the loaded equipment data. Convert deserializes the file, runs in list order every registered
 * converter whose version is newer than the stored format version, stamps the write version and
 * writes the file back through UserEqTools.OutputJson, then wires up figures and replaces the
 * earlier user maker in eqData's maker container. The converters rewrite category codes, spec
 * values and spec-group links in place on the deserialized maker.
 */
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using static Belnedex.EqDataModel.ApplianceMaker;
using static Belnedex.EqDataModel.EqDataConstants;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// ユーザーマスターのバージョン管理
    /// </summary>
   public  static class UserMasterVersionUp
    {
        /// <summary>
        /// 変換テーブルのデータを保持するための内部クラス
        /// </summary>
        private class Converter
        {
            /// <summary>
            /// Pairs a target version with the step that upgrades a maker to it; Convert calls
            /// Execute with a null check, so a converter without a step only raises the version.
            /// </summary>
            public Converter(Version checkVersion, Action<ApplianceMaker> execute)
            {
                CheckVersion = checkVersion;
                Execute = execute;
            }

            /// <summary>
            /// 変換処理を実行するかどうかを判定する際に使用するバージョン番号
            /// </summary>
            public Version CheckVersion { get; }

            /// <summary>
            /// 変換処理
            /// </summary>
            public Action<ApplianceMaker> Execute { get; }
        }

        /// <summary>
        /// バージョンアップを行う必要のある<br />
        /// バージョン番号と変換処理を行うメソッドのデリゲートを保持している
        /// </summary>
        private static readonly List<Converter> Converters = new List<Converter>
        {
            new Converter(ApplianceMaker.UserMasterVersion1_0_1_0, Convert_First_To_1_0_1_0),
            new Converter(ApplianceMaker.UserMasterVersion2_0_520_0, Convert_1_0_1_0_To_2_0_520_0),
        };

        /// <summary>
        /// ユーザーマスターバージョンの確認
        /// </summary>
        /// <param name="eqData">機器表</param>
        /// <returns>バージョンアップした場合はtrue</returns>
        public static bool Convert(EqData eqData)
        {
            // Set to true only when at least one converter ran; a missing file leaves eqData
            // untouched and returns false.
            bool isSave = false;
            var infoPath = Path.Combine(Root.Current.UserEqDataDirPath, "UserMaster_info.json");

            if (File.Exists(infoPath))
            {
                var json = File.ReadAllText(infoPath, Encoding.UTF8);
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    try
                    {
                        var serializer = new DataContractJsonSerializer(typeof(ApplianceMaker));
                        var rereadMaker = (ApplianceMaker)serializer.ReadObject(ms);
                        foreach (var converter in Converters)
                        {
                            if (rereadMaker.FormatVersion == null || rereadMaker.FormatVersion < converter.CheckVersion)
                            {
                                converter.Execute?.Invoke(rereadMaker);
                                rereadMaker.FormatVersion = converter.CheckVersion;
                                isSave = true;
                            }
                        }

                        // The write version replaces whatever the converters set even when none
                        // ran, and the JSON is then written back whether or not anything changed.
                        rereadMaker.FormatVersion = ApplianceMaker.UserMasterWriteVersion; //バージョンコンバート後はwrite用のバージョンにする
                        // ここで UserMaster を作って、保存する必要がある。
                        UserEqTools.OutputJson(rereadMaker);

                        foreach (var entity in rereadMaker.Entities)
                        {
                            foreach (var applianceFigure in entity.ApplianceFigures)
                            {
                                // Each figure is pointed at the maker container's figure
                                // directory, and its DXF names are copied from the first figure
                                // entity with the same image file name; a figure with no match
                                // keeps its own DXF names.
                                applianceFigure.FigureDirPath = eqData.MakerContainer.FigureDirPath;
                                var entityFigure = eqData.FigureEntityContainer.Items.FirstOrDefault((item) => item.ImageFileName == applianceFigure.ImageFileName);
                                if (entityFigure != null)
                                {
                                    applianceFigure.DxfFileNameV = entityFigure.DxfFileNameV;
                                    applianceFigure.DxfFileNameAC = entityFigure.DxfFileNameAC;
                                }
                            }
                        }

                        // 今までのVerは前のメーカー削除
                        var removeMaker = eqData.MakerContainer.Items.Where(item => item.ViewOrder == 10000).ToList();
                        // Every existing maker with ViewOrder 10000 is removed before the reread
                        // maker is added; ToList copied them first so that removal does not change
                        // the collection being enumerated.
                        foreach (var item in removeMaker)
                        {
                            eqData.MakerContainer.Items.Remove(item);
                        }

                        eqData.MakerContainer.Items.Add(rereadMaker);
                        // The Container and catalog Maker back-references are set only after the
                        // add, tying the deserialized objects into eqData's object graph.
                        rereadMaker.Container = eqData.MakerContainer;
                        foreach (var entity in rereadMaker.Catalogs)
                        {
                            entity.Maker = rereadMaker;
                        }
                    }
                    catch
                    {
                        // The bare rethrow keeps the original stack trace, so read, parse and
                        // conversion errors reach the caller unchanged.
                        throw;
                    }
                }
            }

            return isSave;
        }

        /// <summary>
        /// 変換処理
        /// </summary>
        /// <param name="maker">メーカー</param>
        private static void Convert_First_To_1_0_1_0(ApplianceMaker maker)
        {
            // For every appliance group, EqCategoryCode is derived from CategoryCode and the
            // indoor location type, and a location type of None is then filled in from that code.
            foreach (var entity in maker.Entities)
            {
                foreach (var applianceGroup in entity.ApplianceGroups)
                {
                    applianceGroup.EqCategoryCode = ApplianceGroup.GetEqCategoryCodes(applianceGroup.CategoryCode, applianceGroup.AcIndoorLocationType);
                    if (applianceGroup.AcIndoorLocationType == AcIndoorLocationTypes.None)
                    {
                        applianceGroup.AcIndoorLocationType = ProjectFileVersionUp.GetAcIndoorLocationType(applianceGroup.EqCategoryCode);
                    }

                    if (ApplianceGroup.IsVAppliance(applianceGroup.EqCategoryCode))
                    { // 一旦、EqCategoryCode参照前に仕込む(常設排気の種類を吸排で使えるようにしちゃう)
                        // Joins this group's spec-group links to the entity's specs to get the
                        // specs belonging to the group; the query is lazy and is evaluated when
                        // the loop enumerates it.
                        var filteredSpecGroups = from applianceSpecGroup in entity.ApplianceSpecGroups
                                                 where applianceSpecGroup.GroupKey == applianceGroup.Key
                                                 join applianceSpec in entity.ApplianceSpecs on applianceSpecGroup.SpecKey equals applianceSpec.Key
                                                 select applianceSpec;

                        foreach (var filteredSpecGroup in filteredSpecGroups)
                        {
                            // For ventilation types other than exhaust, an UpperDb value is copied
                            // into an empty HighDb before supply types have LowerDb and UpperDb
                            // cleared, so the value survives that clearing.
                            if (!ApplianceGroup.IsVExhaustType(applianceGroup.EqCategoryCode))
                            {
                                if (filteredSpecGroup.IsValueExist(ApplianceSpecItemKeys.UpperDb)
                                    && !filteredSpecGroup.IsValueExist(ApplianceSpecItemKeys.HighDb))
                                {
                                    filteredSpecGroup.SetValue(ApplianceSpecItemKeys.HighDb, filteredSpecGroup.GetStringValue(ApplianceSpecItemKeys.UpperDb));
                                }

                                if (ApplianceGroup.IsVSupplyType(applianceGroup.EqCategoryCode))
                                {
                                    filteredSpecGroup.SetValue(ApplianceSpecItemKeys.LowerDb, null);
                                    filteredSpecGroup.SetValue(ApplianceSpecItemKeys.UpperDb, null);
                                }
                            }

                            // The same copy-if-empty rule moves HumidificationUpperRh into
                            // HumidificationHighRh for every ventilation category, exhaust
                            // included, and leaves the source value in place.
                            if (filteredSpecGroup.IsValueExist(ApplianceSpecItemKeys.HumidificationUpperRh)
                                && !filteredSpecGroup.IsValueExist(ApplianceSpecItemKeys.HumidificationHighRh))
                            {
                                filteredSpecGroup.SetValue(ApplianceSpecItemKeys.HumidificationHighRh, filteredSpecGroup.GetStringValue(ApplianceSpecItemKeys.HumidificationUpperRh));
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 変換処理
        /// </summary>
        /// <param name="maker">メーカー</param>
        private static void Convert_1_0_1_0_To_2_0_520_0(ApplianceMaker maker)
        {
            // A group whose EqCategoryCode is Invalid gets a CategoryCode from the VAcType of the
            // first catalog for its entity, and its EqCategoryCode is then recomputed; a group
            // with no catalog is recomputed from its existing CategoryCode.
            foreach (var entity in maker.Entities)
            {
                foreach (var applianceGroup in entity.ApplianceGroups)
                {
                    if (applianceGroup.EqCategoryCode == EqCategoryCodes.Invalid)
                    {
                        var catalog = maker.Catalogs.FirstOrDefault((item) => item.EntityUid  == entity.Uid);
                        if (catalog != null)
                        {
                            switch (catalog.VAcType)
                            {
                                case VAcTypes.ACUnit:
                                    applianceGroup.CategoryCode = ApplianceCategoryCodes.RoomAirConditioner; // 4000;
                                    break;

                                case VAcTypes.HAUnit:
                                    // An outdoor group becomes double-flow when the entity has any
                                    // AcSetCombinations and single-flow otherwise; because the
                                    // indoor check runs second, a group listed as both outdoor and
                                    // indoor ends up MultiIndoor, and a group listed as neither
                                    // keeps its previous CategoryCode.
                                    if (entity.AcGroupCombinations.Any(item => item.OutdoorGroupKey == applianceGroup.Key))
                                    {
                                        applianceGroup.CategoryCode = entity.AcSetCombinations.Any() ? ApplianceCategoryCodes.DoubleFlowMultiOutdoor : ApplianceCategoryCodes.SingleFlowMultiOutdoor; // 1000 : 1010;
                                    }

                                    if (entity.AcGroupCombinations.Any(item => item.IndoorGroupKey == applianceGroup.Key))
                                    {
                                        applianceGroup.CategoryCode = ApplianceCategoryCodes.MultiIndoor; // 1100;
                                    }

                                    break;
                            }
                        }
                        
                        applianceGroup.EqCategoryCode = ApplianceGroup.GetEqCategoryCodes(applianceGroup.CategoryCode, applianceGroup.AcIndoorLocationType);
                    }

                    if (ApplianceGroup.IsAcIndoorAppliance(applianceGroup.EqCategoryCode))
                    {
                        // Finds the first outdoor group paired with this indoor group by joining
                        // its combinations to the entity's groups on key; only indoor groups
                        // linked to a package-type outdoor group are reworked.
                        var connectedOutdoorGroup = entity.AcGroupCombinations
                            .Where(item => item.IndoorGroupKey == applianceGroup.Key)
                            .Join(entity.ApplianceGroups, acGroupCombination => acGroupCombination.OutdoorGroupKey, outdoorGroup => outdoorGroup.Key, (acGroupCombination, outdoorGroup) => outdoorGroup)
                            .FirstOrDefault();
                        if (connectedOutdoorGroup != null && ApplianceGroup.IsPackageType(connectedOutdoorGroup.EqCategoryCode))
                        {
                            var testSpecGroups = entity.ApplianceSpecGroups.Where(item => item.GroupKey == applianceGroup.Key);
                            if (testSpecGroups.Any())
                            {
                                // ToList takes a snapshot of the links because entries are removed
                                // from ApplianceSpecGroups inside the loop, and enumerating the
                                // lazy Where while removing would fail.
                                foreach (var testSpecGroup in testSpecGroups.ToList())
                                {
                                    var acSetCombination = entity.AcSetCombinations.FirstOrDefault(item => item.SetSpecKey == testSpecGroup.SpecKey);
                                    if (acSetCombination != null)
                                    {
                                        // A link whose spec is the set spec of an AcSetCombination
                                        // is dropped and replaced by two links, the set spec to
                                        // the outdoor group and the individual spec to this indoor
                                        // group; when either spec is missing from ApplianceSpecs,
                                        // the old link is removed with no replacement.
                                        entity.ApplianceSpecGroups.Remove(testSpecGroup);
                                        if (entity.ApplianceSpecs.Any(item => item.Key == acSetCombination.SetSpecKey)
                                            && entity.ApplianceSpecs.Any(item => item.Key == acSetCombination.SpecKey))
                                        {
                                            var newSpecGroupData1 = new ApplianceSpecGroup()
                                            {
                                                SpecKey = acSetCombination.SetSpecKey,
                                                GroupKey = connectedOutdoorGroup.Key
                                            };

                                            var newSpecGroupData2 = new ApplianceSpecGroup()
                                            {
                                                SpecKey = acSetCombination.SpecKey,
                                                GroupKey = applianceGroup.Key
                                            };

                                            entity.ApplianceSpecGroups.Add(newSpecGroupData1);
                                            entity.ApplianceSpecGroups.Add(newSpecGroupData2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
