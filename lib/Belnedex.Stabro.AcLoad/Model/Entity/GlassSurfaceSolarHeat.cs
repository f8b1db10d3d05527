using System;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>ガラス面標準日射熱取得</summary>
    public class GlassSurfaceSolarHeat : Entity
    {
        public int DistrictID { get; set; }
    }
}
