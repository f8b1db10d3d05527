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
