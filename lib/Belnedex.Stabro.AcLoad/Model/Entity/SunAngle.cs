using System;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>太陽高度・方位</summary>
    public class SunAngle : Entity
    {
        public int DistrictID { get; set; }
    }
}
