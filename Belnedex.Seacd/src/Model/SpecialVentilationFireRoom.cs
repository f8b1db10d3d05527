/*
 * Holds a fire-using room's hood list and ventilation volume, with static helpers that total hood
 * volumes over the rooms linked to a ventilation system. Both totals walk the linked room UIDs
 * from project.VContainer and look each one up in project.RoomContainer. They keep only rooms
 * whose special ventilation detail is of type 火気使用室 and has a FireRoom.
 * GetTotalBuildingStandardVentilationVolume sums each hood's BuildingStandardVentilationVolume.
 * GetTotalVentilationVolume first classifies the room with GetFireRoomFuelType and picks the hood
 * volume to add from that class; either total is null when no hood is visited.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 火気使用室
    /// </summary>
    [DataContract]
    public class SpecialVentilationFireRoom : EntityBase
    {
        #region Members
        /// <summary>
        /// 換気量 m3/hr
        /// </summary>
        private decimal? ventilationVolume;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpecialVentilationFireRoom()
        {
            // Shares Initialize with OnDeserializing, so Hoods holds an empty list both for new
            // objects and for deserialized ones.
            Initialize(new StreamingContext());
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="context">ストリームコンテキスト</param>
        private void Initialize(StreamingContext context)
        {
            Hoods = new DoRecordList<SpecialVentilationFireRoomHood>();
        }

        /// <summary>
        /// DataContract deserialization skips the constructor, so this hook is where Hoods gets its
        /// list before members are read.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>
        /// 換気量
        /// </summary>
        [DataMember]
        public decimal? VentilationVolume
        {
            get
            {
                return ventilationVolume;
            }
            set
            {
                Action<decimal?> set = obj => { this.ventilationVolume = obj; };
                DoRecordServer.SetNewValue(
                    new DoRecordValue<decimal?>(value, this.ventilationVolume, set, set));
            }
        }

        /// <summary>
        /// フードリスト
        /// </summary>
        [DataMember]
        public DoRecordList<SpecialVentilationFireRoomHood> Hoods { get; set; }

        /// <summary>
        /// 全館標準必要換気量を取得する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="vSystem"></param>
        /// <returns></returns>
        public static decimal? GetTotalBuildingStandardVentilationVolume(Project project, VSystem vSystem)
        {
            // Stays null unless at least one hood is visited; each hood's value is folded in
            // through MathUtilities.AddValue.
            decimal? totalValue = null; //戻り値にセットする換気量
            var uids = project.VContainer.GetSystemLinkRoomUids(vSystem);

            foreach (var uid in uids)
            {
                // A UID with no matching room yields null and is skipped.
                var room = project.RoomContainer.Items.TryItem(uid);
                if (room == null)
                    continue;
                if (room.Ventilation.IsSpecialVentilationDetail)
                {
                    // The ?. makes a missing SpecialVentilationDetail compare unequal to 火気使用室, so
                    // such rooms are skipped instead of throwing.
                    if (room.Ventilation.SpecialVentilationDetail?.SpecialVentilationType ==
                        SpecialVentilationDetail.SpecialVentilationTypes.火気使用室)
                    {
                        if (room.Ventilation.SpecialVentilationDetail.FireRoom != null)
                        {
                            //問題なければ、必要換気量を合計し戻り値にセットする

                            if (room.Ventilation.SpecialVentilationDetail.FireRoom.Hoods != null)
                            {
                                foreach (SpecialVentilationFireRoomHood hood in room.Ventilation.SpecialVentilationDetail.FireRoom.Hoods)
                                {
                                    totalValue = MathUtilities.AddValue(totalValue, hood.BuildingStandardVentilationVolume);
                                }
                            }
                        }
                    }
                }
            }

            return totalValue;
        }

        /// <summary>
        /// 全体必要換気量を取得する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="vSystem"></param>
        /// <returns></returns>
        public static decimal? GetTotalVentilationVolume(Project project, VSystem vSystem)
        {
            decimal? totalValue = null; //戻り値にセットする換気量
            var uids = project.VContainer.GetSystemLinkRoomUids(vSystem);

            foreach (var uid in uids)
            {
                var room = project.RoomContainer.Items.TryItem(uid);
                if (room == null)
                    continue;
                if (room.Ventilation.IsSpecialVentilationDetail)
                {
                    if (room.Ventilation.SpecialVentilationDetail?.SpecialVentilationType ==
                        SpecialVentilationDetail.SpecialVentilationTypes.火気使用室)
                    {
                        if (room.Ventilation.SpecialVentilationDetail.FireRoom != null)
                        {
                            // The classification decides both whether the room counts at all and
                            // which hood volume is summed for it.
                            var fireRoomFuelType = GetFireRoomFuelType(room.Ventilation.SpecialVentilationDetail.FireRoom);
                            switch (fireRoomFuelType)
                            {
                                // 火気使用室フードなし has no case, so a room with no hood of a selected
                                // fuel adds nothing.
                                case FireRoomFuelTypes.ガスのみ:
                                case FireRoomFuelTypes.電気のみ:
                                case FireRoomFuelTypes.ガス電気混在:
                                    //問題なければ、必要換気量を合計し戻り値にセットする
                                    foreach (SpecialVentilationFireRoomHood hood in room.Ventilation.SpecialVentilationDetail.FireRoom.Hoods)
                                    {
                                        // Mixed gas-and-electric rooms add HoodVentilationVolume,
                                        // while gas-only and electric-only rooms add
                                        // HoodSurfaceVelocityVentilationVolume. The loop covers
                                        // every hood in the list, including any whose FuelType is
                                        // None, because only the classification filters those out.
                                        if (fireRoomFuelType == FireRoomFuelTypes.ガス電気混在)
                                            totalValue = MathUtilities.AddValue(totalValue, hood.HoodVentilationVolume);
                                        else
                                            totalValue = MathUtilities.AddValue(totalValue, hood.HoodSurfaceVelocityVentilationVolume);
                                    }

                                    break;
                            }
                        }
                    }
                }
            }

            return totalValue;
        }

        /// <summary>
        /// Room-level fuel class returned by GetFireRoomFuelType, with explicit values 0 to 3.
        /// </summary>
        public enum FireRoomFuelTypes
        {
            火気使用室フードなし = 0,
            ガスのみ = 1,
            電気のみ = 2,
            ガス電気混在 = 3,
        }

        /// <summary>
        /// 火気使用室の燃料種別を取得する
        /// フードをもっていない時点で「火気使用室フードなし」とする。
        /// </summary>
        /// <param name="fireRoom">火気使用室</param>
        /// <returns>火気使用室の燃料種別</returns>
        public static FireRoomFuelTypes GetFireRoomFuelType(SpecialVentilationFireRoom fireRoom)
        {
            // フードの内、未選択ではないものを取得
            var fireRoomHoodFuelTypes = fireRoom.Hoods.Where(item => item.FuelType != SpecialVentilationFireRoomHood.FuelTypes.None);
            // フードをもっていない時点で火気使用室はフードなし状態
            if (!fireRoomHoodFuelTypes.Any())
                return FireRoomFuelTypes.火気使用室フードなし;
            // フードの燃料が全てガスだった場合、火気使用室はガスのみとして扱われる
            var hoodFuelTypeCount = fireRoomHoodFuelTypes.Count();
            // The filtered sequence is lazy and is re-evaluated by each Count. Hoods [ガス, None]
            // leave one counted hood that is gas, giving ガスのみ. Hoods [ガス, 電気] leave two counted,
            // one of each, so both checks fail and the result is ガス電気混在. Hoods that are all None
            // return 火気使用室フードなし earlier.
            if (hoodFuelTypeCount == fireRoomHoodFuelTypes.Count(item => item.FuelType == SpecialVentilationFireRoomHood.FuelTypes.ガス))
                return FireRoomFuelTypes.ガスのみ;
            // フードの燃料が全て電気だった場合、火気使用室は電気のみとして扱われる
            if (hoodFuelTypeCount == fireRoomHoodFuelTypes.Count(item => item.FuelType == SpecialVentilationFireRoomHood.FuelTypes.電気))
                return FireRoomFuelTypes.電気のみ;
            // フードの燃料にガスと電気両方が入っていた場合、火気使用室はガス電気混在として扱われる
            return FireRoomFuelTypes.ガス電気混在;
        }

    }
}
