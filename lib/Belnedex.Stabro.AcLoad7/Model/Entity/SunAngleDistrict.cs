using System;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>太陽高度・方位の地区</summary>
    public class SunAngleDistrict : Entity
    {
        public int ID { get; set; }
    }
}
