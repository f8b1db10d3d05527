/*
 * Holds one load calculation's inputs as a data contract. It has building data, zones, rooms and
 * indoor conditions, plus single objects and row lists for the design district, outdoor condition,
 * underground temperature, sun angles, ETD and glass solar heat. When the document is constructed,
 * the list members and the two info objects start as empty instances, and the single
 * district-related members start null. ReadOutdoorConditionByTime is the find-or-create entry
 * point to the per-season, per-time outdoor rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.Stabro.AcLoad.Model.Entity;

namespace Belnedex.Stabro.AcLoad.Model
{
    /// <summary>
    /// 負荷計算ドキュメント（H30 版）。
    /// </summary>
    [DataContract]
    public class AlmDocument : EntityBase
    {
        [DataMember]
        public InformationEntity Information { get; set; } = new InformationEntity();

        [DataMember]
        public BuildingInfo BuildingInfo { get; set; } = new BuildingInfo();

        [DataMember]
        public List<Zone> Zones { get; set; } = new List<Zone>();

        [DataMember]
        public List<Room> Rooms { get; set; } = new List<Room>();

        [DataMember]
        public List<IndoorCondition> IndoorConditions { get; set; } = new List<IndoorCondition>();

        /// <summary>
        /// Carries six IDs: one outdoor condition, one underground temperature and one district of
        /// each of the four district kinds. Null until assigned.
        /// </summary>
        [DataMember]
        public DesignDistrict DesignDistrict { get; set; }

        [DataMember]
        public OutdoorCondition OutdoorCondition { get; set; }

        [DataMember]
        public List<OutdoorConditionByTime> OutdoorConditionByTimes { get; set; } = new List<OutdoorConditionByTime>();

        [DataMember]
        public UndergroundTemperature UndergroundTemp { get; set; }

        [DataMember]
        public SunAngleDistrict SunAngleDistrict { get; set; }

        [DataMember]
        public List<SunAngle> SunAngles { get; set; } = new List<SunAngle>();

        [DataMember]
        public ApparentSunAngleDistrict ApparentSunAngleDistrict { get; set; }

        [DataMember]
        public List<ApparentSunAngle> ApparentSunAngles { get; set; } = new List<ApparentSunAngle>();

        [DataMember]
        public EtdDistrict EtdDistrict { get; set; }

        [DataMember]
        public List<Etd> Etds { get; set; } = new List<Etd>();

        [DataMember]
        public GlassSurfaceSolarHeatDistrict GlassSurfaceSolarHeatDistrict { get; set; }

        [DataMember]
        public List<GlassSurfaceSolarHeat> GlassSurfaceSolarHeats { get; set; } = new List<GlassSurfaceSolarHeat>();

        /// <summary>
        /// 季節・時刻の設計用屋外条件を返します。無い場合は追加して返します。
        /// </summary>
        public OutdoorConditionByTime ReadOutdoorConditionByTime(SeasonType season, int time)
        {
            // The first match wins, so if the list already holds two rows with the same season and
            // time, the later one is never returned.
            var item = OutdoorConditionByTimes.FirstOrDefault(x => x.Season == season && x.Time == time);
            // A missing row is made with only Season and Time set, its values null, and then
            // added. Calling twice with the same season and time therefore adds one row and
            // returns that same object both times.
            if (item == null)
            {
                item = new OutdoorConditionByTime { Season = season, Time = time };
                OutdoorConditionByTimes.Add(item);
            }
            return item;
        }
    }
}
