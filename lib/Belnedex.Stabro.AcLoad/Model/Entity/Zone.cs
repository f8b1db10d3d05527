using System;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>ゾーン（室のまとまり）</summary>
    public class Zone : Entity
    {
        public int ID { get; set; }

        public int ParentID { get; set; }
    }
}
