using System;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 換気選定図面の表示範囲（Ver1.0の案件ファイルにだけ保存されている）
    /// </summary>
    [DataContract, Obsolete("Ver1.0専用")]
    public class ProjectViewState
    {
        /// <summary>表示範囲の左</summary>
        [DataMember]
        public double? VViewX1 { get; set; }

        /// <summary>表示範囲の右</summary>
        [DataMember]
        public double? VViewX2 { get; set; }

        /// <summary>表示範囲の上</summary>
        [DataMember]
        public double? VViewY1 { get; set; }

        /// <summary>表示範囲の下</summary>
        [DataMember]
        public double? VViewY2 { get; set; }
    }
}
