using System;
using System.Runtime.Serialization;

namespace Belnedex.Stabro.AcLoad.Model.Entity
{
    /// <summary>室内条件</summary>
    public class IndoorCondition : Entity
    {
        public int ID { get; set; }

        public bool IsReadOnly { get; set; }

        public string Name { get; set; }

        public decimal? SummerDB { get; set; }

        public decimal? SummerWB { get; set; }

        public decimal? SummerDP { get; set; }

        public decimal? SummerRH { get; set; }

        public decimal? SummerH { get; set; }

        public decimal? SummerX { get; set; }

        public decimal? WinterDB { get; set; }

        public decimal? WinterWB { get; set; }

        public decimal? WinterDP { get; set; }

        public decimal? WinterRH { get; set; }

        public decimal? WinterH { get; set; }

        public decimal? WinterX { get; set; }

        public string Note { get; set; }

        /// <summary>呼び出し側の目印（ファイルには書きません）</summary>
        [IgnoreDataMember]
        public object Tag { get; set; }
    }
}
