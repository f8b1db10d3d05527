/*
 * Loads equipment data from an Excel workbook for a Project and keeps the user-facing text the
 * import can report. The constructor keeps a reference to the live project and also a DeepClone of
 * it, taken while Project recording is paused. ReadExcel opens the workbook and looks for the
 * ventilation and air-conditioning detail sheets by name. If neither sheet exists, it stops with a
 * message. Otherwise it reads each sheet that is present, then runs the ventilation post-step and
 * the air-conditioning post-step in that order. Once the book is open, it is closed on every path.
 * The constant tables map equipment names to drawing and image file names, category codes and
 * location types.
 */
using System;
using System.Collections.Generic;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using System.Windows;
using Microsoft.VisualBasic;

namespace Belnedex.Seacd.Import
{
    /// <summary>
    /// MEL-BIM出力データ（エクセル）のインポート
    /// </summary>
    public partial class MelbimSummaryImport
    {
        /// <summary>
        /// 出力メッセージを取得または設定します
        /// </summary>
        public string OutputMessage { get; set; } = "";


        /// <summary>
        /// 完了メッセージ
        /// </summary>
        private const string MessageComplete = "MEL-BIM出力データのインポートが完了しました。";

        /// <summary>
        /// 全データなしメッセージ
        /// </summary>
        private const string MessageNoAllData = "インポートデータがありません。\nインポートを中止します。";

        /// <summary>
        /// 全データ不一致メッセージ
        /// </summary>
        private const string MessageMismatchAllRoomUid = "インポートデータ側と受取側の室がすべて異なります。\nインポートを中止します。";

        /// <summary>
        /// 室不一致メッセージ
        /// </summary>
        private const string MessageMismatchRoomUid = "一致しない室が見つかりました。一致する室機器のみを反映しますか？";

        /// <summary>
        /// 周波数不一致データメッセージ
        /// </summary>
        private const string MessageMisMatchPowerSupplyFrequencys = "周波数が異なるためインポートできません。\n\n◆インポート側の周波数\n{0}";

        /// <summary>
        /// 室内機不整合メッセージ
        /// </summary>
        private const string MessageMismatchAcIndoor = "インポートデータ内に室内機が存在しない室外機があります。\nインポートを中止します。";

        /// <summary>
        /// 室外機不整合メッセージ
        /// </summary>
        private const string MessageMismatchAcOutdoor = "インポートデータ内に室外機が存在しない室内機があります。\nインポートを中止します。";

        /// <summary>
        /// 非空調室取り込みメッセージ
        /// </summary>
        private const string MessageNotAirCondition = "受取側の室が非空調室のため空調機器がインポートできません。\nインポートを中止します。\n\n◆非空調室\n";

        /// <summary>
        /// 台数なしメッセージ
        /// </summary>
        private const string MessageNoCount = "インポートデータ内に台数が未設定、または0台の機器があります。\nインポートを中止します。";

        /// <summary>
        /// 不審データメッセージ
        /// </summary>
        private const string MessageStrangeData = "データに不備がある可能性があります。ファイルを保存し再度、インポートを行ってください。";

        /// <summary>
        /// 1対多インポートメッセージ
        /// </summary>
        private const string MessageManyPackageIndooor = "1台のパッケージエアコンに対して室内機が複数あります。\nインポートを中止します。\n\n◆インポートできない空調機器\n";

        /// <summary>
        /// 系統重複メッセージ
        /// </summary>
        private const string MessageDuplicateVSystem = "受取側の換気室に対して、系統が重複する換気機器が複数あります。\nインポートを中止します。\n\n◆インポートできない換気機器\n";

        /// <summary>
        /// Begins with two line breaks, so when it is appended after another message a blank line
        /// separates the body from the heading of the ventilation-room list that follows.
        /// </summary>
        private const string MessageVRoomTitle = "\n\n◆インポートできない換気室\n";

