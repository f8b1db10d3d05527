/*
 * Holds the constant values of the equipment data: folder and file names, and enums for equipment
 * categories, appliance categories, ventilation and air-conditioning kinds, indoor location,
 * capacity type and supply frequency. In most of these enums a few base members define the values
 * and many alias members reuse them, so names used by different sources all resolve to one value.
 * EqCategoryCodes also has paired Start and End members that bound code intervals for group
 * checks. Two read-only tables pair enum values with display text for choice lists.
 */
using System.Collections.Generic;

namespace Belnedex.EqDataModel
{
    /// <summary>
    /// 機器データの定数値
    /// </summary>
    public static class EqDataConstants
    {
        /// <summary>
        /// Codes are hierarchical: the top digit is the major category (1 air conditioning, 2
        /// ventilation), e.g. 101010010 sits under 101000000 which sits under 100000000.
        /// </summary>
        public enum EqCategoryCodes
        {
            /// <summary>
            /// None is 0, the default of an unset category field; the aliases Undefined and Invalid
            /// below are also 0.
            /// </summary>
            None,

            // 空調機
            空調機 = 100000000,

            /// <summary>
            /// The outdoor unit parent code, 101000000, is below MultiAcStart (101010000), so this
            /// parent code itself lies in neither the multi nor the package range; only its
            /// detailed codes do.
            /// </summary>
            空調機_室外機 = 101000000,
            /// <summary>
            /// 101010010 lies between MultiAcStart (101010000) and MultiAcEnd (101019999), as do
            /// the GHP code 101010020 and the other-outdoor code 101010900.
            /// </summary>
            マルチエアコン_EHP室外機 = 101010010,
            マルチエアコン_GHP室外機 = 101010020,
            マルチエアコン_その他室外機 = 101010900,
            /// <summary>
            /// 101020010 and 101020900 lie between PackageAcStart (101020000) and PackageAcEnd
            /// (101029999), so they are never counted as multi units.
            /// </summary>
            パッケージエアコン_室外機 = 101020010,
            パッケージエアコン_その他室外機 = 101020900,

            /// <summary>
            /// The indoor parent code, 102000000, is below IndoorAcStart (102010000); the detailed
            /// indoor codes from 102010010 to 102010900 lie inside that range.
            /// </summary>
            空調機_室内機 = 102000000,
            天井1方向カセット形 = 102010010,
            天井2方向カセット形 = 102010020,
            天井4方向カセット形 = 102010030,
            天井ビルトイン形 = 102010050,
            壁ビルトイン形 = 102010060,
            壁掛形 = 102010070,
            天井埋込形 = 102010080,
            天吊形 = 102010090,
            /// <summary>
            /// Variants take the next free numbers after their base: 天吊形 is 102010090, the kitchen
            /// variant 102010091, and the duct type 102010092.
            /// </summary>
            天吊形_厨房用 = 102010091,
            天吊ダクト形 = 102010092,
            /// <summary>
            /// Floor-standing variants use the final digit in the same way: the base is 102010100,
            /// and its sub-types are 102010101 to 102010105.
            /// </summary>
            床置直吹形 = 102010100,
            床置直吹形_横型露出 = 102010101,
            床置直吹形_横型隠蔽 = 102010102,
            床置直吹形_アンダーフロア = 102010103,
            床置直吹形_縦型露出 = 102010104,
            床置直吹形_縦型隠蔽 = 102010105,
            床置ダクト形 = 102010110,
            ウォールスルー形 = 102010120,
            /// <summary>
            /// The 900 ending marks the "other" code of a group here and in the fan codes below
            /// (101010900, 201010900, 209010900).
            /// </summary>
            その他室内機 = 102010900,

