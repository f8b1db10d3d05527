/*
 * Holds the calculation settings for an indoor unit, exposed as data-contract properties for
 * serialization. No setter writes its field directly: each passes a DoRecordValue to
 * DoRecordServer.SetNewValue carrying the new value, the current value and two actions that assign
 * the field, so the field changes only when DoRecordServer runs one of those actions. The
 * constructor and OnDeserializing both call Initialize, so MaxCapacity starts at 11.2 whether the
 * object is built in code or read from data.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室内機の計算条件を表します。
    /// </summary>
    [DataContract]
    public class AcIndoorCalcCondition : EntityBase
    {
        /// <summary>
        /// Backing field for IsMaxCapacityLimit; like every field here it changes only through the
        /// undo/redo actions built in its setter.
        /// </summary>
        private bool isMaxCapacityLimit;

        /// <summary>
        /// 能力上限を使用するのかどうかを取得または設定します。
        /// </summary>
        [DataMember]
        public bool IsMaxCapacityLimit
        {
            get { return isMaxCapacityLimit; }
            set
            {
                Action<bool> actionUndo = obj => isMaxCapacityLimit = obj;
                Action<bool> actionRedo = obj => isMaxCapacityLimit = obj;
                // The old value is read before the record is created, so undo can restore it; the
                // identical undo and redo lambdas each assign whichever value they are handed.
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isMaxCapacityLimit, actionUndo, actionRedo));
            }
        }

        private decimal? maxCapacity;

        /// <summary>
        /// 能力上限を取得または設定します。
        /// </summary>
        [DataMember]
        public decimal? MaxCapacity
        {
            get { return maxCapacity; }
            set
            {
                Action<decimal?> actionUndo = obj => maxCapacity = obj;
                Action<decimal?> actionRedo = obj => maxCapacity = obj;
                // A null value is recorded like any other and does not bring back the 11.2
                // default.
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, maxCapacity, actionUndo, actionRedo));
            }
        }

        private bool isSelectionFromSensibleHeating;

        /// <summary>
        /// 顕熱冷却負荷から機種を選定するのかどうかを取得または設定します。
        /// </summary>
        [DataMember]
        public bool IsSelectionFromSensibleHeating
        {
            get { return isSelectionFromSensibleHeating; }
            set
            {
                Action<bool> actionUndo = obj => isSelectionFromSensibleHeating = obj;
                Action<bool> actionRedo = obj => isSelectionFromSensibleHeating = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isSelectionFromSensibleHeating, actionUndo, actionRedo));
            }
        }

        private bool isSelectionSensibleHeatRatio;

        /// <summary>
        /// 顕熱比による機種選定をするのかどうかを取得または設定します。
        /// </summary>
        [DataMember]
        public bool IsSelectionSensibleHeatRatio
        {
            get { return isSelectionSensibleHeatRatio; }
            set
            {
                Action<bool> actionUndo = obj => isSelectionSensibleHeatRatio = obj;
                Action<bool> actionRedo = obj => isSelectionSensibleHeatRatio = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isSelectionSensibleHeatRatio, actionUndo, actionRedo));
            }
        }

        private decimal? sensibleHeatRatio;

        /// <summary>
        /// 顕熱比を取得または設定します。
        /// </summary>
        [DataMember]
        public decimal? SensibleHeatRatio
        {
            get { return sensibleHeatRatio; }
            set
            {
                Action<decimal?> actionUndo = obj => sensibleHeatRatio = obj;
                Action<decimal?> actionRedo = obj => sensibleHeatRatio = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, sensibleHeatRatio, actionUndo, actionRedo));
            }
        }

        private bool isUnitSeparate;

        /// <summary>
        /// 機器本体と据付パーツを分けるのかどうかを取得または設定します。
        /// </summary>
        [DataMember]
        public bool IsUnitSeparate
        {
            get { return isUnitSeparate; }
            set
            {
                Action<bool> actionUndo = obj => isUnitSeparate = obj;
                Action<bool> actionRedo = obj => isUnitSeparate = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isUnitSeparate, actionUndo, actionRedo));
            }
        }

        /// <summary>
        /// 初期化します。
        /// </summary>
        public AcIndoorCalcCondition()
        {
            // A fresh StreamingContext is passed because Initialize takes the same signature as
            // the serialization callback.
            Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
            // This writes the field directly, so the default is not recorded as an undoable
            // change.
            this.maxCapacity = 11.2m;
        }

        [System.Runtime.Serialization.OnDeserializingAttribute]
        private void OnDeserializing(StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so this callback supplies the 11.2
            // default before members are read; a MaxCapacity stored in the data then overwrites
            // it, and data without that member keeps 11.2.
            Initialize(context);
        }

        /// <summary>
        /// Runs after deserialization but performs no work.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }



    }
}
