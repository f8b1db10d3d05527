/*
 * Keeps an appliance's appearance as three Base64 strings, the only serialized data, and decodes
 * them on demand. Gzip-compressed DXF becomes plan and elevation group shapes, and the image
 * string becomes a 64×64 bitmap. Each lazy getter stores its first result in a private field and
 * reuses it; those fields are not refreshed when the strings are reassigned later. Decoding errors
 * are swallowed and replaced by placeholders, either a shared static bitmap from an application
 * resource or a new rectangle group, so a bad or missing string still yields a drawable object.
 * CreateItem fills the strings from an ApplianceFigureEntity, and Equals compares them.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using Belnedex.EqDataModel;
using System.Drawing;
using System.IO;

using DrawingColor = System.Drawing.Color;
using Belnedex.Seacd.Logic;
using System.Drawing.Drawing2D;
using Belnedex.DrawingObjects;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 機器の外観データの基本機能を提供するクラス。
    /// </summary>
    [DataContract]
    public class ApplianceFigureInfo : EntityKeyBase<string>
    {
        // ============================================================================
        #region メンバフィールド

        public const int ImageSize = 64;
        public const int ImageDpi = 96;

        /// <summary>
        /// 平面図形情報
        /// </summary>
        SdoGroupShape groupShapeV;

        /// <summary>
        /// 立面図形情報
        /// </summary>
        SdoGroupShape groupShapeAC;

        /// <summary>
        /// 外観画像
        /// </summary>
        Bitmap image;

        /// <summary>
        /// 外観欠落時の画像リソースURI
        /// </summary>
        const string noneFigureResourceUri = "/Resource/Image/NoneFigure_64x.png";

        /// <summary>
        /// 外観欠落時の画像
        /// </summary>
        static Bitmap noneFigureBitmap;

        #endregion

        // ============================================================================
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ApplianceFigureInfo()
        {
            // The constructor and OnDeserializing share Initialize because data-contract
            // deserialization does not run constructors; compatibility steps placed there run on
            // both paths.
            Initialize(new StreamingContext());
        }

        #endregion

        // ============================================================================
        #region デシリアライズによるプロジェクト復元処理

        /// <summary>
        /// 従前Versionとの互換性を維持する際は、必要に応じて本メソッドに処理を追加する。
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// プロジェクト復元処理の開始時に実施する設定。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        /// <summary>
        /// プロジェクト復元の終了時に実施する設定。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion

        // ============================================================================
        #region プロパティ

        /// <summary>
        /// isEqualsの複製と違い、Imageは比較に含めない
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Equals(ApplianceFigureInfo item)
        {
            // This overloads rather than overrides Equals, so it is reached only when the
            // argument's static type is ApplianceFigureInfo; a null item gives false, and the
            // cached shapes and bitmap play no part.
            bool result = false;

            if ((item != null) &&
                 (DxfZipBase64V == item.DxfZipBase64V) &&
                 (DxfZipBase64AC == item.DxfZipBase64AC) &&
                 (ImageBase64 == item.ImageBase64))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// プロパティ：外観画像描画関連情報
        /// </summary>
        [DataMember]
        public string ImageBase64 { get; set; }

        /// <summary>
        /// プロパティ：外観データ情報
        /// </summary>
        [DataMember]
        public string DxfZipBase64V { get; set; }

        /// <summary>
        /// プロパティ：外観データ情報
        /// </summary>
        [DataMember]
        public string DxfZipBase64AC { get; set; }

        /// <summary>
        /// プロパティ
        /// </summary>
        public SdoGroupShape GroupShapeV
        {
            get
            {
                if (groupShapeV == null)
                {
                    // The plan view falls back to the elevation data; if both are null,
                    // Convert.FromBase64String throws ArgumentNullException inside
                    // GetDxfGroupShape and the placeholder group is returned.
                    string figureDxfZipBase64 = DxfZipBase64V ?? DxfZipBase64AC;

                    // The placeholder is cached like a real shape, so a broken string is decoded
                    // only once per instance.
                    groupShapeV = GetDxfGroupShape(figureDxfZipBase64);
                }

                return groupShapeV;
            }
        }

        /// <summary>
        /// プロパティ：外観形状
        /// </summary>
        public SdoGroupShape GroupShapeAC
        {
            get
            {
                if (groupShapeAC == null)
                {
                    // Mirrors GroupShapeV: the elevation prefers DxfZipBase64AC and falls back to
                    // the plan data.
                    string figureDxfZipBase64 = DxfZipBase64AC ?? DxfZipBase64V;

                    groupShapeAC = GetDxfGroupShape(figureDxfZipBase64);
                }

                return groupShapeAC;
            }
        }

        /// <summary>
        /// プロパティ：外観画像
        /// </summary>
        public Bitmap Image
        {
            get
            {
                if (image == null)
                {
                    // On failure GetImage hands back the static placeholder, so this field may
                    // then reference the same Bitmap as every other instance lacking an image;
                    // disposing it would affect them all.
                    image = GetImage(ImageBase64);
                }

                return image;
            }
        }

        //----------------------------------------------------------------------------
        #region GetXXXXX()

        /// <summary>
        /// メソッド：外観画像をWPFの“サイズ xサイズ”で取得する
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public BitmapSource GetImageSource(int width, int height)
        {
            BitmapSource bitmapSource = null;

            // Image is normally non-null because of the fallback; each call resizes it again to
            // the requested size, and any exception from resizing or conversion leaves the result
            // null.
            if (Image != null)
            {
                try
                {
                    // 外観画像をサイズ変更する。
                    Bitmap resizeBitmap = DrawingTools.ResizeBitmap(Image, width, height, true, InterpolationMode.HighQualityBilinear, DrawingColor.Transparent);

                    bitmapSource = resizeBitmap.ToBitmapSource();
                }
                catch
                {
                    // なにもしない
                }
            }

            return bitmapSource;
        }

        /// <summary>
        /// 外観画像を取得する。
        /// </summary>
        /// <param name="figureImageBase64"></param>
        /// <returns></returns>
        private static Bitmap GetImage(string figureImageBase64)
        {
            // Decodes the Base64 bytes into a Bitmap and resizes it to ImageSize on each side; a
            // null or malformed string, or bytes that are not an image, end in the catch block.
            Bitmap result = null;
            MemoryStream memoryStream = null;

            try
            {
                // 外観画像をBase64文字列からDrawingBitmapに変換する。
                byte[] imgBytes = Convert.FromBase64String(figureImageBase64);
                memoryStream = new MemoryStream(imgBytes);
                Bitmap bitmap = new Bitmap(memoryStream);
                memoryStream.Close();

                // 外観画像をサイズ変更する。
                result = DrawingTools.ResizeBitmap(bitmap, ImageSize, ImageSize, true, InterpolationMode.HighQualityBilinear, DrawingColor.Transparent);
            }
            catch
            {
                // なにもしない
                if (memoryStream != null)
                {
                    // The stream is closed here only when the failure came after it was created;
                    // result is still null and the placeholder follows.
                    memoryStream.Close();
                }
            }

            // 外観データに異常がある場合には、外観欠落時のアイコン画像を返す。
            if (result == null)
            {
                result = GetNoneFigureBitmap();
            }

            return result;
        }

        /// <summary>
        /// 外観欠落時の画像を取得する。
        /// </summary>
        /// <returns></returns>
        public static Bitmap GetNoneFigureBitmap()
        {
            // Created on first need and then reused by every instance through the static field.
            if (noneFigureBitmap == null)
            {
                // 外観欠落時のアイコン画像をリソースから取得する。
                BitmapImage bitmapImg = ResourceTools.GetResourceAbsoluteUri(noneFigureResourceUri).ToBitmapImage(ImageSize, ImageSize);

                noneFigureBitmap = bitmapImg.ToDrawingBitmap();
            }

            return noneFigureBitmap;
        }

        /// <summary>
        /// 外観形状を復元する。
        /// </summary>
        /// <param name="figureDxfZipBase64"></param>
        /// <returns></returns>
        public static SdoGroupShape GetDxfGroupShape(string figureDxfZipBase64)
        {
            // Runs Base64 decoding, gzip decompression and DXF parsing into a new page of an
            // SdoRoot, then groups all shapes of that page; the returned group stays attached to
            // that page and root.
            SdoGroupShape result = null;
            SdoRoot sdoRoot = new SdoRoot();
            SdoPage page = null;
            MemoryStream memoryStream = null;

            try
            {
                // Base64文字列を解凍する。
                byte[] figureXmlByteArr = GZipTools.Decompress(Convert.FromBase64String(figureDxfZipBase64));
                
                // SdoDxfコンバータオブジェクトにてDxfファイルを読み込み、平面図を作成する。
                sdoRoot = new SdoRoot();
                memoryStream = new MemoryStream(figureXmlByteArr);
                page = DxfConverter.CreateDxfShapePage(memoryStream, sdoRoot);
                memoryStream.Close();

                // 図面をグループ図形化する（黒線以外も含めた外観全体）
                result = page.Shapes.AddGroup(new SdoShapeList(page.Shapes), -1);
            }
            catch
            {
                // なにもしない
                if (memoryStream != null) { memoryStream.Close(); }
                // The page and root are disposed only on failure; on success they are kept because
                // the returned group belongs to them.
                if (page != null) { page.Dispose(); }
                if (sdoRoot != null) { sdoRoot.Dispose(); }
            }

            // 外観データに異常がある場合には、外観欠落時の図形を返す。
            if (result == null)
            {
                // Any failure, including a null argument, ends with the placeholder group, so
                // callers get a group object rather than an exception.
                result = GetNoneGroupShape();
            }

            return result;
        }

        /// <summary>
        /// 外観欠落時の図形を取得する。
        /// </summary>
        /// <returns></returns>
        public static SdoGroupShape GetNoneGroupShape()
        {
            // Unlike the placeholder bitmap, this is not cached: each call builds a new root and
            // page holding one rectangle from AddRectangle(0, 0, 10, 10) wrapped in a group.
            SdoGroupShape result;
            SdoRoot sdoRoot = new SdoRoot();
            SdoPage sdoPage = new SdoPage(sdoRoot);

            SdoRectangleShape rct = sdoPage.Shapes.AddRectangle(0.0, 0.0, 10.0, 10.0, -1);
            result = sdoPage.Shapes.AddGroup(new SdoShapeList(rct), -1);

            return result;
        }

        #endregion

        //----------------------------------------------------------------------------
        #region 生成

        /// <summary>
        /// 機器の外観データのEntityを生成する。
        /// </summary>
        public static ApplianceFigureInfo CreateItem(ApplianceFigureEntity figureEntity)
        {
            // Only the strings are copied; the caches start empty, so decoding happens on first
            // access to GroupShapeV, GroupShapeAC or Image.
            ApplianceFigureInfo entity = new ApplianceFigureInfo();

            entity.ImageBase64 = figureEntity.ImageBase64;
            entity.DxfZipBase64V = figureEntity.DxfZipBase64V;
            entity.DxfZipBase64AC = figureEntity.DxfZipBase64AC;

            return entity;
        }

        #endregion

        #endregion
    }
}
