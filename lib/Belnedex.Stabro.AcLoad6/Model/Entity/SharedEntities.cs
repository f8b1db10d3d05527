// The entities that stand unchanged in the R03 and R06 models: one source, linked into
// Belnedex.Stabro.AcLoad7, whose namespace it takes.
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

#if ACLOAD7
namespace Belnedex.Stabro.AcLoad7.Model.Entity
#else
namespace Belnedex.Stabro.AcLoad6.Model.Entity
#endif
{
    /// <summary>照明の消費電力（マスター）</summary>
    [DataContract]
    public class LightingPowerConsumption : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>室の負荷の合計</summary>
    public class LoadTotal
    {
        public LoadValueBySeason IndoorLoadTotal { get; set; }

        public LoadValueBySeason OutdoorAirLoad { get; set; }
    }

    /// <summary>夏（時刻別）と冬の負荷</summary>
    public class LoadValueBySeason
    {
        public LoadValueByTime SummerSH { get; set; }

        public LoadValueByTime SummerLH { get; set; }

        public LoadValueByTime SummerTH { get; set; }

        public decimal? WinterTH { get; set; }
    }

    /// <summary>時刻別の負荷</summary>
    public class LoadValueByTime
    {
        public decimal? At09 { get; set; }

        public decimal? At12 { get; set; }

        public decimal? At14 { get; set; }

        public decimal? At16 { get; set; }
    }

    /// <summary>OA機器の消費電力（マスター）</summary>
    [DataContract]
    public class OfficeMachinePowerConsumption : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public decimal? PowerConsumption { get; set; }
    }

    /// <summary>室の負荷計算結果</summary>
    [DataContract]
    public class RoomLoad : EntityUidBase
    {
        [DataMember]
        public int RoomID { get; set; }

        [DataMember]
        public LoadTotal LoadTotal { get; set; }
    }

    /// <summary>暖房設計用地中温度</summary>
    [DataContract]
    public class UndergroundTemp : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }
    }
}
