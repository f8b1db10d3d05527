using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>ゾーン（室のまとまり）</summary>
    [DataContract]
    public class Zone : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int ParentID { get; set; }
    }
}
