// One source for the H30, R03 and R06 models: linked into Belnedex.Stabro.AcLoad6 and .AcLoad7, whose namespace it takes.
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

#if ACLOAD7
namespace Belnedex.Stabro.AcLoad7.Model.Entity
#elif ACLOAD6
namespace Belnedex.Stabro.AcLoad6.Model.Entity
#else
namespace Belnedex.Stabro.AcLoad.Model.Entity
#endif
{
    /// <summary>季節・時刻ごとの設計用屋外条件</summary>
    [DataContract]
    public class OutdoorConditionByTime : EntityUidBase
    {
        [DataMember]
        public SeasonType Season { get; set; }

        [DataMember]
        public int Time { get; set; }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public decimal? DB { get; set; }

        [DataMember]
        public decimal? RH { get; set; }

        [DataMember]
        public decimal? H { get; set; }

        [DataMember]
        public decimal? X { get; set; }
    }
}
