using System;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>見掛けの太陽高度と方位角の地区</summary>
    public class ApparentSunAngleDistrict : Entity
    {
        public int ID { get; set; }
    }
}
