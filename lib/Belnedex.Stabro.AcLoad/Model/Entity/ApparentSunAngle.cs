using System;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>見掛けの太陽高度と方位角</summary>
    public class ApparentSunAngle : Entity
    {
        public int DistrictID { get; set; }
    }
}
