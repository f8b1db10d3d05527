namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// Config ファイルのキー項目
    /// </summary>
    public static class AppConfigConstants
    {
        /// <summary>
        /// ミューテックスオブジェクト用
        /// </summary>
        public const string MutexLockHeaderName = "Belnedex.Seacd.";

        /// <summary>
        /// 基準図番
        /// </summary>
        public const string StabroNumber = "StabroNumber";

        /// <summary>
        /// ホーム画面選択モード
        /// </summary>
        public const string SelectionMode = "SelectionMode";

        /// <summary>
        /// 電源周波数
        /// </summary>
        public const string PowerSupplyFrequency = "PowerSupplyFrequency";

        /// <summary>
        /// 室外設計条件UID
        /// </summary>
        public const string OutdoorConditionSelectedUid = "OutdoorConditionSelectedUid";

        /// <summary>
        /// 室内設計条件UID
        /// </summary>
        public const string IndoorConditionSelectedUid = "IndoorConditionSelectedUid";

        /// <summary>
        /// 図面サイズ
        /// </summary>
        public const string PaperSizeType = "PaperSizeType";     

        /// <summary>
        /// 型番にルート記号を出力するするか
        /// </summary>
        public const string IsOutputModelNumber = "IsOutputModelNumber";

        /// <summary>
        /// VAV 系統図風量表示切り替え
        /// </summary>
        public const string AirVolumeOutput = "AirVolumeOutput";

        /// <summary>
        /// アクセス登録ファイルパス
        /// </summary>
        public const string AccessFilePathName = "AccessFilePath";

        /// <summary>
        /// VMakerCatelogLastChoiceUid
        /// </summary>
        public const string VMakerCatalogLastChoiceUid = "VMakerCatalogLastChoiceUid";

        /// <summary>
        /// AcMakerCatalogLastChoiceUid
        /// </summary>
        public const string AcMakerCatalogLastChoiceUid = "AcMakerCatalogLastCoiceUid";

        /// <summary>
        /// DefaultPipeLengthMulti
        /// </summary>
        public const string DefaultPipeLengthMulti = "DefaultPipeLengthMulti";

        /// <summary>
        /// DefaultPipeLengthPackage
        /// </summary>
        public const string DefaultPipeLengthPackage = "DefaultPipeLengthPackage";

        /// <summary>
        /// DefaultOutdoorApplianceCapacityRatioMin
        /// </summary>
        public const string DefaultOutdoorApplianceCapacityRatioMin = "DefaultOutdoorApplianceCapacityRatioMin";

        /// <summary>
        /// DefaultOutdoorApplianceCapacityRatioMax
        /// </summary>
        public const string DefaultOutdoorApplianceCapacityRatioMax = "DefaultOutdoorApplianceCapacityRatioMax";

        /// <summary>
        /// DefaultEnthalpyExchangeEfficiencyCooling
        /// </summary>
        public const string DefaultEnthalpyExchangeEfficiencyCooling = "DefaultEnthalpyExchangeEfficiencyCooling";

        /// <summary>
        /// DefaultEnthalpyExchangeEfficiencyHeating
        /// </summary>
        public const string DefaultEnthalpyExchangeEfficiencyHeating = "DefaultEnthalpyExchangeEfficiencyHeating";

        /// <summary>
        /// App番号接頭辞／マルチ・デフォルト値
        /// </summary>
        public const string DefaultAppNumberPrefixMulti = "DefaultAppNumberPrefixEHP";

        /// <summary>
        /// App番号接頭辞／パッケージ・デフォルト値
        /// </summary>
        public const string DefaultAppNumberPrefixPackage = "DefaultAppNumberPrefixPackage";

        /// <summary>
        /// App番号接頭辞／GHP・デフォルト値
        /// </summary>
        public const string DefaultAppNumberPrefixGHP = "DefaultAppNumberPrefixGHP";

        /// <summary>
        /// App番号接頭辞／給気・デフォルト値
        /// </summary>
        public const string DefaultAppNumberPrefixSupplyFan = "DefaultAppNumberPrefixSupplyFan";

        /// <summary>
        /// App番号接頭辞／排気・デフォルト値
        /// </summary>
        public const string DefaultAppNumberPrefixExhaustFan = "DefaultAppNumberPrefixExhaustFan";

        /// <summary>
        /// App番号接頭辞／送風・デフォルト値
        /// </summary>
        public const string DefaultAppNumberPrefixSEFan = "DefaultAppNumberPrefixSEFan";

        /// <summary>
        /// App番号接頭辞／熱交換器・デフォルト値
        /// </summary>
        public const string DefaultAppNumberPrefixHex = "DefaultAppNumberPrefixHEX";

        /// <summary>
        /// App番号接頭辞／全熱交・デフォルト値
        /// </summary>
        public const string DefaultAppNumberPrefixSHex = "DefaultAppNumberPrefixSHEX";

        /// <summary>
        /// App番号接頭辞／空調機・デフォルト値
        /// </summary>
        public const string DefaultAppNumberPrefixOAU = "DefaultAppNumberPrefixOAU";

        /// <summary>
        /// App番号接頭辞／外気調和用GHP・デフォルト値
        /// </summary>
        public const string DefaultAppNumberPrefixOAG = "DefaultAppNumberPrefixOAG";

        /// <summary>
        /// App番号接頭辞／外気調和用EHP・デフォルト値
        /// </summary>
        public const string DefaultAppNumberPrefixEAG = "DefaultAppNumberPrefixEAG";

        /// <summary>
        /// 換気機器選定で旧機器等の表示を行うか
        /// </summary>
        public const string VOldApplianceVisible = "VOldApplianceVisible";

        /// <summary>
        /// 空調機器選定で旧機器等の表示を行うか
        /// </summary>
        public const string ACOldApplianceVisible = "ACOldApplianceVisible";

        /// <summary>
        /// 空調負荷計算/データ選択/外気負荷設定：室外エアハンドリングユニット冷房時外気負荷を再計算するか
        /// </summary>
        public const string OutdoorAirLoadCoolingAnotherTimeName = "IsOutdoorAirLoadCoolingAnotherTime";

        /// <summary>
        /// 図面キャンバスビューの表示の状態
        /// </summary>
        public const string Placement = "Placement";

        /// <summary>
        /// 図面キャンバスビューのドッキングの状態
        /// </summary>
        public const string DockCtrl = "DockCtrl";

        /// <summary>
        /// VAppTableRemarkLeft
        /// </summary>
        public const string VAppTableRemarkLeft = "VAppTableRemarkLeft";

        /// <summary>
        /// VAppTableRemarkCenter
        /// </summary>
        public const string VAppTableRemarkCenter = "VAppTableRemarkCenter";

        /// <summary>
        /// VAppTableRemarkRight
        /// </summary>
        public const string VAppTableRemarkRight = "VAppTableRemarkRight";

        /// <summary>
        /// AcAppTableRemarkLeft
        /// </summary>
        public const string AcAppTableRemarkLeft = "AcAppTableRemarkLeft";

        /// <summary>
        /// AcAppTableRemarkCenter
        /// </summary>
        public const string AcAppTableRemarkCenter = "AcAppTableRemarkCenter";

        /// <summary>
        /// AcAppTableRemarkRight
        /// </summary>
        public const string AcAppTableRemarkRight = "AcAppTableRemarkRight";

        /// <summary>
        /// LoadFileDirectry
        /// </summary>
        public const string LoadFileDirectry = "LoadFileDirectry";

        /// <summary>
        /// ユーザーマスターデータのフォルダパス
        /// </summary>
        public const string UserMasterDataDirPath = "UserMasterDataDirPath";

        /// <summary>
        /// 起動時にアップデートチェックを行う
        /// </summary>
        public const string StartingUpdateChecked = "StartingUpdateChecked";

        /// <summary>
        /// 検索・置換/品名/history
        /// </summary>
        public const string SearchStringHistory = "SearchStringHistory";

        /// <summary>
        /// 検索・置換/品名/history
        /// </summary>
        public const string ReplacementStringHistory = "ReplacementStringHistory";

        /// <summary>
        /// アプリ表／カスタムの最終適用対象
        /// </summary>
        public const string AppTableCustomLatestApplyUid = "AppTableCustomLatestApplyUid";

        /// <summary>
        /// エアフロー図を上階から見下ろす形で表示
        /// </summary>
        public const string IsViewVDiagramFromUpperFloor = "IsViewVDiagramFromUpperFloor";

        /// <summary>
        /// 運転電力変動相当値：自動設定
        /// </summary>
        public const string DefaultVentilationAutomaticSetting = "DefaultVentilationAutomaticSetting";

        /// <summary>
        /// エアフロー図作成時に、部材を挿入した箇所の下の空間に配置する
        /// </summary>
        public const string ClickToAddShapeToVAirflow = "ClickToAddShapeToVAirflow";

        /// <summary>
        /// 換気機器表示欄の幅
        /// </summary>
        public const string UserVApplianceViewColumnWidth = "UserVApplianceViewColumnWidth";

        /// <summary>
        /// マルチ外気調機器表示欄の幅
        /// </summary>
        public const string UserAcMultiOutdoorApplianceViewColumnWidth = "UserAcMultiOutdoorApplianceViewColumnWidth";

        /// <summary>
        /// マルチ室内機器表示欄の幅
        /// </summary>
        public const string UserAcMultiIndoorApplianceViewColumnWidth = "UserAcMultiIndoorApplianceViewColumnWidth";

        /// <summary>
        /// パッケージ機器表示欄の幅
        /// </summary>
        public const string UserAcPackageApplianceViewColumnWidth = "UserAcPackageApplianceViewColumnWidth";

        /// <summary>
        /// エアフロー図面用紙サイズ
        /// </summary>
        public const string VAirflowPaperSizeType = "VAirflowPaperSizeType";

        /// <summary>
        /// [Enter]キーで右に移動する
        /// </summary>
        public const string IsEnterKeyMoveToRight = "IsEnterKeyMoveToRight";

        /// <summary>
        /// マウスホイールでエアフロー表示拡大率を変更する
        /// </summary>
        public const string IsMouseWheelDisplayScaling = "IsMouseWheelDisplayScaling";

        /// <summary>
        /// 設計用屋内条件編集/計算条件入力/インポート先CSV読込
        /// </summary>
        public const string TextDataImportPresetUid = "TextDataImportPresetUid";

        /// <summary>
        /// 換気機器選定/選定結果リストビュー
        /// </summary>
        public const string VSelectionResultListViewColumnWidth = "VSelectionResultListViewColumnWidth";

        /// <summary>
        /// 諸元グループのVモデル名称検索・置換の履歴
        /// </summary>
        public const string VModelNumberSearchHistory = "VModelNumberSearchHistory";

        /// <summary>
        /// 諸元グループのAc外機モデル名称検索・置換の履歴
        /// </summary>
        public const string AcOutdoorModelNumberSearchHistory = "AcOutdoorModelNumberSearchHistory";

        /// <summary>
        /// 諸元グループのAc内機モデル名称検索・置換の履歴
        /// </summary>
        public const string AcIndoorModelNumberSearchHistory = "AcIndoorModelNumberSearchHistory";

        /// <summary>
        /// メーカー・機器種類の一括変更/対象機器のリストビュー
        /// </summary>
        public const string EqTypeBulkChangeViewColumnWidth = "EqTypeBulkChangeViewColumnWidth";

        /// <summary>
        /// ソフト起動時にメーカー・機器種類の一括変更画面を表示
        /// </summary>
        public const string IsShowEqTypeBulkChangeAtStartup = "IsShowEqTypeBulkChangeAtStartup";

        /// <summary>
        /// EtoS/AcAppearanceTable/内機と外機を別々に選定する
        /// </summary>
        public const string IsAcIndoorUnitSeparate = "IsAcIndoorUnitSeparate";

        /// <summary>
        /// EtoS/AcAppearanceTable/室内機をフリーサイズ能力制限する
        /// </summary>
        public const string IsAcIndoorMaxCapacityLimit = "IsAcIndoorMaxCapacityLimit";
        
    }
}
