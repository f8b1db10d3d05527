/*
 * Holds one row of a sheet that pairs an outdoor appliance spec key with five indoor range keys,
 * built by FromRowInfo from a row read through ExcelDBTools. Both the constructor and the
 * OnDeserializing hook call Initialize, so IndoorApplianceSpecKeyRanges starts as an empty list
 * whether the object is made with new or by the DataContract serializer. OutdoorApplianceSpecKey
 * is not assigned directly: its setter hands the new value, the current value and a setter
 * delegate to DoRecordServer.SetNewValue.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.EqDataModel
{
  /// <summary>
  /// 室外機構成機器汎用名テーブル
  /// </summary>
  [DataContract]
  public class AcCombination : EntityBase
  {
    public AcCombination() : base()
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

      IndoorApplianceSpecKeyRanges = new DoRecordList<string>();
    }

    /// <summary>
    /// DataContractSerializer does not run constructors, so this hook is where the range list gets
    /// created before the serialized members are read in.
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
    /// 室外機シリーズキー
    /// </summary>
    string outdoorApplianceSpecKey;

    /// <summary>
    /// 室外機仕様キー
    /// </summary>
    [DataMember()]
    public string OutdoorApplianceSpecKey
    {
      get { return this.outdoorApplianceSpecKey; }
      set
      {
        // The same assigning lambda is passed twice, so the field changes only when SetNewValue
        // invokes one of them.
        Action<string> setter = (obj) => this.outdoorApplianceSpecKey = obj;
        DoRecordServer.SetNewValue(
          new DoRecordValue<string>(value, this.outdoorApplianceSpecKey, setter, setter));
      }
    }

    /// <summary>
    /// 室内機範囲キーリスト
    /// </summary>
    [DataMember()]
    public DoRecordList<string> IndoorApplianceSpecKeyRanges { get; private set; }

    /// <summary>
    /// 室内機範囲キー先頭要素
    /// </summary>
    public string IndoorApplianceSpecKeyRange 
    {
      get
      {
        // Reads element 0 only; a list filled by FromRowInfo always has five entries, but one made
        // by new alone starts empty.
        return this.IndoorApplianceSpecKeyRanges[0];
      }
      set
      {
        this.IndoorApplianceSpecKeyRanges[0] = value;
      }
    }

    #endregion プロパティ -----------------------


    #region DBからのロード -------------------------

    /// <summary>
    /// DBから読み込んで生成
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    internal static AcCombination FromRowInfo(ExcelDBTools.RowInfo reader, object args)
    {
      // The constructor has already created the empty range list that the loop below appends to.
      AcCombination entity = new AcCombination();

      entity.OutdoorApplianceSpecKey = ExcelDBTools.ToStringValue(reader, "outdoor_appliance_spec_key");

      // Adds one entry per column whether or not the cell holds a value, so index i-1 holds column
      // i; for example, i = 3 reads "indoor_appliance_spec_key_range3" into index 2.
      for (int i = 1; i <= 5; ++i)
      {
        string fieldName = "indoor_appliance_spec_key_range" + i.ToString();
        entity.IndoorApplianceSpecKeyRanges.Add(ExcelDBTools.ToStringValue(reader, fieldName));
      }

      return entity;
    }

    #endregion DBからのロード
  }
}
