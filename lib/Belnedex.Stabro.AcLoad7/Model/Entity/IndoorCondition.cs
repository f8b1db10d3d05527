using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>室内条件</summary>
    [DataContract]
    public class IndoorCondition : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public bool IsReadOnly { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public decimal? SummerDB { get; set; }

        [DataMember]
        public decimal? SummerWB { get; set; }

        [DataMember]
        public decimal? SummerDP { get; set; }

        [DataMember]
        public decimal? SummerRH { get; set; }

        [DataMember]
        public decimal? SummerH { get; set; }

        [DataMember]
        public decimal? SummerX { get; set; }

        [DataMember]
        public decimal? WinterDB { get; set; }

        [DataMember]
        public decimal? WinterWB { get; set; }

        [DataMember]
        public decimal? WinterDP { get; set; }

        [DataMember]
        public decimal? WinterRH { get; set; }

        [DataMember]
        public decimal? WinterH { get; set; }

        [DataMember]
        public decimal? WinterX { get; set; }

        [DataMember]
        public string Note { get; set; }
    }
}
