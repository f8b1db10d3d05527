namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// メッセージ定数クラス
    /// </summary>
    public static class MessageConstants
    {
        /// <summary>
        /// 諸元入力 タイトル
        /// </summary>
        public const string 諸元入力_タイトル = "諸元入力";

        /// <summary>
        /// 諸元入力 階追加_屋上
        /// </summary>
        public const string 諸元入力_階追加_屋上 = "{0}は屋上として存在しているため、設定できません。";

        /// <summary>
        /// 諸元入力 階追加_上限
        /// </summary>
        public const string 諸元入力_階追加_上限 = "これ以上追加できません。 ({0}上限: {1})";

        /// <summary>
        /// 諸元入力 室クリア_換気系統確認
        /// </summary>
        public const string 諸元入力_室クリア_換気系統確認 = "室に設置されている換気系統が削除されます。よろしいですか?";

        /// <summary>
        /// 諸元入力 室クリア_室内機確認
        /// </summary>
        public const string 諸元入力_室クリア_室内機確認 = "室に設置されている室内機が削除されます。よろしいですか?";

        /// <summary>
        /// 諸元入力 階クリア_換気使用中
        /// </summary>
        public const string 諸元入力_階クリア_換気使用中 = "換気機器設計で使用されているため、階をクリアできません。";

        /// <summary>
        /// 諸元入力 階クリア_空調使用中
        /// </summary>
        public const string 諸元入力_階クリア_空調使用中 = "空調機器選定で使用されているため、階をクリアできません。";

        /// <summary>
        /// 諸元入力 行挿入_内容
        /// </summary>
        public const string 諸元入力_行挿入_内容 = "入力した行がシート外にはみ出してしまうため、行挿入できません。";

        /// <summary>
        /// 諸元入力 換気方式_変更確認
        /// </summary>
        public const string 諸元入力_換気方式_変更確認 = "変更した換気方式に沿わない換気設計機種が設定されています。換気設計機種を見直してください。";

        /// <summary>
        /// エアフロー タイトル
        /// </summary>
        public const string エアフロー_タイトル = "エアフロー";

        /// <summary>
        /// エアフロー 自動作成_内容
        /// </summary>
        public const string エアフロー_自動作成_内容 = "エアフロー図を自動作成します。";

        /// <summary>
        /// エアフロー クリア_自動作成_内容
        /// </summary>
        public const string エアフロー_クリア_自動作成_内容 = "エアフロー図をすべてクリアし、自動作成します。";

        /// <summary>
        /// エアフロー 機器番号振り直し_内容
        /// </summary>
        public const string エアフロー_機器番号振り直し_内容 = "換気機器番号を配置位置による振り直しを行います。よろしいですか?";
        /// <summary>
        /// 換気機器選定 タイトル
        /// </summary>
        public const string 換気機器選定_タイトル = "換気機器選定";

        /// <summary>
        /// 換気機器選定 機器番号エラー
        /// </summary>
        public const string 換気機器選定_機器番号エラー = "換気対象室に対して同じ機器番号が設定できません。";

        /// <summary>
        /// 換気機器再選定 タイトル
        /// </summary>
        public const string 換気機器再選定_タイトル = "換気機器の再選定確認";

        /// <summary>
        /// 換気機器再選定 起動確認
        /// </summary>
        public const string 換気機器再選定_起動確認 = "設計換気量、設計静圧を下回っている換気機器があります。\n再選定を行いますか?";

        /// <summary>
        /// 負荷確認 負荷 再計算 タイトル
        /// </summary>
        public const string 負荷確認_負荷_再計算_タイトル = "負荷の再計算";

        /// <summary>
        /// 負荷確認 負荷 再計算確認
        /// </summary>
        public const string 負荷確認_負荷_再計算確認 = "負荷を再計算した値で上書きします。よろしいですか?";

        /// <summary>
        /// 負荷確認 タイトル
        /// </summary>
        public const string 負荷確認_タイトル = "負荷確認";

        /// <summary>
        /// 負荷確認 エクスポート 室名なし
        /// </summary>
        public const string 負荷確認_エクスポート_室名なし = "室番号 {0} の室名が入力されていませんのでエクスポートできません。諸元入力で編集してください。";
        /// <summary>
        /// 空調機器選定 室外機設定 タイトル
        /// </summary>
        public const string 空調選定_室外機設定_タイトル = "室外機器設定";

        /// <summary>
        /// 空調機器選定 室外機設定 内容
        /// </summary>
        public const string 空調選定_室外機設定_内容 = "室内機が既に入力されているため、室外機の変更はできません。\n室内機を削除してから室外機を変更してください。";

        /// <summary>
        /// 空調機器選定 機器変更 タイトル
        /// </summary>
        public const string 空調機器選定_機器変更_タイトル = "空調機器選定";

        /// <summary>
        /// 空調機器選定 機器変更 選定対象確認
        /// </summary>
        public const string 空調機器選定_機器変更_選定対象確認 = "機器能力が変更されました。選定対象を台数にし再計算しますか？\n\n「はい」...台数\n「いいえ」...手動";

        /// <summary>
        /// 建物概要 階数設定 タイトル
        /// </summary>
        public const string 建物概要_階数設定_タイトル = "階数設定";

        /// <summary>
        /// 建物概要 階数設定 地上階上限
        /// </summary>
        public const string 建物概要_階数設定_地上階上限 = "階数が地上の上限を超えています。";

        /// <summary>
        /// 建物概要 階数設定 地下階上限
        /// </summary>
        public const string 建物概要_階数設定_地下階上限 = "階数が地下の上限を超えています。";

        /// <summary>
        /// 建物概要 階数設定 塔屋階上限
        /// </summary>
        public const string 建物概要_階数設定_塔屋階上限 = "階数が塔屋の上限を超えています。";

        /// <summary>
        /// 建物概要 階数設定 階数下限
        /// </summary>
        public const string 建物概要_階数設定_階数下限 = "地上階と地下階の合計値が1以上となるように設定してください。";

        /// <summary>
        /// 建物概要 階数設定 負の階数
        /// </summary>
        public const string 建物概要_階数設定_負の階数 = "階数に負の数は設定できません。";

        /// <summary>
        /// 建物概要 負荷計算方法 タイトル
        /// </summary>
        public const string 建物概要_負荷計算方法_タイトル = "負荷計算方法";

        /// <summary>
        /// 建物概要 負荷計算方法 変更
        /// </summary>
        public const string 建物概要_負荷計算方法_変更 = "全ての空調機器が再選定されますが、よろしいですか?";
        /// <summary>
        /// 建設概要 設計用屋外条件 タイトル
        /// </summary>
        public const string 建設概要_設計用屋外条件_タイトル = "設計用屋外条件";

        /// <summary>
        /// 建物概要 設計用屋外条件
        /// </summary>
        public const string 建物概要_設計用屋外条件 = "マスターデータの設計用屋外条件\'{0}\'が変更されました。案件の設計用屋外条件に反映しますか？";
        /// <summary>
        /// 建設概要 設計用屋内条件 タイトル
        /// </summary>
        public const string 建設概要_設計用屋内条件_タイトル = "設計用屋内条件";

        /// <summary>
        /// 建物概要 設計用屋内条件
        /// </summary>
        public const string 建物概要_設計用屋内条件 = "マスターデータの設計用屋内条件\'{0}\'が変更されました。案件のデフォルト設計用屋内条件に反映しますか？";
        /// <summary>
        /// 建物概要 室内機室外機選定基準 タイトル
        /// </summary>
        public const string 建物概要_室内機室外機選定基準_タイトル = "室内機・室外機選定基準";

        /// <summary>
        /// 建物概要 室内機室外機選定基準
        /// </summary>
        public const string 建物概要_室内機室外機選定基準 = "空調機器の再選定計算を行います。";
        /// <summary>
        /// 階の編集 階追加 タイトル
        /// </summary>
        public const string 階の編集_階追加_タイトル = "階追加";

        /// <summary>
        /// 階の編集 階追加 上限
        /// </summary>
        public const string 階の編集_階追加_上限 = "これ以上追加できません。 (上限: {0})";
        /// <summary>
        /// 階の編集 階削除 タイトル
        /// </summary>
        public const string 階の編集_階削除_タイトル = "階削除";

        /// <summary>
        /// 階の編集 階削除 下限
        /// </summary>
        public const string 階の編集_階削除_下限 = "これ以上削除できません。";

        /// <summary>
        /// 階の編集 階削除 室外機設置階
        /// </summary>
        public const string 階の編集_階削除_室外機設置階 = "'{0}' は室外機が設置されているため、削除できません。";

        /// <summary>
        /// 階の編集 階削除 室使用中
        /// </summary>
        public const string 階の編集_階削除_室使用中 = "'{0}' は室で使用しているため、削除できません。";
        /// <summary>
        /// 階の編集 基準階 タイトル
        /// </summary>
        public const string 階の編集_基準階_タイトル = "基準階";

        /// <summary>
        /// 階の編集 基準階 室使用中
        /// </summary>
        public const string 階の編集_基準階_室使用中 = "'{0}' は室で使用しているため、基準階にできません。";

        /// <summary>
        /// 階の編集 基準階 確認
        /// </summary>
        public const string 階の編集_基準階_確認 = "'{0}' から '{1}' を基準階として、まとめますか?";
        /// <summary>
        /// 階の編集 階編集 タイトル
        /// </summary>
        public const string 階の編集_階編集_タイトル = "階編集";

        /// <summary>
        /// 階の編集 階編集 階名未設定
        /// </summary>
        public const string 階の編集_階編集_階名未設定 = "階名は必ず入力してください。";

        /// <summary>
        /// 階の編集 階編集 階名重複
        /// </summary>
        public const string 階の編集_階編集_階名重複 = "階名は重複できません。";

        /// <summary>
        /// 階の編集 階編集 室使用中
        /// </summary>
        public const string 階の編集_階編集_室使用中 = "'{0}' は室で使用しているため、階の区分を屋上に変更できません。";

        /// <summary>
        /// 階の編集 階編集 上限
        /// </summary>
        public const string 階の編集_階編集_上限 = "{0}の上限を超えています。 (上限: {1})";
        /// <summary>
        /// 設計用屋外条件 削除 タイトル
        /// </summary>
        public const string 設計用屋外条件_削除_タイトル = "削除";

        /// <summary>
        /// 設計用屋外条件 削除 内容
        /// </summary>
        public const string 設計用屋外条件_削除_内容 = "削除しますか?";

        /// <summary>
        /// 設計用屋外条件 行挿入 タイトル
        /// </summary>
        public const string 設計用屋外条件_行挿入_タイトル = "行挿入";

        /// <summary>
        /// 設計用屋外条件 行挿入 内容
        /// </summary>
        public const string 設計用屋外条件_行挿入_内容 = "入力した行がシート外にはみ出してしまうため、行挿入できません。";
        /// <summary>
        /// 設計用屋外条件 編集中 タイトル
        /// </summary>
        public const string 設計用屋外条件_編集中_タイトル = "設計用屋外条件の編集";

        /// <summary>
        /// 設計用屋外条件 編集中 内容
        /// </summary>
        public const string 設計用屋外条件_編集中_内容 = "同ソフトの別プロセスで編集中です。読み取り専用で開きます。";
        /// <summary>
        /// 設計用屋内条件 削除 タイトル
        /// </summary>
        public const string 設計用屋内条件_削除_タイトル = "削除";

        /// <summary>
        /// 設計用屋内条件 削除 内容
        /// </summary>
        public const string 設計用屋内条件_削除_内容 = "削除しますか?";

        /// <summary>
        /// 設計用屋内条件 削除 室使用中
        /// </summary>
        public const string 設計用屋内条件_削除_室使用中 = "室で使用されているため、削除できません。";

        /// <summary>
        /// 設計用屋内条件 行挿入 タイトル
        /// </summary>
        public const string 設計用屋内条件_行挿入_タイトル = "行挿入";

        /// <summary>
        /// 設計用屋内条件 行挿入 内容
        /// </summary>
        public const string 設計用屋内条件_行挿入_内容 = "入力した行がシート外にはみ出してしまうため、行挿入できません。";
        /// <summary>
        /// 設計用屋内条件 編集中 タイトル
        /// </summary>
        public const string 設計用屋内条件_編集中_タイトル = "設計用屋内条件の編集";

        /// <summary>
        /// 設計用屋内条件 編集中 内容
        /// </summary>
        public const string 設計用屋内条件_編集中_内容 = "同ソフトの別プロセスで編集中です。読み取り専用で開きます。";
        /// <summary>
        /// 品名検索置換 置換 タイトル
        /// </summary>
        public const string 品名検索置換_置換_タイトル = "置換";

        /// <summary>
        /// 品名検索置換 置換 データなし
        /// </summary>
        public const string 品名検索置換_置換_データなし = "一致するデータが見つかりません。";

        /// <summary>
        /// 品名検索置換 全置換 タイトル
        /// </summary>
        public const string 品名検索置換_全置換_タイトル = "すべて置換";

        /// <summary>
        /// 品名検索置換 全置換 置換後
        /// </summary>
        public const string 品名検索置換_全置換_置換後 = "{0} 件置換しました。";

        /// <summary>
        /// 品名検索置換 全置換 データなし
        /// </summary>
        public const string 品名検索置換_全置換_データなし = "置換対象が見つかりません。";

        /// <summary>
        /// 品名検索置換 検索 タイトル
        /// </summary>
        public const string 品名検索置換_検索_タイトル = "検索";

        /// <summary>
        /// 品名検索置換 検索 データなし
        /// </summary>
        public const string 品名検索置換_検索_データなし = "検索対象が見つかりません。";
        /// <summary>
        /// 簡易ダクト抵抗 タイトル
        /// </summary>
        public const string 簡易ダクト抵抗_タイトル = "簡易ダクト抵抗";

        /// <summary>
        /// 簡易ダクト抵抗 既定保存 タイトル
        /// </summary>
        public const string 簡易ダクト抵抗_既定保存_タイトル = "各種抵抗値の既定保存";

        /// <summary>
        /// 簡易ダクト抵抗 既定保存
        /// </summary>
        public const string 簡易ダクト抵抗_既定保存 = "各種抵抗値を新規案件の初期値として保存します。";

        /// <summary>
        /// 簡易ダクト抵抗 既定保存エラー
        /// </summary>
        public const string 簡易ダクト抵抗_既定保存エラー = "各種抵抗値の保存ができませんでした。\n\n原因: {0}";

        /// <summary>
        /// 簡易ダクト抵抗 機器番号エラー
        /// </summary>
        public const string 簡易ダクト抵抗_機器番号エラー = "換気対象室に対して同じ機器番号が設定できません。";
        /// <summary>
        /// 簡易ダクト部材編集 タイトル
        /// </summary>
        public const string 簡易ダクト部材編集_タイトル = "ダクト部材の編集";

        /// <summary>
        /// 簡易ダクト部材編集 部材追加 タイトル
        /// </summary>
        public const string 簡易ダクト部材編集_部材追加_タイトル = "部材追加";

        /// <summary>
        /// 簡易ダクト部材編集 部材追加 上限
        /// </summary>
        public const string 簡易ダクト部材編集_部材追加_上限 = "これ以上追加できません。 (上限: {0})";

        /// <summary>
        /// 簡易ダクト部材編集 部材名未設定
        /// </summary>
        public const string 簡易ダクト部材編集_部材名未設定 = "部材名は必ず入力してください。";

        /// <summary>
        /// 簡易ダクト部材編集 部材名重複
        /// </summary>
        public const string 簡易ダクト部材編集_部材名重複 = "部材名は重複できません。";
        /// <summary>
        /// 換気系統図 機器選定 タイトル
        /// </summary>
        public const string 換気系統図_機器選定_タイトル = "換気機器選定";
        /// <summary>
        /// 換気系統図 タイトル
        /// </summary>
        public const string 換気系統図_タイトル = "換気系統図";

        /// <summary>
        /// 換気系統図 ダクト記号のリセット 内容
        /// </summary>
        public const string 換気系統図_ダクト記号のリセット_内容 = "ダクト記号をリセットします。";
        /// <summary>
        /// 空調系統図 タイトル
        /// </summary>
        public const string 空調系統図_タイトル = "空調系統図";
        /// <summary>
        /// 空調系統図 機器選定 タイトル
        /// </summary>
        public const string 空調系統図_機器選定_タイトル = "空調機器選定";

        /// <summary>
        /// 空調系統図 系統移動 単一ページ削除
        /// </summary>
        public const string 空調系統図_系統移動_単一ページ削除 = "系統図が存在しないページ {0} が削除されます。";

        /// <summary>
        /// 空調系統図 系統移動 複数ページ削除
        /// </summary>
        public const string 空調系統図_系統移動_複数ページ削除 = "系統図が存在しないページ {0} ～ {1} が削除されます。";

        /// <summary>
        /// 空調系統図 系統移動 リセット 内容
        /// </summary>
        public const string 空調系統図_系統移動_リセット_内容 = "移動したすべての系統図をリセットし、自動で再配置します。";

        /// <summary>
        /// 負荷計算 R3データ エクスポート タイトル
        /// </summary>
        public const string 負荷計算R3データ_エクスポート_タイトル = "STABRO負荷計算R3ファイルのエクスポート";

        /// <summary>
        /// 負荷計算 R6データ エクスポート タイトル
        /// </summary>
        public const string 負荷計算R6データ_エクスポート_タイトル = "STABRO負荷計算R6ファイルのエクスポート";

        /// <summary>
        /// 負荷計算データ エクスポート 完了
        /// </summary>
        public const string 負荷計算データ_エクスポート_完了 = "エクスポートが完了しました。{0}";

        /// <summary>
        /// 負荷計算データ エクスポート 完了と開く
        /// </summary>
        public const string 負荷計算データ_エクスポート_完了と開く = "エクスポートが完了しました。{0}\n\n出力したファイルを開きますか?";

        /// <summary>
        /// 負荷計算データ_エクスポート_完了_ユーザー地区注意_未設定
        /// </summary>
        public const string 負荷計算データ_エクスポート_完了_ユーザー地区注意_未設定 = "\n\n「設計用屋外条件」がユーザー登録データのため、次の地区データは未設定です。\nSTABRO負荷計算にて、確認および設定してください。\n\n「設計用屋外条件」－「最多風向」\n「ガラス面標準日射取得IG」\n「太陽高度、太陽方位」\n「見掛けの太陽高度と方位角」\n「実効温度差ETD」\n「暖房設計用地中温度」";

        /// <summary>
        /// 負荷計算データ_エクスポート_完了_ユーザー地区注意_未更新
        /// </summary>
        public const string 負荷計算データ_エクスポート_完了_ユーザー地区注意_未更新 = "\n\n「設計用屋外条件」がユーザー登録データのため、次の地区データは更新していません。\nSTABRO負荷計算にて、確認および設定してください。\n\n「設計用屋外条件」－「最多風向」\n「ガラス面標準日射取得IG」\n「太陽高度、太陽方位」\n「見掛けの太陽高度と方位角」\n「実効温度差ETD」\n「暖房設計用地中温度」";

        /// <summary>
        /// 負荷計算データ エクスポート 更新なし
        /// </summary>
        public const string 負荷計算データ_エクスポート_更新なし = "更新するデータが1件も選択されていません。";

        /// <summary>
        /// 負荷計算データ エクスポート 更新確認
        /// </summary>
        public const string 負荷計算データ_エクスポート_更新確認 = "SeACDからSTABRO負荷計算を新規作成します。\n\n「はい」...新規作成\n「いいえ」...既存ファイルを更新";

        /// <summary>
        /// 負荷計算データ エクスポート 上書き確認
        /// </summary>
        public const string 負荷計算データ_エクスポート_上書き確認 = "既存のSTABRO負荷計算ファイルを上書きします。よろしいですか?";
        /// <summary>
        /// 負荷計算TSV インポート タイトル
        /// </summary>
        public const string 負荷計算TSV_インポート_タイトル = "STABRO負荷計算TSVファイルのインポート";
        /// <summary>
        /// 汎用負荷計算CSV インポート タイトル
        /// </summary>
        public const string 汎用負荷計算CSV_インポート_タイトル = "汎用負荷計算CSVファイルのインポート";

        /// <summary>
        /// 負荷計算データ インポート 完了
        /// </summary>
        public const string 負荷計算データ_インポート_完了 = "インポートが完了しました。";

        /// <summary>
        /// 負荷計算データ インポート 計算データなし
        /// </summary>
        public const string 負荷計算データ_インポート_計算データなし = "計算データが見つかりません。";

        /// <summary>
        /// 負荷計算データ インポート 外気読み込み確認
        /// </summary>
        public const string 負荷計算データ_インポート_外気読み込み確認 = "インポートデータの外気負荷を使用しますか?\n\n[はい] ... 外気負荷はインポートデータで上書き\n[いいえ] ... 外気負荷は本ソフトで計算";

        /// <summary>
        /// 負荷計算データ インポート 続行確認
        /// </summary>
        public const string 負荷計算データ_インポート_続行確認 = "階、室番号、室名が一致していない室があります。\nインポートを続行しますか？";
        /// <summary>
        /// インポート フォーマットエラー
        /// </summary>
        public const string インポート_フォーマットエラー = "ファイル形式が異なるため、インポートできません。";
        /// <summary>
        /// 機器メーカー変更 タイトル
        /// </summary>
        public const string 機器メーカー変更_タイトル = "機器メーカー変更";

        /// <summary>
        /// 機器メーカー変更 確認 直接入力あり
        /// </summary>
        public const string 機器メーカー変更_確認_直接入力あり = "選定対象が「手動」で入力した機器があります。\nメーカーを変更しますか?";

        /// <summary>
        /// 機器メーカー変更 確認
        /// </summary>
        public const string 機器メーカー変更_確認 = "メーカーを変更しますか?";
        /// <summary>
        /// 帳票出力 タイトル
        /// </summary>
        public const string 帳票出力_タイトル = "帳票出力";

        /// <summary>
        /// 帳票出力 出力確認
        /// </summary>
        public const string 帳票出力_出力確認 = "出力したファイルを開きますか?";
        /// <summary>
        /// エクスポート タイトル
        /// </summary>
        public const string エクスポート_タイトル = "エクスポート";

        /// <summary>
        /// エクスポート 出力確認
        /// </summary>
        public const string エクスポート_出力確認 = "出力したファイルを開きますか?";

        /// <summary>
        /// エクスポート 例外エラー
        /// </summary>
        public const string エクスポート_例外エラー = "エクスポート処理で問題が発生しました。処理を中止します。";
        /// <summary>
        /// インポート タイトル
        /// </summary>
        public const string インポート_タイトル = "インポート";

        /// <summary>
        /// インポート 例外エラー
        /// </summary>
        public const string インポート_例外エラー = "インポート処理で問題が発生しました。処理を中止します。";
        /// <summary>
        /// 旧ファイル インポート タイトル
        /// </summary>
        public const string 旧ファイル_インポート_タイトル = "旧バージョンファイルのインポート";

        /// <summary>
        /// 旧ファイル インポート 完了
        /// </summary>
        public const string 旧ファイル_インポート_完了 = "インポートが完了しました。\n\n画面の入力内容が変更となったため、旧バージョンデータを完全に再現できないことがあります。\n次の項目についてご確認ください。\n・特殊換気室\n・エアフローの繋がり";
        /// <summary>
        /// STABRO負荷計算ファイル インポート タイトル
        /// </summary>
        public const string STABRO負荷計算ファイル_インポート_タイトル = "STABRO負荷計算ファイルのインポート";

        /// <summary>
        /// STABRO負荷計算ファイル インポート 更新なし
        /// </summary>
        public const string STABRO負荷計算ファイル_インポート_更新なし = "更新するデータが1件も選択されていません。";

        /// <summary>
        /// STABRO負荷計算ファイル インポート 更新確認
        /// </summary>
        public const string STABRO負荷計算ファイル_インポート_更新確認 = "データを更新します。よろしいですか?";

        /// <summary>
        /// STABRO負荷計算ファイル インポート 設計用屋外条件
        /// </summary>
        public const string STABRO負荷計算ファイル_インポート_設計用屋外条件 = "STABRO負荷計算でユーザー入力した「設計用屋外条件」の「地名」が、SeACDでの最大登録数を超えるためインポートできません。";

        /// <summary>
        /// STABRO負荷計算ファイル ファイル読み込みエラー
        /// </summary>
        public const string STABRO負荷計算ファイル_ファイル読み込みエラー = "STABRO負荷計算のファイル形式と異なります。";
        /// <summary>
        /// ユーザー設定データ エクスポート タイトル
        /// </summary>
        public const string ユーザー設定データ_エクスポート_タイトル = "ユーザー設定データのエクスポート";

        /// <summary>
        /// ユーザー設定データ エクスポート 完了
        /// </summary>
        public const string ユーザー設定データ_エクスポート_完了 = "エクスポートが完了しました。";
        /// <summary>
        /// ユーザー設定データ インポート タイトル
        /// </summary>
        public const string ユーザー設定データ_インポート_タイトル = "ユーザー設定データのインポート";

        /// <summary>
        /// ユーザー設定データ インポート 完了
        /// </summary>
        public const string ユーザー設定データ_インポート_完了 = "インポートが完了しました。";

        /// <summary>
        /// ユーザー設定データ インポート 有効データエラー
        /// </summary>
        public const string ユーザー設定データ_インポート_有効データエラー = "'{0}'は、ユーザー設定データではありません。";

        /// <summary>
        /// ユーザー設定データ インポート 上書き確認
        /// </summary>
        public const string ユーザー設定データ_インポート_上書き確認 = "選択したデータを上書きします。";
        /// <summary>
        /// 機器表オプション 編集中 タイトル
        /// </summary>
        public const string 機器表オプション_編集中_タイトル = "機器表オプションの編集";

        /// <summary>
        /// 機器表オプション 編集中 内容
        /// </summary>
        public const string 機器表オプション_編集中_内容 = "同ソフトの別プロセスで編集中です。共有編集部分は読み取り専用となります。";

        /// <summary>
        /// マスターデータ コピー不能
        /// </summary>
        public const string マスターデータ_コピー不能 = "マスターデータのコピーができませんでした。\nオプションで「マスターデータの場所」を見直してください。\n\n■マスターデータの場所\n{0}\n\n■エラー原因\n{1}";
        /// <summary>
        /// ライセンス イスントール不完全
        /// </summary>
        public const string ライセンス_イスントール不完全 = "起動できません。\n\nインストールが正しく完了していない可能性があります。";
        /// <summary>
        /// 最新版チェック タイトル
        /// </summary>
        public const string 最新版チェック_タイトル = "最新版のチェック";

        /// <summary>
        /// 最新版チェック 更新なし
        /// </summary>
        public const string 最新版チェック_更新なし = "新しい更新プログラムはありません。";
        /// <summary>
        /// ファイル開く 開けない
        /// </summary>
        public const string ファイル開く_開けない = "ファイル \'{0}\' は開けませんでした。";

        /// <summary>
        /// ファイル開く ソフト最新確認
        /// </summary>
        public const string ファイル開く_ソフト最新確認 = "ファイル形式が新しい可能性があります。ソフトを最新にしてお試しください。";

        /// <summary>
        /// ファイルリスト フォルダなし
        /// </summary>
        public const string ファイルリスト_フォルダなし = "フォルダ \'{0}\' は開けませんでした。\nフォルダが存在しない可能性があります。";
        /// <summary>
        /// 建築設備設計基準変換 タイトル
        /// </summary>
        public const string 建築設備設計基準変換_タイトル = "建築設備設計基準の変換";

        /// <summary>
        /// 建築設備設計基準変換 確認
        /// </summary>
        public const string 建築設備設計基準変換_確認 = "保存してから「{0}」に変更しますか? \n\n「はい」選択すると保存後に変換します。\n「いいえ」を選択すると保存なしの変換になります。";
        /// <summary>
        /// 建築設備設計基準変換 確認 DataLink
        /// </summary>
        public const string 建築設備設計基準変換_確認_DataLink = "「{0}」に変更しますか? ";
        /// <summary>
        /// 建築設備設計基準変換 編集中 内容
        /// </summary>
        public const string 建築設備設計基準変換_編集中_内容 = "同ソフトの{0}が編集中のため変換できません。 \n\n{0}を閉じてから変換してください。";
        /// <summary>
        /// 負荷計算方法変更 タイトル
        /// </summary>
        public const string 負荷計算方法変更_タイトル = "負荷計算方法の変換";

        /// <summary>
        /// 負荷計算方法変換 確認
        /// </summary>
        public const string 負荷計算方法変換_確認 = "保存してから「{0}」に変更しますか? \n\n「はい」選択すると保存後に変換します。\n「いいえ」を選択すると保存なしの変換になります。";
        /// <summary>
        /// 負荷計算方法変換 確認 DataLink
        /// </summary>
        public const string 負荷計算方法変換_確認_DataLink = "「{0}」に変更しますか? ";
        /// <summary>
        /// 電源周波数変換 タイトル
        /// </summary>
        public const string 電源周波数変換_タイトル = "電源周波数の変換";
        /// <summary>
        /// 設備設計 変換完了
        /// </summary>
        public const string 設備設計_変換完了 = "変換が完了しました。";
        /// <summary>
        /// 換気選定 旧機器データ読込確認 内容
        /// </summary>
        public const string 換気選定_旧機器データ読込確認_内容 = "旧機器データが読み込まれていないか、サポートが終了している可能性があります。\n\n機器を変更する場合は、ファイル－オプション－機器選定タブの\n「メーカーの旧換気機器を入力可能にする」のチェックを確認してください。";

        /// <summary>
        /// 空調選定 旧機器データ読込確認 内容
        /// </summary>
        public const string 空調選定_旧機器データ読込確認_内容 = "旧機器データが読み込まれていないか、サポートが終了している可能性があります。\n\n機器を変更する場合は、ファイル－オプション－機器選定タブの「メーカーの旧空調機器を入力可能にする」のチェックを確認してください。";
        /// <summary>
        /// エアフロー図用紙サイズ変更 タイトル
        /// </summary>
        public const string エアフロー図用紙サイズ変更_タイトル = "用紙サイズの変更";

        /// <summary>
        /// エアフロー図 用紙サイズ変更確認 内容
        /// </summary>
        public const string エアフロー図用紙サイズ変更確認_内容 = "エアーフロー図が作成されていますが、用紙サイズを変更しますか？";
        /// <summary>
        /// オプション 選定機器 タイトル
        /// </summary>
        public const string オプション_選定機器_タイトル = "選定機器";

        /// <summary>
        /// オプション 選定機器 接続容量比 大小
        /// </summary>
        public const string オプション_選定機器_接続容量比_大小 = "接続容量比（マルチ・GHPのみ）の最小が最大を超えています。変更してください。";
        /// <summary>
        /// 空調系統プロパティ タイトル
        /// </summary>
        public const string 空調系統プロパティ_タイトル = "空調系統プロパティ";

        /// <summary>
        /// 空調系統プロパティ 接続容量比 大小
        /// </summary>
        public const string 空調系統プロパティ_接続容量比_大小 = "接続容量比の最小が最大を超えています。変更してください。";
        /// <summary>
        /// 排気室設定 タイトル
        /// </summary>
        public const string 排気室設定_タイトル = "対象室内への排気設定";

        /// <summary>
        /// 排気室設定 排気量
        /// </summary>
        public const string 排気室設定_排気量 = "室への合計排気量が換気機器の排気量を超えています。";

        /// <summary>
        /// 排気室設定 ダクト追加不可
        /// </summary>
        public const string 排気室設定_ダクト追加不可 = "{0}は、ダクトが最大まで接続されているため追加できません。";
        /// <summary>
        /// ユーザー機器 換気機器タイトル
        /// </summary>
        public const string ユーザー機器_換気機器タイトル = "換気機器 - ユーザー機器";

        /// <summary>
        /// ユーザー機器 マルチ型空調機器タイトル
        /// </summary>
        public const string ユーザー機器_マルチ型空調機器タイトル = "マルチ型空調機器 - ユーザー機器";

        /// <summary>
        /// ユーザー機器 パッケージ型空調機器タイトル
        /// </summary>
        public const string ユーザー機器_パッケージ型空調機器タイトル = "パッケージ型空調機器 - ユーザー機器";

        /// <summary>
        /// ユーザー機器 名前の変更タイトル
        /// </summary>
        public const string ユーザー機器_名前の変更タイトル = "名前の変更";

        /// <summary>
        /// ユーザー機器 名前重複
        /// </summary>
        public const string ユーザー機器_名前重複 = "名前が重複しています。変更してください。";

        /// <summary>
        /// ユーザー機器 削除確認
        /// </summary>
        public const string ユーザー機器_削除確認 = "選択した項目を削除します。\n（下階層および機器データも削除されます。）";
        /// <summary>
        /// ユーザー機器 階層削除確認
        /// </summary>
        public const string ユーザー機器_階層削除確認 = "選択した階層のみ削除します。（下階層のレベルが1つ上がります。）";
        /// <summary>
        /// ユーザー機器 必須項目確認
        /// </summary>
        public const string ユーザー機器_必須項目確認 = "電源周波数または品名が空欄の行は削除されます。よろしいでしょうか?";

        /// <summary>
        /// ユーザー機器_行挿入_内容
        /// </summary>
        public const string ユーザー機器_行挿入_内容 = "入力した行がシート外にはみ出してしまうため、行挿入できません。";

        /// <summary>
        /// ユーザー機器_行削除_内容
        /// </summary>
        public const string ユーザー機器_行削除_内容 = "削除しますか?";

        /// <summary>
        /// ユーザー機器 機器重複 追加
        /// </summary>
        public const string ユーザー機器_機器重複_追加 = "既に同じ名称の機器が登録されているため追加できません。";

        /// <summary>
        /// ユーザー機器 機器重複 削除
        /// </summary>
        public const string ユーザー機器_機器重複_削除 = "既に同じ名称の機器が登録されているため削除できません。";

        /// <summary>
        /// ユーザー機器 機器重複 階層削除
        /// </summary>
        public const string ユーザー機器_機器重複_階層削除 = "削除後に‘{0}’が重複するため削除できません。";

        /// <summary>
        /// ユーザー機器 登録確認
        /// </summary>
        public const string ユーザー機器_登録確認 = "選択した機器をユーザー機器として登録します。";

        /// <summary>
        /// ユーザー機器  パッケージ型空調機器 セット型番不一致
        /// </summary>
        public const string ユーザー機器_パッケージ型空調機器_セット型番不一致 = "室外機と室内機のセット型番が異なるため、ユーザー機器登録できません。\nセット型番を見直してください。";
        /// <summary>
        /// 換気エアフロー タイトル
        /// </summary>
        public const string 換気エアフロー_タイトル = "エアフロー";
        /// <summary>
        /// 換気エアフロー 名前変更タイトル
        /// </summary>
        public const string 換気エアフロー_名前変更タイトル = "名前の変更";

        /// <summary>
        /// エアフロー シートの削除 内容
        /// </summary>
        public const string 換気エアフロー_シートの削除_内容 = "エアフロー図が作成されていますが、シートを削除しますか?";

        /// <summary>
        /// 換気エアフロー 図形複製不可 内容
        /// </summary>
        public const string 換気エアフロー_図形複製不可_内容 = "機器または室は複製できません。";

        /// <summary>
        /// 換気エアフロー ガラリノード不良 内容
        /// </summary>
        public const string 換気エアフロー_ガラリノード不良_内容 = "ガラリノードを読み取れません。ガラリノードを再作成してください。";
        /// <summary>
        /// 諸元CSV・TSVファイル インポート タイトル
        /// </summary>
        public const string 諸元CSVTSVファイル_インポート_タイトル = "諸元CSV・TSVファイルのインポート";

        /// <summary>
        /// 諸元CSV・TSVファイル インポート ファイル読み込みエラー
        /// </summary>
        public const string 諸元CSVTSVファイル_インポート_ファイル読み込みエラー = "ファイル形式が異なるためファイルを読み込めません。";

        /// <summary>
        /// 諸元CSV・TSVファイル インポート SeACD項目
        /// </summary>
        public const string 諸元CSVTSVファイル_インポート_SeACD項目 = "SeACD項目が1件も選択されていません。";

        /// <summary>
        /// 諸元CSV・TSVファイル インポート 変換エラー
        /// </summary>
        public const string 諸元CSVTSVファイル_インポート_変換エラー = "{0}列目に選択した\'{1}\'の中に変換できない項目があります。";

        /// <summary>
        /// 諸元CSV・TSVファイル インポート 更新なし
        /// </summary>
        public const string 諸元CSVTSVファイル_インポート_更新なし = "更新するデータが1件も選択されていません。";

        /// <summary>
        /// 諸元CSV・TSVファイル インポート 更新確認
        /// </summary>
        public const string 諸元CSVTSVファイル_インポート_更新確認 = "データを更新します。よろしいですか?";

        /// <summary>
        /// 諸元CSV・TSVファイル インポート 追加上限
        /// </summary>
        public const string 諸元CSVTSVファイル_インポート_追加上限 = "室数の上限を超えているためインポートできません。 (上限: {0})";

        /// <summary>
        /// 諸元CSV・TSVファイル インポート インポートデータなし
        /// </summary>
        public const string 諸元CSVTSVファイル_インポート_インポートデータなし = "インポートするデータがありません。ファイルや設定を確認してください。";
        /// <summary>
        /// プリセット 登録
        /// </summary>
        public const string プリセット_登録 = "プリセットの登録";

        /// <summary>
        /// プリセット 削除
        /// </summary>
        public const string プリセット_削除 = "プリセットの削除";

        /// <summary>
        /// プリセット 名前重複確認
        /// </summary>
        public const string プリセット_名前重複確認 = "同名のプリセットが存在します。上書きしますか?";

        /// <summary>
        /// プリセット 削除確認
        /// </summary>
        public const string プリセット_削除確認 = "\'{0}\'を削除します。";

        /// <summary>
        /// プリセット名 変更
        /// </summary>
        public const string プリセット名_変更 = "プリセット名の変更";

        /// <summary>
        /// プリセット名 登録エラー
        /// </summary>
        public const string プリセット名_登録エラー = "プリセット名に\'{0}\'は登録できません。";

        /// <summary>
        /// プリセット名 名前変更エラー
        /// </summary>
        public const string プリセット名_名前変更エラー = "既に同じプリセット名が登録されているため変更できません。";

        /// <summary>
        /// プリセット数 登録数制限エラー
        /// </summary>
        public const string プリセット数_登録数制限エラー = "プリセット数の上限を超えるため登録できません。 (上限: {0})";
        /// <summary>
        /// 換気機器設計 タイトル
        /// </summary>
        public const string 換気機器設計_タイトル = "換気機器設計";

        /// <summary>
        /// 換気機器設計 機器番号エラー
        /// </summary>
        public const string 換気機器設計_機器番号エラー = "室に対して同じ機器番号が設定できません。";
        /// <summary>
        /// メーカー機器種類の一括変更 タイトル
        /// </summary>
        public const string メーカー機器種類の一括変更_タイトル = "メーカー・機器種類の一括変更";

        /// <summary>
        /// メーカー機器種類の一括変更 該当なし
        /// </summary>
        public const string メーカー機器種類の一括変更_該当なし = "変更後の機器が「該当なし」となっています。\nメーカーや機器種類などを見直してください。";

        /// <summary>
        /// メーカー機器種類の一括変更 確認
        /// </summary>
        public const string メーカー機器種類の一括変更_確認 = "変更した内容で機器種類を一括変更します。";
        /// <summary>
        /// 諸元グループ タイトル
        /// </summary>
        public const string 諸元グループ_タイトル = "諸元グループ";

        /// <summary>
        /// 諸元グループ タイトル マスターデータ
        /// </summary>
        public const string 諸元グループ_タイトル_マスターデータ = "諸元グループ - マスターデータ";

        /// <summary>
        /// 諸元グループ 編集中 タイトル
        /// </summary>
        public const string 諸元グループ_編集中_タイトル = "諸元グループの編集";

        /// <summary>
        /// 諸元グループ 編集中 内容
        /// </summary>
        public const string 諸元グループ_編集中_内容 = "同ソフトの別プロセスで編集中です。読み取り専用で開きます。";

        /// <summary>
        /// 諸元グループ 行挿入 タイトル
        /// </summary>
        public const string 諸元グループ_行挿入_タイトル = "行挿入";

        /// <summary>
        /// 諸元グループ 行挿入 内容
        /// </summary>
        public const string 諸元グループ_行挿入_内容 = "入力した行がシート外にはみ出してしまうため、行挿入できません。";

        /// <summary>
        /// 諸元グループ 削除 タイトル
        /// </summary>
        public const string 諸元グループ_削除_タイトル = "削除";

        /// <summary>
        /// 諸元グループ 削除 内容
        /// </summary>
        public const string 諸元グループ_削除_内容 = "削除しますか?";

        /// <summary>
        /// 諸元グループ 上書き確認
        /// </summary>
        public const string 諸元グループ_上書き確認 = "諸元グループを設定している室に、個別な値が入力されています。\n諸元グループの値で上書きしますが、よろしいですか?\n\n上書き対象の室数: {0}";

        /// <summary>
        /// 諸元グループ 上書き確認 詳細
        /// </summary>
        public const string 諸元グループ_上書き確認_詳細 = "{0} {1} {2} {3} → {4}";

        /// <summary>
        /// 諸元グループ マスター諸元グループ 読込 タイトル
        /// </summary>
        public const string 諸元グループ_マスター諸元グループ_読込_タイトル = "マスター諸元グループの読込";

        /// <summary>
        /// 諸元グループ マスター諸元グループ 読込 内容
        /// </summary>
        public const string 諸元グループ_マスター諸元グループ_読込_内容 = "マスター諸元グループのすべてを追加読込します。";

        /// <summary>
        /// 諸元グループ マスター諸元グループ 読込 中断
        /// </summary>
        public const string 諸元グループ_マスター諸元グループ_読込_中断 = "諸元グループの最大行数を超えたため、読込を中断しました。";

        /// <summary>
        /// 諸元グループ マスター諸元グループ 登録 タイトル
        /// </summary>
        public const string 諸元グループ_マスター諸元グループ_登録_タイトル = "マスター諸元グループに登録";

        /// <summary>
        /// 諸元グループ マスター諸元グループ 登録 内容
        /// </summary>
        public const string 諸元グループ_マスター諸元グループ_登録_内容 = "マスター諸元グループにすべての行を追加登録します。";

        /// <summary>
        /// 諸元グループ マスター諸元グループ 登録 中断
        /// </summary>
        public const string 諸元グループ_マスター諸元グループ_登録_中断 = "マスター諸元グループの最大行数を超えたため、登録を中断しました。";

        /// <summary>
        /// 諸元グループ マスター諸元グループ 登録 使用中
        /// </summary>
        public const string 諸元グループ_マスター諸元グループ_登録_使用中 = "別のSeACDでマスター諸元グループを使用しているため、追加できません。";

        /// <summary>
        /// 諸元グループ 換気方式 変更確認
        /// </summary>
        public const string 諸元グループ_換気方式_変更確認 = "変更した換気方式に沿わない換気設計機種が設定されています。換気設計機種を見直してください。";
        /// <summary>
        /// ドラッグ タイトル
        /// </summary>
        public const string ドラッグ_タイトル = "ドラッグ操作";
        /// <summary>
        /// ファイルダイアログ 表示エラー
        /// </summary>
        public const string ファイルダイアログ_表示エラー = "ファイルダイアログが開けませんでした。";
        /// <summary>
        /// 型番検索 検索結果なし
        /// </summary>
        public const string 型番検索_検索結果なし = "一致する機器が見つかりません。";
    }
}