            // 換気機器
            送風機 = 200000000,
            給気_ファン = 201010010,
            給気_天井扇 = 201010020,
            給気_有圧換気扇 = 201010030,
            給気_その他送風機 = 201010900,
            排気_ファン = 202010010,
            排気_天井扇 = 202010020,
            排気_有圧換気扇 = 202010030,
            排気_その他送風機 = 202010900,
            給排同時_ファン = 203010010,
            給排同時_天井扇 = 203010020,
            給排同時_有圧換気扇 = 203010030,
            給排同時_その他送風機 = 203010900,
            全熱交換器 = 204010010,
            顕熱交換器 = 205010010,
            /// <summary>
            /// The outside-air units share the prefix 2060100 and differ only in the last two
            /// digits: 10 to 13 with return air, and 20 and 21 without it.
            /// </summary>
            外気処理機_RAあり_全熱交換あり_加湿なし = 206010010,
            外気処理機_RAあり_全熱交換あり_加湿あり = 206010011,
            外気処理機_RAあり_全熱交換なし_加湿なし = 206010012,
            外気処理機_RAあり_全熱交換なし_加湿あり = 206010013,
            外気処理機_RAなし_加湿なし = 206010020,
            外気処理機_RAなし_加湿あり = 206010021,
            /// <summary>
            /// 209010900 is still below VentilatorEnd (209999999), so this catch-all fan falls
            /// inside the ventilator range.
            /// </summary>
            その他送風機 = 209010900,

            // 範囲 (ApplianceGroup の判定用)
            MultiAcStart = 101010000,
            MultiAcEnd = 101019999,
            PackageAcStart = 101020000,
            PackageAcEnd = 101029999,
            IndoorAcStart = 102010000,
            IndoorAcEnd = 102019999,
            VentilatorStart = 201000000,
            VentilatorEnd = 209999999,

