using System;

namespace Belnedex.Stabro.AcLoad6.Model.Entity
{
    /// <summary>夏（時刻別）と冬の負荷</summary>
    public class LoadValueBySeason
    {
        public LoadValueByTime SummerSH { get; set; }

        public LoadValueByTime SummerLH { get; set; }

        public LoadValueByTime SummerTH { get; set; }

        public decimal? WinterTH { get; set; }
    }
}
