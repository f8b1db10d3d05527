using System;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>実効温度差の地区</summary>
    public class EtdDistrict : Entity
    {
        public int ID { get; set; }
    }
}
