using System;

namespace Belnedex.Stabro.AcLoad6.Model.Entity
{
    /// <summary>ガラス面標準日射熱取得の地区</summary>
    public class GlassSurfaceSolarHeatDistrict : Entity
    {
        public int ID { get; set; }
    }
}
