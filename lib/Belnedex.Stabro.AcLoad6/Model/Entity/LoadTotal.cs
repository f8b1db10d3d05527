// One source for the R03 and R06 models: linked into Belnedex.Stabro.AcLoad7, whose namespace it takes.
using System;

#if ACLOAD7
namespace Belnedex.Stabro.AcLoad7.Model.Entity
#else
namespace Belnedex.Stabro.AcLoad6.Model.Entity
#endif
{
    /// <summary>室の負荷の合計</summary>
    public class LoadTotal
    {
        public LoadValueBySeason IndoorLoadTotal { get; set; }

        public LoadValueBySeason OutdoorAirLoad { get; set; }
    }
}
