// One source for the R03 and R06 models: linked into Belnedex.Stabro.AcLoad7, whose namespace it takes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

#if ACLOAD7
namespace Belnedex.Stabro.AcLoad7.Model.Entity
#else
namespace Belnedex.Stabro.AcLoad6.Model.Entity
#endif
{
    /// <summary>設計用屋外条件（地区）</summary>
    [DataContract]
    public class OutdoorCondition : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public decimal? SummerDBMaxOfDay { get; set; }

        [DataMember]
        public decimal? WinterDBMaxOfDay { get; set; }

        [DataMember]
        public decimal? WinterRH { get; set; }

        [DataMember]
        public decimal? WinterH { get; set; }

        [DataMember]
        public decimal? WinterX { get; set; }

        /// <summary>季節・時刻ごとの値</summary>
        [DataMember]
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