        /// <summary>
        /// Same layout as the ventilation-room heading: two leading line breaks and a trailing one,
        /// so the air-conditioned room names appended after it start on their own line.
        /// </summary>
        private const string MessageAcRoomTitle = "\n\n◆インポートできない空調室\n";

        /// <summary>
        /// Heading for a list of ventilation appliances, built with the same two-leading,
        /// one-trailing line-break layout as the other titles, so it can be concatenated directly
        /// after a message body.
        /// </summary>
        private const string MessageVApplianceTitle = "\n\n◆インポートできない換気機器\n";

        /// <summary>
        /// Heading for a list of air-conditioning appliances, following the same line-break layout
        /// as the other list titles in this class.
        /// </summary>
        private const string MessageAcApplianceTitle = "\n\n◆インポートできない空調機器\n";

        /// <summary>
        /// 1室複数系統メッセージ
        /// </summary>
        private const string MessageAcRoomMultiSystem = "1室に複数の空調系統が設定されています。1室に１つの空調系統になるようにMEL-BIMで調整し、再度インポートしてください。\nインポートを中止します。";



        /// <summary>
        /// Heading for a list of air-conditioning systems. It can follow a message such as the
        /// multiple-systems-per-room text and uses the same line-break layout as the other titles.
        /// </summary>
        private const string MessageAcSystemTitle = "\n\n◆インポートできない空調系統\n";

        /// <summary>
        /// SeACD側の案件に室外機番号が重複しているときに出力するメッセージ
        /// </summary>
        private const string MessageDuplicateSystemNumber = "SeACD側の室外機番号が重複しているため、インポートできません。\nインポートを中止します";

        /// <summary>
        /// 系統室の室構成が異なるときのメッセージ
        /// </summary>
        private const string MessageMisMatchRoomConfigration = "インポートデータの空調系統について、現在のSeACD案件と異なる室構成になっています。\nインポートを中止します。";

        /// <summary>
        /// 室外機番号が重複しているときに出力するタイトル
        /// </summary>
        private const string MessageSystemNumber = "\n\n◆SeACD側の重複室外機番号\n";

        /// <summary>
        /// wini2k
        /// </summary>
        private const string Win2kName = "WIN2K";

        /// <summary>
        /// 分流コントローラ
        /// </summary>
        private const string SkipTypeName = "分流コントローラ";

        /// <summary>
        /// 統合室
        /// </summary>
        private const string IntegrateRoomName = "(TG";


        /// <summary>
        /// The project passed to the constructor, held by reference, so any change made through
        /// this field is a change to the caller's own Project object.
        /// </summary>
        private readonly Project project;

        /// <summary>
        /// Copy of the project produced by DeepClone in the constructor, before this importer has
        /// done any work. Being readonly, it keeps pointing at that same snapshot object for the
        /// importer's lifetime.
        /// </summary>
        private readonly Project backupProject;

        /// <summary>
        /// 空調メーカーUID
        /// </summary>
        private readonly Guid MasterMitsubishiUid = new Guid("6404FBCD-4BFA-440E-91D3-35E03C6CEFFC");


        /// <summary>
        /// 選定なし系機種名前リスト
        /// </summary>
        private readonly List<string> NoSelectModel = new List<string>() { "選定なし", "選定エラー" };


