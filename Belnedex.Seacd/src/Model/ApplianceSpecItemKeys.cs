using ModelConstants = Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.Model
{
    public enum ApplianceSpecItemKeys
    {
        /// <summary>
        /// None is the default value of the enum and is not used by ApplianceSpec as a real item.
        /// The numbers from 1 upward are consecutive, and new items are appended at the end, as
        /// 換気_ファン構造 and 換気_設置タイプ show. Appending keeps every existing number where it is, which
        /// matters wherever these keys are kept as integers.
        /// </summary>
        None = 0,
        /// <summary>
        /// 機器の番号
        /// </summary>
        共通_機器番号 = 1,
        /// <summary>
        /// 配置階
        /// </summary>
        共通_階 = 2,
        /// <summary>
        /// 配置室
        /// </summary>
        共通_室名 = 3,
        /// <summary>
        /// 系統名
        /// </summary>
        共通_系統名 = 4,
        /// <summary>
        /// 台数
        /// </summary>
        共通_台数 = 5,
        /// <summary>
        /// 設置場所_階
        /// </summary>
        共通_設置場所_階 = 6,
        /// <summary>
        /// 設置場所_室
        /// </summary>
        共通_設置場所_室名 = 7,
        /// <summary>
        /// 区分
        /// </summary>
        共通_区分 = 8,
        /// <summary>
        /// 型名
        /// </summary>
        共通_型名 = 9,
        /// <summary>
        /// 型番
        /// </summary>
        共通_型番 = 10,
        /// <summary>
        /// 相
        /// </summary>
        共通_電源_相 = 11,
        /// <summary>
        /// 電圧
        /// </summary>
        共通_電源_電圧 = 12,
        /// <summary>
        /// セット型番
        /// </summary>
        空調_セット型番 = 13,
        /// <summary>
        /// 構成型番＊
        /// </summary>
        空調_構成型番1 = 14,
        /// <summary>
        /// 構成型番＊
        /// </summary>
        空調_構成型番2 = 15,
        /// <summary>
        /// 構成型番＊
        /// </summary>
        空調_構成型番3 = 16,
        /// <summary>
        /// 構成型番＊
        /// </summary>
        空調_構成型番4 = 17,
        /// <summary>
        /// リモコン種類
        /// </summary>
        空調_リモコン種類 = 18,
        /// <summary>
        /// 屋外室内種別
        /// </summary>
        空調_屋外室内種別 = 19,
        /// <summary>
        /// 最大接続可能室内機台
        /// </summary>
        空調_最大室内機台数 = 20,
        /// <summary>
        /// 運転方法
        /// </summary>
        空調_運転方法 = 21,
        /// <summary>
        /// システム相当馬力
        /// </summary>
        空調_システム相当馬力 = 22,
        /// <summary>
        /// 冷房能力
        /// </summary>
        空調_冷房能力 = 23,
        /// <summary>
        /// 冷房能力_最小
        /// </summary>
        空調_冷房能力_最小 = 24,
        /// <summary>
        /// 冷房能力_最大
        /// </summary>
        空調_冷房能力_最大 = 25,
        /// <summary>
        /// 暖房能力
        /// </summary>
        空調_暖房能力 = 26,
        /// <summary>
        /// 暖房能力_最小
        /// </summary>
        空調_暖房能力_最小 = 27,
        /// <summary>
        /// 暖房能力_最大
        /// </summary>
        空調_暖房能力_最大 = 28,
        /// <summary>
        /// 低温暖房能力
        /// </summary>
        空調_低温暖房能力 = 29,
        /// <summary>
        /// 冷房定格運転時の顕熱比
        /// </summary>
        空調_冷房定格運転時の顕熱比 = 30,
        /// <summary>
        /// APF
        /// </summary>
        空調_APF = 31,
        /// <summary>
        /// APFp
        /// </summary>
        空調_APFp = 32,
        /// <summary>
        /// 冷房消費電力_消費電力
        /// </summary>
        空調_冷房消費電力_kW = 33,
        /// <summary>
        /// 冷房消費電力_消費電力
        /// </summary>
        空調_冷房消費電力_W = 34,
        /// <summary>
        /// 暖房消費電力_消費電力
        /// </summary>
        空調_暖房消費電力_kW = 35,
        /// <summary>
        /// 暖房消費電力_消費電力
        /// </summary>
        空調_暖房消費電力_W = 36,
        /// <summary>
        /// 低温暖房消費電力
        /// </summary>
        空調_低温暖房消費電力_kW = 37,
        /// <summary>
        /// 冷房ガス消費量
        /// </summary>
        空調_冷房ガス消費量 = 38,
        /// <summary>
        /// 冷房ガス消費量_消費電力自給装置
        /// </summary>
        空調_冷房ガス消費量_消費電力自給装置 = 39,
        /// <summary>
        /// 暖房ガス消費量
        /// </summary>
        空調_暖房ガス消費量 = 40,
        /// <summary>
        /// 暖房ガス消費量_消費電力自給装置
        /// </summary>
        空調_暖房ガス消費量_消費電力自給装置 = 41,
        /// <summary>
        /// 臭気低減機能
        /// </summary>
        空調_臭気低減機能 = 42,
        /// <summary>
        /// 運転電流_冷房
        /// </summary>
        空調_運転電流_冷房 = 43,
        /// <summary>
        /// 運転電流_暖房
        /// </summary>
        空調_運転電流_暖房 = 44,
        /// <summary>
        /// 最大運転電流
        /// </summary>
        空調_運転電流_最大 = 45,
        /// <summary>
        /// 力率
        /// </summary>
        空調_力率_冷房 = 46,
        /// <summary>
        /// 力率
        /// </summary>
        空調_力率_暖房 = 47,
        /// <summary>
        /// 圧縮機 / 電動機出力
        /// </summary>
        空調_圧縮機_電動機出力 = 48,
        /// <summary>
        /// ファン / 電動機出力
        /// </summary>
        空調_ファン_電動機出力_kW = 49,
        /// <summary>
        /// ファン / 電動機出力
        /// </summary>
        空調_ファン_電動機出力_W = 50,
        /// <summary>
        /// ファン / 風量
        /// </summary>
        空調_ファン_風量_h = 51,
        /// <summary>
        /// ファン / 風量
        /// </summary>
        空調_ファン_風量_min = 52,
        /// <summary>
        /// ファン / 機外静圧
        /// </summary>
        空調_ファン_機外静圧 = 53,
        /// <summary>
        /// ファン / 機外静圧_下限値
        /// </summary>
        空調_ファン_機外静圧_下限値 = 54,
        /// <summary>
        /// ファン / 機外静圧_上限値
        /// </summary>
        空調_ファン_機外静圧_上限値 = 55,
        /// <summary>
        /// 運転音_冷房
        /// </summary>
        空調_運転音_冷房 = 56,
        /// <summary>
        /// 運転音_暖房
        /// </summary>
        空調_運転音_暖房 = 57,
        /// <summary>
        /// 冷媒種
        /// </summary>
        空調_冷媒種 = 58,
        /// <summary>
        /// 冷媒充填量
        /// </summary>
        空調_冷媒充填量 = 59,
        /// <summary>
        /// 環境影響度
        /// </summary>
        空調_環境影響度 = 60,
        /// <summary>
        /// 接続配管口径_液
        /// </summary>
        空調_接続配管口径_液 = 61,
        /// <summary>
        /// 接続配管口径_ガス
        /// </summary>
        空調_接続配管口径_ガス = 62,
        /// <summary>
        /// 接続配管口径_高低圧ガス
        /// </summary>
        空調_接続配管口径_高低圧ガス = 63,
        /// <summary>
        /// 冷媒配管_最大長さ
        /// </summary>
        空調_冷媒配管_最大長さ = 64,
        /// <summary>
        /// 冷媒配管最大高低差
        /// </summary>
        空調_冷媒配管_最大高低差 = 65,
        /// <summary>
        /// ドレン配管
        /// </summary>
        空調_ドレン配管 = 66,
        /// <summary>
        /// 機外配線太さこう長_最小電線太さ
        /// </summary>
        空調_機外配線_最小電線太さ = 67,
        /// <summary>
        /// 機外配線太さこう長_こう長
        /// </summary>
        空調_機外配線_こう長 = 68,
        /// <summary>
        /// ブレーカー容量
        /// </summary>
        空調_ブレーカー容量 = 69,
        /// <summary>
        /// 室内外連絡電線
        /// </summary>
        空調_室内外連絡電線 = 70,
        /// <summary>
        /// 電源タイプ
        /// </summary>
        空調_電源タイプ = 71,
        /// <summary>
        /// 法令冷凍能力
        /// </summary>
        空調_法令冷凍能力 = 72,
        /// <summary>
        /// 法令冷凍能力_消費電力自給装置
        /// </summary>
        空調_法令冷凍能力_消費電力自給装置 = 73,
        /// <summary>
        /// ワイヤードリモコン数
        /// </summary>
        空調_ワイヤードリモコン数 = 74,
        /// <summary>
        /// ワイヤレスリモコン数
        /// </summary>
        空調_ワイヤレスリモコン数 = 75,
        /// <summary>
        /// 冷房切替ユニット数
        /// </summary>
        空調_冷房切替ユニット数 = 76,
        /// <summary>
        /// 番手
        /// </summary>
        換気_番手 = 77,
        /// <summary>
        /// ノッチ
        /// </summary>
        換気_ノッチ = 78,

        /// <summary>
        /// 設計風量
        /// </summary>
        換気_設計風量_給気 = 79,
        /// <summary>
        /// 設計風量
        /// </summary>
        換気_設計風量_排気 = 80,
        /// <summary>
        /// 設計風量
        /// </summary>
        換気_設計風量 = 81,
        /// <summary>
        /// 設計機外静圧
        /// </summary>
        換気_設計機外静圧 = 82,
        /// <summary>
        /// 最大風量_機能
        /// </summary>
        換気_最大風量_給気 = 83,
        /// <summary>
        /// 最小風量_機能
        /// </summary>
        換気_最小風量_給気 = 84,
        /// <summary>
        /// 24時間風量
        /// </summary>
        換気_風量_24時間_給気 = 85,

        /// <summary>
        /// 最大風量_機能
        /// </summary>
        換気_最大風量_排気 = 86,
        /// <summary>
        /// 最小風量_機能
        /// </summary>
        換気_最小風量_排気 = 87,
        /// <summary>
        /// 24時間風量
        /// </summary>
        換気_風量_24時間_排気 = 88,

        /// <summary>
        /// 機外静圧_上限
        /// </summary>
        換気_機外静圧_上限 = 89,
        /// <summary>
        /// 機外静圧_下限
        /// </summary>
        換気_機外静圧_下限 = 90,
        /// <summary>
        /// 始動方式
        /// </summary>
        換気_始動方式 = 91,
        /// <summary>
        /// 電動機出力
        /// </summary>
        換気_電動機出力 = 92,
        /// <summary>
        /// 最大消費電力
        /// </summary>
        換気_最大消費電力_kW = 93,
        /// <summary>
        /// 最小消費電力
        /// </summary>
        換気_最小消費電力_kW = 94,
        /// <summary>
        /// 最大消費電力
        /// </summary>
        換気_最大消費電力_W = 95,
        /// <summary>
        /// 最小消費電力
        /// </summary>
        換気_最小消費電力_W = 96,
        /// <summary>
        /// 冷房エンタルピ交換効率_最大
        /// </summary>
        換気_冷房エンタルピ交換効率_最大 = 97,
        /// <summary>
        /// 冷房エンタルピ交換効率_最小
        /// </summary>
        換気_冷房エンタルピ交換効率_最小 = 98,
        /// <summary>
        /// 暖房エンタルピ交換効率_最大
        /// </summary>
        換気_暖房エンタルピ交換効率_最大 = 99,
        /// <summary>
        /// 暖房エンタルピ交換効率_最小
        /// </summary>
        換気_暖房エンタルピ交換効率_最小 = 100,
        /// <summary>
        /// 温度交換効率_最大
        /// </summary>
        換気_温度交換効率_最大 = 101,
        /// <summary>
        /// 温度交換効率_最小
        /// </summary>
        換気_温度交換効率_最小 = 102,
        /// <summary>
        /// 外気負荷処理能力_冷房
        /// </summary>
        換気_外気負荷処理能力_冷房 = 103,
        /// <summary>
        /// 外気負荷処理能力_暖房
        /// </summary>
        換気_外気負荷処理能力_暖房 = 104,
        /// <summary>
        /// 騒音レベル_最大
        /// </summary>
        換気_騒音レベル_最大 = 105,
        /// <summary>
        /// 騒音レベル_最小
        /// </summary>
        換気_騒音レベル_最小 = 106,
        /// <summary>
        /// 高効率電動機
        /// </summary>
        換気_高効率電動機 = 107,
        /// <summary>
        /// インバーター
        /// </summary>
        換気_インバーター = 108,
        /// <summary>
        /// 送風量制御_CO・CO₂濃度
        /// </summary>
        換気_送風量制御_CO_CO2濃度 = 109,
        /// <summary>
        /// 送風量制御_温度
        /// </summary>
        換気_送風量制御_温度 = 110,
        /// <summary>
        /// 24時間換気
        /// </summary>
        換気_24時間換気 = 111,
        /// <summary>
        /// 据付方式
        /// </summary>
        換気_据付方式 = 112,
        /// <summary>
        /// 連動
        /// </summary>
        換気_連動 = 113,
        /// <summary>
        /// 接続パイプ
        /// </summary>
        換気_接続パイプ = 114,
        /// <summary>
        /// 設置場所_階の共通フィールドのUid
        /// </summary>
        共通_設置場所_階Uid = 115,
        /// <summary>
        /// 設置場所_室の共通フィールドのUid
        /// </summary>
        共通_設置場所_室Uid = 116,
        /// <summary>
        /// 非常用電源有無
        /// </summary>
        共通_非常用電源有無 = 117,
        /// <summary>
        /// ドレンアップ有無
        /// </summary>
        共通_ドレンアップ有無 = 118,
        /// <summary>
        /// 加湿方式
        /// </summary>
        共通_加湿方式 = 119,
        /// <summary>
        /// 防振種類
        /// </summary>
        共通_防振種類 = 120,
        /// <summary>
        /// フィルター種類
        /// </summary>
        共通_フィルター種類 = 121,
        /// <summary>
        /// 寸法
        /// </summary>
        共通_寸法W = 122,
        /// <summary>
        /// 寸法
        /// </summary>
        共通_寸法D = 123,
        /// <summary>
        /// 寸法
        /// </summary>
        共通_寸法H = 124,
        /// <summary>
        /// 寸法
        /// </summary>
        共通_寸法_W_D_H = 125,
        /// <summary>
        /// 質量
        /// </summary>
        共通_質量 = 126,
        /// <summary>
        /// 価格
        /// </summary>
        共通_価格 = 127,
        /// <summary>
        /// 備考
        /// </summary>
        共通_備考 = 128,
        /// <summary>
        /// 製品情報サイト名
        /// </summary>
        共通_製品情報サイト名 = 129,
        /// <summary>
        /// 製品情報サイトアドレス
        /// </summary>
        共通_製品情報サイトアドレス = 130,
        /// <summary>
        /// ファンの構造
        /// </summary>
        換気_ファン構造 = 131,
        /// <summary>
        /// 設置タイプ
        /// </summary>
        換気_設置タイプ = 132,    
    }
}
