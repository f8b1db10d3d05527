/*
 * Holds an entry keyed by a string with a value of type T. Changes to Value are routed through
 * DoRecordServer. Two entries are equal when their keys match and their values are equal or both
 * null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    [DataContract]
    public class KeyValuePair<T> : EntityKeyBase<string>
    {
        private T value = default;

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public KeyValuePair()
        {
        }

        /// <summary>
        /// Both arguments are assigned through the properties, so the value also passes through the
        /// DoRecordServer record.
        /// </summary>
        public KeyValuePair(string key, T value)
        {
            this.Key = key;
            this.Value = value;
        }

        [DataMember]
        public T Value
        {
            get { return this.value; }
            set
            {
                var doRecord = new DoRecordValue<T>(value, this.value, (obj) => this.value = obj, (obj) => this.value = obj);
                DoRecordServer.SetNewValue(doRecord);
            }
        }

        /// <summary>
        /// A null or an object of another type gives false. Keys are compared as strings. Values
        /// count as equal when both are null or when T's Equals matches them, and one null value
        /// against a non-null value gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is KeyValuePair<T>))
                return false;

            var other = obj as KeyValuePair<T>;

            if (other.Key != this.Key)
                return false;

            if (other.Value != null && this.Value != null)
                return this.Value.Equals(other.Value);
            else if (other.Value == null && this.Value == null)
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return this.Key;
        }
    }
}