            // 別名: 同じ区分を呼び分けている箇所の名前 (値は上の区分と同じ)
            Undefined = None,
            Invalid = None,
            空調系 = 空調機,
            空調系_ビルマル = 空調機_室外機,
            空調系_ビルマル_その他のシステム形 = マルチエアコン_EHP室外機,
            空調系_ビルマル_ビルマルEGHP = マルチエアコン_GHP室外機,
            空調系_ビルマル_その他の性能 = マルチエアコン_その他室外機,
            空調系_ビルマル_パッケージ形 = パッケージエアコン_室外機,
            空調系_ビルマル_パッケージ形_その他の性能 = パッケージエアコン_その他室外機,
            空調系_室内 = 空調機_室内機,
            空調系_室内_天カセ_ビルマルのみ = 天井1方向カセット形,
            空調系_室内_天カセ2_ビルマルのみ = 天井2方向カセット形,
            空調系_室内_天カセ4 = 天井4方向カセット形,
            空調系_室内_天ビル = 天井ビルトイン形,
            空調系_室内_壁ビル = 壁ビルトイン形,
            空調系_室内_壁掛 = 壁掛形,
            空調系_室内_天井埋込 = 天井埋込形,
            空調系_室内_天吊 = 天吊形,
            空調系_室内_天吊_厨房用 = 天吊形_厨房用,
            空調系_室内_天吊ダクト = 天吊ダクト形,
            空調系_室内_床置直吹 = 床置直吹形,
            空調系_室内_床置直吹_横型露出 = 床置直吹形_横型露出,
            空調系_室内_床置直吹_横型隠蔽 = 床置直吹形_横型隠蔽,
            空調系_室内_床置直吹_アンダーフロア = 床置直吹形_アンダーフロア,
            空調系_室内_床置直吹_縦型露出 = 床置直吹形_縦型露出,
            空調系_室内_床置直吹_縦型隠蔽 = 床置直吹形_縦型隠蔽,
            空調系_室内_床置ダクト = 床置ダクト形,
            空調系_室内_ウォールスルー形 = ウォールスルー形,
            空調系_室内_その他の性能 = その他室内機,
            換気系_給気 = 給気_ファン,
            換気系_給気_天井扇 = 給気_天井扇,
            換気系_給気_有圧換気扇 = 給気_有圧換気扇,
            換気系_給気_その他の性能 = 給気_その他送風機,
            換気系_排気 = 排気_ファン,
            換気系_排気_天井扇 = 排気_天井扇,
            換気系_排気_有圧換気扇 = 排気_有圧換気扇,
            換気系_排気_その他の性能 = 排気_その他送風機,
            換気系_給排同時 = 給排同時_ファン,
            換気系_給排同時_天井扇 = 給排同時_天井扇,
            換気系_給排同時_有圧換気扇 = 給排同時_有圧換気扇,
            換気系_給排同時_その他の性能 = 給排同時_その他送風機,
            換気系_全熱交換器 = 全熱交換器,
            換気系_顕熱交換器 = 顕熱交換器,
            /// <summary>
            /// This alias, and 外気処理機 further down, both resolve to the variant with return air,
            /// total heat exchange and no humidifier (206010010).
            /// </summary>
            換気系_外気処理機 = 外気処理機_RAあり_全熱交換あり_加湿なし,
            換気系_外気処理機_RAあり_全熱交換あり_加湿あり = 外気処理機_RAあり_全熱交換あり_加湿あり,
            換気系_外気処理機_RAあり_全熱交換なし_加湿なし = 外気処理機_RAあり_全熱交換なし_加湿なし,
            換気系_外気処理機_RAあり_全熱交換なし_加湿あり = 外気処理機_RAあり_全熱交換なし_加湿あり,
            換気系_外気処理機_RAなし_加湿なし = 外気処理機_RAなし_加湿なし,
            換気系_外気処理機_RAなし_加湿あり = 外気処理機_RAなし_加湿あり,
            換気系_その他の性能 = その他送風機,
            換気システム = 送風機,
            // ユーザー換気機器の区分 (VAPP_大中分類_小分類)
            VAPP_00101_0010 = 給気_ファン,
            VAPP_00101_0020 = 給気_天井扇,
            VAPP_00101_0030 = 給気_有圧換気扇,
            VAPP_00101_0900 = 給気_その他送風機,
            VAPP_00201_0010 = 排気_ファン,
            VAPP_00201_0020 = 排気_天井扇,
            VAPP_00201_0030 = 排気_有圧換気扇,
            VAPP_00201_0900 = 排気_その他送風機,
            VAPP_00301_0010 = 給排同時_ファン,
            VAPP_00301_0020 = 給排同時_天井扇,
            VAPP_00301_0030 = 給排同時_有圧換気扇,
            VAPP_00301_0900 = 給排同時_その他送風機,
            VAPP_00401_0010 = 全熱交換器,
            VAPP_00501_0010 = 顕熱交換器,
            VAPP_00601_0010 = 外気処理機_RAあり_全熱交換あり_加湿なし,
            VAPP_00601_0011 = 外気処理機_RAあり_全熱交換あり_加湿あり,
            VAPP_00601_0012 = 外気処理機_RAあり_全熱交換なし_加湿なし,
            VAPP_00601_0013 = 外気処理機_RAあり_全熱交換なし_加湿あり,
            VAPP_00601_0020 = 外気処理機_RAなし_加湿なし,
            VAPP_00601_0021 = 外気処理機_RAなし_加湿あり,
            // 室外機
            VrfHeatPump = マルチエアコン_EHP室外機,
            VrfGasHeatPump = マルチエアコン_GHP室外機,
            GHPユニット = マルチエアコン_GHP室外機,
            空調設備 = マルチエアコン_EHP室外機,
            PAC室外機 = パッケージエアコン_室外機,
            パッケージエアコン = パッケージエアコン_室外機,
            // 取込 (ＭＥＬ－ＢＩＭ集計表) の機器名称に当てる区分
            室内機_カセット形 = 天井4方向カセット形,
            室内機_カセット形2方向 = 天井2方向カセット形,
            室内機_天井吊り露出 = 天吊形,
            室内機_天井吊り厨房 = 天吊形_厨房用,
            室内機_天井吊り隠ぺい片ダクト = 天井埋込形,
            室内機_天井吊り隠ぺい両ダクト = 天吊ダクト形,
            室内機_壁掛露出 = 壁掛形,
            室内機_床置露出縦形 = 床置直吹形_縦型露出,
            室内機_床置露出横形 = 床置直吹形_横型露出,
            室内機_床置隠ぺい横形 = 床置直吹形_横型隠蔽,
            全熱交換器_天井カセット = 全熱交換器,
            外気処理機 = 外気処理機_RAあり_全熱交換あり_加湿なし,
            外気処理エアコン = 外気処理機_RAなし_加湿なし,
            // 送風機は表に区分を持たず (0)、給気・排気・給排気の区分から既定の区分が決まる
            空調設備2 = None,
            /// <summary>
            /// The value, not the name, decides the category: Multipurpose is the supply fan,
            /// Ventilation the exhaust fan, and AirConditioner the combined supply and exhaust fan.
            /// </summary>
            Multipurpose = 給気_ファン,
            Ventilation = 排気_ファン,
            AirConditioner = 給排同時_ファン,
            給気口 = 給気_その他送風機,
            排気口 = 排気_その他送風機,
            給気ﾌｧﾝ = 給気_ファン,
            排気ﾌｧﾝ = 排気_ファン,
            給排気同時ﾌｧﾝ = 給排同時_ファン,
            空調給気ﾌｧﾝ = 外気処理機_RAなし_加湿なし,
            大風量空調給気ﾌｧﾝ = 外気処理機_RAなし_加湿あり,
            顕熱外調機RA取入 = 外気処理機_RAあり_全熱交換なし_加湿なし,
            全熱外調機RA取入 = 外気処理機_RAあり_全熱交換あり_加湿なし,
            ｾﾝﾄﾗﾙ換気第２種 = 顕熱交換器,

