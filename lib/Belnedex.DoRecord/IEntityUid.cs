using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// Uid で識別されるエンティティ。
    /// (名前空間は使う側に合わせて Belnedex.CommonEntity。DoRecordUidList が要るので、この型だけは Belnedex.DoRecord アセンブリにある:
    /// Belnedex.CommonEntity アセンブリは記録のために Belnedex.DoRecord を参照する)
    /// </summary>
    public interface IEntityUid
    {
        Guid Uid { get; }
    }
}
