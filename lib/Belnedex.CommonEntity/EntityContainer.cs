/*
 * An entity that holds one list as its serialized Items. The constructor and the deserializing
 * hook both create an empty TList, so Items exists even when the data lacks it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// 一覧 (TList) を Items に持つエンティティ。
    /// </summary>
    [DataContract]
    public class EntityContainer<TList, TItem> : EntityBase
        where TList : ICollection<TItem>, new()
    {
        public EntityContainer()
        {
            this.Initialize(default(StreamingContext));
        }

        private void Initialize(StreamingContext context)
        {
            this.Items = new TList();
        }

        /// <summary>
        /// DataContract deserialization does not run constructors, so this hook is what gives a
        /// loaded instance its empty list before members are read.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [DataMember]
        public TList Items { get; set; }
    }
}
