// One source for the R03 and R06 models: linked into Belnedex.Stabro.AcLoad7, whose namespace it takes.
using System;

#if ACLOAD7
namespace Belnedex.Stabro.AcLoad7.Model.Entity
#else
namespace Belnedex.Stabro.AcLoad6.Model.Entity
#endif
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
