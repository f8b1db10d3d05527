using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>設計用屋外条件（地区）</summary>
    public class OutdoorCondition : Entity
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public decimal? SummerDBMaxOfDay { get; set; }

        public decimal? WinterDBMaxOfDay { get; set; }

        public decimal? WinterRH { get; set; }

        public decimal? WinterH { get; set; }

        public decimal? WinterX { get; set; }

        /// <summary>季節・時刻ごとの値</summary>
        public List<OutdoorConditionByTime> Times { get; set; } = new List<OutdoorConditionByTime>();

        public decimal? DB(SeasonType season, int time) => Find(season, time)?.DB;

        public decimal? RH(SeasonType season, int time) => Find(season, time)?.RH;

        public decimal? H(SeasonType season, int time) => Find(season, time)?.H;

        public decimal? X(SeasonType season, int time) => Find(season, time)?.X;

        private OutdoorConditionByTime Find(SeasonType season, int time)
        {
            return Times.FirstOrDefault(item => item.Season == season && item.Time == time);
        }
    }
}
