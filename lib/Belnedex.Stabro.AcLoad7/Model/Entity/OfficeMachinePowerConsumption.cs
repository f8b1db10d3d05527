using System;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>OA機器の消費電力（マスター）</summary>
    public class OfficeMachinePowerConsumption : Entity
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public decimal? PowerConsumption { get; set; }
    }
}
