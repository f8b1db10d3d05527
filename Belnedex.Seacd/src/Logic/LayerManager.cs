using Belnedex.DrawingObjects;
using System.Drawing;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 「SdoLayer」名の定数集です。
    /// </summary>
    public static class LayerManager
    {
        #region 定数(SdoLayer名)

        /// <summary>
        /// 「SdoLayer」名の定数です。標準フレーム 全体オフ・削除 (lay0)表示用
        /// </summary>
        public const string ZFRAM = "ZFRAM";

        /// <summary>
        /// 「SdoLayer」名の定数です。標準フレーム ミニタイトル (lay3)
        /// </summary>
        public const string ZFRAMS = "ZFRAMS";

        /// <summary>
        /// 「SdoLayer」名の定数です。標準フレーム　タイトル 不透明 (lay4)枠削除せず、表示をこれで切替える
        /// </summary>
        public const string ZPAPER = "ZPAPER";

        /// <summary>
        /// 「SdoLayer」名の定数です。標準フレーム　Z-BLD 基準階平面図に表示する上下階のPFS（lay5） 灰色膨らませて表示
        /// </summary>
        public const string Z_BLD = "Z-BLD";

        /// <summary>
        /// 「SdoLayer」名の定数です。印刷図面の標題（表紙・表紙裏・内容一覧）(lay6)
        /// </summary>
        public const string ZZ_TIT = "ZZ-TIT";

        /// <summary>
        /// 「SdoLayer」名の定数です。 モデル図 : 標題 (lay21)
        /// </summary>
        public const string ME_TIT = "ME-TIT";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay22)モデル図：ルーム
        /// </summary>
        public const string ME_RM = "ME-RM";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay23)
        /// </summary>
        public const string ME_TXTN = "ME-TXTN";

        /// <summary>
        /// 「SdoLayer」名の定数です。モデル図 : 色コードの文字 (lay24)
        /// </summary>
        public const string ME_CHTT = "ME-CHTT";

        /// <summary>
        /// 「SdoLayer」名の定数です。色コードの矩形 (lay25)
        /// </summary>
        public const string ME_CHTL = "ME-CHTL";

        /// <summary>
        /// 「SdoLayer」名の定数です。ナンバリング(lay28)
        /// </summary>
        public const string MT_NO = "MT-NO";

        /// <summary>
        /// 「SdoLayer」名の定数です。モデル補助線 (lay51)室番号・使用個所・CE熱量
        /// </summary>
        public const string MT_ETC = "MT-ETC";

        /// <summary>
        /// 「SdoLayer」名の定数です。SG図面内配管設備の室名(lay40)
        /// </summary>
        public const string AS_CN = "AS-CN";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay46)赤文字案内用
        /// </summary>
        public const string AP_R = "AP-R";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay63), ｼﾝｸﾞﾙ 水色線
        /// </summary>
        public const string AD_CY = "AD-CY";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay64), ｼﾝｸﾞﾙ 茶色線
        /// </summary>
        public const string AD_MA = "AD-MA";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay65), ｼﾝｸﾞﾙ 水色点線
        /// </summary>
        public const string AD_PASS = "AD-PASS";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay66), ｼﾝｸﾞﾙ 橙色線
        /// </summary>
        public const string AD_NA = "AD-NA";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay67), ｼﾝｸﾞﾙ 緑色線
        /// </summary>
        public const string AD_FE = "AD_FE";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay80) vairflow 屋外参照図 灰色線。「VAirflowRoom.Layer」に使用されている。
        /// </summary>
        public const string VAirflowRoom = "AIRFLOW-ROOM";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay81) vairflow 屋外参照図 灰色線。「VAirflowApp.Layer」に使用されている。
        /// </summary>
        public const string VAirflowApp = "AIRFLOW-APP";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay82) vairflow 屋外参照図 灰色線。「VAirflowOpening.Layer」に使用されている。
        /// </summary>
        public const string VAirflowOpening = "AIRFLOW-OPENING";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay83) vairflow 屋外参照図 黒線。「VAirflowDuct.Layer」に使用されている。
        /// </summary>
        public const string VAirflowDuct = "AIRFLOW-DUCT";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay84) vairflow 屋外参照図 接続部 黒線「VAirflowPassDuct.LayerVAirflowDuct.Layer」
        /// </summary>
        public const string VAirflowPassDuct = "AIRFLOW-PASSDUCT";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay85) vairflow 屋外参照図 テキスト用レイヤー
        /// </summary>
        public const string VAirflowText = "AIRFLOW-TEXT";

        /// <summary>
        /// 「SdoLayer」名の定数です。(lay86) vairflow 屋外参照図 赤線。「VAirflowScreenDuct.Layer」に使用されている。
        /// </summary>
        public const string VAirflowScreen = "AIRFLOW-SCREEN";

        #endregion

        /// <summary>
        /// 指定されたページに標準のレイヤーを作成し、それらを保持するLayersを返す。
        /// </summary>
        /// <param name="page">レイヤーを作成するページ</param>
        /// <returns>
        /// 作成または取得したレイヤーを保持するLayers。
        /// </returns>
        public static Layers CreateLayers(SdoPage page)
        {
            // The returned object only holds references; the layers themselves live in
            // page.Layers.
            var layers = new Layers();

            // 第1レイヤーを編集
            SetLayerProp(page.Layers[0], false, false, Color.Empty);

            // 標準フレーム関連
            layers.ZFRAM = CreateLayer(page, ZFRAM, false, false, Color.Black);
            // All layers are created disabled and without point search; colors only apply when the
            // layer is new.
            layers.ZFRAMS = CreateLayer(page, ZFRAMS, false, false, Color.Black);
            layers.ZPAPER = CreateLayer(page, ZPAPER, false, false, Color.Black);
            layers.Z_BLD = CreateLayer(page, Z_BLD, false, false, Color.FromArgb(192, 192, 192));

            // 印刷図面関連
            layers.ZZ_TIT = CreateLayer(page, ZZ_TIT, false, false, Color.Black);

            // モデル図関連
            layers.ME_TIT = CreateLayer(page, ME_TIT, false, false, Color.Black);
            layers.ME_RM = CreateLayer(page, ME_RM, false, false, Color.Black);
            layers.ME_TXTN = CreateLayer(page, ME_TXTN, false, false, Color.Black);
            layers.ME_CHTT = CreateLayer(page, ME_CHTT, false, false, Color.Black);
            layers.ME_CHTL = CreateLayer(page, ME_CHTL, false, false, Color.Black);
            layers.MT_NO = CreateLayer(page, MT_NO, false, false, Color.Black);
            // Color.Empty leaves these layers without a set draw color.
            layers.MT_ETC = CreateLayer(page, MT_ETC, false, false, Color.Empty);

            // 空調設備図関連
            layers.AS_CN = CreateLayer(page, AS_CN, false, false, Color.Black);
            layers.AP_R = CreateLayer(page, AP_R, false, false, Color.Magenta);
            layers.AD_CY = CreateLayer(page, AD_CY, false, false, Color.FromArgb(0, 191, 255));
            layers.AD_MA = CreateLayer(page, AD_MA, false, false, Color.FromArgb(114, 152, 0));
            layers.AD_PASS = CreateLayer(page, AD_PASS, false, false, Color.FromArgb(0, 63, 255));
            layers.AD_NA = CreateLayer(page, AD_NA, false, false, Color.FromArgb(237, 125, 49));
            layers.AD_FE = CreateLayer(page, AD_FE, false, false, Color.FromArgb(114, 152, 0));

            // VAirflow 屋外参照図関連
            layers.VAirflowRoom = CreateLayer(page, VAirflowRoom, false, false, Color.FromArgb(192, 192, 192));
            layers.VAirflowApp = CreateLayer(page, VAirflowApp, false, false, Color.FromArgb(192, 192, 192));
            layers.VAirflowOpening = CreateLayer(page, VAirflowOpening, false, false, Color.FromArgb(192, 192, 192));
            layers.VAirflowDuct = CreateLayer(page, VAirflowDuct, false, false, Color.Black);
            layers.VAirflowPassDuct = CreateLayer(page, VAirflowPassDuct, false, false, Color.Black);
            // VAirflowScreen is not created here, so Layers.VAirflowScreen stays null after this
            // call.
            layers.VAirflowText = CreateLayer(page, VAirflowText, false, false, Color.Empty);

            return layers;
        }

        /// <summary>
        /// 指定された名前のレイヤーを取得する。存在しない場合は作成する。
        /// </summary>
        /// <param name="page">対象のページ</param>
        /// <param name="name">レイヤー名</param>
        /// <param name="enabled">Enabledプロパティの値</param>
        /// <param name="pointSearch">PointSearchプロパティの値</param>
        /// <param name="drawColor">DrawColorプロパティの値</param>
        /// <returns>
        /// 「page.Layers」に既に存在するレイヤー、または新規に作成したレイヤー。<br />
        /// 新規に作成した場合のみ、「enabled」「pointSearch」「drawColor」が設定されます。
        /// </returns>
        public static SdoLayer CreateLayer(SdoPage page, string name, bool enabled, bool pointSearch, Color drawColor)
        {
            // An existing layer is returned as is, so its settings from a saved drawing are kept.
            var layer = page.Layers.ItemOfText(name);
            if (layer == null)
            {
                // 新規で作成する場合
                layer = page.Layers.Add(name);
                SetLayerProp(layer, enabled, pointSearch, drawColor);
            }
            return layer;
        }

        /// <summary>
        /// レイヤーのプロパティを設定する。
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="enabled"></param>
        /// <param name="pointSearch"></param>
        /// <param name="drawColor"></param>
        private static void SetLayerProp(SdoLayer layer, bool enabled, bool pointSearch, Color drawColor)
        {
            // A null layer is ignored, so a page with no first layer does not fail here.
            if (layer != null)
            {
                layer.PointSearch = pointSearch;
                layer.Enabled = enabled;
                layer.DrawColor = drawColor;
            }
        }
    }

    /// <summary>
    /// 標準のレイヤーを保持するクラス。
    /// </summary>
    public class Layers
    {
        /// <summary>
        /// Gets or sets Layer of ZFRAM 
        /// </summary>
        public SdoLayer ZFRAM { get; set; }

        /// <summary>
        /// Gets or sets Layer of ZFRAMS
        /// </summary>
        public SdoLayer ZFRAMS { get; set; }

        /// <summary>
        /// Gets or sets Layer of ZPAPER
        /// </summary>
        public SdoLayer ZPAPER { get; set; }

        /// <summary>
        /// Gets or sets Layer of Z_BLD
        /// </summary>
        public SdoLayer Z_BLD { get; set; }

        /// <summary>
        /// Gets or sets Layer of ZZ_TIT
        /// </summary>
        public SdoLayer ZZ_TIT { get; set; }

        /// <summary>
        /// Gets or sets Layer of ME_TIT
        /// </summary>
        public SdoLayer ME_TIT { get; set; }

        /// <summary>
        /// Gets or sets Layer of ME_RM
        /// </summary>
        public SdoLayer ME_RM { get; set; }

        /// <summary>
        /// Gets or sets Layer of ME_TXTN
        /// </summary>
        public SdoLayer ME_TXTN { get; set; }

        /// <summary>
        /// Gets or sets Layer of ME_CHTT
        /// </summary>
        public SdoLayer ME_CHTT { get; set; }

        /// <summary>
        /// Gets or sets Layer of ME_CHTL
        /// </summary>
        public SdoLayer ME_CHTL { get; set; }

        /// <summary>
        /// Gets or sets Layer of MT_NO
        /// </summary>
        public SdoLayer MT_NO { get; set; }

        /// <summary>
        /// Gets or sets Layer of MT_ETC
        /// </summary>
        public SdoLayer MT_ETC { get; set; }

        /// <summary>
        /// Gets or sets Layer of AS_CN
        /// </summary>
        public SdoLayer AS_CN { get; set; }

        /// <summary>
        /// Gets or sets Layer of AP_R
        /// </summary>
        public SdoLayer AP_R { get; set; }

        /// <summary>
        /// Gets or sets Layer of AD_CY
        /// </summary>
        public SdoLayer AD_CY { get; set; }

        /// <summary>
        /// Gets or sets Layer of AD_MA
        /// </summary>
        public SdoLayer AD_MA { get; set; }

        /// <summary>
        /// Gets or sets Layer of AD_PASS
        /// </summary>
        public SdoLayer AD_PASS { get; set; }

        /// <summary>
        /// Gets or sets layer of AD_NA
        /// </summary>
        public SdoLayer AD_NA { get; set; }

        /// <summary>
        /// Gets or sets the layer of AD_FE
        /// </summary>
        public SdoLayer AD_FE { get; set; }
        /// <summary>
        /// Gets or sets the layer of VAirflowRoom
        /// </summary>
        public SdoLayer VAirflowRoom { get; set; }
        /// <summary>
        /// Gets or sets the layer of VAirflowApp
        /// </summary>
        public SdoLayer VAirflowApp { get; set; }
        /// <summary>
        /// Gets or sets the layer of VAirflowOpening
        /// </summary>
        public SdoLayer VAirflowOpening { get; set; }
        /// <summary>
        /// Gets or sets the layer of VAirflowDuct
        /// </summary>
        public SdoLayer VAirflowDuct { get; set; }
        /// <summary>
        /// Gets or sets the layer of VAirflowPassDuct
        /// </summary>
        public SdoLayer VAirflowPassDuct { get; set; }
        /// <summary>
        /// Gets or sets the layer of VAirflowText
        /// </summary>
        public SdoLayer VAirflowText { get; set; }
        /// <summary>
        /// Gets or sets the layer of VAirflowScreen
        /// </summary>
        public SdoLayer VAirflowScreen { get; set; }
    }
}
