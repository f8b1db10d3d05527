/*
 * Loads every row of the appliance_figure sheet in a workbook opened by
 * ApplianceMaker.TryDecryptExcelFile and stores the resulting ApplianceFigureEntity objects in
 * Items. Each entity gets the workbook's own folder as its root, so the file names in the sheet
 * resolve next to the workbook. Items is created in Initialize, which both the constructor and the
 * OnDeserializing hook call.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belnedex.EqDataModel
{
  /// <summary>
  /// 機器図データコンテナ
  /// </summary>
  [DataContract]
  public class ApplianceFigureEntityContainer : EntityBase
  {
    public ApplianceFigureEntityContainer() : base()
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
      this.Items = new DoRecordKeyList<string, ApplianceFigureEntity>();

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
    /// 機器図リスト
    /// </summary>
    [DataMember()]
    public DoRecordKeyList<string, ApplianceFigureEntity> Items { get; private set; }

    #endregion プロパティ -----------------------

    #region ファイルからのロード

    /// <summary>
    /// ファイルから読み込んで生成
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    public static ApplianceFigureEntityContainer LoadData(string filePath)
    {
      ApplianceFigureEntityContainer container = new ApplianceFigureEntityContainer();
      // A null workbook skips loading, and the method returns a container with an empty Items list
      // instead of throwing.
      var book = ApplianceMaker.TryDecryptExcelFile(filePath, true);
      if(book != null) {
        try {
          // For example, a workbook at "C:\data\figs.xlsx" gives "C:\data" as the root for every
          // figure in it.
          string figureDirPath = System.IO.Path.GetDirectoryName(filePath);
          var figureList = ExcelDBTools.LoadSheet<DoRecordKeyList<string, ApplianceFigureEntity>, ApplianceFigureEntity>(
            book,
            filePath,
            "appliance_figure",
            new ExcelDBTools.CreateRowItemDelegate<ApplianceFigureEntity>(ApplianceFigureEntity.FromRowInfo),
            figureDirPath);

          // Appends to the list that the constructor left empty, so Items ends up holding exactly
          // the rows of this sheet.
          container.Items.AddRange(figureList);
        }
        catch {
          // The exception is rethrown as-is, and the finally block disposes the workbook on both
          // the success and failure paths.
          throw;
        }
        finally {
          book.Dispose();
        }
      }

      return container;
    }
    #endregion ファイルからのロード

  }
}
