/*
 * Holds one appliance selection: maker, catalog and equipment group taken from master data, plus
 * the appliance's figures, serialized through DataContract. Figures are kept in layers. A DXF file
 * path feeds a gzip Base64 string, which in turn feeds a lazily built SdoGroupShape, and a PNG
 * Base64 string feeds a lazily decoded Bitmap. Each setter clears the layer derived from it, so
 * the next read rebuilds from the new source. Maker, MakerCatalog and IsMakerData are looked up
 * from MasterData.Current on each read instead of being stored, and CreateItem fills a new
 * instance from a catalog and group key.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using Belnedex.CommonEntity;
using Belnedex.DrawingObjects;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;

using DrawingColor = System.Drawing.Color;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 機器選定情報（選定したメーカー・カタログ・機器区分と、その外観）
    /// </summary>
    [DataContract]
    public class ApplianceSelectionInfo : EntityUidBase
    {
        /// <summary>外観画像（FigureImageBase64 から復元したもの）</summary>
        private Bitmap figureImage;

        /// <summary>空調図用の機器図形（FigureDxfZipBase64AC から作ったもの）</summary>
        private SdoGroupShape figureGroupShapeAC;

        /// <summary>メーカーUid</summary>
        [DataMember]
        public Guid MakerUid { get; set; }

        /// <summary>カタログ形式キー</summary>
        [DataMember]
        public string CatalogEqTypeKey { get; set; }

        /// <summary>カタログ形式名</summary>
        [DataMember]
        public string CatalogEqTypeName { get; set; }

        /// <summary>カタログ発行年月</summary>
        [DataMember]
        public string CatalogIssuedDate { get; set; }

        /// <summary>機器区分（選定時のカタログの区分の複製。Group.CatalogUid がカタログを示す）</summary>
        [DataMember]
        public ApplianceGroup Group { get; set; }

        /// <summary>平面図DXFファイルのパス（図形の元。案件には FigureDxfZipBase64V を保存します）</summary>
        public string DxfFilePathV
        {
            get { return dxfFilePathV; }
            // Changing the path drops the cached Base64 so the next read of FigureDxfZipBase64V
            // compresses the new file; that setter in turn clears figureGroupShapeV.
            set { dxfFilePathV = value; FigureDxfZipBase64V = null; }
        }
        private string dxfFilePathV;

        /// <summary>立面図DXFファイルのパス（図形の元。案件には FigureDxfZipBase64AC を保存します）</summary>
        public string DxfFilePathAC
        {
            get { return dxfFilePathAC; }
            // Same invalidation chain as DxfFilePathV, for the AC figure and its shape.
            set { dxfFilePathAC = value; FigureDxfZipBase64AC = null; }
        }
        private string dxfFilePathAC;

        /// <summary>換気図用DXF（gzip）のBase64文字列。無ければ DxfFilePathV のファイルから作ります。</summary>
        [DataMember]
        public string FigureDxfZipBase64V
        {
            // Built on first read and then cached; when the path is empty or the file is missing,
            // ToGZipBase64 returns null, nothing is cached, and each later read tries the file
            // again. Being a DataMember, this getter also runs during serialization, which is how
            // the file's content reaches the saved data, since the path itself is not serialized.
            get { return figureDxfZipBase64V ?? (figureDxfZipBase64V = ToGZipBase64(dxfFilePathV)); }
            // A value loaded from saved data replaces the path-derived one, and the cached shape
            // is cleared so FigureGroupShapeV is rebuilt from it.
            set { figureDxfZipBase64V = value; figureGroupShapeV = null; }
        }
        private string figureDxfZipBase64V;

        /// <summary>空調図用DXF（gzip）のBase64文字列。無ければ DxfFilePathAC のファイルから作ります。</summary>
        [DataMember]
        public string FigureDxfZipBase64AC
        {
            get { return figureDxfZipBase64AC ?? (figureDxfZipBase64AC = ToGZipBase64(dxfFilePathAC)); }
            set { figureDxfZipBase64AC = value; figureGroupShapeAC = null; }
        }
        private string figureDxfZipBase64AC;

        /// <summary>旧形式の案件の（V・AC 共通の）DXF（gzip）のBase64文字列。読み込み後の変換にだけ使います。</summary>
        [DataMember]
        public string FigureDxfZipBase64 { get; set; }

        /// <summary>外観画像(PNG)のBase64文字列</summary>
        [DataMember]
        public string FigureImageBase64
        {
            get { return figureImageBase64; }
            set
            {
                figureImageBase64 = value;
                // Dropping the decoded bitmap makes FigureImage decode the new string on its next
                // read.
                figureImage = null;
            }
        }
        private string figureImageBase64;

        /// <summary>外観画像</summary>
        public Bitmap FigureImage
        {
            get
            {
                // Decodes only when nothing is cached and there is data; an undecodable string
                // leaves figureImage null, so each later read retries the decode.
                if (figureImage == null && !string.IsNullOrEmpty(figureImageBase64))
                {
                    try
                    {
                        using (var stream = new MemoryStream(Convert.FromBase64String(figureImageBase64)))
                        {
                            // The outer Bitmap copies the one read from the stream, so the result
                            // does not depend on the MemoryStream, which is disposed when the
                            // using block ends.
                            figureImage = new Bitmap(new Bitmap(stream));
                        }
                    }
                    catch
                    {
                        figureImage = null;
                    }
                }
                return figureImage;
            }
            set
            {
                // Encodes the image as PNG so the string and the bitmap stay in step; null clears
                // both.
                string base64 = null;
                if (value != null)
                {
                    using (var stream = new MemoryStream())
                    {
                        value.Save(stream, ImageFormat.Png);
                        base64 = Convert.ToBase64String(stream.ToArray());
                    }
                }
                figureImageBase64 = base64;
                // The given bitmap is cached as is, so FigureImage afterwards returns the caller's
                // own instance.
                figureImage = value;
            }
        }

        /// <summary>換気図用の機器図形（DXFが読めなければ null）</summary>
        public SdoGroupShape FigureGroupShapeV
        {
            // Lazy like the Base64 getters; a null result (no data or an unreadable DXF) is not
            // cached, so later reads try to build it again.
            get { return figureGroupShapeV ?? (figureGroupShapeV = ToGroupShape(FigureDxfZipBase64V)); }
        }
        private SdoGroupShape figureGroupShapeV;

        /// <summary>空調図用の機器図形（DXFが読めなければ null）</summary>
        public SdoGroupShape FigureGroupShapeAC
        {
            get { return figureGroupShapeAC ?? (figureGroupShapeAC = ToGroupShape(FigureDxfZipBase64AC)); }
        }

        /// <summary>ファイルを gzip して Base64 にします（ファイルが無ければ null）。</summary>
        private static string ToGZipBase64(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return null;
            }
            using (var memory = new MemoryStream())
            {
                // leaveOpen is true so that disposing the GZipStream flushes the compressed data
                // without closing memory, which is read after the inner using block ends.
                using (var gzip = new System.IO.Compression.GZipStream(memory, System.IO.Compression.CompressionMode.Compress, true))
                {
                    var bytes = File.ReadAllBytes(filePath);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(memory.ToArray());
            }
        }

        /// <summary>gzip した DXF の Base64 文字列から図形を作ります。</summary>
        private static SdoGroupShape ToGroupShape(string zipBase64)
        {
            if (string.IsNullOrEmpty(zipBase64))
            {
                return null;
            }
            try
            {
                // Decompresses into a separate MemoryStream so the DXF converter gets a seekable
                // stream, rewound to position 0.
                using (var memory = new MemoryStream(Convert.FromBase64String(zipBase64)))
                using (var gzip = new System.IO.Compression.GZipStream(memory, System.IO.Compression.CompressionMode.Decompress))
                using (var dxf = new MemoryStream())
                {
                    gzip.CopyTo(dxf);
                    dxf.Position = 0;
                    SdoPage page = DxfConverter.CreateDxfShapePage(dxf, new SdoRoot());
                    // All shapes on the converted page are gathered into one group, which is
                    // returned; a null page gives null.
                    return page == null ? null : page.Shapes.AddGroup(new SdoShapeList(page.Shapes), -1);
                }
            }
            catch
            {
                // Any failure in Base64 decoding, decompression or DXF conversion yields null
                // instead of an exception.
                return null;
            }
        }

        /// <summary>メーカー（マスタに無ければ null）</summary>
        public ApplianceMaker Maker
        {
            // Looked up on each read; null when no master data is current or the maker Uid is not
            // in it, in which case MakerCatalog is null, IsMakerData is false and MakerTitle falls
            // back to the stored name.
            get { return MasterData.Current?.EqData?.MakerContainer.Items.TryItem(MakerUid); }
        }

        /// <summary>メーカーカタログ（マスタに無ければ null）</summary>
        public ApplianceMakerCatalog MakerCatalog
        {
            get
            {
                ApplianceMaker maker = Maker;
                if (maker == null || Group == null)
                {
                    return null;
                }
                return maker.Catalogs.TryItem(Group.CatalogUid);
            }
        }

        /// <summary>メーカー名（マスタに無いメーカーは設定された名前）</summary>
        public string MakerTitle
        {
            // Master data wins over the stored name; makerTitle is returned only when the maker is
            // not found.
            get { return Maker?.Title ?? makerTitle; }
            set { makerTitle = value; }
        }

        /// <summary>
        /// The private field is serialized under the property's name, so the saved title is the
        /// value that was set, not the master data title.
        /// </summary>
        [DataMember(Name = "MakerTitle")]
        private string makerTitle;

        /// <summary>メーカーデータか（ユーザーデータでないか）</summary>
        public bool IsMakerData
        {
            get { return Maker?.IsMakerData ?? false; }
        }

        /// <summary>
        /// 外観画像を指定サイズで取得します。画像がなければ外観欠落時の画像を使います。
        /// </summary>
        public ImageSource GetFigureImageSource(double width, double height)
        {
            // Falls back to the none-figure bitmap so a missing image still yields a picture;
            // width and height are truncated to int, so 47.9 becomes 47.
            Bitmap image = FigureImage ?? ApplianceFigureInfo.GetNoneFigureBitmap();
            try
            {
                Bitmap resized = DrawingTools.ResizeBitmap(image, (int)width, (int)height, true, InterpolationMode.HighQualityBilinear, DrawingColor.Transparent);
                return resized.ToBitmapSource();
            }
            catch
            {
                // A resize or conversion failure returns null, so callers must handle having no
                // image.
                return null;
            }
        }

        /// <summary>
        /// 同じ仕様（メーカー・カタログ・区分・外観）か判断します。
        /// </summary>
        public bool Equals(ApplianceSelectionInfo item)
        {
            // Compares catalog fields, group, paths and image string, but not CatalogEqTypeName,
            // MakerTitle or the DXF Base64 strings. Paths are not serialized, so for two
            // deserialized items they are both null and compare equal. When both Groups are null,
            // each ?. comparison is null == null, which counts as equal.
            return item != null
                && MakerUid == item.MakerUid
                && CatalogEqTypeKey == item.CatalogEqTypeKey
                && CatalogIssuedDate == item.CatalogIssuedDate
                && Group?.CatalogUid == item.Group?.CatalogUid
                && Group?.Key == item.Group?.Key
                && DxfFilePathV == item.DxfFilePathV
                && DxfFilePathAC == item.DxfFilePathAC
                && FigureImageBase64 == item.FigureImageBase64;
        }

        /// <summary>
        /// カタログの機器区分から選定情報を作成します。
        /// </summary>
        /// <param name="catalog">メーカーカタログ</param>
        /// <param name="groupKey">機器区分キー</param>
        public static ApplianceSelectionInfo CreateItem(ApplianceMakerCatalog catalog, string groupKey)
        {
            var info = new ApplianceSelectionInfo
            {
                MakerUid = catalog.Maker.Uid,
                CatalogEqTypeKey = catalog.EqTypeKey,
                CatalogEqTypeName = catalog.EqTypeName,
                CatalogIssuedDate = catalog.IssuedDate,
            };

            ApplianceMakerEntity entity = catalog.Entity;
            // The group is null if the catalog has no entity or no group has the key, and Group is
            // then null too.
            ApplianceGroup group = entity?.ApplianceGroups.FirstOrDefault(item => item.Key == groupKey);
            // A deep copy, so later edits to the catalog's group do not reach this selection.
            info.Group = group?.DeepClone<ApplianceGroup>();

            ApplianceFigure figure = entity?.ApplianceFigures.FirstOrDefault(item => item.Key == groupKey);
            if (figure != null)
            {
                // Setting the paths clears any cached Base64; the files are read only when the
                // Base64 is first requested, while the image is PNG-encoded at once through the
                // FigureImage setter.
                info.DxfFilePathV = figure.GetDxfFilePathV();
                info.DxfFilePathAC = figure.GetDxfFilePathAC();
                info.FigureImage = figure.FigureBitmap;
            }

            return info;
        }
    }
}
