using System;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>暖房設計用地中温度</summary>
    public class UndergroundTemp : Entity
    {
        public int ID { get; set; }
    }
}
