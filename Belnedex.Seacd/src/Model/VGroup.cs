/*
 * Holds a named group whose supply and exhaust totals are recomputed on each read from the current
 * project's rooms whose GroupUid equals this group's Uid. With no current project, both totals are
 * 0 and IsFloorGroup is false. The Name setter passes through DoRecordServer.SetNewValue. The
 * Obsolete attribute makes every use of the class raise a compiler warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    [DataContract]
    [Obsolete("Ver1.0専用")]
    public class VGroup : EntityUidBase
    {
        /// <summary>
        /// グループ名
        /// </summary>
        [DataMember]
        public string Name { get => _name; set => DoRecordServer.SetNewValue(new DoRecordValue<string>(value, _name, v => _name = v)); }
        private string _name;

        /// <summary>
        /// 階であればtrue(ファイル間引き用）
        /// </summary>
        public bool IsFloorGroup
        {
            get
            {
                // True when a floor in the current project has the same Uid as this group.
                return Project.IsCurrent && Project.Current.FloorContainer.Items.Contains(Uid);
            }
        }

        public VGroup()
        {
            Initialize();
        }
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
        private void Initialize()
        {
        }

        /// <summary>
        /// グループ内の室の給気設計換気量の合計
        /// </summary>
        public decimal TotalSupplyAirVolume
        {
            // Calls each member room's calculation on every read. A group with no rooms sums to 0.
            get { return GroupRooms.Sum(room => room.CalcDesigningVentilationVolumeForSupply()); }
        }

        /// <summary>
        /// グループ内の室の排気設計換気量の合計
        /// </summary>
        public decimal TotalExhaustAirVolume
        {
            get { return GroupRooms.Sum(room => room.CalcDesigningVentilationVolumeForExhaust()); }
        }

        private IEnumerable<VRoom> GroupRooms
        {
            get
            {
                if (!Project.IsCurrent)
                {
                    return Enumerable.Empty<VRoom>();
                }
                // ToList takes a snapshot of the matching rooms, so the sum runs over a fixed
                // list.
                return Project.Current.VContainer.Rooms.Where(room => room.GroupUid == Uid).ToList();
            }
        }

        /// <summary>
        /// プロパティの変更後に更新するメソッド
        /// </summary>
        public void Update()
        {
        }
    }
}