            // 旧版のファイルが持つ室内機の区分 (室内機の範囲内。ProjectFileVersionUp が設置場所種別に読み替える)
            床置形200V_1_2f_50Hz = 102019001,
            床置形200V_1_2f_60Hz = 102019002,
            三相_200V_50Hz = 102019003,
            三相_200V_60Hz = 102019004,
            三相_400V_50Hz = 102019005,
            天吊型単相_200V_50Hz = 102019011,
            天吊型単相200V_60Hz = 102019012,
            天カセ型単相_200V_50Hz = 102019013,
            天カセ型単相_200V_60Hz = 102019014,
            高静圧形20PCハイスタティック_単相200V_50Hz = 102019015,
            ハウジングセット_天井カセット200V_50Hz = 102019021,
            ハウジングセット_天井カセット200V_60Hz = 102019022,
            ハウジングセット_全熱交ユニット200V_50Hz = 102019023,
            ハウジングセット_全熱交ユニット200V_60Hz = 102019024,
            ハウジングセット_天井埋込200V_50Hz = 102019025,
            ハウジングセット_天井埋込200V_60Hz = 102019026,
            ハウジングセット_壁掛 = 102019027,
            ハウジングセット_床置 = 102019028,
        }

        /// <summary>
        /// A separate, coarser code set; it does not share values with EqCategoryCodes.
        /// </summary>
        public enum ApplianceCategoryCodes
        {
            /// <summary>
            /// None is 0. Every other base value is a multiple of 10, and the thousands digit gives
            /// the group, e.g. 1010 and 1020 are variants under 1000.
            /// </summary>
            None,
            パッケージエアコン_室外機 = 1000,
            パッケージエアコン_室外機_マルチ = 1010,
            パッケージエアコン_室外機_GHP = 1020,
            パッケージエアコン_室内機 = 1100,
            外気処理機_全熱交換なし = 2000,
            外気処理機_全熱交換あり = 2010,
            全熱交換器 = 3000,
            顕熱交換器 = 3010,
            送風機_給排気 = 4000,
            送風機_給気 = 4010,
            送風機_排気 = 4020,

