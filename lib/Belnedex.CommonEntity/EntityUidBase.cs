/*
 * The base for entities carrying a Guid Uid and an enabled flag. A new instance gets a fresh Uid
 * and a flag with IsBySeacd true. Deserialization skips the constructor, so the hook sets the same
 * default flag before members are read. A file without C_IsEnabled therefore still loads as
 * enabled, while Uid is taken from the file.
 */
using System;
using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// Uid を持つエンティティの基底。Uid は作成時に新しく振られ、読込時はファイルの値になる。
    /// 有効フラグは作成時に Seacd で有効、読込時はファイルの値になる。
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
            this.C_IsEnabled = new EnabledFlags { IsBySeacd = true };
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [DataMember]
        public Guid Uid { get; set; }

        /// <summary>このデータが有効かどうか (ファイルに無ければ作成時と同じく有効)</summary>
        [DataMember]
        public EnabledFlags C_IsEnabled { get; set; }
    }
}
