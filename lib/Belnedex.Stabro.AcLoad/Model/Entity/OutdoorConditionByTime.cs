using System;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>季節・時刻ごとの設計用屋外条件</summary>
    public class OutdoorConditionByTime : Entity
    {
        public SeasonType Season { get; set; }

        public int Time { get; set; }

        public int ID { get; set; }

        public decimal? DB { get; set; }

        public decimal? RH { get; set; }

        public decimal? H { get; set; }

        public decimal? X { get; set; }
    }
}
