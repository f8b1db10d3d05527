/*
 * Describes the figure files of one appliance group: a root directory, an optional subdirectory,
 * two DXF file names and an image file name. All path methods start from GetDirPath, which adds
 * the subdirectory to FigureDirPath only when it is non-empty. FigureBitmap loads the image lazily
 * and caches it once loading succeeds. Instances come either from a sheet row, with the figure
 * directory passed in as the untyped args, or from CreateUserFigure, which takes the directory
 * from the maker container. FigureDirPath has no DataMember attribute, so a deserialized instance
 * has it null until it is set again.
 */
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System.Drawing;
using System.Runtime.Serialization;

namespace Belnedex.EqDataModel
{
  /// <summary>
  /// 系統制御機器機器図データ
  /// </summary>
  [DataContract]
  public class ApplianceFigure : EntityKeyBase<string>
  {
    /// <summary>
    /// Unlike ApplianceFigureEntity this type has a parameterless constructor, and the figure
    /// directory is assigned afterwards through FigureDirPath.
    /// </summary>
    public ApplianceFigure() : base()
    {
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
    /// 機器図格納ディレクトリのパス
    /// </summary>
    public string FigureDirPath { get; set; }

    /// <summary>
    /// サブディレクトリ名
    /// </summary>
    [DataMember()]
    public string SubDirName { get; protected set; }

    /// <summary>
    /// DXFファイル名1
    /// </summary>
    [DataMember()]
    public string DxfFileNameV { get; set; }

    /// <summary>
    /// DXFファイル名2
    /// </summary>
    [DataMember()]
    public string DxfFileNameAC { get; set; }

    /// <summary>
    /// 機器イメージファイル名
    /// </summary>
    [DataMember()]
    public string ImageFileName { get; set; }

    #endregion プロパティ -----------------------

    /// <summary>
    /// 機器図ファイル格納ディレクトリのパスを取得
    /// </summary>
    /// <returns></returns>
    public string GetDirPath()
    {
      string dirPath = this.FigureDirPath;
      // For example, FigureDirPath "figs" and SubDirName "a" give "figs\a", while a null or empty
      // SubDirName leaves just "figs".
      if(this.SubDirName != null && this.SubDirName.Length > 0) {
        dirPath = System.IO.Path.Combine(this.FigureDirPath, this.SubDirName);
      }
      return dirPath;
    }

    /// <summary>
    /// 機器図DXFファイルのパスを取得(DXFファイル名1を使用)
    /// </summary>
    /// <returns></returns>
    public string GetDxfFilePathV()
    {
      string dxfFilePath = null;
      // A null, empty or whitespace-only name returns null instead of a path that ends in the
      // directory alone.
      if(!string.IsNullOrWhiteSpace(this.DxfFileNameV)) {
        dxfFilePath = this.GetDxfFilePath(this.DxfFileNameV);
      }
      return dxfFilePath;
    }

    /// <summary>
    /// 機器図DXFファイルのパスを取得(DXFファイル名2を使用)
    /// </summary>
    /// <returns></returns>
    public string GetDxfFilePathAC()
    {
      string dxfFilePath = null;
      if(!string.IsNullOrWhiteSpace(this.DxfFileNameAC)) {
        dxfFilePath = this.GetDxfFilePath(this.DxfFileNameAC);
      }
      return dxfFilePath;
    }

    /// <summary>
    /// 機器図DXFファイルのパスを取得
    /// </summary>
    /// <returns></returns>
    public string GetDxfFilePath(string dxfFileName)
    {
      // Joins the directory with the given name; Path.Combine returns the name unchanged when it
      // is already a rooted path.
      return System.IO.Path.Combine(this.GetDirPath(), dxfFileName);
    }

    /// <summary>
    /// 機器図画像ファイルのパスを取得
    /// </summary>
    /// <returns></returns>
    public string GetImageFilePath()
    {
      // Returns null when ImageFileName is null, so callers must check for null.
      if(this.ImageFileName == null) {
        return null;
      }
      // Only null is screened out, so an empty name yields the directory path itself, which then
      // fails the File.Exists check in FigureBitmap.
      return System.IO.Path.Combine(this.GetDirPath(), this.ImageFileName);
    }

    /// <summary>
    /// Bitmap機器図を取得
    /// </summary>
    /// <returns></returns>
    Bitmap figureBitmap;
    /// <summary>
    /// Loads and caches the image on first access; a missing file or a load exception leaves the
    /// cache null, so the next access tries again.
    /// </summary>
    public Bitmap FigureBitmap
    {
      get
      {
        if(this.figureBitmap == null) {
          string filePath = this.GetImageFilePath();
          if(filePath != null) {
            try {
              if(System.IO.File.Exists(filePath)) {
                this.figureBitmap = new Bitmap(filePath);
              }
            }
            catch { }
          }
        }
        return this.figureBitmap;
      }
    }

    #region DBからのロード -------------------------

    /// <summary>
    /// DBから読み込んで生成
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    internal static ApplianceFigure FromRowInfo(ExcelDBTools.RowInfo reader, object args)
    {
      // args must be the figure directory as a string or null; any other type makes the cast throw
      // InvalidCastException.
      return FromRowInfo(reader, (string)args);
    }

    /// <summary>
    /// DBから読み込んで生成
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    static ApplianceFigure FromRowInfo(ExcelDBTools.RowInfo reader, string figureDirPath)
    {
      // The key comes from the group_key column, and SubDirName can be set here because its
      // protected setter is reachable inside the class.
      ApplianceFigure entity = new ApplianceFigure()
        {
          FigureDirPath = figureDirPath,
          Key = ExcelDBTools.ToStringValue(reader, "group_key"),
          SubDirName = ExcelDBTools.ToStringValue(reader, "sub_dir_name"),
          DxfFileNameV = ExcelDBTools.ToStringValue(reader, "dxf_file_name_v"),
          DxfFileNameAC = ExcelDBTools.ToStringValue(reader, "dxf_file_name_ac"),
          ImageFileName = ExcelDBTools.ToStringValue(reader, "image_file_name"),
        };


      return entity;
    }

    #endregion DBからのロード


    /// <summary>
    /// ユーザ登録用の機器図データを作成する
    /// </summary>
    /// <param name="eqData"></param>
    /// <param name="groupKey"></param>
    /// <param name="dxfFilePathV"></param>
    /// <param name="dxfFilePathAC"></param>
    /// <param name="imageFileName"></param>
    /// <returns></returns>
    public static ApplianceFigure CreateUserFigure(EqData eqData, string groupKey, string dxfFilePathV, string dxfFilePathAC, string imageFileName)
    {
      // SubDirName stays null, so user figures resolve directly under the maker's figure
      // directory. The two DXF arguments are full paths cut down to file names by
      // FileTools.GetFileName, while imageFileName is stored as given.
      ApplianceFigure figure = new ApplianceFigure()
      {
        Key = groupKey,
        FigureDirPath = eqData.MakerContainer.FigureDirPath,
        DxfFileNameV = FileTools.GetFileName(dxfFilePathV),
        DxfFileNameAC = FileTools.GetFileName(dxfFilePathAC),
        ImageFileName = imageFileName
      };

      return figure;
    }

  }
}
