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
            this.Initialize(default(StreamingContext));
        }

        private void Initialize(StreamingContext context)
        {
            this.C_IsEnabled = new EnabledFlags();
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [DataMember]
        public Guid Uid { get; set; }

        /// <summary>このデータが有効かどうか (ファイルに無ければ未設定)</summary>
        [DataMember]
        public EnabledFlags C_IsEnabled { get; set; }
    }
}
