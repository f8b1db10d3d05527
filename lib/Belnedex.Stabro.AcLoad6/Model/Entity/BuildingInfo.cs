using System;

namespace Belnedex.Stabro.AcLoad6.Model.Entity
{
    /// <summary>建物情報</summary>
    public class BuildingInfo : Entity
    {
        public string Subject { get; set; }

        public string Name { get; set; }

        public string Location { get; set; }

        public string Model { get; set; }

        public string Construction { get; set; }

        public int? GroundFloorCount { get; set; }

        public int? UndergroundFloorCount { get; set; }

        public int? PenthouseFloorCount { get; set; }

        public decimal? Area { get; set; }

        public string Writer { get; set; }

        public string Note { get; set; }

        public decimal DesignOutdoorAir { get; set; }

        public HumanRoundType HumanRound { get; set; }
    }
}
