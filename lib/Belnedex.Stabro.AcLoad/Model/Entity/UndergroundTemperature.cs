using System;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>暖房設計用地中温度</summary>
    public class UndergroundTemperature : Entity
    {
        public int ID { get; set; }
    }
}
