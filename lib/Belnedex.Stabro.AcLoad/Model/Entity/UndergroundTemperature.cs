/*
 * A data-contract entity that adds only a serialized integer ID to EntityUidBase.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>暖房設計用地中温度</summary>
    [DataContract]
    public class UndergroundTemperature : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }
    }
}