            // 別名 (値は上の区分と同じ)
            PackageAcType1 = パッケージエアコン_室外機,
            空調室外機_パッケージ = パッケージエアコン_室外機,
            DoubleFlowMultiOutdoor = パッケージエアコン_室外機,
            /// <summary>
            /// Both enums have a member named VrfHeatPump, but this one is 1010 while the one in
            /// EqCategoryCodes is 101010010, so a plain integer cast from one enum to the other
            /// does not keep the category.
            /// </summary>
            VrfHeatPump = パッケージエアコン_室外機_マルチ,
            空調室外機_マルチ = パッケージエアコン_室外機_マルチ,
            SingleFlowMultiOutdoor = パッケージエアコン_室外機_マルチ,
            VrfGasHeatPump = パッケージエアコン_室外機_GHP,
            空調室外機_ビルマルチ = パッケージエアコン_室外機_GHP,
            空調室内機 = パッケージエアコン_室内機,
            MultiIndoor = パッケージエアコン_室内機,
            外気処理機 = 外気処理機_全熱交換なし,
            OutdoorAirTreatmentWithOtherAir = 外気処理機_全熱交換なし,
            Z_AIR_TREATMENT_FAN = 外気処理機_全熱交換なし,
            送風機_00 = 外気処理機_全熱交換なし,
            外気処理機RA = 外気処理機_全熱交換あり,
            OutdoorAirTreatmentWithReturnAir = 外気処理機_全熱交換あり,
            Z_EXHAUST_AIR_TREATMENT_FAN = 外気処理機_全熱交換あり,
            外調機02 = 外気処理機_全熱交換あり,
            全熱交換機 = 全熱交換器,
            TotalHeatExchanger = 全熱交換器,
            Z_TOTAL_EXCHANGER = 全熱交換器,
            全熱交換機00 = 全熱交換器,
            SensibleHeatExchanger = 顕熱交換器,
            Z_SENSIBLE_EXCHANGER = 顕熱交換器,
            全熱交24時換気付 = 顕熱交換器,
            給排同時ファン = 送風機_給排気,
            SupplyAndExhaustFan = 送風機_給排気,
            Z_SUPPLY_AND_EXHAUST_FAN = 送風機_給排気,
            給気排気ファン_00 = 送風機_給排気,
            /// <summary>
            /// RoomAirConditioner and LightingExhFan resolve to 4000, the combined supply and
            /// exhaust fan, whatever their names suggest.
            /// </summary>
            RoomAirConditioner = 送風機_給排気,
            LightingExhFan = 送風機_給排気,
            給気ファン = 送風機_給気,
            SupplyFan = 送風機_給気,
            Z_F_SUPPLY = 送風機_給気,
            給気ファン_10 = 送風機_給気,
            FreshAirFan = 送風機_給気,
            排気ファン = 送風機_排気,
            ExhaustFan = 送風機_排気,
            Z_F_EXHAUST = 送風機_排気,
            排気ファン_20 = 送風機_排気,
            SmokeControlFan = 送風機_排気,

            // 旧版のファイルが持つ給気だけの送風機の区分 (OldVersionImportLogic が給気側の節点に読み替える)
            CookingUnit = 4030,
            AirWasherUnit = 4040,
            SmokeAirUnit = 4050,
            Blowout_UnpackingRoom1 = 4060,
        }

        public enum VAcTypes
        {
            /// <summary>
            /// None is 0, 換気機器 is 1 and 空調機器 is 2; every alias below resolves to 1 or 2.
            /// </summary>
            None,
            換気機器,
            空調機器,
            // 別名 (値は上の種別と同じ)
            V = 換気機器,
            VSystem = 換気機器,
            VAppliance = 換気機器,
            EquipmentVentilation = 換気機器,
            VAC = 換気機器,
            /// <summary>
            /// ACUnit and OUT_AND_INDOOR resolve to 換気機器 (1), not to 空調機器, so code that tests the
            /// value treats them as ventilation.
            /// </summary>
            ACUnit = 換気機器,
            OUT_AND_INDOOR = 換気機器,
            AC = 空調機器,
            ACSystem = 空調機器,
            AcAppliance = 空調機器,
            AHU = 空調機器,
            AirHandlingUnit = 空調機器,
            VRF = 空調機器,
            系統 = 空調機器,
            ACコンポ = 空調機器,
            ACAC = 空調機器,
            HAUnit = 空調機器,
            電動 = 空調機器,
            OUTDOOR_COMBINATION = 空調機器,
            OneToMulti = 空調機器,
        }

        public enum AcConfigurationTypes
        {
            None,
            室外機,
            室内機,
            /// <summary>
            /// OutdoorAir is an alias of 室外機, value 1.
            /// </summary>
            OutdoorAir = 室外機,
        }

        public enum AcIndoorLocationTypes
        {
            None,
            天井内,
            天吊_壁,
            床,
            // 別名 (値は上の種別と同じ)
            無し = None,
            Ceiling = 天井内,
            室内 = 天井内,
            天井埋め込み = 天井内,
            上部 = 天井内,
            ハウジング = 天井内,
            Wall = 天吊_壁,
            WallMounted = 天吊_壁,
            WallType = 天吊_壁,
            壁掛け = 天吊_壁,
            天吊 = 天吊_壁,
            Floor = 床,
            FloorStand = 床,
            床置き = 床,
            床吊 = 床,
        }

