// One source for the R03 and R06 models: linked into Belnedex.Stabro.AcLoad7, whose namespace it takes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
#if ACLOAD7
using Belnedex.Stabro.AcLoad7.Model.Entity;
#else
using Belnedex.Stabro.AcLoad6.Model.Entity;
#endif

#if ACLOAD7
namespace Belnedex.Stabro.AcLoad7.Model
#else
namespace Belnedex.Stabro.AcLoad6.Model
#endif
{
    /// <summary>
    /// 負荷計算ドキュメント（.issal6、R06 は .issal7）。zip 書庫の Data.json と RoomLoads フォルダに保存します。
    /// </summary>
    [DataContract]
    public class AlmDocument : EntityBase
    {
        [DataMember]
        public InformationEntity Information { get; set; } = new InformationEntity();
#if ACLOAD7

        /// <summary>負荷計算ファイルとしての情報（Information と同じもの）</summary>
        public InformationEntity AlmInformation => Information;
#endif

        [DataMember]
        public BuildingInfo BuildingInfo { get; set; } = new BuildingInfo();

        [DataMember]
        public List<Zone> Zones { get; set; } = new List<Zone>();

        [DataMember]
        public List<Room> Rooms { get; set; } = new List<Room>();

        [DataMember]
        public List<RoomLoad> RoomLoads { get; set; } = new List<RoomLoad>();

        [DataMember]
        public List<IndoorCondition> IndoorConditions { get; set; } = new List<IndoorCondition>();

        [DataMember]
        public DesignDistrict DesignDistrict { get; set; }

        [DataMember]
        public OutdoorCondition OutdoorCondition { get; set; }

        [DataMember]
        public List<OutdoorConditionByTime> OutdoorConditionByTimes { get; set; } = new List<OutdoorConditionByTime>();

        [DataMember]
        public UndergroundTemp UndergroundTemp { get; set; }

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
        /// 季節・時刻の設計用屋外条件を返します。無い場合は追加して返します（isNullIfNotFound が true なら
        /// null を返します）。
        /// </summary>
        public OutdoorConditionByTime ReadOutdoorConditionByTime(SeasonType season, int time, bool isNullIfNotFound = false)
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

        /// <summary>
        /// 負荷計算ファイルを読み込みます。RoomLoads フォルダの室負荷は読みません（呼び出し側が
        /// 展開先から読み足します）。
        /// </summary>
        public static AlmDocument LoadFileForApp(string filePath)
        {
            return LoadFile<AlmDocument>(filePath);
        }

        /// <summary>
        /// 負荷計算ファイルを保存します。室負荷は本体に含めず、書庫の RoomLoads フォルダに
        /// RoomLoadsPerFile 室ずつの JSON（List&lt;RoomLoad&gt;）で書きます。
        /// </summary>
        public void SaveFileForApp(string filePath)
        {
            var roomLoads = RoomLoads;
            RoomLoads = new List<RoomLoad>();
            try
            {
                SaveFile(filePath);
            }
            finally
            {
                RoomLoads = roomLoads;
            }
            using (var archive = ZipFile.Open(filePath, ZipArchiveMode.Update))
            {
                for (int i = 0; i < roomLoads.Count; i += RoomLoadsPerFile)
                {
                    var part = roomLoads.Skip(i).Take(RoomLoadsPerFile).ToList();
                    var entry = archive.CreateEntry(RoomLoadsFolderName + "/" + (i / RoomLoadsPerFile).ToString("D4") + ".json");
                    using (var writer = new StreamWriter(entry.Open()))
                    {
                        writer.Write(SerializeJson(part));
                    }
                }
            }
        }

        /// <summary>室負荷を置く書庫内のフォルダ</summary>
        private const string RoomLoadsFolderName = "RoomLoads";

        /// <summary>室負荷の一つのファイルに入れる室の数</summary>
        private const int RoomLoadsPerFile = 100;
    }
}
