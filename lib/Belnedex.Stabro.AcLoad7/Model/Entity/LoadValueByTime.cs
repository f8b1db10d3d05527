using System;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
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
