/*
 * Holds one row of the ac_set_combination sheet: a set spec key, an outdoor-unit spec key and a
 * comparison count. FromRowInfo reads the two string keys and the integer count from the row. All
 * three property setters pass changes to DoRecordServer rather than assigning fields. The
 * constructor and the OnDeserializing hook share an empty Initialize, the hook covering objects
 * that DataContract deserialization creates without a constructor call.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室外機セット型特殊分類型機器情報型
    /// </summary>
    [DataContract]
    public class AcSetCombination : EntityBase
    {
        #region Fields
        /// <summary>
        /// 型式セットキー
        /// </summary>
        private string setSpecKey;

        /// <summary>
        /// 室外機型式キー
        /// </summary>
        private string specKey;

        /// <summary>
        /// 比較台数
        /// </summary>
        private int count;
        #endregion

        #region Constructors
        /// <summary>
        /// コンストラクター
        /// </summary>
        public AcSetCombination()
        {
            // デシリアライズ
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// 機械エアコン器情報新規作成時に行われる初期化処理です。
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
            // Runs before data members are filled, so Initialize sees default field values at this
            // point.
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
        /// 型式セットキー
        /// </summary>
        [DataMember]
        public string SetSpecKey
        {
            get { return this.setSpecKey; }
            set
            {
                Action<string> set = (obj) => { this.setSpecKey = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.setSpecKey, set, set));
            }
        }

        /// <summary>
        /// 室外機型式キー
        /// </summary>
        [DataMember]
        public string SpecKey
        {
            get { return this.specKey; }
            set
            {
                Action<string> set = (obj) => { this.specKey = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.specKey, set, set));
            }
        }

        /// <summary>
        /// 比較台数
        /// </summary>
        [DataMember]
        public int Count
        {
            get { return this.count; }
            set
            {
                // Same delegate pattern as the string keys, typed for int; count holds 0 until a
                // value is applied through DoRecordServer.
                Action<int> set = (obj) => { this.count = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.count, set, set));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// XLSXファイルから読み込んだデータをを実体化する
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static AcSetCombination FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            var item = new AcSetCombination();

            item.SetSpecKey = ExcelDBTools.ToStringValue(reader, "set_spec_key");
            item.SpecKey = ExcelDBTools.ToStringValue(reader, "spec_key");
            // count is read with ExcelDBTools.ToIntValue, the only non-string column of this
            // sheet; the two keys are read first, in the order shown.
            item.Count = ExcelDBTools.ToIntValue(reader, "count");

            return item;
        }
        #endregion
    }
}
