/*
 * Turns one parsed row of the fan ledger into an ApplianceInfo for a given VSystem and appends it
 * to the project's appliance container. The row arrives as a dictionary keyed by several column
 * enums. SetApplianceInfo first handles models in NoSelectModel by reusing a prebuilt
 * ApplianceInfo carried in the row. Otherwise it searches the fixed master maker's catalogs,
 * newest first, for a spec that matches the row's model, power frequency and voltage, and a group
 * that fits the row's supply/exhaust classification. It then takes the smallest spec that meets
 * the row's air volumes. When no catalog yields a spec, SetNoMakerApplianceInfo builds the group,
 * selection info and spec directly from the row's columns. Every non-null result is registered in
 * AppInfos before it is returned.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.DrawingObjects;
using Belnedex.EqDataModel;
using Belnedex.ExBook;
using Belnedex.Seacd.Import;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using static Belnedex.EqDataModel.EqDataConstants;
using static Belnedex.Seacd.Model.VSystem;

namespace Belnedex.Seacd.Import
{
    /// <summary>
    /// メルビムの換気機器リスト情報の読み込み処理クラスです。
    /// </summary>
    public partial class MelbimSummaryImport
    {

        #region Private Methods

        /// <summary>
        /// ファン台帳のデータ1行を、換気設備情報に格納する処理です。
        /// </summary>
        /// <param name="vImportData"></param>
        /// <returns></returns>
        private ApplianceInfo SetApplianceInfo(IDictionary<int, object> vImportData, VSystem vSystem)
        {
            // Returns the ApplianceInfo built for one row. It returns null when the model is in
            // NoSelectModel without prebuilt data, or when the master maker is missing. Every
            // other outcome ends in a catalog match or in SetNoMakerApplianceInfo. The row is
            // indexed by VApplianceColumns, VApplianceColumnsTem and VApplianceColumnsCheck
            // values, so each of those keys must exist in the same dictionary.
            var Number = ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumns.No]);                         // 機器番号
            var Mitsubishimodel = ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumns.ModelNameType]);     // 型式
            // A non-blank value in the template model column signals that the row carries
            // ready-made spec, info and selection objects in the template columns. Those objects
            // are read only in that case.
            var MitsubishiModelNumber = ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumnsTem.ModelNameType]); // 型式名（三菱水碍）

            // applianceSpecInput starts as an empty spec rather than null. It is replaced only
            // when the template model column is filled.
            ApplianceSpec applianceSpecInput = new();
            ApplianceInfo? selectedApplianceInfo = null;
            ApplianceSelectionInfo? selectedApplianceSelectionInfo = null;
            if (!string.IsNullOrWhiteSpace(MitsubishiModelNumber))
            {
                // These are direct casts, so whenever the template model column is filled, these
                // cells must hold objects of exactly these types or null.
                applianceSpecInput = (ApplianceSpec)vImportData[(int)VApplianceColumnsTem.ApplianceSpec];
                selectedApplianceInfo = (ApplianceInfo)vImportData[(int)VApplianceColumnsTem.ApplianceInfo];
                selectedApplianceSelectionInfo = (ApplianceSelectionInfo)vImportData[(int)VApplianceColumnsTem.ApplianceSelectionInfo];
            }
            // The classification cell already holds a VClassificationKeys value, not text. It
            // decides later which group categories count as a match.
            var vType = (VClassificationKeys)vImportData[(int)VApplianceColumns.Classification];
            // Models listed in NoSelectModel skip the catalog search entirely. Such a row is
            // accepted only if it brought a prebuilt selection; otherwise the method returns null
            // and adds nothing.
            if (NoSelectModel.Contains(Mitsubishimodel))
            {
                if (selectedApplianceSelectionInfo is not null)
                {
                    // The instance returned by the container replaces the argument, so the info
                    // points at the selection info the container actually holds.
                    selectedApplianceSelectionInfo = project.ApplianceContainer.AddSelectionInfo(selectedApplianceSelectionInfo);
                    selectedApplianceInfo.SelectionInfo = selectedApplianceSelectionInfo;
                    selectedApplianceInfo.VSystemUid = vSystem.Uid;
                    // Items the user entered in the row's spec are merged onto the prebuilt info's
                    // spec before the info is registered.
                    ApplianceSelectionLogic.UpdateUserInputSpecItems(selectedApplianceInfo.Spec, applianceSpecInput);
                    project.ApplianceContainer.AppInfos.Add(selectedApplianceInfo);
                    return selectedApplianceInfo;
                }
                return null;
            }
            var ApplianceNumber = ConvertUtilities.ToDecimal(vImportData[(int)VApplianceColumns.Quantity]);                     // 個数	
            var Voltage = ConvertUtilities.ToDecimal(vImportData[(int)VApplianceColumnsCheck.Voltage]);                         // 電源（V）
            // The maker is looked up by a fixed master uid. If master data lacks it, the row is
            // dropped with null instead of going to SetNoMakerApplianceInfo, which reads the same
            // maker.
            var Maker = MasterData.Current.EqData.MakerContainer.Items.TryItem(MasterMitsubishiUid);    // ※指定メーカーは三菱水碍なので存在チェックを行わない
            if (Maker is null)
            {
                // マスタが異常
                return null;
            }
            // メーカーカタログの中から、線図有の最新のものを取得する
            var orderMakerCatalog = Maker.Catalogs.Where(item => item.VApplianceExists).OrderByDescending(item => item.CreationDate);
            // Catalogs are tried newest first by CreationDate, and only those with
            // VApplianceExists are tried. The first catalog that yields a spec wins, and older
            // catalogs are not consulted after that.
            foreach (var makerCatalog in orderMakerCatalog)
            {
                // 線図が未登録の場合は未処理
                if (makerCatalog.Entity is not null)
                {
                    // 型式と適用の条件に一致する機器の抽出
                    var applianceSpecs = makerCatalog.Entity.ApplianceSpecs.Where(item => item.GetStringValue(ApplianceSpecItemKeys.ForeignModelNumber) == Mitsubishimodel
                                                                                            && ApplianceContainer.ContainsPowerSupply(item, project.BuildingInfo.PowerSupplyFrequency)
                                                                                            && item.GetDecimalNValue(ApplianceSpecItemKeys.RatedVoltage) == Voltage);
                    // The first query requires the model, the building's power frequency and the
                    // exact rated voltage to match. When nothing fits, the voltage condition is
                    // dropped. For example, a 200 V row whose model is listed only at 400 V still
                    // matches through the relaxed query. Both queries are deferred, so Any and the
                    // loops below re-run the filters.
                    if (applianceSpecs.Any() is false)
                    {
                        applianceSpecs = makerCatalog.Entity.ApplianceSpecs.Where(item => item.GetStringValue(ApplianceSpecItemKeys.ForeignModelNumber) == Mitsubishimodel
                                                                                        && ApplianceContainer.ContainsPowerSupply(item, project.BuildingInfo.PowerSupplyFrequency));
                    }
                    // When the model is absent from this catalog, control falls through to the
                    // next older catalog.
                    if (applianceSpecs.Any())
                    {
                        // 型式に該当するカタログが存在する場合
                        ApplianceGroup? selectApplianceGroup = null;
                        // スペックに紐づけられたグループの取得
                        foreach (var spec in applianceSpecs)
                        {
                            // スペックに紐づけられたスペックグループ取得
                            var applianceSpecGroups = makerCatalog.Entity.ApplianceSpecGroups.Where(item => item.SpecKey == spec.Key);
                            // For each candidate spec, its spec-group links are scanned for a
                            // group whose category fits the row's classification, and the first
                            // fit is taken.
                            ApplianceGroup? selectedApplianceGroup = null;

                            foreach (var specGroup in applianceSpecGroups)
                            {
                                // A spec may link to several groups. Each link's GroupKey is
                                // resolved to the group definition in the same catalog.
                                var applianceGroup = makerCatalog.Entity.ApplianceGroups.FirstOrDefault(item => item.Key == specGroup.GroupKey);
                                // グループの情報と換気機器情報のタイプ（給気・排気）が一致するか確認する
                                var validity = vType switch
                                {
                                    VClassificationKeys.給気 => ApplianceGroup.IsVSupplyType(applianceGroup.EqCategoryCode),
                                    VClassificationKeys.排気 => ApplianceGroup.IsVExhaustType(applianceGroup.EqCategoryCode),
                                    VClassificationKeys.同時給排 => ApplianceGroup.IsVSupplyAndExhaustType(applianceGroup.EqCategoryCode),
                                    _ => false,
                                };
                                // Classifications other than the three listed always give false.
                                // Such rows can find a group only through the supply-and-exhaust
                                // fan fallback below.
                                if (validity)
                                {
                                    selectedApplianceGroup = applianceGroup;
                                    break;
                                }
                            }
                            // 同時給排情報ではなく、グループに給排情報が存在しない場合は、給排ファンのグループの情報を取得
                            if (selectedApplianceGroup is null && vType is not VClassificationKeys.同時給排)
                            {
                                // This fallback runs only for rows that are not simultaneous
                                // supply-exhaust: if no group fits directly, a group whose
                                // category is a supply-and-exhaust fan is accepted instead.
                                foreach (var specGroup in applianceSpecGroups)
                                {
                                    var applianceGroup = makerCatalog.Entity.ApplianceGroups.FirstOrDefault(item => item.Key == specGroup.GroupKey);
                                    if (ApplianceGroup.IsSupplyAndExhaustFan(applianceGroup.EqCategoryCode))
                                    {
                                        selectedApplianceGroup = applianceGroup;
                                        break;
                                    }
                                }
                            }
                            if (selectedApplianceGroup is not null)
                            {
                                // A group counts only if it belongs to the catalog being scanned.
                                // Its CatalogUid is resolved among the maker's catalogs and
                                // compared with the current catalog's Uid. A group from another
                                // catalog sends the loop on to the next spec.
                                var catalogUid = Maker.Catalogs.TryItem(selectedApplianceGroup.CatalogUid);
                                if (catalogUid.Uid == makerCatalog.Uid)
                                {
                                    // 実在カタログの場合は処理しない
                                    if (ApplianceContainer.IsMakerCatalogCanLoad(makerCatalog) is false)
                                    {
                                        // If this catalog cannot be loaded, the spec loop ends
                                        // with no group chosen. This catalog then yields nothing,
                                        // and the outer loop tries the next older catalog.
                                        break;
                                    }
                                    selectApplianceGroup = selectedApplianceGroup;
                                    // The first spec whose group passes every check fixes the
                                    // group for this catalog, and the remaining specs are not
                                    // examined.
                                    break;
                                }
                            }
                        }
                        // 選択されたグループの情報と一致するスペック情報を探す
                        if (selectApplianceGroup is not null)
                        {
                            // Narrows the candidates to specs linked to the chosen group, so specs
                            // of other groups in the catalog no longer compete in the air-volume
                            // choice. The join reads the previous candidate set, which is captured
                            // when the query is built.
                            applianceSpecs = (from specGroup in
                                                           makerCatalog.Entity.ApplianceSpecGroups.Where(item => item.GroupKey == selectApplianceGroup.Key)
                                                       join applianceSpec in applianceSpecs on specGroup.SpecKey equals applianceSpec.Key
                                                       select applianceSpec);
                            // ファン風量
                            var supplyAirVolume = ConvertUtilities.ToDecimal(vImportData[(int)VApplianceColumns.FanSupplyAirVolume]);
                            var exhaustAirVolume = ConvertUtilities.ToDecimal(vImportData[(int)VApplianceColumns.FanExhaustAirVolume]);
                            ApplianceSpec selectedSpec = null;
                            // For supply equipment, the spec with the smallest rated supply volume
                            // that still meets the row's fan supply volume is taken. If none
                            // reaches it, the largest rating is taken. For example, a requirement
                            // of 500 with ratings of 400, 600 and 800 gives 600, and a requirement
                            // of 900 gives 800.
                            if (ApplianceGroup.IsVSupplyType(selectApplianceGroup.EqCategoryCode))
                            {
                                // 給気機器
                                selectedSpec = applianceSpecs.Where(item => item.GetDecimalNValue(ApplianceSpecItemKeys.RatedSupplyAirVolume) >= supplyAirVolume)
                                                                .OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.RatedSupplyAirVolume))
                                                                .FirstOrDefault();
                                if (selectedSpec is null)
                                {
                                    selectedSpec = applianceSpecs.OrderByDescending(item => item.GetDecimalNValue(ApplianceSpecItemKeys.RatedSupplyAirVolume))
                                                                .FirstOrDefault();
                                }
                            }
                            else if (ApplianceGroup.IsVExhaustType(selectApplianceGroup.EqCategoryCode))
                            {
                                // 排気機器
                                selectedSpec = applianceSpecs.Where(item => item.GetDecimalNValue(ApplianceSpecItemKeys.RatedExhaustAirVolume) >= exhaustAirVolume)
                                                        .OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.RatedExhaustAirVolume))
                                                        .FirstOrDefault();
                                // The exhaust fallback mirrors the supply case: when no rating
                                // reaches the row's exhaust volume, the spec with the largest
                                // exhaust rating is used.
                                if (selectedSpec is null)
                                {
                                    selectedSpec = applianceSpecs.OrderByDescending(item => item.GetDecimalNValue(ApplianceSpecItemKeys.RatedExhaustAirVolume))
                                                                .FirstOrDefault();
                                }
                            }
                            else if (ApplianceGroup.IsVSupplyAndExhaustType(selectApplianceGroup.EqCategoryCode))
                            {
                                // 同時給排形
                                selectedSpec = applianceSpecs.Where(item => item.GetDecimalNValue(ApplianceSpecItemKeys.RatedSupplyAirVolume) >= supplyAirVolume &&
                                                                            item.GetDecimalNValue(ApplianceSpecItemKeys.RatedExhaustAirVolume) >= exhaustAirVolume)
                                                        .OrderBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.RatedSupplyAirVolume))
                                                        .ThenBy(item => item.GetDecimalNValue(ApplianceSpecItemKeys.RatedExhaustAirVolume))
                                                        .FirstOrDefault();
                                // For simultaneous supply-exhaust, both ratings must meet the row,
                                // and ties are ordered by supply first, then exhaust. For example,
                                // a requirement of 300/300 with specs of 300/400 and 300/350 picks
                                // 300/350. If no spec meets both, the one with the largest supply,
                                // then the largest exhaust, is taken.
                                if (selectedSpec is null)
                                {
                                    selectedSpec = applianceSpecs.OrderByDescending(item => item.GetDecimalNValue(ApplianceSpecItemKeys.RatedSupplyAirVolume))
                                                            .ThenByDescending(item => item.GetDecimalNValue(ApplianceSpecItemKeys.RatedExhaustAirVolume))
                                                            .FirstOrDefault();
                                }
                            }
                            // A group whose category fits none of the three branches leaves
                            // selectedSpec null. Nothing is added, and the search continues with
                            // the next older catalog.
                            if (selectedSpec is not null)
                            {
                                // A new selection info is created from the catalog and the group
                                // key and then registered. The instance the container returns is
                                // the one stored in the ApplianceInfo.
                                var applianceSelectionInfo = ApplianceSelectionInfo.CreateItem(makerCatalog, selectApplianceGroup.Key);
                                applianceSelectionInfo = project.ApplianceContainer.AddSelectionInfo(applianceSelectionInfo);

                                // 換気機器情報（ApplianceInfo）の更新
                                Project.PauseRecord();
                                // The catalog spec is deep-cloned so that row values merged into
                                // the info never change the shared catalog entry. Project
                                // recording is paused only around the clone itself.
                                selectedSpec = selectedSpec.DeepClone<ApplianceSpec>();
                                Project.ResumeRecord();
                                var info = new ApplianceInfo
                                {
                                    SelectionInfo = applianceSelectionInfo,
                                    Spec = selectedSpec,
                                    Number = Number,
                                    Count = ApplianceNumber,
                                    VSystemUid = vSystem.Uid
                                };
                                // applianceSpecInput is null only when the template cell held
                                // null, and the merge is skipped in that case. The empty default
                                // spec is still passed through.
                                if (applianceSpecInput is not null)
                                {
                                    ApplianceSelectionLogic.UpdateUserInputSpecItems(info.Spec, applianceSpecInput);
                                }

                                project.ApplianceContainer.AppInfos.Add(info);
                                // 選定した情報を返して処理を抜ける様に修正
                                return info;
                            }
                        }
                    }
                }
            }
            // 該当する機器が見つからない場合は、機器名称等でファン情報を登録する
            return SetNoMakerApplianceInfo(vImportData, vSystem);
        }

        /// <summary>
        /// ファン台帳のデータ1行を、換気設備情報に格納する処理です。
        /// </summary>
        /// <param name="vImportData"></param>
        /// <returns></returns>
        private ApplianceInfo SetNoMakerApplianceInfo(IDictionary<int, object> vImportData, VSystem vSystem)
        {
            // Builds an ApplianceInfo purely from row values, for rows whose model matched no
            // catalog spec. It reads group names, category code, indoor location type, drawing
            // file names, figure image and ratings from the VApplianceColumnsOther,
            // VApplianceColumnsCheck and VApplianceColumns indices, so all of them must be present
            // in the dictionary.
            var No = ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumns.No]);                           // 機器番号
            // The same model column value serves both as the spec key and as the
            // ForeignModelNumber item below.
            var MitsubishiModelNumber = ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumns.ModelNameType]);    // 機器名称、型式（名称メーカー）

            var ApplianceNumber = ConvertUtilities.ToDecimal(vImportData[(int)VApplianceColumns.Quantity]);        // 個数

            // A fresh group with a new Guid key is made for every row, so two rows with identical
            // names still produce distinct groups. EqCategoryCode and AcIndoorLocationType are
            // cast directly from the cells, so the cells must hold those enum values.
            var applianceGroup = new ApplianceGroup
            {
                Key = Guid.NewGuid().ToString(),
                GroupName1 = ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumnsOther.GroupName1]),
                GroupName2 = ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumnsOther.GroupName2]),
                GroupName3 = ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumnsOther.GroupName3]),
                EqCategoryCode = (EqDataConstants.EqCategoryCodes)vImportData[(int)VApplianceColumnsOther.EqCategoryCode],
                AcIndoorLocationType = (EqDataConstants.AcIndoorLocationTypes)vImportData[(int)VApplianceColumnsOther.AcIndoorLocationType],
                MelbimAcIndoorType = ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumnsOther.MelbimAcIndoorType]),
                MelbimVType = ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumnsOther.MelbimVType]),
            };

            //メーカー、補用線図の設定
            var makerMitsubishi = MasterData.Current.EqData.MakerContainer.Items.TryItem(MasterMitsubishiUid);

            // The selection info names the fixed master maker but fills catalog type, name and
            // issue date with "－", because no catalog was chosen. The DXF paths join the maker's
            // FigureDirPath with file names from the row, while the figure image is loaded from
            // the equipment data's FigureDirPath.
            var selectionInfo = new ApplianceSelectionInfo
            {
                // カタログ（三菱水碍工業（株））
                MakerUid = makerMitsubishi.Uid,
                MakerTitle = makerMitsubishi.Title,
                CatalogEqTypeKey = "－",
                CatalogEqTypeName = "－",
                CatalogIssuedDate = "－",
                //補用線図の設定
                DxfFilePathV = Path.Combine(makerMitsubishi.FigureDirPath, ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumnsOther.DxfFilePathV])),    // 線図情報（通風線図(機械線図)）
                DxfFilePathAC = Path.Combine(makerMitsubishi.FigureDirPath, ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumnsOther.DxfFilePathAc])),   // 線図情報（空調線図(電気線図)）
                FigureImage = GetFigureBitmap(MasterData.Current.EqData.FigureDirPath, ConvertUtilities.ConvertToString(vImportData[(int)VApplianceColumnsOther.FigureImage])), //線図画像を明示的に指定する
                Group = applianceGroup,
            };

            // As in the catalog path, the instance returned by AddSelectionInfo is the one kept.
            selectionInfo = project.ApplianceContainer.AddSelectionInfo(selectionInfo);

            // 換気機器情報（ApplianceInfo）の更新
            var selectedSpec = new ApplianceSpec()
            {
                Key = MitsubishiModelNumber  // 型式名を登録
            };
            // Each SpecSetValueEx call stores one row cell under a spec item key. The frequency
            // key, by contrast, is set directly from the building setting.
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.ProductCode, vImportData[(int)VApplianceColumns.FanforeignModelNumber]);                      // 機種名
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.OriginalModelCode, vImportData[(int)VApplianceColumns.MitsubishiModel]);                     // 型式コード(三菱水碍工業）
            // Any building frequency other than 50 Hz is recorded as the 60 Hz key.
            selectedSpec.PowerSupplyFrequencyKey = (project.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value50Hz) ? PowerSupplyFrequencyKeys.Value50Hz.DisplayName() : PowerSupplyFrequencyKeys.Value60Hz.DisplayName();           // 電源周波数 50Hz /60Hz
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.ForeignModelNumber, MitsubishiModelNumber);                                                   // 型式名入力（三菱水碍）
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.ApplicableMotorCapacity, vImportData[(int)VApplianceColumnsOther.ApplicableMotorCapacity]);   // 適用電動機出力Kw
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.PowerSupplyPhase, vImportData[(int)VApplianceColumnsCheck.Phase]);
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.RatedVoltage, vImportData[(int)VApplianceColumnsCheck.Voltage]);                              // 電源（V）
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.RatedPowerConsumption, vImportData[(int)VApplianceColumnsOther.RatedPowerConsumption]);       // 基準消費電力（W)）


            // The supply and exhaust blocks are independent. A system that is both supply and
            // exhaust receives both sets of volume, static pressure and power values, and a system
            // that is neither receives none of them.
            if (vSystem.IsSupply)
            {
                // 給気関連の機器である場合
                SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.RatedSupplyAirVolume, vImportData[(int)VApplianceColumns.FanSupplyAirVolume]);               // ファン単体時風量（m^3/h）
                SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SupplyFanStaticPressure, vImportData[(int)VApplianceColumns.FanSupplyStaticPressure]);       // 給気静圧（Pa）
                SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SupplyFanOrganizationPower, vImportData[(int)VApplianceColumns.FanSupplyOrganizationPower]); // 給気組込形消費電力 (W)
            }

            if (vSystem.IsExhaust)
            {
                // 排気関連の機器である場合
                SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.RatedExhaustAirVolume, vImportData[(int)VApplianceColumns.FanExhaustAirVolume]);             // ファン単体時風量（m^3/h）
                SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.ExhaustFanStaticPressure, vImportData[(int)VApplianceColumns.FanExhaustStaticPressure]);     // 排気静圧（Pa）
                SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.ExhaustFanOrganizationPower, vImportData[(int)VApplianceColumns.FanExhaustOrganizationPower]); // 排気組込形消費電力 (W)
            }

            // The items from here on are written whatever the supply or exhaust role: silencer
            // data, noise levels, mechanical data and certification fields.
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.RightAndLeftDegree, vImportData[(int)VApplianceColumns.RightAndLeftDegree]);                            // 左右両用切替度数
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerFormAuxiliaryUnitType, vImportData[(int)VApplianceColumns.SilencerFormAuxiliaryUnitType]);      // 消音室 形式
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerFormAuxiliaryUnitKind, vImportData[(int)VApplianceColumns.SilencerFormAuxiliaryUnitCategory]);  // 消音室 種類

            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerR15, vImportData[(int)VApplianceColumns.SilencerR15]);                                     // 消音室  減音量31.5Hz（dB）
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerR25, vImportData[(int)VApplianceColumns.SilencerR25]);                                     // 消音室  減音量63Hz（dB）
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerR35, vImportData[(int)VApplianceColumns.SilencerR35]);                                     // 消音室  減音量125Hz（dB）
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerR45, vImportData[(int)VApplianceColumns.SilencerR45]);                                     // 消音室  減音量250Hz（dB）
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerR55, vImportData[(int)VApplianceColumns.SilencerR55]);                                     // 消音室  減音量500Hz（dB）
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerR65, vImportData[(int)VApplianceColumns.SilencerR65]);                                     // 消音室  減音量1kHz（dB）
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerR75, vImportData[(int)VApplianceColumns.SilencerR75]);                                     // 消音室  減音量2kHz（dB）
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerR85, vImportData[(int)VApplianceColumns.SilencerR85]);                                     // 消音室  減音量4kHz（dB）
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerPressureLoss, vImportData[(int)VApplianceColumns.SilencerPressureLoss]);
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SilencerWeight, vImportData[(int)VApplianceColumns.SilencerWeight]);

            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.MeasuredSoundPressureLevel50Hz, vImportData[(int)VApplianceColumns.MeasuredSoundPressureLevel50Hz]);    // 測定騒音50Hz
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.MeasuredSoundPressureLevel60Hz, vImportData[(int)VApplianceColumns.MeasuredSoundPressureLevel60Hz]);    // 測定騒音60Hz
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.ShaftDiameter, vImportData[(int)VApplianceColumns.ShaftDiameter]);                                      // 軸径

            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.ReversibleCapacityMin, vImportData[(int)VApplianceColumns.ReversibleCapacityMin]);                      // 可逆配線時の最小受電容量kVA
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.MotorOutput, vImportData[(int)VApplianceColumns.MotorOutput]);                                          // モータ出力
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.TypeSpecificationDesignation, vImportData[(int)VApplianceColumns.TypeSpecificationDesignation]);        // 型式指定番号
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.EstimateNumber, vImportData[(int)VApplianceColumns.EstimateNumber]);                                    // 認定評価番号
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.NonflammableGradeCode, vImportData[(int)VApplianceColumns.NonflammableGradeCode]);                      // 不燃材料の区分
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.FanWeight, vImportData[(int)VApplianceColumns.FanWeight]);                                              // ファン重量
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.VibrationHeight, vImportData[(int)VApplianceColumns.VibrationHeight]);                                  // 防振架台高さ
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.MaxOperationQuantity, vImportData[(int)VApplianceColumns.MaxOperationQuantity]);                        // 変風量時最大風量m3/hr
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.MinOperationQuantity, vImportData[(int)VApplianceColumns.MinOperationQuantity]);                        // 変風量時最小風量m3/hr
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.SupplyFanRotationSpeed, vImportData[(int)VApplianceColumns.SupplyFanRotationSpeed]);
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.ExhaustFanRotationSpeed, vImportData[(int)VApplianceColumns.ExhaustFanRotationSpeed]);
            SpecSetValueEx(selectedSpec, ApplianceSpecItemKeys.Remarks, vImportData[(int)VApplianceColumns.Remarks]);

            // The info links the registered selection info and the row-built spec to the VSystem
            // through its Uid, with the row quantity as its count.
            var info = new ApplianceInfo
            {
                SelectionInfo = selectionInfo,
                Count = ApplianceNumber,
                Spec = selectedSpec,
                Number = No,
                VSystemUid = vSystem.Uid,
            };
            // As in the catalog path, the new info is appended to AppInfos before it is returned,
            // so the caller does not add it again.
            project.ApplianceContainer.AppInfos.Add(info);
            return info;
        }
        #endregion Private Methods
    }
}
