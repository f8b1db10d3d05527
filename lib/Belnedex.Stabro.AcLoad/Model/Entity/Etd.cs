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
    /// <summary>実効温度差</summary>
    [DataContract]
    public class Etd : EntityUidBase
    {
        [DataMember]
        public int DistrictID { get; set; }
#if ACLOAD7

        [DataMember]
        public ETDRoomTempType RoomTemp { get; set; }
#endif
    }
}
