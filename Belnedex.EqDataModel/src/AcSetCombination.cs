/*
 * Holds one row of a set-composition sheet: a set spec key, the spec key of one appliance in that
 * set, and how many of that appliance the set holds. FromRowInfo builds it from a row read through
 * ExcelDBTools, with the count read by ToIntValue. The constructor and the OnDeserializing hook
 * both call the empty Initialize. No setter assigns its field directly; each one passes the new
 * value, the current value and a setter delegate to DoRecordServer.SetNewValue.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.EqDataModel
{
  /// <summary>
  /// ユニット、ワンセット構成機器テーブル
  /// </summary>
  [DataContract]
  public class AcSetCombination : EntityBase
  {
    public AcSetCombination() : base()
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
    /// Runs in place of the constructor during DataContract deserialization, which does not call
    /// constructors.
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
    /// ユニット、ワンセット仕様キー
    /// </summary>
    string setSpecKey;

    /// <summary>
    /// ユニット、ワンセット仕様キー
    /// </summary>
    [DataMember()]
    public string SetSpecKey
    {
      get { return this.setSpecKey; }
      set
      {
        // The field is assigned only if DoRecordServer.SetNewValue invokes this lambda.
        Action<string> setter = (obj) => this.setSpecKey = obj;
        DoRecordServer.SetNewValue(
          new DoRecordValue<string>(value, this.setSpecKey, setter, setter));
      }
    }

    /// <summary>
    /// 機器仕様キー
    /// </summary>
    string specKey;

    /// <summary>
    /// 機器仕様キー
    /// </summary>
    [DataMember()]
    public string SpecKey
    {
      get { return this.specKey; }
      set
      {
        Action<string> setter = (obj) => this.specKey = obj;
        DoRecordServer.SetNewValue(
          new DoRecordValue<string>(value, this.specKey, setter, setter));
      }
    }

    /// <summary>
    /// 機器個数
    /// </summary>
    int count;

    /// <summary>
    /// 機器個数
    /// </summary>
    [DataMember()]
    public int Count
    {
      get { return this.count; }
      set
      {
        Action<int> setter = (obj) => this.count = obj;
        // Same pattern as the string keys, with DoRecordValue typed as int so the old and new
        // counts stay numeric.
        DoRecordServer.SetNewValue(
          new DoRecordValue<int>(value, this.count, setter, setter));
      }
    }

    #endregion プロパティ -----------------------


    #region DBからのロード -------------------------

    /// <summary>
    /// DBから読み込んで生成
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    internal static AcSetCombination FromRowInfo(ExcelDBTools.RowInfo reader, object args)
    {
      // The three values below come from one row, so a set that holds several different appliances
      // spans several rows sharing one set_spec_key.
      AcSetCombination entity = new AcSetCombination();

      entity.SetSpecKey = ExcelDBTools.ToStringValue(reader, "set_spec_key");
      entity.SpecKey = ExcelDBTools.ToStringValue(reader, "spec_key");
      // The count column is the only one read through ToIntValue; the keys are read as strings.
      entity.Count = ExcelDBTools.ToIntValue(reader, "count");

      return entity;
    }

    #endregion DBからのロード
  }
}
