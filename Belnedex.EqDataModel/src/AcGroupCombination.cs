/*
 * Holds one row of a sheet that pairs an outdoor group key with an indoor group key, built by
 * FromRowInfo from a row read through ExcelDBTools. Initialize has no work to do here, but the
 * constructor and the OnDeserializing hook both still call it. Each key setter does not assign its
 * field directly; it passes the new value, the current value and a setter delegate to
 * DoRecordServer.SetNewValue.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.EqDataModel
{
  /// <summary>
  /// 室外機構成機器グループテーブル
  /// </summary>
  [DataContract]
  public class AcGroupCombination : EntityBase
  {
    public AcGroupCombination() : base()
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
    /// DataContractSerializer skips constructors, so any setup added to Initialize runs on
    /// deserialization only through this hook.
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
    /// 室外機グループキー
    /// </summary>
    string outdoorGroupKey;

    /// <summary>
    /// 室外機グループキー
    /// </summary>
    [DataMember()]
    public string OutdoorGroupKey
    {
      get { return this.outdoorGroupKey; }
      set
      {
        // The lambda is the only code that writes the field, and it runs only if SetNewValue
        // invokes it.
        Action<string> setter = (obj) => this.outdoorGroupKey = obj;
        DoRecordServer.SetNewValue(
          new DoRecordValue<string>(value, this.outdoorGroupKey, setter, setter));
      }
    }

    /// <summary>
    /// 室内機グループキー
    /// </summary>
    string indoorGroupKey;

    /// <summary>
    /// 室内機グループキー
    /// </summary>
    [DataMember()]
    public string IndoorGroupKey
    {
      get { return this.indoorGroupKey; }
      set
      {
        Action<string> setter = (obj) => this.indoorGroupKey = obj;
        DoRecordServer.SetNewValue(
          new DoRecordValue<string>(value, this.indoorGroupKey, setter, setter));
      }
    }

    #endregion プロパティ -----------------------


    #region DBからのロード -------------------------

    /// <summary>
    /// DBから読み込んで生成
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    internal static AcGroupCombination FromRowInfo(ExcelDBTools.RowInfo reader, object args)
    {
      // Both keys below go through their DoRecord setters, just as an edit made after loading
      // would.
      AcGroupCombination entity = new AcGroupCombination();

      entity.OutdoorGroupKey = ExcelDBTools.ToStringValue(reader, "outdoor_group_key");
      // Column names must match the sheet headers exactly; ExcelDBTools looks each column up by
      // this string.
      entity.IndoorGroupKey = ExcelDBTools.ToStringValue(reader, "indoor_group_key");

      return entity;
    }

    #endregion DBからのロード
  }
}
