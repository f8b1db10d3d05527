using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// Seacd のモデルに付ける DataContract の代わり: これを付けた型は DataContract ではなく、
    /// DataContractSerializer は公開の読み書きプロパティをすべて書く (DataMember の有無によらない)。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    public sealed class SeacdDataContractAttribute : Attribute
    {
    }
}
