/*
 * Holds one row of the ac_group_combination sheet, pairing an outdoor-unit group key with an
 * indoor-unit group key. FromRowInfo creates an instance and fills both keys from the row. Every
 * property write goes through DoRecordServer instead of touching the field directly. The
 * constructor and the OnDeserializing hook both call the same empty Initialize, so objects made in
 * code and objects made by DataContract deserialization share one setup path.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室内機指定組み合わせ機種特殊分類型機器情報型
    /// </summary>
    [DataContract]
    public class AcGroupCombination : EntityBase
    {
        #region Fields
        /// <summary>
        /// 室外機系統キー
        /// </summary>
        private string outdoorGroupKey;

        /// <summary>
        /// 室内機系統キー
        /// </summary>
        private string indoorGroupKey;
        #endregion

        #region Constructors
        /// <summary>
        /// コンストラクター
        /// </summary>
        public AcGroupCombination()
        {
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
            // DataContract deserialization skips the constructor, so this hook is how deserialized
            // objects reach Initialize.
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
        /// 室外機系統キー
        /// </summary>
        [DataMember]
        public string OutdoorGroupKey
        {
            get { return this.outdoorGroupKey; }
            set
            {
                // The field changes only when DoRecordServer invokes one of these delegates; the
                // new value, the current value and the same setter twice are handed over together.
                Action<string> set = (obj) => { this.outdoorGroupKey = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.outdoorGroupKey, set, set));
            }
        }

        /// <summary>
        /// 室内機系統キー
        /// </summary>
        [DataMember]
        public string IndoorGroupKey
        {
            get { return this.indoorGroupKey; }
            set
            {
                Action<string> set = (obj) => { this.indoorGroupKey = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.indoorGroupKey, set, set));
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
        public static AcGroupCombination FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            // Each key comes from the column of that name, and each assignment runs through the
            // DoRecordServer setter above rather than writing the field.
            var item = new AcGroupCombination();

            item.OutdoorGroupKey = ExcelDBTools.ToStringValue(reader, "outdoor_group_key");
            item.IndoorGroupKey = ExcelDBTools.ToStringValue(reader, "indoor_group_key");

            return item;
        }
        #endregion
    }
}
