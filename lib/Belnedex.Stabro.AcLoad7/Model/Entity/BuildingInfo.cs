using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>建物情報</summary>
    [DataContract]
    public class BuildingInfo : EntityUidBase, IBuildingInfoEntity
    {
        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Location { get; set; }

        [DataMember]
        public string Model { get; set; }

        [DataMember]
        public BuildingStructureTypes BuildingStructureType { get; set; }

        [DataMember]
        public string BuildingStructureOther { get; set; }

        [DataMember]
        public string Construction { get; set; }

        [DataMember]
        public int? GroundFloorCount { get; set; }

        [DataMember]
        public int? UndergroundFloorCount { get; set; }

        [DataMember]
        public int? PenthouseFloorCount { get; set; }

        [DataMember]
        public decimal? Area { get; set; }

        [DataMember]
        public string Writer { get; set; }

        [DataMember]
        public string Note { get; set; }

        [DataMember]
        public decimal DesignOutdoorAir { get; set; }
    }
}
