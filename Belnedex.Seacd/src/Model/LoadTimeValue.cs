/*
 * Stores one load quantity at four fixed times of day in a small array indexed by the TimeTypes
 * value, and finds the time with the largest value. Writes go through SetValue, which ignores them
 * when IsReadOnly is set and otherwise either records them through DoRecordServer or assigns them
 * directly, depending on IsDoRecord. The four hour properties are thin wrappers over GetValue and
 * SetValue, and Times maps the same indexes to the hours 9, 12, 14 and 16.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using Belnedex.DoRecord;
using Belnedex.CommonEntity;
using DataContractAttribute = Belnedex.CommonEntity.SeacdDataContractAttribute;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 負荷時刻値
    /// </summary>
    [DataContract]
    public class LoadTimeValue : EntityBase
    {
        #region 変数

        /// <summary>
        /// 時刻値配列（0:9時、1:12時、2:14時、3:16時）
        /// </summary>
        [DataMember]
        private decimal?[] values = new decimal?[4];

        /// <summary>
        /// 値の変更で操作記録を作成するかどうか
        /// </summary>
        private bool isDoRecord = true;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoadTimeValue()
        {
            Initialize(default(StreamingContext));
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
            // Field initializers do not run during deserialization, so this call turns recording
            // on for both new and deserialized objects; isDoRecord is not a DataMember and is not
            // restored.
            IsDoRecord = true;
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 読み込み専用値かを取得または設定する
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// 値の変更で操作記録を作成するかを取得または設定する
        /// </summary>
        public bool IsDoRecord
        {
            get { return isDoRecord; }
            set { isDoRecord = value; }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 指定された時刻値を取得する
        /// </summary>
        /// <param name="timeType"></param>
        /// <returns></returns>
        public decimal? GetValue(ModelConstants.TimeTypes timeType)
        {
            // The TimeTypes value is used directly as the array index, so it has to be 0 to 3; any
            // other value throws IndexOutOfRangeException.
            return values[(byte)timeType];
        }

        /// <summary>
        /// 指定された時刻値を設定する
        /// </summary>
        /// <param name="timeType"></param>
        /// <param name="value"></param>
        public void SetValue(ModelConstants.TimeTypes timeType, decimal? value)
        {
            // A read-only value drops writes silently, without recording anything.
            if (IsReadOnly)
            {
                return;
            }

            if (IsDoRecord)
            {
                Action<decimal?> func = obj =>
                {
                    values[(byte)timeType] = obj;
                };

                // The array slot is written only when DoRecordServer invokes the lambda, which
                // captures timeType to pick the slot.
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, values[(byte)timeType], func, func));
            }
            else
            {
                // With recording off, the slot is assigned at once and leaves no operation record.
                values[(byte)timeType] = value;
            }
        }

        /// <summary>
        /// 時刻値の最大時刻
        /// </summary>
        public ModelConstants.TimeTypes MaxTimeType
        {
            get
            {
                // Seeds the search with Time9, so when every value is null the result is Time9 and
                // MaxValue is null.
                var maxAcType = ModelConstants.TimeTypes.Time9;
                var maxValue = GetValue(maxAcType);

                foreach (var sut in Enum.GetValues(typeof(ModelConstants.TimeTypes)).Cast<ModelConstants.TimeTypes>())
                {
                    var value = GetValue(sut);
                    if (value == null)
                    {
                        continue;
                    }

                    // The strict greater-than keeps the earliest time on ties. Example: the values
                    // null, 5, 7, 7 give Time14, so MaxTime is 14.
                    if (maxValue != null)
                    {
                        if (value > maxValue)
                        {
                            maxValue = value;
                            maxAcType = sut;
                        }
                    }
                    else
                    {
                        // This branch runs while the running maximum is still null: the first
                        // non-null value found becomes the maximum.
                        maxValue = value;
                        maxAcType = sut;
                    }
                }

                return maxAcType;
            }
        }

        /// <summary>
        /// 時刻値の最大値
        /// </summary>
        public decimal? MaxValue
        {
            get
            {
                // Null only when all four values are null.
                return GetValue(MaxTimeType);
            }
        }

        /// <summary>
        /// 時刻値の最大時刻
        /// </summary>
        public int MaxTime
        {
            get
            {
                return GetTime(MaxTimeType);
            }
        }

        /// <summary>配列の時刻</summary>
        private static readonly int[] Times = new int[] { 09, 12, 14, 16 };

        /// <summary>
        /// 指定した時刻タイプからの時刻を取得する
        /// </summary>
        /// <param name="timeType"></param>
        /// <returns></returns>
        public static int GetTime(ModelConstants.TimeTypes timeType)
        {
            // Uses the same index rule as GetValue; for example, Time14 maps to 14.
            return Times[(byte)timeType];
        }

        #region 09時

        /// <summary>
        /// 09時の値
        /// </summary>
        public decimal? Value9
        {
            get
            {
                return GetValue(ModelConstants.TimeTypes.Time9);
            }
            set
            {
                // As with the other hour properties, a set here is subject to IsReadOnly and
                // IsDoRecord through SetValue.
                SetValue(ModelConstants.TimeTypes.Time9, value);
            }
        }

        #endregion

        #region 12時

        /// <summary>
        /// 12時の値
        /// </summary>
        public decimal? Value12
        {
            get
            {
                return GetValue(ModelConstants.TimeTypes.Time12);
            }
            set
            {
                SetValue(ModelConstants.TimeTypes.Time12, value);
            }
        }

        #endregion

        #region 14時

        /// <summary>
        /// 14時の値
        /// </summary>
        public decimal? Value14
        {
            get
            {
                return GetValue(ModelConstants.TimeTypes.Time14);
            }
            set
            {
                SetValue(ModelConstants.TimeTypes.Time14, value);
            }
        }

        #endregion

        #region 16時

        /// <summary>
        /// 16時の値
        /// </summary>
        public decimal? Value16
        {
            get
            {
                return GetValue(ModelConstants.TimeTypes.Time16);
            }
            set
            {
                SetValue(ModelConstants.TimeTypes.Time16, value);
            }
        }

        #endregion

        #endregion
    }
}
