/*
 * Builds appliance records for air-conditioning units from one int-keyed import dictionary, then
 * reconciles them with appliances already registered in the project. GetNoMakerDataApplianceInfo
 * reads the import values, looks up the maker and the outdoor or indoor catalog info by converted
 * model name, and fills a new ApplianceSpec through SpecSetValueEx. It then registers the
 * selection info and appliance info in the project and stores the spec back under key 308.
 * SetSpecUpdate reads that key, so it must run afterwards on the same dictionary. It finds the
 * matching registered appliance, sets its count and spec, and then fills only still-empty items:
 * first from the previous spec, then from the import values. The remaining helpers convert values,
 * treating blank text as null and unparsable GUIDs as Guid.Empty.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
namespace Belnedex.Seacd.Import
{
    public partial class MelbimSummaryImport
    {
        #region noMakerImport

        /// <summary>NoMaker用データで機器情報取得</summary>
        private ApplianceInfo GetNoMakerDataApplianceInfo(IDictionary<int, object> acImportData) 
        {      
            // The value under key 5 later becomes spec.Key and the type name. The classification
            // cast unboxes key 301 directly, so a null there or a value of another type throws
            // here.
            string num = ConvertUtilities.ConvertToString(acImportData[0]);  
            string name = ConvertUtilities.ConvertToString(acImportData[5]);
            string specName = ConvertUtilities.ConvertToString(acImportData[10]);
            var classification = (AcClassificationKeys)acImportData[301];

            // メーカー情報取得
            ApplianceMaker maker =  MasterData.Current.EqData.MakerContainer.Items.TryItem(MasterMitsubishiUid);
            // Returning here happens before anything is added to the project, so the caller gets
            // null and both containers stay unchanged.
            if (maker == null)
            {
                return null;
            }

            // 機器選定情報
            var selectionInfo = new ApplianceSelectionInfo();
            selectionInfo.MakerUid = maker.Uid;
            selectionInfo.MakerTitle = maker.Title;

            // 機器用途
            ApplianceGroup group = new ApplianceGroup();
            // Every call gets a fresh GUID key, so two rows with the same model name still produce
            // separate groups.
            group.Key = Guid.NewGuid().ToString();

            // 機器仕様
            var spec = new ApplianceSpec();
            string convGpName1 = ConvertUtilities.ConvertToString(acImportData[204]);
            // The value under key 204 is normalized by GetConvName only for the AcOutdoorInfoList
            // lookup. The raw value is what becomes GroupName1 and the model name for outdoor
            // units below.
            string targetKey = GetConvName(convGpName1);
            
            // 接続検索
            if (AcOutdoorInfoList.ContainsKey(targetKey))
            {
                var info = AcOutdoorInfoList[targetKey];
                // Column 2 of the outdoor info must equal a catalog EqTypeKey of an electric (電動)
                // catalog. If none matches, detail is null, CatalogEqTypeKey becomes null and the
                // displayed name falls back to "－".
                var detail = maker.Catalogs.FirstOrDefault(item => item.EqTypeKey == ConvertUtilities.ConvertToString(info[2]) && item.VAcType == EqDataConstants.VAcTypes.電動);
                selectionInfo.CatalogEqTypeKey = detail?.EqTypeKey;
                selectionInfo.CatalogEqTypeName = detail?.EqTypeName ?? "－";
                selectionInfo.CatalogIssuedDate = "－";
                // The outdoor lookup runs for both classifications, so an indoor row can still
                // take catalog fields from it. Only outdoor rows take the category code, DXF path
                // and figure from this info.
                if (classification == AcClassificationKeys.室外機)
                {
                    group.EqCategoryCode = (EqDataConstants.EqCategoryCodes)info[3];
                    selectionInfo.DxfFilePathAC = System.IO.Path.Combine(maker.FigureDirPath, ConvertUtilities.ConvertToString(info[0]));
                    // The image is resolved against the master figure directory, while the DXF
                    // path uses the maker's. GetFigureBitmap yields null when the file is absent.
                    selectionInfo.FigureImage = GetFigureBitmap(MasterData.Current.EqData.FigureDirPath, ConvertUtilities.ConvertToString(info[1]));
                }
            }

            // 室外機の場合
            if (classification == AcClassificationKeys.室外機)
            {
                var type = (AcTypeKeys)acImportData[300];
                // Outdoor units store the raw key 204 value as the model name and use linkage
                // value 1. Indoor units use key 4 and linkage value 2.
                group.GroupName1 = convGpName1;
                SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_モデル名, convGpName1);
                SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_定格能力, acImportData[15]);
                SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_室内機_室外機区分, "室外機");
                SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_室内機_室内外連動, 1);
            }
            // 室内機の場合
            else
            {
                // Key 4 serves both as the indoor group name and, after GetConvName, as the lookup
                // key into AcIndoorInfoList.
                string convGpName2 = ConvertUtilities.ConvertToString(acImportData[4]);
                group.GroupName1 = convGpName2;
                SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_モデル名,acImportData[4]);
                SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_室内機_室外機区分, "室内機");
                SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_室内機_室内外連動, 2);
                
                // 室内機で機種情報検索
                var targetKeyIndoor = GetConvName(convGpName2);
                // 接続検索
                if (AcIndoorInfoList.ContainsKey(targetKeyIndoor))
                {
                    // The indoor info supplies the DXF file, image file, indoor type, category
                    // code and location type, in that column order. With no match, all five stay
                    // unset on the group and selection info.
                    var info = AcIndoorInfoList[targetKeyIndoor];
                    selectionInfo.DxfFilePathAC = System.IO.Path.Combine(maker.FigureDirPath, ConvertUtilities.ConvertToString(info[0]));
                    selectionInfo.FigureImage = GetFigureBitmap(MasterData.Current.EqData.FigureDirPath, ConvertUtilities.ConvertToString(info[1]));
                    group.MelbimAcIndoorType = ConvertUtilities.ConvertToString(info[2]);
                    group.EqCategoryCode = (EqDataConstants.EqCategoryCodes)info[3];
                    group.AcIndoorLocationType = (EqDataConstants.AcIndoorLocationTypes)info[4];
                }

            }

            selectionInfo.Group = group;
            // The instance returned by the container replaces the local one, and only that
            // returned object is referenced by the appliance info built below.
            selectionInfo = project.ApplianceContainer.AddSelectionInfo(selectionInfo);

            spec.Key = name;
            // Only a 50Hz building setting gives the 50Hz display name; every other setting falls
            // through to 60Hz.
            spec.PowerSupplyFrequencyKey = project.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value50Hz ? PowerSupplyFrequencyKeys.Value50Hz.DisplayName(): PowerSupplyFrequencyKeys.Value60Hz.DisplayName();
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_型名, name);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_機種名, specName);
            // These items are written for both classifications. Because each goes through
            // SpecSetValueEx, a blank import value stores null instead of text.
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_冷房能力定格_kW, acImportData[20]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_暖房能力定格_kW, acImportData[21]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.共通_冷房電力定格_W, acImportData[30]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_冷房消費電流, acImportData[31]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_暖房電力定格_W, acImportData[32]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_暖房消費電流, acImportData[33]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_全負荷電力_W, acImportData[34]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_定格入力_冷房_W, acImportData[35]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_定格入力消費電流_冷房_A, acImportData[36]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_個別空調機_定格冷水温度_冷房_Cdb, acImportData[37]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_個別空調機_定格冷水温度_暖房_Cdb, acImportData[38]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_室内機_冷却_冷房風量, acImportData[39]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_室内機_冷却_冷房風量指定可, acImportData[40]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_室内機_冷却_冷房_種別, acImportData[41]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_室内機_加熱_暖房風量, acImportData[42]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_室内機_加熱_暖房風量指定可, acImportData[43]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_室内機_加熱_暖房_種別, acImportData[44]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.空調ファン_設定静圧, acImportData[45]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.空調ファン_入力, acImportData[46]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.共通_冷却_安全値, acImportData[47]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.共通_加熱_安全値, acImportData[61]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.共通_加湿量, acImportData[62]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.共通_加湿空気量, acImportData[63]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.共通_加湿_種別, acImportData[64]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.共通_個別空調機_冷却除湿量, acImportData[65]);   

            // 室外機と室内機での情報の使い分け
            if (classification == AcClassificationKeys.室外機)
            {
                // Keys 80/81 (outdoor) and 82/83 (indoor) feed the same two spec items. Outdoor
                // units also take keys 11–14, and indoor units take key 60. RestoreAcImportDatas
                // repeats this exact split, so both places must change together.
                SpecSetValueEx(spec,ApplianceSpecItemKeys.空調ファン_室外機_風量制御を行う, acImportData[80]); 
                SpecSetValueEx(spec,ApplianceSpecItemKeys.空調ファン_室外機_外気取り入れ量, acImportData[81]);
                SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_ドレンポンプ動力_W, acImportData[11]);
                SpecSetValueEx(spec,ApplianceSpecItemKeys.共通_潜熱回収冷却_電力消費量, acImportData[12]);
                SpecSetValueEx(spec,ApplianceSpecItemKeys.共通_潜熱回収冷却_熱回収量, acImportData[13]);
                SpecSetValueEx(spec,ApplianceSpecItemKeys.共通_潜熱回収冷却_水回収量, acImportData[14]);
            }
            else
            {
                SpecSetValueEx(spec,ApplianceSpecItemKeys.空調ファン_室外機_風量制御を行う, acImportData[82]);
                SpecSetValueEx(spec,ApplianceSpecItemKeys.空調ファン_室外機_外気取り入れ量, acImportData[83]);
                SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_冷媒_総配管, acImportData[60]);
            }
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_特定空調_流路分岐機_冷媒_追加冷媒量, acImportData[66]);
            SpecSetValueEx(spec,ApplianceSpecItemKeys.室外機_特定空調_流路分岐機_冷媒_総冷媒量, acImportData[67]);
            // SetSpecUpdate and its restore steps read the spec back from key 308.
            acImportData[308] = spec;

            // 機器情報
            var appInfo = new ApplianceInfo
            {
                SelectionInfo = selectionInfo,
                Spec = spec,
                Number = num
            };
            // The appliance is appended without a duplicate check, so calling this twice for the
            // same data registers two entries.
            project.ApplianceContainer.AppInfos.Add(appInfo);
            return appInfo;
        }

        /// <summary>仕様情報更新</summary>
        private void SetSpecUpdate(IDictionary<int, object> acImportData)
        {
            // Count 1 applies only to package-aircon outdoor units. Every other case takes the
            // decimal from key 203 as the count; for example, 12.5 there gives Count 12.5.
            int Count = 1;
            decimal area = ConvertUtilities.ToDecimal(acImportData[203]);
            var type = (AcTypeKeys)acImportData[300];
            var classification = (AcClassificationKeys)acImportData[301];
            // Key 302 must hold a bool and key 308 the spec stored by GetNoMakerDataApplianceInfo,
            // otherwise these casts throw.
            var existRestore = (bool)acImportData[302];
            var spec = (ApplianceSpec)acImportData[308];

            // 機器情報取得
            ApplianceInfo applianceInfo = null;

            // Outdoor units are found through the system whose Number equals key 3, using only the
            // system's first outdoor uid. Indoor units are found through the room uid in key 200,
            // then its zone, then the zone's first info whose number equals key 0. Any miss leaves
            // applianceInfo null, and the method then changes nothing.
            switch (classification)
            {
                case AcClassificationKeys.室外機:
                    var systemNumber = ConvertUtilities.ConvertToString(acImportData[3]);
                    var system = project.AcContainer.Systems.FirstOrDefault(item => item.Number == systemNumber);
                    if (system != null)
                    {
                        var applianceInfoUid = system.OutdoorApplianceInfoUids.FirstOrDefault();
                        applianceInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(item => item.Uid == applianceInfoUid);
                    }
                    break;
                case AcClassificationKeys.室内機:
                    var number = ConvertUtilities.ConvertToString(acImportData[0]);
                    var roomUid = ObjectToGuid(acImportData[200]);
                    // A missing or unparsable room uid becomes Guid.Empty through ObjectToGuid and
                    // skips the zone lookup.
                    if (roomUid != Guid.Empty)
                    {
                        var zoneUid = AcZone.GetZoneUid(project, roomUid);
                        var zoneAppliance = project.ApplianceContainer.ZoneApps.TryItem(zoneUid);
                        if (zoneAppliance != null)
                        {
                            var zoneApplianceInfo = zoneAppliance.Infos.FirstOrDefault(item => item.ApplianceInfo.Number == number);
                            if (zoneApplianceInfo != null)
                            {
                                applianceInfo = zoneApplianceInfo.ApplianceInfo;
                            }
                        }
                    }
                    break;
            }

            // 登録機器の上書き
            if (applianceInfo != null)
            {
                // Every matched appliance is switched to manual selection before its count and
                // spec are overwritten.
                applianceInfo.AutoSelectionTarget = ModelConstants.AutoSelectionTargets.手動;
                // 定格台数
                if (type == AcTypeKeys.パッケージエアコン && classification == AcClassificationKeys.室外機)
                {
                    applianceInfo.Count = Count;
                }
                else
                {
                    applianceInfo.Count = area;
                }
                ApplianceSpec existSpec = applianceInfo.Spec;
                // The imported spec replaces the registered one only when its Key differs; with
                // equal Keys, the existing spec object stays and the import values reach it only
                // through RestoreAcImportDatas. Because both restore steps fill only empty items,
                // running the previous-spec restore first lets its values win over import values.
                if (spec.Key != existSpec.Key)
                {
                    // Both logic calls operate on the incoming spec, taking the existing spec and
                    // the selection info as inputs, before it is attached to the appliance.
                    ApplianceSelectionLogic.UpdateUserInputSpecItems(spec, existSpec);
                    ApplianceSelectionLogic.SetAcAppliacneSpec(spec, applianceInfo.SelectionInfo);
                    // 上書き
                    applianceInfo.Spec = spec;
                }

                // 登録済をタブにまとめるチェックが入っている場合
                if (existRestore)
                {
                    // 仕様情報リストア
                    AcExistRestoreApplianceInfo(acImportData, applianceInfo);
                }

                // 登録情報リストア
                RestoreAcImportDatas(acImportData, applianceInfo.Spec);
            }
        }

        /// <summary>登録済をタブ含有リストア</summary>
        private void AcExistRestoreApplianceInfo(IDictionary<int, object> acImportData, ApplianceInfo applianceInfo)
        {
            // Key 304 must hold the previous spec and key 309 a bool flag.
            var existSpec = (ApplianceSpec)acImportData[304];

            // 機種名、型式が同様の場合は前の値を折り返し
            var isModelFixing = (bool)acImportData[309];
            var spec = applianceInfo.Spec;
            // The rated power, capacity, airflow and current items come back from the previous
            // spec only when the Key is unchanged and the flag is set. The items after this block
            // are restored in every case.
            if ((spec.Key == existSpec.Key) && isModelFixing)
            {
                RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.共通_冷房電力定格_W);
                RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.室外機_暖房電力定格_W);
                object inputRatePowerClng = existSpec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力_冷房_W);
                object inputRatePowerHetg = existSpec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力_暖房_W);
                // Cooling and heating rated input act as a pair: only when both are empty is one
                // of them filled, with cooling preferred. Example: the old spec has heating 2.1
                // only and the new spec has neither, so heating becomes 2.1 and cooling stays
                // empty.
                if ((spec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力_冷房_W) == null) &&
                    (spec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力_暖房_W) == null))
                {
                    if (inputRatePowerClng != null)
                    {
                        SpecSetValueEx(spec, ApplianceSpecItemKeys.室外機_定格入力_冷房_W, inputRatePowerClng);
                    }
                    else if (inputRatePowerHetg != null)
                    {
                        SpecSetValueEx(spec, ApplianceSpecItemKeys.室外機_定格入力_暖房_W, inputRatePowerHetg);
                    }
                }
                // Rated input current follows the same pair rule as rated input power, with
                // cooling preferred.
                object inputACurrntClng = existSpec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力消費電流_冷房_A);
                object inputACurrntHetg = existSpec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力消費電流_暖房_A);
                if ((spec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力消費電流_冷房_A) == null) &&
                    (spec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力消費電流_暖房_A) == null))
                {
                    if (inputACurrntClng != null)
                    {
                        SpecSetValueEx(spec, ApplianceSpecItemKeys.室外機_定格入力消費電流_冷房_A, inputACurrntClng);
                    }
                    else if (inputACurrntHetg != null)
                    {
                        SpecSetValueEx(spec, ApplianceSpecItemKeys.室外機_定格入力消費電流_暖房_A, inputACurrntHetg);
                    }
                }
                RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.室外機_冷房能力定格_kW);
                RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.室外機_暖房能力定格_kW);
                RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.室外機_室内機_冷却_冷房風量);
                RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.室外機_定格消費電流_冷房_A);
                RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.室外機_定格消費電流_暖房_A);
                RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.室外機_全負荷電流);
            }
            // RestoreSpec leaves any item that already has a value untouched, so these calls only
            // fill gaps.
            RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.室外機_室内機_付属機器連動台数_冷房);
            RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.冷却除湿デシカント制御を行う);
            RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.室外機_室内機_付属機器連動台数_暖房);
            RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.室外機_冷媒_充填量);
            RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.共通_加熱_安全値);
            RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.送風機_送風機風量);
            RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.送風機_送風機風量指定可);
            RestoreSpec(spec, existSpec, ApplianceSpecItemKeys.室外機_特定空調_流路分岐機_冷媒_配管長);
        }
        
        /// <summary>登録情報のInputしたパターンに折り返し</summary>
        private void RestoreAcImportDatas(IDictionary<int, object> acImportData, ApplianceSpec spec)
        {       
            // Only items whose current value is null are taken from the import data, using the
            // same key mapping as GetNoMakerDataApplianceInfo.
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_冷房能力定格_kW, acImportData[20]);
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_暖房能力定格_kW, acImportData[21]);
            RestoreImportData(spec, ApplianceSpecItemKeys.共通_冷房電力定格_W, acImportData[30]); 
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_冷房消費電流, acImportData[31]);
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_暖房電力定格_W, acImportData[32]);
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_暖房消費電流, acImportData[33]);
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_全負荷電力_W, acImportData[34]);
            // Key 35 is written as cooling input only when neither input is set, so a heating
            // value restored earlier from the previous spec blocks it.
            if ((spec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力_冷房_W) == null) && 
                (spec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力_暖房_W) == null))
            {
                SpecSetValueEx(spec, ApplianceSpecItemKeys.室外機_定格入力_冷房_W, acImportData[35]);//室外機_定格入力_冷房_W
            }
            // Same pair rule for the rated input current from key 36.
            if ((spec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力消費電流_冷房_A) == null) && 
                (spec.GetObjectValue(ApplianceSpecItemKeys.室外機_定格入力消費電流_暖房_A) == null))
            {
                SpecSetValueEx(spec, ApplianceSpecItemKeys.室外機_定格入力消費電流_冷房_A, acImportData[36]);//室外機_定格入力消費電流
            }
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_個別空調機_定格冷水温度_冷房_Cdb, acImportData[37]);
            // Key 38 fills the heating temperature only if both it and 共通_暖房定格能力時冷水温度_C are empty.
            if ((spec.GetObjectValue(ApplianceSpecItemKeys.室外機_個別空調機_定格冷水温度_暖房_Cdb) == null) && 
                (spec.GetObjectValue(ApplianceSpecItemKeys.共通_暖房定格能力時冷水温度_C) == null))
            {
                SpecSetValueEx(spec, ApplianceSpecItemKeys.室外機_個別空調機_定格冷水温度_暖房_Cdb, acImportData[38]);
            }
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_室内機_冷却_冷房風量, acImportData[39]);
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_室内機_冷却_冷房風量指定可, acImportData[40]);
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_室内機_冷却_冷房_種別, acImportData[41]);
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_室内機_加熱_暖房風量, acImportData[42]);
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_室内機_加熱_暖房風量指定可, acImportData[43]);
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_室内機_加熱_暖房_種別, acImportData[44]);
            RestoreImportData(spec, ApplianceSpecItemKeys.空調ファン_設定静圧, acImportData[45]);
            RestoreImportData(spec, ApplianceSpecItemKeys.空調ファン_入力, acImportData[46]);
            RestoreImportData(spec, ApplianceSpecItemKeys.共通_冷却_安全値, acImportData[47]);
            RestoreImportData(spec, ApplianceSpecItemKeys.共通_加熱_安全値, acImportData[61]);
            RestoreImportData(spec, ApplianceSpecItemKeys.共通_加湿量, acImportData[62]);
            RestoreImportData(spec, ApplianceSpecItemKeys.共通_加湿空気量, acImportData[63]);
            RestoreImportData(spec, ApplianceSpecItemKeys.共通_加湿_種別, acImportData[64]);
            RestoreImportData(spec, ApplianceSpecItemKeys.共通_個別空調機_冷却除湿量, acImportData[65]);
            // The classification is read again from key 301 so that this split matches the one
            // made when the spec was built.
            AcClassificationKeys classification = (AcClassificationKeys)acImportData[301];
            if (classification == AcClassificationKeys.室外機)
            {
                RestoreImportData(spec, ApplianceSpecItemKeys.空調ファン_室外機_風量制御を行う, acImportData[80]);
                RestoreImportData(spec, ApplianceSpecItemKeys.空調ファン_室外機_外気取り入れ量, acImportData[81]);
                RestoreImportData(spec, ApplianceSpecItemKeys.室外機_ドレンポンプ動力_W, acImportData[11]);
                RestoreImportData(spec, ApplianceSpecItemKeys.共通_潜熱回収冷却_電力消費量, acImportData[12]);
                RestoreImportData(spec, ApplianceSpecItemKeys.共通_潜熱回収冷却_熱回収量, acImportData[13]);
                RestoreImportData(spec, ApplianceSpecItemKeys.共通_潜熱回収冷却_水回収量, acImportData[14]);

            }
            else
            {
                RestoreImportData(spec, ApplianceSpecItemKeys.空調ファン_室外機_風量制御を行う, acImportData[82]);
                RestoreImportData(spec, ApplianceSpecItemKeys.空調ファン_室外機_外気取り入れ量, acImportData[83]);
                RestoreImportData(spec, ApplianceSpecItemKeys.室外機_冷媒_総配管, acImportData[60]);
            }
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_特定空調_流路分岐機_冷媒_追加冷媒量, acImportData[66]);
            RestoreImportData(spec, ApplianceSpecItemKeys.室外機_特定空調_流路分岐機_冷媒_総冷媒量, acImportData[67]);
        }
        
        /// <summary>リストア処理動作</summary>
        private void RestoreSpec(ApplianceSpec spec, ApplianceSpec oldSpec, ApplianceSpecItemKeys key)
        {
            // The decision uses IsValueExist, not a null check. When a value exists, nothing
            // changes.
            object currentValue =spec.GetObjectValue(key);
            
            bool valueRtn = spec.IsValueExist(key);
            if (!valueRtn)
            {
                // With no previous spec, the current value is written back unchanged and the
                // method returns.
                if (oldSpec == null)
                {
                    spec.SetValue(key, currentValue);
                    return;
                }
                else
                {
                    // The copy goes through SpecSetValueEx, so a blank old value is stored as
                    // null.
                    SpecSetValueEx(spec, key, oldSpec.GetObjectValue(key));   
                }
            }
        }

        /// <summary>リストア処理動作2</summary>
        private void RestoreImportData(ApplianceSpec spec, ApplianceSpecItemKeys specKey, object importValue)
        {
            object currentValue = spec.GetObjectValue(specKey);
            // Any non-null current value is kept. Values set through SpecSetValueEx are never
            // blank text, since blanks become null there.
            if (currentValue == null)
            {
                SpecSetValueEx(spec, specKey, importValue);
            }

        }

        #endregion

        #region 汎用メソッド

        /// <summary>NULL判定</summary>
        private bool IsNull(object value)
        {
            string valueStr = ConvertUtilities.ConvertToString(value);
            // Anything whose string form is empty or whitespace counts as null; for example, "  "
            // is true and 0 is false.
            return string.IsNullOrWhiteSpace(valueStr);
        }

        /// <summary>一致判定</summary>
        private bool IsMatch(object obj, string value)
        {
            // This compares the string forms with ordinal, case-sensitive equality, so "ABC" does
            // not match "abc".
            return (ConvertUtilities.ConvertToString(obj) == value);
        }

        /// <summary>GUID変換</summary>
        private Guid ObjectToGuid(object Uid)
        {
            string strUid = ConvertUtilities.ConvertToString(Uid);
            Guid uid;
            // Unparsable input returns Guid.Empty, so callers cannot tell bad input from an empty
            // GUID.
            if (!Guid.TryParse(strUid, out uid))
            {
                return Guid.Empty;
            }
            return uid;
        }

        /// <summary>GUID空判定</summary>
        private bool IsEmpty(object value)
        {
            var temp = ObjectToGuid(value);
            // True both for an empty GUID and for any value that does not parse as a GUID.
            return (temp == Guid.Empty);
        }

        /// <summary>空調室外機図面情報取得</summary>
        private static System.Drawing.Bitmap GetFigureBitmap(string imageDirPath, string imageFileName)
        {
            // Path.Combine throws if either argument is null. When the combined path has no file,
            // the result is null rather than an exception.
            string imagePath = System.IO.Path.Combine(imageDirPath, imageFileName);
            if (imagePath != null && System.IO.File.Exists(imagePath))
                return new System.Drawing.Bitmap(imagePath);
            return null;
        }

        /// <summary>仕様の値設定(空の設定含)</summary>
        private void SpecSetValueEx(ApplianceSpec spec, ApplianceSpecItemKeys key, object value)
        {
            // Blank values are stored as null so that empty import values clear the item. For
            // example, " " becomes null, while 0 is stored as 0 because "0" is not blank.
            if (IsNull(value))
            {
                spec.SetValue(key, null);
            }
            else
            {
                spec.SetValue(key, value);
            }
        }

        #endregion
    }
}
