using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// Seacd のモデルに付ける DataContract の印 (DataContract の別名として付ける): これを付けた型は
    /// DataContract と同じく、DataMember を付けたメンバーを保存する (<see cref="EntityBase.SerializeJson(object, Type[])"/>)。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    public sealed class SeacdDataContractAttribute : Attribute
    {
    }
}
