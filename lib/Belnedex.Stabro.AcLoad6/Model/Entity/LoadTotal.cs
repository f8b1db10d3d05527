using System;

namespace Belnedex.Stabro.AcLoad6.Model.Entity
{
    /// <summary>室の負荷の合計</summary>
    public class LoadTotal
    {
        public LoadValueBySeason IndoorLoadTotal { get; set; }

        public LoadValueBySeason OutdoorAirLoad { get; set; }
    }
}
