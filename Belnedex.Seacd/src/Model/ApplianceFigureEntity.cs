/*
 * Describes one appliance figure read from the appliance_figure sheet: its key, name, category and
 * the file names of a preview image and two DXF drawings. File names are resolved against the root
 * directory given to the constructor. The image and DXF contents are loaded lazily on the first
 * read of ImageBase64, DxfZipBase64V or DxfZipBase64AC, then cached in private fields. The public
 * FromRowInfo takes the root directory as its untyped args and hands off to the private string
 * overload that fills the properties.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 機器姿図情報型
    /// </summary>
    [DataContract]
    public class ApplianceFigureEntity : Belnedex.DoRecord.EntityKeyBase<string>
    {
        #region Constants
        /// <summary>
        /// プレビュー画像サイズ
        /// </summary>
        public const int FigureImageSize = 64;

        /// <summary>
        /// 機器情報のプレビュー画像解像度
        /// </summary>
        public const int FigureImageDpi = 96;
        #endregion

        #region Fields
        /// <summary>
        /// 
        /// DXFファイルのバイナリデータをGZip圧縮してBase64文字列に変換したもの
        /// </summary>
        private string dxfZipBase64V;

        /// <summary>
        /// 
        /// DXFファイルのバイナリデータをGZip圧縮してBase64文字列に変換したもの
        /// </summary>
        private string dxfZipBase64AC;

        /// <summary>
        /// Cache for ImageBase64; stays null until the image is read successfully, so a failed read
        /// is attempted again on the next get.
        /// </summary>
        private string imageBase64 = null;
        #endregion

        #region Constructors

        /// <summary>
        /// コンストラクター
        /// </summary>
        public ApplianceFigureEntity(string figureRootDirPath)
        {
            // Not a DataMember, so it is set only through this constructor and is not part of
            // serialized data.
            this.FigureRootDirPath = figureRootDirPath;

            // デシリアライズ
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// 機器情報新規作成時に行われる初期化処理です。
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context) { }

        /// <summary>
        /// デシリアライズ開始時に行われる処理です。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        /// <summary>
        /// デシリアライズ終了時に行われる処理です。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) { }
        #endregion

        #region Properties
        /// <summary>
        /// 姿図データのルートディレクトリ
        /// </summary>
        public string FigureRootDirPath { get; private set; }

        /// <summary>
        /// 姿図名称
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>機器区分</summary>
        [DataMember]
        public ModelConstants.ApplianceCategoryCodes CategoryCode { get; private set; }

        /// <summary>
        /// 
        /// プレビュー用画像ファイル名
        /// </summary>
        [DataMember]
        public string ImageFileName { get; protected set; }

        /// <summary>
        /// 
        /// V室内機図面作成用DXFファイル名
        /// </summary>
        [DataMember]
        public string DxfFileNameV { get; protected set; }

        /// <summary>
        /// 
        /// A C室外機図面作成用DXFファイル名
        /// </summary>
        [DataMember]
        public string DxfFileNameAC { get; protected set; }

        /// <summary>
        /// 
        /// プレビュー用画像ファイルパス
        /// </summary>
        public string ImageFilePath
        {
            get
            {
                // A missing file name yields a null path, which makes the lazy getters below skip
                // loading. Path.Combine joins root and name, e.g. "figs" and "a.png" give
                // "figs\a.png"; an absolute file name replaces the root entirely.
                if (this.ImageFileName == null)
                {
                    return null;
                }
                return Path.Combine(this.FigureRootDirPath, this.ImageFileName);
            }
        }

        /// <summary>
        /// 
        /// V室内機図面作成用DXFファイルパス
        /// </summary>
        public string DxfFilePathV
        {
            get
            {
                if (this.DxfFileNameV == null)
                {
                    return null;
                }
                return Path.Combine(this.FigureRootDirPath, this.DxfFileNameV);
            }
        }

        /// <summary>
        /// 
        /// A C 室外機図面作成用DXFファイルパス
        /// </summary>
        public string DxfFilePathAC
        {
            get
            {
                if (this.DxfFileNameAC == null)
                {
                    return null;
                }
                return Path.Combine(this.FigureRootDirPath, this.DxfFileNameAC);
            }
        }

        /// <summary>
        /// 
        /// プレビュー用画像BASE64文字列
        /// </summary>
        public string ImageBase64
        {
            get
            {
                // 文字列がnullのとき
                if (this.imageBase64 == null && this.ImageFilePath != null)
                {
                    // 文字列をファイルパスから取得する
                    this.imageBase64 = GetImageBase64(this.ImageFilePath);
                }
                return imageBase64;
            }
        }

        /// <summary>
        /// 
        /// V室内機図面作成用DXFファイルのバイナリデータをGZip圧縮してBase64文字列に変換したもの
        /// </summary>
        public string DxfZipBase64V
        {
            // Same lazy pattern as ImageBase64, but the file bytes are GZip-compressed before
            // Base64 encoding, and a null from the compressor leaves the field null for a later
            // attempt.
            get
            {
                // フィールドがnullのとき
                if (this.dxfZipBase64V == null && this.DxfFilePathV != null)
                {
                    // ファイルパスからGZip圧縮してBase64文字列に変換したものを取得する
                    this.dxfZipBase64V = GetDxfGZipBase64(this.DxfFilePathV);
                }
                return dxfZipBase64V;
            }
        }

        /// <summary>
        /// 
        /// A C室外機図面作成用DXFファイルのバイナリデータをGZip圧縮してBase64文字列に変換したもの
        /// </summary>
        public string DxfZipBase64AC
        {
            // Uses the AC file path; the V and AC caches are independent, so reading one never
            // loads the other.
            get
            {
                // フィールドがnullのとき
                if (this.dxfZipBase64AC == null && this.DxfFilePathAC != null)
                {
                    // ファイルパスからGZip圧縮してBase64文字列に変換したものを取得する
                    this.dxfZipBase64AC = GetDxfGZipBase64(this.DxfFilePathAC);
                }
                return dxfZipBase64AC;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 画像ファイルをbase64文字列に変換する
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static string GetImageBase64(string filePath)
        {
            // Any failure, from a missing file to an unreadable image, ends in a null return
            // rather than an exception.
            string base64 = null;
            Bitmap img = null;
            try
            {
                // 原寸で読み込み
                img = new Bitmap(filePath);
            }
            catch
            {
                // エラーの場合は、nullをセットする
            }

            if (img != null)
            {
                MemoryStream stream = null;
                try
                {
                    stream = new MemoryStream();
                    // The image is re-encoded as PNG whatever its source format, so the Base64
                    // text always holds PNG bytes.
                    img.Save(stream, ImageFormat.Png);
                    stream.Close();
                    // MemoryStream.ToArray still returns the data after Close; the variable is
                    // then nulled so the catch block does not close it a second time.
                    base64 = Convert.ToBase64String(stream.ToArray());
                    stream = null;
                }
                catch
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                // Disposing the bitmap releases the lock GDI+ holds on the source file since the
                // Bitmap constructor opened it.
                img.Dispose();
            }

            return base64;
        }

        /// <summary>
        /// DXFファイルのバイナリデータをGZip圧縮してBase64文字列に変換して返す
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static string GetDxfGZipBase64(string filePath)
        {
            string base64 = null;
            // A null from FileTools.GetFileGZipBytes passes straight through as a null result.
            byte[] zipBytes = FileTools.GetFileGZipBytes(filePath);
            if (zipBytes != null)
            {
                base64 = Convert.ToBase64String(zipBytes);
            }

            return base64;
        }

        /// <summary>
        /// XLSXファイルから読み込んだデータを実体化する
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static ApplianceFigureEntity FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            // args must be a string or null; any other type throws InvalidCastException here.
            string figurePath = (string)args;
            // Because figurePath is typed string, overload resolution picks the private string
            // overload instead of calling this method again.
            return FromRowInfo(reader, figurePath);
        }

        /// <summary>
        /// XLSXファイルから読み込んだデータをを実体化する
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="figureDirPath"></param>
        /// <returns></returns>
        private static ApplianceFigureEntity FromRowInfo(ExcelDBTools.RowInfo reader, string figureDirPath)
        {
            var item = new ApplianceFigureEntity(figureDirPath);

            item.Key = ExcelDBTools.ToStringValue(reader, "figure_key");
            item.Name = ExcelDBTools.ToStringValue(reader, "name");
            // category_code is parsed with int.Parse and cast to the enum, so an empty or
            // non-numeric cell throws. A number with no named member is still accepted as-is; e.g.
            // "3" becomes the enum value 3.
            item.CategoryCode = (ModelConstants.ApplianceCategoryCodes)int.Parse(ExcelDBTools.ToStringValue(reader, "category_code"));
            item.ImageFileName = ExcelDBTools.ToStringValue(reader, "image_file_name");
            item.DxfFileNameV = ExcelDBTools.ToStringValue(reader, "dxf_file_name_v");
            item.DxfFileNameAC = ExcelDBTools.ToStringValue(reader, "dxf_file_name_ac");

            return item;
        }
        #endregion
    }
}
