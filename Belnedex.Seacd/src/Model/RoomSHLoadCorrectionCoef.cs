/*
 * Holds the cooling and heating margin values applied to a room's air-conditioning capacity, both
 * defaulting to 1.10. Every assignment goes through DoRecordServer as an undoable change,
 * including the defaults and values set during deserialization through the DataMember properties.
 * Defaults are applied in the constructor and at the start of deserialization, so saved values
 * overwrite them and missing ones keep the default.
 */
using System;
using Belnedex.CommonEntity;
using System.Runtime.Serialization;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室負荷時刻情報に対する顕熱負荷割増係数情報。
    /// </summary>
    [DataContract]
    public class RoomSHLoadCorrectionCoef : EntityBase
    {
        /// <summary>
        /// プロパティ：室空調機冷房能力余裕率
        /// </summary>
        private decimal? coolingMargin;

        /// <summary>
        /// プロパティ：室空調機暖房能力余裕率
        /// </summary>
        private decimal? heatingMargin;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RoomSHLoadCorrectionCoef()
        {
            Initialize(new StreamingContext());
        }

        /// <summary>
        /// プロパティ：室空調機冷房能力余裕率
        /// </summary>
        [DataMember]
        public decimal? CoolingMargin
        {
            get
            {
                return coolingMargin;
            }
            set
            {
                // The same lambda serves as both undo and redo action, each just assigning its
                // argument to the field; the field changes only through this path.
                Action<decimal?> act = (obj) => this.coolingMargin = obj;
                DoRecordValue<decimal?> doRecordValue = new DoRecordValue<decimal?>(value, this.coolingMargin, act, act);
                DoRecordServer.SetNewValue(doRecordValue);
            }
        }

        /// <summary>
        /// プロパティ：室空調機暖房能力余裕率
        /// </summary>
        [DataMember]
        public decimal? HeatingMargin
        {
            get
            {
                return heatingMargin;
            }
            set
            {
                Action<decimal?> act = (obj) => this.heatingMargin = obj;
                DoRecordValue<decimal?> doRecordValue = new DoRecordValue<decimal?>(value, this.heatingMargin, act, act);
                DoRecordServer.SetNewValue(doRecordValue);
            }
        }

        #region デシリアライズによるプロジェクト復元処理

        /// <summary>
        /// 従前Versionとの互換性を維持する際は、必要に応じて本メソッドに処理を追加する。
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
            // The defaults use the public setters, so DoRecordServer records them even during
            // construction.
            this.SetDefaultValue();
        }

        /// <summary>
        /// プロジェクト復元処理の開始時に実施する設定。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        /// <summary>
        /// プロジェクト復元の終了時に実施する設定。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion

        #region 値設定機能群

        /// <summary>
        /// デフォルトデータを設定する。
        /// </summary>
        public void SetDefaultValue()
        {
            // Called from Initialize, and callable later to reset both margins to 1.10 through
            // recorded changes.
            this.CoolingMargin = 1.10M;
            this.HeatingMargin = 1.10M;
        }

        #endregion
    }
}
