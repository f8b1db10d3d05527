// One source for the R03 and R06 models: linked into Belnedex.Stabro.AcLoad7, whose namespace it takes.
using System;

#if ACLOAD7
namespace Belnedex.Stabro.AcLoad7.Model.Entity
#else
namespace Belnedex.Stabro.AcLoad6.Model.Entity
#endif
{
    /// <summary>時刻別の負荷</summary>
    public class LoadValueByTime
    {
        public decimal? At09 { get; set; }

        public decimal? At12 { get; set; }

        public decimal? At14 { get; set; }

        public decimal? At16 { get; set; }
    }
}
