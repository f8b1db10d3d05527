/*
 * Holds the fixed key strings passed to ShowFreezeTime in Belnedex.LogOutput, one const per user
 * operation. Each value reads as a screen or dialog name, a colon and a space, then the operation,
 * and the identifier mostly mirrors it with an underscore in place of the separator. Because these
 * are const fields, C# copies their values into each calling assembly at build time, so a changed
 * value only takes effect in callers that are rebuilt. No two values repeat, so each key names one
 * operation.
 */
namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// Belnedex.LogOutput の ShowFreezeTime で指定するキー項目
    /// </summary>
    public static class FunctionConstants
    {
        /// <summary>
        /// Building overview edits, one key per kind of control. The dialog-wide edit key for the
        /// same screen sits further down with the other whole-dialog keys.
        /// </summary>
        public const string 建物概要_テキストボックス編集 = "建物概要: テキストボックス編集";
        public const string 建物概要_ドロップダウンリスト編集 = "建物概要: ドロップダウンリスト編集";
        public const string 建物概要_ラジオボタン編集 = "建物概要: ラジオボタン編集";
        public const string 建物概要_チェックボックス変更 = "建物概要: チェックボックス変更";

        /// <summary>
        /// Spec input grid operations: cell edits, row edits, sorting, and two actions that only
        /// this screen has.
        /// </summary>
        public const string 諸元入力_セル編集 = "諸元入力: セル編集";
        public const string 諸元入力_セルクリア = "諸元入力: セルクリア";
        public const string 諸元入力_セル切り取り = "諸元入力: セル切り取り";
        public const string 諸元入力_セル貼り付け = "諸元入力: セル貼り付け";
        public const string 諸元入力_オートフィル = "諸元入力: オートフィル";
        public const string 諸元入力_行挿入 = "諸元入力: 行挿入";
        public const string 諸元入力_行削除 = "諸元入力: 行削除";
        public const string 諸元入力_行クリア = "諸元入力: 行クリア";
        public const string 諸元入力_行貼り付け = "諸元入力: 行貼り付け";
        public const string 諸元入力_ソート = "諸元入力: ソート";
        public const string 諸元入力_空調系統の新規作成 = "諸元入力: 空調系統の新規作成";
        /// <summary>
        /// In this value the two words run together with no separator, unlike the identifier.
        /// </summary>
        public const string 諸元入力_特殊換気_詳細 = "諸元入力: 特殊換気詳細";
        /// <summary>
        /// The load check keys follow spec input with no blank line but carry their own screen
        /// prefix. They add a checkbox change to the usual cell operations.
        /// </summary>
        public const string 負荷確認_チェックボックス変更 = "負荷確認: チェックボックス変更";
        public const string 負荷確認_セル編集 = "負荷確認: セル編集";
        public const string 負荷確認_セルクリア = "負荷確認: セルクリア";
        public const string 負荷確認_セル切り取り = "負荷確認: セル切り取り";
        public const string 負荷確認_セル貼り付け = "負荷確認: セル貼り付け";
        public const string 負荷確認_オートフィル = "負荷確認: オートフィル";

        /// <summary>
        /// The same five cell operations that the other grid screens use.
        /// </summary>
        public const string 換気機器設計_セル編集 = "換気機器設計: セル編集";
        public const string 換気機器設計_セルクリア = "換気機器設計: セルクリア";
        public const string 換気機器設計_セル切り取り = "換気機器設計: セル切り取り";
        public const string 換気機器設計_セル貼り付け = "換気機器設計: セル貼り付け";
        public const string 換気機器設計_オートフィル = "換気機器設計: オートフィル";

        /// <summary>
        /// The above and below insert values use a longer equipment-row wording with the position
        /// in parentheses, while the plain row insert key keeps the short wording.
        /// </summary>
        public const string 換気機器設計_行挿入_上 = "換気機器設計: 機器行挿入（上に挿入）";
        public const string 換気機器設計_行挿入_下 = "換気機器設計: 機器行挿入（下に挿入）";
        public const string 換気機器設計_行挿入 = "換気機器設計: 行挿入";
        public const string 換気機器設計_行削除 = "換気機器設計: 行削除";
        public const string 換気機器設計_行クリア = "換気機器設計: 行クリア";
        public const string 換気機器設計_行貼り付け = "換気機器設計: 行貼り付け";

        /// <summary>
        /// Airflow drawing edits on objects, vertices, sheets and shapes.
        /// </summary>
        public const string エアフロー_オブジェクトの移動 = "エアフロー: オブジェクトの移動";
        public const string エアフロー_オブジェクトの頂点移動 = "エアフロー: オブジェクトの頂点移動";
        public const string エアフロー_シートの追加 = "エアフロー: シートの追加";
        public const string エアフロー_シートの挿入 = "エアフロー: シートの挿入";
        public const string エアフロー_シートの削除 = "エアフロー: シートの削除";
        public const string エアフロー_シートの名前変更 = "エアフロー: シートの名前変更";
        public const string エアフロー_シートを上へ移動 = "エアフロー: シートを上へ移動";
        public const string エアフロー_シートを下へ移動 = "エアフロー: シートを下へ移動";
        public const string エアフロー_図形の追加 = "エアフロー: 図形の追加";
        public const string エアフロー_図形の切り取り = "エアフロー: 図形の切り取り";
        public const string エアフロー_図形の貼り付け = "エアフロー: 図形の貼り付け";
        public const string エアフロー_図形の複製 = "エアフロー: 図形の複製";
        public const string エアフロー_図形の削除 = "エアフロー: 図形の削除";

        /// <summary>
        /// Shrinking and enlarging the overall display page.
        /// </summary>
        public const string エアフロー_全体表示ページの縮小 = "エアフロー: 全体表示ページの縮小";
        public const string エアフロー_全体表示ページの拡張 = "エアフロー: 全体表示ページの拡張";

        public const string エアフロー_自動作成 = "エアフロー: 自動作成";
        public const string エアフロー_機器番号振り直し = "エアフロー: 機器番号振り直し";
        /// <summary>
        /// This identifier has no underscore, yet its value still uses the airflow prefix and
        /// separator.
        /// </summary>
        public const string エアフローガラリの詳細設定 = "エアフロー: ガラリの詳細設定";

        /// <summary>
        /// Airflow grid cell operations, with an equipment change key among them.
        /// </summary>
        public const string エアフロー_セル編集 = "エアフロー: セル編集";
        public const string エアフロー_機器変更 = "エアフロー: 機器変更";
        public const string エアフロー_セルクリア = "エアフロー: セルクリア";
        public const string エアフロー_セル切り取り = "エアフロー: セル切り取り";
        public const string エアフロー_セル貼り付け = "エアフロー: セル貼り付け";
        public const string エアフロー_オートフィル = "エアフロー: オートフィル";

        /// <summary>
        /// Simple duct resistance has row clear and row paste but no row insert or delete key.
        /// </summary>
        public const string 簡易ダクト抵抗_セル編集 = "簡易ダクト抵抗: セル編集";
        public const string 簡易ダクト抵抗_セルクリア = "簡易ダクト抵抗: セルクリア";
        public const string 簡易ダクト抵抗_セル切り取り = "簡易ダクト抵抗: セル切り取り";
        public const string 簡易ダクト抵抗_セル貼り付け = "簡易ダクト抵抗: セル貼り付け";
        public const string 簡易ダクト抵抗_オートフィル = "簡易ダクト抵抗: オートフィル";
        public const string 簡易ダクト抵抗_行クリア = "簡易ダクト抵抗: 行クリア";
        public const string 簡易ダクト抵抗_行貼り付け = "簡易ダクト抵抗: 行貼り付け";

        public const string 部材編集_編集 = "部材編集: 編集";

        /// <summary>
        /// Ventilation equipment selection: cell operations, adding and deleting equipment, row
        /// operations and pasting the selected equipment.
        /// </summary>
        public const string 換気機器選定_セル編集 = "換気機器選定: セル編集";
        public const string 換気機器選定_機器変更 = "換気機器選定: 機器変更";
        public const string 換気機器選定_セルクリア = "換気機器選定: セルクリア";
        public const string 換気機器選定_セル切り取り = "換気機器選定: セル切り取り";
        public const string 換気機器選定_セル貼り付け = "換気機器選定: セル貼り付け";
        public const string 換気機器選定_オートフィル = "換気機器選定: オートフィル";
        public const string 換気機器選定_機器追加 = "換気機器選定: 機器追加";
        public const string 換気機器選定_機器削除 = "換気機器選定: 機器削除";
        public const string 換気機器選定_行貼り付け = "換気機器選定: 行貼り付け";
        public const string 換気機器選定_行クリア = "換気機器選定: 行クリア";
        public const string 換気機器選定_選定機器の貼り付け = "換気機器選定: 選定機器の貼り付け";


        /// <summary>
        /// Air-conditioning equipment selection is the largest group. It covers object deletion,
        /// ceiling visibility, zone and equipment moves, drops, systems, cell operations and zone
        /// joining.
        /// </summary>
        public const string 空調機器選定_オブジェクト削除 = "空調機器選定: オブジェクト削除";
        public const string 空調機器選定_天井の表示 = "空調機器選定: 天井の表示";
        public const string 空調機器選定_天井の非表示 = "空調機器選定: 天井の非表示";
        /// <summary>
        /// These identifiers say only zone, while their values spell out air-conditioning zone.
        /// </summary>
        public const string 空調機器選定_ゾーンを左へ移動 = "空調機器選定: 空調ゾーンを左へ移動";
        public const string 空調機器選定_ゾーンを右へ移動 = "空調機器選定: 空調ゾーンを右へ移動";
        public const string 空調機器選定_機器を左へ移動 = "空調機器選定: 機器を左へ移動";
        public const string 空調機器選定_機器を右へ移動 = "空調機器選定: 機器を右へ移動";
        public const string 空調機器選定_機器ドロップ = "空調機器選定: 機器ドロップ";
        public const string 空調機器選定_室ドロップ = "空調機器選定: 室ドロップ";
        public const string 空調機器選定_設置位置の変更 = "空調機器選定: 設置位置の変更";
        public const string 空調機器選定_系統の新規作成 = "空調機器選定: 系統の新規作成";
        public const string 空調機器選定_系統の編集 = "空調機器選定: 系統の編集";
        public const string 空調機器選定_系統の削除 = "空調機器選定: 系統の削除";
        public const string 空調機器選定_系統を上へ移動 = "空調機器選定: 系統を上へ移動";
        public const string 空調機器選定_系統を下へ移動 = "空調機器選定: 系統を下へ移動";
        public const string 空調機器選定_セル編集 = "空調機器選定: セル編集";
        public const string 空調機器選定_機器変更 = "空調機器選定: 機器変更";
        public const string 空調機器選定_セルクリア = "空調機器選定: セルクリア";
        public const string 空調機器選定_セル切り取り = "空調機器選定: セル切り取り";
        public const string 空調機器選定_セル貼り付け = "空調機器選定: セル貼り付け";
        public const string 空調機器選定_オートフィル = "空調機器選定: オートフィル";
        public const string 空調機器選定_機器追加 = "空調機器選定: 機器追加";
        public const string 空調機器選定_機器削除 = "空調機器選定: 機器削除";
        public const string 空調機器選定_空調ゾーンの結合 = "空調機器選定: 空調ゾーンの結合";
        public const string 空調機器選定_空調ゾーン結合の解除 = "空調機器選定: 空調ゾーン結合の解除";        
        /// <summary>
        /// The value names input equipment, a word the identifier leaves out.
        /// </summary>
        public const string 空調機器選定_機器メーカー変更 = "空調機器選定: 入力機器のメーカー変更";

        /// <summary>
        /// Air-conditioning and ventilation system diagram and equipment table keys.
        /// </summary>
        public const string 空調系統図_系統を移動 = "空調系統図: 系統を移動";
        public const string 空調系統図_移動リセット = "空調系統図: 移動リセット";
        public const string 空調機器表_特記事項 = "空調機器表: 特記事項";

        public const string 換気系統図_ダクト名クリア = "換気系統図: ダクト名クリア";
        public const string 換気機器表_特記事項 = "換気機器表: 特記事項";

        public const string 機器表オプション_編集 = "機器表オプション: 編集";

        /// <summary>
        /// Whole-dialog edits, each using 編集 as the operation.
        /// </summary>
        public const string 建物概要_編集 = "建物概要: 編集";
        public const string 階の編集_編集 = "階の編集: 編集";
        public const string 設計用屋内条件_編集 = "設計用屋内条件: 編集";

        public const string 品名の検索と置換_置換 = "品名の検索と置換: 置換";

        public const string デフォルト選定空調機器_編集 = "デフォルト選定空調機器: 編集";

        /// <summary>
        /// Load data imports. The STABRO file imports have separate keys for R3 and R6 files.
        /// </summary>
        public const string STABRO負荷計算データ_インポート = "STABRO負荷計算データ: インポート";
        public const string 汎用負荷計算データ_インポート = "汎用負荷計算データ: インポート";

        /// <summary>
        /// The value adds a particle that the identifier leaves out.
        /// </summary>
        public const string 付属品一括設定 = "付属品の一括設定: 設定";

        /// <summary>
        /// This value reverses the usual order: the import operation comes first and the data
        /// source follows the colon.
        /// </summary>
        public const string MELBIMインポート = "インポート: MEL-BIM出力データ";

        public const string STABRO負荷計算R3ファイル_インポート = "STABRO負荷計算R3ファイル: インポート";
        public const string STABRO負荷計算R6ファイル_インポート = "STABRO負荷計算R6ファイル: インポート";

        /// <summary>
        /// A single key covers both CSV and TSV files.
        /// </summary>
        public const string 諸元CSVTSVファイル_インポート = "諸元CSV・TSVファイル: インポート";

        public const string メーカー機器種類の一括変更 = "メーカー・機器種類の一括変更: 設定";

        public const string 換気機器の再選定 = "換気機器の再選定: 再選定";

        public const string 諸元グループ = "諸元グループ: 設定";

        public const string メーカー補正値設定 = "メーカー補正値設定: 設定";

        /// <summary>
        /// Test data operations that delete or export all data.
        /// </summary>
        public const string テストデータ_全データ削除 = "テストデータ: 全データ削除";
        public const string テストデータ_全データ出力 = "テストデータ: 全データ出力";
    }
}