        /// <summary>
        /// Holds three entries, one for each location other than None. Enum.ToString on a value
        /// with aliases may return any alias name, so display text comes from this table instead.
        /// </summary>
        public static KeyValuePair<AcIndoorLocationTypes, string>[] AcIndoorLocationTypeNames { get;} = new KeyValuePair<AcIndoorLocationTypes, string>[]
        {
         new KeyValuePair<AcIndoorLocationTypes, string>(AcIndoorLocationTypes.天井内, "天井内"),
         new KeyValuePair<AcIndoorLocationTypes, string>(AcIndoorLocationTypes.天吊_壁, "天吊または壁"),
         new KeyValuePair<AcIndoorLocationTypes, string>(AcIndoorLocationTypes.床, "床"),
        };

        public enum AcCapacityTypes
        {
            /// <summary>
            /// None is 0, then 冷房専用 1, 暖房専用 2, 冷暖切替 3 and 冷暖フリー 4; the aliases below resolve to
            /// those four.
            /// </summary>
            None,
            冷房専用,
            暖房専用,
            冷暖切替,
            冷暖フリー,
            // 別名 (値は上の種別と同じ)
            冷房 = 冷房専用,
            冷房機 = 冷房専用,
            冷房能力 = 冷房専用,
            Cooling = 冷房専用,
            暖房 = 暖房専用,
            暖房機 = 暖房専用,
            暖房能力 = 暖房専用,
            Heating = 暖房専用,
            冷暖房兼用能力 = 冷暖切替,
            暖房冷房兼用能力 = 冷暖フリー,
        }

        /// <summary>
        /// Starts with None mapped to an empty string so a list can show a blank choice;
        /// AcIndoorLocationTypeNames has no such entry.
        /// </summary>
        public static IEnumerable<KeyValuePair<AcCapacityTypes, string>> AcCapacityTypeNames { get;} = new  KeyValuePair<AcCapacityTypes, string>[]
        {
         new KeyValuePair<AcCapacityTypes, string>(AcCapacityTypes.None,""),
         new KeyValuePair<AcCapacityTypes, string>(AcCapacityTypes.冷房専用, "冷房専用"),
         new KeyValuePair<AcCapacityTypes, string>(AcCapacityTypes.暖房専用, "暖房専用"),
         new KeyValuePair<AcCapacityTypes, string>(AcCapacityTypes.冷暖切替, "冷暖切替"),
         new KeyValuePair<AcCapacityTypes, string>(AcCapacityTypes.冷暖フリー, "冷暖フリー"),
        };

        /// <summary>
        /// 機器の電源周波数
        /// </summary>
        public enum AppliancePowerSupplyFrequencys
        {
            /// <summary>
            /// None marks "not yet computed" for ApplianceSpec.PowerSupplyFrequency, so it must
            /// stay the default value.
            /// </summary>
            None,
            /// <summary>
            /// Value50Hz is 1, Value60Hz 2 and Value50_60Hz 3.
            /// </summary>
            Value50Hz,
            Value60Hz,
            Value50_60Hz,
            // 別名 (値は上の周波数と同じ)
            Hz50 = Value50Hz,
            P50Hz = Value50Hz,
            Hz50Frequency = Value50Hz,
            Hz60 = Value60Hz,
            P60Hz = Value60Hz,
            Hz60Frequency = Value60Hz,
            /// <summary>
            /// Dual and Common resolve to 3, the dual-frequency value.
            /// </summary>
            Dual = Value50_60Hz,
            P50_60Hz = Value50_60Hz,
            Hz50and60Frequency = Value50_60Hz,
            Common = Value50_60Hz,
        }

        /// <summary>
        /// EqData joins this name to the equipment data folder to get the current data folder; the
        /// figure folder and the info file are joined under that folder in turn.
        /// </summary>
        public static readonly string EqDataCurrentDirName = "Current";
        public static readonly string EqDataDownloadDirName = "Download";
        public static readonly string EqDataInfoFileName = "EqDataInfo.json";
        public static readonly string EqDataReleaseInfosFileName = "_eqdata_release_infos.csv";
        public static readonly string FigureDirName = "Figures";
        /// <summary>
        /// EqData joins this file name to the figure folder path to find the figure entity data it
        /// loads.
        /// </summary>
        public static readonly string FigureEntityFileName = "FigureEntity.dat";
    }
}
