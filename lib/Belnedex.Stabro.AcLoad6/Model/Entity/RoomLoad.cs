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
    /// <summary>室の負荷計算結果</summary>
    [DataContract]
    public class RoomLoad : EntityUidBase
    {
        [DataMember]
        public int RoomID { get; set; }

        [DataMember]
        public LoadTotal LoadTotal { get; set; }
    }
}
