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
#if !ACLOAD7

        /// <summary>呼び出し側の目印（ファイルには書きません）</summary>
        public object Tag { get; set; }
#endif
    }
}
