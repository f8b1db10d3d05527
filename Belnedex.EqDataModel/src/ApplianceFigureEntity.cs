/*
 * Describes one appliance figure, keyed by figure_key, with its name, appliance type, category
 * code and image and DXF file names relative to a root directory given to the constructor. The
 * path properties join that root with each name and return null when the name is null. The content
 * properties read those files lazily and cache them as Base64: the image is re-encoded as PNG, and
 * the DXF files are gzipped through FileTools. FromRowInfo builds each instance from a row read
 * through ExcelDBTools, with the root directory passed as args. FigureRootDirPath is not a
 * DataMember, so it is not carried through serialization.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.EqDataModel
{
  /// <summary>
  /// 機器図データ
  /// </summary>
  [DataContract]
  public class ApplianceFigureEntity : EntityKeyBase<string>
  {
    #region usings & constants

    /// <summary>
    /// The aliases share the values 0, 1 and 2, so the number parsed in FromRowInfo maps 0 to 室外機,
    /// 1 to 室内機 and 2 to 換気機器. A cast does not validate, so any other number gives an unnamed
    /// value.
    /// </summary>
    public enum ApplianceTypes
    {
      室外機,
      室内機,
      換気機器,
      // 別名 (値は上の種別と同じ)
      Outdoor = 室外機,
      Indoor = 室内機,
      VApp = 換気機器,
    }

    /// <summary>
    /// 機器図画像出力時のサイズ
    /// </summary>
    public const int FigureImageSize = 64;

    /// <summary>
    /// 機器図画像出力時の解像度
    /// </summary>
    public const int FigureImageDpi = 96;

    #endregion usings & constants
    // ---------------------------------------------------------------------


    public ApplianceFigureEntity(string figureRootDirPath) : base()
    {
      // The root is set before Initialize and only here; its setter is private, and serialization
      // never restores it.
      this.FigureRootDirPath = figureRootDirPath;
      Initialize(default(StreamingContext));
    }

    #region 初期化、デシリアライズ時処理
    // ■生成および非serialize時初期化処理

    /// <summary>
    /// 生成時、および非serialize時の初期化処理
    /// </summary>
    private void Initialize(StreamingContext context)
    {
      // コンストラクタが走るとデシリアライズ時に新しいインスタンスが作成されて
      // プロパティにセットした内容が無視されてしまうため、これはできない
    }

    [OnDeserializing]
    private void OnDeserializing(StreamingContext context)
    {
      Initialize(context);
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      // デシリアライズ後に処理する場合はここに記述
    }
    #endregion 初期化、デシリアライズ時処理
    // -----------------------------------------------------------

    #region プロパティ --------------------------------

    /// <summary>
    /// 機器図ディレクトリのルートのパスを取得
    /// </summary>
    public string FigureRootDirPath { get; private set; }

    /// <summary>
    /// 図面名
    /// </summary>
    [DataMember()]
    public string Name { get; private set; }

    /// <summary>
    /// 図面タイプ
    /// </summary>
    [DataMember()]
    public ApplianceTypes ApplianceType { get; private set; }

    /// <summary>
    /// 機器区分
    /// </summary>
    [DataMember()]
    public EqDataConstants.ApplianceCategoryCodes CategoryCode { get; private set; }

    /// <summary>
    /// 画像ファイル
    /// </summary>
    [DataMember()]
    public string ImageFileName { get; protected set; }

    /// <summary>
    /// DXFファイル名
    /// 配管空調
    /// </summary>
    [DataMember()]
    public string DxfFileNameV { get; protected set; }

    /// <summary>
    /// DXFファイル名
    /// 電気
    /// </summary>
    [DataMember()]
    public string DxfFileNameAC { get; protected set; }

    /// <summary>
    /// 機器図画像ファイルのパスを取得
    /// </summary>
    /// <returns></returns>
    public string ImageFilePath
    {
      get
      {
        // A null name gives null, but an empty name returns the root directory itself.
        if(this.ImageFileName == null) {
          return null;
        }
        return Path.Combine(this.FigureRootDirPath, this.ImageFileName);
      }
    }

    /// <summary>
    /// 機器図DXFファイルのパスを取得
    /// 配管空調
    /// </summary>
    /// <returns></returns>
    public string DxfFilePathV
    {
      get
      {
        if(this.DxfFileNameV == null) {
          return null;
        }
        return Path.Combine(this.FigureRootDirPath, this.DxfFileNameV);
      }
    }

    /// <summary>
    /// 機器図DXFファイルのパスを取得
    /// 電気
    /// </summary>
    /// <returns></returns>
    public string DxfFilePathAC
    {
      get
      {
        if(this.DxfFileNameAC == null) {
          return null;
        }
        return Path.Combine(this.FigureRootDirPath, this.DxfFileNameAC);
      }
    }


    /// <summary>
    /// 機器図Base64データ(ファイルから取得)
    /// </summary>
    string imageBase64;
    public string ImageBase64
    {
      get
      {
        // Only a non-null result is cached, so a file that cannot be read is tried again on every
        // access.
        if(this.imageBase64 == null && this.ImageFilePath != null) {
          this.imageBase64 = GetImageBase64(this.ImageFilePath);
        }
        return this.imageBase64;
      }
    }

    /// <summary>
    /// DXFファイルのZipBase64データ(ファイルから取得)
    /// 配管空調
    /// </summary>
    string dxfZipBase64V;
    public string DxfZipBase64V
    {
      get
      {
        // Same caching rule as ImageBase64: a null result from GetDxfGZipBase64 is not stored, so
        // the read is attempted again next time.
        if(this.dxfZipBase64V == null && this.DxfFilePathV != null) {
          this.dxfZipBase64V = GetDxfGZipBase64(this.DxfFilePathV);
        }
        return this.dxfZipBase64V;
      }
    }

    /// <summary>
    /// DXFファイルのZipBase64データ(ファイルから取得)
    /// 電気
    /// </summary>
    string dxfZipBase64AC;
    public string DxfZipBase64AC
    {
      get
      {
        if(this.dxfZipBase64AC == null && this.DxfFilePathAC != null) {
          this.dxfZipBase64AC = GetDxfGZipBase64(this.DxfFilePathAC);
        }
        return this.dxfZipBase64AC;
      }
    }

    /// <summary>
    /// 機器図画像のBase64データを取得
    /// </summary>
    /// <param name="filepath"></param>
    /// <returns></returns>
    static string GetImageBase64(string filePath)
    {
      // Returns null when the file cannot be opened as a bitmap. Any format that Bitmap can read
      // is re-encoded, so the Base64 text always holds PNG data.
      string base64 = null;
      Bitmap bmp = null;
      try {
        bmp = new Bitmap(filePath);
      }
      catch { }
      if(bmp != null) {
        MemoryStream memStream = null;
        try {
          memStream = new MemoryStream();
          bmp.Save(memStream, ImageFormat.Png);
          // MemoryStream.ToArray still works after Close, so the stream can be closed before its
          // bytes are taken.
          memStream.Close();
          base64 = Convert.ToBase64String(memStream.ToArray());
          // Clearing the reference keeps the catch block from closing the stream a second time.
          memStream = null;
        }
        catch {
          if(memStream != null) {
            memStream.Close();
          }
        }
        // The bitmap is disposed whether or not encoding succeeded, which releases the source
        // file.
        bmp.Dispose();
      }
      return base64;
    }

    /// <summary>
    /// Dxfファイルの「.gz」形式のBase64データを取得
    /// </summary>
    /// <param name="filepath"></param>
    /// <returns></returns>
    static string GetDxfGZipBase64(string filePath)
    {
      string base64 = null;
      // When FileTools returns null the method returns null, and the property then leaves its
      // cache empty.
      var gZipBytes = FileTools.GetFileGZipBytes(filePath);
      if(gZipBytes != null) {
        base64 = Convert.ToBase64String(gZipBytes);
      }
      return base64;
    }

    #endregion プロパティ -----------------------


    #region DBからのロード -------------------------

    /// <summary>
    /// DBから読み込んで生成
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    internal static ApplianceFigureEntity FromRowInfo(ExcelDBTools.RowInfo reader, object args)
    {
      // The untyped args must be the root directory string; the cast throws for any other type.
      return FromRowInfo(reader, (string)args);
    }

    /// <summary>
    /// DBから読み込んで生成
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    static ApplianceFigureEntity FromRowInfo(ExcelDBTools.RowInfo reader, string figureDirPath)
    {
      ApplianceFigureEntity entity = new ApplianceFigureEntity(figureDirPath)
        {
          Key = ExcelDBTools.ToStringValue(reader, "figure_key"),
          Name = ExcelDBTools.ToStringValue(reader, "name"),
          ApplianceType = (ApplianceTypes)int.Parse(ExcelDBTools.ToStringValue(reader, "appliance_type")),
          // category_code holds the number of an ApplianceCategoryCodes member (e.g. 1100 室内機).
          CategoryCode = (EqDataConstants.ApplianceCategoryCodes)int.Parse(ExcelDBTools.ToStringValue(reader, "category_code")),
          ImageFileName = ExcelDBTools.ToStringValue(reader, "image_file_name"),
          DxfFileNameV = ExcelDBTools.ToStringValue(reader, "dxf_file_name_v"),
          DxfFileNameAC = ExcelDBTools.ToStringValue(reader, "dxf_file_name_ac"),
        };


      return entity;
    }

    #endregion DBからのロード

  }
}
