using System;
using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// Uid を持つエンティティの基底。Uid は作成時に新しく振られ、読込時はファイルの値になる。
    /// </summary>
    [DataContract]
    public abstract class EntityUidBase : EntityBase, IEntityUid
    {
        protected EntityUidBase()
        {
            this.Uid = Guid.NewGuid();
        }

        [DataMember]
        public Guid Uid { get; set; }
    }
}
