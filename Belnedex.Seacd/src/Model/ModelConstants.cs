using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Reflection;
using System.Drawing;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 定数クラスです。
    /// </summary>
    public static class ModelConstants
    {
        #region enum定義

        /// <summary>
        /// 計算区分を表す列挙型です。
        /// </summary>
        public enum AirConditionCalcTypes
        {
            /// <summary>
            /// 空
            /// </summary>
            [Display(Name = "")]
            None = 0,

            /// <summary>
            /// 冷暖房負荷
            /// </summary>
            [Display(Name = "冷暖房負荷")]
            冷暖房負荷 = 1,

            /// <summary>
            /// 冷房負荷のみ
            /// </summary>
            [Display(Name = "冷房負荷のみ")]
            冷房負荷のみ = 2,

            /// <summary>
            /// 暖房負荷のみ
            /// </summary>
            [Display(Name = "暖房負荷のみ")]
            暖房負荷のみ = 3,

            /// <summary>
            /// 全空調使用時間平均（R6 負荷計算の 全空調使用時間平均最大値）
            /// </summary>
            [Display(Name = "全空調使用時間平均")]
            全空調使用時間平均 = 4,
        }

        /// <summary>
        /// 風量の出力区分を表す列挙型です。
        /// </summary>
        public enum AirVolumeOutput
        {
            /// <summary>
            /// 無効値
            /// </summary>
            None = 0,

            /// <summary>
            /// 機器仕様
            /// </summary>
            機器仕様 = 1,

            /// <summary>
            /// 設計風量・静圧
            /// </summary>
            設計風量_静圧 = 2,
        }

        /// <summary>
        /// 出力タイプを表す列挙型です。
        /// </summary>
        public enum ExportTypes
        {
            /// <summary>
            /// 無効値
            /// </summary>
            [Display(Name = "")]
            None = 0,

            /// <summary>
            /// MEL-BIM入力データ
            /// </summary>
            [Display(Name = "MEL-BIM入力データ")]
            MELBIM入力データ = 1,
        }

        /// <summary>
        /// 階区分を表す列挙型です。
        /// </summary>
        public enum FloorTypes
        {
            /// <summary>
            /// 空
            /// </summary>
            [Display(Name = "")]
            None = 0,

            /// <summary>
            /// 地上階
            /// </summary>
            [Display(Name = "地上階")]
            地上階 = 1,

            /// <summary>
            /// 地下階
            /// </summary>
            [Display(Name = "地下階")]
            地下階 = 2,

            /// <summary>
            /// 塔屋階
            /// </summary>
            [Display(Name = "塔屋階")]
            塔屋階 = 3,

            /// <summary>
            /// 屋上
            /// </summary>
            [Display(Name = "屋上")]
            屋上 = 4,
        }

        /// <summary>
        /// 灯具形式区分を表す列挙型です。
        /// </summary>
        public enum LightingFormTypes
        {
            /// <summary>
            /// 空
            /// </summary>
            [Display(Name = "")]
            None = 0,

            /// <summary>
            /// 蛍光灯 下面開放形
            /// </summary>
            [Display(Name = "蛍光灯 下面開放形")]
            蛍光灯_下面開放形 = 1,

            /// <summary>
            /// 蛍光灯 ルーバー有
            /// </summary>
            [Display(Name = "蛍光灯 ルーバー有")]
            蛍光灯_ルーバー有 = 2,

            /// <summary>
            /// 蛍光灯 アクリルカバー有
            /// </summary>
            [Display(Name = "蛍光灯 アクリルカバー有")]
            蛍光灯_アクリルカバー有 = 3,

            /// <summary>
            /// LED 下面開放形
            /// </summary>
            [Display(Name = "LED 下面開放形")]
            LED_下面開放形 = 4,

            /// <summary>
            /// LED ルーバー有
            /// </summary>
            [Display(Name = "LED ルーバー有")]
            LED_ルーバー有 = 5,
        }

        /// <summary>
        /// 照合条件を表す列挙型です。
        /// </summary>
        public enum MatchConditions
        {
            /// <summary>
            /// 「階」、「室番号」、「室名」すべて
            /// </summary>
            [Display(Name = "「階」、「室番号」、「室名」が一致")]
            HitAll = 0,

            /// <summary>
            /// 「階」、「室番号」
            /// </summary>
            [Display(Name = "「階」、「室番号」が一致")]
            HitFloorRoomNumber = 1,

            /// <summary>
            /// 「階」、「室名」
            /// </summary>
            [Display(Name = "「階」、「室名」が一致")]
            HitFloorRoomName = 2,
        }

        /// <summary>
        /// 用紙サイズ区分
        /// </summary>
        public enum PaperSizeTypes
        {
            /// <summary>
            /// 無効値
            /// </summary>
            None = 0,

            /// <summary>
            /// A1
            /// </summary>
            A1 = 1,

            /// <summary>
            /// A2
            /// </summary>
            A2 = 2,

            /// <summary>
            /// A3
            /// </summary>
            A3 = 3,

            /// <summary>
            /// A4
            /// </summary>
            A4 = 4,

        }

        /// <summary>
        /// 電源周波数区分を表す列挙型です。
        /// </summary>
        public enum PowerSupplyFrequencys
        {
            /// <summary>
            /// 空
            /// </summary>
            [Display(Name = "")]
            None = 0,

            /// <summary>
            /// 50Hz
            /// </summary>
            [Display(Name = "50Hz")]
            Value50Hz = 1,

            /// <summary>
            /// 60Hz
            /// </summary>
            [Display(Name = "60Hz")]
            Value60Hz = 2,
        }
        
        /// <summary>
        /// 帳票の種別を表す列挙型です。
        /// </summary>
        public enum ReportTypes
        {
            /// <summary>
            /// 無効値
            /// </summary>
            None = 0,

            /// <summary>
            /// エアフロー図
            /// </summary>
            エアフロー図 = 1,

            /// <summary>
            /// 空調系統図
            /// </summary>
            空調系統図 = 2,

            /// <summary>
            /// 空調機器表
            /// </summary>
            空調機器表 = 3,

            /// <summary>
            /// 換気機器表
            /// </summary>
            換気機器表 = 4,

            /// <summary>
            /// 室負荷集計表
            /// </summary>
            室負荷集計表 = 5,

            /// <summary>
            /// 空調機器選定表
            /// </summary>
            空調機器選定表 = 6,

            /// <summary>
            /// 換気計算書
            /// </summary>
            換気計算書 = 7,

            /// <summary>
            /// 換気量の算定
            /// </summary>
            換気量の算定 = 8,

            /// <summary>
            /// 機器集計表
            /// </summary>
            機器集計表 = 9,
            
            /// <summary>
            /// 空調機器一覧表
            /// </summary>
            空調機器一覧表 = 10,

            /// <summary>
            ///  換気機器一覧表
            /// </summary>
            換気機器一覧表 = 11,

            /// <summary>
            /// ガラリリスト
            /// </summary>
            ガラリリスト = 12,

            /// <summary>
            /// PQ線図
            /// </summary>
            PQ線図 = 13,

            /// <summary>
            /// マスターデータ機器一覧表
            /// </summary>
            マスターデータ機器一覧表 = 14,

            /// <summary>
            /// 全データ出力集計表
            /// </summary>
            全データ出力集計表 = 15,
        }

        /// <summary>
        /// 換気方法を表す列挙型です。
        /// </summary>
        public enum VentilationTypes
        {
            /// <summary>
            /// 空
            /// </summary>
            [Display(Name = "")]
            None = 0,

            /// <summary>
            /// 一種換気
            /// </summary>
            [Display(Name = "第1種")]
            一種 = 1,

            /// <summary>
            /// 二種換気
            /// </summary>
            [Display(Name = "第2種")]
            二種 = 2,

            /// <summary>
            /// 三種換気
            /// </summary>
            [Display(Name = "第3種")]
            三種 = 3,

            /// <summary>
            /// 自然換気
            /// </summary>
            [Display(Name = "自然換気")]
            自然換気 = 4,

            /// <summary>
            /// 常時居住UA値（負荷エリアに属する室では使えない）
            /// </summary>
            [Display(Name = "常時居住UA値")]
            常時居住UA値 = 5,
        }

        /// <summary>
        /// 換気扇用途を表す列挙型です。
        /// </summary>
        public enum VDuctAirSectionTypes
        {
            /// <summary>
            /// Has no Display attributes, unlike the parallel VSystemAirSectionTypes, so any
            /// display-name lookup over it finds none.
            /// </summary>
            None = 0,
            給気 = 1,
            排気 = 2,
        }

        /// <summary>
        /// 換気扇詳細用途を表す列挙型です。
        /// </summary>
        public enum VDuctSpecificTypes
        {
            /// <summary>
            /// 無効
            /// </summary>
            None = 0,

            /// <summary>
            /// パス
            /// </summary>
            パス = 1,

            /// <summary>
            /// 自然
            /// </summary>
            自然 = 2,

            /// <summary>
            /// 室内排気
            /// </summary>
            室内排気 = 3,

            /// <summary>
            /// 空調（旧バージョンの空調ダクト）
            /// </summary>
            空調 = 4,
        }

        /// <summary>
        /// 室（Ver1.0 の換気系統図の室）の換気の受け方を表す列挙型です。
        /// </summary>
        public enum VDaipPatternTypes
        {
            /// <summary>
            /// 単独ルーム（透過ダクトで他の室から換気を受けない室）
            /// </summary>
            単独ルーム = 0,

            /// <summary>
            /// 直下透過相対換気ルーム（下に並ぶ室から透過ダクトで換気を受ける室）
            /// </summary>
            直下透過相対換気ルーム = 1,

            /// <summary>
            /// 上方透過相対換気ルーム（上に並ぶ室から透過ダクトで換気を受ける室）
            /// </summary>
            上方透過相対換気ルーム = 2,
        }

        /// <summary>
        /// エアフロー出力順設定種類を表す列挙型です。
        /// </summary>
        public enum VFOutputOrderTypes
        {
            /// <summary>
            /// 無効値
            /// </summary>
            None = 0,

            /// <summary>
            /// 室ごとに出力
            /// </summary>
            室ごとに出力 = 1,

            /// <summary>
            /// 給気排気順に出力
            /// </summary>
            給気_排気順に出力 = 2,
        }

        /// <summary>
        /// エアフロー種類を表す列挙型です。
        /// </summary>
        public enum VSystemAirSectionTypes
        {
            /// <summary>
            /// 空
            /// </summary>
            [Display(Name = "")]
            None = 0,

            /// <summary>
            /// 給気
            /// </summary>
            [Display(Name = "給気")]
            給気 = 1,

            /// <summary>
            /// 排気
            /// </summary>
            [Display(Name = "排気")]
            排気 = 2,

            /// <summary>
            /// 給排気
            /// </summary>
            [Display(Name = "給排気")]
            給排気 = 3,
        }

        /// <summary>
        /// 年版を表す列挙型です。
        /// </summary>
        public enum StabroNumbers
        {
            /// <summary>
            /// Members take the publication year as their value, for example 令和03年版 = 2021. Values
            /// are compared and stored as they stand, so they must not be renumbered. None has no
            /// Display attribute.
            /// </summary>
            None = 0,

            /// <summary>
            /// 平成27年版
            /// </summary>
            [Display(Name = "平成27年版")]
            平成27年版 = 2015,

            /// <summary>
            /// 平成30年版
            /// </summary>
            [Display(Name = "平成30年版")]
            平成30年版 = 2018,

            /// <summary>
            /// 令和3年版
            /// </summary>
            [Display(Name = "令和3年版")]
            令和03年版 = 2021,

            /// <summary>
            /// 令和6年版
            /// </summary>
            [Display(Name = "令和6年版")]
            令和06年版 = 2024,
        }

        /// <summary>
        /// 設計用外気条件(冷房)の時刻を表す列挙型です。
        /// </summary>
        public enum TimeTypes
        {
            /// <summary>
            /// No explicit values: the implicit 0 to 3 are used directly as array indexes into
            /// OutdoorConditionMaster's timeCooling. Reordering these members or inserting a new
            /// one shifts which stored temperature each property returns.
            /// </summary>
            Time9,
            Time12,
            Time14,
            Time16,
        }

        /// <summary>
        /// マスターデータ選定の自動選定対象。
        /// </summary>
        public enum AutoSelectionTargets
        {
            /// <summary>
            /// None carries no Display attribute, while 能力_1台固定 and 能力 share the display name 能力,
            /// so a list built from display names shows two identical entries.
            /// </summary>
            None = 0,

            /// <summary>
            /// 手動。
            /// </summary>
            [Display(Name = "手動")]
            手動 = 1,

            /// <summary>
            /// 能力手動指定（一台固定）。
            /// </summary>            
            [Display(Name = "能力")]
            能力_1台固定 = 2,

            /// <summary>
            /// 能力／最小台数。
            /// </summary>
            [Display(Name = "最小台数")]
            最小台数 = 3,

            /// <summary>
            /// 能力。
            /// </summary>
            [Display(Name = "能力")]
            能力 = 4,

            /// <summary>
            /// 台数。
            /// </summary>
            [Display(Name = "台数")]
            台数 = 5,

            /// <summary>
            /// 仕様の直接入力（自動選定しない）。
            /// </summary>
            [Display(Name = "直接入力")]
            OnlyDirectInput = 6,

            /// <summary>
            /// 能力（パッケージ品番確定、設置場所別）。
            /// </summary>
            [Display(Name = "能力")]
            能力_パッケージ品番確定_設置場所別 = 7,
        }

        /// <summary>
        /// 機器メーカー区分
        /// </summary>
        public enum ApplianceMakerTypes
        {
            /// <summary>
            /// Values are fixed integers that may be persisted; append new makers rather than
            /// renumbering.
            /// </summary>
            None = 0,

            /// <summary>
            /// 建築設備設計基準。
            /// </summary>
            建築設備設計基準 = 1,

            /// <summary>
            /// ダイキン。
            /// </summary>
            ダイキン = 2,

            /// <summary>
            /// パナソニック。
            /// </summary>
            パナソニック = 3,

            /// <summary>
            /// 東芝。
            /// </summary>
            東芝 = 4,

            /// <summary>
            /// 日立。
            /// </summary>
            日立 = 5
        }

        /// <summary>
        /// 作業画面のキーを表す列挙型です。
        /// </summary>
        public enum WorkViewKeys
        {
            /// <summary>
            /// Numbering starts at 1 and follows screen order; None=0 stands for no screen.
            /// </summary>
            None = 0,

            /// <summary>
            /// スタート
            /// </summary>
            スタート = 1,

            /// <summary>
            /// 建物概要
            /// </summary>
            建物概要 = 2,

            /// <summary>
            /// 諸元入力管理
            /// </summary>
            諸元入力 = 3,

            /// <summary>
            /// 換気機器設計
            /// </summary>
            換気機器設計 = 4,

            /// <summary>
            /// エアフロー
            /// </summary>
            エアフロー = 5,

            /// <summary>
            /// 換気簡易ダクト抵抗
            /// </summary>
            換気簡易ダクト抵抗 = 6,

            /// <summary>
            /// 機器選定
            /// </summary>
            換気機器選定 = 7,

            /// <summary>
            /// 負荷確認
            /// </summary>
            負荷確認 = 8,

            /// <summary>
            /// 空調機器機種選定
            /// </summary>
            空調選定 = 9,

            /// <summary>
            /// CAD出力プレビュー
            /// </summary>
            CAD出力プレビュー = 10,
        }
        /// <summary>
        /// マスタデータの詳細選定条件
        /// </summary>
        public enum AcUnitSelectionCriterias
        {
            /// <summary>
            /// Has no Display names, so these values are not bound to captions through
            /// DataAnnotations.
            /// </summary>
            None = 0,
            
            建築設備設計基準 = 1,
            
            メーカー補正係数基準 = 2
        }
        
        /// <summary>
        /// 機器選定のモード
        /// </summary>
        public enum SelectionModes
        {
            /// <summary>
            /// Enum values do not follow the circled numbering in the display names: 簡易選定モード (①) is
            /// 2, 簡易選定モード_熱負荷 (②) is 3, and 詳細選定モード (③) is 1. Sort by display name or by an
            /// explicit order, not by value.
            /// </summary>
            None = 0,

            /// <summary>
            /// 詳細選定モード
            /// </summary>
            [Display(Name = "③ 詳細計算 (負荷計算ソフトを使用)")]
            詳細選定モード = 1,

            /// <summary>
            /// 簡易選定モード
            /// </summary>
            [Display(Name = "① 簡易計算 (m²当たり直接入力)")]
            簡易選定モード = 2,

            /// <summary>
            /// 簡易選定モード（熱負荷）
            /// </summary>
            [Display(Name = "② 簡易計算 (構造体、ガラス日射直接入力)")]
            簡易選定モード_熱負荷 = 3,
        }

        /// <summary>
        /// 並び順を表す列挙型です。
        /// </summary>
        public enum SortOrderTypes
        {
            /// <summary>
            /// None means no ordering has been chosen.
            /// </summary>
            None = 0,

            /// <summary>
            /// 昇順。
            /// </summary>
            昇順 = 1,

            /// <summary>
            /// 降順。
            /// </summary>
            降順 = 2
        }

        /// <summary>
        /// 建物構造区分
        /// </summary>
        [Flags]
        public enum BuildingStructureTypes
        {
            /// <summary>
            /// This is a Flags enum, so each structure is its own bit and values can be combined.
            /// For example, 鉄筋コンクリート造 | 鉄骨造 = 1 | 4 = 5. New members must take the next unused
            /// power of two, 1 &lt;&lt; 5. その他 has no Display attribute.
            /// </summary>
            None = 0,

            /// <summary>
            /// 鉄筋コンクリート造
            /// </summary>
            [Display(Name = "鉄筋コンクリート造")]
            鉄筋コンクリート造 = 1 << 0,

            /// <summary>
            /// 鉄骨鉄筋コンクリート
            /// </summary>
            [Display(Name = "鉄骨鉄筋コンクリート造")]
            鉄骨鉄筋コンクリート造 = 1 << 1,

            /// <summary>
            /// 鉄骨造
            /// </summary>
            [Display(Name = "鉄骨造")]
            鉄骨造 = 1 << 2,

            /// <summary>
            /// 木造
            /// </summary>
            [Display(Name = "木造")]
            木造 = 1 << 3,

            /// <summary>
            /// その他
            /// </summary>
            その他 = 1 << 4,
        }

        /// <summary>
        /// 熱交換器の出力先を表す列挙型です。
        /// </summary>
        public enum HEXOutputFormatTypes
        {
            /// <summary>
            /// None means the output target is unset.
            /// </summary>
            None = 0,

            /// <summary>
            /// 空調機器表に表示
            /// </summary>
            空調機器表に表示 = 1,


            /// <summary>
            /// 換気機器表に表示
            /// </summary>
            換気機器表に表示 = 2,
        }

        /// <summary>
        /// 水平方向の配置を表す列挙型です。
        /// </summary>
        public enum HorizontalAlignments
        {
            // 空
            None = 0,

            /// <summary>
            /// 左揃え
            /// </summary>
            左揃え = 1,

            /// <summary>
            /// 中央揃え
            /// </summary>
            中央揃え = 2,

            /// <summary>
            /// 右揃え
            /// </summary>
            右揃え = 3,
        }

        /// <summary>
        /// ガスの種類を表す列挙型です。
        /// </summary>
        public enum GasTypes
        {
            /// <summary>
            /// The values are not contiguous: 都市ガス13A is 9, not 2. Code must not assume the range 0
            /// to 2 or use these values as indexes.
            /// </summary>
            None = 0,
            /// <summary>
            /// LPガス has the value 1.
            /// </summary>
            LPガス = 1,
            /// <summary>
            /// 都市ガス13A has the value 9.
            /// </summary>
            都市ガス13A = 9
        }
        #endregion

        #region 定数

        /// <summary>
        /// 階数の最小値はこの定数を使用してください。
        /// </summary>
        public const int MinFloorCount = 0;

        /// <summary>
        /// 地上階の最大値
        /// </summary>
        public const int MaxGroundFloorCount = 100;

        /// <summary>
        /// 延床面積の最大値
        /// </summary>
        public static readonly decimal MaxTotalFloorSpace = 999999999.99M;

        /// <summary>
        /// パイプ長の最大値
        /// </summary>
        public static readonly decimal MaxPipeLength = 999.99M;

        /// <summary>
        /// 暖房負荷時冷房負荷の最大値
        /// </summary>
        public static readonly decimal MaxIndoorCalcConditionCapacity = 99.9M;

        /// <summary>
        /// 熱交換効率の最大値
        /// </summary>
        public static readonly decimal MaxEnthalpyExchangeEfficiency = 100.0M;

        /// <summary>
        /// 地下階の最大値
        /// </summary>
        public const int MaxUnderGroundFloorCount = 10;

        /// <summary>
        /// 塔屋階の最大値
        /// </summary>
        public const int MaxPenthouseFloorCount = 9;

        /// <summary>
        /// 階数の最大値はこの定数を使用してください。
        /// </summary>
        public const int MaxFloorCount = 119;

        /// <summary>
        /// 階層の最大値
        /// </summary>
        public const int MaxFloorHierarchyCount = 99;

        /// <summary>
        /// 室外機容量比率の最大値
        /// </summary>
        public static readonly decimal MaxOutdoorApplianceCapacityRatio = 200;

        /// <summary>
        /// 顕熱比の最大値
        /// </summary>
        public static readonly decimal MaxSensibleHeatRatio = 100.0M;

        /// <summary>
        /// ユーザー使用項目入力数の最大値
        /// </summary>
        public const int MaxOutdoorUserDataCount = 100;

        /// <summary>
        /// 風量の最大値
        /// </summary>
        public static readonly decimal MaxAirVolume = 999999999;

        /// <summary>
        /// 機外静圧の最大値
        /// </summary>
        public static readonly decimal MaxStaticPressure = 9999;

        /// <summary>
        /// 室内機能力の最大値
        /// </summary>
        public static readonly decimal MaxAcCapacity = 9999.99M;

        /// <summary>
        /// エアコン使用項目入力数の最大値
        /// </summary>
        public const int MaxIndoorUserDataCount = 100;

        /// <summary>
        /// 機器種類が空調機器マルチ型であることを表します。
        /// </summary>
        public const string UserAcMultiTagName = "空調機器マルチ型";

        /// <summary>
        /// 機器種類が空調機器パッケージ型であることを表します。
        /// </summary>
        public const string UserAcPackageTagName = "空調機器パッケージ型";

        /// <summary>
        /// 機器種類が換気機器であることを表します。
        /// </summary>
        public const string UserVTagName = "換気機器";

        /// <summary>
        /// 機器名のデフォルト表示名
        /// ※ユーザー機器の登録画面で初期化する場合に使用
        /// </summary>
        public const string UserDefaultVEqName = "換気機器";

        /// <summary>
        /// 機器名のデフォルト表示名
        /// ※ユーザー機器の登録画面で初期化する場合に使用
        /// </summary>
        public const string UserDefaultAcMultiEqName = "マルチエアコン";

        /// <summary>
        /// 機器名のデフォルト表示名
        /// ※ユーザー機器の登録画面で初期化する場合に使用
        /// </summary>
        public const string UserDefaultAcPackageEqName = "パッケージエアコン";

        /// <summary>
        /// デフォルトのグループ名表示名
        /// ※ユーザー機器の登録画面で初期化する場合に使用
        /// </summary>
        public const string UserDefaultGroupName = "新しいグループ";

        /// <summary>
        /// 空調機器区分名
        /// </summary>
        public const string UserApplianceName = "ユーザー機器";

        /// <summary>
        /// 表示順（ユーザー機器）
        /// </summary>
        public const int UserViewOrder = 10000;

        /// <summary>
        /// ユーザー機器名が初期化生成した時に使用するイメージ画像（一般換気扇）
        /// </summary>
        public const string UserDefaultVImageFileName = "換気扇.png";

        /// <summary>
        /// ユーザー室外機名が初期化生成した時に使用するイメージ画像
        /// </summary>
        public const string UserDefaultOutdoorImageFileName = "EHP-01.png";

        /// <summary>
        /// ユーザー室内機名が初期化生成した時に使用するイメージ画像
        /// </summary>
        public const string UserDefaultIndoorImageFileName = "EHP-01-CK-4.png";

        /// <summary>
        /// ユーザー機器表で、換気扇グループを新規で追加した際の追加順レベルを表します。
        /// </summary>
        public const int UserVAddOffsetLevel = 2;

        /// <summary>
        /// ユーザー機器表で、マルチエアグループを新規で追加した際の追加順レベルを表します。
        /// </summary>
        public const int UserAcMultiAddOffsetLevel = 2;

        /// <summary>
        /// ユーザー機器表で、パッケージエアコングループを新規で追加した際の追加順レベルを表します。
        /// </summary>
        public const int UserAcPackageAddOffsetLevel = 3;

        /// <summary>
        /// 換気扇用ユーザー機器表で、表示するカラムの横幅のデフォルト値を表します。
        /// </summary>
        public const double UserVDefaultColumnWidth = 300;

        /// <summary>
        /// 空調機器用ユーザー機器表で、表示するカラムの横幅のデフォルト値を表します。（室外機側）
        /// </summary>
        public const double UserAcMultiOutdoorDefaultColumnWidth = 300;

        /// <summary>
        /// 空調機器用ユーザー機器表で、表示するカラムの横幅のデフォルト値を表します。（室内機側）
        /// </summary>
        public const double UserAcMultiIndoorDefaultColumnWidth = 300;

        /// <summary>
        /// 空調機器用ユーザー機器表で、表示するカラムの横幅のデフォルト値を表します。（パッケージ）
        /// </summary>
        public const double UserAcPackageDefaultColumnWidth = 300;

        /// <summary>
        /// マルチエアコンの室内機の最大数
        /// </summary>
        public const int AcMultiIndoorMaxCount = 99;

        /// <summary>
        /// ユーザー画面を表示した際に、使用するユーザー機器データファイル名を表します。。
        /// </summary>
        public const string UserEqDataFileName = "UserMaster_info.json";

        #region 機器番号

        /// <summary>
        /// マルチエアコンの機器番号の初期接頭辞
        /// </summary>
        public const string DefaultAppNumberPrefixMulti = "AC-";

        /// <summary>
        /// パッケージエアコンの機器番号の初期接頭辞
        /// </summary>
        public const string DefaultAppNumberPrefixPackage = "AC-";

        /// <summary>
        /// GHPの機器番号の初期接頭辞
        /// </summary>
        public const string DefaultAppNumberPrefixGHP = "AC-";

        /// <summary>
        /// 給気ファンの機器番号の初期接頭辞
        /// </summary>
        public const string DefaultAppNumberPrefixSupplyFan = "FS-";

        /// <summary>
        /// 排気ファンの機器番号の初期接頭辞
        /// </summary>
        public const string DefaultAppNumberPrefixExhaustFan = "FE-";

        /// <summary>
        /// 給排気ファンの機器番号の初期接頭辞
        /// </summary>
        public const string DefaultAppNumberPrefixSEFan = "FSE-";

        /// <summary>
        /// 全熱交換器の機器番号の初期接頭辞
        /// </summary>
        public const string DefaultAppNumberPrefixHex = "HEX-";

        /// <summary>
        /// SHEXの機器番号の初期接頭辞
        /// </summary>
        public const string DefaultAppNumberPrefixSHex = "SHEX-";

        /// <summary>
        /// OAUの機器番号の初期接頭辞
        /// </summary>
        public const string DefaultAppNumberPrefixOAU = "OAU-";

        /// <summary>
        /// OAGの機器番号の初期接頭辞
        /// </summary>
        public const string DefaultAppNumberPrefixOAG = "OAG-";

        /// <summary>
        /// EAGの機器番号の初期接頭辞
        /// </summary>
        public const string DefaultAppNumberPrefixEAG = "EAG-";

        /// <summary>
        /// 改行を表すテキスト
        /// </summary>
        public const string NewLineText = "|";

        /// <summary>
        /// 出力セットのデフォルト名
        /// </summary>
        public const string AppTableDefaultCustomName = "デフォルト";

        /// <summary>
        /// 現在の出力セットを表す名前
        /// </summary>
        public const string AppTableProjectCustomName = "<現在の出力セット>";

        #endregion

        #region 空調系統図

        #region エアフロー

        /// <summary>
        /// エアフローのシート名の最大文字数です。
        /// </summary>
        public const int MaxVAirflowSheetNameLength = 20;

        /// <summary>
        /// エアフローの機器記号の最大文字数です。
        /// </summary>
        public const int MaxVAirflowAppNumberLength = 35;

        /// <summary>
        /// エアフローの開口名の最大文字数です。
        /// </summary>
        public const int MaxVAirflowOpeningLength = 35;

        /// <summary>
        /// エアフローの室風量範囲の単位の数です。
        /// </summary>
        public const int VUnitCount = 3;

        /// <summary>
        /// エアフローの室風量範囲の入力値の最大値です。
        /// </summary>
        public const int MaxVRoomHeightSize = 3;

        /// <summary>
        /// エアフローのシートの数の最大値です。
        /// </summary>
        public const int MaxVAirflowSheet = 119;

        /// <summary>
        /// エアフローのページの数の最大値です。
        /// </summary>
        public const int MaxVAirflowPage = 30;

        /// <summary>
        /// エアフローの矩形図形の数の最大値です。
        /// </summary>
        public const int MaxVAirflowShape = 2000;

        /// <summary>
        /// エアフローのシート名の初期値です。
        /// </summary>
        public const string DefaultVAirflowSheetName = "新しいシート";

        /// <summary>
        /// エアフローの開口機器設定用ガラリ名の初期値です。
        /// </summary>
        public const string DefaultVDuctOpeningName = "ガラリ";

        #endregion

        /// <summary>
        /// 直管抵抗の初期値です。
        /// </summary>
        public static readonly decimal? DefaultVDuctStraightResistance = null;

        /// <summary>
        /// 局部抵抗率の初期値です。
        /// </summary>
        public static readonly decimal? DefaultVDuctLocalResistanceRate = null;

        /// <summary>
        /// ガラリ抵抗の初期値です。
        /// </summary>
        public static readonly decimal? DefaultVDuctOpeningResistance = null;

        /// <summary>
        /// ガラリの種類名です。
        /// </summary>
        public const string VDuctOpeningTypeName = "ガラリ";


        /// <summary>
        /// [換気抵抗入力データ]に登録される機器要素数の最大値を規定します。
        /// </summary>
        public const int MaxVDuctElementTypeCount = 10;

        /// <summary>
        /// 抵抗要素データの初期値
        /// </summary>
        public static readonly string[] DefaultVDuctElementNames = new string[]
        {
            "吸込口・吹出口",
            "防虫網・金網",
            "フード",
            "ダンパー",
            "ベンドキャブ",
            "フィルター"
        };

        /// <summary>
        /// 抵抗要素の抵抗値の初期値
        /// </summary>
        public static readonly decimal?[] DefaultVDuctElementResistances = new decimal?[6];
        /// <summary>
        /// 抵抗の補正係数の初期値
        /// </summary>
        public static readonly decimal DefaultVDuctResistanceCorrectCoefficient = 1.1M;

        /// <summary>
        /// 抵抗の丸め単位
        /// </summary>
        public static readonly decimal[] VDuctResistanceRoundUnits = new decimal[]
        {
             1,
            5,
            10,
            20,
            50,
            100,
        };

        /// <summary>
        /// 抵抗の丸め単位の初期値
        /// </summary>
        public static readonly decimal DefaultVDuctResistanceRoundUnits = 10;

        /// <summary>
        /// 結果一覧のカラムのデフォルト幅
        /// </summary>
        public const double VSelectionResultListDefaultColumnWidth = 300;

        #endregion

        #region 機種検索

        /// <summary>
        /// 機種一括変更のカラムのデフォルト幅
        /// </summary>
        public const double EqTypeBulkChangeDefautColumnWidth = 90;

        /// <summary>
        /// 検索する型番の最大文字数
        /// </summary>
        public const int MaxLengthSearchModelNumbaer = 50;

        /// <summary>
        /// 型番検索履歴の保持数
        /// </summary>
        public const double ModelNumberSearchHistoryCount = 30;

        #endregion

        #region 換気機器選定

        /// <summary>
        /// 換気方法の一種設定時に入力する在室者1人あたりの面積値です。
        /// </summary>
        public static readonly decimal MaxOccupancyAreaPerPerson = 10M;

        /// <summary>
        /// 最小換気量
        /// </summary>
        public static readonly decimal MinVentilationVolume = 20M;

        /// <summary>
        /// 換気の自動設定値
        /// </summary>
        public static readonly decimal VentilationAutomaticSetting = 100;

        #endregion

        #region 換気系統図

        #region 換気必要風量の登録

        /// <summary>
        /// 有効換気量の最大値
        /// </summary>
        public static readonly decimal MaxEffectiveVentilationVolume = 999999.99M;

        #endregion

        #endregion

        #region 室外顕熱の設計用内外温度差

        /// <summary>
        /// 室内設定温度（冷房）DB
        /// </summary>
        public static readonly decimal RoomAirTempCoolingDB = 26M;

        /// <summary>
        /// 室内設定温度（冷房）Rh
        /// </summary>
        public static readonly decimal RoomAirTempCoolingRH = 50M;

        /// <summary>
        /// 室内設定温度（冷房）WB
        /// </summary>
        public static readonly decimal RoomAirTempCoolingWB = 18.8M;

        /// <summary>
        /// 室内設定温度（冷房）X
        /// </summary>
        public static readonly decimal RoomAirTempCoolingX = 0.0105M;

        /// <summary>
        /// 室内設定温度（冷房）H
        /// </summary>
        public static readonly decimal RoomAirTempCoolingH = 52.9M;

        /// <summary>
        /// 室内設定温度（暖房）DB
        /// </summary>
        public static readonly decimal RoomAirTempHeatingDB = 22M;

        /// <summary>
        /// 室内設定温度（暖房）Rh
        /// </summary>
        public static readonly decimal RoomAirTempHeatingRH = 40M;

        /// <summary>
        /// 室内設定温度（暖房）WB
        /// </summary>
        public static readonly decimal RoomAirTempHeatingWB = 14.0M;

        /// <summary>
        /// 室内設定温度（暖房）X
        /// </summary>
        public static readonly decimal RoomAirTempHeatingX = 0.0066M;

        /// <summary>
        /// 室内設定温度（暖房）H
        /// </summary>
        public static readonly decimal RoomAirTempHeatingH = 38.9M;

        #endregion

        #region 冷暖房負荷計算時の冷房負荷の約数

        /// <summary>
        /// 経年の約数
        /// </summary>
        public static readonly decimal AcAgeCoefficient = 1.05M;

        /// <summary>
        /// 能力補正の約数
        /// </summary>
        public static readonly decimal AcCapacityCompensationsCoefficient = 1.05M;

        /// <summary>
        /// 間歇の約数（冷房）
        /// </summary>
        public static readonly decimal AcIntermittentCoefficientCooling = 1.05M;

        /// <summary>
        /// 間歇の約数（暖房）
        /// </summary>
        public static readonly decimal AcIntermittentCoefficientHeating = 1.05M;

        /// <summary>
        /// 送風機負荷の約数（冷房）
        /// </summary>
        public static readonly decimal AcFanLoadCoefficientCooling = 1.16M;

        #endregion

        #region 配管長

        /// <summary>
        /// マルチエアコンの配管長の初期値
        /// </summary>
        public static readonly decimal DefaultPipeLengthMulti = 50;

        /// <summary>
        /// パッケージエアコンの配管長の初期値
        /// </summary>
        public static readonly decimal DefaultPipeLengthPackage = 50;

        #endregion

        #region  換気機器選定画面の設置条件　エレメント「熱交設置」で選択可能な機器に適用する熱交効率の初期値とする

        /// <summary>
        /// 「設置条件」>「熱交換効率」【冷房】の初期値。
        /// </summary>
        public static readonly decimal DefaultEnthalpyExchangeEfficiencyCooling = 50.0M;

        /// <summary>
        /// 「設置条件」>「熱交換効率」【暖房】の初期値。
        /// </summary>
        public static readonly decimal DefaultEnthalpyExchangeEfficiencyHeating = 50.0M;

        #endregion

        #region 既設表示

        /// <summary>
        /// 既設機器の表示の初期値
        /// </summary>
        public const bool DefaultOldApplianceVisible = true;

        #endregion

        /// <summary>
        /// 負荷計算時の室外機容量比の初期値の最小値です。
        /// </summary>
        public static readonly decimal DefaultOutdoorApplianceCapacityRatioMin = 50;

        /// <summary>
        /// 負荷計算時の室外機容量比の初期値の最大値です。
        /// </summary>
        public static readonly decimal DefaultOutdoorApplianceCapacityRatioMax = 130;

        #region 機器選定
        /// <summary>
        /// シックハウスの、規定に沿った最小換気量
        /// </summary>
        public static readonly decimal SickHouseDefaultVentilationCount = 0.5M;

        #endregion

        /// <summary>
        /// プログラムが起動しているディレクトリを表します。
        /// </summary>
        private static readonly string ConstantPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

        #region 負荷計算ファイル

        /// <summary>
        /// Alm定数ファイル名
        /// </summary>
        private const string AlmConstantData = "AlmConstantData.json";

        /// <summary>
        /// H30版 テンプレートフォルダ
        /// </summary>
        private const string TemplatePathH30 = @"Template\AlmDocumentH30";

        /// <summary>
        /// H30版 テンプレートファイル名
        /// </summary>
        private const string AlmDocumentTemplateH30 = "AlmDocumentTemplate.issal";

        /// <summary>
        /// R03版 テンプレートフォルダ
        /// </summary>
        private const string TemplatePathR03 = @"Template\AlmDocumentR03";

        /// <summary>
        /// R03版 テンプレートファイル名
        /// </summary>
        private const string AlmDocumentTemplateR03 = "AlmDocumentTemplate.issal6";

        /// <summary>
        /// R06版 テンプレートフォルダ
        /// </summary>
        private const string TemplatePathR06 = @"Template\AlmDocumentR06";

        /// <summary>
        /// R06版 テンプレートファイル名
        /// </summary>
        private const string AlmDocumentTemplateR06 = "AlmDocumentTemplate.issal7";

        /// <summary>
        /// H30版 Alm拡張子名
        /// </summary>
        public static readonly string AlmExtensionNameH30 = ".issal";

        /// <summary>
        /// Almテンプレートファイルのパス
        /// </summary>
        public static readonly string AlmDocumentPathH30 = Path.Combine(ConstantPath, TemplatePathH30, AlmDocumentTemplateH30);

        /// <summary>
        /// Alm定数ファイルのパス
        /// </summary>
        public static readonly string AlmConstantPathH30 = Path.Combine(ConstantPath, TemplatePathH30, AlmConstantData);

        /// <summary>
        /// Almファイルのフィルター
        /// </summary>
        public static readonly string AlmFilterH30 = String.Format("STABRO 負荷計算 H30 ファイル (*{0})| *{0}", AlmExtensionNameH30);

        /// <summary>
        /// R03版 Alm拡張子名
        /// </summary>
        public static readonly string AlmExtensionNameR03 = ".issal6";

        /// <summary>
        /// Almテンプレートファイルのパス
        /// </summary>
        public static readonly string AlmDocumentPathR03 = Path.Combine(ConstantPath, TemplatePathR03, AlmDocumentTemplateR03); 
        
        /// <summary>
        /// Alm定数ファイルのパス
        /// </summary>
        public static readonly string AlmConstantPathR03 = Path.Combine(ConstantPath, TemplatePathR03, AlmConstantData);

        /// <summary>
        /// Almファイルのフィルター
        /// </summary>
        public static readonly string AlmFilterR03 = String.Format("STABRO 負荷計算 R3 ファイル (*{0})| *{0}", AlmExtensionNameR03);

        /// <summary>
        /// R06 Alm拡張子名
        /// </summary>
        public static readonly string AlmExtensionNameR06 = ".issal7";

        /// <summary>
        /// Almテンプレートファイルのパス
        /// </summary>
        public static readonly string AlmDocumentPathR06 = Path.Combine(ConstantPath, TemplatePathR06, AlmDocumentTemplateR06);

        /// <summary>
        /// Alm定数ファイルのパス
        /// </summary>
        public static readonly string AlmConstantPathR06 = Path.Combine(ConstantPath, TemplatePathR06, AlmConstantData);

        /// <summary>
        /// Almファイルのフィルター
        /// </summary>
        public static readonly string AlmFilterR06 = String.Format("STABRO 負荷計算 R6 ファイル (*{0})| *{0}", AlmExtensionNameR06);

        #endregion

        #region 各種設定ファイル名

        ///<summary>
        ///データバージョンファイル名
        ///</summary>
        public static readonly string UserSettingDataVersionFileName = "_DataVersion.json";

        ///<summary>
        ///ユーザー画面設定データファイルの拡張子名
        ///</summary>
        public static readonly string UserSettingDataVersionExtensionName = ".isscduser";

        ///<summary>
        ///テキストデータ取込のプリセットファイル名
        ///</summary>
        public const string TextDataImportPresetFileName = "TextDataImportPreset.json";

        #endregion

        /// <summary>
        /// CSVファイルの拡張子
        /// </summary>
        public static readonly string CsvExtensionName = ".csv";

        /// <summary>
        /// TSVファイルの拡張子
        /// </summary>
        public static readonly string TsvExtensionName = ".tsv";

        #region 識別子

        /// <summary>
        /// ダミーの室外機グループキー
        /// </summary>
        public static readonly string DummyOutdoorGroupKey = "2EA4541E-C5E0-4E45-96B2-E98B0A1EBFAB";

        /// <summary>
        /// 機器メーカーの識別子
        /// </summary>
        public static readonly Guid ApplianceMakerBrownUid = new Guid("D6EF9A65-9C6D-4F3F-A2A1-DE972C1181D7");

        /// <summary>
        /// 機器メーカーの識別子
        /// </summary>
        public static readonly Guid ApplianceMakerPanaUid = new Guid("BBB2A299-1066-4BE3-B4A3-114112CB1077");

        /// <summary>
        /// 汎用機器の識別子
        /// </summary>
        public static readonly Guid Generic_Uid = new Guid("95D2767E-CAC8-4F25-996E-13BAA037CD42");

        /// <summary>
        /// 平成27年版標準機器の識別子
        /// </summary>
        public static readonly Guid Standard_H27_Uid = new Guid("D6EF9A65-9C6D-4F3F-A2A1-DE972C1181D7");

        /// <summary>
        /// 平成30年版標準機器の識別子
        /// </summary>
        public static readonly Guid Standard_H30_Uid = new Guid("705884A0-2280-4A72-B544-1AF2F629ADB0");

        /// <summary>
        /// 令和3年版標準機器の識別子
        /// </summary>
        public static readonly Guid Standard_R03_Uid = new Guid("4D2AAC94-0431-41AB-87C3-2440F42D67F8");

        /// <summary>
        /// 令和6年版標準機器の識別子
        /// </summary>
        public static readonly Guid Standard_R06_Uid = new Guid("B43E141B-000C-46D2-BAB0-A1E36F6B5CE5");

        /// <summary>
        /// メーカーとして扱わない識別子の一覧
        /// </summary>
        public static readonly IList<Guid> MakerExceptList = new List<Guid>()
        {
            Generic_Uid,
            Standard_H27_Uid,
            Standard_H30_Uid,
            Standard_R03_Uid,
            Standard_R06_Uid,
        };

        #endregion

        #region ガグラフ

        /// <summary>
        /// 直接入力)
        /// </summary>
        public const string DirectInput = "(直接入力)";

        /// <summary>
        /// 消費電力より算出入力)
        /// </summary>
        public const string ClacByPower = "(消費電力より算出入力)";

        #endregion

        #region 風量入力

        /// <summary>
        /// 風量入力の表示色
        /// </summary>
        public static readonly Color AirVolumeInputColor = System.Drawing.Color.Blue;

        #endregion

        #region 全般


        /// <summary>
        /// データ値として、入力されいていないことを表します。
        /// </summary>
        public const string NoFloor = "未設定";

        /// <summary>
        /// データ値として、入力されいていないことを表します。
        /// </summary>
        public const string NoRoom = "(更新データなし)";

        /// <summary>
        /// 新規があったことを表します。
        /// </summary>
        public const string NewItem = "-";

        /// <summary>
        /// 新規があったことを表します。
        /// </summary>
        public const string NewRoom = "(新規追加)";

        #endregion

        #region 自動選定
        /// <summary>
        /// マルチの自動選定で、室外機の選定基準のデフォルト値
        /// </summary>
        public static readonly AutoSelectionTargets DefaultMultiAcOutdoorAutoSelectionTarget = AutoSelectionTargets.能力_1台固定;

        /// <summary>
        /// マルチの自動選定で、室内機の選定基準のデフォルト値
        /// </summary>
        public static readonly AutoSelectionTargets DefaultMultiAcIndoorAutoSelectionTarget = AutoSelectionTargets.最小台数;

        /// <summary>
        /// パッケージの自動選定で、機種の選定基準のデフォルト値
        /// </summary>
        public static readonly AutoSelectionTargets DefaultPackageAutoSelectionTarget =  AutoSelectionTargets.能力_1台固定;
        #endregion

        #region 出力セット

        /// <summary>
        /// 出力セット　ユーザー用追加セットの上限
        /// </summary>
        public static readonly decimal MaxAppTableUserCustomCount = 10M;

        #endregion

        #endregion

    }

}
