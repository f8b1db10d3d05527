using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// ファイルに保存するデータの根: ファイル情報・建物情報・階・室と、ガラス・壁材料・天窓・壁・壁構造の各一覧。
    /// 各一覧は要素・一覧・コンテナの三つの型で与える。
    /// </summary>
    [DataContract]
    public abstract class RootEntity<
        TInformation,
        TBuildingInfo,
        TFloor, TFloorList, TFloorContainer,
        TRoom, TRoomList, TRoomContainer,
        TGlass, TGlassList, TGlassContainer,
        TWallMaterial, TWallMaterialList, TWallMaterialContainer,
        TGlassRoof, TGlassRoofList, TGlassRoofContainer,
        TWall, TWallList, TWallContainer,
        TWallStructure, TWallStructureList, TWallStructureContainer> : EntityBase
        where TInformation : InformationEntity
        where TBuildingInfo : IBuildingInfoEntity
        where TFloor : IFloorEntity
        where TFloorList : ICollection<TFloor>, new()
        where TFloorContainer : EntityContainer<TFloorList, TFloor>
        where TRoom : IRoomEntity
        where TRoomList : ICollection<TRoom>, new()
        where TRoomContainer : EntityContainer<TRoomList, TRoom>
        where TGlass : GlassEntity
        where TGlassList : ICollection<TGlass>, new()
        where TGlassContainer : EntityContainer<TGlassList, TGlass>
        where TWallMaterial : WallMaterialEntity
        where TWallMaterialList : ICollection<TWallMaterial>, new()
        where TWallMaterialContainer : EntityContainer<TWallMaterialList, TWallMaterial>
        where TGlassRoof : GlassRoofEntity
        where TGlassRoofList : ICollection<TGlassRoof>, new()
        where TGlassRoofContainer : EntityContainer<TGlassRoofList, TGlassRoof>
        where TWall : WallEntity
        where TWallList : ICollection<TWall>, new()
        where TWallContainer : EntityContainer<TWallList, TWall>
        where TWallStructure : WallStructureEntity
        where TWallStructureList : ICollection<TWallStructure>, new()
        where TWallStructureContainer : EntityContainer<TWallStructureList, TWallStructure>
    {
        /// <summary>ファイル情報</summary>
        [DataMember]
        public TInformation Information { get; set; }

        /// <summary>建物情報 (派生クラスが上書きしても、保存はここで一度だけ)</summary>
        [DataMember]
        public virtual TBuildingInfo BuildingInfo { get; set; }

        /// <summary>階</summary>
        [DataMember]
        public TFloorContainer FloorContainer { get; set; }

        /// <summary>室</summary>
        [DataMember]
        public TRoomContainer RoomContainer { get; set; }

        /// <summary>ガラス</summary>
        [DataMember]
        public TGlassContainer GlassContainer { get; set; }

        /// <summary>壁材料</summary>
        [DataMember]
        public TWallMaterialContainer WallMaterialContainer { get; set; }

        /// <summary>天窓</summary>
        [DataMember]
        public TGlassRoofContainer GlassRoofContainer { get; set; }

        /// <summary>壁</summary>
        [DataMember]
        public TWallContainer WallContainer { get; set; }

        /// <summary>壁構造</summary>
        [DataMember]
        public TWallStructureContainer WallStructureContainer { get; set; }
    }
}
