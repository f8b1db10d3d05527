using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.Stabro.AcLoad7.Model.Entity;

namespace Belnedex.Stabro.AcLoad7.Model
{
    /// <summary>
    /// 負荷計算ドキュメント（.issal7）。ファイルへの読み書きは AlmFile が行います。
    /// </summary>
    public class AlmDocument
    {
        public AlmInformationEntity Information { get; set; } = new AlmInformationEntity();

        /// <summary>負荷計算ファイルとしての情報（Information と同じもの）</summary>
        public AlmInformationEntity AlmInformation => Information;

        public BuildingInfo BuildingInfo { get; set; } = new BuildingInfo();

        public List<Zone> Zones { get; set; } = new List<Zone>();

        public List<Room> Rooms { get; set; } = new List<Room>();

        public List<RoomLoad> RoomLoads { get; set; } = new List<RoomLoad>();

        public List<IndoorCondition> IndoorConditions { get; set; } = new List<IndoorCondition>();

        public DesignDistrict DesignDistrict { get; set; }

        public OutdoorCondition OutdoorCondition { get; set; }

        public List<OutdoorConditionByTime> OutdoorConditionByTimes { get; set; } = new List<OutdoorConditionByTime>();

        public UndergroundTemp UndergroundTemp { get; set; }

        public SunAngleDistrict SunAngleDistrict { get; set; }

        public List<SunAngle> SunAngles { get; set; } = new List<SunAngle>();

        public ApparentSunAngleDistrict ApparentSunAngleDistrict { get; set; }

        public List<ApparentSunAngle> ApparentSunAngles { get; set; } = new List<ApparentSunAngle>();

        public EtdDistrict EtdDistrict { get; set; }

        public List<Etd> Etds { get; set; } = new List<Etd>();

        public GlassSurfaceSolarHeatDistrict GlassSurfaceSolarHeatDistrict { get; set; }

        public List<GlassSurfaceSolarHeat> GlassSurfaceSolarHeats { get; set; } = new List<GlassSurfaceSolarHeat>();

        /// <summary>
        /// 季節・時刻の設計用屋外条件を返します。無い場合は isNullIfNotFound が false なら追加して返します。
        /// </summary>
        public OutdoorConditionByTime ReadOutdoorConditionByTime(SeasonType season, int time, bool isNullIfNotFound)
        {
            var item = OutdoorConditionByTimes.FirstOrDefault(x => x.Season == season && x.Time == time);
            if (item == null && !isNullIfNotFound)
            {
                item = new OutdoorConditionByTime { Season = season, Time = time };
                OutdoorConditionByTimes.Add(item);
            }
            return item;
        }

        /// <summary>室の計算結果を返します。無い場合は null です。</summary>
        public RoomLoad ReadRoomLoad(int roomID)
        {
            return RoomLoads.FirstOrDefault(x => x.RoomID == roomID);
        }

        /// <summary>負荷計算ファイルを読み込みます（室負荷の分割ファイルは読みません）。</summary>
        public static AlmDocument LoadFileForApp(string filePath)
        {
            return AlmFile.Load<AlmDocument>(filePath);
        }

        /// <summary>負荷計算ファイルを保存します。室負荷は RoomLoads フォルダに分けて書きます。</summary>
        public void SaveFileForApp(string filePath)
        {
            var roomLoads = RoomLoads;
            RoomLoads = new List<RoomLoad>();
            try
            {
                AlmFile.Save(filePath, this, roomLoads);
            }
            finally
            {
                RoomLoads = roomLoads;
            }
        }
    }
}