        /// <summary>
        /// 換気機器をキー、図面を含むリスト
        /// </summary>
        private readonly Dictionary<Tuple<string, string, string>, List<object>> VInfoList = new Dictionary<Tuple<string, string, string>, List<object>>
        {
            {
                new Tuple<string,string,string>("全熱交換器","全熱交換ユニット","天井カセット"),           new List<object>()
                { "全熱交換器簡易図.dxf","全熱交換器.dxf","全熱交換器.png",EqDataConstants.EqCategoryCodes.全熱交換器_天井カセット,EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                new Tuple<string,string,string>("全熱交換器","全熱交換ユニット","天井埋込"),           new List<object>()
                { "全熱交換器簡易図.dxf","全熱交換器.dxf","全熱交換器.png",EqDataConstants.EqCategoryCodes.全熱交換器_天井カセット,EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                new Tuple<string,string,string>("全熱交換器","全熱交換ユニット","天井埋込耐湿形"),           new List<object>()
                { "全熱交換器簡易図.dxf","全熱交換器.dxf","全熱交換器.png",EqDataConstants.EqCategoryCodes.全熱交換器_天井カセット,EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                new Tuple<string,string,string>("全熱交換器","全熱交換ユニット","床置き"),           new List<object>()
                        { "全熱交換器簡易図.dxf","全熱交換器.dxf","全熱交換器.png",EqDataConstants.EqCategoryCodes.全熱交換器_天井カセット,EqDataConstants.AcIndoorLocationTypes.床置き }
            },
            {
                new Tuple<string,string,string>("全熱交換器","全熱交換ユニット","天吊露出"),           new List<object>()
                { "全熱交換器簡易図.dxf","全熱交換器.dxf","全熱交換器.png",EqDataConstants.EqCategoryCodes.全熱交換器_天井カセット,EqDataConstants.AcIndoorLocationTypes.壁掛け
                }
            },
            {
                new Tuple<string,string,string>("全熱交換器","外気処理機","天井埋込"),           new List<object>()
                { "全熱交換器簡易図.dxf","外気処理機.dxf","外気処理機.png",EqDataConstants.EqCategoryCodes.外気処理機,EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                new Tuple<string,string,string>("顕熱交換器","顕熱交換ユニット","天井カセット"),           new List<object>()
                { "全熱交換器簡易図.dxf","全熱交換器.dxf","全熱交換器.png",EqDataConstants.EqCategoryCodes.顕熱交換器,EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                new Tuple<string,string,string>("顕熱交換器","顕熱交換ユニット","天井埋込"),           new List<object>()
                { "全熱交換器簡易図.dxf","全熱交換器.dxf","全熱交換器.png",EqDataConstants.EqCategoryCodes.顕熱交換器,EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                new Tuple<string,string,string>("顕熱交換器","顕熱交換ユニット","天井埋込耐湿形"),           new List<object>()
                { "全熱交換器簡易図.dxf","全熱交換器.dxf","全熱交換器.png",EqDataConstants.EqCategoryCodes.顕熱交換器,EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                new Tuple<string,string,string>("遠心送風機（多翼形送風機）","天井扇（ダクト用換気扇）","サニタリー用"),           new List<object>()
                { "汎用ファン.dxf", "", "換気扇.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            },
            {
                new Tuple<string,string,string>("遠心送風機（多翼形送風機）","天井扇（ダクト用換気扇）","台所用"),           new List<object>()
                { "汎用ファン.dxf", "", "換気扇.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            },
            {
                new Tuple<string,string,string>("遠心送風機（多翼形送風機）","天井扇（ダクト用換気扇）","居室用"),           new List<object>()
                { "汎用ファン.dxf", "", "換気扇.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            },
            {
                new Tuple<string,string,string>("遠心送風機（多翼形送風機）","天井扇（ダクト用換気扇）","中間ダクト用"),           new List<object>()
                { "汎用ファン.dxf", "", "換気扇.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            },
            {
                new Tuple<string,string,string>("遠心送風機（多翼形送風機）","ストレートシロッコファン","標準"),           new List<object>()
                { "汎用ファン.dxf", "", "ストレートシロッコファン.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            },
            {
                new Tuple<string,string,string>("遠心送風機（多翼形送風機）","ストレートシロッコファン","消音形"),           new List<object>()
                { "汎用ファン.dxf", "", "ストレートシロッコファン.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            },
            {
                new Tuple<string,string,string>("遠心送風機（多翼形送風機）","ストレートシロッコファン","厨房"),           new List<object>()
                { "汎用ファン.dxf", "", "ストレートシロッコファン.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            },
            {
                new Tuple<string,string,string>("遠心送風機（多翼形送風機）","ストレートシロッコファン","高静圧"),           new List<object>()
                { "汎用ファン.dxf", "", "ストレートシロッコファン.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            },
            {
                new Tuple<string,string,string>("遠心送風機（多翼形送風機）","ストレートシロッコファン","耐湿"),           new List<object>()
                { "汎用ファン.dxf", "", "ストレートシロッコファン.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            },
            {
                new Tuple<string,string,string>("遠心送風機（多翼形送風機）","浴室乾燥暖房換気扇","天井設置形"),           new List<object>()
                { "汎用ファン.dxf", "", "換気扇.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            },
            {
                new Tuple<string,string,string>("遠心送風機（多翼形送風機）","浴室乾燥暖房換気扇","壁掛形"),           new List<object>()
                { "汎用ファン.dxf", "", "換気扇.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            },
            {
                new Tuple<string,string,string>("軸流送風機","有圧換気扇","有圧換気扇"),           new List<object>()
                { "汎用ファン.dxf", "", "有圧換気扇.png",EqDataConstants.EqCategoryCodes.空調設備2, EqDataConstants.AcIndoorLocationTypes.天井埋め込み
                }
            }
        };

        /// <summary>
        /// ＭＥＬ－ＢＩＭ室外機名称、空調機器、SECD空調系統をキー、図面を含むリスト
        /// </summary>
        private readonly Dictionary<string, List<object>> AcOutdoorInfoList = new Dictionary<string, List<object>>
        {
            {
                "マルチ",           new List<object>()
                { "EHP-01.dxf","EHP-01.png","MultiAC",EqDataConstants.EqCategoryCodes.空調設備
                }
            },
            {
                "パッケージ（店舗・事務所用）",           new List<object>()
                { "PAC-01.dxf","PAC-01.png","OfficeAC", EqDataConstants.EqCategoryCodes.パッケージエアコン
           }
            },
            {
                "設備用",           new List<object>()
                { "PAC-01.dxf","PAC-01.png","EquipmentAC", EqDataConstants.EqCategoryCodes.パッケージエアコン
                }
            },
            {
                "ルームエアコン",           new List<object>()
                { "PAC-01.dxf","PAC-01.png","RoomAC", EqDataConstants.EqCategoryCodes.パッケージエアコン
                }
            }
        };


        /// <summary>
        /// ＭＥＬ－ＢＩＭ室内機名称、空調機器、SECD空調系統をキー、図面を含むリスト
        /// </summary>
        private readonly Dictionary<string, List<object>> AcIndoorInfoList = new Dictionary<string, List<object>>
        {
            {
                "カセット形（１方向）",           new List<object>()
                { "EHP-01-CK-1.dxf","EHP-01-CK-1.png","CK-1",EqDataConstants.EqCategoryCodes.室内機_カセット形,EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                "カセット形（２方向）",           new List<object>()
                { "EHP-01-CK-2.dxf","EHP-01-CK-2.png","CK-2",EqDataConstants.EqCategoryCodes.室内機_カセット形2方向, EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                "カセット形（４方向）",           new List<object>()
                { "EHP-01-CK-4.dxf","EHP-01-CK-4.png","CK-4",EqDataConstants.EqCategoryCodes.室内機_カセット形, EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                "天井吊り（露出）",           new List<object>()
                { "EHP-01-CR.dxf","EHP-01-CR.png","CR",EqDataConstants.EqCategoryCodes.室内機_天井吊り露出, EqDataConstants.AcIndoorLocationTypes.壁掛け
                }
            },
            {
                "天井吊り（厨房）",           new List<object>()
                { "EHP-01-CRK.dxf","EHP-01-CRK.png","CRK",EqDataConstants.EqCategoryCodes.室内機_天井吊り厨房, EqDataConstants.AcIndoorLocationTypes.壁掛け
                }
            },
            {
                "天井吊り（隠ぺい片ダクト）",           new List<object>()
                { "EHP-01-CIS.dxf","EHP-01-CIS.png","CIS",EqDataConstants.EqCategoryCodes.室内機_天井吊り隠ぺい片ダクト, EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                "天井吊り（隠ぺい両ダクト）",           new List<object>()
                { "EHP-01-CID.dxf","EHP-01-CID.png","CID",EqDataConstants.EqCategoryCodes.室内機_天井吊り隠ぺい両ダクト, EqDataConstants.AcIndoorLocationTypes.室内
                }
            },
            {
                "壁掛（露出）",           new List<object>()
                { "EHP-01-WR.dxf","EHP-01-WR.png","WR",EqDataConstants.EqCategoryCodes.室内機_壁掛露出, EqDataConstants.AcIndoorLocationTypes.壁掛け
                }
            },
            {
                "床置（露出）縦形",           new List<object>()
                { "EHP-01-FRV.dxf","EHP-01-FRV.png","FRV",EqDataConstants.EqCategoryCodes.室内機_床置露出縦形, EqDataConstants.AcIndoorLocationTypes.床置き
                }
            },
            {
                "床置（露出）横形",           new List<object>()
                { "EHP-01-FRH.dxf","EHP-01-FRH.png","FRH",EqDataConstants.EqCategoryCodes.室内機_床置露出横形, EqDataConstants.AcIndoorLocationTypes.床置き
                }
            },
            {
                "床置（隠ぺい）横形",           new List<object>()
                { "EHP-01-FIH.dxf","EHP-01-FIH.png","FIH",EqDataConstants.EqCategoryCodes.室内機_床置隠ぺい横形, EqDataConstants.AcIndoorLocationTypes.床置き
                }
            },
            {
                "クリーンルーム",           new List<object>()
                { "EHP-01-CID.dxf","EHP-01-CID.png","CK-CL",EqDataConstants.EqCategoryCodes.室内機_天井吊り隠ぺい片ダクト, EqDataConstants.AcIndoorLocationTypes.室内
                }
            }
        };


        /// <summary>
        /// ＭＥＬ－ＢＩＭ換気機器名称、空調機器、SECD　VAV系統をキー、図面を含むリスト
        /// </summary>
        private readonly Dictionary<string, List<object>> VExchangerInfoList = new Dictionary<string, List<object>>
        {
            {
                "直膨コイル付全熱交換ユニット",           new List<object>()
                { "全熱交換器簡易図.dxf","外気処理機.dxf","外気処理機.png","RDF",EqDataConstants.EqCategoryCodes.外気処理機,EqDataConstants.AcIndoorLocationTypes.室内,VClassificationKeys.同時給排
                }
            },
            {
                "外気処理エアコン（給気のみ）",           new List<object>()
                { "外気処理機.dxf","外気処理機.dxf","外気処理機.png","GE",EqDataConstants.EqCategoryCodes.外気処理エアコン, EqDataConstants.AcIndoorLocationTypes.室内, VClassificationKeys.給気
                }
            },
            {
                "室温サーモ形給気処理ユニット（壁）",           new List<object>()
                { "EHP-01-CIS.dxf","EHP-01-CIS.dxf","EHP-01-CIS.png","FIVAF",EqDataConstants.EqCategoryCodes.外気処理エアコン, EqDataConstants.AcIndoorLocationTypes.壁掛け, VClassificationKeys.給気
                }
            },
            {
                "室温サーモ形給気処理ユニット（天井）",           new List<object>()
                { "外気処理機.dxf","外気処理機.dxf","外気処理機.png","CIDAF-r",EqDataConstants.EqCategoryCodes.外気処理エアコン,EqDataConstants.AcIndoorLocationTypes.室内, VClassificationKeys.給気
                }
            },
            {
                "オールフレッシュ天井埋込形",           new List<object>()
                { "外気処理機.dxf","外気処理機.dxf","外気処理機.png","CIDAF",EqDataConstants.EqCategoryCodes.外気処理エアコン,EqDataConstants.AcIndoorLocationTypes.室内, VClassificationKeys.給気
                }
            },
            {
                "直膨コイル付全熱交換ユニット（外気選定）",           new List<object>()
                { "全熱交換器簡易図.dxf","外気処理機.dxf","外気処理機.png","RDF外気選定",EqDataConstants.EqCategoryCodes.外気処理機,EqDataConstants.AcIndoorLocationTypes.室内,VClassificationKeys.同時給排
                }
            },
            {
                "外気処理エアコン（給気のみ）（外気選定）",           new List<object>()
                { "外気処理機.dxf","外気処理機.dxf","外気処理機.png","GE外気選定",EqDataConstants.EqCategoryCodes.外気処理エアコン, EqDataConstants.AcIndoorLocationTypes.室内, VClassificationKeys.給気
                }
            },
            {
                "室温サーモ形給気処理ユニット（壁）（外気選定）",           new List<object>()
                { "EHP-01-CIS.dxf","EHP-01-CIS.dxf","EHP-01-CIS.png","FIVAF外気選定",EqDataConstants.EqCategoryCodes.外気処理エアコン, EqDataConstants.AcIndoorLocationTypes.壁掛け, VClassificationKeys.給気, false
                }
            },
            {
                "室温サーモ形給気処理ユニット（天井）（外気選定）",           new List<object>()
                { "外気処理機.dxf","外気処理機.dxf","外気処理機.png","CIDAF-r外気選定",EqDataConstants.EqCategoryCodes.外気処理エアコン,EqDataConstants.AcIndoorLocationTypes.室内, VClassificationKeys.給気
                }
            },
            {
                "オールフレッシュ天井埋込形（外気選定）",           new List<object>()
                { "外気処理機.dxf","外気処理機.dxf","外気処理機.png","CIDAF外気選定",EqDataConstants.EqCategoryCodes.外気処理エアコン,EqDataConstants.AcIndoorLocationTypes.室内, VClassificationKeys.給気
                }
            }
        };

        /// <summary>
        /// Ventilation-side rows, each an IDictionary keyed by int. ReadExcel replaces this with a
        /// new empty list on every call, so nothing added during an earlier call survives into the
        /// next one.
        /// </summary>
        private List<IDictionary<int, object>> vImportList;

        /// <summary>
        /// Air-conditioning-side rows, with the same shape as the ventilation list. ReadExcel
        /// resets it in the same way at the start of every call.
        /// </summary>
        private List<IDictionary<int, object>> acImportList;
        /// <summary>
        /// Element type is Guid?, so the list can hold null entries as well as Guid values.
        /// </summary>
        private List<Guid?> noRoomUidList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="project">Projectクラス</param>
        public MelbimSummaryImport(Project project)
        {
            // Only the reference is stored, not a copy. The snapshot taken below is what stays
            // separate from later edits to this object.
            this.project = project;

            // PauseRecord and ResumeRecord bracket just the DeepClone call. If DeepClone throws,
            // ResumeRecord is not reached and the exception leaves the constructor.
            Project.PauseRecord();
            // This local has the same name as the field and shadows it. The clone is assigned to
            // the readonly field only after recording has been resumed.
            var backupProject = project.DeepClone<Project>();
            // Called straight after cloning, so the paused span covers only the clone and none of
            // the import work done later.
            Project.ResumeRecord();
            // A readonly field can be assigned only in a constructor, so this is the one point
            // where the snapshot is set.
            this.backupProject = backupProject;
        }




        /// <summary>
        /// 文字列をワイド文字に変換する
        /// </summary>
        /// <param name="value">文字列</param>
        /// <returns>変換された文字列</returns>
        private String GetConvName(String value)
        {
            return Strings.StrConv(value, VbStrConv.Wide, 0).Replace("　", "");
        }

        #region 機器一覧リスト取り込み用

        // 機器一覧リストインポート用

        /// <summary>
        /// 換気-機器リスト詳細シート名
        /// </summary>
        private const string SheetNameVentilation = "換気-機器リスト詳細";

        /// <summary>
        /// ReadExcel looks this name up next to the ventilation sheet name. The import is aborted
        /// only when neither sheet is found, so a workbook with just this sheet still goes on.
        /// </summary>
        private const string SheetNameAirCondition = "空調-機器リスト詳細";

        /// <summary>
        /// Cell address in A1 notation, meaning column A, row 3.
        /// </summary>
        private const string StartCell = "A3";

        /// <summary>
        /// Excelファイルの読み込み
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>結果</returns>
        public ProcessResultKeys ReadExcel(String fileName)
        {
            // A new workbook reader is created on every call, so no open-book state carries over
            // between ReadExcel calls.
            ExcelCreator6.XlsxCreator cre = new ExcelCreator6.XlsxCreator();
            // Both row lists are recreated before anything else. They are therefore empty but
            // non-null even on the abort path, and rows from a previous workbook are discarded.
            vImportList = new List<IDictionary<int, object>>();
            // Reset together with the ventilation list, so the two lists always describe the same
            // workbook.
            acImportList = new List<IDictionary<int, object>>();


            // ReadBook sits outside the try. If it throws, the finally block is never entered,
            // CloseBook is not called, and the exception goes straight to the caller.
            cre.ReadBook(fileName);
            // The finally block runs for the abort return, for the normal return and for
            // exceptions from any reading step, so the book opened above is closed on each of
            // these paths.
            try
            {
                // SheetNo2 returns the sheet index for a name, or -1 when the workbook has no such
                // sheet. Both lookups run before either sheet is read.
                int vSheetNo = cre.SheetNo2(SheetNameVentilation);
                // This is looked up even when the ventilation sheet is missing, because either
                // sheet alone is enough for the import to continue.
                int acSheetNo = cre.SheetNo2(SheetNameAirCondition);
                // Aborts only when both lookups return -1. For example, vSheetNo 0 with acSheetNo
                // -1 passes this check and only the ventilation sheet is read.
                if (vSheetNo == -1 && acSheetNo == -1)
                {
                    // The only place in ReadExcel that sets OutputMessage. On the other paths the
                    // value left by earlier code stays unchanged here.
                    this.OutputMessage = MessageNoAllData;
                    // Returns before any reading or post-processing, so both row lists stay empty.
                    // The finally block still closes the book.
                    return ProcessResultKeys.中止;
                }

                // Reading is skipped for a missing sheet, but its post-step below still runs.
                if (vSheetNo != -1)
                {
                    // The reader method receives only the workbook object, so the sheet selected
                    // here is the one that is current while it runs. This assignment must come
                    // before the call.
                    cre.SheetNo = vSheetNo;
                    // Runs before the air-conditioning sheet is selected, so the reader is still
                    // positioned on the ventilation sheet during this call.
                    ReadVExcel(cre);
                }
                // Checked separately from the ventilation sheet, so a workbook with both sheets
                // has both read, ventilation first.
                if (acSheetNo != -1)
                {
                    // Overwrites the sheet chosen for ventilation. This works only because the
                    // ventilation read has already finished.
                    cre.SheetNo = acSheetNo;
                    // Given the same workbook object, now positioned on the air-conditioning
                    // sheet.
                    ReadAcExcel(cre);
                }

                // Runs only after both sheets have been read, and whether or not the ventilation
                // sheet existed. For example, a workbook with only the air-conditioning sheet
                // still reaches this call with an empty ventilation list.
                ReadVAfterProc();
                // Always follows the ventilation post-step. Like it, this runs even when its own
                // sheet was missing, in which case it sees an empty row list.
                ReadAcAfterProc();
            }
            finally
            {
                // Closes the reader created in this call, on the abort path, on the normal path
                // and when a step throws.
                cre.CloseBook(true);
            }
            // Reached only when no step inside the try threw. The result is returned after the
            // finally block has closed the book.
            return ProcessResultKeys.正常;
        }

        #endregion
    }
}
