using System;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>実効温度差</summary>
    public class Etd : Entity
    {
        public int DistrictID { get; set; }
    }
}
