using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// エンティティが有効かどうか (プログラムごと)。
    /// </summary>
    [DataContract]
    public class EnabledFlags
    {
        /// <summary>Seacd で有効か (null は未設定)</summary>
        [DataMember]
        public bool? IsBySeacd { get; set; }
    }
}
