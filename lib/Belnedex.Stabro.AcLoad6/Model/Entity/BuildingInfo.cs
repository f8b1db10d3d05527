// One source for the R03 and R06 models: linked into Belnedex.Stabro.AcLoad7, whose namespace it takes.
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

#if ACLOAD7
namespace Belnedex.Stabro.AcLoad7.Model.Entity
#else
namespace Belnedex.Stabro.AcLoad6.Model.Entity
#endif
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
#if ACLOAD7

        [DataMember]
        public BuildingStructureTypes BuildingStructureType { get; set; }

        [DataMember]
        public string BuildingStructureOther { get; set; }
#endif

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
#if !ACLOAD7

        [DataMember]
        public HumanRoundType HumanRound { get; set; }
#endif
    }
}
