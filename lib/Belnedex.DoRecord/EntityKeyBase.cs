/*
 * Holds a key of any type whose setter never writes the field itself: it hands the new value, the
 * current one and the same write action twice to DoRecordServer.SetNewValue.
 */
using System;
using System.Runtime.Serialization;

namespace Belnedex.DoRecord
{
    /// <summary>
    /// キー (Key) を持つエンティティの基底。Key の変更も記録される。
    /// </summary>
    [DataContract]
    public abstract class EntityKeyBase<T> : DoRecordEntity
    {
        private T key;

        [DataMember]
        public T Key
        {
            get { return this.key; }
            set
            {
                Action<T> set = (obj) => this.key = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<T>(value, this.key, set, set));
            }
        }
    }
}
