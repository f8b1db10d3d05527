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

        /// <summary>立面図形（DxfFilePathAC から読み込んだもの）</summary>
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

        /// <summary>平面図DXFファイルのパス</summary>
        [DataMember]
        public string DxfFilePathV { get; set; }

        /// <summary>立面図DXFファイルのパス</summary>
        [DataMember]
        public string DxfFilePathAC
        {
            get { return dxfFilePathAC; }
            set
            {
                dxfFilePathAC = value;
                figureGroupShapeAC = null;
            }
        }
        private string dxfFilePathAC;

        /// <summary>外観画像(PNG)のBase64文字列</summary>
        [DataMember]
        public string FigureImageBase64
        {
            get { return figureImageBase64; }
            set
            {
                figureImageBase64 = value;
                figureImage = null;
            }
        }
        private string figureImageBase64;

        /// <summary>外観画像</summary>
        public Bitmap FigureImage
        {
            get
            {
                if (figureImage == null && !string.IsNullOrEmpty(figureImageBase64))
                {
                    try
                    {
                        using (var stream = new MemoryStream(Convert.FromBase64String(figureImageBase64)))
                        {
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
                figureImage = value;
            }
        }

        /// <summary>立面図形（DXFが読めなければ null）</summary>
        public SdoGroupShape FigureGroupShapeAC
        {
            get
            {
                if (figureGroupShapeAC == null && File.Exists(dxfFilePathAC))
                {
                    try
                    {
                        SdoPage page = DxfConverter.CreateDxfShapePage(dxfFilePathAC, new SdoRoot());
                        if (page != null)
                        {
                            figureGroupShapeAC = page.Shapes.AddGroup(new SdoShapeList(page.Shapes), -1);
                        }
                    }
                    catch
                    {
                        figureGroupShapeAC = null;
                    }
                }
                return figureGroupShapeAC;
            }
        }

        /// <summary>メーカー（マスタに無ければ null）</summary>
        public ApplianceMaker Maker
        {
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

        /// <summary>メーカー名</summary>
        public string MakerTitle
        {
            get { return Maker?.Title; }
        }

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
            Bitmap image = FigureImage ?? ApplianceFigureInfo.GetNoneFigureBitmap();
            try
            {
                Bitmap resized = DrawingTools.ResizeBitmap(image, (int)width, (int)height, true, InterpolationMode.HighQualityBilinear, DrawingColor.Transparent);
                return resized.ToBitmapSource();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 同じ仕様（メーカー・カタログ・区分・外観）か判断します。
        /// </summary>
        public bool Equals(ApplianceSelectionInfo item)
        {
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
            ApplianceGroup group = entity?.ApplianceGroups.FirstOrDefault(item => item.Key == groupKey);
            info.Group = group?.DeepClone<ApplianceGroup>();

            ApplianceFigure figure = entity?.ApplianceFigures.FirstOrDefault(item => item.Key == groupKey);
            if (figure != null)
            {
                info.DxfFilePathV = figure.GetDxfFilePathV();
                info.DxfFilePathAC = figure.GetDxfFilePathAC();
                info.FigureImage = figure.FigureBitmap;
            }

            return info;
        }
    }
}
