/*
 * Loads the appliance spec item catalog from a workbook embedded in the assembly, keeps it
 * process-wide in Current, and lets callers find an item by its Uid. LoadDataCurrent gets the
 * resource stream and hands it to LoadData. LoadData opens the stream as a C1XLBook and has
 * ExcelDBTools.LoadSheet turn each row of the Items sheet into an ApplianceSpecItem through
 * FromRowInfo. TryItem builds a Uid index on its first call and answers every later call from that
 * index. ApplianceSpecItemKeys numbers the items: explicit aliases at its end share values with
 * earlier members, and every other member counts on from the one before it.
 */
using Belnedex.DoRecord;
using System;
using System.Collections.Generic;
using System.IO;
using C1.WPF.Excel;

namespace Belnedex.EqDataModel
{
    /// <summary>
    /// エアコン仕様一覧
    /// </summary>
    public class ApplianceSpecItemCollection : DoRecordKeyList<ApplianceSpecItemKeys,ApplianceSpecItem>
    {
        /// <summary>
        /// The embedded spreadsheet name; its Items sheet is the source of all spec items.
        /// </summary>
        private const string embeddedResourceName = ".Resource.Excel.AppSpecItems.xlsx";

        /// <summary>
        /// 現在の規格一覧
        /// </summary>
        public static ApplianceSpecItemCollection Current  {get;set;}

        /// <summary>
        /// Built lazily from the items present on first TryItem call; items added later are not
        /// seen, and duplicate Uids make Add throw.
        /// </summary>
        private Dictionary<Guid, ApplianceSpecItem> uidDic;

        /// <summary>
        /// Returns the item whose Uid matches, or null when none does. The first call builds the
        /// index from the list as it stands then, so every later call costs one hash lookup, not a
        /// scan.
        /// </summary>
        public ApplianceSpecItem TryItem(Guid uid)
        {
            // A null index is the "not built yet" marker; nothing in this class resets it once it
            // is built.
            if (uidDic == null)
            {
                uidDic = new Dictionary<Guid, ApplianceSpecItem>();
                // Enumerates the collection itself, so the index holds exactly the items loaded by
                // LoadSheet if TryItem runs before anything else is added.
                foreach (var item in this)
                {
                    uidDic.Add(item.Uid, item);
                }
            }

            // Null is the result for any Uid with no entry, including before any item is loaded.
            ApplianceSpecItem ret = null;
            // ContainsKey guards the indexer, which would throw KeyNotFoundException for an
            // unknown Uid; so a missing item gives null, never an exception.
            if (uidDic.ContainsKey(uid))
            {
                ret = uidDic[uid];
            }
            return ret;
        }

        /// <summary>
        /// 機器仕様項目一覧を読み込む
        /// </summary>
        public static void LoadDataCurrent()
        {
            // Current is assigned only after LoadData returns, so if reading the workbook throws,
            // Current keeps whatever value it had before.
            Stream stream = ResourceTools.GetEmbeddedResourceStream(embeddedResourceName);
            // Replaces Current for the whole process; specs read earlier keep pointing at item
            // Uids, not at the old collection.
            Current = LoadData(stream);
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        public static ApplianceSpecItemCollection LoadData(Stream stream)
        {
            ApplianceSpecItemCollection list = null;
            try
            {
                // The whole workbook is loaded from the stream before any sheet is read, so a
                // malformed file fails here rather than partway through the rows.
                C1XLBook book = new C1XLBook();
                book.Load(stream, true);

                // Reads the sheet named Items; each row goes through
                // ApplianceSpecItem.FromRowInfo, and the rows are gathered into a new
                // ApplianceSpecItemCollection, which becomes the return value.
                list = ExcelDBTools.LoadSheet<ApplianceSpecItemCollection, ApplianceSpecItem>(book, "", "Items", ApplianceSpecItem.FromRowInfo, null);
            }
            catch
            {
                // A bare throw rethrows the caught exception with its original stack, so callers
                // see the workbook or row error itself, not a wrapper.
                throw;
            }
            // Reached only when no exception was thrown, so the value is whatever LoadSheet
            // returned.
            return list;
        }
    }

