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
            None,

            // 空調機
            空調機 = 100000000,

            空調機_室外機 = 101000000,
            マルチエアコン_EHP室外機 = 101010010,
            マルチエアコン_GHP室外機 = 101010020,
            マルチエアコン_その他室外機 = 101010900,
            パッケージエアコン_室外機 = 101020010,
            パッケージエアコン_その他室外機 = 101020900,

            空調機_室内機 = 102000000,
            天井1方向カセット形 = 102010010,
            天井2方向カセット形 = 102010020,
            天井4方向カセット形 = 102010030,
            天井ビルトイン形 = 102010050,
            壁ビルトイン形 = 102010060,
            壁掛形 = 102010070,
            天井埋込形 = 102010080,
            天吊形 = 102010090,
            天吊形_厨房用 = 102010091,
            天吊ダクト形 = 102010092,
            床置直吹形 = 102010100,
            床置直吹形_横型露出 = 102010101,
            床置直吹形_横型隠蔽 = 102010102,
            床置直吹形_アンダーフロア = 102010103,
            床置直吹形_縦型露出 = 102010104,
            床置直吹形_縦型隠蔽 = 102010105,
            床置ダクト形 = 102010110,
            ウォールスルー形 = 102010120,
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
            外気処理機_RAあり_全熱交換あり_加湿なし = 206010010,
            外気処理機_RAあり_全熱交換あり_加湿あり = 206010011,
            外気処理機_RAあり_全熱交換なし_加湿なし = 206010012,
            外気処理機_RAあり_全熱交換なし_加湿あり = 206010013,
            外気処理機_RAなし_加湿なし = 206010020,
            外気処理機_RAなし_加湿あり = 206010021,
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
        }

        /// <summary>
        /// A separate, coarser code set; it does not share values with EqCategoryCodes.
        /// </summary>
        public enum ApplianceCategoryCodes
        {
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
        }

        public enum VAcTypes
        {
            None,
            換気機器,
            空調機器
        }

        public enum AcConfigurationTypes
        {
            None,
            室外機,
            室内機
        }

        public enum AcIndoorLocationTypes
        {
            None,
            天井内,
            天吊_壁,
            床
        }

        public static KeyValuePair<AcIndoorLocationTypes, string>[] AcIndoorLocationTypeNames { get;} = new KeyValuePair<AcIndoorLocationTypes, string>[]
        {
         new KeyValuePair<AcIndoorLocationTypes, string>(AcIndoorLocationTypes.天井内, "天井内"),
         new KeyValuePair<AcIndoorLocationTypes, string>(AcIndoorLocationTypes.天吊_壁, "天吊または壁"),
         new KeyValuePair<AcIndoorLocationTypes, string>(AcIndoorLocationTypes.床, "床"),
        };

        public enum AcCapacityTypes
        {
            None,
            冷房専用,
            暖房専用,
            冷暖切替,
            冷暖フリー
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
            Value50Hz,
            Value60Hz,
            Value50_60Hz,
        }

        public static readonly string EqDataCurrentDirName = "Current";
        public static readonly string EqDataDownloadDirName = "Download";
        public static readonly string EqDataInfoFileName = "EqDataInfo.json";
        public static readonly string EqDataReleaseInfosFileName = "_eqdata_release_infos.csv";
        public static readonly string FigureDirName = "Figures";
        public static readonly string FigureEntityFileName = "FigureEntity.dat";
    }
}
