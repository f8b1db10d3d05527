/*
 * Holds a fire-using room's required ventilation volume and its list of hoods. It also provides
 * two static totals over the rooms linked to a ventilation system. Both totals walk the room UIDs
 * that the project's VContainer links to the given VSystem. They keep only rooms whose special
 * ventilation detail has 火気使用室 as its MaxSpecialVentilationType, and they accumulate values with
 * MathUtilities.AddValue starting from null. One total sums the fuel-based airflow of every
 * appliance under every hood; the other sums each room's NecessaryVentilationVolume.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System.Linq;
using System.Runtime.Serialization;

#nullable enable
#pragma warning disable CS8618 // Non-nullable field is uninitialized.

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 特機換気（火気使用室）の火気使用室情報
    /// </summary>
    [DataContract]
    public class SpecialVentilationFireRoomInfo : EntityBase
    {
        #region 初期化

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpecialVentilationFireRoomInfo()
        {
            // Constructor and OnDeserializing share Initialize so Hoods is a list on both creation
            // paths.
            Initialize(default);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
            this.Hoods = new DoRecordList<SpecialVentilationFireRoomHood>();
        }

        /// <summary>
        /// デシリアライズ時処理
        /// </summary>
        /// <param name="context"></param>
        /// <returns>None.</returns>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Deserialization skips the constructor, so this hook is what creates Hoods before
            // members are read.
            Initialize(context);
        }

        /// <summary>
        /// デシリアライズ時処理（デシリアライズ完了時）
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion

        /// <summary>
        /// 必要換気量[m3/h]
        /// </summary>
        [DataMember]
        public decimal? NecessaryVentilationVolume
        {
            get => this.necessaryVentilationVolume;
            // Recorded through DoRecordServer.SetNewValue with the old value and assignment
            // delegates, like the other setters.
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.necessaryVentilationVolume, obj => this.necessaryVentilationVolume = obj, obj => this.necessaryVentilationVolume = obj));
        }
        private decimal? necessaryVentilationVolume;

        /// <summary>
        /// 火気使用室・フード情報
        /// </summary>
        [DataMember]
        public DoRecordList<SpecialVentilationFireRoomHood> Hoods { get; set; }

        /// <summary>
        /// VSに配置されている「火気使用室」の必要換気量より、火気器具の必要換気量を求める
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="vSystem">VS</param>
        /// <returns>[m3/h]</returns>
        public static decimal? GetTotalNecessaryVentilationByFuel(Project project, VSystem vSystem)
        {
            decimal? result = default;

            // Room UIDs come from the project argument's VContainer, while the rooms themselves
            // are looked up in Project.Current.RoomContainer.
            foreach (var roomUid in project.VContainer.GetSystemLinkRoomUids(vSystem))
            {
                // TryItem's result is null-checked, so a UID with no matching room is skipped.
                var room = Project.Current.RoomContainer.Items.TryItem(roomUid);
                if (room != null && room.Ventilation.IsSpecialVentilationDetail)
                {
                    // The null-conditional makes a missing detail compare unequal and skip the
                    // room, and only fire-using rooms contribute.
                    if (room.Ventilation.SpecialVentilationDetail?.MaxSpecialVentilationType == SpecialVentilationDetail.SpecialVentilationTypes.火気使用室)
                    {
                        // Flattens every hood's Equipments into one sequence, so appliances under
                        // all hoods of the room are included.
                        foreach (var equipment in
                            room.Ventilation.SpecialVentilationDetail.FireRoomInfo.Hoods.SelectMany(x => x.Equipments))
                        {
                            // For example, appliance values of 500 and 300 accumulate to 800.
                            result = MathUtilities.AddValue(result, equipment.NecessaryVentilationByFuel);
                        }
                    }
                }
            }

            // Stays null when no linked room or appliance qualifies.
            return result;
        }

        /// <summary>
        /// VSに配置されている「火気使用室」の必要換気量の合計値を求める
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="vSystem">VS</param>
        /// <returns>[m3/h]</returns>
        public static decimal? GetTotalNecessaryVentilationVolume(Project project, VSystem vSystem)
        {
            // Starts as null and is returned unchanged when no linked fire-using room exists.
            decimal? result = default;

            foreach (var roomUid in project.VContainer.GetSystemLinkRoomUids(vSystem))
            {
                // Same lookup as the fuel total: UIDs come from the project argument, and rooms
                // are resolved through Project.Current.
                var room = Project.Current.RoomContainer.Items.TryItem(roomUid);
                if (room != null && room.Ventilation.IsSpecialVentilationDetail)
                {
                    if (room.Ventilation.SpecialVentilationDetail?.MaxSpecialVentilationType == SpecialVentilationDetail.SpecialVentilationTypes.火気使用室)
                    {
                        // Adds the room-level required ventilation volume instead of summing the
                        // individual appliances.
                        result = MathUtilities.AddValue(result, room.Ventilation.SpecialVentilationDetail.FireRoomInfo.NecessaryVentilationVolume);
                    }
                }
            }

            return result;
        }
    }
}
