/*
 * Holds one row of the ac_non_outdoor_group sheet, linking an indoor-unit spec key to a group key.
 * FromRowInfo builds an instance from a row by assigning both properties. Each setter hands the
 * change to DoRecordServer rather than writing the field itself. Initialize is empty and is
 * reached both from the constructor and, for deserialized objects, from the OnDeserializing hook.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// エアコン（非室外機比較）型特殊分類型機器情報型
    /// </summary>
    [DataContract]
    public class AcNonOutdoorGroup : EntityBase
    {
        #region Fields
        /// <summary>
        /// 室内機型式キー
        /// </summary>
        private string indoorSpecKey;

        /// <summary>
        /// 室外機系統キー
        /// </summary>
        private string nonOutdoorGroupKey;
        #endregion

        #region Constructors
        /// <summary>
        /// コンストラクター
        /// </summary>
        public AcNonOutdoorGroup()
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
            // Needed because DataContract deserialization creates the object without running the
            // constructor.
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
        /// 室内機型式キー
        /// </summary>
        [DataMember]
        public string IndoorSpecKey
        {
            get { return this.indoorSpecKey; }
            set
            {
                // indoorSpecKey is written only if DoRecordServer calls the delegate; the current
                // value is captured here before any change.
                Action<string> set = (obj) => { this.indoorSpecKey = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.indoorSpecKey, set, set));
            }
        }

        /// <summary>
        /// 室外機系統キー
        /// </summary>
        [DataMember]
        public string NonOutdoorGroupKey
        {
            get { return this.nonOutdoorGroupKey; }
            set
            {
                Action<string> set = (obj) => { this.nonOutdoorGroupKey = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.nonOutdoorGroupKey, set, set));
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
        public static AcNonOutdoorGroup FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            // Both keys are read by column name through ExcelDBTools.ToStringValue and stored
            // through the DoRecordServer setters, so row loading takes the same path as any other
            // property change.
            var item = new AcNonOutdoorGroup();

            item.IndoorSpecKey = ExcelDBTools.ToStringValue(reader, "indoor_spec_key");
            item.NonOutdoorGroupKey = ExcelDBTools.ToStringValue(reader, "non_outdoor_group_key");

            return item;
        }
        #endregion
    }
}
