// The entities the H30, R03 and R06 models share (the later versions' few extra members under ACLOAD6/ACLOAD7): one source, linked into
// Belnedex.Stabro.AcLoad6 and .AcLoad7, whose namespace it takes.
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>見掛けの太陽高度と方位角</summary>
    [DataContract]
    public class ApparentSunAngle : EntityUidBase
    {
        [DataMember]
        public int DistrictID { get; set; }
    }

    /// <summary>見掛けの太陽高度と方位角の地区</summary>
    [DataContract]
    public class ApparentSunAngleDistrict : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }
    }

    /// <summary>設計用の地区（屋外条件と各地区データの組合せ）</summary>
    [DataContract]
    public class DesignDistrict : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string CombinationDistrictName { get; set; }

        [DataMember]
        public int OutdoorConditionID { get; set; }

        [DataMember]
        public int UndergroundTempID { get; set; }

        [DataMember]
        public int SunAngleDistrictID { get; set; }

        [DataMember]
        public int ApparentSunAngleDistrictID { get; set; }

        [DataMember]
        public int EtdDistrictID { get; set; }

        [DataMember]
        public int GlassSurfaceSolarHeatDistrictID { get; set; }
    }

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

    /// <summary>実効温度差の地区</summary>
    [DataContract]
    public class EtdDistrict : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }
    }

    /// <summary>ガラス面標準日射熱取得</summary>
    [DataContract]
    public class GlassSurfaceSolarHeat : EntityUidBase
    {
        [DataMember]
        public int DistrictID { get; set; }
    }

    /// <summary>ガラス面標準日射熱取得の地区</summary>
    [DataContract]
    public class GlassSurfaceSolarHeatDistrict : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }
    }

    /// <summary>室内条件</summary>
    [DataContract]
    public class IndoorCondition : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public bool IsReadOnly { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public decimal? SummerDB { get; set; }

        [DataMember]
        public decimal? SummerWB { get; set; }

        [DataMember]
        public decimal? SummerDP { get; set; }

        [DataMember]
        public decimal? SummerRH { get; set; }

        [DataMember]
        public decimal? SummerH { get; set; }

        [DataMember]
        public decimal? SummerX { get; set; }

        [DataMember]
        public decimal? WinterDB { get; set; }

        [DataMember]
        public decimal? WinterWB { get; set; }

        [DataMember]
        public decimal? WinterDP { get; set; }

        [DataMember]
        public decimal? WinterRH { get; set; }

        [DataMember]
        public decimal? WinterH { get; set; }

        [DataMember]
        public decimal? WinterX { get; set; }

        [DataMember]
        public string Note { get; set; }
    }

    /// <summary>季節・時刻ごとの設計用屋外条件</summary>
    [DataContract]
    public class OutdoorConditionByTime : EntityUidBase
    {
        [DataMember]
        public SeasonType Season { get; set; }

        [DataMember]
        public int Time { get; set; }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public decimal? DB { get; set; }

        [DataMember]
        public decimal? RH { get; set; }

        [DataMember]
        public decimal? H { get; set; }

        [DataMember]
        public decimal? X { get; set; }
    }

    /// <summary>太陽高度・方位</summary>
    [DataContract]
    public class SunAngle : EntityUidBase
    {
        [DataMember]
        public int DistrictID { get; set; }
    }

    /// <summary>太陽高度・方位の地区</summary>
    [DataContract]
    public class SunAngleDistrict : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }
    }

    /// <summary>ゾーン（室のまとまり）</summary>
    [DataContract]
    public class Zone : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int ParentID { get; set; }
    }

    /// <summary>設計用屋外条件（地区）</summary>
    [DataContract]
    public class OutdoorCondition : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public decimal? SummerDBMaxOfDay { get; set; }

        [DataMember]
        public decimal? WinterDBMaxOfDay { get; set; }

#if ACLOAD6 || ACLOAD7
        [DataMember]
        public decimal? WinterRH { get; set; }

        [DataMember]
        public decimal? WinterH { get; set; }

        [DataMember]
        public decimal? WinterX { get; set; }

#endif
        /// <summary>季節・時刻ごとの値</summary>
        [DataMember]
        public List<OutdoorConditionByTime> Times { get; set; } = new List<OutdoorConditionByTime>();

        public decimal? DB(SeasonType season, int time) => Find(season, time)?.DB;

        public decimal? RH(SeasonType season, int time) => Find(season, time)?.RH;

        public decimal? H(SeasonType season, int time) => Find(season, time)?.H;

        public decimal? X(SeasonType season, int time) => Find(season, time)?.X;

        private OutdoorConditionByTime Find(SeasonType season, int time)
        {
            return Times.FirstOrDefault(item => item.Season == season && item.Time == time);
        }
    }
}
