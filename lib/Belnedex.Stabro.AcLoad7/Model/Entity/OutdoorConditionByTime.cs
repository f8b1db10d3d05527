using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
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
