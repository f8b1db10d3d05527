/*
 * Holds one row of a sheet that maps an indoor spec key to a non-outdoor group key, built by
 * FromRowInfo from a row read through ExcelDBTools. Initialize is empty, and both the constructor
 * and the OnDeserializing hook call it. Neither key setter assigns its field directly; each one
 * passes the new value, the current value and a setter delegate to DoRecordServer.SetNewValue.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.EqDataModel
{
  /// <summary>
  /// 室外機、回収ユニットを除く系統制御構成パターン機器グループテーブル
  /// </summary>
  [DataContract]
  public class AcNonOutdoorGroup : EntityBase
  {
    public AcNonOutdoorGroup() : base()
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

    /// <summary>
    /// DataContractSerializer creates the object without calling the constructor, so this hook
    /// stands in for it before member data is applied.
    /// </summary>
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
    /// 室内機仕様キー
    /// </summary>
    string indoorSpecKey;

    /// <summary>
    /// 室内機仕様キー
    /// </summary>
    [DataMember()]
    public string IndoorSpecKey
    {
      get { return this.indoorSpecKey; }
      set
      {
        // The field is written only through this lambda, which is handed to SetNewValue as both
        // delegates.
        Action<string> setter = (obj) => this.indoorSpecKey = obj;
        DoRecordServer.SetNewValue(
          new DoRecordValue<string>(value, this.indoorSpecKey, setter, setter));
      }
    }

    /// <summary>
    /// 非室外機グループキー
    /// </summary>
    string nonOutdoorGroupKey;

    /// <summary>
    /// 非室外機グループキー
    /// </summary>
    [DataMember()]
    public string NonOutdoorGroupKey
    {
      get { return this.nonOutdoorGroupKey; }
      set
      {
        Action<string> setter = (obj) => this.nonOutdoorGroupKey = obj;
        DoRecordServer.SetNewValue(
          new DoRecordValue<string>(value, this.nonOutdoorGroupKey, setter, setter));
      }
    }

    #endregion プロパティ -----------------------


    #region DBからのロード -------------------------

    /// <summary>
    /// DBから読み込んで生成
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    internal static AcNonOutdoorGroup FromRowInfo(ExcelDBTools.RowInfo reader, object args)
    {
      // The entity is created first and then filled through its public setters, so each load step
      // goes through DoRecordServer.
      AcNonOutdoorGroup entity = new AcNonOutdoorGroup();

      entity.IndoorSpecKey = ExcelDBTools.ToStringValue(reader, "indoor_spec_key");
      // The column names are the sheet header strings; a renamed header means changing the literal
      // here as well.
      entity.NonOutdoorGroupKey = ExcelDBTools.ToStringValue(reader, "non_outdoor_group_key");

      return entity;
    }

    #endregion DBからのロード
  }
}
