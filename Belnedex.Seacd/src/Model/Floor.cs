/*
 * Represents one floor entry with a name, a floor type and a repeat count, each set through
 * DoRecordServer with a field-writing lambda as both undo and redo. Its rooms are gathered lazily
 * from the current project's RoomContainer by FloorUid and cached until ClearCache, and its height
 * is derived from those rooms. Static helpers classify a floor name, give a count limit per floor
 * type and build a new floor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    [DataContract()]
    public class Floor : EntityUidBase, Belnedex.CommonEntity.IFloorEntity
    {
        #region FloorType

        private ModelConstants.FloorTypes floorType;

        /// <summary>フロア名を取得または設定する。</summary>
        [DataMember()]
        public string Name
        {
            get { return this.name; }
            set
            {
                Action<string> undo = (obj) => { this.name = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.name, undo, undo));
            }
        }
        private string name;

        /// <summary>フロアの用途を取得または設定する。</summary>
        [DataMember()]
        public ModelConstants.FloorTypes FloorType
        {
            get { return this.floorType; }
            set
            {
                Action<ModelConstants.FloorTypes> undo = (obj) => { this.floorType = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.FloorTypes>(value, this.floorType, undo, undo));
            }
        }

        /// <summary>屋上階であるかを示す値を取得する。</summary>
        public bool IsRoofTop
        {
            get
            {
                return this.FloorType == ModelConstants.FloorTypes.屋上;
            }
        }

        #endregion

        #region FloorCount

        private int count;

        /// <summary>フロア数を取得または設定する。</summary>
        [DataMember()]
        public int Count
        {
            get { return this.count; }
            set
            {
                Action<int> undo = (obj) => { this.count = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.count, undo, undo));
            }
        }

        #endregion

        /// <summary>
        /// Cache filled on the first Rooms read; null means it has not been loaded yet.
        /// </summary>
        private List<Room> rooms;

        public Floor()
        {
            this.Initialize(new StreamingContext());
        }

        public IList<Room> Rooms
        {
            get
            {
                // If no project is current, an empty list is cached. It stays empty even after a
                // project becomes current, until ClearCache resets it.
                if (this.rooms == null)
                {
                    this.rooms = new List<Room>();
                    if (Project.IsCurrent)
                    {
                        this.rooms.AddRange(Project.Current.RoomContainer.Items.Where(item => item.FloorUid == this.Uid));
                    }
                }
                return this.rooms;
            }
        }

        public decimal? FloorHeight
        {
            get
            {
                // Example: rooms with heights 3.5 and 4.0 and a Count of 3 give 4.0 × 3 = 12.0.
                // The result is never null because GetMaxFloorHeight returns a plain decimal, and
                // the setter discards its value.
                return this.GetMaxFloorHeight() * this.Count;
            }
            set
            {
            }
        }

        public decimal GetMaxFloorHeight()
        {
            var floorHeight = (decimal)(0.0);
            if (this.Rooms.Any())
            {
                // Rooms without a height count as 0, and with no rooms the result stays 0.
                floorHeight = this.Rooms.Max(room => room.FloorHeight.GetValueOrDefault());
            }
            return floorHeight;
        }

        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }

        private void Initialize(StreamingContext context)
        {
            // Written to the field directly, bypassing DoRecordServer. Because this also runs
            // before deserialization, a stream without Count reads as 1.
            this.count = 1;
        }

        public static ModelConstants.FloorTypes GetFloorType(string floorName)
        {
            var floorType = ModelConstants.FloorTypes.地上階;
            // floorName must not be null, since Trim is called on it. Half-width and full-width
            // prefixes are both matched, and the B test runs first: " B2" gives 地下階, "ＰＨ1" gives
            // 塔屋階, and "1F" or "RF" gives 地上階.
            var f = floorName.Trim();
            if (f.StartsWith("B") || f.StartsWith("Ｂ")) // （"B1", "Ｂ１" の双方に対応）
            {
                floorType = ModelConstants.FloorTypes.地下階;
            }
            else if (f.StartsWith("PH") || f.StartsWith("ＰＨ")) // （"PH1", "ＰＨ１" の双方に対応）
            {
                floorType = ModelConstants.FloorTypes.塔屋階;
            }
            return floorType;
        }

        public static int GetMaxFloorCount(ModelConstants.FloorTypes floorType)
        {
            var maxFloorCount = Int32.MaxValue;
            // Types without a case, such as 屋上, keep Int32.MaxValue.
            switch (floorType)
            {
                case ModelConstants.FloorTypes.地上階:
                    maxFloorCount = 100;
                    break;

                case ModelConstants.FloorTypes.地下階:
                    maxFloorCount = 10;
                    break;

                case ModelConstants.FloorTypes.塔屋階:
                    maxFloorCount = 9;
                    break;
            }
            return maxFloorCount;
        }

        public static Floor CreateFloor(string name, ModelConstants.FloorTypes floorType)
        {
            // The constructor has already set Count to 1. Name and type are then applied through
            // the setters.
            var floor = new Floor();
            floor.Name = name;
            floor.FloorType = floorType;
            return floor;
        }

        public override string ToString()
        {
            return this.Name;
        }

        public void ClearCache()
        {
            // Forces the next Rooms read to query the current project again. Without this, Rooms
            // keeps returning the earlier list after the project's rooms for this floor change.
            this.rooms = null;
        }
    }
}
