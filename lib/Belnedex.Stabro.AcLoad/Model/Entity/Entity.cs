using System;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>負荷計算データの要素。Uid で見分けます。</summary>
    public abstract class Entity
    {
        public Guid Uid { get; set; }
    }
}
