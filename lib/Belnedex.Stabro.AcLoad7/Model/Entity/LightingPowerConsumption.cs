using System;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>照明の消費電力（マスター）</summary>
    public class LightingPowerConsumption : Entity
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