    #region 機器仕様項目キー

    /// <summary>
    /// Values from 10000 on are sequential, so inserting a key in the middle shifts every later
    /// number; stored values are keyed by Uid, not by these numbers.
    /// </summary>
    public enum ApplianceSpecItemKeys
    {
        /// <summary>
        /// None takes 0, the default of any unset key field. The sequential members start at 10000,
        /// so no real item key takes a value from 1 to 9999.
        /// </summary>
        None,

        /// <summary>
        /// 規格詳細-適用規格
        /// </summary>
        規格詳細_適用規格 = 10000,
        
        /// <summary>
        /// 基本情報
        /// </summary>
        基本情報_本体重量,
        /// <summary>
        /// Each member without an initializer is one more than the one before it. 規格詳細_適用規格 is
        /// 10000 and 基本情報_本体重量 is 10001, so this is 10002, and 基本情報_屋外室内種別 below is 10006.
        /// </summary>
        基本情報_電源相数,
        基本情報_電源ソース,
        基本情報_制限電圧範囲下限,
        基本情報_制限電圧範囲上限,
        基本情報_屋外室内種別,
        /// <summary>
        /// 空調機器
        /// </summary>
        空調_冷房能力,
        /// <summary>
        /// 空調_冷房能力 comes right after 10006, so it is 10007, and this member is 10008.
        /// CoolingCapacity and 冷房能力 at the end reuse 10007.
        /// </summary>
        空調_冷房消費電力,
        /// <summary>
        /// This is 10009; HeatingCapacity and 暖房能力 at the end are aliases of this value.
        /// </summary>
        空調_暖房能力,
        空調_暖房消費電力,
        /// <summary>
        /// This is 10011, so it is a separate key from 基本情報_屋外室内種別 (10006) even though the two
        /// names end alike.
        /// </summary>
        空調_屋外室内種別,
        // 共通・空調・換気 (新しい項目は末尾に追加する)
        /// <summary>
        /// 区分
        /// </summary>
        共通_区分,
        /// <summary>
        /// 型名
        /// </summary>
        共通_型名,
        /// <summary>
        /// 型番
        /// </summary>
        共通_型番,
        /// <summary>
        /// 相
        /// </summary>
        共通_電源_相,
        /// <summary>
        /// 電圧
        /// </summary>
        共通_電源_電圧,
        /// <summary>
        /// 番手
        /// </summary>
        換気_番手,
        /// <summary>
        /// 設計風量
        /// </summary>
        換気_設計風量_給気,
        /// <summary>
        /// 設計風量
        /// </summary>
        換気_設計風量_排気,
        /// <summary>
        /// 設計機外静圧
        /// </summary>
        換気_設計機外静圧,
        /// <summary>
        /// 最大風量_機能
        /// </summary>
        換気_最大風量_給気,
        /// <summary>
        /// 最大風量_機能
        /// </summary>
        換気_最大風量_排気,
        /// <summary>
        /// 機外静圧_上限
        /// </summary>
        換気_機外静圧_上限,
        /// <summary>
        /// 始動方式
        /// </summary>
        換気_始動方式,
        /// <summary>
        /// 電動機出力
        /// </summary>
        換気_電動機出力,
        /// <summary>
        /// 最大消費電力
        /// </summary>
        換気_最大消費電力_W,
        /// <summary>
        /// 冷房エンタルピ交換効率_最大
        /// </summary>
        換気_冷房エンタルピ交換効率_最大,
        /// <summary>
        /// 暖房エンタルピ交換効率_最大
        /// </summary>
        換気_暖房エンタルピ交換効率_最大,
        /// <summary>
        /// 温度交換効率_最大
        /// </summary>
        換気_温度交換効率_最大,
        /// <summary>
        /// 外気負荷処理能力_冷房
        /// </summary>
        換気_外気負荷処理能力_冷房,
        /// <summary>
        /// 外気負荷処理能力_暖房
        /// </summary>
        換気_外気負荷処理能力_暖房,
        /// <summary>
        /// 高効率電動機
        /// </summary>
        換気_高効率電動機,
        /// <summary>
        /// インバーター
        /// </summary>
        換気_インバーター,
        /// <summary>
        /// 送風量制御_CO・CO₂濃度
        /// </summary>
        換気_送風量制御_CO_CO2濃度,
        /// <summary>
        /// 送風量制御_温度
        /// </summary>
        換気_送風量制御_温度,
        /// <summary>
        /// 24時間換気
        /// </summary>
        換気_24時間換気,
        /// <summary>
        /// 据付方式
        /// </summary>
        換気_据付方式,
        /// <summary>
        /// 連動
        /// </summary>
        換気_連動,
        /// <summary>
        /// 設置場所_階の共通フィールドのUid
        /// </summary>
        共通_設置場所_階Uid,
        /// <summary>
        /// 設置場所_室の共通フィールドのUid
        /// </summary>
        共通_設置場所_室Uid,
        /// <summary>
        /// 非常用電源有無
        /// </summary>
        共通_非常用電源有無,
        /// <summary>
        /// 防振種類
        /// </summary>
        共通_防振種類,
        /// <summary>
        /// フィルター種類
        /// </summary>
        共通_フィルター種類,
        /// <summary>
        /// 備考
        /// </summary>
        共通_備考,
        /// <summary>
        /// 製品情報サイト名
        /// </summary>
        共通_製品情報サイト名,
        /// <summary>
        /// 製品情報サイトアドレス
        /// </summary>
        共通_製品情報サイトアドレス,
        // 機器表・取込・ユーザー機器マスタ
        AirConOutdoorModelNumber,
        /// <summary>
        /// The members from here on carry no doc comments, but they are still numbered by the same
        /// one-step rule from the member before them.
        /// </summary>
        AirConSetModelNumber,
        室外機_モデル名,
        室外機_定格能力,
        室外機_室内機_室外機区分,
        室外機_室内機_室内外連動,
        室外機_型名,
        室外機_機種名,
        室外機_冷房能力定格_kW,
        室外機_暖房能力定格_kW,
        共通_冷房電力定格_W,
        室外機_冷房消費電流,
        室外機_暖房電力定格_W,
        室外機_暖房消費電流,
        室外機_全負荷電力_W,
        室外機_定格入力_冷房_W,
        室外機_定格入力消費電流_冷房_A,
        室外機_個別空調機_定格冷水温度_冷房_Cdb,
        室外機_個別空調機_定格冷水温度_暖房_Cdb,
        室外機_室内機_冷却_冷房風量,
        室外機_室内機_冷却_冷房風量指定可,
        室外機_室内機_冷却_冷房_種別,
        室外機_室内機_加熱_暖房風量,
        室外機_室内機_加熱_暖房風量指定可,
        室外機_室内機_加熱_暖房_種別,
        空調ファン_設定静圧,
        空調ファン_入力,
        共通_冷却_安全値,
        共通_加熱_安全値,
        共通_加湿量,
        共通_加湿空気量,
        共通_加湿_種別,
        共通_個別空調機_冷却除湿量,
        空調ファン_室外機_風量制御を行う,
        空調ファン_室外機_外気取り入れ量,
        室外機_ドレンポンプ動力_W,
        共通_潜熱回収冷却_電力消費量,
        共通_潜熱回収冷却_熱回収量,
        共通_潜熱回収冷却_水回収量,
        室外機_冷媒_総配管,
        室外機_特定空調_流路分岐機_冷媒_追加冷媒量,
        室外機_特定空調_流路分岐機_冷媒_総冷媒量,
        室外機_定格入力_暖房_W,
        室外機_定格入力消費電流_暖房_A,
        室外機_定格消費電流_冷房_A,
        室外機_定格消費電流_暖房_A,
        室外機_全負荷電流,
        室外機_室内機_付属機器連動台数_冷房,
        冷却除湿デシカント制御を行う,
        室外機_室内機_付属機器連動台数_暖房,
        室外機_冷媒_充填量,
        送風機_送風機風量,
        送風機_送風機風量指定可,
        室外機_特定空調_流路分岐機_冷媒_配管長,
        共通_暖房定格能力時冷水温度_C,
        /// <summary>
        /// English and Japanese names share one numbering; the language of a name has no bearing on
        /// its value.
        /// </summary>
        ForeignModelNumber,
        RatedVoltage,
        RatedSupplyAirVolume,
        RatedExhaustAirVolume,
        ProductCode,
        OriginalModelCode,
        ApplicableMotorCapacity,
        PowerSupplyPhase,
        RatedPowerConsumption,
        SupplyFanStaticPressure,
        SupplyFanOrganizationPower,
        ExhaustFanStaticPressure,
        ExhaustFanOrganizationPower,
        RightAndLeftDegree,
        SilencerFormAuxiliaryUnitType,
        SilencerFormAuxiliaryUnitKind,
        SilencerR15,
        SilencerR25,
        SilencerR35,
        SilencerR45,
        SilencerR55,
        SilencerR65,
        SilencerR75,
        SilencerR85,
        SilencerPressureLoss,
        SilencerWeight,
        MeasuredSoundPressureLevel50Hz,
        MeasuredSoundPressureLevel60Hz,
        ShaftDiameter,
        ReversibleCapacityMin,
        MotorOutput,
        TypeSpecificationDesignation,
        EstimateNumber,
        NonflammableGradeCode,
        FanWeight,
        VibrationHeight,
        MaxOperationQuantity,
        MinOperationQuantity,
        SupplyFanRotationSpeed,
        ExhaustFanRotationSpeed,
        Remarks,
        有熱量,
        給気風量,
        給気OA,
        給気トルク分割,
        排気風量,
        排気OA,
        排気トルク分割,
        省エネ風量,
        明細,
        能力,
        温湿度交換モード,
        有効熱量,
        センサー検知,
        フィルター期間,
        フィルター予想期間,
        温度交換効率,
        排気出口形状,
        湿度交換効率,
        顕熱交換効率,
        パルス制御機能,
        潜熱交換効率,
        換気モード,
        形名,
        OA冷房能力,
        RA冷房能力,
        OA冷房顕熱能力,
        RA冷房顕熱能力,
        OA冷房潜熱能力,
        OA暖房能力,
        RA暖房能力,
        OA加湿能力,
        RA加湿能力,
        冷房消費電力,
        暖房消費電力,
        運転電流,
        時間帯風量,
        OA量,
        _５分外気冷房,
        _３分外気冷房,
        _５分外気暖房,
        _３分外気暖房,
        常時外気冷暖房,
        予冷運転,
        予熱運転,
        湿度コントロール,
        冬期外気冷房夏期外気冷房制御,
        寒冷地対策オプション,
        _３２ｍｍパイプ耐寒仕様,
        凍結防止,
        運転モード,
        外部入力,
        外部出力,
        Floor,
        Zone,
        Count,
        Room,
        Number,
        IsCoolingOnly,
        IsWinterDuty,
        SupplyAirVolume,
        SupplyStaticPressure,
        OuterSizeForRoundFlanged,
        OuterSizeForRectNotFlanged,
        OuterSizeForRectFlanged,
        Remark,
        RefrigerantPipeLength,
        AllowedTotalLength,
        MaxPipeLength,
        MaxPipeLengthAfterIndoor,
        RefrigerantPipeElevation,
        AllowedPipeElevation,
        AllowedIndoorElevation,
        RoundFlangedSize1,
        RoundFlangedSize2,
        RoundFlangedSize3,
        RoundFlangedSize4,
        RectNotFlangedSize1,
        RectNotFlangedSize2,
        RectNotFlangedSize3,
        RectNotFlangedSize4,
        RectFlangedSize1,
        RectFlangedSize2,
        RectFlangedSize3,
        RectFlangedSize4,
        /// <summary>
        /// Romanized names such as this one are ordinary sequential members; none of them is an
        /// alias of the Japanese member with a similar meaning.
        /// </summary>
        GenkiKubun,
        UchiCategory,
        UchiType,
        UchiKigou,
        UchiSisakuhinHinban,
        UchiSetsubiKigo,
        UchiOptionHinban,
        SotoCategory,
        SotoType,
        SotoKigou,
        SotoSisakuhinHinban,
        SotoSetsubiKigo,
        SotoOptionHinban,
        OptionHinban,
        OptionName,
        OptionKikakuSetsubiKigo,
        RefrigerationCapacityHotWater,
        HeatingCapacityHotWater,
        ReiboCapacity,
        ReiboLatentHeat,
        ReiboSenseHeat,
        TotalHeatExchangeReiboCapacity,
        ReiboCapacitySeparateLH,
        ReiboCapacitySeparate,
        ReiboCorrectedReiboCapacity,
        ReiboTime,
        KanetsuCapacity,
        KanetsuLatentHeat,
        KanetsuSenseHeat,
        HoutanKanetsuCapacity,
        TotalHeatExchangeKanetsuCapacity,
        KanetsuCapacitySeparateLH,
        KanetsuCapacitySeparate,
        KanetsuCorrectedKanetsuCapacity,
        KanetsuHotWaterTemp,
        KanetsuWater,
        KanetsuTime,
        SuigamenNainonetsu,
        ReiboInputdenryoku,
        KanetsuInputdenryoku,
        Xryouteiri,
        Ryousin,
        Takanetsuyoryouteirifaninput,
        Takanetsuyoryouteiridoainput,
        Hyoujunmadoateryou,
        HyoujunNaibuteikouTei,
        RatekiNaibuteikou,
        RatekiNaibuteikouHosyou,
        OutdoorCirculatingPipingLength,
        OutdoorCirculatingPipingLengthMin,
        OutdoorCirculatingPipingLengthMax,
        OutdoorHeadDifference,
        OutdoorHeadDifferenceMax,
        OutdoorHeadDifferenceMin,
        HydraulicFlowRate,
        Gn,
        Gr,
        Jk,
        Kv,
        ISeicho,
        ZSeicho,
        ATei,
        ATeiHosei,
        RatekiTeiKaruHosei,
        LoadCapacityRatioHotWater,
        Hyoujunatsuryou,
        Hyoujunkoikiateryou,
        Gennekoikiateryou,
        SotoDestFrameSizeR,
        SotoDestFrameSizeL,
        CenterToCenter,
        BikouHozonKu,
        KijunzanryoChouryu,
        KijunzanryoBouzatsu,
        PowerSource,
        SotoDestFrameSizeW,
        SotoDestFrameSizeD,
        SotoDestFrameSizeH,
        SotoDestXOpeningWidth,
        SotoDestXOpeningHeight,
        SotoSupplyAirVolume,
        SotoExhaustAirVolume,
        SotoSupplyStaticPressure,
        SotoExhaustStaticPressure,
        Kyoii,
        A,
        B,
        SupplyCirculatingFlow,
        ExhaustCirculatingFlow,
        SuiRyouHenkou,
        SuiteiOndou,
        NedanEkyouTokusei,
        NedanSeinou,
        NedanSeinouHosei,
        DryingCapacity,
        KanetsuKashoRyo,
        InputRyou1,
        InputRyou2,
        InputRyou3,
        InputRyou4,
        Fueltype,
        GsuKeisan,
        EnthalpyDifference,
        BTUConv,
        SupplyFanAirVolume,
        ExhaustFanAirVolume,
        Strecth,
        Length,
        FirstOutputStrecth,
        SecondOutputStrecth,
        CrossStrecht,
        A0,
        BbcInputCurrent,
        RtdReiboCapacity,
        RtdKanetsuCapacity,
        RtdRtraC0StandardFanStaticResistance,
        RtdAtaC0StandardFanStaticResistance,
        RatedCoolingPowerConsumption,
        ExchangeHotWaterFlowKg,
        ExchangeHotWaterFlowL,
        CoolingSHCapacity,
        DeltaPT,
        CalcCapacity,
        EligibleMaxCapacity,
        Height,
        EnclosureHeight,
        HasDrain,
        DrainSize,
        DrainPosition,
        DrainPositionX,
        DrainPositionY,
        CrossSectionalArea,
        OldModelName,
        SetValue,
        AcOperationType,
        DrainDiameter,
        SupplyDuctDiameter,
        ReturnDuctDiameter,
        OaDuctDiameter,
        MakerName,
        DrainOutletSize,
        DrainOutletPosition,
        DrainOutletPositionX,
        DrainOutletPositionY,
        SupplyDuctPositionX,
        SupplyDuctPositionY,
        ReturnDuctPosition,
        ReturnDuctPositionX,
        ReturnDuctPositionY,
        OaDuctPositionX,
        OaDuctPositionY,
        EffectiveCeilingHeight,
        ApplianceName,
        AirVolumeSupply,
        AirVolumeExhaust,
        DuctResistance,
        AirFlowRateForAc,
        OutdoorAirFlowVolumeForAc,
        SpecialFunction,
        MultiCapacityRankOption,
        RemoteOption,
        BranchOption,
        InstallationOption,
        OutdoorG3NetConverter,
        CapacityRankOption,
        VfdRoomUid,
        FanApparatusNoLoadWeightInformation,
        NotSelectableReason_Old,
        SupplyAirFlowVolumeForAc,
        FanApparatusWeightInformation,
        EliminationDrivingOutputValueExp,
        EliminationDrivingOutputValueWet,
        UpperDb,
        HighDb,
        LowerDb,
        HumidificationUpperRh,
        HumidificationHighRh,
        整理番号,
        建築棟,
        設置位置,
        設置階,
        建築空間,
        機器台数,
        給気風量指定,
        排気風量指定,
        給気静圧,
        排気静圧,
        計画給気風量,
        計画排気風量,
        計画給気静圧,
        計画排気静圧,
        備考,
        近接機器,
        消費電力安定化ON_OFFパルス,
        発熱量安定化ON_OFFパルス,
        発熱量安定化接点リレー,
        電源容量算定除外,
        通信制御盤集約算定除外,
        OutdoorAirCoolingCapacity,
        OutdoorAirHeatingCapacity,
        DesigningAirVolumeLower,
        DesigningStaticPressureLower,
        DesigningAirVolumeHigher,
        DesigningStaticPressureHigher,
        DesigningSupplyAirVolume,
        DesigningExhaustAirVolume,
        FloorUid,
        AcZoneUid,
        接続可能台数,
        定格風量_給,
        定格風量_排,
        機外静圧_給,
        機外静圧_排,
        ｴﾝﾀﾙﾋﾟｰ交換効率_冷,
        ｴﾝﾀﾙﾋﾟｰ交換効率_暖,
        顕熱交換効率_冷,
        顕熱交換効率_暖,
        CoolingRatedEnthalpyExchangeEfficency,
        HeatingRatedEnthalpyExchangeEfficency,
        CoolingRatedHeatExchangeEfficiency,
        HeatingRatedHeatExchangeEfficiency,
        Name,
        冷房能力定格,
        暖房能力定格,
        備考1,
        GROUP,
        PACKAGE_MODEL50,
        NEW_MODEL50,
        AppName,
        TypeCode,
        AcSusCapilaryMinDiameter,
        AcSdpCapilaryMinDiameter,
        AcSdpHumidifierCapacity,
        L1,
        L2,
        L3,
        L4,
        /// <summary>
        /// ModelNumber, SetModelNumber, ModelName and SPEC_ITEM_KEY_MODEL_NUMBER are each a
        /// separate value; only initializers that name another member make two names equal.
        /// </summary>
        ModelNumber,
        SetModelNumber,
        Classification,
        Phase,
        Voltage,
        OutdoorUnitHeatingCapacity,
        SetModelNumber1,
        Model,
        OperationMethod,
        PowerConsumptionCoolingkW,
        PowerConsumptionCoolingW,
        PowerConsumptionHeatingkW,
        PowerConsumptionHeatingW,
        ThermalLoadCooling,
        ThermalLoadHeating,
        PowerSupplyVoltage,
        EmergencyPowerSupply,
        APF,
        BlowSendOutputValue,
        DrainUpFan,
        HumidifierType,
        VibrationIsolator,
        FilterType,
        WiredRemoteControllerNum,
        WirelessRemoteController,
        UnitSystem,
        MaxCount,
        IntegrationRegistration,
        /// <summary>
        /// This member and ModelNumber above get different numbers, so data stored under one is not
        /// found by a lookup using the other.
        /// </summary>
        SPEC_ITEM_KEY_MODEL_NUMBER,
        INSTALL_METHOD,
        VIBR_RESISTANCE,
        ACCESSORIES_FILTER,
        DRAIN_UP,
        ACCESSORIES_HUMIDIFIER,
        VAC_CLASSIFICATION,
        排気ファン_排気風量,
        排気ファン_静圧,
        換気送風機_風量,
        換気送風機_静圧,
        機器名,
        Kind,
        Modelsignatures,
        PerformanceCoolingHeatCapacity,
        PerformanceHeatingCapacity,
        PerformancePowerConsumptionCooling,
        PerformancePowerConsumptionHeating,
        PerformanceGasConsumptionCooling,
        PerformanceGasConsumptionHeating,
        Weight,
        ModelName3,
        OutdoorModelName,
        DummyExclusion,
        ModelName1,
        ModelName2,
        ModelName4,
        ModelName5,
        EqInputPw,
        TotalMaxInputPw,
        RatedCurrent,
        MaxRunningCurrent,
        MaxCurrent,
        InrushCurrent,
        VoltageDropProportion,
        VMaxCurrent,
        ReferCurrentV101,
        AC2200EqInputPw,
        AC2200TotalMaxInputPw,
        AC2200RatedCurrent,
        AC2200MaxRunningCurrent,
        AC2200MaxCurrent,
        AC2200InrushCurrent,
        Output,
        EqPwDetail,
        InputPw,
        MaxInputPw,
        ACMaxCurrent,
        ReferCurrentC101,
        FanNumber,
        Notch,
        /// <summary>
        /// ExhaustAirVolume is distinct from RatedExhaustAirVolume and ExhaustFanAirVolume earlier
        /// in the list; similar names here never mean shared values.
        /// </summary>
        ExhaustAirVolume,
        SupplyStaticPressureResult,
        ExhaustStaticPressureResult,
        SupplyMotorOutput,
        ExhaustMotorOutput,
        FanMotorPowerConsumption,
        CoolingEnthalpyExchangeEfficiency,
        HeatingEnthalpyExchangeEfficiency,
        CoolingTemperatureExchangeEfficiency,
        HeatingTemperatureExchangeEfficiency,
        ApparatusMass,
        Memo,
        風量,
        静圧,
        EnthalpyExchangeEfficiencyCooling,
        EnthalpyExchangeEfficiencyHeating,
        SupplyResult,
        ExhaustResult,
        ModelName,
        FunNumber,
        ProductInfomation,
        ProductInfomationName,
        SupplyAirVolumeSea,
        SupplyStaticPressureResultSea,
        ExhaustAirVolumeSea,
        ExhaustStaticPressureResultSea,
        OptionValue1,
        OptionValue2,
        ProductInfoUrl,
        ProductInfoText,
        StartingMethod,
        ExhaustStaticPressure,
        PowerConsumptionFan,
        IsHighEfficiencyElectricMotor,
        IsInverter,
        IsControlAirVolumeConcentration,
        IsControlAirVolumeTemperature,
        IsVentilate24Hour,
        IsEmergencyPowerSupply,
        InstallationMethod,
        VibrationIsolation,
        Filter,
        /// <summary>
        /// Linkage is the last member that takes a sequential value; everything after it is an
        /// explicit alias.
        /// </summary>
        Linkage,

        // The callers name the air conditioners' capacities so too: the same items as 空調_冷房能力 and 空調_暖房能力.
        CoolingCapacity = 空調_冷房能力,
        /// <summary>
        /// HeatingCapacity equals 10009, the value of 空調_暖房能力. Because several names share one
        /// value, Enum.ToString or Enum.GetName on 10009 may return any of them, so keys should be
        /// compared by value, not by name text.
        /// </summary>
        HeatingCapacity = 空調_暖房能力,
        冷房能力 = 空調_冷房能力,
        /// <summary>
        /// A member added after this line without an initializer would take 10009 + 1 = 10010,
        /// which is already 空調_暖房消費電力, so the two keys would collide; new sequential members have
        /// to go before the alias block.
        /// </summary>
        暖房能力 = 空調_暖房能力,
   }

    #endregion 
}
