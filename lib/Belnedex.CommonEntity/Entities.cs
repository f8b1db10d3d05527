using System;
using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>建物情報</summary>
    public interface IBuildingInfoEntity
    {
    }

    /// <summary>階</summary>
    public interface IFloorEntity : IEntityUid
    {
    }

    /// <summary>室</summary>
    public interface IRoomEntity : IEntityUid
    {
    }

    /// <summary>
    /// エンティティの追加情報 (EntityBase.Keys) の名前。
    /// </summary>
    public enum EntityKeys
    {
        /// <summary>取込順</summary>
        ImportOrder,
    }

    /// <summary>
    /// 室の基底: 名称・面積・天井高・容積。負荷計算ファイルの室はこれから派生し、
    /// 室のアダプターはこの型を通してこれらを読み書きする。
    /// </summary>
    [DataContract]
    public abstract class RoomEntity : EntityUidBase, IRoomEntity
    {
        /// <summary>室名称</summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>床面積</summary>
        [DataMember]
        public decimal? Area { get; set; }

        /// <summary>天井高</summary>
        [DataMember]
        public decimal? CeilingHeight { get; set; }

        /// <summary>室容積</summary>
        [DataMember]
        public decimal? Volume { get; set; }
    }

    /// <summary>
    /// ファイルの情報: データの種類と書式・プログラムの版。
    /// </summary>
    [DataContract]
    public class InformationEntity : EntityBase
    {
        /// <summary>データの種類</summary>
        [DataMember]
        public string DataID { get; set; }

        /// <summary>書式の版</summary>
        [DataMember]
        public Version FormatVersion { get; set; }

        /// <summary>書き込んだプログラムの版</summary>
        [DataMember]
        public Version ProgramVersion { get; set; }
    }

    /// <summary>ガラス</summary>
    [DataContract]
    public class GlassEntity : EntityUidBase
    {
    }

    /// <summary>壁材料</summary>
    [DataContract]
    public class WallMaterialEntity : EntityUidBase
    {
    }

    /// <summary>天窓</summary>
    [DataContract]
    public class GlassRoofEntity : EntityUidBase
    {
    }

    /// <summary>壁</summary>
    [DataContract]
    public class WallEntity : EntityUidBase
    {
    }

    /// <summary>壁構造</summary>
    [DataContract]
    public class WallStructureEntity : EntityUidBase
    {
    }
}
