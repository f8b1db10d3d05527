using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>OA機器の消費電力（マスター）</summary>
    [DataContract]
    public class OfficeMachinePowerConsumption : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public decimal? PowerConsumption { get; set; }
    }
}
